/*
 * Coordinates the segmented ("section") discharge of the automatic weighing scales and what
 * happens when a batch finishes. The flow runs as follows. A call signal (OnCallA locally,
 * ProcessCallHost remotely) queues a line number and starts discharge. Each scale reports a
 * finished step through OnScaleMiddleDischargeComplete, which hands off to
 * ALLScaleDischargeComplete to record the batch and then end the order, start the next batch or
 * reset discharge flags. Work-order batch counters are kept in step across listWorkOrders,
 * CurrentWorkOrder, CurrentRubberWorkOrder and RealTimeValue.processNotify. FeedingSelectQueue and
 * RubberFeedingQueue are shared guards that block repeat calls until a completion, a local reset
 * or a system reset clears them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common;
using AutoWeighingSystem.Business;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.CustomScale;


using System.Collections;
using DeviceService;
using System.Linq;
using AutoWeighingSystem.Business.CustomModel;



namespace AutoWeighingSystem.Business.CustomMachine
{
    public partial class TRSProcessControl : CustomTemplate
    {
        #region 一段判断

        /// <summary>
        /// 一段判断
        /// </summary>
        /// <returns>完成状态</returns>
        private bool MiddleDischargeJudge(out int Step)
        {
            // Stays true unless some scale's pending section is in a state other than discharging
            // or waiting, or no pending section exists at all.
            bool isOK = true;
            // Lowest section number not yet MiddleDischargeComplete across all AutoDischarge
            // scales; it stays 0 when every section is complete.
            int mSection = 0;
            try
            {
                // True until a first pending section has been found, so the first match seeds
                // mSection and later scales can only lower it.
                bool first = true;
                foreach (ScaleFormulaModel mScaleFormulaModel in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (mScaleFormulaModel.listSectionFormulas != null)
                    {
                        if (first)
                        {
                            // Scales whose sections are all MiddleDischargeComplete add nothing; a
                            // scale with a null section list is skipped by the check above.
                            if (mScaleFormulaModel.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                            {
                                mSection = mScaleFormulaModel.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Min(s => s.Section);
                                first = false;
                            }
                        }
                        else
                        {
                            if (mScaleFormulaModel.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                            {
                                int mNewSection = mScaleFormulaModel.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Min(s => s.Section);
                                if (mNewSection < mSection)
                                {
                                    mSection = mNewSection;
                                }
                            }
                        }

                    }
                }
                // Second pass over the lowest pending section. Example: scale A has sections 1
                // (complete) and 2 (MiddleDischarge), and scale B has 1 (MiddleDischarge) and 2
                // (other). The minimum is 1. A has no pending section 1 and is skipped, B's
                // section 1 passes, so the result is true with Step 1.
                if (first == false)
                {
                    foreach (ScaleFormulaModel mScaleFormulaModel in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                    {
                        if (mScaleFormulaModel.listSectionFormulas != null)
                        {
                            // Only a still-pending section with the chosen number is examined. A
                            // scale that has already finished that section, or never had it,
                            // cannot block the result.
                            var flag = mScaleFormulaModel.listSectionFormulas.Where(sms => sms.Section == mSection && sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).FirstOrDefault();
                            if (flag != null)
                            {
                                // A section at this step that is neither discharging nor waiting
                                // for a multi-section discharge means that scale is not ready, so
                                // the whole judge fails.
                                if (flag.meteringState != MeteringStateEnum.MiddleDischarge && flag.meteringState != MeteringStateEnum.MoreSectionDischargeWait)
                                {
                                    isOK = false;
                                }
                            }
                        }
                    }
                }
                // Zero means nothing is pending (or the lowest section is numbered 0), so there is
                // nothing to discharge.
                if (mSection == 0)
                {
                    isOK = false;
                }
                Step = mSection;
                return isOK;
            }
            catch (Exception ex)
            {
                // A failure, for example a null formula list, is logged and reported as not ready;
                // Step carries whatever section had been found so far.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                Step = mSection;
                return false;
            }
        }
        #endregion

        #region 里料秤一段排料完成
        /// <summary>
        /// Runs when a scale reports that one section's discharge has finished. The base handler
        /// runs first, then the current step (AutoScaleStep) is checked across all AutoDischarge
        /// scales.
        /// </summary>
        protected override void OnScaleMiddleDischargeComplete(string ScaleType)
        {
            base.OnScaleMiddleDischargeComplete(ScaleType);
            try
            {
                // Counts the (scale, section) pairs at the current step that are still not
                // MiddleDischargeComplete. A scale with a null section list makes this throw, and
                // the catch below logs it.
                var flag = (from ft in CurrentWorkOrder.listScaleFormulas
                            where ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge
                            from sms in ft.listSectionFormulas
                            where sms.Section == AutoScaleStep && sms.meteringState != MeteringStateEnum.MiddleDischargeComplete
                            select ft).Count();
                // Zero pending pairs means every scale has finished this step, and this flag is
                // also passed on to ALLScaleDischargeComplete.
                bool isUploadWorkOrderCompletion = flag <= 0;
                if (isUploadWorkOrderCompletion)
                {
                    // The A discharge and A discharge-ready lights are switched off only if they
                    // are currently on.
                    if (RealTimeValue.lightsNotify.ADischarge)
                    {
                        OnADischargeOFF();
                    }
                    if (RealTimeValue.lightsNotify.ADischargeReady)
                    {
                        OnADischargeReadyOFF();
                    }
                    Log.GetIns().WriteReadmeLog(new ArrayList()
                    {
                        "一段排料完成","执行排料完成交握讯号"
                    }, Log.LogType.Info);
                    // Emptying the queue lets the next OnCallA or ProcessCallHost queue a line
                    // number and start discharge again.
                    FeedingSelectQueue.Clear();

                    // The mixer discharge end time is recorded before the combined discharge logic
                    // runs.
                    OnMixerDischargingEndTime();
                    //组合排料逻辑
                    OnDischargeCompleteRun();
                }
                // Called whether or not the step is finished, so the per-scale flag handling in
                // the not-complete branch still runs after every scale report.
                ALLScaleDischargeComplete(isUploadWorkOrderCompletion);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        #region 所有Scale一段排料完成
        /// <summary>
        /// Decides whether the whole batch is finished across all AutoDischarge scales.
        /// disChargeComplete is the caller's step-level result and only controls the remote
        /// next-process hand-off at the end.
        /// </summary>
        private void ALLScaleDischargeComplete(bool disChargeComplete)
        {
            try
            {
                Log.GetIns().WriteReadmeLog(new ArrayList()
                {
                   "本地排料完成"
                }, Log.LogType.Info);
                // Total actual weight of the batch, built only while every scale checked so far
                // has all sections complete.
                decimal batchWeight = 0m;
                bool isUploadWorkOrderCompletion = true;

                foreach (ScaleFormulaModel mScaleFormulaModel in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    // One scale with any unfinished section ends the scan, leaving batchWeight
                    // partial, but it is not used on that path.
                    if (mScaleFormulaModel.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                    {
                        isUploadWorkOrderCompletion = false;
                        break;
                    }
                    // Adds the ActualValue of every detail of every section. Example: sections
                    // with details 10 + 5 and 7 give a batchWeight of 22.
                    foreach (SectionFormulaModel mSectionFormulaModel in mScaleFormulaModel.listSectionFormulas)
                    {
                        batchWeight =
                            batchWeight +
                            mSectionFormulaModel.listFormulaDetails.Sum(
                                av =>
                                av.ActualValue);
                    }

                }
                if (isUploadWorkOrderCompletion)
                {
                    #region 主站数据

                    // Only the local main station records the completed batch and writes the
                    // finished-batch count through b_WorkOrder.
                    if (RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        WorkOrderCompletionModel workOrderCompletion = new WorkOrderCompletionModel();
                        workOrderCompletion.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                        workOrderCompletion.Batch = CurrentWorkOrder.CurrentBatch;
                        workOrderCompletion.BatchWeight = batchWeight;
                        this.AddWorkOrderCompletion(workOrderCompletion);
                        // The storage update is attempted only when work orders are loaded; its
                        // failure is logged as a warning and does not stop the batch flow.
                        if (listWorkOrders.Count > 0)//主磅机联机情况下更新工单数据
                        {
                            try
                            {
                                bool result = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel()
                                {
                                    FinishBatchNum = this.CurrentWorkOrder.CurrentBatch,
                                    WorkOrderNo = this.CurrentWorkOrder.WorkOrderNo
                                });
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.Warn);
                            }
                        }
                    }
                    // Example: FinishBatch 5 with CurrentBatch 5 ends the order, while
                    // CurrentBatch 3 goes to the else branch to load the next batch.
                    if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                    {
                        if (RealTimeValue.systemParametersNotify.MainLocal)
                        {
                            Log.GetIns().WriteReadmeLog(new ArrayList()
                                {
                                    "主磅计量结束"
                                }, Log.LogType.Info);
                            // The order is ended only in local mode; in remote mode nothing else
                            // happens here when the last batch is reached.
                            LocalWorkOrderEnd(true);
                        }
                    }
                    else
                    {
                        // The next batch takes its formula from the first loaded work order's
                        // line, and metering starts only if UpdateCurrentBatchFormula reports
                        // success.
                        if (listWorkOrders.Count > 0)
                        {
                            bool BatchControl = this.UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                            if (BatchControl)
                            {
                                this.BatchStartMetering();
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    foreach (ScaleFormulaModel mScaleFormulaModel in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                    {
                        // A scale with any section still discharging, waiting or middle-checking
                        // is left alone.
                        var flag = mScaleFormulaModel.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MoreSectionDischargeWait || sms.meteringState == MeteringStateEnum.MiddleDischarge || sms.meteringState == MeteringStateEnum.MiddleChecking);
                        if (flag.Count() > 0)
                        {
                        }
                        else
                        {
                            // Otherwise a scale with a section in Discharge gets the value "0"
                            // written to its discharge flag.
                            flag = mScaleFormulaModel.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge);
                            if (flag.Count() > 0)
                            {
                                // FormulaType selects the device: "1" is HostScale, "2" is
                                // DeputyScale and "3" is LiquidScale; any other value writes
                                // nothing.
                                switch (mScaleFormulaModel.FormulaType)
                                {
                                    case "1":
                                        HostScale.DischargeFlag("0");
                                        break;
                                    case "2":
                                        DeputyScale.DischargeFlag("0");
                                        break;
                                    case "3":
                                        LiquidScale.DischargeFlag("0");
                                        break;
                                }
                            }
                        }
                    }
                }

                // Runs even when the batch is not complete, as long as the caller's step finished
                // and the station is remote.
                if (disChargeComplete)//主磅计量完成状态才会有下一个流程的return
                {
                    if (RealTimeValue.systemParametersNotify.MainRemote)
                    {
                        UpdateProcessStateAndNextProcess();
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion
        #endregion

        #region 更新工单Batch
        /// <summary>
        /// 更新工单Batch
        /// </summary>
        /// <param name="strWorkOrderNO">工单编号</param>
        /// <param name="Batch">批次</param>
        /// <returns>是否成功</returns>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            try
            {
                // An unknown work-order number makes the method return false without changing
                // anything.
                CustomModel.WorkOrderModel mWorkOrderModel =
                   listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                if (mWorkOrderModel != null)
                {
                    // The stored finish count is the largest of the requested batch and the three
                    // batch counters in use. Example: MaxBatch(3, 5, 4, 2) gives 5.
                    int batch = MaxBatch(Batch, CurrentWorkOrder.CurrentBatch, CurrentRubberWorkOrder.CurrentRubberBatch, RealTimeValue.processNotify.CurrentBatch);
                    // In local, non-mixer mode the order must be the current weighing or rubber
                    // order; otherwise it must be the order the process notifier is tracking.
                    if (RealTimeValue.mixerStateNotify.MixerControlMode == false && RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        // The list entry, each current order with a matching number, and the
                        // process notifier all receive the same batch and completion flag.
                        if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO || CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            mWorkOrderModel.FinishBatch = batch;
                            mWorkOrderModel.isComplete = isComplete;
                            if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentWorkOrder.isComplete = isComplete;
                                CurrentWorkOrder.FinishBatch = batch;
                                RealTimeValue.currentProductionNotify.Batch = batch;
                            }
                            if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentRubberWorkOrder.isComplete = isComplete;
                                CurrentRubberWorkOrder.FinishBatch = batch;
                            }
                            if (RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                            {
                                RealTimeValue.processNotify.FinishBatch = batch;
                                RealTimeValue.processNotify.isComplete = isComplete;
                            }
                            return true;

                        }
                        return false;
                    }
                    else
                    {
                        // This branch covers mixer control mode or a station that is not the local
                        // main, and the process notifier's order is the gatekeeper.
                        if (RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                        {
                            mWorkOrderModel.FinishBatch = batch;
                            mWorkOrderModel.isComplete = isComplete;
                            if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentWorkOrder.isComplete = isComplete;
                                CurrentWorkOrder.FinishBatch = batch;
                                // This branch shows the requested Batch on the production display,
                                // not the maximum computed above.
                                RealTimeValue.currentProductionNotify.Batch = Batch;
                            }
                            if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentRubberWorkOrder.isComplete = isComplete;
                                CurrentRubberWorkOrder.FinishBatch = batch;
                            }
                            if (RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                            {
                                RealTimeValue.processNotify.FinishBatch = batch;
                                RealTimeValue.processNotify.isComplete = isComplete;
                            }
                            return true;
                        }
                        return false;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                return false;
            }
        }


        /// <summary>
        /// 更新工单Batch
        /// </summary>
        /// <param name="strWorkOrderNO">工单编号</param>
        /// <param name="Batch">批次</param>
        /// <param name="CurrentBatch">当前批次</param>
        /// <param name="isComplete">是否完成</param>
        /// <returns>是否成功</returns>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, out int CurrentBatch, bool isComplete)
        {
            // Stays 0 on every path that returns false, so callers see 0 whenever nothing was
            // updated.
            CurrentBatch = 0;
            try
            {
                CustomModel.WorkOrderModel mWorkOrderModel =
                   listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                if (mWorkOrderModel != null)
                {
                    int batch = MaxBatch(Batch, CurrentWorkOrder.CurrentBatch, CurrentRubberWorkOrder.CurrentRubberBatch, RealTimeValue.processNotify.CurrentBatch);
                    if (RealTimeValue.mixerStateNotify.MixerControlMode == false && RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO || CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            mWorkOrderModel.FinishBatch = batch;
                            mWorkOrderModel.isComplete = isComplete;
                            if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentWorkOrder.isComplete = isComplete;
                                CurrentWorkOrder.FinishBatch = batch;
                                RealTimeValue.currentProductionNotify.Batch = batch;
                            }
                            if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentRubberWorkOrder.isComplete = isComplete;
                                CurrentRubberWorkOrder.FinishBatch = batch;
                            }
                            if (RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                            {
                                RealTimeValue.processNotify.FinishBatch = batch;
                                RealTimeValue.processNotify.isComplete = isComplete;
                            }
                            // The out value equals the FinishBatch just written, so callers see
                            // the maximum actually stored.
                            CurrentBatch = batch;
                            return true;

                        }
                        return false;

                    }
                    else
                    {
                        // Same non-local rule as the first overload, but this branch leaves
                        // currentProductionNotify.Batch unchanged.
                        if (RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                        {
                            mWorkOrderModel.FinishBatch = batch;
                            mWorkOrderModel.isComplete = isComplete;
                            if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentWorkOrder.isComplete = isComplete;
                                CurrentWorkOrder.FinishBatch = batch;
                            }
                            if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentRubberWorkOrder.isComplete = isComplete;
                                CurrentRubberWorkOrder.FinishBatch = batch;
                            }
                            if (RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                            {
                                RealTimeValue.processNotify.FinishBatch = batch;
                                RealTimeValue.processNotify.isComplete = isComplete;
                            }
                            CurrentBatch = batch;
                            return true;
                        }
                        return false;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns the largest of four batch numbers; on ties the earlier argument's value stands.
        /// The catch logs and rethrows, so callers still see any exception.
        /// </summary>
        private int MaxBatch(int Batch_01, int Batch_02, int Batch_03, int Batch_04)
        {
            int Batch = Batch_01;
            try
            {
                if (Batch_01 < Batch_02)
                {
                    Batch = Batch_02;
                }
                if (Batch < Batch_03)
                {
                    Batch = Batch_03;
                }
                if (Batch < Batch_04)
                {
                    Batch = Batch_04;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                throw;
            }
            return Batch;
        }
        #endregion
        #region 系统复位

        /// <summary>
        /// 系统复位
        /// </summary>
        protected override void OnSystemReset()
        {
            // The base reset runs first, then the rubber scale, the rubber queue, the real-time
            // notifiers and both current orders are disposed. Everything shares one try block, so
            // an exception in any step skips the steps after it.
            base.OnSystemReset();
            try
            {

                rubberScale.Dispose();
                RubberFeedingQueue.Clear();

                RealTimeValue.HostRealTimeValue.Dispose();
                RealTimeValue.DeputyRealTimeValue.Dispose();
                RealTimeValue.LiquidRealTimeValue.Dispose();
                RealTimeValue.currentProductionNotify.Dispose();
                RealTimeValue.currentRubberNotify.Dispose();
                RealTimeValue.processNotify.Dispose();

                CurrentWorkOrder.Dispose();
                CurrentRubberWorkOrder.Dispose();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        #endregion

        #region 私有成员方法
        #region 调用A

        /// <summary>
        /// 调用A
        /// </summary>
        protected override void OnCallA()
        {
            base.OnCallA();
            try
            {
                // Call A acts only for the local main station outside mixer control mode; the
                // remote path is ProcessCallHost.
                if (RealTimeValue.mixerStateNotify.MixerControlMode == false && RealTimeValue.systemParametersNotify.MainLocal)
                {
                    if (strLineNo.Length > 0)
                    {
                        // Only the first entry of strLineNo is used, and a line already in the
                        // queue is ignored until the queue is cleared.
                        if (FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]) == false)
                        {
                            int mSection = 0;
                            // Discharge starts only when every scale's lowest pending section is
                            // ready; the returned section number is not used here.
                            bool isFeed = MiddleDischargeJudge(out mSection);
                            if (isFeed)
                            {
                                FeedingSelectQueue.Add(new CallSelectModel() { LineNo = (strLineNo[0]) });
                                MiddleStartDischarge();
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 调用B
        /// </summary>
        protected override void OnCallB()
        {
            // Call B adds nothing beyond the base handler.
            base.OnCallB();
        }
        #endregion

        #region 本地允许

        /// <summary>
        /// 本地允许
        /// </summary>
        /// <param name="ActionEventArgs">传入参数</param>
        protected override void OnCallLocal(object ActionEventArgs)
        {
            try
            {
                // The base handler runs first; a null argument makes ToString throw, and the catch
                // only logs it.
                base.OnCallLocal(ActionEventArgs);

                //===========以下仅在PU称量模式使用================
                if (ActionEventArgs.ToString() == "1")
                {

                    // Clearing both queues allows new host and rubber calls to be accepted.
                    FeedingSelectQueue.Clear();////只在PU称量模式执行
                    RubberFeedingQueue.Clear();////只在PU称量模式执行
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        #endregion

        #region 远程允许

        /// <summary>
        /// 远程允许
        /// </summary>
        /// <param name="ActionEventArgs">传入参数</param>
        protected override void OnCallRemote(object ActionEventArgs)
        {
            try
            {
                // Only forwards to the base handler; any exception is logged rather than
                // propagated.
                base.OnCallRemote(ActionEventArgs);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 远程允许
        /// </summary>
        /// <param name="EventArgs">传入参数</param>
        private bool CallRemote_ProcessContinueNext(object EventArgs)
        {
            try
            {
                // Advances the process only in mixer control mode and reports whether it did; the
                // argument is not read.
                if (RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    //当系统处于混炼模式
                    UpdateProcessStateAndNextProcess();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                return false;
            }

        }

        /// <summary>
        /// 调用Host
        /// </summary>
        private void ProcessCallHost()
        {
            try
            {
                // Remote counterpart of OnCallA: it queues strLineNo[0] once and starts discharge
                // without running MiddleDischargeJudge.
                if (RealTimeValue.systemParametersNotify.MainRemote)
                {
                    if (strLineNo.Length > 0)
                    {
                        if (FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]) == false)
                        {
                            FeedingSelectQueue.Add(new CallSelectModel() { LineNo = (strLineNo[0]) });
                            MiddleStartDischarge();
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 调用胶料
        /// </summary>
        private void ProcessCallRubber()
        {
            try
            {
                if (RealTimeValue.systemParametersNotify.MainRemote)
                {
                    // The rubber queue uses the fixed key "Rubber", so rubber discharge runs once
                    // until a local "1" call or a system reset clears the queue.
                    if (RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber") == false)
                    {
                        RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                        RubberDischargeRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion

        #endregion
    }
}
