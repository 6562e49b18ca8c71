/*
 * Runs one rubber scale station as a WPF user control by trading handshake signals with a PLC and
 * moving the formula sections and material entries it was given through their states. A public
 * call to MeteringRun picks the current material, writes its target values to the PLC and starts
 * metering. When the PLC signals an upload, the weight is read, stored on the material and raised
 * as a record, except in MANUAL running state. Then either the next material is written or a
 * finish flag is sent, and the upload handshake is switched back off. Serial barcode scans can
 * hold the upload back, discharge steps are started by public calls, and a PLC manual signal
 * resets the station; most PLC writes clear a bool flag, send, poll it for about ten seconds (five
 * for the call handshake) and resend from a BackgroundWorker if no completion callback has set it
 * back.
 */
using Common;
using AutoWeighingSystem.Business.Common.SystemClass;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DeviceService;
using System.Windows.Input;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.Common.Device;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Collections;
using System.Windows.Threading;
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.PropertyUI;
using DBDataClear.Communication;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using GroupDevice = AutoWeighingSystem.Business.Common.GroupDevice;

namespace AutoWeighingSystem.Business.StationUI.ScaleStation
{
    /// <summary>
    /// RubberStation.xaml 的交互逻辑
    /// </summary>
    public partial class RubberStation : UserControl, IDisposable
    {
        public delegate void WeighingRecordEventArgs(List<WeighingRecordModel> listWeighingRecordModels);
        /// <summary>
        /// Raised inside the weight-read handler with a new one-element list holding the record of
        /// the material just closed; an exception from a subscriber is caught and logged there and
        /// skips ScaleWeighingRecordBarcode for that record.
        /// </summary>
        public event WeighingRecordEventArgs WeighingRecord;

        public delegate void WeighingRecordBarcodeEventArgs(WeighingRecordModel weighingRecordModel);
        /// <summary>
        /// Raised right after WeighingRecord with the same record object, whose Barcode is the code
        /// stored on the material when its scan was accepted.
        /// </summary>
        public event WeighingRecordBarcodeEventArgs ScaleWeighingRecordBarcode;

        public delegate void MeteringCompleteEventArgs();
        /// <summary>
        /// Raised from two places: after the upload OFF write is confirmed while some section is in
        /// Discharge, and after the middle-bucket discharge action completes.
        /// </summary>
        public event MeteringCompleteEventArgs MeteringComplete;

        public delegate void MiddleDischargeStartEventArgs(string ScaleType);

        /// <summary>
        /// Raised with deviceParam.ScaleType as soon as the middle-bucket laser action has been
        /// requested, before that action reports completion.
        /// </summary>
        public event MiddleDischargeStartEventArgs MiddleDischargeStart;

        public delegate void MiddleDischargeCompleteEventArgs(string ScaleType);
        /// <summary>
        /// Raised with deviceParam.ScaleType when the middle-bucket discharge group action
        /// completes, just before MeteringComplete.
        /// </summary>
        public event MiddleDischargeCompleteEventArgs MiddleDischargeComplete;

        public delegate void CallCompleteEventArgs();
        /// <summary>
        /// Raised only after the call handshake points have been written back to 0, which ends one
        /// call cycle.
        /// </summary>
        public event CallCompleteEventArgs CallComplete;

        public delegate void DischargeCompleteEventArgs();
        /// <summary>
        /// Raised after the discharge group action completes; by then the last section in
        /// Discharge, if any, has been moved to MiddleDischarge.
        /// </summary>
        public event DischargeCompleteEventArgs DischargeComplete;

        public delegate void ManualEventArgs();
        /// <summary>
        /// Raised at the end of the manual-signal handling, after Dispose, the reset write and the
        /// removal of MiddleDischarge sections.
        /// </summary>
        public event ManualEventArgs ManualComplete;

        public delegate void AutoEventArgs();
        /// <summary>
        /// Raised when the PLC auto point turns 1 while RealTimeValue.runningState is RUNNING; in
        /// any other running state only the AutoModel flag changes.
        /// </summary>
        public event AutoEventArgs AutoComplete;

        public delegate void MaterialMeterChangeEventArgs(string MaterialNo, decimal MaterialWeight, int Batch);
        /// <summary>
        /// Raised when RubberMaterialMetering settles on a material, with its number, its target
        /// weight and the batch read from RealTimeValue.currentRubberNotify, not from the section.
        /// </summary>
        public event MaterialMeterChangeEventArgs RubberMaterialChange;

        //扫描状态锁
        private static Object scanBarcodeState = new Object();


        //PLC 下载配方计量处理（泵送料控制）
        //写入料号重量
        FatekProtocol FpDownloadFpMeteringFlag;
        //写入料号重量
        FatekProtocol FpDownloadSetValue;
        //写入料号落差
        FatekProtocol FpDownloadDrop;
        //写入料号上公差
        FatekProtocol FpDownloadOverproofUp;
        //写入料号下公差
        FatekProtocol FpDownloadOverproofDown;

        //次料号写入料号重量
        FatekProtocol FpDownloadFpMeteringFlag_Next;
        //次料号写入料号重量
        FatekProtocol FpDownloadSetValue_Next;
        //次料号写入料号落差
        FatekProtocol FpDownloadDrop_Next;
        //次料号写入料号上公差
        FatekProtocol FpDownloadOverproofUp_Next;
        //次料号写入料号下公差
        FatekProtocol FpDownloadOverproofDown_Next;

        //配方完成处理
        List<FormulaSetComplete> listFormula = new List<FormulaSetComplete>();


        #region 获取磅秤重量数据处理

        //数据上传
        ReadMoreMonitor RMMUpLoad;
        //数据上传交握信号(上传成功)
        FatekProtocol FpUpLoadON;
        //数据上传获取数据
        FatekProtocol FpUpLoad;
        //数据上传谈笑信号(完成，重启请求)
        FatekProtocol FpUpLoadOFF;

        //交握PLC
        SystemClass.Device UpLoadDevice;
        //即开即用方式(主动获取PLC发送完成信号)
        ReceiveNotify RNUpLoadDevice;

        #endregion

        #region 扫描完成处理
        //料号计量完成标识
        FatekProtocol FpMeteringFlag;

        /// <summary>
        /// Group whose Name equals deviceParam.MeteringStart; MNMeteringStart acts on it each time
        /// a main-path formula download has been fully acknowledged.
        /// </summary>
        SystemClass.Group MeteringStartGroup;
        //结果排料
        MasterNotify MNMeteringStart;


        #endregion

        #region 扫描条码

        //扫描条码
        NetRs232 netBarcode;
        //国际米计量完扫描条码标识
        FatekProtocol FpScanBarcodeFlag;

        /// <summary>
        /// Group named by deviceParam.RubberScanBarcodeStart; MNScanBarcodeStart acts on it after
        /// every acknowledged scan flag write, whether the scan was accepted or rejected.
        /// </summary>
        SystemClass.Group ScanBarcodeStartGroup;
        //扫描条码启动
        MasterNotify MNScanBarcodeStart;

        #endregion

        #region 排料处理
        //雷射信号服务
        SystemClass.Device DischargeLaserDevice;
        //客户方式
        ReceiveNotify RNDischargeLaserDevice;

        //雷射信号服务
        SystemClass.Device MiddleDischargeLaserDevice;
        //客户方式
        ReceiveNotify RNMiddleDischargeLaserDevice;


        /// <summary>
        /// Group named by deviceParam.DischargeStart; when its action completes, the last section
        /// in Discharge moves to MiddleDischarge and DischargeComplete is raised.
        /// </summary>
        SystemClass.Group DischargeStartGroup;
        //中间桶排料起动讯号状态
        MasterNotify MNDischargeStart;

        /// <summary>
        /// Group named by deviceParam.MiddleDischargeStart; when its action completes,
        /// MiddleDischargeComplete and then MeteringComplete are raised.
        /// </summary>
        SystemClass.Group MiddleDischargeStartGroup;
        //排料起动讯号状态
        MasterNotify MNMiddleDischargeStart;

        #endregion

        #region 手自动
        //PLC手动状态
        public ReadMonitor RMPLCManual;
        //PLC自动状态
        public ReadMonitor RMPLCAuto;
        //手自动切换
        FatekProtocol FpAutoManual;

        /// <summary>
        /// Holds the "0" values for every point of the RubberReset group, built once in the
        /// constructor and written by RRubberResetRun when the PLC switches to manual.
        /// </summary>
        MoreDeviceWrite MDRRubberReset;
        #endregion

        #region 叫料处理
        //胶料叫料
        ReadMoreMonitor RMMRubberCall;
        //胶料叫料交握信号(上传成功)
        FatekProtocol FpRubberCallON;
        //胶料叫料谈笑信号(完成，重启请求)
        FatekProtocol FpRubberCallOFF;

        //交握PLC
        SystemClass.Device RubberCallDevice;
        //胶料叫料方式(主动获取PLC发送完成信号)
        RequestNotify RNRubberCallDevice;
        #endregion
        //PLC 交握错误日志记录
        ArrayList arrLog;
        //设备（PLC/Meter...）
        SystemClass.DeviceService deviceService;
        //设备属性
        DeviceParam deviceParam = null;

        //当前胶料工单
        WorkOrder CurrentWorkOrder = new WorkOrder();

        //胶料计量
        List<SectionFormula> listRubberSectionFormulaModels = new List<SectionFormula>();




        //条码相关
        //条码
        B_MaterialBarcode bMaterialBarcode = new B_MaterialBarcode();

        //称重记录
        B_WeighingRecord bWeighingRecord = new B_WeighingRecord();




        //开始计量的料号
        string MaterialNo = "";
        //下载完成讯号值
        bool isDownload = true;
        //数据上传讯号交握ON
        bool isUpLoadON = true;
        //数据上传成功
        bool isWeighingComplete = true;
        //数据上传讯号交握OFF
        bool isUpLoadOFF = true;
        //计量完成讯号
        bool isMeteringFlag = true;
        /// <summary>
        /// Guards the check-and-set of isUpLoadOFF and isMeteringFlag in their completion handlers:
        /// while the flag is already true, a further reply for that write returns without starting
        /// the next step again.
        /// </summary>
        private readonly object handshakeConfirmLock = new object();
        //扫描条码旗标
        bool isScanBarcodeFlag = true;
        //手自动
        bool isAutoManual = true;
        //胶料叫料交握ON讯号
        bool isRubberCallON = true;
        //胶料叫料交握OFF讯号
        bool isRubberCallOFF = true;




