/*
 * Drives one rubber scale through OPC exchanges with its PLC: it downloads each material's
 * setpoints, waits for the PLC's data-upload request, optionally checks a scanned barcode, reads
 * the weight, records it, then downloads the next material or flags the section finished. Steps
 * are chained through OPC write and read completion callbacks, where offsets added to a group's
 * TransactionID choose what follows, and the current section and material are found by their state
 * enums in the shared work order. Busy flags drop a request while an earlier write is pending.
 * Discharge, middle-bucket discharge, material call and reset run as separate handshakes.
 */
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using Common;
using NetRsDevice;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemEnum;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPCDeviceService;
using OPCDeviceService.Device;
using OPCDeviceService.Handshake;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using LogType = Common.Log.LogType;

namespace OPC.AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// 胶料技术员称量
    /// </summary>
    public class RubberScales : IDisposable
    {
        /// <summary>
        /// 胶料日志
        /// </summary>
        private ArrayList arrLog;
        /// <summary>
        /// 配方计量PLC交握使用的工单信息
        /// </summary>
        private WorkOrderModel CurrentWorkOrder = new WorkOrderModel();

        /// <summary>
        /// Signature shared by the scale-level events. Every raise in this class passes
        /// ScaleGroupParamModel.ScaleType, so one subscriber attached to several scales can tell
        /// which one reported.
        /// </summary>
        public delegate void ScaleEventArgs(ScaleType ScaleType);

        /// <summary>
        /// Signature for the two record events. UpdateScaleActualValue raises them with a new list
        /// holding exactly one record, the material just weighed.
        /// </summary>
        public delegate void WeighingRecordEventArgs(ScaleType ScaleType, List<WeighingRecordModel> listWeighingRecordModels);

        /// <summary>
        /// 计量完成事件
        /// </summary>
        public event ScaleEventArgs OnMeteringComplete;

        /// <summary>
        /// 排料完成事件
        /// </summary>
        public event ScaleEventArgs OnDischargeComplete;

        /// <summary>
        /// 中间桶排料开始事件
        /// </summary>
        public event ScaleEventArgs OnMiddleDischargeStart;

        /// <summary>
        /// 中间桶排料完成事件
        /// </summary>
        public event ScaleEventArgs OnMiddleDischargeComplete;

        /// <summary>
        /// 叫料完成事件
        /// </summary>
        public event ScaleEventArgs OnCallComplete;

        /// <summary>
        /// 自动完成事件
        /// </summary>
        public event ScaleEventArgs OnAutoComplete;

        /// <summary>
        /// 手动完成事件
        /// </summary>
        public event ScaleEventArgs OnManualComplete;

        /// <summary>
        /// 称量数据保存事件
        /// </summary>
        public event WeighingRecordEventArgs WeighingRecord;
        /// <summary>
        /// 称量数据条码保存事件
        /// </summary>
        public event WeighingRecordEventArgs ScaleWeighingRecordBarcode;
        /// <summary>
        /// 胶料条码bll
        /// </summary>
        B_MaterialBarcode bMaterialBarcode = new B_MaterialBarcode();
        //称量计量参数
        ScaleGroupParamModel ScaleGroupParamModel { get; set; }
        /// <summary>
        /// OPC server connection handed to every OPCDeviceService.Group and PCRequestHandshake
        /// built in the initializers below.
        /// </summary>
        OPCDeviceService.Server OPCServer { get; set; }
        /// <summary>
        /// Configured device groups. Each initializer looks up its group in listGroups by a name
        /// from ScaleGroupParamModel using FirstOrDefault, so a name with no match gives null,
        /// which is passed on to the Group or handshake constructor.
        /// </summary>
        OPCDeviceService.Device.Server DeviceSeviceServer { get; set; }
        //系统设置
        SystemSetting SystemSetting { get; set; }
        /// <summary>
        /// Material rows for the screen. Every change made to it here goes through
        /// Application.Current.Dispatcher.Invoke: a full rebuild in RubberMaterialMetering, one
        /// row's actual value in UpdateScaleActualValue and a clear after discharge.
        /// </summary>
        ObservableCollection<RubberMaterialNotify> ListRubberMaterialNotifys { get; set; }
        /// <summary>
        /// Main-screen values. This class writes the work order, formula, batch, section and
        /// scanned barcode into it, and reads RubberLaser and DeliverRubberLaser from it to decide
        /// when the two discharge handshakes may start.
        /// </summary>
        RubberMachineParameterNotify RubberMachineParameterNotify { get; set; }

        /// <summary>
        /// Group for the measurement-start handshake. PCRequestHandshakeMeasurementRun is created
        /// from it by InitLoadMeasurementStart and run only after the first material of a section
        /// has been written under the formula group's base TransactionID.
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceMeasurementRun { get; set; }
        private PCRequestHandshake PCRequestHandshakeMeasurementRun { get; set; }
        /// <summary>
        /// Formula group. OPCGroupFormula writes the SetValue, Drop, OverproofUp, OverproofDown and
        /// MeasurementFlag items, and its write callback picks the next step from TransactionID,
        /// TransactionID+1 or any other ID.
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceFormula { get; set; }
        private OPCDeviceService.Group OPCGroupFormula { get; set; }
        /// <summary>
        /// PLC-initiated data-upload handshake. Its DeviceActionComplete starts the barcode check
        /// and the PC upload signal; after GetRequestOFF is called, its RequestActionComplete
        /// writes the PC upload signal false to close the cycle.
        /// </summary>
        public PLCRepuestHandshake PLCRepuestHandshakeDataUpload;
        /// <summary>
        /// Weighing group. All of its items are read in one asynchronous read once the PC upload
        /// signal has been written true, and the read callback turns the raw values into weights.
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceWeighing { get; set; }
        private OPCDeviceService.Group OPCGroupWeighing { get; set; }
        /// <summary>
        /// Group holding the PC data-upload signal items. DataUploadPCHandShake writes the same
        /// boolean to all of them, using TransactionID for true and TransactionID+1 for false so
        /// the callback knows which was written.
        /// </summary>
        OPCDeviceService.Device.Group DeviceServicePCHandShakeDataUpload { get; set; }
        private OPCDeviceService.Group OPCGroupPCHandShakeDataUpload { get; set; }
        /// <summary>
        /// Group holding the scan flag items. ScanFlagStart writes 0 or 1 to all of them and adds
        /// that value to TransactionID, which lets the callback recover the value for a retry.
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceScanFlag { get; set; }
        private OPCDeviceService.Group OPCGroupScanFlag { get; set; }
        /// <summary>
        /// PC-initiated scan handshake, run by ScanBarcodeRun after a scan flag write completes
        /// without item errors.
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceScanBarcode { get; set; }
        private PCRequestHandshake PCRequestHandshakeScanBarcode { get; set; }
        /// <summary>
        /// Discharge handshake, run by DischargeRun once RubberLaser is seen true after
        /// DischargeStart has armed the wait.
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceDischargeRun { get; set; }
        private PCRequestHandshake PCRequestHandshakeDischargeRun { get; set; }
        /// <summary>
        /// Middle-bucket discharge handshake, run by MiddleDischargeRun once DeliverRubberLaser is
        /// seen true after MiddleDischargeStart.
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceMiddleDischargeRun { get; set; }
        private PCRequestHandshake PCRequestHandshakeMiddleDischargeRun { get; set; }
        /// <summary>
        /// PLC-initiated material call handshake. Its request is answered by writing the PC call
        /// signal true; after GetRequestOFF, its RequestActionComplete writes the signal false.
        /// </summary>
        public PLCRepuestHandshake PLCRepuestHandshakeCall;
        /// <summary>
        /// Group holding the PC call signal items, written by CallPCHandShake in the same way as
        /// the upload group: all items get one boolean, TransactionID for true and TransactionID+1
        /// for false.
        /// </summary>
        OPCDeviceService.Device.Group DeviceServicePCHandShakeCall { get; set; }
        private OPCDeviceService.Group OPCGroupPCHandShakeCall { get; set; }
        /// <summary>
        /// Monitors for the PLC auto and manual mode points. They are built and wired in
        /// InitLoadPLCHandShake and raise OnAutoComplete or OnManualComplete only when the reported
        /// value's text is "1".
        /// </summary>
        MonitorDevice PLCMDMachineAuto { get; set; }
        MonitorDevice PLCMDMachineManual { get; set; }
        /// <summary>
        /// Group and handshake for the system reset, run by SystemReset only after the reset group
        /// write in PCControlReset completes without item errors.
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceSystemReset { get; set; }
        PCRequestHandshake PCRequestHandshakeSystemReset { get; set; }
        /// <summary>
        /// Reset group. PCControlReset writes false to every item in it under the group's base
        /// TransactionID.
        /// </summary>
        OPCDeviceService.Device.Group DeviceServicePCControlReset { get; set; }
        private OPCDeviceService.Group OPCGroupPCControlReset { get; set; }
        /// <summary>
        /// Serial barcode reader opened by the constructor. It stays null when ScanRubberBarcode is
        /// off, when the port setting does not split into five fields, or when opening fails.
        /// </summary>
        NetRs232 netBarcode;
        /// <summary>
        /// Lock around the current material's barcode state, taken by ScanBarcodeCheckRun and
        /// netBarcode_DataReceived. Being static, one lock object is shared by every RubberScales
        /// instance, so checks and scans on different scales wait for each other. The is-flags
        /// below follow one rule: true means idle, a request sets its flag false just before the
        /// OPC call, and the completion callback or an exception sets it back; a call that finds
        /// its flag false is logged and dropped, not queued for later.
        /// </summary>
        private static object scanBarcodeState = new object();

        /// <summary>
        /// 配方是否写入完成
        /// </summary>
        private bool isFormulaWrite = true;
        /// <summary>
        /// 数据上传的 PCHandShake 是否写入过
        /// </summary>
        private bool isDataUploadPCHandshake = true;
        /// <summary>
        /// 重量是否读取过
        /// </summary>
        private bool isWeighingRead = true;
        /// <summary>
        /// 条码扫描验证是否完成
        /// </summary>
        private bool isScanComplete = true;
        /// <summary>
        /// 扫描旗标是否写入完成
        /// </summary>
        private bool isScanFlag = true;
      
        /// <summary>
        /// 胶磅排料
        /// </summary>
        private bool isRubberDischarge = true;
        /// <summary>
        /// 胶磅中间桶排料
        /// </summary>
        private bool isRubberMiddleDischarge = true;
        /// <summary>
        /// PC 叫料交握
        /// </summary>
        private bool isCallPCHandShake = true;
        /// <summary>
        /// 清除PLC所有地址中带有PC的地址
        /// </summary>
        private bool isPCControlReset = true;

      


        #region 构造函数+RubberScales(ScaleGroupParamModel ScaleGroupParamModel...
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ScaleGroupParamModel"></param>
        /// <param name="OPCServer"></param>
        /// <param name="DeviceSeviceServer"></param>
        /// <param name="systemSetting"></param>

     
        public RubberScales(ScaleGroupParamModel ScaleGroupParamModel, OPCDeviceService.Server OPCServer, OPCDeviceService.Device.Server DeviceSeviceServer, SystemSetting systemSetting, WorkOrderModel CurrentWorkOrder, ObservableCollection<RubberMaterialNotify> ListRubberMaterialNotifys, RubberMachineParameterNotify RubberMachineParameterNotify)
        {
            // Dependencies are stored before any initializer runs, because each initializer's
            // worker reads ScaleGroupParamModel, both servers and the settings when it executes.
            this.ScaleGroupParamModel = ScaleGroupParamModel;
            this.OPCServer = OPCServer;
            this.DeviceSeviceServer = DeviceSeviceServer;
            this.SystemSetting = systemSetting;
            this.CurrentWorkOrder = CurrentWorkOrder;
            this.ListRubberMaterialNotifys = ListRubberMaterialNotifys;
            this.RubberMachineParameterNotify = RubberMachineParameterNotify;

            #region 初始化条码枪
            try
            {
                // The serial reader is opened only when barcode scanning is enabled; with scanning
                // off, ScanBarcodeCheckRun skips the scan step and netBarcode_DataReceived is
                // never wired.
                if (SystemSetting.ScanRubberBarcode)
                {
                    // ScanBarcodeCOM is split on commas. The first field is passed as the port
                    // name, the second and fourth are parsed as integers, and the third and fifth
                    // are parsed as integers and cast to Parity and StopBits. Example: a third
                    // field 0 and fifth field 1 become Parity.None and StopBits.One.
                    string[] dataArr = SystemSetting.ScanBarcodeCOM.Split(',');
                    // Any field count other than five leaves netBarcode null without a log entry.
                    if (dataArr.Count() == 5)
                    {
                        // int.Parse throws on a non-numeric field; the catch below logs it and
                        // construction continues without a reader.
                        netBarcode = new NetRs232(dataArr[0].ToString(), int.Parse(dataArr[1].ToString()), (Parity)int.Parse(dataArr[2].ToString()), int.Parse(dataArr[3].ToString()), (StopBits)int.Parse(dataArr[4].ToString()));
                        netBarcode.DataReceived += new NetRsDevice.NetWork.ReceiveEvent.StringDataReceivedHandler(netBarcode_DataReceived);
                        netBarcode.Open();
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // A failure opening the reader is only logged; the OPC initializers below still
                // run.
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
           
            #endregion

          
            // Each initializer except InitLoadPLCHandShake starts its own BackgroundWorker and
            // returns at once, so the constructor finishes before the OPC groups and PC handshakes
            // exist. A method called right after construction can find them still null; the PLC
            // handshakes and monitors, built synchronously, are already there.
            InitLoadPLCHandShake();
            InitLoadFormula();
            InitLoadMeasurementStart();
            InitLoadDataUpload();
            InitLoadScanBarcode();
            InitLoadDischargeStart();
            InitLoadMiddleDischargeStart();
            InitLoadPCHandShakeCall();
            InitLoadPCControlReset();
        }
        #endregion

        #region PLC交握点位

        #region 初始化加载PCHandShake
        /// <summary>
        /// 初始化加载PCHandShake
        /// </summary>
        private void InitLoadPLCHandShake()
        {
            // Builds the PLC-initiated handshakes and mode monitors on the calling thread and
            // wires their callbacks. No device group is looked up here.
            try
            {
                #region 叫料中的 PLC 交握
                //PLC 请求
                PLCRepuestHandshakeCall = new PLCRepuestHandshake("ACall");
                // The call handshake's device completion answers the PLC with the PC call signal
                // true, and its request completion writes it false.
                PLCRepuestHandshakeCall.DeviceActionComplete += PLCRepuestHandshakeCall_DeviceActionComplete;
                PLCRepuestHandshakeCall.RequestActionComplete += PLCRepuestHandshakeCall_RequestActionComplete;
                // StartName and RequestName are item names handed to the handshake object. Both
                // PLC handshakes use the same two names and differ only in the name given to their
                // constructors.
                PLCRepuestHandshakeCall.StartName = "PLCStart";
                PLCRepuestHandshakeCall.RequestName = "PLCRequest";
                #endregion

                #region 数据上传中的 PLC 交握
                //PLC 请求
                PLCRepuestHandshakeDataUpload = new PLCRepuestHandshake("DataUpload");
                // The data-upload handshake's device completion opens an upload cycle and its
                // request completion closes it.
                PLCRepuestHandshakeDataUpload.DeviceActionComplete += PLCRepuestHandshakeDataUpload_DeviceActionComplete;
                PLCRepuestHandshakeDataUpload.RequestActionComplete += PLCRepuestHandshakeDataUpload_RequestActionComplete;
                PLCRepuestHandshakeDataUpload.StartName = "PLCStart";
                PLCRepuestHandshakeDataUpload.RequestName = "PLCRequest";
                #endregion

                #region 监控点位

                //PLC 自动模式_监控
                PLCMDMachineAuto = new MonitorDevice("Auto");
                // Both monitors report a value object; only one whose text is "1" raises the
                // matching event.
                PLCMDMachineAuto.DeviceActionComplete += PLCMDMachineAuto_DeviceActionComplete;
                //PLC 手动模式_监控
                PLCMDMachineManual = new MonitorDevice("Manual");
                PLCMDMachineManual.DeviceActionComplete += PLCMDMachineManual_DeviceActionComplete;
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion
        #endregion

        #region 计量控制

        #region 计量启动+MeasurementStart()
        /// <summary>
        /// 计量启动
        /// </summary>
        public void MeasurementStart()
        {
            // Entry point for a section. It selects the material to meter and, when one is found,
            // writes its setpoints with isSectionMeteringRun true so the write completes under the
            // base TransactionID, whose success runs MeasurementRun. With nothing to meter it only
            // logs and no PLC exchange starts.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("段计量开始");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                // RubberMaterialMetering also promotes a waiting section to Metering and marks the
                // chosen material, so it must run before FormulaWrite reads those states.
                if (RubberMaterialMetering())
                {
                    arrLog = new ArrayList();
                    arrLog.Add("段计量开始，下载新的配方");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                    // 修改段的计量状态，开始下载配方
                    FormulaWrite(true,1);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("段计量开始没有原料需要计量");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion
        #region 计量原料+RubberMaterialMetering()
        /// <summary>
        /// 计量原料
        /// </summary>
        private bool RubberMaterialMetering()
        {
            // Returns true only when a material in the metering section is now marked Metering;
            // callers then write that material's setpoints.
            bool isDataReady = false;
            // Local and null at the check below on every call, so a new callback is built each
            // time.
            WaitCallback synWriteFormulaDetailThreadHandle = null;

            try
            {
                // A section is promoted only when none is already in Metering, so a section being
                // metered keeps priority over any waiting in DownloadFormula. The first
                // DownloadFormula section in list order is the one promoted.
                if (CurrentWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Metering).Count() == 0)
                {
                    SectionFormulaModel sectionFormulaModelMetering = CurrentWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.DownloadFormula).FirstOrDefault();
                    if (sectionFormulaModelMetering != null)
                    {
                        sectionFormulaModelMetering.sectionFormulaState = SectionFormulaEnum.Metering;

                        //将将要计量的段放入主界面绑定的属性中
                        RubberMachineParameterNotify.WorkOrderNo = sectionFormulaModelMetering.WorkOrderNo;
                        // The promoted section's work order, formula, batch and section are copied
                        // to the main-screen notifier; a section that was already metering does
                        // not update these values here.
                        RubberMachineParameterNotify.FormulaNo = sectionFormulaModelMetering.FormulaNo;
                        RubberMachineParameterNotify.CurrentBatch = sectionFormulaModelMetering.CurrentBatch;
                        RubberMachineParameterNotify.CurrentSection = sectionFormulaModelMetering.Section;
                    }
                }

                // Either the section just promoted or one already metering. Null when no section
                // is in Metering or DownloadFormula, in which case no UI refresh is queued and
                // false is returned.
                SectionFormulaModel sf = CurrentWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Metering).FirstOrDefault();

                if (sf != null)
                {
                    //取出该段正在计量的物料配方
                    FormulaDetailModel fd = sf.listFormulaDetails.Where(wm => wm.materialMeteringState == MeteringEnum.Metering).FirstOrDefault();

                    // A material already in Metering is resumed rather than replaced: its barcode
                    // state returns to NotScanning and its start time restarts, so an earlier scan
                    // and elapsed time for it are discarded. Calling MeasurementStart twice for
                    // one section therefore picks the same material again.
                    if (fd != null)
                    {
                        fd.materialMeteringState = MeteringEnum.Metering;
                        fd.BarcodeState = BarcodeScanEnum.NotScanning;
                        fd.StartTime = DateTime.Now;

                        isDataReady = true;
                    }
                    else
                    {
                        // Otherwise the first WaitMetering material in list order is started. When
                        // none is left, false is returned, yet the screen list is still refreshed
                        // below.
                        fd = sf.listFormulaDetails.Where(wm => wm.materialMeteringState == MeteringEnum.WaitMetering).FirstOrDefault();
                        if (fd != null)
                        {

                            fd.materialMeteringState = MeteringEnum.Metering;

                            fd.BarcodeState = BarcodeScanEnum.NotScanning;
                            fd.StartTime = DateTime.Now;
                            isDataReady = true;

                        }
                        else
                        {
                            isDataReady = false;
                        }
                    }

                    //异步刷新界面原料列表
                    try
                    {
                        // The refresh is queued to a pool thread that marshals onto the UI
                        // dispatcher, so this method returns without waiting for the screen. The
                        // rebuild reads sf's details when it runs, so it shows any state changed
                        // in between.
                        if (synWriteFormulaDetailThreadHandle == null)
                            synWriteFormulaDetailThreadHandle = new WaitCallback(state =>
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    // The whole list is cleared and rebuilt from the section's
                                    // details, in the same order as listFormulaDetails.
                                    ListRubberMaterialNotifys.Clear();
                                    foreach (FormulaDetailModel detail in sf.listFormulaDetails)
                                    {
                                        RubberMaterialNotify notify = new RubberMaterialNotify();
                                        notify.MaterialNo = detail.MaterialNo;
                                        notify.PlanValue = Convert.ToDouble(detail.SetValue).ToString();
                                        notify.ActualValue = Convert.ToDouble(detail.ActualValue).ToString();
                                        // Screen code: 2 for waiting, 1 for metering, 0 for
                                        // complete or any other state. UpdateScaleActualValue
                                        // later finds the row to update by the code 1.
                                        switch (detail.materialMeteringState)
                                        {
                                            case MeteringEnum.WaitMetering:
                                                notify.MeteringState = 2;
                                                break;
                                            case MeteringEnum.Metering:
                                                notify.MeteringState = 1;
                                                break;
                                            case MeteringEnum.MeteringComplete:
                                                notify.MeteringState = 0;
                                                break;
                                            default:
                                                notify.MeteringState = 0;
                                                break;
                                        }
                                        ListRubberMaterialNotifys.Add(notify);
                                    }
                                }));
                            });

                        // QueueUserWorkItem only schedules the refresh; an exception inside it is
                        // not caught by the try around this call.
                        ThreadPool.QueueUserWorkItem(synWriteFormulaDetailThreadHandle);
                    }
                    catch (Exception ex)
                    {

                        Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                    }

                }

                // isDataReady is false when no section qualifies, when every material is complete,
                // or when an exception was caught below.
                return isDataReady;

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                return isDataReady;
            }




        }
        #endregion

        #endregion

        #region 配方写入

        #region 初始化加载点位属性+InitLoadFormula()
        /// <summary>
        /// 初始化加载点位属性
        /// </summary>
        private void InitLoadFormula()
        {
            // Looks up the formula group by name and wires its write callback on a background
            // worker. The using block disposes the worker as soon as RunWorkerAsync returns; the
            // queued work still runs, and Dispose is called again when it completes.
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (object send, DoWorkEventArgs args) =>
                      {
                          try
                          {
                              //根据配置文件中写入的组名匹配设备组
                              DeviceServiceFormula = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.FormulaGroupName).FirstOrDefault();
                              //初始化此组对OPC的交互
                              OPCGroupFormula = new OPCDeviceService.Group(OPCServer, DeviceServiceFormula);

                              #region 异步写入完成回调
                              // The write callback is attached before InitLoad, so it is in place
                              // when the group is loaded.
                              OPCGroupFormula.AsyncWriteComplete += OPCGroupFormula_AsyncWriteComplete;
                              #endregion
                              OPCGroupFormula.InitLoad();
                          }
                          catch (Exception ex)
                          {

                              Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                          }
                      };
                    bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        
                        bw.Dispose();

                    };

                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region 下载配方
        /// <summary>
        /// 下载配方
        /// </summary>
        /// <param name="isSectionMeteringRun"></param>
        /// <param name="MeasurementFlag"></param>
        private void FormulaWrite(bool isSectionMeteringRun,int MeasurementFlag)
        {
            // Writes to the formula group on a task. MeasurementFlag 2 writes only the flag, with
            // TransactionID+2. Any other value writes the current Metering material's setpoints
            // and flag, with TransactionID when isSectionMeteringRun is true and TransactionID+1
            // otherwise; OPCGroupFormula_AsyncWriteComplete uses those IDs to choose the next
            // step.
            try
            {
                // While a formula write is pending this call is logged and dropped, not resent
                // later. The flag is checked here on the caller's thread but set false only inside
                // the task.
                if (!isFormulaWrite)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("数据上传信号写入过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                    return;
                }


                Task taskFormulaWrite = new Task(() =>
                {
                    try
                    {
                        // End-of-section write: only items named MeasurementFlag receive the value
                        // 2; every other formula item is left out of the write.
                        if (MeasurementFlag == 2)
                        {
                            //计量结束写标志位

                            Dictionary<int, object> dic = new Dictionary<int, object>();
                            foreach (var item in OPCGroupFormula.DeviceItem)
                            {
                                switch (item.Name)
                                {
                                    case "MeasurementFlag":
                                        dic.Add(item.ServerHandle, MeasurementFlag);
                                        break;

                                }
                            }
                            //开始写入

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("开始写入计量旗标{0}", MeasurementFlag));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);


                            // Cleared just before AsyncWrite and set back true by the write
                            // callback; if AsyncWrite throws, the catch below reopens it.
                            isFormulaWrite = false;
                            //Group.TransactionID+2 代表计量结束写入
                            OPCGroupFormula.AsyncWrite(dic, DeviceServiceFormula.TransactionID + 2);

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("写入计量旗标结束{0}", MeasurementFlag));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                        }
                        else
                        {
                            //计量继续执行写配方点位

                            SectionFormulaModel sf = CurrentWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Metering).FirstOrDefault();

                            // Read when the task runs, so it targets the material selected by
                            // RubberMaterialMetering just before this call.
                            if (sf != null)
                            {
                                //取出该段正在计量的物料配方
                                FormulaDetailModel fd = sf.listFormulaDetails.Where(wm => wm.materialMeteringState == MeteringEnum.Metering).FirstOrDefault();

                                if (fd != null)
                                {
                                    Dictionary<int, object> dic = new Dictionary<int, object>();
                                    foreach (var item in OPCGroupFormula.DeviceItem)
                                    {
                                        switch (item.Name)
                                        {
                                            case "SetValue":
                                                // Setpoints go to the PLC as integers scaled by the
                                                // item's DecimalDigit and rounded down. Example:
                                                // SetValue 12.345 with DecimalDigit 2 gives 12.345 ×
                                                // 100 = 1234.5, floored to 1234; with DecimalDigit 0
                                                // it becomes 12. Items whose name matches no case
                                                // are not written.
                                                dic.Add(item.ServerHandle, Math.Floor(fd.SetValue * (decimal)Math.Pow(10, item.DecimalDigit)));
                                                break;
                                            case "Drop":
                                                dic.Add(item.ServerHandle, Math.Floor(fd.Drop * (decimal)Math.Pow(10, item.DecimalDigit)));
                                                break;
                                            case "OverproofUp":
                                                dic.Add(item.ServerHandle, Math.Floor(fd.OverproofUp * (decimal)Math.Pow(10, item.DecimalDigit)));
                                                break;
                                            case "OverproofDown":
                                                dic.Add(item.ServerHandle, Math.Floor(fd.OverproofDown * (decimal)Math.Pow(10, item.DecimalDigit)));
                                                break;
                                            case "MeasurementFlag":
                                                dic.Add(item.ServerHandle, MeasurementFlag);
                                                break;

                                        }
                                    }
                                    //开始写入
                                    arrLog = new ArrayList();
                                    // The log also records Speed, StopValue, ConduitNoSort, AreaNo
                                    // and BucketNo, which are not among the written values.
                                    arrLog.Add(string.Format("磅秤:{0},管道号:{1},设置值:{2}，一段变速:{3},落差:{4}，停止重量:{5},允差下限:{6},允差上限:{7},原料区号:{8},桶号:{9},工单编号:{10},批次:{11},计量旗标{12} send", ScaleGroupParamModel.ScaleType.ToString(), fd.ConduitNoSort, fd.SetValue, fd.Speed, fd.Drop, fd.StopValue, fd.OverproofDown, fd.OverproofUp, fd.AreaNo, fd.BucketNo, sf.WorkOrderNo, sf.CurrentBatch, MeasurementFlag));
                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString());

                                    arrLog = new ArrayList();
                                    arrLog.Add("开始写入配方数据");
                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);




                                    // TransactionID marks the first material of a section and
                                    // TransactionID+1 a following one. On success the callback
                                    // runs the measurement handshake for the first and closes the
                                    // data-upload exchange for a following one.
                                    isFormulaWrite = false;
                                    // 第一次 Group.TransactionID
                                    //除第一次外 Group.TransactionID+1
                                    OPCGroupFormula.AsyncWrite(dic, isSectionMeteringRun ? DeviceServiceFormula.TransactionID : DeviceServiceFormula.TransactionID + 1);



                                    arrLog = new ArrayList();
                                    arrLog.Add("写入配方数据结束");
                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                                }
                                else
                                {
                                    // A metering section without a Metering material writes
                                    // nothing; the flag is reopened so the next call is not
                                    // dropped.
                                    isFormulaWrite = true;
                                }
                            }
                            else
                            {
                                // No metering section: only logged, and the flag is reopened.
                                isFormulaWrite = true;
                                arrLog = new ArrayList();
                                arrLog.Add("没有段的胶料配方");
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);

                            }


                        }
                    }
                    catch (Exception ex)
                    {
                        // Reopens the flag on any failure inside the task so later writes are not
                        // blocked.
                        isFormulaWrite = true;
                        Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                    }
                });

                // Start returns at once; the outcome arrives only through
                // OPCGroupFormula_AsyncWriteComplete.
                taskFormulaWrite.Start();
            }
            catch (Exception ex)
            {
                isFormulaWrite = true;
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        /// <summary>
        /// 配方下传OPC异步写完成
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="Errors"></param>
        private void OPCGroupFormula_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            // Routes by TransactionID. Base starts metering on the PLC, base+1 closes the
            // data-upload exchange after a material change, and any other ID closes it and raises
            // OnMeteringComplete. A non-zero item error repeats the matching write instead.
            try
            {
                // Reopened first so the retries below pass the busy check in FormulaWrite.
                isFormulaWrite = true;
                // An empty error array is neither success nor failure here: nothing follows and
                // the flow stops.
                if (Errors.Length > 0)
                {
                    // Each entry is an OPC item result where zero means that item was written.
                    // Success needs all entries zero: {0, 0, 0} continues, while any one non-zero
                    // entry leads to a retry.
                    int[] serverErrors = new int[Errors.Length];
                    Array.Copy(Errors, serverErrors, Errors.Length);
                    if (serverErrors.Where(b => b != 0).Count() == 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("配方写入成功");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);

                        #region 胶料上料重量写入成功后执行的方法
                        // Because base+2 is not tested by value, any ID other than base and base+1
                        // lands in the end-of-section branch.
                        if (TransactionID == DeviceServiceFormula.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("配方写入成功，一段第一个料,执行计量启动");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                            // First material of the section: the PLC is told to start metering
                            // through the measurement handshake.
                            MeasurementRun();
                        }
                        else if (TransactionID == DeviceServiceFormula.TransactionID + 1)
                        {
                            //一段中间料切换
                            
                            arrLog = new ArrayList();
                            // Following material: its setpoints are in place, so the data-upload
                            // request is closed; the request-off callback then writes the PC
                            // upload signal false.
                            arrLog.Add("配方写入成功，一段中料切换");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);

                            //获取请求信号OFF
                            GetDataUploadPLCRepuest();
                        }
                        else
                        {
                            //一段计量结束

                            
                            arrLog = new ArrayList();
                            // End of section: the upload exchange is closed first, and
                            // OnMeteringComplete is raised on this callback's thread after
                            // GetDataUploadPLCRepuest returns.
                            arrLog.Add("配方的计量旗标写入完成，一段计量结束");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);


                            //获取请求信号OFF
                            GetDataUploadPLCRepuest();

                            //触发计量结束事件
                            if (OnMeteringComplete != null)
                                OnMeteringComplete(ScaleGroupParamModel.ScaleType);
 
                        }
                        #endregion
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("配方写入失败");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);


                        #region 胶料上料重量写入失败后执行的方法
                        if (TransactionID == DeviceServiceFormula.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("配方写入失败，一段第一个料,重新写入");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                            // Each retry repeats the arguments that produced this TransactionID,
                            // with no delay and no attempt limit.
                            FormulaWrite(true, 1);
                        }
                        else if (TransactionID == DeviceServiceFormula.TransactionID + 1)
                        {
                            //一段中间料切换
                           
                            arrLog = new ArrayList();
                            arrLog.Add("配方写入失败，一段中料切换,重新写入");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                            // Rewrites the following material's setpoints, which again complete
                            // under TransactionID+1.
                            FormulaWrite(false, 1);
                        }
                        else
                        {
                            //一段计量结束
                           
                            arrLog = new ArrayList();
                            arrLog.Add("配方的计量旗标写入失败，一段计量结束,重新写入");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                            // Rewrites the end-of-section flag 2, which again completes under
                            // TransactionID+2.
                            FormulaWrite(false, 2);
                        }
                        #endregion
                    }

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region 数据上传中的 PLC 交握

        #region 初始化加载数据上传+InitLoadDataUpload()
        /// <summary>
        /// 初始化加载数据上传
        /// </summary>
        private void InitLoadDataUpload()
        {
            // Sets up two groups on one worker: the weighing group for reading weights and the PC
            // data-upload group for writing the upload signal. Both callbacks are wired before
            // InitLoad. If the weighing setup throws, the upload group is not set up either.
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (object send, DoWorkEventArgs args) =>
                      {
                          try
                          {
                              //根据配置文件中写入的组名匹配设备组
                              DeviceServiceWeighing = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.WeighingGroupName).FirstOrDefault();
                              //初始化此组对OPC的交互
                              OPCGroupWeighing = new OPCDeviceService.Group(OPCServer, DeviceServiceWeighing);
                              #region 异步读取完成回调
                              OPCGroupWeighing.AsyncReadComplete += OPCGroupWeighing_AsyncReadComplete;
                              #endregion
                              OPCGroupWeighing.InitLoad();

                              DeviceServicePCHandShakeDataUpload = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.WeighingHandShakeGroupName).FirstOrDefault();
                              OPCGroupPCHandShakeDataUpload = new OPCDeviceService.Group(OPCServer, DeviceServicePCHandShakeDataUpload);
                              OPCGroupPCHandShakeDataUpload.AsyncWriteComplete += OPCGroupPCHandShakeDataUpload_AsyncWriteComplete;
                              OPCGroupPCHandShakeDataUpload.InitLoad();
                          }
                          catch (Exception ex)
                          {

                              Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                          }
                      };
                    bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {
                     
                        bw.Dispose();

                    };

                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region 数据上传中的 PLC 交握 
        /// <summary>
        /// PLC 数据上传 Data UpLoad 交握
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PLCRepuestHandshakeDataUpload_DeviceActionComplete(object ActionEventArgs)
        {
            // Opens each weighing's upload cycle when the PLC's data-upload handshake reports its
            // points on. ScanBarcodeCheckRun then writes the PC upload signal at once or waits for
            // a valid scan.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PLC 数据上传交握点位同时ON");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                arrLog = new ArrayList();
                arrLog.Add("判断是否需要条码扫描确认 ");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                ScanBarcodeCheckRun();

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 获取PLC 数据上传 Requst OFF
        /// </summary>
        private void GetDataUploadPLCRepuest()
        {
            // Asks the PLC data-upload handshake for its request-off step; its
            // RequestActionComplete then writes the PC upload signal false. Called after a
            // material change, at section end, and when no further material is found.
            try
            {
                if (PLCRepuestHandshakeDataUpload != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取PLC 数据上传 Requst OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                    PLCRepuestHandshakeDataUpload.GetRequestOFF();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 获取PLC 数据上传 Requst OFF Complete
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PLCRepuestHandshakeDataUpload_RequestActionComplete(object ActionEventArgs)
        {
            try
            {

               

                arrLog = new ArrayList();
                // Closing step of an upload cycle: the PC signal is written false under
                // TransactionID+1, whose success only logs.
                arrLog.Add("获取PLC 数据上传 Requst OFF Complete,开始写入PC 数据上传OFF");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                DataUploadPCHandShake(false);


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region 数据上传中的 PC 交握 
        /// <summary>
        /// PC 数据上传交握
        /// </summary>
        /// <param name="value"></param>
        private void DataUploadPCHandShake(bool value)
        {
            // Writes value to every item of the PC data-upload group on a background worker. True
            // uses TransactionID, whose successful completion starts the weight read; false uses
            // TransactionID+1 and ends the cycle.
            try
            {
                if (!isDataUploadPCHandshake)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("数据上传信号写入过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                    return;
                }

                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (send, args) =>
                    {
                        try
                        {
                            // When the group is not subscribed nothing is written or logged; the
                            // busy flag stays open and the flow waits for another trigger.
                            if (DeviceServicePCHandShakeDataUpload.IsSubscribed)
                            {
                                Dictionary<int, object> dic = new Dictionary<int, object>();
                                for (int i = 0; i < OPCGroupPCHandShakeDataUpload.DeviceItem.Length; i++)
                                {
                                    // Every item gets the same boolean, so the group carries one
                                    // on/off signal.
                                    dic.Add(OPCGroupPCHandShakeDataUpload.DeviceItem[i].ServerHandle, value);
                                }

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("PC 数据上传信号开始写入{0}", value));
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                                isDataUploadPCHandshake = false;
                                OPCGroupPCHandShakeDataUpload.AsyncWrite(dic, value ? DeviceServicePCHandShakeDataUpload.TransactionID : DeviceServicePCHandShakeDataUpload.TransactionID + 1);

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("PC数据上传信号写入{0}结束", value));
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                            }
                            else
                            {

                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure inside the worker reopens the flag so a later upload
                            // signal can still be written.
                            isDataUploadPCHandshake = true;
                            Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                        }

                    };

                    bw.RunWorkerCompleted += (send, args) =>
                    {
                        bw.Dispose();

                    };

                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                isDataUploadPCHandshake = true;
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 数据上传交握信号写入完成
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="Errors"></param>
        private void OPCGroupPCHandShakeDataUpload_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            // Success with TransactionID reads the weight; success with any other ID only logs. On
            // an item error the same value, chosen by the TransactionID, is written again with no
            // limit.
            try
            {
                // Reopened before the retries below so DataUploadPCHandShake does not drop them.
                isDataUploadPCHandshake = true;
                if (Errors.Length > 0)
                {
                    int[] serverErrors = new int[Errors.Length];
                    Array.Copy(Errors, serverErrors, Errors.Length);
                    if (serverErrors.Where(b => b != 0).Count() == 0)
                    {
                        // TransactionID means true was written, and only that case continues to
                        // GetWeighing.
                        if (TransactionID == DeviceServicePCHandShakeDataUpload.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 数据上传信号开始写入 True 成功");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());


                            //数据上传信号写入 True成功后开始读取重量信息
                            GetWeighing();
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 数据上传信号开始写入 False 成功");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                        }
                    }
                    else
                    {
                        if (TransactionID == DeviceServicePCHandShakeDataUpload.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 数据上传信号开始写入 True 失败,重新写入");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                            DataUploadPCHandShake(true);

                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 数据上传信号开始写入 False 失败,重新写入");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                            DataUploadPCHandShake(false);
                         

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region 读取实时重量
        /// <summary>
        /// 读取实时重量
        /// </summary>
        private void GetWeighing()
        {
            try
            {
                // While a read is pending this call is logged and ignored. The read callback
                // reopens the flag before retrying, so its own retry gets through.
                if (!isWeighingRead)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("读取称量数据过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                    return;
                }


                Task taskReadWeighiing = new Task(() =>
                {
                    try
                    {
                        // Every item of the weighing group is requested in one AsyncRead under the
                        // group's base TransactionID.
                        int[] serverHandles = new int[OPCGroupWeighing.DeviceItem.Length];

                        for (int i = 0; i < OPCGroupWeighing.DeviceItem.Length; i++)
                        {
                            serverHandles[i] = OPCGroupWeighing.DeviceItem[i].ServerHandle;
                        }

                        arrLog = new ArrayList();
                        arrLog.Add("开始读取称量数据");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);

                        // Cleared before AsyncRead and reopened by the read callback; an exception
                        // here reopens it in the catch.
                        isWeighingRead = false;
                        OPCGroupWeighing.AsyncRead(serverHandles, DeviceServiceWeighing.TransactionID);
                        arrLog = new ArrayList();
                        arrLog.Add("读取称量数据结束");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                    }
                    catch (Exception ex)
                    {
                        isWeighingRead = true;
                        Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                    }
                });

                taskReadWeighiing.Start();

            }
            catch (Exception ex)
            {
                isWeighingRead = true;
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }



        }
        /// <summary>
        /// OPCGroupWeighing异步读取实时重量
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="ItemValues"></param>
        /// <param name="Qualities"></param>
        /// <param name="TimeStamps"></param>
        /// <param name="Errors"></param>
        private void OPCGroupWeighing_AsyncReadComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps, ref Array Errors)
        {
            try
            {
                // Turns the read into weights keyed by client handle and passes them to
                // UpdateScaleActualValue. A read with any non-good quality is repeated at once.
                isWeighingRead = true;
                if (Qualities.Length > 0)
                {
                    int[] serverQualities = new int[Qualities.Length];
                    Array.Copy(Qualities, serverQualities, Qualities.Length);

                    // 192 is the OPC DA quality code for Good. Any item with another quality, such
                    // as bad or uncertain, triggers GetWeighing again; an empty quality array ends
                    // the flow without action.
                    if (serverQualities.Where(b => b != 192).Count() == 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("获取重量成功，更新队列中相对应的桶的计量重量");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);

                        // Array.Copy throws if a value cannot be stored as int; the catch below
                        // logs it and no weight is recorded for this read.
                        int[] itemValues = new int[ItemValues.Length];
                        Array.Copy(ItemValues, itemValues, ItemValues.Length);
                        int[] clientHandles = new int[ClientHandles.Length];
                        Array.Copy(ClientHandles, clientHandles, ClientHandles.Length);

                        Dictionary<int, double> dItemValues = new Dictionary<int, double>();

                        // Matches each group item to its position in ClientHandles to take the raw
                        // value at that index and the item's DecimalDigit. Example: raw 1234 with
                        // DecimalDigit 2 gives 1234 / 10² = 12.34; with DecimalDigit 1 it gives
                        // 123.4. A handle with no value at its index is skipped, and a duplicate
                        // client handle makes Add throw.
                        foreach (Item item in OPCGroupWeighing.DeviceItem)
                        {
                            for (int i = 0; i < clientHandles.Length; i++)
                            {
                                if (item.ClientHandle == clientHandles[i])
                                {
                                    if (itemValues.Length > i)
                                    {
                                        dItemValues.Add(clientHandles[i], itemValues[i] / Math.Pow(10, item.DecimalDigit));
                                    }

                                    break;
                                }
                            }
                        }

                        // The conversion result goes to a task, so this OPC callback returns
                        // before the record is saved.
                        UpdateScaleActualValue(dItemValues);

                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("获取重量失败，重新获取");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                        GetWeighing();
                    }

                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        /// <summary>
        /// 更新称量实际重量
        /// </summary>
        /// <param name="dItemValues"></param>
        private void UpdateScaleActualValue(Dictionary<int, double> dItemValues)
        {
            try
            {

                // Runs on a task. Marks the current Metering material complete with the weight,
                // records and publishes it, then passes flag 1 or 2 to JudgeNextMeasuringFlag.
                Task taskUpdateScaleActualValue = new Task(() =>
                {
                    try
                    {
                        SectionFormulaModel sf = CurrentWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Metering).FirstOrDefault();
                        if (sf != null)
                        {
                            FormulaDetailModel fd = sf.listFormulaDetails.Where(wm => wm.materialMeteringState == MeteringEnum.Metering).FirstOrDefault();
                            if (fd != null)
                            {
                                // Set complete before the record is built, so the completion check
                                // below counts this material even if building or raising the
                                // record fails.
                                fd.materialMeteringState = MeteringEnum.MeteringComplete;

                                // Only one weight is used: the value under the dictionary's first
                                // key. With a multi-item weighing group the other values are
                                // ignored.
                                fd.ActualValue = (decimal)dItemValues[dItemValues.Keys.FirstOrDefault()];

                                try
                                {
                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("称量，工单号:{0},批次号:{1},段:{2},原料编号:{3},设定重量:{4},计量重量:{5}", sf.WorkOrderNo, sf.Section, sf.CurrentBatch, fd.MaterialNo, fd.SetValue, fd.ActualValue));
                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);

                                    //计算实际高速时间
                                    TimeSpan ts = DateTime.Now.Subtract(fd.StartTime).Duration();

                                    // The whole time from StartTime to now is stored as high-speed
                                    // seconds, truncated, and low-speed time as 0. Example: a
                                    // start 75.8 s ago gives HighSpeedTime 75.
                                    fd.HighSpeedTime = (int)ts.TotalSeconds;
                                    fd.LowSpeedTime = 0;

                                    WeighingRecordModel wrm = new WeighingRecordModel();
                                    wrm.WorkOrderNo = sf.WorkOrderNo;
                                    // ScaleNo is the ScaleType enum's integer value as text.
                                    // Bucket and area are fixed at 0; the material's own AreaNo
                                    // and BucketNo are not copied.
                                    wrm.ScaleNo = ((int)ScaleGroupParamModel.ScaleType).ToString();
                                    wrm.StepNo = sf.Section;
                                    wrm.Batch = sf.CurrentBatch;
                                    // Sequence goes through ToString and int.Parse, which throws
                                    // if its text is not an integer; the catch then skips both
                                    // record events.
                                    wrm.ChannelNo = int.Parse(fd.Sequence.ToString());
                                    wrm.MaterialNo = fd.MaterialNo;
                                    wrm.WeighingValue = fd.ActualValue;
                                    wrm.BucketNo = 0;
                                    wrm.AreaNo = 0;
                                    wrm.Barcode = fd.Barcode;
                                    wrm.StartTime = fd.StartTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                    wrm.HighSpeedTime = fd.HighSpeedTime;
                                    wrm.LowSpeedTime = fd.LowSpeedTime;

                                    wrm.rubberCheckModel = new RubberCheckModel();
                                 
                                    // Check options come from SystemSetting by material type; a
                                    // type with no entry gets all three options false.
                                    if (SystemSetting.rubberCheckModel.ContainsKey(fd.MaterialType))
                                    {
                                        SystemSetting.RubberCheckModel check = SystemSetting.rubberCheckModel[fd.MaterialType];
                                        wrm.rubberCheckModel.BuckleWeight = check.BuckleWeight;
                                        wrm.rubberCheckModel.ExpirationDate = check.ExpirationDate;
                                        wrm.rubberCheckModel.Rescan = check.Rescan;
                                    }
                                    else
                                    {
                                        wrm.rubberCheckModel.BuckleWeight = false;
                                        wrm.rubberCheckModel.ExpirationDate = false;
                                        wrm.rubberCheckModel.Rescan = false;
                                    }

                                    //触发称量保存事件
                                    if (WeighingRecord != null)
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("触发数据保存事件，执行DB保存");
                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                                        
                                        // Subscribers run synchronously on this task, before the
                                        // screen update and before the next material is chosen, so
                                        // a slow save delays the next formula download.
                                        WeighingRecord(ScaleGroupParamModel.ScaleType, new List<WeighingRecordModel> { wrm });
                                    }

                                    //触发称量保存条码事件
                                    if (ScaleWeighingRecordBarcode != null)
                                    {
                                        // The barcode record event is raised only with barcode
                                        // scanning enabled, even when a handler is attached.
                                        if (SystemSetting.ScanRubberBarcode)
                                        {
                                            arrLog = new ArrayList();
                                            arrLog.Add("触发条码保存事件，执行DB保存");
                                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                                            ScaleWeighingRecordBarcode(ScaleGroupParamModel.ScaleType, new List<WeighingRecordModel> { wrm });
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.GetIns().WriteErrorLog(ex, LogType.ExceptionLog);
                                }

                                try
                                {
                                    // The row to update is the first with MeteringState 1, set by
                                    // the last rebuild; if none has that code, no row changes.
                                    ThreadPool.QueueUserWorkItem(state =>
                                    {
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            RubberMaterialNotify r = ListRubberMaterialNotifys.Where(wm => wm.MeteringState == 1).FirstOrDefault();
                                            if (r != null)
                                            {
                                                r.ActualValue = dItemValues[dItemValues.Keys.FirstOrDefault()].ToString();
                                            }
                                        }));
                                    });
                                }
                                catch (Exception ex)
                                {
                                    Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);

                                }
                            }


                            //判断一个料是否称完，如果是则走称下一个料，中间料下载相应的配方
                            if (sf.listFormulaDetails.Where(wm => wm.materialMeteringState != MeteringEnum.MeteringComplete).Count() == 0)
                            {
                                // Checked whether or not a Metering material was found above. When
                                // every material in the section is complete, the section moves to
                                // Discharge and flag 2 ends it; otherwise flag 1 starts the next
                                // material. Example: with three materials and two complete, flag
                                // 1; after the third weighing, flag 2.
                                sf.sectionFormulaState = SectionFormulaEnum.Discharge;

                                //结束则需要关闭上传讯号
                                JudgeNextMeasuringFlag(2);
                            }
                            else
                            {
                                JudgeNextMeasuringFlag(1);
                            }
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("段配方为空,程序逻辑有问题");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);

                            // No metering section at all is handled like the end of a section.
                            JudgeNextMeasuringFlag(2);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                    }
                });

                taskUpdateScaleActualValue.Start();

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }

        /// <summary>
        /// 判断是否计量
        /// </summary>
        /// <param name="MeteringFlag"></param>
        private void JudgeNextMeasuringFlag(int MeteringFlag)
        {
            // Decides the step after a weighing. Flag 1 selects the next material and writes its
            // setpoints under TransactionID+1, or closes the upload exchange when none is left;
            // any other flag writes the end-of-section flag.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(string.Format("计量旗标:{0}", MeteringFlag));
                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                //将原料的显示值置空
                RubberMachineParameterNotify.RubberBarcode = "";
                // The main screen's scanned barcode was cleared just above for every weighing,
                // whichever flag follows.
                if (MeteringFlag == 1)
                {
                    #region 判断其他原料计量完成
                    arrLog = new ArrayList();
                    arrLog.Add("修改原料的计量状态，开始执行计量过程");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                    // RubberMaterialMetering marks the next material Metering before FormulaWrite
                    // reads it.
                    if (RubberMaterialMetering())
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("执行配方下载,下一个料的配方");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                        // 修改变料的计量状态，开始下载配方
                        FormulaWrite(false, 1);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("当前段没有原料需要计量，开始执行获取上传讯号OFF");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                        // No further material although the section was not complete: the upload
                        // exchange is closed without a formula write and without
                        // OnMeteringComplete.
                        GetDataUploadPLCRepuest();
                    }
                    #endregion
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("当前段所有原料全部计量完成");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                    // The section's end is sent as MeasurementFlag 2; its write callback closes
                    // the upload exchange and raises OnMeteringComplete.
                    FormulaWrite(false, 2);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }

        #endregion

        #region 称量计量启动

        #region 初始化计量启动
        /// <summary>
        /// 初始化计量启动
        /// </summary>
        private void InitLoadMeasurementStart()
        {
            try
            {
                // Creates the measurement-start handshake on a worker; until that finishes,
                // MeasurementRun finds it null and does nothing.
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            //根据配置文件中写入的组名匹配设备组--称量启动
                            DeviceServiceMeasurementRun = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.MeasurementStartGroupName).FirstOrDefault();
                            // 配方计量启动   
                            PCRequestHandshakeMeasurementRun = new PCRequestHandshake(OPCServer, DeviceServiceMeasurementRun);
                            PCRequestHandshakeMeasurementRun.DeviceActionComplete += PCRequestHandshakeMeasurementRun_DeviceActionComplete;
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                        }
                    };
                    bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {

                        bw.Dispose();

                    };

                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region 启动计量
        /// <summary>
        /// 启动计量
        /// </summary>
        private void MeasurementRun()
        {
            try
            {
                // When the handshake was not created nothing happens and nothing is logged, so the
                // PLC does not start metering.
                if (PCRequestHandshakeMeasurementRun != null)
                {
                    

                    Task taskMeasurementRun = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行计量启动交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                           
                            // Runs on a task so the formula write callback that called
                            // MeasurementRun is not held up by the handshake.
                            PCRequestHandshakeMeasurementRun.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                        }
                    });
                    taskMeasurementRun.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 启动计量
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PCRequestHandshakeMeasurementRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Completion only logs; the next step comes from the PLC's data-upload request.
                arrLog = new ArrayList();
                arrLog.Add("PC 执行计量启动交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #endregion

        #region 条码扫描
        /// <summary>
        /// 胶磅扫描触发
        /// </summary>
        public void ScanBarcodeCheckRun()
        {
            try
            {
                // With scanning off the PC upload signal is written true at once. With scanning
                // on, a material already scanned also goes straight to the upload; otherwise it is
                // set to WaitScanning and the upload starts from netBarcode_DataReceived once a
                // valid barcode arrives.
                if (SystemSetting.ScanRubberBarcode)
                {
                    // Held while reading and changing the barcode state, so this check does not
                    // interleave with a scan being handled.
                    lock (scanBarcodeState)
                    {
                        FormulaDetailModel fd;
                        if (GetMeteringFormulaDetail(out fd))
                        {
                            if (fd.BarcodeState == BarcodeScanEnum.ScanComplete)
                            {
                                //通知PLC上传讯号ON
                                arrLog = new ArrayList();
                                arrLog.Add("开始写入PC 数据上传 TRUE");
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                                // Under the lock, the upload starts only for a material whose
                                // stored state is ScanComplete.
                                DataUploadPCHandShake(true);
                            }
                            else
                            {
                                // Marks the current material as waiting and clears its stored
                                // barcode; the WaitScanning branch of netBarcode_DataReceived then
                                // starts the upload after a good scan.
                                UpdateScanBarcode(BarcodeScanEnum.WaitScanning, "");
                            }
                        }
                        else
                        {
                            // No Metering material: only logged, and no upload signal is written
                            // for this PLC request.
                            arrLog = new ArrayList();
                            arrLog.Add("判断是否需要扫描条码时，没有正在计量的料 ");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                        
                        }

                       

                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("不需要条码验证，PLC 上传讯号开始ON ");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                    //不需要条码ON
                    arrLog = new ArrayList();
                    arrLog.Add("开始写入PC 数据上传 TRUE");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                    DataUploadPCHandShake(true);

                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }

        private bool GetMeteringFormulaDetail( out FormulaDetailModel ScanMaterial)
        {
            // Returns a new object holding only MaterialNo, MaterialType and BarcodeState of the
            // current Metering material. The out value is never null, even when false is returned;
            // changing it does not touch the work order, which UpdateScanBarcode does.
            bool isExist = false;
            ScanMaterial = new OPC.AutoWeighingSystem.Business.CustomModel.FormulaDetailModel();
            try
            {
                SectionFormulaModel sms = CurrentWorkOrder.listRubberSectionFormulas.Where(gw => gw.sectionFormulaState == SectionFormulaEnum.Metering).FirstOrDefault();
                if (sms != null)
                {

                    FormulaDetailModel fd = sms.listFormulaDetails.Where(wm => wm.materialMeteringState == MeteringEnum.Metering).FirstOrDefault();
                    if (fd != null)
                    {
                        ScanMaterial.MaterialNo = fd.MaterialNo;
                        ScanMaterial.MaterialType = fd.MaterialType;
                        ScanMaterial.BarcodeState = fd.BarcodeState;
                        isExist = true;
                    }
                
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
            return isExist;
        }
       
       
        /// <summary>
        /// 更新条码扫描
        /// </summary>
        private void UpdateScanBarcode(BarcodeScanEnum barcodeState, string Barcode)
        {
            try
            {
                // Finds the current Metering material again and sets its barcode state and text;
                // without a metering section or material nothing changes.
                SectionFormulaModel sms = CurrentWorkOrder.listRubberSectionFormulas.Where(gw => gw.sectionFormulaState == SectionFormulaEnum.Metering).FirstOrDefault();
                if (sms != null)
                {

                    FormulaDetailModel fd = sms.listFormulaDetails.Where(wm => wm.materialMeteringState == MeteringEnum.Metering).FirstOrDefault();
                    if (fd != null)
                    {
                        fd.BarcodeState = barcodeState;
                        fd.Barcode = Barcode;
                    }
                
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 读取胶磅条码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        void netBarcode_DataReceived(object sender, string data)
        {
            try
            {
                // Checks a scanned barcode against the current Metering material. The result goes
                // to the PLC as scan flag 0 for accepted or 1 for rejected; in WaitScanning an
                // accepted barcode also writes the PC upload signal true. Scans are ignored while
                // scanning is disabled.
                if (SystemSetting.ScanRubberBarcode)
                {

                    // A scan arriving while the previous one is still being handled is logged and
                    // discarded.
                    if (!isScanComplete)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("正在扫描验证中...{0}", data));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                        return;
                    }
                    // Set before the lock; the finally block reopens it on every exit, including
                    // the early returns below.
                    isScanComplete = false;
                    lock (scanBarcodeState)
                    {
                        #region 获取是否在计量原料
                        FormulaDetailModel fd;

                        if (GetMeteringFormulaDetail(out fd))
                        {


                            MaterialBarcodeModel materialBarcode = new MaterialBarcodeModel();

                            // NotScanning means the scan came during metering, WaitScanning that
                            // the upload is already waiting on it, and ScanComplete that the
                            // material was already accepted.
                            switch (fd.BarcodeState)
                            {
                                #region 正在计量 判断条码是否配方中是否存在
                                case BarcodeScanEnum.NotScanning:

                                    // fd is a copy from GetMeteringFormulaDetail, so accepted
                                    // state is stored through UpdateScanBarcode, not through fd.
                                    materialBarcode.Barcode = data;
                                    materialBarcode.MaterialNo = fd.MaterialNo;
                                    materialBarcode.rubberCheckModel = new RubberCheckModel();

                                    // Check options sent with the barcode come from SystemSetting
                                    // by material type, defaulting to all false, as in
                                    // UpdateScaleActualValue.
                                    if (SystemSetting.rubberCheckModel.ContainsKey(fd.MaterialType))
                                    {
                                        SystemSetting.RubberCheckModel check = SystemSetting.rubberCheckModel[fd.MaterialType];
                                        materialBarcode.rubberCheckModel.BuckleWeight = check.BuckleWeight;
                                        materialBarcode.rubberCheckModel.ExpirationDate = check.ExpirationDate;
                                        materialBarcode.rubberCheckModel.Rescan = check.Rescan;
                                    }
                                    else
                                    {
                                        materialBarcode.rubberCheckModel.BuckleWeight = false;
                                        materialBarcode.rubberCheckModel.ExpirationDate = false;
                                        materialBarcode.rubberCheckModel.Rescan = false;
                                    }


                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("计量未完成，条码已扫描成功:{0},原料编号：{1}", data, fd.MaterialNo));
                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");

                                    #region 条码是否在条码库存在，且更新条码状态

                                    // A barcode strictly longer than ScanGeneralBarcode whose
                                    // start matches it, ignoring case, is accepted without a
                                    // database check. A barcode of exactly that length or shorter
                                    // goes to CheckRubberScaleBarcode.
                                    if (materialBarcode.Barcode.Length > SystemSetting.ScanGeneralBarcode.Length)
                                    {
                                        if (materialBarcode.Barcode.Substring(0, SystemSetting.ScanGeneralBarcode.Length).ToUpper() == SystemSetting.ScanGeneralBarcode.ToUpper())
                                        {
                                            //更新该页面的条码，用于主界面显示使用
                                            RubberMachineParameterNotify.RubberBarcode = data;


                                            //直接写入扫描完成状态
                                            UpdateScanBarcode(BarcodeScanEnum.ScanComplete, data);

                                            #region 修改异步执行写PLC标志位操作
                                            try
                                            {
                                                // Flag 0 reports an accepted barcode; its write
                                                // completion then runs the scan handshake. If a scan
                                                // flag write is pending, this flag is dropped.
                                                ScanFlagStart(0);

                                            }
                                            catch (Exception ex)
                                            {

                                                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                                            }
                                            #endregion
                                            arrLog = new ArrayList();
                                            arrLog.Add("计量未完成，扫描的条码为通用条码,当前料号扫描状态修改为扫描完成");
                                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");

                                        }
                                        else
                                        {
                                            // Other barcodes must pass CheckRubberScaleBarcode;
                                            // only then is UpdateRubberScaleBarcode called, and
                                            // its result is not used.
                                            bool isBarcodeCheck = this.bMaterialBarcode.CheckRubberScaleBarcode(materialBarcode);
                                            if (isBarcodeCheck)
                                            {

                                                try
                                                {

                                                    bool isMaterialBarcode = this.bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcode);

                                                    //更新该页面的条码，用于主界面显示使用
                                                    RubberMachineParameterNotify.RubberBarcode = data;

                                                    //直接写入扫描完成状态
                                                    UpdateScanBarcode(BarcodeScanEnum.ScanComplete, data);


                                                    #region 修改异步执行写PLC标志位操作
                                                    try
                                                    {
                                                        ScanFlagStart(0);

                                                    }
                                                    catch (Exception ex)
                                                    {

                                                        Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                                                    }
                                                    #endregion

                                                    arrLog = new ArrayList();
                                                    arrLog.Add("计量未完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                                }
                                                catch (Exception ex)
                                                {

                                                    Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                                                }
                                            }
                                            else
                                            {
                                                arrLog = new ArrayList();
                                                arrLog.Add("计量未完成，扫描的条码为数据库条码,条码不匹配");
                                                Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                                // Rejection writes flag 1 and leaves the barcode
                                                // state as it was, so a later scan can still be
                                                // accepted.
                                                ScanFlagStart(1);
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // Barcodes too short to carry the general prefix always go
                                        // to the database check.
                                        bool isBarcodeCheck = this.bMaterialBarcode.CheckRubberScaleBarcode(materialBarcode);
                                        if (isBarcodeCheck)
                                        {

                                            try
                                            {

                                                bool isMaterialBarcode = this.bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcode);

                                                //更新该页面的条码，用于主界面显示使用
                                                RubberMachineParameterNotify.RubberBarcode = data;

                                                //直接写入扫描完成状态
                                                UpdateScanBarcode(BarcodeScanEnum.ScanComplete, data);

                                                #region 修改异步执行写PLC标志位操作
                                                try
                                                {
                                                    ScanFlagStart(0);

                                                }
                                                catch (Exception ex)
                                                {

                                                    Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                                                }
                                                #endregion

                                                arrLog = new ArrayList();
                                                arrLog.Add("计量未完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                                Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                            }
                                            catch (Exception ex)
                                            {

                                                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                                            }
                                        }
                                        else
                                        {
                                            arrLog = new ArrayList();
                                            arrLog.Add("计量未完成，扫描的条码为数据库条码,条码不匹配");
                                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                            ScanFlagStart(1);
                                        }
                                    }

                                    #endregion
                                    break;
                                #endregion

                                #region 计量 结束并且等待扫描 判断条码是否配方中是否存在
                                case BarcodeScanEnum.WaitScanning:

                                    materialBarcode.Barcode = data;
                                    materialBarcode.MaterialNo = fd.MaterialNo;
                                    materialBarcode.rubberCheckModel = new RubberCheckModel();

                                    if (SystemSetting.rubberCheckModel.ContainsKey(fd.MaterialType))
                                    {
                                        SystemSetting.RubberCheckModel check = SystemSetting.rubberCheckModel[fd.MaterialType];
                                        materialBarcode.rubberCheckModel.BuckleWeight = check.BuckleWeight;
                                        materialBarcode.rubberCheckModel.ExpirationDate = check.ExpirationDate;
                                        materialBarcode.rubberCheckModel.Rescan = check.Rescan;
                                    }
                                    else
                                    {
                                        materialBarcode.rubberCheckModel.BuckleWeight = false;
                                        materialBarcode.rubberCheckModel.ExpirationDate = false;
                                        materialBarcode.rubberCheckModel.Rescan = false;
                                    }


                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("计量完成，条码已扫描成功:{0},原料编号：{1}", data, fd.MaterialNo));
                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString()+ "Barcode");

                                    #region 条码是否在条码库存在，且更新条码状态

                                    // In this branch a barcode as long as ScanGeneralBarcode or
                                    // longer is compared with it, so a barcode equal to it counts
                                    // as general.
                                    if (materialBarcode.Barcode.Length >= SystemSetting.ScanGeneralBarcode.Length)
                                    {
                                        // Order on acceptance: the state is set to ScanComplete,
                                        // then the PC upload signal is written true, then scan
                                        // flag 0 is written.
                                        if (materialBarcode.Barcode.Substring(0, SystemSetting.ScanGeneralBarcode.Length).ToUpper() == SystemSetting.ScanGeneralBarcode.ToUpper())
                                        {
                                            //更新该页面的条码，用于主界面显示使用
                                            RubberMachineParameterNotify.RubberBarcode = data;


                                            //直接写入扫描完成状态
                                            UpdateScanBarcode(BarcodeScanEnum.ScanComplete, data);


                                            //通知PLC上传讯号ON
                                            DataUploadPCHandShake(true);


                                            #region 修改异步执行写PLC标志位操作
                                            try
                                            {
                                                ScanFlagStart(0);

                                            }
                                            catch (Exception ex)
                                            {

                                                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                                            }
                                            #endregion



                                            arrLog = new ArrayList();
                                            arrLog.Add("计量完成，扫描的条码为通用条码,当前料号扫描状态修改为扫描完成");
                                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");


                                            arrLog = new ArrayList();
                                            arrLog.Add("开始写入PC 数据上传 TRUE");
                                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                                        }
                                        else
                                        {
                                           
                                                // Accepted database barcodes follow the same order:
                                                // state, upload signal, then flag 0.
                                                bool isBarcodeCheck = this.bMaterialBarcode.CheckRubberScaleBarcode(materialBarcode);
                                                if (isBarcodeCheck)
                                                {

                                                    try
                                                    {

                                                        bool isMaterialBarcode = this.bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcode);

                                                        //更新该页面的条码，用于主界面显示使用
                                                        RubberMachineParameterNotify.RubberBarcode = data;


                                                        //直接写入扫描完成状态
                                                        UpdateScanBarcode(BarcodeScanEnum.ScanComplete, data);


                                                        //通知PLC上传讯号ON
                                                        DataUploadPCHandShake(true);


                                                        #region 修改异步执行写PLC标志位操作
                                                        try
                                                        {
                                                            ScanFlagStart(0);

                                                        }
                                                        catch (Exception ex)
                                                        {

                                                            Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                                                        }
                                                        #endregion

                                                        arrLog = new ArrayList();
                                                        arrLog.Add("计量完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");


                                                        arrLog = new ArrayList();
                                                        arrLog.Add("开始写入PC 数据上传 TRUE");
                                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                                                    }
                                                    catch (Exception ex)
                                                    {

                                                        Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                                                    }
                                                }
                                                else
                                                {
                                                    arrLog = new ArrayList();
                                                    arrLog.Add("计量完成，扫描的条码为数据库条码,条码不匹配");
                                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                                    ScanFlagStart(1);
                                                }
                                            
                                        }
                                    }
                                    else
                                    {
                                        bool isBarcodeCheck = this.bMaterialBarcode.CheckRubberScaleBarcode(materialBarcode);
                                        if (isBarcodeCheck)
                                        {

                                            try
                                            {

                                                bool isMaterialBarcode = this.bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcode);

                                                //更新该页面的条码，用于主界面显示使用
                                                RubberMachineParameterNotify.RubberBarcode = data;


                                                //直接写入扫描完成状态
                                                UpdateScanBarcode(BarcodeScanEnum.ScanComplete, data);


                                                //通知PLC上传讯号ON
                                                DataUploadPCHandShake(true);


                                                #region 修改异步执行写PLC标志位操作
                                                try
                                                {
                                                    ScanFlagStart(0);

                                                }
                                                catch (Exception ex)
                                                {

                                                    Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                                                }
                                                #endregion

                                                arrLog = new ArrayList();
                                                arrLog.Add("计量完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                                Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");


                                                arrLog = new ArrayList();
                                                arrLog.Add("开始写入PC 数据上传 TRUE");
                                                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                                            }
                                            catch (Exception ex)
                                            {

                                                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                                            }
                                        }
                                        else
                                        {
                                            arrLog = new ArrayList();
                                            arrLog.Add("计量完成，扫描的条码为数据库条码,条码不匹配");
                                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                            ScanFlagStart(1);
                                        }
                                    }

                                    #endregion
                                    break;
                                #endregion

                                #region 已扫描完成
                                // A second scan of an already accepted material is reported as
                                // flag 1 and does not change the stored barcode.
                                case BarcodeScanEnum.ScanComplete:
                                    arrLog = new ArrayList();
                                    arrLog.Add(string.Format("条码已扫描完成，条码已扫描成功:{0},原料编号：{1}", data, fd.MaterialNo));
                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");

                                    #region 修改异步执行写PLC标志位操作
                                    try
                                    {
                                        ScanFlagStart(1);

                                    }
                                    catch (Exception ex)
                                    {

                                        Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                                    }
                                    #endregion

                                    arrLog = new ArrayList();
                                    arrLog.Add("该原料已扫描完成");
                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                    break;
                                #endregion
                            }
                            // Reopening here and in the finally block both leave the flag true
                            // when the handler ends.
                            isScanComplete = true;
                        }
                        else
                        {
                            
                            arrLog = new ArrayList();
                            arrLog.Add("当前没有正在计量的料");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.OPCLog, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                            isScanComplete = true;
                            return;
                        }


                        #endregion






                    }

                }
            }
            catch (Exception ex)
            {
                isScanComplete = true;
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
            finally
            {
                isScanComplete = true;
            }
        }
        #endregion

        #region 条码扫描点位设置
        #region 初始化条码扫描标志位
        /// <summary>
        /// 初始化条码扫描标志位
        /// </summary>
        private void InitLoadScanBarcode()
        {
            // Sets up the scan flag group with its write callback, then the scan handshake, on one
            // worker; an error in the first step skips the second.
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (object send, DoWorkEventArgs args) =>
                      {
                          try
                          {
                              //根据配置文件中写入的组名匹配设备组
                              DeviceServiceScanFlag = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.ScanBarcodeFlagGroupName).FirstOrDefault();
                              //初始化此组对OPC的交互
                              OPCGroupScanFlag = new OPCDeviceService.Group(OPCServer, DeviceServiceScanFlag);
                              OPCGroupScanFlag.AsyncWriteComplete += OPCGroupScanFlag_AsyncWriteComplete;
                              OPCGroupScanFlag.InitLoad();

                              DeviceServiceScanBarcode = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.ScanBarcodeStartGroupName).FirstOrDefault();
                              // 条码扫描启动   
                              PCRequestHandshakeScanBarcode = new PCRequestHandshake(OPCServer, DeviceServiceScanBarcode);
                              PCRequestHandshakeScanBarcode.DeviceActionComplete += PCRequestHandshakeScanBarcode_DeviceActionComplete;
                          }
                          catch (Exception ex)
                          {

                              Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                          }
                      };
                    bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {

                        bw.Dispose();

                    };

                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region 设置条码扫描标志位
        /// <summary>
        /// 设置条码扫描标志位
        /// </summary>
        /// <param name="value"></param>
        private void ScanFlagStart(int value)
        {
            try
            {
                // While a scan flag write is pending, this value is dropped and not resent.
                if (!isScanFlag)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("扫描旗标写入过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                    return;
                }

                Task taskScanFlag = new Task(() =>
                {
                    try
                    {
                        if (DeviceServiceScanFlag.IsSubscribed)
                        {
                            Dictionary<int, object> dic = new Dictionary<int, object>();
                            for (int i = 0; i < OPCGroupScanFlag.DeviceItem.Length; i++)
                            {
                                // Every scan flag item receives the same integer, 0 or 1.
                                dic.Add(OPCGroupScanFlag.DeviceItem[i].ServerHandle, value);
                            }

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("PC 开始写入扫描旗标值{0}", value));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                            // The value also travels in the TransactionID. Example: with base 30,
                            // flag 1 is written as 31, and the callback recovers 31 − 30 = 1 for a
                            // retry.
                            isScanFlag = false;
                            //0代表条码通过 1代表错误条码
                            OPCGroupScanFlag.AsyncWrite(dic, DeviceServiceScanFlag.TransactionID + value);
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("PC 写入扫描旗标值{0}结束", value));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                        }
                        else
                        {

                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure inside the task reopens the flag.
                        isScanFlag = true;
                        Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                    }
                });

                taskScanFlag.Start();

            }
            catch (Exception ex)
            {
                isScanFlag = true;
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 扫描标记设置 扫描OPC异步写完成
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="Errors"></param>
        private void OPCGroupScanFlag_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // On success the scan handshake runs whether 0 or 1 was written; on an item error
                // the same value is written again.
                isScanFlag = true;
                if (Errors.Length > 0)
                {
                    int[] serverErrors = new int[Errors.Length];
                    Array.Copy(Errors, serverErrors, Errors.Length);
                    if (serverErrors.Where(b => b != 0).Count() == 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 扫描旗标 成功");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                        ScanBarcodeRun();
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 扫描旗标 失败");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                        // Subtracting the base restores the written value, 0 or 1.
                        ScanFlagStart(TransactionID - DeviceServiceScanFlag.TransactionID);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region 条码扫描启动
        /// <summary>
        /// 条码扫描启动
        /// </summary>
        private void ScanBarcodeRun()
        {
            try
            {
                // Skipped silently while the handshake is not yet created.
                if (PCRequestHandshakeScanBarcode != null)
                {
                    

                    Task taskScanBarcode = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 扫描交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                            PCRequestHandshakeScanBarcode.DeviceAction();

                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                        }
                    });

                    taskScanBarcode.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 条码扫描启动完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PCRequestHandshakeScanBarcode_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Completion only logs.
                arrLog = new ArrayList();
                arrLog.Add("PC 扫描交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion
        #endregion

        #region 胶磅排料
        #region 初始化胶磅排料
        /// <summary>
        /// 初始化胶磅排料
        /// </summary>
        private void InitLoadDischargeStart()
        {
            try
            {
                // Creates the discharge handshake on a worker.
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            //根据配置文件中写入的组名匹配设备组--胶磅排料
                            DeviceServiceDischargeRun = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.DischargeStartGroupName).FirstOrDefault();
                            // 胶磅排料启动
                            PCRequestHandshakeDischargeRun = new PCRequestHandshake(OPCServer, DeviceServiceDischargeRun);
                            PCRequestHandshakeDischargeRun.DeviceActionComplete += PCRequestHandshakeDischargeRun_DeviceActionComplete;
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                        }
                    };
                    bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {

                        bw.Dispose();

                    };

                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion
        /// <summary>
        /// 排料
        /// </summary>
        public void DischargeStart()
        {
            try
            {

                // Arms the wait; Dispose sets this true, which ends the polling loop on its next
                // pass.
                isRubberDischarge = false;

                arrLog = new ArrayList();
                arrLog.Add("胶磅排料讯号开始执行");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (send, args) =>
                    {
                        #region 死循环
                        // Polls RubberLaser every 500 ms on the worker thread with no timeout; the
                        // handshake starts on the first pass that sees it true, then the loop
                        // ends. A second DischargeStart while a loop polls starts another loop,
                        // and both can start the handshake.
                        while (true)
                        {
                            if (isRubberDischarge)
                                return;

                            if (RubberMachineParameterNotify.RubberLaser)
                            {
                                DischargeRun();
                                break;

                            }
                            Thread.Sleep(500);
                        }
                        #endregion
                    };

                    bw.RunWorkerCompleted += (send, args) =>
                    {
                        bw.Dispose();

                    };

                    bw.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 胶磅排料启动
        /// </summary>
        private void DischargeRun()
        {
            try
            {
                // When the handshake is null nothing happens and nothing is logged.
                if (PCRequestHandshakeDischargeRun != null)
                {


                    Task taskDischargeRun = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行排料启动交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                       
                            if (PCRequestHandshakeDischargeRun != null)
                            {

                                arrLog = new ArrayList();
                                arrLog.Add("触发排料交握开始事件");
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                                
                                // DeviceAction runs on a task; the result arrives through
                                // PCRequestHandshakeDischargeRun_DeviceActionComplete.
                                PCRequestHandshakeDischargeRun.DeviceAction();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                        }
                    });

                    taskDischargeRun.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 胶磅排料启动完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PCRequestHandshakeDischargeRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // When the discharge handshake completes, the screen list is cleared on the UI
                // thread, and OnDischargeComplete is raised after the clear has run, since
                // Dispatcher.Invoke waits for it.
                arrLog = new ArrayList();
                arrLog.Add("PC 执行排料启动交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                Application.Current.Dispatcher.Invoke(new Action(() =>
                   {
                       ListRubberMaterialNotifys.Clear();
                   }));

                //触发排料完成事件
                if (OnDischargeComplete != null)
                {

                    arrLog = new ArrayList();
                    arrLog.Add("触发排料交握完成事件");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                    OnDischargeComplete(ScaleGroupParamModel.ScaleType);
                }



            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region 胶磅中间排料排料

        #region 初始化胶磅中间排料
        /// <summary>
        /// 初始化胶磅中间排料
        /// </summary>
        private void InitLoadMiddleDischargeStart()
        {
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            //根据配置文件中写入的组名匹配设备组--胶磅中间桶排料
                            DeviceServiceMiddleDischargeRun = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.MiddleDischargeStartGroupName).FirstOrDefault();
                            // 胶磅中间排料启动  
                            PCRequestHandshakeMiddleDischargeRun = new PCRequestHandshake(OPCServer, DeviceServiceMiddleDischargeRun);
                            PCRequestHandshakeMiddleDischargeRun.DeviceActionComplete += PCRequestHandshakeMiddleDischargeRun_DeviceActionComplete;
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                        }
                    };
                    bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {

                        bw.Dispose();

                    };

                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion
        /// <summary>
        /// 中间桶排料
        /// </summary>
        public void MiddleDischargeStart()
        {
            try
            {

                // Same pattern as DischargeStart, waiting on DeliverRubberLaser instead; Dispose
                // ends the loop the same way.
                isRubberMiddleDischarge = false;
                arrLog = new ArrayList();
                arrLog.Add("胶磅中间桶排料讯号开始执行");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (send, args) =>
                    {
                        #region 死循环
                        while (true)
                        {
                            if (isRubberMiddleDischarge)
                                return;

                            if (RubberMachineParameterNotify.DeliverRubberLaser)
                            {
                                MiddleDischargeRun();

                                break;

                            }
                            Thread.Sleep(500);
                        }
                        #endregion
                    };

                    bw.RunWorkerCompleted += (send, args) =>
                    {
                        bw.Dispose();

                    };

                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 胶磅中间排料启动
        /// </summary>
        private void MiddleDischargeRun()
        {
            try
            {
                if (PCRequestHandshakeMiddleDischargeRun != null)
                {
                    Task taskMiddleDischargeRun = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行中间桶排料交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                       
                            // OnMiddleDischargeStart is raised after DeviceAction returns, on the
                            // same task; OnMiddleDischargeComplete comes later from the
                            // handshake's completion.
                            PCRequestHandshakeMiddleDischargeRun.DeviceAction();

                            //触发中间桶排料开始事件
                            if (OnMiddleDischargeStart != null)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("触发中间桶排料开始事件");
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                                OnMiddleDischargeStart(ScaleGroupParamModel.ScaleType);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                        }
                    });

                    taskMiddleDischargeRun.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 中间桶胶磅排料启动完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PCRequestHandshakeMiddleDischargeRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Completion raises OnMiddleDischargeComplete; unlike the main discharge, the
                // screen list is left as it is.
                arrLog = new ArrayList();
                arrLog.Add("PC 执行中间桶排料交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
             
                //触发排料完成事件
                if (OnMiddleDischargeComplete != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("触发中间桶排料完成事件");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                    OnMiddleDischargeComplete(ScaleGroupParamModel.ScaleType);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region 叫料中的 PLC 交握 

        #region 初始化PC 叫料交握
        /// <summary>
        /// 初始化PC 叫料交握
        /// </summary>
        private void InitLoadPCHandShakeCall()
        {
            try
            {
                // Sets up the PC call signal group and its write callback on a worker.
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (object send, DoWorkEventArgs args) =>
                      {
                          try
                          {
                              //根据配置文件中写入的组名匹配设备组
                              DeviceServicePCHandShakeCall = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.CallFlagGroupName).FirstOrDefault();
                              //初始化此组对OPC的交互
                              OPCGroupPCHandShakeCall = new OPCDeviceService.Group(OPCServer, DeviceServicePCHandShakeCall);
                              OPCGroupPCHandShakeCall.AsyncWriteComplete += OPCGroupPCHandShakeCall_AsyncWriteComplete;
                              OPCGroupPCHandShakeCall.InitLoad();
                          }
                          catch (Exception ex)
                          {

                              Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                          }
                      };
                    bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        bw.Dispose();

                    };

                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region PC 叫料交握 
        /// <summary>
        /// PC 叫料交握
        /// </summary>
        /// <param name="value"></param>
        private void CallPCHandShake(bool value)
        {
            try
            {
                // While a call signal write is pending, this value is dropped and not resent.
                if (!isCallPCHandShake)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("叫料信号写入过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                    return;
                }

                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (send, args) =>
                    {
                        try
                        {
                            // When the group is not subscribed nothing is written or logged.
                            if (DeviceServicePCHandShakeCall.IsSubscribed)
                            {
                                Dictionary<int, object> dic = new Dictionary<int, object>();
                                for (int i = 0; i < OPCGroupPCHandShakeCall.DeviceItem.Length; i++)
                                {
                                    dic.Add(OPCGroupPCHandShakeCall.DeviceItem[i].ServerHandle, value);
                                }

                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("PC 叫料信号开始写入{0}", value));
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                                isCallPCHandShake = false;
                                OPCGroupPCHandShakeCall.AsyncWrite(dic, value ? DeviceServicePCHandShakeCall.TransactionID : DeviceServicePCHandShakeCall.TransactionID + 1);


                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("PC 叫料信号写入{0}结束", value));
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                            }
                            else
                            {

                            }
                        }
                        catch (Exception ex)
                        {
                            isCallPCHandShake = true;
                            Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                        }

                    };

                    bw.RunWorkerCompleted += (send, args) =>
                    {
                        bw.Dispose();

                    };

                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                isCallPCHandShake = true;
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// PC 叫料交握信号写入完成
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="Errors"></param>
        private void OPCGroupPCHandShakeCall_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // A successful true write raises OnCallComplete and then asks for the PLC call
                // request going off, whose completion writes false. A successful false write only
                // logs. Item errors rewrite the same value with no limit.
                isCallPCHandShake = true;
                if (Errors.Length > 0)
                {
                    int[] serverErrors = new int[Errors.Length];
                    Array.Copy(Errors, serverErrors, Errors.Length);
                    if (serverErrors.Where(b => b != 0).Count() == 0)
                    {
                        if (TransactionID == DeviceServicePCHandShakeCall.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC  叫料信号开始写入 True 成功");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());


                            if (OnCallComplete != null)
                            {
                                // Raised on this callback's thread, before the request-off step is
                                // requested.
                                OnCallComplete(ScaleGroupParamModel.ScaleType);
                            }


                            //获取请求信号OFF
                            GetCallPLCRepuest();

                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC A叫料信号开始写入 False 成功");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                        }
                    }
                    else
                    {
                        if (TransactionID == DeviceServicePCHandShakeCall.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC  叫料信号开始写入 True 失败,重新写入");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                            CallPCHandShake(true);

                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC A叫料信号开始写入 False 失败,重新写入");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());

                            CallPCHandShake(false);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region PLC 叫料交握 

        #region PLC 叫料交握
        /// <summary>
        /// PLC 叫料 交握
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PLCRepuestHandshakeCall_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {

                // The PLC's call request is answered by writing the PC call signal true.
                CallPCHandShake(true);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 获取PLC 叫料 Requst OFF
        /// </summary>
        private void GetCallPLCRepuest()
        {
            try
            {
                if (PLCRepuestHandshakeCall != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取PLC 叫料讯号 Requst OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                    // Its RequestActionComplete then writes the PC call signal false.
                    PLCRepuestHandshakeCall.GetRequestOFF();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 获取PLC 叫料 Requst OFF Complete
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PLCRepuestHandshakeCall_RequestActionComplete(object ActionEventArgs)
        {
            try
            {

                // Closing step of a call: the PC call signal is written false.
                CallPCHandShake(false);


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region 监控点位设置
        /// <summary>
        /// 自动完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PLCMDMachineAuto_DeviceActionComplete(object ActionEventArgs)
        {
            // Only a value whose text is "1" raises the event; any other value is ignored.
            if (ActionEventArgs.ToString() == "1")
            {
                    if (OnAutoComplete != null)
                    {
                        OnAutoComplete(ScaleGroupParamModel.ScaleType);
                    }
            }
        }
        /// <summary>
        /// 手动完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PLCMDMachineManual_DeviceActionComplete(object ActionEventArgs)
        {
            if (ActionEventArgs.ToString() == "1")
            {
                    //触发手动完成事件
                    if (OnManualComplete != null)
                    {
                        OnManualComplete(ScaleGroupParamModel.ScaleType);
                    }
            }
        }
        #endregion
        #endregion
        #endregion

        #region PC清除PLC所有地址中带有PC的地址
        #region 初始化属性
        /// <summary>
        /// 初始化属性
        /// </summary>
        private void InitLoadPCControlReset()
        {
            try
            {
                // Sets up the reset group with its write callback and then the system reset
                // handshake on one worker; an error in the first step skips the second.
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (object send, DoWorkEventArgs args) =>
                      {
                          try
                          {
                              //根据配置文件中写入的组名匹配设备组
                              DeviceServicePCControlReset = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.ControlResetGroupName).FirstOrDefault();
                              //初始化此组对OPC的交互
                              OPCGroupPCControlReset = new OPCDeviceService.Group(OPCServer, DeviceServicePCControlReset);
                              OPCGroupPCControlReset.AsyncWriteComplete += OPCGroupPCControlReset_AsyncWriteComplete;
                              OPCGroupPCControlReset.InitLoad();


                              #region 复归执行程序控制
                              //根据配置文件中写入的组名匹配设备组--执行程序
                              DeviceServiceSystemReset = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.RestartGroupName).FirstOrDefault();

                              PCRequestHandshakeSystemReset = new PCRequestHandshake(OPCServer, DeviceServiceSystemReset);
                              PCRequestHandshakeSystemReset.DeviceActionComplete += PCRequestHandshakeSystemReset_DeviceActionComplete;


                              #endregion
                          }
                          catch (Exception ex)
                          {

                              Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                          }
                      };
                    bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {

                        bw.Dispose();

                    };

                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region 清除PLC所有地址中带有PC的地址

        /// <summary>
        /// 程序启动所有点位复位
        /// </summary>
        public void PCControlReset()
        {
            try
            {
                // Writes false to every item in the reset group; a successful write then runs
                // SystemReset. While a reset write is pending, this call is dropped.
                if (!isPCControlReset)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("复归初始化所有点位过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                    return;
                }


                Task taskPCControlReset = new Task(() =>
                {
                    try
                    {
                        // When the group is not subscribed nothing is written or logged.
                        if (DeviceServicePCControlReset.IsSubscribed)
                        {
                            Dictionary<int, object> dic = new Dictionary<int, object>();
                            for (int i = 0; i < OPCGroupPCControlReset.DeviceItem.Length; i++)
                            {
                                dic.Add(OPCGroupPCControlReset.DeviceItem[i].ServerHandle, false);
                            }

                            arrLog = new ArrayList();
                            arrLog.Add("开始复归初始化所有点位");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());


                            isPCControlReset = false;
                            OPCGroupPCControlReset.AsyncWrite(dic, DeviceServicePCControlReset.TransactionID);
                            arrLog = new ArrayList();
                            arrLog.Add("复归初始化所有点位结束");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                        }
                        else
                        {

                        }
                    }
                    catch (Exception ex)
                    {
                        isPCControlReset = true;
                        Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                    }
                });

                taskPCControlReset.Start();

            }
            catch (Exception ex)
            {
                isPCControlReset = true;
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        /// <summary>
        /// 复归初始化所有点位写入完成
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="Errors"></param>
        private void OPCGroupPCControlReset_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // Success with at least one client handle starts the system reset handshake. Any
                // item error repeats the whole reset write with no limit.
                isPCControlReset = true;
                if (Errors.Length > 0)
                {
                    int[] serverErrors = new int[Errors.Length];
                    Array.Copy(Errors, serverErrors, Errors.Length);
                    if (serverErrors.Where(b => b != 0).Count() == 0)
                    {
                        if (ClientHandles.Length > 0)
                        {
                            int[] serverHandles = new int[ClientHandles.Length];
                            Array.Copy(ClientHandles, serverHandles, ClientHandles.Length);

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("PC复归初始化所有点位 成功"));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());


                            arrLog = new ArrayList();
                            arrLog.Add("启动系统复归");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                            #region 复归执行程序控制

                            SystemReset();

                            #endregion
                        }
                    }
                    else
                    {
                        // The busy flag was reopened above, so this retry is not dropped.
                        PCControlReset();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion
        #endregion

        #region 复归重启系统
        /// <summary>
        /// 复归系统
        /// </summary>
        private void SystemReset()
        {
            try
            {
                // Runs the reset handshake on a task; nothing happens while it is null.
                if (PCRequestHandshakeSystemReset != null)
                {
                    Task taskRestart = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 启动复归");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
                            PCRequestHandshakeSystemReset.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
                        }
                    });

                    taskRestart.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        protected void PCRequestHandshakeSystemReset_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Completion only logs.
                arrLog = new ArrayList();
                arrLog.Add("PC 复归完成 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.FlowLog, ScaleGroupParamModel.ScaleType.ToString());
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            // Reopens the busy flags for upload, formula, scan, scan flag, weighing and call, and
            // sets both discharge flags true so their polling loops exit on their next pass.
            try
            {
                //停止读写
                isDataUploadPCHandshake = true;
                isFormulaWrite = true;
                isScanComplete = true;
                isScanFlag = true;
                isWeighingRead = true;
                isRubberDischarge = true;
                isRubberMiddleDischarge = true;
                isCallPCHandShake = true;



                //释放PCRequestHandshake
                PCRequestHandshakeDischargeRun.Dispose();
                // Calls run in order inside one try; if one throws, for example because its
                // handshake was never created, the rest are skipped and the error is logged.
                PCRequestHandshakeMeasurementRun.Dispose();
                PCRequestHandshakeMiddleDischargeRun.Dispose();
                PCRequestHandshakeScanBarcode.Dispose();

                //释放PLCRepuestHandshake
                PLCRepuestHandshakeDataUpload.Dispose();

                //关闭MonitorDevice
                PLCMDMachineManual.Dispose();
                PLCMDMachineAuto.Dispose();


                PLCRepuestHandshakeCall.Dispose();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.DebugLog);
            }
        }


        #endregion
    }
}
