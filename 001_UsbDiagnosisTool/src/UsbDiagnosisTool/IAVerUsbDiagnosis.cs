/*
 * Declares a dual COM interface for USB diagnosis that covers speed tests, rate and port queries,
 * listing device PnP IDs, and scaler and safe-mode settings.
 */
using System;
using System.Runtime.InteropServices;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// COM clients bind to this GUID, so changing it breaks existing callers.
    /// </summary>
    [
    Guid("8F9F35BA-D401-4DAF-B1C1-17DD40BA10C8"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)
    ]

    public interface IAVerUsbDiagnosis
    {
        void RunUsbSpeedTest([In] int nEnable, [In] int nTimeOut);
        void GetDiagnosisRate(out long refllRate);
        void GetDeviceUsbPort([In] string bstrPnpID, out uint refulPort);
        void GetDeviceNumber(out ushort usNum);
        /// <summary>
        /// Interop marshals this Array as a SAFEARRAY by default, and because it is passed by ref
        /// the callee may replace it.
        /// </summary>
        void GetDevicesPnpID(ref Array refDevices);
        void InitializeDevice();
        void UninitializeDevice();
        void GetDevicePnpID(out string refstrPnpID);
        void SaveDiagnosisResult([In] string bstrPnpID, [In] uint ulPort, [In] uint ulRate);
        void SetEnableScaler([In] int bEnable);
        void GetEnableScaler(out int refbEnable);
        void SetSafeMode([In] int bEnable);
        void GetSafeMode(out int refbEnable);
        void GetIsConnectOnUsb3(out int refbIsUsb3);
        void EnumUsb3HostCtrl(out ushort usNum);
        void GetDeviceUsbPosition([In] string bstrPnpID, out string refstrPosition);
    }
}
