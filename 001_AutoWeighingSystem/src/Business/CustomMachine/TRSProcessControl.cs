/*
 * A WPF templated control for a mixer and weighing machine that builds a mixer station, pause,
 * remote and chart windows and a rubber scale, and binds a templated process button to its own
 * dependency properties. OnChildConstructors creates those helpers, subscribes their completion
 * events and sets the button's starting look; OnApplyTemplate then finds PART_ButtonProcess and
 * binds its content, colors, enabled flag and font size to this control. Mixer state reaches the
 * button through MStateProcess, which marshals onto the button's dispatcher. OnPLCRunning decides
 * from the first work order whether mixer metering, rubber metering or both start, and
 * OnBtnStartClick steps the running state machine.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Data;
using System.Windows.Media;
using System.Data;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.CustomScale;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.Scales;
using Common;
using System.Windows.Controls;
using AutoWeighingSystem.Business.WindowsForm;
using System.Linq;
using DeviceService;
using DeviceService.Device;
using AutoScale.Model.XML;
using AutoScale.Model;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomMachine
{
    [TemplatePart(Name = "PART_ButtonProcess", Type = typeof(Button))]
    public partial class TRSProcessControl : CustomTemplate
    {
        /// <summary>
        /// Parameter names for the rubber scale group, handed to the RubberScales constructor in
        /// OnChildConstructors.
        /// </summary>
        private ScaleGroupParamModel rubberScaleGroupParamModel;
        private RubberScales rubberScale;
        protected MixerStation mixerStation;
        private MixerPause mixerPasuse;
        private AutomaticScaleRemote CallRemote;
        private MixerChart mc;
        /// <summary>
        /// Stays null until OnApplyTemplate finds the template part, so MStateProcess must check it
        /// before touching the button.
        /// </summary>
        private Button btnProcess;

        /// <summary>
        /// Runs the base setup first, then creates each helper object and subscribes its events;
        /// only the rubber scale receives the device service.
        /// </summary>
        protected override void OnChildConstructors(DeviceService.Device.DeviceService deviceService)
        {
            base.OnChildConstructors(deviceService);

            // The pause window is owned by the application's main window, so it stays above that
            // window and closes with it; the main window must already exist here.
            mixerPasuse = new MixerPause();
            mixerPasuse.ProcessContinue += new MixerPause.WindowEventArgs(mixerPasuse_ProcessContinue);
            mixerPasuse.ProcessSkip += new MixerPause.WindowEventArgs(mixerPasuse_ProcessSkip);
            mixerPasuse.ProcessCancel += new MixerPause.WindowEventArgs(mixerPasuse_ProcessCancel);
            mixerPasuse.Owner = Application.Current.MainWindow;

            CallRemote = new AutomaticScaleRemote();
            CallRemote.ProcessContinueNext += new AutomaticScaleRemote.WindowEventArgs(CallRemote_ProcessContinueNext);
            CallRemote.Owner = Application.Current.MainWindow;

            mc = new MixerChart();
            mc.Owner = Application.Current.MainWindow;

            // Each mixer station completion event, from PLC state through rotating speed writes,
            // is routed to a handler on this control.
            mixerStation = new MixerStation();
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
            mixerStation.RotatingSpeedWriteComplete += new Action(mixerStation_RotatingSpeedWriteComplete);

            AddProcessDataCollectionRealTime();

            // These values override the dependency property defaults (enabled true, orange
            // background), so a new control shows a disabled button with a red background and
            // white text, in the Error state.
            btnEnableProcess = false;
            b_ColorProcess = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
            f_ColorProcess = new SolidColorBrush(Colors.White);
            runningStateProcess = RunningState.Error;

            #region 橡塑胶 相关开始
            // RealTime is left empty and ScaleType is "0"; the other entries are Rubber-prefixed
            // names.
            rubberScaleGroupParamModel = new ScaleGroupParamModel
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
                UploadWeighings = "RubberUploadWeighings",
                ScanBarcodeStart = "RubberScanBarcodeStart"
            };
            // The scale is built with the CurrentRubberWorkOrder object that exists at this point.
            rubberScale = new RubberScales(rubberScaleGroupParamModel, deviceService, CurrentRubberWorkOrder);
            rubberScale.AutoComplete += new RubberScales.ScaleEventArgs(rubberScale_AutoComplete);
            rubberScale.CallComplete += new RubberScales.ScaleEventArgs(rubberScale_CallComplete);
            rubberScale.MeteringComplete += new RubberScales.ScaleEventArgs(rubberScale_MeteringComplete);
            rubberScale.DischargeComplete += new RubberScales.ScaleEventArgs(rubberScale_DischargeComplete);
            rubberScale.WeighingRecord += new RubberScales.WeighingRecordEventArgs(rubberScale_WeighingRecord);
            rubberScale.ScaleWeighingRecordBarcode += new RubberScales.WeighingRecordEventArgs(rubberScale_ScaleWeighingRecordBarcode);
            rubberScale.MiddleDischargeComplete += new RubberScales.ScaleEventArgs(rubberScale_MiddleDischargeComplete);
            rubberScale.ManualComplete += new RubberScales.ScaleEventArgs(rubberScale_ManualComplete);

            #endregion
        }

        /// <summary>
        /// Wires the process button after the template is applied; MStateProcess only updates the
        /// button from then on.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            try
            {
                // A missing part yields null and is skipped, while a part that is not a Button
                // throws on the cast and is caught and logged below.
                btnProcess = (Button)this.GetTemplateChild("PART_ButtonProcess");
                if (btnProcess != null)
                {
                    btnProcess.Click += new RoutedEventHandler(btnProcess_Click);
                    // Each binding uses this control as its source and names the registered
                    // dependency property, so the names must match the Register calls exactly.
                    BindingOperations.SetBinding(btnProcess, Button.ContentProperty, new Binding("TitleNameProcess") { Source = this });

                    BindingOperations.SetBinding(btnProcess, Button.BackgroundProperty, new Binding("b_ColorProcess") { Source = this });
                    BindingOperations.SetBinding(btnProcess, Button.ForegroundProperty, new Binding("f_ColorProcess") { Source = this });
                    BindingOperations.SetBinding(btnProcess, Button.IsEnabledProperty, new Binding("btnEnableProcess") { Source = this });
                    BindingOperations.SetBinding(btnProcess, Button.FontSizeProperty, new Binding("btnFontSizeProcess") { Source = this });
                    // A resource reference set on Content replaces the TitleNameProcess binding
                    // made above, so the button text follows resource "W0514".
                    btnProcess.SetResourceReference(Button.ContentProperty, "W0514");
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Field);
            }
        }
        /// <summary>
        /// The default title is the string "IDEL". The callback writes back the value that was just
        /// set, and setting an equal value raises no further change, so it does not recurse.
        /// </summary>
        public static readonly DependencyProperty xTitleNameProcess = DependencyProperty.Register("TitleNameProcess", typeof(string), typeof(TRSProcessControl),
            new PropertyMetadata("IDEL", new PropertyChangedCallback((p, args) =>
            {
                TRSProcessControl c = (TRSProcessControl)p;
                c.TitleNameProcess = (string)args.NewValue;
            })));
        public string TitleNameProcess
        {
            get
            {
                return (string)GetValue(xTitleNameProcess);
            }
            set
            {
                SetValue(xTitleNameProcess, value);
            }
        }
        /// <summary>
        /// The default orange background (230, 146, 4) is replaced by red in OnChildConstructors.
        /// </summary>
        public static readonly DependencyProperty xb_ColorProcess = DependencyProperty.Register("b_ColorProcess", typeof(Brush), typeof(TRSProcessControl),
            new PropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(230, 146, 4)),
            new PropertyChangedCallback((p, args) =>
            {
                TRSProcessControl c = (TRSProcessControl)p;
                c.b_ColorProcess = (Brush)args.NewValue;
            })));
        public Brush b_ColorProcess
        {
            get
            {
                return (Brush)GetValue(xb_ColorProcess);
            }
            set
            {
                SetValue(xb_ColorProcess, value);
            }
        }
        public static readonly DependencyProperty xf_ColorProcess = DependencyProperty.Register("f_ColorProcess", typeof(Brush), typeof(TRSProcessControl),
            new PropertyMetadata(new SolidColorBrush(Colors.White),
            new PropertyChangedCallback((p, args) =>
            {
                TRSProcessControl c = (TRSProcessControl)p;
                c.f_ColorProcess = (Brush)args.NewValue;
            })));
        public Brush f_ColorProcess
        {
            get
            {
                return (Brush)GetValue(xf_ColorProcess);
            }
            set
            {
                SetValue(xf_ColorProcess, value);
            }
        }
        /// <summary>
        /// Defaults to true, but OnChildConstructors sets it to false, so the button starts
        /// disabled.
        /// </summary>
        public static readonly DependencyProperty xbtnEnableProcess = DependencyProperty.Register("btnEnableProcess", typeof(bool), typeof(TRSProcessControl),
            new PropertyMetadata(true, new PropertyChangedCallback((p, args) =>
            {
                TRSProcessControl c = (TRSProcessControl)p;
                c.btnEnableProcess = (bool)args.NewValue;
            })));
        public bool btnEnableProcess
        {
            get
            {
                return (bool)GetValue(xbtnEnableProcess);
            }
            set
            {
                SetValue(xbtnEnableProcess, value);
            }
        }
        /// <summary>
        /// Starts at 12, then OnRenderSizeChanged recomputes it from the control's height.
        /// </summary>
        public static readonly DependencyProperty xbtnFontSizeProcess = DependencyProperty.Register("btnFontSizeProcess", typeof(double), typeof(TRSProcessControl),
            new PropertyMetadata(12D, new PropertyChangedCallback((p, args) =>
            {
                TRSProcessControl c = (TRSProcessControl)p;
                c.btnFontSizeProcess = (double)args.NewValue;
            })));
        public double btnFontSizeProcess
        {
            get
            {
                return (double)GetValue(xbtnFontSizeProcess);
            }
            set
            {
                SetValue(xbtnFontSizeProcess, value);
            }
        }
        /// <summary>
        /// The style found through this key must contain PART_ButtonProcess for OnApplyTemplate to
        /// wire the button.
        /// </summary>
        static TRSProcessControl()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TRSProcessControl), new FrameworkPropertyMetadata(typeof(TRSProcessControl)));
        }
        /// <summary>
        /// The backing field is always stored, but SetMixerState runs only once the template button
        /// exists. Invoke is synchronous, so the setting thread waits until the UI thread has
        /// applied the state.
        /// </summary>
        public RunningState MStateProcess
        {
            get { return _MStateProcess; }
            set
            {
                _MStateProcess = value;
                if (btnProcess != null)
                {
                    // The button is updated through its dispatcher because PLC callbacks set this
                    // property from other threads.
                    this.btnProcess.Dispatcher.Invoke(new Action(() =>
                    {
                        SetMixerState(value);
                    }));
                }
            }
        }
        /// <summary>
        /// Scales the button font to the control height, for example 50 px high gives 50 / 2.5 =
        /// 20.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            try
            {
                double width = sizeInfo.NewSize.Width;
                double height = sizeInfo.NewSize.Height;
                // Zero or negative sizes, such as a collapsed layout, keep the previous font size.
                if (width <= 0 || height <= 0)
                    return;
                btnFontSizeProcess = height / 2.5;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Field);
            }
        }
        /// <summary>
        /// When the PLC reports running, starts whichever units the first work order calls for. If
        /// no work order is queued, the system ready signal is turned off and MState is left
        /// unchanged.
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                base.OnPLCRunning();
                if (listWorkOrders.Count > 0)
                {
                    bool isRun = false;
                    // The first order's line number decides whether the mixer batch formula is
                    // ready; a true result starts batch metering.
                    bool runMixer = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                    if (runMixer)
                    {
                        isRun = true;
                        BatchStartMetering();
                    }

                    // The rubber branch runs only when the system settings say a rubber scale
                    // exists, and it reloads the rubber formula for the first order.
                    if (SystemClass.SystemSetting.RubberScaleExist)
                    {
                        #region 橡塑胶 开始
                        if (listWorkOrders.Count > 0)
                        {
                            CurrentRubberWorkOrder.Dispose();
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }
                        // Rubber metering starts only when at least one section is in
                        // DownloadFormula and none is in Discharge. For example, sections in
                        // DownloadFormula and Discharge do not start it, while two sections in
                        // DownloadFormula do.
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                isRun = true;
                                rubberScale.MeteringRun();
                            }
                        }
                        #endregion
                    }
                    // If either unit started, the machine goes to RUNNING and the first order is
                    // reported as RUNNING. A failure there is logged with the Normal log type and
                    // does not reach the outer handler.
                    if (isRun)
                    {
                        try
                        {
                            MState = RunningState.RUNNING;
                            OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel { OrderState = (int)OrderState.RUNNING, WorkOrderNo = listWorkOrders[0].WorkOrderNo });
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Normal);
                        }
                    }
                    else
                    {
                        // Nothing could start, so the machine returns to IDLE and drops the ready
                        // signal.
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
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Field);
            }
        }
        /// <summary>
        /// 按钮启动
        /// </summary>
        protected override void OnBtnStartClick()
        {
            try
            {
                // The same button steps the state: IDLE requests work, Ready resets, RUNNING
                // pauses and Pause resumes. Error does nothing.
                switch (runningState)
                {
                    case RunningState.IDLE:
                        // A start request is ignored while the LiquidStressShortage alarm flag is
                        // set.
                        if (AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.MachineAlarm.LiquidStressShortage) return;
                        // runningStateProcess starts as Error in OnChildConstructors, so this
                        // branch loads nothing until it has been set to IDLE. The order list is
                        // cleared and reloaded for this control's lines, and the ready signal is
                        // raised only if at least one order is found.
                        if (runningStateProcess == RunningState.IDLE)
                        {
                            listWorkOrders.Clear();
                            OnGetWorkOrder(strLineNo);
                            if (listWorkOrders.Count > 0)
                            {
                                OnSystemReadyON();
                            }
                        }

                        break;
                    case RunningState.Ready:
                        // From Ready the state drops back to IDLE before SystemReset, so a second
                        // press cancels the ready request.
                        MState = RunningState.IDLE;
                        SystemReset();
                        break;
                    case RunningState.RUNNING:
                        OnPauseON();
                        break;
                    case RunningState.Pause:
                        OnPauseOFF();
                        break;
                    case RunningState.Error:

                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Field);
            }
        }
        /// <summary>
        /// After the base call, loads mixer process steps for the listed work orders.
        /// </summary>
        protected override void OnGetWorkOrder(string[] strLineNo)
        {
            try
            {
                base.OnGetWorkOrder(strLineNo);
                if (listWorkOrders.Count > 0)
                {
                    // One query is made with every listed work order number.
                    DataSet dsWorkMixerProcess = b_Process.GetWorkOrderMixerProcess(listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray());
                    if (dsWorkMixerProcess.Tables.Count > 0)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // Only the first table is read, and only the first work order receives
                            // the converted process list before UpdateWorkProcessDetail runs. An
                            // empty DataSet leaves that order's list unchanged.
                            listWorkOrders[0].listMixerProcessModels = chMixerProcessModel.ConvertToList(dsWorkMixerProcess.Tables[0]);
                            UpdateWorkProcessDetail();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Field);
            }
        }
    }
}
