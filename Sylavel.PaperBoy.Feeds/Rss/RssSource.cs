/*
 * Serializable RSS source element holding a name and a URL. They start as "" and RssDefault.Uri,
 * and each setter passes the new value through RssDefault.Check before storing it.
 */
using System;

namespace Sylavel.PaperBoy.Feeds.Rss {
  [Serializable]
  public class RssSource : RssElement {
    private string name = "";
    private Uri uri = RssDefault.Uri;

    public RssSource() {
    }

    public string Name {
      get {
        return name;
      }
      set {
        name = RssDefault.Check(value);
      }
    }

    public Uri Url {
      get {
        return uri;
      }

      set {
        uri = RssDefault.Check(value);
      }
    }
  }
}
