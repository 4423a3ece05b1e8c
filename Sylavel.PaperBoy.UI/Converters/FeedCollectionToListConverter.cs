/*
 * Wraps a FeedBaseCollection in a FeedListCollectionView so bound controls get a view whose
 * emptiness follows the feed folder. Any other value, including null, raises ArgumentException,
 * and ConvertBack is not supported.
 */
using System;
using System.Text;
using System.Windows.Data;
using Sylavel.PaperBoy.Feeds;

namespace Sylavel.PaperBoy.UI.Converters
{
    public class FeedCollectionToListConverter : IValueConverter
    {
        #region IValueConverter Membri di

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value fails the type test, so null also throws rather than returning null.
            if (value is FeedBaseCollection)
                return new FeedListCollectionView((FeedBaseCollection)value);
            else
                throw new ArgumentException("Only FeedBaseCollection permitted", "value");
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
