/*
 * A process-wide single instance that wraps the platform feeds manager and hands out wrappers for
 * folder and feed paths. FeedBase's constructor records each new wrapper in allfeeds under its
 * path, so GetFeedByPathFromCache returns the same live wrapper for a path while anything still
 * holds it, and builds a new one otherwise. The empty path maps to the root folder, which is made
 * once, on first use.
 */
using System;
using System.Collections.Generic;

namespace Sylavel.PaperBoy.Feeds {
  /// <summary>
  /// The program's feeds manager, over the platform's FeedsManager
  /// </summary>
  public class FeedsManager {
    private static FeedsManager _current;

    internal Microsoft.Feeds.Interop.FeedsManager feedsManager;
    internal Dictionary<string, WeakReference> allfeeds = new Dictionary<string, WeakReference>();
    private FeedFolder _rootFolder;

    private FeedsManager() {
      feedsManager = new Microsoft.Feeds.Interop.FeedsManager();
    }

    public static FeedsManager Current {
      get {
        if (_current == null) {
          // The second null check stops two threads that both saw null from each making a manager.
          lock (typeof(FeedsManager)) {
            if (_current == null)
              _current = new FeedsManager();
          }
        }
        return _current;
      }
    }

    public FeedFolder RootFolder {
      get {
        // This lazy creation takes no lock.
        if (_rootFolder == null)
          _rootFolder = new FeedFolder(this, string.Empty);
        return _rootFolder;
      }
    }

    /// <summary>
    /// The live wrapper of a path, else a new one where the platform has a folder or a feed there,
    /// else null.
    /// </summary>
    public FeedBase GetFeedByPathFromCache(string path) {
      if (path.Length == 0)
        return RootFolder;
      WeakReference reference;
      if (allfeeds.TryGetValue(path, out reference)) {
        FeedBase feed = reference.Target as FeedBase;
        // A collected wrapper leaves its entry behind, so the path falls through to the platform
        // checks, and the new wrapper's constructor overwrites that entry.
        if (feed != null)
          return feed;
      }
      // The folder is checked first, so a path that is both a folder and a feed gives a folder.
      if (feedsManager.ExistsFolder(path))
        return new FeedFolder(this, path);
      if (feedsManager.ExistsFeed(path))
        return new Feed(this, path);
      return null;
    }

    public void SyncronizeAll() {
      feedsManager.AsyncSyncAll();
    }

    public int DefaultInterval {
      get { return feedsManager.DefaultInterval; }
    }

    public int ItemCountLimit {
      get { return feedsManager.ItemCountLimit; }
    }
  }
}
