/*
 * About dialog window whose contents are built by InitializeComponent.
 */
using System.Windows;

namespace Sylavel.PaperBoy.UI
{
	public partial class AboutForm : Window
	{
		public AboutForm()
		{
			InitializeComponent();
		}
	}
}
