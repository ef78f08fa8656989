using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;


namespace UsbDiagnosisTool
{
    /// <summary>
    /// Processing the PlatformInfo
    /// </summary>
    public class PlatformInfoUtil
    {
        /// <summary>
        ///  HomeServer report variables
        /// </summary>
        private COMPARE_RESULT m_ePCResult = COMPARE_RESULT.NOT_SUPPORT;

        /// <summary>
        ///  HomeServer report variables
        /// </summary>
        private COMPARE_RESULT m_eUSBResult = COMPARE_RESULT.NOT_SUPPORT;

        /// <summary>
        ///  HomeServer report variables
        /// </summary>
        private string m_strReport = string.Empty;

        /// <summary>
        ///  Test Mode target device
        /// </summary>
        private string m_strDevice;
        
        /// <summary>
        /// Target Device
        /// </summary>
        public string Device
        {
            get 
            {
                return m_strDevice;
            }
        }

        /// <summary>
        ///  Plattfrom information
        /// </summary>
        private PlatformInfo m_oPlatformInfo;

        /// <summary>
        /// Plattfrom information
        /// </summary>
        public PlatformInfo Info
        {
            get
            {
                return m_oPlatformInfo;
            }
        }

        /// <summary>
        /// PC test result
        /// </summary>
        public COMPARE_RESULT PCResult
        {
            get
            {
                return m_ePCResult;
            }
        }

        /// <summary>
        /// USB test result
        /// </summary>
        public COMPARE_RESULT USBResult
        {
            get
            {
                return m_eUSBResult;
            }
        }

        /// <summary>
        /// USB module version information
        /// </summary>
        public string Report
        {
            get
            {
                return m_strReport;
            }
        }

        #region Public

        /// <summary>
        /// Initialization
        /// </summary>
        /// <param name="_strDevice">Target Device</param>
        /// <param name="_info">Plattfrom information</param>
        public PlatformInfoUtil(string _strDevice, PlatformInfo _info)
        {
            // All checks run once here. PCResult, USBResult and Report never change afterwards.
            m_strDevice = _strDevice;
            m_oPlatformInfo = _info;
            m_ePCResult = CheckPCInfo(_info.PCInfo);
            HCDebug.Log(string.Format("m_ePCResult: {0}", m_ePCResult));
            m_eUSBResult = CheckUSBInfo(_info.USBInfo, ref m_strReport);
            HCDebug.Log(string.Format("m_eUSBResult: {0}", m_eUSBResult));
            // With no USB controller listed, the PC result is forced to NOT_SUPPORT whatever the
            // processor and memory scored.
            if (m_eUSBResult == COMPARE_RESULT.NO_ANY_PORT)
            {
                m_ePCResult = COMPARE_RESULT.NOT_SUPPORT;
            }
            HCDebug.Log(string.Format("m_ePCResult: {0}, m_eUSBResult: {1}", m_ePCResult, m_eUSBResult));
        }

        #endregion

        #region Private

