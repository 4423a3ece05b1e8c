using System.Collections;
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
        /// The first refresh of the children's view only raises Reset; each refresh after it, on
        /// expanding, loads them (the comments).
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            RefreshView();
        }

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
