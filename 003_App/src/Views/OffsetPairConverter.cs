/*
 * A one-way WPF value converter that turns a WaypointEditor.SymbolChoice into its standard icon,
 * looked up in WaypointIconCache by colour and symbol id; any other value yields null, and
 * converting back throws NotSupportedException.
 */
using System;
using System.Windows.Data;

namespace Views
{
    
    internal sealed class OffsetPairConverter : IValueConverter
    {
        // Converts a waypoint symbol choice to its icon image
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The "as" cast gives null for any value that is not a SymbolChoice, so the binding
            // gets a null image rather than an exception.
            WaypointEditor.SymbolChoice choice = value as WaypointEditor.SymbolChoice;
            if (choice != null)
            {
                return WaypointIconCache.FindSymbolImage(choice.ColourId, choice.SymbolId).GetStandardIcon();
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    
}
