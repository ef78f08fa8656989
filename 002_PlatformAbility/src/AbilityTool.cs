using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace PlatformAbility
{
    /// <summary>
    /// Reads the abilities of this PC. Callers run these on a worker thread without a try/catch,
    /// so every method catches its own WMI, registry and DLL failures and returns a plain default.
    /// </summary>
    public static class AbilityTool
    {
        #region Variables
        private const double GB = 1024.0 * 1024.0 * 1024.0;

        private const int HWENCODE_NVIDIA = 16;
        private const int HWENCODE_AMD = 8;
        private const int HWENCODE_INTEL = 4;

        [DllImport("DisplayCardDetect.dll")]
        private static extern int GetAvailableHwEncoder();
        #endregion

        #region PublicFunctions
        /// <summary>
        /// A portable chassis type (Portable, Laptop, Notebook, SubNotebook) marks a laptop.
        /// Otherwise any Win32_Battery or Win32_PortableBattery instance does.
        /// </summary>
        public static bool IsNoteBook()
        {
            ChassisTypes eChassis = GetCurrentChassisType();
            if (ChassisTypes.Portable == eChassis || ChassisTypes.Laptop == eChassis || ChassisTypes.Notebook == eChassis || ChassisTypes.SubNotebook == eChassis)
            {
                return true;
            }

            return HasInstance("Win32_Battery") || HasInstance("Win32_PortableBattery");
        }

        /// <summary>
        /// Name of the first Win32_Processor, trimmed; "" when it cannot be read.
        /// </summary>
        public static string GetCpuName()
        {
            try
            {
                using (ManagementObjectSearcher oSearcher = new ManagementObjectSearcher("select Name from Win32_Processor"))
                {
                    foreach (ManagementObject oProcessor in oSearcher.Get())
                    {
                        return Convert.ToString(oProcessor["Name"]).Trim();
                    }
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Fills the OS names from HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion. eTag encodes
        /// major, minor and bitness as OS_ENUM describes; the named values from Vista on carry no
        /// edition or service pack, so none is added. A code with no named value gives Other. On
        /// failure eTag stays Init and strException holds the message.
        /// </summary>
        public static OsInfo GetOsInfo()
        {
            OsInfo oOsInfo = new OsInfo();
            oOsInfo.eTag = OS_ENUM.Init;
            try
            {
                oOsInfo.bIsX64 = Environment.Is64BitOperatingSystem;

                using (RegistryKey oKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    oOsInfo.strOsProductName = oKey.GetValue("ProductName") as string;
                    oOsInfo.strBuild = (oKey.GetValue("CurrentBuildNumber") ?? oKey.GetValue("CurrentBuild")) as string;
                    oOsInfo.strReleaseId = oKey.GetValue("ReleaseId") as string;
                    oOsInfo.strCsdVersion = oKey.GetValue("CSDVersion") as string;

                    // CurrentVersion stays "6.3" on Windows 8.1 and later; those versions write
                    // CurrentMajorVersionNumber/CurrentMinorVersionNumber instead.
                    int nMajor;
                    int nMinor;
                    object oMajor = oKey.GetValue("CurrentMajorVersionNumber");
                    if (oMajor != null)
                    {
                        nMajor = Convert.ToInt32(oMajor);
                        nMinor = Convert.ToInt32(oKey.GetValue("CurrentMinorVersionNumber", 0));
                    }
                    else
                    {
                        Version oVersion = new Version(oKey.GetValue("CurrentVersion") as string);
                        nMajor = oVersion.Major;
                        nMinor = oVersion.Minor;
                    }

                    int nTag = nMajor * 10000 + nMinor * 1000 + (oOsInfo.bIsX64 ? 100 : 0);
                    oOsInfo.eTag = Enum.IsDefined(typeof(OS_ENUM), nTag) ? (OS_ENUM)nTag : OS_ENUM.Other;
                }

                FieldInfo oField = typeof(OS_ENUM).GetField(oOsInfo.eTag.ToString());
                DescriptionAttribute oDescription = (DescriptionAttribute)Attribute.GetCustomAttribute(oField, typeof(DescriptionAttribute));
                oOsInfo.strOsFormatName = oDescription != null ? oDescription.Description : oOsInfo.eTag.ToString();
            }
            catch (Exception ex)
            {
                oOsInfo.strException = ex.Message;
            }
            return oOsInfo;
        }

        /// <summary>
        /// Name and PNPDeviceID of every Win32_VideoController, unrated. A missing value becomes "".
        /// </summary>
        public static List<DisplayCardPoint.DisplayCardInfo> GetDisplayCardNameList()
        {
            List<DisplayCardPoint.DisplayCardInfo> listDisplayCard = new List<DisplayCardPoint.DisplayCardInfo>();
            try
            {
                using (ManagementObjectSearcher oSearcher = new ManagementObjectSearcher("select Name, PNPDeviceID from Win32_VideoController"))
                {
                    foreach (ManagementObject oVideoController in oSearcher.Get())
                    {
                        DisplayCardPoint.DisplayCardInfo oInfo = new DisplayCardPoint.DisplayCardInfo();
                        oInfo.strDisplayCardName = Convert.ToString(oVideoController["Name"]);
                        oInfo.strPnpid = Convert.ToString(oVideoController["PNPDeviceID"]);
                        listDisplayCard.Add(oInfo);
                    }
                }
            }
            catch
            {
            }
            return listDisplayCard;
        }

        /// <summary>
        /// Sum of Win32_PhysicalMemory.Capacity in GB, not rounded (8 GiB gives 8.0, 512 MiB
        /// gives 0.5); 0 when it cannot be read.
        /// </summary>
        public static double GetMemoryGbSize()
        {
            try
            {
                ulong lTotalBytes = 0;
                using (ManagementObjectSearcher oSearcher = new ManagementObjectSearcher("select Capacity from Win32_PhysicalMemory"))
                {
                    foreach (ManagementObject oMemory in oSearcher.Get())
                    {
                        lTotalBytes += Convert.ToUInt64(oMemory["Capacity"]);
                    }
                }
                return lTotalBytes / GB;
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Bits of GetAvailableHwEncoder: 16 NVIDIA, 8 AMD, 4 Intel QSV. A missing or failing
        /// DisplayCardDetect.dll gives all false.
        /// </summary>
        public static HwEncodeSupport IsSupportHwEncode()
        {
            HwEncodeSupport oSupport = new HwEncodeSupport();
            try
            {
                int nEncoder = GetAvailableHwEncoder();
                oSupport.bIsNvidiaSupport = (nEncoder & HWENCODE_NVIDIA) != 0;
                oSupport.bIsAmdSupport = (nEncoder & HWENCODE_AMD) != 0;
                oSupport.bIsIntelSupport = (nEncoder & HWENCODE_INTEL) != 0;
            }
            catch
            {
            }
            return oSupport;
        }

        /// <summary>
        /// Copies a buffer of _lBytes bytes into another _lTimes times and returns the elapsed
        /// milliseconds; 0 when the buffers cannot be allocated.
        /// </summary>
        public static int MemorySpeedTest(ulong _lBytes, ulong _lTimes)
        {
            try
            {
                byte[] bySource = new byte[_lBytes];
                byte[] byTarget = new byte[_lBytes];

                Stopwatch oStopwatch = Stopwatch.StartNew();
                for (ulong i = 0; i < _lTimes; i++)
                {
                    Buffer.BlockCopy(bySource, 0, byTarget, 0, bySource.Length);
                }
                oStopwatch.Stop();

                return (int)oStopwatch.ElapsedMilliseconds;
            }
            catch
            {
            }
            return 0;
        }
        #endregion

        #region PrivateFunctions
        /// <summary>
        /// First Win32_SystemEnclosure chassis value from 1 to 24; Unknown otherwise or on failure.
        /// </summary>
        private static ChassisTypes GetCurrentChassisType()
        {
            try
            {
                using (ManagementClass oSystemEnclosures = new ManagementClass("Win32_SystemEnclosure"))
                {
                    foreach (ManagementObject oEnclosure in oSystemEnclosures.GetInstances())
                    {
                        UInt16[] nChassisTypes = oEnclosure["ChassisTypes"] as UInt16[];
                        if (nChassisTypes == null)
                        {
                            continue;
                        }
                        foreach (int nChassisType in nChassisTypes)
                        {
                            if ((nChassisType > 0) && (nChassisType < 25))
                            {
                                return (ChassisTypes)nChassisType;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return ChassisTypes.Unknown;
        }

        /// <summary>
        /// True when the WMI class has at least one instance; false also on failure.
        /// </summary>
        private static bool HasInstance(string _strClassName)
        {
            try
            {
                using (ManagementObjectSearcher oSearcher = new ManagementObjectSearcher("select * from " + _strClassName))
                {
                    return oSearcher.Get().Count > 0;
                }
            }
            catch
            {
            }
            return false;
        }
        #endregion
    }
}
