/*
 * Tests the UI library's classes that run without a window. FeedSettings, the model behind a
 * feed's settings dialog, is exercised over a feed downloaded into FeedStore's store.
 * HtmlToXamlConverter turns an HTML fragment into a XAML element tree, and the tests walk that
 * tree by element names and attributes. Passing true makes the converter return a FlowDocument
 * root; passing false makes it return a Section root.
 */
using System.Xml;
using System.Linq;
using Sylavel.PaperBoy.Feeds;
using Sylavel.PaperBoy.UI;
using Sylavel.PaperBoy.UI.HTMLConverter;
using Xunit;

namespace Sylavel.PaperBoy.Tests
{
    /// <summary>
    /// The UI library's classes that need no WPF at run time.
    /// </summary>
    public class UITests
    {
        [Fact]
        public void FeedSettingsReadTheFeedAndCommitWritesThemBack()
        {
            string url = FeedStore.Serve("/settings.xml", "application/rss+xml", FeedStore.Rss(FeedStore.Item("s1", "One")));
            FeedStore.WriteFeed("Settings\\Blog", url);
            FeedFolder folder = FeedStore.Folder("Settings");
            Feed feed = FeedStore.FeedIn(folder, "Blog");
            FeedStore.Download(feed);

            // FeedSettings takes its starting values from the feed; the test changes them and
            // checks the feed only after Commit.
            FeedSettings settings = new FeedSettings(FeedStore.Manager, feed);
            Assert.Equal("Blog", settings.Name);
            Assert.Equal(url, settings.Address);
            // A feed that was just written, with only an address in its file, is on default sync
            // and keeps all of its items.
            Assert.True(settings.IsDefaultSync);
            Assert.True(settings.IsKeepAllItems);
            Assert.Equal("1 days", settings.DefaultInterval);
            Assert.Equal(2500, settings.ItemCountLimit);

            settings.Name = "Renamed";
            settings.IsCustomSync = true;
            // The entry is picked from Intervals by its description and its paired value is used.
            settings.Interval = settings.Intervals.Single(i => i.Description == "never").Value;
            settings.IsKeepCustomItems = true;
            settings.MaxItemCount = 5;
            settings.DownloadEnclosuresAutomatically = true;
            settings.Commit();

            Assert.Equal("Renamed", feed.Name);
            Assert.Equal("Settings\\Renamed", feed.Path);
            // Choosing never under custom sync gives SyncSetting Manually, and the test expects
            // Interval to read 15 even so.
            Assert.Equal(FeedInterval.Manually, feed.SyncSetting);
            Assert.Equal(15, feed.Interval);
            Assert.Equal(5, feed.MaxItemCount);
            Assert.True(feed.DownloadEnclosuresAutomatically);

            // Reopened, the dialog shows "never"; an interval picked under the custom schedule is what OK writes.
            settings = new FeedSettings(FeedStore.Manager, feed);
            Assert.True(settings.IsCustomSync);
            Assert.Equal(-1, settings.Interval);
            settings.Interval = settings.Intervals.Single(i => i.Description == "1 hour").Value;
            settings.Commit();
            // A real interval under custom sync gives SyncSetting Interval, and the interval is
            // stored in minutes: 1 hour becomes 60.
            Assert.Equal(FeedInterval.Interval, feed.SyncSetting);
            Assert.Equal(60, feed.Interval);

            settings = new FeedSettings(FeedStore.Manager, feed);
            // Going back to default sync with keep-all, the test expects MaxItemCount to be reset
            // to 0.
            settings.IsDefaultSync = true;
            settings.IsKeepAllItems = true;
            settings.Commit();

            Assert.Equal(FeedInterval.Default, feed.SyncSetting);
            Assert.Equal(0, feed.MaxItemCount);

            // The renamed feed is still the one its folder lists.
            feed.Delete();
            Assert.Empty(folder.FoldersAndFeeds);
        }

