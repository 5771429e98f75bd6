/*
 * Turns an integer binding value into a brush taken from a palette, as a one-way converter.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Data;

namespace App.Commands
{
    internal sealed class RangeTextBlockConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
                int property = (int)value;

                // Indexes outside the palette return null and no brush is made; the value must be
                // boxed int, or the cast throws.
                if (property >= 0 && property < PaletteColors.SSColors.Length)
                    return new SolidColorBrush(PaletteColors.SSColors[(int)value]);

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
