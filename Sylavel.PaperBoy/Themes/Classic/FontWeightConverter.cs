/*
 * Returns FontWeights.Bold when System.Convert.ToBoolean reads the value as true and
 * FontWeights.Normal otherwise, so a bound flag can drive a font weight.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Sylavel.PaperBoy.Themes.Classic
{
    public class FontWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value reads as false and gives Normal, while a string other than "True" or
            // "False" throws.
            if (System.Convert.ToBoolean(value))
                return FontWeights.Bold;
            return FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
