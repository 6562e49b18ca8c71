/*
 * A WPF templated control serving as the base for automatic weighing templates. It holds the host,
 * deputy and liquid scales with their parameter models, an OPC server and device server, and
 * paired handles (a device-service group plus an OPC group, or a handshake object) for each PLC
 * signal: alarm lights, material-call handshakes, alarms, control points, reset, pause, ready,
 * connection state, auto/manual and weighed value. It also keeps many boolean run-state flags. The
 * code here wires the template's start button to RunButtonAttribute through bindings, scales its
 * font when the control is resized, and restyles it from MState. It also exposes four events
 * through custom accessors. OnApplyTemplate has to run before MState changes can reach the button,
 * because the setter skips all visual work while btnStart is null.
 */
using OPC.AutoWeighingSystem.Business.CustomConvert;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.CustomScale;
using OPC.AutoWeighingSystem.Business.Hardware.Printer.Example;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemEnum;
using OPC.AutoWeighingSystem.Business.Common;
using OPC.AutoWeighingSystem.Resource.OPCDevice;
using OPCDeviceService;
using OPCDeviceService.Device;
using OPCDeviceService.Handshake;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 自动称量交互的模板基类，提供给基础的功能，都必须继承该类再进行最后的实现
    /// </summary>
    [TemplatePart(Name = "PART_ButtonStart", Type = typeof(Button))]
    public partial class CustomTemplate : Control
    {
        /// <summary>
        /// Stays null until OnApplyTemplate finds a Button named PART_ButtonStart. The MState
        /// setter checks it before touching RunButtonAttribute.
        /// </summary>
        private Button btnStart;//开始按钮 ，把RunButtonAttribute与Button绑定在一起

        /// <summary>
        /// 基准称，称参数
        /// </summary>
        private ScaleGroupParamModel HostScaleParam;
        /// <summary>
        /// 基准称
        /// </summary>
        protected AutomaticScales HostScale;
        /// <summary>
        /// 联动称，称参数
        /// </summary>
        private ScaleGroupParamModel DeputyScaleParam;
        /// <summary>
        /// 联动称
        /// </summary>
        protected AutomaticScales DeputyScale;
        /// <summary>
        /// 胶秤，称参数
        /// </summary>
        private ScaleGroupParamModel LiquidScaleParam;
        /// <summary>
        /// 胶秤
        /// </summary>
        protected AutomaticScales LiquidScale;

        /// <summary>
        /// OPC服务端
        /// </summary>
        OPCDeviceService.Server OPCServer;

        /// <summary>
        /// Declared protected, unlike the private OPCServer handle, so derived templates can reach
        /// the device server directly.
        /// </summary>
        protected OPCDeviceService.Device.Server DeviceSeviceServer;

        /// <summary>
        /// PC和PLC通讯监测
        /// </summary>
        OPCDeviceService.Handshake.MonitorDevice PLCMDRunning;
        #region PLC组
        /// <summary>
        /// 报警灯，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceLightsSignal;
        /// <summary>
        /// 报警灯，OpcNetService创建的组
        /// </summary>
        OPCDeviceService.Group OPCGroupLightsSignal;
        /// <summary>
        /// A称 需求物料 开始闪烁  
        /// </summary>
        LightsSignal LSACalledMaterialON;
        /// <summary>
        /// A称 正在计量 基准秤经过控制点,计量阶段 
        /// </summary>
        LightsSignal LSAMeasurementlON;
        /// <summary>
        /// A称 关闭清料气缸
        /// </summary>
        LightsSignal LSADischargeReadyON;
        /// <summary>
        /// A称 称量阶段，到点放料闪烁
        /// </summary>
        LightsSignal LSADischargeON;
        /// <summary>
        /// A称 需求物料 开始闪烁
        /// </summary>
        LightsSignal LSACalledMaterialOFF;
        /// <summary>
        /// A称 正在计量
        /// </summary>
        LightsSignal LSAMeasurementlOFF;
        /// <summary>
        /// A称 关闭清料气缸
        /// </summary>
        LightsSignal LSADischargeReadyOFF;
        /// <summary>
        /// A称 称量阶段，到点放料闪烁
        /// </summary>
        LightsSignal LSADischargeOFF;

        /// <summary>
        /// B称 需求物料 开始闪烁  
        /// </summary>
        LightsSignal LSBCalledMaterialON;
        /// <summary>
        /// B称 正在计量 基准秤经过控制点,计量阶段 
        /// </summary>
        LightsSignal LSBMeasurementlON;
        /// <summary>
        /// B称 关闭清料气缸
        /// </summary>
        LightsSignal LSBDischargeReadyON;
        /// <summary>
        /// B称 称量阶段，到点放料闪烁
        /// </summary>
        LightsSignal LSBDischargeON;
        /// <summary>
        /// B称 需求物料 开始闪烁
        /// </summary>
        LightsSignal LSBCalledMaterialOFF;
        /// <summary>
        /// B称 正在计量
        /// </summary>
        LightsSignal LSBMeasurementlOFF;
        /// <summary>
        /// B称 关闭清料气缸
        /// </summary>
        LightsSignal LSBDischargeReadyOFF;
        /// <summary>
        /// B称 称量阶段，到点放料闪烁
        /// </summary>
        LightsSignal LSBDischargeOFF;
        #endregion
        #region PCPLC组
        /// <summary>
        /// PLC请求A需求物料控制，OPCDeviceService创建的设备
        /// </summary>
        public PLCRepuestHandshake PLCRepuestHandshakeACall;
        /// <summary>
        /// PC应答A需求物料控制，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServicePCHandShakeACall;
        /// <summary>
        /// PC应答A需求物料控制，OpcNetService创建的组
        /// </summary>
        OPCDeviceService.Group OPCGroupPCHandShakeACall;
        /// <summary>
        /// PLC请求B需求物料控制，OPCDeviceService创建的设备
        /// </summary>
        public PLCRepuestHandshake PLCRepuestHandshakeBCall;
        /// <summary>
        /// PC应答B需求物料控制，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServicePCHandShakeBCall;
        /// <summary>
        /// PC应答B需求物料控制，OpcNetService创建的组
        /// </summary>
        OPCDeviceService.Group OPCGroupPCHandShakeBCall;
        /// <summary>
        /// 故障报警，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceAlarm;
        /// <summary>
        /// 故障报警，OpcNetService创建的组
        /// </summary>
        OPCDeviceService.Group OPCGroupAlarm;
        /// <summary>
        /// PLC控制点，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServicePLCControlPoint;
        /// <summary>
        /// PLC控制点，OpcNetService创建的组
        /// </summary>
        OPCDeviceService.Group OPCGroupPLCControlPoint;
        /// <summary>
        /// PC反馈称量开始，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceMeasuringFlag;
        /// <summary>
        /// PC反馈称量开始，OpcNetService创建的组
        /// </summary>
        OPCDeviceService.Group OPCGroupMeasuringFlag;

        /// <summary>
        /// A秤加料完成，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceADischargeComplete;
        /// <summary>
        /// A秤加料完成2位控制，OPCDeviceService创建的设备
        /// </summary>
        PCRequestHandshake PCRequestHandshakeADischargeComplete;
        /// <summary>
        /// B秤加料完成，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceBDischargeComplete;
        /// <summary>
        /// B秤加料完成，OPCDeviceService创建的设备
        /// </summary>
        PCRequestHandshake PCRequestHandshakeBDischargeComplete;
        /// <summary>
        /// 请求系统复位，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceSystemReset;
        /// <summary>
        /// 请求系统复位，OPCDeviceService创建的设备
        /// </summary>
        PCRequestHandshake PCRequestHandshakeSystemReset;
        /// <summary>
        /// PC控制复位，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServicePCControlReset;
        /// <summary>
        /// PC控制复位，OpcNetService创建的组
        /// </summary>
        OPCDeviceService.Group OPCGroupPCControlReset;
        /// <summary>
        /// PC反馈计量结束，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceMeteringStop;
        /// <summary>
        /// PC反馈计量结束，OPCDeviceService创建的设备
        /// </summary>
        PCRequestHandshake PCRequestHandshakeMeteringStop;
        /// <summary>
        /// 暂停信号，OPC端开启的标志位，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServicePause;
        /// <summary>
        /// 暂停信号，OPC端开启的标志位，OpcNetService创建的组
        /// </summary>
        OPCDeviceService.Group OPCGroupPause;
        /// <summary>
        /// PC允许启动，OPC端开启的标志位，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServicePCReady;
        /// <summary>
        /// PC允许启动，OPC端开启的标志位，OpcNetService创建的组
        /// </summary>
        OPCDeviceService.Group OPCGroupPCReady;
        /// <summary>
        /// PLC通讯状态，OPCDeviceService创建的标志位
        /// </summary>
        OPCDeviceService.Device.Group DeviceServicePLCConnectionState;
        /// <summary>
        /// PLC通讯状态，OpcNetService创建的组
        /// </summary>
        OPCDeviceService.Group OPCGroupPLCConnectionState;
        /// <summary>
        /// 手自动状态，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceAuto_Manual;
        /// <summary>
        /// 手自动状态，OpcNetService创建的组
        /// </summary>
        OPCDeviceService.Group OPCGroupAuto_Manual;
        /// <summary>
        /// 一次称量值，OPCDeviceService创建的设备
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceScaleValue;
        /// <summary>
        /// 一次称量值，OpcNetService创建的组
        /// </summary>
        OPCDeviceService.Group OPCGroupScaleValue;
        #endregion

        /// <summary>
        /// 存储PLC日志
        /// </summary>
        protected ArrayList arrLog;
        /// <summary>
        ///系统管理人员基本信息(用在所有机型中)
        /// </summary>
        protected SystemSetting SystemSetting;
        /// <summary>
        /// 导出区域配置Excel文件所用到的数组(特殊定制，2019-3-19,要求所有区域采用唯一的id,唯一的name)
        /// //data,area_name,formula_name,ConfigType,system_name,material_code,material_name
        /// 计量区域(Area),配方号(FormulaSet),基准称(ScaleGroup),联动称(ScaleGroup),配方组(FormulaGroup)
        /// 计量设置(MeteringSetting),达标差值(StandardDeviation)
        /// </summary>
        protected string[] strLineNo;

        #region 可变参数
        //用于接收变量的 工单号 批次号 等
        //远程指令参数改变一定要先给计量系统配置成等待前取配置中心，此时就匹配完成，再改远程指令
        //(字符类型 可以在这 3个值上面进行修改 调用setvalue 指令)
        private WorkOrderChangeEventArgs workOrderChange;
        /// <summary>
        /// This field, the one above and the two below are the backing delegates for the four
        /// public events. The custom add and remove accessors combine handlers into them, so code
        /// inside the class can invoke them directly.
        /// </summary>
        private WorkBatchEventArgs workBatchChange;
        private MaterialMeterChangeEventArgs rubberMaterialChange;
        private MaterialMeterChangeEventArgs hostMaterialChange;
        #endregion
        /// <summary>
        /// 判断是否为暂停状态,查看设备信息用
        /// true为暂停，false为非暂停
        /// </summary>
        private bool isPause;
        /// <summary>
        /// 重要：特别注意，这些标志位在service命名空间下 StepMma操作，皮带秤，单秤，排序模式 就不用了因为框架不同， 且会在M00操作
        /// </summary>
        private bool isManualGluingA;//重要：A秤 手动进胶状态标志
        private bool isManualGluingB;//重要：B秤 手动进胶状态标志 
        // 重要： 手动进除胶标志，这部分思想在schedulemmastep的another命名空间下已被使用，值得借鉴
        private bool manualFlag1;
        private bool manualFlag2;
        private bool manualFlag3;
        private bool manualFlag4;
        private bool manualFlag5;
        // 开始计量声明 
        private bool startMeteringDeclaredA;
        // 开始计量声明 
        private bool startMeteringDeclaredB;
        // 允许计量 
        private bool allowMetering;
        // 配方需求状态跳转 
        private bool formulaDemandJump;
        // 松钮启动扫描计量;
        private bool releaseButtonStartScan;
        // 配方扫描；
        private bool formulaScan;
        // 开始选择配方(扫描计量环节取用)
        private bool startSelectFormula;
        // 开始扫描计量
        private bool startScanMetering;
        // 开始计量配方准备
        private bool startMeteringFormulaReady;
        // 开始暂停时的状态 
        private bool pauseStartState;
        //暂停和开始(暂停和开始这两个函数只在扫描计量环节中用了)
        private bool pauseAndStart;
        // 急停灯 
        private bool emergencyStopLight;
        // 急停按钮
        private bool emergencyStopButton;
        // 计量终止 
        private bool meteringStop;
        // 一次称量累计值
        private bool scaleValueAccumulated;
        // 复位
        private bool reset;
        //人工加胶A报警开关
        private bool manualGluingAlarmA;
        //人工加胶B报警开关
        private bool manualGluingAlarmB;
        //排序标志
        private bool sortFlag;

        // PC控制复位
        private bool pcControlReset;

        //含量监测反馈开启 
        private bool contentMonitorFeedback;

        // 扫描计量开启
        private bool scanMeteringEnabled;

        /// <summary>
        /// 构造方法
        /// </summary>
        static CustomTemplate()
        {
            // Runs once for the type, before any instance exists. The default style is looked up
            // under the CustomTemplateEx type key, so the template searched for PART_ButtonStart
            // comes from the style registered for that type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTemplate), new FrameworkPropertyMetadata(typeof(CustomTemplateEx)));
        }
        /// <summary>
        /// 重载Control的OnApplyTemplate
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base call comes first so the control's own template handling is done before the
            // named part is looked up.
            base.OnApplyTemplate();
            try
            {
                // GetTemplateChild returns null when the template has no element with this name,
                // and the check below handles that. An element of another type makes the cast
                // throw, which lands in the catch and leaves btnStart as it was.
                btnStart = (Button)GetTemplateChild("PART_ButtonStart");
                if (btnStart != null)
                {
                    // Only the click handler is wired in code. Everything visible about the button
                    // comes from the bindings that follow.
                    btnStart.Click += this.btnStart_Click;
                    //Title
                    Binding binding = new Binding("TitleName") { Source = RunButtonAttribute };
                    // Every binding uses RunButtonAttribute as its Source, so the button's
                    // content, colours, enabled state and font size are read from that one object.
                    // MState and OnRenderSizeChanged change the button only by writing these
                    // source properties.
                    BindingOperations.SetBinding(btnStart, ContentControl.ContentProperty, binding);
                    //Background
                    Binding binding1 = new Binding("Background") { Source = RunButtonAttribute };
                    BindingOperations.SetBinding(btnStart, BackgroundProperty, binding1);
                    //Foreground
                    Binding binding2 = new Binding("Foreground") { Source = RunButtonAttribute };
                    BindingOperations.SetBinding(btnStart, ForegroundProperty, binding2);
                    //IsEnabled
                    Binding binding3 = new Binding("Enable") { Source = RunButtonAttribute };
                    // IsEnabled follows Enable. Every case in the MState setter writes Enable =
                    // true, so no state shown here disables the button.
                    BindingOperations.SetBinding(btnStart, IsEnabledProperty, binding3);
                    //FontSize
                    Binding binding4 = new Binding("FontSize") { Source = RunButtonAttribute };
                    // FontSize is bound as well, so the height-based size computed in
                    // OnRenderSizeChanged reaches the button text.
                    BindingOperations.SetBinding(btnStart, FontSizeProperty, binding4);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown. A template without a usable start button
                // leaves the control without one instead of stopping the application.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Business);
            }
        }
        /// <summary>
        /// 这方法是框架设置大小的时候调用的方法，调用这个方法可以等比例的将文字放大缩小
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // The base call runs before the font calculation so normal size-change handling still
            // happens if the code below returns early or throws.
            base.OnRenderSizeChanged(sizeInfo);
            try
            {
                double newWidth = sizeInfo.NewSize.Width;
                double newHeight = sizeInfo.NewSize.Height;
                // Layout can report a zero size, for example before measuring or while collapsed.
                // Returning here keeps a zero or negative font size out of RunButtonAttribute.
                if (newWidth <= 0 || newHeight <= 0) return;
                // The font scales with the control's height only. A height of 50 gives FontSize
                // 20, and a height of 30 gives 12. Width has no effect apart from the zero check
                // above.
                RunButtonAttribute.FontSize = newHeight / 2.5;
            }
            catch (Exception ex)
            {
                // Resize errors are logged under the Business log type, the same as template
                // errors.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Business);
            }
        }
        /// <summary>
        /// 运行方式
        /// </summary>
        public RunningState MState
        {
            // The getter returns only _MState. It does not read the separate runningState field
            // that the setter also writes.
            get { return _MState; }
            set
            {
                // The value is stored before the null check, so it is kept even when the template
                // has not been applied yet. OnApplyTemplate does not re-run this switch, though,
                // so a state set that early is not shown on the button.
                _MState = value;
                // While btnStart is null, RunButtonAttribute and runningState stay unchanged. Only
                // _MState records the new value.
                if (btnStart != null)
                {
                    try
                    {
                        // Each case writes the same five properties from its own resource key and
                        // colour pair. A RunningState value with no case here leaves the button
                        // and runningState unchanged.
                        switch (value)
                        {
                            case RunningState.IDLE://空闲
                                // FindResource throws when the key is not found in application
                                // resources. The catch below then skips the rest of this case, so
                                // colours, Enable and runningState keep their previous values.
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0510").ToString();
                                RunButtonAttribute.Background = IDLEBackgroundColor;
                                RunButtonAttribute.Foreground = IDLEForegroundColor;
                                RunButtonAttribute.Enable = true;
                                // runningState is written last in each case, so it matches the new
                                // state only when every earlier assignment in that case succeeded.
                                runningState = RunningState.IDLE;
                                break;
                            case RunningState.Ready://就绪
                                // Ready follows the same pattern as IDLE, using its own resource
                                // key and the READY colour pair.
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0511").ToString();
                                RunButtonAttribute.Background = READYBackgroundColor;
                                RunButtonAttribute.Foreground = READYForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = RunningState.Ready;
                                break;
                            case RunningState.RUNNING://运行中
                                // RUNNING keeps the button enabled, so it can still be clicked
                                // during a run.
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0512").ToString();
                                RunButtonAttribute.Background = RUNNINGBackgroundColor;
                                RunButtonAttribute.Foreground = RUNNINGForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = RunningState.RUNNING;
                                break;
                            case RunningState.Pause://暂停
                                // Pause also leaves the button enabled, using the PAUSE colour
                                // pair.
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0513").ToString();
                                RunButtonAttribute.Background = PAUSEBackgroundColor;
                                RunButtonAttribute.Foreground = PAUSEForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = RunningState.Pause;
                                break;
                            case RunningState.MANUAL://手动
                                // MANUAL uses its own resource key and colour pair, and like every
                                // other case it keeps the button enabled.
                                RunButtonAttribute.TitleName = Application.Current.FindResource("W0515").ToString();
                                RunButtonAttribute.Background = MANUALBackgroundColor;
                                RunButtonAttribute.Foreground = MANUALForegroundColor;
                                RunButtonAttribute.Enable = true;
                                runningState = RunningState.MANUAL;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors raised while changing state are logged under the System log type,
                        // while the template and resize handlers use Business.
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.System);
                    }
                }
            }
        }

        /// <summary>
        /// 启动配方(工单号，批次号，基准下限、上限，联动下限、上限)
        /// </summary>
        public event WorkOrderChangeEventArgs WorkOrderChange
        {
            // Subscribers are combined into the private workOrderChange delegate and removed from
            // it. Removing a handler that was never added leaves the delegate unchanged.
            add { workOrderChange += value; }
            remove { workOrderChange -= value; }
        }
        /// <summary>
        /// 启动配方(工单号，批次号，基准下限、上限，联动下限、上限)
        /// </summary>
        public event WorkBatchEventArgs WorkBatchChange
        {
            // Handlers are stored in workBatchChange in the same way as for WorkOrderChange.
            add { workBatchChange += value; }
            remove { workBatchChange -= value; }
        }
        /// <summary>
        /// 切换测量对象, 获取当前待测胶鞋物料信息(增加亊件)(这个是dispatch控制器调度使用)
        /// </summary>
        public event MaterialMeterChangeEventArgs RubberMaterialChange
        {
            // Rubber material handlers go into rubberMaterialChange. This event shares its
            // delegate type with HostMaterialChange but keeps a separate field, so the two
            // subscriber lists never mix.
            add { rubberMaterialChange += value; }
            remove { rubberMaterialChange -= value; }
        }
        /// <summary>
        /// 切换测量对象, 获取当前待测胶片物料信息(增加亊件)(这个是dispatch控制器调度使用)
        /// </summary>
        public event MaterialMeterChangeEventArgs HostMaterialChange
        {
            // Host material handlers go into hostMaterialChange, kept apart from the rubber
            // material subscribers.
            add { hostMaterialChange += value; }
            remove { hostMaterialChange -= value; }
        }
    }
}
