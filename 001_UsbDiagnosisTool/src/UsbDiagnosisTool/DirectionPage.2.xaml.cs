/*
 * Fills an informational or error panel for one step of the diagnosis flow. The constructor
 * creates a DirectionInfoViewModel, binds it as the DataContext and fills it once from a
 * PAGE_RESULT. SetPageViewModel looks up localized strings by resource key and picks an icon per
 * case, and the view model's setters push each value to the bound controls. The optional objParam
 * is read only by INFO_SAFE_MODE_DONE, where it chooses between the enabled and disabled text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// Interaction logic for DirectionPage.xaml
    /// </summary>
    ///
    public partial class DirectionPage : UserControl
    {
        /// <summary>
        /// Per-page view model; SetPageViewModel writes into it once during construction.
        /// </summary>
        ViewModel.DirectionInfoViewModel m_vmInfo = null;
        MainWindow m_wndParent = null;
        /// <summary>
        /// Extra data for the page; read as a boxed bool by the safe-mode-done case.
        /// </summary>
        object m_objParam = null;
        /// <summary>
        /// InitializeComponent runs first so the page's XAML resources exist for TryFindResource,
        /// and objParam is stored before SetPageViewModel because one case reads it.
        /// </summary>
        public DirectionPage( PAGE_RESULT page, MainWindow wndParent, object objParam = null )
        {
            this.InitializeComponent();
            m_wndParent = wndParent;
            m_objParam = objParam;
            m_vmInfo = new ViewModel.DirectionInfoViewModel();
            if( m_vmInfo != null )
            {
                this.DataContext = m_vmInfo;
                SetPageViewModel( page );
            }
        }
        /// <summary>
        /// Each case overwrites title, content title and icon; only the welcome case sets
        /// strContent, so other pages leave it null.
        /// </summary>
        private void SetPageViewModel( PAGE_RESULT page )
        {
            if( m_vmInfo != null )
            {
                switch( page )
                {
                    case PAGE_RESULT.PAGE_WELLCOME:
                        {
                            m_vmInfo.imgIcon = null;
                            // TryFindResource returns null for a missing key, and "as string"
                            // gives null for a non-string resource, so either leaves the label
                            // empty.
                            m_vmInfo.strTitle = this.TryFindResource( @"LAB_SETUP_TITLE" ) as string;
                            m_vmInfo.strContentTitle = this.TryFindResource( @"LAB_SETUP_CONTENT_TITLE" ) as string;
                            m_vmInfo.strContent = this.TryFindResource( @"LAB_SETUP_CONTENT" ) as string;
                        }
                        break;
                    case PAGE_RESULT.PAGE_DEVICE_DETECTING:
                        {
                            m_vmInfo.imgIcon = null;
                            m_vmInfo.strTitle = this.TryFindResource( @"LAB_DETECTING_TITLE" ) as string;
                            m_vmInfo.strContentTitle = this.TryFindResource( @"LAB_DETECTING_CONTENT_TITLE" ) as string;
                        }
                        break;
                    case PAGE_RESULT.PAGE_DIAGNOSIS:
                        {
                            m_vmInfo.imgIcon = null;
                            m_vmInfo.strTitle = this.TryFindResource( @"LAB_DIAGNOSIS_TITLE" ) as string;
                            m_vmInfo.strContentTitle = this.TryFindResource( @"LAB_DIAGNOSIS_CONTENT_TITLE" ) as string;
                        }
                        break;
                    // PAGE_SAFE_MODE leaves every view model value at its initial null.
                    case PAGE_RESULT.PAGE_SAFE_MODE:
                        break;
                    case PAGE_RESULT.ERR_NO_DEVICE:
                        {
                            // Error pages get a failed or warning icon loaded from a relative URI
                            // into the application's Resource folder.
                            m_vmInfo.imgIcon = new BitmapImage( new Uri( @"Resource/diagnosis_icon_failed.png", UriKind.Relative ) );
                            m_vmInfo.strTitle = this.TryFindResource( @"LAB_NO_DEVICE_TITLE" ) as string;
                            m_vmInfo.strContentTitle = this.TryFindResource( @"LAB_NO_DEVICE_CONTENT_TITLE" ) as string;
                        }
                        break;
                    case PAGE_RESULT.ERR_MULTI_DEVICE:
                        {
                            m_vmInfo.imgIcon = new BitmapImage( new Uri( @"Resource/diagnosis_icon_warning.png", UriKind.Relative ) );
                            m_vmInfo.strTitle = this.TryFindResource( @"LAB_MULTI_DEVICE_TITLE" ) as string;
                            m_vmInfo.strContentTitle = this.TryFindResource( @"LAB_MULTI_DEVICE_CONTENT_TITLE" ) as string;
                        }
                        break;
                    case PAGE_RESULT.ERR_DEVICE_OCCUPY:
                        {
                            m_vmInfo.imgIcon = new BitmapImage( new Uri( @"Resource/diagnosis_icon_warning.png", UriKind.Relative ) );
                            m_vmInfo.strTitle = this.TryFindResource( @"LAB_DEVICE_OCCUPY_TITLE" ) as string;
                            m_vmInfo.strContentTitle = this.TryFindResource( @"LAB_DEVICE_OCCUPY_CONTENT_TITLE" ) as string;
                        }
                        break;
                    // The stop page reuses the occupy-stop resource keys with the warning icon.
                    case PAGE_RESULT.ERR_DIAGNOSIS_STOP:
                        {
                            m_vmInfo.imgIcon = new BitmapImage( new Uri( @"Resource/diagnosis_icon_warning.png", UriKind.Relative ) );                            
                            m_vmInfo.strTitle = this.TryFindResource( @"LAB_DEVICE_OCCUPY_STOP_TITLE" ) as string;
                            m_vmInfo.strContentTitle = this.TryFindResource( @"LAB_DEVICE_OCCUPY_STOP_CONTENT_TITLE" ) as string;
                        }
                        break;
                    case PAGE_RESULT.ERR_INCORRECT_USB_TYPE:
                        {
                            m_vmInfo.imgIcon = new BitmapImage( new Uri( @"Resource/diagnosis_icon_warning.png", UriKind.Relative ) );
                            m_vmInfo.strTitle = this.TryFindResource( @"LAB_USB_TYPE_TITLE" ) as string;
                            m_vmInfo.strContentTitle = this.TryFindResource( @"LAB_USB_TYPE_CONTENT_TITLE" ) as string;
                        }
                        break;
                    case PAGE_RESULT.INFO_SAFE_MODE_DONE:
                        {
                            m_vmInfo.imgIcon = new BitmapImage( new Uri( @"Resource/diagnosis_icon_ok.png", UriKind.Relative ) );
                            m_vmInfo.strTitle = this.TryFindResource( @"LAB_SAFE_MODE_SUCCEE_TITLE" ) as string;
                            // A non-null objParam must be a boxed bool; true selects the enabled
                            // text, while false or null selects the disabled text.
                            if( m_objParam != null && (bool)m_objParam == true )
                                m_vmInfo.strContentTitle = this.TryFindResource( @"LAB_SAFE_MODE_SUCCEE_ENABLE_CONTENT" ) as string;
                            else
                                m_vmInfo.strContentTitle = this.TryFindResource( @"LAB_SAFE_MODE_SUCCEE_DISABLE_CONTENT" ) as string;
                        }
                        break;
                    // Any other page result leaves the view model unchanged.
                    default:
                        break;
                }
            }
        }
    }
}
