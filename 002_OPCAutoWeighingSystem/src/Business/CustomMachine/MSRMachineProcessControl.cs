/*
 * Couples a mixer's process control to the weighing machine it extends, and lets an operator
 * start, pause, continue, skip or cancel a mixing process. The PLC door, ram, motor and pause
 * signals are mirrored into MixerStateNotify, and most branches check MixerControlMode there
 * before acting. A process runs as a chain of callbacks through MixerStationEx: write parameters,
 * save the start time, start, collect the completion parameters, then initialize. After
 * initialization MixerProcessEnd records the batch and either writes the next batch or resets the
 * station. A background task posts pressure, speed, temperature, power and current readings every
 * ten seconds while the process is RUNNING.
 */
using OPC.AutoWeighingSystem.Business.CustomScale;
using OPC.AutoWeighingSystem.Business.WinForm;
using AutoScale.IDAL;
using AutoScale.Model;
using AutoScale.Model.AWS;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemEnum;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.CustomNotify;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    using Common = global::Common;

    /// <summary>
    ///  胶料密炼线机
    /// </summary>
    public class MSRMachineProcessControl : MSRMachine
    {

        /// <summary>
        /// 密炼工艺控件
        /// </summary>
        private MixerStationEx mixerStation;

        /// <summary>
        /// Pause dialog owned by the main window; pause-complete callbacks show it, and its
        /// Continue, Skip and Cancel buttons call the handlers below.
        /// </summary>
        private MixerPause mixerPause;
        /// <summary>
        /// Chart window bound to the live mixer parameters; it is shown when the process button is
        /// clicked while the process is RUNNING.
        /// </summary>
        private MixerChart mc;

        /// <summary>
        /// Points the default style key of this control at CustomProcessTemplate, so the control
        /// takes the template registered for that type rather than one of its own.
        /// </summary>
        static MSRMachineProcessControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MSRMachineProcessControl), new FrameworkPropertyMetadata(typeof(CustomProcessTemplate)));
        }

        /// <summary>
        /// 胶料线Control
        /// </summary>
        /// <param name="systemSetting">软件设置</param>
        public MSRMachineProcessControl(SystemSetting systemSetting)
            : base(systemSetting)
        {
            // The station gets the same MixerRealTimeValueNotify and CurrentProcessWorkOrder
            // objects this machine uses, so both sides read and write one shared process state. It
            // is created before any handler runs, and the null checks on mixerStation further down
            // guard calls made through it.
            mixerStation = new MixerStationEx(IOPCServer, IDeviceChannel, systemSetting, MixerRealTimeValueNotify, CurrentProcessWorkOrder);
            mixerStation.MixerProcessCancelComplete += mixerStation_MixerProcessCancelComplete;
            mixerStation.MixerProcessContinueComplete += mixerStation_MixerProcessContinueComplete;
            mixerStation.MixerProcessInitializeComplete += mixerStation_MixerProcessInitializeComplete;
            mixerStation.MixerProcessPauseComplete += mixerStation_MixerProcessPauseComplete;
            // Reset completion passes a flag: true ends in IDLE, false retries with
            // ProcessInitialize(false) (see mixerStation_MixerResetComplete).
            mixerStation.MixerResetComplete += new MixerStationEx.ProcessEventArgs(mixerStation_MixerResetComplete);
            mixerStation.MixerProcessStartComplete += mixerStation_MixerProcessStartComplete;
            mixerStation.MixerProcessWriteComplete += mixerStation_MixerProcessWriteComplete;
            mixerStation.ProcessCompleteParameter += mixerStation_ProcessCompleteParameter;

            // Each pause button handler returns a bool: true only when the mixer is in PC control
            // mode and the command was sent without an exception.
            mixerPause = new MixerPause();
            mixerPause.Continue += new MixerPause.WindowEventArgs(mixerPause_Continue);
            mixerPause.Skip += new MixerPause.WindowEventArgs(mixerPause_Skip);
            mixerPause.Cancel += new MixerPause.WindowEventArgs(mixerPause_Cancel);
            // Application.Current.MainWindow must exist when this constructor runs, because both
            // windows are given it as their owner.
            mixerPause.Owner = Application.Current.MainWindow;

            
            // The chart takes the realtime parameter object itself, so it shows values as the
            // station updates them.
            mc = new MixerChart(MixerRealTimeValueNotify.mixerRealTimeParameterNotify);
            mc.Owner = Application.Current.MainWindow;

            // Started last, so the collection loop only begins once the station and the windows
            // exist.
            AddProcessDataCollectionRealTime();
        }

        /// <summary>
        /// In PC control mode this decides whether a batch can start at all. The main scale needs a
        /// matching batch formula. The rubber scale can start when one of its sections is in
        /// DownloadFormula and none is in Discharge. If either scale starts, the process detail is
        /// loaded, MState becomes RUNNING and the first work order is marked BatchStart. If nothing
        /// can start, or the list of work orders is empty, the PC control signal is reset. In local
        /// mode the base flow runs unchanged.
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                // MixerControlMode is set by the PlasticDoorLockedInPlace override further down,
                // so this branch follows that PLC signal.
                if (MixerStateNotify.MixerControlMode)
                {
                    //当前为工控端
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0} 当前为工控端，执行工控计量流程", "PLCRuning"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Ordinary);

                    // Only the first work order in listWorkOrders is used; its LineNo selects the
                    // formulas for both scales.
                    if (listWorkOrders.Count > 0)
                    {
                        bool flag = false;
                        //找到本秤上的工单数据
                        bool Mflag = OnUpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                        // flag records whether at least one scale was started; the main scale sets
                        // it here, and the rubber scale can set it later.
                        if (Mflag)
                        {
                            flag = true;
                            this.BatchStartMetering();
                        }

                        // The rubber work order is disposed and reloaded from the same line before
                        // its sections are checked, so the check reads the state of the current
                        // formula.
                        if (SystemSetting.RubberScaleExist)
                        {
                            if (listWorkOrders.Count > 0)
                            {

                                // Example: rubber sections in states {DownloadFormula, Weighing}
                                // give one DownloadFormula and no Discharge, so the rubber scale
                                // starts; {DownloadFormula, Discharge} leaves it idle.
                                CurrentRubberWorkOrder.Dispose();
                                //找到胶料上的工单数据
                                OnUpdateRubberFormula(listWorkOrders[0].LineNo, 0, 0);
                            }

                            //检测胶料秤游离
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.DownloadFormula).Count() > 0)
                            {
                                //检测胶料秤能不能成打
                                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Discharge).Count() == 0)
                                {
                                    flag = true;
                                    RubberScale.MeasurementStart();
                                }
                            }
                        }
                        // Example: the main formula is not found, but a rubber section is ready;
                        // flag is still true, so the batch is marked started for the rubber scale
                        // alone.
                        if (flag)
                        {



                            try
                            {
                                // Errors in this block are logged as anomalies and do not reach
                                // the outer catch, so a failed state update does not undo a scale
                                // that has already started.
                                OnUpdateCurrentProcessDetail(listWorkOrders[0].LineNo);

                                // MState must be RUNNING before OnButtonProcess_Click will
                                // respond, so the mixer process can only be started after this
                                // point.
                                MState = RunningState.RUNNING;
                                OnUpdateWorkOrderState(new WorkOrderModel
                                {
                                    OrderState = (int)WorkOrderState.BatchStart,
                                    WorkOrderNo = listWorkOrders[0].WorkOrderNo,
                                });
                            }
                            catch (Exception ex)
                            {
                                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Anomaly);
                            }
                        }
                        else
                        {
                            // Neither scale could start, so the PC control signal is cleared with
                            // PCControlReset(false) and no work order state is written.
                            PCControlReset(false);
                        }
                      
                    }
                    else
                    {
                        // An empty list of work orders takes the same reset path as a batch where
                        // neither scale could start.
                        PCControlReset(false);

                    }
                }
                else
                {
                    //当前为本控端
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0} 当前为本控端，执行本控计量流程", "PLCRuning"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Ordinary);
                    // Local control keeps the metering flow of the base machine with no mixer
                    // coupling.
                    base.OnPLCRunning();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }



        /// <summary>
        /// The base reset runs first, then OnMixerReset, which resets the base mixer state and
        /// sends PCControlReset(true) to the station.
        /// </summary>
        protected override void OnSystemReset()
        {
            base.OnSystemReset();
            OnMixerReset();
        }
        /// <summary>
        /// A local call is passed to the base only in local control mode; in PC control mode the
        /// request is logged and dropped.
        /// </summary>
        protected override void OnLocalCallA()
        {

            try
            {
                // The PC control branch writes a log entry and leaves the base call out, so no
                // local call takes place.
                if (!MixerStateNotify.MixerControlMode)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("当前为本控端，执行叫料流程"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Ordinary);

                    base.OnLocalCallA();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("当前为工控端，工控不支持按钮叫料"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Ordinary);

                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }

        }

        /// <summary>
        /// The base flow is never called here, so a remote call request only produces a log entry
        /// in either mode.
        /// </summary>
        protected override void OnRemoteCallA()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("当前为远端叫料，工控不支持远端叫料"));
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Ordinary);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Pass-through overrides; the rubber call-complete behavior stays that of the base.
        /// </summary>
        protected override void OnRubberLocalCallComplete()
        {
            base.OnRubberLocalCallComplete();
        }

        protected override void OnRubberRemoteCallComplete()
        {

            base.OnRubberRemoteCallComplete();
        }

        /// <summary>
        /// Records the mixer discharge start time in PC control mode. The base is not called, so in
        /// local mode a main discharge start has no effect here.
        /// </summary>
        protected override void OnMainDischargeStart()
        {
            try
            {
                // Same start-time step as OnRubberMiddleDischargeStart, so main and rubber feeding
                // both stamp the discharge start.
                if (this.MixerStateNotify.MixerControlMode)
                {
                    this.OnMixerDischargingStartTime();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Unlike the start handlers, this one is gated on SystemSetting.UseAutomaticControl, not
        /// MixerControlMode. With automatic control it stamps the discharge end time and then
        /// advances the process; otherwise the base next-step logic runs.
        /// </summary>
        protected override void OnMainDischargingCompleteNextProcess()
        {
            try
            {
                // The end time is recorded before the state is advanced, so the completed step
                // keeps its own end time.
                if (this.SystemSetting.UseAutomaticControl)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("主磅投料完成 当前为本工控端，执行工控工艺下一步"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Ordinary);

                    this.OnMixerDischargingEndTime();
                    this.OnMixerProcessUpdateProcessStateAndNextProcess();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("主磅投料完成 当前为本控端，执行本控工艺下一步"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Ordinary);

                    base.OnMainDischargingCompleteNextProcess();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Mirrors OnMainDischargeStart for the rubber scale's middle discharge.
        /// </summary>
        protected override void OnRubberMiddleDischargeStart()
        {
            try
            {
                if (this.MixerStateNotify.MixerControlMode)
                {
                    this.OnMixerDischargingStartTime();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Pass-through; only the remote middle discharge completion is redirected to the mixer
        /// process.
        /// </summary>
        protected override void OnRubberLocalMiddleDischargeComplete()
        {
            base.OnRubberLocalMiddleDischargeComplete();
        }

        /// <summary>
        /// Same pattern as OnMainDischargingCompleteNextProcess: under automatic control the end
        /// time is stamped and the process advances; otherwise the base handles it.
        /// </summary>
        protected override void OnRubberRemoteMiddleDischargeComplete()
        {
            try
            {
                if (this.SystemSetting.UseAutomaticControl)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("胶投料完成 当前为工控端，执行工控工艺下一步"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Ordinary);

                    this.OnMixerDischargingEndTime();
                    this.OnMixerProcessUpdateProcessStateAndNextProcess();
                }
                else
                {
                    base.OnRubberRemoteMiddleDischargeComplete();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// When the rubber scale goes to manual, automatic control still advances the process, but
        /// no discharge end time is written. This override has no try/catch, so exceptions reach
        /// the caller.
        /// </summary>
        protected override void OnRubberRemoteManualComplete()
        {
            if (this.SystemSetting.UseAutomaticControl)
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("胶料秤切手动, 当前为工控端，执行工控工艺下一步"));
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Ordinary);

                this.OnMixerProcessUpdateProcessStateAndNextProcess();
            }
            else
            {
                base.OnRubberRemoteManualComplete();
            }
        }

        /// <summary>
        /// 密炼机写入完成后回调事件处理
        /// </summary>
        void mixerStation_MixerProcessWriteComplete()
        {
            // Second link of the chain: after ProcessWrite has written the parameters, the start
            // parameters are saved and then ProcessStart is called. ProcessStart fires
            // MixerProcessStartComplete when it finishes.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("{0},{1}:密炼机参数及命令写入完成", MixerRealTimeValueNotify.CurrentProcessConfig.Type, MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage));
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                arrLog = new ArrayList();
                arrLog.Add(string.Format("保存工艺开始时间"));
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                // Saves the start time before the station starts, so the record exists before any
                // completion callback can arrive.
                OnMixerProcessStartParameter();
                if (mixerStation != null)
                {
                    mixerStation.ProcessStart();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 密炼机启动完成后回调事件处理
        /// </summary>
        void mixerStation_MixerProcessStartComplete()
        {
            // Third link: after start, the completion parameters are requested; the station later
            // raises ProcessCompleteParameter with them.
            if (mixerStation != null)
            {
                mixerStation.GetProcessCompleteParameter();
            }
        }

        /// <summary>
        /// 密炼机连结包复归完成回调事件处理
        /// </summary>
        /// <param name="boolMixerReset"></param>
        void mixerStation_MixerResetComplete(bool boolMixerReset)
        {
            try
            {
                // true means the reset finished and the process returns to IDLE; false makes the
                // station initialize again with ProcessInitialize(false).
                if (boolMixerReset)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("密炼机复归完成"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                    //密炼机最后回复成功
                    ProcessState = RunningState.IDLE;
                }
                else
                {
                    if (mixerStation != null)
                    {
                        mixerStation.ProcessInitialize(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 密炼机暂停完成后回调事件处理
        /// </summary>
        void mixerStation_MixerProcessPauseComplete()
        {
            try
            {
                //显示窗体
                this.mixerPause.Dispatcher.Invoke(new Action(() =>
                {
                    // Runs through the pause window's dispatcher, because the callback may arrive
                    // off the UI thread.
                    mixerPause.Show();
                }));
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 密炼机初始化完成后回调事件处理
        /// </summary>
        /// <param name="b"> true 密炼机初始化成功，工艺启动执行 false 密炼机初始化失败，工艺启动无法执行</param>
        void mixerStation_MixerProcessInitializeComplete(bool b)
        {


            // Initialization runs after each process step (OnMixerProcessEndRun calls
            // ProcessInitialize(true)). Success goes on to batch bookkeeping in MixerProcessEnd.
            // Failure disposes the current process config and returns ProcessState to IDLE, which
            // stops the collection loop from sending samples.
            if (b)
            {
                //密炼机初始化成功 工艺启动成功
                MixerProcessEnd();
            }
            else
            {
                //密炼机初始化失败 工艺启动失败
                MixerRealTimeValueNotify.CurrentProcessConfig.Dispose();
                //复位
                ProcessState = RunningState.IDLE;

            }
        }

        /// <summary>
        /// 密炼机继续完成后回调事件处理
        /// </summary>
        void mixerStation_MixerProcessContinueComplete()
        {
            try
            {
                // Continue and cancel completions only write to the process log; the state changes
                // happen in the pause handlers and the reset callbacks.
                arrLog = new ArrayList();
                arrLog.Add(string.Format("密炼机工艺继续执行完成"));
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 密炼机取消完成后回调事件处理
        /// </summary>
        void mixerStation_MixerProcessCancelComplete()
        {
            try
            {
                //工艺取消完成
                arrLog = new ArrayList();
                arrLog.Add(string.Format("密炼机工艺取消执行完成"));
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 密炼机工艺结束后回调事件处理
        /// </summary>
        void mixerStation_ProcessCompleteParameter(ProcessConfigModel ProcessConfigModel)
        {
            try
            {
                // Fourth link: the end time and end power are saved, the completion values are
                // logged to the Parameters log, and OnMixerProcessComplete is signalled.
                arrLog = new ArrayList();
                arrLog.Add(string.Format("保存工艺结束时间"));
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                // Saving comes before the log lines, so an exception while building the log cannot
                // lose the stored completion data.
                OnMixerProcessCompleteParameter(ProcessConfigModel);//保存完成工艺的结束时间和工艺结束功率
                arrLog = new ArrayList();
                arrLog.Add(string.Format("工单号：" + ProcessConfigModel.WorkOrderNo));
                arrLog.Add(string.Format("批次：" + ProcessConfigModel.Batch));
                arrLog.Add(string.Format("歩序：" + ProcessConfigModel.Type));
                arrLog.Add(string.Format("时间：" + ProcessConfigModel.MixingTime));
                arrLog.Add(string.Format("功率：" + ProcessConfigModel.Power));
                arrLog.Add(string.Format("压力：" + ProcessConfigModel.Pressure));
                arrLog.Add(string.Format("速度：" + ProcessConfigModel.Speed));
                arrLog.Add(string.Format("温度：" + ProcessConfigModel.Temperature));
                arrLog.Add(string.Format("电流：" + ProcessConfigModel.Current));
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "Parameters");
                // Called last, after the data is saved, so code reacting to completion sees the
                // stored end values.
                OnMixerProcessComplete();//工艺结束
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// mixerPause_Cancel执行过程中（密炼 秤）
        /// </summary>
        private bool mixerPause_Cancel(Object EventArgs)
        {
            try
            {
                // Cancel needs PC control mode; in local mode it is refused and false goes back to
                // the pause window.
                if (MixerStateNotify.MixerControlMode)
                {
                    //取消工艺，直接初始化
                    //密炼机停止，直接初始化，继续工艺直接初始化，改变步序，和状态，适合与直接初始化
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("密炼机工艺取消，密炼机初始化"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                    // ProcessExecute is set before the station is reset, so callbacks raised by
                    // the reset see the cancel mark.
                    MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute = ProcessExecute.ProcessCancel;
                    if (mixerStation != null)
                    {
                        // Cancel resets the station with false; OnMixerReset passes true to the
                        // same call.
                        mixerStation.PCControlReset(false);
                    }
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("取消工艺必须在工控状态下，本空状态下无法取消工艺"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// mixerPause_Skip执行过程中（密炼 秤）
        /// </summary>
        private bool mixerPause_Skip(Object EventArgs)
        {
            try
            {
                if (MixerStateNotify.MixerControlMode)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("密炼机工艺取消"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                    // Skip marks ProcessSkip and then sends ProcessCancel to the station, so the
                    // running step ends and the mark tells skip apart from cancel.
                    MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute = ProcessExecute.ProcessSkip;
                    if (mixerStation != null)
                    {
                        // A null station still returns true; the skip mark is set even if no
                        // command is sent.
                        mixerStation.ProcessCancel();
                    }
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("跳过工艺必须在工控状态下，本空状态下无法跳过工艺"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// mixerPause_Continue执行过程中（密炼机 秤）
        /// </summary>
        private bool mixerPause_Continue(Object EventArgs)
        {
            try
            {
                if (MixerStateNotify.MixerControlMode)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("密炼机工艺继续"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                    // Continue marks ProcessContinue before resuming, so
                    // MixerProcessContinueComplete runs with the mark already set.
                    MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute = ProcessExecute.ProcessContinue;
                    if (mixerStation != null)
                    {
                        mixerStation.ProcessContinue();
                    }
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("继续工艺必须在工控状态下，本空状态下无法继续工艺"));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }
        /// <summary>
        /// Entry point of the process chain: writing the parameters leads, through the callbacks
        /// above, to start and completion.
        /// </summary>
        protected override void OnMixerProcessWrite()
        {
            try
            {
                if (mixerStation != null)
                {
                    mixerStation.ProcessWrite();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Called at the end of a process run; initializing with true leads to
        /// mixerStation_MixerProcessInitializeComplete and then MixerProcessEnd.
        /// </summary>
        protected override void OnMixerProcessEndRun()
        {
            try
            {
                if (mixerStation != null)
                {
                    mixerStation.ProcessInitialize(true);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// In remote mode, the end of the mixer's main step starts a middle discharge of the first
        /// line in strLineNo. The queue check means that line is queued and discharged only once,
        /// even if the callback repeats.
        /// </summary>
        protected override void OnMixerMainProcessComplete()
        {
            try
            {
                if (MachineParametersNotify.Remote)
                {
                    // An empty strLineNo means there is no line to discharge, so nothing is
                    // queued.
                    if (strLineNo.Length > 0)
                    {
                        // Example: strLineNo = {"A"} and the queue already holds "A"; nothing is
                        // added and MiddleStartDischarge is not called.
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            this.FeedingSelectQueue.Add(new CallSelectModel { LineNo = strLineNo[0] });
                            this.MiddleStartDischarge();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Same guard for the rubber scale, using the fixed key "Rubber": the first completion
        /// queues it and runs the remote rubber call-complete logic; later ones are ignored while
        /// the entry stays queued.
        /// </summary>
        protected override void OnMixerRubberProcessComplete()
        {
            try
            {
                if (MachineParametersNotify.Remote)
                {
                    // The membership test compares LineNo strings, so any other entry with LineNo
                    // "Rubber" also blocks a new one.
                    if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                    {
                        this.RubberFeedingQueue.Add(new CallSelectModel { LineNo = "Rubber" });
                        this.OnRubberRemoteCallComplete();
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Each overriding property below stores the PLC signal in the base and copies it to the
        /// matching MixerStateNotify flag, which is read by the start checks in
        /// OnButtonProcess_Click.
        /// </summary>
        protected override bool IntoTheRubbeDoorOpenInPlace
        {
            get
            {
                return base.IntoTheRubbeDoorOpenInPlace;
            }
            set
            {
                base.IntoTheRubbeDoorOpenInPlace = value;
                MixerStateNotify.FeedingDoorOpenEnough = value;
            }
        }
        protected override bool IntoTheRubbeDoorLockedInPlace
        {
            get
            {
                return base.IntoTheRubbeDoorLockedInPlace;
            }
            set
            {
                base.IntoTheRubbeDoorLockedInPlace = value;
                MixerStateNotify.FeedingDoorCloseEnough = value;
            }
        }
        protected override bool HeavyHammerInPlaceOn
        {
            get
            {
                return base.HeavyHammerInPlaceOn;
            }
            set
            {
                base.HeavyHammerInPlaceOn = value;
                MixerStateNotify.TopRamUpEnough = value;
            }
        }
        protected override bool HeavyHammerInPlaceOff
        {
            get
            {
                return base.HeavyHammerInPlaceOff;
            }
            set
            {
                base.HeavyHammerInPlaceOff = value;
                MixerStateNotify.TopRamMiddleEnough = value;
            }
        }

        protected override bool PlasticDoorOpenInPlace
        {
            get
            {
                return base.PlasticDoorOpenInPlace;
            }
            set
            {
                base.PlasticDoorOpenInPlace = value;
                MixerStateNotify.OpenDischargeDoorEnough = value;
            }
        }
        protected override bool PlasticDoorCloseInPlace
        {
            get
            {
                return base.PlasticDoorCloseInPlace;
            }
            set
            {
                base.PlasticDoorCloseInPlace = value;
                MixerStateNotify.CloseDischargeDoorEnough = value;
            }
        }
        /// <summary>
        /// This signal feeds MixerStateNotify.MixerControlMode, so it decides between the PC
        /// control and local branches across this class.
        /// </summary>
        protected override bool PlasticDoorLockedInPlace
        {
            get
            {
                return base.PlasticDoorLockedInPlace;
            }
            set
            {
                base.PlasticDoorLockedInPlace = value;
                MixerStateNotify.MixerControlMode = value;
            }
        }
        protected override bool PlasticDoorLockInPlace
        {
            get
            {
                return base.PlasticDoorLockInPlace;
            }
            set
            {
                base.PlasticDoorLockInPlace = value;
                MixerStateNotify.DischargeDoorLockEnough = value;
            }
        }
        protected override bool PlasticDoorUnLockInPlace
        {
            get
            {
                return base.PlasticDoorUnLockInPlace;
            }
            set
            {
                base.PlasticDoorUnLockInPlace = value;
                MixerStateNotify.DischargeDoorUnLockEnough = value;
            }
        }
        protected override bool TheMotorStop
        {
            get
            {
                return base.TheMotorStop;
            }
            set
            {
                base.TheMotorStop = value;
                MixerStateNotify.HostMotorStop = value;
            }
        }
        protected override bool TheMotorRunning
        {
            get
            {
                return base.TheMotorRunning;
            }
            set
            {
                base.TheMotorRunning = value;
                MixerStateNotify.HostMotorRun = value;
            }
        }
        /// <summary>
        /// The pause signal goes to MixerStateNotify and also to the station's pause monitor
        /// device, so the station can see a pause raised by the PLC.
        /// </summary>
        protected override bool MixerToSuspend
        {
            get
            {
                return base.MixerToSuspend;
            }
            set
            {
                base.MixerToSuspend = value;
                MixerStateNotify.MixerPause = value;
                // Before the station exists, only the MixerStateNotify flag is updated.
                if (this.mixerStation != null)
                {
                    this.mixerStation.IMonitorDevicePause.DeviceValue = value;
                }
            }
        }
        protected override bool IntoTheRubberDoorOpen 
        { 
            get{ 
            return base.IntoTheRubberDoorOpen;
            } 
            set
            {
                base.IntoTheRubberDoorOpen = value;
                MixerStateNotify.FeedingDoorOpen = value;
            }
        }
        protected override bool IntoTheRubberDoorClose
        {
            get
            {
                return base.IntoTheRubberDoorClose;
            }
            set
            {
                base.IntoTheRubberDoorClose = value;
                MixerStateNotify.FeedingDoorClose = value;
            }
        }
        protected override bool HeavyHammerRise 
        {
            get
            {
                return base.HeavyHammerRise;
            }
            set
            {
                base.HeavyHammerRise = value;
                MixerStateNotify.TopRamUp = value;
            }
        }
        protected override bool HeavyHammerDown
        {
            get
            {
                return base.HeavyHammerDown;
            }
            set
            {
                base.HeavyHammerDown = value;
                MixerStateNotify.TopRamDown = value;
            }
        }
        protected override bool ThePlasticDoorOpens 
        {
            get
            {
                return base.ThePlasticDoorOpens;
            }
            set
            {
                base.ThePlasticDoorOpens = value;
                MixerStateNotify.OpenDischargeDoor = value;
            }
        }
        protected override bool ThePlasticDoorClose
        {
            get
            {
                return base.ThePlasticDoorClose;
            }
            set
            {
                base.ThePlasticDoorClose = value;
                MixerStateNotify.CloseDischargeDoor = value;
            }
        }
        protected override bool RowOfPlasticDoorLock
        {
            get
            {
                return base.RowOfPlasticDoorLock;
            }
            set
            {
                base.RowOfPlasticDoorLock = value;
                MixerStateNotify.DischargeDoorLock = value;
            }
        }
        protected override bool RowOfPlasticDoorUnLock { 
            get
            {
                return base.RowOfPlasticDoorUnLock;
            }
            set
            {
                base.RowOfPlasticDoorUnLock = value;
                MixerStateNotify.DischargeDoorUnLock = value;
            }
        }
        /// <summary>
        /// 工艺Ready完成后回调事件处理
        /// </summary>
        private void ProcessRunStart()
        {
            // Starts the chain after a start from the button: the current step is updated, and
            // only if that succeeds are the parameters written. Writing leads to
            // MixerProcessWriteComplete.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("密炼机初始化完成"));
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");

                //更新配方参数
                if (this.UpdateCurrentProcessStep())
                {
                    if (mixerStation != null)
                    {
                        this.mixerStation.ProcessWrite();
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Batch bookkeeping after a successful initialization. It runs on a new Task, so the
        /// station's callback returns at once and the database work happens off that thread.
        /// </summary>
        private void MixerProcessEnd()
        {
            try
            {
                // Exceptions inside the task are logged in the task; the outer catch only covers
                // creating and starting it.
                Task taskProcessRunStart = new Task(() =>
                {
                    try
                    {
                        AutoScale.Model.AWS.WorkOrderCompletionModel workOrderCompletionModel;
                        bool b;
                        try
                        {
                            // The completion record and the finished batch update use CurrentBatch
                            // before it is incremented, so they describe the batch that just
                            // ended.
                            workOrderCompletionModel = new AutoScale.Model.AWS.WorkOrderCompletionModel();
                            workOrderCompletionModel.WorkOrderNo = this.CurrentProcessWorkOrder.WorkOrderNo;
                            workOrderCompletionModel.Batch = this.CurrentProcessWorkOrder.CurrentBatch;
                            this.AddWorkOrderCompletion(workOrderCompletionModel);

                            // If these writes fail, the error is logged as an anomaly and the
                            // batch decision below still runs.
                            b = this.b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel
                            {
                                FinishBatchNum = this.CurrentProcessWorkOrder.CurrentBatch,
                                WorkOrderNo = this.CurrentProcessWorkOrder.WorkOrderNo,
                            });
                        }
                        catch (Exception ex)
                        {
                            Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Anomaly);
                        }

                        // Example: FinishBatch 5 and CurrentBatch 3; CurrentBatch becomes 4, the
                        // state is refreshed and the next step is written, which starts the chain
                        // again. With FinishBatch 3 and CurrentBatch 3, the work order state is
                        // written and the station is reset.
                        if (this.CurrentProcessWorkOrder.FinishBatch > this.CurrentProcessWorkOrder.CurrentBatch)
                        {
                            this.CurrentProcessWorkOrder.CurrentBatch += 1;
                            this.OnUpdateCurrentProcessState();
                            //工艺执行完成后要，下一stepno执行工艺
                            if (this.UpdateCurrentProcessStep())
                            {
                                // The next write only happens when UpdateCurrentProcessStep
                                // returns true; otherwise the process stays where it is.
                                if (mixerStation != null)
                                {
                                    this.mixerStation.ProcessWrite();
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                // The state is BatchFinish when FinishBatch >= Batch or isComplete
                                // is set, and BatchExecute otherwise. Example: FinishBatch 3,
                                // Batch 5, isComplete false gives BatchExecute.
                                OnUpdateWorkOrderState(new WorkOrderModel
                                {
                                    OrderState = (int)(this.CurrentProcessWorkOrder.FinishBatch >= this.CurrentProcessWorkOrder.Batch ? WorkOrderState.BatchFinish : this.CurrentProcessWorkOrder.isComplete ? WorkOrderState.BatchFinish : WorkOrderState.BatchExecute),
                                    WorkOrderNo = this.CurrentProcessWorkOrder.WorkOrderNo,
                                });
                            }
                            catch (Exception ex)
                            {
                                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Anomaly);
                            }

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("PC Ready 讯号 OFF 启动"));
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Ordinary);
                            // The PC ready signal is cleared whatever state was written, and also
                            // when writing the state threw.
                            PCControlReset(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.Log.GetIns().WriteErrorLog(ex);
                    }
                });
                taskProcessRunStart.Start();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }


        /// <summary>
        /// 添加工艺参数报表实时值
        /// </summary>
        private void AddProcessDataCollectionRealTime()
        {
            try
            {
                // One list is shared by all iterations; it is cleared only when it is refilled, so
                // a list filled earlier stays in it until the next fill.
                List<ProcessDataCollectionModel> listProcessDataCollectionModels = new List<ProcessDataCollectionModel>();
                Task taskDataCollection = new Task(() =>
                {
                    try
                    {
                        // The loop has no exit condition of its own; the inner catch logs each
                        // failure and the loop goes on after the sleep.
                        while (true)
                        {
                            try
                            {
                                //开启工艺肯定有工单这个逻辑在执行之前有判断
                                if (this.ProcessState == RunningState.RUNNING)
                                {
                                    // Samples are built only when a work order number is set and a
                                    // process config is present; the realtime values come from the
                                    // object shared with the station.
                                    if (this.CurrentProcessWorkOrder.WorkOrderNo != "" && this.CurrentProcessWorkOrder.WorkOrderNo != null)
                                    {
                                        if (this.MixerRealTimeValueNotify.CurrentProcessConfig != null)
                                        {
                                            // Five rows per sample (pressure, speed, temperature,
                                            // power, current), each tagged with the work order,
                                            // the current batch, LineID 1, MachineType 1 and the
                                            // process type.
                                            listProcessDataCollectionModels.Clear();
                                            listProcessDataCollectionModels.Add(new ProcessDataCollectionModel { WorkOrderNo = this.CurrentProcessWorkOrder.WorkOrderNo, Batch = this.CurrentProcessWorkOrder.CurrentBatch, LineID = 1, MachineType = 1, ProcessType = this.MixerRealTimeValueNotify.CurrentProcessConfig.Type, AttributeID = "Pressure", AttributeName = "压力", AttributeValue = this.MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Pressure.ToString() });
                                            listProcessDataCollectionModels.Add(new ProcessDataCollectionModel { WorkOrderNo = this.CurrentProcessWorkOrder.WorkOrderNo, Batch = this.CurrentProcessWorkOrder.CurrentBatch, LineID = 1, MachineType = 1, ProcessType = this.MixerRealTimeValueNotify.CurrentProcessConfig.Type, AttributeID = "Speed", AttributeName = "转速", AttributeValue = this.MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Speed.ToString() });
                                            listProcessDataCollectionModels.Add(new ProcessDataCollectionModel { WorkOrderNo = this.CurrentProcessWorkOrder.WorkOrderNo, Batch = this.CurrentProcessWorkOrder.CurrentBatch, LineID = 1, MachineType = 1, ProcessType = this.MixerRealTimeValueNotify.CurrentProcessConfig.Type, AttributeID = "Temperature", AttributeName = "温度", AttributeValue = this.MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Temperature.ToString() });
                                            listProcessDataCollectionModels.Add(new ProcessDataCollectionModel { WorkOrderNo = this.CurrentProcessWorkOrder.WorkOrderNo, Batch = this.CurrentProcessWorkOrder.CurrentBatch, LineID = 1, MachineType = 1, ProcessType = this.MixerRealTimeValueNotify.CurrentProcessConfig.Type, AttributeID = "Power", AttributeName = "功率", AttributeValue = this.MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Power.ToString() });
                                            listProcessDataCollectionModels.Add(new ProcessDataCollectionModel { WorkOrderNo = this.CurrentProcessWorkOrder.WorkOrderNo, Batch = this.CurrentProcessWorkOrder.CurrentBatch, LineID = 1, MachineType = 1, ProcessType = this.MixerRealTimeValueNotify.CurrentProcessConfig.Type, AttributeID = "Current", AttributeName = "电流", AttributeValue = this.MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Current.ToString() });
                                        }
                                    }
                                    // The list is posted on every RUNNING iteration while it holds
                                    // rows.
                                    if (listProcessDataCollectionModels.Count > 0)
                                    {
                                        this.OnAddProcessDataCollectionRealTime(listProcessDataCollectionModels);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Anomaly);
                            }
                            // The ten-second sleep sits outside the inner try, so the interval
                            // holds even after an exception in an iteration.
                            Thread.Sleep(10000);
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Anomaly);
                    }
                });
                taskDataCollection.Start();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// The process button only acts while the batch is RUNNING (MState). From IDLE it tries to
        /// start the mixer; from Ready it clears the start alarms and goes back to IDLE; from
        /// RUNNING it shows the chart. Other states do nothing.
        /// </summary>
        protected override void OnButtonProcess_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // MState is set to RUNNING in OnPLCRunning once a scale has started a batch.
                if (this.MState == RunningState.RUNNING)
                {
                    switch (ProcessState)
                    {
                        case RunningState.IDLE:
                            // The state becomes Ready before any check, so a start that fails
                            // leaves it in Ready, and the next click clears the start alarms.
                            this.ProcessState = RunningState.Ready;
                            // 系统正常判断
                            if (!AlarmNotify.MixerCommunicationAbnormal
                                && !AlarmNotify.MixerCurrentTooHigh
                                && !AlarmNotify.MixerDischargeGateAbnormal
                                && !AlarmNotify.MixerDischargeGateBoltAbnormal
                                && !AlarmNotify.MixerRubberFeedingGateAbnormal
                                && !AlarmNotify.MixerTemperatureTooHigh
                                && !AlarmNotify.MixerTopRamAbnormal)
                            {
                                // Every interlock must hold: motor running, top ram up, feeding
                                // door open, discharge door closed, PC control mode and remote
                                // mode.
                                if (MixerStateNotify.HostMotorRun && MixerStateNotify.TopRamUpEnough && MixerStateNotify.FeedingDoorOpenEnough
                                    && MixerStateNotify.CloseDischargeDoorEnough && MixerStateNotify.MixerControlMode && MachineParametersNotify.Remote)
                                {
                                    // With ReverseOrFallen set (logged as the tilting type) the
                                    // discharge door lock is not checked; the other type (logged
                                    // as drop type) also needs DischargeDoorLockEnough.
                                    if (MixerStateNotify.ReverseOrFallen)
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add(string.Format("工单工艺初始化"));
                                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                                        this.OnUpdateCurrentProcessState();

                                        //初始化完成
                                        arrLog = new ArrayList();
                                        arrLog.Add(string.Format("翻斗式密炼机启动开始"));
                                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                                        //初始化
                                        this.ProcessState = RunningState.RUNNING;
                                        this.ProcessRunStart();
                                    }
                                    else
                                    {
                                        // Here the lock is the only extra check; a missing lock
                                        // raises MixerAdvanceNotPlace and leaves the state in
                                        // Ready.
                                        if (MixerStateNotify.DischargeDoorLockEnough)
                                        {
                                            arrLog = new ArrayList();
                                            arrLog.Add(string.Format("工单工艺初始化"));
                                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                                            this.OnUpdateCurrentProcessState();

                                            //初始化完成
                                            arrLog = new ArrayList();
                                            arrLog.Add(string.Format("下落式密炼机启动开始"));
                                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Run, "process");
                                            //初始化
                                            this.ProcessState = RunningState.RUNNING;
                                            this.ProcessRunStart();
                                        }
                                        else
                                        {
                                            AlarmNotify.MixerAdvanceNotPlace = !MixerStateNotify.DischargeDoorLockEnough;
                                        }
                                    }
                                }
                                else
                                {
                                    // Each alarm is set to the inverse of its interlock. Example:
                                    // motor running but ram not up sets only
                                    // MixerTopRamUpNoEnough, and the next click clears it.
                                    AlarmNotify.MixerHostMotorStop = !MixerStateNotify.HostMotorRun;
                                    AlarmNotify.MixerTopRamUpNoEnough = !MixerStateNotify.TopRamUpEnough;
                                    AlarmNotify.MixerFeedingDoorNoOpenEnough = !MixerStateNotify.FeedingDoorOpenEnough;
                                    AlarmNotify.MixerDischargeDoorNoOPenEnough = !MixerStateNotify.CloseDischargeDoorEnough;
                                    AlarmNotify.MixerControlMode = !MixerStateNotify.MixerControlMode;
                                    AlarmNotify.HostCallLocal = !MachineParametersNotify.Remote;
                                }
                            }
                            break;
                        case RunningState.Ready:
                            // Clears every alarm the IDLE branch can set, including
                            // MixerAdvanceNotPlace, before returning to IDLE.
                            AlarmNotify.MixerHostMotorStop = AlarmNotify.MixerTopRamUpNoEnough = AlarmNotify.MixerFeedingDoorNoOpenEnough = AlarmNotify.MixerDischargeDoorNoOPenEnough = AlarmNotify.MixerControlMode = AlarmNotify.HostCallLocal = AlarmNotify.MixerAdvanceNotPlace = false;
                            this.ProcessState = RunningState.IDLE;
                            break;
                        case RunningState.RUNNING:
                            try
                            {
                                //工艺过程
                                this.mc.Dispatcher.Invoke(new Action(() =>
                                {
                                    mc.Show();
                                }));
                            }
                            catch (Exception ex)
                            {
                                Common.Log.GetIns().WriteErrorLog(ex);
                            }
                            break;
                        // Pause, MANUAL and Error do nothing on click.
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
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }


        /// <summary>
        /// Resets the base mixer state first, then resets the station with true; a successful reset
        /// then sets ProcessState to IDLE through mixerStation_MixerResetComplete.
        /// </summary>
        public override void OnMixerReset()
        {
            base.OnMixerReset();
            if (mixerStation != null)
            {
                mixerStation.PCControlReset(true);
            }
        }
    }
}
