/*
 * Builds and refreshes the in-memory work order list for the weighing control, and pushes work
 * order state, live weighing values, material stock and weighing records to the database layer or
 * to shared display objects. GetWorkOrder and UpdateFormulaDetail both turn flat formula detail
 * rows into a nested tree held in listWorkOrders: work order, then formula type, then section and
 * interval, then material rows. The state, stock, live value and record methods each start a
 * BackgroundWorker, so their database calls run off the calling thread. The two work order state
 * methods then fire refreshSchedule through ExcuteWorkOrderChange once their work ends. The live
 * value and stock methods write into static objects under RealTimeValue that other code reads.
 */
using AutoWeighingSystem.Business.Common.SystemClass;
using Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using AutoScale.BLL.AWS;
using AutoScale.Model;
using AutoWeighingSystem.Business.CustomModel;
using AutoScale.Model.AWS;

namespace AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplate : System.Windows.Controls.Control
    {
        #region 处方信息

        /// <summary>
        /// 获取处方
        /// </summary>
        /// <param name="strLineNo"></param>
        private void GetWorkOrder(string[] strLineNo)
        {
            // Loads the details for the given line numbers and appends one WorkOrderModel per
            // distinct header to listWorkOrders. The list is not cleared here, so calling this
            // twice for the same lines adds the same work orders again. Any exception is logged
            // and ends the load, and work orders already appended stay in the list.
            try
            {
                // The whole array of line numbers goes into one query, so a single call covers
                // every requested line.
                DataSet ds = b_WorkOrder.GetWorkOrderDetail(strLineNo);
                // A null result or a set with no tables adds nothing, and only the first table is
                // read.
                if (ds != null && ds.Tables.Count > 0)
                {
                    List<FormulaDetailModel> workOrderDetailModelList = chFormulaDetailModel.ConvertToList(ds.Tables[0]);
                    // Rows that share all seven header values become one work order. A row that
                    // differs in any of them, for example the same work order number with another
                    // CurrentBatch, starts a separate work order.
                    var listWorkOrder = from lw in workOrderDetailModelList
                                        group lw by new { lw.LineNo, lw.BU_Code, lw.WorkOrderNo, lw.Batch, lw.CurrentBatch, lw.StartBatch, lw.FormulaNo } into t
                                        select t;

                    foreach (var item in listWorkOrder)
                    {
                        // Each group's key supplies the header fields, and the group's rows become
                        // the nested tree built below.
                        CustomModel.WorkOrderModel workOrderModel = new CustomModel.WorkOrderModel();
                        workOrderModel.listScaleFormulas = new List<ScaleFormulaModel>();
                        workOrderModel.BU_Code = item.Key.BU_Code;
                        workOrderModel.LineNo = item.Key.LineNo;
                        workOrderModel.WorkOrderNo = item.Key.WorkOrderNo;
                        workOrderModel.FormulaNo = item.Key.FormulaNo;
                        workOrderModel.Batch = item.Key.Batch;
                        // Starting values for each loaded work order: FinishBatch copies Batch,
                        // isComplete is true, and CurrentBatch, CurrentRubberBatch and
                        // CurrentProcessBatch all start from the rows' CurrentBatch.
                        workOrderModel.FinishBatch = item.Key.Batch;
                        workOrderModel.isComplete = true;
                        workOrderModel.CurrentBatch = item.Key.CurrentBatch;
                        workOrderModel.CurrentRubberBatch = item.Key.CurrentBatch;
                        workOrderModel.CurrentProcessBatch = item.Key.CurrentBatch;
                        workOrderModel.StartBatch = item.Key.StartBatch;
                        workOrderModel.FormulaNo = item.Key.FormulaNo;

                        // Second level: the rows of one work order are split by FormulaType, with
                        // one ScaleFormulaModel for each type.
                        var scaleFormula = from ft in item.ToList()
                                           group ft by new { ft.FormulaType };
                        foreach (var formula in scaleFormula)
                        {
                            ScaleFormulaModel scalFormulaModel = new ScaleFormulaModel();
                            scalFormulaModel.FormulaType = formula.Key.FormulaType;
                            // Only the exact string "0" maps to ManualDischarge. Any other value,
                            // including null or "1", maps to AutoDischarge.
                            scalFormulaModel.ScaleFormulaType = formula.Key.FormulaType == "0" ? ScaleFormulaTypeEnum.ManualDischarge : ScaleFormulaTypeEnum.AutoDischarge;
                            scalFormulaModel.listSectionFormulas = new List<SectionFormulaModel>();

                            // Third level: within one formula type, rows with the same Section and
                            // Interval pair form one SectionFormulaModel. For example, rows in
                            // sections 1 and 2 that both have interval 0 give two section entries.
                            var sectionFormula = from se in formula.ToList()
                                                 group se by new { se.Section, se.Interval };
                            foreach (var section in sectionFormula)
                            {
                                SectionFormulaModel sectionFormulaModel = new SectionFormulaModel();
                                sectionFormulaModel.Section = section.Key.Section;
                                sectionFormulaModel.Interval = section.Key.Interval;
                                sectionFormulaModel.listFormulaDetails = new List<FormulaDetailModel>();

                                // Each row is copied field by field into a new FormulaDetailModel,
                                // so the tree holds its own objects. LINQ grouping keeps source
                                // order, so materials stay in the order the table returned them.
                                foreach (var details in section.ToList())
                                {
                                    FormulaDetailModel formulaDetailModel = new FormulaDetailModel();
                                    formulaDetailModel.MaterialNo = details.MaterialNo;
                                    formulaDetailModel.MaterialName = details.MaterialName;
                                    formulaDetailModel.MaterialType = details.MaterialType;
                                    formulaDetailModel.SetValue = details.SetValue;
                                    formulaDetailModel.AreaNo = details.AreaNo;
                                    formulaDetailModel.BarrelNo = details.BarrelNo;
                                    formulaDetailModel.Batch = details.Batch;
                                    formulaDetailModel.ConduitNo = details.ConduitNo;
                                    formulaDetailModel.ConduitNoSort = details.ConduitNoSort;
                                    formulaDetailModel.CurrentBatch = details.CurrentBatch;
                                    formulaDetailModel.Drop = details.Drop;
                                    formulaDetailModel.FormulaType = details.FormulaType;
                                    formulaDetailModel.LineNo = details.LineNo;
                                    formulaDetailModel.OverproofDown = details.OverproofDown;
                                    formulaDetailModel.OverproofUp = details.OverproofUp;
                                    formulaDetailModel.Section = details.Section;
                                    formulaDetailModel.Speed = details.Speed;
                                    formulaDetailModel.StopValue = details.StopValue;
                                    formulaDetailModel.Inch = details.Inch;
                                    formulaDetailModel.WorkOrderNo = details.WorkOrderNo;
                                    formulaDetailModel.Sequence = details.Sequence;
                                    formulaDetailModel.BucketNo = details.BucketNo;
                                    formulaDetailModel.BucketGroupNo = details.BucketGroupNo;
                                    // Run-time fields start empty for every material row:
                                    // StartTime is blank and both speed times are zero.
                                    formulaDetailModel.StartTime = "";
                                    formulaDetailModel.HighSpeedTime = 0;
                                    formulaDetailModel.LowSpeedTime = 0;
                                    // 称量
                                    sectionFormulaModel.listFormulaDetails.Add(formulaDetailModel);
                                }
                                // 段
                                scalFormulaModel.listSectionFormulas.Add(sectionFormulaModel);
                            }
                            // 小料
                            workOrderModel.listScaleFormulas.Add(scalFormulaModel);
                        }

                        // 添加处方
                        listWorkOrders.Add(workOrderModel);
                    }


                }
            }
            catch (Exception ex)
            {
                // Errors go to the operation log, and the caller gets no signal that loading
                // failed.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OperationLog);
            }
        }


        /// <summary>
        /// 更新处方明细
        /// </summary>
        /// <returns></returns>
        public virtual bool UpdateFormulaDetail(string strWorkOrderNO)
        {
            // Rebuilds the material tree of one work order that is already loaded. Returns true
            // when the rebuild finishes or when the query gives no table. Returns false when the
            // work order is not in listWorkOrders or when an exception is thrown.
            try
            {
                DataSet ds = b_WorkOrder.GetUpdateFormulaDetail(strWorkOrderNO);
                if (ds != null && ds.Tables.Count > 0)
                {
                    List<FormulaDetailModel> workOrderDetailModelList = chFormulaDetailModel.ConvertToList(ds.Tables[0]);
                    // Grouping uses only four header values, fewer than GetWorkOrder uses. Changes
                    // to BU_Code, StartBatch or FormulaNo therefore do not split groups here, and
                    // those fields are not copied onto the model.
                    var listWorkOrder = from lw in workOrderDetailModelList
                                        group lw by new { lw.LineNo, lw.WorkOrderNo, lw.Batch, lw.CurrentBatch } into t
                                        select t;

                    foreach (var item in listWorkOrder)
                    {
                        // The lookup matches on the argument, not on the group key, so every group
                        // resolves to the same first work order with that number. When the query
                        // gives two groups, say for two CurrentBatch values, the second pass
                        // replaces listScaleFormulas again and only the last group's tree remains.
                        CustomModel.WorkOrderModel selectWorkOrderModel = listWorkOrders.Where(p => p.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                        if (selectWorkOrderModel != null)
                        {
                            // The old tree is replaced by a new list rather than cleared, so code
                            // still holding the previous list keeps seeing the old details. Only
                            // LineNo, WorkOrderNo and Batch are refreshed; CurrentBatch,
                            // FinishBatch and the other counters keep their running values.
                            selectWorkOrderModel.listScaleFormulas = new List<ScaleFormulaModel>();
                            selectWorkOrderModel.LineNo = item.Key.LineNo;
                            selectWorkOrderModel.WorkOrderNo = item.Key.WorkOrderNo;
                            selectWorkOrderModel.Batch = item.Key.Batch;

                            var scaleFormula = from ft in item.ToList()
                                               group ft by new { ft.FormulaType };

                            foreach (var formula in scaleFormula)
                            {
                                ScaleFormulaModel scalFormulaModel = new ScaleFormulaModel();
                                scalFormulaModel.FormulaType = formula.Key.FormulaType;
                                // Same mapping as in GetWorkOrder: only "0" means manual
                                // discharge.
                                scalFormulaModel.ScaleFormulaType = formula.Key.FormulaType == "0" ? ScaleFormulaTypeEnum.ManualDischarge : ScaleFormulaTypeEnum.AutoDischarge;
                                scalFormulaModel.listSectionFormulas = new List<SectionFormulaModel>();

                                var sectionFormula = from se in formula.ToList()
                                                     group se by new { se.Section, se.Interval };
                                foreach (var section in sectionFormula)
                                {
                                    SectionFormulaModel sectionFormulaModel = new SectionFormulaModel();
                                    sectionFormulaModel.Section = section.Key.Section;
                                    sectionFormulaModel.Interval = section.Key.Interval;
                                    sectionFormulaModel.listFormulaDetails = new List<FormulaDetailModel>();

                                    foreach (var details in section.ToList())
                                    {
                                        FormulaDetailModel formulaDetailModel = new FormulaDetailModel();
                                        formulaDetailModel.MaterialNo = details.MaterialNo;
                                        formulaDetailModel.MaterialName = details.MaterialName;
                                        formulaDetailModel.MaterialType = details.MaterialType;
                                        formulaDetailModel.SetValue = details.SetValue;
                                        formulaDetailModel.AreaNo = details.AreaNo;
                                        formulaDetailModel.BarrelNo = details.BarrelNo;
                                        formulaDetailModel.Batch = details.Batch;
                                        formulaDetailModel.ConduitNo = details.ConduitNo;
                                        formulaDetailModel.ConduitNoSort = details.ConduitNoSort;
                                        formulaDetailModel.CurrentBatch = details.CurrentBatch;
                                        formulaDetailModel.Drop = details.Drop;
                                        formulaDetailModel.FormulaType = details.FormulaType;
                                        formulaDetailModel.LineNo = details.LineNo;
                                        formulaDetailModel.OverproofDown = details.OverproofDown;
                                        formulaDetailModel.OverproofUp = details.OverproofUp;
                                        formulaDetailModel.Section = details.Section;
                                        formulaDetailModel.Speed = details.Speed;
                                        formulaDetailModel.StopValue = details.StopValue;
                                        formulaDetailModel.Inch = details.Inch;
                                        formulaDetailModel.WorkOrderNo = details.WorkOrderNo;
                                        formulaDetailModel.Sequence = details.Sequence;
                                        formulaDetailModel.BucketNo = details.BucketNo;
                                        formulaDetailModel.BucketGroupNo = details.BucketGroupNo;
                                        formulaDetailModel.StartTime = "";
                                        formulaDetailModel.HighSpeedTime = 0;
                                        formulaDetailModel.LowSpeedTime = 0;
                                        // 称量
                                        sectionFormulaModel.listFormulaDetails.Add(formulaDetailModel);
                                    }
                                    // 段
                                    scalFormulaModel.listSectionFormulas.Add(sectionFormulaModel);
                                }
                                // 小料
                                selectWorkOrderModel.listScaleFormulas.Add(scalFormulaModel);
                            }
                        }
                        else
                        {
                            // Returned on the first group when the work order is missing, and
                            // nothing in listWorkOrders has changed at that point.
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Unlike GetWorkOrder, failures here go to the system log and return false. An
                // exception thrown mid-build can leave the work order with a partly filled
                // listScaleFormulas.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemLog);
                return false;
            }
        }

        /// <summary>
        /// 处方改变调用
        /// </summary>
        protected void ExcuteWorkOrderChange()
        {
            // Does nothing when no refreshSchedule handler is set.
            if (refreshSchedule != null)
            {
                refreshSchedule();
            }
        }

        #endregion

        #region 更新工单状态
        /// <summary>
        /// Writes the state in the background and then refreshes the schedule. The database error
        /// is caught inside DoWork, so RunWorkerCompleted still runs and the schedule is refreshed
        /// whether or not the update succeeded. Disposing the worker at the end of the using block
        /// does not stop work that has already started.
        /// </summary>
        protected virtual void OnUpdateWorkOrderState(AutoScale.Model.WorkOrderModel workOrderModel)
        {
            try
            {
                using (var bgw = new BackgroundWorker())
                {
                    bgw.DoWork += (send, args) =>
                    {
                        try
                        {
                            b_WorkOrder.UpdateWorkOrderState(workOrderModel);
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.OperationLog);
                        }
                    };
                    // When the worker was started on the UI thread, BackgroundWorker raises
                    // RunWorkerCompleted back on that thread. refreshSchedule therefore runs where
                    // it can touch WPF controls.
                    bgw.RunWorkerCompleted += (send, args) =>
                    {
                        //刷新排程
                        ExcuteWorkOrderChange();
                    };
                    bgw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Only errors raised while setting up or starting the worker reach this catch.
                // Errors in the database call are logged inside DoWork.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemLog);
            }
        }
        #endregion

        #region 重置工单状态


        /// <summary>
        /// Follows the same pattern as OnUpdateWorkOrderState but takes no input. It passes a newly
        /// constructed WorkOrderModel with default field values, then refreshes the schedule once
        /// the call returns or fails.
        /// </summary>
        private void UpdateWorkOrderResetState()
        {
            try
            {
                using (var bgw = new BackgroundWorker())
                {
                    bgw.DoWork += (send, args) =>
                    {
                        try
                        {
                            b_WorkOrder.UpdateWorkOrderResetState(new AutoScale.Model.WorkOrderModel());
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.OperationLog);
                        }
                    };
                    bgw.RunWorkerCompleted += (send, args) =>
                    {
                        //刷新排程
                        ExcuteWorkOrderChange();
                    };
                    bgw.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemLog);
            }
        }
        #endregion

        #region 物料余量提醒

        /// <summary>
        /// Shows the bucket's stock and barcode on the scale's live display (GetMaterialStock).
        /// </summary>
        private void GetMaterialQty(string strScale, BucketsModel bucketsModel)
        {
            // The two-argument GetMaterialStock overload runs on a pool thread. DoWork has no
            // catch here, so BackgroundWorker stores any exception in the completed event's Error
            // property, and the empty completed handler drops it without logging.
            try
            {
                using (var bgw = new BackgroundWorker())
                {
                    bgw.DoWork += (send, args) =>
                    {
                        // AddWeighingRealTimeValue passes the material number in as strScale.
                        GetMaterialStock(strScale, bucketsModel);
                    };

                    bgw.RunWorkerCompleted += (send, args) =>
                    {
                    };
                    bgw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemLog);
            }
        }


        /// <summary>
        /// 更新旧料仓料罐余量
        /// </summary>
        /// <param name="strScale"></param>
        /// <param name="bucketsModel"></param>
        private void GetOldMaterialQty(string strScale, BucketsModel bucketsModel)
        {
            // Updates the shared bucket list on a pool thread. Dispose on bucketListChange runs
            // first, and the list is read after it; every entry in the list then ends with
            // IsWarning set to true. Exceptions inside DoWork are not logged, for the same reason
            // as in GetMaterialQty.
            try
            {
                using (var bgw = new BackgroundWorker())
                {
                    bgw.DoWork += (send, args) =>
                    {
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.bucketListChange.Dispose();

                        var list = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.bucketListChange.BucketModelCList;

                        for (var i = 0; i < list.Count; i++)
                        {
                            AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.bucketListChange.BucketModelCList[i].BucketPercentage = list[i].BucketPercentage;
                            AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.bucketListChange.BucketModelCList[i].BucketQty = list[i].BucketQty;
                            AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.bucketListChange.BucketModelCList[i].IsWarning = true;
                        }
                    };

                    bgw.RunWorkerCompleted += (send, args) =>
                    {
                    };
                    bgw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemLog);
            }
        }

        /// <summary>
        /// 查询物料在罐里剩余库存
        /// </summary>
        private void GetMaterialStock()
        {
            // Fills the three bucket and stock slots of the shared materialStockNotify from the
            // stock query, on a pool thread.
            try
            {
                using (var bgw = new BackgroundWorker())
                {
                    bgw.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Dispose runs before the query, so any slot the loop below does not
                            // reach keeps whatever Dispose leaves in it.
                            AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.materialStockNotify.Dispose();

                            DataSet ds = b_MaterialAndTanks.GetMaterialStock();
                            // A null DataSet or one with no tables throws here, and the error is
                            // logged to the operation log.
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                // The row index picks the slot: row 0 fills slot 1, row 1 fills
                                // slot 2 and row 2 fills slot 3. With five rows, rows 3 and 4 are
                                // visited but ignored. With two rows, slot 3 is not written.
                                switch (i)
                                {
                                    case 0:
                                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.materialStockNotify.BucketNo1 = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                        // The stock text is parsed with double.Parse and turned
                                        // back into text, so "12.50" is shown as "12.5". An empty
                                        // cell or text that does not parse under the current
                                        // culture throws, which ends the loop and leaves the later
                                        // slots unwritten.
                                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.materialStockNotify.MaterialStock1 = double.Parse(ds.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                        break;
                                    case 1:
                                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.materialStockNotify.BucketNo2 = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.materialStockNotify.MaterialStock2 = double.Parse(ds.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                        break;
                                    case 2:
                                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.materialStockNotify.BucketNo3 = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.materialStockNotify.MaterialStock3 = double.Parse(ds.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                        break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.OperationLog);
                        }
                    };
                    bgw.RunWorkerCompleted += (send, args) =>
                    {
                    };
                    bgw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemLog);
            }
        }
        #endregion

        #region 实时数据

        /// <summary>
        /// 称量实时值数据
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        protected void AddWeighingRealTimeValue(WeighingRecordModel weighingRecordModel)
        {
            // Copies one weighing record into the shared weighingRecordListChange on a pool
            // thread. If weighingRecordModel is null, the first field read throws after Clear has
            // already emptied the shared record. DoWork has no catch, so that error is lost in the
            // empty completed handler.
            try
            {
                using (var bgw = new BackgroundWorker())
                {
                    bgw.DoWork += (send, args) =>
                    {
                        Log.GetIns().WriteErrorLog("实时称量", Log.LogType.BusinessLog);

                        // Clear runs first so that no field from the previous record survives. Any
                        // field not set below stays as Clear leaves it.
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.Clear();

                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.WorkOrderNo = weighingRecordModel.WorkOrderNo; //工单号
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.Batch = weighingRecordModel.Batch;//工单批次
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.FormulaNo = weighingRecordModel.FormulaNo;//配方编码
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.MaterialNo = weighingRecordModel.MaterialNo;//物料编码
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.MaterialName = weighingRecordModel.MaterialName;//物料名称
                        // Stock starts as "0" for each new record.
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.Stock = "0";

                        // A null or empty material number skips the stock lookup. GetMaterialQty
                        // starts its own worker, so its lookup runs alongside the assignments
                        // below and may finish before or after them.
                        if (weighingRecordModel.MaterialNo != null && weighingRecordModel.MaterialNo != "")
                        {
                            GetMaterialQty(weighingRecordModel.MaterialNo, weighingRecordModel.bucketsModel);
                        }

                        // Unlike the stock lookup, the unit weight and pack weight queries run
                        // even when MaterialNo is null or empty.
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.UnitWeight = b_MaterialAndTanks.GetUnitWeight(weighingRecordModel.MaterialNo);//单重信息
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.PackWeight = b_MaterialAndTanks.GetPackWeight(weighingRecordModel.MaterialNo);//皮重信息
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.MaterialNumber = weighingRecordModel.ActualValue;//称量数量
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.WeighingPointType = weighingRecordModel.WeighingPointType;//投料点
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.ProcessPointType = weighingRecordModel.ProcessPointType;//工序
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.Inch = weighingRecordModel.Inch;//寸动
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.WeighTime = weighingRecordModel.WeighTime;//称量时间
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.BucketNo = weighingRecordModel.BucketNo;//料仓编码
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.BarrelNo = weighingRecordModel.BarrelNo;//料罐编码
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.BucketGroupNo = weighingRecordModel.BucketGroupNo;//料仓组号
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.ConduitNo = weighingRecordModel.ConduitNo;//投料口编码
                        // Section always gets this fixed text rather than a value from the record.
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.Section = "正常称量";
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.AreaNo = weighingRecordModel.AreaNo;
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.IsWarning = true;

                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.Comments = "";

                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.weighingRecordListChange.IsWarning = true;
                    };

                    bgw.RunWorkerCompleted += (send, args) =>
                    {
                    };
                    bgw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemLog);
            }
        }

        /// <summary>
        /// 扣胶实时值数据
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        protected void AddRubberWeighingRealTimeValue(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                // The barcode query runs only when the record exists, its rubberCheckModel exists,
                // BuckleWeight is true and Barcode is not the empty string. A null Barcode is not
                // equal to "", so it passes this check.
                if (weighingRecordModel != null)
                {
                    if (weighingRecordModel.rubberCheckModel != null)
                    {
                        if (weighingRecordModel.rubberCheckModel.BuckleWeight)
                        {
                            if (weighingRecordModel.Barcode != "")
                            {
                                using (var bgw = new BackgroundWorker())
                                {
                                    bgw.DoWork += (send, args) =>
                                    {
                                        // The query runs on a pool thread without a catch. An
                                        // exception is held in the completed event's Error
                                        // property and is not logged.
                                        DataSet ds = b_MaterialAndTanks.GetXileBarCodeMessage(weighingRecordModel.Barcode);
                                    };

                                    bgw.RunWorkerCompleted += (send, args) =>
                                    {
                                    };
                                    bgw.RunWorkerAsync();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemLog);
            }
        }

        /// <summary>
        /// 上报小料反馈表
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        protected void AddRubberValue(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                using (var bgw = new BackgroundWorker())
                {
                    bgw.DoWork += (send, args) =>
                    {
                    };

                    bgw.RunWorkerCompleted += (send, args) =>
                    {
                    };
                    bgw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemLog);
            }
        }

        #endregion

        #region 称量记录

        /// <summary>
        /// Hands the records to CommitWeighingRecord on a pool thread. An empty list starts no
        /// worker, and a null list throws at Count and is logged to the system log. The list is
        /// captured by reference, so later changes by the caller can affect what is saved.
        /// Exceptions from CommitWeighingRecord inside DoWork are not logged here, because the
        /// completed handler ignores Error.
        /// </summary>
        protected void AddWeighingRecord(List<WeighingRecordModel> listWeighingRecordModels)
        {
            try
            {
                if (listWeighingRecordModels.Count > 0)
                {
                    using (var bgw = new BackgroundWorker())
                    {
                        bgw.DoWork += (send, args) =>
                        {
                            //计量记录入库
                            CommitWeighingRecord(listWeighingRecordModels);
                        };

                        bgw.RunWorkerCompleted += (send, args) =>
                        {

                        };
                        bgw.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemLog);
            }
        }
        #endregion

        #region 复称记录

        private void AddWeighingRecheckRecord(List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels)
        {
            try
            {
                // An empty list starts no worker. A null list throws here and is logged to the
                // system log, not the operation log that save errors use.
                if (listWeighingRecheckRecordModels.Count > 0)
                {
                    using (var bgw = new BackgroundWorker())
                    {
                        bgw.DoWork += (send, args) =>
                        {
                            // The list is captured by reference. Items the caller adds or removes
                            // after this call may be saved too. A failure is caught and logged.
                            try
                            {
                                b_WorkOrder.AddWeighingRecheckRecordList(listWeighingRecheckRecordModels);
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.OperationLog);
                            }
                        };

                        bgw.RunWorkerCompleted += (send, args) =>
                        {

                        };
                        bgw.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemLog);
            }
        }
        #endregion



    }




}
