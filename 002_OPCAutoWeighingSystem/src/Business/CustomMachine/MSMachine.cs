using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Common;
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoScale.Model.XML;
using AutoWeighingSystem.Business.PropertyUI;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.CustomModel;
using System.Data;
using WorkOrderModel = AutoScale.Model.WorkOrderModel;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 密炼机处理过程对象
    /// </summary>
    public class MSMachine : CustomTemplate
    {
        static MSMachine()
        {
            // All instances share the CustomTemplate style, so this type needs no style of its
            // own.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MSMachine), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }

        public MSMachine()
        {
        }

        /// <summary>
        /// Entry point of a cycle. Only listWorkOrders[0] is used, and an empty queue turns system
        /// ready off without loading anything.
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                if (listWorkOrders.Count > 0)
                {
                    bool entryInto = false;
                    // Metering and the running state start only when the first queued work order's
                    // batch formula loads. If it does not load, system ready is turned off.
                    bool bo = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                    if (bo)
                    {
                        entryInto = true;
                        // Metering is requested before the process detail and RUNNING state are
                        // set, so the scales are already flagged when the mixer process is started
                        // below.
                        BatchStartMetering();
                    }
                    if (entryInto)
                    {
                        try
                        {
                            // Loads the order's mixer steps into processNotify. It logs its own
                            // errors, so a failure there does not stop the state changes that
                            // follow.
                            OnUpdateCurrentProcessDetail(listWorkOrders[0].LineNo);
                            // RUNNING is the state that OnLocalCallA and OnRemoteCallA require
                            // before they accept any A-line call.
                            this.MState = RunningState.RUNNING;
                            // Order state 2 is written for the order being run. OnMixerProcessEnd
                            // later writes 3 or 1 for the same order.
                            OnUpdateWorkOrderState(new WorkOrderModel()
                            {
                                OrderState = 2,
                                WorkOrderNo = this.listWorkOrders[0].WorkOrderNo
                            });
                            OnMixerProcessRun();
                        }
                        catch (Exception ex)
                        {
                            // Failures from the process load through the process start are logged
                            // as database errors, unlike the feeding-failure log of the outer
                            // catch.
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.数据库错误信息);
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
                // An exception from the formula load or the metering flags lands here, before
                // RUNNING is set, so the machine state is left as it was.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.投料失败原因);
            }
        }

        /// <summary>
        /// A线叫料：站端为远端时按远端叫料处理，否则按本地叫料处理
        /// </summary>
        protected override void OnCallA()
        {
            base.OnCallA();
            // The remote handler queues the call whatever the current process step is. The local
            // handler queues it only when a section step is ready to discharge at that moment.
            if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
            {
                OnRemoteCallA();
            }
            else
            {
                OnLocalCallA();
            }
        }

        /// <summary>
        /// A call is only logged while the A discharge light is on or the machine is not RUNNING.
        /// Otherwise it is queued only when the current step is type 2 or 3 and
        /// MiddleDischargeJudge finds a ready step. A call that is not queued is not remembered. If
        /// the middle buckets fill later, MiddleStartDischarge finds an empty queue and only turns
        /// the discharge-ready light on.
        /// </summary>
        protected virtual void OnLocalCallA()
        {
            try
            {
                // This is checked first. While the A discharge light is on, a discharge is already
                // under way, so the call changes nothing.
                if (SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("启动主磅叫料讯号时，主磅正在排料中");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号);
                }
                else
                {
                    if (MState == RunningState.RUNNING)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("A线本地叫料信号");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号);
                        // An empty strLineNo gives no line to queue, and the call is dropped after
                        // logging.
                        if (strLineNo.Length > 0)
                        {
                            // Types 2 and 3 are the main-scale feeding steps. In any other step a
                            // local call is only logged.
                            if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 2
                         || SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 3)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("A线本地叫料信号,在主磅投料工艺中");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号);
                                // A line already in the queue is neither judged nor added again
                                // until OnALLScaleDischargeComplete clears the queue. Repeated
                                // call signals during one step therefore start at most one
                                // discharge from here.
                                if (!FeedingSelectQueue.Select((ln) => { return ln.LineNo; }).Contains(strLineNo[0]))
                                {
                                    int Step = 0;
                                    // The judgement is made here as well as inside
                                    // MiddleStartDischarge, so the line is queued only if a step
                                    // is ready. AutoScaleStep is set from its result.
                                    if (MiddleDischargeJudge(out Step))
                                    {
                                        AutoScaleStep = Step;
                                        FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                                        // MiddleStartDischarge repeats the judgement and, because
                                        // the queue is now non-empty, starts the discharge subject
                                        // to its control-mode checks.
                                        MiddleStartDischarge();
                                    }
                                }
                            }
                            else
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("A线本地叫料信号,不在在主磅投料工艺中");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.投料失败原因);
            }
        }

        /// <summary>
        /// Unlike the local handler, this one queues the line whenever the machine is RUNNING, the
        /// discharge light is off and a line is given, even outside a type 2 or 3 step. The queued
        /// call is then acted on by any later MiddleStartDischarge, such as the one that
        /// OnScaleMiddleCheckComplete makes after a check weighing.
        /// </summary>
        protected virtual void OnRemoteCallA()
        {
            try
            {
                if (SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("启动主磅叫料讯号时，主磅正在排料中");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号);
                }
                else
                {
                    if (MState == RunningState.RUNNING)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("A线远端叫料信号");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号);
                        if (strLineNo.Length > 0)
                        {
                            // The line is added once. Duplicates are skipped until the queue is
                            // cleared after the whole step has discharged.
                            if (!FeedingSelectQueue.Select((ln) => { return ln.LineNo; }).Contains(strLineNo[0]))
                            {
                                FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                            }
                            if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 2
                                || SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 3)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("A线远端叫料信号,在主磅投料工艺中");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号);
                                // Discharge still depends on MiddleDischargeJudge inside
                                // MiddleStartDischarge. If no step is ready, the queued call stays
                                // for a later attempt.
                                MiddleStartDischarge();
                            }
                            else
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("A线远端叫料信号,不在在主磅投料工艺中");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.投料失败原因);
            }
        }

        /// <summary>
        /// 计量完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void OnScaleMeteringComplete(string ScaleType)
        {
            // After a scale finishes metering, it is sent discharge flag "0" only if none of its
            // sections is still waiting in the middle bucket. Otherwise the weighed material stays
            // on the scale. OnMeteringScaleDischare sends the same flag once that bucket has
            // emptied, if a section is then in the Discharge state.
            try
            {
                base.OnScaleMeteringComplete(ScaleType);
                // Only the first formula of this scale type is used. With none, nothing is flagged
                // and nothing is logged.
                ScaleFormulaModel ft = this.CurrentWorkOrder.listScaleFormulas
                    .Where(c => c.FormulaType == ScaleType).FirstOrDefault();
                if (ft != null)
                {
                    // A section in MiddleDischarge means the middle bucket still holds earlier
                    // material, so this scale's new material must not go onto it yet.
                    SectionFormulaModel sm = ft.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                    if (sm != null)
                    {
                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add(ScaleType + "中间桶有料,磅秤等待下料");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                    }
                    else
                    {
                        switch (ScaleType)
                        {
                            // Type "0" is ignored, as is any type that has no case here.
                            case "0":
                                break;
                            case "1":
                                {
                                    arrLog = new ArrayList();
                                    arrLog.Add("多段主磅开始通知PLC排料旗标");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                                    HostScale.DischargeFlag("0");
                                }
                                break;
                            case "2":
                                {
                                    arrLog = new ArrayList();
                                    arrLog.Add("多段副磅开始通知PLC排料旗标");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                                    DeputyScale.DischargeFlag("0");
                                }
                                break;
                            case "3":
                                {
                                    arrLog = new ArrayList();
                                    arrLog.Add("多段液磅开始通知PLC排料旗标");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                                    LiquidScale.DischargeFlag("0");
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.投料失败原因);
            }
        }

        /// <summary>
        /// 排料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void OnScaleDischargeComplete(string ScaleType)
        {
            // ScaleDischargeComplete runs first. It moves the section from Discharge to
            // MiddleChecking and stores its weighing records before the scale's check weighing is
            // started below.
            base.OnScaleDischargeComplete(ScaleType);
            ScaleDischargeComplete(ScaleType);
            try
            {
                switch (ScaleType)
                {
                    case "0":
                        break;
                    case "1":
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("主磅开始校磅，获取中间桶以及中间桶允差值");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                            // The check weighing is requested only after the section state and
                            // records above have been updated.
                            HostScale.CheckWeighing();
                        }
                        break;
                    case "2":
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("副磅开始校磅，获取中间桶以及中间桶允差值");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                            DeputyScale.CheckWeighing();
                        }
                        break;
                    case "3":
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("液磅开始校磅，获取中间桶以及中间桶允差值");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                            LiquidScale.CheckWeighing();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.投料失败原因);
            }
        }

        /// <summary>
        /// 较磅完成后做计量 判断计量是否完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void OnScaleMiddleCheckComplete(string ScaleType)
        {
            // For each formula of this scale type that still has a section in DownloadFormula,
            // metering flag "1" is written so the PLC downloads the next formula.
            // MiddleStartDischarge then decides whether the middle buckets can go into the mixer.
            base.OnScaleMiddleCheckComplete(ScaleType);
            try
            {
                // Unlike OnScaleMeteringComplete, every formula of this type is examined, not only
                // the first.
                var formulas = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType);
                foreach (var items in formulas)
                {
                    if (items.listSectionFormulas != null)
                    {
                        // DownloadFormula marks a section that is still to be weighed. Without
                        // one, the scale gets no new metering flag after this check.
                        if (items.listSectionFormulas.Where(ms => ms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            switch (items.FormulaType)
                            {
                                case "1":
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("主磅计量旗标 1(通知PLC下载新的配方)");
                                        arrLog.Add("开始写入计量旗标");
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                                        HostScale.MeteringFlag("1");
                                    }
                                    break;
                                case "2":
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("副磅计量旗标 1(通知PLC下载新的配方)");
                                        arrLog.Add("开始写入计量旗标");
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                                        DeputyScale.MeteringFlag("1");
                                    }
                                    break;
                                case "3":
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("液磅计量旗标 1(通知PLC下载新的配方)");
                                        arrLog.Add("开始写入计量旗标");
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                                        LiquidScale.MeteringFlag("1");
                                    }
                                    break;

                            }
                        }
                    }
                }
                //判断是否执行排料
                MiddleStartDischarge();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.投料失败原因);
            }
        }

        /// <summary>
        /// Every auto-discharge formula with a section numbered Step gets its own BackgroundWorker.
        /// The worker sleeps Interval seconds (Interval 3 waits 3000 ms) and then starts that
        /// scale's middle-bucket discharge, unless the scale already reports one. The method does
        /// not wait for the workers. The ready light is turned off before them, and the A discharge
        /// light is turned on as soon as they are started.
        /// </summary>
        protected void MainSacleMiddleDischarge(int Step)
        {
            try
            {
                if (SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                {
                    OnADischargeReadyOFF();
                }
                // This subclass hook is called before any bucket discharge is started.
                OnMainDischargeStart();
                // Only AutoDischarge formulas take part, and FormulaType then picks the scale.
                var formulas = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge);
                foreach (var items in formulas)
                {
                    if (items.listSectionFormulas != null)
                    {
                        // A formula with no section at Step is skipped, so a scale discharges only
                        // for steps its formula defines.
                        var itemSf = items.listSectionFormulas.Where(sec => sec.Section == Step).FirstOrDefault();
                        if (itemSf != null)
                        {

                            switch (items.FormulaType)
                            {
                                case "0":
                                    break;
                                case "1":
                                    {
                                        using (BackgroundWorker b = new BackgroundWorker())
                                        {
                                            // The delay runs on the worker thread, so this method
                                            // returns at once and the delays of the different
                                            // scales run side by side.
                                            b.DoWork += (send, args) =>
                                            {
                                                //等待时间
                                                Thread.Sleep(itemSf.Interval * 1000);
                                                arrLog = new ArrayList();
                                                arrLog.Add("主磅中间桶排料启动");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, items.FormulaType.ToString());
                                                // This check is made after the delay on the worker
                                                // thread, so it sees the scale's state at the moment
                                                // of starting.
                                                if (!SystemClass.RealTimeValue.HostRealTimeValue.isMiddleDischarge)
                                                {
                                                    HostScale.MiddleDischargeStartRun();
                                                }
                                                args.Result = 0;
                                            };
                                            b.RunWorkerCompleted += ((send, args) =>
                                            {
                                                b.Dispose();
                                            });
                                            b.RunWorkerAsync();
                                        }
                                    }
                                    break;
                                case "2":
                                    {
                                        using (BackgroundWorker b = new BackgroundWorker())
                                        {
                                            b.DoWork += (send, args) =>
                                            {
                                                //等待时间
                                                Thread.Sleep(itemSf.Interval * 1000);
                                                arrLog = new ArrayList();
                                                arrLog.Add("副磅中间桶排料启动");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, items.FormulaType.ToString());
                                                if (!SystemClass.RealTimeValue.DeputyRealTimeValue.isMiddleDischarge)
                                                {
                                                    DeputyScale.MiddleDischargeStartRun();
                                                }
                                                args.Result = 0;
                                            };
                                            b.RunWorkerCompleted += ((send, args) =>
                                            {
                                                b.Dispose();
                                            });
                                            b.RunWorkerAsync();
                                        }
                                    }
                                    break;
                                case "3":
                                    {
                                        using (BackgroundWorker b = new BackgroundWorker())
                                        {
                                            b.DoWork += (send, args) =>
                                            {
                                                //等待时间
                                                Thread.Sleep(itemSf.Interval * 1000);

                                                arrLog = new ArrayList();
                                                arrLog.Add("液磅中间桶排料启动");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, items.FormulaType.ToString());
                                                if (!SystemClass.RealTimeValue.LiquidRealTimeValue.isMiddleDischarge)
                                                {
                                                    LiquidScale.MiddleDischargeStartRun();
                                                }
                                                args.Result = 0;
                                            };
                                            b.RunWorkerCompleted += ((send, args) =>
                                            {
                                                b.Dispose();
                                            });
                                            b.RunWorkerAsync();
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
                // While the A discharge light is on, OnLocalCallA and OnRemoteCallA ignore further
                // calls. OnALLScaleDischargeComplete turns the light off.
                if (!SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    OnADischargeON();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.投料失败原因);
            }
        }

        /// <summary>
        /// 中间桶排料完成事件
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void OnScaleMiddleDischargeComplete(string ScaleType)
        {
            // OnMeteringScaleDischare marks this scale's section as MiddleDischargeComplete and
            // may send the scale its next discharge. The handshake runs only once no
            // auto-discharge formula has a section at AutoScaleStep that is still incomplete.
            base.OnScaleMiddleDischargeComplete(ScaleType);
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("中间桶排料完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                OnMeteringScaleDischare(ScaleType);
                bool isEnd = true;
                foreach (var items in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    // Example with AutoScaleStep 2: the host's section 2 is
                    // MiddleDischargeComplete but the deputy's section 2 is still MiddleDischarge.
                    // isEnd is therefore false, and the handshake waits for the deputy's own
                    // completion event. A formula without a section 2 does not hold it up.
                    if (items.listSectionFormulas.Where(sms => sms.Section == AutoScaleStep && sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                    {
                        isEnd = false;
                        break;
                    }
                }
                if (isEnd)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("一段排料完成");
                    arrLog.Add("执行排料完成交握讯号");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号);
                    // The handshake is sent from the event of whichever scale finishes the step
                    // last.
                    OnDischargeCompleteRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.投料失败原因);
            }
        }

        /// <summary>
        /// Once the discharge handshake completes, control passes to OnALLScaleDischargeComplete.
        /// That method advances the process and may start the next batch.
        /// </summary>
        protected override void OnDischargeComplete()
        {
            base.OnDischargeComplete();
            arrLog = new ArrayList();
            arrLog.Add("本地排料完成交握讯号完成，执行下一个工艺");
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号);
            OnALLScaleDischargeComplete();
        }

        /// <summary>
        /// Only the first section in the Discharge state is moved to MiddleChecking and recorded.
        /// If the formula has no such section, or there is no formula for the scale type, the event
        /// is only logged.
        /// </summary>
        private void ScaleDischargeComplete(string ScaleType)
        {
            try
            {
                ScaleFormulaModel ft = this.CurrentWorkOrder.listScaleFormulas
                    .Where(c => c.FormulaType == ScaleType).FirstOrDefault();
                if (ft != null)
                {
                    SectionFormulaModel sm = ft.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).FirstOrDefault();
                    if (sm != null)
                    {
                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add("多段中间桶开始较磅");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                        // MiddleChecking takes the section out of the Discharge state.
                        // OnMeteringScaleDischare's test for a Discharge section then no longer
                        // counts it.
                        sm.meteringState = MeteringStateEnum.MiddleChecking;
                        // The section's weighings are stored once it has left the scale. Materials
                        // with no actual weight leave no record; the area is stored one-based.
                        AddWeighingRecord(sm.listFormulaDetails.Where(fd => fd.ActualValue > 0).Select(fd => new WeighingRecordModel
                        {
                            WorkOrderNo = fd.WorkOrderNo, WeighingValue = fd.ActualValue, AreaNo = fd.AreaNo + 1, Batch = CurrentWorkOrder.CurrentBatch,
                            BucketNo = fd.BarrelNo, ChannelNo = fd.ConduitNoSort, MaterialNo = fd.MaterialNo, ScaleNo = ScaleType, StepNo = sm.Section,
                            StartTime = fd.StartTime, HighSpeedTime = fd.HighSpeedTime, LowSpeedTime = fd.LowSpeedTime
                        }).ToList());
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("多段中间桶,没有发现需要较磅的段");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("多段中间桶,没有发现该磅配方");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                }
                // This closing line is logged on every path that does not throw.
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("磅秤排料讯号执行完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.投料失败原因);
            }
        }

        /// <summary>
        /// Nothing happens outside a process step of type 2 or 3, or when MiddleDischargeJudge
        /// finds no ready step. With a ready step and no queued call, the discharge-ready light is
        /// turned on instead of discharging.
        /// </summary>
        protected virtual void MiddleStartDischarge()
        {
            try
            {
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 2
                    || SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 3)
                {
                    int Step = 0;
                    if (MiddleDischargeJudge(out Step))
                    {
                        // AutoScaleStep is set even when discharge is refused below.
                        // OnScaleMiddleDischargeComplete uses it to tell which step it is
                        // finishing.
                        AutoScaleStep = Step;
                        if (this.FeedingSelectQueue.Count > 0)
                        {
                            // There are three cases. If UseAutomaticControl is off, the discharge
                            // starts. If it is on and MixerControlMode is true, the discharge
                            // starts. If it is on and MixerControlMode is false, the discharge
                            // starts only when MainLocal is true; otherwise it is logged and
                            // refused.
                            if (Mtd.UseAutomaticControl)
                            {
                                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                                {
                                    MainSacleMiddleDischarge(AutoScaleStep);
                                }
                                else
                                {
                                    if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal == true)
                                    {
                                        MainSacleMiddleDischarge(AutoScaleStep);
                                    }
                                    else
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("主磅投料时，密炼机为本控，不让排料");
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号);
                                    }
                                }
                            }
                            else
                            {
                                MainSacleMiddleDischarge(AutoScaleStep);
                            }
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("没有排料讯号");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号);
                            // MainSacleMiddleDischarge turns this light off again when a discharge
                            // starts.
                            OnADischargeReadyON();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.投料失败原因);
            }
        }

        /// <summary>
        /// 进入中间桶计量 调 半自动排料
        /// </summary>
        /// <param name="ScaleType"></param>
        protected virtual void OnMeteringScaleDischare(string ScaleType)
        {
            // Only auto-discharge formulas of the given scale type are touched. The first section
            // still in MiddleDischarge is marked complete. If any section is then in the Discharge
            // state, flag "0" sends the material that OnScaleMeteringComplete held on the scale
            // into the now empty bucket.
            try
            {
                foreach (var items in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType && ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    var itemSf = items.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                    if (itemSf != null)
                    {
                        // MiddleDischargeJudge, OnScaleMiddleDischargeComplete and
                        // OnALLScaleDischargeComplete all count this state as finished.
                        itemSf.meteringState = MeteringStateEnum.MiddleDischargeComplete;
                        arrLog = new ArrayList();
                        arrLog.Add("中间桶排料完成");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, ScaleType.ToString());
                    }
                    if (items.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                    {
                        switch (items.FormulaType)
                        {
                            case "0":
                                break;
                            case "1":
                                {
                                    HostScale.DischargeFlag("0");
                                }
                                break;
                            case "2":
                                {
                                    DeputyScale.DischargeFlag("0");
                                }
                                break;
                            case "3":
                                {
                                    LiquidScale.DischargeFlag("0");
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.投料失败原因);
            }
        }

        /// <summary>
        /// The process is always moved to its next step. The next batch is started only when every
        /// section of every auto-discharge formula is MiddleDischargeComplete. In every case that
        /// does not throw, the A discharge light goes off if it was on, and the call queue is
        /// cleared so new A-line calls are accepted.
        /// </summary>
        private void OnALLScaleDischargeComplete()
        {
            try
            {
                // IsCompete starts true and is cleared by the first auto-discharge formula that
                // has any section not yet MiddleDischargeComplete.
                bool IsCompete = true;
                //判断是否存在未排料完成的步骤

                foreach (var items in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (items.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                    {
                        IsCompete = false;
                        break;
                    }
                }

                // This is called before the batch check, so the next process step is taken even
                // while sections of the batch remain to be discharged.
                OnUpdateProcessStateAndNextProcess();

                if (IsCompete)
                {
                    // The next batch formula is loaded only while FinishBatch is still above
                    // CurrentBatch. When they are equal, nothing new is metered here, and
                    // OnMixerProcessEnd decides whether the order closes.
                    if (CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch)
                    {
                        // Example: with FinishBatch 5 and CurrentBatch 3, the formula for
                        // listWorkOrders[0]'s line is loaded and metering starts. With both at 5,
                        // this block is skipped.
                        if (listWorkOrders.Count > 0)
                        {
                            bool bo = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                            if (bo)
                            {
                                BatchStartMetering();
                            }
                        }
                    }
                }

                if (SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    OnADischargeOFF();
                }

                // Because the queue is cleared after every finished step, a call for the next step
                // has to arrive again.
                this.FeedingSelectQueue.Clear();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.投料失败原因);
            }
        }

        /// <summary>
        /// 一个批次结束
        /// </summary>
        protected override void OnMixerProcessEnd()
        {
            // The completion record and the finished batch count are stored first in every case.
            // Then, based on CurrentWorkOrder, the order either closes with system ready turned
            // off or the process is reset and run again. Database failures are logged and do not
            // stop the rest.
            try
            {
                bool entryInto = false;

                // Example: FinishBatch 5 with CurrentBatch 5 ends the order here. FinishBatch 5
                // with CurrentBatch 4 runs another cycle.
                if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                {
                    entryInto = true;
                }

                try
                {
                    //开始存储配方状态日志
                    WorkOrderCompletionModel WorkOrderCompletion = new WorkOrderCompletionModel();
                    // Both the completion record and the finished count use processNotify's order
                    // number and batch, which OnUpdateCurrentProcessDetail set.
                    WorkOrderCompletion.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                    WorkOrderCompletion.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                    AddWorkOrderCompletion(WorkOrderCompletion);
                    bool b = b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel()
                    {
                        FinishBatchNum = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                        WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo
                    });
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.数据库错误信息);
                }

                if (entryInto)
                {
                    try
                    {
                        // State 3 is written when FinishBatch has reached the planned Batch count,
                        // or when isComplete is set. Otherwise state 1 is written. Both values are
                        // read from the process (processNotify), not CurrentWorkOrder, which the
                        // entry test above uses.
                        OnUpdateWorkOrderState(new WorkOrderModel()
                        {
                            OrderState = SystemClass.RealTimeValue.processNotify.FinishBatch >= SystemClass.RealTimeValue.processNotify.Batch ?
                            3 : SystemClass.RealTimeValue.processNotify.isComplete ? 3 : 1,
                            WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo
                        });
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.数据库错误信息);
                    }

                    arrLog = new ArrayList();
                    arrLog.Add("PC Ready 讯号 OFF 启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号);

                    OnSystemReadyOFF();
                }
                else
                {
                    // Only reached while FinishBatch is still above CurrentBatch. The steps are set
                    // back to pending, and OnMixerProcessRun counts the process batch up when the
                    // first step of the next cycle starts.
                    SystemClass.RealTimeValue.processNotify.ClearProcess();
                    // No formula is loaded here. OnALLScaleDischargeComplete loads and meters the
                    // next batch when the last sections discharge.
                    OnMixerProcessRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.投料失败原因);
            }
        }

        #region 批次计量与工艺步序
        /// <summary>
        /// 启动所有配方开始计量：有段等待下载配方的自动排料磅写计量旗标 1（通知PLC下载新的配方）
        /// </summary>
        protected virtual void BatchStartMetering()
        {
            bool isMetering = false;
            // Formulas with a null section list are filtered out before Any is evaluated, so they
            // are never examined.
            foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge
                && ft.listSectionFormulas != null && ft.listSectionFormulas.Any(ms => ms.meteringState == MeteringStateEnum.DownloadFormula)))
            {
                // FormulaType "1", "2" and "3" map to HostScale, DeputyScale and LiquidScale. Any
                // other type, "0" included, gives null and is skipped without counting toward the
                // metering light.
                CustomScale.AutomaticScales scale = item.FormulaType == "1" ? HostScale : item.FormulaType == "2" ? DeputyScale : item.FormulaType == "3" ? LiquidScale : null;
                if (scale == null) continue;
                isMetering = true;
                arrLog = new ArrayList();
                arrLog.Add(item.FormulaType + "磅计量旗标 1(通知PLC下载新的配方)");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.读取密炼机讯号, item.FormulaType);
                scale.MeteringFlag("1");
            }
            // The metering light comes on only when at least one scale was flagged.
            if (isMetering)
            {
                OnAMeteringON();
            }
        }

        /// <summary>
        /// 中间桶排料判定：Step 为各自动排料配方中尚未排完的最小段；含该段的配方都已进入中间桶（MiddleDischarge）才可排料
        /// </summary>
        protected virtual bool MiddleDischargeJudge(out int Step)
        {
            // open collects every section, across all auto-discharge formulas, that has not
            // finished its middle-bucket discharge.
            var open = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge && ft.listSectionFormulas != null)
                .SelectMany(ft => ft.listSectionFormulas).Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).ToList();
            // Example: the host has sections 1 (MiddleDischargeComplete) and 2 (MiddleDischarge),
            // and the deputy has section 2 (MiddleChecking). open holds both section 2 entries,
            // step is 2, and the result stays false until the deputy's section 2 also reaches
            // MiddleDischarge.
            int step = open.Count > 0 ? open.Min(sms => sms.Section) : 0;
            Step = step;
            // Section 0 means nothing is left to discharge.
            return step != 0 && open.Where(sms => sms.Section == step).All(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge);
        }

        /// <summary>
        /// 加载当前执行工序配置：该线第一个工单的密炼工艺步骤（都从待执行、继续开始）
        /// </summary>
        protected virtual void OnUpdateCurrentProcessDetail(string LineNo)
        {
            try
            {
                // Only the first order on the line is used. If none matches, processNotify is left
                // unchanged.
                CustomModel.WorkOrderModel CPW = listWorkOrders.Where(wo => wo.LineNo == LineNo).FirstOrDefault();
                if (CPW != null)
                {
                    // The process steps are read from the first table of the returned DataSet.
                    DataSet ds = b_Process.GetWorkOrderMixerProcess(new string[] { CPW.WorkOrderNo });
                    // Without the ProcessConfigTable word group, every step's ProcessMassage is
                    // null.
                    WordCodeGroupModel words = SystemClass.LoadDeviceXml.listWordCodeGroupModels.Where(g => g.GroupName == "ProcessConfigTable").FirstOrDefault();
                    SystemClass.RealTimeValue.processNotify.WorkOrderNo = CPW.WorkOrderNo;
                    SystemClass.RealTimeValue.processNotify.FormulaNo = CPW.FormulaNo;
                    // OnMixerProcessRun counts the batch up when the first step starts.
                    SystemClass.RealTimeValue.processNotify.CurrentBatch = CPW.CurrentProcessBatch;
                    SystemClass.RealTimeValue.processNotify.Batch = CPW.Batch;
                    SystemClass.RealTimeValue.processNotify.FinishBatch = CPW.FinishBatch;
                    // Each step's comma-separated WordCode is split. The LanguageTexts of the
                    // matching codes for the current UI culture are joined with "/" in the group's
                    // order. For example, WordCode "A,B" with texts "x" and "y" gives "x/y". A
                    // step with no match gets an empty string.
                    SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails = chMixerProcessModel.ConvertToList(ds.Tables[0]).Select(p => new WorkOrderProcessNotify
                    {
                        WorkOrderNo = p.WorkOrderNo, SN = p.SN, StepNo = p.StepNo, Type = p.Type, ConfigCode = p.ConfigCode, Condition = p.Condition,
                        MixingTime = p.MixingTime, Temperature = p.Temperature, Speed = p.Speed, Pressure = p.Pressure, TippingBucketTime = p.TippingBucketTime,
                        DownTime = p.DownTime, UpTime = p.UpTime, ProcessState = 0, processExecute = ProcessExecute.ProcessContinue,
                        ProcessMassage = words == null ? null : string.Join("/", words.ListWordCodeModels.Where(code => (p.WordCode ?? "").Split(',').Contains(code.ControlName)
                            && code.LanguageCode == Thread.CurrentThread.CurrentUICulture.Name).Select(code => code.LanguageText))
                    }).ToList();
                    // This is called after every field above is set, so it works from the new step
                    // list.
                    SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.数据库错误信息);
            }
        }

        /// <summary>
        /// 工艺步序开始：胶料投料（1）与主磅投料（2、3）步序等排料完成，其余步序由基类处理
        /// </summary>
        protected override void OnMixerProcessRunComplete()
        {
            // Types 1, 2 and 3 go to hooks that are empty in this class, so starting such a step
            // does nothing here. Only other types reach the base handling.
            switch (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type)
            {
                case 1:
                    OnDischargingRubberProcessRunComplete();
                    break;
                case 2:
                case 3:
                    OnDischargingMainProcessRunComplete();
                    break;
                default:
                    base.OnMixerProcessRunComplete();
                    break;
            }
        }

        /// <summary>密炼机放胶工序开始（子类处理胶料排料）</summary>
        protected virtual void OnDischargingRubberProcessRunComplete() { }

        /// <summary>密炼机下料工序开始（子类处理主磅排料）</summary>
        protected virtual void OnDischargingMainProcessRunComplete() { }

        /// <summary>主卸料开始（子类记录排料时间）</summary>
        protected virtual void OnMainDischargeStart() { }
        #endregion
    }
}
