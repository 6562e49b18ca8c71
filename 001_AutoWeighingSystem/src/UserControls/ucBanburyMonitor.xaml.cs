/*
 * Declares ten decimal dependency properties for the XAML to display: four setpoints and six
 * actual readings. Each one is registered through the Register helper with this control as the
 * owner.
 */
using System.Windows;
using System.Windows.Controls;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 密炼机监控：当前工艺的设定温度、压力、转速、时间与密炼机实时的温度、压力、转速、时间、电流、功率。
    /// 窗口把依赖属性绑定到数据源。
    /// </summary>
    public partial class ucBanburyMonitor : UserControl
    {
        #region 依赖属性
        public static readonly DependencyProperty
            xSetTemp = Register("SetTemp"), xSetPressure = Register("SetPressure"),
            xSetSpeed = Register("SetSpeed"), xSetTime = Register("SetTime"),
            xActTemp = Register("ActTemp"), xActPressure = Register("ActPressure"),
            xActSpeed = Register("ActSpeed"), xActTime = Register("ActTime"),
            xActCurrent = Register("ActCurrent"), xActPower = Register("ActPower");

        /// <summary>
        /// No metadata is given, so every property defaults to 0 until it is bound and has no
        /// change callback.
        /// </summary>
        private static DependencyProperty Register(string name)
        {
            return DependencyProperty.Register(name, typeof(decimal), typeof(ucBanburyMonitor));
        }
        #endregion

        public ucBanburyMonitor()
        {
            InitializeComponent();
        }
    }
}
