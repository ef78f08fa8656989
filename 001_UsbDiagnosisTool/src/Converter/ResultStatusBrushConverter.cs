/*
 * Turns a boolean result into a brush for bindings targeting Brush: true gives light gray
 * (CC,CC,CC) and false gives red (FF,1E,00). Any other target or value type yields null, and
 * ConvertBack always returns null.
 */
using System;
using System.Windows.Media;

namespace Converter
{
    public class ResultStatusBrushConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Both brushes are created once per converter instance and the same objects are returned
        /// on every conversion.
        /// </summary>
        private Brush m_brushGray = new SolidColorBrush(Color.FromRgb(0xCC, 0xCC, 0xCC));
        private Brush m_brushRed = new SolidColorBrush(Color.FromRgb(0xFF, 0x1E, 0x00));

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(targetType != typeof(System.Windows.Media.Brush))
            {
                return null;
            }
            if (value.GetType() != typeof(bool))
            {
                return null;
            }
            if ((bool)value)
            {
                return m_brushGray != null ? m_brushGray : System.Windows.Media.Brushes.Gray;
            }
            return m_brushRed != null ? m_brushRed : System.Windows.Media.Brushes.Red;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
