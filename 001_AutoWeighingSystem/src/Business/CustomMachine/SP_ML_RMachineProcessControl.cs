/*
 * Runs a mixer process sequence alongside the scale automation inherited from the base class and
 * shows its state on a templated button. A button click while the scales run loads the first work
 * order into the shared processNotify and writes the first pending step to the MixerStation. From
 * there the station's completion events form a chain: write, start, read back actual values,
 * record them, then advance, call for host or rubber feed, or end the batch. The scale and rubber
 * discharge handlers compare their batch and section with the process batch and step in remote
 * mode, and close the work order in local mode. Parameter records are written to the database on
 * background workers.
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
using DeviceService.Device;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using WorkOrderModel = AutoScale.Model.WorkOrderModel;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;


namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// Templated control whose PART_ButtonProcess button starts the mixer process and shows its
    /// state. The scale start/pause state machine lives in the base class as runningState and
    /// MState. This class keeps a second, separate process state in runningStateProcess and
    /// MStateProcess, and most handlers here branch on both.
    /// </summary>
    [TemplatePart(Name = "PART_ButtonProcess", Type = typeof(Button))]
    public class SP_ML_RMachineProcessControl : SP_ML_RMachine
    {
        #region 属性
        /// <summary>
        /// Created in OnChildConstructors. Every process command (WriteProcess, ProcessStartRun,
        /// ProcessEndRun and the reset runs) goes through it, and each answers with one of the
        /// completion events hooked there. It is null until that method runs, which is why most
        /// callers test it first.
        /// </summary>
        protected MixerStation mixerStation;

        /// <summary>
        /// Pause dialog, shown when the station reports a pause. Its Continue, Skip and Cancel
        /// events are routed to the three mixerPasuse_ handlers, which return true to the dialog
        /// only when the command was sent.
        /// </summary>
        private MixerPause mixerPasuse;

        /// <summary>
        /// Remote-call window. Its ProcessContinueNext event is wired to
        /// CallRemote_ProcessContinueNext.
        /// </summary>
        private AutomaticScaleRemote CallRemote;

        /// <summary>
        /// Chart window, started and shown from the process button while the process is RUNNING.
        /// </summary>
        private MixerChart mc;

        /// <summary>
        /// Template button. It stays null until OnApplyTemplate finds PART_ButtonProcess, and both
        /// the MStateProcess setter and mixerStation_PLCStateComplete skip every repaint while it
        /// is null.
        /// </summary>
        private Button btnProcess;

        /// <summary>
        /// 密炼机工艺控制状态
        /// </summary>
        public RunningState runningStateProcess = RunningState.Error;

        /// <summary>
        /// Backing value of MStateProcess. It starts at IDLE while runningStateProcess starts at
        /// Error, so the first PLC-connected event repaints the button as IDLE.
        /// </summary>
        private RunningState _MStateProcess = RunningState.IDLE;

        /// <summary>
        /// Set by the pause dialog's Cancel handler and read by mixerStation_ProcessResetComplete,
        /// which turns a finished reset into an end-of-process command. It links the two separate
        /// asynchronous stages of a cancel.
        /// </summary>
        private bool isMixerPasuse = false;

        /// <summary>
        /// 密炼机工艺控制状态
        /// </summary>
        public RunningState MStateProcess
        {
            get { return _MStateProcess; }
            set
            {

                // The backing field always changes. runningStateProcess, which the other methods
                // branch on, is assigned only inside the dispatcher call below, so before the
                // template supplies the button it keeps its previous value.
                _MStateProcess = value;

                if (btnProcess != null)
                {
                    // Dispatcher.Invoke runs synchronously on the button's UI thread. The brushes
                    // and runningStateProcess are therefore updated before the setter returns,
                    // even when it is called from a station-event thread.
                    btnProcess.Dispatcher.Invoke(new Action(delegate
                        {
                            // Each case sets a caption by resource key, a title text, background
                            // and foreground brushes, enables the button and mirrors the state
                            // into runningStateProcess. Error has no case, so assigning Error only
                            // changes the backing field; the error look is painted by
                            // mixerStation_PLCStateComplete.
                            switch (value)
                            {
                                case RunningState.IDLE:
                                    btnProcess.SetResourceReference(Button.ContentProperty, "W0510");
                                    TitleNameProcess = "IDLE";
                                    b_ColorProcess = new SolidColorBrush(Color.FromRgb(230, 146, 4));
                                    f_ColorProcess = new SolidColorBrush(Colors.White);
                                    btnEnableProcess = true;
                                    runningStateProcess = RunningState.IDLE;
                                    break;
                                case RunningState.Ready:
                                    btnProcess.SetResourceReference(Button.ContentProperty, "W0511");
                                    TitleNameProcess = "READY";
                                    b_ColorProcess = new SolidColorBrush(Color.FromRgb(0, 51, 153));
                                    f_ColorProcess = new SolidColorBrush(Colors.White);
                                    btnEnableProcess = true;
                                    runningStateProcess = RunningState.Ready;
                                    break;
                                case RunningState.RUNNING:
                                    btnProcess.SetResourceReference(Button.ContentProperty, "W0512");
                                    TitleNameProcess = "RUNNING";
                                    b_ColorProcess = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                                    f_ColorProcess = new SolidColorBrush(Colors.Black);
                                    btnEnableProcess = true;
                                    runningStateProcess = RunningState.RUNNING;
                                    break;
                                case RunningState.Pause:
                                    btnProcess.SetResourceReference(Button.ContentProperty, "W0513");
                                    TitleNameProcess = "PAUSE";
                                    b_ColorProcess = new SolidColorBrush(Color.FromRgb(230, 146, 4));
                                    f_ColorProcess = new SolidColorBrush(Colors.Black);
                                    btnEnableProcess = true;
                                    runningStateProcess = RunningState.Pause;
                                    break;
                                case RunningState.MANUAL:
                                    btnProcess.SetResourceReference(Button.ContentProperty, "W0515");
                                    TitleNameProcess = "MANUAL";
                                    b_ColorProcess = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                                    f_ColorProcess = new SolidColorBrush(Colors.White);
                                    btnEnableProcess = true;
                                    runningStateProcess = RunningState.MANUAL;
                                    break;
                            }
                        })
                    );
                }

            }
        }
        #endregion


        /// <summary>
        /// Scales the button font with the control's height. For example, a new height of 50 gives
        /// a font size of 50 / 2.5 = 20. Zero or negative sizes return early, so the font size is
        /// never set to zero or below.
        /// </summary>
        protected override void OnRenderSizeChanged(System.Windows.SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            try
            {
                double w = sizeInfo.NewSize.Width;
                double h = sizeInfo.NewSize.Height;
                if (w <= 0 || h <= 0)
                    return;

                btnFontSizeProcess = h / 2.5;

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        #region DependencyProperty 绑定

        /// <summary>
        /// These dependency properties are what the template button binds to in OnApplyTemplate.
        /// Each registers a default (title string, background and foreground brushes, enabled true,
        /// font size 12.0) and a change callback that writes the new value back through its CLR
        /// wrapper.
        /// </summary>
        public static readonly DependencyProperty xTitleNameProcess = DependencyProperty.Register("TitleNameProcess", typeof(string), typeof(SP_ML_RMachineProcessControl), new PropertyMetadata("IDEL",
                    (p, args) =>
                    {
                        SP_ML_RMachineProcessControl con = (SP_ML_RMachineProcessControl)p;
                        con.TitleNameProcess = (string)args.NewValue;
                    }));

        public static readonly DependencyProperty xb_ColorProcess = DependencyProperty.Register("b_ColorProcess", typeof(Brush), typeof(SP_ML_RMachineProcessControl), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(230, 146, 4)),
                    (p, args) =>
                    {
                        SP_ML_RMachineProcessControl con = (SP_ML_RMachineProcessControl)p;
                        con.b_ColorProcess = (Brush)args.NewValue;
                    }));

        public static readonly DependencyProperty xf_ColorProcess = DependencyProperty.Register("f_ColorProcess", typeof(Brush), typeof(SP_ML_RMachineProcessControl), new PropertyMetadata(new SolidColorBrush(Colors.White),
                    (p, args) =>
                    {
                        SP_ML_RMachineProcessControl con = (SP_ML_RMachineProcessControl)p;
                        con.f_ColorProcess = (Brush)args.NewValue;
                    }));

        public static readonly DependencyProperty xbtnEnableProcess = DependencyProperty.Register("btnEnableProcess", typeof(bool), typeof(SP_ML_RMachineProcessControl), new PropertyMetadata(true,
                   (p, args) =>
                   {
                       SP_ML_RMachineProcessControl con = (SP_ML_RMachineProcessControl)p;
                       con.btnEnableProcess = (bool)args.NewValue;
                   }));

        public static readonly DependencyProperty xbtnFontSizeProcess = DependencyProperty.Register("btnFontSizeProcess", typeof(double), typeof(SP_ML_RMachineProcessControl), new PropertyMetadata(12.0,
                   (p, args) =>
                   {
                       SP_ML_RMachineProcessControl con = (SP_ML_RMachineProcessControl)p;
                       con.btnFontSizeProcess = (double)args.NewValue;
                   }));

        public string TitleNameProcess
        {
            set
            {
                this.SetValue(xTitleNameProcess, value);
            }
            get
            {
                return (string)GetValue(xTitleNameProcess);
            }
        }


        public Brush b_ColorProcess
        {
            set
            {
                this.SetValue(xb_ColorProcess, value);
            }
            get
            {
                return (Brush)GetValue(xb_ColorProcess);
            }
        }

        public Brush f_ColorProcess
        {
            set
            {
                this.SetValue(xf_ColorProcess, value);
            }
            get
            {
                return (Brush)GetValue(xf_ColorProcess);
            }
        }

        public bool btnEnableProcess
        {
            set
            {
                this.SetValue(xbtnEnableProcess, value);
            }
            get
            {
                return (bool)GetValue(xbtnEnableProcess);
            }
        }

        public double btnFontSizeProcess
        {
            set
            {
                this.SetValue(xbtnFontSizeProcess, value);
            }
            get
            {
                return (double)GetValue(xbtnFontSizeProcess);
            }
        }

        #endregion

        /// <summary>
        /// Points the default style key at this type, so the theme style and template registered
        /// for SP_ML_RMachineProcessControl are used. That template has to contain
        /// PART_ButtonProcess.
        /// </summary>
        static SP_ML_RMachineProcessControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SP_ML_RMachineProcessControl), new FrameworkPropertyMetadata(typeof(SP_ML_RMachineProcessControl)));
        }

        /// <summary>
        /// Finds the template button and wires its click. It binds content, background, foreground,
        /// enabled state and font size to this control's dependency properties, so later setter
        /// calls repaint it. The final resource reference sets the same caption key that
        /// mixerStation_PLCStateComplete uses on disconnect.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            try
            {

                // GetTemplateChild yields null for a missing part and the cast passes the null
                // through. An element of another type would make the cast throw, and the exception
                // is only logged.
                btnProcess = (Button)this.GetTemplateChild("PART_ButtonProcess");

                if (btnProcess != null)
                {
                    btnProcess.Click += new System.Windows.RoutedEventHandler(btnProcess_Click);
                    btnProcess.SetBinding(Button.ContentProperty, new Binding("TitleNameProcess") { Source = this });
                    btnProcess.SetBinding(Button.BackgroundProperty, new Binding("b_ColorProcess") { Source = this });
                    btnProcess.SetBinding(Button.ForegroundProperty, new Binding("f_ColorProcess") { Source = this });
                    btnProcess.SetBinding(Button.IsEnabledProperty, new Binding("btnEnableProcess") { Source = this });
                    btnProcess.SetBinding(Button.FontSizeProperty, new Binding("btnFontSizeProcess") { Source = this });
                    btnProcess.SetResourceReference(Button.ContentProperty, "W0514");

                }
            }
            catch (System.Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// Builds the dialogs, chart and station once the base has its device service, and hooks
        /// ten station completion events. It then starts the 10-second data collector and paints
        /// the button disabled in the error look. runningStateProcess stays Error until the station
        /// reports a PLC connection.
        /// </summary>
        protected override void OnChildConstructors(DeviceService.Device.DeviceService deviceService)
        {
            base.OnChildConstructors(deviceService);


            mixerPasuse = new MixerPause();
            mixerPasuse.ProcessContinue += new MixerPause.WindowEventArgs(mixerPasuse_ProcessContinue);
            mixerPasuse.ProcessSkip += new MixerPause.WindowEventArgs(mixerPasuse_ProcessSkip);
            mixerPasuse.ProcessCancel += new MixerPause.WindowEventArgs(mixerPasuse_ProcessCancel);
            // The dialogs and the chart are owned by the application's main window, so they stay
            // above it and close with it.
            mixerPasuse.Owner = Application.Current.MainWindow;

            CallRemote = new AutomaticScaleRemote();
            CallRemote.ProcessContinueNext += new AutomaticScaleRemote.WindowEventArgs(CallRemote_ProcessContinueNext);
            CallRemote.Owner = Application.Current.MainWindow;

            mc = new MixerChart();
            mc.Owner = Application.Current.MainWindow;

            mixerStation = new MixerStation();

            #region 事件注册

            // Each handler continues an asynchronous chain. Write leads to start, start to
            // read-back, and read-back to recording and advancing. A pause opens the dialog. A
            // reset signal leads to a reset and an optional end. An end leads to the batch
            // bookkeeping in MixerProcessEnd.
            mixerStation.PLCStateComplete += new MixerStation.MixerStationEventArgs(mixerStation_PLCStateComplete);
            mixerStation.ProcessStartComplete += new MixerStation.ScaleEventArgs(mixerStation_ProcessStartComplete);
            mixerStation.ProcessResetComplete += new MixerStation.ScaleEventArgs(mixerStation_ProcessResetComplete);
            mixerStation.ProcessEndComplete += new MixerStation.ScaleEventArgs(mixerStation_ProcessEndComplete);
            mixerStation.ProcessCancelComplete += new MixerStation.ScaleEventArgs(mixerStation_ProcessCancelComplete);
            mixerStation.ProcessContinueComplete += new MixerStation.ScaleEventArgs(mixerStation_ProcessContinueComplete);
            mixerStation.ProcessWriteComplete += new MixerStation.ScaleEventArgs(mixerStation_ProcessWriteComplete);
            mixerStation.ProcessPauseComplete += new MixerStation.ScaleEventArgs(mixerStation_ProcessPauseComplete);
            mixerStation.MixerResetSignalComplete += new MixerStation.ScaleEventArgs(mixerStation_MixerResetSignalComplete);
            mixerStation.UpLoadReadValueComplete += new MixerStation.ProcessParameterEventArgs(mixerStation_UpLoadReadValueComplete);
            #endregion

            // The collector is started before any process runs. Each pass stores data only while
            // runningStateProcess is RUNNING.
            AddProcessDataCollectionRealTime();

            // Disabled with the error brushes until mixerStation_PLCStateComplete(true) repaints
            // the button from the stored IDLE state.
            btnEnableProcess = false;
            b_ColorProcess = new SolidColorBrush(Color.FromRgb(255, 0, 0));
            f_ColorProcess = new SolidColorBrush(Colors.White);

            runningStateProcess = RunningState.Error;
        }

        #region 开始运转
        /// <summary>
        /// Called when the PLC reports running. It tries to start the first work order on the main
        /// scale and, if a rubber scale is configured, on the rubber scale. If either starts, the
        /// scales go RUNNING and the order is stored with OrderState 2. If neither starts, or no
        /// orders are listed, PC ready is switched off.
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                if (listWorkOrders.Count > 0)
                {



                    bool isStart = false;

                    //如果当前批次计量校验出错，则不计量
                    bool HostMeteringOK = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                    // A failed formula check for the current batch keeps the main scale from
                    // metering. The rubber scale below may still start the order.
                    if (HostMeteringOK)
                    {
                        isStart = true;
                        BatchStartMetering();
                    }



                    if (SystemClass.SystemSetting.RubberScaleExist)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // The rubber order is disposed and reloaded from the first work order
                            // before deciding whether rubber metering can begin.
                            CurrentRubberWorkOrder.Dispose();
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }

                        // Rubber metering starts only when at least one section waits at
                        // DownloadFormula and none is at Discharge. A section still waiting to
                        // discharge therefore holds back a new metering cycle.
                        if ((CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count()) > 0
                            && (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count()) == 0)
                        {
                            isStart = true;
                            OnRubberMeteringRun();
                        }
                    }


                    if (isStart)
                    {
                        try
                        {
                            MState = RunningState.RUNNING;
                            // A database failure here is logged under DataBase and does not undo
                            // the RUNNING state set just before it.
                            OnUpdateWorkOrderState(new WorkOrderModel() { OrderState = 2, WorkOrderNo = listWorkOrders[0].WorkOrderNo });
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.DataBase);
                        }
                    }
                    else
                    {
                        MState = RunningState.IDLE;
                        OnSystemReadyOFF();
                    }
                }
                else
                {

                    OnSystemReadyOFF();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }

        }

        #endregion

        #region  按钮操作
        /// <summary>
        /// The scale-side start button cycles through runningState. IDLE loads orders and raises PC
        /// ready, Ready returns to IDLE with a reset, RUNNING pauses and Pause resumes. MANUAL and
        /// Error ignore the click.
        /// </summary>
        protected override void OnBtnStartClick()
        {
            try
            {
                switch (runningState)
                {
                    case RunningState.IDLE:
                        // An active LiquidStressShortage alarm blocks starting from IDLE.
                        if (SystemClass.RealTimeValue.MachineAlarm.LiquidStressShortage)
                            return;
                        // The scales start only while the mixer process is IDLE. The list is
                        // cleared first so that OnGetWorkOrder refills it for the line instead of
                        // appending to old entries, and PC ready is raised only if at least one
                        // order came back.
                        if (runningStateProcess == RunningState.IDLE)
                        {
                            listWorkOrders.Clear();
                            //添加当前线别名称
                            OnGetWorkOrder(strLineNo);
                            if (listWorkOrders.Count > 0)
                            {
                                OnSystemReadyON();
                            }
                        }
                        break;
                    case RunningState.Ready:
                        MState = RunningState.IDLE;
                        //转到初始值
                        SystemReset();
                        break;
                    case RunningState.RUNNING:
                        OnPauseON();
                        break;
                    case RunningState.Pause:
                        OnPauseOFF();
                        break;
                    case RunningState.MANUAL:
                        break;
                    case RunningState.Error:
                        break;
                }


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        #endregion

        #region 计量和排料自动联动

        /// <summary>
        ///计量完成,判断是否排料
        /// </summary>
        protected override void MeteringCompleteDischargeJudge()
        {
            // Decides whether a finished metering may discharge. DischargeJudge supplies the
            // section step, and a queued feed call is required. In remote mode the step is
            // discharged only when the scale's batch and step equal the process batch and StepNo.
            // In local mode it discharges at once. Without a queued call, the discharge-ready
            // light is switched on if it is off.
            try
            {
                int Step = 0;

                if (DischargeJudge(out Step))
                {
                    AutoScaleStep = Step;

                    if (FeedingSelectQueue.Count > 0)
                    {
                        // The log pairs the scale batch and step with the process batch and step,
                        // so a mismatch that holds back a remote discharge can be traced
                        // afterwards.
                        arrLogLines = new System.Collections.ArrayList();
                        arrLogLines.Add(string.Format("主磅当前批次:{0},工艺当前批次：{1}", CurrentWorkOrder.CurrentBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch));
                        arrLogLines.Add(string.Format("主磅当前段:{0},工艺当前段：{1}", AutoScaleStep, SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo));
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "process");

                        // Example: scale batch 3 and step 2 against process batch 3 and StepNo 2
                        // discharge at once. Process StepNo 1 does nothing, and the queued call
                        // stays in FeedingSelectQueue because only OnALLScaleDischargeComplete and
                        // the skip and call-local paths clear it.
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                        {
                            //远端排料
                            if (CurrentWorkOrder.CurrentBatch == SystemClass.RealTimeValue.processNotify.CurrentBatch
                                && SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == (AutoScaleStep))
                            {
                                //主料排料
                                MainSacleDischarge(AutoScaleStep);
                            }
                            else
                            {
                                //返回等待排料状态
                            }
                        }
                        else
                        {
                            // Local mode discharges without comparing against the process batch or
                            // step.
                            MainSacleDischarge(AutoScaleStep);
                        }
                    }
                    else
                    {
                        //无排料讯号
                        arrLogLines = new System.Collections.ArrayList();
                        arrLogLines.Add(string.Format($"没有排料讯号"));
                        Log.GetIns().WriteReadmeLog(arrLogLines);
                        // Guarded so the light command is sent only when the light is actually
                        // off.
                        if (!SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                        {
                            OnADischargeReadyON();
                        }
                    }

                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }

        }
        #endregion


        #region 重写排料执行

        /// <summary>
        /// Records the discharge start against the process batch and step current at this moment,
        /// then runs the base discharge.
        /// </summary>
        protected override void MainSacleDischarge(int Step)
        {
            try
            {
                OnMixerDischargingStartTime();
                base.MainSacleDischarge(Step);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        #endregion

        #region 排料完成

        /// <summary>
        /// Runs after the scales have discharged. It records the end time and checks that each
        /// auto-discharge formula's sections reached their final state. In local mode it then
        /// records the batch and either starts the next batch or ends the order; in remote mode it
        /// advances the mixer step instead. Finally the discharge lights are turned off and the
        /// feed queue is emptied.
        /// </summary>
        protected override void OnALLScaleDischargeComplete()
        {
            try
            {
                OnMixerDischargingEndTime();

                arrLogLines = new System.Collections.ArrayList();
                arrLogLines.Add("本地排料完成");
                Log.GetIns().WriteReadmeLog(arrLogLines);


                decimal SumActual = 0;

                bool isAllComplete = true;

                // FormulaType "1", "2" and "3" select ScaleType index 0, 1 and 2, and any other
                // value uses 0. A scale whose type letter is "L" must reach
                // MiddleDischargeComplete; other scales must reach DischargeComplete. Example:
                // FormulaType "3" with only two ScaleType entries fails the count test, so that
                // formula is not checked.
                foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    int type = 0;
                    switch (item.FormulaType)
                    {
                        case "1":
                            type = 0;
                            break;
                        case "2":
                            type = 1;
                            break;
                        case "3":
                            type = 2;
                            break;
                        default:
                            type = 0;
                            break;
                    }

                    if (SystemClass.SystemSetting.ScaleType.Count() > type)
                    {
                        if (SystemClass.SystemSetting.ScaleType[type].ToString().ToUpper() == "L")
                        {
                            // One unfinished section stops the scan with isAllComplete false, so
                            // none of the batch bookkeeping below runs.
                            if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                            {
                                isAllComplete = false;
                                break;
                            }
                            else
                            {
                                foreach (SectionFormulaModel SectionFormula in item.listSectionFormulas)
                                {
                                    SectionFormulaModel SectionFormulaModel = SectionFormula;
                                    SumActual += SectionFormulaModel.listFormulaDetails.Sum(av => av.ActualValue);
                                }
                            }
                        }
                        else
                        {
                            if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                            {
                                isAllComplete = false;
                                break;
                            }
                            else
                            {
                                foreach (SectionFormulaModel SectionFormula in item.listSectionFormulas)
                                {
                                    SectionFormulaModel SectionFormulaModel = SectionFormula;
                                    SumActual += SectionFormulaModel.listFormulaDetails.Sum(av => av.ActualValue);
                                }
                            }
                        }
                    }
                }

                if (isAllComplete)
                {

                    // Only local mode writes the completion record here. In remote mode,
                    // MixerProcessEnd records the batch from processNotify when the process
                    // finishes.
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        if (listWorkOrders.Count > 0)
                        {

                            try
                            {
                                WorkOrderCompletionModel workOrderModel = new WorkOrderCompletionModel();
                                workOrderModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                                workOrderModel.Batch = CurrentWorkOrder.CurrentBatch;
                                AddWorkOrderCompletion(workOrderModel);

                                bool bl_isOk = b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel()
                                {
                                    FinishBatchNum = CurrentWorkOrder.CurrentBatch,
                                    WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                                });

                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.DataBase);
                            }
                            try
                            {
                                bool bl_isOk = b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel()
                                {
                                    FinishBatchNum = CurrentWorkOrder.CurrentBatch,
                                    WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                                });

                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.DataBase);
                            }
                        }
                    }

                    // While batches remain, the next batch's formula is computed from the first
                    // order's line and metering restarts if the check passes. Example: FinishBatch
                    // 5 with CurrentBatch 3 continues. When the two are equal, only local mode
                    // ends the order here.
                    if (CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            bool HostMeteringOK = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                            if (HostMeteringOK)
                            {
                                BatchStartMetering();
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                        {
                            arrLogLines = new System.Collections.ArrayList();
                            arrLogLines.Add("主磅计量结束");
                            Log.GetIns().WriteReadmeLog(arrLogLines);
                            LocalWorkOrderEnd(true);
                        }
                    }
                }
                else
                {
                }


                // Remote mode moves the mixer to its next step whether or not every formula was
                // complete.
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    //执行下一步骤
                    UpdateProcessStateAndNextProcess();
                }

                if (SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    OnADischargeOFF();
                }

                if (SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                {
                    OnADischargeReadyOFF();
                }

                // Emptying the queue lets the next feed call be accepted, because OnCallA and
                // ProcessCallHost ignore a line already queued.
                FeedingSelectQueue.Clear();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }
        #endregion

        #region 复位
        /// <summary>
        /// The base reset runs first, then the shared process snapshot is cleared, so a later start
        /// rebuilds it from the work order.
        /// </summary>
        protected override void OnSystemReset()
        {
            base.OnSystemReset();
            try
            {
                //完成处理生产单相关生产工艺
                SystemClass.RealTimeValue.processNotify.Dispose();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }

        }

        #endregion

        #region 叫料

        protected override void OnCallA()
        {
            base.OnCallA();
            try
            {
                // Feed call A is acted on only with a local host and MixerControlMode off. The
                // call is queued only when DischargeJudge finds a step, and it is judged at once.
                if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    if (strLineNo.Length > 0)
                    {
                        // A line already in the queue is ignored, so repeated call signals do not
                        // queue duplicates or discharge twice.
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            int Step = 0;

                            if (DischargeJudge(out Step))
                            {
                                FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                                MeteringCompleteDischargeJudge();
                            }
                        }
                    }
                }
                else
                {
                    //PC不启动模式下，不接受外部讯号
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// Only forwards to the base class.
        /// </summary>
        protected override void OnCallB()
        {
            base.OnCallB();
        }

        /// <summary>
        /// After the base handling, action argument "1" empties both the main and rubber feed
        /// queues; other values leave them. A null argument throws inside the try and is only
        /// logged.
        /// </summary>
        protected override void OnCallLocal(object ActionEventArgs)
        {
            try
            {
                base.OnCallLocal(ActionEventArgs);

                if (ActionEventArgs.ToString() == "1")
                {
                    FeedingSelectQueue.Clear();
                    RubberFeedingQueue.Clear();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// Only the base handling has an effect, because both branches of the argument test are
        /// empty.
        /// </summary>
        protected override void OnCallRemote(object ActionEventArgs)
        {
            try
            {
                base.OnCallRemote(ActionEventArgs);

                if (ActionEventArgs.ToString() == "1")
                {
                }
                else
                {
                }


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// Handler for the remote-call window's ProcessContinueNext event. It returns false in
        /// every path.
        /// </summary>
        private bool CallRemote_ProcessContinueNext(object EventArgs)
        {
            try
            {
                return false;

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
                return false;
            }
        }
        #endregion

        #region 本空模式连接主机叫料

        /// <summary>
        /// 远程主机连接
        /// </summary>
        private void ProcessCallHost()
        {
            // Called by ProcessRunComplete for a continued Type 2 step in remote mode. It queues a
            // host feed call for the first line entry and asks MeteringCompleteDischargeJudge to
            // discharge. If that line is already queued, it returns without judging again.
            try
            {
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    if (strLineNo.Length > 0)
                    {
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                            MeteringCompleteDischargeJudge();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        #endregion

        #region 胶料排料投料

        /// <summary>
        /// 自动模式胶料投料
        /// </summary>
        private void ProcessCallRubber()
        {
            // Remote-mode counterpart for rubber. The single "Rubber" entry in RubberFeedingQueue
            // marks a pending rubber feed, and OnRubberDischargeRun moves nothing while that entry
            // is absent.
            try
            {
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                    {
                        RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                        OnRubberDischargeRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);

            }
        }

        #endregion

        /// <summary>
        /// 跟新工单配置模式
        /// </summary>
        /// <param name="strWorkOrderNO"></param>
        /// <param name="Batch"></param>
        /// <param name="isComplete"></param>
        /// <returns></returns>
        public override bool UpdateWorkOrderBatch(String strWorkOrderNO, int Batch, bool isComplete)
        {
            // Changes the finish batch and completion flag of a listed order. It mirrors them into
            // whichever of the current main order, current rubber order and process snapshot carry
            // the same number. It returns false when the order is not listed, when it is not
            // eligible in the current mode, or on any exception.
            try
            {
                CustomModel.WorkOrderModel workOrderModel = listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();

                if (workOrderModel != null)
                {

                    // The new finish batch is the largest of the requested batch and the three
                    // batches in progress, so it never drops below work already started. Example:
                    // a request of 3 with main batch 5, rubber batch 4 and process batch 2 gives
                    // 5.
                    int argInt = MaxBatch(Batch, CurrentWorkOrder.CurrentBatch, CurrentRubberWorkOrder.CurrentRubberBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch);

                    // With MixerControlMode off and a local host, the order must be the current
                    // main or rubber order. Any other order falls through to the final return
                    // false.
                    if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        //工控模式、本地主机，当普通生产单或胶料生产单为领料工单是修改，当前批次生产单
                        if (
                            (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO || CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO))
                        {
                            workOrderModel.FinishBatch = argInt;
                            workOrderModel.isComplete = isComplete;


                            if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentWorkOrder.isComplete = isComplete;
                                CurrentWorkOrder.FinishBatch = argInt;
                            }
                            if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentRubberWorkOrder.isComplete = isComplete;
                                CurrentRubberWorkOrder.FinishBatch = argInt;
                            }

                            if (SystemClass.RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                            {
                                //修改密炼机工艺完成批次
                                //参数批次信息必须修改
                                SystemClass.RealTimeValue.processNotify.FinishBatch = argInt;
                                SystemClass.RealTimeValue.processNotify.isComplete = isComplete;
                            }

                            return true;
                        }
                    }
                    else
                    {
                        //本空状态下userFinishBatch不能修改
                        if (SystemClass.RealTimeValue.processNotify.WorkOrderNo != strWorkOrderNO)
                        {
                            return false;
                        }
                        // In the other modes the order must be the one the mixer process is
                        // running. Because of the early return above, the processNotify check
                        // further down always holds in this branch.
                        workOrderModel.FinishBatch = argInt;
                        workOrderModel.isComplete = isComplete;



                        if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            CurrentWorkOrder.isComplete = isComplete;
                            CurrentWorkOrder.FinishBatch = argInt;
                        }
                        if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            CurrentRubberWorkOrder.isComplete = isComplete;
                            CurrentRubberWorkOrder.FinishBatch = argInt;
                        }


                        if (SystemClass.RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                        {
                            //修改密炼机工艺完成批次
                            //参数批次信息必须修改
                            SystemClass.RealTimeValue.processNotify.FinishBatch = argInt;
                            SystemClass.RealTimeValue.processNotify.isComplete = isComplete;
                        }


                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the largest of four batch numbers by comparing each against a running maximum.
        /// Example: (2, 7, 7, 4) gives 7, and a tie keeps the value already held.
        /// </summary>
        private int MaxBatch(int Batch_01, int Batch_02, int Batch_03, int Batch_04)
        {
            int maxBatch = Batch_01;
            try
            {
                if (Batch_01 < Batch_02)
                {
                    maxBatch = Batch_02;
                }
                if (maxBatch < Batch_03)
                {
                    maxBatch = Batch_03;
                }
                if (maxBatch < Batch_04)
                {
                    maxBatch = Batch_04;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
                throw;
            }

            return maxBatch;
        }

        #region 胶料手动完成

        /// <summary>
        /// 胶料手动完成
        /// </summary>
        protected override void OnRubberManualComplete()
        {
            // Manual rubber completion cancels what is pending: it empties the rubber feed queue
            // and removes every section not still at DownloadFormula. In remote mode this happens
            // only during a Type 1 step with a feed queued, and the process then advances. In
            // local mode it always happens, and the order may end.
            try
            {
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    // Type 1 is the step for which ProcessRunComplete calls ProcessCallRubber.
                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                    {
                        //主磅远程端
                        if (RubberFeedingQueue.Count > 0)
                        {
                            //中途取消，排队清除
                            RubberFeedingQueue.Clear();
                            CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAll(meterState => meterState.meteringState != MeteringStateEnum.DownloadFormula);
                            UpdateProcessStateAndNextProcess();
                        }
                    }
                }
                else if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    //已取消，增加PC重置指令
                    RubberFeedingQueue.Clear();
                    // Passing false lets LocalWorkOrderEnd end the order only if the main scale
                    // has also finished all batches and formulas.
                    CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAll(meterState => meterState.meteringState != MeteringStateEnum.DownloadFormula);
                    LocalWorkOrderEnd(false);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }
        #endregion

        #region 合炼密炼机胶料跳转请求
        protected override void OnRubberCallComplete()
        {
            // A rubber call feeds the first section waiting to leave the scale side: at
            // MiddleDischarge when a conveyor exists, at Discharge when it does not. Each half
            // acts only with a local host. Its first branch runs with MixerControlMode off and its
            // second with it on, and both do the same thing. With a remote host nothing happens
            // here.
            try
            {
                if (SystemClass.SystemSetting.RubberConveyorExist)
                {
                    if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        //工控模式、本地主机、需中间桶排料  跳过胶料中间桶排料
                        if ((CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count()) > 0)
                        {
                            SectionFormulaModel sectionFormulaModel = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                            if (sectionFormulaModel != null)
                            {
                                // The "Rubber" entry is added once. While it stays queued, further
                                // calls do nothing until a discharge-complete handler empties the
                                // queue.
                                if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                                {
                                    RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                                    OnRubberDischargeRun();
                                }
                            }
                        }
                    }
                    else if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        //工控模式、本空模式、本空主机、需中间桶排料  跳过胶料中间桶排料
                        if ((CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count()) > 0)
                        {
                            SectionFormulaModel sectionFormulaModel = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                            if (sectionFormulaModel != null)
                            {
                                if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                                {
                                    RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                                    OnRubberDischargeRun();
                                }
                            }
                        }
                    }
                }
                else
                {
                    //无中间桶
                    if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        //工控模式、本地主机、需排料  跳过计量磅排料
                        if ((CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count()) > 0)
                        {
                            SectionFormulaModel sectionFormulaModel = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.Discharge).FirstOrDefault();
                            if (sectionFormulaModel != null)
                            {
                                if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                                {
                                    RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                                    OnRubberDischargeRun();
                                }
                            }
                        }
                    }
                    else if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        //工控模式、本地主机、需排料  跳过计量磅排料
                        if ((CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count()) > 0)
                        {
                            SectionFormulaModel sectionFormulaModel = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.Discharge).FirstOrDefault();
                            if (sectionFormulaModel != null)
                            {
                                if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                                {
                                    RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                                    OnRubberDischargeRun();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }


        /// <summary>
        /// 胶料计量完成
        /// </summary>
        protected override void OnRubberMeteringComplete()
        {
            // With a conveyor the base class handles completion. Without one, the rubber goes
            // straight to OnRubberDischargeRun, which still moves nothing unless a "Rubber" feed
            // is queued.
            if (SystemClass.SystemSetting.RubberConveyorExist)
            {
                base.OnRubberMeteringComplete();
            }
            else
            {
                OnRubberDischargeRun();
            }
        }
        /// <summary>
        /// 胶料排料完成
        /// </summary>
        protected override void OnRubberDischargeComplete()
        {
            // Without a conveyor, this finishes a rubber feed much as
            // OnRubberMiddleDischargeComplete does, then starts metering the next section or
            // batch.
            if (SystemClass.SystemSetting.RubberConveyorExist)
            {
                base.OnRubberDischargeComplete();
            }
            else
            {
                try
                {
                    // Emptying the queue and resetting the middle-discharge flag reopen rubber
                    // feeding for the next call.
                    RubberFeedingQueue.Clear();
                    SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = false;
                    SectionFormulaModel sectionFormulaModel = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                    if (sectionFormulaModel != null)
                    {
                        // RemoveAt(0) drops the head of the section list. The search above only
                        // decides whether a section is removed at all, and whether the log and
                        // follow-up below run.
                        CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAt(0);
                        // Remote mode records the discharge end time and advances the process
                        // step. Local mode may end the order if the main scale is also done.
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                        {
                            //增加日志

                            arrLogLines = new System.Collections.ArrayList();
                            arrLogLines.Add("没有投料输送机，投料完成，主磅当前为远端叫料，执行下一工艺步序");
                            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");
                            OnMixerDischargingEndTime();
                            UpdateProcessStateAndNextProcess();
                        }
                        else
                        {
                            //增加日志
                            arrLogLines = new System.Collections.ArrayList();
                            arrLogLines.Add("没有投料输送机，投料完成，主磅当前为本地端叫料");
                            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");
                            LocalWorkOrderEnd(false);
                        }
                    }

                    // If a section waits at DownloadFormula and none waits at Discharge, metering
                    // starts on it. Otherwise, when the rubber order has batches left (for example
                    // CurrentRubberBatch 2 below FinishBatch 4), the next batch formula is loaded
                    // from the first work order and metered under the same two conditions.
                    if ((CurrentRubberWorkOrder.listRubberSectionFormulas.Where(wm => wm.meteringState == MeteringStateEnum.DownloadFormula).Count()) > 0)
                    {
                        if ((CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count()) == 0)
                        {

                            OnRubberMeteringRun();
                        }
                    }
                    else
                    {

                        if (CurrentRubberWorkOrder.CurrentRubberBatch < CurrentRubberWorkOrder.FinishBatch)
                        {
                            if (listWorkOrders.Count > 0)
                            {
                                UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                            }

                            if ((CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count()) > 0)
                            {
                                if ((CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count()) == 0)
                                {
                                    OnRubberMeteringRun();
                                }
                            }
                        }
                        else
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
                }
            }
        }

        /// <summary>
        ///  称量机排料
        /// </summary>
        protected override void OnRubberScaleDischargeRun()
        {
            base.OnRubberScaleDischargeRun();
        }

        /// <summary>
        /// 投料排料机动作
        /// </summary>
        protected override void OnRubberDischargeRun()
        {
            // Moves rubber into the mixer only when a "Rubber" feed is queued. With a conveyor it
            // takes the first section at MiddleDischarge and runs the middle discharge; without
            // one it takes the first section at Discharge and runs the scale discharge. Remote
            // mode requires the section's batch and Section to equal the process batch and StepNo.
            // Local mode runs at once.
            try
            {
                if (RubberFeedingQueue.Count > 0)
                {
                    if (SystemClass.SystemSetting.RubberConveyorExist)
                    {
                        if ((CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count()) > 0)
                        {
                            SectionFormulaModel sectionFormulaModel = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                            if (sectionFormulaModel != null)
                            {
                                arrLogLines = new System.Collections.ArrayList();
                                arrLogLines.Add(string.Format("胶料当前批次:{0},工艺当前批次：{1}", sectionFormulaModel.CurrentBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch));
                                arrLogLines.Add(string.Format("胶料当前段:{0},工艺当前段：{1}", sectionFormulaModel.Section, SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo));
                                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "process");

                                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                                {
                                    arrLogLines = new System.Collections.ArrayList();
                                    arrLogLines.Add("主磅当前为远端叫料");

                                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");

                                    // Example: section batch 4, Section 2 against process batch 4,
                                    // StepNo 2 records the start time and discharges. Process
                                    // StepNo 3 only logs the mismatch, and the "Rubber" entry
                                    // stays queued.
                                    if (SystemClass.RealTimeValue.processNotify.CurrentBatch == sectionFormulaModel.CurrentBatch
                                                                && SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == sectionFormulaModel.Section)
                                    {
                                        arrLogLines = new System.Collections.ArrayList();
                                        arrLogLines.Add("当前的胶料批次、段数和工艺的批次、段数相同，可以执行排料");

                                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");
                                        OnMixerDischargingStartTime();
                                        OnRubberMiddleDischargeRun();
                                    }
                                    else
                                    {
                                        arrLogLines = new System.Collections.ArrayList();
                                        arrLogLines.Add("当前的胶料批次、段数和工艺的批次、段数不相同，不可以执行排料");

                                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");

                                    }
                                }
                                else if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                                {
                                    arrLogLines = new System.Collections.ArrayList();
                                    arrLogLines.Add("主磅当前为本地端叫料");

                                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");
                                    // Local mode runs without the batch and step comparison and
                                    // does not record a discharge start time. It marks
                                    // isMiddleDischarge so the rubber state shows a feed in
                                    // progress.
                                    OnRubberMiddleDischargeRun();
                                    SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                                }
                            }
                        }
                        else
                        {
                            arrLogLines = new System.Collections.ArrayList();
                            arrLogLines.Add("胶料中间桶没有可排的胶料");

                            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");
                        }
                    }
                    else
                    {
                        if ((CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count()) > 0)
                        {
                            SectionFormulaModel sectionFormulaModel = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.Discharge).FirstOrDefault();
                            if (sectionFormulaModel != null)
                            {
                                arrLogLines = new System.Collections.ArrayList();
                                arrLogLines.Add(string.Format("胶料当前批次:{0},工艺当前批次：{1}", sectionFormulaModel.CurrentBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch));
                                arrLogLines.Add(string.Format("胶料当前段:{0},工艺当前段：{1}", sectionFormulaModel.Section, SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo));
                                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "process");

                                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                                {
                                    arrLogLines = new System.Collections.ArrayList();
                                    arrLogLines.Add("主磅当前为远端叫料");

                                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");

                                    // The same batch and step comparison as the conveyor path,
                                    // applied to the section waiting at Discharge.
                                    if (SystemClass.RealTimeValue.processNotify.CurrentBatch == sectionFormulaModel.CurrentBatch
                                                                && SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == sectionFormulaModel.Section)
                                    {
                                        arrLogLines = new System.Collections.ArrayList();
                                        arrLogLines.Add("当前的胶料批次、段数和工艺的批次、段数相同，可以执行排料");

                                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");
                                        OnMixerDischargingStartTime();
                                        OnRubberScaleDischargeRun();
                                    }
                                    else
                                    {
                                        arrLogLines = new System.Collections.ArrayList();
                                        arrLogLines.Add("当前的胶料批次、段数和工艺的批次、段数不相同，不可以执行排料");

                                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");

                                    }
                                }
                                else if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                                {
                                    arrLogLines = new System.Collections.ArrayList();
                                    arrLogLines.Add("主磅当前为本地端叫料");

                                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");
                                    // The same flag as in the conveyor path.
                                    // OnRubberDischargeComplete and
                                    // OnRubberMiddleDischargeComplete reset it to false.
                                    OnRubberScaleDischargeRun();
                                    SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                                }
                            }
                        }
                        else
                        {
                            arrLogLines = new System.Collections.ArrayList();
                            arrLogLines.Add("没有投料输送机,没有可排的胶料");

                            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        protected override void OnRubberMiddleDischargeRun()
        {
            base.OnRubberMiddleDischargeRun();
        }

        /// <summary>
        /// 胶料投料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void OnRubberMiddleDischargeComplete(string ScaleType)
        {
            // Runs after the middle discharge has emptied into the mixer. It empties the feed
            // queue, resets the flag and drops the head section if one was at MiddleDischarge,
            // then advances the process (remote) or tries to end the order (local). If sections
            // still wait at Discharge, the scale discharges while fewer than RubberSNum sections
            // occupy MiddleDischarge.
            try
            {
                RubberFeedingQueue.Clear();
                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = false;
                SectionFormulaModel sectionFormulaModel = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                if (sectionFormulaModel != null)
                {
                    // As in OnRubberDischargeComplete, the head of the list is removed, and the
                    // search only decides whether to remove.
                    CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAt(0);
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                    {
                        //增加日志
                        arrLogLines = new System.Collections.ArrayList();
                        arrLogLines.Add("中间桶排料完成，主磅当前为远端叫料，执行下一工艺步序");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");
                        OnMixerDischargingEndTime();
                        UpdateProcessStateAndNextProcess();
                    }
                    else
                    {
                        //增加日志
                        arrLogLines = new System.Collections.ArrayList();
                        arrLogLines.Add("中间桶排料完成，主磅当前为本地端叫料");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");
                        LocalWorkOrderEnd(false);
                    }
                }


                if ((CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count()) > 0)
                {
                    arrLogLines = new System.Collections.ArrayList();
                    arrLogLines.Add(string.Format("存在下料段数为：{0}", (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count())));

                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");

                    // Example: RubberSNum 2 with one section at MiddleDischarge gives 1 < 2, so
                    // the scale discharges. With two sections there, it only logs that material is
                    // still held.
                    if ((CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count()) < SystemClass.SystemSetting.RubberSNum)
                    {
                        arrLogLines = new System.Collections.ArrayList();
                        arrLogLines.Add("中间桶排料完成，计量磅需要排料，执行排料动作");

                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");
                        OnRubberScaleDischargeRun();
                    }
                    else
                    {

                        arrLogLines = new System.Collections.ArrayList();
                        arrLogLines.Add("中间桶排料完成，计量磅需要排料，中间桶有料");

                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering, "0");
                    }

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }
        #endregion


        #region 密炼机按钮控制


        /// <summary>
        /// The process button acts only while the scales are RUNNING. From IDLE it loads the first
        /// work order into processNotify and marks Ready. If no mixer alarm is set and the mixer is
        /// ready in control mode with a remote host, it starts the process; otherwise it stays at
        /// Ready. Ready clears the readiness alarms and returns to IDLE. RUNNING opens the chart.
        /// </summary>
        private void btnProcess_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cleared only when a new process starts from IDLE, so a cancel that has not
                // finished its reset chain still ends the process when the reset completes.
                if (runningStateProcess == RunningState.IDLE) isMixerPasuse = false;

                if (runningState == RunningState.RUNNING)
                {
                    switch (runningStateProcess)
                    {
                        case RunningState.IDLE:

                            // listWorkOrders[0] must exist. With an empty list this throws, and
                            // the click is only logged.
                            SystemClass.RealTimeValue.processNotify.WorkOrderNo = listWorkOrders[0].WorkOrderNo;
                            // The batch to run is one past the last finished process batch.
                            // Example: CurrentProcessBatch 2 gives CurrentBatch 3. MixerProcessEnd
                            // raises CurrentProcessBatch after each batch.
                            SystemClass.RealTimeValue.processNotify.CurrentBatch = listWorkOrders[0].CurrentProcessBatch + 1;
                            SystemClass.RealTimeValue.processNotify.Batch = listWorkOrders[0].Batch;
                            SystemClass.RealTimeValue.processNotify.FinishBatch = listWorkOrders[0].FinishBatch;
                            SystemClass.RealTimeValue.processNotify.FormulaNo = listWorkOrders[0].FormulaNo;
                            //更新当前工艺
                            UpdateWorkProcessDetail();
                            // Ready is set before the checks, so any failure below leaves the
                            // button at Ready, and a second click returns it to IDLE.
                            MStateProcess = RunningState.Ready;
                            // Any active mixer alarm leaves the process at Ready without setting
                            // the readiness alarms below.
                            if (!SystemClass.RealTimeValue.MachineAlarm.MixerCommunicationAbnormal
                                && !SystemClass.RealTimeValue.MachineAlarm.MixerCurrentTooHigh
                                && !SystemClass.RealTimeValue.MachineAlarm.MixerDischargeGateAbnormal
                                && !SystemClass.RealTimeValue.MachineAlarm.MixerDischargeGateBoltAbnormal
                                && !SystemClass.RealTimeValue.MachineAlarm.MixerRubberFeedingGateAbnormal
                                && !SystemClass.RealTimeValue.MachineAlarm.MixerTemperatureTooHigh
                                && !SystemClass.RealTimeValue.MachineAlarm.MixerTopRamAbnormal)
                            {
                                // Five mixer conditions, including MixerControlMode, plus a remote
                                // host must all hold before the process may start.
                                if (SystemClass.RealTimeValue.mixerStateNotify.HostMotorRun
                                    && SystemClass.RealTimeValue.mixerStateNotify.TopRamUpEnough
                                    && SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorOpenEnough
                                    && SystemClass.RealTimeValue.mixerStateNotify.CloseDischargeDoorEnough
                                    && SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode
                                    && SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                                {
                                    // Asks the database, in the background, to delete any process
                                    // records already stored for this order and batch before the
                                    // batch runs.
                                    DeletePossibleProcessRemains(SystemClass.RealTimeValue.processNotify.WorkOrderNo, SystemClass.RealTimeValue.processNotify.CurrentBatch);

                                    // ReverseOrFallen lets the start skip the discharge-door lock
                                    // check. Otherwise the lock must be engaged.
                                    if (SystemClass.RealTimeValue.mixerStateNotify.ReverseOrFallen)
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
                                            // Reached only with the lock not engaged, so the alarm
                                            // is set to true.
                                            SystemClass.RealTimeValue.MachineAlarm.MixerAdvanceNotPlace = !SystemClass.RealTimeValue.mixerStateNotify.DischargeDoorLockEnough;
                                        }
                                    }
                                }
                                else
                                {
                                    //主机工作中、上顶栓准备完成、加料门打开准备完成、卸料门关闭、程控状态
                                    SystemClass.RealTimeValue.MachineAlarm.MixerHostMotorStop = !SystemClass.RealTimeValue.mixerStateNotify.HostMotorRun;
                                    // Each alarm flag is the negation of its condition, so only
                                    // the unmet conditions raise an alarm. The Ready case and
                                    // OnMixerReset clear all six.
                                    SystemClass.RealTimeValue.MachineAlarm.MixerTopRamUpNoEnough = !SystemClass.RealTimeValue.mixerStateNotify.TopRamUpEnough;
                                    SystemClass.RealTimeValue.MachineAlarm.MixerFeedingDoorNoOpenEnough = !SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorOpenEnough;
                                    SystemClass.RealTimeValue.MachineAlarm.MixerDischargeDoorNoOPenEnough = !SystemClass.RealTimeValue.mixerStateNotify.CloseDischargeDoorEnough;
                                    SystemClass.RealTimeValue.MachineAlarm.MixerControlMode = !SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode;
                                    SystemClass.RealTimeValue.MachineAlarm.HostCallLocal = !SystemClass.RealTimeValue.systemParametersNotify.MainRemote;
                                }
                            }
                            break;
                        case RunningState.Ready:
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
                                // The chart window belongs to its UI thread, so it is started and
                                // shown through its dispatcher.
                                mc.Dispatcher.Invoke(new Action(delegate
                                {
                                    mc.ChartRun();
                                    mc.Show();
                                })
                                );
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
                            }
                            break;
                        case RunningState.Pause:
                            break;
                        case RunningState.MANUAL:
                            break;
                        case RunningState.Error:
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 密炼机初始化工艺
        /// </summary>
        private void ProcessInit()
        {
            // Starts the first step. It marks the first pending detail as current, copies it into
            // CurrentProcess and writes it to the station, whose ProcessWriteComplete event
            // continues the chain. If no detail is pending, nothing is written.
            try
            {

                arrLogLines = new System.Collections.ArrayList();
                arrLogLines.Add("密炼机初始化完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Process, "process");

                if (UpdateCurrentProcessStep())
                {
                    //写密压机工艺
                    if (mixerStation != null)
                    {
                        mixerStation.WriteProcess();
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }



        /// <summary>
        /// Keeps the button in step with the PLC link. On connect, an Error button is repainted
        /// from the stored MStateProcess. On disconnect, a non-Error button is painted disabled in
        /// the error look and runningStateProcess becomes Error, which stops the background
        /// collector from storing data.
        /// </summary>
        private void mixerStation_PLCStateComplete(bool isConnection)
        {
            try
            {
                if (isConnection)
                {
                    if (runningStateProcess == RunningState.Error)
                    {
                        // The self-assignment reruns the setter, which repaints the button and
                        // sets runningStateProcess from the stored state without changing that
                        // state.
                        MStateProcess = MStateProcess;
                    }
                }
                else
                {
                    if (runningStateProcess != RunningState.Error)
                    {
                        if (btnProcess != null)
                        {
                            // Without a button, runningStateProcess is not set to Error here.
                            btnProcess.Dispatcher.Invoke(new Action(delegate
                                {
                                    btnProcess.SetResourceReference(Button.ContentProperty, "W0514");
                                    runningStateProcess = RunningState.Error;
                                    btnEnableProcess = false;
                                    b_ColorProcess = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                                    f_ColorProcess = new SolidColorBrush(Colors.White);
                                }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }


        /// <summary>
        /// When the station reports the end of a batch's process, the batch bookkeeping runs in
        /// MixerProcessEnd.
        /// </summary>
        private void mixerStation_ProcessEndComplete(string ScaleType)
        {
            //配方完成
            MixerProcessEnd();
        }

        /// <summary>
        /// After the station confirms a start, it is asked to read back the step's values. The
        /// result is handled in mixerStation_UpLoadReadValueComplete.
        /// </summary>
        private void mixerStation_ProcessStartComplete(string ScaleType)
        {
            //读取参数
            try
            {
                mixerStation.GetUpLoadReadValue();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        private void ProcessRunComplete()
        {
            try
            {
                // Chooses what follows a finished step from its Type and processExecute. Types 1
                // and 2 call for rubber or host material on continue; their advance happens later,
                // when the discharge-complete handlers call UpdateProcessStateAndNextProcess. On
                // skip they empty their queue and advance now. Types 3 to 12 advance on continue
                // or skip. Other types, or ProcessCancel, do nothing.
                switch (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type)
                {
                    case 1:
                        //投胶判断
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessContinue)
                        {
                            ProcessCallRubber();
                        }
                        else if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            // Skipping a rubber step drops any queued rubber call before
                            // advancing.
                            RubberFeedingQueue.Clear();
                            UpdateProcessStateAndNextProcess();
                        }
                        break;
                    case 2:

                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessContinue)
                        {
                            //取料判断
                            ProcessCallHost();
                        }
                        else if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            // Skipping a host-feed step drops any queued feed call before
                            // advancing.
                            FeedingSelectQueue.Clear();
                            UpdateProcessStateAndNextProcess();
                        }
                        break;
                    case 3: //密炼
                    case 4: //升温
                    case 5: //保温
                    case 6: //压强
                    case 7: //电流
                    case 8: //电力
                    case 9: //翻斗
                    case 10: //下降
                    case 11: //上升
                    case 12: //自定义放气
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessContinue
                           || SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            //继续
                            //完成处理,当前工艺完成，写OK
                            UpdateProcessStateAndNextProcess();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }


        }

        private void mixerStation_ProcessWriteComplete(string ScaleType)
        {

            //PLC运转
            try
            {
                // Once the step's parameters are written, the setpoints and start time are
                // recorded and the station is told to start, which leads to ProcessStartComplete.
                arrLogLines = new System.Collections.ArrayList();
                arrLogLines.Add(string.Format("{0},{1}:密炼机参数及命令写入完成",
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.Type, SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage));
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Process, "process");
                OnMixerProcessStartParameter();
                if (mixerStation != null)
                {
                    mixerStation.ProcessStartRun();

                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        private void mixerStation_ProcessContinueComplete(string ScaleType)
        {
            //什么也不做
            try
            {
                // Only logs. A continue changes no state in this handler.
                arrLogLines = new System.Collections.ArrayList();
                arrLogLines.Add("密炼机工艺继续执行完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Process, "process");
            }

            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        private void mixerStation_ProcessCancelComplete(string ScaleType)
        {
            try
            {

                // Only logs. The skip takes effect through the ProcessSkip value that
                // ProcessRunComplete reads.
                arrLogLines = new System.Collections.ArrayList();
                arrLogLines.Add("密炼机工艺取消执行完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Process, "process");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        #region 暂停与复归
        private bool mixerPasuse_ProcessContinue(object EventArgs)
        {
            // Accepted only in MixerControlMode. Setting ProcessContinue makes ProcessRunComplete
            // treat the step as continued. The dialog gets true only when the command was sent.
            try
            {

                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    arrLogLines = new System.Collections.ArrayList();

                    arrLogLines.Add("密炼机工艺继续");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Process, "process");

                    SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = ProcessExecute.ProcessContinue;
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
                return false;
            }
        }
        private bool mixerPasuse_ProcessSkip(object EventArgs)
        {
            // Accepted only in MixerControlMode. It marks ProcessSkip and sends the station's
            // cancel run, so ProcessRunComplete empties the step's feed queue and advances.
            try
            {

                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    arrLogLines = new System.Collections.ArrayList();

                    arrLogLines.Add("密炼机工艺取消");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Process, "process");
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = ProcessExecute.ProcessSkip;

                    if (mixerStation != null)
                    {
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
                return false;
            }
        }
        private bool mixerPasuse_ProcessCancel(object EventArgs)
        {
            // Ends the whole process: sets isMixerPasuse, marks ProcessCancel and sends the
            // reset-signal command. The chain then runs MixerResetSignalComplete, ProcessResetRun
            // and ProcessResetComplete; the last sees the flag and sends ProcessEndRun, so
            // MixerProcessEnd books the batch. Outside control mode it only logs and returns
            // false.
            try
            {
                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {

                    isMixerPasuse = true;
                    arrLogLines = new System.Collections.ArrayList();
                    arrLogLines.Add("密炼机工艺取消，密炼机复归");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Process, "process");

                    if (mixerStation != null)
                    {
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = ProcessExecute.ProcessCancel;
                        //主机复归数据清除
                        mixerStation.MixerResetSignalRun();
                    }

                    return true;
                }
                else
                {
                    arrLogLines = new System.Collections.ArrayList();
                    arrLogLines.Add("取消工艺必须在工控状态下，本空状态下无法取消工艺");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Process, "process");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
                return false;
            }
        }

        private void mixerStation_ProcessPauseComplete(string ScaleType)
        {
            //打开窗口
            try
            {
                // The dialog is shown through its own dispatcher because station events may arrive
                // on another thread.
                mixerPasuse.Dispatcher.Invoke(new Action(delegate
                        {
                            mixerPasuse.Show();
                        })
                );
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }
        #endregion

        public override void OnMixerReset()
        {
            // Public reset of the mixer side. It clears processNotify and the six readiness
            // alarms, sends the reset run, returns the button to IDLE and closes the pause dialog.
            // The ProcessResetComplete that follows sends an end command only if a cancel left
            // isMixerPasuse set.
            try
            {
                //将所有讯号清除
                SystemClass.RealTimeValue.processNotify.Dispose();
                SystemClass.RealTimeValue.MachineAlarm.MixerHostMotorStop = false;
                SystemClass.RealTimeValue.MachineAlarm.MixerTopRamUpNoEnough = false;
                SystemClass.RealTimeValue.MachineAlarm.MixerFeedingDoorNoOpenEnough = false;
                SystemClass.RealTimeValue.MachineAlarm.MixerDischargeDoorNoOPenEnough = false;
                SystemClass.RealTimeValue.MachineAlarm.MixerControlMode = false;
                SystemClass.RealTimeValue.MachineAlarm.HostCallLocal = false;
                // Unlike the other callers, there is no null test here. Before OnChildConstructors
                // this throws and is logged, and the IDLE state and dialog close are skipped.
                mixerStation.ProcessResetRun();
                MStateProcess = RunningState.IDLE;
                mixerPasuse.Dispatcher.Invoke(new Action(delegate
                {
                    mixerPasuse.Close();
                })
                    );
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        private void mixerStation_ProcessResetComplete(string ScaleType)
        {
            try
            {

                // Turns a completed reset into an end-of-process command when a cancel asked for
                // it.
                arrLogLines = new System.Collections.ArrayList();
                arrLogLines.Add("密炼机复归完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Process, "process");


                if (isMixerPasuse)
                {
                    // The flag is cleared before the end command, so one cancel yields one end.
                    isMixerPasuse = false;
                    if (mixerStation != null)
                    {
                        mixerStation.ProcessEndRun();

                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        private void mixerStation_MixerResetSignalComplete(string ScaleType)
        {


            try
            {
                // Second stage of a cancel: once the handshake signals are reset, the station is
                // asked to reset the process, which answers with ProcessResetComplete.
                arrLogLines = new System.Collections.ArrayList();
                arrLogLines.Add("密炼机交握讯号复归完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Process, "process");
                //复归状态继续执行
                if (mixerStation != null)
                {
                    mixerStation.ProcessResetRun();

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }

        }

        #endregion

        #region 密炼机流程控制
        /// <summary>
        /// 更新本道工艺态状态
        /// </summary>
        /// <returns></returns>
        private bool UpdateCurrentProcessComplete()
        {
            // Moves every detail at ProcessState 10 to 20 and refreshes the displayed process.
            // Example: states [20, 10, 0] become [20, 20, 0]. It returns true whenever the list is
            // non-empty, even if nothing was at 10, and false for a null or empty list or an
            // error.
            bool isBl = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    WorkOrderProcessNotify workOrderProcessModel = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 10).FirstOrDefault();
                    if (workOrderProcessModel != null)
                    {
                        SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 10).ToList().ForEach(pss => pss.ProcessState = 20);
                    }
                    isBl = true;
                }
                else
                {
                    isBl = false;
                }

                SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
            }
            catch (Exception ex)
            {
                isBl = false;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }

            return isBl;
        }

        /// <summary>
        ///  工艺是否已水完成，不包含当前工艺
        /// </summary>
        /// <returns></returns>
        private bool CurrentProcessIsEnd()
        {
            // Example: states [20, 20, 0] give false and [20, 20, 20] give true. A null or empty
            // list gives false, so UpdateProcessStateAndNextProcess then neither ends nor writes a
            // step.
            bool isEnd = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 0 || ps.ProcessState == 10) != null)
                    {
                        // True only when no detail is still at 0 or 10.
                        if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 0 || ps.ProcessState == 10).Count() == 0)
                        {
                            isEnd = true;
                        }
                        else
                        {
                            //未为当前工艺
                            isEnd = false;
                        }
                    }
                    else
                    {
                        //未为当前工艺
                        isEnd = false;
                    }
                }
                else
                {
                    isEnd = false;
                }
            }
            catch (Exception ex)
            {
                isEnd = false;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }

            return isEnd;
        }

        /// <summary>
        /// 更新当前工艺步骤为执行状态
        /// </summary>
        /// <returns></returns>
        private bool UpdateCurrentProcessStep()
        {
            // Moves the first detail at ProcessState 0 to 10 and copies its fields into
            // CurrentProcess, which the station writer, the record builders and the discharge
            // gates read. List order therefore decides step order. It returns false when no detail
            // waits at 0, leaving CurrentProcess unchanged.
            bool isBl = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    WorkOrderProcessNotify workOrderProcessModel = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 0).FirstOrDefault();
                    if (workOrderProcessModel != null)
                    {
                        // The state is changed before the copy, so CurrentProcess.ProcessState
                        // reads 10.
                        workOrderProcessModel.ProcessState = 10;

                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Condition = workOrderProcessModel.Condition;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ConfigCode = workOrderProcessModel.ConfigCode;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.DownTime = workOrderProcessModel.DownTime;
                        // The round trip through double and string normalises the value: a value
                        // that prints as 12.500 ends up as 12.5. Both parses and the ToString
                        // calls use the current culture.
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.MixingTime = Decimal.Parse(double.Parse(workOrderProcessModel.MixingTime.ToString()).ToString()); //时间目前为小数点位3设备固定
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Pressure = Decimal.Parse(double.Parse(workOrderProcessModel.Pressure.ToString()).ToString());//压力为小数点位2设备固定
                        // processExecute comes from the detail, so a continue or skip chosen on
                        // the previous step does not carry over.
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = workOrderProcessModel.processExecute;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage = workOrderProcessModel.ProcessMassage;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessState = workOrderProcessModel.ProcessState;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.SN = workOrderProcessModel.SN;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Speed = Decimal.Parse(double.Parse(workOrderProcessModel.Speed.ToString()).ToString());//转速为小数点位3，设备固定
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Sort = workOrderProcessModel.Sort;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo = workOrderProcessModel.StepNo;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Temperature = Decimal.Parse(double.Parse(workOrderProcessModel.Temperature.ToString()).ToString());//温度为小数点位2设备固定
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.TippingBucketTime = workOrderProcessModel.TippingBucketTime;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Type = workOrderProcessModel.Type;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.UpTime = workOrderProcessModel.UpTime;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.WorkOrderNo = workOrderProcessModel.WorkOrderNo;


                        isBl = true;
                    }
                    else
                    {
                        isBl = false;
                    }
                }
                else
                {
                    isBl = false;
                }

                SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
            }
            catch (Exception ex)
            {
                isBl = false;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }


            return isBl;
        }

        /// <summary>
        /// 更新末道工艺结束后的节点信息，跳转到下一步工艺
        /// </summary>
        private void UpdateProcessStateAndNextProcess()
        {
            // Closes the current step, then sends the end command if no step remains at 0 or 10,
            // or else promotes and writes the next step. Example: [20, 10, 0] becomes [20, 20, 10]
            // and the third step is written; [20, 10] becomes [20, 20] and ProcessEndRun is sent.
            try
            {
                UpdateCurrentProcessComplete();
                //如果末到工艺，写密炼结束标志
                if (CurrentProcessIsEnd())
                {
                    if (mixerStation != null)
                    {
                        mixerStation.ProcessEndRun();
                    }
                }
                else
                {
                    //否则写下道工艺
                    if (UpdateCurrentProcessStep())
                    {
                        //写入密炼机
                        if (mixerStation != null)
                        {
                            mixerStation.WriteProcess();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        ///  配方工艺流程结束动作
        /// </summary>
        private void MixerProcessEnd()
        {
            //增加工单完成记录

            try
            {
                // Books a finished process batch and either runs the next batch or finishes the
                // order. With orders listed, a completion record is stored and the first order's
                // CurrentProcessBatch rises by one. Example: CurrentBatch 3 below FinishBatch 5
                // moves to batch 4, calls ClearProcess and writes the first pending step. At 5 the
                // order state is stored and the process returns to IDLE.
                arrLogLines = new System.Collections.ArrayList();
                arrLogLines.Add("密炼机当前批次所有工艺完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Process, "process");

                if (listWorkOrders.Count > 0)
                {

                    try
                    {
                        WorkOrderCompletionModel workOrderModel = new WorkOrderCompletionModel();
                        workOrderModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                        workOrderModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                        AddWorkOrderCompletion(workOrderModel);

                        // If storing the completion throws, this increment is skipped, and the
                        // next button start reuses the same batch number.
                        listWorkOrders[0].CurrentProcessBatch += 1;

                        bool bl_isOk = b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel()
                        {
                            FinishBatchNum = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                            WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo
                        });
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.DataBase);
                    }
                }
                //判断是否当前批次cankao
                if (SystemClass.RealTimeValue.processNotify.CurrentBatch < SystemClass.RealTimeValue.processNotify.FinishBatch)
                {
                    // The batch number is raised before ClearProcess, so the next step's records
                    // carry the new batch.
                    SystemClass.RealTimeValue.processNotify.CurrentBatch += 1;
                    SystemClass.RealTimeValue.processNotify.ClearProcess();
                    if (UpdateCurrentProcessStep())
                    {
                        //写入密炼机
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
                        // OrderState is 3 when FinishBatch reaches Batch or isComplete is set, and
                        // 1 otherwise. Example: FinishBatch 8, Batch 10 and isComplete false give
                        // 1. Exceptions are swallowed so the reset below still runs.
                        OnUpdateWorkOrderState(new WorkOrderModel()
                        {
                            OrderState = (SystemClass.RealTimeValue.processNotify.FinishBatch >= SystemClass.RealTimeValue.processNotify.Batch ? 3 : SystemClass.RealTimeValue.processNotify.isComplete ? 3 : 1),
                            WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo
                        });
                    }
                    catch (Exception)
                    {
                    }
                    //发送系统常规正常状态
                    SystemClass.RealTimeValue.processNotify.Dispose();
                    // PC ready goes off and the button returns to IDLE after processNotify is
                    // cleared.
                    OnSystemReadyOFF();
                    MStateProcess = RunningState.IDLE;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }



        private void mixerStation_UpLoadReadValueComplete(ProcessParameters processParameters)
        {
            try
            {
                // Stores the read-back actual values and logs them, then lets ProcessRunComplete
                // choose the next move. This is where each step's chain branches.
                OnMixerProcessCompleteParameter(processParameters);

                arrLogLines = new System.Collections.ArrayList();
                arrLogLines.Add("工单号：" + processParameters.WorkOrderNo);
                arrLogLines.Add("批次：" + processParameters.Batch);
                arrLogLines.Add("歩序：" + processParameters.Type);
                arrLogLines.Add("时间：" + processParameters.Time);
                arrLogLines.Add("功率：" + processParameters.Power);
                arrLogLines.Add("压力：" + processParameters.Pressure);
                arrLogLines.Add("速度：" + processParameters.Speed);
                arrLogLines.Add("温度：" + processParameters.Temperature);
                arrLogLines.Add("电流：" + processParameters.Current);

                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Process, "Parameters");
                ProcessRunComplete();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }
        #endregion

        #region 密炼机数据


        private void AddProcessDataCollectionRealTime()
        {
            try
            {
                // Background loop started once per control. Every 10000 ms it stores a data
                // snapshot while runningStateProcess is RUNNING. It never exits: an error in one
                // pass is logged and the loop continues.
                Task Task_AddProcessDataCollection = new Task(() =>
                {
                    try
                    {
                        while (true)
                        {
                            try
                            {
                                if (runningStateProcess == RunningState.RUNNING)
                                {
                                    AddProcessDataCollection();
                                }
                            }
                            catch (Exception ex1)
                            {
                                Log.GetIns().WriteErrorLog(ex1, Log.LogType.DataBase);
                            }
                            // Ten-second pause between passes, taken whether or not a snapshot was
                            // stored.
                            Thread.Sleep(10000);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.DataBase);
                    }
                });
                Task_AddProcessDataCollection.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }


        /// <summary>
        /// 配方开始钱录入配方类型记录
        /// </summary>
        protected void OnMixerProcessStartParameter()
        {
            // Builds nine records for the step about to start, all keyed by the process work
            // order, batch, step Type and SN. There is one ProcessTime/Start timestamp and eight
            // Setting values read from CurrentProcess, so UpdateCurrentProcessStep must have run
            // first. They are stored in the background, followed by one data snapshot.
            try
            {
                List<ProcessTypeRecordModel> ListProcessTypeRecordModels = new List<ProcessTypeRecordModel>();

                ProcessTypeRecordModel processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "ProcessTime";
                processTypeRecordModel.AttributeID = "Start";
                processTypeRecordModel.AttributeName = "工艺开始时间";
                // DateTime.Now.ToString formats with the current culture, so stored timestamps
                // follow the machine's regional settings.
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Time";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "时间";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.MixingTime.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Speed";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "转速";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.Speed.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Pressure";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "压力";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.Pressure.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Temperature";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "温度";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.Temperature.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Condition";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "完成条件";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.Condition.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "TippingBucketTime";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "翻斗次数";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.TippingBucketTime.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "DownTime";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "下降时间";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.DownTime.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "UpTime";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "上升时间";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.UpTime.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);

                AddProcessTypeRecord(ListProcessTypeRecordModels);

                AddProcessDataCollection();//完成工艺添加一次数据

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 配方完成后录入配方类型记录
        /// </summary>
        protected void OnMixerProcessCompleteParameter(ProcessParameters processParameters)
        {
            try
            {
                List<ProcessTypeRecordModel> ListProcessTypeRecordModels = new List<ProcessTypeRecordModel>();

                // Same layout for a finished step, but every key and value comes from the
                // station's read-back rather than processNotify: a ProcessTime/End timestamp and
                // seven Actual values, including current and power. Start and end records pair up
                // by work order, batch, Type and SN.
                ProcessTypeRecordModel processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "ProcessTime";
                processTypeRecordModel.AttributeID = "End";
                processTypeRecordModel.AttributeName = "工艺结束时间";
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Time";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "时间";
                processTypeRecordModel.AttributeValue = processParameters.Time.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Speed";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "转速";
                processTypeRecordModel.AttributeValue = processParameters.Speed.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Pressure";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "压力";
                processTypeRecordModel.AttributeValue = processParameters.Pressure.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Temperature";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "温度";
                processTypeRecordModel.AttributeValue = processParameters.Temperature.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Condition";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "完成条件";
                processTypeRecordModel.AttributeValue = processParameters.Condition.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Current";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "电流";
                processTypeRecordModel.AttributeValue = processParameters.Current.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Power";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "功率";
                processTypeRecordModel.AttributeValue = processParameters.Power.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);

                AddProcessTypeRecord(ListProcessTypeRecordModels);

                AddProcessDataCollection();//完成工艺添加一次数据

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 密炼机排料开始
        /// </summary>
        protected void OnMixerDischargingStartTime()
        {
            try
            {
                // One DischargingTime/Start record, keyed by the process order, batch, Type and SN
                // current when the discharge begins.
                List<ProcessTypeRecordModel> ListProcessTypeRecordModels = new List<ProcessTypeRecordModel>();

                ProcessTypeRecordModel processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "DischargingTime";
                processTypeRecordModel.AttributeID = "Start";
                processTypeRecordModel.AttributeName = "排料开始时间";
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);

                AddProcessTypeRecord(ListProcessTypeRecordModels);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }


        /// <summary>
        /// 密炼机排料结束
        /// </summary>
        protected void OnMixerDischargingEndTime()
        {
            try
            {
                // The matching DischargingTime/End record, followed by one data snapshot.
                List<ProcessTypeRecordModel> ListProcessTypeRecordModels = new List<ProcessTypeRecordModel>();

                ProcessTypeRecordModel processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "DischargingTime";
                processTypeRecordModel.AttributeID = "End";
                processTypeRecordModel.AttributeName = "排料结束时间";
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);

                AddProcessTypeRecord(ListProcessTypeRecordModels);

                AddProcessDataCollection();//完成工艺添加一次数据

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }



        /// <summary>
        /// 添加配方工艺的属性记录
        /// </summary>
        /// <param name="ListProcessTypeRecordModels"></param>
        protected void AddProcessTypeRecord(List<ProcessTypeRecordModel> ListProcessTypeRecordModels)
        {
            // Stores the list on a BackgroundWorker so UI and event threads do not wait for the
            // database. The caller returns at once, and a database error is only logged. The
            // worker reads the list later, so callers must not change it after passing it.
            try
            {
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += new DoWorkEventHandler((send, args) =>
                    {
                        try
                        {
                            b_Process.AddProcessTypeRecord(ListProcessTypeRecordModels, false);
                        }
                        catch (Exception ex1)
                        {
                            Log.GetIns().WriteErrorLog(ex1, Log.LogType.DataBase);
                        }
                    }
                    );
                    b.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                    {
                        b.Dispose();
                    });
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 防止主机复归为工作工艺插入
        /// </summary>
        protected void DeletePossibleProcessRemains(string WorkOrderNo, int Batch)
        {
            // Runs the delete on a BackgroundWorker and returns immediately. Errors are only
            // logged.
            try
            {
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += new DoWorkEventHandler((send, args) =>
                        {
                            try
                            {
                                b_Process.DeletePossibleProcessRemains(WorkOrderNo, Batch);
                            }
                            catch (Exception ex1)
                            {
                                Log.GetIns().WriteErrorLog(ex1, Log.LogType.DataBase);
                            }
                        });

                    b.RunWorkerCompleted += new RunWorkerCompletedEventHandler((send, args) =>
                    {
                        b.Dispose();
                    });
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }



        #endregion

        /// <summary>
        /// 本空工单完成
        /// </summary>
        private void LocalWorkOrderEnd(bool isHostOrRubber)
        {
            // Ends a local-mode order only when both sides are done. With true (main scale
            // finished), the rubber order must have no batches left and no sections, and the main
            // order's state is stored. With false (rubber finished), the main order must have no
            // batches left and every auto-discharge formula complete, and the rubber order's state
            // is stored. Either way PC ready then goes off.
            try
            {
                if (isHostOrRubber)
                {
                    // Example: rubber FinishBatch 4 with CurrentRubberBatch 4 passes.
                    // CurrentRubberBatch 3 leaves the order open for the rubber side to end later
                    // with false.
                    if (!(CurrentRubberWorkOrder.FinishBatch > CurrentRubberWorkOrder.CurrentRubberBatch))
                    {
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Count == 0)
                        {
                            arrLogLines = new System.Collections.ArrayList();
                            arrLogLines.Add("主磅计量和胶磅计量同时结束，PC Ready OFF");
                            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering);
                            try
                            {
                                // Same OrderState rule as MixerProcessEnd: 3 when FinishBatch
                                // reaches Batch or isComplete is set, otherwise 1. Exceptions are
                                // swallowed so PC ready still goes off.
                                OnUpdateWorkOrderState(new WorkOrderModel()
                                {
                                    OrderState = ((CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch) ? 3 : (CurrentWorkOrder.isComplete ? 3 : 1)),
                                    WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                                });
                            }
                            catch (Exception)
                            {
                            }
                            OnSystemReadyOFF();
                        }
                    }
                }
                else
                {
                    if (!(CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch))
                    {
                        bool isAllComplete = true;

                        // Same completion test as OnALLScaleDischargeComplete: "L" scales need
                        // MiddleDischargeComplete, the others DischargeComplete, and FormulaType
                        // picks the ScaleType index.
                        foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                        {
                            int type = 0;
                            switch (item.FormulaType)
                            {
                                case "1":
                                    type = 0;
                                    break;
                                case "2":
                                    type = 1;
                                    break;
                                case "3":
                                    type = 2;
                                    break;
                                default:
                                    type = 0;
                                    break;
                            }
                            if (SystemClass.SystemSetting.ScaleType.Count() > type)
                            {
                                if (SystemClass.SystemSetting.ScaleType[type].ToString().ToUpper() == "L")
                                {
                                    if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                                    {
                                        isAllComplete = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                                    {
                                        isAllComplete = false;
                                        break;
                                    }
                                }
                            }
                        }

                        if (isAllComplete)
                        {
                            arrLogLines = new System.Collections.ArrayList();
                            arrLogLines.Add("主磅计量和胶磅计量同时结束，PC Ready OFF");
                            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.Metering);
                            try
                            {
                                // The rubber order's fields decide the state here, since the
                                // rubber side is the one finishing.
                                OnUpdateWorkOrderState(new WorkOrderModel()
                                {
                                    OrderState = (CurrentRubberWorkOrder.FinishBatch >= CurrentRubberWorkOrder.Batch ? 3 : (CurrentRubberWorkOrder.isComplete ? 3 : 1)),
                                    WorkOrderNo = CurrentRubberWorkOrder.WorkOrderNo
                                });
                            }
                            catch (Exception)
                            {
                            }
                            OnSystemReadyOFF();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// Only forwards to the base. OnPLCRunning, MixerProcessEnd and LocalWorkOrderEnd store
        /// order states through it.
        /// </summary>
        protected override void OnUpdateWorkOrderState(WorkOrderModel workOrderModel)
        {
            base.OnUpdateWorkOrderState(workOrderModel);
        }
    }
}
