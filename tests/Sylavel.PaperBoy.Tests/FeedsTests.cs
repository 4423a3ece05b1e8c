/*
 * Runs the Feeds library end to end against FeedStore's shared store and local HTTP server. Most
 * tests follow the same steps: serve RSS text at a path of their own, write .feed files under a
 * top-level folder of their own, list that folder anew with FeedStore.Folder, then download with
 * FeedStore.Download, which blocks until DownloadStatus leaves Downloading or fails the test after
 * 20 seconds. The store and FeedsManager.Current last for the whole run, so each test uses
 * distinct folder names and page paths to keep its feeds and items apart from the others. Items
 * are filled by Refresh, the way a bound list would fill them, so many tests call Refresh before
 * reading Items.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using Sylavel.PaperBoy.Feeds;
using Xunit;

namespace Sylavel.PaperBoy.Tests
{
    /// <summary>
    /// The Feeds library over the stand-in platform, through FeedsManager.Current as the program uses it.
    /// </summary>
    public class FeedsTests
    {
        /// <summary>
        /// The same FeedsManager.Current object that FeedStore holds, made once over the temporary
        /// store for the whole run.
        /// </summary>
        private static FeedsManager Manager
        {
            get { return FeedStore.Manager; }
        }

        [Fact]
        public void RootFolderListsTheStoresFoldersAndFeeds()
        {
            // The channel is empty and no feed is downloaded here; only the places of the three
            // files in the tree matter, so all three share one address.
            string url = FeedStore.Serve("/list.xml", "application/rss+xml", FeedStore.Rss());
            // Paths use backslashes, as the library's Path does; WriteFeed turns them into the
            // platform separator, so Sub becomes a real subfolder of List on disk.
            FeedStore.WriteFeed("List\\Zeta", url);
            FeedStore.WriteFeed("List\\Alpha", url);
            FeedStore.WriteFeed("List\\Sub\\Inner", url);

            // Folder refreshes the root's listing and then this folder's listing, so the files
            // written just above are seen even though other tests listed the tree before.
            FeedFolder folder = FeedStore.Folder("List");

            Assert.Contains(Manager.RootFolder.FoldersAndFeeds, f => f == folder);
            // The expected order puts the subfolder before the feeds and sorts the feeds by name:
            // Alpha comes before Zeta even though Zeta was written first.
            Assert.Equal(new[] { "Sub", "Alpha", "Zeta" }, folder.FoldersAndFeeds.Select(f => ((IFeed)f).Name));
            Assert.Equal(new[] { "FeedFolder", "Feed", "Feed" }, folder.FoldersAndFeeds.Select(f => f.Type));
            Assert.Same(folder, FeedStore.FeedIn(folder, "Alpha").Parent);
            // The parent of a top-level folder is the very RootFolder object the manager holds,
            // checked by reference with Assert.Same.
            Assert.Same(Manager.RootFolder, folder.Parent);
        }

        [Fact]
        public void DownloadFillsTheItemsAndTheCounts()
        {
            // Item d2 carries every optional element the reader maps, including wfw:commentRss and
            // slash:comments from the namespaces declared by Rss, while d1 from Item carries none
            // of the comment elements; the two items show the filled case and the empty case.
            string url = FeedStore.Serve("/download.xml", "application/rss+xml", FeedStore.Rss(
                "<item><guid>d2</guid><title>Second</title><link>http://example.com/2</link><author>ann@example.com</author>"
                + "<category>News</category><pubDate>Tue, 02 Jan 2024 10:00:00 GMT</pubDate><description>&lt;b&gt;two&lt;/b&gt;</description>"
                + "<comments>http://example.com/2#comments</comments><wfw:commentRss>http://example.com/2/rss</wfw:commentRss>"
                + "<slash:comments>4</slash:comments></item>",
                FeedStore.Item("d1", "First")));
            FeedStore.WriteFeed("Download\\Blog", url);
            FeedFolder folder = FeedStore.Folder("Download");
            Feed feed = FeedStore.FeedIn(folder, "Blog");
            // A feed that has just been listed and never downloaded has status None and no items.
            Assert.Equal(FeedDownloadStatus.None, feed.DownloadStatus);
            Assert.Empty(feed.Items);

            FeedStore.Download(feed);

            Assert.Equal(FeedDownloadStatus.Downloaded, feed.DownloadStatus);
            Assert.Equal(FeedDownloadError.None, feed.LastDownloadError);
            // Both items start unread, and the folder sums its feeds: with one feed, its 2 items
            // are both the folder's unread count and its total.
            Assert.Equal(2, feed.Items.Count);
            Assert.Equal(2, feed.UnreadItemCount);
            Assert.Equal(2, folder.UnreadItemCount);
            Assert.Equal(2, folder.TotalItemCount);
            FeedItem second = feed.Items.Single(i => i.Title == "Second");
            FeedItem first = feed.Items.Single(i => i.Title == "First");
            Assert.Equal(new Uri("http://example.com/2"), second.Link);
            Assert.Equal("ann@example.com", second.Author);
            Assert.Equal("News", second.Category);
            // The GMT pubDate is compared after ToUniversalTime, so the check holds in any local
            // time zone.
            Assert.Equal(new DateTime(2024, 1, 2, 10, 0, 0, DateTimeKind.Utc), second.PubDate.ToUniversalTime());
            // The description arrives with its markup escaped and comes back unescaped, as HTML.
            Assert.Equal("<b>two</b>", second.Description);
            Assert.Equal(new Uri("http://example.com/2#comments"), second.Comments);
            Assert.Equal(new Uri("http://example.com/2/rss"), second.CommentRss);
            Assert.Equal(4, second.CommentsCount);
            // DownloadUrl is the address of the feed the item came from, which is the page served
            // above.
            Assert.Equal(new Uri(url), second.DownloadUrl);
            Assert.True(second.IsNotRead);
            // An item without comment elements gets null links and a count of 0 rather than an
            // error.
            Assert.Null(first.Comments);
            Assert.Null(first.CommentRss);
            Assert.Equal(0, first.CommentsCount);
            // The list shows the newest first by sorting on LocalId.
            Assert.True(second.LocalId > first.LocalId);
        }

        [Fact]
        public void DownloadAgainKeepsReadFlagsAndLocalIdsAndAddsNewItemsUnread()
        {
            // The first round serves only a1; the second puts a2 in front and keeps a1, so a kept
            // read flag and LocalId show that a1 was matched to the item already stored.
            string url = FeedStore.Serve("/again.xml", "application/rss+xml", FeedStore.Rss(FeedStore.Item("a1", "One")));
            FeedStore.WriteFeed("Again\\Blog", url);
            Feed feed = FeedStore.FeedIn(FeedStore.Folder("Again"), "Blog");
            FeedStore.Download(feed);
            // A feed's items come from Refresh, as the list control that binds them asks.
            Assert.Empty(feed.Items);
            feed.Items.Refresh();
            FeedItem one = Assert.Single(feed.Items);
            // The item is marked read before the second download, so the test can see whether a
            // download overwrites this local state.
            one.IsRead = true;

            // Serve replaces the page under the same path, so the address stored in the feed now
            // returns two items.
            FeedStore.Serve("/again.xml", "application/rss+xml", FeedStore.Rss(FeedStore.Item("a2", "Two"), FeedStore.Item("a1", "One")));
            FeedStore.Download(feed);

            Assert.Equal(2, feed.Items.Count);
            FeedItem again = feed.Items.Single(i => i.Title == "One");
            FeedItem two = feed.Items.Single(i => i.Title == "Two");
            Assert.True(again.IsRead);
            Assert.Equal(one.LocalId, again.LocalId);
            Assert.True(two.IsNotRead);
            // The new item gets a LocalId above the old one and is the only unread item, so the
            // unread count is 1.
            Assert.True(two.LocalId > one.LocalId);
            Assert.Equal(1, feed.UnreadItemCount);
        }

        [Fact]
        public void DownloadKeepsTheNewestItemsUpToMaxItemCount()
        {
            // The feed lists m3, m2, m1 in that order; with a limit of 2 the test expects Three
            // and Two to stay and One to be dropped.
            string url = FeedStore.Serve("/max.xml", "application/rss+xml",
                FeedStore.Rss(FeedStore.Item("m3", "Three"), FeedStore.Item("m2", "Two"), FeedStore.Item("m1", "One")));
            FeedStore.WriteFeed("Max\\Blog", url);
            Feed feed = FeedStore.FeedIn(FeedStore.Folder("Max"), "Blog");
            // The limit is set before the first download so that it already applies when the items
            // are first filled.
            feed.MaxItemCount = 2;

            FeedStore.Download(feed);
            feed.Items.Refresh();

            // Ordering by LocalId from highest to lowest gives the order the list shows, newest
            // first.
            Assert.Equal(new[] { "Three", "Two" }, feed.Items.OrderByDescending(i => i.LocalId).Select(i => i.Title));
        }

        [Fact]
        public void FailedDownloadsTellTheErrorAndLeaveTheItems()
        {
            // The first download succeeds, so one stored item exists that both failures below must
            // leave in place.
            string url = FeedStore.Serve("/failing.xml", "application/rss+xml", FeedStore.Rss(FeedStore.Item("f1", "One")));
            FeedStore.WriteFeed("Failing\\Blog", url);
            Feed feed = FeedStore.FeedIn(FeedStore.Folder("Failing"), "Blog");
            FeedStore.Download(feed);
            feed.Items.Refresh();

            // The page is removed under the Pages lock, the same lock the server thread reads it
            // under, so the next request gets a 404.
            lock (FeedStore.Pages)
                FeedStore.Pages.Remove("/failing.xml");
            FeedStore.Download(feed);
            Assert.Equal(FeedDownloadStatus.Failed, feed.DownloadStatus);
            Assert.Equal(FeedDownloadError.DownloadFailed, feed.LastDownloadError);
            Assert.Single(feed.Items);

            // This time the page is reachable but holds HTML instead of RSS; the test expects
            // InvalidFeedFormat, an error distinct from the failed transfer above.
            FeedStore.Serve("/failing.xml", "text/html", "<html><body>not a feed</body></html>");
            FeedStore.Download(feed);
            Assert.Equal(FeedDownloadStatus.Failed, feed.DownloadStatus);
            Assert.Equal(FeedDownloadError.InvalidFeedFormat, feed.LastDownloadError);
            Assert.Single(feed.Items);
        }

        [Fact]
        public void ReadStateChangesTheCountsOfTheFeedAndOfTheFoldersAbove()
        {
            string url = FeedStore.Serve("/counts.xml", "application/rss+xml",
                FeedStore.Rss(FeedStore.Item("c1", "One"), FeedStore.Item("c2", "Two"), FeedStore.Item("c3", "Three")));
            // The feed sits two levels down, so the counts have to pass through Inner before they
            // reach Counts.
            FeedStore.WriteFeed("Counts\\Inner\\Blog", url);
            FeedFolder top = FeedStore.Folder("Counts");
            // Folder refreshes only the listing of Counts, so Inner is refreshed by hand before
            // its feed can be found.
            FeedFolder inner = (FeedFolder)Assert.Single(top.FoldersAndFeeds);
            inner.FoldersAndFeeds.Refresh();
            Feed feed = FeedStore.FeedIn(inner, "Blog");
            FeedStore.Download(feed);
            feed.Items.Refresh();
            List<string> changed = new List<string>();
            // Listening on the top folder shows that a change made two levels down also raises
            // PropertyChanged there, not only a new value.
            top.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Reading one of three items turns 3 unread into 2 at the feed, at Inner and at
            // Counts, while the total stays 3.
            feed.Items[0].IsRead = true;

            Assert.Equal(2, feed.UnreadItemCount);
            Assert.Equal(2, inner.UnreadItemCount);
            Assert.Equal(2, top.UnreadItemCount);
            Assert.Equal(3, top.TotalItemCount);
            Assert.Contains("UnreadItemCount", changed);

            // MarkAllItemsRead marks the other two items read as well, and the test then expects
            // HasUnreadItems to be false at both folder levels.
            feed.MarkAllItemsRead();

            Assert.Equal(0, feed.UnreadItemCount);
            Assert.All(feed.Items, i => Assert.True(i.IsRead));
            Assert.False(inner.HasUnreadItems);
            Assert.False(top.HasUnreadItems);
        }

        [Fact]
        public void FolderItemsHoldItsFeedsItemsAndFollowADownload()
        {
            // Feed A's page holds one item and B's holds two; only A is downloaded at first, so
            // the merged list starts out with A's item alone.
            FeedStore.WriteFeed("Merged\\A", FeedStore.Serve("/merged-a.xml", "application/rss+xml", FeedStore.Rss(FeedStore.Item("ma", "From A"))));
            FeedStore.WriteFeed("Merged\\B", FeedStore.Serve("/merged-b.xml", "application/rss+xml",
                FeedStore.Rss(FeedStore.Item("mb2", "From B 2"), FeedStore.Item("mb1", "From B 1"))));
            FeedFolder folder = FeedStore.Folder("Merged");
            FeedStore.Download(FeedStore.FeedIn(folder, "A"));
            // The collection is taken before B downloads, so the checks below show that this same
            // object follows later downloads.
            MergedCollection items = folder.Items;
            Assert.Empty(items);
            // The list control that binds a folder's items refreshes them.
            items.Refresh();
            Assert.Single(items);
            int resets = 0;
            // Only Reset events are counted, because the test expects the merged list to be
            // rebuilt as a whole when a feed's items change.
            items.CollectionChanged += (s, e) => resets += e.Action == NotifyCollectionChangedAction.Reset ? 1 : 0;

            FeedStore.Download(FeedStore.FeedIn(folder, "B"));

            // A's item stays first and B's two follow it; their order between themselves is left
            // open, so they are sorted by title before the comparison.
            Assert.True(resets > 0);
            Assert.Equal(3, items.Count);
            Assert.Equal("From A", ((FeedItem)items[0]).Title);
            Assert.Equal(new[] { "From B 1", "From B 2" }, new[] { items[1], items[2] }.Cast<FeedItem>().Select(i => i.Title).OrderBy(t => t));
            // IndexOf gives the item's position in the merged list, 2, not its position within
            // feed B.
            Assert.Equal(2, items.IndexOf(items[2]));
        }

        [Fact]
        public void DeletingAFeedAFolderAndAnItemTakesEachOutOfItsList()
        {
            // Both feeds share one address; Inner is never downloaded, because its subfolder only
            // has to exist in order to be deleted.
            string url = FeedStore.Serve("/delete.xml", "application/rss+xml", FeedStore.Rss(FeedStore.Item("x1", "One"), FeedStore.Item("x2", "Two")));
            FeedStore.WriteFeed("Delete\\Blog", url);
            FeedStore.WriteFeed("Delete\\Sub\\Inner", url);
            FeedFolder folder = FeedStore.Folder("Delete");
            Feed feed = FeedStore.FeedIn(folder, "Blog");
            FeedStore.Download(feed);
            feed.Items.Refresh();

            FeedItem item = feed.Items[0];
            // Deleting one of the two unread items leaves 1 unread, so removing an item also
            // updates the count.
            item.Delete();
            Assert.DoesNotContain(item, feed.Items);
            Assert.Equal(1, feed.UnreadItemCount);

            // Single fails unless Sub is the only folder in the listing of Delete.
            FeedBase sub = folder.FoldersAndFeeds.Single(f => f is FeedFolder);
            ((FeedFolder)sub).Delete();
            Assert.DoesNotContain(sub, folder.FoldersAndFeeds);

            // Once the feed is gone, the folder lists nothing and the manager's cache no longer
            // returns the feed by its path.
            feed.Delete();
            Assert.Empty(folder.FoldersAndFeeds);
            Assert.Null(Manager.GetFeedByPathFromCache("Delete\\Blog"));
        }

        [Fact]
        public void ANewSubfolderShowsInItsParentAndARenamedFolderHasItsNewNameAndPath()
        {
            // An empty folder made directly on disk; Folder finds it like any other top-level
            // folder.
            Directory.CreateDirectory(Path.Combine(FeedStore.Root, "Create"));
            FeedFolder folder = FeedStore.Folder("Create");

            // The test expects the new subfolder to appear in the listing without another Refresh.
            folder.CreateSubfolder("New");
            FeedFolder created = (FeedFolder)Assert.Single(folder.FoldersAndFeeds);
            Assert.Equal("Create\\New", created.Path);
            Assert.Same(folder, created.Parent);

            // After the rename the test expects Path to follow the new name as well as Name.
            created.Name = "Renamed";
            Assert.Equal("Renamed", created.Name);
            Assert.Equal("Create\\Renamed", created.Path);
        }

        [Fact]
        public void SyncronizeAllDownloadsEveryFeed()
        {
            FeedStore.WriteFeed("Sync\\A", FeedStore.Serve("/sync-a.xml", "application/rss+xml", FeedStore.Rss(FeedStore.Item("sa", "A"))));
            FeedStore.WriteFeed("Sync\\B", FeedStore.Serve("/sync-b.xml", "application/rss+xml", FeedStore.Rss(FeedStore.Item("sb", "B"))));
            FeedFolder folder = FeedStore.Folder("Sync");

            // The call hands back no wait handle, so the test polls the download statuses below.
            Manager.SyncronizeAll();

            // Every feed of the store downloads: wait for all, so none is still running after this test.
            List<Feed> feeds = Directory.GetFiles(FeedStore.Root, "*.feed", SearchOption.AllDirectories)
                .Select(f => Path.ChangeExtension(Path.GetRelativePath(FeedStore.Root, f), null).Replace(Path.DirectorySeparatorChar, '\\'))
                .Select(p => (Feed)Manager.GetFeedByPathFromCache(p)).ToList();
            // The loop polls every 50 ms and gives up after 30 seconds; the asserts after it then
            // report any feed that did not finish downloading.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (feeds.Any(f => f.DownloadStatus == FeedDownloadStatus.Downloading) && DateTime.Now < end)
                Thread.Sleep(50);
            Thread.Sleep(200);

            Assert.Equal(FeedDownloadStatus.Downloaded, FeedStore.FeedIn(folder, "A").DownloadStatus);
            Assert.Equal(FeedDownloadStatus.Downloaded, FeedStore.FeedIn(folder, "B").DownloadStatus);
            // A and B hold one item each, so the folder shows 2 unread.
            Assert.Equal(2, folder.UnreadItemCount);
        }

        [Fact]
        public void StartDeferRefreshRaisesOneResetForABatch()
        {
            // This test uses no store and no server: ObservableCollectionEx is checked on its own.
            ObservableCollectionEx<int> list = new ObservableCollectionEx<int>();
            List<NotifyCollectionChangedAction> actions = new List<NotifyCollectionChangedAction>();
            list.CollectionChanged += (s, e) => actions.Add(e.Action);

            // While the deferral is open, Add raises nothing; disposing it raises a single Reset
            // for the whole batch, and adds made afterwards report Add as usual.
            using (list.StartDeferRefresh(true))
            {
                list.Add(1);
                list.Add(2);
                Assert.Empty(actions);
            }
            list.Add(3);

            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Add }, actions);
        }
    }
}
