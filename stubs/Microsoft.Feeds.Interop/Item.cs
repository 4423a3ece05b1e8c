// Stand-in for the Windows RSS Platform (Microsoft.Feeds.Interop): an item of a feed, an entry of
// its ".feed" file that holds the item's XML as the feed gave it, its local id and its read flag.
using System;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Xml.Linq;

namespace Microsoft.Feeds.Interop {
  internal class Item : IFeedItem {
    private readonly FeedStore store;
    private readonly string feedPath;
    private readonly string downloadUrl;
    private readonly int localId;
    private readonly XElement xml;
    private readonly SyndicationItem item;
    private bool isRead;

    internal Item(FeedStore store, string feedPath, string downloadUrl, XElement entry) {
      this.store = store;
      this.feedPath = feedPath;
      this.downloadUrl = downloadUrl;
      localId = (int)entry.Attribute("localId");
      isRead = (bool)entry.Attribute("read");
      xml = entry.Elements().First();
      item = SyndicationItem.Load(xml.CreateReader());
    }

    internal static Uri LinkOf(SyndicationItem item) {
      SyndicationLink link = item.Links.FirstOrDefault(l => string.IsNullOrEmpty(l.RelationshipType) || l.RelationshipType == "alternate");
      return link == null ? null : link.Uri;
    }

    public string Xml(FEEDS_XML_INCLUDE_FLAGS includeFlags) {
      return xml.ToString();
    }

    public string Title {
      get { return item.Title == null ? null : item.Title.Text; }
    }

    public string Link {
      get {
        Uri link = LinkOf(item);
        return link == null ? null : link.ToString();
      }
    }

    public string Description {
      get {
        TextSyndicationContent content = item.Content as TextSyndicationContent ?? item.Summary;
        return content == null ? null : content.Text;
      }
    }

    public DateTime PubDate {
      get {
        DateTimeOffset date = item.PublishDate != default(DateTimeOffset) ? item.PublishDate : item.LastUpdatedTime;
        return date == default(DateTimeOffset) ? DateTime.MinValue : date.LocalDateTime;
      }
    }

    public string Comments {
      get { return (string)xml.Element("comments"); }
    }

    public string Author {
      get {
        SyndicationPerson author = item.Authors.FirstOrDefault();
        return author == null ? null : author.Name ?? author.Email;
      }
    }

    /// <summary>
    /// The flag that the store holds now, as MarkAllItemsRead or another item of the same entry left
    /// it; an entry gone meanwhile (its feed renamed or deleted, or past the feed's limit) keeps the
    /// flag last known.
    /// </summary>
    public bool IsRead {
      get {
        XElement entry = store.ExistsFeed(feedPath) ? store.Read(feedPath, Entry) : null;
        if (entry != null)
          isRead = (bool)entry.Attribute("read");
        return isRead;
      }
      set {
        store.ChangeItems(feedPath, feed => Entry(feed).SetAttributeValue("read", value));
        isRead = value;
      }
    }

    public int LocalId {
      get { return localId; }
    }

    public void Delete() {
      store.ChangeItems(feedPath, feed => Entry(feed).Remove());
    }

    public string DownloadUrl {
      get { return downloadUrl; }
    }

    private XElement Entry(XElement feed) {
      return feed.Elements("entry").FirstOrDefault(e => (int)e.Attribute("localId") == localId);
    }
  }
}
