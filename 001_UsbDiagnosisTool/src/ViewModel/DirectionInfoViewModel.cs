/*
 * Holds the four values DirectionPage shows: title, content title, content text and status icon.
 * Each setter stores the value and calls ViewModelBase.OnPropertyChanged with the exact property
 * name, so bindings on that name refresh. A notification is raised even when the new value equals
 * the old one.
 */
using System.Windows.Media;


namespace ViewModel
{
    class DirectionInfoViewModel : ViewModelBase
    {
        private string m_strTitle = null;
        public string strTitle
        {
            get { return m_strTitle; }
            set { m_strTitle = value; OnPropertyChanged("strTitle"); }
        }

        private string m_strContentTitle = null;
        public string strContentTitle
        {
            get { return m_strContentTitle; }
            set { m_strContentTitle = value; OnPropertyChanged("strContentTitle"); }
        }

        private string m_strContent = null;
        public string strContent
        {
            get { return m_strContent; }
            set { m_strContent = value; OnPropertyChanged("strContent"); }
        }

        /// <summary>
        /// Stays null unless a page assigns an image; DirectionPage sets it to null explicitly for
        /// pages without a status icon.
        /// </summary>
        private ImageSource m_imgIcon = null;
        public ImageSource imgIcon
        {
            get { return m_imgIcon; }
            set { m_imgIcon = value; OnPropertyChanged("imgIcon"); }
        }
    }
}
