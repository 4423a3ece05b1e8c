/*
 * Parses the HTML string into one XmlDocument and walks it recursively, writing XAML elements into
 * a second document. AddBlock and AddBlocks handle places where blocks are expected, and AddInline
 * and AddInlines handle places where inlines are expected. The paragraph passed by ref through
 * AddBlock gathers consecutive inline nodes into one Paragraph, and each block tag ends that
 * group. Create makes every element in the XAML namespace and appends it to its parent.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace Sylavel.PaperBoy.UI.HTMLConverter
{
    /// <summary>
    /// Converts an HTML body, given as XML (the browser's upper-case tag names, attributes kept,
    /// text as text), into the XAML of a FlowDocument or of a Section. A tag that has no XAML
    /// counterpart keeps its content.
    /// </summary>
    public static class HtmlToXamlConverter
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        /// <summary>
        /// Indexed by heading level minus one: H1 gives "24" and H6 gives "12".
        /// </summary>
        private static readonly string[] HeadingSizes = { "24", "20", "17", "15", "13", "12" };

        public static XmlElement ConvertHtmlToXamlElement(string htmlString, bool asFlowDocument)
        {
            XmlDocument html = new XmlDocument();
            // Keeps whitespace-only text nodes, so in "<B>a</B> <I>b</I>" the space between the
            // words survives.
            html.PreserveWhitespace = true;
            // HTML has no namespaces: a prefixed name, such as Word's O:P, is read as a plain name.
            html.Load(new XmlTextReader(new StringReader(htmlString)) { Namespaces = false });

            XmlDocument xaml = new XmlDocument();
            XmlElement root = xaml.CreateElement(asFlowDocument ? "FlowDocument" : "Section", XamlNamespace);
            xaml.AppendChild(root);
            XmlElement paragraph = null;
            // The document element goes through AddBlock, so a root such as BODY falls to the
            // default case and its children land directly in the root.
            AddBlock(root, html.DocumentElement, ref paragraph);
            return root;
        }

        /// <summary>
        /// Adds the children of an HTML node to a XAML element that holds blocks.
        /// </summary>
        private static void AddBlocks(XmlElement blocks, XmlNode html)
        {
            // Each block container starts its own grouping, so inline content never joins a
            // paragraph across containers.
            XmlElement paragraph = null;
            foreach (XmlNode node in html.ChildNodes)
                AddBlock(blocks, node, ref paragraph);
        }

        /// <summary>
        /// Adds an HTML node where blocks are expected; inline content between blocks is gathered
        /// in one paragraph.
        /// </summary>
        private static void AddBlock(XmlElement blocks, XmlNode node, ref XmlElement paragraph)
        {
            // Any non-element node gets a null tag and is handled as inline content.
            string tag = node.NodeType == XmlNodeType.Element ? node.Name.ToUpperInvariant() : null;
            switch (tag)
            {
                case "P":
                    // Ending the open group makes inline content after this block start a new
                    // Paragraph.
                    paragraph = null;
                    AddInlines(Create(blocks, "Paragraph"), node, false);
                    break;
                case "H1":
                case "H2":
                case "H3":
                case "H4":
                case "H5":
                case "H6":
                    paragraph = null;
                    XmlElement heading = Create(blocks, "Paragraph");
                    // For "H3", '3' - '1' = 2 selects "17".
                    heading.SetAttribute("FontSize", HeadingSizes[tag[1] - '1']);
                    heading.SetAttribute("FontWeight", "Bold");
                    AddInlines(heading, node, false);
                    break;
                case "DIV":
                    paragraph = null;
                    AddBlocks(Create(blocks, "Section"), node);
                    break;
                case "BLOCKQUOTE":
                    paragraph = null;
                    XmlElement quote = Create(blocks, "Section");
                    quote.SetAttribute("Margin", "24,0,0,0");
                    AddBlocks(quote, node);
                    break;
                case "PRE":
                    paragraph = null;
                    XmlElement pre = Create(blocks, "Paragraph");
                    pre.SetAttribute("FontFamily", "Courier New");
                    // preserveSpace true keeps the text's spaces and line breaks as written.
                    AddInlines(pre, node, true);
                    break;
                case "UL":
                case "OL":
                    paragraph = null;
                    XmlElement list = Create(blocks, "List");
                    list.SetAttribute("MarkerStyle", tag == "OL" ? "Decimal" : "Disc");
                    // A List holds only ListItems: each LI becomes one, other elements and
                    // non-blank text are wrapped in one, and blank text between items is dropped.
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        if (child.NodeType == XmlNodeType.Element && child.Name.ToUpperInvariant() == "LI")
                            AddBlocks(Create(list, "ListItem"), child);
                        else if (child.NodeType == XmlNodeType.Element || child.InnerText.Trim().Length > 0)
                        {
                            // Each wrapped child gets its own grouping inside its ListItem.
                            XmlElement itemParagraph = null;
                            AddBlock(Create(list, "ListItem"), child, ref itemParagraph);
                        }
                    }
                    break;
                case "BR":
                case "A":
                case "B":
                case "STRONG":
                case "I":
                case "EM":
                case "U":
                case "IMG":
                case null:
                    // Inline content: blank text alone opens no paragraph
                    if (paragraph == null)
                    {
                        // Whitespace between two P elements makes no empty Paragraph, but
                        // whitespace after inline content joins the paragraph that is already
                        // open.
                        if (tag == null && node.InnerText.Trim().Length == 0)
                            return;
                        paragraph = Create(blocks, "Paragraph");
                    }
                    AddInline(paragraph, node, false);
                    break;
                default:
                    // Unlisted tags such as BODY or SPAN add their children in place, and those
                    // children share the open paragraph with the inline content around them.
                    foreach (XmlNode child in node.ChildNodes)
                        AddBlock(blocks, child, ref paragraph);
                    break;
            }
        }

        private static void AddInlines(XmlElement inlines, XmlNode html, bool preserveSpace)
        {
            foreach (XmlNode node in html.ChildNodes)
                AddInline(inlines, node, preserveSpace);
        }

        /// <summary>
        /// Adds an HTML node where inlines are expected; a block tag here keeps only its content.
        /// </summary>
        private static void AddInline(XmlElement inlines, XmlNode node, bool preserveSpace)
        {
            if (node.NodeType != XmlNodeType.Element)
            {
                // Collapses each run of whitespace to one space, so "a\n  b" becomes "a b"; a node
                // with a null or empty value adds no Run.
                string text = preserveSpace ? node.Value : Regex.Replace(node.Value ?? string.Empty, @"\s+", " ");
                // {} keeps a text that begins with { from being read as a markup extension.
                if (!string.IsNullOrEmpty(text))
                    Create(inlines, "Run").SetAttribute("Text", text.StartsWith("{") ? "{}" + text : text);
                return;
            }

            switch (node.Name.ToUpperInvariant())
            {
                case "BR":
                    Create(inlines, "LineBreak");
                    break;
                case "A":
                    // A link needs an address: an anchor without one keeps its content in a Span.
                    Uri href;
                    XmlElement link;
                    // A missing href gives null and TryCreate fails; an empty href parses as a
                    // relative address but fails the length check, so both cases give a Span.
                    if (Uri.TryCreate(Attribute(node, "href"), UriKind.RelativeOrAbsolute, out href) && href.OriginalString.Length > 0)
                    {
                        link = Create(inlines, "Hyperlink");
                        link.SetAttribute("NavigateUri", href.OriginalString);
                    }
                    else
                        link = Create(inlines, "Span");
                    AddInlines(link, node, preserveSpace);
                    break;
                case "B":
                case "STRONG":
                    AddInlines(Create(inlines, "Bold"), node, preserveSpace);
                    break;
                case "I":
                case "EM":
                    AddInlines(Create(inlines, "Italic"), node, preserveSpace);
                    break;
                case "U":
                    AddInlines(Create(inlines, "Underline"), node, preserveSpace);
                    break;
                case "IMG":
                    Uri source;
                    // Only an absolute source makes an Image; a relative or missing src adds
                    // nothing.
                    if (Uri.TryCreate(Attribute(node, "src"), UriKind.Absolute, out source))
                        Create(Create(inlines, "InlineUIContainer"), "Image").SetAttribute("Source", source.AbsoluteUri);
                    break;
                default:
                    // A block tag found here, such as P inside B, contributes only its content.
                    AddInlines(inlines, node, preserveSpace);
                    break;
            }
        }

        private static XmlElement Create(XmlElement parent, string name)
        {
            // Every element shares the root's namespace, so the serialized XAML needs no prefixes.
            XmlElement element = parent.OwnerDocument.CreateElement(name, XamlNamespace);
            parent.AppendChild(element);
            return element;
        }

        /// <summary>
        /// Attribute names are matched whatever their case.
        /// </summary>
        private static string Attribute(XmlNode node, string name)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (string.Equals(attribute.Name, name, StringComparison.OrdinalIgnoreCase))
                    return attribute.Value;
            }
            // Both callers pass this null to Uri.TryCreate, which then fails.
            return null;
        }
    }
}
