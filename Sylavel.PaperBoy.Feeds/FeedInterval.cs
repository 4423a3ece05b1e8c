/*
 * How a feed is scheduled for updates: default, a set interval, or manual only.
 */
namespace Sylavel.PaperBoy.Feeds {
  public enum FeedInterval {
    Default = 0,
    Interval = 1,
    Manually = 2,
  }
}
