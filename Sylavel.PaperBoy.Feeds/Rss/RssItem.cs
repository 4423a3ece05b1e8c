/*
 * Copies one item of a parsed syndication document into fixed serializable fields. It takes the
 * first link, author and category. It falls back to empty text, about:blank or DateTime.MinValue
 * when a part is missing. The comment address, comment feed and comment count come from element
 * extensions found by name and namespace. Nothing changes after construction, and IsNotRead is
 * always false.
 */
using System;
using System.Linq;
using System.ServiceModel.Syndication;

namespace Sylavel.PaperBoy.Feeds.Rss {
  [Serializable]
  public class RssItem : RssElement, IFeedItem {
    private string title = "";
    private Uri link = RssDefault.Uri;
    private string description = "";
    private string author = "";
    private string category = "";
    private DateTime date = DateTime.MinValue;
    private Uri comments;
    private Uri commentRss;
    private int commentsCount;

    internal RssItem(SyndicationItem item) {
      if (item.Title != null)
        title = item.Title.Text;
      SyndicationLink itemLink = item.Links.FirstOrDefault();
      if (itemLink != null)
        link = itemLink.Uri;
      // Text content is preferred; content of any other kind falls back to the summary.
      TextSyndicationContent content = item.Content as TextSyndicationContent ?? item.Summary;
      if (content != null)
        description = content.Text;
      SyndicationPerson person = item.Authors.FirstOrDefault();
      if (person != null)
        author = person.Name ?? person.Email;
      SyndicationCategory itemCategory = item.Categories.FirstOrDefault();
      if (itemCategory != null)
        category = itemCategory.Name;
      // The default DateTimeOffset means no date was given; otherwise the date is converted to
      // local time.
      if (item.PublishDate != default(DateTimeOffset))
        date = item.PublishDate.LocalDateTime;
      // The comments element is looked up with an empty namespace; the comment count shares the
      // local name "comments" but is told apart by the slash namespace.
      comments = FeedItem.ToUri(Extension<string>(item, "comments", ""));
      commentRss = FeedItem.ToUri(Extension<string>(item, "commentRss", FeedItem.WfwNamespace));
      // With no such extension, FirstOrDefault gives 0.
      commentsCount = Extension<int>(item, "comments", FeedItem.SlashNamespace);
    }

    private static T Extension<T>(SyndicationItem item, string name, string ns) {
      // Each matching extension is deserialized as T; content that can't be read as T makes the
      // call throw.
      return item.ElementExtensions.ReadElementExtensions<T>(name, ns).FirstOrDefault();
    }

    public string Title {
      get { return title; }
    }

    public Uri Link {
      get { return link; }
    }

    public string Description {
      get { return description; }
    }

    public string Author {
      get { return author; }
    }

    public string Category {
      get { return category; }
    }

    public DateTime PubDate {
      get { return date; }
    }

    public Uri Comments {
      get { return comments; }
    }

    public Uri CommentRss {
      get { return commentRss; }
    }

    public int CommentsCount {
      get { return commentsCount; }
    }

    /// <summary>
    /// Comments keep no read state.
    /// </summary>
    public bool IsNotRead {
      get { return false; }
    }
  }
}
