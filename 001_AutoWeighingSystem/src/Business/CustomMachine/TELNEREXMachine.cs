/*
 * Runs the weighing cycle for up to three automatic scales, keyed by formula types "1", "2" and
 * "3", on top of the MSMachine base. When the PLC reports running, the first queued work order is
 * copied into CurrentWorkOrder with its batch counter advanced. Each scale gets TimeFormula
 * sections holding one detail per conduit number. UpdateEachWeight then carves a DownloadFormula
 * section capped by the configured per-scale weight from those details, and BatchStartMetering
 * raises that scale's metering flag. Discharge events record actual weights, recompute the
 * remaining targets and start a check weighing. Middle-discharge events mark sections
 * MiddleDischargeComplete; once every automatic scale has finished the current step, the discharge
 * signals and feeding queue are cleared.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using AutoScale.BLL;
using AutoScale.Common;
using AutoScale.Model.XML;
using AutoWeighingSystem.Business.Common;
using System.Collections;
using Common;
using AutoWeighingSystem.Business.CustomModel;
using AutoScale.Model;
using AutoScale.Model.AWS;
using System.Threading;
using AutoWeighingSystem.Business.PropertyUI;

namespace AutoWeighingSystem.Business.CustomMachine
{

    /// <summary>
    /// MS: Machine state 机器状态
    /// </summary>
    public class TELNEREXMachine : MSMachine
    {
        //静态构造函数
        static TELNEREXMachine()
        {
            // Makes WPF look up this control's default style under the CustomTemplate type key
            // rather than under TELNEREXMachine, so the shared template is applied to this
            // machine.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TELNEREXMachine),
               new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }

        #region 各状态处理

        /// <summary>
        /// PLC报告运行中，开始扫描配方准备启动生产
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                // The base handling runs before any batch is prepared, so anything it sets is
                // already in place when the first work order is read below.
                base.OnPLCRunning();
                // Only the head of listWorkOrders is ever started; an empty queue simply drops
                // system-ready.
                if (listWorkOrders.Count > 0)
                {
                    bool isStartBatchMetering = false;

                    // True only when at least one automatic-discharge scale formula was built for
                    // the order with this line number; a missing order or a manual-only order
                    // gives false and leads to IDLE below.
                    bool isUpdatedBatch = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);

                    if (isUpdatedBatch)
                    {
                        isStartBatchMetering = true;
                        // BatchStartMetering can itself drop system-ready when no scale gets a
                        // metering flag, yet the state below is still set to RUNNING because
                        // isStartBatchMetering depends only on the batch update.
                        BatchStartMetering();
                    }

                    if (isStartBatchMetering)
                    {
                        try
                        {
                            MState = Business.PropertyUI.RunningState.RUNNING;
                            // Reports order state 2 for the head work order; a failure here is
                            // logged and leaves MState already set to RUNNING.
                            OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { OrderState = 2, WorkOrderNo = listWorkOrders[0].WorkOrderNo });
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                            return;
                        }
                    }
                    else
                    {
                        // No batch could be built, so the machine returns to IDLE and system-ready
                        // is dropped.
                        MState = Business.PropertyUI.RunningState.IDLE;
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
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        #endregion

        #region PLC A\B通讯

        /// <summary>
        /// 回应通讯 地址A-回应地址B
        /// </summary>
        protected override void OnCallA()
        {
            // Pure pass-through; the A/B handshake is handled entirely by the base class.
            base.OnCallA();
        }

        /// <summary>
        /// 回应通讯 地址B-回应地址A
        /// </summary>
        protected override void OnCallB()
        {
            // Pure pass-through to the base B-side handshake.
            base.OnCallB();
        }

        #endregion

        /// <summary>
        /// Turns the actual weights of one scale's discharging section into weighing records. It
        /// finds the scale formula whose FormulaType equals ScaleType, then takes the first section
        /// in Discharge state. That section is moved to MiddleChecking before the records are
        /// built, so a repeated discharge event for the same scale finds no Discharge section and
        /// writes nothing.
        /// </summary>
        private void ScaleDischargeComplete(string ScaleType)
        {
            try
            {
                ScaleFormulaModel item = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();

                if (item != null)
                {
                    SectionFormulaModel value = item.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).FirstOrDefault();
                    if (value != null)
                    {
                        Log.GetIns().WriteReadmeLog(new ArrayList() { "多段中间桶开始较磅" }, Log.LogType.STATE, ScaleType);
                        value.meteringState = MeteringStateEnum.MiddleChecking;
                        List<WeighingRecordModel> listRecordModel = new List<WeighingRecordModel>();
                        foreach (FormulaDetailModel itemFormulaDetail in value.listFormulaDetails)
                        {
                            // Conduits that delivered nothing are skipped, so records exist only
                            // for materials actually weighed; if none qualify, an empty list is
                            // still passed on.
                            if (itemFormulaDetail.ActualValue > 0)
                            {
                                WeighingRecordModel model = new WeighingRecordModel();
                                model.WorkOrderNo = itemFormulaDetail.WorkOrderNo;
                                model.WeighingValue = itemFormulaDetail.ActualValue;
                                // The stored area number is one higher than the detail's AreaNo,
                                // e.g. a detail with AreaNo 0 is recorded as area 1.
                                model.AreaNo = itemFormulaDetail.AreaNo + 1;
                                model.Batch = CurrentWorkOrder.CurrentBatch;
                                model.BucketNo = itemFormulaDetail.BarrelNo;
                                model.ChannelNo = itemFormulaDetail.ConduitNoSort;
                                model.MaterialNo = itemFormulaDetail.MaterialNo;
                                model.ScaleNo = ScaleType;
                                // StepNo is the section number, not the DischargeIndex, so several
                                // carved sections of the same section share one step number.
                                model.StepNo = value.Section;
                                model.StartTime = itemFormulaDetail.StartTime;
                                model.HighSpeedTime = itemFormulaDetail.HighSpeedTime;
                                model.LowSpeedTime = itemFormulaDetail.LowSpeedTime;
                                listRecordModel.Add(model);
                            }
                        }

                        // All records of the section are handed over in a single call after the
                        // loop.
                        AddWeighingRecord(listRecordModel);
                    }
                    else
                    {
                    }
                }
                else
                {

                }
                // Logged even when no matching scale or Discharge section was found.
                Log.GetIns().WriteReadmeLog(new ArrayList() { "排料讯号执行完成" }, Log.LogType.STATE, ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Records the discharged section first, then recomputes the scale's remaining target from
        /// the actual weights and finally asks the matching scale object to check-weigh.
        /// </summary>
        protected override void OnScaleDischargeComplete(string ScaleType)
        {
            ScaleDischargeComplete(ScaleType);
            try
            {
                // Runs before the switch, so the remaining target is recomputed even for a scale
                // type outside "1" to "3" that has no check-weighing branch.
                UpdateTargetWeight(ScaleType);
                switch (ScaleType)
                {
                    case "1":
                        Log.GetIns().WriteReadmeLog(new ArrayList() {"主磅开始校磅，获取中间桶以及中间桶允差值"}, Log.LogType.STATE, ScaleType);
                        HostScale.CheckWeighing();
                        break;
                    case "2":
                        Log.GetIns().WriteReadmeLog(new ArrayList() {"副磅开始校磅，获取中间桶以及中间桶允差值"}, Log.LogType.STATE, ScaleType);
                        DeputyScale.CheckWeighing();
                        break;
                    case "3":
                        Log.GetIns().WriteReadmeLog(new ArrayList() {"液磅开始校磅，获取中间桶以及中间桶允差值"}, Log.LogType.STATE, ScaleType);
                        LiquidScale.CheckWeighing();
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Handles a middle-bucket discharge for one scale in two independent steps. The first
        /// marks that scale's section complete. The second decides whether every automatic scale is
        /// done with the current step; a failure in the first step is logged and does not stop the
        /// second.
        /// </summary>
        protected override void OnScaleMiddleDischargeComplete(string ScaleType)
        {
            try
            {
                ScaleFormulaModel item = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();

                if (item != null)
                {
                    // Only the first section still waiting for or performing middle discharge is
                    // marked; later sections keep their state for later events.
                    SectionFormulaModel value =
                        item.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge || sms.meteringState == MeteringStateEnum.MoreSectionDischargeWait).FirstOrDefault();
                    if (value != null)
                    {
                        value.meteringState = MeteringStateEnum.MiddleDischargeComplete;
                        Log.GetIns().WriteReadmeLog(new ArrayList() {"中间桶排料完成"}, Log.LogType.STATE, ScaleType);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }

            try
            {
                //判断所有称量桶是否都已经中间排料完成
                bool isAllComplete = true;
                // A scale blocks completion only if it has a section at DischargeIndex
                // AutoScaleStep that is not yet MiddleDischargeComplete; a scale with no section
                // at that index counts as finished.
                foreach (var ft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    ScaleFormulaModel item = ft;
                    if (item.listSectionFormulas.Where(sec => sec.DischargeIndex == AutoScaleStep && sec.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                    {
                        isAllComplete = false;
                        break;
                    }
                }

                if (isAllComplete)
                {
                    // The A-discharge outputs are switched off only when their notify flags show
                    // them on, so repeated completions do not send redundant off signals.
                    if (Business.Common.SystemClass.RealTimeValue.lightsNotify.ADischarge)
                    {
                        //一段开门排料结束
                        OnADischargeOFF();
                    }

                    if (Business.Common.SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                    {
                        //称中间桶任务完成,一段开门排料准备结束
                        OnADischargeReadyOFF();
                    }

                    // The completion handshake runs only once all automatic scales are complete;
                    // the feeding timer queue is also emptied so no stale feed selection carries
                    // into the next step.
                    Log.GetIns().WriteReadmeLog(new ArrayList() { "一段排料完成", "执行排料完成交握讯号" });

                    //清空给料计时器队列
                    FeedingSelectQueue.Clear();

                    OnDischargeCompleteRun();
                }

                // Called on every event with the current result, so listeners also learn when the
                // step is still incomplete.
                OnALLScaleDischargeComplete(isAllComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 判断是否满足中间排料条件
        /// </summary>
        /// <returns></returns>
        protected override bool MiddleDischargeJudge(out int Step)
        {
            // Returns true when the lowest pending discharge step is ready for a middle discharge
            // on all automatic scales, and outputs that step. Pending means neither
            // MiddleDischargeComplete nor TimeFormula. Step 0, the index of TimeFormula templates,
            // means nothing is pending and gives false. If an exception is raised, the step found
            // so far is still returned with false.
            bool isSatisfyOne = true;
            int mSection = 0;
            try
            {
                //积料桶参数
                bool isFirst = true;
                // First pass: finds the minimum pending DischargeIndex across all automatic
                // scales; isFirst stays true only if no scale has a pending section.
                foreach (var ft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    var listScaleFormulas = ft;
                    if (listScaleFormulas.listSectionFormulas != null)
                    {
                        if (isFirst)
                        {
                            if (listScaleFormulas.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete && sms.meteringState != MeteringStateEnum.TimeFormula).Count() > 0)
                            {
                                // Example: scale "1" has index 1 complete and index 2 in
                                // MiddleDischarge, and scale "2" has index 2 pending, so mSection
                                // becomes 2.
                                mSection = listScaleFormulas.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete && sms.meteringState != MeteringStateEnum.TimeFormula).Min(s => s.DischargeIndex);
                                isFirst = false;
                            }
                        }
                        else
                        {
                            if (listScaleFormulas.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete && sms.meteringState != MeteringStateEnum.TimeFormula).Count() > 0)
                            {
                                var iTemp = listScaleFormulas.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete && sms.meteringState != MeteringStateEnum.TimeFormula).Min(s => s.DischargeIndex);
                                if (iTemp < mSection)
                                {
                                    mSection = iTemp;
                                }
                            }
                        }
                    }
                }

                // Second pass runs only when a pending step was found; it checks every automatic
                // scale's section at that step.
                if (!isFirst)
                {
                    //积料桶参数
                    foreach (var ft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge).ToList())
                    {
                        var listScaleFormulas = ft;
                        if (listScaleFormulas.listSectionFormulas != null)
                        {
                            SectionFormulaModel itemDischarge =
                                listScaleFormulas.listSectionFormulas.Where(sec => sec.DischargeIndex == mSection).FirstOrDefault();
                            if (itemDischarge != null)
                            {
                                //积料桶当前状态必须是中间排料
                                if (itemDischarge.meteringState != MeteringStateEnum.MiddleDischarge && itemDischarge.meteringState != MeteringStateEnum.MoreSectionDischargeWait)
                                {
                                    // Any scale whose section at the chosen step is not in
                                    // MiddleDischarge or MoreSectionDischargeWait vetoes the
                                    // discharge; scales with no section at that step do not veto.
                                    // In the example above, scale "2" still weighing at index 2
                                    // makes the result false.
                                    isSatisfyOne = false;
                                }
                            }
                        }
                    }
                }

                Step = mSection;
                // A zero step can only mean no pending sections, because carved sections start at
                // index 1, so it is reported as not satisfied.
                if (mSection == 0)
                {
                    isSatisfyOne = false;
                }

                return isSatisfyOne;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                Step = mSection;
                return false;
            }
        }

        /// <summary>
        /// 更新工单配方明细
        /// </summary>
        /// <param name="strWorkOrderNO">工单号</param>
        /// <returns></returns>
        public override bool UpdateFormulaDetail(string strWorkOrderNO)
        {
            // Copies feeding parameters (Drop, OverproofDown, OverproofUp, Speed, StopValue) from
            // the queued work order into the TimeFormula details of CurrentWorkOrder. Details are
            // matched by conduit number and SetValue is left untouched. The order is found by
            // CurrentWorkOrder.WorkOrderNo, and strWorkOrderNO is not read.
            try
            {
                if (CurrentWorkOrder.listScaleFormulas != null)
                {
                    var wo = listWorkOrders.Where(w => w.WorkOrderNo == CurrentWorkOrder.WorkOrderNo).FirstOrDefault();
                    foreach (ScaleFormulaModel itemFormulaType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                    {
                        // The source is the first section of the queued order's formula with the
                        // same FormulaType. If the order or that formula is absent, the
                        // dereference throws, and the catch logs it and returns false.
                        SectionFormulaModel woItem = wo.listScaleFormulas.Where(sno => sno.FormulaType == itemFormulaType.FormulaType).FirstOrDefault().listSectionFormulas.FirstOrDefault();
                        SectionFormulaModel timeItem = itemFormulaType.listSectionFormulas.Where(ms => ms.meteringState == MeteringStateEnum.TimeFormula).FirstOrDefault();
                        if (timeItem != null && woItem != null)
                        {
                            foreach (FormulaDetailModel timeItemFormulaDetail in timeItem.listFormulaDetails)
                            {
                                foreach (FormulaDetailModel woItemFormulaDetail in woItem.listFormulaDetails)
                                {
                                    // Every matching pair is copied, so if the source holds a
                                    // conduit number more than once, the last match wins.
                                    if (timeItemFormulaDetail.ConduitNo == woItemFormulaDetail.ConduitNo)
                                    {
                                        timeItemFormulaDetail.Drop = woItemFormulaDetail.Drop;
                                        timeItemFormulaDetail.OverproofDown = woItemFormulaDetail.OverproofDown;
                                        timeItemFormulaDetail.OverproofUp = woItemFormulaDetail.OverproofUp;
                                        timeItemFormulaDetail.Speed = woItemFormulaDetail.Speed;
                                        timeItemFormulaDetail.StopValue = woItemFormulaDetail.StopValue;
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// 更新当次工单
        /// </summary>
        protected override bool UpdateCurrentBatchFormula(string LineNo)
        {
            // Rebuilds CurrentWorkOrder for the queued order on the given line and advances its
            // batch. Returns true when the rebuilt order has at least one automatic-discharge
            // scale formula. In that case it also publishes the order to SCADA and to
            // currentProductionNotify.
            bool isUpdate = false;

            try
            {
                //更新当次批次以及配方配比等参数
                CustomModel.WorkOrderModel wo = listWorkOrders.Where(ln => ln.LineNo == LineNo).FirstOrDefault();

                //清空当次工单的参数
                CurrentWorkOrder.Dispose();

                // When no queued order has this line number, CurrentWorkOrder is left as Dispose
                // made it and is not refilled.
                if (wo != null)
                {
                    // The increment is written back to the queued order as well, so every call
                    // advances the stored batch count by one.
                    wo.CurrentBatch = wo.CurrentBatch + 1;
                    CurrentWorkOrder.WorkOrderNo = wo.WorkOrderNo;
                    CurrentWorkOrder.FinishBatch = wo.FinishBatch;
                    CurrentWorkOrder.Batch = wo.Batch;
                    CurrentWorkOrder.BU_Code = wo.BU_Code;
                    CurrentWorkOrder.FormulaNo = wo.FormulaNo;
                    CurrentWorkOrder.LineNo = wo.LineNo;
                    CurrentWorkOrder.StartBatch = wo.StartBatch;
                    CurrentWorkOrder.CurrentBatch = wo.CurrentBatch;
                    CurrentWorkOrder.isComplete = wo.isComplete;

                    foreach (var FormulaType in wo.listScaleFormulas)
                    {
                        ScaleFormulaModel Model = new ScaleFormulaModel();
                        Model.listSectionFormulas = new List<SectionFormulaModel>();
                        Model.FormulaType = FormulaType.FormulaType;

                        // Formula types "1", "2" and "3" are automatic scales; any other type is
                        // treated as manual discharge and its sections get no details.
                        switch (FormulaType.FormulaType)
                        {
                            case "1":
                                Model.ScaleFormulaType = ScaleFormulaTypeEnum.AutoDischarge;
                                break;
                            case "2":
                                Model.ScaleFormulaType = ScaleFormulaTypeEnum.AutoDischarge;
                                break;
                            case "3":
                                Model.ScaleFormulaType = ScaleFormulaTypeEnum.AutoDischarge;
                                break;
                            default:
                                Model.ScaleFormulaType = ScaleFormulaTypeEnum.ManualDischarge;
                                break;
                        }

                        foreach (var Section in FormulaType.listSectionFormulas)
                        {
                            SectionFormulaModel section = new SectionFormulaModel();
                            section.WorkOrderNo = wo.WorkOrderNo;
                            section.CurrentBatch = wo.CurrentBatch;
                            section.Section = Section.Section;
                            section.Interval = Section.Interval;
                            // Rebuilt sections are TimeFormula templates at index 0; weighable
                            // sections are later carved from them by UpdateEachWeight with indexes
                            // from 1 upward.
                            section.DischargeIndex = 0;
                            section.meteringState = MeteringStateEnum.TimeFormula;
                            section.listFormulaDetails = new List<FormulaDetailModel>();

                            if (Model.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge)
                            {
                                // One detail is created per entry of strConduitNo, in that order,
                                // whether or not the formula uses the conduit, so every scale's
                                // template has the same detail layout with ConduitNoSort 1, 2, 3,
                                // and so on.
                                for (var j = 0; j < strConduitNo.Length; j++)
                                {
                                    FormulaDetailModel formulaDetail = new FormulaDetailModel();
                                    formulaDetail.ConduitNoSort = j + 1;//通道号排序
                                    formulaDetail.ConduitNo = strConduitNo[j];//通道号
                                    // Conduits absent from the formula keep this Sequence value of
                                    // 13, and the other fields the match would copy stay unset.
                                    formulaDetail.Sequence = 13;//给料点
                                    //不存在该通道号所对应的计量记录
                                    foreach (var iItem in Section.listFormulaDetails)
                                    {
                                        // If several source details carry this conduit number, the
                                        // later ones overwrite the earlier ones.
                                        if (iItem.ConduitNo == strConduitNo[j])
                                        {
                                            formulaDetail.AreaNo = iItem.AreaNo;
                                            formulaDetail.BarrelNo = iItem.BarrelNo;
                                            formulaDetail.Batch = iItem.Batch;
                                            // Uses the batch just copied into CurrentWorkOrder
                                            // instead of the source detail's value.
                                            formulaDetail.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                                            formulaDetail.FormulaType = iItem.FormulaType;
                                            formulaDetail.LineNo = iItem.LineNo;
                                            formulaDetail.MaterialNo = iItem.MaterialNo;
                                            // OriginalWeight keeps the full requested amount,
                                            // while SetValue is the running remainder that
                                            // UpdateEachWeight and UpdateTargetWeight reduce.
                                            formulaDetail.OriginalWeight = iItem.SetValue;
                                            formulaDetail.SetValue = iItem.SetValue;
                                            formulaDetail.Speed = iItem.Speed;
                                            formulaDetail.Drop = iItem.Drop;
                                            formulaDetail.StopValue = iItem.StopValue;
                                            formulaDetail.OverproofUp = iItem.OverproofUp;
                                            formulaDetail.OverproofDown = iItem.OverproofDown;
                                            formulaDetail.Inch = iItem.Inch;
                                            formulaDetail.Section = iItem.Section;
                                            formulaDetail.Sequence = iItem.Sequence;
                                            formulaDetail.WorkOrderNo = iItem.WorkOrderNo;
                                            formulaDetail.BucketNo = iItem.BucketNo;
                                            formulaDetail.BucketGroupNo = iItem.BucketGroupNo;
                                        }
                                        else
                                        {

                                        }

                                    }
                                    section.listFormulaDetails.Add(formulaDetail);
                                }
                            }
                            else
                            {

                            }
                            Model.listSectionFormulas.Add(section);
                        }

                        CurrentWorkOrder.listScaleFormulas.Add(Model);
                    }
                }

                //如果有积料桶参数
                if (CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge).Count() > 0)
                {
                    // Only a result with automatic scales is published; manual-only or empty
                    // orders return false without notifying.
                    isUpdate = true;
                    //上传SCADA
                    OnUpdateWorkBatch();

                    Business.Common.SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    Business.Common.SystemClass.RealTimeValue.currentProductionNotify.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                    // The notify Batch field receives the finished batch count, while CurrentBatch
                    // carries the batch being started.
                    Business.Common.SystemClass.RealTimeValue.currentProductionNotify.Batch = CurrentWorkOrder.FinishBatch;
                    Business.Common.SystemClass.RealTimeValue.currentProductionNotify.FormulaNo = CurrentWorkOrder.FormulaNo;
                }

                return isUpdate;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// 更新配方明细的配方量与总重量
        /// </summary>
        private bool UpdateEachWeight(string ScaleType)
        {
            // Carves the next weighable portion out of each TimeFormula template and adds it as a
            // DownloadFormula section. An empty ScaleType means every automatic scale, and any
            // other value means only that FormulaType. Returns true if at least one scale received
            // a new section.
            try
            {
                bool isUpdate = false;
                if (CurrentWorkOrder.listScaleFormulas != null)
                {
                    foreach (var s in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                    {
                        if (ScaleType == "" || s.FormulaType == ScaleType)
                        {
                            // A scale that already has a DownloadFormula section is skipped, so at
                            // most one portion per scale waits to be downloaded at a time.
                            if (s.listSectionFormulas.Where(ms => ms.meteringState == MeteringStateEnum.DownloadFormula).Count() == 0)
                            {
                                SectionFormulaModel itemTimeFormula = s.listSectionFormulas.Where(ms => ms.meteringState == MeteringStateEnum.TimeFormula).FirstOrDefault();
                                if (itemTimeFormula != null)
                                {
                                    //投料点个数
                                    int conduitNoCount = itemTimeFormula.listFormulaDetails.Where(w => w.SetValue > 0).Count();

                                    // Counts only conduits with remaining SetValue; when all are
                                    // used up, nothing is carved and the scale gets no new
                                    // section.
                                    if (conduitNoCount > 0)
                                    {
                                        // The new section's index is one past the highest present;
                                        // the first carve gets 1 because templates sit at 0.
                                        int maxDischargeIndex = s.listSectionFormulas.Max(di => di.DischargeIndex);

                                        // Scales without an entry in ScaleEachWeight are never
                                        // carved and so never receive a metering flag.
                                        if (SystemClass.SystemSetting.ScaleEachWeight.Keys.Contains(s.FormulaType))
                                        {
                                            SectionFormulaModel scaleItem = new SectionFormulaModel();
                                            scaleItem.Section = itemTimeFormula.Section;
                                            scaleItem.DischargeIndex = maxDischargeIndex + 1;
                                            scaleItem.Interval = itemTimeFormula.Interval;
                                            scaleItem.meteringState = MeteringStateEnum.DownloadFormula;
                                            scaleItem.listFormulaDetails = new List<FormulaDetailModel>();
                                            //设置值
                                            decimal Weight = Math.Round(SystemClass.SystemSetting.ScaleEachWeight[s.FormulaType] / conduitNoCount, 2);

                                            // The per-scale capacity is split evenly across active
                                            // conduits regardless of their individual amounts;
                                            // e.g. 30 over 4 conduits gives 7.5 each.
                                            foreach (FormulaDetailModel itemFormulaDetail in itemTimeFormula.listFormulaDetails)
                                            {
                                                FormulaDetailModel item = new FormulaDetailModel();
                                                item.ConduitNoSort = itemFormulaDetail.ConduitNoSort;
                                                item.ConduitNo = itemFormulaDetail.ConduitNo;
                                                item.AreaNo = itemFormulaDetail.AreaNo;
                                                item.BarrelNo = itemFormulaDetail.BarrelNo;
                                                item.Batch = itemFormulaDetail.Batch;
                                                item.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                                                item.FormulaType = itemFormulaDetail.FormulaType;
                                                item.LineNo = itemFormulaDetail.LineNo;
                                                item.MaterialNo = itemFormulaDetail.MaterialNo;
                                                // Unused conduits stay in the section as all-zero
                                                // entries, including BarrelNo, so the detail layout
                                                // matches the template.
                                                if (itemFormulaDetail.SetValue == 0)
                                                {
                                                    item.SetValue = 0;
                                                    item.Speed = 0;
                                                    item.Drop = 0;
                                                    item.StopValue = 0;
                                                    item.OverproofUp = 0;
                                                    item.OverproofDown = 0;
                                                    item.BarrelNo = 0;
                                                }
                                                else
                                                {
                                                    // If the remainder fits in the portion, the whole
                                                    // remainder is taken and the template goes to zero.
                                                    // Otherwise the portion is taken and subtracted: a
                                                    // remainder of 10 with portion 7.5 leaves 2.5 for
                                                    // the next carve.
                                                    if (Weight >= itemFormulaDetail.SetValue)
                                                    {
                                                        item.SetValue = itemFormulaDetail.SetValue;
                                                        // Speed, Drop and StopValue in the template are
                                                        // offsets below target; here they become absolute
                                                        // switch points, e.g. target 7.5 with Speed 2 gives
                                                        // 5.5, clamped at 0 when the offset exceeds the
                                                        // target.
                                                        item.Speed = itemFormulaDetail.SetValue - itemFormulaDetail.Speed > 0 ? itemFormulaDetail.SetValue - itemFormulaDetail.Speed : 0;
                                                        item.Drop = itemFormulaDetail.SetValue - itemFormulaDetail.Drop > 0 ? itemFormulaDetail.SetValue - itemFormulaDetail.Drop : 0;
                                                        item.StopValue = itemFormulaDetail.SetValue - itemFormulaDetail.StopValue > 0 ? itemFormulaDetail.SetValue - itemFormulaDetail.StopValue : 0;
                                                        // OverproofUp becomes the upper limit target plus
                                                        // tolerance, and OverproofDown becomes the lower
                                                        // limit clamped at 0.
                                                        item.OverproofUp = itemFormulaDetail.SetValue + itemFormulaDetail.OverproofUp;
                                                        item.OverproofDown = itemFormulaDetail.SetValue - itemFormulaDetail.OverproofDown > 0 ? itemFormulaDetail.SetValue - itemFormulaDetail.OverproofDown : 0;
                                                        itemFormulaDetail.SetValue = 0;
                                                    }
                                                    else
                                                    {
                                                        item.SetValue = Weight;
                                                        item.Speed = Weight - itemFormulaDetail.Speed > 0 ? Weight - itemFormulaDetail.Speed : 0;
                                                        item.Drop = Weight - itemFormulaDetail.Drop > 0 ? Weight - itemFormulaDetail.Drop : 0;
                                                        item.StopValue = Weight - itemFormulaDetail.StopValue > 0 ? Weight - itemFormulaDetail.StopValue : 0;
                                                        item.OverproofUp = Weight + itemFormulaDetail.OverproofUp;
                                                        item.OverproofDown = Weight - itemFormulaDetail.OverproofDown > 0 ? Weight - itemFormulaDetail.OverproofDown : 0;
                                                        itemFormulaDetail.SetValue = itemFormulaDetail.SetValue - Weight;
                                                    }
                                                }
                                                item.Section = itemFormulaDetail.Section;
                                                item.Sequence = itemFormulaDetail.Sequence;
                                                item.BucketNo = itemFormulaDetail.BucketNo;
                                                item.WorkOrderNo = itemFormulaDetail.WorkOrderNo;
                                                item.BucketGroupNo = itemFormulaDetail.BucketGroupNo;
                                                scaleItem.listFormulaDetails.Add(item);
                                            }

                                            // The new section is appended after the template, so
                                            // the template stays the first TimeFormula section
                                            // found by later lookups.
                                            s.listSectionFormulas.Add(scaleItem);
                                            isUpdate = true;
                                        }
                                    }
                                    else
                                    {

                                    }
                                }
                                else
                                {

                                }

                            }
                            else
                            {

                            }
                        }
                        else
                        {

                        }
                    }

                    // Reached when listSectionFormulas exists; isUpdate reflects whether any scale
                    // got a new section.
                    return isUpdate;
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// 更新目标重量
        /// </summary>
        private void UpdateTargetWeight(string ScaleType)
        {
            // Resets the remaining amount of each active conduit in one scale's template from the
            // actual weights delivered. For every conduit whose SetValue is above zero, it sums
            // ActualValue over all non-template sections of that scale and subtracts the total
            // from OriginalWeight. The carved-off reduction made by UpdateEachWeight is thus
            // replaced by what was really weighed.
            try
            {
                if (CurrentWorkOrder.listScaleFormulas != null)
                {
                    ScaleFormulaModel itemFormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge && ft.FormulaType == ScaleType).FirstOrDefault();

                    if (itemFormulaType != null)
                    {
                        SectionFormulaModel itemTimeFormula = itemFormulaType.listSectionFormulas.Where(ms => ms.meteringState == MeteringStateEnum.TimeFormula).FirstOrDefault();
                        if (itemTimeFormula != null)
                        {
                            foreach (FormulaDetailModel itemFormulaDetail in itemTimeFormula.listFormulaDetails)
                            {
                                // Conduits already at zero are not recomputed, so a conduit once
                                // finished stays finished even if its actuals fall short.
                                if (itemFormulaDetail.SetValue > 0)
                                {
                                    decimal ActualValue = itemFormulaType.listSectionFormulas.Where(ms => ms.meteringState != MeteringStateEnum.TimeFormula).Sum(ss => ss.listFormulaDetails.Where(cn => cn.ConduitNo == itemFormulaDetail.ConduitNo).Sum(av => av.ActualValue));
                                    // A remainder no larger than the upper tolerance counts as
                                    // done. Example: original 10, actual 9.9 and OverproofUp 0.2
                                    // leave 0.1, which becomes 0; actual 7.4 leaves 2.6.
                                    itemFormulaDetail.SetValue = itemFormulaDetail.OriginalWeight - ActualValue > itemFormulaDetail.OverproofUp ? itemFormulaDetail.OriginalWeight - ActualValue : 0;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        //更新工单批次
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {

            //更新当次批次以及配方配比等参数
            try
            {
                // Stores a finished batch count and completion flag. It succeeds only when the
                // order is queued, MainLocal is set and the order is the one currently running.
                // Every other case, including an exception, returns false, and exceptions are not
                // logged.
                CustomModel.WorkOrderModel item = listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                if (item != null)
                {
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            item.FinishBatch = Batch;
                            item.isComplete = isComplete;
                            if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentWorkOrder.isComplete = isComplete;
                                CurrentWorkOrder.FinishBatch = Batch;
                                // The notify Batch field is kept in step with FinishBatch,
                                // matching what UpdateCurrentBatchFormula publishes.
                                Business.Common.SystemClass.RealTimeValue.currentProductionNotify.Batch = Batch;
                            }

                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception)
            {

                return false;
            }

        }

        #region 生管排程系统设计

        /// <summary>
        /// 重置系统，包括批次
        /// </summary>
        protected override void OnSystemReset()
        {
            // The base reset runs first, then the feeding queue, the real-time values of the three
            // scales, the production notify and the current work order are cleared.
            base.OnSystemReset();
            try
            {
                FeedingSelectQueue.Clear();
                SystemClass.RealTimeValue.HostRealTimeValue.Dispose();
                SystemClass.RealTimeValue.DeputyRealTimeValue.Dispose();
                SystemClass.RealTimeValue.LiquidRealTimeValue.Dispose();
                SystemClass.RealTimeValue.currentProductionNotify.Dispose();
                CurrentWorkOrder.Dispose();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Carves the next portion for every automatic scale and writes metering flag "1" to each
        /// scale that has a DownloadFormula section waiting. If UpdateEachWeight reports no new
        /// section, no flag is written even if an older pending section exists. With no flag
        /// written, system-ready is dropped.
        /// </summary>
        protected virtual void BatchStartMetering()
        {
            //计量标志
            bool isMetering = false;
            //更新每种称量桶的材料重量
            if (UpdateEachWeight(""))
            {
                foreach (ScaleFormulaModel scaleFormula in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (scaleFormula.listSectionFormulas != null && scaleFormula.listSectionFormulas.Where(ms => ms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                    {
                        // Only types "1", "2" and "3" can be automatic, so every automatic scale
                        // maps to one of these three scale objects.
                        switch (scaleFormula.FormulaType)
                        {
                            case "1":
                                isMetering = true;
                                //通知PLC下载新配方
                                HostScale.MeteringFlag("1");
                                Log.GetIns().WriteReadmeLog(new ArrayList() { "Write 主磅计量旗标 1(通知PLC下载新的配方)" }, Log.LogType.STATE);
                                break;
                            case "2":
                                isMetering = true;
                                //通知PLC下载新配方
                                DeputyScale.MeteringFlag("1");
                                Log.GetIns().WriteReadmeLog(new ArrayList() { "Write 副磅计量旗标 1(通知PLC下载新的配方)" }, Log.LogType.STATE);
                                break;
                            case "3":
                                isMetering = true;
                                //通知PLC下载新配方
                                LiquidScale.MeteringFlag("1");
                                Log.GetIns().WriteReadmeLog(new ArrayList() { "Write 液磅计量旗标 1(通知PLC下载新的配方)" }, Log.LogType.STATE);
                                break;
                        }
                    }
                }
            }
            if (!isMetering)
            {
                OnSystemReadyOFF();
            }
            else
            {

            }
        }
        /// <summary>
        /// 获取可用工单
        /// </summary>
        protected override void OnGetWorkOrder(string[] strLineNo)
        {
            // After the base fills the queue, fetches mixer process steps for all queued order
            // numbers but attaches only the first table to the head order. The head order's steps
            // are then republished as processNotify details, each starting in state 0 with
            // ProcessContinue.
            try
            {
                base.OnGetWorkOrder(strLineNo);
                if (listWorkOrders.Count > 0)
                {
                    DataSet ds = b_Process.GetWorkOrderMixerProcess(listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray());
                    if (ds.Tables.Count > 0)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // The word-code group "ProcessConfigTable" supplies localized step
                            // texts; if it is missing, steps are published without a message.
                            WordCodeGroupModel MixerProcessWord = SystemClass.LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();

                            listWorkOrders[0].listMixerProcessModels = chMixerProcessModel.ConvertToList(ds.Tables[0]);
                            if (listWorkOrders[0].listMixerProcessModels != null)
                            {
                                // The notify list is replaced rather than appended to, so it
                                // always reflects the head order's steps from this fetch.
                                SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails = new List<WorkOrderProcessNotify>();

                                foreach (MixerProcessModel processModel in listWorkOrders[0].listMixerProcessModels)
                                {
                                    WorkOrderProcessNotify item = new WorkOrderProcessNotify();
                                    item.Condition = processModel.Condition;
                                    item.ConfigCode = processModel.ConfigCode;
                                    item.DownTime = processModel.DownTime;
                                    item.MixingTime = processModel.MixingTime;
                                    item.Pressure = processModel.Pressure;
                                    item.processExecute = ProcessExecute.ProcessContinue;
                                    if (MixerProcessWord != null)
                                    {
                                        // WordCode is a comma list of control names; texts
                                        // matching the current UI culture are joined with "/" in
                                        // group order, e.g. codes "A,B" give "textA/textB", and
                                        // codes without a text for this culture are dropped.
                                        item.ProcessMassage = string.Join("/", MixerProcessWord.ListWordCodeModels.Where(code => processModel.WordCode.Split(',').Contains(code.ControlName) && code.LanguageCode == Thread.CurrentThread.CurrentUICulture.Name).Select(code => code.LanguageText));
                                    }
                                    item.ProcessState = 0;
                                    item.SN = processModel.SN;
                                    item.Speed = processModel.Speed;
                                    item.StepNo = processModel.StepNo;
                                    item.Temperature = processModel.Temperature;
                                    item.TippingBucketTime = processModel.TippingBucketTime;
                                    item.Type = processModel.Type;
                                    item.UpTime = processModel.UpTime;
                                    item.WorkOrderNo = processModel.WorkOrderNo;
                                    SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion
    }
}
