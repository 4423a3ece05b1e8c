// Stand-in for the Windows RSS Platform (Microsoft.Feeds.Interop): its enumerations, with the
// platform's names and values.
namespace Microsoft.Feeds.Interop {
  public enum FEEDS_SYNC_SETTING {
    FSS_DEFAULT = 0,
    FSS_INTERVAL = 1,
    FSS_MANUAL = 2,
    FSS_SUGGESTED = 3,
  }

  public enum FEEDS_DOWNLOAD_STATUS {
    FDS_NONE = 0,
    FDS_PENDING = 1,
    FDS_DOWNLOADING = 2,
    FDS_DOWNLOADED = 3,
    FDS_DOWNLOAD_FAILED = 4,
  }

  /// <summary>
  /// The download in this stub sets only FDE_NONE, FDE_DOWNLOAD_FAILED and FDE_INVALID_FEED_FORMAT;
  /// the platform reports other errors too.
  /// </summary>
  public enum FEEDS_DOWNLOAD_ERROR {
    FDE_NONE = 0,
    FDE_DOWNLOAD_FAILED = 1,
    FDE_INVALID_FEED_FORMAT = 2,
    FDE_NORMALIZATION_FAILED = 3,
    FDE_PERSISTENCE_FAILED = 4,
    FDE_DOWNLOAD_BLOCKED = 5,
    FDE_CANCELED = 6,
    FDE_UNSUPPORTED_AUTH = 7,
    FDE_BACKGROUND_DOWNLOAD_DISABLED = 8,
    FDE_NOT_EXIST = 9,
    FDE_UNSUPPORTED_MSXML = 10,
    FDE_UNSUPPORTED_DTD = 11,
    FDE_DOWNLOAD_SIZE_LIMIT_EXCEEDED = 12,
  }

  public enum FEEDS_EVENTS_SCOPE {
    FES_ALL = 0,
    FES_SELF_ONLY = 1,
    FES_SELF_AND_CHILDREN_ONLY = 2,
  }

  public enum FEEDS_EVENTS_MASK {
    FEM_FOLDEREVENTS = 1,
    FEM_FEEDEVENTS = 2,
  }

  public enum FEEDS_XML_INCLUDE_FLAGS {
    FXIF_NONE = 0,
    FXIF_CF_EXTENSIONS = 1,
  }
}
