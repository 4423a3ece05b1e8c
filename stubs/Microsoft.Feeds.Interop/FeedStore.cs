// Stand-in for the Windows RSS Platform (Microsoft.Feeds.Interop): the Common Feed List kept on
// disk. The store is a folder (FEEDS_STORE, else Microsoft.Feeds.Interop under the user's local
// application data); a folder of the list is a directory, a feed is a ".feed" XML file holding its
// address, settings, download state and items. A file that holds only an address is a feed never
// downloaded. Every change is written at once and raised on the watchers that it concerns.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.ServiceModel.Syndication;
using System.Xml.Linq;

namespace Microsoft.Feeds.Interop {
  internal class FeedStore {
    internal const string FeedExtension = ".feed";
    internal const int DefaultInterval = 1440;
    internal const int ItemCountLimit = 2500;
    // The item count flags of the platform's count events: read and unread counts.
    private const int ReadCountChanged = 1;
    private const int UnreadCountChanged = 2;

    private static readonly object sync = new object();
    private static readonly List<WeakReference> watchers = new List<WeakReference>();
    private static readonly HttpClient http = new HttpClient();

    internal readonly string Root;

    internal FeedStore() {
      Root = Environment.GetEnvironmentVariable("FEEDS_STORE");
      if (string.IsNullOrEmpty(Root))
        Root = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft.Feeds.Interop");
      Directory.CreateDirectory(Root);
    }

    #region Paths

    internal static string ParentOf(string path) {
      int index = path.LastIndexOf('\\');
      return index < 0 ? string.Empty : path.Substring(0, index);
    }

    internal static string NameOf(string path) {
      return path.Substring(path.LastIndexOf('\\') + 1);
    }

    internal static string Combine(string folder, string name) {
      return folder.Length == 0 ? name : folder + "\\" + name;
    }

    internal string FolderDirectory(string path) {
      return path.Length == 0 ? Root : System.IO.Path.Combine(Root, path.Replace('\\', System.IO.Path.DirectorySeparatorChar));
    }

    internal string FeedFile(string path) {
      return FolderDirectory(path) + FeedExtension;
    }

    internal string PathOfFeedFile(string file) {
      string relative = file.Substring(Root.Length).TrimStart(System.IO.Path.DirectorySeparatorChar);
      return relative.Substring(0, relative.Length - FeedExtension.Length).Replace(System.IO.Path.DirectorySeparatorChar, '\\');
    }

    internal bool ExistsFolder(string path) {
      return Directory.Exists(FolderDirectory(path));
    }

    internal bool ExistsFeed(string path) {
      return path.Length > 0 && File.Exists(FeedFile(path));
    }

    internal List<object> Subfolders(string path) {
      return Directory.GetDirectories(FolderDirectory(path)).Select(d => System.IO.Path.GetFileName(d))
        .OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase).Select(n => (object)new Folder(this, Combine(path, n))).ToList();
    }

