using System.ComponentModel;
using System.Windows;

namespace Sylavel.PaperBoy.UI
{
    /// <summary>
    /// Row of a TreeListView: its cells over the list's columns and its children below it.
    /// </summary>
    public class TreeListViewItem : TreeViewItem
    {
        static TreeListViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListViewItem), new FrameworkPropertyMetadata(typeof(TreeListViewItem)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }

        /// <summary>
        /// WPF refreshes the children's view once when it becomes the row's items, and that first
        /// refresh only raises Reset; each refresh after it, on expanding, loads them (the comments).
        /// </summary>
        protected override void OnExpanded(RoutedEventArgs e)
        {
            base.OnExpanded(e);
            RefreshView();
        }

        private void RefreshView()
        {
            ICollectionView view = ItemsSource as ICollectionView;
            if (view != null)
                view.Refresh();
        }
    }
}
