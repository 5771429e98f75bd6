/*
 * Maps a MatchType to a background brush for bindings: white for no match, semi-transparent red
 * for an exact match and orange for a partial one.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Views
{
    class MatchBrushConverter : IValueConverter
    {
        static Brush _partialMatchBrush;

        static Brush _exactMatchBrush;
        static Brush _noMatchBrush;

        /// <summary>
        /// Runs once for the type, so every converter instance hands out the same three brush
        /// objects.
        /// </summary>
        static MatchBrushConverter()
        {
            _partialMatchBrush = new SolidColorBrush() { Color = System.Windows.Media.Colors.Orange, Opacity = 0.7 };
            _exactMatchBrush = new SolidColorBrush() { Color = System.Windows.Media.Colors.Red, Opacity = 0.5 };
            _noMatchBrush = System.Windows.Media.Brushes.White;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This is an unboxing cast, so a null or non-MatchType value throws here.
            var state = (MatchType)value;

            switch (state)
            {
                case MatchType.None:
                    return _noMatchBrush;
                case MatchType.Exact:
                    return _exactMatchBrush;
                case MatchType.Partial:
                    return _partialMatchBrush;
                // Any other MatchType value gives null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Converting back is unsupported, so any two-way use throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
