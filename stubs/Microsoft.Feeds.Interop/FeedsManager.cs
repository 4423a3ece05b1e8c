// Stand-in for the Windows RSS Platform (Microsoft.Feeds.Interop): the manager of the Common Feed
// List, over the store on disk (see FeedStore).
using System.IO;

namespace Microsoft.Feeds.Interop {
  public class FeedsManager {
    private readonly FeedStore store = new FeedStore();

    public bool ExistsFolder(string path) {
      return store.ExistsFolder(path);
    }

    public object GetFolder(string path) {
      if (!ExistsFolder(path))
        throw new DirectoryNotFoundException(path);
      return new Folder(store, path);
    }

    public bool ExistsFeed(string path) {
      return store.ExistsFeed(path);
    }

    public object GetFeed(string path) {
      if (!ExistsFeed(path))
        throw new FileNotFoundException(path);
      return new Feed(store, path);
    }

    /// <summary>
    /// Every feed of the list is downloaded asynchronously.
    /// </summary>
    public void AsyncSyncAll() {
      foreach (string file in Directory.GetFiles(store.Root, "*" + FeedStore.FeedExtension, SearchOption.AllDirectories))
        new Feed(store, store.PathOfFeedFile(file)).AsyncDownload();
    }

    public int DefaultInterval {
      get { return FeedStore.DefaultInterval; }
    }

    public int ItemCountLimit {
      get { return FeedStore.ItemCountLimit; }
    }
  }
}
