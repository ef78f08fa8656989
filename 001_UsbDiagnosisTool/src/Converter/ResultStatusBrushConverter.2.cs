/*
 * Maps a boolean result to a brush for one-way WPF bindings: true gives a light gray brush, false
 * a red one. Each converter instance builds its two brushes once and falls back to the stock Gray
 * or Red brush if a field is null; ConvertBack always returns null.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;

namespace Converter
{
    public class ResultStatusBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a Brush target and a bool value are handled; any other target type or value
            // type yields null.
            if( targetType != typeof( Brush ) ) return null;
            if( value.GetType() != typeof( bool ) ) return null;
            bool bResult = (bool)value;
            if( bResult == true )
            {
                if( m_brushGray != null )
                    return m_brushGray;
                else
                    return Brushes.Gray;
            }
            else
            {
                if( m_brushRed != null )
                    return m_brushRed;
                else
                    return Brushes.Red;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        //helper		
        private Brush m_brushGray = new SolidColorBrush( Color.FromRgb( 204, 204, 204 ) );
        private Brush m_brushRed = new SolidColorBrush( Color.FromRgb( 255, 30, 0 ) );
    }
}
