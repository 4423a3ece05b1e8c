using System;

namespace Sylavel.PaperBoy.Feeds.Rss {
  /// <summary>
  /// Enumerazione che rappresenta la versione del feed RSS
  /// </summary>
  [Serializable]
  public enum RssVersion {
    /// <summary>
    /// Valore non specificato nel documento
    /// </summary>
    Empty = 0,
    /// <summary>
    /// Versione non supportata
    /// </summary>
    NotSupported,
    /// <summary>
    /// Versione 0.9
    /// </summary>
    RSS090,
    /// <summary>
    /// Versione 0.91
    /// </summary>
    RSS091,
    /// <summary>
    /// Versione 0.92
    /// </summary>
    RSS092,
    /// <summary>
    /// Versione 1.0
    /// </summary>
    RSS10,
    /// <summary>
    /// Versione 2.0
    /// </summary>
    RSS20,
  }
}
