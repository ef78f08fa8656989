using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// Warning.xaml 的互動邏輯
    /// </summary>
    public partial class Warning : Window
    {
        public Warning()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 關閉視窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickCloseWindow(object sender, RoutedEventArgs e)
        {
            // Both buttons share this handler and no DialogResult is set.
            Close();
        }

        /// <summary>
        /// 拖曳視窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseLBDown(object sender, MouseButtonEventArgs e)
        {
            // Only wired to MouseLeftButtonDown, so the left button is held, which DragMove
            // requires.
            DragMove();
        }
    }
}