        /// <summary>
        /// Builds only the visual tree; every protocol, monitor and notifier field stays null, so
        /// the handshake methods and Dispose need the other constructor.
        /// </summary>
        public RubberStation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the caller's work order and section list by reference, so state changes made here
        /// are seen by the caller and the reverse. Each later step is chained through the
        /// completion events subscribed below, one protocol or notifier object per handshake. The
        /// group named Interaction and the group named RubberReset must exist in
        /// deviceService.listGroups, because their devices are read without a null check and a
        /// missing group throws out of the constructor.
        /// </summary>
        public RubberStation(DeviceParam deviceParam, SystemClass.DeviceService deviceService, WorkOrder CurrentWorkOrder, List<SectionFormula> listRubberSectionFormulaModels)
        {
            InitializeComponent();
            this.deviceService = deviceService;
            this.deviceParam = deviceParam;
            this.CurrentWorkOrder = CurrentWorkOrder;
            this.listRubberSectionFormulaModels = listRubberSectionFormulaModels;

            // Main-path download writes: all five report to FpDownload_WriteSeriesDataComplete,
            // which starts metering once every address sent has been acknowledged.
            FpDownloadSetValue = new FatekProtocol();
            FpDownloadSetValue.WriteSeriesDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);

            FpDownloadDrop = new FatekProtocol();
            FpDownloadDrop.WriteSeriesDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);

