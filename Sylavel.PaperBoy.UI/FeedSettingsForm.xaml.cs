using System.Windows;

namespace Sylavel.PaperBoy.UI
{
	/// <summary>
	/// The feed Properties dialog, bound to the settings that OK hands back to the caller.
	/// </summary>
	public partial class FeedSettingsForm : Window
	{
		public FeedSettingsForm(FeedSettings settings)
		{
			DataContext = settings;
			InitializeComponent();
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			// Cancel closes the dialog with false through IsCancel.
			DialogResult = true;
		}
	}
}
