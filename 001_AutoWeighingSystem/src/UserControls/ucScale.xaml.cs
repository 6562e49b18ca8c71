/*
 * Shared code for all scale displays. The subclasses below add no members, so each reuses the
 * ucScale XAML and ShowRelayTankValue and differs only by type name.
 */
using System.Windows;
using System.Windows.Controls;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 秤：显示 DataContext（秤实时值）的秤值、设定值与计量/排料状态，主秤另有中转罐值
    /// </summary>
    public partial class ucScale : UserControl
    {
        public ucScale()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 用户登录后显示中转罐（中间秤）值，未登录时隐藏
        /// </summary>
        public void ShowRelayTankValue()
        {
            // Reads the static login flag at call time, so the relay tank row changes only when
            // this method is called again after a login or logout.
            spRelayTank.Visibility = ucMenu.IsLogin ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>主秤</summary>
    public class ucMasterScale2 : ucScale { }
    /// <summary>主秤（自动控制）</summary>
    public class ucMasterScale3 : ucScale { }
    /// <summary>主秤（双线）</summary>
    public class ucMasterScale_SP2 : ucScale { }
    /// <summary>副秤</summary>
    public class ucAssistantScale3 : ucScale { }
    /// <summary>副秤（双线）</summary>
    public class ucAssistantScale_SP2 : ucScale { }
    /// <summary>液体秤</summary>
    public class ucLiquidScale2 : ucScale { }
    /// <summary>液体秤（双线）</summary>
    public class ucLiquidScale_SP : ucScale { }
}
