/*
 * Runs the machine control's database jobs on BackgroundWorker threads and steps the mixer through
 * its process recipe. Every job method follows the same pattern: it builds a worker, subscribes a
 * DoWork body and a completion handler that disposes the worker, then starts it, so the caller
 * returns at once. The process chain begins in OnMixerProcessRun. UpdateCurrentProcessStep picks
 * the next pending step of CurrentProcessWorkOrder.listProcessConfigModels, marks it Running and
 * copies it into MixerRealTimeValueNotify.CurrentProcessConfig. OnMixerProcessRunComplete then
 * dispatches on that copy's ProcessType, and OnUpdateProcessStateAndNextProcess completes the step
 * and loops back until every step is Complete. ShowProcess mirrors the pending steps into three
 * display slots after each state change.
 */
using DeviceService.Device;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.Models;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using AutoScale.BLL;
using Common;
using OPC.AutoWeighingSystem.Business.Common;
using AutoScale.Model;


namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    #region 设备对象
    /// <summary>
    /// Custom Template！
    /// </summary>
    public partial class CustomTemplateEx : Control
    {
        /// <summary>
        /// 机台工单清空操作
        /// </summary>
        private void UpdateWorkOrderResetState()
        {
            // The outer catch only sees failures while creating or starting the worker; exceptions
            // raised inside DoWork happen on another thread and are caught by the inner handler
            // instead.
            try
            {
                using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
                {
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                    {
                        try
                        {
                            // A freshly constructed WorkOrderModel with default property values is
                            // passed to the reset call, which runs on a thread-pool thread.
                            b_WorkOrder.UpdateWorkOrderResetState(new AutoScale.Model.WorkOrderModel());
                        }
                        catch (Exception error)
                        {
                            // The completion handler never reads args.Error, so this log entry
                            // under the machine log type is the only record of a failed reset.
                            Log.GetIns().WriteErrorLog(error, Log.LogType.机台日志);
                        }
                    });
                    // Disposal is tied to completion so the worker object is released once its
                    // background run has finished.
                    backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((object send, System.ComponentModel.RunWorkerCompletedEventArgs args) =>
                    {
                        backgroundWorker.Dispose();
                    });
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }


        /// <summary>
        /// 批次提交数据库
        /// </summary>
        protected void AddWeighingRecord(List<WeighingRecordModel> listWeighingRecordModels)
        {
            try
            {
                // An empty list returns without starting a worker; a null list throws on Count and
                // is logged by the catch below.
                if (listWeighingRecordModels.Count > 0)
                {
                    using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
                    {
                        // The DoWork body receives the list through the closure, so callers should
                        // not mutate the list after handing it over.
                        backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                        {

                        });
                        backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((object send, System.ComponentModel.RunWorkerCompletedEventArgs args) =>
                        {
                            backgroundWorker.Dispose();
                        });
                        backgroundWorker.RunWorkerAsync();
                    }
                }
                else
                {
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }



        /// <summary>
        /// 1次复产提交数据库
        /// </summary>
        private void AddWeighingRecheckRecord(List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels)
        {
            try
            {
                // Same guard as the batch record method: no worker is started for an empty list,
                // and a null list ends in the module log.
                if (listWeighingRecheckRecordModels.Count > 0)
                {
                    using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
                    {
                        backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                        {

                        });
                        backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((object send, System.ComponentModel.RunWorkerCompletedEventArgs args) =>
                        {
                            backgroundWorker.Dispose();
                        });
                        backgroundWorker.RunWorkerAsync();
                    }
                }
                else
                {
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }

        /// <summary>
        /// 称量数据实时提交数据库
        /// </summary>
        protected void AddWeighingRealTimeValue(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                // No null check is made on weighingRecordModel before the worker starts, unlike
                // the rubber variant below.
                using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
                {
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                    {

                    });
                    backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((object send, System.ComponentModel.RunWorkerCompletedEventArgs args) =>
                    {
                        backgroundWorker.Dispose();
                    });
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }

        /// <summary>
        /// 称量数据实时提交数据库
        /// </summary>
        protected void AddRubberWeighingRealTimeValue(WeighingRecordModel weighingRecordModel)
        {
            try
            {

                // A worker is started only when the record exists, has a rubberCheckModel, has
                // BuckleWeight set and has a Barcode that differs from the empty string; any
                // failed check returns silently.
                if (weighingRecordModel != null)
                {
                    if (weighingRecordModel.rubberCheckModel != null)
                    {
                        // 扣重
                        if (weighingRecordModel.rubberCheckModel.BuckleWeight)
                        {
                            // 生产配方条码
                            if (weighingRecordModel.Barcode != "")
                            {
                                using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
                                {
                                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                                    {

                                    });
                                    backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((object send, System.ComponentModel.RunWorkerCompletedEventArgs args) =>
                                    {
                                        backgroundWorker.Dispose();
                                    });
                                    backgroundWorker.RunWorkerAsync();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }

        /// <summary>
        /// 机台报警异常情况记录
        /// </summary>
        /// <param name="AlarmModel"></param>
        private void AddMachineAlarm(AlarmModel AlarmModel)
        {
            try
            {
                // Alarm failures are logged under the machine log type rather than the module log
                // type used by the other record methods.
                using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
                {
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                    {

                    });
                    backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((object send, System.ComponentModel.RunWorkerCompletedEventArgs args) =>
                    {
                        backgroundWorker.Dispose();

                    });
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.机台日志);
            }
        }


        /// <summary>
        /// 胶料车辆关联数据，保存数据用于车辆小票查询
        /// </summary>
        protected void AddRubberValue(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                // The record reaches the worker through the closure, so the same instance must
                // stay unchanged until the job has run.
                using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
                {
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                    {

                    });
                    backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((object send, System.ComponentModel.RunWorkerCompletedEventArgs args) =>
                    {
                        backgroundWorker.Dispose();
                    });
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }

        /// <summary>
        /// 更新配方完成信息
        /// </summary>
        protected void AddWorkOrderCompletion(AutoScale.Model.AWS.WorkOrderCompletionModel workOrderCompletionModel)
        {
            try
            {
                using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
                {
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                    {

                    });
                    backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((object send, System.ComponentModel.RunWorkerCompletedEventArgs args) =>
                    {
                        backgroundWorker.Dispose();
                    });
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }

        /// <summary>
        /// 物料剩余量
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <param name="bucketsModel"></param>
        private void GetMaterialQty(SystemEnum.ScaleType ScaleType, BucketsModel bucketsModel)
        {
            try
            {
                // Both material-quantity methods take the scale type and bucket model only through
                // the closure of the worker body.
                using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
                {
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                    {

                    });
                    backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((object send, System.ComponentModel.RunWorkerCompletedEventArgs args) =>
                    {
                        backgroundWorker.Dispose();
                    });
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }

        /// <summary>
        /// 物料剩余量
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <param name="bucketsModel"></param>
        private void GetOldMaterialQty(SystemEnum.ScaleType ScaleType, BucketsModel bucketsModel)
        {
            try
            {
                using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
                {
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                    {

                    });
                    backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((object send, System.ComponentModel.RunWorkerCompletedEventArgs args) =>
                    {
                        backgroundWorker.Dispose();
                    });
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }


        /// <summary>
        /// 获取消耗的剩余物料量
        /// </summary>
        public void GetMaterialStock()
        {
            try
            {
                // The stock query runs off the calling thread, so MaterialStockNotify is written
                // from the worker thread, not from the thread that called this method.
                using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
                {
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                    {
                        try
                        {
                            // This call on the shared notify object runs before the query, so it
                            // takes effect even when the query later throws.
                            MaterialStockNotify.Dispose();
                            // Only the first table of the returned DataSet is read, and it must
                            // have BucketNo and MaterialStock columns.
                            System.Data.DataSet dataSet = b_MaterialAndTanks.GetMaterialStock();
                            // Rows map by position to the three notify slots; a fourth or later
                            // row is ignored, and with fewer rows the later slots are not written.
                            // Example: rows (A, "12.50") and (B, "3") give BucketNo1 = A,
                            // MaterialStock1 = "12.5", BucketNo2 = B, MaterialStock2 = "3", and
                            // slot 3 is untouched.
                            for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                            {
                                switch (i)
                                {
                                    case 0:
                                        MaterialStockNotify.BucketNo1 = dataSet.Tables[0].Rows[i]["BucketNo"].ToString();
                                        // The value goes through double.Parse and back to text,
                                        // which normalises its format under the current culture; a
                                        // non-numeric or empty cell throws FormatException,
                                        // leaving the earlier slots already set.
                                        MaterialStockNotify.MaterialStock1 = double.Parse(dataSet.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                        break;
                                    case 1:
                                        MaterialStockNotify.BucketNo2 = dataSet.Tables[0].Rows[i]["BucketNo"].ToString();
                                        MaterialStockNotify.MaterialStock2 = double.Parse(dataSet.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                        break;
                                    case 2:
                                        MaterialStockNotify.BucketNo3 = dataSet.Tables[0].Rows[i]["BucketNo"].ToString();
                                        MaterialStockNotify.MaterialStock3 = double.Parse(dataSet.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                        break;
                                }
                            }
                        }
                        catch (Exception error)
                        {
                            // A parse or query failure stops the loop at that row and is logged;
                            // the completion handler does not look at the outcome.
                            Log.GetIns().WriteErrorLog(error, Log.LogType.机台日志);
                        }
                    });
                    backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((object send, System.ComponentModel.RunWorkerCompletedEventArgs args) =>
                    {
                        backgroundWorker.Dispose();
                    });
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }


        /// <summary>
        /// One start button whose action depends on runningState: IDLE starts a run, Ready resets
        /// the PC control, RUNNING pauses, Pause resumes, and MANUAL, Error and any other state do
        /// nothing.
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (runningState)
                {
                    case SystemEnum.RunningState.IDLE:
                        {
                            // A StressShortage alarm blocks starting from IDLE with no message or
                            // log entry.
                            if (AlarmNotify.StressShortage)
                            {
                                return;
                            }
                            // The rl delegate is called with null and must return true before work
                            // orders are loaded; if rl is unassigned the click is ignored.
                            if (rl != null)
                            {
                                bool flag = this.rl(null);
                                if (flag)
                                {
                                    // The list is cleared first so that the count checked below
                                    // reflects only orders loaded by GetWorkOrder for strLineNo.
                                    this.listWorkOrders.Clear();
                                    this.GetWorkOrder(this.strLineNo);
                                    if (this.listWorkOrders.Count > 0)
                                    {
                                        // PCReady(true) is sent only when at least one work order
                                        // was loaded; an empty result leaves the state at IDLE
                                        // without a message.
                                        this.PCReady(true);
                                    }
                                }
                            }
                            break;
                        }
                    case SystemEnum.RunningState.Ready:
                        {
                            this.PCControlReset(true);
                            break;
                        }
                    case SystemEnum.RunningState.RUNNING:
                        {
                            // Pause(true) and Pause(false) share one method, and the current state
                            // decides which direction is sent.
                            this.Pause(true);
                            break;
                        }
                    case SystemEnum.RunningState.Pause:
                        {
                            this.Pause(false);
                            break;
                        }
                    case SystemEnum.RunningState.MANUAL:
                        {
                            break;
                        }
                    case SystemEnum.RunningState.Error:
                        {
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }


        /// <summary>
        /// 执行工艺过程->启动工艺
        /// </summary>
        protected void OnMixerProcessRun()
        {
            try
            {
                // The chain goes on only when a Default step was found and set to Running; with an
                // empty list or all steps already done, nothing is logged or dispatched.
                if (UpdateCurrentProcessStep())
                {
                    // arrLog is a shared field, replaced with a new list before each log write so
                    // that earlier messages are not written again.
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("当前工艺开始，工艺批次{0}", CurrentProcessWorkOrder.CurrentBatch));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.机台执行工序, "process");
                    // This must follow UpdateCurrentProcessStep, because the dispatch reads the
                    // ProcessType that call copied into CurrentProcessConfig.
                    OnMixerProcessRunComplete();
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }

        /// <summary>
        /// 设备工艺进程 -> 根据工艺类型判断处理事件
        /// </summary>
        private void OnMixerProcessRunComplete()
        {
            try
            {
                // Default and any type not listed end the chain here, so the step stays Running
                // until something else completes it. The mixing-group types complete at once and
                // advance, so consecutive steps of those types run in one synchronous call chain.
                // Example: SN1 Mixing, SN2 TopRamUp, SN3 DischargingRubber completes SN1 and SN2
                // and leaves SN3 Running with its discharge handler called.
                switch (MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType)
                {
                    case SystemEnum.ProcessTypeEnum.Default:
                        break;
                    case SystemEnum.ProcessTypeEnum.DischargingRubber:
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("胶料工艺执行中，开始执行胶料排料动作");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.机台执行工序, "process");
                            // Rubber discharge steps are not completed here;
                            // OnDischargingRubberProcessRunComplete takes over the step.
                            OnDischargingRubberProcessRunComplete();
                        }
                        break;
                    // Main and float discharge share one handler and one log message.
                    case SystemEnum.ProcessTypeEnum.Discharging_Main:
                    case SystemEnum.ProcessTypeEnum.Discharging_Float:
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("主磅工艺执行中，开始执行主磅排料动作");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.机台执行工序, "process");
                            OnDischargingMainProcessRunComplete();
                        }
                        break;
                    case SystemEnum.ProcessTypeEnum.Plastication:
                    case SystemEnum.ProcessTypeEnum.Mixing:
                    case SystemEnum.ProcessTypeEnum.TurningOverAndMixing:
                    case SystemEnum.ProcessTypeEnum.CleanUp:
                    case SystemEnum.ProcessTypeEnum.TopRamUp:
                    case SystemEnum.ProcessTypeEnum.TopRamFloat:
                    case SystemEnum.ProcessTypeEnum.Discharge:
                        {
                            // These types need no separate action at this point, so they are
                            // marked Complete straight away and the next step is started.
                            OnUpdateProcessStateAndNextProcess();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }




        /// <summary>
        /// 读取  工艺配置  集合  第一个节点  往后操作   将  工艺状态  设置成  运行中  
        /// </summary>
        /// <returns></returns>
        protected bool UpdateCurrentProcessStep()
        {
            bool flag = false;
            try
            {
                if (CurrentProcessWorkOrder.listProcessConfigModels != null && CurrentProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    // Steps are sorted by SN and the first one still in Default state is taken;
                    // OrderBy is stable, so steps with equal SN keep their list order.
                    ProcessConfigModel processConfigModel = CurrentProcessWorkOrder.listProcessConfigModels.OrderBy((ProcessConfigModel sn) => sn.SN).Where((ProcessConfigModel ps) => ps.ProcessStepState == SystemEnum.ProcessStepStateEnum.Default).FirstOrDefault();

                    if (processConfigModel != null)
                    {
                        // Setting Running here means the next call skips this step and lets
                        // UpdateCurrentProcessComplete find it later.
                        processConfigModel.ProcessStepState = SystemEnum.ProcessStepStateEnum.Running;

                        // The fields are copied into the existing CurrentProcessConfig instance
                        // rather than replacing it, so any holder of that instance sees the new
                        // values.
                        MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType = processConfigModel.ProcessType;
                        MixerRealTimeValueNotify.CurrentProcessConfig.Condition = processConfigModel.Condition;
                        MixerRealTimeValueNotify.CurrentProcessConfig.ConfigCode = processConfigModel.ConfigCode;
                        MixerRealTimeValueNotify.CurrentProcessConfig.DownTime = processConfigModel.DownTime;
                        MixerRealTimeValueNotify.CurrentProcessConfig.MixingTime = processConfigModel.MixingTime;
                        MixerRealTimeValueNotify.CurrentProcessConfig.Pressure = processConfigModel.Pressure;
                        // ProcessExecute is not copied from the step; it is always reset to
                        // ProcessContinue for each new step.
                        MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute = SystemEnum.ProcessExecute.ProcessContinue;
                        MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage = processConfigModel.ProcessMassage;
                        MixerRealTimeValueNotify.CurrentProcessConfig.ProcessStepState = processConfigModel.ProcessStepState;
                        MixerRealTimeValueNotify.CurrentProcessConfig.SN = processConfigModel.SN;
                        MixerRealTimeValueNotify.CurrentProcessConfig.Speed = processConfigModel.Speed;
                        MixerRealTimeValueNotify.CurrentProcessConfig.StepNo = processConfigModel.StepNo;
                        MixerRealTimeValueNotify.CurrentProcessConfig.Temperature = processConfigModel.Temperature;
                        MixerRealTimeValueNotify.CurrentProcessConfig.TippingBucketTime = processConfigModel.TippingBucketTime;
                        MixerRealTimeValueNotify.CurrentProcessConfig.Type = processConfigModel.Type;
                        MixerRealTimeValueNotify.CurrentProcessConfig.UpTime = processConfigModel.UpTime;
                        MixerRealTimeValueNotify.CurrentProcessConfig.WorkOrderNo = processConfigModel.WorkOrderNo;
                        flag = true;
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    flag = false;
                }
                // The display is refreshed whether or not a step was found, so finishing the last
                // step clears the shown steps.
                ShowProcess();
            }
            catch (Exception error)
            {
                // Any exception, including one from ShowProcess after a step was already set to
                // Running, makes the method report false.
                flag = false;
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
            return flag;

        }

        /// <summary>
        /// 显示 工艺号
        /// </summary>
        protected void ShowProcess()
        {
            try
            {

                // All three slots are reset before refilling, so a slot with no pending step to
                // show keeps only what this reset leaves.
                TopProcessConfig.Dispose();
                CenterProcessConfig.Dispose();
                BottomProcessConfig.Dispose();


                if (CurrentProcessWorkOrder.listProcessConfigModels != null && CurrentProcessWorkOrder.listProcessConfigModels.Count > 0)
                {

                    int ipos = 1;
                    // The filter keeps Running and Default steps in list order, not SN order, so
                    // the list needs to be stored in SN order for the slots to show the next steps
                    // in sequence.
                    foreach (ProcessConfigModel processConfigModel in from ps in CurrentProcessWorkOrder.listProcessConfigModels
                                                                      where ps.ProcessStepState == SystemEnum.ProcessStepStateEnum.Default || ps.ProcessStepState == SystemEnum.ProcessStepStateEnum.Running
                                                                      select ps)
                    {
                        // The first three matches fill the Top, Center and Bottom slots and any
                        // later ones are ignored. Example: SN1 Complete, SN2 Running, SN3 to SN5
                        // Default gives Top SN2, Center SN3, Bottom SN4, and SN5 is not shown.
                        switch (ipos)
                        {
                            case 1:
                                TopProcessConfig.SN = processConfigModel.SN;
                                TopProcessConfig.ProcessMassage =processConfigModel.ProcessMassage;
                                break;
                            case 2:
                                CenterProcessConfig.SN = processConfigModel.SN;
                                CenterProcessConfig.ProcessMassage = processConfigModel.ProcessMassage;
                                break;
                            case 3:
                                BottomProcessConfig.SN = processConfigModel.SN;
                                BottomProcessConfig.ProcessMassage = processConfigModel.ProcessMassage;
                                break;
                        }
                        ipos++;
                    }
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }

        /// <summary>
        /// 设备工艺进程 -> 更新工艺状态并发出 下一工艺指令
        /// </summary>
        protected void OnUpdateProcessStateAndNextProcess()
        {
            try
            {
                // Completion must come first so that CurrentProcessIsEnd counts this step as done;
                // the returned flag is ignored.
                UpdateCurrentProcessComplete();
                if (CurrentProcessIsEnd())
                {
                    // OnProcessBatchEnd is reached only when every step in the list is Complete.
                    OnProcessBatchEnd();
                }
                else
                {
                    // The next step is chosen and dispatched recursively, so stack depth grows
                    // with the number of consecutive immediately completed steps.
                    if (UpdateCurrentProcessStep())
                    {

                        OnMixerProcessRunComplete();
                    }
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
        }


        /// <summary>
        /// 工艺执行完成
        /// </summary>
        protected bool UpdateCurrentProcessComplete()
        {
            bool flag = false;
            try
            {
                if (CurrentProcessWorkOrder.listProcessConfigModels != null && CurrentProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    // Only the first Running step is completed; steps are never set back to
                    // Default here.
                    ProcessConfigModel processConfigModel = CurrentProcessWorkOrder.listProcessConfigModels.Where((ProcessConfigModel ps) => ps.ProcessStepState == SystemEnum.ProcessStepStateEnum.Running).FirstOrDefault();
                    if (processConfigModel != null)
                    {
                        processConfigModel.ProcessStepState = SystemEnum.ProcessStepStateEnum.Complete;
                        //更新工艺步骤状态
                    }
                    // A non-empty list returns true even when no step was Running, so true does
                    // not prove that a step changed.
                    flag = true;
                }
                else
                {
                    flag = false;
                }
                // The display is refreshed after completion; when the chain goes on,
                // UpdateCurrentProcessStep refreshes it again.
                ShowProcess();
            }
            catch (Exception error)
            {
                flag = false;
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
            return flag;
        }

        /// <summary>
        /// 判断工艺配置Config 是否执行完毕状态
        /// </summary>
        /// <returns></returns>
        protected bool CurrentProcessIsEnd()
        {
            bool flag = false;
            try
            {
                if (CurrentProcessWorkOrder.listProcessConfigModels != null && CurrentProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    if (CurrentProcessWorkOrder.listProcessConfigModels.Where((ProcessConfigModel ps) => ps.ProcessStepState != SystemEnum.ProcessStepStateEnum.Complete) != null)
                    {
                        // The result is true only when the list is non-empty and no step is in a
                        // state other than Complete. Example: three steps all Complete give true,
                        // while one step still Default gives false; a null or empty list gives
                        // false, so a work order with no steps never reaches OnProcessBatchEnd.
                        if (CurrentProcessWorkOrder.listProcessConfigModels.Where((ProcessConfigModel ps) => ps.ProcessStepState != SystemEnum.ProcessStepStateEnum.Complete).Count() == 0)
                        {
                            flag = true;
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception error)
            {
                // A failure is treated as "not finished", which sends the caller down the
                // next-step branch instead of ending the batch.
                flag = false;
                Log.GetIns().WriteErrorLog(error, Log.LogType.模块日志);
            }
            return flag;
        }

    }
    #endregion
}
