/*
 * Runs an internal mixer's process steps and the weighing scales that feed it, behind a templated
 * WPF control with one status button. Scale events (metering, discharge, check, middle-bucket
 * discharge) move each section formula through its metering states. When every automatic-discharge
 * scale has emptied its middle bucket for a step, the batch is closed or the next batch starts
 * metering. Mixer events form a chain: a Ready step becomes Current, its parameters are written,
 * the step is started, its actual values are read back and recorded, and the step Type decides
 * whether to call a scale or advance. Shared state lives in the static SystemClass.RealTimeValue
 * notifiers, the inherited work-order lists and the two feeding queues, which act as one-entry
 * gates against repeated calls; remote mode ties scale discharge to the mixer's current batch and
 * step, while local mode discharges on call and ends the work order itself.
 */
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoScale.Model.XML;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.CustomData;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.CustomScale;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.Scales;
using AutoWeighingSystem.Business.WindowsForm;
using Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using WorkOrderModel = AutoScale.Model.WorkOrderModel;

namespace AutoWeighingSystem.Business.CustomMachine
{
    using Common = global::Common;

    /// <summary>
    /// The template must contain a Button named PART_ButtonProcess. Without it btnProcess stays
    /// null: MStateProcess still stores each state, but nothing is shown, runningStateProcess never
    /// leaves Error, and no click can reach btnProcess_Click.
    /// </summary>
    [TemplatePart(Name = "PART_ButtonProcess", Type = typeof(Button))]
    public class ProcessControl : CustomTemplate
    {
        #region 变数定义

        /// <summary>
        /// Fixed set of parameter names for the rubber scale group. It is filled once in
        /// OnChildConstructors and then handed to the RubberScales constructor, so changing a name
        /// here changes what the rubber scale is given.
        /// </summary>
        private ScaleGroupParamModel rubberScaleGroupParamModel;// 常用参数设定

        /// <summary>
        /// Rubber scale driver created in OnChildConstructors. Its events feed the rubber discharge
        /// flow further down, and the overridden rubber flag properties write straight into it, so
        /// those setters need it to exist already.
        /// </summary>
        private RubberScales rubberScale;

        /// <summary>
        /// 密炼机服务类
        /// </summary>
        protected MixerStation mixerStation;

        /// <summary>
        /// Mirror of the process button state. The click handler, the PLC connection monitor and
        /// the data-collection loop read it. It starts as Error, and within this class only two
        /// places change it: the MStateProcess setter (for IDLE, Ready, RUNNING, Pause and MANUAL)
        /// and the connection monitor, which sets it back to Error when the link drops.
        /// </summary>
        public RunningState runningStateProcess = RunningState.Error;

        /// <summary>
        /// Backing field for MStateProcess. It begins as IDLE, so when the first successful PLC
        /// connection is reported the monitor can reapply this value and show an IDLE, enabled
        /// button.
        /// </summary>
        private RunningState _MStateProcess = RunningState.IDLE;//密炼机状态

        /// <summary>
        /// Pause dialog shown when the mixer reports a pause. Its Continue, Skip and Cancel events
        /// go to the mixerPasuse_ handlers, and OnMixerReset closes it.
        /// </summary>
        private MixerPause mixerPasuse;

        /// <summary>
        /// Process button taken from the template in OnApplyTemplate. Every visual update checks it
        /// for null before touching it.
        /// </summary>
        private Button btnProcess;

        /// <summary>
        /// 胶料排料召唤/厂界叫料队列
        /// </summary>
        protected List<CallSelectModel> RubberFeedingQueue = new List<CallSelectModel>();

        /// <summary>
        /// 远端叫料召唤
        /// </summary>
        AutomaticScaleRemote CallRemote;

        /// <summary>
        /// Chart window shown from the process button while the process is RUNNING. It is owned by
        /// the main window, set up in OnChildConstructors.
        /// </summary>
        MixerChart mc;
        /// <summary>
        /// 是否是密炼机复归时取消工艺
        /// </summary>
        bool isMixerPasuse = false;

        /// <summary>
        /// 密炼机状态
        /// </summary>
        public RunningState MStateProcess
        {
            get
            {
                return this._MStateProcess;
            }
            set
            {
                // The value is stored even when no button exists. The visual update and the
                // runningStateProcess mirror only happen when the template supplied a button.
                this._MStateProcess = value;
                if (this.btnProcess != null)
                {
                    // Dispatcher.Invoke runs the update synchronously on the button's UI thread.
                    // That lets the setter be called from any thread, and the caller waits until
                    // the new look and the mirror state are in place.
                    btnProcess.Dispatcher.Invoke(() =>
                    {
                        // Only these five states are handled. Any other value, such as Error,
                        // falls through without touching the button or runningStateProcess, so the
                        // mirror keeps its previous value.
                        switch (value)
                        {
                            case RunningState.IDLE:
                                // Each case sets the button text from a language resource key,
                                // then the title, the background and foreground brushes,
                                // re-enables the button, and finally updates runningStateProcess,
                                // which is what the click handler branches on.
                                this.btnProcess.SetResourceReference(Button.ContentProperty, "W0510");
                                this.TitleNameProcess = "IDLE";
                                this.b_ColorProcess = new SolidColorBrush(Color.FromRgb(230, 146, 4));
                                this.f_ColorProcess = new SolidColorBrush(Colors.White);
                                this.btnEnableProcess = true;
                                runningStateProcess = RunningState.IDLE;
                                break;

                            case RunningState.Ready:
                                this.btnProcess.SetResourceReference(Button.ContentProperty, "W0511");
                                this.TitleNameProcess = "READY";
                                this.b_ColorProcess = new SolidColorBrush(Color.FromRgb(0, 51, 153));
                                this.f_ColorProcess = new SolidColorBrush(Colors.White);
                                this.btnEnableProcess = true;
                                runningStateProcess = RunningState.Ready;
                                break;

                            case RunningState.RUNNING:
                                this.btnProcess.SetResourceReference(Button.ContentProperty, "W0512");
                                this.TitleNameProcess = "RUNNING";
                                this.b_ColorProcess = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                                this.f_ColorProcess = new SolidColorBrush(Colors.Black);
                                this.btnEnableProcess = true;
                                runningStateProcess = RunningState.RUNNING;
                                break;

                            case RunningState.Pause:
                                this.btnProcess.SetResourceReference(Button.ContentProperty, "W0513");
                                this.TitleNameProcess = "PAUSE";
                                this.b_ColorProcess = new SolidColorBrush(Color.FromRgb(230, 146, 4));
                                this.f_ColorProcess = new SolidColorBrush(Colors.Black);
                                this.btnEnableProcess = true;
                                runningStateProcess = RunningState.Pause;
                                break;

                            case RunningState.MANUAL:
                                this.btnProcess.SetResourceReference(Button.ContentProperty, "W0515");
                                this.TitleNameProcess = "MANUAL";
                                this.b_ColorProcess = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                                this.f_ColorProcess = new SolidColorBrush(Colors.White);
                                this.btnEnableProcess = true;
                                runningStateProcess = RunningState.MANUAL;
                                break;
                        }
                    });
                }
            }
        }

        #endregion 变数定义

        #region DependencyProperty

        /// <summary>
        /// Title text of the process button. OnApplyTemplate binds the button's Content to it, and
        /// each state change in MStateProcess sets it.
        /// </summary>
        public static readonly DependencyProperty xTitleNameProcess = DependencyProperty.Register("TitleNameProcess", typeof(string), typeof(ProcessControl), new PropertyMetadata("IDEL", (p, args) =>
        {
            var pp = (ProcessControl)p;
            pp.TitleNameProcess = (string)args.NewValue;
        }));

        public string TitleNameProcess
        {
            get { return (string)GetValue(xTitleNameProcess); }
            set { SetValue(xTitleNameProcess, value); }
        }

