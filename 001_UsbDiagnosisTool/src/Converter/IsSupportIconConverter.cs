/*
 * Maps a ViewModel.SUPPORT_STATUS value to the relative path of a list icon for a WPF binding
 * whose target is an ImageSource. It returns null when the target type or the value's type does
 * not match. ConvertBack always returns null, so the binding can only flow one way.
 */
using System;


namespace Converter
{
    public class IsSupportIconConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {           
            if(targetType != typeof(System.Windows.Media.ImageSource))
            {
                return null;
            }
            // The value must be exactly the enum type; a null value makes GetType throw rather
            // than return null.
            if(value.GetType() != typeof(ViewModel.SUPPORT_STATUS))
            {
                return null;
            }
            ViewModel.SUPPORT_STATUS enCheckStatus = (ViewModel.SUPPORT_STATUS)value;
            string strIconImage = "";
            switch (enCheckStatus)
            {
                case ViewModel.SUPPORT_STATUS.SUPPORT:
                    strIconImage = "Resource/diagnosis_icon_list_ok.png";
                    break;
                case ViewModel.SUPPORT_STATUS.PART_SUPPORT:
                    strIconImage = "Resource/diagnosis_icon_list_warning.png";
                    break;
                case ViewModel.SUPPORT_STATUS.NOT_SUPPORT:
                // The default case shares NOT_SUPPORT's branch, so any enum value not listed above
                // also shows the failed icon.
                default:
                    strIconImage = "Resource/diagnosis_icon_list_failed.png";
                    break;
            }
            return strIconImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {          
            return null;
        }
    }
}
