/*
 * Two bindable main-window values: bEnableUI starts true and strCircleTipText starts empty. Each
 * setter raises PropertyChanged on every assignment, even when the value is unchanged.
 */
namespace ViewModel
{
    public class MainWindowViewModel : ViewModelBase
    {
        public bool bEnableUI
        {
            get
            {
                return m_bEnableUI;
            }
            set
            {
                m_bEnableUI = value;
                base.OnPropertyChanged( "bEnableUI" );
            }
        }
        public string strCircleTipText
        {
            get
            {
                return m_strCircleTipText;
            }
            set
            {
                m_strCircleTipText = value;
                base.OnPropertyChanged( "strCircleTipText" );
            }
        }
        bool m_bEnableUI = true;
        string m_strCircleTipText = "";
    }
}
