/*
 * Builds the master test station: it resolves its device services by name, wires PLC read and
 * write objects and monitors to their completion handlers, and configures three MainScale
 * instances (host, deputy, liquid) plus a RubberStation. Setup stops early if the main device
 * service is not found or InitFunction fails. After wiring, it shows the start button in an error
 * state and starts a background task for the polling routines. It then optionally attaches data
 * collection and reads material stock. The same empty formula list and CurrentWorkOrder instance
 * are handed to all three scales, and CurrentWorkOrder is also given to the rubber station.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using AutoWeighingSystem.Business.Common.Device;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.Common.StationCallback;
using System.Collections.Generic;
using AutoScale.BLL.AWS;
using AutoWeighingSystem.Business.StationUI.ScaleStation;
using AutoScale.Model.AWS;
using System.Windows.Forms;
using System.Windows.Media;
using System.Data;
using Common;
using System.Threading.Tasks;
using AutoScale.Model;
using Common.UI;
using AutoWeighingSystem.Business.ViewUI;
using AutoScale.BLL;
using CustomControl;
using WinSoftEncrypt;
using AutoWeighingSystem.Model;

namespace AutoWeighingSystem.Business.StationUI
{
    public partial class MasterTest : System.Windows.Controls.UserControl
    {
        #region 字段

        #region 开关字段

        /// <summary>
        /// Twelve host measurement switches, numbered 1 to 12, each starting false.
        /// </summary>
        private bool _HostMeasurement_NO_1 = false;
        private bool _HostMeasurement_NO_2 = false;
        private bool _HostMeasurement_NO_3 = false;
        private bool _HostMeasurement_NO_4 = false;
        private bool _HostMeasurement_NO_5 = false;
        private bool _HostMeasurement_NO_6 = false;
        private bool _HostMeasurement_NO_7 = false;
        private bool _HostMeasurement_NO_8 = false;
        private bool _HostMeasurement_NO_9 = false;
        private bool _HostMeasurement_NO_10 = false;
        private bool _HostMeasurement_NO_11 = false;
        private bool _HostMeasurement_NO_12 = false;

        /// <summary>
        /// Twelve deputy measurement switches, numbered 1 to 12 like the host set, each starting
        /// false.
        /// </summary>
        private bool _DeputyMeasurement_NO_1 = false;
        private bool _DeputyMeasurement_NO_2 = false;
        private bool _DeputyMeasurement_NO_3 = false;
        private bool _DeputyMeasurement_NO_4 = false;
        private bool _DeputyMeasurement_NO_5 = false;
        private bool _DeputyMeasurement_NO_6 = false;
        private bool _DeputyMeasurement_NO_7 = false;
        private bool _DeputyMeasurement_NO_8 = false;
        private bool _DeputyMeasurement_NO_9 = false;
        private bool _DeputyMeasurement_NO_10 = false;
        private bool _DeputyMeasurement_NO_11 = false;
        private bool _DeputyMeasurement_NO_12 = false;
        
        /// <summary>
        /// Twelve liquid measurement switches, numbered 1 to 12, each starting false.
        /// </summary>
        private bool _LiquidMeasurement_NO_1 = false;
        private bool _LiquidMeasurement_NO_2 = false;
        private bool _LiquidMeasurement_NO_3 = false;
        private bool _LiquidMeasurement_NO_4 = false;
        private bool _LiquidMeasurement_NO_5 = false;
        private bool _LiquidMeasurement_NO_6 = false;
        private bool _LiquidMeasurement_NO_7 = false;
        private bool _LiquidMeasurement_NO_8 = false;
        private bool _LiquidMeasurement_NO_9 = false;
        private bool _LiquidMeasurement_NO_10 = false;
        private bool _LiquidMeasurement_NO_11 = false;
        private bool _LiquidMeasurement_NO_12 = false;
        #endregion

        //设备运行状态
        public RunningState runningState = RunningState.Error;

        /// <summary>
        /// These names are empty until the constructor assigns them, and the device-service lookups
        /// in the constructor depend on them.
        /// </summary>
        string StationName = "";
        string RubberName = "";
        string DataCollectionName = "";

        /// <summary>
        /// This one empty list instance is passed to the host, deputy and liquid MainScale
        /// constructors alike.
        /// </summary>
        List<FormulaDetail> listEmptyFormulaDetails = new List<FormulaDetail>();
        /// <summary>
        /// Holds twelve entries, matching the twelve numbered switches per scale; each element is
        /// null until assigned.
        /// </summary>
        string[] strConduitNo = new string[12];

        //当前生产任务
        WorkOrder CurrentWorkOrder = new WorkOrder();//当前工单

        /// <summary>
        /// Passed to the RubberStation constructor together with CurrentWorkOrder.
        /// </summary>
        List<SectionFormula> listRubberSectionFormulaModels = new List<SectionFormula>();

        /// <summary>
        /// MinSection and AutoScaleStep both start at zero.
        /// </summary>
        List<WorkOrder> listWorkOrders = new List<WorkOrder>();
        int MinSection = 0;
        int AutoScaleStep = 0;

        /// <summary>
        /// Despite the names, these are List&lt;CallSelect&gt;, not Queue&lt;T&gt;, so they keep
        /// insertion order and allow access by index.
        /// </summary>
        List<CallSelect> CallSelectQueue = new List<CallSelect>();
        List<CallSelect> FeedingSelectQueue = new List<CallSelect>();

        //配方对象      
        B_WorkOrder b_WorkOrder = new B_WorkOrder();
        /// <summary>
        /// Business-layer objects are created once per control instance, together with the
        /// work-order object above.
        /// </summary>
        B_Process b_Process = new B_Process();

        /// <summary>
        /// Converters typed to the formula-detail and work-order-process models.
        /// </summary>
        ConvertHelper<FormulaDetail> chFormulaModel = new ConvertHelper<FormulaDetail>();
        ConvertHelper<WorkOrderProcess> chWorkOrderProcess = new ConvertHelper<WorkOrderProcess>();

        B_MaterialAndTanks b_MaterialAndTanks = new B_MaterialAndTanks();
        B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();

        /// <summary>
        /// One FIFO queue of weighing records for each MainScale type: host, deputy and liquid.
        /// </summary>
        Queue<WeighingRecordModel> listHostWeighingRecordModels = new Queue<WeighingRecordModel>();
        Queue<WeighingRecordModel> listDeputyWeighingRecordModels = new Queue<WeighingRecordModel>();
        Queue<WeighingRecordModel> listLiquidWeighingRecordModels = new Queue<WeighingRecordModel>();

        /// <summary>
        /// isState starts false and sleepTime starts at zero.
        /// </summary>
        bool isState = false;
        int sleepTime = 0;

        /// <summary>
        /// Twenty-six flags, all starting true. Besides isAutoManual and isSystemReset, they come
        /// in twelve ON/OFF pairs whose names mirror the FatekProtocol write objects created in the
        /// constructor.
        /// </summary>
        bool isAutoManual = true;
        bool isPauseON = true;
        bool isPauseOFF = true;
        bool isSystemReset = true;
        bool isReadyON = true;
        bool isReadyOFF = true;
        bool isCall_AON = true;
        bool isCall_AOFF = true;
        bool isCall_BON = true;
        bool isCall_BOFF = true;
        bool isACallON = true;
        bool isACallOFF = true;
        bool isBCallON = true;
        bool isBCallOFF = true;
        bool isAMeteringON = true;
        bool isAMeteringOFF = true;
        bool isBMeteringON = true;
        bool isBMeteringOFF = true;
        bool isADischargeON = true;
        bool isADischargeOFF = true;
        bool isBDischargeON = true;
        bool isBDischargeOFF = true;
        bool isDischargeReadyON = true;
        bool isDischargeReadyOFF = true;
        bool isDischargeBReadyON = true;
        bool isDischargeBReadyOFF = true;
        #endregion

        /// <summary>
        /// Performs all wiring in the constructor; if either early return fires, the PLC objects,
        /// scales and background polling are never created.
        /// </summary>
        public MasterTest()
        {
            // Must run first so the XAML controls, including btnStart used further down, exist.
            InitializeComponent();

            // The names are fixed, and RubberName holds the same value as StationName.
            StationName = "MasterScale01";
            RubberName = "MasterScale01";
            DataCollectionName = "DataCollection01";

            // FirstOrDefault yields null when no service has the name and takes the first entry
            // when several match. Both of the first two lookups match on StationName, so
            // RubberdeviceService resolves to the same entry as deviceService.
            deviceService = LoadDeviceXml.listDeviceServices.Where(N => N.Name == StationName).FirstOrDefault();
            RubberdeviceService = LoadDeviceXml.listDeviceServices.Where(N => N.Name == StationName).FirstOrDefault();
            DataCollectiondeviceService = LoadDeviceXml.listDeviceServices.Where(N => N.Name == DataCollectionName).FirstOrDefault();

            // Without the main service nothing else is built; runningState keeps its initial Error
            // value, and the button set-up below is skipped as well.
            if (deviceService == null)
                return;

            // InitFunction runs after the service lookups but before any protocol object exists; a
            // false result ends construction here.
            if (!InitFunction())
                return;

            // The monitor is keyed by the station name.
            MMReadPLC = new MasterMonitor(StationName);

            // Each FatekProtocol instance gets a single completion handler here, so every PLC
            // operation has its own object and callback.
            FpConnectionStatus = new DeviceService.FatekProtocol();
            FpConnectionStatus.LoopBackComplete += FpConnectionStatus_LoopBackComplete;

            // Two ReadMonitors on the same station watch the "PLCAUTO" and "PLCMANUAL" items, each
            // raising DeviceChange into its own handler.
            RMPLCAuto = new ReadMonitor(StationName, "PLCAUTO");
            RMPLCAuto.DeviceChange += RMPLCAuto_DeviceChange;
            RMPLCManual = new ReadMonitor(StationName, "PLCMANUAL");
            RMPLCManual.DeviceChange += RMPLCManual_DeviceChange;

            // Write objects for the auto/manual switch and for pause on and pause off; each
            // reports through WriteSeriesDataComplete.
            FpAutoManual = new DeviceService.FatekProtocol();
            FpAutoManual.WriteSeriesDataComplete += FpAutoManual_WriteSeriesDataComplete;
            FpPauseON = new DeviceService.FatekProtocol();
            FpPauseON.WriteSeriesDataComplete += FpPauseON_WriteSeriesDataComplete;
            FpPauseOFF = new DeviceService.FatekProtocol();
            FpPauseOFF.WriteSeriesDataComplete += FpPauseOFF_WriteSeriesDataComplete;

            // Read objects for alarms and measurement use series reads, while host and rubber
            // real-time weighing use mixed reads.
            FpAlarm = new DeviceService.FatekProtocol();
            FpAlarm.ReadSeriesDataComplete += FpAlarm_ReadSeriesDataComplete;
            FpRealTimeWeighing = new DeviceService.FatekProtocol();
            FpRealTimeWeighing.ReadMixedDataComplete += FpRealTimeWeighing_ReadMixedDataComplete;
            FpRubberRealTimeWeighing = new DeviceService.FatekProtocol();
            FpRubberRealTimeWeighing.ReadMixedDataComplete += FpRubberRealTimeWeighing_ReadMixedDataComplete;
            FpRealTimeMeasurement = new DeviceService.FatekProtocol();
            FpRealTimeMeasurement.ReadSeriesDataComplete += FpRealTimeMeasurement_ReadSeriesDataComplete;

            // RestartGroup is null when deviceService has no group named "Restart"; it is passed
            // to MasterNotify as it is, along with the service's IP, port and station number.
            RestartGroup = deviceService.listGroups.Where(g => g.Name == "Restart").FirstOrDefault();
            MNRestart = new MasterNotify(RestartGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MNRestart.DeviceActionComplete += MNRestart_DeviceActionComplete;

            // The system reset write uses a mixed-data write, unlike the series writes used for
            // pause and ready.
            FpSystemReset = new DeviceService.FatekProtocol();
            FpSystemReset.WriteMixedDataComplete += FpSystemReset_WriteMixedDataComplete;

            // Follows the same group-plus-MasterNotify pattern as Restart, using the
            // "MeteringStop" group.
            MeteringStopGroup = deviceService.listGroups.Where(g => g.Name == "MeteringStop").FirstOrDefault();
            MNMeteringStop = new MasterNotify(MeteringStopGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MNMeteringStop.DeviceActionComplete += MNMeteringStop_DeviceActionComplete;

            // Separate objects and handlers for switching system ready on and off.
            FpSystemReadyON = new DeviceService.FatekProtocol();
            FpSystemReadyON.WriteSeriesDataComplete += FpSystemReadyON_WriteSeriesDataComplete;
            FpSystemReadyOFF = new DeviceService.FatekProtocol();
            FpSystemReadyOFF.WriteSeriesDataComplete += FpSystemReadyOFF_WriteSeriesDataComplete;

            // This ReadMonitor watches the "Running" item of the station.
            RMPLCRUNNING = new ReadMonitor(StationName, "Running");
            RMPLCRUNNING.DeviceChange += RMPLCRUNNING_DeviceChange;

            // Maps each scale role to a PLC signal name, all prefixed "Host". The deputy and
            // liquid sets below differ only in that prefix and in ScaleType ("1" host, "2" deputy,
            // "3" liquid). The tolerance key is named "HostTolerance", not "HostMiddleTolerance".
            HostDeviceParm = new DeviceParam()
            {
                DischargeFlag = "HostDischargeFlag",
                DownLoadComplete = "HostDownLoadComplete",
                DownloadSignal = "HostDownloadSignal",
                DischargeStart = "HostDischargeStart",
                DownloadHandshake = "HostDownloadHandshake",
                Formula_Type = "Formula_Host",
                GetWeighing = "GetHostWeighing",
                INDownLoad = "HostINDownLoad",
                INUpLoad = "HostINUpLoad",
                MeteringFlag = "HostMeteringFlag",
                MeteringStart = "HostMeteringStart",
                MiddleDischargeStart = "HostMiddleDischargeStart",
                MiddleScaleValue = "HostMiddleScaleValue",
                MiddleTolerance = "HostTolerance",
                ScaleType = "1",
                StationName = StationName,
                UpLoadComplete = "HostUpLoadComplete",
                UploadHandshake = "HostUploadHandshake",
                UploadSignal = "HostUploadSignal"
            };
            // The scale receives its signal map, the shared empty formula list, the station's
            // device service and CurrentWorkOrder. Discharge and metering events go to
            // host-specific handlers.
            HostScale = new MainScale(HostDeviceParm, listEmptyFormulaDetails, deviceService, CurrentWorkOrder);
            HostScale.DischargeCheck += HostScale_DischargeCheck;
            HostScale.DischargeComplete += HostScale_DischargeComplete;
            HostScale.DischargeStart += HostScale_DischargeStart;
            HostScale.DischargeFlagComplete += HostScale_DischargeFlagComplete;
            HostScale.DischargeRunComplete += HostScale_DischargeRunComplete;
            HostScale.MiddleDischargeCheck += HostScale_MiddleDischargeCheck;
            HostScale.MiddleDischargeStart += HostScale_MiddleDischargeStart;
            HostScale.MiddleDischargeComplete += HostScale_MiddleDischargeComplete;
            HostScale.MeteringFlagComplete += HostScale_MeteringFlagComplete;
            HostScale.MeteringRunComplete += HostScale_MeteringRunComplete;
            // These four events go to shared Scale_ handlers used by all three scales, so those
            // handlers receive events from the host, deputy and liquid scales alike. The rubber
            // station also uses the record and barcode handlers.
            HostScale.ScaleWeighingRecord += Scale_ScaleWeighingRecord;
            HostScale.DataUploadRun += Scale_DataUploadRun;
            HostScale.ScaleWeighingRecordBarcode += Scale_ScaleWeighingRecordBarcode;
            HostScale.MiddleCheckComplete += Scale_MiddleCheckComplete;

            // Deputy signal map: the same keys as the host map with the "Deputy" prefix and
            // ScaleType "2".
            DeputyDeviceParm = new DeviceParam()
            {
                DischargeFlag = "DeputyDischargeFlag",
                DownLoadComplete = "DeputyDownLoadComplete",
                DownloadSignal = "DeputyDownloadSignal",
                DischargeStart = "DeputyDischargeStart",
                DownloadHandshake = "DeputyDownloadHandshake",
                Formula_Type = "Formula_Deputy",
                GetWeighing = "GetDeputyWeighing",
                INDownLoad = "DeputyINDownLoad",
                INUpLoad = "DeputyINUpLoad",
                MeteringFlag = "DeputyMeteringFlag",
                MeteringStart = "DeputyMeteringStart",
                MiddleDischargeStart = "DeputyMiddleDischargeStart",
                MiddleScaleValue = "DeputyMiddleScaleValue",
                MiddleTolerance = "DeputyTolerance",
                ScaleType = "2",
                StationName = StationName,
                UpLoadComplete = "DeputyUpLoadComplete",
                UploadHandshake = "DeputyUploadHandshake",
                UploadSignal = "DeputyUploadSignal"
            };
            // Wired identically to HostScale, except that the discharge and metering handlers are
            // the deputy versions.
            DeputyScale = new MainScale(DeputyDeviceParm, listEmptyFormulaDetails, deviceService, CurrentWorkOrder);
            DeputyScale.DischargeCheck += DeputyScale_DischargeCheck;
            DeputyScale.DischargeComplete += DeputyScale_DischargeComplete;
            DeputyScale.DischargeStart += DeputyScale_DischargeStart;
            DeputyScale.DischargeFlagComplete += DeputyScale_DischargeFlagComplete;
            DeputyScale.DischargeRunComplete += DeputyScale_DischargeRunComplete;
            DeputyScale.MiddleDischargeCheck += DeputyScale_MiddleDischargeCheck;
            DeputyScale.MiddleDischargeStart += DeputyScale_MiddleDischargeStart;
            DeputyScale.MiddleDischargeComplete += DeputyScale_MiddleDischargeComplete;
            DeputyScale.MeteringFlagComplete += DeputyScale_MeteringFlagComplete;
            DeputyScale.MeteringRunComplete += DeputyScale_MeteringRunComplete;
            DeputyScale.ScaleWeighingRecord += Scale_ScaleWeighingRecord;
            DeputyScale.DataUploadRun += Scale_DataUploadRun;
            DeputyScale.ScaleWeighingRecordBarcode += Scale_ScaleWeighingRecordBarcode;
            DeputyScale.MiddleCheckComplete += Scale_MiddleCheckComplete;

            // Liquid signal map: the same keys with the "Liquid" prefix and ScaleType "3".
            LiquidDeviceParm = new DeviceParam()
            {
                DischargeFlag = "LiquidDischargeFlag",
                DownLoadComplete = "LiquidDownLoadComplete",
                DownloadSignal = "LiquidDownloadSignal",
                DischargeStart = "LiquidDischargeStart",
                DownloadHandshake = "LiquidDownloadHandshake",
                Formula_Type = "Formula_Liquid",
                GetWeighing = "GetLiquidWeighing",
                INDownLoad = "LiquidINDownLoad",
                INUpLoad = "LiquidINUpLoad",
                MeteringFlag = "LiquidMeteringFlag",
                MeteringStart = "LiquidMeteringStart",
                MiddleDischargeStart = "LiquidMiddleDischargeStart",
                MiddleScaleValue = "LiquidMiddleScaleValue",
                MiddleTolerance = "LiquidTolerance",
                ScaleType = "3",
                StationName = StationName,
                UpLoadComplete = "LiquidUpLoadComplete",
                UploadHandshake = "LiquidUploadHandshake",
                UploadSignal = "LiquidUploadSignal"
            };
            // Wired identically to the other two scales, using the liquid-specific handlers.
            LiquidScale = new MainScale(LiquidDeviceParm, listEmptyFormulaDetails, deviceService, CurrentWorkOrder);
            LiquidScale.DischargeCheck += LiquidScale_DischargeCheck;
            LiquidScale.DischargeComplete += LiquidScale_DischargeComplete;
            LiquidScale.DischargeStart += LiquidScale_DischargeStart;
            LiquidScale.DischargeFlagComplete += LiquidScale_DischargeFlagComplete;
            LiquidScale.DischargeRunComplete += LiquidScale_DischargeRunComplete;
            LiquidScale.MiddleDischargeCheck += LiquidScale_MiddleDischargeCheck;
            LiquidScale.MiddleDischargeStart += LiquidScale_MiddleDischargeStart;
            LiquidScale.MiddleDischargeComplete += LiquidScale_MiddleDischargeComplete;
            LiquidScale.MeteringFlagComplete += LiquidScale_MeteringFlagComplete;
            LiquidScale.MeteringRunComplete += LiquidScale_MeteringRunComplete;
            LiquidScale.ScaleWeighingRecord += Scale_ScaleWeighingRecord;
            LiquidScale.DataUploadRun += Scale_DataUploadRun;
            LiquidScale.ScaleWeighingRecordBarcode += Scale_ScaleWeighingRecordBarcode;
            LiquidScale.MiddleCheckComplete += Scale_MiddleCheckComplete;

            // Rubber map: DischargeFlag, MiddleScaleValue and MiddleTolerance are empty strings.
            // It adds laser, deliver-laser and barcode-scan signal names that the scale maps lack,
            // uses ScaleType "0", and takes RubberName as its station.
            RubberDeviceParm = new DeviceParam()
            {
                DischargeFlag = "",
                DownLoadComplete = "RubberDownLoadComplete",
                DownloadSignal = "RubberDownloadSignal",
                DischargeStart = "RubberDischargeStart",
                DownloadHandshake = "RubberDownloadHandshake",
                Formula_Type = "Formula_Rubber",
                GetWeighing = "GetRubberWeighing",
                INDownLoad = "RubberINDownLoad",
                INUpLoad = "RubberINUpLoad",
                MeteringFlag = "RubberMeteringFlag",
                MeteringStart = "RubberMeteringStart",
                MiddleDischargeStart = "RubberMiddleDischargeStart",
                MiddleScaleValue = "",
                MiddleTolerance = "",
                ScaleType = "0",
                StationName = RubberName,
                UpLoadComplete = "RubberUpLoadComplete",
                UploadHandshake = "RubberUploadHandshake",
                UploadSignal = "RubberUploadSignal",
                Laser = "RubberLaser",
                DeliverLaser = "DeliverRubberLaser",
                RubberScanBarcodeFlag = "RubberScanBarcodeFlag",
                RubberScanBarcodeStart = "RubberScanBarcodeStart"
            };
            // Uses RubberdeviceService and the rubber section formula list instead of the empty
            // formula-detail list given to the scales.
            Rubber_Station = new RubberStation(RubberDeviceParm, RubberdeviceService, CurrentWorkOrder, listRubberSectionFormulaModels);
            // Its WeighingRecord event feeds the same Scale_ScaleWeighingRecord handler as the
            // three scales.
            Rubber_Station.WeighingRecord += Scale_ScaleWeighingRecord;
            Rubber_Station.MeteringComplete += Rubber_Station_MeteringComplete;
            Rubber_Station.MiddleDischargeStart += Rubber_Station_MiddleDischargeStart;
            Rubber_Station.MiddleDischargeComplete += Rubber_Station_MiddleDischargeComplete;
            Rubber_Station.CallComplete += Rubber_Station_CallComplete;
            Rubber_Station.DischargeComplete += Rubber_Station_DischargeComplete;
            Rubber_Station.ScaleWeighingRecordBarcode += Scale_ScaleWeighingRecordBarcode;
            Rubber_Station.ManualComplete += Rubber_Station_ManualComplete;
            Rubber_Station.AutoComplete += Rubber_Station_AutoComplete;
            Rubber_Station.RubberMaterialChange += Rubber_Station_RubberMaterialChange;

            // Call channel A watches the call signal and its handshake together. It has separate
            // mixed-write objects for on and off, plus a RequestNotify on "CallHandshake_A"
            // created with "0".
            RMMCall_A = new ReadMoreMonitor(StationName, new string[] { "CallSignal_A", "CallHandshake_A" });
            RMMCall_A.DeviceChange += RMMCall_A_DeviceChange;
            FpCall_AON = new DeviceService.FatekProtocol();
            FpCall_AON.WriteMixedDataComplete += FpCall_AON_WriteMixedDataComplete;
            FpCall_AOFF = new DeviceService.FatekProtocol();
            FpCall_AOFF.WriteMixedDataComplete += FpCall_AOFF_WriteMixedDataComplete;
            RNCall_ADevice = new RequestNotify(StationName, "CallHandshake_A", "0");
            RNCall_ADevice.DeviceActionComplete += RNCall_ADevice_DeviceActionComplete;

            // Channel B mirrors channel A exactly, using the "_B" signal names and its own
            // handlers.
            RMMCall_B = new ReadMoreMonitor(StationName, new string[] { "CallSignal_B", "CallHandshake_B" });
            RMMCall_B.DeviceChange += RMMCall_B_DeviceChange;
            FpCall_BON = new DeviceService.FatekProtocol();
            FpCall_BON.WriteMixedDataComplete += FpCall_BON_WriteMixedDataComplete;
            FpCall_BOFF = new DeviceService.FatekProtocol();
            FpCall_BOFF.WriteMixedDataComplete += FpCall_BOFF_WriteMixedDataComplete;
            RNCall_BDevice = new RequestNotify(StationName, "CallHandshake_B", "0");
            RNCall_BDevice.DeviceActionComplete += RNCall_BDevice_DeviceActionComplete;

            // Series-write objects for A/B call, metering and discharge, one instance and handler
            // for each on and each off action.
            FpACallON = new DeviceService.FatekProtocol();
            FpACallON.WriteSeriesDataComplete += FpACallON_WriteSeriesDataComplete;
            FpACallOFF = new DeviceService.FatekProtocol();
            FpACallOFF.WriteSeriesDataComplete += FpACallOFF_WriteSeriesDataComplete;
            FpBCallON = new DeviceService.FatekProtocol();
            FpBCallON.WriteSeriesDataComplete += FpBCallON_WriteSeriesDataComplete;
            FpBCallOFF = new DeviceService.FatekProtocol();
            FpBCallOFF.WriteSeriesDataComplete += FpBCallOFF_WriteSeriesDataComplete;

            FpAMeteringON = new DeviceService.FatekProtocol();
            FpAMeteringON.WriteSeriesDataComplete += FpAMeteringON_WriteSeriesDataComplete;
            FpAMeteringOFF = new DeviceService.FatekProtocol();
            FpAMeteringOFF.WriteSeriesDataComplete += FpAMeteringOFF_WriteSeriesDataComplete;
            FpBMeteringON = new DeviceService.FatekProtocol();
            FpBMeteringON.WriteSeriesDataComplete += FpBMeteringON_WriteSeriesDataComplete;
            FpBMeteringOFF = new DeviceService.FatekProtocol();
            FpBMeteringOFF.WriteSeriesDataComplete += FpBMeteringOFF_WriteSeriesDataComplete;

            FpADischargeON = new DeviceService.FatekProtocol();
            FpADischargeON.WriteSeriesDataComplete += FpADischargeON_WriteSeriesDataComplete;
            FpADischargeOFF = new DeviceService.FatekProtocol();
            FpADischargeOFF.WriteSeriesDataComplete += FpADischargeOFF_WriteSeriesDataComplete;
            FpBDischargeON = new DeviceService.FatekProtocol();
            FpBDischargeON.WriteSeriesDataComplete += FpBDischargeON_WriteSeriesDataComplete;
            FpBDischargeOFF = new DeviceService.FatekProtocol();
            FpBDischargeOFF.WriteSeriesDataComplete += FpBDischargeOFF_WriteSeriesDataComplete;

            // On/off write objects for discharge ready and for discharge B ready.
            FpDischargeReadyON = new DeviceService.FatekProtocol();
            FpDischargeReadyON.WriteSeriesDataComplete += FpDischargeReadyON_WriteSeriesDataComplete;
            FpDischargeReadyOFF = new DeviceService.FatekProtocol();
            FpDischargeReadyOFF.WriteSeriesDataComplete += FpDischargeReadyOFF_WriteSeriesDataComplete;
            FpDischargeBReadyON = new DeviceService.FatekProtocol();
            FpDischargeBReadyON.WriteSeriesDataComplete += FpDischargeBReadyON_WriteSeriesDataComplete;
            FpDischargeBReadyOFF = new DeviceService.FatekProtocol();
            FpDischargeBReadyOFF.WriteSeriesDataComplete += FpDischargeBReadyOFF_WriteSeriesDataComplete;

            // Built with the same group-plus-MasterNotify pattern, using the "DischargeComplete"
            // group; the group may be null if no group has that name.
            DischargeCompleteGroup = deviceService.listGroups.Where(g => g.Name == "DischargeComplete").FirstOrDefault();
            MNDischargeComplete = new MasterNotify(DischargeCompleteGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MNDischargeComplete.DeviceActionComplete += MNDischargeComplete_DeviceActionComplete;

            // Uses the "RemoteDischargeComplete" group, with the same null caveat as the groups
            // above.
            RemoteDischargeCompleteGroup = deviceService.listGroups.Where(g => g.Name == "RemoteDischargeComplete").FirstOrDefault();
            MNRemoteDischargeComplete = new MasterNotify(RemoteDischargeCompleteGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MNRemoteDischargeComplete.DeviceActionComplete += MNRemoteDischargeComplete_DeviceActionComplete;

            // Dispatcher.Invoke runs synchronously, so the button is already disabled, red and
            // labelled by resource "W0514" before polling starts. FindResource throws if that key
            // is missing.
            btnStart.Dispatcher.Invoke(new Action(() =>
            {
                btnStart.Content = System.Windows.Application.Current.FindResource("W0514").ToString();
                btnStart.IsEnabled = false;
                // This resets runningState to Error alongside the red button.
                runningState = RunningState.Error;
                btnStart.Background = new SolidColorBrush(Color.FromRgb(255, 0, 0));
            }));

            // The task runs the six calls one after another in this order, off the constructor's
            // path, so construction does not wait for the PLC. An exception in one call skips the
            // calls after it and stays inside the task.
            Task task = new Task(() =>
            {
                GetRealTimeAlarm();
                GetRealTimeWeighing();
                GetRubberRealTimeWeighing();
                GetRealTimeMeasurement();
                SystemResetOFF();
                TestPLCState();
            });
            // Start schedules the task immediately; nothing here keeps or awaits it.
            task.Start();

            // Data collection is optional: if no service is named "DataCollection01", masterDc is
            // never created.
            if (DataCollectiondeviceService != null)
            {
                masterDc = new MasterDataCollection(DataCollectiondeviceService);
                masterDc.DataCollectionComplete += masterDc_DataCollectionComplete;
            }

            // Runs on the constructor's thread after the background task has started, so it may
            // overlap with the polling calls.
            GetMaterialStock();
        }
    }
}
