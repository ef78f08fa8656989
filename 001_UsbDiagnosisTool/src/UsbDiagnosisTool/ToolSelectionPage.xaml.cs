/*
 * Page whose radio buttons set the parent window's eDiagnosisMode to OTHER or NONE, the two values
 * that ModeSelectionPage treats as "no mode picked" and replaces with the device's default.
 */
using System.Windows;
using System.Windows.Controls;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// ToolSelectionPage.xaml 的互動邏輯
    /// </summary>
    public partial class ToolSelectionPage : UserControl
    {
        private MainWindow              m_wndParent;

        public ToolSelectionPage(MainWindow wndParent)
        {
            InitializeComponent();

            this.m_wndParent = wndParent;
        }

        //*************************************************************
        //*************************************************************
        //                          Event Handler
        //*************************************************************
        //*************************************************************

        private void
        OnPageLoaded(object sender, RoutedEventArgs e)
        {
            // Every load resets the mode to OTHER, so a mode chosen earlier is dropped, and
            // ModeSelectionPage later falls back to the device's safe-mode setting.
            m_wndParent.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.OTHER;
        }

        private void
        OnPageUnLoaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void
        OnClickModeSelection(object sender, RoutedEventArgs e)
        {
            RadioButton radioSender = (System.Windows.Controls.RadioButton)sender;
            if (radioSender != null)
            {
                // RadioBtnHostCtrl sets OTHER and RadioBtnSpeed sets NONE; only a button that ends
                // up checked changes the mode.
                if (this.RadioBtnHostCtrl == radioSender)
                {
                    if (radioSender.IsChecked.Value)
                    {
                        this.m_wndParent.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.OTHER;
                    }
                }
                else if (this.RadioBtnSpeed == radioSender)
                {
                    if (radioSender.IsChecked.Value)
                    {
                        this.m_wndParent.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.NONE;
                    }
                }

            }
        }
    }
}
