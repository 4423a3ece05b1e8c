/*
 * Wraps one platform feed item for binding. Most values are read live from the platform object,
 * but the category and the comment extensions are parsed once from the item's XML at construction.
 * Addresses pass through ToUri, which gives null instead of throwing when the text is not an
 * absolute URI. Setting IsRead writes through and notifies both IsRead and its inverse IsNotRead.
 * Delete removes the item on the platform first, then from its feed's Items collection.
 */
using System;
using System.Xml.Linq;
using Microsoft.Feeds.Interop;

namespace Sylavel.PaperBoy.Feeds {
  public class FeedItem : NotifyItem, IFeedItem, IDelete {
    internal const string WfwNamespace = "http://wellformedweb.org/CommentAPI/";
    internal const string SlashNamespace = "http://purl.org/rss/1.0/modules/slash/";

    internal Microsoft.Feeds.Interop.IFeedItem feedItem;

    private readonly Feed _feed;
    private readonly string _category;
    private readonly Uri _commentRss;
    private readonly int _commentsCount;
    private bool _skipMarkAsRead;

    internal FeedItem(Feed feed, Microsoft.Feeds.Interop.IFeedItem feedItem) {
      _feed = feed;
      this.feedItem = feedItem;

      // The extensions are read from the item's XML
      XElement xml = XElement.Parse(feedItem.Xml(FEEDS_XML_INCLUDE_FLAGS.FXIF_CF_EXTENSIONS));
      // The cast gives null when the element is absent; the name has no namespace, so only an
      // unqualified category element matches.
      _category = (string)xml.Element("category");
      _commentRss = ToUri((string)xml.Element(XName.Get("commentRss", WfwNamespace)));
      // The int? cast gives null for a missing element, so the count defaults to 0; text that is
      // not an integer makes it throw FormatException out of the constructor.
      _commentsCount = (int?)xml.Element(XName.Get("comments", SlashNamespace)) ?? 0;
    }

    internal static Uri ToUri(string value) {
      Uri uri;
      // A null, relative or malformed value, such as "page.html", fails TryCreate and yields null.
      return Uri.TryCreate(value, UriKind.Absolute, out uri) ? uri : null;
    }

    public string Title {
      get { return feedItem.Title; }
    }

    public Uri Link {
      get { return ToUri(feedItem.Link); }
    }

    public string Description {
      get { return feedItem.Description; }
    }

    public string Author {
      get { return feedItem.Author; }
    }

    public DateTime PubDate {
      get { return feedItem.PubDate; }
    }

    public string Category {
      get { return _category; }
    }

    public Uri Comments {
      get { return ToUri(feedItem.Comments); }
    }

    public Uri CommentRss {
      get { return _commentRss; }
    }

    public int CommentsCount {
      get { return _commentsCount; }
    }

    public int LocalId {
      get { return feedItem.LocalId; }
    }

    public bool IsRead {
      get { return feedItem.IsRead; }
      set {
        feedItem.IsRead = value;
        OnPropertyChanged("IsRead");
        OnPropertyChanged("IsNotRead");
      }
    }

    public bool IsNotRead {
      get { return !IsRead; }
    }

    public bool SkipMarkAsRead {
      get { return _skipMarkAsRead; }
      // Plain state with no change notification.
      set { _skipMarkAsRead = value; }
    }

    /// <summary>
    /// The address of the feed that the item came from
    /// </summary>
    public Uri DownloadUrl {
      get { return ToUri(feedItem.DownloadUrl); }
    }

    public void Delete() {
      feedItem.Delete();
      // Reading Items creates the collection if needed; Remove matches by reference and does
      // nothing if the item isn't there.
      _feed.Items.Remove(this);
    }
  }
}
