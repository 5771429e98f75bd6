using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Commands
{
    /// <summary>
    /// Formats a date and time offset as a date and time in a given time zone.
    /// </summary>
    internal sealed class TimeZoneDateConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts a time zone and a date and time offset into a formatted date and time.
        /// </summary>
        /// <param name="values">The time zone followed by the date and time offset.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The formatted date and time in the given time zone.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] is the time zone and values[1] the DateTimeOffset; an unset or other
            // second value yields DependencyProperty.UnsetValue.
            var timeZone = values[0] as TimeZoneInfo;
            if (!(values[1] is DateTimeOffset)) return DependencyProperty.UnsetValue;

            // DepthUnitConverter shows the time in the time zone when times are shown as local.
            var str = DepthUnitConverter.ToDisplayTime(((DateTimeOffset)values[1]), timeZone);

            // Fixed 24-hour sortable format; the culture argument is ignored.
            return str.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetTypes">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Throws <see cref="NotSupportedException"/>.</returns>
        /// <exception cref="NotSupportedException">Not supported.</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
