/*
 * Header control whose content comes entirely from its XAML; the code only calls
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// ucWoScheduleHead.xaml 的交互逻辑
    /// </summary>
    public partial class ucWoScheduleHead : UserControl
    {
        public ucWoScheduleHead()
        {
            InitializeComponent();
        }
    }
}
