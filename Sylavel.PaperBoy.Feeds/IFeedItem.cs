/*
 * Read-only view of one feed article: author, comment links and count, description, category,
 * link, publication date, title and read state.
 */
using System;

namespace Sylavel.PaperBoy.Feeds {
  public interface IFeedItem {
    string Author { get; }
    Uri Comments { get; }
    Uri CommentRss { get; }
    int CommentsCount { get; }
    string Description { get; }
    string Category { get; }
    Uri Link { get; }
    DateTime PubDate { get; }
    string Title { get; }
    Boolean IsNotRead { get; }
  }
}
