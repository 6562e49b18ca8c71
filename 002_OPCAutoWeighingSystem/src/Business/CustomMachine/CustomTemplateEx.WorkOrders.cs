/*
 * Builds and refreshes the in-memory work-order tree that the control works from, and raises its
 * work-order and batch events. GetWorkOrderFormula clears listWorkOrders and loads formula detail
 * rows for the given lines. It nests them as work order, then scale formula per formula type, then
 * section per section and interval, then detail row, and calls GetWorkOrderProcess to attach each
 * order's process steps sorted by SN. UpdateFormulaDetail rebuilds the scale formulas of one order
 * that is already loaded. OnSystemLanguageChange re-translates the process step text and the run
 * button caption, and OnUpdateWorkOrderState writes an order's state on a background worker. The
 * loading, refresh and update methods catch and log their own exceptions rather than rethrowing
 * them.
 */
namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    #region 命名空间

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using AutoScale.BLL;
    using AutoScale.Model.XML;

    using global::Common;

    using OPC.AutoWeighingSystem.Business.Common.LanguageSetting;
    using OPC.AutoWeighingSystem.Business.Common.SystemManage;
    using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
    using OPC.AutoWeighingSystem.Business.CustomModel;
    using OPC.AutoWeighingSystem.Business.PropertyUI;

    #endregion

    /// <summary>
    /// The custom template ex.
    /// </summary>
    public partial class CustomTemplateEx : Control
    {
        #region 事件函数

        /// <summary>
        /// 触发事件WorkOrderChange
        /// </summary>
        /// <param name="strWorkOrderNo">
        /// </param>
        /// <param name="OrderState">
        /// </param>
        protected void ExcuteWorkOrderChange(string strWorkOrderNo, int OrderState)
        {
            // Raises workOrderChange with the order number and state. The null check skips the
            // call when nothing has subscribed, because invoking a null delegate would throw
            // NullReferenceException.
            if (this.workOrderChange != null)
            {
                workOrderChange(strWorkOrderNo, OrderState);
            }
        }

        #endregion

        #region 其他Event

        /// <summary>
        /// The on system language change.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here."), System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1118:ParameterMustNotSpanMultipleLines", Justification = "Reviewed. Suppression is OK here.")]
        public virtual void OnSystemLanguageChange(string LanguageCode)
        {
            // Any exception stops the refresh where it occurs and is only logged. Steps after the
            // failing one (process display, alarm text, button caption) then keep their old
            // language.
            try
            {
                // Looks up the "ProcessConfigTable" word-code group once. When it is absent,
                // neither step list is re-translated, but the display, alarm and caption steps
                // still run.
                WordCodeGroupModel wordCodeFor_ProcessConfigTable =
                    LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();
                foreach (var processConfigModel in CurrentProcessWorkOrder.listProcessConfigModels)
                {
                    if (wordCodeFor_ProcessConfigTable != null)
                    {
                        // The step text becomes every LanguageText whose WordNo equals the step's
                        // WordCode, joined with "/". Two matches "a" and "b" give "a/b", one match
                        // gives just that text, and none gives an empty string.
                        processConfigModel.ProcessMassage =
                            string.Join(
                                    "/",
                                    wordCodeFor_ProcessConfigTable.ListWordCodeModels.Where(code => processConfigModel.WordCode == code.WordNo).Select(code => code.LanguageText));
                    }
                }

                // The entry in listWorkOrders is matched by LineNo, not WorkOrderNo, and
                // FirstOrDefault takes the first order on that line. Its step list is translated
                // separately. When no order has that line, only CurrentProcessWorkOrder is
                // updated.
                var CurrentWorkOrder = listWorkOrders.Where(ln => ln.LineNo == CurrentProcessWorkOrder.LineNo).FirstOrDefault();
                if (CurrentWorkOrder != null && wordCodeFor_ProcessConfigTable != null)
                {
                    foreach (var itemProcessConfigModel in CurrentWorkOrder.listProcessConfigModels)
                    {
                        itemProcessConfigModel.ProcessMassage =
                            string.Join(
                                    "/",
                                    wordCodeFor_ProcessConfigTable.ListWordCodeModels.Where(code => itemProcessConfigModel.WordCode == code.WordNo).Select(code => code.LanguageText));
                    }
                }

                // Redraws the process display after both lists are translated, so the display
                // shows the new text.
                ShowProcess();

                // 动作信息
                AlarmNotify.AlarmChange();

                // Chooses the run button caption from application resources by the current running
                // state. A state not listed here leaves the caption unchanged. A missing resource
                // key makes FindResource throw, and the catch below logs it.
                switch (runningState)
                {
                    case SystemEnum.RunningState.IDLE:
                        this.RunButtonAttribute.TitleName = Application.Current.FindResource("W0510").ToString();
                        break;
                    case SystemEnum.RunningState.Ready:
                        this.RunButtonAttribute.TitleName = Application.Current.FindResource("W0511").ToString();
                        break;
                    case SystemEnum.RunningState.RUNNING:
                        this.RunButtonAttribute.TitleName = Application.Current.FindResource("W0512").ToString();
                        break;
                    case SystemEnum.RunningState.Pause:
                        this.RunButtonAttribute.TitleName = Application.Current.FindResource("W0513").ToString();
                        break;
                    case SystemEnum.RunningState.MANUAL:
                        this.RunButtonAttribute.TitleName = Application.Current.FindResource("W0515").ToString();
                        break;
                    case SystemEnum.RunningState.Error:
                        this.RunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.界面显示);
            }
        }

        /// <summary>
        /// The on work batch change.
        /// </summary>
        protected void OnWorkBatchChange()
        {
            // Raises workBatchChange with no arguments; the null check skips the call when there
            // are no subscribers.
            if (this.workBatchChange != null)
            {
                this.workBatchChange();
            }
        }

        /// <summary>
        /// The auto manual.
        /// </summary>
        public void AutoManual()
        {
            try
            {
                // Switches only between IDLE and MANUAL: from IDLE it calls Auto_Maunal(false),
                // and from MANUAL it calls Auto_Maunal(true). In any other running state the call
                // does nothing.
                if (runningState == SystemEnum.RunningState.IDLE)
                {
                    this.Auto_Maunal(false);
                }
                else if (runningState == SystemEnum.RunningState.MANUAL)
                {
                    this.Auto_Maunal(true);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.界面显示);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The get work order formula.
        /// </summary>
        /// <param name="strLineNo">
        /// The str line no.
        /// </param>
        private void GetWorkOrderFormula(string[] strLineNo)
        {
            try
            {
                // Cleared before the query, so listWorkOrders stays empty rather than keeping
                // orders from an earlier call if the query returns nothing. An exception part way
                // through leaves only the orders added before it.
                this.listWorkOrders.Clear();

                // 更新一个线平台的工单信息，和配方详细信息
                var dsFormulaDetail = this.b_WorkOrder.GetWorkOrderDetail(strLineNo);
                // Only the first table is read. A null result, or one with no tables, leaves the
                // list empty and skips loading the process steps.
                if (dsFormulaDetail != null && dsFormulaDetail.Tables.Count > 0)
                {
                    // 绑定一个工单详细的实体信息，调用统一的转换类
                    var lisFormulaDetailModel = this.chFormulaDetailModel.ConvertToList(dsFormulaDetail.Tables[0]);

                    // Each distinct combination of these seven columns becomes one WorkOrderModel.
                    // GroupBy keeps the order in which keys first appear, so work orders follow
                    // the row order of the table.
                    var formulaDetailModel = from lw in lisFormulaDetailModel
                                             group lw by new { lw.LineNo, lw.BU_Code, lw.WorkOrderNo, lw.Batch, lw.CurrentBatch, lw.StartBatch, lw.FormulaNo }
                                                 into grouping
                                                 select grouping;
                    foreach (var formulaModelOne in formulaDetailModel)
                    {
                        WorkOrderModel currentWorkOrderModel = new WorkOrderModel();
                        currentWorkOrderModel.listScaleFormulas = new List<ScaleFormulaModel>();
                        currentWorkOrderModel.BU_Code = formulaModelOne.Key.BU_Code;
                        currentWorkOrderModel.LineNo = formulaModelOne.Key.LineNo;
                        currentWorkOrderModel.WorkOrderNo = formulaModelOne.Key.WorkOrderNo;
                        currentWorkOrderModel.FormulaNo = formulaModelOne.Key.FormulaNo;
                        currentWorkOrderModel.Batch = formulaModelOne.Key.Batch;
                        // A freshly loaded order starts with FinishBatch equal to Batch and
                        // isComplete set to true. The three current-batch counters all start from
                        // the stored CurrentBatch.
                        currentWorkOrderModel.FinishBatch = formulaModelOne.Key.Batch;
                        currentWorkOrderModel.isComplete = true;
                        currentWorkOrderModel.CurrentBatch = formulaModelOne.Key.CurrentBatch;
                        currentWorkOrderModel.CurrentRubberBatch = formulaModelOne.Key.CurrentBatch;
                        currentWorkOrderModel.CurrentProcessBatch = formulaModelOne.Key.CurrentBatch;
                        currentWorkOrderModel.StartBatch = formulaModelOne.Key.StartBatch;
                        currentWorkOrderModel.FormulaNo = formulaModelOne.Key.FormulaNo;

                        // Within one order, rows are split by FormulaType, giving one
                        // ScaleFormulaModel per distinct type.
                        var scaleFormulaGroups = from ft in formulaModelOne.ToList()
                                                 group ft by new { ft.FormulaType } into grouping
                                                 select grouping;
                        foreach (var strFormulaType in scaleFormulaGroups)
                        {
                            var scaleFormulaModel = new ScaleFormulaModel();
                            scaleFormulaModel.FormulaType = strFormulaType.Key.FormulaType;
                            // FormulaType "0" gives ScaleFormulaType 1 and any other value gives
                            // 0, while ScaleType is the parsed number itself. So "0" yields (1, 0)
                            // and "2" yields (0, 2). A FormulaType that int.Parse rejects throws
                            // FormatException, which ends the whole load in the catch before the
                            // process steps are read.
                            scaleFormulaModel.ScaleFormulaType = (SystemEnum.FormulaType)(strFormulaType.Key.FormulaType == "0" ? 1 : 0);
                            scaleFormulaModel.ScaleType =
                                (SystemEnum.ScaleType)int.Parse(strFormulaType.Key.FormulaType);
                            scaleFormulaModel.listSectionFormulas = new List<SectionFormulaModel>();

                            // Rows are grouped again by the Section and Interval pair. Rows with
                            // the same section but different intervals become separate
                            // SectionFormulaModel entries, in order of first appearance.
                            var sectionFormulaGroup = from se in strFormulaType.ToList()
                                                      group se by new { se.Section, se.Interval } into grouping
                                                      select grouping;
                            foreach (var intSection in sectionFormulaGroup)
                            {
                                SectionFormulaModel sectionFormulaModel = new SectionFormulaModel();
                                sectionFormulaModel.Section = intSection.Key.Section;
                                sectionFormulaModel.Interval = intSection.Key.Interval;
                                sectionFormulaModel.listFormulaDetails = new List<FormulaDetailModel>();

                                foreach (var itemGrType in intSection.ToList())
                                {
                                    // Each row is copied field by field into a new
                                    // FormulaDetailModel, so the tree holds its own objects rather
                                    // than the converted rows. A field added to FormulaDetailModel
                                    // reaches the tree only if it is copied here and in
                                    // UpdateFormulaDetail.
                                    FormulaDetailModel addTModel = new FormulaDetailModel();
                                    addTModel.MaterialNo = itemGrType.MaterialNo;
                                    addTModel.MaterialType = itemGrType.MaterialType;
                                    addTModel.SetValue = itemGrType.SetValue;
                                    addTModel.AreaNo = itemGrType.AreaNo;
                                    addTModel.BarrelNo = itemGrType.BarrelNo;
                                    addTModel.Batch = itemGrType.Batch;
                                    addTModel.ConduitNo = itemGrType.ConduitNo;
                                    addTModel.ConduitNoSort = itemGrType.ConduitNoSort;
                                    addTModel.CurrentBatch = itemGrType.CurrentBatch;
                                    addTModel.Drop = itemGrType.Drop;
                                    addTModel.FormulaType = itemGrType.FormulaType;
                                    addTModel.LineNo = itemGrType.LineNo;
                                    addTModel.OverproofDown = itemGrType.OverproofDown;
                                    addTModel.OverproofUp = itemGrType.OverproofUp;
                                    addTModel.Section = itemGrType.Section;
                                    addTModel.Speed = itemGrType.Speed;
                                    addTModel.StopValue = itemGrType.StopValue;
                                    addTModel.Inch = itemGrType.Inch;
                                    addTModel.WorkOrderNo = itemGrType.WorkOrderNo;
                                    addTModel.Sequence = itemGrType.Sequence;
                                    addTModel.BucketNo = itemGrType.BucketNo;
                                    addTModel.BucketGroupNo = itemGrType.BucketGroupNo;
                                    sectionFormulaModel.listFormulaDetails.Add(addTModel);
                                }

                                scaleFormulaModel.listSectionFormulas.Add(sectionFormulaModel);
                            }

                            currentWorkOrderModel.listScaleFormulas.Add(scaleFormulaModel);
                        }

                        listWorkOrders.Add(currentWorkOrderModel);
                    }

                    // Process steps are attached only after every order is in listWorkOrders,
                    // because GetWorkOrderProcess fetches them for all order numbers in one call.
                    this.GetWorkOrderProcess();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.生产);
            }
        }

        /// <summary>
        /// Formula变更之后更新
        /// </summary>
        /// <param name="strWorkOrderNO">
        /// The str work order no.
        /// </param>
        private bool UpdateFormulaDetail(string strWorkOrderNO)
        {
            try
            {
                // Reloads the formula rows of one order that GetWorkOrderFormula has already put
                // in listWorkOrders, and returns whether the rebuild went through.
                var dsFormulaDetail = this.b_WorkOrder.GetUpdateFormulaDetail(strWorkOrderNO);

                if (dsFormulaDetail != null && dsFormulaDetail.Tables.Count > 0)
                {
                    // 绑定一个工单详细的实体信息，调用统一的转换类
                    var lisFormulaDetailModel = this.chFormulaDetailModel.ConvertToList(dsFormulaDetail.Tables[0]);

                    // This grouping uses only four columns. BU_Code, FormulaNo, StartBatch and the
                    // batch counters of the existing order are therefore left as they were loaded.
                    var formulaDetailModel = from lw in lisFormulaDetailModel
                                             group lw by new { lw.LineNo, lw.WorkOrderNo, lw.Batch, lw.CurrentBatch }
                                                 into grouping
                                                 select grouping;
                    foreach (var formulaModelOne in formulaDetailModel)
                    {
                        // The order is looked up by the strWorkOrderNO argument, not by the group
                        // key. If that order is not loaded, the method returns false before
                        // changing anything. With several groups, each group rebuilds the same
                        // order's formulas, so the rows of the last group are what remain.
                        WorkOrderModel currentWorkOrderModel = listWorkOrders.Where(ln => ln.WorkOrderNo == strWorkOrderNO).FirstOrDefault();

                        if (currentWorkOrderModel != null)
                        {
                            // A new list replaces the old one rather than clearing it. Code that
                            // still holds the previous list keeps the old formulas.
                            currentWorkOrderModel.listScaleFormulas = new List<ScaleFormulaModel>();

                            currentWorkOrderModel.LineNo = formulaModelOne.Key.LineNo;
                            currentWorkOrderModel.WorkOrderNo = formulaModelOne.Key.WorkOrderNo;
                            currentWorkOrderModel.Batch = formulaModelOne.Key.Batch;

                            var scaleFormulaGroups = from ft in formulaModelOne.ToList()
                                                     group ft by new { ft.FormulaType } into grouping
                                                     select grouping;
                            foreach (var strFormulaType in scaleFormulaGroups)
                            {
                                var scaleFormulaModel = new ScaleFormulaModel();
                                scaleFormulaModel.FormulaType = strFormulaType.Key.FormulaType;
                                // Uses the same type mapping as GetWorkOrderFormula. A
                                // FormatException from int.Parse here is caught below and returns
                                // false, possibly after listScaleFormulas has already been swapped
                                // for a partly built list.
                                scaleFormulaModel.ScaleFormulaType =
                                    (SystemEnum.FormulaType)(strFormulaType.Key.FormulaType == "0" ? 1 : 0);
                                scaleFormulaModel.ScaleType =
                                    (SystemEnum.ScaleType)int.Parse(strFormulaType.Key.FormulaType);
                                scaleFormulaModel.listSectionFormulas = new List<SectionFormulaModel>();

                                var sectionFormulaGroup = from se in strFormulaType.ToList()
                                                          group se by new { se.Section, se.Interval } into grouping
                                                          select grouping;
                                foreach (var intSection in sectionFormulaGroup)
                                {
                                    SectionFormulaModel sectionFormulaModel = new SectionFormulaModel();
                                    sectionFormulaModel.Section = intSection.Key.Section;
                                    sectionFormulaModel.Interval = intSection.Key.Interval;
                                    sectionFormulaModel.listFormulaDetails = new List<FormulaDetailModel>();

                                    foreach (var itemGrType in intSection.ToList())
                                    {
                                        FormulaDetailModel addTModel = new FormulaDetailModel();
                                        addTModel.MaterialNo = itemGrType.MaterialNo;
                                        addTModel.MaterialType = itemGrType.MaterialType;
                                        addTModel.SetValue = itemGrType.SetValue;
                                        addTModel.AreaNo = itemGrType.AreaNo;
                                        addTModel.BarrelNo = itemGrType.BarrelNo;
                                        addTModel.Batch = itemGrType.Batch;
                                        addTModel.ConduitNo = itemGrType.ConduitNo;
                                        addTModel.ConduitNoSort = itemGrType.ConduitNoSort;
                                        addTModel.CurrentBatch = itemGrType.CurrentBatch;
                                        addTModel.Drop = itemGrType.Drop;
                                        addTModel.FormulaType = itemGrType.FormulaType;
                                        addTModel.LineNo = itemGrType.LineNo;
                                        addTModel.OverproofDown = itemGrType.OverproofDown;
                                        addTModel.OverproofUp = itemGrType.OverproofUp;
                                        addTModel.Section = itemGrType.Section;
                                        addTModel.Speed = itemGrType.Speed;
                                        addTModel.StopValue = itemGrType.StopValue;
                                        addTModel.Inch = itemGrType.Inch;
                                        addTModel.WorkOrderNo = itemGrType.WorkOrderNo;
                                        addTModel.Sequence = itemGrType.Sequence;
                                        addTModel.BucketNo = itemGrType.BucketNo;
                                        addTModel.BucketGroupNo = itemGrType.BucketGroupNo;
                                        sectionFormulaModel.listFormulaDetails.Add(addTModel);
                                    }

                                    scaleFormulaModel.listSectionFormulas.Add(sectionFormulaModel);
                                }

                                currentWorkOrderModel.listScaleFormulas.Add(scaleFormulaModel);
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }

                    return true;
                }

                // A null result or a dataset with no tables counts as success with the order
                // unchanged, as does an empty first table, which reaches the return above without
                // looping.
                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.界面显示);
                // Any exception, including a failed query, reaches the caller only as false after
                // logging.
                return false;
            }
        }


        /// <summary>
        /// The get work order process.
        /// </summary>
        private void GetWorkOrderProcess()
        {
            try
            {
                // With no loaded orders there is nothing to look up, so the data layer is not
                // called.
                if (listWorkOrders.Count > 0)
                {
                    // One query fetches the process steps of every loaded order, keyed by its
                    // WorkOrderNo.
                    var dsProcessData =
                        this.b_Process.GetWorkOrderMixerProcess(
                            listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray());
                    if (dsProcessData != null && dsProcessData.Tables.Count > 0)
                    {
                        var processConfigModel = this.chProcessConfigModel.ConvertToList(dsProcessData.Tables[0]);

                        var processConfigModelWorkOrder = from lw in processConfigModel
                                                          group lw by new { lw.WorkOrderNo } into grouping
                                                          select grouping;
                        ProcessConfigModel processConfigModelAdd;
                        WordCodeGroupModel wordCodeFor_ProcessConfigTable =
                            LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();
                        // Each order-number group is matched against every loaded order, and every
                        // order sharing that number gets its own new step list. Orders with no
                        // returned steps keep whatever list they already had.
                        foreach (var itemProcessWorkOrder in processConfigModelWorkOrder)
                        {
                            foreach (var itemWorkOrder in listWorkOrders)
                            {
                                if (itemProcessWorkOrder.Key.WorkOrderNo == itemWorkOrder.WorkOrderNo)
                                {
                                    // The list is replaced, not appended to, so calling this again
                                    // does not duplicate steps.
                                    itemWorkOrder.listProcessConfigModels = new List<ProcessConfigModel>();

                                    // Steps are stored in ascending SN order, whatever the row
                                    // order of the query result.
                                    foreach (var itemProcess in itemProcessWorkOrder.OrderBy(sn => sn.SN).ToList())
                                    {
                                        processConfigModelAdd = new ProcessConfigModel();
                                        processConfigModelAdd.WorkOrderNo = itemWorkOrder.WorkOrderNo;
                                        processConfigModelAdd.Condition = itemProcess.Condition;
                                        processConfigModelAdd.ConfigCode = itemProcess.ConfigCode;
                                        processConfigModelAdd.DownTime = itemProcess.DownTime;
                                        processConfigModelAdd.MixingTime = itemProcess.MixingTime;
                                        processConfigModelAdd.Pressure = itemProcess.Pressure;
                                        processConfigModelAdd.ProcessMassage = itemProcess.ProcessMassage;
                                        processConfigModelAdd.SN = itemProcess.SN;
                                        processConfigModelAdd.Speed = itemProcess.Speed;
                                        processConfigModelAdd.StepNo = itemProcess.StepNo;
                                        processConfigModelAdd.Temperature = itemProcess.Temperature;
                                        processConfigModelAdd.TippingBucketTime = itemProcess.TippingBucketTime;
                                        processConfigModelAdd.Type = itemProcess.Type;
                                        // ProcessType is the integer Type cast straight to the
                                        // enum. A Type with no named member is still stored as
                                        // that numeric value.
                                        processConfigModelAdd.ProcessType = (SystemEnum.ProcessTypeEnum)itemProcess.Type;
                                        processConfigModelAdd.UpTime = itemProcess.UpTime;

                                        if (wordCodeFor_ProcessConfigTable != null)
                                        {
                                            // When the word-code group exists, the text read from
                                            // the database is overwritten by the joined
                                            // translations, which is empty if no WordNo matches.
                                            // Without the group, the database text is kept.
                                            processConfigModelAdd.ProcessMassage =
                                                string.Join(
                                                        "/",
                                                        wordCodeFor_ProcessConfigTable.ListWordCodeModels.Where(code => itemProcess.WordCode == code.WordNo).Select(code => code.LanguageText));
                                        }

                                        processConfigModelAdd.WordCode = itemProcess.WordCode;
                                        itemWorkOrder.listProcessConfigModels.Add(processConfigModelAdd);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.生产);
            }
        }

        /// <summary>
        /// The on update work order state.
        /// </summary>
        /// <param name="workOrderModel">
        /// The work order model.
        /// </param>
        protected void OnUpdateWorkOrderState(AutoScale.Model.WorkOrderModel workOrderModel)
        {
            try
            {
                RunWorkerCompletedEventHandler recipeComplete = null;
                // The update runs on a thread-pool thread, so this method returns before the
                // database write finishes. The caller cannot tell whether the write succeeded; a
                // failure is only logged.
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += (o, v) =>
                    { this.b_WorkOrder.UpdateWorkOrderInfo(workOrderModel); };

                    // The completion handler logs errors thrown inside UpdateWorkOrderInfo; the
                    // catch here sees only exceptions from setting up or starting the worker.
                    b.RunWorkerCompleted += recipeComplete = (s, evt) =>
                        {
                            // RunWorkerCompleted is raised on the synchronization context captured
                            // when RunWorkerAsync is called. When this is started from the UI
                            // thread, the logging therefore happens on the UI thread.
                            if (evt.Error != null)
                            {
                                Log.GetIns().WriteErrorLog(evt.Error, Log.LogType.界面显示);
                            }
                        };

                    // The using block disposes the worker right after starting it. Disposing a
                    // BackgroundWorker does not cancel work that is already queued, so the update
                    // still runs.
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.界面显示);
            }
        }

        #endregion
    }
}
