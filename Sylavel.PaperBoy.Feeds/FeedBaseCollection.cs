/*
 * Observable list of one folder's direct children, rebuilt from the interop feed folder. Refresh
 * clears the list and adds a new wrapper for each subfolder, then for each feed. It does this
 * inside a deferred block, so listeners get one Reset at the end instead of one event per item.
 */
using Microsoft.Feeds.Interop;
using System;

namespace Sylavel.PaperBoy.Feeds {
  public class FeedBaseCollection : ObservableCollectionEx<FeedBase>, IRefresh {
    private readonly FeedFolder _folder;

    internal FeedBaseCollection(FeedFolder folder) {
      if (folder == null)
        throw new ArgumentNullException("folder");
      _folder = folder;
    }

    public FeedFolder Folder {
      get { return _folder; }
    }

    public void Refresh() {
      using (StartDeferRefresh(true)) {
        Clear();

        // Subfolders are added before feeds, so folders come first in the list.
        foreach (Microsoft.Feeds.Interop.IFeedFolder item in (IFeedsEnum)Folder.feedFolder.Subfolders) {
          FeedFolder folder = new FeedFolder(Folder.feedsManager, item.Path);
          Add(folder);
        }
        foreach (Microsoft.Feeds.Interop.IFeed item in (IFeedsEnum)Folder.feedFolder.Feeds) {
          Feed feed = new Feed(Folder.feedsManager, item.Path);
          Add(feed);
        }
      }
    }
  }
}
