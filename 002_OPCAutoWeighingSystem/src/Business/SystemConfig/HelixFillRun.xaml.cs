/*
 * Shows and controls a two-line (M and A) suction feeding setup for one machine over OPC. On
 * construction it reads which hoppers are configured and fills the bound notify objects from that
 * read and from the machine's channel rows in a DataSet. It then subscribes to two OPC groups
 * whose data-change callbacks keep hopper mode, level, pause and suction state on screen. The M
 * and A FeederSettingNotify objects and ArrTankNotify are the shared state, and reflection over
 * their properties finds the BucketSettingNotify and TankNotify entries by number. Bucket numbers
 * are assigned first, and most later lookups depend on them; click handlers toggle a hopper's
 * current mode and send it through WriteState as an asynchronous write on the HelixFillRun group.
 */
namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    using AutoScale.BLL.AWS;
    using DeviceService;
    using DeviceService.Device;
    using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// HelixFillRun.xaml 的交互逻辑
    /// </summary>
    public partial class HelixFillRun : UserControl
    {
        /// <summary>
        /// 管道输送中的BLL方法调用类
        /// </summary>
        B_TanksConfig btc = new B_TanksConfig();

        /// <summary>
        /// OPC服务
        /// </summary>
        private IOPCServer IOPCServer = null;

        /// <summary>
        /// OPC设备通道，对应PLC设备
        /// </summary>
        private Channel<Group<Item>> IDeviceChannel = null;

        /// <summary>
        /// 手动模式下料斗和定量给料机状态 OPC组
        /// </summary>
        private IOPCGroup IOPCGroupManualP;

        /// <summary>
        /// 上料料斗配置 OPC组
        /// </summary>
        private IOPCGroup IOPCGroupSuctionSetting;

        /// <summary>
        /// 料仓状态 OPC组
        /// </summary>
        private IOPCGroup IOPCGroupHelixFillRunState;

        /// <summary>
        /// 用于给料机，料斗，水泵等的工控参数配置
        /// 根据系统配置不等数量的料斗等
        /// </summary>
        private FeederSettingNotify MFeederSettingNotify = new FeederSettingNotify();

        /// <summary>
        /// 用于给料机，料斗，水泵等的工控参数配置
        /// 根据系统配置不等数量的料斗等
        /// </summary>
        private FeederSettingNotify AFeederSettingNotify = new FeederSettingNotify();

        /// <summary>
        /// 系统配置
        /// </summary>
        private SystemSetting systemSetting;

        /// <summary>
        /// 吸送料斗编号集合
        /// </summary>
        private int[] MSuctionBucketNo = new int[3];

        /// <summary>
        /// 吸送料斗编号集合
        /// </summary>
        private int[] ASuctionBucketNo = new int[3];

        /// <summary>
        /// 料仓显示信息
        /// </summary>
        private ArrTankNotify ArrTankNotify = new ArrTankNotify();

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public HelixFillRun()
        {
            // Only builds the XAML tree: no data contexts are set and no OPC groups are created,
            // so the control shows static content and receives no updates.
            InitializeComponent();
        }



        /// <summary>
        /// 重载构造函数
        /// </summary>
        /// <param name="systemSetting">系统配置</param>
        public HelixFillRun(SystemSetting systemSetting)
        {
            InitializeComponent();

            // Must be stored before InitLoaded runs, because InitLoaded reads MachineID from it to
            // pick the device channel and to load the channel rows.
            this.systemSetting = systemSetting;

            // Runs after InitializeComponent because it assigns data contexts and row heights on
            // GridM, GridA, GridTank and GridBody, which exist only once the XAML is loaded.
            InitLoaded();
        }

        /// <summary>
        /// 初始化加载
        /// </summary>
        private void InitLoaded()
        {
            // Performs the whole setup in a fixed order: bind notify objects, find the channel,
            // read the suction settings into bucket slots, fill slots and tanks from the DataSet,
            // then create the two subscribed groups. One try covers all steps, so an exception
            // stops every later step; for example, a failure while reading the settings leaves
            // both callback groups uncreated.
            try
            {
                // Handles 41-43 and 51-53 are the same numbers DataChangeEventHandler switches on
                // to update BucketSetting_1..3 of the M and A objects, so these values and the
                // cases there must change together.
                MFeederSettingNotify.ClientHandle_1 = 41;
                MFeederSettingNotify.ClientHandle_2 = 42;
                MFeederSettingNotify.ClientHandle_3 = 43;
                MFeederSettingNotify.FillNo_1 = 1;
                MFeederSettingNotify.FillNo_2 = 2;
                MFeederSettingNotify.FillNo_3 = 3;
                AFeederSettingNotify.ClientHandle_1 = 51;
                AFeederSettingNotify.ClientHandle_2 = 52;
                AFeederSettingNotify.ClientHandle_3 = 53;
                AFeederSettingNotify.FillNo_1 = 1;
                AFeederSettingNotify.FillNo_2 = 2;
                AFeederSettingNotify.FillNo_3 = 3;
                // GridM binds to the M line and GridA to the A line; callbacks later change
                // properties on these same instances rather than replacing them, so the bindings
                // stay attached.
                this.GridM.DataContext = MFeederSettingNotify;
                this.GridA.DataContext = AFeederSettingNotify;


                // ArrTankNotify is the tank row display; ShowTanksMS and ShowBucketSuctionState
                // write into its TankNotify properties.
                this.GridTank.DataContext = ArrTankNotify;

                // The server object is shared program-wide through OPCSystemSetting; this control
                // creates and removes groups on it but does not own it.
                IOPCServer = OPCSystemSetting.IOPCServer;//获取Opc服务对象

                //获取手动的设备子项
                IDeviceChannel = OPCSystemSetting.IDeviceService.ListItems.Where(line => line.LineNo == systemSetting.MachineID.ToString()).FirstOrDefault();

                // Starts empty so that, if the existing settings group cannot be removed and no
                // read takes place, the Count check below skips ShowTanksMS.
                int[] ILsSuckBucketNo = new int[0];

                // A group with the channel-prefixed name may remain from an earlier instance of
                // this control; it is removed before a new one is created. If RemoveGroup returns
                // false nothing is created, and IOPCGroupSuctionSetting keeps its previous value.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_HelixSuctionSetting"))
                {
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_HelixSuctionSetting"))
                    {
                        IOPCGroupSuctionSetting = this.IOPCServer.CreateGroup(IDeviceChannel, "HelixSuctionSetting", null);
                        // The read is synchronous, so the bucket slots and collapsed rows are set
                        // before ShowBucektMS runs below, which matches DataSet rows to those
                        // slots by BucketNo.
                        Item[] itemValues = IOPCGroupSuctionSetting.SyncRead(null);
                        ILsSuckBucketNo = IOPCGroupSuctionSettingSyncReadComplete(itemValues);
                    }
                }
                else
                {
                    IOPCGroupSuctionSetting = this.IOPCServer.CreateGroup(IDeviceChannel, "HelixSuctionSetting", null);
                    Item[] itemValues = IOPCGroupSuctionSetting.SyncRead(null);
                    ILsSuckBucketNo = IOPCGroupSuctionSettingSyncReadComplete(itemValues);
                }


                // Table 0 of this DataSet supplies ChannelType, ChannelNo, BucketNo, MaterialNo,
                // PLCBucketNo, AreaNo and IsEnabled for both ShowBucektMS and ShowTanksMS.
                DataSet ds = btc.GetMachineChannels(systemSetting.MachineID);

                // Has to come after the suction settings read, since a slot only matches a row
                // once its BucketNo has been assigned from the read.
                ShowBucektMS(ds);//料仓显示名称


                // The array holds the active line numbers (1 for M, 2 for A) returned by the read,
                // and ShowTanksMS uses them to filter rows by ChannelType.
                if (ILsSuckBucketNo.Count() > 0)
                {
                    ShowTanksMS(ds, ILsSuckBucketNo);
                }




                // Uses the same remove-then-create pattern as the settings group; this group
                // carries hopper mode, suction state and the write targets used by WriteState.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_HelixFillRun"))
                {
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_HelixFillRun"))
                    {
                        IOPCGroupManualP = IOPCServer.CreateGroup(IDeviceChannel, "HelixFillRun", new global::DeviceService.NetWork.ReceiveEvent.DataChangeEventHandler(DataChangeEventHandler));
                        // Subscribed for the group's asynchronous writes; the handler body is
                        // empty, so the screen changes only when the PLC reports new values
                        // through DataChangeEventHandler.
                        IOPCGroupManualP.AsyncWriteComplete += new global::DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupManualP_AsyncWriteComplete);//异步写入数据之后反馈给界面相应信息
                    }
                }
                else
                {
                    IOPCGroupManualP = IOPCServer.CreateGroup(IDeviceChannel, "HelixFillRun", new global::DeviceService.NetWork.ReceiveEvent.DataChangeEventHandler(DataChangeEventHandler));
                    IOPCGroupManualP.AsyncWriteComplete += new global::DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupManualP_AsyncWriteComplete);//异步写入数据之后反馈给界面相应信息
                }

                // Separate group for level and pause tags; its callbacks go to
                // HelixFillRunStateDataChangeEventHandler instead of the manual-mode handler.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_HelixFillRunState"))
                {
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_HelixFillRunState"))
                    {
                        IOPCGroupHelixFillRunState = IOPCServer.CreateGroup(IDeviceChannel, "HelixFillRunState", new global::DeviceService.NetWork.ReceiveEvent.DataChangeEventHandler(HelixFillRunStateDataChangeEventHandler));
                    }
                }
                else
                {
                    IOPCGroupHelixFillRunState = IOPCServer.CreateGroup(IDeviceChannel, "HelixFillRunState", new global::DeviceService.NetWork.ReceiveEvent.DataChangeEventHandler(HelixFillRunStateDataChangeEventHandler));
                }
            }
            catch (Exception ex)
            {
                // Failures are logged only; the control remains on screen with whatever setup
                // steps completed before the exception.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);
            }
        }

        #region OPC 组监控事件方法区域

        /// <summary>
        /// OPC组监控事件方法
        /// </summary>
        /// <param name="subscriptionHandle"></param>
        /// <param name="requestHandle"></param>
        /// <param name="values"></param>
        private void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            // Routes each changed tag by its client handle: 1-12 and 21-32 set a hopper's mode on
            // the M and A line, 41-43 and 51-53 set the line-level BucketSetting flags, 201-206
            // and 211-216 carry suction state and the bucket numbers now suctioning. Handles not
            // listed fall to default and are ignored.
            try
            {
                foreach (Item Value in values)
                {
                    switch (Value.ClientHandle)
                    {
                        // Handles 1-12 are M-line bucket numbers directly, matching the
                        // ClientHandle equal to BucketNo given to M slots in
                        // IOPCGroupSuctionSettingSyncReadComplete.
                        case 1://1#料仓手自动运行位
                            ShowBucektState(true, 1, Value.BooleanValue);
                            break;
                        case 2://2#料仓手自动运行位
                            ShowBucektState(true, 2, Value.BooleanValue);
                            break;
                        case 3://3#料仓手自动运行位
                            ShowBucektState(true, 3, Value.BooleanValue);
                            break;
                        case 4://4#料仓手自动运行位
                            ShowBucektState(true, 4, Value.BooleanValue);
                            break;
                        case 5://5#料仓手自动运行位
                            ShowBucektState(true, 5, Value.BooleanValue);
                            break;
                        case 6://6#料仓手自动运行位
                            ShowBucektState(true, 6, Value.BooleanValue);
                            break;
                        case 7://7#料仓手自动运行位
                            ShowBucektState(true, 7, Value.BooleanValue);
                            break;
                        case 8://8#料仓手自动运行位
                            ShowBucektState(true, 8, Value.BooleanValue);
                            break;
                        case 9://9#料仓手自动运行位
                            ShowBucektState(true, 9, Value.BooleanValue);
                            break;
                        case 10://10#料仓手自动运行位
                            ShowBucektState(true, 10, Value.BooleanValue);
                            break;
                        case 11://11#料仓手自动运行位
                            ShowBucektState(true, 11, Value.BooleanValue);
                            break;
                        case 12://12#料仓手自动运行位
                            ShowBucektState(true, 12, Value.BooleanValue);
                            break;
                        // A-line mode tags are 20 above the bucket number, matching the
                        // ClientHandle of BucketNo + 20 set on A slots; for example, handle 24
                        // updates A bucket 4.
                        case 21://1#料仓手自动运行位
                            ShowBucektState(false, 1, Value.BooleanValue);
                            break;
                        case 22://2#料仓手自动运行位
                            ShowBucektState(false, 2, Value.BooleanValue);
                            break;
                        case 23://3#料仓手自动运行位
                            ShowBucektState(false, 3, Value.BooleanValue);
                            break;
                        case 24://4#料仓手自动运行位
                            ShowBucektState(false, 4, Value.BooleanValue);
                            break;
                        case 25://5#料仓手自动运行位
                            ShowBucektState(false, 5, Value.BooleanValue);
                            break;
                        case 26://6#料仓手自动运行位
                            ShowBucektState(false, 6, Value.BooleanValue);
                            break;
                        case 27://7#料仓手自动运行位
                            ShowBucektState(false, 7, Value.BooleanValue);
                            break;
                        case 28://8#料仓手自动运行位
                            ShowBucektState(false, 8, Value.BooleanValue);
                            break;
                        case 29://9#料仓手自动运行位
                            ShowBucektState(false, 9, Value.BooleanValue);
                            break;
                        case 30://10#料仓手自动运行位
                            ShowBucektState(false, 10, Value.BooleanValue);
                            break;
                        case 31://11#料仓手自动运行位
                            ShowBucektState(false, 11, Value.BooleanValue);
                            break;
                        case 32://12#料仓手自动运行位
                            ShowBucektState(false, 12, Value.BooleanValue);
                            break;

                        // These write the line-level flags that fs_z_01_ccSFClick and the pump
                        // click handlers read to decide the toggled value.
                        case 41:
                            MFeederSettingNotify.BucketSetting_1 = Value.BooleanValue;
                            break;
                        case 42:
                            MFeederSettingNotify.BucketSetting_2 = Value.BooleanValue;
                            break;
                        case 43:
                            MFeederSettingNotify.BucketSetting_3 = Value.BooleanValue;
                            break;

                        case 51:
                            AFeederSettingNotify.BucketSetting_1 = Value.BooleanValue;
                            break;
                        case 52:
                            AFeederSettingNotify.BucketSetting_2 = Value.BooleanValue;
                            break;
                        case 53:
                            AFeederSettingNotify.BucketSetting_3 = Value.BooleanValue;
                            break;

                        // Suction state of the three M positions goes straight into the bound
                        // properties without further lookup.
                        case 201:
                            MFeederSettingNotify.SuctionState_1 = Value.DecimalValue;
                            break;
                        case 202:
                            MFeederSettingNotify.SuctionState_2 = Value.DecimalValue;
                            break;
                        case 203:
                            MFeederSettingNotify.SuctionState_3 = Value.DecimalValue;
                            break;
                        case 204:
                            // Handles 204-206 fill the three entries of MSuctionBucketNo, the M
                            // bucket numbers currently suctioning; each change recomputes
                            // BucketDraw on every M slot and the matching tanks' MRuning.
                            if (MSuctionBucketNo.Count() > 0)
                            {
                                MSuctionBucketNo[0] = Value.DecimalValue;
                                ShowBucketSuctionState(true);
                            }
                            break;
                        case 205:
                            if (MSuctionBucketNo.Count() > 1)
                            {
                                MSuctionBucketNo[1] = Value.DecimalValue;
                                ShowBucketSuctionState(true);
                            }
                            break;
                        case 206:
                            if (MSuctionBucketNo.Count() > 2)
                            {
                                MSuctionBucketNo[2] = Value.DecimalValue;
                                ShowBucketSuctionState(true);
                            }
                            break;

                        case 211:
                            // Same layout as 201-203 but 10 higher for the A line.
                            AFeederSettingNotify.SuctionState_1 = Value.DecimalValue;
                            break;
                        case 212:
                            AFeederSettingNotify.SuctionState_2 = Value.DecimalValue;
                            break;
                        case 213:
                            AFeederSettingNotify.SuctionState_3 = Value.DecimalValue;
                            break;
                        case 214:
                            // A-line counterpart of 204-206, filling ASuctionBucketNo and
                            // refreshing ARuning on the tanks.
                            if (ASuctionBucketNo.Count() > 0)
                            {
                                ASuctionBucketNo[0] = Value.DecimalValue;
                                ShowBucketSuctionState(false);
                            }
                            break;
                        case 215:
                            if (ASuctionBucketNo.Count() > 1)
                            {
                                ASuctionBucketNo[1] = Value.DecimalValue;
                                ShowBucketSuctionState(false);
                            }
                            break;
                        case 216:
                            if (ASuctionBucketNo.Count() > 2)
                            {
                                ASuctionBucketNo[2] = Value.DecimalValue;
                                ShowBucketSuctionState(false);
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The try surrounds the whole loop, so an exception on one item skips all items
                // after it in the same batch.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);
            }
        }

        /// <summary>
        /// OPC组监控事件方法 料仓状态
        /// </summary>
        /// <param name="subscriptionHandle"></param>
        /// <param name="requestHandle"></param>
        /// <param name="values"></param>
        private void HelixFillRunStateDataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            // Maps level tags to a line and level kind: 221-230 low and 231-240 high on M, 241-248
            // low and 251-258 high on A. ShowBucektLevel subtracts the range base to get the
            // bucket number. Handles 261-263 and 271-273 set the pause flags of the three
            // positions on each line.
            try
            {
                foreach (Item Value in values)
                {
                    switch (Value.ClientHandle)
                    {
                        case 221:
                            // Each case passes the raw handle on; the offset (220 here) is removed
                            // inside ShowBucektLevel, so handle 223 updates M bucket 3's LowLevel.
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 222:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 223:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 224:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 225:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 226:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 227:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 228:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 229:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 230:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 231:
                            // High levels are 10 above the low ones on M: handle 233 becomes M
                            // bucket 3's HighLevel (233 - 230).
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 232:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 233:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 234:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 235:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 236:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 237:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 238:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 239:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 240:
                            ShowBucektLevel(true, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 241:
                            // A-line low levels start at 241, so handle 245 updates A bucket 5's
                            // LowLevel (245 - 240).
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 242:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 243:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 244:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 245:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 246:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 247:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 248:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, false);
                            break;
                        case 251:
                            // A-line high levels start at 251: handle 252 updates A bucket 2's
                            // HighLevel (252 - 250).
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 252:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 253:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 254:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 255:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 256:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 257:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, true);
                            break;
                        case 258:
                            ShowBucektLevel(false, Value.ClientHandle, Value.BooleanValue, true);
                            break;


                        case 261:
                            // Pause flags go directly into the bound properties without a bucket
                            // lookup.
                            MFeederSettingNotify.Pause_1 = Value.BooleanValue;
                            break;

                        case 262:
                            MFeederSettingNotify.Pause_2 = Value.BooleanValue;
                            break;

                        case 263:
                            MFeederSettingNotify.Pause_3 = Value.BooleanValue;
                            break;

                        case 271:
                            AFeederSettingNotify.Pause_1 = Value.BooleanValue;
                            break;

                        case 272:
                            AFeederSettingNotify.Pause_2 = Value.BooleanValue;
                            break;

                        case 273:
                            AFeederSettingNotify.Pause_3 = Value.BooleanValue;
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other handler, one exception ends processing of the remaining items in
                // the batch.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);
            }
        }

        #endregion

        #region 料仓信息

        /// <summary>
        /// 根据吸送料斗编号显示料斗及料仓吸送状态
        /// </summary>
        /// <param name="M">true 为 M 组，false 为 A 组</param>
        private void ShowBucketSuctionState(bool M)
        {
            // Recomputes, for every bucket slot on one line, whether its BucketNo appears in that
            // line's suction array, then copies the result to the tank whose TankNo equals the
            // slot's TankNo. Called after each change to one entry of the suction arrays, it scans
            // all slots each time rather than just the changed one.
            try
            {
                Type types;
                if (M)
                {
                    types = MFeederSettingNotify.GetType();
                }
                else
                {
                    types = AFeederSettingNotify.GetType();
                }
                // Every public property is visited and GetType is called on its value, so each
                // property must return a non-null value or the refresh ends in the catch below.
                PropertyInfo[] infoArr = types.GetProperties();
                BucketSettingNotify BucketSettingNotify;

                Type typesHopper = ArrTankNotify.GetType();
                PropertyInfo[] infoArrHopper = typesHopper.GetProperties();
                TankNotify TankNotify;
                foreach (PropertyInfo info in infoArr)
                {
                    if (info != null)
                    {
                        if (M)
                        {
                            var objectValue = info.GetValue(MFeederSettingNotify, null);

                            // The type-name check keeps only bucket slots and skips other
                            // properties such as the bool BucketSetting_1..3 flags.
                            if (objectValue.GetType().Name == "BucketSettingNotify")
                            {
                                BucketSettingNotify = null;
                                BucketSettingNotify = (BucketSettingNotify)objectValue;
                                if (BucketSettingNotify != null)
                                {
                                    // For example, with MSuctionBucketNo {2, 5, 0}, slots numbered
                                    // 2 and 5 get BucketDraw true and all others false.
                                    BucketSettingNotify.BucketDraw = MSuctionBucketNo.Contains(BucketSettingNotify.BucketNo);
                                    foreach (PropertyInfo hopperinfo in infoArrHopper)
                                    {
                                        if (hopperinfo != null)
                                        {
                                            // Each ArrTankNotify property value is cast to
                                            // TankNotify; a value of any other type throws and
                                            // ends the whole refresh through the catch.
                                            var hopperobjectValue = hopperinfo.GetValue(ArrTankNotify, null);
                                            TankNotify = null;
                                            TankNotify = (TankNotify)hopperobjectValue;
                                            // Tanks without a TankNo are never matched, and only
                                            // the first tank with the same TankNo is updated
                                            // before moving to the next slot.
                                            if (TankNotify.TankNo == BucketSettingNotify.TankNo && TankNotify.TankNo != null && TankNotify.TankNo != "")
                                            {
                                                TankNotify.MRuning = BucketSettingNotify.BucketDraw;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Same steps as the M branch, using ASuctionBucketNo and writing
                            // ARuning instead of MRuning.
                            var objectValue = info.GetValue(AFeederSettingNotify, null);
                            if (objectValue.GetType().Name == "BucketSettingNotify")
                            {
                                BucketSettingNotify = null;
                                BucketSettingNotify = (BucketSettingNotify)objectValue;
                                if (BucketSettingNotify != null)
                                {
                                    BucketSettingNotify.BucketDraw = ASuctionBucketNo.Contains(BucketSettingNotify.BucketNo);
                                    foreach (PropertyInfo hopperinfo in infoArrHopper)
                                    {
                                        if (hopperinfo != null)
                                        {
                                            var hopperobjectValue = hopperinfo.GetValue(ArrTankNotify, null);
                                            TankNotify = null;
                                            TankNotify = (TankNotify)hopperobjectValue;
                                            if (TankNotify.TankNo == BucketSettingNotify.TankNo && TankNotify.TankNo != null && TankNotify.TankNo != "")
                                            {
                                                TankNotify.ARuning = BucketSettingNotify.BucketDraw;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);
            }
        }

        /// <summary>
        /// 根据料斗编号显示该料斗状态
        /// </summary>
        /// <param name="M">true 为 M 组，false 为 A 组</param>
        /// <param name="ClientHandle">料斗编号</param>
        /// <param name="Value">手自动状态</param>
        private void ShowBucektState(bool M, int ClientHandle, bool Value)
        {
            // Sets BucketSetting on the first slot of the chosen line whose BucketNo equals the
            // given number; if no slot has that number, nothing changes. Despite its name, the
            // second parameter is a bucket number (1-12), already reduced by 20 for the A line by
            // the caller.
            try
            {
                Type types;
                if (M)
                {
                    types = MFeederSettingNotify.GetType();
                }
                else
                {
                    types = AFeederSettingNotify.GetType();
                }
                PropertyInfo[] infoArr = types.GetProperties();
                BucketSettingNotify BucketSettingNotify;
                foreach (PropertyInfo info in infoArr)
                {
                    if (info != null)
                    {
                        if (M)
                        {
                            var objectValue = info.GetValue(MFeederSettingNotify, null);
                            if (objectValue.GetType().Name == "BucketSettingNotify")
                            {
                                BucketSettingNotify = null;
                                BucketSettingNotify = (BucketSettingNotify)objectValue;
                                if (BucketSettingNotify != null)
                                {
                                    // Bucket numbers restart at 1 in each of the three rows of a
                                    // line, so two slots can share a BucketNo; the break means
                                    // only the first in property order is updated.
                                    if (BucketSettingNotify.BucketNo == ClientHandle)
                                    {
                                        BucketSettingNotify.BucketSetting = Value;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            var objectValue = info.GetValue(AFeederSettingNotify, null);
                            if (objectValue.GetType().Name == "BucketSettingNotify")
                            {
                                BucketSettingNotify = null;
                                BucketSettingNotify = (BucketSettingNotify)objectValue;
                                if (BucketSettingNotify != null)
                                {
                                    if (BucketSettingNotify.BucketNo == ClientHandle)
                                    {
                                        BucketSettingNotify.BucketSetting = Value;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);
            }
        }

        /// <summary>
        /// 根据料斗编号显示该料斗高低料位
        /// </summary>
        /// <param name="M">true 为 M 组，false 为 A 组</param>
        /// <param name="ClientHandle">料位标签句柄</param>
        /// <param name="Value">料位状态</param>
        /// <param name="IsHigh">是否为高料位</param>
        private void ShowBucektLevel(bool M, int ClientHandle, bool Value, bool IsHigh)
        {
            // Converts a level tag handle to a bucket number and sets HighLevel or LowLevel on the
            // first matching slot of the chosen line. Bases are 220/230 for M low/high and 240/250
            // for A low/high, matching the ranges routed by
            // HelixFillRunStateDataChangeEventHandler.
            try
            {
                Type types;
                if (M)
                {
                    types = MFeederSettingNotify.GetType();
                }
                else
                {
                    types = AFeederSettingNotify.GetType();
                }
                PropertyInfo[] infoArr = types.GetProperties();
                BucketSettingNotify BucketSettingNotify;
                foreach (PropertyInfo info in infoArr)
                {
                    if (info != null)
                    {
                        if (M)
                        {
                            var objectValue = info.GetValue(MFeederSettingNotify, null);
                            if (objectValue.GetType().Name == "BucketSettingNotify")
                            {
                                BucketSettingNotify = null;
                                BucketSettingNotify = (BucketSettingNotify)objectValue;
                                if (BucketSettingNotify != null)
                                {
                                    if (IsHigh)
                                    {
                                        // Inside the M branch M is true, so the high base is 230:
                                        // handle 236 selects bucket 6.
                                        if (BucketSettingNotify.BucketNo == (M ? ClientHandle - 230 : ClientHandle - 250))
                                        {
                                            BucketSettingNotify.HighLevel = Value;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // M low level base is 220: handle 221 selects bucket 1.
                                        if (BucketSettingNotify.BucketNo == (M ? ClientHandle - 220 : ClientHandle - 240))
                                        {
                                            BucketSettingNotify.LowLevel = Value;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            var objectValue = info.GetValue(AFeederSettingNotify, null);
                            if (objectValue.GetType().Name == "BucketSettingNotify")
                            {
                                BucketSettingNotify = null;
                                BucketSettingNotify = (BucketSettingNotify)objectValue;
                                if (BucketSettingNotify != null)
                                {
                                    if (IsHigh)
                                    {
                                        // Inside the A branch M is false, so the high base is 250:
                                        // handle 258 selects bucket 8.
                                        if (BucketSettingNotify.BucketNo == (M ? ClientHandle - 230 : ClientHandle - 250))
                                        {
                                            BucketSettingNotify.HighLevel = Value;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // A low level base is 240: handle 248 selects bucket 8.
                                        if (BucketSettingNotify.BucketNo == (M ? ClientHandle - 220 : ClientHandle - 240))
                                        {
                                            BucketSettingNotify.LowLevel = Value;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);
            }
        }

        /// <summary>
        /// 根据初始化料仓料斗信息
        /// </summary>
        private void ShowBucektMS(DataSet ds)
        {
            // Copies tank number, material, PLC bucket number and area from each row of table 0
            // into the bucket slot whose BucketNo equals the row's ChannelNo, on the M line for
            // ChannelType "1" and the A line for "2". Rows of other types are ignored, and slots
            // without a matching row keep their previous values.
            try
            {
                if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
                {
                    Type types1 = MFeederSettingNotify.GetType();
                    PropertyInfo[] infoArr1 = types1.GetProperties();
                    Type types2 = AFeederSettingNotify.GetType();
                    PropertyInfo[] infoArr2 = types2.GetProperties();
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // ChannelType is compared as text, so it must read exactly "1" or "2" to
                        // be assigned.
                        if (ds.Tables[0].Rows[i]["ChannelType"].ToString() == "1")
                        {
                            foreach (PropertyInfo info in infoArr1)
                            {
                                if (info != null)
                                {
                                    var objectValue = info.GetValue(MFeederSettingNotify, null);
                                    if (objectValue.GetType().Name == "BucketSettingNotify")
                                    {
                                        BucketSettingNotify BucketSettingNotify = (BucketSettingNotify)objectValue;
                                        if (BucketSettingNotify != null)
                                        {
                                            // int.Parse throws on an empty or non-numeric
                                            // ChannelNo, PLCBucketNo or AreaNo, which ends the
                                            // whole loop in the catch and leaves later rows
                                            // unassigned.
                                            if (BucketSettingNotify.BucketNo == int.Parse(ds.Tables[0].Rows[i]["ChannelNo"].ToString()))
                                            {
                                                // The row's BucketNo column becomes the slot's
                                                // TankNo, while the slot's own BucketNo was matched
                                                // against ChannelNo; ShowBucketSuctionState later
                                                // joins slots to tanks through this TankNo.
                                                BucketSettingNotify.TankNo = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                                BucketSettingNotify.MaterialNo = ds.Tables[0].Rows[i]["MaterialNo"].ToString();
                                                BucketSettingNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                                BucketSettingNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                                break;
                                            }
                                        }

                                    }
                                }
                            }
                        }
                        // Checked separately from the "1" case, with the same column mapping
                        // applied to the A line.
                        if (ds.Tables[0].Rows[i]["ChannelType"].ToString() == "2")
                        {
                            foreach (PropertyInfo info in infoArr2)
                            {
                                if (info != null)
                                {
                                    var objectValue = info.GetValue(AFeederSettingNotify, null);
                                    if (objectValue.GetType().Name == "BucketSettingNotify")
                                    {
                                        BucketSettingNotify BucketSettingNotify = (BucketSettingNotify)objectValue;
                                        if (BucketSettingNotify != null)
                                        {
                                            if (BucketSettingNotify.BucketNo == int.Parse(ds.Tables[0].Rows[i]["ChannelNo"].ToString()))
                                            {
                                                BucketSettingNotify.TankNo = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                                BucketSettingNotify.MaterialNo = ds.Tables[0].Rows[i]["MaterialNo"].ToString();
                                                BucketSettingNotify.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                                BucketSettingNotify.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                                break;
                                            }
                                        }

                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);
            }
        }

        /// <summary>
        /// 显示料仓信息
        /// </summary>
        private void ShowTanksMS(DataSet ds, int[] ArrScale)
        {
            // Fills the tank row for table 0 rows whose ChannelType is one of the active lines in
            // ArrScale and whose IsEnabled reads "true" in any letter case. A row at position
            // index goes into the TankNotify whose IndexNo is index + 1, shown with
            // "BucketNo-MaterialNo", and the tank row layout shrinks when at most six tanks were
            // placed.
            try
            {
                if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
                {
                    Type types1 = this.ArrTankNotify.GetType();
                    PropertyInfo[] infoArr1 = types1.GetProperties();
                    int ValidTankCount = 0;
                    TankNotify TankNotifyNew = null;
                    for (int index = 0; index < ds.Tables[0].Rows.Count; index++)
                    {
                        // int.Parse on ChannelType throws for a non-numeric value and ends the
                        // method in the catch; with ArrScale {1}, only M-line rows are used.
                        if (ArrScale.Contains(int.Parse(ds.Tables[0].Rows[index]["ChannelType"].ToString())) && ds.Tables[0].Rows[index]["IsEnabled"].ToString().ToUpper() == "TRUE")
                        {
                            foreach (PropertyInfo info in infoArr1)
                            {
                                if (info != null)
                                {
                                    var objectValue = info.GetValue(this.ArrTankNotify, null);
                                    if (objectValue.GetType().Name == "TankNotify")
                                    {
                                        TankNotifyNew = null;
                                        TankNotifyNew = (TankNotify)objectValue;
                                        if (TankNotifyNew != null)
                                        {
                                            // The slot is chosen by the row's position in the
                                            // table, not by how many rows passed the filter, so
                                            // skipped rows leave their slots unfilled: rows 0 and
                                            // 2 qualifying fill IndexNo 1 and 3.
                                            if (index + 1 == TankNotifyNew.IndexNo)////序号
                                            {
                                                TankNotifyNew.TankNo = ds.Tables[0].Rows[index]["BucketNo"].ToString();
                                                // For BucketNo "7" and MaterialNo "M12", ShowMsg
                                                // becomes "7-M12".
                                                TankNotifyNew.ShowMsg = ds.Tables[0].Rows[index]["BucketNo"].ToString() + "-" + ds.Tables[0].Rows[index]["MaterialNo"].ToString();
                                                TankNotifyNew.ShowTank = Visibility.Visible;
                                                // Counts only rows that found a slot; rows with no
                                                // TankNotify of that IndexNo add nothing.
                                                ValidTankCount++;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // After the loops this holds the tank matched for the last qualifying row, or
                    // the last one inspected if that row found no slot; it stays null when no row
                    // qualified.
                    if (TankNotifyNew != null)
                    {
                        TankNotifyNew.Horizontal = System.Windows.HorizontalAlignment.Left;
                    }
                    // With six or fewer tanks placed, the second row of GridTank is collapsed and
                    // GridBody row 0 is set to one star; with seven or more, both keep their XAML
                    // heights.
                    if (!(ValidTankCount > 6))
                    {
                        this.GridTank.RowDefinitions[1].Height = new GridLength(0);
                        this.GridBody.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);
            }
        }

        #endregion


        #region 按键点击事件方法

        void IOPCGroupManualP_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
        }

        /// <summary>
        /// 上料料斗信息配置开始
        /// </summary>
        /// <param name="ItemValues">同步读取的料斗配置标签</param>
        private int[] IOPCGroupSuctionSettingSyncReadComplete(Item[] ItemValues)
        {
            // Turns the settings read into bucket slots and layout. Handles 1-72 form six blocks
            // of 12: three rows of the M line (1-12, 13-24, 25-36) and three of the A line (37-48,
            // 49-60, 61-72). In each block the true tags, in handle order, fill up to four slots,
            // and a block with none collapses its grid row. The return value lists the active
            // lines: 1 for M, 2 for A.
            int[] ILsSuckBucketNo = null;
            try
            {
                // Each line starts with three visible rows; every empty block lowers its count by
                // one, and the counts later become GridBody star heights.
                int i = 1, MMSuctionBucketCount = 3, AMSuctionBucketCount = 3;
                // Filtering and sorting by handle makes slot assignment independent of the order
                // the server returned the items.
                foreach (Item item in ItemValues.Where(c => c.ClientHandle >= 1 && c.ClientHandle <= 12).OrderBy(s => s.ClientHandle))
                {
                    // Only tags reading true take a slot, and i counts them; a fifth true tag in a
                    // block raises i but matches no case, so it gets no slot.
                    if (item.BooleanValue)
                    {
                        switch (i)
                        {
                            case 1:
                                // In the first M row, bucket number and client handle both equal
                                // the tag handle, which is what ShowBucektState and the 1-12
                                // callback cases match on.
                                MFeederSettingNotify.BucketSettingNotify_01.BucketNo = item.ClientHandle;
                                MFeederSettingNotify.BucketSettingNotify_01.ShowBucket = false;
                                MFeederSettingNotify.BucketSettingNotify_01.ClientHandle = item.ClientHandle;
                                break;
                            case 2:
                                MFeederSettingNotify.BucketSettingNotify_02.BucketNo = item.ClientHandle;
                                MFeederSettingNotify.BucketSettingNotify_02.ShowBucket = false;
                                MFeederSettingNotify.BucketSettingNotify_02.ClientHandle = item.ClientHandle;
                                break;
                            case 3:
                                MFeederSettingNotify.BucketSettingNotify_03.BucketNo = item.ClientHandle;
                                MFeederSettingNotify.BucketSettingNotify_03.ShowBucket = false;
                                MFeederSettingNotify.BucketSettingNotify_03.ClientHandle = item.ClientHandle;
                                break;
                            case 4:
                                MFeederSettingNotify.BucketSettingNotify_04.BucketNo = item.ClientHandle;
                                MFeederSettingNotify.BucketSettingNotify_04.ShowBucket = false;
                                MFeederSettingNotify.BucketSettingNotify_04.ClientHandle = item.ClientHandle;
                                break;
                        }
                        i++;
                    }
                }
                // i still being 1 means no tag in the block was true, so the row is hidden by
                // setting its height to 0.
                if (i == 1)
                {
                    this.GridM.RowDefinitions[0].Height = new GridLength(0);
                    MMSuctionBucketCount--;
                }
                i = 1;
                foreach (Item item in ItemValues.Where(c => c.ClientHandle >= 13 && c.ClientHandle <= 24).OrderBy(s => s.ClientHandle))
                {
                    if (item.BooleanValue)
                    {
                        switch (i)
                        {
                            case 1:
                                // Second M row: 12 is subtracted so numbering restarts at 1; tag
                                // 15 becomes bucket 3.
                                MFeederSettingNotify.BucketSettingNotify_05.BucketNo = item.ClientHandle - 12;
                                MFeederSettingNotify.BucketSettingNotify_05.ShowBucket = false;
                                MFeederSettingNotify.BucketSettingNotify_05.ClientHandle = item.ClientHandle - 12;
                                break;
                            case 2:
                                MFeederSettingNotify.BucketSettingNotify_06.BucketNo = item.ClientHandle - 12;
                                MFeederSettingNotify.BucketSettingNotify_06.ShowBucket = false;
                                MFeederSettingNotify.BucketSettingNotify_06.ClientHandle = item.ClientHandle - 12;
                                break;
                            case 3:
                                MFeederSettingNotify.BucketSettingNotify_07.BucketNo = item.ClientHandle - 12;
                                MFeederSettingNotify.BucketSettingNotify_07.ShowBucket = false;
                                MFeederSettingNotify.BucketSettingNotify_07.ClientHandle = item.ClientHandle - 12;
                                break;
                            case 4:
                                MFeederSettingNotify.BucketSettingNotify_08.BucketNo = item.ClientHandle - 12;
                                MFeederSettingNotify.BucketSettingNotify_08.ShowBucket = false;
                                MFeederSettingNotify.BucketSettingNotify_08.ClientHandle = item.ClientHandle - 12;
                                break;
                        }
                        i++;
                    }
                }
                if (i == 1)
                {
                    this.GridM.RowDefinitions[1].Height = new GridLength(0);
                    MMSuctionBucketCount--;
                }
                i = 1;
                foreach (Item item in ItemValues.Where(c => c.ClientHandle >= 25 && c.ClientHandle <= 36).OrderBy(s => s.ClientHandle))
                {
                    if (item.BooleanValue)
                    {
                        switch (i)
                        {
                            case 1:
                                // Third M row: tag 27 becomes bucket 3 (27 - 24).
                                MFeederSettingNotify.BucketSettingNotify_09.BucketNo = item.ClientHandle - 24;
                                MFeederSettingNotify.BucketSettingNotify_09.ShowBucket = false;
                                MFeederSettingNotify.BucketSettingNotify_09.ClientHandle = item.ClientHandle - 24;
                                break;
                            case 2:
                                MFeederSettingNotify.BucketSettingNotify_10.BucketNo = item.ClientHandle - 24;
                                MFeederSettingNotify.BucketSettingNotify_10.ShowBucket = false;
                                MFeederSettingNotify.BucketSettingNotify_10.ClientHandle = item.ClientHandle - 24;
                                break;
                            case 3:
                                MFeederSettingNotify.BucketSettingNotify_11.BucketNo = item.ClientHandle - 24;
                                MFeederSettingNotify.BucketSettingNotify_11.ShowBucket = false;
                                MFeederSettingNotify.BucketSettingNotify_11.ClientHandle = item.ClientHandle - 24;
                                break;
                            case 4:
                                MFeederSettingNotify.BucketSettingNotify_12.BucketNo = item.ClientHandle - 24;
                                MFeederSettingNotify.BucketSettingNotify_12.ShowBucket = false;
                                MFeederSettingNotify.BucketSettingNotify_12.ClientHandle = item.ClientHandle - 24;
                                break;
                        }
                        i++;
                    }
                }
                if (i == 1)
                {
                    this.GridM.RowDefinitions[2].Height = new GridLength(0);
                    MMSuctionBucketCount--;
                }
                i = 1;
                // A-line blocks also restart bucket numbers at 1 but set ClientHandle 20 higher,
                // matching the 21-32 mode cases in DataChangeEventHandler.
                foreach (Item item in ItemValues.Where(c => c.ClientHandle >= 37 && c.ClientHandle <= 48).OrderBy(s => s.ClientHandle))
                {
                    if (item.BooleanValue)
                    {
                        switch (i)
                        {
                            case 1:
                                AFeederSettingNotify.BucketSettingNotify_01.BucketNo = item.ClientHandle - 36;
                                AFeederSettingNotify.BucketSettingNotify_01.ShowBucket = false;
                                // Tag 40 gives BucketNo 4 (40 - 36) and ClientHandle 24.
                                AFeederSettingNotify.BucketSettingNotify_01.ClientHandle = item.ClientHandle - 36 + 20;
                                break;
                            case 2:
                                AFeederSettingNotify.BucketSettingNotify_02.BucketNo = item.ClientHandle - 36;
                                AFeederSettingNotify.BucketSettingNotify_02.ShowBucket = false;
                                AFeederSettingNotify.BucketSettingNotify_02.ClientHandle = item.ClientHandle - 36 + 20;
                                break;
                            case 3:
                                AFeederSettingNotify.BucketSettingNotify_03.BucketNo = item.ClientHandle - 36;
                                AFeederSettingNotify.BucketSettingNotify_03.ShowBucket = false;
                                AFeederSettingNotify.BucketSettingNotify_03.ClientHandle = item.ClientHandle - 36 + 20;
                                break;
                            case 4:
                                AFeederSettingNotify.BucketSettingNotify_04.BucketNo = item.ClientHandle - 36;
                                AFeederSettingNotify.BucketSettingNotify_04.ShowBucket = false;
                                AFeederSettingNotify.BucketSettingNotify_04.ClientHandle = item.ClientHandle - 36 + 20;
                                break;
                        }
                        i++;
                    }
                }
                if (i == 1)
                {
                    this.GridA.RowDefinitions[0].Height = new GridLength(0);
                    AMSuctionBucketCount--;
                }


                i = 1;
                foreach (Item item in ItemValues.Where(c => c.ClientHandle >= 49 && c.ClientHandle <= 60).OrderBy(s => s.ClientHandle))
                {
                    if (item.BooleanValue)
                    {
                        switch (i)
                        {
                            case 1:
                                // Second A row: tag 50 gives BucketNo 2 and ClientHandle 22.
                                AFeederSettingNotify.BucketSettingNotify_05.BucketNo = item.ClientHandle - 48;
                                AFeederSettingNotify.BucketSettingNotify_05.ShowBucket = false;
                                AFeederSettingNotify.BucketSettingNotify_05.ClientHandle = item.ClientHandle - 48 + 20;
                                break;
                            case 2:
                                AFeederSettingNotify.BucketSettingNotify_06.BucketNo = item.ClientHandle - 48;
                                AFeederSettingNotify.BucketSettingNotify_06.ShowBucket = false;
                                AFeederSettingNotify.BucketSettingNotify_06.ClientHandle = item.ClientHandle - 48 + 20;
                                break;
                            case 3:
                                AFeederSettingNotify.BucketSettingNotify_07.BucketNo = item.ClientHandle - 48;
                                AFeederSettingNotify.BucketSettingNotify_07.ShowBucket = false;
                                AFeederSettingNotify.BucketSettingNotify_07.ClientHandle = item.ClientHandle - 48 + 20;
                                break;
                            case 4:
                                AFeederSettingNotify.BucketSettingNotify_08.BucketNo = item.ClientHandle - 48;
                                AFeederSettingNotify.BucketSettingNotify_08.ShowBucket = false;
                                AFeederSettingNotify.BucketSettingNotify_08.ClientHandle = item.ClientHandle - 48 + 20;
                                break;
                        }
                        i++;
                    }
                }
                if (i == 1)
                {
                    this.GridA.RowDefinitions[1].Height = new GridLength(0);
                    AMSuctionBucketCount--;
                }

                i = 1;
                foreach (Item item in ItemValues.Where(c => c.ClientHandle >= 61 && c.ClientHandle <= 72).OrderBy(s => s.ClientHandle))
                {
                    if (item.BooleanValue)
                    {
                        switch (i)
                        {
                            case 1:
                                // Third A row: tag 63 gives BucketNo 3 and ClientHandle 23.
                                AFeederSettingNotify.BucketSettingNotify_09.BucketNo = item.ClientHandle - 60;
                                AFeederSettingNotify.BucketSettingNotify_09.ShowBucket = false;
                                AFeederSettingNotify.BucketSettingNotify_09.ClientHandle = item.ClientHandle - 60 + 20;
                                break;
                            case 2:
                                AFeederSettingNotify.BucketSettingNotify_10.BucketNo = item.ClientHandle - 60;
                                AFeederSettingNotify.BucketSettingNotify_10.ShowBucket = false;
                                AFeederSettingNotify.BucketSettingNotify_10.ClientHandle = item.ClientHandle - 60 + 20;
                                break;
                            case 3:
                                AFeederSettingNotify.BucketSettingNotify_11.BucketNo = item.ClientHandle - 60;
                                AFeederSettingNotify.BucketSettingNotify_11.ShowBucket = false;
                                AFeederSettingNotify.BucketSettingNotify_11.ClientHandle = item.ClientHandle - 60 + 20;
                                break;
                            case 4:
                                AFeederSettingNotify.BucketSettingNotify_12.BucketNo = item.ClientHandle - 60;
                                AFeederSettingNotify.BucketSettingNotify_12.ShowBucket = false;
                                AFeederSettingNotify.BucketSettingNotify_12.ClientHandle = item.ClientHandle - 60 + 20;
                                break;
                        }
                        i++;
                    }
                }
                if (i == 1)
                {
                    this.GridA.RowDefinitions[2].Height = new GridLength(0);
                    AMSuctionBucketCount--;
                }
                // Star heights split the body between the lines by visible row count; for example,
                // M with two rows and A with one gives M two thirds and A one third. A count of 0
                // gives that line no height.
                this.GridBody.RowDefinitions[1].Height = new GridLength(MMSuctionBucketCount, GridUnitType.Star);
                this.GridBody.RowDefinitions[2].Height = new GridLength(AMSuctionBucketCount, GridUnitType.Star);
                if (MMSuctionBucketCount > 0 && AMSuctionBucketCount > 0)
                {
                    ILsSuckBucketNo = new int[] { 1, 2 };
                }
                else if (MMSuctionBucketCount > 0)
                {
                    ILsSuckBucketNo = new int[] { 1 };
                }
                else if (AMSuctionBucketCount > 0)
                {
                    ILsSuckBucketNo = new int[] { 2 };
                }
                else
                {
                    ILsSuckBucketNo = new int[] { 1 };
                }
            }

            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);

                ILsSuckBucketNo = new int[] { 1 };
            }
            return ILsSuckBucketNo;
        }




        /// <summary>
        /// 料仓1手自动模式设置
        /// </summary>
        private void fs_z_01_ccSFClick(int ClientHanle, int BucketNo)
        {
            // Writes the inverse of the line-level flag for the given position; a BucketNo outside
            // 1-3 leaves the value false, so false is written.
            bool WriteValues = false;
            switch (BucketNo)
            {
                case 1:
                    WriteValues = MFeederSettingNotify.BucketSetting_1 ? false : true;
                    break;
                case 2:
                    WriteValues = MFeederSettingNotify.BucketSetting_2 ? false : true;
                    break;
                case 3:
                    WriteValues = MFeederSettingNotify.BucketSetting_3 ? false : true;
                    break;
            }
            // The bool overload of WriteState handles errors, since this method has no try of its
            // own.
            WriteState(ClientHanle, WriteValues);
        }

        /// <summary>
        /// 在界面设定数值改变后异步读写数值到plc
        /// </summary>
        /// <param name="dicValue">标签句柄及写入值</param>
        private void WriteState(Dictionary<int, object> dicValue)
        {
            // Builds write items only for handles that exist in the manual group's item list,
            // copying each item's ClientHandle, Byte and DecimalDigit so the value is encoded like
            // the subscribed tag. Keys with no matching item are dropped; when none match, nothing
            // is sent.
            try
            {
                List<Item> ListItem = new List<Item>();
                Item item;
                // For each group item the inner loop stops at the first equal key; dictionary keys
                // are unique, so each group item is added at most once.
                foreach (Item ItemValue in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    foreach (int ClientHanle in dicValue.Keys)
                    {
                        if (ClientHanle == ItemValue.ClientHandle)
                        {
                            item = new Item();
                            item.ClientHandle = ItemValue.ClientHandle;
                            item.Byte = ItemValue.Byte;
                            item.DecimalDigit = ItemValue.DecimalDigit;
                            item.Value = dicValue[ClientHanle];
                            ListItem.Add(item);
                            break;
                        }
                    }
                }
                if (ListItem.Count > 0)
                {
                    // The write is asynchronous using the group's TransactionID; its completion
                    // goes to IOPCGroupManualP_AsyncWriteComplete and the screen updates only from
                    // later data-change callbacks.
                    IOPCGroupManualP.AsyncWrite(ListItem.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);
            }
        }

        /// <summary>
        /// 在界面设定数值改变后异步读写数值到plc
        /// </summary>
        /// <param name="ClientHanle">标签句柄</param>
        /// <param name="Value">写入值</param>
        private void WriteState(int ClientHanle, bool Value)
        {
            // Single-tag form of the same write: stops at the first item with the handle and sends
            // nothing if no item matches.
            try
            {
                List<Item> ListItem = new List<Item>();
                Item item;
                foreach (Item ItemValue in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    if (ClientHanle == ItemValue.ClientHandle)
                    {
                        item = new Item();
                        item.ClientHandle = ItemValue.ClientHandle;
                        item.Byte = ItemValue.Byte;
                        item.DecimalDigit = ItemValue.DecimalDigit;
                        item.Value = Value;
                        ListItem.Add(item);
                        break;
                    }
                }
                if (ListItem.Count > 0)
                {
                    IOPCGroupManualP.AsyncWrite(ListItem.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);
            }
        }

        /// <summary>
        /// 料斗控制按钮点击事件 切换手自动
        /// </summary>
        private void MccHopper_ccClick(int ClientHanle, int Index)
        {
            // Finds the M slot whose BucketNo equals Index and writes three tags at once: its
            // toggled mode to ClientHanle, its AreaNo to Index + 60 and its PLCBucketNo to Index +
            // 80. If no slot has that number the dictionary stays empty and nothing is written.
            try
            {
                bool WriteValues = false;
                Type types = MFeederSettingNotify.GetType();
                PropertyInfo[] infoArr = types.GetProperties();
                BucketSettingNotify BucketSettingNotify;
                Dictionary<int, object> DicClientHanle = new Dictionary<int, object>();
                foreach (PropertyInfo info in infoArr)
                {
                    if (info != null)
                    {
                        var objectValue = info.GetValue(MFeederSettingNotify, null);
                        if (objectValue.GetType().Name == "BucketSettingNotify")
                        {
                            BucketSettingNotify = null;
                            BucketSettingNotify = (BucketSettingNotify)objectValue;
                            if (BucketSettingNotify != null)
                            {
                                // Bucket numbers can repeat across the three rows, so the first
                                // slot in property order with this number supplies the values.
                                if (BucketSettingNotify.BucketNo == Index)
                                {
                                    WriteValues = !BucketSettingNotify.BucketSetting;
                                    // Dictionary.Add throws if ClientHanle equals Index + 60 or
                                    // Index + 80; the catch then logs it and nothing is written.
                                    DicClientHanle.Add(ClientHanle, WriteValues);
                                    // For Index 3 the area number goes to handle 63 and the PLC
                                    // bucket number to handle 83.
                                    DicClientHanle.Add(Index + 60, BucketSettingNotify.AreaNo);
                                    DicClientHanle.Add(Index + 80, BucketSettingNotify.PLCBucketNo);
                                    break;
                                }
                            }
                        }
                    }
                }
                // All three values go in one WriteState call, so they are sent as one asynchronous
                // write.
                if (DicClientHanle.Count > 0)
                {
                    WriteState(DicClientHanle);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);
            }
        }

        /// <summary>
        /// 料斗控制按钮点击事件 切换手自动
        /// </summary>
        private void AccHopper_ccClick(int ClientHanle, int Index)
        {
            // A-line counterpart of MccHopper_ccClick, reading slots from AFeederSettingNotify.
            try
            {
                bool WriteValues = false;
                Type types = AFeederSettingNotify.GetType();
                PropertyInfo[] infoArr = types.GetProperties();
                BucketSettingNotify BucketSettingNotify;
                Dictionary<int, object> DicClientHanle = new Dictionary<int, object>();
                foreach (PropertyInfo info in infoArr)
                {
                    if (info != null)
                    {
                        var objectValue = info.GetValue(AFeederSettingNotify, null);
                        if (objectValue.GetType().Name == "BucketSettingNotify")
                        {
                            BucketSettingNotify = null;
                            BucketSettingNotify = (BucketSettingNotify)objectValue;
                            if (BucketSettingNotify != null)
                            {
                                if (BucketSettingNotify.BucketNo == Index)
                                {
                                    WriteValues = !BucketSettingNotify.BucketSetting;
                                    DicClientHanle.Add(ClientHanle, WriteValues);
                                    // The +60 and +80 offsets are the same as on the M line, so M
                                    // and A buckets with the same number write area and PLC bucket
                                    // to the same handles.
                                    DicClientHanle.Add(Index + 60, BucketSettingNotify.AreaNo);
                                    DicClientHanle.Add(Index + 80, BucketSettingNotify.PLCBucketNo);
                                    break;
                                }
                            }
                        }
                    }
                }
                if (DicClientHanle.Count > 0)
                {
                    WriteState(DicClientHanle);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);
            }
        }


        /// <summary>
        /// 泵控制按钮点击事件 切换设置
        /// </summary>
        private void MccPump_ccClick(int ClientHanle, int Index)
        {
            // Toggles the M line's BucketSetting flag for position 1-3 and writes it to
            // ClientHanle; any other Index writes false.
            bool WriteValues = false;
            switch (Index)
            {
                case 1:
                    WriteValues = MFeederSettingNotify.BucketSetting_1 ? false : true;
                    break;
                case 2:
                    WriteValues = MFeederSettingNotify.BucketSetting_2 ? false : true;
                    break;
                case 3:
                    WriteValues = MFeederSettingNotify.BucketSetting_3 ? false : true;
                    break;
            }
            // Has no try of its own; errors raised while writing are logged inside WriteState.
            WriteState(ClientHanle, WriteValues);
        }

        /// <summary>
        /// 泵控制按钮点击事件 切换设置
        /// </summary>
        private void AccPump_ccClick(int ClientHanle, int Index)
        {
            try
            {
                // A-line counterpart of MccPump_ccClick, reading AFeederSettingNotify's flags; any
                // Index outside 1-3 writes false.
                bool WriteValues = false;
                switch (Index)
                {
                    case 1:
                        WriteValues = AFeederSettingNotify.BucketSetting_1 ? false : true;
                        break;
                    case 2:
                        WriteValues = AFeederSettingNotify.BucketSetting_2 ? false : true;
                        break;
                    case 3:
                        WriteValues = AFeederSettingNotify.BucketSetting_3 ? false : true;
                        break;
                }
                WriteState(ClientHanle, WriteValues);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.软件消息);
            }
        }

        #endregion

    }
}
