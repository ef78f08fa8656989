using System;
using System.Windows;
using System.Windows.Data;

namespace Converter
{
    /// <summary>
    /// Instance of MultiValueConverter
    /// </summary>
    public class VisibilityConverter : IValueConverter
    {
        /// <summary>
        ///  Convert for IValueConverter
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>object</returns>
        public object Convert(object value, 
                            Type targetType,
                            object parameter, 
                            System.Globalization.CultureInfo culture)
        {
            // Returns null unless the target type is Visibility and the value is a Boolean. A null
            // value throws a NullReferenceException at GetType.
            if(null == targetType){
                return null;
            }
            if(targetType != typeof(Visibility)){
                return null;
            }

            if(value.GetType() != typeof(Boolean)){
                return null;
            }
            Boolean result = (Boolean)value;
            // false maps to Hidden rather than Collapsed, so the element keeps its layout space.
            return (result)? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// ConvertBack for IValueConverter
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>object</returns>
        public object ConvertBack(object value, 
                                Type targetType,
                                object parameter, 
                                System.Globalization.CultureInfo culture)
        {
            // Only one-way binding is handled, and ConvertBack always yields null.
            return null;
        }
    }
}
