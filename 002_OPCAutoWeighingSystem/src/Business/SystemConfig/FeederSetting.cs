/*
 * Builds one feeder row in code when the control first loads: a five-column grid holding four
 * ccHopper controls and one SuctionFan, all bound by string paths into the inherited DataContext,
 * a FeederSettingNotify. The row number N comes from the control's position among the
 * FeederSetting children of its panel. N selects the inlet properties ending in N and hoppers 4N-3
 * to 4N. Clicks on the hoppers and on the fan are forwarded through ccSTClick and ccSFClick.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CustomControl;
using OPC.AutoWeighingSystem.Business.UControl;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// 螺旋上料一行：4个料斗与其加料口（吸料风机）。
    /// DataContext 为 FeederSettingNotify，第N个同类控件（在所在面板中的顺序）显示第N个加料口及料斗 4N-3 至 4N
    /// </summary>
    public class FeederSetting : UserControl
    {
        /// <summary>
        /// 加料口点击：加料口开关句柄、加料口号
        /// </summary>
        public event SuctionFan.OnClickEventArgs ccSFClick;

        /// <summary>
        /// 料斗点击：料斗手自动句柄、料斗号
        /// </summary>
        public event ccClickEventHandler ccSTClick;

        /// <summary>
        /// 料斗控件与 BucketSettingNotify 同名的状态
        /// </summary>
        private static readonly DependencyProperty[] HopperStates = { ccHopper.ClientHandleProperty, ccHopper.BucketSettingProperty, ccHopper.BucketDrawProperty,
            ccHopper.HighLevelProperty, ccHopper.LowLevelProperty, ccHopper.MaterialNoProperty };

        /// <summary>
        /// The constructor only hooks Loaded; the content is built once the control is in the tree
        /// and its Parent is known.
        /// </summary>
        public FeederSetting()
        {
            Loaded += FeederSetting_Loaded;
        }

        private void FeederSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // A control that already has content, whether from an earlier Loaded or from markup,
            // is left unchanged, so the grid is not rebuilt.
            if (Content != null) return;
            Panel panel = Parent as Panel;
            // The third FeederSetting in a panel gets no = 3; without a Panel parent, the row
            // defaults to 1.
            int no = panel == null ? 1 : panel.Children.OfType<FeederSetting>().ToList().IndexOf(this) + 1;

            Grid grid = new Grid();
            // Columns 0 to 3 hold the hoppers and column 4 holds the fan.
            for (int i = 0; i < 5; i++) grid.ColumnDefinitions.Add(new ColumnDefinition());
            for (int i = 0; i < 4; i++)
            {
                ccHopper hopper = new ccHopper();
                // For no = 3, i = 0 gives the path prefix BucketSettingNotify_09. and i = 3 gives
                // BucketSettingNotify_12.
                string path = "BucketSettingNotify_" + ((no - 1) * 4 + i + 1).ToString("00") + ".";
                // 料斗控件先按自身顺序绑定，此处改绑到本行的料斗
                hopper.Loaded += (s, args) =>
                {
                    // Index is bound to BucketNo rather than derived from the hopper's column.
                    hopper.SetBinding(ccControl.IndexProperty, new Binding(path + "BucketNo"));
                    foreach (DependencyProperty state in HopperStates)
                    {
                        // Each path uses the dependency property's registered name, for example
                        // BucketSettingNotify_09.MaterialNo, so the ccHopper property and the
                        // notify property must share that name.
                        hopper.SetBinding(state, new Binding(path + state.Name));
                    }
                };
                // The event field is read at click time, so handlers attached after loading still
                // receive the click.
                hopper.ccClick += (ClientHandle, Index) => { if (ccSTClick != null) ccSTClick(ClientHandle, Index); };
                Grid.SetColumn(hopper, i);
                grid.Children.Add(hopper);
            }

            SuctionFan fan = new SuctionFan();
            // Fan paths use the undotted suffix, for example ClientHandle_3 for row 3.
            fan.SetBinding(SuctionFan.ClientHandleProperty, new Binding("ClientHandle_" + no));
            fan.SetBinding(SuctionFan.SuctionFanNoProperty, new Binding("FillNo_" + no));
            fan.SetBinding(SuctionFan.SettingFlagProperty, new Binding("BucketSetting_" + no));
            fan.SetBinding(SuctionFan.SuctionStateProperty, new Binding("SuctionState_" + no));
            fan.ccClick += (ClientHanle, SuctionFanNo) => { if (ccSFClick != null) ccSFClick(ClientHanle, SuctionFanNo); };
            Grid.SetColumn(fan, 4);
            grid.Children.Add(fan);
            // Setting Content last makes the Content check at the top of this handler true on any
            // later Loaded event.
            Content = grid;
        }
    }
}
