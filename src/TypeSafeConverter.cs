/*
 * Passes a bound value through only when it is null or assignable to the Type given as the
 * converter parameter, and otherwise returns UnsetValue.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace SellaVia.Data.WPF
{
   class TypeSafeConverter : IValueConverter
   {

      #region IValueConverter Members

      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // Without a Type parameter, every value is rejected, including null.
         if(parameter is Type)
         {//Check if actual value is of the supported... 
            if(value == null || ((Type)parameter).IsAssignableFrom(value.GetType()))
               return value;
         }

         //The value was not accepted
         return DependencyProperty.UnsetValue;
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         return value;
      }

      #endregion
   }
}
