/*
 * Runs a multi-scale weighing station. On top of the MasterMulti base it adds a rubber scale
 * (RubberStation), middle discharge coordinated across the host, deputy and liquid scales, and a
 * per-batch sequence of mixer process steps. ON_ChildConstructors has to run before the rest,
 * because the other methods use the rubberScale and ProcessStep it creates and the event handlers
 * it subscribes. When the PLC reports running, ON_PLCRunning loads the batch formula and starts
 * metering; if a rubber scale is configured, it also starts the first rubber section and the
 * process sequence. Scale completion events then move rubber sections through DownloadFormula,
 * Metering, Discharge and MiddleDischarge, and close each batch when every scale has finished
 * middle discharge. Shared state lives in SystemClass.RealTimeValue: processNotify holds the step
 * list, whose ProcessState moves from 0 to 10 to 20; currentRubberNotify holds the rubber section
 * and batch; lightsNotify holds the discharge lights.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using AutoScale.Common;
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.Scales;
using Common;
using Common.Json;
using DeviceService.Device;
using DeviceService.Device.Delta;
using DeviceService.Device.OMRON;
using LEDDeviceService;

#endregion

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// Station control for a multi-scale line with an extra rubber scale. It inherits work order,
    /// scale and signal handling from MasterMulti and overrides its hooks to add rubber section
    /// sequencing, cross-scale middle discharge and mixer process steps.
    /// </summary>
    public class MasterMultiRubber : MasterMulti
    {

        /// <summary>
        /// Points DefaultStyleKey at the CustomTemplate type, so WPF looks up this control's
        /// default style under that key instead of under MasterMultiRubber. A static constructor
        /// runs once, before the first instance is created.
        /// </summary>
        static MasterMultiRubber()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MasterMultiRubber), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }

        /// <summary>
        /// Scratch list for debug log lines. Every log site assigns a fresh ArrayList before adding
        /// text, including the delayed BackgroundWorker delegates in MainSacleMiddleDischarge.
        /// </summary>
        private ArrayList arrLog;
        /// <summary>
        /// Signal and formula names handed to RubberStation; built once in ON_ChildConstructors.
        /// </summary>
        private ScaleGroupParam RubberScaleParam;
        /// <summary>
        /// Rubber scale driver whose completion events drive the rubber section handlers below. It
        /// is null until ON_ChildConstructors runs.
        /// </summary>
        private RubberStation rubberScale;

        /// <summary>
        /// Rubber sections of the current batch, each tracked by rubberMeteringState. The same list
        /// reference is passed to the RubberStation constructor. The handlers here change states in
        /// place, clear the list, or remove its MiddleDischarge entries.
        /// </summary>
        private List<SectionFormula> listRubberSectionFormulaModels;

        /// <summary>
        /// Calls the base hook first and then creates the step runner and keeps the rubber section
        /// list. It builds the rubber signal names and a RubberStation from the CurrentWorkOrder as
        /// it stands at this moment, and subscribes each RubberStation event handled in this class.
        /// </summary>
        protected override void ON_ChildConstructors(DeviceService.Device.DeviceService deviceService, List<SectionFormula> listRubberSectionFormulaModels)
        {
            base.ON_ChildConstructors(deviceService, listRubberSectionFormulaModels);

            // ProcessStepControlled raises ProcessComplete directly from ProcessRun, so with this
            // subscription every ProcessRun call ends inside ProcessStep_ProcessComplete.
            ProcessStep = new ProcessStepControlled();
            ProcessStep.ProcessComplete += ProcessStep_ProcessComplete;

            this.listRubberSectionFormulaModels = listRubberSectionFormulaModels;

            // ScaleType is "0" here, distinct from the "1", "2" and "3" that the switches below
            // use for the host, deputy and liquid scales; RealTime is left empty.
            RubberScaleParam = new ScaleGroupParam()
            {
                ConduitNo = "RubberConduitNo",
                DischargeStart = "RubberDischargeStart",
                DownLoadFormula = "RubberDownLoadFormula",
                Fromula = "Formula_Rubber",
                FunctionFlag = "RubberFunctionFlag",
                GetWeighings = "RubberGetWeighings",
                Measurement = "RubberMeasurement",
                MeasurementConduitNo = "RubberMeasurementConduitNo",
                MeteringStart = "RubberMeteringStart",
                MiddleCheck = "RubberMiddleCheck",
                MiddleDischargeStart = "RubberMiddleDischargeStart",
                RealTime = "",
                ScaleType = "0",
                UploadWeighings = "RubberUploadWeighings",
            };

            // Eight events are wired: auto, call, metering, discharge, middle discharge and manual
            // completion, plus the two weighing record events.
            rubberScale = new RubberStation(RubberScaleParam, deviceService, this.CurrentWorkOrder, this.listRubberSectionFormulaModels);
            rubberScale.AutoComplete += rubberScale_AutoComplete;
            rubberScale.CallComplete += rubberScale_CallComplete;
            rubberScale.MeteringComplete += rubberScale_MeteringComplete;
            rubberScale.DischargeComplete += rubberScale_DischargeComplete;
            rubberScale.WeighingRecord += rubberScale_WeighingRecord;
            rubberScale.ScaleWeighingRecordBarcode += rubberScale_ScaleWeighingRecordBarcode;
            rubberScale.MiddleDischargeComplete += rubberScale_MiddleDischargeComplete;
            rubberScale.ManualComplete += rubberScale_ManualComplete;
        }

        /// <summary>
        /// Starts the station when the PLC reports running. With no queued work order, system ready
        /// is dropped. If the first order's batch formula cannot be loaded, the station goes IDLE
        /// and system ready is dropped. Otherwise the order is marked state 2, batch metering
        /// starts, the rubber sequence and process start if configured, and the state becomes
        /// RUNNING.
        /// </summary>
        protected override void ON_PLCRunning()
        {
            if (listWorkOrders.Count > 0)
            {
                // The formula is loaded for the line of the first queued order only; later orders
                // in listWorkOrders are not touched here.
                bool isSuccess = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                if (isSuccess)
                {
                    try
                    {
                        // A failure while writing state 2 is logged as a database error and does
                        // not stop start-up; metering still begins.
                        ON_UpdateWorkOrderState(new WorkOrderModel() { OrderState = 2, WorkOrderNo = listWorkOrders[0].WorkOrderNo });
                    }
                    catch (Exception ex1)
                    {
                        Log.GetIns().WriteErrorLog(ex1, Log.LogType.DataBase);
                    }

                    BatchStartMetering();

                    //判断串联块是否有开启调取。
                    if (SystemClass.SystemSetting.RubberScaleExist)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // Refreshes the rubber section list for the first order before the
                            // state checks below read it.
                            UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }

                        // A waiting rubber section starts only when no section is metering or
                        // discharging. Example: sections {1: Discharge, 2: DownloadFormula} start
                        // nothing here; section 2 is picked up later by
                        // rubberScale_DischargeComplete.
                        if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                        {
                            if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                            {
                                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).Count() == 0)
                                {
                                    // The Count check above guarantees that FirstOrDefault finds a
                                    // section. The section just switched to Metering is published
                                    // as CurrentRubberSection before RubberStation starts
                                    // metering.
                                    listRubberSectionFormulaModels
                                        .Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula)
                                        .FirstOrDefault()
                                        .rubberMeteringState = MeteringState.Metering;
                                    SystemClass.RealTimeValue.currentRubberNotify.CurrentRubberSection =
                                        listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                                    rubberScale.MeteringRun();
                                }
                            }
                        }
                        //工艺流程开启
                        ProcessStartRun();
                    }
                    // RUNNING is set whether or not a rubber scale exists, but the rubber section
                    // start and ProcessStartRun above happen only when it does.
                    MState = RunningState.RUNNING;
                }
                else
                {
                    // The formula load failed, so the station goes idle and drops system ready
                    // instead of starting metering.
                    MState = RunningState.IDLE;
                    ON_SystemReadyOFF();
                }
            }
            else
            {
                ON_SystemReadyOFF();
            }
        }


        /// <summary>
        /// Resets the base station, then disposes the rubber scale and the shared rubber and
        /// process notify objects. All of this sits in one try block, so an exception in an earlier
        /// call skips the later disposals and is only logged.
        /// </summary>
        protected override void ON_Reset()
        {
            try
            {
                base.ON_Reset();

                rubberScale.Dispose();

                SystemClass.RealTimeValue.currentRubberNotify.Dispose();
                SystemClass.RealTimeValue.processNotify.Dispose();
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }

        #region Call

        /// <summary>
        /// Handles an A call. It acts only when the first line number in strLineNo is not already
        /// in FeedingSelectQueue, MiddleDischargeJudge passes, and the current process step equals
        /// the section the judge returned. The line is queued before MiddleStartDischarge runs, so
        /// that method takes its queued branch and starts the scales.
        /// </summary>
        protected override void ON_CallA()
        {
            if (strLineNo.Length > 0)
            {
                //不是工艺叫料,并且有“中间排料”工艺正在进行
                if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                {
                    int step = 0;
                    // Example: if the lowest unfinished section is 2 and the current step is 2,
                    // the call is accepted; if the step is still 1, the call is ignored and
                    // nothing is queued.
                    if (MiddleDischargeJudge(out step))
                    {
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == step)
                        {
                            FeedingSelectQueue.Add(
                                new CallSelect()
                                {
                                    LineNo = strLineNo[0]
                                });
                            MiddleStartDischarge();
                        }
                    }
                }
            }
        }

        #endregion

        #region 中间排料

        /// <summary>
        /// Runs when a scale finishes its middle check. If that scale's formula type still has
        /// sections in DownloadFormula, its metering flag is set to "1". Middle discharge is then
        /// tried for all scales. Example: ScaleType "2" with section 3 still in DownloadFormula
        /// calls DeputyScale.MeteringFlag("1"). No flag is set if the order has no matching formula
        /// type or ScaleType is outside "1" to "3".
        /// </summary>
        protected override void ON_ScaleMiddleCheckComplete(string ScaleType)
        {
            try
            {
                // Finds the formula type matching the reporting scale; the result is null when
                // this order has no formula for that scale.
                ScaleFormulaType scaleFormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();

                if (scaleFormulaType != null)
                {
                    if (scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.DownloadFormula).Count() > 0)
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
                        }
                    }
                }

                // Called even when no flag was set, so a finished middle check can still release
                // middle discharge for the lowest section.
                MiddleStartDischarge();
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 判断中间桶排料条件
        /// </summary>
        /// <returns></returns>
        private bool MiddleDischargeJudge(out int Step)
        {
            // Decides whether the lowest unfinished section can middle-discharge on all
            // AutoDischarge scales. Pass one finds mSection, the smallest section number not yet
            // MiddleDischargeComplete. Pass two requires each scale holding that section number to
            // have it in MiddleDischarge or MoreSectionDischargeWait; scales without it do not
            // block. Example: host {1: complete, 2: MiddleDischarge} and deputy {2: Metering} give
            // Step 2 and false. When no section is unfinished, the result is true with Step 0; on
            // an exception it is false.
            bool bolJudge = true;
            int mSection = 0;
            try
            {

                //找出未完成段数最小的段数
                bool bolStart = true;
                foreach (ScaleFormulaType scaleFormulaType in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    if (scaleFormulaType.listSectionFormulas != null)
                    {
                        // The first scale with unfinished sections seeds mSection and later scales
                        // can only lower it, so scales whose sections are all complete never
                        // affect the result.
                        if (bolStart)
                        {
                            if (scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                            {
                                mSection = scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Min(s => s.Section);

                                bolStart = false;
                            }
                        }
                        else
                        {
                            if (scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                            {
                                int nSection = scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Min(s => s.Section);
                                if (nSection < mSection)
                                {
                                    mSection = nSection;
                                }
                            }

                        }
                    }
                }

                if (!bolStart)
                {
                    foreach (ScaleFormulaType scaleFormulaType in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        if (scaleFormulaType.listSectionFormulas != null)
                        {
                            SectionFormula itemSf = scaleFormulaType.listSectionFormulas.Where(sec => sec.Section == mSection).FirstOrDefault();
                            if (itemSf != null)
                            {
                                // Any other state on that section, such as Metering or Discharge,
                                // blocks middle discharge for every scale.
                                if (itemSf.meteringState != MeteringState.MiddleDischarge && itemSf.meteringState != MeteringState.MoreSectionDischargeWait)
                                {
                                    bolJudge = false;
                                }
                            }
                        }
                    }
                }
                // Step is assigned on both the normal and the exception path because it is an out
                // parameter; callers compare it with the current process step.
                Step = mSection;
                return bolJudge;
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
                Step = mSection;
                return false;
            }
        }

        /// <summary>
        /// 中间桶排料启动
        /// </summary>
        private void MiddleStartDischarge()
        {
            // When MiddleDischargeJudge passes, the returned section is kept in AutoScaleStep;
            // ON_ScaleMiddleDischargeComplete later reads it to tell when the stage is done. With
            // a queued A call, the scales are started. Without one, only the discharge-ready light
            // is raised, and only when the current process step equals that section.
            try
            {
                int Step;
                //判断是否有中间排料
                if (MiddleDischargeJudge(out Step))
                {
                    //手动状态，保存AutoScaleStep，等待自动切换调取中间排料
                    AutoScaleStep = Step;
                    //传入中间排料的A调取，和段数
                    if (FeedingSelectQueue.Count > 0)
                    {
                        // A queued A call means discharge has been requested, so the scales
                        // holding this section are started now.
                        MainSacleMiddleDischarge(AutoScaleStep);
                    }
                    else
                    {
                        //触发只有没有调取且中间排料会生效
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == Step)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("没有排料讯号");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug);
                            // The ready light is switched on only if it is not lit already, so
                            // repeated checks do not resend the signal.
                            if (!SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                            {
                                ON_ADischargeReadyON();
                            }
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 主磅启动中间桶排料
        /// </summary>
        private void MainSacleMiddleDischarge(int Step)
        {
            // Starts middle discharge of section Step on each AutoDischarge scale that has it;
            // FormulaType "1", "2" and "3" map to the host, deputy and liquid scales. Each start
            // runs on its own BackgroundWorker, which first waits the section's Interval in
            // seconds. Example: Interval 3 sleeps 3000 ms before starting that scale. Other
            // FormulaType values start nothing.
            try
            {
                foreach (ScaleFormulaType scaleFormulaType in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    if (scaleFormulaType.listSectionFormulas != null)
                    {
                        // Scales with no section numbered Step are skipped.
                        SectionFormula itemSf = scaleFormulaType.listSectionFormulas.Where(sec => sec.Section == Step).FirstOrDefault();
                        if (itemSf != null)
                        {
                            switch (scaleFormulaType.FormulaType)
                            {
                                case "1":
                                    //判断是否延时排料,如果没有延时排料时间为0
                                    BackgroundWorker b = new BackgroundWorker();
                                    try
                                    {
                                        // The delay and the start run off the calling thread. A
                                        // scale already flagged isMiddleDischarge in the shared
                                        // real-time values is not started a second time.
                                        b.DoWork += delegate(object send, DoWorkEventArgs args)
                                            {
                                                //延时排料
                                                Thread.Sleep(itemSf.Interval * 1000);
                                                //判断主磅是否已经有排料正在进行
                                                arrLog = new ArrayList();
                                                arrLog.Add("主磅中间桶排料启动");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug);
                                                if (!SystemClass.RealTimeValue.HostRealTimeValue.isMiddleDischarge)
                                                {
                                                    HostScale.MiddleDischargeStartRun();
                                                }
                                                args.Result = 0;
                                            };
                                        b.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                                                                    {
                                                                        b.Dispose();
                                                                    };
                                        b.RunWorkerAsync();
                                    }
                                    finally
                                    {
                                        if (b != null) b.Dispose();
                                    }
                                    break;
                                case "2":
                                    System.ComponentModel.BackgroundWorker d = new System.ComponentModel.BackgroundWorker();
                                    try
                                    {
                                        d.DoWork += delegate(object send, DoWorkEventArgs args)
                                            {
                                                //延时排料
                                                Thread.Sleep(itemSf.Interval * 1000);
                                                arrLog = new ArrayList();
                                                arrLog.Add("副磅中间桶排料启动");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug);
                                                if (!SystemClass.RealTimeValue.DeputyRealTimeValue.isMiddleDischarge)
                                                {
                                                    DeputyScale.MiddleDischargeStartRun();
                                                }
                                                args.Result = 0;
                                            };
                                        d.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                                                                    {
                                                                        d.Dispose();
                                                                    };
                                        d.RunWorkerAsync();

                                    }
                                    finally
                                    {
                                        if (d != null) d.Dispose();
                                    }
                                    break;
                                case "3":
                                    System.ComponentModel.BackgroundWorker f = new System.ComponentModel.BackgroundWorker();
                                    try
                                    {
                                        f.DoWork += delegate(object send, DoWorkEventArgs args)
                                            {
                                                //延时排料
                                                Thread.Sleep(itemSf.Interval * 1000);
                                                arrLog = new ArrayList();
                                                arrLog.Add("液磅中间桶排料启动");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug);
                                                if (!SystemClass.RealTimeValue.LiquidRealTimeValue.isMiddleDischarge)
                                                {
                                                    LiquidScale.MiddleDischargeStartRun();
                                                }
                                                args.Result = 0;
                                            };
                                        f.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                                                                    {
                                                                        f.Dispose();
                                                                    };
                                        f.RunWorkerAsync();
                                    }
                                    finally
                                    {
                                        if (f != null) f.Dispose();
                                    }
                                    break;
                            }
                        }
                    }
                }

                //触发排料讯号
                if (!SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    // The A discharge light goes on right after the workers are queued, without
                    // waiting for their delays, and only if it is not lit already.
                    ON_ADischargeON();
                }
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 动力磅中间桶排料完成
        /// 只有在不存在(mSection段数未排完，A调取未排)
        /// 的情况下触发排料完成
        /// </summary>
        protected override void ON_ScaleMiddleDischargeComplete(string ScaleType)
        {
            // Runs when one scale reports its middle discharge done. When the stage is done, both
            // discharge lights are switched off, the A call queue is cleared and the
            // discharge-complete handshake runs. In every case, ALLScaleDischargeComplete is then
            // called with the stage result.
            try
            {
                //判断所有中间桶排料是否真的完成;排料结束
                bool bolDischargeComplete = true;
                foreach (ScaleFormulaType scaleFormulaType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    // Only sections whose section number equals the stored AutoScaleStep are
                    // checked here, so the stage completes when that section is done, even if later
                    // sections are still pending.
                    if (scaleFormulaType.listSectionFormulas.Where(sms => sms.Section == AutoScaleStep
                        && sms.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                    {
                        // One unfinished scale is enough to keep the stage open, so the loop stops
                        // at the first one found.
                        bolDischargeComplete = false;
                        break;
                    }
                }

                if (bolDischargeComplete)
                {
                    //关闭排料讯号
                    if (SystemClass.RealTimeValue.lightsNotify.ADischarge)
                    {
                        ON_ADischargeOFF();
                    }

                    if (SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                    {
                        ON_ADischargeReadyOFF();
                    }

                    arrLog = new ArrayList();
                    arrLog.Add("一段排料完成");
                    arrLog.Add("执行排料完成交握讯号");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug);
                    //清除A系统调取仓位
                    FeedingSelectQueue.Clear();
                    // The queue is cleared before the handshake. ON_CallA ignores line numbers
                    // that are already queued, so clearing lets the next call for the same line be
                    // accepted.
                    ON_DischargeCompleteRun();
                }

                //赋值返回排料是否真的完成
                ALLScaleDischargeComplete(bolDischargeComplete);
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 判断所有磅中间桶排料是否已经完成
        /// </summary>
        private void ALLScaleDischargeComplete(bool disChargeComplete)
        {
            // Checks whether the whole batch has finished middle discharge on every AutoDischarge
            // scale. If it has, the batch weight is recorded, the finished batch is written to the
            // database and the local order, and then the order ends or the next batch is loaded
            // and metered. If not, some scales have their discharge flag cleared. Finally, when
            // the caller's stage flag is true, the process moves to its next step.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("本地排料完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug);


                decimal BatchWeight = 0.00M;
                bool bol = true;
                foreach (ScaleFormulaType scaleFormulaType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    if (scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                    {
                        bol = false;
                        break;
                    }

                    foreach (SectionFormula sectionFormulaModel in scaleFormulaType.listSectionFormulas)
                    {
                        // The weight is the sum of ActualValue over all details of all sections.
                        // Example: host sections with 10.5 and 4.5 plus a deputy section with 2.0
                        // give 17.0. The sum is used only when every scale is complete, and in
                        // that case it covers all scales.
                        BatchWeight += sectionFormulaModel.listFormulaDetails.Sum(av => av.ActualValue);
                    }
                }

                if (bol)
                {
                    //生成当前批次完成信息
                    WorkOrderCompletionModel item = new WorkOrderCompletionModel();
                    // The completion record takes the batch number held in CurrentWorkOrder at
                    // this moment.
                    item.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    item.Batch = CurrentWorkOrder.CurrentBatch;
                    item.BatchWeight = BatchWeight;
                    AddWorkOrderCompletion(item);

                    //修改本地工单模型的中的当前批次与数据库相同
                    if (listWorkOrders.Count > 0)
                    {
                        try
                        {
                            // A database failure here is logged, and the local order's
                            // CurrentBatch below is still updated.
                            bool b = b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel { FinishBatchNum = CurrentWorkOrder.CurrentBatch, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                        }
                        catch (Exception ex2)
                        {
                            Exception ex = ex2;
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.DataBase);
                        }

                        listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;
                    }

                    //判断是否还有下一个批次
                    if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)//工单结束
                    {
                        try
                        {
                            // Reached once CurrentBatch has reached FinishBatch. The state written
                            // is 3 when FinishBatch reaches Batch or the order is flagged
                            // isComplete, otherwise 1. Example: Batch 10 and FinishBatch 10 give
                            // 3; Batch 10 and FinishBatch 6 with isComplete false give 1.
                            bool b = b_WorkOrder.UpdateWorkOrderState(
                                new WorkOrderModel
                                {
                                    OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? 3 : CurrentWorkOrder.isComplete ? 3 : 1,
                                    WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                                });
                        }
                        catch (Exception)
                        {
                        }

                        arrLog = new ArrayList();
                        arrLog.Add("PC Ready 讯号 OFF 启动");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug);
                    }
                    else//开始下一个批次排料
                    {
                        //更新配方
                        if (listWorkOrders.Count > 0)
                        {
                            // For the next batch, the formula is reloaded for the first order's
                            // line, and metering restarts only if that load succeeds.
                            bool isSuccess = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                            if (isSuccess)
                            {
                                BatchStartMetering();
                            }
                        }
                    }
                }
                else
                {
                    //排料没有结束
                    foreach (ScaleFormulaType scaleFormulaType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        // Scales with a section still waiting, middle-discharging or
                        // middle-checking are left alone. Only scales past that point with a
                        // section in Discharge have their flag cleared.
                        if (scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.MoreSectionDischargeWait
                            || sms.meteringState == MeteringState.MiddleDischarge
                            || sms.meteringState == MeteringState.MiddleChecking).Count() > 0)
                        {
                            //有段数在等待排料，那是因为曾经触发过排料讯号，但又没有调取排料，触发后没有关闭排料讯号(功能功能)
                            continue;
                        }
                        else
                        {
                            if (scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Discharge).Count() > 0)
                            {
                                // FormulaType selects the scale as elsewhere in this class: "1"
                                // host, "2" deputy, "3" liquid.
                                switch (scaleFormulaType.FormulaType)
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

                //判断在PLC排料过程中如果设备排料直接进行完成流程
                if (disChargeComplete)
                {
                    //工艺流程
                    UpdateProcessStateAndNextProcess();
                }
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }

        #endregion

        /// <summary>
        /// Loads work orders through the base class, then fetches mixer process steps for all
        /// loaded order numbers. When the query returns a table, processNotify receives the current
        /// order number, its CurrentBatch, FinishBatch as Batch, and the step list built from the
        /// first table. Errors are logged.
        /// </summary>
        protected override void GetWorkOrder(string[] strLineNo)
        {
            try
            {
                base.GetWorkOrder(strLineNo);
                //获取密炼机工艺，线路数目信息
                if (listWorkOrders.Count > 0)
                {
                    DataSet dt = b_Process.GetWorkOrderMixerProcess(listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray());
                    if (dt.Tables.Count > 0)
                    {
                        SystemClass.RealTimeValue.processNotify.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                        SystemClass.RealTimeValue.processNotify.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                        SystemClass.RealTimeValue.processNotify.Batch = CurrentWorkOrder.FinishBatch;
                        SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails = chWorkOrderProcessNotify.ConvertToList(dt.Tables[0]);
                    }
                }
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }


        #region PLC Get&Set

        /// <summary>
        /// Each rubber upload and call setter copies the PLC value to the matching handshake object
        /// on rubberScale and then stores it in the base; the getters return the base value.
        /// </summary>
        protected override bool RubberUploadStart
        {
            get
            {
                return base.RubberUploadStart;
            }
            set
            {
                rubberScale.H_RubberUpLoad.Start = value;
                base.RubberUploadStart = value;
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
                rubberScale.H_RubberUpLoad.Request = value;
                base.RubberUploadRequest = value;
            }
        }

        protected override bool RubberCallStart
        {
            get
            {
                return base.RubberCallStart;
            }
            set
            {
                rubberScale.H_RubberCall.Start = value;
                base.RubberCallStart = value;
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
                rubberScale.H_RubberCall.Request = value;
                base.RubberCallRequest = value;
            }
        }

        /// <summary>
        /// Auto and manual mode bits are stored in the base first and then pushed to the rubber
        /// scale's device values.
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
                rubberScale.rubberAuto.DeviceValue = value;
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
                rubberScale.rubberManual.DeviceValue = value;
            }
        }

        /// <summary>
        /// The two laser bits are mirrored into currentRubberNotify and then stored in the base.
        /// </summary>
        protected override bool RubberLaser
        {
            get
            {
                return base.RubberLaser;
            }
            set
            {
                SystemClass.RealTimeValue.currentRubberNotify.RubberLaser = value;
                base.RubberLaser = value;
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
                SystemClass.RealTimeValue.currentRubberNotify.DeliverRubberLaser = value;
                base.RubberDeliverLaser = value;
            }
        }

        #endregion

        #region Rubber Call

        /// <summary>
        /// Runs when the rubber scale finishes a call. If a rubber section waits in MiddleDischarge
        /// and the current process step equals its section number, the shared isMiddleDischarge
        /// flag is set and rubber middle discharge starts. Example: section 2 waiting with StepNo 2
        /// starts it; with StepNo 1 nothing happens until a later call.
        /// </summary>
        private void rubberScale_CallComplete(string ScaleType)
        {
            try
            {
                //判断当前批次是否有中间排料
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.MiddleDischarge).Count() > 0)
                {
                    SectionFormula item = listRubberSectionFormulaModels.Where(meterState => meterState.rubberMeteringState == MeteringState.MiddleDischarge).FirstOrDefault();
                    //判断串联块是否具备中间桶排料条件
                    if (item != null)
                    {
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == item.Section)
                        {
                            SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                            rubberScale.MiddleDischargeRun();
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }

        /// <summary>
        /// Runs when the rubber scale completes an auto cycle. The section list is emptied,
        /// CurrentRubberBatch is set to the order's StartBatch and the rubber formula is reloaded
        /// for the first order. The first section in DownloadFormula then starts metering if none
        /// is metering; no Discharge check is made on this path.
        /// </summary>
        private void rubberScale_AutoComplete(string ScaleType)
        {
            try
            {
                listRubberSectionFormulaModels.Clear();

                SystemClass.RealTimeValue.currentRubberNotify.CurrentRubberBatch = CurrentWorkOrder.StartBatch;

                //执行调取切换程序
                //根据串联块当前批次，调取下一个批次的配方下载
                if (listWorkOrders.Count > 0)
                {
                    UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                }

                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                {
                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).Count() == 0)
                    {
                        listRubberSectionFormulaModels
                           .Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula)
                           .FirstOrDefault()
                           .rubberMeteringState = MeteringState.Metering;
                        SystemClass.RealTimeValue.currentRubberNotify.CurrentRubberSection =
                           listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                        rubberScale.MeteringRun();
                    }
                }
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }


        /// <summary>
        /// Advances the process only when the current step has Type 1. ProcessStep_ProcessComplete
        /// leaves Type 1 steps running, so this handler is one of the paths that finishes them.
        /// </summary>
        private void rubberScale_ManualComplete(string ScaleType)
        {
            try
            {
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                {
                    UpdateProcessStateAndNextProcess();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        #endregion

        #region RubberScale指令

        /// <summary>
        /// After rubber metering, nothing happens while any section waits in MiddleDischarge,
        /// because rubberScale_CallComplete starts that discharge. Otherwise, a section in
        /// Discharge is discharged at once.
        /// </summary>
        private void rubberScale_MeteringComplete(string ScaleType)
        {
            try
            {
                //判断是否具备串联快中间桶排料条件
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.MiddleDischarge).Count() > 0)
                {

                }
                else
                {
                    //中间排料已经由调取Call控制
                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() > 0)
                    {
                        rubberScale.DischargeRun();
                    }
                }
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }

        }

        /// <summary>
        /// After a rubber discharge, the next section already in DownloadFormula starts metering if
        /// nothing is discharging. With no such section and CurrentRubberBatch below FinishBatch,
        /// the next rubber formula is loaded and its first section started the same way. Example:
        /// at batch 3 of 5 the next formula is fetched; at 5 of 5 the rubber scale stays idle.
        /// </summary>
        private void rubberScale_DischargeComplete(string ScaleType)
        {
            try
            {
                //判断在排料完成时是否有下一段已经具备排料条件
                if (listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                {
                    // If a section is in DownloadFormula but another is still discharging, nothing
                    // starts here and the next DischargeComplete tries again.
                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                    {
                        listRubberSectionFormulaModels
                           .Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula)
                           .FirstOrDefault()
                           .rubberMeteringState = MeteringState.Metering;
                        SystemClass.RealTimeValue.currentRubberNotify.CurrentRubberSection =
                           listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                        rubberScale.MeteringRun();
                    }
                }
                else
                {
                    if (SystemClass.RealTimeValue.currentRubberNotify.CurrentRubberBatch < SystemClass.RealTimeValue.currentRubberNotify.FinishBatch)
                    {
                        //执行调取切换程序
                        //根据密炼机当前批次，调取下一个批次的配方下载
                        if (listWorkOrders.Count > 0)
                        {
                            UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }

                        if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                        {
                            if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                            {
                                listRubberSectionFormulaModels
                                    .Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula)
                                    .FirstOrDefault()
                                    .rubberMeteringState = MeteringState.Metering;
                                SystemClass.RealTimeValue.currentRubberNotify.CurrentRubberSection =
                                    listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                                rubberScale.MeteringRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }


        /// <summary>
        /// Runs when rubber middle discharge ends. The shared flag is cleared, and if a section was
        /// in MiddleDischarge while MainRemote is set, the process moves to its next step. That
        /// lookup has to come before RemoveAll, which drops every MiddleDischarge section from the
        /// list. Any section left in Discharge is then discharged.
        /// </summary>
        private void rubberScale_MiddleDischargeComplete(string ScaleType)
        {
            try
            {
                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = false;

                //排料结束后判断是否是主磅排料
                SectionFormula item = listRubberSectionFormulaModels
                                        .Where(meterState => meterState.rubberMeteringState == MeteringState.MiddleDischarge)
                                        .FirstOrDefault();
                if (item != null)
                {
                    //如果是主磅流程，则齿轮副磅的流程由主从远程控制完成
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                    {
                        UpdateProcessStateAndNextProcess();
                    }
                }

                listRubberSectionFormulaModels.RemoveAll(meterState => meterState.rubberMeteringState == MeteringState.MiddleDischarge);
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() > 0)
                {
                    rubberScale.DischargeRun();
                }
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }

        /// <summary>
        /// Only the first record is saved; an empty list passes null.
        /// </summary>
        private void rubberScale_ScaleWeighingRecordBarcode(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            //按条码保存数据
            AddWeighingRealTimeValue(listWeighingRecordModels.FirstOrDefault());
        }

        /// <summary>
        /// The whole list is saved as batch records.
        /// </summary>
        private void rubberScale_WeighingRecord(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            //按批次数据保存
            AddWeighingRecord(listWeighingRecordModels);
        }

        #endregion

        /// <summary>
        /// 启动密炼机物料重量称
        /// </summary>
        protected override void BatchStartMetering()
        {
            // Adds no rubber-specific steps; the base metering start runs unchanged.
            base.BatchStartMetering();
        }

        #region 工艺流程

        /// <summary>
        /// 更新工艺流程到当前步骤
        /// </summary>
        private bool UpdateCurrentProcessStep()
        {
            // Sets the first step with ProcessState 0 to 10, publishes it as CurrentProcess and
            // refreshes the shown process. In this class, 0 means waiting, 10 running and 20 done.
            // Example: states [20, 20, 0, 0] turn the third step to 10. Returns false for a null
            // or empty list, when no step is waiting, or on an error.
            bool isSuccess = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null
                    && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    var item = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 0).FirstOrDefault();
                    if (item != null)
                    {
                        // 10 marks the running step; UpdateCurrentProcessComplete later moves it
                        // to 20.
                        item.ProcessState = 10;

                        SystemClass.RealTimeValue.processNotify.CurrentProcess = item;
                        isSuccess = true;
                    }
                    else
                    {
                        isSuccess = false;
                    }
                }
                else
                {
                    isSuccess = false;
                }

                SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
            }
            catch (Exception ex1)
            {
                isSuccess = false;
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }

            return isSuccess;
        }

        /// <summary>
        /// Step runner created in ON_ChildConstructors; the null checks below skip running a step
        /// before it exists.
        /// </summary>
        private ProcessStepControlled ProcessStep;

        /// <summary>
        /// 工艺流程开启
        /// </summary>
        private void ProcessStartRun()
        {
            // Whether this is the batch's first step is read before UpdateCurrentProcessStep,
            // because afterwards one step is at 10 and CurrentProcessIsFirst would return false.
            // ProcessMixerChange is called only for the first step. Both it and the step runner
            // are skipped when no waiting step was found.
            bool isBetMixer = false;

            if (CurrentProcessIsFirst())
            {
                isBetMixer = true;
            }
            else
            {
                isBetMixer = false;
            }

            if (UpdateCurrentProcessStep())
            {
                if (isBetMixer)
                {
                    ProcessMixerChange(SystemClass.RealTimeValue.processNotify.WorkOrderNo, SystemClass.RealTimeValue.processNotify.CurrentBatch);
                }

                if (ProcessStep != null)
                {
                    ProcessStep.ProcessRun();
                }
            }
        }

        /// <summary>
        /// 更细工艺步骤的当前状态和下一个状态
        /// </summary>
        private void UpdateProcessStateAndNextProcess()
        {
            // Marks the running step done. When no step is left waiting or running, it calls the
            // countdown hook and MixerProcessEnd; otherwise it starts the next waiting step.
            // ProcessRun raises ProcessComplete synchronously and types 3 to 10 come back here, so
            // consecutive steps of those types finish in one call chain. Example: types [1, 3, 4,
            // 2] after step 1 completes: steps 2 and 3 pass straight through, and step 4 (type 2)
            // is left running.
            try
            {
                UpdateCurrentProcessComplete();
                if (CurrentProcessIsEnd())
                {
                    ProcessCountdown(SystemClass.RealTimeValue.processNotify.WorkOrderNo, SystemClass.RealTimeValue.processNotify.CurrentBatch);
                    MixerProcessEnd();
                }
                else
                {
                    if (UpdateCurrentProcessStep())
                    {
                        if (ProcessStep != null)
                        {
                            ProcessStep.ProcessRun();
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }

        /// <summary>
        ///  更新当前步骤为完成
        /// </summary>
        private bool UpdateCurrentProcessComplete()
        {
            // Moves every step at 10 to 20 and refreshes the display. Returns true whenever the
            // list is non-empty, even if no step was running.
            bool isSuccess = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null
                    && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    var item = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 10).FirstOrDefault();
                    if (item != null)
                    {

                        // All running steps are closed, not only the first, so no step stays at 10
                        // when UpdateCurrentProcessStep picks the next one.
                        SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 10).ToList().ForEach(pss => pss.ProcessState = 20);
                    }
                    isSuccess = true;
                }
                else
                {
                    isSuccess = false;
                }

                SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
            }
            catch (Exception ex1)
            {
                isSuccess = false;
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }

            return isSuccess;
        }

        /// <summary>
        /// 判断是否是第一个工艺流程
        /// </summary>
        /// <returns></returns>
        private bool CurrentProcessIsFirst()
        {
            // True only when the step list exists, is non-empty and every step is still at 0,
            // meaning no step of this batch has started yet.
            bool isFirst = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null
                           && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {

                    if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState != 0) != null)
                    {
                        if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState != 0).Count() == 0)
                        {
                            isFirst = true;
                        }
                        else
                        {
                            isFirst = false;
                        }
                    }
                    else
                    {
                        isFirst = false;
                    }
                }
                else
                {
                    isFirst = false;
                }
            }
            catch (Exception ex1)
            {
                isFirst = false;
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
            return isFirst;
        }

        /// <summary>
        /// 判断工艺流程是否完成
        /// </summary>
        /// <returns></returns>
        private bool CurrentProcessIsEnd()
        {
            // True only when the step list is non-empty and no step is at 0 or 10. A null or empty
            // list gives false, so MixerProcessEnd is not reached without steps.
            bool isEnd = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null
                    && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 0 || ps.ProcessState == 10) != null)
                    {
                        if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 0 || ps.ProcessState == 10).Count() == 0)
                        {
                            isEnd = true;
                        }
                        else
                        {
                            isEnd = false;
                        }
                    }
                    else
                    {
                        isEnd = false;
                    }
                }
                else
                {
                    isEnd = false;
                }
            }
            catch (Exception ex1)
            {
                isEnd = false;
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }

            return isEnd;
        }

        /// <summary>
        /// 密炼机工艺过程完成
        /// </summary>
        private void MixerProcessEnd()
        {
            // Ends the batch's process. While currentProductionNotify's CurrentBatch is below its
            // Batch, the process list is cleared and ProcessStartRun starts the sequence again;
            // otherwise SystemResetOFF is called. Example: batch 4 of 5 restarts the steps, and
            // batch 5 of 5 resets. ProcessStartRun starts a step only if ClearProcess leaves some
            // step at 0.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("密炼机当前批次所有工艺完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Processing, "process");

                if (SystemClass.RealTimeValue.currentProductionNotify.CurrentBatch < SystemClass.RealTimeValue.currentProductionNotify.Batch)
                {
                    SystemClass.RealTimeValue.processNotify.ClearProcess();
                    //重新计算工艺进度
                    ProcessStartRun();
                }
                else
                {
                    //关闭PLCSystemReady
                    SystemResetOFF();
                }
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }

        /// <summary>
        /// Runs synchronously inside ProcessRun. Types 1 and 2 are left running until their own
        /// completion paths advance them. Types 3 to 10 finish at once by advancing the sequence,
        /// and any other type is left running with no further action here.
        /// </summary>
        private void ProcessStep_ProcessComplete()
        {
            try
            {
                switch (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type)
                {
                    case 1://转子式
                        break;
                    case 2://密炼式
                        break;
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        UpdateProcessStateAndNextProcess();
                        break;
                }
            }
            catch (Exception ex1)
            {
                Log.GetIns().WriteErrorLog(ex1, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 工艺流程变换
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Batch"></param>
        protected virtual void ProcessMixerChange(string WorkOrderNo, int Batch)
        {
        }

        /// <summary>
        /// 工艺流程变换
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Batch"></param>
        protected virtual void ProcessMixingChange(string WorkOrderNo, int Batch)
        {
        }

        /// <summary>
        /// 工艺流程变换
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Batch"></param>
        protected virtual void ProcessCoolingChange(string WorkOrderNo, int Batch)
        {
        }

        /// <summary>
        /// 工艺流程倒计时
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Batch"></param>
        protected virtual void ProcessCountdown(string WorkOrderNo, int Batch)
        {

        }

        #endregion

        /// <summary>
        /// Minimal step runner: ProcessRun does no work of its own and just raises ProcessComplete
        /// on the caller's thread when a handler is attached.
        /// </summary>
        private class ProcessStepControlled
        {
            public delegate void ProcessCompleteEventArgs();

            public event ProcessCompleteEventArgs ProcessComplete;

            public void ProcessRun()
            {
                if (ProcessComplete != null)
                {
                    ProcessComplete();
                }
            }
        }
    }
}
