/*
 * Wraps a COM USB diagnosis engine from UsbDiagnosisGraphLib behind a lazily created singleton.
 * Most engine calls become a Boolean success flag, with their exceptions logged. It also runs WMI
 * queries about the host controller, its driver, display adapters, chassis and memory. A speed
 * test runs in three stages: RunUsbSpeedTest starts the engine and a one-second DispatcherTimer,
 * each tick polls GetDiagnosisRate into a running average, and the first failed poll stops the
 * engine. On that stop, the rate is capped through AssessRate, saved against the recorded PnpID
 * and port, and reported through OnDiagnosisStopEvent. The COM object is static and shared, while
 * the timer, sample count, average and last-diagnosis record belong to each instance, so callers
 * reach one instance through Api.
 */
using System;
using System.Linq;
using System.Threading;
using System.Security.Permissions;
using Microsoft.Win32;
using HCControlLibrary;
using System.Management;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// Apart from the creation lock in Api, no member takes a lock, so test state changes only on
    /// whichever threads call the public methods and on the timer's dispatcher thread.
    /// </summary>
    public sealed class Controllayer
    {
        #region ASMedia
        /// <summary>
        /// Matched as a substring of a controller PnpID in GetManufacturerInfo, next to the other
        /// IDs listed in that branch.
        /// </summary>
        private const string ASMedia_PnpID = "VEN_1B21&DEV_1042";
        /// <summary>
        /// AssessRate tests the host controller DeviceID for this vendor-only prefix before it
        /// considers the rate cap.
        /// </summary>
        private const string ASMedia_VendorID = "VEN_1B21";
        /// <summary>
        /// Compared as a substring of the driver provider name; only a mismatch on OS version 6.2
        /// or later lifts the rate cap.
        /// </summary>
        private const string ASMedia_Provider = "ASMedia";
        #endregion

        #region DELEGATE_EVENT_FUNCTION

        /// <summary>
        /// Raised from the timer tick that ends polling; lAverageRate is the assessed average
        /// multiplied by 1024, not the value saved to the engine.
        /// </summary>
        public delegate void OnDiagnosisStop(object senter, long lAverageRate);
        public event OnDiagnosisStop OnDiagnosisStopEvent;

#endregion

        /// <summary>
        /// Records which device and port the running speed test belongs to, so the stop path in
        /// OnDiagnosisTimer can save the result against them. As a struct it is copied on
        /// assignment, so Reset has to be called on the field itself.
        /// </summary>
        public struct DIAGNOSIS_INFO
        {
            private string m_strPnpID;
            private uint m_unPort;
            private long m_lAverageRate;

            /// <summary>
            /// Only the PnpID and port are supplied; the rate starts at zero.
            /// </summary>
            public DIAGNOSIS_INFO(string strDevicePnpID, uint unUSBPort)
            {
                m_strPnpID = strDevicePnpID;
                m_unPort = unUSBPort;
                m_lAverageRate = 0;
            }

            public string strPnpID
            {
                get
                {
                    return m_strPnpID;
                }
            }
            public uint unPort
            {
                get
                {
                    return m_unPort;
                }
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
            /// Called after a result is saved and when a caller stops a test, so the record no
            /// longer names a device.
            /// </summary>
            public void Reset()
            {
                m_strPnpID = null;
                m_unPort = 0;
                m_lAverageRate = 0;
            }
        }
        /// <summary>
        /// Replaced only when RunUsbSpeedTest starts a test successfully; before the first start it
        /// holds the default value, a null PnpID and port 0.
        /// </summary>
        private DIAGNOSIS_INFO m_structLastDiagnosis;
        /// <summary>
        /// Created once in the constructor with a 1000 ms interval; it runs only while a test is
        /// active and is stopped by RunUsbSpeedTest or by the first failed poll.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_tDiagnosisTimer;

        /// <summary>
        /// Simple Thread-Safe Singleton
        /// </summary>
        /// 
        private static volatile Controllayer m_oInstance = null;
        /// <summary>
        /// Static, so every instance shares it, and only the first constructor call that succeeds
        /// creates it. If creation throws it stays null, and the wrappers that test it return false
        /// without calling it.
        /// </summary>
        private static volatile UsbDiagnosisGraphLib.IAVerUsbDiagnosis m_oInterfaceUSB = null;
        /// <summary>
        /// Lock object for the double-checked creation in Api; no other member takes it.
        /// </summary>
        private static Object syncRoot = new Object();
        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher of the thread that creates it, so ticks
        /// arrive on the thread that first builds the instance. Exceptions are logged and
        /// swallowed, which can leave the timer or the COM object unset.
        /// </summary>
        public Controllayer()
        {
            try
            {
                if (m_oInterfaceUSB == null)
                {
                    m_oInterfaceUSB = new UsbDiagnosisGraphLib.AVerUsbDiagnosis();
                }
                if (m_tDiagnosisTimer == null)
                {
                    m_tDiagnosisTimer = new System.Windows.Threading.DispatcherTimer();
                    m_tDiagnosisTimer.Tick += new EventHandler(OnDiagnosisTimer);
                    m_tDiagnosisTimer.Interval = TimeSpan.FromMilliseconds(1000);
                }
            }
            catch (System.Exception Exception)
            {
                HCDebug.Log("Controllayer constructor exception msg: {0}", Exception.Message);
            }
        }
        /// <summary>
        /// Stops the timer before detaching the handler, so no tick runs during teardown, then
        /// uninitializes the engine; the COM object itself stays referenced.
        /// </summary>
        public void Release()
        {
            try
            {
                if (m_tDiagnosisTimer != null)
                {
                    if (m_tDiagnosisTimer.IsEnabled)
                    {
                        m_tDiagnosisTimer.Stop();
                    }
                    // A new delegate for the same method and target compares equal to the one
                    // added in the constructor, so this removes that handler.
                    m_tDiagnosisTimer.Tick -= new EventHandler(OnDiagnosisTimer);
                }

                UninitilizeDevice();
            }

            catch (System.Exception Exception)
            {
                HCDebug.Log("Controllayer destructor exception msg: {0}", Exception.Message);
            }
        }
        /// <summary>
        /// Double-checked locking: once the instance exists, the volatile read skips the lock. The
        /// second check inside the lock stops two threads that both saw null from creating two
        /// instances.
        /// </summary>
        public static Controllayer Api
        {
            get
            {

                if (m_oInstance == null)
                {
                    lock (syncRoot)
                    {
                        if (m_oInstance == null)
                            m_oInstance = new Controllayer();
                    }
                }

                return m_oInstance;
            }


        }


        /// <summary>
        /// Uninitializes first so a repeated call starts the engine from a torn-down state; returns
        /// false if either COM call throws or the COM object was never created.
        /// </summary>
        public Boolean InitilizeDevice()
        {
            HCDebug.Log("+[InitilizeDevice]");
            Boolean ret = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    m_oInterfaceUSB.UninitializeDevice();
                    m_oInterfaceUSB.InitializeDevice();
                    ret = true;
                }
                catch (Exception ex)
                {
                    ret = false;
                    HCDebug.Log("[InitilizeDevice] Exception {0}", ex);
                }
            }
            HCDebug.Log("-[InitilizeDevice] return {0}", ret);
            return ret;
        }

        public Boolean UninitilizeDevice()
        {
            HCDebug.Log("+[UninitilizeDevice]");
            Boolean ret = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    m_oInterfaceUSB.UninitializeDevice();

                    ret = true;
                }
                catch (Exception ex)
                {
                    ret = false;
                    HCDebug.Log("[UninitilizeDevice] Exception {0}", ex);
                }
            }
            HCDebug.Log("-[UninitilizeDevice] return {0}", ret);
            return ret;
        }

        /// <summary>
        /// Maps the Boolean to 1 or 0 for the COM call.
        /// </summary>
        public Boolean SetEnableScaler(Boolean bEnable)
        {
            HCDebug.Log("+[SetEnableScaler] bEnable={0}", bEnable);
            Boolean ret = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    if (bEnable)
                    {
                        m_oInterfaceUSB.SetEnableScaler(1);
                    }
                    else
                    {
                        m_oInterfaceUSB.SetEnableScaler(0);
                    }
                    ret = true;
                }
                catch (Exception ex)
                {
                    ret = false;
                    HCDebug.Log("[SetEnableScaler] Exception {0}", ex);
                }
            }
            HCDebug.Log("-[SetEnableScaler] return {0}", ret);
            return ret;
        }

        /// <summary>
        /// Any nonzero value from the engine becomes true. The -1 seed is overwritten by the out
        /// call, and refbEnable keeps its old value when the call throws.
        /// </summary>
        public Boolean GetEnableScaler(ref Boolean refbEnable)
        {
            HCDebug.Log("+[GetEnableScaler]");
            Boolean ret = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    int tmp_bEnable = -1;
                    m_oInterfaceUSB.GetEnableScaler(out tmp_bEnable);
                    refbEnable = Convert.ToBoolean(tmp_bEnable);
                    ret = true;
                }
                catch (Exception ex)
                {
                    ret = false;
                    HCDebug.Log("[SetEnableScaler] Exception {0}", ex);
                }
            }

            HCDebug.Log("-[GetEnableScaler] return={0}, refbEnable={1}", ret, refbEnable);
            return ret;
        }

        /// <summary>
        /// Number of successful polls in the current run; zero means the next sample is the first
        /// one, which is discarded.
        /// </summary>
        private uint m_nCount = 0;
        /// <summary>
        /// Holds the running average during a test and the assessed value times 1024 after the test
        /// stops; each RunUsbSpeedTest call resets it to zero.
        /// </summary>
        public long AverageRate
        { get; private set; }
        /// <summary>
        /// Each tick polls the engine once. A successful poll feeds the average, and the first
        /// failed poll is treated as the end of the test.
        /// </summary>
        private void OnDiagnosisTimer(object sender, EventArgs e)
        {
            HCDebug.Log("+[OnDiagnosisTimer] Time{0}", e);
            if (m_oInterfaceUSB != null && m_tDiagnosisTimer != null)
            {
                bool bRet = false;
                long dlRate = 0;
                bRet = GetDiagnosisRate(ref dlRate);
                if (bRet)
                {
                    // The first sample of a run is skipped, and each later sample is averaged with
                    // the current value, so recent samples weigh most. Example: samples 900, 100,
                    // 200 give no update, then 100, then (100 + 200) * 0.5 = 150.
                    if (m_nCount > 0)
                    {
                        // Zero means no average yet, so an average that has fallen to zero
                        // restarts from the next sample.
                        if (0 == this.AverageRate)
                        {
                            this.AverageRate = dlRate;
                        }
                        else
                        {
                            this.AverageRate = (long)((this.AverageRate + dlRate) * 0.5);
                        }

                        HCDebug.Log("[OnDiagnosisTimer] AverageRate={0}", this.AverageRate);
                    }
                    m_nCount++;
                }
                else
                {
                    // Stops polling first so no further tick reaches this branch, then stops the
                    // engine and clears the sample count for the next run.
                    m_tDiagnosisTimer.Stop();
                    m_oInterfaceUSB.RunUsbSpeedTest(0, 0);
                    m_nCount = 0;
                    // The capped rate is kept unscaled for saving and multiplied by 1024 for the
                    // event. With an assessed 150, the engine stores 150 and listeners receive
                    // 153600.
                    this.AverageRate = AssessRate(this.AverageRate);
                    uint ulRate = (uint)this.AverageRate;
                    this.AverageRate = (this.AverageRate) * 1024;

                    // Saves against the device and port recorded when the test started, then
                    // resets the record.
                    if ("" != m_structLastDiagnosis.strPnpID)
                    {
                        if ("" != m_structLastDiagnosis.unPort.ToString())
                        {
                            SaveDiagnosisResult(m_structLastDiagnosis.strPnpID, m_structLastDiagnosis.unPort, ulRate);
                            m_structLastDiagnosis.Reset();
                        }
                    }

                    // Raised on the timer's dispatcher thread, after the result has been saved.
                    if (OnDiagnosisStopEvent != null)
                    {
                        OnDiagnosisStopEvent(this, this.AverageRate);
                    }
                }
            }
            HCDebug.Log("-[OnDiagnosisTimer]");
        }

        /// <summary>
        /// A start needs bEnable and a non-empty PnpID; it starts the engine, records the device
        /// and starts the timer. A stop, or a start without a PnpID, sends the engine's stop call
        /// instead.
        /// </summary>
        public Boolean RunUsbSpeedTest(Boolean bEnable, string strPnpID, uint unPort)
        {
            HCDebug.Log("+[RunUsbSpeedTest]");
            Boolean ret = false;
            if (m_oInterfaceUSB != null)
            {

                try
                {
                    if (bEnable && "" != strPnpID)
                    {
                        m_oInterfaceUSB.RunUsbSpeedTest(1, 5);
                    }
                    else
                    {
                        m_oInterfaceUSB.RunUsbSpeedTest(0, 0);
                    }
                    // A start without a PnpID only stops the engine, so it reports failure.
                    ret = !bEnable || "" != strPnpID;
                }
                catch (Exception ex)
                {
                    ret = false;
                    HCDebug.Log("[RunUsbSpeedTest] Exception {0}", ex);
                }

                // Any running test timer is stopped and the average and sample count cleared on
                // every call, whether the COM call succeeded or not.
                if (m_tDiagnosisTimer != null)
                {
                    if (m_tDiagnosisTimer.IsEnabled)
                    {
                        m_tDiagnosisTimer.Stop();
                    }
                    this.AverageRate = 0;
                    m_nCount = 0;
                }

                if (ret == true)
                {
                    if (bEnable)
                    {
                        // Recorded only after a successful start, so the stop path in
                        // OnDiagnosisTimer saves the result against this device and port.
                        m_structLastDiagnosis = new DIAGNOSIS_INFO(strPnpID, unPort);

                        if (m_tDiagnosisTimer != null)
                        {
                            m_tDiagnosisTimer.Start();
                        }
                    }
                    else
                    {
                        // A manual stop clears the record; because the timer was stopped above, no
                        // result is saved and no event is raised for this run.
                        m_structLastDiagnosis.Reset();
                    }
                }
            }

            HCDebug.Log("-[RunUsbSpeedTest] return={0}", ret);
            return ret;
        }

        /// <summary>
        /// The tick handler relies on this returning false when the engine throws, because that is
        /// what ends a test. Check the return value before using reflRate.
        /// </summary>
        public Boolean GetDiagnosisRate(ref long reflRate)
        {
            HCDebug.Log("+[GetDiagnosisRate]");
            Boolean bRet = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    m_oInterfaceUSB.GetDiagnosisRate(out reflRate);
                    bRet = true;
                }
                catch (Exception ex)
                {
                    HCDebug.Log("[GetDiagnosisRate] Exception {0}", ex);
                }

            }
            HCDebug.Log("-[GetDiagnosisRate] rate={0}", reflRate);
            return bRet;
        }

        /// <summary>
        /// Fetches the port number first and then the full position string. If the second call
        /// throws, refunPort is already updated but false is returned.
        /// </summary>
        public Boolean GetDeviceUsbPort(string strPnpID, ref uint refunPort, ref string refstrFullPortName)
        {
            HCDebug.Log("+[GetDeviceUsbPort] device={0}", strPnpID);
            Boolean bRet = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    m_oInterfaceUSB.GetDeviceUsbPort(strPnpID, out refunPort);
                    m_oInterfaceUSB.GetDeviceUsbPosition(strPnpID, out refstrFullPortName);
                    bRet = true;
                }
                catch (Exception ex)
                {
                    HCDebug.Log("[GetDeviceUsbPort] Exception {0}", ex);
                }

            }
            HCDebug.Log("-[GetDeviceUsbPort] port={0}", refunPort);
            return bRet;
        }

        /// <summary>
        /// The engine's 16-bit count is widened into the uint output.
        /// </summary>
        public Boolean GetDeviceNumber(ref uint refunNumber)
        {
            HCDebug.Log("+[GetDeviceNumber]");
            ushort ushNumber = 0;
            Boolean bRet = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    m_oInterfaceUSB.GetDeviceNumber(out ushNumber);
                    refunNumber = ushNumber;
                    bRet = true;
                }
                catch (Exception ex)
                {
                    HCDebug.Log("[GetDeviceNumber] Exception {0}", ex);
                }

            }
            HCDebug.Log("-[GetDeviceNumber] Number={0}", ushNumber);
            return bRet;
        }

        /// <summary>
        /// GetUsbHostController calls this to get the PnpID it then looks for in WMI.
        /// </summary>
        public Boolean GetDevicePnpID(ref string refstrPnpID)
        {
            HCDebug.Log("+[GetDevicePnpID]");
            Boolean bRet = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    m_oInterfaceUSB.GetDevicePnpID(out refstrPnpID);
                    bRet = true;
                }
                catch (Exception ex)
                {
                    HCDebug.Log("[GetDevicePnpID] Exception {0}", ex);
                }

            }
            HCDebug.Log("-[GetDevicePnpID] PnpID={0}", refstrPnpID);
            return bRet;
        }

        /// <summary>
        /// The timer's stop path calls this with the unscaled, capped rate.
        /// </summary>
        public Boolean SaveDiagnosisResult(string bstrPnpID, uint ulPort, uint ulRate)
        {
            HCDebug.Log("+[SaveDiagnosisResult]");
            Boolean bRet = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    m_oInterfaceUSB.SaveDiagnosisResult(bstrPnpID, ulPort, ulRate);
                    bRet = true;
                }
                catch (Exception ex)
                {
                    HCDebug.Log("[SaveDiagnosisResult] Exception {0}", ex);
                }

            }
            HCDebug.Log("-[SaveDiagnosisResult] return={0}, PnpID={1}, Port={2}, Rate={3}",
                bRet, bstrPnpID, ulPort, ulRate);
            return bRet;

        }

        /// <summary>
        /// Same 1 or 0 mapping as SetEnableScaler.
        /// </summary>
        public Boolean SetSafeMode(Boolean bEnable)
        {
            HCDebug.Log("+[SetSafeMode]");
            Boolean bRet = false;
            if (m_oInterfaceUSB != null)
            {

                try
                {
                    if (bEnable)
                    {
                        m_oInterfaceUSB.SetSafeMode(1);
                    }
                    else
                    {
                        m_oInterfaceUSB.SetSafeMode(0);
                    }
                    bRet = true;
                }
                catch (Exception ex)
                {
                    HCDebug.Log("[SetSafeMode] Exception {0}", ex);
                }

            }
            HCDebug.Log("-[SetSafeMode] return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// A nonzero value from the engine means enabled; refbEnable keeps its old value when the
        /// call throws.
        /// </summary>
        public Boolean GetSafeMode(ref Boolean refbEnable)
        {
            HCDebug.Log("+[GetSafeMode]");
            Boolean bRet = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    int tmp_bEnable = 0;
                    m_oInterfaceUSB.GetSafeMode(out tmp_bEnable);
                    refbEnable = Convert.ToBoolean(tmp_bEnable);
                    bRet = true;
                }
                catch (Exception ex)
                {
                    HCDebug.Log("[GetSafeMode] Exception {0}", ex);
                }

            }
            HCDebug.Log("-[GetSafeMode] return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Any nonzero value returned by the engine is reported as true.
        /// </summary>
        public Boolean GetIsConnectOnUsb3(ref Boolean refbIsUsb3)
        {
            HCDebug.Log("+[GetIsConnectOnUsb3]");
            Boolean bRet = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    int nSpeed = 0;
                    m_oInterfaceUSB.GetIsConnectOnUsb3(out nSpeed);
                    refbIsUsb3 = Convert.ToBoolean(nSpeed);
                    bRet = true;
                }
                catch (Exception ex)
                {
                    HCDebug.Log("[GetIsConnectOnUsb3] Exception {0}", ex);
                }

            }
            HCDebug.Log("-[GetIsConnectOnUsb3] return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Starts the engine with different arguments than a full test, waits 500 ms on the calling
        /// thread, then stops it. The result only says that both calls completed without throwing;
        /// no value is read back, and the caller is blocked for the wait.
        /// </summary>
        public Boolean GetIsDeviceOccupy()
        {
            HCDebug.Log("+[GetIsDeviceOccupy]");
            Boolean bRet = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    m_oInterfaceUSB.RunUsbSpeedTest(1, 1);
                    System.Threading.Thread.Sleep(500);
                    m_oInterfaceUSB.RunUsbSpeedTest(0, 0);

                    bRet = true;
                }
                catch (Exception ex)
                {
                    HCDebug.Log("[GetIsDeviceOccupy] Exception {0}", ex);
                }

            }
            HCDebug.Log("-[GetIsDeviceOccupy] return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Finds the host controller that owns the engine's current device. Each
        /// Win32_USBControllerDevice association pairs a controller (Antecedent) with a device
        /// (Dependent). The first pair whose Dependent contains the device PnpID yields the
        /// controller's DeviceID. WMI exceptions are not caught here.
        /// </summary>
        public Boolean GetUsbHostController(ref string strDeviceID)
        {
            HCDebug.Log("+[GetUsbHostController]");
            Boolean bRet = false;
            string strPnpID = "";

            if (GetDevicePnpID(ref strPnpID))
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_USBControllerDevice"))
                using (ManagementObjectCollection oControllerDevices = searcher.Get())
                if (searcher != null)
                {
                    foreach (ManagementObject obj in oControllerDevices)
                    {
                        PropertyData data = null;
                        bool bIsOwn = false;
                        // Antecedent is recorded when seen; if the matching Dependent comes first,
                        // data is still null and this association is skipped.
                        foreach (PropertyData property in obj.Properties)
                        {
                            HCDebug.Log("ManagementObjectSearcher Name:{0} Value:{1}", property.Name, property.Value);
                            if (property.Name.Equals("Antecedent"))
                            {
                                data = property;
                            }
                            else if (property.Name.Equals("Dependent"))
                            {
                                // The Dependent object path doubles each backslash of the PnpID.
                                if (property.Value.ToString().Contains(strPnpID.Replace("\\", "\\\\")))
                                {
                                    bIsOwn = true;
                                    break;
                                }
                                continue;
                            }
                        }

                        if (bIsOwn)
                        {
                            if (null != data)
                            {
                                if (null != data.Value)
                                {
                                    // Quotes are removed and the text after the first '=' is kept,
                                    // so a path ending in DeviceID="PCI\\VEN_X\\3&1" gives
                                    // PCI\\VEN_X\\3&1, still with doubled backslashes.
                                    strDeviceID = data.Value.ToString().
                                                    Replace("\"", String.Empty).
                                                    Split('=')[1];
                                    bRet = true;
                                    break;
                                }
                            }
                        }

                    }
                }
            }
            HCDebug.Log("-[GetUsbHostController] return={0}, PnpID={1}", bRet, strPnpID);
            return bRet;
        }

        /// <summary>
        /// Returns the provider of the first signed driver whose DeviceID, with backslashes
        /// removed, is contained in strDeviceID with backslashes removed. Returns false when no
        /// driver matches or the matching one has no provider name; WMI exceptions propagate.
        /// </summary>
        public Boolean GetDriverProvider(ref string strProvider, string strDeviceID)
        {
            HCDebug.Log("+[GetDriverProvider]");
            Boolean bRet = false;
            if (!String.IsNullOrEmpty(strDeviceID))
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_PnPSignedDriver"))
                using (ManagementObjectCollection oDrivers = searcher.Get())
                if (searcher != null)
                {
                    // Removing every backslash on both sides makes the doubled form from
                    // GetUsbHostController comparable with WMI's single form: PCI\\VEN_X\\3&1 and
                    // PCI\VEN_X\3&1 both become PCIVEN_X3&1.
                    strDeviceID = strDeviceID.Replace("\\", "");
                    foreach (ManagementObject obj in oDrivers)
                    {
                        Object data = obj["DeviceID"];
                        HCDebug.Log("DeviceID={0}", data);
                        if (data != null)
                        {
                            // This tests containment, not equality, so the first driver in
                            // enumeration order whose stripped ID is any substring of the
                            // controller ID wins.
                            if (strDeviceID.Contains(data.ToString().Replace("\\", "")))
                            {
                                data = obj["DriverProviderName"];
                                if (data == null)
                                {
                                    break;
                                }
                                strProvider = data.ToString();
                                bRet = true;
                                break;
                            }
                        }
                    }
                }
            }

            HCDebug.Log("-[GetDriverProvider] return={0}, Provider={1}", bRet, strProvider);
            return bRet;
        }

        /// <summary>
        /// Caps a measured rate at 0x1DAD9 when the device sits on a host controller whose ID
        /// contains ASMedia_VendorID. The cap is skipped only when the provider is found, does not
        /// contain ASMedia_Provider, and the OS is 6.2 or later, so a failed provider lookup keeps
        /// the cap. If no controller is found, the rate comes back unchanged.
        /// </summary>
        private long AssessRate(long lRate)
        {
            HCDebug.Log("+[AssessRate]");
            long lNewRate = lRate;
            string strDeviceID = "";

            if (GetUsbHostController(ref strDeviceID))
            {
                if (strDeviceID.Contains(ASMedia_VendorID))
                {
                    string strProvider = "";
                    bool bIsASMedia = true;

                    if (GetDriverProvider(ref strProvider, strDeviceID))
                    {
                        if (strProvider != null)
                        {
                            if (!strProvider.Contains(ASMedia_Provider))
                            {
                                if (bIsWin8)
                                    bIsASMedia = false;
                            }
                        }
                    }
                    if (bIsASMedia)
                    {
                        HCDebug.Log("[AssessRate] Is ASMedia host controller.");

                        // An input above 0x1DAD9 returns 0x1DAD9; an input at or below it is
                        // returned as is.
                        if (lRate > 0x1DAD9)
                        {
                            lNewRate = 0x1DAD9;
                        }

                    }

                }
            }
            HCDebug.Log("-[AssessRate] [OUT]return={0}, [IN]Rate={1}", lNewRate, lRate);
            return lNewRate;
        }
        /// <summary>
        /// True for OS version 6.2 and above, as reported by Environment.OSVersion.
        /// </summary>
        private bool bIsWin8
        {
            get
            {
                return Environment.OSVersion.Version >= new Version(6, 2);
            }
        }
        /// <summary>
        /// Asks the engine for its USB 3 host controller count and returns the 16-bit value through
        /// refunNumber as a uint.
        /// </summary>
        public Boolean EnumUsb3HostCtrl(ref uint refunNumber)
        {
            HCDebug.Log("+[EnumUsb3HubDevice]");
            ushort ushNumber = 0;
            Boolean ret = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    m_oInterfaceUSB.EnumUsb3HostCtrl(out ushNumber);
                    refunNumber = ushNumber;
                    ret = true;
                }
                catch (Exception ex)
                {
                    HCDebug.Log("[EnumUsb3HubDevice] Exception {0}", ex);
                }
            }
            HCDebug.Log("-[EnumUsb3HubDevice] Number={0}", ushNumber);
            return ret;
        }


        /// <summary>
        /// Classifies a controller PnpID by substring tests in order and sets the manufacturer and
        /// required driver version date; the first matching branch wins. No match gives Unknown
        /// with an empty date. A null PnpID throws inside the try, so the method returns false with
        /// both outputs unchanged.
        /// </summary>
        public Boolean GetManufacturerInfo(string _strPnpID, ref HOST_CTRL_MFG _MFG, ref string _strRequestVersionDate)
        {
            try
            {
                HCDebug.Log("PNPID:\t{0}", _strPnpID.ToString());
                if (_strPnpID.Contains("VEN_8086&DEV_1E31"))
                {
                    _MFG = HOST_CTRL_MFG.Intel_7;
                    _strRequestVersionDate = "02-06-2014";                  
                }
                else if (_strPnpID.Contains("VEN_8086&DEV_8C31") || _strPnpID.Contains("VEN_8086&DEV_9C31") || _strPnpID.Contains("VEN_8086&DEV_8CB1") || _strPnpID.Contains("VEN_8086&DEV_A103") || _strPnpID.Contains("VEN_8086&DEV_A102") || _strPnpID.Contains("VEN_8086&DEV_0F35") || _strPnpID.Contains("VEN_8086&DEV_22B5") || _strPnpID.Contains("VEN_8086&DEV_9CB1") || _strPnpID.Contains("VEN_8086&DEV_9D2F") || _strPnpID.Contains("VEN_8086&DEV_A12F") || _strPnpID.Contains("VEN_8086&DEV_8D31"))
                {

                    _MFG = HOST_CTRL_MFG.Intel_8_9_100;
                    _strRequestVersionDate = "05-24-2015"; 
                }
                else if (_strPnpID.Contains("VEN_8086&DEV_A2AF"))
                {
                    // Same manufacturer as the branch above but with its own required date, so it
                    // stays a separate branch.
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
                else if (_strPnpID.Contains("VEN_1106&DEV_3432") || _strPnpID.Contains("VEN_1106&DEV_9201") || _strPnpID.Contains("VEN_1106&DEV_3483") || _strPnpID.Contains("VEN_1106&DEV_3515"))
                {
                    _MFG = HOST_CTRL_MFG.VIA;
                    _strRequestVersionDate = "10-31-2014";
                }
                else if (_strPnpID.Contains(ASMedia_PnpID) || _strPnpID.Contains("VEN_1B21&DEV_1041") || _strPnpID.Contains("VEN_1B21&DEV_1040") || _strPnpID.Contains("VEN_1B21&DEV_1142") || _strPnpID.Contains("VEN_1B21&DEV_1242") || _strPnpID.Contains("VEN_1B21&DEV_1241") || _strPnpID.Contains("VEN_1B21&DEV_1240"))
                {
                    if (System.Environment.OSVersion.Version.Major >= 10)
                    {
                        _strRequestVersionDate = "07-01-2014";    	  
                    }
                    else
                    {
                        _strRequestVersionDate = "07-01-2014";     
                    }

                    // Reached for ASMedia_PnpID or any other listed ID that shares the
                    // ASMedia_VendorID prefix.
                    _MFG = HOST_CTRL_MFG.ASMedia;
                }
                else if (_strPnpID.Contains("VEN_1912&DEV_0015") || _strPnpID.Contains("VEN_1033&DEV_0194"))
                {
                    _MFG = HOST_CTRL_MFG.Renesas;
                    _strRequestVersionDate = "03-15-2012";
                }
                else if (_strPnpID.Contains("VEN_1B73&DEV_1009"))
                {
                    _MFG = HOST_CTRL_MFG.Fresco;
                    _strRequestVersionDate = "11-02-2012";
                }

                else if (_strPnpID.Contains("VEN_1022&DEV_145C") || _strPnpID.Contains("VEN_1022&DEV_43B9"))
                {
                    _MFG = HOST_CTRL_MFG.AMD;
                    _strRequestVersionDate = "07-01-2017";
                }
                else
                {
                    _MFG = HOST_CTRL_MFG.Unknown;
                    _strRequestVersionDate = "";
                }


                return true;
            }
            catch
            {
                return false;
            }
        }



        /// <summary>
        /// Fills oUsbInfo with caption, driver version, manufacturer and required date. With
        /// OrginalMethod true, the data come from the engine for controller unIdx. Otherwise the
        /// caller's _strPnpID is classified, and the caption and driver version already in oUsbInfo
        /// are written back unchanged. The COM object must exist in both modes.
        /// </summary>
        public Boolean GetUsb3HostCtrlInfo(uint unIdx, ref USB_INFO oUsbInfo, Boolean OrginalMethod = true, string _strPnpID = "")
        {
            HCDebug.Log("+[GetUsb3HubInfo] Index={0}", unIdx);
            // Truncated to 16 bits for the COM call, so 65536 becomes index 0.
            ushort ushIdx = (ushort)unIdx;
            Boolean ret = false;
            if (m_oInterfaceUSB != null)
            {
                try
                {
                    string strRequestVersionDate = "";
                    string strPnpID;
                    string strName;
                    string strDriverVer;
                    HOST_CTRL_MFG eManufactureer = HOST_CTRL_MFG.Unknown;

                    UsbDiagnosisGraphLib.USB_INFO oUsbInfoTmp = new UsbDiagnosisGraphLib.USB_INFO();
                    if (OrginalMethod)
                    {
                        m_oInterfaceUSB.GetUsb3HostCtrlInfo(ushIdx, out oUsbInfoTmp);
                        strPnpID = oUsbInfoTmp.bstrPnpID;
                        strName = oUsbInfoTmp.bstrName;
                        strDriverVer = oUsbInfoTmp.bstrDriverVer;
                    }

                    else
                    {
                        strPnpID = _strPnpID;
                        strName = oUsbInfo.strCaption;
                        strDriverVer = oUsbInfo.strDriverVersion;
                    }



                    // The return value is ignored; if the lookup fails, the manufacturer stays
                    // Unknown and the date stays empty.
                    GetManufacturerInfo(strPnpID, ref eManufactureer, ref strRequestVersionDate);


                    oUsbInfo.strCaption = strName;
                    oUsbInfo.strDriverVersion = strDriverVer;
                    oUsbInfo.eManufacturer = eManufactureer;
                    oUsbInfo.strRequestVersionDate = strRequestVersionDate;

                    ret = true;
                }
                catch (Exception ex)
                {
                    HCDebug.Log("[GetUsb3HubInfo] Exception {0}", ex);
                }
            }
            HCDebug.Log("-[GetUsb3HubInfo] return={0}", ret);
            return ret;
        }

        /// <summary>
        /// Queries the WMI class named by Key and looks only at its first instance. With
        /// isOnlyCheckExist, true means that instance exists and has properties. Otherwise Value is
        /// an input: the first property whose name appears inside Value supplies the output, so
        /// Value "Caption" returns that instance's Caption. No instance, no match or an exception
        /// gives false.
        /// </summary>
        public Boolean GetPCInfo(string Key, ref String Value, bool isOnlyCheckExist)
        {
            // Key must be a bare identifier, so the concatenated query can only name a class and
            // carry no further WQL.
            if (String.IsNullOrEmpty(Key) || !System.Text.RegularExpressions.Regex.IsMatch(Key, "^[A-Za-z0-9_]+$"))
            {
                Value = "";
                return false;
            }
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from " + Key);

                foreach (ManagementObject obj in searcher.Get())
                {
                    if (obj.Properties.Count <= 0)
                        return false;

                    if (isOnlyCheckExist == false)
                    {
                        foreach (PropertyData property in obj.Properties)
                        {
                            if (Value.Contains(property.Name) == true)
                            {
                                // A null property value throws here and is caught below, leaving
                                // Value empty.
                                Value = property.Value.ToString();
                                return true;
                            }
                        }
                        return false;
                    }
                    else
                    {
                        return true;
                    }

                }
            }
            catch
            {
                Value = "";
            }

            return false;
        }

        /// <summary>
        /// Collects display adapter names from Win32_VideoController and keeps those that pass one
        /// of the three vendor checks below in list. Returns true only when at least one name
        /// passes the second or third check, and Value ends as the last such name. A name that
        /// passes only the first check is listed but still gives false.
        /// </summary>
        public Boolean GetPCDisplayCardInfo(ref System.Collections.Generic.List<string> list, ref String Value, bool isOnlyCheckExist)
        {

            Value = "";
            list.Clear();
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_VideoController");
                System.Collections.Generic.List<String> strList = new System.Collections.Generic.List<string>();
                foreach (ManagementObject obj in searcher.Get())
                {
                    // An instance with no properties ends the scan with false, discarding the
                    // names collected so far.
                    if (obj.Properties.Count <= 0)
                        return false;

                    foreach (PropertyData property in obj.Properties)
                    {
                        // Tests whether the property name is contained in the literal "Name",
                        // which selects the Name property; a null value throws and the method
                        // returns false.
                        if ("Name".Contains(property.Name) == true)
                        {
                            strList.Add(property.Value.ToString());

                        }
                    }

                }

                // Only names that pass the second or third check are counted; the first check adds
                // to list without counting.
                int nvidia_amd_cnt = 0;
                foreach (string name in strList)
                {
                    if (name.ToUpper().Contains("INTEL"))
                    {
                        list.Add(name);
                        HCDebug.Log("[Controllayer]\tDisplayCardName found {0}(INTEL)", name);

                    }
                    else if (name.ToUpper().Contains("NVIDIA"))
                    {
                        nvidia_amd_cnt++;
                        Value = name;
                        list.Add(name);
                        HCDebug.Log("[Controllayer]\tDisplayCardName found {0}(NVIDIA)", name);
                    }
                    else if (name.ToUpper().Contains("AMD") || name.ToUpper().Contains("ATI"))
                    {
                        nvidia_amd_cnt++;
                        Value = name;
                        list.Add(name);
                        HCDebug.Log("[Controllayer]\tDisplayCardName found {0}(AMD)", name);
                    }
                    else
                    {
                        HCDebug.Log("[Controllayer]\tDisplayCardName  not found {0}(?)", name);
                    }
                }

                if (nvidia_amd_cnt > 0)
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                HCDebug.Log("[Controllayer]\tDisplayCardName  Exception {0}", ex.Message);
            }

            return false;
        }
        /// <summary>
        /// Returns the first ChassisTypes code between 1 and 24 found across the
        /// Win32_SystemEnclosure instances, cast to ChassisTypes, or Unknown when none is in range.
        /// No exception is caught, so a missing ChassisTypes array or a WMI failure reaches the
        /// caller.
        /// </summary>
        public ChassisTypes GetCurrentChassisType()
        {
            ManagementClass _mc_ChassisType = new ManagementClass("Win32_SystemEnclosure");

            foreach (ManagementObject _managementObject in _mc_ChassisType.GetInstances())

            // A device can have multiple form factors (e.g. an all-in-one with a detached keyboard), 
            // so we need to iterate through all returned values.

                foreach (int _u_ChassisType in (ushort[])_managementObject["ChassisTypes"])

                    if (_u_ChassisType > 0 && _u_ChassisType < 25)
                        return (ChassisTypes)_u_ChassisType;

            return ChassisTypes.Unknown;
        }

        /// <summary>
        /// Sums the Capacity of every Win32_PhysicalMemory instance, in bytes as WMI reports it,
        /// and returns true only for a positive total. WMI exceptions are not caught.
        /// </summary>
        public bool GetInstallTotalMemory(ref long nMemory)
        {
            nMemory = 0;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_PhysicalMemory");

            if (searcher != null)
            {

                foreach (ManagementObject obj in searcher.Get())
                {

                    // Convert.ToInt64 turns a null Capacity into 0, so such a module adds nothing;
                    // two 8 GiB modules give 17179869184.
                    nMemory += System.Convert.ToInt64(obj.Properties["Capacity"].Value);
                }
            }

            if (nMemory > 0)
                return true;
            else
                return false;
        }
    }
}
