using System;
using System.Collections.Generic;
using System.ServiceModel.Syndication;
using System.Xml;

namespace Sylavel.PaperBoy.Feeds.Rss {
  [Serializable]
  public class RssFeed : RssElement {
    private readonly List<RssChannel> channels = new List<RssChannel>();

    public List<RssChannel> Channels {
      get { return channels; }
    }

    /// <summary>
    /// Reads an RSS 2.0 or Atom document from its address. A document that can't be read, or whose
    /// items can't, gives a feed with no channel.
    /// </summary>
    public static RssFeed Read(string url) {
      RssFeed feed = new RssFeed();
      SyndicationFeed document;
      RssChannel channel = new RssChannel();
      try {
        using (XmlReader reader = XmlReader.Create(url))
          document = SyndicationFeed.Load(reader);
        foreach (SyndicationItem item in document.Items)
          channel.Items.Add(new RssItem(item));
      }
      catch (Exception) {
        return feed;
      }

      feed.Channels.Add(channel);
      return feed;
    }
  }
}
