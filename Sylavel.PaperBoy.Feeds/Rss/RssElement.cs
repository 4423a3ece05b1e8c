using System;

namespace Sylavel.PaperBoy.Feeds.Rss {
  /// <summary>
  /// Base of the elements of an RSS document
  /// </summary>
  [Serializable]
  public abstract class RssElement {
  }
}
