/*
 * A one-way WPF value converter. It turns a WaypointDetailsViewModel.ThumbnailInfo into an image
 * source of its symbol drawn in its colour.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Commands
{
    internal sealed class IconConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            WaypointDetailsViewModel.ThumbnailInfo info = value as WaypointDetailsViewModel.ThumbnailInfo;
            if (info != null)
            {
                SymbolIcon icon = PaletteColors.CreateSymbol(info.SymbolType, info.SymbolColor);
                return icon.ToImageSource();
            }
            // Any other value, including null, produces no image.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported, so a two-way binding that writes back throws here.
            throw new NotSupportedException();
        }

        #endregion
    }
}
