/*
 * Builds per-batch production state for the mixing station from the in-memory listWorkOrders, and
 * writes weighing results to storage without blocking the UI thread. UpdateFormulaDetail reloads
 * one work order's formula tree from the database: formula type, then section/interval, then
 * material detail. UpdateCurrentBatchFormula copies a line's work order into CurrentWorkOrder for
 * the next batch, and UpdateCurrentBatchRubberFormula queues the type "0" sections into
 * listRubberSectionFormulaModels one batch per call. UpdateWorkerProcess and UpdateWorkOrderBatch
 * keep the shared RealTimeValue notification objects in step with the same orders. The Add methods
 * pass records to business-layer classes on BackgroundWorker threads and only log failures.
 */
using Common;
using AutoScale.BLL.AWS;
using AutoScale.BLL.SYS;
using AutoScale.Model.AWS;
using WinSoftEncrypt;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.PropertyUI;
using DeviceService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// MasterTest.xaml 的交互逻辑
    /// </summary>
    public partial class MasterTest : UserControl
    {
        /// <summary>
        /// 生成当前生产配方
        /// </summary>
        /// <returns></returns>
        private bool UpdateCurrentBatchFormula(string LineNo)
        {

            // Any exception is logged and returns false. CurrentWorkOrder is cleared before the
            // copy starts, so a failure partway leaves it holding only the fields copied so far.
            try
            {
                //更新工单配方信息 CurrentWorkOrder
                WorkOrder workOrder = listWorkOrders.Where(lw => lw.LineNo == LineNo).FirstOrDefault();
                // This clear runs before the null check, so an unknown line both returns false and
                // leaves CurrentWorkOrder empty.
                CurrentWorkOrder.WorkOrderClear();
                if (workOrder != null)
                {
                    CurrentWorkOrder.LineNo = workOrder.LineNo;
                    CurrentWorkOrder.BU_Code = workOrder.BU_Code;
                    CurrentWorkOrder.WorkOrderNo = workOrder.WorkOrderNo;
                    CurrentWorkOrder.Batch = workOrder.Batch;
                    CurrentWorkOrder.isComplete = workOrder.isComplete;
                    CurrentWorkOrder.FinishBatch = workOrder.FinishBatch;
                    // CurrentBatch is the stored count plus one, which is the batch about to be
                    // produced. A stored CurrentBatch of 4 gives 5 here, and that 5 is also
                    // stamped on every copied detail.
                    CurrentWorkOrder.CurrentBatch = workOrder.CurrentBatch + 1;
                    CurrentWorkOrder.StartBatch = workOrder.StartBatch;

                    RealTimeValue.currentProductionNotify.LineNo = workOrder.LineNo;
                    RealTimeValue.currentProductionNotify.WorkOrderNo = workOrder.WorkOrderNo;
                    RealTimeValue.currentProductionNotify.FormulaNo = workOrder.FormulaNo;
                    // The notification's Batch takes FinishBatch, not Batch. UpdateWorkOrderBatch
                    // later writes its Batch argument into this same field.
                    RealTimeValue.currentProductionNotify.Batch = workOrder.FinishBatch;
                    RealTimeValue.currentProductionNotify.CurrentBatch = workOrder.CurrentBatch + 1;


                    //工单加载胶料信息
                    CurrentWorkOrder.listScaleFormulas = new List<ScaleFormulaType>();
                    // Fresh lists replace whatever WorkOrderClear left behind. The process list is
                    // filled further down from workOrder.listWorkOrderProcess.
                    CurrentWorkOrder.listWorkOrderProcess = new List<WorkOrderProcess>();
                    foreach (var itemFormulaType in workOrder.listScaleFormulas)
                    {
                        ScaleFormulaType formulaType = new ScaleFormulaType();

                        //配方类型
                        formulaType.FormulaType = itemFormulaType.FormulaType;
                        formulaType.listSectionFormulas = new List<SectionFormula>();

                        // Codes "1", "2" and "3" all map to AutoDischarge. Every other code,
                        // including "0" and null, falls to the default and gets ManualDischarge.
                        switch (itemFormulaType.FormulaType)
                        {
                            case "1":
                                formulaType.FormulaTypeSelection = FormulaTypes.AutoDischarge;
                                break;
                            case "2":
                                formulaType.FormulaTypeSelection = FormulaTypes.AutoDischarge;
                                break;
                            case "3"://手动点开不可用，默认给-个类型
                                formulaType.FormulaTypeSelection = FormulaTypes.AutoDischarge;
                                break;
                            default:
                                formulaType.FormulaTypeSelection = FormulaTypes.ManualDischarge;
                                break;
                        }

                        //段阶段配方
                        foreach (var itemSection in itemFormulaType.listSectionFormulas)
                        {
                            SectionFormula sectionFormula = new SectionFormula();
                            sectionFormula.Section = itemSection.Section;
                            sectionFormula.Interval = itemSection.Interval;
                            // Every section of the current batch starts in the DownloadFormula
                            // state.
                            sectionFormula.meteringState = MeteringState.DownloadFormula;
                            sectionFormula.listFormulaDetails = new List<FormulaDetail>();


                            //加载胶料
                            if (formulaType.FormulaTypeSelection == FormulaTypes.AutoDischarge)
                            {
                                //初始化加载线体配置设备号
                                for (int i = 0; i < strConduitNo.Length; i++)
                                {
                                    FormulaDetail formuladetail = new FormulaDetail();
                                    // ConduitNoSort is the 1-based position in strConduitNo, so a
                                    // three-entry array yields 1, 2 and 3.
                                    formuladetail.ConduitNoSort = i + 1;
                                    formuladetail.ConduitNo = strConduitNo[i];
                                    // This default Sequence of 13 remains only when no source
                                    // detail matches this conduit; a match overwrites it with its
                                    // own Sequence.
                                    formuladetail.Sequence = 13;
                                    // Every source detail on this conduit is copied in. The
                                    // continue is the last statement of the if, so the loop keeps
                                    // scanning, and when several details share a conduit the last
                                    // match's values remain.
                                    foreach (var itemFormulaDetail in itemSection.listFormulaDetails)
                                    {
                                        var fd = itemFormulaDetail;
                                        if (fd.ConduitNo == strConduitNo[i])
                                        {
                                            formuladetail.AreaNo = fd.AreaNo;
                                            formuladetail.BarrelNo = fd.BarrelNo;
                                            formuladetail.Batch = fd.Batch;
                                            formuladetail.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                                            formuladetail.Drop = fd.Drop;
                                            formuladetail.FormulaType = fd.FormulaType;
                                            formuladetail.LineNo = fd.LineNo;
                                            formuladetail.MaterialNo = fd.MaterialNo;
                                            formuladetail.OverproofDown = fd.OverproofDown;
                                            formuladetail.OverproofUp = fd.OverproofUp;
                                            formuladetail.Section = fd.Section;
                                            formuladetail.Sequence = fd.Sequence;
                                            formuladetail.Speed = fd.Speed;
                                            formuladetail.StopValue = fd.StopValue;
                                            formuladetail.Inch = fd.Inch;
                                            formuladetail.Weight = fd.Weight;
                                            formuladetail.WorkOrderNo = fd.WorkOrderNo;
                                            formuladetail.BucketNo = fd.BucketNo;
                                            formuladetail.BucketGroupNo = fd.BucketGroupNo;
                                            continue;
                                        }
                                    }
                                    // The detail is added whether or not anything matched, so an
                                    // auto-discharge section always has exactly
                                    // strConduitNo.Length details.
                                    sectionFormula.listFormulaDetails.Add(formuladetail);
                                }

                            }
                            else
                            {
                                // In manual discharge the source details are copied one to one in
                                // source order and keep their own ConduitNoSort. Inch and BucketNo
                                // are not copied in this branch, so they keep the FormulaDetail
                                // defaults.
                                foreach (var itemFormulaDetail in itemSection.listFormulaDetails)
                                {
                                    var fd = itemFormulaDetail;
                                    FormulaDetail formuladetail = new FormulaDetail();
                                    formuladetail.ConduitNoSort = fd.ConduitNoSort;
                                    formuladetail.ConduitNo = fd.ConduitNo;
                                    formuladetail.AreaNo = fd.AreaNo;
                                    formuladetail.BarrelNo = fd.BarrelNo;
                                    formuladetail.Batch = fd.Batch;
                                    formuladetail.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                                    formuladetail.Drop = fd.Drop;
                                    formuladetail.FormulaType = fd.FormulaType;
                                    formuladetail.LineNo = fd.LineNo;
                                    formuladetail.MaterialNo = fd.MaterialNo;
                                    formuladetail.OverproofDown = fd.OverproofDown;
                                    formuladetail.OverproofUp = fd.OverproofUp;
                                    formuladetail.Section = fd.Section;
                                    formuladetail.Sequence = fd.Sequence;
                                    formuladetail.Speed = fd.Speed;
                                    formuladetail.StopValue = fd.StopValue;
                                    formuladetail.Weight = fd.Weight;
                                    formuladetail.WorkOrderNo = fd.WorkOrderNo;
                                    formuladetail.BucketGroupNo = fd.BucketGroupNo;
                                    sectionFormula.listFormulaDetails.Add(formuladetail);
                                }
                            }
                            // Sections are appended in the source list's order.
                            formulaType.listSectionFormulas.Add(sectionFormula);
                        }
                        CurrentWorkOrder.listScaleFormulas.Add(formulaType);
                    }

                    //工单加载项目密炼时间和段数信息
                    RealTimeValue.workOrderProcessNotify1.Dispose();
                    RealTimeValue.workOrderProcessNotify2.Dispose();
                    RealTimeValue.workOrderProcessNotify3.Dispose();
                    // rowSNFlag counts steps by their position in the list, not by their SN
                    // values.
                    int rowSNFlag = 0;

                    foreach (var itemStep in workOrder.listWorkOrderProcess)
                    {
                        WorkOrderProcess workOrderProcess = new WorkOrderProcess();
                        workOrderProcess.WorkOrderNo = itemStep.WorkOrderNo;
                        workOrderProcess.SN = itemStep.SN;
                        workOrderProcess.StepNo = itemStep.StepNo;
                        workOrderProcess.ConfigCode = itemStep.ConfigCode;
                        workOrderProcess.MixingTime = itemStep.MixingTime;
                        CurrentWorkOrder.listWorkOrderProcess.Add(workOrderProcess);
                        // The step at position 0 goes to notify1 with Sort 1, and the step at
                        // position 1 goes to notify2 with Sort 2. Later steps appear only in
                        // CurrentWorkOrder.listWorkOrderProcess.
                        switch (rowSNFlag)
                        {
                            case 0:
                                {
                                    RealTimeValue.workOrderProcessNotify1.Sort = 1;
                                    RealTimeValue.workOrderProcessNotify1.ProcessMassage = itemStep.ProcessMassage;
                                    RealTimeValue.workOrderProcessNotify1.ConfigCode = itemStep.ConfigCode;
                                }
                                break;
                            case 1:
                                {
                                    RealTimeValue.workOrderProcessNotify2.Sort = 2;
                                    RealTimeValue.workOrderProcessNotify2.ProcessMassage = itemStep.ProcessMassage;
                                    RealTimeValue.workOrderProcessNotify2.ConfigCode = itemStep.ConfigCode;
                                }
                                break;
                        }
                        rowSNFlag++;
                    }



                    // The callback fires only on success, after CurrentWorkOrder and the
                    // notifications are fully built, so subscribers never see a half-loaded order.
                    if (updateWorkBatch != null)
                    {
                        //工单发生变化，通知流程视图刷新
                        updateWorkBatch();
                    }

                    return true;
                }
                else
                {
                    // Reached when no work order is on this line.
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Develop);
                return false;
            }

        }

        /// <summary>
        /// 生成胶料计量配方
        /// </summary>
        private bool UpdateCurrentBatchRubberFormula(string WorkOrderNo)
        {

            // Each successful call appends one batch's worth of sections to
            // listRubberSectionFormulaModels and advances the rubber batch counter, until that
            // counter reaches FinishBatch.
            try
            {
                //生成胶料下料段信息，段号从1开始计数就是计量下料顺序
                //取第一个工单，因为只添加一个工单。
                WorkOrder workOrder = listWorkOrders.Where(lw => lw.WorkOrderNo == WorkOrderNo).FirstOrDefault();
                if (workOrder != null)
                {
                    // Only the formula type with code "0" is used. That code is one
                    // UpdateCurrentBatchFormula classifies as ManualDischarge. If the order has no
                    // such type, the method returns false.
                    ScaleFormulaType scaleFormulaType = workOrder.listScaleFormulas.Where(ft => ft.FormulaType == "0").FirstOrDefault();
                    if (scaleFormulaType != null)
                    {
                        // This guards against queuing past the last batch. With FinishBatch 3 and
                        // the counter at 2, the counter becomes 3 and sections are queued. On the
                        // next call 3 is not less than 3, so it returns true and adds nothing;
                        // true therefore does not mean sections were queued.
                        if (RealTimeValue.currentRubberNotify.CurrentRubberBatch < workOrder.FinishBatch)
                        {

                            //通知显示信息
                            RealTimeValue.currentRubberNotify.CurrentRubberBatch += 1;
                            //添加段阶段配方信息
                            foreach (var itemSectionFormula in scaleFormulaType.listSectionFormulas)
                            {
                                SectionFormula sectionFormula = new SectionFormula();

                                // These header fields are rewritten with the same values on every
                                // section pass. If the type has no sections, they are not updated
                                // even though the counter has already advanced.
                                RealTimeValue.currentRubberNotify.WorkOrderNo = workOrder.WorkOrderNo;
                                RealTimeValue.currentRubberNotify.Batch = workOrder.Batch;
                                RealTimeValue.currentRubberNotify.FinishBatch = workOrder.FinishBatch;
                                RealTimeValue.currentRubberNotify.FormulaNo = workOrder.FormulaNo;
                                if (scaleFormulaType.listSectionFormulas.Count > 0)
                                {
                                    // Gets the highest section number: sections 1, 2 and 3 give 3.
                                    // Inside this loop the list always has at least one entry.
                                    RealTimeValue.currentRubberNotify.CurrentRubberMaxSection = scaleFormulaType.listSectionFormulas.Max(sm => sm.Section);
                                }

                                // The section takes the rubber counter, but each detail takes
                                // CurrentWorkOrder.CurrentBatch. These two counters are advanced
                                // in different places and need not be equal.
                                sectionFormula.CurrentBatch = RealTimeValue.currentRubberNotify.CurrentRubberBatch;


                                sectionFormula.Section = itemSectionFormula.Section;
                                sectionFormula.Interval = itemSectionFormula.Interval;
                                // Rubber metering has its own state field, rubberMeteringState,
                                // which is separate from the meteringState used by the batch
                                // formula.
                                sectionFormula.rubberMeteringState = MeteringState.DownloadFormula;
                                sectionFormula.listFormulaDetails = new List<FormulaDetail>();
                                foreach (var itemDetail in itemSectionFormula.listFormulaDetails)
                                {
                                    FormulaDetail formulaDetail = new FormulaDetail();
                                    formulaDetail.ConduitNo = itemDetail.ConduitNo;
                                    formulaDetail.ConduitNoSort = itemDetail.ConduitNoSort;
                                    formulaDetail.AreaNo = itemDetail.AreaNo;
                                    formulaDetail.BarrelNo = itemDetail.BarrelNo;
                                    formulaDetail.Batch = itemDetail.Batch;
                                    formulaDetail.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                                    formulaDetail.Drop = itemDetail.Drop;
                                    formulaDetail.FormulaType = itemDetail.FormulaType;
                                    formulaDetail.LineNo = itemDetail.LineNo;
                                    formulaDetail.MaterialNo = itemDetail.MaterialNo;
                                    formulaDetail.MaterialType = itemDetail.MaterialType;
                                    formulaDetail.OverproofDown = itemDetail.OverproofDown;
                                    formulaDetail.OverproofUp = itemDetail.OverproofUp;
                                    formulaDetail.Section = itemDetail.Section;
                                    formulaDetail.Sequence = itemDetail.Sequence;
                                    formulaDetail.Speed = itemDetail.Speed;
                                    formulaDetail.StopValue = itemDetail.StopValue;
                                    formulaDetail.Weight = itemDetail.Weight;
                                    formulaDetail.WorkOrderNo = itemDetail.WorkOrderNo;
                                    // Every queued material starts in WaitMetering.
                                    formulaDetail.materialMeteringState = MaterialMeteringState.WaitMetering;
                                    sectionFormula.listFormulaDetails.Add(formulaDetail);
                                }
                                // Sections are appended and never cleared here, so sections from
                                // earlier batches stay in the list.
                                listRubberSectionFormulaModels.Add(sectionFormula);
                            }

                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    // An unknown work order returns true, while a missing type "0" returns false.
                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Develop);
                return false;
            }

        }


        /// <summary>
        /// 更新密炼过程
        /// </summary>
        /// <returns></returns>
        private bool UpdateWorkerProcess(string WorkderOrderNo)
        {
            // The method returns true on every path, including after a logged exception, so
            // callers cannot detect a failure from its result.
            try
            {
                WorkOrder workOrder = listWorkOrders.Where(lw => lw.WorkOrderNo == WorkderOrderNo).FirstOrDefault();
                if (workOrder != null)
                {
                    //添加配方信息到密炼信息通知显示对象
                    RealTimeValue.processNotify.listWorkOrderProcessDetails.Clear();
                    RealTimeValue.processNotify.WorkOrderNo = workOrder.WorkOrderNo;
                    RealTimeValue.processNotify.Batch = workOrder.Batch;
                    // CurrentBatch here is taken from StartBatch, not from the next-batch value
                    // used in UpdateCurrentBatchFormula.
                    RealTimeValue.processNotify.CurrentBatch = workOrder.StartBatch;
                    // The first and last steps are the first and last entries in list order whose
                    // ConfigCode is IN1 or IN0. With a single matching step, both refer to the
                    // same step.
                    WorkOrderProcess firstProcess = workOrder.listWorkOrderProcess.Where(configcode => configcode.ConfigCode == "IN1" || configcode.ConfigCode == "IN0").FirstOrDefault();
                    if (firstProcess != null)
                    {
                        RealTimeValue.processNotify.FirstProcess.SN = firstProcess.SN;
                        RealTimeValue.processNotify.FirstProcess.StepNo = firstProcess.StepNo;
                        RealTimeValue.processNotify.FirstProcess.ConfigCode = firstProcess.ConfigCode;
                    }
                    WorkOrderProcess endProcess = workOrder.listWorkOrderProcess.Where(configcode => configcode.ConfigCode == "IN1" || configcode.ConfigCode == "IN0").LastOrDefault();
                    // Both queries use the same filter, so endProcess is non-null whenever
                    // firstProcess is, and this check also covers endProcess.
                    if (firstProcess != null)
                    {
                        RealTimeValue.processNotify.LastProcess.SN = endProcess.SN;
                        RealTimeValue.processNotify.LastProcess.StepNo = endProcess.StepNo;
                        RealTimeValue.processNotify.LastProcess.ConfigCode = endProcess.ConfigCode;
                        // The last step's MixingTime uses the OUTEND sum only when an OUTEND step
                        // exists and the IN1/IN0 times sum to non-zero; otherwise it falls back to
                        // 240. For example, IN sums of 30 with OUTEND 60 give 60, and IN sums of 0
                        // give 240.
                        if (workOrder.listWorkOrderProcess.Where(configcode => configcode.ConfigCode == "OUTEND").Count() > 0)
                        {
                            RealTimeValue.processNotify.LastProcess.MixingTime = (decimal)((workOrder.listWorkOrderProcess.Where(configcode => configcode.ConfigCode == "IN1" || configcode.ConfigCode == "IN0").Sum(mt => mt.MixingTime)) != 0 ? (workOrder.listWorkOrderProcess.Where(configcode => configcode.ConfigCode == "OUTEND").Sum(mt => mt.MixingTime)) : 240);
                        }
                        else
                        {
                            RealTimeValue.processNotify.LastProcess.MixingTime = (decimal)(240);
                        }
                    }
                    // ProcessRun is set whenever the order is found, even if it has no IN1 or IN0
                    // step.
                    RealTimeValue.processNotify.ProcessRun = true;
                    // Every step is listed in source order, whatever its ConfigCode.
                    foreach (var process in workOrder.listWorkOrderProcess)
                    {
                        RealTimeValue.processNotify.listWorkOrderProcessDetails.Add(new WorkOrderProcessNotify()
                        {
                            WorkOrderNo = process.WorkOrderNo,
                            SN = process.SN,
                            StepNo = process.StepNo,
                            ConfigCode = process.ConfigCode,
                            MixingTime = process.MixingTime,
                            ProcessMassage = process.ProcessMassage
                        });
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Develop);
            }
            return true;
        }

        /// <summary>
        /// 修改工单配方明细
        /// </summary>
        /// <param name="strWorkOrderNO"></param>
        /// <returns></returns>
        public bool UpdateFormulaDetail(string strWorkOrderNO)
        {
            // Reloads the order's material rows from the database and rebuilds its
            // listScaleFormulas in listWorkOrders. CurrentWorkOrder is not touched here, so the
            // new tree reaches it only when it is next copied, for example by
            // UpdateCurrentBatchFormula.
            try
            {
                DataSet ds = b_WorkOrder.GetUpdateWorkOrder(strWorkOrderNO);
                // When there is no data set or no table, the method returns true without changing
                // anything.
                if (ds != null && ds.Tables.Count > 0)
                {
                    // Only the first table is read; each row becomes one FormulaDetail.
                    List<FormulaDetail> listFormulaDetails = chFormulaModel.ConvertToList(ds.Tables[0]);

                    // Rows are grouped by their header fields. BU_Code, CurrentBatch, StartBatch
                    // and FormulaNo only split the groups; of the key fields, only LineNo,
                    // WorkOrderNo and Batch are written back.
                    var detailGroups = listFormulaDetails.GroupBy(lw => new
                    {
                        lw.LineNo,
                        lw.BU_Code,
                        lw.WorkOrderNo,
                        lw.Batch,
                        lw.CurrentBatch,
                        lw.StartBatch,
                        lw.FormulaNo
                    });


                    foreach (var detailGroup in detailGroups)
                    {
                        // Every group looks up the order by the parameter, not by its own key. If
                        // the rows form more than one header group, each later group replaces the
                        // listScaleFormulas built by the earlier one.
                        WorkOrder workOrder = listWorkOrders.Where(lw => lw.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                        if (workOrder != null)
                        {
                            // The formula tree is replaced rather than merged, so types and
                            // sections absent from the new rows disappear.
                            workOrder.listScaleFormulas = new List<ScaleFormulaType>();
                            workOrder.LineNo = detailGroup.Key.LineNo;
                            workOrder.WorkOrderNo = detailGroup.Key.WorkOrderNo;
                            workOrder.Batch = detailGroup.Key.Batch;

                            // This builds one ScaleFormulaType per distinct code, in order of each
                            // code's first appearance in the rows.
                            var formulaTypeGroups = detailGroup.ToList().GroupBy(ft => new { ft.FormulaType });

                            foreach (var formulaTypeGroup in formulaTypeGroups)
                            {
                                ScaleFormulaType scaleFormulaType = new ScaleFormulaType();
                                scaleFormulaType.FormulaType = formulaTypeGroup.Key.FormulaType;
                                scaleFormulaType.listSectionFormulas = new List<SectionFormula>();

                                // Groups are keyed on the section and interval pair, so one
                                // section with two different intervals yields two SectionFormula
                                // entries.
                                var sectionIntervalGroups = formulaTypeGroup.ToList().GroupBy(se => new { se.Section, se.Interval });

                                foreach (var sectionIntervalGroup in sectionIntervalGroups)
                                {
                                    SectionFormula sectionFormula = new SectionFormula();
                                    //添加下阶段配方信息
                                    sectionFormula.Section = sectionIntervalGroup.Key.Section;
                                    sectionFormula.Interval = sectionIntervalGroup.Key.Interval;

                                    sectionFormula.listFormulaDetails = new List<FormulaDetail>();
                                    //添加下配方信息
                                    var sectionDetails = sectionIntervalGroup.ToList();
                                    foreach (var sectionDetail in sectionDetails)
                                    {
                                        // FormulaTypeSelection and the metering states are not set
                                        // here; UpdateCurrentBatchFormula derives the selection
                                        // and states when it copies the order.
                                        FormulaDetail formulaDetail = new FormulaDetail();
                                        formulaDetail.MaterialNo = sectionDetail.MaterialNo;
                                        formulaDetail.Weight = sectionDetail.Weight;
                                        formulaDetail.AreaNo = sectionDetail.AreaNo;
                                        formulaDetail.BarrelNo = sectionDetail.BarrelNo;
                                        formulaDetail.Batch = sectionDetail.Batch;
                                        formulaDetail.ConduitNo = sectionDetail.ConduitNo;
                                        formulaDetail.ConduitNoSort = sectionDetail.ConduitNoSort;
                                        formulaDetail.CurrentBatch = sectionDetail.CurrentBatch;
                                        formulaDetail.Drop = sectionDetail.Drop;
                                        formulaDetail.FormulaType = sectionDetail.FormulaType;
                                        formulaDetail.LineNo = sectionDetail.LineNo;
                                        formulaDetail.OverproofDown = sectionDetail.OverproofDown;
                                        formulaDetail.OverproofUp = sectionDetail.OverproofUp;
                                        formulaDetail.Section = sectionDetail.Section;
                                        formulaDetail.Speed = sectionDetail.Speed;
                                        formulaDetail.StopValue = sectionDetail.StopValue;
                                        formulaDetail.Inch = sectionDetail.Inch;
                                        formulaDetail.WorkOrderNo = sectionDetail.WorkOrderNo;
                                        formulaDetail.Sequence = sectionDetail.Sequence;
                                        formulaDetail.BucketNo = sectionDetail.BucketNo;
                                        formulaDetail.BucketGroupNo = sectionDetail.BucketGroupNo;
                                        sectionFormula.listFormulaDetails.Add(formulaDetail);
                                    }

                                    scaleFormulaType.listSectionFormulas.Add(sectionFormula);
                                }
                                workOrder.listScaleFormulas.Add(scaleFormulaType);
                            }
                        }
                        else
                        {
                            // Every group looks up the same number, so this happens on the first
                            // group, before anything has been changed.
                            return false;
                        }

                    }


                }

                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Develop);
                return false;
            }

        }

        /// <summary>
        /// 更新下发工单档次信息
        /// </summary>
        /// <param name="strWorkOrderNO"></param>
        /// <param name="Batch"></param>
        /// <param name="isComplete"></param>
        /// <returns></returns>
        public bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            // Any exception returns false without being logged, unlike the other methods in this
            // class.
            try
            {
                WorkOrder workOrder = listWorkOrders.Where(lw => lw.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                if (workOrder != null)
                {
                    // Only the order loaded into CurrentWorkOrder can be updated; any other known
                    // order returns false with nothing changed.
                    if (CurrentWorkOrder.WorkOrderNo != strWorkOrderNO)
                    {
                        return false;
                    }
                    // The Batch argument becomes FinishBatch. It is written to the list entry and
                    // then mirrored into CurrentWorkOrder and the notifications, so every view
                    // shows the same count.
                    workOrder.FinishBatch = Batch;
                    workOrder.isComplete = isComplete;

                    //工单立即改变，其他地方都会改变
                    CurrentWorkOrder.isComplete = isComplete;
                    CurrentWorkOrder.FinishBatch = Batch;
                    RealTimeValue.currentProductionNotify.Batch = Batch;
                    RealTimeValue.currentRubberNotify.FinishBatch = Batch;
                    // processNotify is updated only when it is currently showing this same order.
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
        /// 添加创建工单完成信息
        /// </summary>
        /// <param name="workOrderCompletionModel"></param>
        private void AddWorkOrderCompletion(WorkOrderCompletionModel workOrderCompletionModel)
        {
            // The insert runs on a BackgroundWorker thread, so this method returns at once; an
            // error in the insert is only logged and never reaches the caller.
            try
            {
                // method stays null, so subscribing it to RunWorkerCompleted adds no handler and
                // nothing runs when the work ends.
                RunWorkerCompletedEventHandler method = null;


                // Disposing the worker at the end of the using block does not cancel work already
                // started by RunWorkerAsync; the DoWork handler still runs.
                using (BackgroundWorker worker = new BackgroundWorker())
                {

                    worker.DoWork += (o, ea) =>
                    {

                        try
                        {
                            // A new business-layer object is created for every call, inside the
                            // worker thread.
                            aws_workordercompletion b_ws = new aws_workordercompletion();
                            b_ws.Add(workOrderCompletionModel);
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Develop);

                        }
                    };

                    worker.RunWorkerCompleted += method;
                    worker.RunWorkerAsync();

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Develop);
            }
        }

        /// <summary>
        /// 添加称量记录信息
        /// </summary>
        /// <param name="listWeighingRecordModels"></param>
        private void AddWeighingRecord(List<WeighingRecordModel> listWeighingRecordModels)
        {
            try
            {
                // An empty list starts no worker. A null list throws here, and the outer catch
                // logs the exception.
                if (listWeighingRecordModels.Count > 0)
                {
                    RunWorkerCompletedEventHandler method = null;


                    using (BackgroundWorker worker = new BackgroundWorker())
                    {

                        worker.DoWork += (o, ea) =>
                        {

                            try
                            {
                                aws_weighingrecord b_ws = new aws_weighingrecord();
                                // The whole list is handed to a single Add call on the worker
                                // thread.
                                b_ws.Add(listWeighingRecordModels);

                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.Develop);

                            }
                        };

                        worker.RunWorkerCompleted += method;
                        worker.RunWorkerAsync();

                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Develop);
            }
        }

        /// <summary>
        /// 添加称量实时数据
        /// </summary>
        private void AddWeighingRealTimeValue(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                // As in the other Add methods, the completion handler is null, so the caller is
                // never told when the insert finishes.
                RunWorkerCompletedEventHandler method = null;


                using (BackgroundWorker worker = new BackgroundWorker())
                {

                    worker.DoWork += (o, ea) =>
                    {

                        try
                        {
                            aws_weighingrecord b_ws = new aws_weighingrecord();
                            // The same model type is written through AddWeighingRealTimeValue
                            // rather than Add. The thread handling and logging are the same as in
                            // AddWeighingRecord.
                            b_ws.AddWeighingRealTimeValue(weighingRecordModel);

                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Develop);

                        }
                    };

                    worker.RunWorkerCompleted += method;
                    worker.RunWorkerAsync();

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Develop);
            }
        }

        /// <summary>
        /// 添加味精实时数据
        /// </summary>
        private void AddRubberValue(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                // Follows the same background pattern as AddWeighingRealTimeValue; only the
                // business-layer method called differs.
                RunWorkerCompletedEventHandler method = null;


                using (BackgroundWorker worker = new BackgroundWorker())
                {

                    worker.DoWork += (o, ea) =>
                    {

                        try
                        {
                            aws_weighingrecord b_ws = new aws_weighingrecord();
                            // Errors from AddRubberValue are logged inside the worker and are not
                            // reported to the caller.
                            b_ws.AddRubberValue(weighingRecordModel);

                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Develop);

                        }
                    };

                    worker.RunWorkerCompleted += method;
                    worker.RunWorkerAsync();

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Develop);
            }
        }
    }
}
