/*
 * Converts an integer waypoint symbol value into its pin image through Palette.FromInt, passing
 * PushPin as the second argument.
 */
using System;
using System.Windows.Data;

namespace Views
{
    internal sealed class WaypointIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int, so null or any other type throws at the cast.
            return Palette.FromInt((int)value, LabelAnns.eWaypointSymbolId.PushPin).PinImage();
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
