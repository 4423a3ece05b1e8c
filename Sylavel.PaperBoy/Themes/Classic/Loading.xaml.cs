using System.Windows;
using System.Windows.Controls;

namespace Sylavel.PaperBoy.Themes.Classic
{
    /// <summary>
    /// Interaction logic for Loading.xaml
    /// </summary>
    public partial class Loading : Canvas
    {
        /// <summary>
        /// Empty canvas shown while the application loads.
        /// </summary>
        public Loading()
        {
            InitializeComponent();
        }
    }
}
