/*
 * Turns a numeric binding value into Visibility by comparing it with the converter parameter under
 * the chosen Operator: a true comparison gives Visible, a false one Collapsed. The parameter is
 * first converted to the runtime type of the value, so the two can be compared directly.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Sylavel.PaperBoy.UI.Converters
{
    #region Operators

    /// <summary>
    /// Comparisons the converter can apply. MajorThan means the value is greater than the
    /// parameter, and MinorThan means it is less.
    /// </summary>
    public enum Operators
    {
        Equal,
        NotEqual,
        MajorThan,
        MinorThan
    }

    #endregion

    public class NumberToVisibilityConverter : IValueConverter
    {
        #region Proprietà

        #region Operator

        /// <summary>
        /// Holds Equal, the first member, until Operator is set.
        /// </summary>
        private Operators _operator;

        public Operators Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }

        #endregion

        #endregion

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing value or parameter counts as boxed int zero, so a null value with no
            // parameter under Equal gives Visible.
            if (parameter == null) parameter = 0;
            if (value == null) value = 0;
            // Example: an int value 5 with the XAML parameter "3" turns the parameter into int 3,
            // so MajorThan tests 5 > 3 and gives Visible. The typed casts below need the types
            // matched by this step.
            parameter = Convert.ChangeType(parameter, value.GetType());

            bool retVal = false;
            if (this.Operator == Operators.Equal)
                retVal = value.Equals(parameter);
            else if (this.Operator == Operators.NotEqual)
                retVal = !value.Equals(parameter);
            else if (this.Operator == Operators.MajorThan)
            {
                // Only short, int, long and double are ordered. For any other type retVal stays
                // false and the result is Collapsed.
                if (value is short)
                    retVal = ((short)value) > ((short)parameter);
                if (value is int)
                    retVal = ((int)value) > ((int)parameter);
                if (value is long)
                    retVal = ((long)value) > ((long)parameter);
                if (value is double)
                    retVal = ((double)value) > ((double)parameter);
            }
            else if (this.Operator == Operators.MinorThan)
            {
                if (value is short)
                    retVal = ((short)value) < ((short)parameter);
                if (value is int)
                    retVal = ((int)value) < ((int)parameter);
                if (value is long)
                    retVal = ((long)value) < ((long)parameter);
                if (value is double)
                    retVal = ((double)value) < ((double)parameter);
            }
            return retVal ? Visibility.Visible : Visibility.Collapsed;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
