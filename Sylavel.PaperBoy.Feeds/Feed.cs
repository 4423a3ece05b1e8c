/*
 * Wraps one platform feed found at a path and turns its platform events into property-change
 * notifications for bound views. The base constructor sets Path, and the Path setter calls
 * Refresh, so feed is bound before this constructor asks for a watcher. A finished download
 * reloads the items only if a view has already created them. A rename moves the manager's
 * weak-reference entry to the new path and rebinds the wrapper. Most properties read or write
 * straight through to the platform object.
 */
using System;
using System.Collections;
using Microsoft.Feeds.Interop;

namespace Sylavel.PaperBoy.Feeds {
  public class Feed : FeedBase, IFeed, IDelete {
    internal Microsoft.Feeds.Interop.IFeed feed;
    internal IFeedEvents_Event watcher;

    private FeedItemCollection _items;

    internal Feed(FeedsManager feedsManager, string path)
      : base(feedsManager, path) {
      // FES_SELF_ONLY limits the watcher to this feed's own events.
      watcher = (IFeedEvents_Event)feed.GetWatcher(FEEDS_EVENTS_SCOPE.FES_SELF_ONLY, FEEDS_EVENTS_MASK.FEM_FEEDEVENTS);
      watcher.FeedDownloading += new IFeedEvents_FeedDownloadingEventHandler(watcher_FeedDownloading);
      watcher.FeedDownloadCompleted += new IFeedEvents_FeedDownloadCompletedEventHandler(watcher_FeedDownloadCompleted);
      watcher.FeedItemCountChanged += new IFeedEvents_FeedItemCountChangedEventHandler(watcher_FeedItemCountChanged);
      watcher.FeedRenamed += new IFeedEvents_FeedRenamedEventHandler(watcher_FeedRenamed);
    }

    private void watcher_FeedDownloading(string Path) {
      OnPropertyChanged("DownloadStatus");
    }

    private void watcher_FeedDownloadCompleted(string Path, FEEDS_DOWNLOAD_ERROR Error) {
      // Null means no view has asked for Items yet, so there is nothing to reload.
      if (_items != null)
        _items.Refresh();
      // A download can change the unread count, the error and the status together, so each bound
      // property is notified.
      OnPropertyChanged("UnreadItemCount");
      OnPropertyChanged("HasUnreadItems");
      OnPropertyChanged("LastDownloadError");
      OnPropertyChanged("DownloadStatus");
    }

    private void watcher_FeedItemCountChanged(string Path, int itemCountType) {
      OnPropertyChanged("UnreadItemCount");
      OnPropertyChanged("HasUnreadItems");
    }

    private void watcher_FeedRenamed(string Path, string oldPath) {
      // Order matters: the old key is dropped first, then setting Path rebinds feed to the object
      // at the new path through Refresh, then the wrapper is stored under the new key.
      feedsManager.allfeeds.Remove(oldPath);
      this.Path = Path;
      feedsManager.allfeeds[Path] = new WeakReference(this);
      // Raised after rebinding, so readers get the new name.
      OnPropertyChanged("Name");
      OnPropertyChanged("Path");
    }

    public override string Type {
      get { return typeof(Feed).Name; }
    }

    public string Name {
      get { return feed.Name; }
      set { feed.Rename(value); }
    }

    /// <summary>
    /// The folder that holds the feed
    /// </summary>
    public FeedFolder Parent {
      get { return (FeedFolder)feedsManager.GetFeedByPathFromCache(((Microsoft.Feeds.Interop.IFeedFolder)feed.Parent).Path); }
    }

    IFeedFolder IFeed.Parent {
      get { return Parent; }
    }

    public Uri Url {
      // new Uri throws on text that is not a valid absolute address, unlike FeedItem.ToUri, which
      // gives null.
      get { return new Uri(feed.Url); }
    }

    /// <summary>
    /// Empty until it is refreshed: the list control that binds it does so (IRefresh)
    /// </summary>
    public FeedItemCollection Items {
      get {
        if (_items == null) {
          // Double-checked: the inner test stops a second collection from being created when
          // another thread made one while this one waited for the lock.
          lock (this) {
            if (_items == null)
              _items = new FeedItemCollection(this);
          }
        }
        return _items;
      }
    }

    IList IFeed.Items {
      get { return Items; }
    }

    public int UnreadItemCount {
      get { return feed.UnreadItemCount; }
    }

    public bool HasUnreadItems {
      get { return UnreadItemCount > 0; }
    }

    public FeedInterval SyncSetting {
      get { return (FeedInterval)feed.SyncSetting; }
      set { feed.SyncSetting = (FEEDS_SYNC_SETTING)value; }
    }

    /// <summary>
    /// Synchronisation interval in minutes
    /// </summary>
    public int Interval {
      get { return feed.Interval; }
      set { feed.Interval = value; }
    }

    public bool DownloadEnclosuresAutomatically {
      get { return feed.DownloadEnclosuresAutomatically; }
      set { feed.DownloadEnclosuresAutomatically = value; }
    }

    public int MaxItemCount {
      get { return feed.MaxItemCount; }
      set { feed.MaxItemCount = value; }
    }

    public FeedDownloadStatus DownloadStatus {
      get { return (FeedDownloadStatus)feed.DownloadStatus; }
    }

    public FeedDownloadError LastDownloadError {
      get { return (FeedDownloadError)feed.LastDownloadError; }
    }

    public void MarkAllItemsRead() {
      feed.MarkAllItemsRead();
    }

    public void AsyncDownload() {
      feed.AsyncDownload();
    }

    public void Delete() {
      feed.Delete();
    }

    protected override void Refresh() {
      // Called from the Path setter, including during the base constructor, before this class's
      // constructor body has run.
      this.feed = (Microsoft.Feeds.Interop.IFeed)this.feedsManager.feedsManager.GetFeed(this.Path);
    }
  }
}
