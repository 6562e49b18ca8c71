/*
 * Links a weighing-machine control to an internal mixer station, so that PLC, scale and button
 * events either drive the mixer's step sequence here or fall through to the base class. Almost
 * every override checks MixerStateNotify.MixerControlMode: when true, this class records discharge
 * times and advances mixer steps itself; when false, it calls the base implementation. A mixer run
 * follows a chain of station calls and completion events: ProcessWrite, then the write-complete
 * handler calls ProcessStart, then the start-complete handler calls GetProcessCompleteParameter,
 * then the parameter handler saves results and calls OnMixerProcessComplete. OnMixerProcessEndRun
 * calls ProcessInitialize(true), and a true initialize result runs MixerProcessEnd, which either
 * moves to the next batch or closes the work order and resets PC control. Shared state includes
 * ProcessState, MState, CurrentProcessWorkOrder, the notify objects and the arrLog field, which
 * each logging step replaces with a new list.
 */
using AutoScale.BLL;
using AutoScale.Model;
using AutoScale.Model.AWS;
using Common;
using DeviceOpcNetEx.Drivers;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.CustomScale;
using OPC.AutoWeighingSystem.Business.Common.ModelHelper;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemEnum;
using OPC.AutoWeighingSystem.Business.WinForm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// Each overridden IO property stores its value through the base property and copies it into a
    /// MixerStateNotify flag, so the mixer view and the start interlocks in OnButtonProcess_Click
    /// read the same values the base class keeps.
    /// </summary>
    public class SP_ML_RMachineProcessControl : SP_ML_RMachine
    {
        /// <summary>
        /// Sets the default style key to typeof(CustomProcessTemplate), so WPF looks up the style
        /// keyed by that type and this control shares its template, rather than needing a style
        /// keyed by its own type.
        /// </summary>
        static SP_ML_RMachineProcessControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SP_ML_RMachineProcessControl),
                                                                  new FrameworkPropertyMetadata(typeof(CustomProcessTemplate)));
        }

        /********************************
         * 密炼机对象
         * ******************************/
        MixerStationEx mixerStation;
        /// <summary>
        /// 暂停提示框
        /// </summary>
        MixerPause mixerPause;

        /// <summary>
        /// Chart window built over mixerRealTimeParameterNotify and owned by the main window. It is
        /// only shown when the process button is clicked while ProcessState is RUNNING.
        /// </summary>
        MixerChart mc;

        #region 构造函数
        /// <summary>
        /// Order matters: the station is built from objects the base constructor has already set
        /// up, every station event is subscribed before any step can be written, and the sampling
        /// loop starts last. Each instance built here starts its own endless sampling task.
        /// </summary>
        public SP_ML_RMachineProcessControl(SystemSetting systemSetting)
            : base(systemSetting)
        {
            ///初始化密炼机
            mixerStation = new MixerStationEx(IOPCServer, IDeviceChannel, systemSetting, MixerRealTimeValueNotify, CurrentProcessWorkOrder);
            #region 注册密炼余机处理事件
            ///注册密炼机工艺取消完成事件
            mixerStation.MixerProcessCancelComplete += new MixerStationEx.ScaleEventArgs(mixerStation_MixerProcessCancelComplete);
            ///注册密炼机工艺继续完成事件
            mixerStation.MixerProcessContinueComplete += new MixerStationEx.ScaleEventArgs(mixerStation_MixerProcessContinueComplete);
            ///注册密炼机工艺初始化完成事件
            mixerStation.MixerProcessInitializeComplete += new MixerStationEx.ProcessEventArgs(mixerStation_MixerProcessInitializeComplete);
            ///注册密炼机执行工艺暂停事件
            mixerStation.MixerProcessPauseComplete += new MixerStationEx.ScaleEventArgs(mixerStation_MixerProcessPauseComplete);
            ///注册密炼机复位完成事件
            mixerStation.MixerResetComplete += new MixerStationEx.ProcessEventArgs(mixerStation_MixerResetComplete);
            ///注册密炼机工艺启动
            mixerStation.MixerProcessStartComplete += new MixerStationEx.ScaleEventArgs(mixerStation_MixerProcessStartComplete);
            ///注册密炼机工艺参数写入完成
            mixerStation.MixerProcessWriteComplete += new MixerStationEx.ScaleEventArgs(mixerStation_MixerProcessWriteComplete);


            // Receives the finished step's ProcessConfigModel. This is the last link of the write,
            // start and collect chain, and it hands control back to the base class through
            // OnMixerProcessComplete.
            mixerStation.ProcessCompleteParameter += new MixerStationEx.ProcessCompleteParameterEventArgs(mixerStation_ProcessCompleteParameter);
            #endregion

            // One pause dialog is created per control and reused: the pause-complete handler only
            // calls Show on it. Its three button handlers return bool, true when they acted on the
            // mixer and false when not in control mode or on error.
            mixerPause = new MixerPause();
            ///注册暂停提示框继续按钮
            mixerPause.Continue += new MixerPause.WindowEventArgs(mixerPause_Continue);
            ///注册暂停提示框不精取消工艺操作按钮
            mixerPause.Skip += new MixerPause.WindowEventArgs(mixerPause_Skip);
            ///注册暂停提示框取消按钮
            mixerPause.Cancel += new MixerPause.WindowEventArgs(mixerPause_Cancel);
            ///设置提示框父级窗体
            mixerPause.Owner = Application.Current.MainWindow;


            // The chart reads the same real-time parameter object that the sampling loop in
            // AddProcessDataCollectionRealTime reads.
            mc = new MixerChart(MixerRealTimeValueNotify.mixerRealTimeParameterNotify);
            mc.Owner = Application.Current.MainWindow;
            // Starts the background task that stores pressure, speed, temperature, power and
            // current every 10 seconds while a process runs.
            AddProcessDataCollectionRealTime();
        }
       
        #endregion

        /// <summary>
        /// PLC 启动注意
        /// </summary>
        protected override void OnPLCRunning()
        {
            // In control mode this starts metering for the first queued work order: the batch
            // scales when the formula downloads, and the rubber scale when a section is ready. If
            // either one starts, it records the process detail, sets MState to RUNNING and marks
            // the order state 2. If neither starts, or the queue is empty, it resets PC control.
            // Outside control mode the base flow runs. Any exception is logged and swallowed.
            try
            {
                if (MixerStateNotify.MixerControlMode)
                {
                    // arrLog is a shared field, and each log step replaces it with a new list
                    // rather than clearing it.
                    arrLog = new ArrayList();
                    arrLog.Add("PLCRuning 当前为工控端，执行工控计量流程");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Process);
                    ///是否存在工单队列
                    if (listWorkOrders.Count > 0)
                    {
                        // Becomes true once either the batch scales or the rubber scale have
                        // actually begun. It decides between creating the record and resetting PC
                        // control.
                        bool blIsfodder = false;
                        ///更新下料剂量工艺配方
                        bool blIsDownload = OnUpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                        if (blIsDownload)
                        {
                            blIsfodder = true;
                            BatchStartMetering();
                        }

                        //判断胶料秤是否存在
                        if (SystemSetting.RubberScaleExist)
                        {
                            ///是否存在工单队列
                            if (listWorkOrders.Count > 0)
                            {
                                ///获取胶料配方信息 
                                CurrentRubberWorkOrder.Dispose();

                                // The rubber order is disposed first so that the formula loaded
                                // for the first queued line replaces, rather than merges with, the
                                // previous sections.
                                OnUpdateRubberFormula(listWorkOrders[0].LineNo, 0, 0);

                            }

                            // The rubber scale starts only if at least one section is in
                            // DownloadFormula and none is in Discharge. For example, sections
                            // [DownloadFormula, DownloadFormula] start weighing, while
                            // [DownloadFormula, Discharge] do not.
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.DownloadFormula).Count() > 0)
                            {
                                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Discharge).Count() == 0)
                                {
                                    /************************************************
                                     * 本控开始称重
                                     * **********************************************/
                                    blIsfodder = true;
                                    RubberScale.MeasurementStart();
                                }
                            }
                        }

                        if (blIsfodder)
                        {
                            //创建记录
                            try
                            {
                                // The process detail and work order state are updated for
                                // listWorkOrders[0], the same order whose formulas were just
                                // loaded.
                                OnUpdateCurrentProcessDetail(listWorkOrders[0].LineNo);

                                // MState RUNNING is the precondition OnButtonProcess_Click checks
                                // before it will start a mixer process.
                                MState = RunningState.RUNNING;
                                OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel()
                                {
                                    OrderState = 2,
                                    WorkOrderNo = listWorkOrders[0].WorkOrderNo,
                                });
                            }
                            catch (Exception ex)
                            {
                                // Failures while recording are logged under Record and not
                                // rethrown, so metering that has already started keeps going.
                                Log.GetIns().WriteErrorLog(ex, LogType.Record);
                            }

                        }
                        else
                        {
                            // Nothing started for the queued order, so PC control is reset with
                            // false, the same argument used when the queue is empty.
                            PCControlReset(false);
                        }
                    }
                    else
                    {
                        PCControlReset(false);
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PLCRuning 当前为本控端，执行本控计量流程");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Process);
                    // Outside control mode the whole PLC-run handling is left to the base class.
                    base.OnPLCRunning();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }

        /// <summary>
        /// PLC 复归
        /// </summary>
        protected override void OnSystemReset()
        {
            // The base reset runs before the mixer reset, so the station's PCControlReset(true)
            // comes after whatever the base class clears.
            base.OnSystemReset();
            OnMixerReset();
        }
        #region 系统工艺叫料
        /// <summary>
        /// 本控端叫料
        /// </summary>
        protected override void OnLocalCallA()
        {
            try
            {
                // Button-driven material calls are passed to the base only outside control mode.
                // In control mode the call is just logged and ignored.
                if (!MixerStateNotify.MixerControlMode)
                {
                    ///逻辑处理
                    arrLog = new ArrayList();
                    arrLog.Add("当前为本控端，执行叫料流程");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Process);
                    base.OnLocalCallA();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("当前为工控端，工控不支持按钮叫料");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Process);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }

        /// <summary>
        /// 系统远程叫料
        /// </summary>
        protected override void OnRemoteCallA()
        {
            // Remote calls are only logged, whatever the mode, and the base implementation is
            // never invoked, so a remote call has no further effect on this machine.
            try
            {
                /*****************************************
                * 工控端不支持
                *******************************************/
                arrLog = new ArrayList();
                arrLog.Add("当前为远端叫料，工控不支持远端叫料");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Process);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        #endregion

        #region ==胶料乘本交互==

        /// <summary>
        /// 本控端叫料 调料 
        /// </summary>
        protected override void OnRubberLocalCallComplete()
        {
            // Plain pass-through to the base. OnMixerRubberProcessComplete calls the remote
            // variant below in remote mode.
            base.OnRubberLocalCallComplete();
        }
        /// <summary>
        /// 远程叫料 调料
        /// </summary>
        protected override void OnRubberRemoteCallComplete()
        {
            base.OnRubberRemoteCallComplete();
        }
        #endregion

        #region 主段料

        /// <summary>
        /// 主段料开始
        /// </summary>
        protected override void OnMainDischargeStart()
        {
            // Only the discharge start time is saved, and only in control mode. Outside control
            // mode nothing happens, because the base implementation is not called.
            try
            {
                if (MixerStateNotify.MixerControlMode)
                {
                    ///保存密炼机投料开始时间
                    OnMixerDischargingStartTime();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }

        /// <summary>
        /// 主段料结束执行下一步
        /// </summary>
        protected override void OnMainDischargingCompleteNextProcess()
        {
            try
            {
                if (MixerStateNotify.MixerControlMode)
                {
                    //如果是工控机执行由工控机执行工艺下一步
                    arrLog = new ArrayList();
                    arrLog.Add("主磅投料完成 当前为工控端，执行工控工艺下一步");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Process);

                    // The end time is saved before advancing, so the step that follows does not
                    // overwrite the discharge timing of the batch just fed.
                    OnMixerDischargingEndTime();

                    // Control mode hands the next step to the mixer sequence instead of the base
                    // flow in the else branch.
                    OnMixerProcessUpdateProcessStateAndNextProcess();
                }
                else
                {
                    ///逻辑处理
                    arrLog = new ArrayList();
                    arrLog.Add("主磅投料完成 当前为本控端，执行本控工艺下一步");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Process);
                    base.OnMainDischargingCompleteNextProcess();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        #endregion

        #region 胶段料
        /// <summary>
        /// 胶段料开始
        /// OnRubberMiddleDischargeStart
        /// </summary>
        protected override void OnRubberMiddleDischargeStart()
        {
            try
            {
                // Same rule as the main discharge start: in control mode this saves the discharge
                // start time, and otherwise it does nothing.
                if (MixerStateNotify.MixerControlMode)
                {
                    OnMixerDischargingStartTime();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }

        /// <summary>
        /// 本控端开始段料完成
        /// </summary>
        protected override void OnRubberLocalMiddleDischargeComplete()
        {
            base.OnRubberLocalMiddleDischargeComplete();
        }
        /// <summary>
        /// 远程段料完成
        /// </summary>
        protected override void OnRubberRemoteMiddleDischargeComplete()
        {
            try
            {
                // Mirrors the main discharge completion: in control mode it saves the end time and
                // advances the mixer step, and otherwise the base handles it.
                if (MixerStateNotify.MixerControlMode)
                {
                    //如果是工控机执行由工控机执行工艺下一步
                    arrLog = new ArrayList();
                    arrLog.Add("胶投料完成 当前为工控端，执行工控工艺下一步");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Process);

                    OnMixerDischargingEndTime();

                    OnMixerProcessUpdateProcessStateAndNextProcess();
                }
                else
                {
                    ///逻辑处理
                    base.OnRubberRemoteMiddleDischargeComplete();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        #endregion

        #region 胶料手动投料完成

        /// <summary>
        /// When the rubber scale switches to manual, control mode advances the mixer step directly.
        /// Unlike the two discharge completions, no discharge end time is saved here, and there is
        /// no try/catch, so exceptions reach the caller.
        /// </summary>
        protected override void OnRubberRemoteManualComplete()
        {
            if (MixerStateNotify.MixerControlMode)
            {
                //如果是工控机执行由工控机执行工艺下一步
                arrLog = new ArrayList();
                arrLog.Add("胶料秤切手动, 当前为工控端，执行工控工艺下一步");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Process);

                OnMixerProcessUpdateProcessStateAndNextProcess();
            }
            else
            {
                base.OnRubberRemoteManualComplete();
            }
        }
        #endregion

        #region == 密炼机工艺操作事件开始 ==

        /// <summary>
        /// First event handler in the run chain, raised once the station has written parameters and
        /// commands. It logs the step type and message, saves the start parameters, then starts the
        /// step.
        /// </summary>
        void mixerStation_MixerProcessWriteComplete()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("{0},{1}:密炼机参数及命令写入完成", MixerRealTimeValueNotify.CurrentProcessConfig.Type, MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage));
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
                arrLog = new ArrayList();
                arrLog.Add("保存工艺开始时间");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
                // The start parameters are saved before ProcessStart, so the start time is
                // recorded before the station begins the step.
                OnMixerProcessStartParameter();
                if (mixerStation != null)
                {
                    mixerStation.ProcessStart();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// Asks the station for the finished step's parameters.
        /// mixerStation_ProcessCompleteParameter is the handler that receives the resulting
        /// ProcessConfigModel.
        /// </summary>
        void mixerStation_MixerProcessStartComplete()
        {
            if (mixerStation != null)
            {
                mixerStation.GetProcessCompleteParameter();
            }
        }

        /// <summary>
        /// A true result means the reset finished: it is logged and ProcessState goes back to IDLE.
        /// A false result requests initialization with false, and
        /// mixerStation_MixerProcessInitializeComplete handles a false result by clearing the step
        /// config and going IDLE.
        /// </summary>
        void mixerStation_MixerResetComplete(bool boolMixerReset)
        {
            try
            {
                if (boolMixerReset)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("密炼机复归完成");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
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
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs Show on the dialog's UI thread, whatever thread raised the event.
        /// Show is non-modal, so this handler returns once the dialog is displayed.
        /// </summary>
        void mixerStation_MixerProcessPauseComplete()
        {
            try
            {
                /////显示提示框
                mixerPause.Dispatcher.Invoke(new Action(() =>
                {
                    mixerPause.Show();
                }));


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// 密炼机初始化完成
        /// </summary>
        void mixerStation_MixerProcessInitializeComplete(bool b)
        {
            // True arrives after OnMixerProcessEndRun's ProcessInitialize(true) and ends the batch
            // through MixerProcessEnd. False disposes the current step config and sets
            // ProcessState to IDLE without touching the work order.
            if (b)
            {
                ///工艺执行完成时
                MixerProcessEnd();
            }
            else
            {
                MixerRealTimeValueNotify.CurrentProcessConfig.Dispose();
                ProcessState = RunningState.IDLE;

            }

        }
        /// <summary>
        /// Only logs. The state change for continuing is made in mixerPause_Continue before the
        /// station is called.
        /// </summary>
        void mixerStation_MixerProcessContinueComplete()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("密炼机工艺继续执行完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);

            }
        }

        /// <summary>
        /// 密炼机取消工艺完成
        /// </summary>
        void mixerStation_MixerProcessCancelComplete()
        {
            // Only logs. Cancel or skip bookkeeping is set in the pause-dialog handlers.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("密炼机工艺取消执行完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);

            }

        }


        /// <summary>
        /// 密炼机获取工艺结束参数回调
        /// </summary>
        void mixerStation_ProcessCompleteParameter(ProcessConfigModel ProcessConfigModel)
        {
            // Saves the finished step's results before logging them, then lets the base class
            // continue with OnMixerProcessComplete. A failure in saving skips both the parameter
            // log and OnMixerProcessComplete, because the exception jumps straight to the catch.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("保存工艺结束时间");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
                OnMixerProcessCompleteParameter(ProcessConfigModel);
                arrLog = new ArrayList();
                arrLog.Add("工单号：" + ProcessConfigModel.WorkOrderNo);
                arrLog.Add("批次：" + ProcessConfigModel.Batch);
                arrLog.Add("顺序：" + ProcessConfigModel.SN);
                arrLog.Add("歩序：" + ProcessConfigModel.Type);
                arrLog.Add("时间：" + ProcessConfigModel.MixingTime);
                arrLog.Add("功率：" + ProcessConfigModel.Power);
                arrLog.Add("压力：" + ProcessConfigModel.Pressure);
                arrLog.Add("速度：" + ProcessConfigModel.Speed);
                arrLog.Add("温度：" + ProcessConfigModel.Temperature);
                arrLog.Add("电流：" + ProcessConfigModel.Current);
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "Parameters");

                OnMixerProcessComplete();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);

            }
        }

        /// <summary>
        /// Cancel is allowed only in control mode. It marks the step config ProcessCancel and
        /// resets PC control with false, the non-full reset also used when metering could not
        /// start. It returns true if the reset was issued, and false in local mode or on error.
        /// </summary>
        bool mixerPause_Cancel(object EventArgs)
        {
            try
            {
                if (MixerStateNotify.MixerControlMode)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("密炼机工艺取消，密炼机初始化");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
                    // ProcessExecute is set on the shared step config before the station is
                    // called, so the mode is already in place when the station acts.
                    MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute = ProcessExecute.ProcessCancel;
                    if (mixerStation != null)
                    {
                        mixerStation.PCControlReset(false);
                    }
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("取消工艺必须在工控状态下，本空状态下无法取消工艺");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
                return false;

            }
        }

        /// <summary>
        /// Skip marks the step ProcessSkip but calls the station's ProcessCancel. The recorded
        /// ProcessExecute value is the only thing that distinguishes a skip from the station's
        /// point of view here.
        /// </summary>
        bool mixerPause_Skip(object EventArgs)
        {
            try
            {
                if (MixerStateNotify.MixerControlMode)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("密炼机工艺跳过");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
                    MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute = ProcessExecute.ProcessSkip;
                    if (mixerStation != null)
                    {
                        mixerStation.ProcessCancel();
                    }
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("跳过工艺必须在工控状态下，本空状态下无法跳过工艺");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
                return false;

            }
        }

        /// <summary>
        /// Continue marks the step ProcessContinue and calls ProcessContinue on the station.
        /// Completion is only logged, in mixerStation_MixerProcessContinueComplete.
        /// </summary>
        bool mixerPause_Continue(object EventArgs)
        {
            try
            {


                if (MixerStateNotify.MixerControlMode)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("密炼机工艺继续");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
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
                    arrLog.Add("继续工艺必须在工控状态下，本空状态下无法继续工艺");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
                return false;

            }
        }
        #endregion
        #region 覆盖基类函数
        /// <summary>
        /// 写入密炼机工艺参数并运行
        /// </summary>
        protected override void OnMixerProcessWrite()
        {
            // Starts the write, start and collect chain for the current step. With no station,
            // nothing is written and no completion event follows.
            try
            {
                if (mixerStation != null)
                {
                    mixerStation.ProcessWrite();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);

            }
        }

        /// <summary>
        /// 工艺结束执行项目
        /// </summary>
        protected override void OnMixerProcessEndRun()
        {
            // Initializing with true leads to mixerStation_MixerProcessInitializeComplete(true),
            // which runs MixerProcessEnd and closes or advances the batch.
            try
            {
                if (mixerStation != null)
                {
                    mixerStation.ProcessInitialize(true);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);

            }
        }
        /// <summary>
        /// 密炼机主称工艺投料完成
        /// </summary>
        protected override void OnMixerMainProcessComplete()
        {
            // In remote mode, the first line number is queued once for feeding, and the discharge
            // check runs only when it was newly added. For example, two completions for line "A"
            // queue "A" once and run MeteringCompleteDischargeJudge once. An empty strLineNo does
            // nothing.
            try
            {
                if (MachineParametersNotify.Remote)
                {
                    if (strLineNo.Length > 0)
                    {
                        if (!(FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0])))
                        {
                            FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                            MeteringCompleteDischargeJudge();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// 密炼机胶料秤工艺投料完成
        /// </summary>
        protected override void OnMixerRubberProcessComplete()
        {
            try
            {
                if (MachineParametersNotify.Remote)
                {
                    // The fixed key "Rubber" stands for the whole rubber scale, so at most one
                    // rubber feeding entry is queued and the remote call completes only once per
                    // entry.
                    if (!(RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber")))
                    {
                        RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                        OnRubberRemoteCallComplete();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }

        #region 密炼机IO点判断

        /// <summary>
        /// 进胶门已打开到位
        /// </summary>
        protected override bool IntoTheRubbeDoorOpenInPlace
        {
            // Read straight from the base. The setter below also copies the value to
            // FeedingDoorOpenEnough, which is one of the start interlocks.
            get
            {
                return base.IntoTheRubbeDoorOpenInPlace;
            }
            set
            {
                // Base first, then the notify flag, the same order every IO override in this
                // region follows.
                base.IntoTheRubbeDoorOpenInPlace = value;
                MixerStateNotify.FeedingDoorOpenEnough = value;
            }
        }
        /// <summary>
        /// 进胶门已关闭到位
        /// </summary>
        protected override bool IntoTheRubbeDoorLockedInPlace
        {
            get
            {
                return base.IntoTheRubbeDoorLockedInPlace;
            }

            set
            {
                // Mirrors into FeedingDoorCloseEnough.
                base.IntoTheRubbeDoorLockedInPlace = value;
                MixerStateNotify.FeedingDoorCloseEnough = value;
            }
        }

        /// <summary>
        /// 重锤已提升到位
        /// </summary>
        protected override bool HeavyHammerInPlaceOn
        {
            get
            {
                return base.HeavyHammerInPlaceOn;
            }

            set
            {
                // Mirrors into TopRamUpEnough, which OnButtonProcess_Click requires before
                // starting.
                base.HeavyHammerInPlaceOn = value;
                MixerStateNotify.TopRamUpEnough = value;
            }
        }

        /// <summary>
        /// 重锤下降到位
        /// </summary>
        protected override bool HeavyHammerInPlaceOff
        {
            get
            {
                return base.HeavyHammerInPlaceOff;
            }

            set
            {
                // Mirrors into TopRamMiddleEnough.
                base.HeavyHammerInPlaceOff = value;
                MixerStateNotify.TopRamMiddleEnough = value;
            }
        }

        /// <summary>
        /// 塑料门已打开到位
        /// </summary>
        protected override bool PlasticDoorOpenInPlace
        {
            get
            {
                return base.PlasticDoorOpenInPlace;
            }

            set
            {
                // Mirrors into OpenDischargeDoorEnough.
                base.PlasticDoorOpenInPlace = value;
                MixerStateNotify.OpenDischargeDoorEnough = value;
            }
        }

        /// <summary>
        /// 塑料门已关闭到位
        /// </summary>
        protected override bool PlasticDoorCloseInPlace
        {
            get
            {
                return base.PlasticDoorCloseInPlace;
            }

            set
            {
                // Mirrors into CloseDischargeDoorEnough, which OnButtonProcess_Click requires
                // before starting.
                base.PlasticDoorCloseInPlace = value;
                MixerStateNotify.CloseDischargeDoorEnough = value;

            }
        }

        /// <summary>
        ///  塑料门已锁住到位
        /// </summary>
        protected override bool PlasticDoorLockedInPlace
        {
            get
            {
                return base.PlasticDoorLockedInPlace;
            }

            set
            {
                // Mirrors into MixerControlMode, the flag that every mode check in this class
                // reads, so this input decides between the control-mode branches and the base
                // flow.
                base.PlasticDoorLockedInPlace = value;
                MixerStateNotify.MixerControlMode = value;
            }
        }

        /// <summary>
        /// 塑料门锁提升到位(卸料门开锁到位讯号)
        /// </summary>
        protected override bool PlasticDoorLockInPlace
        {
            get
            {
                return base.PlasticDoorLockInPlace;
            }
            set
            {
                // Mirrors into DischargeDoorLockEnough, which a non-tilting mixer needs before
                // starting.
                base.PlasticDoorLockInPlace = value;
                MixerStateNotify.DischargeDoorLockEnough = value;
            }
        }

        /// <summary>
        /// 塑料门锁闭锁到位(卸料门开锁到位讯号)
        /// </summary>
        protected override bool PlasticDoorUnLockInPlace
        {
            get
            {
                return base.PlasticDoorUnLockInPlace;
            }
            set
            {
                // Mirrors into DischargeDoorUnLockEnough.
                base.PlasticDoorUnLockInPlace = value;
                MixerStateNotify.DischargeDoorUnLockEnough = value;
            }
        }

        /// <summary>
        /// 马达已停止到位
        /// </summary>
        protected override bool TheMotorStop
        {
            get
            {
                return base.TheMotorStop;
            }
            set
            {
                // Mirrors into HostMotorStop.
                base.TheMotorStop = value;
                MixerStateNotify.HostMotorStop = value;
            }
        }
        /// <summary>
        /// 马达运转到位
        /// </summary>
        protected override bool TheMotorRunning
        {
            get
            {
                return base.TheMotorRunning;
            }
            set
            {
                // Mirrors into HostMotorRun, the first start interlock.
                base.TheMotorRunning = value;
                MixerStateNotify.HostMotorRun = value;
            }
        }
        #endregion

        #region 密炼机IO点控制
   

        /// <summary>
        /// 密炼机需要暂停工艺   点动为
        /// </summary>
        protected override bool MixerToSuspend
        {
            get
            {
                return base.MixerToSuspend;
            }
            set
            {
                // Besides mirroring into MixerPause, the value is written to the station's pause
                // device, so setting this property also drives the mixer's pause point.
                base.MixerToSuspend = value;
                MixerStateNotify.MixerPause = value;
                if (mixerStation != null)
                {
                    mixerStation.IMonitorDevicePause.DeviceValue = value;
                }
            }
        }
        /// <summary>
        /// 进胶门打开
        /// </summary>
        protected override bool IntoTheRubberDoorOpen
        {
            get
            {
                return base.IntoTheRubberDoorOpen;
            }
            set
            {
                // Output command, mirrored into FeedingDoorOpen.
                base.IntoTheRubberDoorOpen = value;
                MixerStateNotify.FeedingDoorOpen = value;
            }
        }

        /// <summary>
        /// 进胶门关闭
        /// </summary>
        protected override bool IntoTheRubberDoorClose
        {
            get
            {
                return base.IntoTheRubberDoorClose;
            }
            set
            {
                // Mirrored into FeedingDoorClose.
                base.IntoTheRubberDoorClose = value;
                MixerStateNotify.FeedingDoorClose = value;
            }
        }

        /// <summary>
        /// 重锤上升
        /// </summary>
        protected override bool HeavyHammerRise
        {
            get
            {
                return base.HeavyHammerRise;
            }
            set
            {
                // Mirrored into TopRamUp.
                base.HeavyHammerRise = value;
                MixerStateNotify.TopRamUp = value;
            }
        }

        /// <summary>
        /// 重钻下降
        /// </summary>
        protected override bool HeavyHammerDown
        {
            get
            {
                return base.HeavyHammerDown;
            }
            set
            {
                // Mirrored into TopRamDown.
                base.HeavyHammerDown = value;
                MixerStateNotify.TopRamDown = value;
            }
        }
        /// <summary>
        /// 塑料门开打开
        /// </summary>
        protected override bool ThePlasticDoorOpens
        {
            get
            {
                return base.ThePlasticDoorOpens;
            }
            set
            {
                // Mirrored into OpenDischargeDoor.
                base.ThePlasticDoorOpens = value;
                MixerStateNotify.OpenDischargeDoor = value;
            }
        }
        /// <summary>
        /// 塑料门开关闭
        /// </summary>
        protected override bool ThePlasticDoorClose
        {
            get
            {
                return base.ThePlasticDoorClose;
            }
            set
            {
                // Mirrored into CloseDischargeDoor.
                base.ThePlasticDoorClose = value;
                MixerStateNotify.CloseDischargeDoor = value;
            }
        }
        /// <summary>
        /// 塑料门卸料门锁提升
        /// </summary>
        protected override bool RowOfPlasticDoorLock
        {
            get
            {
                return base.RowOfPlasticDoorLock;
            }
            set
            {
                // Mirrored into DischargeDoorLock.
                base.RowOfPlasticDoorLock = value;
                MixerStateNotify.DischargeDoorLock = value;
            }
        }
        /// <summary>
        /// 塑料门卸料门锁闭锁
        /// </summary>
        protected override bool RowOfPlasticDoorUnLock
        {
            get
            {
                return base.RowOfPlasticDoorUnLock;
            }
            set
            {
                // Mirrored into DischargeDoorUnLock.
                base.RowOfPlasticDoorUnLock = value;
                MixerStateNotify.DischargeDoorUnLock = value;
            }
        }
        #endregion

        /// <summary>
        /// 密炼机执行工艺
        /// </summary>
        private void ProcessRunStart()
        {
            // Runs after the start checks pass. It loads the current step and writes it to the
            // station. If UpdateCurrentProcessStep returns false, nothing is written, and
            // ProcessState stays RUNNING as set by the caller.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("密炼机初始化完成");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");

                if (UpdateCurrentProcessStep())
                {
                    if (mixerStation != null)
                    {
                        mixerStation.ProcessWrite();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }

        /// <summary>
        /// 工艺结束执行方法
        /// </summary>
        private void MixerProcessEnd()
        {
            // The batch-end work runs on a new Task, so the initialize-complete handler returns at
            // once. Exceptions inside the task are logged there, because the outer catch only
            // covers creating and starting the task.
            try
            {
                #region 工艺执行完成
                Task task = new Task(() =>
                {
                    try
                    {

                        #region 存储工单完成批次
                        try
                        {
                            // A completion record for the current batch is stored, and the order's
                            // finished batch count is updated, before deciding whether another
                            // batch follows.
                            WorkOrderCompletionModel workOrderCompletionModel = new WorkOrderCompletionModel();
                            workOrderCompletionModel.WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo;
                            workOrderCompletionModel.Batch = CurrentProcessWorkOrder.CurrentBatch;
                            ///添加工单完成记录
                            AddWorkOrderCompletion(workOrderCompletionModel);


                            ///更新完成批次
                            bool b = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel()
                            {
                                FinishBatchNum = CurrentProcessWorkOrder.CurrentBatch,
                                WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo
                            });
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.Record);
                        }
                        #endregion
                        //判断密炼机和料斗秤的批次是否大于当前批次
                        if (CurrentProcessWorkOrder.FinishBatch > CurrentProcessWorkOrder.CurrentBatch)
                        {
                            ///批次累加
                            CurrentProcessWorkOrder.CurrentBatch += 1;
                            OnUpdateCurrentProcessState();

                            if (UpdateCurrentProcessStep())
                            {
                                if (mixerStation != null)
                                {
                                    mixerStation.ProcessWrite();
                                }
                            }
                        }
                        //否则初始化
                        else
                        {
                            #region 更新工单状态
                            try
                            {
                                // The order becomes state 3 if FinishBatch has reached the planned
                                // Batch, or if isComplete is set, and otherwise state 1. For
                                // example, Batch 10, FinishBatch 6 and isComplete false give 1,
                                // while FinishBatch 10 gives 3.
                                OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel()
                                {
                                    OrderState = CurrentProcessWorkOrder.FinishBatch >= CurrentProcessWorkOrder.Batch ?
                                    3 :
                                    CurrentProcessWorkOrder.isComplete ? 3 : 1,
                                    WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo,
                                });
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, LogType.Record);
                            }
                            #endregion


                            arrLog = new ArrayList();
                            arrLog.Add("PC Ready 讯号 OFF 启动");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.Process);
                            // PC control is reset with false once no further batch is planned, the
                            // same reset used when OnPLCRunning cannot start metering.
                            PCControlReset(false);
                        }
                    }

                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.Error);
                    }
                });
                task.Start();
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// 添加工艺过程实时数据存储
        /// </summary>
        private void AddProcessDataCollectionRealTime()
        {
            try
            {
                // An endless loop that, every 10 seconds, while ProcessState is RUNNING, the
                // process work order number is non-empty and a step config exists, rebuilds five
                // records (pressure, speed, temperature, power, current) tagged LineID 1,
                // MachineType 1 and the current step type, then saves them.
                Task task = new Task(() =>
                {
                    List<ProcessDataCollectionModel> listProcessDataCollectionModels = new List<ProcessDataCollectionModel>();
                    while (true)
                    {

                        try
                        {
                            if (ProcessState == RunningState.RUNNING)
                            {

                                if (CurrentProcessWorkOrder.WorkOrderNo != "" && CurrentProcessWorkOrder.WorkOrderNo != null)
                                {
                                    if (MixerRealTimeValueNotify.CurrentProcessConfig != null)
                                    {
                                        // The list is reused across passes and cleared before
                                        // being refilled, so each save holds just the five current
                                        // readings.
                                        listProcessDataCollectionModels.Clear();
                                        listProcessDataCollectionModels.Add(new ProcessDataCollectionModel()
                                        {
                                            WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo,
                                            Batch = CurrentProcessWorkOrder.CurrentBatch,
                                            LineID = 1,
                                            MachineType = 1,
                                            ProcessType = MixerRealTimeValueNotify.CurrentProcessConfig.Type,
                                            AttributeID = "Pressure",
                                            AttributeName = "压力",
                                            AttributeValue=MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Pressure.ToString()
                                        });

                                        listProcessDataCollectionModels.Add(new ProcessDataCollectionModel()
                                        {
                                            WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo,
                                            Batch = CurrentProcessWorkOrder.CurrentBatch,
                                            LineID = 1,
                                            MachineType = 1,
                                            ProcessType = MixerRealTimeValueNotify.CurrentProcessConfig.Type,
                                            AttributeID = "Speed",
                                            AttributeName = "转速",
                                            AttributeValue = MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Speed.ToString()
                                        });

                                        listProcessDataCollectionModels.Add(new ProcessDataCollectionModel()
                                        {
                                            WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo,
                                            Batch = CurrentProcessWorkOrder.CurrentBatch,
                                            LineID = 1,
                                            MachineType = 1,
                                            ProcessType = MixerRealTimeValueNotify.CurrentProcessConfig.Type,
                                            AttributeID = "Temperature",
                                            AttributeName = "温度",
                                            AttributeValue = MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Temperature.ToString()
                                        });

                                        listProcessDataCollectionModels.Add(new ProcessDataCollectionModel()
                                        {
                                            WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo,
                                            Batch = CurrentProcessWorkOrder.CurrentBatch,
                                            LineID = 1,
                                            MachineType = 1,
                                            ProcessType = MixerRealTimeValueNotify.CurrentProcessConfig.Type,
                                            AttributeID = "Power",
                                            AttributeName = "功率",
                                            AttributeValue = MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Power.ToString()
                                        });


                                        listProcessDataCollectionModels.Add(new ProcessDataCollectionModel()
                                        {
                                            WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo,
                                            Batch = CurrentProcessWorkOrder.CurrentBatch,
                                            LineID = 1,
                                            MachineType = 1,
                                            ProcessType = MixerRealTimeValueNotify.CurrentProcessConfig.Type,
                                            AttributeID = "Current",
                                            AttributeName = "电流",
                                            AttributeValue = MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Current.ToString()
                                        });
                                        
                                    }
                                }

                                // Saving is skipped while the list is empty, as on a pass before
                                // any sample has been built.
                                if (listProcessDataCollectionModels.Count > 0)
                                {
                                    OnAddProcessDataCollectionRealTime(listProcessDataCollectionModels);
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.Error);
                        }
                        // The 10000 ms sleep follows every pass, including passes that failed or
                        // were not running, so the loop samples at most once every 10 seconds.
                        System.Threading.Thread.Sleep(10000);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        #endregion

        #region 工单进度操作
        /// <summary>
        /// 更新工单批次
        /// </summary>
        /// <param name="strWorkOrderNO">工单编号</param>
        /// <param name="Batch">批次</param>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, out int CurrentBatch,bool isComplete)
        {
            // Changes the finishing batch only for an order that is queued and is also the current
            // process order, and returns false otherwise. The new value is the largest of the
            // given Batch and the three current batches. For example, Batch 4 with current batches
            // 6, 5 and 5 sets FinishBatch to 6 and returns CurrentBatch 6.
            bool result = false;
            CurrentBatch = 0;
            try
            {
                Business.CustomModel.WorkOrderModel wo = listWorkOrders.Where(wo1 => wo1.WorkOrderNo == strWorkOrderNO).FirstOrDefault();

                if (wo != null)
                {
                    // The maximum is taken before the order check, and it includes every current
                    // order's batch even when that order belongs to a different work order.
                    int maxBatch = MaxBatch(Batch, CurrentWorkOrder.CurrentBatch, CurrentRubberWorkOrder.CurrentBatch, CurrentProcessWorkOrder.CurrentBatch);
                    if (CurrentProcessWorkOrder.WorkOrderNo != strWorkOrderNO)
                    {
                        result = false;
                    }
                    else
                    {
                        // The list entry and each current order with the same number receive the
                        // same FinishBatch and isComplete, so MixerProcessEnd sees the new limit
                        // on the next batch check.
                        wo.FinishBatch = maxBatch;
                        wo.isComplete = isComplete;
                        if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            CurrentWorkOrder.isComplete = isComplete;
                            CurrentWorkOrder.FinishBatch = maxBatch;
                        }
                        if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            CurrentRubberWorkOrder.isComplete = isComplete;
                            CurrentRubberWorkOrder.FinishBatch = maxBatch;
                        }
                        if (CurrentProcessWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            CurrentProcessWorkOrder.FinishBatch = maxBatch;
                            CurrentProcessWorkOrder.isComplete = isComplete;
                        }
                        CurrentBatch = maxBatch;
                        result = true;
                    }
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns the largest of four batch numbers by carrying a running maximum. For example,
        /// (2, 7, 3, 5) gives X = 2, then 7, then stays 7.
        /// </summary>
        private int MaxBatch(int Batch_01,int Batch_02,int Batch_03,int Batch_04)
        {
            int X = Batch_01;
            try
            {
                if (Batch_01 < Batch_02)
                {
                    X = Batch_02;
                }
                if (X < Batch_03)
                {
                    X = Batch_03;
                }
                if (X < Batch_04)
                {
                    X = Batch_04;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
                throw;
            }
            return X;
        }
        #endregion

        /// <summary>
        /// 工艺启动
        /// </summary>
        protected override void OnButtonProcess_Click(object sender, RoutedEventArgs e)
        {
            // Acts only while MState is RUNNING. A click in IDLE moves to Ready, then checks
            // alarms and interlocks and starts the mixer. A click in Ready clears the start alarms
            // and returns to IDLE. A click in RUNNING shows the chart. Other states ignore the
            // click.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("点击密炼机启动按钮");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");

                ///判断机台状态是否处于运行中
                if (MState == RunningState.RUNNING)
                {
                    switch (ProcessState)
                    {
                        ///启动
                        case RunningState.IDLE:
                            // Ready is set before the checks. A failed start leaves the state at
                            // Ready, so the next click clears the alarms and returns to IDLE, and
                            // a third click retries the start.
                            ProcessState = RunningState.Ready;

                            // If any mixer alarm is active, nothing else happens and the state
                            // stays Ready.
                            if (!AlarmNotify.MixerCommunicationAbnormal && !AlarmNotify.MixerCurrentTooHigh
                                && !AlarmNotify.MixerDischargeGateAbnormal && !AlarmNotify.MixerDischargeGateBoltAbnormal
                                && !AlarmNotify.MixerRubberFeedingGateAbnormal
                                && !AlarmNotify.MixerTemperatureTooHigh
                                && !AlarmNotify.MixerTopRamAbnormal
                                )
                            {
                                // Starting needs all of these: motor running, ram up, feeding door
                                // open, discharge door closed, control mode and remote mode.
                                if (MixerStateNotify.HostMotorRun && MixerStateNotify.TopRamUpEnough
                                    && MixerStateNotify.FeedingDoorOpenEnough && MixerStateNotify.CloseDischargeDoorEnough
                                    && MixerStateNotify.MixerControlMode && MachineParametersNotify.Remote)
                                {
                                    // A mixer with ReverseOrFallen set starts without checking the
                                    // discharge door lock. Otherwise the lock must be in place
                                    // first.
                                    if (MixerStateNotify.ReverseOrFallen)
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("工单工艺初始化");
                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
                                        // The process state is refreshed from the work order
                                        // before ProcessState goes to RUNNING, and RUNNING is set
                                        // before ProcessRunStart, which also enables the sampling
                                        // loop.
                                        OnUpdateCurrentProcessState();
                                        arrLog = new ArrayList();
                                        arrLog.Add("翻斗式密炼机启动开始");
                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
                                        ProcessState = RunningState.RUNNING;
                                        ProcessRunStart();
                                    }
                                    else
                                    {
                                        if (MixerStateNotify.DischargeDoorLockEnough)
                                        {
                                            arrLog = new ArrayList();
                                            arrLog.Add("工单工艺初始化");
                                            Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
                                            OnUpdateCurrentProcessState();
                                            arrLog = new ArrayList();
                                            arrLog.Add("下落式密炼机启动开始");
                                            Log.GetIns().WriteReadmeLog(arrLog, LogType.Mixer, "process");
                                            ProcessState = RunningState.RUNNING;
                                            ProcessRunStart();
                                        }
                                        else
                                        {
                                            // The only failure on this path is the missing lock,
                                            // so only this alarm is raised.
                                            AlarmNotify.MixerAdvanceNotPlace = !MixerStateNotify.DischargeDoorLockEnough;
                                        }
                                    }
                                }
                                else
                                {
                                    // Each alarm flag is set to the negation of its interlock, so
                                    // only the conditions that failed are raised, and all of them
                                    // are cleared again in the Ready case.
                                    AlarmNotify.MixerHostMotorStop = !MixerStateNotify.HostMotorRun;
                                    AlarmNotify.MixerTopRamUpNoEnough = !MixerStateNotify.TopRamUpEnough;
                                    AlarmNotify.MixerFeedingDoorNoOpenEnough = !MixerStateNotify.FeedingDoorOpenEnough;
                                    AlarmNotify.MixerDischargeDoorNoOPenEnough = !MixerStateNotify.CloseDischargeDoorEnough;
                                    AlarmNotify.MixerControlMode = !MixerStateNotify.MixerControlMode;
                                    AlarmNotify.HostCallLocal = !MachineParametersNotify.Remote;

                                }
                            }

                            break;
                        ///准备
                        case RunningState.Ready:
                            ///报警信息
                            AlarmNotify.MixerHostMotorStop = false;
                            AlarmNotify.MixerTopRamUpNoEnough = false;
                            AlarmNotify.MixerFeedingDoorNoOpenEnough = false;
                            AlarmNotify.MixerDischargeDoorNoOPenEnough = false;
                            AlarmNotify.MixerControlMode = false;
                            AlarmNotify.HostCallLocal = false;
                            AlarmNotify.MixerAdvanceNotPlace = false;

                            ProcessState = RunningState.IDLE;
                            break;
                        case RunningState.RUNNING:

                            try
                            {
                                // The chart is shown through its Dispatcher so Show runs on the
                                // window's UI thread.
                                mc.Dispatcher.Invoke(new Action(() =>
                                {
                                    mc.Show();
                                }));
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, LogType.Error);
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
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }

        /// <summary>
        /// 密炼机复位
        /// </summary>
        public override void OnMixerReset()
        {
            // The base reset runs first, then the station's full PC-control reset with true. Its
            // result comes back through mixerStation_MixerResetComplete.
            base.OnMixerReset();
            if (mixerStation != null)
            {
                mixerStation.PCControlReset(true);
            }
        }
    }
}
