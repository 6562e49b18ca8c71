/*
 * Drives the per-batch work of a custom mixing-line control. It records a finished batch in the
 * background and then refreshes the schedule. It builds the next internal-mixer batch's formulas
 * from the line's entry in listWorkOrders into the shared CurrentWorkOrder, and builds the
 * open-mill formula into CurrentRubberWorkOrder. It also steps the mixer's process list held in
 * SystemClass.RealTimeValue.processNotify, where each step's ProcessState moves from 0 to 10 to
 * 20. OnMixerProcessRun starts the first step, and the completion handlers then chain through
 * later steps until one must wait or all are done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using AutoScale.BLL.AWS;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.Common;
using AutoScale.BLL;
using Common;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplate : Control
{
    /// <summary>
    /// 写入批次表 
    /// </summary>
    /// <param name="workOrderCompletionModel"></param>
    protected virtual void AddWorkOrderCompletion(AutoScale.Model.AWS.WorkOrderCompletionModel workOrderCompletionModel)
    {
        // This try only catches failures in creating or starting the worker; an exception thrown
        // inside DoWork arrives in RunWorkerCompleted as ev.Error instead.
        try
        {
            // RunWorkerAsync returns at once, so this method never waits for the database insert
            // to finish.
            using (BackgroundWorker backgroundWorker = new BackgroundWorker())
            {
                backgroundWorker.DoWork += (se, ev) =>
                {
                    // Result becomes true only if the insert returns without throwing; the
                    // completed handler below does not read it.
                    ev.Result = false;
                    b_WeighingRecord.AddWorkOrderCompletion(workOrderCompletionModel);
                    ev.Result = true;
                };
                // Runs after the insert whether it succeeded or failed; it logs any error and then
                // refreshes the schedule in both cases.
                backgroundWorker.RunWorkerCompleted += (se, ev) =>
                {
                    if (ev.Error != null)
                    {
                        Log.GetIns().WriteErrorLog(ev.Error, Log.LogType.异常日志);
                    }
                    //批次完成，刷新排程
                    ExcuteWorkOrderChange();
                };
                backgroundWorker.RunWorkerAsync();
            }
        }
        catch (Exception ex)
        {
            Log.GetIns().WriteErrorLog(ex, Log.LogType.异常日志);
        }
    }

    /// <summary>
    /// 获取密炼机工单信息（以及公式信息）
    /// </summary>
    /// <param name="LineNo"></param>
    protected virtual Boolean UpdateCurrentBatchFormula(String LineNo)
    {
        // Becomes true only when the rebuilt work order holds at least one auto-discharge formula.
        Boolean UpdateFormula = false;
        try
        {
            // Takes the first work order on this line; it is null when none matches, and later
            // steps then add no formulas.
            var work = listWorkOrders.Where(us => us.LineNo == LineNo).FirstOrDefault();
            // The shared current work order is reset before it is rebuilt, even when no work order
            // matches the line.
            this.CurrentWorkOrder.Dispose();
            if (work != null)
            {
                // Advances the counter on the stored work order itself, so each call moves one
                // batch forward (3 becomes 4). The two-argument overload undoes this when it only
                // needs to prepare the formula.
                work.CurrentBatch += 1;

                foreach (var sf in work.listScaleFormulas)
                {
                    ScaleFormulaModel model = new ScaleFormulaModel();
                    model.listSectionFormulas = new List<SectionFormulaModel>();
                    model.FormulaType = sf.FormulaType;
                    // Types "1", "2" and "3" all mean auto discharge; any other value, including
                    // "0" or null, falls to ManualDischarge.
                    switch (sf.FormulaType)
                    {
                        case "1":
                            model.ScaleFormulaType = ScaleFormulaTypeEnum.AutoDischarge;
                            break;
                        case "2":
                            model.ScaleFormulaType = ScaleFormulaTypeEnum.AutoDischarge;
                            break;
                        case "3":
                            model.ScaleFormulaType = ScaleFormulaTypeEnum.AutoDischarge;
                            break;
                        default:
                            model.ScaleFormulaType = ScaleFormulaTypeEnum.ManualDischarge;
                            break;
                    }

                    //单个料斗的情况
                    foreach (var sef in sf.listSectionFormulas)
                    {
                        // One section model per source section, stamped with the work order and
                        // the newly advanced batch number, starting in the DownloadFormula state.
                        SectionFormulaModel sefModel = new SectionFormulaModel();
                        sefModel.WorkOrderNo = work.WorkOrderNo;
                        sefModel.CurrentBatch = work.CurrentBatch;
                        sefModel.Section = sef.Section;
                        sefModel.Interval = sef.Interval;
                        sefModel.meteringState = MeteringStateEnum.DownloadFormula;
                        sefModel.listFormulaDetails = new List<FormulaDetailModel>();

                        // Only auto-discharge formulas get detail rows; a manual formula keeps an
                        // empty detail list for every section.
                        if (model.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge)
                        {
                            // Builds exactly one detail per entry in strConduitNo, in that array's
                            // order, whether or not the formula uses that conduit. ConduitNoSort
                            // is the 1-based position, so the third conduit gets 3.
                            for (int i = 0; i < strConduitNo.Length; i++)
                            {
                                FormulaDetailModel foModel = new FormulaDetailModel();
                                foModel.ConduitNoSort = i + 1;
                                foModel.ConduitNo = strConduitNo[i];
                                // A conduit with no matching material keeps Sequence 13; a match
                                // overwrites it with the source sequence.
                                foModel.Sequence = 13;

                                // If several source details name the same conduit, each match
                                // overwrites the previous one, so the last one wins.
                                foreach (var item in sef.listFormulaDetails)
                                {

                                    if (item.ConduitNo == strConduitNo[i])
                                    {
                                        foModel.AreaNo = item.AreaNo;
                                        foModel.BarrelNo = item.BarrelNo;
                                        foModel.Batch = item.Batch;
                                        foModel.CurrentBatch = work.CurrentBatch;
                                        foModel.FormulaType = item.FormulaType;
                                        foModel.LineNo = item.LineNo;
                                        foModel.MaterialNo = item.MaterialNo;
                                        foModel.MaterialName = item.MaterialName;
                                        foModel.SetValue = item.SetValue;
                                        // Speed, Drop, StopValue, OverproofDown and Inch are
                                        // stored as SetValue minus the source offset, floored at
                                        // zero. For example, SetValue 50 with Speed 5 gives 45,
                                        // and with Speed 60 gives 0.
                                        foModel.Speed = item.SetValue - item.Speed > 0 ? item.SetValue - item.Speed : 0;
                                        foModel.Drop = item.SetValue - item.Drop > 0 ? item.SetValue - item.Drop : 0;
                                        foModel.StopValue = item.SetValue - item.StopValue > 0 ? item.SetValue - item.StopValue : 0;
                                        // The upper tolerance is SetValue plus the offset with no
                                        // cap: 50 plus 2 gives 52.
                                        foModel.OverproofUp = item.SetValue + item.OverproofUp;
                                        foModel.OverproofDown = item.SetValue - item.OverproofDown > 0 ? item.SetValue - item.OverproofDown : 0;
                                        foModel.Inch = item.SetValue - item.Inch > 0 ? item.SetValue - item.Inch : 0;
                                        foModel.Section = item.Section;
                                        foModel.Sequence = item.Sequence;
                                        foModel.WorkOrderNo = item.WorkOrderNo;
                                        foModel.BucketNo = item.BucketNo;
                                        foModel.BucketGroupNo = item.BucketGroupNo;
                                        // Timing fields start empty and zero for the new batch.
                                        foModel.StartTime = "";
                                        foModel.HighSpeedTime = 0;
                                        foModel.LowSpeedTime = 0;
                                    }
                                    else
                                    {
                                    }
                                }

                                // Added even when no material matched; such a row carries only
                                // ConduitNo, ConduitNoSort and Sequence 13.
                                sefModel.listFormulaDetails.Add(foModel);
                            }
                        }
                        else
                        {
                        }
                        model.listSectionFormulas.Add(sefModel);
                    }
                    // Formulas are appended in the source order of work.listScaleFormulas.
                    CurrentWorkOrder.listScaleFormulas.Add(model);
                }
            }

            //设置投料类型必须一致为自动投料  给人机使用
            if (CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge).Count() > 0)
            {
                // Header fields are copied only when at least one auto-discharge formula exists.
                // Otherwise the method returns false, even though the work order's batch counter
                // has already been advanced.
                CurrentWorkOrder.WorkOrderNo = work.WorkOrderNo;
                CurrentWorkOrder.FinishBatch = work.FinishBatch;
                CurrentWorkOrder.Batch = work.Batch;
                CurrentWorkOrder.BU_Code = work.BU_Code;
                CurrentWorkOrder.FormulaNo = work.FormulaNo;
                CurrentWorkOrder.LineNo = work.LineNo;
                CurrentWorkOrder.StartBatch = work.StartBatch;
                CurrentWorkOrder.CurrentBatch = work.CurrentBatch;
                CurrentWorkOrder.isComplete = work.isComplete;

                UpdateFormula = true;

               
                // The notification is optional; the work-log entry is written only when a handler
                // is attached.
                if (updateWorkBatch != null)
                {
                    //通知包装秤人机防止包装秤与人机交互阻塞
                    updateWorkBatch();
                    // A fresh list is used each time so lines from earlier log calls are not
                    // written again.
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("（启动或换批时）更新要生产批次的配方明细，刷新包装秤人机上的密炼机排程");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.工作日志);
                }

                //刷新控制系统上密炼机当前工单信息
                SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                // The production display receives FinishBatch as its Batch, not the work order's
                // Batch field.
                SystemClass.RealTimeValue.currentProductionNotify.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                SystemClass.RealTimeValue.currentProductionNotify.Batch = CurrentWorkOrder.FinishBatch;
                SystemClass.RealTimeValue.currentProductionNotify.FormulaNo = CurrentWorkOrder.FormulaNo;
                SystemClass.RealTimeValue.currentProductionNotify.LineNo = CurrentWorkOrder.LineNo;
            }

            return UpdateFormula;
        }
        catch (Exception ex)
        {
            Log.GetIns().WriteErrorLog(ex, Log.LogType.异常日志);
            // Any failure returns false, but increments and formulas added before the exception
            // stay in place.
            return false;
        }
    }

    /// <summary>
    /// 获取密炼机工单信息；isNextBatch 为 false 时只备妥配方，不推进批次
    /// </summary>
    protected Boolean UpdateCurrentBatchFormula(String LineNo, Boolean isNextBatch)
    {
        // The virtual version always advances the batch; for example CurrentBatch 4 becomes 5 and
        // the formula is built for batch 5. When isNextBatch is false, the stored counter goes
        // back to 4 below, while CurrentWorkOrder and its section models keep 5.
        Boolean UpdateFormula = UpdateCurrentBatchFormula(LineNo);
        var work = listWorkOrders.Where(us => us.LineNo == LineNo).FirstOrDefault();
        if (!isNextBatch && work != null)
        {
            // This runs even if the call above failed and returned false, as long as the line
            // still has a work order.
            work.CurrentBatch -= 1;
        }
        return UpdateFormula;
    }

    /// <summary>
    /// 获取开炼机工单信息（以及公式信息）
    /// </summary>
    /// <param name="WorkOrderNo"></param>
    protected virtual Boolean UpdateRubberFormula(String WorkOrderNo)
    {
        try
        {
            // Looks the work order up by number rather than by line, unlike the mixer path.
            var work = listWorkOrders.Where(us => us.WorkOrderNo == WorkOrderNo).FirstOrDefault();
            if (work != null)
            {
                //开炼机公式取其中含有0的公式
                var sf = work.listScaleFormulas.Where(ft => ft.FormulaType == "0").FirstOrDefault();
                // Only the first formula of type "0" is used. If none exists, nothing changes and
                // the method still returns true; only a missing work order returns false.
                if (sf != null)
                {
                    // The open-mill batch counter is separate from CurrentBatch, so the two
                    // machines advance independently.
                    work.CurrentRubberBatch += 1;
                    // Sections are appended below to whatever listRubberSectionFormulas already
                    // holds.
                    CurrentRubberWorkOrder.WorkOrderNo = work.WorkOrderNo;
                    CurrentRubberWorkOrder.FinishBatch = work.FinishBatch;
                    CurrentRubberWorkOrder.Batch = work.Batch;
                    CurrentRubberWorkOrder.BU_Code = work.BU_Code;
                    CurrentRubberWorkOrder.FormulaNo = work.FormulaNo;
                    CurrentRubberWorkOrder.LineNo = work.LineNo;
                    CurrentRubberWorkOrder.StartBatch = work.StartBatch;
                    CurrentRubberWorkOrder.CurrentRubberBatch = work.CurrentRubberBatch;
                    // Sections are handled in ascending Section order, whatever order they are
                    // stored in.
                    foreach (var sef in sf.listSectionFormulas.OrderBy(s => s.Section).ToList())
                    {
                        SectionFormulaModel sefModel = new SectionFormulaModel();
                        sefModel.WorkOrderNo = work.WorkOrderNo;
                        sefModel.CurrentBatch = work.CurrentRubberBatch;
                        sefModel.Section = sef.Section;
                        sefModel.Interval = sef.Interval;
                        sefModel.meteringState = MeteringStateEnum.DownloadFormula;
                        sefModel.listFormulaDetails = new List<FormulaDetailModel>();
                        // Every source detail is copied as is, keeping its own ConduitNo and
                        // ConduitNoSort, rather than being laid out against strConduitNo as the
                        // mixer path does.
                        foreach (var item in sef.listFormulaDetails)
                        {
                            FormulaDetailModel foModel = new FormulaDetailModel();
                            foModel.ConduitNo = item.ConduitNo;
                            foModel.ConduitNoSort = item.ConduitNoSort;
                            foModel.AreaNo = item.AreaNo;
                            foModel.BarrelNo = item.BarrelNo;
                            foModel.Batch = item.Batch;
                            foModel.CurrentBatch = sefModel.CurrentBatch;
                            foModel.FormulaType = item.FormulaType;
                            foModel.LineNo = item.LineNo;
                            foModel.MaterialNo = item.MaterialNo;
                            foModel.MaterialType = item.MaterialType;
                            foModel.Section = item.Section;
                            foModel.Sequence = item.Sequence;
                            foModel.SetValue = item.SetValue;
                            // Same zero-floored thresholds as the mixer path; Inch, bucket fields
                            // and timings are not copied here.
                            foModel.Speed = item.SetValue - item.Speed > 0 ? item.SetValue - item.Speed : 0;
                            foModel.Drop = item.SetValue - item.Drop > 0 ? item.SetValue - item.Drop : 0;
                            foModel.StopValue = item.SetValue - item.StopValue > 0 ? item.SetValue - item.StopValue : 0;
                            foModel.OverproofUp = item.SetValue + item.OverproofUp;
                            foModel.OverproofDown = item.SetValue - item.OverproofDown > 0 ? item.SetValue - item.OverproofDown : 0;
                            foModel.WorkOrderNo = item.WorkOrderNo;
                            // Each material starts out waiting to be metered.
                            foModel.materialMeteringState = MaterialMeteringStateEnum.WaitMetering;

                            sefModel.listFormulaDetails.Add(foModel);
                        }
                        CurrentRubberWorkOrder.listRubberSectionFormulas.Add(sefModel);
                    }
                }
                else
                { }
            }
            else
            {
                return false;
            }
            return true;
        }
        catch (Exception ex)
        {
            Log.GetIns().WriteErrorLog(ex, Log.LogType.异常日志);
            return false;
        }
    }

    /// <summary>
    /// Entry point for a batch's mixer process. It starts the first pending step and, only if one
    /// was started, counts a new process batch, logs it and hands the step to the completion
    /// dispatch. With no pending step it does nothing.
    /// </summary>
    protected virtual void OnMixerProcessRun()
    {
        try
        {
            if (UpdateCurrentProcessStep())
            {
                // The process batch counter is advanced only when a step was actually started.
                SystemClass.RealTimeValue.processNotify.CurrentBatch += 1;
                arrLogLines = new ArrayList();
                arrLogLines.Add(string.Format("当前工艺开始，工艺批次{0}", SystemClass.RealTimeValue.processNotify.CurrentBatch));
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.工艺日志, "process");

                OnMixerProcessRunComplete();
            }
        }
        catch (Exception ex)
        {
            Log.GetIns().WriteErrorLog(ex, Log.LogType.异常日志);
        }
    }

    /// <summary>
    /// Virtual hook so a subclass can react to a started step before or instead of the default
    /// dispatch.
    /// </summary>
    protected virtual void OnMixerProcessRunComplete()
    {
        MixerProcessRunComplete();
    }

    private void MixerProcessRunComplete()
    {
        try
        {
            // Types 1 and 2 return without completing, so such a step stays in state 10 after this
            // returns. Types 3 to 10 complete at once and move on. Any other type is ignored.
            switch (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type)
            {
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    OnUpdateProcessStateAndNextProcess();
                    break;
            }
        }
        catch(Exception ex)
        {
            Log.GetIns().WriteErrorLog(ex, Log.LogType.异常日志);
        }
    }

    /// <summary>
    /// Marks all running steps done, then either ends the batch or starts the next pending step and
    /// dispatches it again. This recursion runs through consecutive immediate steps in one call:
    /// steps of types 3, 4, 1 run 3, then 4, then start 1 and stop there.
    /// </summary>
    protected virtual void OnUpdateProcessStateAndNextProcess()
    {
        try
        {
            // The return value is not used; completion only matters for the end check that
            // follows.
            UpdateCurrentProcessComplete();
            if (CurrentProcessIsEnd())
            {
                OnMixerProcessEnd();
            }
            else
            {
                // After running steps are closed, an unfinished list can only hold state-0 steps,
                // so a step is normally found here.
                if (UpdateCurrentProcessStep())
                {
                    OnMixerProcessRunComplete();
                }
            }
        }
        catch (Exception ex)
        {
            Log.GetIns().WriteErrorLog(ex, Log.LogType.异常日志);
        }
    }

    #region 工艺状态处理 统一业务逻辑
    /// <summary>
    ///更新当前工艺到下一步
    /// </summary>
    private bool UpdateCurrentProcessStep()
    {
        // Takes the first step in list order with ProcessState 0, marks it 10 and copies it field
        // by field into processNotify.CurrentProcess. It returns true only when a step was taken.
        bool running = false;
        try
        {
            if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
            {
                var process = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 0).FirstOrDefault();
                if (process != null)
                {
                    // Set before the copy so CurrentProcess.ProcessState also reads 10.
                    process.ProcessState = 10;

                    SystemClass.RealTimeValue.processNotify.CurrentProcess.Condition = process.Condition;
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.ConfigCode = process.ConfigCode;
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.DownTime = process.DownTime;
                    // Numeric values pass through their string form, parsed as double and then as
                    // decimal. A parse failure lands in the catch and returns false, leaving the
                    // step already marked 10.
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.MixingTime = decimal.Parse(double.Parse(process.MixingTime.ToString()).ToString());
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.Pressure = decimal.Parse(double.Parse(process.Pressure.ToString()).ToString());
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = process.processExecute;
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage = process.ProcessMassage;
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessState = process.ProcessState;
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.SN = process.SN;
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.Speed = decimal.Parse(double.Parse(process.Speed.ToString()).ToString());
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.Sort = process.Sort;
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo = process.StepNo;
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.Temperature = decimal.Parse(double.Parse(process.Temperature.ToString()).ToString());
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.TippingBucketTime = process.TippingBucketTime;
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.Type = process.Type;
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.UpTime = process.UpTime;
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.WorkOrderNo = process.WorkOrderNo;
                    running = true;
                }
                else
                {
                    running = false;
                }
            }
            else
            {
                running = false;
            }

            //更新ui显示
            SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
        }
        catch (Exception ex)
        {
            running = false;
            Log.GetIns().WriteErrorLog(ex, Log.LogType.异常日志);
        }
        return running;
    }

    /// <summary>
    ///当前工艺执行完成
    /// </summary>
    private bool UpdateCurrentProcessComplete()
    {
        // Moves every step in state 10 to 20. It returns true whenever the list is non-empty, even
        // if no step was running.
        bool running = false;
        try
        {
            if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
            {
                var process = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 10).FirstOrDefault();
                if (process != null)
                {
                    // ToList takes a snapshot of the matching steps before their states are
                    // changed.
                    SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 10).ToList().ForEach(pss => pss.ProcessState = 20);
                }
                running = true;
            }
            else
            {
                running = false;
            }
            //更新ui显示
            SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
        }
        catch (Exception ex)
        {
            running = false;
            Log.GetIns().WriteErrorLog(ex, Log.LogType.异常日志);
        }
        return running;
    }

    /// <summary>
    /// 确认当前工艺是否执行结束
    /// </summary>
    /// <returns></returns>
    private bool CurrentProcessIsEnd()
    {
        // Reports true only when the list is non-empty and no step is in state 0 or 10. A null or
        // empty list counts as not ended, and so do errors.
        bool IsEnd = false;
        try
        {
            if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
            {
                var process = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 0 || ps.ProcessState == 10);
                if (process != null)
                {
                    if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 0 || ps.ProcessState == 10).Count() == 0)
                    {
                        IsEnd = true;
                    }
                    else
                    {
                        IsEnd = false;
                    }
                }
                else
                {
                    IsEnd = false;
                }
            }
            else
            {
                IsEnd = false;
            }
        }
        catch (Exception ex)
        {
            IsEnd = false;
            Log.GetIns().WriteErrorLog(ex, Log.LogType.异常日志);
        }
        return IsEnd;
    }

    /// <summary>
    /// 当前批次工艺执行结束
    /// </summary>
    protected virtual void OnMixerProcessEnd()
    {
        // The base version only writes a mixer-production log entry; subclasses can override it to
        // act on batch end.
        try
        {
            arrLogLines = new ArrayList();
            arrLogLines.Add("密炼机当前批次所有工艺完成");
            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.密炼机生产日志, "process");
        }
        catch (Exception ex)
        {
            Log.GetIns().WriteErrorLog(ex, Log.LogType.异常日志);
        }
    }
    #endregion
    /// <summary>
    /// 写入投料开始数据
    /// </summary>
    protected void AddProcessDataCollection()
    {
        // Records one snapshot of five live mixer readings (pressure, speed, temperature, power
        // and current) as separate rows. Each row is tagged with the current process work order,
        // batch and step type, with LineID and MachineType fixed at 1. Nothing is written when the
        // work order is empty or null, or when no current step exists.
        try
        {
            List<AutoScale.Model.AWS.ProcessDataCollectionModel> listProcessDataCollection = new List<AutoScale.Model.AWS.ProcessDataCollectionModel>();
            if (SystemClass.RealTimeValue.processNotify.WorkOrderNo != "" && SystemClass.RealTimeValue.processNotify.WorkOrderNo != null)
            {
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess != null)
                {
                    listProcessDataCollection.Clear();
                    listProcessDataCollection.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                    {
                        WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                        Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                        LineID = 1,
                        MachineType = 1,
                        ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                        AttributeID = "Pressure",
                        AttributeName = "压力",
                        AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Pressure.ToString()
                    });
                    listProcessDataCollection.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                    {
                        WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                        Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                        LineID = 1,
                        MachineType = 1,
                        ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                        AttributeID = "Speed",
                        AttributeName = "转速",
                        AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Speed.ToString()
                    });
                    listProcessDataCollection.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                    {
                        WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                        Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                        LineID = 1,
                        MachineType = 1,
                        ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                        AttributeID = "Temperature",
                        AttributeName = "温度",
                        AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Temperature.ToString()
                    });
                    listProcessDataCollection.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                    {
                        WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                        Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                        LineID = 1,
                        MachineType = 1,
                        ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                        AttributeID = "Power",
                        AttributeName = "功率",
                        AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Power.ToString()
                    });
                    listProcessDataCollection.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                    {
                        WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                        Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                        LineID = 1,
                        MachineType = 1,
                        ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                        AttributeID = "Current",
                        AttributeName = "电流",
                        AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Current.ToString()
                    });
                    // All five rows are passed in a single call.
                    b_Process.AddProcessDataCollection(listProcessDataCollection, false);
                }
            }
        }
        catch (Exception ex)
        {
            Log.GetIns().WriteErrorLog(ex, Log.LogType.异常日志);
        }
    }

    #region 完成工单批次统计--设备重启还原到正在执行的工单批次

    /// <summary>
    /// 更改批次
    /// </summary>
    /// <param name="strWorkOrderNO"></param>
    /// <param name="Batch"></param>
    /// <param name="isComplete"></param>
    /// <returns></returns>
    public virtual bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
    {
        return true;
    }

    /// <summary>
    /// 更改批次 CurrBatch返回当前生产批次
    /// </summary>
    /// <param name="strWorkOrderNO"></param>
    /// <param name="Batch"></param>
    /// <param name="CurrentBatch"></param>
    /// <param name="isComplete"></param>
    /// <returns></returns>
    public virtual bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, out int CurrentBatch, bool isComplete)
    {
        // The base version always reports batch 0.
        CurrentBatch = 0;
        return true;
    }

    #endregion
}
}
