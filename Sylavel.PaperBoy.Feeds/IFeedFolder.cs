/*
 * Extends IFeed with subfolder creation, a list of child folders and feeds, and a root flag.
 */
using System;

namespace Sylavel.PaperBoy.Feeds {
  public interface IFeedFolder : IFeed {
    void CreateSubfolder(string folderName);
    FeedBaseCollection FoldersAndFeeds { get; }
    Boolean IsRoot { get; }
  }
}
