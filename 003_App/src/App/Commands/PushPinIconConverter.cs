/*
 * Builds an IconFactory value from the bound integer paired with the push-pin waypoint symbol, for
 * one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using LorroZo.Models;

namespace App.Commands
{
    internal sealed class PushPinIconConverter : IValueConverter
    {
        public PushPinIconConverter()
        {
        }

        /// <summary>
        /// The bound value must be a boxed int, because null or another type fails the cast.
        /// </summary>
        public object Convert(object a, Type d, object o, CultureInfo c) =>
            IconFactory.fzq((int)a, WaypointSymbol.eWaypointSymbolId.PushPin).fii();

        public object ConvertBack(object a, Type d, object o, CultureInfo c) => throw new NotSupportedException();
    }
}
