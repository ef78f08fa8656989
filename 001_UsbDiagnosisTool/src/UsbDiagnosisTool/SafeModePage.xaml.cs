/*
 * Page that shows the device's safe-mode setting as an Enable/Disable radio pair, and lets the
 * parent read the user's choice back through GetSafeModeSetting, which is true only when Enable is
 * checked.
 */
using System;

using System.Windows;
using System.Windows.Controls;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// SafeModePage.xaml 的互動邏輯
    /// </summary>
    public partial class SafeModePage : UserControl
    {
        private MainWindow              m_wndParent;
        
        public SafeModePage(MainWindow wndParent)
        {
            InitializeComponent();

            this.m_wndParent = wndParent;
        }

        private void 
        OnPageLoaded(object sender, RoutedEventArgs e)
        {
            Object obj = null;

            this.m_wndParent.GetCommand(MainWindow.UI_COMMAND.CTRL_ENABLE_SAFE_MODE, ref obj);
            // GetCommand's return value is not read here; a null obj shows Disable.
            if (obj != null && (bool)obj)
            {
                this.RadioBtnEnable.IsChecked = true;
            }
            else
            {
                this.RadioBtnDisable.IsChecked = true;
            }
        }

        private void 
        OnPageUnloaded(object sender, RoutedEventArgs e)
        { }

        public bool 
        GetSafeModeSetting()
        {
            return this.RadioBtnEnable.IsChecked.Value;
        }
    }
}
