/*
 * Adds a rubber scale to the SP_ML_Machine node and drives it through each batch. The constructor
 * builds the scale's PLC group-name parameters, creates a RubberScalesEx and subscribes to its
 * completion events. Each section formula in CurrentRubberWorkOrder.listRubberSectionFormulas
 * moves through DownloadFormula, Discharge and MiddleDischarge states, and is then removed from
 * the list. The metering, discharge, middle-discharge and call events read these states to decide
 * the next scale command: MeasurementStart, DischargeStart or MiddleDischargeStart. PLC signal
 * property overrides copy handshake bits onto the scale and onto RubberMachineParameterNotify.
 * RubberFeedingQueue records a pending rubber call, and the batch-end override decides whether the
 * work order ends or the next process batch starts.
 */
using AutoScale.Model;
using AutoScale.Model.AWS;
using OPC.AutoWeighingSystem.Business.Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemEnum;
using OPC.AutoWeighingSystem.Business.CustomMachine;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.CustomScale;
using OPC.AutoWeighingSystem.Business.CustomScale.QueueManage;
using OPC.AutoWeighingSystem.Business.CustomScale.TemplateManage;
using OPC.AutoWeighingSystem.Business.CustomScale.TemplateYield;
using OPCDeviceService.AWSDevice;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Data;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 胶料下料节点
    /// </summary>
    public class SP_ML_RMachine : SP_ML_Machine
    {
        static SP_ML_RMachine()
        {
            // The type's default style key is set to CustomTemplateEx rather than this type, so
            // WPF looks up that type's theme style for this control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SP_ML_RMachine), new FrameworkPropertyMetadata(typeof(CustomTemplateEx)));
        }

        public SP_ML_RMachine(SystemSetting systemSetting)
            : base(systemSetting)
        {
            #region Rubber
            // The group names tell the scale which PLC signal groups to use for formula download,
            // metering start, discharge and middle-discharge start, data upload, barcode scanning,
            // call, reset and restart. ScaleType is also used below as the log category for the
            // rubber log entries.
            RubberScaleParam = new ScaleGroupParamModel()
            {
                ConduitWeighingGroupName = "",
                DischargeFlagGroupName = "",
                DischargeStartGroupName = "RubberDischargeStart",
                FormulaGroupName = "RubberFormula",
                FormulaHandShakeGroupName = "",
                MeasurementFlagGroupName = "",
                MeasurementStartGroupName = "RubberMeteringStart",
                MiddleDischargeStartGroupName = "RubberMiddleDischargeStart",
                ScaleType = SystemEnum.ScaleType.RubberScale,
                WeighingGroupName = "RubberWeighing",
                WeighingHandShakeGroupName = "RubberDataUpload",
                ScanBarcodeFlagGroupName = "ScanBarcodeFlag",
                ScanBarcodeStartGroupName = "RubberScanBarcodeStart",
                CallFlagGroupName = "RubberCallRecive",
                ControlResetGroupName = "PCRubberControlReset",
                RestartGroupName = "RubberRestart",
            };
            // The scale is given this machine's OPC server and device channel, the current rubber
            // work order, the material notify list and the parameter notify object. The events
            // below carry its progress back into this class.
            RubberScale = new RubberScalesEx(RubberScaleParam, IOPCServer, IDeviceChannel, systemSetting, CurrentRubberWorkOrder, ListRubberMaterialNotifys, RubberMachineParameterNotify);
            // Each completion event from the scale is routed to one handler in the rubber scale
            // event region. Together these handlers move the section states forward.
            RubberScale.OnCallComplete += new RubberScalesEx.ScaleEventArgs(RubberScale_OnCallComplete);
            RubberScale.OnAutoComplete += new RubberScalesEx.ScaleEventArgs(RubberScale_OnAutoComplete);
            RubberScale.OnManualComplete += new RubberScalesEx.ScaleEventArgs(RubberScale_OnManualComplete);
            RubberScale.OnMeteringComplete += new RubberScalesEx.ScaleEventArgs(RubberScale_OnMeteringComplete);
            RubberScale.OnDischargeComplete += new RubberScalesEx.ScaleEventArgs(RubberScale_OnDischargeComplete);
            RubberScale.OnMiddleDischargeComplete += new RubberScalesEx.ScaleEventArgs(RubberScale_OnMiddleDischargeComplete);
            // Weighing records go to AddWeighingRecord. Barcode weighing records feed the
            // real-time value and rubber value display.
            RubberScale.WeighingRecord += new RubberScalesEx.WeighingRecordEventArgs(RubberScale_WeighingRecord);
            RubberScale.ScaleWeighingRecordBarcode += new RubberScalesEx.WeighingRecordEventArgs(RubberScale_ScaleWeighingRecordBarcode);
            #endregion
        }

        #region 重写方法
        /// <summary>
        /// Runs when the PLC reports running. The batch starts if the main formula has material to
        /// batch, or if the rubber scale has a downloaded section it can start metering. If neither
        /// is true, PC control is reset.
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                if (listWorkOrders.Count > 0)
                {
                    bool batch = false;
                    // The bool result of OnUpdateCurrentBatchFormula decides whether main-scale
                    // metering starts. If it is true, the batch counts as started.
                    bool isHasTire = OnUpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                    if (isHasTire)
                    {
                        batch = true;
                        BatchStartMetering();
                    }
                    if (SystemSetting.RubberScaleExist)
                    {
                        
                        if (listWorkOrders.Count > 0)
                        {
                            // The rubber work order is disposed and then reloaded for the first
                            // work order's line, with batch and step arguments of 0, before its
                            // section states are checked.
                            CurrentRubberWorkOrder.Dispose();
                            OnUpdateRubberFormula(listWorkOrders[0].LineNo, 0, 0);
                        }
                        // Metering may start only when at least one section has a downloaded
                        // formula and no section is already waiting in Discharge. A weighed load
                        // still on the scale blocks new metering.
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Discharge).Count() == 0)
                            {
                                batch = true;
                                RubberScale.MeasurementStart();
                            }
                        }
                    }
                    // batch is true if either the main-scale branch or the rubber branch started
                    // work. Only then is the process detail loaded, the state set to RUNNING, the
                    // order state set to 2 and the mixer process run. Exceptions in this block are
                    // logged as database errors.
                    if (batch == true)
                    {
                        try
                        {
                            OnUpdateCurrentProcessDetail(listWorkOrders[0].LineNo);
                            MState = RunningState.RUNNING;
                            OnUpdateWorkOrderState(new WorkOrderModel() { OrderState = 2, WorkOrderNo = listWorkOrders[0].WorkOrderNo });

                            OnMixerProcessRun();

                        }
                        catch (Exception e1)
                        {
                            Common.Log.GetIns().WriteErrorLog(e1, LogType.DATABASE);
                        }
                    }
                    else
                    {
                        // Nothing could be batched, so PC control is reset with false. The same
                        // reset happens when there are no work orders at all.
                        PCControlReset(false);
                    }
                }
                else
                {
                    PCControlReset(false);
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }

        /// <summary>
        /// Runs the base reset first, then empties the rubber work order and the parameter notify
        /// object.
        /// </summary>
        protected override void OnSystemReset()
        {
            try
            {
                base.OnSystemReset();
                CurrentRubberWorkOrder.Dispose();
                RubberMachineParameterNotify.Dispose();
                // Dispatcher.Invoke runs the Clear synchronously on the dispatcher thread this
                // element belongs to. The material list is cleared there rather than on the
                // calling thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    ListRubberMaterialNotifys.Clear();
                }));
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }

        protected override void OnDischargingRubberProcessRunComplete()
        {
            base.OnDischargingRubberProcessRunComplete();
        }

        /// <summary>
        /// After the base handling, a discharge judgement runs only when the current process step
        /// is Discharging_Main or Discharging_Float. In any other step, the code only writes a log
        /// entry.
        /// </summary>
        protected override void OnDischargingMainProcessRunComplete()
        {
            try
            {
                base.OnDischargingMainProcessRunComplete();

                if (MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == ProcessTypeEnum.Discharging_Main || MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == ProcessTypeEnum.Discharging_Float)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("排料完成执行排料判断,在主磅投料工艺中");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS);

                    MeteringCompleteDischargeJudge();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("不在主磅工艺下料中，不执行下料判断");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS);
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }



        /// <summary>
        /// Decides at the end of a process batch whether the work order is finished. The rubber
        /// side counts as finished when its CurrentBatch has reached FinishBatch and no section
        /// formulas remain. The process side counts as finished when its CurrentBatch has reached
        /// FinishBatch.
        /// </summary>
        protected override void OnProcessBatchEnd()
        {
            try
            {
                bool isRubber = false;
                bool isWorkOrderBatch = false;
                // Example: rubber FinishBatch 3, CurrentBatch 3 and an empty section list gives
                // isRubber = true. If one section is still listed, isRubber stays false even at
                // batch 3.
                if (CurrentRubberWorkOrder.FinishBatch <= CurrentRubberWorkOrder.CurrentBatch)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Count == 0)
                    {
                        isRubber = true;
                    }
                }
                if (CurrentProcessWorkOrder.FinishBatch <= CurrentProcessWorkOrder.CurrentBatch)
                {
                    isWorkOrderBatch = true;
                }
                #region 记录批次信息
                // The completion record and the database update both use CurrentBatch before the
                // increment below, so they record the batch that has just ended. A database
                // failure here is logged and does not stop the end-of-batch decision.
                try
                {
                    WorkOrderCompletionModel cmodel = new WorkOrderCompletionModel();
                    cmodel.WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo;
                    cmodel.Batch = CurrentProcessWorkOrder.CurrentBatch;
                    AddWorkOrderCompletion(cmodel);
                    #region 更新数据库工单完成批次信息
                    bool wr = b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel() { FinishBatchNum = CurrentProcessWorkOrder.CurrentBatch, WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo });
                    #endregion
                }
                catch (Exception e)
                {
                    Common.Log.GetIns().WriteErrorLog(e, LogType.DATABASE);
                }
                #endregion
                // Both sides must be finished to end the order. Otherwise the else branch advances
                // to the next process batch.
                if (isRubber && isWorkOrderBatch)
                {
                    try
                    {
                        //工艺批次以及胶料批次都已结束
                        OnUpdateWorkOrderState(new WorkOrderModel() { OrderState = CurrentProcessWorkOrder.FinishBatch >= CurrentProcessWorkOrder.Batch ? 3 : CurrentProcessWorkOrder.isComplete ? 3 : 1, WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo });
                    }
                    catch (Exception e1)
                    {
                        Common.Log.GetIns().WriteErrorLog(e1, LogType.DATABASE);
                    }
                    arrLog = new ArrayList();
                    arrLog.Add("PC Ready 讯号 OFF 启动");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS);
                    PCControlReset(false);
                }
                else
                {
                    // The process batch is incremented before the state update and the mixer run,
                    // so both act on the new batch number.
                    CurrentProcessWorkOrder.CurrentBatch += 1;//工艺批次加一
                    OnUpdateCurrentProcessState();
                    OnMixerProcessRun();
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }
        #endregion

        #region PLC信号 重写/反映到设备

        protected override bool Rubber_AUTO
        {
            get { return base.Rubber_AUTO; }
            set
            {
                base.Rubber_AUTO = value;
            }
        }

        protected override bool Rubber_MANUAL
        {
            get { return base.Rubber_MANUAL; }
            set
            {
                base.Rubber_MANUAL = value;
            }
        }

        /// <summary>
        /// RubberScale is assigned in this class's constructor body, which runs after the base
        /// constructor. The null check skips the scale mirror for any set made before that. The
        /// same check guards the three handshake properties below.
        /// </summary>
        protected override bool RubberCallStart
        {
            get { return base.RubberCallStart; }
            set
            {
                base.RubberCallStart = value;
                if (RubberScale != null)
                { RubberScale.IPLCRepuestHandshakeCall.Start = value; }
            }
        }

        protected override bool RubberCallRequest
        {
            get { return base.RubberCallRequest; }
            set
            {
                base.RubberCallRequest = value;
                if (RubberScale != null)
                { RubberScale.IPLCRepuestHandshakeCall.Request = value; }
            }
        }

        protected override bool RubberUploadStart
        {
            get { return base.RubberUploadStart; }
            set
            {
                base.RubberUploadStart = value;
                if (RubberScale != null)
                { RubberScale.IPLCRepuestHandshakeDataUpload.Start = value; }
            }
        }

        protected override bool RubberUploadRequest
        {
            get { return base.RubberUploadRequest; }
            set
            {
                base.RubberUploadRequest = value;
                if (RubberScale != null)
                { RubberScale.IPLCRepuestHandshakeDataUpload.Request = value; }
            }
        }

        /// <summary>
        /// The laser bits are copied onto RubberMachineParameterNotify with no null check.
        /// </summary>
        protected override bool RubberLaser
        {
            get { return base.RubberLaser; }
            set
            {
                base.RubberLaser = value;
                RubberMachineParameterNotify.RubberLaser = value;
            }
        }

        protected override bool RubberDeliverLaser
        {
            get { return base.RubberDeliverLaser; }
            set
            {
                base.RubberDeliverLaser = value;
                RubberMachineParameterNotify.DeliverRubberLaser = value;
            }
        }

        protected override bool MeasuringConveyor
        {
            get { return base.MeasuringConveyor; }
            set { base.MeasuringConveyor = value; }
        }

        protected override bool FeedingConveyor
        {
            get { return base.FeedingConveyor; }

            set { base.FeedingConveyor = value; }
        }
        #endregion

        #region 推送到前端称量实时值消息/记录信息推送到前端消息/配方计数
        /// <summary>
        /// Only the first record of the list is passed on. If the list is empty, FirstOrDefault
        /// hands null to both calls.
        /// </summary>
        private void RubberScale_ScaleWeighingRecordBarcode(SystemEnum.ScaleType ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            AddRubberWeighingRealTimeValue(listWeighingRecordModels.FirstOrDefault());
            AddRubberValue(listWeighingRecordModels.FirstOrDefault());
        }
        private void RubberScale_WeighingRecord(SystemEnum.ScaleType ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            AddWeighingRecord(listWeighingRecordModels);
        }

        #endregion

        #region 胶料秤事件
        /// <summary>
        /// A finished rubber call is handled in local or remote mode depending on
        /// MachineParametersNotify.Loacl.
        /// </summary>
        private void RubberScale_OnCallComplete(SystemEnum.ScaleType ScaleType)
        {
            if (MachineParametersNotify.Loacl)
            {
                OnRubberLocalCallComplete();
            }
            else
            {
                OnRubberRemoteCallComplete();
            }
        }

        /// <summary>
        /// Starts feeding from the intermediate hopper into the mixer. This needs a pending call in
        /// RubberFeedingQueue and a section in MiddleDischarge state. With an empty queue, nothing
        /// happens and nothing is logged. With a call but no waiting section, only a log entry is
        /// written.
        /// </summary>
        protected void OnRubberDischargeRun()
        {
            try
            {
                if (RubberFeedingQueue.Count > 0)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.MiddleDischarge).Count() > 0)
                    {
                        SectionFormulaModel sfm = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.sectionFormulaState == SectionFormulaEnum.MiddleDischarge).FirstOrDefault();
                        if (sfm != null)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("胶料运输机投料开始");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS, RubberScaleParam.ScaleType.ToString());
                            RubberScale.MiddleDischargeStart();
                            // isMiddleDischarge is set to true when the feed starts. It is set
                            // back to false when the middle-discharge completion event arrives.
                            RubberMachineParameterNotify.isMiddleDischarge = true;
                            OnRubberMiddleDischargeStart();
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("胶料运输机上没有可投的料");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS, RubberScaleParam.ScaleType.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }

        /// <summary>
        /// 计量完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void RubberScale_OnMeteringComplete(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                // Discharge to the intermediate hopper only starts while fewer than RubberSNum
                // sections are waiting in MiddleDischarge. For example, with RubberSNum = 1, the
                // next weighed section is discharged only into an empty hopper. With
                // RubberSNum = 2, the hopper can hold two sections before the scale holds its load.
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.MiddleDischarge).Count() < this.SystemSetting.RubberSNum)
                {
                    // Discharge is sent only if a section is actually in the Discharge state.
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Discharge).Count() > 0)
                    {
                        RubberScale.DischargeStart();
                    }
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }

        /// <summary>
        /// 排料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void RubberScale_OnDischargeComplete(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                // LastOrDefault picks the last Discharge section in list order and marks it
                // MiddleDischarge, since its load is now in the intermediate hopper.
                SectionFormulaModel sfm = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Discharge).LastOrDefault();
                if (sfm != null)
                {
                    sfm.sectionFormulaState = SectionFormulaEnum.MiddleDischarge;
                    arrLog = new ArrayList();
                    arrLog.Add("胶料秤排料完成");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS, RubberScaleParam.ScaleType.ToString());
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("无胶料可排");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS, RubberScaleParam.ScaleType.ToString());
                }
                // A call that is already queued can start feeding straight away. This path does
                // not check the process step or batch match that the remote call handler checks.
                OnRubberDischargeRun();
                // With the scale now empty, the next downloaded section can be metered. When none
                // is left, the next rubber batch formula is loaded while the rubber CurrentBatch
                // is still below FinishBatch, and metering starts if the reload produced a
                // downloaded section.
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(wm => wm.sectionFormulaState == SectionFormulaEnum.DownloadFormula).Count() > 0)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Discharge).Count() == 0)
                    {
                        RubberScale.MeasurementStart();
                    }
                }
                else
                {

                    if (CurrentRubberWorkOrder.CurrentBatch < CurrentRubberWorkOrder.FinishBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            OnUpdateRubberFormula(listWorkOrders[0].LineNo, 0, 0);

                        }
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(wm => wm.sectionFormulaState == SectionFormulaEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Discharge).Count() == 0)
                            {
                                RubberScale.MeasurementStart();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }

        /// <summary>
        /// 中间桶下料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void RubberScale_OnMiddleDischargeComplete(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                // The call is used up once the hopper has fed, so the queue is cleared and the
                // feeding flag dropped. A new call is needed before the next feed.
                RubberFeedingQueue.Clear();
                RubberMachineParameterNotify.isMiddleDischarge = false;
                SectionFormulaModel sfm = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.sectionFormulaState == SectionFormulaEnum.MiddleDischarge).FirstOrDefault();
                if (sfm != null)
                {
                    // RemoveAt(0) drops the list's first entry whenever any MiddleDischarge
                    // section exists. The local or remote completion hook then advances the mixer
                    // process.
                    CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAt(0);
                    if (MachineParametersNotify.Loacl)
                    {
                        OnRubberLocalMiddleDischargeComplete();
                    }
                    else
                    {
                        OnRubberRemoteMiddleDischargeComplete();
                    }
                }
                // A load held on the scale because the hopper was full (see the RubberSNum check)
                // is discharged now that the hopper is empty.
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Discharge).Count() > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("中间桶排料完成，计量磅需要排料，执行排料动作");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS, RubberScaleParam.ScaleType.ToString());
                    RubberScale.DischargeStart();
                }

            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }
        private void RubberScale_OnManualComplete(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                // The checks use else if, so when neither Loacl nor Remote is set, neither hook
                // runs. The scale reset and the clearing of the queue and material list still
                // happen.
                if (MachineParametersNotify.Loacl)
                {
                    OnRubberLocalManualComplete();
                }
                else if (MachineParametersNotify.Remote)
                {
                    OnRubberRemoteManualComplete();
                }
                RubberScale.PCControlReset();
                RubberFeedingQueue.Clear();
                // The material list is cleared through the dispatcher, as in OnSystemReset.
                Dispatcher.Invoke(new Action(() =>
                {
                    ListRubberMaterialNotifys.Clear();
                }));
                
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }

        /// <summary>
        /// On auto completion, the rubber scale starts preparing the next process batch. All
        /// sections are cleared, and the formula is loaded for CurrentBatch + 1 at the step number
        /// of the first DischargingRubber step still in the Default state. If there is no such
        /// step, step 0 is used.
        /// </summary>
        private void RubberScale_OnAutoComplete(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                if (CurrentProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    ProcessConfigModel pcm = CurrentProcessWorkOrder.listProcessConfigModels.Where(pcm1 => pcm1.ProcessType == ProcessTypeEnum.DischargingRubber && pcm1.ProcessStepState == ProcessStepStateEnum.Default).FirstOrDefault();
                    CurrentRubberWorkOrder.listRubberSectionFormulas.Clear();
                    // Example: process CurrentBatch 2 and FinishBatch 4 loads the batch-3 formula.
                    // With CurrentBatch 4, nothing is loaded and the section list stays empty.
                    if (CurrentProcessWorkOrder.CurrentBatch < CurrentProcessWorkOrder.FinishBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            OnUpdateRubberFormula(listWorkOrders[0].LineNo, CurrentProcessWorkOrder.CurrentBatch + 1, pcm == null ? 0 : pcm.StepNo);

                        }
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(wm => wm.sectionFormulaState == SectionFormulaEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Discharge).Count() == 0)
                            {
                                RubberScale.MeasurementStart();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }

        /// <summary>
        /// Both middle-discharge hooks move the mixer on to the next process step, but only while
        /// its current step is DischargingRubber. Subclasses can override them.
        /// </summary>
        protected virtual void OnRubberLocalMiddleDischargeComplete()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("中间桶排料完成，主磅当前为本地端叫料");
                Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS, RubberScaleParam.ScaleType.ToString());
                if (MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == ProcessTypeEnum.DischargingRubber)
                {
                    OnUpdateProcessStateAndNextProcess();
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }

        protected virtual void OnRubberRemoteMiddleDischargeComplete()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("中间桶排料完成，主磅当前为远端叫料");
                Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS, RubberScaleParam.ScaleType.ToString());
                if (MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == ProcessTypeEnum.DischargingRubber)
                {
                    OnUpdateProcessStateAndNextProcess();
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }

        /// <summary>
        /// A local call is acted on only while the mixer is in its DischargingRubber step and a
        /// section waits in the hopper. The "Rubber" queue entry is added only if absent, so
        /// repeated calls do not queue twice, and feeding starts at once.
        /// </summary>
        protected virtual void OnRubberLocalCallComplete()
        {
            try
            {
                if (MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == ProcessTypeEnum.DischargingRubber)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.MiddleDischarge).Count() > 0)
                    {
                        SectionFormulaModel sfm = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.sectionFormulaState == SectionFormulaEnum.MiddleDischarge).FirstOrDefault();
                        if (sfm != null)
                        {
                            if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                            {
                                RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                                OnRubberDischargeRun();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }

        }

        /// <summary>
        /// A remote call is queued before the process step is checked, so it is remembered even
        /// when the mixer is not in DischargingRubber. A later discharge completion can then start
        /// the feed through OnRubberDischargeRun.
        /// </summary>
        protected virtual void OnRubberRemoteCallComplete()
        {
            try
            {
                if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                {
                    RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                }

                if (MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == ProcessTypeEnum.DischargingRubber)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.MiddleDischarge).Count() > 0)
                    {
                        SectionFormulaModel sfm = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.sectionFormulaState == SectionFormulaEnum.MiddleDischarge).FirstOrDefault();
                        if (sfm != null)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("胶料当前批次:{0},工艺当前批次：{1}", sfm.CurrentBatch, CurrentProcessWorkOrder.CurrentBatch));
                            arrLog.Add(string.Format("胶料当前段:{0},工艺当前段：{1}", sfm.Section, MixerRealTimeValueNotify.CurrentProcessConfig.StepNo));
                            Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS, "process");

                            arrLog = new ArrayList();
                            arrLog.Add("主磅当前为远端叫料");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS, RubberScaleParam.ScaleType.ToString());
                            // Feeding starts only when the hopper section belongs to the mixer's
                            // current batch and step. Example: a section for batch 3, section 2
                            // waits until the process is at CurrentBatch 3 and StepNo 2.
                            if (CurrentProcessWorkOrder.CurrentBatch == sfm.CurrentBatch && MixerRealTimeValueNotify.CurrentProcessConfig.StepNo == sfm.Section)
                            {
                                
                                OnRubberDischargeRun();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }

        /// <summary>
        /// Empty hook, called right after the middle discharge starts. Subclasses can override it.
        /// </summary>
        protected virtual void OnRubberMiddleDischargeStart()
        {

        }

        /// <summary>
        /// Both manual-complete hooks log the change to manual mode. They advance the mixer process
        /// only while its current step is DischargingRubber.
        /// </summary>
        protected virtual void OnRubberLocalManualComplete()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("胶料秤切手动，胶料秤为本地下料");
                Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS, RubberScaleParam.ScaleType.ToString());
                if (MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == ProcessTypeEnum.DischargingRubber)
                {
                    OnUpdateProcessStateAndNextProcess();
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }
        protected virtual void OnRubberRemoteManualComplete()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("胶料秤切手动，胶料秤为远端下料");
                Common.Log.GetIns().WriteReadmeLog(arrLog, LogType.PROCESS, RubberScaleParam.ScaleType.ToString());
                if (MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == ProcessTypeEnum.DischargingRubber)
                {
                    OnUpdateProcessStateAndNextProcess();
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, LogType.SYSTEM);
            }
        }
        #endregion

        #region 成员变量
        /// <summary>
        /// 胶料秤参数设置
        /// </summary>
        ScaleGroupParamModel RubberScaleParam = null;

        /// <summary>
        /// Assigned in the constructor, and null before then. The PLC signal overrides check for
        /// null before writing to it.
        /// </summary>
        protected RubberScalesEx RubberScale;//胶料秤
        #endregion


    }
}
