/*
 * Maps a boolean binding value to an opacity for WPF data binding, giving 1 for true and 0.7 for
 * false.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Media3D;
using LorroZo.Core;

namespace App.Converters
{
    internal sealed class BoolToOpacityConverter : IValueConverter
    {
        public BoolToOpacityConverter() { }

        public object Convert(object value, Type type, object Object, CultureInfo information)
        {            
            // The unboxing cast throws on null or on any non-bool value.
            if ((bool)value)
            {
                return 1;
            }
            return .7;
        }

        public object ConvertBack(object value, Type type, object Object, CultureInfo information)
        {
            // Bindings using this converter must be one-way.
            throw new NotImplementedException();
        }

    }
}
