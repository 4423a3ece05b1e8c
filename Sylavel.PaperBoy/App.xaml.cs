using System.Windows;
using Sylavel.PaperBoy.Themes.Classic.Properties;
using Sylavel.PaperBoy.Themes.Classic.Skins;
using Sylavel.PaperBoy.UI;

namespace Sylavel.PaperBoy
{
    /// <summary>
    /// The program: shows the splash while the skin, the settings and the Classic main window are
    /// made, and writes the settings at exit.
    /// </summary>
    public partial class App : Application
    {
        private Settings settings;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            UI.SplashScreen splash = new UI.SplashScreen();
            splash.Show();

            ISkin skin = new DefaultSkin();
            Resources.MergedDictionaries.Add(skin.ApplicationResources);

            settings = new Settings();
            Themes.Classic.MainWindow window = new Themes.Classic.MainWindow(settings);
            MainWindow = window;
            window.Show();

            splash.Close();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // The main window only fills the settings when it closes; they are written here.
            if (settings != null)
                settings.Save();
        }
    }
}
