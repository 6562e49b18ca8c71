/*
 * Connects a weighing-station control to its PLC. The constructor looks up the "Scale01" entry in
 * LoadDeviceXml.listDeviceServices_1, runs InitFunction and OnChildConstructors, then creates one
 * reader, writer, handshake or monitor object per PLC signal group and subscribes a dedicated
 * completion handler to each. Three AutomaticScales objects (host, deputy, liquid) are built from
 * group-name parameter sets, and each receives the same CurrentWorkOrder and systemParameterModel
 * instances that this control holds. All three scales report to one shared set of Scale_*
 * handlers. The constructor ends by showing an error state and starting a background task that
 * probes the PLC, resets it, begins real-time reads and measurement, and fetches material stock.
 * Any exception thrown during construction is written to the error log instead of being rethrown.
 */
using AutoScale.BLL.AWS;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.CustomScale;
using AutoWeighingSystem.Business.PropertyUI;
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using DeviceService.NetWork;
using Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Device = DeviceService.Device.Device;

namespace AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplate : System.Windows.Controls.Control
    {
        /// <summary>
        /// 运行状态
        /// </summary>
        public RunningState runningState = RunningState.Error;
        /// <summary>
        /// 状态
        /// </summary>
        private RunningState _MState = RunningState.IDLE;
        /// <summary>
        /// 口号配置
        /// </summary>
        protected String[] strConduitNo = new String[12];

        /// <summary>
        /// 自动配料步骤
        /// </summary>
        protected int AutoScaleStep = 0;

        /// <summary>
        /// 是否载入
        /// </summary>
        bool isInitLoad = true;

        /// <summary>
        /// 当前PVC任务单
        /// </summary>
        protected WorkOrderModel CurrentWorkOrder = new WorkOrderModel();
        /// <summary>
        /// 当前胶皮任务单
        /// </summary>
        protected WorkOrderModel CurrentRubberWorkOrder = new WorkOrderModel();

        /// <summary>
        /// 站名
        /// </summary>
        String StationName = "";

        /// <summary>
        /// PVC任务单呼叫队列
        /// </summary>
        protected List<CallSelectModel> CallSelectQueue = new List<CallSelectModel>();

        /// <summary>
        /// 胶皮任务单呼叫队列
        /// </summary>
        protected List<CallSelectModel> FeedingSelectQueue = new List<CallSelectModel>();

        /// <summary>
        /// 空配方
        /// </summary>
        List<FormulaDetailModel> listEmptyFormulaDetails = new List<FormulaDetailModel>();

        /// <summary>
        /// Business-layer helpers are created once per control and marked protected, so a derived
        /// station class works with these same instances instead of building its own.
        /// </summary>
        protected B_WorkOrder b_WorkOrder = new B_WorkOrder();
        protected B_Process b_Process = new B_Process();
        /// <summary>
        /// There is one ConvertHelper per model type, and each is held for the life of the control
        /// rather than created for every conversion.
        /// </summary>
        protected ConvertHelper<FormulaDetailModel> chFormulaDetailModel = new ConvertHelper<FormulaDetailModel>();
        protected ConvertHelper<MixerProcessModel> chMixerProcessModel = new ConvertHelper<MixerProcessModel>();
        protected ConvertHelper<WorkOrderProcessNotify> chWorkOrderProcessNotify = new ConvertHelper<WorkOrderProcessNotify>();

        /// <summary>
        /// This field is private, so a derived station class cannot reach it, unlike the protected
        /// helpers above.
        /// </summary>
        B_MaterialAndTanks b_MaterialAndTanks = new B_MaterialAndTanks();


        /// <summary>
        /// This is a private helper, like the material-and-tanks helper above.
        /// </summary>
        B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();

        /// <summary>
        /// This one object is passed to all three AutomaticScales constructors below, so the
        /// control and every scale start from the same reference.
        /// </summary>
        public SystemParameterModel systemParameterModel = new SystemParameterModel();

        /// <summary>
        /// 所有任务单
        /// </summary>
        protected List<WorkOrderModel> listWorkOrders = new List<WorkOrderModel>();


        /// <summary>
        /// 暂停/继续
        /// </summary>
        bool isPauseON = true;
        /// <summary>
        /// Like every ON/OFF flag pair declared here, both members start true.
        /// </summary>
        bool isPauseOFF = true;
        /// <summary>
        /// Unlike the ON/OFF pairs, this flag starts false.
        /// </summary>
        bool isState = false;//指示灯状态

        /// <summary>
        /// 延长时间(秒)
        /// </summary>
        int sleepTime = 0;

        /// <summary>
        /// 自动/手动
        /// </summary>
        bool isAutoManual = true;

        /// <summary>
        /// 呼叫
        /// </summary>
        bool isCall_AON = true;
        /// <summary>
        /// Call flags are kept per side (A and B) and per direction (ON and OFF). This matches the
        /// four FpCall_* writers the constructor creates, each with its own completion handler.
        /// </summary>
        bool isCall_AOFF = true;
        bool isCall_BON = true;
        bool isCall_BOFF = true;

        bool isACallON = true;
        bool isACallOFF = true;
        bool isBCallON = true;
        bool isBCallOFF = true;

        bool isAMeteringON = true;
        bool isAMeteringOFF = true;
        bool isBMeteringON = true;
        bool isBMeteringOFF = true;

        bool isADischargeON = true;
        bool isADischargeOFF = true;
        bool isBDischargeON = true;
        bool isBDischargeOFF = true;

        /// <summary>
        /// Discharge-ready flags, kept separately for the default side and the B side, with one ON
        /// and one OFF member each.
        /// </summary>
        bool isDischargeReadyON = true;
        bool isDischargeReadyOFF = true;
        bool isDischargeBReadyON = true;
        bool isDischargeBReadyOFF = true;

        /// <summary>
        /// 准备
        /// </summary>
        bool isReadyON = true;
        /// <summary>
        /// This flag is paired with isReadyON, and both start true.
        /// </summary>
        bool isReadyOFF = true;

        /// <summary>
        /// All wiring happens inside one try block. If any step throws, every object created after
        /// that step stays unassigned and the control still finishes constructing. Both early
        /// returns have the same effect: no devices or scales are created and runningState keeps
        /// its initial value of Error.
        /// </summary>
        public CustomTemplate()
        {
            // Callers never see a failure from construction, because the catch at the end only
            // logs it.
            try
            {
                // The station name is fixed in code and is the only key used to pick this
                // control's device-service configuration. The match is exact string equality on
                // Name.
                StationName = "Scale01";
                //筛选出站点配置
                this.deviceService = (from N
                                          in LoadDeviceXml.listDeviceServices_1
                                      where N.Name == this.StationName
                                      select N).FirstOrDefault<DeviceService.Device.DeviceService>();
                // If no configuration entry has this name, nothing else is built and the control
                // stays in the Error state.
                if (this.deviceService == null) return;
                // InitFunction must succeed before OnChildConstructors runs and before any PLC
                // objects are created. A false result ends construction here.
                bool inito = this.InitFunction();
                // A failed InitFunction is not logged here; the constructor simply stops.
                if (!inito)
                {
                    // Returning here skips the error-colour setup and the background start-up task
                    // as well.
                    return;
                }

                //继承类
                this.OnChildConstructors(this.deviceService);

                //实时称量
                var tempGroup = (from g in this.deviceService.listGroups.Where(g => g.Name == "RealTime").ToList() select g).FirstOrDefault();
                // The RealTime group's devices are turned into MoreDeviceValue entries, one per
                // device, so the whole group can be read with a single multi-device reader.
                List<MoreDeviceValue> listMoreDevice = new List<MoreDeviceValue>();
                // Devices are copied in group order, so the order of values read back follows the
                // order of devices in the configuration.
                foreach (var tempDevice in tempGroup.listDevices)
                {
                    // Address, data type, byte setting, decimal digits, length, step and title are
                    // copied. The reader therefore needs no reference to the original Device
                    // objects.
                    Device temp = tempDevice;
                    MoreDeviceValue addModel = new MoreDeviceValue();
                    addModel.IO_Address = temp.IO_Address;
                    addModel.DataType = temp.DataType;
                    addModel.Byte = temp.Byte;
                    addModel.DecimalDigit = temp.DecimalDigit;
                    // Each entry starts marked incomplete, before any read has run.
                    addModel.IsComplete = false;
                    addModel.Length = temp.Length;
                    addModel.Step = temp.Step;
                    addModel.Title = temp.Title;
                    // Every device adds exactly one entry. An empty RealTime group gives an empty
                    // list.
                    listMoreDevice.Add(addModel);
                }
                // A single reader covers the whole RealTime group, using the station's IP, port
                // and station number from the configuration.
                this.RealTimeReadValue = new MoreDeviceRead(listMoreDevice, this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);
                // Results of the real-time read are delivered through this completion handler.
                this.RealTimeReadValue.DeviceActionComplete += RealTimeReadValue_DeviceActionComplete;


                // This protocol object is used only for the loopback (connection status) check and
                // reports through LoopBackComplete.
                FpConnectionStatus = new FatekProtocol();
                // The connection-status loopback reports to its own handler.
                FpConnectionStatus.LoopBackComplete += FpConnectionStatus_LoopBackComplete;

                // Monitors are created with an empty string, and MonitorName is set afterwards to
                // identify which PLC state each one watches.
                MDPLCRUNNING = new MonitorDevice("");
                MDPLCRUNNING.MonitorName = "PLC RUNNING";
                // The PLC RUNNING state is reported to its own handler.
                MDPLCRUNNING.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(MDPLCRUNNING_DeviceActionComplete);

                // Pause ON and pause OFF use separate FatekProtocol instances, so each write
                // completion goes to a handler that already knows which direction was written.
                FpPauseON = new FatekProtocol();
                FpPauseON.WriteSeriesDataComplete += FpPauseON_WriteSeriesDataComplete;

                // This is the OFF counterpart of the pause writer, with its own completion
                // handler.
                FpPauseOFF = new FatekProtocol();
                FpPauseOFF.WriteSeriesDataComplete += FpPauseOFF_WriteSeriesDataComplete;

                #region 呼叫请求
                // The call-A handshake uses "CallA" as both its start name and its request name.
                // It raises two distinct events, a device action and a request action, which are
                // handled separately.
                H_CallA = new PLCRepuestHandshake("");
                H_CallA.StartName = "CallA";
                H_CallA.RequestName = "CallA";
                H_CallA.DeviceActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(H_CallA_DeviceActionComplete);
                // The request-stage completion has its own handler, separate from the
                // device-action handler above.
                H_CallA.RequestActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(H_CallA_RequestActionComplete);

                // The ON and OFF writes for call A each get their own protocol object and handler.
                FpCall_AON = new FatekProtocol();
                FpCall_AON.WriteSeriesDataComplete += FpCall_AON_WriteSeriesDataComplete;

                // This is the OFF writer for call A.
                FpCall_AOFF = new FatekProtocol();
                FpCall_AOFF.WriteSeriesDataComplete += FpCall_AOFF_WriteSeriesDataComplete;

                // Call B mirrors call A exactly, using "CallB" for both names.
                H_CallB = new PLCRepuestHandshake("");
                H_CallB.StartName = "CallB";
                H_CallB.RequestName = "CallB";
                H_CallB.DeviceActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(H_CallB_DeviceActionComplete);
                // Call B's request completion is handled separately from its device action.
                H_CallB.RequestActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(H_CallB_RequestActionComplete);

                // The ON and OFF writes for call B each get their own protocol object and handler.
                FpCall_BON = new FatekProtocol();
                FpCall_BON.WriteSeriesDataComplete += FpCall_BON_WriteSeriesDataComplete;

                // This is the OFF writer for call B.
                FpCall_BOFF = new FatekProtocol();
                FpCall_BOFF.WriteSeriesDataComplete += FpCall_BOFF_WriteSeriesDataComplete;

                #endregion 呼叫请求

                // PLC自动状态监控
                MDPLCAUTO = new MonitorDevice("");
                // AUTO and Manual are watched by two separate monitors, so each PLC mode signal
                // has its own completion handler.
                MDPLCAUTO.MonitorName = "AUTO";
                MDPLCAUTO.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(MDPLCAUTO_DeviceActionComplete);

                // PLC手动状态监控
                MDPLCManual = new MonitorDevice("");
                // The Manual monitor reports to its own handler.
                MDPLCManual.MonitorName = "Manual";
                MDPLCManual.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(MDPLCManual_DeviceActionComplete);

                // One writer handles the auto/manual switch in both directions. This differs from
                // the pause and call signals, which use separate ON and OFF writers.
                FpAutoManual = new FatekProtocol();
                FpAutoManual.WriteSeriesDataComplete += FpAutoManual_WriteSeriesDataComplete;
                #region 配料完成通知

                // 本地呼叫通知
                MDCallLocal = new MonitorDevice("");
                // Local and remote call notifications are monitored separately, and each has its
                // own handler.
                MDCallLocal.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(MDCallLocal_DeviceActionComplete);

                // 远程呼叫通知
                MDCallRemote = new MonitorDevice("");
                // Remote call notifications are routed to their own handler.
                MDCallRemote.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(MDCallRemote_DeviceActionComplete);

                
                // Every signal below gets two writers, ON and OFF, for each side. Each writer
                // completes through its own WriteSeriesDataComplete handler, so no shared handler
                // has to work out which write finished.
                FpACallON = new FatekProtocol();
                FpACallON.WriteSeriesDataComplete += FpACallON_WriteSeriesDataComplete;

                // This is the OFF counterpart of the A-side call writer.
                FpACallOFF = new FatekProtocol();
                FpACallOFF.WriteSeriesDataComplete += FpACallOFF_WriteSeriesDataComplete;

                // This is the B-side call writer for the ON direction.
                FpBCallON = new FatekProtocol();
                FpBCallON.WriteSeriesDataComplete += FpBCallON_WriteSeriesDataComplete;

                // This is the B-side call writer for the OFF direction.
                FpBCallOFF = new FatekProtocol();
                FpBCallOFF.WriteSeriesDataComplete += FpBCallOFF_WriteSeriesDataComplete;

                // The A-side metering signal has ON and OFF writers.
                FpAMeteringON = new FatekProtocol();
                FpAMeteringON.WriteSeriesDataComplete += FpAMeteringON_WriteSeriesDataComplete;

                // This is the A-side metering OFF writer.
                FpAMeteringOFF = new FatekProtocol();
                FpAMeteringOFF.WriteSeriesDataComplete += FpAMeteringOFF_WriteSeriesDataComplete;

                // The B-side metering signal has ON and OFF writers.
                FpBMeteringON = new FatekProtocol();
                FpBMeteringON.WriteSeriesDataComplete += FpBMeteringON_WriteSeriesDataComplete;

                // This is the B-side metering OFF writer.
                FpBMeteringOFF = new FatekProtocol();
                FpBMeteringOFF.WriteSeriesDataComplete += FpBMeteringOFF_WriteSeriesDataComplete;

                // The A-side discharge signal has ON and OFF writers.
                FpADischargeON = new FatekProtocol();
                FpADischargeON.WriteSeriesDataComplete += FpADischargeON_WriteSeriesDataComplete;

                // This is the A-side discharge OFF writer.
                FpADischargeOFF = new FatekProtocol();
                FpADischargeOFF.WriteSeriesDataComplete += FpADischargeOFF_WriteSeriesDataComplete;

                // The B-side discharge signal has ON and OFF writers.
                FpBDischargeON = new FatekProtocol();
                FpBDischargeON.WriteSeriesDataComplete += FpBDischargeON_WriteSeriesDataComplete;

                // This is the B-side discharge OFF writer.
                FpBDischargeOFF = new FatekProtocol();
                FpBDischargeOFF.WriteSeriesDataComplete += FpBDischargeOFF_WriteSeriesDataComplete;

                // The discharge-ready signal has ON and OFF writers.
                FpDischargeReadyON = new FatekProtocol();
                FpDischargeReadyON.WriteSeriesDataComplete += FpDischargeReadyON_WriteSeriesDataComplete;

                // This is the discharge-ready OFF writer.
                FpDischargeReadyOFF = new FatekProtocol();
                FpDischargeReadyOFF.WriteSeriesDataComplete += FpDischargeReadyOFF_WriteSeriesDataComplete;

                // The B-side discharge-ready signal has ON and OFF writers.
                FpDischargeBReadyON = new FatekProtocol();
                FpDischargeBReadyON.WriteSeriesDataComplete += FpDischargeBReadyON_WriteSeriesDataComplete;

                // This is the B-side discharge-ready OFF writer.
                FpDischargeBReadyOFF = new FatekProtocol();
                FpDischargeBReadyOFF.WriteSeriesDataComplete += FpDischargeBReadyOFF_WriteSeriesDataComplete;

                #region 电子秤配料完成反馈

                //本地配料完成     
                this.DischargeCompleteGroup = (from g in deviceService.listGroups.Where(g => g.Name == "DischargeComplete") select g).FirstOrDefault();
                // The handshake is built from the DischargeComplete group and the station's
                // address, and reports through its own handler.
                H_DischargeComplete = new PCRequestHandshake(this.DischargeCompleteGroup, "", this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);
                // Local discharge-complete notifications arrive here.
                H_DischargeComplete.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_DischargeComplete_DeviceActionComplete);

                //远程配料完成     
                RemoteDischargeCompleteGroup = (from g in deviceService.listGroups.Where(g => g.Name == "RemoteDischargeComplete") select g).FirstOrDefault();
                // The remote variant uses the RemoteDischargeComplete group, so local and remote
                // completions go to different handlers.
                H_RemoteDischargeComplete = new PCRequestHandshake(RemoteDischargeCompleteGroup, "", this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);
                // Remote discharge-complete notifications arrive here.
                H_RemoteDischargeComplete.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_RemoteDischargeComplete_DeviceActionComplete);
                #endregion

                //初始化系统准备
                FpSystemReadyON = new FatekProtocol();
                // System ready uses separate ON and OFF writers, like the other signals.
                FpSystemReadyON.WriteSeriesDataComplete += FpSystemReadyON_WriteSeriesDataComplete;

                // This is the OFF counterpart of the system-ready writer.
                FpSystemReadyOFF = new FatekProtocol();
                // The system-ready OFF write completes through its own handler.
                FpSystemReadyOFF.WriteSeriesDataComplete += FpSystemReadyOFF_WriteSeriesDataComplete;

                //PLC重置
                RestartGroup = (from g in deviceService.listGroups.Where(g => g.Name == "Restart") select g).FirstOrDefault();
                // The restart handshake is taken from the Restart group of the same station.
                H_Restart = new PCRequestHandshake(RestartGroup, "", this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);
                // Restart completion is reported here.
                H_Restart.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_Restart_DeviceActionComplete);

                //系统恢复
                SystemResetGroup = (from g in deviceService.listGroups.Where(g => g.Name == "SystemReset") select g).FirstOrDefault();

                // A write list is built from the SystemReset group in which every value is "0".
                // Writing it therefore sets each address in the group to zero.
                List<MoreDeviceValue> listMore = new List<MoreDeviceValue>();

                // Each device in the SystemReset group adds one entry.
                foreach (var item in SystemResetGroup.listDevices)
                {
                    // Only the address, data type and value array are set for reset entries. The
                    // other fields are not needed to write zeros.
                    Device temp = item as Device;
                    MoreDeviceValue tempmore = new MoreDeviceValue();
                    tempmore.IO_Address = temp.IO_Address;
                    tempmore.DataType = temp.DataType;
                    // The value array is sized from the device's Length. For a device of Length 3,
                    // the array becomes {"0","0","0"}. A Length of 0 gives an empty array, so
                    // nothing is written for that device.
                    tempmore.Value = new string[temp.Length];
                    for (int i = 0; i < temp.Length; i++)
                    {
                        tempmore.Value[i] = "0";
                    }
                    // Entries keep the group's device order.
                    listMore.Add(tempmore);
                }
                // A single writer sends the whole zero list to the station.
                SystemResetValue = new MoreDeviceWrite(listMore, this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);
                // Completion of the reset write is reported to this handler.
                SystemResetValue.DeviceActionComplete += new AutoWeighingSystem.Business.Common.GroupDevice.MoreDeviceWrite.DeviceActionEventArgs(SystemResetValue_DeviceActionComplete);

                // 点击暂停停止请求
                MeteringStopGroup = (from g in deviceService.listGroups.Where(g => g.Name == "MeteringStop") select g).FirstOrDefault();
                // This handshake uses the MeteringStop group and reports through its own handler.
                H_MeteringStop = new PCRequestHandshake(MeteringStopGroup, "", this.deviceService.IP, this.deviceService.Port, this.deviceService.StationNo);
                // Completion of the metering stop is reported here.
                H_MeteringStop.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_MeteringStop_DeviceActionComplete);
                #endregion
                #region 创建PCL机称量对象

                //上位秤
                HostScaleParam = new ScaleGroupParamModel()
                {

                    #region 组名称

                    #region 默认上位机

                    Fromula = "Formula_Host",  //配方下发.
                    FunctionFlag = "HostFunctionFlag", //功能执行标志
                    GetWeighings = "HostGetWeighings",//读取称      
                    Measurement = "HostMeasurement",  //红绿灯请求
                    MeasurementConduitNo = "HostMeasurementConduitNo",
                    MeteringStart = "HostMeteringStart", //称量请求
                    MiddleCheck = "HostMiddleCheck",//中间检测请求
                    MiddleDischargeStart = "HostMiddleDischargeStart", //中间配料请求
                    DischargeStart = "HostDischargeStart", // 卸料请求

                    DownLoadFormula = "HostDownLoadFormula",
                    RealTime = "", // 实时称量
                    ConduitNo = "HostConduitNo",  //口号
                    ScaleType = "1", //秤类型

                    UploadWeighings = "HostUploadWeighings",
                    GetSpeeds = "HostGetSpeedTimes", // 获取速度时间
                    SpeedItems = "HostSpeedTimes", // 速度时间
                    #endregion

                    #endregion
                     IsHelix=(AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.BlankingWay != null && AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.BlankingWay.Count() > 0) ? ((AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.BlankingWay[0] == 'Y') ? true : false) : false
                };

                // The host scale's IsHelix value comes from the first character of
                // SystemSetting.BlankingWay. The deputy scale reads the second character and the
                // liquid scale the third. A character of 'Y' means true; anything else, or a
                // string too short, means false. For example, "YN" gives host true, deputy false
                // and liquid false.
                HostScale = new AutomaticScales(HostScaleParam, this.deviceService, CurrentWorkOrder, systemParameterModel);
                // Every scale subscribes these same Scale_* handlers, so one handler serves events
                // from the host, deputy and liquid scales alike.
                HostScale.MeteringStart += Scale_MeteringStart;
                HostScale.MeteringComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MeteringComplete);
                HostScale.DischargeFlagWriteComplete += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeFlagWriteComplete);
                // The discharge events go to shared handlers as well.
                HostScale.DischargeStart += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeStart);
                HostScale.DischargeComplete += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeComplete);
                // Middle-check and middle-discharge events complete the set of scale process
                // events.
                HostScale.MiddleCheckStart +=new AutomaticScales.ScaleActionEventArgs(Scale_MiddleCheckStart);
                HostScale.MiddleCheckComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleCheckComplete);
                HostScale.MiddleDischargeStart +=new AutomaticScales.ScaleActionEventArgs(Scale_MiddleDischargeStart);
                HostScale.MiddleDischargeComplete +=new AutomaticScales.ScaleActionEventArgs(Scale_MiddleDischargeComplete);
                // Measurement ON and OFF completions use a different delegate type from the scale
                // action events above.
                HostScale.MeasurementONComplete += new AutomaticScales.MeasurementActionEventArgs(Scale_MeasurementONComplete);
                HostScale.MeasurementOFFComplete += new AutomaticScales.MeasurementActionEventArgs(Scale_MeasurementOFFComplete);
                // Ordinary weighing records and barcode weighing records share a delegate type but
                // go to different handlers.
                HostScale.WeighingRecord += new AutomaticScales.WeighingRecordEventArgs(Scale_WeighingRecord);
                HostScale.BarcodeWeighingRecord += new AutomaticScales.WeighingRecordEventArgs(Scale_BarcodeWeighingRecord);
                // Middle-check weighing records use their own delegate type and handler.
                HostScale.MiddleCheckWeighingRecord += new AutomaticScales.MiddleCheckWeighingRecordEventArgs(Scale_MiddleCheckWeighingRecord);

                //副秤
                DeputyScaleParam = new ScaleGroupParamModel()
                {
                    #region 组名称

                    #region 默认副秤

                    Fromula = "Formula_Deputy",  //配方下发.
                    FunctionFlag = "DeputyFunctionFlag", //功能执行标志
                    GetWeighings = "DeputyGetWeighings",//读取称      
                    Measurement = "DeputyMeasurement",  //红绿灯请求
                    MeasurementConduitNo = "DeputyMeasurementConduitNo",
                    MeteringStart = "DeputyMeteringStart", //称量请求
                    MiddleCheck = "DeputyMiddleCheck",//中间检测请求
                    MiddleDischargeStart = "DeputyMiddleDischargeStart", //中间配料请求
                    DischargeStart = "DeputyDischargeStart", // 卸料请求

                    DownLoadFormula = "DeputyDownLoadFormula",
                    RealTime = "", // 实时称量
                    ConduitNo = "DeputyConduitNo",   //口号
                    ScaleType = "2", //秤类型

                    UploadWeighings = "DeputyUploadWeighings",
                    GetSpeeds = "DeputyGetSpeedTimes", // 获取速度时间
                    SpeedItems = "DeputySpeedTimes", // 速度时间
                    #endregion

                    #endregion
                    IsHelix = (AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.BlankingWay != null && AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.BlankingWay.Count() >= 2) ? ((AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.BlankingWay[1] == 'Y') ? true : false) : false
                };

                // The deputy scale uses group names prefixed "Deputy" and ScaleType "2". It is
                // otherwise wired exactly like the host scale, including the same shared work
                // order and parameter objects.
                DeputyScale = new AutomaticScales(DeputyScaleParam, this.deviceService, CurrentWorkOrder, systemParameterModel);
                // The deputy scale subscribes the same handlers as the host scale.
                DeputyScale.MeteringStart += Scale_MeteringStart;
                DeputyScale.MeteringComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MeteringComplete);
                DeputyScale.DischargeFlagWriteComplete += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeFlagWriteComplete);
                DeputyScale.DischargeStart += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeStart);
                DeputyScale.DischargeComplete += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeComplete);
                DeputyScale.MiddleCheckStart +=new AutomaticScales.ScaleActionEventArgs(Scale_MiddleCheckStart);
                DeputyScale.MiddleCheckComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleCheckComplete);
                DeputyScale.MiddleDischargeStart +=new AutomaticScales.ScaleActionEventArgs(Scale_MiddleDischargeStart);
                DeputyScale.MiddleDischargeComplete +=new AutomaticScales.ScaleActionEventArgs(Scale_MiddleDischargeComplete);
                // The deputy scale's measurement events go to the same handlers as the host
                // scale's.
                DeputyScale.MeasurementONComplete += new AutomaticScales.MeasurementActionEventArgs(Scale_MeasurementONComplete);
                DeputyScale.MeasurementOFFComplete += new AutomaticScales.MeasurementActionEventArgs(Scale_MeasurementOFFComplete);
                // The deputy scale's weighing records go to the same handlers as the host scale's.
                DeputyScale.WeighingRecord += new AutomaticScales.WeighingRecordEventArgs(Scale_WeighingRecord);
                DeputyScale.BarcodeWeighingRecord += new AutomaticScales.WeighingRecordEventArgs(Scale_BarcodeWeighingRecord);
                DeputyScale.MiddleCheckWeighingRecord += new AutomaticScales.MiddleCheckWeighingRecordEventArgs(Scale_MiddleCheckWeighingRecord);

                //液体秤
                LiquidScaleParam = new ScaleGroupParamModel()
                {

                    #region 组名称

                    #region 默认液体秤

                    Fromula = "Formula_Liquid",  //配方下发.
                    FunctionFlag = "LiquidFunctionFlag", //功能执行标志
                    GetWeighings = "LiquidGetWeighings",//读取称      
                    Measurement = "LiquidMeasurement",  //红绿灯请求
                    MeasurementConduitNo = "LiquidMeasurementConduitNo",
                    MeteringStart = "LiquidMeteringStart", //称量请求
                    MiddleCheck = "LiquidMiddleCheck",//中间检测请求
                    MiddleDischargeStart = "LiquidMiddleDischargeStart", //中间配料请求
                    DischargeStart = "LiquidDischargeStart", // 卸料请求

                    DownLoadFormula = "LiquidDownLoadFormula",
                    RealTime = "", // 实时称量
                    ConduitNo = "LiquidConduitNo",  //口号
                    ScaleType = "3", //秤类型

                    UploadWeighings = "LiquidUploadWeighings",
                    GetSpeeds = "LiquidGetSpeedTimes", // 获取速度时间
                    SpeedItems = "LiquidSpeedTimes", // 速度时间
                    #endregion

                    #endregion
                   IsHelix=(AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.BlankingWay != null && AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.BlankingWay.Count() >= 3) ? ((AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.BlankingWay[2] == 'Y') ? true : false) : false
                };

                // The liquid scale uses group names prefixed "Liquid" and ScaleType "3", with the
                // same wiring as the other two scales.
                LiquidScale = new AutomaticScales(LiquidScaleParam, this.deviceService, CurrentWorkOrder, systemParameterModel);
                // The liquid scale subscribes the same handlers as the other scales.
                LiquidScale.MeteringStart += Scale_MeteringStart;
                LiquidScale.MeteringComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MeteringComplete);
                LiquidScale.DischargeFlagWriteComplete += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeFlagWriteComplete);
                LiquidScale.DischargeStart += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeStart);
                LiquidScale.DischargeComplete += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeComplete);
                LiquidScale.MiddleCheckStart +=new AutomaticScales.ScaleActionEventArgs(Scale_MiddleCheckStart);
                LiquidScale.MiddleCheckComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleCheckComplete);
                LiquidScale.MiddleDischargeStart +=new AutomaticScales.ScaleActionEventArgs(Scale_MiddleDischargeStart);
                LiquidScale.MiddleDischargeComplete +=new AutomaticScales.ScaleActionEventArgs(Scale_MiddleDischargeComplete);
                // The liquid scale's measurement events share handlers with the other scales.
                LiquidScale.MeasurementONComplete += new AutomaticScales.MeasurementActionEventArgs(Scale_MeasurementONComplete);
                LiquidScale.MeasurementOFFComplete += new AutomaticScales.MeasurementActionEventArgs(Scale_MeasurementOFFComplete);
                // The liquid scale's record events share handlers with the other scales.
                LiquidScale.WeighingRecord += new AutomaticScales.WeighingRecordEventArgs(Scale_WeighingRecord);
                LiquidScale.BarcodeWeighingRecord += new AutomaticScales.WeighingRecordEventArgs(Scale_BarcodeWeighingRecord);
                LiquidScale.MiddleCheckWeighingRecord += new AutomaticScales.MiddleCheckWeighingRecordEventArgs(Scale_MiddleCheckWeighingRecord);
                
                #endregion
                // The control starts out showing the error state, with buttons disabled, a red
                // background and white text. Any later change of state has to come from the
                // handlers or tasks.
                runningState = RunningState.Error;
                // Buttons stay disabled until the state changes.
                btnEnable = false;
                // A red background marks the error state.
                b_Color = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
                // White text is used for the error display.
                f_Color = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                // The start-up sequence runs in a separate task, so the constructor does not wait
                // for PLC communication. The steps inside run strictly in order: PLC state test,
                // system reset, real-time read, material stock, then measurement.
                Task task = new Task(() =>
                {
                    // The PLC state is probed first, before anything is written.
                    TestPLCState();
                    // The system reset comes before real-time reading starts.
                    SystemReset();
                    // Real-time reading starts after the reset.
                    GetRealTimeReadValue();
                    // Material stock is fetched before any scale begins measuring.
                    GetMaterialStock();
                    // If ScaleType is null, no scale starts real-time measurement.
                    if (SystemSetting.ScaleType != null)
                    {
                        // The length of the ScaleType string sets how many scales start. A length
                        // of 1 starts the host only, 2 starts host and deputy, and 3 starts all
                        // three. Any other length, including 0, starts none.
                        switch (SystemSetting.ScaleType.Length)
                        {
                            // One configured scale type means the host scale only.
                            case 1:
                                if (HostScale != null)
                                {
                                    HostScale.GetRealTimeMeasurement();

                                }
                                break;
                            // Two scale types start the host and deputy scales.
                            case 2:
                                if (HostScale != null)
                                {

                                    HostScale.GetRealTimeMeasurement();
                                }

                                if (DeputyScale != null)
                                {
                                    DeputyScale.GetRealTimeMeasurement();
                                }
                                break;
                            // Three scale types start all three scales.
                            case 3:
                                if (HostScale != null)
                                {

                                    HostScale.GetRealTimeMeasurement();
                                }

                                if (DeputyScale != null)
                                {
                                    DeputyScale.GetRealTimeMeasurement();
                                }

                                if (LiquidScale != null)
                                {
                                    LiquidScale.GetRealTimeMeasurement();
                                }
                                break;
                            // Lengths outside 1 to 3 leave every scale without real-time
                            // measurement.
                            default:
                                break;
                        }
                    }
                });
                // Once started, the task runs on its own. Exceptions thrown inside it are not
                // caught by the surrounding catch block.
                task.Start();
            }
            catch (Exception E)
            {
                // Construction failures are logged under the debugging log type and otherwise
                // ignored. The control is left with whatever objects were created before the
                // exception.
                Log.GetIns().WriteErrorLog(E, Log.LogType.问题调试);
            }
        }
    }
}
