/*
 * Maps a ViewModel.SUPPORT_STATUS value to the relative path of a status icon, for a one-way WPF
 * binding whose target type is ImageSource.
 */
using System;
using System.Windows.Data;

namespace Converter
{
    /// <summary>
    /// Instance of MultiValueConverter
    /// </summary>
    public class IsSupportIconConverter : IValueConverter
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
            if(null == targetType){
                return null;
            }
            // Any target type other than ImageSource yields null, so this converter only serves
            // image bindings.
            if(targetType != typeof(System.Windows.Media.ImageSource)){
                return null;
            }

            // The check is for the exact enum type; a boxed value of any other type, such as a
            // plain integer, gives null.
            if(value.GetType() != typeof(ViewModel.SUPPORT_STATUS)){
                return null;
            }
            ViewModel.SUPPORT_STATUS result = (ViewModel.SUPPORT_STATUS)value;
            string path = "";
            switch (result)
            {
                case ViewModel.SUPPORT_STATUS.SUPPORT:
                    path = "Resource/diagnosis_icon_list_ok.png";
                    break;
                case ViewModel.SUPPORT_STATUS.PART_SUPPORT:
                    path = "Resource/diagnosis_icon_list_warning.png";
                    break;
                case ViewModel.SUPPORT_STATUS.NOT_SUPPORT:
                // Values outside the named members fall through with NOT_SUPPORT to the failed
                // icon.
                default:
                    path = "Resource/diagnosis_icon_list_failed.png";
                    break;
            }
            // The path is returned as a string; no image is loaded here.
            return path;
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
            // Conversion is one-way: nothing is mapped back to a status.
            return null;
        }
    }
}
