/*
 * Keeps the station's cached work orders (listWorkOrders), the running CurrentWorkOrder and the
 * shared RealTimeValue notification objects in step, and writes weighing results to the database
 * on background threads. UpdateFormulaDetail rebuilds a cached work order's formula tree from a
 * database query, grouped by formula type and then by section. UpdateCurrentBatchFormula and
 * UpdateCurrentBatchRubberFormula copy that cached tree into CurrentWorkOrder or into
 * listRubberSectionFormulaModels for the next batch. UpdateWorkerProcess and UpdateWorkOrderBatch
 * refresh the process and batch values that the notification objects expose. The Add methods and
 * GetMaterialStock hand their work to a BackgroundWorker and return at once; three of the four Add
 * methods retry until the write succeeds and pause while databaseExceptionState is not Normal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using AutoWeighingSystem.Business.Common.SystemClass;
using Common;
using System.Data;
using AutoScale.Model.AWS;
using AutoScale.BLL.AWS;
using LEDDeviceService;
using dModbus;
using AutoScale.Common;
using AutoScale.Model;
using AutoScale.BLL;
using System.Windows;
using AutoWeighingSystem.Business.UI;
using AutoWeighingSystem.Business.PropertyUI;
using DBDataClear;
using DataBackupRestore;
using AutoWeighingSystem.Business.StationUI;
using WindowsFormsClient;
using WindowsFormsClient.StationUI;
using AutoWeighingSystem.Business.TemplateUI.DeviceWeighingImplement;
using AutoWeighingSystem.Business.TemplateUI.LEDDeviceModules;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// 自动化称量站台主程序
    /// </summary>
    public partial class CustomTemplate : System.Windows.Controls.Control
    {
        /// <summary>
        /// 更新当前执行工作令与配方(胶料和料粉配方)
        /// </summary>
        /// <param name="LineNo">线别</param>
        /// <returns>true是成功,false是失败</returns>
        protected virtual bool UpdateCurrentBatchFormula(string LineNo)
        {
            // Returns true only when a work order for the line is found and fully copied. Any
            // exception is logged and yields false, and it can leave CurrentWorkOrder partly
            // filled.
            try
            {
                // Only the first cached work order whose LineNo matches is used, and any later
                // ones for the same line are ignored.
                WorkOrder _WorkOrder = listWorkOrders.Where(wo => wo.LineNo == LineNo).FirstOrDefault();
                // CurrentWorkOrder is cleared before the lookup result is checked. When no work
                // order matches, the method returns false and leaves CurrentWorkOrder empty.
                CurrentWorkOrder.WorkOrderClear();

                if (_WorkOrder != null)
                {
                    // Header fields are copied from the cached work order into CurrentWorkOrder.
                    // Every formula object below is newly created, so this method never modifies
                    // the cached order.
                    CurrentWorkOrder.LineNo = _WorkOrder.LineNo;
                    CurrentWorkOrder.WorkOrderNo = _WorkOrder.WorkOrderNo;
                    CurrentWorkOrder.Batch = _WorkOrder.Batch;
                    CurrentWorkOrder.isComplete = _WorkOrder.isComplete;
                    CurrentWorkOrder.FinishBatch = _WorkOrder.FinishBatch;
                    // CurrentBatch is the batch about to run, one past the stored value. For
                    // example, a stored CurrentBatch of 4 gives 5 here and also in the production
                    // notification.
                    CurrentWorkOrder.CurrentBatch = _WorkOrder.CurrentBatch + 1;
                    CurrentWorkOrder.StartBatch = _WorkOrder.StartBatch;

                    //更新通知dll
                    RealTimeValue.currentProductionNotify.LineNo = _WorkOrder.LineNo;
                    RealTimeValue.currentProductionNotify.WorkOrderNo = _WorkOrder.WorkOrderNo;
                    RealTimeValue.currentProductionNotify.FormulaNo = _WorkOrder.FormulaNo;
                    // The notification's Batch takes FinishBatch rather than the work order's
                    // Batch, which is the same field UpdateWorkOrderBatch later overwrites.
                    RealTimeValue.currentProductionNotify.Batch = _WorkOrder.FinishBatch;
                    RealTimeValue.currentProductionNotify.CurrentBatch = _WorkOrder.CurrentBatch + 1;

                    // New lists are built so that CurrentWorkOrder shares no list instance with
                    // the cached work order. listWorkOrderProcess stays empty after this method.
                    CurrentWorkOrder.listScaleFormulas = new List<ScaleFormulaType>();
                    CurrentWorkOrder.listWorkOrderProcess = new List<WorkOrderProcess>();

                    // Each formula type, section and detail is copied into a new object.
                    // Metering-state changes made later on CurrentWorkOrder's objects therefore do
                    // not reach listWorkOrders.
                    foreach (ScaleFormulaType _ScaleFormulaType in _WorkOrder.listScaleFormulas)
                    {
                        ScaleFormulaType ScaleFormulaTypeModel = new ScaleFormulaType();
                        ScaleFormulaTypeModel.listSectionFormulas = new List<SectionFormula>();
                        ScaleFormulaTypeModel.FormulaType = _ScaleFormulaType.FormulaType;

                        //自动化转换
                        switch (_ScaleFormulaType.FormulaType)
                        {
                            // Formula types "1", "2" and "3" all map to automatic discharge. Any
                            // other code, including "0" or a null FormulaType, falls to manual
                            // discharge.
                            case "1":
                                ScaleFormulaTypeModel.FormulaTypeSelection = FormulaTypes.AutoDischarge;
                                break;
                            case "2":
                                ScaleFormulaTypeModel.FormulaTypeSelection = FormulaTypes.AutoDischarge;
                                break;
                            case "3":
                                ScaleFormulaTypeModel.FormulaTypeSelection = FormulaTypes.AutoDischarge;
                                break;
                            default:
                                ScaleFormulaTypeModel.FormulaTypeSelection = FormulaTypes.ManualDischarge;
                                break;
                        }

                        foreach (SectionFormula _SectionFormula in _ScaleFormulaType.listSectionFormulas)
                        {
                            SectionFormula _SectionFormulaModel = new SectionFormula();
                            _SectionFormulaModel.Section = _SectionFormula.Section;
                            _SectionFormulaModel.Interval = _SectionFormula.Interval;
                            // Every copied section starts in the DownloadFormula metering state,
                            // whatever state the source section had.
                            _SectionFormulaModel.meteringState = MeteringState.DownloadFormula;
                            _SectionFormulaModel.listFormulaDetails = new List<FormulaDetail>();

                            #region 判断自动放料还是手动放料
                            // The choice is made per formula type. Every section of an automatic
                            // type is laid out by strConduitNo, and every section of a manual type
                            // is copied as it is.
                            if (ScaleFormulaTypeModel.FormulaTypeSelection == FormulaTypes.AutoDischarge)
                            {
                                // Automatic discharge produces one detail per entry of
                                // strConduitNo, in that array's order, so a section always has
                                // strConduitNo.Length details even when the formula uses fewer
                                // conduits. For example, four conduits and a source section
                                // listing only the second conduit give four details, and only the
                                // second carries material data.
                                for (int i = 0; i < strConduitNo.Length; i++)
                                {
                                    FormulaDetail FormulaDetailModel = new FormulaDetail();
                                    // ConduitNoSort is the one-based position in strConduitNo, so
                                    // index 0 gets sort 1.
                                    FormulaDetailModel.ConduitNoSort = i + 1;
                                    FormulaDetailModel.ConduitNo = strConduitNo[i];
                                    // Sequence 13 remains only on conduits with no matching source
                                    // detail. A match overwrites it with the source Sequence.
                                    FormulaDetailModel.Sequence = 13;

                                    //筛选
                                    foreach (FormulaDetail item in _SectionFormula.listFormulaDetails)
                                    {
                                        FormulaDetail _FormulaDetailModel = item;
                                        // Every source detail is scanned for each conduit. If more
                                        // than one has the same ConduitNo, the last one's values
                                        // win, because each match overwrites the fields set by the
                                        // previous one.
                                        if (_FormulaDetailModel.ConduitNo == strConduitNo[i])
                                        {
                                            FormulaDetailModel.AreaNo = _FormulaDetailModel.AreaNo;
                                            FormulaDetailModel.BarrelNo = _FormulaDetailModel.BarrelNo;
                                            FormulaDetailModel.Batch = _FormulaDetailModel.Batch;
                                            // CurrentBatch comes from CurrentWorkOrder, which has
                                            // already been advanced by one, not from the source
                                            // detail.
                                            FormulaDetailModel.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                                            FormulaDetailModel.Drop = _FormulaDetailModel.Drop;
                                            FormulaDetailModel.FormulaType = _FormulaDetailModel.FormulaType;
                                            FormulaDetailModel.LineNo = _FormulaDetailModel.LineNo;
                                            FormulaDetailModel.MaterialNo = _FormulaDetailModel.MaterialNo;
                                            FormulaDetailModel.OverproofDown = _FormulaDetailModel.OverproofDown;
                                            FormulaDetailModel.OverproofUp = _FormulaDetailModel.OverproofUp;
                                            FormulaDetailModel.Section = _FormulaDetailModel.Section;
                                            FormulaDetailModel.Sequence = _FormulaDetailModel.Sequence;
                                            FormulaDetailModel.Speed = _FormulaDetailModel.Speed;
                                            FormulaDetailModel.StopValue = _FormulaDetailModel.StopValue;
                                            FormulaDetailModel.Inch = _FormulaDetailModel.Inch;
                                            FormulaDetailModel.Weight = _FormulaDetailModel.Weight;
                                            FormulaDetailModel.WorkOrderNo = _FormulaDetailModel.WorkOrderNo;
                                            FormulaDetailModel.BucketNo = _FormulaDetailModel.BucketNo;
                                            FormulaDetailModel.BucketGroupNo = _FormulaDetailModel.BucketGroupNo;
                                        }
                                    }

                                    // The detail is added whether or not a source detail matched,
                                    // which keeps one slot per conduit.
                                    _SectionFormulaModel.listFormulaDetails.Add(FormulaDetailModel);
                                }
                            }
                            else
                            {
                                // Manual discharge keeps the source details as they are: the same
                                // count, the same order and the source ConduitNoSort, with no
                                // padding to strConduitNo.
                                foreach (FormulaDetail item in _SectionFormula.listFormulaDetails)
                                {
                                    FormulaDetail _FormulaDetailModel = item;

                                    FormulaDetail FormulaDetailModel = new FormulaDetail();
                                    FormulaDetailModel.ConduitNoSort = _FormulaDetailModel.ConduitNoSort;
                                    FormulaDetailModel.ConduitNo = _FormulaDetailModel.ConduitNo;

                                    FormulaDetailModel.AreaNo = _FormulaDetailModel.AreaNo;
                                    FormulaDetailModel.BarrelNo = _FormulaDetailModel.BarrelNo;
                                    FormulaDetailModel.Batch = _FormulaDetailModel.Batch;
                                    // As in the automatic branch, each detail carries the advanced
                                    // batch number from CurrentWorkOrder.
                                    FormulaDetailModel.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                                    FormulaDetailModel.Drop = _FormulaDetailModel.Drop;
                                    FormulaDetailModel.FormulaType = _FormulaDetailModel.FormulaType;
                                    FormulaDetailModel.LineNo = _FormulaDetailModel.LineNo;
                                    FormulaDetailModel.MaterialNo = _FormulaDetailModel.MaterialNo;
                                    FormulaDetailModel.OverproofDown = _FormulaDetailModel.OverproofDown;
                                    FormulaDetailModel.OverproofUp = _FormulaDetailModel.OverproofUp;
                                    FormulaDetailModel.Section = _FormulaDetailModel.Section;
                                    FormulaDetailModel.Sequence = _FormulaDetailModel.Sequence;
                                    FormulaDetailModel.Speed = _FormulaDetailModel.Speed;
                                    FormulaDetailModel.StopValue = _FormulaDetailModel.StopValue;
                                    FormulaDetailModel.Weight = _FormulaDetailModel.Weight;
                                    FormulaDetailModel.WorkOrderNo = _FormulaDetailModel.WorkOrderNo;
                                    FormulaDetailModel.BucketGroupNo = _FormulaDetailModel.BucketGroupNo;
                                    _SectionFormulaModel.listFormulaDetails.Add(FormulaDetailModel);
                                }
                            }
                            #endregion

                            ScaleFormulaTypeModel.listSectionFormulas.Add(_SectionFormulaModel);
                        }
                        // Types and sections are appended in source order, so CurrentWorkOrder
                        // mirrors the nesting of the cached formula tree.
                        CurrentWorkOrder.listScaleFormulas.Add(ScaleFormulaTypeModel);
                    }

                    //调用事物接口
                    if (updateWorkBatch != null)
                    {
                        // updateWorkBatch is invoked only after CurrentWorkOrder has been fully
                        // rebuilt. It is skipped when no delegate is attached.
                        updateWorkBatch();
                    }

                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.称量软件错误日志);
                return false;
            }
        }

        /// <summary>
        /// 获得当前执行胶料表工作令并缓存
        /// </summary>
        /// <param name="WorkOrderNo">工作令单号</param>
        /// <returns>true成功,false失败</returns>
        protected virtual bool UpdateCurrentBatchRubberFormula(string WorkOrderNo)
        {
            // Queues the sections of a work order's formula type "0" for the next rubber batch.
            // The result is false only when the work order exists but has no type "0" formula, or
            // when an exception occurs. A missing work order or a batch counter already at
            // FinishBatch still returns true with nothing queued.
            try
            {
                WorkOrder _WorkOrder = listWorkOrders.Where(wo => wo.WorkOrderNo == WorkOrderNo).FirstOrDefault();
                if (_WorkOrder != null)
                {
                    // Only the first formula whose type is "0" is used.
                    ScaleFormulaType _ScaleFormulaType = _WorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == "0").FirstOrDefault();

                    if (_ScaleFormulaType != null)
                    {
                        //判断下配方
                        if (RealTimeValue.currentRubberNotify.CurrentRubberBatch < _WorkOrder.FinishBatch)
                        {
                            // The shared rubber batch counter advances once per call, before any
                            // section is copied, and only while it is below FinishBatch. For
                            // example, FinishBatch 3 with counter 2 queues batch 3; the next call
                            // sees 3 < 3 as false and queues nothing. If the formula has no
                            // sections, the counter still advances but nothing is queued.
                            RealTimeValue.currentRubberNotify.CurrentRubberBatch += 1;

                            // Each section becomes a new SectionFormula appended to
                            // listRubberSectionFormulaModels. The list is not cleared here, so
                            // sections from successive calls accumulate until something else
                            // removes them.
                            foreach (SectionFormula _SectionFormula in _ScaleFormulaType.listSectionFormulas)
                            {
                                SectionFormula _SectionFormulaModel = new SectionFormula();

                                //当前胶料工作令
                                RealTimeValue.currentRubberNotify.WorkOrderNo = _WorkOrder.WorkOrderNo;
                                // These notification fields are rewritten on every section
                                // iteration with the same work-order values. The notification is
                                // therefore updated only when at least one section exists.
                                RealTimeValue.currentRubberNotify.Batch = _WorkOrder.Batch;
                                RealTimeValue.currentRubberNotify.FinishBatch = _WorkOrder.FinishBatch;
                                RealTimeValue.currentRubberNotify.FormulaNo = _WorkOrder.FormulaNo;

                                //主要是取出本班次胶料最大段次
                                if (_ScaleFormulaType.listSectionFormulas.Count > 0)
                                {
                                    // Takes the highest Section number across all sections of the
                                    // formula, not just the current one, so every iteration stores
                                    // the same value. For example, sections 1, 2 and 3 give 3.
                                    RealTimeValue.currentRubberNotify.CurrentRubberMaxSection = _ScaleFormulaType.listSectionFormulas.Max(sm => sm.Section);
                                }

                                // Each queued section and each of its details carries the batch
                                // number just taken from the shared counter.
                                _SectionFormulaModel.CurrentBatch = RealTimeValue.currentRubberNotify.CurrentRubberBatch;
                                _SectionFormulaModel.Section = _SectionFormula.Section;
                                _SectionFormulaModel.Interval = _SectionFormula.Interval;
                                // Rubber sections record their state in rubberMeteringState rather
                                // than meteringState, starting at DownloadFormula.
                                _SectionFormulaModel.rubberMeteringState = MeteringState.DownloadFormula;
                                _SectionFormulaModel.listFormulaDetails = new List<FormulaDetail>();

                                foreach (FormulaDetail _FormulaDetailModel in _SectionFormula.listFormulaDetails)
                                {
                                    FormulaDetail FormulaDetailModel = new FormulaDetail();
                                    FormulaDetailModel.ConduitNo = _FormulaDetailModel.ConduitNo;
                                    FormulaDetailModel.ConduitNoSort = _FormulaDetailModel.ConduitNoSort;

                                    FormulaDetailModel.AreaNo = _FormulaDetailModel.AreaNo;
                                    FormulaDetailModel.BarrelNo = _FormulaDetailModel.BarrelNo;
                                    FormulaDetailModel.Batch = _FormulaDetailModel.Batch;
                                    FormulaDetailModel.CurrentBatch = _SectionFormulaModel.CurrentBatch;
                                    FormulaDetailModel.Drop = _FormulaDetailModel.Drop;
                                    FormulaDetailModel.FormulaType = _FormulaDetailModel.FormulaType;
                                    FormulaDetailModel.LineNo = _FormulaDetailModel.LineNo;
                                    FormulaDetailModel.MaterialNo = _FormulaDetailModel.MaterialNo;
                                    FormulaDetailModel.MaterialType = _FormulaDetailModel.MaterialType;
                                    FormulaDetailModel.OverproofDown = _FormulaDetailModel.OverproofDown;
                                    FormulaDetailModel.OverproofUp = _FormulaDetailModel.OverproofUp;
                                    FormulaDetailModel.Section = _FormulaDetailModel.Section;
                                    FormulaDetailModel.Sequence = _FormulaDetailModel.Sequence;
                                    FormulaDetailModel.Speed = _FormulaDetailModel.Speed;
                                    FormulaDetailModel.StopValue = _FormulaDetailModel.StopValue;
                                    FormulaDetailModel.Weight = _FormulaDetailModel.Weight;
                                    FormulaDetailModel.WorkOrderNo = _FormulaDetailModel.WorkOrderNo;
                                    // Every queued detail starts in WaitMetering, regardless of
                                    // the source detail's state.
                                    FormulaDetailModel.materialMeteringState = MaterialMeteringState.WaitMetering;

                                    _SectionFormulaModel.listFormulaDetails.Add(FormulaDetailModel);
                                }
                                listRubberSectionFormulaModels.Add(_SectionFormulaModel);
                            }
                        }
                        else
                        {
                            //已完成
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.称量软件错误日志);
                return false;
            }
        }


        /// <summary>
        /// 更新过程值
        /// </summary>
        /// <param name="WorkderOrderNo">工作令单号</param>
        /// <returns>true成功,false失败</returns>
        protected virtual bool UpdateWorkerProcess(string WorkderOrderNo)
        {
            // Fills RealTimeValue.processNotify from the cached work order's process steps. It
            // returns true in every case, including an unknown work order number and a logged
            // exception, so the result cannot tell a caller whether anything was updated.
            try
            {
                WorkOrder _WorkOrder = listWorkOrders.Where(wo => wo.WorkOrderNo == WorkderOrderNo).FirstOrDefault();
                if (_WorkOrder != null)
                {
                    //实时更新过程通知
                    RealTimeValue.processNotify.listWorkOrderProcessDetails.Clear();
                    // The step list was emptied just before these header values are set. An
                    // exception later in the method can therefore leave the notification with an
                    // empty or partial step list.
                    RealTimeValue.processNotify.WorkOrderNo = _WorkOrder.WorkOrderNo;
                    RealTimeValue.processNotify.Batch = _WorkOrder.Batch;
                    // The notification's CurrentBatch takes StartBatch, not the work order's
                    // CurrentBatch.
                    RealTimeValue.processNotify.CurrentBatch = _WorkOrder.StartBatch;

                    //FirstProcess
                    WorkOrderProcess FirstProcess = _WorkOrder.listWorkOrderProcess.Where(configcode => configcode.ConfigCode == "IN1" || configcode.ConfigCode == "IN0")
                                                                                    .FirstOrDefault();
                    // FirstProcess is the first step, in list order, whose ConfigCode is the
                    // literal "IN1" or "IN0". When no such step exists, the notification keeps its
                    // earlier FirstProcess and LastProcess values.
                    if (FirstProcess != null)
                    {
                        RealTimeValue.processNotify.FirstProcess.SN = FirstProcess.SN;
                        RealTimeValue.processNotify.FirstProcess.StepNo = FirstProcess.StepNo;
                        RealTimeValue.processNotify.FirstProcess.ConfigCode = FirstProcess.ConfigCode;
                    }

                    //LastProcess
                    WorkOrderProcess endProcess = _WorkOrder.listWorkOrderProcess.Where(configcode => configcode.ConfigCode == "IN1" || configcode.ConfigCode == "IN0")
                                                                                  .LastOrDefault();
                    // endProcess comes from the same filter as FirstProcess, so it is non-null
                    // whenever FirstProcess is. With a single matching step, both refer to the
                    // same step.
                    if (FirstProcess != null)
                    {
                        RealTimeValue.processNotify.LastProcess.SN = endProcess.SN;
                        RealTimeValue.processNotify.LastProcess.StepNo = endProcess.StepNo;
                        RealTimeValue.processNotify.LastProcess.ConfigCode = endProcess.ConfigCode;

                        // The mixing time counts only steps whose ConfigCode equals one of the
                        // ConfigCodes constants, chosen by m_strISWaitFormulaDownload: "0" selects
                        // ConfigCodes_IN0 and any other value selects ConfigCodes_IN1.
                        if (_WorkOrder.listWorkOrderProcess.Where(configcode => configcode.ConfigCode == (Config.GetIns().m_strISWaitFormulaDownload == "0" ?
                                                                                                                                    ConfigCodes.ConfigCodes_IN0 :
                                                                                                                                    ConfigCodes.ConfigCodes_IN1))
                                                        .Count() > 0)
                        {
                            // MixingTime is the sum over the selected steps, with 180 used when
                            // that sum is 0. For example, steps of 60 and 90 give 150, while two
                            // steps of 0 give 180.
                            RealTimeValue.processNotify.LastProcess.MixingTime = _WorkOrder.listWorkOrderProcess.Where(configcode => configcode.ConfigCode == (Config.GetIns().m_strISWaitFormulaDownload == "0" ?
                                                                                                                                    ConfigCodes.ConfigCodes_IN0 :
                                                                                                                                    ConfigCodes.ConfigCodes_IN1)
                                                                                ).Sum(mt => mt.MixingTime) == 0 ?
                                                                                180 :
                                                                                _WorkOrder.listWorkOrderProcess.Where(configcode => configcode.ConfigCode == (Config.GetIns().m_strISWaitFormulaDownload == "0" ?
                                                                                                                                    ConfigCodes.ConfigCodes_IN0 :
                                                                                                                                    ConfigCodes.ConfigCodes_IN1)
                                                                                ).Sum(mt => mt.MixingTime);
                        }
                        else
                        {
                            // When no step has the selected code, the fixed value 240 is used
                            // instead.
                            RealTimeValue.processNotify.LastProcess.MixingTime = 240;
                        }
                    }

                    // ProcessRun is set whenever the work order is found, even when no IN0 or IN1
                    // step exists.
                    RealTimeValue.processNotify.ProcessRun = true;

                    // Every step is copied into the notification in list order, whatever its
                    // ConfigCode.
                    foreach (WorkOrderProcess _WorkProcess in _WorkOrder.listWorkOrderProcess)
                    {
                        RealTimeValue.processNotify.listWorkOrderProcessDetails.Add(new WorkOrderProcessNotify
                        {
                            WorkOrderNo = _WorkProcess.WorkOrderNo,
                            SN = _WorkProcess.SN,
                            StepNo = _WorkProcess.StepNo,
                            ConfigCode = _WorkProcess.ConfigCode,
                            MixingTime = _WorkProcess.MixingTime,
                            ProcessMassage = _WorkProcess.ProcessMassage
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.称量软件错误日志);
            }

            return true;
        }

        /// <summary>
        /// 添加工作令完成数据
        /// </summary>
        /// <param name="workOrderCompletionModel">工作令完成数据</param>
        protected virtual void AddWorkOrderCompletion(WorkOrderCompletionModel workOrderCompletionModel)
        {
            // Writes the completion record on a background thread and returns at once. Progress is
            // visible through addWorkOrderCompletionState and RealTimeValue.workOrderState, which
            // move from 添加数据中 to 添加数据完成 only when the write succeeds.
            try
            {
                RunWorkerCompletedEventHandler RunWorkerCompletedEventHandler = null;

                #region backgroundWorker

                // The worker is disposed when the using block ends, right after RunWorkerAsync.
                // The queued DoWork still runs on its thread-pool thread.
                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        // The instance field is written under a lock on this, while the static
                        // RealTimeValue.workOrderState is written outside the lock.
                        lock (this)
                        {
                            // The pending state is set before the first attempt, so anything
                            // polling sees the write as pending even while the database is
                            // unavailable.
                            this.addWorkOrderCompletionState = WorkOrderCompletionState.添加数据中;
                        }
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.workOrderState = WorkOrderCompletionState.添加数据中;

                        // The loop ends only when Add returns true. Until then it keeps retrying
                        // with the same model, so the thread stays busy for as long as the write
                        // keeps failing.
                        while (true)
                        {
                            // No write is attempted while the shared database state is not Normal;
                            // the thread checks again every second.
                            if (databaseExceptionState != DatabaseExceptionState.Normal)
                            {
                                System.Threading.Thread.Sleep(1000);
                                continue;
                            }

                            try
                            {
                                if (_IisServer2.b_WorkOrderCompletion.Add(workOrderCompletionModel))
                                {
                                    lock (this)
                                    {
                                        this.addWorkOrderCompletionState = WorkOrderCompletionState.添加数据完成;
                                    }
                                    // Both states switch to 添加数据完成 only after Add reports success.
                                    // The failure paths never set any other state.
                                    AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.workOrderState = WorkOrderCompletionState.添加数据完成;
                                    break;
                                }
                                else
                                {
                                    // A false result from Add is handled like an exception: wait
                                    // one second, then retry.
                                    System.Threading.Thread.Sleep(1000);
                                    continue;
                                }
                            }
                            catch (Exception ex)
                            {
                                //log
                                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.称量软件错误日志);
                                System.Threading.Thread.Sleep(1000);
                            }
                        }
                    };

                    backgroundWorker.RunWorkerCompleted += RunWorkerCompletedEventHandler;
                    backgroundWorker.RunWorkerAsync();
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Only failures while setting up the worker reach this catch. Errors inside DoWork
                // are handled by the loop's own catch.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.称量软件错误日志);
            }
        }

        /// <summary>
        /// 更新当前执行工作令造表的详细情况
        /// </summary>
        /// <param name="strWorkOrderNO">工作令单号</param>
        /// <returns>true成功,false失败</returns>
        public virtual bool UpdateFormulaDetail(string strWorkOrderNO)
        {
            // Rebuilds the formula tree of the cached work order strWorkOrderNO from the rows
            // returned by GetUpdateWorkOrder. Rows are grouped by line, work order, batch and
            // current batch, then by FormulaType, then by Section and Interval. These levels
            // become ScaleFormulaType, SectionFormula and FormulaDetail objects, which the batch
            // methods later copy.
            try
            {
                DataSet ds = b_WorkOrder.GetUpdateWorkOrder(strWorkOrderNO);
                // A null result or a DataSet with no tables skips the rebuild and still returns
                // true. A first table with no rows does the same, because the grouping yields no
                // groups.
                if (ds != null && ds.Tables.Count > 0)
                {
                    // Only the first table of the DataSet is converted.
                    List<FormulaDetail> listFormulaDetailModels = chFormulaModel.ConvertToList(ds.Tables[0]);
                    // GroupBy yields groups in the order each key first appears, and the inner
                    // groupings do the same, so formula types and sections follow row order.
                    IEnumerable<IGrouping<IKeyMulti<string, string, int, int>, FormulaDetail>> ilookup = listFormulaDetailModels.GroupBy(Fd => new IKeyMulti<string, string, int, int>(Fd.LineNo, Fd.WorkOrderNo, Fd.Batch, Fd.CurrentBatch));

                    foreach (IGrouping<IKeyMulti<string, string, int, int>, FormulaDetail> iG in ilookup)
                    {
                        // Every outer group looks up the work order by strWorkOrderNO rather than
                        // by the group's own WorkOrderNo, and replaces its listScaleFormulas. When
                        // the rows form more than one outer group, only the last group's formulas
                        // remain.
                        WorkOrder _WorkOrder = listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                        if (_WorkOrder != null)
                        {
                            _WorkOrder.listScaleFormulas = new List<ScaleFormulaType>();

                            //计量更新
                            _WorkOrder.LineNo = iG.Key.LineNo;
                            // The cached work order's LineNo, WorkOrderNo and Batch are
                            // overwritten with the group key values read from the database.
                            _WorkOrder.WorkOrderNo = iG.Key.WorkOrderNo;
                            _WorkOrder.Batch = iG.Key.Batch;

                            //类型分组
                            IEnumerable<IGrouping<IKeyM<string>, FormulaDetail>> iLookupFormulaModel = iG.ToList().GroupBy(ft => new IKeyM<string>(ft.FormulaType));

                            // Each distinct FormulaType in the group becomes one ScaleFormulaType,
                            // holding only that type's rows.
                            foreach (IGrouping<IKeyM<string>, FormulaDetail> iGS in iLookupFormulaModel)
                            {
                                ScaleFormulaType _ScaleFormulaType = new ScaleFormulaType();
                                _ScaleFormulaType.FormulaType = iGS.Key.FormulaType;
                                _ScaleFormulaType.listSectionFormulas = new List<SectionFormula>();

                                //段次分组
                                IEnumerable<IGrouping<IKeyOption<int, int>, FormulaDetail>> iLookupSectionFormulaModel = iGS.ToList().GroupBy(se => new IKeyOption<int, int>(se.Section, se.Interval));

                                // Each distinct Section and Interval pair gives one
                                // SectionFormula, so the same Section with two Intervals produces
                                // two sections.
                                foreach (IGrouping<IKeyOption<int, int>, FormulaDetail> iGSS in iLookupSectionFormulaModel)
                                {
                                    SectionFormula _SectionFormula = new SectionFormula();
                                    _SectionFormula.Section = iGSS.Key.Section;
                                    _SectionFormula.Interval = iGSS.Key.Interval;
                                    _SectionFormula.listFormulaDetails = new List<FormulaDetail>();

                                    //添加数据
                                    foreach (FormulaDetail model in iGSS.ToList())
                                    {
                                        // Rows are copied field by field into new FormulaDetail
                                        // objects rather than reusing the converted list items.
                                        FormulaDetail _FormulaDetailModel = new FormulaDetail();
                                        _FormulaDetailModel.MaterialNo = model.MaterialNo;
                                        _FormulaDetailModel.Weight = model.Weight;

                                        _FormulaDetailModel.AreaNo = model.AreaNo;
                                        _FormulaDetailModel.BarrelNo = model.BarrelNo;
                                        _FormulaDetailModel.Batch = model.Batch;
                                        _FormulaDetailModel.ConduitNo = model.ConduitNo;
                                        _FormulaDetailModel.ConduitNoSort = model.ConduitNoSort;
                                        _FormulaDetailModel.CurrentBatch = model.CurrentBatch;
                                        _FormulaDetailModel.Drop = model.Drop;
                                        _FormulaDetailModel.FormulaType = model.FormulaType;
                                        _FormulaDetailModel.LineNo = model.LineNo;
                                        _FormulaDetailModel.OverproofDown = model.OverproofDown;
                                        _FormulaDetailModel.OverproofUp = model.OverproofUp;
                                        _FormulaDetailModel.Section = model.Section;
                                        _FormulaDetailModel.Speed = model.Speed;
                                        _FormulaDetailModel.StopValue = model.StopValue;
                                        _FormulaDetailModel.Inch = model.Inch;
                                        _FormulaDetailModel.WorkOrderNo = model.WorkOrderNo;
                                        _FormulaDetailModel.Sequence = model.Sequence;
                                        _FormulaDetailModel.BucketNo = model.BucketNo;
                                        _FormulaDetailModel.BucketGroupNo = model.BucketGroupNo;

                                        _SectionFormula.listFormulaDetails.Add(_FormulaDetailModel);
                                    }
                                    _ScaleFormulaType.listSectionFormulas.Add(_SectionFormula);
                                }
                                _WorkOrder.listScaleFormulas.Add(_ScaleFormulaType);
                            }
                        }
                        else
                        {
                            // An unknown work order number returns false, but only when there is
                            // at least one group to process.
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                //log
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.称量软件错误日志);
                return false;
            }
        }

        /// <summary>
        /// 更新当前执行工作令
        /// </summary>
        /// <param name="strWorkOrderNO">工作令单号</param>
        /// <param name="Batch">计划批次</param>
        /// <returns>true成功 false失败</returns>
        public virtual bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            // Changes the planned batch count and completion flag only for the work order that is
            // currently running. A known work order that is not CurrentWorkOrder is left unchanged
            // and gives false.
            try
            {
                WorkOrder _WorkOrder = listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                if (_WorkOrder != null)
                {
                    if (CurrentWorkOrder.WorkOrderNo != strWorkOrderNO)
                    {
                        return false;
                    }

                    // Batch is written to FinishBatch on both the cached entry and
                    // CurrentWorkOrder. Later calls to UpdateCurrentBatchFormula and
                    // UpdateCurrentBatchRubberFormula read FinishBatch from the cache, so they use
                    // the new count.
                    _WorkOrder.FinishBatch = Batch;
                    _WorkOrder.isComplete = isComplete;
                    CurrentWorkOrder.isComplete = isComplete;
                    CurrentWorkOrder.FinishBatch = Batch;

                    //更新通知计划批次
                    RealTimeValue.currentProductionNotify.Batch = Batch;

                    // processNotify is updated only when it currently shows this same work order.
                    if (RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                    {
                        RealTimeValue.processNotify.Batch = Batch;
                    }
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // Any exception is returned as false without being logged.
                return false;
            }
        }

        /// <summary>
        /// 添加称量记录至数据表
        /// </summary>
        /// <param name="listWeighingRecordModels">称量记录</param>
        protected void AddWeighingRecord(List<WeighingRecordModel> listWeighingRecordModels)
        {
            // An empty list does nothing. Otherwise the whole list is written in one Add call on a
            // background thread, and the call is repeated until Add returns true.
            try
            {
                if (listWeighingRecordModels.Count > 0)
                {
                    RunWorkerCompletedEventHandler RunWorkerCompletedEventHandler = null;

                    using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                    {
                        backgroundWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                        {
                            while (true)
                            {
                                // Writes wait while databaseExceptionState is not Normal, checking
                                // once a second.
                                if (databaseExceptionState != DatabaseExceptionState.Normal)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                    continue;
                                }

                                try
                                {
                                    // The delegate captures the caller's list object itself, not a
                                    // copy, and passes that same instance on every attempt.
                                    if (_IisServer2.b_Weighingrecord.Add(listWeighingRecordModels) == true)
                                    {
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // After an exception the worker waits one second before trying
                                    // again.
                                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.称量软件错误日志);
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                        };

                        backgroundWorker.RunWorkerCompleted += RunWorkerCompletedEventHandler;
                        backgroundWorker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                //log
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.称量软件错误日志);
            }
        }

        /// <summary>
        /// 添加当前称量到表里
        /// </summary>
        /// <param name="weighingRecordModel">称量数据</param>
        protected void AddWeighingRealTimeValue(WeighingRecordModel weighingRecordModel)
        {
            // Writes one real-time weighing value on a background thread in a single attempt. It
            // neither waits for databaseExceptionState nor retries.
            try
            {
                RunWorkerCompletedEventHandler RunWorkerCompletedEventHandler = null;

                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        // An exception thrown here is captured by the BackgroundWorker for its
                        // RunWorkerCompleted event and does not reach the surrounding catch, which
                        // only sees setup failures.
                        _IisServer2.b_Weighingrealtime.Add(weighingRecordModel);
                    };

                    backgroundWorker.RunWorkerCompleted += RunWorkerCompletedEventHandler;
                    backgroundWorker.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {
                //log
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.称量软件错误日志);
            }
        }
        /// <summary>
        /// 添加复称到数据表
        /// </summary>
        /// <param name="listWeighingRecheckRecordModels">称量记录</param>
        private void AddWeighingRecheckRecord(List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels)
        {
            // For recheck records, nothing happens when the list is empty. Otherwise the list is
            // written with one add call on a background thread, repeated until it returns true.
            try
            {
                if (listWeighingRecheckRecordModels.Count > 0)
                {
                    RunWorkerCompletedEventHandler RunWorkerCompletedEventHandler = null;

                    using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                    {
                        backgroundWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                        {
                            while (true)
                            {
                                // While the database state is not Normal the write waits, checking
                                // again every second.
                                if (databaseExceptionState != DatabaseExceptionState.Normal)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                    continue;
                                }

                                try
                                {
                                    // The delegate captures the caller's list object, so every
                                    // attempt sends the same instance.
                                    if (_IisServer2.b_Weighingrecheckrecord.add(listWeighingRecheckRecordModels))
                                    {
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception is logged, then the worker waits one second
                                    // before the next attempt.
                                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.称量软件错误日志);
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                        };

                        backgroundWorker.RunWorkerCompleted += RunWorkerCompletedEventHandler;
                        backgroundWorker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                //log
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.称量软件错误日志);
            }
        }

        /// <summary>
        /// 获取物料库存
        /// </summary>
        private void GetMaterialStock()
        {
            // Refreshes materialStockNotify from GetMaterialStock on a background thread. The
            // method returns before any value is set.
            try
            {
                RunWorkerCompletedEventHandler RunWorkerCompletedEventHandler = null;

                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                        {
                            try
                            {
                                // Dispose is called on the notification before the query runs, and
                                // its slots are then filled in row order. An exception partway
                                // through leaves the remaining slots unfilled by this call.
                                RealTimeValue.materialStockNotify.Dispose();
                                DataSet ds = b_MaterialAndTanks.GetMaterialStock();
                                // Only the first three rows are used, filling slots 1 to 3 in row
                                // order. Further rows are ignored, and with fewer rows the
                                // remaining slots are not set here.
                                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                {
                                    switch (i)
                                    {
                                        case 0:
                                            RealTimeValue.materialStockNotify.BucketNo1 = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                            // MaterialStock is parsed as a double with the current
                                            // culture and turned back into a string, which
                                            // normalises formatting; under a dot-decimal culture,
                                            // "12.50" becomes "12.5". An empty or non-numeric
                                            // value throws and ends the refresh.
                                            RealTimeValue.materialStockNotify.MaterialStock1 = Double.Parse(ds.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                            break;
                                        case 1:
                                            RealTimeValue.materialStockNotify.BucketNo2 = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                            RealTimeValue.materialStockNotify.MaterialStock2 = Double.Parse(ds.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                            break;
                                        case 2:
                                            RealTimeValue.materialStockNotify.BucketNo3 = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                            RealTimeValue.materialStockNotify.MaterialStock3 = Double.Parse(ds.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                            break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Failures here are logged under the business log type, not the
                                // error log type used by the other methods.
                                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.称量软件业务日志);
                            }
                        };

                    backgroundWorker.RunWorkerCompleted += RunWorkerCompletedEventHandler;
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                //log
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.称量软件错误日志);
            }
        }
    }
}
