using System;

namespace Sylavel.PaperBoy.Feeds {
  /// <summary>
  /// Base of feeds and folders: a wrapper bound to the platform object that stands at its Path
  /// </summary>
  public abstract class FeedBase : NotifyItem {
    internal FeedsManager feedsManager;
    private string _path;

    protected FeedBase(FeedsManager feedsManager, string path) {
      this.feedsManager = feedsManager;
      feedsManager.allfeeds[path] = new WeakReference(this);
      Path = path;
    }

    /// <summary>
    /// Setting the path binds the wrapper again to the platform object found there.
    /// </summary>
    public string Path {
      get { return _path; }
      internal set {
        _path = value;
        Refresh();
      }
    }

    public abstract string Type { get; }

    protected abstract void Refresh();
  }
}
