/*
 * Runs a WPF panel that shows and toggles the buckets of two helix feeders. Their state lives in
 * two FeederSettingNotify view models: M is bound to GridM and A to GridA, and both are fed
 * through the OPC device channel chosen by the machine ID. On load the control first reads the
 * HelixSuctionSetting group once, which decides which of the twelve bucket slots per feeder are
 * used and which grid rows collapse. It then fills material, area and PLC bucket numbers from the
 * machine's channel table, and only then subscribes to the HelixFillRun group, whose data changes
 * are routed by client handle into bucket states, feeder settings and suction values. Click
 * handlers invert a current state and send it back through one of the two WriteState overloads as
 * an asynchronous write on the HelixFillRun group. Bucket slots are found by reflection over the
 * view model's properties whose value type is named BucketSettingNotify, and are matched on
 * BucketNo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Reflection;

using Common;
using DeviceService;
using DeviceService.Device;
using AutoScale.BLL.AWS;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// HelixFillRun_1.xaml 的交互逻辑
    /// </summary>
    public partial class HelixFillRun_1 : UserControl
    {
        /// <summary>
        /// View model for the M feeder, the data context of GridM; data changes write its
        /// BucketSetting_1..3 and SuctionState_1..3, and the load step fills its twelve
        /// BucketSettingNotify_NN slots.
        /// </summary>
        private FeederSettingNotify MFeederSettingNotify = new FeederSettingNotify();
        /// <summary>
        /// View model for the A feeder, the data context of GridA; it has the same shape as the M
        /// model but is fed by its own handle ranges (21-32, 51-53, 211-216).
        /// </summary>
        private FeederSettingNotify AFeederSettingNotify = new FeederSettingNotify();
        private IOPCServer IOPCServer;
        private Channel<Group<Item>> IDeviceChannel;
        /// <summary>
        /// The HelixFillRun group: it carries the live data-change subscription and is the target
        /// of both WriteState overloads, so those writes depend on the Loaded handler having
        /// created it.
        /// </summary>
        private IOPCGroup IOPCGroupManualP;
        /// <summary>
        /// The HelixSuctionSetting group, read synchronously once during loading to lay out the
        /// bucket slots; no subscription is attached to it.
        /// </summary>
        private IOPCGroup IOPCGroupSuctionSetting;
        private B_TanksConfig btc = new B_TanksConfig();
        /// <summary>
        /// Set only by the second constructor; the Loaded handler reads its MachineID, so with the
        /// parameterless constructor loading ends in the catch block and no group is created.
        /// </summary>
        private SystemSetting systemSetting;
        /// <summary>
        /// Three M-feeder bucket numbers reported on handles 204-206; ShowBucketSuctionState(true)
        /// marks every M slot whose BucketNo is in this array.
        /// </summary>
        private int[] MSuctionBucketNo = new int[3];  //皮带 吸上称斗
        /// <summary>
        /// Three A-feeder bucket numbers reported on handles 214-216, used the same way by
        /// ShowBucketSuctionState(false).
        /// </summary>
        private int[] ASuctionBucketNo = new int[3];  //取出皮带 吸上称斗
        public HelixFillRun_1()
        {
            InitializeComponent();
        }
        public HelixFillRun_1(SystemSetting systemSetting)
        {
            InitializeComponent();
            this.systemSetting = systemSetting;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // These handles must match the cases in DataChangeEventHandler: 41-43 update the M
                // model's BucketSetting_1..3, and 51-53 update the A model's.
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

                // The data contexts are set before any OPC read, so the bindings already see the
                // slot numbers and visibility flags that the sync read assigns below.
                this.GridM.DataContext = MFeederSettingNotify;
                this.GridA.DataContext = AFeederSettingNotify;
                IOPCServer = OPCSystemSetting.IOPCServer; //设备OPC服务			
                // FirstOrDefault gives null when no channel line matches the machine ID; the next
                // line then throws, the catch logs it and neither group is created.
                IDeviceChannel = OPCSystemSetting.IDeviceService.ListItems.Where(line => line.LineNo == systemSetting.MachineID.ToString()).FirstOrDefault();
                Group<Item> iMainItem = IDeviceChannel.ListItems.Where(nn => nn.Name == "HelixFillRun").FirstOrDefault();
                Group<Item> iMainItem2 = IDeviceChannel.ListItems.Where(nn => nn.Name == "HelixSuctionSetting").FirstOrDefault();
                // Group names are the channel name plus a suffix. A group left from an earlier
                // load is removed and created again; if RemoveGroup returns false, nothing is read
                // and the slots keep their defaults.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_HelixSuctionSetting"))
                {
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_HelixSuctionSetting"))
                    {
                        IOPCGroupSuctionSetting = IOPCServer.CreateGroup(IDeviceChannel, "HelixSuctionSetting", null);
                        // The group's current values are read synchronously and handed at once to
                        // the layout routine, which numbers the slots and hides empty rows.
                        Item[] ItemValues = IOPCGroupSuctionSetting.SyncRead(null);
                        IOPCGroupSuctionSettingSyncReadComplete(ItemValues);
                    }
                }
                else
                {
                    IOPCGroupSuctionSetting = IOPCServer.CreateGroup(IDeviceChannel, "HelixSuctionSetting", null);
                    Item[] ItemValues = IOPCGroupSuctionSetting.SyncRead(null);
                    IOPCGroupSuctionSettingSyncReadComplete(ItemValues);
                }
                // This must follow the sync read, because ShowBucektMS matches table rows to slots
                // by the BucketNo values that the read has just assigned.
                DataSet ds = btc.GetMachineChannels(systemSetting.MachineID);
                ShowBucektMS(ds);

                // The live subscription is created last, so data changes only start arriving once
                // the slots are numbered and labelled. The same remove-then-create rule applies,
                // so if removal fails IOPCGroupManualP keeps its earlier value.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_HelixFillRun"))
                {
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_HelixFillRun"))
                    {
                        IOPCGroupManualP = IOPCServer.CreateGroup(IDeviceChannel, "HelixFillRun", DataChangeEventHandler);
                        // Write completions go to IOPCGroupManualP_AsyncWriteComplete, which has
                        // an empty body.
                        IOPCGroupManualP.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupManualP_AsyncWriteComplete);
                    }
                }
                else
                {
                    IOPCGroupManualP = IOPCServer.CreateGroup(IDeviceChannel, "HelixFillRun", DataChangeEventHandler);
                    IOPCGroupManualP.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupManualP_AsyncWriteComplete);
                }
            }
            catch (Exception Msg)
            {
                // Any failure ends the load at that step; the steps after it are skipped and only
                // the log records it.
                Log.GetIns().WriteErrorLog(Msg, Log.LogType.System_Log);
            }
        }
        /// <summary>
        /// Dispatches each changed item of the HelixFillRun group by its client handle. Handles
        /// 1-12 and 21-32 are bucket states, 41-43 and 51-53 are feeder settings, 201-206 and
        /// 211-216 are suction values; listed gaps are ignored and unlisted handles match no case,
        /// so they also change nothing.
        /// </summary>
        private void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            try
            {
                foreach (Item item in values)  /////////////////////////////////////根据客戶端句柄标识数据项
                {
                    switch (item.ClientHandle)
                    {
                        // Handles 1-12 are M-feeder bucket states, and the handle is passed
                        // unchanged as the bucket number; this matches the M slots, whose
                        // ClientHandle equals their BucketNo.
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                            ShowBucektState(true, item.ClientHandle, item.BooleanValue); break;
                        // Handles 21-32 are A-feeder bucket states; subtracting 20 gives the
                        // bucket number, so handle 27 updates A bucket 7, which fits the A slots'
                        // ClientHandle of BucketNo + 20.
                        case 21:
                        case 22:
                        case 23:
                        case 24:
                        case 25:
                        case 26:
                        case 27:
                        case 28:
                        case 29:
                        case 30:
                        case 31:
                        case 32:
                            ShowBucektState(false, item.ClientHandle - 20, item.BooleanValue); break;
                        // Handles in the gaps between the used ranges are received but
                        // deliberately ignored.
                        case 13:
                        case 14:
                        case 15:
                        case 16:
                        case 17:
                        case 18:
                        case 19:
                        case 20:
                        case 33:
                        case 34:
                        case 35:
                        case 36:
                        case 37:
                        case 38:
                        case 39:
                        case 40:
                            break;
                        // 41-43 are the handles assigned to the M model at load; each one sets the
                        // matching BucketSetting flag, and the SF click handlers later read that
                        // flag to decide what to write.
                        case 41:
                            MFeederSettingNotify.BucketSetting_1 = item.BooleanValue; break;
                        case 42:
                            MFeederSettingNotify.BucketSetting_2 = item.BooleanValue; break;
                        case 43:
                            MFeederSettingNotify.BucketSetting_3 = item.BooleanValue; break;
                        case 44:
                        case 45:
                        case 46:
                        case 47:
                        case 48:
                        case 49:
                        case 50:
                            break;
                        case 51:
                            AFeederSettingNotify.BucketSetting_1 = item.BooleanValue; break;
                        case 52:
                            AFeederSettingNotify.BucketSetting_2 = item.BooleanValue; break;
                        case 53:
                            AFeederSettingNotify.BucketSetting_3 = item.BooleanValue; break;

                        // 201-203 set the M model's three SuctionState values straight from
                        // DecimalValue.
                        case 201:
                            MFeederSettingNotify.SuctionState_1 = item.DecimalValue; break;
                        case 202:
                            MFeederSettingNotify.SuctionState_2 = item.DecimalValue; break;
                        case 203:
                            MFeederSettingNotify.SuctionState_3 = item.DecimalValue; break;
                        case 204:
                            // 204-206 each store one of the three M suction bucket numbers and
                            // then recompute BucketDraw for all M slots, so every single change
                            // redraws the whole feeder.
                            if (MSuctionBucketNo.Count() > 0)
                            {
                                this.MSuctionBucketNo[0] = item.DecimalValue;
                                ShowBucketSuctionState(true);
                            }
                            break;
                        case 205:
                            if (MSuctionBucketNo.Count() > 1)
                            {
                                this.MSuctionBucketNo[1] = item.DecimalValue;
                                ShowBucketSuctionState(true);
                            }
                            break;
                        case 206:
                            if (MSuctionBucketNo.Count() > 2)
                            {
                                this.MSuctionBucketNo[2] = item.DecimalValue;
                                ShowBucketSuctionState(true);
                            }
                            break;
                        case 207:
                        case 208:
                        case 209:
                        case 210:
                            break;
                        // 211-213 and 214-216 mirror 201-206 for the A model and the
                        // ASuctionBucketNo array.
                        case 211:
                            AFeederSettingNotify.SuctionState_1 = item.DecimalValue; break;
                        case 212:
                            AFeederSettingNotify.SuctionState_2 = item.DecimalValue; break;
                        case 213:
                            AFeederSettingNotify.SuctionState_3 = item.DecimalValue; break;
                        case 214:
                            if (ASuctionBucketNo.Count() > 0)
                            {
                                ASuctionBucketNo[0] = item.DecimalValue;
                                ShowBucketSuctionState(false);
                            }
                            break;
                        case 215:
                            if (ASuctionBucketNo.Count() > 1)
                            {
                                ASuctionBucketNo[1] = item.DecimalValue;
                                ShowBucketSuctionState(false);
                            }
                            break;
                        case 216:
                            if (ASuctionBucketNo.Count() > 2)
                            {
                                ASuctionBucketNo[2] = item.DecimalValue;
                                ShowBucketSuctionState(false);
                            }
                            break;
                    }
                }
            }
            catch (Exception Msg)
            {
                // An exception ends processing of this batch; items after the failing one are not
                // applied.
                Log.GetIns().WriteErrorLog(Msg, Log.LogType.System_Log);
            }
        }
        /// <summary>
        /// Sets BucketDraw on every bucket slot of the chosen feeder (true for M, false for A)
        /// according to whether the slot's BucketNo appears in that feeder's suction array. For
        /// example, with MSuctionBucketNo {2, 5, 9}, the M slots numbered 2, 5 and 9 get true and
        /// all others false.
        /// </summary>
        private void ShowBucketSuctionState(bool M)
        {
            try
            {
                Type t;
                if (M)
                {
                    t = MFeederSettingNotify.GetType();
                }
                else
                {
                    t = AFeederSettingNotify.GetType();
                }
                //获取要显示类的所有属性
                PropertyInfo[] p = t.GetProperties();
                // Only properties whose value's runtime type is named BucketSettingNotify are
                // treated as slots. A property whose getter returns null throws at GetType, and
                // the catch then ends the pass for the remaining properties.
                foreach (PropertyInfo i in p)
                {
                    if (i != null)
                    {
                        Object obj;
                        if (M)
                        {
                            obj = i.GetValue(MFeederSettingNotify, null);
                        }
                        else
                        {
                            obj = i.GetValue(AFeederSettingNotify, null);
                        }
                        if (obj.GetType().Name == "BucketSettingNotify")
                        {
                            BucketSettingNotify bp = null;
                            bp = (BucketSettingNotify)obj;
                            if (bp != null)
                            {
                                // The assignment is made in both directions, so a bucket that
                                // leaves the suction array is cleared on the next change as well.
                                bp.BucketDraw = (M ? MSuctionBucketNo : ASuctionBucketNo).Contains(bp.BucketNo);
                            }
                        }
                    }
                }
            }
            catch (Exception Msg)
            {
                Log.GetIns().WriteErrorLog(Msg, Log.LogType.System_Log);
            }
        }
        /// <summary>
        /// Sets BucketSetting on the first slot of the chosen feeder whose BucketNo equals the
        /// ClientHandle argument. Callers pass a bucket number here (handle minus 20 for A), and
        /// when no slot matches, nothing changes.
        /// </summary>
        private void ShowBucektState(bool M, int ClientHandle, bool Value)
        {
            try
            {
                Type t;
                if (M)
                {
                    t = MFeederSettingNotify.GetType();
                }
                else
                {
                    t = AFeederSettingNotify.GetType();
                }
                //获取要显示类的所有属性
                PropertyInfo[] p = t.GetProperties();
                foreach (PropertyInfo i in p)
                {
                    if (i != null)
                    {
                        Object obj;
                        if (M)
                        {
                            obj = i.GetValue(MFeederSettingNotify, null);
                        }
                        else
                        {
                            obj = i.GetValue(AFeederSettingNotify, null);
                        }
                        if (obj.GetType().Name == "BucketSettingNotify")
                        {
                            BucketSettingNotify bp = null;
                            bp = (BucketSettingNotify)obj;
                            if (bp != null)
                            {
                                if (bp.BucketNo == ClientHandle)
                                {
                                    bp.BucketSetting = Value;
                                    // Leaving the loop after the first match means that only one
                                    // slot is updated even if two slots share a BucketNo.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Msg)
            {
                Log.GetIns().WriteErrorLog(Msg, Log.LogType.System_Log);
            }
        }
        /// <summary>
        /// Labels bucket slots from the first table of the machine's channel data. For each row,
        /// ChannelType selects the feeder and ChannelNo selects the slot by BucketNo; the matched
        /// slot then gets the material label, PLC bucket number and area number. A null set or a
        /// set with no tables is skipped silently.
        /// </summary>
        private void ShowBucektMS(DataSet ds)
        {
            try
            {
                if (ds != null)
                {
                    if (ds.Tables != null)
                    {
                        if (ds.Tables.Count > 0)
                        {
                            Type tM = MFeederSettingNotify.GetType();
                            PropertyInfo[] pM = tM.GetProperties();
                            Type tA = AFeederSettingNotify.GetType();
                            PropertyInfo[] pA = tA.GetProperties();
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                // ChannelType is compared as text: "1" selects the M feeder, "2"
                                // selects the A feeder, and rows of any other type are skipped.
                                if (ds.Tables[0].Rows[i]["ChannelType"].ToString() == "1")
                                {
                                    foreach (PropertyInfo item in pM)
                                    {
                                        if (item != null)
                                        {
                                            Object obj;
                                            obj = item.GetValue(MFeederSettingNotify, null);
                                            if (obj.GetType().Name == "BucketSettingNotify")
                                            {
                                                BucketSettingNotify bp = null;
                                                bp = (BucketSettingNotify)obj;
                                                if (bp != null)
                                                {
                                                    // ChannelNo is parsed again for each property tried;
                                                    // a value that is not an integer throws
                                                    // FormatException, and the catch then stops
                                                    // labelling all remaining rows.
                                                    if (bp.BucketNo == int.Parse(ds.Tables[0].Rows[i]["ChannelNo"].ToString()))
                                                    {
                                                        // The label joins two columns with a dash, so
                                                        // BucketNo 3 and MaterialNo 105 give "3-105".
                                                        // PLCBucketNo and AreaNo are parsed as integers and
                                                        // are later written to the PLC by the ST click
                                                        // handlers.
                                                        bp.MaterialNo = ds.Tables[0].Rows[i]["BucketNo"].ToString() + "-" + ds.Tables[0].Rows[i]["MaterialNo"].ToString();
                                                        bp.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                                        bp.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (ds.Tables[0].Rows[i]["ChannelType"].ToString() == "2")
                                {
                                    foreach (PropertyInfo item in pA)
                                    {
                                        if (item != null)
                                        {
                                            Object obj;
                                            obj = item.GetValue(AFeederSettingNotify, null);
                                            if (obj.GetType().Name == "BucketSettingNotify")
                                            {
                                                BucketSettingNotify bp = null;
                                                bp = (BucketSettingNotify)obj;
                                                if (bp != null)
                                                {
                                                    if (bp.BucketNo == int.Parse(ds.Tables[0].Rows[i]["ChannelNo"].ToString()))
                                                    {
                                                        // Same assignments as the M branch, applied to the A
                                                        // model's slot with the matching BucketNo.
                                                        bp.MaterialNo = ds.Tables[0].Rows[i]["BucketNo"].ToString() + "-" + ds.Tables[0].Rows[i]["MaterialNo"].ToString();
                                                        bp.PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                                        bp.AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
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
                }
            }
            catch (Exception Msg)
            {
                Log.GetIns().WriteErrorLog(Msg, Log.LogType.System_Log);
            }
        }
        /// <summary>
        /// Completion callback for writes on the HelixFillRun group; its results are not inspected.
        /// </summary>
        private void IOPCGroupManualP_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {

        }
        /// <summary>
        /// Lays out both feeders from one read of handles 1-72, in six bands of twelve: 1-12, 13-24
        /// and 25-36 fill M rows 0-2, and 37-48, 49-60 and 61-72 fill A rows 0-2. Within a band, in
        /// handle order, each item whose value is true takes the next of that row's four slots, and
        /// a band with no true item collapses its grid row.
        /// </summary>
        private void IOPCGroupSuctionSettingSyncReadComplete(Item[] ItemValues)
        {
            try
            {
                // iR is the next free slot in the current band, starting at 1, so iR still at 1
                // after a loop means the band had no true item. Row and Row2 count the visible M
                // and A rows, starting from three each.
                int iR = 1;
                int Row = 3;
                int Row2 = 3;
                // Items are sorted by handle so that slots fill in bucket order, whatever order
                // the server returns them in.
                foreach (Item item in ItemValues.Where(c => c.ClientHandle >= 1 && c.ClientHandle <= 12).OrderBy(s => s.ClientHandle))
                {
                    if (item.BooleanValue)
                    {
                        switch (iR)
                        {
                            // Only cases 1-4 exist, so a fifth or later true item in a band still
                            // raises iR but is not shown.
                            case 1:
                                MFeederSettingNotify.BucketSettingNotify_01.BucketNo = item.ClientHandle;
                                // Every slot given a bucket gets ShowBucket set to false; slots
                                // that receive no bucket keep whatever values they already had.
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
                        iR++;
                    }
                }
                if (iR == 1)
                {
                    // No enabled bucket in this band, so its row gets zero height and one row is
                    // taken off the M count.
                    this.GridM.RowDefinitions[0].Height = new GridLength(0);
                    Row--;
                }
                iR = 1;
                foreach (Item item in ItemValues.Where(c => c.ClientHandle >= 13 && c.ClientHandle <= 24).OrderBy(s => s.ClientHandle))
                {
                    if (item.BooleanValue)
                    {
                        switch (iR)
                        {
                            case 1:
                                // The band offset brings the number back to 1-12. For example,
                                // true items at handles 15 and 20 give slot 05 BucketNo 3 and slot
                                // 06 BucketNo 8.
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
                        iR++;
                    }
                }
                if (iR == 1)
                {
                    this.GridM.RowDefinitions[1].Height = new GridLength(0);
                    Row--;
                }
                iR = 1;
                foreach (Item item in ItemValues.Where(c => c.ClientHandle >= 25 && c.ClientHandle <= 36).OrderBy(s => s.ClientHandle))
                {
                    if (item.BooleanValue)
                    {
                        switch (iR)
                        {
                            case 1:
                                // Third M band: handle minus 24, so handle 30 becomes bucket 6.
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
                        iR++;
                    }
                }
                if (iR == 1)
                {
                    this.GridM.RowDefinitions[2].Height = new GridLength(0);
                    Row--;
                }

                //取出皮带出料斗
                iR = 1;
                foreach (Item item in ItemValues.Where(c => c.ClientHandle >= 37 && c.ClientHandle <= 48).OrderBy(s => s.ClientHandle))
                {
                    if (item.BooleanValue)
                    {
                        switch (iR)
                        {
                            case 1:
                                // A-feeder buckets are renumbered from 1 by subtracting 36, while
                                // ClientHandle gets 20 added. For example, handle 40 gives
                                // BucketNo 4 and ClientHandle 24, which is the data-change handle
                                // that carries that bucket's state.
                                AFeederSettingNotify.BucketSettingNotify_01.BucketNo = item.ClientHandle - 36;
                                AFeederSettingNotify.BucketSettingNotify_01.ShowBucket = false;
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
                        iR++;
                    }
                }
                if (iR == 1)
                {
                    this.GridA.RowDefinitions[0].Height = new GridLength(0);
                    Row2--;
                }
                iR = 1;
                foreach (Item item in ItemValues.Where(c => c.ClientHandle >= 49 && c.ClientHandle <= 60).OrderBy(s => s.ClientHandle))
                {
                    if (item.BooleanValue)
                    {
                        switch (iR)
                        {
                            case 1:
                                // Second A band: handle 53 gives BucketNo 5 and ClientHandle 25.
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
                        iR++;
                    }
                }
                if (iR == 1)
                {
                    this.GridA.RowDefinitions[1].Height = new GridLength(0);
                    Row2--;
                }
                iR = 1;
                foreach (Item item in ItemValues.Where(c => c.ClientHandle >= 61 && c.ClientHandle <= 72).OrderBy(s => s.ClientHandle))
                {
                    if (item.BooleanValue)
                    {
                        switch (iR)
                        {
                            case 1:
                                // Third A band: handle 65 gives BucketNo 5 and ClientHandle 25.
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
                        iR++;
                    }
                }
                if (iR == 1)
                {
                    this.GridA.RowDefinitions[2].Height = new GridLength(0);
                    Row2--;
                }

                // The two feeder areas share the body height in proportion to their visible rows.
                // For example, M with one empty band and A with all three filled gives star
                // heights 2 and 3; a feeder with no buckets at all gets a height of 0*.
                this.GridBody.RowDefinitions[1].Height = new GridLength(Row, GridUnitType.Star);
                this.GridBody.RowDefinitions[2].Height = new GridLength(Row2, GridUnitType.Star);
            }
            catch (Exception Msg)
            {
                Log.GetIns().WriteErrorLog(Msg, Log.LogType.System_Log);
            }
        }
        /// <summary>
        /// Inverts one of the M feeder's three BucketSetting flags, chosen by BucketNo 1-3, and
        /// writes the result to the given handle. Any other BucketNo leaves res false, so false is
        /// written.
        /// </summary>
        private void fs_z_01_ccSFClick(int ClientHanle, int BucketNo)
        {
            bool res = false;
            switch (BucketNo)
            {
                case 1: res = !MFeederSettingNotify.BucketSetting_1; break;
                case 2: res = !MFeederSettingNotify.BucketSetting_2; break;
                case 3: res = !MFeederSettingNotify.BucketSetting_3; break;
            }
            WriteState(ClientHanle, res);
        }
        /// <summary>
        /// Inverts the BucketSetting of the M slot whose BucketNo matches and writes three values
        /// in one request: the new state on ClientHanle, AreaNo on BucketNo + 60, and PLCBucketNo
        /// on BucketNo + 80. If no slot matches, nothing is written.
        /// </summary>
        private void fs_z_01_ccSTClick(int ClientHanle, int BucketNo)
        {
            try
            {
                bool res = false;
                Type t = MFeederSettingNotify.GetType();
                //获取要显示类的所有属性
                PropertyInfo[] p = t.GetProperties();
                BucketSettingNotify bp = null;
                Dictionary<int, object> dic = new Dictionary<int, object>();
                foreach (PropertyInfo i in p)
                {
                    if (i != null)
                    {
                        Object obj;
                        obj = i.GetValue(MFeederSettingNotify, null);
                        if (obj.GetType().Name == "BucketSettingNotify")
                        {
                            bp = null;
                            bp = (BucketSettingNotify)obj;
                            if (bp != null)
                            {
                                if (bp.BucketNo == BucketNo)
                                {
                                    res = !bp.BucketSetting;
                                    dic.Add(ClientHanle, res);
                                    // For example, bucket 5 clicked with handle 5 gives keys 5, 65
                                    // and 85. A key that equals one already added makes
                                    // Dictionary.Add throw, and the catch then skips the write.
                                    dic.Add(BucketNo + 60, bp.AreaNo);
                                    dic.Add(BucketNo + 80, bp.PLCBucketNo);
                                    break;
                                }
                            }
                        }
                    }
                }
                if (dic.Count > 0)
                {
                    WriteState(dic);
                }
            }
            catch (Exception Msg)
            {
                Log.GetIns().WriteErrorLog(Msg, Log.LogType.System_Log);
            }
        }
        /// <summary>
        /// A-feeder counterpart of the M SF handler: it inverts
        /// AFeederSettingNotify.BucketSetting_1..3 by BucketNo 1-3 and writes false for any other
        /// BucketNo.
        /// </summary>
        private void fs_f_01_ccSFClick(int ClientHanle, int BucketNo)
        {
            try
            {
                bool res = false;
                switch (BucketNo)
                {
                    case 1: res = !AFeederSettingNotify.BucketSetting_1; break;
                    case 2: res = !AFeederSettingNotify.BucketSetting_2; break;
                    case 3: res = !AFeederSettingNotify.BucketSetting_3; break;
                }
                WriteState(ClientHanle, res);
            }
            catch (Exception Msg)
            {
                Log.GetIns().WriteErrorLog(Msg, Log.LogType.System_Log);
            }
        }
        /// <summary>
        /// A-feeder counterpart of the M ST handler: it finds the A slot by BucketNo and writes the
        /// inverted state, AreaNo and PLCBucketNo together.
        /// </summary>
        private void fs_f_01_ccSTClick(int ClientHanle, int BucketNo)
        {
            try
            {
                bool res = false;
                Type t = AFeederSettingNotify.GetType();
                //获取要显示类的所有属性
                PropertyInfo[] p = t.GetProperties();
                BucketSettingNotify bp = null;
                Dictionary<int, object> dic = new Dictionary<int, object>();
                foreach (PropertyInfo i in p)
                {
                    if (i != null)
                    {
                        Object obj;
                        obj = i.GetValue(AFeederSettingNotify, null);
                        if (obj.GetType().Name == "BucketSettingNotify")
                        {
                            bp = null;
                            bp = (BucketSettingNotify)obj;
                            if (bp != null)
                            {
                                if (bp.BucketNo == BucketNo)
                                {
                                    res = !bp.BucketSetting;
                                    dic.Add(ClientHanle, res);
                                    // These use the same +60 and +80 offsets as the M handler, so
                                    // bucket 5 on either feeder targets handles 65 and 85.
                                    dic.Add(BucketNo + 60, bp.AreaNo);
                                    dic.Add(BucketNo + 80, bp.PLCBucketNo);
                                    break;
                                }
                            }
                        }
                    }
                }
                if (dic.Count > 0)
                {
                    WriteState(dic);
                }
            }
            catch (Exception Msg)
            {
                Log.GetIns().WriteErrorLog(Msg, Log.LogType.System_Log);
            }
        }
        /// <summary>
        /// Writes several values to the HelixFillRun group in one asynchronous request, with keys
        /// taken as client handles. Each matched item copies Byte and DecimalDigit from the group's
        /// own item definition, so only the value comes from the caller.
        /// </summary>
        private void WriteState(Dictionary<int, object> dicValue)
        {
            try
            {
                List<Item> ListItems = new List<Item>();
                // Items are collected in the group's order, not the dictionary's, and keys with no
                // matching group item are dropped.
                foreach (var e in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    foreach (var item in dicValue.Keys)
                    {
                        if (item == e.ClientHandle)
                        {
                            Item INew = new Item();
                            INew.ClientHandle = e.ClientHandle;
                            INew.Byte = e.Byte;
                            INew.DecimalDigit = e.DecimalDigit;
                            INew.Value = dicValue[item];
                            ListItems.Add(INew);
                            break;
                        }
                    }
                }
                if (ListItems.Count > 0)
                {
                    // The request is sent only if at least one key matched, and it is tagged with
                    // the group's TransactionID; its completion goes to the empty handler.
                    IOPCGroupManualP.AsyncWrite(ListItems.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
                }
            }
            catch (Exception Msg)
            {
                Log.GetIns().WriteErrorLog(Msg, Log.LogType.System_Log);
            }
        }
        /// <summary>
        /// Single-value form: it builds one item for the first group item with the given handle,
        /// copying that item's Byte and DecimalDigit, and sends nothing when no item has that
        /// handle.
        /// </summary>
        private void WriteState(int ClientHanle, bool Value)
        {
            try
            {
                List<Item> ListItems = new List<Item>();
                foreach (var e in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    if (e.ClientHandle == ClientHanle)
                    {
                        Item INew = new Item();
                        INew.ClientHandle = e.ClientHandle;
                        INew.Byte = e.Byte;
                        INew.DecimalDigit = e.DecimalDigit;
                        INew.Value = Value;
                        ListItems.Add(INew);
                        break;
                    }
                }
                if (ListItems.Count > 0)
                {
                    IOPCGroupManualP.AsyncWrite(ListItems.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
                }
            }
            catch (Exception Msg)
            {
                Log.GetIns().WriteErrorLog(Msg, Log.LogType.System_Log);
            }
        }

    }
}
