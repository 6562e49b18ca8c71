/*
 * A WPF control for the manual mode of one scale. It shows live valve states read from an OPC
 * group and lets the operator switch valves by clicking their images. The constructor binds
 * state-notify objects to images and grids, then calls InitLoad. InitLoad builds the scale's
 * manual-mode group, registers DataChangeEventHandler and fills in the PLC bucket and area numbers
 * from tank configuration. DataChangeEventHandler pushes boolean item values into the notify
 * objects, and the click handlers toggle those values and write them back asynchronously through
 * the same group. Unloading removes the group from the server, so every write depends on InitLoad
 * having created it first.
 */
using DeviceService;
using DeviceService.Device;
using DeviceService.NetWork.ReceiveEvent;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;
using FlagStateNotify = AutoWeighingSystem.UserControls3.FlagStateNotify;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// ucManualInterfaceL1Ex.xaml 的交互逻辑
    /// </summary>
    public partial class ucManualInterfaceL1Ex : UserControl
    {
        /// <summary>
        /// Supplies MachineID, which InitLoad uses to fetch the tank channel rows for ShowBucektMS.
        /// </summary>
        SystemSetting systemSetting;
        /// <summary>
        /// List<SystemConfig> 保存手动模式
        /// </summary>
        List<SystemConfig> listManualP = new List<SystemConfig>();
        /// <summary>
        /// Server on which the manual-mode group is looked up, created and removed, under the name
        /// IDeviceChannel.Name + "_" + DeviceGroupName.
        /// </summary>
        IOPCServer IOPCServer;
        /// <summary>
        /// Channel whose ListItems holds the group definitions; bindList searches it by group name
        /// and CreateGroup builds the server group from it.
        /// </summary>
        Channel<Group<Item>> IDeviceChannel;

        /// <summary>
        /// Created only in InitLoad and null until then; every write goes through its DeviceGroup
        /// item list and AsyncWrite.
        /// </summary>
        IOPCGroup IOPCGroupManualP;

        /// <summary>
        /// Expected to be "1", "2" or "3"; it picks the group name in InitLoad and is matched
        /// against the ChannelType column in ShowBucektMS.
        /// </summary>
        string ScaleNo = string.Empty;
        /// <summary>
        /// Shared notify object shown by both scale value displays; it is set from outside and only
        /// bound here.
        /// </summary>
        ScaleRealTimeNotify RealTimeValue;
        //获取当前电子秤的小组名称
        string DeviceGroupName = string.Empty;

        AutoScale.BLL.AWS.B_MainForm bm = new AutoScale.BLL.AWS.B_MainForm();

        #region "--吸风阀状态实体类变量--"
        //吸风阀状态实体类变量
        BucketFlagStateNotify BucketFlagState = new BucketFlagStateNotify();

        //回转料罐排空阀入口端状态值实体类变量
        FlagStateNotify RelayTankBlowdownValveFlagStateNotify = new FlagStateNotify();
        //配比秤尾料排空阀状态值实体类变量
        FlagStateNotify BlowdownValveFlagStateNotify = new FlagStateNotify();
        //液体插板吹扫气阀
        FlagStateNotify AirBlowingValveForLiquidFlagStateNotify = new FlagStateNotify();

        //获取料罐数量的实体类对象
        AutoScale.BLL.AWS.B_TanksConfig btc = new AutoScale.BLL.AWS.B_TanksConfig();
        #endregion

        /// <summary>
        /// Only loads the XAML, so no server, channel or group is set; InitLoad does not run, and
        /// any write or Closed call meets null fields.
        /// </summary>
        public ucManualInterfaceL1Ex()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The dependencies are stored before anything else runs, because InitLoad and the handlers
        /// read all of them.
        /// </summary>
        public ucManualInterfaceL1Ex(IOPCServer IOPCServer, Channel<Group<Item>> IDeviceChannel, SystemSetting systemSetting, ScaleRealTimeNotify RealTimeValue, string scaleNo)
        {
            this.InitializeComponent();       
            this.IOPCServer = IOPCServer;
            this.IDeviceChannel = IDeviceChannel;
            this.systemSetting = systemSetting;
            ScaleNo = scaleNo;

            this.RealTimeValue = RealTimeValue;
            #region "--设置订阅实体--"

            // Each image gets its own notify object, which DataChangeEventHandler updates, so the
            // bindings follow the PLC state.
            imgBlowdownRelayTank.DataContext = RelayTankBlowdownValveFlagStateNotify;
            imgBlowdownWeighingTank.DataContext = BlowdownValveFlagStateNotify;
            imgAirBlowingValveForLiquid.DataContext = AirBlowingValveForLiquidFlagStateNotify;
            // Both intake valve grids share the one BucketFlagState instance, whose per-bucket
            // notifiers are also read by the click handler.
            gdIntakeValve1.DataContext = BucketFlagState;
            gdIntakeValve2.DataContext = BucketFlagState;
            #endregion

            // Runs last because it needs the fields and data contexts set above.
            this.InitLoad();

        }

        /// <summary>
        /// Builds this control's OPC group and loads bucket addressing. The group is created before
        /// the tank rows are read, and any exception is logged and stops the remaining steps.
        /// </summary>
        private void InitLoad()
        {
            try
            {
                this.ScaleValue.DataContext = RealTimeValue;
                this.middleScaleValue.DataContext = RealTimeValue;

                #region "--根据不同的称服务器获取小组的名称--"
                // Example: ScaleNo "2" gives "AS_ManualMode". Any value other than "1", "2" or "3"
                // leaves DeviceGroupName at its current value, which is empty on first load.
                DeviceGroupName = (ScaleNo == "1" ? "MS_ManualMode" : ((ScaleNo == "2") ? "AS_ManualMode" : ((ScaleNo == "3") ? "LS_ManualMode" : DeviceGroupName)));
                #endregion


                #region "--增加手动模式小组--"
                // An existing group with the same composed name is removed first, so the new group
                // carries this control's handler. If RemoveGroup returns false, neither bindList
                // nor CreateGroup runs and IOPCGroupManualP stays null.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_" + DeviceGroupName))//小组名称
                {
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_" + DeviceGroupName))//小组名称
                    {
                        // Fills listManualP from the channel's definition of this group before the
                        // server group is created.
                        bindList(IDeviceChannel, DeviceGroupName);//小组名称
                        // Registers DataChangeEventHandler as the callback for value changes in
                        // this group.
                        IOPCGroupManualP = IOPCServer.CreateGroup(IDeviceChannel, DeviceGroupName, new DataChangeEventHandler(DataChangeEventHandler));//小组名称
                    }
                }
                else
                {
                    bindList(IDeviceChannel, DeviceGroupName);
                    IOPCGroupManualP = IOPCServer.CreateGroup(IDeviceChannel, DeviceGroupName, new DataChangeEventHandler(DataChangeEventHandler));
                }
                #endregion END

                //根据称重系统的机型编号获取料罐的信息
                System.Data.DataSet dsChannels = btc.GetMachineChannels(systemSetting.MachineID);

                //动态显示料罐的吸风阀
                ShowBucektMS(dsChannels);
            }
            catch (Exception ex)
            {
                // The failure is only logged, so the control stays shown with whatever was bound
                // before the exception.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
            }
        }


        #region "--动态显示料罐的吸风阀--"
        /// <summary>
        /// 动态显示料罐的吸风阀
        /// </summary>
        private void ShowBucektMS(System.Data.DataSet ds)
        {
            try
            {
                // Only the first table is read. Rows whose ChannelType text equals ScaleNo select
                // a bucket slot by ChannelNo 1 to 12, and other ChannelNo values are ignored.
                if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // Example: with ScaleNo "1", a row with ChannelType "1", ChannelNo "3",
                        // PLCBucketNo "7" and AreaNo "2" gives BucketNO_03 PLCBucketNo 7 and
                        // AreaNo 2. A later row with the same ChannelNo overwrites it.
                        if (ds.Tables[0].Rows[i]["ChannelType"].ToString() == ScaleNo)
                        {
                            // int.Parse throws on empty or non-numeric text; the exception ends
                            // the loop, so the rows after it are not applied.
                            switch (int.Parse(ds.Tables[0].Rows[i]["ChannelNo"].ToString()))
                            {
                                case 1:
                                    {
                                        // These two numbers are what the click handler later
                                        // writes to client handles 17 and 18 when bucket 1 is
                                        // switched.
                                        BucketFlagState.BucketNO_01FlagStateNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                        BucketFlagState.BucketNO_01FlagStateNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());

                                        break;
                                    }
                                case 2:
                                    {

                                        BucketFlagState.BucketNO_02FlagStateNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                        BucketFlagState.BucketNO_02FlagStateNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                        break;
                                    }
                                case 3:
                                    {

                                        BucketFlagState.BucketNO_03FlagStateNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                        BucketFlagState.BucketNO_03FlagStateNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                        break;
                                    }
                                case 4:
                                    {

                                        BucketFlagState.BucketNO_04FlagStateNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                        BucketFlagState.BucketNO_04FlagStateNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                        break;
                                    }
                                case 5:
                                    {

                                        BucketFlagState.BucketNO_05FlagStateNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                        BucketFlagState.BucketNO_05FlagStateNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                        break;
                                    }
                                case 6:
                                    {


                                        BucketFlagState.BucketNO_06FlagStateNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                        BucketFlagState.BucketNO_06FlagStateNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                        break;
                                    }
                                case 7:
                                    {

                                        BucketFlagState.BucketNO_07FlagStateNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                        BucketFlagState.BucketNO_07FlagStateNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                        break;
                                    }
                                case 8:
                                    {

                                        BucketFlagState.BucketNO_08FlagStateNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                        BucketFlagState.BucketNO_08FlagStateNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                        break;
                                    }

                                case 9:
                                    {

                                        BucketFlagState.BucketNO_09FlagStateNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                        BucketFlagState.BucketNO_09FlagStateNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                        break;
                                    }

                                case 10:
                                    {

                                        BucketFlagState.BucketNO_10FlagStateNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                        BucketFlagState.BucketNO_10FlagStateNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                        break;
                                    }

                                case 11:
                                    {

                                        BucketFlagState.BucketNO_11FlagStateNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                        BucketFlagState.BucketNO_11FlagStateNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                        break;
                                    }

                                case 12:
                                    {

                                        BucketFlagState.BucketNO_12FlagStateNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                        BucketFlagState.BucketNO_12FlagStateNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged only; the bucket slots filled before the failure keep their values.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
            }
        }
        #endregion

        #region 手动界面变量初始化显示

        /// <summary>
        ///手动界面变量初始化显示
        /// </summary>
        /// <param name="subscriptionHandle"></param>
        /// <param name="requestHandle"></param>
        /// <param name="values"></param>
        private void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            // The group calls this with changed items. Each item's ClientHandle selects a
            // notifier: 1 to 8 are the bucket intake valves, 14 the ratio scale tail blowdown
            // valve, 15 the relay tank blowdown valve and 16 the liquid air blowing valve. Other
            // handles, such as 17 and 18, are ignored.
            try
            {
                // A null array is ignored, and items are applied in array order, so a handle
                // repeated in one batch ends with its last value.
                if (values != null)
                {
                    foreach (Item b in values)
                    {
                        switch (b.ClientHandle)
                        {
                            case 1:
                                // Example: an item with handle 1 and BooleanValue true sets
                                // BucketNO_01 to true, which updates the bound grid and is the
                                // state the click handler inverts next.
                                BucketFlagState.BucketNO_01FlagStateNotify.Value = b.BooleanValue;
                                break;
                            case 2:
                                BucketFlagState.BucketNO_02FlagStateNotify.Value = b.BooleanValue;
                                break;
                            case 3:
                                BucketFlagState.BucketNO_03FlagStateNotify.Value = b.BooleanValue;
                                break;
                            case 4:
                                BucketFlagState.BucketNO_04FlagStateNotify.Value = b.BooleanValue;
                                break;
                            case 5:
                                BucketFlagState.BucketNO_05FlagStateNotify.Value = b.BooleanValue;
                                break;
                            case 6:
                                BucketFlagState.BucketNO_06FlagStateNotify.Value = b.BooleanValue;
                                break;
                            case 7:
                                BucketFlagState.BucketNO_07FlagStateNotify.Value = b.BooleanValue;
                                break;
                            case 8:
                                BucketFlagState.BucketNO_08FlagStateNotify.Value = b.BooleanValue;
                                break;
                            case 14:
                                BlowdownValveFlagStateNotify.Value = b.BooleanValue;
                                break;
                            case 15:
                                RelayTankBlowdownValveFlagStateNotify.Value = b.BooleanValue;
                                break;
                            case 16:
                                AirBlowingValveForLiquidFlagStateNotify.Value = b.BooleanValue;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
            }
        }

        #endregion

        /// <summary>
        /// 手动模式界面根据变量值显示状态
        /// </summary>
        /// <param name="lsc"></param>
        private void bindUI(List<SystemConfig> lsc)
        {
            try
            {
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
            }
        }

        /// <summary>
        /// Finds the first config whose ItemName equals the image Tag text. It shows ManualButton4
        /// with n = 1 when Value is true, and ManualButton3 with n = 0 otherwise.
        /// </summary>
        private void BindReadValue(List<SystemConfig> lsc, System.Windows.Controls.Image img, ref int n)
        {
            try
            {
                // Reset first, so n stays 0 when no config matches or when the cast below throws.
                n = 0;
                foreach (SystemConfig bs in lsc)
                {

                    if (bs.ItemName == img.Tag.ToString())
                    {
                        // A null or non-boolean Value throws here; the catch logs it and the image
                        // source stays unchanged.
                        if ((bool)bs.Value)
                        {
                            img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/OPC.AutoWeighingSystem;component/Images/ManualButton4.png", UriKind.RelativeOrAbsolute));
                            n = 1;
                        }
                        else
                        {
                            img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/OPC.AutoWeighingSystem;component/Images/ManualButton3.png", UriKind.RelativeOrAbsolute));
                            n = 0;
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
            }
        }


        /// <summary>
        /// Takes the first group in the channel named ListName and rebuilds listManualP with one
        /// SystemConfig per item. Handles, decimal digits, type and byte are copied, and the item
        /// name also becomes the display text.
        /// </summary>
        private void bindList(Channel<Group<Item>> channel, string ListName)
        {
            Group<Item> g;

            SystemConfig sc;
            try
            {
                g = (channel.ListItems.Where(n => n.Name == ListName)).FirstOrDefault();//小组名称
                // When no group matches, the method returns before clearing, so listManualP keeps
                // its earlier contents.
                if (g == null) return;
                listManualP.Clear();
                foreach (Item ii in g.ListItems)
                {

                    sc = new SystemConfig();
                    sc.ItemName = ii.Name;
                    sc.ClientHandle = ii.ClientHandle;
                    sc.ServerHandle = ii.ServerHandle;
                    sc.ShowMassage = ii.Name;
                    sc.DecimalDigit = ii.DecimalDigit;
                    sc.Type = ii.Type;
                    sc.Byte = ii.Byte;
                    listManualP.Add(sc);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
            }
        }


        #region "--吸风阀点击事件--"
        /// <summary>
        /// 吸风阀点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgIntakeValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The image Tag holds the bucket number. The dictionary is keyed by client handle: the
            // bucket's own handle gets the new on/off state, 18 gets its AreaNo and 17 gets its
            // PLCBucketNo, so WriteState sends all three together.
            try
            {
                Image img = (Image)sender;
                string bucketNo = img.Tag.ToString();

                // A Tag that is not numeric throws here, and the catch shows the message in a box
                // before logging it.
                int _bucketNo = int.Parse(bucketNo);

                bool _onOrOff = false;
                Dictionary<int, object> dicW = new Dictionary<int, object>();

                // Tags outside 1 to 8 leave the dictionary empty and _onOrOff false, so the
                // single-open check is skipped and WriteState finds nothing to write.
                switch (_bucketNo)
                {
                    case 1:
                        {
                            // The new state is the inverse of the last value reported by
                            // DataChangeEventHandler, e.g. true becomes false, which closes the
                            // valve.
                            _onOrOff = !BucketFlagState.BucketNO_01FlagStateNotify.Value;
                            dicW.Add(_bucketNo, _onOrOff);
                            dicW.Add(18, BucketFlagState.BucketNO_01FlagStateNotify.AreaNo);
                            dicW.Add(17, BucketFlagState.BucketNO_01FlagStateNotify.PLCBucketNo);
                            break;
                        }
                    case 2:
                        {
                            _onOrOff = !BucketFlagState.BucketNO_02FlagStateNotify.Value;
                            dicW.Add(_bucketNo, _onOrOff);
                            dicW.Add(18, BucketFlagState.BucketNO_02FlagStateNotify.AreaNo);
                            dicW.Add(17, BucketFlagState.BucketNO_02FlagStateNotify.PLCBucketNo);
                            break;
                        }
                    case 3:
                        {
                            _onOrOff = !BucketFlagState.BucketNO_03FlagStateNotify.Value;
                            dicW.Add(_bucketNo, _onOrOff);
                            dicW.Add(18, BucketFlagState.BucketNO_03FlagStateNotify.AreaNo);
                            dicW.Add(17, BucketFlagState.BucketNO_03FlagStateNotify.PLCBucketNo);
                            break;
                        }
                    case 4:
                        {
                            _onOrOff = !BucketFlagState.BucketNO_04FlagStateNotify.Value;
                            dicW.Add(_bucketNo, _onOrOff);
                            dicW.Add(18, BucketFlagState.BucketNO_04FlagStateNotify.AreaNo);
                            dicW.Add(17, BucketFlagState.BucketNO_04FlagStateNotify.PLCBucketNo);
                            break;
                        }
                    case 5:
                        {
                            _onOrOff = !BucketFlagState.BucketNO_05FlagStateNotify.Value;
                            dicW.Add(_bucketNo, _onOrOff);
                            dicW.Add(18, BucketFlagState.BucketNO_05FlagStateNotify.AreaNo);
                            dicW.Add(17, BucketFlagState.BucketNO_05FlagStateNotify.PLCBucketNo);
                            break;
                        }
                    case 6:
                        {
                            _onOrOff = !BucketFlagState.BucketNO_06FlagStateNotify.Value;
                            dicW.Add(_bucketNo, _onOrOff);
                            dicW.Add(18, BucketFlagState.BucketNO_06FlagStateNotify.AreaNo);
                            dicW.Add(17, BucketFlagState.BucketNO_06FlagStateNotify.PLCBucketNo);
                            break;
                        }
                    case 7:
                        {
                            _onOrOff = !BucketFlagState.BucketNO_07FlagStateNotify.Value;
                            dicW.Add(_bucketNo, _onOrOff);
                            dicW.Add(18, BucketFlagState.BucketNO_07FlagStateNotify.AreaNo);
                            dicW.Add(17, BucketFlagState.BucketNO_07FlagStateNotify.PLCBucketNo);
                            break;
                        }
                    case 8:
                        {
                            _onOrOff = !BucketFlagState.BucketNO_08FlagStateNotify.Value;
                            dicW.Add(_bucketNo, _onOrOff);
                            dicW.Add(18, BucketFlagState.BucketNO_08FlagStateNotify.AreaNo);
                            dicW.Add(17, BucketFlagState.BucketNO_08FlagStateNotify.PLCBucketNo);
                            break;
                        }
                }



                // Only opening is checked, and closing is never blocked. Because the clicked
                // bucket is currently off, the count covers only other buckets. Example: bucket 2
                // open and bucket 5 clicked gives a count of 1, so a message is shown and nothing
                // is written.
                if (_onOrOff)
                {
                    Type t = BucketFlagState.GetType();
                    System.Reflection.PropertyInfo[] pi = t.GetProperties();

                    // Reads every public property of BucketFlagState through reflection and casts
                    // it to BucketNotify, so each property must be of that type; any other type
                    // throws InvalidCastException into the catch below.
                    int _num = pi.Where(c => ((BucketNotify)c.GetValue(BucketFlagState, null)).Value).Count();

                    if (_num > 0)
                    {
                        // The message text comes from the application resource M005, with the
                        // inline text as the alternative.
                        string msg = Application.Current.FindResource("M005") == null ? "请先关闭其他打开的吸风阀" : Application.Current.FindResource("M005").ToString();

                        MessageBox.Show(msg);
                        return;
                    }
                }


                // The state, area number and bucket number go out in one asynchronous write.
                WriteState(dicW);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
            }
        }
        #endregion

        /// <summary>
        /// 写入吸风阀状态
        /// </summary>
        /// <param name="dicValue"></param>
        private void WriteState(Dictionary<int, object> dicValue)
        {
            // Walks the group's items and, for each item whose ClientHandle is a dictionary key,
            // adds a new Item with that key's value. Only ClientHandle, Byte and DecimalDigit are
            // copied from the group item. The written order follows the group's items, and keys
            // with no matching item are dropped.
            try
            {
                List<Item> lstmp = new List<Item>();

                Item ii;
                foreach (Item i in this.IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    foreach (int key in dicValue.Keys)
                    {
                        if (key == i.ClientHandle)
                        {
                            ii = new Item();

                            ii.ClientHandle = i.ClientHandle;
                            ii.Byte = i.Byte;
                            ii.DecimalDigit = i.DecimalDigit;
                            ii.Value = dicValue[key];
                            lstmp.Add(ii);
                            // Leaves the key loop after the first match; the outer loop goes on to
                            // the next group item.
                            break;
                        }
                    }
                }
                // Nothing is sent when no key matched, as with an empty dictionary from an unknown
                // bucket tag.
                if (lstmp.Count > 0)
                {
                    // Every write uses the group's own TransactionID, which is passed through
                    // unchanged.
                    this.IOPCGroupManualP.AsyncWrite(lstmp.ToArray(), this.IOPCGroupManualP.DeviceGroup.TransactionID);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
            }
        }


        /// <summary>
        /// 非料罐状态            
        /// </summary>
        /// <param name="i"></param>
        /// <param name="b"></param>
        private void WriteIntakeValveStatus(int i, bool b)
        {
            // Writes one boolean to the first group item whose ClientHandle equals i. Unlike
            // WriteState, AsyncWrite is called even when no item matched, with an empty array.
            try
            {
                List<Item> lstmp = new List<Item>();

                Item ii;
                foreach (Item ia in this.IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    if (ia.ClientHandle == i)
                    {
                        ii = new Item();

                        ii.ClientHandle = ia.ClientHandle;
                        ii.DecimalDigit = ia.DecimalDigit;
                        ii.Byte = ia.Byte;
                        ii.Value = b;
                        lstmp.Add(ii);
                        break;
                    }
                }
                this.IOPCGroupManualP.AsyncWrite(lstmp.ToArray(), this.IOPCGroupManualP.DeviceGroup.TransactionID);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
            }
        }

        /// <summary>
        /// 非料罐状态  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgOtherValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tags 14, 15 and 16 invert the matching notifier's last value. Any other numeric tag
            // keeps false and is still passed on, so an item with that handle would be written
            // false. Unlike the bucket valves, no check stops several of these from being open at
            // once.
            try
            {
                Image img = (Image)sender;
                string tag = img.Tag.ToString();

                int _intakeValveNo = int.Parse(tag);
                bool _onOrOff = false;
                switch (_intakeValveNo)
                {
                    case 14:
                        _onOrOff = !BlowdownValveFlagStateNotify.Value;
                        break;
                    case 15:
                        _onOrOff = !RelayTankBlowdownValveFlagStateNotify.Value;
                        break;
                    case 16:
                        _onOrOff = !AirBlowingValveForLiquidFlagStateNotify.Value;
                        break;
                }
                WriteIntakeValveStatus(_intakeValveNo, _onOrOff);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
            }
        }



        /// <summary>
        /// 程序关闭时将按钮状态关闭
        /// </summary>
        public void OffButtonStatus()
        {
            // Writes the string "0" to every group item whose Byte is 0; items with any other Byte
            // are left alone. It returns at once when InitLoad never created the group.
            try
            {
                if (IOPCGroupManualP == null)
                {
                    return;
                }
                List<Item> lstmp = new List<Item>();
                Item ii;

                foreach (Item i in IOPCGroupManualP.DeviceGroup.ListItems.Where(n => n.Byte == 0))
                {
                    ii = new Item();

                    ii.ClientHandle = i.ClientHandle;
                    ii.DecimalDigit = i.DecimalDigit;
                    ii.Byte = i.Byte;
                    ii.Value = "0";
                    lstmp.Add(ii);
                }
                this.IOPCGroupManualP.AsyncWrite(lstmp.ToArray(), this.IOPCGroupManualP.DeviceGroup.TransactionID);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
            }
        }

        /// <summary>
        /// Unloading the control removes its server group through Closed.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Closed();
        }

        /// <summary>
        /// Removes the server group under the same composed name used in InitLoad. IOPCGroupManualP
        /// is not cleared, so OffButtonStatus still passes its null check after this runs. When
        /// DeviceGroupName is empty, the name checked is the channel name followed by "_".
        /// </summary>
        public void Closed()
        {
            try
            {
                // Checking first means calling Closed twice, or after a failed InitLoad, only
                // checks for the group again.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_" + DeviceGroupName))//小组名称
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_" + DeviceGroupName);//小组名称           
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Exception);
            }
        }
    }
}
