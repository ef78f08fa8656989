/*
 * Holds the bindable state for the main window and the result page. Each class derives from
 * ViewModelBase, and most setters call OnPropertyChanged with the property's own name so bound
 * controls refresh. ResultPage creates a ResultInfoViewModel as its DataContext and fills the
 * ResolutionListViewModel found in its resources with ResolutionInfoViewModel rows. It later
 * changes those rows' status and scaled-text properties when the scaler setting flips. Apart from
 * listResolution, setters store values without comparing them, so assigning an equal value still
 * raises a notification.
 */
namespace ViewModel {
    public class MainWindowViewModel : ViewModelBase {
        public bool bEnableUI {
            get {
                return this.m_bEnableUI;
            }
            set {
                // bEnableUI starts true from its field initializer until something assigns false.
                this.m_bEnableUI = value;
                base.OnPropertyChanged("bEnableUI");
            }
        }
        public string strCircleTipText {
            get {
                return this.m_strCircleTipText;
            }
            set {
                this.m_strCircleTipText = value;
                base.OnPropertyChanged("strCircleTipText");
            }
        }
        private bool m_bEnableUI = true;
        private string m_strCircleTipText = "";
        public MainWindowViewModel() {
        }
    }
    internal class ResolutionInfoViewModel : ViewModelBase {
        /// <summary>
        /// These two flags and strDownScale raise no change notification. ResultPage sets them once
        /// per row and reads them in ChangeResolutionList, so later changes to them will not
        /// refresh a binding on their own.
        /// </summary>
        public bool bSupportOriginSource {
            get {
                return this.m_bSupportOriginSource;
            }
            set {
                this.m_bSupportOriginSource = value;
            }
        }
        public bool bSupportScaleredSource {
            get {
                return this.m_bSupportScaleredSource;
            }
            set {
                this.m_bSupportScaleredSource = value;
            }
        }
        public bool bIsShowScaledInfo {
            get {
                return this.m_bIsShowScaledInfo;
            }
            set {
                this.m_bIsShowScaledInfo = value;
                base.OnPropertyChanged("bIsShowScaledInfo");
            }
        }
        /// <summary>
        /// Set by ResultPage from the two support flags and the scaler setting. Every change
        /// notifies, so the row is restyled in place.
        /// </summary>
        public SUPPORT_STATUS eSupportStatus {
            get {
                return this.m_eSupportStatus;
            }
            set {
                this.m_eSupportStatus = value;
                base.OnPropertyChanged("eSupportStatus");
            }
        }
        public string strResolution {
            get {
                return this.m_strResolution;
            }
            set {
                this.m_strResolution = value;
                base.OnPropertyChanged("strResolution");
            }
        }
        /// <summary>
        /// Null until first set. It holds "→ " plus strDownScale for a scaled-only row while the
        /// scaler is on, and becomes empty when the scaler is turned off.
        /// </summary>
        public string strDownScaleFrameRate {
            get {
                return this.m_strDownScaleFrameRate;
            }
            set {
                this.m_strDownScaleFrameRate = value;
                base.OnPropertyChanged("strDownScaleFrameRate");
            }
        }
        public string strDownScale {
            get {
                return this.m_strDownScale;
            }
            set {
                this.m_strDownScale = value;
            }
        }
        private bool m_bSupportOriginSource;
        private bool m_bSupportScaleredSource;
        private bool m_bIsShowScaledInfo;
        private SUPPORT_STATUS m_eSupportStatus;
        private string m_strResolution;
        private string m_strDownScaleFrameRate;
        private string m_strDownScale;
        public ResolutionInfoViewModel() {
        }
    }
    internal class ResolutionListViewModel : ViewModelBase {
        /// <summary>
        /// The collection itself notifies on Add and Remove. This setter's notification only covers
        /// swapping in a whole new collection, and assigning the same instance is ignored.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ResolutionInfoViewModel> listResolution {
            get {
                return this.m_listResolution;
            }
            set {
                if (this.m_listResolution == value) {
                    return;
                }
                this.m_listResolution = value;
                base.OnPropertyChanged("listResolution");
            }
        }
        /// <summary>
        /// Created eagerly so that ResultPage can add rows without a null check.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ResolutionInfoViewModel> m_listResolution = new System.Collections.ObjectModel.ObservableCollection<ResolutionInfoViewModel>();
        public ResolutionListViewModel() {
        }
    }
    internal class ResultInfoViewModel : ViewModelBase {
        /// <summary>
        /// Exposed as bShowResult but backed by m_bCanShowResult, which starts true.
        /// </summary>
        public bool bShowResult {
            get {
                return this.m_bCanShowResult;
            }
            set {
                this.m_bCanShowResult = value;
                base.OnPropertyChanged("bShowResult");
            }
        }
        public string strListVersion {
            get {
                return this.m_strListVersion;
            }
            set {
                this.m_strListVersion = value;
                base.OnPropertyChanged("strListVersion");
            }
        }
        public string strTitle {
            get {
                return this.m_strTitle;
            }
            set {
                this.m_strTitle = value;
                base.OnPropertyChanged("strTitle");
            }
        }
        public string strContent {
            get {
                return this.m_strContent;
            }
            set {
                this.m_strContent = value;
                base.OnPropertyChanged("strContent");
            }
        }
        public bool bCanUseScaler {
            get {
                return this.m_bCanUseScaler;
            }
            set {
                this.m_bCanUseScaler = value;
                base.OnPropertyChanged("bCanUseScaler");
            }
        }
        /// <summary>
        /// Filled from the parent's CTRL_ENABLE_SCALER setting for RESULT_PART_ALLOW pages.
        /// OnPageLoaded passes it to ChangeResolutionList.
        /// </summary>
        public bool bEnableScaler {
            get {
                return this.m_bEnableScaler;
            }
            set {
                this.m_bEnableScaler = value;
                base.OnPropertyChanged("bEnableScaler");
            }
        }
        public bool bIsSupport {
            get {
                return this.m_bIsSupport;
            }
            set {
                this.m_bIsSupport = value;
                base.OnPropertyChanged("bIsSupport");
            }
        }
        private bool m_bCanShowResult = true;
        private string m_strListVersion = "";
        private string m_strTitle;
        private string m_strContent;
        private bool m_bCanUseScaler;
        private bool m_bEnableScaler;
        private bool m_bIsSupport;
        public ResultInfoViewModel() {
        }
    }
}
