/*
 * Holds the backing state for AlarmNotify, a partial class that declares INotifyPropertyChanged:
 * four message strings, a dictionary of major machine alarms, two suction-funnel switches and a
 * long run of boolean alarm flags. Every boolean flag starts false and every message string starts
 * empty, so a new instance reports no alarm until something writes a value. The flags are grouped
 * by equipment: host, deputy and liquid scales, twelve metering-overproof slots per scale, low
 * material levels for two areas, area control equipment, rubber feeding, the internal mixer,
 * induced-draft fans and the host and deputy helix level gauges. Writing a field raises no
 * PropertyChanged by itself, so change notification has to come from whatever code assigns these
 * fields. The nested delegate type fixes the signature, a scale type and a message string, for
 * alarm callbacks.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace AutoWeighingSystem.Business.PropertyUI
{
    public partial class AlarmNotify : INotifyPropertyChanged
    {
        #region 构造函数

        /// <summary>
        /// The constructor body is empty; every default, including the empty ImportantAlarm
        /// dictionary, comes from field initializers, which run before this body on each
        /// construction.
        /// </summary>
        public AlarmNotify()
        {

        }

        //重大机械报警信息
        public Dictionary<string, string> ImportantAlarm = new Dictionary<string, string>();

        /// <summary>
        /// 主机、副机吸料漏斗报警：为真时称量不停止
        /// </summary>
        public bool HostSuctionFunnel { get; set; }
        /// <summary>
        /// Deputy counterpart of HostSuctionFunnel. Both are auto-properties that start false, and
        /// setting either one notifies no listener.
        /// </summary>
        public bool DeputySuctionFunnel { get; set; }

        #endregion

        #region 变量

        /// <summary>
        /// The message texts start as empty strings rather than null, so reading or concatenating
        /// them before any alarm has been recorded yields an empty result instead of a
        /// NullReferenceException on members such as Length.
        /// </summary>
        private string _ErrorMassage = "";
        private string _AlarmMassage = "";
        /// <summary>
        /// The alarm time is kept as text, so its format is whatever the writer chose, and two
        /// times cannot be compared chronologically without parsing them first.
        /// </summary>
        private string _AlarmTime = "";
        /// <summary>
        /// Stored independently of the ImportantAlarm dictionary: writing one leaves the other
        /// unchanged.
        /// </summary>
        private string _ImportantMassage = "";

        /// <summary>
        /// Per-scale alarm block of eight flags each for the host, deputy and liquid scales. Host
        /// and deputy carry the same eight conditions in the same order; the liquid block replaces
        /// the blower, vibration and bucket-motion motor overloads with a single motor overload, a
        /// below-1% hopper weight and an emergency stop.
        /// </summary>
        private bool _HostTimeout = false;                                      //主机大料超时报警
        private bool _HostBlowerOverload = false;                               //主机风机过载
        private bool _HostVibrationMotorOverload = false;                       //主机振动电机过载
        private bool _HostSaidReadValueOverRange = false;                       //主机读数超范围
        private bool _HostCommunicationAnomaly = false;                         //主机跟秤通讯异常
        private bool _HostMiddleBucketMotionMotorOverload = false;              //主机中间斗运动电机过载
        private bool _HostScrap = false;                                        //主机废料
        /// <summary>
        /// The lower-case m in middleBucket recurs in the deputy and liquid names, so anything that
        /// looks these fields up by name must match that exact spelling.
        /// </summary>
        private bool _HostmiddleBucketScrap = false;                            //主机中间斗废料
        private bool _DeputyTimeout = false;                                    //副机大料超时报警
        private bool _DeputyBlowerOverload = false;                             //副机风机过载
        private bool _DeputyVibrationMotorOverload = false;                     //副机振动电机过载
        private bool _DeputySaidReadValueOverRange = false;                     //副机读数超范围
        private bool _DeputyCommunicationAnomaly = false;                       //副机跟秤通讯异常
        private bool _DeputyMiddleBucketMotionMotorOverload = false;            //副机中间斗运动电机过载
        private bool _DeputyScrap = false;                                      //副机废料
        private bool _DeputymiddleBucketScrap = false;                          //副机中间斗废料
        private bool _LiquidTimeout = false;                                    //液体大料超时报警
        private bool _LiquidMotorOverload = false;                              //液体电机过载
        private bool _LiquidStressShortage = false;                             //液体料斗称量值不足1%
        private bool _LiquidSaidReadValueOverRange = false;                     //液体手读数超范围
        private bool _LiquidCommunicationAnomaly = false;                       //液体跟秤通讯异常
        private bool _LiquidEmergencyStop = false;                              //液体急停
        private bool _LiquidScrap = false;                                      //液体废料
        private bool _LiquidmiddleBucketScrap = false;                          //液体中间斗废料
        
        /// <summary>
        /// Metering-overproof flags, twelve per scale, numbered 1 to 12 without zero padding. Host,
        /// deputy and liquid use identical numbering, so slot n of a scale maps to suffix _NO_n;
        /// for example the liquid scale's fifth slot is _LiquidMeteringOverproof_NO_5. That makes
        /// 36 flags in this group.
        /// </summary>
        private bool _HostMeteringOverproof_NO_1 = false;                       //主机配料过量1
        private bool _HostMeteringOverproof_NO_2 = false;                       //主机配料过量2
        private bool _HostMeteringOverproof_NO_3 = false;                       //主机配料过量3
        private bool _HostMeteringOverproof_NO_4 = false;                       //主机配料过量4
        private bool _HostMeteringOverproof_NO_5 = false;                       //主机配料过量5
        private bool _HostMeteringOverproof_NO_6 = false;                       //主机配料过量6
        private bool _HostMeteringOverproof_NO_7 = false;                       //主机配料过量7
        private bool _HostMeteringOverproof_NO_8 = false;                       //主机配料过量8
        private bool _HostMeteringOverproof_NO_9 = false;                       //主机配料过量9
        private bool _HostMeteringOverproof_NO_10 = false;                      //主机配料过量10
        private bool _HostMeteringOverproof_NO_11 = false;                      //主机配料过量11
        private bool _HostMeteringOverproof_NO_12 = false;                      //主机配料过量12
        private bool _DeputyMeteringOverproof_NO_1 = false;                     //副机配料过量1
        private bool _DeputyMeteringOverproof_NO_2 = false;                     //副机配料过量2
        private bool _DeputyMeteringOverproof_NO_3 = false;                     //副机配料过量3
        private bool _DeputyMeteringOverproof_NO_4 = false;                     //副机配料过量4
        private bool _DeputyMeteringOverproof_NO_5 = false;                     //副机配料过量5
        private bool _DeputyMeteringOverproof_NO_6 = false;                     //副机配料过量6
        private bool _DeputyMeteringOverproof_NO_7 = false;                     //副机配料过量7
        private bool _DeputyMeteringOverproof_NO_8 = false;                     //副机配料过量8
        private bool _DeputyMeteringOverproof_NO_9 = false;                     //副机配料过量9
        private bool _DeputyMeteringOverproof_NO_10 = false;                    //副机配料过量10
        private bool _DeputyMeteringOverproof_NO_11 = false;                    //副机配料过量11
        private bool _DeputyMeteringOverproof_NO_12 = false;                    //副机配料过量12
        private bool _LiquidMeteringOverproof_NO_1 = false;                     //液体配料过量1
        private bool _LiquidMeteringOverproof_NO_2 = false;                     //液体配料过量2
        private bool _LiquidMeteringOverproof_NO_3 = false;                     //液体配料过量3
        private bool _LiquidMeteringOverproof_NO_4 = false;                     //液体配料过量4
        private bool _LiquidMeteringOverproof_NO_5 = false;                     //液体配料过量5
        private bool _LiquidMeteringOverproof_NO_6 = false;                     //液体配料过量6
        private bool _LiquidMeteringOverproof_NO_7 = false;                     //液体配料过量7
        private bool _LiquidMeteringOverproof_NO_8 = false;                     //液体配料过量8
        private bool _LiquidMeteringOverproof_NO_9 = false;                     //液体配料过量9
        private bool _LiquidMeteringOverproof_NO_10 = false;                    //液体配料过量10
        private bool _LiquidMeteringOverproof_NO_11 = false;                    //液体配料过量11
        private bool _LiquidMeteringOverproof_NO_12 = false;                    //液体配料过量12
        
        /// <summary>
        /// Low-level hopper signals for area one: twelve material hoppers followed by eight liquid
        /// hoppers, 20 flags in all. Material numbering runs 1 to 12 and liquid numbering restarts
        /// at 1.
        /// </summary>
        private bool _OneAreaLowDataLevel_NO_1 = false;                         //物料1料斗低料位信号
        private bool _OneAreaLowDataLevel_NO_2 = false;                         //物料2料斗低料位信号
        private bool _OneAreaLowDataLevel_NO_3 = false;                         //物料3料斗低料位信号
        private bool _OneAreaLowDataLevel_NO_4 = false;                         //物料4料斗低料位信号
        private bool _OneAreaLowDataLevel_NO_5 = false;                         //物料5料斗低料位信号
        private bool _OneAreaLowDataLevel_NO_6 = false;                         //物料6料斗低料位信号
        private bool _OneAreaLowDataLevel_NO_7 = false;                         //物料7料斗低料位信号
        private bool _OneAreaLowDataLevel_NO_8 = false;                         //物料8料斗低料位信号
        private bool _OneAreaLowDataLevel_NO_9 = false;                         //物料9料斗低料位信号
        private bool _OneAreaLowDataLevel_NO_10 = false;                        //物料10料斗低料位信号
        private bool _OneAreaLowDataLevel_NO_11 = false;                        //物料11料斗低料位信号
        private bool _OneAreaLowDataLevel_NO_12 = false;                        //物料12料斗低料位信号
        private bool _OneAreaLiquidLowDataLevel_NO_1 = false;                   //液体1料斗低料位信号
        private bool _OneAreaLiquidLowDataLevel_NO_2 = false;                   //液体2料斗低料位信号
        private bool _OneAreaLiquidLowDataLevel_NO_3 = false;                   //液体3料斗低料位信号
        private bool _OneAreaLiquidLowDataLevel_NO_4 = false;                   //液体4料斗低料位信号
        private bool _OneAreaLiquidLowDataLevel_NO_5 = false;                   //液体5料斗低料位信号
        private bool _OneAreaLiquidLowDataLevel_NO_6 = false;                   //液体6料斗低料位信号
        private bool _OneAreaLiquidLowDataLevel_NO_7 = false;                   //液体7料斗低料位信号
        private bool _OneAreaLiquidLowDataLevel_NO_8 = false;                   //液体8料斗低料位信号

        /// <summary>
        /// Area two repeats area one's layout exactly, twelve material and eight liquid flags.
        /// Their trailing comments match area one's word for word, so only the OneArea or TwoArea
        /// prefix tells the two sets apart.
        /// </summary>
        private bool _TwoAreaLowDataLevel_NO_1 = false;                         //物料1料斗低料位信号
        private bool _TwoAreaLowDataLevel_NO_2 = false;                         //物料2料斗低料位信号
        private bool _TwoAreaLowDataLevel_NO_3 = false;                         //物料3料斗低料位信号
        private bool _TwoAreaLowDataLevel_NO_4 = false;                         //物料4料斗低料位信号
        private bool _TwoAreaLowDataLevel_NO_5 = false;                         //物料5料斗低料位信号
        private bool _TwoAreaLowDataLevel_NO_6 = false;                         //物料6料斗低料位信号
        private bool _TwoAreaLowDataLevel_NO_7 = false;                         //物料7料斗低料位信号
        private bool _TwoAreaLowDataLevel_NO_8 = false;                         //物料8料斗低料位信号
        private bool _TwoAreaLowDataLevel_NO_9 = false;                         //物料9料斗低料位信号
        private bool _TwoAreaLowDataLevel_NO_10 = false;                        //物料10料斗低料位信号
        private bool _TwoAreaLowDataLevel_NO_11 = false;                        //物料11料斗低料位信号
        private bool _TwoAreaLowDataLevel_NO_12 = false;                        //物料12料斗低料位信号
        private bool _TwoAreaLiquidLowDataLevel_NO_1 = false;                   //液体1料斗低料位信号
        private bool _TwoAreaLiquidLowDataLevel_NO_2 = false;                   //液体2料斗低料位信号
        private bool _TwoAreaLiquidLowDataLevel_NO_3 = false;                   //液体3料斗低料位信号
        private bool _TwoAreaLiquidLowDataLevel_NO_4 = false;                   //液体4料斗低料位信号
        private bool _TwoAreaLiquidLowDataLevel_NO_5 = false;                   //液体5料斗低料位信号
        private bool _TwoAreaLiquidLowDataLevel_NO_6 = false;                   //液体6料斗低料位信号
        private bool _TwoAreaLiquidLowDataLevel_NO_7 = false;                   //液体7料斗低料位信号
        private bool _TwoAreaLiquidLowDataLevel_NO_8 = false;                   //液体8料斗低料位信号
        
        /// <summary>
        /// Equipment faults for areas one and two: control box, vibration, stir and oil pump
        /// motors. The two dust collector flags are named by zone instead of with the OneArea or
        /// TwoArea prefix used around them, and they sit between the two areas' groups, so
        /// searching by prefix alone misses them.
        /// </summary>
        private bool _OneAreaControlBoxError = false;                           //一区控制箱故障
        private bool _OneAreaVibrationMotorOverload = false;                    //一区振动电机过载
        private bool _OneAreaStirMotorOverload = false;                         //一区搅拌电机过载
        private bool _OneAreaOilingMotorOverload = false;                       //一区油泵电机过载
        private bool _DustCollectorMotorOfZoneOneOverload = false;              //一区称量密闭集尘罩除尘电机过载
        private bool _DustCollectorMotorOfZoneTwoOverload = false;              //二区称量密闭集尘罩除尘电机过载
        private bool _TwoAreaControlBoxError = false;                           //二区控制箱故障
        private bool _TwoAreaVibrationMotorOverload = false;                    //二区振动电机过载
        private bool _TwoAreaStirMotorOverload = false;                         //二区搅拌电机过载
        private bool _TwoAreaOilingMotorOverload = false;                       //二区油泵电机过载

        /// <summary>
        /// Dust-full alarms for each area's powder batching room, then feed-motor overloads per
        /// production line; the A-line and B-line flags come in matching pairs.
        /// </summary>
        private bool _OneAreaPrecipitronFull = false;                           //一区粉配料间除尘器尘满
        private bool _TwoAreaPrecipitronFull = false;                           //二区粉配料间除尘器尘满
        private bool _A_LineFeedOverload = false;                               //A线投料电机过载
        private bool _B_LineFeedOverload = false;                               //B线投料电机过载
        /// <summary>
        /// Not-ready states per line, split into a powder part and a liquid part, so each of lines
        /// A and B has two flags here.
        /// </summary>
        private bool _A_LinePowderPartialError = false;                         //A线原材料部分称未准备好

        private bool _B_LinePowderPartialError = false;                         //B线原材料部分称未准备好
        private bool _A_LineLiquidPartialError = false;                         //A线液体部分称未准备好
        private bool _B_LineLiquidPartialError = false;                         //B线液体部分称未准备好
        /// <summary>
        /// Single unnumbered induced-draft fan overloads for host and deputy. Numbered per-fan
        /// motor and pressure flags for the same machines appear further down, so each machine
        /// carries both this flag and three numbered ones.
        /// </summary>
        private bool _HostFanOverload = false;                                  //主机引风机过载
        private bool _DeputyFanOverload = false;                                //副机引风机过载
        /// <summary>
        /// Discharge faults come in pairs per scale, one for the scale itself and one for its
        /// middle bucket, covering the host, deputy and liquid scales: six flags.
        /// </summary>
        private bool _HostDischargeError = false;                               //主称下料异常
        private bool _HostMiddleBucketDischargeError = false;                   //主称中间斗下料异常
        private bool _DeputyDischargeError = false;                             //副称下料异常
        private bool _DeputyMiddleBucketDischargeError = false;                 //副称中间斗下料异常
        private bool _LiquidDischargeError = false;                             //液体称下料异常
        private bool _LiquidMiddleBucketDischargeError = false;                 //液体称中间斗下料异常
        /// <summary>
        /// Communication faults for the manual and automatic correction equipment, split into
        /// material box and valve box for each of the two areas.
        /// </summary>
        private bool _OneAreaMaterialBoxCommunicationError = false;             //一区手自动校正设备物料箱通讯异常
        private bool _TwoAreaMaterialBoxCommunicationError = false;             //二区手自动校正设备物料箱通讯异常
        private bool _OneAreaValveBoxCommunicationError = false;                //一区手自动校正设备阀门箱通讯异常
        private bool _TwoAreaValveBoxCommunicationError = false;                //二区手自动校正设备阀门箱通讯异常
        private bool _HostCallLocal = false;                                    //主机呼料本地配方名称或者配方内容与中控不同报警
        /// <summary>
        /// Rubber-feeding group: emergency stop, three numbered feed motors (1 to 3, no padding),
        /// mixing and delivery hopper scrap, metering timeout, communication and metering-process
        /// faults. The database fault flag sits inside this group without being tied to any rubber
        /// equipment.
        /// </summary>
        private bool _RubberEmergencyStop = false;                              //橡胶急停报警
        private bool _RubberMotorOverload1 = false;                             //橡胶投料1电机过载
        private bool _RubberMotorOverload2 = false;                             //橡胶投料2电机过载
        private bool _RubberMotorOverload3 = false;                             //橡胶投料3电机过载
        private bool _RubberScrap = false;                                      //橡胶混料斗废料



        private bool _RubberDeliveryScrap = false;                              //橡胶传送料斗废料
        private bool _RubberMeasurementTimeout = false;                         //橡胶计量超时
        private bool _RubberCommunicationError = false;                         //橡胶通信异常
        private bool _DataBaseError = false;                                    //数据库异常
        private bool _RubberMeteringProcess = false;                            //橡胶计量过程异常
        /// <summary>
        /// Internal mixer group: feeding gate, top ram, discharge gate and its bolt, temperature,
        /// current and power limits, and communication. The flags below add conditions, high-level
        /// communication, main motor stops and travel checks.
        /// </summary>
        private bool _MixerRubberFeedingGateAbnormal = false;                   //密炼下料门异常
        private bool _MixerTopRamAbnormal = false;                              //密炼上顶栓异常
        private bool _MixerDischargeGateAbnormal = false;                       //密炼排料门异常
        private bool _MixerDischargeGateBoltAbnormal = false;                   //密炼排料门插销异常
        private bool _MixerTemperatureTooHigh = false;                          //密炼温度过高
        private bool _MixerCurrentTooHigh = false;                              //密炼电流过高
        private bool _MixerCommunicationAbnormal = false;                       //密炼通信异常
        private bool _MixerPowerTooHigh = false;                                //密炼功率过高

        /// <summary>
        /// This flag carries no Mixer prefix; only its trailing comment ties it to the mixer, so it
        /// is easy to miss when collecting the mixer flags by name.
        /// </summary>
        private bool _ConditionsNotSatisfied = false;                           //密炼条件不满足
        private bool _MixerHighCommunicationAbnormal = false;                   //密炼高位料通讯异常
        private bool _MixerHostMotorShutdownAbnormally = false;                 //密炼机主电机异常停机
        private bool _MixerHostMotorStop = false;                               //密炼机主电机停机卸荷
        private bool _MixerTopRamUpNoEnough = false;                            //密炼机顶栓上位不充分
        private bool _MixerFeedingDoorNoOpenEnough = false;                     //密炼机料门未打开足够
        private bool _MixerDischargeDoorNoOPenEnough = false;                   //密炼机排料门未打开足够

        private bool _MixerAdvanceNotPlace = false;                             //密炼机料提前足到位
        /// <summary>
        /// Per its comment this records a control mode rather than a fault, so true here does not
        /// by itself mean something has failed.
        /// </summary>
        private bool _MixerControlMode = false;                                 //密炼机本地控制模式

        /// <summary>
        /// Numbered fan flags use two-digit suffixes _01 to _03, unlike the _NO_n style of the
        /// overproof and low-level groups, so code that builds names from an index must pad
        /// differently per group. Three fans each for main and deputy machines, with motor overload
        /// and pressure overload tracked separately, give twelve flags.
        /// </summary>
        private bool _TheMainFanMotorOverload_01 = false;                       //主机一号引风机电机过载
        private bool _TheMainFanMotorOverload_02 = false;                       //主机二号引风机电机过载
        private bool _TheMainFanMotorOverload_03 = false;                       //主机三号引风机电机过载
        private bool _TheDeputyFanMotorOverload_01 = false;                     //副机一号引风机电机过载
        private bool _TheDeputyFanMotorOverload_02 = false;                     //副机二号引风机电机过载
        private bool _TheDeputyFanMotorOverload_03 = false;                     //副机三号引风机电机过载
        private bool _TheMainFanPressureOverload_01 = false;                    //主机一号引风机压力过载
        private bool _TheMainFanPressureOverload_02 = false;                    //主机二号引风机压力过载
        private bool _TheMainFanPressureOverload_03 = false;                    //主机三号引风机压力过载

        private bool _TheDeputyFanPressureOverload_01 = false;                  //副机一号引风机压力过载
        private bool _TheDeputyFanPressureOverload_02 = false;                  //副机二号引风机压力过载
        private bool _TheDeputyFanPressureOverload_03 = false;                  //副机三号引风机压力过载
        /// <summary>
        /// Spiral and stir motor overloads, one flag each for the main and deputy machines.
        /// </summary>
        private bool _TheMainSpiralMotorOverload = false;                       //主机螺旋电机过载
        private bool _TheMainStirMotorOverload = false;                         //主机搅拌电机过载
        private bool _TheDeputySpiralMotorOverload = false;                     //副机螺旋电机过载
        private bool _TheDeputyStirMotorOverload = false;                       //副机搅拌电机过载

        /// <summary>
        /// Helix level gauge alarms: for each of twelve powder positions, _01 to _12, there is a
        /// high-level and a low-level flag, so the main machine has 24 flags here and the deputy
        /// machine below another 24.
        /// </summary>
        private bool _TheMainHelixHighLevel_01 = false;                         //主机粉料一号倍远高料位计报警
        private bool _TheMainHelixHighLevel_02 = false;                         //主机粉料二号倍远高料位计报警
        private bool _TheMainHelixHighLevel_03 = false;                         //主机粉料三号倍远高料位计报警
        private bool _TheMainHelixHighLevel_04 = false;                         //主机粉料四号倍远高料位计报警
        private bool _TheMainHelixHighLevel_05 = false;                         //主机粉料五号倍远高料位计报警
        private bool _TheMainHelixHighLevel_06 = false;                         //主机粉料六号倍远高料位计报警
        private bool _TheMainHelixHighLevel_07 = false;                         //主机粉料七号倍远高料位计报警
        private bool _TheMainHelixHighLevel_08 = false;                         //主机粉料八号倍远高料位计报警
        private bool _TheMainHelixHighLevel_09 = false;                         //主机粉料九号倍远高料位计报警
        private bool _TheMainHelixHighLevel_10 = false;                         //主机粉料十号倍远高料位计报警
        private bool _TheMainHelixHighLevel_11 = false;                         //主机粉料十一号倍远高料位计报警
        private bool _TheMainHelixHighLevel_12 = false;                         //主机粉料十二号倍远高料位计报警
        private bool _TheMainHelixLowLevel_01 = false;                          //主机粉料一号倍远低料位计报警
        private bool _TheMainHelixLowLevel_02 = false;                          //主机粉料二号倍远低料位计报警
        private bool _TheMainHelixLowLevel_03 = false;                          //主机粉料三号倍远低料位计报警
        private bool _TheMainHelixLowLevel_04 = false;                          //主机粉料四号倍远低料位计报警
        private bool _TheMainHelixLowLevel_05 = false;                          //主机粉料五号倍远低料位计报警
        private bool _TheMainHelixLowLevel_06 = false;                          //主机粉料六号倍远低料位计报警
        private bool _TheMainHelixLowLevel_07 = false;                          //主机粉料七号倍远低料位计报警
        private bool _TheMainHelixLowLevel_08 = false;                          //主机粉料八号倍远低料位计报警
        private bool _TheMainHelixLowLevel_09 = false;                          //主机粉料九号倍远低料位计报警
        private bool _TheMainHelixLowLevel_10 = false;                          //主机粉料十号倍远低料位计报警
        private bool _TheMainHelixLowLevel_11 = false;                          //主机粉料十一号倍远低料位计报警
        private bool _TheMainHelixLowLevel_12 = false;                          //主机粉料十二号倍远低料位计报警


        /// <summary>
        /// Deputy gauge flags mirror the main machine's layout, same suffixes and same
        /// high-then-low order.
        /// </summary>
        private bool _TheDeputyHelixHighLevel_01 = false;                       //副机粉料一号倍远高料位计报警
        private bool _TheDeputyHelixHighLevel_02 = false;                       //副机粉料二号倍远高料位计报警
        private bool _TheDeputyHelixHighLevel_03 = false;                       //副机粉料三号倍远高料位计报警
        private bool _TheDeputyHelixHighLevel_04 = false;                       //副机粉料四号倍远高料位计报警
        private bool _TheDeputyHelixHighLevel_05 = false;                       //副机粉料五号倍远高料位计报警
        private bool _TheDeputyHelixHighLevel_06 = false;                       //副机粉料六号倍远高料位计报警
        private bool _TheDeputyHelixHighLevel_07 = false;                       //副机粉料七号倍远高料位计报警
        private bool _TheDeputyHelixHighLevel_08 = false;                       //副机粉料八号倍远高料位计报警
        private bool _TheDeputyHelixHighLevel_09 = false;                       //副机粉料九号倍远高料位计报警
        private bool _TheDeputyHelixHighLevel_10 = false;                       //副机粉料十号倍远高料位计报警
        private bool _TheDeputyHelixHighLevel_11 = false;                       //副机粉料十一号倍远高料位计报警
        private bool _TheDeputyHelixHighLevel_12 = false;                       //副机粉料十二号倍远高料位计报警
        private bool _TheDeputyHelixLowLevel_01 = false;                        //副机粉料一号倍远低料位计报警
        private bool _TheDeputyHelixLowLevel_02 = false;                        //副机粉料二号倍远低料位计报警
        private bool _TheDeputyHelixLowLevel_03 = false;                        //副机粉料三号倍远低料位计报警
        private bool _TheDeputyHelixLowLevel_04 = false;                        //副机粉料四号倍远低料位计报警
        private bool _TheDeputyHelixLowLevel_05 = false;                        //副机粉料五号倍远低料位计报警
        private bool _TheDeputyHelixLowLevel_06 = false;                        //副机粉料六号倍远低料位计报警
        private bool _TheDeputyHelixLowLevel_07 = false;                        //副机粉料七号倍远低料位计报警
        private bool _TheDeputyHelixLowLevel_08 = false;                        //副机粉料八号倍远低料位计报警
        private bool _TheDeputyHelixLowLevel_09 = false;                        //副机粉料九号倍远低料位计报警
        private bool _TheDeputyHelixLowLevel_10 = false;                        //副机粉料十号倍远低料位计报警
        private bool _TheDeputyHelixLowLevel_11 = false;                        //副机粉料十一号倍远低料位计报警
        private bool _TheDeputyHelixLowLevel_12 = false;                        //副机粉料十二号倍远低料位计报警

        /// <summary>
        /// Discharge inverter overloads for main and deputy, then an absorption system fault that
        /// is tied to neither machine.
        /// </summary>
        private bool _TheMainInverterOverload = false;                          //主机下料变频器过载
        private bool _TheDeputyInverterOverload = false;                        //副机下料变频器过载
        private bool _AbsorptionSystemAbnormal = false;                         //吸附系统异常

        #endregion

        #region 报警事件

        /// <summary>
        /// Declares only a delegate type nested in AlarmNotify; despite the EventArgs suffix it is
        /// not an EventArgs class, and declaring it creates no event or subscriber list. A matching
        /// method takes the scale type and the alarm text and returns nothing.
        /// </summary>
        public delegate void AddMachineAlarmEventArgs(string ScaleType,string AlarmMessage);//报警事件
        #endregion
    }
}
