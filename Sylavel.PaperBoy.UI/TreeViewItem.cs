/*
 * Makes tree nodes load their children lazily. Expanding a node, or giving an expanded node a new
 * ItemsSource, refreshes the source through IRefresh. Collapsing clears the underlying list and
 * discards the generated containers, so the next expansion reloads. As in TreeView, selection
 * follows the current item of Items, and a right-click moves focus to the item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Collections;
using System.Windows;
using System.ComponentModel;
using System.Collections.Specialized;
using Sylavel.PaperBoy.Feeds;

namespace Sylavel.PaperBoy.UI
{
    public class TreeViewItem : System.Windows.Controls.TreeViewItem
    {
        #region Public methods

        public TreeViewItem()
        {
            Items.CurrentChanged += new EventHandler(Items_CurrentChanged);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Child containers are the same type, so every nested level repeats this lazy
            // behaviour.
            return new TreeViewItem();
        }

        void Items_CurrentChanged(object sender, EventArgs e)
        {
            SetSelectedToCurrent();
        }

        private void SetSelectedToCurrent()
        {
            // Seleziono item corrente
            Sylavel.PaperBoy.UI.TreeViewItem item = ItemContainerGenerator.ContainerFromItem(Items.CurrentItem) as Sylavel.PaperBoy.UI.TreeViewItem;
            // Skipped when the current item has no container yet or is already selected.
            if (item != null && !item.IsSelected)
                item.IsSelected = true;
        }

        #endregion

        #region Protected methods

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // A Reset, such as a reload after expansion, reapplies the selection of the current
            // item.
            if (e.Action == NotifyCollectionChangedAction.Reset)
                SetSelectedToCurrent();
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // A collapsed node does not load; its data is fetched on the next OnExpanded.
            if(IsExpanded)
                RefreshItems();
        }

        protected override void OnExpanded(RoutedEventArgs e)
        {
            base.OnExpanded(e);
            RefreshItems();
        }

        private void RefreshItems()
        {
            IRefresh refresh;
            // For a collection view, IRefresh is looked for on the collection behind it; a source
            // with no IRefresh is left unchanged.
            if (ItemsSource is ICollectionView)
                refresh = ((ICollectionView)ItemsSource).SourceCollection as IRefresh;
            else
                refresh = ItemsSource as IRefresh;
            if (refresh != null)
                refresh.Refresh();
        }

        protected override void OnCollapsed(RoutedEventArgs e)
        {
            base.OnCollapsed(e);
            IList collection;
            // Emptying the IList behind the view drops the loaded children. RemoveAll then
            // discards their containers, so the next expansion rebuilds everything from a fresh
            // refresh.
            if (ItemsSource is ICollectionView)
                collection = ((ICollectionView)ItemsSource).SourceCollection as IList;
            else
                collection = ItemsSource as IList;
            if(collection != null)
                collection.Clear();
            ((System.Windows.Controls.Primitives.IItemContainerGenerator)ItemContainerGenerator).RemoveAll();
        }

        protected override void OnMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the bubbling event handled stops parent TreeViewItems from taking focus too,
            // so only the innermost clicked item is focused.
            if (!e.Handled)
            {
                e.Handled = true;
                this.Focus();
            }
            // The base handler still runs, whether or not the event was already handled.
            base.OnMouseRightButtonDown(e);
        }

        #endregion
    }
}
