/*
 * Wraps a COM diagnosis engine behind bool-returning methods that swallow exceptions and report
 * failure as false, and adds WMI queries for host controller, driver provider, display, chassis
 * and memory data. The engine object is created once from a fixed CLSID and held in a static
 * field. A speed test runs as a cycle: RunUsbSpeedTest starts the engine and a one-second
 * DispatcherTimer, and each tick reads the rate through GetDiagnosisRate and folds it into
 * AverageRate. The first failed read ends the test: AssessRate may cap the average depending on
 * the controller found through GetUsbHostController and GetDriverProvider, the capped value is
 * saved against the PnP ID and port stored at start, and OnDiagnosisStopEvent reports it scaled by
 * 1024. GetManufacturerInfo maps PnP ID substrings to a manufacturer group and required-version
 * string, which GetUsb3HostCtrlInfo copies into a USB_INFO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using UsbDiagnosisGraphLib;
using System.Runtime.InteropServices;
using System.Security;
using System.Management;
using System.Windows;
using UsbInfoDll;
using System.Threading;
using HCControlLibrary;
using PlatformAbility;
using PciInfoLibrary;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// Access normally goes through the Api singleton, but the constructor is public, so further
    /// instances can exist; they share the static engine object, yet each has its own timer,
    /// average and last-diagnosis state.
    /// </summary>
    public sealed class Controllayer
    {
        #region Static Members

        // Single Object for avoid delay
        private static volatile Controllayer m_oInstance = null;

        // Interface Core
        private static volatile IAVerUsbDiagnosis m_oInterfaceUSB = null;

        // ASMedia PnpID => PCI\VEN_1B21&DEV_1042&SUBSYS_10CB1B21&REV_01\3&17c7e385&0&41
        private const string ASMedia_PnpID = "VEN_1B21&DEV_1042";
        // ASMedia VendorID => VEN_1B21
        private const string ASMedia_VendorID = "VEN_1B21";
        // ASMedia Provider => ASMedia
        private const string ASMedia_Provider = "ASMedia";

        #endregion


        #region Members

        // Store last diagnosis.
        // Normally stores 0, When RunUsbSpeedTest has called.
        // Stored pnp and port which is diagnosing.
        private DIAGNOSIS_INFO m_structLastDiagnosis;

        // Timer for report the progress of diagnosis during the overall diagnosis period.
        private DispatcherTimer m_tDiagnosisTimer;

        // The average rate of diagnosis during the overall diagnosis period.
        private long m_lAverageRate;

        // Number of timer ticks since the diagnosis started.
        private uint m_nCount;

        #endregion


        #region Public struct

        /// <summary>
        /// Records which device and port a running test belongs to, so the stop branch of
        /// OnDiagnosisTimer can save the result against them; being a struct, it is copied on
        /// assignment, and Controllayer keeps it in a field and clears it in place through Reset.
        /// </summary>
        public struct DIAGNOSIS_INFO
        {
            private string m_strPnpID;
            private uint m_unPort;
            private long m_lAverageRate;

            public DIAGNOSIS_INFO(string strDevicePnpID, uint unUSBPort)
            {
                m_strPnpID = strDevicePnpID;
                m_unPort = unUSBPort;
                m_lAverageRate = 0;
            }

            public string strPnpID
            {
                get { return m_strPnpID; }
            }

            public uint unPort
            {
                get { return m_unPort; }
            }

            public long AverageRate
            {
                get
                {
                    return m_lAverageRate;
                }
                set
                {
                    m_lAverageRate = value;
                }
            }

            /// <summary>
            /// Sets the PnP ID to null rather than to an empty string; RunUsbSpeedTest calls this
            /// on a successful stop request, and the timer calls it after saving a result.
            /// </summary>
            public void Reset()
            {
                m_strPnpID = null;
                m_unPort = 0;
                m_lAverageRate = 0;
            }
        }

        #endregion


        #region Public Events

        /// <summary>
        /// The lAverageRate handed to handlers is the final average after AssessRate and
        /// multiplication by 1024, not the unscaled value passed to SaveDiagnosisResult.
        /// </summary>
        public delegate void OnDiagnosisStop(Object senter, Int64 lAverageRate);

        /// <summary>
        /// The setter is private: only the timer tick and RunUsbSpeedTest change it, so between
        /// tests it keeps the last scaled result until the next RunUsbSpeedTest clears it to zero.
        /// </summary>
        public long AverageRate
        {
            get
            {
                return m_lAverageRate;
            }
            private set
            {
                m_lAverageRate = value;
            }
        }

        /// <summary>
        /// Raised from OnDiagnosisTimer, and therefore on the dispatcher of the thread that
        /// constructed this instance; a stop requested through RunUsbSpeedTest stops the timer
        /// first and raises nothing.
        /// </summary>
        public event OnDiagnosisStop OnDiagnosisStopEvent;

        #endregion


        // Constructor
        public Controllayer()
        {
            // Every exception is swallowed here: if creating the COM object throws,
            // m_oInterfaceUSB stays null and the timer is not created either, so every engine
            // wrapper below then returns false without calling anything.
            try
            {
                // The engine is static and is created only while still null, so later instances
                // reuse the first one.
                if (m_oInterfaceUSB == null)
                {
                    m_oInterfaceUSB = (AVerUsbDiagnosis)Activator.CreateInstance(
                              Marshal.GetTypeFromCLSID(new Guid("5FC839A7-0421-4C14-A68F-ED75C5610207")));
                }

                if (m_tDiagnosisTimer == null)
                {
                    // DispatcherTimer binds to the dispatcher of the constructing thread, so the
                    // first Api access decides where ticks run; that thread needs a running
                    // dispatcher loop for any tick to arrive.
                    m_tDiagnosisTimer = new DispatcherTimer();
                    m_tDiagnosisTimer.Tick += OnDiagnosisTimer;
                    // One-second sampling period: the average is updated at most once per tick.
                    m_tDiagnosisTimer.Interval = TimeSpan.FromMilliseconds(1000);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Stops and unhooks the timer before uninitializing the engine, so no tick can call into
        /// an uninitialized engine; the static engine reference and the singleton stay set, and
        /// exceptions are swallowed.
        /// </summary>
        public void Release()
        {
            try
            {
                if (null != m_tDiagnosisTimer)
                {
                    if (m_tDiagnosisTimer.IsEnabled)
                    {
                        m_tDiagnosisTimer.Stop();
                    }
                    m_tDiagnosisTimer.Tick -= OnDiagnosisTimer;
                }

                UninitilizeDevice();
            }
            catch (Exception e)
            {
            }
        }


        #region Public Get Instance
        /// <summary>
        /// Double-checked locking: the volatile field lets the unlocked first check see a fully
        /// constructed instance, and the second check inside the lock keeps two racing threads from
        /// both constructing one.
        /// </summary>
        public static Controllayer Api
        {
            get
            {
                if (null == m_oInstance)
                {
                    lock (syncRoot)
                    {
                        if (null == m_oInstance)
                        {
                            m_oInstance = new Controllayer();
                        }
                    }
                }

                return m_oInstance;
            }
        }
        /// <summary>
        /// A static field initializer, so it is set before any static member is used and the lock
        /// in Api never receives null.
        /// </summary>
        private static object syncRoot = new Object();

        #endregion


        #region USB3.0 I/F
        // Public Interface
        public bool InitilizeDevice()
        {
            bool bResult = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    // Uninitializing first means a repeated call restarts the engine from the
                    // uninitialized state instead of initializing it twice; if either call throws
                    // the result is false and the engine may be left uninitialized.
                    m_oInterfaceUSB.UninitializeDevice();
                    m_oInterfaceUSB.InitializeDevice();
                    bResult = true;
                }
                catch (Exception e)
                {
                    bResult = false;
                }
            }

            return bResult;
        }

        public bool UninitilizeDevice()
        {
            bool bResult = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    // Returns false both when no engine exists and when the call throws, so a
                    // caller cannot tell those cases apart.
                    m_oInterfaceUSB.UninitializeDevice();
                    bResult = true;
                }
                catch (Exception e)
                {
                    bResult = false;
                }
            }

            return bResult;
        }
        #endregion


        #region I/F to Library test by COM
        /// <summary>
        /// Set enable or disable for usb speed test
        /// </summary>
        /// <param name="bEnable"></param>
        /// <returns></returns>
        public bool SetEnableScaler(bool bEnable)
        {
            bool bResult = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    // The engine takes an integer flag: 1 enables, 0 disables.
                    if (bEnable) m_oInterfaceUSB.SetEnableScaler(1); else m_oInterfaceUSB.SetEnableScaler(0);
                    bResult = true;
                }
                catch (Exception e)
                {
                    bResult = false;
                }
            }
            return bResult;
        }

        /// <summary>
        /// Get the status of this Enable or Disable
        /// </summary>
        /// <param name="refbEnable"></param>
        /// <returns></returns>
        public bool GetEnableScaler(ref bool refbEnable)
        {
            bool bResult = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    int iVal = -1;
                    // Any nonzero engine value reads as enabled, since Convert.ToBoolean(int) is
                    // true for every value except 0; refbEnable is left untouched when the call
                    // throws.
                    m_oInterfaceUSB.GetEnableScaler(out iVal);
                    refbEnable = Convert.ToBoolean(iVal);
                    bResult = true;
                }
                catch (Exception e)
                {
                    bResult = false;
                }
            }
            return bResult;
        }
        #endregion


        #region Diagnosis
        // When Diagnosing, timer period will report rate.
        private void OnDiagnosisTimer(object sender, EventArgs e)
        {
            // Runs once per second while a test is active. A successful read updates the running
            // average; a failed read is taken as the end of the test and runs the stop sequence:
            // stop timer and engine, cap and scale the average, save, then notify.
            if ((m_oInterfaceUSB != null) && (m_tDiagnosisTimer != null))
            {
                bool bResult = false;
                Int64 iTempRate = 0;

                // Get Diagosis Rate
                bResult = GetDiagnosisRate(ref iTempRate);

                // Get Diagosis Result Correctly
                if (bResult)
                {
                    // Calculate average rate
                    if (m_nCount > 0)
                    {
                        // Each new sample is averaged with the previous average, so older samples
                        // weigh less: samples 500, 200, 100, 300 give nothing for 500, then 200,
                        // then 150, then 225. A zero average is replaced outright by the next
                        // sample.
                        if (0 == AverageRate)
                            AverageRate = iTempRate;
                        else
                            AverageRate = (Int64)((AverageRate + iTempRate) * 0.5);
                    }
                    // m_nCount is cleared in the stop branch below and by every RunUsbSpeedTest
                    // call, so each test drops its own first sample.
                    m_nCount++;
                }
                // Get Diagosis Result not Correctly If diagnosis stop.
                else
                {
                    // Stop Timer
                    m_tDiagnosisTimer.Stop();

                    //Stop speed test
                    m_oInterfaceUSB.RunUsbSpeedTest(0, 0);

                    // Reset count
                    m_nCount = 0;

                    // Get Average by bit
                    AverageRate = AssessRate(AverageRate);
                    // The capped average is what gets saved, narrowed to 32 bits by the cast; for
                    // example an average of 130000 on a controller that AssessRate caps becomes
                    // 121689 here.
                    UInt32 rate = (uint)AverageRate;
                    // Only the reported value is scaled: continuing the example, 121689 * 1024 =
                    // 124609536 goes to handlers and stays readable through AverageRate.
                    AverageRate = AverageRate * 1024;

                    // Save result
                    if ("" != m_structLastDiagnosis.strPnpID)
                    {
                        if ("" != m_structLastDiagnosis.unPort.ToString())
                        {
                            // Saves under the PnP ID and port stored when the test started, then
                            // clears them; the return value of SaveDiagnosisResult is not checked,
                            // so a failed save still lets the event fire.
                            SaveDiagnosisResult(m_structLastDiagnosis.strPnpID, m_structLastDiagnosis.unPort, rate);
                            m_structLastDiagnosis.Reset();
                        }
                    }

                    // hello UI, I have done
                    if (OnDiagnosisStopEvent != null)
                    {
                        // Handlers run on the timer's dispatcher thread, after the timer and the
                        // engine have been stopped.
                        OnDiagnosisStopEvent(this, AverageRate);
                    }
                }
            }
        }

        /// <summary>
        /// According USB PnpID to diagnosis
        /// </summary>
        /// <param name="bEnable"></param>
        /// <param name="strPnpID"></param>
        /// <returns></returns>
        public bool RunUsbSpeedTest(bool bEnable, string strPnpID, UInt32 unPort)
        {
            // Starting needs bEnable and a PnP ID other than the empty string; any other
            // combination sends the stop command. In every case a running timer is stopped and the
            // average and sample count are cleared; then, on success, a start stores the device
            // and starts the timer, while a stop clears the stored device.
            bool bResult = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    if (bEnable && "" != strPnpID)
                    {
                        // Arguments (1, 5) start the engine here, GetIsDeviceOccupy uses (1, 1)
                        // for its short probe, and every caller stops it with (0, 0).
                        m_oInterfaceUSB.RunUsbSpeedTest(1, 5);
                    }
                    else
                    {
                        m_oInterfaceUSB.RunUsbSpeedTest(0, 0);
                    }

                    // A start without a PnP ID only stops the engine, so it reports failure.
                    bResult = !bEnable || "" != strPnpID;
                }
                catch (Exception e)
                {
                    bResult = false;
                }

                // Delegate the timer
                if (m_tDiagnosisTimer != null)
                {
                    if (m_tDiagnosisTimer.IsEnabled)
                    {
                        // A timer left running from an earlier test is stopped here, so that
                        // test's stop branch never runs and nothing from it is saved or reported.
                        m_tDiagnosisTimer.Stop();
                    }

                    // This happens even when the engine call failed, so a failed call still clears
                    // the last result and the sample count.
                    AverageRate = 0;
                    m_nCount = 0;
                }

                if (bResult)
                {
                    // Start diagnosis
                    if (bEnable)
                    {
                        // Store which was diagnosising, when diagnosis stop and save data.
                        m_structLastDiagnosis = new DIAGNOSIS_INFO(strPnpID, unPort);

                        // The timer starts only after the engine call succeeded, so the first tick
                        // comes one interval later, and its sample is dropped because m_nCount was
                        // just cleared.
                        if (m_tDiagnosisTimer != null)
                        {
                            m_tDiagnosisTimer.Start();
                        }
                    }
                    else
                    {
                        // Because the timer was stopped above, a successful stop saves no result
                        // and raises no OnDiagnosisStopEvent.
                        m_structLastDiagnosis.Reset();
                    }
                }
            }

            return bResult;
        }

        /// <summary>
        /// Excute when timer period ended.
        /// </summary>
        /// <param name="reflRate"></param>
        /// <returns></returns>
        public bool GetDiagnosisRate(ref Int64 reflRate)
        {
            bool bResult = false;

            if (m_oInterfaceUSB != null)
            {
                try
                {
                    // The timer tick treats a false return from this method, caused by a throwing
                    // call or a missing engine, as the end of the test.
                    m_oInterfaceUSB.GetDiagnosisRate(out reflRate);
                    bResult = true;
                }
                catch (Exception e)
                {
                }
            }

            return bResult;
        }
        #endregion


        #region About USB
        /// <summary>
        /// Gets the USB port of the device.
        /// </summary>
        /// <param name="strPnpID">The device pnp ID.</param>
        /// <param name="refunPort">The port.</param>
        /// <param name="refstrFullPortName">Full name of the port.</param>
        /// <returns></returns>
        public bool GetDeviceUsbPort(string strPnpID, ref UInt32 refunPort, ref string refstrFullPortName)
        {
            bool bResult = false;

            if (m_oInterfaceUSB != null)
            {
                try
                {
                    // The two lookups run in order; if only the second throws, refunPort already
                    // holds the port yet the method returns false.
                    m_oInterfaceUSB.GetDeviceUsbPort(strPnpID, out refunPort);
                    m_oInterfaceUSB.GetDeviceUsbPosition(strPnpID, out refstrFullPortName);
                    bResult = true;
                }
                catch (Exception e)
                {
                }
            }

            return bResult;
        }

        /// <summary>
        /// Gets the device number.
        /// </summary>
        /// <returns></returns>
        public bool GetDeviceNumber(ref UInt32 refunNumber)
        {
            UInt16 usDevice = 0;

            bool bResult = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    m_oInterfaceUSB.GetDeviceNumber(out usDevice);

                    // The engine reports a 16-bit count, widened here into the caller's 32-bit
                    // value.
                    refunNumber = usDevice;
                    bResult = true;
                }
                catch (Exception e)
                {
                }
            }

            return bResult;
        }

        /// <summary>
        /// Gets the device pnp ID.
        /// </summary>
        /// <param name="refstrPnpID">The STR pnp ID.</param>
        /// <returns></returns>
        public bool GetDevicePnpID(ref string refstrPnpID)
        {
            bool bResult = false;

            if (m_oInterfaceUSB != null)
            {
                try
                {
                    // The PnP ID obtained here is what GetUsbHostController searches the WMI
                    // association rows for.
                    m_oInterfaceUSB.GetDevicePnpID(out refstrPnpID);
                    bResult = true;
                }
                catch (Exception e)
                {
                }
            }

            return bResult;
        }

        public bool SaveDiagnosisResult(string bstrPnpID, UInt32 ulPort, UInt32 ulRate)
        {
            bool bResult = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    // Called from the timer's stop branch with the capped, unscaled rate.
                    m_oInterfaceUSB.SaveDiagnosisResult(bstrPnpID, ulPort, ulRate);
                    bResult = true;
                }
                catch (Exception e)
                {
                }
            }
            return bResult;
        }

        /// <summary>
        /// Set enable or disable for safe mode
        /// </summary>
        /// <param name="bEnable"></param>
        /// <returns></returns>
        public bool SetSafeMode(bool bEnable)
        {
            bool bResult = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    if (bEnable) m_oInterfaceUSB.SetSafeMode(1); else m_oInterfaceUSB.SetSafeMode(0);
                    bResult = true;
                }
                catch (Exception e)
                {
                }
            }
            return bResult;
        }

        /// <summary>
        /// Get the status of safe mode
        /// </summary>
        /// <param name="refbEnable"></param>
        /// <returns></returns>
        public bool GetSafeMode(ref bool refbEnable)
        {
            bool bResult = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    int iVal = 0;
                    m_oInterfaceUSB.GetSafeMode(out iVal);
                    // As with the scaler flag, any nonzero engine value means enabled.
                    refbEnable = Convert.ToBoolean(iVal);
                    bResult = true;
                }
                catch (Exception e)
                {
                }
            }

            return bResult;
        }

        /// <summary>
        /// Verifies that usb3. If data is zero, check the USB version
        /// </summary>
        /// <param name="refbIsUsb3">if set to <c>true</c> the device is connected on USB 3.</param>
        /// <returns></returns>
        public bool GetIsConnectOnUsb3(ref bool refbIsUsb3)
        {
            bool bResult = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    Int32 iVal = 0;
                    // A nonzero engine value means the device is on USB 3.
                    m_oInterfaceUSB.GetIsConnectOnUsb3(out iVal);
                    refbIsUsb3 = Convert.ToBoolean(iVal);
                    bResult = true;
                }
                catch (Exception e)
                {
                }
            }

            return bResult;
        }

        /// <summary>
        /// Host controller must exist for test USB speed
        /// So, if RunUsbSpeedTest return true, this device is occupy.
        /// </summary>
        /// <returns></returns>
        public bool GetIsDeviceOccupy()
        {
            // Probes the engine with a short test: it starts with (1, 1), blocks the calling
            // thread for 500 ms, then sends the stop command. The result is true whenever neither
            // call throws; the timer, the average and the stored device are not touched, though a
            // test started by RunUsbSpeedTest also receives the stop command.
            bool bResult = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    m_oInterfaceUSB.RunUsbSpeedTest(1, 1);
                    System.Threading.Thread.Sleep(500);
                    m_oInterfaceUSB.RunUsbSpeedTest(0, 0);
                    bResult = true;
                }
                catch (Exception e)
                {
                }
            }

            return bResult;
        }

        /// <summary>
        /// Gets the USB host controller.
        /// </summary>
        /// <param name="strDeviceID"></param>
        public bool GetUsbHostController(ref string strDeviceID)
        {
            // Finds the controller of the engine's current device through WMI associations, where
            // each Win32_USBControllerDevice row links a controller (Antecedent) to a device
            // (Dependent). Returns false, leaving strDeviceID unchanged, if the PnP ID cannot be
            // read or no row matches.
            bool bResult = false;
            string strPnpID = "";

            // Get PnpID
            if (GetDevicePnpID(ref strPnpID))
            {
                // Get all of host controller
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_USBControllerDevice"))
                using (ManagementObjectCollection oControllerDevices = searcher.Get())
                if (null != searcher)
                {
                    foreach (ManagementObject queryObj in oControllerDevices)
                    {
                        // Reset for each row, so an Antecedent from one row is never paired with a
                        // match found in another.
                        PropertyData DeviceIDProperty = null;
                        bool bMapping = false;
                        foreach (PropertyData data in queryObj.Properties)
                        {
                            if (data.Name.Equals("Antecedent"))
                            {
                                // Kept until the row's Dependent is checked, because the answer is
                                // the controller path, not the device path.
                                DeviceIDProperty = data;
                            }
                            else if (data.Name.Equals("Dependent"))
                            {
                                // Dependent is a WMI object path, which doubles each backslash of
                                // the PnP ID.
                                if (data.Value.ToString().Contains(strPnpID.Replace(@"\", @"\\")))
                                {
                                    bMapping = true;
                                    // Stops scanning this row's properties once the device
                                    // matches.
                                    break;
                                }
                            }
                        }

                        // Get USB 3.0 Host Controller info
                        if (bMapping && (null != DeviceIDProperty) && (null != DeviceIDProperty.Value))
                        {
                            // The Antecedent is an object path ending in DeviceID="..."; removing
                            // the quotes and taking the text after the first '=' leaves the
                            // controller ID with its doubled backslashes, e.g. a path ending
                            // DeviceID="PCI\\A\\B" yields PCI\\A\\B.
                            strDeviceID = DeviceIDProperty.Value.ToString().Replace("\"", string.Empty).Split('=')[1];
                            bResult = true;
                            // The first matching row decides the result.
                            break;
                        }
                    }// Get all of host controller
                }// USB 3.0 Host Controller is Exist
            }// Get USB 3.0 Host Controller info

            return bResult;
        }

        /// <summary>
        /// Asks a driver's provider is the according USB 3.0 Host Controller.
        /// </summary>
        /// <param name="strProvider">The provider.</param>
        /// <param name="strDeviceID"></param>
        /// <returns></returns>
        public bool GetDriverProvider(ref string strProvider, string strDeviceID)
        {
            // Looks up the signed driver of the controller found by GetUsbHostController;
            // strProvider is set only when a matching driver with a provider name is found, and an
            // empty ID returns false without querying.
            bool bResult = false;

            // 0.
            // The below news will check the USB 3.0 Host Controller's driver provider.
            // Because of main reason is if use which USB 3.0 Host Controller's driver version is not correct, 
            // Diagnosis Engine will attempt 121689 rate every time.

            // 2.
            // According USB 3.0 Host Controller PNPID check the driver provider
            if (!string.IsNullOrEmpty(strDeviceID))
            {
                // Get all of host controller driver provider for check the usb host controller is ASMedia or not
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_PnPSignedDriver"))
                using (ManagementObjectCollection oDrivers = searcher.Get())
                if (null != searcher)
                {
                    // Backslashes are dropped from both sides of the comparison, so the doubled
                    // ones from the WMI path match the single ones in each driver's DeviceID:
                    // PCI\\A\\B and PCI\A\B both become PCIAB.
                    strDeviceID = strDeviceID.Replace(@"\", @"");

                    foreach (ManagementObject queryObj in oDrivers)
                    {
                        object objDeviceID = queryObj["DeviceID"];
                        // Tests whether the controller ID contains each driver's ID, and the first
                        // driver that passes decides the outcome.
                        if ((null != objDeviceID) && (strDeviceID.Contains(objDeviceID.ToString().Replace(@"\", @""))))
                        {
                            object objDriverProviderName = queryObj["DriverProviderName"];
                            if (null == objDriverProviderName)
                            {
                                // A matching driver without a provider name ends the search with
                                // false instead of trying later drivers.
                                break;
                            }

                            strProvider = objDriverProviderName.ToString();
                            bResult = true;

                            break;
                        }
                    }// Get all of host controller
                }// Get driver provider
            }

            return bResult;
        }

        /// <summary>
        /// On an ASMedia host controller the rate is capped at 121689,
        /// unless a driver of another provider runs on Windows 8 or later.
        /// </summary>
        /// <param name="lRate">The rate.</param>
        /// <returns></returns>
        private Int64 AssessRate(Int64 lRate)
        {
            // Starts from the input rate; a cap applies only when the controller ID contains
            // ASMedia_VendorID and the provider check does not clear it. This local shadows the
            // field of the same name, so the field is not changed here.
            Int64 m_lAverageRate = lRate;

            // 1. Get this device is ASMedia
            string strCurDeviceID = "";
            if (GetUsbHostController(ref strCurDeviceID))
            {
                // Verifies that this device is include ASMedia VendorID
                if (strCurDeviceID.Contains(ASMedia_VendorID))
                {
                    // 2. Asks a driver's provider is the according USB 3.0 Host Controller.
                    string sProvider = "";
                    // Defaults to capping: a failed provider lookup, a null provider, a provider
                    // name containing ASMedia_Provider, or an OS version below 6.2 all leave it
                    // true.
                    bool bIsASProvider = true;
                    if (GetDriverProvider(ref sProvider, strCurDeviceID))
                    {
                        if ((null != sProvider) && (!sProvider.Contains(ASMedia_Provider)))
                        {
                            if (bIsWin8)
                            {
                                bIsASProvider = false;
                            }
                        }
                    }

                    // 3. If driver provider is ASMedia
                    if (bIsASProvider)
                    {
                        // Rates at or below 121689 pass through unchanged, e.g. 90000 stays 90000
                        // while 150000 becomes 121689.
                        if (lRate > 121689)
                        {
                            m_lAverageRate = 121689;
                        }
                    }
                }
            }

            return m_lAverageRate;
        }


        private bool bIsWin8
        {
            get
            {
                // Compares the version reported by Environment.OSVersion against 6.2; AssessRate
                // uses it only as one condition for lifting the cap.
                return System.Environment.OSVersion.Version >= new Version(6, 2);
            }
        }

        #endregion


        #region HC Info.
        /// <summary>
        /// Gets the number of USB 3.0 host controllers.
        /// </summary>
        /// <param name="refunNumber"></param>
        /// <returns></returns>
        public bool EnumUsb3HostCtrl(ref UInt32 refunNumber)
        {
            // Get Usb3 host controller amount
            ushort usNum = 0;

            bool bResult = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    m_oInterfaceUSB.EnumUsb3HostCtrl(out usNum);
                    // As in GetDeviceNumber, the engine's 16-bit count is widened to the caller's
                    // 32-bit value.
                    refunNumber = usNum;

                    bResult = true;
                }
                catch (Exception e)
                {
                }
            }

            return bResult;
        }

        /// <summary>
        /// Classifies a host controller by testing _strPnpID against substrings in a fixed order,
        /// first match wins, and returns that group's required-version string, or Unknown with an
        /// empty string when nothing matches. Returns true unless an exception occurs, for instance
        /// a null _strPnpID, in which case the outputs become Unknown and empty and the result is
        /// false.
        /// </summary>
        public bool GetManufacturerInfo(string _strPnpID, ref HOST_CTRL_MFG _MFG, ref string _strRequestVersionDate, bool bIsAlreadyCheckIsHub30 = true)
        {
            try
            {
                HCDebug.LogToFileWithTime("GetManufacturerInfo => IsSure: " + bIsAlreadyCheckIsHub30);
                HCDebug.LogToFileWithTime("GetManufacturerInfo => _strPnpID: " + _strPnpID);
                // Must USB3.0 device first.
                if (_strPnpID.Contains("VEN_8086") && (bIsAlreadyCheckIsHub30 != false))//PCI\VEN_8086&DEV_51B1&SUBSYS_07601028&REV_31\3&11583659&0&B0
                {
                    // With bIsAlreadyCheckIsHub30 true, the default, this branch takes every ID
                    // containing VEN_8086, so the more specific VEN_8086 branches below are
                    // reached only when the caller passes false.
                    _MFG = HOST_CTRL_MFG.Intel;
                    _strRequestVersionDate = "01-01-1000";
                }
                else if (_strPnpID.Contains("VEN_8086&DEV_1E31"))
                {
                    _MFG = HOST_CTRL_MFG.Intel_7;
                    _strRequestVersionDate = "02-06-2014";
                }
                else if ((_strPnpID.Contains("VEN_8086&DEV_8C31")) || (_strPnpID.Contains("VEN_8086&DEV_9C31")) || (_strPnpID.Contains("VEN_8086&DEV_8CB1")) || (_strPnpID.Contains("VEN_8086&DEV_A103"))
                    || (_strPnpID.Contains("VEN_8086&DEV_A102")) || (_strPnpID.Contains("VEN_8086&DEV_0F35")) || (_strPnpID.Contains("VEN_8086&DEV_22B5")) || (_strPnpID.Contains("VEN_8086&DEV_9CB1")) || (_strPnpID.Contains("VEN_8086&DEV_9D2F")) || (_strPnpID.Contains("VEN_8086&DEV_A12F"))
                    || (_strPnpID.Contains("VEN_8086&DEV_8D31")))
                {
                    // Several device IDs share this group, and the next three branches reuse
                    // Intel_8_9_100 with other version strings.
                    _MFG = HOST_CTRL_MFG.Intel_8_9_100;
                    _strRequestVersionDate = "05-24-2015";
                }
                else if ((_strPnpID.Contains("VEN_8086&DEV_15B5")) || (_strPnpID.Contains("VEN_8086&DEV_15B6")))
                {
                    _MFG = HOST_CTRL_MFG.Intel_8_9_100;
                    _strRequestVersionDate = "01-03-2016";
                }
                else if(_strPnpID.Contains("VEN_8086&DEV_A1AF"))
                {
                    _MFG = HOST_CTRL_MFG.Intel_8_9_100;
                    _strRequestVersionDate = "08-18-2016";
                }
                else if (_strPnpID.Contains("VEN_8086&DEV_A2AF"))
                {
                    _MFG = HOST_CTRL_MFG.Intel_8_9_100;
                    _strRequestVersionDate = "08-18-2016";
                }
                else if (_strPnpID.Contains("VEN_8086&DEV_8C7F"))
                {
                    _MFG = HOST_CTRL_MFG.Intel_Server8C7F;
                    _strRequestVersionDate = "03-29-2013";
                }
                else if (_strPnpID.Contains("VEN_8086&DEV_9C7F"))
                {
                    _MFG = HOST_CTRL_MFG.Intel_Server9C7F;
                    _strRequestVersionDate = "05-30-2014";
                }
                else if ((_strPnpID.Contains("VEN_1106&DEV_3432")) || (_strPnpID.Contains("VEN_1106&DEV_9201")) || (_strPnpID.Contains("VEN_1106&DEV_3483")) || (_strPnpID.Contains("VEN_1106&DEV_3515")))//VEN_1106&DEV_3483
                {
                    _MFG = HOST_CTRL_MFG.VIA;
                    _strRequestVersionDate = "10-31-2014";
                }
                else if (_strPnpID.Contains(ASMedia_PnpID) || (_strPnpID.Contains("VEN_1B21&DEV_1041")) || (_strPnpID.Contains("VEN_1B21&DEV_1040")) || (_strPnpID.Contains("VEN_1B21&DEV_1142")) || (_strPnpID.Contains("VEN_1B21&DEV_1242")) || (_strPnpID.Contains("VEN_1B21&DEV_1241")) || (_strPnpID.Contains("VEN_1B21&DEV_1240")))//PCI\VEN_1B21&DEV_1142&SUBSYS_11421B21&REV_02\3&17c7e385&0&48
                {
                        if (System.Environment.OSVersion.Version.Major >= 10)
                        {
                            _strRequestVersionDate = "07-01-2014";
                        }
                        else
                        {
                            _strRequestVersionDate = "07-01-2014";
                        }
                        _MFG = HOST_CTRL_MFG.ASMedia;
                }
                else if (_strPnpID.Contains("VEN_1912&DEV_0015") || (_strPnpID.Contains("VEN_1033&DEV_0194")))//VEN_1033&DEV_0194&SUBSYS_01941033&REV_05
                {
                    _MFG = HOST_CTRL_MFG.Renesas;
                    _strRequestVersionDate = "03-15-2012";
                }
                else if (_strPnpID.Contains("VEN_1B73&DEV_1009"))
                {
                    _MFG = HOST_CTRL_MFG.Fresco;
                    _strRequestVersionDate = "11-02-2012";
                }
                else if ((_strPnpID.Contains("VEN_1022&DEV_145C")) || (_strPnpID.Contains("VEN_1022&DEV_43B9")))
                {
                    _MFG = HOST_CTRL_MFG.AMD;
                    _strRequestVersionDate = "07-01-2017";
                }
                else
                {
                    // Unmatched IDs, including an empty string, end here.
                    _MFG = HOST_CTRL_MFG.Unknown;
                    _strRequestVersionDate = "";
                }

                return true;
            }
            catch (Exception ex)
            {
                HCDebug.LogToFileWithTime("EX:" + ex);
                _MFG = HOST_CTRL_MFG.Unknown;
                _strRequestVersionDate = "";
            }

            return false;
        }

        /// <summary>
        /// bIsSureUsb30 is passed through as GetManufacturerInfo's flag, so its default false lets
        /// the specific VEN_8086 branches apply, unlike GetManufacturerInfo's own default.
        /// </summary>
        public bool GetUsb3HostCtrlInfo(uint unIdx, ref USB_INFO oUsbInfo, bool OrginalMethod = true, string _strPnpID = "", bool bIsSureUsb30 = false)
        {
            bool bResult = false;
            
            try
            {
                string strVersion = "";                
                string _strPnp = "";

                string _PreCaption = "";
                string _PreDrvVerison = "";
                
                HOST_CTRL_MFG _MFG = HOST_CTRL_MFG.Unknown;


                _strPnp = _strPnpID; 
                _PreCaption = oUsbInfo.strCaption;
                _PreDrvVerison = oUsbInfo.strDriverVersion;

                HCDebug.LogToFileWithTime(_PreCaption + "C+b");


                // 列舉 Get Manufacturer info
                GetManufacturerInfo(_strPnp, ref _MFG, ref strVersion, bIsSureUsb30);

                // 厂商信息 Caption Modify before in FindPciInfo, Avoid modify
                oUsbInfo.strCaption = _PreCaption;
                oUsbInfo.strDriverVersion = _PreDrvVerison;

                // GetManufacturerInfo's return value is ignored: when it fails it has already set
                // Unknown and an empty string, and those are stored here while this method still
                // returns true.
                oUsbInfo.eManufacturer = _MFG;
                oUsbInfo.strRequestVersionDate = strVersion;

                bResult = true;
            }
            catch (Exception ex)
            {
                // Reached only when something in the block throws, such as the logging or the
                // accesses to oUsbInfo; the result is then false.
                HCDebug.LogToFileWithTime("C+ab Ex:" + ex);
            }

            return bResult;
        }


        /// <summary>
        /// Gets all pc info from windows management instead of CallThirdGetPCInfoDLL
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        /// <param name="isOnlyCheckExist"></param>
        /// <returns></returns>
        public bool GetPCInfo(string Key, ref string Value, bool isOnlyCheckExist)
        {
            // Value is both input and output: on entry it names the property to look for, and on
            // success it is replaced by that property's value. Key must be a bare WMI class name
            // because it is pasted into the query text.
            try
            {
                // Only a plain class name may be queried
                if (string.IsNullOrEmpty(Key) || !Regex.IsMatch(Key, "^[A-Za-z0-9_]+$"))
                {
                    Value = "";
                    return false;
                }

                // Only the first returned object is examined, because every path inside the loop
                // returns; an empty result set falls through to false with Value unchanged.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from " + Key);
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    if (queryObj.Properties.Count <= 0)
                        return false;

                    if (!isOnlyCheckExist)
                    {
                        foreach (PropertyData data in queryObj.Properties)
                        {
                            // The test is whether the requested text contains the property name,
                            // so the first property, in enumeration order, whose name appears
                            // inside Value wins.
                            if (Value.Contains(data.Name))
                            {
                                // A null property value throws here, and the catch below then
                                // clears Value and returns false.
                                Value = data.Value.ToString();
                                return true;
                            }
                        }
                        // No property name was found in Value: false, with Value kept as passed
                        // in.
                        return false;
                    }
                    else return true;
                }
            }
            catch
            {
                // Any WMI failure, including a class name WMI does not know, clears Value.
                Value = "";
            }
            return false;
        }

        /// <summary>
        /// Obtain the display card information of the computer
        /// </summary>
        /// <param name="list"></param>
        /// <param name="Value"></param>
        /// <param name="isOnlyCheckExist"></param>
        /// <returns></returns>
        public bool GetPCDisplayCardInfo(ref List<string> list, ref string Value, bool isOnlyCheckExist)
        {
            // Both outputs are cleared first, so the caller's list and string never keep earlier
            // contents.
            Value = "";
            list.Clear();
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_VideoController");
                List<string> values = new List<string>();
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    // A controller with no properties aborts the whole scan with false.
                    if (queryObj.Properties.Count <= 0)
                        return false;

                    foreach (PropertyData data in queryObj.Properties)
                    {
                        if ("Name".Contains(data.Name))
                        {
                            // Collects each controller's Name value; a null value throws, which
                            // the catch turns into false while list is still empty.
                            values.Add(data.Value.ToString());
                        }
                    }
                }
                int countNum = 0;
                foreach (var PropertyData in values)
                {
                    // Names are matched case-insensitively through ToUpper. Names passing the
                    // first test are listed but not counted, so they alone never make the method
                    // succeed; names passing no test are left out of list.
                    if (PropertyData.ToUpper().Contains("INTEL"))
                    {
                        list.Add(PropertyData);
                        continue;
                    }
                    else if (PropertyData.ToUpper().Contains("NVIDIA"))
                    {
                        countNum++;
                        // When several counted names occur, each later one overwrites Value, so
                        // Value ends as the last counted name.
                        Value = PropertyData;
                        list.Add(PropertyData);
                        continue;
                    }
                    else if (PropertyData.ToUpper().Contains("AMD") || PropertyData.ToUpper().Contains("ATI"))
                    {
                        countNum++;
                        Value = PropertyData;
                        list.Add(PropertyData);
                        continue;
                    }
                }
                // True only if at least one name passed the second or third test.
                if (countNum > 0) return true;
            }
            catch (Exception)
            {
                // ignored
            }
            return false;
        }


        /// <summary>
        /// Returns the first chassis type code between 1 and 24 from the first enclosure that has
        /// one, cast to ChassisTypes; with no such code the result is Unknown. WMI errors are not
        /// caught here and reach the caller.
        /// </summary>
        public ChassisTypes GetCurrentChassisType()
        {
            ManagementClass systemEnclosures =
                new ManagementClass("Win32_SystemEnclosure");

            foreach (ManagementObject obj in systemEnclosures.GetInstances())
            {
                // A null ChassisTypes array makes the foreach below throw.
                var chassisTypes = (UInt16[])obj["ChassisTypes"];
                foreach (int chassisType in chassisTypes)
                {
                    if ((chassisType > 0) && (chassisType < 25))
                    {
                        return (ChassisTypes)chassisType;
                    }
                }
            }

            return ChassisTypes.Unknown;
        }

        public bool GetInstallTotalMemory(ref long nMemory)
        {
            nMemory = 0;
            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("select * from Win32_PhysicalMemory");
            if (managementObjectSearcher != null)
            {
                // Sums the Capacity of every physical memory module; Convert.ToInt64 turns a null
                // Capacity into 0, so such modules add nothing. Exceptions are not caught.
                foreach (ManagementObject current in managementObjectSearcher.Get())
                {
                    nMemory = nMemory + Convert.ToInt64(current.Properties["Capacity"].Value);
                }
            }
            // A zero total, including when no modules are returned, gives false.
            if (nMemory > 0L)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
