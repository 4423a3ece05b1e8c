/*
 * Serializable holder of a channel's items; the list is created once and modified in place.
 */
using System;
using System.Collections.Generic;

namespace Sylavel.PaperBoy.Feeds.Rss {
  [Serializable]
  public class RssChannel : RssElement {
    private readonly List<RssItem> items = new List<RssItem>();

    public List<RssItem> Items {
      get { return items; }
    }
  }
}
