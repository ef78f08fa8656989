using System.Runtime.InteropServices;

namespace UsbDiagnosisGraphLib
{
    /// <summary>
    /// The diagnosis engine's COM class (a COM server installed with the engine, not part of this
    /// repository). Its default interface is UsbDiagnosisTool.IAVerUsbDiagnosis.
    /// </summary>
    [
    ComImport,
    Guid("8F9F35BA-D401-4DAF-B1C1-17DD40BA10C8"),
    CoClass(typeof(AVerUsbDiagnosisClass))
    ]
    public interface AVerUsbDiagnosis : UsbDiagnosisTool.IAVerUsbDiagnosis
    {
    }

    [
    ComImport,
    Guid("5FC839A7-0421-4C14-A68F-ED75C5610207"),
    ClassInterface(ClassInterfaceType.None)
    ]
    public class AVerUsbDiagnosisClass
    {
    }
}
