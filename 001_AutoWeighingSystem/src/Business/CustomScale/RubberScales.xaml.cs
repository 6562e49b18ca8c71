/*
 * Drives one rubber scale through its PLC exchanges: it downloads each material's formula values,
 * starts metering, reads back the weighed value, checks the material's barcode, flags the PLC when
 * a section ends, discharges to the conveyor and the middle bucket, and answers the call, auto and
 * manual signals. Work-order state lives in CurrentRubberWorkOrder, and each step finds the active
 * section and material as the first ones marked Metering. Each PLC write sets a bool to false and
 * blocks for up to about 10 s (5 s for calls) until its completion callback sets it true; if no
 * confirmation arrives, the step re-issues itself on a BackgroundWorker. Completion callbacks
 * chain to the next step, and outcomes are raised as events keyed by ScaleType.
 */
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.PropertyUI;
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using Group = DeviceService.Device.Group;
using Device = DeviceService.Device.Device;

namespace AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// RubberScales.xaml 的交互逻辑
    /// </summary>
    public partial class RubberScales : UserControl, IDisposable
    {
        /// <summary>
        /// 计量完成事件
        /// </summary>
        public event ScaleEventArgs MeteringComplete;
        /// <summary>
        /// 排料完成事件
        /// </summary>
        public event ScaleEventArgs DischargeComplete;
        /// <summary>
        /// 中间桶传动带排料完成事件
        /// </summary>
        public event ScaleEventArgs MiddleDischargeComplete;
        /// <summary>
        /// 叫料完成事件
        /// </summary>
        public event ScaleEventArgs CallComplete;
        /// <summary>
        /// 自动开关完成事件
        /// </summary>
        public event ScaleEventArgs AutoComplete;
        /// <summary>
        /// 手动开关完成事件
        /// </summary>
        public event ScaleEventArgs ManualComplete;

        /// <summary>
        /// Scratch list that is rebuilt before every log write. Every handler assigns this one
        /// field, whatever thread it runs on, so each one fills it and writes it at once instead of
        /// keeping it across calls.
        /// </summary>
        ArrayList arrLog;
        /// <summary>
        /// Signature shared by the six completion events. Every raise in this class passes
        /// scaleGroupParamModel.ScaleType, so one subscriber can serve several scales and tell them
        /// apart.
        /// </summary>
        public delegate void ScaleEventArgs(string ScaleType);
        /// <summary>
        /// Signature for the record events; in this class the list always holds the
        /// WeighingRecordModel of a single finished material.
        /// </summary>
        public delegate void WeighingRecordEventArgs(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels);
        /// <summary>
        /// Raised from FpUpLoad_ReadSeriesDataComplete once for each material that read marks
        /// MeteringComplete, with a one-item list, whatever the barcode setting is.
        /// </summary>
        public event WeighingRecordEventArgs WeighingRecord;
        /// <summary>
        /// Raised next to WeighingRecord with the same record object, but only when
        /// SystemSetting.ScanRubberBarcode is "Y".
        /// </summary>
        public event WeighingRecordEventArgs ScaleWeighingRecordBarcode;
        /// <summary>
        /// 当前胶料工单
        /// </summary>
        public WorkOrderModel CurrentRubberWorkOrder = new WorkOrderModel();
        /// <summary>
        /// Per-scale configuration. Group names such as Fromula, MeteringStart, UploadWeighings,
        /// GetWeighings, ConduitNo and FunctionFlag are looked up by name in
        /// deviceService.listGroups each time they are used, and ScaleType labels every log and
        /// event.
        /// </summary>
        private ScaleGroupParamModel scaleGroupParamModel;
        /// <summary>
        /// Supplies the PLC address (IP, Port, StationNo), the LineNo used in log lines, and the
        /// device groups that every read and write targets.
        /// </summary>
        private DeviceService.Device.DeviceService deviceService;
        /// <summary>
        /// Designer constructor. It leaves deviceService, scaleGroupParamModel and every handshake
        /// unset, so only the three-argument constructor produces an instance the flow methods can
        /// run on.
        /// </summary>
        public RubberScales()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Writers used when the first material of a run is downloaded (DownloadFormula with
        /// isRunOrEnd true). Each one's completion goes to FpDownload_WriteSeriesDataComplete,
        /// which starts metering once every tracked write is confirmed.
        /// </summary>
        DeviceService.FatekProtocol FpDownloadFpMeteringFlag;
        private DeviceService.FatekProtocol FpDownloadSetValue;
        private DeviceService.FatekProtocol FpDownloadDrop;
        private DeviceService.FatekProtocol FpDownloadOverproofUp;
        private DeviceService.FatekProtocol FpDownloadOverproofDown;

        /// <summary>
        /// A second set of writers for the next material in the same section (isRunOrEnd false).
        /// Their completions go to FpDownload_Next_WriteSeriesDataComplete, which releases the
        /// upload handshake instead of starting metering. Which path runs depends only on which set
        /// sent the write, so the two sets must stay separate objects.
        /// </summary>
        DeviceService.FatekProtocol FpDownloadFpMeteringFlag_Next;
        private DeviceService.FatekProtocol FpDownloadSetValue_Next;
        private DeviceService.FatekProtocol FpDownloadDrop_Next;
        private DeviceService.FatekProtocol FpDownloadOverproofUp_Next;
        private DeviceService.FatekProtocol FpDownloadOverproofDown_Next;

        /// <summary>
        /// PLC-side upload handshake. Its DeviceActionComplete starts the barcode check and the
        /// upload. Its RequestActionComplete, which follows a GetRequestOFF call, starts the OFF
        /// write.
        /// </summary>
        public PLCRepuestHandshake H_RubberUpLoad;
        /// <summary>
        /// Writes "1","1" to the Receive point of the UploadWeighings group; its confirmation leads
        /// to the weight read.
        /// </summary>
        private DeviceService.FatekProtocol FpUpLoadON;
        /// <summary>
        /// Reads the Weighings registers; its completion closes the active material with the value
        /// read.
        /// </summary>
        private DeviceService.FatekProtocol FpUpLoad;
        /// <summary>
        /// Writes "0","0" to the same Receive point; its confirmation may raise MeteringComplete.
        /// </summary>
        private DeviceService.FatekProtocol FpUpLoadOFF;
        /// <summary>
        /// Group named by scaleGroupParamModel.MeteringStart; H_MeteringStart drives it once the
        /// first formula download is confirmed.
        /// </summary>
        private Group MeteringStartGroup;
        private PCRequestHandshake H_MeteringStart;
        /// <summary>
        /// Writes the MeteringFlag point. This class writes "2" there when the last material of a
        /// section has been weighed.
        /// </summary>
        private DeviceService.FatekProtocol FpMeteringFlag;
        /// <summary>
        /// Writes the ScanBarcodeFlag point: "0" for an accepted barcode, "1" for a rejected or
        /// repeated one. Every confirmed write then fires H_ScanBarcodeStart.
        /// </summary>
        private DeviceService.FatekProtocol FpScanBarcodeFlag;
        private Group ScanBarcodeStartGroup;
        private PCRequestHandshake H_ScanBarcodeStart;
        /// <summary>
        /// Serial barcode reader built from SystemSetting.ScanBarcodeCOM. It stays null when that
        /// setting does not split into five fields or a field fails to parse.
        /// </summary>
        private DeviceService.NetRs232 netBarcode;
        /// <summary>
        /// Group and PC-side handshake fired by DischargeRun once the tray sensor reports true.
        /// </summary>
        private Group DischargeStartGroup;
        private PCRequestHandshake H_DischargeStart;
        /// <summary>
        /// Group and PC-side handshake fired by MiddleDischargeRun once DeliverRubberLaser reports
        /// true.
        /// </summary>
        private Group MiddleDischargeStartGroup;
        private PCRequestHandshake H_MiddleDischargeStart;
        /// <summary>
        /// ON and OFF writers for the Receive point of the fixed "CallRubber" group, used by the
        /// call exchange.
        /// </summary>
        private DeviceService.FatekProtocol FpRubberCallON;
        private DeviceService.FatekProtocol FpRubberCallOFF;
        /// <summary>
        /// PLC-side call handshake. Its device completion starts RubberCallON, and its request
        /// completion starts RubberCallOFF.
        /// </summary>
        public PLCRepuestHandshake H_RubberCall;
        /// <summary>
        /// Multi-point writer that holds a "0" for every element of every device in the RubberReset
        /// group; RRubberResetRun sends it.
        /// </summary>
        private MoreDeviceWrite MDRRubberReset;
        /// <summary>
        /// Monitors named "Auto" and "Manual". Each handler receives the monitored value and acts
        /// only when it reads "1".
        /// </summary>
        public MonitorDevice rubberAuto;
        public MonitorDevice rubberManual;

        /// <summary>
        /// Business object that checks a scanned barcode against stored records and records it when
        /// it matches.
        /// </summary>
        private B_MaterialBarcode bMaterialBarcode = new B_MaterialBarcode();
        /// <summary>
        /// Wait flags: false means a PLC write or read is outstanding, true means it was confirmed
        /// or given up. Each one is set false right before its request and polled by that method's
        /// wait task. Dispose sets them all true, so pending waits end at once and retries that
        /// check the flag do not start.
        /// </summary>
        private bool isDownload = true;
        private bool isUpLoadON = true;
        private bool isWeighingComplete = true;
        private bool isUpLoadOFF = true;
        private bool isMeteringFlag = true;
        /// <summary>
        /// Guards the confirm step of FpUpLoadOFF and FpMeteringFlag. A second completion for a
        /// request that is already confirmed then runs its follow-up only once.
        /// </summary>
        private readonly object handshakeConfirmLock = new object();
        /// <summary>
        /// Busy gate for netBarcode_DataReceived. It is false while a scan is being processed, so a
        /// scan arriving meanwhile is only logged and dropped.
        /// </summary>
        private bool isScanComplete = true;
        private bool isScanBarcodeFlag = true;
        /// <summary>
        /// Stop flags for the discharge polling loops. DischargeRun and MiddleDischargeRun reset
        /// them to false, and Dispose sets them true to end the loops.
        /// </summary>
        private bool isRubberDischarge = false;
        private bool isRubberMiddleDischarge = false;
        private bool isRubberCallON = true;
        private bool isRubberCallOFF = true;

        /// <summary>
        /// Builds every protocol object and handshake once and hooks each to its completion
        /// handler. The same instances are reused on every cycle, and this is the only place
        /// handlers are subscribed, so repeated runs never stack duplicate handlers.
        /// </summary>
        public RubberScales(ScaleGroupParamModel scaleGroupParamModel, DeviceService.Device.DeviceService deviceService,WorkOrderModel CurrentRubberWorkOrder)
        {
            InitializeComponent();
            this.scaleGroupParamModel = scaleGroupParamModel;
            this.deviceService = deviceService;
            this.CurrentRubberWorkOrder = CurrentRubberWorkOrder;
            FpDownloadSetValue = new DeviceService.FatekProtocol();
            FpDownloadSetValue.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            FpDownloadDrop = new DeviceService.FatekProtocol();
            FpDownloadDrop.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            FpDownloadOverproofUp = new DeviceService.FatekProtocol();
            FpDownloadOverproofUp.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            FpDownloadOverproofDown = new DeviceService.FatekProtocol();
            FpDownloadOverproofDown.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            FpDownloadFpMeteringFlag = new DeviceService.FatekProtocol();
            FpDownloadFpMeteringFlag.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            // Created before any download can run, because DownloadFormula and both download
            // completion handlers lock on this instance.
            listFormula = new List<FormulaSetCompleteModel>();
            FpDownloadSetValue_Next = new DeviceService.FatekProtocol();
            FpDownloadSetValue_Next.WriteSeriesDataComplete += FpDownload_Next_WriteSeriesDataComplete;
            FpDownloadDrop_Next = new DeviceService.FatekProtocol();
            FpDownloadDrop_Next.WriteSeriesDataComplete += FpDownload_Next_WriteSeriesDataComplete;
            FpDownloadOverproofUp_Next = new DeviceService.FatekProtocol();
            FpDownloadOverproofUp_Next.WriteSeriesDataComplete += FpDownload_Next_WriteSeriesDataComplete;
            FpDownloadOverproofDown_Next = new DeviceService.FatekProtocol();
            FpDownloadOverproofDown_Next.WriteSeriesDataComplete += FpDownload_Next_WriteSeriesDataComplete;
            FpDownloadFpMeteringFlag_Next = new DeviceService.FatekProtocol();
            FpDownloadFpMeteringFlag_Next.WriteSeriesDataComplete += FpDownload_Next_WriteSeriesDataComplete;

            #region 交握讯号-数据获取
            // StartName and RequestName are both "<ScaleType>-UploadWeighing"; for a ScaleType of
            // "R1" that gives "R1-UploadWeighing".
            H_RubberUpLoad = new PLCRepuestHandshake(scaleGroupParamModel.ScaleType);
            H_RubberUpLoad.StartName = string.Format("{0}-{1}", scaleGroupParamModel.ScaleType, "UploadWeighing");
            H_RubberUpLoad.RequestName = string.Format("{0}-{1}", scaleGroupParamModel.ScaleType, "UploadWeighing");
            H_RubberUpLoad.DeviceActionComplete += H_RubberUpLoad_DeviceActionComplete;
            H_RubberUpLoad.RequestActionComplete += H_RubberUpLoad_RequestActionComplete;

            FpUpLoadON = new DeviceService.FatekProtocol();
            FpUpLoadON.WriteSeriesDataComplete += FpUpLoadON_WriteSeriesDataComplete;
            FpUpLoad = new DeviceService.FatekProtocol();
            FpUpLoad.ReadSeriesDataComplete += FpUpLoad_ReadSeriesDataComplete;
            FpUpLoadOFF = new DeviceService.FatekProtocol();
            FpUpLoadOFF.WriteSeriesDataComplete += FpUpLoadOFF_WriteSeriesDataComplete;


            // Group looked up by name. FirstOrDefault gives null when no group has that name, and
            // the result is passed to the handshake as it is.
            MeteringStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParamModel.MeteringStart).FirstOrDefault();
            H_MeteringStart = new PCRequestHandshake(this.MeteringStartGroup, this.scaleGroupParamModel.ScaleType, deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_MeteringStart.DeviceActionComplete += H_MeteringStart_DeviceActionComplete;

            FpMeteringFlag = new DeviceService.FatekProtocol();
            FpMeteringFlag.WriteSeriesDataComplete += FpMeteringFlag_WriteSeriesDataComplete;

            FpScanBarcodeFlag = new DeviceService.FatekProtocol();
            FpScanBarcodeFlag.WriteSeriesDataComplete += FpScanBarcodeFlag_WriteSeriesDataComplete;
            ScanBarcodeStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParamModel.ScanBarcodeStart).FirstOrDefault();
            H_ScanBarcodeStart = new PCRequestHandshake(this.ScanBarcodeStartGroup, this.scaleGroupParamModel.ScaleType, deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_ScanBarcodeStart.DeviceActionComplete += H_ScanBarcodeStart_DeviceActionComplete;
            try
            {
                // ScanBarcodeCOM holds five comma-separated fields: port name, baud rate, Parity
                // as an integer, data bits, and StopBits as an integer. "COM3,9600,0,8,1" opens
                // COM3 at 9600 baud with Parity.None, 8 data bits and StopBits.One. Any other
                // field count skips the reader without logging anything.
                var scan = SystemClass.SystemSetting.ScanBarcodeCOM.Split(',');
                if (scan.Count() == 5)
                {

                    netBarcode = new DeviceService.NetRs232(scan[0], int.Parse(scan[1]), (System.IO.Ports.Parity)int.Parse(scan[2]), int.Parse(scan[3]), (System.IO.Ports.StopBits)int.Parse(scan[4]));
                    netBarcode.DataReceived += netBarcode_DataReceived;
                    netBarcode.Open();
                }
            }
            catch (Exception ex)
            {
                // A parse or open failure is only logged, so the rest of the constructor still
                // runs and the control is built without a working reader.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }

            DischargeStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParamModel.DischargeStart).FirstOrDefault();
            H_DischargeStart = new PCRequestHandshake(this.DischargeStartGroup, this.scaleGroupParamModel.ScaleType, deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_DischargeStart.DeviceActionComplete += H_DischargeStart_DeviceActionComplete;

            MiddleDischargeStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParamModel.MiddleDischargeStart).FirstOrDefault();
            H_MiddleDischargeStart = new PCRequestHandshake(this.MiddleDischargeStartGroup, this.scaleGroupParamModel.ScaleType, deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_MiddleDischargeStart.DeviceActionComplete += H_MiddleDischargeStart_DeviceActionComplete;

            FpRubberCallON = new DeviceService.FatekProtocol();
            FpRubberCallON.WriteSeriesDataComplete += FpRubberCallON_WriteSeriesDataComplete;
            FpRubberCallOFF = new DeviceService.FatekProtocol();
            FpRubberCallOFF.WriteSeriesDataComplete += FpRubberCallOFF_WriteSeriesDataComplete;

            // Call handshake, named "<ScaleType>-RubberCall" by the same pattern as the upload
            // handshake.
            H_RubberCall = new PLCRepuestHandshake(this.scaleGroupParamModel.ScaleType);
            H_RubberCall.StartName = string.Format("{0}-{1}", scaleGroupParamModel.ScaleType, "RubberCall");
            H_RubberCall.RequestName = string.Format("{0}-{1}", scaleGroupParamModel.ScaleType, "RubberCall");
            H_RubberCall.DeviceActionComplete += H_RubberCall_DeviceActionComplete;
            H_RubberCall.RequestActionComplete += H_RubberCall_RequestActionComplete;
            // Builds the reset payload: one MoreDeviceValue per device of the group named
            // "RubberReset", with Value filled by one "0" string per element. A device with Length
            // 3 gets {"0","0","0"}. The group name is fixed here and does not come from
            // scaleGroupParamModel.
            List<MoreDeviceValue> listMoreDeviceValues= new List<MoreDeviceValue>();
            foreach (var device in deviceService.listGroups.Where(n => n.Name == "RubberReset").FirstOrDefault().listDevices)
            {
                MoreDeviceValue moreDeviceValue = new MoreDeviceValue();
                moreDeviceValue.IO_Address = device.IO_Address;
                moreDeviceValue.DataType = device.DataType;
                moreDeviceValue.Value=new string[device.Length];
                for(int j=0;j< device.Length; j++)
                {
                    moreDeviceValue.Value[j] = "0";
                }
                listMoreDeviceValues.Add(moreDeviceValue);
            }
            MDRRubberReset = new MoreDeviceWrite(listMoreDeviceValues, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MDRRubberReset.DeviceActionComplete += MDRRubberReset_DeviceActionComplete;

            // Monitors for the PLC auto and manual switches, told apart by MonitorName and
            // labelled with the scale's ScaleType.
            rubberAuto = new MonitorDevice(scaleGroupParamModel.ScaleType);
            rubberAuto.MonitorName = "Auto";
            rubberAuto.DeviceActionComplete += rubberAuto_DeviceActionComplete;
            rubberManual = new MonitorDevice(scaleGroupParamModel.ScaleType);
            rubberManual.MonitorName = "Manual";
            rubberManual.DeviceActionComplete += rubberManual_DeviceActionComplete;
            #endregion
        }

        #region 计量流程



        /// <summary>
        /// 开始计量启动
        /// </summary>
        public void MeteringRun()
        {
            // Entry point for metering a section. RubberMaterialMetering chooses the material,
            // then the formula goes out on the first-material writers with a metering flag of "1",
            // and their confirmation starts the H_MeteringStart handshake. When nothing is left to
            // meter, only a log line is written and no PLC traffic follows.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("段计量开始");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                bool Isrun= RubberMaterialMetering();
                if (Isrun)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("段计量开始，下载新的配方");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    // Blocks this call for up to about 10 s while DownloadFormula waits for its
                    // write confirmations. On a timeout it hands a resend to a BackgroundWorker
                    // and returns.
                    DownloadFormula("1", true);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("段计量开始没有原料需要计量");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        /// <summary>
        /// 胶料计量启动
        /// </summary>
        /// <returns></returns>
        private bool RubberMaterialMetering()
        {
            // Returns true once a material in the active section has been set to Metering. Returns
            // false when the section has no material left to start, when no section is active, or
            // when an exception is caught.
            bool isRun = false;
            try
            {
                #region 设置当前执行的段的状态 start
                // A section is promoted only when none is Metering: the first one in
                // DownloadFormula state becomes active, and its work order, batch and section are
                // published to currentRubberNotify. While a section is already Metering this block
                // is skipped, so a running section is never replaced here.
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).ToList().Count() == 0)
                {
                    var rsms = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).FirstOrDefault();
                    if (rsms != null)
                    {
                        rsms.meteringState = MeteringStateEnum.Metering;
                        RealTimeValue.currentRubberNotify.WorkOrderNo=rsms.WorkOrderNo;
                        RealTimeValue.currentRubberNotify.CurrentRubberBatch=rsms.CurrentBatch;
                        RealTimeValue.currentRubberNotify.CurrentRubberSection=rsms.Section;
                    }
                }
                #endregion 设置当前执行的段的状态 end
                var sf = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).FirstOrDefault();
                if (sf != null)
                {
                    // A material still marked Metering is taken again before any waiting one. It
                    // goes through the same barcode rule, and its StartTime is reset to now.
                    var wm = sf.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringStateEnum.Metering).FirstOrDefault();
                    if (wm != null)
                    {
                        wm.materialMeteringState = MaterialMeteringStateEnum.Metering;
                        // Barcode rule by material type. A type whose rubberCheckModel entry has
                        // IsCheck true starts as NotScanning and must be scanned. An unchecked
                        // type, or one missing from the dictionary, starts as ScanComplete, so the
                        // upload path will not wait for a barcode.
                        if(SystemClass.SystemSetting.rubberCheckModel.ContainsKey(wm.MaterialType))
                        {
                            var modelChecks= SystemClass.SystemSetting.rubberCheckModel[wm.MaterialType];
                            if(modelChecks.IsCheck)
                            {
                                wm.BarcodeState = BarcodeScanStateEnum.NotScanning;
                            }
                            else 
                            {
                                wm.BarcodeState = BarcodeScanStateEnum.ScanComplete;
                            }
                        }
                        else 
                        {
                            wm.BarcodeState = BarcodeScanStateEnum.ScanComplete;
                        }
                        //设置胶料开始时间
                        wm.StartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                        // The StartTime written just above, with its millisecond format, is parsed
                        // back by FpUpLoad_ReadSeriesDataComplete to work out HighSpeedTime.
                        isRun = true;
                    }
                    else
                    {
                        //如果当前料位空就取待计量的第一个料位
                        wm = sf.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringStateEnum.WaitMetering).FirstOrDefault();
                        // Otherwise the first WaitMetering material in list order becomes the
                        // current one, with the same barcode rule and a fresh StartTime.
                        if (wm != null)
                        {
                            wm.materialMeteringState = MaterialMeteringStateEnum.Metering;
                            if (SystemClass.SystemSetting.rubberCheckModel.ContainsKey(wm.MaterialType))
                            {
                                var modelChecks = SystemClass.SystemSetting.rubberCheckModel[wm.MaterialType];
                                if (modelChecks.IsCheck)
                                {
                                    wm.BarcodeState = BarcodeScanStateEnum.NotScanning;
                                }
                                else
                                {
                                    wm.BarcodeState = BarcodeScanStateEnum.ScanComplete;
                                }
                            }
                            else
                            {
                                wm.BarcodeState = BarcodeScanStateEnum.ScanComplete;
                            }
                            //设置胶料开始时间
                            wm.StartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                            isRun = true;
                        }
                        else
                        {
                            // No material is waiting, so MeteringRun and the read handler skip the
                            // download.
                            isRun = false;
                        }
                    }

                    try
                    {
                        // Rebuilds the display list on the UI thread with Dispatcher.Invoke,
                        // queued from the thread pool so this method does not wait for the UI. The
                        // mapping is WaitMetering to 2, Metering to 1, and MeteringComplete or any
                        // other state to 0. It runs whenever a section is active, even when isRun
                        // ends up false, and it reads sf's details at the moment the UI thread
                        // runs it.
                        ThreadPool.QueueUserWorkItem(param0 =>
                        {
                            base.Dispatcher.Invoke(new Action(() =>
                            {
                                SystemClass.RealTimeValue.listRubberMaterialNotifys.Clear();
                                foreach (var item in sf.listFormulaDetails)
                                {
                                    MaterialNotify materialNotify = new MaterialNotify();
                                    materialNotify.MaterialNo = item.MaterialNo;
                                    materialNotify.PlanValue = Convert.ToDouble(item.SetValue).ToString();
                                    materialNotify.ActualValue = Convert.ToDouble(item.ActualValue).ToString();
                                    switch (item.materialMeteringState)
                                    {
                                        case MaterialMeteringStateEnum.WaitMetering:
                                            materialNotify.MeteringState = 2;
                                            break;
                                        case MaterialMeteringStateEnum.Metering:
                                            materialNotify.MeteringState = 1;
                                            break;
                                        case MaterialMeteringStateEnum.MeteringComplete:
                                            materialNotify.MeteringState = 0;
                                            break;
                                        default:
                                            materialNotify.MeteringState = 0;
                                            break;
                                    }
                                    SystemClass.RealTimeValue.listRubberMaterialNotifys.Add(materialNotify);
                                }
                            }));
                        });
                    }
                    catch (Exception mNotifys)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(mNotifys, global::Common.Log.LogType.错误);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
            return isRun;
            
        }


        /// <summary>
        /// 下载配方
        /// </summary>
        private void DownloadFormula(string MeteringFlag, bool isRunOrEnd)
        {
            // Writes the active material's formula to the points of the group named by
            // scaleGroupParamModel.Fromula, picking each value by the device Title. Titles other
            // than the five handled are skipped and not tracked. isRunOrEnd picks the
            // first-material writers (true) or the _Next writers (false), and that choice decides
            // what happens once every write is confirmed.
            try
            {
                // Cleared before any write is issued, so the wait below cannot mistake a
                // confirmation from an earlier round for this one.
                isDownload = false;
                var groups = deviceService.listGroups.Where(n => n.Name == scaleGroupParamModel.Fromula).FirstOrDefault();
                // The lock is held while the writes are issued. A completion handled on another
                // thread therefore waits here and cannot see the list as complete before every
                // entry has been added.
                lock (listFormula)
                {
                listFormula.Clear();
                var sf = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).FirstOrDefault();
                FormulaDetailModel WorkOrderModel;
                if (sf != null)
                {
                    WorkOrderModel = sf.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringStateEnum.Metering).FirstOrDefault();
                    // With no material in Metering, a newly created FormulaDetailModel is used, so
                    // the writes still go out with that object's unset values and the gap is
                    // logged.
                    if (WorkOrderModel == null)
                    {
                        WorkOrderModel = new FormulaDetailModel();
                        arrLog = new ArrayList();
                        arrLog.Add("没有胶料配方");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    }
                }
                else
                {
                    // With no active section, a new SectionFormulaModel and FormulaDetailModel are
                    // used the same way; the section only feeds WorkOrderNo and CurrentBatch into
                    // the log lines.
                    sf = new SectionFormulaModel();
                    WorkOrderModel = new FormulaDetailModel();
                    arrLog = new ArrayList();
                    arrLog.Add("没有段的胶料配方");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                }
                // Each value is multiplied by 100 and floored before conversion. A SetValue of
                // 12.345 becomes 1234.5, then 1234, which Convert10To16 receives with 8 as its
                // second argument. The weight read back later is divided by 100 in the same way.
                foreach (var device in groups.listDevices)
                {
                    switch (device.Title)
                    {
                        case "SetValue":
                            if (isRunOrEnd)
                            {
                                // The first-material writer, so this confirmation ends in
                                // MNMeteringStartRun.
                                FpDownloadSetValue.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDecimalValue,
                                device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(WorkOrderModel.SetValue * 100).ToString()), 8) });
                            }
                            else 
                            {
                                // The next-material writer, so this confirmation ends in
                                // H_RubberUpLoadRequest.
                                FpDownloadSetValue_Next.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDecimalValue,
                                device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(WorkOrderModel.SetValue * 100).ToString()), 8) });
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send",
                                   deviceService.LineNo,
                                   device.Title,
                                   device.IO_Address,
                                   device.Length,
                                   WorkOrderModel.SetValue,
                                   sf.WorkOrderNo,
                                   sf.CurrentBatch
                                   ));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.报文, scaleGroupParamModel.ScaleType);
                            // Every write issued gets one entry with isSetComplete false, keyed by
                            // its IO_Address; the completion handler ticks the entry by the
                            // confirmed address.
                            listFormula.Add(new FormulaSetCompleteModel
                            {
                                IO_Address = device.IO_Address,
                                isSetComplete = false
                            });
                            break;
                        case "Drop":
                            if (isRunOrEnd)
                            {
                                FpDownloadDrop.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDecimalValue,
                                device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(WorkOrderModel.Drop * 100).ToString()), 8) });
                            }
                            else 
                            {
                                FpDownloadDrop_Next.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDecimalValue,
                                device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(WorkOrderModel.Drop * 100).ToString()), 8) });
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send",
                                   deviceService.LineNo,
                                   device.Title,
                                   device.IO_Address,
                                   device.Length,
                                   WorkOrderModel.Drop,
                                   sf.WorkOrderNo,
                                   sf.CurrentBatch
                                   ));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.报文, scaleGroupParamModel.ScaleType);
                            listFormula.Add(new FormulaSetCompleteModel
                            {
                                IO_Address = device.IO_Address,
                                isSetComplete = false
                            });
                            break;
                        case "OverproofUp":
                            if (isRunOrEnd)
                            {
                                FpDownloadOverproofUp.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDecimalValue,
                                device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(WorkOrderModel.OverproofUp * 100).ToString()), 8) });
                            }
                            else 
                            {
                                FpDownloadOverproofUp_Next.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDecimalValue,
                                device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(WorkOrderModel.OverproofUp * 100).ToString()), 8) });
                            }
                            
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send",
                                   deviceService.LineNo,
                                   device.Title,
                                   device.IO_Address,
                                   device.Length,
                                   WorkOrderModel.OverproofUp,
                                   sf.WorkOrderNo,
                                   sf.CurrentBatch
                                   ));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.报文, scaleGroupParamModel.ScaleType);
                            listFormula.Add(new FormulaSetCompleteModel
                            {
                                IO_Address = device.IO_Address,
                                isSetComplete = false
                            });
                            break;
                        case "OverproofDown":
                            if (isRunOrEnd)
                            {
                                FpDownloadOverproofDown.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDecimalValue,
                                    device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(WorkOrderModel.OverproofDown * 100).ToString()), 8) });
                            }
                            else 
                            {
                                FpDownloadOverproofDown_Next.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDecimalValue,
                                    device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(Math.Floor(WorkOrderModel.OverproofDown * 100).ToString()), 8) });
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send",
                                   deviceService.LineNo,
                                   device.Title,
                                   device.IO_Address,
                                   device.Length,
                                   WorkOrderModel.OverproofDown,
                                   sf.WorkOrderNo,
                                   sf.CurrentBatch
                                   ));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.报文, scaleGroupParamModel.ScaleType);
                            listFormula.Add(new FormulaSetCompleteModel
                            {
                                IO_Address = device.IO_Address,
                                isSetComplete = false
                            });
                            break;
                        case "RubberMeteringFlag":
                            if (isRunOrEnd)
                            {
                                // The flag is written unscaled, as the parsed integer with 4 as
                                // the second argument: "1" goes out as 1. A MeteringFlag that is
                                // not an integer throws, and the catch below logs it.
                                FpDownloadFpMeteringFlag.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDecimalValue,
                                device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(MeteringFlag), 4) });
                            }
                            else 
                            {
                                FpDownloadFpMeteringFlag_Next.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDecimalValue,
                                device.IO_Address, new string[] { Function.GetIns().Convert10To16(int.Parse(MeteringFlag), 4) });
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("产线:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send",
                                   deviceService.LineNo,
                                   device.Title,
                                   device.IO_Address,
                                   device.Length,
                                   MeteringFlag,
                                   sf.WorkOrderNo,
                                   sf.CurrentBatch
                                   ));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.报文, scaleGroupParamModel.ScaleType);
                            listFormula.Add(new FormulaSetCompleteModel
                            {
                                IO_Address = device.IO_Address,
                                isSetComplete = false
                            });
                            break;
                        default:
                            break;
                    }

                }
                }

                //10秒检测是否下载成功，下载超时重新再下载一次
                Task MONTask = new Task(() =>
                {
                    // Wait loop: at most 100 polls 100 ms apart, about 10 s, ending early once a
                    // completion sets isDownload true. MONTask.Wait blocks the calling thread for
                    // the whole wait.
                    int t = 0;
                    while (t * 100 < 10000)
                    {
                        if (isDownload)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                        t += 1;
                    }
                });
                try
                {
                    MONTask.Start();
                    MONTask.Wait();
                    MONTask.Dispose();
                }
                finally
                {
                    MONTask.Dispose();
                }
                // If the round is still unconfirmed, the whole download, including clearing
                // listFormula and re-issuing every write, is started again on a BackgroundWorker,
                // and this call returns. Each retry waits and retries in the same way, so rounds
                // repeat until one is confirmed in time.
                if (!isDownload)
                {
                    System.ComponentModel.DoWorkEventHandler backgroundWorkerEventHandler = null;
                    System.ComponentModel.RunWorkerCompletedEventHandler runWorkerCompletedEventHandler = null;
                    System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        if (backgroundWorkerEventHandler == null)
                        {
                            backgroundWorkerEventHandler = new System.ComponentModel.DoWorkEventHandler(delegate (object send, System.ComponentModel.DoWorkEventArgs args)
                            {
                                DownloadFormula(MeteringFlag, isRunOrEnd);
                            });
                        }
                        backgroundWorker.DoWork += backgroundWorkerEventHandler;
                        if (runWorkerCompletedEventHandler == null)
                        {
                            runWorkerCompletedEventHandler = new System.ComponentModel.RunWorkerCompletedEventHandler(delegate (object send, System.ComponentModel.RunWorkerCompletedEventArgs args)
                            {
                                backgroundWorker.Dispose();
                            });
                        }
                        backgroundWorker.RunWorkerCompleted += runWorkerCompletedEventHandler;
                        backgroundWorker.RunWorkerAsync();
                    }
                    finally
                    {
                        backgroundWorker.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        /// <summary>
        /// Bookkeeping for the formula writes of the current round. DownloadFormula and both
        /// download completion handlers lock on this list.
        /// </summary>
        private List<FormulaSetCompleteModel> listFormula;
        /// <summary>
        /// Confirmation of a first-material write. It logs each returned point, ticks the entry
        /// whose IO_Address equals the first key of pointValue, and once no entry is left unticked,
        /// sets isDownload and starts metering through MNMeteringStartRun. With five tracked
        /// points, only the fifth confirmation moves the flow on. An address that is not in the
        /// list ticks nothing.
        /// </summary>
        private void FpDownload_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                foreach (var item in pointValue.Keys)
                {
                    arrLog.Add(deviceService.LineNo+" 启动下载配方  "+ item + " " + pointValue[item]);
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                bool allSet;
                lock (listFormula)
                {
                // Only the first key is matched, because each write issued by DownloadFormula
                // carries a single address.
                var fsm = listFormula.Where(ia => ia.IO_Address == pointValue.Keys.First()).FirstOrDefault();
                if (fsm != null)
                {
                    fsm.isSetComplete = true;
                }
                allSet = listFormula.Where(isc => isc.isSetComplete == false).Count() == 0;
                }
                if (allSet)
                {
                    isDownload = true;
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("段原料启动，下载配方成功");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                        arrLog = new ArrayList();
                        arrLog.Add("执行计量启动交握讯号");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                        // Runs on the thread that delivered the confirmation, so the metering
                        // handshake starts there, while DownloadFormula may still be inside its
                        // wait loop.
                        MNMeteringStartRun();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        /// <summary>
        /// Same bookkeeping for the next-material writes. Once all are confirmed, the flow goes to
        /// H_RubberUpLoadRequest, which asks the PLC upload handshake for OFF and so closes the
        /// upload exchange that read the previous material's weight.
        /// </summary>
        private void FpDownload_Next_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                foreach (var item in pointValue.Keys)
                {
                    arrLog.Add(deviceService.LineNo+"下一个原料 下载配方  " + item + " " + pointValue[item]);
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                bool allSet;
                lock (listFormula)
                {
                var fsm = listFormula.Where(ia => ia.IO_Address == pointValue.Keys.First()).FirstOrDefault();
                if (fsm != null)
                {
                    fsm.isSetComplete = true;
                }
                allSet = listFormula.Where(isc => isc.isSetComplete == false).Count() == 0;
                }
                if (allSet)
                {
                    isDownload = true;
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("下一个原料，下载配方成功");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                        arrLog = new ArrayList();
                        arrLog.Add("获取上传数据讯号 OFF");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                        H_RubberUpLoadRequest();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        /// <summary>
        /// MN启动计量启动
        /// </summary>
        public void MNMeteringStartRun()
        {
            try
            {
                // Fires the PC-side MeteringStart handshake. Its completion only logs, so the next
                // step in this class comes when H_RubberUpLoad reports DeviceActionComplete.
                if (H_MeteringStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("启动胶磅开始计量讯号已启动");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    H_MeteringStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        private void H_MeteringStart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Logs only; nothing in this class chains on from here.
                arrLog = new ArrayList();
                arrLog.Add("启动胶磅开始计量讯号成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        #endregion 计量流程

        #region 胶磅重量上传流程

        private void H_RubberUpLoad_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Starts the upload leg once both sides of the upload handshake are ON.
                // ScanBarcodeCheckRun then decides whether a barcode must be scanned before
                // UpLoadON.
                arrLog = new ArrayList();
                arrLog.Add("数据上传讯号同时ON");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                arrLog = new ArrayList();
                arrLog.Add("判断是否需要条码扫描确认 ");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                ScanBarcodeCheckRun();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }

        }

        /// <summary>
        /// 数据上传讯号ON
        /// </summary>
        
        private void UpLoadON()
        {
            try
            {
                // Raises the PC upload signal by writing "1","1" to the Receive point of the
                // UploadWeighings group with WriteSignalValue. It then waits up to about 10 s for
                // FpUpLoadON_WriteSeriesDataComplete; without a confirmation, the method runs
                // itself again on a BackgroundWorker. Callers on the barcode path block for this
                // wait.
                isUpLoadON = false;
                Device device = deviceService.listGroups.Where(g => g.Name == scaleGroupParamModel.UploadWeighings).ToList()
                    .FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                FpUpLoadON.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteSignalValue, device.IO_Address, new string[] { "1",  "1" });
                Task MONTask = new Task(() =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isUpLoadON)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                        i += 1;
                    }
                });
                try
                {
                    MONTask.Start();
                    MONTask.Wait();
                    MONTask.Dispose();
                }
                finally
                {
                    MONTask.Dispose();
                }
                if (!isUpLoadON)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler runWorkerCompletedEventHandler = null;
                    System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                        {
                            UpLoadON();
                        });
                        if (runWorkerCompletedEventHandler == null)
                        {
                            runWorkerCompletedEventHandler = new
                                System.ComponentModel.RunWorkerCompletedEventHandler(delegate (object send, System.ComponentModel.RunWorkerCompletedEventArgs args)
                                {
                                    backgroundWorker.Dispose();
                                });
                        }
                        backgroundWorker.RunWorkerCompleted += runWorkerCompletedEventHandler;
                        backgroundWorker.RunWorkerAsync();
                    }
                    finally
                    {
                        backgroundWorker.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        private void FpUpLoadON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Upload ON is confirmed. Outside MANUAL the weight read follows. In MANUAL no
                // weight is read and the handshake goes straight to its OFF leg, so the active
                // material keeps its Metering state.
                isUpLoadON = true;
                arrLog = new ArrayList();
                foreach (var item in pointValue.Keys)
                {
                    arrLog.Add(deviceService.LineNo + "胶磅数据上传  " + item + "  ON 返回值   " + Function.GetIns().Convert16To10(pointValue[item]));
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                arrLog = new ArrayList();
                arrLog.Add("胶磅数据上传信号 ON 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                //获取重量数据
                if (RealTimeValue.runningState != PropertyUI.RunningState.MANUAL)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("开始获取数据称量数据");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    GetWeighing();
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("当前状态为手动");
                    arrLog.Add("执行获取上传讯号OFF");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    H_RubberUpLoadRequest();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        /// <summary>
        /// 获取Weighings
        /// </summary>
        private void GetWeighing()
        {
            try
            {
                // Reads Length registers from the Weighings device of the GetWeighings group with
                // ReadRegistValue. It uses the same 10 s wait keyed on isWeighingComplete and, on
                // timeout, reads again on a BackgroundWorker.
                isWeighingComplete = false;
                Device device = deviceService.listGroups.Where(n => n.Name == scaleGroupParamModel.GetWeighings).FirstOrDefault()
                    .listDevices.Where(t => t.Title == "Weighings").FirstOrDefault();
                FpUpLoad.ReadSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.ReadRegistValue, device.IO_Address, device.Length);
                //10秒检测是否读取成功，读取超时重新再读取一次
                Task MONTask = new Task(() =>
                {
                    int t = 0;
                    while (t * 100 < 10000)
                    {
                        if (isWeighingComplete)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                        t += 1;
                    }
                });
                try
                {
                    MONTask.Start();
                    MONTask.Wait();
                    MONTask.Dispose();
                }
                finally
                {
                    MONTask.Dispose();
                }
                if (!isWeighingComplete)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler runWorkerCompletedEventHandler = null;
                    System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                        {
                            GetWeighing();
                        });
                        if (runWorkerCompletedEventHandler == null)
                        {
                            runWorkerCompletedEventHandler = new
                                System.ComponentModel.RunWorkerCompletedEventHandler(delegate (object send, System.ComponentModel.RunWorkerCompletedEventArgs args)
                                {
                                    backgroundWorker.Dispose();
                                });
                        }
                        backgroundWorker.RunWorkerCompleted += runWorkerCompletedEventHandler;
                        backgroundWorker.RunWorkerAsync();
                    }
                    finally
                    {
                        backgroundWorker.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        private void FpUpLoad_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Set first, so GetWeighing's wait ends even if the processing below throws.
                isWeighingComplete = true;
                // IsMetering decides the next step. "1" means the section still has unfinished
                // materials, so the next one is downloaded. "2" means the section is finished or
                // nothing was active, so the section-end flag is written. The default "2" also
                // covers a read whose addresses match no ConduitNo device, which then takes the
                // section-end path.
                string IsMetering = "2";
                string MaterialActualValue="0";
                //获取料道点位
                var group = deviceService.listGroups.Where(n => n.Name == scaleGroupParamModel.ConduitNo).FirstOrDefault();
                // Each returned address that belongs to the ConduitNo group closes the active
                // material. Addresses outside that group are ignored.
                foreach (var item in pointValue.Keys)
                {
                    foreach (var device in group.listDevices)
                    {
                        if (item == device.IO_Address)
                        {
                            var sf = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).FirstOrDefault();
                            if (sf != null)
                            {
                                var wm = sf.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringStateEnum.Metering).FirstOrDefault();
                                //正在计量的计量，修改计量完成 ，获取计量数据
                                if (wm != null)
                                {
                                    wm.materialMeteringState = MaterialMeteringStateEnum.MeteringComplete;
                                    // The raw value goes through Convert16To10 and is divided by
                                    // 100, mirroring the download scaling: a converted 1234 gives
                                    // an ActualValue of 12.34.
                                    wm.ActualValue = decimal.Parse(Function.GetIns().Convert16To10(pointValue[item]).ToString()) / 100;
                                    MaterialActualValue = wm.ActualValue.ToString();
                                    //获取高速等时间计量数据
                                    wm.HighSpeedTime = DateTime.TryParse(wm.StartTime, out DateTime firstStartTime) ? (int)(DateTime.Now - firstStartTime).TotalSeconds : 0;
                                    // HighSpeedTime, set just above, is whole seconds from
                                    // StartTime to now, truncated: a start at 10:00:00.000 read at
                                    // 10:00:42.700 gives 42, and an unparsable StartTime gives 0.
                                    // LowSpeedTime is always 0 here.
                                    wm.LowSpeedTime = 0;
                                    #region 修改配方单的计量数据
                                    try
                                    {
                                        // ChannelNo is the material's Sequence parsed as int, and
                                        // BucketNo and AreaNo are fixed at 0. Barcode carries
                                        // whatever UpdateScanBarcode stored for this material.
                                        var weighingRecord = new WeighingRecordModel()
                                        {
                                            WorkOrderNo = sf.WorkOrderNo,
                                            ScaleNo = scaleGroupParamModel.ScaleType,
                                            StepNo = sf.Section,
                                            Batch = sf.CurrentBatch,
                                            ChannelNo = int.Parse(wm.Sequence.ToString()),
                                            MaterialNo = wm.MaterialNo,
                                            WeighingValue = wm.ActualValue,
                                            BucketNo = 0,
                                            AreaNo = 0,
                                            Barcode = wm.Barcode,
                                            StartTime = wm.StartTime,
                                            HighSpeedTime = wm.HighSpeedTime,
                                            LowSpeedTime = wm.LowSpeedTime,
                                            rubberCheckModel= new AutoScale.Model.AWS.RubberCheckModel(),
                                        };

                                        //添加检版
                                        if (SystemClass.SystemSetting.rubberCheckModel.ContainsKey(wm.MaterialType))
                                        {
                                            // Check options come from the material type's
                                            // rubberCheckModel entry, or are all false for a type
                                            // missing from the dictionary.
                                            var modelChecks = SystemClass.SystemSetting.rubberCheckModel[wm.MaterialType];
                                            weighingRecord.rubberCheckModel.BuckleWeight = modelChecks.BuckleWeight;
                                            weighingRecord.rubberCheckModel.ExpirationDate = modelChecks.ExpirationDate;
                                            weighingRecord.rubberCheckModel.Rescan = modelChecks.Rescan;
                                        }
                                        else
                                        {
                                            weighingRecord.rubberCheckModel.BuckleWeight = false;
                                            weighingRecord.rubberCheckModel.ExpirationDate = false;
                                            weighingRecord.rubberCheckModel.Rescan = false;
                                        }

                                        //缓存库房的计量信息
                                        if (WeighingRecord != null)
                                        {
                                            // Subscribers run synchronously on this thread. An
                                            // exception from one is caught below and only logged,
                                            // so the flow still moves on to the display and the
                                            // next step.
                                            WeighingRecord(scaleGroupParamModel.ScaleType, new List<WeighingRecordModel>() { weighingRecord });
                                        }
                                        //缓存条码采集信息
                                        if (ScaleWeighingRecordBarcode != null)
                                        {
                                            if(SystemClass.SystemSetting.ScanRubberBarcode=="Y")
                                            {
                                                ScaleWeighingRecordBarcode(scaleGroupParamModel.ScaleType, new List<WeighingRecordModel>() { weighingRecord });
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
                                    }
                                    #endregion 修改配方单的计量数据
                                    // Only one display slot is updated, the first whose
                                    // CurrentMatering flag is set; when neither flag is set, the
                                    // display is not updated at all.
                                    if (SystemClass.RealTimeValue.currentRubberNotify.CurrentMatering1)
                                    {
                                        SystemClass.RealTimeValue.currentRubberNotify.ActualValue1 = wm.ActualValue.ToString();
                                    }
                                    else if (SystemClass.RealTimeValue.currentRubberNotify.CurrentMatering2)
                                    {
                                        SystemClass.RealTimeValue.currentRubberNotify.ActualValue2 = wm.ActualValue.ToString();
                                    }
                                }
                                else
                                {
                                    // A section that is active but has no material in Metering is
                                    // moved to Discharge.
                                    sf.meteringState = MeteringStateEnum.Discharge;
                                    IsMetering = "2";
                                }
                                //判断当前是否是最后一个料计量
                                if (sf.listFormulaDetails.Where(wm => wm.materialMeteringState != MaterialMeteringStateEnum.MeteringComplete).Count() == 0)
                                {
                                    // The section is finished once no material is left outside
                                    // MeteringComplete. Three materials all complete gives
                                    // Discharge and "2"; two complete and one still WaitMetering
                                    // gives "1".
                                    sf.meteringState = MeteringStateEnum.Discharge;//当前段完成计量  开始执行排料
                                    IsMetering = "2";
                                }
                                else
                                {
                                    IsMetering = "1";
                                }
                            }
                            else
                            {
                                IsMetering = "2";
                            }
                            // The break only ends the device scan for this address; the outer loop
                            // still checks the remaining returned addresses.
                            break;
                        }
                    }
                }
                arrLog = new ArrayList();
                arrLog.Add("胶磅数据上传成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                if (IsMetering == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改原料的计量状态，开始执行计量过程");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    bool IsRun= RubberMaterialMetering();
                    if (IsRun)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("执行配方下载,下一个料的配方");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                        // Passes "1" and false, so the _Next writers send the next material with
                        // the flag point at 1 again; their confirmation then releases the upload
                        // handshake.
                        DownloadFormula(IsMetering, false);
                    }
                    else 
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("当前段没有原料需要计量，开始执行获取上传讯号OFF");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                        // No material could be started, so the upload handshake is released
                        // directly.
                        H_RubberUpLoadRequest();
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("当前段所有原料全部计量完成");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    //计量完成,用线程去跑，防止卡在计量窗口界面
                    try
                    {
                        // Clears the display list on the UI thread via the thread pool. Failures
                        // while queueing are swallowed without logging.
                        ThreadPool.QueueUserWorkItem(param0 =>
                        {
                            base.Dispatcher.Invoke(new Action(() =>
                            {
                                SystemClass.RealTimeValue.listRubberMaterialNotifys.Clear();
                            }));
                        });
                    }
                    catch (Exception ex)
                    {

                    }
                    // Writes "2" to the MeteringFlag point. Its confirmation releases the upload
                    // handshake, and the OFF completion then raises MeteringComplete because the
                    // section is now in Discharge.
                    MeteringFlag(IsMetering);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }

        }

        /// <summary>
        /// 请求获取上传讯号
        /// </summary>
        private void H_RubberUpLoadRequest()
        {
            // Asks the PLC upload handshake for OFF; when that arrives, RequestActionComplete runs
            // UpLoadOFF. The next-material download, the manual state, the empty section and the
            // section-end flag all finish the upload exchange through this call.
            if (H_RubberUpLoad != null)
            {
                H_RubberUpLoad.GetRequestOFF();
            }
        }
        private void H_RubberUpLoad_RequestActionComplete(object ActionEventArgs)
        {
            UpLoadOFF();
        }


        /// <summary>
        /// 数据上传讯号OFF
        /// </summary>
        private void UpLoadOFF()
        {
            try
            {
                // Writes "0","0" to the same Receive point as UpLoadON and waits about 10 s. The
                // BackgroundWorker retry writes again only if isUpLoadOFF is still false when the
                // worker starts, so a confirmation that arrives late cancels it.
                isUpLoadOFF = false;
                Device device = deviceService.listGroups.Where(g => g.Name == scaleGroupParamModel.UploadWeighings).ToList()
                    .FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                FpUpLoadOFF.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteSignalValue, device.IO_Address, new string[] { "0",  "0" });
                Task MONTask = new Task(() =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isUpLoadOFF)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                        i += 1;
                    }
                });
                try
                {
                    MONTask.Start();
                    MONTask.Wait();
                    MONTask.Dispose();
                }
                finally
                {
                    MONTask.Dispose();
                }
                if (!isUpLoadOFF)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler runWorkerCompletedEventHandler = null;
                    System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                        {
                            if (!isUpLoadOFF) UpLoadOFF();
                        });
                        if (runWorkerCompletedEventHandler == null)
                        {
                            runWorkerCompletedEventHandler = new
                                System.ComponentModel.RunWorkerCompletedEventHandler(delegate (object send, System.ComponentModel.RunWorkerCompletedEventArgs args)
                                {
                                    backgroundWorker.Dispose();
                                });
                        }
                        backgroundWorker.RunWorkerCompleted += runWorkerCompletedEventHandler;
                        backgroundWorker.RunWorkerAsync();
                    }
                    finally
                    {
                        backgroundWorker.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }
        private void FpUpLoadOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                lock (handshakeConfirmLock)
                {
                    // Under handshakeConfirmLock, a confirmation for an OFF write that is already
                    // confirmed returns at once, so the follow-up below runs once per outstanding
                    // write.
                    if (isUpLoadOFF) return;
                    isUpLoadOFF = true;
                }
                arrLog = new ArrayList();
                foreach (var item in pointValue.Keys)
                {
                    arrLog.Add(deviceService.LineNo + "胶磅数据上传  " + item + "  OFF 返回值   " + Function.GetIns().Convert16To10(pointValue[item]));
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                arrLog = new ArrayList();
                arrLog.Add("胶磅数据上传信号 OFF 成功");
                arrLog.Add("胶磅计量完成，数据上传完成，执行磅秤排料判断");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                // The barcode display is cleared at the end of every upload cycle, not only when a
                // section ends.
                RealTimeValue.currentRubberNotify.RubberBarcode = "";

                //当前段计量完成，执行计量完成事件
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                {
                    // Raised only while some section is in Discharge, that is, after the last
                    // material of a section was weighed; after the other materials the OFF write
                    // just ends the exchange.
                    if (MeteringComplete != null)
                    {
                        MeteringComplete(scaleGroupParamModel.ScaleType);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }


        #endregion

        #region 计量旗标启动流程

        /// <summary>
        /// 计量旗标启动
        /// </summary>
        /// <param name="strValue"></param>
        private void MeteringFlag(string strValue)
        {
            try
            {
                // Writes strValue to the MeteringFlag device of the FunctionFlag group with
                // WriteDecimalValue, with the same 10 s wait. The retry runs only if the flag is
                // still unconfirmed when the worker starts.
                isMeteringFlag = false;
                Device device = deviceService.listGroups.Where(g => g.Name == scaleGroupParamModel.FunctionFlag).ToList()
                    .FirstOrDefault().listDevices.Where(t => t.Title == "MeteringFlag").FirstOrDefault();
                FpMeteringFlag.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDecimalValue, device.IO_Address, new string[] { strValue });
                Task MONTask = new Task(() =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isMeteringFlag)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                        i += 1;
                    }
                });
                try
                {
                    MONTask.Start();
                    MONTask.Wait();
                    MONTask.Dispose();
                }
                finally
                {
                    MONTask.Dispose();
                }
                if (!isMeteringFlag)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler runWorkerCompletedEventHandler = null;
                    System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                        {
                            if (!isMeteringFlag) MeteringFlag(strValue);
                        });
                        if (runWorkerCompletedEventHandler == null)
                        {
                            runWorkerCompletedEventHandler = new
                                System.ComponentModel.RunWorkerCompletedEventHandler(delegate (object send, System.ComponentModel.RunWorkerCompletedEventArgs args)
                                {
                                    backgroundWorker.Dispose();
                                });
                        }
                        backgroundWorker.RunWorkerCompleted += runWorkerCompletedEventHandler;
                        backgroundWorker.RunWorkerAsync();
                    }
                    finally
                    {
                        backgroundWorker.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        private void FpMeteringFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                lock (handshakeConfirmLock)
                {
                    // Duplicate confirmations are dropped under handshakeConfirmLock; only the
                    // first one releases the upload handshake.
                    if (isMeteringFlag) return;
                    isMeteringFlag = true;
                }
                arrLog = new ArrayList();
                arrLog.Add("Write 胶磅计量旗标 1(通知PLC下载新的配方或停止) 写入成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                H_RubberUpLoadRequest();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }

        }

        #endregion 计量旗标启动流程

        #region 条码扫描旗标启动

        /// <summary>
        ///  检查是否需要扫描条码
        /// </summary>
        public void ScanBarcodeCheckRun()
        {
            try
            {
                // With scanning on ("Y"), a material already ScanComplete uploads at once.
                // Otherwise it is set to WaitScanning with an empty barcode, and nothing more
                // happens here: the upload resumes only when netBarcode_DataReceived accepts a
                // barcode in that state. With scanning off, the upload always proceeds.
                if (SystemClass.SystemSetting.ScanRubberBarcode == "Y")
                {
                    // Holding scanBarcodeState stops a scan from changing the material's state
                    // between this check and the update. UpLoadON's wait of up to about 10 s runs
                    // with the lock held.
                    lock (scanBarcodeState)
                    {
                        if (GetIsScanBarcode() == BarcodeScanStateEnum.ScanComplete)
                        {
                            UpLoadON();
                        }
                        else
                        {
                            UpdateScanBarcode(BarcodeScanStateEnum.WaitScanning,"");
                        }
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("不需要条码验证，PLC 上传讯号开始ON ");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    UpLoadON();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        /// <summary>
        /// 手动输入条码
        /// </summary>
        /// <param name="data"></param>
        public void ManualBarcode_DataReceived(string data)
        {
            try
            {
                // Sends a typed barcode through the same handling as the serial reader, with a
                // null sender, so it is subject to the same busy gate and state rules.
                netBarcode_DataReceived(null, data);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
          
        }
        private void netBarcode_DataReceived(object sender, string data)
        {
            try
            {
                // Scans are handled only when ScanRubberBarcode is "Y"; otherwise they are ignored
                // without a log line.
                if (SystemClass.SystemSetting.ScanRubberBarcode == "Y")
                {
                    // A scan that arrives while another is being processed is logged and dropped,
                    // not queued.
                    if (!isScanComplete)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("正在扫描验证中...{0}", data));
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.报文, "Barcode");
                        return;
                    }
                    // isScanComplete is set true again on every path that got past this point: the
                    // empty-material return, the end of the lock block, the catch, and the final
                    // assignment.
                    isScanComplete = false;

                    lock (scanBarcodeState)
                    {
                        // GetScanMaterialNo returns a copy holding the active material's
                        // MaterialNo, MaterialType and BarcodeState, or an empty model when no
                        // material is active.
                        var sf = GetScanMaterialNo();
                        if (sf.MaterialNo == null || sf.MaterialNo == "")
                        {
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("当前没有正在计量的料"));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.报文, "Barcode");
                            isScanComplete = true;
                            return;
                        }
                        MaterialBarcodeModel materialBarcodeModel = new MaterialBarcodeModel();
                        // The material's BarcodeState picks the case. NotScanning (still weighing)
                        // validates and records the barcode. WaitScanning (upload waiting) also
                        // starts UpLoadON. ScanComplete rejects the repeat scan.
                        switch (sf.BarcodeState)
                        {
                            case BarcodeScanStateEnum.NotScanning:
                                //条码扫描  如果计量未完成  此时扫到条码先验证并记录
                                materialBarcodeModel.Barcode = data;
                                // The scanned barcode is paired with the active material number
                                // for the database check.
                                materialBarcodeModel.MaterialNo = sf.MaterialNo;
                                materialBarcodeModel.rubberCheckModel = new AutoScale.Model.AWS.RubberCheckModel();
                                // Check options come from the material type's rubberCheckModel
                                // entry, or are all false when the type is missing, and travel
                                // with the barcode to CheckRubberScaleBarcode.
                                if (SystemClass.SystemSetting.rubberCheckModel.ContainsKey(sf.MaterialType))
                                {
                                    var modelChecks = SystemClass.SystemSetting.rubberCheckModel[sf.MaterialType];
                                    materialBarcodeModel.rubberCheckModel.BuckleWeight = modelChecks.BuckleWeight;
                                    materialBarcodeModel.rubberCheckModel.ExpirationDate = modelChecks.ExpirationDate;
                                    materialBarcodeModel.rubberCheckModel.Rescan = modelChecks.Rescan;
                                }
                                else
                                {
                                    materialBarcodeModel.rubberCheckModel.BuckleWeight = false;
                                    materialBarcodeModel.rubberCheckModel.ExpirationDate = false;
                                    materialBarcodeModel.rubberCheckModel.Rescan = false;
                                }

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("计量未完成，条码已扫描成功:{0},原料编号：{1}", data, sf.MaterialNo));
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                // Shortcut for the general barcode. A scan at least as long as
                                // ScanGeneralBarcode that begins with it, ignoring case, is
                                // accepted without a database lookup. Shorter scans skip this test
                                // and go straight to CheckRubberScaleBarcode.
                                if (materialBarcodeModel.Barcode.Length >= SystemClass.SystemSetting.ScanGeneralBarcode.Length)
                                {
                                    if (materialBarcodeModel.Barcode.Substring(0, SystemClass.SystemSetting.ScanGeneralBarcode.Length).ToUpper() == SystemClass.SystemSetting.ScanGeneralBarcode.ToUpper())
                                    {
                                        SystemClass.RealTimeValue.currentRubberNotify.RubberBarcode = data;
                                        // UpdateScanBarcode takes scanBarcodeState again. C# locks
                                        // are re-entrant on the same thread, so this does not
                                        // block.
                                        UpdateScanBarcode(BarcodeScanStateEnum.ScanComplete, data);
                                        // "0" tells the PLC the scan was accepted. The write
                                        // blocks for up to about 10 s, and its confirmation fires
                                        // H_ScanBarcodeStart.
                                        ScanBarcodeFlag("0");
                                        arrLog = new ArrayList();
                                        arrLog.Add("计量未完成，扫描的条码为通用条码,当前料号扫描状态修改为扫描完成");
                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                    }
                                    else
                                    {
                                        // Database check. On a match, UpdateRubberScaleBarcode
                                        // records the barcode, and acceptance follows the check's
                                        // result.
                                        bool blCheckBarcode = bMaterialBarcode.CheckRubberScaleBarcode(materialBarcodeModel);
                                        if (blCheckBarcode)
                                        {
                                            try
                                            {
                                                bool blUpdateBarcode = bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcodeModel);
                                                SystemClass.RealTimeValue.currentRubberNotify.RubberBarcode = data;
                                                UpdateScanBarcode(BarcodeScanStateEnum.ScanComplete, data);
                                                ScanBarcodeFlag("0");
                                                arrLog = new ArrayList();
                                                arrLog.Add("计量未完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                            }
                                            catch (Exception ex)
                                            {
                                                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
                                            }
                                        }
                                        else
                                        {
                                            // On a mismatch BarcodeState stays NotScanning, so the
                                            // operator can scan again. The PLC is sent "1".
                                            arrLog = new ArrayList();
                                            arrLog.Add("计量未完成，扫描的条码为数据库条码,条码不匹配");
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                            //条码不匹配
                                            ScanBarcodeFlag("1");
                                        }
                                    }
                                }
                                else
                                {
                                    // Shorter scans never match the general prefix, so they go
                                    // straight to the database check with the same outcomes.
                                    bool blCheckBarcode = bMaterialBarcode.CheckRubberScaleBarcode(materialBarcodeModel);
                                    if (blCheckBarcode)
                                    {
                                        try
                                        {
                                            bool blUpdateBarcode = bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcodeModel);
                                            SystemClass.RealTimeValue.currentRubberNotify.RubberBarcode = data;
                                            UpdateScanBarcode(BarcodeScanStateEnum.ScanComplete, data);
                                            ScanBarcodeFlag("0");
                                            arrLog = new ArrayList();
                                            arrLog.Add("计量未完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                        }
                                        catch (Exception ex)
                                        {
                                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
                                        }
                                    }
                                    else
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("计量未完成，扫描的条码为数据库条码,条码不匹配");
                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                        //条码不匹配
                                        ScanBarcodeFlag("1");
                                    }
                                }
                                break;
                            // Weighing is finished and the upload is waiting on this scan, as set
                            // by ScanBarcodeCheckRun.
                            case BarcodeScanStateEnum.WaitScanning:
                                //条码扫描  如果称量完成  判断当前料号状态为待扫描状态时，扫到条码后储存到本地，
                                //判断本地储存的条码是否在数据库存在，如存在则修改条码的剩余量，不存在则向PLC发送条码不匹配信号
                                materialBarcodeModel.Barcode = data;
                                materialBarcodeModel.MaterialNo = sf.MaterialNo;
                                materialBarcodeModel.rubberCheckModel = new AutoScale.Model.AWS.RubberCheckModel();
                                if (SystemClass.SystemSetting.rubberCheckModel.ContainsKey(sf.MaterialType))
                                {
                                    var modelChecks = SystemClass.SystemSetting.rubberCheckModel[sf.MaterialType];
                                    materialBarcodeModel.rubberCheckModel.BuckleWeight = modelChecks.BuckleWeight;
                                    materialBarcodeModel.rubberCheckModel.ExpirationDate = modelChecks.ExpirationDate;
                                    materialBarcodeModel.rubberCheckModel.Rescan = modelChecks.Rescan;
                                }
                                else
                                {
                                    materialBarcodeModel.rubberCheckModel.BuckleWeight = false;
                                    materialBarcodeModel.rubberCheckModel.ExpirationDate = false;
                                    materialBarcodeModel.rubberCheckModel.Rescan = false;
                                }
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("计量完成，条码已扫描成功:{0},原料编号：{1}", data, sf.MaterialNo));
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                // Same validation as the NotScanning case; an accepted scan also
                                // releases the waiting upload.
                                if (materialBarcodeModel.Barcode.Length >= SystemClass.SystemSetting.ScanGeneralBarcode.Length)
                                {
                                    if (materialBarcodeModel.Barcode.Substring(0, SystemClass.SystemSetting.ScanGeneralBarcode.Length).ToUpper() == SystemClass.SystemSetting.ScanGeneralBarcode.ToUpper())
                                    {
                                        SystemClass.RealTimeValue.currentRubberNotify.RubberBarcode = data;
                                        UpdateScanBarcode(BarcodeScanStateEnum.ScanComplete, data);
                                        // UpLoadON runs before ScanBarcodeFlag("0"). The upload
                                        // write and its wait therefore finish before the PLC is
                                        // told the scan was accepted, all while scanBarcodeState
                                        // is held.
                                        UpLoadON();
                                        ScanBarcodeFlag("0");
                                        arrLog = new ArrayList();
                                        arrLog.Add("计量完成，扫描的条码为通用条码,当前料号扫描状态修改为扫描完成");
                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                    }
                                    else
                                    {
                                        // On a mismatch the state stays WaitScanning and the
                                        // upload keeps waiting until a matching barcode arrives.
                                        bool blCheckBarcode = bMaterialBarcode.CheckRubberScaleBarcode(materialBarcodeModel);
                                        if (blCheckBarcode)
                                        {
                                            try
                                            {
                                                bool blUpdateBarcode = bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcodeModel);
                                                //扫到条码验证通过后，向PLC发送上传条码讯号，开始执行获取重量讯号
                                                SystemClass.RealTimeValue.currentRubberNotify.RubberBarcode = data;
                                                UpdateScanBarcode(BarcodeScanStateEnum.ScanComplete, data);
                                                UpLoadON();
                                                ScanBarcodeFlag("0");
                                                arrLog = new ArrayList();
                                                arrLog.Add("计量完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                            }
                                            catch (Exception ex)
                                            {
                                                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
                                            }
                                        }
                                        else
                                        {
                                            arrLog = new ArrayList();
                                            arrLog.Add("计量完成，扫描的条码为数据库条码,条码不匹配");
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                            //条码不匹配
                                            ScanBarcodeFlag("1");
                                        }
                                    }
                                }
                                else
                                {
                                    bool blCheckBarcode = bMaterialBarcode.CheckRubberScaleBarcode(materialBarcodeModel);
                                    if (blCheckBarcode)
                                    {
                                        try
                                        {
                                            bool blUpdateBarcode = bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcodeModel);
                                            //扫到条码验证通过后，向PLC发送上传条码讯号，开始执行获取重量讯号
                                            SystemClass.RealTimeValue.currentRubberNotify.RubberBarcode = data;
                                            UpdateScanBarcode(BarcodeScanStateEnum.ScanComplete, data);
                                            UpLoadON();
                                            ScanBarcodeFlag("0");
                                            arrLog = new ArrayList();
                                            arrLog.Add("计量完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                        }
                                        catch (Exception ex)
                                        {
                                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
                                        }
                                    }
                                    else
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("计量完成，扫描的条码为数据库条码,条码不匹配");
                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                        //条码不匹配
                                        ScanBarcodeFlag("1");
                                    }
                                }


                                break;
                            // A repeat scan for a material already ScanComplete changes nothing in
                            // the work order; the PLC only gets "1".
                            case BarcodeScanStateEnum.ScanComplete:
                                //条码扫描  如果称量完成 当前物料扫描完成 则扫到的条码不往下执行
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("计量完成，条码已扫描成功:{0},原料编号：{1}", data, sf.MaterialNo));
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                ScanBarcodeFlag("1");
                                arrLog = new ArrayList();
                                arrLog.Add("该原料已扫描完成");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, "Barcode");
                                break;
                            default:
                                break;
                        }

                    }

                    isScanComplete = true;
                }
                else
                {
                    // Scanning is off: the return skips the final assignment, and isScanComplete
                    // was never changed on this path.
                    return;
                }
            }
            catch (Exception ex)
            {
                // Reset in the catch as well, so an exception cannot leave later scans blocked by
                // the busy gate.
                isScanComplete = true;
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }

            isScanComplete = true;
        }

        /// <summary>
        /// 扫描条码旗标
        /// </summary>
        /// <param name="strValue"></param>
        private void ScanBarcodeFlag(string strValue)
        {
            try
            {
                // Writes strValue to the ScanBarcodeFlag device of the FunctionFlag group with the
                // same 10 s wait. On timeout it writes again unconditionally on a
                // BackgroundWorker. Callers hold scanBarcodeState, so the lock stays held through
                // the wait.
                isScanBarcodeFlag = false;
                Device device = deviceService.listGroups.Where(g => g.Name == scaleGroupParamModel.FunctionFlag).ToList()
                    .FirstOrDefault().listDevices.Where(t => t.Title == "ScanBarcodeFlag").FirstOrDefault();
                FpScanBarcodeFlag.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDecimalValue, device.IO_Address, new string[] { strValue });
                Task MONTask = new Task(() =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isScanBarcodeFlag)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                        i += 1;
                    }
                });
                try
                {
                    MONTask.Start();
                    MONTask.Wait();
                    MONTask.Dispose();
                }
                finally
                {
                    MONTask.Dispose();
                }
                if (!isScanBarcodeFlag)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler runWorkerCompletedEventHandler = null;
                    System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                        {
                            ScanBarcodeFlag(strValue);
                        });
                        if (runWorkerCompletedEventHandler == null)
                        {
                            runWorkerCompletedEventHandler = new
                                System.ComponentModel.RunWorkerCompletedEventHandler(delegate (object send, System.ComponentModel.RunWorkerCompletedEventArgs args)
                                {
                                    backgroundWorker.Dispose();
                                });
                        }
                        backgroundWorker.RunWorkerCompleted += runWorkerCompletedEventHandler;
                        backgroundWorker.RunWorkerAsync();
                    }
                    finally
                    {
                        backgroundWorker.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }
        private void FpScanBarcodeFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Every confirmed flag write, for accepted and rejected barcodes alike, goes on to
                // fire the ScanBarcodeStart handshake.
                isScanBarcodeFlag = true;
                arrLog = new ArrayList();
                arrLog.Add("Write 扫描旗标写入完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                ScanBarcodeRunAction();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        public void ScanBarcodeRunAction()
        {
            try
            {
                // Fires the PC-side ScanBarcodeStart handshake. It is public, and its completion
                // only logs.
                if (H_ScanBarcodeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("扫描发送启动");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    H_ScanBarcodeStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        private void H_ScanBarcodeStart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Logs only; no further step follows in this class.
                arrLog = new ArrayList();
                arrLog.Add("扫描发送完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        private FormulaDetailModel GetScanMaterialNo()
        {
            // A new model is returned rather than the live detail, so the caller reads a snapshot.
            // MaterialNo stays unset when no section or material is active, which
            // netBarcode_DataReceived treats as nothing to scan.
            FormulaDetailModel formulaDetail = new FormulaDetailModel();
            try
            {
                //判断当前扫描的条码是属于哪个段的
                var sf = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).FirstOrDefault();
                if (sf != null)
                {
                    var wm = sf.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringStateEnum.Metering).FirstOrDefault();
                    if (wm != null)
                    {
                        formulaDetail.MaterialNo = wm.MaterialNo;
                        formulaDetail.MaterialType = wm.MaterialType;
                        formulaDetail.BarcodeState = wm.BarcodeState;
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
            return formulaDetail;
        }

        /// <summary>
        /// 获取当前料号的条码扫描状态
        /// </summary>
        /// <returns>正在计量的料号的条码扫描状态</returns>
        private BarcodeScanStateEnum GetIsScanBarcode()
        {
            try
            {
                // Returns ScanComplete when no section or material is active, and also after an
                // exception. ScanBarcodeCheckRun then uploads straight away instead of waiting for
                // a scan.
                var sf = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).FirstOrDefault();
                if (sf != null)
                {
                    var wm = sf.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringStateEnum.Metering).FirstOrDefault();
                    if (wm != null)
                    {
                        return wm.BarcodeState;
                    }
                    return BarcodeScanStateEnum.ScanComplete;
                }
                return BarcodeScanStateEnum.ScanComplete;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
                return BarcodeScanStateEnum.ScanComplete;
            }
        }

        /// <summary>
        /// 更新当前料号扫描状态
        /// </summary>
        /// <param name="barcodeState"></param>
        /// <param name="Barcode"></param>
        private void UpdateScanBarcode(BarcodeScanStateEnum barcodeState,string Barcode)
        {
            try
            {
                // Writes the state and barcode onto the live active material; nothing changes when
                // no material is active. ScanBarcodeCheckRun calls this with "", which clears any
                // stored barcode when waiting begins.
                lock (scanBarcodeState)
                {
                    var sf = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).FirstOrDefault();
                    if (sf != null)
                    {
                        var wm = sf.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringStateEnum.Metering).FirstOrDefault();
                        if (wm != null)
                        {
                            wm.BarcodeState = barcodeState;
                            wm.Barcode = Barcode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }

        }
        /// <summary>
        /// Static, so a single lock object is shared by every RubberScales instance, and barcode
        /// handling on different scales runs one at a time.
        /// </summary>
        private static object scanBarcodeState = new object();

        #endregion

        #region 排料启动流程

        /// <summary>
        /// 排料启动
        /// </summary>
        public void DischargeRun()
        {
            try
            {
                // Starts a BackgroundWorker that polls every 500 ms. It fires H_DischargeStart
                // once RubberLaser in currentRubberNotify is true, and stops without firing once
                // isRubberDischarge becomes true, which Dispose sets. The call itself returns at
                // once.
                isRubberDischarge = false;
                arrLog = new ArrayList();
                arrLog.Add("胶磅排料讯号开始执行");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                System.ComponentModel.RunWorkerCompletedEventHandler runWorkerCompletedEventHandler = null;
                System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                try
                {
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(delegate (object send, System.ComponentModel.DoWorkEventArgs args)
                    {
                        while (true){
                            if(isRubberDischarge) break;
                            //当PLC上投光感感应到托盘在输送带上的时候，可以执行排料
                            if (RealTimeValue.currentRubberNotify.RubberLaser)
                            {
                                // Without a conveyor (RubberConveyorExist false),
                                // isMiddleDischarge is set here; with a conveyor,
                                // MiddleDischargeRun sets it.
                                if (!AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.RubberConveyorExist)
                                    SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                                // Fired once per DischargeRun call; the loop exits right after, so
                                // no second discharge fires from the same worker.
                                H_DischargeStart.DeviceAction();
                                break;
                            }
                            //500毫秒检测PLC投光状态
                            Thread.Sleep(500);
                        }
                    });
                    if (runWorkerCompletedEventHandler == null)
                    {
                        runWorkerCompletedEventHandler = new
                            System.ComponentModel.RunWorkerCompletedEventHandler(delegate (object send, System.ComponentModel.RunWorkerCompletedEventArgs args)
                            {
                                backgroundWorker.Dispose();
                            });
                    }
                    backgroundWorker.RunWorkerCompleted += runWorkerCompletedEventHandler;
                    backgroundWorker.RunWorkerAsync();
                }
                finally
                {
                    backgroundWorker.Dispose();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        private void H_DischargeStart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // 清空计量当前料
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Clears the display and calls DisposeList through BeginInvoke; the UI work is
                    // queued, and this handler does not wait for it.
                    SystemClass.RealTimeValue.listRubberMaterialNotifys.Clear();

                    SystemClass.RealTimeValue.currentRubberNotify.DisposeList();
                }));
                // The last section in Discharge moves on to MiddleDischarge, completing the order
                // DownloadFormula, Metering, Discharge, MiddleDischarge that this class applies to
                // a section.
                var sf = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).LastOrDefault();
                if (sf != null)
                {
                    sf.meteringState = MeteringStateEnum.MiddleDischarge;
                    //将排料状态置为中间桶排料
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("胶料秤排料到胶料输送带"));
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("无胶料可排"));
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                }
                arrLog = new ArrayList();
                arrLog.Add(string.Format("胶磅排料讯号执行完成"));
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                // DischargeComplete is raised even when no section was in Discharge.
                if (DischargeComplete != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("执行排料完成事件");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    DischargeComplete(scaleGroupParamModel.ScaleType);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }


        /// <summary>
        /// 中间桶排料触发
        /// </summary>
        public void MiddleDischargeRun()
        {
            try
            {
                // Same polling pattern as DischargeRun, watching DeliverRubberLaser every 500 ms
                // and stopping once isRubberMiddleDischarge becomes true.
                isRubberMiddleDischarge = false;
                arrLog = new ArrayList();
                arrLog.Add("胶磅中间桶排料启动");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                System.ComponentModel.RunWorkerCompletedEventHandler runWorkerCompletedEventHandler = null;
                System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                try
                {
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(delegate (object send, System.ComponentModel.DoWorkEventArgs args)
                    {
                        while (true)
                        {
                            if (isRubberMiddleDischarge) break;
                            //当PLC上投光感感应到中间桶满料时，可以执行传输带排料
                            if (RealTimeValue.currentRubberNotify.DeliverRubberLaser)
                            {
                                // isMiddleDischarge is set before the handshake fires; the
                                // manual-switch handler clears it.
                                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                                H_MiddleDischargeStart.DeviceAction();
                                break;
                            }
                            //500毫秒检测PLC投光状态
                            Thread.Sleep(500);
                        }
                    });
                    if (runWorkerCompletedEventHandler == null)
                    {
                        runWorkerCompletedEventHandler = new
                            System.ComponentModel.RunWorkerCompletedEventHandler(delegate (object send, System.ComponentModel.RunWorkerCompletedEventArgs args)
                            {
                                backgroundWorker.Dispose();
                            });
                    }
                    backgroundWorker.RunWorkerCompleted += runWorkerCompletedEventHandler;
                    backgroundWorker.RunWorkerAsync();
                }
                finally
                {
                    backgroundWorker.Dispose();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        private void H_MiddleDischargeStart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Logs and raises MiddleDischargeComplete; no work-order state changes here.
                arrLog = new ArrayList();
                arrLog.Add("胶磅中间桶排料完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);

                if (MiddleDischargeComplete != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("执行中间桶排料完成事件");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    MiddleDischargeComplete(scaleGroupParamModel.ScaleType);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }
        #endregion 排料启动流程

        #region 胶料秤叫料启动

        private void H_RubberCall_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Both sides of the PLC call handshake are ON, so the PC answers with its own ON
                // write.
                arrLog = new ArrayList();
                arrLog.Add("胶料胶料讯号PLC 信号同时ON");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                arrLog = new ArrayList();
                arrLog.Add("PC 交握讯号开始ON");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                RubberCallON();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }

        }

        /// <summary>
        /// 胶料秤叫料讯号ON
        /// </summary>
        private void RubberCallON()
        {
            try
            {
                // Writes "1","1" to the Receive point of the fixed "CallRubber" group. The wait is
                // shorter than the others: 50 polls of 100 ms, about 5 s. On timeout it writes
                // again unconditionally on a BackgroundWorker.
                isRubberCallON = false;
                Device device = deviceService.listGroups.Where(g => g.Name == "CallRubber").ToList()
                    .FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                FpRubberCallON.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteSignalValue, device.IO_Address, new string[] { "1",  "1" });
                Task MONTask = new Task(() =>
                {
                    int i = 0;
                    while (i * 100 < 5000)
                    {
                        if (isRubberCallON)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                        i += 1;
                    }
                });
                try
                {
                    MONTask.Start();
                    MONTask.Wait();
                    MONTask.Dispose();
                }
                finally
                {
                    MONTask.Dispose();
                }
                if (!isRubberCallON)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler runWorkerCompletedEventHandler = null;
                    System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                        {
                            RubberCallON();
                        });
                        if (runWorkerCompletedEventHandler == null)
                        {
                            runWorkerCompletedEventHandler = new
                                System.ComponentModel.RunWorkerCompletedEventHandler(delegate (object send, System.ComponentModel.RunWorkerCompletedEventArgs args)
                                {
                                    backgroundWorker.Dispose();
                                });
                        }
                        backgroundWorker.RunWorkerCompleted += runWorkerCompletedEventHandler;
                        backgroundWorker.RunWorkerAsync();
                    }
                    finally
                    {
                        backgroundWorker.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        private void FpRubberCallON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // The confirmation asks the PLC for OFF and raises CallComplete at once, before
                // the OFF leg has finished.
                isRubberCallON = true;
                arrLog = new ArrayList();
                arrLog.Add("PC 交握讯号 ON 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                arrLog = new ArrayList();
                arrLog.Add("开始获取PLC交握OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                H_RubberCall_Request();
                if (CallComplete != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("执行胶料秤叫料完成事件");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    CallComplete(scaleGroupParamModel.ScaleType);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }

        }

        /// <summary>
        /// 获取PLC交握讯号
        /// </summary>
        private void H_RubberCall_Request()
        {
            try
            {
                // GetRequestOFF arms the handshake; H_RubberCall_RequestActionComplete runs when
                // the PLC drops its side.
                if (H_RubberCall != null)
                {
                    H_RubberCall.GetRequestOFF();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        private void H_RubberCall_RequestActionComplete(object ActionEventArgs)
        {
            try
            {
                // The PLC has released the call, so the PC drops its ON signal.
                arrLog = new ArrayList();
                arrLog.Add("获取PLC交握OFF 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                arrLog = new ArrayList();
                arrLog.Add("PC 交握讯号 OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                RubberCallOFF();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }

        }

        /// <summary>
        /// 胶料秤叫料讯号OFF
        /// </summary>
        private void RubberCallOFF()
        {
            try
            {
                // Writes "0","0" to the same Receive point, with the same 5 s wait and
                // unconditional retry as RubberCallON.
                isRubberCallOFF = false;
                Device device = deviceService.listGroups.Where(g => g.Name == "CallRubber").ToList()
                    .FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                FpRubberCallOFF.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteSignalValue, device.IO_Address, new string[] { "0",  "0" });
                Task MONTask = new Task(() =>
                {
                    int i = 0;
                    while (i * 100 < 5000)
                    {
                        if (isRubberCallOFF)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                        i += 1;
                    }
                });
                try
                {
                    MONTask.Start();
                    MONTask.Wait();
                    MONTask.Dispose();
                }
                finally
                {
                    MONTask.Dispose();
                }
                if (!isRubberCallOFF)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler runWorkerCompletedEventHandler = null;
                    System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                    try
                    {
                        backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((object send, System.ComponentModel.DoWorkEventArgs args) =>
                        {
                            RubberCallOFF();
                        });
                        if (runWorkerCompletedEventHandler == null)
                        {
                            runWorkerCompletedEventHandler = new
                                System.ComponentModel.RunWorkerCompletedEventHandler(delegate (object send, System.ComponentModel.RunWorkerCompletedEventArgs args)
                                {
                                    backgroundWorker.Dispose();
                                });
                        }
                        backgroundWorker.RunWorkerCompleted += runWorkerCompletedEventHandler;
                        backgroundWorker.RunWorkerAsync();
                    }
                    finally
                    {
                        backgroundWorker.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

        private void FpRubberCallOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 交握讯号 OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                // Only sets the flag, which ends the call exchange; no event is raised for the OFF
                // leg.
                isRubberCallOFF = true;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }

        }

        #endregion

        #region 胶料复位
        /// <summary>
        /// 胶料复位
        /// </summary>
        private void RRubberResetRun()
        {
            try
            {
                // Calls Dispose on MDRRubberReset and then WriteMixedValue on the same instance,
                // which sends the zero payload built in the constructor to the RubberReset points.
                if (MDRRubberReset != null)
                {
                    MDRRubberReset.Dispose();
                    MDRRubberReset.WriteMixedValue();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }
        /// <summary>
        /// Empty handler: completion of the reset write starts no further step.
        /// </summary>
        private void MDRRubberReset_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {

        }
        #endregion

        #region 胶料磅手自动信号启动
        /// <summary>
        /// 胶磅手动信号确认
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void rubberManual_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Acts only on "1". It turns auto mode off, clears isMiddleDischarge and the
                // display list, runs this class's Dispose to end every pending wait and dispose
                // the handshakes, writes the reset zeros, and raises ManualComplete. Dispose runs
                // before RRubberResetRun, so the reset write goes out after the handshakes are
                // disposed.
                if (ActionEventArgs.ToString() == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add("手动信号 ON");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    RealTimeValue.autoRubberNotify.AutoModel = false;
                    // 将胶料当前中间桶状态 解除
                    SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = false;
                    // 清空计量当前料
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SystemClass.RealTimeValue.listRubberMaterialNotifys.Clear();                      
                    }));
                    Dispose();
                    RRubberResetRun();
                    
                    if (ManualComplete != null)
                    {
                        ManualComplete(scaleGroupParamModel.ScaleType);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }
        /// <summary>
        /// 胶料磅自动信号确认
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void rubberAuto_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Acts only on "1". AutoModel is set every time, but AutoComplete is raised only
                // while runningState is RUNNING.
                if (ActionEventArgs.ToString() == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add("自动信号 ON");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.运行, scaleGroupParamModel.ScaleType);
                    RealTimeValue.autoRubberNotify.AutoModel = true;
                    if (RealTimeValue.runningState == RunningState.RUNNING)
                    {
                        if (AutoComplete != null)
                        {
                            AutoComplete(scaleGroupParamModel.ScaleType);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }


        #endregion
        /// <summary>
        /// 将计量员正在使用的料号解除
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Halts the flow rather than releasing the control. Every wait flag is set true,
                // so pending wait loops end, retries that check their flag do not start, and both
                // discharge loops exit.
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
                // The handshakes and MDRRubberReset are disposed after the flags are set, so no
                // wait is still blocked on them when they go.
                H_DischargeStart.Dispose();
                H_MeteringStart.Dispose();
                H_MiddleDischargeStart.Dispose();
                H_RubberCall.Dispose();
                H_RubberUpLoad.Dispose();
                MDRRubberReset.Dispose();
                // The display list is cleared through BeginInvoke, so Dispose does not wait for
                // the UI thread.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SystemClass.RealTimeValue.listRubberMaterialNotifys.Clear();
                }));
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.错误);
            }
        }

    }

}
