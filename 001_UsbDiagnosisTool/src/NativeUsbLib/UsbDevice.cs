/*
 * Extends Device with enabling and disabling a USB device through the Windows SetupAPI. Enable and
 * Disable pass a vendor and product id to SetDevice, which builds a device information set, walks
 * it by index and matches each device's registry property string against the ids. On the first
 * match it hands that index and the set handle to StateChange, which fetches the device again by
 * index and asks the class installer for a property change to the requested state. The set is
 * destroyed after the loop whether or not a match was found.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using NativeUsbLib;

namespace NativeUsbLib
{
    public class UsbDevice : NativeUsbLib.Device
    {
        // Device control flags
        enum DeviceControlFlags
        {
            Enable,
            Disable
        }

        #region Constructor/Destructor

        /// <summary>
        /// The base receives null as the device path.
        /// </summary>
        public UsbDevice(NativeUsbLib.Device parent, UsbApi.USB_DEVICE_DESCRIPTOR deviceDescriptor, int adapterNumber)
            : base(parent, deviceDescriptor, adapterNumber, null)
        {
        }

        public UsbDevice(NativeUsbLib.Device parent, UsbApi.USB_DEVICE_DESCRIPTOR deviceDescriptor, int adapterNumber, string devicePath)
            : base(parent, deviceDescriptor, adapterNumber, devicePath)
        {
        }

        ~UsbDevice()
        {
        }

        #endregion Constructor/Destructor

        #region Function members
        /// <summary>
        /// Returns true only when a matching device was found and every SetupAPI step in
        /// StateChange succeeded.
        /// </summary>
        public bool Disable(UInt16 vendorid, UInt16 productid)
        {
            return SetDevice(DeviceControlFlags.Disable, vendorid, productid);
        }

        public bool Enable(UInt16 vendorid, UInt16 productid)
        {
            return SetDevice(DeviceControlFlags.Enable, vendorid, productid);
        }
        /// <summary>
        /// Acts on the first device whose registry property string contains "USB\Vid_" and the
        /// vendor id, then "&amp;Pid_" and the product id, each in four lowercase hex digits. For
        /// example, vendorid 2651 and productid 1 are searched for as "USB\Vid_0a5b&amp;Pid_0001".
        /// Contains is case-sensitive, so every part must match in that case. Returns whether that
        /// device changed state; false when none matches.
        /// </summary>
        private bool SetDevice(DeviceControlFlags deviceControlFlag, UInt16 vendorid, UInt16 productid)
        {
            // An empty class GUID is passed by reference to SetupDiGetClassDevs; the flag value 14
            // decides which devices the set holds.
            Guid ClassGuid = Guid.Empty;

            UsbApi.SP_DEVINFO_DATA1 DeviceInfoData = new UsbApi.SP_DEVINFO_DATA1();
            // cbSize must be set before the first enumeration call because SetupAPI checks it;
            // here it is a fixed value rather than measured with Marshal.SizeOf as in StateChange.
            DeviceInfoData.cbSize = 28;
            DeviceInfoData.DevInst = 0;
            DeviceInfoData.ClassGuid = System.Guid.Empty;
            DeviceInfoData.Reserved = 0;
            UInt32 i = 0;
            StringBuilder sg = new StringBuilder("");
            // The 2048 capacity matches the buffer size passed to SetupDiGetDeviceRegistryProperty
            // below, so the property string fits in sg.
            sg.Capacity = 2048;

            IntPtr h = UsbApi.SetupDiGetClassDevs(ref ClassGuid, 0, 0, 14);
            bool bResult = false;


            // Enumeration ends when SetupDiEnumDeviceInfo returns false for the first index past
            // the last device; i is the index StateChange later uses to find the same device.
            for (; UsbApi.SetupDiEnumDeviceInfo(h, i, DeviceInfoData); i++)
            {
                // Devices whose property read fails are skipped, not treated as errors.
                if (UsbApi.SetupDiGetDeviceRegistryProperty(h, DeviceInfoData, 1, 0, sg, 2048, IntPtr.Zero))
                {
                    if (sg.ToString().Contains("USB\\Vid_" + vendorid.ToString("x4") + "&Pid_" + productid.ToString("x4")))
                    {
                        if (deviceControlFlag == DeviceControlFlags.Disable)
                        {
                            // Disable requests state 2 and Enable state 1; bResult takes
                            // StateChange's result.
                            bResult = StateChange(2, (int)i, h);
                        }
                        else
                        {
                            bResult = StateChange(1, (int)i, h);
                        }

                        // The loop stops at the first match, so at most one device changes state
                        // per call.
                        break;
                    }
                }
            }

            // The handle is released only after StateChange has used it, so it must stay open
            // through the loop.
            UsbApi.SetupDiDestroyDeviceInfoList(h);
            return bResult;
        }

        /// <summary>
        /// Calls SetupDiGetDeviceInstanceId twice: the first call with an empty buffer only reports
        /// RequiredSize, the second reads into a buffer of that size. Returns an empty string when
        /// the second call fails.
        /// </summary>
        private string GetDeviceInstanceId(IntPtr DeviceInfoSet, UsbApi.SP_DEVINFO_DATA DeviceInfoData)
        {
            StringBuilder sb = new StringBuilder(0);
            Int32 RequiredSize = 0;
            Int32 BufferSize = 0;
            bool retVal = UsbApi.SetupDiGetDeviceInstanceId(DeviceInfoSet, ref DeviceInfoData,
                sb, BufferSize, out RequiredSize);
            sb = new StringBuilder(RequiredSize);
            BufferSize = RequiredSize;
            retVal = UsbApi.SetupDiGetDeviceInstanceId(DeviceInfoSet, ref DeviceInfoData,
                    sb, BufferSize, out RequiredSize);
            if (retVal)
            {
                return sb.ToString();
            }
            return string.Empty;
        }


        /// <summary>
        /// Re-enumerates the device at SelectedItem into an SP_DEVINFO_DATA, the struct the
        /// class-install calls take by reference, stores DIF_PROPERTYCHANGE parameters with global
        /// scope and the new state, then runs the class installer. Returns false at the first
        /// SetupAPI call that fails.
        /// </summary>
        private bool StateChange(int NewState, int SelectedItem, IntPtr hDevInfo)
        {
            UsbApi.SP_PROPCHANGE_PARAMS pcp = new UsbApi.SP_PROPCHANGE_PARAMS();
            pcp.Init();

            UsbApi.SP_DEVINFO_DATA DeviceInfoData = new UsbApi.SP_DEVINFO_DATA();

            // Both cbSize fields must hold their struct sizes before the calls; the header size
            // differs from the full SP_PROPCHANGE_PARAMS size passed to
            // SetupDiSetClassInstallParams.
            pcp.ClassInstallHeader.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(pcp.ClassInstallHeader);
            DeviceInfoData.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(DeviceInfoData);

            if (!UsbApi.SetupDiEnumDeviceInfo(hDevInfo, SelectedItem, ref DeviceInfoData))
            {
                return false;
            }

            pcp.ClassInstallHeader.InstallFunction = UsbApi.DIF_PROPERTYCHANGE;
            pcp.Scope = UsbApi.DICS_FLAG_GLOBAL;
            pcp.StateChange = NewState;

            if (!UsbApi.SetupDiSetClassInstallParams(hDevInfo, ref DeviceInfoData,
                    ref pcp.ClassInstallHeader, System.Runtime.InteropServices.Marshal.SizeOf(pcp)))
            {
                return false;
            }
            if (!UsbApi.SetupDiCallClassInstaller(UsbApi.DIF_PROPERTYCHANGE, hDevInfo, ref DeviceInfoData))
            {
                return false;
            }
            return true;
        }

        #endregion Function members
    }
}
