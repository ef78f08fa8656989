/*
 * Maps true to Visible and false to Hidden for bindings targeting Visibility, so a hidden element
 * still takes its layout space. Any other target or value type yields null, and ConvertBack always
 * returns null.
 */
using System;


namespace Converter
{
    public class VisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(targetType != typeof(System.Windows.Visibility))
            {
                return null;
            }
            if (value.GetType() != typeof(bool))
            {
                return null;
            }
            if ((bool)value)
            {
                return System.Windows.Visibility.Visible;
            }
            return System.Windows.Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
