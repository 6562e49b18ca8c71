/*
 * Runs one machine's automatic weighing cycle by reacting to PLC and scale events. Start-up
 * prepares the first batch, writes metering flags to the scales, reports the work order as Running
 * and starts the mixer process. Feed calls (call A) queue a line number in FeedingSelectQueue.
 * Metering-complete and process-complete events find the lowest section that is not yet discharged
 * and start delayed discharges once that section is in Discharge on every scale that has it.
 * Discharge-complete events mark the section done, save weighing records, start the next metering
 * and, once every section is done, close the batch and start the next one. These handlers share
 * the section metering states in CurrentWorkOrder.listScaleFormulas, FeedingSelectQueue,
 * AutoScaleStep and the light flags in SystemClass.RealTimeValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using AutoScale.BLL;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.CustomModel;
using System.Threading;
using System.ComponentModel;
using AutoWeighingSystem.Business.Common;
using AutoScale.Model.AWS;
using AutoScale.Model.XML;
using AutoScale.Model;
using Common;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// A machine control that overrides the CustomTemplate event hooks. All discharge decisions are
    /// driven by the metering state of each section formula. Sections are handled lowest number
    /// first across the host, deputy and liquid scales.
    /// </summary>
    public class SP_ML_Machine : CustomTemplate
    {
        static SP_ML_Machine()
        {
            // Maps this control's default style key to CustomTemplate, so WPF applies the base
            // template's implicit style instead of looking for one keyed to SP_ML_Machine.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SP_ML_Machine), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }

        #region 开启工艺配方

        /// <summary>
        /// Starts production when the PLC reports running, but only if a work order is loaded and
        /// its current-batch formula could be prepared. In every other case the system-ready signal
        /// is turned off.
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                // The base handler runs first so that its start-up work is done before the first
                // batch formula is prepared here.
                base.OnPLCRunning();
                // With no work orders loaded there is nothing to meter, so the ready signal is
                // dropped straight away.
                if (listWorkOrders.Count > 0)
                {
                    bool isStart = false;
                    //更新第一段称量计量状态
                    bool isTrue = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                    if (isTrue)
                    {
                        isStart = true;
                        // Writes the metering flags only after UpdateCurrentBatchFormula
                        // succeeded, so the scales never receive a flag for a batch whose sections
                        // were not prepared.
                        BatchStartMetering();
                    }
                    if (isStart)
                    {
                        try
                        {
                            // The state is set to RUNNING before the mixer process starts, because
                            // the remote branch of OnCallA only queues feed calls while
                            // runningState is RUNNING.
                            this.MState = RunningState.RUNNING;
                            //呼叫开始，等待机台ML执行
                            OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { OrderState = (int)WorkOrderStateEnum.Running, WorkOrderNo = listWorkOrders[0].WorkOrderNo });
                            OnMixerProcessRun();
                        }
                        catch (Exception ex)
                        {
                            // Failures while switching to running are logged under StopSystem,
                            // which keeps them apart from the Customer-type errors used elsewhere
                            // in this class.
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.StopSystem);
                        }
                    }
                    else
                    {
                        // The batch formula could not be prepared, so the machine stays IDLE and
                        // stops signalling ready.
                        this.MState = RunningState.IDLE;
                        OnSystemReadyOFF();
                    }
                }
                else
                {
                    // Reached when the work order list is empty.
                    OnSystemReadyOFF();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the start-up sequence is logged rather than passed to the caller.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        #endregion

        #region 呼叫A（具体机台中重写此方法）

        /// <summary>
        ///呼叫A
        /// </summary>
        protected override void OnCallA()
        {
            // The base handler runs outside the try block, so an exception it throws reaches the
            // caller instead of being logged here.
            base.OnCallA();
            try
            {
                //如果本系统排斗讯号On
                if (SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    // The host scale is already discharging when the call arrives. The event is
                    // only logged, and the call is not queued.
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("启动主磅叫料讯号时，主磅正在排料中");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync);
                }
                else
                {
                    //如果是主磅本地控制
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        // strLineNo holds the calling lines. Only its first entry is used, and an
                        // empty array ignores the call.
                        if (strLineNo.Length > 0)
                        {
                            //投入
                            if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 2
                                 || SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 3)
                            {
                                // Checking the LineNo first keeps a line that calls repeatedly
                                // from being queued twice.
                                if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                                {
                                    // In local mode a call is queued only while the discharge
                                    // conditions already hold. The Step found here is not kept,
                                    // because MeteringCompleteDischargeJudge works it out again.
                                    int Step = 0;
                                    // If DischargeJudge fails, the call is dropped rather than
                                    // queued, so the line has to call again later.
                                    if (DischargeJudge(out Step))
                                    {
                                        FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                                        MeteringCompleteDischargeJudge();
                                    }
                                }
                            }
                        }
                    }
                    //如果是主磅配方控制
                    else if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                    {
                        // In remote (formula-controlled) mode the call is queued whatever the
                        // current process type is. A discharge is only attempted during process
                        // types 2 and 3.
                        if (strLineNo.Length > 0)
                        {
                            // Calls that arrive while the machine is not RUNNING are ignored.
                            if (runningState == RunningState.RUNNING)
                            {
                                // The same duplicate-line check as in local mode, but the line is
                                // queued before any discharge check.
                                if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                                {
                                    FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                                }
                                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 2
                                 || SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 3)
                                {
                                    // With the line now queued, a section that is already in
                                    // Discharge can start at once. Otherwise the later
                                    // metering-complete or process-complete event starts it.
                                    MeteringCompleteDischargeJudge();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the queue or from reading the real-time values are logged and the
                // call is dropped.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }
        #endregion

        #region 呼叫B（具体机台中重写此方法）

        /// <summary>
        ///呼叫B
        /// </summary>
        protected override void OnCallB()
        {
            // Call B adds nothing on this machine beyond the base behaviour.
            base.OnCallB();
        }
        #endregion

        #region 称量完成讯号事件

        /// <summary>
        /// 称量完成调用发送排料
        /// </summary>
        protected override void OnScaleMeteringComplete(string ScaleType)
        {
            // A metering-complete signal from any one scale triggers a full check across all
            // scales, so a discharge only starts when the last scale in the section is ready.
            try
            {
                // The base handler runs first so that the section state it updates is visible to
                // the judgement below.
                base.OnScaleMeteringComplete(ScaleType);
                //发送排料指令
                MeteringCompleteDischargeJudge();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        /// <summary>
        /// 称量完成判断是否执行排料动作
        /// </summary>
        protected virtual void MeteringCompleteDischargeJudge()
        {
            // Decides between discharging now and signalling discharge-ready. The section found is
            // stored in AutoScaleStep, which ScaleDischargeCompleteJudge later uses to tell when
            // that section has finished on every scale.
            try
            {
                int Step = 0;
                //是否满足排料条件
                if (DischargeJudge(out Step))
                {
                    // AutoScaleStep is written only when discharge is allowed, so a failed
                    // judgement leaves the step of the previous discharge in place.
                    AutoScaleStep = Step;
                    // A queued feed call is needed before anything is discharged. Without one, the
                    // A discharge-ready light is raised instead and the section waits.
                    if (FeedingSelectQueue.Count > 0)
                    {
                        MainSacleDischarge(AutoScaleStep);
                    }
                    else
                    {
                        // Logs that the scales are ready but no line has called for material.
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("没有排料讯号");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync);
                        //自动配方A排料准备ON
                        if (!SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                        {
                            // The ready light is only switched on when it is off, to avoid writing
                            // the same signal again.
                            OnADischargeReadyON();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed judgement is logged, and neither a discharge nor the ready light is
                // issued.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        /// <summary>
        /// 主料排料
        /// </summary>
        protected virtual void MainSacleDischarge(int Step)
        {
            // For each auto-discharge scale formula that has a section numbered Step, a background
            // worker is started. It waits that section's Interval and then writes the scale's
            // discharge flag. The A discharge light is raised without waiting for these workers.
            try
            {
                // Only AutoDischarge scale formulas take part, so the other formula types on the
                // work order are left alone.
                foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    //获取当前段配方
                    if (item.listSectionFormulas != null)
                    {
                        // A scale with no section numbered Step gets no discharge in this round.
                        var itemSf = item.listSectionFormulas.Where(sec => sec.Section == Step).FirstOrDefault();
                        if (itemSf != null)
                        {
                            // FormulaType selects the scale. A value that matches none of the
                            // three scale constants falls to the default case and starts nothing.
                            switch (item.FormulaType)
                            {
                                case hostFormulaType:
                                    // The delay runs on a BackgroundWorker thread, so the event
                                    // handler returns at once and each scale counts its own
                                    // interval in parallel.
                                    using (var b = new BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            // Interval is in seconds. For example, an Interval of
                                            // 3 sleeps 3 × 1000 = 3000 ms before the flag is
                                            // written.
                                            Thread.Sleep(itemSf.Interval * 1000);
                                            arrLogLines = new ArrayList();
                                            // The discharge flag is not written again while this
                                            // scale's middle bucket is still discharging.
                                            if (!SystemClass.RealTimeValue.HostRealTimeValue.isMiddleDischarge)
                                            {
                                                arrLogLines.Add("主磅排料启动,开始写入排料旗标");
                                                HostScale.DischargeFlag("0");
                                            }
                                            // ScaleType entries are positional: index 0 is the
                                            // host scale, 1 the deputy scale and 2 the liquid
                                            // scale. The Count check prevents reading past a
                                            // shorter setting.
                                            if (SystemClass.SystemSetting.ScaleType.Count() > 0)
                                            {
                                                // A scale configured as "L" discharges through a
                                                // middle bucket. Its completion is later taken from
                                                // OnScaleMiddleDischargeComplete instead of the
                                                // scale's own discharge-complete signal.
                                                if (SystemClass.SystemSetting.ScaleType[0].ToString().ToUpper() == "L")
                                                {
                                                    arrLogLines.Add("单段排料，液体中间桶启动");
                                                    HostScale.MiddleDischargeStartRun();
                                                }
                                            }
                                            // The log lines are written with the scale's formula
                                            // type, so each scale's discharge steps can be traced
                                            // separately.
                                            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync, hostFormulaType);
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                // The deputy scale follows the same delay, flag and middle-bucket
                                // steps, using ScaleType index 1.
                                case deputyFormulaType:
                                    using (var b = new BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            Thread.Sleep(itemSf.Interval * 1000);
                                            arrLogLines = new ArrayList();
                                            if (!SystemClass.RealTimeValue.DeputyRealTimeValue.isMiddleDischarge)
                                            {
                                                arrLogLines.Add("副磅排料启动,开始写入排料旗标");
                                                DeputyScale.DischargeFlag("0");
                                            }
                                            // Index 1 is read only when the setting has at least
                                            // two entries.
                                            if (SystemClass.SystemSetting.ScaleType.Count() > 1)
                                            {
                                                if (SystemClass.SystemSetting.ScaleType[1].ToString().ToUpper() == "L")
                                                {
                                                    arrLogLines.Add("单段排料，液体中间桶启动");
                                                    DeputyScale.MiddleDischargeStartRun();
                                                }
                                            }
                                            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync, deputyFormulaType);
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                // The liquid scale follows the same steps, using ScaleType index
                                // 2.
                                case liquidFormulaType:
                                    using (var b = new BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            Thread.Sleep(itemSf.Interval * 1000);
                                            arrLogLines = new ArrayList();
                                            if (!SystemClass.RealTimeValue.LiquidRealTimeValue.isMiddleDischarge)
                                            {
                                                arrLogLines.Add("液磅排料启动,开始写入排料旗标");
                                                LiquidScale.DischargeFlag("0");
                                            }
                                            // Index 2 is read only when the setting has at least
                                            // three entries.
                                            if (SystemClass.SystemSetting.ScaleType.Count() > 2)
                                            {
                                                if (SystemClass.SystemSetting.ScaleType[2].ToString().ToUpper() == "L")
                                                {
                                                    arrLogLines.Add("单段排料，液体中间桶启动");
                                                    LiquidScale.MiddleDischargeStartRun();
                                                }
                                            }
                                            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync, liquidFormulaType);
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                //开启A排料
                if (!SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    // The A discharge light is raised straight after the workers are started,
                    // before their delays have run out, and even when no scale had a section
                    // numbered Step.
                    OnADischargeON();
                }
            }
            catch (Exception ex)
            {
                // If a failure occurs before this point, the light is not raised, but any workers
                // already started still run.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        /// <summary>
        /// 判断是否可进行排料动作
        /// </summary>
        protected virtual bool DischargeJudge(out int Step)
        {
            // Returns true only when there is a lowest not-yet-discharged section numbered above
            // zero and every auto-discharge formula that has a section with that number has it in
            // Discharge state. Step receives that section number even when the result is false.
            bool falg = true;
            int mSection = 0;
            try
            {
                bool isDischargeJudge = true;
                // First pass: finds the lowest Section, across all auto-discharge formulas, among
                // the sections not yet DischargeComplete. For example, if the host has pending
                // sections {2,3} and the liquid scale has {3}, mSection becomes 2.
                foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    //获取最低的段含有的所有计量项目配方
                    if (item.listSectionFormulas != null)
                    {
                        // The first formula with pending sections seeds mSection. Later formulas
                        // can only lower it. This avoids comparing against the starting value 0,
                        // which every real section would fail.
                        if (isDischargeJudge)
                        {
                            if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                            {
                                mSection = item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Min(s => s.Section);
                                isDischargeJudge = false;
                            }
                        }
                        else
                        {
                            if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                            {
                                int Min = item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Min(s => s.Section);
                                if (Min < mSection)
                                {
                                    mSection = Min;
                                }
                            }
                        }
                    }
                }
                //是否条件已满足
                if (!isDischargeJudge)
                {
                    // Second pass: every formula that has a section numbered mSection must have it
                    // in Discharge state. Formulas without that section do not block. For example,
                    // with mSection 2, a liquid section 2 still in DownloadFormula makes the
                    // result false.
                    foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                    {
                        //获取最低的段项目配方
                        if (item.listSectionFormulas != null)
                        {
                            var itemSection = item.listSectionFormulas.Where(sec => sec.Section == mSection).FirstOrDefault();
                            if (itemSection != null)
                            {
                                //是否可以开启排料
                                if (itemSection.meteringState != MeteringStateEnum.Discharge)
                                {
                                    falg = false;
                                }
                            }
                        }
                    }
                }
                //所有料计量完成
                if (mSection == 0)
                {
                    falg = false;
                }
                Step = mSection;
                return falg;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
                Step = mSection;
                return false;
            }
        }
        #endregion

        #region 排料完成讯号事件

        /// <summary>
        /// 单个上磅秤排料完成
        /// </summary>
        protected override void OnScaleDischargeComplete(string ScaleType)
        {
            try
            {
                // The base handler runs first. Routing then passes false because this is the
                // scale's own discharge signal, not the middle bucket's.
                base.OnScaleDischargeComplete(ScaleType);
                ScaleTypeJudge(false, ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        /// <summary>
        /// 单个磅秤排料完成
        /// </summary>
        protected void ScaleDischargeComplete(string ScaleType)
        {
            try
            {
                // Completes the section that this scale is discharging. The formula is looked up
                // by FormulaType alone, not by auto-discharge type, and only the first section in
                // Discharge state is marked DischargeComplete.
                var itemScaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                if (itemScaleFormula != null)
                {
                    //获取正在排料的配方段
                    var itemSectionFormula = itemScaleFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).FirstOrDefault();
                    if (itemSectionFormula != null)
                    {
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("单段排料完成");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync, ScaleType);
                        //计量完成
                        itemSectionFormula.meteringState = MeteringStateEnum.DischargeComplete;

                        //生成称量记录
                        var listWeighingRecords = new List<WeighingRecordModel>();
                        foreach (var item in itemSectionFormula.listFormulaDetails)
                        {
                            if (item.ActualValue > 0)
                            {
                                var entity = new WeighingRecordModel();
                                entity.WorkOrderNo = item.WorkOrderNo;
                                entity.WeighingValue = item.ActualValue;
                                // The record's AreaNo is stored one higher than the detail's
                                // AreaNo.
                                entity.AreaNo = item.AreaNo + 1;
                                // The batch number comes from the work order's CurrentBatch at the
                                // moment of completion, not from the detail.
                                entity.Batch = CurrentWorkOrder.CurrentBatch;
                                entity.BucketNo = item.BarrelNo;
                                entity.ChannelNo = item.ConduitNoSort;
                                entity.MaterialNo = item.MaterialNo;
                                entity.ScaleNo = ScaleType;
                                // StepNo records the section number, which ties the records back
                                // to the discharge step.
                                entity.StepNo = itemSectionFormula.Section;
                                entity.StartTime = item.StartTime;
                                entity.HighSpeedTime = item.HighSpeedTime;
                                entity.LowSpeedTime = item.LowSpeedTime;
                                listWeighingRecords.Add(entity);
                            }
                        }
                        // Records are saved even when the list is empty, which happens when every
                        // detail weighed nothing.
                        AddWeighingRecord(listWeighingRecords);
                    }
                }
                // The completion log and the follow-up check run even when no section of this
                // scale was in Discharge. A repeated signal therefore still re-checks whether the
                // whole step is done.
                arrLogLines = new ArrayList();
                arrLogLines.Add("排料讯号执行完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync, ScaleType);
                //写入记录
                ScaleDischargeCompleteJudge(ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        /// <summary>
        /// Decides whether a completion signal should finish the scale's section. For a scale
        /// configured as "L" only the middle-bucket signal (isMiddleBuctet true) counts. For any
        /// other scale only its own discharge signal counts. A scale with no ScaleType entry, or an
        /// unknown ScaleType, is ignored.
        /// </summary>
        private void ScaleTypeJudge(bool isMiddleBuctet, string ScaleType)
        {
            try
            {
                switch (ScaleType)
                {
                    // For example, if ScaleType[0] is "L", the host scale's own discharge-complete
                    // signal does nothing here, and the section is completed when
                    // OnScaleMiddleDischargeComplete arrives for the host scale.
                    case hostFormulaType:
                        if (SystemClass.SystemSetting.ScaleType.Count() > 0)
                        {
                            if (SystemClass.SystemSetting.ScaleType[0].ToString().ToUpper() == "L")
                            {
                                if (isMiddleBuctet)
                                {
                                    ScaleDischargeComplete(ScaleType);
                                }
                            }
                            else
                            {
                                if (!isMiddleBuctet)
                                {
                                    ScaleDischargeComplete(ScaleType);
                                }
                            }
                        }
                        break;
                    // The deputy scale uses ScaleType index 1, and the same rule applies.
                    case deputyFormulaType:
                        if (SystemClass.SystemSetting.ScaleType.Count() > 1)
                        {
                            if (SystemClass.SystemSetting.ScaleType[1].ToString().ToUpper() == "L")
                            {
                                if (isMiddleBuctet)
                                {
                                    ScaleDischargeComplete(ScaleType);
                                }
                            }
                            else
                            {
                                if (!isMiddleBuctet)
                                {
                                    ScaleDischargeComplete(ScaleType);
                                }
                            }
                        }
                        break;
                    // The liquid scale uses ScaleType index 2, and the same rule applies.
                    case liquidFormulaType:
                        if (SystemClass.SystemSetting.ScaleType.Count() > 2)
                        {
                            if (SystemClass.SystemSetting.ScaleType[2].ToString().ToUpper() == "L")
                            {
                                if (isMiddleBuctet)
                                {
                                    ScaleDischargeComplete(ScaleType);
                                }
                            }
                            else
                            {
                                if (!isMiddleBuctet)
                                {
                                    ScaleDischargeComplete(ScaleType);
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // A routing failure is logged, and the section stays in Discharge.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        /// <summary>
        /// 液磅中间桶排料完成
        /// </summary>
        protected override void OnScaleMiddleDischargeComplete(string ScaleType)
        {
            // The middle-bucket completion is logged under the scale's type and then routed with
            // isMiddleBuctet true, so it only finishes sections on scales configured as "L".
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("液磅中间桶排料完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync, ScaleType);
                ScaleTypeJudge(true, ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        /// <summary>
        /// 判断是否配方项目排料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected virtual void ScaleDischargeCompleteJudge(string ScaleType)
        {
            // Starts the next metering on this scale, then checks whether the step in
            // AutoScaleStep has been discharged on every auto-discharge formula. Only then is the
            // discharge-complete handshake sent.
            try
            {
                //计量下一段配方
                ScaleDischargeCompleteNextMetering(ScaleType);

                //排料完成判断
                bool falg = true;
                // A formula counts as finished when it has no section numbered AutoScaleStep that
                // is still short of DischargeComplete. Formulas without that section do not block.
                // For example, with AutoScaleStep 2, if the host section 2 is done but the liquid
                // section 2 is still in Discharge, the handshake waits for the liquid scale.
                foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (item.listSectionFormulas.Where(sms => sms.Section == AutoScaleStep && sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                    {
                        falg = false;
                        break;
                    }
                }
                //排料完成
                if (falg)
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("一段排料完成");
                    arrLogLines.Add("执行排料完成交握讯号");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync);
                    // The handshake is answered by OnDischargeComplete, which goes on to the
                    // batch-completion logic.
                    OnDischargeCompleteRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        /// <summary>
        /// 机台配方液磅计一次量
        /// </summary>
        protected void ScaleDischargeCompleteNextMetering(string ScaleType)
        {
            try
            {
                // If this scale still has any section in DownloadFormula, its metering flag is set
                // to "1" so that it starts weighing that section. A scale with no prepared
                // sections left, or an unknown ScaleType, gets no flag.
                var itemScaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                if (itemScaleFormula != null)
                {
                    // Only the existence of a DownloadFormula section is checked. Which section
                    // the scale meters next is left to the PLC side.
                    if (itemScaleFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                    {
                        switch (ScaleType)
                        {
                            case hostFormulaType:
                                HostScale.MeteringFlag("1");
                                break;
                            case deputyFormulaType:
                                DeputyScale.MeteringFlag("1");
                                break;
                            case liquidFormulaType:
                                LiquidScale.MeteringFlag("1");
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        /// <summary>
        /// 整班或整夜所有磅秤排料完成
        /// </summary>
        protected virtual void OnALLScaleDischargeComplete()
        {
            // Closes the batch once every section of every auto-discharge formula is
            // DischargeComplete. It then moves the process on and prepares the next batch if the
            // batch target is not yet reached. In both outcomes the discharge lights are switched
            // off and the feed queue is cleared.
            try
            {
                decimal allValue = 0;//称量重量
                bool falg = true;
                // The loop stops at the first formula that still has a pending section. allValue
                // then holds a partial sum, but it is only used when every formula is complete.
                foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                    {
                        falg = false;
                        break;
                    }
                    else
                    {
                        foreach (var sec in item.listSectionFormulas)
                        {
                            // The batch weight adds up every detail's ActualValue, including zero
                            // values. For example, host details 10.5 and 4.5 plus a liquid detail
                            // of 3 give a BatchWeight of 18.
                            allValue += sec.listFormulaDetails.Sum(av => av.ActualValue);
                        }
                    }
                }
                if (falg)
                {
                    #region 生成制令段条码
                    //生成制令段条码
                    WorkOrderCompletionModel entity = new WorkOrderCompletionModel();
                    entity.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    entity.Batch = CurrentWorkOrder.CurrentBatch;
                    entity.BatchWeight = allValue;
                    // A completion record is written once per finished batch, using the current
                    // batch number and the summed weight.
                    AddWorkOrderCompletion(entity);
                    #endregion

                    #region 更新制令单实际完成量
                    if (listWorkOrders.Count > 0)
                    {
                        try
                        {
                            // Stores the finished batch number on the work order. If this fails,
                            // the error is logged and the in-memory copy below is still updated.
                            bool falg1 = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel()
                            {
                                FinishBatchNum = CurrentWorkOrder.CurrentBatch,
                                WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                            });
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.StopSystem);
                        }
                        // Keeps the first queued work order's CurrentBatch in step with the order
                        // being produced.
                        listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;
                    }
                    #endregion

                    #region 更新工艺配置状态为已完成和查询获取下一工艺逻辑

                    //更新配置状态
                    OnUpdateProcessStateAndNextProcess();

                    #endregion

                    #region 进行下一段计量

                    //进行下一段计量
                    if (CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // As at start-up, metering flags are written only if the next batch
                            // formula could be prepared for the first work order's line.
                            bool isNextMetering = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                            if (isNextMetering)
                            {
                                BatchStartMetering();
                            }
                        }
                    }

                    #endregion
                }
                else
                {
                    //更新配置状态
                    OnUpdateProcessStateAndNextProcess();
                }

                //关闭排料ON
                if (SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    OnADischargeOFF();
                }
                //关闭排料准备ON
                if (SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                {
                    OnADischargeReadyOFF();
                }
                // Clearing the queue means the next batch needs a fresh call A before it can
                // discharge.
                FeedingSelectQueue.Clear();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        /// <summary>
        /// 排料讯号完成（称量机自动控制）
        /// </summary>
        protected override void OnDischargeComplete()
        {
            // Handles the PLC's answer to the discharge-complete handshake. After the base handler
            // and a log entry, it runs the batch-completion logic.
            try
            {
                base.OnDischargeComplete();
                arrLogLines = new ArrayList();
                arrLogLines.Add("本地排料完成交握讯号完成，执行下一个工艺");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync);
                OnALLScaleDischargeComplete();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }
        #endregion

        #region 生产数据处理

        /// <summary>
        /// 称量系统重置事件(需要清空上一系统遗留数据) OnSystemReadyed系统准备完成后才触发
        /// </summary>
        protected override void OnSystemReset()
        {
            // The base reset runs outside the try block. The disposals below are caught together,
            // so a failure in one skips the ones after it.
            base.OnSystemReset();
            try
            {
                // Clears the per-scale real-time values, the production notice and both current
                // work orders, so that nothing from the previous run is carried over.
                SystemClass.RealTimeValue.HostRealTimeValue.Dispose();
                SystemClass.RealTimeValue.DeputyRealTimeValue.Dispose();
                SystemClass.RealTimeValue.LiquidRealTimeValue.Dispose();
                SystemClass.RealTimeValue.currentProductionNotify.Dispose();
                CurrentRubberWorkOrder.Dispose();
                CurrentWorkOrder.Dispose();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        /// <summary>
        /// 开启配方称量
        /// </summary>
        protected virtual void BatchStartMetering()
        {
            // For each auto-discharge formula that still has a section in DownloadFormula, writes
            // metering flag "1" to its scale. The A metering light is raised once, and only if at
            // least one of the three known scales was flagged.
            bool flag = false;
            // There is no try block here. Exceptions go to the caller, and both callers in this
            // class catch and log them.
            foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
            {
                //已下此配方最低段配方
                if (item.listSectionFormulas != null)
                {
                    // Only prepared (DownloadFormula) sections trigger a flag. A scale whose
                    // sections are all metering or discharged is left alone.
                    if (item.listSectionFormulas.Where(ms => ms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                    {
                        switch (item.FormulaType)
                        {
                            case hostFormulaType:
                                flag = true;
                                arrLogLines = new ArrayList();
                                arrLogLines.Add("主磅计量旗标 1(通知PLC下载新的配方)");
                                arrLogLines.Add("开始写入计量旗标");
                                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync, hostFormulaType);
                                HostScale.MeteringFlag("1");
                                break;
                            case deputyFormulaType:
                                flag = true;
                                arrLogLines = new ArrayList();
                                arrLogLines.Add("副磅计量旗标 1(通知PLC下载新的配方)");
                                arrLogLines.Add("开始写入计量旗标");
                                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync, deputyFormulaType);
                                DeputyScale.MeteringFlag("1");
                                break;
                            case liquidFormulaType:
                                flag = true;
                                arrLogLines = new ArrayList();
                                arrLogLines.Add("液磅计量旗标 1(通知PLC下载新的配方)");
                                arrLogLines.Add("开始写入计量旗标");
                                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync, liquidFormulaType);
                                LiquidScale.MeteringFlag("1");
                                break;
                        }
                    }
                }
            }

            // If no scale was flagged, the metering light stays off. This happens with no
            // auto-discharge formulas, with no prepared sections, or with unrecognised formula
            // types.
            if (flag)
            {
                //称量开始
                OnAMeteringON();
            }
        }

        #endregion

        #region 工艺处理

        /// <summary>
        /// 获取制令信息
        /// </summary>
        protected override void OnGetWorkOrder(string[] strLineNo)
        {
            try
            {
                // listWorkOrders is read only after the base handler has run.
                base.OnGetWorkOrder(strLineNo);
                //获取制令工艺
                if (listWorkOrders.Count > 0)
                {
                    // The process data is queried for every loaded work order, but only the first
                    // table is used, and it is assigned to the first work order only.
                    DataSet dsProcess = b_Process.GetWorkOrderMixerProcess(listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray());
                    if (dsProcess.Tables.Count > 0)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // A null result from the conversion leaves processNotify untouched.
                            listWorkOrders[0].listMixerProcessModels = chMixerProcessModel.ConvertToList(dsProcess.Tables[0]);
                            if (listWorkOrders[0].listMixerProcessModels != null)
                            {
                                //工艺执行项目
                                WordCodeGroupModel wor = SystemClass.LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();

                                #region 制令工艺通知实体

                                // The process notice takes its batch counters from the first work
                                // order. CurrentBatch is taken from CurrentProcessBatch, not from
                                // CurrentBatch.
                                SystemClass.RealTimeValue.processNotify.WorkOrderNo = listWorkOrders[0].WorkOrderNo;
                                SystemClass.RealTimeValue.processNotify.CurrentBatch = listWorkOrders[0].CurrentProcessBatch;
                                SystemClass.RealTimeValue.processNotify.Batch = listWorkOrders[0].Batch;
                                SystemClass.RealTimeValue.processNotify.FinishBatch = listWorkOrders[0].FinishBatch;
                                SystemClass.RealTimeValue.processNotify.FormulaNo = listWorkOrders[0].FormulaNo;
                                // Assigning a new list drops any process steps left from a
                                // previous order before this order's steps are added.
                                SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails = new List<WorkOrderProcessNotify>();
                                foreach (var processModel in listWorkOrders[0].listMixerProcessModels)
                                {
                                    WorkOrderProcessNotify notify = new WorkOrderProcessNotify();
                                    notify.Condition = processModel.Condition;
                                    notify.ConfigCode = processModel.ConfigCode;
                                    notify.DownTime = processModel.DownTime;
                                    notify.MixingTime = processModel.MixingTime;
                                    notify.Pressure = processModel.Pressure;
                                    // Every step starts as Pending with ProcessContinue. Its state
                                    // changes later as the mixer process runs.
                                    notify.processExecute = ProcessExecute.ProcessContinue;
                                    if (wor != null)
                                    {
                                        // WordCode is a comma-separated list of control names.
                                        // Each name is matched with the entries whose LanguageCode
                                        // equals the current UI culture name, and their texts are
                                        // joined with "/". For example, WordCode "A,B" with texts
                                        // "x" and "y" in the current culture gives "x/y".
                                        notify.ProcessMassage = string.Join("/", wor.ListWordCodeModels.Where(code =>
                                         {
                                             var flag = (processModel.WordCode.Split(',')).Contains(code.ControlName);
                                             if (flag)
                                                 return code.LanguageCode == Thread.CurrentThread.CurrentUICulture.Name;
                                             else
                                                 return false;
                                         }).Select(code => code.LanguageText));
                                    }
                                    notify.ProcessState = (int)WorkOrderProcessState.Pending;
                                    notify.SN = processModel.SN;
                                    notify.Speed = processModel.Speed;
                                    notify.StepNo = processModel.StepNo;
                                    notify.Temperature = processModel.Temperature;
                                    notify.TippingBucketTime = processModel.TippingBucketTime;
                                    notify.Type = processModel.Type;
                                    notify.UpTime = processModel.UpTime;
                                    notify.WorkOrderNo = processModel.WorkOrderNo;
                                    SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Add(notify);
                                }
                                #endregion
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        /// <summary>
        /// 重写更新制令单批号方法
        /// </summary>
        /// <param name="strWorkOrderNO">制令单号</param>
        /// <param name="Batch">当前批号</param>
        /// <param name="isComplete">是否完成</param>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            // Sets a new batch target and completion flag, but only for a loaded work order that
            // is also the current one. It returns false for an unknown order, for a non-current
            // order (nothing is changed) or on any exception, which is not logged.
            try
            {
                var itemWorkOrder = listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                if (itemWorkOrder != null)
                {
                    // For example, a call for order "X" while CurrentWorkOrder is "Y" returns
                    // false before any field is written.
                    if (CurrentWorkOrder.WorkOrderNo != strWorkOrderNO)
                    {
                        return false;
                    }
                    // FinishBatch is the target that OnALLScaleDischargeComplete and
                    // OnMixerProcessEnd compare with CurrentBatch, so changing it changes when
                    // production stops.
                    itemWorkOrder.FinishBatch = Batch;
                    itemWorkOrder.isComplete = isComplete;
                    CurrentWorkOrder.isComplete = isComplete;
                    CurrentWorkOrder.FinishBatch = Batch;
                    SystemClass.RealTimeValue.currentProductionNotify.Batch = Batch;

                    // The process notice is updated only when it belongs to the same order, so a
                    // notice for another order keeps its batch value.
                    if (SystemClass.RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                    {
                        SystemClass.RealTimeValue.processNotify.Batch = Batch;
                    }
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region 工艺流程


        #region 工艺执行方法

        /// <summary>
        /// 工艺执行方法
        /// </summary>
        protected override void OnMixerProcessRun()
        {
            // Adds nothing beyond the base implementation.
            base.OnMixerProcessRun();
        }

        /// <summary>
        /// 工艺执行完成方法
        /// </summary>
        protected override void OnMixerProcessRunComplete()
        {
            try
            {
                // Acts on the type of the process step that just finished. Type 1 is only logged.
                // Types 2 and 3 may start a discharge. Types 4 to 10 move straight to the next
                // process step. Any other type does nothing.
                switch (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type)
                {
                    case 1:
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("胶料工艺执行中，开始执行胶料排料动作,MS");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync, "process");
                        break;
                    case 2:
                    case 3:
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("主磅工艺执行中，开始执行主磅排料动作");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync, "process");
                        //配方终端控制
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                        {
                            MeteringCompleteDischargeJudge();
                        }
                        break;
                    case 4:
                        // For these types the step is marked done and the next step is fetched
                        // immediately.
                        OnUpdateProcessStateAndNextProcess();
                        break;
                    case 5:
                        OnUpdateProcessStateAndNextProcess();
                        break;
                    case 6:
                        OnUpdateProcessStateAndNextProcess();
                        break;
                    case 7:
                        OnUpdateProcessStateAndNextProcess();
                        break;
                    case 8:
                        OnUpdateProcessStateAndNextProcess();
                        break;
                    case 9:
                        OnUpdateProcessStateAndNextProcess();
                        break;
                    case 10:
                        OnUpdateProcessStateAndNextProcess();
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        #endregion

        #region 工艺执行完成方法

        /// <summary>
        /// 流程结束方法，执行处理制令数据
        /// </summary>
        protected override void OnMixerProcessEnd()
        {
            try
            {
                // After the base handler, this ends the order if the batch target has been
                // reached. Otherwise it clears the finished process and runs the mixer process
                // again for the next batch.
                base.OnMixerProcessEnd();
                bool falg = false;
                //预防程序重启问题
                if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                {
                    falg = true;
                }
                //前一个制令单已扣料完成，进行下一个工艺段
                if (falg)
                {
                    #region 更新制令订单状态
                    //修改制令单订单状态
                    try
                    {
                        // The order is marked Finish when FinishBatch has reached the planned
                        // Batch or isComplete is set, and Interrupt otherwise. For example, with
                        // Batch 10, FinishBatch 6 and isComplete false the result is Interrupt. A
                        // failure to update the state is logged and does not stop the shutdown
                        // below.
                        OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { OrderState = (CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? (int)WorkOrderStateEnum.Finish : CurrentWorkOrder.isComplete ? (int)WorkOrderStateEnum.Finish : (int)WorkOrderStateEnum.Interrupt), WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.StopSystem);
                    }
                    #endregion
                    //ML工艺执行完成
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("PC Ready 讯号 OFF 启动");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeStateNotsync);
                    // The process notice is disposed before the ready signal is dropped, so
                    // nothing from this order remains for the next one.
                    SystemClass.RealTimeValue.processNotify.Dispose();
                    OnSystemReadyOFF();

                }
                //下一段称量
                else
                {
                    // Only the current process is cleared. The step list built in OnGetWorkOrder
                    // is kept and run again.
                    SystemClass.RealTimeValue.processNotify.ClearProcess();
                    OnMixerProcessRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Customer);
            }
        }

        /// <summary>
        /// 更新让此配方段状态为以完成并查询获取工艺
        /// </summary>
        protected override void OnUpdateProcessStateAndNextProcess()
        {
            // Adds nothing beyond the base implementation.
            base.OnUpdateProcessStateAndNextProcess();
        }

        #endregion

        #endregion
    }
}
