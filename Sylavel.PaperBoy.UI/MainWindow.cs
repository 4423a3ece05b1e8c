/*
 * Main feed-reader window: it shows the feed folder tree from FeedsManager.Current, wires routed
 * commands for downloading, marking, deleting, copying and opening feeds and items, and stands in
 * a tray icon while minimized. Construction only registers the command bindings and the sorted
 * feedSource resource. OnSourceInitialized then defines and loads the user settings, attaches the
 * feed data and builds the tray icon, in that order, because the icon reads unread counts from the
 * root folder. The selected feed lives in the CurrentFeed dependency property, and the selected
 * item is the current position of that feed's default Items view, which commands read and move.
 * Window size, state and per-feed settings keyed by feed path go back into the settings object as
 * the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using Sylavel.PaperBoy.Feeds;
using System.Windows.Input;
using System.Windows.Data;
using System.Diagnostics;
using System.Windows.Controls;
using System.IO.Packaging;
using System.Net;
using System.IO;
using System.Configuration;
using System.Collections.Specialized;
using System.Windows.Media;

namespace Sylavel.PaperBoy.UI
{
	/// <summary>
	/// The virtual settings, navigation and command handlers are the points a derived window can
	/// override; Navigate in particular does nothing here.
	/// </summary>
	public class MainWindow : Window
	{
		/// <summary>
		/// Set from FeedsManager.Current in PrepareData; null until OnSourceInitialized reaches
		/// that call.
		/// </summary>
		private FeedsManager feedsManager;
		/// <summary>
		/// Tray icon created in PrepareTrayIcon, visible only while the window is minimized, then
		/// disposed and cleared in OnClosed.
		/// </summary>
		private System.Windows.Forms.NotifyIcon notifyIcon;
		/// <summary>
		/// Assigned only by the constructor that takes it, after the chained constructor has run;
		/// with the parameterless constructor it stays null. It is first read in
		/// OnSourceInitialized, so assigning it after construction is early enough.
		/// </summary>
		private readonly ApplicationSettingsBase _applicationSettings;
		/// <summary>
		/// Per-feed settings keyed by feed path; LoadSettings replaces this instance with the
		/// stored dictionary and SaveSettings writes it back.
		/// </summary>
		private Dictionary<string, FeedSetting> _feedSettings = new Dictionary<string, FeedSetting>();
		/// <summary>
		/// Sorted view source over the root folder's entries, created in InitData and given its
		/// Source in PrepareData.
		/// </summary>
		private CollectionViewSource feedSource;

		#region Properties

		/// <summary>
		/// Backed by CurrentFeedProperty, so bindings can set it and each change passes through
		/// OnCurrentFeedChanged.
		/// </summary>
		public IFeed CurrentFeed
		{
			get { return (IFeed)GetValue(CurrentFeedProperty); }
			set { SetValue(CurrentFeedProperty, value); }
		}

		/// <summary>
		/// Reads and moves the current position of the default view of CurrentFeed.Items, so any
		/// control bound to that view shares this selection. With no current feed the getter
		/// returns null and the setter does nothing.
		/// </summary>
		public object CurrentFeedItem
		{
			get
			{
				if (CurrentFeed != null)
				{
					ICollectionView view = CollectionViewSource.GetDefaultView(CurrentFeed.Items);
					return view.CurrentItem;
				}
				return null;
			}
			set
			{
				if (CurrentFeed != null)
				{
					ICollectionView view = CollectionViewSource.GetDefaultView(CurrentFeed.Items);
					view.MoveCurrentTo(value);
				}
			}
		}

		public Dictionary<string, FeedSetting> FeedSettings
		{
			get { return _feedSettings; }
		}

		protected ApplicationSettingsBase Settings
		{
			get { return _applicationSettings; }
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Registers commands and the feedSource resource and puts the assembly version in the
		/// title; settings and feed data wait for OnSourceInitialized.
		/// </summary>
		public MainWindow()
		{
			PrepareCommandBindings();
			InitData();
			this.Title = string.Format("Sylavel - PaperBoy {0}", typeof(MainWindow).Assembly.GetName().Version);
		}

		public MainWindow(ApplicationSettingsBase applicationSettings)
			: this()
		{
			_applicationSettings = applicationSettings;
		}

		/// <summary>
		/// Defines the four user settings with their defaults (900 by 700, Normal state, empty feed
		/// dictionary). Must run before Settings.Reload and LoadSettings, which look them up by
		/// name.
		/// </summary>
		protected virtual void CreateSettingsProperties()
		{
			CreateSettingsProperty("Win_Width", 900.0);
			CreateSettingsProperty("Win_Height", 700.0);
			CreateSettingsProperty("Win_State", WindowState.Normal);
			CreateSettingsProperty("FeedSettings", new Dictionary<string, FeedSetting>());
		}

		/// <summary>
		/// The casts expect stored values of the same types as the defaults declared in
		/// CreateSettingsProperties; a failure here lands in the catch of OnSourceInitialized.
		/// </summary>
		protected virtual void LoadSettings()
		{
			this.Width = (double)Settings["Win_Width"];
			this.Height = (double)Settings["Win_Height"];
			this.WindowState = (WindowState)Settings["Win_State"];
			_feedSettings = (Dictionary<string, FeedSetting>)Settings["FeedSettings"];
		}

		protected virtual void SaveSettings()
		{
			Settings["Win_Width"] = this.Width;
			Settings["Win_Height"] = this.Height;
			// A minimized state is never stored, so a window closed from the tray reopens in its
			// last normal or maximized state; width and height are stored in every case.
			if (this.WindowState != WindowState.Minimized)
				Settings["Win_State"] = this.WindowState;
			Settings["FeedSettings"] = this.FeedSettings;
		}

		protected internal virtual FeedSetting GetFeedSetting(IFeed feed)
		{
			return GetFeedSetting(feed.Path);
		}

		/// <summary>
		/// Returns the entry for path, creating and storing a default FeedSetting on first request,
		/// so later calls get the same object and SaveSettings persists it.
		/// </summary>
		protected virtual FeedSetting GetFeedSetting(string path) 
		{
			FeedSetting item;
			if (!this.FeedSettings.ContainsKey(path))
			{
				item = new FeedSetting();
				this.FeedSettings[path] = item;
			}
			else
				item = this.FeedSettings[path];
			return item;
		}

		/// <summary>
		/// Builds the tray icon from the paperboy.ico application resource, read through a pack URI
		/// request, with a context menu whose default item restores the window and whose Exit item
		/// closes it. It needs feedsManager, so it runs after PrepareData, and it subscribes to the
		/// root folder's PropertyChanged to keep the tooltip counts current.
		/// </summary>
		private void PrepareTrayIcon()
		{
			notifyIcon = new System.Windows.Forms.NotifyIcon();

			// Carica l'icona
			Uri iconUri = new Uri("pack://application:,,,/paperboy.ico", UriKind.RelativeOrAbsolute);
			IWebRequestCreate factory = new PackWebRequestFactory();
			WebRequest request = factory.Create(iconUri);
			using (Stream data = request.GetResponse().GetResponseStream())
			{
				notifyIcon.Icon = new System.Drawing.Icon(data);
			}
			// Stays hidden until OnStateChanged sees the window minimized.
			notifyIcon.Visible = false;

			System.Windows.Forms.ContextMenu menu = new System.Windows.Forms.ContextMenu();

			System.Windows.Forms.MenuItem itemShow = menu.MenuItems.Add("&Show feeds", new EventHandler(ShowWindow));
			itemShow.DefaultItem = true;

			menu.MenuItems.Add("-");
			menu.MenuItems.Add("&Exit", new EventHandler(delegate { this.Close(); }));
			notifyIcon.ContextMenu = menu;

			this.SetNotifyIconText();
			notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(ShowWindow);
			feedsManager.RootFolder.PropertyChanged += new PropertyChangedEventHandler(MainWindow_PropertyChanged);
		}

		/// <summary>
		/// Restoring to Normal makes OnStateChanged hide the tray icon and bring back the taskbar
		/// entry.
		/// </summary>
		private void ShowWindow(object s, EventArgs e)
		{
			this.WindowState = WindowState.Normal;
		}

		/// <summary>
		/// The root folder of the shared feed tree becomes the DataContext, and its entries become
		/// the source of the sorted feedSource view.
		/// </summary>
		private void PrepareData()
		{
			feedsManager = FeedsManager.Current;
			this.DataContext = feedsManager.RootFolder;
			feedSource.Source = feedsManager.RootFolder.FoldersAndFeeds;
		}

		private void InitData()
		{
			// BeginInit and EndInit group the sort descriptions and view type so the view is set
			// up with all of them at once; entries sort by Type descending, then by Name ascending
			// within each type.
			feedSource = new CollectionViewSource();
			((ISupportInitialize)feedSource).BeginInit();
			feedSource.SortDescriptions.Add(new SortDescription("Type", ListSortDirection.Descending));
			feedSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
			feedSource.CollectionViewType = typeof(FeedListCollectionView);
			((ISupportInitialize)feedSource).EndInit();
			this.Resources.Add("feedSource", feedSource);
			this.Resources.Add("feedToSettingsConverter", new Sylavel.PaperBoy.UI.Converters.FeedToSettingsConverter(this));
		}

		/// <summary>
		/// Pairs each routed command with its handlers. Bindings with no CanExecute handler
		/// (SyncronizeAll, Close, About) are reported by WPF as always available, and the
		/// item-level commands share OnItemCommandCanExecute.
		/// </summary>
		private void PrepareCommandBindings()
		{
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.Download, OnDownloadExecuted, OnDownloadCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.MarkAsRead, OnMarkAsReadExecuted, OnMarkAsReadCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.MarkAsUnread, OnMarkAsUnreadExecuted, OnMarkAsUnreadCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.MarkAllAsRead, OnMarkAllAsReadExecuted, OnMarkAllAsReadCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.Delete, OnDeleteExecuted, OnDeleteCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.DeleteItem, OnDeleteItemExecuted, OnItemCommandCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.SyncronizeAll, OnSyncronizeAllExecuted));
			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, OnCloseExecuted));
			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Properties, OnPropertiesExecuted, OnPropertiesCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.CopyItemLocation, OnCopyItemLocationExecuted, OnItemCommandCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.CopyLinkLocation, OnCopyLinkLocationExecuted, OnItemCommandCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.CopyCommentsLocation, OnCopyCommentsLocationExecuted, OnItemCommandCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.ViewComments, OnViewCommentsExecuted, OnViewCommentsCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.OpenItemInFeedTab, OnOpenItemInFeedExecuted, OnItemCommandCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.OpenItemInNewTab, OnOpenItemInNewTabExecuted, OnItemCommandCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.OpenItemInNewWindow, OnOpenItemInNewWindowExecuted, OnItemCommandCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.GotoNextUnreadItem, OnGotoNextUnreadItemExecuted, OnGotoNextUnreadItemCanExecute));
			this.CommandBindings.Add(new CommandBinding(FeedsCommands.About, OnAboutExecuted));
		}

		/// <summary>
		/// Does nothing here; the open-in-feed, open-in-new-tab and view-comments commands call it
		/// with the target names Feed or _blank, so a derived window has to override it for them to
		/// show anything.
		/// </summary>
		protected virtual void Navigate(Uri url, string targetName) 
		{
		}

		/// <summary>
		/// Called at tray setup and on every PropertyChanged of the root folder, whatever property
		/// changed.
		/// </summary>
		private void SetNotifyIconText()
		{
			notifyIcon.Text = string.Format("Sylavel - PaperBoy: {0} of {1} unreaded items", feedsManager.RootFolder.UnreadItemCount, feedsManager.RootFolder.TotalItemCount);
		}

		/// <summary>
		/// Declares a user-scoped setting stored by the provider named LocalFileSettingsProvider
		/// and typed from the default's runtime type, so the default must not be null. Strings
		/// serialize as String, primitives and enums as XML, anything else as Binary: 900.0 and
		/// WindowState.Normal go to XML, the feed dictionary to Binary.
		/// </summary>
		protected virtual System.Configuration.SettingsProperty CreateSettingsProperty(string name, object defaultValue)
		{
			System.Configuration.SettingsProperty property = new System.Configuration.SettingsProperty(name);
			property.PropertyType = defaultValue.GetType();
			property.Provider = Settings.Providers["LocalFileSettingsProvider"];
			if (defaultValue is string)
				property.SerializeAs = System.Configuration.SettingsSerializeAs.String;
			else if (defaultValue.GetType().IsPrimitive ||
				defaultValue.GetType().IsEnum)
				property.SerializeAs = System.Configuration.SettingsSerializeAs.Xml;
			else
				property.SerializeAs = System.Configuration.SettingsSerializeAs.Binary;
			property.DefaultValue = defaultValue;
			property.Attributes.Add(typeof(UserScopedSettingAttribute), new UserScopedSettingAttribute());
			Settings.Properties.Add(property);
			return property;
		}

		/// <summary>
		/// Depth-first over the folder's entries: feeds have every item marked read, subfolders
		/// recurse, and any other entry is skipped.
		/// </summary>
		private void MarkFolderAsRead(IFeedFolder folder)
		{
			foreach (FeedBase node in folder.FoldersAndFeeds)
			{
				if (node is Feed)
					((Feed)node).MarkAllItemsRead();
				else if (node is FeedFolder)
					MarkFolderAsRead((FeedFolder)node);
			}
		}

		#endregion Methods

		#region Event Handlers

		/// <summary>
		/// Disposing the icon takes it out of the notification area as the window closes.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			if (notifyIcon != null)
				notifyIcon.Dispose();
			notifyIcon = null;
		}

		/// <summary>
		/// Settings are defined, reloaded from their provider and copied onto the window in that
		/// order, since LoadSettings reads the properties that CreateSettingsProperties adds.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);

			try
			{
				CreateSettingsProperties();
				this.Settings.Reload();
				this.LoadSettings();
			}
			catch (Exception ex)
			{
				// After any settings error the method still goes on to PrepareData and
				// PrepareTrayIcon, keeping whatever values were applied before the failure.
				MessageBox.Show(this, string.Format("You may loose the settings: {0}", ex.Message), "Error while load settings", MessageBoxButton.OK, MessageBoxImage.Hand);
			}

			PrepareData();
			PrepareTrayIcon();
		}

		/// <summary>
		/// Settings are written on every closing, after the base handlers have run.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			this.SaveSettings();
		}

		/// <summary>
		/// Swaps the taskbar entry for the tray icon while minimized, and swaps back for any other
		/// state.
		/// </summary>
		protected override void OnStateChanged(EventArgs e)
		{
			base.OnStateChanged(e);
			if (this.WindowState == WindowState.Minimized)
			{
				notifyIcon.Visible = true;
				this.ShowInTaskbar = false;
			}
			else
			{
				notifyIcon.Visible = false;
				this.ShowInTaskbar = true;
			}
		}

		#endregion

		#region Feed Property handling

		/// <summary>
		/// The callback forwards only Feed values, so selecting a folder or clearing the selection
		/// leaves item views untouched.
		/// </summary>
		private static readonly DependencyProperty CurrentFeedProperty = DependencyProperty.Register("CurrentFeed", typeof(IFeed), typeof(MainWindow),
			new FrameworkPropertyMetadata(new PropertyChangedCallback(OnCurrentFeedChanged)));

		private static void OnCurrentFeedChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue != null &&
				e.NewValue is Feed)
				((MainWindow)s).OnCurrendFeedChanged(s, e);
		}

		private void MainWindow_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			SetNotifyIconText();
		}

		/// <summary>
		/// For a newly selected feed whose Items view has no sort yet, sorts it by LocalId
		/// descending and listens for its next Reset; a view that already has a sort is not set up
		/// again.
		/// </summary>
		protected virtual void OnCurrendFeedChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue != null && e.NewValue is Feed)
			{
				ICollectionView view = CollectionViewSource.GetDefaultView(((Feed)e.NewValue).Items);
				if (view.SortDescriptions.Count == 0)
				{
					view.SortDescriptions.Add(new SortDescription("LocalId", ListSortDirection.Descending));
					view.CollectionChanged += new NotifyCollectionChangedEventHandler(dataView_CollectionChanged);
				}
			}
		}

		/// <summary>
		/// Runs once: on the first Reset it unsubscribes itself and, if the view has no current
		/// item, selects an unread item through MoveToNextUnreadItem or falls back to the first
		/// item. Other change actions are ignored and leave it subscribed.
		/// </summary>
		void dataView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				ListCollectionView view = (ListCollectionView)sender;
				((INotifyCollectionChanged)view).CollectionChanged -= new NotifyCollectionChangedEventHandler(dataView_CollectionChanged);
				if (view.CurrentItem == null)
				{
					if (!MoveToNextUnreadItem(view))
						view.MoveCurrentToFirst();
				}
			}
		}

		/// <summary>
		/// Scans from the last position toward the first and selects the first unread item met,
		/// marking it read. Under the LocalId-descending sort, items with LocalIds 9, 7 and 4,
		/// where 9 and 4 are unread, yield 4. Returns false, with the position unchanged, when
		/// nothing is unread.
		/// </summary>
		private bool MoveToNextUnreadItem(CollectionView view)
		{
			for (int i = view.Count - 1; i >= 0; i--)
			{
				FeedItem item = (FeedItem)view.GetItemAt(i);
				if (item.IsNotRead)
				{
					item.IsRead = true;
					view.MoveCurrentTo(item);
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Commands Implementation

		/// <summary>
		/// Starts an asynchronous download for a single feed; a selected folder is ignored.
		/// </summary>
		protected virtual void OnDownloadExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			Feed feed = CurrentFeed as Feed;
			if (feed != null)
				feed.AsyncDownload();
		}

		protected virtual void OnCloseExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			this.Close();
		}

		protected virtual void OnAboutExecuted(object s, ExecutedRoutedEventArgs e)
		{
			AboutForm form = new AboutForm();
			form.Owner = this;
			form.ShowDialog();
		}

		protected virtual void OnSyncronizeAllExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			feedsManager.SyncronizeAll();
		}

		protected virtual void OnDownloadCanExecute(object s, CanExecuteRoutedEventArgs e) 
		{
			e.CanExecute = CurrentFeed != null && CurrentFeed is Feed;
		}

		/// <summary>
		/// Acts on any current selection that implements IDelete, feed or folder alike.
		/// </summary>
		protected virtual void OnDeleteExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			if (CurrentFeed is IDelete)
				((IDelete)CurrentFeed).Delete();
		}

		protected virtual void OnDeleteCanExecute(object s, CanExecuteRoutedEventArgs e) 
		{
			e.CanExecute = CurrentFeed is IDelete;
		}

		/// <summary>
		/// Finds the next feed with unread items, starting from the current one. If the current
		/// feed has unread items itself, it only selects one of them in its Items view. Otherwise
		/// it walks the tree: forward through the parent's entries, into any subfolder with unread
		/// items, back once to the start when the search began mid-list, and up to the parent at
		/// each end, stopping above the root. The first Feed found with unread items becomes
		/// CurrentFeed.
		/// </summary>
		protected virtual void OnGotoNextUnreadItemExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			if (CurrentFeed != null)
			{
				IFeed feed = CurrentFeed;
				bool hasFeed;
				ListCollectionView folderView = null;
				// Runs at most twice: one pass searches the tree when the current feed has nothing
				// unread, and the next selects the feed found.
				do
				{
					hasFeed = feed.HasUnreadItems;
					if (!hasFeed)
					{
						int index;
						// Position of the starting feed in its parent's view; used once to decide
						// whether entries before it still need a look.
						int? startIndex = null;
						IFeedFolder folder = feed.Parent;
						do
						{
							// A folder never expanded, or collapsed, has no entries: they are loaded as FeedFolder.Items does.
							if (folder.FoldersAndFeeds.Count == 0)
								folder.FoldersAndFeeds.Refresh();
							folderView = (ListCollectionView)CollectionViewSource.GetDefaultView(folder.FoldersAndFeeds);
							// A null feed means the search has just entered or climbed to this
							// folder, so index -1 starts the scan at its first entry.
							if (feed != null)
								index = folderView.IndexOf(feed);
							else
								index = -1;
							// Chek next number
							if (startIndex == null)
								startIndex = index;
							// Incrementa l'indice corrente
							index++;
							// Example: in a parent holding X, which has unread items, and then the
							// current feed A, startIndex is 1 and index becomes 2, past the end;
							// since 2 is above 1 the folder is scanned again from index 0 and X is
							// found. A folder without unread items is passed over like a read
							// feed.
							if (folderView.Count > index)
							{
								// Processa il prossimo feed/folder
								feed = (IFeed)folderView.GetItemAt(index);
								// Se è una cartella ed ha feeds non letti considera come nuova
								// cartella di ricerca
								if (feed is FeedFolder &&
									((FeedFolder)feed).HasUnreadItems)
								{
									// Descend: the subfolder becomes the search folder and is
									// scanned from its first entry.
									folder = (FeedFolder)feed;
									feed = null;
								}
							}
							else
							{
								// Controlla se esiste qualche indice alto non ancora processato
								if (startIndex > 0 &&
									index > startIndex)
								{
									// Ci sono altre cartelle più in alto per folder
									// ma non sono state ancora processate
									// Resetta gli indici per rifare la ricerca
									feed = null;
									// Once only: at the next end the search goes up.
									startIndex = 0;
								}
								else
								{
									// Ho finito il giro di tutti i fogli
									// Considera il padre
									folder = folder.Parent;
									// Climbing scans the parent from its first entry, not from the
									// folder just left; above the root the command ends with the
									// selection unchanged.
									feed = null;
									// Se non ho nessun padre
									if (folder == null)
										// Ho finito la mia ricerca
										return;
								}
							}
							// Se non avevo un feed e sono finito nella cartella di root
							// e trovo un feed con elementi non letti esco
						} while (!(feed is Feed && feed.HasUnreadItems));
					}
					else
					{
						// Ho trovato un feed
						if (folderView != null)
						{
							// Found in a folder view: select it there and make it CurrentFeed,
							// which runs OnCurrentFeedChanged for its items view.
							folderView.MoveCurrentTo(feed);
							CurrentFeed = feed;
						}
						else
						{
							// The starting feed had unread items: select one within it, which
							// marks it read.
							MoveToNextUnreadItem((ListCollectionView)CollectionViewSource.GetDefaultView(feed.Items));
						}
					}
				} while (!hasFeed);
			}
		}

		/// <summary>
		/// Enabled whenever any unread item exists under the root folder, whichever feed is
		/// current.
		/// </summary>
		protected virtual void OnGotoNextUnreadItemCanExecute(object s, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = feedsManager.RootFolder.HasUnreadItems;
		}

		/// <summary>
		/// Edits a FeedSettings wrapper of the feed and commits it only when the dialog returns
		/// true; cancelling or closing the dialog discards the edits.
		/// </summary>
		protected virtual void OnPropertiesExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			if (CurrentFeed is Feed)
			{
				FeedSettings settings = new FeedSettings(feedsManager, (Feed)this.CurrentFeed);
				FeedSettingsForm form = new FeedSettingsForm(settings);
				form.Owner = this;
				if (form.ShowDialog().Value)
					settings.Commit();
			}
		}

		protected virtual void OnPropertiesCanExecute(object s, CanExecuteRoutedEventArgs e) 
		{
			e.CanExecute = CurrentFeed is Feed;
		}

		/// <summary>
		/// Deletes the current item only when it implements IDelete.
		/// </summary>
		protected virtual void OnDeleteItemExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			if (this.CurrentFeedItem is IDelete)
				((IDelete)this.CurrentFeedItem).Delete();
		}

		protected virtual void OnOpenItemInFeedExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			if (CurrentFeedItem is FeedItem)
			{
				Navigate(((FeedItem)CurrentFeedItem).Link, "Feed");
			}
		}

		protected virtual void OnOpenItemInNewTabExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			if (CurrentFeedItem is FeedItem)
			{
				Navigate(((FeedItem)CurrentFeedItem).Link, "_blank");
			}
		}

		/// <summary>
		/// Only absolute http and https links go to Process.Start, which opens them with the
		/// system's default handler; any other link is ignored.
		/// </summary>
		protected virtual void OnOpenItemInNewWindowExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			if (CurrentFeedItem is FeedItem)
			{
				Uri link = ((FeedItem)CurrentFeedItem).Link;
				if (link != null && link.IsAbsoluteUri &&
					(link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
					Process.Start(link.ToString());
			}
		}

		protected virtual void OnViewCommentsCanExecute(object s, CanExecuteRoutedEventArgs e) 
		{
			e.CanExecute = CurrentFeedItem is FeedItem &&
				((FeedItem)CurrentFeedItem).Comments != null;
		}

		protected virtual void OnViewCommentsExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			if (CurrentFeedItem is FeedItem)
			{
				Navigate(((FeedItem)CurrentFeedItem).Comments, "_blank");
			}
		}

		/// <summary>
		/// Copies the item's DownloadUrl, while the link-location command copies its Link.
		/// </summary>
		protected virtual void OnCopyItemLocationExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			FeedItem item = CurrentFeedItem as FeedItem;
			if (item != null)
			{
				System.Windows.Clipboard.SetText(item.DownloadUrl.ToString(), TextDataFormat.UnicodeText);
			}
		}

		protected virtual void OnCopyLinkLocationExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			FeedItem item = CurrentFeedItem as FeedItem;
			if (item != null)
			{
				System.Windows.Clipboard.SetText(item.Link.ToString(), TextDataFormat.UnicodeText);
			}
		}

		/// <summary>
		/// Skips items that have no comments address.
		/// </summary>
		protected virtual void OnCopyCommentsLocationExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			FeedItem item = CurrentFeedItem as FeedItem;
			if (item != null && item.Comments != null)
			{
				System.Windows.Clipboard.SetText(item.Comments.ToString(), TextDataFormat.UnicodeText);
			}
		}

		/// <summary>
		/// Checks only that some item is current; each handler using it tests the item's type
		/// itself.
		/// </summary>
		protected virtual void OnItemCommandCanExecute(object s, CanExecuteRoutedEventArgs e) 
		{
			e.CanExecute = CurrentFeedItem != null;
		}

		protected virtual void OnMarkAsReadExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			if (CurrentFeedItem is FeedItem)
			{
				((FeedItem)CurrentFeedItem).IsRead = true;
			}
		}

		/// <summary>
		/// Besides clearing IsRead, sets the item's SkipMarkAsRead flag.
		/// </summary>
		protected virtual void OnMarkAsUnreadExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			if (CurrentFeedItem is FeedItem)
			{
				((FeedItem)CurrentFeedItem).IsRead = false;
				((FeedItem)CurrentFeedItem).SkipMarkAsRead = true;
			}
		}

		/// <summary>
		/// A single feed marks its own items; a folder marks every feed in its subtree through
		/// MarkFolderAsRead.
		/// </summary>
		protected virtual void OnMarkAllAsReadExecuted(object s, ExecutedRoutedEventArgs e) 
		{
			IFeed feed = CurrentFeed;
			if (feed == null)
				return;
			if (feed is Feed)
			{
				((Feed)feed).MarkAllItemsRead();
			}
			else if (feed is FeedFolder)
				MarkFolderAsRead((FeedFolder)feed);
		}

		/// <summary>
		/// Offered only for a FeedItem that is still unread.
		/// </summary>
		protected virtual void OnMarkAsReadCanExecute(object s, CanExecuteRoutedEventArgs e) 
		{
			e.CanExecute = CurrentFeedItem is FeedItem && ((FeedItem)CurrentFeedItem).IsNotRead;
		}

		/// <summary>
		/// Enabled for a current feed or folder that has unread items.
		/// </summary>
		protected virtual void OnMarkAllAsReadCanExecute(object s, CanExecuteRoutedEventArgs e) 
		{
			e.CanExecute = CurrentFeed != null && CurrentFeed.HasUnreadItems;
		}

		/// <summary>
		/// Offered only for a FeedItem already read.
		/// </summary>
		protected virtual void OnMarkAsUnreadCanExecute(object s, CanExecuteRoutedEventArgs e) 
		{
			e.CanExecute = CurrentFeedItem is FeedItem && ((FeedItem)CurrentFeedItem).IsRead;
		}

		#endregion
	}
}
