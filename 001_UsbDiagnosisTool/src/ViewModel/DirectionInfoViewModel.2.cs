/*
 * Bindable text and icon for DirectionPage. Each setter stores the value and then raises
 * PropertyChanged through ViewModelBase under the property's own name, so bound controls refresh.
 * All four values start as null, and no setter checks for an unchanged value.
 */
using System.Windows.Media;

namespace ViewModel
{
	class DirectionInfoViewModel : ViewModelBase
	{
        public string strTitle
        {
            get
            {
                return m_strTitle;
            }
            set
            {
                m_strTitle = value;
                // The notified name must match the property name exactly, or bindings will not see
                // the change.
                base.OnPropertyChanged("strTitle");
            }
        }
        public string strContentTitle
        {
            get
            {
                return m_strContentTitle;
            }
            set
            {
                m_strContentTitle = value;
                base.OnPropertyChanged("strContentTitle");
            }
        }
        public string strContent
        {
            get
            {
                return m_strContent;
            }
            set
            {
                m_strContent = value;
                base.OnPropertyChanged("strContent");
            }
        }
        /// <summary>
        /// An icon kept as an ImageSource so a BitmapImage can be bound directly.
        /// </summary>
        public ImageSource imgIcon
        {
            get
            {
                return m_imgIcon;
            }
            set
            {
                m_imgIcon = value;
                base.OnPropertyChanged("imgIcon");
            }
        }
		string m_strTitle = null;
        string m_strContentTitle = null;
        string m_strContent = null;
        ImageSource m_imgIcon = null;
	}
}
