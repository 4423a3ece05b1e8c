/*
 * Common contract for feeds and folders: name, path, unread counts, parent folder and an untyped
 * item list.
 */
using System;
using System.Collections;

namespace Sylavel.PaperBoy.Feeds {
  public interface IFeed {
    void Delete();
    String Name { get; set; }
    string Path { get; }
    int UnreadItemCount { get; }
    Boolean HasUnreadItems { get; }
    IFeedFolder Parent { get; }
    IList Items { get; }
  }
}
