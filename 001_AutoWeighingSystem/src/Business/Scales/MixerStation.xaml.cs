/*
 * Connects one mixer station, configured under the name "MixerScale01", to its PLC. It writes
 * recipe parameters and rotating speed, runs start, reset, end, cancel and continue handshakes,
 * and reads process data back for upload. The constructor builds every protocol client, handshake
 * and batch reader from the station's configured groups. It then starts a background sequence: a
 * connection probe loop, a once-per-second real-time polling loop, and a one-off reset-signal
 * write. Callbacks copy polled values into the shared SystemClass.RealTimeValue model and raise
 * this control's events. Writes and uploads wait up to about ten seconds on a flag that their
 * completion callback sets, and start again on a BackgroundWorker if the flag is still unset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.StationUI;
using System.ComponentModel;
using Common;
using DeviceService;
using DeviceService.NetWork.ReceiveEvent;
using System.Threading.Tasks;
using AutoWeighingSystem.Business.Common.GroupDevice;
using DeviceService.Device;
using DeviceService.Handshake;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.CustomData;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.Scales
{
    /// <summary>
    /// MixerStation.xaml 的交互逻辑
    /// </summary>
    public partial class MixerStation : UserControl, IDisposable
    {
        /// <summary>
        /// Station configuration found by name in the constructor; supplies the IP, Port,
        /// StationNo, LineNo and the named groups that every read, write and handshake uses. It
        /// stays null when no entry matches, and then nothing else is built.
        /// </summary>
        private DeviceService.Device.DeviceService deviceService;

        /// <summary>
        /// Address table for the "MixerState" group. GetRealTimeReadValue assigns it before polling
        /// starts, and the real-time callback uses it to turn an IO address into a state title.
        /// </summary>
        private Group gMixerState;

        /// <summary>
        /// Address table for the "MixerAlarm" group, assigned in GetRealTimeReadValue. The
        /// real-time callback searches its devices to find which alarm title a returned IO address
        /// belongs to.
        /// </summary>
        private Group gMixerAlarm;

        /// <summary>
        /// Address table for the "MixerRealTimeParameter" group, assigned in GetRealTimeReadValue
        /// and used to map polled addresses to pressure, speed, temperature, current, power and
        /// time.
        /// </summary>
        private Group gMixerRealTimeParameter;

        /// <summary>
        /// Address table for the "UpLoadMixerProcessParameter" group, assigned in the constructor.
        /// UpLoadReadValue_DeviceActionComplete uses it to map uploaded addresses to
        /// ProcessParameters properties and their decimal digits.
        /// </summary>
        private Group gMixerProcessParameter;

        private string StationName = "";
        /// <summary>
        /// 写入日志
        /// </summary>
        private ArrayList arrLog;

        /// <summary>
        /// 转速使用
        /// </summary>
        public Action RotatingSpeedWriteComplete;

        #region 通信客户端

        /// <summary>
        /// Client used only for the periodic LoopBack probe in TestPLCState; its LoopBackComplete
        /// handler sets isState.
        /// </summary>
        private FatekProtocol FpConnectionStatus;

        /// <summary>
        /// Each recipe parameter has its own client, and all nine share
        /// FpProcess_WriteSeriesDataComplete, which tells them apart by the address key in the
        /// returned dictionary.
        /// </summary>
        private FatekProtocol FpProcessType;

        private FatekProtocol FpProcessTime;

        private FatekProtocol FpProcessTemperature;

        private FatekProtocol FpProcessSpeed;

        private FatekProtocol FpProcessPressure;

        private FatekProtocol FpProcessCondition;

        private FatekProtocol FpProcessTippingBucketTime;

        private FatekProtocol FpProcessDownTime;

        private FatekProtocol FpProcessUpTime;

        /// <summary>
        /// Separate client for the rotating speed write so that its completion goes to
        /// FpRotatingSpeed_WriteSeriesDataComplete and never counts toward the recipe completion
        /// list.
        /// </summary>
        private FatekProtocol FpRotatingSpeed;


        /// <summary>
        /// Each handshake below is paired with the configured group it was built from. The group is
        /// found by name with FirstOrDefault and handed straight to the PCRequestHandshake
        /// constructor.
        /// </summary>
        private Group ProcessStartGroup;

        private PCRequestHandshake H_ProcessStart;


        private Group ProcessResetGroup;

        private PCRequestHandshake H_ProcessReset;


        private Group ProcessEndGroup;

        private PCRequestHandshake H_ProcessEnd;


        private Group ProcessCancelGroup;

        private PCRequestHandshake H_ProcessCancel;


        private Group ProcessContinueGroup;

        private PCRequestHandshake H_ProcessContinue;


        /// <summary>
        /// Monitor named "process" that receives the MixerPause bit on every poll through its
        /// DeviceValue. Its DeviceActionComplete handler logs the pause or its release and raises
        /// ProcessPauseComplete.
        /// </summary>
        private MonitorDevice mixerPauseDevice;

        /// <summary>
        /// Batch reader for the "MixerRealTime" group, run once per second by the loop in
        /// GetRealTimeReadValue.
        /// </summary>
        private MoreDeviceRead RealTimeReadValue;//实时读取值

        /// <summary>
        /// Batch reader for the "UpLoadMixerParameter" group, run on demand by GetUpLoadReadValue.
        /// </summary>
        private MoreDeviceRead UpLoadReadValue;//上传工艺

        /// <summary>
        /// Batch writer that sends "0" to every element of every device in the "MixerReset" group.
        /// MixerResetSignalRun triggers it, once at startup and again whenever a caller invokes it.
        /// </summary>
        private MoreDeviceWrite MDRMixerReset;
        #endregion

        public delegate void MixerStationEventArgs(bool isConnection);

        /// <summary>
        /// Raised with false when a probe gets no reply within about five seconds. It is raised
        /// with true from the LoopBack callback each time a reply carries at least one value.
        /// </summary>
        public event MixerStationEventArgs PLCStateComplete;


        public delegate void ScaleEventArgs(string ScaleType);

        /// <summary>
        /// Every completion event in this class passes the same string "10" as its argument.
        /// </summary>
        public event ScaleEventArgs ProcessWriteComplete;

        public event ScaleEventArgs ProcessStartComplete;

        public event ScaleEventArgs ProcessResetComplete;

        public event ScaleEventArgs MixerResetSignalComplete;

        public event ScaleEventArgs ProcessEndComplete;

        public event ScaleEventArgs ProcessCancelComplete;

        public event ScaleEventArgs ProcessContinueComplete;

        public event ScaleEventArgs ProcessPauseComplete;

        public delegate void ProcessParameterEventArgs(ProcessParameters processParameters);

        /// <summary>
        /// Raised with the ProcessParameters assembled from one upload read, which includes SN,
        /// work order and batch taken from the current process state.
        /// </summary>
        public event ProcessParameterEventArgs UpLoadReadValueComplete;

        /// <summary>
        /// One entry per recipe address sent by the latest WriteProcess call. Both WriteProcess and
        /// the write callback lock the list. Recipe download counts as finished only when every
        /// entry has isSetComplete set.
        /// </summary>
        private List<FormulaSetComplete> listFormula = new List<FormulaSetComplete>();//配方写入点位集合

        //写入是否完成
        private bool isDownload = true;
        //转速写入是否完成
        private bool isRotatingSpeed = true;
        /// <summary>
        /// isDownload, isRotatingSpeed and this flag are the handoff between a request and its
        /// callback. The request clears the flag and polls it; the callback sets it. The first two
        /// start true and this one starts false.
        /// </summary>
        private bool isUpLoadReadValue = false;

        /// <summary>
        /// The constructor requires a matching station entry. Groups read with
        /// FirstOrDefault().listDevices, namely "MixerReset", "MixerRealTime" and
        /// "UpLoadMixerParameter", throw here if they are missing, because the constructor has no
        /// catch.
        /// </summary>
        public MixerStation()
        {
            InitializeComponent();

            StationName = "MixerScale01";

            // Picks the first configured device service whose Name equals StationName; a second
            // entry with the same name is ignored.
            deviceService = SystemClass.LoadDeviceXml.listDeviceServices_1.Where(N => N.Name == StationName).FirstOrDefault();

            // When no station entry matches, every client, handshake and reader stays null and no
            // background task is started.
            if (deviceService == null)
            {
                return;
            }
            #region 写入
            // Writers are created before any handshake or reader so that WriteProcess can use them
            // as soon as the control exists. Each one is subscribed to its completion handler at
            // the moment it is built.
            FpProcessType = new FatekProtocol();
            FpProcessType.WriteSeriesDataComplete += new PLCRespondHandler(FpProcess_WriteSeriesDataComplete);

            FpProcessTime = new FatekProtocol();
            FpProcessTime.WriteSeriesDataComplete += new PLCRespondHandler(FpProcess_WriteSeriesDataComplete);

            FpProcessTemperature = new FatekProtocol();
            FpProcessTemperature.WriteSeriesDataComplete += new PLCRespondHandler(FpProcess_WriteSeriesDataComplete);

            FpProcessSpeed = new FatekProtocol();
            FpProcessSpeed.WriteSeriesDataComplete += new PLCRespondHandler(FpProcess_WriteSeriesDataComplete);

            FpProcessPressure = new FatekProtocol();
            FpProcessPressure.WriteSeriesDataComplete += new PLCRespondHandler(FpProcess_WriteSeriesDataComplete);

            FpProcessCondition = new FatekProtocol();
            FpProcessCondition.WriteSeriesDataComplete += new PLCRespondHandler(FpProcess_WriteSeriesDataComplete);

            FpProcessTippingBucketTime = new FatekProtocol();
            FpProcessTippingBucketTime.WriteSeriesDataComplete += new PLCRespondHandler(FpProcess_WriteSeriesDataComplete);

            FpProcessDownTime = new FatekProtocol();
            FpProcessDownTime.WriteSeriesDataComplete += new PLCRespondHandler(FpProcess_WriteSeriesDataComplete);

            FpProcessUpTime = new FatekProtocol();
            FpProcessUpTime.WriteSeriesDataComplete += new PLCRespondHandler(FpProcess_WriteSeriesDataComplete);

            FpRotatingSpeed = new FatekProtocol();
            FpRotatingSpeed.WriteSeriesDataComplete += new PLCRespondHandler(FpRotatingSpeed_WriteSeriesDataComplete);
            #endregion

            #region 交握
            #region 工艺启动
            // Handshakes are matched by exact group name. ProcessReset uses the "MixerReset"
            // group, which the PC reset-signal writer below also reads.
            ProcessStartGroup = deviceService.listGroups.Where(g => g.Name == "ProcessStart").FirstOrDefault();
            H_ProcessStart = new PCRequestHandshake(ProcessStartGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_ProcessStart.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_ProcessStart_DeviceActionComplete);
            #endregion

            #region 工艺复归
            ProcessResetGroup = deviceService.listGroups.Where(g => g.Name == "MixerReset").FirstOrDefault();
            H_ProcessReset = new PCRequestHandshake(ProcessResetGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_ProcessReset.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_ProcessReset_DeviceActionComplete);
            #endregion

            #region 工艺初始化
            ProcessEndGroup = deviceService.listGroups.Where(g => g.Name == "MixerProcessEnd").FirstOrDefault();
            H_ProcessEnd = new PCRequestHandshake(ProcessEndGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_ProcessEnd.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_ProcessEnd_DeviceActionComplete);
            #endregion

            #region 工艺取消
            ProcessCancelGroup = deviceService.listGroups.Where(g => g.Name == "MixerProcessCancel").FirstOrDefault();
            H_ProcessCancel = new PCRequestHandshake(ProcessCancelGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_ProcessCancel.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_ProcessCancel_DeviceActionComplete);
            #endregion

            #region 当前工艺继续
            ProcessContinueGroup = deviceService.listGroups.Where(g => g.Name == "MixerProcessContinue").FirstOrDefault();
            H_ProcessContinue = new PCRequestHandshake(ProcessContinueGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_ProcessContinue.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_ProcessContinue_DeviceActionComplete);
            #endregion

            // MonitorName is only a label here; the pause value itself is pushed in from the
            // MixerState branch of the real-time callback.
            mixerPauseDevice = new MonitorDevice("process");
            mixerPauseDevice.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(mixerPauseDevice_DeviceActionComplete);
            mixerPauseDevice.MonitorName = "密炼机暂停";

            #region 工艺复归pc交握讯号
            // Builds the write list for the reset signal: one entry per device in "MixerReset",
            // holding the device's address and data type.
            List<MoreDeviceValue> listMixerReset = new List<MoreDeviceValue>();//批量读取的值

            foreach (var device in deviceService.listGroups.Where(n => n.Name == "MixerReset").FirstOrDefault().listDevices)
            {
                MoreDeviceValue moreDeviceValue = new MoreDeviceValue();
                moreDeviceValue.IO_Address = device.IO_Address;
                moreDeviceValue.DataType = device.DataType;

                // The value array has one element per unit of the device's Length. For a Length of
                // 3 the writer sends {"0","0","0"} starting at that address.
                moreDeviceValue.Value = new string[device.Length];

                for (int i = 0; i < device.Length; i++)
                {
                    moreDeviceValue.Value[i] = "0";
                }
                listMixerReset.Add(moreDeviceValue);
            }
            MDRMixerReset = new MoreDeviceWrite(listMixerReset, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MDRMixerReset.DeviceActionComplete += new MoreDeviceWrite.DeviceActionEventArgs(MDRMixerReset_DeviceActionComplete);
            #endregion
            #endregion

            #region 复归是否连线
            // Only LoopBackComplete is subscribed; the probe's result reaches TestPLCState solely
            // through the isState field.
            FpConnectionStatus = new FatekProtocol();
            FpConnectionStatus.LoopBackComplete += new PLCRespondHandler(FpConnectionStatus_LoopBackComplete);
            #endregion
            #region 实时值
            //实时数据集合
            Group gRealTimeValue = deviceService.listGroups.Where(g => g.Name == "MixerRealTime").ToList().FirstOrDefault();

            // Copies each configured device of "MixerRealTime" into a read request. The entry's
            // Title is kept because the real-time callback switches on it to pick which group
            // decodes the returned addresses.
            List<MoreDeviceValue> listRealTimeValue = new List<MoreDeviceValue>();//批量读取的值

            foreach (var device in gRealTimeValue.listDevices)
            {
                MoreDeviceValue moreDeviceValue = new MoreDeviceValue();
                moreDeviceValue.IO_Address = device.IO_Address;
                moreDeviceValue.DataType = device.DataType;
                moreDeviceValue.Byte = device.Byte;
                moreDeviceValue.DecimalDigit = device.DecimalDigit;
                // Each request starts with IsComplete false.
                moreDeviceValue.IsComplete = false;
                moreDeviceValue.Length = device.Length;
                moreDeviceValue.Step = device.Step;
                moreDeviceValue.Title = device.Title;
                listRealTimeValue.Add(moreDeviceValue);
            }
            // The reader holds this request list for the life of the control; each poll reuses the
            // same list.
            RealTimeReadValue = new MoreDeviceRead(listRealTimeValue, deviceService.IP, deviceService.Port, deviceService.StationNo);
            RealTimeReadValue.DeviceActionComplete += new MoreDeviceRead.DeviceActionEventArgs(RealTimeReadValue_DeviceActionComplete);
            #endregion

            #region 上传工艺数据
            // Built the same way as the real-time list, but from "UpLoadMixerParameter"; its entry
            // titled "UpLoadMixerProcessParameter" is the one the upload callback decodes.
            Group gUpLoadReadValue = deviceService.listGroups.Where(g => g.Name == "UpLoadMixerParameter").ToList().FirstOrDefault();

            List<MoreDeviceValue> listUpLoadReadValue = new List<MoreDeviceValue>();//批量读取的值

            foreach (var device in gUpLoadReadValue.listDevices)
            {
                MoreDeviceValue moreDeviceValue = new MoreDeviceValue();
                moreDeviceValue.IO_Address = device.IO_Address;
                moreDeviceValue.DataType = device.DataType;
                moreDeviceValue.Byte = device.Byte;
                moreDeviceValue.DecimalDigit = device.DecimalDigit;
                moreDeviceValue.IsComplete = false;
                moreDeviceValue.Length = device.Length;
                moreDeviceValue.Step = device.Step;
                moreDeviceValue.Title = device.Title;
                listUpLoadReadValue.Add(moreDeviceValue);
            }
            UpLoadReadValue = new MoreDeviceRead(listUpLoadReadValue, deviceService.IP, deviceService.Port, deviceService.StationNo);
            UpLoadReadValue.DeviceActionComplete += new MoreDeviceRead.DeviceActionEventArgs(UpLoadReadValue_DeviceActionComplete);
            #endregion

            gMixerProcessParameter = deviceService.listGroups.Where(g => g.Name == "UpLoadMixerProcessParameter").ToList().FirstOrDefault();

            // Runs the three startup steps in order on a pool thread. TestPLCState and
            // GetRealTimeReadValue each start their own endless task and return at once.
            // MixerResetSignalRun therefore follows almost immediately, and because it calls
            // Dispose it sets isDownload to true and calls Dispose on the handshakes and the
            // upload reader at startup.
            Task task = new Task(() =>
            {
                TestPLCState();//测试设备通信状态
                GetRealTimeReadValue();//获取实时值
                MixerResetSignalRun();//开机加载清除
            });
            task.Start();
        }

        /// <summary>
        /// Resolves the three decoding groups before starting the poll. A group that is missing
        /// leaves its field null, and the matching branch of the callback then throws into its own
        /// catch.
        /// </summary>
        private void GetRealTimeReadValue()
        {
            try
            {
                gMixerAlarm = deviceService.listGroups.Where(g => g.Name == "MixerAlarm").ToList().FirstOrDefault();

                gMixerRealTimeParameter = deviceService.listGroups.Where(g => g.Name == "MixerRealTimeParameter").ToList().FirstOrDefault();

                gMixerState = deviceService.listGroups.Where(g => g.Name == "MixerState").ToList().FirstOrDefault();


                #region 投料系统实时值需要不断的扫描点位
                // Endless poll: Dispose on the reader, then a new read, then a one-second sleep.
                // Results come back through RealTimeReadValue_DeviceActionComplete. The task has
                // no exit condition, so it runs until the process ends.
                Task task = new Task(() =>
                {
                    while (true)
                    {
                        RealTimeReadValue.Dispose();
                        RealTimeReadValue.GetMoreDeviceValue();//获取实时值
                        Thread.Sleep(1000);
                    }
                });
                task.Start();
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }

        /// <summary>
        /// Decodes one real-time poll. Each returned entry's Title picks a group, and each IO
        /// address in its AddressValue is looked up in that group to find the property to set on
        /// the shared real-time model.
        /// </summary>
        private void RealTimeReadValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                foreach (var device in moreDeviceValue)
                {
                    // Entries whose read produced no AddressValue are skipped, so their properties
                    // keep the last value written.
                    if (device.AddressValue != null)
                    {
                        // Titles other than the three group names fall through without any action.
                        switch (device.Title)
                        {
                            case "MixerAlarm":
                                try
                                {
                                    // For each returned address the group's devices are scanned in
                                    // order. Only the first device with that address is used (see
                                    // the break after the inner switch), and addresses not found
                                    // in the group are ignored.
                                    foreach (var item in device.AddressValue.Keys)
                                    {
                                        foreach (var d in gMixerAlarm.listDevices)
                                        {
                                            if (d.IO_Address == item)
                                            {
                                                string Title = d.Title;

                                                switch (Title)//根据名称匹配
                                                {
                                                    case "MixerRubberFeedingGateAbnormal":
                                                        // A bit counts as active only when its string is
                                                        // exactly "1"; any other value, including "0" or an
                                                        // empty string, sets false.
                                                        SystemClass.RealTimeValue.MachineAlarm.MixerRubberFeedingGateAbnormal = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "MixerTopRamAbnormal":
                                                        SystemClass.RealTimeValue.MachineAlarm.MixerTopRamAbnormal = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "MixerDischargeGateAbnormal":
                                                        SystemClass.RealTimeValue.MachineAlarm.MixerDischargeGateAbnormal = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "MixerDischargeGateBoltAbnormal":
                                                        SystemClass.RealTimeValue.MachineAlarm.MixerDischargeGateBoltAbnormal = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "MixerTemperatureTooHigh":
                                                        SystemClass.RealTimeValue.MachineAlarm.MixerTemperatureTooHigh = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "MixerCurrentTooHigh":
                                                        SystemClass.RealTimeValue.MachineAlarm.MixerCurrentTooHigh = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "MixerCommunicationAbnormal":
                                                        SystemClass.RealTimeValue.MachineAlarm.MixerCommunicationAbnormal = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "MixerPowerTooHigh":
                                                        SystemClass.RealTimeValue.MachineAlarm.MixerPowerTooHigh = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "ConditionsNotSatisfied":
                                                        SystemClass.RealTimeValue.MachineAlarm.ConditionsNotSatisfied = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "MixerHighCommunicationAbnormal":
                                                        SystemClass.RealTimeValue.MachineAlarm.MixerHighCommunicationAbnormal = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "MixerHostMotorShutdownAbnormally":
                                                        SystemClass.RealTimeValue.MachineAlarm.MixerHostMotorShutdownAbnormally = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
                                }
                                break;
                            case "MixerState":
                                try
                                {
                                    foreach (var item in device.AddressValue.Keys)
                                    {
                                        foreach (var d in gMixerState.listDevices)
                                        {
                                            if (d.IO_Address == item)
                                            {
                                                string Title = d.Title;

                                                switch (Title)//根据名称匹配
                                                {
                                                    case "FeedingDoorOpenEnough":
                                                        SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorOpenEnough = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "PinSwitch":
                                                        SystemClass.RealTimeValue.mixerStateNotify.PinSwitch = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "FeedingDoorCloseEnough":
                                                        SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorCloseEnough = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "TopRamUpEnough":
                                                        SystemClass.RealTimeValue.mixerStateNotify.TopRamUpEnough = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "TopRamMiddleEnough":
                                                        SystemClass.RealTimeValue.mixerStateNotify.TopRamMiddleEnough = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "OpenDischargeDoorEnough":
                                                        SystemClass.RealTimeValue.mixerStateNotify.OpenDischargeDoorEnough = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "CloseDischargeDoorEnough":
                                                        SystemClass.RealTimeValue.mixerStateNotify.CloseDischargeDoorEnough = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "MixerControlMode":
                                                        SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "DischargeDoorLockEnough":
                                                        SystemClass.RealTimeValue.mixerStateNotify.DischargeDoorLockEnough = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "DischargeDoorUnLockEnough":
                                                        SystemClass.RealTimeValue.mixerStateNotify.DischargeDoorUnLockEnough = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "HostMotorStop":
                                                        SystemClass.RealTimeValue.mixerStateNotify.HostMotorStop = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "HostMotorRun":
                                                        SystemClass.RealTimeValue.mixerStateNotify.HostMotorRun = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "MixerPause":
                                                        SystemClass.RealTimeValue.mixerStateNotify.MixerPause = device.AddressValue[item] == "1" ? true : false;
                                                        // Besides updating the shared model, the pause bit
                                                        // is forwarded to the monitor, whose callback raises
                                                        // ProcessPauseComplete.
                                                        mixerPauseDevice.DeviceValue = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "FeedingDoorOpen":
                                                        SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorOpen = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "FeedingDoorClose":
                                                        SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorClose = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "TopRamUp":
                                                        SystemClass.RealTimeValue.mixerStateNotify.TopRamUp = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "TopRamDown":
                                                        SystemClass.RealTimeValue.mixerStateNotify.TopRamDown = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "OpenDischargeDoor":
                                                        SystemClass.RealTimeValue.mixerStateNotify.OpenDischargeDoor = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "CloseDischargeDoor":
                                                        SystemClass.RealTimeValue.mixerStateNotify.CloseDischargeDoor = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "DischargeDoorLock":
                                                        SystemClass.RealTimeValue.mixerStateNotify.DischargeDoorLock = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "DischargeDoorUnLock":
                                                        SystemClass.RealTimeValue.mixerStateNotify.DischargeDoorUnLock = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                    case "ReverseOrFallen":
                                                        SystemClass.RealTimeValue.mixerStateNotify.ReverseOrFallen = device.AddressValue[item] == "1" ? true : false;
                                                        break;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
                                }
                                break;
                            case "MixerRealTimeParameter":
                                try
                                {
                                    foreach (var item in device.AddressValue.Keys)
                                    {
                                        foreach (var d in gMixerRealTimeParameter.listDevices)
                                        {
                                            if (d.IO_Address == item)
                                            {
                                                string Title = d.Title;

                                                switch (Title)//根据名称匹配
                                                {
                                                    case "Pressure":
                                                        // Real-time parameters are parsed as shown with no
                                                        // decimal-digit scaling, unlike the upload callback,
                                                        // which divides by a power of ten. A value that does
                                                        // not parse throws into the catch of this branch.
                                                        SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Pressure = decimal.Parse(device.AddressValue[item]);
                                                        break;
                                                    case "Speed":
                                                        SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Speed = decimal.Parse(device.AddressValue[item]);
                                                        break;
                                                    case "Temperature":
                                                        SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Temperature = decimal.Parse(device.AddressValue[item]);
                                                        break;
                                                    case "Current":
                                                        SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Current = decimal.Parse(device.AddressValue[item]);
                                                        break;
                                                    case "Power":
                                                        SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Power = decimal.Parse(device.AddressValue[item]);
                                                        break;
                                                    case "Time":
                                                        SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Time = decimal.Parse(device.AddressValue[item]);
                                                        break;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        #region 写入配方

        /// <summary>
        /// 获取写入值
        /// </summary>
        public void WriteProcess()
        {
            try
            {
                // Clearing the flag first marks a download as in progress;
                // FpProcess_WriteSeriesDataComplete or Dispose set it back to true. The method
                // blocks its caller for up to about ten seconds while it waits.
                isDownload = false;

                // The recipe addresses come from "MixerProcessParameter". The values come from
                // SystemClass.RealTimeValue.processNotify.CurrentProcess at the time of the call.
                Group gProcessParameter = deviceService.listGroups.Where(n => n.Name == "MixerProcessParameter").FirstOrDefault();
                // Clearing and refilling happens under the lock so that a late callback from the
                // previous attempt cannot mark entries while the list is being rebuilt.
                lock (listFormula)
                {
                listFormula.Clear();
                foreach (DeviceService.Device.Device device in gProcessParameter.listDevices)
                {
                    // Only the nine listed titles are written and tracked; any other device in the
                    // group is skipped. With no matching titles the list stays empty, no write is
                    // sent and no callback arrives, so the flag stays false and the timeout path
                    // runs.
                    switch (device.Title)
                    {
                        case "Type":
                            // Type is sent as is, with no decimal scaling. Convert10To16 gets 4 as
                            // its second argument when device.Byte is 1 and 8 otherwise.
                            FpProcessType.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.XW, device.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(SystemClass.RealTimeValue.processNotify.CurrentProcess.Type, device.Byte == 1 ? 4 : 8) });
                            arrLog = new ArrayList();
                            arrLog.Add("产线:" + deviceService.LineNo + ",配方属性:" + device.Title + ",点位:" + device.IO_Address + "，长度:" + device.Length + ",值:" + (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type + ":" + SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage) + "，工单:" + SystemClass.RealTimeValue.processNotify.WorkOrderNo + ",批次:" + SystemClass.RealTimeValue.processNotify.CurrentBatch + " send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, "process");
                            // The entry is added after the write call has been issued, all inside
                            // the same lock, so the callback, which takes the lock, cannot look
                            // for it before it exists.
                            listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "MixingTime":
                            // Scaled values are multiplied by ten to the power DecimalDigit and
                            // floored. With DecimalDigit 2, "1".PadRight(3,'0') is "100", so a
                            // MixingTime of 12.345 becomes 1234.5, floors to 1234, and 1234 is
                            // passed to Convert10To16.
                            FpProcessTime.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.XW, device.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(SystemClass.RealTimeValue.processNotify.CurrentProcess.MixingTime * int.Parse("1".PadRight(device.DecimalDigit + 1, '0'))).ToString()), device.Byte == 1 ? 4 : 8) });
                            arrLog = new ArrayList();
                            arrLog.Add("产线:" + deviceService.LineNo + ",配方属性:" + device.Title + ",点位:" + device.IO_Address + "，长度:" + device.Length + ",值:" + SystemClass.RealTimeValue.processNotify.CurrentProcess.MixingTime + "，工单:" + SystemClass.RealTimeValue.processNotify.WorkOrderNo + ",批次:" + SystemClass.RealTimeValue.processNotify.CurrentBatch + " send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, "process");
                            listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "Temperature":
                            FpProcessTemperature.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.XW, device.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(SystemClass.RealTimeValue.processNotify.CurrentProcess.Temperature * int.Parse("1".PadRight(device.DecimalDigit + 1, '0'))).ToString()), device.Byte == 1 ? 4 : 8) });

                            arrLog = new ArrayList();
                            arrLog.Add("产线:" + deviceService.LineNo + ",配方属性:" + device.Title + ",点位:" + device.IO_Address + "，长度:" + device.Length + ",值:" + SystemClass.RealTimeValue.processNotify.CurrentProcess.Temperature + "，工单:" + SystemClass.RealTimeValue.processNotify.WorkOrderNo + ",批次:" + SystemClass.RealTimeValue.processNotify.CurrentBatch + " send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, "process");
                            listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "Speed":
                            FpProcessSpeed.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.XW, device.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(SystemClass.RealTimeValue.processNotify.CurrentProcess.Speed * int.Parse("1".PadRight(device.DecimalDigit + 1, '0'))).ToString()), device.Byte == 1 ? 4 : 8) });

                            arrLog = new ArrayList();
                            arrLog.Add("产线:" + deviceService.LineNo + ",配方属性:" + device.Title + ",点位:" + device.IO_Address + "，长度:" + device.Length + ",值:" + SystemClass.RealTimeValue.processNotify.CurrentProcess.Speed + "，工单:" + SystemClass.RealTimeValue.processNotify.WorkOrderNo + ",批次:" + SystemClass.RealTimeValue.processNotify.CurrentBatch + " send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, "process");
                            listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "Pressure":
                            FpProcessPressure.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.XW, device.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(SystemClass.RealTimeValue.processNotify.CurrentProcess.Pressure * int.Parse("1".PadRight(device.DecimalDigit + 1, '0'))).ToString()), device.Byte == 1 ? 4 : 8) });

                            arrLog = new ArrayList();
                            arrLog.Add("产线:" + deviceService.LineNo + ",配方属性:" + device.Title + ",点位:" + device.IO_Address + "，长度:" + device.Length + ",值:" + SystemClass.RealTimeValue.processNotify.CurrentProcess.Pressure + "，工单:" + SystemClass.RealTimeValue.processNotify.WorkOrderNo + ",批次:" + SystemClass.RealTimeValue.processNotify.CurrentBatch + " send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, "process");
                            listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "Condition":
                            // Condition is sent unscaled, like Type.
                            FpProcessCondition.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.XW, device.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(SystemClass.RealTimeValue.processNotify.CurrentProcess.Condition, device.Byte == 1 ? 4 : 8) });
                            arrLog = new ArrayList();
                            arrLog.Add("产线:" + deviceService.LineNo + ",配方属性:" + device.Title + ",点位:" + device.IO_Address + "，长度:" + device.Length + ",值:" + SystemClass.RealTimeValue.processNotify.CurrentProcess.Condition + "，工单:" + SystemClass.RealTimeValue.processNotify.WorkOrderNo + ",批次:" + SystemClass.RealTimeValue.processNotify.CurrentBatch + " send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, "process");
                            listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "TippingBucketTime":
                            // TippingBucketTime is also sent without decimal scaling, whatever
                            // DecimalDigit the device has.
                            FpProcessTippingBucketTime.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.XW, device.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(SystemClass.RealTimeValue.processNotify.CurrentProcess.TippingBucketTime, device.Byte == 1 ? 4 : 8) });
                            arrLog = new ArrayList();
                            arrLog.Add("产线:" + deviceService.LineNo + ",配方属性:" + device.Title + ",点位:" + device.IO_Address + "，长度:" + device.Length + ",值:" + SystemClass.RealTimeValue.processNotify.CurrentProcess.TippingBucketTime + "，工单:" + SystemClass.RealTimeValue.processNotify.WorkOrderNo + ",批次:" + SystemClass.RealTimeValue.processNotify.CurrentBatch + " send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, "process");
                            listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "DownTime":
                            FpProcessDownTime.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.XW, device.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(SystemClass.RealTimeValue.processNotify.CurrentProcess.DownTime * int.Parse("1".PadRight(device.DecimalDigit + 1, '0'))).ToString()), device.Byte == 1 ? 4 : 8) });
                            arrLog = new ArrayList();
                            arrLog.Add("产线:" + deviceService.LineNo + ",配方属性:" + device.Title + ",点位:" + device.IO_Address + "，长度:" + device.Length + ",值:" + SystemClass.RealTimeValue.processNotify.CurrentProcess.DownTime + "，工单:" + SystemClass.RealTimeValue.processNotify.WorkOrderNo + ",批次:" + SystemClass.RealTimeValue.processNotify.CurrentBatch + " send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, "process");
                            listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                        case "UpTime":
                            FpProcessUpTime.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.XW, device.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(SystemClass.RealTimeValue.processNotify.CurrentProcess.UpTime * int.Parse("1".PadRight(device.DecimalDigit + 1, '0'))).ToString()), device.Byte == 1 ? 4 : 8) });
                            arrLog = new ArrayList();
                            arrLog.Add("产线:" + deviceService.LineNo + ",配方属性:" + device.Title + ",点位:" + device.IO_Address + "，长度:" + device.Length + ",值:" + SystemClass.RealTimeValue.processNotify.CurrentProcess.UpTime + "，工单:" + SystemClass.RealTimeValue.processNotify.WorkOrderNo + ",批次:" + SystemClass.RealTimeValue.processNotify.CurrentBatch + " send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, "process");
                            listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;
                    }
                }
                }
                // Wait loop: up to 100 checks spaced 100 ms apart, so the wait ends at about ten
                // seconds or on the first check that finds isDownload set.
                Task task = new Task(() =>
                {
                    int s = 0;//写入超时时间为10s不在寻找配方
                    while (s * 100 < 10000)
                    {
                        if (isDownload)//写入完成直接跳出
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        s++;
                    }
                });
                task.Start();
                // Waiting on the task makes WriteProcess synchronous, so the caller's thread is
                // held for the whole wait.
                task.Wait();
                task.Dispose();

                // After a timeout the entire recipe is sent again on a BackgroundWorker, which
                // clears listFormula and rewrites every address. This repeats with no limit until
                // a completion callback or Dispose sets isDownload.
                if (!isDownload)
                {
                    #region 在次写入配方
                    // The worker disposes itself when its run completes; its DoWork is the nested
                    // WriteProcess call, so it finishes only when that call stops retrying.
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += (send, args) =>
                    {
                        WriteProcess();
                    };
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                    #endregion
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        /// <summary>
        /// 写入完成返回值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpProcess_WriteSeriesDataComplete(Object sender, Dictionary<string, string> pointValue)
        {
            // Called once per write reply from any of the nine recipe clients. It logs the
            // returned pairs, marks the matching list entry, and, once every entry is marked,
            // finishes the download.
            try
            {
                arrLog = new ArrayList();

                //写入log
                foreach (string ia in pointValue.Keys)
                {
                    arrLog.Add(deviceService.LineNo + "工艺写入 " + ia + " " + pointValue[ia]);
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, "process");
                #region 变更工艺点位状态
                lock (listFormula)
                {
                // Only the first key of the reply is matched. A reply for an address not in the
                // current list, such as a late reply from an earlier attempt, marks nothing. If
                // two entries share an address, only the first is marked.
                FormulaSetComplete formulaSetComplete = listFormula.Where(ia => ia.IO_Address == pointValue.Keys.First()).FirstOrDefault();
                if (formulaSetComplete != null)
                {
                    formulaSetComplete.isSetComplete = true;
                }

                #endregion

                #region 变更成功进行启动参数变更启动
                // The check runs inside the lock, after the mark, so the event fires only from the
                // reply that completes the last pending entry.
                if (listFormula.Where(isc => isc.isSetComplete == false).Count() == 0)
                {
                    // Setting the flag here ends WriteProcess's wait loop on its next 100 ms check
                    // and keeps it from starting a retry.
                    isDownload = true;
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("{0},{1}:工艺写入成功", SystemClass.RealTimeValue.processNotify.CurrentProcess.Type, SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");

                        if (ProcessWriteComplete != null)
                        {
                            // Raised while the lock on listFormula is still held.
                            ProcessWriteComplete("10");
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
                    }

                }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        #endregion
        #region 写入转速
        /// <summary>
        /// 写入转速
        /// </summary>
        public void WriteRotatingSpeed(decimal RotatingSpeed)
        {
            try
            {
                // Same request-and-wait pattern as WriteProcess, but for one value, and tracked by
                // isRotatingSpeed instead of listFormula.
                isRotatingSpeed = false;

                // The target is the device titled "RotatingSpeed" in the
                // "TemperatureRiseSlopeParameter" group; if either is missing, the next lines
                // throw into the catch and no write or retry happens.
                Group TemperatureRiseSlopeParameterGroup = deviceService.listGroups.Where(n => n.Name == "TemperatureRiseSlopeParameter").ToList().FirstOrDefault();

                DeviceService.Device.Device RotatingSpeedDevice = TemperatureRiseSlopeParameterGroup.listDevices.Where(t => t.Title == "RotatingSpeed").FirstOrDefault();

                // Scaling example: RotatingSpeed 45.67 with DecimalDigit 1 gives a factor of 10,
                // 456.7, floored to 456. The width argument is 4 when Byte is 1 and 8 otherwise.
                FpRotatingSpeed.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.XW, RotatingSpeedDevice.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(RotatingSpeed * int.Parse("1".PadRight(RotatingSpeedDevice.DecimalDigit + 1, '0'))).ToString()), RotatingSpeedDevice.Byte == 1 ? 4 : 8) });
                arrLog = new ArrayList();
                arrLog.Add(string.Format("温升斜率控制产线:{0},工单:{1},批次:{2},点位:{3}，长度:{4},转速值:{5} send", deviceService.LineNo, SystemClass.RealTimeValue.processNotify.WorkOrderNo, SystemClass.RealTimeValue.processNotify.CurrentBatch, RotatingSpeedDevice.IO_Address, RotatingSpeedDevice.Length, RotatingSpeed));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, "process");
                // Waits up to about ten seconds in 100 ms steps for
                // FpRotatingSpeed_WriteSeriesDataComplete to set the flag, blocking the caller
                // meanwhile.
                Task task = new Task(() =>
                {
                    int s = 0;//写入超时时间为10s
                    while (s * 100 < 10000)
                    {
                        if (isRotatingSpeed)//写入完成直接跳出
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        s++;
                    }
                });
                task.Start();
                task.Wait();
                task.Dispose();

                // On timeout the same speed is written again on a BackgroundWorker, repeating
                // until a reply sets the flag. Dispose does not touch isRotatingSpeed, so it does
                // not end these retries.
                if (!isRotatingSpeed)
                {
                    #region 再次写入转速
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += (send, args) =>
                    {
                        WriteRotatingSpeed(RotatingSpeed);
                    };
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                    #endregion
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        /// <summary>
        /// 转速写入成功返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpRotatingSpeed_WriteSeriesDataComplete(Object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Any reply on the speed client counts as success; the returned values are only
                // logged.
                isRotatingSpeed = true;

                arrLog = new ArrayList();

                //写入log
                foreach (string ia in pointValue.Keys)
                {
                    arrLog.Add(deviceService.LineNo + "温升斜率控制转速成功写入 " + ia + " " + pointValue[ia]);
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, "process");

                // RotatingSpeedWriteComplete is a plain Action field, so any caller may replace or
                // clear it; it is invoked only when it is not null.
                if (RotatingSpeedWriteComplete != null)
                {
                    RotatingSpeedWriteComplete();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        #endregion
        #region 工艺启动交握

        /// <summary>
        /// 工艺启动交握启动
        /// </summary>
        public void ProcessStartRun()
        {
            try
            {
                // Each handshake Run method does nothing when its handshake was never built.
                // Completion is reported only through the matching DeviceActionComplete handler,
                // which raises the public event.
                if (H_ProcessStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0},{1}:工艺启动交握启动", SystemClass.RealTimeValue.processNotify.CurrentProcess.Type.ToString(), SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");
                    // DeviceAction starts the handshake; this method returns without waiting for
                    // H_ProcessStart_DeviceActionComplete.
                    H_ProcessStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }

        /// <summary>
        /// 工艺启动交握完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void H_ProcessStart_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("{0},{1}:工艺启动交握启动完成", SystemClass.RealTimeValue.processNotify.CurrentProcess.Type.ToString(), SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");

                if (ProcessStartComplete != null)
                {
                    // Raised from the handshake's callback thread, not from the caller of
                    // ProcessStartRun.
                    ProcessStartComplete("10");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        #endregion

        #region 工艺复归交握
        /// <summary>
        /// 工艺复归交握启动
        /// </summary>
        public void ProcessResetRun()
        {
            try
            {
                // Dispose runs first. That sets isDownload to true, which stops any pending recipe
                // wait, and calls Dispose on all five handshakes, H_ProcessReset included, before
                // DeviceAction is invoked on it below.
                this.Dispose();
                if (H_ProcessReset != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("工艺复归启动交握启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");
                    // Completion arrives through H_ProcessReset_DeviceActionComplete, which raises
                    // ProcessResetComplete.
                    H_ProcessReset.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }

        /// <summary>
        /// 工艺复归交握完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void H_ProcessReset_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("工艺复归启动交握启动完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");

                if (ProcessResetComplete != null)
                {
                    ProcessResetComplete("10");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        #endregion

        #region 工艺复归pc交握讯号
        /// <summary>
        /// 工艺复归pc交握讯号
        /// </summary>
        public void MixerResetSignalRun()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("工艺复归PC交握讯号");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");
                // As in ProcessResetRun, Dispose sets isDownload to true and calls Dispose on the
                // handshakes and the upload reader before the reset values are written.
                this.Dispose();
                if (MDRMixerReset != null)
                {
                    // The writer is disposed before each WriteMixedValue, the same order the
                    // polling loop uses with its reader.
                    MDRMixerReset.Dispose();
                    // Sends the zeros prepared in the constructor; completion raises
                    // MixerResetSignalComplete through MDRMixerReset_DeviceActionComplete.
                    MDRMixerReset.WriteMixedValue();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }

        /// <summary>
        /// 工艺复归pc交握讯号完成
        /// </summary>
        /// <param name="moreDeviceValue"></param>
        private void MDRMixerReset_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("工艺复归PC交握讯号完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");

                if (MixerResetSignalComplete != null)
                {
                    MixerResetSignalComplete("10");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        #endregion

        #region 工艺初始化交握

        /// <summary>
        /// 工艺初始化交握启动
        /// </summary>
        public void ProcessEndRun()
        {
            try
            {
                // Uses the "MixerProcessEnd" group's handshake; completion raises
                // ProcessEndComplete.
                if (H_ProcessEnd != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("工艺初始化启动交握启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");
                    H_ProcessEnd.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }

        /// <summary>
        /// 工艺初始化交握完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void H_ProcessEnd_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("工艺初始化启动交握启动完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");

                if (ProcessEndComplete != null)
                {
                    ProcessEndComplete("10");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        #endregion

        #region 工艺取消交握

        /// <summary>
        /// 工艺取消交握启动
        /// </summary>
        public void ProcessCancelRun()
        {
            try
            {
                // Uses the "MixerProcessCancel" group's handshake; completion raises
                // ProcessCancelComplete.
                if (H_ProcessCancel != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("工艺取消启动交握启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");
                    H_ProcessCancel.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }

        /// <summary>
        /// 工艺取消交握完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void H_ProcessCancel_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("工艺取消启动交握启动完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");

                if (ProcessCancelComplete != null)
                {
                    ProcessCancelComplete("10");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        #endregion

        #region 当前工艺继续交握
        /// <summary>
        /// 当前工艺继续交握启动
        /// </summary>
        public void ProcessContinueRun()
        {
            try
            {
                // Uses the "MixerProcessContinue" group's handshake; completion raises
                // ProcessContinueComplete.
                if (H_ProcessContinue != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("当前工艺继续启动交握启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");
                    H_ProcessContinue.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }

        /// <summary>
        /// 当前工艺继续交握完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void H_ProcessContinue_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("当前工艺继续启动交握启动完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");

                if (ProcessContinueComplete != null)
                {
                    ProcessContinueComplete("10");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        #endregion
        /// <summary>
        /// 设备暂停
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void mixerPauseDevice_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // The argument's string form decides the branch. "1" counts as paused and raises
                // ProcessPauseComplete; any other value only logs that the pause was lifted and
                // raises no event.
                if (ActionEventArgs.ToString() == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add("工艺暂停");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");
                    if (ProcessPauseComplete != null)
                    {
                        ProcessPauseComplete("10");
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("工艺暂停取消");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.normal, "process");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        /// <summary>
        /// 读取上传工艺数据
        /// </summary>
        public void GetUpLoadReadValue()
        {
            try
            {
                // The flag is cleared before the read is issued so that the wait loop below cannot
                // see a true value left over from an earlier upload.
                isUpLoadReadValue = false;

                // Same dispose-then-read order as the real-time poll; the reply arrives in
                // UpLoadReadValue_DeviceActionComplete.
                UpLoadReadValue.Dispose();
                UpLoadReadValue.GetMoreDeviceValue();

                Task task = new Task(() =>
                {
                    int s = 0;//读取超时时间为10s
                    while (s * 100 < 10000)
                    {
                        if (isUpLoadReadValue)//读取完成直接跳出
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        s++;
                    }
                });
                task.Start();
                task.Wait();
                task.Dispose();

                // If no reply arrives within about ten seconds, the read is started again on a
                // BackgroundWorker, with no limit on attempts.
                if (!isUpLoadReadValue)
                {
                    #region 再次读取上传工艺数据
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += (send, args) =>
                    {
                        GetUpLoadReadValue();
                    };
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                    #endregion
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }

        }
        private void UpLoadReadValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                // The flag is set before any decoding, so a reply that then fails to parse still
                // ends the wait and starts no retry.
                isUpLoadReadValue = true;
                foreach (var device in moreDeviceValue)
                {
                    if (device.AddressValue != null)
                    {
                        switch (device.Title)
                        {
                            // Only the entry titled "UpLoadMixerProcessParameter" is decoded; each
                            // such entry produces one ProcessParameters object and one event.
                            case "UpLoadMixerProcessParameter":
                                try
                                {
                                    ProcessParameters processParameters = new ProcessParameters();

                                    // SN, work order and batch are not read from the PLC. They are
                                    // copied from the current process state when the reply
                                    // arrives.
                                    processParameters.SN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                                    processParameters.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                                    processParameters.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;

                                    foreach (var item in device.AddressValue.Keys)
                                    {
                                        foreach (var d in gMixerProcessParameter.listDevices)
                                        {
                                            if (d.IO_Address == item)
                                            {
                                                string Title = d.Title;

                                                switch (Title)//根据名称匹配
                                                {
                                                    case "Type":
                                                        // Type and Condition are parsed as integers with no
                                                        // scaling; a non-integer string throws and skips the
                                                        // event for this entry.
                                                        processParameters.Type = int.Parse(device.AddressValue[item]);
                                                        break;
                                                    case "Time":
                                                        // Scaled values are divided by ten to the power
                                                        // DecimalDigit. A raw "1234" with DecimalDigit 2
                                                        // becomes 1234 / 100 = 12.34. The double result goes
                                                        // through a string to reach the decimal property.
                                                        processParameters.Time = decimal.Parse((double.Parse(device.AddressValue[item]) / double.Parse("1".PadRight(d.DecimalDigit + 1, '0'))).ToString());
                                                        break;
                                                    case "Temperature":
                                                        processParameters.Temperature = decimal.Parse((double.Parse(device.AddressValue[item]) / double.Parse("1".PadRight(d.DecimalDigit + 1, '0'))).ToString());
                                                        break;
                                                    case "Speed":
                                                        processParameters.Speed = decimal.Parse((double.Parse(device.AddressValue[item]) / double.Parse("1".PadRight(d.DecimalDigit + 1, '0'))).ToString());
                                                        break;
                                                    case "Pressure":
                                                        processParameters.Pressure = decimal.Parse((double.Parse(device.AddressValue[item]) / double.Parse("1".PadRight(d.DecimalDigit + 1, '0'))).ToString());
                                                        break;
                                                    case "Condition":
                                                        processParameters.Condition = int.Parse(device.AddressValue[item]);
                                                        break;
                                                    case "Current":
                                                        processParameters.Current = decimal.Parse((double.Parse(device.AddressValue[item]) / double.Parse("1".PadRight(d.DecimalDigit + 1, '0'))).ToString());
                                                        break;
                                                    case "Power":
                                                        processParameters.Power = decimal.Parse((double.Parse(device.AddressValue[item]) / double.Parse("1".PadRight(d.DecimalDigit + 1, '0'))).ToString());
                                                        break;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    // Raised only when every address decoded without an exception;
                                    // properties whose titles were not returned keep their
                                    // defaults.
                                    if (UpLoadReadValueComplete != null)
                                    {
                                        UpLoadReadValueComplete(processParameters);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }

        #region 判断连接状态，开启独立线程
        /// <summary>
        /// 判断连接状态，开启独立线程
        /// </summary>
        private void TestPLCState()
        {
            try
            {
                // Endless probe loop on its own task. It sends a LoopBack and waits for the
                // callback to set isState, raising PLCStateComplete(false) when no reply comes in
                // time.
                Task TestTask = new Task(() =>
                {
                    while (true)
                    {
                        try
                        {
                        // sleepTime starts at 0, so the first probe goes out at once. It is set to
                        // 5000 after each send and in the catch, so later probes are spaced five
                        // seconds apart.
                        Thread.Sleep(sleepTime);
                        isState = false;
                        GC.Collect();

                        // The reply is handled by FpConnectionStatus_LoopBackComplete, which sets
                        // isState and raises PLCStateComplete(true).
                        FpConnectionStatus.LoopBack(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.RR, "ABC");

                        sleepTime = 5000;
                        int s = 0;//等待超时时间为5s
                        // Waits up to 50 checks of 100 ms, about five seconds, for the reply. With
                        // the five-second sleep, one cycle lasts about five to ten seconds.
                        while (s * 100 < 5000)
                        {
                            if (isState)//连线成功直接跳出
                            {
                                break;
                            }
                            Thread.Sleep(100);
                            s++;
                        }

                        // On success the loop skips the false event and goes straight back to the
                        // five-second sleep; the true event has already come from the callback.
                        if (isState)
                        {
                            continue;
                        }
                        if (PLCStateComplete != null)
                        {
                            PLCStateComplete(false);
                        }
                        }
                        catch (Exception ex)
                        {
                            // An exception in one cycle is logged and the loop continues with the
                            // normal five-second spacing.
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
                            sleepTime = 5000;
                        }
                    }
                });
                TestTask.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        //设备是否断线
        private void FpConnectionStatus_LoopBackComplete(Object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // An empty reply dictionary is not counted as a connection, so the probe loop will
                // time out and report false.
                if (pointValue.Count > 0)
                {
                    isState = true;

                    if (PLCStateComplete != null)
                    {
                        PLCStateComplete(true);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }

        #endregion

        /// <summary>
        /// Delay before the next probe; written only by the probe loop.
        /// </summary>
        private int sleepTime = 0;
        /// <summary>
        /// Set false by the probe loop before each LoopBack and true by its callback. It is the
        /// only link between the two threads.
        /// </summary>
        private bool isState = false;

        /// <summary>
        /// 释放配方写入状态，停止改定时工作
        /// </summary>
        public void Dispose()
        {
            // Setting isDownload ends any WriteProcess wait and keeps it from retrying. The
            // real-time polling loop, the connection probe, the rotating speed retries and
            // MDRMixerReset are not touched here.
            isDownload = true;
            // These calls run without null checks, so if the constructor returned early because no
            // station entry matched, this method throws.
            H_ProcessCancel.Dispose();
            H_ProcessContinue.Dispose();
            H_ProcessEnd.Dispose();
            H_ProcessReset.Dispose();
            H_ProcessStart.Dispose();
            UpLoadReadValue.Dispose();
        }

    }
}
