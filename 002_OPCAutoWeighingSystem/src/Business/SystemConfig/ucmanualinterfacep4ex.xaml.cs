/*
 * Runs a manual-control panel for twelve bucket helixes and their valves on one scale channel. It
 * keeps bound notify objects in step with OPC data and writes operator clicks back as OPC items.
 * The constructor that takes a server binds each panel area to a FlagStateNotify or to
 * BucketRealValue. InitLoad then rebuilds two OPC groups, whose change callbacks copy item values
 * into those objects by client handle. Click handlers read the current bound state, invert it,
 * apply interlock checks and send the result through IOPCGroupManualP. Closed, run on Unloaded,
 * removes both groups again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using System.Data;
using DeviceService;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using DeviceService.Device;
using AutoScale.BLL.AWS;
using OPC.AutoWeighingSystem.Business.Common;
using DeviceService.NetWork.ReceiveEvent;
using Common;
using System.Windows.Threading;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;
using FlagStateNotify = AutoWeighingSystem.UserControls3.FlagStateNotify;
using BucketRealValueNotify = AutoWeighingSystem.UserControls3.BucketRealValueNotify;
using BucketRealTimeValueNotify = AutoWeighingSystem.UserControls3.BucketRealTimeValueNotify;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// 配料互锁
    /// </summary>
    public partial class ucManualInterfaceP4Ex : UserControl
    {
        /// <summary>
        /// Only MachineID is read from it, once in InitLoad, to fetch the channel rows that give
        /// each bucket its PLC bucket number and area number.
        /// </summary>
        private SystemSetting systemSetting;
        private IOPCServer IOPCServer;
        private Channel<Group<Item>> IDeviceChannel;
        /// <summary>
        /// Compared as a string. "1" selects the MS_HelixManualMode group and handles 1–36 in the
        /// suction-setting callback. Any other value selects AS_HelixManualMode and handles 37–72.
        /// It is also compared with each row's ChannelType in ShowBucektMS.
        /// </summary>
        private string ScaleNo = string.Empty;
        /// <summary>
        /// Every write in this control goes through this group, and its callback is
        /// DataChangeEventHandler. It stays null with the parameterless constructor, or when
        /// removing an existing group under the same key returns false. In either case each write
        /// path throws a NullReferenceException, which its catch logs.
        /// </summary>
        private IOPCGroup IOPCGroupManualP;
        /// <summary>
        /// Kept only so the suction-setting group is created with
        /// HelixSuctionSettingDataChangeEventHandler as its callback. Nothing in this control
        /// writes through it.
        /// </summary>
        private IOPCGroup IOPCGroupSettings;

        /// <summary>
        /// Supplied by the caller rather than created here. InitLoad binds it to both the scale and
        /// middle-scale weight displays, so both show the same object.
        /// </summary>
        private ScaleRealTimeNotify RealTimeValue;
        /// <summary>
        /// Holds one BucketRealTimeValueNotify per bucket, NO_01 to NO_12. The interlock checks
        /// enumerate its public properties by reflection and cast each value to
        /// BucketRealTimeValueNotify. So every public property of its type must be one of those and
        /// must not be null, or the check throws and shows the exception text.
        /// </summary>
        private BucketRealValueNotify BucketRealValue;
        /// <summary>
        /// Set from handle 40 in DataChangeEventHandler. It is the value inverted when the image
        /// tagged BlowdownValve is clicked.
        /// </summary>
        private FlagStateNotify DischargeFlagState;//放料状态
        /// <summary>
        /// Set from handle 41 in DataChangeEventHandler. It is the value inverted when the image
        /// tagged RelayTankBlowdownValve is clicked.
        /// </summary>
        private FlagStateNotify MiddleScaleDischargeFlagState;//中间仓放料状态
        /// <summary>
        /// Set from handle 13. OtherValve_MouseLeftButtonDown inverts it for tag 13 and writes the
        /// result to the same handle.
        /// </summary>
        private FlagStateNotify LowSpeedFlagState;
        /// <summary>
        /// Set from handle 37. The next two flags follow the same pattern with handles 38 and 39,
        /// which are also the tags OtherValve_MouseLeftButtonDown toggles.
        /// </summary>
        private FlagStateNotify ManualSuction_01_FlagState;
        private FlagStateNotify ManualSuction_02_FlagState;
        private FlagStateNotify ManualSuction_03_FlagState;
        /// <summary>
        /// Set in InitLoad from ScaleNo and reused by Closed to rebuild the same group key. It
        /// stays empty if InitLoad never ran.
        /// </summary>
        private string DeviceGroupName = string.Empty;

        #region Session
        /// <summary>
        /// Used once in InitLoad to query the machine's channel rows. Its result feeds
        /// ShowBucektMS.
        /// </summary>
        B_TanksConfig btc = new B_TanksConfig();
        #endregion

        /// <summary>
        /// Only binds the panel areas to fresh notify objects. It stores no server, channel,
        /// settings or scale number and never calls InitLoad, so no OPC group exists, nothing
        /// updates the bindings and every click path ends in a logged exception.
        /// </summary>
        public ucManualInterfaceP4Ex()
        {
            // Must run before any DataContext assignment, because WPF sets the named element
            // fields such as BucketGrid inside InitializeComponent.
            InitializeComponent();
            
            #region Bucket
            BucketRealValue = new BucketRealValueNotify();
            BucketGrid.DataContext = BucketRealValue;
            #endregion

            DischargeFlagState = new FlagStateNotify();
            MiddleScaleDischargeFlagState = new FlagStateNotify();
            LowSpeedFlagState = new FlagStateNotify();
            GridLowSpeed.DataContext = LowSpeedFlagState;
            imgBlowdownRelayTank.DataContext = DischargeFlagState;
            imgBlowdownWeighingTank.DataContext = MiddleScaleDischargeFlagState;
            ManualSuction_01_FlagState = new FlagStateNotify();
            ManualSuction_01Grid.DataContext = ManualSuction_01_FlagState;
            ManualSuction_02_FlagState = new FlagStateNotify();
            ManualSuction_02Grid.DataContext = ManualSuction_02_FlagState;
            ManualSuction_03_FlagState = new FlagStateNotify();
            ManualSuction_03Grid.DataContext = ManualSuction_03_FlagState;
        }

        /// <summary>
        /// The notify objects are created and bound, and the injected references stored, before
        /// InitLoad. InitLoad reads IOPCServer, IDeviceChannel, systemSetting and ScaleNo, and the
        /// groups it creates route their values into these objects.
        /// </summary>
        public ucManualInterfaceP4Ex(IOPCServer IOPCServer, Channel<Group<Item>> IDeviceChannel,
            SystemSetting systemSetting, ScaleRealTimeNotify RealTimeValue, string scaleNo)
        {
            InitializeComponent();
            #region 实时数据
            BucketRealValue = new BucketRealValueNotify();
            // BucketGrid gets the same BucketRealValue instance that the callbacks update and the
            // click handlers read. The bucket tiles therefore show the values those methods use
            // for their checks.
            BucketGrid.DataContext = BucketRealValue;
            #endregion

            DischargeFlagState = new FlagStateNotify();
            MiddleScaleDischargeFlagState = new FlagStateNotify();//中间秤料仓放料
            // Handle 41 lands in MiddleScaleDischargeFlagState and handle 40 in
            // DischargeFlagState. With these bindings the relay-tank image follows handle 41 and
            // the weighing-tank image follows handle 40.
            imgBlowdownRelayTank.DataContext = MiddleScaleDischargeFlagState;//中间秤料仓放料
            imgBlowdownWeighingTank.DataContext = DischargeFlagState;//秤仓料仓放料
            LowSpeedFlagState = new FlagStateNotify();
            GridLowSpeed.DataContext = LowSpeedFlagState;
            ManualSuction_01_FlagState = new FlagStateNotify();
            ManualSuction_01Grid.DataContext = ManualSuction_01_FlagState;
            ManualSuction_02_FlagState = new FlagStateNotify();
            ManualSuction_02Grid.DataContext = ManualSuction_02_FlagState;
            ManualSuction_03_FlagState = new FlagStateNotify();
            ManualSuction_03Grid.DataContext = ManualSuction_03_FlagState;
            

            this.IOPCServer = IOPCServer;
            this.IDeviceChannel = IDeviceChannel;
            this.systemSetting = systemSetting;
            this.ScaleNo = scaleNo;
            this.RealTimeValue = RealTimeValue;
            // Runs last, so ScaleNo and the injected references are already set when the group
            // name and handle range are chosen.
            InitLoad();
        }

        /// <summary>
        /// Binds the weight displays, rebuilds the two OPC groups and fills bucket numbers from the
        /// database, in that order. Any exception, whether from the server calls or the query, is
        /// logged and skips the remaining steps. For example, if creating the manual-mode group
        /// throws, the suction group is not built and ShowBucektMS never runs.
        /// </summary>
        private void InitLoad()
        {
            try
            {
                this.ScaleValue.DataContext = this.RealTimeValue;
                middleScaleValue.DataContext = RealTimeValue;
                // For example, ScaleNo "1" gives MS_HelixManualMode, and any other string, such as
                // "2" or an empty string, gives AS_HelixManualMode.
                DeviceGroupName = ScaleNo == "1" ? "MS_HelixManualMode" : "AS_HelixManualMode";
                #region 调料螺旋
                // If a group already exists under this key, it is removed first, so that the group
                // created afterward carries this instance's DataChangeEventHandler. The existence
                // check and removal use the channel name, an underscore and the group name.
                // CreateGroup receives the channel and the bare group name. If RemoveGroup returns
                // false, nothing is created and IOPCGroupManualP stays null.
                if (IOPCServer.ExistGroup(this.IDeviceChannel.Name + "_" + DeviceGroupName))
                {
                    if (IOPCServer.RemoveGroup(this.IDeviceChannel.Name + "_" + DeviceGroupName))
                    {
                        IOPCGroupManualP = IOPCServer.CreateGroup(this.IDeviceChannel, DeviceGroupName, DataChangeEventHandler);
                    }
                }
                else
                {
                    IOPCGroupManualP = IOPCServer.CreateGroup(this.IDeviceChannel, DeviceGroupName, DataChangeEventHandler);
                }
                #endregion
                #region 调料螺旋吸风阀
                // The key for this group does not depend on ScaleNo. Controls for either scale on
                // the same channel therefore use the same key, and creating one here removes the
                // group under that key first. As above, a false result from RemoveGroup leaves
                // IOPCGroupSettings null.
                if (IOPCServer.ExistGroup(this.IDeviceChannel.Name + "_HelixSuctionSetting"))
                {
                    if (IOPCServer.RemoveGroup(this.IDeviceChannel.Name + "_HelixSuctionSetting"))
                    {
                        IOPCGroupSettings = IOPCServer.CreateGroup(this.IDeviceChannel, "HelixSuctionSetting", HelixSuctionSettingDataChangeEventHandler);
                    }
                }
                else
                {
                    IOPCGroupSettings = IOPCServer.CreateGroup(this.IDeviceChannel, "HelixSuctionSetting", HelixSuctionSettingDataChangeEventHandler);
                }
                #endregion
                // The rows give each bucket slot the PLCBucketNo and AreaNo that
                // AbsorbingMaterialValve_MouseLeftButtonDown later writes to handles 71 and 72.
                DataSet ds = btc.GetMachineChannels(systemSetting.MachineID);
                ShowBucektMS(ds);
                
            }
            catch (Exception ex)
            {
                // Logged only. The control remains, with whatever bindings and groups were set up
                // before the failure.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }

        /// <summary>
        /// Reads only table 0. A row applies when its ChannelType text equals ScaleNo, and its
        /// ChannelNo picks bucket slot 1–12; other numbers are ignored. For example, with ScaleNo
        /// "1", a row with ChannelType "1", ChannelNo "3", PLCBucketNo "7" and AreaNo "2" sets
        /// NO_03 to 7 and 2. A null DataSet or an empty table leaves every slot unchanged.
        /// </summary>
        private void ShowBucektMS(DataSet ds)
        {
            try
            {
                // Tables.Count > 0 does not guarantee any rows. An empty table just skips the loop
                // and leaves the slots at their initial values.
                if ((ds != null && ds.Tables != null && ds.Tables.Count > 0))
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // The == comparison on strings is ordinal and exact. A ChannelType of "01"
                        // or " 1" does not match ScaleNo "1", and that row is skipped.
                        if (ds.Tables[0].Rows[i]["ChannelType"].ToString() == ScaleNo)
                        {
                            // A DBNull cell becomes an empty string, and int.Parse throws on it or
                            // on any non-numeric text. The catch then logs the error and drops the
                            // remaining rows, but keeps the slots already filled. If two matching
                            // rows share a ChannelNo, the later one overwrites the earlier.
                            int num = int.Parse(ds.Tables[0].Rows[i]["ChannelNo"].ToString());
                            switch (num)
                            {
                                case 1:
                                    // Both numbers are stored as ints on the slot. They are later
                                    // sent, unchanged, to handles 71 (PLCBucketNo) and 72 (AreaNo)
                                    // whenever that bucket's suction valve is toggled.
                                    BucketRealValue.BucketRealTimeValueNotify_NO_01.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                    BucketRealValue.BucketRealTimeValueNotify_NO_01.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                    break;
                                case 2:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_02.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                    BucketRealValue.BucketRealTimeValueNotify_NO_02.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                    break;
                                case 3:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_03.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                    BucketRealValue.BucketRealTimeValueNotify_NO_03.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                    break;
                                case 4:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_04.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                    BucketRealValue.BucketRealTimeValueNotify_NO_04.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                    break;
                                case 5:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_05.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                    BucketRealValue.BucketRealTimeValueNotify_NO_05.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                    break;
                                case 6:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_06.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                    BucketRealValue.BucketRealTimeValueNotify_NO_06.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                    break;
                                case 7:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_07.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                    BucketRealValue.BucketRealTimeValueNotify_NO_07.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                    break;
                                case 8:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_08.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                    BucketRealValue.BucketRealTimeValueNotify_NO_08.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                    break;
                                case 9:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_09.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                    BucketRealValue.BucketRealTimeValueNotify_NO_09.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                    break;
                                case 10:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_10.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                    BucketRealValue.BucketRealTimeValueNotify_NO_10.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                    break;
                                case 11:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_11.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                    BucketRealValue.BucketRealTimeValueNotify_NO_11.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                    break;
                                case 12:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_12.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                    BucketRealValue.BucketRealTimeValueNotify_NO_12.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }

        /// <summary>
        /// 调料螺旋吸风阀参数设置点位变化
        /// </summary>
        /// <param name="subscriptionHandle"></param>
        /// <param name="requestHandle"></param>
        /// <param name="values"></param>
        private void HelixSuctionSettingDataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            // Each ClientHandle encodes a bucket and a suction valve. Within a block of 36
            // handles, bucket = (h − 1) mod 12 + 1 and valve = (h − 1) div 12 + 1. Scale "1" reads
            // handles 1–36, and any other ScaleNo reads 37–72, the same layout shifted by 36. For
            // example, handle 14 on scale "1" and handle 50 elsewhere both set
            // NO_02.AbsorbingMaterialValveSetting_02. Handles outside the active block are
            // ignored.
            try
            {
                // A null batch is skipped. An exception on one item ends processing of the rest of
                // that batch and is logged, so later items in the batch keep their previous
                // values.
                if (values != null)
                {
                    foreach (Item item in values)
                    {
                        #region 左右秤触发
                        if (ScaleNo == "1")
                        {
                            //1   调料1 # 螺旋吸料阀1设置： 0 未设置   1 设置
                            //2   调料2 # 螺旋吸料阀1设置： 0 未设置   1 设置
                            //3   调料3 # 螺旋吸料阀1设置： 0 未设置   1 设置
                            //4   调料4 # 螺旋吸料阀1设置： 0 未设置   1 设置
                            //5   调料5 # 螺旋吸料阀1设置： 0 未设置   1 设置
                            //6   调料6 # 螺旋吸料阀1设置： 0 未设置   1 设置
                            //7   调料7 # 螺旋吸料阀1设置： 0 未设置   1 设置
                            //8   调料8 # 螺旋吸料阀1设置： 0 未设置   1 设置
                            //9   调料9 # 螺旋吸料阀1设置： 0 未设置   1 设置
                            //10  调料10# 螺旋吸料阀1设置： 0 未设置   1 设置
                            //11  调料11# 螺旋吸料阀1设置： 0 未设置   1 设置
                            //12  调料12# 螺旋吸料阀1设置： 0 未设置   1 设置

                            //13  调料1 吸风阀2 设置： 0 未设置   1 设置
                            //14  调料2 吸风阀2 设置： 0 未设置   1 设置
                            //15  调料3 吸风阀2 设置： 0 未设置   1 设置
                            //16  调料4 吸风阀2 设置： 0 未设置   1 设置
                            //17  调料5 吸风阀2 设置： 0 未设置   1 设置
                            //18  调料6 吸风阀2 设置： 0 未设置   1 设置
                            //19  调料7 吸风阀2 设置： 0 未设置   1 设置
                            //20  调料8 吸风阀2 设置： 0 未设置   1 设置
                            //21  调料9 吸风阀2 设置： 0 未设置   1 设置
                            //22  调料10吸风阀2 设置： 0 未设置   1 设置
                            //23  调料11吸风阀2 设置： 0 未设置   1 设置
                            //24  调料12吸风阀2 设置： 0 未设置   1 设置

                            //25  调料1 吸风阀3 设置： 0 未设置   1 设置
                            //26  调料2 吸风阀3 设置： 0 未设置   1 设置
                            //27  调料3 吸风阀3 设置： 0 未设置   1 设置
                            //28  调料4 吸风阀3 设置： 0 未设置   1 设置
                            //29  调料5 吸风阀3 设置： 0 未设置   1 设置
                            //30  调料6 吸风阀3 设置： 0 未设置   1 设置
                            //31  调料7 吸风阀3 设置： 0 未设置   1 设置
                            //32  调料8 吸风阀3 设置： 0 未设置   1 设置
                            //33  调料9 吸风阀3 设置： 0 未设置   1 设置
                            //34  调料10吸风阀3 设置： 0 未设置   1 设置
                            //35  调料11吸风阀3 设置： 0 未设置   1 设置
                            //36  调料12吸风阀3 设置： 0 未设置   1 设置
                            switch (item.ClientHandle)
                            {
                                case 1:
                                    // These three setting flags per bucket decide which valve
                                    // group AbsorbingMaterialValve_MouseLeftButtonDown checks for
                                    // conflicts before it opens a suction valve.
                                    BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 2:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 3:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 4:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 5:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 6:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 7:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 8:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 9:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 10:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 11:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 12:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 13:
                                    // Second block, handles 13–24: the same buckets 1–12 in order,
                                    // now for valve setting 2. For example, 13 − 12 = 1 gives
                                    // NO_01.
                                    BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 14:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 15:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 16:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 17:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 18:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 19:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 20:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 21:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 22:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 23:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 24:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 25:
                                    // Third block, handles 25–36, for valve setting 3. For
                                    // example, 36 gives (36 − 1) mod 12 + 1 = 12, so NO_12.
                                    BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 26:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 27:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 28:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 29:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 30:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 31:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 32:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 33:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 34:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 35:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 36:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                default:
                                    break;
                            }
                        }
                        #endregion
                        #region 总控触发
                        else
                        {
                            switch (item.ClientHandle)
                            {
                                // Handles 37–72 carry the same bucket and valve pairs as 1–36,
                                // offset by 36. For example, 37 sets NO_01 setting 1, 49 sets
                                // NO_01 setting 2 and 61 sets NO_01 setting 3.
                                case 37:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 38:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 39:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 40:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 41:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 42:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 43:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 44:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 45:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 46:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 47:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 48:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValveSetting_01 = item.BooleanValue;
                                    break;
                                case 49:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 50:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 51:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 52:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 53:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 54:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 55:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 56:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                    case 57:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 58:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 59:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                case 60:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValveSetting_02 = item.BooleanValue;
                                    break;
                                    case 61:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 62:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 63:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 64:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 65:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 66:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 67:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 68:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 69:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 70:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 71:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                case 72:
                                    BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValveSetting_03 = item.BooleanValue;
                                    break;
                                default:
                                    break;
                            }
                        }
                        #endregion
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }

        /// <summary>
        /// Copies state from the manual-mode group into the bound objects by ClientHandle. The
        /// click handlers write the same numbers: bucket n's high speed is handle n, its vibration
        /// n + 24 and its suction valve n + 50. Low speed is 13 and the three helix switches are
        /// 37–39. Handles 40 and 41 are only read here. Handles 14–24, 42–50 and anything above 62
        /// fall to default and change nothing.
        /// </summary>
        private void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            try
            {
                // A null batch is skipped. An exception on any item aborts the rest of the batch
                // and is logged.
                if (values != null)
                {
                    foreach (Item item in values)
                    {
                        switch (item.ClientHandle)
                        {
                            #region 调料高速
                            //1	1#料仓高速运行（运行时，无应答） 0 关闭  1 开启
                            //2	2#料仓高速运行
                            //3	3#料仓高速运行
                            //4	4#料仓高速运行                                                                                                                
                            //5	5#料仓高速运行                                                                                                                
                            //6	6#料仓高速运行                                                                                                                
                            //7	7#料仓高速运行                                                                                                                
                            //8	8#料仓高速运行                                                                                                                
                            //9	9#料仓高速运行                                                                                                                
                            //10 10#料仓高速运行                                                                                                               
                            //11 11#料仓高速运行                                                                                                               
                            //12 12#料仓高速运行                                                                                                               

                            //13 低速运行 开启低速启动时，主机在启动指令列表中，检查是否有高速启动状态置”1“的命令或者控制开关， 有则弹 出”请先关闭其他启动的螺旋“的提示窗口  ,如果没有，则将再将开关置”1“
                            //25	1#料仓振动（只需写入）    0 不振动 1 振动
                            //26	2#料仓振动（只需写入）    
                            //27	3#料仓振动（只需写入）    
                            //28	4#料仓振动（只需写入）    
                            //29	5#料仓振动（只需写入）    
                            //30	6#料仓振动（只需写入）    
                            //31	7#料仓振动（只需写入）    
                            //32	8#料仓振动（只需写入）    
                            //33	9#料仓振动（只需写入）    
                            //34	10#料仓振动（只需写入）    
                            //35	11#料仓振动（只需写入）    
                            //36	12#料仓振动（只需写入）    
                            //1	1#料仓高速运行（运行时，无应答） 0 关闭  1 开启
                            case 1:
                                // In this control, HighSpeed is set only here. The high-speed
                                // interlock and the vibration check therefore act on the value the
                                // server last reported, not on the last click.
                                BucketRealValue.BucketRealTimeValueNotify_NO_01.HighSpeed = item.BooleanValue;
                                break;
                            case 2:
                                BucketRealValue.BucketRealTimeValueNotify_NO_02.HighSpeed = item.BooleanValue;
                                break;
                            case 3:
                                BucketRealValue.BucketRealTimeValueNotify_NO_03.HighSpeed = item.BooleanValue;
                                break;
                            case 4:
                                BucketRealValue.BucketRealTimeValueNotify_NO_04.HighSpeed = item.BooleanValue;
                                break;
                            case 5:
                                BucketRealValue.BucketRealTimeValueNotify_NO_05.HighSpeed = item.BooleanValue;
                                break;
                            case 6:
                                BucketRealValue.BucketRealTimeValueNotify_NO_06.HighSpeed = item.BooleanValue;
                                break;
                            case 7:
                                BucketRealValue.BucketRealTimeValueNotify_NO_07.HighSpeed = item.BooleanValue;
                                break;
                            case 8:
                                BucketRealValue.BucketRealTimeValueNotify_NO_08.HighSpeed = item.BooleanValue;
                                break;
                            case 9:
                                BucketRealValue.BucketRealTimeValueNotify_NO_09.HighSpeed = item.BooleanValue;
                                break;
                            case 10:
                                BucketRealValue.BucketRealTimeValueNotify_NO_10.HighSpeed = item.BooleanValue;
                                break;
                            case 11:
                                BucketRealValue.BucketRealTimeValueNotify_NO_11.HighSpeed = item.BooleanValue;
                                break;
                            case 12:
                                BucketRealValue.BucketRealTimeValueNotify_NO_12.HighSpeed = item.BooleanValue;
                                break;
                            #endregion

                            #region 低速运行 开启低速
                            case 13:
                                // This is the only place LowSpeedFlagState changes.
                                // OtherValve_MouseLeftButtonDown inverts it for tag 13, so a click
                                // is based on the last reported value.
                                LowSpeedFlagState.Value = item.BooleanValue;
                                break;
                            #endregion

                            #region 调料振动  1 - 12
                            case 25:
                                // Vibration is written as on only by Vibration_MouseLeftButtonDown
                                // while HighSpeed is true. HighSpeed_MouseLeftButtonDown writes it
                                // as off when high speed is switched off.
                                BucketRealValue.BucketRealTimeValueNotify_NO_01.Vibration = item.BooleanValue;
                                break;
                            case 26:
                                BucketRealValue.BucketRealTimeValueNotify_NO_02.Vibration = item.BooleanValue;
                                break;
                            case 27:
                                BucketRealValue.BucketRealTimeValueNotify_NO_03.Vibration = item.BooleanValue;
                                break;
                            case 28:
                                BucketRealValue.BucketRealTimeValueNotify_NO_04.Vibration = item.BooleanValue;
                                break;
                            case 29:
                                BucketRealValue.BucketRealTimeValueNotify_NO_05.Vibration = item.BooleanValue;
                                break;
                            case 30:
                                BucketRealValue.BucketRealTimeValueNotify_NO_06.Vibration = item.BooleanValue;
                                break;
                            case 31:
                                BucketRealValue.BucketRealTimeValueNotify_NO_07.Vibration = item.BooleanValue;
                                break;
                            case 32:
                                BucketRealValue.BucketRealTimeValueNotify_NO_08.Vibration = item.BooleanValue;
                                break;
                            case 33:
                                BucketRealValue.BucketRealTimeValueNotify_NO_09.Vibration = item.BooleanValue;
                                break;
                            case 34:
                                BucketRealValue.BucketRealTimeValueNotify_NO_10.Vibration = item.BooleanValue;
                                break;
                            case 35:
                                BucketRealValue.BucketRealTimeValueNotify_NO_11.Vibration = item.BooleanValue;
                                break;
                            case 36:
                                BucketRealValue.BucketRealTimeValueNotify_NO_12.Vibration = item.BooleanValue;
                                break;
                            #endregion

                            #region 螺旋控制开关 1 - 3
                            case 37:
                                // These three flags are what OtherValve_MouseLeftButtonDown
                                // inverts for tags 37, 38 and 39. Each click writes back to the
                                // handle the flag was read from.
                                ManualSuction_01_FlagState.Value = item.BooleanValue;
                                break;
                            case 38:
                                ManualSuction_02_FlagState.Value = item.BooleanValue;
                                break;
                            case 39:
                                ManualSuction_03_FlagState.Value = item.BooleanValue;
                                break;
                            #endregion

                            //40	秤仓料位放料阀状态（只需读取）  0 关闭  1 开启
                            //41	中间料位放料阀状态（只需读取）  0 关闭  1 开启
                            case 40:
                                // imgOtherValve_MouseLeftButtonDown inverts these two values and
                                // writes them by item name rather than by handle, so the item
                                // names in the group must match the image tags.
                                DischargeFlagState.Value = item.BooleanValue;
                                break;
                            case 41:
                                MiddleScaleDischargeFlagState.Value = item.BooleanValue;
                                break;

                            #region 吸风阀3
                            //51	1#料仓吸风阀状态          0 关闭  1 开启
                            //52	2#料仓吸风阀状态
                            //53	3#料仓吸风阀状态
                            //54	4#料仓吸风阀状态
                            //55	5#料仓吸风阀状态
                            //56	6#料仓吸风阀状态
                            //57	7#料仓吸风阀状态
                            //58	8#料仓吸风阀状态
                            //59	9#料仓吸风阀状态
                            //60	10#料仓吸风阀状态
                            //61	11#料仓吸风阀状态
                            //62	12#料仓吸风阀状态
                            case 51:
                                // AbsorbingMaterialValve is both the value inverted when bucket
                                // n's valve is clicked (written to n + 50) and the flag counted in
                                // the shared-valve conflict check across buckets.
                                BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValve = item.BooleanValue;
                                break;
                            case 52:
                                BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValve = item.BooleanValue;
                                break;
                            case 53:
                                BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValve = item.BooleanValue;
                                break;
                            case 54:
                                BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValve = item.BooleanValue;
                                break;
                            case 55:
                                BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValve = item.BooleanValue;
                                break;
                            case 56:
                                BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValve = item.BooleanValue;
                                break;
                            case 57:
                                BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValve = item.BooleanValue;
                                break;
                            case 58:
                                BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValve = item.BooleanValue;
                                break;
                            case 59:
                                BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValve = item.BooleanValue;
                                break;
                            case 60:
                                BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValve = item.BooleanValue;
                                break;
                            case 61:
                                BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValve = item.BooleanValue;
                                break;
                            case 62:
                                BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValve = item.BooleanValue;
                                break;
                            #endregion
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }

        /// <summary>
        /// 秤仓残料阀、中间仓残料阀
        /// 放料阀，中间仓放料阀状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgOtherValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked Image's Tag names the OPC item to write and chooses which flag to
            // invert. BlowdownValve uses DischargeFlagState (handle 40), and
            // RelayTankBlowdownValve uses MiddleScaleDischargeFlagState (handle 41). Any other tag
            // writes nothing. A null Tag makes ToString throw, and that error, like any other
            // raised here, is shown in a message box as well as logged.
            try
            {
                //秤仓残料阀、中间仓残料阀  
                Image img = (Image)sender;
                string Tag = img.Tag.ToString();
                switch (Tag)
                {
                    //放料阀
                    case "BlowdownValve":
                        // For example, if handle 40 was last reported as true, this writes false.
                        // The image then changes only once DataChangeEventHandler receives the new
                        // value.
                        WriteOtherValveStatus(Tag, !DischargeFlagState.Value);
                        break;
                    // 中间仓放料阀状态
                    case "RelayTankBlowdownValve":
                        WriteOtherValveStatus(Tag, !MiddleScaleDischargeFlagState.Value);
                        break;
                    default:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Only exceptions raised in this method reach the message box.
                // WriteOtherValveStatus catches and logs its own.
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }

        /// <summary>
        /// 控制弹窗开关值
        /// </summary>
        /// <param name="s"></param>
        /// <param name="b"></param>
        private void WriteOtherValveStatus(string s, bool b)
        {
            // Finds the first manual-mode item whose Name equals s, copies its ClientHandle,
            // DecimalDigit and Byte into a new Item and writes b to it. The match is by name, so
            // the image tags must equal item names in that group. With no match the list stays
            // empty, and AsyncWrite is still called with an empty array. Exceptions, including a
            // null group, are only logged.
            try
            {
                List<DeviceService.Device.Item> lst = new List<DeviceService.Device.Item>();
                foreach (Item item in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    if (item.Name == s)
                    {
                        // A new Item is built, so the group's listed item is not modified here.
                        // Only the handle, the two format fields and the new value are sent.
                        DeviceService.Device.Item itemValue = new DeviceService.Device.Item();
                        itemValue.ClientHandle = item.ClientHandle;
                        itemValue.DecimalDigit = item.DecimalDigit;
                        itemValue.Byte = item.Byte;
                        itemValue.Value = b;
                        lst.Add(itemValue);
                        break;
                    }
                }
                // The displayed flag is set only in DataChangeEventHandler. It keeps its old state
                // until the server reports the written value back.
                IOPCGroupManualP.AsyncWrite(lst.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }

        /// <summary>
        /// 将所有开关的状态复位为0
        /// </summary>
        public void OffButtonStatus()
        {
            // Writes the string "0" to every manual-mode item whose Byte is 0, in a single
            // AsyncWrite. Items with any other Byte are left as they are. It returns early only
            // when the group was never created. Closed does not clear IOPCGroupManualP, so after
            // Closed this check still passes. If no item has Byte 0, AsyncWrite still receives an
            // empty array.
            try
            {
                if (IOPCGroupManualP == null) return;
                List<DeviceService.Device.Item> lst = new List<DeviceService.Device.Item>();
                foreach (DeviceService.Device.Item item in IOPCGroupManualP.DeviceGroup.ListItems.Where(n => n.Byte == 0))
                {
                    DeviceService.Device.Item itemValue = new DeviceService.Device.Item();
                    itemValue.ClientHandle = item.ClientHandle;
                    itemValue.DecimalDigit = item.DecimalDigit;
                    itemValue.Byte = item.Byte;
                    // Unlike the click paths, which assign a bool, this assigns the string "0".
                    itemValue.Value = "0";
                    lst.Add(itemValue);
                }
                IOPCGroupManualP.AsyncWrite(lst.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }

        /// <summary>
        /// Unloaded triggers Closed, so the groups are removed whenever the control leaves the
        /// visual tree. InitLoad runs only from the constructor, so loading the same instance again
        /// does not recreate them.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Closed();
        }

        /// <summary>
        /// Removes both groups using the same keys InitLoad checked, each behind an ExistGroup
        /// test. A second call, or a call after the shared HelixSuctionSetting key is already gone,
        /// therefore removes nothing more. With the parameterless constructor IOPCServer is null,
        /// so the first call throws, and that is logged.
        /// </summary>
        public void Closed()
        {
            try
            {
                if (IOPCServer.ExistGroup(this.IDeviceChannel.Name + "_" + DeviceGroupName))
                {
                    IOPCServer.RemoveGroup(this.IDeviceChannel.Name + "_" + DeviceGroupName);
                }
                if (IOPCServer.ExistGroup(this.IDeviceChannel.Name + "_HelixSuctionSetting"))
                {
                    IOPCServer.RemoveGroup(this.IDeviceChannel.Name + "_HelixSuctionSetting");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }

        /// <summary>
        /// 高速运行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HighSpeed_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Grid's Tag is the bucket number 1–12 and also that bucket's high-speed handle.
            // Turning on is allowed only if no bucket is already in high speed. Turning off also
            // writes false to the vibration handle n + 24. For example, bucket 3 currently off
            // gives {3: true}, and currently on gives {3: false, 27: false}. A numeric Tag outside
            // 1–12 leaves the dictionary empty, so nothing is written.
            try
            {
                Grid grd = (Grid)sender;
                string Tag = grd.Tag.ToString();
                int num = int.Parse(Tag);
                bool b = false;
                Dictionary<int, object> dicValue = new Dictionary<int, object>();
                switch (num)
                {
                    case 1:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_01.HighSpeed;
                        dicValue.Add(num, b);
                        //关闭高速时，及时的关闭相应振动
                        if (!b)
                        {
                            // Keeps vibration tied to high speed: switching high speed off also
                            // clears handle n + 24. This matches the vibration click, which
                            // refuses to start vibration without high speed.
                            dicValue.Add(num + 24, false);
                        }
                        break;
                    case 2:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_02.HighSpeed;
                        dicValue.Add(num, b);
                        //关闭高速时，及时的关闭相应振动
                        if (!b)
                        {
                            dicValue.Add(num + 24, false);
                        }
                        break;
                    case 3:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_03.HighSpeed;
                        dicValue.Add(num, b);
                        //关闭高速时，及时的关闭相应振动
                        if (!b)
                        {
                            dicValue.Add(num + 24, false);
                        }
                        break;
                    case 4:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_04.HighSpeed;
                        dicValue.Add(num, b);
                        //关闭高速时，及时的关闭相应振动
                        if (!b)
                        {
                            dicValue.Add(num + 24, false);
                        }
                        break;
                    case 5:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_05.HighSpeed;
                        dicValue.Add(num, b);
                        //关闭高速时，及时的关闭相应振动
                        if (!b)
                        {
                            dicValue.Add(num + 24, false);
                        }
                        break;
                    case 6:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_06.HighSpeed;
                        dicValue.Add(num, b);
                        //关闭高速时，及时的关闭相应振动
                        if (!b)
                        {
                            dicValue.Add(num + 24, false);
                        }
                        break;
                    case 7:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_07.HighSpeed;
                        dicValue.Add(num, b);
                        //关闭高速时，及时的关闭相应振动
                        if (!b)
                        {
                            dicValue.Add(num + 24, false);
                        }
                        break;
                    case 8:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_08.HighSpeed;
                        dicValue.Add(num, b);
                        //关闭高速时，及时的关闭相应振动
                        if (!b)
                        {
                            dicValue.Add(num + 24, false);
                        }
                        break;
                    case 9:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_09.HighSpeed;
                        dicValue.Add(num, b);
                        //关闭高速时，及时的关闭相应振动
                        if (!b)
                        {
                            dicValue.Add(num + 24, false);
                        }
                        break;
                    case 10:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_10.HighSpeed;
                        dicValue.Add(num, b);
                        //关闭高速时，及时的关闭相应振动
                        if (!b)
                        {
                            dicValue.Add(num + 24, false);
                        }
                        break;
                    case 11:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_11.HighSpeed;
                        dicValue.Add(num, b);
                        //关闭高速时，及时的关闭相应振动
                        if (!b)
                        {
                            dicValue.Add(num + 24, false);
                        }
                        break;
                    case 12:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_12.HighSpeed;
                        dicValue.Add(num, b);
                        //关闭高速时，及时的关闭相应振动
                        if (!b)
                        {
                            dicValue.Add(num + 24, false);
                        }
                        break;
                    default:
                        break;
                }
                //开启时进行判断是否有其他料仓高速启动的状态
                if (b)
                {
                    // Counts buckets whose reported HighSpeed is already true, by reflecting over
                    // every public property of BucketRealValue. The clicked bucket is never
                    // counted, because b is true only when its own HighSpeed is false. For
                    // example, clicking bucket 5 while bucket 2 runs gives num1 = 1, so message
                    // M012 is shown and nothing is written. A start written but not yet reported
                    // back is not counted.
                    var pInfo = BucketRealValue.GetType();
                    var ps = pInfo.GetProperties();
                    int num1 = ps.Where(c => ((BucketRealTimeValueNotify)c.GetValue(this.BucketRealValue, null)).HighSpeed).Count();
                    if (num1 > 0)
                    {
                        // The built-in text is used only when FindResource returns null. Otherwise
                        // the resource M012 supplies the message.
                        string alert = System.Windows.Application.Current.FindResource("M012") == null ? "请先关闭其他启动的螺旋" : System.Windows.Application.Current.FindResource("M012").ToString();
                        MessageBox.Show(alert);
                        return;
                    }
                }
                // Reached when switching off, or when switching on with no other bucket in high
                // speed. WriteState sends only the handles the manual-mode group lists.
                WriteState(dicValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }

        /// <summary>
        /// 吸风阀
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AbsorbingMaterialValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Grid's Tag is the bucket number n. The valve toggles through handle n + 50, and
            // every toggle also sends the bucket's AreaNo to handle 72 and its PLCBucketNo to
            // handle 71. index records the first true setting flag, checked in the order 1, 2, 3.
            // For example, bucket 4 off with only setting 2 true gives index 2 and {54: true, 72:
            // AreaNo, 71: PLCBucketNo}.
            try
            {
                Grid grd = (Grid)sender;
                string Tag = grd.Tag.ToString();
                int num = int.Parse(Tag);
                bool b = false;
                Dictionary<int, object> dicValue = new Dictionary<int, object>();
                int index = 0;
                switch (num)
                {
                    case 1:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValve;
                        // If more than one setting flag is true, only the lowest-numbered one is
                        // used for the conflict check. If none is true, index stays 0 and the
                        // check below counts nothing, so opening proceeds.
                        if (BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValveSetting_01) {
                            index = 1;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValveSetting_02){
                            index = 2;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValveSetting_03){
                            index = 3;
                        }
                        dicValue.Add(num + 50, b);
                        // AreaNo and PLCBucketNo are sent for both opening and closing. For a
                        // bucket that had no matching row in ShowBucektMS, they are whatever the
                        // notify object held from construction.
                        dicValue.Add(72, BucketRealValue.BucketRealTimeValueNotify_NO_01.AreaNo);
                        dicValue.Add(71, BucketRealValue.BucketRealTimeValueNotify_NO_01.PLCBucketNo);
                        break;
                    case 2:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValve;
                        if (BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValveSetting_01) {
                            index = 1;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValveSetting_02){
                            index = 2;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValveSetting_03){
                            index = 3;
                        }
                        dicValue.Add(num + 50, b);
                        dicValue.Add(72, BucketRealValue.BucketRealTimeValueNotify_NO_02.AreaNo);
                        dicValue.Add(71, BucketRealValue.BucketRealTimeValueNotify_NO_02.PLCBucketNo);
                        break;
                    case 3:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValve;
                        if (BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValveSetting_01) {
                            index = 1;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValveSetting_02){
                            index = 2;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValveSetting_03){
                            index = 3;
                        }
                        dicValue.Add(num + 50, b);
                        dicValue.Add(72, BucketRealValue.BucketRealTimeValueNotify_NO_03.AreaNo);
                        dicValue.Add(71, BucketRealValue.BucketRealTimeValueNotify_NO_03.PLCBucketNo);
                        break;
                    case 4:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValve;
                        if (BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValveSetting_01) {
                            index = 1;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValveSetting_02){
                            index = 2;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValveSetting_03){
                            index = 3;
                        }
                        dicValue.Add(num + 50, b);
                        dicValue.Add(72, BucketRealValue.BucketRealTimeValueNotify_NO_04.AreaNo);
                        dicValue.Add(71, BucketRealValue.BucketRealTimeValueNotify_NO_04.PLCBucketNo);
                        break;
                    case 5:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValve;
                        if (BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValveSetting_01) {
                            index = 1;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValveSetting_02){
                            index = 2;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValveSetting_03){
                            index = 3;
                        }
                        dicValue.Add(num + 50, b);
                        dicValue.Add(72, BucketRealValue.BucketRealTimeValueNotify_NO_05.AreaNo);
                        dicValue.Add(71, BucketRealValue.BucketRealTimeValueNotify_NO_05.PLCBucketNo);
                        break;
                    case 6:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValve;
                        if (BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValveSetting_01) {
                            index = 1;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValveSetting_02){
                            index = 2;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValveSetting_03){
                            index = 3;
                        }
                        dicValue.Add(num + 50, b);
                        dicValue.Add(72, BucketRealValue.BucketRealTimeValueNotify_NO_06.AreaNo);
                        dicValue.Add(71, BucketRealValue.BucketRealTimeValueNotify_NO_06.PLCBucketNo);
                        break;
                    case 7:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValve;
                        if (BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValveSetting_01) {
                            index = 1;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValveSetting_02){
                            index = 2;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValveSetting_03){
                            index = 3;
                        }
                        dicValue.Add(num + 50, b);
                        dicValue.Add(72, BucketRealValue.BucketRealTimeValueNotify_NO_07.AreaNo);
                        dicValue.Add(71, BucketRealValue.BucketRealTimeValueNotify_NO_07.PLCBucketNo);
                        break;
                    case 8:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValve;
                        if (BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValveSetting_01) {
                            index = 1;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValveSetting_02){
                            index = 2;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValveSetting_03){
                            index = 3;
                        }
                        dicValue.Add(num + 50, b);
                        dicValue.Add(72, BucketRealValue.BucketRealTimeValueNotify_NO_08.AreaNo);
                        dicValue.Add(71, BucketRealValue.BucketRealTimeValueNotify_NO_08.PLCBucketNo);
                        break;
                    case 9:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValve;
                        if (BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValveSetting_01) {
                            index = 1;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValveSetting_02){
                            index = 2;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValveSetting_03){
                            index = 3;
                        }
                        dicValue.Add(num + 50, b);
                        dicValue.Add(72, BucketRealValue.BucketRealTimeValueNotify_NO_09.AreaNo);
                        dicValue.Add(71, BucketRealValue.BucketRealTimeValueNotify_NO_09.PLCBucketNo);
                        break;
                    case 10:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValve;
                        if (BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValveSetting_01) {
                            index = 1;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValveSetting_02){
                            index = 2;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValveSetting_03){
                            index = 3;
                        }
                        dicValue.Add(num + 50, b);
                        dicValue.Add(72, BucketRealValue.BucketRealTimeValueNotify_NO_10.AreaNo);
                        dicValue.Add(71, BucketRealValue.BucketRealTimeValueNotify_NO_10.PLCBucketNo);
                        break;
                    case 11:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValve;
                        if (BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValveSetting_01) {
                            index = 1;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValveSetting_02){
                            index = 2;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValveSetting_03){
                            index = 3;
                        }
                        dicValue.Add(num + 50, b);
                        dicValue.Add(72, BucketRealValue.BucketRealTimeValueNotify_NO_11.AreaNo);
                        dicValue.Add(71, BucketRealValue.BucketRealTimeValueNotify_NO_11.PLCBucketNo);
                        break;
                    case 12:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValve;
                        if (BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValveSetting_01) {
                            index = 1;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValveSetting_02){
                            index = 2;
                        } else if (BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValveSetting_03){
                            index = 3;
                        }
                        dicValue.Add(num + 50, b);
                        dicValue.Add(72, BucketRealValue.BucketRealTimeValueNotify_NO_12.AreaNo);
                        dicValue.Add(71, BucketRealValue.BucketRealTimeValueNotify_NO_12.PLCBucketNo);
                        break;
                    default:
                        break;
                }

                //开启时进行判断是否有高种或者低种的物料在使用同一吸风阀
                if (b)
                {
                    // Counts buckets whose valve is reported open and whose setting flag with the
                    // same number as index is true. The clicked bucket's valve is closed whenever
                    // b is true, so it is not counted. For example, clicking bucket 4 with index 2
                    // while bucket 9 is open with setting 2 gives num1 = 1, so message M024 is
                    // shown and nothing is written. If bucket 9 had only setting 3, num1 is 0 and
                    // the write goes ahead.
                    var pInfo = BucketRealValue.GetType();
                    var ps = pInfo.GetProperties();
                    int num1 = 0;
                    switch (index)
                    {
                        case 1:
                            num1 = ps.Where(c => ((BucketRealTimeValueNotify)c.GetValue(this.BucketRealValue, null)).AbsorbingMaterialValve && ((BucketRealTimeValueNotify)c.GetValue(this.BucketRealValue, null)).AbsorbingMaterialValveSetting_01).Count();
                            break;
                        case 2:
                            num1 = ps.Where(c => ((BucketRealTimeValueNotify)c.GetValue(this.BucketRealValue, null)).AbsorbingMaterialValve && ((BucketRealTimeValueNotify)c.GetValue(this.BucketRealValue, null)).AbsorbingMaterialValveSetting_02).Count();
                            break;
                        case 3:
                            num1 = ps.Where(c => ((BucketRealTimeValueNotify)c.GetValue(this.BucketRealValue, null)).AbsorbingMaterialValve && ((BucketRealTimeValueNotify)c.GetValue(this.BucketRealValue, null)).AbsorbingMaterialValveSetting_03).Count();
                            break;
                        default:
                            break;
                    }
                    if (num1 > 0)
                    {
                        // The built-in text is used only when FindResource returns null for M024.
                        // Closing a valve never reaches this check.
                        string alert = System.Windows.Application.Current.FindResource("M024") == null ? "请先关闭同一风机其他启动的吸风阀" : System.Windows.Application.Current.FindResource("M024").ToString();
                        MessageBox.Show(alert);
                        return;
                    }
                }

                // If handles 71 or 72 are not listed in the manual-mode group, WriteState drops
                // them and only the valve state is sent.
                WriteState(dicValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }

        /// <summary>
        /// 振动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Vibration_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Grid's Tag is the bucket number n, and the handle written is n + 24. Starting
            // vibration requires the bucket's reported HighSpeed to be true; stopping is always
            // written. For example, bucket 2 with HighSpeed false and Vibration false gives b
            // true, shows M005 and writes nothing. With HighSpeed true, it writes true to handle
            // 26.
            try
            {
                Grid grd = (Grid)sender;
                string Tag = grd.Tag.ToString();
                int num = int.Parse(Tag);
                bool b = false;
                bool hign = false;
                switch (num)
                {
                    case 1:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_01.Vibration;
                        hign = BucketRealValue.BucketRealTimeValueNotify_NO_01.HighSpeed;
                        break;
                    case 2:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_02.Vibration;
                        hign = BucketRealValue.BucketRealTimeValueNotify_NO_02.HighSpeed;
                        break;
                    case 3:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_03.Vibration;
                        hign = BucketRealValue.BucketRealTimeValueNotify_NO_03.HighSpeed;
                        break;
                    case 4:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_04.Vibration;
                        hign = BucketRealValue.BucketRealTimeValueNotify_NO_04.HighSpeed;
                        break;
                    case 5:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_05.Vibration;
                        hign = BucketRealValue.BucketRealTimeValueNotify_NO_05.HighSpeed;
                        break;
                    case 6:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_06.Vibration;
                        hign = BucketRealValue.BucketRealTimeValueNotify_NO_06.HighSpeed;
                        break;
                    case 7:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_07.Vibration;
                        hign = BucketRealValue.BucketRealTimeValueNotify_NO_07.HighSpeed;
                        break;
                    case 8:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_08.Vibration;
                        hign = BucketRealValue.BucketRealTimeValueNotify_NO_08.HighSpeed;
                        break;
                    case 9:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_09.Vibration;
                        hign = BucketRealValue.BucketRealTimeValueNotify_NO_09.HighSpeed;
                        break;
                    case 10:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_10.Vibration;
                        hign = BucketRealValue.BucketRealTimeValueNotify_NO_10.HighSpeed;
                        break;
                    case 11:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_11.Vibration;
                        hign = BucketRealValue.BucketRealTimeValueNotify_NO_11.HighSpeed;
                        break;
                    case 12:
                        b = !BucketRealValue.BucketRealTimeValueNotify_NO_12.Vibration;
                        hign = BucketRealValue.BucketRealTimeValueNotify_NO_12.HighSpeed;
                        break;
                    default:
                        break;
                }
                //当未启动高速的时候，不允许启动振动
                if (b)
                {
                    // Only starting is checked. A stop request passes straight through even while
                    // high speed is off, so a leftover vibration can always be cleared.
                    if (!hign)
                    {
                        string alert = System.Windows.Application.Current.FindResource("M005") == null ? "请选启动螺旋" : System.Windows.Application.Current.FindResource("M005").ToString();
                        MessageBox.Show(alert);
                        return;
                    }
                }
                // Maps bucket n to its vibration handle, for example bucket 12 to 36, which is the
                // handle DataChangeEventHandler reads into Vibration. For a numeric Tag outside
                // 1–12, b stays false and false goes to that handle if the group lists it.
                WriteIntakeValveStatus(num + 24, b);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }

        /// <summary>
        /// 开启调料螺旋高速，振动，吸风阀
        /// </summary>
        /// <param name="i"></param>
        /// <param name="b"></param>
        private void WriteIntakeValveStatus(int i, bool b)
        {
            // Writes b to the first manual-mode item whose ClientHandle equals i, keeping that
            // item's DecimalDigit and Byte. The vibration click and OtherValve_MouseLeftButtonDown
            // use it, and each changes a single handle. If no item has handle i, AsyncWrite is
            // still called with an empty array. Exceptions, including a null IOPCGroupManualP, are
            // logged but not shown.
            try
            {
                List<DeviceService.Device.Item> lst = new List<DeviceService.Device.Item>();
                foreach (Item item in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    // The loop stops at the first match, so if two items share a handle, only the
                    // earlier one in ListItems is written.
                    if (item.ClientHandle == i)
                    {
                        DeviceService.Device.Item itemValue = new DeviceService.Device.Item();
                        itemValue.ClientHandle = item.ClientHandle;
                        itemValue.DecimalDigit = item.DecimalDigit;
                        itemValue.Byte = item.Byte;
                        itemValue.Value = b;
                        lst.Add(itemValue);
                        break;
                    }
                }
                // As with the other writes, the bound flag moves only when the server reports the
                // change through DataChangeEventHandler.
                IOPCGroupManualP.AsyncWrite(lst.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }

        /// <summary>
        /// 写料仓高速运行  
        /// 吸风阀的状态                       
        /// </summary>
        /// <param name="dicValue"></param>
        private void WriteState(Dictionary<int, object> dicValue)
        {
            // Builds one write entry for each group item whose ClientHandle is a key of dicValue.
            // Entries follow the group's item order, not the dictionary's, and keys without a
            // matching item are dropped. Nothing is sent when no key matches. For example, {3:
            // false, 27: false} with both handles listed gives two entries in one AsyncWrite. If
            // 27 were missing, only handle 3 would be written.
            try
            {
                List<DeviceService.Device.Item> lst = new List<DeviceService.Device.Item>();
                foreach (Item item in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    foreach (int num in dicValue.Keys)
                    {
                        // Dictionary keys are unique, so the break only ends the key scan early.
                        // Each item still produces at most one entry.
                        if (num == item.ClientHandle)
                        {
                            DeviceService.Device.Item itemValue = new DeviceService.Device.Item();
                            itemValue.ClientHandle = item.ClientHandle;
                            itemValue.Byte = item.Byte;
                            itemValue.DecimalDigit = item.DecimalDigit;
                            // Value takes the object from the dictionary as the caller boxed it.
                            // So bool states and the int AreaNo and PLCBucketNo values go out with
                            // their own types in the same write.
                            itemValue.Value = dicValue[num];//值
                            lst.Add(itemValue);
                            break;
                        }
                    }
                }
                if (lst.Count > 0)
                {
                    IOPCGroupManualP.AsyncWrite(lst.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }

        /// <summary>
        /// The Grid's Tag is itself the handle. Tag 13 toggles low speed, and 37–39 toggle the
        /// three helix switches; each inverts the flag DataChangeEventHandler last set. For
        /// example, tag 38 with ManualSuction_02_FlagState true writes false to handle 38. Any
        /// other numeric tag leaves b false and writes false to that handle if the group lists it.
        /// No interlock is applied on this path.
        /// </summary>
        private void OtherValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Grid grd = (Grid)sender;
                string Tag = grd.Tag.ToString();
                int num = int.Parse(Tag);
                bool b = false;
                switch (num)
                {
                    case 13:
                        b = !LowSpeedFlagState.Value;
                        break;
                    case 37:
                        b = !ManualSuction_01_FlagState.Value;
                        break;
                    case 38:
                        b = !ManualSuction_02_FlagState.Value;
                        break;
                    case 39:
                        b = !ManualSuction_03_FlagState.Value;
                        break;
                    default:
                        break;
                }
                // A single handle is written, so WriteIntakeValveStatus is used instead of
                // WriteState. A handle missing from the group results in an empty AsyncWrite.
                WriteIntakeValveStatus(num, b);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeigh);
            }
        }
    }
}
