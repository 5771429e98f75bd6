/*
 * Converts a boolean binding value to a brush in one direction only: true yields black, false
 * yields gray, and converting back always throws.
 */
namespace Views {
    using System;
    using System.Windows.Data;
    using System.Windows.Media;
    
    
    public sealed class BoolToBrushConverter : IValueConverter {
        
        public BoolToBrushConverter() {
        }
        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            object obj1 = value;
            // The cast is unchecked, so a null or non-bool value throws here instead of falling
            // back to gray.
            bool flag2 = ((bool)(obj1));
            if (flag2) {
                return Brushes.Black;
            }
            else {
                return Brushes.Gray;
            }
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
