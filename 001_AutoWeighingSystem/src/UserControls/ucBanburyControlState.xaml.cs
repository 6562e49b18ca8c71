/*
 * Remote/local indicator backed by one bool dependency property, ControlState, which the XAML
 * displays.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 控制状态：远程（联机）或本地。窗口可把 xControlState 绑定到密炼机控制模式；
    /// 未另行绑定时显示 DataContext（系统参数）的远程模式。
    /// </summary>
    public partial class ucBanburyControlState : UserControl
    {
        public static readonly DependencyProperty xControlState =
            DependencyProperty.Register("ControlState", typeof(bool), typeof(ucBanburyControlState));

        public ucBanburyControlState()
        {
            InitializeComponent();
            // This default binds to MainRemote on the DataContext; a binding set later on the same
            // property replaces it.
            SetBinding(xControlState, new Binding("MainRemote"));
        }
    }
}
