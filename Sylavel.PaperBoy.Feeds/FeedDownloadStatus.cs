/*
 * States of a feed download, from None through Pending and Downloading to Downloaded or Failed.
 */
namespace Sylavel.PaperBoy.Feeds {
  public enum FeedDownloadStatus {
    None = 0,
    Pending = 1,
    Downloading = 2,
    Downloaded = 3,
    Failed = 4,
  }
}
