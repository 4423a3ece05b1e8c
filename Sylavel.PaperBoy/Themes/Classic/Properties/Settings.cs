using System.Configuration;

namespace Sylavel.PaperBoy.Themes.Classic.Properties
{
    /// <summary>
    /// The program's settings. The main window adds its properties at run time, each stored by the
    /// local file provider; a settings class lists a provider only for the properties that it
    /// declares, so that provider is added here.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public Settings()
        {
            LocalFileSettingsProvider provider = new LocalFileSettingsProvider();
            provider.Initialize(null, null);
            Providers.Add(provider);
        }
    }
}
