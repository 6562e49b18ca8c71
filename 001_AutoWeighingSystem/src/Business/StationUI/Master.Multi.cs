/*
 * Runs the multi-section batch cycle of a weighing station, where sections can pass through an
 * intermediate bucket before final discharge, by overriding the event hooks of CustomTemplate.
 * When the PLC starts running, the first queued work order's batch formula is loaded and
 * BatchStartMetering writes a metering flag of "1" to each AutoDischarge scale that has sections
 * in DownloadFormula. Each later scale event moves that scale's sections along. A metering
 * completion either parks the section for the bucket or writes the scale's discharge flag "0". A
 * discharge completion starts the check weighing, and a bucket check completion re-arms metering
 * and tries to open the bucket. MiddleDischargeJudge, MiddleStartDischarge and
 * MainSacleMiddleDischarge share CurrentWorkOrder, FeedingSelectQueue and AutoScaleStep, and when
 * a step's bucket discharge finishes, ALLScaleDischargeComplete records the batch and either
 * closes the work order or loads and starts the next batch.
 */
using AutoScale.BLL;
using AutoScale.BLL.MES;
using AutoScale.BLL.QX;
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.ServiceUpdateModel;
using Common;
using DeviceService.Device;
using DeviceService.Model;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace AutoWeighingSystem.Business.StationUI
{
    public class MasterMulti : CustomTemplate
    {
        /// <summary>
        /// Holds the lines for a single WriteReadmeLog call; every logging site, including the
        /// background worker bodies, replaces it with a new list before adding text.
        /// </summary>
        private ArrayList arrLog;
        static MasterMulti()
        {
            // Points the default style key at CustomTemplate, so WPF applies the template defined
            // for the base control instead of looking for a style keyed by MasterMulti.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MasterMulti), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }

        #region Override Function

        protected override void ON_ChildConstructors(DeviceService.Device.DeviceService deviceService, List<SectionFormula> listRubberSectionFormulaModels)
        {
            base.ON_ChildConstructors(deviceService, listRubberSectionFormulaModels);

        }

        /// <summary>
        /// 重新开启系统，捕获工单重新启动 运转
        /// </summary>
        protected override void ON_PLCRunning()
        {
            // The base handling runs before any work order is resumed; with no queued work orders
            // the station only drops the system-ready signal and stays idle.
            base.ON_PLCRunning();
            if (listWorkOrders.Count > 0)
            {
                // Only the head of listWorkOrders is resumed, and its LineNo selects the batch
                // formula; a false result sends the station to IDLE without writing any metering
                // flag.
                bool isDownload = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);

                if (isDownload)
                {
                    //更新工单状态
                    try
                    {
                        // OrderState 2 is written for the resumed order; a failure here is only
                        // logged, so metering still starts on the next line.
                        ON_UpdateWorkOrderState(new WorkOrderModel() { OrderState = 2, WorkOrderNo = listWorkOrders[0].WorkOrderNo });
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.TagFile);//专资写入报错
                    }

                    // BatchStartMetering writes metering flag "1" to every AutoDischarge scale
                    // that still has DownloadFormula sections, and MState is set to RUNNING after
                    // it returns.
                    BatchStartMetering();
                    MState = RunningState.RUNNING;
                }
                else
                {
                    MState = RunningState.IDLE;
                    ON_SystemReadyOFF();//系统恢复AI信号OFF，归为IDLE状态
                }
            }

            else
            {
                ON_SystemReadyOFF();//系统恢复AI信号OFF，归为IDLE状态
            }
        }

        /// <summary>
        /// These A and B signal overrides, through ON_BMeteringON, only forward to the base
        /// implementation and add no behaviour of their own.
        /// </summary>
        protected override void ON_ACallOFF()
        {
            base.ON_ACallOFF();

        }

        protected override void ON_ACallON()
        {
            base.ON_ACallON();

        }

        protected override void ON_ADischargeOFF()
        {
            base.ON_ADischargeOFF();

        }

        protected override void ON_ADischargeON()
        {
            base.ON_ADischargeON();
        }

        protected override void ON_ADischargeReadyOFF()
        {
            base.ON_ADischargeReadyOFF();
        }

        protected override void ON_ADischargeReadyON()
        {
            base.ON_ADischargeReadyON();
        }

        protected override void ON_AMeteringOFF()
        {
            base.ON_AMeteringOFF();
        }

        protected override void ON_AMeteringON()
        {
            base.ON_AMeteringON();
        }

        protected override void ON_BCallOFF()
        {
            base.ON_BCallOFF();

        }

        protected override void ON_BCallON()
        {
            base.ON_BCallON();

        }

        protected override void ON_BDischargeOFF()
        {
            base.ON_BDischargeOFF();

        }

        protected override void ON_BDischargeON()
        {
            base.ON_BDischargeON();
        }

        protected override void ON_BDischargeReadyOFF()
        {
            base.ON_BDischargeReadyOFF();
        }

        protected override void ON_BDischargeReadyON()
        {
            base.ON_BDischargeReadyON();
        }

        protected override void ON_BMeteringOFF()
        {
            base.ON_BMeteringOFF();
        }

        protected override void ON_BMeteringON()
        {
            base.ON_BMeteringON();
        }

        /// <summary>
        /// 行队呼叫
        /// </summary>
        protected override void ON_CallA()
        {
            // Only the first entry of strLineNo is used; an empty array means the call is ignored.
            if (strLineNo.Length > 0)
            {
                // A line already present in FeedingSelectQueue is not queued twice, so repeated
                // calls from the same line do nothing until ON_ScaleMiddleDischargeComplete clears
                // the queue.
                if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                {
                    int step;

                    //中间桶
                    if (MiddleDischargeJudge(out step))
                    {
                        FeedingSelectQueue.Add(new CallSelect() { LineNo = strLineNo[0] });
                        // MiddleStartDischarge runs the judge again and, because the queue is now
                        // non-empty, schedules the bucket discharge for the current step.
                        MiddleStartDischarge();
                    }
                }
            }
        }

        protected override void ON_CallB()
        {
            // Line B has no multi-section handling here and keeps the base behaviour.
            base.ON_CallB();
        }

        protected override void ON_Reset()
        {
            base.ON_Reset();
        }

        #endregion Override Function
        
        /// <summary>
        /// ScaleType arrives as "1", "2" or "3" and is compared with FormulaType, and the switch
        /// statements pair those values with HostScale, DeputyScale and LiquidScale.
        /// </summary>
        protected override void ON_ScaleMeteringComplete(string ScaleType)
        {
            try
            {
                base.ON_ScaleMeteringComplete(ScaleType);
                // A work order without a formula for this scale leaves the event without any
                // action beyond the base call.
                ScaleFormulaType scaleFormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();

                if (scaleFormulaType != null)
                {
                    // A section in MiddleDischarge means the material just metered belongs in the
                    // bucket, so the section is moved to MoreSectionDischargeWait, a state
                    // MiddleDischargeJudge accepts as ready, and no discharge flag is written.
                    SectionFormula MiddleDischargeSection = scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.MiddleDischarge).FirstOrDefault();

                    if (MiddleDischargeSection != null)
                    {
                        //一定是中间桶的记量完成
                        MiddleDischargeSection.meteringState = MeteringState.MoreSectionDischargeWait;

                        arrLog = new ArrayList();
                        arrLog.Add(ScaleType + "中间桶有料,磅秤等待下料");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme, ScaleType);
                    }
                    else
                    {
                        // Without a bucket section, the scale's own discharge flag "0" is written;
                        // a ScaleType other than "1" to "3" matches no case and nothing is
                        // written.
                        switch (ScaleType)//ref AutoWeighingSystem.Business.PropertyUI.ScaleType
                        {
                            case "1": //ScaleType.Host:
                                //主磅电子秤组件开始通知PLC排料
                                arrLog = new ArrayList();
                                arrLog.Add("多段主磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme, ScaleType);
                                HostScale.DischargeFlag("0");
                                break;
                            case "2": //ScaleType.Deputy:
                                //副磅电子秤组件开始通知PLC排料
                                arrLog = new ArrayList();
                                arrLog.Add("多段副磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme, ScaleType);
                                DeputyScale.DischargeFlag("0");
                                break;
                            case "3": //ScaleType.Liquid:
                                //液磅电子秤组件开始通知PLC排料
                                arrLog = new ArrayList();
                                arrLog.Add("多段液磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme, ScaleType);
                                LiquidScale.DischargeFlag("0");
                                break;

                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // Exceptions are logged and not rethrown, so one failing event does not stop later
                // PLC events from being handled.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        protected override void ON_ScaleDischargeComplete(string ScaleType)
        {
            // The base call sits outside the try block, so an exception thrown by the base is not
            // caught by the handler below.
            base.ON_ScaleDischargeComplete(ScaleType);
            try
            {
                // After a scale discharges, that scale's check weighing is started; its completion
                // comes back through ON_ScaleMiddleCheckComplete.
                switch (ScaleType)//ref AutoWeighingSystem.Business.PropertyUI.ScaleType
                {
                    case "1": //ScaleType.Host:
                        arrLog = new ArrayList();
                        arrLog.Add("主磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme, ScaleType);
                        //主磅电子秤组件开始校磅
                        HostScale.CheckWeighing();
                        break;
                    case "2": //ScaleType.Deputy:
                        arrLog = new ArrayList();
                        arrLog.Add("副磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme, ScaleType);
                        //副磅电子秤组件开始校磅
                        DeputyScale.CheckWeighing();
                        break;
                    case "3": //ScaleType.Liquid:
                        arrLog = new ArrayList();
                        arrLog.Add("液磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme, ScaleType);
                        //液磅电子秤组件开始校磅
                        LiquidScale.CheckWeighing();
                        break;

                }

            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        protected override void ON_ScaleMiddleCheckComplete(string ScaleType)
        {
            base.ON_ScaleMiddleCheckComplete(ScaleType);
            try
            {
                ScaleFormulaType scaleFormulaType = null;

                scaleFormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();

                if (scaleFormulaType != null)
                {
                    // Metering is re-armed with flag "1" only while this scale still has at least
                    // one section waiting in DownloadFormula, so the next section meters as soon
                    // as the previous one has been checked.
                    if (scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.DownloadFormula).Count() > 0)
                    {

                        switch (ScaleType)//ref AutoWeighingSystem.Business.PropertyUI.ScaleType
                        {
                            case "1": //ScaleType.Host:
                                //主磅电子秤组件开始通知PLC计量
                                HostScale.MeteringFlag("1");
                                break;
                            case "2": //ScaleType.Deputy:
                                //副磅电子秤组件开始通知PLC计量
                                DeputyScale.MeteringFlag("1");
                                break;
                            case "3": //ScaleType.Liquid:
                                //液磅电子秤组件开始通知PLC计量
                                LiquidScale.MeteringFlag("1");
                                break;

                        }
                    }

                }
                // The bucket discharge attempt runs even when no formula matched this scale,
                // because another scale's check may have been the last one the step needed.
                MiddleStartDischarge();
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 中间桶可下料判定
        /// </summary>
        /// <returns></returns>
        private bool MiddleDischargeJudge(out int Step)
        {
            bool result = true;
            ScaleFormulaType scaleFormulaType = null;
            int mStep = 0;
            SectionFormula sectionFormula = null;
            try
            {
                // first stays true until a scale with an unfinished section seeds mStep; scales
                // whose list is null or whose sections are all MiddleDischargeComplete are skipped
                // without clearing it.
                bool first = true;
                foreach (var formula in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    scaleFormulaType = formula;

                    if (scaleFormulaType.listSectionFormulas != null)
                    {
                        if (first)
                        {
                            if (scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                            {
                                // The first pass finds the smallest unfinished Section across all
                                // scales. For example, host sections {1: complete, 2: pending} and
                                // liquid {1: pending} give mStep = 1.
                                mStep = scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Min(s => s.Section);
                                first = false;
                            }
                        }
                        else
                        {
                            if (scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                            {
                                int step = scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Min(s => s.Section);
                                if (step < mStep)
                                {
                                    mStep = step;
                                }
                            }
                        }
                    }
                }
                // If every section is MiddleDischargeComplete, the second pass is skipped and the
                // method returns true with Step 0.
                if (!first)
                {
                    foreach (var formula in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        scaleFormulaType = formula;

                        if (scaleFormulaType.listSectionFormulas != null)
                        {
                            // Scales that have no section with this number are not checked, so
                            // they cannot block the step.
                            sectionFormula = scaleFormulaType.listSectionFormulas.Where(sec => sec.Section == mStep).FirstOrDefault();
                            if (sectionFormula != null)
                            {
                                // Any other state fails the step. With host section 2 in
                                // MoreSectionDischargeWait but liquid section 2 still in
                                // DownloadFormula, the result is false.
                                if (sectionFormula.meteringState != MeteringState.MiddleDischarge
                                    && sectionFormula.meteringState != MeteringState.MoreSectionDischargeWait)
                                {
                                    result = false;
                                }

                            }
                        }
                    }
                }

                Step = mStep;
                return result;
            }
            catch (Exception ex)
            {

                // On an exception the method returns false along with whatever step it had
                // reached, so callers treat the step as not ready.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                Step = mStep;
                return false;
            }

        }

        /// <summary>
        /// 中间桶排料判定 开启启动排料
        /// </summary>
        private void MiddleStartDischarge()
        {
            try
            {
                int AutoScaleStep = 0;
                if (MiddleDischargeJudge(out AutoScaleStep))
                {
                    // The step is saved in AutoScaleStep because ON_ScaleMiddleDischargeComplete
                    // later uses it to decide whether every scale has finished this step.
                    this.AutoScaleStep = AutoScaleStep;

                    // Bucket discharge starts only when a line call is queued; otherwise the
                    // ADischargeReady light is turned on, if it is not already on, to show the
                    // material is waiting.
                    if (FeedingSelectQueue.Count > 0)
                    {
                        MainSacleMiddleDischarge(this.AutoScaleStep);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("没有排料讯号");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme);
                        if (!RealTimeValue.lightsNotify.ADischargeReady)
                        {
                            //料完呼叫灯
                            ON_ADischargeReadyON();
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
        /// 触发主磅中间桶开启排料线程
        /// </summary>
        private void MainSacleMiddleDischarge(int Step)
        {
            // Schedules the bucket discharge on every AutoDischarge scale that has a section
            // numbered Step, giving each scale its own background worker so that its delay does
            // not block the caller or the other scales.
            try
            {
                foreach (var formula in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    if (formula.listSectionFormulas != null)
                    {
                        SectionFormula itemSf = formula.listSectionFormulas.Where(sec => sec.Section == Step).FirstOrDefault();
                        if (itemSf != null)
                        {
                            // FormulaType picks the scale object, and the three cases differ only
                            // in the log text, the real-time flag they read and the scale they
                            // start; any other value starts nothing.
                            switch (formula.FormulaType)
                            {
                                case "1": //ScaleType.Host:
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        DoWorkEventHandler workOrder = (send, args) =>
                                        {
                                            //中间桶排料时线程等待
                                            Thread.Sleep(itemSf.Interval * 1000);

                                            arrLog = new ArrayList();
                                            arrLog.Add("主磅中间桶排料启动");
                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme);
                                            //中间桶对应的排料
                                            if (!RealTimeValue.HostRealTimeValue.isMiddleDischarge)
                                            {
                                                HostScale.MiddleDischargeStartRun();
                                            }

                                            args.Result = 0;
                                        };
                                        b.DoWork += workOrder;
                                        RunWorkerCompletedEventHandler TaskCompleted = (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerCompleted += TaskCompleted;
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                case "2": //ScaleType.Deputy:
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        DoWorkEventHandler workOrder = (send, args) =>
                                        {
                                            //中间桶排料时线程等待
                                            Thread.Sleep(itemSf.Interval * 1000);

                                            arrLog = new ArrayList();
                                            arrLog.Add("副磅中间桶排料启动");
                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme);
                                            //中间桶对应的排料
                                            if (!RealTimeValue.DeputyRealTimeValue.isMiddleDischarge)
                                            {
                                                DeputyScale.MiddleDischargeStartRun();
                                            }

                                            args.Result = 0;
                                        };
                                        b.DoWork += workOrder;
                                        RunWorkerCompletedEventHandler TaskCompleted = (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerCompleted += TaskCompleted;
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                case "3": //ScaleType.Liquid:
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        DoWorkEventHandler workOrder = (send, args) =>
                                        {
                                            //中间桶排料时线程等待
                                            Thread.Sleep(itemSf.Interval * 1000);

                                            arrLog = new ArrayList();
                                            arrLog.Add("液磅中间桶排料启动");
                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme);
                                            //中间桶对应的排料
                                            if (!RealTimeValue.LiquidRealTimeValue.isMiddleDischarge)
                                            {
                                                LiquidScale.MiddleDischargeStartRun();
                                            }

                                            args.Result = 0;
                                        };
                                        b.DoWork += workOrder;
                                        RunWorkerCompletedEventHandler TaskCompleted = (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerCompleted += TaskCompleted;
                                        b.RunWorkerAsync();
                                    }
                                    break;

                            }
                        }
                    }
                }

                // The discharge light is switched on as soon as the workers are queued, before
                // their delays end, and even when no scale had a section with this number.
                if (!RealTimeValue.lightsNotify.ADischarge)
                {
                    //料完呼叫灯OFF
                    ON_ADischargeON();
                }

            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        protected override void ON_ScaleMiddleDischargeComplete(string ScaleType)
        {
            base.ON_ScaleMiddleDischargeComplete(ScaleType);
            try
            {
                bool isAllscale = true;
                // A step counts as finished only when every AutoDischarge scale's sections with
                // section number equal to the stored AutoScaleStep are MiddleDischargeComplete.
                // One scale still pending is enough to stop the check.
                foreach (var formula in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    if (formula.listSectionFormulas.Where(sms => sms.Section == AutoScaleStep && sms.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                    {
                        isAllscale = false;
                        break;
                    }
                }

                // When the step is done on all scales, both discharge lights are turned off if on,
                // the step is logged and the discharge-complete handshake runs.
                if (isAllscale)
                {
                    if (RealTimeValue.lightsNotify.ADischarge)
                    {
                        //料完呼叫灯OFF
                        ON_ADischargeOFF();
                    }

                    if (RealTimeValue.lightsNotify.ADischargeReady)
                    {
                        ON_ADischargeReadyOFF();
                    }

                    arrLog = new ArrayList();
                    arrLog.Add("一段排料完成");
                    arrLog.Add("执行排料完成交握讯号");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme);
                    // Emptying the queue lets the next line call in ON_CallA pass its duplicate
                    // check and be queued again.
                    FeedingSelectQueue.Clear();
                    ON_DischargeCompleteRun();
                }


                // This runs whether the step finished or not; a false argument guarantees the
                // not-complete branch, where individual scales may receive their discharge flags.
                ALLScaleDischargeComplete(isAllscale);
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 所有磅称下料完成
        /// </summary>
        /// <param name="isBatchComplete">是否是所有磅称都下料完成</param>
        private void ALLScaleDischargeComplete(bool isBatchComplete)
        {
            // Decides whether the whole batch is finished, meaning every section of every
            // AutoDischarge scale is MiddleDischargeComplete, and then either records and advances
            // the batch or writes discharge flags to scales that are free to empty.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("本地排料完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme);
                decimal DischargeWeight = 0;
                // The scan stops at the first scale with an unfinished section. In that case
                // DischargeWeight is only partly summed, but it is not read.
                foreach (var formula in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    if (formula.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                    {
                        isBatchComplete = false;
                        break;
                    }
                    foreach (var section in formula.listSectionFormulas)
                    {
                        // The batch weight is the sum of ActualValue over all details of all
                        // sections. Host details of 10.5 and 4.5 plus a liquid detail of 2 give
                        // 17.
                        DischargeWeight += section.listFormulaDetails.Sum(av => av.ActualValue);
                    }
                }

                if (isBatchComplete)
                {
                    WorkOrderCompletionModel workOrderCompletionModel = new WorkOrderCompletionModel();
                    workOrderCompletionModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    workOrderCompletionModel.Batch = CurrentWorkOrder.CurrentBatch;
                    workOrderCompletionModel.BatchWeight = DischargeWeight;
                    // The completion record takes the current batch number and the summed weight
                    // before any work order counters are updated.
                    AddWorkOrderCompletion(workOrderCompletionModel);

                    if (listWorkOrders.Count > 0)
                    {
                        try
                        {
                            // A failure to store the finished batch count is logged, and the
                            // in-memory queue below is still updated.
                            bool IsUpdate = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel() { FinishBatchNum = CurrentWorkOrder.CurrentBatch, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                        }
                        catch (Exception ex)
                        {

                            Log.GetIns().WriteErrorLog(ex, Log.LogType.TagFile);//专资写入报错
                        }


                        // This copies the batch counter into the queued head order so a later
                        // ON_PLCRunning resumes from it.
                        listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;
                    }

                    // When FinishBatch has reached CurrentBatch the work order ends. Otherwise the
                    // next batch formula is loaded and metered.
                    if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                    {

                        try
                        {
                            // State 3 is written when FinishBatch >= Batch or isComplete is true,
                            // and 1 otherwise. FinishBatch 5 with Batch 5 gives 3, and FinishBatch
                            // 3 with Batch 5 and isComplete false gives 1. Any exception is
                            // discarded without logging.
                            bool IsUpdateWorkOrder = b_WorkOrder.UpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { OrderState = (CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch) ? 3 : CurrentWorkOrder.isComplete == true ? 3 : 1, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                        }
                        catch (Exception)
                        {
                        }

                        arrLog = new ArrayList();
                        arrLog.Add("PC Ready 讯号 OFF 启动");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme);

                        // The PC Ready signal is turned off after the work order state is written,
                        // ending the run for this order.
                        SystemResetOFF();
                    }
                    else
                    {

                        if (listWorkOrders.Count > 0)
                        {
                            // The next batch is taken from the head of listWorkOrders; if the
                            // formula cannot be loaded, no metering flag is written and the
                            // station stays where it is.
                            bool isDownload = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);

                            if (isDownload)
                            {
                                BatchStartMetering();
                            }
                        }

                    }

                }
                else
                {
                    // For a batch that is not yet finished, a scale still busy with its bucket,
                    // whether waiting, discharging or being checked, is skipped. Any other scale
                    // that has a section in Discharge receives discharge flag "0".
                    foreach (var itemFormula in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        if (itemFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.MoreSectionDischargeWait
                            || sms.meteringState == MeteringState.MiddleDischarge || sms.meteringState == MeteringState.MiddleChecking).Count() > 0)
                        {
                            continue;
                        }

                        if (itemFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Discharge).Count() > 0)
                        {
                            switch (itemFormula.FormulaType)
                            {
                                case "1": //ScaleType.Host:
                                    HostScale.DischargeFlag("0");
                                    break;
                                case "2": //ScaleType.Deputy:
                                    DeputyScale.DischargeFlag("0");
                                    break;
                                case "3": //ScaleType.Liquid:
                                    LiquidScale.DischargeFlag("0");
                                    break;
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
        /// These remaining overrides only forward to the base implementation, and they are the
        /// points where this station could change those steps.
        /// </summary>
        protected override void ON_DischargeCompleteRun()
        {
            base.ON_DischargeCompleteRun();
        }

        protected override void ON_RemoteDischargeCompleteRun()
        {
            base.ON_RemoteDischargeCompleteRun();
        }

        protected override void ON_SystemReadyOFF()
        {
            base.ON_SystemReadyOFF();

        }

        protected override void ON_UpdateWorkBatch()
        {
            base.ON_UpdateWorkBatch();
        }

        protected override void ON_UpdateWorkOrderState(AutoScale.Model.WorkOrderModel workOrderModel)
        {
            base.ON_UpdateWorkOrderState(workOrderModel);
        }

        protected override void GetWorkOrder(string[] strLineNo)
        {
            base.GetWorkOrder(strLineNo);
        }

        protected override bool UpdateCurrentBatchFormula(string LineNo)
        {
            return base.UpdateCurrentBatchFormula(LineNo);
        }

        protected override bool UpdateCurrentBatchRubberFormula(string WorkOrderNo)
        {
            return base.UpdateCurrentBatchRubberFormula(WorkOrderNo);
        }

        protected override bool UpdateWorkerProcess(string WorkderOrderNo)
        {
            return base.UpdateWorkerProcess(WorkderOrderNo);
        }

        protected override void AddWorkOrderCompletion(WorkOrderCompletionModel workOrderCompletionModel)
        {
            base.AddWorkOrderCompletion(workOrderCompletionModel);
        }

        public override bool UpdateFormulaDetail(string strWorkOrderNO)
        {
            return base.UpdateFormulaDetail(strWorkOrderNO);

        }

        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            return base.UpdateWorkOrderBatch(strWorkOrderNO, Batch, isComplete);

        }

        /// <summary>
        /// isDownload turns true only inside a matched case, so a work order whose AutoDischarge
        /// scales have no DownloadFormula sections, or only unknown FormulaType values, drops the
        /// system-ready signal instead of starting metering.
        /// </summary>
        protected virtual void BatchStartMetering()
        {
            bool isDownload = false;
            foreach (var itemFormula in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
            {
                if (itemFormula.listSectionFormulas != null && itemFormula.listSectionFormulas.Where(ms => ms.meteringState == MeteringState.DownloadFormula).Count() > 0)
                {
                    switch (itemFormula.FormulaType)
                    {
                        case "1": //ScaleType.Host:
                            isDownload = true;
                            HostScale.MeteringFlag("1");
                            arrLog = new ArrayList();
                            arrLog.Add("Write 主磅计量旗标 1(通知PLC下载新的配方)");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme);
                            break;
                        case "2": //ScaleType.Deputy:
                            isDownload = true;//启动副磅记量
                            DeputyScale.MeteringFlag("1");
                            arrLog = new ArrayList();
                            arrLog.Add("Write 副磅计量旗标 1(通知PLC下载新的配方)");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme);
                            break;
                        case "3": //ScaleType.Liquid:
                            isDownload = true;//启动液磅记量
                            LiquidScale.MeteringFlag("1");
                            arrLog = new ArrayList();
                            arrLog.Add("Write 液磅计量旗标 1(通知PLC下载新的配方)");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.programme);
                            break;
                    }
                }
            }
            if (!isDownload)
            {
                ON_SystemReadyOFF();//系统恢复AI信号OFF，归为IDLE状态
            }
        }
    }
}
