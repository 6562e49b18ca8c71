/*
 * The code-behind only loads the XAML; the alarm text comes from whatever DataContext the window
 * assigns.
 */
using System.Windows.Controls;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 报警栏：显示 DataContext（机器报警）中当前的报警信息
    /// </summary>
    public partial class SingleCell1 : UserControl
    {
        public SingleCell1()
        {
            InitializeComponent();
        }
    }
}
