/*
 * Extends the WPF tree view so that selection follows the current item of Items and generated
 * containers are the PaperBoy TreeViewItem. When ItemsSource changes, the new source is refreshed
 * through IRefresh.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Collections;
using System.Windows;
using System.Collections.Specialized;
using System.ComponentModel;
using Sylavel.PaperBoy.Feeds;

namespace Sylavel.PaperBoy.UI
{
    public class TreeView : System.Windows.Controls.TreeView
    {
        public TreeView()
        {
            Items.CurrentChanged += new EventHandler(Items_CurrentChanged);
        }

        void Items_CurrentChanged(object sender, EventArgs e)
        {
            // Runs whenever the current item of the Items view moves.
            SetSelectedToCurrent();
        }

        private void SetSelectedToCurrent()
        {
            // Seleziono item corrente
            Sylavel.PaperBoy.UI.TreeViewItem item = ItemContainerGenerator.ContainerFromItem(Items.CurrentItem) as Sylavel.PaperBoy.UI.TreeViewItem;
            // The container is null when the current item has no generated container yet, and then
            // nothing is selected.
            if (item != null && !item.IsSelected)
                item.IsSelected = true;
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only a Reset reapplies the current item's selection; other collection changes leave
            // the selection alone.
            if (e.Action == NotifyCollectionChangedAction.Reset)
                SetSelectedToCurrent();
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            IRefresh refresh;
            // For a collection view, IRefresh is looked for on the collection behind it; otherwise
            // on the source itself. A source implementing neither way gets no refresh.
            if (ItemsSource is ICollectionView)
                refresh = ((ICollectionView)ItemsSource).SourceCollection as IRefresh;
            else
                refresh = ItemsSource as IRefresh;
            if (refresh != null)
                refresh.Refresh();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Root containers are the PaperBoy TreeViewItem, so the lazy loading and selection
            // behaviour apply from the top level down.
            return new Sylavel.PaperBoy.UI.TreeViewItem();
        }
    }
}
