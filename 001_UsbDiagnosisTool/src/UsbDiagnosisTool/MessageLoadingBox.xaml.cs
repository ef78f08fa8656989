/*
 * Shows a modal progress window while a background thread gathers platform data into a
 * PlatformInfo: OS and system details, a CPU score, display card scores, hardware encoder support,
 * a memory copy timing and USB host controllers rated against the compatibility lists in
 * Singleton.CurrentDeviceList. Show_GettingInfo resets the shared Info, starts the worker and
 * blocks in ShowDialog until the worker queues Close back onto the UI thread, then returns the
 * filled Info. The worker raises Mvm.dProcesses as it goes, and that value drives the progress
 * bar. GetMotherBoardInfo and CheckUSBInfoByPCI are separate lookups that the worker does not
 * call.
 */
using static UsbDiagnosisTool.Controllayer;
using HCControlLibrary;
using Microsoft.Win32;
using PciInfoLibrary;
using PlatformAbility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using UsbInfoDll;
using ViewModel;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// MessageLoadingBox.xaml 的互動邏輯
    /// </summary>
    public partial class MessageLoadingBox : Window
    {
        /// <summary>
        /// View model bound as the DataContext; its dProcesses percentage is written from the
        /// worker thread and sizes the progress bar.
        /// </summary>
        private ViewModel.MessageLoadingViewModel Mvm = new ViewModel.MessageLoadingViewModel();
        /// <summary>
        /// Worker started by tStartUpdateInfoThread; kept in a field so Show_GettingInfo can abort
        /// an earlier run that is still alive.
        /// </summary>
        private Thread tStartUpdateInfo;
        private string strDevice = "GC553";
        /// <summary>
        /// Result shared between the caller and the worker thread; Show_GettingInfo replaces it
        /// before the worker starts, so the worker fills the same instance that is returned.
        /// </summary>
        private PlatformInfo Info = new PlatformInfo();
        private NativeUsbLib.Device UsbController;
        [DllImport("DisplayCardDetect.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetAvailableHwEncoder(bool _bINTEL, bool _bAMD, bool _bNVIDIA);
        public MessageLoadingBox()
        {
            InitializeComponent();
            this.DataContext = Mvm;
        }
        public MessageLoadingBox(string strDevice)
        {
            InitializeComponent();
            this.DataContext = Mvm;
            this.strDevice = strDevice;
        }

        #region === Event ===
        /// <summary>
        /// Lets the window be dragged only by presses in its top 100 pixels; DragMove throws when
        /// the left button is no longer down, and the empty catch absorbs that.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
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
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region === Thread ===
        /// <summary>
        /// Builds and starts the background worker, then blocks in ShowDialog; control comes back
        /// only after the worker's queued Close runs, so by then every step below has finished or
        /// thrown. Progress goes 0, then 10 to 50 inside GetPCInfo, then 70, 90 and 100.
        /// </summary>
        public void tStartUpdateInfoThread()
        {
            tStartUpdateInfo = new Thread(new ThreadStart(() =>
            {
                Mvm.dProcesses = 0;

                HCDebug.LogToFileWithTime("Analysis Start=================================================");
                #region === Get OS & System Info ===
                // Fills in the OS, CPU name, display card names, memory, encoder support and
                // memory copy time; the CPU name set here is the input for the CPU score below.
                GetPCInfo(ref Info.PCInfo);
                #endregion === Get OS & System Info ===

                #region === Get CPU Info ===
                Info.PCInfo.dProcessorPoint = 0;
                // Scored from the processor name that GetPCInfo stored.
                CPUPOINT.CPUpoint oCPUPoint = new CPUPOINT.CPUpoint(Info.PCInfo.strProcessor);
                oCPUPoint.StartGetCPUInfo();
                Info.PCInfo.dProcessorPoint = oCPUPoint.oResult.dCPUPoint;

                HCDebug.LogToFileWithTime("CPU => " + Info.PCInfo.strProcessor + "(" + Info.PCInfo.dProcessorPoint + ")");

                #endregion === Get CPU Info ===

                #region === Get Display Card Info ===
                Mvm.dProcesses = 70;
                // Takes the name list collected in GetPCInfo and replaces it with the scored
                // result list.
                DisplayCardPoint oDisPointInfo = new DisplayCardPoint(Info.PCInfo.DisplayCardInfoList);
                oDisPointInfo.StartGetDisplayCardInfo();
                Info.PCInfo.DisplayCardInfoList = oDisPointInfo.oResultList;
                try
                {
                    // Logging only; a failure here is swallowed so the USB step still runs.
                    foreach (DisplayCardPoint.DisplayCardInfo eDisplayCardInfo in Info.PCInfo.DisplayCardInfoList)
                    {
                        HCDebug.LogToFileWithTime("DisplayCardInfo => " + eDisplayCardInfo.strCompatibility + " => " + eDisplayCardInfo.strDisplayCardName + "(" + eDisplayCardInfo.dDisplayCardPoint + ")");
                    }
                }
                catch (Exception)
                {
                }
                #endregion === Get Display Card Info ===

                #region ===  Get Usb Controller Info ===
                Mvm.dProcesses = 90;
                // Rebuilds Info.USBInfo from scratch, with one rated entry for each controller
                // that is kept.
                GetU3HostCtrl(ref Info.USBInfo);
                try
                {
                    foreach (USB_INFO eUsbInfo in Info.USBInfo)
                    {
                        HCDebug.LogToFileWithTime("usbDevice -----------" + eUsbInfo.strCaption + "------------------" + eUsbInfo.strDevicePnpid);
                        HCDebug.LogToFileWithTime("usbDevice =>" + eUsbInfo.eManufacturer + "(" + eUsbInfo.strRequestVersionDate + ")(" + eUsbInfo.strCurrentVersionDate + ")(" + eUsbInfo.strDriverVersion + ")");
                    }
                }
                catch (Exception)
                {
                }
                #endregion ===  Get Usb Controller Info ===

                Mvm.dProcesses = 100;
                HCDebug.LogToFileWithTime("Analysis End=================================================");
                #region === Get GraphicsCard ===
                try
                {
                    // Sorting by ascending score and taking the last entry picks the
                    // highest-scoring card, e.g. scores 40, 95 and 60 give the card scored 95; any
                    // exception leaves strGraphicsCard unchanged.
                    List<DisplayCardPoint.DisplayCardInfo> ListResult = Info.PCInfo.DisplayCardInfoList.OrderBy(x => x.dDisplayCardPoint).ToList();
                    DisplayCardPoint.DisplayCardInfo lastResult = ListResult.LastOrDefault();

                    Info.PCInfo.strGraphicsCard = lastResult.strDisplayCardName;
                }
                catch (Exception)
                { }
                #endregion === Get GraphicsCard ===

                #region === Shut Down Thread ===
                // Holds the window at 100% for a second before it closes.
                Thread.Sleep(1000);
                try
                {
                    // Close has to run on the UI thread, so BeginInvoke queues it there; that
                    // close ends the ShowDialog call that is blocking tStartUpdateInfoThread.
                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(delegate
                        {
                            this.Close();
                        }));
                }
                catch
                { }
                #endregion === Shut Down Thread ===
            }));
            // A background thread does not keep the process alive if the application exits while
            // it is running.
            tStartUpdateInfo.IsBackground = true;
            tStartUpdateInfo.Start();
            ShowDialog();
        }
        #endregion

        #region === Public Function ===
        /// <summary>
        /// Returns the same Info object the worker filled, once the dialog has closed.
        /// </summary>
        public PlatformInfo Show_GettingInfo()
        {   
            Info = new PlatformInfo();
            // Stops a worker from an earlier call that is still running before a fresh one starts.
            if (tStartUpdateInfo != null && tStartUpdateInfo.IsAlive == true)
            {
                tStartUpdateInfo.Abort();
                tStartUpdateInfo = null;
            }
            tStartUpdateInfoThread();
            return Info;
        }
        /// <summary>
        /// Collects the system part of PC_INFO in a fixed order and steps progress from 10 to 50,
        /// with short pauses between steps; returns true whenever it completes, and an exception
        /// from any step propagates to the caller.
        /// </summary>
        public bool GetPCInfo(ref PC_INFO PCInfo)
        {
            string strTempString = string.Empty;
            PCInfo.strPlatform = AbilityTool.IsNoteBook() == true ? "Laptop" : "Desktop";
            HCDebug.LogToFileWithTime("PC Type?\t" + PCInfo.strPlatform);
            PCInfo.strProcessor = AbilityTool.GetCpuName();
            PCInfo.oSystemInfo = AbilityTool.GetOsInfo();
            Mvm.dProcesses = 10;
            PCInfo.DisplayCardInfoList = AbilityTool.GetDisplayCardNameList();
            Thread.Sleep(100);
            Mvm.dProcesses = 20;
            PCInfo.dMemory = AbilityTool.GetMemoryGbSize();
            HCDebug.LogToFileWithTime("Memory => " + PCInfo.dMemory + " GB");
            #region === Check HW Encode Support ===
            Thread.Sleep(100);
            Mvm.dProcesses = 20;
            // When several vendors report support, the first in NVIDIA, AMD, Intel order wins, so
            // a machine with both NVIDIA and Intel support gets HWENCODE.NVIDIA; when none report
            // support the result is NOTSUPPORT.
            HwEncodeSupport eHwEncodeSupport = AbilityTool.IsSupportHwEncode();
            HCDebug.LogToFileWithTime("bIsNvidiaSupport=> " + eHwEncodeSupport.bIsNvidiaSupport);
            HCDebug.LogToFileWithTime("bIsAmdSupport=>    " + eHwEncodeSupport.bIsAmdSupport);
            HCDebug.LogToFileWithTime("bIsIntelSupport=>  " + eHwEncodeSupport.bIsIntelSupport);
            if (eHwEncodeSupport.bIsNvidiaSupport)
            {
                PCInfo.eSupportHWEncode = HWENCODE.NVIDIA;
            }
            else if (eHwEncodeSupport.bIsAmdSupport)
            {
                PCInfo.eSupportHWEncode = HWENCODE.AMD;
            }
            else if (eHwEncodeSupport.bIsIntelSupport)
            {
                PCInfo.eSupportHWEncode = HWENCODE.QSV;
            }
            else
            {
                PCInfo.eSupportHWEncode = HWENCODE.NOTSUPPORT;
            }
            #endregion === Check HW Encode Support ===
            #region === Memory Copy Test ===
            Thread.Sleep(100);
            Mvm.dProcesses = 40;
            // Stores the largest timing across the configured test cases.
            PCInfo.nSpeedTestTime = MemoryCopyTest();
            Thread.Sleep(100);
            Mvm.dProcesses = 50;
            #endregion === Memory Copy Test ===
            return true;
        }
        /// <summary>
        /// Runs AbilityTool.MemorySpeedTest once for each speedTestInfo entry and keeps the largest
        /// returned time, e.g. 12, 30 and 25 give 30. Returns 0 for an empty list; an exception
        /// stops the loop and returns the maximum reached so far.
        /// </summary>
        public int MemoryCopyTest()
        {
            int nBestTime = 0;
            try
            {
                foreach (UsbDiagnosisTool.Util.UsbCompatiblity.SpeedTestInfo oMemoryCopyTestInfo in Singleton.CurrentDeviceList.speedTestInfo)
                {
                    int nTime = AbilityTool.MemorySpeedTest((ulong)oMemoryCopyTestInfo.lResolutionAndColorSize, (ulong)oMemoryCopyTestInfo.lFpsAndTimes);
                    if (nTime > nBestTime)
                    {
                        nBestTime = nTime;
                    }
                    HCDebug.LogToFileWithTime("oMemoryCopyTestInfo =>" +
                                              oMemoryCopyTestInfo.ResolutionAndColorSize + "x" + oMemoryCopyTestInfo.FpsAndTimes + "\t" +
                                              nTime);
                }
            }
            catch (Exception)
            {
            }
            return nBestTime;
        }
        /// <summary>
        /// Walks HKLM\SYSTEM\CurrentControlSet\Enum\PCI two levels deep (device id, then instance)
        /// looking for instances whose Driver value equals _strDriverKey, and asks
        /// Api.GetUsb3HostCtrlInfo to identify the controller from their hardware IDs, writing the
        /// results into Info. Returns true as soon as a manufacturer other than 0 or Unknown is
        /// found, also true after a full walk without one, and false only when an exception escapes
        /// the walk.
        /// </summary>
        private bool CheckUSBInfoByPCI(ref USB_INFO Info, string _strDriverKey, string _PnpID, bool bIsSure = false)
        {
            try
            {
                //=========PCI===========
                Microsoft.Win32.RegistryKey regPCI = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\PCI\", false);
                foreach (string pciSubKeyName in regPCI.GetSubKeyNames())
                {
                    foreach (string PCISubKeyName in regPCI.OpenSubKey(pciSubKeyName).GetSubKeyNames())
                    {
                        string strCurrentVersion = "";

                        // Instances without a Driver value throw here; the empty catch absorbs it
                        // and the empty string is compared instead.
                        try
                        {
                            strCurrentVersion = regPCI.OpenSubKey(pciSubKeyName).OpenSubKey(PCISubKeyName).GetValue("Driver").ToString();
                        }
                        catch { }
                        if (_strDriverKey == strCurrentVersion)
                        {
                            //get HardwareID
                            string[] Strings = regPCI.OpenSubKey(pciSubKeyName).OpenSubKey(PCISubKeyName).GetValue("HardwareID") as string[];
                            string strHardwareID = regPCI.OpenSubKey(pciSubKeyName).OpenSubKey(PCISubKeyName).GetValue("HardwareID") as string;
                            if (Strings != null && Strings.Length > 0)
                            {
                                foreach (string str in Strings)
                                {
                                    HCDebug.LogToFileWithTime((Info.strCaption + "C+ =>  " + Info.eManufacturer));
                                    // Strips the bus prefix and uppercases, e.g. pci\ven_a&dev_b
                                    // becomes VEN_A&DEV_B, which is the form passed on as the PnP
                                    // id.
                                    _PnpID = str.ToUpper().Replace("PCI\\", "");
                                    HCDebug.LogToFileWithTime("" + Info.strCaption + "C+ =>  " + _PnpID);
                                    Api.GetUsb3HostCtrlInfo(0, ref Info, false, _PnpID, bIsSure);
                                    HCDebug.LogToFileWithTime((Info.strCaption + "C- =>  " + Info.eManufacturer));
                                    // The first hardware ID that resolves to a known manufacturer
                                    // is recorded as the device PnP id and ends the search.
                                    if (Info.eManufacturer != 0 && Info.eManufacturer != HOST_CTRL_MFG.Unknown)
                                    {
                                        HCDebug.LogToFileWithTime(Info.strDevicePnpid + " =>  " + _PnpID);
                                        Info.strDevicePnpid = _PnpID;
                                        break;
                                    }
                                }
                            }
                            // Single-string fallback, tried only when the multi-string IDs left
                            // the manufacturer unresolved.
                            if (!String.IsNullOrEmpty(strHardwareID))
                            {
                                if (Info.eManufacturer == HOST_CTRL_MFG.Unknown || Info.eManufacturer == 0)
                                {
                                    HCDebug.LogToFileWithTime((Info.strCaption + "C++ =>  " + Info.eManufacturer));
                                    _PnpID = strHardwareID.ToUpper().Replace("PCI\\", "");
                                    HCDebug.LogToFileWithTime("" + Info.strCaption + "C++ =>  " + _PnpID);
                                    Api.GetUsb3HostCtrlInfo(0, ref Info, false, _PnpID, bIsSure);
                                    HCDebug.LogToFileWithTime((Info.strCaption + "C-- =>  " + Info.eManufacturer));
                                    if (Info.eManufacturer != 0 && Info.eManufacturer != HOST_CTRL_MFG.Unknown)
                                    {
                                        HCDebug.LogToFileWithTime(Info.strDevicePnpid + " =>  " + _PnpID);
                                        Info.strDevicePnpid = _PnpID;
                                    }
                                }
                            }
                            if (Info.eManufacturer != HOST_CTRL_MFG.Unknown && Info.eManufacturer != 0)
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
        /// <summary>
        /// Reads the board maker, product, version and BIOS version, then rates the board by
        /// case-insensitive substring matches of list entry names against the product name: a
        /// blacklist match alone gives NotSupport, a whitelist match alone gives Support, and both
        /// or neither gives Unknow. Entries with blank names are ignored. Returns false if any step
        /// throws, and in that case Info may be only partly filled.
        /// </summary>
        public bool GetMotherBoardInfo(ref MOTHERBOARD_INFO Info)
        {
            bool bResult = false;
            // get from WMI
            try
            {
                Info = new MOTHERBOARD_INFO();

                PciInfoLibrary.PciLibrary oPciTool = new PciLibrary();
                PciInfoLibrary.PciLibrary.BaseBoardInfo BoardInfo = oPciTool.GetBaseBoard();
                Info.strManufacturer = BoardInfo.strManufacturer;
                Info.strProductName = BoardInfo.strProductName;
                Info.strVersion = BoardInfo.strVersion;
                Info.strBIOSVersion = oPciTool.GetBiosVersion();

                List<UsbDiagnosisTool.Util.UsbCompatiblity.MotherBoardInfo> matchBlackList = Singleton.CurrentDeviceList.motherBoardLimit.BlackList.FindAll(x => !string.IsNullOrWhiteSpace(x.Name) && BoardInfo.strProductName.ToLower().Contains(x.Name.ToLower()));
                List<UsbDiagnosisTool.Util.UsbCompatiblity.MotherBoardInfo> matchWhiteList = Singleton.CurrentDeviceList.motherBoardLimit.WhiteList.FindAll(x => !string.IsNullOrWhiteSpace(x.Name) && BoardInfo.strProductName.ToLower().Contains(x.Name.ToLower()));
                bool useBlackList = matchBlackList != null && matchBlackList.Count > 0;
                bool useWhiteList = matchWhiteList != null && matchWhiteList.Count > 0;
                if (useBlackList && !useWhiteList)
                {
                    Info.eState = State.NotSupport;
                }
                else if (!useBlackList && useWhiteList)
                {
                    Info.eState = State.Support;
                }
                else
                {
                    Info.eState = State.Unknow;
                }

                bResult = true;
                HCDebug.LogToFileWithTime("GetMotherBoardInfo => MotherBoard --" + Info.strProductName + "--" + Info.strManufacturer);
                HCDebug.LogToFileWithTime("GetMotherBoardInfo => MotherBoard --" + Info.strVersion + "--" + Info.strBIOSVersion);
                HCDebug.LogToFileWithTime("GetMotherBoardInfo => MotherBoard --" + Info.eState);
            }
            catch (Exception)
            {
            }
            return bResult;
        }
        /// <summary>
        /// Replaces listUsbInfo with one USB_INFO for each current controller, each rated against
        /// usbLimit; if enumeration or rating throws, it logs the exception and returns false,
        /// keeping whatever entries were already added.
        /// </summary>
        public bool GetU3HostCtrl(ref List<USB_INFO> listUsbInfo)
        {
            bool bResult = false;
            try
            {
                listUsbInfo = new List<USB_INFO>();

                // Creates the shared library on first use and refreshes it on later calls, so the
                // controller list reflects the current hardware.
                if (Singleton.oUsbLibrary == null)
                {
                    Singleton.oUsbLibrary = new UsbInfoLibrary();
                }
                else
                {
                    Singleton.oUsbLibrary.Refresh();
                }
                Singleton.oUsbLibrary.Refresh();
                List<NativeUsbLib.UsbController> listControllers = Singleton.oUsbLibrary.GetCurrentUsbController();

                bool bIsU3Supported = false;
                // The USB 3 requirement from the config applies only when the blacklist or
                // whitelist has entries; when both are empty, every controller is kept.
                if (Singleton.CurrentDeviceList.usbLimit.BlackList.Count > 0 || Singleton.CurrentDeviceList.usbLimit.WhiteList.Count > 0)
                {
                    bIsU3Supported = Singleton.CurrentDeviceList.usbLimit.bIsNeedU3;
                }

                foreach (NativeUsbLib.UsbController controller in listControllers)
                {
                    if (bIsU3Supported == true && Singleton.oUsbLibrary.IsControllerSupportUsb30Upper(controller) == false)
                    {
                        continue;
                    }
                    USB_INFO usbContorllerInfo = new USB_INFO();
                    usbContorllerInfo.strDriverVersion = controller.DriverVersion;
                    usbContorllerInfo.strDevicePnpid = Singleton.oUsbLibrary.GetID(controller);
                    usbContorllerInfo.strCurrentVersionDate = controller.DriverDate;
                    // The caption falls back from Name to DeviceDescription to "Unknown", moving
                    // on whenever the earlier one is blank.
                    usbContorllerInfo.strCaption = string.IsNullOrWhiteSpace(controller.Name) ? (string.IsNullOrWhiteSpace(controller.DeviceDescription) ? "Unknown" : controller.DeviceDescription) : controller.Name;
                    usbContorllerInfo.eManufacturer = GetUsbManufacturer(usbContorllerInfo.strDevicePnpid);

                    // Each list picks its first entry whose id is a case-insensitive substring of
                    // the controller's PnP id.
                    UsbDiagnosisTool.Util.UsbCompatiblity.UsbInfo oBlackListUsbInfo = Singleton.CurrentDeviceList.usbLimit.BlackList.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.strUsbId) && usbContorllerInfo.strDevicePnpid.ToLower().Contains(x.strUsbId.ToLower()));
                    UsbDiagnosisTool.Util.UsbCompatiblity.UsbInfo oWhiteListUsbInfo = Singleton.CurrentDeviceList.usbLimit.WhiteList.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.strUsbId) && usbContorllerInfo.strDevicePnpid.ToLower().Contains(x.strUsbId.ToLower()));

                    bool isControllerInBlackList = false;
                    // An entry that has a driver list blacklists the controller only when IsInList
                    // matches its driver version; an entry without one blacklists the controller
                    // outright.
                    if (!string.IsNullOrWhiteSpace(oBlackListUsbInfo.strUsbId))
                    {
                        if (oBlackListUsbInfo.driverList != null && oBlackListUsbInfo.driverList.Count > 0)
                        {
                            //It is not controller but driver in the black list.
                            isControllerInBlackList = UsbDiagnosisTool.Util.UsbCompatiblity.IsInList(oBlackListUsbInfo.driverList, controller.DriverVersion, true);
                        }
                        else
                        {
                            //It is controller in black list
                            isControllerInBlackList = true;
                        }
                    }

                    bool isControllerInWhiteList = false;
                    if (!string.IsNullOrWhiteSpace(oWhiteListUsbInfo.strUsbId))
                    {
                        if (oWhiteListUsbInfo.driverList != null && oWhiteListUsbInfo.driverList.Count > 0)
                        {
                            //It is not controller but driver in the white list.
                            isControllerInWhiteList = UsbDiagnosisTool.Util.UsbCompatiblity.IsInList(oWhiteListUsbInfo.driverList, controller.DriverVersion, false);
                        }
                        else
                        {
                            //It is controller in white list
                            isControllerInWhiteList = true;
                        }
                    }

                    // The blacklist wins over the whitelist, so a controller matched by both is
                    // NotSupport.
                    if (isControllerInBlackList)
                    {
                        usbContorllerInfo.eState = State.NotSupport;
                    }
                    else if (isControllerInWhiteList)
                    {
                        usbContorllerInfo.eState = State.Support;
                    }
                    else
                    {
                        usbContorllerInfo.eState = State.Unknow;
                    }

                    listUsbInfo.Add(usbContorllerInfo);
                }
                bResult = true;
            }
            catch (Exception e)
            {
                HCDebug.LogToFileWithTime("" + e);
            }
            return bResult;
        }
        /// <summary>
        /// Maps a PnP id to a host controller vendor by the first ven_ tag it finds, ignoring case;
        /// ids with none of these tags give Unknown. A null id throws at ToLower.
        /// </summary>
        public HOST_CTRL_MFG GetUsbManufacturer(string strUsbId)
        {
            HOST_CTRL_MFG usbManufacturer = HOST_CTRL_MFG.Unknown;

            string str = strUsbId.ToLower();

            if (str.Contains("ven_8086"))
            {
                usbManufacturer = HOST_CTRL_MFG.Intel;
            }
            else if (str.Contains("ven_1b21"))
            {
                usbManufacturer = HOST_CTRL_MFG.ASMedia;
            }
            else if (str.Contains("ven_1022"))
            {
                usbManufacturer = HOST_CTRL_MFG.AMD;
            }
            else if (str.Contains("ven_1106"))
            {
                usbManufacturer = HOST_CTRL_MFG.VIA;
            }
            else if (str.Contains("ven_1912") || str.Contains("ven_1033"))
            {
                usbManufacturer = HOST_CTRL_MFG.Renesas;
            }
            else if (str.Contains("ven_1b73"))
            {
                usbManufacturer = HOST_CTRL_MFG.Fresco;
            }

            return usbManufacturer;
        }
        #endregion === Public Function ===
    }
}
