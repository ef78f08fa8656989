/*
 * Page where the user picks standard or safe diagnosis mode. It writes the choice straight into
 * the parent window's eDiagnosisMode, the only state it shares. On load, it shows the mode already
 * set; if none has been picked, it asks the device through GetCommand whether safe mode is enabled
 * and uses that answer as the default.
 */
using System;

using System.Windows;
using System.Windows.Controls;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// ModeSelectionPage.xaml 的互動邏輯
    /// </summary>
    public partial class ModeSelectionPage : UserControl
    {
        /// <summary>
        /// Parent window that holds the shared mode and answers GetCommand queries.
        /// </summary>
        private MainWindow              m_wndParent;
        
        public ModeSelectionPage(MainWindow wndParent)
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
            //Update Info
            if (this.m_wndParent.eDiagnosisMode == MainWindow.DIAGNOSIS_MODE.OTHER || this.m_wndParent.eDiagnosisMode == MainWindow.DIAGNOSIS_MODE.NONE)
            {
                // OTHER or NONE means no mode was picked yet, so the default follows the device's
                // safe-mode setting. A mode already set, e.g. when returning to this page, is kept
                // and only shown.
                Object obj      = null;
                bool   ret      = false;

                //Try Get Latest Setting From HostDevice
                ret = this.m_wndParent.GetCommand(MainWindow.UI_COMMAND.CTRL_ENABLE_SAFE_MODE, ref obj);
                // obj is cast only after GetCommand reports success, so any failure falls back to
                // standard mode.
                if (ret && (bool)obj)
                {
                    this.RadioBtnSafeMode.IsChecked = true;
                    this.m_wndParent.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.SAFE;
                }
                else
                {
                    this.RadioBtnStandardMode.IsChecked = true;
                    this.m_wndParent.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.STANDARD;
                }
            }
            else if (MainWindow.DIAGNOSIS_MODE.STANDARD == this.m_wndParent.eDiagnosisMode)
            {
                this.RadioBtnStandardMode.IsChecked = true;
            }
            else
            {
                this.RadioBtnSafeMode.IsChecked = true;
            }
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
                // One handler serves both radio buttons; the sender tells them apart, and the mode
                // changes only when the clicked button ends up checked.
                if (this.RadioBtnStandardMode == radioSender)
                {
                    if (radioSender.IsChecked.Value)
                    {
                        this.m_wndParent.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.STANDARD;
                    }
                }
                else if (this.RadioBtnSafeMode == radioSender)
                {
                    if (radioSender.IsChecked.Value)
                    {
                        this.m_wndParent.eDiagnosisMode = MainWindow.DIAGNOSIS_MODE.SAFE;
                    }
                }

            }
        }
    }
}
