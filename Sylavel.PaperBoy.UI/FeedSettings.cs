/*
 * Editable copy of one feed's settings for a settings view. The constructor copies the feed's
 * values into fields, and the bindable properties change only those fields. Nothing reaches the
 * feed until Commit writes the fields back, so dropping the object discards the edit. Two
 * radio-button pairs, IsDefaultSync/IsCustomSync and IsKeepAllItems/IsKeepCustomItems, are views
 * of one value each and raise change notifications for both sides. The manager supplies the global
 * defaults shown next to the feed's own values.
 */
using System;
using Sylavel.PaperBoy.Feeds;
using System.ComponentModel;

namespace Sylavel.PaperBoy.UI
{
    /// <summary>
    /// Impostazioni del feed corrente
    /// </summary>
    public class FeedSettings : INotifyPropertyChanged
    {
        #region Fields

        private string _name;
        private string _address;
        private FeedInterval _syncSettings;
        private int _interval;
        private bool _downloadEnclosuresAutomatically;
        private int _maxItemCount;
        /// <summary>
        /// Set to MaxItemCount == 0 when the object is built; Commit turns it back into a zero
        /// limit.
        /// </summary>
        private bool _isKeepAllItems;

        #endregion

        #region Intervalli delle sincronizzazioni

        /// <summary>
        /// One array shared by every instance and returned as is by Intervals. Values are minutes,
        /// and -1 is the entry shown when a feed syncs manually.
        /// </summary>
        private static Interval[] intervals = new Interval[] { 
            new Interval(15, "15 minutes"), 
            new Interval(30, "30 minutes"), 
            new Interval(60, "1 hour"), 
            new Interval(240, "4 hours"), 
            new Interval(1440, "1 day"), 
            new Interval(10080, "1 week"),
            new Interval(-1, "never")
        };

        #endregion

        #region Constructors
        
        /// <summary>
        /// Initialize a new <see cref="T:FeedSettings"/>
        /// </summary>
        public FeedSettings(FeedsManager manager, Feed feed)
        {
            // Both arguments are required: DefaultInterval and ItemCountLimit read from manager on
            // each access, and Commit writes to feed.
            if (manager == null)
                throw new ArgumentNullException("manager");
            if (feed == null)
                throw new ArgumentNullException("feed");
            this.feed = feed;
            this.manager = manager;

            _name = feed.Name;
            _address = feed.Url.ToString();
            _syncSettings = feed.SyncSetting;
            // A feed that is never updated shows the "never" entry (-1).
            _interval = feed.SyncSetting == FeedInterval.Manually ? -1 : feed.Interval;
            _downloadEnclosuresAutomatically = feed.DownloadEnclosuresAutomatically;
            _maxItemCount = feed.MaxItemCount;
            // Reads MaxItemCount, so it must follow the assignment of _maxItemCount above. A
            // stored limit of 0 selects keep-all.
            _isKeepAllItems = this.MaxItemCount == 0;
        }

        #endregion

        #region Commit

        /// <summary>
        /// Per il push delle impostazioni sull'oggetto
        /// </summary>
        public void Commit()
        {
            // Example: a custom sync with "4 hours" picked stores Interval and 240. Picking
            // "never" stores Manually with an interval of 15, and the constructor turns Manually
            // back into -1 on the next load. A default sync with Interval -1 also stores 15.
            feed.Name = this.Name;
            // Under the custom schedule the interval picked decides: the "never" entry (-1) is
            // Manually, any other entry Interval. Stored intervals must be positive: 0 or a
            // negative value falls back to 15 minutes.
            feed.SyncSetting = this.IsDefaultSync ? FeedInterval.Default : this.Interval < 0 ? FeedInterval.Manually : FeedInterval.Interval;
            feed.Interval = this.Interval > 0 ? this.Interval : 15;
            feed.DownloadEnclosuresAutomatically = this.DownloadEnclosuresAutomatically;
            // Keep-all is stored as a limit of 0, whatever MaxItemCount holds.
            feed.MaxItemCount = this.IsKeepAllItems ? 0 : this.MaxItemCount;
        }

        #endregion

        #region Intervals

        /// <summary>
        /// Restituisce gli intervalli delle sincronizzazioni
        /// </summary>
        public Interval[] Intervals
        {
            // Returns the shared static array itself, so every instance sees the same entries.
            get { return intervals; }
        }

        #endregion

        #region Proprietà

        #region Name

        /// <summary>
        /// Nome del feed
        /// </summary>
        public string Name
        {
            get { return _name; }
            // The Name, DownloadEnclosuresAutomatically and MaxItemCount setters raise no
            // PropertyChanged, so setting them from code does not refresh bound views.
            set { _name = value; }
        }
    
        #endregion

        #region Address

        /// <summary>
        /// Indirizzo del feed
        /// </summary>
        public string Address
        {
            // Read-only here, and Commit does not write it back.
            get { return _address; }
        }

        #endregion

        #region SyncSettings

