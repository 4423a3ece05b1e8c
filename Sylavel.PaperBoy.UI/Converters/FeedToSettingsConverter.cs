/*
 * One-way WPF value converter that asks the main window for the stored setting of a bound feed.
 * Any value that is not an IFeed, null included, gives null, and ConvertBack throws
 * NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Sylavel.PaperBoy.Feeds;

namespace Sylavel.PaperBoy.UI.Converters
{
    /// <summary>
    /// Turns a feed into the setting that the window keeps for its path.
    /// </summary>
    public class FeedToSettingsConverter : IValueConverter
    {
        /// <summary>
        /// Lookups go to this window's stored settings.
        /// </summary>
        private readonly MainWindow window;

        public FeedToSettingsConverter(MainWindow window)
        {
            this.window = window;
        }

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IFeed feed = value as IFeed;
            if (feed == null)
                return null;
            return window.GetFeedSetting(feed);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
