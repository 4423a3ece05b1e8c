using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sylavel.PaperBoy.Feeds;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sylavel.PaperBoy.Tests
{
    /// <summary>
    /// The one feed store of the test run (FeedsManager.Current is made once, over FEEDS_STORE) and
    /// a local HTTP server on 127.0.0.1 that serves the pages put in Pages.
    /// </summary>
    public static class FeedStore
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "paperboy-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly Dictionary<string, (string Type, byte[] Body)> Pages = new Dictionary<string, (string, byte[])>();
        public static readonly string Server;
        private static readonly Dictionary<string, IPEndPoint> clients = new Dictionary<string, IPEndPoint>();
        private static readonly HttpListener listener = new HttpListener();

        static FeedStore()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("FEEDS_STORE", Root);

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Server);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static FeedsManager Manager
        {
            get { return FeedsManager.Current; }
        }

        private static void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                (string Type, byte[] Body) page;
                bool found;
                lock (Pages)
                {
                    found = Pages.TryGetValue(context.Request.Url.AbsolutePath, out page);
                    clients[context.Request.Url.AbsolutePath] = context.Request.RemoteEndPoint;
                }
                context.Response.StatusCode = found ? 200 : 404;
                if (found)
                {
                    context.Response.ContentType = page.Type;
                    // With its length known, a page closed unread leaves its connection free at once.
                    context.Response.ContentLength64 = page.Body.Length;
                    context.Response.OutputStream.Write(page.Body, 0, page.Body.Length);
                }
                context.Response.Close();
            }
        }

        public static string Serve(string path, string type, string body)
        {
            lock (Pages)
                Pages[path] = (type, Encoding.UTF8.GetBytes(body));
            return Server + path.TrimStart('/');
        }

        /// <summary>
        /// The client connections that the last requests of these paths came over.
        /// </summary>
        public static IEnumerable<IPEndPoint> Clients(params string[] paths)
        {
            lock (Pages)
                return paths.Select(path => clients[path]).Distinct().ToList();
        }

        /// <summary>
        /// An RSS 2.0 document with the given items.
        /// </summary>
        public static string Rss(params string[] items)
        {
            return "<?xml version=\"1.0\"?><rss version=\"2.0\" xmlns:wfw=\"http://wellformedweb.org/CommentAPI/\" xmlns:slash=\"http://purl.org/rss/1.0/modules/slash/\">"
                + "<channel><title>Test</title><link>http://example.com/</link><description>d</description>" + string.Join("", items) + "</channel></rss>";
        }

        public static string Item(string id, string title)
        {
            return "<item><guid>" + id + "</guid><title>" + title + "</title><link>http://example.com/" + id + "</link><description>about " + title + "</description></item>";
        }

        /// <summary>
        /// Writes the folders of a path and a feed file that holds only its address.
        /// </summary>
        public static void WriteFeed(string path, string url)
        {
            string file = Path.Combine(Root, path.Replace('\\', Path.DirectorySeparatorChar)) + ".feed";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, url);
        }

        /// <summary>
        /// The folder at a top-level path, listed anew from the root as the tree lists it. Every
        /// test of the store starts with it.
        /// </summary>
        public static FeedFolder Folder(string name)
        {
            // Watchers hear of changes through the context current where they were made; xunit's
            // posts them to the thread pool. The tests take them at once, on the changing thread.
            SynchronizationContext.SetSynchronizationContext(null);
            Manager.RootFolder.FoldersAndFeeds.Refresh();
            foreach (FeedBase feed in Manager.RootFolder.FoldersAndFeeds)
            {
                if (feed.Path == name)
                {
                    ((FeedFolder)feed).FoldersAndFeeds.Refresh();
                    return (FeedFolder)feed;
                }
            }
            throw new InvalidOperationException(name);
        }

        public static Feed FeedIn(FeedFolder folder, string name)
        {
            foreach (FeedBase feed in folder.FoldersAndFeeds)
            {
                if (feed is Feed && ((Feed)feed).Name == name)
                    return (Feed)feed;
            }
            throw new InvalidOperationException(name);
        }

        /// <summary>
        /// Downloads a feed and waits for the end of its download.
        /// </summary>
        public static void Download(Feed feed)
        {
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                PropertyChangedEventHandler handler = delegate (object s, PropertyChangedEventArgs e)
                {
                    if (e.PropertyName == "DownloadStatus" && feed.DownloadStatus != FeedDownloadStatus.Downloading)
                        done.Set();
                };
                feed.PropertyChanged += handler;
                feed.AsyncDownload();
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "the download did not end");
                feed.PropertyChanged -= handler;
            }
        }
    }
}
