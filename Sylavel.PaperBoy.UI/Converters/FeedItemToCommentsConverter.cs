/*
 * Binding converter that wraps a feed item in a FeedItemListCollectionView; any other value, null
 * included, raises ArgumentException, and converting back is not supported, so only one-way
 * bindings can use it.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Globalization;
using Sylavel.PaperBoy.Feeds;

namespace Sylavel.PaperBoy.UI.Converters
{
	public class FeedItemToCommentsConverter : IValueConverter
	{
		#region IValueConverter Members

		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is IFeedItem)
				return new FeedItemListCollectionView(value as IFeedItem);
			else
				throw new ArgumentException("Only IFeedItem permitted", "value");
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
