/*
 * Presents a FeedBaseCollection as a list view whose IsEmpty comes from the collection's
 * Folder.TotalItemCount rather than from the entries in the view.
 */
using Sylavel.PaperBoy.Feeds;
using System.Windows.Data;

namespace Sylavel.PaperBoy.UI
{
    public class FeedListCollectionView : ListCollectionView
    {
        private readonly FeedBaseCollection list;

        public FeedListCollectionView(FeedBaseCollection list)
            : base(list)
        {
            this.list = list;
        }

        public override bool IsEmpty
        {
            get { return list.Folder.TotalItemCount == 0; }
        }
    }
}
