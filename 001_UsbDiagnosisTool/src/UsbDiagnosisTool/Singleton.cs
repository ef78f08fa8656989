namespace UsbDiagnosisTool
{
    /// <summary>
    /// Process-wide objects. App fills them at start-up.
    /// </summary>
    public static class Singleton
    {
        public static CommandMethod.cCommandController oCommandController { get; set; }

        /// <summary>
        /// Created on the first host-controller check and refreshed on later ones.
        /// </summary>
        public static UsbInfoDll.UsbInfoLibrary oUsbLibrary { get; set; }

        public static Util.UsbCompatiblity CompatiblityList { get; set; }

        /// <summary>
        /// The entry of CompatiblityList for the device under diagnosis.
        /// </summary>
        public static Util.UsbCompatiblity.DeviceList CurrentDeviceList { get; set; }
    }
}
