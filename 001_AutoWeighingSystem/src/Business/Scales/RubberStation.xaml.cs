/*
 * Drives one rubber weighing station through a PLC: it downloads the current material's set point,
 * drop and tolerance values, starts metering, reads back the weighed value, raises record events,
 * checks scanned material barcodes, and starts discharge, middle-bucket discharge and material
 * calls. Work moves through a chain of write or read requests whose completion handlers start the
 * next step. Most steps poll a bool flag for up to five or ten seconds and, if it is still false,
 * rerun themselves on a background worker. The shared section list carries the state: a section
 * goes Metering, Discharge, MiddleDischarge, and each material detail goes WaitMetering, Metering,
 * MeteringComplete.
 */
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.StationUI;
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AutoWeighingSystem.Business.PropertyUI;

namespace AutoWeighingSystem.Business.Scales
{
    /// <summary>
    /// RubberStation.xaml 的交互逻辑
    /// </summary>
    public partial class RubberStation : UserControl, IDisposable
    {
        /// <summary>
        /// Scratch buffer for log lines. Most methods replace it with a new ArrayList before adding
        /// lines and then pass it to Log.GetIns().WriteReadmeLog, so it carries no state from one
        /// method to the next.
        /// </summary>
        private ArrayList arrLog;
        /// <summary>
        /// Supplies the PLC address (IP, Port, StationNo), the line number used in logs, and
        /// listGroups. Every point lookup in this class searches listGroups, first by Group.Name
        /// and then by Device.Title.
        /// </summary>
        private DeviceService.Device.DeviceService deviceService;
        /// <summary>
        /// Holds the ScaleType tag used in every log, handshake name and raised event. It also
        /// holds the group names (Fromula, UploadWeighings, GetWeighings, ConduitNo, FunctionFlag
        /// and the start groups) that select which PLC points this station drives.
        /// </summary>
        private ScaleGroupParam scaleGroupParam = null;
        /// <summary>
        /// Read for WorkOrderNo and CurrentBatch in log lines and for WorkOrderNo in each weighing
        /// record. The constructor replaces this default instance with the caller's.
        /// </summary>
        private WorkOrder CurrentWorkOrder = new WorkOrder();
        /// <summary>
        /// After the constructor assigns it, this is the caller's list object itself, so the
        /// in-place state changes and the removals done on manual mode are visible to the caller.
        /// Most lookups take the first section whose rubberMeteringState is Metering and, within
        /// it, the first detail whose materialMeteringState is Metering.
        /// </summary>
        private List<SectionFormula> listRubberSectionFormulaModels = new List<SectionFormula>();
        /// <summary>
        /// CheckRubberScaleBarcode decides whether a scanned barcode is accepted for the current
        /// material. UpdateRubberScaleBarcode records a barcode once it has been accepted.
        /// </summary>
        private B_MaterialBarcode bMaterialBarcode = new B_MaterialBarcode();
        private B_WeighingRecord bWeighingRecord = new B_WeighingRecord();
        /// <summary>
        /// Material number of the detail that RubberMaterialMetering last selected, or empty when
        /// it found none. netBarcode_DataReceived declares a local of the same name and does not
        /// read this field.
        /// </summary>
        private string MaterialNo = "";

        #region 设备相关

        /// <summary>
        /// 胶磅配方下载 类型
        /// </summary>
        private FatekProtocol FpDownloadFpMeteringFlag;
        /// <summary>
        /// Each protocol object here writes one formula point. The plain set reports to
        /// FpDownload_WriteSeriesDataComplete, so the choice of set made in DownloadFormula decides
        /// what runs once every point is written.
        /// </summary>
        private FatekProtocol FpDownloadSetValue;
        private FatekProtocol FpDownloadDrop;
        private FatekProtocol FpDownloadOverproofUp;
        private FatekProtocol FpDownloadOverproofDown;
        /// <summary>
        /// The _Next copies write the same points but report to
        /// FpDownload_Next_WriteSeriesDataComplete. That handler finishes by lowering the upload
        /// handshake instead of raising the metering start handshake.
        /// </summary>
        private FatekProtocol FpDownloadFpMeteringFlag_Next;
        private FatekProtocol FpDownloadSetValue_Next;
        private FatekProtocol FpDownloadDrop_Next;
        private FatekProtocol FpDownloadOverproofUp_Next;
        private FatekProtocol FpDownloadOverproofDown_Next;
        /// <summary>
        /// Holds one FormulaSetComplete per point written by the latest DownloadFormula call,
        /// matched by IO_Address. DownloadFormula fills it, and both download completion handlers
        /// mark entries while holding a lock on the list itself. The download counts as done once
        /// no entry is left unset.
        /// </summary>
        private List<FormulaSetComplete> listFormula = new List<FormulaSetComplete>();
        /// <summary>
        /// DownloadFormula sets this false and polls it. A completion handler sets it true once
        /// every listFormula entry is set, and Dispose forces it true.
        /// </summary>
        private bool isDownload = true;

        /// <summary>
        /// 胶片称 称量数据上传 类型
        /// </summary>
        public PLCRepuestHandshake H_RubberUpLoad;
        /// <summary>
        /// Three protocol objects serve one upload cycle. FpUpLoadON writes 1 to the Receive point,
        /// FpUpLoad reads the weighed value, and FpUpLoadOFF writes 0 to the same Receive point;
        /// each has its own completion handler.
        /// </summary>
        private FatekProtocol FpUpLoadON;
        private FatekProtocol FpUpLoad;
        private FatekProtocol FpUpLoadOFF;
        /// <summary>
        /// Paired with UpLoadON, GetWeighing and UpLoadOFF. Each method sets its flag false and
        /// polls it to decide whether to retry, and the matching completion handler sets it true.
        /// </summary>
        private bool isUpLoadON = true;
        private bool isWeighingComplete = true;
        private bool isUpLoadOFF = true;

        /// <summary>
        /// 计量开始 类型
        /// </summary>
        private Group MeteringStartGroup;
        /// <summary>
        /// PC-side handshake on the MeteringStart group. MNMeteringStartRun triggers it once the
        /// primary formula download has completed.
        /// </summary>
        private PCRequestHandshake H_MeteringStart;

        /// <summary>
        /// 磅秤开始计量旗标 类型
        /// </summary>
        private FatekProtocol FpMeteringFlag;
        /// <summary>
        /// Polled by MeteringFlag. FpMeteringFlag_WriteSeriesDataComplete and Dispose set it true.
        /// </summary>
        private bool isMeteringFlag = true;
        /// <summary>
        /// Serializes the check-and-set of isUpLoadOFF and isMeteringFlag in their completion
        /// handlers. Only the first completion after a write continues the chain; later duplicates
        /// return.
        /// </summary>
        private readonly object handshakeConfirmLock = new object();

        /// <summary>
        /// 扫描枪串口
        /// </summary>
        private NetRs232 netBarcode;

        /// <summary>
        /// 磅秤扫描条码旗标 类型
        /// </summary>
        private FatekProtocol FpScanBarcodeFlag;
        /// <summary>
        /// Polled by ScanBarcodeFlag and set true by its completion handler and by Dispose.
        /// </summary>
        private bool isScanBarcodeFlag = true;

        /// <summary>
        /// 磅秤开始扫描 类型
        /// </summary>
        private Group ScanBarcodeStartGroup;
        private PCRequestHandshake H_ScanBarcodeStart;

        /// <summary>
        /// 计量胶磅排料类型
        /// </summary>
        private Group DischargeStartGroup;
        private PCRequestHandshake H_DischargeStart;
        /// <summary>
        /// DischargeRun sets this false, and only Dispose sets it true; the polling worker started
        /// by DischargeRun exits when it reads true.
        /// </summary>
        private bool isRubberDischarge = false;

        /// <summary>
        /// 计量胶磅中间桶排料类型
        /// </summary>
        private Group MiddleDischargeStartGroup;
        private PCRequestHandshake H_MiddleDischargeStart;
        /// <summary>
        /// Same role as isRubberDischarge, for the worker started by MiddleDischargeRun.
        /// </summary>
        private bool isRubberMiddleDischarge = false;

        /// <summary>
        /// 胶磅叫料类型
        /// </summary>
        private FatekProtocol FpRubberCallON;
        private FatekProtocol FpRubberCallOFF;
        public PLCRepuestHandshake H_RubberCall;
        /// <summary>
        /// Polled by RubberCallON and RubberCallOFF, with a shorter wait than the other steps.
        /// </summary>
        private bool isRubberCallON = true;
        private bool isRubberCallOFF = true;

        /// <summary>
        /// 胶磅原料叫料计量完成重置类型
        /// </summary>
        private MoreDeviceWrite MDRRubberReset;

        /// <summary>
        /// 胶磅手动
        /// </summary>
        public MonitorDevice rubberManual;

        /// <summary>
        /// 胶磅自动
        /// </summary>
        public MonitorDevice rubberAuto;
        #endregion 设备相关

        #region 回调事件

        /// <summary>
        /// 记录事件
        /// </summary>
        public event WeighingRecordEventArgs WeighingRecord;

        /// <summary>
        /// Raised right after WeighingRecord with the same one-element list for each weighed
        /// material.
        /// </summary>
        public event WeighingRecordEventArgs ScaleWeighingRecordBarcode;

        /// <summary>
        /// 计量完成事件
        /// </summary>
        public event ScaleEventArgs MeteringComplete;