    internal List<object> Feeds(string path) {
      return Directory.GetFiles(FolderDirectory(path), "*" + FeedExtension).Select(f => System.IO.Path.GetFileNameWithoutExtension(f))
        .OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase).Select(n => (object)new Feed(this, Combine(path, n))).ToList();
    }

    #endregion

    #region Feed files

    private static XElement ReadFile(string file) {
      string text = File.ReadAllText(file);
      if (text.TrimStart().StartsWith("<"))
        return XElement.Parse(text);
      // Only an address: a feed never downloaded.
      return new XElement("feed", new XAttribute("url", text.Trim()));
    }

    internal T Read<T>(string path, Func<XElement, T> read) {
      lock (sync)
        return read(ReadFile(FeedFile(path)));
    }

    internal void Change(string path, Action<XElement> change) {
      lock (sync) {
        XElement feed = ReadFile(FeedFile(path));
        change(feed);
        feed.Save(FeedFile(path));
      }
    }

    /// <summary>
    /// Changes a feed's items and raises the count events where its counts changed.
    /// </summary>
    internal void ChangeItems(string path, Action<XElement> change) {
      int flags = 0;
      Change(path, feed => {
        int unread = Count(feed, true), read = Count(feed, false) - unread;
        change(feed);
        int unreadAfter = Count(feed, true);
        if (Count(feed, false) - unreadAfter != read)
          flags |= ReadCountChanged;
        if (unreadAfter != unread)
          flags |= UnreadCountChanged;
      });
      if (flags != 0) {
        Raise<FeedWatcher>(path, w => w.OnFeedItemCountChanged(path, flags));
        FolderCountsChanged(ParentOf(path), flags);
      }
    }

    internal static T Get<T>(XElement feed, string name, T defaultValue) {
      XAttribute attribute = feed.Attribute(name);
      if (attribute == null)
        return defaultValue;
      if (typeof(T).IsEnum)
        return (T)Enum.Parse(typeof(T), attribute.Value);
      return (T)Convert.ChangeType(attribute.Value, typeof(T), CultureInfo.InvariantCulture);
    }

    internal static int Count(XElement feed, bool unreadOnly) {
      return feed.Elements("entry").Count(e => !unreadOnly || !(bool)e.Attribute("read"));
    }

    internal int TotalCount(string folder, bool unreadOnly) {
      lock (sync)
        return Directory.GetFiles(FolderDirectory(folder), "*" + FeedExtension, SearchOption.AllDirectories).Sum(f => Count(ReadFile(f), unreadOnly));
    }

    #endregion

    #region Download

    internal void Download(string path, string url) {
      FEEDS_DOWNLOAD_ERROR error = FEEDS_DOWNLOAD_ERROR.FDE_NONE;
      byte[] data = null;
      XDocument document = null;
      SyndicationFeed parsed = null;
      try {
        data = http.GetByteArrayAsync(url).Result;
      }
      catch (Exception) {
        error = FEEDS_DOWNLOAD_ERROR.FDE_DOWNLOAD_FAILED;
      }
      if (data != null) {
        try {
          using (Stream stream = new MemoryStream(data))
            document = XDocument.Load(stream);
          parsed = SyndicationFeed.Load(document.CreateReader());
        }
        catch (Exception) {
          error = FEEDS_DOWNLOAD_ERROR.FDE_INVALID_FEED_FORMAT;
        }
      }

      try {
        ChangeItems(path, feed => {
          if (error == FEEDS_DOWNLOAD_ERROR.FDE_NONE)
            Merge(feed, document.Root, parsed);
          feed.SetAttributeValue("status", error == FEEDS_DOWNLOAD_ERROR.FDE_NONE ? FEEDS_DOWNLOAD_STATUS.FDS_DOWNLOADED : FEEDS_DOWNLOAD_STATUS.FDS_DOWNLOAD_FAILED);
          feed.SetAttributeValue("error", error);
        });
      }
      catch (IOException) {
        // The feed was deleted or renamed while it downloaded: there is nothing to write.
        return;
      }
      Raise<FeedWatcher>(path, w => w.OnFeedDownloadCompleted(path, error));
    }

    /// <summary>
    /// Items already stored keep their read flag and local id; new ones come unread with the next
    /// local ids, the oldest of the document first. Past the feed's limit the oldest go.
    /// </summary>
    private static void Merge(XElement feed, XElement document, SyndicationFeed parsed) {
      IEnumerable<XElement> elements = document.Name.LocalName == "rss"
        ? document.Element("channel").Elements("item")
        : document.Elements(document.Name.Namespace + "entry");
      Dictionary<string, XElement> stored = new Dictionary<string, XElement>();
      foreach (XElement entry in feed.Elements("entry"))
        stored[(string)entry.Attribute("key")] = entry;

      int nextId = Get(feed, "nextId", 1);
      foreach (var pair in parsed.Items.Zip(elements, (item, element) => new { item, element }).Reverse()) {
        Uri link = Item.LinkOf(pair.item);
        string key = !string.IsNullOrEmpty(pair.item.Id) ? pair.item.Id : link != null ? link.ToString() : pair.element.ToString();
        XElement entry;
        if (!stored.TryGetValue(key, out entry)) {
          entry = new XElement("entry", new XAttribute("localId", nextId++), new XAttribute("read", false), new XAttribute("key", key));
          feed.Add(entry);
          stored[key] = entry;
        }
        entry.ReplaceNodes(new XElement(pair.element));
      }
      feed.SetAttributeValue("nextId", nextId);

      int limit = Get(feed, "maxItemCount", 0);
      if (limit == 0)
        limit = ItemCountLimit;
      foreach (XElement old in feed.Elements("entry").OrderByDescending(e => (int)e.Attribute("localId")).Skip(limit).ToList())
        old.Remove();
    }

    #endregion

    #region Watchers

    internal object Watch(Watcher watcher) {
      lock (watchers)
        watchers.Add(new WeakReference(watcher));
      return watcher;
    }

    private List<T> WatchersAt<T>(string path) where T : Watcher {
      lock (watchers) {
        watchers.RemoveAll(w => !w.IsAlive);
        return watchers.Select(w => w.Target as T).Where(w => w != null && w.Root == Root && w.Path == path).ToList();
      }
    }

    internal void Raise<T>(string path, Action<T> raise) where T : Watcher {
      foreach (T watcher in WatchersAt<T>(path))
        raise(watcher);
    }

    /// <summary>
    /// Renames a folder or a feed: its watchers follow it to its new path and hear of it there.
    /// </summary>
    internal string Rename<T>(string oldPath, string name, Action<string, string> move, Action<T, string, string> renamed) where T : Watcher {
      string newPath = Combine(ParentOf(oldPath), name);
      if (newPath != oldPath) {
        move(oldPath, newPath);
        foreach (T watcher in WatchersAt<T>(oldPath))
          watcher.Path = newPath;
        Raise<T>(newPath, w => renamed(w, newPath, oldPath));
      }
      return newPath;
    }

    /// <summary>
    /// The totals of a folder and of every folder above it changed.
    /// </summary>
    internal void FolderCountsChanged(string folder, int flags) {
      while (true) {
        Raise<FolderWatcher>(folder, w => w.OnFolderItemCountChanged(folder, flags));
        if (folder.Length == 0)
          return;
        folder = ParentOf(folder);
      }
    }

    internal void ItemsRemoved(string folder) {
      FolderCountsChanged(folder, ReadCountChanged | UnreadCountChanged);
    }

    #endregion
  }
}
