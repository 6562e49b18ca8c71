/*
 * Sends weighing, recheck, real-time, rubber, alarm and work-order completion data to the business
 * layer on BackgroundWorker threads, so the UI thread does not wait on the database. It also reads
 * tank quantities and material stock back into the notify models that the screen shows. The start
 * button moves the machine through its running states. A mixing batch runs as the ordered step
 * list on CurrentProcessWorkOrder, and each step's state goes from Default to Running to Complete.
 * UpdateCurrentProcessStep starts the next step by SN, OnMixerProcessRunComplete acts on that
 * step's type, and OnUpdateProcessStateAndNextProcess closes the Running step and then either
 * starts the next one or ends the batch, while ShowProcess copies the open steps into three
 * display slots after each change.
 */
namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    using AutoScale.BLL.AWS;
    using AutoScale.Model;
    using AutoScale.Model.AWS;
    using Business.CustomModel;
    using Business.PropertyUI;
    using Common;
    using Common.PubModule;
    using Common.Resources;
    using Common.Services;
    using Common.SystemManage;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Log = global::Common.Log;
    using static global::Common.Log;
    using static Common.SystemManage.SystemEnum;

    /// <summary>
    /// 自定义称量机模板基类
    /// </summary>
    public partial class CustomTemplate : Control
    {
        /// <summary>
        /// 更新工单称量复位状态
        /// </summary>
        private void UpdateWorkOrderResetState()
        {
            try
            {
                // Each asynchronous helper here has the same shape: the work goes in DoWork,
                // cleanup goes in RunWorkerCompleted, and then RunWorkerAsync starts the worker
                // and returns at once. So the outer catch sees only errors raised while wiring or
                // starting the worker, never errors thrown during the work itself.
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += new DoWorkEventHandler((send, args) =>
                    {
                        try
                        {
                            // The model is newly constructed and this code sets none of its
                            // fields, so the reset is requested with the defaults of
                            // WorkOrderModel. A failure is caught and logged inside the worker, so
                            // args.Error stays null in the completed handler.
                            b_WorkOrder.UpdateWorkOrderResetState(new AutoScale.Model.WorkOrderModel());
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.DATABASE);
                        }
                    });
                    // RunWorkerCompleted is raised on the thread that started the worker when that
                    // thread has a synchronization context, such as the WPF UI thread.
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                    {
                        worker.Dispose();
                    });
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 添写称量记录
        /// </summary>
        /// <param name="listWeighingRecordModels"></param>
        protected void AddWeighingRecord(List<WeighingRecordModel> listWeighingRecordModels)
        {
            try
            {
                // A null list throws on Count inside the try and is logged as a USER error. An
                // empty list starts no worker at all.
                if (listWeighingRecordModels.Count > 0)
                {
                    using (BackgroundWorker worker = new BackgroundWorker())
                    {
                        worker.DoWork += new DoWorkEventHandler((send, args) =>
                        {
                            #region 入库称量记录

                            // The list is read on the worker thread after this method has
                            // returned, so the caller must not add to it or remove from it in the
                            // meantime, or the foreach throws. Records are written one at a time
                            // in list order, and if one write throws, the records after it are not
                            // written.
                            foreach (WeighingRecordModel wm in listWeighingRecordModels)
                            {
                                b_WeighingRecord.AddWeighingRecord(wm);
                            }

                            #endregion
                        });
                        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                        {
                            // BackgroundWorker hands an exception that escapes DoWork to
                            // args.Error instead of throwing it, so this is the only place where
                            // such a database failure gets logged.
                            if (args.Error != null) Log.GetIns().WriteErrorLog(args.Error, LogType.DATABASE);
                            worker.Dispose();
                        });
                        worker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 添加称量复查记录
        /// </summary>
        private void AddWeighingRecheckRecord(List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels)
        {
            try
            {
                // The same rules as in AddWeighingRecord apply: a null list is logged as a USER
                // error, an empty list does nothing, and the first failing insert stops the rest.
                if (listWeighingRecheckRecordModels.Count > 0)
                {
                    using (BackgroundWorker worker = new BackgroundWorker())
                    {
                        worker.DoWork += new DoWorkEventHandler((send, args) =>
                        {
                            #region 入库称量复查记录

                            foreach (WeighingRecheckRecordModel wm in listWeighingRecheckRecordModels)
                            {
                                b_WeighingRecord.AddWeighingRecheckRecord(wm);
                            }

                            #endregion
                        });
                        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                        {
                            if (args.Error != null) Log.GetIns().WriteErrorLog(args.Error, LogType.DATABASE);
                            worker.Dispose();
                        });
                        worker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 添加实时值
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        protected void AddWeighingRealTimeValue(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += new DoWorkEventHandler((send, args) =>
                    {
                        #region 插入实时值表
                        // The model is not checked for null here, and any failure inside the call
                        // comes out through args.Error below.
                        b_WeighingRealTimeValue.AddWeighingRealTimeValue(weighingRecordModel);
                        #endregion
                    });
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                    {
                        if (args.Error != null) Log.GetIns().WriteErrorLog(args.Error, LogType.DATABASE);
                        worker.Dispose();
                    });
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 添加胶料称量实时值
        /// </summary>
        /// <param name="weighingRecordModel">称量记录信息</param>
        protected void AddRubberWeighingRealTimeValue(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                // Nothing is written unless all four guards pass: there is a model, it has a
                // rubber check model, BuckleWeight is set, and the barcode is not empty.
                if (weighingRecordModel == null)
                {
                    return;
                }

                if (weighingRecordModel.rubberCheckModel == null)
                {
                    return;
                }

                if (!weighingRecordModel.rubberCheckModel.BuckleWeight)
                {
                    return;
                }

                // Only the empty string is rejected here. A null Barcode is not equal to "" and so
                // passes this guard.
                if (weighingRecordModel.Barcode == "")
                {
                    return;
                }

                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += new DoWorkEventHandler((send, args) =>
                    {
                        #region 插入实时值表
                        // The real-time value is written before the rubber weighing record. If the
                        // first call throws, the second is skipped and the error is logged from
                        // args.Error.
                        b_WeighingRealTimeValue.AddRubberWeighingRealTimeValue(weighingRecordModel);
                        b_WeighingRecord.AddRubberWeighingRecord(weighingRecordModel);
                        #endregion
                    });
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                    {
                        if (args.Error != null) Log.GetIns().WriteErrorLog(args.Error, LogType.DATABASE);
                        worker.Dispose();
                    });
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 添加报警
        /// </summary>
        /// <param name="AlarmModel"></param>
        private void AddMachineAlarm(AlarmModel AlarmModel)
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += new DoWorkEventHandler((send, args) =>
                    {
                        b_Alarm.AddMachineAlarm(AlarmModel);
                    });
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                    {
                        if (args.Error != null) Log.GetIns().WriteErrorLog(args.Error, LogType.DATABASE);
                        worker.Dispose();
                    });
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // A failure to start this worker is logged under DATABASE, whereas the other
                // writers here log it under USER.
                Log.GetIns().WriteErrorLog(ex, LogType.DATABASE);
            }
        }

        /// <summary>
        /// 记录胶料值 
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        protected void AddRubberValue(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += new DoWorkEventHandler((send, args) =>
                    {
                        #region 插入胶料数据表
                        // The model is passed on unchecked, and a failure shows up in args.Error
                        // below.
                        b_Rubber.AddRubber(weighingRecordModel);
                        #endregion
                    });
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                    {
                        if (args.Error != null) Log.GetIns().WriteErrorLog(args.Error, LogType.DATABASE);
                        worker.Dispose();
                    });
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 添加工单完成实体
        /// </summary>
        /// <param name="workOrderCompletionModel"></param>
        protected void AddWorkOrderCompletion(WorkOrderCompletionModel workOrderCompletionModel)
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += new DoWorkEventHandler((send, args) =>
                    {
                        // The completion model is passed on unchecked, and a failure inside the
                        // call is logged from args.Error below.
                        b_WorkOrder.AddWorkOrderCompletion(workOrderCompletionModel);
                    });
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                    {
                        if (args.Error != null) Log.GetIns().WriteErrorLog(args.Error, LogType.DATABASE);
                        worker.Dispose();
                    });
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 从储罐中获取物料余量,指定大小车类型
        /// </summary>
        /// <param name="ScaleType">大小称量罐</param>
        private void GetMaterialQty(ScaleType ScaleType, BucketsModel bucketsModel)
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += new DoWorkEventHandler((send, args) =>
                    {
                        #region 从BPM判断储罐是否有物料,并取物料余量
                        // Only ScaleType.Main does any work. For any other value the worker starts
                        // and finishes without changing anything.
                        if (ScaleType == ScaleType.Main)
                        {
                            // GetMaterialQty is queried here and again on the next line, so the
                            // quantity and the weight come from two separate reads. The cast to
                            // int truncates toward zero before formatting, so 12.7 becomes 12 and
                            // -0.4 becomes 0.
                            MixerRealTimeValueNotify.Main_TankMaterialQty = ((int)b_MaterialAndTanks.GetMaterialQty(bucketsModel)).ToString(Display.Displayer.GetString("Y0"));
                            // The weight comes from passing the quantity, the bucket's Level and
                            // the unit string to len.GetLen. The result is then truncated to int
                            // and formatted the same way as the quantity.
                            MixerRealTimeValueNotify.Main_TankMaterialWeight = ((int)(len.GetLen(b_MaterialAndTanks.GetMaterialQty(bucketsModel), bucketsModel.Level, Display.Displayer.GetString("unit_kg")))).ToString(Display.Displayer.GetString("Y0"));
                        }
                        #endregion
                    });
                    // This handler does not read args.Error, so an exception from the queries
                    // above ends the work with no log entry and leaves the previous values on
                    // screen.
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                    {
                        worker.Dispose();
                    });
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 从储罐中获取物料余量,指定大小车类型
        /// </summary>
        /// <param name="ScaleType">大小称量罐</param>
        private void GetOldMaterialQty(ScaleType ScaleType, BucketsModel bucketsModel)
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += new DoWorkEventHandler((send, args) =>
                    {
                        #region 从BPM判断储罐是否有物料,并取物料余量
                        if (ScaleType == ScaleType.Main)
                        {
                            // Only the older quantity is refreshed here, truncated and formatted
                            // like the current quantity in GetMaterialQty. Errors are not logged,
                            // for the same reason as there.
                            MixerRealTimeValueNotify.Main_OldTankMaterialQty = ((int)b_MaterialAndTanks.GetOldMaterialQty(bucketsModel)).ToString(Display.Displayer.GetString("Y0"));
                        }
                        #endregion
                    });
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                    {
                        worker.Dispose();
                    });
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 获取物料库存，异步操作
        /// </summary>
        public void GetMaterialStock()
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += new DoWorkEventHandler((send, args) =>
                    {
                        try
                        {
                            //--重置物料库存累计UI
                            MaterialStockNotify.Dispose();
                            //--取得物料库存累计数据
                            DataSet ds = b_MaterialAndTanks.GetMaterialStock();
                            // Only the first table of the result is read. Rows fill the three
                            // fixed slots by position: row 0 goes to slot 1, row 1 to slot 2 and
                            // row 2 to slot 3. A fourth row and any after it are ignored, and with
                            // fewer than three rows the unused slots keep the values set by the
                            // reset.
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                switch (i)
                                {
                                    case 0:
                                        MaterialStockNotify.BucketNo1 = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                        // Parsing to double and printing it back normalises the
                                        // text, so "12.50" becomes "12.5", and both steps use the
                                        // current culture. A value that does not parse, such as an
                                        // empty field, throws and stops the loop, leaving earlier
                                        // slots filled and later ones reset.
                                        MaterialStockNotify.MaterialStock1 = double.Parse(ds.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                        break;
                                    case 1:
                                        MaterialStockNotify.BucketNo2 = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                        MaterialStockNotify.MaterialStock2 = double.Parse(ds.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                        break;
                                    case 2:
                                        MaterialStockNotify.BucketNo3 = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                        MaterialStockNotify.MaterialStock3 = double.Parse(ds.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are caught inside DoWork here, so args.Error is never set for
                            // them and the completed handler only has to dispose the worker.
                            Log.GetIns().WriteErrorLog(ex, LogType.DATABASE);
                        }
                    });
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                    {
                        worker.Dispose();
                    });
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 控制按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // One button steps the state machine. From IDLE it loads work orders, from Ready
                // it resets PC control, from RUNNING it pauses, and from Pause it resumes. In
                // MANUAL or Error it does nothing.
                switch (runningState)
                {
                    case RunningState.IDLE:
                        // While the StressShortage alarm is active, the click is ignored and no
                        // work order is loaded.
                        if (AlarmNotify.StressShortage)
                        {
                            return;
                        }
                        // Clearing the list first means the count below reflects only what
                        // GetWorkOrder leaves in it for strLineNo, not orders left over from an
                        // earlier click.
                        listWorkOrders.Clear();
                        GetWorkOrder(strLineNo);
                        if (listWorkOrders.Count > 0)
                        {
                            // PCReady is called only when at least one work order is in the list.
                            // Otherwise the state stays as it was.
                            PCReady(true);
                        }
                        break;
                    case RunningState.Ready:
                        PCControlReset(true);
                        break;
                    case RunningState.RUNNING:
                        Pause(true);
                        break;
                    case RunningState.Pause:
                        Pause(false);
                        break;
                    case RunningState.MANUAL:
                        break;
                    case RunningState.Error:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 开始工艺及工艺开始成功，开始采集实时值
        /// </summary>
        protected void OnMixerProcessRun()
        {
            try
            {
                // The step starts only when UpdateCurrentProcessStep found a Default step and
                // marked it Running. With no steps, or none left, nothing is logged or dispatched.
                if (UpdateCurrentProcessStep())
                {
                    arrLog = new ArrayList();
                    // arrLog is a shared field, and it is replaced rather than appended to before
                    // each log write.
                    arrLog.Add(string.Format("当前工艺开始，工艺批次{0}", CurrentProcessWorkOrder.CurrentBatch));
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.MACHINE, "process");
                    OnMixerProcessRunComplete();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 工艺成功运行，开始后续操作流程
        /// </summary>
        private void OnMixerProcessRunComplete()
        {
            try
            {
                // CurrentProcessConfig.ProcessType was filled by UpdateCurrentProcessStep, so this
                // method must run after a step has been started there.
                switch (MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType)
                {
                    // A step of type Default stays Running, because nothing in this method
                    // completes it.
                    case ProcessTypeEnum.Default:

                        break;
                    case ProcessTypeEnum.DischargingRubber:
                        arrLog = new ArrayList();
                        arrLog.Add("胶料工艺执行中，开始执行胶料排料动作");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.MACHINE, "process");
                        // The rubber discharge step is handed to its own handler and is still
                        // Running when this method returns.
                        OnDischargingRubberProcessRunComplete();
                        break;
                    case ProcessTypeEnum.Discharging_Main:
                    case ProcessTypeEnum.Discharging_Float:
                        arrLog = new ArrayList();
                        arrLog.Add("主磅工艺执行中，开始执行主磅排料动作");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.MACHINE, "process");
                        // Both main and float discharge steps go to the same handler and are still
                        // Running when this method returns.
                        OnDischargingMainProcessRunComplete();
                        break;
                    case ProcessTypeEnum.Plastication:
                    case ProcessTypeEnum.Mixing:
                    case ProcessTypeEnum.TurningOverAndMixing:
                    case ProcessTypeEnum.CleanUp:
                    case ProcessTypeEnum.TopRamUp:
                    case ProcessTypeEnum.TopRamFloat:
                    case ProcessTypeEnum.Discharge:
                        // These seven types are completed at once and the next step is started,
                        // which calls back into this method, so a run of such steps is worked
                        // through in one call chain. For example, with SN 1 Mixing, SN 2 CleanUp
                        // and SN 3 Discharging_Main, steps 1 and 2 are marked Complete at once and
                        // step 3 is left Running with OnDischargingMainProcessRunComplete.
                        OnUpdateProcessStateAndNextProcess();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 获取当前工艺步骤
        /// </summary>
        /// <returns></returns>
        protected bool UpdateCurrentProcessStep()
        {
            bool blnResult = false;
            try
            {
                if (CurrentProcessWorkOrder.listProcessConfigModels != null && CurrentProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    // The step is chosen by lowest SN among those still Default, so Running and
                    // Complete steps are skipped. With SN 1 Complete and SN 2 and 3 Default, step
                    // 2 is picked. A step that is already Running stays Running, and
                    // OnUpdateProcessStateAndNextProcess closes it with
                    // UpdateCurrentProcessComplete before calling here.
                    var model = CurrentProcessWorkOrder.listProcessConfigModels.OrderBy(sn => sn.SN).Where(ps => ps.ProcessStepState == ProcessStepStateEnum.Default).FirstOrDefault();
                    if (model != null)
                    {
                        model.ProcessStepState = ProcessStepStateEnum.Running;

                        #region 加载配置信息到实时值Model
                        MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType = model.ProcessType;
                        MixerRealTimeValueNotify.CurrentProcessConfig.Condition = model.Condition;
                        MixerRealTimeValueNotify.CurrentProcessConfig.ConfigCode = model.ConfigCode;
                        MixerRealTimeValueNotify.CurrentProcessConfig.DownTime = model.DownTime;
                        MixerRealTimeValueNotify.CurrentProcessConfig.MixingTime = model.MixingTime;
                        MixerRealTimeValueNotify.CurrentProcessConfig.Pressure = model.Pressure;
                        // ProcessExecute is not copied from the step. It is set to ProcessContinue
                        // every time a step starts.
                        MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute = ProcessExecute.ProcessContinue;
                        MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage = model.ProcessMassage;
                        // This copies the state after it was set to Running above, so the live
                        // config always shows Running for a step that has just started.
                        MixerRealTimeValueNotify.CurrentProcessConfig.ProcessStepState = model.ProcessStepState;
                        MixerRealTimeValueNotify.CurrentProcessConfig.SN = model.SN;
                        MixerRealTimeValueNotify.CurrentProcessConfig.Speed = model.Speed;
                        MixerRealTimeValueNotify.CurrentProcessConfig.StepNo = model.StepNo;
                        MixerRealTimeValueNotify.CurrentProcessConfig.Temperature = model.Temperature;
                        MixerRealTimeValueNotify.CurrentProcessConfig.TippingBucketTime = model.TippingBucketTime;
                        MixerRealTimeValueNotify.CurrentProcessConfig.Type = model.Type;
                        MixerRealTimeValueNotify.CurrentProcessConfig.UpTime = model.UpTime;
                        MixerRealTimeValueNotify.CurrentProcessConfig.WorkOrderNo = model.WorkOrderNo;

                        #endregion

                        blnResult = true;
                    }
                    else
                    {
                        blnResult = false;
                    }
                }
                else
                {
                    blnResult = false;
                }
                // The display is refreshed whether or not a step was found, but not when an
                // exception is thrown before this point.
                ShowProcess();
            }
            catch (Exception ex)
            {
                // Any exception returns false, so callers treat it as having no step to run.
                blnResult = false;
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
            return blnResult;
        }

        /// <summary>
        /// 展示工艺
        /// </summary>
        protected void ShowProcess()
        {
            try
            {
                // All three slots are reset first, so a slot with no matching step ends up empty
                // instead of still showing an earlier step.
                TopProcessConfig.Dispose();
                CenterProcessConfig.Dispose();
                BottomProcessConfig.Dispose();
                if (CurrentProcessWorkOrder.listProcessConfigModels != null && CurrentProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    int i = 1;
                    // Open steps are taken in the list's stored order, with no sort by SN, and
                    // only the first three are shown. For example, states Complete, Running,
                    // Default, Default, Default for SN 1 to 5 give Top = 2, Center = 3 and Bottom
                    // = 4, and step 5 is not shown.
                    foreach (var model in CurrentProcessWorkOrder.listProcessConfigModels.Where(ps => ps.ProcessStepState == ProcessStepStateEnum.Default || ps.ProcessStepState == ProcessStepStateEnum.Running))
                    {
                        switch (i)
                        {
                            case 1:
                                TopProcessConfig.SN = model.SN;
                                TopProcessConfig.ProcessMassage = model.ProcessMassage;
                                break;
                            case 2:
                                CenterProcessConfig.SN = model.SN;
                                CenterProcessConfig.ProcessMassage = model.ProcessMassage;
                                break;
                            case 3:
                                BottomProcessConfig.SN = model.SN;
                                BottomProcessConfig.ProcessMassage = model.ProcessMassage;
                                break;
                            default:
                                break;
                        }
                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 更新工艺步骤状态
        /// </summary>
        protected void OnUpdateProcessStateAndNextProcess()
        {
            try
            {
                // The return value is not used, and the end check below decides what happens next.
                UpdateCurrentProcessComplete();

                // A null or empty step list counts as not ended here. UpdateCurrentProcessStep
                // then finds no step, so nothing further happens.
                if (CurrentProcessIsEnd())
                {
                    OnProcessBatchEnd();
                }
                else
                {
                    // When a step is started, OnMixerProcessRunComplete may call back into this
                    // method, and that is how a chain of steps completed at once moves forward.
                    if (UpdateCurrentProcessStep())
                    {
                        OnMixerProcessRunComplete();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
        }

        /// <summary>
        /// 更新当前工艺步骤为已完成
        /// </summary>
        /// <returns></returns>
        protected bool UpdateCurrentProcessComplete()
        {
            bool blnResult = false;
            try
            {
                if (CurrentProcessWorkOrder.listProcessConfigModels != null && CurrentProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    // Only the first Running step in list order is completed. If none is Running,
                    // nothing changes.
                    var model = CurrentProcessWorkOrder.listProcessConfigModels.Where(ps => ps.ProcessStepState == ProcessStepStateEnum.Running).FirstOrDefault();
                    if (model != null)
                    {
                        model.ProcessStepState = ProcessStepStateEnum.Complete;
                    }
                    // True only means that the list has steps. It is also returned when no Running
                    // step was found.
                    blnResult = true;
                }
                else
                {
                    blnResult = false;
                }
                ShowProcess();
            }
            catch (Exception ex)
            {
                blnResult = false;
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
            return blnResult;
        }

        /// <summary>
        /// 判断当前工艺是否是最后一道工艺
        /// </summary>
        /// <returns></returns>
        protected bool CurrentProcessIsEnd()
        {
            bool blnResult = false;
            try
            {
                if (CurrentProcessWorkOrder.listProcessConfigModels != null && CurrentProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    // Enumerable.Where returns a sequence, not null, so the outcome depends only
                    // on the count below.
                    if (CurrentProcessWorkOrder.listProcessConfigModels.Where(ps => ps.ProcessStepState != ProcessStepStateEnum.Complete) != null)
                    {
                        // The batch has reached its end only when every step is Complete. Three
                        // Complete steps give true, while two Complete steps and one Running step
                        // give false.
                        if (CurrentProcessWorkOrder.listProcessConfigModels.Where(ps => ps.ProcessStepState != ProcessStepStateEnum.Complete).Count() == 0)
                        {
                            blnResult = true;
                        }
                        else
                        {
                            blnResult = false;
                        }
                    }
                    else
                    {
                        blnResult = false;
                    }
                }
                else
                {
                    blnResult = false;
                }
            }
            catch (Exception ex)
            {
                blnResult = false;
                Log.GetIns().WriteErrorLog(ex, LogType.USER);
            }
            return blnResult;
        }

    }
}
