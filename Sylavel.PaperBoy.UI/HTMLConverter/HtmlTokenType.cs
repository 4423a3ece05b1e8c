using System;

namespace Sylavel.PaperBoy.UI.HTMLConverter
{
    /// <summary>
    /// Token type which is identified by the lexical parsing step
    /// </summary>
    internal enum HtmlTokenType
    {
        OpeningTagStart,    // <sometag
        ClosingTagStart,    // </sometag
        TagEnd,             // >
        EmptyTagEnd,        // />
        EqualSign,          // =
        Name,               // Opening tag name, closing tag name, attribute name
        Atom,               // Attribute value or any other string in plain text (values could be quoted)
        /// <summary>
        /// Text between tags, such as entity references like the one shown.
        /// </summary>
        Text,               // &nbsp;
        Comment,            // <!-- comment -->
        EOF                 // No more tokens available
    }
}