        /// <summary>
        /// The hardware compatibility table that is compatible with the processor CPU and graphics card
        /// </summary>
        /// <param name="PCInfo">Information about the PC</param>
        /// <returns>"COMPARE_RESULT"は</returns>
        private COMPARE_RESULT CheckProcessorWithDisplayCard(PC_INFO PCInfo)
        {
            // A score of 7500 or more passes without a hardware encoder. An NVIDIA encoder needs
            // 4450, and AMD or QSV needs 5000. Any other non-negative score gives PART_ALLOW,
            // never NOT_SUPPORT. For example, 4800 with NVIDIA gives ALL_ALLOW, but with AMD it
            // gives PART_ALLOW.
            COMPARE_RESULT ret = COMPARE_RESULT.NOT_SUPPORT;

            // Error processing
            if (string.IsNullOrEmpty(PCInfo.strProcessor))
            {
                HCDebug.Log("PCInfo.strProcessor == null or \"\"");
                return COMPARE_RESULT.NOT_SUPPORT;
            }

            // A negative score is logged as an error code and treated as NOT_SUPPORT.
            if (PCInfo.dProcessorPoint < 0)
            {
                HCDebug.Log("GetCPUPoint: Somthing wrong. ErrorCode:\t" + PCInfo.dProcessorPoint);
                return COMPARE_RESULT.NOT_SUPPORT;
            }
			
			
			/* a fast enough processor is supported without any Hardware Encoder */
            if (PCInfo.dProcessorPoint >= 7500)
            {
                ret = COMPARE_RESULT.ALL_ALLOW;
            }
			/* support NVIDIA Hardware Encoder, PC with CPU more than 4.45M can use 1080p30/1080i60 */
			else if ((PCInfo.eSupportHWEncode == HWENCODE.NVIDIA) && (PCInfo.dProcessorPoint >= 4450))
			{
				ret = COMPARE_RESULT.ALL_ALLOW;
			}
			/* support AMD Hardware Encoder, PC with CPU more than 5.00M can use 1080p30 */
			else if ((PCInfo.eSupportHWEncode == HWENCODE.AMD) && (PCInfo.dProcessorPoint >= 5000))
            {
                ret = COMPARE_RESULT.ALL_ALLOW;
            }
			/* support Intel QSV Hardware Encoder, PC with CPU more than 5.00M can use 1080p30 */
			else if ((PCInfo.eSupportHWEncode == HWENCODE.QSV) && (PCInfo.dProcessorPoint >= 5000))
            {
                ret = COMPARE_RESULT.ALL_ALLOW;
			}
            else
            {
                ret = COMPARE_RESULT.PART_ALLOW;
            }

            HCDebug.Log(string.Format("CheckProcessorWithDisplayCard: {0}, PCInfo.dProcessorPoint = {1}",ret, PCInfo.dProcessorPoint));
            return ret;
        }

        /// <summary>
        /// Confirm NB of the device memory is enough
        /// <param name="PCInfo">Confirm NB of the device memory is enough</param>
        /// <returns>"COMPARE_RESULT"は</returns>
        private COMPARE_RESULT CheckPCInfo(PC_INFO PCInfo)
        {
            // Confirm NB of the device memory is enough 
            COMPARE_RESULT threshold = CheckProcessorWithDisplayCard(PCInfo);
            // strMemory is parsed with the invariant culture, so it must use '.' as the decimal
            // separator whatever the user's locale. A null value converts to 0 and fails the check
            // below. Non-numeric text throws a FormatException out of the constructor.
            double doubleMemory = Convert.ToDouble(PCInfo.strMemory, System.Globalization.CultureInfo.InvariantCulture);

            // A value below 4 gives NOT_SUPPORT even when the processor check passed.
            if (doubleMemory < 4)
            {
                threshold = COMPARE_RESULT.NOT_SUPPORT;
            }
            return threshold;
        }

