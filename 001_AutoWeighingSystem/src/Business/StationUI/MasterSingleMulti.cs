/*
 * Drives a multi-scale batching station as a subclass of MasterSingle, reacting to PLC and scale
 * events to weigh and discharge each batch of the first queued work order section by section. A
 * PLC run signal loads the batch formula and writes metering flags to every auto-discharge scale
 * that has a downloaded section. A metering-complete or call signal checks that all scales have
 * reached Discharge on the lowest unfinished section; once a call line number is queued, delayed
 * background workers write the discharge flags. Discharge-complete or middle-bucket-complete
 * events mark the section done, store weighing records and start that scale's next section. When
 * the step and then the whole batch finish, the batch is recorded and either the next batch is
 * loaded or the work order is closed. The shared state is CurrentWorkOrder's section states,
 * FeedingSelectQueue, AutoScaleStep and the light flags in SystemClass.RealTimeValue.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Data.SqlClient;
using System.Collections.Generic;
using AutoWeighingSystem.Business.PropertyUI;
using LEDDeviceService;
using DeviceService.LightStatus;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.ChildWindows;
using AutoScale.Model.AWS;
using System.Threading;
using AutoScale.Model;
using System.ComponentModel;
using Microsoft.Win32;
using System.Data;
using RFIDPersonnelInformation;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// Scales are addressed by the FormulaType strings "1", "2" and "3", which map to HostScale,
    /// DeputyScale and LiquidScale and to entries 0, 1 and 2 of
    /// SystemClass.SystemSetting.ScaleType; an entry of "L" in any case marks a scale that empties
    /// through a middle bucket.
    /// </summary>
    public class MasterSingleMulti : MasterSingle
    {

        /// <summary>
        /// Log buffer shared by all methods, including the background workers; each logging step
        /// replaces it with a new ArrayList before adding lines, so earlier messages are not
        /// written again.
        /// </summary>
        ArrayList arrLog;
        static MasterSingleMulti()
        {
            // Makes WPF look up this control's default style under the CustomTemplate type rather
            // than under MasterSingleMulti.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MasterSingleMulti), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }

        #region Plc Running

        /// <summary>
        /// Plc 起始讯号判断
        /// </summary>
        protected override void ON_PLCRunning()
        {
            // With no work order queued, the ready signal is dropped and nothing starts; this
            // class only ever works with the first entry of listWorkOrders.
            if (listWorkOrders.Count > 0)
            {
                // Loads the formula for the current batch of the first order's line; on false the
                // station goes IDLE and the ready signal is turned off.
                bool result = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                if (result == true)
                {
                    try
                    {
                        // Marks the order as state 2 before metering starts; a database failure is
                        // only logged, so metering still starts even if the stored state was not
                        // updated.
                        ON_UpdateWorkOrderState(new WorkOrderModel
                        {
                            OrderState = 2,
                            WorkOrderNo = listWorkOrders[0].WorkOrderNo
                        });
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Sql);
                    }
                    // If no scale has a section in DownloadFormula, BatchStartMetering itself
                    // turns the ready signal off, yet MState is still set to RUNNING afterwards.
                    BatchStartMetering();
                    MState = RunningState.RUNNING;
                }
                else
                {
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
        /// 检斤
        /// </summary>
        protected override void ON_CallA()
        {
            try
            {
                // Only the first line number in strLineNo is used; an empty array means the call
                // is ignored.
                if (strLineNo.Length > 0)
                {
                    // A line number already waiting in FeedingSelectQueue is not added twice, so
                    // repeated calls during one step are ignored until the queue is cleared when
                    // the step's discharge completes.
                    if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                    {
                        int Step = 0;
                        // The call is queued only if every scale has reached Discharge on the
                        // lowest unfinished section; otherwise it is not remembered. Step is
                        // unused here because MiddleStartDischarge computes it again.
                        if (MeteringCompleteDischargeJudge(out Step) == true)
                        {
                            // The line number is queued before discharge is started because
                            // MiddleStartDischarge writes discharge flags only when
                            // FeedingSelectQueue is non-empty.
                            FeedingSelectQueue.Add(new CallSelect { LineNo = strLineNo[0] });
                            MiddleStartDischarge();
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.CallResult);
            }
        }

        protected override void ON_ScaleMeteringComplete(string ScaleType)
        {
            // A scale finishing metering tries to start discharge; this only succeeds once all
            // scales are ready and a call is queued, otherwise MiddleStartDischarge just raises
            // the discharge-ready light.
            MiddleStartDischarge();
        }

        /// <summary>
        /// Finds the lowest section number not yet DischargeComplete across all auto-discharge
        /// scales and returns true only if each scale that has a section with that number holds it
        /// in Discharge. Example: scale 1 has sections 1 (DischargeComplete) and 2 (Discharge), and
        /// scale 2 has sections 1 (DischargeComplete) and 2 in another state; the lowest open
        /// section is 2, scale 2's is not in Discharge, so the result is false with Step 2. With no
        /// open section it returns true with Step 0; on an exception, false.
        /// </summary>
        private bool MeteringCompleteDischargeJudge(out int Step)
        {
            bool isFlag = true;
            int mSection = 0;
            try
            {
                // isFrist stays true until the first scale with an open section is found; that
                // scale seeds mSection and later scales can only lower it.
                bool isFrist = true;
                // Scales whose listSectionFormulas is null are skipped in both passes.
                foreach (var itemsft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    if (itemsft.listSectionFormulas != null)
                    {
                        if (isFrist)
                        {
                            if (itemsft.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.DischargeComplete).Count() > 0)
                            {
                                // Takes the smallest open section number of this scale, e.g. open
                                // sections 2 and 3 give 2.
                                mSection = itemsft.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.DischargeComplete).Min(s => s.Section);
                                isFrist = false;
                            }
                        }
                        else
                        {
                            if (itemsft.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.DischargeComplete).Count() > 0)
                            {
                                int nSection = itemsft.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.DischargeComplete).Min(s => s.Section);
                                if (nSection < mSection)
                                {
                                    mSection = nSection;
                                }
                            }
                        }
                    }
                }
               
                // The second pass runs only when an open section was found; a scale with no
                // section numbered mSection does not block the result.
                if (!isFrist)
                {
                    foreach (var itemsft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        if (itemsft.listSectionFormulas != null)
                        {
                            SectionFormula itemSf = itemsft.listSectionFormulas.Where(sms => sms.Section == mSection).FirstOrDefault();
                            if (itemSf != null)
                            {
                                if (itemSf.meteringState != MeteringState.Discharge)
                                {
                                    isFlag = false;
                                }                       
                            }
                        }
                    }
                    
                }
                // Step is set on both the success and the exception path because it is an out
                // parameter.
                Step = mSection;
                return isFlag;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.CallResult);
                Step = mSection;
                return false;
            }
        }

        /// <summary>
        /// 检料模式
        /// </summary>
        private void MiddleStartDischarge()
        {
            try
            {
                int Step = 0;
                if (MeteringCompleteDischargeJudge(out Step) == true)
                {
                    // AutoScaleStep holds the section currently being discharged.
                    // ScaleDischargeCompleteJudge later compares it with Section to decide
                    // when that step is finished.
                    AutoScaleStep = Step;
                    // Only ON_CallA fills the queue, so when metering completes before any call,
                    // discharge waits and the ready light is raised; the later call runs this
                    // method again with the queue non-empty.
                    if (FeedingSelectQueue.Count > 0)
                    {
                        MainSacleDischarge(AutoScaleStep);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("没有排料讯号");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Quartz);
                        // The ready light is switched on only when it is currently off.
                        if (!SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                        {
                            ON_ADischargeReadyON();
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.CallResult);
            }
        }

        /// <summary>
        /// 配方排料
        /// </summary>
        /// <param name="Step">插入段数</param>
        private void MainSacleDischarge(int Step)
        {
            try
            {
                // Each auto-discharge scale that has a section numbered Step gets its own
                // BackgroundWorker, so the scales' delays run in parallel and this method returns
                // before any discharge flag is written.
                foreach (var itemsft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    if(itemsft.listSectionFormulas != null)
                    {
                        SectionFormula itemSf = itemsft.listSectionFormulas.Where(sec => sec.Section == Step).FirstOrDefault();
                        if (itemSf != null)
                        {
                            // A FormulaType other than "1", "2" or "3" starts no worker but does
                            // not stop the discharge light from being switched on below.
                            switch (itemsft.FormulaType)
                            {
                                case "1":                                  
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += delegate(object send, DoWorkEventArgs args)
                                            {
                                                // Interval is in seconds while Thread.Sleep takes
                                                // milliseconds, so an Interval of 3 waits 3000 ms
                                                // before the flag is written.
                                                Thread.Sleep(itemSf.Interval * 1000);
                                                arrLog = new ArrayList();
                                                // While HostRealTimeValue.isMiddleDischarge is set,
                                                // the host discharge flag is not written; an "L"
                                                // host scale still gets its middle bucket started.
                                                if (!SystemClass.RealTimeValue.HostRealTimeValue.isMiddleDischarge)
                                                {
                                                    arrLog.Add("主磅排料启动,开始写入排料旗标");
                                                    HostScale.DischargeFlag("0");
                                                }                                                
                                                // Entry 0 of ScaleType describes the host scale;
                                                // when it is "L", ScaleTypeJudge later waits for the
                                                // middle-bucket completion instead of the scale's
                                                // own.
                                                if (SystemClass.SystemSetting.ScaleType.Count() > 0)
                                                {
                                                    if (SystemClass.SystemSetting.ScaleType[0].ToString().ToUpper() == "L")
                                                    {
                                                        arrLog.Add("单段排料，液体中间桶启动");
                                                        HostScale.MiddleDischargeStartRun();
                                                    }
                                                }
                                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Quartz);
                                                args.Result = 0; 
                                            };
                                        b.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                                            {
                                                b.Dispose();
                                            };
                                        b.RunWorkerAsync();
                                    }   
                                    break;
                                case "2": 
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += delegate(object send, DoWorkEventArgs args)
                                        {
                                            // Same delay as the host scale, but the deputy scale's
                                            // discharge flag is written without any
                                            // middle-discharge check.
                                            Thread.Sleep(itemSf.Interval * 1000);
                                            arrLog = new ArrayList();
                                            arrLog.Add("副磅排料启动,开始写入排料旗标");
                                            DeputyScale.DischargeFlag("0");
                                            // Entry 1 of ScaleType decides whether the deputy
                                            // scale's middle bucket is started.
                                            if (SystemClass.SystemSetting.ScaleType.Count() > 1)
                                            {
                                                if (SystemClass.SystemSetting.ScaleType[1].ToString().ToUpper() == "L")
                                                {
                                                    arrLog.Add("单段排料，液体中间桶启动");
                                                    DeputyScale.MiddleDischargeStartRun();
                                                }
                                            }
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Quartz, itemsft.FormulaType);
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    } 
                                    break;
                                case "3": 
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += delegate(object send, DoWorkEventArgs args)
                                        {
                                            Thread.Sleep(itemSf.Interval * 1000);
                                            arrLog = new ArrayList();
                                            // As with the host scale, the liquid scale's flag is
                                            // skipped while LiquidRealTimeValue.isMiddleDischarge
                                            // is set; entry 2 of ScaleType decides whether its
                                            // middle bucket starts.
                                            if (!SystemClass.RealTimeValue.LiquidRealTimeValue.isMiddleDischarge)
                                            {
                                                arrLog.Add("液磅排料启动,开始写入排料旗标");
                                                LiquidScale.DischargeFlag("0");
                                            }                                           
                                            if (SystemClass.SystemSetting.ScaleType.Count() > 2)
                                            {
                                                if (SystemClass.SystemSetting.ScaleType[2].ToString().ToUpper() == "L")
                                                {
                                                    arrLog.Add("单段排料，液体中间桶启动");
                                                    LiquidScale.MiddleDischargeStartRun();
                                                }
                                            }
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Quartz, itemsft.FormulaType);
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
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
                // The discharge light is switched on at once, before any worker's delay has
                // passed, and only if it is not on already.
                if (!SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    ON_ADischargeON();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.CallResult);
            }
        }

        protected override void ON_ScaleDischargeComplete(string ScaleType)
        {
             // A direct discharge completion counts only for scales without a middle bucket; for
             // "L" scales ScaleTypeJudge drops it and the completion comes from
             // ON_ScaleMiddleDischargeComplete.
             ScaleTypeJudge(false,ScaleType);
        }



        /// <summary>
        /// 磅的判断
        /// </summary>
        /// <param name="isMiddleBuctet"></param>
        private void ScaleTypeJudge(bool isMiddleBuctet, string ScaleType)
        {
            // Passes the event to ScaleDischargeComplete only when its source matches the scale's
            // configuration: an "L" scale needs isMiddleBuctet true, any other scale needs it
            // false, so each section is completed once. Example: with entry 1 set to "L", a deputy
            // discharge event with false is dropped and the later middle-bucket event completes
            // it. A scale without a configuration entry, or a type other than "1" to "3", is
            // ignored.
            try
            {
                switch (ScaleType)
                {
                    case "1":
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
                    case "2":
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
                    case "3":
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
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.CallResult);
            }
        }


        /// <summary>
        /// 出料完成
        /// </summary>
        private void ScaleDischargeComplete(string ScaleType)
        {
            // The first section of this scale found in Discharge is completed; a scale with none
            // still falls through to the step and batch checks below.
            try
            {
                arrLog = new ArrayList();
                ScaleFormulaType _ScaleType = CurrentWorkOrder.listScaleFormulas.Where(st => st.FormulaType == ScaleType).FirstOrDefault();
                if (_ScaleType != null)
                {
                    SectionFormula itemSf = _ScaleType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Discharge).FirstOrDefault();
                    if (itemSf != null)
                    {
                        arrLog.Add("单段排料完成");
                        // Setting DischargeComplete here is what lets ScaleDischargeCompleteJudge
                        // and MeteringCompleteDischargeJudge move past this section.
                        itemSf.meteringState = MeteringState.DischargeComplete;
                        List<WeighingRecordModel> listModel = new List<WeighingRecordModel>();
                        foreach (FormulaDetail itemfd in itemSf.listFormulaDetails)
                        {
                            // Details whose ActualValue is not positive are left out, so materials
                            // not dispensed leave no weighing record.
                            if (itemfd.ActualValue > 0)
                            {
                                WeighingRecordModel weighingRModel = new WeighingRecordModel();
                                weighingRModel.WorkOrderNo = itemfd.WorkOrderNo;
                                weighingRModel.WeighingValue = itemfd.ActualValue;
                                // AreaNo is stored one higher than in the formula detail, e.g.
                                // area 0 is written as 1.
                                weighingRModel.AreaNo = itemfd.AreaNo + 1;
                                weighingRModel.Batch = CurrentWorkOrder.CurrentBatch;
                                weighingRModel.BucketNo = itemfd.BarrelNo;
                                weighingRModel.ChannelNo = itemfd.ConduitNoSort;
                                weighingRModel.MaterialNo = itemfd.MaterialNo;
                                weighingRModel.ScaleNo = ScaleType;
                                weighingRModel.StepNo = itemSf.Section;
                                listModel.Add(weighingRModel);
                            }

                        }
                        // All records of the section go in one call; an empty list is still passed
                        // when nothing was weighed.
                        AddWeighingRecord(listModel);
                    }
                }

               
                arrLog.Add("排料讯号执行完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Quartz, ScaleType);
                // Runs even when no section was in Discharge, so every completion event
                // re-evaluates the step.
                ScaleDischargeCompleteJudge(ScaleType);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.CallResult);
            }
        }

        /// <summary>
        /// 整段计量完成的判断
        /// </summary>
        private void ScaleDischargeCompleteJudge(string ScaleType)
        {


            try
            {
                // Before the step is checked, this scale is told to meter its next downloaded
                // section, so it can weigh ahead while other scales are still discharging the
                // current step.
                ScaleDischargeCompleteNextMetering(ScaleType);
                //1.根据区域判断是不是执行完成
                bool isComplete = true;
                foreach (var itemsft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    // The step is complete only when no auto-discharge scale still has a section
                    // with Section equal to AutoScaleStep that is not DischargeComplete.
                    if (itemsft.listSectionFormulas.Where(sms => sms.Section == AutoScaleStep && sms.meteringState != MeteringState.DischargeComplete).Count() > 0)
                    {
                        isComplete = false;
                        break;
                    }
                }
                if (isComplete)
                {
                    //2.交握讯号启动
                    if (SystemClass.RealTimeValue.lightsNotify.ADischarge)
                    {
                        // The step is done: each discharge light still on is switched off, and
                        // clearing the queue below lets the next ON_CallA line number be accepted
                        // again.
                        ON_ADischargeOFF();
                    }
                    if (SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                    {
                        ON_ADischargeReadyOFF();
                    }
                    arrLog = new ArrayList();
                    arrLog.Add("一段排料完成");
                    arrLog.Add("执行排料完成交握讯号");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Quartz);
                    FeedingSelectQueue.Clear();
                    ON_DischargeCompleteRun();
                }
                // Called whether or not the step finished; passing false means the batch cannot be
                // treated as complete.
                ALLScaleDischargeComplete(isComplete);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.CallResult);
            }
        }

        protected override void ON_ScaleMiddleCheckComplete(string ScaleType)
        {
            base.ON_ScaleMiddleCheckComplete(ScaleType);
        }

        protected override void ON_ScaleMiddleDischargeComplete(string ScaleType)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("中间桶排料完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Quartz,ScaleType);
                // ScaleTypeJudge with true lets this completion through only for "L" scales and
                // drops it for the rest.
                ScaleTypeJudge(true, ScaleType);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.CallResult);
            }

        }

        /// <summary>
        /// 还有下一段配方，执行下一段配方计量旗标
        /// </summary>
        private void ScaleDischargeCompleteNextMetering(string ScaleType)
        {
            try
            {


                // Only this scale's sections are checked; if any is still in DownloadFormula its
                // metering flag is set to "1", otherwise nothing is written.
                ScaleFormulaType _ScaleType = CurrentWorkOrder.listScaleFormulas.Where(st => st.FormulaType == ScaleType).FirstOrDefault();
                if (_ScaleType != null)
                {
                    if (_ScaleType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.DownloadFormula).Count() > 0)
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
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.CallResult);
            }
        }

        /// <summary>
        /// 所有计量完成
        /// </summary>
        private void ALLScaleDischargeComplete(bool isBatchComplete)
        {
            try
            {
                decimal TBatch = 0;
                foreach (var itemft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                        // The loop stops at the first scale with an open section and leaves
                        // isBatchComplete false; TBatch is then partial but not used.
                        if (itemft.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.DischargeComplete).Count() > 0)
                        {
                            isBatchComplete = false;
                            break;
                        }
                    foreach (var itemSemf in itemft.listSectionFormulas)
                    {
                        // TBatch sums ActualValue over every section of every auto-discharge
                        // scale, including non-positive values that were left out of the weighing
                        // records.
                        TBatch = TBatch + itemSemf.listFormulaDetails.Sum(av => av.ActualValue);
                    }
                    
                }
                //整批完成
                if (isBatchComplete)
                {
                    //插入工单完成历史纪录表
                    WorkOrderCompletionModel workOrderCompletionModel = new WorkOrderCompletionModel();
                    // The completion record holds the order number, batch number and total weight
                    // TBatch.
                    workOrderCompletionModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    workOrderCompletionModel.Batch = CurrentWorkOrder.CurrentBatch;
                    workOrderCompletionModel.BatchWeight = TBatch;
                    AddWorkOrderCompletion(workOrderCompletionModel);
                    if (listWorkOrders.Count > 0)
                    {
                        bool blState = false;
                        try
                        {
                            // The finished batch count is written to the database; a failure is
                            // only logged and blState is not checked, so processing continues
                            // either way.
                            blState = b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel
                            {
                                FinishBatchNum = CurrentWorkOrder.CurrentBatch,
                                WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                            });
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Sql);
                        }
                        // Keeps the first queued order's batch number equal to CurrentWorkOrder's.
                        listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;
                    }
                    //判断是否为最后一批最后一段
                    if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                    {
                        //判断工单是否完成
                        try
                        {
                            // Reached when FinishBatch <= CurrentBatch. State is 3 when
                            // FinishBatch has reached Batch, otherwise 3 only if isComplete, else
                            // 1. Example: Batch 5, FinishBatch 5 and CurrentBatch 5 give 3; Batch
                            // 5, FinishBatch 2, CurrentBatch 2 and isComplete false give 1.
                            // Exceptions here are discarded without logging.
                            bool blState = b_WorkOrder.UpdateWorkOrderState(new WorkOrderModel
                                  {
                                      OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? 3 : CurrentWorkOrder.isComplete ? 3 : 1,
                                      WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                                  });
                        }
                        catch (Exception)
                        {

                        }
                        // SystemResetOFF runs even if the state update threw.
                        SystemResetOFF();
                    }
                    else
                    {
                        //显示当前批次的配方  起动当前批次配方的计量
                        if (listWorkOrders.Count > 0)
                        {
                            // Otherwise the next batch's formula is loaded for the same line and
                            // metering is started; if loading returns false, nothing is started
                            // here.
                            bool result = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                            if (result == true)
                            {
                                BatchStartMetering();
                            }
                        }
                       
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.CallResult);
            }
        }

        /// <summary>
        /// 批次开始计量
        /// </summary>
        private void BatchStartMetering()
        {
            // Set only when a scale has a section in DownloadFormula and a FormulaType of "1", "2"
            // or "3".
            bool blisStart = false;
            foreach (var itemft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
            {
                if(itemft.listSectionFormulas != null)
                {
                    // Null section lists are skipped, and a scale with no section in
                    // DownloadFormula gets no metering flag.
                    if (itemft.listSectionFormulas.Where(ms => ms.meteringState == MeteringState.DownloadFormula).Count() > 0)
                    {
                        switch (itemft.FormulaType)
                        {
                            case "1":
                                blisStart = true;
                                HostScale.MeteringFlag("1");
                                arrLog = new ArrayList();
                                arrLog.Add("Write 主磅计量旗标 1(通知PLC下载新的配方)");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Quartz);
                                break;
                            case "2":
                                blisStart = true;
                                DeputyScale.MeteringFlag("1");
                                arrLog = new ArrayList();
                                arrLog.Add("Write 副磅计量旗标 1(通知PLC下载新的配方)");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Quartz);
                                break;
                            case "3":
                                blisStart = true;
                                LiquidScale.MeteringFlag("1");
                                arrLog = new ArrayList();
                                arrLog.Add("Write 液磅计量旗标 1(通知PLC下载新的配方)");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Quartz);
                                break;
                            default:
                                break;
                        }
                    }
                } 
            }
            // When no scale was started, the ready signal is turned off so the station does not
            // wait on metering that will not begin.
            if (blisStart == false)
            {
                ON_SystemReadyOFF();
            }
        }

        #endregion

    }
}
