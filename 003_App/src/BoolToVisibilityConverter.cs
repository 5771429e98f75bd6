/*
 * Converts a bool to a WPF Visibility, with true giving Visible and false giving Collapsed;
 * converting back, only Visible gives true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

public sealed class BoolToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (bool)value ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Both Hidden and Collapsed convert back to false.
        return (Visibility)value == Visibility.Visible;
    }
}
