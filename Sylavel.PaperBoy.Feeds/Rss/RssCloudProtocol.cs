using System;

namespace Sylavel.PaperBoy.Feeds.Rss {
  /// <summary>
  /// Enumerazione che rappresenta i protocolli di comunicazione con i cloud
  /// </summary>
  /// <remarks>
  /// <para>
  /// I protocolli supportati sono differenti in base alla versione che stiamo analizzando
  /// </para>
  /// </remarks>
  [Serializable]
  public enum RssCloudProtocol {
    /// <summary>
    /// Valore vuoto: non presente in tutte le versioni
    /// </summary>
    Empty = 0,
    /// <summary>
    /// Il protocollo non è supportato dalla versione attuale di aggregatore
    /// </summary>
    NotSupported,
    /// <summary>
    /// Comunicazione effettuata tramite il protocollo xmlrpc, presente nelle specifiche 0.92 e 2.0
    /// </summary>
    XmlRpc,
    /// <summary>
    /// Comunicazione effettuata tramite il protocollo soap, presente nelle specifiche 0.92 e 2.0
    /// </summary>
    Soap,
    /// <summary>
    /// Comunicazione effettuata tramite il protocollo http post, presente nella specifica 2.0
    /// </summary>
    HttpPost,
  }
}
