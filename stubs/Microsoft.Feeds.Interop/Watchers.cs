// Stand-in for the Windows RSS Platform (Microsoft.Feeds.Interop): the watchers that GetWatcher
// gives. An event reaches a watcher through the SynchronizationContext that was current where it
// was made, as COM brings events to the apartment that made the watcher, or at once without one.
using System;
using System.Threading;

namespace Microsoft.Feeds.Interop {
  internal abstract class Watcher {
    internal readonly string Root;
    internal string Path;
    private readonly SynchronizationContext context = SynchronizationContext.Current;

    protected Watcher(string root, string path) {
      Root = root;
      Path = path;
    }

    protected void Post(Action raise) {
      if (context == null)
        raise();
      else
        context.Post(delegate { raise(); }, null);
    }
  }

  internal sealed class FolderWatcher : Watcher, IFeedFolderEvents_Event {
    internal FolderWatcher(string root, string path) : base(root, path) {
    }

    public event IFeedFolderEvents_FolderAddedEventHandler FolderAdded;
    public event IFeedFolderEvents_FolderDeletedEventHandler FolderDeleted;
    public event IFeedFolderEvents_FolderRenamedEventHandler FolderRenamed;
    public event IFeedFolderEvents_FolderItemCountChangedEventHandler FolderItemCountChanged;
    public event IFeedFolderEvents_FeedDeletedEventHandler FeedDeleted;

    // The stand-in has no member that adds a feed or moves a folder or a feed: these are never raised.
    public event IFeedFolderEvents_FolderMovedFromEventHandler FolderMovedFrom { add { } remove { } }
    public event IFeedFolderEvents_FeedAddedEventHandler FeedAdded { add { } remove { } }
    public event IFeedFolderEvents_FeedMovedFromEventHandler FeedMovedFrom { add { } remove { } }

    internal void OnFolderAdded(string path) {
      Post(() => FolderAdded?.Invoke(path));
    }

    internal void OnFolderDeleted(string path) {
      Post(() => FolderDeleted?.Invoke(path));
    }

    internal void OnFolderRenamed(string path, string oldPath) {
      Post(() => FolderRenamed?.Invoke(path, oldPath));
    }

    internal void OnFolderItemCountChanged(string path, int itemCountType) {
      Post(() => FolderItemCountChanged?.Invoke(path, itemCountType));
    }

    internal void OnFeedDeleted(string path) {
      Post(() => FeedDeleted?.Invoke(path));
    }
  }

  internal sealed class FeedWatcher : Watcher, IFeedEvents_Event {
    internal FeedWatcher(string root, string path) : base(root, path) {
    }

    public event IFeedEvents_FeedDownloadingEventHandler FeedDownloading;
    public event IFeedEvents_FeedDownloadCompletedEventHandler FeedDownloadCompleted;
    public event IFeedEvents_FeedItemCountChangedEventHandler FeedItemCountChanged;
    public event IFeedEvents_FeedRenamedEventHandler FeedRenamed;

    internal void OnFeedDownloading(string path) {
      Post(() => FeedDownloading?.Invoke(path));
    }

    internal void OnFeedDownloadCompleted(string path, FEEDS_DOWNLOAD_ERROR error) {
      Post(() => FeedDownloadCompleted?.Invoke(path, error));
    }

    internal void OnFeedItemCountChanged(string path, int itemCountType) {
      Post(() => FeedItemCountChanged?.Invoke(path, itemCountType));
    }

    internal void OnFeedRenamed(string path, string oldPath) {
      Post(() => FeedRenamed?.Invoke(path, oldPath));
    }
  }
}
