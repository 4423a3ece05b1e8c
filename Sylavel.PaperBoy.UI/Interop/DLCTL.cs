namespace Sylavel.PaperBoy.UI.Interop
{
    /// <summary>
    /// Identifies download control flags. Used also to indicate supported download
    /// control flags for browser objects.
    /// </summary>
    /// <remarks>
    /// I valori riportati dalla documentazione non sono corretti ribaltando i bit
    /// quindi ho amesso questo controllo http://support.microsoft.com/default.aspx?kbid=304432 spero sia corretto
    /// </remarks>
    public enum DLCTL : uint
    {
        DLIMAGES = 0x00000010,  // Don't download or display images

        VIDEOS = 0x00000020,    // Don't download or display videos

        BGSOUNDS = 0x00000040,  // Don't download or play background sounds

        NO_SCRIPTS = 0x00000080,    // Don't run Active Scripting

        NO_JAVA = 0x00000100,   // Don't run Java Applets

        NO_RUNACTIVEXCTLS = 0x00000200, // Don't run ActiveX Controls

        NO_DLACTIVEXCTLS = 0x00000400,  // Don't download Controls

        DOWNLOADONLY = 0x00000800,  // Download but don't display page

        NO_FRAMEDOWNLOAD = 0x00001000,  // Don't download frames

        RESYNCHRONIZE = 0x00002000, // Reload if newer version available

        PRAGMA_NO_CACHE = 0x00004000,   // Equivalant to "pragma: no-cache" header

        NO_BEHAVIORS = 0x00008000,  // Don't use behaviors

        NO_METACHARSET = 0x00010000,    // Don't require meta-charset before using it

        URL_ENCODING_DISABLE_UTF8 = 0x00020000,   // Don't send UTF-8 url encode bytes

        URL_ENCODING_ENABLE_UTF8 = 0x00040000,    // Send UTF-8 url encode bytes

        NO_CLIENTPULL = 0x20000000, // Tell URLMon to not support ClientPull like refreshes

        SILENT = 0x40000000,    // Silent mode, users shouldn't see UI

        OFFLINEIFNOTCONNECTED = 0x80000000, // Go offline if failed to connect

        /// <summary>
        /// Same value as OFFLINEIFNOTCONNECTED; the two names are interchangeable.
        /// </summary>
        OFFLINE = 0x80000000,   // For downloading offline, there is no UI so may prompt

        FORCEOFFLINE = 0x10000000    // Force urlmon offline logic to think we're offline 
    }
}
