/*
 * Draws a WPF mixer-station control that adds a process button and a step-by-step mixer process to
 * the weighing flow of the base SSRMachine control. The base-class hooks it overrides handle the
 * first entry of listWorkOrders: OnPLCRunning, OnGetWorkOrder and the discharge-complete
 * callbacks. They start main-material and rubber weighing and decide when PC Ready goes off.
 * MixerStation events drive the mixer steps in a chain: WriteProcess, then ProcessWriteComplete,
 * then ProcessStartRun, then ProcessStartComplete, which either moves to the next step or calls
 * ProcessEndRun, and ProcessEndComplete then finishes the batch. Step progress lives in the shared
 * SystemClass.RealTimeValue.processNotify, where each step's ProcessState moves from 0 to 10 to
 * 20. A background task samples live mixer values every ten seconds while the process runs, and
 * process records are written on BackgroundWorker threads.
 */
using AutoScale.Model.XML;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.CustomData;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.Scales;
using AutoWeighingSystem.Business.WindowsForm;
using DeviceService.Device;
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
using System.Windows.Threading;
using Log = global::Common.Log;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// SSRMachineProcessControl 控件内容呈现方式
    /// </summary>
    /// <remarks>
    /// <para>密炼机电气控制UI，主料配方大称量控制</para>
    /// </remarks> 
    [TemplatePart(Name = "PART_ButtonProcess", Type = typeof(Button))]
    public class SSRMachineProcessControl : SSRMachine
    {
        #region 变量

        /// <summary>
        /// Scratch list for the readme log. It is replaced by a new ArrayList before every log
        /// write, so entries from different events never pile up in one list.
        /// </summary>
        private System.Collections.ArrayList OIP;

        /// <summary>
        /// 运行状态
        /// </summary>
        public RunningState runningStateProcess = RunningState.Error;

        /// <summary>
        /// Backing store for MStateProcess. It starts as IDLE while runningStateProcess starts as
        /// Error. This lets a later PLC reconnection re-apply IDLE through the setter and turn the
        /// button out of its red Error look.
        /// </summary>
        private RunningState _MStateProcess = RunningState.IDLE;
        /// <summary>
        /// 运行状态标记位
        /// </summary>
        public RunningState MStateProcess
        {
            get { return _MStateProcess; }
            set
            {
                // The field is stored at once on the calling thread, before any UI work. If the
                // template has not been applied yet and btnProcess is null, only this field
                // changes and runningStateProcess keeps its old value.
                _MStateProcess = value;
                if (btnProcess != null)
                {
                    // Dispatcher.Invoke runs the block synchronously on the button's UI thread, so
                    // the setter can be called from any thread. Dependency properties and resource
                    // references can only be set on the thread that owns the control.
                    btnProcess.Dispatcher.Invoke(new Action(() =>
                    {
                        // Each case first points the button content at a resource key, which
                        // replaces any earlier content binding. It then sets the title, colours
                        // and enabled flag. A value with no case, such as Error, leaves the
                        // visuals and runningStateProcess unchanged.
                        switch (value)
                        {
                            // IDLE and Pause share the orange background (230,146,4) but use white
                            // and black text. RUNNING and MANUAL share the green background
                            // (102,204,0) but use black and white text. Every shown state enables
                            // the button.
                            case RunningState.IDLE:
                                btnProcess.SetResourceReference(Button.ContentProperty, "W0504");
                                TitleNameProcess = "IDLE";
                                b_ColorProcess = new SolidColorBrush(Color.FromRgb(230, 146, 4));
                                f_ColorProcess = new SolidColorBrush(Colors.White);
                                btnEnableProcess = true;
                                // runningStateProcess is written last and only on the UI thread.
                                // The click handler and the background collector read it, so they
                                // see the new state only after the visuals have been updated.
                                runningStateProcess = RunningState.IDLE;
                                break;
                            case RunningState.Ready:
                                btnProcess.SetResourceReference(Button.ContentProperty, "W0505");
                                TitleNameProcess = "READY";
                                b_ColorProcess = new SolidColorBrush(Color.FromRgb(0, 51, 153));
                                f_ColorProcess = new SolidColorBrush(Colors.White);
                                btnEnableProcess = true;
                                runningStateProcess = RunningState.Ready;
                                break;
                            case RunningState.RUNNING:
                                btnProcess.SetResourceReference(Button.ContentProperty, "W0506");
                                TitleNameProcess = "RUNNING";
                                b_ColorProcess = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                                f_ColorProcess = new SolidColorBrush(Colors.Black);
                                btnEnableProcess = true;
                                runningStateProcess = RunningState.RUNNING;
                                break;
                            case RunningState.Pause:
                                btnProcess.SetResourceReference(Button.ContentProperty, "W0507");
                                TitleNameProcess = "PAUSE";
                                b_ColorProcess = new SolidColorBrush(Color.FromRgb(230, 146, 4));
                                f_ColorProcess = new SolidColorBrush(Colors.Black);
                                btnEnableProcess = true;
                                runningStateProcess = RunningState.Pause;
                                break;
                            case RunningState.MANUAL:
                                btnProcess.SetResourceReference(Button.ContentProperty, "W0509");
                                TitleNameProcess = "MANUAL";
                                b_ColorProcess = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                                f_ColorProcess = new SolidColorBrush(Colors.White);
                                btnEnableProcess = true;
                                runningStateProcess = RunningState.MANUAL;
                                break;
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// 工艺按钮
        /// </summary>
        private Button btnProcess;
        /// <summary>
        /// 密炼机的控制
        /// </summary>
        protected AutoWeighingSystem.Business.Scales.MixerStation mixerStation;
        /// <summary>
        /// 密炼机暂停
        /// </summary>
        private AutoWeighingSystem.Business.WindowsForm.MixerPause mixerPasuse;
        /// <summary>
        /// 远端叫料
        /// </summary>
        private AutomaticScaleRemote CallRemote;
        /// <summary>
        /// 密炼机动态曲线
        /// </summary>
        private MixerChart mc;
        /// <summary>
        /// 胶料是否做大称量排料
        /// </summary>
        private bool isMixerPasuse = false;
        #endregion

        #region 依赖属性

        /// <summary>
        /// TitleName 依赖属性
        /// </summary>
        public static readonly DependencyProperty xTitleNameProcess =
            DependencyProperty.Register("TitleNameProcess", typeof(string), typeof(SSRMachineProcessControl),
            new PropertyMetadata("IDEL", (p, args) =>
            {
                // Change callback that writes the new value back to the same property. WPF does
                // not raise a change for an equal value, so the write-back ends without calling
                // the callback again. The default title text is the literal given here.
                SSRMachineProcessControl target = (SSRMachineProcessControl)p;
                target.TitleNameProcess = (string)args.NewValue;
            }));
        /// <summary>
        /// b_Color 依赖属性
        /// </summary>
        public static readonly DependencyProperty xb_ColorProcess =
            DependencyProperty.Register("b_ColorProcess", typeof(Brush), typeof(SSRMachineProcessControl),
            new PropertyMetadata(
                new SolidColorBrush(Color.FromRgb(230, 146, 4))
            , (p, args) =>
            {
                // Same write-back pattern for the background brush. Its default is the orange that
                // the IDLE state uses, so the look matches before any state is applied.
                SSRMachineProcessControl target = (SSRMachineProcessControl)p;
                target.b_ColorProcess = (Brush)args.NewValue;
            }));
        /// <summary>
        /// f_Color 依赖属性
        /// </summary>
        public static readonly DependencyProperty xf_ColorProcess =
            DependencyProperty.Register("f_ColorProcess", typeof(Brush), typeof(SSRMachineProcessControl),
            new PropertyMetadata(
                new SolidColorBrush(Colors.White)
            , (p, args) =>
            {
                // Same write-back pattern for the text brush, with white as the default.
                SSRMachineProcessControl target = (SSRMachineProcessControl)p;
                target.f_ColorProcess = (Brush)args.NewValue;
            }));
        /// <summary>
        /// btnEnable 依赖属性
        /// </summary>
        public static readonly DependencyProperty xbtnEnableProcess =
            DependencyProperty.Register("btnEnableProcess", typeof(bool), typeof(SSRMachineProcessControl),
            new PropertyMetadata(true, (p, args) =>
            {
                // Same write-back pattern for the enabled flag. The default is true, but
                // OnChildConstructors sets it to false so the button starts disabled until the PLC
                // connects.
                SSRMachineProcessControl target = (SSRMachineProcessControl)p;
                target.btnEnableProcess = (bool)args.NewValue;
            }));
        /// <summary>
        /// btnFontSize 依赖属性
        /// </summary>
        public static readonly DependencyProperty xbtnFontSizeProcess =
            DependencyProperty.Register("btnFontSizeProcess", typeof(double), typeof(SSRMachineProcessControl),
            new PropertyMetadata(12.0, (p, args) =>
            {
                // Same write-back pattern for the font size. The default of 12.0 holds only until
                // OnRenderSizeChanged first computes a size from the control's height.
                SSRMachineProcessControl target = (SSRMachineProcessControl)p;
                target.btnFontSizeProcess = (double)args.NewValue;
            }));

        /// <summary>
        ///  设置标题
        /// </summary>
        public string TitleNameProcess
        {
            // CLR wrappers read and write through GetValue and SetValue, so the bindings made in
            // OnApplyTemplate see every change. Like any DependencyObject access, they must run on
            // the control's UI thread, which is why the state changes go through
            // Dispatcher.Invoke.
            get { return (string)GetValue(xTitleNameProcess); }
            set { SetValue(xTitleNameProcess, value); }
        }
        /// <summary>
        /// 设置标题背景色
        /// </summary>
        public Brush b_ColorProcess
        {
            // Bound to the button background in OnApplyTemplate. Assigning a new SolidColorBrush
            // replaces the brush, which updates the button through that binding.
            get { return (Brush)GetValue(xb_ColorProcess); }
            set { SetValue(xb_ColorProcess, value); }
        }
        /// <summary>
        /// 设置标题字体颜色
        /// </summary>
        public Brush f_ColorProcess
        {
            get { return (Brush)GetValue(xf_ColorProcess); }
            set { SetValue(xf_ColorProcess, value); }
        }
        /// <summary>
        /// 按钮是否可以点击
        /// </summary>
        public bool btnEnableProcess
        {
            // Bound to Button.IsEnabled. It is false during the Error state, so clicks are
            // impossible while the mixer PLC is disconnected.
            get { return (bool)GetValue(xbtnEnableProcess); }
            set { SetValue(xbtnEnableProcess, value); }
        }
        /// <summary>
        /// 按钮字体大小
        /// </summary>
        public double btnFontSizeProcess
        {
            // Bound to Button.FontSize and recomputed from the render height whenever the control
            // is resized.
            get { return (double)GetValue(xbtnFontSizeProcess); }
            set { SetValue(xbtnFontSizeProcess, value); }
        }
        #endregion

        #region 构造函数

        static SSRMachineProcessControl()
        {
            // Overriding DefaultStyleKey makes WPF look up a theme style keyed by this type. That
            // style must supply a template containing the PART_ButtonProcess button.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SSRMachineProcessControl), new FrameworkPropertyMetadata(typeof(SSRMachineProcessControl)));
        }

        /// <summary>
        /// 加载控件
        /// </summary>
        /// <remarks>
        /// <para>设置按钮的状态、按钮标题、按钮背景色和按钮文本，完成与XAML的绑定及导航事件</para>
        /// </remarks>
        public override void OnApplyTemplate()
        {
            // The base template parts are wired first, then this class looks up its own button in
            // the same applied template.
            base.OnApplyTemplate();
            try
            {
                // GetTemplateChild returns null when the template has no part of that name, and
                // then nothing is wired. A part of another type makes the cast throw, and the
                // catch below logs the error.
                btnProcess = (Button)this.GetTemplateChild("PART_ButtonProcess");
                if (btnProcess != null)
                {
                    btnProcess.Click += new RoutedEventHandler(btnProcess_Click);
                    // Each binding sets Source to this control, so the button follows the
                    // control's own properties whatever its DataContext is.
                    btnProcess.SetBinding(Button.ContentProperty, new Binding("TitleNameProcess") { Source = this });
                    btnProcess.SetBinding(Button.BackgroundProperty, new Binding("b_ColorProcess") { Source = this });
                    btnProcess.SetBinding(Button.ForegroundProperty, new Binding("f_ColorProcess") { Source = this });
                    btnProcess.SetBinding(Button.IsEnabledProperty, new Binding("btnEnableProcess") { Source = this });
                    btnProcess.SetBinding(Button.FontSizeProperty, new Binding("btnFontSizeProcess") { Source = this });

                    // This resource reference replaces the Content binding set just above. Until
                    // MStateProcess applies another key, the caption comes from this resource,
                    // which is the same key the PLC-disconnect handler uses for the Error look.
                    btnProcess.SetResourceReference(Button.ContentProperty, "W0514");
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        #endregion

        #region 响应事件

        /// <summary>
        /// 在窗体发生大小更改时发生
        /// </summary>
        /// <param name="sizeInfo"></param>
        /// <remarks>
        /// <para>更改控件的按钮字体大小</para>
        /// </remarks>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // The base resize handling runs first. The font update below is logged rather than
            // thrown if it fails.
            base.OnRenderSizeChanged(sizeInfo);
            try
            {
                double wid = sizeInfo.NewSize.Width;
                double hei = sizeInfo.NewSize.Height;
                // Zero or negative sizes, as during layout of a collapsed control, are skipped.
                // Otherwise the font is 40% of the height, so a height of 50 gives a font size of
                // 20.
                if (wid <= 0 || hei <= 0) return;
                //btn字体大小
                btnFontSizeProcess = hei / 2.5;
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        #endregion

        /// <summary>
        /// 初始化PLC及指令实例化之前的构造
        /// </summary>
        /// <param name="deviceService"></param>
        /// <remarks>
        /// <para>子类构造函数</para>
        /// </remarks>
        protected override void OnChildConstructors(DeviceService.Device.DeviceService deviceService)
        {
            // Base setup runs before this class creates its pause dialog, remote-call window,
            // chart window and mixer station.
            base.OnChildConstructors(deviceService);

            #region  主界面工艺控制初始化
            //密炼机暂停实例化及初始化
            mixerPasuse = new MixerPause();
            // The pause dialog reports the operator's choice through these three handlers. Each
            // returns false when the mixer is not in process control mode.
            mixerPasuse.ProcessContinue += mixerPasuse_ProcessContinue;
            mixerPasuse.ProcessSkip += mixerPasuse_ProcessSkip;
            mixerPasuse.ProcessCancel += mixerPasuse_ProcessCancel;
            // Setting Owner to the main window keeps these tool windows above it and minimises
            // them with it.
            mixerPasuse.Owner = Application.Current.MainWindow;
            //远端叫料
            CallRemote = new AutomaticScaleRemote();
            CallRemote.Owner = Application.Current.MainWindow;
            //密炼机动态曲线
            mc = new MixerChart();
            mc.Owner = Application.Current.MainWindow;




            //混炼机实例化异步排料完成代码片
            mixerStation = new AutoWeighingSystem.Business.Scales.MixerStation();
            // Every MixerStation completion handler is attached before any call to the station is
            // made. The process chain depends on these callbacks arriving: write, then start, then
            // the next step or end, and reset then end for a cancel.
            mixerStation.PLCStateComplete += new AutoWeighingSystem.Business.Scales.MixerStation.MixerStationEventArgs(mixerStation_PLCStateComplete);
            mixerStation.ProcessStartComplete += new AutoWeighingSystem.Business.Scales.MixerStation.ScaleEventArgs(mixerStation_ProcessStartComplete);
            mixerStation.ProcessResetComplete += new AutoWeighingSystem.Business.Scales.MixerStation.ScaleEventArgs(mixerStation_ProcessResetComplete);
            mixerStation.ProcessEndComplete += new AutoWeighingSystem.Business.Scales.MixerStation.ScaleEventArgs(mixerStation_ProcessEndComplete);
            mixerStation.ProcessCancelComplete += new AutoWeighingSystem.Business.Scales.MixerStation.ScaleEventArgs(mixerStation_ProcessCancelComplete);
            mixerStation.ProcessContinueComplete += new AutoWeighingSystem.Business.Scales.MixerStation.ScaleEventArgs(mixerStation_ProcessContinueComplete);
            mixerStation.ProcessWriteComplete += new AutoWeighingSystem.Business.Scales.MixerStation.ScaleEventArgs(mixerStation_ProcessWriteComplete);
            mixerStation.ProcessPauseComplete += new AutoWeighingSystem.Business.Scales.MixerStation.ScaleEventArgs(mixerStation_ProcessPauseComplete);
            mixerStation.MixerResetSignalComplete += new Scales.MixerStation.ScaleEventArgs(mixerStation_MixerResetSignalComplete);
            mixerStation.UpLoadReadValueComplete += new Scales.MixerStation.ProcessParameterEventArgs(mixerStation_UpLoadReadValueComplete);


            // Starts the endless ten-second sampling task once for this control instance. The task
            // only writes rows while the process state is RUNNING.
            AddProcessDataCollectionRealTime();
            #endregion

            // The initial look is set directly, without going through MStateProcess: a red
            // background, white text and a disabled button. runningStateProcess stays Error until
            // mixerStation_PLCStateComplete reports a connection and re-applies the stored IDLE
            // state.
            btnEnableProcess = false;
            b_ColorProcess = new SolidColorBrush(Color.FromRgb(255, 0, 0));
            f_ColorProcess = new SolidColorBrush(Colors.White);
            runningStateProcess = RunningState.Error;
        }




        /// <summary>
        /// 密炼主料称量PLC运行过程
        /// </summary>
        /// <remarks>
        /// <para>密炼机工业自动化主要流程</para>
        /// </remarks>
        protected override void OnPLCRunning()
        {
            try
            {
                // Only the first queued work order is handled. isMixing records whether main or
                // rubber weighing was started in this pass, and that decides between RUNNING and
                // PC Ready off.
                if (listWorkOrders.Count > 0)
                {
                    bool isMixing = false;
                    //更新主料配方
                    bool update = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                    if (update)
                    {
                        #region 主料称量
                        //主料称量
                        isMixing = true;
                        BatchStartMetering();
                        #endregion
                    }

                    //判断是否有胶料称
                    if (SystemClass.SystemSetting.RubberScaleExist)
                    {
                        #region 胶料称量
                        // The rubber work order is disposed and reloaded from the first order's
                        // number on every pass, so the rubber sections always reflect the database
                        // at this moment.
                        if (listWorkOrders.Count > 0)
                        {
                            //更新胶料配方
                            CurrentRubberWorkOrder.Dispose();
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }
                        //下料Sn为胶料时执行色料称量
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            //是否配方胶料配方，通过是否下料Sn 为胶料配方判断

                            //异步色料称量
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                // Rubber weighing starts only when at least one section is in
                                // DownloadFormula and none is in Discharge. For example, sections
                                // in the states [DownloadFormula, Discharge] do not start weighing
                                // until the pending discharge is gone.
                                isMixing = true;
                                OnRubberMeteringRun();
                            }
                        }
                        #endregion
                    }
                    // When either weighing path started, the state becomes RUNNING and the first
                    // order is written with OrderState 2. Otherwise the state becomes IDLE and PC
                    // Ready is turned off.
                    if (isMixing)
                    {
                        #region 混炼机控制
                        //混炼机控制
                        try
                        {
                            //状态改为运行状态
                            MState = RunningState.RUNNING;
                            // A database error here is logged under the DATABASE log type. It does
                            // not undo the RUNNING state set just before.
                            OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { OrderState = 2, WorkOrderNo = listWorkOrders[0].WorkOrderNo });
                        }
                        catch (Exception ex)
                        {
                            //添加日志文件
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.DATABASE);
                        }
                        #endregion
                    }
                    else
                    {
                        //PC Ready Off
                        MState = RunningState.IDLE;
                        // When nothing could be weighed, the state goes back to IDLE and PC Ready
                        // goes off. The empty-queue branch below turns PC Ready off without
                        // changing MState.
                        OnSystemReadyOFF();
                    }
                }
                else
                {
                    //没有工单时 PC Ready Off
                    OnSystemReadyOFF();
                }
            }
            catch (Exception ex)
            {
                //添加日志文件
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }


        #region 主料

        /// <summary>
        /// 获取当前设备称量工单
        /// </summary>
        /// <param name="strLineNo">当前设备编号（可做多级称量）</param>
        /// <remarks>
        /// <para>，通过工单发老表获取当前设备称量队列。可转发父类</para>
        /// </remarks>
        protected override void OnGetWorkOrder(string[] strLineNo)
        {
            try
            {
                // The base class fills listWorkOrders for the given line numbers. This override
                // then adds the mixer process rows.
                base.OnGetWorkOrder(strLineNo);
                if (listWorkOrders.Count > 0)
                {
                    //增加密炼机工艺的查询
                    DataSet ds = b_Process.GetWorkOrderMixerProcess(listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray());
                    // The process query uses all queued work order numbers, but only the first
                    // table is read and only the first order receives its process list. With no
                    // tables returned, the previous process list of that order is kept.
                    if (ds.Tables.Count > 0)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // After conversion, UpdateWorkProcessDetail rebuilds the shared step
                            // list from this order's process models.
                            listWorkOrders[0].listMixerProcessModels = chMixerProcessModel.ConvertToList(ds.Tables[0]);

                            UpdateWorkProcessDetail();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }


        /// <summary>
        /// 获取或更新密炼机工艺详情
        /// </summary>
        protected override void UpdateWorkProcessDetail()
        {
            try
            {
                // Reads listWorkOrders[0] without checking the count. An empty list throws here,
                // and the catch only logs it, leaving the shared step list unchanged.
                if (listWorkOrders[0].listMixerProcessModels != null)
                {

                    // Looks up the translation group by name. When it is missing, each step's
                    // ProcessMassage keeps the notify object's default value.
                    WordCodeGroupModel wordCodeGroupModel = SystemClass.LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();


                    // Replaces the shared step list, so any states of earlier steps are lost.
                    // btnProcess_Click calls this when starting from IDLE, which restarts every
                    // step from state 0.
                    SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails = new List<WorkOrderProcessNotify>();

                    foreach (MixerProcessModel processModel in listWorkOrders[0].listMixerProcessModels)
                    {
                        WorkOrderProcessNotify workOrderProcessNotify = new WorkOrderProcessNotify();
                        workOrderProcessNotify.Condition = processModel.Condition;
                        workOrderProcessNotify.ConfigCode = processModel.ConfigCode;
                        workOrderProcessNotify.DownTime = processModel.DownTime;
                        workOrderProcessNotify.MixingTime = processModel.MixingTime;
                        workOrderProcessNotify.Pressure = processModel.Pressure;
                        // Every step starts with ProcessContinue. The pause dialog can later
                        // change the current step to ProcessSkip or ProcessCancel.
                        workOrderProcessNotify.processExecute = ProcessExecute.ProcessContinue;
                        //多语言获取
                        if (wordCodeGroupModel != null)
                        {
                            // WordCode is a comma-separated list of control names. The texts whose
                            // ControlName is in that list and whose language matches the current
                            // UI culture are joined with slashes. For WordCode "A,B" with both
                            // entries present, the result is "textA/textB", in the order of
                            // ListWordCodeModels.
                            workOrderProcessNotify.ProcessMassage = string.Join("/", wordCodeGroupModel.ListWordCodeModels.Where(code => processModel.WordCode.Split(',').Contains(code.ControlName) && code.LanguageCode == Thread.CurrentThread.CurrentUICulture.Name).Select(code => code.LanguageText));
                        }

                        // State 0 marks a step as not started. UpdateCurrentProcessStep promotes
                        // the first state-0 step to 10, and UpdateCurrentProcessComplete moves all
                        // state-10 steps to 20.
                        workOrderProcessNotify.ProcessState = 0;
                        workOrderProcessNotify.SN = processModel.SN;
                        workOrderProcessNotify.Speed = processModel.Speed;
                        workOrderProcessNotify.StepNo = processModel.StepNo;
                        workOrderProcessNotify.Temperature = processModel.Temperature;
                        workOrderProcessNotify.TippingBucketTime = processModel.TippingBucketTime;
                        workOrderProcessNotify.Type = processModel.Type;
                        workOrderProcessNotify.UpTime = processModel.UpTime;
                        workOrderProcessNotify.WorkOrderNo = processModel.WorkOrderNo;
                        // Steps are appended in the order of listMixerProcessModels. That order is
                        // the execution order, because each next step is the first one still in
                        // state 0.
                        SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Add(workOrderProcessNotify);
                    }
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        #region 主料称量

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <remarks>
        /// <para>PC Ready/IDLE，以及Pause/运行的逻辑控制</para>
        /// </remarks>
        protected override void OnBtnStartClick()
        {
            try
            {
                // Switches on the base class runningState, not on runningStateProcess, so this
                // button controls weighing readiness and pause, separate from the mixer process
                // button.
                switch (runningState)
                {
                    case RunningState.IDLE:
                        #region IDLE
                        // A liquid pressure shortage alarm blocks starting. It returns without
                        // logging or feedback.
                        if (SystemClass.RealTimeValue.MachineAlarm.LiquidStressShortage) return;
                        // Orders are fetched again only while the mixer process is idle. PC Ready
                        // turns on only if at least one order was found; otherwise nothing
                        // changes.
                        if (runningStateProcess == RunningState.IDLE)
                        {
                            //获取当前设备生产工单
                            listWorkOrders.Clear();
                            OnGetWorkOrder(strLineNo);
                            if (listWorkOrders.Count > 0)
                            {
                                //PC Ready on
                                OnSystemReadyON();
                            }
                        }
                        #endregion
                        break;
                    case RunningState.Ready:
                        #region Ready
                        // In Ready, a click sets MState to IDLE and runs the system reset, which
                        // also clears the process notify through OnSystemReset.
                        MState = RunningState.IDLE;
                        SystemReset();
                        #endregion
                        break;
                    case RunningState.RUNNING:
                        //暂停
                        OnPauseON();
                        break;
                    case RunningState.Pause:
                        //取消暂停
                        OnPauseOFF();
                        break;
                    // A click in the Error state does nothing, and no other state falls through to
                    // it.
                    case RunningState.Error:
                        break;
                }
            }
            catch (Exception ex)
            {
                //添加日志文件
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        #endregion

        #region 密炼机回呼方式

        /// <summary>
        /// 远端叫主料
        /// </summary>
        /// <remarks>
        /// <para>远端叫料 增加胶料条码扫描，更新胶批次准备执行</para>
        /// </remarks>
        private void ProcessCallHost()
        {
            try
            {
                //主料计量远端
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    //添加在主料致能有效，且远端选择上料
                    if (strLineNo.Length > 0)
                    {
                        // FeedingSelectQueue holds at most one entry per line number, and only the
                        // first configured line is used. The discharge judgement runs only when a
                        // new entry is added, so repeated remote calls while one is pending do
                        // nothing.
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            // Called when a type 2 or type 3 step starts with ProcessContinue and
                            // the main scale is in remote mode. The queued entry is what
                            // MeteringCompleteDischargeJudge looks for.
                            FeedingSelectQueue.Add(new CallSelectModel()
                            {
                                LineNo = strLineNo[0]
                            });
                            //主料排料判断
                            MeteringCompleteDischargeJudge();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 远端叫中间桶胶料排料
        /// </summary>
        private void ProcessCallRubber()
        {
            try
            {
                //主料计量远端
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    //添加在主料致能有效，且远端选择上料
                    if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                    {
                        // "Rubber" is a fixed key, so at most one rubber call can be queued.
                        // OnRubberDischargeRun reads the queue, and
                        // OnRubberMiddleDischargeComplete or the manual-complete path clears it.
                        RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                        OnRubberDischargeRun();
                    }
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        #endregion

        #region 本地叫主料（主料）

        /// <summary>
        /// 主料计量排料判断
        /// </summary>
        /// <remarks>使用者，主料大称重模块，主料称量PLC远端运行模块</remarks>
        protected override void MeteringCompleteDischargeJudge()
        {
            // Kept only as a hook. It calls the base judgement unchanged, which is used from both
            // ProcessCallHost and the remote metering flow.
            base.MeteringCompleteDischargeJudge();
        }

        /// <summary>
        /// 主料排料
        /// </summary>
        /// <param name="Step"></param>
        /// <remarks>使用者，主料大称质量模块</remarks>
        protected override void MainSacleDischarge(int Step)
        {
            // Pass-through to the base discharge for the step chosen by DischargeJudge.
            base.MainSacleDischarge(Step);
        }

        #endregion

        #region 本地叫胶料（主料）
        /// <summary>
        /// 叫胶料
        /// </summary>
        protected override void OnCallA()
        {
            // The base handling runs first. The local-call logic below acts only when the mixer is
            // not in process control mode and the main scale is set to local.
            base.OnCallA();

            try
            {
                //主料计量本地
                if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    //添加在主料致能有效，且本地选择上料
                    if (strLineNo.Length > 0)
                    {
                        // The same queue-per-line rule as the remote call applies, so a second
                        // local call for the same line is ignored until the queue is cleared.
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            //是否符合主料排料条件
                            int Step = 0;
                            // DischargeJudge decides both whether discharge is allowed and which
                            // step to discharge. Nothing is queued when it returns false.
                            if (DischargeJudge(out Step))
                            {
                                //符合排料条件判断
                                AutoScaleStep = Step;
                                // The step is stored in AutoScaleStep before the line is queued
                                // and before discharge starts, so the base discharge sees the
                                // chosen step.
                                FeedingSelectQueue.Add(new CallSelectModel()
                                {
                                    LineNo = strLineNo[0]
                                });
                                //主料排料
                                MainSacleDischarge(AutoScaleStep);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //添加日志文件
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 排料完成后(大称量全部以密炼机为基准)
        /// </summary>
        /// <remarks>使用场景，本地排料模式下排料完成时调用</remarks>
        protected override void OnALLScaleDischargeComplete()
        {
            try
            {
                // Called in local discharge mode. Unlike the remote version, it records neither
                // the discharge end time nor a completion record.
                OIP = new System.Collections.ArrayList();
                OIP.Add("本地排料完成");
                Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN);

                decimal MaterialWeight = 0;

                // ScaleComplete stays true only if every AutoDischarge scale formula has all of
                // its sections in DischargeComplete. The loop stops at the first scale that still
                // has a section in another state.
                bool ScaleComplete = true;
                foreach (ScaleFormulaModel model in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (model.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                    {
                        ScaleComplete = false;
                        break;
                    }

                    foreach (SectionFormulaModel sms in model.listSectionFormulas)
                    {
                        MaterialWeight += sms.listFormulaDetails.Sum(av => av.ActualValue);
                    }
                }

                // The steps below run only when every automatic scale has finished discharging. A
                // partly finished batch changes nothing here except the remote step advance at the
                // end.
                if (ScaleComplete)
                {
                    //整体称量完成，更新更完成批次
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            try
                            {
                                // The database write of the finished batch number happens only in
                                // local mode. A failure is logged under DATABASE and the batch
                                // flow continues.
                                bool retval = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel() { FinishBatchNum = CurrentWorkOrder.CurrentBatch, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                            }
                            catch (Exception ex)
                            {
                                //添加错误信息记录
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.DATABASE);
                            }
                        }

                    }


                    // More batches remain while FinishBatch is greater than CurrentBatch. For
                    // FinishBatch 5 and CurrentBatch 3, the next batch formula is loaded and
                    // weighing restarts; at 5 and 5, the work order ends.
                    if (CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            //更新当前批次表
                            bool update = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);

                            // Weighing restarts only when the next batch formula was loaded. A
                            // false result leaves the scale waiting with no further action here.
                            if (update)
                            {
                                //绝对称量
                                BatchStartMetering();
                            }
                        }
                    }
                    else
                    {
                        //本地计量生产完成，增加远端的批次处理
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                        {
                            // After the last batch in local mode, the end is logged and
                            // LocalWorkOrderEnd(true) decides whether PC Ready can go off, which
                            // depends on the rubber side being finished too.
                            OIP = new System.Collections.ArrayList();
                            OIP.Add("主磅计量结束");
                            Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN);


                            //PC Ready OFF 
                            LocalWorkOrderEnd(true);
                        }
                    }
                }

                // In remote mode the process always advances to its next step, even when
                // ScaleComplete is false.
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    //远端计量完成，执行下一工艺步序
                    UpdateProcessStateAndNextProcess();
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 排料完成后(大称量全部以密炼机为基准)
        /// </summary>
        /// <remarks>使用场景，远端排料模式下排料完成时调用</remarks>
        protected override void ALLScaleDischargeComplete(bool disChargeComplete)
        {
            // Remote-mode counterpart of OnALLScaleDischargeComplete. It first records the
            // discharge end time, adds a completion record with the batch weight, and advances the
            // process only when disChargeComplete is true.
            try
            {
                //记录排料结束时间
                OnMixerDischargingEndTime();

                OIP = new System.Collections.ArrayList();
                OIP.Add("本地排料完成");
                Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN);

                // MaterialWeight sums ActualValue over every formula detail of every AutoDischarge
                // section. It is only used when all scales are complete, so it is then the full
                // batch weight. For sections totalling 12.5 and 7.5, BatchWeight is 20.0.
                decimal MaterialWeight = 0;

                bool ScaleComplete = true;
                // Same completeness test as the local version. It stops at the first scale with a
                // section not in DischargeComplete.
                foreach (ScaleFormulaModel model in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (model.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                    {
                        ScaleComplete = false;
                        break;
                    }

                    foreach (SectionFormulaModel sms in model.listSectionFormulas)
                    {
                        MaterialWeight += sms.listFormulaDetails.Sum(av => av.ActualValue);
                    }
                }

                if (ScaleComplete)
                {
                    // The completion record carries the work order, its current batch and the
                    // summed weight. It is written only once the whole batch has discharged.
                    AddWorkOrderCompletion(new AutoScale.Model.AWS.WorkOrderCompletionModel()
                    {
                        WorkOrderNo = CurrentWorkOrder.WorkOrderNo,
                        Batch = CurrentWorkOrder.CurrentBatch,
                        BatchWeight = MaterialWeight,
                    });

                    //整体称量完成，更新更完成批次
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            try
                            {
                                // In local mode the finished batch is written to the database.
                                // Errors are logged and do not stop the batch logic below.
                                bool retval = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel() { FinishBatchNum = CurrentWorkOrder.CurrentBatch, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                            }
                            catch (Exception ex)
                            {
                                //添加错误信息记录
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.DATABASE);
                            }
                        }

                    }


                    // Same next-batch rule as the local version. For FinishBatch 4 and
                    // CurrentBatch 2, the next formula is loaded and metering starts again.
                    if (CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            //更新当前批次表
                            bool update = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);

                            if (update)
                            {
                                //绝对称量
                                BatchStartMetering();
                            }
                        }
                    }
                    else
                    {
                        //本地计量生产完成，增加远端的批次处理
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                        {
                            OIP = new System.Collections.ArrayList();
                            OIP.Add("主磅计量结束");
                            Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN);


                            //PC Ready OFF 
                            LocalWorkOrderEnd(true);
                        }
                    }
                }

                // In remote mode the step advances only when the caller passes disChargeComplete
                // as true. This keeps a discharge that includes rubber from advancing the process
                // twice, since the rubber middle bin advances it separately.
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    //单独添加包含胶料，只做一次，胶料进行二次叫料
                    if (disChargeComplete)
                    {
                        //远端计量完成，执行下一工艺步序
                        UpdateProcessStateAndNextProcess();
                    }
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        #endregion

        #region 批次数的更新

        /// <summary>
        /// 查询当前称量配方，更新批次
        /// </summary>
        /// <param name="strWorkOrderNO">工单号</param>
        /// <param name="Batch">批次</param>
        /// <param name="isComplete">完成状态</param>
        /// <returns></returns>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            try
            {
                // The order is looked up by number in the queue. An unknown number returns false
                // without changing anything.
                var queryOrder = listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                if (queryOrder != null)
                {
                    //完成批次不能小于主料、胶料及工艺已执行的批次
                    int maxBatch = MaxBatch(Batch, CurrentWorkOrder.CurrentBatch, CurrentRubberWorkOrder.CurrentRubberBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch);

                    // The requested Batch is first raised to the largest of itself and the batches
                    // already run by the main scale, the rubber scale and the process. Then access
                    // is checked: in local mode only the current main or rubber order may change,
                    // otherwise only the order the process is running. A request of 4 while the
                    // process is on batch 6 stores 6.
                    if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        //本地控制时，只允许修改当前主料或胶料称量的工单
                        if (CurrentWorkOrder.WorkOrderNo != strWorkOrderNO && CurrentRubberWorkOrder.WorkOrderNo != strWorkOrderNO)
                        {
                            return false;
                        }
                    }
                    else if (SystemClass.RealTimeValue.processNotify.WorkOrderNo != strWorkOrderNO)
                    {
                        //工艺控制时，只允许修改当前工艺的工单
                        return false;
                    }

                    // The queued order is updated only after the access check passes.
                    queryOrder.FinishBatch = maxBatch;
                    queryOrder.isComplete = isComplete;

                    // One work order can be the current main, rubber and process order at once.
                    // Each matching holder below gets the same finish batch and completion flag,
                    // and the main one also updates the production display.
                    if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                    {
                        CurrentWorkOrder.isComplete = isComplete;
                        CurrentWorkOrder.FinishBatch = maxBatch;
                        SystemClass.RealTimeValue.currentProductionNotify.Batch = maxBatch;
                    }
                    if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                    {
                        CurrentRubberWorkOrder.isComplete = isComplete;
                        CurrentRubberWorkOrder.FinishBatch = maxBatch;
                    }
                    // Writing FinishBatch into the process notify changes when MixerProcessEnd
                    // stops starting new process batches.
                    if (SystemClass.RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                    {
                        SystemClass.RealTimeValue.processNotify.FinishBatch = maxBatch;
                        SystemClass.RealTimeValue.processNotify.isComplete = isComplete;
                    }
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // Any exception returns false without logging, so the caller cannot tell a failure
                // apart from a rejected order.
                return false;
            }
        }

        /// <summary>
        /// 获取最大批次
        /// </summary>
        /// <returns>四个批次中的最大值</returns>
        private int MaxBatch(int Batch_01, int Batch_02, int Batch_03, int Batch_04)
        {
            // Takes the running maximum in order. For (4, 5, 3, 6) it goes 4, then 5, stays 5,
            // then ends at 6.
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
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
                throw;
            }
            // Returns the largest of the four values. Equal values keep the first one seen, which
            // is the same number.
            return maxBatch;
        }
        #endregion

        #endregion

        #region 混炼机特殊控制过程


        /// <summary>
        /// 系统复归
        /// </summary>
        /// <remarks>
        /// <para>排除外界错误和停止后初始化进入IDLE</para>
        /// </remarks>
        protected override void OnSystemReset()
        {
            // The base reset runs first. The shared process notify is then disposed, so any loaded
            // steps and the current process are cleared.
            base.OnSystemReset();
            try
            {
                // An error during disposal is logged, and the base reset has already happened at
                // that point.
                SystemClass.RealTimeValue.processNotify.Dispose();
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }
        #endregion

        #region 胶料

        /// <summary>
        /// 胶料手动完成
        /// </summary>
        protected override void OnRubberManualComplete()
        {
            try
            {
                //远端叫料
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    //判断是否为远端排料，是时继续二次叫料配方有效
                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                    {
                        //判断叫料队列有料否，有料时
                        if (RubberFeedingQueue.Count > 0)
                        {
                            //清空配方
                            RubberFeedingQueue.Clear();
                            // In remote mode this acts only during a type 1 step with a queued
                            // rubber call. It empties the queue, keeps only the sections still in
                            // DownloadFormula, and advances the process step. For example,
                            // [Discharge, DownloadFormula] becomes [DownloadFormula].
                            CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAll(meterState => meterState.meteringState != MeteringStateEnum.DownloadFormula);

                            //胶料排放时，主料工艺状态改变
                            UpdateProcessStateAndNextProcess();
                        }
                    }
                }
                else if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    //解锁下料没有称量胶料的称量状态
                    RubberFeedingQueue.Clear();
                    // In local mode the same clean-up runs without checking the step or the queue.
                    // The rubber side then reports its end through LocalWorkOrderEnd(false).
                    CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAll(meterState => meterState.meteringState != MeteringStateEnum.DownloadFormula);
                    // false selects the rubber-end branch, which turns PC Ready off only when the
                    // main weighing is also finished.
                    LocalWorkOrderEnd(false);
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /**
         * 胶料叫料逻辑控制
         * 1、设备加载时，执行加载本地的称量配方，远端的cam配方
         * 2、同一个工单称量时，每次给第一批次加载一次称量配方，给称量限制配方只加载一次，直到工单完成
         * 3、主工单称量开始后调用胶料配方称量，给胶料大小称量进行称重，中间桶称量进行称量休眠
         * 4、称量完成进行胶料叫料
         * */
        /// <summary>
        /// 胶料二次叫料
        /// </summary>
        protected override void OnRubberCallComplete()
        {
            try
            {
                //本地控制时才执行胶料叫料
                if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                    {
                        // Acts only in local mode, with the mixer not in process control. It takes
                        // the first section waiting in the middle bin.
                        SectionFormulaModel rubbeSection = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                        if (rubbeSection != null)
                        {
                            //叫料队列不存在胶料时添加胶料叫料，不为空时等待叫料放料完成
                            if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                            {
                                // A rubber call is queued only when none is pending. A second
                                // completion while one is queued is ignored until the middle
                                // discharge completes and clears the queue.
                                RubberFeedingQueue.Add(new CallSelectModel()
                                {
                                    LineNo = "Rubber"
                                });
                                //胶料排料
                                OnRubberDischargeRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 大称量排料
        /// </summary>
        protected override void OnRubberScaleDischargeRun()
        {
            //记录排料开始时间
            OnMixerDischargingStartTime();
            // The discharge start time is recorded before the base starts the scale discharge, so
            // the start is stamped first.
            base.OnRubberScaleDischargeRun();
        }

        /// <summary>
        /// 胶料中间桶排料
        /// </summary>
        protected override void OnRubberDischargeRun()
        {
            // Nothing happens unless a rubber call is queued. The queue entry from
            // ProcessCallRubber or OnRubberCallComplete is the trigger for this method.
            try
            {
                //添加在主料致能有效，且远端选择上料
                if (RubberFeedingQueue.Count > 0)
                {
                    //胶料排料判断
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                    {
                        //整体配方顺排料
                        //排料顺序，防止出现排料异常
                        SectionFormulaModel rubbeSection = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();

                        // Only the first section in MiddleDischarge is handled, which keeps the
                        // sections discharging in list order.
                        if (rubbeSection != null)
                        {
                            OIP = new System.Collections.ArrayList();
                            // Logs the rubber batch and section next to the process batch and step
                            // number, so a mismatch in remote mode can be traced.
                            OIP.Add(string.Format("胶料当前批次:{0},工艺当前批次：{1}", rubbeSection.CurrentBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch));
                            OIP.Add(string.Format("胶料当前段:{0},工艺当前段：{1}", rubbeSection.Section, SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo));
                            Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN, "process");

                            if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                            {
                                OIP = new System.Collections.ArrayList();
                                OIP.Add("主磅当前为远端叫料");
                                Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN, "0");
                                // In remote mode the middle bin discharges only when the section's
                                // batch and section number equal the process batch and step
                                // number. Section batch 3, section 2 against process batch 3, step
                                // 2 discharges; against step 3 it only logs. The queue entry stays
                                // in that case, which blocks a new rubber call.
                                if (SystemClass.RealTimeValue.processNotify.CurrentBatch == rubbeSection.CurrentBatch && SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == rubbeSection.Section)
                                {
                                    OIP = new System.Collections.ArrayList();
                                    OIP.Add("当前的胶料批次、段数和工艺的批次、段数相同，可以执行排料");
                                    Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN, "0");

                                    //记录排料开始时间
                                    OnMixerDischargingStartTime();

                                    // The discharge start time is recorded just before the middle
                                    // bin runs.
                                    OnRubberMiddleDischargeRun();
                                }
                                else
                                {
                                    OIP = new System.Collections.ArrayList();
                                    OIP.Add("当前的胶料批次、段数和工艺的批次、段数不相同，不可以执行排料");
                                    Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN, "0");
                                }
                            }
                            else if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                            {
                                OIP = new System.Collections.ArrayList();
                                OIP.Add("主磅当前为本地端叫料");
                                Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN, "0");
                                // In local mode there is no batch or step check. The
                                // isMiddleDischarge flag is raised for the local report and is
                                // cleared when the middle discharge completes.
                                OnRubberMiddleDischargeRun();
                                //用于主料称量本地时报数
                                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                            }
                        }
                    }
                    else
                    {
                        // The queue held a call but no section was in the middle bin. The call
                        // stays queued.
                        OIP = new System.Collections.ArrayList();
                        OIP.Add("胶料中间桶没有可排的胶料");
                        Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN, "0");
                    }
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 胶料中间桶排料执行
        /// </summary>
        protected override void OnRubberMiddleDischargeRun()
        {
            // Pass-through to the base middle-bin discharge.
            base.OnRubberMiddleDischargeRun();
        }

        /// <summary>
        /// 胶料称量完成调用——专用于中间桶
        /// </summary>
        /// <param name="ScaleType">称量桶类型——值为中间桶类型</param>
        protected override void OnRubberMiddleDischargeComplete(string ScaleType)
        {
            try
            {
                // The rubber queue is cleared first, so the next call can be queued even if the
                // rest of this method fails.
                RubberFeedingQueue.Clear();
                //报数专用
                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = false;

                //最后校验，必须最新的胶料段和工艺步序相等
                SectionFormulaModel rubbeSection = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                // The steps below run only if a section in MiddleDischarge still exists. When none
                // is left, the queue is cleared and only the scale-discharge check below runs.
                if (rubbeSection != null)
                {
                    // Removes the first section in the list, so the next section moves to the
                    // front.
                    CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAt(0);
                    // In remote mode, the end time is recorded and the process advances to its
                    // next step. In local mode, LocalWorkOrderEnd(false) decides whether PC Ready
                    // can go off.
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                    {
                        OIP = new System.Collections.ArrayList();
                        OIP.Add("中间桶排料完成，主磅当前为远端叫料，执行下一工艺步序");
                        Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN, "0");

                        OnMixerDischargingEndTime();

                        UpdateProcessStateAndNextProcess();
                    }
                    else
                    {
                        OIP = new System.Collections.ArrayList();
                        OIP.Add("中间桶排料完成，主磅当前为本地端叫料");
                        Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN, "0");

                        // false selects the rubber-side end check, which needs the main scale
                        // finished as well.
                        LocalWorkOrderEnd(false);
                    }
                }

                //相当于自动称量的801，当执行完801后，按胶料段的顺序进行胶料称 
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                {
                    OIP = new System.Collections.ArrayList();
                    OIP.Add(string.Format("存在下料段数为：{0}", CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count()));
                    Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN, "0");
                    // When a section still waits in Discharge, the rubber scale empties into the
                    // middle bin only while fewer sections are in MiddleDischarge than RubberSNum
                    // allows. With RubberSNum 1, zero sections in the bin triggers the discharge
                    // and one section means waiting.
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() < SystemClass.SystemSetting.RubberSNum)
                    {
                        OIP = new System.Collections.ArrayList();
                        OIP.Add("中间桶排料完成，计量磅需要排料，执行排料动作");
                        Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN, "0");
                        // Goes through this class's override, so the discharge start time is
                        // recorded before the base discharge runs.
                        OnRubberScaleDischargeRun();
                    }
                    else
                    {
                        // The middle bin is full, so nothing starts. A later middle-bin completion
                        // repeats this check.
                        OIP = new System.Collections.ArrayList();
                        OIP.Add("中间桶排料完成，计量磅需要排料，中间桶有料");
                        Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN, "0");
                    }
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 本地主料称量时，对PC Ready进行OFF的控制
        /// </summary>
        /// <param name="isHostOrRubber">主料配方或胶料配方</param>
        private void LocalWorkOrderEnd(bool isHostOrRubber)
        {
            try
            {
                // true means the main scale has just finished. PC Ready goes off only if the
                // rubber batches are done as well (FinishBatch not above CurrentRubberBatch) and
                // no rubber sections remain.
                if (isHostOrRubber)
                {

                    //判断胶料已完成，主料也已完成
                    if (!(CurrentRubberWorkOrder.FinishBatch > CurrentRubberWorkOrder.CurrentRubberBatch))
                    {
                        //PC Ready Off 增加胶料中间桶数量关系
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Count == 0)
                        {
                            OIP = new System.Collections.ArrayList();
                            OIP.Add("主磅计量和胶磅计量同时结束，PC Ready OFF");
                            Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN);

                            //更新工单完成状态
                            try
                            {
                                // The state is 3 when the finished batches reach the planned Batch
                                // count or the order is marked complete, otherwise 1. For 10 of 10
                                // it is 3; for 8 of 10 and not complete it is 1. Errors are
                                // ignored.
                                OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? 3 : CurrentWorkOrder.isComplete ? 3 : 1, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                            }
                            catch (Exception) { }
                            // PC Ready goes off after the state update, even if that update threw.
                            OnSystemReadyOFF();
                        }
                    }
                    //加入工单的没有完成，不能关闭当前的叫料权限
                }
                else
                {
                    //判断主料已完成，胶料也已完成
                    if (!(CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch))
                    {
                        //判断所有自动称量完成
                        bool ScaleComplete = true;
                        // false means the rubber side has just finished. Here the main batches
                        // must be done and every AutoDischarge section must be in
                        // DischargeComplete before PC Ready can go off.
                        foreach (ScaleFormulaModel model in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                        {
                            if (model.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                            {
                                ScaleComplete = false;
                                break;
                            }
                        }
                        // If any automatic scale is still discharging, nothing happens. The
                        // main-side completion later calls LocalWorkOrderEnd(true) to end the
                        // order.
                        if (ScaleComplete)
                        {
                            //PC Ready Off
                            OIP = new System.Collections.ArrayList();
                            OIP.Add("主磅计量和胶磅计量同时结束，PC Ready OFF");
                            Log.GetIns().WriteReadmeLog(OIP, Log.LogType.MAIN);

                            //更新工单完成状态
                            try
                            {
                                // On the rubber end, the state is computed from the rubber order's
                                // batches and flag, with the same rule of 3 or 1 as the main
                                // branch.
                                OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { OrderState = CurrentRubberWorkOrder.FinishBatch >= CurrentRubberWorkOrder.Batch ? 3 : CurrentRubberWorkOrder.isComplete ? 3 : 1, WorkOrderNo = CurrentRubberWorkOrder.WorkOrderNo });
                            }
                            catch (Exception) { }

                            OnSystemReadyOFF();
                        }
                    }
                    //加入工单的没有完成，不能关闭当前的叫料权限
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }
        #endregion

        #region 密炼机工艺

        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnProcess_Click(object sender, RoutedEventArgs e)
        {
            // Cleared only when a new process starts from IDLE, so a cancel that has not finished
            // its reset chain still ends the process when the reset completes.
            if (runningStateProcess == RunningState.IDLE) isMixerPasuse = false;
            // The process button acts only while the weighing state is RUNNING. In any other state
            // a click only clears the cancel flag, if the process is idle.
            try
            {
                if (runningState == RunningState.RUNNING)
                {
                    // The action depends on the process state: IDLE tries to start, Ready aborts
                    // the start, and RUNNING opens the chart. Other states do nothing.
                    switch (runningStateProcess)
                    {
                        case RunningState.IDLE:
                            #region Ready
                            //更新工单
                            SystemClass.RealTimeValue.processNotify.WorkOrderNo = listWorkOrders[0].WorkOrderNo;
                            // The process batch is the first order's last processed batch plus
                            // one. With CurrentProcessBatch 2, the process starts at batch 3, and
                            // MixerProcessEnd raises CurrentProcessBatch again when the batch
                            // finishes.
                            SystemClass.RealTimeValue.processNotify.CurrentBatch = listWorkOrders[0].CurrentProcessBatch + 1;
                            //当前批次工艺完成
                            SystemClass.RealTimeValue.processNotify.FinishBatch = listWorkOrders[0].FinishBatch;
                            SystemClass.RealTimeValue.processNotify.Batch = listWorkOrders[0].Batch;
                            // The process notify now holds the order, batch range and formula that
                            // the step records and the collector use.
                            SystemClass.RealTimeValue.processNotify.FormulaNo = listWorkOrders[0].FormulaNo;

                            //在本机运行时更新工艺
                            UpdateWorkProcessDetail();

                            // Ready is set before the checks. If any check fails, the state stays
                            // Ready, and the next click takes the Ready branch, which clears the
                            // alarm prompts and returns to IDLE.
                            MStateProcess = RunningState.Ready;
                            //开始之前对异常及条件进行判断

                            //没有异常时，执行工艺准备
                            if (!SystemClass.RealTimeValue.MachineAlarm.MixerCommunicationAbnormal && !SystemClass.RealTimeValue.MachineAlarm.MixerCurrentTooHigh
                                  && !SystemClass.RealTimeValue.MachineAlarm.MixerDischargeGateAbnormal && !SystemClass.RealTimeValue.MachineAlarm.MixerDischargeGateBoltAbnormal
                                  && !SystemClass.RealTimeValue.MachineAlarm.MixerRubberFeedingGateAbnormal
                                  && !SystemClass.RealTimeValue.MachineAlarm.MixerTemperatureTooHigh && !SystemClass.RealTimeValue.MachineAlarm.MixerTopRamAbnormal)
                            {
                                // Start needs the main motor running, the top ram up, the feeding
                                // door open, the discharge door closed, process control mode, and
                                // the main scale in remote mode. Otherwise each missing condition
                                // raises its own alarm prompt as the negation of its state.
                                if (SystemClass.RealTimeValue.mixerStateNotify.HostMotorRun && SystemClass.RealTimeValue.mixerStateNotify.TopRamUpEnough
                                    && SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorOpenEnough && SystemClass.RealTimeValue.mixerStateNotify.CloseDischargeDoorEnough
                                    && SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                                {
                                    // Deletes any records already stored for this order and batch
                                    // on a background worker, before the new run adds its own
                                    // records.
                                    DeletePossibleProcessRemains(SystemClass.RealTimeValue.processNotify.WorkOrderNo, SystemClass.RealTimeValue.processNotify.CurrentBatch);

                                    // When ReverseOrFallen is set, the discharge door lock check
                                    // is skipped. Otherwise the lock must be engaged, or the
                                    // advance-not-in-place alarm is raised and the state stays
                                    // Ready.
                                    if (SystemClass.RealTimeValue.mixerStateNotify.ReverseOrFallen)
                                    {
                                        //密炼机状态改为运行
                                        MStateProcess = RunningState.RUNNING;
                                        ProcessInit();
                                    }
                                    else
                                    {
                                        // Same start as above, but gated on the discharge door
                                        // lock being engaged.
                                        if (SystemClass.RealTimeValue.mixerStateNotify.DischargeDoorLockEnough)
                                        {
                                            //密炼机状态改为运行
                                            MStateProcess = RunningState.RUNNING;
                                            ProcessInit();
                                        }
                                        else
                                        {
                                            //提示下料门夹紧，不就位
                                            SystemClass.RealTimeValue.MachineAlarm.MixerAdvanceNotPlace = !SystemClass.RealTimeValue.mixerStateNotify.DischargeDoorLockEnough;
                                        }
                                    }
                                }
                                else
                                {
                                    //提示倒降急停
                                    SystemClass.RealTimeValue.MachineAlarm.MixerHostMotorStop = !SystemClass.RealTimeValue.mixerStateNotify.HostMotorRun;
                                    //提示上顶栓没有上顶到位
                                    SystemClass.RealTimeValue.MachineAlarm.MixerTopRamUpNoEnough = !SystemClass.RealTimeValue.mixerStateNotify.TopRamUpEnough;
                                    //提示进料门没有打开
                                    SystemClass.RealTimeValue.MachineAlarm.MixerFeedingDoorNoOpenEnough = !SystemClass.RealTimeValue.mixerStateNotify.FeedingDoorOpenEnough;
                                    //提示出料门没有打开
                                    SystemClass.RealTimeValue.MachineAlarm.MixerDischargeDoorNoOPenEnough = !SystemClass.RealTimeValue.mixerStateNotify.CloseDischargeDoorEnough;
                                    //密炼机工艺模式错误
                                    SystemClass.RealTimeValue.MachineAlarm.MixerControlMode = !SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode;
                                    //主磅本地叫料错误
                                    SystemClass.RealTimeValue.MachineAlarm.HostCallLocal = !SystemClass.RealTimeValue.systemParametersNotify.MainRemote;
                                }
                            }

                            #endregion
                            break;
                        case RunningState.Ready:
                            #region Idel
                            // Aborting from Ready clears the same six alarm prompts that a failed
                            // start may have raised, then returns the process to IDLE.
                            SystemClass.RealTimeValue.MachineAlarm.MixerHostMotorStop = false;
                            //提示上顶栓没有上顶到位
                            SystemClass.RealTimeValue.MachineAlarm.MixerTopRamUpNoEnough = false;
                            //提示进料门没有打开
                            SystemClass.RealTimeValue.MachineAlarm.MixerFeedingDoorNoOpenEnough = false;
                            //提示出料门没有打开
                            SystemClass.RealTimeValue.MachineAlarm.MixerDischargeDoorNoOPenEnough = false;
                            //密炼机工艺模式错误
                            SystemClass.RealTimeValue.MachineAlarm.MixerControlMode = false;
                            //主磅本地叫料错误
                            SystemClass.RealTimeValue.MachineAlarm.HostCallLocal = false;

                            // Through the setter this redraws the button in the IDLE look and sets
                            // runningStateProcess back to IDLE.
                            MStateProcess = RunningState.IDLE;
                            #endregion
                            break;
                        case RunningState.RUNNING:
                            // While running, a click starts the chart and shows its window on the
                            // chart's own dispatcher. A failure to open it is logged without
                            // affecting the process.
                            try
                            {
                                //绘制动态曲线
                                mc.Dispatcher.Invoke(new Action(() =>
                                {
                                    mc.ChartRun();
                                    mc.Show();
                                }));
                            }
                            catch (Exception ex)
                            {
                                //添加日志文件
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
                            }
                            break;
                        // Pause, MANUAL and Error clicks do nothing. The Error case cannot
                        // normally arrive, because the button is disabled in that state.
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
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 密炼机初始化
        /// </summary>
        private void ProcessInit()
        {
            try
            {
                OIP = new System.Collections.ArrayList();
                OIP.Add("密炼机初始化完成");
                Log.GetIns().WriteReadmeLog(OIP, Log.LogType.BUSINESS, "process");

                // Promotes the first state-0 step to running (state 10) and copies it into
                // CurrentProcess. Only then is it written to the PLC, whose completion continues
                // the step chain.
                if (UpdateCurrentProcessStep())
                {
                    if (mixerStation != null)
                    {
                        // Writing the step starts the event chain. ProcessWriteComplete records
                        // the start values and calls ProcessStartRun.
                        mixerStation.WriteProcess();
                    }
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 工控机与密炼机的PLC连接状态
        /// </summary>
        /// <param name="isConnection"></param>
        private void mixerStation_PLCStateComplete(bool isConnection)
        {
            try
            {
                if (isConnection)
                {
                    // On reconnection from Error, assigning MStateProcess to itself runs the
                    // setter again. This redraws the stored state and moves runningStateProcess
                    // out of Error, for example back to IDLE.
                    if (runningStateProcess == RunningState.Error)
                    {
                        // Self-assignment is deliberate: _MStateProcess was not changed by the
                        // disconnect, so the previous state is restored.
                        MStateProcess = MStateProcess;
                    }
                }
                else
                {
                    // On a lost connection, only the visuals and runningStateProcess switch to
                    // Error. _MStateProcess is kept so reconnection can restore it.
                    if (runningStateProcess != RunningState.Error)
                    {
                        if (btnProcess != null)
                        {
                            btnProcess.Dispatcher.Invoke(new Action(() =>
                            {
                                btnProcess.SetResourceReference(Button.ContentProperty, "W0514");
                                // Setting runningStateProcess to Error also stops the background
                                // collector from writing rows until the state returns to RUNNING.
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
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 密炼机工艺流程结束
        /// </summary>
        /// <param name="ScaleType"></param>
        private void mixerStation_ProcessEndComplete(string ScaleType)
        {
            // The PLC signals that the process end has been handled, so the batch is closed and
            // either the next batch starts or the order ends.
            MixerProcessEnd();
        }

        /// <summary>
        /// 工艺开始运行
        /// </summary>
        /// <param name="ScaleType"></param>
        private void mixerStation_ProcessStartComplete(string ScaleType)
        {
            // Asks the station to upload the previous step's actual values, which arrive later in
            // mixerStation_UpLoadReadValueComplete. The current step's Type then decides whether
            // to call material or to advance.
            try
            {
                //密炼机工艺开始下载
                mixerStation.GetUpLoadReadValue();

                //判断当前工序
                switch (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type)
                {
                    // Type 1 steps call the rubber middle bin when continuing. When skipped, the
                    // rubber queue is dropped and the process advances.
                    case 1:
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessContinue)
                        {
                            //工艺叫料
                            ProcessCallRubber();

                        }
                        else if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            // The queue is cleared before advancing, so a call from the skipped
                            // step cannot trigger a discharge later.
                            RubberFeedingQueue.Clear();
                            UpdateProcessStateAndNextProcess();
                        }
                        break;
                    // Types 2 and 3 call the main scale through FeedingSelectQueue, with the same
                    // skip handling as type 1.
                    case 2:
                    case 3:
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessContinue)
                        {
                            //工艺叫料
                            ProcessCallHost();

                        }
                        else if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            FeedingSelectQueue.Clear();
                            UpdateProcessStateAndNextProcess();
                        }
                        break;
                    // Types 4 to 12 need no material. They advance at once when processExecute is
                    // the enum's zero value or ProcessSkip; any other value leaves the step as it
                    // is. Types outside 1 to 12 are ignored.
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                        // Each advance here starts another write-and-start cycle, so a run of such
                        // steps moves through in consecutive callbacks.
                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == 0
                            || SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute == ProcessExecute.ProcessSkip)
                        {
                            UpdateProcessStateAndNextProcess();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 密炼机工艺写入完成
        /// </summary>
        /// <remarks>
        /// <para>启动密炼机工艺步称量界面所需要的属性值初始化</para>
        /// </remarks>
        /// <param name="ScaleType"></param>
        private void mixerStation_ProcessWriteComplete(string ScaleType)
        {
            try
            {
                //密炼机工艺写入完成
                OIP = new System.Collections.ArrayList();
                // Logs the step type and its translated message, then records the start values and
                // tells the station to run the step.
                OIP.Add(string.Format("{0},{1}:密炼机参数及命令写入完成", SystemClass.RealTimeValue.processNotify.CurrentProcess.Type, SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage));
                Log.GetIns().WriteReadmeLog(OIP, Log.LogType.BUSINESS, "process");

                //密炼机工艺开始执行
                //密炼机工艺基本信息插入，密炼机工艺开始时间等
                OnMixerProcessStartParameter();

                // The start records are written, on background workers, before ProcessStartRun is
                // requested, so the start time is stamped before the step begins.
                if (mixerStation != null)
                {
                    mixerStation.ProcessStartRun();
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 密炼机工艺继续完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void mixerStation_ProcessContinueComplete(string ScaleType)
        {
            try
            {
                // The continue completion only logs. The step state is not changed here.
                OIP = new System.Collections.ArrayList();
                OIP.Add("密炼机工艺继续执行完成");
                Log.GetIns().WriteReadmeLog(OIP, Log.LogType.BUSINESS, "process");
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 密炼机工艺取消完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void mixerStation_ProcessCancelComplete(string ScaleType)
        {
            try
            {
                // The cancel completion only logs. A skip reaches the step advance through the
                // ProcessSkip check in mixerStation_ProcessStartComplete.
                OIP = new System.Collections.ArrayList();
                OIP.Add("密炼机工艺取消执行完成");
                Log.GetIns().WriteReadmeLog(OIP, Log.LogType.BUSINESS, "process");
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 继续工艺操作
        /// </summary>
        /// <param name="EventArgs"></param>
        /// <returns></returns>
        private bool mixerPasuse_ProcessContinue(object EventArgs)
        {
            try
            {
                // Continue is accepted only in process control mode. false is returned otherwise,
                // and nothing is sent to the station.
                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    OIP = new System.Collections.ArrayList();
                    OIP.Add("密炼机工艺继续");
                    Log.GetIns().WriteReadmeLog(OIP, Log.LogType.BUSINESS, "process");

                    // processExecute is set before the station call, so any completion callbacks
                    // already see ProcessContinue.
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = ProcessExecute.ProcessContinue;

                    if (mixerStation != null)
                    {
                        mixerStation.ProcessContinueRun();
                    }
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
                return false;
            }
        }

        /// <summary>
        /// 跳过工艺操作
        /// </summary>
        /// <param name="EventArgs"></param>
        /// <returns></returns>
        private bool mixerPasuse_ProcessSkip(object EventArgs)
        {
            try
            {
                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    OIP = new System.Collections.ArrayList();
                    OIP.Add("密炼机工艺取消");
                    Log.GetIns().WriteReadmeLog(OIP, Log.LogType.BUSINESS, "process");

                    // Marks the step as skipped before sending the cancel command. When the
                    // station reports the start again, the ProcessSkip branches in
                    // mixerStation_ProcessStartComplete clear the queue and advance.
                    SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = ProcessExecute.ProcessSkip;

                    if (mixerStation != null)
                    {
                        // Skipping uses the station's cancel command. A full cancel of the process
                        // goes through the handshake reset instead.
                        mixerStation.ProcessCancelRun();
                    }
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
                return false;
            }
        }

        /// <summary>
        /// 取消工艺操作
        /// </summary>
        /// <param name="EventArgs"></param>
        /// <returns></returns>
        private bool mixerPasuse_ProcessCancel(object EventArgs)
        {
            try
            {
                //工艺控制模式
                if (SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode)
                {
                    // The flag is raised before the reset chain starts. When the signal reset,
                    // then ProcessResetRun, then ProcessResetComplete finish, the flag causes
                    // ProcessEndRun, so the cancelled batch ends through MixerProcessEnd.
                    isMixerPasuse = true;
                    OIP = new System.Collections.ArrayList();
                    OIP.Add("密炼机工艺取消，密炼机复归");
                    Log.GetIns().WriteReadmeLog(OIP, Log.LogType.BUSINESS, "process");

                    if (mixerStation != null)
                    {
                        // processExecute is marked ProcessCancel only when a station exists. The
                        // flag above is set either way.
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = ProcessExecute.ProcessCancel;

                        // First stage of the cancel chain: reset the handshake signals.
                        // mixerStation_MixerResetSignalComplete then starts the mixer reset.
                        mixerStation.MixerResetSignalRun();
                    }
                    return true;
                }
                else
                {
                    // A cancel outside process control mode is refused with a log entry, and the
                    // false result tells the dialog it was refused.
                    OIP = new System.Collections.ArrayList();
                    OIP.Add("取消工艺必须在工控状态下，本空状态下无法取消工艺");
                    Log.GetIns().WriteReadmeLog(OIP, Log.LogType.BUSINESS, "process");
                    return false;
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
                return false;
            }
        }

        /// <summary>
        /// 正在根据条件进行执行，等待完成
        /// </summary>
        /// <remarks>
        /// <para>工艺执行状态暂停</para>
        /// </remarks>
        /// <param name="ScaleType"></param>
        private void mixerStation_ProcessPauseComplete(string ScaleType)
        {
            try
            {
                // Shows the pause dialog without blocking, on the dialog's own dispatcher. The
                // operator's choice comes back through the three dialog handlers.
                mixerPasuse.Dispatcher.Invoke(new Action(() =>
                {
                    mixerPasuse.Show();
                }));
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 复归密炼机（通过UI控件触发）
        /// </summary>
        public override void OnMixerReset()
        {
            // Manual reset from the UI. It clears the process notify and the start alarm prompts,
            // resets the station and returns the button to IDLE. isMixerPasuse is not raised here,
            // so the reset completion does not end the process unless a cancel is pending.
            try
            {
                //工艺数据复归
                SystemClass.RealTimeValue.processNotify.Dispose();
                //提示倒降急停
                SystemClass.RealTimeValue.MachineAlarm.MixerHostMotorStop = false;
                //提示上顶栓没有上顶到位
                SystemClass.RealTimeValue.MachineAlarm.MixerTopRamUpNoEnough = false;
                //提示进料门没有打开
                SystemClass.RealTimeValue.MachineAlarm.MixerFeedingDoorNoOpenEnough = false;
                //提示出料门没有打开
                SystemClass.RealTimeValue.MachineAlarm.MixerDischargeDoorNoOPenEnough = false;
                //密炼机工艺模式错误
                SystemClass.RealTimeValue.MachineAlarm.MixerControlMode = false;
                //主磅本地叫料错误
                SystemClass.RealTimeValue.MachineAlarm.HostCallLocal = false;

                // The station reset is requested before the state change, and the state goes to
                // IDLE without waiting for the reset to complete.
                mixerStation.ProcessResetRun();

                // The setter redraws the IDLE look and sets runningStateProcess, which stops the
                // background collector.
                MStateProcess = RunningState.IDLE;
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 密炼机复归完成
        /// </summary>
        /// <param name="ScaleType">工艺取消存储判断复归取消作用完成,强制关闭工艺跳步存储控制位开关</param>
        private void mixerStation_ProcessResetComplete(string ScaleType)
        {
            try
            {
                OIP = new System.Collections.ArrayList();
                OIP.Add("密炼机复归完成");
                Log.GetIns().WriteReadmeLog(OIP, Log.LogType.BUSINESS, "process");

                // The flag is cleared before ProcessEndRun, so a later plain reset does not end
                // the process a second time.
                if (isMixerPasuse)
                {
                    isMixerPasuse = false;
                    if (mixerStation != null)
                    {
                        // Ending the cancelled process leads to mixerStation_ProcessEndComplete
                        // and then MixerProcessEnd, which may still start the next batch if
                        // batches remain.
                        mixerStation.ProcessEndRun();
                    }
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 密炼机交握信号复归完成
        /// </summary>
        /// <remarks>
        /// <para>交握讯号复归后执行密炼机复归</para>
        /// </remarks>
        /// <param name="ScaleType"></param>
        private void mixerStation_MixerResetSignalComplete(string ScaleType)
        {
            try
            {
                OIP = new System.Collections.ArrayList();
                OIP.Add("密炼机交握讯号复归完成");
                Log.GetIns().WriteReadmeLog(OIP, Log.LogType.BUSINESS, "process");

                // Second stage of the cancel chain: after the handshake signals reset, the mixer
                // itself is reset.
                if (mixerStation != null)
                {
                    mixerStation.ProcessResetRun();
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        #region 工艺完成
        /// <summary>
        /// 修改当前步序的为完成状态
        /// </summary>
        /// <returns>是否成功</returns>
        private bool UpdateCurrentProcessComplete()
        {
            bool retval = false;
            try
            {
                // Every step in state 10 moves to 20. The result is true whenever the list has
                // entries, even if no step was running, and false for a null or empty list.
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    // The null check only decides whether to update. The update itself changes all
                    // state-10 steps, so duplicates of state 10 are all completed together.
                    WorkOrderProcessNotify w_process = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 10).FirstOrDefault();
                    //修改当前步序
                    if (w_process != null)
                    {
                        SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 10).ToList().ForEach(pss => pss.ProcessState = 20);
                    }
                    // true here means only that the list exists and has entries. Callers use
                    // CurrentProcessIsEnd to decide what comes next.
                    retval = true;
                }
                else
                {
                    retval = false;
                }
                SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
            }
            catch (Exception ex)
            {
                retval = false;
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
            return retval;
        }

        /// <summary>
        /// 当前工艺执行完成
        /// </summary>
        /// <returns></returns>
        private bool CurrentProcessIsEnd()
        {
            bool retval = false;
            try
            {
                // True only for a non-empty list with no step in state 0 or 10. States [20, 20, 0]
                // give false; [20, 20, 20] give true; an empty or null list gives false.
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    //不存在未执行（ProcessState等于0）或正在执行（ProcessState等于10）的步序
                    if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 0 || ps.ProcessState == 10).Count() == 0)
                    {
                        retval = true;
                    }
                    else
                    {
                        retval = false;
                    }
                }
                else
                {
                    retval = false;
                }
            }
            catch (Exception ex)
            {
                retval = false;
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
            return retval;
        }


        /// <summary>
        /// 更新当前运行工艺步骤
        /// </summary>
        /// <returns></returns>
        private bool UpdateCurrentProcessStep()
        {
            bool retval = false;
            try
            {
                if (SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails != null && SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Count > 0)
                {
                    // The first state-0 step in list order becomes the current step. No such step
                    // means false, and CurrentProcess keeps its old values.
                    WorkOrderProcessNotify wOrderProcess = SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 0).FirstOrDefault();
                    if (wOrderProcess != null)
                    {
                        //修改为当前工艺
                        wOrderProcess.ProcessState = 10;

                        //更新当前工单步序
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Condition = wOrderProcess.Condition;
                        // Every field of the chosen step is copied into CurrentProcess. The
                        // records, collector and start handler read the current step only from
                        // there.
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ConfigCode = wOrderProcess.ConfigCode;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.DownTime = wOrderProcess.DownTime;
                        // Numeric fields are converted through text to double and then to decimal.
                        // A MixingTime of 12.5 becomes "12.5", then 12.5, then "12.5", then 12.5m.
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.MixingTime = decimal.Parse(double.Parse(wOrderProcess.MixingTime.ToString()).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Pressure = decimal.Parse(double.Parse(wOrderProcess.Pressure.ToString()).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.processExecute = wOrderProcess.processExecute;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessMassage = wOrderProcess.ProcessMassage;
                        // The state copied here is already 10, so CurrentProcess shows the step as
                        // running.
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.ProcessState = wOrderProcess.ProcessState;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.SN = wOrderProcess.SN;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Speed = decimal.Parse(double.Parse(wOrderProcess.Speed.ToString()).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Sort = wOrderProcess.Sort;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo = wOrderProcess.StepNo;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Temperature = decimal.Parse(double.Parse(wOrderProcess.Temperature.ToString()).ToString());
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.TippingBucketTime = wOrderProcess.TippingBucketTime;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.Type = wOrderProcess.Type;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.UpTime = wOrderProcess.UpTime;
                        SystemClass.RealTimeValue.processNotify.CurrentProcess.WorkOrderNo = wOrderProcess.WorkOrderNo;

                        retval = true;
                    }
                    else
                    {
                        retval = false;
                    }
                }
                else
                {
                    retval = false;
                }
                // The display is refreshed in both outcomes, so a failed lookup still shows the
                // current list.
                SystemClass.RealTimeValue.processNotify.UpdateShowProcess();
            }
            catch (Exception ex)
            {
                retval = false;
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
            return retval;
        }

        /// <summary>
        /// 密炼机工艺完成后添加下一步工单步序（投入提重锤时密炼机密封）主要运行方法
        /// </summary>
        private void UpdateProcessStateAndNextProcess()
        {
            try
            {
                // The running step must be marked 20 before the end check, or its state 10 would
                // keep CurrentProcessIsEnd false forever.
                UpdateCurrentProcessComplete();
                // With three steps, finishing the third leaves [20, 20, 20], and the station is
                // told to end the process. Finishing the first leaves [20, 0, 0], and step two is
                // promoted and written.
                if (CurrentProcessIsEnd())
                {
                    //整个工艺完成，执行密炼机工艺结束初始化参数，准备投入料等
                    if (mixerStation != null)
                    {
                        mixerStation.ProcessEndRun();
                    }
                }
                else
                {
                    // If no state-0 step is found although the process has not ended, nothing is
                    // written and the chain stops here.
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
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        #region 密炼机工艺结束
        /// <summary>
        /// 密炼机工艺流程结束
        /// </summary>
        /// <remarks>
        /// <para>单批次密炼机工艺全部结束</para>
        /// </remarks>
        private void MixerProcessEnd()
        {
            try
            {
                // Runs once per finished process batch: after a normal end through
                // ProcessEndComplete, or after a cancel through the reset chain.
                OIP = new System.Collections.ArrayList();
                OIP.Add("密炼机当前批次所有工艺完成");
                Log.GetIns().WriteReadmeLog(OIP, Log.LogType.BUSINESS, "process");

                //更新工单重复信息
                if (listWorkOrders.Count > 0)
                {
                    try
                    {
                        // Records the completion of the process batch. It then raises the first
                        // order's CurrentProcessBatch, so the next start from IDLE begins one
                        // batch later, and writes the finished batch to the database. Errors are
                        // logged and the batch logic continues.
                        AddWorkOrderCompletion(new AutoScale.Model.AWS.WorkOrderCompletionModel()
                        {
                            WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                            Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                        });
                        //工艺本地更新，所以更新设备的批次 
                        listWorkOrders[0].CurrentProcessBatch++;
                        //更新完成批次
                        bool retval = b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel() { FinishBatchNum = SystemClass.RealTimeValue.processNotify.CurrentBatch, WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo });

                    }
                    catch (Exception ex)
                    {
                        //添加错误信息记录
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.DATABASE);
                    }
                }

                //工单更新
                if (SystemClass.RealTimeValue.processNotify.CurrentBatch < SystemClass.RealTimeValue.processNotify.FinishBatch)
                {
                    //继续下批
                    SystemClass.RealTimeValue.processNotify.CurrentBatch++;

                    //清理工单工艺明细信息
                    SystemClass.RealTimeValue.processNotify.ClearProcess();

                    // While CurrentBatch is below FinishBatch, the next batch starts directly
                    // without returning to IDLE. With FinishBatch 5 and CurrentBatch 3, batch 4
                    // starts from the first state-0 step after ClearProcess.
                    if (UpdateCurrentProcessStep())
                    {
                        //在工艺结束后，继续批次开始
                        if (mixerStation != null)
                        {
                            // Writing the first step of the new batch restarts the same
                            // write-and-start chain.
                            mixerStation.WriteProcess();
                        }
                    }
                }
                else
                {
                    try
                    {
                        // At the last batch, the process order gets state 3 if its finished
                        // batches reach the planned count or it is marked complete, otherwise 1.
                        // Errors from this update are ignored.
                        OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { OrderState = SystemClass.RealTimeValue.processNotify.FinishBatch >= SystemClass.RealTimeValue.processNotify.Batch ? 3 : SystemClass.RealTimeValue.processNotify.isComplete ? 3 : 1, WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo });
                    }
                    catch (Exception) { }
                    //密炼机工艺运行结束
                    SystemClass.RealTimeValue.processNotify.Dispose();

                    // PC Ready goes off after the process notify is disposed. The button then
                    // returns to IDLE, which also stops the collector.
                    OnSystemReadyOFF();
                    // Returning to IDLE enables a fresh start from the process button, which
                    // reloads the steps through UpdateWorkProcessDetail.
                    MStateProcess = RunningState.IDLE;


                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }
        #endregion

        #region 工艺工序数据上传
        /// <summary>
        /// 上传工艺参数
        /// </summary>
        /// <param name="processParameters"></param>
        private void mixerStation_UpLoadReadValueComplete(CustomData.ProcessParameters processParameters)
        {
            try
            {
                // The uploaded actual values are stored as process records first, then written
                // line by line to a separate Parameters readme log.
                OnMixerProcessCompleteParameter(processParameters);

                //密炼机工艺制程文件写入（保密）
                OIP = new System.Collections.ArrayList();
                // Each value is written as a labelled line, so the log shows the work order,
                // batch, step type and the five measured values.
                OIP.Add("工单号：" + processParameters.WorkOrderNo);
                OIP.Add("批次：" + processParameters.Batch);
                OIP.Add("歩序：" + processParameters.Type);
                OIP.Add("时间：" + processParameters.Time);
                OIP.Add("功率：" + processParameters.Power);
                OIP.Add("压力：" + processParameters.Pressure);
                OIP.Add("速度：" + processParameters.Speed);
                OIP.Add("温度：" + processParameters.Temperature);
                OIP.Add("电流：" + processParameters.Current);

                Log.GetIns().WriteReadmeLog(OIP, Log.LogType.BUSINESS, "Parameters");

            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }
        #endregion

        #region 密炼机实时数据自动化采集
        /// <summary>
        /// 密炼机实时数据自动化采集
        /// </summary>
        private void AddProcessDataCollectionRealTime()
        {
            try
            {
                /********************************************************
                 * 统计工艺制程数据
                 * 
                 ********************************************************/
                Task t = new Task(() =>
                {
                    // One list is reused across cycles and cleared before each sample, so each
                    // database call gets exactly the five rows of that cycle.
                    List<AutoScale.Model.AWS.ProcessDataCollectionModel> listProcessDataCollectionModels = new List<AutoScale.Model.AWS.ProcessDataCollectionModel>();
                    try
                    {
                        //密炼机工艺执行记录
                        while (true)
                        {
                            try
                            {
                                #region 每10秒插入密炼机的执行步序
                                // Rows are written only while the process state is RUNNING, a work
                                // order is set and a current step exists. Otherwise the loop just
                                // sleeps.
                                if (runningStateProcess == RunningState.RUNNING)
                                {
                                    // The work order check keeps rows from being written after the
                                    // process notify has been disposed and cleared.
                                    if (!string.IsNullOrEmpty(SystemClass.RealTimeValue.processNotify.WorkOrderNo))
                                    {
                                        if (SystemClass.RealTimeValue.processNotify.CurrentProcess != null)
                                        {
                                            //周期数据插入
                                            listProcessDataCollectionModels.Clear();
                                            // Each cycle writes five rows for pressure, speed,
                                            // temperature, power and current. They share the same
                                            // order, batch, step type and the fixed LineID and
                                            // MachineType of 1.
                                            listProcessDataCollectionModels.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                                            {
                                                WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                                                Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                                                LineID = 1,
                                                MachineType = 1,
                                                ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                                                AttributeID = "Pressure",
                                                AttributeName = "压力",
                                                AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Pressure.ToString()
                                            });
                                            listProcessDataCollectionModels.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                                            {
                                                WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                                                Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                                                LineID = 1,
                                                MachineType = 1,
                                                ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                                                AttributeID = "Speed",
                                                AttributeName = "转速",
                                                AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Speed.ToString()
                                            });
                                            listProcessDataCollectionModels.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                                            {
                                                WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                                                Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                                                LineID = 1,
                                                MachineType = 1,
                                                ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                                                AttributeID = "Temperature",
                                                AttributeName = "温度",
                                                AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Temperature.ToString()
                                            });
                                            listProcessDataCollectionModels.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                                            {
                                                WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                                                Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                                                LineID = 1,
                                                MachineType = 1,
                                                ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                                                AttributeID = "Power",
                                                AttributeName = "功率",
                                                AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Power.ToString()
                                            });
                                            listProcessDataCollectionModels.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                                            {
                                                WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                                                Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                                                LineID = 1,
                                                MachineType = 1,
                                                ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                                                AttributeID = "Current",
                                                AttributeName = "电流",
                                                AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Current.ToString()
                                            });
                                            // Writes the five rows in one call. The
                                            // DataCollectionUseMysql setting is passed through as
                                            // the second argument.
                                            b_Process.AddProcessDataCollection(listProcessDataCollectionModels, SystemClass.SystemSetting.DataCollectionUseMysql);
                                        }
                                    }

                                }
                                #endregion
                            }
                            catch (Exception ex)
                            {
                                // An error in one cycle is logged, and the loop carries on with
                                // the next cycle.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.DATABASE);
                            }
                            // Sleeps ten seconds after every cycle, whatever the state, so a state
                            // change is noticed within about ten seconds.
                            Thread.Sleep(10000);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reached only if something outside the per-cycle try throws. The loop
                        // then ends for good.
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.DATABASE);
                    }
                });
                // The task runs on the default task scheduler and never completes. It keeps
                // reading the shared state for as long as the process lives.
                t.Start();
            }
            catch (Exception ex)
            {
                //添加日志文件
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }
        #endregion

        #region 密炼机特殊工艺不存储工序制程数据
        //同一个PLC多条生产线监听不要进行记录工艺制程数据
        /// <summary>
        /// 存储密炼机进行工艺工位制程开始时间、工艺开始设定值
        /// </summary>
        protected void OnMixerProcessStartParameter()
        {
            try
            {
                // Builds nine records for the step now starting: the start time plus eight setting
                // values (time, speed, pressure, temperature, condition, tipping count, down time
                // and up time). It reads CurrentProcess, so it must run after
                // UpdateCurrentProcessStep.
                List<AutoScale.Model.AWS.ProcessTypeRecordModel> ListProcessTypeRecordModels = new List<AutoScale.Model.AWS.ProcessTypeRecordModel>();

                //工艺开始时间
                AutoScale.Model.AWS.ProcessTypeRecordModel processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                // All records of one call share the order, batch, step type and step SN from the
                // process notify, so they can be matched with the end records.
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "ProcessTime";
                processTypeRecordModel.AttributeID = "Start";
                processTypeRecordModel.AttributeName = "工艺开始时间";
                // The start time is stored as text in the current culture's date format.
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                //保持工艺
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Time";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "时间";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.MixingTime.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                //转速
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Speed";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "转速";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.Speed.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                //压力
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Pressure";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "压力";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.Pressure.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                //温度
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Temperature";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "温度";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.Temperature.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                //完成条件
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Condition";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "完成条件";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.Condition.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                //翻斗次数
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "TippingBucketTime";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "翻斗次数";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.TippingBucketTime.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                //下降时间
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "DownTime";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "下降时间";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.DownTime.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                //上升时间
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "UpTime";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "上升时间";
                processTypeRecordModel.AttributeValue = SystemClass.RealTimeValue.processNotify.CurrentProcess.UpTime.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                // Records are written on a background worker, and this method returns before the
                // write completes.
                AddProcessTypeRecord(ListProcessTypeRecordModels);

                //更新当前的制程表数据库 
                AddProcessDataCollection();
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 存储密炼机进行工艺工位制程完成时间、工艺完成设定值
        /// </summary>
        protected void OnMixerProcessCompleteParameter(CustomData.ProcessParameters processParameters)
        {
            try
            {
                // Builds eight records from the uploaded PLC values: the end time plus actual
                // time, speed, pressure, temperature, condition, current and power. Their keys
                // come from the upload, not from the process notify, so they match the step the
                // PLC reported.
                List<AutoScale.Model.AWS.ProcessTypeRecordModel> ListProcessTypeRecordModels = new List<AutoScale.Model.AWS.ProcessTypeRecordModel>();

                //结束时间
                AutoScale.Model.AWS.ProcessTypeRecordModel processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                // Using processParameters here keeps the end records tied to the finished step
                // even when the process notify has already moved to the next step.
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "ProcessTime";
                processTypeRecordModel.AttributeID = "End";
                processTypeRecordModel.AttributeName = "工艺结束时间";
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                //保持工艺
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Time";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "时间";
                processTypeRecordModel.AttributeValue = processParameters.Time.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                //转速
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Speed";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "转速";
                processTypeRecordModel.AttributeValue = processParameters.Speed.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                //压力
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Pressure";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "压力";
                processTypeRecordModel.AttributeValue = processParameters.Pressure.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                //温度
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Temperature";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "温度";
                processTypeRecordModel.AttributeValue = processParameters.Temperature.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                //完成条件
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Condition";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "完成条件";
                processTypeRecordModel.AttributeValue = processParameters.Condition.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                //电流
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Current";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "电流";
                processTypeRecordModel.AttributeValue = processParameters.Current.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);
                //功率
                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Power";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "功率";
                processTypeRecordModel.AttributeValue = processParameters.Power.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);

                // The same background write as the start records, followed by the base process
                // data update.
                AddProcessTypeRecord(ListProcessTypeRecordModels);

                //工艺完成数据插入
                AddProcessDataCollection();
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 存储密炼机进行工艺工位排料开始和工艺工位排料结束时间，制程  //用于大称量班报表统计
        /// </summary>
        /// <remarks>
        /// <para>异步方式记录密炼机排料开始时间</para>
        /// </remarks>
        protected void OnMixerDischargingStartTime()
        {
            try
            {
                // One record for the discharge start, keyed by the current process notify's order,
                // batch and step. In local mode these keys are whatever the notify holds at that
                // moment.
                List<AutoScale.Model.AWS.ProcessTypeRecordModel> ListProcessTypeRecordModels = new List<AutoScale.Model.AWS.ProcessTypeRecordModel>();

                //开始时间
                AutoScale.Model.AWS.ProcessTypeRecordModel processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "DischargingTime";
                processTypeRecordModel.AttributeID = "Start";
                processTypeRecordModel.AttributeName = "排料开始时间";
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);

                // Written on a background worker, so the stamp is taken now but stored later.
                AddProcessTypeRecord(ListProcessTypeRecordModels);
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 存储密炼机进行工艺工位排料开始和工艺工位排料结束时间，制程  //用于大称量班报表统计
        /// </summary>
        /// <remarks>
        /// <para>异步方式记录密炼机排料完成时间</para>
        /// </remarks>
        protected void OnMixerDischargingEndTime()
        {
            try
            {
                // One record for the discharge end, with the same keys as the start record so the
                // two can be paired.
                List<AutoScale.Model.AWS.ProcessTypeRecordModel> ListProcessTypeRecordModels = new List<AutoScale.Model.AWS.ProcessTypeRecordModel>();

                //结束时间
                AutoScale.Model.AWS.ProcessTypeRecordModel processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = SystemClass.RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "DischargingTime";
                processTypeRecordModel.AttributeID = "End";
                processTypeRecordModel.AttributeName = "排料结束时间";
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();
                ListProcessTypeRecordModels.Add(processTypeRecordModel);

                // After the end record, the base process data update runs, as it does after step
                // start and step end.
                AddProcessTypeRecord(ListProcessTypeRecordModels);

                //工艺完成数据插入
                AddProcessDataCollection();
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 更新工艺制程表数据和工艺制程属性表数据
        /// </summary>
        /// <param name="ListProcessTypeRecordModels"></param>
        protected void AddProcessTypeRecord(List<AutoScale.Model.AWS.ProcessTypeRecordModel> ListProcessTypeRecordModels)
        {
            try
            {
                // BackgroundWorker runs DoWork on a thread-pool thread, and RunWorkerAsync returns
                // at once. Each caller builds a new list, so no list is shared between writes.
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // The second argument is always false here, while the sampling task
                            // passes the DataCollectionUseMysql setting.
                            b_Process.AddProcessTypeRecord(ListProcessTypeRecordModels, false);
                        }
                        catch (Exception ex)
                        {
                            //添加错误信息记录
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.DATABASE);
                        }
                    };
                    b.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        b.Dispose();
                    };
                    // The worker is started inside the using block, which ends right away, and the
                    // completion handler disposes it again.
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        /// <summary>
        /// 清理工艺制程数据
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Batch"></param>
        protected void DeletePossibleProcessRemains(string WorkOrderNo, int Batch)
        {
            try
            {
                // Same background pattern. The order number and batch are captured by the
                // delegate, so later changes to the process notify do not change what is deleted.
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // Database errors are logged under DATABASE. btnProcess_Click does not
                            // wait for the delete before the process continues.
                            b_Process.DeletePossibleProcessRemains(WorkOrderNo, Batch);
                        }
                        catch (Exception ex)
                        {
                            //添加错误信息记录
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.DATABASE);
                        }
                    };
                    b.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                //添加错误信息记录
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }
        #endregion
        #endregion
        #endregion
        /// <summary>
        /// 更新工单状态
        /// </summary>
        /// <param name="workOrderModel"></param>
        protected override void OnUpdateWorkOrderState(AutoScale.Model.WorkOrderModel workOrderModel)
        {
            // Pass-through to the base work order state update, which the completion paths in this
            // class call with the computed OrderState.
            base.OnUpdateWorkOrderState(workOrderModel);
        }
    }
}