            FpDownloadOverproofUp = new FatekProtocol();
            FpDownloadOverproofUp.WriteSeriesDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);

            FpDownloadOverproofDown = new FatekProtocol();
            FpDownloadOverproofDown.WriteSeriesDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);

            FpDownloadFpMeteringFlag = new FatekProtocol();
            FpDownloadFpMeteringFlag.WriteSeriesDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_WriteSeriesDataComplete);


            // _Next download writes: the same five values, but their replies go to
            // FpDownload_Next_WriteSeriesDataComplete, which continues the upload handshake
            // instead of starting metering; DownloadFormula chooses the set through isRunOrEnd.
            FpDownloadSetValue_Next = new FatekProtocol();
            FpDownloadSetValue_Next.WriteSeriesDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_Next_WriteSeriesDataComplete);

            FpDownloadDrop_Next = new FatekProtocol();
            FpDownloadDrop_Next.WriteSeriesDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_Next_WriteSeriesDataComplete);

            FpDownloadOverproofUp_Next = new FatekProtocol();
            FpDownloadOverproofUp_Next.WriteSeriesDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_Next_WriteSeriesDataComplete);

            FpDownloadOverproofDown_Next = new FatekProtocol();
            FpDownloadOverproofDown_Next.WriteSeriesDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_Next_WriteSeriesDataComplete);

            FpDownloadFpMeteringFlag_Next = new FatekProtocol();
            FpDownloadFpMeteringFlag_Next.WriteSeriesDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpDownload_Next_WriteSeriesDataComplete);



            // Watches the upload signal and upload handshake points of this station together;
            // RMMUpLoad_DeviceChange moves on only when both report "1".
            RMMUpLoad = new ReadMoreMonitor(this.deviceParam.StationName, new String[] { this.deviceParam.UploadSignal, this.deviceParam.UploadHandshake });
            RMMUpLoad.DeviceChange += new ReadMoreMonitor.DeviceChangeEventArgs(RMMUpLoad_DeviceChange);
            // ON write, weight read and OFF write each use their own protocol object, so each
            // reply reaches the handler for its own step.
            FpUpLoadON = new FatekProtocol();
            FpUpLoadON.WriteMixedDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpUpLoadON_WriteMixedDataComplete);
            FpUpLoad = new FatekProtocol();
            FpUpLoad.ReadMixedDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpUpLoad_ReadMixedDataComplete);
            FpUpLoadOFF = new FatekProtocol();
            FpUpLoadOFF.WriteMixedDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpUpLoadOFF_WriteMixedDataComplete);

            var InteractionGroups = deviceService.listGroups.Where(g => g.Name == "Interaction").FirstOrDefault();

            // Throws NullReferenceException if no group is named Interaction, since FirstOrDefault
            // gives null and listDevices is read directly.
            var listDevice = InteractionGroups.listDevices;

            UpLoadDevice = listDevice.Where(d => d.Title == this.deviceParam.UploadHandshake).FirstOrDefault();
            // Started by UpLoadDeviceRun with the argument "0"; its completion calls UpLoadOFF,
            // which is how every upload handshake gets closed.
            RNUpLoadDevice = new ReceiveNotify(UpLoadDevice, deviceService.IP, deviceService.Port, deviceService.StationNo, "0");
            RNUpLoadDevice.DeviceActionComplete += new ReceiveNotify.DeviceActionEventArgs(RNUpLoadDevice_DeviceActionComplete);


            // Writes the finish flag sent by MeteringFlag; its acknowledgement continues at
            // UpLoadDeviceRun.
            FpMeteringFlag = new FatekProtocol();
            FpMeteringFlag.WriteSeriesDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpMeteringFlag_WriteSeriesDataComplete);
            var MeteringStartGroupTemp = deviceService.listGroups;
            // A name with no matching group gives null here, and that null is passed on to
            // MasterNotify.
            MeteringStartGroup = MeteringStartGroupTemp.Where(g => g.Name == this.deviceParam.MeteringStart).FirstOrDefault();
            MNMeteringStart = new MasterNotify(MeteringStartGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MNMeteringStart.DeviceActionComplete += new MasterNotify.DeviceActionEventArgs(MNMeteringStart_DeviceActionComplete);




            try
            {
                // Serial settings come as five comma-separated parts; "COM3,9600,0,8,1" opens COM3
                // at 9600 with Parity.None, 8 and StopBits.One, the parity and stop-bit numbers
                // being cast straight to the .NET enums.
                var tempBarcodeValue = SystemSetting.ScanBarcodeCOM.Split(',');
                // Any other number of parts creates no reader, and a parse or open failure is
                // logged by the catch below; in both cases netBarcode stays null and no scans ever
                // arrive.
                if (tempBarcodeValue.Count() == 5)
                {
                    netBarcode = new NetRs232(tempBarcodeValue[0], int.Parse(tempBarcodeValue[1]), (Parity)int.Parse(tempBarcodeValue[2]), int.Parse(tempBarcodeValue[3]), (StopBits)int.Parse(tempBarcodeValue[4]));
                    netBarcode.DataReceived += new NetWork.ReceiveEvent.StringDataReceivedHandler(netBarcode_DataReceived);
                    // Every string the reader receives goes to netBarcode_DataReceived.
                    netBarcode.Open();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
            // Writes the accept/reject scan flag; each acknowledgement is followed by the
            // scan-start group action.
            FpScanBarcodeFlag = new FatekProtocol();
            FpScanBarcodeFlag.WriteSeriesDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpScanBarcodeFlag_WriteSeriesDataComplete);
            var ScanBarcodeStartGroupTemp = deviceService.listGroups;
            ScanBarcodeStartGroup = ScanBarcodeStartGroupTemp.Where(g => g.Name == this.deviceParam.RubberScanBarcodeStart).FirstOrDefault();
            MNScanBarcodeStart = new MasterNotify(ScanBarcodeStartGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MNScanBarcodeStart.DeviceActionComplete += new MasterNotify.DeviceActionEventArgs(MNScanBarcodeStart_DeviceActionComplete);

            //交握PLC
            var interactionGroups = deviceService.listGroups.Where(g => g.Name == "Interaction").FirstOrDefault();
            var listInteractionDevice = interactionGroups.listDevices;
            // Discharge laser device, found by deviceParam.Laser in the Interaction group; its
            // notifier is built with the argument "1", unlike the upload notifier's "0".
            DischargeLaserDevice = listInteractionDevice.Where(d => d.Title == deviceParam.Laser).FirstOrDefault();
            //主动获取PLC发送完成信号
            RNDischargeLaserDevice = new ReceiveNotify(DischargeLaserDevice, deviceService.IP, deviceService.Port, deviceService.StationNo, "1");
            RNDischargeLaserDevice.DeviceActionComplete += new ReceiveNotify.DeviceActionEventArgs(RNDischargeLaserDevice_DeviceActionComplete);

            // The Interaction group is looked up again here for the middle-bucket laser, titled by
            // deviceParam.DeliverLaser.
            var interactionGroups2 = deviceService.listGroups.Where(g => g.Name == "Interaction").FirstOrDefault();
            var listInteractionDevice2 = interactionGroups2.listDevices;
            MiddleDischargeLaserDevice = listInteractionDevice2.Where(d => d.Title == deviceParam.DeliverLaser).FirstOrDefault();
            RNMiddleDischargeLaserDevice = new ReceiveNotify(MiddleDischargeLaserDevice, deviceService.IP, deviceService.Port, deviceService.StationNo, "1");
            RNMiddleDischargeLaserDevice.DeviceActionComplete += new ReceiveNotify.DeviceActionEventArgs(RNMiddleDischargeLaserDevice_DeviceActionComplete);


            var DischargeStartGroupTemp = deviceService.listGroups;
            // As with the other group lookups, an unmatched deviceParam.DischargeStart gives a
            // null group.
            DischargeStartGroup = DischargeStartGroupTemp.Where(g => g.Name == deviceParam.DischargeStart).FirstOrDefault();
            MNDischargeStart = new MasterNotify(DischargeStartGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MNDischargeStart.DeviceActionComplete += new MasterNotify.DeviceActionEventArgs(MNDischargeStart_DeviceActionComplete);


            var MiddleDischargeStartGroupTemp = deviceService.listGroups;
            // Middle-bucket group, named by deviceParam.MiddleDischargeStart.
            MiddleDischargeStartGroup = MiddleDischargeStartGroupTemp.Where(g => g.Name == deviceParam.MiddleDischargeStart).FirstOrDefault();
            MNMiddleDischargeStart = new MasterNotify(MiddleDischargeStartGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MNMiddleDischargeStart.DeviceActionComplete += new MasterNotify.DeviceActionEventArgs(MNMiddleDischargeStart_DeviceActionComplete);
            //自动模式状态
            RMPLCAuto = new ReadMonitor(this.deviceParam.StationName, "RubberPLCAUTO");
            // Both mode handlers act only on the value "1"; a point falling back to 0 is logged
            // nowhere and changes nothing.
            RMPLCAuto.DeviceChange += new ReadMonitor.DeviceChangeEventArgs(RMPLCAuto_DeviceChange);
            //手动模式状态
            RMPLCManual = new ReadMonitor(this.deviceParam.StationName, "RubberPLCMANUAL");
            RMPLCManual.DeviceChange += new ReadMonitor.DeviceChangeEventArgs(RMPLCManual_DeviceChange);

            // Its completion only sets isAutoManual, ending the wait in AutoManualWrite.
            FpAutoManual = new FatekProtocol();
            FpAutoManual.WriteSeriesDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpAutoManual_WriteSeriesDataComplete);



            // Zero values for the reset write, one entry per device of the RubberReset group, each
            // with as many values as the device's Length.
            List<GroupDevice.MoreDeviceValue> listMoreDeviceValue = new List<GroupDevice.MoreDeviceValue>();

            foreach (var item in deviceService.listGroups.Where(n => n.Name == "RubberReset").FirstOrDefault().listDevices)
            {
                GroupDevice.MoreDeviceValue moreDeviceValue = new GroupDevice.MoreDeviceValue();
                moreDeviceValue.IO_Address = item.IO_Address;
                moreDeviceValue.DataType = item.DataType;
                // A device with Length 3 gets {"0","0","0"}; Length 0 gives an empty array.
                moreDeviceValue.Value = new String[item.Length];
                for (int i = 0; i < item.Length; i++)
                {
                    moreDeviceValue.Value[i] = "0";
                }
                listMoreDeviceValue.Add(moreDeviceValue);
            }
            // Port is parsed to int here and again in every write, so a non-numeric
            // deviceService.Port throws at each of those calls.
            MDRRubberReset = new MoreDeviceWrite(listMoreDeviceValue, deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo);
            MDRRubberReset.DeviceActionComplete += new MoreDeviceWrite.DeviceActionEventArgs(MDRRubberReset_DeviceActionComplete);


            // Call handshake points are fixed names here rather than deviceParam settings; both
            // must read "1" for the call to be answered.
            RMMRubberCall = new ReadMoreMonitor(this.deviceParam.StationName, new String[] { "RubberCallSignal", "RubberCallHandshake" });
            RMMRubberCall.DeviceChange += new ReadMoreMonitor.DeviceChangeEventArgs(RMMRubberCall_DeviceChange);
            FpRubberCallON = new FatekProtocol();
            FpRubberCallON.WriteMixedDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpRubberCallON_WriteMixedDataComplete);

            FpRubberCallOFF = new FatekProtocol();
            FpRubberCallOFF.WriteMixedDataComplete += new NetWork.ReceiveEvent.PLCRespondHandler(FpRubberCallOFF_WriteMixedDataComplete);

            // Started by RubberCallDeviceRun with the argument "0"; its completion calls
            // RubberCallOFF.
            RNRubberCallDevice = new RequestNotify(this.deviceParam.StationName, "RubberCallHandshake", "0");
            RNRubberCallDevice.DeviceActionComplete += new RequestNotify.DeviceActionEventArgs(RNRubberCallDevice_DeviceActionComplete);
        }



        #region 下载配方

        /// <summary>
        /// 胶料计量处理
        /// </summary>
        /// <returns></returns>
        private bool RubberMaterialMetering()
        {
            // Chooses the material of the active section to meter next and refreshes the UI list.
            // The active section is the first whose rubberMeteringState is Metering; a material
            // already in Metering is kept, otherwise the first WaitMetering one is promoted. The
            // chosen material's BarcodeState goes back to NotScanning, so a new scan is needed for
            // it. The method returns false on every path, and the callers here ignore the result.
            var result = false;
            try
            {
                // Cleared first so it stays empty when no material can be chosen.
                MaterialNo = "";
                // With no section in Metering nothing is chosen, no event is raised and the UI
                // list is left unchanged.
                var sf = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                if (sf != null)
                {
                    var wm = sf.listFormulaDetails.Where(fd => fd.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                    if (wm != null)
                    {
                        wm.materialMeteringState = MaterialMeteringState.Metering;
                        MaterialNo = wm.MaterialNo;
                        wm.BarcodeState = BarcodeScanState.NotScanning;

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("当前计量料号为:{0}", wm.MaterialNo));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);
                    }
                    else
                    {
                        // Example: A complete, B and C waiting, none in Metering; B is promoted,
                        // and it is B that DownloadFormula then sends, since it looks for the
                        // Metering material.
                        wm = sf.listFormulaDetails.Where(fd => fd.materialMeteringState == MaterialMeteringState.WaitMetering).FirstOrDefault();
                        if (wm != null)
                        {
                            wm.materialMeteringState = MaterialMeteringState.Metering;
                            MaterialNo = wm.MaterialNo;
                            wm.BarcodeState = BarcodeScanState.NotScanning;
                        }
                    }
                    // Fires for the kept material as well as a promoted one; with none left in the
                    // section no event is raised.
                    if (wm != null && RubberMaterialChange != null)
                    {
                        RubberMaterialChange(wm.MaterialNo, wm.Weight, RealTimeValue.currentRubberNotify.CurrentRubberBatch);
                    }
                    try
                    {
                        //显示料号
                        Application.Current.Dispatcher.BeginInvoke(
                          new Action(() =>
                          {
                              // Runs later on the UI thread, so the rows show the material states
                              // as they are when the dispatcher runs it; the list is rebuilt from
                              // every detail of the section each time.
                              RealTimeValue.listRubberMaterialNotifys.Clear();
                              foreach (var item in sf.listFormulaDetails)
                              {
                                  var mn = new MaterialNotify();
                                  mn.MaterialNo = item.MaterialNo;
                                  // Values pass through double, so 12.50m shows as 12.5 in the
                                  // current culture's format.
                                  mn.PlanValue = Convert.ToDouble(item.Weight).ToString();
                                  mn.ActualValue = Convert.ToDouble(item.ActualValue).ToString();
                                  // UI codes: 2 waiting, 1 metering, 0 complete or any other
                                  // state; the weight-read handler finds the row to update by
                                  // looking for code 1.
                                  switch (item.materialMeteringState)
                                  {
                                      //空闲
                                      case MaterialMeteringState.WaitMetering:
                                          mn.MeteringState = 2;
                                          break;
                                      //计量
                                      case MaterialMeteringState.Metering:
                                          mn.MeteringState = 1;
                                          break;
                                      //计量完毕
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
                    catch (Exception)
                    {
                    }
                }
                return result;
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
                return result;
            }
        }

        #region 料号开始下载
        /// <summary>
        /// 下载配方
        /// </summary>
        private void DownloadFormula(String MeteringFlag, bool isRunOrEnd)
        {
            // Sends the current material's target weight, drop and both tolerances, plus
            // MeteringFlag, to the addresses of the group named deviceParam.Formula_Type, using
            // the main or _Next protocol set chosen by isRunOrEnd. Each send adds its address to
            // listFormula as pending, the completion handlers tick entries off and set isDownload
            // when none remain. The calling thread then blocks for up to about ten seconds polling
            // isDownload, and if it is still false the whole download is repeated on a
            // BackgroundWorker.
            try
            {
                // Cleared before any send, so the poll below cannot stop on a true left from an
                // earlier download.
                isDownload = false;
                // Devices are matched on Title; titles other than the five handled below are
                // skipped and add no pending entry.
                var productionNoGroup = deviceService.listGroups.Where(n => n.Name == deviceParam.Formula_Type).FirstOrDefault();
                // Held while the list is rebuilt and the sends are issued, so a reply arriving
                // meanwhile waits and cannot count a half-built list.
                lock (listFormula)
                {
                // A repeat download starts from an empty list, so all of its addresses are pending
                // again.
                listFormula.Clear();
                var sf = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                FormulaDetail wm;
                // With no active section, or no material in Metering, a new FormulaDetail is sent
                // instead, so the PLC gets whatever values an empty entry holds.
                if (sf != null)
                {
                    wm = sf.listFormulaDetails.Where(fd => fd.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                    if (wm == null)
                    {
                        wm = new FormulaDetail();
                    }
                }
                else
                {
                    wm = new FormulaDetail();
                }
                arrLog = new ArrayList();
                arrLog.Add(string.Format("配方开始下载，料号为：{0}", wm.MaterialNo));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);
                foreach (var item in productionNoGroup.listDevices)
                {
                    String[] dValue = new String[1];
                    switch (item.Title)
                    {
                        case "SetValue":
                            if (isRunOrEnd)
                            {
                                // Values go out in hundredths, floored: a weight of 12.345 becomes
                                // 1234, which Convert10To16 turns into a string of width 8; Drop
                                // and both tolerances are scaled the same way.
                                FpDownloadSetValue.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port),
                                deviceService.StationNo, CommandCode.SeriesDataOut, item.IO_Address,
                                new String[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(wm.Weight * 100).ToString()), 8) });

                                arrLog = new ArrayList();
                                arrLog.Add(deviceParam.StationName + "  " + item.IO_Address + " 长度" + item.Length + "    " + dValue.Length.ToString() + "  值" + wm.Weight + "   Send");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);

                                // Address recorded as pending; the completion handlers compare the
                                // returned address against these entries.
                                listFormula.Add(new FormulaSetComplete()
                                {
                                    IO_Address = item.IO_Address,
                                    isSetComplete = false,
                                });
                            }
                            else
                            {
                                FpDownloadSetValue_Next.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port),
                                deviceService.StationNo, CommandCode.SeriesDataOut, item.IO_Address,
                                new String[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(wm.Weight * 100).ToString()), 8) });

                                arrLog = new ArrayList();
                                arrLog.Add(deviceParam.StationName + "  " + item.IO_Address + " 长度" + item.Length + "    " + dValue.Length.ToString() + "  值" + wm.Weight + "   Send");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);

                                listFormula.Add(new FormulaSetComplete()
                                {
                                    IO_Address = item.IO_Address,
                                    isSetComplete = false,
                                });
                            }
                            break;
                        case "Drop":
                            if (isRunOrEnd)
                            {
                                FpDownloadDrop.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port),
                                deviceService.StationNo, CommandCode.SeriesDataOut, item.IO_Address,
                                new String[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(wm.Drop * 100).ToString()), 8) });

                                arrLog = new ArrayList();
                                arrLog.Add(deviceParam.StationName + "  " + item.IO_Address + " 长度" + item.Length + "    " + dValue.Length.ToString() + "  值" + wm.Drop + "   Send");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);

                                listFormula.Add(new FormulaSetComplete()
                                {
                                    IO_Address = item.IO_Address,
                                    isSetComplete = false,
                                });
                            }
                            else
                            {
                                FpDownloadDrop_Next.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port),
                                deviceService.StationNo, CommandCode.SeriesDataOut, item.IO_Address,
                                new String[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(wm.Drop * 100).ToString()), 8) });

                                arrLog = new ArrayList();
                                arrLog.Add(deviceParam.StationName + "  " + item.IO_Address + " 长度" + item.Length + "    " + dValue.Length.ToString() + "  值" + wm.Drop + "   Send");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);

                                listFormula.Add(new FormulaSetComplete()
                                {
                                    IO_Address = item.IO_Address,
                                    isSetComplete = false,
                                });
                            }
                            break;
                        case "OverproofUp":
                            if (isRunOrEnd)
                            {
                                FpDownloadOverproofUp.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port),
                                deviceService.StationNo, CommandCode.SeriesDataOut, item.IO_Address,
                                new String[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(wm.OverproofUp * 100).ToString()), 8) });

                                arrLog = new ArrayList();
                                arrLog.Add(deviceParam.StationName + "  " + item.IO_Address + " 长度" + item.Length + "    " + dValue.Length.ToString() + "  值" + wm.OverproofUp + "   Send");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);

                                listFormula.Add(new FormulaSetComplete()
                                {
                                    IO_Address = item.IO_Address,
                                    isSetComplete = false,
                                });
                            }
                            else
                            {
                                FpDownloadOverproofUp_Next.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port),
                                deviceService.StationNo, CommandCode.SeriesDataOut, item.IO_Address,
                                 new String[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(wm.OverproofUp * 100).ToString()), 8) });

                                arrLog = new ArrayList();
                                arrLog.Add(deviceParam.StationName + "  " + item.IO_Address + " 长度" + item.Length + "    " + dValue.Length.ToString() + "  值" + wm.OverproofUp + "   Send");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);

                                listFormula.Add(new FormulaSetComplete()
                                {
                                    IO_Address = item.IO_Address,
                                    isSetComplete = false,
                                });
                            }
                            break;
                        case "OverproofDown":
                            if (isRunOrEnd)
                            {
                                FpDownloadOverproofDown.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port),
                                deviceService.StationNo, CommandCode.SeriesDataOut, item.IO_Address,
                                new String[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(wm.OverproofDown * 100).ToString()), 8) });


                                arrLog = new ArrayList();
                                arrLog.Add(deviceParam.StationName + "  " + item.IO_Address + " 长度" + item.Length + "    " + dValue.Length.ToString() + "  值" + wm.OverproofDown + "   Send");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);
                                listFormula.Add(new FormulaSetComplete()
                                {
                                    IO_Address = item.IO_Address,
                                    isSetComplete = false,
                                });
                            }
                            else
                            {
                                FpDownloadOverproofDown_Next.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port),
                                deviceService.StationNo, CommandCode.SeriesDataOut, item.IO_Address,
                                new String[] { global::Common.Function.GetIns().Convert10To16(int.Parse(Math.Floor(wm.OverproofDown * 100).ToString()), 8) });


                                arrLog = new ArrayList();
                                arrLog.Add(deviceParam.StationName + "  " + item.IO_Address + " 长度" + item.Length + "    " + dValue.Length.ToString() + "  值" + wm.OverproofDown + "   Send");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);
                                listFormula.Add(new FormulaSetComplete()
                                {
                                    IO_Address = item.IO_Address,
                                    isSetComplete = false,
                                });
                            }
                            break;
                        // The flag argument itself is sent, unscaled and with width 4; both
                        // callers in this class pass "1".
                        case "RubberMeteringFlag":
                            if (isRunOrEnd)
                            {
                                FpDownloadFpMeteringFlag.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port),
                                deviceService.StationNo, CommandCode.SeriesDataOut, item.IO_Address,
                                new String[] { global::Common.Function.GetIns().Convert10To16(int.Parse(MeteringFlag), 4) });

                                arrLog = new ArrayList();
                                arrLog.Add(deviceParam.StationName + "  " + item.IO_Address + " 长度" + item.Length + "    " + dValue.Length.ToString() + "  值" + wm.OverproofDown + "   Send");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);
                                listFormula.Add(new FormulaSetComplete()
                                {
                                    IO_Address = item.IO_Address,
                                    isSetComplete = false,
                                });
                            }
                            else
                            {
                                FpDownloadFpMeteringFlag_Next.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port),
                                deviceService.StationNo, CommandCode.SeriesDataOut, item.IO_Address,
                                new String[] { global::Common.Function.GetIns().Convert10To16(int.Parse(MeteringFlag), 4) });

                                arrLog = new ArrayList();
                                arrLog.Add(deviceParam.StationName + "  " + item.IO_Address + " 长度" + item.Length + "    " + dValue.Length.ToString() + "  值" + wm.OverproofDown + "   Send");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);
                                listFormula.Add(new FormulaSetComplete()
                                {
                                    IO_Address = item.IO_Address,
                                    isSetComplete = false,
                                });
                            }
                            break;
                        default:
                            break;
                    }
                }
                }

                // 协调PLC处理泵送料停滞问题，添加等待模式
                var tsk = new Task(() =>
                {
                    // i runs from 0 to 99, so up to 100 checks 100 ms apart, about ten seconds,
                    // ending early once a completion handler sets isDownload.
                    for (int i = 0; i * 100 < 10000; i++)
                    {
                        if (isDownload)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                });
                // Start followed by Wait keeps the calling thread blocked for the whole poll,
                // although the poll itself runs on another thread.
                tsk.Start();
                tsk.Wait();
                tsk.Dispose();

                // Still false means some address was never acknowledged: the download is run again
                // with the same arguments on a worker, which clears listFormula and resends all
                // five values, and this call returns.
                if (!isDownload)
                {
                    BackgroundWorker b = null;
                    try
                    {
                        b = new BackgroundWorker();

                        b.DoWork += (send, args) =>
                        {
                            DownloadFormula(MeteringFlag, isRunOrEnd);
                        };

                        b.RunWorkerCompleted += (send, args) =>
                        {
                            b.Dispose();
                        };

                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null)
                            b.Dispose();
                    }
                }
                else
                {
                    // All writes were acknowledged within the wait; the next step was already
                    // started by the completion handler.
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }




        /// <summary>
        /// 下载配方处理完成处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpDownload_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Completion for main-path writes. Only the first key of the reply is matched against
            // listFormula; an address with no entry is logged but marks nothing. When no entry is
            // pending, isDownload is set, which ends the poll in DownloadFormula, and
            // MNMeteringStartRun starts metering.
            try
            {
                arrLog = new ArrayList();
                foreach (var point in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + " 下载配方  " + point + " " + pointValue[point]);
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);

                bool allSet;
                lock (listFormula)
                {
                var ia = listFormula.Where(l => l.IO_Address == pointValue.Keys.First()).FirstOrDefault();
                if (ia != null)
                {
                    ia.isSetComplete = true;
                }

                // Example: five writes sent and three replies in: two entries are still false, so
                // nothing more happens until the last reply.
                allSet = listFormula.Where(isc => isc.isSetComplete == false).Count() == 0;
                }
                if (allSet)//不存在未完成的主料号
                {
                    this.isDownload = true;
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("配方下载成功");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);

                        arrLog = new ArrayList();
                        arrLog.Add("下载配方成功");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                        arrLog = new ArrayList();
                        arrLog.Add("下载配方讯号 OFF");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);

                        //////配方下载成功后，启动计量标识
                        MNMeteringStartRun();
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// 下载Next配方处理完成处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpDownload_Next_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Same bookkeeping on the shared listFormula as the main-path handler, but once all
            // entries are set it calls UpLoadDeviceRun, closing the upload handshake of the
            // material just weighed instead of starting metering.
            try
            {
                arrLog = new ArrayList();
                foreach (var point in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + " 下载配方  " + point + " " + pointValue[point]);
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);

                bool allSet;
                lock (listFormula)
                {
                var ia = listFormula.Where(l => l.IO_Address == pointValue.Keys.First()).FirstOrDefault();
                if (ia != null)
                {
                    ia.isSetComplete = true;
                }

                allSet = listFormula.Where(isc => isc.isSetComplete == false).Count() == 0;
                }
                if (allSet)//不存在未完成的主料号
                {
                    this.isDownload = true;
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("配方下载成功");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);

                        arrLog = new ArrayList();
                        arrLog.Add("下载配方成功");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                        arrLog = new ArrayList();
                        arrLog.Add("下载配方讯号 OFF");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);

                        UpLoadDeviceRun();
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        #endregion
        #endregion


        #region 启动上传交换信号

        /// <summary>
        /// 配方下载成功后,启动上传交换信号（执行磅秤排料动作）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void RMMUpLoad_DeviceChange(Dictionary<string, string> DeviceValue)
        {
            // Receives the current values of the upload signal and handshake points. Only when
            // every value in the dictionary is "1" does it go on to ScanBarcodeCheckRun; one point
            // at "1" and the other at "0" is only logged. An empty dictionary also passes, since
            // zero matches equals zero entries.
            try
            {
                arrLog = new ArrayList();
                foreach (var point in DeviceValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + "胶磅数据上传  " + point + " " + DeviceValue[point]);
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);
                // The same lines go to both the PLC log and the acceptance log.
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);

                var isUpSignal = DeviceValue.Where(pair => DeviceValue[pair.Key] == "1");
                if (isUpSignal.Count() == DeviceValue.Count)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("胶料计量完成，胶料数据上传讯号 ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);


                    arrLog = new ArrayList();
                    arrLog.Add("计量完成,等待数据上传");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);
                    //开始上传交握信号处理
                    ScanBarcodeCheckRun();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// PC 写入 ON
        /// </summary>
        void UpLoadON()
        {
            // First half of the upload handshake: writes 1 to the Interaction devices titled by
            // deviceParam.INUpLoad and deviceParam.UpLoadComplete in one mixed write, then waits
            // up to about ten seconds for FpUpLoadON_WriteMixedDataComplete and repeats itself on
            // a worker if it has not come. If either device is missing, the IO_Address access
            // throws, is logged, and no repeat starts.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 数据上传交握信号开始ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);

                // Set false before the send, so only a reply to this write can end the poll.
                isUpLoadON = false;
                var InteractionGroups = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault();
                var UpLoadON = InteractionGroups.listDevices.Where(t => t.Title == deviceParam.INUpLoad).FirstOrDefault();
                var UpLoadComplete = InteractionGroups.listDevices.Where(t => t.Title == deviceParam.UpLoadComplete).FirstOrDefault();
                FpUpLoadON.WriteMixedData(deviceService.IP, int.Parse(deviceService.Port),
                  deviceService.StationNo, CommandCode.MixedDataOut, new string[,]{
                      {UpLoadON.IO_Address,"1"},
                      {UpLoadComplete.IO_Address,"1"}
                  });


                var tsk = new Task(() =>
                {
                    for (int i = 0; i * 100 < 10000; i++)
                    {
                        if (isUpLoadON)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                });
                tsk.Start();
                tsk.Wait();
                tsk.Dispose();

                if (!isUpLoadON)
                {
                    BackgroundWorker b = null;
                    try
                    {
                        b = new BackgroundWorker();

                        b.DoWork += (send, args) =>
                        {
                            UpLoadON();
                        };

                        b.RunWorkerCompleted += (send, args) =>
                        {
                            b.Dispose();
                        };

                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null)
                            b.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// PC 写入 ON 完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpUpLoadON_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Sets isUpLoadON, then reads the weight through GetWeighing, unless
            // RealTimeValue.runningState is MANUAL: then the reading is skipped and
            // UpLoadDeviceRun closes the handshake without any weight being recorded.
            try
            {
                this.isUpLoadON = true;
                arrLog = new ArrayList();
                foreach (var point in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + "胶磅数据上传  " + point + "  ON 返回值   " + Function.GetIns().Convert16To10(pointValue[point]));
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);

                // Appended to the list already written, so the acceptance log repeats the PLC
                // lines as well.
                arrLog.Add("胶磅数据上传信号 ON 成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);


                if (RealTimeValue.runningState != PropertyUI.RunningState.MANUAL)
                {
                    arrLog.Add("手工磅数据上传信号 ON  成功");
                    arrLog.Add("手工磅数据开始上传");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                    //ON完成后，读取磅重量
                    GetWeighing();
                }
                else
                {
                    arrLog.Add("当前状态为手动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                    UpLoadDeviceRun();
                }

                arrLog = new ArrayList();
                arrLog.Add("PC 数据上传交握信号 ON 成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        #region 读取磅重量

        void GetWeighing()
        {
            // Reads the scale weight: every device titled "01" in the group named
            // deviceParam.GetWeighing is read in one mixed read. isWeighingComplete is cleared
            // before the read, the thread polls up to about ten seconds for
            // FpUpLoad_ReadMixedDataComplete, and a worker repeats the read if no reply came.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("开始获取计量重量");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);

                //ON完成后，读取磅重量
                isWeighingComplete = false;
                // A missing group makes the foreach below throw; the error is logged and no read
                // is sent.
                var pointGroup = deviceService.listGroups.Where(n => n.Name == deviceParam.GetWeighing).FirstOrDefault();
                var UpLoadAddress = "";
                foreach (var item in pointGroup.listDevices)
                {
                    switch (item.Title)
                    {
                        case "01":
                            // Builds a comma list: devices at D1 and D2 give "D1,D2", which Split
                            // turns back into an array for the read.
                            UpLoadAddress = UpLoadAddress == "" ? "" : UpLoadAddress + ",";
                            UpLoadAddress += item.IO_Address;
                            break;
                        default:
                            break;
                    }
                }
                // The reply arrives in FpUpLoad_ReadMixedDataComplete, keyed by address.
                FpUpLoad.ReadMixedData(deviceService.IP, int.Parse(deviceService.Port),
            deviceService.StationNo, CommandCode.MixedDataIn,
            UpLoadAddress.Split(','));

                var tsk = new Task(() =>
                {
                    for (int i = 0; i * 100 < 10000; i++)
                    {
                        if (isWeighingComplete)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                });
                tsk.Start();
                tsk.Wait();
                tsk.Dispose();

                if (!isWeighingComplete)
                {
                    BackgroundWorker b = null;
                    try
                    {
                        b = new BackgroundWorker();

                        b.DoWork += (send, args) =>
                        {
                            GetWeighing();
                        };

                        b.RunWorkerCompleted += (send, args) =>
                        {
                            b.Dispose();
                        };

                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null)
                            b.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// 读取磅重量完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpUpLoad_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Stores the read weight on the current material and picks the next step. For each
            // returned address belonging to the weighing group, the current material of the first
            // Metering section is closed, given its actual value and raised as a record.
            // meteringFlag ends as "1" if the section still has unfinished materials, otherwise
            // "2" with the section moved to Discharge. "1" selects and downloads the next material
            // on the _Next path; "2" writes the finish flag through MeteringFlag; both paths lead
            // to UpLoadDeviceRun.
            try
            {
                this.isWeighingComplete = true;
                // Stays "2" when no returned address matches a weighing device, so the finish flag
                // is written.
                String meteringFlag = "2";
                var pointGroup = deviceService.listGroups.Where(n => n.Name == deviceParam.GetWeighing).FirstOrDefault();
                foreach (var IO_Address in pointValue.Keys)
                {
                    foreach (var item in pointGroup.listDevices)
                    {
                        if (IO_Address == item.IO_Address)
                        {
                            // Looked up for each matched address; with no section in Metering the
                            // flag is set to "2".
                            var sf = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                            if (sf != null)
                            {
                                var wm = sf.listFormulaDetails.Where(fd => fd.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                                try
                                {
                                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        var mn = RealTimeValue.listRubberMaterialNotifys.Where(notify => notify.MeteringState == 1).FirstOrDefault();
                                        if (mn != null)
                                        {
                                            // Updates the UI row still showing code 1; a converted
                                            // value of 1234 is shown as 12.34.
                                            mn.ActualValue = (decimal.Parse(Function.GetIns().Convert16To10(pointValue[IO_Address]).ToString()) / 100).ToString();
                                        }
                                    }));
                                }
                                catch (Exception)
                                {
                                }

                                if (wm != null)
                                {
                                    // The material is closed here, before the record is raised. A
                                    // failure in a WeighingRecord subscriber is logged by the
                                    // catch below and does not undo the state change.
                                    wm.materialMeteringState = MaterialMeteringState.MeteringComplete;
                                    // The raw value is in hundredths: if Convert16To10 yields
                                    // 1234, ActualValue becomes 12.34m, matching the ×100 scaling
                                    // used when the target was sent.
                                    wm.ActualValue = (decimal.Parse(Function.GetIns().Convert16To10(pointValue[IO_Address]).ToString()) / 100);
                                    try
                                    {
                                        WeighingRecordModel weighingRecordModel = new WeighingRecordModel();
                                        weighingRecordModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                                        weighingRecordModel.ScaleNo = deviceParam.ScaleType;
                                        weighingRecordModel.StepNo = sf.Section;
                                        weighingRecordModel.Batch = sf.CurrentBatch;
                                        // Channel number comes from the material's Sequence;
                                        // bucket and area are always 0 in records from this
                                        // station.
                                        weighingRecordModel.ChannelNo = int.Parse(wm.Sequence.ToString());
                                        weighingRecordModel.MaterialNo = wm.MaterialNo;
                                        weighingRecordModel.WeighingValue = wm.ActualValue;
                                        // Holds the code stored by UpdateScanBarcode when a scan
                                        // was accepted for this material.
                                        weighingRecordModel.Barcode = wm.Barcode;
                                        weighingRecordModel.BucketNo = 0;
                                        weighingRecordModel.AreaNo = 0;
                                        if (WeighingRecord != null)
                                        {
                                            // WeighingRecord and ScaleWeighingRecordBarcode share
                                            // one try, so a throwing WeighingRecord subscriber
                                            // also skips the second event for this record.
                                            WeighingRecord(new List<WeighingRecordModel>() { weighingRecordModel });
                                        }

                                        //将胶料称重记录传输到主界面记录
                                        if (ScaleWeighingRecordBarcode != null)
                                        {
                                            ScaleWeighingRecordBarcode(weighingRecordModel);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
                                    }
                                    // Only one display slot is written, chosen by whichever
                                    // CurrentMatering flag is set first; with neither set the
                                    // value is not shown there.
                                    if (RealTimeValue.currentRubberNotify.CurrentMatering1)
                                    {
                                        RealTimeValue.currentRubberNotify.ActualValue1 = wm.ActualValue.ToString();
                                    }
                                    else if (RealTimeValue.currentRubberNotify.CurrentMatering2)
                                    {
                                        RealTimeValue.currentRubberNotify.ActualValue2 = wm.ActualValue.ToString();
                                    }
                                    else
                                    {
                                    }
                                }
                                else
                                {
                                    // Section in Metering but no material in Metering: the section
                                    // goes to Discharge and the finish flag will be written.
                                    sf.rubberMeteringState = MeteringState.Discharge;
                                    meteringFlag = "2";
                                }
                                // Example: three materials, two now complete: the count is 1, so
                                // "1" and the next material follows; after the third the count is
                                // 0 and the section moves to Discharge.
                                if (sf.listFormulaDetails.Where(fd => fd.materialMeteringState != MaterialMeteringState.MeteringComplete).Count() == 0)
                                {
                                    sf.rubberMeteringState = MeteringState.Discharge;
                                    meteringFlag = "2";
                                }
                                else
                                {
                                    meteringFlag = "1";
                                }
                            }
                            else
                            {
                                meteringFlag = "2";
                            }
                            // Leaves only the inner device loop; each further returned address is
                            // handled the same way and the flag it sets replaces the earlier one.
                            break;
                        }
                    }
                }

                arrLog = new ArrayList();
                arrLog.Add("获取计量重量成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);

                arrLog = new ArrayList();
                arrLog.Add("胶磅数据上传成功");
                arrLog.Add("胶磅数据上传讯号 OFF");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);

                // Runs on the reply thread, which DownloadFormula and MeteringFlag then block for
                // up to about ten seconds while they wait.
                if (meteringFlag == "1")//胶磅计量完成
                {
                    RubberMaterialMetering();
                    DownloadFormula(meteringFlag, false);
                }
                else
                {
                    MeteringFlag(meteringFlag);
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        #endregion


        #region RM2203素材计量

        /// <summary>
        /// PC 写入 OFF
        /// </summary>
        void UpLoadOFF()
        {
            // Second half of the upload handshake: writes 0 to the two Interaction devices
            // UpLoadON set to 1, with the same wait and repeat. The worker checks isUpLoadOFF
            // again before resending, so a reply that came just after the wait ended stops the
            // repeat.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 数据上传交握信号开始OFF");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);

                isUpLoadOFF = false;
                var InteractionGroups = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault();
                var UpLoadON = InteractionGroups.listDevices.Where(t => t.Title == deviceParam.INUpLoad).FirstOrDefault();
                var UpLoadComplete = InteractionGroups.listDevices.Where(t => t.Title == deviceParam.UpLoadComplete).FirstOrDefault();
                // Device lookups mirror UpLoadON; a missing device throws, is logged and leaves
                // isUpLoadOFF false with no repeat.
                FpUpLoadOFF.WriteMixedData(deviceService.IP, int.Parse(deviceService.Port),
                  deviceService.StationNo, CommandCode.MixedDataOut, new string[,]{
                      {UpLoadON.IO_Address,"0"},
                      {UpLoadComplete.IO_Address,"0"}
                  });

                var tsk = new Task(() =>
                {
                    for (int i = 0; i * 100 < 10000; i++)
                    {
                        if (isUpLoadOFF)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                });
                tsk.Start();
                tsk.Wait();
                tsk.Dispose();

                if (!isUpLoadOFF)
                {
                    BackgroundWorker b = null;
                    try
                    {
                        b = new BackgroundWorker();

                        b.DoWork += (send, args) =>
                        {
                            if (!isUpLoadOFF) UpLoadOFF();
                        };

                        b.RunWorkerCompleted += (send, args) =>
                        {
                            b.Dispose();
                        };

                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null)
                            b.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// PC 写入 OFF 完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpUpLoadOFF_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Confirms the OFF write once; while isUpLoadOFF is already true, a further reply,
                // for instance to a repeated write, returns here.
                lock (handshakeConfirmLock)
                {
                    if (isUpLoadOFF) return;
                    isUpLoadOFF = true;
                }
                arrLog = new ArrayList();
                foreach (var point in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + "胶磅数据上传  " + point + "  OFF 返回值   " + Function.GetIns().Convert16To10(pointValue[point]));
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);

                arrLog.Add("胶磅数据上传信号 OFF 成功");
                arrLog.Add("胶磅计量完成，数据上传完成，执行磅秤排料判断");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);

                arrLog = new ArrayList();
                arrLog.Add("PC 数据上传交握信号开始OFF 成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);
                // Clears the displayed barcode, ready for the next material.
                RealTimeValue.currentRubberNotify.RubberBarcode = "";
                //判断是否进行对象排料
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() > 0)
                {
                    // Raised only when some section has reached Discharge, meaning the last
                    // material of a section was weighed; otherwise nothing further is started
                    // here.
                    if (MeteringComplete != null)
                    {
                        MeteringComplete();
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        #endregion

        /// <summary>
        /// 获取数据完成通知获取开始读取磅数据交握PLC处理
        /// </summary>
        void UpLoadDeviceRun()
        {
            try
            {
                // Starts the upload handshake notifier, whose completion calls UpLoadOFF. Reached
                // after a _Next download, after the finish flag is written, and straight from the
                // ON handler in MANUAL state; does nothing if the notifier was never created.
                if (RNUpLoadDevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("手工磅获取PLC 交握OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                    RNUpLoadDevice.DeviceAction();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// 获取数据完成通知获取开始读取磅数据交握PLC处理完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void RNUpLoadDevice_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                // Link from the upload handshake notifier to the OFF write.
                arrLog = new ArrayList();
                arrLog.Add("手工磅获取PLC 交握OFF Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                UpLoadOFF();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        #endregion



        #region Metering Complete 料号计量完成

        /// <summary>
        /// 计量完成标识写入
        /// </summary>
        void MeteringFlag(String strValue)
        {
            try
            {
                // Writes strValue (the weight handler passes "2") to the SignalFlag device titled
                // by deviceParam.MeteringFlag, waits up to about ten seconds for the
                // acknowledgement, and, as in UpLoadOFF, the worker resends only while the flag is
                // still unset.
                isMeteringFlag = false;
                // Throws, then caught and logged, if there is no SignalFlag group or no device
                // with that title; isMeteringFlag then stays false and no repeat starts.
                var pointMeteringDevice = deviceService.listGroups.Where(n => n.Name == "SignalFlag").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.MeteringFlag).FirstOrDefault();
                FpMeteringFlag.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port),
                deviceService.StationNo, CommandCode.SeriesDataOut, pointMeteringDevice.IO_Address, new String[] { strValue });



                var tsk = new Task(() =>
                {
                    for (int i = 0; i * 100 < 10000; i++)
                    {
                        if (isMeteringFlag)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                });
                tsk.Start();
                tsk.Wait();
                tsk.Dispose();

                if (!isMeteringFlag)
                {
                    BackgroundWorker b = null;
                    try
                    {
                        b = new BackgroundWorker();

                        b.DoWork += (send, args) =>
                        {
                            if (!isMeteringFlag) MeteringFlag(strValue);
                        };

                        b.RunWorkerCompleted += (send, args) =>
                        {
                            b.Dispose();
                        };

                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null)
                            b.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// 计量完成标识写入完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpMeteringFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                lock (handshakeConfirmLock)
                {
                    // Only the first reply while the flag is false proceeds; a later duplicate
                    // returns without calling UpLoadDeviceRun again.
                    if (isMeteringFlag) return;
                    isMeteringFlag = true;
                }
                arrLog = new ArrayList();
                arrLog.Add("Write 胶磅计量旗标 1(通知PLC下载新的配方或停止) 写入成功");
                UpLoadDeviceRun();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// 胶磅计量
        /// </summary>
        public void MeteringRun()
        {
            // Public entry for metering the active section: chooses the material and sends it on
            // the main path, whose completion starts metering through MNMeteringStartRun. A
            // section must already be in Metering, or an empty FormulaDetail is sent; the caller
            // is blocked for up to about ten seconds by the download wait.
            RubberMaterialMetering();
            DownloadFormula("1", true);
        }


        #endregion

        #region 启动配方计量处理

        /// <summary>
        /// 启动计量
        /// </summary>
        public void MNMeteringStartRun()
        {
            try
            {
                // Requests the group action on MeteringStartGroup; its completion below only logs.
                if (MNMeteringStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("启动胶磅开始计量讯号已启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                    MNMeteringStart.DeviceAction();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// 启动计量完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void MNMeteringStart_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("启动胶磅开始计量讯号成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        #endregion


        #region 条码处理

        /// <summary>
        /// 扫描条码数据则显示数据
        /// </summary>
        /// <param name="strValue"></param>
        private void netBarcode_DataReceived(object sender, string data)
        {
            // Handles one string from the serial reader against the material being metered, and
            // the material's BarcodeState decides the path. NotScanning means the scan came before
            // weighing finished, so an accepted code is only recorded; WaitScanning means
            // ScanBarcodeCheckRun is holding the upload for it, so an accepted code also calls
            // UpLoadON. Any other state rejects the scan. Accepted codes write "0" through
            // ScanBarcodeFlag and are stored on the material; rejected ones write "1".
            try
            {
                //获取通讯口正在计量的料号
                var material = GetScanMaterialNo();
                // With no material in Metering the scan is dropped here, before any flag is
                // written.
                if (material.MaterialNo == "") return;

                // scanBarcodeState is static, so this lock serialises scans and
                // ScanBarcodeCheckRun across every RubberStation instance; ScanBarcodeFlag and
                // UpLoadON each wait up to about ten seconds while it is held.
                lock (scanBarcodeState)
                {
                    if (GetIsScanBarcode() == BarcodeScanState.NotScanning)
                    {
                        // The raw scan is shown even when it is rejected later.
                        RealTimeValue.currentRubberNotify.RubberBarcode = data;
                        MaterialBarcodeModel mbcModel = new MaterialBarcodeModel();
                        mbcModel.Barcode = data;
                        mbcModel.MaterialNo = material.MaterialNo;
                        mbcModel.BarcodeShelfLife = false;

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("计量未完成，条码已扫描成功:{0}", mbcModel.Barcode));
                        //判断扫描物料
                        if (mbcModel.Barcode.Length >= SystemSetting.ScanGeneralBarcode.Length)
                        {
                            // A code at least as long as ScanGeneralBarcode whose leading part
                            // matches it, ignoring case, is accepted without a database check:
                            // with the setting "GEN", "gen-0042" passes. Shorter codes skip this
                            // test and go straight to the database check.
                            if (mbcModel.Barcode.Substring(0, SystemSetting.ScanGeneralBarcode.Length).ToUpper() == SystemSetting.ScanGeneralBarcode.ToUpper())
                            {
                                UpdateScanBarcode(BarcodeScanState.ScanComplete, data);
                                ScanBarcodeFlag("0");
                                arrLog.Add("计量未完成，通用条码");
                            }
                            else
                            {
                                //获取原料的料号类型
                                if (material.MaterialType == "2")
                                    mbcModel.BarcodeShelfLife = true;
                                //原料检测
                                bool isYesNo = bMaterialBarcode.CheckRubberScaleBarcode(mbcModel);
                                // When material type is "2", BarcodeShelfLife was set on the model
                                // given to the check. An accepted code is marked ScanComplete and
                                // flagged "0" before UpdateRubberScaleBarcode, so an exception
                                // from that update is swallowed and the scan stays accepted.
                                if (isYesNo)
                                {
                                    try
                                    {
                                        UpdateScanBarcode(BarcodeScanState.ScanComplete, data);
                                        ScanBarcodeFlag("0");
                                        var result = bMaterialBarcode.UpdateRubberScaleBarcode(mbcModel);

                                        arrLog.Add("计量未完成，数据库条码");
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else
                                {
                                    // Rejected: BarcodeState stays NotScanning, so another scan
                                    // for the same material can still be accepted.
                                    ScanBarcodeFlag("1");
                                    arrLog.Add("计量未完成，错误条码");
                                }
                            }
                        }
                        else
                        {
                            //获取原料的料号类型
                            if (material.MaterialType == "2")
                                mbcModel.BarcodeShelfLife = true;
                            // Same database check for codes shorter than the general setting.
                            bool isYesNo = bMaterialBarcode.CheckRubberScaleBarcode(mbcModel);
                            if (isYesNo)
                            {
                                try
                                {
                                    UpdateScanBarcode(BarcodeScanState.ScanComplete, data);
                                    ScanBarcodeFlag("0");
                                    var result = bMaterialBarcode.UpdateRubberScaleBarcode(mbcModel);

                                    arrLog.Add("计量未完成，数据库条码");
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else
                            {
                                ScanBarcodeFlag("1");
                                arrLog.Add("计量未完成，错误条码");
                            }
                        }
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC, "Barcode");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);
                    }
                    else if (GetIsScanBarcode() == BarcodeScanState.WaitScanning)
                    {
                        // WaitScanning path: the same checks as above, but each accepted code also
                        // calls UpLoadON to start the upload deferred by ScanBarcodeCheckRun.
                        RealTimeValue.currentRubberNotify.RubberBarcode = data;
                        MaterialBarcodeModel mbcModel = new MaterialBarcodeModel();
                        mbcModel.Barcode = data;
                        mbcModel.MaterialNo = material.MaterialNo;
                        mbcModel.BarcodeShelfLife = false;

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("计量完成，条码已扫描成功:{0}", mbcModel.Barcode));
                        //判断扫描物料
                        if (mbcModel.Barcode.Length >= SystemSetting.ScanGeneralBarcode.Length)
                        {
                            if (mbcModel.Barcode.Substring(0, SystemSetting.ScanGeneralBarcode.Length).ToUpper() == SystemSetting.ScanGeneralBarcode.ToUpper())
                            {
                                UpdateScanBarcode(BarcodeScanState.ScanComplete, data);
                                ScanBarcodeFlag("0");
                                // State is set to ScanComplete before UpLoadON, so a second scan
                                // during the ON wait takes the rejection branch.
                                UpLoadON();
                                arrLog.Add("计量完成，通用条码");
                            }
                            else
                            {
                                //获取原料的料号类型
                                if (material.MaterialType == "2")
                                    mbcModel.BarcodeShelfLife = true;
                                bool isYesNo = bMaterialBarcode.CheckRubberScaleBarcode(mbcModel);
                                if (isYesNo)
                                {
                                    try
                                    {
                                        // Here the flag is written before the state is updated,
                                        // the reverse of the NotScanning path; both happen before
                                        // UpLoadON.
                                        ScanBarcodeFlag("0");
                                        UpdateScanBarcode(BarcodeScanState.ScanComplete, data);
                                        UpLoadON();

                                        var result = bMaterialBarcode.UpdateRubberScaleBarcode(mbcModel);

                                        arrLog.Add("计量完成，数据库条码");
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else
                                {
                                    // Rejected: the material stays WaitScanning, so a later valid
                                    // scan can still release the upload.
                                    ScanBarcodeFlag("1");

                                    arrLog.Add("计量完成，错误条码");
                                }
                            }
                        }
                        else
                        {
                            //获取原料的料号类型
                            if (material.MaterialType == "2")
                                mbcModel.BarcodeShelfLife = true;
                            bool isYesNo = bMaterialBarcode.CheckRubberScaleBarcode(mbcModel);
                            if (isYesNo)
                            {
                                try
                                {
                                    ScanBarcodeFlag("0");
                                    UpdateScanBarcode(BarcodeScanState.ScanComplete, data);
                                    UpLoadON();
                                    var result = bMaterialBarcode.UpdateRubberScaleBarcode(mbcModel);

                                    arrLog.Add("计量完成，数据库条码");
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else
                            {
                                ScanBarcodeFlag("1");

                                arrLog.Add("计量完成，错误条码");
                            }
                        }

                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC, "Barcode");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);
                    }
                    else
                    {
                        // Reached when the material is already ScanComplete; GetIsScanBarcode also
                        // returns ScanComplete when nothing is in Metering, but that case normally
                        // returned at the material check.
                        ScanBarcodeFlag("1");


                        arrLog = new ArrayList();
                        arrLog.Add("该原料已扫描完成");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC, "Barcode");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance, deviceParam.ScaleType);
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// 获取计量中料号
        /// </summary>
        private FormulaDetail GetScanMaterialNo()
        {
            // Returns a new FormulaDetail with only MaterialNo and MaterialType copied from the
            // current material; all other fields keep the defaults of a new entry, and MaterialNo
            // is set only when a material is in Metering.
            FormulaDetail material = new FormulaDetail();
            try
            {
                var sf = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                if (sf != null)
                {
                    var wm = sf.listFormulaDetails.Where(fd => fd.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                    if (wm != null)
                    {
                        material.MaterialNo = wm.MaterialNo;
                        material.MaterialType = wm.MaterialType;
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
            return material;
        }
        /// <summary>
        /// 扫描条码标识写入
        /// </summary>
        void ScanBarcodeFlag(String strValue)
        {
            // Writes strValue to the SignalFlag device titled by
            // deviceParam.RubberScanBarcodeFlag: "0" after an accepted scan, "1" after a rejected
            // or repeated one. Waits up to about ten seconds for the acknowledgement and resends
            // from a worker if none came.
            try
            {
                isScanBarcodeFlag = false;
                // A missing group or device throws here, is logged, and leaves isScanBarcodeFlag
                // false with no resend.
                var pointMeteringDevice = deviceService.listGroups.Where(n => n.Name == "SignalFlag").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.RubberScanBarcodeFlag).FirstOrDefault();
                FpScanBarcodeFlag.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port),
                deviceService.StationNo, CommandCode.SeriesDataOut, pointMeteringDevice.IO_Address, new String[] { strValue });

                var tsk = new Task(() =>
                {
                    for (int i = 0; i * 100 < 10000; i++)
                    {
                        if (isScanBarcodeFlag)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                });
                tsk.Start();
                tsk.Wait();
                tsk.Dispose();

                if (!isScanBarcodeFlag)
                {
                    BackgroundWorker b = null;
                    try
                    {
                        b = new BackgroundWorker();

                        b.DoWork += (send, args) =>
                        {
                            ScanBarcodeFlag(strValue);
                        };

                        b.RunWorkerCompleted += (send, args) =>
                        {
                            b.Dispose();
                        };

                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null)
                            b.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// 扫描条码标识写入完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpScanBarcodeFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Each acknowledged flag write, accept or reject, is followed by the scan-start
                // group action.
                isScanBarcodeFlag = true;
                arrLog = new ArrayList();
                arrLog.Add("Write 扫描旗标写入完成");
                ScanBarcodeRunAction();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        #region 启动条码发送命令

        /// <summary>
        /// 启动条码发送命令
        /// </summary>
        public void ScanBarcodeRunAction()
        {
            try
            {
                // Does nothing if the notifier was never created; its completion only logs.
                if (MNScanBarcodeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("扫描发送启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                    MNScanBarcodeStart.DeviceAction();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// 扫描条码发送完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void MNScanBarcodeStart_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("扫描发送完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        #endregion

        /// <summary>
        /// 检查是否启动PC写入
        /// </summary>
        public void ScanBarcodeCheckRun()
        {
            try
            {
                // Called when the PLC signals an upload. Only the exact value "Y" makes the upload
                // wait for a barcode; any other value calls UpLoadON at once.
                if (SystemSetting.ScanRubberBarcode == "Y")
                {
                    // Check and state change share the static scan lock with the scan handler, so
                    // a scan cannot land between reading the state and setting WaitScanning.
                    lock (scanBarcodeState)
                    {
                        //当前计量状态料号为计量完成状态则可以进行下一步操作
                        if (GetIsScanBarcode() == BarcodeScanState.ScanComplete)
                        {
                            // Material already scanned while metering, or no material in Metering
                            // at all: the upload starts now.
                            UpLoadON();
                        }
                        else
                        {
                            // Marks the material WaitScanning and clears its barcode; the upload
                            // then starts from netBarcode_DataReceived after an accepted scan.
                            UpdateScanBarcode(BarcodeScanState.WaitScanning, "");
                        }
                    }
                }
                else
                {
                    UpLoadON();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }


        /// <summary>
        /// 获取料号的扫描状态
        /// </summary>
        /// <returns></returns>
        private BarcodeScanState GetIsScanBarcode()
        {
            try
            {
                // Returns the current material's BarcodeState. With no active section, no material
                // in Metering, or an error, it returns ScanComplete, which lets
                // ScanBarcodeCheckRun go on and makes the scan handler reject a scan.
                var sf = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                if (sf != null)
                {
                    var wm = sf.listFormulaDetails.Where(fd => fd.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                    if (wm != null)
                    {
                        return wm.BarcodeState;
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
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
                return BarcodeScanState.ScanComplete;
            }
        }

        /// <summary>
        /// 更新料号的扫描状态
        /// </summary>
        private void UpdateScanBarcode(BarcodeScanState barcodeState, String Barcode)
        {
            try
            {
                // Changes only the material in Metering of the first Metering section; with none,
                // the call does nothing.
                var sf = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault();
                if (sf != null)
                {
                    var wm = sf.listFormulaDetails.Where(fd => fd.materialMeteringState == MaterialMeteringState.Metering).FirstOrDefault();
                    if (wm != null)
                    {
                        // The barcode stored here is the one the weighing record later carries.
                        wm.BarcodeState = barcodeState;
                        wm.Barcode = Barcode;
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        #endregion



        #region 排料
        /// <summary>
        /// 1排料雷射启动处理
        /// </summary>
        public void DischargeLaserDeviceRun()
        {
            // Public entry for discharging the scale: starts the laser notifier for the device
            // titled by deviceParam.Laser; its completion calls DischargeRun, and the discharge
            // group completion moves the section state on.
            try
            {
                //排料处理
                if (RNDischargeLaserDevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("胶料雷射信号 ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                    RNDischargeLaserDevice.DeviceAction();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// 1排料雷射启动完成处理
        /// </summary>
        private void RNDischargeLaserDevice_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("胶料雷射信号 ON Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);

                // Discharge starts only after the laser action has completed.
                DischargeRun();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// 1排料处理
        /// </summary>
        void DischargeRun()
        {
            try
            {
                // Requests the DischargeStart group action; nothing happens if the notifier was
                // never created.
                if (MNDischargeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("胶磅排料讯号开始执行");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                    MNDischargeStart.DeviceAction();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// 1排料完成处理
        /// </summary>
        private void MNDischargeStart_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                // UI lists are cleared asynchronously on the dispatcher, so they may still show
                // old rows while the state change below runs.
                Application.Current.Dispatcher.BeginInvoke(
                  new Action(() =>
                  {
                      RealTimeValue.listRubberMaterialNotifys.Clear();
                      RealTimeValue.currentRubberNotify.DisposeList();
                  }));

                arrLog = new ArrayList();
                // LastOrDefault picks the last Discharge section in list order; with none, only
                // DischargeComplete is raised.
                var sf = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).LastOrDefault();
                if (sf != null)
                {
                    sf.rubberMeteringState = MeteringState.MiddleDischarge;
                }
                arrLog.Add("胶磅排料讯号执行完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                if (DischargeComplete != null)
                {
                    DischargeComplete();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        #endregion

        #region 中间桶排料

        /// <summary>
        /// 2 中间桶排料雷射启动处理
        /// </summary>
        public void MiddleDischargeLaserDeviceRun()
        {
            // Public entry for the middle-bucket discharge: requests the laser action on the
            // device titled by deviceParam.DeliverLaser, and its completion starts the middle
            // discharge group action.
            try
            {
                //排料处理
                if (RNMiddleDischargeLaserDevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("胶料中间桶雷射信号 ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                    RNMiddleDischargeLaserDevice.DeviceAction();
                    // Raised right after the request, without waiting for the laser action to
                    // complete.
                    if (MiddleDischargeStart != null)
                    {
                        MiddleDischargeStart(deviceParam.ScaleType);
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// 2中间桶排料雷射启动完成处理
        /// </summary>
        private void RNMiddleDischargeLaserDevice_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                // Middle discharge starts only after the laser action has completed.
                arrLog = new ArrayList();
                arrLog.Add("胶料中间桶雷射信号 ON Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                MiddleDischargeRun();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// 2中间桶排料处理
        /// </summary>
        void MiddleDischargeRun()
        {
            try
            {
                // Requests the MiddleDischargeStart group action; nothing happens if the notifier
                // was never created.
                if (MNMiddleDischargeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("胶磅中间桶排料启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                    MNMiddleDischargeStart.DeviceAction();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// 2中间桶排料完成处理
        /// </summary>
        private void MNMiddleDischargeStart_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                // No section state is changed here; in this class MiddleDischarge sections are
                // removed only by the manual-signal handler.
                arrLog = new ArrayList();
                arrLog.Add("胶磅中间桶排料完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);

                if (MiddleDischargeComplete != null)
                {
                    MiddleDischargeComplete(deviceParam.ScaleType);
                }
                if (MeteringComplete != null)
                {
                    MeteringComplete();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        #endregion


        #region 自动手动信号状态
        /// <summary>
        /// READ用PLC 自动模式
        /// </summary>
        /// <param name="PointAddress"></param>
        /// <param name="PointValue"></param>
        private void RMPLCAuto_DeviceChange(string PointAddress, string PointValue)
        {
            try
            {
                // Only "1" counts; AutoModel is set back to false by the manual handler, not by
                // this point returning to 0.
                if (PointValue == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add("自动信号 ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                    RealTimeValue.autoRubberNotify.AutoModel = true;
                    // AutoComplete fires only when the global running state is RUNNING.
                    if (RealTimeValue.runningState == PropertyUI.RunningState.RUNNING)
                    {
                        if (AutoComplete != null)
                        {
                            AutoComplete();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// READ用PLC 手动模式完成
        /// </summary>
        private void RMPLCManual_DeviceChange(string PointAddress, string PointValue)
        {
            try
            {
                // A "1" aborts the station: shared flags and the UI list are cleared, Dispose ends
                // pending waits and calls InitLoad on the notifiers, the RubberReset points are
                // zeroed, sections in MiddleDischarge are dropped from the shared list, and
                // ManualComplete is raised.
                if (PointValue == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add("手动信号 ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                    RealTimeValue.autoRubberNotify.AutoModel = false;
                    RealTimeValue.MachineAlarm.RubberMeteringProcess = false;
                    RealTimeValue.currentRubberNotify.isMiddleDischarge = false;
                    Application.Current.Dispatcher.BeginInvoke(
                      new Action(() =>
                      {
                          RealTimeValue.listRubberMaterialNotifys.Clear();
                      }));
                    // Setting every wait flag true makes each polling loop stop at its next 100 ms
                    // check without scheduling a resend; the instance keeps handling signals
                    // afterwards.
                    this.Dispose();

                    // Zeroes every RubberReset point; the reset's completion handler is empty, so
                    // nothing follows it.
                    RRubberResetRun();

                    //清空中间
                    listRubberSectionFormulaModels.RemoveAll(meterState => meterState.rubberMeteringState == MeteringState.MiddleDischarge);
                    // Sections still in Metering or Discharge stay in the caller's list; only
                    // MiddleDischarge ones were removed above.
                    if (ManualComplete != null)
                    {
                        ManualComplete();
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// 标签自动启动
        /// </summary>
        /// <param name="strValue"></param>
        void AutoManualWrite(String[] strValue)
        {
            try
            {
                // Writes strValue to the PLCAuto device of the first Interaction group with
                // ContinuousNoReplyOut, then waits and resends on a worker like the other writes,
                // ending the wait when FpAutoManual_WriteSeriesDataComplete sets isAutoManual.
                isAutoManual = false;
                var InteractionGroups = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList();
                // The predicate FirstOrDefault gives null for a missing device, so the IO_Address
                // access below throws; the error is logged and no resend starts.
                var startKPLCResetABL = InteractionGroups.FirstOrDefault().listDevices.FirstOrDefault(t => t.Title == "PLCAuto");
                FpAutoManual.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port),
                  deviceService.StationNo, CommandCode.ContinuousNoReplyOut, startKPLCResetABL.IO_Address, strValue);

                var tsk = new Task(() =>
                {
                    for (int i = 0; i * 100 < 10000; i++)
                    {
                        if (isAutoManual)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                });
                tsk.Start();
                tsk.Wait();
                tsk.Dispose();

                if (!isAutoManual)
                {
                    // An extra try around the worker logs any failure to start it.
                    try
                    {
                        BackgroundWorker b = null;
                        try
                        {
                            b = new BackgroundWorker();
                            b.DoWork += (send, args) =>
                            {
                                AutoManualWrite(strValue);
                            };
                            b.RunWorkerCompleted += (send, args) =>
                            {
                                b.Dispose();
                            };
                            b.RunWorkerAsync();
                        }
                        finally
                        {
                            if (b != null)
                                b.Dispose();
                        }
                    }
                    catch (Exception exp)
                    {
                        Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// 手自动写入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpAutoManual_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Ends the wait in AutoManualWrite; nothing else follows the switch.
                isAutoManual = true;
                arrLog = new ArrayList();
                arrLog.Add("手自动切换完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        #endregion

        /// <summary>
        /// 胶料复位
        /// </summary>
        void RRubberResetRun()
        {
            try
            {
                // Writes the zero values prepared in the constructor; does nothing if the writer
                // was never created.
                if (MDRRubberReset != null)
                {
                    MDRRubberReset.Dispose();
                    MDRRubberReset.WriteMixedValue();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// 复位完成
        /// </summary>
        /// <param name="moreDeviceValue"></param>
        private void MDRRubberReset_DeviceActionComplete(List<GroupDevice.MoreDeviceValue> moreDeviceValue)
        {
        }







        #region  胶料叫料处理

        //＊＊开始叫料PLC交换到交握信号 RM6050 = 1 判定是否为更换料号后,再是否更换某种原料后叫料＊＊  2019/11/5
        private void RMMRubberCall_DeviceChange(Dictionary<string, string> DeviceValue)
        {
            // Call handshake, answered by the PC in four steps: ON write (1 to RubberCallRecive
            // and RubberCallReciveComplete), the RequestNotify action on RubberCallHandshake, OFF
            // write (0 to both points), then CallComplete. Only when every reported value is "1"
            // does the handshake start.
            try
            {
                arrLog = new ArrayList();
                foreach (var point in DeviceValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + "  " + point + " " + DeviceValue[point]);
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLC);
                // An empty dictionary also passes, since zero matches equals zero entries.
                var isUpSignal = DeviceValue.Where(pair => DeviceValue[pair.Key] == "1");
                if (isUpSignal.Count() == DeviceValue.Count)
                {
                    RubberCallON();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// PC 写入 ON
        /// </summary>
        void RubberCallON()
        {
            try
            {
                // Both Interaction devices must exist; a missing one throws inside the try, is
                // logged, and leaves isRubberCallON false with no resend.
                isRubberCallON = false;
                var InteractionGroups = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault();
                var RubberCallRecive = InteractionGroups.listDevices.Where(t => t.Title == "RubberCallRecive").FirstOrDefault();
                var RubberCallReciveComplete = InteractionGroups.listDevices.Where(t => t.Title == "RubberCallReciveComplete").FirstOrDefault();
                FpRubberCallON.WriteMixedData(deviceService.IP, int.Parse(deviceService.Port),
                  deviceService.StationNo, CommandCode.MixedDataOut, new string[,]{
                      {RubberCallRecive.IO_Address,"1"},
                      {RubberCallReciveComplete.IO_Address,"1"}
                  });


                var tsk = new Task(() =>
                {
                    // Shorter wait than the other writes: i runs from 0 to 49, about five seconds.
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isRubberCallON)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                });
                tsk.Start();
                tsk.Wait();
                tsk.Dispose();

                if (!isRubberCallON)
                {
                    BackgroundWorker b = null;
                    try
                    {
                        b = new BackgroundWorker();
                        b.DoWork += (send, args) =>
                        {
                            RubberCallON();
                        };
                        b.RunWorkerCompleted += (send, args) =>
                        {
                            b.Dispose();
                        };
                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null)
                            b.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// PC 写入 ON 完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpRubberCallON_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Sets the flag first so the poll in RubberCallON ends, then starts the handshake
            // notifier; no try is needed, since RubberCallDeviceRun catches its own errors.
            isRubberCallON = true;
            RubberCallDeviceRun();
        }



        /// <summary>
        /// 获取数据完成通知获取开始读取磅数据交握PLC处理
        /// </summary>
        void RubberCallDeviceRun()
        {
            try
            {
                // Does nothing if the notifier was never created; its completion calls
                // RubberCallOFF.
                if (RNRubberCallDevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("胶料叫料 PLC 交握 OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                    RNRubberCallDevice.DeviceAction();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// 数据交互 手工下载数据停止
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        void RNRubberCallDevice_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                // Link from the call handshake notifier to the OFF write.
                arrLog = new ArrayList();
                arrLog.Add("胶料叫料 PLC 交握 OFF Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.acceptance);
                RubberCallOFF();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }





        /// <summary>
        /// PC 写入 OFF
        /// </summary>
        void RubberCallOFF()
        {
            try
            {
                // Mirror of RubberCallON with 0 written and isRubberCallOFF as the flag; the wait
                // is again about five seconds.
                isRubberCallOFF = false;
                var InteractionGroups = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault();
                var RubberCallRecive = InteractionGroups.listDevices.Where(t => t.Title == "RubberCallRecive").FirstOrDefault();
                var RubberCallReciveComplete = InteractionGroups.listDevices.Where(t => t.Title == "RubberCallReciveComplete").FirstOrDefault();
                FpRubberCallOFF.WriteMixedData(deviceService.IP, int.Parse(deviceService.Port),
                  deviceService.StationNo, CommandCode.MixedDataOut, new string[,]{
                      {RubberCallRecive.IO_Address,"0"},
                      {RubberCallReciveComplete.IO_Address,"0"}
                  });


                var tsk = new Task(() =>
                {
                    // i runs from 0 to 49: about fifty checks 100 ms apart.
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isRubberCallOFF)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                });
                tsk.Start();
                tsk.Wait();
                tsk.Dispose();

                if (!isRubberCallOFF)
                {
                    BackgroundWorker b = null;
                    try
                    {
                        b = new BackgroundWorker();
                        b.DoWork += (send, args) =>
                        {
                            RubberCallOFF();
                        };
                        b.RunWorkerCompleted += (send, args) =>
                        {
                            b.Dispose();
                        };
                        b.RunWorkerAsync();
                    }
                    finally
                    {
                        if (b != null)
                            b.Dispose();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.Exception);
            }
        }
        /// <summary>
        /// PC 写入 OFF 完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpRubberCallOFF_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // CallComplete fires only after the OFF write is acknowledged, ending the call cycle.
            isRubberCallOFF = true;

            if (CallComplete != null)
            {
                CallComplete();
            }
        }



        #endregion


        public void Dispose()
        {
            // Every wait flag is set true first, so each polling loop stops at its next check and
            // skips its resend branch.
            isAutoManual = true;
            isDownload = true;
            isUpLoadOFF = true;
            isUpLoadON = true;
            isWeighingComplete = true;
            isMeteringFlag = true;
            isScanBarcodeFlag = true;
            isRubberCallON = true;
            isRubberCallOFF = true;

            #region 排料关掉配置参数
            // Requires the full constructor: each notifier field is used without a null check, so
            // with the parameterless one the first InitLoad throws and nothing after it runs.
            RNDischargeLaserDevice.InitLoad();
            RNMiddleDischargeLaserDevice.InitLoad();
            RNUpLoadDevice.InitLoad();
            MNDischargeStart.InitLoad();
            MNMeteringStart.InitLoad();
            MNMiddleDischargeStart.InitLoad();
            MNScanBarcodeStart.InitLoad();
            RNRubberCallDevice.InitLoad();
            // The reset writer is disposed here; RRubberResetRun later calls Dispose on it again
            // before writing.
            MDRRubberReset.Dispose();
            #endregion
            // UI list is cleared asynchronously on the dispatcher, after Dispose itself has
            // returned.
            Application.Current.Dispatcher.BeginInvoke(
                          new Action(() =>
                          {
                              RealTimeValue.listRubberMaterialNotifys.Clear();
                          }));

        }
    }
}
