/*
 * Barcode entry window. OK closes the window and then passes the trimmed text to
 * manualBarcodeComplete subscribers, while Escape closes it without raising the event.
 */
using System.Windows;
using System.Windows.Input;

namespace AutoWeighingSystem
{
    /// <summary>
    /// 手动输入条码（F8）：回车或确定后把条码交给订阅者并关闭，Esc 取消
    /// </summary>
    public partial class ManualBarcode : Window
    {
        public delegate void ManualBarcodeComplete(string barcode);
        /// <summary>条码输入完成</summary>
        public event ManualBarcodeComplete manualBarcodeComplete;

        public ManualBarcode()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
            if (manualBarcodeComplete != null)
            {
                // The text is trimmed, so a blank entry arrives as an empty string.
                manualBarcodeComplete(tbBarcode.Text.Trim());
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }
    }
}
