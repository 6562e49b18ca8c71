/*
 * The code-behind only loads the XAML; the work order, batch and formula come from the DataContext
 * the window assigns.
 */
using System.Windows.Controls;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 当前生产工单：显示 DataContext（当前生产或密炼工艺）的工单号、批次与配方编码
    /// </summary>
    public partial class ucCurrentWorkOrder2 : UserControl
    {
        public ucCurrentWorkOrder2()
        {
            InitializeComponent();
        }
    }
}
