/*
 * Runs a batching cycle as a CustomProcessTemplate subclass: it decides when the weighing scales
 * release their metered material, tracks the state of each scale's section formulas and moves work
 * orders from batch to batch. A line-A call (local or remote) or a scale's metering-complete event
 * leads to MeteringCompleteDischargeJudge or MainSacleDischarge, which start a delayed discharge
 * on each scale that has a section at the current step. Completion events from a scale or its
 * middle bucket pass through ScaleTypeJudge and ScaleDischargeComplete, which mark sections
 * DischargeComplete and run the A-line handshake once the step is done. When the A-line discharge
 * finishes, OnALLScaleDischargeComplete starts metering for the next batch if needed and clears
 * the call queue. The handlers share FeedingSelectQueue, AutoScaleStep, the section states in
 * CurrentWorkOrder and the LightsNotify flags, so each one depends on the others leaving these
 * consistent.
 */
using AutoScale.BLL;
using AutoScale.BLL.AWS;
using AutoScale.Model;
using AutoScale.Model.AWS;
using Common;
using OPC.AutoWeighingSystem.Business.Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.Common;
using OPC.DataAccess;
using OPC.DataAccess.Da;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 砂浆主机
    /// 主3次（每次2秒）
    /// </summary>
    public class SP_ML_Machine : CustomProcessTemplate
    {
        /// <summary>
        /// Points WPF's default style lookup for this control at the CustomTemplateEx type key, so
        /// the machine is drawn with that style and not one keyed by its own type.
        /// </summary>
        static SP_ML_Machine()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                    typeof(SP_ML_Machine),
                    new FrameworkPropertyMetadata(typeof(CustomTemplateEx)));
        }

        /// <summary>
        /// The setting is passed unchanged to the base class; this class adds no construction state
        /// of its own.
        /// </summary>
        public SP_ML_Machine(Common.SystemManage.SystemClass.SystemSetting systemSetting)
            : base(systemSetting)
        {

        }

        /// <summary>
        /// PC系统启动完成，运转状态处理
        /// </summary>
        protected override void OnPLCRunning()
        {
            // Set to true only after a batch formula has loaded and metering has started; it
            // decides between running the mixer and forcing the PC handshake OFF.
            bool isMetering = false;
            try
            {
                // Only the first work order in the list is used; with an empty list the PC
                // handshake signal is forced OFF and nothing is metered.
                if (listWorkOrders.Count > 0)
                {
                    isMetering = false;
                    // On false no metering starts, and the else branch below resets the PC
                    // handshake instead of running the mixer process.
                    bool bresult = OnUpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                    if (bresult)
                    {
                        isMetering = true;
                        BatchStartMetering();
                    }
                    if (isMetering)
                    {
                        try
                        {
                            // The steps run in order: process detail, RUNNING state, the Pending
                            // work-order state, then the mixer run. An exception at any step is
                            // logged as a user-operation record and skips the steps after it; for
                            // example, if the state update throws, the mixer process is not
                            // started.
                            OnUpdateCurrentProcessDetail(listWorkOrders[0].LineNo);
                            // OnLocalCallA and OnRemoteCallA act only while MState is RUNNING, so
                            // line calls that arrive before this point are ignored.
                            MState = SystemEnum.RunningState.RUNNING;
                            OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { WorkOrderNo = listWorkOrders[0].WorkOrderNo, OrderState = (int)SystemEnum.WorkOrderState.Pending });
                            OnMixerProcessRun();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.用户操作记录);
                        }
                    }
                    else
                    {
                        //强制PC系统交接讯号OFF
                        PCControlReset(false);
                    }
                }
                else
                {
                    //强制PC系统交接讯号OFF
                    PCControlReset(false);
                }
            }
            catch (Exception ex)
            {
                // Errors outside the inner block, such as a failing formula load, are logged and
                // the method returns without resetting the handshake.
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 本地A线叫料
        /// </summary>
        protected override void OnLocalCallA()
        {
            try
            {
                // A call that arrives while the A discharge flag is ON is logged and dropped, so a
                // discharge already under way is not started again.
                if (LightsNotify.ADischarge)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("启动主磅叫料讯号时，主磅正在排料中");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录);
                    return;
                }
                // Outside RUNNING state the call is ignored without a log entry.
                if (MState == SystemEnum.RunningState.RUNNING)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("A线本地叫料信号");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录);

                    // strLineNo[0] is the line entered into the call queue; with an empty array
                    // nothing is queued or discharged.
                    if (strLineNo.Length > 0)
                    {
                        // Discharge can start only during the Discharging_Main or
                        // Discharging_Float process steps; in any other step the call is only
                        // logged.
                        if (MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == SystemEnum.ProcessTypeEnum.Discharging_Main ||
                            MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == SystemEnum.ProcessTypeEnum.Discharging_Float)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("A线本地叫料信号,在主磅投料工艺中");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录);
                            // Guards against duplicates: if this line is already in
                            // FeedingSelectQueue, a repeated local call does nothing more.
                            if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                            {
                                int Step = 0;
                                // Unlike the remote call, the local call queues the line only when
                                // SingleDischargeJudge succeeds, and it then discharges straight
                                // away at the returned step without going through
                                // MeteringCompleteDischargeJudge.
                                if (SingleDischargeJudge(out Step))
                                {
                                    // AutoScaleStep must be set before discharge, because
                                    // ScaleDischargeCompleteJudge later checks only the sections
                                    // whose Section equals this value.
                                    AutoScaleStep = Step;
                                    FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                                    MainSacleDischarge(Step);
                                }
                            }
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("A线本地叫料信号,不在在主磅投料工艺中");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the call is lost; the caller is not told.
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 远端A线叫料
        /// </summary>
        protected override void OnRemoteCallA()
        {
            try
            {
                // The same busy check as the local call: a call during an active A discharge is
                // dropped.
                if (LightsNotify.ADischarge)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("启动主磅叫料讯号时，主磅正在排料中");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录);
                    return;
                }
                if (MState == SystemEnum.RunningState.RUNNING)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("A线远端叫料信号");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录);
                    if (strLineNo.Length > 0)
                    {
                        // The remote call is queued before the process step is checked. A remote
                        // call made outside the discharging steps therefore stays queued, and a
                        // later metering-complete event in a discharging step can serve it, until
                        // OnALLScaleDischargeComplete clears the queue.
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                        }
                        if (MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == SystemEnum.ProcessTypeEnum.Discharging_Main ||
                            MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == SystemEnum.ProcessTypeEnum.Discharging_Float)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("A线远端叫料信号,在主磅投料工艺中");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录);
                            // Discharge starts here only if SingleDischargeJudge passes; otherwise
                            // the queued call waits for the next metering-complete event.
                            MeteringCompleteDischargeJudge();
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("A线远端叫料信号,不在在主磅投料工艺中");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录);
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
        /// 称量计量完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void OnScaleMeteringComplete(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                // The base handling runs first. Each finished metering then checks again whether a
                // queued call can now be served.
                base.OnScaleMeteringComplete(ScaleType);
                if (MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == SystemEnum.ProcessTypeEnum.Discharging_Main ||
                            MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == SystemEnum.ProcessTypeEnum.Discharging_Float)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0}磅计量完成执行排料判断,在主磅投料工艺中", ScaleType.ToString()));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录);
                    // This is the path that serves calls queued earlier while the scales were
                    // still metering.
                    MeteringCompleteDischargeJudge();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0}磅计量完成,不在主磅工艺下料中，不执行下料判断", ScaleType.ToString()));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 称量下料完成
        /// </summary>
        protected override void OnScaleDischargeComplete(SystemEnum.ScaleType ScaleType)
        {
            // A direct scale discharge completion is passed with isMiddleBuctet false;
            // ScaleTypeJudge decides whether this event or the middle-bucket event counts for that
            // scale.
            base.OnScaleDischargeComplete(ScaleType);
            ScaleTypeJudge(false, ScaleType);
        }

        /// <summary>
        /// 称量中间桶下料完成
        /// </summary>
        protected override void OnScaleMiddleDischargeComplete(SystemEnum.ScaleType ScaleType)
        {
            // A middle-bucket completion is passed with isMiddleBuctet true, so it counts only for
            // scales whose ScaleType entry is L.
            base.OnScaleMiddleDischargeComplete(ScaleType);
            ScaleTypeJudge(true, ScaleType);
        }

        /// <summary>
        /// A线下料完成
        /// </summary>
        protected override void OnADischargeComplete()
        {
            // After the base class handles the A-line completion, the batch-level check and the
            // flag and queue cleanup in OnALLScaleDischargeComplete run.
            base.OnADischargeComplete();
            OnALLScaleDischargeComplete();
        }

        #region  称量投料处理

        /// <summary>
        /// 计量完成
        /// </summary>
        protected void MeteringCompleteDischargeJudge()
        {
            try
            {
                int Step = 0;
                // SingleDischargeJudge reports whether a discharge may start and at which step; on
                // false nothing changes, AutoScaleStep included.
                if (SingleDischargeJudge(out Step))
                {
                    AutoScaleStep = Step;
                    // If a call is queued, discharge starts at once. If none is queued, the ready
                    // flag is raised and the next line call starts the discharge.
                    if (FeedingSelectQueue.Count > 0)
                    {
                        //自动投料
                        MainSacleDischarge(AutoScaleStep);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("没有排料讯号");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录);
                        // The ready flag is written only when it is OFF, so repeated
                        // metering-complete events do not write it again.
                        if (!LightsNotify.ADischargeReady)
                        {
                            ScaleDischargeReadyFlag(true);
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
        /// 主磅投料(该工艺使用)
        /// </summary>
        protected void MainSacleDischarge(int Step)
        {
            try
            {
                //清除排料就绪讯号
                if (LightsNotify.ADischargeReady)
                {
                    // The ready flag is cleared before discharge starts;
                    // MeteringCompleteDischargeJudge raises it again when a later step is ready
                    // and no call is waiting.
                    ScaleDischargeReadyFlag(false);
                }

                // The main-discharge start hook runs before any per-scale worker is created.
                OnMainDischargeStart();
                // Only AutoDischarge formulas that have a section whose Section equals Step are
                // discharged. A formula with a null section list, or with no section at this step,
                // is skipped, and RubberScale and any other type do nothing.
                foreach (ScaleFormulaModel itemsft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == SystemEnum.FormulaType.AutoDischarge))
                {
                    if (itemsft.listSectionFormulas != null)
                    {
                        SectionFormulaModel itemSf = itemsft.listSectionFormulas.Where(sec => sec.Section == Step).FirstOrDefault();
                        if (itemSf != null)
                        {
                            switch (itemsft.ScaleType)
                            {
                                case SystemEnum.ScaleType.RubberScale:
                                    break;
                                case SystemEnum.ScaleType.HostScale:
                                    // Each scale gets its own BackgroundWorker so that its
                                    // Interval delay runs off the calling thread; Interval is in
                                    // seconds, so 2 waits 2000 ms. The loop and the flag update
                                    // below finish without waiting for these delays.
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += new DoWorkEventHandler((send, args) =>
                                        {
                                            System.Threading.Thread.Sleep(itemSf.Interval * 1000);
                                            // The discharge flag is not written while this scale's
                                            // middle bucket is still discharging.
                                            if (!HostRealTimeValue.isMiddleDischarge)
                                            {
                                                arrLog = new ArrayList();
                                                arrLog.Add("主磅排料启动,开始写入排料旗标");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录, itemsft.ScaleType.ToString());
                                                HostScale.DischargeFlag(0);
                                            }
                                            // SystemSetting.ScaleType is read by position: entry 0
                                            // for the host scale, 1 for the deputy scale and 2 for
                                            // the liquid scale. An L entry (compared
                                            // case-insensitively) also starts that scale's middle
                                            // bucket after the delay. For example, with entries S,
                                            // L, L the host scale only writes its flag, while the
                                            // deputy and liquid scales also start their middle
                                            // buckets.
                                            if (SystemSetting.ScaleType != null && SystemSetting.ScaleType.Count() > 0)
                                            {
                                                if (SystemSetting.ScaleType[0].ToString().ToUpper() == "L")
                                                {
                                                    arrLog = new ArrayList();
                                                    arrLog.Add("单段排料，液体中间桶启动");
                                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录, itemsft.ScaleType.ToString());
                                                    this.HostScale.MiddleDischargeStart();
                                                }
                                            }

                                            args.Result = 0;
                                        });
                                        b.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                                        {
                                            b.Dispose();
                                        });
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                case SystemEnum.ScaleType.DeputyScale:
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += new DoWorkEventHandler((send, args) =>
                                        {
                                            // The same delay-then-flag steps as the host scale,
                                            // using the deputy scale's middle-bucket state and
                                            // ScaleType entry 1.
                                            System.Threading.Thread.Sleep(itemSf.Interval * 1000);
                                            if (!this.DeputyRealTimeValue.isMiddleDischarge)
                                            {
                                                arrLog = new ArrayList();
                                                arrLog.Add("副磅排料启动,开始写入排料旗标");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录, itemsft.ScaleType.ToString());
                                                this.DeputyScale.DischargeFlag(0);
                                            }
                                            // With fewer than two ScaleType entries the deputy
                                            // middle bucket is never started from here.
                                            if (SystemSetting.ScaleType != null && SystemSetting.ScaleType.Count() > 1)
                                            {
                                                if (SystemSetting.ScaleType[1].ToString().ToUpper() == "L")
                                                {
                                                    arrLog = new ArrayList();
                                                    arrLog.Add("单段排料，液体中间桶启动");
                                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录, itemsft.ScaleType.ToString());
                                                    this.DeputyScale.MiddleDischargeStart();
                                                }
                                            }
                                            args.Result = 0;
                                        });
                                        b.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                                        {
                                            b.Dispose();
                                        });
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                case SystemEnum.ScaleType.LiquidScale:
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += new DoWorkEventHandler((send, args) =>
                                        {
                                            // The liquid scale follows the same pattern with
                                            // ScaleType entry 2; if there is no third entry, its
                                            // middle bucket is not started.
                                            System.Threading.Thread.Sleep(itemSf.Interval * 1000);
                                            if (!this.LiquidRealTimeValue.isMiddleDischarge)
                                            {
                                                arrLog = new ArrayList();
                                                arrLog.Add("液磅排料启动,开始写入排料旗标");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录, itemsft.ScaleType.ToString());
                                                this.LiquidScale.DischargeFlag(0);
                                            }
                                            if (SystemSetting.ScaleType != null && SystemSetting.ScaleType.Count() > 2)
                                            {
                                                if (SystemSetting.ScaleType[2].ToString().ToUpper() == "L")
                                                {
                                                    arrLog = new ArrayList();
                                                    arrLog.Add("单段排料，液体中间桶启动");
                                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录, itemsft.ScaleType.ToString());
                                                    this.LiquidScale.MiddleDischargeStart();
                                                }
                                            }
                                            args.Result = 0;
                                        });
                                        b.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                                        {
                                            b.Dispose();
                                        });
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                //修改主磅排料讯号为ON
                if (!LightsNotify.ADischarge)
                {
                    // The A discharge flag goes ON here, right after the workers start and before
                    // their delays end. It stays ON until OnALLScaleDischargeComplete turns it
                    // OFF, and while it is ON both call handlers drop new calls.
                    ScaleDischargeFlag(true);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 判断磅秤类型
        /// </summary>
        /// <param name="isMiddleBuctet"></param>
        private void ScaleTypeJudge(bool isMiddleBuctet, SystemEnum.ScaleType ScaleType)
        {
            try
            {
                // Each scale can report two completion events, and at most one of them counts. If
                // the scale's ScaleType entry is L, only the middle-bucket completion is
                // forwarded; otherwise only the direct discharge completion is. For example, with
                // entries S, L the host's direct completion counts and its middle one is ignored,
                // while for the deputy scale the direct completion is ignored and the middle one
                // counts.
                switch (ScaleType)
                {
                    case SystemEnum.ScaleType.RubberScale:
                        break;
                    case SystemEnum.ScaleType.HostScale:
                        // If the setting has fewer entries than the scale's position, neither
                        // event is forwarded and that scale's sections are never marked complete
                        // here. A null setting makes Count() throw, which is caught and logged
                        // below.
                        if (this.SystemSetting.ScaleType.Count() > 0)
                        {
                            if (this.SystemSetting.ScaleType[0].ToString().ToUpper() == "L")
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

                    case SystemEnum.ScaleType.DeputyScale:
                        if (this.SystemSetting.ScaleType.Count() > 1)
                        {
                            if (this.SystemSetting.ScaleType[1].ToString().ToUpper() == "L")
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

                    case SystemEnum.ScaleType.LiquidScale:
                        if (this.SystemSetting.ScaleType.Count() > 2)
                        {
                            if (this.SystemSetting.ScaleType[2].ToString().ToUpper() == "L")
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
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 称磅投其中一个磅秤投料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void ScaleDischargeComplete(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                // Only the first formula for this scale type is used, and within it only the first
                // section still in Discharge state moves to DischargeComplete.
                ScaleFormulaModel ScaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleType == ScaleType).FirstOrDefault();
                if (ScaleFormula != null)
                {
                    SectionFormulaModel sectionFormula = ScaleFormula.listSectionFormulas.Where(sms => sms.sectionFormulaState == SystemEnum.SectionFormulaEnum.Discharge).FirstOrDefault();
                    // If no section is in Discharge state, for example on a repeated completion
                    // event, nothing is marked, but the completion check below still runs.
                    if (sectionFormula != null)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("计量磅秤排料完成");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录, ScaleType.ToString());
                        sectionFormula.sectionFormulaState = SystemEnum.SectionFormulaEnum.DischargeComplete;
                    }
                }
                arrLog = new ArrayList();
                arrLog.Add("计量磅秤排料讯号执行完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录, ScaleType.ToString());
                // This check runs on every forwarded completion, so the handshake can fire even
                // when this event changed no section state.
                ScaleDischargeCompleteJudge(ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 称重投料完成判断
        /// </summary>
        /// <param name="ScaleType"></param>
        private void ScaleDischargeCompleteJudge(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                // Metering for this scale's next section starts before the step check, so a scale
                // with more sections can refill while the other scales are still discharging.
                ScaleDischargeCompleteNextMetering(ScaleType);
                bool isfinish = true;
                // The step counts as done when no AutoDischarge formula has a section at
                // AutoScaleStep outside DischargeComplete; formulas without a section at this step
                // do not hold it up. For example, if the host and liquid scales both have step 1
                // and only the host is complete, the step is not finished; once the liquid scale
                // completes, the handshake runs.
                foreach (ScaleFormulaModel itemsft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == SystemEnum.FormulaType.AutoDischarge))
                {
                    // A formula with a null section list throws here; the exception is logged and
                    // the handshake is not run.
                    if (itemsft.listSectionFormulas.Where(sms => sms.Section == AutoScaleStep &&
                                                                     sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete).Count() > 0)
                    {
                        isfinish = false;
                        break;
                    }
                }

                if (isfinish)
                {
                    // The handshake below resets the scale discharge signals for this step.
                    arrLog = new ArrayList();
                    arrLog.Add("一段排料完成");
                    arrLog.Add("执行排料完成交握讯号");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录);
                    //reset 磅投料交握讯号
                    ADischargeCompleteRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 下一段称量动作
        /// </summary>
        /// <param name="ScaleType">磅秤类型</param>
        private void ScaleDischargeCompleteNextMetering(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                ScaleFormulaModel ScaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleType == ScaleType).FirstOrDefault();
                if (ScaleFormula != null)
                {
                    // MeasurementStart(1) is sent only while this scale still has a section in
                    // DownloadFormula state; once none is left, the scale is not restarted.
                    if (ScaleFormula.listSectionFormulas.Where(sms => sms.sectionFormulaState == SystemEnum.SectionFormulaEnum.DownloadFormula).Count() > 0)
                    {
                        switch (ScaleType)
                        {
                            case SystemEnum.ScaleType.RubberScale:
                                break;
                            case SystemEnum.ScaleType.HostScale:
                                HostScale.MeasurementStart(1);
                                break;
                            case SystemEnum.ScaleType.DeputyScale:
                                DeputyScale.MeasurementStart(1);
                                break;
                            case SystemEnum.ScaleType.LiquidScale:
                                LiquidScale.MeasurementStart(1);
                                break;
                            default:
                                break;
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
        /// 所有称量下料完成
        /// </summary>
        private void OnALLScaleDischargeComplete()
        {
            try
            {
                //检查是否执行完成
                bool isfinish = true;
                // Unlike ScaleDischargeCompleteJudge, this check covers every section and not only
                // those at AutoScaleStep, so the batch counts as finished only when all steps have
                // discharged.
                foreach (ScaleFormulaModel itemsft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == SystemEnum.FormulaType.AutoDischarge))
                {
                    if (itemsft.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete).Count() > 0)
                    {
                        isfinish = false;
                        break;
                    }
                }

                // The next process step is started whether or not all sections are finished.
                OnMainDischargingCompleteNextProcess();

                if (isfinish)
                {
                    // A new batch formula is loaded and metered only while FinishBatch is greater
                    // than CurrentWorkOrder.CurrentBatch; with FinishBatch 3 and CurrentBatch 3
                    // nothing starts.
                    if (CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // The next batch again uses the first work order's line, as
                            // OnPLCRunning does.
                            bool bresult = OnUpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                            if (bresult)
                            {
                                this.BatchStartMetering();
                            }
                        }
                    }
                }

                //主磅下料讯号修改为OFF
                if (LightsNotify.ADischarge)
                {
                    // The A discharge flag is turned OFF only after the next batch's metering has
                    // been started, so line calls are accepted again from this point.
                    ScaleDischargeFlag(false);
                }
                // The queue is emptied after every A-line completion, so each discharge cycle
                // needs a new call.
                FeedingSelectQueue.Clear();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion

        #region 锅批处理
        /// <summary>
        /// 重写锅批完成动作
        /// </summary>
        protected override void OnProcessBatchEnd()
        {
            try
            {
                //判断完工状态
                bool isBatch = false;
                // isBatch marks the last batch and is true once CurrentBatch reaches or passes
                // FinishBatch. For example, with FinishBatch 3 and CurrentBatch 2 it is false and
                // batch 3 follows; with CurrentBatch 3 it is true.
                if (!(this.CurrentProcessWorkOrder.FinishBatch > this.CurrentProcessWorkOrder.CurrentBatch))
                {
                    isBatch = true;
                }
                //更新工单释出锅次完成数
                try
                {
                    //添加锅工序
                    WorkOrderCompletionModel WorkOrderCompletion = new WorkOrderCompletionModel();
                    // The finished batch is recorded and the work order's finish count is stored
                    // before any state change. Failures here are logged and do not stop the branch
                    // below.
                    WorkOrderCompletion.WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo;
                    WorkOrderCompletion.Batch = CurrentProcessWorkOrder.CurrentBatch;
                    this.AddWorkOrderCompletion(WorkOrderCompletion);

                    // The stored finish count is the process order's CurrentBatch, which is the
                    // batch that has just ended.
                    bool bResult = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel()
                    {
                        FinishBatchNum = CurrentProcessWorkOrder.CurrentBatch,
                        WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo
                    });
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.用户操作记录);
                }

                if (isBatch)
                {
                    try
                    {
                        // The final state is Finish when FinishBatch reaches the ordered Batch
                        // count or the order is flagged complete, and Run otherwise. For example,
                        // with Batch 5, FinishBatch 3 and isComplete false the order stays Run.
                        OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel()
                        {
                            WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo,
                            OrderState = CurrentProcessWorkOrder.FinishBatch >= CurrentProcessWorkOrder.Batch ? (int)SystemEnum.WorkOrderState.Finish :
                                         CurrentProcessWorkOrder.isComplete ? (int)SystemEnum.WorkOrderState.Finish :
                                                     (int)SystemEnum.WorkOrderState.Run
                        });
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.用户操作记录);
                    }

                    // On the last batch the PC handshake is forced OFF, which ends the cycle until
                    // OnPLCRunning starts it again.
                    arrLog = new ArrayList();
                    arrLog.Add("PC Ready 讯号 OFF 启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MES讯号记录);
                    //强制PC系统交接讯号OFF
                    PCControlReset(false);
                }
                else
                {
                    // Otherwise the batch counter goes up first, so the saved state and the
                    // restarted mixer process both see the new batch number.
                    CurrentProcessWorkOrder.CurrentBatch += 1;
                    OnUpdateCurrentProcessState();
                    OnMixerProcessRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 更新工单的锅数
        /// </summary>
        /// <param name="strWorkOrderNO"></param>
        /// <param name="Batch"></param>
        /// <returns></returns>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, out int CurrentBatch, bool isComplete)
        {
            // Returns false with CurrentBatch 0 when the order is not in listWorkOrders, is not
            // the current process order, or an exception occurs.
            bool resultValue = false;
            CurrentBatch = 0;
            try
            {
                CustomModel.WorkOrderModel workOrder = this.listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                if (workOrder != null)
                {
                    // The new finish count is never lower than a batch already under way: the
                    // requested Batch is raised to the largest CurrentBatch of the metering,
                    // rubber and process orders. For example, a request for 2 while metering is on
                    // batch 4 gives a finish count of 4.
                    int CompareBatch = MaxBatch(Batch, CurrentWorkOrder.CurrentBatch, this.CurrentRubberWorkOrder.CurrentBatch, this.CurrentProcessWorkOrder.CurrentBatch);
                    // A change is accepted only for the order the process side is working on;
                    // other orders keep their finish count and false is returned.
                    if (CurrentProcessWorkOrder.WorkOrderNo != strWorkOrderNO)
                    {
                        resultValue = false;
                    }
                    else
                    {
                        workOrder.FinishBatch = CompareBatch;
                        workOrder.isComplete = isComplete;
                        // Each current-order copy with the same number gets the same finish count
                        // and flag, so the metering, rubber and process sides agree about when the
                        // order ends.
                        if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            CurrentWorkOrder.isComplete = isComplete;
                            CurrentWorkOrder.FinishBatch = CompareBatch;
                        }
                        if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            CurrentRubberWorkOrder.isComplete = isComplete;
                            CurrentRubberWorkOrder.FinishBatch = CompareBatch;
                        }
                        if (CurrentProcessWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            CurrentProcessWorkOrder.FinishBatch = CompareBatch;
                            CurrentProcessWorkOrder.isComplete = isComplete;
                        }
                        //主配方完工数修改
                        CurrentBatch = CompareBatch;
                        resultValue = true;
                    }
                }
                else
                {
                    resultValue = false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                resultValue = false;
            }
            return resultValue;
        }

        private int MaxBatch(int Batch_01, int Batch_02, int Batch_03, int Batch_04)
        {
            // Keeps the largest of the four values by comparing the running maximum with each
            // later argument; ties keep the earlier value. For example, (2, 4, 3, 5) goes 2, 4, 4,
            // 5 and returns 5.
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
                // The error is logged and then rethrown, so UpdateWorkOrderBatch's own catch sets
                // its result to false.
                Log.GetIns().WriteErrorLog(ex);
                throw;
            }
            return Batch;
        }
        #endregion

        /// <summary>
        /// 重写系统复位
        /// </summary>
        protected override void OnSystemReset()
        {
            try
            {
                // Exceptions from the base reset are logged and not rethrown, so a caller always
                // sees the reset return normally.
                base.OnSystemReset();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
    }
}
