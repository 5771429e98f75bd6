/*
 * Maps an OverlapMode binding value to a display colour for one-way WPF bindings; ConvertBack
 * always throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace App.Commands
{
    public sealed class OverlapStatusBrushConverter : IValueConverter
    {
        public OverlapStatusBrushConverter()
        {
        }

        public object Convert(object a, Type d, object o, CultureInfo c)
        {
            // The bound value must be a boxed OverlapMode, because null or another type fails this
            // cast.
            switch ((OverlapMode) a)
            {
                case OverlapMode.Overlapping:
                    return Colors.LightGreen;
                case OverlapMode.NotOverlapping:
                    return Colors.Orange;
                // Any mode other than the two handled ones gives null rather than a colour.
                default:
                    return null;
            }
        }

        public object ConvertBack(object a, Type d, object o, CultureInfo c) => throw new NotSupportedException();
    }
}
