/*
 * Runs automatic weighing for a host scale, a deputy scale and a liquid scale through an OPC
 * server, as a WPF control. The constructor takes the settings, the OPC server and the default
 * device channel. It then builds one AutomaticScalesEx per scale group from a set of OPC group
 * names and attaches the same handler methods to every scale's events. Last, it starts the PLC
 * subscriptions. Each handler switches on the ScaleType it receives, updates that scale's
 * real-time value object (suction, discharge or total metering value) or saves a weighing record.
 * Most handlers log exceptions to the weighing log and carry on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DeviceService;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using DeviceService.Device;
using DeviceService.OPC;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemEnum;
using OPC.AutoWeighingSystem.Business.Common.Filters;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPC.AutoWeighingSystem.Business.CustomScale;
using OPC.AutoWeighingSystem.Business.Common.FileHelper;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using OPC.AutoWeighingSystem.Business.Common.EnumModel;
using Common;


namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplateEx : System.Windows.Controls.Control
    {

        #region 事件

        /// <summary>
        /// 主称物料变更事件
        /// </summary>
        public event MaterialMeterChangeEventArgs HostMaterialChange;

        /// <summary>
        /// 授权事件
        /// </summary>
        public event CustomActionEventArgs LicenseEvent;

        #endregion

         /// <summary>
         /// Builds the control in a fixed order, because later steps read fields set by earlier
         /// ones. SystemSetting, IOPCServer, IDeviceChannel and the real-time value objects are
         /// handed to each AutomaticScalesEx constructor, so they must be in place first. The PLC
         /// subscriptions start only after all three scales exist and have their handlers attached.
         /// Any exception skips every later step and is only logged, so the constructor still
         /// returns.
         /// </summary>
         public CustomTemplateEx(SystemSetting systemSetting)
        {
            try
            {
                this.SystemSetting = systemSetting;

                // The OPC server and the device channel come from OPCSystemSetting. The channel is
                // the item named "Channel1", or null if the device service has no item with that
                // name.
                IOPCServer = OPCSystemSetting.IOPCServer;

                //默认通道 
                IDeviceChannel = OPCSystemSetting.IDeviceService.ListItems.Where(p => p.Name == "Channel1").FirstOrDefault();

                InitFunction();

                // The run button starts disabled, in the error colours, with the text of resource
                // W0514. FindResource throws if that key is missing, and the outer catch then ends
                // construction at this point.
                RunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();
                RunButtonAttribute.Background = ErrorBackgroundColor;
                RunButtonAttribute.Foreground = ErrorForegroundColor;
                RunButtonAttribute.Enable = false;

                //手自动信号
                HostMeasuringFlagStateNotify.MeasuringFlagChangeEvent += MeasuringFlagStateNotify_MeasuringFlagChangeEvent;
                // The host, deputy and liquid manual/auto flag notifiers all feed one handler.
                DeputyMeasuringFlagStateNotify.MeasuringFlagChangeEvent += MeasuringFlagStateNotify_MeasuringFlagChangeEvent;
                LiquidMeasuringFlagStateNotify.MeasuringFlagChangeEvent += MeasuringFlagStateNotify_MeasuringFlagChangeEvent;
                //报警信息
                AlarmNotify.ScaleAlarmEvent += AlarmNotify_ScaleAlarmEvent;
                // Scale alarms and scale state changes are received from AlarmNotify through two
                // separate handlers.
                AlarmNotify.ScaleStateEvent += AlarmNotify_ScaleStateEvent;

                #region 主称自动秤组

                // Each group name names an OPC group that the host scale reads or writes. IsHelix
                // comes from the first character of BlankingWay. For example, "YNY" makes the host
                // true, and "N" or an empty or null string makes it false.
                HostScaleParam = new ScaleGroupParamModel()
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

                    IsHelix =   (!string.IsNullOrEmpty(systemSetting.BlankingWay) && systemSetting.BlankingWay.Count() > 0 && systemSetting.BlankingWay[0] == 'Y') ? true : false
                };
                // The host scale receives the current work order and HostRealTimeValue. The
                // handlers below write suction, discharge and total metering state into
                // HostRealTimeValue whenever this scale reports a HostScale event.
                HostScale = new AutomaticScalesEx(HostScaleParam, IOPCServer, IDeviceChannel, systemSetting, CurrentWorkOrder, HostRealTimeValue);
                // The deputy and liquid scales register the same handlers. Each handler therefore
                // relies on the ScaleType argument to tell which scale raised the event.
                HostScale.OnMeteringStart += Scale_MeteringStart;
                HostScale.OnMeteringComplete += Scale_MeteringComplete;
                HostScale.OnDischargeStart += Scale_DischargeStart;
                HostScale.OnDischargeComplete += Scale_DischargeComplete;
                HostScale.OnMiddleCheckStart += Scale_MiddleCheckStart;
                HostScale.OnMiddleCheckComplete += Scale_MiddleCheckComplete;

                HostScale.OnMiddleDischargeStart += Scale_MiddleDischargeStart;
                HostScale.OnMiddleDischargeComplete += Scale_MiddleDischargeComplete;

                // Three record events go to three save paths: normal weighing records, barcode
                // weighing records and mid-check (recheck) records.
                HostScale.WeighingRecord += Scale_WeighingRecord;
                HostScale.BarcodeWeighingRecord += Scale_BarcodeWeighingRecord;
                HostScale.MiddleCheckWeighingRecord += Scale_MiddleCheckWeighingRecord;

                // When the discharge flag completes, the handler calls DischargeRun on the scale
                // of the same type.
                HostScale.OnDischargeFlagComplete += Scale_OnDischargeFlagComplete;

                #endregion

                #region 副称自动秤组

                // The deputy group mirrors the host group with "Deputy" names. Its IsHelix is read
                // from the second character of BlankingWay, and only when that string has at least
                // two characters. For example, "YY" gives true and "Y" gives false.
                DeputyScaleParam = new ScaleGroupParamModel()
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

                    IsHelix = (!string.IsNullOrEmpty(systemSetting.BlankingWay) && systemSetting.BlankingWay.Count() >= 2 && systemSetting.BlankingWay[1] == 'Y') ? true : false
                };
                // The deputy scale shares the channel, the OPC server and the work order with the
                // host scale, but has its own DeputyRealTimeValue.
                DeputyScale = new AutomaticScalesEx(DeputyScaleParam, IOPCServer, IDeviceChannel, systemSetting, CurrentWorkOrder, DeputyRealTimeValue);
                DeputyScale.OnMeteringStart += Scale_MeteringStart;
                DeputyScale.OnMeteringComplete += Scale_MeteringComplete;
                DeputyScale.OnDischargeStart += Scale_DischargeStart;
                DeputyScale.OnDischargeComplete += Scale_DischargeComplete;
                DeputyScale.OnMiddleCheckStart += Scale_MiddleCheckStart;
                DeputyScale.OnMiddleCheckComplete += Scale_MiddleCheckComplete;

                DeputyScale.OnMiddleDischargeStart += Scale_MiddleDischargeStart;
                DeputyScale.OnMiddleDischargeComplete += Scale_MiddleDischargeComplete;

                DeputyScale.WeighingRecord += Scale_WeighingRecord;
                DeputyScale.BarcodeWeighingRecord += Scale_BarcodeWeighingRecord;
                DeputyScale.MiddleCheckWeighingRecord += Scale_MiddleCheckWeighingRecord;

                DeputyScale.OnDischargeFlagComplete += Scale_OnDischargeFlagComplete;

                #endregion

                #region 液体自动秤组

                // The liquid group reads IsHelix from the third character of BlankingWay, which
                // needs at least three characters. For example, "NNY" gives true and "NY" gives
                // false.
                LiquidScaleParam = new ScaleGroupParamModel()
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

                    IsHelix = (!string.IsNullOrEmpty(systemSetting.BlankingWay) && systemSetting.BlankingWay.Count() >= 3 && systemSetting.BlankingWay[2] == 'Y') ? true : false
                };
                // The liquid scale is constructed like the other two, with LiquidRealTimeValue as
                // its live value object.
                LiquidScale = new AutomaticScalesEx(LiquidScaleParam, IOPCServer, IDeviceChannel, systemSetting, CurrentWorkOrder, LiquidRealTimeValue);
                LiquidScale.OnMeteringStart += Scale_MeteringStart;
                LiquidScale.OnMeteringComplete += Scale_MeteringComplete;
                LiquidScale.OnDischargeStart += Scale_DischargeStart;
                LiquidScale.OnDischargeComplete += Scale_DischargeComplete;
                LiquidScale.OnMiddleCheckStart += Scale_MiddleCheckStart;
                LiquidScale.OnMiddleCheckComplete += Scale_MiddleCheckComplete;

                LiquidScale.OnMiddleDischargeStart += Scale_MiddleDischargeStart;
                LiquidScale.OnMiddleDischargeComplete += Scale_MiddleDischargeComplete;

                LiquidScale.WeighingRecord += Scale_WeighingRecord;
                LiquidScale.BarcodeWeighingRecord += Scale_BarcodeWeighingRecord;
                LiquidScale.MiddleCheckWeighingRecord += Scale_MiddleCheckWeighingRecord;

                LiquidScale.OnDischargeFlagComplete += Scale_OnDischargeFlagComplete;

                #endregion
              

                #region 启动订阅PLC相关
                // These subscriptions and reads run last, after the scales and their handlers
                // exist. An exception in any one of them skips the ones after it.
                InitLoadPLCHandShake();
                InitLoadPLCAlarm();
                InitLoadLightsSignal();
                InitLoadPLCControlPoint();
                InitLoadDischargeComplete();
                InitLoadPCControlReset();
                InitLoadOPCMeasuringFlag();
                InitLoadPause();
                InitLoadPCReady();
                InitLoadAuto_Maual();
                InitLoadScaleValue();
                GetOPCServerState();
                GetMaterialStock();
                InitLoadPLCConnectionState();
                #endregion
            }
            catch (Exception ex)
            {

                // The error is only logged. The control is returned with whatever setup finished
                // before the failure.
                Log.GetIns().WriteErrorLog(ex,Log.LogType.Weighing);
            }
        }
        #region 称量完成后保存记录

       
         /// <summary>
         /// Saves a mid-check (recheck) result. A host, deputy or liquid result first overwrites
         /// that scale's TotalMeteringValue with the rechecked weight. Rubber scale and any other
         /// type skip the update, but their record is still saved.
         /// </summary>
         void Scale_MiddleCheckWeighingRecord(ScaleType ScaleType, WeighingRecheckRecordModel weighingRecheckRecordModel)
         {
             try
             {
                 switch (ScaleType)
                 {
                     case ScaleType.RubberScale:
                         break;
                     case ScaleType.HostScale:
                         HostRealTimeValue.TotalMeteringValue = weighingRecheckRecordModel.WeighingValue;
                         break;
                     case ScaleType.DeputyScale:
                         DeputyRealTimeValue.TotalMeteringValue = weighingRecheckRecordModel.WeighingValue;

                         break;
                     case ScaleType.LiquidScale:
                         LiquidRealTimeValue.TotalMeteringValue = weighingRecheckRecordModel.WeighingValue;
                         break;
                     default:
                         break;
                 }

                 // The single record is wrapped in a one-item list because
                 // AddWeighingRecheckRecord takes a list.
                 List<WeighingRecheckRecordModel> listWeighingRecordModels = new List<WeighingRecheckRecordModel>();
                 listWeighingRecordModels.Add(weighingRecheckRecordModel);
                 AddWeighingRecheckRecord(listWeighingRecordModels);
             }
             catch (Exception ex)
             {
                 Log.GetIns().WriteErrorLog(ex,Log.LogType.Weighing);
             }
             
         }

        /// <summary>
        /// Passes on only the first record of the list. An empty list passes null to
        /// AddWeighingRealTimeValue, and a null list makes FirstOrDefault throw. This handler has
        /// no catch, so that exception reaches the scale that raised the event.
        /// </summary>
        private void Scale_BarcodeWeighingRecord(ScaleType ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            AddWeighingRealTimeValue(listWeighingRecordModels.FirstOrDefault());
        }

        /// <summary>
        /// 称量完成保存称量记录
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <param name="listWeighingRecordModels"></param>
        void Scale_WeighingRecord(ScaleType ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            // There is no try/catch here, so a failure while saving propagates to the scale's
            // event call.
            AddWeighingRecord(listWeighingRecordModels);
        }
        #endregion

        #region 当爬取到线程秤开始称量后做相应处理

        /// <summary>
        /// 计量开始事件
        /// </summary>
        /// <param name="ScaleType"></param>
        protected virtual bool Scale_MeteringStart(ScaleType ScaleType)
        {
            try
            {
                // Marks the reporting scale as sucking in material. Rubber scale and unknown types
                // change nothing here.
                switch (ScaleType)
                {
                    case ScaleType.RubberScale:
                        break;
                    case ScaleType.HostScale:
                        HostRealTimeValue.isSuction = true;
                        break;
                    case ScaleType.DeputyScale:
                        DeputyRealTimeValue.isSuction = true;
                        break;
                    case ScaleType.LiquidScale:
                        LiquidRealTimeValue.isSuction = true;
                        break;
                    default:
                        break;
                }
                // The metering flag is set for every type, including rubber scale, after the
                // per-scale update.
                ScaleMeteringFlag(true);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex,Log.LogType.Weighing);
            }
            // Returns true even when the body threw, so the raising scale cannot detect the
            // failure from the result.
            return true;
        }

        /// <summary>
        /// 计量完成事件
        /// </summary>
        /// <param name="ScaleType"></param>
        protected virtual bool Scale_MeteringComplete(ScaleType ScaleType)
        {
            try
            {
                // Reverses Scale_MeteringStart by clearing isSuction on the reporting scale.
                switch (ScaleType)
                {
                    case ScaleType.RubberScale:
                        break;
                    case ScaleType.HostScale:
                        HostRealTimeValue.isSuction = false;
                        break;
                    case ScaleType.DeputyScale:
                        DeputyRealTimeValue.isSuction = false;
                        break;
                    case ScaleType.LiquidScale:
                        LiquidRealTimeValue.isSuction = false;
                        break;
                    default:
                        break;
                }
                // The shared metering flag is cleared before the completion hook runs. The hook
                // therefore sees metering as finished.
                ScaleMeteringFlag(false);
                // This is a virtual hook that receives the type of the scale that finished
                // metering.
                OnScaleMeteringComplete(ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex,Log.LogType.Weighing);
            }
            return true;
        }



        /// <summary>
        /// 排料完成进行下一次计量
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <returns></returns>
        protected virtual bool Scale_OnDischargeFlagComplete(ScaleType ScaleType)
        {
            try
            {
                // Sends the scale that reported a completed discharge flag back into DischargeRun.
                // A rubber or unknown type does nothing.
                switch (ScaleType)
                {
                    case ScaleType.RubberScale:
                        break;
                    case ScaleType.HostScale:
                        HostScale.DischargeRun();
                        break;
                    case ScaleType.DeputyScale:
                        DeputyScale.DischargeRun();
                        break;
                    case ScaleType.LiquidScale:
                        LiquidScale.DischargeRun();
                        break;
                    default:
                        break;
                   
                }
                // Returns true on success and true after a logged failure, so callers always see
                // true.
                return true;
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex,Log.LogType.Weighing);
                return true;
            }
            
        }


        /// <summary>
        /// 排料开始事件
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <returns></returns>
        private bool Scale_DischargeStart(ScaleType ScaleType)
        {
            try
            {
                // Acts as a once-only guard per scale. The first call for a scale whose
                // isDischarge is false sets it and returns true. Every later call returns false
                // until isDischarge is cleared. For example, two host discharge starts in a row
                // return true and then false.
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
                    // Rubber scale and unknown types never get a discharge start.
                    default:
                        return false;

                }
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex,Log.LogType.Weighing);
                // An exception counts as a refused discharge start.
                return false;
            }
        }
        #endregion
    }
}
