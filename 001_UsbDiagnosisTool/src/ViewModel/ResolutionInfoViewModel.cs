/*
 * One row of the resolution list. The two support flags and strDownScale are plain stored values
 * with no change notification; ResultPage sets them once per row and derives eSupportStatus and
 * the shown downscale text from them. The status, the scaled-info flag, the resolution text and
 * the shown downscale text raise PropertyChanged.
 */
namespace ViewModel
{
    class ResolutionInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// No notification is raised here, so changing the flag after binding does not update the
        /// UI until a derived property is reassigned.
        /// </summary>
        public bool bSupportOriginSource
        {
            get
            {
                return m_bSupportOriginSource;
            }
            set
            {
                m_bSupportOriginSource = value;
            }
        }
        public bool bSupportScaleredSource
        {
            get
            {
                return m_bSupportScaleredSource;
            }
            set
            {
                m_bSupportScaleredSource = value;
            }
        }
        /// <summary>
        /// ResultPage sets this true only for scaled-only rows while the scaler is on.
        /// </summary>
        public bool bIsShowScaledInfo
        {
            get
            {
                return m_bIsShowScaledInfo;
            }
            set
            {
                m_bIsShowScaledInfo = value;
                base.OnPropertyChanged("bIsShowScaledInfo");
            }
        }
        public SUPPORT_STATUS eSupportStatus
        {
            get
            {
                return m_eSupportStatus;
            }
            set
            {
                m_eSupportStatus = value;
                base.OnPropertyChanged("eSupportStatus");
            }
        }
        public string strResolution
        {
            get
            {
                return m_strResolution;
            }
            set
            {
                m_strResolution = value;
                base.OnPropertyChanged("strResolution");
            }
        }
        /// <summary>
        /// Text that is shown: "→ " plus strDownScale when scaled info is visible, otherwise empty.
        /// </summary>
        public string strDownScaleFrameRate
        {
            get
            {
                return m_strDownScaleFrameRate;
            }
            set
            {
                m_strDownScaleFrameRate = value;
                base.OnPropertyChanged("strDownScaleFrameRate");
            }
        }
        /// <summary>
        /// Raw downscale text from the resolution item; displayed only through
        /// strDownScaleFrameRate.
        /// </summary>
        public string strDownScale
        {
            get
            {
                return m_strDownScale;
            }
            set
            {
                m_strDownScale = value;
            }
        }
        bool m_bSupportOriginSource = false;
        bool m_bSupportScaleredSource = false;
        bool m_bIsShowScaledInfo = false;
        /// <summary>
        /// Holds the enum's zero value until ResultPage assigns a status.
        /// </summary>
        SUPPORT_STATUS m_eSupportStatus;
        string m_strResolution = null;
        string m_strDownScaleFrameRate = null;
        string m_strDownScale = null;
    }
}
