/*
 * One-way WPF converter that parses the bound value's text as a waypoint symbol id and returns the
 * cached image for that symbol, in the colour of the WaypointCollection passed as converter
 * parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using LorroZo.Models;

public sealed class SymbolColourConverter : IValueConverter
{
    public object Convert(object value, Type type, object p, CultureInfo culture)
    {
        var id = (WaypointSymbol.eWaypointSymbolId)Enum.Parse(typeof(WaypointSymbol.eWaypointSymbolId), value.ToString());
        return WaypointIconCache.FindSymbolImage((p as WaypointCollection).ColourID, id);
    }

    public object ConvertBack(object value, Type type, object p, CultureInfo culture)
    {
        // Converting back is unsupported, so bindings must be one-way.
        throw new NotSupportedException();
    }
}
