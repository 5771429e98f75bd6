/*
 * Converts a bound value to true when it equals the converter parameter, and converts true back
 * into that parameter.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace App.Imaging {
public sealed class ValueEqualsParameterConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        return value.Equals(parameter);
    }
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        // Any value other than true returns Binding.DoNothing, which leaves the bound source
        // unchanged.
        return value.Equals(true) ? parameter : Binding.DoNothing;
    }
}
}
