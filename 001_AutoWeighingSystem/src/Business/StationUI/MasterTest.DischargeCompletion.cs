/*
 * Finishes discharge cycles for the host, deputy and liquid scales (formula types "1", "2" and
 * "3") of the current work order, looking only at formulas whose FormulaTypeSelection is
 * AutoDischarge. The Section… and Middle… methods read the metering state of each type's section
 * formulas and switch discharge outputs. When every required type is done, they call
 * ALLScaleDischargeComplete, which branches on SystemSetting.MachineType to write the finished
 * batch and order state through b_WorkOrder, re-arm metering for the next batch, or drop the
 * system-ready output. MachineType "1" hands off to MoreLineDischargeComplete, which pops the
 * heads of FeedingSelectQueue and CallSelectQueue and starts the next order if one remains. All
 * methods share CurrentWorkOrder, listWorkOrders, both queues, AutoScaleStep and the arrLog field,
 * and each one logs and swallows its own exceptions.
 */
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.ConvertDataHelper;
using AutoWeighingSystem.Business.Common.Device;
using AutoWeighingSystem.Business.Common.SystemClass;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.ComponentModel;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.StationUI.ScaleStation;
using Common;
using AutoScale.Model;
using AutoScale.BLL.AWS;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// MasterTest.xaml 的互動邏輯
    /// </summary>
    public partial class MasterTest : UserControl
    {
        /// <summary>
        /// 主磅異常排料
        /// </summary>
        private void SectionDischargeComplete()       //2017.6.27
        {
            // Builds one flag per scale type: true when that type's first section formula is
            // DischargeComplete. In the same pass it adds up actual weights, so the completion
            // record can carry the batch weight.
            try
            {
                //增加多料的判断
                Dictionary<string, bool> secData = new Dictionary<string, bool>();//記錄製程

                // Running total of ActualValue over the first section formula of every
                // AutoDischarge scale type; it becomes BatchWeight of the completion record.
                decimal s = 0;
                // Shared by all three cases and overwritten on each loop pass; it only ever holds
                // the section being looked at now.
                SectionFormula loseEffSF = null;
                // Formulas of any other FormulaTypeSelection are skipped, so they neither add
                // weight nor block completion.
                foreach (var sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    // The three cases differ only in the dictionary key. For example, types "1"
                    // DischargeComplete and "3" Metering give {"1":true, "3":false}.
                    switch (sft.FormulaType)
                    {
                        case "1":
                            // Only the first section formula of the type is checked; later
                            // sections of the same type play no part here.
                            loseEffSF = sft.listSectionFormulas.FirstOrDefault<SectionFormula>();//目前主料的料
                            if (loseEffSF != null)
                            {
                                // Weight is added before the state check. It is only used when
                                // every type turns out complete, because otherwise nothing is
                                // recorded.
                                s += loseEffSF.listFormulaDetails.Sum(av => av.ActualValue);
                                // Any state other than DischargeComplete counts as not finished
                                // for this type.
                                if (loseEffSF.meteringState == MeteringState.DischargeComplete)
                                {
                                    // On a duplicate type the first recorded flag stands and later
                                    // formulas of that type cannot change it, though their weight
                                    // was still added to s.
                                    if (!secData.ContainsKey("1"))
                                    { secData.Add("1", true); }
                                }
                                else
                                {
                                    // A type that has started but not finished discharging blocks
                                    // the batch completion below.
                                    if (!secData.ContainsKey("1"))
                                    { secData.Add("1", false); }
                                }
                            }
                            else
                            {
                                // A type with no section formula at all is treated as not
                                // finished, so it also blocks completion.
                                if (!secData.ContainsKey("1"))
                                { secData.Add("1", false); }
                            }
                            break;
                        // Same rule as case "1", keyed "2".
                        case "2":
                            // First section formula of the type-"2" scale, checked like type "1".
                            loseEffSF = sft.listSectionFormulas.FirstOrDefault<SectionFormula>();//目前副料的料
                            if (loseEffSF != null)
                            {
                                // Adds the type-"2" weight to the same batch total s.
                                s += loseEffSF.listFormulaDetails.Sum(av => av.ActualValue);
                                if (loseEffSF.meteringState == MeteringState.DischargeComplete)
                                {
                                    // First flag recorded for "2" wins if the type appears again.
                                    if (!secData.ContainsKey("2"))
                                    { secData.Add("2", true); }
                                }
                                else
                                {
                                    // Not yet DischargeComplete, so type "2" blocks completion.
                                    if (!secData.ContainsKey("2"))
                                    { secData.Add("2", false); }
                                }
                            }
                            else
                            {
                                // No section formula for type "2" counts as unfinished.
                                if (!secData.ContainsKey("2"))
                                { secData.Add("2", false); }
                            }
                            break;
                        // Same rule as case "1", keyed "3".
                        case "3":
                            // First section formula of the type-"3" scale, checked like type "1".
                            loseEffSF = sft.listSectionFormulas.FirstOrDefault<SectionFormula>();//目前液體的料
                            if (loseEffSF != null)
                            {
                                // Adds the type-"3" weight to the batch total s.
                                s += loseEffSF.listFormulaDetails.Sum(av => av.ActualValue);
                                if (loseEffSF.meteringState == MeteringState.DischargeComplete)
                                {
                                    // First flag recorded for "3" wins if the type appears again.
                                    if (!secData.ContainsKey("3"))
                                    { secData.Add("3", true); }
                                }
                                else
                                {
                                    // Not yet DischargeComplete, so type "3" blocks completion.
                                    if (!secData.ContainsKey("3"))
                                    { secData.Add("3", false); }
                                }
                            }
                            else
                            {
                                // No section formula for type "3" counts as unfinished.
                                if (!secData.ContainsKey("3"))
                                { secData.Add("3", false); }
                            }
                            break;
                        // Other FormulaType values add neither a flag nor weight.
                        default:
                            break;
                    }
                }
                // An empty dictionary means no AutoDischarge formula of type "1" to "3" exists,
                // and the method then does nothing.
                if (secData.Count != 0)
                {
                    // Every recorded type must be true. A single false flag leaves the outputs and
                    // order state untouched until a later call.
                    if (secData.Values.Where(b => b == false).Count() == 0)
                    {
                        // Order matters: the A discharge output goes off first, then the
                        // completion weight is recorded. After that the order bookkeeping runs and
                        // the local handshake is sent last.
                        ADischargeOFF();
                        // 记录一笔完工数
                        AutoScale.Model.AWS.WorkOrderCompletionModel wOrderCompletion = new AutoScale.Model.AWS.WorkOrderCompletionModel();
                        // The completion record is tied to the current order number and batch.
                        wOrderCompletion.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                        wOrderCompletion.Batch = CurrentWorkOrder.CurrentBatch;//完成工单的当前批次
                        // s is the total of the first section of every type, for example 12.5 +
                        // 3.0 + 1.2 = 16.7.
                        wOrderCompletion.BatchWeight = s;
                        AddWorkOrderCompletion(wOrderCompletion);

                        // Passes true. In MachineType "2" the flag is recomputed from all
                        // sections, so it can still end up false there.
                        ALLScaleDischargeComplete(true);
                        // Sends the local discharge-complete handshake once the bookkeeping has
                        // run.
                        DischargeCompleteRun();
                    }                                     
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining steps and is only logged.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 主磅異常多主料跑料
        /// </summary>
        private void SectionMoreLineDischargeComplete()//2018-1-3
        {
            // Same all-types-complete check as SectionDischargeComplete, but with no weight total.
            // On completion it routes the handshake by which line heads the feeding queue.
            try
            {
                // Per-type completion flags, keyed by FormulaType.
                Dictionary<string, bool> secData = new Dictionary<string, bool>();//記錄製程
                // Reused across the three cases for the section being checked.
                SectionFormula loseEffSF = null;
                // Only AutoDischarge formulas are inspected.
                foreach (var sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {

                    // Cases "1" to "3" apply the same first-section DischargeComplete test, keyed
                    // by type.
                    switch (sft.FormulaType)
                    {
                        case "1":
                            // First section formula of the type-"1" scale.
                            loseEffSF = sft.listSectionFormulas.FirstOrDefault<SectionFormula>();//目前主料的料
                            // A missing section formula counts as unfinished.
                            if (loseEffSF != null)
                            {
                                // DischargeComplete marks type "1" finished.
                                if (loseEffSF.meteringState == MeteringState.DischargeComplete)
                                {
                                    // First flag recorded for a type is kept on duplicates.
                                    if (!secData.ContainsKey("1"))
                                    { secData.Add("1", true); }
                                }
                                else
                                {
                                    // Any other state leaves type "1" unfinished.
                                    if (!secData.ContainsKey("1"))
                                    { secData.Add("1", false); }
                                }
                            }
                            else
                            {
                                // No section formula for type "1" counts as unfinished.
                                if (!secData.ContainsKey("1"))
                                { secData.Add("1", false); }
                            }
                            // Leaves the switch and moves on to the next formula type.
                            break;
                        // Same test for type "2".
                        case "2":
                            // First section formula of the type-"2" scale.
                            loseEffSF = sft.listSectionFormulas.FirstOrDefault<SectionFormula>();//目前副料的料
                            if (loseEffSF != null)
                            {
                                // DischargeComplete marks type "2" finished.
                                if (loseEffSF.meteringState == MeteringState.DischargeComplete)
                                {
                                    // First flag recorded for "2" is kept on duplicates.
                                    if (!secData.ContainsKey("2"))
                                    { secData.Add("2", true); }
                                }
                                else
                                {
                                    // Any other state leaves type "2" unfinished.
                                    if (!secData.ContainsKey("2"))
                                    { secData.Add("2", false); }
                                }
                            }
                            else
                            {
                                // No section formula for type "2" counts as unfinished.
                                if (!secData.ContainsKey("2"))
                                { secData.Add("2", false); }
                            }
                            break;
                        // Same test for type "3".
                        case "3":
                            // First section formula of the type-"3" scale.
                            loseEffSF = sft.listSectionFormulas.FirstOrDefault<SectionFormula>();//目前液體的料
                            if (loseEffSF != null)
                            {
                                // DischargeComplete marks type "3" finished.
                                if (loseEffSF.meteringState == MeteringState.DischargeComplete)
                                {
                                    // First flag recorded for "3" is kept on duplicates.
                                    if (!secData.ContainsKey("3"))
                                    { secData.Add("3", true); }
                                }
                                else
                                {
                                    // Any other state leaves type "3" unfinished.
                                    if (!secData.ContainsKey("3"))
                                    { secData.Add("3", false); }
                                }
                            }
                            else
                            {
                                // No section formula for type "3" counts as unfinished.
                                if (!secData.ContainsKey("3"))
                                { secData.Add("3", false); }
                            }
                            break;
                        // Other FormulaType values are ignored.
                        default:
                            break;
                    }
                }
                // Nothing happens when no AutoDischarge formula of type "1" to "3" exists.
                if (secData.Count != 0)
                {
                    // Proceeds only when no recorded type is false.
                    if (secData.Values.Where(b => b == false).Count() == 0)
                    {
                        // Everything below needs a queued feeding request and strLineNo with a
                        // Length above 1. If either is missing, even a fully finished batch
                        // changes no outputs and ALLScaleDischargeComplete is not called.
                        if (FeedingSelectQueue.Count > 0 && strLineNo.Length > 1)
                        {
                            // Copies the current batch into the listWorkOrders entry for the
                            // current line. If no entry has that LineNo, the copy is skipped.
                            WorkOrder wOrder = listWorkOrders.Where(ln => ln.LineNo == CurrentWorkOrder.LineNo).FirstOrDefault();
                            if (wOrder != null)
                            {
                                wOrder.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                            }
                            // The head of the feeding queue picks the side. A match with
                            // strLineNo[0] takes the A/local path; any other line takes the
                            // B/remote path.
                            if (FeedingSelectQueue[0].LineNo == strLineNo[0])
                            {
                                // Clears the metering flag and the production line number shown by
                                // the real-time notifiers before the outputs drop.
                                RealTimeValue.currentMeteringNotify.MeteringState = false;
                                RealTimeValue.currentProductionNotify.LineNo = "";
                                // Local path: A discharge output off, then discharge-ready off,
                                // then the local handshake.
                                ADischargeOFF();
                                DischargeReadyOFF();
                                DischargeCompleteRun();
                            }
                            else
                            {
                                // Remote path clears the same notifier values as the local path.
                                RealTimeValue.currentMeteringNotify.MeteringState = false;
                                RealTimeValue.currentProductionNotify.LineNo = "";
                                // Remote path: B discharge output off, then B discharge-ready off,
                                // then the remote handshake.
                                BDischargeOFF();
                                DischargeBReadyOFF();
                                RemoteDischargeCompleteRun();
                            }
                            // Runs after either handshake, so the order bookkeeping follows the
                            // signal to the line.
                            ALLScaleDischargeComplete(true);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here is logged and skips any remaining steps.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 多單跑排料
        /// scaleType == 1  主料
        /// scaleType == 2  副料
        /// scaleType == 3  液體
        /// </summary>
        private void MoreSectionDischargeComplete(string scaleType)//2018-1-3
        {
            // Starts the weigh check on the one scale named by scaleType; the other scales are not
            // touched.
            try
            {
                // Any value other than "1", "2" or "3" does nothing and logs nothing.
                switch (scaleType)
                {
                    case "1":
                        // arrLog is a shared field and is replaced before each log write, so
                        // earlier messages are not written again.
                        arrLog = new ArrayList();
                        arrLog.Add("主磅开始校磅，获取中间桶以及中间桶允差值"); Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoScale);
                        // Host scale (type "1") weigh check.
                        HostScale.CheckWeighing();
                        break;
                    case "2":
                        // Fresh log buffer for the type-"2" message.
                        arrLog = new ArrayList();
                        arrLog.Add("副磅开始校磅，获取中间桶以及中间桶允差值"); Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoScale);
                        // Deputy scale (type "2") weigh check.
                        DeputyScale.CheckWeighing();
                        break;
                    case "3":
                        // Fresh log buffer for the type-"3" message.
                        arrLog = new ArrayList();
                        arrLog.Add("液磅开始校磅，获取中间桶以及中间桶允差值"); Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoScale);
                        // Liquid scale (type "3") weigh check.
                        LiquidScale.CheckWeighing();
                        break;
                    // Unknown scale types are ignored.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors from CheckWeighing are logged, not rethrown.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 進行開門排料或跑下一個料排料
        /// 根据标志位去判断进入哪个排料系统
        /// scaleNum == 1 主料；scaleNum == 2  副料 ； scaleNum == 3 液体
        /// </summary>
        private void MiddleStartDischarge()//2018-1-3
        {
            // Opens the middle-bucket door for every AutoDischarge scale type that has a section
            // at the current step. It then turns the A discharge output on.
            try
            {
                // ISWaitFeeding writes the AutoScaleStep field through out. That step value is
                // what this method and MiddleDischargeComplete use to pick sections. When it
                // returns false, nothing happens and nothing is logged.
                if (ISWaitFeeding(out AutoScaleStep))
                {
                    // With an empty feeding queue no door is opened; only a log line is written.
                    if (FeedingSelectQueue.Count > 0)
                    {
                        //根据WorkOrder配方类型开始跑料
                        foreach (var sft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                        {
                            // A type whose section list is null is skipped here.
                            if (sft.listSectionFormulas != null)
                            {
                                // Only the section whose Section equals AutoScaleStep is
                                // discharged. A type with no section at that step is skipped.
                                SectionFormula itemSf = sft.listSectionFormulas.Where(sec => sec.Section == AutoScaleStep).FirstOrDefault<SectionFormula>();
                                if (itemSf != null)
                                {
                                    // Each type's door command runs on its own BackgroundWorker.
                                    // The commands for several scales can therefore run at the
                                    // same time, and this method returns without waiting for them.
                                    switch (sft.FormulaType)
                                    {
                                        case "1":
                                            // Host scale door discharge for the matched section.
                                            using (BackgroundWorker bw1 = new BackgroundWorker())
                                            {
                                                // itemSf is captured by the lambda; each loop pass
                                                // declares a new itemSf, so each worker gets its own
                                                // section.
                                                bw1.DoWork += (e, a) =>
                                                {
                                                    HostScale.MiddleOpenDoorDischarge(itemSf);
                                                };
                                                bw1.RunWorkerCompleted += (e, a) =>
                                                {
                                                    // The worker disposes itself once its work has
                                                    // finished.
                                                    bw1.Dispose();
                                                };
                                                // Starts the work on a background thread and returns
                                                // at once.
                                                bw1.RunWorkerAsync();
                                            }
                                            break;
                                        // Deputy scale, same pattern as type "1".
                                        case "2":
                                            using (BackgroundWorker bw2 = new BackgroundWorker())
                                            {
                                                // Deputy scale door discharge for the matched
                                                // section.
                                                bw2.DoWork += (e, a) =>
                                                {
                                                    DeputyScale.MiddleOpenDoorDischarge(itemSf);
                                                };
                                                bw2.RunWorkerCompleted += (e, a) =>
                                                {
                                                    // The deputy worker disposes itself on completion.
                                                    bw2.Dispose();
                                                };
                                                // Starts the deputy discharge without waiting.
                                                bw2.RunWorkerAsync();
                                            }
                                            break;
                                        // Liquid scale, same pattern as type "1".
                                        case "3":
                                            using (BackgroundWorker bw3 = new BackgroundWorker())
                                            {
                                                // Liquid scale door discharge for the matched
                                                // section.
                                                bw3.DoWork += (e, a) =>
                                                {
                                                    LiquidScale.MiddleOpenDoorDischarge(itemSf);
                                                };
                                                bw3.RunWorkerCompleted += (e, a) =>
                                                {
                                                    // The liquid worker disposes itself on completion.
                                                    bw3.Dispose();
                                                };
                                                // Starts the liquid discharge without waiting.
                                                bw3.RunWorkerAsync();
                                            }
                                            break;
                                        // Other formula types start no discharge.
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                        // Turned on right after the workers start, even when no section matched
                        // AutoScaleStep, and before any door command has finished.
                        ADischargeON();
                    }
                    else
                    {
                        // Only a log entry marks the missing feeding request.
                        arrLog = new ArrayList();
                        arrLog.Add("没有排料讯号");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoScale);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from ISWaitFeeding or setting up the workers end up here.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 中间排料排完
        /// </summary>
        private void MiddleDischargeComplete()//2018-1-3
        {
            // Decides whether every section at AutoScaleStep has reached MiddleDischargeComplete,
            // then runs the step handshakes. Sections at other steps are ignored.
            try
            {
                //根据订单类型去判断排料排完 AutoScale单号还是手动物料代码
                bool isScaleTypeFinish = true;
                // Starts true, so an order with no AutoDischarge formula counts as finished.
                foreach (var sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    // One section at the current step in any other state ends the scan. For
                    // example, sections at step 2 in states {MiddleDischargeComplete,
                    // MiddleDischarge} give false.
                    if (sft.listSectionFormulas.Where(sms => sms.Section == AutoScaleStep && sms.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                    {
                        isScaleTypeFinish = false;
                        break;
                    }
                }
                // The step handshakes run only when every section at the current step is done.
                if (isScaleTypeFinish)
                {
                    // Drops the A discharge output before the process confirmations are sent.
                    ADischargeOFF();
                    //添加本地排料讯号
                    arrLog = new ArrayList();
                    // Fresh log buffer holding two messages for this step.
                    arrLog.Add("一段排料完成");
                    arrLog.Add("执行排料完成交握讯号");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoScale);
                    // First, update, and last process confirmation for the current step are sent
                    // in that order.
                    FirstProcessConfirmation(AutoScaleStep, "IN1");
                    UpdateProcessState(AutoScaleStep, "IN1");
                    LastProcessConfirmation(AutoScaleStep, "IN1");
                    // The queue is emptied before the handshake, so later queue checks see no
                    // pending request.
                    FeedingSelectQueue.Clear();
                    // Local discharge-complete handshake.
                    DischargeCompleteRun();
                    // Fresh log buffer for the message before the next-discharge check.
                    arrLog = new ArrayList();
                    arrLog.Add("主磅中间桶排料完成,开始执行判断下一个料是否是主料，显示备妥");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoScale);
                    //判断是否为主料,进行本地排料
                    RubberDischargeCompleteNextDischarge();
                }
                // Called whether or not the step finished. For MachineType "0" it still drops
                // discharge-ready, clears the queue and writes the finished batch, because that
                // branch never reads the flag.
                ALLScaleDischargeComplete(isScaleTypeFinish);
            }
            catch (Exception ex)
            {
                // Errors from any of the handshake or confirmation calls are logged here.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 整个订单是否加量完成
        /// </summary>
        private void ALLScaleDischargeComplete(bool isBatchComplete)//2017.6.27
        {
            // Always logs and drops discharge-ready first. After that the work depends on
            // MachineType: "0" does standalone batch bookkeeping, "1" does multi-line handling,
            // and "2" checks every section before closing the batch.
            try
            {
                // Fresh log buffer; written on every call, finished or not.
                arrLog = new ArrayList();
                arrLog.Add("本地排料完成"); Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoScale);

                // Discharge-ready goes off for every machine type.
                DischargeReadyOFF();


                //更新总的订单的累计批次
                switch (AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.MachineType)
                {
                    // Standalone mode ignores isBatchComplete.
                    case "0"://单机版
                        // Empties the feeding queue before the batch bookkeeping.
                        FeedingSelectQueue.Clear();
                        // Skips the backend write and list update when no work order is loaded.
                        if (listWorkOrders.Count > 0)
                        {
                            // The result is assigned and never read; only the catch affects the
                            // flow.
                            bool res;
                            try
                            {
                                // Writes CurrentBatch as the finished batch count of the current
                                // order.
                                res = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel() { WorkOrderNo = CurrentWorkOrder.WorkOrderNo, FinishBatchNum = CurrentWorkOrder.CurrentBatch });
                            }
                            catch (Exception ex)
                            {
                                // A failed backend write is logged as WebApi and the local steps
                                // still run.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.WebApi);
                            }
                            listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;//计算机容器capacity排序的listWorkOrders里面的CurrentBatch毫无用处，但是待料显示是读取的listWorkOrders
                            // Fresh log buffer for the current-batch message.
                            arrLog = new ArrayList();
                            arrLog.Add("当前批次" + CurrentWorkOrder.CurrentBatch);
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Info);
                        }
                        // More batches remain while FinishBatch exceeds CurrentBatch. With
                        // FinishBatch 5 and CurrentBatch 3 metering is re-armed; with 5 and 5 the
                        // order is closed.
                        if (CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch)//料未跑完继续跑
                        {
                            #region 订单信息处理
                            // No work order in the list means no re-arm.
                            if (listWorkOrders.Count > 0)
                            {
                                // Loads the next batch's formula for the first listed order's
                                // line. On false, no scale is re-armed.
                                bool clearStop = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                                if (clearStop)//continue submit formula parameter
                                {
                                    // bflag is set below and not read afterwards.
                                    bool bflag = false;//表示没有订单数据
                                    // Re-arms metering only on the scales whose type appears in
                                    // the AutoDischarge formulas.
                                    foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                                    {
                                        // Type "1" re-arms the host scale, "2" the deputy scale
                                        // and "3" the liquid scale.
                                        switch (sft.FormulaType)
                                        {
                                            case "1":
                                                // Type "1" present.
                                                bflag = true;
                                                //主磅
                                                HostScale.MeteringFlag("1");
                                                break;
                                            // Type "2" present.
                                            case "2":
                                                bflag = true;
                                                //副磅
                                                DeputyScale.MeteringFlag("1");
                                                break;
                                            // Type "3" present.
                                            case "3":
                                                bflag = true;
                                                //液磅
                                                LiquidScale.MeteringFlag("1");
                                                break;
                                            // Other types re-arm nothing.
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                        else//判断所有订单跑完料
                        {
                            #region 订单信息处理
                            // Backend failure is logged as WebApi and the schedule refresh still
                            // runs.
                            try
                            {
                                // State is 3 when FinishBatch reaches Batch or isComplete is set,
                                // otherwise 1. For example, Batch 10, FinishBatch 6 and isComplete
                                // false give 1.
                                bool resOrderState = b_WorkOrder.UpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? 3 : (CurrentWorkOrder.isComplete ? 3 : 1), WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.WebApi);
                            }
                            // refreshSchedule runs only if something has subscribed to it. It follows the
                            // order state update.
                            if (refreshSchedule != null)
                            {
                                this.refreshSchedule();
                            }
                            #endregion
                            #region 更新PC Ready IO讯号状态
                            // The system-ready output goes off once the order is closed.
                            SystemReadyOFF();
                            #endregion
                        }
                        break;
                    // Multi-line handling is fully delegated.
                    case "1":
                        // Handles both queues and the choice of the next order.
                        MoreLineDischargeComplete();
                        break;
                    // Unlike "0", this branch recomputes completion from every section of every
                    // type, whatever the step.
                    case "2":
                        //更新完工数
                        decimal BatchData = 0;
                        // Totals ActualValue over all sections of every type. The scan stops at
                        // the first type with an unfinished section, so the total is only complete
                        // when the batch is.
                        foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                        {
                            //取得配方是否全部跑完
                            if (sft.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                            {
                                // Overwrites the caller's flag, so passing true does not force
                                // completion.
                                isBatchComplete = false;
                                // Stops scanning further types.
                                break;
                            }
                            else//计算产量
                            {
                                foreach (SectionFormula sf in sft.listSectionFormulas)
                                {
                                    // Adds every section's actual weight, across all steps of this
                                    // type.
                                    BatchData += sf.listFormulaDetails.Sum(av => av.ActualValue);
                                }
                            }
                        }
                        //判断单批次的数据是否完成，然后去处理相关逻辑业务，执行合批；如果订单累计批次 > 单批次，订单累计批次进1
                        if (isBatchComplete)
                        {
                            #region  记录完工日志
                            // Completion record with the batch weight summed above.
                            AutoScale.Model.AWS.WorkOrderCompletionModel wOrderCompletion = new AutoScale.Model.AWS.WorkOrderCompletionModel();
                            wOrderCompletion.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                            wOrderCompletion.Batch = CurrentWorkOrder.CurrentBatch;//完成工单的当前批次
                            wOrderCompletion.BatchWeight = BatchData;
                            AddWorkOrderCompletion(wOrderCompletion);
                            // Skips the backend write and list update when no work order is
                            // loaded.
                            if (listWorkOrders.Count > 0)
                            {
                                // res is not read afterwards.
                                bool res;
                                try
                                {
                                    // Writes CurrentBatch as the finished batch count of the
                                    // current order.
                                    res = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel() { WorkOrderNo = CurrentWorkOrder.WorkOrderNo, FinishBatchNum = CurrentWorkOrder.CurrentBatch });
                                }
                                catch (Exception ex)
                                {
                                    // A failed write is logged as WebApi and the flow continues.
                                    Log.GetIns().WriteErrorLog(ex, Log.LogType.WebApi);
                                }
                                // Keeps the first listed order's batch in step with the current
                                // order.
                                listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;
                            }
                            #endregion
                            #region 订单状态更新
                            // Same continue-or-close test as in "0".
                            if (CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch)//料未跑完继续跑
                            {
                                #region 执行液磅料门开排料讯号
                                // No work order in the list means no re-arm.
                                if (listWorkOrders.Count > 0)
                                {
                                    // Loads the next batch's formula; on false nothing is
                                    // re-armed.
                                    bool clearStop = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                                    if (clearStop)//continue submit formula parameter
                                    {
                                        // bflag is set below and not read afterwards.
                                        bool bflag = false;//表示没有订单数据
                                        // Re-arms metering on the scales whose type appears in the
                                        // AutoDischarge formulas.
                                        foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                                        {
                                            // Type "1" re-arms the host scale, "2" the deputy
                                            // scale and "3" the liquid scale.
                                            switch (sft.FormulaType)
                                            {
                                                case "1":
                                                    // Type "1" present.
                                                    bflag = true;
                                                    //主磅
                                                    HostScale.MeteringFlag("1");
                                                    break;
                                                // Type "2" present.
                                                case "2":
                                                    bflag = true;
                                                    //副磅
                                                    DeputyScale.MeteringFlag("1");
                                                    break;
                                                // Type "3" present.
                                                case "3":
                                                    bflag = true;
                                                    //液磅
                                                    LiquidScale.MeteringFlag("1");
                                                    break;
                                                // Other types re-arm nothing.
                                                default:
                                                    break;
                                            }
                                        }

                                        // Unlike "0", this branch also turns the A metering output
                                        // on after the flags are set.
                                        AMeteringON();

                                    }
                                }
                                #endregion
                            }
                            else//判断所有订单跑完料
                            {
                                #region 订单信息处理
                                // Same state rule as in "0"; 3 when finished or isComplete, else
                                // 1.
                                try
                                {
                                    // State 3 when FinishBatch reaches Batch or isComplete is set,
                                    // otherwise 1.
                                    bool resOrderState = b_WorkOrder.UpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? 3 : (CurrentWorkOrder.isComplete ? 3 : 1), WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                                }
                                catch (Exception)
                                {
                                }
                                // The schedule refresh runs only when something has subscribed.
                                if (refreshSchedule != null)
                                {
                                    this.refreshSchedule();
                                }
                                #endregion
                                #region 更新PC Ready IO讯号状态
                                // Fresh log buffer before the system-ready output drops.
                                arrLog = new ArrayList();
                                arrLog.Add("PC Ready 讯号 OFF 启动");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoScale);
                                // The system-ready output goes off.
                                SystemReadyOFF();
                                #endregion
                            }
                            #endregion

                        }
                        else//料没有跑完
                        {
                            // For an unfinished batch, finds each scale type that is idle but
                            // still has a section in Discharge, and resets its discharge flag to
                            // "0".
                            foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                            {
                                //取得配方是否全部跑完
                                if (sft.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.MoreSectionDischargeWait || sms.meteringState == MeteringState.MiddleDischarge || sms.meteringState == MeteringState.Metering || sms.meteringState == MeteringState.MiddleChecking).Count() > 0)
                                {
                                    //还在排料
                                    continue;
                                }
                                else
                                {
                                    //料没有跑完排料
                                    if (sft.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Discharge).Count() > 0)
                                    {
                                        // The reset goes to the scale matching the formula type.
                                        switch (sft.FormulaType)
                                        {
                                            // Type "1": reset on the host scale.
                                            case "1":
                                                // Discharge flag "0" on the host scale.
                                                HostScale.DischargeFlag("0");
                                                break;
                                            // Type "2": reset on the deputy scale.
                                            case "2":
                                                // Discharge flag "0" on the deputy scale.
                                                DeputyScale.DischargeFlag("0");
                                                break;
                                            // Type "3": reset on the liquid scale.
                                            case "3":
                                                // Discharge flag "0" on the liquid scale.
                                                LiquidScale.DischargeFlag("0");
                                                break;
                                            // Other types get no reset.
                                            default:
                                                break;
                                        }
                                    }
                                }

                            }



                        }
                        // Leaves the MachineType switch.
                        break;
                    default:
                        // Unknown machine types only log and drop discharge-ready.
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors anywhere in the branches are logged here.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 多线订单处理完成后的操作
        /// </summary>
        private void MoreLineDischargeComplete()//2018-1-3
        {
            // Finishes the order at the head of FeedingSelectQueue, pops both queues, and then
            // either starts the next production or drops system-ready.
            try
            {
                #region 订单信息处理
                // With an empty feeding queue no order bookkeeping happens, but the call queue and
                // the next-order check still run.
                if (FeedingSelectQueue.Count > 0)
                {
                    // The head of the queue picks the order by LineNo; the first match is used.
                    WorkOrder OrderInfo = listWorkOrders.Where(ln => ln.LineNo == FeedingSelectQueue[0].LineNo).FirstOrDefault();
                    if (OrderInfo != null)
                    {
                        // Updates the listed order's batch before the backend write.
                        OrderInfo.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                        //设置单号当前批次
                        bool res;
                        try
                        {
                            // Writes CurrentBatch as the finished batch count of the current
                            // order.
                            res = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel() { WorkOrderNo = CurrentWorkOrder.WorkOrderNo, FinishBatchNum = CurrentWorkOrder.CurrentBatch });
                        }
                        catch (Exception ex)
                        {
                            // A failed write is logged as WebApi and the flow continues.
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.WebApi);
                        }
                        // When the current batch has reached FinishBatch, the local order is done,
                        // so its state is written and refreshSchedule is raised.
                        if (!(CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch))//本地单料跑完
                        {
                            try
                            {
                                // State 3 when FinishBatch reaches Batch or isComplete is set,
                                // otherwise 1; a failure here is dropped without a log.
                                bool resOrderState = b_WorkOrder.UpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? 3 : (CurrentWorkOrder.isComplete ? 3 : 1), WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                            }
                            catch (Exception)
                            {
                            }
                            // The schedule refresh runs only when something has subscribed.
                            if (refreshSchedule != null)
                            {
                                this.refreshSchedule();
                            }
                        }
                    }
                    // The head is removed even when no order matched its LineNo.
                    FeedingSelectQueue.RemoveAt(0);
                }
                #endregion
                // Each completion also pops one entry from the call queue when it has one.
                if (CallSelectQueue.Count > 0)
                {
                    CallSelectQueue.RemoveAt(0);
                }
                //判断是否还有订单需要跑料
                bool isWorkBuilding = false;
                // Any listed order with CurrentBatch below FinishBatch keeps production going. For
                // example, orders at 3/5 and 5/5 lead to RunningProduction, while 5/5 and 4/4 drop
                // system-ready.
                foreach (WorkOrder wo in listWorkOrders)
                {
                    if (wo.CurrentBatch < wo.FinishBatch)
                    {
                        // One unfinished order is enough to continue.
                        isWorkBuilding = true;
                    }
                }
                if (isWorkBuilding)
                {
                    // Starts the next production run.
                    RunningProduction();
                }
                else
                {
                    #region 更新PC Ready IO讯号状态
                    // Fresh log buffer before system-ready drops.
                    arrLog = new ArrayList();
                    arrLog.Add("PC Ready 讯号 OFF 启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoScale);
                    // Every order is finished, so the system-ready output goes off.
                    SystemReadyOFF();
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Errors are logged here and the later steps are skipped.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #region 排料完成交握讯号
        /// <summary>
        /// 排料完成交握讯号
        /// </summary>
        private void DischargeCompleteRun()//2017.6.27
        {
            // Sends the local discharge-complete handshake; when MNDischargeComplete is null,
            // nothing is sent and nothing is logged.
            try
            {
                // No device object, no handshake.
                if (MNDischargeComplete != null)
                {
                    // Fresh log buffer before the handshake.
                    arrLog = new ArrayList();
                    arrLog.Add("本地排料完成交握讯号启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoScale);
                    // Starts the device action; the result is reported separately.
                    MNDischargeComplete.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                // A failed device action is only logged.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #region 委外方法
        /// <summary>
        /// Only logs that the local handshake finished; ActionEventArgs is not read.
        /// </summary>
        private void MNDischargeComplete_DeviceActionComplete(string ActionEventArgs)    //完成委外啟動
        {
            // Logging errors are caught so they never leave this method.
            try
            {
                //委外完成
                arrLog = new ArrayList();
                // Fresh log entry for the finished local handshake.
                arrLog.Add("本地排料完成交握讯号完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoScale);
            }
            catch (Exception ex)
            {
                // Logging failures are recorded in the error log.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion
        /// <summary>
        /// 排料完成交握讯号
        /// </summary>
        private void RemoteDischargeCompleteRun()
        {
            // Remote counterpart of DischargeCompleteRun, using MNRemoteDischargeComplete; a null
            // device means no handshake.
            try
            {
                // No remote device object, no handshake.
                if (MNRemoteDischargeComplete != null)
                {
                    // Fresh log buffer before the remote handshake.
                    arrLog = new ArrayList();
                    arrLog.Add("远端排料完成交握讯号启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoScale);
                    // Starts the remote device action.
                    MNRemoteDischargeComplete.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                // A failed remote action is only logged.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #region 委外方法
        /// <summary>
        /// Only logs that the remote handshake finished; ActionEventArgs is not read.
        /// </summary>
        private void MNRemoteDischargeComplete_DeviceActionComplete(string ActionEventArgs)    //完成委外啟動
        {
            // Logging errors are caught so they never leave this method.
            try
            {
                //委外完成
                arrLog = new ArrayList();
                // Fresh log entry for the finished remote handshake.
                arrLog.Add("远端排料完成交握讯号完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoScale);
            }
            catch (Exception ex)
            {
                // Logging failures are recorded in the error log.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion
        #endregion
    }
}
