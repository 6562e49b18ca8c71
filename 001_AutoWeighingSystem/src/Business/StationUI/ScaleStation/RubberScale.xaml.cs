/*
 * Drives one rubber scale station through a chain of PLC handshakes: the current material's
 * formula is written to PLC registers, metering is started, the measured weight is read back and
 * recorded, and then the next material or the discharge stage follows. Each step clears a busy
 * flag, issues an asynchronous write or read, and blocks for up to about ten seconds polling that
 * flag. The matching completion handler sets the flag and calls the next step, while a timeout
 * reruns the step on a BackgroundWorker. Section and material states in
 * listRubberSectionFormulaModels are the shared record of progress, and the owner is told about
 * discharge, clearing and weighing results through events.
 */
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common.Device;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.PropertyUI;
using DeviceService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace AutoWeighingSystem.Business.StationUI.ScaleStation
{
    /// <summary>
    /// RubberScale.xaml 的交互逻辑
    /// </summary>
    public partial class RubberScale : UserControl, IDisposable
    {
        /// <summary>
        /// Source of the connection settings (IP, a Port string that each step parses with
        /// int.Parse, and StationNo) and of listGroups. listGroups holds the named groups of PLC
        /// devices, and every step looks up its device by group Name and device Title.
        /// </summary>
        AutoWeighingSystem.Business.Common.SystemClass.DeviceService deviceService;

        #region 参数设定
        /// <summary>
        /// Station configuration. Its string members name a group or device title that is looked up
        /// in listGroups, so a name that matches nothing makes FirstOrDefault return null. The
        /// dereference that follows then throws, and the surrounding catch logs it.
        /// </summary>
        DeviceParam deviceParam = null;
        WorkOrder CurrentWorkOrder = new WorkOrder();
        /// <summary>
        /// Sections of the current batch, each with a rubberMeteringState. The first section in
        /// Metering state is the one being weighed, and inside it the first detail in Metering
        /// state is the current material. The field holds the caller's list reference, so state
        /// changes and removals made here are visible to the owner.
        /// </summary>
        List<SectionFormula> listRubberSectionFormulaModels = new List<SectionFormula>();
        B_MaterialBarcode bMaterialBarcode = new B_MaterialBarcode();
        B_WeighingRecord bWeighingRecord = new B_WeighingRecord();


        /// <summary>
        /// Watches the download signal and download handshake addresses together. Its handler only
        /// logs what it sees and starts no step.
        /// </summary>
        ReadMoreMonitor RMMDownload;
        FatekProtocol FpDownloadON;
        FatekProtocol FpDownloadFpMeteringFlag;
        /// <summary>
        /// The five writers without the _Next suffix serve the first material of a metering run
        /// (DownloadFormula with isRunOrEnd true). They share one completion handler, which starts
        /// metering once every register has been acknowledged.
        /// </summary>
        FatekProtocol FpDownloadSetValue;
        FatekProtocol FpDownloadDrop;
        FatekProtocol FpDownloadOverproofUp;
        FatekProtocol FpDownloadOverproofDown;
        FatekProtocol FpDownloadOFF;
        /// <summary>
        /// One entry per register written by the latest DownloadFormula call, switched to
        /// isSetComplete by the completion handlers. The list is also used as the lock object, so
        /// clearing, filling and checking it do not overlap between threads.
        /// </summary>
        List<FormulaSetComplete> listFormula;

        AutoWeighingSystem.Business.Common.SystemClass.Device DownloadDevice;
        ReceiveNotify RNDownloadDevice;

        /// <summary>
        /// Same registers as above, used when a following material is downloaded right after a
        /// weighing (isRunOrEnd false). Their shared handler closes the upload handshake instead of
        /// starting metering.
        /// </summary>
        FatekProtocol FpDownloadFpMeteringFlag_Next;
        FatekProtocol FpDownloadSetValue_Next;
        FatekProtocol FpDownloadDrop_Next;
        FatekProtocol FpDownloadOverproofUp_Next;
        FatekProtocol FpDownloadOverproofDown_Next;

        /// <summary>
        /// Separate writers for the same metering-flag register. The normal end of a section
        /// (MeteringFlag) and the reset path (MeteringResetFlag) each get their own completion
        /// handler and so continue along their own chain.
        /// </summary>
        FatekProtocol FpMeteringFlag;
        FatekProtocol FpMeteringResetFlag;

        /// <summary>
        /// Watches the upload signal and upload handshake. When both report "1", the weighing
        /// upload chain begins through ScanBarcodeCheckRun.
        /// </summary>
        ReadMoreMonitor RMMUpLoad;

        FatekProtocol FpUpLoadON;
        FatekProtocol FpUpLoad;
        FatekProtocol FpUpLoadOFF;
        AutoWeighingSystem.Business.Common.SystemClass.Device UpLoadDevice;
        ReceiveNotify RNUpLoadDevice;

        /// <summary>
        /// Writers and handshake notifier for the reset path. They use the same INUpLoad and
        /// UpLoadComplete addresses and the same handshake title as the normal upload, but their
        /// completions go to the reset handlers.
        /// </summary>
        FatekProtocol FpUpLoadResetON;
        FatekProtocol FpUpLoadResetOFF;
        AutoWeighingSystem.Business.Common.SystemClass.Device UpLoadResetDevice;
        ReceiveNotify RNUpLoadResetDevice;

        Business.Common.SystemClass.Group MeteringStartGroup;
        MasterNotify MNMeteringStart;

        Business.Common.SystemClass.Group DischargeStartGroup;
        MasterNotify MNDischargeStart;

        Business.Common.SystemClass.Group MiddleDischargeStartGroup;
        MasterNotify MNMiddleDischargeStart;

        /// <summary>
        /// Writes "0" to every device of the RubberReset group in one call. The values are prepared
        /// in the constructor and written by RRubberResetRun.
        /// </summary>
        MoreDeviceWrite MDRRubberReset;

        AutoWeighingSystem.Business.Common.SystemClass.Device DischargeLaserDevice;
        ReceiveNotify RNDischargeLaserDevice;

        AutoWeighingSystem.Business.Common.SystemClass.Device MiddleDischargeLaserDevice;
        ReceiveNotify RNMiddleDischargeLaserDevice;

        /// <summary>
        /// Single-address monitors for the PLC auto and manual mode bits.
        /// </summary>
        ReadMonitor RMPLCManual;
        ReadMonitor RMPLCAuto;

        /// <summary>
        /// Completion flags for the step handshakes: false while a step waits for its write or read
        /// to be acknowledged, true otherwise. They start true, and Dispose sets them all back to
        /// true, which ends any running wait loop without starting a retry.
        /// </summary>
        private bool isAutoManual = true;
        private bool isDownloadON = true;
        private bool isDownload = true;
        private bool isDownloadOFF = true;
        private bool isUpLoadON = true;
        private bool isWeighingComplete = true;
        private bool isUpLoadOFF = true;
        private bool isGetRubberScaleValue = true;
        private bool isUpLoadResetON = true;
        private bool isUpLoadResetOFF = true;
        private bool isMeteringFlag = true;
        /// <summary>
        /// Guards the check-and-set of isUpLoadOFF and isMeteringFlag in their completion handlers.
        /// When retries have sent the same write more than once, only the first acknowledgement
        /// carries the chain forward.
        /// </summary>
        private readonly object handshakeConfirmLock = new object();
        private bool isMeteringResetFlag = true;

        FatekProtocol FpAutoManual;

        #region 扫描条码

        /// <summary>
        /// Material number of the material that can take a barcode. An empty value makes
        /// netBarcode_DataReceived ignore scanner input. It is set by RubberMaterialMetering and
        /// cleared after a stored scan or a zero scale reading.
        /// </summary>
        string MaterialNo = "";

        Business.Common.SystemClass.Group ScanBarcodeStartGroup;
        MasterNotify MNScanBarcodeStart; //扫描启动信号

        FatekProtocol FpScanBarcodeFlag;//扫描取料号旗标
        /// <summary>
        /// Serial barcode reader. It stays null when the configured port string does not split into
        /// exactly five parts or fails to parse.
        /// </summary>
        NetRs232 netBarcode;//扫描枪

        private bool isScanBarcodeFlag = true;

        /// <summary>
        /// Scratch list of log lines, replaced before each log write and shared by every handler in
        /// the class.
        /// </summary>
        ArrayList arrLog;

        #endregion

        #region 事件委托
        /// <summary>
        /// 排料完成
        /// </summary>
        public event DischargeCompleteEventArgs DischargeComplete;
        public delegate void DischargeCompleteEventArgs();


        /// <summary>
        /// 排料检查
        /// </summary>
        public event DischargeCheckEventArgs DischargeCheck;
        public delegate void DischargeCheckEventArgs();


        /// <summary>
        /// 清空胶料
        /// </summary>
        public event RubberClearEventArgs RubberClear;
        public delegate void RubberClearEventArgs();


        /// <summary>
        /// 中间桶排料启动
        /// </summary>
        public event MiddleDischargeStartEventArgs MiddleDischargeStart;
        public delegate void MiddleDischargeStartEventArgs(string ScaleType);


        /// <summary>
        /// 中间桶排料完成
        /// </summary>
        public event MiddleDischargeCompleteEventArgs MiddleDischargeComplete;
        public delegate void MiddleDischargeCompleteEventArgs(string ScaleType);


        /// <summary>
        /// 称量信息
        /// </summary>
        public event WeighingRecordEventArgs ScaleWeighingRecord;
        /// <summary>
        /// In this class the event is raised only with a one-element list, holding the record just
        /// built from a weighing.
        /// </summary>
        public delegate void WeighingRecordEventArgs(List<WeighingRecordModel> listWeighingRecordModels);

        /// <summary>
        /// 称量信息
        /// </summary>
        public event WeighingRecordBarcodeEventArgs ScaleWeighingRecordBarcode;
        public delegate void WeighingRecordBarcodeEventArgs(WeighingRecordModel weighingRecordModel);


        /// <summary>
        /// 更新胶料清单
        /// </summary>
        public event UpdateRubberListEventArgs UpdateRubberList;
        public delegate void UpdateRubberListEventArgs();
        #endregion
        #endregion

        /// <summary>
        /// Builds only the XAML content and leaves every device field null. deviceService is null
        /// too, so any step started on such an instance throws into its own catch.
        /// </summary>
        public RubberScale()
        {
            InitializeComponent();
        }

        #region 胶磅界面 构造逻辑
        /// <summary>
        /// Wires each protocol object, monitor and notifier to its completion handler. No PLC write
        /// is issued here; the barcode port is opened. The whole body sits in one try, so an
        /// exception (for example a missing group name, where FirstOrDefault returns null) is
        /// logged. Every field assigned after that point is left null, and the null checks in the
        /// Run methods then skip those steps.
        /// </summary>
        public RubberScale(DeviceParam deviceParam, AutoWeighingSystem.Business.Common.SystemClass.DeviceService deviceService, WorkOrder CurrentWorkOrder, List<SectionFormula> listRubberSectionFormulaModels)
        {
            try
            {
                InitializeComponent();

                this.deviceService = deviceService;
                this.deviceParam = deviceParam;
                this.CurrentWorkOrder = CurrentWorkOrder;
                this.listRubberSectionFormulaModels = listRubberSectionFormulaModels;

                #region 配方下载
                //配方读取旗标
                RMMDownload = new ReadMoreMonitor(deviceParam.StationName, new string[] { deviceParam.DownloadSignal, deviceParam.DownloadHandshake });
                RMMDownload.DeviceChange += RMMDownload_DeviceChange;
                //配方读取 On
                FpDownloadON = new FatekProtocol();
                FpDownloadON.WriteMixedDataComplete += FpDownloadON_WriteMixedDataComplete;
                //配方读取 Off
                FpDownloadOFF = new FatekProtocol();
                FpDownloadOFF.WriteMixedDataComplete += FpDownloadOFF_WriteSeriesDataComplete;
                ////配方写入 设定值
                FpDownloadSetValue = new FatekProtocol();
                // The four value writers and the flag writer share one handler, which tells their
                // acknowledgements apart by the register address returned as the key.
                FpDownloadSetValue.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
                //配方写入 下料
                FpDownloadDrop = new FatekProtocol();
                FpDownloadDrop.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
                //配方写入 超磅上限
                FpDownloadOverproofUp = new FatekProtocol();
                FpDownloadOverproofUp.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
                //配方写入 超磅下限
                FpDownloadOverproofDown = new FatekProtocol();
                FpDownloadOverproofDown.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
                //配方写入 配方旗标
                FpDownloadFpMeteringFlag = new FatekProtocol();
                FpDownloadFpMeteringFlag.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
                listFormula = new List<FormulaSetComplete>();

                ////配方写入 设定值
                FpDownloadSetValue_Next = new FatekProtocol();
                FpDownloadSetValue_Next.WriteSeriesDataComplete += FpDownload_Next_WriteSeriesDataComplete;
                //配方写入 下料
                FpDownloadDrop_Next = new FatekProtocol();
                FpDownloadDrop_Next.WriteSeriesDataComplete += FpDownload_Next_WriteSeriesDataComplete;
                //配方写入 超磅上限
                FpDownloadOverproofUp_Next = new FatekProtocol();
                FpDownloadOverproofUp_Next.WriteSeriesDataComplete += FpDownload_Next_WriteSeriesDataComplete;
                //配方写入 超磅下限
                FpDownloadOverproofDown_Next = new FatekProtocol();
                FpDownloadOverproofDown_Next.WriteSeriesDataComplete += FpDownload_Next_WriteSeriesDataComplete;
                //配方写入 配方旗标
                FpDownloadFpMeteringFlag_Next = new FatekProtocol();
                FpDownloadFpMeteringFlag_Next.WriteSeriesDataComplete += FpDownload_Next_WriteSeriesDataComplete;


                // Finds the handshake device by title inside the Interaction group; the same
                // lookup shape is used for every handshake and laser device below. The download
                // and upload notifiers pass "0" as the last ReceiveNotify argument, and the laser
                // notifiers pass "1".
                DownloadDevice = deviceService.listGroups.Where(g => g.Name == "Interaction").FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.DownloadHandshake).FirstOrDefault();
                RNDownloadDevice = new ReceiveNotify(DownloadDevice, deviceService.IP, deviceService.Port, deviceService.StationNo, "0");
                RNDownloadDevice.DeviceActionComplete += RNDownloadDevice_DeviceActionComplete;


                FpMeteringFlag = new FatekProtocol();
                FpMeteringFlag.WriteSeriesDataComplete += FpMeteringFlag_WriteSeriesDataComplete;
                FpMeteringResetFlag = new FatekProtocol();
                FpMeteringResetFlag.WriteSeriesDataComplete += FpMeteringResetFlag_WriteSeriesDataComplete;
                #endregion

                #region 配方获取
                //获取数据旗标
                RMMUpLoad = new ReadMoreMonitor(this.deviceParam.StationName, new string[] { this.deviceParam.UploadSignal, this.deviceParam.UploadHandshake });
                RMMUpLoad.DeviceChange += RMMUpLoad_DeviceChange;
                //获取 On 信号
                FpUpLoadON = new FatekProtocol();
                FpUpLoadON.WriteMixedDataComplete += FpUpLoadON_WriteMixedDataComplete;
                //获取数据
                FpUpLoad = new FatekProtocol();
                FpUpLoad.ReadMixedDataComplete += FpUpLoad_ReadMixedDataComplete;
                //获取 OFF 信号
                FpUpLoadOFF = new FatekProtocol();
                FpUpLoadOFF.WriteMixedDataComplete += FpUpLoadOFF_WriteMixedDataComplete;

                // UpLoadDevice and UpLoadResetDevice resolve to the same device title
                // (UploadHandshake). Two notifiers are kept so the normal chain and the reset
                // chain each receive their own completion.
                UpLoadDevice = deviceService.listGroups.Where(g => g.Name == "Interaction").FirstOrDefault().listDevices.Where(d => d.Title == this.deviceParam.UploadHandshake).FirstOrDefault();
                RNUpLoadDevice = new ReceiveNotify(UpLoadDevice, deviceService.IP, deviceService.Port, deviceService.StationNo, "0");
                RNUpLoadDevice.DeviceActionComplete += RNUpLoadDevice_DeviceActionComplete;


                //获取 On 信号
                FpUpLoadResetON = new FatekProtocol();
                FpUpLoadResetON.WriteMixedDataComplete += FpUpLoadResetON_WriteMixedDataComplete;

                //获取 OFF 信号
                FpUpLoadResetOFF = new FatekProtocol();
                FpUpLoadResetOFF.WriteMixedDataComplete += FpUpLoadResetOFF_WriteMixedDataComplete;

                UpLoadResetDevice = deviceService.listGroups.Where(g => g.Name == "Interaction").FirstOrDefault().listDevices.Where(d => d.Title == this.deviceParam.UploadHandshake).FirstOrDefault();
                RNUpLoadResetDevice = new ReceiveNotify(UpLoadResetDevice, deviceService.IP, deviceService.Port, deviceService.StationNo, "0");
                RNUpLoadResetDevice.DeviceActionComplete += RNUpLoadResetDevice_DeviceActionComplete;
                #endregion

                #region 余料重做
                //启动称量信号
                MeteringStartGroup = deviceService.listGroups.Where(g => g.Name == this.deviceParam.MeteringStart).FirstOrDefault();
                MNMeteringStart = new MasterNotify(MeteringStartGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
                MNMeteringStart.DeviceActionComplete += MNMeteringStart_DeviceActionComplete;

                //启动排料信号
                DischargeStartGroup = deviceService.listGroups.Where(g => g.Name == this.deviceParam.DischargeStart).FirstOrDefault();
                MNDischargeStart = new MasterNotify(DischargeStartGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
                MNDischargeStart.DeviceActionComplete += MNDischargeStart_DeviceActionComplete;

                //启动中间桶排料信号
                MiddleDischargeStartGroup = deviceService.listGroups.Where(g => g.Name == this.deviceParam.MiddleDischargeStart).FirstOrDefault();
                MNMiddleDischargeStart = new MasterNotify(MiddleDischargeStartGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
                MNMiddleDischargeStart.DeviceActionComplete += MNMiddleDischargeStart_DeviceActionComplete;

                //取得排料启动设备
                DischargeLaserDevice = deviceService.listGroups.Where(g => g.Name == "Interaction").FirstOrDefault().listDevices.Where(d => d.Title == deviceParam.Laser).FirstOrDefault();
                RNDischargeLaserDevice = new ReceiveNotify(DischargeLaserDevice, deviceService.IP, deviceService.Port, deviceService.StationNo, "1");
                RNDischargeLaserDevice.DeviceActionComplete += RNDischargeLaserDevice_DeviceActionComplete;

                //取得中间桶排料启动设备
                MiddleDischargeLaserDevice = deviceService.listGroups.Where(g => g.Name == "Interaction").FirstOrDefault().listDevices.Where(d => d.Title == deviceParam.DeliverLaser).FirstOrDefault();
                RNMiddleDischargeLaserDevice = new ReceiveNotify(MiddleDischargeLaserDevice, deviceService.IP, deviceService.Port, deviceService.StationNo, "1");
                RNMiddleDischargeLaserDevice.DeviceActionComplete += RNMiddleDischargeLaserDevice_DeviceActionComplete;
                #endregion

                #region 获取PLC状态
                // Each mode handler acts only when the reported value is "1"; any other value is
                // ignored.
                RMPLCAuto = new ReadMonitor(this.deviceParam.StationName, "RubberPLCAUTO");
                RMPLCAuto.DeviceChange += RMPLCAuto_DeviceChange;

                RMPLCManual = new ReadMonitor(this.deviceParam.StationName, "RubberPLCMANUAL");
                RMPLCManual.DeviceChange += RMPLCManual_DeviceChange;

                FpAutoManual = new FatekProtocol();
                FpAutoManual.WriteSeriesDataComplete += FpAutoManual_WriteSeriesDataComplete;
                #endregion

                #region 扫描设备
                FpScanBarcodeFlag = new FatekProtocol();
                FpScanBarcodeFlag.WriteSeriesDataComplete += FpScanBarcodeFlag_WriteSeriesDataComplete;

                ScanBarcodeStartGroup = deviceService.listGroups.Where(g => g.Name == this.deviceParam.RubberScanBarcodeStart).FirstOrDefault();
                MNScanBarcodeStart = new MasterNotify(ScanBarcodeStartGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
                MNScanBarcodeStart.DeviceActionComplete += MNScanBarcodeStart_DeviceActionComplete;

                try
                {
                    // Expects exactly five comma-separated parts. The first is passed as text, the
                    // second and fourth are parsed as ints, the third is cast to Parity and the
                    // fifth to StopBits. For example, "COM3,9600,0,8,1" gives Parity.None and
                    // StopBits.One.
                    string[] barcodeCom = Business.Common.SystemClass.SystemSetting.ScanBarcodeCOM.Split(',');
                    // Any other part count skips the scanner without logging.
                    if (barcodeCom.Count() == 5)
                    {
                        netBarcode = new NetRs232(barcodeCom[0], int.Parse(barcodeCom[1]), (Parity)int.Parse(barcodeCom[2]), int.Parse(barcodeCom[3]), (StopBits)int.Parse(barcodeCom[4]));
                        netBarcode.DataReceived += netBarcode_DataReceived;
                        netBarcode.Open();
                    }
                }
                catch (Exception ex)
                {
                    // A bad number or a port that cannot open is logged here, so the rest of the
                    // constructor still runs.
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                }

                #endregion

                #region 清空胶料旗标初始化
                List<Business.Common.GroupDevice.MoreDeviceValue> swapFlagDeviceValues = new List<Common.GroupDevice.MoreDeviceValue>();
                // If no group is named RubberReset, FirstOrDefault returns null, the foreach
                // throws, and the outer catch logs it. MDRRubberReset then stays null.
                foreach (var swapFlagDevice in deviceService.listGroups.Where(n => n.Name == "RubberReset").FirstOrDefault().listDevices)
                {
                    // Each device gets a value array as long as its Length, filled with "0". For
                    // example, devices of length 2 and 1 give ["0","0"] and ["0"].
                    Common.GroupDevice.MoreDeviceValue swapFlagValue = new Common.GroupDevice.MoreDeviceValue() { IO_Address = swapFlagDevice.IO_Address, DataType = swapFlagDevice.DataType, Value = new string[swapFlagDevice.Length] };
                    for (int k = 0; k < swapFlagDevice.Length; k++)
                    {
                        swapFlagValue.Value[k] = "0";
                    }
                    swapFlagDeviceValues.Add(swapFlagValue);
                    // A new writer is created on each pass with the list built so far. After the
                    // loop the field holds the writer from the last pass, which covers every
                    // device in the group. Each pass also attaches the empty completion handler to
                    // its own instance.
                    MDRRubberReset = new Common.GroupDevice.MoreDeviceWrite(swapFlagDeviceValues, deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo);
                    MDRRubberReset.DeviceActionComplete += MDRRubberReset_DeviceActionComplete;
                }
                #endregion
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        #endregion

        //PLC自动信号监测
        private void RMPLCAuto_DeviceChange(string PointAddress, string PointValue)
        {
            try
            {
                // On auto ON, sets auto mode in the shared notifier. Only while the system is
                // RUNNING does it resume metering, through RestartRubberMetering, based on the
                // section states.
                if (PointValue == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add("自动信号 ON");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                    RealTimeValue.autoRubberNotify.AutoModel = true;

                    if (RealTimeValue.runningState == PropertyUI.RunningState.RUNNING)
                    {
                        RestartRubberMetering();
                    }
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        //PLC手动信号监测
        private void RMPLCManual_DeviceChange(string PointAddress, string PointValue)
        {
            try
            {
                // Switching to manual stops the automatic chain. Shared status is cleared, the UI
                // list is emptied, Dispose releases every pending wait, and the RubberReset
                // registers are zeroed. RubberClear is raised only when the system is RUNNING.
                if (PointValue == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add("手动信号 ON");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                    RealTimeValue.autoRubberNotify.AutoModel = false;
                    RealTimeValue.MachineAlarm.RubberMeteringProcess = false;
                    RealTimeValue.currentRubberNotify.isMiddleDischarge = false;

                    // The UI-bound collection is changed through the dispatcher, so the change
                    // runs on the UI thread whichever thread raised the monitor event.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RealTimeValue.listRubberMaterialNotifys.Clear();
                    }), null);

                    //释放监控
                    Dispose();

                    //开始清空胶料计量
                    RRubberResetRun();

                    if (RealTimeValue.runningState == PropertyUI.RunningState.RUNNING)
                    {
                        if (RubberClear != null)
                        {
                            RubberClear();
                        }
                    }
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        /// <summary>
        /// Writes strValue to the PLCAuto device of the Interaction group with CMD_45, then blocks
        /// the calling thread while polling isAutoManual. Every step method below uses the same
        /// wait shape. The lambda loops while i*100 &lt; 10000, that is i = 0..99, sleeping 100 ms
        /// per pass, so it gives up after 100 checks or about ten seconds. Starting the task and
        /// calling Wait makes that wait synchronous for the caller.
        /// </summary>
        private void AutoManualWrite(string[] strValue)
        {
            try
            {
                isAutoManual = false;
                AutoWeighingSystem.Business.Common.SystemClass.Device autoManualDevice = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "PLCAuto").FirstOrDefault();
                FpAutoManual.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_45, autoManualDevice.IO_Address, strValue);

                Action actionAutoManual = () =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isAutoManual == true)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        i++;
                    }
                };
                Task taskAutoManual = new Task(actionAutoManual);
                taskAutoManual.Start();
                taskAutoManual.Wait();
                taskAutoManual.Dispose();

                // Still false after the wait means no acknowledgement arrived. A BackgroundWorker
                // reruns the whole method, which sends the write again and waits another ten
                // seconds. This repeats until the completion handler or Dispose sets the flag to
                // true, and each worker disposes itself when it finishes.
                if (isAutoManual == false)
                {
                    try
                    {
                        BackgroundWorker work = new BackgroundWorker();
                        work.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            AutoManualWrite(strValue);
                        };
                        work.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            work.Dispose();
                        };
                        work.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        private void FpAutoManual_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Setting the flag ends AutoManualWrite's wait loop at its next 100 ms check, and
                // no retry follows.
                isAutoManual = true;

                arrLog = new ArrayList();
                arrLog.Add("手自动切换完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        /// <summary>
        /// Logs each watched download address with its value, to both log types. Nothing else
        /// happens here apart from the extra log line when both read "1".
        /// </summary>
        private void RMMDownload_DeviceChange(Dictionary<string, string> DeviceValue)
        {
            try
            {
                arrLog = new ArrayList();

                foreach (string key in DeviceValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + " 配方下载讯号  " + key + " " + DeviceValue[key]);
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                // The all-on test compares the number of "1" values with the dictionary size. Two
                // addresses both at "1" pass, one at "0" fails, and an empty dictionary passes
                // because 0 equals 0.
                IEnumerable<KeyValuePair<string, string>> pairs = DeviceValue.Where(pair => DeviceValue[pair.Key] == "1");
                if (pairs.Count() == DeviceValue.Count)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("开始写入下载配方讯号 ON");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        /// <summary>
        /// Raises INDownLoad and DownLoadComplete to "1" in one CMD_49 mixed write. It then waits
        /// and retries, as AutoManualWrite does, until FpDownloadON's handler confirms.
        /// </summary>
        private void DownloadON()
        {
            try
            {
                isDownloadON = false;
                AutoWeighingSystem.Business.Common.SystemClass.Device INDownLoad = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.INDownLoad).FirstOrDefault();
                AutoWeighingSystem.Business.Common.SystemClass.Device DownLoadComplete = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.DownLoadComplete).FirstOrDefault();
                FpDownloadON.WriteMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_49,
                    new string[,] { { INDownLoad.IO_Address, "1" }, { DownLoadComplete.IO_Address, "1" } });
                Action actionDownload = () =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isDownloadON == true)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        i++;
                    }
                };
                Task taskDownload = new Task(actionDownload);
                taskDownload.Start();
                taskDownload.Wait();
                taskDownload.Dispose();

                if (isDownloadON == false)
                {
                    try
                    {
                        BackgroundWorker work = new BackgroundWorker();
                        work.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            DownloadON();
                        };
                        work.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            work.Dispose();
                        };
                        work.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        private void FpDownloadON_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {

                // Confirming first ends DownloadON's wait before the state-dependent step below
                // runs.
                isDownloadON = true;

                arrLog = new ArrayList();

                foreach (string key in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + "  " + key + "  ON 返回值   " + global::Common.Function.GetIns().Convert16To10(pointValue[key]));
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);

                // In any state other than MANUAL this handler only logs. In MANUAL it goes
                // straight to the download handshake (DownloadDeviceRun), whose completion runs
                // DownloadOFF to clear both addresses again.
                if (RealTimeValue.runningState != PropertyUI.RunningState.MANUAL)
                {
                    arrLog.Add("开始下载配方信号 ON 成功");
                    arrLog.Add("开始下载配方");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
                }
                else
                {
                    arrLog.Add("当前状态为手动");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
                    DownloadDeviceRun();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        /// <summary>
        /// Writes the current material's set value, drop, upper and lower tolerance, and the
        /// metering flag to the registers of the Formula_Type group, one CMD_47 series write each,
        /// then waits for all of them. isRunOrEnd picks the writer set. True, from MeteringRun,
        /// uses writers whose handler starts metering. False, after a weighing, uses the _Next
        /// writers, whose handler closes the upload handshake. MeteringFlag must be a decimal
        /// integer string.
        /// </summary>
        private void DownloadFormula(string MeteringFlag, bool isRunOrEnd)
        {
            try
            {
                isDownload = false;
                Business.Common.SystemClass.Group formula = deviceService.listGroups.Where(n => n.Name == deviceParam.Formula_Type).FirstOrDefault();

                // Holding the lock for the whole loop means a completion handler on another thread
                // cannot inspect listFormula until every entry has been added. Without it, an
                // early acknowledgement could see a partly filled list as fully set.
                lock (listFormula)
                {
                listFormula.Clear();


                // The current material is the first Metering detail of the first Metering section.
                // With no such section or detail, a new FormulaDetail is used, so the registers
                // are still written, carrying that object's default values.
                SectionFormula sf = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                FormulaDetail fd;
                if (sf != null)
                {
                    fd = sf.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                    if (fd == null)
                    {
                        fd = new FormulaDetail();
                    }
                }
                else
                {
                    fd = new FormulaDetail();
                }


                // Only devices titled SetValue, Drop, OverproofUp, OverproofDown and
                // RubberMeteringFlag are written and tracked; other titles are skipped. If the
                // group has none of them, nothing is sent and no completion arrives, so each wait
                // times out into a retry.
                foreach (Business.Common.SystemClass.Device routine in formula.listDevices)
                {
                    string[] strValue = new string[1];
                    switch (routine.Title)
                    {
                        case "SetValue":
                            if (isRunOrEnd)
                            {
                                // Values go out in hundredths. A Weight of 12.345 gives 1234.5,
                                // Math.Floor makes 1234, and that is parsed back to an int and
                                // passed to Convert10To16 with width 8. If the hundredths exceed
                                // int.MaxValue, int.Parse throws, the outer catch logs it, and no
                                // retry is scheduled.
                                FpDownloadSetValue.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_47, routine.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(fd.Weight * 100).ToString()), 8) });
                            }
                            else
                            {
                                FpDownloadSetValue_Next.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_47, routine.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(fd.Weight * 100).ToString()), 8) });
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(deviceParam.StationName + "  " + routine.IO_Address + " 长度" + routine.Length + "    " + strValue.Length + "  值" + fd.Weight + "   Send");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);
                            // The entry is added after its write has been issued. The lock keeps
                            // the acknowledgement from being looked up before the loop ends.
                            listFormula.Add(new FormulaSetComplete() { IO_Address = routine.IO_Address, isSetComplete = false });
                            break;
                        case "Drop":
                            if (isRunOrEnd)
                            {
                                FpDownloadDrop.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_47, routine.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(fd.Drop * 100).ToString()), 8) });
                            }
                            else
                            {
                                FpDownloadDrop_Next.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_47, routine.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(fd.Drop * 100).ToString()), 8) });
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(deviceParam.StationName + "  " + routine.IO_Address + " 长度" + routine.Length + "    " + strValue.Length + "  值" + fd.Drop + "   Send");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);
                            listFormula.Add(new FormulaSetComplete() { IO_Address = routine.IO_Address, isSetComplete = false });
                            break;
                        case "OverproofUp":
                            if (isRunOrEnd)
                            {
                                FpDownloadOverproofUp.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_47, routine.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(fd.OverproofUp * 100).ToString()), 8) });
                            }
                            else
                            {
                                FpDownloadOverproofUp_Next.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_47, routine.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(fd.OverproofUp * 100).ToString()), 8) });
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(deviceParam.StationName + "  " + routine.IO_Address + " 长度" + routine.Length + "    " + strValue.Length + "  值" + fd.OverproofUp + "   Send");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);
                            listFormula.Add(new FormulaSetComplete() { IO_Address = routine.IO_Address, isSetComplete = false });
                            break;
                        case "OverproofDown":
                            if (isRunOrEnd)
                            {
                                FpDownloadOverproofDown.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_47, routine.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(fd.OverproofDown * 100).ToString()), 8) });
                            }
                            else
                            {
                                FpDownloadOverproofDown_Next.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_47, routine.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(fd.OverproofDown * 100).ToString()), 8) });
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(deviceParam.StationName + "  " + routine.IO_Address + " 长度" + routine.Length + "    " + strValue.Length + "  值" + fd.OverproofDown + "   Send");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);
                            listFormula.Add(new FormulaSetComplete() { IO_Address = routine.IO_Address, isSetComplete = false });
                            break;
                        case "RubberMeteringFlag":
                            if (isRunOrEnd)
                            {
                                // The flag is passed as an integer with width 4 rather than 8.
                                // MeteringRun and the weighing handler both pass "1" here.
                                FpDownloadFpMeteringFlag.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_47, routine.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(MeteringFlag), 4) });
                            }
                            else
                            {
                                FpDownloadFpMeteringFlag_Next.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_47, routine.IO_Address, new string[] { global::Common.Function.GetIns().Convert10To16(int.Parse(MeteringFlag), 4) });
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(deviceParam.StationName + "  " + routine.IO_Address + " 长度" + routine.Length + "    " + strValue.Length + "  值" + fd.OverproofDown + "   Send");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);
                            listFormula.Add(new FormulaSetComplete() { IO_Address = routine.IO_Address, isSetComplete = false });
                            break;
                        default:
                            break;
                    }
                }
                }

                // Waits on isDownload, which is set only once the last tracked register has been
                // acknowledged.
                Action actionDownload = () =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isDownload == true)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        i++;
                    }
                };
                Task taskDownload = new Task(actionDownload);
                taskDownload.Start();
                taskDownload.Wait();
                taskDownload.Dispose();

                // On timeout the whole method reruns. That clears listFormula and rewrites every
                // register, not only the ones still unacknowledged.
                if (isDownload == false)
                {
                    try
                    {
                        BackgroundWorker work = new BackgroundWorker();
                        work.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            DownloadFormula(MeteringFlag, isRunOrEnd);
                        };
                        work.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            work.Dispose();
                        };
                        work.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }



        /// <summary>
        /// Marks the register named by the first returned address key as set; a key that matches no
        /// entry changes nothing. When no entry is left unset, isDownload ends the wait and
        /// MNMeteringStartRun tells the PLC to start metering. With five registers tracked, that
        /// happens on the fifth distinct acknowledgement.
        /// </summary>
        private void FpDownload_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                foreach (string key in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + " 下载配方  " + key + " " + pointValue[key]);
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);

                bool allSet;
                lock (listFormula)
                {
                FormulaSetComplete formulaComplete = listFormula.Where(ia => ia.IO_Address == pointValue.Keys.First()).FirstOrDefault();

                if (formulaComplete != null)
                {
                    formulaComplete.isSetComplete = true;
                }

                // allSet is computed inside the lock, but the follow-up runs outside it, so
                // starting metering does not block DownloadFormula or the other handler.
                allSet = listFormula.Where(isc => isc.isSetComplete == false).Count() == 0;
                }
                if (allSet)
                {
                    isDownload = true;

                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("下载配方成功");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                        arrLog = new ArrayList();
                        arrLog.Add("下载配方讯号 OFF");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                        MNMeteringStartRun();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        /// <summary>
        /// Triggers the download handshake notifier; its completion leads to DownloadOFF. The step
        /// is skipped when the constructor failed before creating the notifier.
        /// </summary>
        private void DownloadDeviceRun()
        {
            try
            {
                if (RNDownloadDevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("配方下载PLC 交握OFF");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                    RNDownloadDevice.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        private void RNDownloadDevice_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("配方下载 PLC 交握OFF Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
                DownloadOFF();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        /// <summary>
        /// Counterpart of DownloadON: writes "0" to both download addresses and waits and retries
        /// on isDownloadOFF.
        /// </summary>
        private void DownloadOFF()
        {
            try
            {
                this.isDownloadOFF = false;
                AutoWeighingSystem.Business.Common.SystemClass.Device INDownLoad = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.INDownLoad).FirstOrDefault();
                AutoWeighingSystem.Business.Common.SystemClass.Device DownLoadComplete = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.DownLoadComplete).FirstOrDefault();
                this.FpDownloadOFF.WriteMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_49,
                    new string[,] { { INDownLoad.IO_Address, "0" }, { DownLoadComplete.IO_Address, "0" } });
                Action actionDownload = () =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isDownloadOFF == true)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        i++;
                    }
                };
                Task taskDownload = new Task(actionDownload);
                taskDownload.Start();
                taskDownload.Wait();
                taskDownload.Dispose();

                if (isDownloadOFF == false)
                {
                    try
                    {
                        BackgroundWorker work = new BackgroundWorker();
                        work.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            DownloadOFF();
                        };
                        work.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            work.Dispose();
                        };
                        work.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {  
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        private void FpDownloadOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Ends the download handshake. Apart from logging, nothing is called after this
                // point.
                isDownloadOFF = true;

                arrLog = new ArrayList();

                foreach (string key in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + " 下载配方  " + key + "  OFF 返回值   " + global::Common.Function.GetIns().Convert16To10(pointValue[key]));
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);
                arrLog.Add("配方下载信号 OFF 成功 ");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        /// <summary>
        /// Same bookkeeping as FpDownload_WriteSeriesDataComplete. Once every register of a
        /// following material is acknowledged, it runs UpLoadDeviceRun, which leads to UpLoadOFF
        /// and closes the upload that triggered this download, instead of starting metering.
        /// </summary>
        private void FpDownload_Next_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                foreach (string key in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + " 下载配方  " + key + " " + pointValue[key]);
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);

                bool allSet;
                lock (listFormula)
                {
                FormulaSetComplete formulaComplete = listFormula.Where(ia => ia.IO_Address == pointValue.Keys.First()).FirstOrDefault();

                if (formulaComplete != null)
                {
                    formulaComplete.isSetComplete = true;
                }

                allSet = listFormula.Where(isc => isc.isSetComplete == false).Count() == 0;
                }
                if (allSet)
                {
                    isDownload = true;

                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("下载配方成功");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                        arrLog = new ArrayList();
                        arrLog.Add("下载配方讯号 OFF");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                        UpLoadDeviceRun();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        /// <summary>
        /// Chooses the material to weigh next in the first Metering section. A detail already in
        /// Metering keeps that role; otherwise the first WaitMetering detail is promoted. Either
        /// way MaterialNo is set, which enables barcode handling, and the detail's barcode state
        /// goes back to NotScanning. The UI list is then rebuilt from all details of that section.
        /// </summary>
        private bool RubberMaterialMetering()
        {
            bool isMaterialChange = false;

            try
            {
                // Cleared first, so scanner input is ignored when no section is Metering or no
                // detail can be chosen.
                MaterialNo = "";
                SectionFormula sms = listRubberSectionFormulaModels.Where(sm => sm.rubberMeteringState == MeteringState.Metering).FirstOrDefault();

                if (sms != null)
                {
                    FormulaDetail firstFormulaDetails = sms.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();

                    if (firstFormulaDetails != null)
                    {
                        firstFormulaDetails.materialMeteringState = MaterialMeteringState.Metering;
                        MaterialNo = firstFormulaDetails.MaterialNo;
                        firstFormulaDetails.BarcodeState = BarcodeScanState.NotScanning;
                    }
                    else
                    {
                        firstFormulaDetails = sms.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.WaitMetering).FirstOrDefault();

                        if (firstFormulaDetails != null)
                        {
                            firstFormulaDetails.materialMeteringState = MaterialMeteringState.Metering;
                            MaterialNo = firstFormulaDetails.MaterialNo;
                            firstFormulaDetails.BarcodeState = BarcodeScanState.NotScanning;
                        }
                    }

                    try
                    {
                        // Rebuilt on the UI thread. The lambda reads sms only when the dispatcher
                        // runs it, so it shows the detail states as they are at that moment.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RealTimeValue.listRubberMaterialNotifys.Clear();

                            foreach (FormulaDetail fd in sms.listFormulaDetails)
                            {
                                MaterialNotify mn = new MaterialNotify();
                                mn.MaterialNo = fd.MaterialNo;
                                mn.PlanValue = Convert.ToDouble(fd.Weight).ToString();
                                mn.ActualValue = Convert.ToDouble(fd.ActualValue).ToString();

                                // UI codes: 2 for waiting, 1 for metering, 0 for complete or any
                                // other state. FpUpLoad_ReadMixedDataComplete later finds the
                                // active row by code 1.
                                switch (fd.materialMeteringState)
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
                        }), null);

                    }
                    catch(Exception ex)
                    {
                        
                    }
                }
                return isMaterialChange;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                return isMaterialChange;
            }
        }

        /// <summary>
        /// Upload trigger from the PLC, which raises it once metering is done. When every watched
        /// address reads "1" (an empty dictionary also passes), the barcode check decides whether
        /// the weight can be read now or must wait for a scan.
        /// </summary>
        private void RMMUpLoad_DeviceChange(Dictionary<string, string> DeviceValue)
        {
            try
            {
                arrLog = new ArrayList();

                foreach (string key in DeviceValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + "胶磅数据上传  " + key + " " + DeviceValue[key]);
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                IEnumerable<KeyValuePair<string, string>> pairs = DeviceValue.Where(pair => DeviceValue[pair.Key] == "1");
                if (pairs.Count() == DeviceValue.Count)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("胶料计量完成，胶料数据上传讯号 ON");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);


                    ScanBarcodeCheckRun();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        /// <summary>
        /// Raises INUpLoad and UpLoadComplete to "1" and waits and retries on isUpLoadON. It is
        /// reached from ScanBarcodeCheckRun or from a scan that completes a waiting barcode.
        /// </summary>
        private void UpLoadON()
        {
            try
            {
                isUpLoadON = false;
                AutoWeighingSystem.Business.Common.SystemClass.Device INUpLoad = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.INUpLoad).FirstOrDefault();
                AutoWeighingSystem.Business.Common.SystemClass.Device UpLoadComplete = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.UpLoadComplete).FirstOrDefault();
                this.FpUpLoadON.WriteMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_49,
                    new string[,] { { INUpLoad.IO_Address, "1" }, { UpLoadComplete.IO_Address, "1" } });
                Action actionDownload = () =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isUpLoadON == true)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        i++;
                    }
                };
                Task taskDownload = new Task(actionDownload);
                taskDownload.Start();
                taskDownload.Wait();
                taskDownload.Dispose();

                if (isUpLoadON == false)
                {
                    try
                    {
                        BackgroundWorker work = new BackgroundWorker();
                        work.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            UpLoadON();
                        };
                        work.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            work.Dispose();
                        };
                        work.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }



        private void FpUpLoadON_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                isUpLoadON = true;

                arrLog = new ArrayList();
                foreach (string key in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + "胶磅数据上传  " + key + "  ON 返回值   " + global::Common.Function.GetIns().Convert16To10(pointValue[key]));
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);
                arrLog.Add("胶磅数据上传信号 ON 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                // Outside MANUAL the scale value is read through GetWeighing. In MANUAL no reading
                // is taken and the handshake is closed at once through UpLoadDeviceRun.
                if (RealTimeValue.runningState != PropertyUI.RunningState.MANUAL)
                {
                    arrLog.Add("手工磅数据上传信号 ON  成功");
                    arrLog.Add("手工磅数据开始上传");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                    GetWeighing();
                }
                else
                {
                    arrLog.Add("当前状态为手动");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
                    UpLoadDeviceRun();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        /// <summary>
        /// Reads the devices titled "01" in the GetWeighing group with one CMD_48 mixed read, then
        /// waits and retries on isWeighingComplete.
        /// </summary>
        private void GetWeighing()
        {
            try
            {
                isWeighingComplete = false;
                Business.Common.SystemClass.Group weighing = deviceService.listGroups.Where(n => n.Name == deviceParam.GetWeighing).FirstOrDefault();

                string routine = "";

                foreach (Business.Common.SystemClass.Device routineDevice in weighing.listDevices)
                {
                    switch (routineDevice.Title)
                    {
                        case "01":
                            // Builds a comma-separated address list: addresses A and then B give
                            // "A" and then "A,B". With no "01" device the list stays empty, and
                            // Split(',') yields one empty string.
                            routine = (routine == "") ? "" : routine + ",";
                            routine += routineDevice.IO_Address;
                            break;
                        default:
                            break;
                    }
                }
                FpUpLoad.ReadMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_48, routine.Split(','));

                Action actionRead = () =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isWeighingComplete == true)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        i++;
                    }
                };
                Task taskRead = new Task(actionRead);
                taskRead.Start();
                taskRead.Wait();
                taskRead.Dispose();

                if (isWeighingComplete == false)
                {
                    try
                    {
                        BackgroundWorker work = new BackgroundWorker();
                        work.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            GetWeighing();
                        };
                        work.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            work.Dispose();
                        };
                        work.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        /// <summary>
        /// Applies the reading to the current material and decides what follows. The detail is
        /// marked MeteringComplete and a WeighingRecordModel is raised. strValue becomes "1" while
        /// the section still has unfinished details. It becomes "2" when all details are complete,
        /// when no current detail exists, or when no section is Metering.
        /// </summary>
        private void FpUpLoad_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                isWeighingComplete = true;

                // Starts at "2", so a reply with no key matching a weighing-group address ends
                // metering through MeteringFlag("2").
                string strValue = "2";

                Business.Common.SystemClass.Group weighing = deviceService.listGroups.Where(n => n.Name == deviceParam.GetWeighing).FirstOrDefault();

                foreach (string key in pointValue.Keys)
                {
                    foreach (Business.Common.SystemClass.Device routineDevice in weighing.listDevices)
                    {
                        // The break leaves the inner loop at the first matching device. With
                        // several matching keys, each is applied in turn and strValue reflects the
                        // last one processed.
                        if (key == routineDevice.IO_Address)
                        {

                            SectionFormula sms = listRubberSectionFormulaModels.Where(sm => sm.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                            FormulaDetail fd;
                            if (sms != null)
                            {
                                fd = sms.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();

                                try
                                {
                                    // The UI row with code 1 is updated on the dispatcher. This is
                                    // queued before RubberMaterialMetering queues its rebuild, so
                                    // at equal priority the update is applied first.
                                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        MaterialNotify materialNotify = RealTimeValue.listRubberMaterialNotifys.Where(wm => wm.MeteringState == 1).FirstOrDefault();
                                        if (materialNotify != null)
                                        {
                                            // The raw text goes through Convert16To10 and is
                                            // divided by 100 as a decimal. A converted value of
                                            // 1234 is shown and stored as 12.34, matching the
                                            // hundredths written by DownloadFormula.
                                            materialNotify.ActualValue = (decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[key]).ToString()) / 100).ToString();
                                        }
                                    }), null);
                                }
                                catch (Exception ex)
                                {
                                }

                                if (fd != null)
                                {
                                    fd.materialMeteringState = MaterialMeteringState.MeteringComplete;
                                    fd.ActualValue = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[key]).ToString()) / 100;


                                    try
                                    {
                                        WeighingRecordModel wrm = new WeighingRecordModel();
                                        wrm.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                                        wrm.ScaleNo = deviceParam.ScaleType;
                                        wrm.StepNo = sms.Section;
                                        wrm.Batch = sms.CurrentBatch;
                                        // ChannelNo comes from the detail's Sequence via text and
                                        // int.Parse. BucketNo and AreaNo are fixed at 0.
                                        wrm.ChannelNo = int.Parse(fd.Sequence.ToString());
                                        wrm.MaterialNo = fd.MaterialNo;
                                        wrm.WeighingValue = fd.ActualValue;
                                        wrm.BucketNo = 0;
                                        wrm.AreaNo = 0;

                                        // The barcode listener is called before the list listener.
                                        // A listener exception is logged without stopping the rest
                                        // of the handler.
                                        if (ScaleWeighingRecordBarcode != null)
                                        {
                                            ScaleWeighingRecordBarcode(wrm);
                                        }

                                        if (ScaleWeighingRecord != null)
                                        {
                                            ScaleWeighingRecord(new List<WeighingRecordModel>() { wrm });
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                                    }

                                    // Only one live value slot is updated: ActualValue1 when
                                    // CurrentMatering1 is set, otherwise ActualValue2 when
                                    // CurrentMatering2 is set. With neither set, neither changes.
                                    if (RealTimeValue.currentRubberNotify.CurrentMatering1)
                                    {
                                        RealTimeValue.currentRubberNotify.ActualValue1 = fd.ActualValue.ToString();
                                    }
                                    else if (RealTimeValue.currentRubberNotify.CurrentMatering2)
                                    {
                                        RealTimeValue.currentRubberNotify.ActualValue2 = fd.ActualValue.ToString();
                                    }
                                }
                                else
                                {
                                    sms.rubberMeteringState = MeteringState.Discharge;
                                    strValue = "2";
                                }


                                // Example: a section with three details, two already complete and
                                // this one just marked complete, counts zero unfinished and moves
                                // to Discharge. If one detail is still waiting, the section stays
                                // Metering and strValue is "1".
                                if (sms.listFormulaDetails.Where(wm => wm.materialMeteringState != MaterialMeteringState.MeteringComplete).Count() == 0)
                                {
                                    sms.rubberMeteringState = MeteringState.Discharge;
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
                arrLog.Add("胶磅数据上传成功");
                arrLog.Add("胶磅数据上传讯号 OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                // On "1", the next material is picked and downloaded with the _Next writers, whose
                // completion closes this upload handshake. On "2", the value "2" is written to the
                // metering flag, and that completion also closes the handshake.
                if (strValue == "1")
                {
                    RubberMaterialMetering();
                    DownloadFormula(strValue, false);
                }
                else
                {
                    MeteringFlag(strValue);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        /// <summary>
        /// Shared exit of the upload chain, reached after a _Next download, after MeteringFlag, or
        /// directly in MANUAL. Its notifier completion runs UpLoadOFF.
        /// </summary>
        private void UpLoadDeviceRun()
        {
            try
            {
                if (RNUpLoadDevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("手工磅获取PLC 交握OFF");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                    RNUpLoadDevice.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        private void RNUpLoadDevice_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("手工磅获取PLC 交握OFF Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                UpLoadOFF();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        /// <summary>
        /// Writes "0" to both upload addresses with the usual wait.
        /// </summary>
        private void UpLoadOFF()
        {
            try
            {
                isUpLoadOFF = false;
                AutoWeighingSystem.Business.Common.SystemClass.Device INUpLoad = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.INUpLoad).FirstOrDefault();
                AutoWeighingSystem.Business.Common.SystemClass.Device UpLoadComplete = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.UpLoadComplete).FirstOrDefault();
                this.FpUpLoadOFF.WriteMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_49,
                    new string[,] { { INUpLoad.IO_Address, "0" }, { UpLoadComplete.IO_Address, "0" } });
                Action actionDownload = () =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isUpLoadOFF == true)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        i++;
                    }
                };
                Task taskDownload = new Task(actionDownload);
                taskDownload.Start();
                taskDownload.Wait();
                taskDownload.Dispose();

                if (isUpLoadOFF == false)
                {
                    try
                    {
                        BackgroundWorker work = new BackgroundWorker();
                        work.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            // The retry worker checks isUpLoadOFF again before rerunning. An
                            // acknowledgement that arrives between the timeout and the worker
                            // start therefore does not cause another write.
                            if (isUpLoadOFF == false) UpLoadOFF();
                        };
                        work.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            work.Dispose();
                        };
                        work.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        private void FpUpLoadOFF_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // The check-and-set under handshakeConfirmLock lets only the first acknowledgement
                // of each UpLoadOFF run continue. If retries sent the write twice, the second
                // acknowledgement returns here.
                lock (handshakeConfirmLock)
                {
                    if (isUpLoadOFF == true) return;
                    isUpLoadOFF = true;
                }
                arrLog = new ArrayList();
                foreach (string key in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + "胶磅数据上传  " + key + "  OFF 返回值   " + global::Common.Function.GetIns().Convert16To10(pointValue[key]));
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);
                arrLog.Add("胶磅数据上传信号 OFF 成功");
                arrLog.Add("胶磅计量完成，数据上传完成，执行磅秤排料判断");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                // Clears the shown barcode for the finished material. Any section already in
                // Discharge then makes the owner run its discharge check through DischargeCheck.
                RealTimeValue.currentRubberNotify.RubberBarcode = "";

                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() > 0)
                {
                    if (DischargeCheck != null)
                    {
                        DischargeCheck();
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        /// <summary>
        /// Polls the live scale value every 100 ms for about ten seconds, rerunning on timeout. A
        /// reading of exactly 0 counts as the scale having been emptied: MaterialNo is cleared so
        /// scans are ignored, and ResetMetering starts the reset chain. A scan that completes a
        /// waiting barcode sets isGetRubberScaleValue to true, which ends this polling without a
        /// reset.
        /// </summary>
        private void GetRubberScaleValue()
        {
            try
            {
                this.isGetRubberScaleValue = false;

                Action actionChange = () =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isGetRubberScaleValue == true)
                        {
                            return;
                        }
                        if (RealTimeValue.currentRubberNotify.ScaleValue == 0)
                        {
                            MaterialNo = "";
                            isGetRubberScaleValue = true;
                            ResetMetering();
                            return;
                        }

                        Thread.Sleep(100);
                        i++;
                    }
                };
                Task taskChange = new Task(actionChange);
                taskChange.Start();
                taskChange.Wait();
                taskChange.Dispose();

                if (isGetRubberScaleValue == false)
                {
                    try
                    {
                        BackgroundWorker work = new BackgroundWorker();
                        work.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            GetRubberScaleValue();
                        };
                        work.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            work.Dispose();
                        };
                        work.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        /// <summary>
        /// Puts the current material back to WaitMetering with barcode state NotScanning, so the
        /// next RubberMaterialMetering picks it again. It then starts the reset handshake:
        /// UpLoadResetON, MeteringResetFlag("1"), UpLoadResetDeviceRun, then UpLoadResetOFF.
        /// </summary>
        private void ResetMetering()
        {
            try
            {
                SectionFormula sms = listRubberSectionFormulaModels.Where(sm => sm.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                if (sms != null)
                {
                    FormulaDetail fd = sms.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();

                    if (fd != null)
                    {
                        fd.materialMeteringState = MaterialMeteringState.WaitMetering;
                        fd.BarcodeState = BarcodeScanState.NotScanning;
                    }
                }

                UpLoadResetON();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        /// <summary>
        /// Same writes as UpLoadON, but sent through FpUpLoadResetON, so the acknowledgement goes
        /// to the reset chain instead of triggering a weight read.
        /// </summary>
        private void UpLoadResetON()
        {
            try
            {
                isUpLoadResetON = false;
                AutoWeighingSystem.Business.Common.SystemClass.Device INUpLoad = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.INUpLoad).FirstOrDefault();
                AutoWeighingSystem.Business.Common.SystemClass.Device UpLoadComplete = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.UpLoadComplete).FirstOrDefault();
                this.FpUpLoadResetON.WriteMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_49,
                    new string[,] { { INUpLoad.IO_Address, "1" }, { UpLoadComplete.IO_Address, "1" } });
                Action actionDownload = () =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isUpLoadResetON == true)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        i++;
                    }
                };
                Task taskDownload = new Task(actionDownload);
                taskDownload.Start();
                taskDownload.Wait();
                taskDownload.Dispose();

                if (isUpLoadResetON == false)
                {
                    try
                    {
                        BackgroundWorker work = new BackgroundWorker();
                        work.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            UpLoadResetON();
                        };
                        work.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            work.Dispose();
                        };
                        work.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }



        private void FpUpLoadResetON_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                isUpLoadResetON = true;

                arrLog = new ArrayList();
                foreach (string key in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + "胶磅数据上传  " + key + "  ON 返回值   " + global::Common.Function.GetIns().Convert16To10(pointValue[key]));
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);
                arrLog.Add("胶磅数据上传信号 ON 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);


                // The reset path writes "1" to the metering flag instead of reading a weight.
                MeteringResetFlag("1");
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        private void UpLoadResetDeviceRun()
        {
            try
            {
                // Skipped when the constructor failed before creating the reset notifier, which
                // leaves the reset chain stopped at this step.
                if (RNUpLoadResetDevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("手工磅获取PLC 交握OFF");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                    RNUpLoadResetDevice.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        private void RNUpLoadResetDevice_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("手工磅获取PLC 交握OFF Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                // The notifier has finished, so the upload addresses can now be cleared.
                UpLoadResetOFF();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        /// <summary>
        /// Closes the reset handshake by writing "0" to both upload addresses, with the usual wait
        /// and retry.
        /// </summary>
        private void UpLoadResetOFF()
        {
            try
            {
                isUpLoadResetOFF = false;
                AutoWeighingSystem.Business.Common.SystemClass.Device INUpLoad = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.INUpLoad).FirstOrDefault();
                AutoWeighingSystem.Business.Common.SystemClass.Device UpLoadComplete = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.UpLoadComplete).FirstOrDefault();
                this.FpUpLoadResetOFF.WriteMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_49,
                    new string[,] { { INUpLoad.IO_Address, "0" }, { UpLoadComplete.IO_Address, "0" } });
                Action actionDownload = () =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isUpLoadResetOFF == true)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        i++;
                    }
                };
                Task taskDownload = new Task(actionDownload);
                taskDownload.Start();
                taskDownload.Wait();
                taskDownload.Dispose();

                if (isUpLoadResetOFF == false)
                {
                    try
                    {
                        BackgroundWorker work = new BackgroundWorker();
                        work.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            UpLoadResetOFF();
                        };
                        work.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            work.Dispose();
                        };
                        work.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        private void FpUpLoadResetOFF_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Last step of the reset chain. It only logs, so unlike the normal upload no
                // DischargeCheck follows.
                isUpLoadResetOFF = true;
                arrLog = new ArrayList();
                foreach (string key in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + "胶磅数据上传  " + key + "  OFF 返回值   " + global::Common.Function.GetIns().Convert16To10(pointValue[key]));
                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.E3);
                arrLog.Add("胶磅数据上传信号 OFF 成功");
                arrLog.Add("胶磅计量完成，数据上传完成，执行磅秤排料判断");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        /// <summary>
        /// Writes strValue unchanged to the SignalFlag device named deviceParam.MeteringFlag;
        /// DownloadFormula instead passes the flag through Convert10To16. It is called with "2"
        /// when a section's weighing is finished.
        /// </summary>
        private void MeteringFlag(string strValue)
        {
            try
            {
                isMeteringFlag = false;
                AutoWeighingSystem.Business.Common.SystemClass.Device meteringStart = deviceService.listGroups.Where(g => g.Name == "SignalFlag").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.MeteringFlag).FirstOrDefault();
                this.FpMeteringFlag.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_47, meteringStart.IO_Address, new string[] { strValue });

                Action actionChange = () =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isMeteringFlag == true)
                        {
                            return;
                        }

                        Thread.Sleep(100);
                        i++;
                    }
                };
                Task taskChange = new Task(actionChange);
                taskChange.Start();
                taskChange.Wait();
                taskChange.Dispose();

                if (isMeteringFlag == false)
                {
                    try
                    {
                        BackgroundWorker work = new BackgroundWorker();
                        work.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            // The recheck keeps a late acknowledgement, arriving after the
                            // timeout, from sending the flag once more.
                            if (isMeteringFlag == false) MeteringFlag(strValue);
                        };
                        work.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            work.Dispose();
                        };
                        work.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        private void FpMeteringFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // The same lock guard as in the upload-OFF handler, so duplicate acknowledgements
                // from retried writes run UpLoadDeviceRun only once.
                lock (handshakeConfirmLock)
                {
                    if (isMeteringFlag == true) return;
                    isMeteringFlag = true;
                }

                arrLog = new ArrayList();
                arrLog.Add("Write 胶磅计量旗标 1(通知PLC下载新的配方或停止) 写入成功");

                UpLoadDeviceRun();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        /// <summary>
        /// Writes the same register as MeteringFlag, but through its own writer so the reset chain
        /// continues. When given "2", it first clears the UI list and the current-notify data on
        /// the dispatcher; the reset path passes "1", which skips that.
        /// </summary>
        private void MeteringResetFlag(string strValue)
        {
            try
            {
                if (strValue == "2")
                {


                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RealTimeValue.listRubberMaterialNotifys.Clear();

                        RealTimeValue.currentRubberNotify.DisposeList();   //释放当前信息
                    }), null);
                }

                isMeteringResetFlag = false;
                AutoWeighingSystem.Business.Common.SystemClass.Device meteringStart = deviceService.listGroups.Where(g => g.Name == "SignalFlag").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.MeteringFlag).FirstOrDefault();
                this.FpMeteringResetFlag.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_47, meteringStart.IO_Address, new string[] { strValue });

                Action actionChange = () =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isMeteringResetFlag == true)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                        i++;
                    }
                };
                Task taskChange = new Task(actionChange);
                taskChange.Start();
                taskChange.Wait();
                taskChange.Dispose();

                if (isMeteringResetFlag == false)
                {
                    try
                    {
                        BackgroundWorker work = new BackgroundWorker();
                        work.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            MeteringResetFlag(strValue);
                        };
                        work.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            work.Dispose();
                        };
                        work.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        private void FpMeteringResetFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                isMeteringResetFlag = true;

                arrLog = new ArrayList();
                arrLog.Add("Write 胶磅计量旗标 1(通知PLC下载新的配方或停止) 写入成功");

                // Hands over to the reset handshake notifier, whose completion runs
                // UpLoadResetOFF.
                UpLoadResetDeviceRun();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }


        #region 外部调用
        /// <summary>
        /// 外部调用 扫描条码检查
        /// </summary>
        public void ScanBarcodeCheckRun()
        {
            try
            {
                // Barcode gating applies only when ScanRubberBarcode is exactly "Y". A current
                // material already at ScanComplete proceeds to UpLoadON, and so does the case with
                // no current material, since GetIsScanBarcode reports ScanComplete then. Otherwise
                // the material is set to WaitScanning, and the upload waits until
                // netBarcode_DataReceived sees a scan.
                if (SystemSetting.ScanRubberBarcode == "Y")
                {
                    if (GetIsScanBarcode() == BarcodeScanState.ScanComplete)
                    {
                        UpLoadON();
                    }
                    else
                    {
                        UpdateScanBarcode(BarcodeScanState.WaitScanning, "");
                    }
                }
                else
                {
                    UpLoadON();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        #endregion

        #region 扫描
        /// <summary>
        /// Scanner input for the current material. In NotScanning, the barcode is stored and the
        /// scan flag is written "0", but no upload starts because the PLC has not asked yet. In
        /// WaitScanning, the same happens, plus any GetRubberScaleValue polling is ended and
        /// UpLoadON starts, since the upload was waiting for this scan. Otherwise only the flag is
        /// written, with "1".
        /// </summary>
        private void netBarcode_DataReceived(object sender, string data)
        {
            try
            {
                // Ignored while MaterialNo is empty. It is cleared after each stored scan, so
                // later scans for the same material are dropped.
                if (MaterialNo == "") return;

                RealTimeValue.currentRubberNotify.RubberBarcode = data;
                if (GetIsScanBarcode() == BarcodeScanState.NotScanning)
                {
                    UpdateScanBarcode(BarcodeScanState.ScanComplete, data);

                    ScanBarcodeFlag("0");

                    MaterialNo = "";
                }
                else if (GetIsScanBarcode() == BarcodeScanState.WaitScanning)
                {
                    isGetRubberScaleValue = true;

                    UpdateScanBarcode(BarcodeScanState.ScanComplete, data);

                    ScanBarcodeFlag("0");

                    MaterialNo = "";

                    UpLoadON();
                }
                else
                {
                    ScanBarcodeFlag("1");
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        private void ScanBarcodeFlag(string strValue)
        {
            try
            {
                isScanBarcodeFlag = false;
                // Writes strValue to the SignalFlag device named RubberScanBarcodeFlag, then waits
                // and retries. Its acknowledgement runs ScanBarcodeRunAction, which triggers the
                // scan-start group.
                AutoWeighingSystem.Business.Common.SystemClass.Device scanBarcodeFlagDevice = deviceService.listGroups.Where(g => g.Name == "SignalFlag").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.RubberScanBarcodeFlag).FirstOrDefault();
                this.FpScanBarcodeFlag.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.CMD_47, scanBarcodeFlagDevice.IO_Address, new string[] { strValue });

                Action actionChange = () =>
                {
                    int i = 0;
                    while (i * 100 < 10000)
                    {
                        if (isScanBarcodeFlag == true)
                        {
                            return;
                        }

                        Thread.Sleep(100);
                        i++;
                    }
                };
                Task taskChange = new Task(actionChange);
                taskChange.Start();
                taskChange.Wait();
                taskChange.Dispose();

                if (isScanBarcodeFlag == false)
                {
                    try
                    {
                        BackgroundWorker work = new BackgroundWorker();
                        work.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            ScanBarcodeFlag(strValue);
                        };
                        work.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            work.Dispose();
                        };
                        work.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        private void FpScanBarcodeFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                isScanBarcodeFlag = true;

                arrLog = new ArrayList();
                arrLog.Add("Write 扫描旗标写入完成");

                // Each acknowledged scan-flag write, "0" or "1", is followed by a scan-start
                // signal.
                ScanBarcodeRunAction();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        public void ScanBarcodeRunAction()
        {
            try
            {
                // Skipped when the constructor did not reach the scanner section.
                if (MNScanBarcodeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("扫描发送启动");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
                    MNScanBarcodeStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        private void MNScanBarcodeStart_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("扫描发送完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        /// <summary>
        /// Reports the barcode state of the current material. With no Metering section, no Metering
        /// detail, or an error, it reports ScanComplete, so callers treat having nothing to scan as
        /// ready to upload.
        /// </summary>
        private BarcodeScanState GetIsScanBarcode()
        {
            try
            {
                SectionFormula sms = listRubberSectionFormulaModels.Where(sm => sm.rubberMeteringState == MeteringState.Metering).FirstOrDefault();

                if (sms != null)
                {
                    FormulaDetail fd = sms.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                    if (fd != null)
                    {
                        return fd.BarcodeState;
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
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
                return BarcodeScanState.ScanComplete;
            }
        }

        /// <summary>
        /// Sets the state and barcode on the current material only. Without a current material it
        /// does nothing.
        /// </summary>
        private void UpdateScanBarcode(BarcodeScanState barcodeState, string Barcode)
        {
            try
            {
                SectionFormula sms = listRubberSectionFormulaModels.Where(sm => sm.rubberMeteringState == MeteringState.Metering).FirstOrDefault();

                if (sms != null)
                {
                    FormulaDetail fd = sms.listFormulaDetails.Where(wm => wm.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                    if (fd != null)
                    {
                        fd.BarcodeState = barcodeState;
                        fd.Barcode = Barcode;
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        #endregion

        #region 外部调用
        /// <summary>
        /// 外部调用 胶磅计量
        /// </summary>
        public void MeteringRun()
        {
            // Entry point for metering the current section. It chooses the material, then
            // downloads its formula with the first-material writers and flag "1"; their completion
            // starts metering through MNMeteringStartRun. DownloadFormula blocks the caller for up
            // to ten seconds while it waits.
            RubberMaterialMetering();
            DownloadFormula("1", true);
        }
        #endregion



        #region 余料重做
        //启动胶磅计量
        public void MNMeteringStartRun()
        {
            try
            {
                // Skipped when the group named MeteringStart was not resolved in the constructor.
                if (MNMeteringStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("启动胶磅开始计量讯号已启动");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
                    MNMeteringStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        private void MNMeteringStart_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("启动胶磅开始计量讯号成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        //排料启动
        public void DischargeLaserDeviceRun()
        {
            try
            {
                // Starts discharge: the laser notifier runs, then DischargeRun, then
                // MNDischargeStart. Its completion moves one Discharge section to MiddleDischarge
                // and raises DischargeComplete.
                if (RNDischargeLaserDevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("胶料雷射信号 ON");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                    RNDischargeLaserDevice.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        private void RNDischargeLaserDevice_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("胶料雷射信号 ON Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
                DischargeRun();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        private void DischargeRun()
        {
            try
            {
                if (MNDischargeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("胶磅排料讯号开始执行");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
                    MNDischargeStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }
        private void MNDischargeStart_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                // The UI list and current-notify data are cleared on the dispatcher thread,
                // because the weighed section is leaving the scale.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RealTimeValue.listRubberMaterialNotifys.Clear();

                    RealTimeValue.currentRubberNotify.DisposeList();
                }), null);

                arrLog = new ArrayList();

                // LastOrDefault means that when several sections are in Discharge, the one latest
                // in the list moves on. The others wait for the repeat started after middle
                // discharge.
                SectionFormula sms = listRubberSectionFormulaModels.Where(formulaSectionModel => formulaSectionModel.rubberMeteringState == MeteringState.Discharge).LastOrDefault();
                if (sms != null)
                {
                    sms.rubberMeteringState = MeteringState.MiddleDischarge;
                }

                arrLog.Add("胶磅排料讯号执行完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                if (DischargeComplete != null)
                {
                    DischargeComplete();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        //中间桶排料启动
        public void MiddleDischargeLaserDeviceRun()
        {
            // Starts middle-bucket discharge. MiddleDischargeStart is raised right after
            // DeviceAction is called, not after its completion; MNMiddleDischargeStart's
            // completion later raises MiddleDischargeComplete.
            try
            {
                if (RNMiddleDischargeLaserDevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("胶料中间桶雷射信号 ON");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
                    RNMiddleDischargeLaserDevice.DeviceAction();

                    if (MiddleDischargeStart != null)
                    {
                        MiddleDischargeStart(deviceParam.ScaleType);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        private void RNMiddleDischargeLaserDevice_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("胶料中间桶雷射信号 ON Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
                MiddleDischargeRun();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        private void MiddleDischargeRun()
        {
            try
            {
                if (MNMiddleDischargeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("胶磅中间桶排料启动");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);
                    MNMiddleDischargeStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        private void MNMiddleDischargeStart_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                // Removes every MiddleDischarge section. It iterates from the end so that RemoveAt
                // does not shift indices still to be visited. The list is the owner's list, so the
                // owner sees the removal.
                for (int sfi = listRubberSectionFormulaModels.Count - 1; sfi >= 0; sfi--)
                {
                    if (listRubberSectionFormulaModels[sfi].rubberMeteringState == MeteringState.MiddleDischarge)
                    {
                        listRubberSectionFormulaModels.RemoveAt(sfi);
                    }
                }

                arrLog = new ArrayList();
                arrLog.Add("胶磅中间桶排料完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.G1);

                if (MiddleDischargeComplete != null)
                {
                    MiddleDischargeComplete(deviceParam.ScaleType);
                }

                // Sections still in Discharge start another discharge cycle, so a backlog is
                // worked through one section per cycle.
                if (listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.Discharge).Count() > 0)
                {
                    DischargeLaserDeviceRun();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        /// <summary>
        /// Decides how to resume when auto mode returns. If a section is already Metering,
        /// MeteringRun is rerun unless a section is waiting to discharge. Otherwise the first
        /// DownloadFormula section is promoted, but only when the rubber batch is within one of the
        /// work order batch. For example, rubber batch 5 with order batch 6 passes, since 5 ≥ 5 and
        /// 5 ≤ 7.
        /// </summary>
        private void RestartRubberMetering()
        {
            try
            {
                if (listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.Metering).Count() > 0)
                {
                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                    {
                        MeteringRun();
                    }
                }
                else
                {
                    if (listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                    {
                        if (RealTimeValue.currentRubberNotify.CurrentRubberBatch >= CurrentWorkOrder.CurrentBatch - 1 && RealTimeValue.currentRubberNotify.CurrentRubberBatch <= CurrentWorkOrder.CurrentBatch + 1)
                        {
                            if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                            {
                                // Promotion makes this section the one the later FirstOrDefault
                                // lookups treat as current, and its Section number is published
                                // before MeteringRun starts.
                                listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                                RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                                MeteringRun();
                            }
                        }
                    }
                    else
                    {
                        // With no DownloadFormula section and the rubber batch behind the order
                        // batch, UpdateRubberList lets the owner refill the list before promotion.
                        // If the refill adds no DownloadFormula section, FirstOrDefault returns
                        // null and the access throws into the catch below.
                        if (RealTimeValue.currentRubberNotify.CurrentRubberBatch < CurrentWorkOrder.CurrentBatch)
                        {
                            if (UpdateRubberList != null)
                            {
                                UpdateRubberList();
                            }

                            if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                            {
                                listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                                RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                                MeteringRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        private void RRubberResetRun()
        {
            try
            {
                // Disposes the reset writer, then calls WriteMixedValue on it to send the zero
                // values prepared in the constructor. The step is skipped when the constructor did
                // not create the writer.
                if (MDRRubberReset != null)
                {
                    MDRRubberReset.Dispose();
                    MDRRubberReset.WriteMixedValue();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.E27);
            }
        }

        /// <summary>
        /// No follow-up step is taken when the reset write completes.
        /// </summary>
        private void MDRRubberReset_DeviceActionComplete(List<Business.Common.GroupDevice.MoreDeviceValue> moreDeviceValue)
        {
        }
        #endregion



        /// <summary>
        /// Setting every wait flag to true ends each running wait loop at its next 100 ms check,
        /// with no retry. InitLoad is then called on each notifier, the reset writer is disposed,
        /// and the UI list is cleared on the dispatcher. The manual-mode handler calls this before
        /// writing the reset values.
        /// </summary>
        public void Dispose()
        {
            this.isAutoManual = true;
            this.isDownload = true;
            this.isDownloadOFF = true;
            this.isDownloadON = true;
            this.isUpLoadOFF = true;
            this.isUpLoadON = true;
            this.isWeighingComplete = true;
            this.isMeteringFlag = true;
            this.isScanBarcodeFlag = true;
            this.isGetRubberScaleValue = true;
            this.isUpLoadResetON = true;
            this.isUpLoadResetOFF = true;
            this.isMeteringResetFlag = true;

            RNDischargeLaserDevice.InitLoad();
            RNDownloadDevice.InitLoad();
            RNMiddleDischargeLaserDevice.InitLoad();
            RNUpLoadDevice.InitLoad();

            MNDischargeStart.InitLoad();
            MNMeteringStart.InitLoad();
            MNMiddleDischargeStart.InitLoad();
            MNScanBarcodeStart.InitLoad();

            RNUpLoadResetDevice.InitLoad();

            MDRRubberReset.Dispose();

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                RealTimeValue.listRubberMaterialNotifys.Clear();
            }), null);
        }
    }
}
