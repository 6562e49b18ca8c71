/*
 * Keeps the station's three scales ("1", "2", "3") in step with the current work order, doing each
 * job on a fresh BackgroundWorker so the caller returns at once. UpdateScaleValue,
 * UpdateOldScaleValue and AddWeighingRecord share one lookup in CurrentWorkOrder: the formula type
 * whose FormulaType equals the scale code, its first section in the Metering state, and that
 * section's detail at the 1-based MeasurementIndex in Sequence order. The chosen detail then feeds
 * the SystemClass.RealTimeValue entry for that scale, a material-quantity query, or a weighing
 * record queued on that scale's control. Overlapping calls run on separate workers that all read
 * the same shared work order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common;
using Common;
using System.Linq;
using System.ComponentModel;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// Description：萃取站台自定义模板
    /// </summary>
    public partial class CustomTemplate : Control
    {
        /// <summary>
        /// 物料计量发生变化
        /// </summary>
        /// <param name="MaterialNo"></param>
        /// <param name="MaterialWeight"></param>
        /// <param name="Batch"></param>
        public delegate void MaterialMeterChangeEventArgs(string MaterialNo, decimal MaterialWeight, int Batch);

        /// <summary>
        /// 更新当前显示日计划表
        /// </summary>
        public delegate void RefreshScheduleEventArgs();

        /// <summary>
        /// 更新当前显示日计划表
        /// </summary>
        public delegate void WorkBatchEventArgs();

        /// <summary>
        /// 更新工单状态
        /// </summary>
        public void UpdateWorkdOrderState(WorkOrderModel workOrderModel)
        {
            // The outer catch logs only failures in creating or starting the worker as
            // PartException; errors in the background work are caught inside DoWork.
            try
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (send, args) =>
                {
                    try
                    {
                        // The database update runs on a thread-pool thread, so the UI stays
                        // responsive while it completes.
                        b_WorkOrder.UpdateWorkOrderState(workOrderModel);
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and swallowed, so the completed handler still
                        // runs and RefreshCache fires even when the update failed.
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.DbException);
                    }
                };
                // RunWorkerCompleted fires after DoWork finishes, so RefreshCache runs after the
                // update attempt, not before it.
                worker.RunWorkerCompleted += (send, args) =>
                {
                    // RefreshCache may have no subscribers; the null check avoids invoking an
                    // empty delegate.
                    if (RefreshCache != null)
                    {
                        RefreshCache();
                    }
                    // A new worker is created on every call, so each one is disposed once its run
                    // has ended.
                    worker.Dispose();
                };
                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PartException);
            }
        }

        /// <summary>
        /// 获取当前主称重量以及原物料更新
        /// </summary>
        /// <param name="strScale"></param>
        /// <param name="MeasurementIndex"></param>
        public void UpdateScaleValue(string strScale, int MeasurementIndex)
        {
            // Same layout as UpdateWorkdOrderState: a per-call worker, logging inside DoWork, and
            // PartException logging only for start-up failures.
            try
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (send, args) =>
                {
                    try
                    {
                        // fd stays null when any lookup step fails, and the switch below then
                        // clears the scale's values instead of leaving stale ones.
                        FormulaDetail fd = null;

                        // Only the first formula type whose FormulaType matches the scale code is
                        // used; duplicates after it are ignored.
                        ScaleFormulaType scaleFormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == strScale).FirstOrDefault();
                        if (scaleFormulaType != null)
                        {
                            // Only the first section currently in the Metering state is taken; if
                            // none is metering, fd stays null.
                            SectionFormula sectionFormula = scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Metering).FirstOrDefault();
                            if (sectionFormula != null)
                            {
                                // MeasurementIndex is 1-based, so any value up to Count passes.
                                // With Count 3, index 3 reads element [2] and index 4 is skipped.
                                // An index of 0 or less also passes; its negative list index
                                // throws, and the catch below logs it.
                                if (!(sectionFormula.listFormulaDetails.Count < MeasurementIndex))
                                {
                                    // The details are sorted by Sequence before indexing, so
                                    // MeasurementIndex follows the recipe order rather than the
                                    // list's stored order.
                                    fd = sectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex - 1];
                                    BucketsModel bucket = new BucketsModel();
                                    // The bucket's area is the detail's AreaNo plus one. A detail
                                    // with AreaNo 0 queries area 1.
                                    bucket.AreaNo = fd.AreaNo + 1;
                                    bucket.MaterialNo = fd.MaterialNo;
                                    bucket.PlcBucketNo = fd.BarrelNo;
                                    bucket.BucketGroup = fd.BucketGroupNo;
                                    // The quantity query runs before the switch writes the set
                                    // value and names, inside the same try block. If it throws,
                                    // the real-time values for this scale keep their previous
                                    // contents.
                                    GetMaterialQty(strScale, bucket);
                                }
                            }
                        }

                        // Scale codes other than "1", "2" and "3" match no case, so nothing on the
                        // real-time display changes for them.
                        switch (strScale)
                        {
                            case "1":
                                // Writes the detail's target weight as the host scale's set value,
                                // or 0 when no detail was found.
                                SystemClass.RealTimeValue.HostRealTimeValue.SetValue = fd == null ? 0 : fd.Weight;
                                //更新当前主称物料名称
                                SystemClass.RealTimeValue.HostRealTimeValue.BucketNo = fd == null ? "" : fd.BucketNo;
                                //更新当前主称物料类型
                                SystemClass.RealTimeValue.HostRealTimeValue.MaterialNo = fd == null ? "" : fd.MaterialNo;
                                break;
                            case "2":
                                // Same update as the host case, applied to the deputy scale's
                                // real-time entry.
                                SystemClass.RealTimeValue.DeputyRealTimeValue.SetValue = fd == null ? 0 : fd.Weight;
                                //更新当前副称物料名称
                                SystemClass.RealTimeValue.DeputyRealTimeValue.BucketNo = fd == null ? "" : fd.BucketNo;
                                //更新当前副称物料类型
                                SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialNo = fd == null ? "" : fd.MaterialNo;
                                break;
                            case "3":
                                // Same update as the host case, applied to the liquid scale's
                                // real-time entry.
                                SystemClass.RealTimeValue.LiquidRealTimeValue.SetValue = fd == null ? 0 : fd.Weight;
                                //更新当前液料称物料名称
                                SystemClass.RealTimeValue.LiquidRealTimeValue.BucketNo = fd == null ? "" : fd.BucketNo;
                                //更新当前液料称物料类型
                                SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialNo = fd == null ? "" : fd.MaterialNo;
                                break;
                        }
                        args.Result = 0;
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.StationException);
                    }
                };
                worker.RunWorkerCompleted += (send, args) =>
                {
                    worker.Dispose();
                };
                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PartException);
            }
        }

        /// <summary>
        /// 获取当前主称重量以及原物料更新
        /// </summary>
        /// <param name="strScale"></param>
        /// <param name="MeasurementIndex"></param>
        public void UpdateOldScaleValue(string strScale, int MeasurementIndex)
        {
            // Repeats the lookup in UpdateScaleValue but fills only the old* fields and never
            // touches SetValue, so the current and previous material can be shown together.
            try
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (send, args) =>
                {
                    try
                    {
                        FormulaDetail fd = null;

                        ScaleFormulaType scaleFormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == strScale).FirstOrDefault();
                        if (scaleFormulaType != null)
                        {
                            SectionFormula sectionFormula = scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Metering).FirstOrDefault();
                            if (sectionFormula != null)
                            {
                                if (!(sectionFormula.listFormulaDetails.Count < MeasurementIndex))
                                {
                                    // Uses the same 1-based, Sequence-ordered selection as
                                    // UpdateScaleValue, so both methods resolve the same detail
                                    // for the same arguments.
                                    fd = sectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex - 1];
                                    BucketsModel bucket = new BucketsModel();
                                    bucket.AreaNo = fd.AreaNo + 1;
                                    bucket.MaterialNo = fd.MaterialNo;
                                    bucket.PlcBucketNo = fd.BarrelNo;
                                    bucket.BucketGroup = fd.BucketGroupNo;
                                    // Same bucket mapping as in UpdateScaleValue, including AreaNo
                                    // plus one, but sent to the old-material query.
                                    GetOldMaterialQty(strScale, bucket);
                                }
                            }
                        }

                        // As in UpdateScaleValue, an unknown scale code leaves every old* field
                        // unchanged.
                        switch (strScale)
                        {
                            case "1":
                                //更新当前主称物料名称
                                SystemClass.RealTimeValue.HostRealTimeValue.oldBucketNo = fd == null ? "" : fd.BucketNo;
                                //更新当前主称物料类型
                                SystemClass.RealTimeValue.HostRealTimeValue.oldMaterialNo = fd == null ? "" : fd.MaterialNo;
                                break;
                            case "2":
                                //更新当前副称物料名称
                                SystemClass.RealTimeValue.DeputyRealTimeValue.oldBucketNo = fd == null ? "" : fd.BucketNo;
                                //更新当前副称物料类型
                                SystemClass.RealTimeValue.DeputyRealTimeValue.oldMaterialNo = fd == null ? "" : fd.MaterialNo;
                                break;
                            case "3":
                                //更新当前液料称物料名称
                                SystemClass.RealTimeValue.LiquidRealTimeValue.oldBucketNo = fd == null ? "" : fd.BucketNo;
                                //更新当前液料称物料类型
                                SystemClass.RealTimeValue.LiquidRealTimeValue.oldMaterialNo = fd == null ? "" : fd.MaterialNo;
                                break;
                        }
                        args.Result = 0;
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.StationException);
                    }
                };
                worker.RunWorkerCompleted += (send, args) =>
                {
                    worker.Dispose();
                };
                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PartException);
            }
        }

        /// <summary>
        /// 添加称重记录并读取称重量
        /// </summary>
        /// <param name="strScale"></param>
        /// <param name="MeasurementIndex"></param>
        public void AddWeighingRecord(string strScale, int MeasurementIndex)
        {
            // A record is created only when the full lookup succeeds; otherwise the worker ends
            // without queuing anything.
            try
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (send, args) =>
                {
                    try
                    {
                        FormulaDetail fd = null;

                        ScaleFormulaType scaleFormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == strScale).FirstOrDefault();
                        if (scaleFormulaType != null)
                        {
                            SectionFormula sectionFormula = scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Metering).FirstOrDefault();
                            if (sectionFormula != null)
                            {
                                if (!(sectionFormula.listFormulaDetails.Count < MeasurementIndex))
                                {
                                    fd = sectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex - 1];
                                    WeighingRecordModel record = new WeighingRecordModel();
                                    // isLastMeter looks at the next detail in Sequence order,
                                    // which sits at the 0-based position MeasurementIndex. Take
                                    // weights [5,3,0]: index 1 sees 3 and gives false, index 2
                                    // sees 0 and gives true, and index 3 has no next detail and
                                    // gives true.
                                    if (sectionFormula.listFormulaDetails.Count > MeasurementIndex)
                                    {
                                        // A following detail with zero weight counts as the end,
                                        // so a zero-weight entry ends the run just as the end of
                                        // the list does.
                                        if (sectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex].Weight == 0)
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
                                        // No detail follows this one, so this measurement is the
                                        // last.
                                        record.isLastMeter = true;
                                    }
                                    record.WorkOrderNo = fd.WorkOrderNo;
                                    record.AreaNo = fd.AreaNo + 1;
                                    // The batch comes from the work order at run time, not from
                                    // the moment of the call, so a change to CurrentBatch before
                                    // the worker runs is picked up.
                                    record.Batch = CurrentWorkOrder.CurrentBatch;
                                    record.BucketNo = fd.BarrelNo;
                                    record.ChannelNo = fd.ConduitNoSort;
                                    record.MaterialNo = fd.MaterialNo;
                                    record.StepNo = sectionFormula.Section;
                                    // The record is queued with weight 0. The scale's
                                    // GetConduitWeighingValue is called right after queuing, on
                                    // the same worker thread.
                                    record.WeighingValue = 0;
                                    record.MeasurementIndex = MeasurementIndex;
                                    record.BucketGroupNo = fd.BucketGroupNo;

                                    // Each case stamps the scale code, queues the record on that
                                    // scale's listWeighingRecordModels, then asks that scale to
                                    // read its value. Queuing before the read lets the read find
                                    // the record. An unknown scale code queues nothing.
                                    switch (strScale)
                                    {
                                        case "1":
                                            record.ScaleNo = "1";
                                            // Records are enqueued, so they stay in call order on
                                            // each scale; with overlapping workers, that order
                                            // follows whichever worker runs first.
                                            this.HostScale.listWeighingRecordModels.Enqueue(record);
                                            this.HostScale.GetConduitWeighingValue();
                                            break;
                                        case "2":
                                            record.ScaleNo = "2";
                                            this.DeputyScale.listWeighingRecordModels.Enqueue(record);
                                            this.DeputyScale.GetConduitWeighingValue();
                                            break;
                                        case "3":
                                            record.ScaleNo = "3";
                                            this.LiquidScale.listWeighingRecordModels.Enqueue(record);
                                            this.LiquidScale.GetConduitWeighingValue();
                                            break;
                                    }
                                }
                            }
                        }
                        // Result is set only when no exception was thrown; the completed handler
                        // does not read it.
                        args.Result = 0;
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.StationException);
                    }
                };
                worker.RunWorkerCompleted += (send, args) =>
                {
                    worker.Dispose();
                };
                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PartException);
            }
        }
    }
}
