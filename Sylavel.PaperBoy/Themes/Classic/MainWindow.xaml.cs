/*
 * Classic-theme main window built on the shared UI.MainWindow: it links the feed tree, the item
 * list and the document reader to the base class's CurrentFeed and CurrentFeedItem. Changing the
 * selected feed stores the reader's viewing mode and zoom in the old feed's FeedSetting and
 * applies those of the new one, and expanding or collapsing a folder is stored in the same
 * settings. Clicking a column header sorts the item list, and a repeated click on one header flips
 * the direction. Layout sizes go through the base settings hooks, where LoadSettings and
 * SaveSettings use the keys CreateSettingsProperties registers. Links opened in the first tab are
 * cancelled and reopened through Navigate.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Navigation;
using System.Windows.Threading;

using Sylavel.PaperBoy.Feeds;
using Sylavel.PaperBoy.UI;
using System.Collections.Generic;
using System.ComponentModel;
using TreeViewItem = Sylavel.PaperBoy.UI.TreeViewItem;

namespace Sylavel.PaperBoy.Themes.Classic
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : global::Sylavel.PaperBoy.UI.MainWindow
    {
        /// <summary>
        /// Parameterless delegate type, so an anonymous method can be cast to it and passed to
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void MethodInvoker();

        /// <summary>
        /// The sort description this window last inserted, kept so the next header click removes
        /// exactly that one and leaves any other sort descriptions in the view alone.
        /// </summary>
        private SortDescription? feedsListSort = null;

        /// <summary>
        /// Header and direction of the last sort click: a second click on the same header flips the
        /// direction, and a click on another header starts again at Ascending.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;

        /// <summary>
        /// Does not call InitializeComponent, so the XAML-named elements the other members use are
        /// not created by this constructor.
        /// </summary>
        public MainWindow()
        {
        }

        public MainWindow(ApplicationSettingsBase applicationSettings)
            : base(applicationSettings)
        {
            // Must run before the bindings below, because title and documentReader are created
            // here.
            InitializeComponent();
            // The Feed tab's Frame stops the walk up to the window, so the reader binds to it here.
            this.title.SetBinding(TextBlock.TextProperty, new Binding("CurrentFeed.Items/Title") { Source = this });
            // The "/" in the path binds to the current item of the CurrentFeed.Items collection
            // view, so the reader shows whichever item that view marks as current.
            this.documentReader.SetBinding(HtmlFlowDocumentReader.HtmlProperty, new Binding("CurrentFeed.Items/Description") { Source = this });
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // These handlers keep CurrentFeed and CurrentFeedItem in step with what the user
            // selects.
            this.feedItems.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(feedItems_SelectedItemChanged);
            this.feedsList.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(feedsList_SelectedItemChanged);

            // If clicked a link, it show another window
            ((Frame)((TabItem)this.ieTab.Items[0]).Content).Navigating += new NavigatingCancelEventHandler(Frame_Navigating);
        }

        /// <summary>
        /// Every navigation this frame starts is cancelled, and its URI is passed to Navigate with
        /// target "_blank", which this class forwards to ieTab.
        /// </summary>
        void Frame_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            e.Cancel = true;
            this.Navigate(e.Uri, "_blank");
        }

        /// <summary>
        /// A selection that is not an IFeed sets CurrentFeed to null through the "as" cast.
        /// </summary>
        void feedsList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Sync selected item
            if (base.CurrentFeed != this.feedsList.SelectedItem)
                base.CurrentFeed = this.feedsList.SelectedItem as IFeed;

            // Salvo la preferenza di view mode del documento precedente
            if (e.OldValue is IFeed)
            {
                // The reader still shows the old feed at this point, so its state is saved before
                // the new feed's values overwrite it.
                FeedSetting setting = GetFeedSetting((IFeed)e.OldValue);
                setting.ViewingMode = this.documentReader.ViewingMode;
                setting.Zoom = this.documentReader.Zoom;
            }

            // Imposta la visualizzazione per il nuovo documento
            if (e.NewValue is IFeed)
            {
                FeedSetting setting = GetFeedSetting((IFeed)e.NewValue);
                this.documentReader.ViewingMode = setting.ViewingMode;
                this.documentReader.Zoom = setting.Zoom;
            }
        }

        /// <summary>
        /// The container lookup uses the view's CurrentItem, not e.NewValue. The focus call is
        /// queued on the dispatcher, so it runs after the current selection change has been
        /// handled.
        /// </summary>
        void feedItems_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            base.CurrentFeedItem = e.NewValue;
            TreeListViewItem item = this.feedItems.ItemContainerGenerator.ContainerFromItem(this.feedItems.Items.CurrentItem) as TreeListViewItem;
            if (item != null && !item.IsFocused)
            {
                // Per fixare un bug
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (MethodInvoker)delegate
                {
                    item.Focus();
                });
            }

            // Scroll to top so it not scroll to the last selection
            this.documentReader.ScrollToTop();
            // Sempre navigo sul primo tab
            this.ieTab.SelectedIndex = 0;
        }

        #region Expand and Collapse

        /// <summary>
        /// Expanded bubbles up from nested items, so OriginalSource rather than the sender names
        /// the item that changed. Sources of other types are ignored.
        /// </summary>
        void feedsList_Expanded(object s, RoutedEventArgs e)
        {
            TreeViewItem item = e.OriginalSource as TreeViewItem;
            if (item == null) return;
            SetFeedExpanded(item, true);
        }

        void feedsList_Collapsed(object s, RoutedEventArgs e)
        {
            TreeViewItem item = e.OriginalSource as TreeViewItem;
            if (item == null) return;
            SetFeedExpanded(item, false);
        }

        /// <summary>
        /// Only items whose header is a FeedFolder store their state; plain feeds are skipped.
        /// </summary>
        private void SetFeedExpanded(TreeViewItem item, Boolean isExpanded)
        {
            FeedFolder folder = item.Header as FeedFolder;
            if (folder == null) return;
            FeedSetting feedSetting = base.GetFeedSetting(folder);
            feedSetting.IsExpanded = isExpanded;
        }

        #endregion Expand and Collapse

        #region Sorting

        /// <summary>
        /// Example: clicking Title sorts Ascending, clicking Title again sorts Descending, and then
        /// clicking Date sorts Ascending. The Padding header is the filler area after the last
        /// column, so it is ignored.
        /// </summary>
        private void feedsItems_SortColumn(object s, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection direction;
                if (headerClicked != _lastHeaderClicked)
                {
                    direction = ListSortDirection.Ascending;
                }
                else
                {
                    if (_lastDirection == ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                    }
                    else
                    {
                        direction = ListSortDirection.Ascending;
                    }
                }

                // Ottiene la ultima colonna cliccata
                GridViewSortColumn column = headerClicked.Column as GridViewSortColumn;
                // Returns before the click state is updated, so a column that is not a
                // GridViewSortColumn does not change which header counts as last clicked.
                if (column == null)
                    return;
                string sortPropertyName = column.SortPropertyName;
                // This is the default view of the list's source collection, so the sort also
                // applies to any other control that shows that collection through its default
                // view.
                ICollectionView dataView = CollectionViewSource.GetDefaultView(((ItemsControl)e.Source).ItemsSource);

                // DeferRefresh groups the remove and the insert into one refresh of the view.
                using (dataView.DeferRefresh())
                {
                    if (feedsListSort.HasValue)
                        dataView.SortDescriptions.Remove(feedsListSort.Value);
                    feedsListSort = new SortDescription(sortPropertyName, direction);
                    // Inserting at index 0 makes this column the primary sort key, ahead of any
                    // other descriptions already in the view.
                    dataView.SortDescriptions.Insert(0, feedsListSort.Value);
                }

                _lastHeaderClicked = headerClicked;
                _lastDirection = direction;
            }
        }
        #endregion Sorting

        #region Impostazioni
        protected override void CreateSettingsProperties()
        {
            base.CreateSettingsProperties();

            GridLengthConverter gridLengthConverter = new GridLengthConverter();
            // Both splitter sizes default to the string for 1* (one star).
            CreateSettingsProperty("mainGrid_ColumnWidth", gridLengthConverter.ConvertToString(new GridLength(1, GridUnitType.Star)));
            CreateSettingsProperty("feedGrid_RowHeight", gridLengthConverter.ConvertToString(new GridLength(1, GridUnitType.Star)));

            for (Int32 i = 0; i < feedItems.Columns.Count; i++)
            {
                // One key per column index, for example "feedItems_Column0". A default of 0.0
                // means "keep the XAML width", because LoadSettings applies only positive widths.
                CreateSettingsProperty("feedItems_Column" + i.ToString(), 0.0);
            }
        }

        protected override void LoadSettings()
        {
            base.LoadSettings();

            GridLengthConverter gridLengthConverter = new GridLengthConverter();
            // The stored string is parsed back into a GridLength, so the default "*" becomes 1
            // star.
            mainGrid.ColumnDefinitions[0].Width = (GridLength)gridLengthConverter.ConvertFromString(Settings["mainGrid_ColumnWidth"].ToString());
            feedGrid.RowDefinitions[0].Height = (GridLength)gridLengthConverter.ConvertFromString(Settings["feedGrid_RowHeight"].ToString());

            for (Int32 i = 0; i < feedItems.Columns.Count; i++)
            {
                Double width = (Double)Settings["feedItems_Column" + i.ToString()];
                if (width > 0) feedItems.Columns[i].Width = width;
            }
        }

        protected override void SaveSettings()
        {
            base.SaveSettings();
            
            GridLengthConverter gridLengthConverter = new GridLengthConverter();

            // Only the numeric Value is saved, and new GridLength(v) uses the Pixel unit. A Value
            // of exactly 1, as with the default 1*, leaves the stored setting as it was. For
            // example, a Value of 250 is stored as "250".
            if (mainGrid.ColumnDefinitions[0].Width.Value != 1)
                Settings["mainGrid_ColumnWidth"] = gridLengthConverter.ConvertToString(new GridLength(mainGrid.ColumnDefinitions[0].Width.Value));

            if (feedGrid.RowDefinitions[0].Height.Value != 1)
                Settings["feedGrid_RowHeight"] = gridLengthConverter.ConvertToString(new GridLength(feedGrid.RowDefinitions[0].Height.Value));

            for (Int32 i = 0; i < feedItems.Columns.Count; i++)
            {
                // ActualWidth is the rendered width, so every column is saved as a fixed, usually
                // positive, number that LoadSettings will apply.
                Settings["feedItems_Column" + i.ToString()] = this.feedItems.Columns[i].ActualWidth;
            }

        }
        #endregion Impostazioni

        #region Skin Fix

        protected override void Navigate(Uri url, string targetName)
        {
            this.ieTab.Navigate(url, targetName);
        }

        protected override void OnGotoNextUnreadItemCanExecute(object s, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // if next page, execute!
            base.OnGotoNextUnreadItemCanExecute(s, e);
            // The command is enabled when the base class allows it or when the reader still has
            // another page to show.
            e.CanExecute |= this.documentReader.CanGoToNextPage;
        }

        /// <summary>
        /// Makes the selected feed visible by walking down the tree. Each pass starts at
        /// CurrentFeed and climbs through its parents until one has a container in the current
        /// generator. If that container belongs to an ancestor, the loop expands it and moves into
        /// its generator. If it belongs to the feed itself, the loop focuses it and stops. For
        /// folder A holding folder B holding feed F, the first pass expands A, the second expands
        /// B, and the third focuses F.
        /// </summary>
        protected override void OnCurrendFeedChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            base.OnCurrendFeedChanged(s, e);
            ItemContainerGenerator generator = this.feedsList.ItemContainerGenerator;
            bool found = false;
            while (!found) // Cerco finchè non trovo interamente visualizzato il feed selezionato (ne è visualizzata una sua parte)
            {
                IFeed feed = base.CurrentFeed;
                while (feed != null)
                {
                    TreeViewItem item = (TreeViewItem)generator.ContainerFromItem(feed);
                    if (item == null)
                        // Prova con il genitore
                        feed = feed.Parent;
                    else
                    {
                        if (feed == base.CurrentFeed)
                        {
                            item.Focus();
                            found = true;
                        }
                        else
                        {
                            item.IsExpanded = true;
                            // Measuring the item makes it create its child containers now, so the
                            // next pass can find them.
                            if (item.ItemContainerGenerator.Status == GeneratorStatus.NotStarted)
                                item.Measure(Size.Empty);
                        }
                        generator = item.ItemContainerGenerator;
                        break;
                    }
                }
                // No feed on the chain has a container at this level, so the walk stops without
                // focusing anything.
                if (feed == null)
                    break;
            }
        }

        protected override void OnGotoNextUnreadItemExecuted(object s, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The reader pages down while it can. It moves on to the next unread item only from
            // the last page.
            if (documentReader.CanGoToNextPage)
            {
                documentReader.PageDown();
            }
            else
                base.OnGotoNextUnreadItemExecuted(s, e);
        }

        #endregion
    }
}
