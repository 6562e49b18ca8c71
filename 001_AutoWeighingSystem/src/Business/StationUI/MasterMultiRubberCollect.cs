/*
 * Collects process data for a rubber line that moves each batch through three stations (mixer,
 * mixing and cooling) and writes the data through B_WeighingRecord. Batch changes arrive as
 * ProcessMixerChange, ProcessMixingChange and ProcessCoolingChange. Each one records the work
 * order and batch for its stage and sets a shared run flag in
 * SystemClass.RealTimeValue.processNotify. The mixer and mixing changes first push an unfinished
 * earlier batch on to the next stage. Three endless polling tasks read their PLC device groups
 * while their flag is set, and each read becomes DataCollectionModel rows tagged MachineType 1, 2
 * or 3. ON_ChildConstructors builds every reader and timer, so it must run before any of this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Threading;
using System.Windows;
using AutoWeighingSystem.Business.Common;
using DeviceService.Device;
using DeviceService.Handshake;
using AutoScale.Model.AWS;
using AutoScale.BLL.AWS;
using Common;
using DeviceService;
using AutoWeighingSystem.Business.Common.GroupDevice;
using System.ComponentModel;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.CustomData;
using System.Collections;
using System.Threading.Tasks;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// Adds data collection to MasterMultiRubber by overriding its batch-change, countdown and
    /// PLC-state hooks; each override calls its base method first.
    /// </summary>
    public class MasterMultiRubberCollect : MasterMultiRubber
    {
        static MasterMultiRubberCollect()
        {
            // Makes WPF resolve this control's default style by the CustomTemplate type key rather
            // than by this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MasterMultiRubberCollect), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }

        protected override void ON_ChildConstructors(DeviceService.Device.DeviceService deviceService, List<SectionFormula> listRubberSectionFormulaModels)
        {
            // The base setup runs first; the code after it replaces the passed deviceService with
            // the one named by StationName.
            base.ON_ChildConstructors(deviceService, listRubberSectionFormulaModels);

            StationName = "DataCollection01";
            // The parameter is overwritten: the readers below use the device service found in the
            // loaded device XML list by StationName, not the one the caller passed. FirstOrDefault
            // returns null if no service has that name, and the next lines would then throw
            // NullReferenceException, which nothing in this method catches.
            deviceService = SystemClass.LoadDeviceXml.listDeviceServices_1.Where(N => N.Name == StationName).FirstOrDefault();
            this.deviceService = deviceService;

            #region ■■■■□□ Monitor02 : 排料到位 ■■■■□□
            // Precondition: the MixerCollection group must exist, or this throws; a missing
            // DischargeOk device leaves DischargeDevice null for the monitor built below.
            DischargeDevice = deviceService.listGroups.Where(g => g.Name == "MixerCollection").FirstOrDefault().listDevices.Where(d => d.Title == "DischargeOk").FirstOrDefault();
            // Monitor on the PLC discharge point; its completion event ends the mixer stage
            // through MDDischargeDevice_DeviceActionComplete.
            MDDischargeDevice = new PLCMonitorDevice(DischargeDevice, deviceService.IP, deviceService.Port, deviceService.StationNo, "1");
            MDDischargeDevice.DeviceActionComplete += new PLCMonitorDevice.DeviceActionEventArgs(MDDischargeDevice_DeviceActionComplete);

            // Fallback for a missing discharge signal: ProcessCountdown starts it, and 240000 ms
            // (4 minutes) later timersTimer_Elapsed ends the mixer stage as if discharge had
            // happened.
            timersTimer = new System.Timers.Timer();
            timersTimer.Enabled = false;
            timersTimer.Interval = 240000;
            timersTimer.Elapsed += new ElapsedEventHandler(timersTimer_Elapsed);

            mixingTimer = new System.Timers.Timer();
            mixingTimer.Enabled = false;
            // Settings are in seconds, hence the factor 1000; a MixingCollectionTime of 120 gives
            // 120000 ms, after which mixingTimer_Elapsed stops the polling of mixing data.
            mixingTimer.Interval = SystemClass.SystemSetting.MixingCollectionTime * 1000;
            mixingTimer.Elapsed += new ElapsedEventHandler(mixingTimer_Elapsed);

            mixingSliceTimer = new System.Timers.Timer();
            mixingSliceTimer.Enabled = false;
            // When the slice time is shorter than the collection time, it is used as is; otherwise
            // one collection interval is taken off. Example: slice 60 and collection 120 give
            // 60000 ms; slice 150, collection 120 and interval 5 give 145000 ms. The result must
            // stay above zero, because System.Timers.Timer rejects a non-positive Interval with
            // ArgumentException.
            mixingSliceTimer.Interval = SystemClass.SystemSetting.MixingSliceTime < SystemClass.SystemSetting.MixingCollectionTime ? SystemClass.SystemSetting.MixingSliceTime * 1000 : (SystemClass.SystemSetting.MixingSliceTime - SystemClass.SystemSetting.DataCollectionIntervalTime) * 1000;
            mixingSliceTimer.Elapsed += new ElapsedEventHandler(mixingSliceTimer_Elapsed);

            coolongTimer = new System.Timers.Timer();
            coolongTimer.Enabled = false;
            // Length of the cooling collection window, in seconds; when it ends,
            // coolongTimer_Elapsed clears the cooling run flag.
            coolongTimer.Interval = SystemClass.SystemSetting.ColdCollectionTime * 1000;
            coolongTimer.Elapsed += new ElapsedEventHandler(coolongTimer_Elapsed);

            #endregion

            // Each device of the group becomes a MoreDeviceValue that carries its address, data
            // type, length, step and decimal digits, marked not complete; the three blocks differ
            // only in group name and target reader.
            List<MoreDeviceValue> mixerMoreDeviceValues = new List<MoreDeviceValue>();
            foreach (DeviceService.Device.Device device in deviceService.listGroups.Where(g => g.Name == "MixerCollection").FirstOrDefault().listDevices)
            {
                MoreDeviceValue mdv = new MoreDeviceValue();
                mdv.DataType = device.DataType;
                mdv.DecimalDigit = device.DecimalDigit;
                mdv.IO_Address = device.IO_Address;
                mdv.IsComplete = false;
                mdv.Length = device.Length;
                mdv.Step = device.Step;
                mdv.Title = device.Title;

                mixerMoreDeviceValues.Add(mdv);
            }

            // One reader per stage, all on the same PLC endpoint; its completion delivers the
            // values read for every device in its list, which mixerReadValueRun polls as
            // MachineType 1.
            mixerReadValue = new AutoWeighingSystem.Business.Common.GroupDevice.MoreDeviceRead(mixerMoreDeviceValues, deviceService.IP, deviceService.Port, deviceService.StationNo);
            mixerReadValue.DeviceActionComplete += new AutoWeighingSystem.Business.Common.GroupDevice.MoreDeviceRead.DeviceActionEventArgs(mixerReadValue_DeviceActionComplete);

            List<MoreDeviceValue> mixingMoreDeviceValues = new List<MoreDeviceValue>();
            foreach (DeviceService.Device.Device device in deviceService.listGroups.Where(g => g.Name == "MixingCollection").FirstOrDefault().listDevices)
            {
                MoreDeviceValue mdv = new MoreDeviceValue();
                mdv.DataType = device.DataType;
                mdv.DecimalDigit = device.DecimalDigit;
                mdv.IO_Address = device.IO_Address;
                mdv.IsComplete = false;
                mdv.Length = device.Length;
                mdv.Step = device.Step;
                mdv.Title = device.Title;

                mixingMoreDeviceValues.Add(mdv);
            }

            // Mixing stage reader, polled by mixingReadValueRun; its results are tagged
            // MachineType 2.
            mixingReadValue = new AutoWeighingSystem.Business.Common.GroupDevice.MoreDeviceRead(mixingMoreDeviceValues, deviceService.IP, deviceService.Port, deviceService.StationNo);
            mixingReadValue.DeviceActionComplete += new AutoWeighingSystem.Business.Common.GroupDevice.MoreDeviceRead.DeviceActionEventArgs(mixingReadValue_DeviceActionComplete);

            List<MoreDeviceValue> coldMoreDeviceValues = new List<MoreDeviceValue>();
            foreach (DeviceService.Device.Device device in deviceService.listGroups.Where(g => g.Name == "CoolingCollection").FirstOrDefault().listDevices)
            {
                MoreDeviceValue mdv = new MoreDeviceValue();
                mdv.DataType = device.DataType;
                mdv.DecimalDigit = device.DecimalDigit;
                mdv.IO_Address = device.IO_Address;
                mdv.IsComplete = false;
                mdv.Length = device.Length;
                mdv.Step = device.Step;
                mdv.Title = device.Title;

                coldMoreDeviceValues.Add(mdv);
            }

            // Cooling stage reader, polled by coldReadValueRun; its results are tagged MachineType
            // 3.
            coldReadValue = new AutoWeighingSystem.Business.Common.GroupDevice.MoreDeviceRead(coldMoreDeviceValues, deviceService.IP, deviceService.Port, deviceService.StationNo);
            coldReadValue.DeviceActionComplete += new AutoWeighingSystem.Business.Common.GroupDevice.MoreDeviceRead.DeviceActionEventArgs(coldReadValue_DeviceActionComplete);

            // The discharge temperature point: its IO_Address and Length drive the read in
            // GetRubberTemperature, and its DecimalDigit drives the scaling of the result.
            tDevice = deviceService.listGroups.Where(g => g.Name == "MixerCollection").FirstOrDefault().listDevices.Where(d => d.Title == "Temperature").FirstOrDefault();

            // Separate protocol instance for the temperature read; its ReadSeriesDataComplete
            // event delivers address/value pairs to fpRubberTemperature_ReadSeriesDataComplete.
            fpRubberTemperature = new FatekProtocol();
            ((FatekProtocolYH)fpRubberTemperature).ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpRubberTemperature_ReadSeriesDataComplete);

        }
        //密炼机字段
        private string StationName = "";
        //核心控制
        private DeviceService.Device.Device DischargeDevice;

        //核心监视器
        private PLCMonitorDevice MDDischargeDevice;

        /// <summary>
        /// Data access used for every write: collected values, live updates, machine state and
        /// discharge temperature.
        /// </summary>
        private B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();

        /// <summary>
        /// Current work order and batch per stage. Rows take these values when their worker runs,
        /// so a batch change between a read and its completion tags the rows with the new batch.
        /// </summary>
        private ProcessParameters mixerParameters = new ProcessParameters();
        private ProcessParameters mixingParameters = new ProcessParameters();
        private ProcessParameters coolingParameters = new ProcessParameters();

        private MoreDeviceRead mixerReadValue;
        private MoreDeviceRead mixingReadValue;
        private MoreDeviceRead coldReadValue;
        private DeviceService.FatekProtocol fpTemperature;
        private DeviceService.FatekProtocol fpRubberTemperature;
        private DeviceService.Device.DeviceService deviceService;

        private Device tDevice;

        /// <summary>
        /// timersTimer is the mixer discharge fallback, mixingTimer and mixingSliceTimer bound the
        /// mixing stage, and coolongTimer bounds the cooling stage.
        /// </summary>
        private System.Timers.Timer timersTimer;
        private System.Timers.Timer mixingTimer;
        private System.Timers.Timer mixingSliceTimer;
        private System.Timers.Timer coolongTimer;

        #region 自动排料操作
        /// <summary>
        /// Each log message is built into a fresh list and passed to Log.WriteReadmeLog.
        /// </summary>
        private ArrayList arrLog;

        /// <summary>
        /// 排料到位操作
        ///     开始监视PLC核心
        /// </summary>
        public void DischargeOkRun()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("开始获取排料到位信号");

                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLCMIXER, "Mixer");

                // If the monitor was never built, no discharge signal is awaited.
                if (MDDischargeDevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("开始执行获取排料到位信号");

                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLCMIXER, "Mixer");

                    // Starts watching the discharge point; the signal comes back through
                    // MDDischargeDevice_DeviceActionComplete.
                    MDDischargeDevice.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        /// <summary>
        /// 排料ok事件
        /// </summary>
        private void MDDischargeDevice_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("排料到位信号ON");

                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLCMIXER, "Mixer");

                // Clearing the flag stops mixerReadValueRun's loop from reading further mixer
                // values for this batch.
                SystemClass.RealTimeValue.processNotify.isSectionProcesRun = false;

                // Hands the batch that just discharged to the mixing stage; this must run while
                // mixerParameters still hold it, before ProcessMixerChange records the next batch.
                ProcessMixingChange(mixerParameters.WorkOrderNo, mixerParameters.Batch);

                // The discharge signal has arrived, so the 240-second fallback in
                // timersTimer_Elapsed is no longer wanted.
                timersTimer.Close();
                timersTimer.Stop();

                // Temperature is read only on the signal path; the timer fallback skips it.
                GetRubberTemperature();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }
        /// <summary>
        /// Starts a background loop that never ends: every DataCollectionIntervalTime seconds it
        /// reads the mixer group while isSectionProcesRun is set. Each call starts another such
        /// loop.
        /// </summary>
        public void mixerReadValueRun()
        {
            try
            {
                Action action =
                    () =>
                    {
                        while (true)
                        {
                            if (SystemClass.RealTimeValue.processNotify.isSectionProcesRun)
                            {
                                mixerReadValue.Dispose();
                                mixerReadValue.GetMoreDeviceValue();
                            }

                            // The loop sleeps even while the flag is clear, so a newly set flag is
                            // noticed within one interval.
                            System.Threading.Thread.Sleep(SystemClass.SystemSetting.DataCollectionIntervalTime * 1000);
                        }
                    };

                Task task = new Task(action);
                //开启任务
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }
        /// <summary>
        /// Runs for each completed mixer read; the rows are built and handed on in a
        /// BackgroundWorker, so the reader's callback returns at once.
        /// </summary>
        private void mixerReadValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                // Leaving the using block disposes the worker right after RunWorkerAsync; the
                // queued DoWork still runs, because disposing a BackgroundWorker does not cancel
                // its work.
                using (BackgroundWorker bgWorkComplete = new BackgroundWorker())
                {
                    bgWorkComplete.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("密炼机");

                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SYSTEM);

                        List<DataCollectionModel> listDataCollectionModels = new List<DataCollectionModel>();
                        // A null result produces an empty list, which DataCollectionComplete
                        // ignores.
                        if (moreDeviceValue != null)
                        {
                            foreach (MoreDeviceValue mdv in moreDeviceValue)
                            {
                                // One row per device: Title goes to AttributeID, the address goes
                                // to AttributeName, and the elements of Value are joined with no
                                // separator into AttributeValue.
                                listDataCollectionModels.Add(new DataCollectionModel()
                                {
                                    WorkOrderNo = mixerParameters.WorkOrderNo,
                                    Batch = mixerParameters.Batch,
                                    LineID = SystemClass.SystemSetting.MachineID,
                                    MachineType = 1,
                                    AttributeID = mdv.Title,
                                    AttributeName = mdv.IO_Address,
                                    AttributeValue = String.Join("", mdv.Value)
                                });
                            }
                        }

                        DataCollectionComplete(listDataCollectionModels);

                        // This sleep comes after the rows are handed on, so it only delays this
                        // worker's completion.
                        System.Threading.Thread.Sleep(SystemClass.SystemSetting.DataCollectionIntervalTime * 1000);
                    };

                    bgWorkComplete.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        bgWorkComplete.Dispose();
                    };

                    bgWorkComplete.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        #endregion

        #region 新建混炼配方操作
        /// <summary>
        /// 监视器操作
        /// </summary>
        private void mixingResetRun()
        {
            try
            {
                // A call while a timer is already running does not restart its countdown.
                if (!mixingTimer.Enabled)
                {
                    mixingTimer.Close();
                    mixingTimer.Stop();
                    mixingTimer.Start();
                }

                if (!mixingSliceTimer.Enabled)
                {
                    mixingSliceTimer.Close();
                    mixingSliceTimer.Stop();
                    mixingSliceTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        /// <summary>
        /// End of the mixing collection window: mixingReadValueRun's loop stops reading once this
        /// flag is false.
        /// </summary>
        private void mixingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                SystemClass.RealTimeValue.processNotify.isSectionMixingProcesRun = false;

                mixingTimer.Close();
                mixingTimer.Stop();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        /// <summary>
        /// End of the slice window: the batch held in mixingParameters moves on to cooling. This
        /// handler does not stop its timer, so with System.Timers.Timer's default AutoReset it
        /// fires again after each further interval.
        /// </summary>
        private void mixingSliceTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The flag is cleared before the hand-off, so a following ProcessMixingChange does
                // not push the same batch to cooling a second time.
                SystemClass.RealTimeValue.processNotify.isSectionMixingSliceProcesRun = false;

                ProcessCoolingChange(mixingParameters.WorkOrderNo, mixingParameters.Batch);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        /// <summary>
        /// Same endless polling pattern as mixerReadValueRun, gated by isSectionMixingProcesRun.
        /// </summary>
        public void mixingReadValueRun()
        {
            try
            {
                Action action =
                    () =>
                    {
                        while (true)
                        {
                            if (SystemClass.RealTimeValue.processNotify.isSectionMixingProcesRun)
                            {
                                mixingReadValue.Dispose();
                                mixingReadValue.GetMoreDeviceValue();
                            }

                            System.Threading.Thread.Sleep(SystemClass.SystemSetting.DataCollectionIntervalTime * 1000);
                        }
                    };

                Task task = new Task(action);
                //开启任务
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }
        /// <summary>
        /// Builds MachineType 2 rows with the mixing stage's work order and batch; unlike the mixer
        /// and cooling handlers, it logs nothing and catches its own errors inside the worker.
        /// </summary>
        private void mixingReadValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                using (BackgroundWorker bgWorkComplete = new BackgroundWorker())
                {
                    bgWorkComplete.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            List<DataCollectionModel> listDataCollectionModels = new List<DataCollectionModel>();
                            if (moreDeviceValue != null)
                            {
                                foreach (MoreDeviceValue mdv in moreDeviceValue)
                                {
                                    listDataCollectionModels.Add(new DataCollectionModel()
                                    {
                                        WorkOrderNo = mixingParameters.WorkOrderNo,
                                        Batch = mixingParameters.Batch,
                                        LineID = SystemClass.SystemSetting.MachineID,
                                        MachineType = 2,
                                        AttributeID = mdv.Title,
                                        AttributeName = mdv.IO_Address,
                                        AttributeValue = String.Join("", mdv.Value)
                                    });
                                }
                            }

                            DataCollectionComplete(listDataCollectionModels);
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
                        }
                    };

                    bgWorkComplete.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        bgWorkComplete.Dispose();
                    };

                    bgWorkComplete.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }
        #endregion

        #region 新建冷片配方操作
        /// <summary>
        /// End of the cooling collection window; clearing the flag stops coldReadValueRun's loop
        /// from reading further cooling values.
        /// </summary>
        private void coolongTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            SystemClass.RealTimeValue.processNotify.isSectionCoolingProcesRun = false;

            coolongTimer.Close();
            coolongTimer.Stop();
        }

        /// <summary>
        /// Same endless polling pattern as the other two loops, gated by isSectionCoolingProcesRun.
        /// </summary>
        public void coldReadValueRun(ProcessNotify process, bool Restart)
        {
            try
            {
                Action action =
                    () =>
                    {
                        while (true)
                        {
                            if (SystemClass.RealTimeValue.processNotify.isSectionCoolingProcesRun)
                            {
                                coldReadValue.Dispose();
                                coldReadValue.GetMoreDeviceValue();
                            }

                            System.Threading.Thread.Sleep(SystemClass.SystemSetting.DataCollectionIntervalTime * 1000);
                        }
                    };

                Task task = new Task(action);
                //开启任务
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }
        /// <summary>
        /// Builds MachineType 3 rows tagged with coolingParameters, the batch last handed over by
        /// ProcessCoolingChange.
        /// </summary>
        private void coldReadValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                using (BackgroundWorker bgWorkComplete = new BackgroundWorker())
                {
                    bgWorkComplete.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("冷片机");

                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SYSTEM);

                        List<DataCollectionModel> listDataCollectionModels = new List<DataCollectionModel>();
                        if (moreDeviceValue != null)
                        {
                            foreach (MoreDeviceValue mdv in moreDeviceValue)
                            {
                                listDataCollectionModels.Add(new DataCollectionModel()
                                {
                                    WorkOrderNo = coolingParameters.WorkOrderNo,
                                    Batch = coolingParameters.Batch,
                                    LineID = SystemClass.SystemSetting.MachineID,
                                    MachineType = 3,
                                    AttributeID = mdv.Title,
                                    AttributeName = mdv.IO_Address,
                                    AttributeValue = String.Join("", mdv.Value)
                                });
                            }
                        }

                        DataCollectionComplete(listDataCollectionModels);
                    };

                    bgWorkComplete.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        bgWorkComplete.Dispose();
                    };

                    bgWorkComplete.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }
        #endregion

        #region 卸料温度获取
        /// <summary>
        /// Requests a block read of the temperature point with command R at tDevice's address and
        /// length; the values come back through fpRubberTemperature_ReadSeriesDataComplete.
        /// </summary>
        private void GetRubberTemperature()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("开始获取卸料温度");

                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLCMIXER, "Mixer");

                ((FatekProtocolYH)fpRubberTemperature).ReadSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.R, tDevice.IO_Address, tDevice.Length);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        /// <summary>
        /// Receives address/value pairs from the temperature read and writes one discharge
        /// temperature row for the current mixer batch.
        /// </summary>
        private void fpRubberTemperature_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("卸料温度返回");

                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PLCMIXER, "Mixer");

                // An empty result writes nothing. A null dictionary throws here and is logged by
                // the outer catch, so the later null check never sees null.
                if (pointValue.Count > 0)
                {
                    using (BackgroundWorker bgWorkComplete = new BackgroundWorker())
                    {
                        bgWorkComplete.DoWork += delegate (object send, DoWorkEventArgs args)
                        {
                            try
                            {
                                List<DataCollectionModel> listDataCollectionModels = new List<DataCollectionModel>();

                                // Stays 0 when no key equals tDevice.IO_Address, and a row with 0
                                // is still written.
                                decimal dbDischargeTemperature = 0;
                                if (pointValue != null)
                                {
                                    foreach (string key in pointValue.Keys)
                                    {
                                        if (key == tDevice.IO_Address)
                                        {
                                            // The value of the dictionary's first key is used,
                                            // whichever key matched. It passes through
                                            // Convert16To10 and is then divided by 1 followed by
                                            // DecimalDigit zeros: DecimalDigit 1 gives "10", so
                                            // 1235 becomes 123.5, while DecimalDigit 0 gives "1"
                                            // and leaves the number as is.
                                            dbDischargeTemperature = decimal.Parse(Function.GetIns().Convert16To10(pointValue[pointValue.Keys.FirstOrDefault()]).ToString()) / decimal.Parse("1".PadRight(tDevice.DecimalDigit + 1, '0'));
                                        }
                                    }
                                }
                                // Only work order, batch and temperature are set; the row carries
                                // the mixer batch as it stands when this worker runs.
                                listDataCollectionModels.Add(new DataCollectionModel()
                                {
                                    WorkOrderNo = mixerParameters.WorkOrderNo,
                                    DischargeTemp = dbDischargeTemperature,
                                    Batch = mixerParameters.Batch
                                });

                                b_WeighingRecord.AddRubberTemperature(listDataCollectionModels);
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.DAL);
                            }
                        };

                        bgWorkComplete.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                        {
                            bgWorkComplete.Dispose();
                        };

                        bgWorkComplete.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }
        #endregion

        /// <summary>
        /// Called when a new batch enters the mixer. If the flag is still set, the previous batch
        /// never saw a discharge, so it is pushed to mixing before its work order is overwritten
        /// below.
        /// </summary>
        protected override void ProcessMixerChange(string WorkOrderNo, int Batch)
        {
            try
            {
                base.ProcessMixerChange(WorkOrderNo, Batch);

                if (SystemClass.RealTimeValue.processNotify.isSectionProcesRun)
                {
                    ProcessMixingChange(mixerParameters.WorkOrderNo, mixerParameters.Batch);
                }

                // Disposes the discharge monitor; ProcessCountdown later calls DeviceAction on it
                // again for the new batch.
                MDDischargeDevice.Dispose();
                // Setting the flag lets mixerReadValueRun start reading for the new batch.
                SystemClass.RealTimeValue.processNotify.isSectionProcesRun = true;
                timersTimer.Close();
                timersTimer.Stop();

                // Recorded last, after the earlier batch has been pushed on.
                mixerParameters.WorkOrderNo = WorkOrderNo;
                mixerParameters.Batch = Batch;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        /// <summary>
        /// Called when a batch enters mixing, including from both discharge paths and from
        /// ProcessMixerChange in this class.
        /// </summary>
        protected override void ProcessMixingChange(string WorkOrderNo, int Batch)
        {
            try
            {
                base.ProcessMixingChange(WorkOrderNo, Batch);

                SystemClass.RealTimeValue.processNotify.isSectionMixingProcesRun = true;

                // A slice flag that is still set means the previous mixing batch was not yet
                // handed to cooling; it goes now, while mixingParameters still hold it.
                if (SystemClass.RealTimeValue.processNotify.isSectionMixingSliceProcesRun)
                {
                    ProcessCoolingChange(mixingParameters.WorkOrderNo, mixingParameters.Batch);
                }
                SystemClass.RealTimeValue.processNotify.isSectionMixingSliceProcesRun = true;

                mixingParameters.WorkOrderNo = WorkOrderNo;
                mixingParameters.Batch = Batch;

                // Starts the collection and slice windows only if they are not already running.
                mixingResetRun();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        /// <summary>
        /// Cooling takes the batch, switches on cooling polling and stops then starts the cooling
        /// window on every call, unlike mixing, which starts its windows only when they are idle.
        /// </summary>
        protected override void ProcessCoolingChange(string WorkOrderNo, int Batch)
        {
            try
            {
                base.ProcessCoolingChange(WorkOrderNo, Batch);

                SystemClass.RealTimeValue.processNotify.isSectionCoolingProcesRun = true;

                coolingParameters.WorkOrderNo = WorkOrderNo;
                coolingParameters.Batch = Batch;

                coolongTimer.Close();
                coolongTimer.Stop();

                coolongTimer.Start();

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        /// <summary>
        /// Fallback when no discharge signal arrives within 240 s of ProcessCountdown. It makes the
        /// same hand-off to mixing as the signal path, but also disposes the monitor and reads no
        /// temperature.
        /// </summary>
        private void timersTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                MDDischargeDevice.Dispose();
                SystemClass.RealTimeValue.processNotify.isSectionProcesRun = false;

                ProcessMixingChange(mixerParameters.WorkOrderNo, mixerParameters.Batch);

                timersTimer.Close();
                timersTimer.Stop();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }
        /// <summary>
        /// Countdown for a mixer batch: starts waiting for the discharge signal and arms the
        /// 240-second fallback; whichever comes first ends the mixer stage and stops the timer.
        /// </summary>
        protected override void ProcessCountdown(string WorkOrderNo, int Batch)
        {
            base.ProcessCountdown(WorkOrderNo, Batch);

            try
            {
                DischargeOkRun();

                // A fallback that is already armed is not restarted, so its 240 s count from the
                // countdown that armed it.
                if (!timersTimer.Enabled)
                {
                    timersTimer.Close();
                    timersTimer.Stop();

                    timersTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        #region 数据采集
        /// <summary>
        /// Rows from every stage pass through here, and an empty list writes nothing. The live
        /// update and the stored insert run on separate workers, so no order is kept between them.
        /// </summary>
        private void DataCollectionComplete(List<DataCollectionModel> listDataCollectionModels)
        {
            try
            {
                if (listDataCollectionModels.Count > 0)
                {
                    using (BackgroundWorker bgWorkComplete = new BackgroundWorker())
                    {
                        bgWorkComplete.DoWork += delegate (object send, DoWorkEventArgs args)
                        {
                            try
                            {
                                // Starts its own worker for UpdateDataCollection and returns at
                                // once; AddDataCollection then runs here.
                                RealTimeDataCollection(listDataCollectionModels);

                                b_WeighingRecord.AddDataCollection(listDataCollectionModels);
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.DAL);
                            }
                        };

                        bgWorkComplete.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                        {
                            bgWorkComplete.Dispose();
                        };

                        bgWorkComplete.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        /// <summary>
        /// Live-value update for the same rows, run on its own worker.
        /// </summary>
        private void RealTimeDataCollection(List<DataCollectionModel> listDataCollectionModels)
        {
            try
            {
                if (listDataCollectionModels.Count > 0)
                {
                    using (BackgroundWorker bgWorkComplete = new BackgroundWorker())
                    {
                        bgWorkComplete.DoWork += delegate (object send, DoWorkEventArgs args)
                        {
                            try
                            {
                                b_WeighingRecord.UpdateDataCollection(listDataCollectionModels);
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.DAL);
                            }
                        };

                        bgWorkComplete.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                        {
                            bgWorkComplete.Dispose();
                        };

                        bgWorkComplete.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        /// <summary>
        /// Machine state update used by ON_PLCRunning and ON_Reset. The model is written once with
        /// its own MachineType, then MachineType is set to 3 and it is written again, so one call
        /// updates two machine types.
        /// </summary>
        private void RealTimeDataCollection(DataCollectionModel dataCollectionModel)
        {
            try
            {
                using (BackgroundWorker bgWorkComplete = new BackgroundWorker())
                {
                    bgWorkComplete.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            b_WeighingRecord.UpdateMachineState(dataCollectionModel);

                            // Mutates the caller's model; the callers here pass a fresh object
                            // each time.
                            dataCollectionModel.MachineType = 3;

                            b_WeighingRecord.UpdateMachineState(dataCollectionModel);
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.DAL);
                        }
                    };

                    bgWorkComplete.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        bgWorkComplete.Dispose();
                    };

                    bgWorkComplete.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        #endregion

        /// <summary>
        /// PLC started: state "1" is written for machine types 1 and 3 through the single-model
        /// overload.
        /// </summary>
        protected override void ON_PLCRunning()
        {
            base.ON_PLCRunning();

            try
            {
                RealTimeDataCollection(new DataCollectionModel()
                {
                    AttributeValue = "1",
                    LineID = SystemClass.SystemSetting.MachineID,
                    MachineType = 1
                });
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }

        /// <summary>
        /// Reset: state "0" is written for machine types 1 and 3, the counterpart of ON_PLCRunning.
        /// </summary>
        protected override void ON_Reset()
        {
            base.ON_Reset();
            try
            {
                RealTimeDataCollection(new DataCollectionModel()
                {
                    AttributeValue = "0",
                    LineID = SystemClass.SystemSetting.MachineID,
                    MachineType = 1
                });
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.BLL);
            }
        }
    }
}
