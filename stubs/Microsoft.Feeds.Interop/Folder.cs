// Stand-in for the Windows RSS Platform (Microsoft.Feeds.Interop): a folder of the Common Feed
// List, a directory of the store.
using System.IO;

namespace Microsoft.Feeds.Interop {
  internal class Folder : IFeedFolder {
    private readonly FeedStore store;
    private string path;

    internal Folder(FeedStore store, string path) {
      this.store = store;
      this.path = path;
    }

    public object Feeds {
      get { return new FeedsEnum(store.Feeds(path)); }
    }

    public object Subfolders {
      get { return new FeedsEnum(store.Subfolders(path)); }
    }

    public object CreateSubfolder(string folderName) {
      string newPath = FeedStore.Combine(path, folderName);
      Directory.CreateDirectory(store.FolderDirectory(newPath));
      store.Raise<FolderWatcher>(path, w => w.OnFolderAdded(newPath));
      return new Folder(store, newPath);
    }

    /// <summary>
    /// Deletes the folder with all under it.
    /// </summary>
    public void Delete() {
      string parent = FeedStore.ParentOf(path);
      Directory.Delete(store.FolderDirectory(path), true);
      store.Raise<FolderWatcher>(parent, w => w.OnFolderDeleted(path));
      store.ItemsRemoved(parent);
    }

    public string Name {
      get { return FeedStore.NameOf(path); }
    }

    public void Rename(string name) {
      path = store.Rename<FolderWatcher>(path, name, (o, n) => Directory.Move(store.FolderDirectory(o), store.FolderDirectory(n)), (w, n, o) => w.OnFolderRenamed(n, o));
    }

    public string Path {
      get { return path; }
    }

    public object Parent {
      get { return IsRoot ? null : new Folder(store, FeedStore.ParentOf(path)); }
    }

    public bool IsRoot {
      get { return path.Length == 0; }
    }

    public int TotalUnreadItemCount {
      get { return store.TotalCount(path, true); }
    }

    public int TotalItemCount {
      get { return store.TotalCount(path, false); }
    }

    /// <summary>
    /// Scope and mask are ignored here; the platform uses them to choose which events the watcher
    /// gets, and from how deep below the folder.
    /// </summary>
    public object GetWatcher(FEEDS_EVENTS_SCOPE scope, FEEDS_EVENTS_MASK mask) {
      return store.Watch(new FolderWatcher(store.Root, path));
    }
  }
}
