/*
 * Displays HTML as a WPF flow document. Setting Html clears the current document, raises
 * DocumentReset and loads the markup, wrapped in an html/body pair, into a hidden WinForms
 * WebBrowser. When that browser reports Navigated, the body DOM is written out as XML text on the
 * UI thread. A background thread then converts that text to XAML and hands it back through the
 * Dispatcher, where AddDocument builds the FlowDocument and raises DocumentReady. Separately,
 * mouse moves publish the hovered hyperlink as status text, and on a hyperlink the context menu
 * shows copy and open commands that PrepareView adds whenever the viewing mode switches.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml;
using Sylavel.PaperBoy.UI.HTMLConverter;
using mshtml;
using IOleObject=Sylavel.PaperBoy.UI.Interop.IOleObject;

namespace Sylavel.PaperBoy.UI
{
    public class HtmlFlowDocumentReader : FlowDocumentReader
    {
        /// <summary>
        /// Each change runs OnHtmlChanged, which discards the shown document and starts a new load
        /// through the browser.
        /// </summary>
        public static DependencyProperty HtmlProperty =
            DependencyProperty.Register("Html", typeof(string), typeof(HtmlFlowDocumentReader), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHtmlChanged)));

        /// <summary>
        /// The same property as FramePlus.StatusTextProperty, so OnMouseMove's SetValue on the
        /// FramePlus key updates this owner's value.
        /// </summary>
        public static DependencyProperty StatusTextProperty =
            FramePlus.StatusTextProperty.AddOwner(typeof(HtmlFlowDocumentReader));

        /// <summary>
        /// Bound to handlers in the constructor and attached to the menu items that PrepareView
        /// inserts.
        /// </summary>
        private static readonly RoutedUICommand CopyShortcutCommand = new RoutedUICommand("Copy shortcut", "CopyShortcut", typeof(HtmlFlowDocumentReader));
        private static readonly RoutedUICommand OpenNewWindowCommand = new RoutedUICommand("Open in new window", "OpenNewWindow", typeof(HtmlFlowDocumentReader));

        /// <summary>
        /// DocumentReset is raised by OnHtmlChanged before the document is cleared, and
        /// DocumentReady by AddDocument after a new one is assigned.
        /// </summary>
        private static readonly RoutedEvent DocumentResetEvent = EventManager.RegisterRoutedEvent(
            "DocumentReset", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HtmlFlowDocumentReader));
        private static readonly RoutedEvent DocumentReadyEvent = EventManager.RegisterRoutedEvent(
            "DocumentReady", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HtmlFlowDocumentReader));

        /// <summary>
        /// Never shown; it serves only to parse HTML into a DOM that WriteNode can walk.
        /// </summary>
        private System.Windows.Forms.WebBrowser browser;
        private ScrollViewer _viewer;
        private Decorator contentHost;
        private WebBrowserController controller;
        private MenuItem copyShortcutItem;
        private MenuItem openNewWindowItem;
        private Separator separatorItem;
        /// <summary>
        /// Holds the latest background parse; browser_Navigated replaces it and ParseDom clears it
        /// when that parse ends.
        /// </summary>
        private Thread parserThread;

        public HtmlFlowDocumentReader()
        {
            CommandBindings.Add(new CommandBinding(CopyShortcutCommand, OnCopyShortcutCommandExecute));
            CommandBindings.Add(new CommandBinding(OpenNewWindowCommand, OnOpenNewWindowCommandExecute));
            browser = new System.Windows.Forms.WebBrowser();
            // The controller hooks the browser's Navigating event to restrict what the browser
            // downloads and runs.
            controller = new WebBrowserController(browser);
        }

        public override void BeginInit()
        {
            base.BeginInit();
            browser.DocumentText = string.Empty;
            // This is the only place the Navigated handler is attached, so a reader that is never
            // initialized through BeginInit never builds a document.
            browser.Navigated += browser_Navigated;
        }

        public override void EndInit()
        {
            base.EndInit();
        }

        public string Html
        {
            get { return (string) GetValue(HtmlProperty); }
            set { SetValue(HtmlProperty, value); }
        }

        public bool CanGoToNextPage
        {
            get
            {
                // Declared with new, not override, so a call made through a FlowDocumentReader
                // reference sees only the base value. Example: VerticalOffset 300 with
                // ScrollableHeight 800 gives true even when the base reports no next page.
                return base.CanGoToNextPage || (_viewer != null && _viewer.VerticalOffset < _viewer.ScrollableHeight);
            }
        }

        public void PageDown()
        {
            NavigationCommands.NextPage.Execute(null, this);
        }

        public void ScrollToTop()
        {
            NavigationCommands.FirstPage.Execute(null, this);
        }

        public override void OnApplyTemplate()
        {
            // Read before the base call so that CurrentViewer can resolve the host in any
            // PrepareView that follows.
            contentHost = (Decorator) GetTemplateChild("PART_ContentHost");
            base.OnApplyTemplate();
        }

        private void PrepareView()
        {
            Control viewer = CurrentViewer;

            // Ignora
            if (viewer == null)
            {
                return;
            }

            // Trova l'elemento che contiene le scrollbar
            viewer.ApplyTemplate();
            // Stays null when the viewer's template has no ScrollViewer under this name, and then
            // CanGoToNextPage depends on the base alone.
            _viewer = viewer.Template.FindName("PART_ContentHost", viewer) as ScrollViewer;
            // RegisterName throws on a name already in use, so the old registration is removed
            // first and PART_viewer always names the current viewer.
            if (FindName("PART_viewer") != null)
            {
                UnregisterName("PART_viewer");
            }
            RegisterName("PART_viewer", viewer);

            // Requires the viewer to have a ContextMenu. Each item is inserted at index 0, so the
            // menu ends up with Open in new window, then Copy shortcut, then the separator, above
            // the existing items.
            separatorItem = new Separator();
            viewer.ContextMenu.Items.Insert(0, separatorItem);

            // Crea il comando di copia collegamento
            copyShortcutItem = new MenuItem();
            copyShortcutItem.Header = "Copy shortcut";
            copyShortcutItem.Command = CopyShortcutCommand;
            viewer.ContextMenu.Items.Insert(0, copyShortcutItem);

            // Crea il comando di "apri in nuova finestra"
            openNewWindowItem = new MenuItem();
            openNewWindowItem.Header = "Open in new window";
            openNewWindowItem.Command = OpenNewWindowCommand;
            viewer.ContextMenu.Items.Insert(0, openNewWindowItem);
        }

        private Control CurrentViewer
        {
            get
            {
                // Prende la decorazione
                if (contentHost == null)
                {
                    return null;
                }

                // Null until OnApplyTemplate has found the host; otherwise the viewer that the
                // current viewing mode placed in it.
                return (Control) contentHost.Child;
            }
        }

        protected override void SwitchViewingModeCore(FlowDocumentReaderViewingMode viewingMode)
        {
            base.SwitchViewingModeCore(viewingMode);
            PrepareView();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Calcola il percorso del link
            Inline currentInline = e.Source as Inline;
            // The walk starts from the source's parent and climbs through Inline parents until it
            // meets a Hyperlink or leaves the inline tree. For a Run inside Bold inside Hyperlink,
            // it checks Bold and then finds the Hyperlink.
            string link = string.Empty;
            while (currentInline != null && (currentInline = currentInline.Parent as Inline) != null)
            {
                if (currentInline is Hyperlink)
                {
                    link = ((Hyperlink) currentInline).NavigateUri.ToString();
                    break;
                }
            }
            // An empty string clears the status whenever the pointer is not inside a link.
            SetValue(FramePlus.StatusTextProperty, link);
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);

            // Abilita i menu solo quando serve
            Inline currentInline = e.Source as Inline;
            bool isHyperlink = false;
            while (currentInline != null && (currentInline = currentInline.Parent as Inline) != null)
            {
                if (currentInline is Hyperlink)
                {
                    isHyperlink = true;
                    // The found link is stored on the menu item so that both command handlers can
                    // read it later. Tag is not cleared when no link is found, but then the items
                    // are hidden.
                    copyShortcutItem.Tag = currentInline;
                    break;
                }
            }

            copyShortcutItem.Visibility = isHyperlink ? Visibility.Visible : Visibility.Collapsed;
            // All three inserted items share one visibility, so away from links the context menu
            // shows only its original entries.
            separatorItem.Visibility = copyShortcutItem.Visibility;
            openNewWindowItem.Visibility = copyShortcutItem.Visibility;
        }

        #region Command

        private void OnCopyShortcutCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            Hyperlink link = copyShortcutItem.Tag as Hyperlink;
            if (link != null)
            {
                Clipboard.SetText(link.NavigateUri.ToString());
            }
        }


        private void OnOpenNewWindowCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            Hyperlink link = copyShortcutItem.Tag as Hyperlink;
            // Only absolute http or https URIs reach Process.Start; a mailto or relative link is
            // ignored.
            if (link != null && IsWebUri(link.NavigateUri))
            {
                Process.Start(link.NavigateUri.AbsoluteUri);
            }
        }

        private static bool IsWebUri(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri &&
                   (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        #endregion

        #region Private

        /// <summary>
        /// Lets the methods that call Dispatcher.Invoke pass AddDocument together with its one
        /// argument.
        /// </summary>
        delegate void AddDocumentInvoker(XmlNode xamlNode);

        static void OnHtmlChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            HtmlFlowDocumentReader reader = (HtmlFlowDocumentReader) element;

            // Resetta il documento
            reader.RaiseEvent(new RoutedEventArgs(DocumentResetEvent));
            // Clearing Document matters because browser_Navigated returns early while a document
            // is present.
            reader.Document = null;

            if (e.NewValue != null)
            {
                // A null value leaves the browser as it was and the reader empty.
                reader.browser.DocumentText = string.Format("<html><body>{0}</body></html>", e.NewValue);
            }
        }

        private void browser_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
        {
            // Navigations that arrive while a document is already displayed build nothing.
            if (Document != null)
            {
                return;
            }

            // The DOM is read here, where the event is raised, and only a plain string is passed
            // to the worker thread.
            IHTMLDOMNode body = (IHTMLDOMNode) browser.Document.Body.DomElement;

            // Se non ci sono elementi al body allora metti un documento vuoto
            if (!body.hasChildNodes())
            {
                // A null node makes AddDocument set an empty Document and still raise
                // DocumentReady.
                Dispatcher.Invoke(DispatcherPriority.Normal, (AddDocumentInvoker) AddDocument, null);
                return;
            }

            // Attende un po' per far finire un eventuale thread precedente
            Thread threadToDelete = parserThread;
            // A parse still running is aborted and given at most 100 ms to end; ParseDom swallows
            // the ThreadAbortException.
            if (threadToDelete != null)
            {
                threadToDelete.Abort();
                threadToDelete.Join(100);
            }

            string html;
            using (StringWriter sw = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(sw))
                {
                    // Scrive l'html in XML
                    WriteNode(body, writer);
                    writer.Flush();
                }

                html = sw.ToString();
            }

            parserThread = new Thread(ParseDom);
            // As a background thread it does not keep the process alive at shutdown.
            parserThread.IsBackground = true;
            parserThread.SetApartmentState(ApartmentState.STA);
            parserThread.Name = "ParseDomThread";
            parserThread.Start(html);
        }

        private void ParseDom(object obj)
        {
            try
            {
                // Genera l'xml equivalente e inserisce il flow document
                try
                {
                    // The FlowDocument is not created here but on the UI thread in AddDocument,
                    // since WPF objects belong to the thread that creates them; only the XmlNode
                    // crosses threads.
                    XmlNode xamlDoc = HtmlToXamlConverter.ConvertHtmlToXamlElement(obj.ToString(), true);
                    Dispatcher.Invoke(DispatcherPriority.Normal, (AddDocumentInvoker) AddDocument, xamlDoc);
                }
                finally
                {
                    // Cleared only while it still names this thread, not a newer parse started meanwhile.
                    Interlocked.CompareExchange(ref parserThread, null, Thread.CurrentThread);
                }
            }
            catch (ThreadAbortException)
            {
            }
        }

        /// <summary>
        /// Runs on the UI thread. If the loaded root is not a FlowDocument, the cast leaves
        /// Document null. A XamlParseException becomes a one-paragraph document showing its
        /// message, while other exceptions propagate.
        /// </summary>
        private void AddDocument(XmlNode xamlNode)
        {
            FlowDocument doc;
            if (xamlNode == null)
            {
                doc = null;
            }
            else
            {
                using (XmlReader xamlReader = new XmlNodeReader(xamlNode))
                {
                    try
                    {
                        doc = XamlReader.Load(xamlReader) as FlowDocument;
                    }
                    catch (XamlParseException ex)
                    {
                        doc = new FlowDocument();
                        doc.Blocks.Add(new Paragraph(new Run(ex.Message)));
                    }
                }
            }

            Document = doc;

            RaiseEvent(new RoutedEventArgs(DocumentReadyEvent));
        }

        /// <summary>
        /// Text nodes are written as escaped content, comments are left out, and every other node
        /// is written as an element named by nodeName. Only attributes that are specified and have
        /// a value are kept.
        /// </summary>
        private static void WriteNode(IHTMLDOMNode node, XmlTextWriter writer)
        {
            // Scrive il testo
            if (node.nodeType == 3)
            {
                // A text node with a null value writes nothing. XmlTextWriter escapes characters
                // such as < and & in the text.
                if (node.nodeValue != null)
                {
                    writer.WriteString(node.nodeValue.ToString());
                }
                return;
            }

            // A comment (nodeName #comment) is no XML name, and has nothing to show.
            if (node.nodeType == 8)
                return;

            // Altrimenti crea il tag 
            writer.WriteStartElement(node.nodeName);

            // Scrive gli attributi
            foreach (IHTMLDOMAttribute attribute in (System.Collections.IEnumerable) node.attributes)
            {
                // Unspecified attributes are skipped, so only those present in the markup reach
                // the XML.
                if (attribute.specified && attribute.nodeValue != null)
                {
                    writer.WriteAttributeString(attribute.nodeName, attribute.nodeValue.ToString());
                }
            }

            // Children are written recursively in DOM order, so the nesting depth of the XML
            // follows the depth of the DOM.
            if (node.childNodes != null)
            {
                // Scrive i nodi figlio
                foreach (IHTMLDOMNode child in (System.Collections.IEnumerable) node.childNodes)
                {
                    if (child != null)
                    {
                        WriteNode(child, writer);
                    }
                }
            }

            // Each call closes exactly the element it opened, which keeps the XML well-formed for
            // every recursion level.
            writer.WriteEndElement();
        }

        #endregion
    }
}
