/*
 * Runs the master mixing station as a WPF control: a templated button shows the mixer process
 * state, while the code coordinates the batch scales, the rubber station and the mixer's
 * step-by-step process. ON_ChildConstructors must run first, because it creates the pause and
 * remote-call dialogs, the chart window, mixerStation and rubberScale, and wires their completion
 * events back into this class. When the PLC reports running, ON_PLCRunning loads the first work
 * order's batch formula and starts metering. Scale callbacks then flow through
 * MiddleStartDischarge, MainSacleMiddleDischarge, ON_ScaleMiddleDischargeComplete and
 * ALLScaleDischargeComplete. Mixer steps cycle through WriteProcess, ProcessWriteComplete,
 * ProcessStartRun, mixerStation_ProcessStartComplete and UpdateProcessStateAndNextProcess.
 * Everything shares the SystemClass.RealTimeValue notify objects, FeedingSelectQueue,
 * RubberFeedingQueue and listRubberSectionFormulaModels.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Media;
using DeviceService.Device;
using OPC.Client;
using AutoScale.Model;
using AutoWeighingSystem.Business.PropertyUI;
using System.Collections.Generic;
using Common;
using System.Linq;
using System.Windows.Data;
using AutoScale.Model.AWS;
using System.Windows.Controls;
using System.Data;
using AutoWeighingSystem.Business.CustomData;
using AutoWeighingSystem.Business.WindowsForm;
using System.Windows.Threading;
using AutoWeighingSystem.Business.Common;
using System.ComponentModel;
using AutoWeighingSystem.Business.Scales;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// 混炼自动全线即為主站流程
    /// </summary>
    [TemplatePart(Name = "PART_ButtonProcess", Type = typeof(Button))]
    public class MasterProcess : CustomTemplate
    {
        /// <summary>
        /// 日志记录
        /// </summary>
        private ArrayList arrLog;
        /// <summary>
        /// 胶料站初始化参数
        /// </summary>
        private ScaleGroupParam RubberScaleParam;
        /// <summary>
        /// 胶料站
        /// </summary>
        private RubberStation rubberScale;
        /// <summary>
        /// 胶料站配方
        /// </summary>
        private List<SectionFormula> listRubberSectionFormulaModels;
        /// <summary>
        /// 胶料排料排队区
        /// </summary>
        protected List<CallSelect> RubberFeedingQueue = new List<CallSelect>();
        #region  颜色
        #region 工序
        /// <summary>
        /// Backing property for the button caption; OnApplyTemplate binds Button.Content to it. The
        /// default "IDEL" shows only until ON_ChildConstructors sets "ERROR". The callback writes
        /// NewValue back into the same property, and WPF does not raise a change when the value is
        /// unchanged, so it does not recurse.
        /// </summary>
        public static readonly DependencyProperty xTitleNameProcess = DependencyProperty.Register
        (
            "TitleNameProcess",
            typeof(string),
            typeof(MasterProcess),
            new PropertyMetadata("IDEL", new PropertyChangedCallback((p, args) =>
            {
                MasterProcess _control = p as MasterProcess;
                _control.TitleNameProcess = args.NewValue as string;
            }))
        );
        /// <summary>
        /// Button background; its default orange RGB(230,146,4) is the same brush the IDLE and
        /// Pause states use.
        /// </summary>
        public static readonly DependencyProperty xb_ColorProcess = DependencyProperty.Register
        (
           "b_ColorProcess",
           typeof(Brush),
           typeof(MasterProcess),
            new PropertyMetadata(new SolidColorBrush(Color.FromRgb(230, 146, 04)), new PropertyChangedCallback((p, args) =>
            {
                MasterProcess _control = p as MasterProcess;
                _control.b_ColorProcess = args.NewValue as Brush;
            }))
        );
        /// <summary>
        /// Button foreground; the default is white, and the RUNNING and Pause states switch it to
        /// black.
        /// </summary>
        public static readonly DependencyProperty xf_ColorProcess = DependencyProperty.Register
        (
            "f_ColorProcess",
            typeof(Brush),
            typeof(MasterProcess),
            new PropertyMetadata(new SolidColorBrush(Colors.White), new PropertyChangedCallback((p, args) =>
            {
                MasterProcess _control = p as MasterProcess;
                _control.f_ColorProcess = args.NewValue as Brush;
            }))
        );
        /// <summary>
        /// Bound to Button.IsEnabled. Every MStateProcess case sets it to true; the only place that
        /// sets it to false is the disconnect branch of mixerStation_PLCStateComplete.
        /// </summary>
        public static readonly DependencyProperty xbtnEnableProcess = DependencyProperty.Register
        (
            "btnEnableProcess", typeof(bool), typeof(MasterProcess),
                new PropertyMetadata(true, new PropertyChangedCallback((p, args) =>
                {
                    MasterProcess _control = p as MasterProcess;
                    _control.btnEnableProcess = (bool)args.NewValue;
                }))
        );
        /// <summary>
        /// Bound to Button.FontSize. The default of 12 applies until the first real layout pass,
        /// after which OnRenderSizeChanged keeps it at height / 2.5.
        /// </summary>
        public static readonly DependencyProperty xbtnFontSizeProcess = DependencyProperty.Register
        (
             "btnFontSizeProcess", typeof(double), typeof(MasterProcess),
                new PropertyMetadata(12.0, new PropertyChangedCallback((p, args) =>
                {
                    MasterProcess _control = p as MasterProcess;
                    _control.btnFontSizeProcess = (double)args.NewValue;
                }))
        );

        /// <summary>
        /// Stays null until OnApplyTemplate finds PART_ButtonProcess in the template. MStateProcess
        /// and mixerStation_PLCStateComplete skip their UI updates while it is null.
        /// </summary>
        private Button btnProcess;
        /// <summary>
        /// The wrappers below call GetValue/SetValue, which must run on the control's UI thread.
        /// That is why the state handlers set them inside btnProcess.Dispatcher.Invoke.
        /// </summary>
        public string TitleNameProcess
        {
            get { return (string)GetValue(xTitleNameProcess); }
            set { SetValue(xTitleNameProcess, value); }
        }
        public Brush b_ColorProcess
        {
            get { return (Brush)GetValue(xb_ColorProcess); }
            set { SetValue(xb_ColorProcess, value); }
        }
        public Brush f_ColorProcess
        {
            get { return (Brush)GetValue(xf_ColorProcess); }
            set { SetValue(xf_ColorProcess, value); }
        }
        public bool btnEnableProcess
        {
            get { return (bool)GetValue(xbtnEnableProcess); }
            set { SetValue(xbtnEnableProcess, value); }
        }

        public double btnFontSizeProcess
        {
            get { return (double)GetValue(xbtnFontSizeProcess); }
            set { SetValue(xbtnFontSizeProcess, value); }
        }
        #endregion
        #endregion
        /// <summary>
        /// Overrides the default style key so WPF uses the theme style keyed on MasterProcess. That
        /// template has to provide a Button named PART_ButtonProcess, or the state button never
        /// appears.
        /// </summary>
        static MasterProcess()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MasterProcess), new FrameworkPropertyMetadata(typeof(MasterProcess)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The lookup returns null when the template has no such part; the whole block is then
            // skipped and the control shows nothing interactive.
            btnProcess = GetTemplateChild("PART_ButtonProcess") as Button;
            if (btnProcess != null)
            {
                // The click drives the manual start sequence in btnProcess_Click. The bindings use
                // Source = this, so later writes to the dependency properties repaint the button
                // without touching it directly.
                btnProcess.Click += new RoutedEventHandler(btnProcess_Click);
                btnProcess.SetBinding(Button.ContentProperty, new Binding("TitleNameProcess") { Source = this });
                btnProcess.SetBinding(Button.BackgroundProperty, new Binding("b_ColorProcess") { Source = this });
                btnProcess.SetBinding(Button.ForegroundProperty, new Binding("f_ColorProcess") { Source = this });
                btnProcess.SetBinding(Button.IsEnabledProperty, new Binding("btnEnableProcess") { Source = this });
                btnProcess.SetBinding(Button.FontSizeProperty, new Binding("btnFontSizeProcess") { Source = this });
            }
        }
        /// <summary>
        /// Scales the button text to the control height. For example, a height of 40 gives a font
        /// size of 16.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            try
            {
                double thisWidth = sizeInfo.NewSize.Width;
                double thisHeight = sizeInfo.NewSize.Height;
                // A collapsed or not-yet-measured layout reports zero, and dividing that would set
                // the font size to 0, so such sizes are ignored.
                if (thisWidth <= 0 || thisHeight <= 0)
                {
                    return;
                }
                btnFontSizeProcess = thisHeight / 2.5;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 混炼工艺状态状态
        /// </summary>
        private RunningState _MStateProcess = RunningState.IDLE;
        /// <summary>
        /// The process state the operator sees. The setter stores the value and then repaints the
        /// button for that state.
        /// </summary>
        public RunningState MStateProcess
        {
            get
            {
                return _MStateProcess;
            }
            // Each case repaints synchronously through Dispatcher.Invoke and sets
            // runningStateProcess inside that call. As a result, runningStateProcess only follows
            // this setter once btnProcess exists. There is no Error case: assigning Error stores
            // the value but changes neither the screen nor runningStateProcess.
            set
            {
                _MStateProcess = value;
                switch (value)
                {

                    // Colour table: IDLE is orange on white, Ready is blue (0,51,153) on white,
                    // RUNNING is green (102,204,0) with black text, Pause is orange with black
                    // text, and MANUAL is green on white.
                    case RunningState.IDLE:
                        if (btnProcess != null)
                        {
                            // Invoke blocks the caller until the UI thread has run the lambda. A
                            // PLC or worker thread that sets this property can therefore rely on
                            // runningStateProcess being updated when the setter returns.
                            btnProcess.Dispatcher.Invoke((System.Action)(() =>
                            {
                                TitleNameProcess = "IDLE";
                                b_ColorProcess = new SolidColorBrush(Color.FromRgb(230, 146, 04));
                                f_ColorProcess = new SolidColorBrush(Colors.White);
                                btnEnableProcess = true;
                                runningStateProcess = RunningState.IDLE;
                            }));
                        }
                        break;
                    case RunningState.Ready:
                        if (btnProcess != null)
                        {
                            btnProcess.Dispatcher.Invoke((System.Action)(() =>
                            {
                                TitleNameProcess = "READY";
                                b_ColorProcess = new SolidColorBrush(Color.FromRgb(0, 51, 153));
                                f_ColorProcess = new SolidColorBrush(Colors.White);
                                btnEnableProcess = true;
                                runningStateProcess = RunningState.Ready;
                            }));
                        }
                        break;
                    case RunningState.RUNNING:
                        if (btnProcess != null)
                        {
                            btnProcess.Dispatcher.Invoke((System.Action)(() =>
                            {
                                TitleNameProcess = "RUNNING";
                                b_ColorProcess = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                                f_ColorProcess = new SolidColorBrush(Colors.Black);
                                btnEnableProcess = true;
                                runningStateProcess = RunningState.RUNNING;
                            }));
                        }
                        break;
                    case RunningState.Pause:
                        if (btnProcess != null)
                        {
                            btnProcess.Dispatcher.Invoke((System.Action)(() =>
                            {
                                TitleNameProcess = "PAUSE";
                                b_ColorProcess = new SolidColorBrush(Color.FromRgb(230, 146, 04));
                                f_ColorProcess = new SolidColorBrush(Colors.Black);
                                btnEnableProcess = true;
                                runningStateProcess = RunningState.Pause;
                            }));
                        }
                        break;
                    case RunningState.MANUAL:
                        if (btnProcess != null)
                        {
                            btnProcess.Dispatcher.Invoke((System.Action)(() =>
                            {
                                TitleNameProcess = "MANUAL";
                                b_ColorProcess = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                                f_ColorProcess = new SolidColorBrush(Colors.White);
                                btnEnableProcess = true;
                                runningStateProcess = RunningState.MANUAL;
                            }));
                        }
                        break;

                }
            }
        }
        /// <summary>
        /// 18段混炼流程状态
        /// </summary>
        public RunningState runningStateProcess = RunningState.Error;

        /// <summary>
        /// 密炼机初始化
        /// </summary>
        public override void ON_MixerReset()
        {
            // Asks the mixer to run its reset, then returns the button to IDLE. mixerStation must
            // already exist, so this depends on ON_ChildConstructors having run.
            mixerStation.ProcessResetRun();
            MStateProcess = RunningState.IDLE;
        }
        /// <summary>
        /// 密炼站点
        /// </summary>
        protected MixerStation mixerStation;
        /// <summary>
        /// 暂保机台
        /// </summary>
        private MixerPause mixerPasuse;
        /// <summary>
        /// 远程下料呼叫窗口
        /// </summary>
        private AutomaticScaleRemote CallRemote;
        /// <summary>
        /// 折线图
        /// </summary>
        private MixerChart mc;
        /// <summary>
        /// Builds the station's helpers after the base has set up its own scales. The order
        /// matters: dialogs and mixerStation get their handlers first, the button starts in ERROR,
        /// then rubberScale is created, and the first parameter read is requested only at the end,
        /// once its completion handler is attached.
        /// </summary>
        protected override void ON_ChildConstructors(DeviceService.Device.DeviceService deviceService, List<SectionFormula> listRubberSectionFormulaModels)
        {
            base.ON_ChildConstructors(deviceService, listRubberSectionFormulaModels);
            #region 初始化胶料站
            // The pause dialog reports Continue, Skip and Cancel through delegates that return
            // bool. Each handler returns false when the mixer is not in control mode.
            mixerPasuse = new MixerPause();
            mixerPasuse.ProcessContinue += new MixerPause.WindowEventArgs(mixerPasuse_ProcessContinue);
            mixerPasuse.ProcessSkip += new MixerPause.WindowEventArgs(mixerPasuse_ProcessSkip);
            mixerPasuse.ProcessCancel += new MixerPause.WindowEventArgs(mixerPasuse_ProcessCancel);
            // Giving the dialogs and the chart the main window as owner keeps them tied to it.
            // Application.Current.MainWindow must already be set when this runs.
            mixerPasuse.Owner = Application.Current.MainWindow;
            CallRemote = new AutomaticScaleRemote();
            CallRemote.ProcessContinueNext += new AutomaticScaleRemote.WindowEventArgs(CallRemote_ProcessContinueNext);
            CallRemote.Owner = Application.Current.MainWindow;
            mc = new MixerChart();
            mc.Owner = Application.Current.MainWindow;
            mixerStation = new MixerStation();
            // Every mixer completion event is handled here, and the handlers chain the next mixer
            // command. For example, ProcessWriteComplete starts ProcessStartRun, and
            // MixerResetSignalComplete starts ProcessResetRun.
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
            // The button starts as a red ERROR with runningStateProcess = Error. When
            // mixerStation_PLCStateComplete(true) arrives, it replays MStateProcess (IDLE by
            // default) to restore the normal look.
            TitleNameProcess = "ERROR";
            b_ColorProcess = new SolidColorBrush(Color.FromRgb(255, 0, 0));
            f_ColorProcess = new SolidColorBrush(Colors.White);
            runningStateProcess = RunningState.Error;

            // The same list instance is handed to RubberStation below, and every rubber handler in
            // this class reads and mutates it.
            this.listRubberSectionFormulaModels = listRubberSectionFormulaModels;
            // Key strings for RubberStation, each carrying the Rubber prefix. RealTime is left
            // empty, and ScaleType "0" keeps rubber apart from the "1", "2" and "3" types the
            // other scales use.
            RubberScaleParam = new ScaleGroupParam()
            {
                ConduitNo = "RubberConduitNo",
                DischargeStart = "RubberDischargeStart",
                DownLoadFormula = "RubberDownLoadFormula",
                Fromula = "Formula_Rubber",
                FunctionFlag = "RubberFunctionFlag",
                GetWeighings = "RubberGetWeighings",
                Measurement = "RubberMeasurement",
                MeasurementConduitNo = "RubberMeasurementConduitNo",
                MeteringStart = "RubberMeteringStart",
                MiddleCheck = "RubberMiddleCheck",
                MiddleDischargeStart = "RubberMiddleDischargeStart",
                RealTime = "",
                ScaleType = "0",
                UploadWeighings = "RubberUploadWeighings"
            };
            // Receives CurrentWorkOrder and the rubber section list. The handlers wired below
            // drive the rubber metering → discharge → middle-discharge cycle implemented later in
            // this class.
            rubberScale = new RubberStation(RubberScaleParam, deviceService, CurrentWorkOrder, listRubberSectionFormulaModels);
            rubberScale.AutoComplete += new RubberStation.ScaleEventArgs(rubberScale_AutoComplete);
            rubberScale.CallComplete += new RubberStation.ScaleEventArgs(rubberScale_CallComplete);
            rubberScale.MeteringComplete += new RubberStation.ScaleEventArgs(rubberScale_MeteringComplete);
            rubberScale.DischargeComplete += new RubberStation.ScaleEventArgs(rubberScale_DischargeComplete);
            rubberScale.WeighingRecord += new RubberStation.WeighingRecordEventArgs(rubberScale_WeighingRecord);
            rubberScale.ScaleWeighingRecordBarcode += new RubberStation.WeighingRecordEventArgs(rubberScale_ScaleWeighingRecordBarcode);
            rubberScale.MiddleDischargeComplete += new RubberStation.ScaleEventArgs(rubberScale_MiddleDischargeComplete);
            rubberScale.ManualComplete += new RubberStation.ScaleEventArgs(rubberScale_ManualComplete);
            // Called last so that mixerStation_UpLoadReadValueComplete is already subscribed when
            // the first read finishes.
            mixerStation.GetUpLoadReadValue();
            #endregion
        }

        /// <summary>
        /// Starts production when the PLC reports running, using only listWorkOrders[0]. If its
        /// batch formula loads, the order is marked executing, scale metering starts, the rubber
        /// station is kicked off and MState becomes RUNNING. If the formula fails to load, MState
        /// goes IDLE and system ready is dropped. With no work orders at all, only system ready is
        /// dropped.
        /// </summary>
        protected override void ON_PLCRunning()
        {
            try
            {
                base.ON_PLCRunning();
                if (listWorkOrders.Count > 0)
                {
                    // Its true result is the gate for everything below; it is looked up by the
                    // order's LineNo, not by the order number.
                    bool isSucess = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                    if (isSucess)
                    {
                        try
                        {
                            //工单状态修改为：执行中
                            ON_UpdateWorkOrderState(new WorkOrderModel()
                            {
                                OrderState = 2,
                                WorkOrderNo = listWorkOrders[0].WorkOrderNo
                            });
                        }
                        catch (Exception ex)
                        {
                            // A failed state update is only logged; metering still starts, so
                            // production does not wait on the order-state write.
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                        }
                        // Writes the metering flag on each AutoDischarge scale that has a
                        // DownloadFormula section. If none has one, it calls ON_SystemReadyOFF,
                        // yet MState below is still set to RUNNING.
                        BatchStartMetering();

                        //胶料
                        if (SystemClass.SystemSetting.RubberScaleExist)
                        {
                            // Loads the current rubber batch for the same work order before the
                            // section list is inspected.
                            if (listWorkOrders.Count > 0)
                            {
                                //指定所属站台，则获取当前胶料批次
                                UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                            }
                            // Rubber meters one section at a time. The next section starts only if
                            // one is waiting at DownloadFormula, none is in Discharge and none is
                            // Metering. For example, sections 1 and 2 both at DownloadFormula:
                            // section 1 becomes Metering, CurrentRubberSection becomes 1, and
                            // MeteringRun starts it.
                            if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                            {
                                //是否没有在下料,没有计量
                                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                                {
                                    //是否没有在计量，没有计量
                                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).Count() == 0)
                                    {
                                        //找到未计量排到最前端的物料
                                        listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                                        // Publishes the section number just moved to Metering, so
                                        // shared displays and the rubber station see the active
                                        // section.
                                        SystemClass.RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                                        //执行下一步
                                        rubberScale.MeteringRun();
                                    }
                                }
                            }
                        }
                        // MState is the base station state; MStateProcess, the mixer process
                        // button, is separate and unchanged here.
                        MState = RunningState.RUNNING;
                    }
                    else
                    {
                        MState = RunningState.IDLE;
                        ON_SystemReadyOFF();//密炼机初始化
                    }
                }
                else
                {
                    ON_SystemReadyOFF();//密炼机初始化
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
           
        }
        #region 呼叫A
        /// <summary>
        /// 自动/半自动状态固定料仓呼叫(呼叫A相信号ON1),PLC中转站开门排料(到主站)
        /// </summary>
        protected override void ON_ACallOFF()
        {
            // The A-phase handshake methods in this region only forward to the base.
            // MiddleStartDischarge, MainSacleMiddleDischarge and ON_ScaleMiddleDischargeComplete
            // call several of them directly, guarded by the matching lightsNotify flag.
            base.ON_ACallOFF();
        }

        /// <summary>
        /// 给PLC中转站发送开排料门信号(通知PLC中转站开排料门(延时3秒发信号))
        /// </summary>
        protected override void ON_ACallON()
        {
            base.ON_ACallON();
        }

        /// <summary>
        /// A(中转站)相物料排放讯号OFF
        /// </summary>
        protected override void ON_ADischargeOFF()
        {
            // Called from ON_ScaleMiddleDischargeComplete once every scale has emptied its middle
            // bucket for the current step, and only when lightsNotify.ADischarge is on.
            base.ON_ADischargeOFF();
        }

        /// <summary>
        /// A(中转站)相物料排放讯号ON(中转站排料结束，中转站通知主站排料已结束)
        /// </summary>
        protected override void ON_ADischargeON()
        {
            // Called at the end of MainSacleMiddleDischarge when lightsNotify.ADischarge is off.
            // It runs right away, without waiting for the per-scale delay workers.
            base.ON_ADischargeON();
        }

        /// <summary>
        /// A(中转站)相物料排放准备讯号OFF
        /// </summary>
        protected override void ON_ADischargeReadyOFF()
        {
            // Dropped together with ADischarge when a whole step's middle discharge finishes.
            base.ON_ADischargeReadyOFF();
        }

        /// <summary>
        /// A(中转站)相物料排放准备讯号ON(通知中转站开门排料)
        /// </summary>
        protected override void ON_ADischargeReadyON()
        {
            // Raised by MiddleStartDischarge when the buckets are ready but no call is queued.
            base.ON_ADischargeReadyON();
        }

        /// <summary>
        /// A(中转站)称重讯号计量数据馈送完成讯号OFF
        /// </summary>
        protected override void ON_AMeteringOFF()
        {
            base.ON_AMeteringOFF();
        }

        /// <summary>
        /// A(中转站)称重讯号计量数据馈送完成讯号ON
        /// </summary>
        protected override void ON_AMeteringON()
        {
            base.ON_AMeteringON();
        }
        #endregion

        #region 呼叫B
        /// <summary>
        /// 自动/半自动状态中间自投料仓呼叫(呼叫B相信号ON1),PLC中转站开门排料(到主站)
        /// </summary>
        protected override void ON_BCallOFF()
        {
            // The B-phase methods only forward to the base; nothing else in this class calls them.
            base.ON_BCallOFF();
        }

        /// <summary>
        ///  给PLC中转站发送开排料门信号(通知中转站开排料门(停3秒回复讯号))
        /// </summary>
        protected override void ON_BCallON()
        {
            base.ON_BCallON();
        }

        /// <summary>
        /// B(中转站)相物料排放讯号OFF
        /// </summary>
        protected override void ON_BDischargeOFF()
        {
            base.ON_BDischargeOFF();
        }

        /// <summary>
        /// B(中转站)相物料排放讯号ON
        /// </summary>
        protected override void ON_BDischargeON()
        {
            base.ON_BDischargeON();
        }

        /// <summary>
        ///  B(中转站)相物料排放准备讯号OFF
        /// </summary>
        protected override void ON_BDischargeReadyOFF()
        {
            base.ON_BDischargeReadyOFF();
        }

        /// <summary>
        /// B(中转站)相物料排放准备讯号ON
        /// </summary>
        protected override void ON_BDischargeReadyON()
        {
            base.ON_BDischargeReadyON();
        }

        /// <summary>
        /// B(中转站)相称重讯号计量数据馈送完成讯号OFF
        /// </summary>
        protected override void ON_BMeteringOFF()
        {
            base.ON_BMeteringOFF();
        }

        /// <summary>
        /// B(中转站)相称重讯号计量数据馈送完成讯号ON
        /// </summary>
        protected override void ON_BMeteringON()
        {
            base.ON_BMeteringON();
        }
        #endregion


        /// <summary>
        /// 本地呼叫主站
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        protected override void ON_CallLocal(object ActionEventArgs)
        {
            // A value whose text is "1" clears both the host and rubber call queues after the base
            // has handled it, so earlier queued calls no longer count. A null argument throws on
            // ToString, and the exception is logged.
            try
            {
                base.ON_CallLocal(ActionEventArgs);
                if (ActionEventArgs.ToString() == "1")
                {
                    FeedingSelectQueue.Clear();
                    RubberFeedingQueue.Clear();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }

        /// <summary>
        /// 远程下料呼叫
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        protected override void ON_CallRemote(object ActionEventArgs)
        {
            // A remote call with value "1" opens the remote-call dialog only when the station and
            // the process button are both RUNNING, the mixer is in control mode, and the current
            // process step has moved past the earliest section still to be discharged. Any other
            // value closes the dialog.
            try
            {
                base.ON_CallRemote(ActionEventArgs);
                if (ActionEventArgs.ToString() == "1")
                {
                    if (runningState == RunningState.RUNNING)
                    {
                        //主控
                        if (runningStateProcess == RunningState.RUNNING)
                        {
                            //联机状态
                            if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                            {
                                // Process type 1 checks the rubber sections; type 2 checks the
                                // scale sections. Other types never open the dialog.
                                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                                {
                                    //胶料判断
                                    if (listRubberSectionFormulaModels.Count > 0)
                                    {

                                        // minBatch is the oldest batch still in the rubber list.
                                        // Nothing is shown while the process is on an earlier
                                        // batch.
                                        int minBatch = listRubberSectionFormulaModels.Min(batch => batch.CurrentBatch);
                                        if (SystemClass.RealTimeValue.processNotify.CurrentBatch >= minBatch)
                                        {
                                            if (listRubberSectionFormulaModels.Where(b => b.CurrentBatch == minBatch).Count() > 0)
                                            {
                                                //获取还未下料的胶料段
                                                int mStep = listRubberSectionFormulaModels.Where(b => b.CurrentBatch == minBatch).Min(s => s.Section);
                                                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo > mStep)
                                                {
                                                    //需要进行远程下料
                                                    if (RubberFeedingQueue.Count == 0)
                                                    {
                                                        //没有人在排队就显示呼叫机台
                                                        CallRemote.Dispatcher.Invoke((System.Action)(() =>
                                                        {
                                                            CallRemote.Show();
                                                        }));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 2)
                                {
                                    // Waits until the process batch has reached the batch the
                                    // scales are producing.
                                    if (SystemClass.RealTimeValue.processNotify.CurrentBatch >= SystemClass.RealTimeValue.currentProductionNotify.CurrentBatch)
                                    {
                                        int minStep = 0;
                                        // Only the out value is used here. When every
                                        // AutoDischarge section is MiddleDischargeComplete, or no
                                        // scale has sections, minStep stays 0.
                                        MiddleDischargeJudge(out minStep);
                                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo > minStep)
                                        {
                                            //需要进行远程下料
                                            if (FeedingSelectQueue.Count == 0)
                                            {
                                                //没有人在排队就显示呼叫机台
                                                CallRemote.Dispatcher.Invoke((System.Action)(() =>
                                                {
                                                    CallRemote.Show();
                                                }));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Any value other than "1" is treated as the call ending and hides the dialog.
                    CallRemote.Dispatcher.Invoke((System.Action)(() =>
                    {
                        CallRemote.Close();
                    }));
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
     
        /// <summary>
        /// 下料完成确认：开始转下一个工序流程
        /// </summary>
        /// <param name="EventArgs"></param>
        /// <returns></returns>
        private bool CallRemote_ProcessContinueNext(object EventArgs)
        {
            // Operator confirmation from the remote-call dialog. In control mode it advances the
            // mixer to its next step and returns true; otherwise nothing changes and it returns
            // false to the dialog's event.
            if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
            {
                UpdateProcessStateAndNextProcess();
                return true;
            }
            else
            {
                return false;
            }
        }



        /// <summary>
        /// 开始排料(A)
        /// </summary>
        protected override void ON_CallA()
        {
            // Local-mode call A, handled only on the main-local station when the mixer is not in
            // control mode. The first configured line is queued once and middle discharge starts,
            // but only if MiddleDischargeJudge reports the current section ready.
            base.ON_CallA();
            if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
            {
                //判断是否为主站
                if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    if (strLineNo.Length > 0)
                    {
                        // The queue works as a set keyed by LineNo, so repeated call signals from
                        // the same line do not stack.
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            //开始排料
                            int mStep = 0;
                            // The check is also repeated inside MiddleStartDischarge; here it
                            // keeps a call from being queued while the buckets are not yet ready.
                            if (MiddleDischargeJudge(out mStep))
                            {
                                FeedingSelectQueue.Add(new CallSelect() { LineNo = strLineNo[0] });
                                MiddleStartDischarge();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 开始排料(B)
        /// </summary>
        protected override void ON_CallB()
        {
            // Only the base handles call B.
            base.ON_CallB();
        }

        /// <summary>
        /// 处理下料呼叫
        /// </summary>
        private void ProcessCallHost()
        {
            // Remote-mode counterpart of ON_CallA, entered from mixerStation_ProcessStartComplete
            // for a type 2 step that continues. It queues the first line without checking
            // readiness first; MiddleStartDischarge then decides whether discharge can start.
            try
            {
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    if (strLineNo.Length > 0)
                    {
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            //开始排料
                            FeedingSelectQueue.Add(new CallSelect() { LineNo = strLineNo[0] });
                            MiddleStartDischarge();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 处理胶料呼叫
        /// </summary>
        private void ProcessCallRubber()
        {
            // Remote-mode rubber call. The queue uses the fixed key "Rubber", so it holds at most
            // one rubber entry until rubberScale_MiddleDischargeComplete or a reset clears it.
            try
            {
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                    {
                        RubberFeedingQueue.Add(new CallSelect() { LineNo = "Rubber" });
                        RubberDischargeRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }

        /// <summary>
        /// 本地模式主机排料完成
        /// </summary>
        protected override void ON_DischargeCompleteRun()
        {
            // Called from ON_ScaleMiddleDischargeComplete once every scale finishes the current
            // step's middle discharge.
            base.ON_DischargeCompleteRun();
        }

        /// <summary>
        /// 本地模式主机排料完成(远程)
        /// </summary>
        protected override void ON_RemoteDischargeCompleteRun()
        {
            base.ON_RemoteDischargeCompleteRun();
        }


        /// <summary>
        /// 初始化
        /// </summary>
        protected override void ON_Reset()
        {
            // Resets the station: the base first, then the rubber queue, the rubber station, the
            // shared rubber and process notify objects and the rubber section list. An exception
            // in any step skips the remaining steps and is logged.
            try
            {
                base.ON_Reset();
                RubberFeedingQueue.Clear();
                rubberScale.Dispose();
                SystemClass.RealTimeValue.currentRubberNotify.Dispose();
                listRubberSectionFormulaModels.Clear();
                SystemClass.RealTimeValue.processNotify.Dispose();
                SystemClass.RealTimeValue.processNotify.CurrentProcess.Dispose();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 一段计量完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void ON_ScaleMeteringComplete(string ScaleType)
        {
            // Called when a scale finishes metering one section. If that scale still has a section
            // at MiddleDischarge (its middle bucket is still full), that section is moved to
            // MoreSectionDischargeWait and no discharge is requested. Otherwise the scale gets
            // DischargeFlag("0") so it dumps the new section. Types outside "1" to "3" and unknown
            // formula types do nothing.
            try
            {
                base.ON_ScaleMeteringComplete(ScaleType);
                ScaleFormulaType sft = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                if (sft != null)
                {
                    SectionFormula sec = sft.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.MiddleDischarge).FirstOrDefault();
                    if (sec != null)
                    {
                        // MiddleDischargeJudge treats MoreSectionDischargeWait like
                        // MiddleDischarge, so this section still counts as ready for the bucket
                        // discharge.
                        sec.meteringState = MeteringState.MoreSectionDischargeWait;
                        arrLog = new ArrayList();
                        arrLog.Add(ScaleType + "中间桶有料,磅秤等待下料");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale, ScaleType);
                    }
                    else
                    {
                        // "1" is HostScale, "2" is DeputyScale and "3" is LiquidScale; the same
                        // mapping is used throughout this class.
                        switch (ScaleType)
                        {
                            case "1":
                                arrLog = new ArrayList();
                                arrLog.Add("多段主磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale, ScaleType);
                                HostScale.DischargeFlag("0");
                                break;
                            case "2":
                                arrLog = new ArrayList();
                                arrLog.Add("多段副磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale, ScaleType);
                                DeputyScale.DischargeFlag("0");
                                break;
                            case "3":
                                arrLog = new ArrayList();
                                arrLog.Add("多段液磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale, ScaleType);
                                LiquidScale.DischargeFlag("0");
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 各磅称排料完成后
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void ON_ScaleDischargeComplete(string ScaleType)
        {
            // After a scale discharges into its middle bucket, a check weighing is started on that
            // scale. Its completion comes back through ON_ScaleMiddleCheckComplete. The base call
            // sits outside the try, so exceptions from it are not caught here.
            base.ON_ScaleDischargeComplete(ScaleType);
            try
            {
                switch (ScaleType)
                {
                    case "1":
                        //主磅开始开始：中间桶有料，并中间桶允差
                        arrLog = new ArrayList();
                        arrLog.Add("主磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale, ScaleType);
                        HostScale.CheckWeighing();
                        break;
                    case "2":
                        //副磅开始开始：中间桶有料，并中间桶允差
                        arrLog = new ArrayList();
                        arrLog.Add("副磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale, ScaleType);
                        DeputyScale.CheckWeighing();
                        break;
                    case "3":
                        //液磅开始开始：中间桶有料，并中间桶允差
                        arrLog = new ArrayList();
                        arrLog.Add("液磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale, ScaleType);
                        LiquidScale.CheckWeighing();
                        break;
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 每一段磅秤校磅完成后
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void ON_ScaleMiddleCheckComplete(string ScaleType)
        {
            // Called after a scale's check weighing. If that scale still has sections at
            // DownloadFormula, its metering flag is raised so the next section starts weighing
            // while the bucket waits. Middle discharge is then attempted whether or not metering
            // restarted.
            base.ON_ScaleMiddleCheckComplete(ScaleType);
            try
            {
                ScaleFormulaType sft = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                if (sft != null)
                {
                    if (sft.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.DownloadFormula).Count() > 0)
                    {
                        switch (ScaleType)
                        {
                            case "1":
                                HostScale.MeteringFlag("1");
                                break;
                            case "2":
                                DeputyScale.MeteringFlag("1");
                                break;
                            case "3":
                                LiquidScale.MeteringFlag("1");
                                break;
                        }
                    }
                }
                // Runs even when no scale formula matched ScaleType, because other scales may have
                // completed the current section.
                MiddleStartDischarge();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }

        /// <summary>
        /// 开始中间桶排料
        /// </summary>
        private void MiddleStartDischarge()
        {
            // Starts middle-bucket discharge when every scale with the current section is ready.
            // AutoScaleStep records that section. A queued call is needed to actually discharge;
            // in remote mode the work order's batch and step must also match the mixer process.
            try
            {
                int Step;
                //判断中间桶是否有料且中间桶允差满足
                if (MiddleDischargeJudge(out Step))
                {
                    // ON_ScaleMiddleDischargeComplete later checks completion against
                    // AutoScaleStep, so it has to be set before any discharge starts.
                    AutoScaleStep = Step;//主磅段数
                    //执行流程，并判断批次是否和工艺批次是否符合，如符合则，进行发动机排料
                    if (FeedingSelectQueue.Count > 0)
                    {
                        //远程排料
                        arrLog = new ArrayList();
                        arrLog.Add("主磅当前批次:" + CurrentWorkOrder.CurrentBatch + ",工艺当前批次：" + SystemClass.RealTimeValue.processNotify.CurrentBatch);
                        arrLog.Add("主磅当前段:" + AutoScaleStep + ",工艺当前段：" + SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo);
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale, "process");
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                        {
                            // Example: work order batch 5, process batch 5 and process StepNo 2
                            // with AutoScaleStep 2, so discharge starts. If StepNo is still 1,
                            // nothing happens, and the queued call waits for a later trigger such
                            // as ON_ScaleMiddleCheckComplete or a new call.
                            if (CurrentWorkOrder.CurrentBatch == SystemClass.RealTimeValue.processNotify.CurrentBatch && SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == AutoScaleStep)
                            {
                                //启动下料
                                MainSacleMiddleDischarge(AutoScaleStep);
                            }
                        }
                        else
                        {
                            MainSacleMiddleDischarge(AutoScaleStep);
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("没有排料讯号");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale);
                        // With buckets ready but no call queued, discharge-ready is signalled
                        // once; the flag check avoids writing it again while it is already on.
                        if (!SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                        {
                            ON_ADischargeReadyON();//通知PLC暂停排料
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 中间桶有料，并中间桶允差后,(配方段级别存在DownloadFormula状态)
        /// </summary>
        /// <param name="Step">当前下料段</param>
        private void MainSacleMiddleDischarge(int Step)
        {
            // For each AutoDischarge scale that has section Step, a background worker waits that
            // section's Interval in seconds and then starts the scale's middle discharge, unless
            // its real-time flag says it is already discharging. Scales without section Step are
            // skipped. The A discharge signal is raised right after the workers are queued.
            try
            {
                foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    if (sft.listSectionFormulas != null)
                    {
                        SectionFormula itemSf = sft.listSectionFormulas.Where(sec => sec.Section == Step).FirstOrDefault();
                        if (itemSf != null) //和下料段一致
                        {
                            switch (sft.FormulaType)
                            {
                                case "1":
                                    // Each scale gets its own worker, so the delays run in
                                    // parallel and stagger independently. For example, Interval 3
                                    // on the host scale and 0 on the liquid scale start the liquid
                                    // bucket about 3 seconds earlier.
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += (object send, DoWorkEventArgs args) =>
                                        {
                                            // Interval is multiplied by 1000 because Thread.Sleep
                                            // takes milliseconds; the wait blocks only the worker
                                            // thread.
                                            System.Threading.Thread.Sleep(itemSf.Interval * 1000);
                                            arrLog = new ArrayList();
                                            arrLog.Add("主磅中间桶排料启动");
                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale);
                                            if (!SystemClass.RealTimeValue.HostRealTimeValue.isMiddleDischarge)
                                            {
                                                HostScale.MiddleDischargeStartRun();//主料排料
                                            }
                                            args.Result = 0;
                                        };
                                        // The worker releases itself when its work completes.
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                case "2":
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += (object send, DoWorkEventArgs args) =>
                                        {
                                            System.Threading.Thread.Sleep(itemSf.Interval * 1000);
                                            arrLog = new ArrayList();
                                            arrLog.Add("副磅中间桶排料启动");
                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale);
                                            if (!SystemClass.RealTimeValue.DeputyRealTimeValue.isMiddleDischarge)
                                            {
                                                DeputyScale.MiddleDischargeStartRun();//副磅排料
                                            }
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                case "3":
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += (object send, DoWorkEventArgs args) =>
                                        {
                                            System.Threading.Thread.Sleep(itemSf.Interval * 1000);
                                            arrLog = new ArrayList();
                                            arrLog.Add("液磅中间桶排料启动");
                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale);
                                            if (!SystemClass.RealTimeValue.LiquidRealTimeValue.isMiddleDischarge)
                                            {
                                                LiquidScale.MiddleDischargeStartRun();//液磅排料
                                            }
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                            }
                        }
                    }
                }
                // Only raised when off, so repeated calls for the same step do not rewrite the
                // signal.
                if (!SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    ON_ADischargeON();//转台有物料可以排料
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 中间桶排料判断条件
        /// </summary>
        /// <returns></returns>
        private bool MiddleDischargeJudge(out int Step)
        {
            // Finds the lowest section not yet MiddleDischargeComplete across all AutoDischarge
            // scales and returns it in Step. Returns true when every scale holding that section
            // has it in MiddleDischarge or MoreSectionDischargeWait; scales that lack the section
            // do not block. When nothing is left pending, Step is 0 and the result is true. On an
            // exception, Step is whatever was found so far and the result is false.
            bool isReady = true;
            int mSection = 0;
            try
            {

                // Stays true until the first scale with an unfinished section supplies a starting
                // minimum; later scales can only lower it.
                bool mMDFMS = true;
                foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    if (sft.listSectionFormulas != null)
                    {
                        //判断是否存在没有排料完成或者状态，获取最小段
                        if (mMDFMS)
                        {
                            if (sft.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                            {
                                // Example: the host scale has sections 1 (complete) and 2, and the
                                // liquid scale has only section 3 pending. The host gives 2, the
                                // liquid gives 3, and mSection stays 2.
                                mSection = sft.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Min(s => s.Section);//第一个没有排料完成的段
                                mMDFMS = false;
                            }
                        }
                        else
                        {
                            if (sft.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                            {
                                //第一个没有排料完成的段的最小段
                                int mm = sft.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Min(s => s.Section);
                                if (mm < mSection)
                                {
                                    mSection = mm;
                                }
                            }
                        }
                    }
                }
                // Skipped when no unfinished section exists, which leaves isReady true and Step 0.
                if (!mMDFMS)
                {
                    //判断当前段数的中间桶是否满足
                    foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        if (sft.listSectionFormulas != null)
                        {
                            SectionFormula itemSf = sft.listSectionFormulas.Where(sec => sec.Section == mSection).FirstOrDefault();
                            if (itemSf != null) //和下料段一致
                            {
                                // Example: at section 2 the host is at MiddleDischarge but the
                                // liquid scale is still Metering, so the result is false and no
                                // bucket opens until the liquid side catches up.
                                if (itemSf.meteringState != MeteringState.MiddleDischarge && itemSf.meteringState != MeteringState.MoreSectionDischargeWait)
                                {
                                    isReady = false;
                                }
                            }
                        }
                    }
                }
                Step = mSection;
                return isReady;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
                Step = mSection;
                return false;
            }
        }
        /// <summary>
        /// 开始中间桶排料，排料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void ON_ScaleMiddleDischargeComplete(string ScaleType)
        {
            // Each scale reports its own bucket completion. The step counts as finished only when
            // no AutoDischarge scale still has section AutoScaleStep short of
            // MiddleDischargeComplete. Then the A signals drop, the call queue empties and the
            // base completion runs. ALLScaleDischargeComplete is called in both cases, with the
            // step result.
            base.ON_ScaleMiddleDischargeComplete(ScaleType);
            try
            {

                bool mmSec = true;
                //检验是否当前工序所有磅秤都排料完成
                foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    // Example: at step 2 the host has finished but the liquid scale has not, so
                    // mmSec is false and the liquid scale's own completion call repeats this check
                    // later.
                    SectionFormula itemSf = sft.listSectionFormulas.Where(sms => sms.Section == AutoScaleStep && sms.meteringState != MeteringState.MiddleDischargeComplete).FirstOrDefault();
                    if (itemSf != null)
                    {
                        mmSec = false;
                        break;
                    }
                }
                if (mmSec)
                {
                    // Each signal is turned off only if its light shows it on, mirroring how they
                    // were raised.
                    if (SystemClass.RealTimeValue.lightsNotify.ADischarge)
                    {
                        ON_ADischargeOFF();//字段排料结束
                    }
                    if (SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                    {
                        ON_ADischargeReadyOFF();
                    }
                    arrLog = new ArrayList();
                    arrLog.Add("一段排料完成");
                    arrLog.Add("执行排料完成交握讯号");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale);
                    // Clearing the queue means the next step needs a fresh call before
                    // MiddleStartDischarge will discharge again.
                    FeedingSelectQueue.Clear();
                    ON_DischargeCompleteRun();
                }
                ALLScaleDischargeComplete(mmSec);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }

        /// <summary>
        /// 所有的段级别排料完成
        /// </summary>
        /// <param name="disChargeComplete">排料完成：记录工单完成批次</param>
        private void ALLScaleDischargeComplete(bool disChargeComplete)
        {
            // Decides whether the whole batch is done, meaning every section of every
            // AutoDischarge scale is MiddleDischargeComplete. If so, the batch is recorded and
            // either the order is closed or the next batch is metered. If not, scales with a
            // section waiting in Discharge and a free bucket are told to dump. At the end, a
            // finished step advances the mixer process in remote mode.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("本地排料完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale);
                decimal Total = 0;
                bool mmSec = true;

                foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    // The loop stops at the first scale that is not finished, so the total is only
                    // complete, and only used, when every scale passes.
                    if (sft.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                    {
                        mmSec = false;
                        break;
                    }
                    else
                    {
                        foreach (SectionFormula sm in sft.listSectionFormulas)
                        {
                            // The batch weight is the sum of ActualValue over every detail of
                            // every section. For example, host sections of 10.5 and 20 plus a
                            // liquid section of 3.2 give 33.7.
                            Total = Total + sm.listFormulaDetails.Sum(av => av.ActualValue);
                        }
                    }
                }
                if (mmSec)
                {
                    //生成工单批次信息
                    WorkOrderCompletionModel workOrderCompletionModel = new WorkOrderCompletionModel();
                    workOrderCompletionModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    workOrderCompletionModel.Batch = CurrentWorkOrder.CurrentBatch;
                    workOrderCompletionModel.BatchWeight = Total;
                    AddWorkOrderCompletion(workOrderCompletionModel);

                    if (listWorkOrders.Count > 0)
                    {
                        try
                        {
                            // A failed database update is logged. The in-memory order still takes
                            // CurrentBatch below, so the next batch selection continues.
                            bool t = b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel()
                            {
                                FinishBatchNum = CurrentWorkOrder.CurrentBatch,
                                WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                            });
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                        }
                        listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;

                    }

                    // The last batch has been reached when FinishBatch ≤ CurrentBatch; otherwise
                    // the next batch formula is loaded.
                    if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                    {
                        // OrderState 3 is written when FinishBatch ≥ Batch or the order is flagged
                        // complete, and 1 otherwise. For example, Batch 10 with FinishBatch 10
                        // gives 3; FinishBatch 6 with isComplete false gives 1. Exceptions from
                        // this update are discarded.
                        try
                        {
                            //修改工单状态(判断完成批数，若最后一批则修改工单状态已完成)
                            bool t = b_WorkOrder.UpdateWorkOrderState(new WorkOrderModel()
                            {
                                OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? 3 : (CurrentWorkOrder.isComplete ? 3 : 1),
                                WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                            });
                        }
                        catch (Exception)
                        {
                        }
                        arrLog = new ArrayList();
                        arrLog.Add("PC Ready 讯号 OFF 启动");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale);
                    }
                    else
                    {
                        //执行下一批次
                        if (listWorkOrders.Count > 0)
                        {
                            // Same start sequence as ON_PLCRunning, but without the rubber kickoff
                            // or state changes; if the formula fails to load, metering simply does
                            // not start.
                            bool isSucess = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                            if (isSucess)
                            {
                                BatchStartMetering();
                            }
                        }
                    }
                }
                else
                {
                    foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        // A scale whose bucket still holds material, or is being checked, cannot
                        // take another discharge, so it is skipped.
                        if (sft.listSectionFormulas.Where(sms => ((sms.meteringState == MeteringState.MoreSectionDischargeWait || sms.meteringState == MeteringState.MiddleDischarge) || sms.meteringState == MeteringState.MiddleChecking)).Count() > 0)
                        {
                            continue;
                        }
                        // A section in Discharge has been weighed and is waiting for the bucket;
                        // DischargeFlag("0") releases it now that this scale's bucket is free.
                        if (sft.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Discharge).Count() > 0)
                        {
                            switch (sft.FormulaType)
                            {
                                case "1":
                                    HostScale.DischargeFlag("0");
                                    break;
                                case "2":
                                    DeputyScale.DischargeFlag("0");
                                    break;
                                case "3":
                                    LiquidScale.DischargeFlag("0");
                                    break;
                            }
                        }
                    }
                }
                // Runs after the batch bookkeeping, so the mixer only moves to its next step once
                // this step's buckets are empty, and only in remote mode.
                if (disChargeComplete)
                {
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                    {
                        UpdateProcessStateAndNextProcess();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 系统准备OFF
        /// </summary>
        protected override void ON_SystemReadyOFF()
        {
            // Called when nothing can be metered, from ON_PLCRunning and BatchStartMetering.
            base.ON_SystemReadyOFF();
        }
        /// <summary>
        /// 更新批次
        /// </summary>
        protected override void ON_UpdateWorkBatch()
        {
            base.ON_UpdateWorkBatch();
        }
        /// <summary>
        /// 修改工单状态
        /// </summary>
        protected override void ON_UpdateWorkOrderState(WorkOrderModel workOrderModel)
        {
            // ON_PLCRunning uses this to mark the first order as executing (OrderState 2).
            base.ON_UpdateWorkOrderState(workOrderModel);
        }
        /// <summary>
        /// 获取工单
        /// </summary>
        /// <param name="strLineNo"></param>
        protected override void GetWorkOrder(string[] strLineNo)
        {
            // After the base loads the work orders, the mixer process rows for all of them are
            // fetched. The first order's number, StartBatch and FinishBatch are then published to
            // processNotify, and table 0 becomes the process detail list that the step methods
            // walk. For example, StartBatch 1 and FinishBatch 3 let MixerProcessEnd run three
            // batches.
            try
            {
                base.GetWorkOrder(strLineNo);
                if (listWorkOrders.Count > 0)
                {
                    // All order numbers are sent in one query; only the first table is used below.
                    DataSet ds = b_Process.GetWorkOrderMixerProcess(listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray());
                    if (ds.Tables.Count > 0)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            //当前工单信息
                            SystemClass.RealTimeValue.processNotify.WorkOrderNo = listWorkOrders[0].WorkOrderNo;
                            SystemClass.RealTimeValue.processNotify.CurrentBatch = listWorkOrders[0].StartBatch;
                            SystemClass.RealTimeValue.processNotify.Batch = listWorkOrders[0].FinishBatch;
                            //工序配方
                            SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails = chWorkOrderProcessNotify.ConvertToList(ds.Tables[0]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 手动：模式更新配方
        /// </summary>
        /// <param name="LineNo"></param>
        protected override bool UpdateCurrentBatchFormula(string LineNo)
        {
            // Used by ON_PLCRunning and ALLScaleDischargeComplete, where a true result is the
            // condition for starting scale metering.
            return base.UpdateCurrentBatchFormula(LineNo);
        }
        /// <summary>
        /// 胶料：非手动：模式更新配方
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        protected override bool UpdateCurrentBatchRubberFormula(string WorkOrderNo)
        {
            // Called before each rubber metering decision in this class; its bool result is not
            // checked at any of those calls.
            return base.UpdateCurrentBatchRubberFormula(WorkOrderNo);
        }
        /// <summary>
        /// 每批开始计量
        /// </summary>
        private void BatchStartMetering()
        {
            // Raises the metering flag on each AutoDischarge scale that has a section at
            // DownloadFormula, so its PLC loads the new formula. If no scale qualified, including
            // when the formula types are outside "1" to "3", system ready is dropped instead.
            bool mi = false;
            foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
            {
                if (sft.listSectionFormulas != null && sft.listSectionFormulas.Where(ms => ms.meteringState == MeteringState.DownloadFormula).Count() > 0)
                {
                    switch (sft.FormulaType)
                    {
                        case "1":
                            mi = true;
                            HostScale.MeteringFlag("1");
                            arrLog = new ArrayList();
                            arrLog.Add("Write 主磅计量旗标 1(通知PLC下载新的配方)");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale);
                            break;
                        case "2":
                            mi = true;
                            DeputyScale.MeteringFlag("1");
                            arrLog = new ArrayList();
                            arrLog.Add("Write 副磅计量旗标 1(通知PLC下载新的配方)");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale);
                            break;
                        case "3":
                            mi = true;
                            LiquidScale.MeteringFlag("1");
                            arrLog = new ArrayList();
                            arrLog.Add("Write 液磅计量旗标 1(通知PLC下载新的配方)");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale);
                            break;
                    }
                }
            }
            if (!mi)
            {
                ON_SystemReadyOFF();//密炼机初始化
            }
        }

        /// <summary>
        /// 更新工序到现在已经完成的工序
        /// </summary>
        /// <param name="WorkderOrderNo"></param>
        /// <returns></returns>
        protected override bool UpdateWorkerProcess(string WorkderOrderNo)
        {
            // Pass-through to the base.
            return base.UpdateWorkerProcess(WorkderOrderNo);
        }
        /// <summary>
        /// 完成工单批次记录
        /// </summary>
        /// <param name="workOrderCompletionModel"></param>
        protected override void AddWorkOrderCompletion(WorkOrderCompletionModel workOrderCompletionModel)
        {
            // ALLScaleDischargeComplete calls this once per finished batch, with the summed batch
            // weight.
            base.AddWorkOrderCompletion(workOrderCompletionModel);
        }
        /// <summary>
        /// 更新配方明细
        /// </summary>
        /// <param name="strWorkOrderNO"></param>
        /// <returns></returns>
        public override bool UpdateFormulaDetail(string strWorkOrderNO)
        {
            return base.UpdateFormulaDetail(strWorkOrderNO);
        }
        /// <summary>
        /// 更新工单批次
        /// </summary>
        /// <param name="strWorkOrderNO"></param>
        /// <param name="Batch"></param>
        /// <param name="isComplete"></param>
        /// <returns></returns>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            return base.UpdateWorkOrderBatch(strWorkOrderNO, Batch, isComplete);
        }

        /// <summary>
        /// 胶料上料启动
        /// </summary>
        protected override bool RubberUploadStart
        {
            get
            {
                return base.RubberUploadStart;
            }
            set
            {
                // Each rubber handshake setter copies the value into the rubber station before
                // storing it in the base, so the station sees every change. rubberScale must
                // exist, which means ON_ChildConstructors must already have run.
                rubberScale.H_RubberUpLoad.Start = value;
                base.RubberUploadStart = value;
            }
        }
        /// <summary>
        /// 胶料上料要求
        /// </summary>
        protected override bool RubberUploadRequest
        {
            get
            {
                return base.RubberUploadRequest;
            }
            set
            {
                // Same mirroring as above, into the rubber upload request.
                rubberScale.H_RubberUpLoad.Request = value;
                base.RubberUploadRequest = value;
            }
        }
        /// <summary>
        /// 加料呼叫启动
        /// </summary>
        protected override bool RubberCallStart
        {
            get
            {
                return base.RubberCallStart;
            }
            set
            {
                // Mirrors the call start into the rubber station's call handshake.
                rubberScale.H_RubberCall.Start = value;
                base.RubberCallStart = value;
            }
        }
        /// <summary>
        /// 加料呼叫要求
        /// </summary>
        protected override bool RubberCallRequest
        {
            get
            {
                return base.RubberCallRequest;
            }
            set
            {
                // Mirrors the call request into the rubber station's call handshake.
                rubberScale.H_RubberCall.Request = value;
                base.RubberCallRequest = value;
            }
        }

        /// <summary>
        /// 自动模式
        /// </summary>
        protected override bool Rubber_AUTO
        {
            get
            {
                return base.Rubber_AUTO;
            }
            set
            {
                // Pure pass-through, with nothing mirrored into the rubber station.
                base.Rubber_AUTO = value;
            }
        }
        /// <summary>
        /// 手动模式
        /// </summary>
        protected override bool Rubber_MANUAL
        {
            get
            {
                return base.Rubber_MANUAL;
            }
            set
            {
                base.Rubber_MANUAL = value;
            }
        }
        /// <summary>
        /// 密炼机加料口铲斗光栅
        /// </summary>
        protected override bool RubberLaser
        {
            get
            {
                return base.RubberLaser;
            }
            set
            {
                // Publishes the feed-side light-curtain state on the shared rubber notify object
                // for other readers.
                SystemClass.RealTimeValue.currentRubberNotify.RubberLaser = value;
                base.RubberLaser = value;
            }
        }
        /// <summary>
        /// 密炼机出料口铲斗光栅
        /// </summary>
        protected override bool RubberDeliverLaser
        {
            get
            {
                return base.RubberDeliverLaser;
            }
            set
            {
                // Publishes the discharge-side light-curtain state on the shared rubber notify
                // object.
                SystemClass.RealTimeValue.currentRubberNotify.DeliverRubberLaser = value;
                base.RubberDeliverLaser = value;
            }
        }



        #region 胶料点击排料
        /// <summary>
        /// 启动排料
        /// </summary>
        private void RubberDischargeRun()//其它浮动式料排料询问需要根据队列表进行处理：中间桶有料触发排料，后续的料按段顺序排料
        {
            // Discharges the rubber middle bucket when a rubber call is queued and a section sits
            // at MiddleDischarge. Remote mode also requires the process batch and step to equal
            // that section's batch and section number. The queue is not cleared here;
            // rubberScale_MiddleDischargeComplete clears it.
            try
            {
                if (RubberFeedingQueue.Count > 0)
                {
                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.MiddleDischarge).Count() > 0)
                    {
                        // Only the first MiddleDischarge section in list order is considered.
                        SectionFormula p = listRubberSectionFormulaModels.Where(meterState => meterState.rubberMeteringState == MeteringState.MiddleDischarge).FirstOrDefault();
                        if (p != null)
                        {
                            //本地站开始下料
                            arrLog = new ArrayList();
                            arrLog.Add("胶料当前批次:" + p.CurrentBatch + ",工艺当前批次：" + SystemClass.RealTimeValue.processNotify.CurrentBatch);
                            arrLog.Add("胶料当前段:" + p.Section + ",工艺当前段：" + SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo);
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Scale, "process");
                            if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                            {
                                //启动下料
                                if (SystemClass.RealTimeValue.processNotify.CurrentBatch == p.CurrentBatch && SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == p.Section)
                                {
                                    rubberScale.MiddleDischargeRun();
                                    // Flags the rubber bucket as discharging;
                                    // rubberScale_MiddleDischargeComplete resets it.
                                    SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                                }
                            }
                            else
                            {
                                rubberScale.MiddleDischargeRun();
                                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }

        /// <summary>
        /// 胶料站开始下料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void rubberScale_CallComplete(string ScaleType)
        {
            // Local-mode rubber call, only when the mixer is not in control mode and this station
            // is main-local. If a section waits at MiddleDischarge and no rubber call is queued
            // yet, one is queued and the discharge is attempted.
            try
            {
                if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    //中间桶有料触发排料
                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.MiddleDischarge).Count() > 0)
                    {
                        SectionFormula p = listRubberSectionFormulaModels.Where(meterState => meterState.rubberMeteringState == MeteringState.MiddleDischarge).FirstOrDefault();
                        if (p != null)
                        {
                            if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                            {
                                RubberFeedingQueue.Add(new CallSelect() { LineNo = "Rubber" });
                                RubberDischargeRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }

        /// <summary>
        /// 胶料站自动完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void rubberScale_AutoComplete(string ScaleType)
        {
            // The rubber station finished a full cycle. The section list is emptied, the rubber
            // batch counter goes back to the order's StartBatch, the formula is reloaded, and the
            // first section starts metering if none is Metering.
            try
            {
                // Clearing first means the reload below fills an empty list instead of adding to
                // leftover sections.
                listRubberSectionFormulaModels.Clear();
                SystemClass.RealTimeValue.currentRubberNotify.CurrentRubberBatch = CurrentWorkOrder.StartBatch;
                if (listWorkOrders.Count > 0)
                {
                    UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                }
                //是否有在下料
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                {
                    //是否没有在计量，没有计量
                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).Count() == 0)
                    {
                        //找到未计量排到最前端的物料
                        listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                        SystemClass.RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                        //执行下一步
                        rubberScale.MeteringRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 胶料站手动完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void rubberScale_ManualComplete(string ScaleType)
        {
            try
            {
                // Only a type 1 (rubber) process step ends the rubber call. In remote mode the
                // mixer then moves to its next step; in local mode the queue is only cleared.
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)//投料记录
                {
                    RubberFeedingQueue.Clear();
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                    {
                        UpdateProcessStateAndNextProcess();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 胶料站排料完成
        /// </summary>
        private void rubberScale_DischargeComplete(string ScaleType)
        {
            // Called after a rubber section drops into the middle bucket. It first tries to
            // discharge the bucket, then starts metering the next section if one is waiting and
            // none is in Discharge. With nothing left to meter and the rubber batch below
            // FinishBatch, the next batch is loaded and its first section starts.
            try
            {

                // Runs first because the section just discharged may now be at MiddleDischarge, so
                // a queued call can release it.
                RubberDischargeRun();
                //检查是否计量完成
                if (listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                {
                    //是否所有称状态都没有在下料,没有计量
                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                    {
                        listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                        SystemClass.RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                        rubberScale.MeteringRun();
                    }
                }
                else//Completed
                {
                    // Example: CurrentRubberBatch 2 and FinishBatch 3 load the next batch. At 3
                    // and 3, rubber stops here.
                    if (SystemClass.RealTimeValue.currentRubberNotify.CurrentRubberBatch < SystemClass.RealTimeValue.currentRubberNotify.FinishBatch)
                    {
                        //指定所属站台，则获取当前胶料批次
                        if (listWorkOrders.Count > 0)
                        {
                            UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }
                        //是否有在下料
                        if (listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                        {
                            //是否没有在下料,没有计量
                            if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                            {
                                //找到未计量排到最前端的物料
                                listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                                SystemClass.RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                                //执行下一步
                                rubberScale.MeteringRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 胶料站计量完成
        /// </summary>
        private void rubberScale_MeteringComplete(string ScaleType)
        {
            // After metering, a weighed section in Discharge is dumped only while the middle
            // bucket is empty, meaning no section is at MiddleDischarge. Otherwise it waits until
            // rubberScale_MiddleDischargeComplete calls DischargeRun.
            try
            {
                //中间桶有料不触发排料
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.MiddleDischarge).Count() == 0)
                {
                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() > 0)
                    {
                        rubberScale.DischargeRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 胶料站中间桶完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void rubberScale_MiddleDischargeComplete(string ScaleType)
        {
            // The rubber bucket is empty. The call queue and discharge flag are cleared, the mixer
            // step advances in remote mode, the emptied sections leave the list, and a section
            // waiting in Discharge is dumped into the now-free bucket.
            try
            {
                RubberFeedingQueue.Clear();
                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = false;
                SectionFormula p = listRubberSectionFormulaModels.Where(meterState => meterState.rubberMeteringState == MeteringState.MiddleDischarge).FirstOrDefault();
                // Advancing is tied to there having been a section in the bucket; with none, the
                // mixer step is not changed.
                if (p != null)
                {
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                    {
                        UpdateProcessStateAndNextProcess();
                    }
                }
                // Removing finished sections shrinks the list, so minima such as those in
                // ON_CallRemote only consider outstanding rubber sections.
                listRubberSectionFormulaModels.RemoveAll(meterState => meterState.rubberMeteringState == MeteringState.MiddleDischarge);
                //是否有在下料
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() > 0)
                {
                    rubberScale.DischargeRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 称量料
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <param name="listWeighingRecordModels"></param>
        private void rubberScale_WeighingRecord(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            //磅秤称量记录
            AddWeighingRecord(listWeighingRecordModels);
        }

        /// <summary>
        /// 称量料急条码记录
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <param name="listWeighingRecordModels"></param>
        private void rubberScale_ScaleWeighingRecordBarcode(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            // Only the first record is forwarded; an empty list passes null.
            AddWeighingRealTimeValue(listWeighingRecordModels.FirstOrDefault());
        }
        #endregion

        /// <summary>
        /// 手动启动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnProcess_Click(object sender, RoutedEventArgs e)
        {
            // Operator button, active only when the station is RUNNING. From IDLE it publishes the
            // order's batches, moves to Ready and, if no mixer alarm is active and every start
            // condition holds, clears leftover process rows and starts the process. From Ready it
            // clears the start alarms and returns to IDLE. From RUNNING it opens the chart.
            try
            {
                // Clears any cancel pending from the pause dialog, so a later reset completion
                // does not end the process.
                isMixerPasuse = false;
                if (runningState == RunningState.RUNNING)
                {
                    switch (runningStateProcess)
                    {
                        case RunningState.IDLE:
                            SystemClass.RealTimeValue.processNotify.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                            SystemClass.RealTimeValue.processNotify.CurrentBatch = CurrentWorkOrder.StartBatch;
                            SystemClass.RealTimeValue.processNotify.Batch = CurrentWorkOrder.FinishBatch;
                            // Ready is set before the checks, so if an alarm blocks the start the
                            // button stays Ready, and the next click returns it to IDLE.
                            MStateProcess = RunningState.Ready;
                            if (!SystemClass.RealTimeValue.MachineAlarm.MixerCommunicationAbnormal
                                && !SystemClass.RealTimeValue.MachineAlarm.MixerCurrentTooHigh
                                && !SystemClass.RealTimeValue.MachineAlarm.MixerDischargeGateAbnormal
                                && !SystemClass.RealTimeValue.MachineAlarm.MixerDischargeGateBoltAbnormal
                                && !SystemClass.RealTimeValue.MachineAlarm.MixerRubberFeedingGateAbnormal
                                && !SystemClass.RealTimeValue.MachineAlarm.MixerTemperatureTooHigh
                                && !SystemClass.RealTimeValue.MachineAlarm.MixerTopRamAbnormal)
                            {
                                if (SystemClass.RealTimeValue.mixerStateNotify.HostMotorRun
                                    && SystemClass.RealTimeValue.mixerStateNotify.TopRamUpEnough
                                    && SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorOpenEnough
                                    && SystemClass.RealTimeValue.mixerStateNotify.CloseDischargeDoorEnough
                                    && SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                                {
                                    // The delete runs in the background, so the process start
                                    // below does not wait for it to finish.
                                    DeletePossibleProcessRemains(SystemClass.RealTimeValue.processNotify.WorkOrderNo, SystemClass.RealTimeValue.processNotify.CurrentBatch);
                                    // Either ReverseOrFallen, or a locked discharge door, is
                                    // enough to start; without either, the start is refused and
                                    // MixerAdvanceNotPlace is raised.
                                    if (SystemClass.RealTimeValue.mixerStateNotify.ReverseOrFallen)
                                    {
                                        MStateProcess = RunningState.RUNNING;//投料口完全关闭，密炼机开始转动达到设定转速
                                        ProcessInit();
                                    }
                                    else
                                    {
                                        if (SystemClass.RealTimeValue.mixerStateNotify.DischargeDoorLockEnough)
                                        {
                                            MStateProcess = RunningState.RUNNING;//投料口完全关闭，密炼机开始转动达到设定转速
                                            ProcessInit();
                                        }
                                        else
                                        {
                                            //密炼机排料门未到位，不能启动
                                            SystemClass.RealTimeValue.MachineAlarm.MixerAdvanceNotPlace = !SystemClass.RealTimeValue.mixerStateNotify.DischargeDoorLockEnough;
                                        }
                                    }
                                }
                                else
                                {
                                    // Each alarm is the inverse of its condition, so only failed
                                    // checks are raised. For example, with the motor running but
                                    // the top ram not up, only MixerTopRamUpNoEnough becomes true.
                                    SystemClass.RealTimeValue.MachineAlarm.MixerHostMotorStop = !SystemClass.RealTimeValue.mixerStateNotify.HostMotorRun;
                                    SystemClass.RealTimeValue.MachineAlarm.MixerTopRamUpNoEnough = !SystemClass.RealTimeValue.mixerStateNotify.TopRamUpEnough;
                                    SystemClass.RealTimeValue.MachineAlarm.MixerFeedingDoorNoOpenEnough = !SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorOpenEnough;
                                    SystemClass.RealTimeValue.MachineAlarm.MixerDischargeDoorNoOPenEnough = !SystemClass.RealTimeValue.mixerStateNotify.CloseDischargeDoorEnough;
                                    SystemClass.RealTimeValue.MachineAlarm.MixerControlMode = !SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode;
                                }
                            }
                            break;
                        case RunningState.Ready:
                            // Clears the five start-condition alarms; MixerAdvanceNotPlace and the
                            // mixer fault alarms are left as they are.
                            SystemClass.RealTimeValue.MachineAlarm.MixerHostMotorStop = false;
                            SystemClass.RealTimeValue.MachineAlarm.MixerTopRamUpNoEnough = false;
                            SystemClass.RealTimeValue.MachineAlarm.MixerFeedingDoorNoOpenEnough = false;
                            SystemClass.RealTimeValue.MachineAlarm.MixerDischargeDoorNoOPenEnough = false;
                            SystemClass.RealTimeValue.MachineAlarm.MixerControlMode = false;

                            MStateProcess = RunningState.IDLE;
                            break;
                        case RunningState.RUNNING:
                            try
                            {
                                // The chart window is shown on its own dispatcher, and a failure
                                // here is logged without affecting the process.
                                mc.Dispatcher.Invoke((System.Action)(() =>
                                {
                                    mc.ChartRun();
                                    mc.Show();
                                }));
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 密炼机启动初始化
        /// </summary>
        private void ProcessInit()
        {
            // Starts the first pending step: UpdateCurrentProcessStep marks the first state-0
            // detail as current, and WriteProcess sends it to the mixer. With no pending step,
            // nothing is written.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("密炼机初始化完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MASTER_Process, "process");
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }

        /// <summary>
        /// HMI与PLC通讯是否中断
        /// </summary>
        /// <param name="isConnection">返回状态</param>
        private void mixerStation_PLCStateComplete(bool isConnection)
        {
            // Tracks the PLC link. On loss, the button becomes a disabled red ERROR, but
            // _MStateProcess keeps its value. On reconnect, assigning MStateProcess to itself
            // replays that saved state to repaint the button and restore runningStateProcess.
            try
            {
                if (isConnection)
                {
                    if (runningStateProcess == RunningState.Error)
                    {
                        MStateProcess = MStateProcess;
                    }
                }
                else
                {
                    if (runningStateProcess != RunningState.Error)
                    {
                        if (btnProcess != null)
                        {
                            btnProcess.Dispatcher.Invoke((System.Action)(() =>
                            {
                                TitleNameProcess = "ERROR";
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }

        /// <summary>
        /// 密炼机工艺结束完成
        /// </summary>
        /// <param name="ScaleType"></param>
        void mixerStation_ProcessEndComplete(string ScaleType)
        {
            // The mixer finished its last step of the batch; MixerProcessEnd either starts the
            // next batch or stops.
            MixerProcessEnd();
        }
        /// <summary>
        /// 开始更新读取密炼机
        /// </summary>
        /// <param name="ScaleType"></param>
        private void mixerStation_ProcessStartComplete(string ScaleType)
        {
            // Runs once the mixer has started a step. The step type decides what happens next:
            // type 1 waits for a rubber discharge, type 2 for a scale discharge, and types 3 to 10
            // advance at once unless the step continues. For example, type 4 with execute None
            // moves straight to the next step. Types outside 1 to 10 do nothing.
            try
            {
                mixerStation.GetUpLoadReadValue();
                switch (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type)
                {
                    case 1:
                        //胶料站
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessContinue)
                        {
                            // Continue on a rubber step queues the rubber call; the step advances
                            // later from rubberScale_MiddleDischargeComplete or
                            // rubberScale_ManualComplete.
                            ProcessCallRubber();
                        }
                        else if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            // Skip on a rubber step drops any queued call and moves on without
                            // feeding.
                            RubberFeedingQueue.Clear();
                            UpdateProcessStateAndNextProcess();
                        }
                        break;
                    case 2:
                        //液体
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessContinue)
                        {
                            // Continue on a type 2 step queues the host call;
                            // ALLScaleDischargeComplete advances the step once the buckets empty.
                            ProcessCallHost();
                        }
                        else if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            FeedingSelectQueue.Clear();
                            UpdateProcessStateAndNextProcess();
                        }
                        break;
                    case 3://投料
                    case 4://密炼
                    case 5://压砣
                    case 6://排料
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        // For these types, ProcessContinue does not advance here; the step stays
                        // until another event calls UpdateProcessStateAndNextProcess.
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.None || SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            UpdateProcessStateAndNextProcess();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 写入工艺参数完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void mixerStation_ProcessWriteComplete(string ScaleType)
        {
            // Second link of the step chain: once parameters are written, the mixer is told to
            // start, and mixerStation_ProcessStartComplete follows.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(SystemClass.RealTimeValue.processNotify.CurrentProcess.Type + "," + SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage + ":密炼机参数及命令写入完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MASTER_Process, "process");
                if (mixerStation != null)
                {
                    mixerStation.ProcessStartRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        ///密炼机继续完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void mixerStation_ProcessContinueComplete(string ScaleType)
        {
            // Only logs; any follow-up work is left to later mixer events.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("密炼机工艺继续执行完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MASTER_Process, "process");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 密炼机取消执行完成
        /// </summary>
        /// <param name="ScaleType"></param>
        void mixerStation_ProcessCancelComplete(string ScaleType)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("密炼机工艺取消执行完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MASTER_Process, "process");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 密炼机工艺继续
        /// </summary>
        /// <param name="EventArgs"></param>
        private bool mixerPasuse_ProcessContinue(object EventArgs)
        {
            // Pause dialog Continue, accepted only in control mode and returning true then. The
            // execute mode is set before the mixer is told to continue, so the next start
            // completion already sees ProcessContinue.
            try
            {
                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("密炼机工艺继续");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MASTER_Process, "process");
                    //先立即执行中断防止时间太久后台处理工艺
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = ProcessExecute.ProcessContinue;
                    // A null mixerStation still returns true, with the execute mode already
                    // changed.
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
                return false;
            }
        }
        /// <summary>
        /// 密炼机工艺取消不包括一直下料剩余的料
        /// </summary>
        /// <param name="EventArgs"></param>
        private bool mixerPasuse_ProcessSkip(object EventArgs)
        {
            // Pause dialog Skip. Setting ProcessSkip first makes mixerStation_ProcessStartComplete
            // clear the queues and advance past this step.
            try
            {
                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("密炼机工艺取消");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MASTER_Process, "process");
                    //先立即执行中断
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
                return false;
            }
        }
        /// <summary>
        /// 取消工艺，工艺复归
        /// </summary>
        /// <param name="EventArgs"></param>
        private bool mixerPasuse_ProcessCancel(object EventArgs)
        {
            // Pause dialog Cancel. isMixerPasuse marks a cancel in progress. The reset chain runs
            // MixerResetSignalRun, then MixerResetSignalComplete, ProcessResetRun and
            // mixerStation_ProcessResetComplete, which sees the flag and calls ProcessEndRun,
            // which ends the batch through MixerProcessEnd.
            try
            {
                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    isMixerPasuse = true;
                    arrLog = new ArrayList();
                    arrLog.Add("密炼机工艺取消，密炼机复归");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MASTER_Process, "process");
                    //立即复归
                    if (mixerStation != null)
                    {
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = ProcessExecute.ProcessCancel;
                        mixerStation.MixerResetSignalRun();
                    }
                    return true;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("取消工艺必须在工控状态下，本空状态下无法取消工艺");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MASTER_Process, "process");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
                return false;
            }
        }
        /// <summary>
        /// 密炼机暂停完成
        /// </summary>
        /// <param name="ScaleType"></param>
        void mixerStation_ProcessPauseComplete(string ScaleType)
        {

            try
            {
                // The pause dialog is shown on its own dispatcher, since the mixer event may come
                // from a non-UI thread.
                mixerPasuse.Dispatcher.Invoke((System.Action)(() =>
                {
                    mixerPasuse.Show();
                }));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 密炼机复归
        /// </summary>
        /// <param name="ScaleType"></param>
        private void mixerStation_ProcessResetComplete(string ScaleType)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("密炼机复归完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MASTER_Process, "process");
                // Only a reset started by Cancel ends the process. A reset from ON_MixerReset, or
                // after btnProcess_Click cleared the flag, only logs.
                if (isMixerPasuse)
                {
                    isMixerPasuse = false;
                    if (mixerStation != null)
                    {
                        mixerStation.ProcessEndRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 密炼机交握信号复归完成
        /// </summary>
        /// <param name="ScaleType"></param>
        void mixerStation_MixerResetSignalComplete(string ScaleType)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("密炼机交握讯号复归完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MASTER_Process, "process");
                if (mixerStation != null)
                {
                    // Continues the Cancel chain: the handshake reset is followed by the process
                    // reset.
                    mixerStation.ProcessResetRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }

        #region 切换工序
        /// <summary>
        /// 更新当前完成的工序
        /// </summary>
        /// <returns></returns>
        private bool UpdateCurrentProcessComplete()
        {
            // Moves every detail at state 10 (current) to 20 (done). Returns true whenever the
            // detail list is non-empty, even if nothing was at 10, and refreshes the shown process
            // in both cases unless an exception occurs.
            bool s = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    var op = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 10).FirstOrDefault();
                    if (op != null)
                    {
                        SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 10).ToList().ForEach(pss => pss.ProcessState = 20);
                    }
                    s = true;
                }
                else
                {
                    s = false;
                }
                SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
            }
            catch (Exception ex)
            {
                s = false; Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
            return s;
        }
        /// <summary>
        /// 当前工序是结束工序
        /// </summary>
        /// <returns></returns>
        private bool CurrentProcessIsEnd()
        {
            // True only when the detail list is non-empty and no detail is still at state 0
            // (pending) or 10 (current). For example, states [20,20,0] give false, and [20,20,20]
            // give true.
            bool s = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    var op = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(
                        ps => ps.ProcessState == 0 || ps.ProcessState == 10
                        );
                    if (op != null)
                    {
                        if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(
                        ps => ps.ProcessState == 0 || ps.ProcessState == 10
                        ).Count() == 0)
                        {
                            s = true;
                        }
                        else
                        {
                            s = false;
                        }
                    }
                    else
                    {
                        s = false;
                    }
                }
                else
                {
                    s = false;
                }
            }
            catch (Exception ex)
            {
                s = false; Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
            return s;
        }


        /// <summary>
        /// 更新当前执行的工序
        /// </summary>
        /// <returns></returns>
        private bool UpdateCurrentProcessStep()
        {
            // Picks the first detail at state 0 in list order, not by Sort or StepNo, marks it 10
            // and copies its fields into CurrentProcess. Returns false when none is pending or the
            // list is empty.
            bool s = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    var op = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 0).FirstOrDefault();
                    if (op != null)
                    {
                        op.ProcessState = 10;
                        //当前工序信息
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Condition = op.Condition;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ConfigCode = op.ConfigCode;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.DownTime = op.DownTime;
                        // Numeric fields go through text, double.Parse and then decimal.Parse. For
                        // example, 60 becomes "60", then 60.0, then 60m; a value whose text does
                        // not parse throws, and the method returns false.
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.MixingTime = decimal.Parse(double.Parse(op.MixingTime.ToString()).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Pressure = decimal.Parse(double.Parse(op.Pressure.ToString()).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = op.processExecute;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage = op.ProcessMassage;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessState = op.ProcessState;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.SN = op.SN;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Speed = decimal.Parse(double.Parse(op.Speed.ToString()).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Sort = op.Sort;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo = op.StepNo;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Temperature = decimal.Parse(double.Parse(op.Temperature.ToString()).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.TippingBucketTime = op.TippingBucketTime;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Type = op.Type;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.UpTime = op.UpTime;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.WorkOrderNo = op.WorkOrderNo;
                        s = true;
                    }
                    else
                    {
                        s = false;
                    }
                }
                else
                {
                    s = false;
                }
                SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
            }
            catch (Exception ex)
            {
                s = false; Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
            return s;
        }

        /// <summary>
        /// 切换工序
        /// </summary>
        private void UpdateProcessStateAndNextProcess()
        {
            // Advances the mixer process: the current step is marked done, then the batch ends
            // through ProcessEndRun if nothing is pending, or the next step is written. When no
            // pending step is found, nothing is written.
            try
            {
                UpdateCurrentProcessComplete();
                if (CurrentProcessIsEnd())
                {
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 判断当前批次是否还没有全部更新完成
        /// </summary>
        private void MixerProcessEnd()
        {
            // After the last step of a batch, either the next batch starts or the process stops.
            // For example, with Batch 3: batches 1 and 2 each increment and restart from the first
            // pending step, while batch 3 calls SystemResetOFF and sets the button to IDLE.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("密炼机当前批次所有工艺完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MASTER_Process, "process");
                if (SystemClass.RealTimeValue.processNotify.CurrentBatch < SystemClass.RealTimeValue.processNotify.Batch)
                {
                    //切换工单批次
                    SystemClass.RealTimeValue.processNotify.CurrentBatch += 1;
                    //工艺状态修改为初始化
                    SystemClass.RealTimeValue.processNotify.ClearProcess();
                    // After ClearProcess, the next batch starts from the first state-0 detail in
                    // the list.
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
                    //结束
                    SystemResetOFF();
                    MStateProcess = RunningState.IDLE;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        #endregion
        /// <summary>
        /// 工艺参数读取数值数据加载完成
        /// </summary>
        /// <param name="processParameters"></param>
        void mixerStation_UpLoadReadValueComplete(ProcessParameters processParameters)
        {
            // Only logs the parameter set read from the mixer; nothing else in this class reads
            // these values.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("工单号：" + processParameters.WorkOrderNo);
                arrLog.Add("批次：" + processParameters.Batch);
                arrLog.Add("歩序：" + processParameters.Type);
                arrLog.Add("时间：" + processParameters.Time);
                arrLog.Add("功率：" + processParameters.Power);
                arrLog.Add("压力：" + processParameters.Pressure);
                arrLog.Add("速度：" + processParameters.Speed);
                arrLog.Add("温度：" + processParameters.Temperature);
                arrLog.Add("电流：" + processParameters.Current);
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MASTER_Process, "Parameters");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// Deletes stored process rows for the order and batch on a background worker, so the
        /// caller goes on without waiting. Database errors are logged inside the worker and never
        /// reach btnProcess_Click.
        /// </summary>
        protected void DeletePossibleProcessRemains(string WorkOrderNo, int Batch)
        {
            try
            {
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += (send, args) =>
                    {
                        try
                        {
                            b_Process.DeletePossibleProcessRemains(WorkOrderNo, Batch);
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                        }
                    };
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        // The worker releases itself when the delete completes.
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Function);
            }
        }
        /// <summary>
        /// 暂保机台
        /// </summary>
        private bool isMixerPasuse = false;
    }
}
