/*
 * Turns a bound integer into the standard push-pin icon from the waypoint icon cache, for one-way
 * bindings only, since converting back throws.
 */
using static LorroZo.Models.WaypointSymbol;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Views
{
	internal sealed class PushPinIconConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return WaypointIconCache.FindSymbolImage((int)value, eWaypointSymbolId.PushPin).GetStandardIcon();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
