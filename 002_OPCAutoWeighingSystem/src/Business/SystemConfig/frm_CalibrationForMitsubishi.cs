/*
 * Runs a calibration dialog for up to three scales over one OPC group. Each scale panel sends
 * commands by writing 1 to boolean items: read zero, read calibration value, calibrate with a test
 * weight, and zero setting. The panel then shows the values the group reports back. The
 * constructor finds the machine's device channel. InitLoad then enables panels from the settings,
 * rebuilds the CheckScale group with DataChangeEventHandler and the write-complete handler, and
 * hosts the live readout control. Incoming numeric items are scaled by their decimal digits into
 * the three shared ScaleRealTimeNotify objects and the panel labels, and boolean items colour the
 * matching buttons. A completed button write starts a countdown whose expiry writes 0 to every
 * boolean item; closing the form sends the same reset before the group is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using AutoScale.BLL;
using System.Reflection;
using System.Drawing;
using DeviceService.Device;
using DeviceService;
using Common;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// Client handles carry the meaning of every item here. Handles 1–3, 4–6 and 7–9 are the
    /// numeric test weight, zero value and calibration value of panels 1, 2 and 3. Handles 13–16,
    /// 17–20 and 21–24 are the boolean read-zero, read-calibration, calibrate and zero-setting
    /// commands of the same panels.
    /// </summary>
    public class frm_CalibrationForMitsubishi : Form
    {
        SystemSetting systemSetting;
        /// <summary>
        /// Comes from the shared OPCSystemSetting and is used only to check for, remove and create
        /// the CheckScale group.
        /// </summary>
        DeviceService.IOPCServer IOPCServer;
        /// <summary>
        /// The channel whose LineNo equals MachineID as a string. Its Name prefixes the group name,
        /// so a null here makes InitLoad and FormClosed fail into their catch blocks.
        /// </summary>
        DeviceService.Device.Channel<Group<Item>> IDeviceChannel;
        /// <summary>
        /// Created in InitLoad. Every write and the TransactionID used to match write completions
        /// go through it. It stays null if InitLoad fails or the old group cannot be removed.
        /// </summary>
        IOPCGroup IOPCGroupCheckScale;
        List<SystemConfig> listCheckScale = new List<SystemConfig>();
        /// <summary>
        /// Started only when a button write completes. On expiry it calls OffAllStatus, so each
        /// command bit stays at 1 only until the countdown ends.
        /// </summary>
        Dountdown DountdownReset;
        /// <summary>
        /// Together with systemSetting.liquidMSection, this decides whether any panel is enabled
        /// and whether closing the form resets the command bits.
        /// </summary>
        bool IsManualMode = false;

        /// <summary>
        /// 语系
        /// </summary>
        DataTable dtLang = new DataTable();
        /// <summary>
        /// Builds the controls only. No channel, group or countdown is set up and InitLoad is not
        /// run, so button clicks here end in the catch block.
        /// </summary>
        public frm_CalibrationForMitsubishi()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The three notify objects are passed to ucRelayTankValue and are also written by
        /// DataChangeEventHandler, so both work on the same instances.
        /// </summary>
        private ScaleRealTimeNotify HostRealTimeValue;
        private ScaleRealTimeNotify DeputyRealTimeValue;
        private ScaleRealTimeNotify LiquidRealTimeValue;
        private ucRelayTankValue ucRelayTankValue;
        /// <summary>
        /// The server, channel and all settings must be assigned before InitLoad runs, because
        /// InitLoad reads every one of them.
        /// </summary>
        public frm_CalibrationForMitsubishi(SystemSetting systemSetting, bool isManualMode, ScaleRealTimeNotify HostRealTimeValue, ScaleRealTimeNotify DeputyRealTimeValue, ScaleRealTimeNotify LiquidRealTimeValue)
        {
            InitializeComponent();
            IOPCServer = OPCSystemSetting.IOPCServer;
            // FirstOrDefault yields null when no channel's LineNo matches the machine id. If
            // several match, the first one is used.
            IDeviceChannel = OPCSystemSetting.IDeviceService.ListItems.Where(line => line.LineNo == systemSetting.MachineID.ToString()).FirstOrDefault();
            this.systemSetting = systemSetting;//基础设定值
            this.IsManualMode = isManualMode;
            this.HostRealTimeValue = HostRealTimeValue;
            this.DeputyRealTimeValue = DeputyRealTimeValue;
            this.LiquidRealTimeValue = LiquidRealTimeValue;
            InitLoad();
        }

        /// <summary>
        /// Runs panel enabling, group creation, countdown setup and readout hosting in that order.
        /// Any exception is logged and the steps after it are skipped, so a settings parse error
        /// leaves the form without an OPC group.
        /// </summary>
        private void InitLoad()
        {
            try
            {
                // SetLanguage catches its own errors, so a word-bank failure only shows a message
                // and the OPC setup below still runs.
                SetLanguage();//多语系更换

                // Outside manual mode, or when liquidMSection is false, all three panels are
                // disabled. The OPC group is still created either way.
                if (IsManualMode && systemSetting.liquidMSection)//手自动模式下子母浆已经加入系统，则可以进行校秤
                {
                    // Worked example: ScaleType "SP" with MachineType "1" disables panel 3 (length
                    // 2), disables panel 2 (second character is P), and leaves panel 1 enabled.
                    groupBox3.Enabled = systemSetting.ScaleType.Length > 2;

                    if (systemSetting.ScaleType.Length > 1)
                    {
                        // int.Parse throws on a non-numeric MachineType. The exception jumps to
                        // the catch, so group creation never happens.
                        if (int.Parse(systemSetting.MachineType) < 2 && systemSetting.ScaleType[1].ToString() == "P")//设备属于只有一台秤 且秤属性皮带秤时关闭
                        {
                            groupBox2.Enabled = false;
                        }
                    }
                    else
                    {
                        // A ScaleType of one character or less always disables panel 2.
                        groupBox2.Enabled = false;
                    }
                    // With an empty ScaleType, ScaleType[0] throws here, and InitLoad stops before
                    // the group is created.
                    if (int.Parse(systemSetting.MachineType) < 2 && systemSetting.ScaleType[0].ToString() == "P")//设备属于只有一台秤 且秤属性皮带秤时关闭
                    {
                        groupBox1.Enabled = false;
                    }
                }
                else
                {
                    groupBox1.Enabled = false;
                    groupBox2.Enabled = false;
                    groupBox3.Enabled = false;
                }

                //创建组
                if (IOPCServer.ExistGroup(this.IDeviceChannel.Name + "_CheckScale"))
                {
                    // A leftover group with the same name is removed first. A fresh group is
                    // created only when RemoveGroup returns true; otherwise IOPCGroupCheckScale
                    // stays unset.
                    if (IOPCServer.RemoveGroup(this.IDeviceChannel.Name + "_CheckScale"))
                    {
                        // DataChangeEventHandler is passed as the data-change callback. The
                        // existence check uses the channel name plus "_CheckScale", while
                        // CreateGroup receives only "CheckScale".
                        IOPCGroupCheckScale = IOPCServer.CreateGroup(this.IDeviceChannel, "CheckScale", DataChangeEventHandler);
                        IOPCGroupCheckScale.AsyncWriteComplete += IOPCGroupCheckScale_AsyncWriteComplete;
                        // bindList only looks up the named group in the channel and changes no
                        // state.
                        bindList(IDeviceChannel, "MS_RelayTankCalibrationData");//中间桶数据在工艺中是启用的

                    }
                }
                else
                {
                    // Same creation and wiring as the branch above, used when no group of that
                    // name exists yet.
                    IOPCGroupCheckScale = IOPCServer.CreateGroup(this.IDeviceChannel, "CheckScale", DataChangeEventHandler);
                    IOPCGroupCheckScale.AsyncWriteComplete += IOPCGroupCheckScale_AsyncWriteComplete;
                    bindList(IDeviceChannel, "MS_RelayTankCalibrationData");//中间桶数据在工艺中是启用的
                }
                // The countdown is built with 3 and subscribed here, but nothing starts it except
                // a matching write completion.
                DountdownReset = new Dountdown(3);
                DountdownReset.TimeElapsedComplete += new DeviceService.NetWork.ReceiveEvent.DountdownEventArgs(DountdownReset_TimeElapsedComplete);

                // The hosted control receives the same three notify objects that
                // DataChangeEventHandler updates. The ElementHost shows it at the bottom of the
                // tab.
                this.ucRelayTankValue = new ucRelayTankValue(HostRealTimeValue, DeputyRealTimeValue, LiquidRealTimeValue);
                this.RealTimeControl.Child = this.ucRelayTankValue;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.OpcClient);
            }
        }

        /// <summary>
        /// Fired when the countdown ends. It clears all boolean command items so that a pulse
        /// written by a button does not stay set.
        /// </summary>
        private void DountdownReset_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                OffAllStatus();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.OpcClient);
            }
        }

        /// <summary>
        /// Starts the reset countdown only for writes sent with the group's current TransactionID,
        /// which are the button writes.
        /// </summary>
        private void IOPCGroupCheckScale_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                int requestid;
                // A handle that does not parse leaves requestid at 0, which matches only when
                // TransactionID is itself 0.
                int.TryParse(requestHandle.ToString(), out requestid);
                //写一条数据反馈回来启动倒计时进行数据复位
                if (requestid == IOPCGroupCheckScale.DeviceGroup.TransactionID)
                {
                    // OffAllStatus writes with TransactionID + 1, so its own completion never
                    // matches here and the countdown cannot restart itself in a loop.
                    DountdownReset.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.OpcClient);
            }
        }

        /// <summary>
        /// Called by the OPC group with changed items. Byte 1 marks a numeric item and Byte 0 a
        /// boolean item; any other Byte value is ignored.
        /// </summary>
        private void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            try
            {
                // A null batch does nothing. An empty array just skips the loop.
                if (values != null)
                {
                    foreach (var item in values)
                    {
                        if (item.Byte == 1)
                        {
                            switch (item.ClientHandle)
                            {
                                case 1:
                                    // The raw value is divided by 10 to the power of DecimalDigit.
                                    // For example, DecimalValue 12345 with DecimalDigit 2 gives
                                    // 123.45, which is parsed back into a decimal.
                                    this.HostRealTimeValue.Check_Value = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());//实时值
                                    break;
                                case 2:
                                    this.HostRealTimeValue.Zero_AQ = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());//实时值
                                    break;
                                case 3:
                                    this.HostRealTimeValue.Check_AQ = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());//实时值
                                    break;
                                case 4:
                                    this.DeputyRealTimeValue.Check_Value = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());//实时值
                                    break;
                                case 5:
                                    this.DeputyRealTimeValue.Zero_AQ = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());//实时值
                                    break;
                                case 6:
                                    this.DeputyRealTimeValue.Check_AQ = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());//实时值
                                    break;
                                case 7:
                                    this.LiquidRealTimeValue.Check_Value = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());//实时值
                                    break;
                                case 8:
                                    this.LiquidRealTimeValue.Zero_AQ = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());//实时值
                                    break;
                                case 9:
                                    this.LiquidRealTimeValue.Check_AQ = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());//实时值
                                    break;
                                // Handles 10–12 update no notify object but still reach bindTextUI
                                // below, which also ignores them.
                                case 10:
                                    break;
                                case 11:
                                    break;
                                case 12:
                                    break;
                                default:
                                    break;
                            }
                            // The same scaled value goes to the labels. bindTextUI has no case for
                            // 1, 4 or 7, so test weights update only the notify objects.
                            bindTextUI(item.ClientHandle, decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString()));
                        }
                        else if (item.Byte == 0)
                        {
                            // No case here does anything; the button colouring happens in
                            // bindLableUI.
                            switch (item.ClientHandle)
                            {
                                case 13:
                                    break;
                                case 14:
                                    break;
                                case 15:
                                    break;
                                case 16:
                                    break;
                                case 17:
                                    break;
                                case 18:
                                    break;
                                case 19:
                                    break;
                                case 20:
                                    break;
                                case 21:
                                    break;
                                case 22:
                                    break;
                                case 23:
                                    break;
                                case 24:
                                    break;
                                case 25:
                                    break;
                                case 26:
                                    break;
                                case 27:
                                    break;
                                case 28:
                                    break;
                                default:
                                    break;
                            }
                            bindLableUI(item.ClientHandle, item.BooleanValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The try wraps the whole loop, so one item that fails to scale or parse also
                // drops every later item in the same batch.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.OpcClient);
            }
        }
        /// <summary>
        /// Lets bindLableUI re-enter itself on the UI thread through Control.Invoke.
        /// </summary>
        private delegate void dgvDelegate(int ClientHandle, bool Value);
        /// <summary>
        /// Colours a command button light green while its bit is true and back to the system
        /// control colour when false. Handles 13–16, 17–20 and 21–24 map to panels 1, 2 and 3.
        /// </summary>
        private void bindLableUI(int ClientHandle, bool Value)
        {
            try
            {
                // OPC callbacks can arrive off the UI thread. Invoke runs this same method on
                // tabPage1's thread and blocks the caller until it finishes.
                if (this.tabPage1.InvokeRequired)
                {
                    this.tabPage1.Invoke(new dgvDelegate(bindLableUI), ClientHandle, Value);
                }
                else
                {
                    switch (ClientHandle)
                    {
                        case 13:
                            this.btnReadZeroValue1.BackColor = Value ? Color.LightGreen : SystemColors.Control;
                            break;
                        case 14:
                            this.btnReadCalibrationValue1.BackColor = Value ? Color.LightGreen : SystemColors.Control;
                            break;
                        case 15:
                            this.btnCalibrate1.BackColor = Value ? Color.LightGreen : SystemColors.Control;
                            break;
                        case 16:
                            this.btnZeroSetting1.BackColor = Value ? Color.LightGreen : SystemColors.Control;
                            break;
                        case 17:
                            this.btnReadZeroValue2.BackColor = Value ? Color.LightGreen : SystemColors.Control;
                            break;
                        case 18:
                            this.btnReadCalibrationValue2.BackColor = Value ? Color.LightGreen : SystemColors.Control;
                            break;
                        case 19:
                            this.btnCalibrate2.BackColor = Value ? Color.LightGreen : SystemColors.Control;
                            break;
                        case 20:
                            this.btnZeroSetting2.BackColor = Value ? Color.LightGreen : SystemColors.Control;
                            break;
                        case 21:
                            this.btnReadZeroValue3.BackColor = Value ? Color.LightGreen : SystemColors.Control;
                            break;
                        case 22:
                            this.btnReadCalibrationValue3.BackColor = Value ? Color.LightGreen : SystemColors.Control;
                            break;
                        case 23:
                            this.btnCalibrate3.BackColor = Value ? Color.LightGreen : SystemColors.Control;
                            break;
                        case 24:
                            this.btnZeroSetting3.BackColor = Value ? Color.LightGreen : SystemColors.Control;
                            break;
                        // Handles 25–28 are cleared by OffAllStatus but have no button to colour.
                        case 25:
                            break;
                        case 26:
                            break;
                        case 27:
                            break;
                        case 28:
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.OpcClient);
            }
        }
        /// <summary>
        /// Lets bindTextUI re-enter itself on the UI thread through Control.Invoke.
        /// </summary>
        private delegate void dgvValueDelegate(int ClientHandle, decimal Value);
        /// <summary>
        /// Marshals to the UI thread the same way as bindLableUI, then writes the scaled value into
        /// the matching panel label.
        /// </summary>
        private void bindTextUI(int ClientHandle, decimal Value)
        {
            try
            {
                if (this.tabPage1.InvokeRequired)
                {
                    this.tabPage1.Invoke(new dgvValueDelegate(bindTextUI), ClientHandle, Value);
                }
                else
                {
                    // Only zero values (2, 5, 8) and calibration values (3, 6, 9) have labels.
                    // Every other handle leaves the UI unchanged.
                    switch (ClientHandle)
                    {
                        case 2:
                            this.lblZeroValue1.Text = Value.ToString();
                            break;
                        case 3:
                            this.lblCalibrationValue1.Text = Value.ToString();
                            break;
                        case 5:
                            this.lblZeroValue2.Text = Value.ToString();
                            break;
                        case 6:
                            this.lblCalibrationValue2.Text = Value.ToString();
                            break;
                        case 8:
                            this.lblZeroValue3.Text = Value.ToString();
                            break;
                        case 9:
                            this.lblCalibrationValue3.Text = Value.ToString();
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.OpcClient);
            }
        }
        /// <summary>
        /// Finds the first group in the channel whose Name equals ListName and returns whether or
        /// not it exists, changing no field.
        /// </summary>
        private void bindList(Channel<Group<Item>> channel, string ListName)
        {
            try
            {
                //配方
                Group<Item> Recipe = channel.ListItems.Where(n => n.Name == ListName).FirstOrDefault();

                if (Recipe == null) return;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Shared Click handler for all twelve panel buttons. The button's Tag, set in
        /// InitializeComponent, picks the command, and each command item is copied from the group's
        /// own item definition before being written.
        /// </summary>
        private void btnReadZeroValue_Click(object sender, EventArgs e)
        {

            try
            {
                List<Item> WriteItemList = new List<Item>();
                Item itemwrite;
                Button button = (Button)sender;
                // The Tag string decides the case. A tag that matches no case falls to default and
                // nothing is written.
                switch (button.Tag.ToString())
                {
                    case "MS_ReadZeroValue":
                        WriteItemList.Clear();
                        foreach (var item in IOPCGroupCheckScale.DeviceGroup.ListItems)
                        {
                            if (item.ClientHandle == 13)
                            {
                                // A new Item is built rather than the group's own item being
                                // changed. Only ClientHandle, ItemID, Byte and DecimalDigit are
                                // copied, and Value is set to the command value.
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = "1";
                                WriteItemList.Add(itemwrite);
                                // The loop stops at the first item with the handle, so only one
                                // item is sent even if the list holds duplicates.
                                break;
                            }
                        }
                        break;
                    case "AS_ReadZeroValue":
                        WriteItemList.Clear();
                        foreach (var item in IOPCGroupCheckScale.DeviceGroup.ListItems)
                        {
                            if (item.ClientHandle == 17)
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = "1";
                                WriteItemList.Add(itemwrite);
                                break;
                            }
                        }
                        break;
                    case "LS_ReadZeroValue":
                        WriteItemList.Clear();
                        foreach (var item in IOPCGroupCheckScale.DeviceGroup.ListItems)
                        {
                            if (item.ClientHandle == 21)
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = "1";
                                WriteItemList.Add(itemwrite);
                                break;
                            }
                        }
                        break;
                    case "MS_ReadCalibrationValue":
                        WriteItemList.Clear();
                        foreach (var item in IOPCGroupCheckScale.DeviceGroup.ListItems)
                        {
                            if (item.ClientHandle == 14)
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = "1";
                                WriteItemList.Add(itemwrite);
                                break;
                            }
                        }
                        break;
                    case "AS_ReadCalibrationValue":
                        WriteItemList.Clear();
                        foreach (var item in IOPCGroupCheckScale.DeviceGroup.ListItems)
                        {
                            if (item.ClientHandle == 18)
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = "1";
                                WriteItemList.Add(itemwrite);
                                break;
                            }
                        }
                        break;
                    case "LS_ReadCalibrationValue":
                        WriteItemList.Clear();
                        foreach (var item in IOPCGroupCheckScale.DeviceGroup.ListItems)
                        {
                            if (item.ClientHandle == 22)
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = "1";
                                WriteItemList.Add(itemwrite);
                                break;
                            }
                        }
                        break;
                    // Unlike the other commands, this case has no break: it scans the whole list
                    // so that the calibrate bit (15) and the test weight (1) go out together in
                    // one write.
                    case "MS_Calibrate":
                        WriteItemList.Clear();
                        foreach (var item in IOPCGroupCheckScale.DeviceGroup.ListItems)
                        {
                            if (item.ClientHandle == 15)
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = "1";
                                WriteItemList.Add(itemwrite);
                            }
                            else if (item.ClientHandle == 1)//法码重
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                // The weight is scaled the opposite way from incoming values and
                                // truncated. For example, 20 with DecimalDigit 1 becomes 200. The
                                // NumericUpDown keeps its defaults (0 to 100, no decimal places),
                                // so the entry is a whole number.
                                itemwrite.Value = Math.Floor(double.Parse(nudWeight1.Value.ToString()) * Math.Pow(10, item.DecimalDigit));
                                WriteItemList.Add(itemwrite);
                            }
                        }
                        break;
                    // Same as the panel 1 calibrate case, using command handle 19, weight handle 4
                    // and nudWeight2.
                    case "AS_Calibrate":
                        WriteItemList.Clear();
                        foreach (var item in IOPCGroupCheckScale.DeviceGroup.ListItems)
                        {
                            if (item.ClientHandle == 19)
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = "1";
                                WriteItemList.Add(itemwrite);
                            }
                            else if (item.ClientHandle == 4)//法码重
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = Math.Floor(double.Parse(nudWeight2.Value.ToString()) * Math.Pow(10, item.DecimalDigit));
                                WriteItemList.Add(itemwrite);
                            }
                        }
                        break;
                    // Same again for panel 3, using command handle 23, weight handle 7 and
                    // nudWeight3.
                    case "LS_Calibrate":
                        WriteItemList.Clear();
                        foreach (var item in IOPCGroupCheckScale.DeviceGroup.ListItems)
                        {
                            if (item.ClientHandle == 23)
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = "1";
                                WriteItemList.Add(itemwrite);
                            }
                            else if (item.ClientHandle == 7)//法码重
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = Math.Floor(double.Parse(nudWeight3.Value.ToString()) * Math.Pow(10, item.DecimalDigit));
                                WriteItemList.Add(itemwrite);
                            }
                        }
                        break;
                    // The zero-setting commands write 1 to a single item, like the read commands.
                    case "MS_ZeroSetting":
                        WriteItemList.Clear();
                        foreach (var item in IOPCGroupCheckScale.DeviceGroup.ListItems)
                        {
                            if (item.ClientHandle == 16)
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = "1";
                                WriteItemList.Add(itemwrite);
                                break;
                            }
                        }
                        break;
                    case "AS_ZeroSetting":
                        WriteItemList.Clear();
                        foreach (var item in IOPCGroupCheckScale.DeviceGroup.ListItems)
                        {
                            if (item.ClientHandle == 20)
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = "1";
                                WriteItemList.Add(itemwrite);
                                break;
                            }
                        }
                        break;
                    case "LS_ZeroSetting":
                        WriteItemList.Clear();
                        foreach (var item in IOPCGroupCheckScale.DeviceGroup.ListItems)
                        {
                            if (item.ClientHandle == 24)
                            {
                                itemwrite = new Item();
                                itemwrite.ClientHandle = item.ClientHandle;
                                itemwrite.ItemID = item.ItemID;
                                itemwrite.Byte = item.Byte;
                                itemwrite.DecimalDigit = item.DecimalDigit;
                                itemwrite.Value = "1";
                                WriteItemList.Add(itemwrite);
                                break;
                            }
                        }
                        break;
                    default:
                        break;
                }
                // Nothing is sent when the tag is unknown or the group holds no item with the
                // wanted handle.
                if (WriteItemList.Count > 0)
                {
                    // The request handle is the current TransactionID, so completion of this write
                    // starts the reset countdown.
                    IOPCGroupCheckScale.AsyncWrite(WriteItemList.ToArray(), IOPCGroupCheckScale.DeviceGroup.TransactionID);
                }
            }
            catch (Exception ex)
            {
                // Unlike the OPC callbacks, failures here are shown to the operator as well as
                // logged, including a null group when InitLoad did not create one.
                MessageBox.Show(ex.Message);
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.OpcClient);
            }
        }

        /// <summary>
        /// Writes "0" to every boolean item of the group in one batch, which releases all command
        /// bits, including 25–28.
        /// </summary>
        private void OffAllStatus()
        {
            try
            {
                List<Item> WriteItemList = new List<Item>();
                foreach (var item in IOPCGroupCheckScale.DeviceGroup.ListItems.Where(b => b.Byte == 0))
                {
                    Item itemwrite = new Item();
                    itemwrite.ClientHandle = item.ClientHandle;
                    itemwrite.ItemID = item.ItemID;
                    itemwrite.Byte = item.Byte;
                    itemwrite.DecimalDigit = item.DecimalDigit;
                    itemwrite.Value = "0";
                    WriteItemList.Add(itemwrite);
                }
                if (WriteItemList.Count > 0)
                {
                    // The +1 marks this write so that IOPCGroupCheckScale_AsyncWriteComplete does
                    // not restart the countdown for it.
                    IOPCGroupCheckScale.AsyncWrite(WriteItemList.ToArray(), IOPCGroupCheckScale.DeviceGroup.TransactionID + 1);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.OpcClient);
            }
        }


        /// <summary>
        /// Resets the command bits before the form closes, but only under the same manual-mode and
        /// liquidMSection condition that allowed the panels to be enabled.
        /// </summary>
        private void frm_CalibrationForMitsubishi_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (IsManualMode && systemSetting.liquidMSection)
                {
                    OffAllStatus();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.OpcClient);
            }
        }

        /// <summary>
        /// Runs after FormClosing, so any reset write has already been issued. It then drops the
        /// group by the same name InitLoad checks for.
        /// </summary>
        private void frm_CalibrationForMitsubishi_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (IOPCServer.ExistGroup(this.IDeviceChannel.Name + "_CheckScale"))
                {
                    IOPCServer.RemoveGroup(this.IDeviceChannel.Name + "_CheckScale");
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.OpcClient);
            }
        }

        #region 多语系更新
        /// <summary>
        /// Loads caption rows for this form's Name from the word bank. It applies them to the
        /// control tree and then to strip fields found by reflection.
        /// </summary>
        private void SetLanguage()
        {
            try
            {
                B_WordBank bwb = new B_WordBank();

                // Each row is expected to carry ControlName and ControlText columns; ChgLang and
                // ChgLang2 read both.
                dtLang = bwb.GetMultiLanguageWords(this.Name);//根据窗口名称 获得相对应语系控件text的相关数据

                // A null or empty table leaves the designer captions in place.
                if (dtLang != null && dtLang.Rows.Count > 0)
                {
                    ChgLang(this, dtLang);
                    ChgLang2(dtLang);
                }


            }
            catch (Exception ex)
            {
                // The error is shown but not logged, and InitLoad carries on after it.
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Sets ctl's Text from the first row whose ControlName matches, then walks every child
        /// control in depth-first order.
        /// </summary>
        private void ChgLang(Control ctl, DataTable dt)
        {
            #region 控件名、控件text
            string ControlName = string.Empty;
            ControlName = ctl.Name;
            // When several rows share a name, only the first row returned by Select is used.
            DataRow[] drLang = dt.Select("ControlName='" + ControlName + "'");
            // The stored text holds a literal backslash-r backslash-n pair, which is turned into a
            // real line break here.
            if (drLang.Length > 0) ctl.Text = drLang[0]["ControlText"].ToString().Replace("\\r\\n", "\r\n");
            #endregion

            #region 循环查询下级控件，包括Panel控件、GroupBox控件等里面的下级控件
            foreach (object objControl in ctl.Controls)
            {
                // The match is on the exact full type name, so subclasses of Label, Button or
                // DataGridView fall to default and get only the generic Text update from the
                // recursion.
                switch (objControl.GetType().ToString())
                {
                    case "System.Windows.Forms.Label":
                        ControlName = ((Label)objControl).Name;
                        drLang = dt.Select("ControlName='" + ControlName + "'");
                        if (drLang.Length > 0)
                        {
                            StringBuilder sb = new StringBuilder(drLang[0]["ControlText"].ToString());
                            sb.Replace("\\r\\n", "\r\n");
                            ((Label)objControl).Text = sb.ToString();
                        }
                        break;
                    case "System.Windows.Forms.Button":
                        ControlName = ((Button)objControl).Name;
                        drLang = dt.Select("ControlName='" + ControlName + "'");
                        if (drLang.Length > 0)
                        {
                            StringBuilder sb = new StringBuilder(drLang[0]["ControlText"].ToString());
                            sb.Replace("\\r\\n", "\r\n");

                            ((Button)objControl).Text = sb.ToString();
                        }
                        break;
                    case "System.Windows.Forms.DataGridView":
                        foreach (DataGridViewColumn dgvColumn in ((DataGridView)objControl).Columns)
                        {
                            ControlName = dgvColumn.Name;
                            drLang = dt.Select("ControlName='" + ControlName + "'");
                            if (drLang.Length > 0)
                            {
                                StringBuilder sb = new StringBuilder(drLang[0]["ControlText"].ToString());
                                sb.Replace("\\r\\n", "\r\n");
                                dgvColumn.HeaderText = sb.ToString();
                            }
                        }
                        break;
                    default:
                        break;
                }
                // The recursive call also sets each child's Text by name, so labels and buttons
                // receive the same caption twice. DataGridView columns are not controls, so they
                // are reached only by the case above.
                ChgLang((Control)objControl, dt);//递归

            }
            #endregion
        }
        /// <summary>
        /// Uses reflection over this form's non-public instance fields. Fields whose type name is
        /// exactly ContextMenuStrip or StatusStrip get their items' captions from the same table.
        /// </summary>
        private void ChgLang2(DataTable dt)
        {
            #region 右键菜单及状态栏
            FieldInfo[] CFieldInfos = this.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            for (int i = 0; i < CFieldInfos.Length; i++)
            {
                switch (CFieldInfos[i].FieldType.Name)
                {
                    case "ContextMenuStrip":
                        ContextMenuStrip cms = (ContextMenuStrip)CFieldInfos[i].GetValue(this);
                        foreach (ToolStripMenuItem item in cms.Items)
                        {
                            DataRow[] drLang = dt.Select("ControlName='" + item.Name + "'");
                            if (drLang.Length > 0)
                            {
                                StringBuilder sb = new StringBuilder(drLang[0]["ControlText"].ToString());
                                sb.Replace("\\r\\n", "\r\n");
                                item.Text = sb.ToString();
                            }
                        }
                        break;
                    case "StatusStrip":
                        StatusStrip ss = (StatusStrip)CFieldInfos[i].GetValue(this);
                        foreach (var item in ss.Items)
                        {
                            if (item.GetType() == typeof(ToolStripStatusLabel))
                            {
                                ToolStripStatusLabel tsl = (ToolStripStatusLabel)item;
                                DataRow[] drLang = dt.Select("ControlName='" + tsl.Name + "'");
                                // Status labels take the text as stored, without the line-break
                                // conversion used elsewhere.
                                if (drLang.Length > 0) tsl.Text = drLang[0]["ControlText"].ToString();
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            #endregion
        }
        #endregion

        #region 窗体设计器生成的代码

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the components container when called from Dispose(); base.Dispose then releases
        /// the form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the three identical 200-pixel panels side by side and the ElementHost below them.
        /// Each button's Tag links it to a case in btnReadZeroValue_Click, and the FormClosing and
        /// FormClosed handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.nudWeight3 = new System.Windows.Forms.NumericUpDown();
            this.label14 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.btnReadZeroValue3 = new System.Windows.Forms.Button();
            this.lblCalibrationValue3 = new System.Windows.Forms.Label();
            this.btnReadCalibrationValue3 = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.lblZeroValue3 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnZeroSetting3 = new System.Windows.Forms.Button();
            this.btnCalibrate3 = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.nudWeight2 = new System.Windows.Forms.NumericUpDown();
            this.label13 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.btnReadZeroValue2 = new System.Windows.Forms.Button();
            this.lblCalibrationValue2 = new System.Windows.Forms.Label();
            this.btnReadCalibrationValue2 = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.lblZeroValue2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnZeroSetting2 = new System.Windows.Forms.Button();
            this.btnCalibrate2 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.nudWeight1 = new System.Windows.Forms.NumericUpDown();
            this.btnReadCalibrationValue1 = new System.Windows.Forms.Button();
            this.btnReadZeroValue1 = new System.Windows.Forms.Button();
            this.lblCalibrationValue1 = new System.Windows.Forms.Label();
            this.lblZeroValue1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnZeroSetting1 = new System.Windows.Forms.Button();
            this.btnCalibrate1 = new System.Windows.Forms.Button();
            this.RealTimeControl = new System.Windows.Forms.Integration.ElementHost();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWeight3)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWeight2)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWeight1)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(636, 435);
            this.tabControl1.TabIndex = 3;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.RealTimeControl);
            this.tabPage1.Controls.Add(this.groupBox3);
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(628, 409);
            this.tabPage1.TabIndex = 1;
            this.tabPage1.Text = "中间桶校秤";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.nudWeight3);
            this.groupBox3.Controls.Add(this.label14);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.btnReadZeroValue3);
            this.groupBox3.Controls.Add(this.lblCalibrationValue3);
            this.groupBox3.Controls.Add(this.btnReadCalibrationValue3);
            this.groupBox3.Controls.Add(this.label11);
            this.groupBox3.Controls.Add(this.lblZeroValue3);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.btnZeroSetting3);
            this.groupBox3.Controls.Add(this.btnCalibrate3);
            this.groupBox3.Location = new System.Drawing.Point(420, 6);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(200, 350);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "3";
            // 
            // nudWeight3
            // 
            this.nudWeight3.Location = new System.Drawing.Point(8, 207);
            this.nudWeight3.Name = "nudWeight3";
            this.nudWeight3.Size = new System.Drawing.Size(186, 21);
            this.nudWeight3.TabIndex = 11;
            this.nudWeight3.TabStop = false;
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(6, 181);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(188, 23);
            this.label14.TabIndex = 10;
            this.label14.Text = "法码重:";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(6, 43);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(188, 23);
            this.label7.TabIndex = 9;
            this.label7.Text = "零点值:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnReadZeroValue3
            // 
            this.btnReadZeroValue3.Location = new System.Drawing.Point(6, 17);
            this.btnReadZeroValue3.Name = "btnReadZeroValue3";
            this.btnReadZeroValue3.Size = new System.Drawing.Size(188, 23);
            this.btnReadZeroValue3.TabIndex = 8;
            this.btnReadZeroValue3.Tag = "LS_ReadZeroValue";
            this.btnReadZeroValue3.Text = "1.读零点值";
            this.btnReadZeroValue3.UseVisualStyleBackColor = true;
            this.btnReadZeroValue3.Click += new System.EventHandler(this.btnReadZeroValue_Click);
            // 
            // lblCalibrationValue3
            // 
            this.lblCalibrationValue3.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblCalibrationValue3.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.lblCalibrationValue3.Location = new System.Drawing.Point(6, 158);
            this.lblCalibrationValue3.Name = "lblCalibrationValue3";
            this.lblCalibrationValue3.Size = new System.Drawing.Size(188, 23);
            this.lblCalibrationValue3.TabIndex = 7;
            this.lblCalibrationValue3.Tag = "";
            this.lblCalibrationValue3.Text = "0";
            this.lblCalibrationValue3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnReadCalibrationValue3
            // 
            this.btnReadCalibrationValue3.Location = new System.Drawing.Point(6, 92);
            this.btnReadCalibrationValue3.Name = "btnReadCalibrationValue3";
            this.btnReadCalibrationValue3.Size = new System.Drawing.Size(188, 40);
            this.btnReadCalibrationValue3.TabIndex = 6;
            this.btnReadCalibrationValue3.Tag = "LS_ReadCalibrationValue";
            this.btnReadCalibrationValue3.Text = "2.放法码读校秤值";
            this.btnReadCalibrationValue3.UseVisualStyleBackColor = true;
            this.btnReadCalibrationValue3.Click += new System.EventHandler(this.btnReadZeroValue_Click);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(6, 260);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(188, 50);
            this.label11.TabIndex = 5;
            this.label11.Text = "4.取下法码,如果读数不为0,则点下面的归零按钮";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblZeroValue3
            // 
            this.lblZeroValue3.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblZeroValue3.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.lblZeroValue3.Location = new System.Drawing.Point(6, 66);
            this.lblZeroValue3.Name = "lblZeroValue3";
            this.lblZeroValue3.Size = new System.Drawing.Size(188, 23);
            this.lblZeroValue3.TabIndex = 4;
            this.lblZeroValue3.Tag = "";
            this.lblZeroValue3.Text = "0";
            this.lblZeroValue3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 135);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(188, 23);
            this.label3.TabIndex = 0;
            this.label3.Text = "校秤值";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnZeroSetting3
            // 
            this.btnZeroSetting3.Location = new System.Drawing.Point(6, 313);
            this.btnZeroSetting3.Name = "btnZeroSetting3";
            this.btnZeroSetting3.Size = new System.Drawing.Size(188, 23);
            this.btnZeroSetting3.TabIndex = 2;
            this.btnZeroSetting3.TabStop = false;
            this.btnZeroSetting3.Tag = "LS_ZeroSetting";
            this.btnZeroSetting3.Text = "归零";
            this.btnZeroSetting3.UseVisualStyleBackColor = true;
            this.btnZeroSetting3.Click += new System.EventHandler(this.btnReadZeroValue_Click);
            // 
            // btnCalibrate3
            // 
            this.btnCalibrate3.Location = new System.Drawing.Point(6, 234);
            this.btnCalibrate3.Name = "btnCalibrate3";
            this.btnCalibrate3.Size = new System.Drawing.Size(188, 23);
            this.btnCalibrate3.TabIndex = 2;
            this.btnCalibrate3.TabStop = false;
            this.btnCalibrate3.Tag = "LS_Calibrate";
            this.btnCalibrate3.Text = "3.开始校准";
            this.btnCalibrate3.UseVisualStyleBackColor = true;
            this.btnCalibrate3.Click += new System.EventHandler(this.btnReadZeroValue_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.nudWeight2);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.btnReadZeroValue2);
            this.groupBox2.Controls.Add(this.lblCalibrationValue2);
            this.groupBox2.Controls.Add(this.btnReadCalibrationValue2);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.lblZeroValue2);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.btnZeroSetting2);
            this.groupBox2.Controls.Add(this.btnCalibrate2);
            this.groupBox2.Location = new System.Drawing.Point(214, 6);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(200, 350);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "2";
            // 
            // nudWeight2
            // 
            this.nudWeight2.Location = new System.Drawing.Point(6, 207);
            this.nudWeight2.Name = "nudWeight2";
            this.nudWeight2.Size = new System.Drawing.Size(188, 21);
            this.nudWeight2.TabIndex = 11;
            this.nudWeight2.TabStop = false;
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(6, 181);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(188, 23);
            this.label13.TabIndex = 10;
            this.label13.Text = "法码重:";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(6, 43);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(188, 23);
            this.label5.TabIndex = 9;
            this.label5.Text = "零点值:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnReadZeroValue2
            // 
            this.btnReadZeroValue2.Location = new System.Drawing.Point(6, 17);
            this.btnReadZeroValue2.Name = "btnReadZeroValue2";
            this.btnReadZeroValue2.Size = new System.Drawing.Size(188, 23);
            this.btnReadZeroValue2.TabIndex = 8;
            this.btnReadZeroValue2.Tag = "AS_ReadZeroValue";
            this.btnReadZeroValue2.Text = "1.读零点值";
            this.btnReadZeroValue2.UseVisualStyleBackColor = true;
            this.btnReadZeroValue2.Click += new System.EventHandler(this.btnReadZeroValue_Click);
            // 
            // lblCalibrationValue2
            // 
            this.lblCalibrationValue2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblCalibrationValue2.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.lblCalibrationValue2.Location = new System.Drawing.Point(6, 158);
            this.lblCalibrationValue2.Name = "lblCalibrationValue2";
            this.lblCalibrationValue2.Size = new System.Drawing.Size(188, 23);
            this.lblCalibrationValue2.TabIndex = 7;
            this.lblCalibrationValue2.Tag = "";
            this.lblCalibrationValue2.Text = "0";
            this.lblCalibrationValue2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnReadCalibrationValue2
            // 
            this.btnReadCalibrationValue2.Location = new System.Drawing.Point(6, 92);
            this.btnReadCalibrationValue2.Name = "btnReadCalibrationValue2";
            this.btnReadCalibrationValue2.Size = new System.Drawing.Size(188, 40);
            this.btnReadCalibrationValue2.TabIndex = 6;
            this.btnReadCalibrationValue2.Tag = "AS_ReadCalibrationValue";
            this.btnReadCalibrationValue2.Text = "2.放法码读校秤值";
            this.btnReadCalibrationValue2.UseVisualStyleBackColor = true;
            this.btnReadCalibrationValue2.Click += new System.EventHandler(this.btnReadZeroValue_Click);
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(6, 260);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(188, 50);
            this.label10.TabIndex = 5;
            this.label10.Text = "4.取下法码,如果读数不为0,则点下面的归零按钮";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblZeroValue2
            // 
            this.lblZeroValue2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblZeroValue2.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.lblZeroValue2.Location = new System.Drawing.Point(6, 66);
            this.lblZeroValue2.Name = "lblZeroValue2";
            this.lblZeroValue2.Size = new System.Drawing.Size(188, 23);
            this.lblZeroValue2.TabIndex = 4;
            this.lblZeroValue2.Tag = "";
            this.lblZeroValue2.Text = "0";
            this.lblZeroValue2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 135);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(188, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "校秤值";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnZeroSetting2
            // 
            this.btnZeroSetting2.Location = new System.Drawing.Point(6, 313);
            this.btnZeroSetting2.Name = "btnZeroSetting2";
            this.btnZeroSetting2.Size = new System.Drawing.Size(188, 23);
            this.btnZeroSetting2.TabIndex = 2;
            this.btnZeroSetting2.TabStop = false;
            this.btnZeroSetting2.Tag = "AS_ZeroSetting";
            this.btnZeroSetting2.Text = "归零";
            this.btnZeroSetting2.UseVisualStyleBackColor = true;
            this.btnZeroSetting2.Click += new System.EventHandler(this.btnReadZeroValue_Click);
            // 
            // btnCalibrate2
            // 
            this.btnCalibrate2.Location = new System.Drawing.Point(6, 234);
            this.btnCalibrate2.Name = "btnCalibrate2";
            this.btnCalibrate2.Size = new System.Drawing.Size(188, 23);
            this.btnCalibrate2.TabIndex = 2;
            this.btnCalibrate2.TabStop = false;
            this.btnCalibrate2.Tag = "AS_Calibrate";
            this.btnCalibrate2.Text = "3.开始校准";
            this.btnCalibrate2.UseVisualStyleBackColor = true;
            this.btnCalibrate2.Click += new System.EventHandler(this.btnReadZeroValue_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.nudWeight1);
            this.groupBox1.Controls.Add(this.btnReadCalibrationValue1);
            this.groupBox1.Controls.Add(this.btnReadZeroValue1);
            this.groupBox1.Controls.Add(this.lblCalibrationValue1);
            this.groupBox1.Controls.Add(this.lblZeroValue1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.btnZeroSetting1);
            this.groupBox1.Controls.Add(this.btnCalibrate1);
            this.groupBox1.Location = new System.Drawing.Point(8, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(200, 350);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "1";
            // 
            // nudWeight1
            // 
            this.nudWeight1.Location = new System.Drawing.Point(8, 207);
            this.nudWeight1.Name = "nudWeight1";
            this.nudWeight1.Size = new System.Drawing.Size(186, 21);
            this.nudWeight1.TabIndex = 5;
            this.nudWeight1.TabStop = false;
            // 
            // btnReadCalibrationValue1
            // 
            this.btnReadCalibrationValue1.Location = new System.Drawing.Point(6, 92);
            this.btnReadCalibrationValue1.Name = "btnReadCalibrationValue1";
            this.btnReadCalibrationValue1.Size = new System.Drawing.Size(188, 40);
            this.btnReadCalibrationValue1.TabIndex = 1;
            this.btnReadCalibrationValue1.Tag = "MS_ReadCalibrationValue";
            this.btnReadCalibrationValue1.Text = "2.放法码读校秤值";
            this.btnReadCalibrationValue1.UseVisualStyleBackColor = true;
            this.btnReadCalibrationValue1.Click += new System.EventHandler(this.btnReadZeroValue_Click);
            // 
            // btnReadZeroValue1
            // 
            this.btnReadZeroValue1.Location = new System.Drawing.Point(6, 17);
            this.btnReadZeroValue1.Name = "btnReadZeroValue1";
            this.btnReadZeroValue1.Size = new System.Drawing.Size(188, 23);
            this.btnReadZeroValue1.TabIndex = 0;
            this.btnReadZeroValue1.Tag = "MS_ReadZeroValue";
            this.btnReadZeroValue1.Text = "1.读零点值";
            this.btnReadZeroValue1.UseVisualStyleBackColor = true;
            this.btnReadZeroValue1.Click += new System.EventHandler(this.btnReadZeroValue_Click);
            // 
            // lblCalibrationValue1
            // 
            this.lblCalibrationValue1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblCalibrationValue1.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.lblCalibrationValue1.Location = new System.Drawing.Point(6, 158);
            this.lblCalibrationValue1.Name = "lblCalibrationValue1";
            this.lblCalibrationValue1.Size = new System.Drawing.Size(188, 23);
            this.lblCalibrationValue1.TabIndex = 4;
            this.lblCalibrationValue1.Tag = "";
            this.lblCalibrationValue1.Text = "0";
            this.lblCalibrationValue1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblZeroValue1
            // 
            this.lblZeroValue1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblZeroValue1.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.lblZeroValue1.Location = new System.Drawing.Point(6, 66);
            this.lblZeroValue1.Name = "lblZeroValue1";
            this.lblZeroValue1.Size = new System.Drawing.Size(188, 23);
            this.lblZeroValue1.TabIndex = 4;
            this.lblZeroValue1.Tag = "";
            this.lblZeroValue1.Text = "0";
            this.lblZeroValue1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 260);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(188, 50);
            this.label2.TabIndex = 0;
            this.label2.Text = "4.取下法码,如果读数不为0,则点下面的归零按钮";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(6, 181);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(188, 23);
            this.label12.TabIndex = 0;
            this.label12.Text = "法码重:";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(6, 135);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(188, 23);
            this.label6.TabIndex = 0;
            this.label6.Text = "校秤值:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(6, 43);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(188, 23);
            this.label4.TabIndex = 0;
            this.label4.Text = "零点值:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnZeroSetting1
            // 
            this.btnZeroSetting1.Location = new System.Drawing.Point(6, 313);
            this.btnZeroSetting1.Name = "btnZeroSetting1";
            this.btnZeroSetting1.Size = new System.Drawing.Size(188, 23);
            this.btnZeroSetting1.TabIndex = 3;
            this.btnZeroSetting1.TabStop = false;
            this.btnZeroSetting1.Tag = "MS_ZeroSetting";
            this.btnZeroSetting1.Text = "归零";
            this.btnZeroSetting1.UseVisualStyleBackColor = true;
            this.btnZeroSetting1.Click += new System.EventHandler(this.btnReadZeroValue_Click);
            // 
            // btnCalibrate1
            // 
            this.btnCalibrate1.Location = new System.Drawing.Point(6, 234);
            this.btnCalibrate1.Name = "btnCalibrate1";
            this.btnCalibrate1.Size = new System.Drawing.Size(188, 23);
            this.btnCalibrate1.TabIndex = 2;
            this.btnCalibrate1.TabStop = false;
            this.btnCalibrate1.Tag = "MS_Calibrate";
            this.btnCalibrate1.Text = "3.开始校准";
            this.btnCalibrate1.UseVisualStyleBackColor = true;
            this.btnCalibrate1.Click += new System.EventHandler(this.btnReadZeroValue_Click);
            // 
            // RealTimeControl
            // 
            this.RealTimeControl.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.RealTimeControl.Location = new System.Drawing.Point(6, 362);
            this.RealTimeControl.Name = "RealTimeControl";
            this.RealTimeControl.Size = new System.Drawing.Size(611, 41);
            this.RealTimeControl.TabIndex = 4;
            this.RealTimeControl.Text = "elementHost1";
            this.RealTimeControl.Child = null;
            // 
            // frm_CalibrationForMitsubishi
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(636, 435);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frm_CalibrationForMitsubishi";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "磅秤校准";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm_CalibrationForMitsubishi_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frm_CalibrationForMitsubishi_FormClosed);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudWeight3)).EndInit();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudWeight2)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudWeight1)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl tabControl1;
        /// <summary>
        /// Used as the Invoke target by bindLableUI and bindTextUI.
        /// </summary>
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox groupBox3;
        /// <summary>
        /// Test weight for panel 3, read only by the LS_Calibrate case.
        /// </summary>
        private System.Windows.Forms.NumericUpDown nudWeight3;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btnReadZeroValue3;
        private System.Windows.Forms.Label lblCalibrationValue3;
        private System.Windows.Forms.Button btnReadCalibrationValue3;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label lblZeroValue3;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnZeroSetting3;
        private System.Windows.Forms.Button btnCalibrate3;
        private System.Windows.Forms.GroupBox groupBox2;
        /// <summary>
        /// Test weight for panel 2, read only by the AS_Calibrate case.
        /// </summary>
        private System.Windows.Forms.NumericUpDown nudWeight2;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnReadZeroValue2;
        private System.Windows.Forms.Label lblCalibrationValue2;
        private System.Windows.Forms.Button btnReadCalibrationValue2;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label lblZeroValue2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnZeroSetting2;
        private System.Windows.Forms.Button btnCalibrate2;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Test weight for panel 1, read only by the MS_Calibrate case.
        /// </summary>
        private System.Windows.Forms.NumericUpDown nudWeight1;
        private System.Windows.Forms.Button btnReadCalibrationValue1;
        private System.Windows.Forms.Button btnReadZeroValue1;
        private System.Windows.Forms.Label lblCalibrationValue1;
        private System.Windows.Forms.Label lblZeroValue1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnZeroSetting1;
        private System.Windows.Forms.Button btnCalibrate1;
        /// <summary>
        /// Child is null after InitializeComponent until InitLoad assigns ucRelayTankValue.
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost RealTimeControl;

        #endregion

    }

}
