/*
 * Runs a mixer batch from the operator's process button through the mixer station's completion
 * callbacks. It also runs closed-loop temperature-rise-slope control for steps of type 13. A click
 * while the system is running moves runningStateProcess through IDLE, Ready and RUNNING, and it
 * checks alarms and interlocks before ProcessInit sends the current step to mixerStation. The
 * write, start, end and run completion handlers then start, finish and advance steps. For a type
 * 13 step, mixerStation_TemperatureRiseSlope fits a line from rotor speed to temperature-rise rate
 * using XML parameters, writes a starting speed and creates a one-shot timer; each tick appends a
 * TRS_StepData record and writes a corrected speed. listTRS_StepData, TRSTimer and the fitted
 * coefficients are shared between the UI thread, the station handlers and the timer's thread-pool
 * thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using Common;
using System.Data;
using System.Windows.Threading;
using System.IO;
using AutoWeighingSystem.Business.Common;
using AutoScale.BLL;
using AutoScale.Model;
using AutoWeighingSystem.Business.PropertyUI;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
namespace AutoWeighingSystem.Business.CustomMachine
{
    using AutoWeighingSystem.Business.WindowsForm;

    public partial class TRSProcessControl : CustomTemplate
    {
        /// <summary>
        /// 参数投料流程点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnProcess_Click(object sender, RoutedEventArgs e)
        {
            // Every exception in this handler is logged and swallowed, so a click never raises an
            // error into the UI. This includes the indexer failure when listWorkOrders is empty in
            // the IDLE branch.
            try
            {
                // isMixerPasuse is cleared whenever the process is idle, even when runningState is
                // not RUNNING and the click does nothing else.
                if (runningStateProcess == RunningState.IDLE) isMixerPasuse = false;
                //处于运行状态，继续时可进入手动出胶流程
                if (runningState == RunningState.RUNNING)
                {
                    // Each click acts on the process state. IDLE tries to start a batch, Ready
                    // cancels back to IDLE, and RUNNING opens the chart. Pause, MANUAL and Error
                    // do nothing.
                    switch (runningStateProcess)
                    {
                        case RunningState.IDLE:
                            // The notify block is filled only from the first work order in the
                            // list.
                            SystemClass.RealTimeValue.processNotify.WorkOrderNo = listWorkOrders[0].WorkOrderNo;
                            // The batch about to run is one past the processed count. With
                            // CurrentProcessBatch 3, the display shows batch 4.
                            SystemClass.RealTimeValue.processNotify.CurrentBatch = listWorkOrders[0].CurrentProcessBatch + 1;
                            SystemClass.RealTimeValue.processNotify.Batch = listWorkOrders[0].Batch;
                            SystemClass.RealTimeValue.processNotify.FinishBatch = listWorkOrders[0].FinishBatch;
                            SystemClass.RealTimeValue.processNotify.FormulaNo = listWorkOrders[0].FormulaNo;
                            UpdateWorkProcessDetail();
                            // Ready is set before the checks. If an alarm or interlock blocks the
                            // start, the state stays Ready and the next click takes the Ready
                            // branch, which clears the interlock alarms and returns to IDLE.
                            MStateProcess = RunningState.Ready;
                            // Any active mixer alarm blocks the start without raising an interlock
                            // alarm, and the state remains Ready.
                            if (!SystemClass.RealTimeValue.MachineAlarm.MixerCommunicationAbnormal
                            && !SystemClass.RealTimeValue.MachineAlarm.MixerCurrentTooHigh
                            && !SystemClass.RealTimeValue.MachineAlarm.MixerDischargeGateAbnormal
                            && !SystemClass.RealTimeValue.MachineAlarm.MixerDischargeGateBoltAbnormal
                            && !SystemClass.RealTimeValue.MachineAlarm.MixerRubberFeedingGateAbnormal
                            && !SystemClass.RealTimeValue.MachineAlarm.MixerTemperatureTooHigh
                            && !SystemClass.RealTimeValue.MachineAlarm.MixerTopRamAbnormal)
                            {
                                // All six interlocks must hold at the same time. If any one fails,
                                // the else branch sets one alarm flag per signal.
                                if (SystemClass.RealTimeValue.mixerStateNotify.HostMotorRun//主机电机运行
                                   && SystemClass.RealTimeValue.mixerStateNotify.TopRamUpEnough//上顶栓上到位
                                   && SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorOpenEnough//料门开到位
                                   && SystemClass.RealTimeValue.mixerStateNotify.CloseDischargeDoorEnough//卸料门关到位
                                   && SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode//密炼机控制
                                   && SystemClass.RealTimeValue.systemParametersNotify.MainRemote
                                   )
                                {


                                    // Records left for this work order and batch number are
                                    // removed before the batch starts, so a rerun of the same
                                    // batch starts from nothing.
                                    DeletePossibleProcessRemains(SystemClass.RealTimeValue.processNotify.WorkOrderNo, SystemClass.RealTimeValue.processNotify.CurrentBatch);
                                    //begin升压-执行升压(终炼上传压力可由用户选择),end升压-执行升压(终炼上传压力可由用户选择)
                                    if (SystemClass.RealTimeValue.mixerStateNotify.ReverseOrFallen)//密炼机砣碎时为升压，否则为下降
                                    {
                                        // Three permissive signals are tried in order:
                                        // ReverseOrFallen, then PinSwitch, then
                                        // DischargeDoorLockEnough. Whichever holds first sets
                                        // RUNNING and calls ProcessInit, and the three branches do
                                        // the same two steps.
                                        MStateProcess = RunningState.RUNNING;
                                        ProcessInit();
                                    }
                                    else if (SystemClass.RealTimeValue.mixerStateNotify.PinSwitch)//投栓上到位信号为升压，否则为下降
                                    {
                                        MStateProcess = RunningState.RUNNING;
                                        ProcessInit();
                                    }
                                    else
                                    {
                                        if (SystemClass.RealTimeValue.mixerStateNotify.DischargeDoorLockEnough)
                                        {
                                            MStateProcess = RunningState.RUNNING;
                                            ProcessInit();
                                        }
                                        else
                                        {
                                            // This line is reached only when none of the three
                                            // signals holds, so it always sets
                                            // MixerAdvanceNotPlace to true, and the state stays
                                            // Ready.
                                            SystemClass.RealTimeValue.MachineAlarm.MixerAdvanceNotPlace = !SystemClass.RealTimeValue.mixerStateNotify.DischargeDoorLockEnough;
                                        }
                                    }
                                }
                                else
                                {
                                    // Each flag is the negation of its own interlock. Failed
                                    // conditions raise their alarm, and satisfied ones clear any
                                    // alarm left from an earlier attempt.
                                    SystemClass.RealTimeValue.MachineAlarm.MixerHostMotorStop = !SystemClass.RealTimeValue.mixerStateNotify.HostMotorRun;
                                    SystemClass.RealTimeValue.MachineAlarm.MixerTopRamUpNoEnough = !SystemClass.RealTimeValue.mixerStateNotify.TopRamUpEnough;//上顶栓(上活塞)没有到位
                                    SystemClass.RealTimeValue.MachineAlarm.MixerFeedingDoorNoOpenEnough = !SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorOpenEnough;//料门没有开到位
                                    SystemClass.RealTimeValue.MachineAlarm.MixerDischargeDoorNoOPenEnough = !SystemClass.RealTimeValue.mixerStateNotify.CloseDischargeDoorEnough;//卸料门没有关到位不让投料
                                    SystemClass.RealTimeValue.MachineAlarm.MixerControlMode = !SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode;//密炼机不处于控制模式不让投料
                                    SystemClass.RealTimeValue.MachineAlarm.HostCallLocal = !SystemClass.RealTimeValue.systemParametersNotify.MainRemote;//主站站端不在手动模式，不让投料
                                }
                            }
                            break;
                        case RunningState.Ready:
                            // These six flags are exactly the ones the IDLE branch can raise.
                            // Clearing them and returning to IDLE lets the operator try again.
                            // MixerAdvanceNotPlace is not cleared here and keeps its value.
                            SystemClass.RealTimeValue.MachineAlarm.MixerHostMotorStop = false;
                            SystemClass.RealTimeValue.MachineAlarm.MixerTopRamUpNoEnough = false;
                            SystemClass.RealTimeValue.MachineAlarm.MixerFeedingDoorNoOpenEnough = false;
                            SystemClass.RealTimeValue.MachineAlarm.MixerDischargeDoorNoOPenEnough = false;
                            SystemClass.RealTimeValue.MachineAlarm.MixerControlMode = false;
                            SystemClass.RealTimeValue.MachineAlarm.HostCallLocal = false;
                            MStateProcess = RunningState.IDLE;
                            break;
                        case RunningState.RUNNING:
                            try
                            {
                                // mc is a UI element, so its chart is started and shown through
                                // its own dispatcher. Invoke blocks this handler until that
                                // finishes, and a failure there is logged without leaving the
                                // RUNNING state.
                                mc.Dispatcher.Invoke(new Action(() =>
                                {
                                    mc.ChartRun();
                                    mc.Show();                         
                                }));
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
                            }
                            break;
                        case RunningState.Pause:
                            break;
                        case RunningState.MANUAL:
                            break;
                        case RunningState.Error:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
            }
        }

        /// <summary>
        /// 流程初始化，建立密炼机对象
        /// </summary>
        private void ProcessInit()
        {
            // Nothing is sent to the PLC unless UpdateCurrentProcessStep returns true and
            // mixerStation exists. Otherwise only the log line is written.
            try
            {
                // arrLogLines is a shared field. It is replaced with a fresh list before each log
                // write, here and in the handlers below.
                arrLogLines = new ArrayList();
                arrLogLines.Add("密炼机初始化完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.NESSAGE, "process");
                //如果投料信号无效则处理工艺段，并施加参数、启动命令
                if (UpdateCurrentProcessStep())
                {
                    if (mixerStation != null)
                    {
                        mixerStation.WriteProcess();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
            }
        }

        #region 密炼机操作，提供后续处理流程
        /// <summary>
        /// Reacts to the PLC link state. Losing the link puts the process into Error once, and
        /// regaining it acts only when the process is already in Error.
        /// </summary>
        private void mixerStation_PLCStateComplete(bool isConnection)
        {
            try
            {
                if (isConnection)
                {
                    if (runningStateProcess == RunningState.Error)
                    {
                        // On reconnection the only action is to assign MStateProcess its own
                        // current value.
                        MStateProcess = MStateProcess;
                    }
                }
                else
                {
                    //排出系统故障信息、设备状态为故障，控件显示故障信息
                    if (!(runningStateProcess == RunningState.Error))
                    {
                        // The check keeps repeated disconnect notices from redoing the UI update.
                        // The switch to Error happens inside the dispatcher call, so it is skipped
                        // entirely when btnProcess is null.
                        if (btnProcess != null)
                            btnProcess.Dispatcher.Invoke(new Action(() =>
                            {
                                // The button text comes from a resource reference, so it follows
                                // the active resource dictionary. A red background with white text
                                // marks the fault, and the button is disabled.
                                btnProcess.SetResourceReference(Button.ContentProperty, "W0514");//密炼机与Plc连接断开
                                runningStateProcess = RunningState.Error;
                                btnEnableProcess = false;
                                b_ColorProcess =new SolidColorBrush(Color.FromRgb(255, 0, 0));
                                f_ColorProcess = new SolidColorBrush(Colors.White);
                            }));

                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
            }
        }
        //处理工艺结束，删除工艺指令或者工艺曲线
        private void mixerStation_ProcessEndComplete(string ScaleType)
        {
            // There is no try/catch here, so any exception from MixerProcessEnd reaches the caller
            // of this handler.
            MixerProcessEnd();
        }

        //处理工艺开始缓存数据，触发升压
        private void mixerStation_ProcessStartComplete(string ScaleType)
        {
            try
            {
                // Passing false finishes slope control when the current step is type 13, which
                // stops the timer and writes a final record. For any other type it only stops the
                // timer, so no speed correction keeps firing into the next step.
                mixerStation_TemperatureRiseSlope(false);//如果存在温升斜率控制则结束控制
                //PLC初始化完成则上传工艺参数，更新控件状态
                mixerStation.GetUpLoadReadValue();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
            }
        }
        /// <summary>
        /// Chooses what follows a finished step from its Type and its processExecute flag. A flag
        /// other than Continue or Skip leaves the process on the current step.
        /// </summary>
        void ProcessRunComplete()
        {
            try
            {
                // Types outside 1 to 13 match no case, so nothing happens for them.
                switch (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type)
                {
                    case 1://投胶
                        // For rubber feeding, Continue runs ProcessCallRubber. Skip moves on
                        // instead.
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessContinue)
                        {
                            ProcessCallRubber();
                        }
                        else if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            // The queue is emptied before advancing, so no pending rubber feed
                            // runs once the process has moved on.
                            RubberFeedingQueue.Clear();
                            UpdateProcessStateAndNextProcess();
                        }
                        break;
                    case 2://投料
                    case 3://投料循环结束
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessContinue)
                        {
                            ProcessCallHost();
                        }
                        else if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            // Feeding steps of types 2 and 3 follow the same pattern: Continue
                            // calls the host, and Skip clears the selection queue before
                            // advancing.
                            FeedingSelectQueue.Clear();
                            UpdateProcessStateAndNextProcess();
                        }
                        break;
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                        // Discharge completion runs for every step type from 4 to 13. The next
                        // step is entered on Continue or Skip.
                        MixerDischargingComplete();
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessContinue
                            || SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            UpdateProcessStateAndNextProcess();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
            }
        }
        /// <summary>
        /// 投料流程开始
        /// </summary>
        /// <param name="ScaleType"></param>
        private void mixerStation_ProcessWriteComplete(string ScaleType)
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add(string.Format("{0},{1}:密炼机参数及命令写入完成"
                    ,SystemClass.RealTimeValue.processNotify.CurrentProcess.Type
                    ,SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage)); 
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.NESSAGE, "process");
                // Start parameters are applied, then the step is started. Only after that is slope
                // control attempted. All three run only after the station has reported the
                // parameter and command write done.
                OnMixerProcessStartParameter();
                if (mixerStation != null)
                {
                    mixerStation.ProcessStartRun();
                    // This call does work only when the current step is type 13. For other steps
                    // it just stops the timer.
                    mixerStation_TemperatureRiseSlope(true);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
            }
        }
        /// <summary>
        /// 温升斜率控制开始或结束
        /// </summary>
        /// <param name="Start"></param>
        private void mixerStation_TemperatureRiseSlope(bool Start)
        {
            try
            {
                // Slope control applies only to type 13 steps. For any other type, the else branch
                // stops the timer, so the method can be called on every step.
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type==13)
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add(string.Format("{0},{1}:温升斜率控制" + (Start ? "开始" : "结束")
                        , SystemClass.RealTimeValue.processNotify.CurrentProcess.Type
                        , SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage));
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.NESSAGE, "process");
                    if (Start)
                    {
                        // If the XML parameters cannot be loaded, the method returns before
                        // clearing old records, saving parameters, creating the timer or writing a
                        // speed, so the step runs without slope control.
                        if (!TRSParamInitialization()) return;
                        listTRS_StepData.Clear();
                        //启动温升斜率控制
                        //保存工艺斜率控制参数
                        TRS_Parameter tp = new TRS_Parameter();
                        // The parameters are saved per work order and batch before any arithmetic,
                        // so they are recorded even if the fit below throws.
                        tp.TRS_WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                        tp.TRS_Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                        tp.TRS_LowSpeed = RotatingSpeed01;
                        tp.TRS_LowTime = TemperatureRiseTime01;
                        tp.TRS_HighSpeed = RotatingSpeed02;
                        tp.TRS_HighTime = TemperatureRiseTime02;
                        tp.TRS_IntervalTime = Intervals;
                        tp.TRS_RotateSpeedChangeRange = RotateSpeedChangeRange;
                        tp.TRS_C = ConversionFactor;
                        tp.TRS_Gn = OutputGain;
                        Save_TRS_Parameter(tp);
                        //根据高低速温升时间，算公式的系数
                        EquationFactor01 = (new decimal(1) / TemperatureRiseTime02 - new decimal(1) / TemperatureRiseTime01) / (RotatingSpeed02 - RotatingSpeed01);
                        // The intercept makes the line pass through the first point. Continuing
                        // the example, 1/100 - 40 * 0.0005 = -0.01, and speed 60 then gives 0.02 =
                        // 1/50, matching the second point.
                        EquationFactor02 = new decimal(1) / TemperatureRiseTime01 - RotatingSpeed01 * EquationFactor01;
                        //根据目标温度，时间，算得到期望的斜率，除以系数，得到转速
                        decimal SetTemperature = SystemClass.RealTimeValue.processNotify.CurrentProcess.Temperature;//目标温度
                        InitialTemperature = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Temperature;//初始温度
                        decimal InitialSpeed = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Speed;//初始转速
                        decimal SetTime = SystemClass.RealTimeValue.processNotify.CurrentProcess.MixingTime;//持续时间
                        // The target rate is the straight-line rise needed over the step's mixing
                        // time. From 80 to 100 degrees over a time of 1000, it is 0.02 per time
                        // unit. A zero MixingTime divides by zero.
                        TargetTemperatureSpeed = (SetTemperature - InitialTemperature) / SetTime;
                        // The fitted line is inverted to get the speed for the target rate. In the
                        // example, (0.02 + 0.01) / 0.0005 = 60.
                        InitialRotatingSpeed = (TargetTemperatureSpeed - EquationFactor02) / EquationFactor01;
                        // The computed speed is clamped to the range 0 to MaxRotatingSpeed before
                        // it becomes both the theoretical and the output speed.
                        if (InitialRotatingSpeed < new decimal(0)) InitialRotatingSpeed = new decimal(0);
                        if (InitialRotatingSpeed > MaxRotatingSpeed) InitialRotatingSpeed = MaxRotatingSpeed;
                        RotatingSpeed = InitialRotatingSpeed;
                        //保存第一条StepData记录
                        TRS_StepData sd = new TRS_StepData();
                        // Record 0 is the baseline at time zero. It holds the measured starting
                        // speed and temperature, the theoretical speed and rate, and no deviation
                        // or correction. Later records build on its OutPutRotateSpeed.
                        sd.Index = 0;
                        sd.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                        sd.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                        sd.SetTime = SetTime;
                        sd.SetTemperature = SetTemperature;
                        sd.CurrentTime = new decimal(0);
                        sd.CurrentRotateSpeed = InitialSpeed;
                        sd.CurrentTemperature = InitialTemperature;
                        sd.TheoreticalRotateSpeed = InitialRotatingSpeed;
                        sd.TheoreticalTemperature = InitialTemperature;
                        sd.TheoreticalTemperatureRiseSpeed = TargetTemperatureSpeed;
                        sd.TemperatureDeviation = new decimal(0);
                        sd.TemperatureRiseSpeed = new decimal(0);
                        sd.TemperatureRiseSpeedDeviation = new decimal(0);
                        sd.RotateSpeedAdd = new decimal(0);
                        sd.OutPutRotateSpeed = RotatingSpeed;
                        listTRS_StepData.Add(sd);
                        Save_TRS_StepData(sd);
                        //启动计时器
                        TRSTimer = new System.Threading.Timer(new System.Threading.TimerCallback(TRSTimerCallback), null, -1, -1);
                        //启动工艺速度曲线传输
                        mixerStation.WriteRotatingSpeed(RotatingSpeed);
                    }
                    else
                    {
                        // The timer is disarmed before the final record is built, so no new tick
                        // is scheduled while the loop is being closed.
                        if (this.TRSTimer != null)
                        {
                            this.TRSTimer.Change(-1, -1);//停止计时器
                        }
                        if (listTRS_StepData.Count > 0)
                        {
                            // If UpdateNextStepData appends nothing, for example because the mixer
                            // time is still zero, Last() is the record already stored and it is
                            // saved again.
                            UpdateNextStepData();//产生最后一次数据
                            TRS_StepData sd = listTRS_StepData.Last();
                            Save_TRS_StepData(sd);//保存在数据库表中
                        }
                    }
                }
                else
                {
                    if (this.TRSTimer != null)
                    {
                        this.TRSTimer.Change(-1, -1);//停止计时器
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in the start or stop path, including the divisions above, are shown in
                // a blocking message box and logged. They are not rethrown to the station
                // handlers.
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread each time the one-shot timer fires. It appends and saves
        /// one record and writes that record's speed, and the next tick happens only when the timer
        /// is armed again. If the step is no longer type 13, it disarms the timer instead.
        /// </summary>
        private void TRSTimerCallback(Object state)
        {
            try
            {
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 13)
                {
                    if (listTRS_StepData.Count > 0)
                    {
                        // The speed written below is the newest record in the list. When
                        // UpdateNextStepData adds nothing, that record is an earlier one and its
                        // speed is saved and written again.
                        UpdateNextStepData();//产生新的记录
                        TRS_StepData sd = listTRS_StepData.Last();
                        Save_TRS_StepData(sd);//保存在数据库表中
                        mixerStation.WriteRotatingSpeed(sd.OutPutRotateSpeed);
                    }
                }
                else
                {
                    if (this.TRSTimer != null)
                    {
                        this.TRSTimer.Change(-1, -1);//停止计时器
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
            }
        }
        private void UpdateNextStepData()
        {
            try
            {
                // Elapsed time comes from the mixer's real-time value, not from the timer, so
                // record times follow the PLC clock.
                TemperatureRiseTime = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Time;
                int count = listTRS_StepData.Count;
                if (count == 1)//在开始阶段的前Intervals时间内不采集记录
                {
                    // With only the baseline record, the sample is kept only when 0 <= time <= 2 *
                    // Intervals. With Intervals 5, a time of 3 gives |5 - 3| = 2, which is not
                    // above 5, so it is kept. A time of 12 gives 7, which is above 5, so the
                    // method returns without a record.
                    if (Math.Abs(Intervals - TemperatureRiseTime) > Intervals) return;
                }
                // Nothing is appended while the mixer time is zero or negative, so a tick before
                // mixing has started produces no record.
                if (count > 0 && TemperatureRiseTime > new decimal(0))
                {
                    Temperature = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Temperature;
                    TRS_StepData lastSD = listTRS_StepData.Last();
                    TRS_StepData sd = new TRS_StepData();
                    // count is above zero here, so the index is always one past the largest so
                    // far. Records 0 to 4 give index 5.
                    sd.Index = listTRS_StepData.Count > 0 ? listTRS_StepData.Max(i => i.Index) + 1 : 0;
                    sd.WorkOrderNo = lastSD.WorkOrderNo;
                    sd.Batch = lastSD.Batch;
                    sd.SetTime = lastSD.SetTime;
                    sd.SetTemperature = lastSD.SetTemperature;
                    sd.CurrentTime = TemperatureRiseTime;
                    sd.CurrentRotateSpeed = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Speed;
                    sd.CurrentTemperature = Temperature;
                    // The theoretical speed stays at the initial fitted value. Only
                    // OutPutRotateSpeed changes from tick to tick.
                    sd.TheoreticalRotateSpeed = InitialRotatingSpeed;
                    // The planned temperature follows a straight line from the start. With start
                    // 80, rate 0.02 and time 500, it is 90.
                    sd.TheoreticalTemperature = InitialTemperature + TemperatureRiseTime * TargetTemperatureSpeed;
                    sd.TheoreticalTemperatureRiseSpeed = TargetTemperatureSpeed;
                    // A positive deviation means the batch is cooler than planned, and it pushes
                    // the speed up below.
                    sd.TemperatureDeviation = sd.TheoreticalTemperature - Temperature;
                    // The measured rate uses the previous record. If the mixer time has not moved
                    // forward, the rate is set to zero to avoid dividing by zero or a negative
                    // span.
                    if (TemperatureRiseTime > lastSD.CurrentTime)
                    {
                        sd.TemperatureRiseSpeed = (Temperature - lastSD.CurrentTemperature) / (TemperatureRiseTime - lastSD.CurrentTime);
                    }
                    else
                    {
                        sd.TemperatureRiseSpeed = new decimal(0);
                    }
                    // This rate deviation is stored only. The speed correction below depends on
                    // the temperature deviation alone.
                    sd.TemperatureRiseSpeedDeviation = TargetTemperatureSpeed - sd.TemperatureRiseSpeed;
                    // The correction is proportional, with a constant offset. With
                    // ConversionFactor 0.5, OutputGain 0 and a deviation of 4, the step is +2. A
                    // deviation of 10 gives +5, which is then clamped to the range.
                    sd.RotateSpeedAdd = sd.TemperatureDeviation * ConversionFactor + OutputGain;
                    // The step per tick is limited to plus or minus RotateSpeedChangeRange. With a
                    // range of 3, +5 becomes +3.
                    if (sd.RotateSpeedAdd > RotateSpeedChangeRange) sd.RotateSpeedAdd = RotateSpeedChangeRange;
                    if (sd.RotateSpeedAdd < -RotateSpeedChangeRange) sd.RotateSpeedAdd = -RotateSpeedChangeRange;
                    // Output speed accumulates from the previous output, not from the measured
                    // speed. Previous 60 plus 3 gives 63, clamped to the range 0 to
                    // MaxRotatingSpeed.
                    sd.OutPutRotateSpeed = lastSD.OutPutRotateSpeed + sd.RotateSpeedAdd;
                    if (sd.OutPutRotateSpeed < new decimal(0)) sd.OutPutRotateSpeed = new decimal(0);
                    if (sd.OutPutRotateSpeed > MaxRotatingSpeed) sd.OutPutRotateSpeed = MaxRotatingSpeed;
                    listTRS_StepData.Add(sd);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
            }
        }
        /// <summary>
        /// Arms the one-shot timer for Intervals seconds, with period -1 meaning no repeat. An
        /// interval of 0.5 gives 500 ms, and fractions of a millisecond are dropped. A value that
        /// converts below -1 throws, and the exception is shown and logged.
        /// </summary>
        private void mixerStation_RotatingSpeedWriteComplete()
        {
            try
            {
                if (this.TRSTimer != null)
                {
                    TRSTimer.Change(decimal.ToInt32(Intervals * 1000), -1);//启动计时器
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
            }
        }
        /// <summary>
        /// Loads the ten slope-control parameters from the XML file's "row" table by ParamName,
        /// using the first matching row for each. It returns true only if the file exists, the
        /// table has rows and every name is found. Fields are assigned in order, so a missing later
        /// name leaves the earlier fields already updated.
        /// </summary>
        private bool TRSParamInitialization()
        {
            try
            {
                DataSet dsParam = new DataSet();
                // The file path is relative to the application's startup directory.
                string xmlPath = System.Windows.Forms.Application.StartupPath + "\\XML\\TemperatureRiseSlope.xml";
                if (File.Exists(xmlPath))
                {
                    dsParam.ReadXml(xmlPath);
                }
                else
                {
                    return false;
                }
                if (dsParam.Tables.Count > 0 && dsParam.Tables.Contains("row") && dsParam.Tables["row"].Rows.Count > 0)
                {

                    DataRow[] rows = dsParam.Tables["row"].Select("ParamName='RotatingSpeed1'");
                    if (rows.Length<1)return false;
                    RotatingSpeed01 = decimal.Parse(rows[0]["ParamValue"].ToString());
                    rows = dsParam.Tables["row"].Select("ParamName='RotatingSpeed2'");
                    if (rows.Length<1)return false;
                    RotatingSpeed02 = decimal.Parse(rows[0]["ParamValue"].ToString());
                    rows = dsParam.Tables["row"].Select("ParamName='RiseTime1'");
                    if (rows.Length < 1) return false;
                    TemperatureRiseTime01 = decimal.Parse(rows[0]["ParamValue"].ToString());
                    rows = dsParam.Tables["row"].Select("ParamName='RiseTime2'");
                    if (rows.Length < 1) return false;
                    TemperatureRiseTime02 = decimal.Parse(rows[0]["ParamValue"].ToString());
                    rows = dsParam.Tables["row"].Select("ParamName='SamplingInterval'");
                    if (rows.Length < 1) return false;
                    Intervals = decimal.Parse(rows[0]["ParamValue"].ToString());
                    rows = dsParam.Tables["row"].Select("ParamName='RotateSpeedChangeRange'");
                    if (rows.Length < 1) return false;
                    // RotateSpeedChangeRange is parsed as an int, unlike the others. A value such
                    // as 2.5 throws, the message box shows the error, and the load returns false.
                    RotateSpeedChangeRange = int.Parse(rows[0]["ParamValue"].ToString());
                    rows = dsParam.Tables["row"].Select("ParamName='OutputGain'");
                    if (rows.Length < 1) return false;
                    OutputGain = decimal.Parse(rows[0]["ParamValue"].ToString());
                    rows = dsParam.Tables["row"].Select("ParamName='ConversionFactor'");
                    if (rows.Length < 1) return false;
                    ConversionFactor = decimal.Parse(rows[0]["ParamValue"].ToString());
                    rows = dsParam.Tables["row"].Select("ParamName='TemperatureTolerance'");
                    if (rows.Length < 1) return false;
                    TemperatureTolerance = decimal.Parse(rows[0]["ParamValue"].ToString());
                    rows = dsParam.Tables["row"].Select("ParamName='MaxRotatingSpeed'");
                    if (rows.Length < 1) return false;
                     MaxRotatingSpeed= decimal.Parse(rows[0]["ParamValue"].ToString());
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Parse and read failures are shown to the user but not logged, and they report
                // false so slope control does not start.
                MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Writes the current parameter values back into the rows already present and rewrites the
        /// whole file. Names missing from the file are not added. If the file is missing or its
        /// table has no rows, nothing is written.
        /// </summary>
        private void TRSParamSave()
        {
            try
            {
                DataSet dsParam = new DataSet();
                string xmlPath = System.Windows.Forms.Application.StartupPath + "\\XML\\TemperatureRiseSlope.xml";
                if (File.Exists(xmlPath))
                {
                    dsParam.ReadXml(xmlPath);
                }
                if (dsParam.Tables.Count > 0 && dsParam.Tables.Contains("row") && dsParam.Tables["row"].Rows.Count > 0)
                {

                    DataRow[] rows = dsParam.Tables["row"].Select("ParamName='RotatingSpeed1'");
                    if (rows.Length > 0) rows[0]["ParamValue"] = RotatingSpeed01;
                    rows = dsParam.Tables["row"].Select("ParamName='RotatingSpeed2'");
                    if (rows.Length > 0) rows[0]["ParamValue"] = RotatingSpeed02;
                    rows = dsParam.Tables["row"].Select("ParamName='RiseTime1'");
                    if (rows.Length > 0) rows[0]["ParamValue"] = TemperatureRiseTime01;
                    rows = dsParam.Tables["row"].Select("ParamName='RiseTime2'");
                    if (rows.Length > 0) rows[0]["ParamValue"] = TemperatureRiseTime02;
                    rows = dsParam.Tables["row"].Select("ParamName='SamplingInterval'");
                    if (rows.Length > 0) rows[0]["ParamValue"] = Intervals;
                    rows = dsParam.Tables["row"].Select("ParamName='RotateSpeedChangeRange'");
                    if (rows.Length > 0) rows[0]["ParamValue"] = RotateSpeedChangeRange;
                    rows = dsParam.Tables["row"].Select("ParamName='OutputGain'");
                    if (rows.Length > 0) rows[0]["ParamValue"] = OutputGain;
                    rows = dsParam.Tables["row"].Select("ParamName='ConversionFactor'");
                    if (rows.Length > 0) rows[0]["ParamValue"] = ConversionFactor;
                    rows = dsParam.Tables["row"].Select("ParamName='TemperatureTolerance'");
                    if (rows.Length > 0) rows[0]["ParamValue"] = TemperatureTolerance;
                    rows = dsParam.Tables["row"].Select("ParamName='MaxRotatingSpeed'");
                    if (rows.Length > 0) rows[0]["ParamValue"] = MaxRotatingSpeed;
                    dsParam.WriteXml(xmlPath);
                }
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Persistence helpers hand the record to b_Process. A failure is logged and shown but not
        /// rethrown, so the slope loop keeps running after a failed insert. A message box raised
        /// from the timer thread blocks that tick until it is dismissed.
        /// </summary>
        private void Save_TRS_DataCollection(TRS_DataCollection td)
        {
            try
            {
                b_Process.AddTRS_DataCollection(td);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
                MessageBox.Show(ex.Message);
            }
        }
        private void Save_TRS_StepData(TRS_StepData sd)
        {
            try
            {
                b_Process.AddTRS_StepData(sd);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
                MessageBox.Show(ex.Message);
            }
        }
        private void Save_TRS_Parameter(TRS_Parameter tp)
        {
            try
            {
                b_Process.AddTRS_Parameter(tp);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
                MessageBox.Show(ex.Message);
            }
        }
        //工艺继续
        private void mixerStation_ProcessContinueComplete(string ScaleType)
        {
            try
            {

                arrLogLines = new ArrayList();
                arrLogLines.Add("密炼机工艺继续执行完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.NESSAGE, "process");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
            }
        }

        //工艺取消
        private void mixerStation_ProcessCancelComplete(string ScaleType)
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("密炼机工艺取消执行完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.NESSAGE, "process");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
            }
        }
        /// <summary>
        /// Resumes a paused process only while the mixer is in control mode, and returns whether it
        /// did. It returns false outside control mode or on any exception.
        /// </summary>
        bool mixerPasuse_ProcessContinue(object EventArgs)
        {
            try
            {
                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("密炼机工艺继续");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.NESSAGE, "process");
                    // The flag is set to Continue before the command is sent, and
                    // ProcessRunComplete reads it to choose the next action. It is set even when
                    // mixerStation is null and no command goes out.
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = ProcessExecute.ProcessContinue;//进入继续状态
                    if (mixerStation != null)
                    {
                        mixerStation.ProcessContinueRun();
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.STACK);
                return false;
            }
        }
        #endregion
    }
}
