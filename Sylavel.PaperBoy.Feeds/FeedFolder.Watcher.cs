/*
 * The folder constructor runs after the base constructor has set Path, whose setter calls Refresh.
 * It then asks for a watcher limited to this folder's own events. It subscribes handlers for
 * added, deleted, renamed and moved folders and feeds, and for item count changes.
 */
using Microsoft.Feeds.Interop;

namespace Sylavel.PaperBoy.Feeds {
  public partial class FeedFolder {
    internal FeedFolder(FeedsManager feedsManager, string path)
      : base(feedsManager, path) {
      // FES_SELF_ONLY with FEM_FOLDEREVENTS restricts the watcher to folder-level events of this
      // folder alone.
      watcher = (IFeedFolderEvents_Event)feedFolder.GetWatcher(FEEDS_EVENTS_SCOPE.FES_SELF_ONLY, FEEDS_EVENTS_MASK.FEM_FOLDEREVENTS);
      watcher.FolderAdded += new IFeedFolderEvents_FolderAddedEventHandler(watcher_FolderAdded);
      watcher.FolderDeleted += new IFeedFolderEvents_FolderDeletedEventHandler(watcher_FolderDeleted);
      watcher.FolderRenamed += new IFeedFolderEvents_FolderRenamedEventHandler(watcher_FolderRenamed);
      watcher.FolderMovedFrom += new IFeedFolderEvents_FolderMovedFromEventHandler(watcher_FolderMovedFrom);
      watcher.FolderItemCountChanged += new IFeedFolderEvents_FolderItemCountChangedEventHandler(watcher_FolderItemCountChanged);
      watcher.FeedAdded += new IFeedFolderEvents_FeedAddedEventHandler(watcher_FeedAdded);
      watcher.FeedDeleted += new IFeedFolderEvents_FeedDeletedEventHandler(watcher_FeedDeleted);
      watcher.FeedMovedFrom += new IFeedFolderEvents_FeedMovedFromEventHandler(watcher_FeedMovedFrom);
    }
  }
}
