/*
 * Builds a borderless, transparent, topmost window centred on screen, left out of the taskbar and
 * sized to a Logo shown as its content.
 */
#region Using directives

using System.Windows;

#endregion

namespace Sylavel.PaperBoy.UI
{
    /// <summary>
    /// Finestra per mostrare splash screen durante avviamento
    /// </summary>
    public class SplashScreen : Window
    {
        public SplashScreen()
        {
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Topmost = true;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.None;
            Background = System.Windows.Media.Brushes.Transparent;
            // WPF accepts AllowsTransparency only with WindowStyle.None, which is why the style is
            // set on an earlier line.
            AllowsTransparency = true;

            Logo logo = new Logo();
            logo.BeginInit();
            logo.EndInit();
            Content = logo;
        }
    }
}
