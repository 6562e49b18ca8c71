/*
 * A window for manual operation of one scale. The constructor takes the scale number ("1", "2" or
 * "3"), the settings and three real-time value notifiers. It fetches the shared OPC server and the
 * device channel whose LineNo equals MachineID, and splits ScaleType into master and assistant
 * type letters. On Loaded, the scale number, that scale's type letter, MachineType and the first
 * BlankingWay element pick one of six manual-interface controls. That control is built with the
 * notifier for that scale, added to GridMain and sent OffButtonStatus. On Unloaded, each control
 * field that is set gets OffButtonStatus, a 200 ms pause and then Closed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.SystemConfig;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using DeviceService;
using Common;
using DeviceService.Device;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;

namespace OPC.AutoWeighingSystem
{
    /// <summary>
    /// Interaction logic for ManualWindowEx.xaml
    /// </summary>
    public partial class ManualWindowEx : Window
    {
        SystemSetting systemSetting = null;
        /// <summary>
        /// Selects the switch branch in Window_Loaded: "1" uses the master type letter, "2" the
        /// assistant letter, and "3" goes straight to the L controls.
        /// </summary>
        String ScaleNo = string.Empty;
        /// <summary>
        /// Holds one character of ScaleType, or an empty string; "P" selects the P controls, and
        /// any other value, including empty, selects the L controls.
        /// </summary>
        string MasterScaleType = string.Empty;
        string AssistantScaleType = string.Empty;

        /// <summary>
        /// Only one of these three goes to the control that is built: "1" uses Host, "2" uses
        /// Deputy and "3" uses Liquid.
        /// </summary>
        ScaleRealTimeNotify HostRealTimeValue;
        ScaleRealTimeNotify DeputyRealTimeValue;
        ScaleRealTimeNotify LiquidRealTimeValue;

        /// <summary>
        /// The same server and channel are handed to whichever control is built.
        /// </summary>
        IOPCServer IOPCServer;
        DeviceService.Device.Channel<Group<Item>> IDeviceChannel;

        /// <summary>
        /// Each Loaded run builds exactly one control when a branch matches, or none, so Unloaded
        /// has to check all six fields for null.
        /// </summary>
        ucManualInterfaceP1Ex MI_P1;
        ucManualInterfaceP2Ex MI_P2;
        ucManualInterfaceP3Ex MI_P3;
        ucManualInterfaceL1Ex MI_L1;
        ucManualInterfaceL3Ex MI_L3;
        ucManualInterfaceP4Ex P4;

        /// <summary>
        /// ScaleNo is stored before InitializeComponent, while the remaining fields are stored
        /// afterwards from the parameters.
        /// </summary>
        public ManualWindowEx(String scaleNo, SystemSetting systemSetting, ScaleRealTimeNotify HostRealTimeValue, ScaleRealTimeNotify DeputyRealTimeValue,
                                ScaleRealTimeNotify LiquidRealTimeValue)
        {
            this.ScaleNo = scaleNo;
            InitializeComponent();

            //取得主站OPC实例
            IOPCServer = OPCSystemSetting.IOPCServer;
            // The match is on MachineID.ToString(): MachineID 3 matches LineNo "3" but not "03".
            // When no line matches, FirstOrDefault gives null, and that null is passed on to the
            // control.
            IDeviceChannel = OPCSystemSetting.IDeviceService.ListItems.Where(line => line.LineNo == systemSetting.MachineID.ToString()).FirstOrDefault();

            this.systemSetting = systemSetting;
            this.HostRealTimeValue = HostRealTimeValue;
            this.DeputyRealTimeValue = DeputyRealTimeValue;
            this.LiquidRealTimeValue = LiquidRealTimeValue;
            // For example, ScaleType "PL" gives master "P" and assistant "L", while "P" gives an
            // empty assistant, which sends scale 2 to the L branch. The Length checks prevent an
            // index-out-of-range exception.
            this.MasterScaleType = systemSetting.ScaleType.Length > 0 ? systemSetting.ScaleType[0].ToString() : string.Empty;
            this.AssistantScaleType = systemSetting.ScaleType.Length > 1 ? systemSetting.ScaleType[1].ToString() : string.Empty;
        }

        /// <summary>
        /// The control is built here, not in the constructor, so it is created only once the window
        /// loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //加载秤的界面类型
                switch (this.ScaleNo)
                {
                    case "1":
                        if (this.MasterScaleType == "P")
                        {
                            // MachineType "2" or "3" chooses between P4 and P1 by the
                            // manual-blanking flag.
                            if (this.systemSetting.MachineType == "2"
                                || this.systemSetting.MachineType == "3")//混合机1.混合机2
                            {
                                // The Count check guards the index; a first element of 'Y' builds
                                // P4, and an empty BlankingWay or any other first element builds
                                // P1.
                                if (systemSetting.BlankingWay.Count() >= 1 && systemSetting.BlankingWay[0] == 'Y')//手动放料<> 人工放料：([Blanking_Way]="Y")
                                {
                                    P4 = new ucManualInterfaceP4Ex(IOPCServer, IDeviceChannel, systemSetting, HostRealTimeValue, this.ScaleNo);
                                    this.GridMain.Children.Add(P4);
                                    P4.Visibility = System.Windows.Visibility.Visible;
                                    P4.OffButtonStatus();
                                }
                                else
                                {
                                    MI_P1 = new ucManualInterfaceP1Ex(IOPCServer, IDeviceChannel, systemSetting, HostRealTimeValue, this.ScaleNo);
                                    this.GridMain.Children.Add(MI_P1);
                                    MI_P1.Visibility = System.Windows.Visibility.Visible;
                                    MI_P1.OffButtonStatus();
                                }
                            }
                            else if (this.systemSetting.MachineType == "0") //粉罐
                            {
                                // MachineType "0" builds P2 and "1" builds P3; any other
                                // MachineType, such as "4", adds no control, but the title is
                                // still set.
                                MI_P2 = new ucManualInterfaceP2Ex(IOPCServer, IDeviceChannel, systemSetting, HostRealTimeValue, this.ScaleNo);
                                this.GridMain.Children.Add(MI_P2);
                                MI_P2.Visibility = System.Windows.Visibility.Visible;
                                MI_P2.OffButtonStatus();
                            }
                            else if (this.systemSetting.MachineType == "1")//粉机
                            {
                                MI_P3 = new ucManualInterfaceP3Ex(IOPCServer, IDeviceChannel, systemSetting, HostRealTimeValue, this.ScaleNo);
                                this.GridMain.Children.Add(MI_P3);
                                MI_P3.Visibility = System.Windows.Visibility.Visible;
                                MI_P3.OffButtonStatus();
                            }
                        }
                        else
                        {
                            // In the L branch, MachineType "1" builds L3 and every other
                            // MachineType builds L1.
                            if (this.systemSetting.MachineType == "1")//液机
                            {
                                MI_L3 = new ucManualInterfaceL3Ex(IOPCServer, IDeviceChannel, systemSetting, HostRealTimeValue, this.ScaleNo);
                                this.GridMain.Children.Add(MI_L3);
                                MI_L3.Visibility = System.Windows.Visibility.Visible;
                                MI_L3.OffButtonStatus();
                            }
                            else
                            {
                                MI_L1 = new ucManualInterfaceL1Ex(IOPCServer, IDeviceChannel, systemSetting, HostRealTimeValue, this.ScaleNo);
                                this.GridMain.Children.Add(MI_L1);
                                MI_L1.Visibility = System.Windows.Visibility.Visible;
                                MI_L1.OffButtonStatus();
                            }
                        }
                        break;
                    // Mirrors case "1" but reads AssistantScaleType and passes
                    // DeputyRealTimeValue.
                    case "2":
                        if (this.AssistantScaleType == "P")
                        {
                            if (this.systemSetting.MachineType == "2"
                                || this.systemSetting.MachineType == "3")//混合机1.混合机2
                            {
                                if (systemSetting.BlankingWay.Count() >= 1 && systemSetting.BlankingWay[0] == 'Y')//手动放料<> 人工放料：([Blanking_Way]="Y")
                                {
                                    P4 = new ucManualInterfaceP4Ex(IOPCServer, IDeviceChannel, systemSetting, DeputyRealTimeValue, this.ScaleNo);
                                    this.GridMain.Children.Add(P4);
                                    P4.Visibility = System.Windows.Visibility.Visible;
                                    P4.OffButtonStatus();
                                }
                                else
                                {
                                    MI_P1 = new ucManualInterfaceP1Ex(IOPCServer, IDeviceChannel, systemSetting, DeputyRealTimeValue, this.ScaleNo);
                                    this.GridMain.Children.Add(MI_P1);
                                    MI_P1.Visibility = System.Windows.Visibility.Visible;
                                    MI_P1.OffButtonStatus();
                                }
                            }
                            else if (this.systemSetting.MachineType == "0") //粉罐
                            {
                                MI_P2 = new ucManualInterfaceP2Ex(IOPCServer, IDeviceChannel, systemSetting, DeputyRealTimeValue, this.ScaleNo);
                                this.GridMain.Children.Add(MI_P2);
                                MI_P2.Visibility = System.Windows.Visibility.Visible;
                                MI_P2.OffButtonStatus();
                            }
                            else if (this.systemSetting.MachineType == "1")//粉机
                            {
                                MI_P3 = new ucManualInterfaceP3Ex(IOPCServer, IDeviceChannel, systemSetting, DeputyRealTimeValue, this.ScaleNo);
                                this.GridMain.Children.Add(MI_P3);
                                MI_P3.Visibility = System.Windows.Visibility.Visible;
                                MI_P3.OffButtonStatus();
                            }
                        }
                        else
                        {
                            if (this.systemSetting.MachineType == "1")//液机
                            {
                                MI_L3 = new ucManualInterfaceL3Ex(IOPCServer, IDeviceChannel, systemSetting, DeputyRealTimeValue, this.ScaleNo);
                                this.GridMain.Children.Add(MI_L3);
                                MI_L3.Visibility = System.Windows.Visibility.Visible;
                                MI_L3.OffButtonStatus();
                            }
                            else
                            {
                                MI_L1 = new ucManualInterfaceL1Ex(IOPCServer, IDeviceChannel, systemSetting, DeputyRealTimeValue, this.ScaleNo);
                                this.GridMain.Children.Add(MI_L1);
                                MI_L1.Visibility = System.Windows.Visibility.Visible;
                                MI_L1.OffButtonStatus();
                            }
                        }
                        break;
                    // Ignores both type letters; it chooses only by MachineType and always passes
                    // LiquidRealTimeValue.
                    case "3"://液体秤
                        if (this.systemSetting.MachineType == "1")
                        {
                            MI_L3 = new ucManualInterfaceL3Ex(IOPCServer, IDeviceChannel, systemSetting, LiquidRealTimeValue, this.ScaleNo);
                            this.GridMain.Children.Add(MI_L3);
                            MI_L3.Visibility = System.Windows.Visibility.Visible;
                            MI_L3.OffButtonStatus();
                        }
                        else
                        {
                            MI_L1 = new ucManualInterfaceL1Ex(IOPCServer, IDeviceChannel, systemSetting, LiquidRealTimeValue, this.ScaleNo);
                            this.GridMain.Children.Add(MI_L1);
                            MI_L1.Visibility = System.Windows.Visibility.Visible;
                            MI_L1.OffButtonStatus();
                        }
                        break;
                    // Any other scale number adds no control; the title still becomes, for
                    // example, "4 - Manual mode".
                    default:
                        break;
                }
                // Reached only when nothing above threw, so after an exception the title is left
                // unchanged.
                this.Title = this.ScaleNo + " - Manual mode";
            }
            catch (Exception ex)
            {
                // The message box reports the error, and the window stays open with whatever was
                // added before the failure.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs each set control through OffButtonStatus, a pause and then Closed, in the fixed
        /// order P1, P2, P3, L1, L3, P4.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //【粉体主秤】
                if (MI_P1 != null)
                {
                    MI_P1.OffButtonStatus();
                    // Blocks the calling thread for 200 ms between OffButtonStatus and Closed.
                    System.Threading.Thread.Sleep(200);
                    MI_P1.Closed();
                }
                //【粉体辅秤】
                if (MI_P2 != null)
                {
                    MI_P2.OffButtonStatus();
                    System.Threading.Thread.Sleep(200);
                    MI_P2.Closed();
                }
                //【粉体机器】
                if (MI_P3 != null)
                {
                    MI_P3.OffButtonStatus();
                    System.Threading.Thread.Sleep(200);
                    MI_P3.Closed();
                }
                //【液体主秤】
                if (MI_L1 != null)
                {
                    MI_L1.OffButtonStatus();
                    System.Threading.Thread.Sleep(200);
                    MI_L1.Closed();
                }
                //【液体 UC】
                if (MI_L3 != null)
                {
                    MI_L3.OffButtonStatus();
                    System.Threading.Thread.Sleep(200);
                    MI_L3.Closed();
                }
                //手动加料：新增接口(与混合机同类：关联接口表中的P4字段)
                if (P4 != null)
                {
                    P4.OffButtonStatus();
                    System.Threading.Thread.Sleep(200);
                    P4.Closed();
                }
            }
            catch (Exception ex)
            {
                // If one control throws, the controls later in the sequence are not shut down, and
                // only the first error is shown.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
