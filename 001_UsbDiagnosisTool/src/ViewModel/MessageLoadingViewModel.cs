/*
 * Holds loading progress for the dialog; setting dProcesses, a 0 to 100 percentage, also sets the
 * bar width as a share of 250, e.g. 40 gives 100, and raises change notifications for both.
 */
namespace ViewModel
{
    public class MessageLoadingViewModel : ViewModelBase
    {

        #region  === Private ===
        private double m_dProcesses;
        private double m_dBarWidth;
        #endregion

        #region === public ===
        public double dProcesses
        {
            get { return m_dProcesses; }
            set
            {
                m_dProcesses = value;
                dBarWidth = 250 * (m_dProcesses / 100);
                OnPropertyChanged("dProcesses");
                OnPropertyChanged("dBarWidth");
            }
        }
        public double dBarWidth
        {
            get { return m_dBarWidth; }
            set
            {
                m_dBarWidth = value;
                OnPropertyChanged("dBarWidth");
            }
        }
        #endregion

    }
}
