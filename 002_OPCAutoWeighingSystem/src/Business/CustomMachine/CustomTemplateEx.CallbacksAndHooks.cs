/*
 * Handles the scale, PLC and alarm callbacks of the CustomTemplateEx control and builds the
 * per-batch working formulas that are sent to the scales. The discharge and mid-discharge
 * callbacks reset the real-time state of the host, deputy or liquid scale and then call a
 * protected virtual hook, so an override sees values that are already cleared. The alarm callbacks
 * update each scale's alarm flag and record raised alarms against the work order that belongs to
 * the scale group. OnUpdateCurrentBatchFormula and OnUpdateRubberFormula advance a batch counter
 * on the matching listWorkOrders entry and copy its formulas into CurrentWorkOrder or
 * CurrentRubberWorkOrder, turning offsets into absolute thresholds; BatchStartMetering then writes
 * metering flag 1 to each scale that has a section marked DownloadFormula. Many of the methods log
 * exceptions instead of passing them on.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using OPC.AutoWeighingSystem.Business.CustomModel;
using AutoScale.BLL;
using OpcRcw.Comn;
using QCMS.WPF.Utils.Machine;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using AutoScale.Model;
using OPC.AutoWeighingSystem.Business.Common.BLL;
using OPC.AutoWeighingSystem.Business.Common.Model;
using Common;
using WCF.DataContract;
using Communication.Client;
using DeviceOpcNetEx;


namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplateEx : System.Windows.Controls.Control
    {     

        #region Parameter

        /// <summary>
        /// Runs when a scale finishes discharging. It clears that scale's bucket, material,
        /// barcode, weight and set value, including the old values, and clears its discharge flag
        /// before it calls OnScaleDischargeComplete, so an override sees the cleared state. A scale
        /// type other than host, deputy or liquid clears nothing but still reaches the hook. The
        /// method returns true even when the reset throws and the error is only logged.
        /// </summary>
        private bool Scale_DischargeComplete(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                switch (ScaleType)
                {
                    case SystemEnum.ScaleType.HostScale:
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
                    case SystemEnum.ScaleType.DeputyScale:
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
                    case SystemEnum.ScaleType.LiquidScale:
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

                OnScaleDischargeComplete(ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }

            return true;
        }



        /// <summary>
        /// Mid-check start needs no local state change. It returns true so the caller sees the
        /// callback as handled.
        /// </summary>
        private bool Scale_MiddleCheckStart(SystemEnum.ScaleType ScaleType)
        {
          
            return true;
        }

        /// <summary>
        /// Passes the mid-check completion straight to the overridable hook. There is no try/catch,
        /// so an exception thrown by an override goes back to the caller.
        /// </summary>
        private bool Scale_MiddleCheckComplete(SystemEnum.ScaleType ScaleType)
        {

            OnScaleMiddleCheckComplete(ScaleType);

            return true;
        }


        /// <summary>
        /// Marks the given scale as discharging partway through metering.
        /// Scale_MiddleDischargeComplete clears this flag again. Any other scale type is ignored.
        /// </summary>
        private bool Scale_MiddleDischargeStart(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                switch (ScaleType)
                {
                    case SystemEnum.ScaleType.HostScale:
                        HostRealTimeValue.isMiddleDischarge = true;

                        break;
                    case SystemEnum.ScaleType.DeputyScale:
                        DeputyRealTimeValue.isMiddleDischarge = true;

                        break;
                    case SystemEnum.ScaleType.LiquidScale:
                        LiquidRealTimeValue.isMiddleDischarge = true;

                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
            
            return true;
        }

        /// <summary>
        /// Ends a mid-way discharge. It clears isMiddleDischarge and resets TotalMeteringValue to 0
        /// for the scale, so the running total starts over for the material still to be metered,
        /// and only then calls the overridable hook.
        /// </summary>
        private bool Scale_MiddleDischargeComplete(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                switch (ScaleType)
                {
                    case SystemEnum.ScaleType.HostScale:
                        HostRealTimeValue.isMiddleDischarge = false;
                        HostRealTimeValue.TotalMeteringValue = 0;

                        break;
                    case SystemEnum.ScaleType.DeputyScale:
                        DeputyRealTimeValue.isMiddleDischarge = false;
                        DeputyRealTimeValue.TotalMeteringValue = 0;

                        break;
                    case SystemEnum.ScaleType.LiquidScale:
                        LiquidRealTimeValue.isMiddleDischarge = false;
                        LiquidRealTimeValue.TotalMeteringValue = 0;

                        break;
                }

                OnScaleMiddleDischargeComplete(ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }

            return true;
        }

        /// <summary>
        /// The device reports its action as an object and only its text is compared. A value that
        /// prints as "1" triggers OnPLCRunning; every other value is ignored.
        /// </summary>
        private void IMonitorDeviceRunning_DeviceActionComplete(Object ActionEventArgs)
        {
            if (ActionEventArgs.ToString() == "1")
            {
                OnPLCRunning();
            }
        }

        /// <summary>
        /// Turns the metering-flag notification into a call to MeasurementON or MeasurementOFF for
        /// the same scale and channel. Failures are logged and are not passed back to the notifier.
        /// </summary>
        private void MeasuringFlagStateNotify_MeasuringFlagChangeEvent(bool MeasuringFlag, SystemEnum.ScaleType ScaleType, int ChannelNo, object obj)
        {
            try
            {
                if (MeasuringFlag)
                {
                    MeasurementON(ScaleType, ChannelNo);
                }
                else
                {
                    MeasurementOFF(ScaleType, ChannelNo);
                } 
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// Only writes the connection flag (AlarmFlag) to the communication log under the
        /// "ServerState" name. The other alarm arguments are not used here.
        /// </summary>
        private void AlarmNotify_ScaleStateEvent(SystemEnum.AlarmEnum AlarmType, SystemEnum.AlarmMessageEnum AlarmMessage, int ChannelNo, int ScaleNo, int AlarmFlag, string AlarmNo, object obj)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("ServerState连接状态:{0}", AlarmFlag));
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Communication, "ServerState");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// Handles a scale alarm in two steps. First, for scale numbers 1, 2 and 3 (host, deputy,
        /// liquid), a MeasuringSurplus alarm copies AlarmFlag into that scale's ScaleAlarm, so both
        /// raising and clearing are mirrored. Second, only a raised alarm (AlarmFlag true) is
        /// stored as an AlarmModel; a cleared alarm creates no record.
        /// </summary>
        private void AlarmNotify_ScaleAlarmEvent(SystemEnum.AlarmEnum AlarmType, int ChannelNo, int ScaleNo, bool AlarmFlag, string AlarmNo, object obj)
        {
            try
            {

                // Scale numbers outside 1 to 3 leave every ScaleAlarm flag unchanged.
                switch (ScaleNo)
                {
                    case 1:
                        if (AlarmType == SystemEnum.AlarmEnum.MeasuringSurplus)
                        {
                            HostRealTimeValue.ScaleAlarm = AlarmFlag;
                        }
                        break;
                    case 2:
                        if (AlarmType == SystemEnum.AlarmEnum.MeasuringSurplus)
                        {
                            DeputyRealTimeValue.ScaleAlarm = AlarmFlag;
                        }
                        break;
                    case 3:
                        if (AlarmType == SystemEnum.AlarmEnum.MeasuringSurplus)
                        {
                            LiquidRealTimeValue.ScaleAlarm = AlarmFlag;
                        }
                        break;
                    default:
                        break;
                }


                if (AlarmFlag)
                {
                    AlarmModel modelAlarm = new AlarmModel();
                    // The scale number itself is used as the alarm group. For example, ScaleNo 10
                    // gives group "10" and takes its order and batch from CurrentProcessWorkOrder.
                    modelAlarm.AlarmGroup = ScaleNo.ToString();

                    switch (ScaleNo)
                    {
                        case 1://主秤
                        case 2://副秤
                        case 3: //液秤
                            modelAlarm.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                            modelAlarm.Batch = CurrentWorkOrder.CurrentBatch;

                            break;
                        case 0: //胶料秤
                            modelAlarm.WorkOrderNo = CurrentRubberWorkOrder.WorkOrderNo;
                            modelAlarm.Batch = CurrentRubberWorkOrder.CurrentBatch;

                            break;
                        case 10: //工艺
                            modelAlarm.WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo;
                            modelAlarm.Batch = CurrentProcessWorkOrder.CurrentBatch;
                            break;
                        // An unknown scale number is still recorded, but with an empty work order
                        // and batch 0.
                        default:
                            modelAlarm.WorkOrderNo = "";
                            modelAlarm.Batch = 0;

                            break;
                    }                    

                    modelAlarm.AlarmCode = AlarmNo;
                    AddMachineAlarm(modelAlarm);

                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// Empty hook for derived classes. IMonitorDeviceRunning_DeviceActionComplete calls it when
        /// the device reports "1".
        /// </summary>
        protected virtual void OnPLCRunning()
        {           

        }

        /// <summary>
        /// Reacts to changes in the PLC connection. When the link is lost and the state is not
        /// already Error, the run button shows the W0514 resource text in the error colours and is
        /// disabled, and runningState becomes Error. The guard keeps repeated disconnect notices
        /// from applying this again. When the link returns, only the Error state is acted on.
        /// </summary>
        protected virtual void OnPLCStateChange(bool isConnection)
        {
            try
            {

                if (isConnection)
                {
                    if (runningState == SystemEnum.RunningState.Error)
                    {
                        // MState is given its own current value, so whatever its assignment does
                        // runs again with the state that was active before the failure.
                        MState = MState;
                    }
                }
                else
                {
                    if (runningState != SystemEnum.RunningState.Error)
                    {
                        
                        // FindResource throws if the key is missing. The catch below would then
                        // log the error, and runningState would stay unchanged.
                        RunButtonAttribute.TitleName =  System.Windows.Application.Current.FindResource("W0514").ToString();
                        RunButtonAttribute.Background = ErrorBackgroundColor;
                        RunButtonAttribute.Foreground = ErrorForegroundColor;
                        RunButtonAttribute.Enable = false;
                        runningState = SystemEnum.RunningState.Error;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }

        //计量完成
        protected virtual void OnScaleMeteringComplete(SystemEnum.ScaleType ScaleType)
        {
        }

        //放料完成
        protected virtual void OnScaleDischargeComplete(SystemEnum.ScaleType ScaleType)
        {
        }

        //中途检量完成
        protected virtual void OnScaleMiddleCheckComplete(SystemEnum.ScaleType ScaleType)
        {
        }

        //中途放料完成
        protected virtual void OnScaleMiddleDischargeComplete(SystemEnum.ScaleType ScaleType)
        {
        }

        #region 升降T

        //请求A
        protected virtual void OnLocalCallA()
        {
        }

        //请求A
        protected virtual void OnRemoteCallA()
        {
        }

        //请求B
        protected virtual void OnLocalCallB()
        {
        }

        //请求B
        protected virtual void OnRemoteCallB()
        {
        }

        //请求A放料完成
        protected virtual void OnADischargeComplete()
        {
        }

        //请求B放料完成
        protected virtual void OnBDischargeComplete()
        {
        }

        #endregion

        //系统复位
        protected virtual void OnSystemReset()
        {
            try
            {

                // Each scale object is disposed only if it exists, because a reset can come before
                // any scale has been created.
                if (HostScale != null)
                {
                    HostScale.Dispose();
                }

                if (DeputyScale != null)
                {
                    DeputyScale.Dispose();
                }

                if (LiquidScale != null)
                {
                    LiquidScale.Dispose();
                }

                // The machine comes back in IDLE when the Auto parameter is set and in MANUAL
                // otherwise. This assignment happens after the scales are disposed and before the
                // real-time values and work orders are cleared.
                if (MachineParametersNotify.Auto)
                {
                    MState = SystemEnum.RunningState.IDLE;
                }
                else
                {
                    MState = SystemEnum.RunningState.MANUAL;
                }

                // Clears the per-scale real-time values, the three process configurations and the
                // current work orders. The loaded work order list and the call, feeding and rubber
                // queues are emptied as well, so the next batch has to be fetched again.
                HostRealTimeValue.Dispose();
                DeputyRealTimeValue.Dispose();
                LiquidRealTimeValue.Dispose();
                TopProcessConfig.Dispose();
                CenterProcessConfig.Dispose();
                BottomProcessConfig.Dispose();               

                CurrentWorkOrder.Dispose();
                CurrentProcessWorkOrder.Dispose();
                listWorkOrders.Clear();
                CallSelectQueue.Clear();
                FeedingSelectQueue.Clear();
                RubberFeedingQueue.Clear();
                // These PC-side control flags are all set back to true as part of the reset.
                isAuto_Manual = true;
                isLightsSignal = true;
                isPause = true;

                isPCControlReset = true;
                isPCReady = true;
                // Disposes the handshake objects for the PLC A/B call requests and for the PC
                // requests (A/B discharge complete, metering stop and system reset), so no pending
                // handshake lasts past the reset.
                IPLCRepuestHandshakeBCall.Dispose();
                IPLCRepuestHandshakeACall.Dispose();
                IPCRequestHandshakeADischargeComplete.Dispose();
                IPCRequestHandshakeBDischargeComplete.Dispose();
                IPCRequestHandshakeMeteringStop.Dispose();
                IPCRequestHandshakeSystemReset.Dispose();


                dicLightNum.Clear();

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// Builds the working formula of the next batch for a production line. It finds the first
        /// work order in listWorkOrders with that LineNo, increments its CurrentBatch in place (so
        /// each call moves the stored order on by one batch), clears CurrentWorkOrder and copies
        /// each scale formula and section into it with state DownloadFormula. It returns true only
        /// when the rebuilt order contains at least one AutoDischarge scale formula. It returns
        /// false when there is none or when an exception is logged.
        /// </summary>
        protected virtual bool OnUpdateCurrentBatchFormula(string LineNo)
        {
            try
            {
                bool isFind = false;

                WorkOrderModel modelWorkorder =  listWorkOrders.Where(s => s.LineNo == LineNo).FirstOrDefault();

                // CurrentWorkOrder is cleared even when no order matches the line, so a failed
                // lookup also discards the previous batch's formula.
                CurrentWorkOrder.Dispose();
                if (modelWorkorder != null)
                {
                    modelWorkorder.CurrentBatch += 1;

                    foreach (ScaleFormulaModel modelScaleFormula in modelWorkorder.listScaleFormulas)
                    {                       

                        // New objects are built for each scale formula and section, so the stored
                        // work order only changes through the CurrentBatch increment above.
                        ScaleFormulaModel modelCurrentScaleFormula = new ScaleFormulaModel();
                        modelCurrentScaleFormula.listSectionFormulas = new List<SectionFormulaModel>();
                        modelCurrentScaleFormula.FormulaType = modelScaleFormula.FormulaType;
                        modelCurrentScaleFormula.ScaleType = modelScaleFormula.ScaleType;
                        modelCurrentScaleFormula.ScaleFormulaType = modelScaleFormula.ScaleFormulaType;

                        foreach (SectionFormulaModel modelSectionFormula in modelScaleFormula.listSectionFormulas)
                        {   
                            SectionFormulaModel modelCurrentSectionFormula = new SectionFormulaModel();
                            modelCurrentSectionFormula.WorkOrderNo = modelWorkorder.WorkOrderNo;                            
                            modelCurrentSectionFormula.CurrentBatch = modelWorkorder.CurrentBatch;
                            modelCurrentSectionFormula.Section = modelSectionFormula.Section;
                            modelCurrentSectionFormula.Interval = modelSectionFormula.Interval;
                            modelCurrentSectionFormula.sectionFormulaState = SystemEnum.SectionFormulaEnum.DownloadFormula;

                            modelCurrentSectionFormula.listFormulaDetails = new List<FormulaDetailModel>();

                            // Only AutoDischarge formulas get detail rows. Sections of any other
                            // formula type are added with an empty detail list.
                            if (modelCurrentScaleFormula.ScaleFormulaType == SystemEnum.FormulaType.AutoDischarge)//自动排管为一个出口
                            {
                                // One detail is created for each entry of strConduitNo, in array
                                // order, with ConduitNoSort running from 1. A conduit with no
                                // matching source detail keeps only its number, its sort position
                                // and the default Sequence 13.
                                for (int i = 0; i < strConduitNo.Length; i++)
                                {
                                    FormulaDetailModel modelFormulaDetail = new FormulaDetailModel();

                                    modelFormulaDetail.ConduitNoSort = (i + 1);
                                    modelFormulaDetail.ConduitNo = strConduitNo[i];
                                    modelFormulaDetail.Sequence = 13;

                                    foreach (FormulaDetailModel modelSectionFormulaDetail in modelSectionFormula.listFormulaDetails)
                                    {
                                        // When several source details use the same conduit, the
                                        // last match overwrites the earlier ones.
                                        if (modelSectionFormulaDetail.ConduitNo == strConduitNo[i])
                                        {
                                            modelFormulaDetail.AreaNo = modelSectionFormulaDetail.AreaNo;
                                            modelFormulaDetail.BarrelNo = modelSectionFormulaDetail.BarrelNo;
                                            modelFormulaDetail.Batch = modelSectionFormulaDetail.Batch;
                                            // This takes CurrentBatch from modelWorkorder, as the
                                            // section itself does.
                                            modelFormulaDetail.CurrentBatch = modelWorkorder.CurrentBatch;
                                            modelFormulaDetail.FormulaType = modelSectionFormulaDetail.FormulaType;
                                            modelFormulaDetail.LineNo = modelSectionFormulaDetail.LineNo;
                                            modelFormulaDetail.MaterialNo = modelSectionFormulaDetail.MaterialNo;
                                            modelFormulaDetail.SetValue = modelSectionFormulaDetail.SetValue;
                                            // Speed, Drop, StopValue, OverproofDown and Inch are
                                            // stored as SetValue minus the offset, floored at 0.
                                            // For example, SetValue 50 with Speed 5 gives 45, and
                                            // SetValue 3 with Drop 5 gives 0. OverproofUp is added
                                            // instead and is not capped, so 50 plus 0.5 gives
                                            // 50.5.
                                            modelFormulaDetail.Speed = (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.Speed) > 0 ? (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.Speed) : 0;
                                            modelFormulaDetail.Drop = (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.Drop) > 0 ? (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.Drop) : 0;
                                            modelFormulaDetail.StopValue = (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.StopValue) > 0 ? (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.StopValue) : 0;
                                            modelFormulaDetail.OverproofUp = modelSectionFormulaDetail.SetValue + modelSectionFormulaDetail.OverproofUp;
                                            modelFormulaDetail.OverproofDown = (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.OverproofDown) > 0 ? (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.OverproofDown) : 0;
                                            modelFormulaDetail.Inch = (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.Inch) > 0 ? (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.Inch) : 0;
                                            modelFormulaDetail.Section = modelSectionFormulaDetail.Section;
                                            // The source Sequence replaces the default 13 only
                                            // when a detail matches.
                                            modelFormulaDetail.Sequence = modelSectionFormulaDetail.Sequence;
                                            modelFormulaDetail.WorkOrderNo = modelSectionFormulaDetail.WorkOrderNo;
                                            modelFormulaDetail.BucketNo = modelSectionFormulaDetail.BucketNo;
                                            modelFormulaDetail.BucketGroupNo = modelSectionFormulaDetail.BucketGroupNo;
                                        }
                                    }

                                    modelCurrentSectionFormula.listFormulaDetails.Add(modelFormulaDetail);
                                }

                            }

                            modelCurrentScaleFormula.listSectionFormulas.Add(modelCurrentSectionFormula);
                        }

                        CurrentWorkOrder.listScaleFormulas.Add(modelCurrentScaleFormula);
                    }            
                }


                // The header fields are copied only when an AutoDischarge formula was built. That
                // can only happen when modelWorkorder was found, because CurrentWorkOrder was
                // cleared above.
                if (CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == SystemEnum.FormulaType.AutoDischarge).Count() > 0)//自动排管为一个出口
                {                    
                    CurrentWorkOrder.WorkOrderNo = modelWorkorder.WorkOrderNo;
                    CurrentWorkOrder.FinishBatch = modelWorkorder.FinishBatch;
                    CurrentWorkOrder.Batch = modelWorkorder.Batch;
                    CurrentWorkOrder.BU_Code = modelWorkorder.BU_Code;
                    CurrentWorkOrder.FormulaNo = modelWorkorder.FormulaNo;
                    CurrentWorkOrder.LineNo = modelWorkorder.LineNo;
                    CurrentWorkOrder.StartBatch = modelWorkorder.StartBatch;
                    CurrentWorkOrder.CurrentBatch = modelWorkorder.CurrentBatch;
                    CurrentWorkOrder.isComplete = modelWorkorder.isComplete;

                    isFind = true;
                }

                return isFind;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);

                return false;
            }
            
        }


        /// <summary>
        /// Builds the rubber scale's working sections for a line. With CurrentBatch 0 the order's
        /// CurrentRubberBatch is incremented (4 becomes 5); any other value is stored as it is (7
        /// stays 7). Sections are copied in ascending Section order, starting at CurrentSection;
        /// with CurrentSection 2 and sections 1, 2, 3, only 2 and 3 are copied. The method returns
        /// true even when no order or rubber formula is found, and false only after a logged
        /// exception.
        /// </summary>
        protected virtual bool OnUpdateRubberFormula(string LineNo, int CurrentBatch = 0, int CurrentSection=0)
        {
            try
            {
                WorkOrderModel modelWorkorder = listWorkOrders.Where(s => s.LineNo == LineNo).FirstOrDefault();
                if (modelWorkorder != null)
                {
                    // Only the first scale formula of type RubberScale is used.
                    ScaleFormulaModel modelScaleFormula = modelWorkorder.listScaleFormulas.Where(ft => ft.ScaleType == SystemEnum.ScaleType.RubberScale).FirstOrDefault();
                    if (modelScaleFormula != null)
                    {                        
                        if (CurrentBatch == 0)
                        {
                            modelWorkorder.CurrentRubberBatch += 1;
                        }
                        else
                        {
                            modelWorkorder.CurrentRubberBatch = CurrentBatch;
                        }
                        // The rubber batch is tracked apart from the main CurrentBatch, so the
                        // rubber and main scales can be on different batches of the same order.
                        CurrentRubberWorkOrder.WorkOrderNo = modelWorkorder.WorkOrderNo;
                        CurrentRubberWorkOrder.FinishBatch = modelWorkorder.FinishBatch;
                        CurrentRubberWorkOrder.Batch = modelWorkorder.Batch;
                        CurrentRubberWorkOrder.BU_Code = modelWorkorder.BU_Code;
                        CurrentRubberWorkOrder.FormulaNo = modelWorkorder.FormulaNo;
                        CurrentRubberWorkOrder.LineNo = modelWorkorder.LineNo;
                        CurrentRubberWorkOrder.StartBatch = modelWorkorder.StartBatch;
                        CurrentRubberWorkOrder.CurrentBatch = modelWorkorder.CurrentRubberBatch;

                        foreach (SectionFormulaModel modelSectionFormula in modelScaleFormula.listSectionFormulas.OrderBy(s => s.Section))
                        {
                            if (modelSectionFormula.Section >= CurrentSection)
                            {
                                SectionFormulaModel modelCurrentSectionFormula = new SectionFormulaModel();
                                modelCurrentSectionFormula.WorkOrderNo = modelWorkorder.WorkOrderNo;
                                modelCurrentSectionFormula.CurrentBatch = modelWorkorder.CurrentRubberBatch;
                                modelCurrentSectionFormula.Section = modelSectionFormula.Section;
                                modelCurrentSectionFormula.Interval = modelSectionFormula.Interval;
                                modelCurrentSectionFormula.sectionFormulaState = SystemEnum.SectionFormulaEnum.DownloadFormula;

                                modelCurrentSectionFormula.listFormulaDetails = new List<FormulaDetailModel>();

                                foreach (FormulaDetailModel modelSectionFormulaDetail in modelSectionFormula.listFormulaDetails)
                                {
                                    // Unlike the auto-discharge path, each source detail is copied
                                    // one to one, with its own conduit and sort values. Every copy
                                    // starts in WaitMetering.
                                    FormulaDetailModel modelCurrentFormulaDetail = new FormulaDetailModel();
                                    modelCurrentFormulaDetail.ConduitNo = modelSectionFormulaDetail.ConduitNo;
                                    modelCurrentFormulaDetail.ConduitNoSort = modelSectionFormulaDetail.ConduitNoSort;
                                    modelCurrentFormulaDetail.AreaNo = modelSectionFormulaDetail.AreaNo;
                                    modelCurrentFormulaDetail.BarrelNo = modelSectionFormulaDetail.BarrelNo;
                                    modelCurrentFormulaDetail.Batch = modelSectionFormulaDetail.Batch;
                                    modelCurrentFormulaDetail.CurrentBatch = modelCurrentSectionFormula.CurrentBatch;
                                    modelCurrentFormulaDetail.FormulaType = modelSectionFormulaDetail.FormulaType;
                                    modelCurrentFormulaDetail.LineNo = modelSectionFormulaDetail.LineNo;
                                    modelCurrentFormulaDetail.MaterialNo = modelSectionFormulaDetail.MaterialNo;
                                    modelCurrentFormulaDetail.MaterialType = modelSectionFormulaDetail.MaterialType;
                                    modelCurrentFormulaDetail.Section = modelSectionFormulaDetail.Section;
                                    modelCurrentFormulaDetail.Sequence = modelSectionFormulaDetail.Sequence;
                                    modelCurrentFormulaDetail.SetValue = modelSectionFormulaDetail.SetValue;
                                    // The same threshold rule as the main formula applies: offsets
                                    // become SetValue minus the offset, floored at 0, while
                                    // OverproofUp is SetValue plus the offset.
                                    modelCurrentFormulaDetail.Speed = (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.Speed) > 0 ? (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.Speed) : 0;
                                    modelCurrentFormulaDetail.Drop = (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.Drop) > 0 ? (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.Drop) : 0;
                                    modelCurrentFormulaDetail.StopValue = (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.StopValue) > 0 ? (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.StopValue) : 0;
                                    modelCurrentFormulaDetail.OverproofUp = modelSectionFormulaDetail.SetValue + modelSectionFormulaDetail.OverproofUp;
                                    modelCurrentFormulaDetail.OverproofDown = (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.OverproofDown) > 0 ? (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.OverproofDown) : 0;
                                    modelCurrentFormulaDetail.Inch = (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.Inch) > 0 ? (modelSectionFormulaDetail.SetValue - modelSectionFormulaDetail.Inch) : 0;
                                    modelCurrentFormulaDetail.WorkOrderNo = modelSectionFormulaDetail.WorkOrderNo;
                                    modelCurrentFormulaDetail.materialMeteringState = SystemEnum.MeteringEnum.WaitMetering;
                                    
                                    modelCurrentSectionFormula.listFormulaDetails.Add(modelCurrentFormulaDetail);
                                }

                                // Sections are appended to listRubberSectionFormulas. This method
                                // does not empty that list first.
                                CurrentRubberWorkOrder.listRubberSectionFormulas.Add(modelCurrentSectionFormula);
                            }                            
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);

                return false;
            }
        }
        #endregion

        #region Process

        /// <summary>
        /// Starts metering for the current batch. For each AutoDischarge scale formula that still
        /// has a section in DownloadFormula, it logs the request and writes metering flag 1 to the
        /// host, deputy or liquid scale, telling the PLC to load the new formula. Any other scale
        /// type is skipped. A scale that has more than one matching formula gets the flag once for
        /// each formula.
        /// </summary>
        protected virtual void BatchStartMetering()
        {            
            bool isMeteringStart = false;           

            foreach (ScaleFormulaModel modelScaleFormula in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == SystemEnum.FormulaType.AutoDischarge))
            {
                // A null section list is skipped instead of being enumerated.
                if (modelScaleFormula.listSectionFormulas != null && modelScaleFormula.listSectionFormulas.Where(ms => ms.sectionFormulaState == SystemEnum.SectionFormulaEnum.DownloadFormula).Count() > 0)
                {
                    switch (modelScaleFormula.ScaleType)
                    {
                        case SystemEnum.ScaleType.HostScale:
                                isMeteringStart = true;

                                arrLog = new ArrayList();
                                arrLog.Add("主磅计量旗标 1(通知PLC下载新的配方)");
                                arrLog.Add("开始写入计量旗标");
                                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.FormulaAdvice, modelScaleFormula.ScaleType.ToString());


                                HostScale.MeasurementStart(1);
                            break;
                        case SystemEnum.ScaleType.DeputyScale:
                                isMeteringStart = true;

                                arrLog = new ArrayList();
                                arrLog.Add("副磅计量旗标 1(通知PLC下载新的配方)");
                                arrLog.Add("开始写入计量旗标");
                                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.FormulaAdvice, modelScaleFormula.ScaleType.ToString());

                                DeputyScale.MeasurementStart(1);
                            break;
                        case SystemEnum.ScaleType.LiquidScale:
                                isMeteringStart = true;

                                arrLog = new ArrayList();
                                arrLog.Add("液磅计量旗标 1(通知PLC下载新的配方)");
                                arrLog.Add("开始写入计量旗标");
                                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.FormulaAdvice, modelScaleFormula.ScaleType.ToString());

                                LiquidScale.MeasurementStart(1);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only logs that every process of the mixer's current batch has finished. Derived classes
        /// can add more work.
        /// </summary>
        protected virtual void OnProcessBatchEnd()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("密炼机当前批次所有工艺完成");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.ProcessComplete, "process");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }

        /// <summary>
        /// Empty hook for the end of the rubber discharge process.
        /// </summary>
        protected virtual void OnDischargingRubberProcessRunComplete()
        {   

        }

        /// <summary>
        /// Empty hook for the end of the main discharge process.
        /// </summary>
        protected virtual void OnDischargingMainProcessRunComplete()
        {
           
        }

        /// <summary>
        /// Resets only the mixer side. It clears the mixer's alarm flags, the top, centre and
        /// bottom process configurations and the feeding and rubber feeding queues. Scales, work
        /// orders and handshakes are left as they are, unlike OnSystemReset. There is no try/catch,
        /// so exceptions reach the caller.
        /// </summary>
        public virtual void OnMixerReset()
        {
            //报警信号
            AlarmNotify.MixerHostMotorStop = false;
            AlarmNotify.MixerTopRamUpNoEnough = false;
            AlarmNotify.MixerFeedingDoorNoOpenEnough = false;
            AlarmNotify.MixerDischargeDoorNoOPenEnough = false;
            AlarmNotify.MixerControlMode = false;
            AlarmNotify.HostCallLocal = false;
            AlarmNotify.MixerAdvanceNotPlace = false;

            TopProcessConfig.Dispose();
            CenterProcessConfig.Dispose();
            BottomProcessConfig.Dispose();

            FeedingSelectQueue.Clear();
            RubberFeedingQueue.Clear();
        }


        /// <summary>
        /// Empty hook for the start of the main discharge.
        /// </summary>
        protected virtual void OnMainDischargeStart()
        {
           
        }

        //开门开完成，取料完成
        protected virtual void OnMainDischargingCompleteNextProcess()
        {   
            // Moves the mixer to its next process once the door has opened and the material is
            // taken. Any failure is logged, so the calling event flow goes on.
            try
            {
                //更新密炼机当前放料工艺配方
                OnUpdateProcessStateAndNextProcess();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
            }
        }
        #endregion

        /// <summary>
        /// The base version ignores its inputs, sets the out CurrentBatch to 0 and reports success.
        /// Derived classes supply the real batch update.
        /// </summary>
        public virtual bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, out int CurrentBatch, bool isComplete)
        {
            CurrentBatch = 0;

            return true;
        }        

        /// <summary>
        /// Wraps UpdateFormulaDetail and turns any exception into a logged error and a false
        /// result.
        /// </summary>
        public virtual bool OnUpdateFormulaDetail(string strWorkOrderNO)
        {
            try
            {
                return UpdateFormulaDetail(strWorkOrderNO);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
                return false;
            }
        }




        /// <summary>
        /// Forwards the line numbers to GetWorkOrderFormula, which loads the work orders for those
        /// lines.
        /// </summary>
        public virtual void GetWorkOrder(string[] strLineNo)
        {
            GetWorkOrderFormula(strLineNo);
        }

        /// <summary>
        /// Reads and writes the rubberUploadStart field directly. Because it is virtual, a derived
        /// class can react when the rubber upload starts.
        /// </summary>
        protected virtual bool RubberUploadStart
        {
            get { return rubberUploadStart; }
            set { rubberUploadStart = value; }
        }

    }
}