        /// <summary>
        /// Confirm if the USB / ThunderBolt Controller driver update is required
        /// </summary>
        /// <param name="listUSBInfo">USB / ThunderBolt Controller Information</param>
        /// <param name="strReport">HomeServer Report to get information about the USB module</param>
        /// <returns>COMPARE_RESULT</returns>
        private COMPARE_RESULT CheckUSBInfo(List<USB_INFO> listUSBInfo, ref string strReport)
        {
            // Any exception ends in NOT_SUPPORT with the report left as far as it got. This
            // includes a null Application.Current outside a WPF application, or a missing verdict
            // resource, which makes string.Format throw.
            try
            {
                string strTemp = string.Empty;
                int nNotSupportCount = 0;

                foreach (var item in listUSBInfo)
                {
                    // Each controller adds its caption, a driver line and one verdict, separated
                    // by "\r". A missing driver label resource formats as empty text.
                    strReport += string.Format("{0}\r", item.strCaption);
                    strTemp = Application.Current.TryFindResource("LAB_HOST_CTRL_DRIVER") as string;
                    strReport += string.Format("{0} {1}\r", strTemp, item.strDriverVersion);

                    // Unknown manufacturers count against support. A known one whose driver date
                    // is older only adds an update note and still counts as supported.
                    if (HOST_CTRL_MFG.Unknown == item.eManufacturer)
                    {
                        nNotSupportCount++;
                        strTemp = Application.Current.TryFindResource("LAB_HOST_CTRL_INCOMPATIBLE") as string;
                        strReport += string.Format(strTemp, Device);
                    }
                    else if (!DateCompare(item.strCurrentVersionDate, item.strRequestVersionDate))
                    {
                        strReport += Application.Current.TryFindResource("LAB_HOST_CTRL_UPDATE") as string;

                    }
                    else
                    {
                        strTemp = Application.Current.TryFindResource("LAB_HOST_CTRL_COMPATIBLE") as string;
                        strReport += string.Format(strTemp, Device);
                    }
                    strReport += "\r\r";
                }
                // When the list is empty the loop added nothing, and the report is replaced by the
                // no-port text alone.
                if (listUSBInfo.Count == 0)
                {
                    strReport = string.Format((Application.Current.TryFindResource("LAB_HOST_CTRL_NOUSB3PORT") as string) + "\r\r", m_strDevice);
                    return COMPARE_RESULT.NO_ANY_PORT;
                }
                else if (nNotSupportCount < listUSBInfo.Count)
                {
                    return COMPARE_RESULT.PART_ALLOW;
                }
                else
                {
                    return COMPARE_RESULT.NOT_SUPPORT;
                }
            }
            catch
            {
                // if we reached here, usb3.0 maybe is not connected to this machine 
                return COMPARE_RESULT.NOT_SUPPORT;
            }
        }

