/*
 * Polls one PLC for the run/stop state of three machines and checks whether a second PLC answers a
 * loopback, writing each result to the database as a machine-state record. The constructor picks
 * two device services from the loaded device configuration, creates one FatekProtocol client per
 * check and wires its completion event, then starts two endless background loops. Replies arrive
 * in the event handlers, which turn the first returned value into a DataCollectionModel tagged
 * with the line ID and a machine type. Every database write goes through RealTimeDataCollection,
 * which runs each update on its own BackgroundWorker. The connection loop and its reply handler
 * share the isState flag.
 */
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common.SystemClass;
using Common;
using DeviceService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// StationState.xaml 的交互逻辑
    /// </summary>
    public partial class StationState : UserControl
    {
        #region 全局变量声明
        /// <summary>
        /// 上料机
        /// </summary>
        private DeviceService.FatekProtocol FpmixerRealTimeValue;
        /// <summary>
        /// 排料机
        /// </summary>
        private DeviceService.FatekProtocol FpmixingRealTimeValue;
        /// <summary>
        /// 冷水机
        /// </summary>
        private DeviceService.FatekProtocol FpCoolingRealTimeValue;
        /// <summary>
        /// PLC状态
        /// </summary>
        private DeviceService.FatekProtocol FpPackingConnectionStatus;

        /// <summary>
        /// Device service named DataCollection01, which supplies the address, port, station number
        /// and device groups for the three run/stop reads; FirstOrDefault leaves it null if no
        /// service has that name.
        /// </summary>
        private AutoWeighingSystem.Business.Common.SystemClass.DeviceService deviceService;
        /// <summary>
        /// Device service named DSPackingScale; only its address, port and station number are used,
        /// as the target of the connection loopback.
        /// </summary>
        private AutoWeighingSystem.Business.Common.SystemClass.DeviceService packingdeviceService;
        /// <summary>
        /// Shared by every background write; each machine-state update goes through its
        /// UpdateMachineState.
        /// </summary>
        private B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();

        #endregion

        /// <summary>
        /// Both device services must be resolved and all four handlers attached before the two
        /// loops start, because the loops use the services and results are reported only through
        /// those events.
        /// </summary>
        public StationState()
        {
            InitializeComponent();
            deviceService = LoadDeviceXml.listDeviceServices.Where(N => N.Name == "DataCollection01").FirstOrDefault();
            packingdeviceService = LoadDeviceXml.listDeviceServices.Where(N => N.Name == "DSPackingScale").FirstOrDefault();

            FpmixerRealTimeValue = new DeviceService.FatekProtocol();
            FpmixerRealTimeValue.ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpmixerRealTimeValue_ReadSeriesDataComplete);

            FpmixingRealTimeValue = new DeviceService.FatekProtocol();
            FpmixingRealTimeValue.ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpmixingRealTimeValue_ReadSeriesDataComplete);

            FpCoolingRealTimeValue = new DeviceService.FatekProtocol();
            FpCoolingRealTimeValue.ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpCoolingRealTimeValue_ReadSeriesDataComplete);

            FpPackingConnectionStatus = new DeviceService.FatekProtocol();
            FpPackingConnectionStatus.LoopBackComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpPackingConnectionStatus_LoopBackComplete);
            mixerRealTimeValue();
            TestPLCState();
        }

        #region 机台运行状态

        /// <summary>
        /// 获取设备运行状态的值
        /// </summary>
        private void mixerRealTimeValue()
        {
            try
            {
                // The three RunStop devices are looked up once, before polling starts; if the
                // service or a group is missing, the lookup throws, the catch below logs it and no
                // polling task is started.
                Device mixerRealTimeDevice = deviceService.listGroups.Where(g => g.Name == "MixerCollection").FirstOrDefault().listDevices.Where(t => t.Title == "RunStop").FirstOrDefault();
                Device mixingRealTimeDevice = deviceService.listGroups.Where(g => g.Name == "MixingCollection").FirstOrDefault().listDevices.Where(t => t.Title == "RunStop").FirstOrDefault();
                Device coolingRealTimeDevice = deviceService.listGroups.Where(g => g.Name == "CoolingCollection").FirstOrDefault().listDevices.Where(t => t.Title == "RunStop").FirstOrDefault();
                Task pLCReadTimeQuery  = new Task(() =>
                {
                    // Each pass asks for one register at each of the three RunStop addresses on
                    // the same PLC, then waits 10 s; the values come back through the three
                    // ReadSeriesDataComplete handlers, not from these calls.
                    while (true)
                    {
                        //读取上料机
                        FpmixerRealTimeValue.ReadSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.RD, mixerRealTimeDevice.IO_Address, 1);
                        //读取排料机
                        FpmixingRealTimeValue.ReadSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.RD, mixingRealTimeDevice.IO_Address, 1);
                        //读取冷水机
                        FpCoolingRealTimeValue.ReadSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.RD, coolingRealTimeDevice.IO_Address, 1);
                        System.Threading.Thread.Sleep(10000);
                    }
                });
                pLCReadTimeQuery.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MainFrom);
            }
        }
        /// <summary>
        /// 上料机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        void FpmixerRealTimeValue_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // An empty reply is ignored, so nothing is written for that read; if the reply has
                // several keys, only the value of the first key is stored.
                if (pointValue.Count > 0)
                {
                    DataCollectionModel dataCollectionModel = new DataCollectionModel();
                    dataCollectionModel.AttributeValue = pointValue[pointValue.Keys.FirstOrDefault()];
                    dataCollectionModel.LineID = SystemSetting.MachineID;
                    dataCollectionModel.MachineType = (byte)MachineType.Blend;
                    RealTimeDataCollection(dataCollectionModel);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MainFrom);
            }
        }
        /// <summary>
        /// 排料机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        void FpmixingRealTimeValue_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Same handling as the handler above, except that the record is tagged
                // MachineType.Finish.
                if (pointValue.Count > 0)
                {
                    DataCollectionModel dataCollectionModel = new DataCollectionModel();
                    dataCollectionModel.AttributeValue = pointValue[pointValue.Keys.FirstOrDefault()];
                    dataCollectionModel.LineID = SystemSetting.MachineID;
                    dataCollectionModel.MachineType = (byte)MachineType.Finish;
                    RealTimeDataCollection(dataCollectionModel);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MainFrom);
            }
        }
        /// <summary>
        /// 冷水机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        void FpCoolingRealTimeValue_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Same handling again, with the record tagged MachineType.Cooling.
                if (pointValue.Count > 0)
                {
                    DataCollectionModel dataCollectionParkModel = new DataCollectionModel();
                    dataCollectionParkModel.AttributeValue = pointValue[pointValue.Keys.FirstOrDefault()];
                    dataCollectionParkModel.LineID = SystemSetting.MachineID;
                    dataCollectionParkModel.MachineType = (byte)MachineType.Cooling;
                    RealTimeDataCollection(dataCollectionParkModel);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MainFrom);
            }
        }

        /// <summary>
        /// 机台运行状态保存到数据库
        /// </summary>
        /// <param name="dataCollectionModel"></param>
        void RealTimeDataCollection(DataCollectionModel dataCollectionModel)
        {
            try
            {
                // The update runs on a worker thread, so the calling thread, a polling loop or a
                // protocol event, returns at once; each call creates a new worker, so several
                // writes can run at the same time and their order is not fixed.
                using (var bwProgram = new System.ComponentModel.BackgroundWorker())
                {
                    bwProgram.DoWork += (send, args) =>
                    {
                        try
                        {
                            b_WeighingRecord.UpdateMachineState(dataCollectionModel);
                        }
                        catch (Exception ex)
                        {
                            // Database failures are logged under the DB log type and do not reach
                            // the caller.
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.DB);
                        }
                    };
                    bwProgram.RunWorkerCompleted += (send, args) =>
                    {

                        bwProgram.Dispose();
                    };
                    bwProgram.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MainFrom);
            }
        }
        #endregion

       /// <summary>
       /// Set to true by the loopback reply handler and cleared by the connection loop before each
       /// loopback; it is written on the reply thread and read on the loop thread.
       /// </summary>
       bool isState = false;
       /// <summary>
       /// Delay before the next loopback: 0 on the first pass so the check starts at once, then
       /// 10000 ms after each loopback or error.
       /// </summary>
       int sleepTime = 0;

        #region 监听PLC连接状态

        /// <summary>
        /// 线程检查PLC连接状态
        /// </summary>
        void TestPLCState()
        {
            try
            {
                Task temp = new Task(() =>
                {
                    while (true)
                    {
                        try
                        {
                        System.Threading.Thread.Sleep(sleepTime);
                        // Cleared before sending, so that the wait below only ends on a reply that
                        // sets it after this point.
                        isState = false;
                        // The loopback goes to the packingdeviceService address. The reply is
                        // reported through LoopBackComplete.
                        FpPackingConnectionStatus.LoopBack(packingdeviceService.IP, int.Parse(packingdeviceService.Port), packingdeviceService.StationNo, CommandCode.RS, "ABC");
                        sleepTime = 10000;
                        // Checks isState every 100 ms for up to 100 steps, a timeout of about 10
                        // s. Example: a reply that sets isState after 350 ms is seen at i = 4,
                        // after 400 ms of waiting, and the wait ends early.
                        for (int i = 0; i * 100 < 10000; i++)
                        {
                            if (isState == true)
                            {
                                break;
                            }
                            System.Threading.Thread.Sleep(100);
                        }

                        // Only a timeout is written here, as "0"; a reply is written by the
                        // LoopBackComplete handler, and a reply that comes after the timeout still
                        // writes "1" there.
                        if (isState == false)
                        {
                            isPLCStateChange(false);
                        }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.MainFrom);
                            // If the first loopback throws, sleepTime is still 0; setting it here
                            // keeps the retry loop from running again without any delay.
                            sleepTime = 10000;
                        }
                    }
                });
                temp.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MainFrom);
            }
        }

        /// <summary>
        /// PLC连接状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        void FpPackingConnectionStatus_LoopBackComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Any non-empty reply counts as connected: it ends the wait in TestPLCState and
                // stores "1" at once, so a responsive PLC gives one "1" record per round.
                if (pointValue.Count > 0)
                {
                    isState = true;
                    isPLCStateChange(true);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MainFrom);
            }
        }

        /// <summary>
        /// 保存状态到数据库
        /// </summary>
        /// <param name="isConnection"></param>
        void isPLCStateChange(bool isConnection)
        {
            try
            {
                DataCollectionModel dataCollectionModel = new DataCollectionModel();

                // Connection state is stored as text, "1" for a reply and "0" for a timeout, under
                // MachineType.PLCState and the current line ID.
                dataCollectionModel.AttributeValue = isConnection ? "1" : "0";
                dataCollectionModel.LineID = SystemSetting.MachineID;
                dataCollectionModel.MachineType = (byte)MachineType.PLCState;
                RealTimeDataCollection(dataCollectionModel);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MainFrom);
            }
        }
        #endregion

    }
}
