/*
 * Drives one automatic scale's exchange with a PLC through FatekProtocol reads and writes. PLC
 * requests become formula downloads and weight uploads, and calls from outside become metering,
 * discharge, check-weighing and conduit-measurement signals. A PLC request follows a fixed
 * handshake: the Receive coils are written ON, the data is written or read, the PLC request is
 * reset through the handshake object, and then the coils are written OFF. Most steps clear a
 * completion flag, start an asynchronous write or read, and wait up to about ten seconds for the
 * matching callback to set the flag; if it does not, the step reruns on a BackgroundWorker.
 * Progress is recorded by advancing the metering state of the current work order's section
 * formulas and by raising the public events.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Common;
using AutoWeighingSystem.Business.Common;
using System.Collections;
using DeviceService;
using DeviceService.Shape;
using System.Threading;
using System.Threading.Tasks;
using DeviceService.Device;
using DeviceService.NetWork.ReceiveEvent;
using AutoScale.Model.Material;
using DeviceService.Handshake;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.StationUI;
using AutoScale.Model.AWS;
using AutoScale.BLL;
using AutoScale.BLL.AWS;

namespace AutoWeighingSystem.Business.Scales
{
    /// <summary>
    /// AutomaticStation.xaml 的交互逻辑
    /// </summary>
    public partial class AutomaticStation : UserControl, IDisposable
    {
        #region 参数定义

        /// <summary>
        /// Scratch list of log lines. Almost every step replaces it with a new ArrayList, fills it
        /// and passes it to WriteReadmeLog, so all the callbacks share this one field.
        /// </summary>
        private ArrayList arrLog = new ArrayList();
        /// <summary>
        /// Work order whose listScaleFormulas is searched by this scale's ScaleType. The download,
        /// upload and check callbacks change the meteringState of its section formulas. The
        /// parameterless constructor leaves it as an empty WorkOrder.
        /// </summary>
        private WorkOrder CurrentWorkOrder = new WorkOrder();
        /// <summary>
        /// Pending barcode weighing records, used front first. GetConduitWeighingValue peeks the
        /// head to choose a conduit register, and the read callback dequeues that head and fills in
        /// its WeighingValue. The queue is public and is not locked in this class.
        /// </summary>
        public Queue<WeighingRecordModel> listWeighingRecordModels = new Queue<WeighingRecordModel>();
        
        /// <summary>
        /// Twelve placeholder details built by InitFunction. DownloadFormula sends these when the
        /// work order has no formula for this scale, or no section waiting in the DownloadFormula
        /// state, so the PLC still receives twelve entries in every parameter block.
        /// </summary>
        private List<FormulaDetail> listEmptyFormulaDetails = new List<FormulaDetail>();
        /// <summary>
        /// Filled with the labels NO.01 to NO.12 by InitFunction; its length of 12 sets how many
        /// placeholder details are built.
        /// </summary>
        private string[] strConduitNo = new string[12];

        /// <summary>
        /// 设备服务
        /// </summary>
        private DeviceService.Device.DeviceService deviceService = null;
        /// <summary>
        /// 磅秤类型参数
        /// </summary>
        private ScaleGroupParam scaleGroupParam = null;

        #region 配方下载参数定义

        /// <summary>
        /// ON
        /// </summary>
        private FatekProtocol FpDownloadON;
        /// <summary>
        /// 管道
        /// </summary>
        private FatekProtocol FpDownloadConduitNo;
        /// <summary>
        /// 设定值
        /// </summary>
        private FatekProtocol FpDownloadSetValue;
        /// <summary>
        /// 速度
        /// </summary>
        private FatekProtocol FpDownloadSpeed1;
        /// <summary>
        /// 跌落
        /// </summary>
        private FatekProtocol FpDownloadDrop;
        /// <summary>
        /// 停止预备值
        /// </summary>
        private FatekProtocol FpDownloadStopValue;
        /// <summary>
        /// 超出上限
        /// </summary>
        private FatekProtocol FpDownloadOverproofUp;
        /// <summary>
        /// 超出下限
        /// </summary>
        private FatekProtocol FpDownloadOverproofDown;
        /// <summary>
        /// 区域
        /// </summary>
        private FatekProtocol FpDownloadAreaNo;
        /// <summary>
        /// 桶号
        /// </summary>
        private FatekProtocol FpDownloadBarrelNo;
        /// <summary>
        /// OFF
        /// </summary>
        private FatekProtocol FpDownloadOFF;

        /// <summary>
        /// Completion flags for the three download steps. Each step sets its flag to false before
        /// sending, the matching write callback sets it to true, and a 100 ms poll waits on it. The
        /// flags start true so an idle station never looks as if it is waiting, and Dispose sets
        /// them true to end any wait.
        /// </summary>
        private bool isDownloadON = true;
        private bool isDownload = true;
        private bool isDownloadOFF = true;

        #endregion

        #region 数据上传参数定义

        /// <summary>
        /// ON
        /// </summary>
        private FatekProtocol FpUpLoadON;
        /// <summary>
        /// 数据上传
        /// </summary>
        private FatekProtocol FpUpLoad;
        /// <summary>
        /// OFF
        /// </summary>
        private FatekProtocol FpUpLoadOFF;

        /// <summary>
        /// Same pattern for the upload handshake: isUpLoadON covers the Receive-coil ON write,
        /// isWeighingComplete covers the register read of the weights, and isUpLoadOFF covers the
        /// coil OFF write.
        /// </summary>
        private bool isUpLoadON = true;
        private bool isWeighingComplete = true;
        private bool isUpLoadOFF = true;
        #endregion

        #region 计量参数定义

        /// <summary>
        /// 计量启动
        /// </summary>
        public PLCRepuestHandshake H_DownLoadFormula;
        /// <summary>
        /// 数据上传
        /// </summary>
        public PLCRepuestHandshake H_UploadWeighing;
        /// <summary>
        /// 计量启动信号
        /// </summary>
        private Group MeteringStartGroup;

        /// <summary>
        /// Handshake built on the MeteringStart group. DeviceAction is called on it only after the
        /// write to the metering flag register has been confirmed.
        /// </summary>
        private PCRequestHandshake H_MeteringStart;
        /// <summary>
        /// 排料启动信号
        /// </summary>
        private Group DischargeStartGroup;

        /// <summary>
        /// Handshake started by DischargeStartRun after the discharge flag write is confirmed, and
        /// only if the DischargeStart subscribers return true.
        /// </summary>
        private PCRequestHandshake H_DischargeStart;
        /// <summary>
        /// 中间桶排料启动信号
        /// </summary>
        private Group MiddleDischargeStartGroup;

        /// <summary>
        /// Handshake for the middle barrel discharge. MiddleDischargeStartRun starts it directly,
        /// with no flag write beforehand.
        /// </summary>
        private PCRequestHandshake H_MiddleDischargeStart;

        /// <summary>
        /// Multi-point reader over every device of the MiddleCheck group, built once in the
        /// constructor from listCheckValue. CheckWeighing reuses it for each check, and its
        /// callback looks for the MiddleValue and ToleranceValue titles.
        /// </summary>
        private MoreDeviceRead MdrCheck;

        /// <summary>
        /// Writers for the MeteringFlag and DischargeFlag registers of the FunctionFlag group.
        /// Their callbacks go on to start the matching start handshakes.
        /// </summary>
        private FatekProtocol FpMeteringFlag;
        private FatekProtocol FpDischargeFlag;

        /// <summary>
        /// Coil reader that GetRealTimeMeasurement polls once a second. Its callback turns the coil
        /// values into Measurement_NO_n assignments.
        /// </summary>
        private FatekProtocol FpMeasurement;

        /// <summary>
        /// Single-register reader for the conduit chosen by the head of listWeighingRecordModels.
        /// </summary>
        private FatekProtocol FpConduitWeighingValue;

        /// <summary>
        /// isMeteringFlag and isDischargeFlag follow the same clear, send and wait pattern as the
        /// download flags. Their callbacks test and set them under handshakeConfirmLock, so a
        /// completion that arrives when the flag is already true returns early and does not start
        /// the follow-on handshake a second time.
        /// </summary>
        private bool isMeteringFlag = true;
        private bool isDischargeFlag = true;
        private readonly object handshakeConfirmLock = new object();
        /// <summary>
        /// Wait flag for GetConduitWeighingValue. It is set true at once when there is nothing to
        /// read, so the wait returns on its first check.
        /// </summary>
        private bool isConduitWeighing = true;

        #endregion

        #region 极限参数定义

        /// <summary>
        /// 配方列表
        /// </summary>
        private List<FormulaSetComplete> listFormula = null;
        /// <summary>
        /// 检重原料值
        /// </summary>
        private List<MoreDeviceValue> listCheckValue = new List<MoreDeviceValue>();

        /// <summary>
        /// Last seen state of each of the twelve measurement coils. Because they start false, a
        /// first poll that reads 0 raises nothing, and a first poll that reads 1 raises
        /// MeasurementONComplete.
        /// </summary>
        private bool _Measurement_NO_1 = false;
        private bool _Measurement_NO_2 = false;
        private bool _Measurement_NO_3 = false;
        private bool _Measurement_NO_4 = false;
        private bool _Measurement_NO_5 = false;
        private bool _Measurement_NO_6 = false;
        private bool _Measurement_NO_7 = false;
        private bool _Measurement_NO_8 = false;
        private bool _Measurement_NO_9 = false;
        private bool _Measurement_NO_10 = false;
        private bool _Measurement_NO_11 = false;
        private bool _Measurement_NO_12 = false;

        /// <summary>
        /// Write-only and edge-triggered. A value equal to the stored one does nothing, so repeated
        /// polls with the same coil state raise no events. A change to true calls MeasurementON(1)
        /// and a change to false calls MeasurementOFF(1); only then is the new state stored.
        /// Properties 2 to 12 do the same for their own index.
        /// </summary>
        public bool Measurement_NO_1
        {
            set
            {
                if (_Measurement_NO_1 != value)
                {
                    if (value)
                    {
                        MeasurementON(1);
                    }
                    else
                    {
                        MeasurementOFF(1);
                    }
                    // The state is stored after the event call. If a MeasurementONComplete or
                    // MeasurementOFFComplete handler throws, the old state stays, and the next
                    // poll with the same value fires the event again.
                    _Measurement_NO_1 = value;
                }
            }
        }
        public bool Measurement_NO_2
        {
            set
            {
                if (_Measurement_NO_2 != value)
                {
                    if (value)
                    {
                        MeasurementON(2);
                    }
                    else
                    {
                        MeasurementOFF(2);
                    }
                    _Measurement_NO_2 = value;
                }
            }
        }
        public bool Measurement_NO_3
        {
            set
            {
                if (_Measurement_NO_3 != value)
                {
                    if (value)
                    {
                        MeasurementON(3);
                    }
                    else
                    {
                        MeasurementOFF(3);
                    }
                    _Measurement_NO_3 = value;
                }
            }
        }
        public bool Measurement_NO_4
        {
            set
            {
                if (_Measurement_NO_4 != value)
                {
                    if (value)
                    {
                        MeasurementON(4);
                    }
                    else
                    {
                        MeasurementOFF(4);
                    }
                    _Measurement_NO_4 = value;
                }
            }
        }
        public bool Measurement_NO_5
        {
            set
            {
                if (_Measurement_NO_5 != value)
                {
                    if (value)
                    {
                        MeasurementON(5);
                    }
                    else
                    {
                        MeasurementOFF(5);
                    }
                    _Measurement_NO_5 = value;
                }
            }
        }
        public bool Measurement_NO_6
        {
            set
            {
                if (_Measurement_NO_6 != value)
                {
                    if (value)
                    {
                        MeasurementON(6);
                    }
                    else
                    {
                        MeasurementOFF(6);
                    }
                    _Measurement_NO_6 = value;
                }
            }
        }
        public bool Measurement_NO_7
        {
            set
            {
                if (_Measurement_NO_7 != value)
                {
                    if (value)
                    {
                        MeasurementON(7);
                    }
                    else
                    {
                        MeasurementOFF(7);
                    }
                    _Measurement_NO_7 = value;
                }
            }
        }
        public bool Measurement_NO_8
        {
            set
            {
                if (_Measurement_NO_8 != value)
                {
                    if (value)
                    {
                        MeasurementON(8);
                    }
                    else
                    {
                        MeasurementOFF(8);
                    }
                    _Measurement_NO_8 = value;
                }
            }
        }
        public bool Measurement_NO_9
        {
            set
            {
                if (_Measurement_NO_9 != value)
                {
                    if (value)
                    {
                        MeasurementON(9);
                    }
                    else
                    {
                        MeasurementOFF(9);
                    }
                    _Measurement_NO_9 = value;
                }
            }
        }
        public bool Measurement_NO_10
        {
            set
            {
                if (_Measurement_NO_10 != value)
                {
                    if (value)
                    {
                        MeasurementON(10);
                    }
                    else
                    {
                        MeasurementOFF(10);
                    }
                    _Measurement_NO_10 = value;
                }
            }
        }
        public bool Measurement_NO_11
        {
            set
            {
                if (_Measurement_NO_11 != value)
                {
                    if (value)
                    {
                        MeasurementON(11);
                    }
                    else
                    {
                        MeasurementOFF(11);
                    }
                    _Measurement_NO_11 = value;
                }
            }
        }
        public bool Measurement_NO_12
        {
            set
            {
                if (_Measurement_NO_12 != value)
                {
                    if (value)
                    {
                        MeasurementON(12);
                    }
                    else
                    {
                        MeasurementOFF(12);
                    }
                    _Measurement_NO_12 = value;
                }
            }
        }

        #endregion

        #endregion

        #region 事件定义

        /// <summary>
        /// 计量开始事件
        /// </summary>
        public event ScaleActionEventArgs MeteringStart;
        /// <summary>
        /// 计量完成事件
        /// </summary>
        public event ScaleActionEventArgs MeteringComplete;
        /// <summary>
        /// 排料开始事件
        /// </summary>
        public event ScaleActionEventArgs DischargeStart;
        /// <summary>
        /// 排料完成事件
        /// </summary>
        public event ScaleActionEventArgs DischargeComplete;
        /// <summary>
        /// 中间桶排料开始事件
        /// </summary>
        public event ScaleActionEventArgs MiddleDischargeStart;
        /// <summary>
        /// 中间桶排料完成事件
        /// </summary>
        public event ScaleActionEventArgs MiddleDischargeComplete;
        /// <summary>
        /// 称量记录事件
        /// </summary>
        public event WeighingEventArgs WeighingRecord;
        /// <summary>
        /// 扫码称量记录事件
        /// </summary>
        public event WeighingEventArgs BarcodeWeighingRecord;
        /// <summary>
        /// 检重完成事件
        /// </summary>
        public event MiddleCheckEventArgs MiddleCheckComplete;
        /// <summary>
        /// 管道测定开始事件
        /// </summary>
        public event MeasurementActionEventArgs MeasurementONComplete;
        /// <summary>
        /// 管道测定结束事件
        /// </summary>
        public event MeasurementActionEventArgs MeasurementOFFComplete;

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public AutomaticStation()
        {
            // Path with only the designer setup. scaleGroupParam, deviceService and all the
            // handshakes stay null here, and the PLC methods below dereference them.
            InitializeComponent();
        }

        /// <summary>
        /// 自动化磅秤构造函数
        /// </summary>
        public AutomaticStation(ScaleGroupParam scaleGroupParam, DeviceService.Device.DeviceService deviceService, WorkOrder CurrentWorkOrder)
        {
            // The fields are assigned before InitFunction and the handshake setup, because the
            // group lookups below read scaleGroupParam and deviceService.
            InitializeComponent();
            this.scaleGroupParam = scaleGroupParam;
            this.deviceService = deviceService;
            this.CurrentWorkOrder = CurrentWorkOrder;

            // Builds the twelve placeholder formula details before any download can run.
            InitFunction();

            // PLC-initiated handshake. Its DeviceActionComplete starts the download when the PLC
            // raises its request, and its RequestActionComplete fires after GetRequestOFF has seen
            // the request drop. Both names join the scale type to the action; for example,
            // ScaleType 2 gives 2-DownLoadFormula.
            H_DownLoadFormula = new PLCRepuestHandshake(scaleGroupParam.ScaleType);
            H_DownLoadFormula.StartName = string.Format("{0}-{1}", scaleGroupParam.ScaleType, "DownLoadFormula");
            H_DownLoadFormula.RequestName = string.Format("{0}-{1}", scaleGroupParam.ScaleType, "DownLoadFormula");
            H_DownLoadFormula.DeviceActionComplete += new DeviceService.Handshake.PLCRepuestHandshake.DeviceActionEventArgs(DownLoadFormula_DeviceActionComplete);
            H_DownLoadFormula.RequestActionComplete += new DeviceService.Handshake.PLCRepuestHandshake.DeviceActionEventArgs(DownLoadFormula_RequestActionComplete);

            // The ON and OFF coil writes each get their own handler because each sets a different
            // wait flag.
            FpDownloadON = new FatekProtocol();
            FpDownloadON.WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpDownloadON_WriteSeriesDataComplete);

            FpDownloadOFF = new FatekProtocol();
            FpDownloadOFF.WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpDownloadOFF_WriteSeriesDataComplete);

            // All eight parameter-block writers share FpDownload_WriteSeriesDataComplete. That
            // handler tells the blocks apart by the first address in the reply, which it matches
            // against listFormula.
            FpDownloadConduitNo = new FatekProtocol();
            FpDownloadConduitNo.WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);

            FpDownloadSetValue = new FatekProtocol();
            FpDownloadSetValue.WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);

            FpDownloadSpeed1 = new FatekProtocol();
            FpDownloadSpeed1.WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);

            FpDownloadDrop = new FatekProtocol();
            FpDownloadDrop.WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);

            FpDownloadStopValue = new FatekProtocol();
            FpDownloadStopValue.WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);

            FpDownloadOverproofUp = new FatekProtocol();
            FpDownloadOverproofUp.WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);

            FpDownloadOverproofDown = new FatekProtocol();
            FpDownloadOverproofDown.WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);

            FpDownloadAreaNo = new FatekProtocol();
            FpDownloadAreaNo.WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);

            FpDownloadBarrelNo = new FatekProtocol();
            FpDownloadBarrelNo.WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);

            listFormula = new List<FormulaSetComplete>();

            // The upload handshake is wired the same way as the download one: one handler for the
            // PLC request arriving, and one for the request-OFF being confirmed.
            H_UploadWeighing = new PLCRepuestHandshake(scaleGroupParam.ScaleType);
            H_UploadWeighing.StartName = string.Format("{0}-{1}", scaleGroupParam.ScaleType, "UploadWeighing");
            H_UploadWeighing.RequestName = string.Format("{0}-{1}", scaleGroupParam.ScaleType, "UploadWeighing");

            H_UploadWeighing.DeviceActionComplete += new DeviceService.Handshake.PLCRepuestHandshake.DeviceActionEventArgs(UploadWeighing_DeviceActionComplete);
            H_UploadWeighing.RequestActionComplete += new DeviceService.Handshake.PLCRepuestHandshake.DeviceActionEventArgs(UploadWeighing_RequestActionComplete);

            FpUpLoadON = new FatekProtocol();
            FpUpLoadON.WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpUpLoadON_WriteSeriesDataComplete);

            // FpUpLoad is only read from, so only its read completion is hooked.
            FpUpLoad = new FatekProtocol();
            FpUpLoad.ReadSeriesDataComplete += new PLCRespondHandler(FpUpLoad_ReadSeriesDataComplete);

            FpUpLoadOFF = new FatekProtocol();
            FpUpLoadOFF.WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpUpLoadOFF_WriteSeriesDataComplete);

            FpMeteringFlag = new FatekProtocol();
            FpMeteringFlag.WriteSeriesDataComplete += new PLCRespondHandler(FpMeteringFlag_WriteSeriesDataComplete);
            //计量启动
            MeteringStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParam.MeteringStart).FirstOrDefault();
            H_MeteringStart = new PCRequestHandshake(MeteringStartGroup, this.scaleGroupParam.ScaleType, deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_MeteringStart.DeviceActionComplete += new DeviceService.Handshake.PCRequestHandshake.DeviceActionEventArgs(H_MeteringStart_DeviceActionComplete);

            FpDischargeFlag = new FatekProtocol();
            FpDischargeFlag.WriteSeriesDataComplete += new PLCRespondHandler(FpDischargeFlag_WriteSeriesDataComplete);

            //排料启动
            DischargeStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParam.DischargeStart).FirstOrDefault();
            H_DischargeStart = new PCRequestHandshake(DischargeStartGroup, this.scaleGroupParam.ScaleType, deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_DischargeStart.DeviceActionComplete += new DeviceService.Handshake.PCRequestHandshake.DeviceActionEventArgs(H_DischargeStart_DeviceActionComplete);

            //检重
            Group groupCheck = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParam.MiddleCheck).FirstOrDefault();
            foreach (DeviceService.Device.Device item in groupCheck.listDevices)
            {
                listCheckValue.Add(new MoreDeviceValue()
                {
                    DataType = item.DataType,
                    DecimalDigit = item.DecimalDigit,
                    IO_Address = item.IO_Address,
                    IsComplete = false,
                    Length = item.Length,
                    Step = item.Step,
                    Title = item.Title,
                });
            }
            MdrCheck = new MoreDeviceRead(listCheckValue, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MdrCheck.DeviceActionComplete += new MoreDeviceRead.DeviceActionEventArgs(MdrCheck_DeviceActionComplete);

            //中间桶排料启动
            MiddleDischargeStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParam.MiddleDischargeStart).FirstOrDefault();
            H_MiddleDischargeStart = new PCRequestHandshake(MiddleDischargeStartGroup, this.scaleGroupParam.ScaleType, deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_MiddleDischargeStart.DeviceActionComplete += new DeviceService.Handshake.PCRequestHandshake.DeviceActionEventArgs(H_MiddleDischargeStart_DeviceActionComplete);

            // The measurement and conduit readers are only wired here. Polling starts only when
            // GetRealTimeMeasurement or GetConduitWeighingValue is called.
            FpMeasurement = new FatekProtocol();
            FpMeasurement.ReadSeriesDataComplete += new PLCRespondHandler(FpMeasurement_ReadSeriesDataComplete);

            FpConduitWeighingValue = new FatekProtocol();
            FpConduitWeighingValue.ReadSeriesDataComplete += new PLCRespondHandler(FpConduitWeighingValue_ReadSeriesDataComplete);
        }

        #region 配方下载

        /// <summary>
        /// 配方下载请求
        /// </summary>
        private void DownLoadFormula_DeviceActionComplete(object ActionEventArgs)
        {
            // Start of the download handshake, raised by H_DownLoadFormula when the PLC asks for a
            // formula. It logs and hands over to DownloadON, which holds this callback's thread
            // for up to about ten seconds while it waits.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC接收到PLC 配方下载请求");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                arrLog = new ArrayList();
                arrLog.Add("PC 启动写入配方 交握信号 ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                DownloadON();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        /// <summary>
        /// ON
        /// </summary>
        private void DownloadON()
        {
            try
            {
                // Cleared before the write, so the wait below ends only when
                // FpDownloadON_WriteSeriesDataComplete sets it again.
                isDownloadON = false;
                // Finds the Receive device of the DownLoadFormula group and writes 1 to two coils
                // starting at its address. A missing group or device throws here and ends in the
                // catch, and no rerun is started.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == scaleGroupParam.DownLoadFormula).ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                FpDownloadON.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo,
                    CommandCode.WRITE_MULTIPLE_COILS, device.IO_Address, new string[] { "1", "1" });

                // Polls the flag every 100 ms for at most 100 rounds: i*100 < 10000 lets i run
                // from 0 to 99. The wait therefore lasts about ten seconds, or less if the
                // callback fires first.
                Task task = new Task(() =>
                {
                    for (int i = 0; (i * 100) < 10000; i++)
                    {
                        if (isDownloadON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                try
                {
                    task.Start(); task.Wait(); task.Dispose();
                }
                finally
                {
                    if (task != null) ((IDisposable)task).Dispose();
                }
                // If the flag is still false after the wait, the same method runs again on a
                // BackgroundWorker, repeating the write and another ten-second wait, while this
                // call returns. This repeats until a completion arrives, or until Dispose sets the
                // flag during a wait.
                if (!isDownloadON)
                {
                    {
                        System.ComponentModel.RunWorkerCompletedEventHandler RunWorkerCompleted = null;
                        // The worker is wrapped in an anonymous object so the completion lambda
                        // can reach it. RunWorkerAsync runs DoWork on a thread-pool thread, so the
                        // rerun does not hold up the current caller.
                        var bw = new { b = new System.ComponentModel.BackgroundWorker() };
                        try
                        {
                            bw.b.DoWork += (send, args) =>
                            {
                                DownloadON();
                            };
                            bw.b.RunWorkerCompleted +=
                                RunWorkerCompleted ?? (RunWorkerCompleted = (send, args) =>
                                {
                                    bw.b.Dispose();
                                });
                            bw.b.RunWorkerAsync();
                        }
                        finally
                        {
                            if (bw.b != null)
                                ((IDisposable)bw.b).Dispose();
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        /// <summary>
        /// ON
        /// </summary>
        private void FpDownloadON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Setting the flag first releases DownloadON's wait before the slower follow-on
                // work starts.
                isDownloadON = true;
                arrLog = new ArrayList();
                foreach (string item in pointValue.Keys)
                {
                    arrLog.Add(scaleGroupParam.ScaleType + "  " + item + "  ON 返回值   " + Function.GetIns().Convert16To10(pointValue[item]));
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DATA, scaleGroupParam.ScaleType);

                arrLog = new ArrayList();
                arrLog.Add("PC 启动写入配方 交握信号 ON 成功");
                // Outside manual mode, the formula blocks are written next. In manual mode they
                // are skipped and the PLC request reset starts at once, so the handshake still
                // reaches its OFF step. In the manual branch, the success line and the
                // manual-state line are logged together.
                if (SystemClass.RealTimeValue.runningState != PropertyUI.RunningState.MANUAL)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC 开始写入配方详细资料");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                    DownloadFormula();
                }
                else
                {
                    arrLog.Add("当前状态为手动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                    DownLoadFormulaRequest();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }
        /// <summary>
        /// 计量下载配方
        /// </summary>
        private void DownloadFormula()
        {
            try
            {
                // Cleared once for the whole formula. It becomes true only when
                // FpDownload_WriteSeriesDataComplete has confirmed every block recorded in
                // listFormula.
                isDownload = false;

                // The group holds one device per parameter block; the switch below recognises each
                // device by its Title.
                Group group = deviceService.listGroups.Where(n => n.Name == scaleGroupParam.Fromula).FirstOrDefault();

                // The lock is held while the list of expected addresses is rebuilt. The completion
                // handler takes the same lock, so a completion on another thread sees either the
                // old list or the full new one, never a half-built list.
                lock (listFormula)
                {
                // Cleared on every attempt, including reruns, so addresses confirmed by an earlier
                // attempt must be confirmed again.
                listFormula.Clear();

                List<FormulaDetail> listFormulaDetails;
                // Takes the first section of this scale's formula that is still in the
                // DownloadFormula state and orders its details by Sequence. Every block below is
                // written in that same order, so position n in each register block refers to the
                // same detail. If no such formula or section exists, the placeholder list is used
                // instead.
                ScaleFormulaType scaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == scaleGroupParam.ScaleType).FirstOrDefault();
                if (scaleFormula != null)
                {
                    SectionFormula sectionFormula = scaleFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.DownloadFormula).FirstOrDefault();

                    if (sectionFormula != null)
                    {
                        listFormulaDetails = sectionFormula.listFormulaDetails.OrderBy(Seq => Seq.Sequence).ToList();
                    }
                    else
                    {
                        listFormulaDetails = this.listEmptyFormulaDetails.OrderBy(Seq => Seq.Sequence).ToList();
                    }
                }
                else
                {
                    listFormulaDetails = this.listEmptyFormulaDetails.OrderBy(Seq => Seq.Sequence).ToList();
                }
                                
                foreach (DeviceService.Device.Device device in group.listDevices)
                {
                    switch (device.Title)
                    {
                        #region 管道

                        case "ConduitNo":
                            {
                                // Conduit sort numbers are sent as whole numbers through
                                // Convert10To16 with a width of 4, one value per detail.
                                string[] strTemp = listFormulaDetails.Select(scaleSet => scaleSet.ConduitNoSort.ToString()).ToArray();
                                FpDownloadConduitNo.WriteSeriesData(deviceService.IP,
                                    deviceService.Port,
                                    deviceService.StationNo,
                                    CommandCode.WRITE_MULTIPLE_REGS,
                                    device.IO_Address,
                                    strTemp.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 4)).ToArray());

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send"
                                    , scaleGroupParam.ScaleType
                                    , device.Title
                                    , device.IO_Address
                                    , device.Length
                                    , string.Join(",", strTemp)
                                    , CurrentWorkOrder.WorkOrderNo,
                                    CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DATA, scaleGroupParam.ScaleType);

                                // Each block written adds one pending entry keyed by its start
                                // address. A device title not handled by this switch adds nothing
                                // and is not waited for.
                                listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                                break;
                            }
                        #endregion

                        #region 设定值

                        case "SetValue":
                            {
                                // Decimal fields are scaled by 100 and floored before conversion
                                // with a width of 8. For example, a Weight of 12.345 becomes
                                // 1234.5, floors to 1234, and is sent as 1234, so anything past
                                // two decimal places is dropped. int.Parse limits the scaled value
                                // to the int range; a larger value throws and ends this attempt in
                                // the catch.
                                string[] strTemp = listFormulaDetails.Select(scaleSet => Math.Floor(scaleSet.Weight * 100).ToString()).ToArray();
                                FpDownloadSetValue.WriteSeriesData(deviceService.IP,
                                    deviceService.Port,
                                    deviceService.StationNo,
                                    CommandCode.WRITE_MULTIPLE_REGS,
                                    device.IO_Address,
                                    strTemp.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send"
                                    , scaleGroupParam.ScaleType
                                    , device.Title
                                    , device.IO_Address
                                    , device.Length
                                    , string.Join(",", strTemp)
                                    , CurrentWorkOrder.WorkOrderNo,
                                    CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DATA, scaleGroupParam.ScaleType);

                                listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                                break;
                            }
                        #endregion

                        #region 速度

                        case "Speed1":
                            {
                                // Speed uses the same encoding as SetValue: multiplied by 100,
                                // floored, then converted with a width of 8.
                                string[] strTemp = listFormulaDetails.Select(scaleSet => Math.Floor(scaleSet.Speed * 100).ToString()).ToArray();
                                FpDownloadSpeed1.WriteSeriesData(deviceService.IP,
                                    deviceService.Port,
                                    deviceService.StationNo,
                                    CommandCode.WRITE_MULTIPLE_REGS,
                                    device.IO_Address,
                                    strTemp.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send"
                                    , scaleGroupParam.ScaleType
                                    , device.Title
                                    , device.IO_Address
                                    , device.Length
                                    , string.Join(",", strTemp)
                                    , CurrentWorkOrder.WorkOrderNo,
                                    CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DATA, scaleGroupParam.ScaleType);

                                listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                                break;
                            }
                        #endregion

                        #region 跌落

                        case "Drop":
                            {
                                // Drop, StopValue and the two overproof limits also use the ×100
                                // encoding. A negative value floors toward the more negative
                                // integer: for example, -0.015 becomes -1.5 and then -2.
                                string[] strTemp = listFormulaDetails.Select(scaleSet => Math.Floor(scaleSet.Drop * 100).ToString()).ToArray();
                                FpDownloadDrop.WriteSeriesData(deviceService.IP,
                                    deviceService.Port,
                                    deviceService.StationNo,
                                    CommandCode.WRITE_MULTIPLE_REGS,
                                    device.IO_Address,
                                    strTemp.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send"
                                    , scaleGroupParam.ScaleType
                                    , device.Title
                                    , device.IO_Address
                                    , device.Length
                                    , string.Join(",", strTemp),
                                    CurrentWorkOrder.WorkOrderNo,
                                    CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DATA, scaleGroupParam.ScaleType);

                                listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                                break;
                            }
                        #endregion

                        #region 停止预备

                        case "StopValue":
                            {
                                string[] strTemp = listFormulaDetails.Select(scaleSet => Math.Floor(scaleSet.StopValue * 100).ToString()).ToArray();
                                FpDownloadStopValue.WriteSeriesData(deviceService.IP,
                                    deviceService.Port,
                                    deviceService.StationNo,
                                    CommandCode.WRITE_MULTIPLE_REGS,
                                    device.IO_Address,
                                    strTemp.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send"
                                   , scaleGroupParam.ScaleType
                                   , device.Title
                                   , device.IO_Address
                                   , device.Length
                                   , string.Join(",", strTemp),
                                   CurrentWorkOrder.WorkOrderNo,
                                    CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DATA, scaleGroupParam.ScaleType);

                                listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                                break;
                            }
                        #endregion

                        #region 超出上限

                        case "OverproofUp":
                            {
                                string[] strTemp = listFormulaDetails.Select(scaleSet => Math.Floor(scaleSet.OverproofUp * 100).ToString()).ToArray();
                                FpDownloadOverproofUp.WriteSeriesData(deviceService.IP,
                                    deviceService.Port,
                                    deviceService.StationNo,
                                    CommandCode.WRITE_MULTIPLE_REGS,
                                    device.IO_Address,
                                    strTemp.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send"
                                    , scaleGroupParam.ScaleType
                                    , device.Title
                                    , device.IO_Address
                                    , device.Length
                                    , string.Join(",", strTemp),
                                    CurrentWorkOrder.WorkOrderNo,
                                    CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DATA, scaleGroupParam.ScaleType);

                                listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                                break;
                            }
                        #endregion

                        #region 超出下限

                        case "OverproofDown":
                            {
                                string[] strTemp = listFormulaDetails.Select(scaleSet => Math.Floor(scaleSet.OverproofDown * 100).ToString()).ToArray();
                                FpDownloadOverproofDown.WriteSeriesData(deviceService.IP,
                                    deviceService.Port,
                                    deviceService.StationNo,
                                    CommandCode.WRITE_MULTIPLE_REGS,
                                    device.IO_Address,
                                    strTemp.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send"
                                    , scaleGroupParam.ScaleType
                                    , device.Title
                                    , device.IO_Address
                                    , device.Length
                                    , string.Join(",", strTemp),
                                    CurrentWorkOrder.WorkOrderNo,
                                    CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DATA, scaleGroupParam.ScaleType);

                                listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                                break;
                            }
                        #endregion

                        #region 区域

                        case "AreaNo":
                            {
                                // Area numbers and, below, barrel numbers are sent unscaled with a
                                // width of 4, like the conduit numbers.
                                string[] strTemp = listFormulaDetails.Select(scaleSet => scaleSet.AreaNo.ToString()).ToArray();
                                FpDownloadAreaNo.WriteSeriesData(deviceService.IP,
                                    deviceService.Port,
                                    deviceService.StationNo,
                                    CommandCode.WRITE_MULTIPLE_REGS,
                                    device.IO_Address,
                                    strTemp.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 4)).ToArray());

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send"
                                    , scaleGroupParam.ScaleType, device.Title, device.IO_Address, device.Length, string.Join(",", strTemp),
                                    CurrentWorkOrder.WorkOrderNo,
                                    CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DATA, scaleGroupParam.ScaleType);

                                listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                                break;
                            }
                        #endregion

                        #region 桶号

                        case "BarrelNo":
                            {
                                string[] strTemp = listFormulaDetails.Select(scaleSet => scaleSet.BarrelNo.ToString()).ToArray();
                                FpDownloadBarrelNo.WriteSeriesData(deviceService.IP,
                                    deviceService.Port,
                                    deviceService.StationNo,
                                    CommandCode.WRITE_MULTIPLE_REGS,
                                    device.IO_Address,
                                    strTemp.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 4)).ToArray());

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send"
                                    , scaleGroupParam.ScaleType, device.Title, device.IO_Address, device.Length, string.Join(",", strTemp),
                                    CurrentWorkOrder.WorkOrderNo,
                                    CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DATA, scaleGroupParam.ScaleType);

                                listFormula.Add(new FormulaSetComplete() { IO_Address = device.IO_Address, isSetComplete = false });
                                break;
                            }
                        #endregion

                        default: break;
                    }

                }
                }

                // Same ten-second wait as in DownloadON, but here it waits for every recorded
                // block to be confirmed rather than for a single write.
                Task task = new Task(() =>
                {
                    for (int i = 0; (i * 100) < 10000; i++)
                    {
                        if (isDownload)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                try
                {
                    task.Start(); task.Wait(); task.Dispose();
                }
                finally
                {
                    if (task != null) ((IDisposable)task).Dispose();
                }
                // On timeout, the whole formula is rebuilt and every block rewritten on a
                // BackgroundWorker, because listFormula is cleared at the start of each attempt.
                if (!isDownload)
                {
                    {
                        System.ComponentModel.RunWorkerCompletedEventHandler RunWorkerCompleted = null;
                        var bw = new { b = new System.ComponentModel.BackgroundWorker() };
                        try
                        {
                            bw.b.DoWork += (send, args) =>
                            {
                                DownloadFormula();
                            };
                            bw.b.RunWorkerCompleted +=
                                RunWorkerCompleted ?? (RunWorkerCompleted = (send, args) =>
                                {
                                    bw.b.Dispose();
                                });
                            bw.b.RunWorkerAsync();
                        }
                        finally
                        {
                            if (bw.b != null)
                                ((IDisposable)bw.b).Dispose();
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }
        /// <summary>
        /// 计量下载配方完成
        /// </summary>
        private void FpDownload_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Runs once for each confirmed block write, so it is called as many times as
                // blocks were sent.
                arrLog = new ArrayList();
                foreach (string item in pointValue.Keys)
                {
                    arrLog.Add(scaleGroupParam.ScaleType + " 下载配方  " + item + " " + pointValue[item]);
                }
                // This log call passes no scale type, unlike the other data logs in this class.
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DATA);

                bool isAllSet;
                lock (listFormula)
                {
                // The reply is matched by its first key only, against the start addresses recorded
                // in listFormula. A first key that matches no entry marks nothing, but the all-set
                // check below still runs.
                FormulaSetComplete fsc = listFormula.Where(ia => ia.IO_Address == pointValue.Keys.First()).FirstOrDefault();
                if (fsc != null)
                {
                    fsc.isSetComplete = true;
                }
                // All-set is true when no entry is left unconfirmed. With three blocks sent, it
                // first becomes true on the third distinct confirmation.
                isAllSet = listFormula.Where(isc => isc.isSetComplete == false).Count() == 0;
                }
                if (isAllSet)
                {
                    // Set before the follow-on work so that DownloadFormula's wait ends.
                    isDownload = true;
                    try
                    {
                        ScaleFormulaType scaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == scaleGroupParam.ScaleType).FirstOrDefault();
                        if (scaleFormula != null)
                        {
                            SectionFormula sectionFormula = scaleFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.DownloadFormula).FirstOrDefault();
                            if (sectionFormula != null)
                            {
                                // The first section still in the DownloadFormula state moves to
                                // Metering. A later download will therefore choose a different
                                // section, and the upload callback can find this one by its
                                // Metering state.
                                sectionFormula.meteringState = MeteringState.Metering;
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                        }

                        arrLog = new ArrayList();
                        arrLog.Add("PC 开始写入配方详细资料，写入成功");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                        // Once the formula is confirmed, the PLC request reset starts.
                        DownLoadFormulaRequest();
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        /// <summary>
        /// 配方下载复位
        /// </summary>
        private void DownLoadFormulaRequest()
        {
            // Used by both the automatic and the manual path. It asks H_DownLoadFormula to watch
            // for the PLC request going OFF; when it does, DownLoadFormula_RequestActionComplete
            // writes the Receive coils back to 0.
            arrLog = new ArrayList();
            arrLog.Add("获取PLC 配方下载请求 Request讯号 OFF ");
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);
            if (H_DownLoadFormula != null)
            {
                H_DownLoadFormula.GetRequestOFF();
            }
        }
        /// <summary>
        /// 配方下载复位完成
        /// </summary>
        private void DownLoadFormula_RequestActionComplete(object ActionEventArgs)
        {
            // Last PC-side step of the download handshake. The coils are reset only after the PLC
            // request has been seen OFF.
            arrLog = new ArrayList();
            arrLog.Add("获取PLC 配方下载请求 Request讯号 OFF 成功");
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

            arrLog = new ArrayList();
            arrLog.Add("PC 启动写入配方 交握信号 OFF");
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

            DownloadOFF();
        }
        /// <summary>
        /// OFF
        /// </summary>
        private void DownloadOFF()
        {
            try
            {
                // Mirrors DownloadON but writes 0 and 0 to the same Receive address, with the same
                // wait and rerun. Its callback only logs, so nothing follows the OFF write in this
                // class.
                isDownloadOFF = false;

                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == scaleGroupParam.DownLoadFormula).ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                FpDownloadOFF.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo,
                    CommandCode.WRITE_MULTIPLE_COILS, device.IO_Address, new string[] { "0", "0" });

                // Same 100-round, 100 ms wait, here for the OFF write's confirmation.
                Task task = new Task(() =>
                {
                    for (int i = 0; (i * 100) < 10000; i++)
                    {
                        if (isDownloadOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                try
                {
                    task.Start(); task.Wait(); task.Dispose();
                }
                finally
                {
                    if (task != null) ((IDisposable)task).Dispose();
                }
                if (!isDownloadOFF)
                {
                    {
                        System.ComponentModel.RunWorkerCompletedEventHandler RunWorkerCompleted = null;
                        var bw = new { b = new System.ComponentModel.BackgroundWorker() };
                        try
                        {
                            bw.b.DoWork += (send, args) =>
                            {
                                DownloadOFF();
                            };
                            bw.b.RunWorkerCompleted +=
                                RunWorkerCompleted ?? (RunWorkerCompleted = (send, args) =>
                                {
                                    bw.b.Dispose();
                                });
                            bw.b.RunWorkerAsync();
                        }
                        finally
                        {
                            if (bw.b != null)
                                ((IDisposable)bw.b).Dispose();
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }
        /// <summary>
        /// OFF
        /// </summary>
        private void FpDownloadOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Releases DownloadOFF's wait; the download handshake ends here.
                isDownloadOFF = true;
                arrLog = new ArrayList();
                foreach (string item in pointValue.Keys)
                {
                    arrLog.Add(scaleGroupParam.ScaleType + " PC 启动写入配方 交握信号 OFF   " + item + "  OFF 返回值   " + Function.GetIns().Convert16To10(pointValue[item]));
                }

                arrLog = new ArrayList();
                arrLog.Add("PC 启动写入配方 交握信号 OFF 成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        #endregion

        #region 更新称量记录
        /// <summary>
        /// 获取称量请求
        /// </summary>
        private void UploadWeighing_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Start of the upload handshake, raised by H_UploadWeighing when the PLC has
                // weights ready. Like the download start, it holds this thread in UpLoadON for up
                // to about ten seconds.
                arrLog = new ArrayList();
                arrLog.Add("PC接收到PLC 获取称量请求");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                arrLog = new ArrayList();
                arrLog.Add("PC 启动称量数据 交握信号 ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                UpLoadON();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        /// <summary>
        /// ON
        /// </summary>
        private void UpLoadON()
        {
            try
            {
                isUpLoadON = false;
                // Receive device of the UploadWeighings group. Two coils from its address are
                // written to 1, with the same clear, write, wait and rerun pattern as DownloadON.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == scaleGroupParam.UploadWeighings).ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                FpUpLoadON.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo,
                    CommandCode.WRITE_MULTIPLE_COILS, device.IO_Address, new string[] { "1", "1" });

                Task task = new Task(() =>
                {
                    for (int i = 0; (i * 100) < 10000; i++)
                    {
                        if (isUpLoadON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                try
                {
                    task.Start(); task.Wait(); task.Dispose();
                }
                finally
                {
                    if (task != null) ((IDisposable)task).Dispose();
                }
                if (!isUpLoadON)
                {
                    {
                        System.ComponentModel.RunWorkerCompletedEventHandler RunWorkerCompleted = null;
                        var bw = new { b = new System.ComponentModel.BackgroundWorker() };
                        try
                        {
                            bw.b.DoWork += (send, args) =>
                            {
                                UpLoadON();
                            };
                            bw.b.RunWorkerCompleted +=
                                RunWorkerCompleted ?? (RunWorkerCompleted = (send, args) =>
                                {
                                    bw.b.Dispose();
                                });
                            bw.b.RunWorkerAsync();
                        }
                        finally
                        {
                            if (bw.b != null)
                                ((IDisposable)bw.b).Dispose();
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        /// <summary>
        /// ON
        /// </summary>
        private void FpUpLoadON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {

            try
            {
                // Releases UpLoadON's wait before the weight read starts.
                isUpLoadON = true;
                arrLog = new ArrayList();
                foreach (string item in pointValue.Keys)
                {
                    arrLog.Add(scaleGroupParam.ScaleType + "称量数据  " + item + "  ON 返回值   " + Function.GetIns().Convert16To10(pointValue[item]));
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DATA, scaleGroupParam.ScaleType);

                // In manual mode no weights are read and the request reset starts at once, so the
                // section states are not advanced.
                if (SystemClass.RealTimeValue.runningState != PropertyUI.RunningState.MANUAL)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC 启动称量数据 交握信号 ON 成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                    GetWeighing();
                }
                else
                {
                    arrLog.Add("当前状态为手动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                    UploadWeighingRequest();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        /// <summary>
        /// 获取称量值
        /// </summary>
        private void GetWeighing()
        {
            try
            {
                // Cleared before the read; FpUpLoad_ReadSeriesDataComplete sets it when the
                // register values arrive.
                isWeighingComplete = false;

                // Reads Length registers from the Weighings device of the GetWeighings group in a
                // single request. The reply maps each register address to its raw value.
                DeviceService.Device.Device device = deviceService.listGroups.Where(n => n.Name == scaleGroupParam.GetWeighings).FirstOrDefault().listDevices.Where(t => t.Title == "Weighings").FirstOrDefault();

                FpUpLoad.ReadSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo,
                    CommandCode.READ_MULTIPLE_REGS, device.IO_Address, device.Length);

                Task task = new Task(() =>
                {
                    for (int i = 0; (i * 100) < 10000; i++)
                    {
                        if (isWeighingComplete)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                try
                {
                    task.Start(); task.Wait(); task.Dispose();
                }
                finally
                {
                    if (task != null) ((IDisposable)task).Dispose();
                }
                // A read that times out is sent again in full on a BackgroundWorker.
                if (!isWeighingComplete)
                {
                    {
                        System.ComponentModel.RunWorkerCompletedEventHandler RunWorkerCompleted = null;
                        var bw = new { b = new System.ComponentModel.BackgroundWorker() };
                        try
                        {
                            bw.b.DoWork += (send, args) =>
                            {
                                GetWeighing();
                            };
                            bw.b.RunWorkerCompleted +=
                                RunWorkerCompleted ?? (RunWorkerCompleted = (send, args) =>
                                {
                                    bw.b.Dispose();
                                });
                            bw.b.RunWorkerAsync();
                        }
                        finally
                        {
                            if (bw.b != null)
                                ((IDisposable)bw.b).Dispose();
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }
        private void FpUpLoad_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Set first so that GetWeighing's wait ends even if the parsing below throws.
                isWeighingComplete = true;

                // The ConduitNo group maps register addresses to devices whose Title is a conduit
                // number such as 03. That number chooses which formula detail receives the weight.
                Group group = deviceService.listGroups.Where(n => n.Name == scaleGroupParam.ConduitNo).FirstOrDefault();

                foreach (string point in pointValue.Keys)
                {
                    foreach (DeviceService.Device.Device device in group.listDevices)
                    {
                        if (point == device.IO_Address)
                        {
                            try
                            {
                                // The raw value is converted with Convert16To10 and divided by
                                // 100, undoing the download's ×100 scaling; for example, 1250
                                // becomes 12.50. Values of zero or below are skipped, leaving that
                                // detail's ActualValue unchanged. A value that fails to parse is
                                // swallowed, so the other conduits are still processed.
                                if (decimal.Parse(Function.GetIns().Convert16To10(pointValue[point]).ToString()) / 100.0M > 0.0M)
                                {
                                    updateScaleActualValue(scaleGroupParam.ScaleType, int.Parse(device.Title), decimal.Parse(Function.GetIns().Convert16To10(pointValue[point]).ToString()) / 100.0M);
                                }
                            }
                            catch (Exception)
                            {

                            }

                            // Stops searching the devices once one matches this address.
                            break;
                        }
                    }
                }
                // Once all values are stored, the Metering section moves to Discharge. This lookup
                // must come after the updates, because updateScaleActualValue also finds its
                // section by the Metering state.
                ScaleFormulaType scaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == scaleGroupParam.ScaleType).FirstOrDefault();
                if (scaleFormula != null)
                {
                    SectionFormula sectionFormula = scaleFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Metering).FirstOrDefault();
                    if (sectionFormula != null)
                    {
                        sectionFormula.meteringState = MeteringState.Discharge;
                    }
                    else
                    {
                    }

                }
                else
                {
                }

                arrLog = new ArrayList();
                arrLog.Add("数据上传Compelete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                // Continues the upload handshake with the PLC request reset.
                UploadWeighingRequest();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        private void updateScaleActualValue(string strScaleType, int setIndex, decimal MeteringWeight)
        {
            try
            {
                // Writes only into the first section of this scale that is still in the Metering
                // state. If there is no such formula or section, the value is not stored.
                ScaleFormulaType scaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == strScaleType).FirstOrDefault();
                if (scaleFormula != null)
                {
                    SectionFormula sectionFormula = scaleFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Metering).FirstOrDefault();

                    if (sectionFormula != null)
                    {
                        // setIndex counts from 1. The details are sorted by Sequence and entry
                        // setIndex-1 receives the weight, so Title 03 updates the third detail.
                        // The Count check skips indexes past the end; an index of 0 or below
                        // reaches the list indexer, throws, and ends in the catch.
                        if (sectionFormula.listFormulaDetails.Count >= setIndex)
                        {
                            sectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[setIndex - 1].ActualValue = MeteringWeight;

                            arrLog = new ArrayList();
                            // The sort is repeated for the log line, so the logged conduit comes
                            // from the same position that was updated.
                            arrLog.Add(strScaleType + "称量记录  " + sectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[setIndex - 1].ConduitNo + " " + MeteringWeight.ToString());
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DATA, scaleGroupParam.ScaleType);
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
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        /// <summary>
        /// 数据上传复位
        /// </summary>
        private void UploadWeighingRequest()
        {
            // Asks H_UploadWeighing to watch for the PLC request going OFF. When it does,
            // UploadWeighing_RequestActionComplete resets the Receive coils.
            arrLog = new ArrayList();
            arrLog.Add("获取数据上传Requst OFF");
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);
            if (H_UploadWeighing != null)
            {
                H_UploadWeighing.GetRequestOFF();
            }
        }
        /// <summary>
        /// 数据上传复位完成
        /// </summary>
        private void UploadWeighing_RequestActionComplete(object ActionEventArgs)
        {
            arrLog = new ArrayList();
            arrLog.Add("获取数据上传Requst OFF Complete");
            arrLog.Add("获取数据上传PC Receive Complete OFF");
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

            // The coils are reset only after the request has been seen OFF.
            UpLoadOFF();
        }

        /// <summary>
        /// OFF
        /// </summary>
        private void UpLoadOFF()
        {
            try
            {
                // Same clear, write and wait pattern, writing 0 and 0 to the Receive coils of the
                // UploadWeighings group.
                isUpLoadOFF = false;

                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == scaleGroupParam.UploadWeighings).ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                FpUpLoadOFF.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo,
                    CommandCode.WRITE_MULTIPLE_COILS, device.IO_Address, new string[] { "0", "0" });

                Task task = new Task(() =>
                {
                    for (int i = 0; (i * 100) < 10000; i++)
                    {
                        if (isUpLoadOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                try
                {
                    task.Start(); task.Wait(); task.Dispose();
                }
                finally
                {
                    if (task != null) ((IDisposable)task).Dispose();
                }
                if (!isUpLoadOFF)
                {
                    {
                        System.ComponentModel.RunWorkerCompletedEventHandler RunWorkerCompleted = null;
                        var bw = new { b = new System.ComponentModel.BackgroundWorker() };
                        try
                        {
                            bw.b.DoWork += (send, args) =>
                            {
                                // The rerun checks the flag again first, so a completion that
                                // arrived after the wait ended but before the worker ran prevents
                                // a second write.
                                if (!isUpLoadOFF) UpLoadOFF();
                            };
                            bw.b.RunWorkerCompleted +=
                                RunWorkerCompleted ?? (RunWorkerCompleted = (send, args) =>
                                {
                                    bw.b.Dispose();
                                });
                            bw.b.RunWorkerAsync();
                        }
                        finally
                        {
                            if (bw.b != null)
                                ((IDisposable)bw.b).Dispose();
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }
        private void FpUpLoadOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Test-and-set under handshakeConfirmLock. Only the first completion while the
                // flag is false goes on, so MeteringComplete is raised once per OFF write. A
                // completion that arrives after an earlier confirmation, or after Dispose, is
                // ignored.
                lock (handshakeConfirmLock)
                {
                    if (isUpLoadOFF) return;
                    isUpLoadOFF = true;
                }
                arrLog = new ArrayList();
                foreach (string item in pointValue.Keys)
                {
                    arrLog.Add(scaleGroupParam.ScaleType + "数据上传  " + item + "  OFF 返回值   " + Function.GetIns().Convert16To10(pointValue[item]));
                }
                arrLog.Add("数据上传  Receive Complete OFF Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                // MeteringComplete marks the end of the upload handshake; the bool it returns is
                // not used.
                if (MeteringComplete != null)
                {
                    MeteringComplete(scaleGroupParam.ScaleType);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        #endregion

        #region 计量
        /// <summary>
        /// 计量启动
        /// </summary>
        public void MeteringFlag(string strValue)
        {
            try
            {
                // Public entry. It writes strValue into the MeteringFlag register of the
                // FunctionFlag group and waits, rerunning like the other steps. The value goes to
                // WriteSeriesData as given, without the Convert10To16 step used for the formula
                // blocks. Once the write is confirmed, the MeteringStart handshake begins.
                isMeteringFlag = false;
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == scaleGroupParam.FunctionFlag).ToList().FirstOrDefault().listDevices.Where(t => t.Title == "MeteringFlag").FirstOrDefault();
                FpMeteringFlag.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WRITE_MULTIPLE_REGS,
                    device.IO_Address, new string[] { strValue });

                Task task = new Task(() =>
                {
                    for (int i = 0; (i * 100) < 10000; i++)
                    {
                        if (isMeteringFlag)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                try
                {
                    task.Start(); task.Wait(); task.Dispose();
                }
                finally
                {
                    if (task != null) ((IDisposable)task).Dispose();
                }
                if (!isMeteringFlag)
                {
                    {
                        System.ComponentModel.RunWorkerCompletedEventHandler RunWorkerCompleted = null;
                        var bw = new { b = new System.ComponentModel.BackgroundWorker() };
                        try
                        {
                            bw.b.DoWork += (send, args) =>
                            {
                                // Checks the flag again before rewriting, as UpLoadOFF's rerun
                                // does.
                                if (!isMeteringFlag) MeteringFlag(strValue);
                            };
                            bw.b.RunWorkerCompleted +=
                                RunWorkerCompleted ?? (RunWorkerCompleted = (send, args) =>
                                {
                                    bw.b.Dispose();
                                });
                            bw.b.RunWorkerAsync();
                        }
                        finally
                        {
                            if (bw.b != null)
                                ((IDisposable)bw.b).Dispose();
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        private void FpMeteringFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                lock (handshakeConfirmLock)
                {
                    // Guarded like FpUpLoadOFF: a duplicate confirmation neither raises
                    // MeteringStart a second time nor starts the handshake twice.
                    if (isMeteringFlag) return;
                    isMeteringFlag = true;
                }
                arrLog = new ArrayList();
                arrLog.Add("Write 计量旗标 1(通知PLC下载新的配方) 写入成功");
                arrLog.Add("启动开始计量讯号");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);
                // MeteringStart subscribers are told before the start handshake begins; the bool
                // they return is ignored.
                if (MeteringStart != null)
                {
                    MeteringStart(scaleGroupParam.ScaleType);
                }
                MeteringStartRun();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        /// <summary>
        /// 计量启动信号
        /// </summary>
        private void MeteringStartRun()
        {
            try
            {
                // After the full constructor H_MeteringStart is set, so this check only matters on
                // the parameterless path.
                if (H_MeteringStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("启动开始计量讯号已启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                    // Runs the PC-side handshake on the MeteringStart group;
                    // H_MeteringStart_DeviceActionComplete only logs when it finishes.
                    H_MeteringStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        private void H_MeteringStart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("启动开始计量讯号成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        #endregion

        #region 排料旗标
        /// <summary>
        /// 排料旗标
        /// </summary>
        public void DischargeFlag(string strValue)
        {
            try
            {
                // Same write-and-wait pattern as MeteringFlag, aimed at the DischargeFlag
                // register. Once the write is confirmed, DischargeStartRun is called.
                isDischargeFlag = false;
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == scaleGroupParam.FunctionFlag).ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeFlag").FirstOrDefault();
                FpDischargeFlag.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WRITE_MULTIPLE_REGS,
                    device.IO_Address, new string[] { strValue });

                Task task = new Task(() =>
                {
                    for (int i = 0; (i * 100) < 10000; i++)
                    {
                        if (isDischargeFlag)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                try
                {
                    task.Start(); task.Wait(); task.Dispose();
                }
                finally
                {
                    if (task != null) ((IDisposable)task).Dispose();
                }
                if (!isDischargeFlag)
                {
                    {
                        System.ComponentModel.RunWorkerCompletedEventHandler RunWorkerCompleted = null;
                        var bw = new { b = new System.ComponentModel.BackgroundWorker() };
                        try
                        {
                            bw.b.DoWork += (send, args) =>
                            {
                                if (!isDischargeFlag) DischargeFlag(strValue);
                            };
                            bw.b.RunWorkerCompleted +=
                                RunWorkerCompleted ?? (RunWorkerCompleted = (send, args) =>
                                {
                                    bw.b.Dispose();
                                });
                            bw.b.RunWorkerAsync();
                        }
                        finally
                        {
                            if (bw.b != null)
                                ((IDisposable)bw.b).Dispose();
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        private void FpDischargeFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                lock (handshakeConfirmLock)
                {
                    // Same guard as the other confirmation callbacks, so DischargeStartRun runs
                    // once per confirmed flag write.
                    if (isDischargeFlag) return;
                    isDischargeFlag = true;
                }
                arrLog = new ArrayList();
                arrLog.Add("排料旗标写入成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                DischargeStartRun();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        private void DischargeStartRun()
        {
            try
            {
                if (H_DischargeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("计量磅排料开始执行");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                    // DischargeStart can stop the discharge: the handshake starts only if the
                    // delegate returns true. With several subscribers, the multicast delegate
                    // returns only the last handler's result; with none, isStart stays true and
                    // the discharge starts.
                    bool isStart = true;
                    if (H_DischargeStart != null)
                    {
                        if (DischargeStart != null)
                        {
                            isStart = DischargeStart(scaleGroupParam.ScaleType);
                        }
                        if (isStart)
                        {
                            H_DischargeStart.DeviceAction();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        private void H_DischargeStart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog.Add("计量磅排料执行完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                // DischargeComplete is raised when the discharge handshake reports that it has
                // finished.
                if (DischargeComplete != null)
                {
                    DischargeComplete(scaleGroupParam.ScaleType);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }
        #endregion

        #region 检重
        /// <summary>
        /// 检重
        /// </summary>
        public void CheckWeighing()
        {
            try
            {
                // Public trigger for one check read. Dispose is called on the reader before each
                // new GetMoreDeviceValue, and the same instance is then reused; the result arrives
                // in MdrCheck_DeviceActionComplete.
                if (MdrCheck != null)
                {
                    MdrCheck.Dispose();
                    MdrCheck.GetMoreDeviceValue();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        private void MdrCheck_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                Group group = deviceService.listGroups.Where(g => g.Name == scaleGroupParam.MiddleCheck).FirstOrDefault();

                // Both values start at 0 and stay 0 when their title is missing or returns no
                // data. Otherwise the first string is parsed as a decimal with no scaling; a
                // non-numeric string throws into the catch before any state changes.
                decimal middleValue = 0.0M;
                decimal toleranceValue = 0.0M;
                foreach (MoreDeviceValue value in moreDeviceValue)
                {
                    switch (value.Title)
                    {
                        case "MiddleValue":
                            {
                                middleValue = value.Value == null || value.Value.Count() == 0 ? 0 : decimal.Parse(value.Value[0]);
                            }
                            break;
                        case "ToleranceValue":
                            {
                                toleranceValue = value.Value == null || value.Value.Count() == 0 ? 0 : decimal.Parse(value.Value[0]);
                            }
                            break;
                        default:
                            break;
                    }
                }

                ScaleFormulaType scaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == scaleGroupParam.ScaleType).FirstOrDefault();
                if (scaleFormula != null)
                {
                    // Only a section in the MiddleChecking state is advanced, to MiddleDischarge.
                    // The state changes before the event is raised, so it stays changed even if
                    // building the record below throws.
                    SectionFormula sectionFormula = scaleFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.MiddleChecking).FirstOrDefault();
                    if (sectionFormula != null)
                    {
                        sectionFormula.meteringState = MeteringState.MiddleDischarge;

                        if (MiddleCheckComplete != null)
                        {
                            // ScaleNo parses ScaleType, so a non-numeric scale type throws here.
                            // SettingValue and WeighingValue are the sums of Weight and
                            // ActualValue over all details: for example, details set to 10 and 5
                            // and weighed at 9.9 and 5.1 give 15 and 15.0. RecheckingValue is the
                            // MiddleValue read from the PLC.
                            MiddleCheckComplete(scaleGroupParam.ScaleType,
                                new WeighingRecheckRecordModel()
                                {
                                    WorkOrderNo=CurrentWorkOrder.WorkOrderNo,
                                    Batch=CurrentWorkOrder.CurrentBatch,
                                    ScaleNo=int.Parse(scaleGroupParam.ScaleType),
                                    StepNo=sectionFormula.Section,
                                    SettingValue=sectionFormula.listFormulaDetails.Sum(w=>w.Weight),
                                    WeighingValue = sectionFormula.listFormulaDetails.Sum(w => w.ActualValue),
                                    RecheckingValue = middleValue
                                });
                        }
                    }
                    else
                    {
                    }
                }
                else
                {
                }

                // The check-OK line is added whether or not a MiddleChecking section was found, to
                // whatever arrLog currently holds.
                arrLog.Add("检重OK");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        #endregion

        #region 中间桶排料
        /// <summary>
        /// 中间桶排料
        /// </summary>
        public void MiddleDischargeStartRun()
        {
            try
            {
                // Unlike the normal discharge, the middle discharge has no flag write and cannot
                // be stopped by its event: the result of MiddleDischargeStart is ignored and the
                // handshake starts next.
                if (H_MiddleDischargeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("中间桶排料启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                    if (MiddleDischargeStart != null)
                    {
                        MiddleDischargeStart(scaleGroupParam.ScaleType);
                    }

                    H_MiddleDischargeStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        private void H_MiddleDischargeStart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("中间桶排料完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                // Raised when the middle discharge handshake reports completion.
                if (MiddleDischargeComplete != null)
                {
                    MiddleDischargeComplete(scaleGroupParam.ScaleType);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }
        #endregion

        #region 管道测定

        /// <summary>
        /// 实时监测管道
        /// </summary>
        public void GetRealTimeMeasurement()
        {
            try
            {
                // Looks up the Measurement device once. A missing group or device throws here, and
                // no polling starts.
                DeviceService.Device.Device RealTimeMeasurement = deviceService.listGroups.Where(g => g.Name == scaleGroupParam.Measurement).ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Measurement").FirstOrDefault();


                // Background poll that is not awaited: inside an endless loop, it requests Length
                // coils every second, and FpMeasurement_ReadSeriesDataComplete handles the
                // results. Each call to this method starts one more such loop.
                Task task = new Task(() =>
                    {
                        while (true)
                        {
                            FpMeasurement.ReadSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo,
                            CommandCode.READ_COILS, RealTimeMeasurement.IO_Address, RealTimeMeasurement.Length);

                            Thread.Sleep(1000);
                        }
                    }
                    );
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        private void FpMeasurement_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // A reply is used only when it holds exactly one value for each device of the
                // MeasurementConduitNo group. A partial reply is ignored as a whole, leaving all
                // the stored coil states unchanged.
                Group group = deviceService.listGroups.Where(n => n.Name == scaleGroupParam.MeasurementConduitNo).FirstOrDefault();

                if (pointValue.Count == group.listDevices.Count)
                {
                    foreach (string point in pointValue.Keys)
                    {
                        foreach (DeviceService.Device.Device device in group.listDevices)
                        {

                            if (point == device.IO_Address)
                            {

                                // Titles 01 to 12 choose the matching edge-triggered property. A
                                // coil value of exactly 1 means on, and any other string means
                                // off; other titles are ignored.
                                switch (device.Title)
                                {
                                    case "01": { Measurement_NO_1 = pointValue[point].ToString() == "1" ? true : false; } break;

                                    case "02": { Measurement_NO_2 = pointValue[point].ToString() == "1" ? true : false; } break;

                                    case "03": { Measurement_NO_3 = pointValue[point].ToString() == "1" ? true : false; } break;

                                    case "04": { Measurement_NO_4 = pointValue[point].ToString() == "1" ? true : false; } break;

                                    case "05": { Measurement_NO_5 = pointValue[point].ToString() == "1" ? true : false; } break;

                                    case "06": { Measurement_NO_6 = pointValue[point].ToString() == "1" ? true : false; } break;

                                    case "07": { Measurement_NO_7 = pointValue[point].ToString() == "1" ? true : false; } break;

                                    case "08": { Measurement_NO_8 = pointValue[point].ToString() == "1" ? true : false; } break;

                                    case "09": { Measurement_NO_9 = pointValue[point].ToString() == "1" ? true : false; } break;

                                    case "10": { Measurement_NO_10 = pointValue[point].ToString() == "1" ? true : false; } break;

                                    case "11": { Measurement_NO_11 = pointValue[point].ToString() == "1" ? true : false; } break;

                                    case "12": { Measurement_NO_12 = pointValue[point].ToString() == "1" ? true : false; } break;

                                    default: break;

                                }


                                break;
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        public void GetConduitWeighingValue()
        {
            try
            {
                // Works on the head of the queue without removing it. The record's
                // MeasurementIndex, formatted to two digits (3 becomes 03), selects the device in
                // the ConduitNo group, and one register is read from that device.
                if (listWeighingRecordModels.Count > 0)
                {
                    isConduitWeighing = false;
                    Group group = deviceService.listGroups.Where(g => g.Name == scaleGroupParam.ConduitNo).ToList().FirstOrDefault();
                    DeviceService.Device.Device device = group.listDevices.Where(t => t.Title == listWeighingRecordModels.Peek().MeasurementIndex.ToString("00")).FirstOrDefault();

                    if (device != null)
                    {
                        FpConduitWeighingValue.ReadSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo,
                        CommandCode.READ_MULTIPLE_REGS, device.IO_Address, 1);
                    }
                    else
                    {
                        // If no device matches, or the queue is empty, the flag is set at once, so
                        // the wait returns on its first check and no read or rerun happens; the
                        // head record stays in the queue.
                        isConduitWeighing = true;
                    }
                }
                else
                {
                    isConduitWeighing = true;
                }

                Task task = new Task(() =>
                {
                    for (int i = 0; (i * 100) < 10000; i++)
                    {
                        if (isConduitWeighing)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                try
                {
                    task.Start(); task.Wait(); task.Dispose();
                }
                finally
                {
                    if (task != null) ((IDisposable)task).Dispose();
                }
                // On timeout the method reruns and peeks the same head record again, because the
                // callback has not dequeued it.
                if (!isConduitWeighing)
                {
                    {
                        System.ComponentModel.RunWorkerCompletedEventHandler RunWorkerCompleted = null;
                        var bw = new { b = new System.ComponentModel.BackgroundWorker() };
                        try
                        {
                            bw.b.DoWork += (send, args) =>
                            {
                                GetConduitWeighingValue();
                            };
                            bw.b.RunWorkerCompleted +=
                                RunWorkerCompleted ?? (RunWorkerCompleted = (send, args) =>
                                {
                                    bw.b.Dispose();
                                });
                            bw.b.RunWorkerAsync();
                        }
                        finally
                        {
                            if (bw.b != null)
                                ((IDisposable)bw.b).Dispose();
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }

        private void FpConduitWeighingValue_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Releases GetConduitWeighingValue's wait before the record is filled in.
                isConduitWeighing = true;

                if (pointValue.Keys.Count > 0)
                {


                    if (listWeighingRecordModels.Count > 0)
                    {
                        // Dequeues the head, which is the record peeked in GetConduitWeighingValue
                        // unless the queue changed in between. WeighingValue is set to the first
                        // returned value divided by 100; for example, 2345 becomes 23.45.
                        // BarcodeWeighingRecord then receives the record as a one-element list.
                        WeighingRecordModel weighingRecordModel = listWeighingRecordModels.Dequeue();
                        weighingRecordModel.WeighingValue = decimal.Parse(Function.GetIns().Convert16To10(pointValue[pointValue.Keys.FirstOrDefault()]).ToString()) / 100.0M;

                        if (BarcodeWeighingRecord != null)
                        {
                            BarcodeWeighingRecord(scaleGroupParam.ScaleType, new List<WeighingRecordModel>() { weighingRecordModel });
                        }

                        arrLog = new ArrayList();
                        arrLog.Add("管道获取值:" + decimal.Parse(Function.GetIns().Convert16To10(pointValue[pointValue.Keys.FirstOrDefault()]).ToString()) / 100.0M);
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.CONNECTION, scaleGroupParam.ScaleType);

                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            }
        }
        private void MeasurementON(int MeasurementIndex)
        {
            // Called only from the Measurement_NO setters, so MeasurementONComplete, and
            // MeasurementOFFComplete below, fire once for each change of a coil. Each passes the
            // scale type and the conduit index, counted from 1.
            if (MeasurementONComplete != null)
            {
                MeasurementONComplete(scaleGroupParam.ScaleType, MeasurementIndex);
            }
        }

        private void MeasurementOFF(int MeasurementIndex)
        {
            if (MeasurementOFFComplete != null)
            {
                MeasurementOFFComplete(scaleGroupParam.ScaleType, MeasurementIndex);
            }
        }
        #endregion


        private void InitFunction()
        {
            try
            {
                // Cleared first, so a second call rebuilds the list rather than adding to it. One
                // detail is built per strConduitNo slot; for example, i = 2 gives ConduitNo NO.03,
                // ConduitNoSort 3 and Sequence 2. Ordering by Sequence therefore keeps conduit
                // order, and the ConduitNo block sends 1 through 12.
                listEmptyFormulaDetails.Clear();
                for (int i = 0; i < strConduitNo.Length; i++)
                {
                    strConduitNo[i] = "NO." + (i + 1).ToString("00");
                    FormulaDetail formuladetail = new FormulaDetail();
                    formuladetail.ConduitNo = "NO." + (i + 1).ToString("00");
                    formuladetail.ConduitNoSort = i + 1;
                    formuladetail.Sequence = i;
                    listEmptyFormulaDetails.Add(formuladetail);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NORMAL);
            } 
        }

        public void Dispose()
        {
            // Setting these wait flags to true ends any pending ten-second wait at its next 100 ms
            // check without a rerun. It also makes the guarded callbacks for the metering flag,
            // discharge flag and upload OFF ignore late confirmations. The five handshake objects
            // are then disposed.
            isDownload = true;
            isDownloadOFF = true;
            isDischargeFlag = true;
            isDownloadON = true;
            isMeteringFlag = true;
            isUpLoadOFF = true;
            isUpLoadON = true;
            isWeighingComplete = true;

            H_DischargeStart.Dispose();
            H_DownLoadFormula.Dispose();
            H_MeteringStart.Dispose();
            H_MiddleDischargeStart.Dispose();
            H_UploadWeighing.Dispose();


        }

        /// <summary>
        /// 磅秤动作事件
        /// </summary>
        public delegate bool ScaleActionEventArgs(string ScaleType);

        /// <summary>
        /// Handlers receive the scale type and a list of records; in this class
        /// BarcodeWeighingRecord is raised with one record at a time.
        /// </summary>
        public delegate void WeighingEventArgs(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels);
        /// <summary>
        /// 检重完成事件
        /// </summary>
        public delegate void MiddleCheckEventArgs(string ScaleType, WeighingRecheckRecordModel weighingRecheckRecordModel);

        /// <summary>
        /// 测定事件
        /// </summary>
        public delegate void MeasurementActionEventArgs(string ScaleType, int MeasurementIndex);

    }
}