        /// <summary>
        /// Determine whether need to update
        /// </summary>
        /// <param name="eManufacturer">USB Manufacturer</param>
        /// <param name="strVersion">USB driver Version</param>
        /// <returns>bool :If you want to determine whether the update?</returns>
        private bool IsNeedUpdate(HOST_CTRL_MFG eManufacturer, string strVersion)
        {
            // The return value of the automatic test judgment
            int nCompareResult = 0;

            // Check Driver
            if (System.Environment.OSVersion.Version >= new Version(6, 2))
            {
                // This branch covers OS version 6.2 and later. Below 6.1 no case runs, and
                // nCompareResult stays 0, as it does for any unlisted manufacturer, giving false.
                switch (eManufacturer)
                {
                    // When the return value is -1, If the setting of the diagnostic tool driver version has been matching , return to the Diagnostics Tool is updated is not required
                    case HOST_CTRL_MFG.Intel: nCompareResult = -1; break;
                    case HOST_CTRL_MFG.Intel_7: nCompareResult = VersionCompare(strVersion, "1.0.10.255"); break;
                    case HOST_CTRL_MFG.Intel_8_9_100: nCompareResult = VersionCompare(strVersion, "3.0.5.69"); break;
                    case HOST_CTRL_MFG.VIA: nCompareResult = VersionCompare(strVersion, "6.1.7600. 4701"); break;
                    case HOST_CTRL_MFG.ASMedia: nCompareResult = -1; break;
                    case HOST_CTRL_MFG.Renesas: nCompareResult = -1; break;
                    case HOST_CTRL_MFG.Fresco: nCompareResult = -1; break;
                    default: break;
                }
            }
            else if (System.Environment.OSVersion.Version >= new Version(6, 1))
            {
                switch (eManufacturer)
                {
                    // When the return value is -1, If the setting of the diagnostic tool driver version has been matching , return to the Diagnostics Tool is updated is not required
                    case HOST_CTRL_MFG.Intel: nCompareResult = -1; break;
                    case HOST_CTRL_MFG.Intel_7: nCompareResult = VersionCompare(strVersion, "1.0.10.255"); break;
                    case HOST_CTRL_MFG.Intel_8_9_100: nCompareResult = VersionCompare(strVersion, "3.0.5.69"); break;
                    case HOST_CTRL_MFG.VIA: nCompareResult = VersionCompare(strVersion, "6.1.7600. 4701"); break;
                    case HOST_CTRL_MFG.ASMedia: nCompareResult = VersionCompare(strVersion, "1.16.24.0"); break;
                    case HOST_CTRL_MFG.Renesas: nCompareResult = VersionCompare(strVersion, "3.0.23.0"); break;
                    case HOST_CTRL_MFG.Fresco: nCompareResult = VersionCompare(strVersion, "3.5.93.0"); break;
                    default: break;
                }
            }
            HCDebug.Log(string.Format("Compare {0} Version {1}, return={2}",eManufacturer.ToString(),strVersion,nCompareResult));
            // If nCompareResult is smaller than 0, mean that it is necessary to update driver
            if (nCompareResult < 0)
            {
                // Any negative value returns true, including the fixed -1 cases above.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compare two files is old or new version
        /// </summary>
        /// <param name="strVer1">File 1</param>
        /// <param name="strVer2">File 2</param>
        /// <returns>int :I want to determine  number of version?</returns>
        private int VersionCompare(string strVer1, string strVer2)
        {
            string[] strNode1 = strVer1.Split('.');
            string[] strNode2 = strVer2.Split('.');
            int nCount = strNode1.Length <= strNode2.Length ? strNode1.Length : strNode2.Length;
            for (int i = 0; i < nCount; i++)
            {
                try
                {
                    int c1 = Convert.ToInt32(strNode1[i]);
                    int c2 = Convert.ToInt32(strNode2[i]);
                    if (c1 < c2)
                        return -1;
                    else if (c1 > c2)
                        return 1;
                }
                catch
                {
                    if (strNode1[i].Length != strNode2[i].Length)
                        return strNode1[i].Length > strNode2[i].Length ? 1 : -1;
                    else
                        return string.Compare(strNode1[i], strNode2[i]);
                }
            }
            return 0;
        }

        /// <summary>
        /// Date comparison
        /// </summary>
        /// <param name="strVer1">File 1</param>
        /// <param name="strVer2">File 2</param>
        /// <returns>bool : I want to determine whether the new version?</returns>
        private bool DateCompare(string strVer1, string strVer2)
        {
            // Expects three numbers separated by '-'. The third is compared first, then the first,
            // then the second, and equal dates give true. For example, "12-01-2015" against
            // "01-20-2016" is false because 2015 < 2016, while "05-10-2016" against "05-03-2016"
            // is true. A null, empty, malformed or non-numeric date gives false.
            if (string.IsNullOrEmpty(strVer1) || string.IsNullOrEmpty(strVer2))
            {
                HCDebug.Log(string.Format("[DateCompare] : Null string."));
                return false;
            }
            string[] strNode1 = strVer1.Split('-');
            string[] strNode2 = strVer2.Split('-');
            if (strNode1.Length == 3 && strNode2.Length == 3)
            {
                try
                {
                    int c1 = Convert.ToInt32(strNode1[2]);
                    int c2 = Convert.ToInt32(strNode2[2]);
                    if (c1 != c2)
                        return c1 > c2;

                    c1 = Convert.ToInt32(strNode1[0]);
                    c2 = Convert.ToInt32(strNode2[0]);
                    if (c1 != c2)
                        return c1 > c2;

                    c1 = Convert.ToInt32(strNode1[1]);
                    c2 = Convert.ToInt32(strNode2[1]);
                    if (c1 < c2)
                        return false;

                    return true;
                }
                catch
                {
                }
            }
            return false;
        }
        #endregion
    }
}
