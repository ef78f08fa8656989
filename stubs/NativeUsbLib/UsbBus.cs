// Stands in for the NativeUsbLib library (outside code that no package registry serves),
// written from its callers. Only what they use is here.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace NativeUsbLib
{
    /// <summary>
    /// The USB bus: reads, when built, every present device with the USB host controller
    /// interface. Build a new one to read them again.
    /// </summary>
    public class UsbBus
    {
        // Parent of the driver keys (SPDRP_DRIVER values such as {36fc9e60-...}\0003).
        private const string strDriverClassKey = @"SYSTEM\CurrentControlSet\Control\Class\";

        #region Constructor

        public UsbBus()
        {
            Controllers = new List<UsbController>();
            ReadControllers();
        }

        #endregion Constructor

        #region Properties

        public List<UsbController> Controllers { get; private set; }

        #endregion Properties

        #region Private functions

        private void ReadControllers()
        {
            Guid guidHostController = UsbApi.GUID_DEVINTERFACE_USB_HOST_CONTROLLER;
            IntPtr hDevInfo = UsbApi.SetupDiGetClassDevs(ref guidHostController, IntPtr.Zero, IntPtr.Zero,
                UsbApi.DIGCF_PRESENT | UsbApi.DIGCF_DEVICEINTERFACE);
            if (hDevInfo == UsbApi.INVALID_HANDLE_VALUE)
            {
                return;
            }

            try
            {
                UsbApi.SP_DEVINFO_DATA DeviceInfoData = new UsbApi.SP_DEVINFO_DATA();
                DeviceInfoData.cbSize = Marshal.SizeOf(DeviceInfoData);

                // The set holds the devices that expose the interface; the loop ends at the first
                // index past the last one.
                for (int i = 0; UsbApi.SetupDiEnumDeviceInfo(hDevInfo, i, ref DeviceInfoData); i++)
                {
                    string strDriverKey = GetText(hDevInfo, ref DeviceInfoData, UsbApi.SPDRP_DRIVER);

                    Controllers.Add(new UsbController(
                        GetInstanceId(hDevInfo, ref DeviceInfoData),
                        GetText(hDevInfo, ref DeviceInfoData, UsbApi.SPDRP_FRIENDLYNAME),
                        GetText(hDevInfo, ref DeviceInfoData, UsbApi.SPDRP_DEVICEDESC),
                        GetStrings(hDevInfo, ref DeviceInfoData, UsbApi.SPDRP_COMPATIBLEIDS),
                        GetDriverValue(strDriverKey, "DriverVersion"),
                        GetDriverValue(strDriverKey, "DriverDate")));
                }
            }
            finally
            {
                UsbApi.SetupDiDestroyDeviceInfoList(hDevInfo);
            }
        }

        /// <summary>
        /// Asks the size first, then reads with a buffer of that size. "" when it fails.
        /// </summary>
        private static string GetInstanceId(IntPtr hDevInfo, ref UsbApi.SP_DEVINFO_DATA DeviceInfoData)
        {
            int nRequiredSize = 0;
            UsbApi.SetupDiGetDeviceInstanceId(hDevInfo, ref DeviceInfoData, null, 0, out nRequiredSize);
            if (nRequiredSize <= 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(nRequiredSize);
            if (UsbApi.SetupDiGetDeviceInstanceId(hDevInfo, ref DeviceInfoData, sb, nRequiredSize, out nRequiredSize))
            {
                return sb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// The strings of a device registry property: one for REG_SZ, each of a REG_MULTI_SZ.
        /// Empty when the device has no such property.
        /// </summary>
        private static string[] GetStrings(IntPtr hDevInfo, ref UsbApi.SP_DEVINFO_DATA DeviceInfoData, int nProperty)
        {
            int nRegDataType = 0;
            int nRequiredSize = 0;
            UsbApi.SetupDiGetDeviceRegistryProperty(hDevInfo, ref DeviceInfoData, nProperty, out nRegDataType, null, 0, out nRequiredSize);
            if (nRequiredSize <= 0)
            {
                return new string[0];
            }

            byte[] buffer = new byte[nRequiredSize];
            if (!UsbApi.SetupDiGetDeviceRegistryProperty(hDevInfo, ref DeviceInfoData, nProperty, out nRegDataType, buffer, buffer.Length, out nRequiredSize))
            {
                return new string[0];
            }
            return Encoding.Unicode.GetString(buffer, 0, Math.Min(nRequiredSize, buffer.Length)).Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string GetText(IntPtr hDevInfo, ref UsbApi.SP_DEVINFO_DATA DeviceInfoData, int nProperty)
        {
            string[] strings = GetStrings(hDevInfo, ref DeviceInfoData, nProperty);
            return strings.Length > 0 ? strings[0] : string.Empty;
        }

        /// <summary>
        /// A text value under HKLM\SYSTEM\CurrentControlSet\Control\Class\(driver key). "" when the
        /// key or the value is missing.
        /// </summary>
        private static string GetDriverValue(string strDriverKey, string strValueName)
        {
            if (string.IsNullOrEmpty(strDriverKey))
            {
                return string.Empty;
            }

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(strDriverClassKey + strDriverKey, false))
            {
                if (key == null)
                {
                    return string.Empty;
                }
                object value = key.GetValue(strValueName);
                return value == null ? string.Empty : value.ToString();
            }
        }

        #endregion Private functions
    }
}
