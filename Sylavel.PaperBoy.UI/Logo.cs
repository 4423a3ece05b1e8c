using System.Windows.Controls;
using System.Windows.Media;

namespace Sylavel.PaperBoy.UI
{
    /// <summary>
    /// What the splash screen shows. The logo's art is missing: a blank placeholder of a fixed size.
    /// </summary>
    public class Logo : Canvas
    {
        public Logo()
        {
            Width = 400;
            Height = 250;
            Background = Brushes.White;
        }
    }
}
