/*
 * A modal progress window that gathers the platform description while it is shown.
 * Show_GettingInfo starts a background thread and opens the window with ShowDialog. The thread
 * fills a PlatformInfo with PC details (chassis, processor and CPU score, graphics card, hardware
 * encoder, memory) and then the USB 3.0 host controllers. Along the way it raises Mvm.dProcesses
 * toward 100, and at the end it closes the window through the dispatcher. ShowDialog blocks until
 * that close, so the PlatformInfo returned is the one the thread worked on. The data comes from
 * Controllayer.Api, a native DLL call, NativeUsbLib bus enumeration and HKLM registry keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ViewModel;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// MessageLoadingBox.xaml 的互動邏輯
    /// </summary>
    public partial class MessageLoadingBox : Window
    {
        private string strDevice = "GC550";
        /// <summary>
        /// Bound as the DataContext; the worker thread writes its dProcesses progress value.
        /// </summary>
        private MessageLoadingViewModel Mvm = new MessageLoadingViewModel();
        /// <summary>
        /// Native export whose returned number GetPCInfo compares against the thresholds 16, 8 and
        /// 4. The try around that call also catches the case where the DLL cannot be loaded.
        /// </summary>
        [DllImport("DisplayCardDetect.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetAvailableHwEncoder(bool _bINTEL, bool _bAMD, bool _bNVIDIA);
        public MessageLoadingBox()
        {
            InitializeComponent();
            DataContext = Mvm;
            
        }
        public MessageLoadingBox(string strDevice)
        {
            InitializeComponent();
            DataContext = Mvm;
            this.strDevice = strDevice;
        }
        
        /// <summary>
        /// Replaced on each Show_GettingInfo call; the worker fills its PCInfo and USBInfo through
        /// ref.
        /// </summary>
        PlatformInfo Info = new PlatformInfo();
        
        /// <summary>
        /// Dragging is allowed only from the top 100 units of the window. DragMove throws when the
        /// left button is not down, and that exception is swallowed.
        /// </summary>
        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (sender != null)
            {
                try
                {
                    if (e.GetPosition(sender as Window).Y < 100)
                    {
                        this.DragMove();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        void OnLoaded(object sender, RoutedEventArgs e)
        {

        }

        private Thread tStartUpdateInfo;
        /// <summary>
        /// The worker is a background thread, so it does not keep the process alive. ShowDialog is
        /// called after Start and returns when the worker's queued Close runs.
        /// </summary>
        public void tStartUpdateInfoThread()
        {
            tStartUpdateInfo = new Thread(() =>
            {
                Mvm.dProcesses = 0;

                HCDebug.Log("Analysis Start=================================================");
                //update data
                GetPCInfo(ref Info.PCInfo);

                // Reset before the lookup, so a score that GetCPUPoint does not fill reads as 0.
                Info.PCInfo.dProcessorPoint = 0;
                CPUPOINT.CPUpoint.GetCPUPoint(Info.PCInfo.strProcessor, ref Info.PCInfo.dProcessorPoint);
                Mvm.dProcesses = 70;


                GetU3HostCtrl(ref Info.USBInfo);
                Mvm.dProcesses = 100;

                HCDebug.Log("Analysis End=================================================");

                // Holds the full progress bar on screen for a second before the window closes.
                Thread.Sleep(1000);

                try
                {
                    System.Windows.Threading.Dispatcher oDisPatcher = Application.Current.Dispatcher;
                    oDisPatcher.BeginInvoke(new Action(() =>
                    {
                        Close();
                    }));
                }
                catch
                {
                }
            });

            tStartUpdateInfo.IsBackground = true;
            tStartUpdateInfo.Start();
            ShowDialog();
        }
        /// <summary>
        /// Any earlier gathering thread that is still running is aborted, and a fresh PlatformInfo
        /// is returned after the dialog closes.
        /// </summary>
        public PlatformInfo Show_GettingInfo()
        {
            Info = new PlatformInfo();

            if (tStartUpdateInfo != null && tStartUpdateInfo.IsAlive)
            {
                tStartUpdateInfo.Abort();
                tStartUpdateInfo = null;
            }

            tStartUpdateInfoThread();

            return Info;
        }

        /// <summary>
        /// Treats Portable, Laptop, Notebook and SubNotebook chassis types as a laptop. Any other
        /// chassis still counts as a laptop if WMI reports a Win32_Battery or
        /// Win32_PortableBattery. _result carries the WMI property name in and, as the processor
        /// lookup below shows, the value out.
        /// </summary>
        public bool GetPCInfo(ref PC_INFO PCInfo)
        {
            string _result = string.Empty;

            bool bIsLaptopSuccess = false;

            var eChassis_Types = Controllayer.Api.GetCurrentChassisType();

            if (ChassisTypes.Portable == eChassis_Types 
                || ChassisTypes.Laptop == eChassis_Types
                || ChassisTypes.Notebook == eChassis_Types
                || ChassisTypes.SubNotebook == eChassis_Types)
            {
                bIsLaptopSuccess = true;
            }
            else
            {
               _result = "Name";
               bIsLaptopSuccess = Controllayer.Api.GetPCInfo("Win32_Battery", ref _result, true);

                if (!bIsLaptopSuccess)
                {
                    bIsLaptopSuccess = Controllayer.Api.GetPCInfo("Win32_PortableBattery", ref _result, true);
                }
            }



            if (bIsLaptopSuccess)
            {
                PCInfo.strPlatform = "Laptop";
            }
            else
            {
                // Non-laptops are labelled with the chassis enum name.
                PCInfo.strPlatform = eChassis_Types.ToString();
            }


            _result = "Name";
            Controllayer.Api.GetPCInfo("Win32_Processor", ref _result, false);
            PCInfo.strProcessor = _result.ToString();
            Mvm.dProcesses = 10;

            _result = "";
            var intel_driver_version = new List<string>();
            // The display-card query also fills the driver name list used below. If it fails, the
            // Description of Win32_DisplayConfiguration is used, or an empty string.
            if (!Controllayer.Api.GetPCDisplayCardInfo(ref intel_driver_version, ref _result, false))
            {
                HCDebug.Log("[GetPCInfo]\tGetPCDisplayCardInfo is fail========================");
                _result = "Description";
                if (!Controllayer.Api.GetPCInfo("Win32_DisplayConfiguration", ref _result, false))
                {
                    _result = "";
                }
            }
            Thread.Sleep(100);
            Mvm.dProcesses = 30;



            try
            {
                PCInfo.strGraphicsCard = _result;
                HCDebug.Log("[GetPCInfo]\tPCInfo.strGraphicsCard:\t{0}", PCInfo.strGraphicsCard);
            }
            catch { }


            bool _bINTEL = false;
            bool _bAMD = false;
            bool _bNVIDIA = false;
            // Sets each vendor flag once, by substring match on the upper-cased name; "ATI" or
            // "AMD" marks AMD. Because of the else-if chain, a single name sets at most one flag
            // per pass. Example: ["Intel UHD", "NVIDIA GeForce"] sets INTEL and NVIDIA.
            foreach (string name in intel_driver_version)
            {
                if (!_bINTEL && name.ToUpper().Contains("INTEL"))
                {
                    _bINTEL = true;
                }
                else if (!_bAMD && (name.ToUpper().Contains("ATI") || name.ToUpper().Contains("AMD")))
                {
                    _bAMD = true;
                }
                else if (!_bNVIDIA && name.ToUpper().Contains("NVIDIA"))
                {
                    _bNVIDIA = true;
                }

                HCDebug.Log("[GetPCInfo]\tDispalycardName{0} _bINTEL:\t{1} \t _bAMD:\t{2} _bNVIDIA:\t{3} ", name, _bINTEL, _bAMD, _bNVIDIA);
            }

            HCDebug.Log("[GetPCInfo]\t_bINTEL:\t{0} \t _bAMD:\t{1} _bNVIDIA:\t{2} ", _bINTEL, _bAMD, _bNVIDIA);


            int nSupportLabel = 0;
            try
            {
                nSupportLabel = GetAvailableHwEncoder(_bINTEL, _bAMD, _bNVIDIA);
            }
            catch
            {
            }

            // 16 or more means NVIDIA, 8 to 15 AMD, 4 to 7 QSV, and 0 NOTSUPPORT. Values from 1 to
            // 3 and negative values leave eSupportHWEncode unchanged. A failed native call leaves
            // the number at 0, which gives NOTSUPPORT.
            if (nSupportLabel >= 16)
            {
                PCInfo.eSupportHWEncode = HWENCODE.NVIDIA;
            }
            else if (nSupportLabel >= 8)
            {
                PCInfo.eSupportHWEncode = HWENCODE.AMD;
            }
            else if (nSupportLabel >= 4)
            {
                PCInfo.eSupportHWEncode = HWENCODE.QSV;
            }
            else if (nSupportLabel == 0)
            {
                PCInfo.eSupportHWEncode = HWENCODE.NOTSUPPORT;
            }

            Mvm.dProcesses = 40;
            HCDebug.Log("[GetPCInfo]\tnSupportLabel:\t{0}" , nSupportLabel);
            //Memory
            Int64 iMemory = new Int64();
            Controllayer.Api.GetInstallTotalMemory(ref iMemory);
            // The division is done in double, so the value keeps its fraction: 8,455,716,864 bytes
            // gives 7.875.
            double dGB = iMemory / 1024.0 / 1024 / 1024;

            // double.ToString uses the current culture, so 7.875 can appear as "7,875".
            PCInfo.strMemory = dGB.ToString();
            Mvm.dProcesses = 50;

            
            return true;
        }

        /// <summary>
        /// Walks two levels of HKLM\...\Enum\PCI to find the instance whose Driver value equals the
        /// controller's driver key. It reads HardwareID as a multi-string or a plain string, strips
        /// "PCI\" from each ID and passes it to GetUsb3HostCtrlInfo. It returns true when the
        /// manufacturer becomes known, and also when nothing matched; it returns false only on an
        /// exception. _PnpID is passed by value, so the caller's copy does not change.
        /// </summary>
        private bool CheckUSBInfoByPCI(ref USB_INFO Info, string _strDriverKey, string _PnpID)
        {
            try
            {
                Microsoft.Win32.RegistryKey strPCIKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\PCI\", false);
                foreach (string strSubKeyNames_0 in strPCIKey.GetSubKeyNames())
                {
                    foreach (string strSubKeyNames_1 in strPCIKey.OpenSubKey(strSubKeyNames_0).GetSubKeyNames())
                    {
                        string strDriverTest = "";
                        try
                        {
                            // A missing Driver value makes ToString throw. That is caught and
                            // leaves "", which does not match a non-empty driver key.
                            strDriverTest = strPCIKey.OpenSubKey(strSubKeyNames_0).OpenSubKey(strSubKeyNames_1).GetValue("Driver").ToString();
                        }
                        catch (Exception)
                        {
                        }
                        if (strDriverTest == _strDriverKey)
                        {
                            string[] strHwIDs = strPCIKey.OpenSubKey(strSubKeyNames_0).OpenSubKey(strSubKeyNames_1).GetValue("HardwareID") as string[];
                            string strHwID = strPCIKey.OpenSubKey(strSubKeyNames_0).OpenSubKey(strSubKeyNames_1).GetValue("HardwareID") as string;
                            if (strHwIDs != null && strHwIDs.Length > 0)
                            {
                                foreach (string strHwID_0 in strHwIDs)
                                {
                                    _PnpID = strHwID_0.ToUpper().Replace("PCI\\", "");
                                    Controllayer.Api.GetUsb3HostCtrlInfo(0, ref Info, false, _PnpID);
                                }
                            }else if (!string.IsNullOrEmpty(strHwID))
                            {
                                _PnpID = strHwID.ToUpper().Replace("PCI\\", "");
                                Controllayer.Api.GetUsb3HostCtrlInfo(0, ref Info, false, _PnpID);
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
                return false;
            }
        }

        /// <summary>
        /// Adds one USB_INFO per USB 3.0 controller. A controller counts when a hub path contains
        /// ROOT_HUB30, or otherwise when the manufacturer lookup by PNP ID knows its maker. The
        /// return value comes from the last GetUsb3HostCtrlInfo call, and stays false when no
        /// controller qualifies. An exception ends the enumeration but keeps the controllers
        /// already added.
        /// </summary>
        public bool GetU3HostCtrl( ref List<USB_INFO> listUsbInfo)
        {
            bool bIsInfoGet = false;

            try
            {
                NativeUsbLib.UsbBus bb = new NativeUsbLib.UsbBus();

                foreach (NativeUsbLib.UsbController controller in bb.Controller)
                {
                    bool _bIsUSB30 = false;
                    string _PnpID = "";
                    USB_INFO Info = new USB_INFO();
                    foreach (NativeUsbLib.UsbHub hub in controller.Hubs)
                    {
                        HCDebug.Log("[GetU3HostCtrl]: Current usb {0}", hub.DevicePath);
                        if (hub.DevicePath.ToUpper().Contains("ROOT_HUB30"))
                        {
                            _bIsUSB30 = true;
                            break;
                        }
                    }
                    //get PNP ID
                    Microsoft.Win32.RegistryKey hostKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class\" + controller.DriverKey, false);
                    try
                    {
                        _PnpID = hostKey.GetValue("MatchingDeviceId") as String;
                    }
                    catch
                    {
                        HCDebug.Log("[GetU3HostCtrl]: RegistryKey[MatchingDeviceId] error");
                    }
                    if (!string.IsNullOrEmpty(_PnpID))
                    {
                        // Upper-cased with the "PCI\" prefix removed, the same form
                        // CheckUSBInfoByPCI produces from hardware IDs.
                        _PnpID = _PnpID.ToUpper().Replace("PCI\\", "");
                    }

                    if (!_bIsUSB30)
                    {
                        HOST_CTRL_MFG emfg = HOST_CTRL_MFG.Fail;
                        string mfgName = "";
                        Controllayer.Api.GetManufacturerInfo(_PnpID, ref emfg , ref mfgName);
                        if (emfg != HOST_CTRL_MFG.Unknown && !string.IsNullOrEmpty(mfgName))
                        {
                            _bIsUSB30 = true;
                        }
                    }

                    if (_bIsUSB30)
                    {

                        // The caption falls back from the controller name to its device
                        // description and then to the registry ProviderName.
                        if (!String.IsNullOrEmpty(controller.Name))
                        {
                            Info.strCaption = controller.Name;
                        }
                        else if (!String.IsNullOrEmpty(controller.DeviceDescription))
                        {
                            Info.strCaption = controller.DeviceDescription;
                        }
                        else
                        {
                            try
                            {
                                Info.strCaption = hostKey.GetValue("ProviderName") as String;
                            }
                            catch
                            {
                                HCDebug.Log("[GetU3HostCtrl]: RegistryKey[ProviderName] error");
                            }
                        }

                        try
                        {
                            Info.strCurrentVersionDate = hostKey.GetValue("DriverDate") as String;
                        }catch
                        {
                            HCDebug.Log("[GetU3HostCtrl]: RegistryKey[DriverDate] error");
                        }
                        try
                        {
                            Info.strDriverVersion = hostKey.GetValue("DriverVersion") as String;
                        }
                        catch
                        {
                            HCDebug.Log("[GetU3HostCtrl]: RegistryKey[DriverVersion] error");
                        }
                        
                        bIsInfoGet = Controllayer.Api.GetUsb3HostCtrlInfo(0, ref Info, false, _PnpID);
                        HCDebug.Log("[GetU3HostCtrl]: (01) Info.eManufacturer = {0}", Info.eManufacturer);
                        // Both branches add Info; for an unknown manufacturer the PCI fallback
                        // first tries to fill it in.
                        if (Info.eManufacturer == HOST_CTRL_MFG.Unknown)
                        {
                            HCDebug.Log("[GetU3HostCtrl]: (02) Info.eManufacturer = {0}", Info.eManufacturer);
                            CheckUSBInfoByPCI(ref Info, controller.DriverKey, _PnpID);
                            listUsbInfo.Add(Info);
                        }
                        else
                        {
                            listUsbInfo.Add(Info);
                        }
                    }
                    if (hostKey != null)
                    {
                        hostKey.Close();
                    }
                }
            }
           catch
            {
            }

            return bIsInfoGet;
        }


    }
}