        /// <summary>
        /// Background brush of the process button. It is bound in OnApplyTemplate and replaced on
        /// each state change and on PLC disconnection.
        /// </summary>
        public static readonly DependencyProperty xb_ColorProcess = DependencyProperty.Register("b_ColorProcess", typeof(Brush), typeof(ProcessControl), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(230, 146, 4)), (p, args) =>
        {
            var pp = (ProcessControl)p;
            pp.b_ColorProcess = (Brush)args.NewValue;
        }));

        public Brush b_ColorProcess
        {
            get { return (Brush)GetValue(xb_ColorProcess); }
            set { SetValue(xb_ColorProcess, value); }
        }

        /// <summary>
        /// Foreground brush of the process button. It is bound and updated the same way as the
        /// background.
        /// </summary>
        public static readonly DependencyProperty xf_ColorProcess = DependencyProperty.Register("f_ColorProcess", typeof(Brush), typeof(ProcessControl), new PropertyMetadata(new SolidColorBrush(Colors.White), (p, args) =>
        {
            var pp = (ProcessControl)p;
            pp.f_ColorProcess = (Brush)args.NewValue;
        }));

        public Brush f_ColorProcess
        {
            get { return (Brush)GetValue(xf_ColorProcess); }
            set { SetValue(xf_ColorProcess, value); }
        }

        /// <summary>
        /// Bound to the button's IsEnabled. OnChildConstructors sets it false, and so does the PLC
        /// monitor on disconnection; every state handled by the MStateProcess setter sets it back
        /// to true.
        /// </summary>
        public static readonly DependencyProperty xbtnEnableProcess = DependencyProperty.Register("btnEnableProcess", typeof(bool), typeof(ProcessControl), new PropertyMetadata(true, (p, args) =>
        {
            var pp = (ProcessControl)p;
            pp.btnEnableProcess = (bool)args.NewValue;
        }));

        public bool btnEnableProcess
        {
            get { return (bool)GetValue(xbtnEnableProcess); }
            set { SetValue(xbtnEnableProcess, value); }
        }

        /// <summary>
        /// Bound to the button's FontSize. OnRenderSizeChanged recomputes it from the control
        /// height, starting from 12.
        /// </summary>
        public static readonly DependencyProperty xbtnFontSizeProcess = DependencyProperty.Register("btnFontSizeProcess", typeof(double), typeof(ProcessControl), new PropertyMetadata(12.0, (p, args) =>
        {
            var pp = (ProcessControl)p;
            pp.btnFontSizeProcess = (double)args.NewValue;
        }));

        public double btnFontSizeProcess
        {
            get { return (double)GetValue(xbtnFontSizeProcess); }
            set { SetValue(xbtnFontSizeProcess, value); }
        }

        #endregion DependencyProperty

        static ProcessControl()
        {
            // Points the default style lookup at ProcessControl, so the template that supplies
            // PART_ButtonProcess comes from a style keyed to this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProcessControl), new FrameworkPropertyMetadata(typeof(ProcessControl)));
        }

        /// <summary>
        /// 按钮字体随控件高度调整
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            try
            {
                double width = sizeInfo.NewSize.Width;
                double height = sizeInfo.NewSize.Height;
                // A control that is collapsed or not yet measured reports a zero size. Returning
                // early keeps the previous font size instead of setting it to 0.
                if (width <= 0 || height <= 0)
                    return;

                // Font size follows height at a ratio of 2.5. For example, a 50-pixel-high control
                // gets 20, and a 30-pixel-high one gets 12.
                btnFontSizeProcess = height / 2.5;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            try
            {
                // If the template part has another type, the cast throws and the catch below only
                // logs it, which leaves btnProcess null.
                this.btnProcess = (Button)this.GetTemplateChild("PART_ButtonProcess");
                if (this.btnProcess != null)
                {
                    this.btnProcess.Click += new RoutedEventHandler(this.btnProcess_Click);

                    // Content, Background, Foreground, IsEnabled and FontSize are bound to this
                    // control's own properties. Later state changes only need to set those
                    // properties, and the button follows.
                    btnProcess.SetBinding(Button.ContentProperty, new Binding("TitleNameProcess") { Source = this });
                    btnProcess.SetBinding(BackgroundProperty, new Binding("b_ColorProcess") { Source = this });
                    btnProcess.SetBinding(ForegroundProperty, new Binding("f_ColorProcess") { Source = this });
                    btnProcess.SetBinding(IsEnabledProperty, new Binding("btnEnableProcess") { Source = this });
                    btnProcess.SetBinding(FontSizeProperty, new Binding("btnFontSizeProcess") { Source = this });

                    // The starting text comes from the same language resource key that the PLC
                    // monitor uses when it marks the button as Error.
                    this.btnProcess.SetResourceReference(Button.ContentProperty, "W0514");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }


        /// <summary>
        /// 生成Control的子对象
        /// </summary>
        /// <param name="deviceService">装置服务对象</param>
        protected override void OnChildConstructors(DeviceService.Device.DeviceService deviceService)
        {
            base.OnChildConstructors(deviceService);

            // The pause dialog, the remote-call window and the chart window are all owned by the
            // main window, so they stay above it and share its lifetime on screen.
            mixerPasuse = new MixerPause();
            mixerPasuse.ProcessContinue += mixerPasuse_ProcessContinue;
            mixerPasuse.ProcessSkip += mixerPasuse_ProcessSkip;
            mixerPasuse.ProcessCancel += mixerPasuse_ProcessCancel;
            mixerPasuse.Owner = App.Current.MainWindow;

            // The remote-call window's ProcessContinueNext event lets the operator advance the
            // mixer to its next step. CallRemote_ProcessContinueNext accepts this only in mixer
            // control mode.
            CallRemote = new AutomaticScaleRemote();
            CallRemote.ProcessContinueNext += CallRemote_ProcessContinueNext;
            CallRemote.Owner = App.Current.MainWindow;

            mc = new MixerChart();
            mc.Owner = App.Current.MainWindow;
            #region 密炼机实例
            // Each mixer station event drives one link of the process chain. The main path is:
            // write parameters, start the step, read back values, decide. The remaining handlers
            // cover pause, cancel, handshake reset, reset and end.
            mixerStation = new MixerStation();
            mixerStation.PLCStateComplete += mixerStation_PLCStateComplete;
            mixerStation.ProcessStartComplete += mixerStation_ProcessStartComplete;
            mixerStation.ProcessResetComplete += mixerStation_ProcessResetComplete;
            mixerStation.ProcessEndComplete += mixerStation_ProcessEndComplete;
            mixerStation.ProcessCancelComplete += mixerStation_ProcessCancelComplete;
            mixerStation.ProcessContinueComplete += mixerStation_ProcessContinueComplete;
            mixerStation.ProcessWriteComplete += mixerStation_ProcessWriteComplete;
            mixerStation.ProcessPauseComplete += mixerStation_ProcessPauseComplete;
            mixerStation.MixerResetSignalComplete += mixerStation_MixerResetSignalComplete;
            mixerStation.UpLoadReadValueComplete += mixerStation_UpLoadReadValueComplete;
            #endregion
            // Starts the 10-second polling task. It only collects data while runningStateProcess
            // is RUNNING, so starting it here, before the state is set below, collects nothing
            // yet.
            AddProcessDataCollectionRealTime();

            #region 密炼机相关
            // The button shows the disabled Error look until the PLC monitor reports a connection.
            // runningStateProcess stays Error, which makes every click branch do nothing.
            this.btnEnableProcess = false;
            this.b_ColorProcess = new SolidColorBrush(Color.FromRgb(255, 0, 0));
            this.f_ColorProcess = new SolidColorBrush(Colors.White);
            this.runningStateProcess = RunningState.Error;
            #endregion


            // RealTime is left empty and ScaleType is "0"; every other entry is a fixed name with
            // a Rubber prefix.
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
            // The rubber scale receives the same device service as the base and the
            // CurrentRubberWorkOrder instance. This control keeps reading and changing that work
            // order's section list.
            rubberScale = new RubberScales(rubberScaleGroupParamModel, deviceService, CurrentRubberWorkOrder);
            // The rubber scale events are wired last. Each handler below works on
            // CurrentRubberWorkOrder.listRubberSectionFormulas, which is the rubber counterpart of
            // the scale section lists.
            rubberScale.AutoComplete += rubberScale_AutoComplete;
            rubberScale.CallComplete += rubberScale_CallComplete;
            rubberScale.MeteringComplete += rubberScale_MeteringComplete;
            rubberScale.DischargeComplete += rubberScale_DischargeComplete;
            rubberScale.WeighingRecord += rubberScale_WeighingRecord;
            rubberScale.ScaleWeighingRecordBarcode += rubberScale_ScaleWeighingRecordBarcode;
            rubberScale.MiddleDischargeComplete += rubberScale_MiddleDischargeComplete;
            rubberScale.ManualComplete += rubberScale_ManualComplete;
        }

        #region PLC运行函数

        /// <summary>
        /// PLC启动(重写._重新获取工单及工艺并退出原来PLC点及重新启用)
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                // The base call runs first so that listWorkOrders is in its base-class state
                // before it is checked.
                base.OnPLCRunning();

                // Every step below uses listWorkOrders[0]. With an empty list, the system-ready
                // signal is turned off instead.
                if (listWorkOrders.Count > 0)
                {
                    #region 计量旗标
                    // Set to true if either the main scales or the rubber scale start metering. It
                    // decides between two outcomes: RUNNING with the order marked 计量中, or IDLE
                    // with system-ready off.
                    bool MeteringStarting = false;

                    // UpdateCurrentBatchFormula comes from the base class and reports whether a
                    // batch formula is ready to meter for this line. Only then does
                    // BatchStartMetering write metering flags.
                    bool isStarting = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                    if (isStarting)
                    {
                        MeteringStarting = true;
                        BatchStartMetering();
                    }

                    #region 胶料秤

                    // The rubber part runs only when the system setting says a rubber scale
                    // exists, so on a machine without one only the main scales can set
                    // MeteringStarting.
                    if (SystemClass.SystemSetting.RubberScaleExist)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // The rubber work order is cleared and reloaded from the first work
                            // order's number before its sections are tested.
                            CurrentRubberWorkOrder.Dispose();
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }

                        // Rubber metering starts only when some section waits in DownloadFormula
                        // and no section is in Discharge. The same two-part test guards every
                        // rubberScale.MeteringRun call in this class.
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0
                            && CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                        {
                            MeteringStarting = true;
                            rubberScale.MeteringRun();
                        }
                    }
                    #endregion

                    if (MeteringStarting)
                    {
                        try
                        {
                            // MState is the base-class machine state, separate from MStateProcess,
                            // which belongs to the mixer process button.
                            MState = RunningState.RUNNING;

                            // If writing the order state fails, the error is logged and the
                            // RUNNING state set just before it stays.
                            OnUpdateWorkOrderState(new WorkOrderModel { OrderState = (int)OrderState.计量中, WorkOrderNo = listWorkOrders[0].WorkOrderNo });
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
                        }
                    }
                    else
                    {
                        // Nothing was started, so the machine returns to IDLE and system-ready is
                        // dropped. OnBtnStartClick can then reload work orders.
                        MState = RunningState.IDLE;

                        OnSystemReadyOFF();
                    }
                    #endregion
                }
                else
                {
                    OnSystemReadyOFF();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 启动按钮点击
        /// </summary>
        protected override void OnBtnStartClick()
        {
            try
            {
                // Acts on the overall machine state kept by the base class, not on the process
                // button state.
                switch (runningState)
                {
                    case RunningState.IDLE:
                        // While the LiquidStressShortage alarm is set, pressing start in IDLE does
                        // nothing.
                        if (SystemClass.RealTimeValue.MachineAlarm.LiquidStressShortage)
                            return;

                        // Starting also needs the mixer process button to be IDLE, so work orders
                        // are not reloaded while a process is Ready, RUNNING, paused or in Error.
                        // The list is then cleared and refilled, and system-ready is raised only
                        // if an order was found.
                        if (this.runningStateProcess == RunningState.IDLE)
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
                        // A second press while Ready returns the machine to IDLE and resets the
                        // system, which clears the scale and rubber state through OnSystemReset.
                        MState = RunningState.IDLE;
                        SystemReset();
                        break;

                    case RunningState.RUNNING:
                        // While RUNNING the press pauses, and while paused it resumes. In Error
                        // the press is ignored.
                        OnPauseON();
                        break;

                    case RunningState.Pause:
                        OnPauseOFF();
                        break;

                    case RunningState.Error:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 获取工单及工艺
        /// </summary>
        /// <param name="strLineNo"></param>
        protected override void OnGetWorkOrder(string[] strLineNo)
        {
            try
            {
                // The base call fills listWorkOrders. The mixer processes are then fetched for
                // every loaded work order number, but only the first table is converted and
                // stored, on the first work order.
                base.OnGetWorkOrder(strLineNo);

                #region 工艺
                if (listWorkOrders.Count > 0)
                {
                    // The query is made only when at least one work order was loaded, so an empty
                    // result from the base skips it entirely.
                    DataSet DSProcess = b_Process.GetWorkOrderMixerProcess(listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray());

                    if (DSProcess.Tables.Count > 0)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // The first table becomes the first work order's process models. The
                            // shared step list that the process chain walks through is then
                            // rebuilt from them.
                            listWorkOrders[0].listMixerProcessModels = chMixerProcessModel.ConvertToList(DSProcess.Tables[0]);

                            UpdateWorkProcessDetail();
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 更新当前工艺
        /// </summary>
        private void UpdateWorkProcessDetail()
        {
            try
            {
                // Replaces processNotify.listWorkOrderProcessDetails with one entry per process
                // model of the first work order. A null model list leaves the previous list
                // untouched.
                if (listWorkOrders[0].listMixerProcessModels != null)
                {
                    // The ProcessConfigTable word-code group is looked up once. If it is missing,
                    // every step's ProcessMassage stays unset.
                    WordCodeGroupModel model = SystemClass.LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();
                    SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails = new List<WorkOrderProcessNotify>();
                    WorkOrderProcessNotify wp;
                    foreach (var processModel in listWorkOrders[0].listMixerProcessModels)
                    {
                        wp = new WorkOrderProcessNotify();

                        wp.Condition = processModel.Condition;
                        wp.ConfigCode = processModel.ConfigCode;
                        wp.DownTime = processModel.DownTime;
                        wp.MixingTime = processModel.MixingTime;
                        wp.Pressure = processModel.Pressure;
                        // Each new step starts with ProcessContinue as its execute mode and
                        // ProcessState 0. The pause dialog handlers can later change the execute
                        // mode of the current step.
                        wp.processExecute = ProcessExecute.ProcessContinue;
                        // The step's WordCode is a comma-separated list of control names. Texts
                        // whose ControlName is in that list and whose LanguageCode equals the
                        // current UI culture are joined with "/". For example, WordCode "A,B" with
                        // both texts present gives "textA/textB", and with one missing gives just
                        // the other.
                        if (model != null)
                            wp.ProcessMassage = string.Join("/", model.ListWordCodeModels.Where(code => processModel.WordCode.Split(',').Contains(code.ControlName) && code.LanguageCode == Thread.CurrentThread.CurrentUICulture.Name).Select(code => code.LanguageText));
                        wp.ProcessState = 0;
                        wp.SN = processModel.SN;
                        wp.Speed = processModel.Speed;
                        wp.StepNo = processModel.StepNo;
                        wp.Temperature = processModel.Temperature;
                        wp.TippingBucketTime = processModel.TippingBucketTime;
                        wp.Type = processModel.Type;
                        wp.UpTime = processModel.UpTime;
                        wp.WorkOrderNo = processModel.WorkOrderNo;

                        SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Add(wp);
                    }// end foreach
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 批量计量启动
        /// </summary>
        private void BatchStartMetering()
        {
            // Set when any automatic-discharge formula still has a section in DownloadFormula and
            // a known FormulaType. Only then is the AMetering signal turned on.
            bool isMetering = false;

            // FormulaType "1", "2" and "3" select HostScale, DeputyScale and LiquidScale. Other
            // values are skipped and do not count as metering.
            foreach (var sms in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
            {
                if (sms.listSectionFormulas != null && sms.listSectionFormulas.Where(ms => ms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                {
                    switch (sms.FormulaType)
                    {
                        case "1":
                            isMetering = true;

                            arrLogLines = new ArrayList();
                            arrLogLines.Add("主磅计量旗标 1(通知PLC下载新的配方)");
                            arrLogLines.Add("开始写入计量旗标");
                            Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "1");
                            // Writes metering flag "1" to the host scale. The log line goes to the
                            // scale's own log channel, named by the same type string.
                            HostScale.MeteringFlag("1");

                            break;

                        case "2":
                            isMetering = true;

                            arrLogLines = new ArrayList();
                            arrLogLines.Add("副磅计量旗标 1(通知PLC下载新的配方)");
                            arrLogLines.Add("开始写入计量旗标");
                            Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "2");
                            DeputyScale.MeteringFlag("1");

                            break;

                        case "3":
                            isMetering = true;

                            arrLogLines = new ArrayList();
                            arrLogLines.Add("液磅计量旗标 1(通知PLC下载新的配方)");
                            arrLogLines.Add("开始写入计量旗标");
                            Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "3");
                            LiquidScale.MeteringFlag("1");

                            break;
                    }// end switch
                }
            }

            if (!isMetering)
            {

            }
            else
            {
                // Raised once, after all scale flags have been written, not once per scale.
                OnAMeteringON();
            }
        }

        /// <summary>
        /// OnScale计量完成
        /// </summary>
        protected override void OnScaleMeteringComplete(string ScaleType)
        {
            try
            {
                base.OnScaleMeteringComplete(ScaleType);

                // Finds the formula of the scale that reported. If no formula has that type,
                // nothing happens beyond the base call.
                ScaleFormulaModel mModel = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                if (mModel != null)
                {
                    // If a section of this scale is still in MiddleDischarge, the middle bucket
                    // holds material: that first MiddleDischarge section is moved to
                    // MoreSectionDischargeWait and no discharge flag is written. Otherwise the
                    // scale is told to discharge with flag "0".
                    SectionFormulaModel smModel = mModel.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                    if (smModel != null)
                    {
                        smModel.meteringState = MeteringStateEnum.MoreSectionDischargeWait;
                        arrLogLines = new ArrayList();
                        arrLogLines.Add(ScaleType + "中间桶有料,磅秤等待下料");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, ScaleType);
                    }
                    else
                    {
                        // Scale types outside "1" to "3" get no discharge flag.
                        switch (ScaleType)
                        {
                            case "1":
                                arrLogLines = new ArrayList();
                                arrLogLines.Add("多段主磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, ScaleType);
                                HostScale.DischargeFlag("0");
                                break;

                            case "2":
                                arrLogLines = new ArrayList();
                                arrLogLines.Add("多段副磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, ScaleType);
                                DeputyScale.DischargeFlag("0");
                                break;

                            case "3":
                                arrLogLines = new ArrayList();
                                arrLogLines.Add("多段液磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, ScaleType);
                                LiquidScale.DischargeFlag("0");
                                break;
                        }
                    }
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// OnScale排料完成
        /// </summary>
        protected override void OnScaleDischargeComplete(string ScaleType)
        {
            base.OnScaleDischargeComplete(ScaleType);

            // Weighings are recorded and the discharged section is moved to MiddleChecking before
            // the scale check starts. The check-complete handler can then find the section already
            // in its new state.
            ScaleDischargeComplete(ScaleType);

            try
            {
                // Each known scale type starts its own check and logs to its own channel. Any
                // other type skips the check.
                switch (ScaleType)
                {
                    case "1":
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("主磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, ScaleType);
                        HostScale.CheckWeighing();
                        break;

                    case "2":
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("副磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, ScaleType);
                        DeputyScale.CheckWeighing();
                        break;

                    case "3":
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("液磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, ScaleType);
                        LiquidScale.CheckWeighing();
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// OnScale排料后校磅
        /// </summary>
        private void ScaleDischargeComplete(string ScaleType)
        {
            try
            {
                ScaleFormulaModel itemSf = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                if (itemSf != null)
                {
                    // Takes the first section in Discharge. It becomes MiddleChecking, and its
                    // details with a positive ActualValue become weighing records. If no section
                    // is in Discharge, only the final log line is written.
                    SectionFormulaModel itemSec = itemSf.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).FirstOrDefault();
                    if (itemSec != null)
                    {
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("多段中间桶开始较磅");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, ScaleType);

                        itemSec.meteringState = MeteringStateEnum.MiddleChecking;

                        List<WeighingRecordModel> listWeighingRecordModels = new List<WeighingRecordModel>();

                        foreach (var item in itemSec.listFormulaDetails)
                        {
                            // Details with an ActualValue of 0 or less are not recorded. For
                            // example, three details weighing 12.5, 0 and 3.2 give two records.
                            if (item.ActualValue > 0)
                            {
                                WeighingRecordModel wrm = new WeighingRecordModel();
                                wrm.WorkOrderNo = item.WorkOrderNo;
                                wrm.WeighingValue = item.ActualValue;
                                // AreaNo is stored one higher than in the formula detail, so
                                // detail area 0 is saved as 1.
                                wrm.AreaNo = item.AreaNo + 1;
                                wrm.Batch = CurrentWorkOrder.CurrentBatch;
                                wrm.BucketNo = item.BarrelNo;
                                wrm.ChannelNo = item.ConduitNoSort;
                                wrm.MaterialNo = item.MaterialNo;
                                wrm.ScaleNo = ScaleType;
                                wrm.StepNo = itemSec.Section;
                                wrm.StartTime = item.StartTime;
                                wrm.HighSpeedTime = item.HighSpeedTime;
                                wrm.LowSpeedTime = item.LowSpeedTime;

                                listWeighingRecordModels.Add(wrm);
                                arrLogLines = new ArrayList();
                                arrLogLines.Add(string.Format("准备保存称量记录，料号：{0}开始时间：{1}高速：{2}低速：{3}", item.MaterialNo, item.StartTime, item.HighSpeedTime, item.LowSpeedTime));
                                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, ScaleType);
                            }
                        }

                        // The record list is saved even when it is empty.
                        AddWeighingRecord(listWeighingRecordModels);
                    }
                    else
                    {

                    }
                }
                else
                {

                }
                // The completion line is logged whether or not a formula or section was found.
                arrLogLines = new ArrayList();
                arrLogLines.Add("排料讯号执行完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 校磅完成
        /// </summary>
        protected override void OnScaleMiddleCheckComplete(string ScaleType)
        {
            base.OnScaleMiddleCheckComplete(ScaleType);
            try
            {
                ScaleFormulaModel itemSf = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                if (itemSf != null)
                {
                    // After a check, a scale with further downloaded sections gets metering flag
                    // "1" for the next one. This happens before the middle discharge attempt
                    // below.
                    if (itemSf.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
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
                // A middle discharge is attempted after every check completion, even when no
                // formula matched. MiddleDischargeJudge decides whether it goes ahead.
                MiddleStartDischarge();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// 开始排料
        /// </summary>
        private void MiddleStartDischarge()
        {
            try
            {
                int Step = 0;
                // Goes ahead only when all automatic-discharge scales agree on the lowest pending
                // section and each holds it ready. That section number becomes AutoScaleStep,
                // which OnScaleMiddleDischargeComplete later tests against.
                if (MiddleDischargeJudge(out Step))
                {
                    AutoScaleStep = Step;

                    // FeedingSelectQueue holds pending call requests. Without one, the
                    // ADischargeReady light is raised instead, so that a later call starts the
                    // discharge.
                    if (FeedingSelectQueue.Count > 0)
                    {
                        arrLogLines = new ArrayList();
                        arrLogLines.Add(string.Format("主磅当前批次:{0},工艺当前批次：{1}", CurrentWorkOrder.CurrentBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch));
                        arrLogLines.Add(string.Format("主磅当前段:{0},工艺当前段：{1}", AutoScaleStep, SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo));
                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "process");
                        // In remote mode the discharge waits until the scale batch and step equal
                        // the mixer process batch and current StepNo. For example, scale batch 4
                        // step 2 against process batch 4 step 2 discharges, but against step 1
                        // nothing happens and the call stays queued.
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                        {
                            if (CurrentWorkOrder.CurrentBatch == SystemClass.RealTimeValue.processNotify.CurrentBatch && SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == AutoScaleStep)
                            {
                                MainSacleMiddleDischarge(AutoScaleStep);
                                // Only the remote path checks whether the first-feeding batch
                                // timer should start.
                                FirstFeedingStartJudge();
                            }
                            else
                            {

                            }
                        }
                        else
                        {
                            // Local mode discharges without comparing against the mixer process.
                            MainSacleMiddleDischarge(AutoScaleStep);
                        }
                    }
                    else
                    {
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("没有排料讯号");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO);
                        // The light is raised only if it is not already on.
                        if (!SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                        {
                            OnADischargeReadyON();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 计量磅开始排料
        /// <param name="Step">段数</param>
        /// </summary>
        private void MainSacleMiddleDischarge(int Step)
        {
            try
            {
                // The discharge start time is recorded for the current mixer step before any scale
                // is triggered.
                OnMixerDischargingStartTime();

                // Every automatic-discharge formula that has a section with this step number gets
                // its own background worker for a delayed start. Formulas without that section are
                // left alone.
                foreach (var tmpWO in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (tmpWO.listSectionFormulas != null)
                    {
                        SectionFormulaModel itemSf = tmpWO.listSectionFormulas.Where(sec => sec.Section == Step).FirstOrDefault();
                        if (itemSf != null)
                        {
                            switch (tmpWO.FormulaType)
                            {
                                case "1":

                                    // The worker waits Interval seconds off the calling thread;
                                    // for example, Interval 3 sleeps 3000 ms. It then starts the
                                    // host scale's middle discharge, unless HostRealTimeValue
                                    // already reports a middle discharge.
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            Thread.Sleep(itemSf.Interval * 1000);

                                            arrLogLines = new ArrayList();
                                            arrLogLines.Add("主磅中间桶排料启动");
                                            Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "1");
                                            if (!SystemClass.RealTimeValue.HostRealTimeValue.isMiddleDischarge)
                                            {
                                                HostScale.MiddleDischargeStartRun();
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

                                case "2":

                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        // Same delayed start for the deputy scale, skipped while
                                        // DeputyRealTimeValue.isMiddleDischarge is set.
                                        b.DoWork += (send, args) =>
                                        {
                                            Thread.Sleep(itemSf.Interval * 1000);

                                            arrLogLines = new ArrayList();
                                            arrLogLines.Add("副磅中间桶排料启动");
                                            Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "2");
                                            if (!SystemClass.RealTimeValue.DeputyRealTimeValue.isMiddleDischarge)
                                            {
                                                DeputyScale.MiddleDischargeStartRun();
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
                                        // Same delayed start for the liquid scale, skipped while
                                        // LiquidRealTimeValue.isMiddleDischarge is set.
                                        b.DoWork += (send, args) =>
                                        {
                                            Thread.Sleep(itemSf.Interval * 1000);

                                            arrLogLines = new ArrayList();
                                            arrLogLines.Add("液磅中间桶排料启动");
                                            Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "3");
                                            if (!SystemClass.RealTimeValue.LiquidRealTimeValue.isMiddleDischarge)
                                            {
                                                LiquidScale.MiddleDischargeStartRun();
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
                        else
                        {

                        }
                    }
                    else
                    {

                    }
                }
                // ADischarge is raised at once, before the delayed starts have run, and only if it
                // is not already on.
                if (!SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    OnADischargeON();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 设置中间桶排料条件
        /// </summary>
        /// <param name="Step"></param>
        /// <returns></returns>
        private bool MiddleDischargeJudge(out int Step)
        {
            // Returns true only in one case: a lowest unfinished section number exists, and every
            // automatic-discharge formula that has that section holds it in MiddleDischarge or
            // MoreSectionDischargeWait. Step receives the number every time, 0 when nothing is
            // pending.
            bool isCorrect = true;
            int mSection = 0;
            try
            {
                // First pass: find the lowest section number not yet MiddleDischargeComplete,
                // across all formulas. Example: scale 1 has section 1 complete and section 2 in
                // MiddleDischarge, scale 2 has section 2 in MoreSectionDischargeWait and section 3
                // in DownloadFormula; the two minima are 2 and 2, so mSection is 2.
                bool isFirstSection = true;
                foreach (var wOrder in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    ScaleFormulaModel itemSf = wOrder;
                    if (itemSf.listSectionFormulas != null)
                    {
                        if (isFirstSection)
                        {
                            if (itemSf.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                            {
                                mSection = itemSf.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Min(s => s.Section);
                                isFirstSection = false;
                            }
                        }
                        else
                        {
                            if (itemSf.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                            {
                                int tmpSection = itemSf.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Min(s => s.Section);
                                if (tmpSection < mSection)
                                {
                                    mSection = tmpSection;
                                }
                            }
                        }
                    }
                }

                // Second pass: in the example both section-2 states are accepted, so the result is
                // true. Had scale 2's section 2 still been in Discharge, the result would be
                // false. A formula that lacks that section number does not block the result.
                if (!isFirstSection)
                {
                    foreach (var wOrder in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                    {
                        ScaleFormulaModel itemSf = wOrder;
                        if (itemSf.listSectionFormulas != null)
                        {
                            SectionFormulaModel itemSec = itemSf.listSectionFormulas.Where(sec => sec.Section == mSection).FirstOrDefault();
                            if (itemSec != null)
                            {
                                if (itemSec.meteringState != MeteringStateEnum.MiddleDischarge && itemSec.meteringState != MeteringStateEnum.MoreSectionDischargeWait)
                                {
                                    isCorrect = false;
                                }
                            }
                        }
                    }
                }

                // Section 0 means nothing to discharge. This also covers the case where every
                // section is complete and the first pass never set a value.
                if (mSection == 0)
                {
                    isCorrect = false;
                }

                Step = mSection;

                return isCorrect;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                // On an exception, Step still receives the value reached so far and the result is
                // false.
                Step = mSection;
                return false;
            }
        }

        /// <summary>
        /// OnScale中间排料完成
        /// </summary>
        protected override void OnScaleMiddleDischargeComplete(string ScaleType)
        {
            base.OnScaleMiddleDischargeComplete(ScaleType);

            try
            {
                // A step counts as finished only when no automatic-discharge formula has a section
                // numbered AutoScaleStep outside MiddleDischargeComplete. Formulas without that
                // section do not hold the step up.
                bool isComplete = true;

                foreach (var wOrder in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (wOrder.listSectionFormulas.Where(sms => sms.Section == AutoScaleStep && sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                    {
                        isComplete = false;
                        break;
                    }
                }

                if (isComplete)
                {
                    // Each light is switched off only if it is currently on.
                    if (SystemClass.RealTimeValue.lightsNotify.ADischarge)
                    {
                        OnADischargeOFF();
                    }

                    if (SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                    {
                        OnADischargeReadyOFF();
                    }

                    arrLogLines = new ArrayList();
                    arrLogLines.Add("一段排料完成");
                    arrLogLines.Add("执行排料完成交握讯号");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO);

                    // Clearing FeedingSelectQueue lets the next call request in, because calls are
                    // added only when their line number is absent.
                    FeedingSelectQueue.Clear();

                    // The discharge end time and the end handshake are recorded only when the
                    // whole step has finished, not for each scale.
                    OnMixerDischargingEndTime();

                    OnDischargeCompleteRun();
                }

                // Runs for every middle-discharge completion and passes along whether the current
                // step finished.
                ALLScaleDischargeComplete(isComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 全部磅下料完成
        /// </summary> 
        private void ALLScaleDischargeComplete(bool disChargeComplete)
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("本地排料完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO);

                // ActualValue is summed over all sections of all automatic-discharge formulas. The
                // sum is used only when every section is MiddleDischargeComplete, and in that case
                // the early break never triggers, so the sum is complete.
                decimal SumWeighing = 0;
                bool statueComplete = true;

                foreach (var wOrder in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (wOrder.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                    {
                        statueComplete = false;
                        break;
                    }

                    foreach (var sections in wOrder.listSectionFormulas)
                    {
                        SumWeighing += sections.listFormulaDetails.Sum(av => av.ActualValue);
                    }
                }

                if (statueComplete)
                {
                    // Local mode records the batch completion with its weight and writes the
                    // finished batch number. A failed database update is logged and the flow
                    // continues.
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        WorkOrderCompletionModel completion = new WorkOrderCompletionModel();
                        completion.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                        completion.Batch = CurrentWorkOrder.CurrentBatch;
                        completion.BatchWeight = SumWeighing;

                        AddWorkOrderCompletion(completion);

                        if (listWorkOrders.Count > 0)
                        {
                            try
                            {
                                bool isComplete = b_WorkOrder.UpdateWorkOrderFinishBatch(
                                    new WorkOrderModel()
                                    {
                                        FinishBatchNum = CurrentWorkOrder.CurrentBatch,
                                        WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                                    }
                                );
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
                            }
                        }
                    }

                    // Once the current batch has reached FinishBatch, local mode ends the run, and
                    // LocalWorkOrderEnd also checks the rubber side. Otherwise the next batch
                    // formula is loaded and metering restarts. For example, FinishBatch 5 with
                    // CurrentBatch 3 meters again, while CurrentBatch 5 ends in local mode and
                    // does nothing more in remote mode.
                    if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                    {
                        //Case 主磅
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                        {
                            arrLogLines = new ArrayList();
                            arrLogLines.Add("主磅计量结束");
                            Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO);
                            LocalWorkOrderEnd(true);
                        }
                    }
                    else
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // The next batch formula is requested for the first work order's line.
                            // Metering flags are written only if a formula is ready.
                            bool isStarting = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                            if (isStarting)
                            {
                                BatchStartMetering();
                            }
                        }
                    }
                }
                else
                {
                    // When not every section is done, a formula is told to discharge again with
                    // flag "0" if it has nothing in MoreSectionDischargeWait, MiddleDischarge or
                    // MiddleChecking but still has a section in Discharge.
                    foreach (var wOrder in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                    {
                        if (wOrder.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MoreSectionDischargeWait || sms.meteringState == MeteringStateEnum.MiddleDischarge
                            || sms.meteringState == MeteringStateEnum.MiddleChecking).Count() > 0)
                        {
                            continue;
                        }
                        else
                        {
                            if (wOrder.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                            {
                                switch (wOrder.FormulaType)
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
                }

                // In remote mode a finished step also closes the current mixer step and writes the
                // next one.
                if (disChargeComplete)
                {
                    //Case 主磅
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                    {
                        #region 远端 
                        UpdateProcessStateAndNextProcess();
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 更新工单批次
        /// </summary>
        /// <returns></returns>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            try
            {
                // Only a work order present in listWorkOrders can be updated. Any other number
                // returns false.
                CustomModel.WorkOrderModel wModel = listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                if (wModel != null)
                {
                    // The new finish batch is the largest of four values: the caller's batch, the
                    // scale batch, the rubber batch and the process batch. For example, 3, 5, 4
                    // and 6 give 6.
                    int tmpBatch = MaxBatch(Batch, CurrentWorkOrder.CurrentBatch, CurrentRubberWorkOrder.CurrentRubberBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch);

                    // In local mode without mixer control, the update is accepted only for the
                    // work order currently on the scales or the rubber scale. In any other mode it
                    // is accepted only for the work order the mixer process is running.
                    if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO || CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            // Every holder whose work order number matches gets the same
                            // FinishBatch and isComplete. That keeps the list entry, the scale and
                            // rubber work orders and the process notifier agreeing with each
                            // other.
                            wModel.FinishBatch = tmpBatch;
                            wModel.isComplete = isComplete;

                            if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentWorkOrder.isComplete = isComplete;
                                CurrentWorkOrder.FinishBatch = tmpBatch;
                                SystemClass.RealTimeValue.currentProductionNotify.Batch = tmpBatch;
                            }
                            if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentRubberWorkOrder.isComplete = isComplete;
                                CurrentRubberWorkOrder.FinishBatch = tmpBatch;
                            }
                            if (SystemClass.RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                            {
                                SystemClass.RealTimeValue.processNotify.FinishBatch = tmpBatch;
                                SystemClass.RealTimeValue.processNotify.isComplete = isComplete;
                            }
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // In remote or mixer-control mode, the process notifier's work order
                        // decides acceptance, even if the scales are on another order.
                        if (SystemClass.RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                        {
                            wModel.FinishBatch = tmpBatch;
                            wModel.isComplete = isComplete;

                            if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentWorkOrder.isComplete = isComplete;
                                CurrentWorkOrder.FinishBatch = tmpBatch;
                                // In this branch the production display is set to the caller's
                                // Batch rather than to the computed maximum.
                                SystemClass.RealTimeValue.currentProductionNotify.Batch = Batch;
                            }
                            if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentRubberWorkOrder.isComplete = isComplete;
                                CurrentRubberWorkOrder.FinishBatch = tmpBatch;
                            }
                            if (SystemClass.RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                            {
                                SystemClass.RealTimeValue.processNotify.FinishBatch = tmpBatch;
                                SystemClass.RealTimeValue.processNotify.isComplete = isComplete;
                            }
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Same acceptance rules as the overload above. CurrentBatch returns the applied maximum on
        /// success and stays 0 when the update is rejected or fails. In the second branch this
        /// overload leaves the production display unchanged.
        /// </summary>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, out int CurrentBatch, bool isComplete)
        {
            CurrentBatch = 0;
            try
            {
                CustomModel.WorkOrderModel wModel = listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                if (wModel != null)
                {
                    int tmpBatch = MaxBatch(Batch, CurrentWorkOrder.CurrentBatch, CurrentRubberWorkOrder.CurrentRubberBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch);

                    if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO || CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            wModel.FinishBatch = tmpBatch;
                            wModel.isComplete = isComplete;

                            if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentWorkOrder.isComplete = isComplete;
                                CurrentWorkOrder.FinishBatch = tmpBatch;
                                SystemClass.RealTimeValue.currentProductionNotify.Batch = tmpBatch;
                            }
                            if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentRubberWorkOrder.isComplete = isComplete;
                                CurrentRubberWorkOrder.FinishBatch = tmpBatch;
                            }
                            if (SystemClass.RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                            {
                                SystemClass.RealTimeValue.processNotify.FinishBatch = tmpBatch;
                                SystemClass.RealTimeValue.processNotify.isComplete = isComplete;
                            }
                            CurrentBatch = tmpBatch;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                        {
                            wModel.FinishBatch = tmpBatch;
                            wModel.isComplete = isComplete;

                            if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentWorkOrder.isComplete = isComplete;
                                CurrentWorkOrder.FinishBatch = tmpBatch;
                            }
                            if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                            {
                                CurrentRubberWorkOrder.isComplete = isComplete;
                                CurrentRubberWorkOrder.FinishBatch = tmpBatch;
                            }
                            if (SystemClass.RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                            {
                                SystemClass.RealTimeValue.processNotify.FinishBatch = tmpBatch;
                                SystemClass.RealTimeValue.processNotify.isComplete = isComplete;
                            }
                            CurrentBatch = tmpBatch;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the largest of four batch numbers. For example, (2, 7, 7, 3) returns 7; ties
        /// keep the earlier value, which gives the same number.
        /// </summary>
        private int MaxBatch(int Batch_01, int Batch_02, int Batch_03, int Batch_04)
        {
            int result = Batch_01;
            try
            {
                if (Batch_01 < Batch_02)
                {
                    result = Batch_02;
                }
                if (result < Batch_03)
                {
                    result = Batch_03;
                }
                if (result < Batch_04)
                {
                    result = Batch_04;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                // The exception is logged and then rethrown to the caller.
                throw;
            }
            return result;
        }

        /// <summary>
        /// 系统复位
        /// </summary>
        protected override void OnSystemReset()
        {
            base.OnSystemReset();

            try
            {
                // The rubber scale and its call queue are cleared first, so no pending rubber call
                // survives the reset.
                rubberScale.Dispose();
                RubberFeedingQueue.Clear();

                // Next come the three scale real-time values and the production, rubber and
                // process notifiers, then both current work orders.
                SystemClass.RealTimeValue.HostRealTimeValue.Dispose();
                SystemClass.RealTimeValue.DeputyRealTimeValue.Dispose();
                SystemClass.RealTimeValue.LiquidRealTimeValue.Dispose();
                SystemClass.RealTimeValue.currentProductionNotify.Dispose();
                SystemClass.RealTimeValue.currentRubberNotify.Dispose();
                SystemClass.RealTimeValue.processNotify.Dispose();

                CurrentWorkOrder.Dispose();
                CurrentRubberWorkOrder.Dispose();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 叫料A
        /// </summary>
        protected override void OnCallA()
        {
            base.OnCallA();

            try
            {
                // Call A is handled only in local mode without mixer control. In remote mode,
                // calls come through ProcessCallHost from the process chain instead.
                if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    if (strLineNo.Length > 0)
                    {
                        // A line already in FeedingSelectQueue is ignored, so repeated calls
                        // before the step finishes add nothing. The entry is removed in
                        // OnScaleMiddleDischargeComplete, by OnCallLocal with "1", or when a host
                        // step is skipped.
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            int Step = 0;
                            // The call is queued only if the middle buckets are ready. Otherwise
                            // it is dropped rather than kept for later.
                            if (MiddleDischargeJudge(out Step))
                            {
                                FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                                MiddleStartDischarge();
                            }
                        }
                    }
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 叫料B
        /// </summary>
        protected override void OnCallB()
        {
            base.OnCallB();
        }

        /// <summary>
        /// 本厂召唤
        /// </summary>
        protected override void OnCallLocal(Object ActionEventArgs)
        {
            try
            {
                base.OnCallLocal(ActionEventArgs);

                // An argument whose text is "1" empties both feeding queues, so pending host and
                // rubber calls are forgotten and new ones can enter.
                if (ActionEventArgs.ToString() == "1")
                {
                    FeedingSelectQueue.Clear();
                    RubberFeedingQueue.Clear();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 远程召唤
        /// </summary>
        protected override void OnCallRemote(Object ActionEventArgs)
        {
            try
            {
                base.OnCallRemote(ActionEventArgs);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 继续下一个工艺步序
        /// </summary>
        bool CallRemote_ProcessContinueNext(Object EventArgs)
        {
            try
            {
                // The remote window can advance the mixer step only in mixer control mode. The
                // return value tells the window whether the request was accepted.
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
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// 厂界叫料
        /// </summary>
        private void ProcessCallHost()
        {
            try
            {
                // Remote counterpart of OnCallA: it queues the first line number once and tries
                // the middle discharge. Unlike OnCallA it does not check MiddleDischargeJudge
                // first; MiddleStartDischarge applies that check and the batch and step match
                // itself.
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    if (strLineNo.Length > 0)
                    {
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                            MiddleStartDischarge();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 排料称排料
        /// </summary>
        private void ProcessCallRubber()
        {
            try
            {
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    // The fixed entry "Rubber" acts as a one-slot gate. A second call while it is
                    // queued does nothing until the rubber middle discharge completes, a manual
                    // completion clears it, or the step is skipped.
                    if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                    {
                        RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                        RubberDischargeRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 本地工单结束
        /// </summary>
        private void LocalWorkOrderEnd(bool isHostOrRubber)
        {
            try
            {
                // true comes from the main-scale side, which then checks the rubber side. false
                // comes from the rubber side, which checks the main scales. Either way, the run
                // ends only when both sides are done.
                if (isHostOrRubber)
                {
                    // The rubber side is done when its batch has reached FinishBatch and no rubber
                    // sections remain in its list.
                    if (CurrentRubberWorkOrder.FinishBatch <= CurrentRubberWorkOrder.CurrentRubberBatch)
                    {
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Count == 0)
                        {
                            arrLogLines = new ArrayList();
                            arrLogLines.Add("主磅计量和胶磅计量同时结束，PC Ready OFF");
                            Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO);

                            try
                            {
                                // The order is marked 强制下达 when FinishBatch has reached Batch or
                                // the order is flagged complete, and 下料中 otherwise. For example,
                                // FinishBatch 8 of Batch 10 with isComplete false gives 下料中, and
                                // FinishBatch 10 of 10 gives 强制下达.
                                OnUpdateWorkOrderState(new WorkOrderModel
                                {
                                    OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? (int)OrderState.强制下达 : (CurrentWorkOrder.isComplete ? ((int)OrderState.强制下达) : (int)OrderState.下料中),
                                    WorkOrderNo = CurrentWorkOrder.WorkOrderNo,
                                });
                            }
                            catch (Exception)
                            {
                            }
                            // System-ready goes off even if the order state update failed, because
                            // that failure is caught silently above.
                            OnSystemReadyOFF();
                        }
                    }
                }
                else
                {
                    // The main scales are done when their batch has reached FinishBatch and every
                    // automatic-discharge section is MiddleDischargeComplete.
                    if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                    {
                        bool statueComplete = true;

                        foreach (var wOrder in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                        {
                            if (wOrder.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                            {
                                statueComplete = false;
                                break;
                            }
                        }

                        if (statueComplete)
                        {
                            arrLogLines = new ArrayList();
                            arrLogLines.Add("主磅计量和胶磅计量同时结束，PC Ready OFF");
                            Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO);

                            try
                            {
                                // Here the rubber work order's numbers decide the state, using the
                                // same rule as above.
                                OnUpdateWorkOrderState(new WorkOrderModel
                                {
                                    OrderState = CurrentRubberWorkOrder.FinishBatch >= CurrentRubberWorkOrder.Batch ? (int)OrderState.强制下达 : (CurrentRubberWorkOrder.isComplete ? ((int)OrderState.强制下达) : (int)OrderState.下料中),
                                    WorkOrderNo = CurrentRubberWorkOrder.WorkOrderNo,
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
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion PLC运行函数

        #region 胶料排料称

        /// <summary>
        /// 胶料排料称上料启动
        /// </summary>
        protected override bool RubberUploadStart
        {
            get
            {
                return base.RubberUploadStart;
            }
            set
            {
                // The value is pushed into the rubber scale's upload handshake before it is stored
                // in the base property.
                rubberScale.H_RubberUpLoad.Start = value;
                base.RubberUploadStart = value;
            }
        }

        /// <summary>
        /// 胶料排料称上料请求(计算机发出请求讯号
        /// 供料机收到讯号后开始供料
        /// 待料满后PLC发出UploadReady讯号表示已完成)
        /// </summary>
        protected override bool RubberUploadRequest
        {
            get
            {
                return base.RubberUploadRequest;
            }
            set
            {
                // The upload request value goes to the rubber scale's upload handshake first, then
                // to the base property.
                rubberScale.H_RubberUpLoad.Request = value;
                base.RubberUploadRequest = value;
            }
        }

        /// <summary>
        /// 胶料排料称叫料开始旗标
        /// </summary>
        protected override bool RubberCallStart
        {
            get
            {
                return base.RubberCallStart;
            }
            set
            {
                // The call start value goes to the rubber scale's call handshake first, then to
                // the base property.
                rubberScale.H_RubberCall.Start = value;
                base.RubberCallStart = value;
            }
        }

        /// <summary>
        /// 胶料排料称计量完成请求
        /// </summary>
        protected override bool RubberCallRequest
        {
            get
            {
                return base.RubberCallRequest;
            }
            set
            {
                // The call request value goes to the rubber scale's call handshake first, then to
                // the base property.
                rubberScale.H_RubberCall.Request = value;
                base.RubberCallRequest = value;
            }
        }

        /// <summary>
        /// 胶料排料称Auto旗标
        /// </summary>
        protected override bool Rubber_AUTO
        {
            get
            {
                return base.Rubber_AUTO;
            }
            set
            {
                // The AUTO flag is copied into the rubber scale's rubberAuto device value before
                // the base stores it.
                rubberScale.rubberAuto.DeviceValue = value;

                base.Rubber_AUTO = value;
            }
        }

        /// <summary>
        /// 胶料排料称Manual旗标
        /// </summary>
        protected override bool Rubber_MANUAL
        {
            get
            {
                return base.Rubber_MANUAL;
            }
            set
            {
                // The MANUAL flag is copied into the rubber scale's rubberManual device value
                // before the base stores it.
                rubberScale.rubberManual.DeviceValue = value;

                base.Rubber_MANUAL = value;
            }
        }

        /// <summary>
        /// 胶料排料称激光对位旗标
        /// </summary>
        protected override bool RubberLaser
        {
            get
            {
                return base.RubberLaser;
            }
            set
            {
                // Both laser flags go to the rubber notifier rather than to the rubber scale.
                SystemClass.RealTimeValue.currentRubberNotify.RubberLaser = value;

                base.RubberLaser = value;
            }
        }

        /// <summary>
        /// 排料车激光对位旗标
        /// </summary>
        protected override bool RubberDeliverLaser
        {
            get
            {
                return base.RubberDeliverLaser;
            }
            set
            {
                SystemClass.RealTimeValue.currentRubberNotify.DeliverRubberLaser = value;

                base.RubberDeliverLaser = value;
            }
        }

        #endregion

        #region 胶料排料称排料流程

        /// <summary>
        /// 胶料排料称排料执行
        /// </summary>
        private void RubberDischargeRun()
        {
            try
            {
                // A queued rubber call is required; without one, nothing happens.
                if (RubberFeedingQueue.Count > 0)
                {
                    // The first section in MiddleDischarge is the one the rubber middle bucket
                    // empties. If none exists, the method only logs that nothing is waiting.
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                    {
                        SectionFormulaModel itemSf = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                        if (itemSf != null)
                        {

                            arrLogLines = new ArrayList();
                            arrLogLines.Add(string.Format("胶料当前批次:{0},工艺当前批次：{1}", itemSf.CurrentBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch));
                            arrLogLines.Add(string.Format("胶料当前段:{0},工艺当前段：{1}", itemSf.Section, SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo));
                            Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "process");
                            // Remote mode discharges only when the process batch and current
                            // StepNo equal the section's CurrentBatch and Section, for example
                            // batch 3 step 1 on both sides. A mismatch only logs, and the "Rubber"
                            // call stays queued.
                            if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                            {
                                arrLogLines = new ArrayList();
                                arrLogLines.Add("主磅当前为远端叫料");
                                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "0");

                                if (SystemClass.RealTimeValue.processNotify.CurrentBatch == itemSf.CurrentBatch)
                                {
                                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == itemSf.Section)
                                    {
                                        arrLogLines = new ArrayList();
                                        arrLogLines.Add("当前的胶料批次、段数和工艺的批次、段数相同，可以执行排料");
                                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "0");

                                        // The discharge start time is recorded first, then the
                                        // middle discharge starts, then the first-feeding batch
                                        // timer is checked.
                                        OnMixerDischargingStartTime();
                                        rubberScale.MiddleDischargeRun();
                                        FirstFeedingStartJudge();
                                    }
                                    else
                                    {
                                        arrLogLines = new ArrayList();
                                        arrLogLines.Add("当前的胶料批次、段数和工艺的批次、段数不相同，不可以执行排料");
                                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "0");
                                    }
                                }
                                else
                                {
                                    arrLogLines = new ArrayList();
                                    arrLogLines.Add("当前的胶料批次、段数和工艺的批次、段数不相同，不可以执行排料");
                                    Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "0");
                                }
                            }
                            else if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                            {
                                arrLogLines = new ArrayList();
                                arrLogLines.Add("主磅当前为本地端叫料");
                                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "0");
                                // Local mode discharges at once. Only this path sets the rubber
                                // notifier's isMiddleDischarge flag, which
                                // rubberScale_MiddleDischargeComplete clears.
                                rubberScale.MiddleDischargeRun();

                                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                            }
                        }
                        else
                        {

                        }
                    }
                    else
                    {
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("胶料中间桶没有可排的胶料");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "0");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 胶料排料称交握信号复归完成
        /// </summary>
        private void rubberScale_CallComplete(string ScaleType)
        {
            try
            {
                // The rubber call handshake is acted on only in local mode without mixer control.
                // If a section waits in MiddleDischarge and no rubber call is queued, a call is
                // queued and the discharge starts.
                if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                    {
                        SectionFormulaModel itemSf = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                        if (itemSf != null)
                        {
                            if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                            {
                                RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                                RubberDischargeRun();
                            }
                        }
                        else
                        {

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 计量下一段配方
        /// </summary>
        private void rubberScale_AutoComplete(string ScaleType)
        {
            try
            {
                // If downloaded sections remain and none is in Discharge, the next section is
                // metered. If none remain and the rubber batch is still below FinishBatch, the
                // rubber formula is reloaded and then metered under the same test.
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                    {
                        rubberScale.MeteringRun();
                    }
                }
                else
                {
                    // For example, rubber batch 2 with FinishBatch 4 reloads, while batch 4 with
                    // FinishBatch 4 stops metering.
                    if (CurrentRubberWorkOrder.CurrentRubberBatch < CurrentRubberWorkOrder.FinishBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                rubberScale.MeteringRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 手动(强制下达)回调
        /// </summary>
        private void rubberScale_ManualComplete(string ScaleType)
        {
            try
            {
                // In remote mode a manual completion counts only while the current mixer step is
                // Type 1 and a rubber call is queued. The queue is then cleared, every rubber
                // section not in DownloadFormula is dropped, and the process moves to its next
                // step.
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                    {
                        if (RubberFeedingQueue.Count > 0)
                        {
                            RubberFeedingQueue.Clear();
                            CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAll(meterState => meterState.meteringState != MeteringStateEnum.DownloadFormula);
                            UpdateProcessStateAndNextProcess();
                        }
                    }
                }
                else if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    // Local mode drops the same sections without those checks, then checks whether
                    // the whole work order has ended.
                    RubberFeedingQueue.Clear();
                    CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAll(meterState => meterState.meteringState != MeteringStateEnum.DownloadFormula);
                    LocalWorkOrderEnd(false);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 计量完成回调
        /// </summary>
        private void rubberScale_MeteringComplete(string ScaleType)
        {
            try
            {
                // A finished rubber section is discharged into the middle bucket only while fewer
                // than RubberSNum sections wait in MiddleDischarge. For example, with RubberSNum
                // 1, an empty bucket (0 waiting) allows it, and a full one (1 waiting) leaves it
                // to rubberScale_MiddleDischargeComplete.
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() < SystemClass.SystemSetting.RubberSNum)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                    {
                        rubberScale.DischargeRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 排料完成回调
        /// </summary>
        private void rubberScale_DischargeComplete(string ScaleType)
        {
            try
            {
                // First tries to empty the middle bucket if a rubber call is queued, then starts
                // metering the next section under the usual two-part test.
                RubberDischargeRun();

                // If no downloaded section remains and batches are left, the rubber formula is
                // reloaded first, as in rubberScale_AutoComplete.
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(wm => wm.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                    {
                        rubberScale.MeteringRun();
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
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                rubberScale.MeteringRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 中间桶排料完成回调
        /// </summary>
        private void rubberScale_MiddleDischargeComplete(string ScaleType)
        {
            try
            {
                // The rubber call and the discharging flag are released first, so a new call can
                // be queued.
                RubberFeedingQueue.Clear();
                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = false;

                SectionFormulaModel itemSf = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                if (itemSf != null)
                {
                    // Once a section in MiddleDischarge has been confirmed, the first entry of the
                    // section list is removed.
                    CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAt(0);

                    // Remote mode records the discharge end time and advances the mixer to its
                    // next step. Local mode checks whether the work order is finished.
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)//远端
                    {
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("中间桶排料完成，主磅当前为远端叫料，执行下一工艺步序");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "0");
                        OnMixerDischargingEndTime();

                        UpdateProcessStateAndNextProcess();
                    }
                    else
                    {
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("中间桶排料完成，主磅当前为本地端叫料");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "0");
                        LocalWorkOrderEnd(false);
                    }
                }
                // A section held in Discharge is sent on once the middle bucket has room under
                // RubberSNum. This picks up a discharge that rubberScale_MeteringComplete held
                // back.
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add(string.Format("存在下料段数为：{0}", CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count()));
                    Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "0");

                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() < SystemClass.SystemSetting.RubberSNum)
                    {
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("中间桶排料完成，计量磅需要排料，执行排料动作");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "0");
                        rubberScale.DischargeRun();
                    }
                    else
                    {
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("中间桶排料完成，计量磅需要排料，中间桶有料");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.INFO, "0");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 胶料排料完成后写入称量明细
        /// </summary>
        private void rubberScale_WeighingRecord(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            // Rubber weighings are saved through the same AddWeighingRecord path as the main
            // scales.
            AddWeighingRecord(listWeighingRecordModels);
        }

        /// <summary>
        /// 扫描条码
        /// </summary>
        private void rubberScale_ScaleWeighingRecordBarcode(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            // Only the first record is used, so an empty list hands null to both calls.
            AddRubberWeighingRealTimeValue(listWeighingRecordModels.FirstOrDefault());
            AddRubberValue(listWeighingRecordModels.FirstOrDefault());
        }

        #endregion 胶料排料称排料流程

        #region 操作按钮

        /// <summary>
        /// 密封机启动按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnProcess_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A click while the process button is IDLE clears the pending-cancel flag, so an
                // earlier cancel cannot end a new run.
                if (runningStateProcess == RunningState.IDLE) isMixerPasuse = false;

                // The button does nothing unless the overall machine state is RUNNING.
                if (this.runningState == RunningState.RUNNING)
                {
                    switch (runningStateProcess)
                    {
                        case RunningState.IDLE:
                            // Copies the first work order into the process notifier. The batch to
                            // run is one past the batches already processed; for example,
                            // CurrentProcessBatch 3 starts batch 4. An empty work order list
                            // throws here, and the outer catch logs it.
                            SystemClass.RealTimeValue.processNotify.WorkOrderNo = listWorkOrders[0].WorkOrderNo;
                            SystemClass.RealTimeValue.processNotify.CurrentBatch = listWorkOrders[0].CurrentProcessBatch + 1;
                            SystemClass.RealTimeValue.processNotify.Batch = listWorkOrders[0].Batch;
                            SystemClass.RealTimeValue.processNotify.FinishBatch = listWorkOrders[0].FinishBatch;
                            SystemClass.RealTimeValue.processNotify.FormulaNo = listWorkOrders[0].FormulaNo;

                            UpdateWorkProcessDetail();

                            // The button shows Ready before the checks run. If a check fails, it
                            // stays Ready, and a second click returns it to IDLE.
                            MStateProcess = RunningState.Ready;

                            // If any of these seven mixer alarms is set, the process stays Ready
                            // without further checks or alarm updates. The next if statement is
                            // the body of this one.
                            if (!(SystemClass.RealTimeValue.MachineAlarm.MixerCommunicationAbnormal || SystemClass.RealTimeValue.MachineAlarm.MixerCurrentTooHigh
                                || SystemClass.RealTimeValue.MachineAlarm.MixerDischargeGateAbnormal || SystemClass.RealTimeValue.MachineAlarm.MixerDischargeGateBoltAbnormal
                                || SystemClass.RealTimeValue.MachineAlarm.MixerRubberFeedingGateAbnormal || SystemClass.RealTimeValue.MachineAlarm.MixerTemperatureTooHigh
                                || SystemClass.RealTimeValue.MachineAlarm.MixerTopRamAbnormal))
                            #region 修改启动条件(检查主电机、上顶栓、料斗大小门足够、非上下降状态，不可逆转到位状态下，且无环氧油锁故障启动工艺 > 获取PLC可用位置变量进行初始化)
                            if (SystemClass.RealTimeValue.mixerStateNotify.HostMotorRun
                                && SystemClass.RealTimeValue.mixerStateNotify.TopRamUpEnough
                                && SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorOpenEnough
                                && SystemClass.RealTimeValue.mixerStateNotify.CloseDischargeDoorEnough
                                && SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode
                                && SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                            {
                                // Old process records for this work order and batch are deleted in
                                // the background. The first step is written without waiting for
                                // that delete.
                                DeletePossibleProcessRemains(SystemClass.RealTimeValue.processNotify.WorkOrderNo, SystemClass.RealTimeValue.processNotify.CurrentBatch);//料斗到位且没有受到被动位移时，清除脏数据

                                // Any one of ReverseOrFallen, PinSwitch or DischargeDoorLockEnough
                                // lets the start go ahead. If none is set, MixerAdvanceNotPlace is
                                // raised and the process stays Ready.
                                if (SystemClass.RealTimeValue.mixerStateNotify.ReverseOrFallen)
                                {
                                    MStateProcess = RunningState.RUNNING;
                                    ProcessInit();
                                }
                                else if (SystemClass.RealTimeValue.mixerStateNotify.PinSwitch)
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
                                        SystemClass.RealTimeValue.MachineAlarm.MixerAdvanceNotPlace = !SystemClass.RealTimeValue.mixerStateNotify.DischargeDoorLockEnough;
                                    }
                                }
                            }
                            else
                            {
                                // Each of the six start conditions sets its own alarm to its
                                // negation. Failed conditions raise their alarm and passed ones
                                // clear it, so the alarm set shows exactly which conditions are
                                // missing.
                                SystemClass.RealTimeValue.MachineAlarm.MixerHostMotorStop = !SystemClass.RealTimeValue.mixerStateNotify.HostMotorRun;

                                SystemClass.RealTimeValue.MachineAlarm.MixerTopRamUpNoEnough = !SystemClass.RealTimeValue.mixerStateNotify.TopRamUpEnough;

                                SystemClass.RealTimeValue.MachineAlarm.MixerFeedingDoorNoOpenEnough = !SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorOpenEnough;

                                SystemClass.RealTimeValue.MachineAlarm.MixerDischargeDoorNoOPenEnough = !SystemClass.RealTimeValue.mixerStateNotify.CloseDischargeDoorEnough;

                                SystemClass.RealTimeValue.MachineAlarm.MixerControlMode = !SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode;

                                SystemClass.RealTimeValue.MachineAlarm.HostCallLocal = !SystemClass.RealTimeValue.systemParametersNotify.MainRemote;
                            }
                            #endregion

                            break;

                        case RunningState.Ready:
                            // Leaving Ready clears the six start-condition alarms before returning
                            // to IDLE.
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
                                // The chart is started and shown through the chart window's own
                                // dispatcher. A failure is logged without affecting the process.
                                mc.Dispatcher.Invoke(new Action(() =>
                                {
                                    mc.ChartRun();
                                    mc.Show();
                                }));
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex);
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
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 密炼机初始化
        /// </summary>
        private void ProcessInit()
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("密炼机初始化完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.TIP, "process");
                // Makes the first Ready step Current and writes it to the mixer. If no step is
                // Ready, nothing is written. The log line is written before the step is chosen.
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
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// PLC的连接监测
        /// </summary>
        private void mixerStation_PLCStateComplete(bool isConnection)
        {
            try
            {
                // On reconnection out of Error, assigning MStateProcess to itself reruns the
                // setter. That restores the look of the last known state and resets
                // runningStateProcess to it.
                if (isConnection)
                {
                    if (runningStateProcess == RunningState.Error)
                    {
                        MStateProcess = MStateProcess;
                    }
                }
                else
                {
                    // On disconnection the button is disabled and shown as Error once.
                    // _MStateProcess keeps the previous state so the reconnection branch can
                    // restore it.
                    if (runningStateProcess != RunningState.Error)
                    {
                        if (this.btnProcess != null)
                        {
                            btnProcess.Dispatcher.Invoke(() =>
                            {
                                this.btnProcess.SetResourceReference(Button.ContentProperty, "W0514");

                                this.runningStateProcess = RunningState.Error;

                                this.btnEnableProcess = false;
                                this.b_ColorProcess = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                                this.f_ColorProcess = new SolidColorBrush(Colors.White);
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 密炼机工艺结束执行完成
        /// </summary>
        private void mixerStation_ProcessEndComplete(string ScaleType)
        {
            // The mixer's end acknowledgement closes the current batch and either starts the next
            // one or ends the order.
            MixerProcessEnd();
        }

        /// <summary>
        /// 密炼机工艺启动执行完成
        /// </summary>
        private void mixerStation_ProcessStartComplete(string ScaleType)
        {
            try
            {
                // After a step starts, its actual values are requested.
                // mixerStation_UpLoadReadValueComplete handles the result and decides how the step
                // continues.
                mixerStation.GetUpLoadReadValue();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 密炼机工艺命令执行完成
        /// </summary>
        private void ProcessRunComplete()
        {
            try
            {
                // Routes by the current step Type. Type 1 goes through the rubber call, 2 and 3
                // through the host call, and 4 to 12 advance after a timer check. Any other Type
                // does nothing here.
                switch (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type)
                {
                    case 1:
                        #region 胶料排放
                        // A ProcessContinue step calls the rubber scale. A ProcessSkip step drops
                        // the rubber call and moves on. ProcessCancel takes neither branch.
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessContinue)
                        {
                            ProcessCallRubber();
                        }
                        else if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            RubberFeedingQueue.Clear();
                            UpdateProcessStateAndNextProcess();
                        }
                        #endregion 胶料排放
                        break;

                    case 2:
                    case 3:

                        #region 胶料排放指示 | 胶料供料定位
                        // A ProcessContinue step calls the host scales. A ProcessSkip step drops
                        // the host call and moves on. ProcessCancel takes neither branch.
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessContinue)
                        {
                            ProcessCallHost();
                        }
                        else if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            FeedingSelectQueue.Clear();
                            UpdateProcessStateAndNextProcess();
                        }
                        #endregion 胶料排放指示 | 胶料供料定位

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
                        // The batch timer is stopped at a Type 10 step. The process then advances
                        // for ProcessContinue or ProcessSkip, but not for ProcessCancel.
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
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 写入各种工艺参数完成
        /// </summary>
        private void mixerStation_ProcessWriteComplete(string ScaleType)
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add(string.Format("{0},{1}:密炼机参数及命令写入完成", SystemClass.RealTimeValue.processNotify.CurrentProcess.Type, SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage));
                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.TIP, "process");
                // The setting values are recorded before the step starts, so the start records
                // come before the actual-value records of the same step.
                OnMixerProcessStartParameter();

                if (mixerStation != null)
                {//密炼机这一步序工艺启动
                    mixerStation.ProcessStartRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 密炼机继续步序执行完成
        /// </summary>
        private void mixerStation_ProcessContinueComplete(string ScaleType)
        {
            try
            {
                // Only logs the acknowledgement.
                arrLogLines = new ArrayList();
                arrLogLines.Add("密炼机工艺继续执行完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.TIP, "process");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 密炼机取消步序执行完成
        /// </summary>
        private void mixerStation_ProcessCancelComplete(string ScaleType)
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("密炼机工艺取消执行完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.TIP, "process");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// PC下达工艺继续命令
        /// </summary>
        private bool mixerPasuse_ProcessContinue(Object EventArgs)
        {
            try
            {
                // Commands from the pause dialog are accepted only in mixer control mode.
                // Returning false tells the dialog the command was refused.
                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("密炼机工艺继续");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.TIP, "process");
                    // The execute mode is stored on the current step before the command goes out.
                    // ProcessRunComplete later reads it and takes the continue branch.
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
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// PC下达工艺取消命令
        /// </summary>
        private bool mixerPasuse_ProcessSkip(Object EventArgs)
        {
            try
            {
                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("密炼机工艺取消");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.TIP, "process");
                    // ProcessSkip later makes ProcessRunComplete drop the pending call and move to
                    // the next step.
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
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// PC下达工艺取消命令，密炼机界面点击复归
        /// </summary>
        private bool mixerPasuse_ProcessCancel(Object EventArgs)
        {
            try
            {
                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    // Marks the coming reset as caused by a cancel, so
                    // mixerStation_ProcessResetComplete ends the process afterwards. The chain
                    // runs: handshake reset, then process reset, then process end.
                    isMixerPasuse = true;

                    arrLogLines = new ArrayList();
                    arrLogLines.Add("密炼机工艺取消，密炼机复归");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.TIP, "process");
                    if (mixerStation != null)
                    {
                        // ProcessCancel later makes ProcessRunComplete take neither branch for
                        // types 1 to 3, and not advance for types 4 to 12.
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = ProcessExecute.ProcessCancel;

                        mixerStation.MixerResetSignalRun();
                    }

                    return true;
                }
                else
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("取消工艺必须在工控状态下，本空状态下无法取消工艺");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.TIP, "process");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// 密炼机暂停时，显示工艺继续或取消的选择画面
        /// </summary>
        private void mixerStation_ProcessPauseComplete(string ScaleType)
        {
            try
            {
                // The pause dialog is shown through its own dispatcher.
                mixerPasuse.Dispatcher.Invoke(new Action(() =>
                {
                    mixerPasuse.Show();
                }));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        public override void OnMixerReset()
        {
            try
            {
                // The batch timer is stopped and the process notifier cleared before the reset
                // command. The six start-condition alarms are then cleared.
                ProcessTimersModel.BatchtimerStop();
                SystemClass.RealTimeValue.processNotify.Dispose();

                SystemClass.RealTimeValue.MachineAlarm.MixerHostMotorStop = false;
                SystemClass.RealTimeValue.MachineAlarm.MixerTopRamUpNoEnough = false;
                SystemClass.RealTimeValue.MachineAlarm.MixerFeedingDoorNoOpenEnough = false;
                SystemClass.RealTimeValue.MachineAlarm.MixerDischargeDoorNoOPenEnough = false;
                SystemClass.RealTimeValue.MachineAlarm.MixerControlMode = false;
                SystemClass.RealTimeValue.MachineAlarm.HostCallLocal = false;

                // The reset command goes out before the button returns to IDLE and the pause
                // dialog is closed.
                mixerStation.ProcessResetRun();
                MStateProcess = RunningState.IDLE;

                mixerPasuse.Dispatcher.Invoke(new Action(() =>
                {
                    mixerPasuse.Close();
                }));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 密炼机复归完成
        /// </summary>
        private void mixerStation_ProcessResetComplete(string ScaleType)
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("密炼机复归完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.TIP, "process");
                // Only a reset started by a cancel goes on to ProcessEndRun; a plain reset stops
                // here. The flag is cleared first, so it triggers the end only once.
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
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 密炼机交握讯号复归完成
        /// </summary>
        private void mixerStation_MixerResetSignalComplete(string ScaleType)
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("密炼机交握讯号复归完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.TIP, "process");

                // Second link of the cancel chain: the process reset follows the handshake reset.
                if (mixerStation != null)
                {
                    mixerStation.ProcessResetRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 更新当前工艺的状态为已完成
        /// </summary>
        private bool UpdateCurrentProcessComplete()
        {
            bool isOk = false;
            try
            {
                // Every step in Current becomes Complete. The result is true whenever the list has
                // entries, even if none was Current, and false for a null or empty list. The
                // display is refreshed in every case except an exception.
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null
                    && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    WorkOrderProcessNotify wModel = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == (int)ProcessStateEnum.Current).FirstOrDefault();
                    if (wModel != null)
                    {
                        SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == (int)ProcessStateEnum.Current).ToList().ForEach(pss =>
                        {
                            pss.ProcessState = (int)ProcessStateEnum.Complete;
                        });
                    }
                    isOk = true;
                }
                else
                {
                    isOk = false;
                }

                SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
            }
            catch (Exception ex)
            {
                isOk = false;
                Log.GetIns().WriteErrorLog(ex);
            }
            return isOk;
        }

        /// <summary>
        /// 当前工艺是否结束
        /// </summary>
        private bool CurrentProcessIsEnd()
        {
            bool isEnd = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null
                  && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    // The process is over when the list has entries and none is Ready or Current.
                    // For example, states Complete, Complete give true; Complete, Ready give
                    // false. A null or empty list gives false.
                    if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == (int)ProcessStateEnum.Ready || ps.ProcessState == (int)ProcessStateEnum.Current) != null)
                    {
                        if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == (int)ProcessStateEnum.Ready || ps.ProcessState == (int)ProcessStateEnum.Current).Count() == 0)
                        {
                            isEnd = true;
                        }
                        else
                        {
                            isEnd = false;
                        }
                    }
                    else
                    {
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
                Log.GetIns().WriteErrorLog(ex);
            }
            return isEnd;
        }

        /// <summary>
        /// 更新当前工艺状态和判断是否有下一个工艺步序
        /// </summary>
        private bool UpdateCurrentProcessStep()
        {
            bool isOk = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null
                  && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    // The first Ready step in list order becomes Current. Its fields are copied
                    // into CurrentProcess, where the handlers read Type, StepNo, ConfigCode and
                    // the execute mode.
                    WorkOrderProcessNotify wModel = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == (int)ProcessStateEnum.Ready).FirstOrDefault();
                    if (wModel != null)
                    {
                        wModel.ProcessState = (int)ProcessStateEnum.Current;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Condition = wModel.Condition;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ConfigCode = wModel.ConfigCode;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.DownTime = wModel.DownTime;
                        // Numeric settings are converted through their text form into decimal; for
                        // example, 45.5 becomes "45.5" and then 45.5m.
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.MixingTime = decimal.Parse(Double.Parse(wModel.MixingTime.ToString()).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Pressure = decimal.Parse(Double.Parse(wModel.Pressure.ToString()).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = wModel.processExecute;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage = wModel.ProcessMassage;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessState = wModel.ProcessState;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.SN = wModel.SN;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Speed = decimal.Parse(Double.Parse(wModel.Speed.ToString()).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Sort = wModel.Sort;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo = wModel.StepNo;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Temperature = decimal.Parse(Double.Parse(wModel.Temperature.ToString()).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.TippingBucketTime = wModel.TippingBucketTime;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Type = wModel.Type;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.UpTime = wModel.UpTime;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.WorkOrderNo = wModel.WorkOrderNo;

                        // The timers are checked after CurrentProcess.Type has been set, because
                        // MixerTotalTimersJudge reads it.
                        MixerTotalTimersJudge();

                        // The subclass hook receives the new step's work order, the process batch
                        // and the current work order's BU_Code.
                        ProcessMixerChange(wModel.WorkOrderNo, SystemClass.RealTimeValue.processNotify.CurrentBatch, CurrentWorkOrder.BU_Code);

                        isOk = true;
                    }
                    else
                    {
                        // With no Ready step the result is false, so callers write nothing to the
                        // mixer.
                        isOk = false;
                    }
                }
                else
                {
                    isOk = false;
                }

                SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
            }
            catch (Exception ex)
            {
                isOk = false;
                Log.GetIns().WriteErrorLog(ex);
            }
            return isOk;
        }

        /// <summary>
        /// Empty extension point, called each time a new step becomes current.
        /// </summary>
        protected virtual void ProcessMixerChange(string WorkOrderNo, int Batch, string BU_Code)
        {
        }

        /// <summary>
        /// 继续或取消步序后切换处理
        /// </summary>
        private void UpdateProcessStateAndNextProcess()
        {
            try
            {
                // The current step is closed first, so CurrentProcessIsEnd sees it as Complete.
                // Then the process either ends through the mixer, or the next Ready step is
                // written.
                UpdateCurrentProcessComplete();

                if (CurrentProcessIsEnd())
                {
                    // The subclass hook runs before the end command is sent.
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
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Empty extension point, called before the mixer is told that the batch's steps are over.
        /// </summary>
        protected virtual void ProcessMixerEnd(string WorkOrderNo, int Batch)
        {
        }

        /// <summary>
        /// 当前工单批次的工艺步序都走完可以继续下一个批次
        /// </summary>
        private void MixerProcessEnd()
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("密炼机当前批次所有工艺完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.TIP, "process");

                // Records the completed process batch and increments the work order's processed
                // batch count. It also writes the finished batch number; a failure there is logged
                // and the batch loop continues.
                if (listWorkOrders.Count > 0)
                {
                    try
                    {
                        WorkOrderCompletionModel completion = new WorkOrderCompletionModel();
                        completion.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                        completion.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                        AddWorkOrderCompletion(completion);

                        // The count is raised here so that the next click in IDLE starts one batch
                        // later.
                        listWorkOrders[0].CurrentProcessBatch += 1;

                        bool isComplete = b_WorkOrder.UpdateWorkOrderFinishBatch(
                            new WorkOrderModel()
                            {
                                FinishBatchNum = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                                WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo
                            }
                        );
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
                    }
                }

                // If batches remain, the process batch is advanced, ClearProcess is called and the
                // next Ready step is written. For example, FinishBatch 5 with CurrentBatch 4
                // continues with batch 5, and CurrentBatch 5 ends the order.
                if (SystemClass.RealTimeValue.processNotify.CurrentBatch < SystemClass.RealTimeValue.processNotify.FinishBatch)
                {
                    SystemClass.RealTimeValue.processNotify.CurrentBatch += 1;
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
                        // The order state follows the same rule as LocalWorkOrderEnd, using the
                        // process notifier's numbers.
                        OnUpdateWorkOrderState(new WorkOrderModel
                        {
                            OrderState = SystemClass.RealTimeValue.processNotify.FinishBatch >= SystemClass.RealTimeValue.processNotify.Batch ? (int)OrderState.强制下达 : (SystemClass.RealTimeValue.processNotify.isComplete ? ((int)OrderState.强制下达) : (int)OrderState.下料中),
                            WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                        });
                    }
                    catch (Exception)
                    {
                    }

                    // The notifier is then disposed, system-ready is turned off and the button
                    // returns to IDLE.
                    SystemClass.RealTimeValue.processNotify.Dispose();

                    OnSystemReadyOFF();

                    MStateProcess = RunningState.IDLE;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 读取工艺参数上传PLC实际值
        /// </summary>
        private void mixerStation_UpLoadReadValueComplete(ProcessParameters processParameters)
        {
            try
            {
                // The actual values are recorded first, then ProcessRunComplete decides the next
                // action. Every step continues from this handler after it has started.
                OnMixerProcessCompleteParameter(processParameters);
                arrLogLines = new ArrayList();
                arrLogLines.Add("工单号：" + processParameters.WorkOrderNo);
                arrLogLines.Add("批次：" + processParameters.Batch);
                arrLogLines.Add("歩序：" + processParameters.Type);
                arrLogLines.Add("时间：" + processParameters.Time);
                arrLogLines.Add("功率：" + processParameters.Power);
                arrLogLines.Add("压力：" + processParameters.Pressure);
                arrLogLines.Add("速度：" + processParameters.Speed);
                arrLogLines.Add("温度：" + processParameters.Temperature);
                arrLogLines.Add("电流：" + processParameters.Current);
                Log.GetIns().WriteReadmeLog(arrLogLines, Common.Log.LogType.TIP, "Parameters");

                ProcessRunComplete();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void AddProcessDataCollectionRealTime()
        {
            try
            {
                List<ProcessDataCollectionModel> list = new List<ProcessDataCollectionModel>();

                // A task that never ends polls every 10 seconds and collects process data while
                // runningStateProcess is RUNNING. An exception in one pass is logged and the loop
                // continues.
                Task t = new Task(() =>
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
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
                            }
                            Thread.Sleep(10000);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
                    }
                });
                // A new task starts each time OnChildConstructors runs, and nothing in this class
                // stops it.
                t.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void FirstFeedingStartJudge()
        {
            try
            {
                // The batch timer starts once per batch, at the first discharge whose current step
                // ConfigCode is IN1 or IN0. MixerDischargingComplete clears the flag at a Type 10
                // step.
                if (!SystemClass.RealTimeValue.processNotify.isFirstFeedingStart)
                {
                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.ConfigCode == "IN1" || SystemClass.RealTimeValue.processNotify.CurrentProcess.ConfigCode == "IN0")
                    {
                        SystemClass.RealTimeValue.processNotify.isFirstFeedingStart = true;
                        ProcessTimersModel.BatchtimerStart();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void MixerDischargingComplete()
        {
            try
            {
                // A Type 10 step clears the first-feeding flag and stops the batch timer, so the
                // next batch can start it again.
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 10)
                {
                    SystemClass.RealTimeValue.processNotify.isFirstFeedingStart = false;
                    ProcessTimersModel.BatchtimerStop();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void MixerTotalTimersJudge()
        {
            try
            {
                // The mixed timer starts at the first step of Type 4, 5 or 6, and later steps of
                // those types do not restart it. A Type 10 step stops it and clears the flag.
                if (!SystemClass.RealTimeValue.processNotify.isFirstPressStart)
                {
                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 4 || SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 5 || SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 6)
                    {
                        SystemClass.RealTimeValue.processNotify.isFirstPressStart = true;
                        ProcessTimersModel.MixedtimerStart();
                    }
                }

                // This check runs on every step change, independently of the start check above.
                if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 10)
                {
                    SystemClass.RealTimeValue.processNotify.isFirstPressStart = false;
                    ProcessTimersModel.MixedtimerStop();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        #endregion 操作按钮

        #region 工艺数据记录

        /// <summary>
        /// 工艺开始参数
        /// </summary>
        protected void OnMixerProcessStartParameter()
        {
            try
            {
                // Builds nine records for the step being started, all keyed by work order, process
                // batch, step Type and SN: the start time plus eight setting values.
                List<ProcessTypeRecordModel> listProcessRecordModels = new List<ProcessTypeRecordModel>();
                ProcessTypeRecordModel processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "ProcessTime";
                processTypeRecordModel.AttributeID = "Start";
                processTypeRecordModel.AttributeName = "工艺开始时间";

                // DateTime.Now.ToString formats the timestamp in the current culture.
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Time";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "时间";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.MixingTime.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Speed";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "转速";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.Speed.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Pressure";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "压力";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.Pressure.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Temperature";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "温度";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.Temperature.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Condition";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "完成条件";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.Condition.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "TippingBucketTime";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "翻斗次数";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.TippingBucketTime.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "DownTime";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "下降时间";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.DownTime.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "UpTime";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "上升时间";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.UpTime.ToString();
                listProcessRecordModels.Add(processTypeRecordModel);

                // The records are written in the background, and then the process data is
                // collected once.
                AddProcessTypeRecord(listProcessRecordModels);

                AddProcessDataCollection();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 工艺完成参数
        /// </summary>
        protected void OnMixerProcessCompleteParameter(ProcessParameters processParameters)
        {
            try
            {
                // The keys come from the values passed in by the read-back event rather than from
                // the notifier.
                List<ProcessTypeRecordModel> listProcessRecordModels = new List<ProcessTypeRecordModel>();

                ProcessTypeRecordModel processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;

                // Types 1 to 3 get a Complete time, and all other types an End time. There are
                // eight records in all.
                switch (processParameters.Type)
                {
                    case 1:
                    case 2:
                    case 3:
                        processTypeRecordModel.AttributeGroup = "ProcessTime";
                        processTypeRecordModel.AttributeID = "Complete";
                        processTypeRecordModel.AttributeName = "工艺完成时间";
                        break;

                    default:
                        processTypeRecordModel.AttributeGroup = "ProcessTime";
                        processTypeRecordModel.AttributeID = "End";
                        processTypeRecordModel.AttributeName = "工艺结束时间";
                        break;
                }
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Time";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "时间";
                processTypeRecordModel.AttributeValue = processParameters.Time.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Speed";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "转速";
                processTypeRecordModel.AttributeValue = processParameters.Speed.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Pressure";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "压力";
                processTypeRecordModel.AttributeValue = processParameters.Pressure.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Temperature";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "温度";
                processTypeRecordModel.AttributeValue = processParameters.Temperature.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Condition";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "完成条件";
                processTypeRecordModel.AttributeValue = processParameters.Condition.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Current";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "电流";
                processTypeRecordModel.AttributeValue = processParameters.Current.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Power";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "功率";
                processTypeRecordModel.AttributeValue = processParameters.Power.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                AddProcessTypeRecord(listProcessRecordModels);

                AddProcessDataCollection();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 排料开始时间
        /// </summary>
        protected void OnMixerDischargingStartTime()
        {
            try
            {
                // A single record marks the discharge start for the current process step.
                List<ProcessTypeRecordModel> listProcessRecordModels = new List<ProcessTypeRecordModel>();
                ProcessTypeRecordModel processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "DischargingTime";
                processTypeRecordModel.AttributeID = "Start";
                processTypeRecordModel.AttributeName = "排料开始时间";
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                AddProcessTypeRecord(listProcessRecordModels);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 排料结束时间
        /// </summary>
        protected void OnMixerDischargingEndTime()
        {
            try
            {
                // Two records are written, discharge end and step end, each stamped with its own
                // DateTime.Now call.
                List<ProcessTypeRecordModel> listProcessRecordModels = new List<ProcessTypeRecordModel>();
                ProcessTypeRecordModel processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "DischargingTime";
                processTypeRecordModel.AttributeID = "End";
                processTypeRecordModel.AttributeName = "排料结束时间";
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "ProcessTime";
                processTypeRecordModel.AttributeID = "End";
                processTypeRecordModel.AttributeName = "工艺结束时间";
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();

                listProcessRecordModels.Add(processTypeRecordModel);

                AddProcessTypeRecord(listProcessRecordModels);

                AddProcessDataCollection();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 写入工艺记录表
        /// </summary>
        /// <param name="ListProcessTypeRecordModels">工艺详情</param>
        protected void AddProcessTypeRecord(List<ProcessTypeRecordModel> ListProcessTypeRecordModels)
        {
            try
            {
                // The database write runs on a BackgroundWorker thread, so the caller is not
                // blocked. An error there is logged inside the worker and never reaches the
                // caller.
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += (send, args) =>
                    {
                        try
                        {
                            b_Process.AddProcessTypeRecord(ListProcessTypeRecordModels, false);
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
                        }
                    };
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 删除可能是PLC交握讯号还原时的脏数据
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Batch"></param>
        protected void DeletePossibleProcessRemains(string WorkOrderNo, int Batch)
        {
            try
            {
                // The delete runs in the background the same way. btnProcess_Click does not wait
                // for it before the first step is written.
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
                            Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Error);
                        }
                    };
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        protected override void OnUpdateWorkOrderState(WorkOrderModel workOrderModel)
        {
            // Passes the state straight to the base class.
            base.OnUpdateWorkOrderState(workOrderModel);
        }

        #endregion 工艺数据记录

        public override void ManualBarcode_DataReceived(String data)
        {
            try
            {
                // Scanned text is forwarded to the rubber scale when it exists. Errors are shown
                // in a message box instead of being logged.
                if (rubberScale != null)
                    rubberScale.ManualBarcode_DataReceived(data);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
