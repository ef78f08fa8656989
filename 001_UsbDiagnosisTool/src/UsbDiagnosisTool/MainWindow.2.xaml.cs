/*
 * Runs the main window of a USB diagnosis wizard. It puts one page control at a time into
 * ContentCtrl, plays storyboard animations, and decides each click's next step from the page type
 * and result recorded in m_structPageInfo. A diagnosis run finds a single device on USB 3, starts
 * a speed test through Controllayer.Api and plays a frame-by-frame loading animation. The test's
 * end arrives as OnDiagnosisStopEvent; it is moved onto the UI thread, mapped to a result category
 * and shown on the result page. The window also gathers host-controller details from the registry,
 * platform details from Api calls, and a hardware-encoder value from a native library.
 * m_vmInfo.bEnableUI is switched off while a run is busy and back on when it finishes or fails; it
 * also gates window dragging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using NativeUsbLib;
using System.Management;
using HCControlLibrary;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Management.Instrumentation;
using System.Windows.Threading;
using UsbDiagnosisTool.Controllayer;

namespace UsbDiagnosisTool
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Bytes in one binary gigabyte (1024 cubed). It is a long so that the product does not
        /// overflow int.
        /// </summary>
        private const long GB = 1024L * 1024L * 1024L;
        #region Member param
        /// <summary>
        /// View model set as the window's DataContext. Its bEnableUI flag gates dragging and is
        /// switched off and on around a run; its strCircleTipText holds the label under the circle
        /// button.
        /// </summary>
        public ViewModel.MainWindowViewModel m_vmInfo;
        #region Property
        /// <summary>
        /// Diagnosis mode chosen elsewhere. NONE sends the tool-selection Next click to the welcome
        /// direction page; any other value runs the platform check there instead. SAFE and OTHER
        /// also pick branches in OnClickNext and OnClickDiagnosisAgain.
        /// </summary>
        private DIAGNOSIS_MODE m_eDiagnosisMode = DIAGNOSIS_MODE.NONE;
        public DIAGNOSIS_MODE eDiagnosisMode
        {
            get { return m_eDiagnosisMode; }
            set { m_eDiagnosisMode = value; }
        }

        /// <summary>
        /// Device name passed to the platform check. Only a case-insensitive match with "GC550"
        /// makes the welcome page's Next run the speed test directly; any other name goes to mode
        /// selection.
        /// </summary>
        private string m_strDiagnosisDevice = "GC550";
        public string strDiagnosisDevice
        {
            get { return m_strDiagnosisDevice; }
            set { m_strDiagnosisDevice = value; }
        }

        /// <summary>
        /// Page shown now and the result it was opened with. SwitchPage writes it only when it
        /// really swaps the content, and OnClickNext reads it to pick the next step. It is a public
        /// field rather than a property, so its members are assigned in place.
        /// </summary>
        public PageInfo m_structPageInfo = new PageInfo();
        public struct PageInfo
        {
            public PAGE_TYPE eType;
            public PAGE_RESULT eResult;
        }
        #endregion
        #endregion

        #region Animation Storyboard
        /// <summary>
        /// Loading storyboard. PlayLoadingAnimation builds it on first use and reuses it on every
        /// later run.
        /// </summary>
        public Storyboard m_sbAnimation = null;
        #endregion

        #region Enum
        public enum PAGE_TYPE
        {
            NONE = 0,
            DIRECTION_PAGE = 1,
            RESULT_PAGE = 2,
            SAFE_MODE_PAGE = 3,
            MODE_SELECTION_PAGE = 4,
            TOOL_SELECTION_PAGE = 5
        }

        public enum UI_COMMAND
        {
            ANI_WND_LARGE = 0,
            ANI_WND_SMALL = 1,
            CTRL_ENABLE_SCALER = 2,
            CTRL_ENABLE_SAFE_MODE = 3,
        }

        public enum ANIMATION_TYPE
        {
            CIRCLE_DOWN = 0,
            CIRCLE_UP = 1,
            WINDOW_LARGE = 2,
            WINDOW_SMALL = 3,
            CIRCLE_DOWN_EX = 4,
            CIRCLE_UP_EX = 5,
        }

        /// <summary>
        /// Wraps a Device for a tree of USB nodes. The node list holds the child nodes under a hub.
        /// The parameterless constructor leaves Device null.
        /// </summary>
        public class UsbTreeNode
        {
            private Device m_Device;
            public Device Device
            {
                get
                {
                    return m_Device;
                }
            }

            public UsbTreeNode()
            {

            }
            public UsbTreeNode(Device device)
            {
                m_Device = device;
            }

            //Add Node for hub device
            public List<UsbTreeNode> node = new List<UsbTreeNode>();
        }

        public enum DIAGNOSIS_MODE
        {
            NONE = 0,
            STANDARD = 1,
            SAFE = 2,
            OTHER = 3,
        }
        #endregion

        #region Control library api
        /// <summary>
        /// Native call whose integer result GetPCInfo compares against fixed thresholds to pick the
        /// hardware-encoder value.
        /// </summary>
        [DllImport("DisplayCardDetect.dll")]
        public static extern int GetAvailableHwEncoder();
        #endregion

        /// <summary>
        /// After the XAML is built, a new view model becomes the DataContext, so bindings resolve
        /// against m_vmInfo from the start.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            #region Create View model
            m_vmInfo = new ViewModel.MainWindowViewModel();
            if (null != m_vmInfo)
            {
                DataContext = m_vmInfo;
            }
            #endregion
        }

        #region Override
        /// <summary>
        /// Opens on the tool-selection page and subscribes to the diagnosis-stop event. The window
        /// title then gets " ver:" and the running assembly's version.
        /// </summary>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            SwitchPage(PAGE_TYPE.TOOL_SELECTION_PAGE);

            Controllayer.Api.OnDiagnosisStopEvent += new OnDiagnosisStop(Controllayer_OnDiagnosisStopEvent);
            #region version
            TitleVersion.Text = " ver:" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            #endregion
        }

        /// <summary>
        /// A new delegate built on the same target and method compares equal to the one added in
        /// window_Loaded, so this removes that subscription.
        /// </summary>
        private void window_Unloaded(object sender, RoutedEventArgs e)
        {
            Controllayer.Api.OnDiagnosisStopEvent -= new OnDiagnosisStop(Controllayer_OnDiagnosisStopEvent);
        }

        /// <summary>
        /// Lets the user drag the borderless window with the left button, but not while a run has
        /// the UI disabled. A null view model allows dragging.
        /// </summary>
        private void OnMouseLBDown(object sender, MouseButtonEventArgs e)
        {
            if (m_vmInfo != null && !m_vmInfo.bEnableUI)
            {
                return;
            }
            this.DragMove();
        }
        #endregion

        #region Diagnosis stop
        /// <summary>
        /// May be raised off the UI thread, so all work is queued on the Dispatcher.
        /// InputResolutionUtil turns the average rate into a comparison result. PART_ALLOW and
        /// NOT_SUPPORT map to their page results, and anything else maps to RESULT_ALL_ALLOW. The
        /// UI is re-enabled only outside command mode. The util object is passed on as the result
        /// page's parameter.
        /// </summary>
        public void Controllayer_OnDiagnosisStopEvent(object senter, long lAverageRate)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                InputResolutionUtil resolutionUtil = new InputResolutionUtil(lAverageRate);
                PAGE_RESULT eResult = PAGE_RESULT.RESULT_ALL_ALLOW;
                switch (resolutionUtil.CompareResult)
                {
                    case COMPARE_RESULT.PART_ALLOW:
                        eResult = PAGE_RESULT.RESULT_PART_ALLOW;
                        break;

                    case COMPARE_RESULT.NOT_SUPPORT:
                        eResult = PAGE_RESULT.RESULT_NOT_SUPPORT;
                        break;

                    case COMPARE_RESULT.ALL_ALLOW:
                    default:
                        eResult = PAGE_RESULT.RESULT_ALL_ALLOW;
                        break;
                }

                RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);
                if (null != m_vmInfo && !Singleton.oCommandController.bIsCommandMode)
                {
                    m_vmInfo.bEnableUI = true;
                }
                SwitchPage(PAGE_TYPE.RESULT_PAGE, eResult, resolutionUtil);
                SetShowCircleButton(btnDiagnosisAgain);
            }));
        }
        #endregion

        #region Command api
        /// <summary>
        /// Plays the window resize animations or forwards the scaler flag to the control layer. For
        /// CTRL_ENABLE_SCALER, obj must be a boxed bool, or the cast throws. CTRL_ENABLE_SAFE_MODE
        /// does nothing here.
        /// </summary>
        public void RunCommand(UI_COMMAND eCommand, object obj = null)
        {
            switch (eCommand)
            {
                case UI_COMMAND.ANI_WND_LARGE:
                    RunAnimation(ANIMATION_TYPE.WINDOW_LARGE);
                    break;

                case UI_COMMAND.ANI_WND_SMALL:
                    RunAnimation(ANIMATION_TYPE.WINDOW_SMALL);
                    break;

                case UI_COMMAND.CTRL_ENABLE_SCALER:
                    Controllayer.Api.SetEnableScaler((bool)obj);
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Reads a setting from the control layer into refobj as a boxed bool and returns whether
        /// the read worked. If the read fails, refobj keeps its old value. An unhandled command
        /// sets refobj to null and returns false.
        /// </summary>
        public bool GetCommand(UI_COMMAND eCommand, ref object refobj)
        {
            bool bRet = false;
            switch (eCommand)
            {
                case UI_COMMAND.CTRL_ENABLE_SCALER:
                    {
                        bool bEnableScaler = false;
                        bRet = Controllayer.Api.GetEnableScaler(ref bEnableScaler);
                        if (bRet)
                        {
                            refobj = bEnableScaler;
                        }
                    }
                    break;

                case UI_COMMAND.CTRL_ENABLE_SAFE_MODE:
                    {
                        bool bEnableSafeMode = false;
                        bRet = Controllayer.Api.GetSafeMode(ref bEnableSafeMode);
                        if (bRet)
                        {
                            refobj = bEnableSafeMode;
                        }
                    }
                    break;

                default:
                    refobj = null;
                    break;
            }
            return bRet;
        }
        #endregion

        #region Animation
        /// <summary>
        /// Looks up a storyboard by resource key and starts it with this window as the containing
        /// object, so names in the storyboard resolve against the window. FindResource throws if a
        /// key is missing. An unknown type starts nothing.
        /// </summary>
        public void RunAnimation(ANIMATION_TYPE eType)
        {
            Storyboard sbTemp = null;
            switch (eType)
            {
                case ANIMATION_TYPE.CIRCLE_DOWN:
                    {
                        sbTemp = FindResource("Storyboard_CircleBackgroundDown") as Storyboard;
                    }
                    break;

                case ANIMATION_TYPE.CIRCLE_UP:
                    {
                        sbTemp = FindResource("Storyboard_CircleBackgroundUp") as Storyboard;
                    }
                    break;

                case ANIMATION_TYPE.WINDOW_LARGE:
                    {
                        sbTemp = FindResource("Storyboard_WindowToLarge") as Storyboard;
                    }
                    break;

                case ANIMATION_TYPE.WINDOW_SMALL:
                    {
                        sbTemp = FindResource("Storyboard_WindowToSmall") as Storyboard;
                    }
                    break;

                case ANIMATION_TYPE.CIRCLE_DOWN_EX:
                    {
                        sbTemp = FindResource("Storyboard_SelectionModeBGDown") as Storyboard;
                    }
                    break;

                case ANIMATION_TYPE.CIRCLE_UP_EX:
                    {
                        sbTemp = FindResource("Storyboard_SelectionModeBGUp") as Storyboard;
                    }
                    break;
                default:
                    break;
            }

            if (null != sbTemp)
            {
                sbTemp.Begin(this);
            }
        }
        #endregion

        #region Switch Page
        /// <summary>
        /// Switch to another page;
        /// </summary>
        /// <param name="eType">Page type</param>
        /// <param name="pageResult">Page result</param>
        /// <param name="objParam">parameter</param>
        public void SwitchPage(PAGE_TYPE eType, PAGE_RESULT pageResult = PAGE_RESULT.NONE, object objParam = null)
        {
            // Each call builds a new page instance, so a page's state is not kept when the user
            // leaves and comes back.
            UserControl ucTemp = null;
            switch (eType)
            {
                case PAGE_TYPE.TOOL_SELECTION_PAGE:
                    {
                         ucTemp = new ToolSelectionPage(this);
                    }
                    break;

                case PAGE_TYPE.DIRECTION_PAGE:
                    {
                       
                        ucTemp = new DirectionPage(pageResult, this, objParam);
                    }
                    break;

                case PAGE_TYPE.RESULT_PAGE:
                    {
                        // In command mode, the result page is built only when the command
                        // controller asks for the result to be shown. Otherwise ucTemp stays null,
                        // so the current page and m_structPageInfo stay as they were.
                        if (Singleton.oCommandController.bIsCommandMode)
                        {
                            if (Singleton.oCommandController.IsNeedPresentResult(objParam))
                            {
                                ucTemp = new ResultPage(pageResult, this, objParam);
                            }
                        }
                        else
                        {
                            ucTemp = new ResultPage(pageResult, this, objParam);
                        }
                    }

                    break;
                case PAGE_TYPE.MODE_SELECTION_PAGE:
                    ucTemp = new ModeSelectionPage(this);
                    break;

                case PAGE_TYPE.SAFE_MODE_PAGE:
                    {
                        ucTemp = new SafeModePage(this);
                    }
                    break;


                default:
                    break;
            }

            // Content and page info change together. When no page is built, such as for NONE,
            // OnClickNext still sees the earlier page type.
            if (null != ucTemp)
            {
                ContentCtrl.Content = ucTemp;
                m_structPageInfo.eType = eType;
                m_structPageInfo.eResult = pageResult;
            }
        }
        #endregion

        /// <summary>
        /// Builds the loading storyboard once: 125 key frames, for i from 1 to 125, each swapping
        /// imgLoading's Source to the PNG named by i padded to four digits, at 33 ms times i. For
        /// example, frame 2 shows diagnosis_loading_0002.png at 66 ms, and the last frame falls at
        /// 4125 ms.
        /// </summary>
        private void PlayLoadingAnimation()
        {
            if (null == m_sbAnimation)
            {
                m_sbAnimation = new Storyboard();
                ObjectAnimationUsingKeyFrames animImage = new ObjectAnimationUsingKeyFrames();
                for (int i = 1; i < 126; i++)
                {
                    string str = string.Format("pack://application:,,,/Resource/Loading/diagnosis_loading_{0}.png", i.ToString("D4"));
                    BitmapImage bimage = new BitmapImage(new Uri(str));
                    if (null != bimage)
                    {
                        DiscreteObjectKeyFrame frame = new DiscreteObjectKeyFrame(bimage, TimeSpan.FromMilliseconds(33 * i));
                        animImage.KeyFrames.Add(frame);
                    }
                }

                m_sbAnimation.Children.Add(animImage);
                Storyboard.SetTarget(animImage, imgLoading);
                Storyboard.SetTargetProperty(animImage, new PropertyPath(Image.SourceProperty));

            }

            // The Completed handler is added on each play and removed in AnimationCompleted, so it
            // fires once per run. The Next button and both circle tip texts are hidden while the
            // animation plays.
            if (null != m_sbAnimation)
            {
                m_sbAnimation.Completed += AnimationCompleted;
                this.btnNext.Visibility = System.Windows.Visibility.Hidden;

                xTextCircleTip.Visibility = System.Windows.Visibility.Hidden;
                xTextBigCircleTip.Visibility = System.Windows.Visibility.Hidden;
                m_sbAnimation.Begin(this);
            }
        }

        void AnimationCompleted(object sender, EventArgs e)
        {
            // The sender is the storyboard's clock, so the handler is taken off the storyboard
            // itself.
            Storyboard sb = m_sbAnimation;
            if (null != sb)
            {
                sb.Completed -= AnimationCompleted;
                sb.Stop();
                sb.Remove();
            }
        }

        /// <summary>
        /// Searches every instance under the PCI enum key for one whose Driver value equals the
        /// given driver key. Each HardwareID found, as a multi-string or a single string, is
        /// upper-cased and stripped of "PCI\" before being passed to the host-controller lookup
        /// with the same Info. Once Info has a known manufacturer, the method returns true. It also
        /// returns true after a full scan with no match, and false only when an exception escapes
        /// to the outer catch.
        /// </summary>
        private bool CheckUSBInfoByPCI(ref USB_INFO Info,
          string _strDriverKey, string _PnpID)
        {
            try
            {
                Microsoft.Win32.RegistryKey CurrentKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\PCI\\", false);
                foreach (string strHubDeviceId in CurrentKey.GetSubKeyNames())
                {
                    foreach (string strSubPath in CurrentKey.OpenSubKey(strHubDeviceId).GetSubKeyNames())
                    {
                        string strTempdriverkey = "";
                        try
                        {
                            // A missing Driver value gives null, and its ToString throws. The
                            // empty catch then leaves the key as "", so the instance is skipped
                            // unless the searched key is empty too.
                            strTempdriverkey = CurrentKey.OpenSubKey(strHubDeviceId).OpenSubKey(strSubPath).GetValue("Driver").ToString();
                        }
                        catch { }
                        if (_strDriverKey == strTempdriverkey)
                        {
                            string[] strHardwareID = CurrentKey.OpenSubKey(strHubDeviceId).OpenSubKey(strSubPath).GetValue("HardwareID") as string[];
                            string strHardwareID2 = CurrentKey.OpenSubKey(strHubDeviceId).OpenSubKey(strSubPath).GetValue("HardwareID") as string;

                            if (strHardwareID != null && strHardwareID.Length > 0)
                            {
                                // The lookup runs for every entry in turn, and the manufacturer is
                                // checked only after the loop. Info therefore reflects the last
                                // entry's lookup.
                                foreach (string item in strHardwareID)
                                {
                                    _PnpID = item.ToUpper().Replace("PCI\\", "");
                                    Api.GetUsb3HostCtrlInfo(0, ref Info, false, _PnpID);
                                }
                            }
                            else if (!string.IsNullOrEmpty(strHardwareID2))
                            {
                                _PnpID = strHardwareID2.ToUpper().Replace("PCI\\", "");
                                Api.GetUsb3HostCtrlInfo(0, ref Info, false, _PnpID);
                            }
                            if (Info.eManufacturer != HOST_CTRL_MFG.Unknown)
                            {
                                return true;
                            }
                        }
                    }
                }

                return true;
            }
            catch
            {

            }
            return false;
        }

        #region Method
        #region Detect usb controller
        /// <summary>
        /// Shows the host-controller checking page, then looks at each controller that has a hub
        /// whose DevicePath contains "ROOT_HUB30". Each one's details are read from its
        /// Control\Class registry key and identified by its MatchingDeviceId. Identified
        /// controllers are appended to listUsbInfo. The return value is the lookup result for the
        /// last such controller, or false if there were none or an exception stopped the loop.
        /// </summary>
        public bool GetU3HostCtrl(ref List<USB_INFO> listUsbInfo)
        {
            SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.PAGE_HOSTCTRL_CHECK);
            bool bRet = false;
            try
            {
                UsbBus UsbBus1 = new UsbBus();

                foreach (UsbController oUsbCtrl in UsbBus1.Controller)
                {
                    bool isXhci = false;
                    foreach (UsbHub Hub in oUsbCtrl.Hubs)
                    {
                        if (Hub.DevicePath.Contains("ROOT_HUB30"))
                        {
                            isXhci = true;
                            break;
                        }
                    }
                    if (isXhci)
                    {
                        // If this key is null, every GetValue below throws NullReferenceException.
                        // Each is caught and logged, so the caption, date and version fields stay
                        // as they were and strDevId stays "".
                        Microsoft.Win32.RegistryKey CurrentKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Class\\" + oUsbCtrl.DriverKey, false);
                        USB_INFO USBinfo = new USB_INFO();
                        
                        if (null == CurrentKey)
                        {
                            HCDebug.Log("[GetU3HostCtrl]: RegistryKey == null");
                        }

                        // Caption priority is the controller's Name, then its DeviceDescription,
                        // then the registry ProviderName.
                        if (!String.IsNullOrEmpty(oUsbCtrl.Name))
                        {
                            USBinfo.strCaption = oUsbCtrl.Name;
                        }
                        else if (!String.IsNullOrEmpty(oUsbCtrl.DeviceDescription))
                        {
                            USBinfo.strCaption = oUsbCtrl.DeviceDescription;
                        }
                        else
                        {
                            try
                            {
                                USBinfo.strCaption = CurrentKey.GetValue("ProviderName") as string;
                            }
                            catch
                            {
                                HCDebug.Log("[GetU3HostCtrl]: RegistryKey[ProviderName] error");
                            }
                        }

                        USBinfo.strCurrentVersionDate = "";
                        try
                        {
                            USBinfo.strCurrentVersionDate = CurrentKey.GetValue("DriverDate") as string;
                        }
                        catch
                        {
                            HCDebug.Log("[GetU3HostCtrl]: RegistryKey[DriverDate] error");
                        }
                        

                        USBinfo.strDriverVersion = "";
                        try
                        {
                            USBinfo.strDriverVersion = CurrentKey.GetValue("DriverVersion") as string;
                        }
                        catch
                        {
                            HCDebug.Log("[GetU3HostCtrl]: RegistryKey[DriverVersion] error");
                        }

                        string strDevId = "";
                        try
                        {
                            strDevId = CurrentKey.GetValue("MatchingDeviceId") as string;
                        }
                        catch
                        {
                            HCDebug.Log("[GetU3HostCtrl]: RegistryKey[MatchingDeviceId] error");
                        }
                        if (null != CurrentKey)
                        {
                            CurrentKey.Close();
                        }
                       
                        // Matches the form CheckUSBInfoByPCI uses: upper-case, then remove "PCI\".
                        // For example, "pci\ven_x&dev_y" becomes "VEN_X&DEV_Y".
                        if (!string.IsNullOrEmpty(strDevId))
                        {
                            strDevId = strDevId.ToUpper().Replace("PCI\\", "");
                        }
                        bRet = Api.GetUsb3HostCtrlInfo(0, ref USBinfo, false, strDevId);
                        // A controller the lookup identifies is added at once. For any other, the
                        // registry scan in CheckUSBInfoByPCI below decides whether it is added.
                        if (USBinfo.eManufacturer == HOST_CTRL_MFG.Unknown)
                        {
                            CheckUSBInfoByPCI(ref USBinfo, oUsbCtrl.DriverKey, strDevId);
                            if (USBinfo.eManufacturer != HOST_CTRL_MFG.Unknown)
                            {
                                listUsbInfo.Add(USBinfo);
                            }
                        }
                        else
                        {
                            listUsbInfo.Add(USBinfo);
                        }


                    }
                }

            }
            catch
            {

            }
            return bRet;
        }
        #endregion

        #region Detect PC information
        /// <summary>
        /// Fills PCInfo with platform, processor, graphics card, hardware-encoder and memory
        /// values, and always returns true. Api failures only leave fallback values in place.
        /// </summary>
        public bool GetPCInfo(ref PC_INFO PCInfo)
        {
            string strTemp = string.Empty;
            
                bool Result = false;

                // Portable, Laptop, Notebook and SubNotebook chassis count as a laptop. Any other
                // chassis is still counted as one if either battery class query succeeds.
                // Otherwise the platform is the chassis enum's name.
                ChassisTypes eTemp = Api.GetCurrentChassisType();
                if (ChassisTypes.Portable == eTemp || ChassisTypes.Laptop == eTemp 
                    || ChassisTypes.Notebook == eTemp || ChassisTypes.SubNotebook == eTemp)
                {
                    Result = true;
                }
                else
                {
                    // strTemp goes in as the property name, and the code then reads it back as the
                    // value found.
                    strTemp = "Name";
                    Result = Api.GetPCInfo("Win32_Battery", ref strTemp, true);
                    if (!Result)
                    {
                        Result = Api.GetPCInfo("Win32_PortableBattery", ref strTemp, true);
                    }
                }

                if (Result)
                {
                    PCInfo.strPlatform = "Laptop";
                }
                else
                {
                    PCInfo.strPlatform = eTemp.ToString();
                }

                // processor
                strTemp = "Name";
                // The success flag of this call is ignored, so strProcessor gets whatever strTemp
                // holds afterwards.
                Api.GetPCInfo("Win32_Processor", ref strTemp, false);
                PCInfo.strProcessor = strTemp.ToString();

                // gpu
                strTemp = "";
                List<string> strTempList = new List<string>();
                // The display card call comes first. If it fails, the Description of
                // Win32_DisplayConfiguration is tried, and if that fails too, the card is left as
                // "".
                if (!Api.GetPCDisplayCardInfo(ref strTempList, ref strTemp))
                {
                    strTemp = "Description";
                    if (!Api.GetPCInfo("Win32_DisplayConfiguration", ref strTemp, false))
                    {
                        strTemp = "";
                    }
                }
                PCInfo.strGraphicsCard = strTemp;

                int result = 0;
                result = GetAvailableHwEncoder();
                // Checked from the highest threshold down, so the first match wins. For example,
                // 0x12 gives NVIDIA, 0x9 gives AMD and 0x5 gives QSV. Values from 1 to 3 and
                // negative values match no branch and leave eSupportHWEncode unchanged.
                if (result >= 0x10)
                {
                    PCInfo.eSupportHWEncode = HWENCODE.NVIDIA;
                }
                else if (result >= 0x8)
                {
                    PCInfo.eSupportHWEncode = HWENCODE.AMD;
                }
                else if (result >= 0x4)
                {
                    PCInfo.eSupportHWEncode = HWENCODE.QSV;
                }
                else if (result == 0)
                {
                    PCInfo.eSupportHWEncode = HWENCODE.NOTSUPPORT;
                }
                HCDebug.Log("nSupportLabel:\t{0}", result);

                // memory
                long lValue = 0;
                Api.GetInstallTotalMemory(ref lValue);
                // The division is done in double, so the size keeps its fraction. For example,
                // 9126805504 bytes gives 8.5.
                double dTemp = (double)lValue / GB;
                PCInfo.strMemory = dTemp.ToString();

                return true;
           
        }

        /// <summary>
        /// Shows a MessageLoadingBox that gathers platform info for strDevice and wraps the result
        /// in a PlatformInfoUtil. The box is centred on the application's main window when that
        /// window is visible, and on the screen otherwise.
        /// </summary>
        public PlatformInfoUtil DiagnosisPlatform(string strDevice)
        {
            PlatformInfo PInfo = new PlatformInfo();

            MessageLoadingBox MsgLBox = new MessageLoadingBox(strDevice);
            if (null != System.Windows.Application.Current.MainWindow
                && System.Windows.Visibility.Visible == System.Windows.Application.Current.MainWindow.Visibility)
            {
                MsgLBox.Owner = System.Windows.Application.Current.MainWindow;
                MsgLBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                MsgLBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

             PInfo = MsgLBox.Show_GettingInfo();

             return new PlatformInfoUtil(strDevice, PInfo);
        }
        #endregion

        #region Detect GrabberBox
        /// <summary>
        /// Runs a fixed chain of checks: initialise, exactly one device, connected on USB 3. Each
        /// failure shows its own error direction page and returns false. A count of zero after a
        /// successful initialise also shows ERR_MULTI_DEVICE. The PnP ID, port and full name come
        /// back through the ref parameters.
        /// </summary>
        public bool DetectDevice(ref string strPnpID, ref uint unPort, ref string refstrFullName)
        {
            SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.PAGE_DEVICE_DETECTING);

            bool bRet = false;

            // Check the number of device and initilize
            bRet = Api.InitilizeDevice();
            if (!bRet)
            {
                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_NO_DEVICE);
                return false;
            }

            // Check device number
            uint unDeviceNumber = 0;
            bRet = Api.GetDeviceNumber(ref unDeviceNumber);
            if (!bRet || 1 != unDeviceNumber)
            {
                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_MULTI_DEVICE);
                return false;
            }

            // Check USB type
            bool bIsUsb3 = false;
            bRet = Api.GetIsConnectOnUsb3(ref bIsUsb3);
            if (!bRet || !bIsUsb3)
            {
                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_INCORRECT_USB_TYPE);
                return false;
            }

            // Device connect port
            bRet = Api.GetDevicePnpID(ref strPnpID);
            // bRet is overwritten by the occupancy check next. The returned value is therefore
            // that check's result, and false also shows ERR_DEVICE_OCCUPY.
            bRet = Api.GetDeviceUsbPort(strPnpID, ref unPort, ref refstrFullName);

            bRet = Api.GetIsDeviceOccupy();
            if (!bRet)
            {
                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_DEVICE_OCCUPY);
            }

            HCDebug.Log("-Detect Time");
            return bRet;
        }
        #endregion

        #endregion

        #region Event

        /// <summary>
        /// Back to selection page
        /// </summary>
        private void OnClickBackButton(object sender, RoutedEventArgs e)
        {
            // Returns to mode selection and hides the back link that the safe-mode step showed.
            SwitchPage(PAGE_TYPE.MODE_SELECTION_PAGE);
            gridBackToSelectMode.Visibility = System.Windows.Visibility.Hidden;
        }
        
        /// <summary>
        /// In command mode, a command-mode thread that is still running is aborted and the whole
        /// application is shut down. Otherwise only this window closes.
        /// </summary>
        private void OnClickCloseWindow(object sender, RoutedEventArgs e)
        {
            if (Singleton.oCommandController.bIsCommandMode)
            {
                if (null != Singleton.oCommandController.tCommandModeThread && Singleton.oCommandController.tCommandModeThread.IsAlive)
                {
                    Singleton.oCommandController.tCommandModeThread.Abort();
                }
                System.Windows.Application.Current.Shutdown();
            }
            else
            {
                this.Close();
            }       
        }

        private void OnClickMinimizeWindow(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }
        /// <summary>
        /// Handles the circle Next button by dispatching on the current page type. On a direction
        /// page, it acts only when that page was opened with PAGE_WELLCOME, so error and
        /// information pages ignore Next. A successful speed test start shows the diagnosis page
        /// and the loading animation. A failed device detection or test start drops the circle
        /// background and re-enables the UI, and the result itself arrives later through
        /// OnDiagnosisStopEvent.
        /// </summary>
        public void OnClickNext(object sender, RoutedEventArgs e)
        {
            switch (m_structPageInfo.eType)
            {
                case PAGE_TYPE.TOOL_SELECTION_PAGE:
                    {
                        if (Singleton.oCommandController.bIsCommandMode && null != m_vmInfo)
                        {
                            m_vmInfo.bEnableUI = false;
                        }
                        if (eDiagnosisMode == DIAGNOSIS_MODE.NONE)
                        {
                            SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.PAGE_WELLCOME);
                        }
                        else
                        {
                            // Any mode other than NONE skips device detection. The platform check
                            // result is shown straight away with the diagnose-again button.
                            PlatformInfoUtil platformInfoUtil = DiagnosisPlatform(strDiagnosisDevice);

                            SwitchPage(PAGE_TYPE.RESULT_PAGE, PAGE_RESULT.RESULT_PLATFORM, platformInfoUtil);
                            RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);
                            SetShowCircleButton(btnDiagnosisAgain);
                        }
                    }
                    break;

                case PAGE_TYPE.DIRECTION_PAGE:
                    if (m_structPageInfo.eResult.Equals(PAGE_RESULT.PAGE_WELLCOME))
                    {
                        string strPnpID = "";
                        uint unPort=0;
                        string strFullname = "";
                        bool bRet = DetectDevice(ref strPnpID, ref unPort, ref strFullname);
                        if (bRet)
                        {
                            if (strDiagnosisDevice.Equals("GC550",StringComparison.OrdinalIgnoreCase))
                            {
                                bRet = Api.RunUsbSpeedTest(true, strPnpID, unPort);
                                if (!bRet)
                                {
                                    SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_DEVICE_OCCUPY);
                                }                                
                                else
                                {
                                    SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.PAGE_DIAGNOSIS);
                                   
                                    // In this branch, the loading animation is queued on the
                                    // Dispatcher instead of being started inline.
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        PlayLoadingAnimation();
                                    }));
                                }

                              
                                if (!bRet)
                                {
                                    RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);
                                    if (null != m_vmInfo)
                                    {
                                        m_vmInfo.bEnableUI = true;
                                    }
                                }

                            }
                            else
                            {
                                #region othere bandwidth detection
                                SwitchPage(PAGE_TYPE.MODE_SELECTION_PAGE);
                                #endregion
                            }
                        }
                        else
                        {
                            // Detection has already shown its error page. The circle background
                            // drops and diagnose-again is offered, but bEnableUI is not changed
                            // here.
                            RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);
                            SetShowCircleButton(btnDiagnosisAgain);
                        }
                    }
                    break;

                case PAGE_TYPE.MODE_SELECTION_PAGE:
                    if (DIAGNOSIS_MODE.SAFE == eDiagnosisMode)
                    {
                        SwitchPage(PAGE_TYPE.SAFE_MODE_PAGE);
                        gridBackToSelectMode.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        // A null sender marks a call made from code, which leaves bEnableUI as it
                        // is.
                        if (null!=sender&&null != m_vmInfo)
                        {
                            m_vmInfo.bEnableUI = false;
                        }

                        string strPnpID = "";
                        uint unPort = 0;
                        string strFullname = "";
                        bool bRet = DetectDevice(ref strPnpID, ref unPort, ref strFullname);
                        if (bRet)
                        {
                            bRet = Api.RunUsbSpeedTest(true, strPnpID, unPort);
                            if (!bRet)
                            {
                                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_DEVICE_OCCUPY);
                            }
                            else
                            {
                                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.PAGE_DIAGNOSIS);
                               
                                PlayLoadingAnimation();
                            }

                        }
                        if (!bRet)
                        {
                            RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);
                            if (null != m_vmInfo)
                            {
                                m_vmInfo.bEnableUI = true;
                            }
                        }
                    }
                    break;
                case PAGE_TYPE.SAFE_MODE_PAGE:
                    {
                        // SwitchPage sets the content and the SAFE_MODE_PAGE type together, so the
                        // content here is the SafeModePage it built.
                        SafeModePage SafeModePageObj = (SafeModePage)ContentCtrl.Content;
                        if (null != SafeModePageObj)
                        {
                            bool bEnableSafeMode = SafeModePageObj.GetSafeModeSetting();

                            bool bSucc = false;
                            // The setting is written only after the device initialises. On any
                            // failure, bSucc stays false and the page stays unchanged, so the user
                            // can press Next again.
                            if (Api.InitilizeDevice())
                            {
                                bSucc = Api.SetSafeMode(bEnableSafeMode);
                            }

                            if (bSucc)
                            {
                                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.INFO_SAFE_MODE_DONE, bEnableSafeMode);
                                gridBackToSelectMode.Visibility = System.Windows.Visibility.Hidden;
                                gridExit.Visibility = System.Windows.Visibility.Hidden;
                                RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);
                                SetShowCircleButton(btnDone);
                            }

                        }
                    }
                    break;

                default:
                    break;
            }
            
        }
        /// <summary>
        /// Restarts a run from the result page. The circle background goes up, and the window also
        /// shrinks when it is taller than 570. OTHER mode repeats the platform check; any other
        /// mode repeats detection and the speed test, as in the mode-selection branch of
        /// OnClickNext. During a test, all circle buttons are hidden until the stop event shows
        /// diagnose-again.
        /// </summary>
        public void OnClickDiagnosisAgain(object sender, RoutedEventArgs e)
        {      
            if (null != sender && null != m_vmInfo)
            {
                m_vmInfo.bEnableUI = false;
            }

            if (this.Height > 570)
            {
                RunAnimation(ANIMATION_TYPE.CIRCLE_UP);
                RunAnimation(ANIMATION_TYPE.WINDOW_SMALL);
            }
            else
            {
                RunAnimation(ANIMATION_TYPE.CIRCLE_UP);
            }

            if (DIAGNOSIS_MODE.OTHER == eDiagnosisMode)
            {
                PlatformInfoUtil platformInfoUtil = DiagnosisPlatform(strDiagnosisDevice);
                SwitchPage(PAGE_TYPE.RESULT_PAGE, PAGE_RESULT.RESULT_PLATFORM, platformInfoUtil);
                m_vmInfo.bEnableUI = true;
                RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);
                SetShowCircleButton(btnDiagnosisAgain);
            }
            else
            {
                string strPnpID = "";
                uint unPort = 0;
                string strFullname = "";
                bool bRet = DetectDevice(ref strPnpID, ref unPort, ref strFullname);
                if (bRet)
                {
                    bRet = Api.RunUsbSpeedTest(true, strPnpID, unPort);
                    if (!bRet)
                    {
                        SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_DEVICE_OCCUPY);
                    }
                    else
                    {
                        SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.PAGE_DIAGNOSIS);
                        SetShowCircleButton(null);
                        PlayLoadingAnimation(); 
                    }
                   

                }
                if (!bRet)
                {
                    RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);
                    if (null != m_vmInfo)
                    {
                        m_vmInfo.bEnableUI = true;
                    }
                }               
            }          
        }
        #endregion

        #region Helper

        /// <summary>
        /// Shows exactly one of the four circle buttons, hides the others, sets the tip text from
        /// that button's string resource and shows the tip. A button that is not one of the four
        /// changes no visibility but still shows the tip. Null hides all four and leaves the tip's
        /// visibility as it was.
        /// </summary>
        public void SetShowCircleButton(Button btnCtrl)
        {
            if (null != btnCtrl)
            {
                if (btnCtrl.Equals(btnNext))
                {
                    btnNext.Visibility = System.Windows.Visibility.Visible;
                    btnDiagnosisAgain.Visibility = System.Windows.Visibility.Hidden;
                    btnDone.Visibility = System.Windows.Visibility.Hidden;
                    btnExit.Visibility = System.Windows.Visibility.Hidden;
                    m_vmInfo.strCircleTipText = this.TryFindResource("LAB_NEXT") as string;
                }
                else if (btnCtrl.Equals(btnDiagnosisAgain))
                {
                    btnDiagnosisAgain.Visibility = System.Windows.Visibility.Visible;
                    btnNext.Visibility = System.Windows.Visibility.Hidden;
                    btnDone.Visibility = System.Windows.Visibility.Hidden;
                    btnExit.Visibility = System.Windows.Visibility.Hidden;
                    m_vmInfo.strCircleTipText = this.TryFindResource("LAB_DIAGNOSIS_AGAIN") as string;
                }
                else if (btnCtrl.Equals(btnDone))
                {
                    btnDone.Visibility = System.Windows.Visibility.Visible;
                    btnNext.Visibility = System.Windows.Visibility.Hidden;
                    btnDiagnosisAgain.Visibility = System.Windows.Visibility.Hidden;
                    btnExit.Visibility = System.Windows.Visibility.Hidden;
                    m_vmInfo.strCircleTipText = this.TryFindResource("LAB_DONE") as string;
                }
                else if (btnCtrl.Equals(btnExit))
                {
                    btnExit.Visibility = System.Windows.Visibility.Visible;
                    btnNext.Visibility = System.Windows.Visibility.Hidden;
                    btnDiagnosisAgain.Visibility = System.Windows.Visibility.Hidden;
                    btnDone.Visibility = System.Windows.Visibility.Hidden;
                    m_vmInfo.strCircleTipText = this.TryFindResource("LAB_EXIT") as string;
                }

                xTextCircleTip.Visibility = System.Windows.Visibility.Visible;
                return;
            }

            btnNext.Visibility = System.Windows.Visibility.Hidden;
            btnDiagnosisAgain.Visibility = System.Windows.Visibility.Hidden;
            btnDone.Visibility = System.Windows.Visibility.Hidden;
            btnExit.Visibility = System.Windows.Visibility.Hidden;
        }
        #endregion
    }
}
