using System;
using System.IO;
using System.Windows;
using UsbDiagnosisTool.CommandMethod;
using UsbDiagnosisTool.Util;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// With command-line actions the command controller drives the main window; otherwise the
        /// main window opens on the tool selection page.
        /// </summary>
        private void OnStartup(object sender, StartupEventArgs e)
        {
            HCDebug.strDebugLogFilePath = Path.Combine(Path.GetTempPath(), "DorteRo USB3.0 Diagnosis Tool.log");

            Singleton.CompatiblityList = UsbCompatiblity.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platformlimitation.xml"));
            Singleton.CurrentDeviceList = Singleton.CompatiblityList.GetDeviceList("GC553");

            Singleton.oCommandController = new cCommandController();
            if (Singleton.oCommandController.IsCommandAnalyticSuccess())
            {
                Singleton.oCommandController.ExecuteCommandAction();
            }
            else
            {
                new MainWindow().Show();
            }
        }
    }
}
