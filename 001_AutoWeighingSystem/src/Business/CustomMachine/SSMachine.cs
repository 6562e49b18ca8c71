/*
 * Runs one mixing line's weigh-and-discharge cycle by overriding CustomTemplate hooks. A PLC run
 * signal loads the first work order's batch formula, writes metering flags to each auto-discharge
 * scale that has a downloaded section, and starts the mixer process. Discharge calls and metering
 * completions both go through DischargeJudge, which releases the lowest unfinished section only
 * when every scale holding it is in Discharge state. Each scale's discharge completion records
 * weights and re-arms metering where sections remain; once section AutoScaleStep is done on all
 * scales, FeedingSelectQueue is cleared and the handshake runs. OnDischargeComplete then totals
 * the batch and starts the next batch or process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Serialization;
using AutoScale.Model;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.PropertyUI;
using Common;
using AutoScale.Model.AWS;
using AutoScale.Model.XML;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// Machine variant built on CustomTemplate. It shares listWorkOrders, CurrentWorkOrder,
    /// FeedingSelectQueue, AutoScaleStep, arrLogLines and the RealTimeValue notifiers with the base
    /// class. Most overrides run the base handling first and then add this machine's
    /// section-by-section discharge logic. Nearly every method catches its own exceptions and only
    /// logs them, so a failure stops that step without an error reaching the caller.
    /// </summary>
    public class SSMachine : CustomTemplate
    {
        static SSMachine()
        {
            // Points the WPF default style key at CustomTemplate, so this control picks up the
            // template's theme style and needs no style of its own.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SSMachine), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }

        #region 系统状态更新
        /// <summary>
        /// 开始加工
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                base.OnPLCRunning();
                // With no work order loaded there is nothing to run, so the system-ready signal is
                // dropped instead.
                if (listWorkOrders.Count > 0)
                {
                    bool DoMetering = false;
                    // Loads the current batch formula for the first order's line. Only a true
                    // result starts metering and the mixer process; false leaves the machine IDLE
                    // and turns system-ready off.
                    bool Result = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                    if (Result)
                    {
                        DoMetering = true;
                        BatchStartMetering();//开始批次计量
                    }

                    if (DoMetering)
                    {
                        try
                        {
                            // The Running state and the work-order update are only reached after
                            // metering has been started, so the order is never shown as running
                            // without a loaded batch formula.
                            MState = RunningState.RUNNING;
                            OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel()
                            {
                                OrderState = (int)WorkOrder.Running,
                                WorkOrderNo = listWorkOrders[0].WorkOrderNo
                            });
                            // Starts the process engine on the steps that OnGetWorkOrder attached
                            // to the first order.
                            OnMixerProcessRun();//加工工艺处理
                        }
                        catch (Exception e)
                        {
                            // This inner catch logs to the metering log, so a failed state update
                            // or process start does not fall through to the outer application-log
                            // handler.
                            Log.GetIns().WriteErrorLog(e, Log.LogType.MeteringMachine);
                        }
                    }
                    else
                    {
                        MState = RunningState.IDLE;
                        OnSystemReadyOFF();
                    }
                }
                else
                {
                    // The same ready-OFF path as a failed formula load, taken when the work-order
                    // list is empty.
                    OnSystemReadyOFF();
                }
            }
            catch (Exception e)
            {
               Log.GetIns().WriteErrorLog(e, Log.LogType.Application); 
            }
        }

        /// <summary>
        /// 更新工单
        /// </summary>
        protected override void OnGetWorkOrder(string[] strLineNo)
        {
            try
            {
                base.OnGetWorkOrder(strLineNo);
                if (listWorkOrders.Count > 0)
                {
                    // Fetches mixer process steps for all loaded order numbers in one query. Only
                    // table 0 is used, and it is attached to the first order alone, because that
                    // is the order the process engine runs.
                    DataSet ds = b_Process.GetWorkOrderMixerProcess(listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray());
                    if (ds.Tables.Count > 0)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            listWorkOrders[0].listMixerProcessModels = chMixerProcessModel.ConvertToList(ds.Tables[0]);//更新工艺列表到第一个工单
                            // Rebuilds the process panel as soon as the steps are attached, so the
                            // panel always reflects the newest order list.
                            UpdateWorkProcessDetail();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }

        /// <summary>
        /// Copies the first work order's batch counters and process steps into
        /// RealTimeValue.processNotify for display and execution. It indexes listWorkOrders[0]
        /// directly; with an empty list the resulting exception is only logged and processNotify
        /// keeps its old contents.
        /// </summary>
        protected virtual void UpdateWorkProcessDetail()
        {
            try
            {
                if (listWorkOrders[0].listMixerProcessModels != null)
                {
                    // The word-code group named "ProcessConfigTable" holds the localized step
                    // texts. It may be absent; then each step's ProcessMassage is simply left
                    // unset.
                    WordCodeGroupModel gProcessConfigTable = LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();//获取工艺配置表对象
                    RealTimeValue.processNotify.WorkOrderNo = listWorkOrders[0].WorkOrderNo;//当前工单设置为工艺引擎执行的工单
                    RealTimeValue.processNotify.CurrentBatch = listWorkOrders[0].CurrentProcessBatch;//当前批次
                    RealTimeValue.processNotify.Batch = listWorkOrders[0].Batch;
                    RealTimeValue.processNotify.FinishBatch = listWorkOrders[0].FinishBatch;
                    RealTimeValue.processNotify.FormulaNo = listWorkOrders[0].FormulaNo;
                    // A fresh list is assigned before filling it, so repeated calls replace the
                    // step list rather than appending duplicates.
                    RealTimeValue.processNotify.listWorkOrderProcessDetails = new List<AutoWeighingSystem.Business.PropertyUI.WorkOrderProcessNotify>();//初始化工单工艺详细

                    foreach (MixerProcessModel processModel in listWorkOrders[0].listMixerProcessModels)
                    {
                        WorkOrderProcessNotify DetailNotify = new WorkOrderProcessNotify();
                        DetailNotify.Condition = processModel.Condition;
                        DetailNotify.ConfigCode = processModel.ConfigCode;
                        DetailNotify.DownTime = processModel.DownTime;
                        DetailNotify.MixingTime = processModel.MixingTime;
                        DetailNotify.Pressure = processModel.Pressure;
                        // Every step starts as ProcessContinue, both as the enum here and as its
                        // int value in ProcessState below.
                        DetailNotify.processExecute = ProcessExecute.ProcessContinue;
                        if (gProcessConfigTable != null)
                        {
                            // WordCode is a comma-separated list of control names. Entries whose
                            // ControlName is in that list and whose LanguageCode equals the
                            // current UI culture name are joined with "/". For example, WordCode
                            // "A,B" with matching texts "x" and "y" gives "x/y"; with no match the
                            // result is an empty string.
                            DetailNotify.ProcessMassage = String.Join("/", gProcessConfigTable.ListWordCodeModels.Where((code) => (processModel.WordCode.Split(new char[] { ',' }).Contains(code.ControlName)) && (code.LanguageCode == System.Threading.Thread.CurrentThread.CurrentUICulture.Name)).Select<WordCodeModel,string>((code)=>code.LanguageText));
                        }
                        DetailNotify.ProcessState = (int)AutoWeighingSystem.Business.PropertyUI.ProcessExecute.ProcessContinue;
                        DetailNotify.SN = processModel.SN;
                        DetailNotify.Speed = processModel.Speed;
                        DetailNotify.StepNo = processModel.StepNo;
                        DetailNotify.Temperature = processModel.Temperature;
                        DetailNotify.TippingBucketTime = processModel.TippingBucketTime;
                        DetailNotify.Type = processModel.Type;
                        DetailNotify.UpTime = processModel.UpTime;
                        DetailNotify.WorkOrderNo = processModel.WorkOrderNo;
                        RealTimeValue.processNotify.listWorkOrderProcessDetails.Add(DetailNotify);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }

        /// <summary>
        /// 响应叫料
        /// </summary>
        protected override void OnCallA()
        {
            // The base handler runs outside the try block, so exceptions it throws are not logged
            // here.
            base.OnCallA();
            try
            {
                // A call that arrives while the main scale is already discharging is logged and
                // ignored; nothing is queued for it.
                if (RealTimeValue.lightsNotify.ADischarge)
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("启动主磅叫料讯号时，主磅正在排料中");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeMachine);
                    return;
                }
                int Step = 0;
                // Local mode: only the first call from a line is accepted. The line is queued and
                // discharge starts only when DischargeJudge allows it. If the judge refuses, the
                // line is not queued, so a repeated call from it is judged again.
                if (RealTimeValue.systemParametersNotify.MainLocal)
                {
                    // strLineNo[0] is the key the queue uses; a call with no line number does
                    // nothing.
                    if ((strLineNo.Length > 0) && (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0])))
                    {
                        Step = 0;
                        if (DischargeJudge(out Step))
                        {
                            this.AutoScaleStep = Step;
                            FeedingSelectQueue.Add(new CallSelectModel()
                                {
                                    LineNo = strLineNo[0]
                                });
                            MainSacleDischarge(this.AutoScaleStep);//执行当区段配方
                        }
                    }
                }
                else if (RealTimeValue.systemParametersNotify.MainRemote)
                {
                    if (strLineNo.Length > 0)
                    {
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            FeedingSelectQueue.Add(new CallSelectModel()
                                {
                                    LineNo = strLineNo[0]
                                });
                        }
                        if ((RealTimeValue.processNotify.CurrentProcess.Type == (int)Process.MainBatching) || (RealTimeValue.processNotify.CurrentProcess.Type == (int)Process.MainWeigh))
                        {
                            Step = 0;
                            if (DischargeJudge(out Step))
                            {
                                // AutoScaleStep records which section is being discharged;
                                // ScaleDischargeCompleteJudge later checks completion against this
                                // value.
                                this.AutoScaleStep = Step;
                                MainSacleDischarge(this.AutoScaleStep);//执行当区段配方
                            }
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }
        
        /// <summary>
        /// 响应计量讯号
        /// </summary>
        protected override void OnCallB()
        {
            // No machine-specific handling; the metering call is left entirely to the base class.
            base.OnCallB();
        }
        #endregion

        #region 进料系统
        protected override void OnScaleMeteringComplete(string ScaleType)
        {
            try
            {
                base.OnScaleMeteringComplete(ScaleType);
                // Each scale's metering completion re-tests discharge, so the section starts once
                // the last scale holding it becomes ready and a call is queued.
                MeteringCompleteDischargeJudge();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }

        /// <summary>
        /// 计量完成排料判断
        /// </summary>
        protected virtual void MeteringCompleteDischargeJudge()
        {
            try
            {
                // Discharge is only considered while a main batching or main weighing process is
                // current; in any other process a metering completion changes nothing here.
                if ((RealTimeValue.processNotify.CurrentProcess.Type == (int)Process.MainBatching) || (RealTimeValue.processNotify.CurrentProcess.Type == (int)Process.MainWeigh))
                {
                    int Step = 0;
                    if (DischargeJudge(out Step))
                    {
                        // AutoScaleStep is updated even when no call is queued, so the completion
                        // check later refers to the section that was judged ready.
                        this.AutoScaleStep = Step;

                        // A queued call is required before discharging. Without one, the PLC gets
                        // the ADischargeReady signal instead, sent only if it is not already on,
                        // so the signal is not raised twice.
                        if (FeedingSelectQueue.Count > 0)
                        {
                            MainSacleDischarge(this.AutoScaleStep);//执行当区段配方
                        }
                        else
                        {
                            arrLogLines = new ArrayList();
                            arrLogLines.Add("没有排料讯号");
                            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeMachine);
                            if (!RealTimeValue.lightsNotify.ADischargeReady)
                            {
                                OnADischargeReadyON();//向PLC发送计量配方下载完成讯号(主磅排料就绪讯号)
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }

        /// <summary>
        /// 主磅排料
        /// </summary>
        protected virtual void MainSacleDischarge(int Step)
        {
            // For each auto-discharge scale formula that has a section numbered Step, starts a
            // background worker. The worker waits that section's Interval in seconds and then
            // writes discharge flag "0" to the scale chosen by FormulaType: "1" HostScale, "2"
            // DeputyScale, "3" LiquidScale. Other types are skipped.
            try
            {
                foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (item.listSectionFormulas != null)
                    {
                        // A scale with no section numbered Step takes no part in this discharge.
                        SectionFormulaModel itemSf = item.listSectionFormulas.Where(sec=>sec.Section == Step).FirstOrDefault();
                        if (itemSf != null)
                        {
                            switch (item.FormulaType)
                            {
                                case "1":
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            // Interval is in seconds. For example, Interval 3
                                            // sleeps 3000 ms on the worker thread, so the UI
                                            // thread is not blocked while waiting.
                                            Thread.Sleep(itemSf.Interval * 1000);
                                            this.arrLogLines = new ArrayList();
                                            this.arrLogLines.Add("主磅排料启动,开始写入排料旗标");
                                            HostScale.DischargeFlag("0");
                                            Log.GetIns().WriteReadmeLog(this.arrLogLines, Log.LogType.DischargeMachine, "1");
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                case "2":
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            Thread.Sleep(itemSf.Interval * 1000);
                                            this.arrLogLines = new ArrayList();
                                            this.arrLogLines.Add("副磅排料启动,开始写入排料旗标");
                                            DeputyScale.DischargeFlag("0");
                                            Log.GetIns().WriteReadmeLog(this.arrLogLines, Log.LogType.DischargeMachine, "2");
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                case "3":
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            Thread.Sleep(itemSf.Interval * 1000);
                                            this.arrLogLines = new ArrayList();
                                            this.arrLogLines.Add("液磅排料启动,开始写入排料旗标");
                                            LiquidScale.DischargeFlag("0");
                                            Log.GetIns().WriteReadmeLog(this.arrLogLines, Log.LogType.DischargeMachine, "3");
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
                // ADischarge is switched on as soon as the workers are scheduled, before any
                // delayed flag has been written. Because the method returns right away, OnCallA
                // already sees the scale as discharging.
                if (!RealTimeValue.lightsNotify.ADischarge)
                {
                    OnADischargeON();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }

        /// <summary>
        /// 排料判断
        /// </summary>
        /// <returns></returns>
        protected virtual bool DischargeJudge(out int Step)
        {
            bool Result = true;
            int mSection = 0;
            try
            {
                // Stays true until the first formula with an unfinished section seeds mSection, so
                // the minimum is not compared against the initial 0.
                bool isFirstSection = true;
                foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (item.listSectionFormulas != null)
                    {
                        if (isFirstSection)
                        {
                            if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                            {
                                mSection = item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Min(s => s.Section);
                                isFirstSection = false;
                            }
                        }
                        else
                        {
                            if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                            {
                                int tempMSection = item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Min(s => s.Section);
                                if (tempMSection < mSection)//计量区段取最小的区段
                                {
                                    mSection = tempMSection;
                                }
                            }
                        }
                    }
                }
                // When nothing is unfinished, this check is skipped. Result is still true, but
                // mSection stays 0 and the zero test below turns it false.
                if (!isFirstSection)
                {
                    foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                    {
                        if (item.listSectionFormulas != null)
                        {
                            SectionFormulaModel itemSec = item.listSectionFormulas.Where(sec => sec.Section == mSection).FirstOrDefault();
                            if (itemSec != null)
                            {
                                // Formulas that lack this section do not block discharge; only
                                // formulas that hold the section and are not yet in Discharge
                                // state do.
                                if (itemSec.meteringState != MeteringStateEnum.Discharge)
                                {
                                    Result = false;
                                }
                            }
                        }
                    }
                }
                Step = mSection;
                if (mSection == 0)
                {
                    Result = false;
                }
                return Result;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
                // On an exception the caller gets false together with whatever section had been
                // found so far.
                Step = mSection;
                return false;
            }
        }

        protected override void OnScaleDischargeComplete(string ScaleType)
        {
            try
            {
                base.OnScaleDischargeComplete(ScaleType);
                // Handles this scale's finished section first; that handler then runs the
                // completion checks.
                ScaleDischargeComplete(ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }

        /// <summary>
        /// Marks the section this scale has just discharged as complete and stores its weighing
        /// records. The scale formula is found by FormulaType equal to ScaleType, regardless of
        /// ScaleFormulaType.
        /// </summary>
        private void ScaleDischargeComplete(string ScaleType)
        {
            try
            {
                ScaleFormulaModel ScaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                if (ScaleFormula != null)
                {
                    // The first section still in Discharge state is taken as the one just
                    // finished. If none is found, nothing is recorded, but the log and the
                    // completion judge below still run.
                    SectionFormulaModel item = ScaleFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).FirstOrDefault();
                    if (item != null)
                    {
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("单段排料完成");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeMachine, ScaleType);
                        // The state is switched before records are built, so later DischargeJudge
                        // and completion checks already treat this section as done.
                        item.meteringState = MeteringStateEnum.DischargeComplete;//区段状态设置为排料完成

                        List<WeighingRecordModel> weightRecords = new List<WeighingRecordModel>();
                        foreach (FormulaDetailModel detail in item.listFormulaDetails)
                        {
                            // Details with an actual value of zero or less produce no record.
                            if (detail.ActualValue > 0)
                            {
                                WeighingRecordModel WeightRecord = new WeighingRecordModel();
                                WeightRecord.WorkOrderNo = detail.WorkOrderNo;
                                WeightRecord.WeighingValue = detail.ActualValue;
                                // Stored area number is one higher than the detail's AreaNo; for
                                // example, AreaNo 0 is stored as 1.
                                WeightRecord.AreaNo = detail.AreaNo + 1;
                                WeightRecord.Batch = CurrentWorkOrder.CurrentBatch;
                                WeightRecord.BucketNo = detail.BarrelNo;
                                WeightRecord.ChannelNo = detail.ConduitNoSort;
                                WeightRecord.MaterialNo = detail.MaterialNo;
                                WeightRecord.ScaleNo = ScaleType;
                                WeightRecord.StepNo = item.Section;
                                WeightRecord.StartTime = detail.StartTime;
                                WeightRecord.HighSpeedTime = detail.HighSpeedTime;
                                WeightRecord.LowSpeedTime = detail.LowSpeedTime;
                                weightRecords.Add(WeightRecord);
                            }
                        }
                        // All records of the section go in one call, which may be an empty list if
                        // no detail had weight.
                        AddWeighingRecord(weightRecords);
                    }
                }
                arrLogLines = new ArrayList();
                arrLogLines.Add("排料讯号执行完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeMachine, ScaleType);
                // Runs whether or not a discharging section was found, so metering re-arming and
                // the section check always follow a discharge-complete signal.
                ScaleDischargeCompleteJudge(ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application); 
            }
        }

        //单磅排料完成后判断
        private void ScaleDischargeCompleteJudge(string ScaleType)
        {
            try
            {
                // Re-arms this scale's metering first, so its next downloaded section starts
                // weighing before the section-wide check below.
                ScaleDischargeCompleteNextMetering(ScaleType);//计量下一个区段配方 
                bool isALLScaleFormulaComplete = true;
                foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    // Only section AutoScaleStep is checked. Other sections may still be pending
                    // on any scale without blocking the handshake for the current one.
                    if (item.listSectionFormulas.Where(sms => (sms.Section == AutoScaleStep) && (sms.meteringState != MeteringStateEnum.DischargeComplete)).Count() > 0)
                    {
                        isALLScaleFormulaComplete = false;
                        break;
                    }
                }
                if (isALLScaleFormulaComplete)
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("一段排料完成");
                    arrLogLines.Add("执行排料完成交握讯号");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeMachine);
                    // Clearing the queue means the next section needs a fresh call before
                    // MeteringCompleteDischargeJudge will discharge it.
                    FeedingSelectQueue.Clear();
                    OnDischargeCompleteRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }

        //单磅排料完成后计量下一个区段
        private void ScaleDischargeCompleteNextMetering(string ScaleType)
        {
            try
            {
                ScaleFormulaModel ScaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                if (ScaleFormula != null)
                {
                    // Metering flag "1" is written only when this scale still has a section in
                    // DownloadFormula. Unlike BatchStartMetering, this path writes no log and does
                    // not call OnAMeteringON.
                    if (ScaleFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                    {
                        switch (ScaleType)
                        {
                            case "1":
                                HostScale.MeteringFlag("1");
                                break;

                            case "2":
                                DeputyScale.MeteringFlag("1");
                                break;
                            case "3":
                                LiquidScale.MeteringFlag("1");
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }

        //全称排料完成
        protected virtual void ALLScaleDischargeComplete(bool disChargeComplete)
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("本地排料完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeMachine);

                decimal BachWeight = 0;
                bool isAllScaleDischargeComplete = true;
                foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    // Stops at the first formula with unfinished sections. The partial weight
                    // total is then unused, because everything below needs all formulas complete.
                    if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                    {
                        isAllScaleDischargeComplete = false;
                        break;
                    }
                    foreach (SectionFormulaModel sec in item.listSectionFormulas)
                    {
                        // Batch weight is the sum of every detail's actual value; for example,
                        // sections totalling 10.5 and 4.5 give 15.0.
                        BachWeight += sec.listFormulaDetails.Sum(av => av.ActualValue);//批称量 由details的实际值得到
                    }
                }
                if (isAllScaleDischargeComplete)
                {
                    //添加批次完成模型
                    WorkOrderCompletionModel completionModel = new WorkOrderCompletionModel();
                    completionModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    completionModel.Batch = CurrentWorkOrder.CurrentBatch;
                    completionModel.BatchWeight = BachWeight;
                    AddWorkOrderCompletion(completionModel);
                    //更新工单批次

                    if (listWorkOrders.Count > 0)
                    {
                        try
                        {
                            // Persists the finished batch number. A database failure is only
                            // logged and does not stop the in-memory update below.
                            bool bl_Update = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel()
                            {
                                FinishBatchNum=CurrentWorkOrder.CurrentBatch,
                                WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                            });
                        }
                        catch (Exception ex) {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.MeteringMachine); 
                        }
                        
                        // Keeps the first order's batch counter in step with CurrentWorkOrder,
                        // since UpdateCurrentBatchFormula is called with that order's line.
                        listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;
                        
                    }

                    // FinishBatch at or below CurrentBatch ends the order. The state is
                    // NormalComplete when FinishBatch has reached Batch or the order is flagged
                    // complete, otherwise Suspend. Example: Batch 10, FinishBatch 5, CurrentBatch
                    // 5, isComplete false gives Suspend.
                    if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)//该工单全部工艺完成，结束工单
                    {
                        try
                        {
                            OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel()
                            {
                                OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? (int)WorkOrder.NormalComplete : CurrentWorkOrder.isComplete ? (int)WorkOrder.NormalComplete : (int)WorkOrder.Suspend,
                                WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                            });
                        }
                        catch (Exception ex) {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.MeteringMachine); 
                        }
                        if (disChargeComplete)
                        {
                            OnUpdateProcessStateAndNextProcess();//更新工艺状态并开始下一个工艺
                        }
                    }
                    else
                    {
                        if (disChargeComplete)
                        {
                            OnUpdateProcessStateAndNextProcess();//更新工艺状态并开始下一个工艺
                        }
                        // More batches remain: the next batch formula is loaded and metering
                        // starts only if that load succeeds.
                        if (listWorkOrders.Count > 0)
                        {
                            bool Result = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                            if (Result)
                            {
                                BatchStartMetering();//开始批次计量
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }

        //全称排料完成
        protected virtual void OnALLScaleDischargeComplete()
        {
            try
            {
                decimal BachWeight = 0;
                bool isAllScaleDischargeComplete = true;
                foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                    {
                        isAllScaleDischargeComplete = false;
                        break;
                    }
                    foreach (SectionFormulaModel sec in item.listSectionFormulas)
                    {
                        BachWeight += sec.listFormulaDetails.Sum(av => av.ActualValue);
                    }
                }
                if (isAllScaleDischargeComplete)
                {
                    //添加批次完成模型
                    WorkOrderCompletionModel completionModel = new WorkOrderCompletionModel();
                    completionModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    completionModel.Batch = CurrentWorkOrder.CurrentBatch;
                    completionModel.BatchWeight = BachWeight;
                    AddWorkOrderCompletion(completionModel);
                    //更新工单批次

                    if (listWorkOrders.Count > 0)
                    {
                        try
                        {
                            bool bl_Update = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel()
                            {
                                 FinishBatchNum=CurrentWorkOrder.CurrentBatch,
                                WorkOrderNo=CurrentWorkOrder.WorkOrderNo
                            });
                        }
                        catch (Exception ex) {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.MeteringMachine); 
                        }
                        
                        listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;
                    }
                    // The process is advanced before the next batch formula is loaded.
                    OnUpdateProcessStateAndNextProcess();//更新工艺状态并开始下一个工艺
                    if (CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            bool Result = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                            if (Result)
                            {
                                BatchStartMetering();//开始批次计量
                            }
                        }
                    }
                }
                else
                {
                    // Even with sections still unfinished, the process is advanced so the
                    // handshake does not stall the process engine.
                    OnUpdateProcessStateAndNextProcess();
                }
                // Both discharge lights are turned off only if they are on, and the queue is
                // cleared, so the next batch starts with no pending calls.
                if (RealTimeValue.lightsNotify.ADischarge)
                {
                    OnADischargeOFF();
                }
                if (RealTimeValue.lightsNotify.ADischargeReady)
                {
                    OnADischargeReadyOFF();
                }
                FeedingSelectQueue.Clear();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }

        /// <summary>
        /// 排料完成讯号执行完成后执行获取下一个工艺配方并开始工艺
        /// </summary>
        protected override void OnDischargeComplete()
        {
            try
            {
                base.OnDischargeComplete();
                this.arrLogLines = new ArrayList();
                this.arrLogLines.Add("本地排料完成交握讯号完成，执行下一个工艺");
                Log.GetIns().WriteReadmeLog(this.arrLogLines, Log.LogType.DischargeMachine);
                // Completes the batch only after the PLC acknowledges the discharge-complete
                // handshake.
                OnALLScaleDischargeComplete();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }

        /// <summary>
        /// 清机
        /// </summary>
        protected override void OnSystemReset()
        {
            // Base reset runs outside the try block. The queue is then cleared and Dispose is
            // called on the three scale real-time values, the production notifier and the current
            // work order.
            base.OnSystemReset();
            try
            {
                FeedingSelectQueue.Clear();
                RealTimeValue.HostRealTimeValue.Dispose();
                RealTimeValue.DeputyRealTimeValue.Dispose();
                RealTimeValue.LiquidRealTimeValue.Dispose();
                RealTimeValue.currentProductionNotify.Dispose();
                CurrentWorkOrder.Dispose();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application); 
            }
        }

        /// <summary>
        /// 更新工单批次
        /// </summary>
        /// <param name="strWorkOrderNO"></param>
        /// <param name="Batch"></param>
        /// <param name="isComplete"></param>
        /// <returns></returns>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            try
            {
                AutoWeighingSystem.Business.CustomModel.WorkOrderModel model;
                model = this.listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();

                if (model != null)
                {
                    if (CurrentWorkOrder.WorkOrderNo != strWorkOrderNO)
                    {
                        return false;
                    }
                    model.FinishBatch = Batch;
                    model.isComplete = isComplete;
                    CurrentWorkOrder.isComplete = isComplete;
                    CurrentWorkOrder.FinishBatch = Batch;
                    RealTimeValue.currentProductionNotify.Batch = Batch;
                    // The process panel is updated only when it is showing this same order.
                    if (RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                    {
                        RealTimeValue.processNotify.Batch = Batch;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 开始计量
        /// </summary>
        protected virtual void BatchStartMetering()
        {
            bool DoMetering = false;
            foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
            {
                if ((item.listSectionFormulas != null) && (item.listSectionFormulas.Where(ms => ms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0))
                {
                    switch (item.FormulaType)
                    {
                        case "1":
                            {
                                DoMetering = true;
                                this.arrLogLines = new ArrayList();
                                this.arrLogLines.Add("主磅计量旗标 1(通知PLC下载新的配方)");
                                this.arrLogLines.Add("开始写入计量旗标");
                                Log.GetIns().WriteReadmeLog(this.arrLogLines, Log.LogType.DischargeMachine, "1");
                                HostScale.MeteringFlag("1");
                            }
                            break;

                        case "2":
                            {
                                DoMetering = true;
                                this.arrLogLines = new ArrayList();
                                this.arrLogLines.Add("副磅计量旗标 1(通知PLC下载新的配方)");
                                this.arrLogLines.Add("开始写入计量旗标");
                                Log.GetIns().WriteReadmeLog(this.arrLogLines, Log.LogType.DischargeMachine, "2");
                                DeputyScale.MeteringFlag("1");
                            }
                            break;
                        case "3":
                            {
                                DoMetering = true;
                                this.arrLogLines = new ArrayList();
                                this.arrLogLines.Add("液磅计量旗标 1(通知PLC下载新的配方)");
                                this.arrLogLines.Add("开始写入计量旗标");
                                Log.GetIns().WriteReadmeLog(this.arrLogLines, Log.LogType.DischargeMachine, "3");
                                LiquidScale.MeteringFlag("1");
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            // OnAMeteringON is sent only if at least one scale flag was written; with nothing
            // downloaded, the PLC is not told to meter.
            if (!DoMetering)
            {
                return;
            }
            OnAMeteringON();
        } 
        #endregion

        #region 加工流程
        /// <summary>
        /// 工艺运行
        /// </summary>
        protected override void OnMixerProcessRun()
        {
            base.OnMixerProcessRun();
        }

        /// <summary>
        /// 工艺运行完成
        /// </summary>
        protected override void OnMixerProcessRunComplete()
        {
            try
            {
                // Reacts to the current process type finishing. RubberBatching only logs.
                // MainBatching and MainWeigh try to discharge in remote or local mode, and do
                // nothing when neither mode is set. The listed mixing types advance to the next
                // process at once, and any other type does nothing.
                switch (RealTimeValue.processNotify.CurrentProcess.Type)
                {
                    case (int)Process.RubberBatching:
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("胶料工艺执行中，开始执行胶料排料动作,SS");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeMachine, "process");
                        break;

                    case (int)Process.MainBatching:
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("主磅工艺执行中，开始执行主磅排料动作");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeMachine, "process");
                        if (RealTimeValue.systemParametersNotify.MainRemote)
                        {
                            MeteringCompleteDischargeJudge();//判断是否能开始排料
                        }
                        else if (RealTimeValue.systemParametersNotify.MainLocal)
                        {
                            MeteringCompleteDischargeJudge();//判断是否能开始排料
                        }
                        break;
                    case (int)Process.MainWeigh:
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("主磅工艺执行中，开始执行主磅排料动作");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.DischargeMachine, "process");
                        if (RealTimeValue.systemParametersNotify.MainRemote)
                        {
                            MeteringCompleteDischargeJudge();//判断是否能开始排料
                        }
                        else if (RealTimeValue.systemParametersNotify.MainLocal)
                        {
                            MeteringCompleteDischargeJudge();//判断是否能开始排料
                        }
                        break;
                    case (int)Process.RubberBatching_Decrease:
                    case (int)Process.GiveAid:
                    case (int)Process.Cleaner:
                    case (int)Process.Jog:
                    case (int)Process.DryMixing:
                    case (int)Process.RubberCutting:
                    case (int)Process.WetMixing:
                        //更新工艺状态，下一个工艺开始
                        OnUpdateProcessStateAndNextProcess();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }
        /// <summary>
        /// 工艺结束
        /// </summary>
        protected override void OnMixerProcessEnd()
        {
            try
            {
                base.OnMixerProcessEnd();
                bool Result = false;
                // The order ends when FinishBatch is not greater than CurrentBatch; otherwise the
                // process list is cleared and run again for the next batch.
                if (!(CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch))
                {
                    Result = true;
                }
                if (Result)
                {
                    try
                    {
                        // Same final-state rule as the batch-end handler: NormalComplete if
                        // FinishBatch has reached Batch or the order is flagged complete,
                        // otherwise Suspend.
                        OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel()
                        {
                            OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? (int)WorkOrder.NormalComplete : CurrentWorkOrder.isComplete ? (int)WorkOrder.NormalComplete : (int)WorkOrder.Suspend,
                            WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                        });
                    }
                    catch (Exception ex) {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.MeteringMachine); 
                    }
                    this.arrLogLines = new ArrayList();
                    this.arrLogLines.Add("PC Ready 讯号 OFF 启动");
                    Log.GetIns().WriteReadmeLog(this.arrLogLines, Log.LogType.DischargeMachine);
                    // processNotify.Dispose is called before system-ready goes OFF, so the display
                    // is reset before the PLC sees the line stop.
                    RealTimeValue.processNotify.Dispose();
                    OnSystemReadyOFF();
                }
                else
                {
                    RealTimeValue.processNotify.ClearProcess();
                    // ClearProcess comes first, so the rerun starts from the beginning of the step
                    // list instead of resuming the finished one.
                    OnMixerProcessRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Application);
            }
        }

        /// <summary>
        /// 更新工艺执行状态,并启动下一个工艺执行
        /// </summary>
        protected override void OnUpdateProcessStateAndNextProcess()
        {
            // No machine-specific handling; the base class updates the step state and starts the
            // next process.
            base.OnUpdateProcessStateAndNextProcess();
        }
        #endregion
    }
}
