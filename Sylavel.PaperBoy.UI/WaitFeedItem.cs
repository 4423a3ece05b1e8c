/*
 * A constant IFeedItem whose only content is the title text "Loading comments..."; every other
 * member gives null, zero, false or DateTime.MinValue, so it carries no link, author, comment
 * count or date.
 */
using System;
using Sylavel.PaperBoy.Feeds;

namespace Sylavel.PaperBoy.UI
{
    /// <summary>
    /// Placeholder shown in the list while an item's comments load.
    /// </summary>
    public class WaitFeedItem : IFeedItem
    {
        public string Title
        {
            get { return "Loading comments..."; }
        }

        public string Author
        {
            get { return null; }
        }

        public Uri Comments
        {
            get { return null; }
        }

        public Uri CommentRss
        {
            get { return null; }
        }

        public int CommentsCount
        {
            get { return 0; }
        }

        public string Description
        {
            get { return null; }
        }

        public string Category
        {
            get { return null; }
        }

        public Uri Link
        {
            get { return null; }
        }

        public DateTime PubDate
        {
            // DateTime cannot be null, so DateTime.MinValue stands for no date here.
            get { return DateTime.MinValue; }
        }

        public bool IsNotRead
        {
            get { return false; }
        }
    }
}
