/*
 * Turns a bound GeoPoint into the value IconFactory builds from its two fields, for one-way
 * bindings; ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using LorroZo.Models;

namespace App.Commands
{
    internal sealed class PointToLabelConverter : IValueConverter
    {
        public PointToLabelConverter()
        {
        }

        public object Convert(object a, Type d, object o, CultureInfo c)
        {
            if (a is GeoPoint v)
                return IconFactory.fzq(v.fvj, v.fvk).fii();
            // Anything that is not a GeoPoint, including null, gives null.
            return null;
        }

        public object ConvertBack(object a, Type d, object o, CultureInfo c) => throw new NotSupportedException();
    }
}
