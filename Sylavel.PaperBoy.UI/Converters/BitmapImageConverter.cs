/*
 * Converts a Uri into a BitmapImage for one-way WPF bindings. The image is decoded with the OnLoad
 * cache option, any value that is not a Uri (null included) yields null, and ConvertBack always
 * throws.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Sylavel.PaperBoy.UI.Converters
{
    public class BitmapImageConverter : IValueConverter
    {
        #region IValueConverter Member

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Uri uri = value as Uri;
            if (uri != null)
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = uri;
                // OnLoad makes the image read and cache all its data when EndInit runs, rather
                // than decoding on demand later.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                return image;
            }

            return null;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
