/*
 * Runs a two-line weighing machine in which lines A and B share one host, one deputy and one
 * liquid scale, so only one line's batch is weighed and discharged at a time. Work orders are read
 * into listWorkOrders as a tree of work order, scale formula, section and material detail. A local
 * call signal puts a line into CallSelectQueue, and RunningJudge starts the batch for the line at
 * the head of that queue. Scale events lead from metering start and metering completion to a
 * discharge decision; a line in FeedingSelectQueue has MainSacleDischarge write per-scale
 * discharge flags after each section's delay. Discharge-complete events mark sections done, and
 * once every discharge section is complete the batch is recorded, the queues are trimmed and
 * RunningJudge is called again for the next queued line. Throughout, strLineNo[0] is handled as
 * line A and strLineNo[1] as line B, and the indicator lights follow each stage.
 */
using Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.CustomModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// Specialises CustomProcessTemplate by overriding its PLC, call-button and scale-event hooks
    /// and adding the line A/B queue logic on top of the base class state (listWorkOrders,
    /// CurrentWorkOrder, CallSelectQueue, FeedingSelectQueue, MState, AutoScaleStep).
    /// </summary>
    public class SP_MLML_Machine : CustomProcessTemplate
    {
        /// <summary>
        /// WPF static constructor: overriding DefaultStyleKeyProperty makes this control look up
        /// the default style keyed by typeof(CustomTemplateEx) instead of its own type, so it
        /// shares that template.
        /// </summary>
        static SP_MLML_Machine()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SP_MLML_Machine), new FrameworkPropertyMetadata(typeof(CustomTemplateEx)));
        }
        /// <summary>
        /// Re-entry guard for OnLocalCallA. It is set after the early-exit checks and cleared at
        /// the end of the handler and in its catch, so a press that arrives while one is being
        /// handled is logged and ignored.
        /// </summary>
        private bool IsACalling = false;
        /// <summary>
        /// Re-entry guard for OnLocalCallB, used the same way as IsACalling but for line B.
        /// </summary>
        private bool IsBCalling = false;
        /// <summary>
        /// Passes the system setting to the base class; SystemSetting.ScaleType, read later to tell
        /// which scales use a middle bucket, comes from there.
        /// </summary>
        public SP_MLML_Machine(Common.SystemManage.SystemClass.SystemSetting systemSetting)
            : base(systemSetting)
        {

        }


        #region 复写方法
        /// <summary>
        /// Builds WorkOrderModel trees from the detail rows of the given lines and appends them to
        /// listWorkOrders. It does not clear the list first, so a later call from
        /// ISMoreLineCallSelect adds to the orders already loaded.
        /// </summary>
        public override void GetWorkOrder(string[] strLineNo)
        {
            try
            {
                // A null result or a DataSet without tables leaves listWorkOrders unchanged; only
                // Tables[0] is read.
                var ds = b_WorkOrder.GetWorkOrderDetail(strLineNo);
                if (ds != null && ds.Tables.Count > 0)
                {
                    List<FormulaDetailModel> lstFomulaDetails = chFormulaDetailModel.ConvertToList(ds.Tables[0]);
                    // One group per distinct combination of line, BU code, work order, batch
                    // count, current batch, start batch and formula, so each group becomes exactly
                    // one WorkOrderModel.
                    var lstWorkOrders = from fomulaDetails in lstFomulaDetails
                                        group fomulaDetails by new { fomulaDetails.LineNo, fomulaDetails.BU_Code, fomulaDetails.WorkOrderNo, fomulaDetails.Batch, fomulaDetails.CurrentBatch, fomulaDetails.StartBatch, fomulaDetails.FormulaNo } into newWorkOrder
                                        select newWorkOrder;
                    foreach (var itemsWorkOrder in lstWorkOrders)
                    {
                        WorkOrderModel itemWorkOrder = new WorkOrderModel();
                        itemWorkOrder.listScaleFormulas = new List<ScaleFormulaModel>();
                        itemWorkOrder.BU_Code = itemsWorkOrder.Key.BU_Code;
                        itemWorkOrder.LineNo = itemsWorkOrder.Key.LineNo;
                        itemWorkOrder.WorkOrderNo = itemsWorkOrder.Key.WorkOrderNo;
                        itemWorkOrder.FormulaNo = itemsWorkOrder.Key.FormulaNo;
                        itemWorkOrder.Batch = itemsWorkOrder.Key.Batch;
                        // FinishBatch is seeded with the total batch count. Elsewhere a work order
                        // counts as having batches left while CurrentBatch < FinishBatch; for
                        // example Batch 10 and CurrentBatch 4 gives 4 < 10, so a call for that
                        // line is accepted.
                        itemWorkOrder.FinishBatch = itemsWorkOrder.Key.Batch;
                        itemWorkOrder.isComplete = true;//此旗标控制是否继续过磅
                        itemWorkOrder.CurrentBatch = itemsWorkOrder.Key.CurrentBatch;
                        // CurrentRubberBatch and CurrentProcessBatch start from the same stored
                        // CurrentBatch value as CurrentBatch itself.
                        itemWorkOrder.CurrentRubberBatch = itemsWorkOrder.Key.CurrentBatch;
                        itemWorkOrder.CurrentProcessBatch = itemsWorkOrder.Key.CurrentBatch;
                        itemWorkOrder.StartBatch = itemsWorkOrder.Key.StartBatch;
                        itemWorkOrder.FormulaNo = itemsWorkOrder.Key.FormulaNo;
                        // Second grouping level: the rows of one work order are split by
                        // FormulaType, giving one ScaleFormulaModel per distinct type.
                        var lstScaleFormulas = from fts in itemsWorkOrder.ToList() group fts by new { fts.FormulaType } into newFts select newFts;
                        foreach (var itemsFts in lstScaleFormulas)
                        {
                            ScaleFormulaModel itemsScaleFormula = new ScaleFormulaModel();
                            itemsScaleFormula.FormulaType = itemsFts.Key.FormulaType;
                            // Only the text "0" maps to AutoProduction; every other value maps to
                            // AutoDischarge. For example types "0" and "2" give one production
                            // formula and one discharge formula. Later discharge logic only looks
                            // at the AutoDischarge formulas.
                            itemsScaleFormula.ScaleFormulaType = itemsFts.Key.FormulaType == "0" ? SystemEnum.FormulaType.AutoProduction : SystemEnum.FormulaType.AutoDischarge;
                            // The same FormulaType text is parsed as an int and cast to
                            // SystemEnum.ScaleType. A non-numeric value throws here, and the catch
                            // below logs it; work orders already appended stay in the list and the
                            // one being built is dropped.
                            itemsScaleFormula.ScaleType = (SystemEnum.ScaleType)(int.Parse(itemsFts.Key.FormulaType));
                            itemsScaleFormula.listSectionFormulas = new List<SectionFormulaModel>();
                            // Third level: rows are grouped by the Section and Interval pair. If
                            // one Section number appears with two Interval values, two
                            // SectionFormulaModel entries share that Section, and
                            // MainSacleDischarge only takes the first match for a step.
                            var lstSectionFormulas = from fomulaDetails in itemsFts.ToList() group fomulaDetails by new { fomulaDetails.Section, fomulaDetails.Interval } into newSc select newSc;
                            foreach (var itemSc in lstSectionFormulas)
                            {
                                SectionFormulaModel sfm = new SectionFormulaModel();
                                sfm.Section = itemSc.Key.Section;
                                sfm.Interval = itemSc.Key.Interval;
                                sfm.listFormulaDetails = new List<FormulaDetailModel>();
                                foreach (var itemFd in itemSc.ToList())
                                {
                                    // Each detail row is copied into a fresh FormulaDetailModel
                                    // field by field. Members not listed here, such as
                                    // ActualValue, which OnALLScaleDischargeComplete sums later,
                                    // keep whatever the new object starts with.
                                    FormulaDetailModel fdm = new FormulaDetailModel();
                                    fdm.MaterialNo = itemFd.MaterialNo;
                                    fdm.MaterialType = itemFd.MaterialType;
                                    fdm.SetValue = itemFd.SetValue;
                                    fdm.AreaNo = itemFd.AreaNo;
                                    fdm.BarrelNo = itemFd.BarrelNo;
                                    fdm.Batch = itemFd.Batch;
                                    fdm.ConduitNo = itemFd.ConduitNo;
                                    fdm.ConduitNoSort = itemFd.ConduitNoSort;
                                    fdm.CurrentBatch = itemFd.CurrentBatch;
                                    fdm.Drop = itemFd.Drop;
                                    fdm.FormulaType = itemFd.FormulaType;
                                    fdm.LineNo = itemFd.LineNo;
                                    fdm.OverproofDown = itemFd.OverproofDown;
                                    fdm.OverproofUp = itemFd.OverproofUp;
                                    fdm.Section = itemFd.Section;
                                    fdm.Speed = itemFd.Speed;
                                    fdm.StopValue = itemFd.StopValue;
                                    fdm.Inch = itemFd.Inch;
                                    fdm.WorkOrderNo = itemFd.WorkOrderNo;
                                    fdm.Sequence = itemFd.Sequence;
                                    fdm.BucketNo = itemFd.BucketNo;
                                    fdm.BucketGroupNo = itemFd.BucketGroupNo;
                                    sfm.listFormulaDetails.Add(fdm);
                                }
                                itemsScaleFormula.listSectionFormulas.Add(sfm);
                            }
                            itemWorkOrder.listScaleFormulas.Add(itemsScaleFormula);
                        }
                        // The work order is appended only after its whole formula tree is built,
                        // so a failure part-way leaves no half-built order in the list.
                        listWorkOrders.Add(itemWorkOrder);
                    }
                }
            }
            catch (Exception err)
            {
                // Errors during parsing are logged as formula parse errors and swallowed; callers
                // get no signal and must check listWorkOrders themselves.
                Log.GetIns().WriteErrorLog(err, Log.LogType.配方解析错误);
            }
        }
        #region PLC 讯号
        /// <summary>
        /// PLC running signal handler: it moves MState to RUNNING only when work orders are loaded,
        /// because OnLocalCallA and OnLocalCallB ignore calls unless MState is RUNNING.
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("PLC RUNNING 讯号 ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                // With at least one loaded work order the machine is marked running, whether or
                // not any of them still has batches left.
                if (listWorkOrders.Count > 0)
                {
                    MState = SystemEnum.RunningState.RUNNING;
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("MState = RUNNING");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                }
                else
                {
                    // With an empty work order list, PCControlReset(false) is called and a "no
                    // work order" message is logged instead of entering RUNNING.
                    PCControlReset(false);
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("没有工单");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        #endregion
        #region A线叫料讯号

        /// <summary>
        /// Handles the line A call button. The first press for line A tries to queue the line for
        /// weighing. A later press while line A heads the queue and its discharge is ready is taken
        /// as a discharge request.
        /// </summary>
        protected override void OnLocalCallA()
        {
            try
            {
                // A press is refused while LightsNotify.ADischarge is set. This return happens
                // before IsACalling is set, so the guard flag needs no reset here.
                if (LightsNotify.ADischarge == true)
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("启动A线叫料讯号时，主磅正在排料中");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                    return;
                }
                // Drops overlapping presses: the flag is still true only while an earlier call of
                // this handler has not reached its end or its catch.
                if (IsACalling == true)
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("按A线叫料按钮时，正在执行叫料动作过程中，该次按钮动作无效");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                    return;
                }
                IsACalling = true;
                // The A/B logic needs at least two line numbers in strLineNo. With one line, or
                // when not RUNNING, the press does nothing beyond the guard flag.
                if (MState == SystemEnum.RunningState.RUNNING && strLineNo.Length > 1)
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("A线本地叫料信号");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                    // First case: line A is not yet queued. Queue membership is checked by LineNo,
                    // so a line appears in CallSelectQueue at most once through this handler.
                    if (CallSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]) == false)
                    {
                        // ISMoreLineCallSelect decides whether line A may join the queue, and may
                        // load line A's work orders as a side effect.
                        if (ISMoreLineCallSelect(strLineNo[0]) == true)
                        {
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add("A线叫料讯号成功");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                            // Order matters: the line is queued and its calling light switched on
                            // before RunningJudge. RunningJudge only starts a batch for the line
                            // at the head of the queue, and only when no current work order line
                            // is set.
                            CallSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                            ACallFlag(true);
                            RunningJudge();
                        }
                        else
                        {
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add("A线叫料讯号无效");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                        }
                    }
                    else
                    {
                        // Second case: line A is already queued. The press only counts as a
                        // discharge request when line A is at the head of CallSelectQueue.
                        if (CallSelectQueue.Count > 0)
                        {
                            if (CallSelectQueue[0].LineNo == strLineNo[0])
                            {
                                // Three conditions must all hold: the A discharge-ready light
                                // reported by LightsNotify, a current work order with a line
                                // number, and that line being line A. Otherwise the press is
                                // ignored without a log.
                                if (LightsNotify.ADischargeReady == true && !string.IsNullOrEmpty(CurrentWorkOrder.LineNo) && CurrentWorkOrder.LineNo == strLineNo[0])
                                {
                                    arrLog = new System.Collections.ArrayList();
                                    arrLog.Add("A线排料讯号");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                                    // A line already in FeedingSelectQueue is not added again, so
                                    // repeated presses during a discharge start nothing new.
                                    if (FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]) == false)
                                    {
                                        int nextStep = 0;
                                        // SingleDischargeJudge from the base class decides whether
                                        // discharge can start and gives the section step to
                                        // discharge. Only on true is the step stored in
                                        // AutoScaleStep, which ScaleDischargeCompleteJudge later
                                        // uses to tell when that section is finished.
                                        if (SingleDischargeJudge(out nextStep) == true)
                                        {
                                            arrLog = new System.Collections.ArrayList();
                                            arrLog.Add("A线排料讯号成功，段序：" + nextStep);
                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                                            AutoScaleStep = nextStep;
                                            FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                                            // The line is put into FeedingSelectQueue before
                                            // MainSacleDischarge runs, because the discharge code
                                            // reads the head of FeedingSelectQueue to pick flag
                                            // value 1 for line A or 2 for line B.
                                            MainSacleDischarge(nextStep);
                                        }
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
                }
                // Clears the guard on the normal path; the catch clears it too, so an exception
                // cannot leave line A's button blocked.
                IsACalling = false;
            }
            catch (Exception err)
            {
                IsACalling = false;
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        #endregion
        #region B线叫料讯号
        /// <summary>
        /// Line B counterpart of OnLocalCallA, with identical flow but using strLineNo[1], the B
        /// lights and IsBCalling. Unlike line A, a refused first call writes no log.
        /// </summary>
        protected override void OnLocalCallB()
        {
            try
            {
                if (LightsNotify.BDischarge == true)
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("启动B线叫料讯号时，主磅正在排料中");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                    return;
                }
                if (IsBCalling == true)
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("按B线叫料按钮时，正在执行叫料动作过程中，该次按钮动作无效");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                    return;
                }
                IsBCalling = true;
                if (MState == SystemEnum.RunningState.RUNNING && strLineNo.Length > 1)
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("B线本地叫料信号");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                    if (CallSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[1]) == false)
                    {
                        // The same queue-admission check as line A, applied to strLineNo[1].
                        if (ISMoreLineCallSelect(strLineNo[1]) == true)
                        {
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add("B线叫料讯号成功");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                            CallSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[1] });
                            // Switches on line B's calling light before RunningJudge, which may
                            // switch it off again at once if it starts line B's batch.
                            BCallFlag(true);
                            RunningJudge();
                        }
                        else
                        {
                        }
                    }
                    else
                    {
                        if (CallSelectQueue.Count > 0)
                        {
                            if (CallSelectQueue[0].LineNo == strLineNo[1])
                            {
                                // Discharge requests for line B require the B ready light and a
                                // current work order belonging to line B.
                                if (LightsNotify.BDischargeReady == true && !string.IsNullOrEmpty(CurrentWorkOrder.LineNo) && CurrentWorkOrder.LineNo == strLineNo[1])
                                {
                                    arrLog = new System.Collections.ArrayList();
                                    arrLog.Add("B线排料讯号");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                                    if (FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[1]) == false)
                                    {
                                        int nextStep = 0;
                                        if (SingleDischargeJudge(out nextStep) == true)
                                        {
                                            arrLog = new System.Collections.ArrayList();
                                            arrLog.Add("B线排料讯号成功,段序：" + nextStep);
                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                                            // The step from SingleDischargeJudge becomes
                                            // AutoScaleStep before line B is added to
                                            // FeedingSelectQueue and MainSacleDischarge writes
                                            // flag value 2.
                                            AutoScaleStep = nextStep;
                                            FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[1] });
                                            MainSacleDischarge(nextStep);
                                        }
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
                }
                // Releases the B guard on the normal path; the catch below does the same on
                // failure.
                IsBCalling = false;
            }
            catch (Exception err)
            {
                IsBCalling = false;
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        #endregion


        #region 计量开始 计量完成
        /// <summary>
        /// Called when a scale starts metering. It marks that scale's real-time value as suctioning
        /// and switches on the metering light of the line at the head of CallSelectQueue. It
        /// returns true even if a step throws.
        /// </summary>
        protected override bool Scale_MeteringStart(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("计量开始事件");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                // The rubber scale has no real-time value to update; the other three scales each
                // set their own isSuction flag.
                switch (ScaleType)
                {
                    case SystemEnum.ScaleType.RubberScale:
                        break;
                    case SystemEnum.ScaleType.HostScale:
                        HostRealTimeValue.isSuction = true;
                        break;
                    case SystemEnum.ScaleType.DeputyScale:
                        DeputyRealTimeValue.isSuction = true;
                        break;
                    case SystemEnum.ScaleType.LiquidScale:
                        LiquidRealTimeValue.isSuction = true;
                        break;
                }
                // With two lines configured, the head of CallSelectQueue decides whose metering
                // light goes on. When line A heads the queue, the base class ScaleMeteringFlag is
                // used; any other head line gets the B light. An empty queue makes the index
                // throw, and the catch logs it.
                if (strLineNo.Length > 1)
                {
                    if (CallSelectQueue[0].LineNo == strLineNo[0])
                    {
                        ScaleMeteringFlag(true);
                    }
                    else
                    {
                        BScaleMeteringFlag(true);
                    }
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
            return true;
        }
        /// <summary>
        /// Mirror of Scale_MeteringStart for the end of metering. It clears the scale's suction
        /// flag, updates the metering light, then runs the discharge decision through
        /// OnScaleMeteringComplete.
        /// </summary>
        protected override bool Scale_MeteringComplete(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("计量完成事件");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                // isSuction is cleared before the light is handled, because
                // BScaleMeteringFlag(false) only switches the B light off once all three scales
                // report isSuction false.
                switch (ScaleType)
                {
                    case SystemEnum.ScaleType.RubberScale:
                        break;
                    case SystemEnum.ScaleType.HostScale:
                        HostRealTimeValue.isSuction = false;
                        break;
                    case SystemEnum.ScaleType.DeputyScale:
                        DeputyRealTimeValue.isSuction = false;
                        break;
                    case SystemEnum.ScaleType.LiquidScale:
                        LiquidRealTimeValue.isSuction = false;
                        break;
                }
                // For example, with host and deputy scales both metering for line B, the host
                // completing first leaves the deputy's isSuction true, so the B metering light
                // stays on until the deputy also completes.
                if (strLineNo.Length > 1)
                {
                    if (CallSelectQueue[0].LineNo == strLineNo[0])
                    {
                        ScaleMeteringFlag(false);
                    }
                    else
                    {
                        BScaleMeteringFlag(false);
                    }
                }
                // Called last so the discharge decision sees the updated suction state and lights.
                OnScaleMeteringComplete(ScaleType);
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
            return true;
        }
        /// <summary>
        /// Runs the base class handling for a completed metering, then asks
        /// MeteringCompleteDischargeJudge whether to discharge now or only signal readiness.
        /// </summary>
        protected override void OnScaleMeteringComplete(SystemEnum.ScaleType ScaleType)
        {
            try
            {
                base.OnScaleMeteringComplete(ScaleType);
                arrLog = new System.Collections.ArrayList();
                arrLog.Add(string.Format("{0}磅计量完成执行排料判断", ScaleType));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                MeteringCompleteDischargeJudge();
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        /// <summary>
        /// A plain discharge-complete event from a scale. ScaleTypeJudge decides from the scale's
        /// configuration whether this event or the middle-bucket one counts as the real completion.
        /// </summary>
        protected override void OnScaleDischargeComplete(SystemEnum.ScaleType ScaleType)
        {
            base.OnScaleDischargeComplete(ScaleType);
            ScaleTypeJudge(false, ScaleType);
        }
        /// <summary>
        /// The middle-bucket discharge-complete event goes through the same filter with
        /// isMiddleBuctet true.
        /// </summary>
        protected override void OnScaleMiddleDischargeComplete(SystemEnum.ScaleType ScaleType)
        {
            base.OnScaleMiddleDischargeComplete(ScaleType);
            ScaleTypeJudge(true, ScaleType);
        }
        /// <summary>
        /// When the PLC reports line A's discharge complete, after the base handling, the
        /// batch-completion check in OnALLScaleDischargeComplete runs.
        /// </summary>
        protected override void OnADischargeComplete()
        {
            base.OnADischargeComplete();
            OnALLScaleDischargeComplete();
        }
        /// <summary>
        /// Line B's discharge-complete event leads to the same batch-completion check as line A.
        /// </summary>
        protected override void OnBDischargeComplete()
        {
            base.OnBDischargeComplete();
            OnALLScaleDischargeComplete();
        }
        #endregion 计量开始 计量完成
        #region 自定义方法
        /// <summary>
        /// Switches the ACalledMaterial light on or off and logs the change. RunningJudge switches
        /// it off once line A's batch starts metering.
        /// </summary>
        private void ACallFlag(bool Calling)
        {
            try
            {
                if (Calling == true)
                {
                    LightsSignal(SystemEnum.LightsSignalEnum.ACalledMaterial, true);
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("A线叫料中灯号ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                }
                else
                {
                    LightsSignal(SystemEnum.LightsSignalEnum.ACalledMaterial, false);
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("A线叫料中灯号OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        /// <summary>
        /// Line B version of ACallFlag, driving the BCalledMaterial light.
        /// </summary>
        private void BCallFlag(bool Calling)
        {
            try
            {
                if (Calling == true)
                {
                    LightsSignal(SystemEnum.LightsSignalEnum.BCalledMaterial, true);
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("B线叫料中灯号ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                }
                else
                {
                    LightsSignal(SystemEnum.LightsSignalEnum.BCalledMaterial, false);
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("B线叫料中灯号OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }

        /// <summary>
        /// Drives the B metering light. Switching it on is unconditional, but switching it off is
        /// deferred while any host, deputy or liquid scale is still suctioning.
        /// </summary>
        protected void BScaleMeteringFlag(bool Metering)
        {
            try
            {
                if (Metering == true)
                {
                    LightsSignal(SystemEnum.LightsSignalEnum.BMeasurement, true);
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("B线计量中灯号ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                }
                else
                {
                    // All three real-time values must report isSuction false before the light goes
                    // off; a request to switch off while any scale still meters is silently
                    // skipped.
                    if (HostRealTimeValue.isSuction == false && DeputyRealTimeValue.isSuction == false && LiquidRealTimeValue.isSuction == false)
                    {
                        LightsSignal(SystemEnum.LightsSignalEnum.BMeasurement, false);
                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add("B线计量中灯号OFF");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                    }
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        /// <summary>
        /// Switches the B discharge light. MainSacleDischarge switches it on for line B, and
        /// OnALLScaleDischargeComplete switches it off when the batch ends.
        /// </summary>
        protected void BScaleDischargeFlag(bool Discharge)
        {
            try
            {
                if (Discharge == true)
                {
                    LightsSignal(SystemEnum.LightsSignalEnum.BDischarge, true);
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("B线排料中灯号ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                }
                else
                {
                    LightsSignal(SystemEnum.LightsSignalEnum.BDischarge, false);
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("B线排料中灯号OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        /// <summary>
        /// Switches the B discharge-ready light. MeteringCompleteDischargeJudge switches it on when
        /// no discharge request is waiting, and MainSacleDischarge switches it off once discharge
        /// starts.
        /// </summary>
        protected void BScaleDischargeReadyFlag(bool DischargeReady)
        {
            try
            {
                if (DischargeReady == true)
                {
                    LightsSignal(SystemEnum.LightsSignalEnum.BDischargeReady, true);
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("B线备妥中灯号ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                }
                else
                {
                    LightsSignal(SystemEnum.LightsSignalEnum.BDischargeReady, false);
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("B线备妥中灯号OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        /// <summary>
        /// 判断是否为共享叫料
        /// </summary>
        /// <param name="strLineNo"></param>
        /// <returns></returns>
        private bool ISMoreLineCallSelect(string strLineNo)
        {
            // Every path returns true only if the first loaded work order for the line has
            // CurrentBatch below FinishBatch, with the extra refusals below. Any exception returns
            // false.
            try
            {
                bool result = false;
                // First branch: the line already has work orders in listWorkOrders, so no reload
                // happens.
                if (listWorkOrders.Where(ln => ln.LineNo == strLineNo).Count() > 0)
                {
                    // A current work order exists, so a batch for some line is in progress.
                    if (CurrentWorkOrder.LineNo != null && !string.IsNullOrEmpty(CurrentWorkOrder.LineNo))
                    {
                        // Another line is being processed; this line may queue behind it as long
                        // as it has batches left. For example CurrentBatch 3 and FinishBatch 5
                        // gives true; 5 and 5 gives false.
                        if (strLineNo != CurrentWorkOrder.LineNo)
                        {
                            // Only the first work order found for the line is checked; further
                            // orders for the same line do not affect the answer.
                            int CompareLineIndex = listWorkOrders.Where(ln => ln.LineNo == strLineNo).FirstOrDefault().CurrentBatch;
                            int CompairMaxBatch = listWorkOrders.Where(ln => ln.LineNo == strLineNo).FirstOrDefault().FinishBatch;
                            if (CompareLineIndex < CompairMaxBatch)
                            {
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            // The calling line is the line now being processed, so it is refused
                            // while either line's metering light is reported on. This stops a new
                            // call for the same line while its batch is still weighing.
                            if (LightsNotify.AMetering == true || LightsNotify.BMetering == true)
                            {
                                result = false;
                            }
                            else
                            {
                                // The current line is not metering, so it may queue again if it
                                // still has batches left.
                                int CompareLineIndex = listWorkOrders.Where(ln => ln.LineNo == strLineNo).FirstOrDefault().CurrentBatch;
                                int CompairMaxBatch = listWorkOrders.Where(ln => ln.LineNo == strLineNo).FirstOrDefault().FinishBatch;
                                if (CompareLineIndex < CompairMaxBatch)
                                {
                                    result = true;
                                }
                                else
                                {
                                    result = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // No current work order: the line may queue whenever its first work order
                        // still has batches left.
                        int CompareLineIndex = listWorkOrders.Where(ln => ln.LineNo == strLineNo).FirstOrDefault().CurrentBatch;
                        int CompairMaxBatch = listWorkOrders.Where(ln => ln.LineNo == strLineNo).FirstOrDefault().FinishBatch;
                        if (CompareLineIndex < CompairMaxBatch)
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                else
                {
                    // Second branch: nothing is loaded for the line, so its work orders are
                    // fetched and appended to listWorkOrders before deciding.
                    GetWorkOrder(new string[] { strLineNo });
                    // If the reload found nothing for the line, the call is refused (result stays
                    // false below).
                    if (listWorkOrders.Where(ln => ln.LineNo == strLineNo).Count() > 0)
                    {
                        if (CurrentWorkOrder.LineNo != null || CurrentWorkOrder.LineNo != "")
                        {
                            // After a reload, a line that differs from the current one is judged
                            // on remaining batches. A line equal to the current one is refused
                            // outright.
                            if (strLineNo != CurrentWorkOrder.LineNo)
                            {
                                int CompareLineIndex = listWorkOrders.Where(ln => ln.LineNo == strLineNo).FirstOrDefault().CurrentBatch;
                                int CompairMaxBatch = listWorkOrders.Where(ln => ln.LineNo == strLineNo).FirstOrDefault().FinishBatch;
                                if (CompareLineIndex < CompairMaxBatch)
                                {
                                    result = true;
                                }
                                else
                                {
                                    result = false;
                                }
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        // No work order exists for the line even after reloading, so the call is
                        // rejected.
                        result = false;
                    }
                }
                return result;
            }
            catch (Exception err)
            {
                // Errors are logged and treated as a refusal, so a failure here never queues the
                // line.
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
                return false;
            }
        }
        /// <summary>
        /// Starts the next batch when the machine is idle, meaning no current work order line, and
        /// the head of CallSelectQueue has a work order with batches left. When nothing is left to
        /// do, the machine is reset instead.
        /// </summary>
        private void RunningJudge()
        {
            try
            {
                bool localCallSelect = false;
                // Both conditions are needed. A batch in progress has a non-empty
                // CurrentWorkOrder.LineNo and must not be replaced, and without a queued line
                // there is nothing to start.
                if (CallSelectQueue.Count > 0 && string.IsNullOrEmpty(CurrentWorkOrder.LineNo))
                {
                    // Any work order of the head line with CurrentBatch < FinishBatch is enough.
                    // For example orders (3 of 5) and (5 of 5) for the same line still allow a
                    // start.
                    foreach (var orderModel in listWorkOrders.Where(ln => ln.LineNo == CallSelectQueue[0].LineNo))
                    {
                        if (orderModel.CurrentBatch < orderModel.FinishBatch)
                        {
                            localCallSelect = true;
                        }
                    }
                }
                if (localCallSelect)
                {
                    if (CallSelectQueue.Count > 0)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // OnUpdateCurrentBatchFormula, from the base class, prepares the
                            // current batch for the head line and reports whether metering should
                            // begin; on false nothing starts and no reset happens.
                            bool isStartMetering = OnUpdateCurrentBatchFormula(CallSelectQueue[0].LineNo);

                            if (isStartMetering)
                            {
                                // The light and database updates have their own try, so a failure
                                // there is logged as a formula flow error and BatchStartMetering
                                // below still runs.
                                try
                                {
                                    if (strLineNo.Length > 1)//多线处理，一次只会有一个批次进料
                                    {
                                        // The head line's calling light is switched off, since its
                                        // call is now being served.
                                        if (CallSelectQueue[0].LineNo == strLineNo[0])
                                        {
                                            ACallFlag(false);
                                        }
                                        else
                                        {
                                            BCallFlag(false);
                                        }
                                    }
                                    // StartBatch equal to CurrentBatch marks the first batch of
                                    // this work order in this run, so only then is the order's
                                    // state set to 2 in the database and ExcuteWorkOrderChange
                                    // told about it.
                                    if (CurrentWorkOrder.StartBatch == CurrentWorkOrder.CurrentBatch)
                                    {
                                        bool rs = b_WorkOrder.UpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { WorkOrderNo = CurrentWorkOrder.WorkOrderNo, OrderState = 2 });
                                        ExcuteWorkOrderChange(CurrentWorkOrder.WorkOrderNo, 2);
                                        arrLog = new System.Collections.ArrayList();
                                        arrLog.Add(string.Format("更新工单{0}状态为2", CurrentWorkOrder.WorkOrderNo));
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                                    }
                                }
                                catch (Exception err)
                                {
                                    Log.GetIns().WriteErrorLog(err, Log.LogType.配方流程错误);
                                }
                                // Metering starts only after the formula update succeeded; the
                                // lights and state changes above may have failed without blocking
                                // it.
                                BatchStartMetering();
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
                    // Reached when no batch could be started. The machine is reset only if no work
                    // order is loaded or none has CurrentBatch < FinishBatch. A running batch or a
                    // queued line with remaining orders does not cause a reset.
                    if (listWorkOrders.Count < 1 || listWorkOrders.Where(ln => ln.FinishBatch > ln.CurrentBatch).Count() < 1)
                    {
                        PCControlReset(false);
                    }
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        /// <summary>
        /// Decides after metering whether discharge can start now. With a discharge request already
        /// queued for the active line it discharges at once; otherwise it only lights that line's
        /// ready indicator so that a call press can request discharge.
        /// </summary>
        protected void MeteringCompleteDischargeJudge()
        {
            try
            {
                int Step = 0;
                // SingleDischargeJudge supplies the section step; on false nothing changes, and
                // AutoScaleStep keeps its previous value.
                if (SingleDischargeJudge(out Step) == true)
                {
                    // AutoScaleStep is set before discharging, because ScaleDischargeCompleteJudge
                    // compares sections against it to tell when this step is finished.
                    AutoScaleStep = Step;
                    // With a single configured line, nothing happens beyond recording the step.
                    if (strLineNo.Length > 1)
                    {
                        // Discharge runs immediately only when the same line heads both queues,
                        // meaning that line's discharge was already requested through
                        // FeedingSelectQueue.
                        if (CallSelectQueue.Count > 0 && FeedingSelectQueue.Count > 0 && CallSelectQueue[0].LineNo == FeedingSelectQueue[0].LineNo)
                        {
                            MainSacleDischarge(AutoScaleStep);
                        }
                        else
                        {
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add("没有排料讯号");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);

                            // Without a pending request the ready light is switched on for the
                            // head line: the base ScaleDischargeReadyFlag for line A,
                            // BScaleDischargeReadyFlag for line B. OnLocalCallA and OnLocalCallB
                            // accept a discharge press only when LightsNotify reports the matching
                            // ready state.
                            if (CallSelectQueue.Count > 0 && CallSelectQueue[0].LineNo == strLineNo[0])
                            {
                                ScaleDischargeReadyFlag(true);
                            }
                            else if (CallSelectQueue.Count > 0 && CallSelectQueue[0].LineNo == strLineNo[1])
                            {
                                BScaleDischargeReadyFlag(true);
                            }
                        }
                    }
                }
                else
                {

                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        /// <summary>
        /// Starts discharge of section Step on every scale with an AutoDischarge formula. Each
        /// scale gets a background worker that waits the section's delay before writing its flag,
        /// while the calling thread switches the line's lights at once.
        /// </summary>
        protected void MainSacleDischarge(int Step)
        {
            try
            {
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("准备排料");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);

                // Only discharge formulas are considered; AutoProduction formulas (FormulaType
                // "0") never discharge here.
                foreach (var itemsft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == Common.SystemManage.SystemEnum.FormulaType.AutoDischarge))
                {
                    if (itemsft.listSectionFormulas != null)
                    {
                        // A scale with no section numbered Step is skipped, so it takes no part in
                        // this discharge step.
                        var itemSf = itemsft.listSectionFormulas.Where(sec => sec.Section == Step).FirstOrDefault();
                        if (itemSf != null)
                        {
                            // The rubber scale is ignored. Host, deputy and liquid scales follow
                            // the same pattern, and each is tied to its own
                            // SystemSetting.ScaleType entry: index 0, 1 and 2.
                            switch (itemsft.ScaleType)
                            {
                                case SystemEnum.ScaleType.RubberScale:
                                    break;
                                case SystemEnum.ScaleType.HostScale:
                                    using (System.ComponentModel.BackgroundWorker b = new System.ComponentModel.BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            // Interval is taken as seconds: Interval 3 makes the
                                            // worker sleep 3000 ms before touching the scale. The
                                            // delay runs off the calling thread, so the call
                                            // returns without waiting.
                                            System.Threading.Thread.Sleep(itemSf.Interval * 1000);
                                            // The discharge flag is written only when the scale is
                                            // not already in a middle discharge.
                                            if (HostRealTimeValue.isMiddleDischarge == false)
                                            {
                                                //增加过程线叫料判断
                                                if (FeedingSelectQueue.Count > 0 && FeedingSelectQueue[0].LineNo == strLineNo[0])
                                                {
                                                    arrLog = new System.Collections.ArrayList();
                                                    arrLog.Add("A线主磅排料启动,开始写入排料旗标");
                                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation, itemsft.ScaleType.ToString());
                                                    // Flag value 1 marks a discharge for line A; 831
                                                    // writes 2 for line B.
                                                    HostScale.DischargeFlag(1);
                                                }
                                                else if (FeedingSelectQueue.Count > 0 && FeedingSelectQueue[0].LineNo == strLineNo[1])
                                                {
                                                    arrLog = new System.Collections.ArrayList();
                                                    arrLog.Add("B线主磅排料启动,开始写入排料旗标");
                                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation, itemsft.ScaleType.ToString());
                                                    HostScale.DischargeFlag(2);
                                                }
                                                
                                            }
                                            // A scale whose SystemSetting.ScaleType entry is "L"
                                            // (any case) also starts its middle bucket discharge
                                            // after the flag step. ScaleTypeJudge then takes the
                                            // middle bucket's completion as this scale's
                                            // completion.
                                            if (SystemSetting.ScaleType != null && SystemSetting.ScaleType.Count() > 0)
                                            {
                                                if (SystemSetting.ScaleType[0].ToString().ToUpper() == "L")//三个桶，不存在数量超过1个的情况
                                                {
                                                    arrLog = new System.Collections.ArrayList();
                                                    arrLog.Add("单段排料，液体中间桶启动");
                                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation, itemsft.ScaleType.ToString());
                                                    HostScale.MiddleDischargeStart();
                                                }
                                            }
                                            args.Result = 0;
                                        };
                                        // The worker disposes itself once its DoWork handler has
                                        // run.
                                        b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                // Same delayed flag logic for the deputy scale, using
                                // isMiddleDischarge from DeputyRealTimeValue and
                                // SystemSetting.ScaleType entry 1.
                                case SystemEnum.ScaleType.DeputyScale:
                                    using (System.ComponentModel.BackgroundWorker b = new System.ComponentModel.BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            System.Threading.Thread.Sleep(itemSf.Interval * 1000);
                                            if (DeputyRealTimeValue.isMiddleDischarge == false)
                                            {
                                                //增加过程线叫料判断
                                                if (FeedingSelectQueue.Count > 0 && FeedingSelectQueue[0].LineNo == strLineNo[0])
                                                {
                                                    arrLog = new System.Collections.ArrayList();
                                                    arrLog.Add("A线副磅排料启动,开始写入排料旗标");
                                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation, itemsft.ScaleType.ToString());
                                                    DeputyScale.DischargeFlag(1);
                                                }
                                                else if (FeedingSelectQueue.Count > 0 && FeedingSelectQueue[0].LineNo == strLineNo[1])
                                                {
                                                    arrLog = new System.Collections.ArrayList();
                                                    arrLog.Add("B线副磅排料启动,开始写入排料旗标");
                                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation, itemsft.ScaleType.ToString());
                                                    DeputyScale.DischargeFlag(2);
                                                }
                                            }
                                            // The count check makes sure entry 1 exists before the
                                            // deputy scale's "L" test.
                                            if (SystemSetting.ScaleType != null && SystemSetting.ScaleType.Count() > 1)
                                            {
                                                if (SystemSetting.ScaleType[1].ToString().ToUpper() == "L")//三个桶，不存在数量超过1个的情况
                                                {
                                                    arrLog = new System.Collections.ArrayList();
                                                    arrLog.Add("单段排料，液体中间桶启动");
                                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation, itemsft.ScaleType.ToString());
                                                    DeputyScale.MiddleDischargeStart();
                                                }
                                            }
                                            args.Result = 0;

                                        };
                                        b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                // Same delayed flag logic for the liquid scale, using
                                // LiquidRealTimeValue and SystemSetting.ScaleType entry 2.
                                case SystemEnum.ScaleType.LiquidScale:
                                    using (System.ComponentModel.BackgroundWorker b = new System.ComponentModel.BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            System.Threading.Thread.Sleep(itemSf.Interval * 1000);
                                            if (LiquidRealTimeValue.isMiddleDischarge == false)
                                            {
                                                //增加过程线叫料判断
                                                if (FeedingSelectQueue.Count > 0 && FeedingSelectQueue[0].LineNo == strLineNo[0])
                                                {
                                                    arrLog = new System.Collections.ArrayList();
                                                    arrLog.Add("A线液磅排料启动,开始写入排料旗标");
                                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation, itemsft.ScaleType.ToString());
                                                    LiquidScale.DischargeFlag(1);
                                                }
                                                else if (FeedingSelectQueue.Count > 0 && FeedingSelectQueue[0].LineNo == strLineNo[1])
                                                {
                                                    arrLog = new System.Collections.ArrayList();
                                                    arrLog.Add("B线液磅排料启动,开始写入排料旗标");
                                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation, itemsft.ScaleType.ToString());
                                                    LiquidScale.DischargeFlag(2);
                                                }
                                            }
                                            // The count check makes sure entry 2 exists before the
                                            // liquid scale's "L" test.
                                            if (SystemSetting.ScaleType != null && SystemSetting.ScaleType.Count() > 2)
                                            {
                                                if (SystemSetting.ScaleType[2].ToString().ToUpper() == "L")//三个桶，不存在数量超过1个的情况
                                                {
                                                    arrLog = new System.Collections.ArrayList();
                                                    arrLog.Add("单段排料，液体中间桶启动");
                                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation, itemsft.ScaleType.ToString());
                                                    LiquidScale.MiddleDischargeStart();
                                                }
                                            }
                                            args.Result = 0;

                                        };
                                        b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                            }
                        }
                    }
                }

                // These light changes run right away on the calling thread, before any worker has
                // written its flag: the ready light goes off first, then the discharge light comes
                // on for the line at the head of FeedingSelectQueue.
                if (FeedingSelectQueue.Count > 0 && FeedingSelectQueue[0].LineNo == strLineNo[0])
                {
                    ScaleDischargeReadyFlag(false);
                }
                else if (FeedingSelectQueue.Count > 0 && FeedingSelectQueue[0].LineNo == strLineNo[1])
                {
                    BScaleDischargeReadyFlag(false);
                }
                if (FeedingSelectQueue.Count > 0 && FeedingSelectQueue[0].LineNo == strLineNo[0])
                {
                    ScaleDischargeFlag(true);
                }
                else if (FeedingSelectQueue.Count > 0 && FeedingSelectQueue[0].LineNo == strLineNo[1])
                {
                    BScaleDischargeFlag(true);
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        /// <summary>
        /// Filters discharge-complete events by scale configuration. A scale whose
        /// SystemSetting.ScaleType entry is "L" completes only on the middle-bucket event. Any
        /// other scale completes only on the direct discharge event. The event that does not match
        /// is dropped.
        /// </summary>
        private void ScaleTypeJudge(bool isMiddleBuctet, SystemEnum.ScaleType ScaleType)
        {
            try
            {
                switch (ScaleType)
                {
                    case SystemEnum.ScaleType.RubberScale:
                        break;
                    case SystemEnum.ScaleType.HostScale:
                        // The host scale reads entry 0; with an empty ScaleType list no completion
                        // is passed on for it.
                        if (SystemSetting.ScaleType.Count() > 0)
                        {
                            // Example: entry 0 "l" means OnScaleDischargeComplete(HostScale) does
                            // nothing and OnScaleMiddleDischargeComplete(HostScale) marks the host
                            // discharge complete.
                            if (SystemSetting.ScaleType[0].ToString().ToUpper() == "L")
                            {
                                if (isMiddleBuctet)
                                {
                                    ScaleDischargeComplete(ScaleType);
                                }
                                else
                                {

                                }
                            }
                            else
                            {
                                // A scale without a middle bucket ignores any middle-bucket event
                                // and completes on its direct discharge event.
                                if (!isMiddleBuctet)
                                {
                                    ScaleDischargeComplete(ScaleType);
                                }
                                else
                                {

                                }
                            }
                        }
                        break;
                    case SystemEnum.ScaleType.DeputyScale:
                        // The deputy scale uses entry 1, so the list must hold at least two
                        // entries for its events to count.
                        if (SystemSetting.ScaleType.Count() > 1)
                        {
                            if (SystemSetting.ScaleType[1].ToString().ToUpper() == "L")
                            {
                                if (isMiddleBuctet)
                                {
                                    ScaleDischargeComplete(ScaleType);
                                }
                                else
                                {

                                }
                            }
                            else
                            {
                                if (!isMiddleBuctet)
                                {
                                    ScaleDischargeComplete(ScaleType);
                                }
                                else
                                {

                                }
                            }
                        }
                        break;
                    case SystemEnum.ScaleType.LiquidScale:
                        // The liquid scale uses entry 2, so the list must hold at least three
                        // entries for its events to count.
                        if (SystemSetting.ScaleType.Count() > 2)
                        {
                            if (SystemSetting.ScaleType[2].ToString().ToUpper() == "L")
                            {
                                if (isMiddleBuctet)
                                {
                                    ScaleDischargeComplete(ScaleType);
                                }
                                else
                                {

                                }
                            }
                            else
                            {
                                if (!isMiddleBuctet)
                                {
                                    ScaleDischargeComplete(ScaleType);
                                }
                                else
                                {

                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        /// <summary>
        /// 磅排料完成，修改状态:排料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void ScaleDischargeComplete(SystemEnum.ScaleType ScaleType)
        {
            // Records that one scale has finished discharging, then checks whether the whole step
            // is done.
            try
            {
                //修改工单变量状态
                ScaleFormulaModel sfm = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleType == ScaleType).FirstOrDefault();
                // If the current work order has no formula for this scale, no state changes, but
                // the step check below still runs.
                if (sfm != null)
                {
                    // Only the first section in Discharge state is advanced. Sections must already
                    // be in Discharge state, set outside this file, for a completion to be
                    // recorded.
                    SectionFormulaModel sfms = sfm.listSectionFormulas.Where(sms => sms.sectionFormulaState == SystemEnum.SectionFormulaEnum.Discharge).FirstOrDefault();
                    if (sfms != null)
                    {
                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add("计量磅秤排料完成");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation, ScaleType.ToString());
                        // This state change is what ScaleDischargeCompleteJudge and
                        // OnALLScaleDischargeComplete count when deciding whether a step or the
                        // whole batch is complete.
                        sfms.sectionFormulaState = SystemEnum.SectionFormulaEnum.DischargeComplete;
                    }
                    else
                    {

                    }
                }
                else
                {

                }

                arrLog = new System.Collections.ArrayList();
                arrLog.Add("计量磅秤排料讯号执行完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation, ScaleType.ToString());
                // Runs for every passed-through completion event, whether or not a section changed
                // state.
                ScaleDischargeCompleteJudge(ScaleType);
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        /// <summary>
        /// 排料完成判断
        /// </summary>
        /// <param name="ScaleType"></param>
        protected virtual void ScaleDischargeCompleteJudge(SystemEnum.ScaleType ScaleType)
        {
            // Checks whether every discharge section for the current step is finished and, if so,
            // starts the discharge-complete handshake for the line at the head of
            // FeedingSelectQueue. Derived classes may override it.
            try
            {
                //过程线排料等过来叫料增加,切段排料需要判断，根据当前工单的排料旗标来进行逻辑处理
                ScaleDischargeCompleteNextMetering(ScaleType);
                // Assume the step is done unless a discharge formula still has a section at
                // AutoScaleStep that is not DischargeComplete.
                bool IsCurrentWorkOrderDischargeComplete = true;
                foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == Common.SystemManage.SystemEnum.FormulaType.AutoDischarge))
                {
                    // Only sections numbered AutoScaleStep are checked. For example, with step 2,
                    // the host's section 2 complete and the deputy's section 2 still discharging,
                    // the handshake waits. A formula with no section 2 does not hold it up.
                    if (item.listSectionFormulas.Where(sms => sms.Section == AutoScaleStep && sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete).Count() > 0)
                    {
                        IsCurrentWorkOrderDischargeComplete = false;
                        break;
                    }
                }
                // All scales are done with this step, so the handshake is sent for the line that
                // requested discharge.
                if (IsCurrentWorkOrderDischargeComplete == true)
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("一段排料完成");
                    arrLog.Add("执行排料完成交握讯号");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);

                    // ADischargeCompleteRun for line A, BDischargeCompleteRun for line B. With an
                    // empty FeedingSelectQueue nothing is sent.
                    if (FeedingSelectQueue.Count > 0 && FeedingSelectQueue[0].LineNo == strLineNo[0])
                    {
                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add("启动A线排料完成交握讯号");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                        ADischargeCompleteRun();
                    }
                    else if (FeedingSelectQueue.Count > 0 && FeedingSelectQueue[0].LineNo == strLineNo[1])
                    {
                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add("启动B线排料完成交握讯号");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                        BDischargeCompleteRun();
                    }
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        /// <summary>
        /// 排料完成后，有些磅并不需要排料，需要在排料完成后的下一次称料
        /// </summary>
        /// <param name="ScaleType"></param>
        private void ScaleDischargeCompleteNextMetering(SystemEnum.ScaleType ScaleType)
        {
            // Lets a scale that still has sections waiting in DownloadFormula state start its next
            // weighing as soon as it has emptied, without waiting for the other scales.
            try
            {
                // Uses the first formula of the current work order for this scale type; with none,
                // nothing happens.
                ScaleFormulaModel sfm = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleType == ScaleType).FirstOrDefault();
                if (sfm != null)
                {
                    // Any section still in DownloadFormula state means this scale has more to
                    // weigh in the current batch.
                    if (sfm.listSectionFormulas.Where(sms => sms.sectionFormulaState == Common.SystemManage.SystemEnum.SectionFormulaEnum.DownloadFormula).Count() > 0)
                    {
                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add("开始下一次的计量");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                        switch (ScaleType)
                        {
                            case SystemEnum.ScaleType.RubberScale:
                                break;
                            case SystemEnum.ScaleType.HostScale:
                                // MeasurementStart(1) is called on the matching scale; the rubber
                                // scale is skipped.
                                HostScale.MeasurementStart(1);
                                break;
                            case SystemEnum.ScaleType.DeputyScale:
                                DeputyScale.MeasurementStart(1);
                                break;
                            case SystemEnum.ScaleType.LiquidScale:
                                LiquidScale.MeasurementStart(1);
                                break;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        /// <summary>
        /// Reacts to a line's discharge-complete event. If every discharge section of the current
        /// batch is complete, it records the batch, updates the work order, frees the line and
        /// starts the next queued batch. FeedingSelectQueue is emptied in either case.
        /// </summary>
        private void OnALLScaleDischargeComplete()
        {
            try
            {
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("所有磅秤排料完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                // Unlike ScaleDischargeCompleteJudge, this checks every section of every discharge
                // formula, not just the current step.
                bool isBatchComplete = true;
                // Batch weight is the sum of ActualValue over every material detail in every
                // discharge section.
                decimal batchweight = 0;
                foreach (var itemft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == Common.SystemManage.SystemEnum.FormulaType.AutoDischarge))
                {
                    // One unfinished section anywhere marks the batch as incomplete. The partial
                    // weight gathered so far is then not used.
                    if (itemft.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete).Count() > 0)
                    {
                        isBatchComplete = false;
                        break;
                    }
                    else
                    {
                        foreach (var itemsf in itemft.listSectionFormulas)
                        {
                            // For example, two sections with details of 12.5 and 7.5 give a batch
                            // weight of 20.
                            batchweight = batchweight + itemsf.listFormulaDetails.Sum(fd => fd.ActualValue);
                        }
                    }
                }
                if (isBatchComplete == true)
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("一个批次完成");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                    // The completion record carries the work order number, the batch number just
                    // finished (CurrentBatch) and the summed weight.
                    AutoScale.Model.AWS.WorkOrderCompletionModel model = new AutoScale.Model.AWS.WorkOrderCompletionModel();
                    model.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    model.Batch = CurrentWorkOrder.CurrentBatch;
                    model.BatchWeight = batchweight;
                    AddWorkOrderCompletion(model);
                    //加入工单完成批数统计
                    bool rs2 = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel() { WorkOrderNo = CurrentWorkOrder.WorkOrderNo, FinishBatchNum = CurrentWorkOrder.CurrentBatch });
                    // Example: FinishBatch 10 and CurrentBatch 7 leaves the order open;
                    // CurrentBatch 10 reaches the total, so the order is set to state 3 in the
                    // database and ExcuteWorkOrderChange is told about it.
                    if (CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch)
                    {
                    }
                    else if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                    {
                        //工单完成，增加工单完成历史数据
                        bool rs = b_WorkOrder.UpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { WorkOrderNo = CurrentWorkOrder.WorkOrderNo, OrderState = 3 });
                        ExcuteWorkOrderChange(CurrentWorkOrder.WorkOrderNo, 3);
                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add(string.Format("更新工单{0}状态为3", CurrentWorkOrder.WorkOrderNo));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                    }
                    // Removes every queue entry for the finished line, which lets a new call for
                    // it be queued later.
                    if (CallSelectQueue.Count > 0)
                    {
                        CallSelectQueue.RemoveAll(c => c.LineNo == CurrentWorkOrder.LineNo);
                    }

                    // The discharge light is switched off for the line that owned the batch: the
                    // base ScaleDischargeFlag for line A, BScaleDischargeFlag for line B.
                    if (CurrentWorkOrder.LineNo == strLineNo[0])
                    {
                        ScaleDischargeFlag(false);
                    }
                    else if (CurrentWorkOrder.LineNo == strLineNo[1])
                    {
                        BScaleDischargeFlag(false);
                    }
                    // All reads of CurrentWorkOrder above come before Dispose. RunningJudge below
                    // starts a new batch only if CurrentWorkOrder.LineNo is empty afterward.
                    CurrentWorkOrder.Dispose();
                    // Picks up the next line waiting in CallSelectQueue, or resets the machine
                    // when no work order has batches left.
                    RunningJudge();
                }

                // Runs on both outcomes unless an earlier step throws, so a new discharge request
                // is needed before the next discharge.
                FeedingSelectQueue.Clear();
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }
        /// <summary>
        /// Logs the system reset before handing over to the base reset; any error is logged and
        /// swallowed.
        /// </summary>
        protected override void OnSystemReset()
        {
            try
            {
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("系统复归");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SysOperation);
                base.OnSystemReset();
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.系统异常);
            }
        }

        #endregion
        #endregion
    }
}
