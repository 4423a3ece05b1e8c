/*
 * Reasons a feed download can fail, numbered 0 to 12, with None meaning no error occurred.
 */
namespace Sylavel.PaperBoy.Feeds {
  public enum FeedDownloadError {
    None = 0,
    DownloadFailed = 1,
    InvalidFeedFormat = 2,
    NormalizationFailed = 3,
    PersistenceFailed = 4,
    DownloadBlocked = 5,
    Canceled = 6,
    UnsupportedAuth = 7,
    BackgroundDownloadDisabled = 8,
    NotExist = 9,
    UnsupportedMSXml = 10,
    UnsupportedDtd = 11,
    DownloadSizeLimitExceteed = 12,
  }
}
