/*
 * Maps a boolean binding value to a brush for WPF data binding, giving black for true and gray for
 * false.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Media3D;
using LorroZo.Core;
using DotSpatial.Topology;

namespace App.Converters
{
    public sealed class BoolToBrushConverter : IValueConverter
    {
        public BoolToBrushConverter() { }

        public object Convert(object value, Type type, object Object, CultureInfo information)
        {
            // The cast unboxes, so the value must be a boxed bool; null or any other type throws.
            if ((bool)value)
            {
                return Brushes.Black;
            }
            return Brushes.Gray;
        }

        public object ConvertBack(object value, Type type, object Object, CultureInfo information)
        {
            // Converting back is unsupported, so only one-way bindings can use this converter.
            throw new NotImplementedException();
        }

    }
}
