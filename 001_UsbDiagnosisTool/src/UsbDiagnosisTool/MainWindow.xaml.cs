/*
 * Runs the main window of a USB device diagnosis tool. It hosts one page at a time in ContentCtrl
 * and records the shown page and its result code in m_structPageInfo. OnClickNext and
 * OnClickDiagnosisAgain use that record to decide what the circle buttons do. A device run goes
 * through DetectDevice, then Api.RunUsbSpeedTest, then the loading animation. The test later
 * reports its average rate through Api.OnDiagnosisStopEvent, whose handler moves to the UI thread,
 * grades the rate and shows the result page. The view model's bEnableUI flag is cleared while a
 * test runs and set again when it ends, and window dragging follows that flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using PlatformAbility;
using HCControlLibrary;

using static UsbDiagnosisTool.Controllayer;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Identifies the page hosted in ContentCtrl. SwitchPage stores it in
        /// m_structPageInfo.eType, and OnClickNext branches on it to choose the next step.
        /// </summary>
        public enum PAGE_TYPE
        {
            NONE = 0,

            DIRECTION_PAGE,
            RESULT_PAGE,
            SAFE_MODE_PAGE,
            MODE_SELECTION_PAGE,
            TOOL_SELECTION_PAGE,

        }

        /// <summary>
        /// Pairs the current page type with the result code the page was created with. For
        /// DIRECTION_PAGE the result code picks the action of Next: only PAGE_WELLCOME starts
        /// device detection.
        /// </summary>
        public struct PageInfo
        {
            public PAGE_TYPE eType;
            public PAGE_RESULT eResult;
        }

        /// <summary>
        /// Mode that steers OnClickNext and OnClickDiagnosisAgain. NONE on the tool selection page
        /// leads to the welcome direction page. SAFE on the mode selection page opens the safe mode
        /// settings. OTHER makes a retry repeat the platform check instead of a device test.
        /// </summary>
        public enum DIAGNOSIS_MODE
        {
            NONE = 0,

            STANDARD,
            SAFE,
            OTHER
        }
        /// <summary>
        /// Each value maps, inside RunAnimation, to one storyboard resource looked up on this
        /// window by its key.
        /// </summary>
        public enum ANIMATION_TYPE
        {
            CIRCLE_DOWN = 0,
            CIRCLE_UP,

            WINDOW_LARGE,
            WINDOW_SMALL,

            CIRCLE_DOWN_EX,
            CIRCLE_UP_EX,
        }
        /// <summary>
        /// Commands that pages can issue through RunCommand or query through GetCommand. RunCommand
        /// acts on the two window animations and the scaler switch. GetCommand answers only the
        /// scaler and safe mode queries.
        /// </summary>
        public enum UI_COMMAND
        {
            ANI_WND_LARGE = 0,
            ANI_WND_SMALL,

            CTRL_ENABLE_SCALER,
            CTRL_ENABLE_SAFE_MODE,
        }

        /// <summary>
        /// Native call whose integer result GetPCInfo turns into an HWENCODE value by thresholds.
        /// The DLL is loaded at the first call, and a DllNotFoundException is thrown there if it
        /// cannot be found.
        /// </summary>
        [DllImport("DisplayCardDetect.dll")]
        public static extern int GetAvailableHwEncoder();

        /// <summary>
        /// The product 1073741824 is computed in int arithmetic, where it still fits below
        /// int.MaxValue, and is then stored as a long.
        /// </summary>
        private const long GB = 1024 * 1024 * 1024; //1GB = 1024MB * 1024KB * 1024Byte

        /// <summary>
        /// View層業務邏輯
        /// </summary>
        public ViewModel.MainWindowViewModel m_vmInfo = null;

        /// <summary>
        /// 畫面資訊
        /// </summary>
        public PageInfo m_structPageInfo = new PageInfo();

        /// <summary>
        /// Backing field for eDiagnosisMode. It starts at NONE, so the first Next on the tool
        /// selection page shows the welcome direction page rather than running a platform check.
        /// </summary>
        private DIAGNOSIS_MODE m_eDiagnosisMode = DIAGNOSIS_MODE.NONE;
        public DIAGNOSIS_MODE eDiagnosisMode
        {
            get
            {
                return m_eDiagnosisMode;
            }
            set
            {
                m_eDiagnosisMode = value;
            }
        }

        /// <summary>
        /// Device label passed to DiagnosisPlatform and compared in OnClickNext. Only the exact
        /// text "GC550 / GC551", ignoring case, makes the welcome page start the speed test
        /// directly instead of moving to mode selection.
        /// </summary>
        private string m_strDiagnosisDevice = "GC553";
        public string strDiagnosisDevice
        {
            get
            {
                return m_strDiagnosisDevice;
            }
            set
            {
                m_strDiagnosisDevice = value;
            }
        }

        /// <summary>
        /// Loading storyboard, built on the first PlayLoadingAnimation call and reused for every
        /// later run.
        /// </summary>
        private Storyboard m_sbAnimation = null;

        /// <summary>
        /// Creates the view model and sets it as DataContext before the window loads, so XAML
        /// bindings resolve against it and handlers can read bEnableUI.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            m_vmInfo = new ViewModel.MainWindowViewModel();

            if (m_vmInfo != null)
            {
                this.DataContext = m_vmInfo;
            }
        }

        /// <summary>
        /// 視窗載入中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            //切到選取頁面
            SwitchPage(PAGE_TYPE.TOOL_SELECTION_PAGE);
            // Shows only the Next button and its tip, to match the tool selection page just placed
            // in ContentCtrl.
            SetShowCircleButton(btnNext);

            // The speed test's completion reaches this window through this subscription. It is
            // removed again in window_Unloaded.
            Api.OnDiagnosisStopEvent += new OnDiagnosisStop(Controllayer_OnDiagnosisStopEvent);

            //Log Version info
            TitleVersion.Text = " ver:" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// 視窗卸載中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void window_Unloaded(object sender, RoutedEventArgs e)
        {
            // A fresh delegate instance still removes the one added in window_Loaded, because
            // delegate removal matches on target and method.
            Api.OnDiagnosisStopEvent -= new OnDiagnosisStop(Controllayer_OnDiagnosisStopEvent);
        }

        /// <summary>
        /// 接收執行緒的訊息，檢查實際Bandwidth
        /// </summary>
        /// <param name="senter"></param>
        /// <param name="lAverageRate"></param>
        public void Controllayer_OnDiagnosisStopEvent(object senter, long lAverageRate)
        {
            //切換到UI執行緒
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                /// 依照回傳的檢查結果，分別處理

                //檢查實際值與期望值
                InputResolutionUtil structInfo = new InputResolutionUtil(lAverageRate);

                // Defaults to full support. The switch narrows it from the comparison
                // InputResolutionUtil made between the measured average rate and the expected
                // value.
                PAGE_RESULT eResult = PAGE_RESULT.RESULT_ALL_ALLOW;
                // Any comparison value not listed here falls into default and is graded like
                // ALL_ALLOW.
                switch (structInfo.CompareResult)
                {
                    case COMPARE_RESULT.PART_A_ALLOW:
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

                // Turns the circle background down to mark that the test has ended, before the
                // result page appears.
                RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);

                // In command mode the UI stays disabled after the test. Otherwise it is enabled
                // again, which also lets OnMouseLBDown drag the window.
                if (m_vmInfo != null && !Singleton.oCommandController.bIsCommandMode)
                {
                    m_vmInfo.bEnableUI = true;
                }

                // The rate comparison object becomes the page parameter. In command mode
                // SwitchPage may build no result page at all, and then the previous page and
                // m_structPageInfo stay unchanged.
                SwitchPage(PAGE_TYPE.RESULT_PAGE, eResult, structInfo);
                
                // Diagnose Again is offered whether or not the result page replaced the content.
                SetShowCircleButton(btnDiagnosisAgain);

            }));
        }

        /// <summary>
        /// 執行指令
        /// </summary>
        /// <param name="eCommand"></param>
        /// <param name="obj"></param>
        public void RunCommand(UI_COMMAND eCommand, Object obj = null)
        {
            // CTRL_ENABLE_SAFE_MODE and any unlisted command fall through to default and do
            // nothing here.
            switch (eCommand)
            {
                case UI_COMMAND.ANI_WND_LARGE:
                    RunAnimation(ANIMATION_TYPE.WINDOW_LARGE);
                break;

                case UI_COMMAND.ANI_WND_SMALL:
                    RunAnimation(ANIMATION_TYPE.WINDOW_SMALL);
                    break;

                case UI_COMMAND.CTRL_ENABLE_SCALER:
                    // obj must be a boxed bool. Unboxing null throws NullReferenceException, and
                    // unboxing another type throws InvalidCastException.
                    Api.SetEnableScaler((bool)obj);//call controllayer
                break;

                default:
                break;
            }
        }

        /// <summary>
        /// 取得指令的設定值
        /// </summary>
        /// <param name="eCommand"></param>
        /// <param name="refobj"></param>
        /// <returns></returns>
        public bool GetCommand(UI_COMMAND eCommand, ref Object refobj)
        {
            // Stays false for unknown commands, which also set refobj to null. For known commands
            // refobj is written only when the Api call reports success, so the caller's value
            // survives a failed query.
            bool bResult = false;

            switch (eCommand)
            {
                //
                // Scaler是否啟動
                //
                case UI_COMMAND.CTRL_ENABLE_SCALER:
                    bool EnableScaler = false;
                    bResult= Api.GetEnableScaler(ref EnableScaler);
                    // The bool is boxed into refobj, so callers unbox it as bool.
                    if (bResult)
                        refobj = EnableScaler;
                    break;
                //
                // Safe Mode是否啟動
                //
                case UI_COMMAND.CTRL_ENABLE_SAFE_MODE:
                    bool EnableSafeMode = false;
                    bResult = Api.GetSafeMode(ref EnableSafeMode);


                    if (bResult)
                        refobj = EnableSafeMode;
                    break;

                default:
                    refobj = null;
                    break;
            }

            return bResult;
        }

        /// <summary>
        /// 執行畫面動畫
        /// </summary>
        /// <param name="eType"></param>
        public void RunAnimation(ANIMATION_TYPE eType)
        {
            // Stays null for an unmapped type, in which case no storyboard starts.
            Storyboard sbAnimation = null;

            switch (eType)
            {
                case ANIMATION_TYPE.CIRCLE_DOWN:
                    // FindResource throws when the key is in neither the window's resources nor
                    // the application's. The as cast only turns a resource that is not a
                    // Storyboard into null.
                    sbAnimation = this.FindResource("Storyboard_CircleBackgroundDown") as Storyboard;
                    break;

                case ANIMATION_TYPE.CIRCLE_UP:
                    sbAnimation = this.FindResource("Storyboard_CircleBackgroundUp") as Storyboard;
                    break;

                case ANIMATION_TYPE.WINDOW_LARGE:
                    sbAnimation = this.FindResource("Storyboard_WindowToLarge") as Storyboard;
                    break;

                case ANIMATION_TYPE.WINDOW_SMALL:
                    sbAnimation = this.FindResource("Storyboard_WindowToSmall") as Storyboard;
                    break;

                case ANIMATION_TYPE.CIRCLE_DOWN_EX:
                   sbAnimation = this.FindResource("Storyboard_SelectionModeBGDown") as Storyboard;
                    break;

                case ANIMATION_TYPE.CIRCLE_UP_EX:
                    sbAnimation = this.FindResource("Storyboard_SelectionModeBGUp") as Storyboard;
                    break;

                default:
                    break;
            }

            if (sbAnimation != null)
            {
                // Begins with this window as the containing object, so the storyboard's named
                // targets are resolved in this window's name scope.
                sbAnimation.Begin(this);
            }
        }

        /// <summary>
        /// 切換頁面，最上層容器
        /// </summary>
        /// <param name="eType">頁面類型</param>
        /// <param name="pageResult">頁面結果</param>
        /// <param name="objParam">頁面參數</param>
        public void SwitchPage(PAGE_TYPE eType, PAGE_RESULT pageResult = PAGE_RESULT.NONE, Object objParam = null)
        {
            #region 頁面切換

            // Stays null for NONE, for unknown types and for a result that command mode chooses
            // not to present. In each of those cases the current page and m_structPageInfo are
            // left as they were.
            UserControl ucPage = null;

            switch (eType)
            {
                case PAGE_TYPE.TOOL_SELECTION_PAGE:
                    {
                        // A new page instance is created on every switch, so no page state carries
                        // over from an earlier visit to the same page type.
                        ucPage = new ToolSelectionPage(this);
                    }
                    break;
                case PAGE_TYPE.DIRECTION_PAGE:
                    {
                        ucPage = new DirectionPage(pageResult, this, objParam);
                    }
                    break;

                case PAGE_TYPE.RESULT_PAGE:
                    {
                        // In command mode the command controller decides from the page parameter
                        // whether the result is shown. Outside command mode the result page is
                        // always built.
                        if (Singleton.oCommandController.bIsCommandMode)
                        {
                            if (Singleton.oCommandController.IsNeedPresentResult(objParam))
                            {
                                ucPage = new ResultPage(pageResult, this, objParam);
                            }
                            
                        }
                        else
                        {
                            ucPage = new ResultPage(pageResult, this, objParam);
                        }
                            
                    }
                    break;

                case PAGE_TYPE.MODE_SELECTION_PAGE:
                    {
                        ucPage = new ModeSelectionPage(this);
                    }
                    break;

                case PAGE_TYPE.SAFE_MODE_PAGE:
                    {                        
                        ucPage = new SafeModePage(this);
                    }
                    break;

                default:
                    break;
            }

            //頁面切換
            if (ucPage != null)
            {
                // Setting Content replaces the previous page in the visual tree.
                ContentCtrl.Content = ucPage;

                // Recorded only when a page was actually shown, so OnClickNext branches on the
                // page that is on screen.
                m_structPageInfo.eType = eType;
                m_structPageInfo.eResult = pageResult;
            }

            #endregion //頁面切換
        }

        /// <summary>
        /// 執行檢查中動畫
        /// </summary>
        private void PlayLoadingAnimation()
        {
            // The frame animation is built only on first use. Later calls skip straight to
            // starting the stored storyboard.
            if (m_sbAnimation == null)
            {
                m_sbAnimation = new Storyboard();

                //產生動畫
                ObjectAnimationUsingKeyFrames oAnimation = new ObjectAnimationUsingKeyFrames();
                // i runs from 1 to 125, one image per frame. D4 pads the index to four digits, so
                // frame 7 loads diagnosis_loading_0007.png.
                for (int i = 1; i < 126; i++)//frame1 ~ frame125
                {
                    //圖片路徑
                    string strImagePath = string.Format("pack://application:,,,/Resource/Loading/diagnosis_loading_{0}.png", i.ToString("D4"));

                    BitmapImage ImageSource = new BitmapImage(new Uri(strImagePath));

                    if (ImageSource != null)
                    {
                        // Each frame is keyed at 33 ms times its index: frame 1 at 33 ms, frame 30
                        // at 990 ms, frame 125 at 4125 ms. One pass therefore lasts a little over
                        // four seconds, and each discrete frame holds until the next key time.
                        DiscreteObjectKeyFrame kfFrameInfo = new DiscreteObjectKeyFrame(ImageSource, TimeSpan.FromMilliseconds(33 * i));
                        oAnimation.KeyFrames.Add(kfFrameInfo);
                    }
                }
                
                //Storyboard
                m_sbAnimation.Children.Add(oAnimation);

                //動畫宣告
                Storyboard.SetTarget(oAnimation, imgLoading);
                // Targets Image.Source of imgLoading, so each key frame swaps the picture shown in
                // that image control.
                Storyboard.SetTargetProperty(oAnimation, new PropertyPath(Image.SourceProperty));
            }

            // The Completed handler added here is taken off again in AnimationCompleted when the
            // run ends. The Next button and both tip texts stay hidden for the duration.
            if (m_sbAnimation != null)
            {
                //訂閱動畫結束事件
                m_sbAnimation.Completed += AnimationCompleted;

                //隱藏按鈕與提示文字
                btnNext.Visibility = Visibility.Collapsed;
                xTextCircleTip.Visibility = Visibility.Collapsed;
                xTextBigCircleTip.Visibility = Visibility.Collapsed;
                //動畫開始
                m_sbAnimation.Begin(this);
            }
        }

        /// <summary>
        /// handle when animation completed,
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnimationCompleted(object sender, EventArgs e)
        {
            // The sender is the storyboard's clock, so the handler is taken off the storyboard
            // itself.
            Storyboard sb = m_sbAnimation;
            // Detaching the handler before stopping means that the next PlayLoadingAnimation,
            // which attaches it again, starts with a single handler.
            if (sb != null)
            {
                sb.Completed -= AnimationCompleted;

                sb.Stop();
                sb.Remove();
            }
        }

        /// <summary>
        /// 視窗事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseLBDown(object sender, MouseButtonEventArgs e)
        {
            //檢查中禁止視窗移動
            if (m_vmInfo != null && !m_vmInfo.bEnableUI)
            {
                // bEnableUI is false while a test runs, so the window cannot be dragged then.
                // Without a view model, dragging is always allowed.
                return;
            }
            DragMove();
        }

        /// <summary>
        /// 取得硬體資訊
        /// </summary>
        /// <param name="Info"></param>
        /// <param name="_strDriverKey"></param>
        /// <param name="_PnpID"></param>
        /// <returns></returns>
        private bool CheckUSBInfoByPCI(ref USB_INFO Info, string _strDriverKey, string _PnpID)
        {
            // Walks every device instance under the PCI enum key, two levels deep, looking for the
            // instance whose Driver value equals _strDriverKey. The HardwareID entries of a
            // matching instance are passed to Api.GetUsb3HostCtrlInfo to fill Info.
            try
            {
                // Opened read-only. If the key cannot be opened, Key is null, and the resulting
                // NullReferenceException lands in the outer catch, giving a false result.
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\PCI\", false);
                string[] KeyName = Key.GetSubKeyNames();
                foreach (string key in KeyName)
                {
                    RegistryKey Sub_Key = Key.OpenSubKey(key);
                    string[] Sub_KeyName = Sub_Key.GetSubKeyNames();
                    foreach (string sKey in Sub_KeyName)
                    {
                        string strDriverKey = "";
                        try
                        {
                            // An instance without a Driver value throws here and is then treated
                            // as having an empty driver key.
                            strDriverKey = Key.OpenSubKey(key).OpenSubKey(sKey).GetValue("Driver").ToString();
                        }
                        catch
                        {
                        }

                        if (_strDriverKey == strDriverKey)
                        {
                            // HardwareID is read both as a multi-string array and as a plain
                            // string. At most one of the two casts is non-null, and the array form
                            // is tried first.
                            string[] s = Key.OpenSubKey(key).OpenSubKey(sKey).GetValue("HardwareID") as string[];
                            string ss = Key.OpenSubKey(key).OpenSubKey(sKey).GetValue("HardwareID") as string;
                            if (s != null && s.Length > 0)
                            {
                                foreach (string sVal in s)
                                {
                                    // Upper-cases the entry and then drops the PCI\ prefix, so
                                    // PCI\VEN_XXXX&DEV_YYYY becomes VEN_XXXX&DEV_YYYY. _PnpID is a
                                    // value parameter, so the caller never sees this assignment.
                                    _PnpID = sVal.ToUpper().Replace("PCI\\", "");
                                    // Info is passed by reference for every entry, so a later
                                    // entry may overwrite what an earlier one wrote.
                                    Api.GetUsb3HostCtrlInfo(0, ref Info, false, _PnpID, false);
                                }
                            }
                           else if(!String.IsNullOrEmpty(ss))
                            {
                                _PnpID = ss.ToUpper().Replace("PCI\\", "");
                                Api.GetUsb3HostCtrlInfo(0, ref Info, false, _PnpID, false);
                            }

                            // A recognised manufacturer ends the scan at this instance. Otherwise
                            // scanning continues with the next instance.
                            if (Info.eManufacturer != HOST_CTRL_MFG.Unknown)
                            {
                                return true;
                            }
                        }
                    }
                }
                // A scan that finds no recognised manufacturer also returns true. A true result
                // alone therefore does not show that Info was filled, and only Info.eManufacturer
                // tells that.
                return true;
            }
            catch
            {
            }
            // Reached only when an exception escaped the scan, such as from a registry key that
            // could not be opened.
            return false;
        }

        /// <summary>
        /// 取得電腦資訊
        /// </summary>
        /// <param name="PCInfo"></param>
        /// <returns></returns>
        public bool GetPCInfo(ref PC_INFO PCInfo)
        {
            string strValue = string.Empty;

            // Laptop detection first uses the chassis type. For other chassis types it asks WMI
            // for a Win32_Battery instance, then a Win32_PortableBattery instance, and either hit
            // reports Laptop.
            bool bLapTop = false;

            ChassisTypes eChassis = Api.GetCurrentChassisType();
            if (ChassisTypes.Portable == eChassis || ChassisTypes.Laptop == eChassis || ChassisTypes.Notebook == eChassis || ChassisTypes.SubNotebook == eChassis)
            {
                bLapTop = true;
            }
            else
            {
                // strValue carries the property name into the query and the result back out, which
                // is why it is reset before each query.
                strValue = "Name";
                bLapTop = Api.GetPCInfo("Win32_Battery", ref strValue, true);
                if (!bLapTop)
                {                    
                    bLapTop = Api.GetPCInfo("Win32_PortableBattery", ref strValue, true);
                }
            }

            if (bLapTop)
            {
                PCInfo.strPlatform = "Laptop";
            }
            else
            {
                // A machine not detected as a laptop reports the name of its chassis enum value.
                PCInfo.strPlatform=eChassis.ToString();
            }

            /// Processor緩放
            /// 
            strValue = "Name";
            // The return value is not checked, so strProcessor receives strValue exactly as the
            // call left it.
            Api.GetPCInfo("Win32_Processor", ref strValue, false);
            PCInfo.strProcessor = strValue.ToString();

            /// 顯示卡緩放
            strValue = "";
            List<string> listName = new List<string>();
            // The display card query is tried first. If it fails, the Description of
            // Win32_DisplayConfiguration is used, and if that also fails the field is an empty
            // string.
            if (!Api.GetPCDisplayCardInfo(ref listName, ref strValue, false))
            {
                strValue = "Description";

                if (!Api.GetPCInfo("Win32_DisplayConfiguration", ref strValue, false))
                    strValue = "";
            }

            PCInfo.strGraphicsCard = strValue;

            int nSupportLabel=0;
            nSupportLabel=GetAvailableHwEncoder();
            // Thresholds are checked from the highest down: 20 gives NVIDIA, 12 gives AMD, 5 gives
            // QSV and 0 gives NOTSUPPORT. Values 1 to 3 and negative values leave eSupportHWEncode
            // as the caller passed it in.
            if (nSupportLabel >= 16)
               PCInfo.eSupportHWEncode =HWENCODE.NVIDIA;
            else if (nSupportLabel >= 8)
                PCInfo.eSupportHWEncode = HWENCODE.AMD;
            else if (nSupportLabel >= 4)
                PCInfo.eSupportHWEncode = HWENCODE.QSV;
            else if (nSupportLabel == 0)
                PCInfo.eSupportHWEncode = HWENCODE.NOTSUPPORT;

            // Logs the raw encoder value so the threshold mapping can be checked against it.
            HCDebug.Log("nSupportLabel:\t{0}", nSupportLabel);

            /// 安裝記憶體
            long lTotalMemory = 0;
            // The return value is not checked. If the call leaves lTotalMemory at 0, dMemory
            // becomes 0.
            Api.GetInstallTotalMemory(ref lTotalMemory);
            // The division is done in double, so the size keeps its fraction: 17179869184 bytes
            // gives 16, and 16642998272 bytes gives 15.5.
            double dGB = (double)lTotalMemory / GB;//GB
            PCInfo.dMemory = dGB;

            // Always returns true. A failed query shows only as an empty or unchanged field.
            return true;
        }

        /// <summary>
        /// 系統檢查
        /// </summary>
        /// <param name="strDevice"></param>
        public PlatformInfoUtil DiagnosisPlatform(string strDevice)
        {
            // The Warning dialog is modal and must be closed before the loading box is created.
            // The loading box's Show_GettingInfo then supplies the collected PlatformInfo.
            PlatformInfo structPlatformInfo=new PlatformInfo();

            //取得硬體資訊
            Warning dlg = new Warning();
            // Each dialog is centred on its owner only while the application's main window is
            // visible, and otherwise on the screen. The Warning dialog is owned by this window,
            // while the loading box is owned by Application.Current.MainWindow.
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.Visibility == Visibility.Visible)
            {
                dlg.Owner = this;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            dlg.ShowDialog();
            
            MessageLoadingBox dlgLoadingBox = new MessageLoadingBox(strDevice);
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.Visibility == Visibility.Visible)
            {
                dlgLoadingBox.Owner = Application.Current.MainWindow;
                dlgLoadingBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                dlgLoadingBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            
            structPlatformInfo = dlgLoadingBox.Show_GettingInfo();
            
            //資訊丟到這邊結構裡面做儲存
            PlatformInfoUtil oPInfo = new PlatformInfoUtil(strDevice, structPlatformInfo);

            // Bundles the device label with the collected data for the RESULT_PLATFORM result
            // page.
            return oPInfo;
        }

        /// <summary>
        /// Checks the attached device in order: initialisation, exactly one device, a USB 3
        /// connection, then whether the device is in use. The first failing check switches the
        /// direction page to its matching error. The ref parameters receive the PnP ID, port and
        /// full name that RunUsbSpeedTest needs.
        /// </summary>
        public bool DetectDevice(ref string strPnpID, ref uint unPort, ref string refstrFullName)
        {
            //切換到頁面
            SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.PAGE_DEVICE_DETECTING);


            bool bResult = false;

            // 裝置初始化
            bResult = Api.InitilizeDevice();

            if (!bResult)
            {
                // Returns at once, so the later checks and the ref parameters are left untouched.
                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_NO_DEVICE);
                return false;
            }

            //偵側裝置個數
            uint unDeviceCount = 0;
            // Zero devices and two or more devices both fail the following check and show the
            // multiple-device error. Only a count of exactly 1 passes.
            bResult = Api.GetDeviceNumber(ref unDeviceCount);

            //驗證(不檢查連接速度)
            if (!bResult || unDeviceCount != 1)
            {
                ///接到多個裝置，不給測

                //切換到頁面
                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_MULTI_DEVICE);
                return false;
            }

            // Starts false, so a failed speed query is treated the same as a non-USB 3 connection.
            bool bConnectOnUsb3 = false;
            //檢查連接的速度是否為Usb3
            bResult = Api.GetIsConnectOnUsb3(ref bConnectOnUsb3);

            //驗證
            if (!bResult || !bConnectOnUsb3)
            {
                //切換到頁面
                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_INCORRECT_USB_TYPE);
                return false;
            }
                // The PnP ID is read first because the port lookup takes it as input.
                bResult = Api.GetDevicePnpID(ref strPnpID);
                bResult = Api.GetDeviceUsbPort(strPnpID, ref unPort, ref refstrFullName);

            //檢查裝置是否可用
            bResult = Api.GetIsDeviceOccupy();

            // At this point a false result can only mean the device is in use, since every earlier
            // failure has already returned.
            if (!bResult)
            {
                //存取被佔用
                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_DEVICE_OCCUPY);
            }
            HCDebug.Log("-Detect Time");
            return bResult;

        }

        /// <summary>
        /// 按下Safe Mode 回到選擇頁
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickBackButton(object sender, RoutedEventArgs e)
        {
            // Returns from the safe mode settings to mode selection and hides the back button that
            // OnClickNext showed.
            SwitchPage(PAGE_TYPE.MODE_SELECTION_PAGE);

            gridBackToSelectMode.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 按下關閉視窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickCloseWindow(object sender, RoutedEventArgs e)
        {
            //由Command開啟
            if (Singleton.oCommandController.bIsCommandMode)
            {
                // In command mode the whole application shuts down, after aborting the command
                // thread if it is still running. Otherwise only this window closes.
                if (Singleton.oCommandController.tCommandModeThread != null
                    && Singleton.oCommandController.tCommandModeThread.IsAlive)
                {
                    //中斷執行緒
                    Singleton.oCommandController.tCommandModeThread.Abort();
                }

                Application.Current.Shutdown();
            }
            //由Safe Mode 開啟
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// 按下最小化視窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickMinimizeWindow(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 按下下一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnClickNext(Object sender, RoutedEventArgs e)
        {
            // Dispatches on the page recorded by SwitchPage. A page put into ContentCtrl any other
            // way would not be seen by this switch.
            switch (m_structPageInfo.eType)
            {
                case PAGE_TYPE.TOOL_SELECTION_PAGE:
                    {
                        //從工具選擇過來按Next

                        //指令模式UI不作用
                        if (Singleton.oCommandController.bIsCommandMode && m_vmInfo != null)
                        {
                            m_vmInfo.bEnableUI = false;
                        }

                        //依照之前的選擇，進入不同診斷LOGIC
                        if (DIAGNOSIS_MODE.NONE == eDiagnosisMode)
                        {
                            //尚未選擇模式，切換到說明頁
                            SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.PAGE_WELLCOME);
                        }
                        else
                        {
                            //已選擇模式，直接進行系統診斷

                            PlatformInfoUtil StructPlatformInfoUtil = DiagnosisPlatform(strDiagnosisDevice);

                            //呈現結果
                            SwitchPage(PAGE_TYPE.RESULT_PAGE, PAGE_RESULT.RESULT_PLATFORM, StructPlatformInfoUtil);

                            //change circle color
                            RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);

                            SetShowCircleButton(btnDiagnosisAgain);
                        }

                        
                    }
                    break;

                case PAGE_TYPE.DIRECTION_PAGE:
                    {
                        // Only the welcome page reacts to Next. Error and status pages leave Next
                        // without effect here.
                        switch (m_structPageInfo.eResult)
                        {
                            // With the GC550 / GC551 label the speed test starts straight from the
                            // welcome page. Other labels go on to mode selection after successful
                            // detection.
                            case PAGE_RESULT.PAGE_WELLCOME:
                                {
                                    bool bResult = false;

                                    string strPnpID = "";
                                    uint unPort = 0;
                                    string strFullName = "";

                                    //偵側裝置
                                    bResult = DetectDevice(ref strPnpID, ref unPort, ref strFullName);

                                    //判斷裝置序號
                                    if (bResult)
                                    {
                                        //裝置檢驗通過偵側，啟動Loading動畫
                                        if (strDiagnosisDevice.Equals("GC550 / GC551", StringComparison.OrdinalIgnoreCase))
                                        {
                                            //啟動USB速度測試程式
                                            bResult = Api.RunUsbSpeedTest(true, strPnpID, unPort);

                                            if (!bResult)
                                            {
                                                //失敗
                                                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_DEVICE_OCCUPY);
                                            }
                                            else
                                            {
                                                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.PAGE_DIAGNOSIS);
                                                // The loading animation is queued on the dispatcher,
                                                // so it starts only after this click handler has
                                                // returned.
                                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    PlayLoadingAnimation();
                                                }));
                                            }

                                            //失敗結果
                                            if (!bResult)
                                            {
                                                // On failure the circle is turned down and the UI is
                                                // enabled again, so the user can act on the error
                                                // page.
                                                RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);

                                                if (m_vmInfo != null)
                                                {
                                                    m_vmInfo.bEnableUI = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //切換到模式選擇頁面
                                            SwitchPage(PAGE_TYPE.MODE_SELECTION_PAGE);
                                        }
                                    }
                                    else
                                    {
                                        //偵測裝置失敗
                                        RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);

                                        // A failed detection leaves the error page set by
                                        // DetectDevice on screen and offers a retry.
                                        SetShowCircleButton(btnDiagnosisAgain);
                                    }
                                }break;
                        }
                    }
                    break;

                case PAGE_TYPE.MODE_SELECTION_PAGE:
                    {

                        // SAFE opens the safe mode settings page. Every other mode, including
                        // NONE, runs detection and the speed test.
                        if (DIAGNOSIS_MODE.SAFE == eDiagnosisMode)
                        {
                            //從預設值選取到安全模式設定頁
                            SwitchPage(PAGE_TYPE.SAFE_MODE_PAGE);
                            
                            //左上角返回按鈕
                            gridBackToSelectMode.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            //指令模式時，close GUI UI不作用了
                            if ( sender!=null && m_vmInfo != null)
                            {
                                // Skipped when the handler is called directly with a null sender
                                // rather than from a click, which leaves the UI state as it was.
                                m_vmInfo.bEnableUI = false;
                            }

                            bool bResult = false;

                            string strPnpID = "";
                            uint unPort = 0;
                            string strFullName = "";

                            //偵側裝置 ，要放在  SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.PAGE_DIAGNOSIS);前
                            bResult = DetectDevice(ref strPnpID, ref unPort, ref strFullName);                           

                            //判斷裝置序號
                            if (bResult)
                            {                               
                                //啟動USB速度測試程式
                                bResult = Api.RunUsbSpeedTest(true, strPnpID, unPort);//start USB Speed test

                                if (!bResult)
                                {
                                    //失敗
                                    SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_DEVICE_OCCUPY);//stop
                                }
                                else
                                {
                                    SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.PAGE_DIAGNOSIS);
                                    
                                    // Started directly here, unlike the welcome-page path, which
                                    // queues the animation on the dispatcher.
                                    PlayLoadingAnimation();
                                }
                            }

                            //失敗結果
                            if (!bResult)
                            {
                                RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);

                                if (m_vmInfo != null)
                                {
                                    m_vmInfo.bEnableUI = true;
                                }
                            }
                        }

                    }break;


                #region Safe Mode

                // Applies the user's safe mode choice to the device, which must open first. A
                // failure leaves the settings page in place with no message.
                case PAGE_TYPE.SAFE_MODE_PAGE:
                    {
                        //取得使用者設定
                        SafeModePage safePage = (SafeModePage)ContentCtrl.Content;

                        // The cast throws if ContentCtrl holds a different page type, so this
                        // branch depends on m_structPageInfo matching the content. The null check
                        // covers empty content.
                        if (safePage != null)
                        {
                            bool bEnable = safePage.GetSafeModeSetting();
                            bool bResult = false;

                            //連接的裝置必須在OPEN狀態
                            if (Api.InitilizeDevice())
                            {
                                //操作
                                bResult = Api.SetSafeMode(bEnable);
                            }

                            //結果混顯示
                            if (bResult)
                            {
                                // The applied setting is passed to DirectionPage as its page
                                // parameter.
                                SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.INFO_SAFE_MODE_DONE, bEnable);
                                
                                //左上角返回按鈕
                                gridBackToSelectMode.Visibility = Visibility.Collapsed;
                                // The back button and the exit area are both hidden, which leaves
                                // Done as the only circle button.
                                gridExit.Visibility = Visibility.Collapsed;

                                //exit ui show
                                RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);
                                SetShowCircleButton(btnDone);
                            }

                        }

                    }break;
                #endregion //Safe Mode
                #region Result
                //Key Operation       
                case PAGE_TYPE.RESULT_PAGE:

                // Next has no action on the result page or on NONE; the result page offers
                // Diagnose Again instead.
                default:
                    {
                    }break;
                #endregion
            }
        }

        /// <summary>
        /// 按下判定有誤，重新測試
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnClickDiagnosisAgain(object sender, RoutedEventArgs e)
        {
            //指令模式時，close GUI UI不作用了
            if (sender != null && m_vmInfo != null)
            {
                m_vmInfo.bEnableUI = false;
            }
            
            //reset circle's image
            if (this.Height > 570)
            {
                // A window taller than 570 is also shrunk back. For example, a height of 600 runs
                // both animations, while 570 only lifts the circle.
                RunAnimation(ANIMATION_TYPE.CIRCLE_UP);

                RunAnimation(ANIMATION_TYPE.WINDOW_SMALL);
            }
            else
            {
                RunAnimation(ANIMATION_TYPE.CIRCLE_UP);
            }

            // In OTHER mode a retry rechecks the platform instead of the device. It enables the UI
            // again straight away because no background test is running.
            if (DIAGNOSIS_MODE.OTHER == eDiagnosisMode)
            {
                //重新檢查配備規格
                PlatformInfoUtil StructPlatformInfoUtil = DiagnosisPlatform(strDiagnosisDevice);

                SwitchPage(PAGE_TYPE.RESULT_PAGE, PAGE_RESULT.RESULT_PLATFORM, StructPlatformInfoUtil);
                m_vmInfo.bEnableUI = true;

                //change circle color
                RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);

                SetShowCircleButton(btnDiagnosisAgain);
                return;
            }

            bool bResult = false;

            string strPnpID = "";
            uint unPort = 0;
            string strFullName = "";

            //偵側裝置，重新檢查
            bResult = DetectDevice(ref strPnpID, ref unPort, ref strFullName);

            //判斷裝置序號
            if (bResult)
            {
                // Same detect-then-test sequence as the mode selection path. On success the UI
                // keeps its state until the test reports through
                // Controllayer_OnDiagnosisStopEvent.
                bResult = Api.RunUsbSpeedTest(true, strPnpID, unPort);//start USB Speed test

                if (!bResult)
                {
                    //失敗
                    SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.ERR_DEVICE_OCCUPY);//stop
                }
                else
                {
                    SwitchPage(PAGE_TYPE.DIRECTION_PAGE, PAGE_RESULT.PAGE_DIAGNOSIS);
                    // All circle buttons are hidden while the test runs, and PlayLoadingAnimation
                    // then hides the tip texts too.
                    SetShowCircleButton(null);
                    PlayLoadingAnimation();
                }
            }

            //失敗結果
            if (!bResult)
            {
                RunAnimation(ANIMATION_TYPE.CIRCLE_DOWN);

                //指令模式時，close GUI UI不作用了
                if (m_vmInfo != null)
                {
                    m_vmInfo.bEnableUI = true;
                }
            }
        }

        /// <summary>
        /// Shows exactly one of the four circle buttons and sets the tip text from the matching
        /// string resource, so m_vmInfo must already exist. A null argument hides all four buttons
        /// but leaves the tip texts as they were.
        /// </summary>
        public void SetShowCircleButton(Button btnCtrl)
        {
            if (btnCtrl != null)
            {
                if (btnCtrl.Equals(btnNext))
                {
                    this.btnNext.Visibility = Visibility.Visible;
                    this.btnDiagnosisAgain.Visibility = Visibility.Collapsed;
                    this.btnDone.Visibility = Visibility.Collapsed;
                    this.btnExit.Visibility = Visibility.Collapsed;

                    // TryFindResource returns null for a missing key, so a missing label leaves
                    // the tip text null instead of throwing.
                    m_vmInfo.strCircleTipText = this.TryFindResource("LAB_NEXT") as String;
                }
                else if(btnCtrl.Equals(btnDiagnosisAgain))
                {                    
                    this.btnDiagnosisAgain.Visibility = Visibility.Visible;
                    this.btnNext.Visibility = Visibility.Collapsed;
                    this.btnDone.Visibility = Visibility.Collapsed;
                    this.btnExit.Visibility = Visibility.Collapsed;

                    m_vmInfo.strCircleTipText = this.TryFindResource("LAB_DIAGNOSIS_AGAIN") as String;
                }
                else if(btnCtrl.Equals(btnDone))
                {
                    this.btnDone.Visibility = Visibility.Visible;
                    this.btnNext.Visibility = Visibility.Collapsed;
                    this.btnDiagnosisAgain.Visibility = Visibility.Collapsed;
                    this.btnExit.Visibility = Visibility.Collapsed;

                    m_vmInfo.strCircleTipText = this.TryFindResource("LAB_DONE") as String;
                }
                else if (btnCtrl.Equals(btnExit))
                {
                    this.btnExit.Visibility = Visibility.Visible;
                    this.btnNext.Visibility = Visibility.Collapsed;
                    this.btnDiagnosisAgain.Visibility = Visibility.Collapsed;
                    this.btnDone.Visibility = Visibility.Collapsed;

                    m_vmInfo.strCircleTipText = this.TryFindResource("LAB_EXIT") as String;
                }

                // The tip is made visible for any non-null button, including one that matches none
                // of the four.
                this.xTextCircleTip.Visibility = Visibility.Visible;
            }
            else
            {                
                this.btnNext.Visibility = Visibility.Collapsed;
                this.btnDiagnosisAgain.Visibility = Visibility.Collapsed;
                this.btnDone.Visibility = Visibility.Collapsed;
                this.btnExit.Visibility = Visibility.Collapsed;
            }
        }

    }//MainWindow
}
