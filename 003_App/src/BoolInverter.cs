/*
 * WPF value converter that negates a Boolean both ways. A two-way binding can show the opposite of
 * a flag and write it back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

[ValueConversion(typeof(Boolean), typeof(Boolean))]
public sealed class BoolInverter : IValueConverter
{
    public BoolInverter()
    {
    }
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null or non-Boolean value throws on the cast.
        return !(Boolean)value;
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !(Boolean)value;
    }
}
