using System.Collections.Generic;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// Save PC and USB information
    /// </summary>
    public class PlatformInfo
    {
        /// <summary>
        /// Stores the necessary information of the PC
        /// </summary>
        public PC_INFO PCInfo;

        /// <summary>
        /// Stores the necessary information of the USB controller in the PC
        /// </summary>
        public List<USB_INFO> USBInfo;

        /// <summary>
        /// Constructor PlatformInfo
        /// </summary>
        public PlatformInfo()
        {
            // The default constructor gives non-null members, so Clear can run on this instance.
            PCInfo = new PC_INFO();
            USBInfo = new List<USB_INFO>();
        }

        /// <summary>
        /// Constructor PlatformInfo
        /// </summary>
        /// <param name="_pcInfo">the necessary information of the PC</param>
        /// <param name="_usbInfo">the necessary information of the USB controller</param>
        public PlatformInfo(PC_INFO _pcInfo, List<USB_INFO> _usbInfo)
        {
            // The list is copied, so Clear and the destructor never empty the caller's own list. A
            // null list throws an ArgumentNullException here.
            PCInfo = _pcInfo;
            USBInfo = new List<USB_INFO>(_usbInfo);
        }

        /// <summary>
        /// Clear PCInfo and USBInfo
        /// </summary>
        public void Clear()
        {
            // Only the four strings are reset. Other PC_INFO members, such as dProcessorPoint,
            // keep their values.
            PCInfo.strPlatform = null;
            PCInfo.strProcessor = null;
            PCInfo.strGraphicsCard = null;
            PCInfo.strMemory = null;
            USBInfo.Clear();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~PlatformInfo()
        {
            // Only this instance's own list is emptied.
            Clear();
            USBInfo = null;
        }
    }
}
