// Stands in for the NativeUsbLib library (outside code that no package registry serves),
// written from its callers. Only what they use is here.
namespace NativeUsbLib
{
    /// <summary>
    /// Base of a device on the USB tree. It keeps what it was built with; UsbDevice derives from it.
    /// </summary>
    public class Device
    {
        #region Constructor

        public Device(Device parent, UsbApi.USB_DEVICE_DESCRIPTOR deviceDescriptor, int adapterNumber, string devicePath)
        {
            Parent = parent;
            DeviceDescriptor = deviceDescriptor;
            AdapterNumber = adapterNumber;
            DevicePath = devicePath;
        }

        #endregion Constructor

        #region Properties

        public Device Parent { get; private set; }

        public UsbApi.USB_DEVICE_DESCRIPTOR DeviceDescriptor { get; private set; }

        public int AdapterNumber { get; private set; }

        // May be null: UsbDevice's short constructor passes none.
        public string DevicePath { get; private set; }

        #endregion Properties
    }
}
