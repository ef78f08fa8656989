/*
 * Holds the enums and value records shared across the tool: page and result selectors, comparison
 * outcomes, host controller makers, support state and encoder kind. It also holds the structs for
 * a USB host controller, the PC and the motherboard. Most enums put their unknown or empty member
 * at 0, so a default struct field reads as unknown.
 */
using System.Collections.Generic;
using PlatformAbility;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// Which page to show, and with which result, in DirectionPage and ResultPage.
    /// </summary>
    public enum PAGE_RESULT
    {
        /// <summary>
        /// The later members take implicit values 1, 2 and so on in order. Inserting a member
        /// shifts every value after it.
        /// </summary>
        NONE = 0,

        PAGE_WELLCOME,
        PAGE_DEVICE_DETECTING,
        PAGE_DIAGNOSIS,
        PAGE_MODE_SELECTION,
        PAGE_SAFE_MODE,

        RESULT_ALL_ALLOW,
        RESULT_PART_ALLOW,
        RESULT_NOT_SUPPORT,
        RESULT_PLATFORM,
        RESULT_PC_SUPPORT,
        RESULT_PC_NOT_SUPPORT,

        ERR_NO_DEVICE,
        ERR_MULTI_DEVICE,
        ERR_DEVICE_OCCUPY,
        ERR_DIAGNOSIS_STOP,
        ERR_INCORRECT_USB_TYPE,

        INFO_SAFE_MODE_DONE,
    }

    public enum COMPARE_RESULT
    {
        /// <summary>
        /// ALL_ALLOW is 0, so a COMPARE_RESULT that is never assigned reads as all allowed, not as
        /// unknown.
        /// </summary>
        ALL_ALLOW = 0,
        PART_A_ALLOW,
        PART_B_ALLOW,
        NOT_SUPPORT,
        NO_ANY_PORT,
    }

    /// <summary>
    /// Maker of a USB host controller, as Controllayer.GetManufacturerInfo tells it.
    /// </summary>
    public enum HOST_CTRL_MFG
    {
        /// <summary>
        /// Unknown is 0, so a default USB_INFO reports an Unknown maker.
        /// </summary>
        Unknown = 0,

        Intel,
        Intel_7,
        Intel_8_9_100,
        Intel_Server8C7F,
        Intel_Server9C7F,
        VIA,
        ASMedia,
        Renesas,
        Fresco,
        AMD,
    }

    public enum State
    {
        Unknow = 0,

        Support,
        NeedUpdateDriver,
        NotSupport,
    }

    public enum HWENCODE
    {
        NOTSUPPORT = 0,

        NVIDIA,
        AMD,
        QSV,
    }

    /// <summary>
    /// One USB host controller.
    /// </summary>
    public struct USB_INFO
    {
        public string strCaption;
        public string strDriverVersion;
        public HOST_CTRL_MFG eManufacturer;
        public string strRequestVersionDate;
        public string strDevicePnpid;
        public string strCurrentVersionDate;
        /// <summary>
        /// A default USB_INFO has eState Unknow, because Unknow is 0.
        /// </summary>
        public State eState;
    }

    public struct PC_INFO
    {
        public string strPlatform;
        public string strProcessor;
        public string strGraphicsCard;
        public double dMemory;
        public HWENCODE eSupportHWEncode;
        public double dProcessorPoint;
        /// <summary>
        /// This is a reference field, so it is null in a default PC_INFO until a list is assigned.
        /// </summary>
        public List<DisplayCardPoint.DisplayCardInfo> DisplayCardInfoList;
        public OsInfo oSystemInfo;
        public int nSpeedTestTime;
    }

    public struct MOTHERBOARD_INFO
    {
        public string strManufacturer;
        public string strProductName;
        public string strVersion;
        public string strBIOSVersion;
        public State eState;
    }
}
