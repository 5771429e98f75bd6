using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace Views
{
    class TwoDateTimePickerConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the time zone and values[1] is a DateTimeOffset. A missing or wrong second
        /// value yields DependencyProperty.UnsetValue.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var tz = values[0] as TimeZoneInfo;
            if (!(values[1] is DateTimeOffset)) return DependencyProperty.UnsetValue;
            // Only the time of day is shown, using the long time pattern of the current culture.
            return DepthUnitConverter.ToDisplayTime((DateTimeOffset)values[1], tz).ToString(culture.DateTimeFormat.LongTimePattern);
        }

        #region NEVER IMPLEMENTED METHODS...

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
