// Stands in for the NativeUsbLib library (outside code that no package registry serves),
// written from its callers. Only what they use is here.
namespace NativeUsbLib
{
    /// <summary>
    /// One USB host controller as UsbBus read it from SetupAPI and the registry. Text that
    /// could not be read is "", never null.
    /// </summary>
    public class UsbController
    {
        #region Constructor

        internal UsbController(string instanceId, string name, string deviceDescription, string[] compatibleIds, string driverVersion, string driverDate)
        {
            InstanceId = instanceId;
            Name = name;
            DeviceDescription = deviceDescription;
            CompatibleIds = compatibleIds;
            DriverVersion = driverVersion;
            DriverDate = driverDate;
        }

        #endregion Constructor

        #region Properties

        // Device instance id, e.g. PCI\VEN_8086&DEV_A12F&SUBSYS_86941043&REV_31\3&11583659&0&A0
        public string InstanceId { get; private set; }

        // SPDRP_FRIENDLYNAME; most host controllers have none.
        public string Name { get; private set; }

        // SPDRP_DEVICEDESC
        public string DeviceDescription { get; private set; }

        // SPDRP_COMPATIBLEIDS; for a PCI device they carry its class code, e.g. PCI\CC_0C0330.
        public string[] CompatibleIds { get; private set; }

        // DriverVersion of the driver key, e.g. 10.0.19041.1
        public string DriverVersion { get; private set; }

        // DriverDate of the driver key, month-day-year, e.g. 6-21-2006
        public string DriverDate { get; private set; }

        #endregion Properties
    }
}
