/*
 * Turns a bound integer into a push-pin waypoint symbol image through PaletteColors; converting
 * back is not supported.
 */
using System;
using System.Windows.Data;

namespace App.Commands
{
    internal sealed class WaypointIconConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-int value makes the unboxing cast throw.
            return PaletteColors.ToWaypointSymbol((int)value, WaypointConstants.eWaypointSymbolId.PushPin).SymbolAsBitmap();

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