        /// <summary>
        /// Impostazioni di sincronizzazione globali o personalizzate
        /// </summary>
        public FeedInterval SyncSettings
        {
            get { return _syncSettings; }
            set 
            {
                // Notifies only on a real change. The IsCustomSync and IsDefaultSync setters go
                // through here and then raise their own events.
                if (_syncSettings != value)
                {
                    _syncSettings = value;
                    this.OnPropertyChanged("SyncSettings");
                }
            }
        }

        #endregion

        #region Interval

        /// <summary>
        /// Intervallo tra una sincronizzazione e l'altra
        /// </summary>
        public int Interval
        {
            get { return _interval; }
            set 
            {
                if (_interval != value)
                {
                    _interval = value;
                    this.OnPropertyChanged("Interval");
                }
            }
        }

        #endregion

        #region DefaultInterval

        /// <summary>
        /// Restituisce l'intervallo di sincronizzazione globale
        /// </summary>
        public string DefaultInterval
        {
            get 
            { 
                // Formats the manager's default, taken as minutes, in the largest unit that fits.
                // For example, 90 gives "1.5 hours", 1440 gives "1 days" and 30 gives "30
                // minutes". The totals are doubles, so fractions show up and follow the current
                // culture's number format.
                TimeSpan t = TimeSpan.FromMinutes(manager.DefaultInterval);
                if (t.Ticks >= TimeSpan.TicksPerDay)
                    return t.TotalDays + " days";
                if (t.Ticks >= TimeSpan.TicksPerHour)
                    return t.TotalHours + " hours";
                return t.TotalMinutes + " minutes";
            }
        }

        #endregion

        #region DownloadEnclosuresAutomatically

        /// <summary>
        /// Identifica se l'applicazione deve scaricare automaticamente gli allegati
        /// </summary>
        public bool DownloadEnclosuresAutomatically
        {
            get { return _downloadEnclosuresAutomatically; }
            set { _downloadEnclosuresAutomatically = value; }
        }

        #endregion

        #region MaxItemCount

        /// <summary>
        /// Identifica il numero massimo di elementi per questo feed.
        /// Se il valore è zero, vuol dire che il valore eventuale nelle
        /// impostazioni del manager va preso in considerazione
        /// </summary>
        public int MaxItemCount
        {
            get { return _maxItemCount; }
            set { _maxItemCount = value; }
        }

        #endregion

        #region ItemCountLimit

        /// <summary>
        /// Read from the manager on every access rather than captured at construction.
        /// </summary>
        public int ItemCountLimit { get { return manager.ItemCountLimit; } }

        #endregion

        #region IsCustomSync

        public bool IsCustomSync
        {
            // Manually also counts as custom, so a feed loaded with Manually shows the custom
            // option with "never" selected.
            get { return this.SyncSettings != FeedInterval.Default; }
            // Any value assigned, even false, selects Interval; the radio-button pair relies on only
            // the checked button writing true.
            set 
            {
                this.SyncSettings = FeedInterval.Interval;
                this.OnPropertyChanged("IsCustomSync");
                this.OnPropertyChanged("IsDefaultSync");
            }
        }

        #endregion

        #region IsDefaultSync

        public bool IsDefaultSync
        {
            get { return this.SyncSettings == FeedInterval.Default; }
            set 
            {
                // Both events are raised even when SyncSettings was already Default and so raised
                // nothing itself.
                this.SyncSettings = FeedInterval.Default;
                this.OnPropertyChanged("IsCustomSync");
                this.OnPropertyChanged("IsDefaultSync");
            }
        }

        #endregion

        #region IsKeepAllItems

        public bool IsKeepAllItems
        {
            get { return _isKeepAllItems; }
            set
            {
                // There is no equality check, so every assignment, even an unchanged one, raises
                // both events.
                _isKeepAllItems = value;
                this.OnPropertyChanged("IsKeepAllItems");
                this.OnPropertyChanged("IsKeepCustomItems");
            }
        }

        #endregion

        #region IsKeepCustomItems

        public bool IsKeepCustomItems
        {
            // An inverse view of the same field: setting it to false turns keep-all on.
            get { return !_isKeepAllItems; }
            set
            {
                _isKeepAllItems = !value;
                this.OnPropertyChanged("IsKeepAllItems");
                this.OnPropertyChanged("IsKeepCustomItems");
            }
        } 

        #endregion

        #endregion

        #region Fields

        private Feed feed;
        private FeedsManager manager;

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Backing delegate for the explicitly implemented event. Handlers can subscribe only
        /// through INotifyPropertyChanged, which is how WPF binding does it.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Immutable pair of a value in minutes and its display text, used as one entry of the
    /// sync-interval list.
    /// </summary>
    public class Interval
    {
        #region Constructors

        public Interval(int value, string description)
        {
            _value = value;
            _description = description;
        }
        
        #endregion

        #region Value

        private int _value;

        public int Value
        {
            get { return _value; }
        }

        #endregion

        #region Description

        private string _description;

        public string Description
        {
            get { return _description; }
        }

        #endregion

    }
}
