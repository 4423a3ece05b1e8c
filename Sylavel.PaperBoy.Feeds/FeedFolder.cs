/*
 * Wraps one folder of the Windows feeds store as an observable node. Store events reach the
 * watcher handlers, which keep two things in step with adds, deletes, moves and renames: the
 * manager's path cache (allfeeds, keyed by path and holding weak references) and the
 * FoldersAndFeeds lists of the affected parents. Counts and names are read live from the interop
 * folder, and failed count reads are reported as 0. Refresh fetches the interop folder again by
 * Path and looks up the parent in the cache.
 */
using System;
using Microsoft.Feeds.Interop;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace Sylavel.PaperBoy.Feeds {
  public partial class FeedFolder : FeedBase, IDelete, IFeedFolder {
    internal Microsoft.Feeds.Interop.IFeedFolder feedFolder;
    internal IFeedFolderEvents_Event watcher;

    private FeedFolder _parent;
    private FeedBaseCollection _foldersAndFeeds;
    private MergedCollection _items;

    /// <summary>
    /// oldParent is captured before Path is set, because feed.Parent is read again afterwards to
    /// pick the list the feed is added to.
    /// </summary>
    private void watcher_FeedMovedFrom(string Path, string oldPath) {
      Feed feed = feedsManager.GetFeedByPathFromCache(oldPath) as Feed;
      if (feed != null) {
        FeedFolder oldParent = feed.Parent;
        feed.Path = Path;

        feedsManager.allfeeds.Remove(oldPath);

        oldParent.FoldersAndFeeds.Remove(feed);
        feed.Parent.FoldersAndFeeds.Add(feed);

        // The cache entry is stored under the new path with a fresh weak reference.
        feedsManager.allfeeds[Path] = new WeakReference(feed);
      }
    }

    private void watcher_FeedDeleted(string Path) {
      // A path that is not in the cache returns null, and the event is then ignored.
      FeedBase feed = feedsManager.GetFeedByPathFromCache(Path);
      if (feed != null) {
        feedsManager.allfeeds.Remove(Path);

        ((Feed)feed).Parent.FoldersAndFeeds.Remove(feed);
      }
    }

    private void watcher_FeedAdded(string Path) {
      FoldersAndFeeds.Add(new Feed(feedsManager, Path));
    }

    private void watcher_FolderMovedFrom(string Path, string oldPath) {
      FeedFolder folder = feedsManager.GetFeedByPathFromCache(oldPath) as FeedFolder;
      if (folder != null) {

        feedsManager.allfeeds.Remove(oldPath);

        // The folder leaves its current parent's list before its Path changes.
        folder.Parent.FoldersAndFeeds.Remove(folder);

        folder.Path = Path;
        // The children are reloaded because their paths lie under the moved folder's path.
        folder.FoldersAndFeeds.Refresh();

        folder.Parent.FoldersAndFeeds.Add(folder);

        feedsManager.allfeeds[Path] = new WeakReference(folder);
      }
    }

    /// <summary>
    /// Only this wrapper's Path is updated. Name is read live from the interop folder, so raising
    /// the event is enough to refresh it.
    /// </summary>
    private void watcher_FolderRenamed(string Path, string oldPath) {
      this.Path = Path;
      OnPropertyChanged("Name");
      OnPropertyChanged("Path");
    }

    private void watcher_FolderDeleted(string Path) {
      FeedBase folder = feedsManager.GetFeedByPathFromCache(Path);
      if (folder != null) {
        feedsManager.allfeeds.Remove(Path);

        ((FeedFolder)folder).Parent.FoldersAndFeeds.Remove(folder);
      }
    }

    private void watcher_FolderAdded(string Path) {
      FoldersAndFeeds.Add(new FeedFolder(feedsManager, Path));
    }

    /// <summary>
    /// itemCountType is ignored. Every count change causes a full Refresh and notifications for all
    /// three count properties.
    /// </summary>
    private void watcher_FolderItemCountChanged(string Path, int itemCountType) {
      Refresh();
      OnPropertyChanged("TotalItemCount");
      OnPropertyChanged("UnreadItemCount");
      OnPropertyChanged("HasUnreadItems");
    }

    public override string Type {
      get { return typeof(FeedFolder).Name; }
    }

    /// <summary>
    /// Recupera il numero di articoli totali del commonfeed
    /// </summary>
    public int TotalItemCount {
      get {
        try {
          return feedFolder.TotalItemCount;
        }
        catch (Exception) {
          // Any failure of the interop read is reported as an empty folder.
          return 0;
        }
      }
    }

    public bool HasUnreadItems {
      get {
        // Also false when the unread count cannot be read, since that read returns 0.
        return UnreadItemCount > 0;
      }
    }

    public int UnreadItemCount {
      get {
        try {
          return feedFolder.TotalUnreadItemCount;
        }
        catch (Exception) {
          return 0;
        }
      }
    }

    /// <summary>
    /// Double-checked lazy creation under lock(this). The collection starts empty until Refresh is
    /// called.
    /// </summary>
    public FeedBaseCollection FoldersAndFeeds {
      get {
        if (_foldersAndFeeds == null) {
          lock (this) {
            if (_foldersAndFeeds == null)
              _foldersAndFeeds = new FeedBaseCollection(this);
          }
        }

        return _foldersAndFeeds;
      }
    }

    /// <summary>
    /// Built once and cached without a lock. Only direct Feed children contribute, and subfolders
    /// are skipped. Feeds added to FoldersAndFeeds later are not merged in.
    /// </summary>
    public MergedCollection Items {
      get {
        if (_items == null) {
          List<INotifyCollectionChanged> items = new List<INotifyCollectionChanged>();
          // NOTE: questa operazione richiede tempo :(
          if (FoldersAndFeeds.Count == 0)
            FoldersAndFeeds.Refresh();

          foreach (FeedBase feed in FoldersAndFeeds) {
            if (feed is Feed)
              items.Add(((Feed)feed).Items);
          }
          _items = new MergedCollection(items.ToArray());
        }
        return _items;
      }
    }

    IList IFeed.Items {
      get { return Items; }
    }

    IFeedFolder IFeed.Parent {
      get { return Parent; }
    }

    public FeedFolder Parent {
      get { return _parent; }
    }

    public string Name {
      get { return feedFolder.Name; }
      set { feedFolder.Rename(value); }
    }

    public bool IsRoot {
      get { return feedFolder.IsRoot; }
    }

    public void Delete() {
      this.feedFolder.Delete();
    }

    public void CreateSubfolder(string folderName) {
      this.feedFolder.CreateSubfolder(folderName);
    }

    protected override void Refresh() {
      // The interop folder is looked up again by Path, so a wrapper whose Path changed points at
      // the new location.
      this.feedFolder = (Microsoft.Feeds.Interop.IFeedFolder)this.feedsManager.feedsManager.GetFolder(this.Path);

      // An empty Path marks the root folder, which keeps a null parent.
      if (this.Path.Length > 0)
        _parent = (FeedFolder)feedsManager.GetFeedByPathFromCache(((Microsoft.Feeds.Interop.IFeedFolder)feedFolder.Parent).Path);

      OnPropertyChanged("Parent");
    }
  }
}
