/*
 * Shows the outcome of a diagnosis, either as a resolution support list backed by an
 * InputResolutionUtil or as a platform spec report backed by a PlatformInfoUtil. A constructor
 * binds a ResultInfoViewModel and calls SetPageViewModel to set the title, content, flags and
 * which result panel is visible. OnPageLoaded then adds one row per supported resolution to the
 * resource-held list and either renders the platform report or applies the current scaler setting
 * to that list. The check box handlers send commands to MainWindow; the scaler one also recomputes
 * every row's status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Security.Cryptography;
using System.Globalization;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// Interaction logic for ResultPage.xaml
    /// </summary>
    public partial class ResultPage : UserControl
    {
        /// <summary>
        /// Owner window, used to read and send UI commands.
        /// </summary>
        MainWindow m_wndParent;
        InputResolutionUtil m_oUtil;
        ViewModel.ResultInfoViewModel m_vmInfo = null;
        /// <summary>
        /// Set only by the object overload when the result is a PlatformInfoUtil; selects the
        /// platform report on load.
        /// </summary>
        PlatformInfoUtil m_oInfoUtil = null;
        /// <summary>
        /// Looks up the list view model from the page's resources each time, so the XAML must
        /// declare it under this key with this type.
        /// </summary>
        internal ViewModel.ResolutionListViewModel ResolutionListViewModel
        {
            get 
            { 
                return this.Resources[ "ResolutionListViewModelDataSource"] as ViewModel.ResolutionListViewModel;
            }
        }
        /// <summary>
        /// This overload has no PlatformInfoUtil, so it is meant for the resolution result pages;
        /// the PC pages read m_oInfoUtil.Device.
        /// </summary>
        public ResultPage( PAGE_RESULT page, MainWindow wndParent, InputResolutionUtil oUtil )
        {
            this.InitializeComponent();
            m_wndParent = wndParent;
            m_oUtil = oUtil;
            m_vmInfo = new ViewModel.ResultInfoViewModel();
            if( m_vmInfo != null )
            {
                this.DataContext = m_vmInfo;
                SetPageViewModel( page );
            }
        }
        /// <summary>
        /// The "as" casts leave a field null unless objResult is that type, and both fields are set
        /// before SetPageViewModel because the PC cases read m_oInfoUtil.
        /// </summary>
        public ResultPage(PAGE_RESULT page, MainWindow wndParent, object objResult )
        {
            this.InitializeComponent();
            m_wndParent = wndParent;
            m_oUtil = objResult as InputResolutionUtil;
            m_oInfoUtil = objResult as PlatformInfoUtil;
            m_vmInfo = new ViewModel.ResultInfoViewModel();
            if (m_vmInfo != null)
            {
                this.DataContext = m_vmInfo;
                SetPageViewModel(page);
            }
        }

        /// <summary>
        /// Each row's first status is three-way: origin support gives SUPPORT, scaled-only support
        /// gives PART_SUPPORT, and neither gives NOT_SUPPORT.
        /// </summary>
        void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            if ( m_oUtil != null )
            {
                List<InputResolutionItem> resolutons = m_oUtil.GetSupportResolutionList();
                foreach ( InputResolutionItem item in resolutons )
                {
                    ViewModel.ResolutionInfoViewModel vmResolution = new ViewModel.ResolutionInfoViewModel();
                    if (item.bSupportOriginSource)
                        vmResolution.eSupportStatus = ViewModel.SUPPORT_STATUS.SUPPORT;
                    else if (item.bSupportScaleredSource)
                        vmResolution.eSupportStatus = ViewModel.SUPPORT_STATUS.PART_SUPPORT;
                    else
                        vmResolution.eSupportStatus = ViewModel.SUPPORT_STATUS.NOT_SUPPORT;
                    vmResolution.bSupportOriginSource = item.bSupportOriginSource;
                    vmResolution.bSupportScaleredSource = item.bSupportScaleredSource;
                    vmResolution.strResolution = item.strResolution;
                    vmResolution.strDownScale = item.strScaleredFrame;
                    // Rows are appended to the existing collection; nothing here clears it first.
                    ResolutionListViewModel.listResolution.Add( vmResolution );
                }
            }

            if (m_vmInfo != null)
            {
                // A platform result takes the report path; otherwise the list is restyled with the
                // scaler state that SetPageViewModel may have read from the parent.
                if (m_oInfoUtil != null)
                {
                    ReportPlatformDiagnosisResult(m_oInfoUtil);
                }
                else
                {
                    ChangeResolutionList(m_vmInfo.bEnableScaler);
                }
            }
        }

        void OnPageUnloaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Sets the strings and flags for one result kind and shows either the speed panel or the
        /// host controller panel, never both.
        /// </summary>
        private void SetPageViewModel( PAGE_RESULT page )
        {
            if( m_vmInfo != null )
            {
                switch( page )
                {
                    case PAGE_RESULT.RESULT_ALL_ALLOW:
                        {
                            m_vmInfo.strTitle = this.TryFindResource( @"LAB_ALL_ALLOW_TITLE" ) as string;
                            m_vmInfo.strContent = this.TryFindResource( @"LAB_ALL_ALLOW_CONTENT" ) as string;
                            // bCanUseScaler is true only for the partial-allow result, the one
                            // case with scaled-only rows worth switching.
                            m_vmInfo.bCanUseScaler = false;
                            m_vmInfo.bIsSupport = true;
                            spHostCtrlResult.Visibility = Visibility.Collapsed;
                            spSpeedResult.Visibility = Visibility.Visible;
                        }
                        break;
                    case PAGE_RESULT.RESULT_PART_ALLOW:
                        {
                            m_vmInfo.strTitle = this.TryFindResource( @"LAB_PART_ALLOW_TITLE" ) as string;
                            m_vmInfo.strContent = this.TryFindResource( @"LAB_PART_ALLOW_CONTENT" ) as string;
                            m_vmInfo.bCanUseScaler = true;
                            m_vmInfo.bIsSupport = true;
                            object objEnableScaler = null;
                            bool bResult = false;
                            // Asks the parent for the stored scaler choice; if the call returns
                            // false, bEnableScaler keeps its default. On success the out value
                            // must be a boxed bool.
                            bResult = m_wndParent.GetCommand( MainWindow.UI_COMMAND.CTRL_ENABLE_SCALER, out objEnableScaler );
                            if( bResult == true )
                            {
                                m_vmInfo.bEnableScaler = (bool)objEnableScaler;
                            }
                            spHostCtrlResult.Visibility = Visibility.Collapsed;
                            spSpeedResult.Visibility = Visibility.Visible;
                        }
                        break;
                    case PAGE_RESULT.RESULT_NOT_SUPPORT:
                        {
                            m_vmInfo.strTitle = this.TryFindResource( @"LAB_NOT_SUPPORT_TITLE" ) as string;
                            m_vmInfo.strContent = this.TryFindResource( @"LAB_NOT_SUPPORT_CONTENT" ) as string;
                            m_vmInfo.bCanUseScaler = false;
                            m_vmInfo.bIsSupport = false;
                            spHostCtrlResult.Visibility = Visibility.Collapsed;
                            spSpeedResult.Visibility = Visibility.Visible;
                        }
                        break;
                    case PAGE_RESULT.RESULT_PC_SUPPORT:
                        // The resource is a format string whose {0} receives the device name.
                        m_vmInfo.strTitle = String.Format(this.TryFindResource(@"LAB_PASS_TITLE") as string, m_oInfoUtil.Device);
                        m_vmInfo.strContent = String.Empty;
                        m_vmInfo.bCanUseScaler = false;
                        m_vmInfo.bIsSupport = true;
                        spSpeedResult.Visibility = Visibility.Collapsed;
                        spHostCtrlResult.Visibility = Visibility.Visible;
                        break;
                    case PAGE_RESULT.RESULT_PC_NOT_SUPPORT:
                        m_vmInfo.strTitle = String.Format(this.TryFindResource(@"LAB_FAIL_TITLE") as string, m_oInfoUtil.Device);
                        m_vmInfo.strContent = String.Empty;
                        m_vmInfo.bCanUseScaler = false;
                        m_vmInfo.bIsSupport = false;
                        spSpeedResult.Visibility = Visibility.Collapsed;
                        spHostCtrlResult.Visibility = Visibility.Visible;
                        break;
                    default:
                        // Unhandled page kinds only log and leave the view model as it was.
                        HCDebug.Log("SetPageViewModel page error!!");
                        break;
                }
            }
        }

        /// <summary>
        /// Checking the box asks the parent window to animate to its large size, and unchecking
        /// asks for the small size.
        /// </summary>
        private void OnClickDisplayListButton(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null && m_wndParent != null)
            {
                if (checkBox.IsChecked.Value == true)
                {
                    m_wndParent.RunCommand(MainWindow.UI_COMMAND.ANI_WND_LARGE);
                }
                else
                {
                    m_wndParent.RunCommand(MainWindow.UI_COMMAND.ANI_WND_SMALL);
                }
            }
        }

        /// <summary>
        /// Stores the choice in the parent first so a later page reads it through GetCommand, then
        /// restyles the rows.
        /// </summary>
        private void OnClickEnableScalerButton(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null && m_wndParent != null)
            {
                if (checkBox.IsChecked.Value == true)
                {
                    m_wndParent.RunCommand(MainWindow.UI_COMMAND.CTRL_ENABLE_SCALER, true);
                    ChangeResolutionList(true);
                }
                else
                {
                    m_wndParent.RunCommand(MainWindow.UI_COMMAND.CTRL_ENABLE_SCALER, false);
                    ChangeResolutionList(false);
                }
            }
        }

        /// <summary>
        /// With the scaler on, a row with only scaled support becomes SUPPORT and shows "→ " plus
        /// its strDownScale. With the scaler off, the three-way status returns and the scaled text
        /// is cleared and hidden.
        /// </summary>
        private void ChangeResolutionList(bool bEnableScaler)
        {
            if (bEnableScaler == true)
            {
                // list support status
                foreach (ViewModel.ResolutionInfoViewModel item in ResolutionListViewModel.listResolution)
                {
                    if (item.bSupportOriginSource || item.bSupportScaleredSource)
                        item.eSupportStatus = ViewModel.SUPPORT_STATUS.SUPPORT;
                    else
                        item.eSupportStatus = ViewModel.SUPPORT_STATUS.NOT_SUPPORT;
                    
                    if (item.bSupportOriginSource == false && item.bSupportScaleredSource == true)
                    {
                        item.strDownScaleFrameRate = "→ " + item.strDownScale;
                        item.bIsShowScaledInfo = true;
                    }
                }
            }
            else
            {
                foreach (ViewModel.ResolutionInfoViewModel item in ResolutionListViewModel.listResolution)
                {
                    if (item.bSupportOriginSource)
                        item.eSupportStatus = ViewModel.SUPPORT_STATUS.SUPPORT;
                    else if (item.bSupportScaleredSource)
                        item.eSupportStatus = ViewModel.SUPPORT_STATUS.PART_SUPPORT;
                    else
                        item.eSupportStatus = ViewModel.SUPPORT_STATUS.NOT_SUPPORT;
                    item.strDownScaleFrameRate = "";
                    item.bIsShowScaledInfo = false;
                }
            }
        }


        /// <summary>
        /// Renders the platform report into text blocks; tbContent is cleared first so the spec
        /// lines are not appended twice. Distinct drops duplicate USBInfo entries by the element
        /// type's default equality.
        /// </summary>
        private void ReportPlatformDiagnosisResult(PlatformInfoUtil oUtil)
        {
            var strResult = string.Empty;
            tbContent.Inlines.Clear();
            var info = oUtil.Info;
            info.USBInfo = info.USBInfo.Distinct().ToList();

            // "\r" ends each line inside the TextBlock inlines.
            string strSpecFormat = "{0} {1} GB\r";
            // strMemory must parse as an invariant-culture number. Values strictly between 0 and 1
            // GB are shown in MB, so "0.5" becomes 0.5 * 1024 = 512, the text "512" and the "MB"
            // format; other values keep the GB format.
            if (Convert.ToDouble(info.PCInfo.strMemory, CultureInfo.InvariantCulture) > 0.0 && Convert.ToDouble(info.PCInfo.strMemory, CultureInfo.InvariantCulture) < 1)
            {
                info.PCInfo.strMemory = String.Format("{0}", (long)(Convert.ToDouble(info.PCInfo.strMemory, CultureInfo.InvariantCulture) * 1024.0));
                strSpecFormat = "{0} {1} MB\r";
            }

            // System Spec
            tbSubTitle.Text = this.TryFindResource(@"LAB_SYSTEM_INFO") as string;
            strResult = this.TryFindResource(@"LAB_PLATFORM") as string;
            tbContent.Inlines.Add(string.Format("{0} {1}\r", strResult, info.PCInfo.strPlatform));
            strResult = this.TryFindResource(@"LAB_PROCESSOR") as string;
            tbContent.Inlines.Add(string.Format("{0} {1}\r", strResult, info.PCInfo.strProcessor));
            strResult = this.TryFindResource(@"LAB_GRAPHICS_CARD") as string;
            tbContent.Inlines.Add(string.Format("{0} {1}\r", strResult, info.PCInfo.strGraphicsCard));
            strResult = this.TryFindResource(@"LAB_MEMORY") as string;
            tbContent.Inlines.Add(string.Format(strSpecFormat, strResult, info.PCInfo.strMemory));

            // Scoring Result
            var ePCResult = oUtil.PCResult;
            // ALL_ALLOW gets the pass title; PART_ALLOW and NOT_SUPPORT both get the fail title
            // with different conclusion text.
            switch (ePCResult)
            {
                case COMPARE_RESULT.ALL_ALLOW:
                    SetPageViewModel(PAGE_RESULT.RESULT_PC_SUPPORT);
                    strResult = this.TryFindResource(@"LAB_1080P_CONCLUSTION") as string;
                    // When dProcessorPoint is below 7500, a second line naming the device is
                    // appended to the conclusion.
                    if (info.PCInfo.dProcessorPoint < 7500)
                    {
                        strResult += "\r" + string.Format(this.TryFindResource(@"LAB_1080P_NEED_WITH_DISPLAYCARD") as string, oUtil.Device);
                    }
                    // string.Format fills {0} in the conclusion with the device name; the appended
                    // line is already formatted.
                    tbConclusion.Text = string.Format(strResult, oUtil.Device) + "\r";
                    break;
                case COMPARE_RESULT.PART_ALLOW:
                    SetPageViewModel(PAGE_RESULT.RESULT_PC_NOT_SUPPORT);
                    strResult = this.TryFindResource(@"LAB_720P_CONCLUSTION") as string;
                    tbConclusion.Text = string.Format(strResult, oUtil.Device) + "\r";
                    break;
                case COMPARE_RESULT.NOT_SUPPORT:
                    SetPageViewModel(PAGE_RESULT.RESULT_PC_NOT_SUPPORT);
                    strResult = (this.TryFindResource(@"LAB_OTHER_CONCLUSTION") as string) + "\r";
                    // Regex.Split includes captured groups, numbered prefix, web, postfix. For
                    // "A{B}C\r" it returns ["", "A", "B", "C\r", ""], so index 1 is the text
                    // before the braces and index 3 the text after. The resource must contain a
                    // {...} part or index 1 and 3 are out of range.
                    Regex rg = new Regex(@"(?<prefix>.*)\{(?<web>.*)\}(?<postfix>.*)");
                    string[] strRet = rg.Split(strResult);
                    tbConclusion.Inlines.Add(new Run(strRet[1]));
                    strResult = this.TryFindResource(@"LAB_SPEC_LINK") as string;
                    // The braced part is replaced by a clickable hyperlink labeled from
                    // LAB_SPEC_LINK.
                    Hyperlink link = new Hyperlink(new Run(strResult));
                    link.Foreground = new SolidColorBrush(Color.FromRgb(34, 111, 246));  
                    link.Click += (o, e) =>
                    {
                        // Hands the device-specific URL to Process.Start to open it.
                        Process.Start(GetSpecificationsLink(oUtil.Device));
                    };
                    tbConclusion.Inlines.Add(link);
                    tbConclusion.Inlines.Add(new Run(strRet[3]));
                    break;
                default:
                    break;
            }
            HCDebug.Log("ePCResult: {0}", ePCResult);

            // Report
            strResult = this.TryFindResource(@"LAB_HOST_CTRL_INFO") as string;
            // The {0} in the heading receives the USB entry count after duplicates are removed.
            tbSubTitle2.Text = String.Format(strResult, info.USBInfo.Count);
            tbContent2.Inlines.Add(oUtil.Report);
        }

        /// <summary>
        /// Returns the spec page for the device names matched by a case-sensitive string.Compare,
        /// and the site root for any other name.
        /// </summary>
        private string GetSpecificationsLink(string strDevice)
        {
            if (string.Compare(strDevice, "CV710") == 0)
            {
                return "http://capture.example/game_capture/extremecap_u3/purchasing";
            }
            else if (string.Compare(strDevice, "GC550") == 0)
            {
                return "http://capture.example/products/live_gamer_series/live_gamer_extreme/specification";
            }
            else
            {
                return "http://capture.example";
            }
        }
    }
}
