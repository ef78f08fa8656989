// Stands in for the NativeUsbLib library (outside code that no package registry serves),
// written from its callers. Only what they use is here.
namespace NativeUsbLib
{
    /// <summary>
    /// Base of a device on the USB tree; UsbDevice derives from it. No caller reads what it is
    /// built with, so nothing is kept.
    /// </summary>
    public class Device
    {
        #region Constructor

        public Device(Device parent, UsbApi.USB_DEVICE_DESCRIPTOR deviceDescriptor, int adapterNumber, string devicePath)
        {
        }

        #endregion Constructor
    }
}
