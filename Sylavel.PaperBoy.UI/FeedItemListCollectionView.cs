/*
 * Shows the comments of one feed item as a collection view that loads them lazily. The view owns
 * an ObservableCollectionEx as its source. On each refresh after the first, RefreshOverride swaps
 * in a WaitFeedItem placeholder and reads the comment RSS on a thread-pool thread. It then hands
 * the result back through the dispatcher, where OnLoadCommentsCompleted fills the list with the
 * first channel's items. Every batch of list changes is followed by InvalidateData.
 */
using Sylavel.PaperBoy.Feeds;
using System.Windows.Data;
using Sylavel.PaperBoy.Feeds.Rss;
using System.Threading;
using System.Windows.Threading;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Sylavel.PaperBoy.UI
{
    public class FeedItemListCollectionView : CollectionView
    {
        /// <summary>
        /// The feed item whose comments are shown; its CommentRss gates loading and its
        /// CommentsCount answers IsEmpty.
        /// </summary>
        private readonly IFeedItem item;
        private readonly ObservableCollectionEx<IFeedItem> list;
        /// <summary>
        /// True until the first RefreshOverride. That call only raises Reset and starts no
        /// download; every later refresh fetches the comments.
        /// </summary>
        private bool firstRefresh = true;

        public FeedItemListCollectionView(IFeedItem item)
            : base(new ObservableCollectionEx<IFeedItem>())
        {
            this.item = item;
            // SourceCollection is the collection passed to the base constructor, so this cast
            // keeps a typed handle to that same list.
            list = (ObservableCollectionEx<IFeedItem>) SourceCollection;
        }

        public override bool IsEmpty
        {
            // Answers from the item's comment count, not from the list. For example, with
            // CommentsCount 0 the view reports empty even while the WaitFeedItem placeholder sits
            // in the list.
            get { return item.CommentsCount == 0; }
        }

        /// <summary>
        /// Refresh view of items
        /// </summary>
        protected override void RefreshOverride()
        {
            // An item with no comment feed never loads, and the list keeps whatever it already
            // holds.
            if (item.CommentRss == null)
                return;

            if (firstRefresh)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                firstRefresh = false;
            }
            else
            {
                // The placeholder replaces any earlier comments at once, so a waiting entry is
                // visible while the download runs.
                using(list.StartDeferRefresh(false))
                {
                    list.Clear();
                    list.Add(new WaitFeedItem());
                }
                // Announces the placeholder to bound controls before the background load is
                // queued.
                InvalidateData();
                // Runs off the UI thread; Read gives a feed with no channel when the comment feed can't be read.
                ThreadPool.QueueUserWorkItem(LoadComments);
            }
        }

        private void LoadComments(object state)
        {
            // Runs on a pool thread; the feed is passed on as callback state instead of the list
            // being changed here.
            RssFeed feed = RssFeed.Read(item.CommentRss.ToString());
            // Queues the completion on the view's dispatcher, so the list is refilled on that
            // thread rather than on the worker.
            this.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new WaitCallback(OnLoadCommentsCompleted),
                feed);
        }

        private void OnLoadCommentsCompleted(object state)
        {
            RssFeed feed = (RssFeed)state;
            using (list.StartDeferRefresh(false))
            {
                list.Clear();
                // With no channel the list stays empty, which also removes the placeholder; only
                // the first channel's items are ever shown.
                if (feed.Channels.Count > 0)
                {
                    foreach (IFeedItem comment in feed.Channels[0].Items)
                    {
                        list.Add(comment);
                    }
                }
            }
            InvalidateData();
        }

        /// <summary>
        /// Raises Count and Item[] change notifications and then a Reset, so bound controls re-read
        /// the whole list after each batch of changes.
        /// </summary>
        private void InvalidateData()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
