/*
 * Converts a binding value to true when it equals the converter parameter, and writes the
 * parameter back only when the target becomes true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Commands {

    public sealed class EqualityValueConverter : IValueConverter {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be non-null, as Equals is called on it.
            return (value.Equals(parameter));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }

    }

}
