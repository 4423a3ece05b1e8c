/*
 * Tests two readers that work apart from the feed store, each against FeedStore's local server.
 * RssFeed.Read loads an RSS address into channels and items. FavIconGrabber looks for favicon.ico
 * in the page's own folder and then in each folder above it. Grab turns the grabber's Begin/End
 * pair into a blocking call that returns the icon's text, or null when no icon is found.
 */
using System;
using System.IO;
using System.Linq;
using Sylavel.PaperBoy.Feeds;
using Sylavel.PaperBoy.Feeds.Rss;
using Xunit;

namespace Sylavel.PaperBoy.Tests
{
    public class RssAndFavIconTests
    {
        [Fact]
        public void RssFeedReadReturnsACommentFeedsItems()
        {
            // The first item has no guid, only a title, a link, an author and a description, and
            // the test still expects all of them to be read back.
            string url = FeedStore.Serve("/comments.xml", "application/rss+xml", FeedStore.Rss(
                "<item><title>Re: one</title><link>http://example.com/1#c1</link><author>bob@example.com</author><description>first</description></item>",
                FeedStore.Item("c2", "Re: two")));

            // Read takes the address itself; one rss element gives exactly one channel.
            RssChannel channel = Assert.Single(RssFeed.Read(url).Channels);

            Assert.Equal(new[] { "Re: one", "Re: two" }, channel.Items.Select(i => i.Title));
            Assert.Equal("bob@example.com", channel.Items[0].Author);
            Assert.Equal(new Uri("http://example.com/1#c1"), channel.Items[0].Link);
            Assert.Equal("first", channel.Items[0].Description);
            // A comment feed that can't be read gives no channel.
            Assert.Empty(RssFeed.Read(FeedStore.Server + "no-comments.xml").Channels);
            // Nor does one whose item holds a malformed date.
            Assert.Empty(RssFeed.Read(FeedStore.Serve("/bad-comments.xml", "application/rss+xml",
                FeedStore.Rss("<item><title>Re: bad</title><pubDate>yesterday</pubDate></item>"))).Channels);
        }

        [Fact]
        public void FavIconGrabberLooksInThePagesFolderThenInTheFoldersAbove()
        {
            FeedStore.Serve("/fav/a/favicon.ico", "image/x-icon", "icon of a");
            FeedStore.Serve("/fav/favicon.ico", "image/x-icon", "icon of fav");
            FeedStore.Serve("/html/favicon.ico", "text/html", "<html></html>");

            // fav/a has its own icon; fav/b/c has none, so the search climbs to fav; the html
            // folder's favicon is served as text/html and gives null; nothing finds no icon at any
            // level up to the root.
            Assert.Equal("icon of a", Grab("fav/a/page.html"));
            Assert.Equal("icon of fav", Grab("fav/b/c/page.html?x=1"));
            Assert.Null(Grab("html/page.html"));
            Assert.Null(Grab("nothing/page.html"));
            // An HTML page or a missing icon gives its connection back for the folder above.
            Assert.Null(Grab("html/deeper/page.html"));
            // Clients returns the distinct endpoints of the last requests for each path, so a
            // single endpoint shows that all three lookups for html/deeper ran over one
            // connection.
            Assert.Single(FeedStore.Clients("/html/deeper/favicon.ico", "/html/favicon.ico", "/favicon.ico"));
        }

        private static string Grab(string page)
        {
            FavIconGrabber grabber = new FavIconGrabber();
            // No callback and no state are passed; the wait handle alone tells the test when the
            // lookup has ended.
            IAsyncResult result = grabber.BeginGetFavIcon(new Uri(FeedStore.Server + page), null, null);
            Assert.True(result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20)));
            Stream image = grabber.EndGetFavIcon(result);
            // The served bytes are read back as text so the test can tell which folder's icon was
            // returned.
            return image == null ? null : new StreamReader(image).ReadToEnd();
        }
    }
}
