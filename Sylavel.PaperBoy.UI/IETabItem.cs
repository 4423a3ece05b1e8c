/*
 * Hosts one browsing tab: a FramePlus set as Content that keeps its own journal, whose
 * DocumentTitle becomes the tab header. Close, close-others and refresh are static routed commands
 * bound once for the class and reached through the context menu, Ctrl+W and F5. IETabControl
 * creates these items, finds them again by Target and calls Navigate, which stops any load,
 * navigates and selects the tab. Failed navigations stay inside the tab: a NavigationErrorPage is
 * shown in the same frame.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

#endregion

namespace Sylavel.PaperBoy.UI
{
    /// <summary>
    /// Controllo per la navigazione di file html
    /// </summary>
    public class IETabItem : TabItem
    {
        /// <summary>
        /// The target name given at construction. IETabControl.Navigate compares it ordinally with
        /// a link's target to decide whether to reuse this tab.
        /// </summary>
        private string _target;
        /// <summary>
        /// Created in the constructor and set as Content; the field is never reassigned afterwards.
        /// </summary>
        private FramePlus _frame;

        #region Routed commands

        public static RoutedUICommand CloseTabCommand;
        public static RoutedUICommand CloseOtherTabsCommand;
        public static RoutedUICommand RefreshTabCommand;

        /// <summary>
        /// Class-level bindings make every IETabItem answer these commands without per-instance
        /// setup. All three CanExecute handlers always report true.
        /// </summary>
        static IETabItem()
        {
            CloseTabCommand = new RoutedUICommand("Close tab", "CloseTab", typeof(IETabItem));
            CloseOtherTabsCommand = new RoutedUICommand("Close other tabs", "CloseOtherTab", typeof(IETabItem));
            RefreshTabCommand = new RoutedUICommand("Refresh tab", "RefreshTab", typeof(IETabItem));
            // Registro command
            CommandManager.RegisterClassCommandBinding(typeof (IETabItem),
                new CommandBinding(CloseTabCommand, OnCloseTabExecuted, OnCloseTabCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(IETabItem),
                new CommandBinding(CloseOtherTabsCommand, OnCloseOtherTabsExecuted, OnCloseOtherTabsCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(IETabItem),
                new CommandBinding(RefreshTabCommand, OnRefreshTabExecuted, OnRefreshTabCanExecute));
        }

        #endregion

        public IETabItem(string target)
        {
            _target = target;
            // Creo il frame
            _frame = new FramePlus();
            // BeginInit and EndInit bracket the property setup so the frame applies these settings
            // together.
            _frame.BeginInit();
            _frame.Padding = new Thickness(0);
            // With OwnsJournal, the frame keeps its own back and forward history, separate from
            // any enclosing navigation host.
            _frame.JournalOwnership = JournalOwnership.OwnsJournal;
            _frame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
            // Routes navigation errors to Frame_NavigationFailed, which replaces the failed page
            // with an error page.
            _frame.NavigationFailed += new NavigationFailedEventHandler(Frame_NavigationFailed);
            _frame.EndInit();
            Content = _frame;
            // The tab shows the title of its page
            SetBinding(HeaderProperty, new Binding("DocumentTitle") { Source = _frame });
            // Each menu item sets CommandTarget to this tab, so the command is raised on the tab.
            // The static handlers rely on this when they cast sender to IETabItem.
            ContextMenu = new ContextMenu();
            foreach (RoutedUICommand command in new RoutedUICommand[] { CloseTabCommand, CloseOtherTabsCommand, RefreshTabCommand })
                ContextMenu.Items.Add(new MenuItem { Command = command, CommandTarget = this });
            
            // Registro comandi
            InputBindings.Add(new KeyBinding(CloseTabCommand, Key.W, ModifierKeys.Control));
            // Ctrl+W closes and F5 refreshes; these key bindings act on keyboard input that
            // reaches this tab.
            InputBindings.Add(new KeyBinding(RefreshTabCommand, Key.F5, ModifierKeys.None));

            // A new tab is selected as soon as it is built, so a tab created for a link comes to
            // the front.
            IsSelected = true;
        }

        #region Handlers

        /// <summary>
        /// Marking the event handled stops the navigation exception from going further. The frame
        /// then shows the failing Uri and exception on a NavigationErrorPage instead of the missing
        /// page.
        /// </summary>
        private void Frame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            // Segnalo handled
            e.Handled = true;
            NavigationErrorPage errorPage = new NavigationErrorPage(e.Uri, e.Exception);
            Frame.Navigate(errorPage);
        }

        #endregion

        #region Handlers for commands

        private static void OnCloseTabExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Sender is the tab the command was raised on, through the class binding and
            // CommandTarget.
            IETabItem tabItem = (IETabItem) sender;
            // Rimuovo tab
            ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(tabItem);
            // Removing the container from its owning ItemsControl closes the tab.
            parent.Items.Remove(tabItem);
        }

        private static void OnCloseTabCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private static void OnRefreshTabExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The refresh targets only this tab's frame; other tabs are left as they are.
            IETabItem tabItem = (IETabItem)sender;
            // Aggiorno tab
            tabItem.Frame.Refresh();
        }

        private static void OnRefreshTabCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private static void OnCloseOtherTabsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Items that are not IETabItem stay in place, as does this tab.
            IETabItem tabItem = (IETabItem)sender;
            //Recupero controllo parent
            ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(tabItem);
            //Chiudo tutti gli item dello stesso controllo tranne questo
            for (int i = 0; i < parent.Items.Count; i++)
            {
                if (parent.Items[i] is IETabItem && parent.Items[i] != tabItem)
                {
                    parent.Items.RemoveAt(i);
                    // RemoveAt shifts later items left, so the index steps back to recheck the
                    // same slot. With [A, this, C]: at i=0 A is removed and the list becomes
                    // [this, C]; i returns to 0, this is skipped, and at i=1 C is removed, leaving
                    // [this].
                    i--;
                }
            }
        }

        private static void OnCloseOtherTabsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region Public Methods and Properties

        /// <summary>
        /// Gets il controllo internal utilizzato per la visualizzazione dei dati Html
        /// </summary>
        public FramePlus Frame
        {
            // The frame built in the constructor; the error page and the refresh command navigate
            // through it.
            get { return _frame; }
        }

        public string Target
        {
            // Fixed at construction; there is no setter.
            get { return _target; }
        }

        /// <summary>
        /// Naviga all'Uri specificato
        /// </summary>
        /// <param name="uri"></param>
        public void Navigate(Uri uri)
        {
            // Stops any pending load so the new navigation is not mixed with a page still loading.
            _frame.StopLoading();
            try
            {
                // A NotSupportedException thrown here is discarded.
                _frame.Navigate(uri);
            }
            catch (NotSupportedException)
            {
                // Ignoro currentEntry che non c'è
            }
            // The tab is brought to the front even when Navigate threw.
            IsSelected = true;
        }

        #endregion
    }
}
