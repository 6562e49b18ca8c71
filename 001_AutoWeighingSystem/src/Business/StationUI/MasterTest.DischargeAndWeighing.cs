/*
 * Runs the station's per-batch work on background workers: a delayed middle-bucket discharge on
 * the host, deputy or liquid scale, selecting the formula detail for the current batch, and
 * queuing a weighing record for a scale. Each lookup takes the work order's scale formula by type
 * code, then its first section formula in the Metering state, and uses the current batch number as
 * a 1-based position in the details sorted by Sequence. Results go into the shared per-scale
 * records under SystemClass.RealTimeValue. GetMaterialQty then adds stock quantity and barcode to
 * those records from a second worker. ProcessRunCompled closes a process once the last step of the
 * last batch finishes, then resets the process flags; most workers log exceptions to the error log
 * instead of rethrowing them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common.SystemClass;
using Common;
using System.Windows.Controls;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.Common;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// MasterTest.xaml 的交互逻辑
    /// </summary>
    public partial class MasterTest : UserControl
    {

        #region 执行排料线程

        /// <summary>
        /// Starts a delayed middle-bucket discharge only when the section formula is metering and
        /// the powder chamber is enabled. The scale depends on the formula type and the flag: type
        /// "2" with false uses HostScale, type "2" with true uses DeputyScale, type "3" with true
        /// uses LiquidScale, and type "3" with false starts nothing.
        /// </summary>
        public void MasterStartDischarge(SectionFormula itemSf, bool isDispenschage)
        {
            if (itemSf.FormulaType == "2" && itemSf.meteringState == MeteringState.Metering)
            {
                if (SystemSetting.CenterSet.EnablePowderChamber)
                {
                    try
                    {
                        if (!isDispenschage)
                        {
                            // The caller returns at once; the wait and the discharge both run on
                            // the worker thread.
                            BackgroundWorker b = new BackgroundWorker();
                            // The worker disposes itself when it completes, and no reference to it
                            // is kept, so nothing here can stop a pending discharge.
                            b.RunWorkerCompleted += (send, args) => b.Dispose();
                            b.DoWork += (send, args) =>
                            {
                                // Interval is in seconds; with Interval 5 the worker sleeps 5000
                                // ms before it logs and discharges.
                                Thread.Sleep(itemSf.Interval * 1000);
                                // arrLog is a field of the class, replaced by a new list before
                                // each entry so that only this message is written.
                                arrLog = new ArrayList();
                                arrLog.Add("主磅中间桶排料启动");
                                Log.GetIns().WriteReadmeLog(arrLog);
                                // The discharge command is sent only after the start entry is
                                // written to the readme log.
                                this.HostScale.MiddleDischargeRun();
                                args.Result = 0;
                            };
                            b.RunWorkerAsync();
                        }
                        else
                        {
                            BackgroundWorker b = new BackgroundWorker();
                            b.RunWorkerCompleted += (send, args) => b.Dispose();
                            b.DoWork += (send, args) =>
                            {
                                Thread.Sleep(itemSf.Interval * 1000);
                                arrLog = new ArrayList();
                                arrLog.Add("副磅中间桶排料启动");
                                Log.GetIns().WriteReadmeLog(arrLog);
                                // Same delay and log pattern as the host branch, with the command
                                // sent to the deputy scale.
                                this.DeputyScale.MiddleDischargeRun();
                                args.Result = 0;
                            };
                            b.RunWorkerAsync();
                        }
                    }
                    catch (Exception e)
                    {
                        // This catch only covers creating and starting the worker. An exception
                        // thrown inside DoWork is handed by BackgroundWorker to RunWorkerCompleted
                        // as args.Error, and that handler only disposes the worker.
                        Log.GetIns().WriteErrorLog(e);
                    }

                }
            }
            // A section formula has one FormulaType, so at most one of the type "2" and type "3"
            // blocks runs for a call.
            if (itemSf.FormulaType == "3" && itemSf.meteringState == MeteringState.Metering)
            {
                if (SystemSetting.CenterSet.EnablePowderChamber)
                {
                    try
                    {
                        // The liquid scale has no branch for a false flag, so type "3" formulas
                        // discharge only on the true path.
                        if (isDispenschage)
                        {
                            BackgroundWorker b = new BackgroundWorker();
                            b.RunWorkerCompleted += (send, args) => b.Dispose();
                            b.DoWork += (send, args) =>
                            {
                                Thread.Sleep(itemSf.Interval * 1000);
                                arrLog = new ArrayList();
                                arrLog.Add("液磅中间桶排料启动");
                                Log.GetIns().WriteReadmeLog(arrLog);
                                this.LiquidScale.MiddleDischargeRun();
                                args.Result = 0;
                            };
                            b.RunWorkerAsync();
                        }
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e);
                    }
                }
            }
        }

        /// <summary>
        ///退料排料
        /// </summary>
        /// <param name="isDispenschage">是否退料排料</param>
        public void StartDischarge(string scaleType, bool isDispenschage)
        {
            // Picks the first scale formula whose FormulaType equals scaleType. Its first metering
            // section formula is passed on with the flag, and if either lookup finds nothing, no
            // discharge starts. MasterStartDischarge then checks the section formula's own
            // FormulaType, not scaleType.
            var item = this.CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == scaleType).FirstOrDefault();
            if (item != null)
            {
                if (item.listSectionFormulas.Where(sft => sft.meteringState == MeteringState.Metering) != null)
                {
                    // FirstOrDefault returns null when no section is in the Metering state, and
                    // that null is what stops the call below.
                    var itemSectionFormula = item.listSectionFormulas.Where(sft => sft.meteringState == MeteringState.Metering).FirstOrDefault();
                    if (itemSectionFormula != null)
                    {
                        MasterStartDischarge(itemSectionFormula, isDispenschage);
                    }

                }
            }
        }
        #endregion

        #region 根据测量计数显示测量称值

        /// <summary>
        /// 根据测量计数批次显示测量称值主磅
        /// </summary>
        public void PrintBatchMeteringValue()
        {
            // The batch number is read on the calling thread before the worker starts, so a batch
            // change made after this call does not change which detail is shown.
            int MeasurementIndex = SystemClass.RealTimeValue.currentProductionNotify.CurrentBatch;
            // strScale selects both the scale formula and the RealTimeValue record written below;
            // "1" is the code that UpdataWeightingRecord routes to HostScale.
            string strScale = "1";
            if (CurrentWorkOrder != null)
            {
                BackgroundWorker b = new BackgroundWorker();
                b.DoWork += (send, args) =>
                {
                    FormulaDetail fd = null;
                    try
                    {
                        var item = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == strScale).FirstOrDefault();
                        if (item != null)
                        {
                            var itemsectionFormula = item.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Metering).FirstOrDefault();
                            if (itemsectionFormula != null)
                            {
                                // Skips the lookup when the batch number exceeds the detail count,
                                // for example batch 6 with 5 details, leaving fd null so the
                                // displayed values are cleared below.
                                if (itemsectionFormula.listFormulaDetails.Count >= MeasurementIndex)
                                {
                                    // The current batch is a 1-based position in the details
                                    // sorted by Sequence: batch 3 with five details takes index 2,
                                    // the third in sequence order.
                                    fd = itemsectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex - 1];

                                    var model = new BucketsModel();
                                    // The stock query gets an area number one higher than the
                                    // detail's own, so AreaNo 0 becomes 1, the same offset used
                                    // when weighing records are built.
                                    model.AreaNo = fd.AreaNo + 1;
                                    model.MaterialNo = fd.MaterialNo;
                                    model.PlcBucketNo = fd.BarrelNo;
                                    model.BucketGroup = fd.BucketGroupNo;
                                    // GetMaterialQty starts its own worker, so the stock weight
                                    // and barcode can arrive after this worker has written the set
                                    // value below.
                                    GetMaterialQty(strScale, model);
                                }
                            }
                        }
                        switch (strScale)
                        {
                            case "1":
                                // With no matching detail, the set value becomes 0 and bucket and
                                // material become empty, so the display does not keep the previous
                                // batch's values.
                                SystemClass.RealTimeValue.HostRealTimeValue.SetValue = fd == null ? 0 : (decimal)fd.Weight;
                                SystemClass.RealTimeValue.HostRealTimeValue.BucketNo = fd != null ? fd.BucketNo : "";
                                SystemClass.RealTimeValue.HostRealTimeValue.MaterialNo = fd != null ? fd.MaterialNo : "";
                                break;
                            case "2":
                                SystemClass.RealTimeValue.DeputyRealTimeValue.SetValue = fd == null ? 0 : (decimal)fd.Weight;
                                SystemClass.RealTimeValue.DeputyRealTimeValue.BucketNo = fd != null ? fd.BucketNo : "";
                                SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialNo = fd != null ? fd.MaterialNo : "";
                                break;
                            case "3":
                                SystemClass.RealTimeValue.LiquidRealTimeValue.SetValue = fd == null ? 0 : (decimal)fd.Weight;
                                SystemClass.RealTimeValue.LiquidRealTimeValue.BucketNo = fd != null ? fd.BucketNo : "";
                                SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialNo = fd != null ? fd.MaterialNo : "";
                                break;
                        }
                        // The event is raised on this worker thread, not on the UI thread, with
                        // the detail's material, its weight and the batch number read again at
                        // this point.
                        if (ChangeMaterialQty != null)
                        {
                            ChangeMaterialQty(fd.MaterialNo, fd.Weight, SystemClass.RealTimeValue.currentProductionNotify.CurrentBatch);
                        }
                        args.Result = 0;
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex);
                    }
                };
                // Disposal is attached after DoWork, so it runs after the try/catch body ends,
                // including after a logged exception.
                b.RunWorkerCompleted += (send, args) => b.Dispose();
                b.RunWorkerAsync();
            }
        }
        #endregion

        #region 根据测量计数显示上一批次测量称值

        /// <summary>
        /// 显示上批次测量称值
        /// </summary>
        public void PrintOldBatchMeteringValue()
        {
            // Selects the detail the same way as PrintBatchMeteringValue but fills only the old
            // bucket and material fields. It calls GetOldMaterialQty and writes no set value and
            // raises no ChangeMaterialQty event.
            int MeasurementIndex = SystemClass.RealTimeValue.currentProductionNotify.CurrentBatch;
            string strScale = "1";
            if (CurrentWorkOrder != null)
            {
                BackgroundWorker b = new BackgroundWorker();
                b.DoWork += (send, args) =>
                {
                    FormulaDetail fd = null;
                    try
                    {
                        var item = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == strScale).FirstOrDefault();
                        if (item != null)
                        {
                            var itemsectionFormula = item.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Metering).FirstOrDefault();
                            if (itemsectionFormula != null)
                            {
                                if (itemsectionFormula.listFormulaDetails.Count >= MeasurementIndex)
                                {
                                    // Same 1-based rule: batch 2 takes the second detail in
                                    // Sequence order.
                                    fd = itemsectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex - 1];

                                    var model = new BucketsModel();
                                    model.AreaNo = fd.AreaNo + 1;
                                    model.MaterialNo = fd.MaterialNo;
                                    model.PlcBucketNo = fd.BarrelNo;
                                    model.BucketGroup = fd.BucketGroupNo;
                                    GetOldMaterialQty(strScale, model);
                                }
                            }
                        }
                        // When no detail matched, the old bucket and material fields are set to
                        // empty rather than left as they were.
                        switch (strScale)
                        {
                            case "1":
                                SystemClass.RealTimeValue.HostRealTimeValue.oldBucketNo = fd != null ? fd.BucketNo : "";
                                SystemClass.RealTimeValue.HostRealTimeValue.oldMaterialNo = fd != null ? fd.MaterialNo : "";
                                break;
                            case "2":
                                SystemClass.RealTimeValue.DeputyRealTimeValue.oldBucketNo = fd != null ? fd.BucketNo : "";
                                SystemClass.RealTimeValue.DeputyRealTimeValue.oldMaterialNo = fd != null ? fd.MaterialNo : "";
                                break;
                            case "3":
                                SystemClass.RealTimeValue.LiquidRealTimeValue.oldBucketNo = fd != null ? fd.BucketNo : "";
                                SystemClass.RealTimeValue.LiquidRealTimeValue.oldMaterialNo = fd != null ? fd.MaterialNo : "";
                                break;
                        }
                        args.Result = 0;
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex);
                    }
                };
                b.RunWorkerCompleted += (send, args) => b.Dispose();
                b.RunWorkerAsync();
            }
        }
        #endregion

        #region  准备称重记录

        /// <summary>
        /// 把当前需要称量的物料准备好，需要称量的时候，传输称重值给PLC
        /// </summary>
        public void UpdataWeightingRecord()
        {
            // Builds one weighing record for the detail at the current batch position and adds it
            // to the matching scale's queue, then calls GetConduitWeighingValue on that scale.
            // Nothing is queued when no metering section exists or the batch number exceeds the
            // detail count.
            int MeasurementIndex = SystemClass.RealTimeValue.currentProductionNotify.CurrentBatch;
            string strScale = "1";
            if (CurrentWorkOrder != null)
            {
                BackgroundWorker b = new BackgroundWorker();
                b.DoWork += (send, args) =>
                {
                    // fd stays null unless the detail lookup succeeds, and every record field
                    // below is taken from it.
                    FormulaDetail fd = null;
                    try
                    {
                        var item = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == strScale).FirstOrDefault();
                        if (item != null)
                        {
                            var itemsectionFormula = item.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Metering).FirstOrDefault();
                            if (itemsectionFormula != null)
                            {
                                if (itemsectionFormula.listFormulaDetails.Count >= MeasurementIndex)
                                {
                                    fd = itemsectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex - 1];
                                    WeighingRecordModel record = new WeighingRecordModel();
                                    // The record is marked last when no detail follows this one,
                                    // or when the next detail in Sequence order has weight 0. With
                                    // 5 details and batch 3, the detail at index 3 is checked;
                                    // with exactly 3 details there is no next one, so the record
                                    // is last.
                                    if (itemsectionFormula.listFormulaDetails.Count > MeasurementIndex)
                                    {
                                        // Only the detail right after this one is checked; a zero
                                        // weight further along does not mark this record as last.
                                        if (itemsectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex].Weight == 0)
                                        {
                                            record.isLastMeter = true;
                                        }
                                        else
                                        {
                                            record.isLastMeter = false;
                                        }
                                    }
                                    else
                                    {
                                        record.isLastMeter = true;
                                    }
                                    record.WorkOrderNo = fd.WorkOrderNo;
                                    // Same one-higher area offset as the stock query: AreaNo 0 is
                                    // stored as 1.
                                    record.AreaNo = fd.AreaNo + 1;
                                    // Batch comes from the work order's own counter, while
                                    // MeasurementIndex comes from the production notify, so the
                                    // record carries both values separately.
                                    record.Batch = CurrentWorkOrder.CurrentBatch;
                                    record.BucketNo = fd.BarrelNo;
                                    // The record's bucket number is the detail's BarrelNo, not its
                                    // BucketNo, which is the field the display methods show.
                                    record.ChannelNo = fd.ConduitNoSort;
                                    record.MaterialNo = fd.MaterialNo;
                                    record.StepNo = itemsectionFormula.Section;
                                    // The record is queued with a weighing value of 0; this method
                                    // never sets the measured value.
                                    record.WeighingValue = 0;
                                    record.MeasurementIndex = MeasurementIndex;
                                    record.BucketGroupNo = fd.BucketGroupNo;

                                    // The scale code chooses both the ScaleNo written on the
                                    // record and the scale whose queue receives it.
                                    switch (strScale)
                                    {
                                        case "1":
                                            record.ScaleNo = "1";
                                            // Each call adds a record, so calling this twice for
                                            // the same batch queues two records for the same
                                            // detail.
                                            HostScale.listWeighingRecordModels.Enqueue(record);
                                            HostScale.GetConduitWeighingValue();
                                            break;
                                        case "2":
                                            record.ScaleNo = "2";
                                            DeputyScale.listWeighingRecordModels.Enqueue(record);
                                            DeputyScale.GetConduitWeighingValue();
                                            break;
                                        case "3":
                                            record.ScaleNo = "3";
                                            LiquidScale.listWeighingRecordModels.Enqueue(record);
                                            LiquidScale.GetConduitWeighingValue();
                                            break;
                                    }

                                }
                            }
                        }
                        args.Result = 0;
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex);
                    }
                };
                b.RunWorkerCompleted += (send, args) => b.Dispose();
                b.RunWorkerAsync();
            }
        }
        #endregion

        #region 执行工艺工序完成
        /// <summary>
        /// 执行完成
        /// </summary>
        public void ProcessRunCompled(ProcessNotify process)
        {
            // No DoWork handler is attached, so the worker completes at once and the logic runs in
            // RunWorkerCompleted. BackgroundWorker raises that event on the synchronization
            // context captured at RunWorkerAsync, which is the UI thread when called from it.
            BackgroundWorker b = new BackgroundWorker();
            b.RunWorkerCompleted += (send, args) =>
            {
                try
                {
                    // A process is closed only on its final batch: with Batch 10 and CurrentBatch
                    // 10 and isLastProcess true it closes, while CurrentBatch 9 only goes on to
                    // the flag reset.
                    if (SystemClass.RealTimeValue.processNotify.Batch <= SystemClass.RealTimeValue.processNotify.CurrentBatch
                        &&
                        SystemClass.RealTimeValue.processNotify.isLastProcess == true

                        )
                    {
                        // The work order number is copied before Dispose is called on
                        // processNotify, and the comparison below uses the copy.
                        string WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                        SystemClass.RealTimeValue.processNotify.Dispose();
                        SystemClass.RealTimeValue.processNotify.ProcessRun = false;
                        //更新称重任务单的工序状态=已完成
                        if (this.CurrentWorkOrder.WorkOrderNo != null && this.CurrentWorkOrder.WorkOrderNo != "" && this.CurrentWorkOrder.WorkOrderNo != WorkOrderNo)
                        {
                            // The current work order's process state is updated only when its
                            // number is non-empty and differs from the order just finished.
                            this.UpdateWorkerProcess(this.CurrentWorkOrder.WorkOrderNo);
                            SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
                        }

                    }
                    // These flags are reset on every call, whether or not the process was closed
                    // above.
                    SystemClass.RealTimeValue.processNotify.isLastProcess = false;
                    SystemClass.RealTimeValue.processNotify.isProcessEnd = false;
                    if (SystemClass.RealTimeValue.processNotify.isDischargeProcessEnd == true)
                    {
                        // After this step isDischargeProcessEnd is false whichever value it had
                        // before.
                        SystemClass.RealTimeValue.processNotify.isDischargeProcessEnd = false;
                    }

                    if (SystemClass.SystemSetting.DataCollection)
                    {
                        if (this.masterDc != null)
                        {
                            // Collection is stopped at discharge end only when no section process
                            // is running; a running section keeps collecting.
                            if (!SystemClass.RealTimeValue.processNotify.isSectionProcesRun)
                            {
                                this.masterDc.DischargeOkStop();
                            }

                            // The mixing read runs whenever data collection is on and masterDc
                            // exists, even when the stop above was skipped.
                            this.masterDc.mixingReadValueRun(process, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex);
                }
                // Dispose runs after the try/catch, so the worker is released even when the
                // completion logic throws.
                b.Dispose();
            };
            b.RunWorkerAsync();
        }
        #endregion

        #region 获取物料库存

        /// <summary>
        /// 获取物料库存数量及条码
        /// </summary>
        public void GetMaterialQty(string strScale, BucketsModel bucketsModel)
        {
            // Queries the stock quantity and barcode for the bucket on a worker and writes them
            // into the RealTimeValue record of the scale named by strScale. The first table gives
            // MaterialQty and the second table gives Barcode, each from its first row, and a
            // missing row blanks that field.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                try
                {
                    DataSet ds = b_MaterialAndTanks.GetMaterialQty(bucketsModel);
                    // At least two tables are required; a null result or a single table blanks
                    // both the weight and the barcode.
                    if (ds != null && ds.Tables.Count > 1)
                    {
                        switch (strScale)
                        {
                            case "1":
                                if (ds.Tables[0].Rows.Count > 0)
                                    SystemClass.RealTimeValue.HostRealTimeValue.MaterialWeight = Math.Floor(Convert.ToDouble(ds.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                else
                                    SystemClass.RealTimeValue.HostRealTimeValue.MaterialWeight = "";
                                // The barcode is checked on its own, so a quantity can be shown
                                // with an empty barcode and the reverse.
                                if (ds.Tables[1].Rows.Count > 0)
                                    SystemClass.RealTimeValue.HostRealTimeValue.MaterialBarcode = ds.Tables[1].Rows[0]["Barcode"].ToString();
                                else
                                    SystemClass.RealTimeValue.HostRealTimeValue.MaterialBarcode = "";
                                break;
                            case "2":
                                if (ds.Tables[0].Rows.Count > 0)
                                    SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialWeight = Math.Floor(Convert.ToDouble(ds.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                else
                                    SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialWeight = "";
                                if (ds.Tables[1].Rows.Count > 0)
                                    SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialBarcode = ds.Tables[1].Rows[0]["Barcode"].ToString();
                                else
                                    SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialBarcode = "";
                                break;
                            case "3":
                                if (ds.Tables[0].Rows.Count > 0)
                                    SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialWeight = Math.Floor(Convert.ToDouble(ds.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                else
                                    SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialWeight = "";
                                if (ds.Tables[1].Rows.Count > 0)
                                    SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialBarcode = ds.Tables[1].Rows[0]["Barcode"].ToString();
                                else
                                    SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialBarcode = "";
                                break;
                        }
                    }
                    else
                    {
                        // An unknown scale code matches no case, so nothing is written for it.
                        switch (strScale)
                        {
                            case "1":
                                SystemClass.RealTimeValue.HostRealTimeValue.MaterialWeight = "";
                                SystemClass.RealTimeValue.HostRealTimeValue.MaterialBarcode = "";
                                break;
                            case "2":
                                SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialWeight = "";
                                SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialBarcode = "";
                                break;
                            case "3":
                                SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialWeight = "";
                                SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialBarcode = "";
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions here go to the weighing-warning log type. An exception part way
                    // through leaves each field holding whatever was last written to it.
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.称重警告日志);
                }
            };
            // The worker disposes itself on completion; callers do not wait for the query, and no
            // result is returned.
            b.RunWorkerCompleted += (send, args) => b.Dispose();
            b.RunWorkerAsync();
        }
        #endregion
    }
}
