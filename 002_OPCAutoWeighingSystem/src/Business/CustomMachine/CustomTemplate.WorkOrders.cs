/*
 * Loads the work orders for the given lines from the data layer and turns their flat formula rows
 * into a tree: work order, then scales grouped by formula type, then sections grouped by section
 * and interval, then detail rows. It then attaches the process steps of those orders.
 * GetWorkOrderFormula clears and rebuilds the shared listWorkOrders and then calls
 * GetWorkOrderProcess. UpdateFormulaDetail later rebuilds the formula tree of one order that is
 * already loaded. OnSystemLanguageChange translates step messages and the run button caption
 * again, and the other methods raise delegates or write work order state; exceptions are logged
 * rather than thrown.
 */
using AutoScale.BLL.AWS;
using AutoScale.BLL.Common;
using AutoScale.Model.XML;
using Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPCDeviceService.BaseClass;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 自定义机器人类
    /// </summary>
    public partial class CustomTemplate : Control
    {
        #region 切换语言
        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="LanguageCode">语言代码</param>
        public virtual void OnSystemLanguageChange(String LanguageCode)
        {
            // Step texts are translated for two holders: the current process order and the
            // listWorkOrders entry on the same line. If CurrentProcessWorkOrder or its step list
            // is null, the NullReferenceException lands in the catch below and the rest of the
            // refresh is skipped.
            try
            {
                /*配方生成工艺流程*/
                WordCodeGroupModel ProcessConfgCodeModel = SystemClass.LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();
                // Step texts are translated in place: each step's WordCode lists the control names
                // of its words, and their texts in LanguageCode are joined. When nothing matches,
                // the message becomes an empty string.
                foreach (var processConfigModel in CurrentProcessWorkOrder.listProcessConfigModels)
                {
                    // When the ProcessConfigTable word group is missing, the current order's
                    // messages keep their previous texts instead of being blanked.
                    if (ProcessConfgCodeModel != null)
                        processConfigModel.ProcessMassage = String.Join("/", ProcessConfgCodeModel.ListWordCodeModels.Where(code =>
                        {
                            // For example, WordCode "A,B" with LanguageCode "en" picks the English
                            // words whose ControlName is A or B. These are joined as
                            // "TextA/TextB", in the order the words appear in the group, not the
                            // order in WordCode.
                            return (processConfigModel.WordCode ?? "").Split(',').Contains(code.ControlName) && code.LanguageCode == LanguageCode;
                        }).Select(code => code.LanguageText));
                }
                // Only the first order whose LineNo equals the current order's line is refreshed.
                // If that entry is the same object as CurrentProcessWorkOrder, its steps are
                // simply translated twice with the same result.
                var itemWorkOrderModel = listWorkOrders.Where(ln => ln.LineNo == CurrentProcessWorkOrder.LineNo)
                .FirstOrDefault();
                // Both the matching order and the word group are required here, so a missing group
                // leaves this order's texts unchanged.
                if (itemWorkOrderModel != null && ProcessConfgCodeModel != null)
                {
                    foreach (var itemProcessConfigModel in itemWorkOrderModel.listProcessConfigModels)
                    {
                        itemProcessConfigModel.ProcessMassage = String.Join("/", ProcessConfgCodeModel.ListWordCodeModels.Where(code =>
                        {
                            // Same matching rule as for the current order: control names come from
                            // the comma separated WordCode, filtered to the requested language.
                            return (itemProcessConfigModel.WordCode ?? "").Split(',').Contains(code.ControlName) && code.LanguageCode == LanguageCode;
                        }).Select(code => code.LanguageText));
                    }
                }
                //更新Control工艺内容
                ShowProcess();
                // Runs after ShowProcess, so the process display is redrawn before the alarm
                // notification is raised.
                AlarmNotify.AlarmChange();

                // The caption key depends only on runningState. MANUAL uses W0515 and Error uses
                // W0514, so the keys do not follow the enum order, and any other state leaves the
                // caption as it was.
                switch (runningState)
                {
                    case SystemEnum.RunningState.IDLE:
                        // FindResource throws when a key is absent; the exception is logged by the
                        // catch, and the caption stays unchanged.
                        RunButtonAttribute.TitleName = Application.Current.FindResource("W0510").ToString();
                        break;
                    case SystemEnum.RunningState.Ready:
                        RunButtonAttribute.TitleName = Application.Current.FindResource("W0511").ToString();
                        break;
                    case SystemEnum.RunningState.RUNNING:
                        RunButtonAttribute.TitleName = Application.Current.FindResource("W0512").ToString();
                        break;
                    case SystemEnum.RunningState.Pause:
                        RunButtonAttribute.TitleName = Application.Current.FindResource("W0513").ToString();
                        break;
                    case SystemEnum.RunningState.MANUAL:
                        RunButtonAttribute.TitleName = Application.Current.FindResource("W0515").ToString();
                        break;
                    case SystemEnum.RunningState.Error:
                        RunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged under the SystemLanguage log type, and the method returns
                // normally.
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.SystemLanguage);
            }
        }

        #endregion

        #region batch
        /// <summary>
        /// Raises the parameterless workBatchChange delegate; the null check lets the call go
        /// through quietly when nothing is subscribed.
        /// </summary>
        protected void OnWorkBatchChange()
        {
            if (workBatchChange != null)
            {
                workBatchChange();
            }
        }
        #endregion
        #region 自动/手动
        /// <summary>
        /// 自动/手动
        /// </summary>
        public void AutoManual()
        {
            // Only two states toggle: IDLE calls Auto_Maunal(false) and MANUAL calls
            // Auto_Maunal(true). Ready, RUNNING, Pause and Error make the call do nothing.
            try
            {
                if (runningState == SystemEnum.RunningState.IDLE)
                {
                    Auto_Maunal(false);
                }
                else if (runningState == SystemEnum.RunningState.MANUAL)
                {
                    Auto_Maunal(true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from Auto_Maunal are logged under the SystemLanguage type and not
                // passed to the caller.
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.SystemLanguage);
            }
        }
        #endregion

        /// <summary>
        /// 获取加工单与配方明细
        /// </summary>
        private void GetWorkOrderFormula(String[] strLineNo)
        {
            try
            {
                // The list is emptied first, so a null result, a dataset without tables or an
                // exception leaves it empty or partly filled, and the process steps are not
                // loaded.
                listWorkOrders.Clear();
                DataSet dsGetDefaultWorkOrder = b_WorkOrder.GetWorkOrderDetail(strLineNo);
                if (dsGetDefaultWorkOrder != null && dsGetDefaultWorkOrder.Tables.Count > 0)
                {
                    // Only the first table of the returned dataset is read; every row is one
                    // material line of some work order.
                    List<FormulaDetailModel> listFormulaDetailModels = chFormulaDetailModel.ConvertToList(dsGetDefaultWorkOrder.Tables[0]);
                    // Rows that differ in any of these seven key fields become separate work
                    // orders. For example, one WorkOrderNo with two FormulaNo values gives two
                    // WorkOrderModel entries.
                    var listFormulas = listFormulaDetailModels.GroupBy(lw => new
                    {
                        lw.LineNo,
                        lw.BU_Code,
                        lw.WorkOrderNo,
                        lw.Batch,
                        lw.CurrentBatch,
                        lw.StartBatch,
                        lw.FormulaNo
                    });
                    foreach (var itemFormulas in listFormulas)
                    {
                        WorkOrderModel workOrderModel = new WorkOrderModel();
                        workOrderModel.listScaleFormulas = new List<ScaleFormulaModel>();
                        workOrderModel.BU_Code = itemFormulas.Key.BU_Code;
                        workOrderModel.LineNo = itemFormulas.Key.LineNo;
                        workOrderModel.WorkOrderNo = itemFormulas.Key.WorkOrderNo;
                        workOrderModel.FormulaNo = itemFormulas.Key.FormulaNo;
                        workOrderModel.Batch = itemFormulas.Key.Batch;
                        // FinishBatch starts equal to Batch and isComplete starts true for every
                        // freshly loaded order.
                        workOrderModel.FinishBatch = itemFormulas.Key.Batch;
                        workOrderModel.isComplete = true;
                        workOrderModel.CurrentBatch = itemFormulas.Key.CurrentBatch;
                        // The stored current batch seeds three separate counters: CurrentBatch,
                        // CurrentRubberBatch and CurrentProcessBatch.
                        workOrderModel.CurrentRubberBatch = itemFormulas.Key.CurrentBatch;
                        workOrderModel.CurrentProcessBatch = itemFormulas.Key.CurrentBatch;
                        workOrderModel.StartBatch = itemFormulas.Key.StartBatch;
                        workOrderModel.FormulaNo = itemFormulas.Key.FormulaNo;
                        // Within one order, rows are split by FormulaType, and each type becomes
                        // one ScaleFormulaModel.
                        var listGroupByScaleFormulas = itemFormulas.ToList().GroupBy(ft => new
                        {
                            ft.FormulaType,//秤类型
                        });
                        foreach (var itemGroupScaleFormulas in listGroupByScaleFormulas)
                        {
                            ScaleFormulaModel scaleFormulaModel = new ScaleFormulaModel();
                            scaleFormulaModel.FormulaType = itemGroupScaleFormulas.Key.FormulaType;
                            // Only FormulaType "0" maps to FormulaType enum value 1; every other
                            // string, such as "1" or "2", maps to 0.
                            scaleFormulaModel.ScaleFormulaType = itemGroupScaleFormulas.Key.FormulaType == "0" ?
                                (SystemEnum.FormulaType)1 : (SystemEnum.FormulaType)0;
                            // ScaleType is the numeric value of the same string, so "2" gives
                            // ScaleType 2. A non-numeric string throws FormatException, which
                            // stops the load with the orders built so far left in the list.
                            scaleFormulaModel.ScaleType = (SystemEnum.ScaleType)int.Parse(itemGroupScaleFormulas.Key.FormulaType);
                            scaleFormulaModel.listSectionFormulas = new List<SectionFormulaModel>();
                            // One section can appear twice if its rows carry two Interval values;
                            // each Section and Interval pair gets its own SectionFormulaModel.
                            var listGroupBySections = itemGroupScaleFormulas.ToList().GroupBy(se => new
                            {
                                se.Section,//加料段
                                se.Interval
                            });
                            foreach (var itemGroupSections in listGroupBySections)
                            {
                                SectionFormulaModel sectionFormulaModel = new SectionFormulaModel();
                                sectionFormulaModel.Section = itemGroupSections.Key.Section;
                                sectionFormulaModel.Interval = itemGroupSections.Key.Interval;
                                sectionFormulaModel.listFormulaDetails = new List<FormulaDetailModel>();
                                // GroupBy keeps rows in source order, so details follow the
                                // dataset's row order. Interval is kept on the section and is not
                                // copied onto each detail.
                                foreach (var item in itemGroupSections.ToList())
                                {
                                    FormulaDetailModel formulaDetailModel = new FormulaDetailModel();
                                    formulaDetailModel.MaterialNo = item.MaterialNo;
                                    formulaDetailModel.MaterialType = item.MaterialType;
                                    formulaDetailModel.SetValue = item.SetValue;
                                    formulaDetailModel.AreaNo = item.AreaNo;

                                    formulaDetailModel.BarrelNo = item.BarrelNo;
                                    formulaDetailModel.Batch = item.Batch;

                                    formulaDetailModel.ConduitNo = item.ConduitNo;
                                    formulaDetailModel.ConduitNoSort = item.ConduitNoSort;
                                    formulaDetailModel.CurrentBatch = item.CurrentBatch;
                                    formulaDetailModel.Drop = item.Drop;
                                    formulaDetailModel.FormulaType = item.FormulaType;
                                    formulaDetailModel.LineNo = item.LineNo;
                                    formulaDetailModel.OverproofDown = item.OverproofDown;
                                    formulaDetailModel.OverproofUp = item.OverproofUp;

                                    formulaDetailModel.Section = item.Section;
                                    formulaDetailModel.Speed = item.Speed;
                                    formulaDetailModel.StopValue = item.StopValue;

                                    formulaDetailModel.Inch = item.Inch;
                                    formulaDetailModel.WorkOrderNo = item.WorkOrderNo;
                                    formulaDetailModel.Sequence = item.Sequence;
                                    formulaDetailModel.BucketNo = item.BucketNo;
                                    formulaDetailModel.BucketGroupNo = item.BucketGroupNo;
                                    sectionFormulaModel.listFormulaDetails.Add(formulaDetailModel);
                                }
                                scaleFormulaModel.listSectionFormulas.Add(sectionFormulaModel);
                            }
                            workOrderModel.listScaleFormulas.Add(scaleFormulaModel);
                        }
                        // An order is added only after all its scales and sections are built, so
                        // an exception midway drops that order completely.
                        listWorkOrders.Add(workOrderModel);
                    }
                    //获取工艺
                    this.GetWorkOrderProcess();
                }
            }
            catch (Exception ex)
            {
                // Logged under the Default log type; callers cannot tell a failed load from an
                // empty one.
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Default);
            }
        }
        /// <summary>
        /// update formula detail
        /// </summary>
        /// <param name="strWorkOrderNO"></param>
        /// <returns></returns>
        private bool UpdateFormulaDetail(String strWorkOrderNO)
        {
            try
            {
                // The query is by work order number, unlike GetWorkOrderFormula, which queries by
                // line numbers.
                DataSet dsGetDefaultWorkOrder = b_WorkOrder.GetUpdateFormulaDetail(strWorkOrderNO);
                if (dsGetDefaultWorkOrder != null && dsGetDefaultWorkOrder.Tables.Count > 0)
                {
                    List<FormulaDetailModel> listFormulaDetailModels = chFormulaDetailModel.ConvertToList(dsGetDefaultWorkOrder.Tables[0]);
                    // The key has only four fields, so BU_Code, FormulaNo and StartBatch of the
                    // loaded order are never touched here.
                    var listFormulas = listFormulaDetailModels.GroupBy(lw => new
                    {
                        lw.LineNo,//线别
                        lw.WorkOrderNo,
                        lw.Batch,
                        lw.CurrentBatch,
                    });
                    foreach (var itemFormulas in listFormulas)
                    {
                        // The lookup uses the strWorkOrderNO parameter rather than the group key.
                        // Every group therefore resolves to the same loaded order, and with
                        // several groups the last group's formulas are what remain.
                        WorkOrderModel workOrderModel = listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                        // If the order is not in listWorkOrders, the method returns false at the
                        // first group without changing anything.
                        if (workOrderModel != null)
                        {
                            // The old scale list is replaced, not merged, so scales missing from
                            // the new rows disappear from the order.
                            workOrderModel.listScaleFormulas = new List<ScaleFormulaModel>();
                            workOrderModel.LineNo = itemFormulas.Key.LineNo;
                            workOrderModel.WorkOrderNo = itemFormulas.Key.WorkOrderNo;
                            workOrderModel.Batch = itemFormulas.Key.Batch;
                            var listGroupByScaleFormulas = itemFormulas.ToList().GroupBy(ft => new
                            {
                                ft.FormulaType,//秤类型
                            });
                            foreach (var itemGroupScaleFormulas in listGroupByScaleFormulas)
                            {
                                ScaleFormulaModel scaleFormulaModel = new ScaleFormulaModel();
                                scaleFormulaModel.FormulaType = itemGroupScaleFormulas.Key.FormulaType;
                                // Same mapping as in GetWorkOrderFormula: "0" maps to enum value 1
                                // and anything else to 0.
                                scaleFormulaModel.ScaleFormulaType = itemGroupScaleFormulas.Key.FormulaType == "0" ?
                                    (SystemEnum.FormulaType)1 : (SystemEnum.FormulaType)0;
                                // A non-numeric FormulaType throws here and goes to the catch,
                                // after this order's scale list has already been reset.
                                scaleFormulaModel.ScaleType = (SystemEnum.ScaleType)int.Parse(itemGroupScaleFormulas.Key.FormulaType);
                                scaleFormulaModel.listSectionFormulas = new List<SectionFormulaModel>();
                                var listGroupBySections = itemGroupScaleFormulas.ToList().GroupBy(se => new
                                {
                                    se.Section,//加料段
                                    se.Interval
                                });
                                foreach (var itemGroupSections in listGroupBySections)
                                {
                                    SectionFormulaModel sectionFormulaModel = new SectionFormulaModel();
                                    sectionFormulaModel.Section = itemGroupSections.Key.Section;
                                    sectionFormulaModel.Interval = itemGroupSections.Key.Interval;
                                    sectionFormulaModel.listFormulaDetails = new List<FormulaDetailModel>();
                                    // Each row is copied field by field with the same set of
                                    // properties as in GetWorkOrderFormula, in source order.
                                    foreach (var item in itemGroupSections.ToList())
                                    {
                                        FormulaDetailModel formulaDetailModel = new FormulaDetailModel();
                                        formulaDetailModel.MaterialNo = item.MaterialNo;
                                        formulaDetailModel.MaterialType = item.MaterialType;
                                        formulaDetailModel.SetValue = item.SetValue;
                                        formulaDetailModel.AreaNo = item.AreaNo;

                                        formulaDetailModel.BarrelNo = item.BarrelNo;
                                        formulaDetailModel.Batch = item.Batch;

                                        formulaDetailModel.ConduitNo = item.ConduitNo;
                                        formulaDetailModel.ConduitNoSort = item.ConduitNoSort;
                                        formulaDetailModel.CurrentBatch = item.CurrentBatch;
                                        formulaDetailModel.Drop = item.Drop;
                                        formulaDetailModel.FormulaType = item.FormulaType;
                                        formulaDetailModel.LineNo = item.LineNo;
                                        formulaDetailModel.OverproofDown = item.OverproofDown;
                                        formulaDetailModel.OverproofUp = item.OverproofUp;

                                        formulaDetailModel.Section = item.Section;
                                        formulaDetailModel.Speed = item.Speed;
                                        formulaDetailModel.StopValue = item.StopValue;

                                        formulaDetailModel.Inch = item.Inch;
                                        formulaDetailModel.WorkOrderNo = item.WorkOrderNo;
                                        formulaDetailModel.Sequence = item.Sequence;
                                        formulaDetailModel.BucketNo = item.BucketNo;
                                        formulaDetailModel.BucketGroupNo = item.BucketGroupNo;
                                        sectionFormulaModel.listFormulaDetails.Add(formulaDetailModel);
                                    }
                                    scaleFormulaModel.listSectionFormulas.Add(sectionFormulaModel);
                                }
                                workOrderModel.listScaleFormulas.Add(scaleFormulaModel);
                            }
                        }
                        else
                            return false;
                    }
                }
                // True is also returned when the dataset is null, has no tables or has no rows; in
                // those cases nothing is changed.
                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.SystemLanguage);
                // A false return after an exception may leave the order with a partly rebuilt
                // formula tree.
                return false;
            }
        }
        /// <summary>
        /// 获取加工单对应信息
        /// </summary>
        private void GetWorkOrderProcess()
        {
            try
            {
                // With no orders loaded, no process query is sent and existing step lists stay as
                // they are.
                if (listWorkOrders.Count > 0)
                {
                    // One query fetches the steps of all loaded orders at once, keyed by their
                    // WorkOrderNo values.
                    DataSet dsGetMixerProcess = b_Process.GetWorkOrderMixerProcess(listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray());
                    if (dsGetMixerProcess != null && dsGetMixerProcess.Tables.Count > 0)
                    {
                        List<ProcessConfigModel> listProcessConfigModels = chProcessConfigModel.ConvertToList(dsGetMixerProcess.Tables[0]);
                        var listProcess = listProcessConfigModels.GroupBy(lw => new
                        {
                            lw.WorkOrderNo,
                        });
                        foreach (var itemListProcess in listProcess)
                        {
                            // Each step group is matched against every loaded order. Orders whose
                            // number has no step rows keep whatever step list they already had.
                            foreach (var item in listWorkOrders)
                            {
                                if (itemListProcess.Key.WorkOrderNo == item.WorkOrderNo)
                                {
                                    item.listProcessConfigModels = new List<ProcessConfigModel>();
                                    // The word group is looked up again for each matched order;
                                    // when it is missing, the database message is kept as it is.
                                    WordCodeGroupModel ProcessConfgCodeModel = SystemClass.LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();
                                    // Steps are stored in ascending SN order, whatever order the
                                    // query returned them in.
                                    foreach (var itemProcess in itemListProcess.ToList().OrderBy(sn => sn.SN).ToList())
                                    {
                                        ProcessConfigModel processConfigModel = new ProcessConfigModel();
                                        processConfigModel.WorkOrderNo = item.WorkOrderNo;
                                        processConfigModel.Condition = itemProcess.Condition;
                                        processConfigModel.ConfigCode = itemProcess.ConfigCode;
                                        processConfigModel.DownTime = itemProcess.DownTime;
                                        processConfigModel.MixingTime = itemProcess.MixingTime;
                                        processConfigModel.Pressure = itemProcess.Pressure;
                                        processConfigModel.ProcessMassage = itemProcess.ProcessMassage;
                                        processConfigModel.SN = itemProcess.SN;
                                        processConfigModel.Speed = itemProcess.Speed;
                                        processConfigModel.StepNo = itemProcess.StepNo;
                                        processConfigModel.Temperature = itemProcess.Temperature;
                                        processConfigModel.TippingBucketTime = itemProcess.TippingBucketTime;
                                        processConfigModel.Type = itemProcess.Type;
                                        // ProcessType is the integer Type cast to the enum, with
                                        // no range check.
                                        processConfigModel.ProcessType = (SystemEnum.ProcessTypeEnum)itemProcess.Type;
                                        processConfigModel.UpTime = itemProcess.UpTime;
                                        if (ProcessConfgCodeModel != null)
                                            processConfigModel.ProcessMassage = String.Join("/", ProcessConfgCodeModel.ListWordCodeModels.Where(code =>
                                            {
                                                // The stored message is matched against each word's
                                                // value in LoadDeviceXml.ProcessLanguageCode, and
                                                // the matches' LanguageText values are joined with
                                                // "/". No match gives an empty string.
                                                return code.LanguageValue.ToStringValue(LoadDeviceXml.ProcessLanguageCode) == itemProcess.ProcessMassage;
                                            }).Select(code => code.LanguageText));
                                        // WordCode is kept so that OnSystemLanguageChange can
                                        // translate again by control name, unlike the value based
                                        // match above.
                                        processConfigModel.WordCode = itemProcess.WordCode;
                                        item.listProcessConfigModels.Add(processConfigModel);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged under the Default log type; orders handled before the failure keep their
                // new steps.
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Default);
            }
        }
        #region WorkOrderChange
        /// <summary>
        /// 执行workorderchange
        /// </summary>
        /// <param name="strWorkOrderNo"></param>
        /// <param name="OrderState"></param>
        protected void ExcuteWorkOrderChange(String strWorkOrderNo, Int32 OrderState)
        {
            // Raises workOrderChange with the order number and state; nothing happens when no
            // handler is attached.
            if (workOrderChange != null)
            {
                workOrderChange(strWorkOrderNo, OrderState);
            }
        }
        #endregion
        /// <summary>
        /// 更新加工单状态
        /// </summary>
        /// <param name="workOrderModel"></param>
        protected void OnUpdateWorkOrderState(AutoScale.Model.WorkOrderModel workOrderModel)
        {
            try
            {
                // The handler variable only holds the completion lambda assigned below.
                RunWorkerCompletedEventHandler handler = null;
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    // The database update runs off the UI thread; an exception thrown here is not
                    // caught by the surrounding try and only surfaces in the completed handler's
                    // event args, where it is logged.
                    bw.DoWork += (sd, de) =>
                    {
                        // The new state is written with "System" as the updater.
                        b_WorkOrder.upWorkOrderState(workOrderModel.WorkOrderNo, workOrderModel.WorkOrderState, "System");
                        // Only state 90 triggers the extra call. upWorkOrderStateFromWms runs once
                        // per item returned by GetWorkOrderWeighingCode, always with the same
                        // order and line, and not at all when the list is empty.
                        if (workOrderModel.WorkOrderState == 90)
                            foreach (var item in b_WorkOrder.GetWorkOrderWeighingCode(workOrderModel.WorkOrderNo, workOrderModel.LineNo))
                            {
                                b_WorkOrder.upWorkOrderStateFromWms(workOrderModel.WorkOrderNo, workOrderModel.LineNo);
                            }
                    };
                    // The completed handler only logs a failure, so callers get no signal about
                    // success or failure.
                    bw.RunWorkerCompleted += handler = (e, de) =>
                    {
                        // A null Error means DoWork finished without throwing; nothing else is
                        // reported.
                        if (de.Error != null)
                            Log.GetIns().WriteErrorLog(de.Error, global::Common.Log.LogType.SystemLanguage);
                    };
                    // RunWorkerAsync returns at once, so this method ends before the database
                    // writes finish.
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // This catch only sees exceptions raised while setting up and starting the worker,
                // not those thrown inside DoWork.
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.SystemLanguage);
            }
        }
    }
}