        /// <summary>
        /// 排料完成事件
        /// </summary>
        public event ScaleEventArgs DischargeComplete;

        /// <summary>
        /// Raised when the MiddleDischargeStart handshake completes; section states are not changed
        /// at that point.
        /// </summary>
        public event ScaleEventArgs MiddleDischargeComplete;

        /// <summary>
        /// Raised as soon as the call ON write is confirmed, before the OFF write happens.
        /// </summary>
        public event ScaleEventArgs CallComplete;

        /// <summary>
        /// Raised only when the auto signal reads 1 and the running state is RUNNING.
        /// </summary>
        public event ScaleEventArgs AutoComplete;

        /// <summary>
        /// Raised at the end of the manual-mode reset.
        /// </summary>
        public event ScaleEventArgs ManualComplete;

        /// <summary>
        /// Every raise in this class passes scaleGroupParam.ScaleType as ScaleType, and the record
        /// list always holds exactly one WeighingRecordModel.
        /// </summary>
        public delegate void WeighingRecordEventArgs(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels);

        public delegate void ScaleEventArgs(string ScaleType);
        #endregion 回调事件

        /// <summary>
        /// Stores the shared objects and then wires every protocol object, handshake and monitor to
        /// its completion handler, and opens the barcode serial port. Groups looked up by name with
        /// FirstOrDefault may be null and are passed to PCRequestHandshake as found. The
        /// RubberReset group is dereferenced directly and outside any try, so the constructor
        /// throws if that group is missing.
        /// </summary>
        public RubberStation(ScaleGroupParam scaleGroupParam, DeviceService.Device.DeviceService deviceService, WorkOrder CurrentWorkOrder, List<SectionFormula> listRubberSectionFormulaModels)
        {
            InitializeComponent();

            #region 初始化数据
            this.scaleGroupParam = scaleGroupParam;
            this.deviceService = deviceService;
            this.CurrentWorkOrder = CurrentWorkOrder;
            this.listRubberSectionFormulaModels = listRubberSectionFormulaModels;

            #endregion 初始化数据

            #region 设备相关-胶磅配方下载

            // All five primary-set objects share one completion handler, which tells the writes
            // apart only by the address returned in pointValue.
            this.FpDownloadSetValue = new FatekProtocol();
            ((FatekProtocolYH)this.FpDownloadSetValue).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpDownload_WriteSeriesDataComplete);
            this.FpDownloadDrop = new FatekProtocol();
            ((FatekProtocolYH)this.FpDownloadDrop).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpDownload_WriteSeriesDataComplete);
            this.FpDownloadOverproofUp = new FatekProtocol();
            ((FatekProtocolYH)this.FpDownloadOverproofUp).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpDownload_WriteSeriesDataComplete);
            this.FpDownloadOverproofDown = new FatekProtocol();
            ((FatekProtocolYH)this.FpDownloadOverproofDown).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpDownload_WriteSeriesDataComplete);
            this.FpDownloadFpMeteringFlag = new FatekProtocol();
            ((FatekProtocolYH)this.FpDownloadFpMeteringFlag).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpDownload_WriteSeriesDataComplete);
            this.listFormula = new List<FormulaSetComplete>();

            // Both completion handlers mark entries in the same listFormula, which each
            // DownloadFormula call clears before writing.
            this.FpDownloadSetValue_Next = new FatekProtocol();
            ((FatekProtocolYH)this.FpDownloadSetValue_Next).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpDownload_Next_WriteSeriesDataComplete);
            this.FpDownloadDrop_Next = new FatekProtocol();
            ((FatekProtocolYH)this.FpDownloadDrop_Next).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpDownload_Next_WriteSeriesDataComplete);
            this.FpDownloadOverproofUp_Next = new FatekProtocol();
            ((FatekProtocolYH)this.FpDownloadOverproofUp_Next).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpDownload_Next_WriteSeriesDataComplete);
            this.FpDownloadOverproofDown_Next = new FatekProtocol();
            ((FatekProtocolYH)this.FpDownloadOverproofDown_Next).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpDownload_Next_WriteSeriesDataComplete);
            this.FpDownloadFpMeteringFlag_Next = new FatekProtocol();
            ((FatekProtocolYH)this.FpDownloadFpMeteringFlag_Next).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpDownload_Next_WriteSeriesDataComplete);
            #endregion 设备相关-胶磅配方下载

            #region 设备相关-胶片称 称量数据上传
            //PLC握手实例化
            this.H_RubberUpLoad = new PLCRepuestHandshake(scaleGroupParam.ScaleType);

            //PLC握手开始名称
            this.H_RubberUpLoad.StartName = string.Format("{0}-{1}", scaleGroupParam.ScaleType, "UploadWeighing");

            //PLC握手请求名称
            this.H_RubberUpLoad.RequestName = string.Format("{0}-{1}", scaleGroupParam.ScaleType, "UploadWeighing");

            //PLC握手动作完成事件
            this.H_RubberUpLoad.DeviceActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(this.H_RubberUpLoad_DeviceActionComplete);

            //PLC握手请求完成事件
            this.H_RubberUpLoad.RequestActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(this.H_RubberUpLoad_RequestActionComplete);

            //FP写入类
            this.FpUpLoadON = new FatekProtocol();

            //注册Write写入完成事件
            ((FatekProtocolYH)this.FpUpLoadON).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpUpLoadON_WriteSeriesDataComplete);

            //FP读取类
            this.FpUpLoad = new FatekProtocol();

            //注册Read读取完成事件
            ((FatekProtocolYH)this.FpUpLoad).ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpUpLoad_ReadSeriesDataComplete);

            //FP写入类
            this.FpUpLoadOFF = new FatekProtocol();

            //注册Write写入完成事件
            ((FatekProtocolYH)this.FpUpLoadOFF).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpUpLoadOFF_WriteSeriesDataComplete);
            #endregion 设备相关-胶片称 称量数据上传

            #region 设备相关-计量开始
            //-----------------------------计量开始类型
            //计量开始组
            this.MeteringStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParam.MeteringStart).FirstOrDefault();

            //PC握手实例化
            this.H_MeteringStart = new PCRequestHandshake(MeteringStartGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);

            //PC握手动作完成事件
            this.H_MeteringStart.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(this.H_MeteringStart_DeviceActionComplete);

            //FP写入类
            this.FpMeteringFlag = new FatekProtocol();

            //注册Write写入完成事件
            ((FatekProtocolYH)this.FpMeteringFlag).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpMeteringFlag_WriteSeriesDataComplete);
            #endregion 设备相关-计量开始

            #region 设备相关-磅秤扫描条码
            // A failure while parsing the scanner settings or opening the port is logged and
            // leaves netBarcode null. The rest of the constructor still runs.
            try
            {
                // ScanBarcodeCOM must hold exactly five comma-separated fields. Any other count
                // skips the scanner without writing a log entry.
                string[] CommParas = SystemSetting.ScanBarcodeCOM.Split(',');
                if (CommParas.Count() == 5)
                {
                    // The fields are used in order: the port name, an integer, an integer cast to
                    // Parity, an integer, and an integer cast to StopBits. With COM3,9600,0,8,1
                    // the third field casts to Parity.None and the fifth to StopBits.One. A
                    // non-numeric field throws FormatException into the catch below.
                    this.netBarcode = new NetRs232(CommParas[0],
                                                     int.Parse(CommParas[1]),
                                                     (Parity)int.Parse(CommParas[2]),
                                                     int.Parse(CommParas[3]),
                                                     (StopBits)int.Parse(CommParas[4]));
                    this.netBarcode.DataReceived += netBarcode_DataReceived;
                    this.netBarcode.Open();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }

            //FP写入类
            this.FpScanBarcodeFlag = new FatekProtocol();

            //注册Write写入完成事件
            ((FatekProtocolYH)this.FpScanBarcodeFlag).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpScanBarcodeFlag_WriteSeriesDataComplete);

            //-----------------------------磅秤开始扫描条码
            //磅秤开始扫描条码组
            this.ScanBarcodeStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParam.ScanBarcodeStart).FirstOrDefault();

            //PC握手实例化
            this.H_ScanBarcodeStart = new PCRequestHandshake(ScanBarcodeStartGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);

            //PC握手动作完成事件
            this.H_ScanBarcodeStart.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(this.H_ScanBarcodeStart_DeviceActionComplete);
            #endregion 设备相关-磅秤扫描条码

            #region 设备相关-计量排料开始
            //-----------------------------计量胶磅排料类型
            //计量胶磅排料启动组
            this.DischargeStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParam.DischargeStart).FirstOrDefault();

            //PC握手实例化
            this.H_DischargeStart = new PCRequestHandshake(DischargeStartGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);

            //PC握手动作完成事件
            this.H_DischargeStart.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(this.H_DischargeStart_DeviceActionComplete);

            //-----------------------------计量胶磅中间桶排料启动类型
            //计量胶磅中间桶排料启动组
            this.MiddleDischargeStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParam.MiddleDischargeStart).FirstOrDefault();

            //PC握手实例化
            this.H_MiddleDischargeStart = new PCRequestHandshake(MiddleDischargeStartGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);

            //PC握手动作完成事件
            this.H_MiddleDischargeStart.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(this.H_MiddleDischargeStart_DeviceActionComplete);
            #endregion 设备相关-计量排料开始

            #region 设备相关-胶磅叫料
            //FP写入类
            this.FpRubberCallON = new FatekProtocol();

            //注册Write写入完成事件
            ((FatekProtocolYH)this.FpRubberCallON).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpRubberCallON_WriteSeriesDataComplete);

            //FP写入类
            this.FpRubberCallOFF = new FatekProtocol();

            //注册Write写入完成事件
            ((FatekProtocolYH)this.FpRubberCallOFF).WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(this.FpRubberCallOFF_WriteSeriesDataComplete);

            //PLC握手实例化
            this.H_RubberCall = new PLCRepuestHandshake("");

            //PLC握手开始名称
            this.H_RubberCall.StartName = string.Format("{0}-{1}", scaleGroupParam.ScaleType, "RubberCall");

            //PLC握手请求名称
            this.H_RubberCall.RequestName = string.Format("{0}-{1}", scaleGroupParam.ScaleType, "RubberCall");

            //PLC握手动作完成事件
            this.H_RubberCall.DeviceActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(this.H_RubberCall_DeviceActionComplete);

            //PLC握手请求完成事件
            this.H_RubberCall.RequestActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(this.H_RubberCall_RequestActionComplete);

            #endregion

            #region 设备相关-计量完成数据重置类型
            // Builds one all-zero write for each device in the RubberReset group. RRubberResetRun
            // later writes them all at once through MDRRubberReset.
            List<MoreDeviceValue> listMoreDeviceValue = new List<MoreDeviceValue>();

            //获取点位
            foreach (var device in deviceService.listGroups.Where(n => n.Name == "RubberReset").FirstOrDefault().listDevices)
            {
                MoreDeviceValue moreDeviceValue = new MoreDeviceValue();
                moreDeviceValue.IO_Address = device.IO_Address;
                moreDeviceValue.DataType = device.DataType;
                // Each device gets Length entries of "0": Length 3 yields {"0","0","0"}, and
                // Length 0 yields an empty array.
                moreDeviceValue.Value = new string[device.Length];
                for (int i = 0; i < device.Length; i++)
                {
                    moreDeviceValue.Value[i] = "0";
                }

                listMoreDeviceValue.Add(moreDeviceValue);
            }
            // The reset writer targets the same IP, port and station number as every other PLC
            // call in this class.
            this.MDRRubberReset = new MoreDeviceWrite(listMoreDeviceValue, deviceService.IP, deviceService.Port, deviceService.StationNo);
            this.MDRRubberReset.DeviceActionComplete += MDRRubberReset_DeviceActionComplete;
            #endregion 设备相关-计量完成数据重置类型

            #region 设备相关-胶磅自动/手动状态
            // The Auto and Manual monitors are public fields. This class only subscribes to them,
            // and each handler acts only when the reported value's ToString() is "1".
            this.rubberAuto = new MonitorDevice("");
            this.rubberAuto.MonitorName = "Auto";
            this.rubberAuto.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(this.rubberAuto_DeviceActionComplete);
            this.rubberManual = new MonitorDevice("");
            this.rubberManual.MonitorName = "Manual";
            this.rubberManual.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(this.rubberManual_DeviceActionComplete);

            #endregion 设备相关-胶磅自动/手动状态
        }

        #region 胶磅配方下载（自动/手动）

        /// <summary>
        /// 下载配方
        /// </summary>
        private void DownloadFormula(string MeteringFlag, bool isRunOrEnd)
        {
            // Writes the current material's SetValue, Drop, OverproofUp and OverproofDown, plus
            // the RubberMeteringFlag value, to the points of the Fromula group, then blocks for up
            // to ten seconds waiting for isDownload. isRunOrEnd true uses the primary set, whose
            // completion starts the metering handshake. False uses the _Next set, whose completion
            // lowers the upload handshake. MeteringRun calls this with ("1", true), and
            // FpUpLoad_ReadSeriesDataComplete calls it with ("1", false).
            SectionFormula sectionFormulaModel = null;
            FormulaDetail formulaDetailsModel = null;
            try
            {
                //重新赋值为false
                isDownload = false;

                // If no group matches scaleGroupParam.Fromula, DGroup is null and the foreach
                // below throws. The outer catch logs this, isDownload stays false, and no retry is
                // started.
                Group DGroup = deviceService.listGroups.Where(n => n.Name == scaleGroupParam.Fromula).FirstOrDefault();

                // The list lock is held across the writes and the Add calls. A completion handler
                // running on another thread waits here, so it cannot find the list complete before
                // every point has been registered.
                lock (listFormula)
                {
                //防止配方数据未被取走之前 错误再次启动获取配方 清空上次的配方数据
                listFormula.Clear();

                // Only the first section in Metering state is used. When there is none, or it has
                // no detail in Metering, a new FormulaDetail is written instead, so the point
                // writes and the completion chain still take place.
                sectionFormulaModel = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                if (sectionFormulaModel != null)
                {
                    formulaDetailsModel = sectionFormulaModel.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                    if (formulaDetailsModel == null)
                    {
                        formulaDetailsModel = new FormulaDetail();
                    }
                }
                else
                {
                    formulaDetailsModel = new FormulaDetail();
                }

                //下dor配方
                foreach (Device d in DGroup.listDevices)
                {
                    // Titles not matched below are neither written nor tracked in listFormula.
                    // Only the points that are written must complete for isDownload to turn true.
                    switch (d.Title)
                    {
                        // The weight is sent as a whole number of hundredths: 12.345 becomes
                        // 1234.5, Math.Floor gives 1234, and that value goes to Convert10To16 with
                        // a width of 8. A value beyond the int range makes int.Parse throw, and
                        // the outer catch logs it.
                        case "SetValue":
                            // True selects the primary FpDownloadSetValue and false the _Next
                            // copy. The value sent and the log text are the same either way.
                            if (isRunOrEnd)
                            {
                                //Write 设定值
                                ((FatekProtocolYH)this.FpDownloadSetValue).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write, d.IO_Address, global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(formulaDetailsModel.Weight * 100).ToString()), 8));

                                // The log shows the unscaled value, not the hundredths sent to the
                                // PLC.
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", deviceService.LineNo, d.Title, d.IO_Address, d.Length, formulaDetailsModel.Weight, CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, scaleGroupParam.ScaleType);
                            }
                            else
                            {
                                //Write 设定值
                                ((FatekProtocolYH)this.FpDownloadSetValue_Next).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write, d.IO_Address, global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(formulaDetailsModel.Weight * 100).ToString()), 8));

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", deviceService.LineNo, d.Title, d.IO_Address, d.Length, formulaDetailsModel.Weight, CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, scaleGroupParam.ScaleType);
                            }

                            //需要Write的点位集合
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = d.IO_Address,
                                isSetComplete = false
                            });
                            break;

                        // Drop, OverproofUp and OverproofDown use the same hundredths scaling and
                        // width of 8 as SetValue.
                        case "Drop":
                            if (isRunOrEnd)
                            {
                                //Write 落差值
                                ((FatekProtocolYH)this.FpDownloadDrop).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write, d.IO_Address, global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(formulaDetailsModel.Drop * 100).ToString()), 8));

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", deviceService.LineNo, d.Title, d.IO_Address, d.Length, formulaDetailsModel.Drop, CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, scaleGroupParam.ScaleType);
                            }
                            else
                            {
                                //Write 落差值
                                ((FatekProtocolYH)this.FpDownloadDrop_Next).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write, d.IO_Address, global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(formulaDetailsModel.Drop * 100).ToString()), 8));

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", deviceService.LineNo, d.Title, d.IO_Address, d.Length, formulaDetailsModel.Drop, CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, scaleGroupParam.ScaleType);
                            }

                            //需要Write的点位集合
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = d.IO_Address,
                                isSetComplete = false
                            });
                            break;

                        case "OverproofUp":
                            if (isRunOrEnd)
                            {
                                //Write 过重值
                                ((FatekProtocolYH)this.FpDownloadOverproofUp).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write, d.IO_Address, global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(formulaDetailsModel.OverproofUp * 100).ToString()), 8));

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", deviceService.LineNo, d.Title, d.IO_Address, d.Length, formulaDetailsModel.OverproofUp, CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, scaleGroupParam.ScaleType);
                            }
                            else
                            {
                                //Write 过重值
                                ((FatekProtocolYH)this.FpDownloadOverproofUp_Next).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write, d.IO_Address, global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(formulaDetailsModel.OverproofUp * 100).ToString()), 8));

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", deviceService.LineNo, d.Title, d.IO_Address, d.Length, formulaDetailsModel.OverproofUp, CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, scaleGroupParam.ScaleType);
                            }

                            //需要Write的点位集合
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = d.IO_Address,
                                isSetComplete = false
                            });
                            break;

                        case "OverproofDown":
                            if (isRunOrEnd)
                            {
                                //Write 过轻值
                                ((FatekProtocolYH)this.FpDownloadOverproofDown).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write, d.IO_Address, global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(formulaDetailsModel.OverproofDown * 100).ToString()), 8));

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", deviceService.LineNo, d.Title, d.IO_Address, d.Length, formulaDetailsModel.OverproofDown, CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, scaleGroupParam.ScaleType);
                            }
                            else
                            {
                                //Write 过轻值
                                ((FatekProtocolYH)this.FpDownloadOverproofDown_Next).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write, d.IO_Address, global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(formulaDetailsModel.OverproofDown * 100).ToString()), 8));

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", deviceService.LineNo, d.Title, d.IO_Address, d.Length, formulaDetailsModel.OverproofDown, CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, scaleGroupParam.ScaleType);
                            }

                            //需要Write的点位集合
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = d.IO_Address,
                                isSetComplete = false
                            });
                            break;

                        // The metering flag is sent as the integer value of MeteringFlag with a
                        // width of 4. A non-numeric string makes int.Parse throw into the outer
                        // catch.
                        case "RubberMeteringFlag":
                            if (isRunOrEnd)
                            {
                                //Write 磅秤计量旗标
                                ((FatekProtocolYH)this.FpDownloadFpMeteringFlag).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write, d.IO_Address, global::Common.Function.GetIns().Convert10To16(int.Parse(MeteringFlag), 4));

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", deviceService.LineNo, d.Title, d.IO_Address, d.Length, MeteringFlag, CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, scaleGroupParam.ScaleType);
                            }
                            else
                            {
                                //Write 磅秤计量旗标
                                ((FatekProtocolYH)this.FpDownloadFpMeteringFlag_Next).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write, d.IO_Address, global::Common.Function.GetIns().Convert10To16(int.Parse(MeteringFlag), 4));

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", deviceService.LineNo, d.Title, d.IO_Address, d.Length, MeteringFlag, CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, scaleGroupParam.ScaleType);
                            }

                            //需要Write的点位集合
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = d.IO_Address,
                                isSetComplete = false
                            });
                            break;
                    }
                }
                }

                //等待配方下载完成
                Task t = new Task(() =>
                {
                    // Polls isDownload every 100 ms for at most 100 rounds, about ten seconds.
                    // t.Wait() keeps the calling thread blocked for the whole poll.
                    for (int i = 0; i < 100; i++)
                    {
                        if (isDownload)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();

                // If no completion set isDownload in time, the whole download runs again on a
                // BackgroundWorker thread. That run sets the flag false again, clears listFormula
                // and rewrites every point. A new round starts each time a wait ends with the flag
                // still false.
                if (!isDownload)
                {
                    BackgroundWorker b = new BackgroundWorker();
                    try
                    {
                        b.DoWork += (send, args) => this.DownloadFormula(MeteringFlag, isRunOrEnd);
                        b.RunWorkerCompleted += (send, args) => b.Dispose();
                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null) ((IDisposable)b).Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 下载配方写入完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpDownload_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Runs once per completed point write from the primary set. It marks the listFormula
            // entry whose IO_Address equals the first key of pointValue. When no entry is left
            // unset, it sets isDownload and calls MNMeteringStartRun. With five tracked points,
            // the first four distinct completions only mark entries and the fifth finds the list
            // complete.
            try
            {

                arrLog = new ArrayList();
                foreach (string s in pointValue.Keys)
                {
                    arrLog.Add(deviceService.LineNo + " 下载配方  " + s + " " + pointValue[s]);
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO);
                bool allSet;
                lock (listFormula)
                {
                // Only the first key of pointValue is compared. An address that is not in the list
                // marks nothing, and an empty pointValue makes First() throw into the outer catch.
                FormulaSetComplete FSC = listFormula.Where(ia => ia.IO_Address == pointValue.Keys.First()).FirstOrDefault();
                if (FSC != null)
                {
                    FSC.isSetComplete = true;
                }
                // An empty list also counts as complete, because its count of unset entries is
                // zero.
                allSet = listFormula.Where(isc => isc.isSetComplete == false).Count() == 0;
                }
                if (allSet)
                {
                    // isDownload is set before MNMeteringStartRun so the waiting DownloadFormula
                    // loop can stop at its next 100 ms check.
                    isDownload = true;
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("下载配方成功"));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("下载配方讯号 OFF"));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);

                        //启动计量开始讯号
                        MNMeteringStartRun();
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 下载配方写入完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpDownload_Next_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Marks entries and tests for completion exactly as the primary handler does. A
            // finished download here lowers the upload handshake through H_RubberUpLoadRequest
            // instead of starting metering. This is the step that follows a weighed material when
            // other materials remain in the section.
            try
            {
                arrLog = new ArrayList();
                foreach (string s in pointValue.Keys)
                {
                    arrLog.Add(deviceService.LineNo + " 下载配方  " + s + " " + pointValue[s]);
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO);
                bool allSet;
                lock (listFormula)
                {
                FormulaSetComplete FSC = listFormula.Where(ia => ia.IO_Address == pointValue.Keys.First()).FirstOrDefault();
                if (FSC != null)
                {
                    FSC.isSetComplete = true;
                }
                allSet = listFormula.Where(isc => isc.isSetComplete == false).Count() == 0;
                }
                if (allSet)
                {
                    isDownload = true;
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("下载配方成功"));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("下载配方讯号 OFF"));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);

                        //下一批上传数据
                        H_RubberUpLoadRequest();
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 胶片称 称量数据上传


        /// <summary>
        /// 胶磅数据上传信号
        /// </summary>
        private void H_RubberUpLoad_DeviceActionComplete(object ActionEventArgs)
        {
            // Starts an upload cycle: the PLC-side upload handshake reports, and UpLoadON raises
            // the Receive point.
            UpLoadON();
        }

        /// <summary>
        /// 胶磅数据上传信号实例化
        /// </summary>
        private void UpLoadON()
        {
            // Writes 1 to the Receive point of the UploadWeighings group, then polls isUpLoadON
            // every 100 ms for about ten seconds; FpUpLoadON_WriteSeriesDataComplete sets the
            // flag. The barcode handler also calls this directly once it accepts a barcode in
            // WaitScanning state.
            try
            {
                //重新赋值为false
                isUpLoadON = false;

                // If the group is missing, or has no device titled Receive, a
                // NullReferenceException is thrown. The catch logs it and no retry follows.
                Device UpLoadDorD = deviceService.listGroups.Where(g => g.Name == scaleGroupParam.UploadWeighings).ToList().FirstOrDefault().listDevices.Where(d => d.Title == "Receive").FirstOrDefault();

                ((FatekProtocolYH)FpUpLoadON).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDiscrete, UpLoadDorD.IO_Address, "1", "1");

                Task t = new Task(() =>
                {
                    for (int i = 0; i < 100; i++)
                    {
                        if (isUpLoadON)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();

                // An unconfirmed write is retried by re-entering UpLoadON on a worker thread,
                // which clears the flag and writes 1 again.
                if (!isUpLoadON)
                {
                    BackgroundWorker b = new BackgroundWorker();
                    try
                    {
                        b.DoWork += (send, args) => this.UpLoadON();
                        b.RunWorkerCompleted += (send, args) => b.Dispose();
                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null) ((IDisposable)b).Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 胶磅数据上传信号 写入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpUpLoadON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Confirms the Receive ON write. Outside MANUAL running state it reads the weight
            // through GetWeighing. In MANUAL it skips the read and lowers the upload handshake at
            // once, so no weight is recorded for that cycle.
            try
            {
                //重新赋值为true
                isUpLoadON = true;

                arrLog = new ArrayList();
                foreach (string s in pointValue.Keys)
                {
                    arrLog.Add(deviceService.LineNo + "胶磅数据上传  " + s + "  ON 返回值   " + global::Common.Function.GetIns().Convert16To10(pointValue[s]));
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, scaleGroupParam.ScaleType);
                arrLog.Add(string.Format("胶磅数据上传信号 ON 成功"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);

                //FP读取数据
                if (RealTimeValue.runningState != PropertyUI.RunningState.MANUAL)
                {
                    arrLog.Add(string.Format("手工磅数据上传信号 ON  成功"));
                    arrLog.Add(string.Format("手工磅数据开始上传"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);
                    GetWeighing();
                }
                else
                {
                    arrLog.Add(string.Format("当前状态为手动"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);
                    //下一批上传数据
                    this.H_RubberUpLoadRequest();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 称量数据
        /// </summary>
        private void GetWeighing()
        {
            // Reads Length words starting at the Weighings device of the GetWeighings group.
            // FpUpLoad_ReadSeriesDataComplete sets isWeighingComplete and processes the values. An
            // unanswered read is issued again after about ten seconds, in the same way UpLoadON
            // retries.
            try
            {
                //重新赋值为false
                isWeighingComplete = false;

                Device ForD = deviceService.listGroups.Where(n => n.Name == scaleGroupParam.GetWeighings).FirstOrDefault().listDevices.Where(d => d.Title == "Weighings").FirstOrDefault();

                ((FatekProtocolYH)FpUpLoad).ReadSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Read, ForD.IO_Address, ForD.Length);

                Task t = new Task(() =>
                {
                    for (int i = 0; i < 100; i++)
                    {
                        if (isWeighingComplete)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();

                if (!isWeighingComplete)
                {
                    BackgroundWorker b = new BackgroundWorker();
                    try
                    {
                        b.DoWork += (send, args) => this.GetWeighing();
                        b.RunWorkerCompleted += (send, args) => b.Dispose();
                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null) ((IDisposable)b).Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 称量数据读取完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpUpLoad_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Turns a weight read into state changes. For each returned address that matches a
            // ConduitNo device, it stores the value divided by 100 on the Metering detail, marks
            // that detail MeteringComplete, raises the record events and updates the live display.
            // strValue then picks the next step. "1" means unfinished details remain: the next
            // material is promoted and downloaded through the _Next set. Otherwise MeteringFlag is
            // written. Both paths end by lowering the upload handshake.
            string strValue;

            try
            {
                //重新赋值为true
                isWeighingComplete = true;

                // Starts as "2", so a read whose keys match no ConduitNo device, or a read with no
                // Metering section, goes to MeteringFlag("2").
                strValue = "2";

                // A missing ConduitNo group makes forGroup null. Once pointValue has any key, the
                // inner loop throws into the outer catch and no next step starts.
                Group forGroup = deviceService.listGroups.Where(n => n.Name == scaleGroupParam.ConduitNo).FirstOrDefault();
                foreach (string s in pointValue.Keys)
                {
                    foreach (Device d in forGroup.listDevices)
                    {
                        if (s == d.IO_Address)
                        {
                            SectionFormula sectionFormulaModel = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                            if (sectionFormulaModel != null)
                            {
                                FormulaDetail formulaDetailsModel = sectionFormulaModel.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();

                                #region 计量界面相关
                                try
                                {
                                    // The display update is queued on the UI dispatcher and
                                    // changes the notify entry with MeteringState 1, the one
                                    // RubberMaterialMetering marked as being metered. A raw value
                                    // that converts to 1234 is shown as 12.34.
                                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        MaterialNotify materialNotify = RealTimeValue.listRubberMaterialNotifys.Where(wm => wm.MeteringState == 1).FirstOrDefault();
                                        if (materialNotify != null)
                                        {
                                            materialNotify.ActualValue = (decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 100).ToString();
                                        }
                                    }));
                                }
                                catch (Exception ex)
                                {

                                }
                                #endregion 计量界面相关

                                // With a Metering detail the weight is recorded. Without one, the
                                // else branch moves the section straight to Discharge.
                                if (formulaDetailsModel != null)
                                {
                                    formulaDetailsModel.materialMeteringState = MaterialMeteringState.MeteringComplete;
                                    // ActualValue uses the same units as the download: the integer
                                    // read from the PLC divided by 100.
                                    formulaDetailsModel.ActualValue = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[s]).ToString()) / 100;

                                    #region 存数据库
                                    try
                                    {
                                        // Each record gets BucketNo and AreaNo of 0 and is raised
                                        // through both events as a one-element list. Any exception
                                        // while building or raising it is swallowed, so the state
                                        // change above stays in place and the chain continues.
                                        WeighingRecordModel WeighingRecordModel = new WeighingRecordModel();
                                        WeighingRecordModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                                        WeighingRecordModel.ScaleNo = scaleGroupParam.ScaleType;
                                        WeighingRecordModel.StepNo = sectionFormulaModel.Section;
                                        WeighingRecordModel.Batch = sectionFormulaModel.CurrentBatch;
                                        WeighingRecordModel.ChannelNo = int.Parse(formulaDetailsModel.Sequence.ToString());
                                        WeighingRecordModel.MaterialNo = formulaDetailsModel.MaterialNo;
                                        WeighingRecordModel.WeighingValue = formulaDetailsModel.ActualValue;
                                        WeighingRecordModel.BucketNo = 0;
                                        WeighingRecordModel.AreaNo = 0;
                                        //归集称重数据
                                        if (WeighingRecord != null)
                                        {
                                            WeighingRecord(scaleGroupParam.ScaleType, new List<WeighingRecordModel>() { WeighingRecordModel });
                                        }

                                        //不归集原料数据
                                        if (ScaleWeighingRecordBarcode != null)
                                        {
                                            ScaleWeighingRecordBarcode(scaleGroupParam.ScaleType, new List<WeighingRecordModel>() { WeighingRecordModel });
                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                    #endregion 存数据库

                                    #region 继电器报警

                                    // The weight goes to ActualValue1 or ActualValue2 depending on
                                    // which CurrentMatering flag is set, with the first taking
                                    // priority. With neither flag set, nothing is stored.
                                    if(RealTimeValue.currentRubberNotify.CurrentMatering1)
                                    {
                                        RealTimeValue.currentRubberNotify.ActualValue1 = formulaDetailsModel.ActualValue.ToString();
                                    }
                                    else if (RealTimeValue.currentRubberNotify.CurrentMatering2)
                                    {
                                        RealTimeValue.currentRubberNotify.ActualValue2 = formulaDetailsModel.ActualValue.ToString();
                                    }
                                    else
                                    {

                                    }
                                    #endregion 继电器报警
                                }
                                else
                                {
                                    sectionFormulaModel.rubberMeteringState = MeteringState.Discharge;
                                    strValue = "2";
                                }

                                // Worked case: detail A is complete, B was just completed above,
                                // and C is still WaitMetering. One detail is not MeteringComplete,
                                // so strValue is "1". When C completes later the count is zero,
                                // the section turns Discharge, and strValue is "2".
                                if (sectionFormulaModel.listFormulaDetails.Where(wm => wm.materialMeteringState != MaterialMeteringState.MeteringComplete).Count() == 0)
                                {
                                    sectionFormulaModel.rubberMeteringState = MeteringState.Discharge;
                                    strValue = "2";
                                }
                                else
                                {
                                    strValue = "1";
                                }
                            }
                            else
                            {
                                strValue = "2";
                            }
                            break;
                        }
                    }
                }   
                
                arrLog = new ArrayList();
                arrLog.Add(string.Format("胶磅数据上传成功"));
                arrLog.Add(string.Format("胶磅数据上传讯号 OFF"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);
                // RubberMaterialMetering must run first so DownloadFormula finds the next detail
                // in Metering. Run the other way round, the lookup would find no Metering detail
                // and a blank FormulaDetail would be written.
                if (strValue == "1")
                {
                    //该原料等于计量完成，赋值下一次原料为开始计量
                    this.RubberMaterialMetering();
                    this.DownloadFormula(strValue, false);
                }
                else
                {
                    // Any value other than "1" ends here. Only "1" and "2" are ever assigned
                    // above.
                    MeteringFlag(strValue);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }


        /// <summary>
        /// 下一批上传数据
        /// </summary>
        private void H_RubberUpLoadRequest()
        {
            // Asks the upload handshake to finish its request. When the handshake reports
            // RequestActionComplete, UpLoadOFF lowers the Receive point. This is reached from the
            // _Next download completion, from the metering flag completion, and from the MANUAL
            // branch of FpUpLoadON_WriteSeriesDataComplete.
            if (H_RubberUpLoad != null)
            {
                this.H_RubberUpLoad.GetRequestOFF();
            }
        }

        /// <summary>
        /// 胶磅数据上传信号
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void H_RubberUpLoad_RequestActionComplete(object ActionEventArgs)
        {
            UpLoadOFF();
        }

        /// <summary>
        /// Writes 0 to the same Receive point UpLoadON set, then polls isUpLoadOFF for about ten
        /// seconds. The retry worker checks the flag once more before re-entering, so a completion
        /// that lands while the worker is starting does not cause a second write.
        /// </summary>
        private void UpLoadOFF()
        {
            try
            {
                //重新赋值为false
                isUpLoadOFF = false;

                // Uses the same lookup as UpLoadON, so both halves of the cycle address one point.
                Device UpLoadDorD = deviceService.listGroups.Where(g => g.Name == scaleGroupParam.UploadWeighings).ToList().FirstOrDefault().listDevices.Where(d => d.Title == "Receive").FirstOrDefault();

                ((FatekProtocolYH)FpUpLoadOFF).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDiscrete, UpLoadDorD.IO_Address, "0", "0");

                Task t = new Task(() =>
                {
                    for (int i = 0; i < 100; i++)
                    {
                        if (isUpLoadOFF)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();

                if (!isUpLoadOFF)
                {
                    BackgroundWorker b = new BackgroundWorker();
                    try
                    {
                        b.DoWork += (send, args) => { if (!isUpLoadOFF) this.UpLoadOFF(); };
                        b.RunWorkerCompleted += (send, args) => b.Dispose();
                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null) ((IDisposable)b).Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 胶磅数据上传信号 写入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpUpLoadOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Ends an upload cycle. The locked check lets only the first completion per write go
            // on; a duplicate, or one arriving after Dispose set the flag, returns at once. It
            // then clears the displayed barcode and raises MeteringComplete if any section is in
            // Discharge, a state FpUpLoad_ReadSeriesDataComplete sets once all of a section's
            // details are weighed.
            try
            {
                //重新赋值为true
                lock (handshakeConfirmLock)
                {
                    if (isUpLoadOFF) return;
                    isUpLoadOFF = true;
                }

                arrLog = new ArrayList();
                foreach (string s in pointValue.Keys)
                {
                    arrLog.Add(deviceService.LineNo + "胶磅数据上传  " + s + "  OFF 返回值   " + global::Common.Function.GetIns().Convert16To10(pointValue[s]));
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, scaleGroupParam.ScaleType);
                arrLog.Add(string.Format("胶磅数据上传信号 OFF 成功"));
                arrLog.Add(string.Format("胶磅计量完成，数据上传完成，执行磅秤排料判断"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);
                RealTimeValue.currentRubberNotify.RubberBarcode = "";
                // The test covers the whole list, so it stays true while any section is still in
                // Discharge. H_DischargeStart_DeviceActionComplete is what moves such a section on
                // to MiddleDischarge.
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() > 0)
                {
                    if (MeteringComplete != null)
                    {
                        MeteringComplete(scaleGroupParam.ScaleType);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 计量开始
        /// <summary>
        /// 启动计量开始讯号
        /// </summary>
        public void MeteringRun()
        {
            // Public start of metering for the current section. It selects the detail to meter,
            // then downloads it through the primary set with flag "1", and that download's
            // completion raises the MeteringStart handshake. The download blocks the caller for up
            // to about ten seconds.
            RubberMaterialMetering();
            this.DownloadFormula("1", true);
        }

        /// <summary>
        /// 启动计量开始讯号
        /// </summary>
        public void MNMeteringStartRun()
        {
            // Triggers the PC-side MeteringStart handshake, whose completion only writes a log.
            // Called publicly and from the primary download completion.
            try
            {
                if (H_MeteringStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("启动胶磅开始计量讯号已启动"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG);
                    H_MeteringStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }


        /// <summary>
        /// 启动计量开始讯号实例化
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void H_MeteringStart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("启动胶磅开始计量讯号成功"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 计量开始磅秤旗标

        /// <summary>
        /// 计量开始磅秤旗标
        /// </summary>
        /// <param name="strValue">0 重新计量 1 下载配方或停止(结束) 2 暂停</param>
        private void MeteringFlag(string strValue)
        {
            // Writes strValue to the MeteringFlag point of the FunctionFlag group and waits about
            // ten seconds for FpMeteringFlag_WriteSeriesDataComplete. Within this class it is only
            // called with "2", after a read leaves no material to meter.
            try
            {
                //重新赋值为false
                isMeteringFlag = false;

                // The string is written as given, without the Convert10To16 step DownloadFormula
                // applies. A missing group or point throws into the catch, and no retry follows.
                Device SMD = deviceService.listGroups.Where(g => g.Name == scaleGroupParam.FunctionFlag).ToList().FirstOrDefault().listDevices.Where(d => d.Title == "MeteringFlag").FirstOrDefault();

                //Write 磅秤计量旗标
                ((FatekProtocolYH)this.FpMeteringFlag).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write, SMD.IO_Address, strValue);

                Task t = new Task(() =>
                {
                    for (int i = 0; i < 100; i++)
                    {
                        if (isMeteringFlag)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();

                if (!isMeteringFlag)
                {
                    BackgroundWorker b = new BackgroundWorker();
                    try
                    {
                        // This guard plays the same role as the one in UpLoadOFF.
                        b.DoWork += (send, args) => { if (!isMeteringFlag) this.MeteringFlag(strValue); };
                        b.RunWorkerCompleted += (send, args) => b.Dispose();
                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null) ((IDisposable)b).Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }


        /// <summary>
        /// 计量开始磅秤旗标写入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpMeteringFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Guarded like FpUpLoadOFF_WriteSeriesDataComplete, so one write leads to exactly
                // one H_RubberUpLoadRequest.
                lock (handshakeConfirmLock)
                {
                    if (isMeteringFlag) return;
                    isMeteringFlag = true;
                }
                arrLog = new ArrayList();
                arrLog.Add(string.Format("Write 胶磅计量旗标 1(通知PLC下载新的配方或停止) 写入成功"));
                this.H_RubberUpLoadRequest();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }


        #endregion

        /// <summary>
        /// 原料计量开始
        /// </summary>
        private bool RubberMaterialMetering()
        {
            // Chooses the material to meter in the first Metering section. It keeps a detail
            // already in Metering or else promotes the first WaitMetering one. In both cases it
            // resets the detail's BarcodeState to NotScanning and stores its MaterialNo. It then
            // rebuilds the live material list on the UI dispatcher. Callers in this class ignore
            // the returned bool.
            bool result = false;
            SectionFormula sectionFormulaModel = new SectionFormula();
            try
            {
                // Cleared first, so MaterialNo is empty when no section or detail is available.
                MaterialNo = "";
                sectionFormulaModel = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                if (sectionFormulaModel != null)
                {
                    FormulaDetail formulaDetailsModel = sectionFormulaModel.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                    if (formulaDetailsModel != null)
                    {
                        // Setting Metering on a detail that is already Metering leaves its state
                        // as it was. The change that matters here is the barcode reset, which
                        // makes the next scan for this material count again.
                        formulaDetailsModel.materialMeteringState = MaterialMeteringState.Metering;
                        MaterialNo = formulaDetailsModel.MaterialNo;
                        formulaDetailsModel.BarcodeState = BarcodeScanState.NotScanning;
                    }
                    else
                    {
                        formulaDetailsModel = sectionFormulaModel.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.WaitMetering).FirstOrDefault();
                        if (formulaDetailsModel != null)
                        {
                            formulaDetailsModel.materialMeteringState = MaterialMeteringState.Metering;
                            MaterialNo = formulaDetailsModel.MaterialNo;
                            formulaDetailsModel.BarcodeState = BarcodeScanState.NotScanning;
                        }
                    }


                    #region 计量界面相关
                    try
                    {
                        // The dispatcher lambda captures sectionFormulaModel and runs later, so it
                        // shows detail states as they are when it runs. States map as follows:
                        // WaitMetering to 2, Metering to 1, and MeteringComplete or anything else
                        // to 0. FpUpLoad_ReadSeriesDataComplete finds the current material by
                        // MeteringState 1.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RealTimeValue.listRubberMaterialNotifys.Clear();
                            foreach (FormulaDetail fdm in sectionFormulaModel.listFormulaDetails)
                            {
                                MaterialNotify mn = new MaterialNotify();
                                mn.MaterialNo = fdm.MaterialNo;
                                mn.PlanValue = Convert.ToDouble(fdm.Weight).ToString();
                                mn.ActualValue = Convert.ToDouble(fdm.ActualValue).ToString();
                                switch (fdm.materialMeteringState)
                                {
                                    case MaterialMeteringState.WaitMetering:
                                        mn.MeteringState = 2;
                                        break;

                                    case MaterialMeteringState.Metering:
                                        mn.MeteringState = 1;
                                        break;

                                    case MaterialMeteringState.MeteringComplete:
                                        mn.MeteringState = 0;
                                        break;

                                    default:
                                        mn.MeteringState = 0;
                                        break;
                                }
                                RealTimeValue.listRubberMaterialNotifys.Add(mn);
                            }
                        }));
                    }
                    catch (Exception ex)
                    {

                    }
                    #endregion 计量界面相关
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                return result;
            }
        }

        #region 计量扫描条码
        /// <summary>
        /// Static, so every RubberStation instance shares this one lock and scans are handled one
        /// at a time across stations.
        /// </summary>
        private static object scanBarcodeState = new object();

        /// <summary>
        /// 计量开始磅秤扫描条码
        /// </summary>
        /// <param name="strValue">0 未扫描成功 1 扫描成功 2 暂停</param>
        private void ScanBarcodeFlag(string strValue)
        {
            // Writes strValue to the ScanBarcodeFlag point and waits about ten seconds. Its
            // completion starts the scan handshake again, so every flag written, accepted or
            // rejected, is followed by a new scan start. The barcode handler passes "0" for an
            // accepted barcode and "1" for a rejected one, or when the material's barcode is
            // already complete.
            try
            {
                //重新赋值为false
                isScanBarcodeFlag = false;

                // Uses the same FunctionFlag group as MeteringFlag but the point titled
                // ScanBarcodeFlag.
                Device SMD = deviceService.listGroups.Where(g => g.Name == scaleGroupParam.FunctionFlag).ToList().FirstOrDefault().listDevices.Where(d => d.Title == "ScanBarcodeFlag").FirstOrDefault();

                //Write 磅秤扫描条码旗标
                ((FatekProtocolYH)this.FpScanBarcodeFlag).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Write, SMD.IO_Address, strValue);

                Task t = new Task(() =>
                {
                    for (int i = 0; i < 100; i++)
                    {
                        if (isScanBarcodeFlag)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();

                if (!isScanBarcodeFlag)
                {
                    BackgroundWorker b = new BackgroundWorker();
                    try
                    {
                        b.DoWork += (send, args) => this.ScanBarcodeFlag(strValue);
                        b.RunWorkerCompleted += (send, args) => b.Dispose();
                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null) ((IDisposable)b).Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 计量开始磅秤扫描条码写入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpScanBarcodeFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // This handler has no duplicate check, unlike the upload-off and metering-flag
                // handlers, so every completion report triggers ScanBarcodeRunAction.
                isScanBarcodeFlag = true;
                arrLog = new ArrayList();
                arrLog.Add(string.Format("Write 扫描旗标写入完成"));
                ScanBarcodeRunAction();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 磅秤开始扫描
        /// </summary>
        public void ScanBarcodeRunAction()
        {
            try
            {
                // Triggers the PC-side ScanBarcodeStart handshake. In this class it runs after
                // each scan flag write, and being public it can also be called from outside.
                if (H_ScanBarcodeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("扫描发送启动"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG);
                    H_ScanBarcodeStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 磅秤开始扫描实例化
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        void H_ScanBarcodeStart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("扫描发送完成"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 磅秤扫描条码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        private void netBarcode_DataReceived(object sender, string data)
        {
            // Handles one barcode from the serial scanner and ignores the scan when no material is
            // in Metering. Under the static lock it branches on the current detail's BarcodeState.
            // NotScanning and WaitScanning both validate the barcode, and WaitScanning also starts
            // the upload with UpLoadON on acceptance. Any other state writes flag "1" without a
            // check. The lock is held through the flag write and UpLoadON waits, so another scan
            // waits behind them.
            try
            {
                // This local shadows the MaterialNo field; it is filled from GetScanMaterialNo,
                // not from the field.
                string MaterialNo = "";

                MaterialNo = GetScanMaterialNo();
                if (MaterialNo == "")
                    return;
                lock (scanBarcodeState)
                {
                    if (GetIsScanBarcode() == BarcodeScanState.NotScanning)
                    {
                        // The raw scan is shown before validation, so a rejected barcode is
                        // displayed too. FpUpLoadOFF_WriteSeriesDataComplete clears it at the end
                        // of the upload cycle.
                        RealTimeValue.currentRubberNotify.RubberBarcode = data;

                        MaterialBarcodeModel materialBarcodeModel = new MaterialBarcodeModel();
                        materialBarcodeModel.Barcode = data;
                        materialBarcodeModel.MaterialNo = MaterialNo;
                        materialBarcodeModel.BarcodeShelfLife = false;

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("计量未完成，条码已扫描成功:{0}", data));
                        // A barcode whose leading characters match
                        // SystemSetting.ScanGeneralBarcode, compared case-insensitively, is
                        // accepted without a database check: with a setting of ABC, the barcode
                        // abc-01 passes. Barcodes shorter than the setting skip that test and go
                        // straight to CheckRubberScaleBarcode.
                        if (materialBarcodeModel.Barcode.Length >= SystemSetting.ScanGeneralBarcode.Length)
                        {
                            if (materialBarcodeModel.Barcode.Substring(0, SystemSetting.ScanGeneralBarcode.Length).ToUpper() == SystemSetting.ScanGeneralBarcode.ToUpper())
                            {
                                // The detail is marked ScanComplete here. A scan that waited on
                                // the lock then sees ScanComplete and gets flag "1".
                                this.UpdateScanBarcode(BarcodeScanState.ScanComplete, data);
                                this.ScanBarcodeFlag("0");
                                arrLog.Add(string.Format("计量未完成，通用条码"));
                            }
                            else
                            {
                                //检查扫描的条码
                                bool bresult = bMaterialBarcode.CheckRubberScaleBarcode(materialBarcodeModel);
                                if (bresult)
                                {
                                    // Failures here, including one in UpdateRubberScaleBarcode,
                                    // are swallowed. The state and flag changes made before the
                                    // failure remain.
                                    try
                                    {
                                        this.UpdateScanBarcode(BarcodeScanState.ScanComplete, data);
                                        this.ScanBarcodeFlag("0");
                                        bool isu = bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcodeModel);
                                        arrLog.Add(string.Format("计量未完成，数据库条码"));
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                                else
                                {
                                    this.ScanBarcodeFlag("1");
                                    arrLog.Add(string.Format("计量未完成，错误条码"));
                                }
                            }
                        }
                        else
                        {
                            //检查扫描的条码
                            bool bresult = bMaterialBarcode.CheckRubberScaleBarcode(materialBarcodeModel);
                            if (bresult)
                            {
                                try
                                {
                                    this.UpdateScanBarcode(BarcodeScanState.ScanComplete, data);
                                    this.ScanBarcodeFlag("0");
                                    bool isu = bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcodeModel);
                                    arrLog.Add(string.Format("计量未完成，数据库条码"));
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                            else
                            {
                                this.ScanBarcodeFlag("1");
                                arrLog.Add(string.Format("计量未完成，错误条码"));
                            }
                        }
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, "Barcode");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);
                    }
                    else if (GetIsScanBarcode() == BarcodeScanState.WaitScanning)
                    {
                        // WaitScanning branch: an accepted barcode also calls UpLoadON directly,
                        // so the Receive ON write and the weight read start from here.
                        RealTimeValue.currentRubberNotify.RubberBarcode = data;

                        MaterialBarcodeModel materialBarcodeModel = new MaterialBarcodeModel();
                        materialBarcodeModel.Barcode = data;
                        materialBarcodeModel.MaterialNo = MaterialNo;
                        materialBarcodeModel.BarcodeShelfLife = false;

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("计量完成，条码已扫描成功:{0}", data));
                        if (materialBarcodeModel.Barcode.Length >= SystemSetting.ScanGeneralBarcode.Length)
                        {
                            if (materialBarcodeModel.Barcode.Substring(0, SystemSetting.ScanGeneralBarcode.Length).ToUpper() == SystemSetting.ScanGeneralBarcode.ToUpper())
                            {
                                this.UpdateScanBarcode(BarcodeScanState.ScanComplete, data);
                                this.ScanBarcodeFlag("0");
                                this.UpLoadON();
                                arrLog.Add(string.Format("计量完成，通用条码"));
                            }
                            else
                            {
                                //检查扫描的条码
                                bool bresult = bMaterialBarcode.CheckRubberScaleBarcode(materialBarcodeModel);
                                if (bresult)
                                {
                                    try
                                    {
                                        // Here the flag is written before the state is set to
                                        // ScanComplete, the reverse of the NotScanning branch.
                                        // Both steps happen while the static lock is held.
                                        this.ScanBarcodeFlag("0");
                                        this.UpdateScanBarcode(BarcodeScanState.ScanComplete, data);
                                        this.UpLoadON();
                                        bool isu = bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcodeModel);
                                        arrLog.Add(string.Format("计量完成，数据库条码"));
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                                else
                                {
                                    this.ScanBarcodeFlag("1");
                                    arrLog.Add(string.Format("计量完成，错误条码"));
                                }
                            }
                        }
                        else
                        {
                            //检查扫描的条码
                            bool bresult = bMaterialBarcode.CheckRubberScaleBarcode(materialBarcodeModel);
                            if (bresult)
                            {
                                try
                                {
                                    this.ScanBarcodeFlag("0");
                                    this.UpdateScanBarcode(BarcodeScanState.ScanComplete, data);
                                    this.UpLoadON();
                                    bool isu = bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcodeModel);
                                    arrLog.Add(string.Format("计量完成，数据库条码"));
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                            else
                            {
                                this.ScanBarcodeFlag("1");
                                arrLog.Add(string.Format("计量完成，错误条码"));
                            }
                        }
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, "Barcode");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);
                    }
                    else
                    {
                        // Reached when BarcodeState is ScanComplete or any other value. This
                        // includes the ScanComplete that GetIsScanBarcode returns when no detail
                        // is in Metering or when its lookup fails.
                        this.ScanBarcodeFlag("1");
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("该原料已扫描完成"));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RECEIVE_TO, "Barcode");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);
                    }


                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);

            }
        }

        /// <summary>
        /// 获取扫描原料编号
        /// </summary>
        /// <returns></returns>
        private string GetScanMaterialNo()
        {
            // Returns the MaterialNo of the first Metering detail in the first Metering section.
            // Returns an empty string when either is missing or the lookup throws.
            string MaterialNo = "";
            try
            {
                SectionFormula sectionFormulaModel = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                if (sectionFormulaModel != null)
                {
                    FormulaDetail formulaDetailsModel = sectionFormulaModel.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                    if (formulaDetailsModel != null)
                    {
                        MaterialNo = formulaDetailsModel.MaterialNo;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                MaterialNo = "";
            }
            return MaterialNo;
        }

        /// <summary>
        /// 获取计量步骤的 计量状态
        /// </summary>
        /// <returns></returns>
        private BarcodeScanState GetIsScanBarcode()
        {
            // Reads BarcodeState of the same detail GetScanMaterialNo finds. A missing section, a
            // missing detail and an exception all map to ScanComplete, which sends a scan to the
            // rejecting else branch.
            try
            {
                SectionFormula sectionFormulaModel = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                if (sectionFormulaModel != null)
                {
                    FormulaDetail formulaDetailsModel = sectionFormulaModel.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                    if (formulaDetailsModel != null)
                    {
                        return formulaDetailsModel.BarcodeState;
                    }
                    else
                    {
                        return BarcodeScanState.ScanComplete;
                    }
                }
                else
                {
                    return BarcodeScanState.ScanComplete;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                return BarcodeScanState.ScanComplete;
            }
        }

        /// <summary>
        /// 更新数据 更改扫描状态
        /// </summary>
        /// <param name="barcodeState"></param>
        /// <param name="Barcode"></param>
        private void UpdateScanBarcode(BarcodeScanState barcodeState, string Barcode)
        {
            // Sets BarcodeState and Barcode on that same detail. With no Metering detail, nothing
            // changes and nothing is logged.
            try
            {
                SectionFormula sectionFormulaModel = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                if (sectionFormulaModel != null)
                {
                    FormulaDetail formulaDetailsModel = sectionFormulaModel.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                    if (formulaDetailsModel != null)
                    {
                        formulaDetailsModel.BarcodeState = barcodeState;
                        formulaDetailsModel.Barcode = Barcode;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 磅秤开始排料

        /// <summary>
        /// 磅秤开始排料
        /// </summary>
        public void DischargeRun()
        {
            // Starts a worker that checks every 500 ms until currentRubberNotify.RubberLaser is
            // true and then triggers the DischargeStart handshake once. The worker has no timeout
            // and only ends early when isRubberDischarge turns true, which Dispose does. The
            // method itself returns at once.
            try
            {
                //重新赋值为false
                isRubberDischarge = false;
                arrLog = new ArrayList();
                arrLog.Add(string.Format("胶磅排料讯号开始执行"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);

                BackgroundWorker b = new BackgroundWorker();
                try
                {
                    b.DoWork += (send, args) =>
                    {
                        while (true)
                        {
                            if (isRubberDischarge)
                                return;
                            if (RealTimeValue.currentRubberNotify.RubberLaser)
                            {
                                // DeviceAction is called from the worker thread. The handshake's
                                // completion arrives in H_DischargeStart_DeviceActionComplete.
                                this.H_DischargeStart.DeviceAction();
                                return;
                            }
                            System.Threading.Thread.Sleep(500);
                        }
                    };
                    b.RunWorkerCompleted += (send, args) => b.Dispose();
                    b.RunWorkerAsync();
                }
                finally
                {
                    if (b != null) ((IDisposable)b).Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 磅秤开始排料实例化
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void H_DischargeStart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Clears the live material display on the dispatcher, moves the last section in
                // Discharge to MiddleDischarge, and raises DischargeComplete. Because
                // LastOrDefault is used, only the latest Discharge section in list order advances
                // when there are several.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RealTimeValue.listRubberMaterialNotifys.Clear();
                    RealTimeValue.currentRubberNotify.DisposeList();
                }));
                arrLog = new ArrayList();
                SectionFormula sectionFormulaModel = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).LastOrDefault();
                if (sectionFormulaModel != null)
                {
                    sectionFormulaModel.rubberMeteringState = MeteringState.MiddleDischarge;
                }
                arrLog.Add(string.Format("胶磅排料讯号执行完成"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);
                if (DischargeComplete != null)
                {
                    DischargeComplete(scaleGroupParam.ScaleType);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 磅秤开始中间桶排料

        /// <summary>
        /// 磅秤开始中间排料
        /// </summary>
        public void MiddleDischargeRun()
        {
            // Same polling pattern as DischargeRun, waiting on DeliverRubberLaser and ending on
            // isRubberMiddleDischarge. Its completion raises MiddleDischargeComplete but leaves
            // section states unchanged. MiddleDischarge sections are removed only by the
            // manual-mode handler.
            try
            {
                //重新赋值为false
                isRubberMiddleDischarge = false;
                arrLog = new ArrayList();
                arrLog.Add(string.Format("胶磅中间桶排料启动"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);

                BackgroundWorker b = new BackgroundWorker();
                try
                {
                    b.DoWork += (send, args) =>
                    {
                        while (true)
                        {
                            if (isRubberMiddleDischarge)
                                return;
                            if (RealTimeValue.currentRubberNotify.DeliverRubberLaser)
                            {
                                this.H_MiddleDischargeStart.DeviceAction();
                                return;
                            }
                            System.Threading.Thread.Sleep(500);
                        }
                    };
                    b.RunWorkerCompleted += (send, args) => b.Dispose();
                    b.RunWorkerAsync();
                }
                finally
                {
                    if (b != null) ((IDisposable)b).Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 磅秤开始中间排料实例化
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void H_MiddleDischargeStart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("胶磅中间桶排料完成"));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, scaleGroupParam.ScaleType);
                if (MiddleDischargeComplete != null)
                {
                    MiddleDischargeComplete(scaleGroupParam.ScaleType);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region   胶磅叫料

        /// <summary>
        /// 胶磅叫料实例化
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void H_RubberCall_DeviceActionComplete(object ActionEventArgs)
        {
            // A material call starts when the PLC-side RubberCall handshake reports. It follows
            // the same ON, request-off, OFF pattern as the upload cycle.
            RubberCallON();
        }

        /// <summary>
        /// Writes 1 to the Receive point of the group named CallRubber, a fixed name rather than
        /// one from scaleGroupParam. It waits 50 rounds of 100 ms, about five seconds, half the
        /// wait of the other steps.
        /// </summary>
        private void RubberCallON()
        {
            try
            {
                //重新赋值为false
                isRubberCallON = false;

                Device UpLoadDorD = deviceService.listGroups.Where(g => g.Name == "CallRubber").ToList().FirstOrDefault().listDevices.Where(d => d.Title == "Receive").FirstOrDefault();

                ((FatekProtocolYH)FpRubberCallON).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDiscrete, UpLoadDorD.IO_Address, "1", "1");

                Task t = new Task(() =>
                {
                    for (int i = 0; i < 50; i++)
                    {
                        if (isRubberCallON)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();

                if (!isRubberCallON)
                {
                    BackgroundWorker b = new BackgroundWorker();
                    try
                    {
                        b.DoWork += (send, args) => this.RubberCallON();
                        b.RunWorkerCompleted += (send, args) => b.Dispose();
                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null) ((IDisposable)b).Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 胶磅叫料信号 写入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpRubberCallON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            //重新赋值为true
            isRubberCallON = true;

            // This handler has no try/catch, so an exception from the handshake call or from a
            // CallComplete subscriber goes back to whatever raised the write completion.
            // CallComplete fires right after asking the handshake to finish, before the OFF write.
            H_RubberCall_Request();

            if (CallComplete != null)
            {
                CallComplete(scaleGroupParam.ScaleType);
            }
        }

        

        private void H_RubberCall_Request()
        {
            if (H_RubberCall != null)
            {
                this.H_RubberCall.GetRequestOFF();
            }
        }

        /// <summary>
        /// 胶磅叫料完成动作
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void H_RubberCall_RequestActionComplete(object ActionEventArgs)
        {
            RubberCallOFF();
        }

        /// <summary>
        /// Writes 0 to the same CallRubber Receive point with the five-second wait. Its completion
        /// only sets isRubberCallOFF and starts nothing further.
        /// </summary>
        private void RubberCallOFF()
        {
            try
            {
                //重新赋值为false
                isRubberCallOFF = false;

                Device UpLoadDorD = deviceService.listGroups.Where(g => g.Name == "CallRubber").ToList().FirstOrDefault().listDevices.Where(d => d.Title == "Receive").FirstOrDefault();

                ((FatekProtocolYH)FpRubberCallOFF).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDiscrete, UpLoadDorD.IO_Address, "0", "0");

                Task t = new Task(() =>
                {
                    for (int i = 0; i < 50; i++)
                    {
                        if (isRubberCallOFF)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();

                if (!isRubberCallOFF)
                {
                    BackgroundWorker b = new BackgroundWorker();
                    try
                    {
                        b.DoWork += (send, args) => this.RubberCallOFF();
                        b.RunWorkerCompleted += (send, args) => b.Dispose();
                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null) ((IDisposable)b).Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 胶磅叫料信号 写入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpRubberCallOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            //重新赋值为true
            isRubberCallOFF = true;
        }
        #endregion

        #region 原料计量完成数据重置

        /// <summary>
        /// 原料计量完成数据重置
        /// </summary>
        private void RRubberResetRun()
        {
            // Writes every zero array built in the constructor for the RubberReset group through
            // MDRRubberReset. Called only from the manual-mode handler, right after this station's
            // Dispose, which has already disposed the same writer once.
            try
            {
                if (MDRRubberReset != null)
                {
                    MDRRubberReset.Dispose();
                    MDRRubberReset.WriteMixedValue();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        private void MDRRubberReset_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {

        }

        #endregion 原料计量完成数据重置

        #region 手动、自动

        /// <summary>
        /// 手动
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void rubberManual_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Acts only when the monitor reports "1". It switches the display to manual, stops
                // pending waits and polling workers by calling this station's Dispose, and zeroes
                // the RubberReset points. It then drops every section already in MiddleDischarge
                // from the shared list and raises ManualComplete. Sections in other states stay in
                // the list.
                if (ActionEventArgs.ToString() == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("手动信号 ON"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG);

                    RealTimeValue.autoRubberNotify.AutoModel = false;

                    RealTimeValue.MachineAlarm.RubberMeteringProcess = false;

                    RealTimeValue.currentRubberNotify.isMiddleDischarge = false;

                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {

                                    RealTimeValue.listRubberMaterialNotifys.Clear();

                                }));

                    // Dispose sets every wait flag true and disposes the handshakes and the reset
                    // writer, so pending polls and discharge workers stop at their next check.
                    Dispose();
   
                    RRubberResetRun();

                    // The list is the caller's, so the removed sections disappear for the caller
                    // as well.
                    listRubberSectionFormulaModels.RemoveAll(meterState => meterState.rubberMeteringState == MeteringState.MiddleDischarge );

                    if (ManualComplete != null)
                    {
                        ManualComplete(scaleGroupParam.ScaleType);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 自动
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void rubberAuto_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Only AutoModel changes unless the running state is RUNNING, in which case
                // AutoComplete is raised too.
                if (ActionEventArgs.ToString() == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("自动信号 ON"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG);

                    RealTimeValue.autoRubberNotify.AutoModel = true;

                    if(RealTimeValue.runningState == PropertyUI.RunningState.RUNNING)
                    {
                        if (AutoComplete != null)
                        {
                            AutoComplete(scaleGroupParam.ScaleType);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion


        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Forces every wait flag to true. Poll loops then exit at their next check without
            // scheduling a retry, guarded completion handlers ignore late reports, and discharge
            // workers return. It then disposes the five handshakes and the reset writer and clears
            // the live material list on the dispatcher. An exception from one Dispose call skips
            // the calls after it and is only logged.
            try
            {
                isDownload = true;
                isUpLoadOFF = true;
                isUpLoadON = true;
                isWeighingComplete = true;
                isMeteringFlag = true;
                isScanBarcodeFlag = true;
                isRubberCallON = true;
                isRubberCallOFF = true;
                isRubberDischarge = true;
                isRubberMiddleDischarge = true;
                this.H_DischargeStart.Dispose();
                this.H_MeteringStart.Dispose();
                this.H_MiddleDischargeStart.Dispose();
                this.H_RubberCall.Dispose();
                this.H_RubberUpLoad.Dispose();
                this.MDRRubberReset.Dispose();
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RealTimeValue.listRubberMaterialNotifys.Clear();
                    }));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
    }
}
