using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Views
{
   public sealed class OverlapToColorConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter,
         System.Globalization.CultureInfo culture)
      {
         // A value that is not an OverlapMode throws on the cast; unlisted modes give null,
         // leaving no colour.
         switch ((OverlapMode)value)
         {
            case OverlapMode.Overlapping:
               return Colors.LightGreen;
            case OverlapMode.NotOverlapping:
               return Colors.Orange;
            default:
               return null;
         }
      }

      public object ConvertBack(object value, Type targetType, object parameter,
         System.Globalization.CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }
}
