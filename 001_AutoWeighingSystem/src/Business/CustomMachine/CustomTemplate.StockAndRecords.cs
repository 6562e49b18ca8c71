/*
 * Runs this control's weighing, stock and record work on background threads. Each method starts
 * its own BackgroundWorker, makes one business-layer call or lookup in DoWork, sends any exception
 * to the error log instead of letting it escape, and disposes the worker in RunWorkerCompleted.
 * Scales are keyed by the strings "1", "2" and "3", which route to HostScale, DeputyScale and
 * LiquidScale and to the matching RealTimeValue entries. MeasurementScanning builds a pending
 * weighing record from CurrentWorkOrder and queues it on a scale. WriteRealTimeWeighingRecord
 * saves a reading, then calls oldMeasurementOFF for readings that are not the last and refreshes
 * stock.
 */
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.Common.SystemClass;
using Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Controls;

namespace AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplate : System.Windows.Controls.Control
    {
        #region Event&Delegate
        /// <summary>
        /// 工单发生改变事件委托
        /// </summary>
        public delegate void WorkBatchEventArgs();
        /// <summary>
        /// 通知物料配方更改
        /// </summary>
        public delegate void MaterialMeterChangeEventArgs(String MaterialNo, decimal MaterialWeight, int Batch);
        /// <summary>
        /// 刷新计划管理委托
        /// </summary>
        public delegate void RefreshScheduleEventArgs();
        #endregion

        #region 计量扫描
        /// <summary>
        /// Builds a weighing record for position MeasurementIndex (1-based, in Sequence order) of
        /// the section now metering on scale strScale, queues it on that scale and asks the scale
        /// for its conduit value; if the formula or section is not found, nothing is queued.
        /// </summary>
        private void MeasurementScanning(string strScale, int MeasurementIndex)
        {
            BackgroundWorker work = new BackgroundWorker();
            work.DoWork += (send, args) =>
            {
                try
                {
                    // Stays null unless the scale formula, the metering section and the index
                    // check all succeed.
                    FormulaDetailModel formulaDetail = null;
                    // Only the first scale formula whose FormulaType equals strScale is used; the
                    // scale key doubles as the formula type.
                    var scaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == strScale).FirstOrDefault();
                    if (scaleFormula != null)
                    {
                        // Of that formula's sections, only the first in the Metering state is
                        // taken.
                        var sectionFormula = scaleFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).FirstOrDefault();
                        if (sectionFormula != null)
                        {
                            // Keeps the 1-based index inside the detail list: with 3 details,
                            // indexes 1 to 3 pass and 4 is skipped. An index of 0 or below passes
                            // this test, but the indexer below then throws, and the catch logs it.
                            if (sectionFormula.listFormulaDetails.Count >= MeasurementIndex)
                            {
                                // The details are sorted by Sequence before indexing, so the index
                                // follows sequence order, not list order: with sequences 30, 10,
                                // 20, index 2 picks the detail with sequence 20.
                                formulaDetail = sectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex - 1];
                                WeighingRecordModel weighingRecordModel = new WeighingRecordModel();
                                // Marks the reading as the last one when no detail follows it, or
                                // when the next detail in sequence order has a SetValue of 0. With
                                // SetValues 5, 3, 0: index 1 is not last, index 2 is last because
                                // the next is 0, and index 3 is last because nothing follows.
                                if (sectionFormula.listFormulaDetails.Count > MeasurementIndex)
                                {
                                    // Position MeasurementIndex in the 0-based sorted list is the
                                    // detail right after the current one.
                                    if (sectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex].SetValue == 0)
                                    {
                                        weighingRecordModel.isLastMeter = true;
                                    }
                                    else
                                    {
                                        weighingRecordModel.isLastMeter = false;
                                    }
                                }
                                else
                                {
                                    weighingRecordModel.isLastMeter = true;
                                }
                                weighingRecordModel.WorkOrderNo = formulaDetail.WorkOrderNo;
                                // The record holds the detail's AreaNo plus one, so an AreaNo of 0
                                // is stored as 1.
                                weighingRecordModel.AreaNo = formulaDetail.AreaNo + 1;
                                // The batch comes from the work order's current batch, not from
                                // the formula detail.
                                weighingRecordModel.Batch = CurrentWorkOrder.CurrentBatch;
                                weighingRecordModel.BucketNo = formulaDetail.BarrelNo;
                                weighingRecordModel.ChannelNo = formulaDetail.ConduitNoSort;
                                weighingRecordModel.MaterialNo = formulaDetail.MaterialNo;
                                weighingRecordModel.StepNo = sectionFormula.Section;
                                // The weight starts at 0; this method sets no other value for it.
                                weighingRecordModel.WeighingValue = 0;
                                weighingRecordModel.MeasurementIndex = MeasurementIndex;
                                weighingRecordModel.BucketGroupNo = formulaDetail.BucketGroupNo;

                                // Each known key sets ScaleNo, enqueues the record on that scale
                                // and then asks it for a reading, so the record is already queued
                                // when the read starts. Any other key drops the record silently.
                                switch (strScale)
                                {
                                    case "1":
                                        weighingRecordModel.ScaleNo = "1";
                                        HostScale.listWeighingRecordModels.Enqueue(weighingRecordModel);
                                        HostScale.GetConduitWeighingValue();
                                        break;
                                    case "2":
                                        weighingRecordModel.ScaleNo = "2";
                                        DeputyScale.listWeighingRecordModels.Enqueue(weighingRecordModel);
                                        DeputyScale.GetConduitWeighingValue();
                                        break;
                                    case "3":
                                        weighingRecordModel.ScaleNo = "3";
                                        LiquidScale.listWeighingRecordModels.Enqueue(weighingRecordModel);
                                        LiquidScale.GetConduitWeighingValue();
                                        break;
                                    default:
                                        break;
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
                    // Result is set only when no exception occurs; the completion handler here
                    // does not read it.
                    args.Result = 0;
                }
                catch (Exception ex)
                {
                    // Errors here go to the custom machine log; the other methods in this file use
                    // the main work log.
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.CustomMachLog);
                }
            };
            // The handlers are attached to a fresh worker, so calls can overlap and each worker
            // runs only once.
            work.RunWorkerAsync();
            work.RunWorkerCompleted += (send, args) =>
            {
                // Disposing in the completion handler frees the worker after its single run.
                work.Dispose();
            };
        }
        #endregion

        #region 更新工单
        /// <summary>
        /// 更新工单
        /// </summary>
        /// <param name="workOrderModel">选中的工单</param>
        private void UpdateWorkOrder(AutoScale.Model.WorkOrderModel workOrderModel)
        {
            // Saves the chosen work order's state in the background, then notifies listeners that
            // the schedule should be refreshed.
            BackgroundWorker work = new BackgroundWorker();
            work.DoWork += (send, args) =>
            {
                try
                {
                    // An exception here is logged and swallowed, so the completion handler below
                    // still runs.
                    this.b_WorkOrder.UpdateWorkOrderState(workOrderModel);
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.MainWorkLog);
                }
            };
            work.RunWorkerAsync();
            work.RunWorkerCompleted += (send, args) =>
            {
                // refreshSchedule runs after the update has finished or failed, and only when a
                // handler has been set.
                if (refreshSchedule != null)
                {
                    refreshSchedule();
                }
                work.Dispose();
            };
        }
        #endregion



        #region 订单查询料号存量
        /// <summary>
        /// Looks up stock for a bucket and shows the quantity and barcode on the given scale's live
        /// values; a missing result or an unknown scale clears or leaves them unchanged.
        /// </summary>
        private void GetMaterialStock(string strScale, BucketsModel bucketsModel)
        {
            BackgroundWorker work = new BackgroundWorker();
            work.DoWork += (send, args) =>
            {
                try
                {
                    // The result must have at least two tables: table 0 gives MaterialQty and
                    // table 1 gives Barcode, and only the first row of each is read.
                    DataSet materData = this.b_MaterialAndTanks.GetMaterialQty(bucketsModel);
                    if (materData != null && materData.Tables.Count > 1)
                    {
                        switch (strScale)
                        {
                            case "1":
                                if (materData.Tables[0].Rows.Count > 0)
                                {
                                    // The quantity is parsed as a double and rounded down before
                                    // display: "12.7" becomes "12" and "-0.5" becomes "-1". A
                                    // DBNull value turns into an empty string and fails to parse,
                                    // so the catch logs it and the fields keep their previous
                                    // values.
                                    RealTimeValue.HostRealTimeValue.MaterialWeight = Math.Floor(Convert.ToDouble(materData.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                }
                                else
                                {
                                    // An empty table clears the field with "" rather than keeping
                                    // the old value.
                                    RealTimeValue.HostRealTimeValue.MaterialWeight = "";
                                }
                                if (materData.Tables[1].Rows.Count > 0)
                                {
                                    RealTimeValue.HostRealTimeValue.MaterialBarcode = materData.Tables[1].Rows[0]["Barcode"].ToString();
                                }
                                else
                                {
                                    RealTimeValue.HostRealTimeValue.MaterialBarcode = "";
                                }
                                break;
                            // Same steps as scale "1", writing to the deputy scale's live values.
                            case "2":
                                if (materData.Tables[0].Rows.Count > 0)
                                {
                                    RealTimeValue.DeputyRealTimeValue.MaterialWeight = Math.Floor(Convert.ToDouble(materData.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                }
                                else
                                {
                                    RealTimeValue.DeputyRealTimeValue.MaterialWeight = "";
                                }
                                if (materData.Tables[1].Rows.Count > 0)
                                {
                                    RealTimeValue.DeputyRealTimeValue.MaterialBarcode = materData.Tables[1].Rows[0]["Barcode"].ToString();
                                }
                                else
                                {
                                    RealTimeValue.DeputyRealTimeValue.MaterialBarcode = "";
                                }
                                break;
                            // Same steps as scale "1", writing to the liquid scale's live values.
                            case "3":
                                if (materData.Tables[0].Rows.Count > 0)
                                {
                                    RealTimeValue.LiquidRealTimeValue.MaterialWeight = Math.Floor(Convert.ToDouble(materData.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                }
                                else
                                {
                                    RealTimeValue.LiquidRealTimeValue.MaterialWeight = "";
                                }
                                if (materData.Tables[1].Rows.Count > 0)
                                {
                                    RealTimeValue.LiquidRealTimeValue.MaterialBarcode = materData.Tables[1].Rows[0]["Barcode"].ToString();
                                }
                                else
                                {
                                    RealTimeValue.LiquidRealTimeValue.MaterialBarcode = "";
                                }
                                break;
                            default:
                                break;
                        }
                        // listString is a field shared with the rest of the class, and it is
                        // replaced here before each log write.
                        listString = new System.Collections.ArrayList();
                        listString.Add(string.Format("原料计量启动，存量：{0}", RealTimeValue.HostRealTimeValue.MaterialWeight));
                        Log.GetIns().WriteReadmeLog(listString, Log.LogType.ReadmeLog, strScale);
                    }
                    else
                    {
                        // With fewer than two tables or no data set, both fields of the chosen
                        // scale are cleared to "".
                        switch (strScale)
                        {
                            case "1":
                                RealTimeValue.HostRealTimeValue.MaterialWeight = "";
                                RealTimeValue.HostRealTimeValue.MaterialBarcode = "";
                                break;
                            case "2":
                                RealTimeValue.DeputyRealTimeValue.MaterialWeight = "";
                                RealTimeValue.DeputyRealTimeValue.MaterialBarcode = "";
                                break;
                            case "3":
                                RealTimeValue.LiquidRealTimeValue.MaterialWeight = "";
                                RealTimeValue.LiquidRealTimeValue.MaterialBarcode = "";
                                break;
                            default:
                                break;
                        }
                        // The empty-stock case is also written to the readme log, tagged with the
                        // scale key.
                        listString = new System.Collections.ArrayList();
                        listString.Add(string.Format("原料计量启动，查询存量为空", RealTimeValue.HostRealTimeValue.MaterialWeight));
                        Log.GetIns().WriteReadmeLog(listString, Log.LogType.ReadmeLog, strScale);
                    }
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.MainWorkLog);
                }
            };
            work.RunWorkerAsync();
            work.RunWorkerCompleted += (send, args) =>
            {
                work.Dispose();
            };
        }
        #endregion









        #region 订单查询实时存量
        /// <summary>
        /// Looks up the same stock query as GetMaterialStock but stores only the rounded-down
        /// quantity in oldMaterialWeight, leaving the current weight and barcode untouched; nothing
        /// is written to the readme log.
        /// </summary>
        private void oldGetMaterialStock(string strScale, BucketsModel bucketsModel)
        {
            BackgroundWorker work = new BackgroundWorker();
            work.DoWork += (send, args) =>
            {
                try
                {
                    DataSet materData = this.b_MaterialAndTanks.GetMaterialQty(bucketsModel);
                    // Only one table is needed here, because the barcode table is not read.
                    if (materData != null && materData.Tables.Count > 0)
                    {
                        switch (strScale)
                        {
                            case "1":
                                if (materData.Tables[0].Rows.Count > 0)
                                {
                                    // Rounded down as in GetMaterialStock: "8.9" is stored as "8".
                                    RealTimeValue.HostRealTimeValue.oldMaterialWeight = Math.Floor(Convert.ToDouble(materData.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                }
                                else
                                {
                                    RealTimeValue.HostRealTimeValue.oldMaterialWeight = "";
                                }
                                break;
                            case "2":
                                if (materData.Tables[0].Rows.Count > 0)
                                {
                                    RealTimeValue.DeputyRealTimeValue.oldMaterialWeight = Math.Floor(Convert.ToDouble(materData.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                }
                                else
                                {
                                    RealTimeValue.DeputyRealTimeValue.oldMaterialWeight = "";
                                }
                                break;
                            case "3":
                                if (materData.Tables[0].Rows.Count > 0)
                                {
                                    RealTimeValue.LiquidRealTimeValue.oldMaterialWeight = Math.Floor(Convert.ToDouble(materData.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                }
                                else
                                {
                                    RealTimeValue.LiquidRealTimeValue.oldMaterialWeight = "";
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // With no usable data, only oldMaterialWeight for the chosen scale is
                        // cleared.
                        switch (strScale)
                        {
                            case "1":
                                RealTimeValue.HostRealTimeValue.oldMaterialWeight = "";
                                break;
                            case "2":
                                RealTimeValue.DeputyRealTimeValue.oldMaterialWeight = "";
                                break;
                            case "3":
                                RealTimeValue.LiquidRealTimeValue.oldMaterialWeight = "";
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.MainWorkLog);
                }
            };
            work.RunWorkerAsync();
            work.RunWorkerCompleted += (send, args) =>
            {
                work.Dispose();
            };
        }
        #endregion


        #region 保存计量记录
        /// <summary>
        /// Saves one live weighing reading in the background; when the save ends, a reading that is
        /// not the last triggers oldMeasurementOFF and the stock display is refreshed.
        /// </summary>
        private void WriteRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            BackgroundWorker work = new BackgroundWorker();
            work.DoWork += (send, args) =>
            {
                try
                {
                    // A failed save is logged here, and the completion steps below still run.
                    this.b_WeighingRecord.AddRealTimeWeighingRecord(weighingRecordModel);
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.MainWorkLog);
                }
            };
            work.RunWorkerAsync();
            work.RunWorkerCompleted += (send, args) =>
            {
                // Uses isLastMeter from MeasurementScanning: oldMeasurementOFF gets the scale
                // number and 1-based index only when another detail with a nonzero SetValue
                // follows.
                if (weighingRecordModel.isLastMeter == false)
                {
                    oldMeasurementOFF(weighingRecordModel.ScaleNo, weighingRecordModel.MeasurementIndex);
                }
                //更新物料存量
                GetMaterialStock();
                // The stock refresh uses the parameterless GetMaterialStock overload, after the
                // save has run.
                work.Dispose();
            };
        }
        #endregion



        #region 保存加橡胶的计量记录
        /// <summary>
        /// Saves a live reading through the rubber-specific business call. Unlike
        /// WriteRealTimeWeighingRecord, it does not call oldMeasurementOFF or refresh stock
        /// afterwards.
        /// </summary>
        private void RollSizingWriteRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            BackgroundWorker work = new BackgroundWorker();
            work.DoWork += (send, args) =>
            {
                try
                {
                    // Errors are logged and do not reach the caller, so the caller cannot tell
                    // whether the save worked.
                    this.b_WeighingRecord.AddRubberRealTimeWeighingRecord(weighingRecordModel);
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.MainWorkLog);
                }
            };
            work.RunWorkerAsync();
            work.RunWorkerCompleted += (send, args) =>
            {
                work.Dispose();
            };
        }
        #endregion

        #region 录入当前桶包装条码信息
        /// <summary>
        /// Stores the current bucket's package barcode for the given record in the background, and
        /// the caller is not told whether it worked.
        /// </summary>
        private void AddRubberBarcode(WeighingRecordModel weighingRecordModel)
        {
            //录入当前桶包装条码信息
            BackgroundWorker work = new BackgroundWorker();
            work.DoWork += (send, args) =>
            {
                try
                {
                    // The record object is captured by the lambda, so the call sees any changes
                    // the caller makes before the worker reads it.
                    this.b_WeighingRecord.AddRubberBarcode(weighingRecordModel);
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.MainWorkLog);
                }
            };
            work.RunWorkerAsync();
            work.RunWorkerCompleted += (send, args) =>
            {
                work.Dispose();
            };
        }
        #endregion

        #region 计量记录入库
        /// <summary>
        /// 添加计量记录
        /// </summary>
        /// <param name="listWeighingRecordModels">计量记录</param>
        public void CommitWeighingRecord(List<WeighingRecordModel> listWeighingRecordModels)
        {
            // Commits a whole list of weighing records in one business call off the calling
            // thread.
            BackgroundWorker work = new BackgroundWorker();
            work.DoWork += (send, args) =>
            {
                try
                {
                    // The lambda holds the caller's list itself, not a copy, so changes made to it
                    // before this line runs are included. An empty list is passed on as is.
                    this.b_WeighingRecord.AddWeighingRecord(listWeighingRecordModels);
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.MainWorkLog);
                }
            };
            work.RunWorkerAsync();
            work.RunWorkerCompleted += (send, args) =>
            {
                work.Dispose();
            };
        }
        #endregion

        #region 录入复称记录
        /// <summary>
        /// 添加计量复称记录
        /// </summary>
        public void CommitWeighingRecheckRecord(List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels)
        {
            // Commits recheck records in one business call; failures are logged only.
            BackgroundWorker work = new BackgroundWorker();
            work.DoWork += (send, args) =>
            {
                try
                {
                    // As in CommitWeighingRecord, the caller's list is used directly and not
                    // copied.
                    this.b_WeighingRecord.AddWeighingRecheckRecord(listWeighingRecheckRecordModels);
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.MainWorkLog);
                }
            };
            work.RunWorkerAsync();
            work.RunWorkerCompleted += (send, args) =>
            {
                work.Dispose();
            };
        }
        #endregion
    }
}
