using Microsoft.Feeds.Interop;

namespace Sylavel.PaperBoy.Feeds {
  public class FeedItemCollection : ObservableCollectionEx<FeedItem>, IRefresh {
    private readonly Feed _feed;

    internal FeedItemCollection(Feed feed) {
      _feed = feed;
    }

    /// <summary>
    /// Reloads the items from the platform in one batch, so a view sees one Reset.
    /// </summary>
    public void Refresh() {
      using (StartDeferRefresh(true)) {
        Clear();

        IFeedsEnum items = (IFeedsEnum)_feed.feed.Items;
        for (int i = 0; i < items.Count; i++)
          Add(new FeedItem(_feed, (Microsoft.Feeds.Interop.IFeedItem)items.Item(i)));
      }
    }
  }
}
