/*
 * Maps a PositionStatus to one of three icon images for WPF bindings, and maps those same image
 * instances back to the status. The icons are loaded once in the static constructor and shared by
 * every converter instance, so Convert and ConvertBack compare against the same objects.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace SellaVia.Data.WPF
{
   [ValueConversion(typeof(PositionStatus), typeof(ImageSource))]
   class StatusToImageSourceConverter : IValueConverter
   {
      private static readonly ImageSource OK = null;
      private static readonly ImageSource UNCALCULATED = null;
      private static readonly ImageSource ERROR = null;

      /// <summary>
      /// Runs once before first use. If loading an icon throws, the exception is written to the
      /// console, and that icon and any loaded after it stay null, so Convert then returns null for
      /// those statuses.
      /// </summary>
      static StatusToImageSourceConverter()
      {
         if (OK == null || UNCALCULATED == null || ERROR == null)
         {
            try
            {
               OK = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/SellaVia.Data.WPF;component/Images/Ready.ico");
               UNCALCULATED = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/SellaVia.Data.WPF;component/Images/unknown.ico");
               ERROR = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/SellaVia.Data.WPF;component/Images/Attention.ico");
            }
            catch (Exception ex)
            {
               Console.WriteLine(ex);
            }
         }
      }

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         if (value is PositionStatus)
         {
            switch ((PositionStatus)value)
            {
               case PositionStatus.Ok:
                  return OK;
               case PositionStatus.NotCalculated:
                  return UNCALCULATED;
               case PositionStatus.Error:
                  return ERROR;
            }
         }
         // Input that is not a PositionStatus, or a status outside the three cases, yields
         // UnsetValue so the binding falls back.
         return DependencyProperty.UnsetValue;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // A match depends on receiving one of the shared instances that Convert hands out.
         if (object.Equals(value, OK))
            return PositionStatus.Ok;
         if (object.Equals(value, UNCALCULATED))
            return PositionStatus.NotCalculated;
         if (object.Equals(value, ERROR))
            return PositionStatus.Error;

         return DependencyProperty.UnsetValue;
      }
   }
}
