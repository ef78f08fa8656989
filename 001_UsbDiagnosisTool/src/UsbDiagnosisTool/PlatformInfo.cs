namespace UsbDiagnosisTool
{
    using System.Collections.Generic;

    /// <summary>
    /// Platform Information
    /// </summary>
    public class PlatformInfo
    {
        /// <summary>
        /// PC Info
        /// </summary>
        public PC_INFO PCInfo;

        /// <summary>
        /// USB Info
        /// </summary>
        public List<USB_INFO> USBInfo;

        /// <summary>
        /// Mother board information
        /// </summary>
        public MOTHERBOARD_INFO MotherBoardInfo;

        /// <summary>
        /// Instantiates a new instance of the <see cref="PlatformInfo"/> class.
        /// </summary>
        public PlatformInfo()
        {
            // Starts with an empty, non-null controller list so that Clear and callers can
            // enumerate it.
            this.PCInfo = default(PC_INFO);
            this.USBInfo = new List<USB_INFO>();
            this.MotherBoardInfo = default(MOTHERBOARD_INFO);
        }

        /// <summary>
        /// Instantiates a new instance of the <see cref="PlatformInfo"/> class.
        /// </summary>
        /// <param name="_pcInfo">Pc 資訊</param>
        /// <param name="_usbInfo">USB 資訊</param>
        public PlatformInfo(PC_INFO _pcInfo, List<USB_INFO> _usbInfo)
        {
            this.PCInfo = _pcInfo;
            // Keeps a copy of the caller's list, so Clear and the finalizer never empty the
            // caller's own list.
            this.USBInfo = new List<USB_INFO>(_usbInfo);
            this.MotherBoardInfo = default(MOTHERBOARD_INFO);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Resets only these four PCInfo fields. The display-card list, processor point and
            // speed-test time keep their values.
            this.PCInfo.strPlatform = null;
            this.PCInfo.strProcessor = null;
            this.PCInfo.strGraphicsCard = null;
            this.PCInfo.dMemory = 0;
            this.MotherBoardInfo = default(MOTHERBOARD_INFO);
            this.USBInfo.Clear();
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="PlatformInfo"/> class.
        /// </summary>
        ~PlatformInfo()
        {
            // Runs on the finalizer thread when the object is collected.
            this.Clear();
            this.USBInfo = null;
        }
    }
}
