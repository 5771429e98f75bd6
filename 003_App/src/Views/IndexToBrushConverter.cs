/*
 * Turns an integer index from a WPF binding into a solid brush taken from the waypoint icon
 * palette. An index outside the palette gives null, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Views
{
    internal sealed class IndexToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is not a boxed int.
            int index = (int)value;
            if (index >= 0 && index < WaypointIconCache.Palette.Length)
            {
                return new SolidColorBrush(WaypointIconCache.Palette[index]);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
