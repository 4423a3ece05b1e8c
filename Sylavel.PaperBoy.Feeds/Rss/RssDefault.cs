using System;

namespace Sylavel.PaperBoy.Feeds.Rss {
  /// <summary>
  /// Default values of the elements that a document leaves unset
  /// </summary>
  public sealed class RssDefault {
    /// <summary>
    /// The value of an unset address
    /// </summary>
    public static readonly Uri Uri = new Uri("about:blank");

    private RssDefault() {
    }

    public static string Check(string input) {
      return input == null ? string.Empty : input;
    }

    public static Uri Check(Uri input) {
      return input == null ? Uri : input;
    }
  }
}
