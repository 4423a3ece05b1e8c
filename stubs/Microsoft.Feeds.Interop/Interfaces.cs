// Stand-in for the Windows RSS Platform (Microsoft.Feeds.Interop): the interfaces through which
// the Feeds library reads the Common Feed List, with only the members that it calls. Folders,
// feeds, enumerations and watchers are returned as object and cast by the caller, as the
// platform's interop does.
using System;
using System.Collections;

namespace Microsoft.Feeds.Interop {
  public interface IFeedsEnum : IEnumerable {
    int Count { get; }
    object Item(int index);
  }

  public interface IFeedFolder {
    object Feeds { get; }
    object Subfolders { get; }
    object CreateSubfolder(string folderName);
    void Delete();
    string Name { get; }
    void Rename(string name);
    string Path { get; }
    object Parent { get; }
    bool IsRoot { get; }
    int TotalUnreadItemCount { get; }
    int TotalItemCount { get; }
    object GetWatcher(FEEDS_EVENTS_SCOPE scope, FEEDS_EVENTS_MASK mask);
  }

  public interface IFeed {
    string Name { get; }
    void Rename(string name);
    string Url { get; }
    string Path { get; }
    object Parent { get; }
    void Delete();
    void AsyncDownload();
    FEEDS_SYNC_SETTING SyncSetting { get; set; }
    int Interval { get; set; }
    bool DownloadEnclosuresAutomatically { get; set; }
    FEEDS_DOWNLOAD_STATUS DownloadStatus { get; }
    FEEDS_DOWNLOAD_ERROR LastDownloadError { get; }
    int MaxItemCount { get; set; }
    object Items { get; }
    int UnreadItemCount { get; }
    void MarkAllItemsRead();
    object GetWatcher(FEEDS_EVENTS_SCOPE scope, FEEDS_EVENTS_MASK mask);
  }

  public interface IFeedItem {
    /// <summary>
    /// The stub's items ignore the flags and give the entry's XML as downloaded; the platform gives
    /// the item's normalized XML and adds the Common Feed extension elements when
    /// FXIF_CF_EXTENSIONS is given.
    /// </summary>
    string Xml(FEEDS_XML_INCLUDE_FLAGS includeFlags);
    string Title { get; }
    string Link { get; }
    string Description { get; }
    DateTime PubDate { get; }
    string Comments { get; }
    string Author { get; }
    bool IsRead { get; set; }
    int LocalId { get; }
    void Delete();
    string DownloadUrl { get; }
  }

  public delegate void IFeedFolderEvents_FolderAddedEventHandler(string Path);
  public delegate void IFeedFolderEvents_FolderDeletedEventHandler(string Path);
  public delegate void IFeedFolderEvents_FolderRenamedEventHandler(string Path, string oldPath);
  public delegate void IFeedFolderEvents_FolderMovedFromEventHandler(string Path, string oldPath);
  public delegate void IFeedFolderEvents_FolderItemCountChangedEventHandler(string Path, int itemCountType);
  public delegate void IFeedFolderEvents_FeedAddedEventHandler(string Path);
  public delegate void IFeedFolderEvents_FeedDeletedEventHandler(string Path);
  public delegate void IFeedFolderEvents_FeedMovedFromEventHandler(string Path, string oldPath);

  public interface IFeedFolderEvents_Event {
    event IFeedFolderEvents_FolderAddedEventHandler FolderAdded;
    event IFeedFolderEvents_FolderDeletedEventHandler FolderDeleted;
    event IFeedFolderEvents_FolderRenamedEventHandler FolderRenamed;
    event IFeedFolderEvents_FolderMovedFromEventHandler FolderMovedFrom;
    event IFeedFolderEvents_FolderItemCountChangedEventHandler FolderItemCountChanged;
    event IFeedFolderEvents_FeedAddedEventHandler FeedAdded;
    event IFeedFolderEvents_FeedDeletedEventHandler FeedDeleted;
    event IFeedFolderEvents_FeedMovedFromEventHandler FeedMovedFrom;
  }

  public delegate void IFeedEvents_FeedDownloadingEventHandler(string Path);
  public delegate void IFeedEvents_FeedDownloadCompletedEventHandler(string Path, FEEDS_DOWNLOAD_ERROR Error);
  public delegate void IFeedEvents_FeedItemCountChangedEventHandler(string Path, int itemCountType);
  public delegate void IFeedEvents_FeedRenamedEventHandler(string Path, string oldPath);

  public interface IFeedEvents_Event {
    event IFeedEvents_FeedDownloadingEventHandler FeedDownloading;
    event IFeedEvents_FeedDownloadCompletedEventHandler FeedDownloadCompleted;
    event IFeedEvents_FeedItemCountChangedEventHandler FeedItemCountChanged;
    event IFeedEvents_FeedRenamedEventHandler FeedRenamed;
  }
}
