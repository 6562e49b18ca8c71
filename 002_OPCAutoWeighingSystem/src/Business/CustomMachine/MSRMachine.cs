/*
 * Adds a rubber scale to the mixer machine and moves rubber work through its stages alongside the
 * base machine's main batch. OnChildConstructors builds the scale from a set of string keys and
 * subscribes to its events. The remote-signal property overrides pass PLC values on to the scale
 * or to the shared rubber notify object. Rubber section formulas move from DownloadFormula
 * (metered) to Discharge (discharged into the middle stage) to MiddleDischarge, and are then
 * removed once the middle stage empties into the mixer. The handlers share CurrentRubberWorkOrder,
 * RubberFeedingQueue and the global SystemClass.RealTimeValue state, and each catches and logs its
 * own exceptions so that one scale event cannot break the others.
 */
using AutoScale.BLL;
using DeviceOpcNetEx;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.PropertyUI;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using OPC;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Common;
using AutoScale.Model;
using AutoScale.Model.AWS;
using WorkOrderModel = AutoScale.Model.WorkOrderModel;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 密炼机主体
    /// </summary>
    public class MSRMachine : MSMachine
    {
        /// <summary>
        /// Rubber scale parameters
        /// </summary>
        CustomModel.ScaleGroupParamModel RubberScaleParam;
        
        /// <summary>
        /// Rubber Scale
        /// </summary>
        protected CustomScale.RubberScales RubberScale;

        /// <summary>
        /// 胶料排料召唤队列
        /// </summary>
        protected List<CallSelectModel> RubberFeedingQueue = new List<CallSelectModel>();

        /// <summary>
        /// Runs once for the type, before any MSRMachine is created, so every instance picks up the
        /// template style.
        /// </summary>
        static MSRMachine()
        {

            // Instances use the CustomTemplate style as their default template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MSRMachine), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }

        /// <summary>
        /// The base constructors run first. Only after them is RubberScale created, so RubberScale
        /// stays null until this point and the property setters below skip forwarding until then.
        /// </summary>
        protected override void OnChildConstructors(DeviceService.Device.DeviceService deviceService)
        {
            base.OnChildConstructors(deviceService);
            // These strings are keys that RubberScales reads. ScaleType "0" is also the tag that
            // every rubber log line in this class is written under.
            RubberScaleParam = new CustomModel.ScaleGroupParamModel()
            {
                ConduitNo = "RubberConduitNo",
                FunctionFlag = "RubberFunctionFlag",
                DischargeStart = "RubberDischargeStart",
                Fromula = "Formula_Rubber",
                MeteringStart = "RubberMeteringStart",
                MiddleDischargeStart = "RubberMiddleDischargeStart",
                ScaleType = "0",
                GetWeighings = "RubberGetWeighings",
                UploadWeighings = "RubberUploadWeighings",
                ScanBarcodeStart = "RubberScanBarcodeStart",
            };

            // The scale is given the device service and the current rubber work order. The
            // handlers below read and change that same CurrentRubberWorkOrder field.
            RubberScale = new CustomScale.RubberScales(RubberScaleParam, deviceService, CurrentRubberWorkOrder);
            // Each scale event is routed to a handler in the rubber scale events region, which
            // drives the next stage of the section state flow.
            RubberScale.CallComplete += RubberScale_OnCallComplete;
            RubberScale.AutoComplete += RubberScale_OnAutoComplete;
            RubberScale.ManualComplete += RubberScale_OnManualComplete;
            RubberScale.MeteringComplete += RubberScale_OnMeteringComplete;
            RubberScale.DischargeComplete += RubberScale_OnDischargeComplete;
            RubberScale.MiddleDischargeComplete += RubberScale_OnMiddleDischargeComplete;
            RubberScale.WeighingRecord += RubberScale_WeighingRecord;
            // Hooked up with an explicit delegate type; it works the same way as the plain +=
            // subscriptions above.
            RubberScale.ScaleWeighingRecordBarcode += new CustomScale.RubberScales.WeighingRecordEventArgs(RubberScale_ScaleWeighingRecordBarcode);
        }

        #region Overrides
        /// <summary>
        /// Runs when the PLC reports running. It starts the main batch and/or rubber metering for
        /// the first queued work order, and marks the mixer process running only if something was
        /// started.
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                if (listWorkOrders.Count > 0)
                {
                    bool isRunProcess = false;
                    // Returns whether the main scales have a batch to meter for the first order's
                    // line, and loads that batch formula.
                    bool isBatchMetering = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                    if (isBatchMetering)
                    {
                        isRunProcess = true;
                        BatchStartMetering();
                    }
                    if (SystemClass.SystemSetting.RubberScaleExist)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // Rubber state from the previous order is disposed before the order's
                            // rubber sections are reloaded by its work order number.
                            CurrentRubberWorkOrder.Dispose();
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }
                        // Rubber metering starts only when a section is waiting in DownloadFormula
                        // and no section is still in Discharge. For example, states [Discharge,
                        // DownloadFormula] do not start it; [DownloadFormula] alone does. The same
                        // check is repeated wherever metering restarts.
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                isRunProcess = true;
                                RubberScale.MeteringRun();
                            }
                        }
                    }
                    // The mixer process is marked running only if at least one scale was started.
                    // Otherwise system ready is turned off, so the PLC is not left waiting
                    // on a batch that will never be metered.
                    if (isRunProcess)
                    {
                        // A failure here is logged under Process and leaves system ready on,
                        // because OnSystemReadyOFF is called only in the else branches.
                        try
                        {
                            // The process detail is loaded for the line before the state changes,
                            // so OnMixerProcessRun sees the steps for this order.
                            OnUpdateCurrentProcessDetail(listWorkOrders[0].LineNo);
                            MState = RunningState.RUNNING;
                            // The order is saved with the RUNNING state as its integer value.
                            OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel()
                            {
                                OrderState = (int)RunningState.RUNNING,
                                WorkOrderNo = listWorkOrders[0].WorkOrderNo
                            });
                            OnMixerProcessRun();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Process);
                        }
                    }
                    else
                    {
                        OnSystemReadyOFF();
                    }
                }
                else
                {
                    OnSystemReadyOFF();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Runs the base reset first, then drops all rubber progress: pending call entries, the
        /// rubber work order and the live rubber notify values.
        /// </summary>
        protected override void OnSystemReset()
        {
            try
            {
                base.OnSystemReset();
                RubberFeedingQueue.Clear();
                CurrentRubberWorkOrder.Dispose();
                SystemClass.RealTimeValue.currentRubberNotify.Dispose();
                // Dispatcher.Invoke runs the clear on the thread that owns this element and waits
                // for it to finish.
                Dispatcher.Invoke(new Action(delegate
                {
                    SystemClass.RealTimeValue.listRubberMaterialNotifys.Clear();
                }), null);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Only passes through to the base class; it is kept as a hook for derived machines.
        /// </summary>
        protected override void OnDischargingRubberProcessRunComplete()
        {
            base.OnDischargingRubberProcessRunComplete();
        }

        protected override void OnDischargingMainProcessRunComplete()
        {
            try
            {
                base.OnDischargingMainProcessRunComplete();
                // After the main scale discharge completes, middle discharge is tried only while
                // the current step is a main feeding step (type 2 or 3). In any other step it
                // only logs.
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 2 || SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 3)
                {
                    // arrLog is a shared field, replaced with a new list before each message is
                    // logged.
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("排料完成执行排料判断,在主磅投料工艺中");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine);
                    // Tries to discharge the middle stage of the main scales now that the main
                    // scale has emptied.
                    MiddleStartDischarge();
                }
                else
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("不在主磅工艺下料中，不执行下料判断");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion

        #region function

        /// <summary>
        /// Runs at the end of each mixer cycle. It records the finished batch, then either ends the
        /// order by turning system ready off or clears the steps and starts the next cycle.
        /// </summary>
        protected override void OnMixerProcessEnd()
        {
            try
            {
                bool workOrderInfoExit = false;
                bool calculatedBatchIsNotFinished = false;
                // The rubber flag is set only when all rubber batches are counted and no rubber
                // section is left. For example, FinishBatch 5 with CurrentRubberBatch 5 and an
                // empty section list sets it.
                if (CurrentRubberWorkOrder.FinishBatch <= CurrentRubberWorkOrder.CurrentRubberBatch)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Count == 0)
                    {
                            workOrderInfoExit = true;
                    }
                }

                // Set when the main order's counted batches have reached its finish batch, for
                // example FinishBatch 5 and CurrentBatch 5.
                if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                {
                    calculatedBatchIsNotFinished = true;
                }
                

                #region 添加上料表данные
                // A completion row and the order's finish batch are written every cycle. A failure
                // is logged but does not block the stop-or-continue decision below.
                try
                {
                    WorkOrderCompletionModel workcomp = new WorkOrderCompletionModel();
                    workcomp.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                    workcomp.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                    AddWorkOrderCompletion(workcomp);
                    bool finished = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel()
                    {
                        WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                        FinishBatchNum = SystemClass.RealTimeValue.processNotify.CurrentBatch
                    });
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Process);
                }
                #endregion
                // Both the rubber side and the main side must be finished for the order to stop.
                // If either one has work left, another cycle starts.
                if (workOrderInfoExit && calculatedBatchIsNotFinished)
                {
                    #region 末條生產記錄
                    try
                    {
                        // The state is 3 when the process FinishBatch is at least Batch, or when
                        // isComplete is set; otherwise it is 1. For example, FinishBatch 10 with
                        // Batch 10 gives 3, and FinishBatch 8 with Batch 10 and isComplete false
                        // gives 1.
                        OnUpdateWorkOrderState(new WorkOrderModel()
                        {
                            OrderState = SystemClass.RealTimeValue.processNotify.FinishBatch >= SystemClass.RealTimeValue.processNotify.Batch ? 3 : SystemClass.RealTimeValue.processNotify.isComplete ? 3 : 1,
                            WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                        });
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.Process);
                    }
                    #endregion
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("PC Ready 讯号 OFF 启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine);
                    OnSystemReadyOFF();
                }
                else
                {
                    // The steps are set back to pending; OnMixerProcessRun counts the process batch
                    // up when the first step of the next cycle starts.
                    SystemClass.RealTimeValue.processNotify.ClearProcess();
                    OnMixerProcessRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion

        #region 远端订阅
        /// <summary>
        /// Each override in this region stores the PLC value through the base property, then
        /// mirrors it into the matching rubber scale device or shared notify value.
        /// </summary>
        protected override bool Rubber_AUTO
        {
            get
            {
                return base.Rubber_AUTO;
            }
            set
            {
                base.Rubber_AUTO = value;
                // A value that arrives before OnChildConstructors creates the scale is only stored
                // in the base.
                if (RubberScale != null)
                {
                    RubberScale.rubberAuto.DeviceValue = value;
                }
            }
        }

        protected override bool Rubber_MANUAL
        {
            get
            {
                return base.Rubber_MANUAL;
            }
            set
            {
                base.Rubber_MANUAL = value;
                if (RubberScale != null)
                {
                    RubberScale.rubberManual.DeviceValue = value;
                }
            }
        }

        /// <summary>
        /// The rubber call handshake: Start and Request are copied into the scale's H_RubberCall
        /// pair.
        /// </summary>
        protected override bool RubberCallStart
        {
            get
            {
                return base.RubberCallStart;
            }
            set
            {
                base.RubberCallStart = value;
                if (RubberScale != null)
                {
                    RubberScale.H_RubberCall.Start = value;
                }
            }
        }

        protected override bool RubberCallRequest
        {
            get
            {
                return base.RubberCallRequest;
            }
            set
            {
                base.RubberCallRequest = value;
                if (RubberScale != null)
                {
                    RubberScale.H_RubberCall.Request = value;
                }
            }
        }
        /// <summary>
        /// The rubber upload handshake: Start and Request are copied into the scale's
        /// H_RubberUpLoad pair.
        /// </summary>
        protected override bool RubberUploadStart
        {
            get
            {
                return base.RubberUploadStart;
            }
            set
            {
                base.RubberUploadStart = value;
                if (RubberScale != null)
                {
                    RubberScale.H_RubberUpLoad.Start = value;
                }
            }
        }

        protected override bool RubberUploadRequest
        {
            get
            {
                return base.RubberUploadRequest;
            }
            set
            {
                base.RubberUploadRequest = value;
                if (RubberScale != null)
                {
                    RubberScale.H_RubberUpLoad.Request = value;
                }
            }
        }

        /// <summary>
        /// The laser states go to the shared currentRubberNotify object rather than to the scale,
        /// so they are set even while RubberScale is null.
        /// </summary>
        protected override bool RubberLaser
        {
            get
            {
                return base.RubberLaser;
            }
            set
            {
                base.RubberLaser = value;
                SystemClass.RealTimeValue.currentRubberNotify.RubberLaser = value;
            }
        }
        protected override bool RubberDeliverLaser
        {
            get
            {
                return base.RubberDeliverLaser;
            }
            set
            {
                base.RubberDeliverLaser = value;
                SystemClass.RealTimeValue.currentRubberNotify.DeliverRubberLaser = value;
            }
        }

        /// <summary>
        /// The two conveyor overrides only pass through to the base.
        /// </summary>
        protected override bool MeasuringConveyor
        {
            get
            {
                return base.MeasuringConveyor;
            }
            set
            {
                base.MeasuringConveyor = value;
            }
        }
        protected override bool FeedingConveyor
        {
            get
            {
                return base.FeedingConveyor;
            }
            set
            {
                base.FeedingConveyor = value;
            }
        }
        #endregion

        #region 胶料秤事件
        /// <summary>
        /// 手动输入的条码交给胶料秤
        /// </summary>
        public override void ManualBarcode_DataReceived(string data)
        {
            // When the scale does not exist yet, the barcode is dropped.
            if (RubberScale != null) RubberScale.ManualBarcode_DataReceived(data);
        }

        /// <summary>
        /// Only the first record is used for the live value and the rubber total. An empty list
        /// passes null to both methods.
        /// </summary>
        void RubberScale_ScaleWeighingRecordBarcode(string ScaleType, List<AutoScale.Model.AWS.WeighingRecordModel> listWeighingRecordModels)
        {
            AddRubberWeighingRealTimeValue(listWeighingRecordModels.FirstOrDefault());
            AddRubberValue(listWeighingRecordModels.FirstOrDefault());
        }

        /// <summary>
        /// Weighing record event
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <param name="listWeighingRecordModels"></param>
        void RubberScale_WeighingRecord(string ScaleType, List<AutoScale.Model.AWS.WeighingRecordModel> listWeighingRecordModels)
        {
            AddWeighingRecord(listWeighingRecordModels);
        }

        /// <summary>
        /// MainLocal picks the local call path; otherwise the remote path handles the call.
        /// </summary>
        void RubberScale_OnCallComplete(string ScaleType)
        {
            if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
            {
                OnRubberLocalCallComplete();
            }
            else
            {
                OnRubberRemoteCallComplete();
            }
        }

        /// <summary>
        /// Starts moving the middle stage into the mixer. It needs a pending call in
        /// RubberFeedingQueue and a section in MiddleDischarge. An empty queue does nothing and
        /// logs nothing.
        /// </summary>
        protected void OnRubberDischargeRun()
        {
            try
            {
                if (this.RubberFeedingQueue.Count > 0)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                    {
                        CustomModel.SectionFormulaModel CurrentSection = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                        if (CurrentSection != null)
                        {
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add("胶料运输机投料开始");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, this.RubberScaleParam.ScaleType.ToString());
                            // Under automatic control, mixer control mode allows the discharge.
                            // Without that mode, the main scale must be in local call, or the
                            // discharge is refused and only logged.
                            if (Mtd.UseAutomaticControl)
                            {
                                //只有在密炼机叫料前提下才让排料
                                if(SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                                {
                                    // Every start path does the same three things: it runs the
                                    // scale's middle discharge, raises isMiddleDischarge for the
                                    // notify view, and calls the start hook.
                                    RubberScale.MiddleDischargeRun();
                                    SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                                    OnRubberMiddleDischargeStart();
                                }
                                else
                                {
                                if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                                {
                                    RubberScale.MiddleDischargeRun();
                                    SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                                    OnRubberMiddleDischargeStart();
                                }
                                else
                                {
                                        arrLog = new System.Collections.ArrayList();
                                        arrLog.Add("胶料称投料时，密炼机为本控，不让排料");
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, this.RubberScaleParam.ScaleType.ToString());
                                    }
                                }
                            }
                            else
                            {
                                // Without automatic control, the discharge starts with no mode or
                                // local checks.
                                RubberScale.MiddleDischargeRun();
                                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                                OnRubberMiddleDischargeStart();
                            }
                        }
                    }
                    else
                    {
                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add("胶料运输机上没有可投的料");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, this.RubberScaleParam.ScaleType.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// After metering, the scale discharges only if a section waits in Discharge and fewer
        /// sections than RubberSNum are in MiddleDischarge. For example, with RubberSNum 2, one
        /// MiddleDischarge and one Discharge, it discharges. With two in MiddleDischarge it waits,
        /// and the middle discharge completion handler does the discharge later.
        /// </summary>
        void RubberScale_OnMeteringComplete(string ScaleType)
        {
            try
            {
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() < SystemClass.SystemSetting.RubberSNum)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                        RubberScale.DischargeRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Moves the discharged section to the middle stage, tries to feed the mixer, then restarts
        /// metering for the next section or the next rubber batch.
        /// </summary>
        void RubberScale_OnDischargeComplete(string ScaleType)
        {
            try
            {
                // The last section in Discharge is the one advanced. If none is found, only a log
                // line is written.
                CustomModel.SectionFormulaModel CurrentSection = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).LastOrDefault();
                if (CurrentSection != null)
                {
                    CurrentSection.meteringState = MeteringStateEnum.MiddleDischarge;
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("胶料秤排料完成");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, this.RubberScaleParam.ScaleType.ToString());
                }
                else
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("无胶料可排");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, this.RubberScaleParam.ScaleType.ToString());
                }
                // Acts only if a call is already queued, so a call that arrived before the
                // material reached the middle stage is served now.
                OnRubberDischargeRun();
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(wm => wm.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                    {
                        RubberScale.MeteringRun();
                    }
                }
                else
                {
                    // With no section left to meter, the next rubber batch is loaded only while
                    // rubber batches remain for the first queued order.
                    if (CurrentRubberWorkOrder.CurrentRubberBatch < CurrentRubberWorkOrder.FinishBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(wm => wm.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                RubberScale.MeteringRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }

        }

        /// <summary>
        /// Runs when the middle stage has emptied into the mixer. It frees the call queue, drops
        /// the finished section, advances the process, and discharges any section that was held
        /// back by the RubberSNum limit.
        /// </summary>
        void RubberScale_OnMiddleDischargeComplete(string ScaleType)
        {
            try
            {
                // The queue and the flag are cleared first, so the next call can queue a fresh
                // entry.
                RubberFeedingQueue.Clear();
                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = false;
                CustomModel.SectionFormulaModel CurrentSection = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                if (CurrentSection != null)
                {
                    // Removes the list's first entry, counting on the MiddleDischarge section
                    // being the oldest one.
                    CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAt(0);
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        OnRubberLocalMiddleDischargeComplete();
                    }
                    else
                    {
                        OnRubberRemoteMiddleDischargeComplete();
                    }
                }
                // This picks up a section that OnMeteringComplete left in Discharge because the
                // middle stage was full.
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("中间桶排料完成，计量磅需要排料，执行排料动作");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, this.RubberScaleParam.ScaleType.ToString());
                    RubberScale.DischargeRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        void RubberScale_OnManualComplete(string ScaleType)
        {
            try
            {
                // When neither local nor remote is set, no completion handler runs, but the reset
                // below still happens.
                if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    OnRubberLocalManualComplete();
                }
                else if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    OnRubberRemoteManualComplete();
                }
                // After a switch to manual, the scale's state, the call queue and the UI material
                // list are all reset, on the UI thread for the list.
                RubberScale.Dispose();
                RubberFeedingQueue.Clear();
                Dispatcher.Invoke(new Action(delegate
                {
                    SystemClass.RealTimeValue.listRubberMaterialNotifys.Clear();
                }), null);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Runs when the scale finishes its automatic work and prepares the rubber sections for the
        /// next batch.
        /// </summary>
        void RubberScale_OnAutoComplete(string ScaleType)
        {
            try
            {
                // The rubber section list is dropped and rebuilt for the order's next rubber batch
                // (UpdateRubberFormula counts it up).
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    CurrentRubberWorkOrder.listRubberSectionFormulas.Clear();
                    // Nothing is reloaded once the process batch reaches FinishBatch, so the
                    // section list stays empty and OnMixerProcessEnd can see the rubber side as
                    // done.
                    if (SystemClass.RealTimeValue.processNotify.CurrentBatch < SystemClass.RealTimeValue.processNotify.FinishBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(wm => wm.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                RubberScale.MeteringRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Advances the process only while the current step is type 1; in other steps it only logs.
        /// </summary>
        protected virtual void OnRubberLocalMiddleDischargeComplete()
        {
            try
            {
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("中间桶排料完成，主磅当前为本地端叫料");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, this.RubberScaleParam.ScaleType.ToString());
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                {
                    OnUpdateProcessStateAndNextProcess();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Same rule as the local variant apart from the log text. Both are virtual so a derived
        /// machine can change either path.
        /// </summary>
        protected virtual void OnRubberRemoteMiddleDischargeComplete()
        {
            try
            {
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("中间桶排料完成，主磅当前为远端叫料");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, this.RubberScaleParam.ScaleType.ToString());
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                {
                    OnUpdateProcessStateAndNextProcess();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// A local call is served only in a type 1 step with a section in MiddleDischarge. The
        /// single "Rubber" entry stops a repeated call from queuing or discharging twice.
        /// </summary>
        protected virtual void OnRubberLocalCallComplete()
        {
            try
            {
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                    {
                        CustomModel.SectionFormulaModel CurrentSection = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                        if (CurrentSection != null)
                        {
                            if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                            {
                                RubberFeedingQueue.Add(new CallSelectModel()
                                {
                                    LineNo = "Rubber"
                                });
                                OnRubberDischargeRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// A remote call is always queued, even outside a type 1 step. The immediate discharge runs
        /// only when the section's batch and section match the process batch and step.
        /// </summary>
        protected virtual void OnRubberRemoteCallComplete()
        {
            try
            {
                if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                {
                    RubberFeedingQueue.Add(new CallSelectModel()
                    {
                        LineNo = "Rubber"
                    });
                }
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                    {
                        CustomModel.SectionFormulaModel CurrentSection = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                        if (CurrentSection != null)
                        {
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add(string.Format("胶料当前批次:{0},工艺当前批次：{1}", CurrentSection.CurrentBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch));
                            arrLog.Add(string.Format("胶料当前段:{0},工艺当前段：{1}", CurrentSection.Section, SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, "process");
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add("主磅当前为远端叫料");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, this.RubberScaleParam.ScaleType.ToString());
                            // For example, a section with CurrentBatch 3 and Section 2 discharges
                            // when the process is at batch 3, StepNo 2. At StepNo 1 it only logs,
                            // and the queued entry lets a later OnRubberDischargeRun call from
                            // OnRubberScale_OnDischargeComplete start it without this match.
                            if (SystemClass.RealTimeValue.processNotify.CurrentBatch == CurrentSection.CurrentBatch && SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == CurrentSection.Section)
                            {
                                OnRubberDischargeRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// An empty hook, called right after each middle discharge is started, for derived machines
        /// to react to.
        /// </summary>
        protected virtual void OnRubberMiddleDischargeStart()
        {
        }
        /// <summary>
        /// Runs after a switch to manual while the rubber scale feeds locally, and advances the
        /// process only in a type 1 step.
        /// </summary>
        protected virtual void OnRubberLocalManualComplete()
        {
            try
            {
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("胶料秤切手动，胶料秤为本地下料");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, this.RubberScaleParam.ScaleType.ToString());
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                {
                    OnUpdateProcessStateAndNextProcess();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// The remote counterpart of the local manual hook, with the same type 1 rule.
        /// </summary>
        protected virtual void OnRubberRemoteManualComplete()
        {
            try
            {
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("胶料秤切手动，胶料秤为远端下料");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Machine, this.RubberScaleParam.ScaleType.ToString());
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                {
                    OnUpdateProcessStateAndNextProcess();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        #endregion
    }
}
