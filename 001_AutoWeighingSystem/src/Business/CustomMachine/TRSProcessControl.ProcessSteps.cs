/*
 * Steps the mixer through the current work order's recipe using shared state in
 * SystemClass.RealTimeValue.processNotify. Each entry of listWorkOrderProcessDetails moves from
 * Qued to Procee_ (being run) to Procee (done), and the running one is copied into CurrentProcess
 * before mixerStation.WriteProcess sends it. When no step is left queued or running, ProcessEndRun
 * is requested, and MixerProcessEnd either records the batch and starts the next one or closes the
 * work order and returns to IDLE. Skip and cancel are accepted only in MixerControlMode. Cancel
 * sets isMixerPasuse so that the reset chain ends with ProcessEndRun, while step types start and
 * stop the batch and mixing timers.
 */
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.CustomData;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.Scales;
using AutoWeighingSystem.Business.WindowsForm;
using Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 工艺计量控制项目
    /// </summary>
   public partial class TRSProcessControl:CustomTemplate
    {
        #region 暂停工艺完成运行

        /// <summary>
        /// 跳过工艺
        /// </summary>
        private bool mixerPasuse_ProcessSkip(object EventArgs)
        {
            // Only accepted while MixerControlMode is true; otherwise false is returned with no
            // log. Skip leaves isMixerPasuse unchanged, so it does not by itself arm the
            // ProcessEndRun branch in mixerStation_ProcessResetComplete.
            try
            {
                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {

                    ArrayList Excutelogs = new ArrayList();
                    Excutelogs.Add("密炼机工艺取消");
                    Log.GetIns().WriteReadmeLog(Excutelogs, Log.LogType.Debug, "process");

                    // The skip mark is written to CurrentProcess even when mixerStation is null,
                    // and true is still returned in that case.
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = ProcessExecute.ProcessSkip;
                    if (mixerStation != null)
                    {
                        // The return value reflects only the mode check, not whether the mixer
                        // acted on ProcessCancelRun.
                        mixerStation.ProcessCancelRun();
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from ProcessCancelRun, is logged and reported to
                // the caller as false.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                return false;
            }
        }
        /// <summary>
        /// 取消工艺
        /// </summary>
        private bool mixerPasuse_ProcessCancel(object EventArgs)
        {
            try
            {
                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    // Set before the reset chain starts so that mixerStation_ProcessResetComplete
                    // knows the reset follows a cancel and requests ProcessEndRun. It is set even
                    // when mixerStation is null, which leaves it armed for the next reset
                    // completion.
                    isMixerPasuse = true;
                    ArrayList Excutelogs = new ArrayList();
                    Excutelogs.Add("密炼机工艺取消，密炼机复归");
                    Log.GetIns().WriteReadmeLog(Excutelogs, Log.LogType.Debug, "process");
                    if (mixerStation != null)
                    {
                        // Here both the cancel mark and the handshake reset are skipped when
                        // mixerStation is null, yet the method still returns true.
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = ProcessExecute.ProcessCancel;
                        // The handlers below continue from here:
                        // mixerStation_MixerResetSignalComplete calls ProcessResetRun, and
                        // mixerStation_ProcessResetComplete, seeing isMixerPasuse, calls
                        // ProcessEndRun.
                        mixerStation.MixerResetSignalRun();
                    }
                    return true;
                }
                else
                {
                    // Outside control mode nothing is changed; the refusal is only written to the
                    // process log and false is returned.
                    ArrayList Excutelogs = new ArrayList();
                    Excutelogs.Add("取消工艺必须在工控状态下，本空状态下无法取消工艺");
                    Log.GetIns().WriteReadmeLog(Excutelogs, Log.LogType.Debug, "process");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                return false;
            }
        }
        /// <summary>
        /// 工艺暂停完成事件
        /// </summary>
        private void mixerStation_ProcessPauseComplete(string ScaleType)
        {
            try
            {
                // Invoke runs Show synchronously on the window's own UI thread, so the call works
                // when this handler is raised off that thread. The ScaleType argument is not read.
                this.mixerPasuse.Dispatcher.Invoke(new Action(() =>
                {
                    this.mixerPasuse.Show();
                }));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion

        #region 设备复归
        /// <summary>
        /// 设备复归OK打开待机
        /// </summary>
        public override void OnMixerReset()
        {
            try
            {
                //设备复归，关闭计时器
                ProcessTimersModel.BatchtimerStop();
                // Any exception in these steps skips the rest, so MStateProcess keeps its old
                // value and the pause window stays open.
                SystemClass.RealTimeValue.processNotify.Dispose();
                // The six machine alarm flags are cleared so the reset starts with no reported
                // alarm.
                SystemClass.RealTimeValue.MachineAlarm.MixerHostMotorStop = false;
                SystemClass.RealTimeValue.MachineAlarm.MixerTopRamUpNoEnough = false;
                SystemClass.RealTimeValue.MachineAlarm.MixerFeedingDoorNoOpenEnough = false;
                SystemClass.RealTimeValue.MachineAlarm.MixerDischargeDoorNoOPenEnough = false;
                SystemClass.RealTimeValue.MachineAlarm.MixerControlMode = false;
                SystemClass.RealTimeValue.MachineAlarm.HostCallLocal = false;
                mixerStation.ProcessResetRun();
                // IDLE is set only after ProcessResetRun returns, and then the pause window is
                // closed on its UI thread.
                MStateProcess = RunningState.IDLE;
                this.mixerPasuse.Dispatcher.Invoke(new Action(() =>
                {
                    this.mixerPasuse.Close();
                }));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 密炼机复归完成
        /// </summary>
        private void mixerStation_ProcessResetComplete(string ScaleType)
        {
            
            try
            {
                ArrayList Excutelogs = new ArrayList();
                Excutelogs.Add("密炼机复归完成");
                Log.GetIns().WriteReadmeLog(Excutelogs, Log.LogType.Debug, "process");
                // Only a reset that follows a cancel (isMixerPasuse set in
                // mixerPasuse_ProcessCancel) ends the process. The flag is cleared first, so a
                // later reset completion does not call ProcessEndRun again.
                if (isMixerPasuse)
                {
                    //非正常完成时，工艺复归完成，则写讯号复归工艺
                    isMixerPasuse = false;
                    if (mixerStation != null)
                    {
                        mixerStation.ProcessEndRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
            
        }
        /// <summary>
        /// 密炼机交握讯号复归完成
        /// </summary>
        private void mixerStation_MixerResetSignalComplete(string ScaleType)
        {
            try
            {
                ArrayList Excutelogs = new ArrayList();
                Excutelogs.Add("密炼机交握讯号复归完成");
                Log.GetIns().WriteReadmeLog(Excutelogs, Log.LogType.Debug, "process");
                // This is the second link of the cancel chain: after the handshake signals are
                // reset, the process reset is requested.
                if (mixerStation != null)
                {
                    mixerStation.ProcessResetRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion 
        #region 密炼机工艺切换

        /// <summary>
        /// 将正在执行的工艺步骤更新为已完成
        /// </summary>
        private bool UpdateCurrentProcessComplete()
        { 
            // Returns true whenever the step list has entries, whether or not a running step was
            // found. It returns false for a null or empty list or on an error, and
            // UpdateShowProcess runs even when the list is empty.
            bool result = false;
            try
            {
                //更新正执行工艺步骤为已完成
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    // The FirstOrDefault lookup only guards the update: every step in the running
                    // state is moved to done, not just the first. Example: states [done, running,
                    // queued] become [done, done, queued].
                    var p_d = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == (int)L_d_State.Procee_).FirstOrDefault();
                    if (p_d != null)
                    {
                        SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == (int)L_d_State.Procee_).ToList().ForEach(pss => pss.ProcessState = (int)L_d_State.Procee);
                    }
                    result = true;
                }
                else
                {
                    result = false;
                }
                //更新当前工艺界面
                SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
            }
            catch (Exception ex)
            {
                result = false;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
            return result;
        }
        /// <summary>
        /// Returns true only when the list has entries and none of them is queued or running. A
        /// null or empty list gives false, so UpdateProcessStateAndNextProcess never treats it as
        /// the end of a batch.
        /// </summary>
        private bool CurrentProcessIsEnd()
        {
            bool result = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == (int)L_d_State.Qued || ps.ProcessState == (int)L_d_State.Procee_) != null)
                    {
                        // Example: [done, done] gives a count of 0 and true; [done, queued] gives
                        // 1 and false.
                        if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == (int)L_d_State.Qued || ps.ProcessState == (int)L_d_State.Procee_).Count() == 0)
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
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
            return result;
        }
        /// <summary>
        /// Makes the next queued step current and mirrors it into CurrentProcess. Returns true only
        /// when a queued step was found and copied without error; the process view is refreshed at
        /// the end of the try either way.
        /// </summary>
        private bool UpdateCurrentProcessStep()
        { 
            bool result = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    // Takes the first queued step in list order, so the list order fixes the step
                    // sequence. The step is marked running before its fields are copied.
                    var p_d = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == (int)L_d_State.Qued).FirstOrDefault();
                    if (p_d != null)
                    {
                        p_d.ProcessState = (int)L_d_State.Procee_;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Condition = p_d.Condition;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ConfigCode = p_d.ConfigCode;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.DownTime = p_d.DownTime;
                        // MixingTime, Pressure, Speed and Temperature go through text and double
                        // into decimal. For example, 12.5 becomes "12.5", then 12.5, then 12.5m. A
                        // value that double.Parse rejects throws, and the catch makes the result
                        // false.
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.MixingTime = decimal.Parse((double.Parse(p_d.MixingTime.ToString())).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Pressure = decimal.Parse((double.Parse(p_d.Pressure.ToString())).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = p_d.processExecute;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage = p_d.ProcessMassage;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessState = p_d.ProcessState;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.SN = p_d.SN;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Speed = decimal.Parse((double.Parse(p_d.Speed.ToString())).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Sort = p_d.Sort;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo = p_d.StepNo;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Temperature = decimal.Parse((double.Parse(p_d.Temperature.ToString())).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.TippingBucketTime = p_d.TippingBucketTime;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Type = p_d.Type;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.UpTime = p_d.UpTime;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.WorkOrderNo = p_d.WorkOrderNo;
                        // Runs after CurrentProcess.Type has been set, because
                        // MixerTotalTimersJudge reads the new step's type to start or stop the
                        // mixing timer.
                        MixerTotalTimersJudge();
                        // The hook receives the step's work order number, the current batch and
                        // the BU_Code of CurrentWorkOrder.
                        ProcessMixerChange(p_d.WorkOrderNo, SystemClass.RealTimeValue.processNotify.CurrentBatch, CurrentWorkOrder.BU_Code);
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
                //更新当前工艺界面
                SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
            }
            catch (Exception ex)
            {
                result = false;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
            return result;
        }
        /// <summary>
        /// 密炼机工艺切换（到下一个工艺）
        /// 上一个工艺状态改为完成，下一个工艺开始，写工艺到密炼机
        /// </summary>
        private void UpdateProcessStateAndNextProcess()
        {
            // Example: states [done, running, queued] become [done, done, queued]; the batch is
            // not at its end, so the third step becomes running and is written to the mixer. With
            // [done, running], every step ends as done, so ProcessMixerEnd and ProcessEndRun run
            // instead.
            try
            {
                UpdateCurrentProcessComplete();
                // For a null or empty list, both this test and UpdateCurrentProcessStep fail, so
                // nothing is sent to the mixer.
                if (CurrentProcessIsEnd())
                {
                    ProcessMixerEnd(CurrentWorkOrder.WorkOrderNo, SystemClass.RealTimeValue.processNotify.CurrentBatch);
                    if (mixerStation != null)
                    {
                        mixerStation.ProcessEndRun();
                    }
                }
                else
                {
                    if (UpdateCurrentProcessStep())
                    {
                        if (mixerStation != null)
                        {
                            mixerStation.WriteProcess();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>
        /// Hook for derived classes, called each time a new step becomes current; it does nothing
        /// here.
        /// </summary>
        protected virtual void ProcessMixerChange(string WorkOrderNo, int Batch, string BU_Code)
        {
        }
        /// <summary>
        /// Hook for derived classes, called when every step of the batch is done and before
        /// ProcessEndRun is requested; it does nothing here.
        /// </summary>
        protected virtual void ProcessMixerEnd(string WorkOrderNo, int Batch)
        {
        }
        /// <summary>
        /// 当前批次完成(完成设备停止)
        /// 当前工单配胶次数小于目标配胶次数，则下一批次
        /// 下一批次完成，工单完成
        /// </summary>
        private void MixerProcessEnd()
        {
            // Closes one batch, then either loads the next batch's first queued step or finishes
            // the work order. An exception outside the inner try blocks is logged and leaves the
            // remaining steps undone.
            try
            {
                ArrayList Excutelogs = new ArrayList();
                Excutelogs.Add("密炼机当前批次所有工艺完成");
                Log.GetIns().WriteReadmeLog(Excutelogs, Log.LogType.Debug, "process");
                //添加工单完成表
                if (listWorkOrders.Count > 0)
                {
                    // Recording the finished batch is best effort: a failure here is logged with
                    // LogType.All, and the batch switch below still happens.
                    try
                    {
                        WorkOrderCompletionModel workOrderCompletionModel = new WorkOrderCompletionModel();
                        workOrderCompletionModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                        workOrderCompletionModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                        AddWorkOrderCompletion(workOrderCompletionModel);//添加工单完成表
                        // Only the first entry of listWorkOrders has its processed-batch count
                        // raised, while the database gets CurrentBatch as the finished batch
                        // number.
                        listWorkOrders[0].CurrentProcessBatch += 1;
                        
                        Boolean b = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel() { WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo, FinishBatchNum = SystemClass.RealTimeValue.processNotify.CurrentBatch });
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.All);
                    }
                }
                // FinishBatch acts as the batch limit here. Example: with FinishBatch 3 and
                // CurrentBatch 2, the batch moves to 3 and its first queued step is written; at
                // CurrentBatch 3 the work order is closed instead.
                if (SystemClass.RealTimeValue.processNotify.CurrentBatch < SystemClass.RealTimeValue.processNotify.FinishBatch)
                {
                    SystemClass.RealTimeValue.processNotify.CurrentBatch += 1;
                    // The step list is reset through ClearProcess before the first queued step is
                    // taken. If UpdateCurrentProcessStep finds none, nothing is written to the
                    // mixer.
                    SystemClass.RealTimeValue.processNotify.ClearProcess();
                    if (UpdateCurrentProcessStep())
                    {
                        if (mixerStation != null)
                        {
                            mixerStation.WriteProcess();
                        }
                    }
                }
                else
                {
                    try
                    {
                        // The order state is Complete when FinishBatch is at least Batch;
                        // otherwise it is Complete only if isComplete is set, and otherwise Error.
                        // Example: FinishBatch 2, Batch 3 and isComplete false give Error. Any
                        // exception from this update is ignored so that the shutdown below still
                        // runs.
                        OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel()
                        {
                            OrderState = SystemClass.RealTimeValue.processNotify.FinishBatch >= SystemClass.RealTimeValue.processNotify.Batch ? (int)WorkOrderState.Complete
                                                                       : SystemClass.RealTimeValue.processNotify.isComplete ? (int)WorkOrderState.Complete
                                                                                                         : (int)WorkOrderState.Error,
                            WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo
                        });
                    }
                    catch (Exception)
                    {
                    }
                    // Clears the shared process state, signals system ready off and returns to
                    // IDLE. After this, no further step is written for the work order.
                    SystemClass.RealTimeValue.processNotify.Dispose();
                    OnSystemReadyOFF();
                    MStateProcess = RunningState.IDLE;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
            
        }
        /// <summary>
        /// 密炼机读取工艺参数完成
        /// </summary>
        private void mixerStation_UpLoadReadValueComplete(ProcessParameters processParameters)
        {
            // The parameters reach OnMixerProcessCompleteParameter before they are logged. An
            // exception there or in the logging, such as from a null processParameters, skips
            // ProcessRunComplete.
            try
            {
                OnMixerProcessCompleteParameter(processParameters);
                ArrayList Excutelogs = new ArrayList();
                Excutelogs.Add("工单号：" + processParameters.WorkOrderNo);
                Excutelogs.Add("批次：" + processParameters.Batch);
                Excutelogs.Add("歩序：" + processParameters.Type);
                Excutelogs.Add("时间：" + processParameters.Time);
                Excutelogs.Add("功率：" + processParameters.Power);
                Excutelogs.Add("压力：" + processParameters.Pressure);
                Excutelogs.Add("速度：" + processParameters.Speed);
                Excutelogs.Add("温度：" + processParameters.Temperature);
                Excutelogs.Add("电流：" + processParameters.Current);
                Log.GetIns().WriteReadmeLog(Excutelogs, Log.LogType.Debug, "Parameters");
                // ProcessRunComplete runs only after the parameters have been handed on and
                // logged.
                ProcessRunComplete();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>
        /// Copies the collected process data and saves it away from the calling thread. The caller
        /// returns as soon as the task is queued.
        /// </summary>
        private void AddProcessDataCollectionRealTime()
        {
            try
            {
                //工艺参数数据采集 结束步歩序执行完成之后，立即存储
                List<ProcessDataCollectionModel> listProcessDataCollectionModels = new List<ProcessDataCollectionModel>();
                // The save runs on a thread-pool task so the mixer sequence is not held up by the
                // database. The task reads the shared collection while the sequence may continue.
                // Exceptions inside the task do not reach the catch below. After the save the task
                // goes on sampling every ten seconds (CollectData).
                Task task = new Task(() =>
                        {
                            // Each collected record is copied field by field into a new model, so
                            // the saved list holds new instances rather than the shared ones.
                            foreach (var item in SystemClass.RealTimeValue.processNotify.listProcessDataCollectionModel)
                            {
                                ProcessDataCollectionModel processDataCollectionModel = new ProcessDataCollectionModel();
                                processDataCollectionModel.AbsorbPressure = item.AbsorbPressure;
                                processDataCollectionModel.ActExcuteTime = item.ActExcuteTime;
                                processDataCollectionModel.ActExcuteTimeStr = item.ActExcuteTimeStr;
                                processDataCollectionModel.ActualValue = item.ActualValue;
                                processDataCollectionModel.ApparentCurrent = item.ApparentCurrent;
                                processDataCollectionModel.Batch = item.Batch;
                                processDataCollectionModel.Compress = item.Compress;
                                processDataCollectionModel.Condition = item.Condition;
                                processDataCollectionModel.ConfigCode = item.ConfigCode;
                                try
                                {
                                    // Decimal fields go through text and double. If any part of
                                    // that fails, for example with text that double.Parse rejects,
                                    // the field is set to 0 and copying goes on. Example: 0.85
                                    // becomes "0.85", then 0.85, then 0.85m.
                                    processDataCollectionModel.ConsumeRate = decimal.Parse(double.Parse(item.ConsumeRate.ToString()).ToString());
                                }
                                catch (Exception ex)
                                {
                                    processDataCollectionModel.ConsumeRate = 0;
                                }
                                processDataCollectionModel.CurrentState = item.CurrentState;
                                processDataCollectionModel.DischargeTemperature = item.DischargeTemperature;
                                processDataCollectionModel.DownPressure = item.DownPressure;
                                try
                                {
                                    processDataCollectionModel.DownPressureRate = decimal.Parse(double.Parse(item.DownPressureRate.ToString()).ToString()); ;
                                }
                                catch (Exception ex)
                                {
                                    processDataCollectionModel.DownPressureRate = 0;
                                }
                                processDataCollectionModel.DownTime = item.DownTime;
                                processDataCollectionModel.DownTimeAdd = item.DownTimeAdd;
                                try
                                {
                                    processDataCollectionModel.DriveFBMotorElePower = decimal.Parse(double.Parse(item.DriveFBMotorElePower.ToString()).ToString());
                                }
                                catch (Exception ex)
                                {
                                    processDataCollectionModel.DriveFBMotorElePower = 0;
                                }
                                processDataCollectionModel.DriveMotorRotatSpeed = item.DriveMotorRotatSpeed;
                                processDataCollectionModel.DriveMotorTorsion = item.DriveMotorTorsion;
                                processDataCollectionModel.FPressure = item.FPressure;
                                processDataCollectionModel.IdleProcess = item.IdleProcess;
                                processDataCollectionModel.LowerNitrogenPressure = item.LowerNitrogenPressure;

                                try
                                {
                                    // MassBalance and MaterialVolume are assigned directly, and
                                    // the fallback of 0 applies only if the assignment itself
                                    // throws.
                                    processDataCollectionModel.MassBalance = item.MassBalance;
                                }
                                catch (Exception ex)
                                {
                                    processDataCollectionModel.MassBalance = 0;
                                }

                                try
                                {
                                    processDataCollectionModel.MaterialVolume = item.MaterialVolume;
                                }
                                catch (Exception ex)
                                {
                                    processDataCollectionModel.MaterialVolume = 0;
                                }

                                processDataCollectionModel.MaxRollSpeed = item.MaxRollSpeed;
                                processDataCollectionModel.MinRollSpeed = item.MinRollSpeed;
                                processDataCollectionModel.MixerTime = item.MixerTime;
                                processDataCollectionModel.PowerConsumption = item.PowerConsumption;
                                try
                                {
                                    processDataCollectionModel.Pressure = decimal.Parse(double.Parse(item.Pressure.ToString()).ToString());
                                }
                                catch (Exception ex)
                                {
                                    processDataCollectionModel.Pressure = 0;
                                }
                                processDataCollectionModel.ProcessParameterID = item.ProcessParameterID;
                                processDataCollectionModel.ProcessType = item.ProcessType;
                                processDataCollectionModel.QuickStop = item.QuickStop;

                                try
                                {
                                    processDataCollectionModel.RiseSpeed = decimal.Parse(double.Parse(item.RiseSpeed.ToString()).ToString());
                                }
                                catch (Exception ex)
                                {
                                    processDataCollectionModel.RiseSpeed = 0;
                                }

                                try
                                {
                                    processDataCollectionModel.RiseSpeedRate = decimal.Parse(double.Parse(item.RiseSpeedRate.ToString()).ToString());
                                }
                                catch (Exception ex)
                                {
                                    processDataCollectionModel.RiseSpeedRate = 0;
                                }

                                processDataCollectionModel.RiseTemperature = item.RiseTemperature;
                                processDataCollectionModel.RiseTime = item.RiseTime;
                                processDataCollectionModel.RotationNumber = item.RotationNumber;
                                processDataCollectionModel.RunningTime = item.RunningTime;
                                processDataCollectionModel.RunningTimeStr = item.RunningTimeStr;
                                processDataCollectionModel.ScrewCurrent = item.ScrewCurrent;
                                processDataCollectionModel.SetValue = item.SetValue;

                                try
                                {
                                    processDataCollectionModel.Speed = decimal.Parse((double.Parse(item.Speed.ToString())).ToString());
                                }
                                catch (Exception ex)
                                {
                                    processDataCollectionModel.Speed = 0;
                                }
                                processDataCollectionModel.StepNo = item.StepNo;
                                processDataCollectionModel.Temperature = item.Temperature;

                                try
                                {
                                    processDataCollectionModel.ThermalPower = decimal.Parse(double.Parse(item.ThermalPower.ToString()).ToString());
                                }
                                catch (Exception ex)
                                {
                                    processDataCollectionModel.ThermalPower = 0;
                                }

                                processDataCollectionModel.TippingBucketCurrent = item.TippingBucketCurrent;
                                processDataCollectionModel.TippingBucketTime = item.TippingBucketTime;
                                processDataCollectionModel.TippingBucketTimeAdd = item.TippingBucketTimeAdd;
                                processDataCollectionModel.Type = item.Type;
                                processDataCollectionModel.UpPressure = item.UpPressure;
                                processDataCollectionModel.UpTime = item.UpTime;
                                processDataCollectionModel.UpTimeAdd = item.UpTimeAdd;
                                listProcessDataCollectionModels.Add(processDataCollectionModel);
                            }
                            // The whole list is saved in one call after the loop. An exception in
                            // the loop or the save ends the task before CollectData is reached.
                            b_Process.AddProcessDataCollection(listProcessDataCollectionModels);
                            CollectData();
                        });
                // Start queues the task and returns at once, so the caller carries on while the
                // copy and save run.
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 判断一段工艺中首进料
        /// </summary>
        private void FirstFeedingStartJudge()
        {
            // Starts the batch timer at the first step whose ConfigCode is "IN1" or "IN0".
            // isFirstFeedingStart stops later such steps in the same batch from restarting it
            // until MixerDischargingComplete clears the flag.
            try
            {
                if (SystemClass.RealTimeValue.processNotify.isFirstFeedingStart == false)
                {
                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.ConfigCode == "IN1" || SystemClass.RealTimeValue.processNotify.CurrentProcess.ConfigCode == "IN0")
                    {
                         SystemClass.RealTimeValue.processNotify.isFirstFeedingStart = true;//该批次开始进料
                        //开启计时器
                        ProcessTimersModel.BatchtimerStart();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
            
        }
        /// <summary>
        /// 出料完成，一个批次结束
        /// </summary>
        private void MixerDischargingComplete()
        {
            try
            {
                // Only a current step of type Discharging ends batch timing. The first-feeding
                // flag is cleared so that the next batch's first "IN1" or "IN0" step starts the
                // timer again.
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == (int)ProcessState.Discharging)
                {
                    SystemClass.RealTimeValue.processNotify.isFirstFeedingStart = false;
                    ProcessTimersModel.BatchtimerStop();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
            
        }
        /// <summary>
        /// 密炼机总时间统计
        /// </summary>
        private void MixerTotalTimersJudge()
        {
            try
            {
                // The mixing timer is started by the first add step (ADDBLACK, ADDWHITE, ADDMICRO
                // or ADDMeterial_) and stopped by a Discharging step. Example: for the steps
                // ADDBLACK, ADDWHITE, Discharging, the timer starts on the first, keeps running
                // through the second and stops on the third.
                if (SystemClass.RealTimeValue.processNotify.isFirstPressStart == false)
                {
                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == (int)ProcessState.ADDBLACK
                      || SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == (int)ProcessState.ADDWHITE
                      || SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == (int)ProcessState.ADDMICRO
                      || SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == (int)ProcessState.ADDMeterial_
                       )
                    {
                        SystemClass.RealTimeValue.processNotify.isFirstPressStart = true;
                        ProcessTimersModel.MixedtimerStart();
                    }
                }
                // Checked after the start test. A Discharging step is not one of the add types, so
                // a single call never both starts and stops the timer.
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == (int)ProcessState.Discharging)
                {
                    SystemClass.RealTimeValue.processNotify.isFirstPressStart = false;
                    ProcessTimersModel.MixedtimerStop();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion
    }
}
