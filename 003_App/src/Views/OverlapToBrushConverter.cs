/*
 * Maps an OverlapMode to a color for bindings: Overlapping gives light green, NotOverlapping gives
 * orange, and any other value gives null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
namespace Views {
    public sealed class OverlapToBrushConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The unboxing cast throws if the value is null or not an OverlapMode.
            var overlapCondition = (OverlapMode)value;
            switch (overlapCondition) {
                case OverlapMode.Overlapping:
                    return Colors.LightGreen;

                case OverlapMode.NotOverlapping:
                    return Colors.Orange;

                default: break;
            }

            return null;
        }

        /// <summary>
        /// One-way only; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
