using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using OPC.AutoWeighingSystem.Business.Common;
using OPC.AutoWeighingSystem.Business.Common.Extensions;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemEnum;
using OPC.AutoWeighingSystem.Business.CustomModel;
using System.Collections.ObjectModel;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using DeviceService.Device;
using DeviceService.Handshake;
using NetRsDevice;
using System.ComponentModel;
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using System.Threading.Tasks;
using Log = global::Common.Log;
using LogType = global::Common.Log.LogType;

namespace OPC.AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// 胶磅处理
    /// </summary>
    public class RubberScalesEx : IDisposable
    {
        /// <summary>
        /// 磅秤参数
        /// </summary>
        private ScaleGroupParamModel ScaleGroupParamModel;
        /// <summary>
        /// OPC Server
        /// </summary>
        private OPCDeviceService.Server OPCServer;
        /// <summary>
        /// 数据采集Server
        /// </summary>
        private OPCDeviceService.Device.Server DeviceSeviceServer;
        /// <summary>
        /// 数据采集OPCServer
        /// </summary>
        private DeviceService.IOPCServer IOPCServer;
        /// <summary>
        /// 数据采集Channel
        /// </summary>
        private DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>> IDeviceChannel;
        /// <summary>
        /// 系统配置
        /// </summary>
        private SystemSetting SystemSetting;
        /// <summary>
        /// 日志Arr
        /// </summary>
        private ArrayList arrLog;

        /// <summary>
        /// 物料MODEL列表
        /// </summary>
        private ObservableCollection<RubberMaterialNotify> ListRubberMaterialNotifys;
        /// <summary>
        /// Display object supplied by the caller: RubberMaterialMetering copies the work order,
        /// formula, batch and section of the section being metered into it, accepted scans write
        /// RubberBarcode and JudgeNextMeasuringFlag clears it, and the discharge polling loops read
        /// its RubberLaser and DeliverRubberLaser flags.
        /// </summary>
        private RubberMachineParameterNotify RubberMachineParameterNotify;

        /// <summary>
        /// 请求交握 计量开始
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeMeasurementRun;
        /// <summary>
        /// IOPCGroup 配方
        /// </summary>
        private DeviceService.IOPCGroup IOPCGroupFormula;
        /// <summary>
        /// 配方Dountdown 超时计时器
        /// </summary>
        private DeviceService.Dountdown DountdownFormula;
        /// <summary>
        /// 请求交握 数据上传
        /// </summary>
        public IPLCRepuestHandshake IPLCRepuestHandshakeDataUpload;
        /// <summary>
        /// Dountdown 超时计时器
        /// </summary>
        private DeviceService.Dountdown DountdownWeighing;
        /// <summary>
        /// IOPCGroup 磅秤重量获取
        /// </summary>
        private DeviceService.IOPCGroup IOPCGroupWeighing;
        /// <summary>
        /// IOPCGroup 扫描旗标
        /// </summary>
        private DeviceService.IOPCGroup IOPCGroupScanFlag;
        /// <summary>
        /// 请求交握 扫描
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeScanBarcode;
        /// <summary>
        /// 请求交握 排料启动
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeDischargeRun;
        /// <summary>
        /// 请求交握 中间桶排料启动
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeMiddleDischargeRun;
        /// <summary>
        /// 请求交握 胶磅叫料
        /// </summary>
        public IPLCRepuestHandshake IPLCRepuestHandshakeCall;
        /// <summary>
        /// 监看设备 自动
        /// </summary>
        private IMonitorDevice IMonitorDeviceMachineAuto;
        /// <summary>
        /// 监看设备 手动
        /// </summary>
        private IMonitorDevice IMonitorDeviceMachineManual;
        /// <summary>
        /// 请求交握 电控复位
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeSystemReset;
        /// <summary>
        /// IOPCGroup 电控复位
        /// </summary>
        private DeviceService.IOPCGroup IOPCGroupPCControlReset;

        /// <summary>
        /// 配方状态
        /// </summary>
        private CustomModel.WorkOrderModel CurrentWorkOrder=new CustomModel.WorkOrderModel();

        /// <summary>
        /// 计量开始执行 事件
        /// </summary>
        public event ScaleEventArgs OnMeteringComplete;
        /// <summary>
        /// 排料开启执行 事件
        /// </summary>
        public event ScaleEventArgs OnDischargeComplete;
        /// <summary>
        /// 中间桶排料开启执行 事件
        /// </summary>
        public event ScaleEventArgs OnMiddleDischargeStart;

        /// <summary>
        /// 中间桶排料完成执行 事件
        /// </summary>
        public event ScaleEventArgs OnMiddleDischargeComplete;

        /// <summary>
        /// 叫料开启执行 事件
        /// </summary>
        public event ScaleEventArgs OnCallComplete;
        /// <summary>
        /// 自动生产启动 事件
        /// </summary>
        public event ScaleEventArgs OnAutoComplete;
        /// <summary>
        /// 手动生产启动 事件
        /// </summary>
        public event ScaleEventArgs OnManualComplete;
        /// <summary>
        /// 称量数据保存 事件
        /// </summary>
        public event WeighingRecordEventArgs WeighingRecord;

        /// <summary>
        /// 称量条码保存 事件
        /// </summary>
        public event WeighingRecordEventArgs ScaleWeighingRecordBarcode;
        /// <summary>
        /// 条码扫描
        /// </summary>
        private NetRs232 netBarcode;
        /// <summary>
        /// 配方数据写入状态标准
        /// </summary>
        private bool isFormulaWrite = true;
        /// <summary>
        /// 称量数据读取状态标准
        /// </summary>
        private bool isWeighingRead = true;

        /// <summary>
        /// 原料状态状态标准
        /// </summary>
        private bool isScanComplete = true;
        /// <summary>
        /// 扫描状态标准
        /// </summary>
        private bool isScanFlag = true;

        /// <summary>
        /// 排料讯号状态
        /// </summary>
        private bool isRubberDischarge = true;
        /// <summary>
        /// 中间桶排料讯号状态
        /// </summary>
        private bool isRubberMiddleDischarge = true;

        /// <summary>
        /// 复归状态
        /// </summary>
        private bool isPCControlReset = true;


        /// <summary>
        /// 原料条码信息
        /// </summary>
        AutoScale.BLL.AWS.B_MaterialBarcode bMaterialBarcode = new AutoScale.BLL.AWS.B_MaterialBarcode();

        /// <summary>
        /// 构造(推荐使用)
        /// </summary>
        /// <param name="ScaleGroupParamModel">磅秤参数</param>
        /// <param name="IOPCServer">OPC Server</param>
        /// <param name="IDeviceChannel">设备 Channel</param>
        /// <param name="systemSetting">系统参数</param>
        public RubberScalesEx(CustomModel.ScaleGroupParamModel ScaleGroupParamModel, DeviceService.IOPCServer IOPCServer, DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>> IDeviceChannel, SystemSetting systemSetting,CustomModel.WorkOrderModel CurrentWorkOrder, ObservableCollection<RubberMaterialNotify> ListRubberMaterialNotifys, RubberMachineParameterNotify RubberMachineParameterNotify)
        {
            // The work order, notify list and parameter object handed in here are the ones every
            // later step reads and updates, so the caller sees the section states, actual weights
            // and barcodes this class writes.
            this.ScaleGroupParamModel = ScaleGroupParamModel;
            this.IOPCServer = IOPCServer;
            this.IDeviceChannel = IDeviceChannel;
            SystemSetting = systemSetting;
            this.CurrentWorkOrder = CurrentWorkOrder;
            this.ListRubberMaterialNotifys = ListRubberMaterialNotifys;
            this.RubberMachineParameterNotify = RubberMachineParameterNotify;
            try
            {
                // The scanner is opened only when rubber barcode scanning is enabled; otherwise
                // netBarcode stays null and netBarcode_DataReceived is never wired, so the barcode
                // branches of ScanBarcodeCheckRun depend on the same setting.
                if (SystemSetting.ScanRubberBarcode)
                {
                    // ScanBarcodeCOM is read as five comma-separated fields in the order port,
                    // baud rate, parity, data bits, stop bits; for example a port name followed by
                    // ",9600,0,8,1" gives baud 9600, Parity.None (0), 8 data bits and StopBits.One
                    // (1).
                    string[] serialPortParam = SystemSetting.ScanBarcodeCOM.Split(',');
                    //小于5项，说明设置的格式不是 端口,波特率,校验位,数据位,停止位
                    if (serialPortParam.Count() == 5)
                    {
                        // Parity and stop bits are given as the integer values of the
                        // System.IO.Ports enums; a non-numeric field makes int.Parse throw before
                        // the scanner object exists, and the catch below logs it, leaving
                        // netBarcode null.
                        netBarcode = new NetRs232(serialPortParam[0], int.Parse(serialPortParam[1]), (System.IO.Ports.Parity)int.Parse(serialPortParam[2]), int.Parse(serialPortParam[3]), (System.IO.Ports.StopBits)int.Parse(serialPortParam[4]));
                        // Every string the scanner delivers is routed to netBarcode_DataReceived,
                        // which checks it against the material currently in the Metering state.
                        netBarcode.DataReceived += new NetRsDevice.NetWork.ReceiveEvent.StringDataReceivedHandler(netBarcode_DataReceived);
                        netBarcode.Open();
                    }
                }
            }
            catch (Exception ex)
            {
                // A scanner failure is only logged; construction carries on so the OPC points
                // below are still set up and weighing works without barcodes.
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
            // Setup order: the PLC request handshakes and the mode monitors are created
            // synchronously in this call, while each following InitLoad step hands its group
            // creation to a BackgroundWorker, so those fields are assigned some time after the
            // constructor returns and the public entry points need them to be ready.
            InitLoadPLCHandShake();

            // Formula group and its countdown, used by FormulaWrite and
            // IOPCGroupFormula_AsyncWriteComplete.
            InitLoadFormula();

            // Measurement-start handshake, run by MeasurementRun after the first material of a
            // section has been written.
            InitLoadMeasurementStart();

            // Weighing group and its countdown, used by GetWeighing and its completion and timeout
            // handlers.
            InitLoadDataUpload();

            // Scan flag group and scan-start handshake, used after a barcode is accepted or
            // rejected.
            InitLoadScanBarcode();

            // Discharge handshake, run by DischargeRun once the RubberLaser flag is seen.
            InitLoadDischargeStart();

            // Middle-bucket discharge handshake, run by MiddleDischargeRun once the
            // DeliverRubberLaser flag is seen.
            InitLoadMiddleDischargeStart();

            // Reset group and system reset handshake, used by PCControlReset and SystemReset in
            // that order.
            InitLoadPCControlReset();
        }

        /// <summary>
        /// 构造(可进行磅秤重量仿真测试)
        /// </summary>
        /// <param name="ScaleGroupParamModel">磅秤参数</param>
        /// <param name="OPCServer">OPC Server</param>
        /// <param name="DeviceSeviceServer">设备硬体设备 Service</param>
        /// <param name="systemSetting">系统参数</param>
        public RubberScalesEx(CustomModel.ScaleGroupParamModel ScaleGroupParamModel, OPCDeviceService.Server OPCServer, OPCDeviceService.Device.Server DeviceSeviceServer, SystemSetting systemSetting, CustomModel.WorkOrderModel CurrentWorkOrder, ObservableCollection<RubberMaterialNotify> ListRubberMaterialNotifys, RubberMachineParameterNotify RubberMachineParameterNotify)
        {
            // Overload that stores the OPCDeviceService server objects in OPCServer and
            // DeviceSeviceServer; the scanner setup and the InitLoad sequence that follow repeat
            // the first constructor step for step.
            this.ScaleGroupParamModel = ScaleGroupParamModel;
            this.OPCServer = OPCServer;
            this.DeviceSeviceServer = DeviceSeviceServer;
            SystemSetting = systemSetting;
            this.CurrentWorkOrder = CurrentWorkOrder;
            this.ListRubberMaterialNotifys = ListRubberMaterialNotifys;
            this.RubberMachineParameterNotify = RubberMachineParameterNotify;
            try
            {
                if (SystemSetting.ScanRubberBarcode)
                {
                    string[] serialPortParam = SystemSetting.ScanBarcodeCOM.Split(',');
                    //小于5项，说明设置的格式不是 端口,波特率,校验位,数据位,停止位
                    if (serialPortParam.Count() == 5)
                    {
                        netBarcode = new NetRs232(serialPortParam[0], int.Parse(serialPortParam[1]), (System.IO.Ports.Parity)int.Parse(serialPortParam[2]), int.Parse(serialPortParam[3]), (System.IO.Ports.StopBits)int.Parse(serialPortParam[4]));
                        netBarcode.DataReceived += new NetRsDevice.NetWork.ReceiveEvent.StringDataReceivedHandler(netBarcode_DataReceived);
                        netBarcode.Open();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
            // Same setup order as the first constructor: synchronous PLC handshakes first, then
            // the background group creation steps.
            InitLoadPLCHandShake();

            InitLoadFormula();

            InitLoadMeasurementStart();

            InitLoadDataUpload();

            InitLoadScanBarcode();

            InitLoadDischargeStart();

            InitLoadMiddleDischargeStart();

            InitLoadPCControlReset();
        }

        #region PLC CallFlag交握实现

        /// <summary>
        /// 初始化 PLC 交握点位 
        /// 叫料交握 
        /// 数据上传
        /// </summary>
        private void InitLoadPLCHandShake()
        {
            // For the call handshake, DeviceActionComplete answers with ReceiveON,
            // ReceiveONComplete raises OnCallComplete and then calls GetRequestOFF, and
            // RequestOFFComplete answers with ReceiveOFF; the upload handshake below follows the
            // same ON/OFF pattern but places the barcode check and the weighing read between its
            // steps.
            try
            {
                //叫料交握
                IPLCRepuestHandshakeCall =
                 IOPCServer.CreatePLCRepuestHandshake(IDeviceChannel, ScaleGroupParamModel.CallFlagGroupName);
                // The call handshake's five events are all wired here; ReceiveOFFComplete and
                // StartOFFComplete have empty handlers and only complete the subscription set.
                IPLCRepuestHandshakeCall.DeviceActionComplete += IPLCRepuestHandshakeCall_DeviceActionComplete;
                IPLCRepuestHandshakeCall.ReceiveOFFComplete += IPLCRepuestHandshakeCall_ReceiveOFFComplete;
                IPLCRepuestHandshakeCall.ReceiveONComplete += IPLCRepuestHandshakeCall_ReceiveONComplete;
                IPLCRepuestHandshakeCall.RequestOFFComplete += IPLCRepuestHandshakeCall_RequestOFFComplete;
                IPLCRepuestHandshakeCall.StartOFFComplete += IPLCRepuestHandshakeCall_StartOFFComplete;

                //数据上传交握
                IPLCRepuestHandshakeDataUpload =
                    IOPCServer.CreatePLCRepuestHandshake(IDeviceChannel,
                        ScaleGroupParamModel.WeighingHandShakeGroupName);
                // The upload handshake on the weighing handshake group drives each weighing cycle;
                // its handlers live in the data upload region and GetRequestOFF on it is called
                // from the formula completion and from JudgeNextMeasuringFlag.
                IPLCRepuestHandshakeDataUpload.DeviceActionComplete += IPLCRepuestHandshakeDataUpload_DeviceActionComplete;
                IPLCRepuestHandshakeDataUpload.ReceiveOFFComplete += IPLCRepuestHandshakeDataUpload_ReceiveOFFComplete;
                IPLCRepuestHandshakeDataUpload.ReceiveONComplete += IPLCRepuestHandshakeDataUpload_ReceiveONComplete;
                IPLCRepuestHandshakeDataUpload.RequestOFFComplete += IPLCRepuestHandshakeDataUpload_RequestOFFComplete;
                IPLCRepuestHandshakeDataUpload.StartOFFComplete += IPLCRepuestHandshakeDataUpload_StartOFFComplete;

                //监看设备
                IMonitorDeviceMachineAuto =
                    IOPCServer.CreateMonitor("Auto");
                // Monitors are created by the literal names "Auto" and "Manual"; their handlers
                // raise OnAutoComplete or OnManualComplete only when the reported value reads as
                // "1".
                IMonitorDeviceMachineAuto.DeviceActionComplete += IMonitorDeviceMachineAuto_DeviceActionComplete;
                IMonitorDeviceMachineManual =
                    IOPCServer.CreateMonitor("Manual");
                IMonitorDeviceMachineManual.DeviceActionComplete += IMonitorDeviceMachineManual_DeviceActionComplete;




            }
            catch (Exception ex)
            {
                // An exception stops the remaining assignments in this block; it is logged and
                // construction continues with the background steps.
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }



        }
        #endregion

        #region 计量开始实现
        /// <summary>
        /// 计量开始 
        /// 执行原料计量开始写入
        /// 记录重量的磅秤计量状态 写入 配方状态 写入
        /// </summary>
        public void MeasurementStart()
        {
            // Entry point for a section: RubberMaterialMetering picks the material to meter, and
            // only when one is found is its formula written with isSectionMeteringRun true, which
            // tags the write with TransactionID so its completion runs the measurement-start
            // handshake.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("段计量开始");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                    ScaleGroupParamModel.ScaleType.ToString());
                bool isMeasurementStart = RubberMaterialMetering();
                if (isMeasurementStart)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("段计量开始，下载新的配方");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                        ScaleGroupParamModel.ScaleType.ToString());
                    // Worked path: with TransactionID 10 this write carries handle 10,
                    // IOPCGroupFormula_AsyncWriteComplete matches 10 and calls MeasurementRun; a
                    // failed result or a countdown timeout repeats FormulaWrite(true, 1) with the
                    // formula rebuilt from the work order.
                    FormulaWrite(true, 1);
                }
                else
                {
                    // Nothing left to meter: no formula is written and no handshake is started, so
                    // the scale stays idle until the next call.
                    arrLog = new ArrayList();
                    arrLog.Add("段计量开始没有原料需要计量");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                        ScaleGroupParamModel.ScaleType.ToString());

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }
        /// <summary>
        /// 获取下一个计量料
        /// 将原料的计量状态改为计量
        /// </summary>
        private bool RubberMaterialMetering()
        {
            // Returns true when, after this call, a material of the metering section is in the
            // Metering state; the work order lists are changed in place, and the display refresh
            // is queued, not waited for, so it may run after the method has returned.
            bool isMeasurementStart = false;//是否有计量原料
            try
            {
                //如果是第一个计量的话，也就是在计量过程没有一个正在计量，修改配方总状态
                if (CurrentWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Metering).Count() == 0)
                {
                    // A new section is promoted only when none is metering: the first section in
                    // DownloadFormula state becomes Metering; with sections in states [Discharge,
                    // DownloadFormula, DownloadFormula], the second one is chosen and the third
                    // waits for a later call.
                    var sf = CurrentWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.DownloadFormula).FirstOrDefault();
                    if (sf != null)
                    {
                        // Once promoted, the section stays Metering until UpdateScaleActualValue
                        // finds all its materials complete and moves it to Discharge, so every
                        // later lookup in this class finds the same section.
                        sf.sectionFormulaState = SectionFormulaEnum.Metering;
                        // The display header is filled only at promotion time; later materials of
                        // the same section do not touch these four values.
                        RubberMachineParameterNotify.WorkOrderNo = sf.WorkOrderNo;
                        RubberMachineParameterNotify.FormulaNo = sf.FormulaNo;
                        RubberMachineParameterNotify.CurrentBatch = sf.CurrentBatch;
                        RubberMachineParameterNotify.CurrentSection = sf.Section;
                    }
                }

                #region 执行原料计量开始写入
                // The section taken here is the first in Metering state, which is either the one
                // just promoted or one already in progress.
                var sectionFormulaModel =
                    (CurrentWorkOrder.listRubberSectionFormulas.Where(
                        sms => sms.sectionFormulaState == SectionFormulaEnum.Metering)).FirstOrDefault();

                // Inside, a material already in Metering is reused, with its StartTime re-stamped
                // and its barcode reset to NotScanning; otherwise the first WaitMetering material
                // is started the same way; if neither exists the section has no work left and the
                // result is false. With no section in Metering at all, the result is false and the
                // display is not touched.
                if (sectionFormulaModel != null)
                {
                    //查询正在计量的原料
                    FormulaDetailModel formulaDetailModel =
                            sectionFormulaModel.listFormulaDetails.Where(
                                wm => wm.materialMeteringState == MeteringEnum.Metering).FirstOrDefault();
                    // 如果找到正在计量的原料则
                    if (formulaDetailModel != null)
                    {
                        //修改为计量中
                        formulaDetailModel.materialMeteringState = MeteringEnum.Metering;
                        //修改原料的条码扫描状态为未扫描
                        formulaDetailModel.BarcodeState = BarcodeScanEnum.NotScanning;   
                        //设置开始计量时间
                        formulaDetailModel.StartTime = System.DateTime.Now;
                        //是否有计量原料
                        isMeasurementStart = true;

                    }//没有找到正在计量的原料
                    else
                    {
                        //查找下一个等待计量的原料
                        formulaDetailModel =
                            sectionFormulaModel.listFormulaDetails.Where(
                                wm => wm.materialMeteringState == MeteringEnum.WaitMetering).FirstOrDefault();
                        //如果找到，就进行后续过程
                        if (formulaDetailModel != null)
                        {
                            //修改为计量中
                            formulaDetailModel.materialMeteringState = MeteringEnum.Metering;
                            //修改原料的条码扫描状态为未扫描
                            formulaDetailModel.BarcodeState = BarcodeScanEnum.NotScanning;
                            //设置开始计量时间
                            formulaDetailModel.StartTime = System.DateTime.Now;
                            //是否有计量原料
                            isMeasurementStart = true;
                        }
                        //没有找到段计量全部完成
                        else
                        {
                            //是否有计量原料
                            isMeasurementStart = false;

                        }
                    }
                    #region 更新显示界面
                    // The refresh runs on a thread-pool thread that blocks on Dispatcher.Invoke,
                    // so ListRubberMaterialNotifys is only changed on the UI thread while this
                    // method returns without waiting for it.
                    try
                    {
                        //在新线程中执行
                        System.Threading.WaitCallback waitCallback = new System.Threading.WaitCallback((param0) =>
                          {
                              //当前界面主线程中执行
                              Application.Current.Dispatcher.Invoke(
                              (Action)(() =>
                              {
                                  // The list is rebuilt from scratch on each call so it holds one
                                  // row per material of the current section, in the section's
                                  // order.
                                  ListRubberMaterialNotifys.Clear();
                                  //添加到通知列表中
                                  RubberMaterialNotify rubberMaterialNotify = null;
                                  // The section is read when the queued work runs, so the rows
                                  // show material states as they are at that moment, which can
                                  // already include later steps.
                                  foreach (FormulaDetailModel formulaDetailItem in sectionFormulaModel.listFormulaDetails)
                                  {
                                      rubberMaterialNotify = new RubberMaterialNotify();
                                      rubberMaterialNotify.MaterialNo = formulaDetailItem.MaterialNo;
                                      // SetValue and ActualValue are converted to double before
                                      // ToString, so the text follows double formatting; a decimal
                                      // 12.50 is shown as 12.5.
                                      rubberMaterialNotify.PlanValue = Convert.ToDouble(formulaDetailItem.SetValue).ToString();
                                      rubberMaterialNotify.ActualValue = Convert.ToDouble(formulaDetailItem.ActualValue).ToString();
                                      // Display codes: 1 for the material being metered, 2 for
                                      // waiting, 0 for complete and for any other state;
                                      // UpdateScaleActualValue later finds the row to update by
                                      // MeteringState 1.
                                      switch (formulaDetailItem.materialMeteringState)
                                      {
                                          case MeteringEnum.WaitMetering:
                                              rubberMaterialNotify.MeteringState = 2;
                                              break;
                                          case MeteringEnum.Metering:
                                              rubberMaterialNotify.MeteringState = 1;
                                              break;
                                          case MeteringEnum.MeteringComplete:
                                              rubberMaterialNotify.MeteringState = 0;
                                              break;
                                          default:
                                              rubberMaterialNotify.MeteringState = 0;
                                              break;
                                      }
                                      ListRubberMaterialNotifys.Add(rubberMaterialNotify);
                                  }
                              }
                              ));
                          });
                        // Queuing to the thread pool keeps the caller, which can be an OPC
                        // completion task, from blocking on the UI thread.
                        ThreadPool.QueueUserWorkItem(waitCallback);
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.共通);
                    }
                    #endregion


                }
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
            // False is also returned after an exception, which has been logged above, so callers
            // treat a failure the same as having nothing to meter.
            return isMeasurementStart;
        }
        #endregion
        #region 配方写入实现

        /// <summary>
        /// 初始化 配方点位
        /// </summary>
        private void InitLoadFormula()
        {
            // IOPCGroupFormula and DountdownFormula are assigned inside DoWork on a background
            // thread and stay null until it finishes; FormulaWrite, its completion handler and its
            // timeout handler all use them.
            using (BackgroundWorker bwInitLoad = new BackgroundWorker())
            {
                try
                {
                    // The handler attachment happens in the same step as group creation, so a
                    // group that fails to be created also has no completion handler.
                    bwInitLoad.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            //配方点位
                            IOPCGroupFormula = IOPCServer.CreateGroup(IDeviceChannel, ScaleGroupParamModel.FormulaGroupName, null);
                            IOPCGroupFormula.AsyncWriteComplete += IOPCGroupFormula_AsyncWriteComplete;
                            //90秒超时计时器
                            DountdownFormula = new DeviceService.Dountdown(90);
                            // The timeout handler expects exactly the two arguments passed to
                            // Start, isSectionMeteringRun and MeasurementFlag, and re-issues
                            // FormulaWrite with them.
                            DountdownFormula.TimeElapsedComplete += DountdownFormula_TimeElapsedComplete;

                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.共通);
                        }
                    };
                    // The worker disposes itself when its work has finished, in addition to the
                    // using block around it.
                    bwInitLoad.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        bwInitLoad.Dispose();
                    };
                    bwInitLoad.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.共通);
                }
            }
        }

        /// <summary>
        /// 发送配方准备
        /// </summary>
        /// <param name="isSectionMeteringRun">是否是段计量开始交握</param>
        /// <param name="MeasurementFlag">计量旗标状态1，继续计量，2，计量结束</param>
        private void FormulaWrite(bool isSectionMeteringRun, int MeasurementFlag)
        {
            // Writes either the next material's formula together with flag 1, or only the end flag
            // 2, on a new task; isFormulaWrite is false while a write is outstanding and is set
            // back to true by the completion handler, the timeout handler, an exception, or when
            // there is nothing to write.
            try
            {
                //如果正在写入配方数据，则不进行处理
                if (!isFormulaWrite)
                {
                    // A call while a write is pending is dropped, not queued; the caller gets no
                    // signal beyond this log line.
                    arrLog = new ArrayList();
                    arrLog.Add("配方写入信号写入过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                        ScaleGroupParamModel.ScaleType.ToString());
                    return;
                }
                // The write runs on its own Task so callers, including the write-complete and
                // timeout handlers, return at once instead of waiting on the OPC call.
                Task th = new Task(() =>
               {
                   try
                   {
                       //写入计量旗标
                       if (MeasurementFlag == 2)
                       {
                           #region 构造Item
                           // End of section: only the MeasurementFlag item is sent, as a
                           // one-element array; if the group has several items with that name the
                           // last one's handle is used, and if it has none the array holds a null
                           // entry.
                           DeviceService.Device.Item[] tItems = new Item[1];
                           foreach (Item item in IOPCGroupFormula.DeviceGroup.ListItems)
                           {
                               switch (item.Name)
                               {
                                   #region 赋值配方数据
                                   case ("MeasurementFlag"):
                                       tItems[0] = new Item();
                                       tItems[0].ClientHandle = item.ClientHandle;
                                       tItems[0].Value = MeasurementFlag;
                                       break;
                                   #endregion
                               }
                           }
                           #endregion
                           arrLog = new ArrayList();
                           arrLog.Add(string.Format("开始写入计量旗标{0}", MeasurementFlag));
                           Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                              ScaleGroupParamModel.ScaleType.ToString());
                           // The countdown is started before the write so a completion that never
                           // arrives is retried; handle TransactionID + 2 marks this as the
                           // end-of-section write, so with TransactionID 10 a completion for 12
                           // closes the upload handshake and raises OnMeteringComplete.
                           DountdownFormula.Start(isSectionMeteringRun, MeasurementFlag);
                           isFormulaWrite = false;
                           IOPCGroupFormula.AsyncWrite(tItems,
                               IOPCGroupFormula.DeviceGroup.TransactionID + 2);

                           arrLog = new ArrayList();
                           arrLog.Add(string.Format("写入计量旗标结束{0}", MeasurementFlag));
                           Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                               ScaleGroupParamModel.ScaleType.ToString());
                       }//写入下一个配方
                       else
                       {
                           // Flag 1: the values come from the material in Metering of the metering
                           // section, as chosen by RubberMaterialMetering just before this call.
                           var sectionFormulaModel =
                  (CurrentWorkOrder.listRubberSectionFormulas.Where(
                      sms => sms.sectionFormulaState == SectionFormulaEnum.Metering)).FirstOrDefault();
                           if (sectionFormulaModel != null)
                           {
                               #region 写入卸放计量过程中将要写入的胶料的配方
                               FormulaDetailModel formulaDetailModel =
                                       sectionFormulaModel.listFormulaDetails.Where(
                                           wm => wm.materialMeteringState == MeteringEnum.Metering).FirstOrDefault();
                               //找到正在计量的原料
                               if (formulaDetailModel != null)
                               {
                                   // At most five items are sent: an item at index 5 or beyond in
                                   // ListItems fails the Count check and is skipped, and an item
                                   // whose name matches no case still carries its ClientHandle but
                                   // no Value.
                                   DeviceService.Device.Item[] tItems = new Item[5];
                                   #region 构造Item
                                   for (int i = 0; i < IOPCGroupFormula.DeviceGroup.ListItems.Count; i++)
                                   {
                                       if (tItems.Count() > i)
                                       {
                                           tItems[i] = new Item();
                                           tItems[i].ClientHandle = IOPCGroupFormula.DeviceGroup.ListItems[i].ClientHandle;
                                           switch (IOPCGroupFormula.DeviceGroup.ListItems[i].Name)
                                           {
                                               #region 赋值配方数据
                                               case ("SetValue"):
                                            // Weights become PLC integers by shifting by the
                                            // item's DecimalDigit and flooring, e.g. SetValue
                                            // 12.345 with DecimalDigit 2 gives 1234.5, sent as
                                            // 1234.
                                            tItems[i].Value = Math.Floor(formulaDetailModel.SetValue * (decimal)Math.Pow(10, IOPCGroupFormula.DeviceGroup.ListItems[i].DecimalDigit));
                                            break;
                                               case ("Drop"):
                                            // Drop and both tolerance limits use the same scaling,
                                            // so a Drop of 0.056 with 2 digits is sent as 5.
                                            tItems[i].Value = Math.Floor(formulaDetailModel.Drop * (decimal)Math.Pow(10, IOPCGroupFormula.DeviceGroup.ListItems[i].DecimalDigit));
                                            break;
                                               case ("OverproofUp"):
                                            tItems[i].Value = Math.Floor(formulaDetailModel.OverproofUp * (decimal)Math.Pow(10, IOPCGroupFormula.DeviceGroup.ListItems[i].DecimalDigit));
                                            break;
                                               case ("OverproofDown"):
                                            tItems[i].Value = Math.Floor(formulaDetailModel.OverproofDown * (decimal)Math.Pow(10, IOPCGroupFormula.DeviceGroup.ListItems[i].DecimalDigit));
                                            break;
                                               case ("MeasurementFlag"):
                                                   // On this path the flag goes out together with the
                                                   // set point, so each new formula carries flag 1.
                                                   tItems[i].Value = MeasurementFlag;
                                                   break;
                                                   #endregion

                                           }

                                       }

                                   }
                                   #endregion

                                   arrLog = new ArrayList();
                                   arrLog.Add(string.Format("磅秤:{0},管道号:{1},设置值:{2}，一段变速:{3},落差:{4}，停止重量:{5},允差下限:{6},允差上限:{7},原料区号:{8},桶号:{9},工单编号:{10},批次:{11},计量旗标{12} send", ScaleGroupParamModel.ScaleType.ToString(), formulaDetailModel.ConduitNoSort, formulaDetailModel.SetValue, formulaDetailModel.Speed,
                formulaDetailModel.Drop, formulaDetailModel.StopValue, formulaDetailModel.OverproofDown,
                formulaDetailModel.OverproofUp, formulaDetailModel.AreaNo, formulaDetailModel.BucketNo, sectionFormulaModel.WorkOrderNo, sectionFormulaModel.CurrentBatch, MeasurementFlag));
                                   Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                                      ScaleGroupParamModel.ScaleType.ToString());

                                   arrLog = new ArrayList();
                                   arrLog.Add("开始写入配方数据");
                                   Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                                      ScaleGroupParamModel.ScaleType.ToString());
                                   DountdownFormula.Start(isSectionMeteringRun, MeasurementFlag);
                                   isFormulaWrite = false;
                                   // The handle tells the completion handler what comes next:
                                   // TransactionID for the first material of a section, which runs
                                   // the measurement-start handshake, and TransactionID + 1 for a
                                   // change within a section, which closes the upload handshake.
                                   IOPCGroupFormula.AsyncWrite(tItems,
                                       isSectionMeteringRun
                                           ? IOPCGroupFormula.DeviceGroup.TransactionID
                                           : IOPCGroupFormula.DeviceGroup.TransactionID + 1);

                                   arrLog = new ArrayList();
                                   arrLog.Add("写入配方数据结束");
                                   Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                                      ScaleGroupParamModel.ScaleType.ToString());
                               }
                               //没有找到正在计量的原料
                               else
                               {

                                   // No material in Metering: nothing is written and the busy flag
                                   // is cleared at once, so a later call is accepted.
                                   this.isFormulaWrite = true;

                               }

                               #endregion

                           }
                           else
                           {
                               // No metering section: likewise nothing is written, the busy flag
                               // is cleared and a log entry is made.
                               this.isFormulaWrite = true;
                               arrLog = new ArrayList();
                               arrLog.Add("没有段的胶料配方");
                               Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                                  ScaleGroupParamModel.ScaleType.ToString());
                           }

                       }

                   }
                   catch (Exception ex)
                   {
                       // Clearing the flag on an exception keeps the next call, or the countdown's
                       // retry, from being rejected as busy.
                       this.isFormulaWrite = true;
                       Log.GetIns().WriteErrorLog(ex, LogType.共通);
                   }
               }


                 );
                th.Start();

            }
            catch (Exception ex)
            {
                this.isFormulaWrite = true;
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }
        /// <summary>
        /// 配方写入完成
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        private void IOPCGroupFormula_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            // Completion of any formula write: the countdown is stopped first so no timeout retry
            // follows, the busy flag is cleared, then the branch is chosen by the handle that
            // FormulaWrite passed.
            try
            {
                DountdownFormula.Stop();
                //解析参数，获取异步写入的transactionflag
                int tansationFlag;
                // A handle that does not parse leaves tansationFlag at 0, which reaches the last
                // branch unless TransactionID or TransactionID + 1 happens to be 0.
                int.TryParse(requestHandle.ToString(), out tansationFlag);
                //异步写入完成
                this.isFormulaWrite = true;
                // Success needs a non-null array in which every item has ResultID true; a null
                // array counts as a failure and is retried like a failed item.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("配方写入成功");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                           ScaleGroupParamModel.ScaleType.ToString());

                    // Handle TransactionID: first material of a section, so the measurement-start
                    // handshake is run to let the PLC begin metering.
                    if (tansationFlag == IOPCGroupFormula.DeviceGroup.TransactionID)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("配方写入成功，一段第一个料,执行计量启动");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                           ScaleGroupParamModel.ScaleType.ToString());

                        MeasurementRun();
                    }
                    else if (tansationFlag == IOPCGroupFormula.DeviceGroup.TransactionID + 1)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("配方写入成功，一段中料切换");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                           ScaleGroupParamModel.ScaleType.ToString());

                        // Change within a section: the next formula is in place, so GetRequestOFF
                        // is asked of the upload handshake; its RequestOFFComplete handler writes
                        // the PC's OFF answer.
                        IPLCRepuestHandshakeDataUpload.GetRequestOFF();
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("配方的计量旗标写入完成，一段计量结束");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                           ScaleGroupParamModel.ScaleType.ToString());
                        // End flag written: the upload handshake is closed the same way, and
                        // OnMeteringComplete is raised with this scale's type so the owner can
                        // move on.
                        IPLCRepuestHandshakeDataUpload.GetRequestOFF();
                        if (OnMeteringComplete != null)
                        {
                            OnMeteringComplete(ScaleGroupParamModel.ScaleType);
                        }
                    }
                }
                else
                {

                    arrLog = new ArrayList();
                    arrLog.Add("配方写入失败");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                            ScaleGroupParamModel.ScaleType.ToString());
                    // On failure the same write is repeated, rebuilt from the current work order:
                    // handle TransactionID gives FormulaWrite(true, 1), TransactionID + 1 gives
                    // FormulaWrite(false, 1), anything else gives FormulaWrite(false, 2).
                    if (tansationFlag == IOPCGroupFormula.DeviceGroup.TransactionID)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("配方写入失败，一段第一个料,重新写入");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                           ScaleGroupParamModel.ScaleType.ToString());

                        FormulaWrite(true, 1);
                    }
                    else if (tansationFlag == IOPCGroupFormula.DeviceGroup.TransactionID + 1)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("配方写入失败，一段中料切换,重新写入");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                           ScaleGroupParamModel.ScaleType.ToString());
                        FormulaWrite(false, 1);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("配方的计量旗标写入失败，一段计量结束,重新写入");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                           ScaleGroupParamModel.ScaleType.ToString());
                        FormulaWrite(false, 2);
                    }

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }
        /// <summary>
        /// 写入配方超时
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void DountdownFormula_TimeElapsedComplete(params object[] ActionEventArgs)
        {
            try
            {
                // The busy flag is cleared first, otherwise the retried FormulaWrite would return
                // early as if the timed-out write were still running.
                this.isFormulaWrite = true;
                // Arguments other than exactly two values (a bool and an int) are ignored and no
                // retry follows.
                if (ActionEventArgs != null && ActionEventArgs.Count() == 2)
                {
                    bool isSectionMeteringRun = (bool)ActionEventArgs[0];
                    int MeasurementFlag = (int)ActionEventArgs[1];
                    FormulaWrite(isSectionMeteringRun, MeasurementFlag);
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }

        }
        #endregion
        #region PLC 数据上传交握实现

        /// <summary>
        /// 初始化 称量
        /// </summary>
        private void InitLoadDataUpload()
        {
            // Creates the weighing read group and its countdown on a BackgroundWorker; GetWeighing
            // and its handlers need both and find them null until DoWork has finished.
            using (BackgroundWorker bwInitLoad = new BackgroundWorker())
            {
                try
                {
                    bwInitLoad.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            //磅秤重量
                            IOPCGroupWeighing = IOPCServer.CreateGroup(IDeviceChannel, ScaleGroupParamModel.WeighingGroupName, null);
                            IOPCGroupWeighing.AsyncReadComplete += IOPCGroupWeighing_AsyncReadComplete;
                            // Same timeout value as the formula countdown; its handler clears the
                            // busy flag and issues the read again.
                            DountdownWeighing = new DeviceService.Dountdown(90);
                            DountdownWeighing.TimeElapsedComplete += DountdownWeighing_TimeElapsedComplete;
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.共通);
                        }
                    };
                    bwInitLoad.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        bwInitLoad.Dispose();
                    };
                    bwInitLoad.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.共通);
                }
            }
        }

        /// <summary>
        /// PLC 上传信号开始写入
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPLCRepuestHandshakeDataUpload_DeviceActionComplete(object ActionEventArgs)
        {
            // Start of a weighing cycle from the PLC side: before the PC answers ON,
            // ScanBarcodeCheckRun decides whether the current material's barcode must be accepted
            // first.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PLC 数据上传交握点位同时ON");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                arrLog = new ArrayList();
                arrLog.Add("判断是否需要条码扫描确认 ");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                ScanBarcodeCheckRun();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }

        /// <summary>
        /// PLC 上传信号开始写入 ON 成功
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        void IPLCRepuestHandshakeDataUpload_ReceiveONComplete(object ActionEventArgs)
        {
            // Once the PC's ON answer is written, the weight is read; the read completion records
            // it and prepares the next material or the end flag.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 数据上传信号开始写入 True 成功");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                GetWeighing();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }
        /// <summary>
        /// PLC 上传信号开始写入 OFF 成功
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        void IPLCRepuestHandshakeDataUpload_ReceiveOFFComplete(object ActionEventArgs)
        {

            // Last step of an upload cycle; nothing follows here, and the next cycle starts with
            // the PLC's next request.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 数据上传信号开始写入 False 成功");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }
        /// <summary>
        /// PLC 数据上传信号返回OFF
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        void IPLCRepuestHandshakeDataUpload_RequestOFFComplete(object ActionEventArgs)
        {
            // The PC answers the request-off event with its own OFF, which ends the handshake
            // before the next weighing cycle.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 数据上传 Requst OFF Complete,开始写入PC 数据上传OFF");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                //PC 写入上传信号 FALSE
                IPLCRepuestHandshakeDataUpload.ReceiveOFF();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }

        }
        /// <summary>
        /// PLC 数据上传信号 开始 OFF
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        void IPLCRepuestHandshakeDataUpload_StartOFFComplete(object ActionEventArgs)
        {

        }
        #endregion
        #region 称量实现
        /// <summary>
        /// 称量重量
        /// 称量状态修改
        /// </summary>
        private void GetWeighing()
        {
            // Issues one asynchronous read of the weighing group on a new task; isWeighingRead
            // stays false until the read completes or times out.
            try
            {
                // A read already pending turns this call into a no-op with a log line.
                if (!isWeighingRead)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("读取称量数据过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString());
                    return;
                }
                Task th = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("开始读取称量数据");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString());
                            // Starting the countdown before the read means a read that never
                            // completes is re-issued by DountdownWeighing_TimeElapsedComplete.
                            DountdownWeighing.Start();
                            isWeighingRead = false;
                            // No item list is passed; the completion handler matches whatever
                            // values come back to ListItems by ClientHandle.
                            IOPCGroupWeighing.AsyncRead(null, IOPCGroupWeighing.DeviceGroup.TransactionID);
                            arrLog = new ArrayList();
                            arrLog.Add("读取称量数据结束");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString());
                        }
                        catch (Exception ex)
                        {
                            isWeighingRead = true;
                            Log.GetIns().WriteErrorLog(ex, LogType.共通);
                        }
                    });
                th.Start();

            }
            catch (Exception ex)
            {
                isWeighingRead = true;
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }

        }
        /// <summary>
        /// 称量重量完成
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        void IOPCGroupWeighing_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The timeout is stopped and the busy flag cleared before anything else, so the
                // retry in the failure branch is not rejected as busy.
                DountdownWeighing.Stop();
                //异步读取完成
                //将isWeighingRead状态改为true
                isWeighingRead = true;
                // A null array or any item with ResultID false fails the whole read and leads to
                // an immediate new read, repeated until one succeeds.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取重量成功，更新队列中相对应的桶的计量重量");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString());

                    Dictionary<int, double> dItemValues = new Dictionary<int, double>();
                    foreach (Item item in IOPCGroupWeighing.DeviceGroup.ListItems)
                    {
                        foreach (Item itemValue in ItemValues)
                        {
                            if (item.ClientHandle == itemValue.ClientHandle)
                            {
                                //按小数位换算
                                if (!dItemValues.ContainsKey(item.ClientHandle))
                                {
                                    // Values are keyed by ClientHandle and shifted back by their
                                    // decimal digits, e.g. 1234 with DecimalDigit 2 becomes 12.34;
                                    // a handle returned twice keeps its first value, and returned
                                    // values whose handle is not in ListItems are left out.
                                    dItemValues.Add(item.ClientHandle, itemValue.DecimalValue / Math.Pow(10, itemValue.DecimalDigit));
                                }

                            }
                        }
                    }
                    //更新状态
                    UpdateScaleActualValue(dItemValues);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取重量失败，重新获取");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString());
                    GetWeighing();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }

        }
        /// <summary>
        /// 超时时间还没有获取重量回应
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        void DountdownWeighing_TimeElapsedComplete(params object[] ActionEventArgs)
        {
            // The busy flag is cleared first so the GetWeighing call below is not rejected, then
            // the read is issued again.
            try
            {
                //异步操作完成
                //将isWeighingRead状态改为true
                isWeighingRead = true;
                arrLog = new ArrayList();
                arrLog.Add("获取重量失败,获取超时,重新获取");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString());
                GetWeighing();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }
        /// <summary>
        /// 更新界面显示(正在计量)
        /// </summary>
        /// <param name="dItemValues"></param>
        private void UpdateScaleActualValue(Dictionary<int, double> dItemValues)
        {
            // Runs on its own task: stores the weight on the material in Metering, raises the save
            // events, refreshes the display row, and then chooses flag 1 (more materials waiting)
            // or flag 2 (every material complete, section moved to Discharge) through
            // JudgeNextMeasuringFlag.
            try
            {
                Task th = new Task(() =>
                {
                  try
                  {
                    //段工单
                    var sectionFormulaModel =
                    (CurrentWorkOrder.listRubberSectionFormulas.Where(
                        sms => sms.sectionFormulaState == SectionFormulaEnum.Metering)).FirstOrDefault();
                    if (sectionFormulaModel != null)
                    {
                        #region 查找正在计量的原料
                        // This is the material RubberMaterialMetering put into Metering; it is
                        // marked complete before the weight is taken, and the weight is the value
                        // under the dictionary's first key, so if dItemValues is empty the lookup
                        // throws and the outer catch logs it with the material already complete
                        // and no next step issued.
                        FormulaDetailModel formulaDetailModel =
                                sectionFormulaModel.listFormulaDetails.Where(
                                    wm => wm.materialMeteringState == MeteringEnum.Metering).FirstOrDefault();
                        //找到正在计量的原料
                        if (formulaDetailModel != null)
                        {
                            //修改原料的计量状态,计量完成
                            formulaDetailModel.materialMeteringState = MeteringEnum.MeteringComplete;
                            //修改原料的计量重量，取dItemValues的第一个重量值，减少误计量
                            formulaDetailModel.ActualValue = (decimal)dItemValues[dItemValues.Keys.FirstOrDefault()];
                            #region 原料称量数据保存

                            // Saving sits in its own try, so a failure here, such as int.Parse on
                            // a non-numeric Sequence, is logged and skips the events while the
                            // display update and the next-step decision below still run.
                            try
                            {
                                //记录计量日志
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("称量，工单号:{0},批次号:{1},段:{2},原料编号:{3},设定重量:{4},计量重量:{5}", sectionFormulaModel.WorkOrderNo, sectionFormulaModel.Section, sectionFormulaModel.CurrentBatch, formulaDetailModel.MaterialNo, formulaDetailModel.SetValue, formulaDetailModel.ActualValue));
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                                    ScaleGroupParamModel.ScaleType.ToString());
                                //记录开始计量时间,计算称量时间
                                var timeSpan = System.DateTime.Now.Subtract(formulaDetailModel.StartTime).Duration();
                                // Elapsed time since StartTime, truncated to whole seconds: 75.8 s
                                // becomes 75; the whole time is booked as high-speed time and
                                // LowSpeedTime is set to 0.
                                formulaDetailModel.HighSpeedTime = (int)timeSpan.TotalSeconds;
                                //低速时间
                                formulaDetailModel.LowSpeedTime = 0;

                                #region 数据保存
                                WeighingRecordModel weighingRecordModel = new WeighingRecordModel();
                                weighingRecordModel.WorkOrderNo = sectionFormulaModel.WorkOrderNo;
                                // ScaleNo is the underlying integer of the scale type, written as
                                // text.
                                weighingRecordModel.ScaleNo = ((int)ScaleGroupParamModel.ScaleType).ToString();
                                weighingRecordModel.StepNo = sectionFormulaModel.Section;
                                weighingRecordModel.Batch = sectionFormulaModel.CurrentBatch;
                                // ChannelNo comes from the material's Sequence parsed as an
                                // integer, not from the conduit number shown in the formula log.
                                weighingRecordModel.ChannelNo = int.Parse(formulaDetailModel.Sequence.ToString());
                                weighingRecordModel.MaterialNo = formulaDetailModel.MaterialNo;
                                weighingRecordModel.WeighingValue = formulaDetailModel.ActualValue;
                                // Bucket and area numbers are recorded as 0 for this scale.
                                weighingRecordModel.BucketNo = 0;
                                weighingRecordModel.AreaNo = 0;
                                // The barcode here is whatever UpdateScanBarcode stored for the
                                // material, which is empty when scanning is off.
                                weighingRecordModel.Barcode = formulaDetailModel.Barcode;
                                // StartTime is stored as text with millisecond precision in the
                                // format shown.
                                weighingRecordModel.StartTime = formulaDetailModel.StartTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                weighingRecordModel.HighSpeedTime = formulaDetailModel.HighSpeedTime;
                                weighingRecordModel.LowSpeedTime = formulaDetailModel.LowSpeedTime;

                                //添加原料检验项
                                weighingRecordModel.rubberCheckModel = new RubberCheckModel();
                                // Check options come from SystemSetting.rubberCheckModel keyed by
                                // material type; a type without an entry gets all three checks
                                // switched off.
                                if (SystemSetting.rubberCheckModel.ContainsKey(formulaDetailModel.MaterialType))
                                {
                                    //找到胶料类型的检验项
                                    var item = SystemSetting.rubberCheckModel[formulaDetailModel.MaterialType];
                                    weighingRecordModel.rubberCheckModel.BuckleWeight = item.BuckleWeight;
                                    weighingRecordModel.rubberCheckModel.ExpirationDate = item.ExpirationDate;
                                    weighingRecordModel.rubberCheckModel.Rescan = item.Rescan;
                                }
                                else
                                {
                                    //其他原料类型不需要验证
                                    weighingRecordModel.rubberCheckModel.BuckleWeight = false;
                                    weighingRecordModel.rubberCheckModel.ExpirationDate = false;
                                    weighingRecordModel.rubberCheckModel.Rescan = false;
                                }
                                //触发保存系统保存事件
                                if (WeighingRecord != null)
                                {
                                    arrLog = new ArrayList();
                                    arrLog.Add("触发数据保存事件，执行DB保存");
                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                                        ScaleGroupParamModel.ScaleType.ToString());
                                    // Handlers run on this task's thread, not the UI thread, and
                                    // receive the record wrapped in a one-element list.
                                    WeighingRecord(ScaleGroupParamModel.ScaleType, new List<WeighingRecordModel>() { weighingRecordModel });
                                }
                                //触发保存系统保存事件
                                if (ScaleWeighingRecordBarcode != null)
                                {
                                    // The barcode record event is raised only when scanning is
                                    // enabled, even if a handler is attached.
                                    if (SystemSetting.ScanRubberBarcode)
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("触发条码保存事件，执行DB保存");
                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量,
                                            ScaleGroupParamModel.ScaleType.ToString());
                                        ScaleWeighingRecordBarcode(ScaleGroupParamModel.ScaleType, new List<WeighingRecordModel>() { weighingRecordModel });
                                    }
                                }

                                #endregion

                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, LogType.日常记录);
                            }

                            #endregion
                            #region 更新显示界面
                            try
                            {
                                //在新线程中执行
                                System.Threading.WaitCallback waitCallback = new System.Threading.WaitCallback((param0) =>
                                {
                                    //当前界面主线程中执行
                                    Application.Current.Dispatcher.Invoke(
                                    (Action)(() =>
                                    {
                                        // The row to update is the first with MeteringState 1, the
                                        // row built for the material in Metering by the last
                                        // refresh; if the refresh has not run yet, no row matches
                                        // and nothing changes.
                                        var rubberMaterialNotify = ListRubberMaterialNotifys.Where(wm => wm.MeteringState == 1).FirstOrDefault();
                                        if (rubberMaterialNotify != null)
                                        {
                                            // The display shows the same first-key weight as the
                                            // work order, formatted as double text.
                                            rubberMaterialNotify.ActualValue = dItemValues[dItemValues.Keys.FirstOrDefault()].ToString();
                                        }
                                    }
                                    ));

                                });
                                ThreadPool.QueueUserWorkItem(waitCallback);
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, LogType.共通);
                            }
                            #endregion
                        }
                        #endregion
                        //判断计量状态
                        if (sectionFormulaModel.listFormulaDetails.Where(wm => wm.materialMeteringState != MeteringEnum.MeteringComplete).Count() == 0)
                        {
                            //修改状态为一段完成
                            sectionFormulaModel.sectionFormulaState = SectionFormulaEnum.Discharge;

                            //发送计量完成旗标为2
                            JudgeNextMeasuringFlag(2);
                        }
                        else
                        {
                            //继续执行计量
                            JudgeNextMeasuringFlag(1);
                        }

                    }
                    else
                    {
                        // No section in Metering: the end flag is still sent, so
                        // FormulaWrite(false, 2) writes MeasurementFlag 2 and its completion
                        // closes the upload handshake.
                        arrLog = new ArrayList();
                        arrLog.Add("段配方为空,程序逻辑有问题");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString());
                        JudgeNextMeasuringFlag(2);
                    }
                  }
                  catch (Exception ex)
                  {
                      Log.GetIns().WriteErrorLog(ex, LogType.共通);
                  }
                });
                th.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }

        }

        /// <summary>
        /// 继续执行计量与计量完成
        /// </summary>
        /// <param name="MeteringFlag"></param>
        private void JudgeNextMeasuringFlag(int MeteringFlag)
        {
            // Flag 1 advances to the next waiting material and writes its formula with handle
            // TransactionID + 1, or closes the upload handshake directly when none is left; flag 2
            // writes the end flag with handle TransactionID + 2.
            try
            {

                // The displayed barcode is cleared before either branch because it belonged to the
                // material that has just been weighed.
                arrLog = new ArrayList();
                arrLog.Add(string.Format("计量旗标:{0}", MeteringFlag));
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                //原料计量结束，将条码值进行清空
                RubberMachineParameterNotify.RubberBarcode = "";
                //原料计量未完成继续计量
                if (MeteringFlag == 1)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("修改原料的计量状态，开始执行计量过程");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                    // Example: with materials in states [complete, waiting, waiting], the second
                    // becomes Metering and its formula is sent; with [complete, complete] this
                    // branch is not reached because UpdateScaleActualValue chose flag 2.
                    bool isMeasurementStart = RubberMaterialMetering();
                    //开始计量下一个料
                    if (isMeasurementStart)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("执行配方下载,下一个料的配方");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                        FormulaWrite(false, 1);
                    }//当前计量的料全部计量完成，获取上传讯号OFF
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("当前段没有原料需要计量，开始执行获取上传讯号OFF");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                        // No formula write follows, so the upload handshake is closed here instead
                        // of from the write-complete handler.
                        IPLCRepuestHandshakeDataUpload.GetRequestOFF();

                    }
                }//原料计量完成，计量旗标为2
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("当前段所有原料全部计量完成");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                    // Any value other than 1 is treated as the end of the section.
                    FormulaWrite(false, 2);
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }
        #endregion
        #region 计量开始交握实现

        /// <summary>
        /// 初始化计量开始交握点位
        /// </summary>
        private void InitLoadMeasurementStart()
        {
            // The measurement-start handshake is created on a BackgroundWorker; MeasurementRun
            // checks it for null and does nothing if it is not ready yet.
            using (BackgroundWorker bwInitLoad = new BackgroundWorker())
            {
                try
                {
                    bwInitLoad.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            //计量开始交握
                            IPCRequestHandshakeMeasurementRun =
                            IOPCServer.CreatePCRequestHandshake(IDeviceChannel,
                                ScaleGroupParamModel.MeasurementStartGroupName);
                            IPCRequestHandshakeMeasurementRun.DeviceActionComplete +=
                                IPCRequestHandshakeMeasurementRun_DeviceActionComplete;

                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.共通);
                        }
                    };
                    bwInitLoad.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        bwInitLoad.Dispose();
                    };
                    bwInitLoad.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.共通);
                }
            }
        }

        /// <summary>
        /// 发送配方结束，执行计量开始交握写入
        /// </summary>
        private void MeasurementRun()
        {
            // Called only from the formula write completion for the first material of a section;
            // DeviceAction runs on a task and its completion handler only logs.
            try
            {
                if (IPCRequestHandshakeMeasurementRun != null)
                {
                    Task th = new Task(() =>
                        {
                            try
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("PC 执行计量启动交握 Start");
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                                    ScaleGroupParamModel.ScaleType.ToString());
                                // The PLC is expected to start metering once this handshake runs;
                                // the weight is read later, when the PLC raises the upload
                                // request.
                                IPCRequestHandshakeMeasurementRun.DeviceAction();
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, LogType.共通);
                            }
                        });
                    th.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }

        /// <summary>
        /// 计量开始交握完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPCRequestHandshakeMeasurementRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行计量启动交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }

        }
        #endregion
        #region 扫描条码实现
        //条码状态的线程锁
        private static object scanBarcodeState = new object();
        /// <summary>
        /// 称量开始条码验证
        /// 判断计量状态，是否需要验证条码
        /// </summary>
        public void ScanBarcodeCheckRun()
        {
            // Called when the PLC raises the upload request. With scanning off the PC answers ON
            // at once; with scanning on it answers only if the current material is already
            // ScanComplete, otherwise it marks the material WaitScanning and leaves the PLC
            // waiting until netBarcode_DataReceived accepts a barcode and calls ReceiveON itself.
            try
            {
                //是否需要验证条码
                if (SystemSetting.ScanRubberBarcode)
                {
                    FormulaDetailModel formulaDetailModel;
                    // The lock object is static, so these checks and scanner input are serialized
                    // across every instance of this class, keeping the state read and the state
                    // change below together.
                    lock (scanBarcodeState)
                    {
                        if (GetMeteringFormulaDetail(out formulaDetailModel))
                        {
                            //只有扫描完成的才会写入PC上传信号,(通用条码扫描完成，数据库条码扫描完成)
                            if (formulaDetailModel.BarcodeState == BarcodeScanEnum.ScanComplete)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("开始写入PC 数据上传 TRUE");
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                                    ScaleGroupParamModel.ScaleType.ToString());
                                // The ON answer leads to ReceiveONComplete and from there to the
                                // weight read.
                                IPLCRepuestHandshakeDataUpload.ReceiveON();
                            }
                            else//只有条码扫描完成才写入数据上传讯号ON
                            {
                                // The barcode is set empty together with WaitScanning; the next
                                // scan then goes through the WaitScanning branch, which also
                                // answers the PLC.
                                UpdateScanBarcode(BarcodeScanEnum.WaitScanning, "");
                            }
                        }
                        else
                        {
                            // No material in Metering: the PLC request is left unanswered by this
                            // method.
                            arrLog = new ArrayList();
                            arrLog.Add("判断是否需要扫描条码时，没有正在计量的料 ");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                        }

                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("不需要条码验证，PLC 上传讯号开始ON ");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                    arrLog = new ArrayList();
                    arrLog.Add("开始写入PC 数据上传 TRUE");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                        ScaleGroupParamModel.ScaleType.ToString());
                    // Without scanning, every upload request is answered at once and weighing
                    // starts.
                    IPLCRepuestHandshakeDataUpload.ReceiveON();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }
        /// <summary>
        /// 获取正在计量的物料信息
        /// </summary>
        /// <param name="ScanMaterial">物料信息</param>
        /// <returns></returns>
        private bool GetMeteringFormulaDetail(out FormulaDetailModel ScanMaterial)
        {
            // Returns a fresh model holding only MaterialNo, MaterialType and BarcodeState of the
            // material in Metering; assigning to it does not change the work order, so state
            // changes go through UpdateScanBarcode. On false, ScanMaterial is an empty new model,
            // never null.
            bool isMatching = false;
            ScanMaterial = new FormulaDetailModel();
            try
            {
                //段工单
                var sectionFormulaModel =
                (CurrentWorkOrder.listRubberSectionFormulas.Where(
                    sms => sms.sectionFormulaState == SectionFormulaEnum.Metering)).FirstOrDefault();
                if (sectionFormulaModel != null)
                {
                    #region 查找正在计量的原料
                    FormulaDetailModel formulaDetailModel =
                            sectionFormulaModel.listFormulaDetails.Where(
                                wm => wm.materialMeteringState == MeteringEnum.Metering).FirstOrDefault();
                    if (formulaDetailModel != null)
                    {
                        // Only these three fields are copied; callers must not read other fields,
                        // such as Barcode or SetValue, from the returned model.
                        ScanMaterial.MaterialNo = formulaDetailModel.MaterialNo;
                        ScanMaterial.MaterialType = formulaDetailModel.MaterialType;
                        ScanMaterial.BarcodeState = formulaDetailModel.BarcodeState;
                        isMatching = true;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
            return isMatching;
        }
        /// <summary>
        ///  修改条码扫描状态
        /// </summary>
        /// <param name="barcodeState">扫描状态</param>
        /// <param name="Barcode">扫描的条码</param>
        private void UpdateScanBarcode(BarcodeScanEnum barcodeState, string Barcode)
        {
            // Writes the state and barcode onto the material in Metering in the shared work order;
            // nothing happens when no section or material is metering.
            try
            {
                //段工单
                var sectionFormulaModel =
                (CurrentWorkOrder.listRubberSectionFormulas.Where(
                    sms => sms.sectionFormulaState == SectionFormulaEnum.Metering)).FirstOrDefault();
                if (sectionFormulaModel != null)
                {
                    #region 查找正在计量的原料
                    FormulaDetailModel formulaDetailModel =
                            sectionFormulaModel.listFormulaDetails.Where(
                                wm => wm.materialMeteringState == MeteringEnum.Metering).FirstOrDefault();
                    //找到正在计量的原料
                    if (formulaDetailModel != null)
                    {
                        // Both fields are set together, so a WaitScanning reset also empties the
                        // stored barcode.
                        formulaDetailModel.BarcodeState = barcodeState;
                        formulaDetailModel.Barcode = Barcode;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }
        /// <summary>
        /// 条码数据扫描完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        private void netBarcode_DataReceived(object sender, string data)
        {
            // Handles one scanned string by the current material's BarcodeState: NotScanning
            // validates and marks ScanComplete so ScanBarcodeCheckRun can answer later;
            // WaitScanning validates, marks ScanComplete and answers ReceiveON at once;
            // ScanComplete rejects the scan. Accepted scans write scan flag 0 and rejected ones
            // flag 1.
            try
            {
                //如果需要验证条码
                if (SystemSetting.ScanRubberBarcode)
                {
                    //如果正在进行原料验证
                    if (!this.isScanComplete)
                    {
                        // A scan arriving while another is being processed is dropped with a log
                        // line.
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("正在扫描验证中...{0}", data));
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                        return;
                    }
                    this.isScanComplete = false;
                    FormulaDetailModel formulaDetailModel;
                    lock (scanBarcodeState)
                    {
                        if (GetMeteringFormulaDetail(out formulaDetailModel))
                        {
                            //添加条码校验参数
                            MaterialBarcodeModel materialBarcodeModel = new MaterialBarcodeModel();
                            switch (formulaDetailModel.BarcodeState)
                            {
                                //未扫描
                                case (BarcodeScanEnum.NotScanning):
                                    {
                                        #region 称量过程未完成
                                        // The check model carries the scanned text, the expected
                                        // material number and the check options for the material's
                                        // type, built the same way as in UpdateScaleActualValue.
                                        materialBarcodeModel.Barcode = data;
                                        materialBarcodeModel.MaterialNo = formulaDetailModel.MaterialNo;
                                        //添加原料检验项
                                        materialBarcodeModel.rubberCheckModel = new RubberCheckModel();
                                        // Types without an entry in the settings are checked with
                                        // all three options off.
                                        if (SystemSetting.rubberCheckModel.ContainsKey(formulaDetailModel.MaterialType))
                                        {
                                            //找到胶料类型的检验项
                                            var item = SystemSetting.rubberCheckModel[formulaDetailModel.MaterialType];
                                            materialBarcodeModel.rubberCheckModel.BuckleWeight = item.BuckleWeight;
                                            materialBarcodeModel.rubberCheckModel.ExpirationDate = item.ExpirationDate;
                                            materialBarcodeModel.rubberCheckModel.Rescan = item.Rescan;
                                        }
                                        else
                                        {
                                            //其他原料类型不需要验证
                                            materialBarcodeModel.rubberCheckModel.BuckleWeight = false;
                                            materialBarcodeModel.rubberCheckModel.ExpirationDate = false;
                                            materialBarcodeModel.rubberCheckModel.Rescan = false;
                                        }
                                        arrLog = new ArrayList();
                                        arrLog.Add(string.Format("计量未完成，条码已扫描成功:{0},原料编号：{1}", data, formulaDetailModel.MaterialNo));
                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                        // General barcode rule in this state: the scan must be
                                        // longer than the ScanGeneralBarcode setting and start
                                        // with it, ignoring case; with a 4-character setting a
                                        // 5-character scan whose first 4 characters match is
                                        // accepted without a database check, while a 4-character
                                        // scan goes to the database check.
                                        if (materialBarcodeModel.Barcode.Length > SystemSetting.ScanGeneralBarcode.Length)
                                        {
                                            //条码为通用条码
                                            if (materialBarcodeModel.Barcode.Substring(0, SystemSetting.ScanGeneralBarcode.Length).ToUpper() == SystemSetting.ScanGeneralBarcode.ToUpper())
                                            {
                                                // Accepting sets the displayed barcode, stores it on
                                                // the material as ScanComplete and writes scan flag
                                                // 0; the PLC is answered later by
                                                // ScanBarcodeCheckRun.
                                                RubberMachineParameterNotify.RubberBarcode = data;
                                                //修改条码扫描完成
                                                UpdateScanBarcode(BarcodeScanEnum.ScanComplete, data);
                                                this.ScanFlagStart(0);
                                                arrLog = new ArrayList();
                                                arrLog.Add("计量未完成，扫描的条码为通用条码,当前料号扫描状态修改为扫描完成");
                                                Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                            }
                                            //条码为数据库条码
                                            else
                                            {
                                                //根据原料类型进行验证
                                                bool tIsMatching = bMaterialBarcode.CheckRubberScaleBarcode(materialBarcodeModel);
                                                // Database barcode: CheckRubberScaleBarcode decides
                                                // the match; on a match UpdateRubberScaleBarcode is
                                                // called first and the material is then marked
                                                // ScanComplete, and an exception from the update
                                                // call is logged and leaves the material unmarked.
                                                if (tIsMatching)
                                                {
                                                    try
                                                    {
                                                        // isOk is assigned but the code continues whatever
                                                        // value it holds.
                                                        var isOk = bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcodeModel);
                                                        RubberMachineParameterNotify.RubberBarcode = data;
                                                        //修改条码扫描完成
                                                        UpdateScanBarcode(BarcodeScanEnum.ScanComplete, data);
                                                        this.ScanFlagStart(0);

                                                        arrLog = new ArrayList();
                                                        arrLog.Add("计量未完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Log.GetIns().WriteErrorLog(ex, LogType.共通);
                                                    }
                                                }
                                                else
                                                {
                                                    // Mismatch: the material stays NotScanning and scan
                                                    // flag 1 is written, followed by the scan-start
                                                    // handshake once that flag write succeeds.
                                                    arrLog = new ArrayList();
                                                    arrLog.Add("计量未完成，扫描的条码为数据库条码,条码不匹配");
                                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                                    //重新继续验证条码
                                                    this.ScanFlagStart(1);
                                                }
                                            }

                                        }
                                        else//条码为数据库条码
                                        {
                                            //根据原料类型进行验证
                                            bool tIsMatching = bMaterialBarcode.CheckRubberScaleBarcode(materialBarcodeModel);
                                            // Scans no longer than the setting skip the prefix
                                            // test and go to the database check.
                                            if (tIsMatching)
                                            {
                                                try
                                                {
                                                    var isOk = bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcodeModel);

                                                    RubberMachineParameterNotify.RubberBarcode = data;

                                                    //修改条码扫描完成
                                                    UpdateScanBarcode(BarcodeScanEnum.ScanComplete, data);
                                                    // Flag 0 after acceptance; its write completion then
                                                    // runs the scan-start handshake, as for a rejection.
                                                    this.ScanFlagStart(0);

                                                    arrLog = new ArrayList();
                                                    arrLog.Add("计量未完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                                }
                                                catch (Exception ex)
                                                {
                                                    Log.GetIns().WriteErrorLog(ex, LogType.共通);
                                                }
                                            }
                                            else
                                            {
                                                arrLog = new ArrayList();
                                                arrLog.Add("计量未完成，扫描的条码为数据库条码,条码不匹配");
                                                Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                                //重新继续验证条码
                                                this.ScanFlagStart(1);
                                            }
                                        }
                                        #endregion
                                    }
                                    break;
                                //等待扫描
                                case (BarcodeScanEnum.WaitScanning):
                                    {
                                        #region 称量过程已完成
                                        //修改条码扫描完成 修改扫描旗标为0
                                        materialBarcodeModel.Barcode = data;
                                        materialBarcodeModel.MaterialNo = formulaDetailModel.MaterialNo;

                                        //添加原料检验项
                                        materialBarcodeModel.rubberCheckModel = new RubberCheckModel();
                                        if (SystemSetting.rubberCheckModel.ContainsKey(formulaDetailModel.MaterialType))
                                        {
                                            //找到胶料类型的检验项
                                            var item = SystemSetting.rubberCheckModel[formulaDetailModel.MaterialType];
                                            materialBarcodeModel.rubberCheckModel.BuckleWeight = item.BuckleWeight;
                                            materialBarcodeModel.rubberCheckModel.ExpirationDate = item.ExpirationDate;
                                            materialBarcodeModel.rubberCheckModel.Rescan = item.Rescan;
                                        }
                                        else
                                        {
                                            //其他原料类型不需要验证
                                            materialBarcodeModel.rubberCheckModel.BuckleWeight = false;
                                            materialBarcodeModel.rubberCheckModel.ExpirationDate = false;
                                            materialBarcodeModel.rubberCheckModel.Rescan = false;
                                        }
                                        arrLog = new ArrayList();
                                        arrLog.Add(string.Format("计量完成，条码已扫描成功:{0},原料编号：{1}", data, formulaDetailModel.MaterialNo));
                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                        // In this state the length test is >=, so with a
                                        // 4-character setting a 4-character scan equal to it,
                                        // ignoring case, is also taken as a general barcode.
                                        if (materialBarcodeModel.Barcode.Length >= SystemSetting.ScanGeneralBarcode.Length)
                                        {
                                            //条码为通用条码
                                            if (materialBarcodeModel.Barcode.Substring(0, SystemSetting.ScanGeneralBarcode.Length).ToUpper() == SystemSetting.ScanGeneralBarcode.ToUpper())
                                            {
                                                RubberMachineParameterNotify.RubberBarcode = data;
                                                //修改条码扫描完成
                                                UpdateScanBarcode(BarcodeScanEnum.ScanComplete, data);
                                                // The PLC is already waiting for the upload answer
                                                // in this state, so ReceiveON is written right after
                                                // the material is marked ScanComplete, which leads
                                                // on to the weight read.
                                                IPLCRepuestHandshakeDataUpload.ReceiveON();
                                                this.ScanFlagStart(0);
                                                arrLog = new ArrayList();
                                                arrLog.Add("计量完成，扫描的条码为通用条码,当前料号扫描状态修改为扫描完成");
                                                Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                                //需要跟PLC交握后才写入扫描和称量操作
                                                arrLog = new ArrayList();
                                                arrLog.Add("开始写入PC 数据上传 TRUE");
                                                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                                                    ScaleGroupParamModel.ScaleType.ToString());

                                            }
                                            //条码为数据库条码
                                            else
                                            {
                                                //根据原料类型进行验证
                                                bool tIsMatching = bMaterialBarcode.CheckRubberScaleBarcode(materialBarcodeModel);
                                                if (tIsMatching)
                                                {
                                                    try
                                                    {
                                                        var isOk = bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcodeModel);
                                                        RubberMachineParameterNotify.RubberBarcode = data;
                                                        //修改条码扫描完成
                                                        UpdateScanBarcode(BarcodeScanEnum.ScanComplete, data);
                                                        IPLCRepuestHandshakeDataUpload.ReceiveON();
                                                        this.ScanFlagStart(0);
                                                        arrLog = new ArrayList();
                                                        arrLog.Add("计量完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                                        //需要跟PLC交握后才写入扫描和称量操作
                                                        arrLog = new ArrayList();
                                                        arrLog.Add("开始写入PC 数据上传 TRUE");
                                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                                                            ScaleGroupParamModel.ScaleType.ToString());
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Log.GetIns().WriteErrorLog(ex, LogType.共通);
                                                    }
                                                }
                                                else
                                                {
                                                    arrLog = new ArrayList();
                                                    arrLog.Add("计量完成，扫描的条码为数据库条码,条码不匹配");
                                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                                    //重新继续验证条码
                                                    this.ScanFlagStart(1);
                                                }
                                            }

                                        }
                                        //条码为数据库条码
                                        else
                                        {
                                            //根据原料类型进行验证
                                            bool tIsMatching = bMaterialBarcode.CheckRubberScaleBarcode(materialBarcodeModel);
                                            if (tIsMatching)
                                            {
                                                try
                                                {
                                                    var isOk = bMaterialBarcode.UpdateRubberScaleBarcode(materialBarcodeModel);
                                                    RubberMachineParameterNotify.RubberBarcode = data;
                                                    //修改条码扫描完成
                                                    UpdateScanBarcode(BarcodeScanEnum.ScanComplete, data);
                                                    IPLCRepuestHandshakeDataUpload.ReceiveON();
                                                    // Same sequence for a database barcode accepted
                                                    // while the PLC waits: mark, answer ON, then write
                                                    // flag 0.
                                                    this.ScanFlagStart(0);
                                                    arrLog = new ArrayList();
                                                    arrLog.Add("计量完成，扫描的条码为数据库条码,当前料号扫描状态修改为扫描完成");
                                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                                    //需要跟PLC交握后才写入扫描和称量操作
                                                    arrLog = new ArrayList();
                                                    arrLog.Add("开始写入PC 数据上传 TRUE");
                                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                                                        ScaleGroupParamModel.ScaleType.ToString());

                                                }
                                                catch (Exception ex)
                                                {
                                                    Log.GetIns().WriteErrorLog(ex, LogType.共通);
                                                }
                                            }
                                            else
                                            {
                                                arrLog = new ArrayList();
                                                arrLog.Add("计量完成，扫描的条码为数据库条码,条码不匹配");
                                                Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                                //重新继续验证条码
                                                this.ScanFlagStart(1);
                                            }
                                        }
                                        #endregion
                                    }
                                    break;
                                //扫描完成
                                case (BarcodeScanEnum.ScanComplete):
                                    {
                                        // A further scan for a material already accepted leaves
                                        // the material unchanged; scan flag 1 is written as for a
                                        // mismatch.
                                        arrLog = new ArrayList();
                                        arrLog.Add(string.Format("条码已扫描完成，条码已扫描成功:{0},原料编号：{1}", data, formulaDetailModel.MaterialNo));
                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                        //重新继续验证条码
                                        this.ScanFlagStart(1);
                                        arrLog = new ArrayList();
                                        arrLog.Add("该原料已扫描完成");
                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                                    }
                                    break;
                                default:
                                    break;
                            }
                            // Reached after any branch of the switch; the busy flag is cleared
                            // here and again by finally.
                            this.isScanComplete = true;

                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("当前没有正在计量的料");
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.称量, ScaleGroupParamModel.ScaleType.ToString() + "Barcode");
                            this.isScanComplete = true;
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.isScanComplete = true;
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
            finally
            {
                // finally runs on every exit from the try, so the busy flag is true again whenever
                // the handler returns.
                this.isScanComplete = true;
            }

        }
        #endregion
        #region 扫描项交握实现
        /// <summary>
        /// 初始化扫描点位
        /// </summary>
        private void InitLoadScanBarcode()
        {
            // Creates the scan flag group and the scan-start handshake on a BackgroundWorker; the
            // write-complete handler is attached only when the group was created.
            using (BackgroundWorker bwInitLoad = new BackgroundWorker())
            {
                try
                {
                    bwInitLoad.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            #region 扫描开始交握

                            //扫描flag
                            IOPCGroupScanFlag =
                                IOPCServer.CreateGroup(IDeviceChannel, ScaleGroupParamModel.ScanBarcodeFlagGroupName, null);
                            if (IOPCGroupScanFlag != null)
                            {
                                IOPCGroupScanFlag.AsyncWriteComplete += IOPCGroupScanFlag_AsyncWriteComplete;
                            }
                            //扫描开始交握
                            IPCRequestHandshakeScanBarcode= IOPCServer.CreatePCRequestHandshake(IDeviceChannel, ScaleGroupParamModel.ScanBarcodeStartGroupName);
                            IPCRequestHandshakeScanBarcode.DeviceActionComplete+=IPCRequestHandshakeScanBarcode_DeviceActionComplete;
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex,LogType.共通);
                        }
                    };
                    bwInitLoad.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        bwInitLoad.Dispose();
                    };
                    bwInitLoad.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.共通);
                }
            }
        }
        /// <summary>
        /// 扫描旗标写入
        /// </summary>
        /// <param name="value"></param>
        private void ScanFlagStart(int value)
        {
            // Writes value (0 after acceptance, 1 after rejection) to every item of the scan flag
            // group on a task, tagged TransactionID + value so a failed write can be repeated with
            // the same value.
            try
            {
                // A pending flag write makes this call return early; the new value is lost, not
                // queued.
                if (!isScanFlag)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("扫描旗标写入过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                    return;
                }
                Task th = new Task(() =>
                    {
                        try
                        {
                            //写入扫描标志
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("PC 开始写入扫描旗标值{0}", value));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                                ScaleGroupParamModel.ScaleType.ToString());
                            //修改状态
                            isScanFlag = false;
                            // Every item gets the same value; the group's own item objects are
                            // changed and sent, so their Value holds the last flag written.
                            IOPCGroupScanFlag.DeviceGroup.ListItems.ForEach(v => v.Value = value);
                            //写入
                            IOPCGroupScanFlag.AsyncWrite(IOPCGroupScanFlag.DeviceGroup.ListItems.ToArray(), IOPCGroupScanFlag.DeviceGroup.TransactionID + value);
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("PC 写入扫描旗标值{0}结束", value));
                            Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                                ScaleGroupParamModel.ScaleType.ToString());
                        }
                        catch (Exception ex)
                        {
                            isScanFlag = true;
                            Log.GetIns().WriteErrorLog(ex, LogType.共通);
                        }
                    });
                th.Start();

            }
            catch (Exception ex)
            {
                isScanFlag = true;
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }
        /// <summary>
        /// 写入扫描旗标写入成功
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        private void IOPCGroupScanFlag_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The busy flag is cleared first so the retry below can start.
                isScanFlag = true;
                //解析参数，获取异步写入的transactionflag
                int tansationFlag;
                int.TryParse(requestHandle.ToString(), out tansationFlag);
                // A null result array ends here with no retry and no scan-start handshake.
                if (ItemValues != null)
                {
                    if (ItemValues.Where(b => !b.ResultID).Count() == 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 扫描旗标 成功");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                            ScaleGroupParamModel.ScaleType.ToString());
                        //PC 扫描开始交握
                        ScanBarcodeRun();
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 扫描旗标 失败");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                            ScaleGroupParamModel.ScaleType.ToString());
                        // The value is recovered from the handle: with TransactionID 10 a write of
                        // 1 carries 11, and 11 − 10 gives 1 again.
                        ScanFlagStart(tansationFlag - IOPCGroupScanFlag.DeviceGroup.TransactionID);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }
        /// <summary>
        /// PC 扫描交握
        /// </summary>
        private void ScanBarcodeRun()
        {
            try
            {
                // The scan-start handshake runs only after a successful flag write; its completion
                // handler only logs.
                if (IPCRequestHandshakeScanBarcode != null)
                {
                    Task th = new Task(() =>
                        {
                            try
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("PC 扫描交握 Start");
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                                // DeviceAction runs on the task's thread so the flag completion
                                // handler returns at once.
                                IPCRequestHandshakeScanBarcode.DeviceAction();
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, LogType.共通);
                            }
                        });
                    th.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }

        }
        /// <summary>
        /// PC 扫描交握完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPCRequestHandshakeScanBarcode_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 扫描交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }

        #endregion
        #region 排料控制实现

        /// <summary>
        /// 初始化排料点位
        /// </summary>
        private void InitLoadDischargeStart()
        {
            // Creates the discharge handshake on a BackgroundWorker; DischargeRun checks it for
            // null before use.
            using (BackgroundWorker bwInitLoad = new BackgroundWorker())
            {
                try
                {
                    bwInitLoad.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            //排料交握
                            IPCRequestHandshakeDischargeRun =
                            IOPCServer.CreatePCRequestHandshake(IDeviceChannel,
                                ScaleGroupParamModel.DischargeStartGroupName);
                            IPCRequestHandshakeDischargeRun.DeviceActionComplete += IPCRequestHandshakeDischargeRun_DeviceActionComplete;

                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.共通);
                        }
                    };
                    bwInitLoad.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        bwInitLoad.Dispose();
                    };
                    bwInitLoad.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.共通);
                }
            }
        }

        /// <summary>
        /// 排料控制开始
        /// </summary>
        public void DischargeStart()
        {

            // Starts a background poll: every 500 ms it checks RubberLaser and, when it is true,
            // runs the discharge handshake once and stops. isRubberDischarge is set false here and
            // the loop also ends when it becomes true again, which Dispose does.
            try
            {
                //修改状态
                this.isRubberDischarge = false;
                arrLog = new ArrayList();
                arrLog.Add("胶磅排料讯号开始执行");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                using (BackgroundWorker bwInitLoad = new BackgroundWorker())
                {
                    try
                    {
                        bwInitLoad.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            while (true)
                            {
                                // Checked before each poll, so Dispose ends the loop within
                                // roughly one 500 ms sleep.
                                if (this.isRubberDischarge) return;
                                if (RubberMachineParameterNotify.RubberLaser)
                                {
                                    //排料开始交握
                                    DischargeRun();
                                    break;
                                }
                                // The 500 ms sleep sets how often RubberLaser is sampled, so a
                                // true value lasting less than that can be missed.
                                System.Threading.Thread.Sleep(500);
                            }

                        };
                        bwInitLoad.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            bwInitLoad.Dispose();
                        };
                        bwInitLoad.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.共通);
                    }
                }


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }

        /// <summary>
        /// 触发条件满足，执行工艺控制启动二讯号ON
        /// </summary>
        private void DischargeRun()
        {
            try
            {
                // Runs the discharge handshake on a task; if the handshake has not been created,
                // only the start line is logged.
                Task th = new Task(() =>
                 {
                     try
                     {
                         arrLog = new ArrayList();
                         arrLog.Add("PC 执行排料启动交握 Start");
                         Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                             ScaleGroupParamModel.ScaleType.ToString());
                         if (IPCRequestHandshakeDischargeRun != null)
                         {
                             arrLog = new ArrayList();
                             arrLog.Add("触发排料交握开始事件");
                             Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                                 ScaleGroupParamModel.ScaleType.ToString());
                             // The discharge completion event is raised later, from this
                             // handshake's completion handler, not here.
                             IPCRequestHandshakeDischargeRun.DeviceAction();

                         }
                     }
                     catch (Exception ex)
                     {
                         Log.GetIns().WriteErrorLog(ex, LogType.共通);
                     }
                 });
                th.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }

        /// <summary>
        /// 排料控制执行完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPCRequestHandshakeDischargeRun_DeviceActionComplete(object ActionEventArgs)
        {
            // The material list is cleared synchronously on the UI thread, so the display is empty
            // before OnDischargeComplete handlers run.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行排料启动交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                //自动清除当前胶磅数据
                Application.Current.Dispatcher.Invoke(
                         (Action)(() =>
                         {
                             ListRubberMaterialNotifys.Clear();
                         }
                         ));
                if (OnDischargeComplete != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("触发排料交握完成事件");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                    // Handlers receive only the scale type and run on the handshake's callback
                    // thread.
                    OnDischargeComplete(ScaleGroupParamModel.ScaleType);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }

        }

        #endregion

        #region 中间桶排料控制实现
        /// <summary>
        /// 初始化中间桶排料点位
        /// </summary>
        private void InitLoadMiddleDischargeStart()
        {
            // Creates the middle-bucket discharge handshake on a BackgroundWorker;
            // MiddleDischargeRun checks it for null.
            using (BackgroundWorker bwInitLoad = new BackgroundWorker())
            {
                try
                {
                    bwInitLoad.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            //中间桶排料交握
                            IPCRequestHandshakeMiddleDischargeRun =
                            IOPCServer.CreatePCRequestHandshake(IDeviceChannel,
                                ScaleGroupParamModel.MiddleDischargeStartGroupName);
                            IPCRequestHandshakeMiddleDischargeRun.DeviceActionComplete += IPCRequestHandshakeMiddleDischargeRun_DeviceActionComplete;
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.共通);
                        }
                    };
                    bwInitLoad.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        bwInitLoad.Dispose();
                    };
                    bwInitLoad.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.共通);
                }
            }
        }

        /// <summary>
        /// 中间桶排料控制开始
        /// </summary>
        public void MiddleDischargeStart()
        {

            // Same polling pattern as DischargeStart, but it watches DeliverRubberLaser and uses
            // isRubberMiddleDischarge as its stop flag.
            try
            {
                //修改状态
                this.isRubberMiddleDischarge = false;
                arrLog = new ArrayList();
                arrLog.Add("胶磅中间桶排料讯号开始执行");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                using (BackgroundWorker bwInitLoad = new BackgroundWorker())
                {
                    try
                    {
                        bwInitLoad.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            while (true)
                            {
                                if (this.isRubberMiddleDischarge) return;
                                // Polled every 500 ms; Dispose setting isRubberMiddleDischarge
                                // ends the loop without running the handshake.
                                if (RubberMachineParameterNotify.DeliverRubberLaser)
                                {
                                    //中间桶排料开始交握
                                    MiddleDischargeRun();
                                    break;
                                }
                                System.Threading.Thread.Sleep(500);
                            }

                        };
                        bwInitLoad.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            bwInitLoad.Dispose();
                        };
                        bwInitLoad.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.共通);
                    }
                }


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }

        /// <summary>
        /// 触发条件满足，执行工艺控制启动二讯号ON
        /// </summary>
        private void MiddleDischargeRun()
        {
            try
            {
                Task th = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 执行中间桶排料交握 Start");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                            ScaleGroupParamModel.ScaleType.ToString());
                        if (IPCRequestHandshakeMiddleDischargeRun != null)
                        {

                            // OnMiddleDischargeStart is raised right after DeviceAction returns,
                            // on the task's thread; OnMiddleDischargeComplete follows from the
                            // handshake's completion handler.
                            IPCRequestHandshakeMiddleDischargeRun.DeviceAction();
                            if (OnMiddleDischargeStart != null)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("触发中间桶排料开始事件");
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                                    ScaleGroupParamModel.ScaleType.ToString());
                                OnMiddleDischargeStart(ScaleGroupParamModel.ScaleType);
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.共通);
                    }
                });
                th.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }

        /// <summary>
        /// 中间桶排料控制执行交握完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPCRequestHandshakeMiddleDischargeRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行中间桶排料交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                if (OnMiddleDischargeComplete != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("触发中间桶排料完成事件");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                    OnMiddleDischargeComplete(ScaleGroupParamModel.ScaleType);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }

        }

        #endregion
        /// <summary>
        /// 叫料通知交握
        /// 判断ScaleCallInfo的状态
        /// 计量结束叫料通知
        /// </summary>
        private void IPLCRepuestHandshakeCall_DeviceActionComplete(object ActionEventArgs)
        {
            //写入ON
            IPLCRepuestHandshakeCall.ReceiveON();
        }

        /// <summary>
        /// 叫料通知写入ON
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        void IPLCRepuestHandshakeCall_ReceiveONComplete(object ActionEventArgs)
        {
            // OnCallComplete handlers run before GetRequestOFF is called; the OFF answer is then
            // written by the RequestOFFComplete handler.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC  叫料信号开始写入 True 成功");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                if (OnCallComplete != null)
                {
                    // The event carries only the scale type; the call handshake has no data of its
                    // own.
                    OnCallComplete(ScaleGroupParamModel.ScaleType);
                }
                //PC 叫料信号OFF，PLC 返回ON
                IPLCRepuestHandshakeCall.GetRequestOFF();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }

        /// <summary>
        /// 叫料通知信号OFF
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        void IPLCRepuestHandshakeCall_RequestOFFComplete(object ActionEventArgs)
        {

            //写入OFF
            IPLCRepuestHandshakeCall.ReceiveOFF();
        }
        /// <summary>
        /// 叫料通知信号 OFF 成功
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        void IPLCRepuestHandshakeCall_ReceiveOFFComplete(object ActionEventArgs)
        {

        }
        /// <summary>
        /// 叫料讯号开始OFF
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        void IPLCRepuestHandshakeCall_StartOFFComplete(object ActionEventArgs)
        {

        }
        /// <summary>
        /// 胶磅模式监视 自动
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IMonitorDeviceMachineAuto_DeviceActionComplete(object ActionEventArgs)
        {
            // The monitored value is compared as text, so only a value whose ToString is exactly
            // "1" raises OnAutoComplete; other values are ignored.
            if (ActionEventArgs.ToString() == "1")
            {
                if (OnAutoComplete != null)
                {
                    OnAutoComplete(ScaleGroupParamModel.ScaleType);
                }
            }
        }

        /// <summary>
        /// 胶磅模式监视 手动
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IMonitorDeviceMachineManual_DeviceActionComplete(object ActionEventArgs)
        {
            // Same rule for the manual mode signal, raising OnManualComplete.
            if (ActionEventArgs.ToString() == "1")
            {
                if (OnManualComplete != null)
                {
                    OnManualComplete(ScaleGroupParamModel.ScaleType);
                }
            }
        }
        /// <summary>
        /// 复归初始化所有点位
        /// </summary>
        private void InitLoadPCControlReset()
        {
            // Creates the reset group and the system reset handshake; PCControlReset writes the
            // group first and SystemReset runs the handshake only after that write succeeds.
            using (BackgroundWorker bwInitLoad = new BackgroundWorker())
            {
                try
                {
                    bwInitLoad.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            IOPCGroupPCControlReset =
                                IOPCServer.CreateGroup(IDeviceChannel, ScaleGroupParamModel.ControlResetGroupName, null);
                            // The write-complete handler is what moves from the reset write to
                            // SystemReset, so both must be created in this step.
                            IOPCGroupPCControlReset.AsyncWriteComplete += IOPCGroupPCControlReset_AsyncWriteComplete;
                            //系统复归
                            IPCRequestHandshakeSystemReset =
                            IOPCServer.CreatePCRequestHandshake(IDeviceChannel,
                                ScaleGroupParamModel.RestartGroupName);
                            IPCRequestHandshakeSystemReset.DeviceActionComplete += IPCRequestHandshakeSystemReset_DeviceActionComplete;
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.共通);
                        }
                    };
                    bwInitLoad.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        bwInitLoad.Dispose();
                    };
                    bwInitLoad.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.共通);
                }
            }
        }

        /// <summary>
        /// 复归初始化
        /// </summary>
        public void PCControlReset()
        {
            // Writes false to every item of the reset group on a task with handle TransactionID;
            // the completion handler then runs SystemReset or, on a failed item, calls this method
            // again.
            try
            {
                if (!isPCControlReset)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("复归初始化所有点位过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                    return;
                }
                Task th = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("开始复归初始化所有点位");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                            ScaleGroupParamModel.ScaleType.ToString());
                        IOPCGroupPCControlReset.DeviceGroup.ListItems.ForEach(v => v.Value = false);
                        // All items are sent in one write, so one failed item repeats the whole
                        // write.
                        IOPCGroupPCControlReset.AsyncWrite(IOPCGroupPCControlReset.DeviceGroup.ListItems.ToArray(), IOPCGroupPCControlReset.DeviceGroup.TransactionID);
                        arrLog = new ArrayList();
                        arrLog.Add("复归初始化所有点位结束");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                            ScaleGroupParamModel.ScaleType.ToString());

                    }
                    catch (Exception ex)
                    {
                        isPCControlReset = true;
                        Log.GetIns().WriteErrorLog(ex, LogType.共通);
                    }
                });
                th.Start();


            }
            catch (Exception ex)
            {
                isPCControlReset = true;
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }

        }

        /// <summary>
        /// 写入复归成功
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        void IOPCGroupPCControlReset_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {

            try
            {
                // Success (non-null array and every ResultID true) starts the system reset
                // handshake; a failed item repeats the whole write; a null array ends the
                // sequence.
                isPCControlReset = true;
                //解析参数，获取异步写入的transactionflag
                int tansationFlag;
                int.TryParse(requestHandle.ToString(), out tansationFlag);
                if (ItemValues != null)
                {
                    if (ItemValues.Where(b => !b.ResultID).Count() == 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC复归初始化所有点位 成功");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                        arrLog = new ArrayList();
                        arrLog.Add("启动系统复归");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
                        //触发开始系统复归
                        SystemReset();
                    }
                    else
                    {
                        //继续复归初始化
                        PCControlReset();

                    }

                }


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }
        /// <summary>
        ///  执行系统复归
        ///  发起系统的交握讯号
        ///  监控PLC回应的档位
        /// </summary>
        private void SystemReset()
        {
            try
            {
                // Runs the reset handshake on a task when it exists; its completion handler only
                // logs.
                if (IPCRequestHandshakeSystemReset != null)
                {
                    Task th = new Task(() =>
                        {
                            try
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("PC 启动复归");
                                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC,
                                    ScaleGroupParamModel.ScaleType.ToString());
                                // DeviceAction is called off the OPC completion thread, as with
                                // the other PC request handshakes.
                                IPCRequestHandshakeSystemReset.DeviceAction();
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, LogType.共通);
                            }
                        });
                    th.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }

        }
        //系统启动复归完成
        private void IPCRequestHandshakeSystemReset_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                // End of the reset sequence; no event is raised and no state is changed.
                arrLog.Add("PC 复归完成 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.RunOPC, ScaleGroupParamModel.ScaleType.ToString());
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }

        }



        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Setting the flags true first ends the DischargeStart and MiddleDischargeStart
            // polling loops and lets the busy guards accept calls; the eight handshake and monitor
            // objects are then disposed in order, and an exception from any of them skips the rest
            // and is logged.
            try
            {
                isFormulaWrite = true;
                isScanComplete = true;
                isScanFlag = true;
                isWeighingRead = true;
                isRubberDischarge = true;
                isRubberMiddleDischarge = true;
                //资源释放
                this.IPCRequestHandshakeDischargeRun.Dispose();
                this.IPCRequestHandshakeMeasurementRun.Dispose();
                this.IPCRequestHandshakeMiddleDischargeRun.Dispose();
                this.IPCRequestHandshakeScanBarcode.Dispose();
                this.IPLCRepuestHandshakeDataUpload.Dispose();
                this.IMonitorDeviceMachineAuto.Dispose();
                this.IMonitorDeviceMachineManual.Dispose();
                this.IPLCRepuestHandshakeCall.Dispose();

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.共通);
            }
        }

        /// <summary>
        /// 磅秤事件
        /// </summary>
        /// <param name="ScaleType">磅秤类型</param>
        public delegate void ScaleEventArgs(ScaleType ScaleType);

        /// <summary>
        /// 称量记录事件
        /// </summary>
        /// <param name="ScaleType">磅秤类型</param>
        /// <param name="listWeighingRecordModels">称量记录</param>
        public delegate void WeighingRecordEventArgs(ScaleType ScaleType, List<WeighingRecordModel> listWeighingRecordModels);

    }
}
