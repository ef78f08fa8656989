using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace UsbDiagnosisTool.Util
{
    /// <summary>
    /// The devices' compatibility list, read from platformlimitation.xml beside the program: per
    /// device the platform limits, the memory speed tests, the motherboard and USB host controller
    /// deny and allow lists and the support links.
    /// </summary>
    public class UsbCompatiblity
    {
        #region === Types ===
        /// <summary>
        /// NONE is the type of a default DisplayCard, which PlatformInfoUtil skips.
        /// </summary>
        public enum DisplayCardType
        {
            NONE = 0,

            NVIDIA,
            AMD,
            INTEL,
            CpuOnly,
        }

        public enum SupportEnumType
        {
            NotSupport = 0,

            FullSupport,
            PartSupportA,
            PartSupportB,
        }

        /// <summary>
        /// One support row: the platform gets SupportType when the processor point reaches
        /// nCpuPoint and the card point reaches nDisplayCardPoint.
        /// </summary>
        public struct SupportInfo
        {
            public double nCpuPoint;
            public double nDisplayCardPoint;
            public string strMemoryCopySize;
            public SupportEnumType SupportType;
        }

        public struct DisplayCard
        {
            public DisplayCardType type;
            public List<SupportInfo> oSupportInfo;
        }

        /// <summary>
        /// One memory copy test: a buffer of lResolutionAndColorSize bytes copied lFpsAndTimes
        /// times, each the product of the numbers in its "AxBxC" text.
        /// </summary>
        public struct SpeedTestInfo
        {
            public string ResolutionAndColorSize;
            public string FpsAndTimes;
            public long lResolutionAndColorSize;
            public long lFpsAndTimes;
        }

        public struct MotherBoardInfo
        {
            public string Name;
        }

        public struct UsbInfo
        {
            public string strUsbId;
            public List<string> driverList;
        }

        public class PlatformLimit
        {
            /// <summary>
            /// Null when the list could not be read.
            /// </summary>
            public List<DisplayCard> oPlatformLimitationInfo;
        }

        public class MotherBoardLimit
        {
            public List<MotherBoardInfo> BlackList = new List<MotherBoardInfo>();
            public List<MotherBoardInfo> WhiteList = new List<MotherBoardInfo>();
        }

        public class UsbLimit
        {
            public List<UsbInfo> BlackList = new List<UsbInfo>();
            public List<UsbInfo> WhiteList = new List<UsbInfo>();
            public bool bIsNeedU3;
        }

        public class UrlInfo
        {
            public string strUrlEnUS;
            public string strUrlJaJP;
            public string strUrlCnCN;
        }

        /// <summary>
        /// The lists of one device. A device missing from the file gets empty lists and no
        /// platform limits.
        /// </summary>
        public class DeviceList
        {
            public string strDeviceName;
            public PlatformLimit devicePlatformLimit = new PlatformLimit();
            public List<SpeedTestInfo> speedTestInfo = new List<SpeedTestInfo>();
            public MotherBoardLimit motherBoardLimit = new MotherBoardLimit();
            public UsbLimit usbLimit = new UsbLimit();
            public UrlInfo urlInfo = new UrlInfo();
        }
        #endregion === Types ===

        public string ListVersion = "";
        public List<DeviceList> Devices = new List<DeviceList>();

        #region === Public Function ===
        /// <summary>
        /// A file that cannot be read gives an empty list.
        /// </summary>
        public static UsbCompatiblity Load(string strFilePath)
        {
            UsbCompatiblity oList = new UsbCompatiblity();
            try
            {
                XElement xRoot = XDocument.Load(strFilePath).Root;
                oList.ListVersion = (string)xRoot.Attribute("Version");
                foreach (XElement xDevice in xRoot.Elements("Device"))
                {
                    oList.Devices.Add(ReadDevice(xDevice));
                }
            }
            catch (Exception e)
            {
                HCDebug.LogToFileWithTime("Load compatibility list fail => " + e.Message);
            }
            return oList;
        }

        public DeviceList GetDeviceList(string strDeviceName)
        {
            return Devices.FirstOrDefault(x => x.strDeviceName == strDeviceName) ?? new DeviceList();
        }

        /// <summary>
        /// A driver version is in the list when it equals one of its entries, ignoring case and
        /// surrounding blanks; an unknown (blank) version counts as listed on a deny list and as
        /// not listed on an allow list.
        /// </summary>
        public static bool IsInList(List<string> driverList, string strDriverVersion, bool bIsBlackList)
        {
            if (string.IsNullOrWhiteSpace(strDriverVersion))
            {
                return bIsBlackList;
            }
            return driverList.Any(x => strDriverVersion.Trim().Equals((x ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
        }
        #endregion === Public Function ===

        #region === Private Function ===
        private static DeviceList ReadDevice(XElement xDevice)
        {
            DeviceList oDevice = new DeviceList();
            oDevice.strDeviceName = (string)xDevice.Attribute("Name");

            oDevice.devicePlatformLimit.oPlatformLimitationInfo = xDevice.Elements("PlatformLimit").Elements("DisplayCard").Select(x => new DisplayCard
            {
                type = (DisplayCardType)Enum.Parse(typeof(DisplayCardType), (string)x.Attribute("Type")),
                oSupportInfo = x.Elements("Support").Select(y => new SupportInfo
                {
                    nCpuPoint = (double?)y.Attribute("CpuPoint") ?? 0,
                    nDisplayCardPoint = (double?)y.Attribute("DisplayCardPoint") ?? 0,
                    strMemoryCopySize = (string)y.Attribute("MemoryCopySize"),
                    SupportType = (SupportEnumType)Enum.Parse(typeof(SupportEnumType), (string)y.Attribute("Type")),
                }).ToList(),
            }).ToList();

            oDevice.speedTestInfo = xDevice.Elements("SpeedTest").Select(x => new SpeedTestInfo
            {
                ResolutionAndColorSize = (string)x.Attribute("ResolutionAndColorSize"),
                FpsAndTimes = (string)x.Attribute("FpsAndTimes"),
                lResolutionAndColorSize = Product((string)x.Attribute("ResolutionAndColorSize")),
                lFpsAndTimes = Product((string)x.Attribute("FpsAndTimes")),
            }).ToList();

            oDevice.motherBoardLimit.BlackList = xDevice.Elements("MotherBoard").Elements("BlackList").Elements("Board").Select(x => new MotherBoardInfo { Name = (string)x.Attribute("Name") }).ToList();
            oDevice.motherBoardLimit.WhiteList = xDevice.Elements("MotherBoard").Elements("WhiteList").Elements("Board").Select(x => new MotherBoardInfo { Name = (string)x.Attribute("Name") }).ToList();

            XElement xUsb = xDevice.Element("Usb");
            if (xUsb != null)
            {
                oDevice.usbLimit.bIsNeedU3 = (bool?)xUsb.Attribute("NeedU3") ?? false;
                oDevice.usbLimit.BlackList = ReadUsbList(xUsb.Element("BlackList"));
                oDevice.usbLimit.WhiteList = ReadUsbList(xUsb.Element("WhiteList"));
            }

            XElement xUrl = xDevice.Element("Url");
            if (xUrl != null)
            {
                oDevice.urlInfo.strUrlEnUS = (string)xUrl.Attribute("EnUS");
                oDevice.urlInfo.strUrlJaJP = (string)xUrl.Attribute("JaJP");
                oDevice.urlInfo.strUrlCnCN = (string)xUrl.Attribute("CnCN");
            }
            return oDevice;
        }

        private static List<UsbInfo> ReadUsbList(XElement xList)
        {
            if (xList == null)
            {
                return new List<UsbInfo>();
            }
            return xList.Elements("Controller").Select(x => new UsbInfo
            {
                strUsbId = (string)x.Attribute("Id"),
                driverList = x.Elements("Driver").Select(y => y.Value).ToList(),
            }).ToList();
        }

        /// <summary>
        /// "3840x2160x3" gives 24883200.
        /// </summary>
        private static long Product(string strNumbers)
        {
            return strNumbers.Split('x').Aggregate(1L, (lProduct, strNumber) => lProduct * long.Parse(strNumber));
        }
        #endregion === Private Function ===
    }
}
