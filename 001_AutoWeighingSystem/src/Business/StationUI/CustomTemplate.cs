/*
 * A WPF templated control whose start button shows the line's running state through its caption,
 * colours, enabled flag and font size. OnApplyTemplate finds the PART_ButtonStart button, hooks
 * its click handler and binds those button properties to the control's own dependency properties.
 * Setting MState then runs on the button's dispatcher, rewrites those properties and copies the
 * state to the runningState member and to SystemClass.RealTimeValue. The template must be applied
 * before MState changes; otherwise only _MState is stored and the button is not updated. The rest
 * of the class holds fields and events for PLC signals, handshakes, device groups and the host,
 * deputy and liquid scales.
 */
using System;
using System.Collections;
using AutoScale.BLL;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Model;
using DeviceService;
using AutoWeighingSystem.Business.PropertyUI;
using DeviceService.Device;
using DeviceService.Handshake;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.CustomScale;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using LEDDeviceService;

namespace AutoWeighingSystem.Business.CustomMachine
{
    #region 称量控件
    [TemplatePart(Name = "PART_ButtonStart", Type = typeof(Button))]
    public partial class CustomTemplate : System.Windows.Controls.Control
    {
        #region 公用状态
        /// <summary>
        /// Overrides the default style key so that WPF applies the style keyed by the
        /// CustomTemplate type; without it the control would use its base class's style and might
        /// render no template.
        /// </summary>
        static CustomTemplate()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
             typeof(CustomTemplate), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }
        /// <summary>
        /// Called once the PLC has confirmed the system-ready signal, before the line starts
        /// running.
        /// </summary>
        public virtual void OnSystemReadyONPre()
        {
        }
        /// <summary>
        /// If the template has no element named PART_ButtonStart, btnStart stays null, so no click
        /// handler or binding is attached and every MState case skips its visual update.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            btnStart = (Button)GetTemplateChild("PART_ButtonStart");
            if (btnStart != null)
            {
                // The handler is added each time a template is applied; the button from the new
                // template is the one that gets wired.
                btnStart.Click += new RoutedEventHandler(btnStart_Click);
                // Each binding sets Source to this, so it reads this control's properties whatever
                // the DataContext is. The paths use the registered names (TitleName, b_Color,
                // f_Color, btnEnable, btnFontSize), not the static field names.
                btnStart.SetBinding(Button.ContentProperty, new Binding("TitleName") { Source = this });
                btnStart.SetBinding(Button.BackgroundProperty, new Binding("b_Color") { Source = this });
                btnStart.SetBinding(Button.ForegroundProperty, new Binding("f_Color") { Source = this });
                btnStart.SetBinding(Button.IsEnabledProperty, new Binding("btnEnable") { Source = this });
                btnStart.SetBinding(Button.FontSizeProperty, new Binding("btnFontSize") { Source = this });
            }
        }
        /// <summary>
        /// The caption defaults to the string "IDEL" until MState is set. The callback writes the
        /// new value back through the wrapper; because that value equals the current one, WPF
        /// raises no further change, so the callback does not loop.
        /// </summary>
        public static readonly DependencyProperty xTitleName =
            DependencyProperty.Register("TitleName", typeof(string), typeof(CustomTemplate),
                new PropertyMetadata("IDEL", (p, args) =>
                {
                    CustomTemplate ctl = (CustomTemplate)p;
                    ctl.TitleName = (string)args.NewValue;
                }));

        public string TitleName
        {
            get { return (string)GetValue(xTitleName); }
            set { SetValue(xTitleName, value); }
        }
        /// <summary>
        /// The default background is RGB(230,146,4), the same orange that the IDLE and Pause states
        /// use. A metadata default is one brush instance shared by every CustomTemplate.
        /// </summary>
        public static readonly DependencyProperty xb_Color =
            DependencyProperty.Register("b_Color", typeof(Brush), typeof(CustomTemplate),
                new PropertyMetadata(new SolidColorBrush(Color.FromRgb(230, 146, 4)),
                    (p, args) =>
                    {

                        CustomTemplate ctl = (CustomTemplate)p;
                        ctl.b_Color = (Brush)args.NewValue;
                    }));

        public Brush b_Color
        {
            get { return (Brush)GetValue(xb_Color); }
            set { SetValue(xb_Color, value); }
        }
        /// <summary>
        /// The default foreground is white, which matches the IDLE, Ready and MANUAL states.
        /// </summary>
        public static readonly DependencyProperty xf_Color =
           DependencyProperty.Register("f_Color", typeof(Brush), typeof(CustomTemplate),
               new PropertyMetadata(new SolidColorBrush(Colors.White),
                   (p, args) =>
                   {
                       CustomTemplate ctl = (CustomTemplate)p;
                       ctl.f_Color = (Brush)args.NewValue;
                   }));

        public Brush f_Color
        {
            get { return (Brush)GetValue(xf_Color); }
            set { SetValue(xf_Color, value); }
        }
        /// <summary>
        /// The enabled flag defaults to true, and every MState case also sets it to true, so the
        /// button stays clickable in all five states.
        /// </summary>
        public static readonly DependencyProperty xbtnEnable =
           DependencyProperty.Register("btnEnable", typeof(bool), typeof(CustomTemplate),
               new PropertyMetadata(true,
                   (p, args) =>
                   {
                       CustomTemplate ctl = (CustomTemplate)p;
                       ctl.btnEnable = (bool)args.NewValue;
                   }));
        public bool btnEnable
        {
            get { return (bool)GetValue(xbtnEnable); }
            set { SetValue(xbtnEnable, value); }
        }
        /// <summary>
        /// The font size defaults to 12.0 and is not changed by MState.
        /// </summary>
        public static readonly DependencyProperty xbtnFontSize =
           DependencyProperty.Register("btnFontSize", typeof(double), typeof(CustomTemplate),
               new PropertyMetadata(12.0,
                   (p, args) =>
                   {
                       CustomTemplate ctl = (CustomTemplate)p;
                       ctl.btnFontSize = (double)args.NewValue;
                   }));

        public double btnFontSize
        {
            get { return (double)GetValue(xbtnFontSize); }
            set { SetValue(xbtnFontSize, value); }
        }
        /// <summary>
        /// The setter stores _MState before anything else, so the getter returns the new state even
        /// when the button is missing or the value matches none of the cases. A value outside the
        /// five handled states changes only _MState.
        /// </summary>
        public AutoWeighingSystem.Business.PropertyUI.RunningState MState
        {
            get { return _MState; }
            set
            {
                _MState = value;
                switch (value)
                {
                    case AutoWeighingSystem.Business.PropertyUI.RunningState.IDLE:
                        if (btnStart != null)
                        {
                            // Dispatcher.Invoke is synchronous, so the caller waits until the UI
                            // thread has applied the change. This lets a non-UI thread set MState,
                            // since dependency properties may only be set on the thread that owns
                            // the control.
                            btnStart.Dispatcher.Invoke(new Action(() =>
                               {
                                   TitleName = "IDLE";
                                   b_Color = new SolidColorBrush(Color.FromRgb(230, 146, 4));
                                   f_Color = new SolidColorBrush(Colors.White);
                                   btnEnable = true;
                                   runningState = PropertyUI.RunningState.IDLE;
                                   // The state is also written to the shared
                                   // SystemClass.RealTimeValue so other code can read it without a
                                   // reference to the control. This happens only when btnStart
                                   // exists.
                                   SystemClass.RealTimeValue.runningState = PropertyUI.RunningState.IDLE;
                               }));
                        }
                        break;
                    // Ready shows a dark blue background (0,51,153) with white text.
                    case AutoWeighingSystem.Business.PropertyUI.RunningState.Ready:
                        if (btnStart != null)
                        {
                            btnStart.Dispatcher.Invoke(new Action(() =>
                             {
                                 TitleName = "READY";
                                 b_Color = new SolidColorBrush(Color.FromRgb(0, 51, 153));
                                 f_Color = new SolidColorBrush(Colors.White);
                                 btnEnable = true;
                                 runningState = PropertyUI.RunningState.Ready;
                                 SystemClass.RealTimeValue.runningState = PropertyUI.RunningState.Ready;
                             }));
                        }
                        break;
                    // RUNNING shows a green background (102,204,0) with black text.
                    case AutoWeighingSystem.Business.PropertyUI.RunningState.RUNNING:
                        if (btnStart != null)
                        {
                            btnStart.Dispatcher.Invoke(new Action(() =>
                            {
                                TitleName = "RUNNING";
                                b_Color = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                                f_Color = new SolidColorBrush(Colors.Black);
                                btnEnable = true;
                                runningState = PropertyUI.RunningState.RUNNING;
                                SystemClass.RealTimeValue.runningState = PropertyUI.RunningState.RUNNING;
                            }));
                        }
                        break;
                    // Pause uses the same orange background as IDLE. Only the black text sets it
                    // apart from IDLE's white text.
                    case AutoWeighingSystem.Business.PropertyUI.RunningState.Pause:
                        if (btnStart != null)
                        {
                            btnStart.Dispatcher.Invoke(new Action(() =>
                            {
                                TitleName = "PAUSE";
                                b_Color = new SolidColorBrush(Color.FromRgb(230, 146, 4));
                                f_Color = new SolidColorBrush(Colors.Black);
                                btnEnable = true;
                                runningState = PropertyUI.RunningState.Pause;
                                SystemClass.RealTimeValue.runningState = PropertyUI.RunningState.Pause;
                            }));
                        }
                        break;
                    // MANUAL uses the same green as RUNNING. The white text sets it apart from
                    // RUNNING's black text.
                    case AutoWeighingSystem.Business.PropertyUI.RunningState.MANUAL:
                        if (btnStart != null)
                        {
                            btnStart.Dispatcher.Invoke(new Action(() =>
                            {
                                TitleName = "MANUAL";
                                b_Color = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                                f_Color = new SolidColorBrush(Colors.White);
                                btnEnable = true;
                                runningState = PropertyUI.RunningState.MANUAL;
                                SystemClass.RealTimeValue.runningState = PropertyUI.RunningState.MANUAL;
                            }));
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion


        #region 称量变量
        /// <summary>
        /// The formula type codes are strings: rubber is "0", host "1", deputy "2" and liquid "3".
        /// JCScaleTypeEnum reuses the first three, so scale type "2", for example, names the deputy
        /// scale.
        /// </summary>
        protected const string hostFormulaType = "1";
        protected const string deputyFormulaType = "2";
        protected const string liquidFormulaType = "3";
        protected const string rubberFormulaType = "0";
        /// <summary>
        /// This is assigned only in OnApplyTemplate and is null until a template containing
        /// PART_ButtonStart has been applied.
        /// </summary>
        private Button btnStart;
        private DeviceService.Device.DeviceService deviceService;

        private DeviceService.Device.Group gScaleValue;
        private DeviceService.Device.Group gMeasurement;
        private DeviceService.Device.Group gAlarm;
        private DeviceService.Device.Group gHandshake;
        private DeviceService.Device.Group gHelixFanAlarm;
        private DeviceService.Device.Group gHelixMaterialLevelAlarm;
        private DeviceService.Device.Group gSystemDoubleParameter;
        /// <summary>
        /// These are protected, so they can be reached from derived controls.
        /// </summary>
        protected string[] strLineNo;
        protected ArrayList arrLog;
        protected ArrayList arrLogLines;
        private ArrayList showInfo;
        private ArrayList listString;
        //刷新进度
        private RefreshScheduleEventArgs refreshSchedule;
        /// <summary>
        /// Raised when the work-order schedule changes, so the windows refresh it.
        /// </summary>
        public event RefreshScheduleEventArgs RefreshSchedule { add { refreshSchedule += value; } remove { refreshSchedule -= value; } }
        //批次开始虚拟投料
        private WorkBatchEventArgs updateWorkBatch;
        /// <summary>
        /// Raised when a batch formula is loaded (virtual feeding).
        /// </summary>
        public event WorkBatchEventArgs UpdateWorkBatch { add { updateWorkBatch += value; } remove { updateWorkBatch -= value; } }
        #region 修改投料状态
        //Rubber物料投料状态[Meter-B]
        private MaterialMeterChangeEventArgs rubberMaterialChange;
        /// <summary>
        /// The explicit accessors add handlers to and remove them from the private delegate field;
        /// the event is raised by invoking that field.
        /// </summary>
        public event MaterialMeterChangeEventArgs RubberMaterialChange { add { rubberMaterialChange += value; } remove { rubberMaterialChange -= value; } }
        //Host物料投料状态[Meter-A]
        private MaterialMeterChangeEventArgs batching;
        /// <summary>
        /// This event's backing field is named batching, not hostMaterialChange, so raise it
        /// through batching.
        /// </summary>
        public event MaterialMeterChangeEventArgs HostMaterialChange { add { batching += value; } remove { batching -= value; } }
        /// <summary>
        /// 磅秤类型（与ScaleGroupParamModel.ScaleType相同）
        /// </summary>
        protected static class JCScaleTypeEnum
        {
            /// <summary>
            /// These constants alias the formula type codes, so a scale-type string can be compared
            /// against them or against the formula type constants with the same result.
            /// </summary>
            public const string 主磅秤 = hostFormulaType;
            public const string 副磅秤 = deputyFormulaType;
            public const string 液体磅 = liquidFormulaType;
        }
        #endregion
        #endregion

        #region 全局变量

        #region PC-》PLC 有无投料指令
        /// <summary>
        /// 有无投料指令
        /// </summary>
        private FatekProtocol FpConnectionStatus;
        #endregion

        #region 读取设备集合
        /// <summary>
        /// Declared here; this class body gives it no value.
        /// </summary>
        private MoreDeviceRead RealTimeReadValue;
        #endregion

        #region 顶层业务
        /// <summary>
        /// 顶层-PLC运行状态监控
        /// </summary>
        private MonitorDevice MDPLCRUNNING;
        /// <summary>
        /// The FatekProtocol members below are declared in ON/OFF pairs. This class body only
        /// declares them and does not assign them.
        /// </summary>
        private FatekProtocol FpPauseON;
        private FatekProtocol FpPauseOFF;
        private MonitorDevice MDCallLocal;
        private MonitorDevice MDCallRemote;
        private MonitorDevice MDPLCAUTO;
        private MonitorDevice MDPLCManual;
        private FatekProtocol FpAutoManual;
        private FatekProtocol FpSystemReadyON;
        private FatekProtocol FpSystemReadyOFF;
        /// <summary>
        /// 对PLC的保护措施
        /// </summary>
        private DeviceService.Device.Group RestartGroup;
        /// <summary>
        /// Declared alongside RestartGroup. No initialization appears in this class body.
        /// </summary>
        private PCRequestHandshake H_Restart;

        private DeviceService.Device.Group SystemResetGroup;
        /// <summary>
        /// This is a MoreDeviceWrite, unlike the read-side RealTimeReadValue, and is declared next
        /// to SystemResetGroup.
        /// </summary>
        private MoreDeviceWrite SystemResetValue;
        private DeviceService.Device.Group MeteringStopGroup;
        private PCRequestHandshake H_MeteringStop;
        #endregion

        #region PC呼叫PLC进行投料
        private FatekProtocol FpCall_AON;
        private FatekProtocol FpCall_AOFF;
        private FatekProtocol FpCall_BON;
        private FatekProtocol FpCall_BOFF;
        /// <summary>
        /// The two call handshakes use the PLCRepuestHandshake type, whereas the restart,
        /// metering-stop and discharge-complete handshakes use PCRequestHandshake.
        /// </summary>
        private PLCRepuestHandshake H_CallA;
        private PLCRepuestHandshake H_CallB;
        #endregion

        #region 启动、停止投料握手信号
        private FatekProtocol FpACallON;
        private FatekProtocol FpACallOFF;
        private FatekProtocol FpBCallON;
        private FatekProtocol FpBCallOFF;
        private FatekProtocol FpAMeteringON;
        private FatekProtocol FpAMeteringOFF;
        private FatekProtocol FpBMeteringON;
        private FatekProtocol FpBMeteringOFF;
        #endregion
        #region 是否可以称量
        private FatekProtocol FpADischargeON;
        private FatekProtocol FpADischargeOFF;
        private FatekProtocol FpBDischargeON;
        private FatekProtocol FpBDischargeOFF;
        #endregion
        #region 料秤排放准备
        private FatekProtocol FpDischargeReadyON;
        private FatekProtocol FpDischargeReadyOFF;
        private FatekProtocol FpDischargeBReadyON;
        private FatekProtocol FpDischargeBReadyOFF;
        #endregion
        #region 计量完成
        private DeviceService.Device.Group DischargeCompleteGroup;
        /// <summary>
        /// There are two discharge-complete group and handshake pairs, one plain and one prefixed
        /// Remote; they are kept as separate fields.
        /// </summary>
        private PCRequestHandshake H_DischargeComplete;
        private DeviceService.Device.Group RemoteDischargeCompleteGroup;
        private PCRequestHandshake H_RemoteDischargeComplete;
        #endregion
        #region 称量参数
        /// <summary>
        /// Each of the three scale types has a ScaleGroupParamModel and an AutomaticScales member:
        /// host, deputy and liquid, the same three as JCScaleTypeEnum. The scale objects are
        /// protected so derived controls can use them.
        /// </summary>
        private ScaleGroupParamModel HostScaleParam;
        protected AutomaticScales HostScale;
        private ScaleGroupParamModel DeputyScaleParam;
        protected AutomaticScales DeputyScale;
        private ScaleGroupParamModel LiquidScaleParam;
        protected AutomaticScales LiquidScale;
        #endregion

        #region 过橡胶流道标志
        /// <summary>
        /// These two flags start at the bool default of false. bIsInA and bIsInB below also start
        /// false, set explicitly.
        /// </summary>
        private bool bnowState_A;
        private bool bnowState_B;
        #region 投料信号
        /// <summary>
        /// 橡胶投料信号
        /// </summary>
        private bool xj_h;
        /// <summary>
        /// 料粉投料信号
        /// </summary>
        private bool lf_h;
        /// <summary>
        /// 是否过A流道[橡胶]
        /// </summary>
        private bool bIsInA = false;
        /// <summary>
        /// 是否过B流道[料粉]
        /// </summary>
        private bool bIsInB = false;
        #endregion
        /// <summary>
        /// 橡胶秤及输送信号（RubberUploadStart…FeedingConveyor）
        /// </summary>
        private bool rubberUploadStart, rubberUploadRequest, rubberCallStart, rubberCallRequest, rubber_AUTO, rubber_MANUAL, rubberLaser, rubberDeliverLaser, measuringConveyor, feedingConveyor;
        #endregion
        #endregion


        #region 阻塞：P-》P

        /// <summary>
        /// 物料平衡是否需要重新
        /// </summary>
        private bool isReCheckBalance = false;
        /// <summary>
        /// Like isReCheckBalance, this starts false; the two flags are declared as a pair.
        /// </summary>
        private bool isReCheckBalance_Next = false;
        #endregion

    }
    #endregion
}
