/*
 * Declares each routed command once, when the class initializes, as a static readonly field owned
 * by FeedsCommands.
 */
using System.Windows.Input;

namespace Sylavel.PaperBoy.UI
{
    /// <summary>
    /// The commands of the feeds and of their items that the main window binds.
    /// </summary>
    public static class FeedsCommands
    {
        /// <summary>
        /// In every pair here the name argument is identical to the field name.
        /// </summary>
        public static readonly RoutedUICommand Download = Create("Download feed", "Download");
        public static readonly RoutedUICommand MarkAsRead = Create("Mark as read", "MarkAsRead");
        public static readonly RoutedUICommand MarkAsUnread = Create("Mark as unread", "MarkAsUnread");
        public static readonly RoutedUICommand MarkAllAsRead = Create("Mark all as read", "MarkAllAsRead");
        public static readonly RoutedUICommand Delete = Create("Delete", "Delete");
        public static readonly RoutedUICommand DeleteItem = Create("Delete item", "DeleteItem");
        public static readonly RoutedUICommand SyncronizeAll = Create("Synchronise all feeds", "SyncronizeAll");
        public static readonly RoutedUICommand CopyItemLocation = Create("Copy item location", "CopyItemLocation");
        public static readonly RoutedUICommand CopyLinkLocation = Create("Copy link location", "CopyLinkLocation");
        public static readonly RoutedUICommand CopyCommentsLocation = Create("Copy comments location", "CopyCommentsLocation");
        public static readonly RoutedUICommand ViewComments = Create("View comments", "ViewComments");
        public static readonly RoutedUICommand OpenItemInFeedTab = Create("Open item in feed tab", "OpenItemInFeedTab");
        public static readonly RoutedUICommand OpenItemInNewTab = Create("Open item in new tab", "OpenItemInNewTab");
        public static readonly RoutedUICommand OpenItemInNewWindow = Create("Open item in new window", "OpenItemInNewWindow");
        public static readonly RoutedUICommand GotoNextUnreadItem = Create("Go to next unread item", "GotoNextUnreadItem");
        public static readonly RoutedUICommand About = Create("About", "About");

        /// <summary>
        /// The text is the command's display label and the name its identifier; commands made this
        /// way start with no input gestures, so any key bindings must be added where they are
        /// bound.
        /// </summary>
        private static RoutedUICommand Create(string text, string name)
        {
            return new RoutedUICommand(text, name, typeof(FeedsCommands));
        }
    }
}
