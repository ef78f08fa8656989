using System.Collections.Generic;
using System.Linq;
using NativeUsbLib;

namespace UsbInfoDll
{
    /// <summary>
    /// The USB host controllers of this PC, read through NativeUsbLib's bus when built and on
    /// each Refresh.
    /// </summary>
    public class UsbInfoLibrary
    {
        private List<NativeUsbLib.UsbController> m_listController = new List<NativeUsbLib.UsbController>();

        public UsbInfoLibrary()
        {
            Refresh();
        }

        #region === Public Function ===

        /// <summary>
        /// Reads the host controllers again; the list of the last read is replaced.
        /// </summary>
        public void Refresh()
        {
            m_listController = new UsbBus().Controllers;
        }

        public List<NativeUsbLib.UsbController> GetCurrentUsbController()
        {
            return m_listController;
        }

        /// <summary>
        /// The PCI class code in the compatible ids tells the host interface: 0C0330 is xHCI
        /// (USB 3.x) and 0C0340 a USB4 host, while 0C0300/10/20 are UHCI/OHCI/EHCI. An xHCI
        /// controller that ACPI enumerates has the compatible id PNP0D10 instead.
        /// </summary>
        public bool IsControllerSupportUsb30Upper(NativeUsbLib.UsbController controller)
        {
            return controller.CompatibleIds.Any(x => x.ToUpper().Contains("CC_0C0330")
                || x.ToUpper().Contains("CC_0C0340")
                || x.ToUpper().Contains("PNP0D10"));
        }

        /// <summary>
        /// The PnP id is the device instance id, e.g.
        /// PCI\VEN_8086&amp;DEV_A12F&amp;SUBSYS_86941043&amp;REV_31\3&amp;11583659&amp;0&amp;A0, so it holds VEN_xxxx and DEV_xxxx.
        /// </summary>
        public string GetID(NativeUsbLib.UsbController controller)
        {
            return controller.InstanceId;
        }

        #endregion === Public Function ===
    }
}