        [Fact]
        public void HtmlToXamlConverterTurnsInlinesLinksAndBreaksIntoAFlowDocument()
        {
            // The tags are uppercase and a newline sits between P and FONT; true makes the root a
            // FlowDocument.
            XmlElement document = HtmlToXamlConverter.ConvertHtmlToXamlElement(
                "<BODY><P>Hello <B>bold</B> <A href=\"http://example.com/\">link</A><BR />next</P>\n<FONT>kept</FONT></BODY>", true);

            Assert.Equal("FlowDocument", document.LocalName);
            Assert.Equal("http://schemas.microsoft.com/winfx/2006/xaml/presentation", document.NamespaceURI);
            // P becomes a Paragraph, and the loose FONT with its text becomes a second Paragraph;
            // the newline between them produces no element.
            Assert.Equal(new[] { "Paragraph", "Paragraph" }, Names(document));
            XmlElement paragraph = (XmlElement)document.ChildNodes[0];
            // Plain text becomes a Run, B becomes a Bold that holds a Run, the space between the
            // tags becomes its own Run, A with href becomes a Hyperlink, and BR becomes a
            // LineBreak.
            Assert.Equal(new[] { "Run", "Bold", "Run", "Hyperlink", "LineBreak", "Run" }, Names(paragraph));
            // A Run keeps its text in a Text attribute, not as child text.
            Assert.Equal("bold", ((XmlElement)paragraph.ChildNodes[1].FirstChild).GetAttribute("Text"));
            Assert.Equal("http://example.com/", ((XmlElement)paragraph.ChildNodes[3]).GetAttribute("NavigateUri"));
            Assert.Equal("kept", ((XmlElement)document.ChildNodes[1].FirstChild).GetAttribute("Text"));
        }

        [Fact]
        public void HtmlToXamlConverterTurnsHeadingsListsImagesAndAnchorsIntoASection()
        {
            // false gives a Section root; the body holds a heading, a list, two images and a
            // paragraph with a named anchor.
            XmlElement section = HtmlToXamlConverter.ConvertHtmlToXamlElement(
                "<BODY><H1>Title</H1><UL><LI>a</LI><LI>b</LI></UL><IMG src=\"http://example.com/i.png\" /><IMG src=\"relative.png\" /><P><A name=\"top\">anchor</A></P></BODY>", false);

            Assert.Equal("Section", section.LocalName);
            // The heading becomes a bold Paragraph, UL becomes a List, and both images go into one
            // Paragraph, so four blocks come out rather than five.
            Assert.Equal(new[] { "Paragraph", "List", "Paragraph", "Paragraph" }, Names(section));
            Assert.Equal("Bold", ((XmlElement)section.ChildNodes[0]).GetAttribute("FontWeight"));
            Assert.Equal(new[] { "ListItem", "ListItem" }, Names((XmlElement)section.ChildNodes[1]));
            // The Image sits two levels under its Paragraph, inside one wrapper element.
            XmlElement image = (XmlElement)section.ChildNodes[2].FirstChild.FirstChild;
            Assert.Equal("Image", image.LocalName);
            Assert.Equal("http://example.com/i.png", image.GetAttribute("Source"));
            // Only the image with an absolute address is kept; the relative one adds no second
            // child.
            Assert.Single(section.ChildNodes[2].ChildNodes);
            // An anchor without an address is no link.
            Assert.Equal("Span", section.ChildNodes[3].FirstChild.LocalName);
        }

        [Fact]
        public void HtmlToXamlConverterKeepsTheTextOfPrefixedTagsAndOfTextThatBeginsWithABrace()
        {
            // Word-made HTML as WriteNode writes it: its comments left out, its prefixed names kept.
            XmlElement document = HtmlToXamlConverter.ConvertHtmlToXamlElement(
                "<BODY><P class=\"MsoNormal\">Word<O:P o:title=\"t\"> text</O:P></P><P>{not markup}</P></BODY>", true);

            // The prefixed O:P element is dropped along with its attribute, but its text stays as
            // a second Run next to Word.
            Assert.Equal(new[] { "Word", " text" }, document.ChildNodes[0].ChildNodes.Cast<XmlElement>().Select(r => r.GetAttribute("Text")));
            // XamlReader reads {} at the start of a value as an escape, not as a markup extension.
            Assert.Equal("{}{not markup}", ((XmlElement)document.ChildNodes[1].FirstChild).GetAttribute("Text"));
        }

        /// <summary>
        /// Uses the local names of all child nodes, text nodes included, so any stray text would
        /// show up in the compared lists.
        /// </summary>
        private static string[] Names(XmlElement element)
        {
            return element.ChildNodes.Cast<XmlNode>().Select(n => n.LocalName).ToArray();
        }
    }
}
