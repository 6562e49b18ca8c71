/*
 * Rubber scale panel. On construction it binds its summary panel to RealTimeValue's current rubber
 * object and its grid to the shared rubber material list.
 */
using System.Windows.Controls;
using AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 胶料秤面板（FBS）：显示当前胶料称量与胶料清单
    /// </summary>
    public partial class ucFBSRubber : UserControl
    {
        public ucFBSRubber()
        {
            InitializeComponent();
            RubberPanel.DataContext = RealTimeValue.currentRubberNotify;
            dgRubberlist.DataContext = RealTimeValue.listRubberMaterialNotifys;
        }
    }
}
