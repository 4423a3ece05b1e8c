// Stand-in for the Windows RSS Platform (Microsoft.Feeds.Interop): a feed of the Common Feed List,
// a ".feed" file of the store. Its settings are read and written through at once.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace Microsoft.Feeds.Interop {
  internal class Feed : IFeed {
    private readonly FeedStore store;
    private string path;

    internal Feed(FeedStore store, string path) {
      this.store = store;
      this.path = path;
    }

    public string Name {
      get { return FeedStore.NameOf(path); }
    }

    public void Rename(string name) {
      path = store.Rename<FeedWatcher>(path, name, (o, n) => File.Move(store.FeedFile(o), store.FeedFile(n)), (w, n, o) => w.OnFeedRenamed(n, o));
    }

    public string Url {
      get { return store.Read(path, feed => (string)feed.Attribute("url")); }
    }

    public string Path {
      get { return path; }
    }

    public object Parent {
      get { return new Folder(store, FeedStore.ParentOf(path)); }
    }

    public void Delete() {
      string parent = FeedStore.ParentOf(path), deleted = path;
      File.Delete(store.FeedFile(path));
      store.Raise<FolderWatcher>(parent, w => w.OnFeedDeleted(deleted));
      store.ItemsRemoved(parent);
    }

    /// <summary>
    /// The download runs on a worker thread; the feed is downloading until it ends.
    /// </summary>
    public void AsyncDownload() {
      string downloading = path, url = null;
      store.Change(downloading, feed => {
        feed.SetAttributeValue("status", FEEDS_DOWNLOAD_STATUS.FDS_DOWNLOADING);
        url = (string)feed.Attribute("url");
      });
      store.Raise<FeedWatcher>(downloading, w => w.OnFeedDownloading(downloading));
      ThreadPool.QueueUserWorkItem(delegate { store.Download(downloading, url); });
    }

    /// <summary>
    /// Only stored: this stub never starts a download by itself, whereas the platform syncs feeds
    /// in the background by this setting and Interval.
    /// </summary>
    public FEEDS_SYNC_SETTING SyncSetting {
      get { return Get("syncSetting", FEEDS_SYNC_SETTING.FSS_DEFAULT); }
      set { Set("syncSetting", value); }
    }

    public int Interval {
      get { return Get("interval", FeedStore.DefaultInterval); }
      set { Set("interval", value); }
    }

    /// <summary>
    /// Only stored; this stub never downloads an enclosure.
    /// </summary>
    public bool DownloadEnclosuresAutomatically {
      get { return Get("downloadEnclosuresAutomatically", false); }
      set { Set("downloadEnclosuresAutomatically", value); }
    }

    public FEEDS_DOWNLOAD_STATUS DownloadStatus {
      get { return Get("status", FEEDS_DOWNLOAD_STATUS.FDS_NONE); }
    }

    public FEEDS_DOWNLOAD_ERROR LastDownloadError {
      get { return Get("error", FEEDS_DOWNLOAD_ERROR.FDE_NONE); }
    }

    public int MaxItemCount {
      get { return Get("maxItemCount", 0); }
      set { Set("maxItemCount", value); }
    }

    public object Items {
      get {
        return new FeedsEnum(store.Read(path, feed => feed.Elements("entry")
          .Select(entry => (object)new Item(store, path, (string)feed.Attribute("url"), entry)).ToList()));
      }
    }

    public int UnreadItemCount {
      get { return store.Read(path, feed => FeedStore.Count(feed, true)); }
    }

    public void MarkAllItemsRead() {
      store.ChangeItems(path, feed => {
        foreach (XElement entry in feed.Elements("entry"))
          entry.SetAttributeValue("read", true);
      });
    }

    /// <summary>
    /// Scope and mask are ignored, so every feed event reaches the watcher; the platform delivers
    /// only the events that they ask for.
    /// </summary>
    public object GetWatcher(FEEDS_EVENTS_SCOPE scope, FEEDS_EVENTS_MASK mask) {
      return store.Watch(new FeedWatcher(store.Root, path));
    }

    private T Get<T>(string name, T defaultValue) {
      return store.Read(path, feed => FeedStore.Get(feed, name, defaultValue));
    }

    private void Set(string name, object value) {
      store.Change(path, feed => feed.SetAttributeValue(name, value));
    }
  }
}
