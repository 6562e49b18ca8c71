/*
 * Status lamps backed by three bool dependency properties that the XAML displays; the constructor
 * only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 密炼机状态灯：排料门开到位、入胶门开到位、上顶栓上到位。窗口把依赖属性绑定到密炼机状态。
    /// </summary>
    public partial class ucBanburyState : UserControl
    {
        /// <summary>
        /// Registered without metadata, so each lamp reads false until a binding sets it.
        /// </summary>
        public static readonly DependencyProperty
            xPaiLiao = DependencyProperty.Register("PaiLiao", typeof(bool), typeof(ucBanburyState)),
            xRuJiaoMen = DependencyProperty.Register("RuJiaoMen", typeof(bool), typeof(ucBanburyState)),
            xShangDingShuan = DependencyProperty.Register("ShangDingShuan", typeof(bool), typeof(ucBanburyState));

        public ucBanburyState()
        {
            InitializeComponent();
        }
    }
}
