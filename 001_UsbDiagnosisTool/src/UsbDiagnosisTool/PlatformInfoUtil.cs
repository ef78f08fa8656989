/*
 * Judges whether a PC is fit to run the given capture device. It gives one verdict for processor,
 * graphics and memory and one for the USB host controllers, plus a text report on those
 * controllers. The constructor does all the work at once: it rates the CPU and graphics cards
 * against the platform limitation table reached through Singleton, lowers that verdict when memory
 * is short, then writes each USB controller into the report and counts the unfit ones. A USB
 * verdict of NO_ANY_PORT forces the PC verdict to NOT_SUPPORT. Report text comes from WPF
 * application resources; further private helpers grade a mother board in the same report style and
 * compare driver version strings and dates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using static UsbDiagnosisTool.Util.UsbCompatiblity;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// 系統環境工具
    /// </summary>
    public class PlatformInfoUtil
    {
        #region Variables

        /// <summary>
        /// 系統平台資訊
        /// </summary>
        private string m_strDevice;

        /// <summary>
        /// 系統環境資訊
        /// </summary>
        private PlatformInfo m_oPlatformInfo;
        #endregion

        #region properties
        /// <summary>
        /// 取得系統平台資訊
        /// </summary>
        public string Device
        {
            get
            {
                return m_strDevice;
            }
        }

        /// <summary>
        /// 取得系統環境結果資訊
        /// </summary>
        public PlatformInfo Info
        {
            get
            {
                return m_oPlatformInfo;
            }
        }

        /// <summary>
        /// 取得PC檢測結果
        /// </summary>
        public COMPARE_RESULT PCResult
        {
            get
            {
                return m_ePCResult;
            }
        }

        /// <summary>
        /// 取得USB檢測結果
        /// </summary>
        public COMPARE_RESULT USBResult
        {
            get
            {
                return m_eUSBResult;
            }
        }

        /// <summary>
        /// 取得PC檢測報告
        /// </summary>
        public string Report
        {
            get
            {
                return m_strReport;
            }
        }
        #endregion

        /// <summary>
        /// Both verdicts start as NOT_SUPPORT, and the constructor replaces them.
        /// </summary>
        COMPARE_RESULT m_ePCResult = COMPARE_RESULT.NOT_SUPPORT;

        COMPARE_RESULT m_eUSBResult = COMPARE_RESULT.NOT_SUPPORT;

        /// <summary>
        /// Filled by CheckUSBInfo through a ref to this field, so text appended before an exception
        /// in that method is kept.
        /// </summary>
        private string m_strReport = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformInfoUtil"/> class.
        /// </summary>
        /// <param name="_strDevice">capture card string</param>
        /// <param name="_info"> Platform Information</param>
        public PlatformInfoUtil(string _strDevice, PlatformInfo _info)
        {
            this.m_strDevice = _strDevice;
            this.m_oPlatformInfo = _info;
            // The PC check reads the graphics cards through the Info property, so m_oPlatformInfo
            // must already be set on the line above.
            this.m_ePCResult = this.CheckPCInfo(_info.PCInfo);
            // Passing the field by ref makes the report text build up directly in m_strReport.
            this.m_eUSBResult = this.CheckUSBInfo(_info.USBInfo, ref this.m_strReport);

            // With no controller at all, the PC verdict becomes NOT_SUPPORT whatever the CPU,
            // graphics and memory gave.
            if (this.m_eUSBResult == COMPARE_RESULT.NO_ANY_PORT)
            {
                this.m_ePCResult = COMPARE_RESULT.NOT_SUPPORT;
            }
        }

        /// <summary>
        /// check Processor and DisplayCard
        /// </summary>
        /// <param name="PCInfo"> PC Information</param>
        /// <returns>compare result</returns>
        private COMPARE_RESULT CheckProcessorWithDisplayCard(PC_INFO PCInfo)
        {
            // Every early return below gives NOT_SUPPORT: a missing limitation table, an empty
            // processor name, or a negative processor score.
            var eCompareResult = COMPARE_RESULT.NOT_SUPPORT;

            if (Singleton.CurrentDeviceList.devicePlatformLimit.oPlatformLimitationInfo == null)
            {
                // load platformlimitation.xml fail
                return eCompareResult;
            }

            if (string.IsNullOrEmpty(PCInfo.strProcessor) == true)
            {
                return COMPARE_RESULT.NOT_SUPPORT;
            }

            if (PCInfo.dProcessorPoint < 0)
            {
                return COMPARE_RESULT.NOT_SUPPORT;
            }

            // Loops over the cards of this.Info, not of the PCInfo argument. Each recognised card
            // feeds one running verdict shared by all cards.
            foreach (var displayCard in this.Info.PCInfo.DisplayCardInfoList)
            {
                // A vendor is recognised by its compatibility text or by the PCI vendor ID in the
                // PnP ID (10DE NVIDIA, 1002 AMD, 8086 Intel). strPnpid is lowered before matching,
                // but the compatibility text is matched case-sensitively.
                var isNvidia = (displayCard.strCompatibility != null && (displayCard.strCompatibility.Contains("NVIDIA") ||
                                displayCard.strCompatibility.Contains("GeForce") ||
                                displayCard.strCompatibility.Contains("Quadro") ||
                                displayCard.strCompatibility.Contains("nForce"))) ||
                                displayCard.strPnpid.ToLower().Contains("ven_10de");

                var isAmd = (displayCard.strCompatibility != null && (displayCard.strCompatibility.Contains("AMD") ||
                         displayCard.strCompatibility.Contains("Radeon"))) || displayCard.strPnpid.ToLower().Contains("ven_1002");

                var isIntel = (displayCard.strCompatibility != null && displayCard.strCompatibility.Contains("Intel")) || displayCard.strPnpid.ToLower().Contains("ven_8086");

                DisplayCard card = default(DisplayCard);

                // NVIDIA is tried first, then AMD, then Intel, so a card matching several vendors
                // is graded by the first. A card of no known vendor, or whose lookup yields an
                // entry typed NONE, adds nothing to the verdict.
                if (isNvidia)
                {
                    card = Singleton.CurrentDeviceList.devicePlatformLimit.oPlatformLimitationInfo.FirstOrDefault(
                    x => x.type == DisplayCardType.NVIDIA);
                    if (card.type == DisplayCardType.NONE)
                    {
                        continue;
                    }
                }
                else if (isAmd)
                {
                    card = Singleton.CurrentDeviceList.devicePlatformLimit.oPlatformLimitationInfo.FirstOrDefault(
                    x => x.type == DisplayCardType.AMD);

                    if (card.type == DisplayCardType.NONE)
                    {
                        continue;
                    }
                }
                else if (isIntel)
                {
                    card = Singleton.CurrentDeviceList.devicePlatformLimit.oPlatformLimitationInfo.FirstOrDefault(
                    x => x.type == DisplayCardType.INTEL);

                    if (card.type == DisplayCardType.NONE)
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }

                // A row applies when the PC's processor score reaches the row's CPU score and the
                // card's score reaches the row's card score. Example: with rows FullSupport (CPU
                // 10, card 10) and PartSupportA (CPU 5, card 5), a processor score of 7 and a card
                // score of 8 match only the second row, so this pass gives PART_A_ALLOW.
                foreach (var item in card.oSupportInfo)
                {
                    if (item.nCpuPoint <= Info.PCInfo.dProcessorPoint)
                    {
                        if (displayCard.dDisplayCardPoint >= item.nDisplayCardPoint)
                        {
                            if (!string.IsNullOrWhiteSpace(item.strMemoryCopySize))
                            {
                                // A row with either 4K memory-copy size is skipped when the
                                // measured speed test time is above 1100, even if both scores
                                // qualify.
                                if ((item.strMemoryCopySize.Equals("3840x2160x30x6x3") && Info.PCInfo.nSpeedTestTime > 1100) ||
                                    (item.strMemoryCopySize.Equals("3840x2160x60x6x3") && Info.PCInfo.nSpeedTestTime > 1100))
                                {
                                    continue;
                                }
                            }
                            // FullSupport sets ALL_ALLOW, and the partial kinds only raise the
                            // verdict, ranked ALL_ALLOW over PART_A_ALLOW over PART_B_ALLOW. Any
                            // other support type sets NOT_SUPPORT even after a better verdict, so
                            // the order of matching rows in the table matters.
                            switch (item.SupportType)
                            {
                                case SupportEnumType.FullSupport:
                                    eCompareResult = COMPARE_RESULT.ALL_ALLOW;
                                    break;
                                case SupportEnumType.PartSupportA:
                                    if (eCompareResult != COMPARE_RESULT.ALL_ALLOW)
                                    {
                                        eCompareResult = COMPARE_RESULT.PART_A_ALLOW;
                                    }
                                    break;
                                case SupportEnumType.PartSupportB:
                                    if (eCompareResult != COMPARE_RESULT.ALL_ALLOW && eCompareResult != COMPARE_RESULT.PART_A_ALLOW)
                                    {
                                        eCompareResult = COMPARE_RESULT.PART_B_ALLOW;
                                    }
                                    break;
                                default:
                                    eCompareResult = COMPARE_RESULT.NOT_SUPPORT;
                                    break;
                            }
                        }
                    }
                }
            }

            {
                // check only cpu
                if (eCompareResult != COMPARE_RESULT.ALL_ALLOW)
                {
                    // When no card reached ALL_ALLOW, the CpuOnly rows are tried on the processor
                    // score alone, with no card score needed. They can raise the verdict by the
                    // same ranking, or lower it through the default case.
                    var card = Singleton.CurrentDeviceList.devicePlatformLimit.oPlatformLimitationInfo.FirstOrDefault(
                        x => x.type == DisplayCardType.CpuOnly);

                    if (card.type != DisplayCardType.NONE)
                    {
                        foreach (var item in card.oSupportInfo)
                        {
                            if (item.nCpuPoint <= Info.PCInfo.dProcessorPoint)
                            {
                                if (!string.IsNullOrWhiteSpace(item.strMemoryCopySize))
                                {
                                    // Same 4K speed-test skip as for the card rows.
                                    if ((item.strMemoryCopySize.Equals("3840x2160x30x6x3") && Info.PCInfo.nSpeedTestTime > 1100) ||
                                        (item.strMemoryCopySize.Equals("3840x2160x60x6x3") && Info.PCInfo.nSpeedTestTime > 1100))
                                    {
                                        continue;
                                    }
                                }
                                switch (item.SupportType)
                                {
                                    case SupportEnumType.FullSupport:
                                        eCompareResult = COMPARE_RESULT.ALL_ALLOW;
                                        break;
                                    case SupportEnumType.PartSupportA:
                                        if (eCompareResult != COMPARE_RESULT.ALL_ALLOW)
                                        {
                                            eCompareResult = COMPARE_RESULT.PART_A_ALLOW;
                                        }
                                        break;
                                    case SupportEnumType.PartSupportB:

                                        if (eCompareResult != COMPARE_RESULT.ALL_ALLOW && eCompareResult != COMPARE_RESULT.PART_A_ALLOW)
                                        {
                                            eCompareResult = COMPARE_RESULT.PART_B_ALLOW;
                                        }
                                        break;
                                    default:
                                        eCompareResult = COMPARE_RESULT.NOT_SUPPORT;
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            return eCompareResult;
        }

        /// <summary>
        /// Check PC Information
        /// </summary>
        /// <param name="PCInfo">PC Information</param>
        /// <returns>Compare result</returns>
        private COMPARE_RESULT CheckPCInfo(PC_INFO PCInfo)
        {
            COMPARE_RESULT eCompareResult = this.CheckProcessorWithDisplayCard(PCInfo);

            double dMemory = Convert.ToDouble(PCInfo.dMemory, CultureInfo.InvariantCulture);
            // Memory can only lower the verdict, and any value below 4 makes it NOT_SUPPORT.
            // Example: dMemory 3.5 with a card verdict of ALL_ALLOW still gives NOT_SUPPORT, while
            // exactly 4 keeps ALL_ALLOW.
            if (4 > dMemory)
            {
                eCompareResult = COMPARE_RESULT.NOT_SUPPORT;
            }

            return eCompareResult;
        }

        /// <summary>
        /// Check USB Information
        /// </summary>
        /// <param name="listUSBInfo">USB Information</param>
        /// <param name="strReport">Output report</param>
        /// <returns>Compare result</returns>
        private COMPARE_RESULT CheckUSBInfo(List<USB_INFO> listUSBInfo, ref string strReport)
        {
            // Any exception, such as one from a null list or a missing Application, gives
            // NOT_SUPPORT. Text appended before the exception stays in the report, because the
            // string is passed by ref.
            try
            {
                string strState = string.Empty;
                int nNotSupportCount = 0;

                foreach (USB_INFO item in listUSBInfo)
                {
                    // Each controller adds its caption, a driver line and a status text, each
                    // ended by a carriage return, followed by a blank line.
                    strReport += string.Format("{0}\r", item.strCaption);
                    strState = Application.Current.TryFindResource("LAB_HOST_CTRL_DRIVER") as string;
                    strReport += string.Format("{0} {1}\r", strState, item.strDriverVersion);
                    // 設備狀態
                    switch (item.eState)
                    {
                        case State.Support:
                            // The compatible text is a format string whose {0} is filled with the
                            // device name.
                            strState = Application.Current.TryFindResource("LAB_HOST_CTRL_COMPATIBLE") as string;
                            strReport += string.Format(strState, this.Device);
                            break;
                        // A controller that needs a driver update is not counted as unusable.
                        case State.NeedUpdateDriver:
                            strReport += Application.Current.TryFindResource("LAB_HOST_CTRL_UPDATE") as string;
                            break;
                        case State.NotSupport:
                            nNotSupportCount++;
                            strReport += Application.Current.TryFindResource("LAB_HOST_CTRL_COMPATIBILITY_ISSUES") as string;
                            break;
                        case State.Unknow:
                        default:
                            nNotSupportCount++;
                            strReport += Application.Current.TryFindResource("LAB_HOST_CTRL_INCOMPATIBLE") as string;
                            break;
                    }

                    strReport += "\r\r";
                }

                // With no controllers, the whole report is replaced by the no-port message and the
                // result is NO_ANY_PORT. At least one usable controller gives PART_A_ALLOW, never
                // ALL_ALLOW, and all unusable gives NOT_SUPPORT. Example: three controllers, one
                // Support and two NotSupport, give 2 < 3, so PART_A_ALLOW.
                if (listUSBInfo.Count == 0)
                {
                    strReport = string.Format((Application.Current.TryFindResource("LAB_HOST_CTRL_NOUSB3PORT") as string) + "\r\r", this.m_strDevice);

                    return COMPARE_RESULT.NO_ANY_PORT;
                }
                else if (nNotSupportCount < listUSBInfo.Count)
                {
                    return COMPARE_RESULT.PART_A_ALLOW;
                }
                else
                {
                    return COMPARE_RESULT.NOT_SUPPORT;
                }
            }
            catch
            {
                return COMPARE_RESULT.NOT_SUPPORT;
            }
        }

        /// <summary>
        /// Check Mother Board Information
        /// </summary>
        /// <param name="BaseBoardInfo">Base board information</param>
        /// <param name="strReport">Output report</param>
        /// <returns>Compare result</returns>
        private COMPARE_RESULT CheckMotherBoardInfo(MOTHERBOARD_INFO BaseBoardInfo, ref string strReport)
        {
            // Appends lines for board name, driver version, BIOS version and manufacturer, then a
            // status text. The status wording follows the USB rules, but the two failure states
            // use their PCI texts.
            try
            {
                string strState = string.Empty;
                int nNotSupportCount = 0;


                // 主機板名稱
                strReport += (Application.Current.TryFindResource("LAB_HOST_CTRL_MOTHERBOARD") as string) + string.Format("{0}\r", BaseBoardInfo.strProductName);

                // 驅動程式版本
                strState = Application.Current.TryFindResource("LAB_HOST_CTRL_DRIVER") as string;
                strReport += string.Format("{0} {1}\r", strState, BaseBoardInfo.strVersion);


                // BIOS 版本
                strState = Application.Current.TryFindResource("LAB_HOST_CTRL_BIOS_VERSION") as string;
                strReport += string.Format("{0} {1}\r", strState, BaseBoardInfo.strBIOSVersion);

                // 產商名稱
                strState = Application.Current.TryFindResource("LAB_HOST_CTRL_MANUFACTURER") as string;
                strReport += string.Format("{0} {1}\r", strState, BaseBoardInfo.strManufacturer);


                switch (BaseBoardInfo.eState)
                {
                    case State.Support:
                        strState = Application.Current.TryFindResource("LAB_HOST_CTRL_COMPATIBLE") as string;
                        strReport += string.Format(strState, this.Device);
                        break;
                    case State.NeedUpdateDriver:
                        strReport += Application.Current.TryFindResource("LAB_HOST_CTRL_UPDATE") as string;
                        break;
                    case State.NotSupport:
                        nNotSupportCount++;
                        strReport += Application.Current.TryFindResource("LAB_HOST_CTRL_COMPATIBILITY_ISSUES_PCI") as string;
                        break;
                    case State.Unknow:
                    default:
                        nNotSupportCount++;
                        strReport += Application.Current.TryFindResource("LAB_HOST_CTRL_INCOMPATIBLE_PCI") as string;
                        break;
                }

                strReport += "\r\r";

                // Only the NotSupport state returns NOT_SUPPORT; every other state, Unknow
                // included, returns PART_A_ALLOW.
                if (BaseBoardInfo.eState == State.NotSupport)
                {
                    return COMPARE_RESULT.NOT_SUPPORT;
                }
                else
                {
                    return COMPARE_RESULT.PART_A_ALLOW;
                }
            }
            catch
            {
                return COMPARE_RESULT.NOT_SUPPORT;
            }
        }

        /// <summary>
        /// Check driver is need to update
        /// </summary>
        /// <param name="eManufacturer">Manufacturer enum</param>
        /// <param name="strVersion">driver version</param>
        /// <returns>If update driver then return true;otherwise return false</returns>
        private bool IsNeedUpdate(HOST_CTRL_MFG eManufacturer, string strVersion)
        {
            // nResult stays 0, meaning no update is needed, for an OS below 6.1 and for any
            // manufacturer not listed.
            int nResult = 0;

            // From OS 6.2 up, plain Intel, ASMedia, Renesas and Fresco always report that an
            // update is needed (-1). Intel_7, Intel_8_9_100 and VIA are compared against a minimum
            // driver version.
            if (Environment.OSVersion.Version >= new Version(6, 2))
            {
                switch (eManufacturer)
                {
                    case HOST_CTRL_MFG.Intel:
                        nResult = -1;
                        break;
                    case HOST_CTRL_MFG.Intel_7:
                        nResult = this.VersionCompare(strVersion, "1.0.10.255");
                        break;
                    case HOST_CTRL_MFG.Intel_8_9_100:
                        nResult = this.VersionCompare(strVersion, "3.0.5.69");
                        break;
                    case HOST_CTRL_MFG.VIA:
                        nResult = this.VersionCompare(strVersion, "6.1.7600. 4701");
                        break;
                    case HOST_CTRL_MFG.ASMedia:
                    case HOST_CTRL_MFG.Renesas:
                    case HOST_CTRL_MFG.Fresco:
                        nResult = -1;
                        break;
                    default:
                        break;
                }
            }
            else if (Environment.OSVersion.Version >= new Version(6, 1))
            {
                // Win7
                switch (eManufacturer)
                {
                    // On 6.1, every listed manufacturer is compared against its own minimum
                    // version except plain Intel, which always needs an update.
                    case HOST_CTRL_MFG.Intel:
                        nResult = -1;
                        break;
                    case HOST_CTRL_MFG.Intel_7:
                        nResult = this.VersionCompare(strVersion, "1.0.10.255");
                        break;
                    case HOST_CTRL_MFG.Intel_8_9_100:
                        nResult = this.VersionCompare(strVersion, "3.0.5.69");
                        break;
                    case HOST_CTRL_MFG.VIA:
                        nResult = this.VersionCompare(strVersion, "6.1.7600. 4701");
                        break;
                    case HOST_CTRL_MFG.ASMedia:
                        nResult = this.VersionCompare(strVersion, "1.16.24.0");
                        break;
                    case HOST_CTRL_MFG.Renesas:
                        nResult = this.VersionCompare(strVersion, "3.0.23.0");
                        break;
                    case HOST_CTRL_MFG.Fresco:
                        nResult = this.VersionCompare(strVersion, "3.5.93.0");
                        break;
                    default:
                        break;
                }
            }


            if (nResult < 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Version compare
        /// </summary>
        /// <param name="strVer1">version 1</param>
        /// <param name="strVer2">version 2</param>
        /// <returns>1 if version 1 higher than version 2
        /// -1 if version 1 lower than version 2
        /// 0 if version 1 equals version2
        /// </returns>
        private int VersionCompare(string strVer1, string strVer2)
        {
            // Splits on dots and compares only as many parts as the shorter string has, so "1.0"
            // against "1.0.5" gives 0. A null argument throws here, outside the try.
            string[] ver1 = strVer1.Split('.');
            string[] ver2 = strVer2.Split('.');
            int len = ver1.Length <= ver2.Length ? ver1.Length : ver2.Length;
            for (int i = 0; i < len; i++)
            {
                try
                {
                    // Convert.ToInt32 accepts surrounding spaces, so the " 4701" part of the VIA
                    // minimum parses as 4701.
                    int nVer1 = Convert.ToInt32(ver1[i]);
                    int nVer2 = Convert.ToInt32(ver2[i]);
                    if (nVer1 < nVer2)
                        return -1;
                    if (nVer1 > nVer2)
                        return 1;
                }
                catch
                {
                    // When either part is not a number or does not fit in an int, the two parts
                    // are compared as text. The longer text counts as higher, so "10000000000"
                    // beats "5". Equal lengths fall to culture-sensitive string.Compare, whose
                    // result is defined only by its sign and is returned unchanged.
                    if (ver1[i].Length != ver2[i].Length)
                        return ver1[i].Length > ver2[i].Length ? 1 : -1;
                    else
                        return string.Compare(ver1[i], ver2[i]);
                }
            }
            return 0;
        }

        //Date compare   (ex 12-17-2011)
        private bool DateCompare(string strVer1, string strVer2)
        {
            // Position 0 is the month, 1 the day and 2 the year. Empty input, anything other than
            // three dash-separated parts, or a part that is not a number all end in false; the
            // last case goes through the empty catch.
            if (string.IsNullOrEmpty(strVer1) || string.IsNullOrEmpty(strVer2))
            {
                return false;
            }
            string[] ver1 = strVer1.Split('-');
            string[] ver2 = strVer2.Split('-');
            if (ver1.Length == 3 && ver2.Length == 3)
            {
                try
                {
                    int nVer1Year = Convert.ToInt32(ver1[2]);
                    int nVer2Year = Convert.ToInt32(ver2[2]);
                    // Year, then month, then day decide. Returns false only when the first date
                    // is older than the second; equal dates give true.
                    if (nVer1Year == nVer2Year)
                    {
                        int nVer1Month = Convert.ToInt32(ver1[0]);
                        int nVer2Month = Convert.ToInt32(ver2[0]);
                        if (nVer1Month == nVer2Month)
                        {
                            int nVer1Day = Convert.ToInt32(ver1[1]);
                            int nVer2Day = Convert.ToInt32(ver2[1]);
                            return nVer1Day >= nVer2Day;
                        }
                        return nVer1Month > nVer2Month;
                    }
                    // When the years differ, the year alone decides, so a first date one year
                    // older returns false even if its month is larger.
                    return nVer1Year > nVer2Year;
                }
                catch
                {
                }
            }
            return false;
        }
    }
}
