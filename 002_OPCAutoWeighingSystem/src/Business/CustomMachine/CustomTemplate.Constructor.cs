/*
 * Runs the setup and scale event handling for a WPF control that drives a weighing machine with
 * three automatic scales: host, deputy and liquid. The constructor stores the OPC server, the
 * device server and the system settings. It then builds one AutomaticScales per scale and hands
 * each the shared CurrentWorkOrder and its own real-time notify object. The same handler set is
 * subscribed on all three scales, and each handler picks the scale's notify object by the
 * ScaleType argument. The handlers set or clear the suction, discharge and middle-discharge flags
 * on that object, then pass control to OnScaleMeteringComplete, OnScaleDischargeComplete or
 * OnScaleMiddleCheckComplete, or to the record adders.
 */
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemEnum;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.CustomScale;
using OPC.AutoWeighingSystem.Business.Model;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPCDeviceService;
using OPCDeviceService.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 自定义机台
    /// </summary>
    public partial class CustomTemplate : Control
    {
        #region//私有变量
        /// <summary>
        /// 绑定运行按钮控件
        /// </summary>
        private RunButtonAttributeNotify RunButtonAttribute = new RunButtonAttributeNotify();
        /// <summary>
        /// 机台运行状态
        /// </summary>
        private RunningState runningState = RunningState.Error;
        /// <summary>
        /// Each machine state has a background and foreground brush pair. IDLE and PAUSE use the
        /// same background RGB (230,146,4), and RUNNING and MANUAL share (102,204,0), so those
        /// states differ only in foreground colour: IDLE white vs PAUSE black, RUNNING black vs
        /// MANUAL white.
        /// </summary>
        protected SolidColorBrush IDLEBackgroundColor = new SolidColorBrush(Color.FromRgb(230,146,4));
        protected SolidColorBrush IDLEForegroundColor = new SolidColorBrush(Colors.White);
        protected SolidColorBrush READYBackgroundColor = new SolidColorBrush(Color.FromRgb(0, 51, 153));
        protected SolidColorBrush READYForegroundColor = new SolidColorBrush(Colors.White);
        protected SolidColorBrush RUNNINGBackgroundColor = new SolidColorBrush(Color.FromRgb(102,204,0));
        protected SolidColorBrush RUNNINGForegroundColor = new SolidColorBrush(Colors.Black);
        protected SolidColorBrush PAUSEBackgroundColor = new SolidColorBrush(Color.FromRgb(230, 146, 4));
        protected SolidColorBrush PAUSEForegroundColor = new SolidColorBrush(Colors.Black);
        protected SolidColorBrush MANUALBackgroundColor = new SolidColorBrush(Color.FromRgb(102, 204, 0));
        protected SolidColorBrush MANUALForegroundColor = new SolidColorBrush(Colors.White);
        /// <summary>
        /// The constructor applies the Error pair to the run button before any PLC state has been
        /// read.
        /// </summary>
        protected SolidColorBrush ErrorBackgroundColor = new SolidColorBrush(Color.FromRgb(255, 0, 0));
        protected SolidColorBrush ErrorForegroundColor = new SolidColorBrush(Colors.White);
        /// <summary>
        /// This field starts at IDLE, while runningState above starts at Error; the two are
        /// separate fields with different initial values.
        /// </summary>
        private RunningState _MState = RunningState.IDLE;
        #endregion

        #region//公共变量
        /// <summary>
        /// The constructor passes this same instance to all three AutomaticScales.
        /// </summary>
        public WorkOrderModel CurrentWorkOrder = new WorkOrderModel();
        public WorkOrderModel CurrentProcessWorkOrder = new WorkOrderModel();
        public WorkOrderModel CurrentRubberWorkOrder = new WorkOrderModel();
        /// <summary>
        /// The constructor passes each of the three notify objects to its matching scale, and the
        /// handlers below write to them directly: isSuction, isDischarge, isMiddleDischarge and the
        /// cleared display fields.
        /// </summary>
        public ScaleRealTimeNotify HostRealTimeValue = new ScaleRealTimeNotify();
        public ScaleRealTimeNotify DeputyRealTimeValue = new ScaleRealTimeNotify();
        public ScaleRealTimeNotify LiquidRealTimeValue = new ScaleRealTimeNotify();
        public LightsNotify LightsNotify = new LightsNotify();
        public MachineParametersNotify MachineParametersNotify = new MachineParametersNotify();
        public System.Collections.ObjectModel.ObservableCollection<RubberMaterialNotify> ListRubberMaterialNotifys
                = new System.Collections.ObjectModel.ObservableCollection<RubberMaterialNotify>();
        public RubberMachineParameterNotify RubberMachineParameterNotify = new RubberMachineParameterNotify();
        public AlarmNotify AlarmNotify = new AlarmNotify();
        public MaterialStockNotify MaterialStockNotify = new MaterialStockNotify();
        public MixerStateNotify MixerStateNotify = new MixerStateNotify();
        public MixerRealTimeValueNotify MixerRealTimeValueNotify = new MixerRealTimeValueNotify();
        /// <summary>
        /// Each flag notifier is built with its own ScaleType, but the constructor subscribes all
        /// three to the single MeasuringFlagStateNotify_MeasuringFlagChangeEvent handler.
        /// </summary>
        public MeasuringFlagStateNotify HostMeasuringFlagStateNotify = new MeasuringFlagStateNotify(ScaleType.HostScale);
        public MeasuringFlagStateNotify DeputyMeasuringFlagStateNotify = new MeasuringFlagStateNotify(ScaleType.DeputyScale);
        public MeasuringFlagStateNotify LiquidMeasuringFlagStateNotify = new MeasuringFlagStateNotify(ScaleType.LiquidScale);
        /**********工序配置*****************/
        public ProcessConfigModel TopProcessConfig = new ProcessConfigModel();
        public ProcessConfigModel CenterProcessConfig = new ProcessConfigModel();
        public ProcessConfigModel BottomProcessConfig = new ProcessConfigModel();
        #endregion

        #region//逻辑变量
        /// <summary>
        /// 放料口编码
        /// </summary>
        protected string[] strConduitNo = new string[12];
        /// <summary>
        /// 自动任务步骤信号，用于记忆流程
        /// </summary>
        protected int AutoScaleStep = 0;
        /// <summary>
        /// 是否PLC-A在给PC叫料
        /// </summary>
        private bool isACallPCHandShake = true;
        /// <summary>
        /// 是否PLC-B在给PC叫料
        /// </summary>
        private bool isBCallPCHandShake = true;
        /// <summary>
        /// 灯光闪烁标志
        /// </summary>
        private bool isLightsSignal = true;
        /// <summary>
        /// 当前的灯光集合
        /// </summary>
        private Dictionary<int, LightsSignalEnum> dicLightNum = new Dictionary<int, LightsSignalEnum>();
        /// <summary>
        /// PC重置按钮
        /// </summary>
        private bool isPCControlReset = true;
        /// <summary>
        /// 暂停按钮
        /// </summary>
        private bool isPause = true;
        /// <summary>
        /// 是否手动
        /// </summary>
        private bool isAuto_Manual = true;
        /// <summary>
        /// PC就绪信号
        /// </summary>
        private bool isPCReady = true;
        /// <summary>
        /// 叫料选择中的出库队列
        /// </summary>
        protected List<CallSelectModel> CallSelectQueue = new List<CallSelectModel>();
        /// <summary>
        /// 加料选料中的出库队列
        /// </summary>
        protected List<CallSelectModel> FeedingSelectQueue = new List<CallSelectModel>();
        /// <summary>
        /// 加退料录入的加料队列
        /// </summary>
        protected List<CallSelectModel> RubberFeedingQueue = new List<CallSelectModel>();
        /// <summary>
        /// 添加一盘空料的项
        /// </summary>
        private List<FormulaDetailModel> listEmptyFormulaDetails = new List<FormulaDetailModel>();
        /// <summary>
        /// Each template instance creates its own business-layer helpers and converters when it is
        /// constructed.
        /// </summary>
        protected B_WorkOrder b_WorkOrder = new B_WorkOrder();
        protected B_Process b_Process = new B_Process();
        protected ConvertHelper<FormulaDetailModel> chFormulaDetailModel = new ConvertHelper<FormulaDetailModel>();
        protected ConvertHelper<ProcessConfigModel> chProcessConfigModel = new ConvertHelper<ProcessConfigModel>();
        #endregion

        /// <summary>
        /// Each template instance also gets its own material/tank, weighing-record and main-form
        /// helpers, plus an initially empty work-order list.
        /// </summary>
        private B_MaterialAndTanks b_MaterialAndTanks = new B_MaterialAndTanks();
        private B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();
        private B_MainForm b_MainForm = new B_MainForm();
        protected List<WorkOrderModel> listWorkOrders = new List<WorkOrderModel>();

        #region 加载
        /// <summary>
        /// Construction order matters. The servers and settings are stored first, because the
        /// scales and InitFunction read them. The run button is set up next, then the event
        /// subscriptions, then the three scales, and only then the Init/Get loaders, which run
        /// after every scale object exists.
        /// </summary>
        public CustomTemplate(OPCDeviceService.Server OPCServer, OPCDeviceService.Device.Server DeviceSeviceServer, SystemSetting systemSetting)
        {
            // No exception escapes the constructor; it is logged and the object is still returned.
            // A failure part way, for example inside the deputy scale setup, skips every later
            // step, so the liquid scale and all Init loaders would stay unset.
            try
            {
                this.OPCServer = OPCServer;
                this.DeviceSeviceServer = DeviceSeviceServer;
                SystemSetting = systemSetting;
                // The shutdown handler is attached before any other setup, so a shutdown raised
                // during the rest of construction is still handled.
                this.OPCServer.OPCServerShutDown += new OPCDeviceService.Server.OPCServerShutDownArgs(OPCServer_OPCServerShutDown);
                InitFunction();
                // The run button starts disabled, titled from the application resource key W0514
                // and painted with the Error brushes. This matches runningState, which also starts
                // as Error.
                RunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();
                RunButtonAttribute.Background = ErrorBackgroundColor;
                RunButtonAttribute.Foreground = ErrorForegroundColor;
                RunButtonAttribute.Enable = false;
                //创建计量动作
                HostMeasuringFlagStateNotify.MeasuringFlagChangeEvent += MeasuringFlagStateNotify_MeasuringFlagChangeEvent;
                DeputyMeasuringFlagStateNotify.MeasuringFlagChangeEvent += MeasuringFlagStateNotify_MeasuringFlagChangeEvent;
                LiquidMeasuringFlagStateNotify.MeasuringFlagChangeEvent += MeasuringFlagStateNotify_MeasuringFlagChangeEvent;

                // Scale alarms and scale state changes from AlarmNotify go to two separate
                // handlers.
                AlarmNotify.ScaleAlarmEvent += AlarmNotify_ScaleAlarmEvent;
                AlarmNotify.ScaleStateEvent += AlarmNotify_ScaleStateEvent;
                #region//主秤
                // The host group names are a "Host" prefix plus a suffix, and the deputy and
                // liquid blocks repeat the pattern with "Deputy" and "Liquid". Some suffixes
                // differ from their property names: FormulaHandShake is "FormulaDownLoad",
                // WeighingHandShake is "DataUpload" and MeasurementStart is "MeteringStart". Keep
                // all three blocks in step when editing.
                HostScaleParam = new ScaleGroupParamModel
                    {
                        ConduitWeighingGroupName = "HostConduitWeighing",
                        DischargeFlagGroupName = "HostDischargeFlag",
                        DischargeStartGroupName = "HostDischargeStart",
                        FormulaGroupName = "HostFormula",
                        FormulaHandShakeGroupName = "HostFormulaDownLoad",
                        MeasurementFlagGroupName = "HostMeasurementFlag",
                        MeasurementStartGroupName = "HostMeteringStart",
                        MiddleDischargeStartGroupName = "HostMiddleDischargeStart",

                        ScaleType = ScaleType.HostScale,
                        WeighingGroupName = "HostWeighing",
                        WeighingHandShakeGroupName = "HostDataUpload",
                    };
                // The host scale receives the shared work order and HostRealTimeValue. The
                // handlers below are the same delegates used by the deputy and liquid scales and
                // are told apart only by the ScaleType they receive.
                HostScale = new AutomaticScales(HostScaleParam, OPCServer, DeviceSeviceServer, systemSetting, CurrentWorkOrder, HostRealTimeValue);
                HostScale.OnMeteringStart += new AutomaticScales.ScaleActionEventArgs(Scale_MeteringStart);
                HostScale.OnMeteringComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MeteringComplete);
                HostScale.OnDischargeStart += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeStart);
                HostScale.OnDischargeComplete += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeComplete);
                HostScale.OnMiddleCheckStart += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleCheckStart);
                HostScale.OnMiddleCheckComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleCheckComplete);
                HostScale.OnMiddleDischargeStart += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleDischargeStart);
                HostScale.OnMiddleDischargeComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleDischargeComplete);
                // Each scale sends three kinds of records: plain weighing records, barcode
                // weighing records that feed the real-time value display, and middle-check
                // records.
                HostScale.WeighingRecord += Scale_WeighingRecord;//加入称重记录显示
                HostScale.BarcodeWeighingRecord += Scale_BarcodeWeighingRecord;
                HostScale.MiddleCheckWeighingRecord += Scale_MiddleCheckWeighingRecord;
                #endregion
                #region//副秤
                // This follows the same pattern as the host block, with the "Deputy" prefix and
                // ScaleType.DeputyScale.
                DeputyScaleParam = new ScaleGroupParamModel
                {
                    ConduitWeighingGroupName = "DeputyConduitWeighing",
                    DischargeFlagGroupName = "DeputyDischargeFlag",
                    DischargeStartGroupName = "DeputyDischargeStart",
                    FormulaGroupName = "DeputyFormula",
                    FormulaHandShakeGroupName = "DeputyFormulaDownLoad",
                    MeasurementFlagGroupName = "DeputyMeasurementFlag",
                    MeasurementStartGroupName = "DeputyMeteringStart",
                    MiddleDischargeStartGroupName = "DeputyMiddleDischargeStart",

                    ScaleType = ScaleType.DeputyScale,
                    WeighingGroupName = "DeputyWeighing",
                    WeighingHandShakeGroupName = "DeputyDataUpload",
                };
                // The deputy scale gets its own DeputyRealTimeValue but the same shared
                // CurrentWorkOrder instance as the host scale.
                DeputyScale = new AutomaticScales(DeputyScaleParam, OPCServer, DeviceSeviceServer, systemSetting, CurrentWorkOrder, DeputyRealTimeValue);
                DeputyScale.OnMeteringStart += new AutomaticScales.ScaleActionEventArgs(Scale_MeteringStart);
                DeputyScale.OnMeteringComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MeteringComplete);
                DeputyScale.OnDischargeStart += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeStart);
                DeputyScale.OnDischargeComplete += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeComplete);
                DeputyScale.OnMiddleCheckStart += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleCheckStart);
                DeputyScale.OnMiddleCheckComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleCheckComplete);
                DeputyScale.OnMiddleDischargeStart += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleDischargeStart);
                DeputyScale.OnMiddleDischargeComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleDischargeComplete);
                DeputyScale.WeighingRecord += Scale_WeighingRecord;//加入称重记录显示
                DeputyScale.BarcodeWeighingRecord += Scale_BarcodeWeighingRecord;
                DeputyScale.MiddleCheckWeighingRecord += Scale_MiddleCheckWeighingRecord;
                #endregion
                #region//液体秤
                // This follows the same pattern again, with the "Liquid" prefix and
                // ScaleType.LiquidScale.
                LiquidScaleParam = new ScaleGroupParamModel
                {
                    ConduitWeighingGroupName = "LiquidConduitWeighing",
                    DischargeFlagGroupName = "LiquidDischargeFlag",
                    DischargeStartGroupName = "LiquidDischargeStart",
                    FormulaGroupName = "LiquidFormula",
                    FormulaHandShakeGroupName = "LiquidFormulaDownLoad",
                    MeasurementFlagGroupName = "LiquidMeasurementFlag",
                    MeasurementStartGroupName = "LiquidMeteringStart",
                    MiddleDischargeStartGroupName = "LiquidMiddleDischargeStart",

                    ScaleType = ScaleType.LiquidScale,
                    WeighingGroupName = "LiquidWeighing",
                    WeighingHandShakeGroupName = "LiquidDataUpload",
                };
                // The liquid scale is created last, so an exception in the host or deputy setup
                // leaves it null.
                LiquidScale = new AutomaticScales(LiquidScaleParam, OPCServer, DeviceSeviceServer, systemSetting, CurrentWorkOrder, LiquidRealTimeValue);
                LiquidScale.OnMeteringStart += new AutomaticScales.ScaleActionEventArgs(Scale_MeteringStart);
                LiquidScale.OnMeteringComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MeteringComplete);
                LiquidScale.OnDischargeStart += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeStart);
                LiquidScale.OnDischargeComplete += new AutomaticScales.ScaleActionEventArgs(Scale_DischargeComplete);
                LiquidScale.OnMiddleCheckStart += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleCheckStart);
                LiquidScale.OnMiddleCheckComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleCheckComplete);
                LiquidScale.OnMiddleDischargeStart += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleDischargeStart);
                LiquidScale.OnMiddleDischargeComplete += new AutomaticScales.ScaleActionEventArgs(Scale_MiddleDischargeComplete);
                LiquidScale.WeighingRecord += Scale_WeighingRecord;//加入称重记录显示
                LiquidScale.BarcodeWeighingRecord += Scale_BarcodeWeighingRecord;
                LiquidScale.MiddleCheckWeighingRecord += Scale_MiddleCheckWeighingRecord;

                #endregion
                // The loaders run in the order listed, after all three scales and their
                // subscriptions exist. They end with reading the OPC server state and the material
                // stock.
                InitLoadPLCConnectionState();
                InitLoadPLCHandShake();
                InitLoadPLCAlarm();
                InitLoadLightsSignal();
                InitLoadPLCControlPoint();
                InitLoadPCHandShakeACall();
                InitLoadPCHandShakeBCall();
                InitLoadDischargeComplete();
                InitLoadPCControlReset();
                InitLoadOPCMeasuringFlag();
                InitLoadPause();
                InitLoadPCReady();
                InitLoadAuto_Maual();
                InitLoadScaleValue();
                GetOPCServerState();
                GetMaterialStock();
            }
            catch (Exception e)
            {
                // Errors are written to the system log only; the caller gets a partly set up
                // control with no signal that setup failed.
                Log.GetIns().WriteErrorLog(e, AutoWeighJsonModel.SystemLog);
            }
        }

        /// <summary>
        /// The single recheck record is wrapped in a one-element list because
        /// AddWeighingRecheckRecord takes a list. ScaleType is not used.
        /// </summary>
        void Scale_MiddleCheckWeighingRecord(ScaleType ScaleType, WeighingRecheckRecordModel weighingRecheckRecordModel)
        {

            List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels = new List<WeighingRecheckRecordModel>();
            listWeighingRecheckRecordModels.Add(weighingRecheckRecordModel);
            AddWeighingRecheckRecord(listWeighingRecheckRecordModels);
        }

        /// <summary>
        /// Only the first record reaches the real-time display, and any further records are
        /// ignored. An empty list passes null to AddWeighingRealTimeValue. A null list throws from
        /// FirstOrDefault, and because this handler has no try block, the exception goes back to
        /// the scale that raised the event.
        /// </summary>
        void Scale_BarcodeWeighingRecord(ScaleType ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            AddWeighingRealTimeValue(listWeighingRecordModels.FirstOrDefault());
        }
        /// <summary>
        /// The whole list is passed on unchanged, and ScaleType is ignored.
        /// </summary>
        void Scale_WeighingRecord(ScaleType ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            AddWeighingRecord(listWeighingRecordModels);
        }


        /// <summary>
        /// 称重开始动作
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <returns></returns>
        protected virtual bool Scale_MeteringStart(ScaleType ScaleType)
        {
            // This handler marks the chosen scale as suctioning and then raises the shared
            // metering flag. It is virtual, so a derived class can replace it.
            try
            {
                // A ScaleType other than the three listed matches no case, so no isSuction is set,
                // but ScaleMeteringFlag(true) still runs.
                switch (ScaleType)
                {
                    case ScaleType.HostScale:
                        HostRealTimeValue.isSuction = true;
                        break;
                    case ScaleType.DeputyScale:
                        DeputyRealTimeValue.isSuction = true;
                        break;
                    case ScaleType.LiquidScale:
                        LiquidRealTimeValue.isSuction = true;
                        break;
                }
                ScaleMeteringFlag(true);//计量开始
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, AutoWeighJsonModel.SystemLog);
            }
            // The result is true in every case, including after a logged exception, so the scale
            // cannot tell that this handler failed.
            return true;
        }

        /// <summary>
        /// 称重完成动作
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <returns></returns>
        protected virtual bool Scale_MeteringComplete(ScaleType ScaleType)
        {
            // This handler undoes Scale_MeteringStart in reverse order: it clears isSuction, then
            // lowers the metering flag, then calls the OnScaleMeteringComplete hook.
            try
            {
                switch (ScaleType)
                {
                    case ScaleType.HostScale:
                        HostRealTimeValue.isSuction = false;
                        break;
                    case ScaleType.DeputyScale:
                        DeputyRealTimeValue.isSuction = false;
                        break;
                    case ScaleType.LiquidScale:
                        LiquidRealTimeValue.isSuction = false;
                        break;
                }
                // The flag is lowered before the hook runs, so the hook already sees metering as
                // finished. If ScaleMeteringFlag throws, the hook is skipped and the exception is
                // only logged.
                ScaleMeteringFlag(false);//计量完成
                OnScaleMeteringComplete(ScaleType);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, AutoWeighJsonModel.SystemLog);
            }
            // The result is true in every case, even when the hook was skipped by an exception.
            return true;
        }

        /// <summary>
        /// 放料开始
        /// </summary>
        /// <returns></returns>
        private bool Scale_DischargeStart(ScaleType ScaleType)
        {
            // isDischarge acts as a once-per-cycle guard. Only the first start returns true, and
            // Scale_DischargeComplete re-arms it. For example, start gives true, a second start
            // gives false, complete resets the flag, and the next start gives true again.
            try
            {
                switch (ScaleType)
                {
                    case ScaleType.HostScale:
                        if (!HostRealTimeValue.isDischarge)
                        {
                            HostRealTimeValue.isDischarge = true;
                            return true;
                        }
                        else
                        {
                            // A repeated start while the scale is still discharging returns false
                            // and leaves the flag as it was.
                            return false;
                        }
                    case ScaleType.DeputyScale:
                        if (!DeputyRealTimeValue.isDischarge)
                        {
                            DeputyRealTimeValue.isDischarge = true;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    case ScaleType.LiquidScale:
                        if (!LiquidRealTimeValue.isDischarge)
                        {
                            LiquidRealTimeValue.isDischarge = true;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    // An unknown scale type is refused with false and changes no flag.
                    default:
                        return false;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, AutoWeighJsonModel.SystemLog);
                // An exception is also treated as a refusal, unlike the other handlers here, which
                // return true after logging.
                return false;
            }
        }

        /// <summary>
        /// 放料完成
        /// </summary>
        /// <returns></returns>
        private bool Scale_DischargeComplete(ScaleType ScaleType)
        {
            // This handler ends a discharge cycle. It clears isDischarge, which re-arms
            // Scale_DischargeStart. It also blanks the current and old bucket, material, barcode
            // and weight display fields and sets SetValue to 0. Then it calls
            // OnScaleDischargeComplete.
            try
            {
                // isMiddleDischarge and isSuction are not touched here; only the discharge flag
                // and display fields are reset.
                switch (ScaleType)
                {
                    case ScaleType.HostScale:
                        HostRealTimeValue.isDischarge = false;
                        HostRealTimeValue.oldBucketNo = "";
                        HostRealTimeValue.oldMaterialNo = "";
                        HostRealTimeValue.oldMaterialWeight = "";
                        HostRealTimeValue.BucketNo = "";
                        HostRealTimeValue.MaterialNo = "";
                        HostRealTimeValue.MaterialBarcode = "";
                        HostRealTimeValue.MaterialWeight = "";
                        HostRealTimeValue.SetValue = 0;
                        break;
                    case ScaleType.DeputyScale:
                        DeputyRealTimeValue.isDischarge = false;
                        DeputyRealTimeValue.oldBucketNo = "";
                        DeputyRealTimeValue.oldMaterialNo = "";
                        DeputyRealTimeValue.oldMaterialWeight = "";
                        DeputyRealTimeValue.BucketNo = "";
                        DeputyRealTimeValue.MaterialNo = "";
                        DeputyRealTimeValue.MaterialBarcode = "";
                        DeputyRealTimeValue.MaterialWeight = "";
                        DeputyRealTimeValue.SetValue = 0;
                        break;
                    case ScaleType.LiquidScale:
                        LiquidRealTimeValue.isDischarge = false;
                        LiquidRealTimeValue.oldBucketNo = "";
                        LiquidRealTimeValue.oldMaterialNo = "";
                        LiquidRealTimeValue.oldMaterialWeight = "";
                        LiquidRealTimeValue.BucketNo = "";
                        LiquidRealTimeValue.MaterialNo = "";
                        LiquidRealTimeValue.MaterialBarcode = "";
                        LiquidRealTimeValue.MaterialWeight = "";
                        LiquidRealTimeValue.SetValue = 0;
                        break;
                }
                // The hook is called even for a ScaleType that matched no case and so cleared
                // nothing. It is skipped only if an exception occurs while clearing the fields.
                OnScaleDischargeComplete(ScaleType);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, AutoWeighJsonModel.SystemLog);
            }
            // The result is true in every case, including after a logged exception.
            return true;
        }

        /// <summary>
        /// Middle-check start does nothing and always accepts.
        /// </summary>
        private bool Scale_MiddleCheckStart(ScaleType ScaleType)
        {
            return true;
        }
        /// <summary>
        /// This handler only forwards to OnScaleMiddleCheckComplete. It has no try block, so an
        /// exception from that hook goes back to the scale that raised the event.
        /// </summary>
        private bool Scale_MiddleCheckComplete(ScaleType ScaleType)
        {
            OnScaleMiddleCheckComplete(ScaleType);
            return true;
        }
        /// <summary>
        /// This handler sets isMiddleDischarge for the matching scale. Scale_DischargeComplete does
        /// not reset this flag, and no handler here sets it back to false.
        /// </summary>
        private bool Scale_MiddleDischargeStart(ScaleType ScaleType)
        {
            try
            {
                switch (ScaleType)
                {
                    case ScaleType.HostScale:
                        HostRealTimeValue.isMiddleDischarge = true;
                        break;
                    case ScaleType.DeputyScale:
                        DeputyRealTimeValue.isMiddleDischarge = true;
                        break;
                    case ScaleType.LiquidScale:
                        LiquidRealTimeValue.isMiddleDischarge = true;
                        break;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, AutoWeighJsonModel.SystemLog);
            }
            // The result is true in every case, even for an unknown scale type or a logged
            // exception.
            return true;
        }
        #endregion
    }
}
