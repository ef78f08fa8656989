/*
 * Fills the header area of one wizard page from a PAGE_RESULT. The constructor creates a
 * DirectionInfoViewModel, sets it as the DataContext and then fills its title, content title,
 * content text and icon for that page. The text comes from resource keys through TryFindResource,
 * so a key that is missing or not a string leaves that property null. The optional parameter is
 * read only for INFO_SAFE_MODE_DONE, where it chooses between the enabled and disabled wording.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace UsbDiagnosisTool
{
    public partial class DirectionPage : UserControl
    {
        /// <summary>
        /// Bound as the DataContext; each setter raises a change notification, so assignments made
        /// after binding still reach the view.
        /// </summary>
        private ViewModel.DirectionInfoViewModel m_vmInfo = null;
        private MainWindow m_wndParent = null;
        /// <summary>
        /// Extra page argument; for INFO_SAFE_MODE_DONE it must be null or a boxed bool, because
        /// any other type fails the unboxing cast.
        /// </summary>
        private object m_objParam = null; 

        /// <summary>
        /// InitializeComponent runs first so the control's XAML resources exist before
        /// TryFindResource looks up the page text. The DataContext is set before SetPageViewModel,
        /// so each property is pushed to the view as it is assigned.
        /// </summary>
        public DirectionPage(PAGE_RESULT page, MainWindow wndParent, object objParam = null)
        {
            InitializeComponent();

            m_wndParent = wndParent;
            m_objParam = objParam;

            m_vmInfo = new ViewModel.DirectionInfoViewModel();

            if (m_vmInfo != null)
            {
                DataContext = m_vmInfo;
                SetPageViewModel(page);
            }
        }

        /// <summary>
        /// Picks the icon and resource-keyed strings for one page. Only the cases below that assign
        /// properties change the view model.
        /// </summary>
        private void SetPageViewModel(PAGE_RESULT page)
        {
            if (m_vmInfo != null)
            {
                switch (page)
                {
                    // These pages set nothing here, so all four properties stay null and their
                    // bound elements show nothing.
                    case PAGE_RESULT.PAGE_MODE_SELECTION:
                    case PAGE_RESULT.PAGE_SAFE_MODE:
                    case PAGE_RESULT.RESULT_ALL_ALLOW:
                    case PAGE_RESULT.RESULT_PART_ALLOW:
                    case PAGE_RESULT.RESULT_NOT_SUPPORT:
                    case PAGE_RESULT.RESULT_PLATFORM:
                    case PAGE_RESULT.RESULT_PC_SUPPORT:
                    case PAGE_RESULT.RESULT_PC_NOT_SUPPORT:
                        break;
                    // Only the welcome page sets strContent; every other page leaves it null.
                    case PAGE_RESULT.PAGE_WELLCOME:
                        {
                            m_vmInfo.imgIcon = null;
                            m_vmInfo.strTitle = TryFindResource("LAB_SETUP_TITLE") as string;
                            m_vmInfo.strContentTitle = TryFindResource("LAB_SETUP_CONTENT_TITLE") as string;
                            m_vmInfo.strContent = TryFindResource("LAB_SETUP_CONTENT") as string;
                        }
                        break;
                    case PAGE_RESULT.PAGE_DEVICE_DETECTING:
                        {
                            m_vmInfo.imgIcon = null;
                            m_vmInfo.strTitle = TryFindResource("LAB_DETECTING_TITLE") as string;
                            m_vmInfo.strContentTitle = TryFindResource("LAB_DETECTING_CONTENT_TITLE") as string;
                        }                        
                        break;
                    case PAGE_RESULT.PAGE_DIAGNOSIS:
                        {
                            m_vmInfo.imgIcon = null;
                            m_vmInfo.strTitle = TryFindResource("LAB_DIAGNOSIS_TITLE") as string;
                            m_vmInfo.strContentTitle = TryFindResource("LAB_DIAGNOSIS_CONTENT_TITLE") as string;
                        }                        
                        break;
                    // The no-device error uses the failed icon. The other error pages below use
                    // the warning icon, and the safe-mode result uses the ok icon.
                    case PAGE_RESULT.ERR_NO_DEVICE:
                        {
                            m_vmInfo.imgIcon = new BitmapImage(new System.Uri("Resource/diagnosis_icon_failed.png", System.UriKind.Relative));
                            m_vmInfo.strTitle = TryFindResource("LAB_NO_DEVICE_TITLE") as string;
                            m_vmInfo.strContentTitle = TryFindResource("LAB_NO_DEVICE_CONTENT_TITLE") as string;
                        }                        
                        break;
                    case PAGE_RESULT.ERR_MULTI_DEVICE:
                        {
                            m_vmInfo.imgIcon = new BitmapImage(new System.Uri("Resource/diagnosis_icon_warning.png", System.UriKind.Relative));
                            m_vmInfo.strTitle = TryFindResource("LAB_MULTI_DEVICE_TITLE") as string;
                            m_vmInfo.strContentTitle = TryFindResource("LAB_MULTI_DEVICE_CONTENT_TITLE") as string;
                        }                        
                        break;
                    case PAGE_RESULT.ERR_DEVICE_OCCUPY:
                        {
                            m_vmInfo.imgIcon = new BitmapImage(new System.Uri("Resource/diagnosis_icon_warning.png", System.UriKind.Relative));
                            m_vmInfo.strTitle = TryFindResource("LAB_DEVICE_OCCUPY_TITLE") as string;
                            m_vmInfo.strContentTitle = TryFindResource("LAB_DEVICE_OCCUPY_CONTENT_TITLE") as string;
                        }                        
                        break;
                    case PAGE_RESULT.ERR_DIAGNOSIS_STOP:
                        {
                            m_vmInfo.imgIcon = new BitmapImage(new System.Uri("Resource/diagnosis_icon_warning.png", System.UriKind.Relative));
                            m_vmInfo.strTitle = TryFindResource("LAB_DEVICE_OCCUPY_STOP_TITLE") as string;
                            m_vmInfo.strContentTitle = TryFindResource("LAB_DEVICE_OCCUPY_STOP_CONTENT_TITLE") as string;
                        }                        
                        break;
                    case PAGE_RESULT.ERR_INCORRECT_USB_TYPE:
                        {
                            m_vmInfo.imgIcon = new BitmapImage(new System.Uri("Resource/diagnosis_icon_warning.png", System.UriKind.Relative));
                            m_vmInfo.strTitle = TryFindResource("LAB_USB_TYPE_TITLE") as string;
                            m_vmInfo.strContentTitle = TryFindResource("LAB_USB_TYPE_CONTENT_TITLE") as string;
                        }                        
                        break;
                    case PAGE_RESULT.INFO_SAFE_MODE_DONE:
                        {
                            m_vmInfo.imgIcon = new BitmapImage(new System.Uri("Resource/diagnosis_icon_ok.png", System.UriKind.Relative));
                            m_vmInfo.strTitle = TryFindResource("LAB_SAFE_MODE_SUCCEE_TITLE") as string;

                            // Example: objParam true gives the ENABLE wording, while false or null
                            // gives the DISABLE wording.
                            if (m_objParam != null && (bool)m_objParam)
                            {
                                m_vmInfo.strContentTitle = TryFindResource("LAB_SAFE_MODE_SUCCEE_ENABLE_CONTENT") as string;
                            }
                            else
                            {
                                m_vmInfo.strContentTitle = TryFindResource("LAB_SAFE_MODE_SUCCEE_DISABLE_CONTENT") as string;
                            }
                        }                        
                        break;
                    // Page values not listed above leave the view model as constructed, with every
                    // property null.
                    default:
                        break;
                }
            }
        }
    }
}
