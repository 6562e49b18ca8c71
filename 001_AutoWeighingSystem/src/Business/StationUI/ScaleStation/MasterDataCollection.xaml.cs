/*
 * Collects production data from a PLC for four sources and hands it out as lists of
 * DataCollectionModel, either through the DataCollectionComplete event or by saving it straight
 * through B_WeighingRecord. Each source runs as a self-renewing chain: a read request is issued,
 * and its completion handler builds records on a BackgroundWorker and sleeps for a configured
 * interval. That worker's RunWorkerCompleted then re-issues the read while a flag is still set.
 * The mixer chain follows RealTimeValue.processNotify.isSectionProcesRun, while the mixing,
 * cooling and temperature chains follow their own flags, which timers counting 100 ms ticks clear.
 * A discharge signal triggers a one-off discharge temperature read that is saved with the batch,
 * and mixing starts cooling collection once its slice time is reached.
 */
using AutoWeighingSystem.Business.Common.Device;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.PropertyUI;
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using DeviceService;
using Common;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.WindowsUI;

namespace AutoWeighingSystem.Business.StationUI.ScaleStation
{
    /// <summary>
    /// MasterDataCollection.xaml 的交互逻辑
    /// </summary>
    public partial class MasterDataCollection
    {
        #region 事件
        /// <summary>
        /// 数据采集
        /// </summary>
        public event DataCollectionEventArgs DataCollectionComplete;

        /// <summary>
        /// Receives one batch of records per completed read; subscribers are invoked on the
        /// BackgroundWorker thread that built the list, not on the thread that started the chain.
        /// </summary>
        public delegate void DataCollectionEventArgs(List<DataCollectionModel> listDataCollectionModels);
        #endregion

        #region 私有字段

        /// <summary>
        /// Device titled DischargeOk from the MixerCollection group, watched by RNDischargeDevice.
        /// </summary>
        Device DischargeDevice;
        /// <summary>
        /// Listener whose DeviceActionComplete marks a discharge; DischargeOkRun starts it and
        /// DischargeOkStop calls its InitLoad.
        /// </summary>
        ReceiveNotify RNDischargeDevice;

        /// <summary>
        /// Multi-address reader for every device of the MixerCollection group, including the
        /// DischargeOk and Temperature entries.
        /// </summary>
        MoreDeviceRead mixerReadValue;
        /// <summary>
        /// Readers for the MixingCollection and CoolingCollection groups; each is reset and read
        /// again once per polling round.
        /// </summary>
        MoreDeviceRead mixingReadValue;
        MoreDeviceRead coldReadValue;

        /// <summary>
        /// Batch and work order of the mixing run; the mixing handler stamps its records from this
        /// instance, so a restart with a new batch relabels later records.
        /// </summary>
        ProcessNotify process = new ProcessNotify();
        /// <summary>
        /// Batch copied at the last reset of the mixing timer; it is passed to coldReadValueRun
        /// when the slice time is reached.
        /// </summary>
        ProcessNotify WaitColdProcess = new ProcessNotify();
        /// <summary>
        /// Batch that cooling records are stamped with, overwritten on every restarted cooling run.
        /// </summary>
        ProcessNotify ColdProcess = new ProcessNotify();

        /// <summary>
        /// Issues the repeated mixing temperature reads; answers arrive in
        /// fpTemperature_ReadSeriesDataComplete.
        /// </summary>
        FatekProtocol fpTemperature;
        /// <summary>
        /// Issues the single read made per discharge; its answer arrives in
        /// fpRubberTemperature_ReadSeriesDataComplete.
        /// </summary>
        FatekProtocol fpRubberTemperature;
        AutoWeighingSystem.Business.Common.SystemClass.DeviceService deviceService;
        B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();
        /// <summary>
        /// Log line buffer replaced before each write; several worker threads assign it, so each
        /// method builds its list and writes it straight away.
        /// </summary>
        ArrayList arrLog;
        /// <summary>
        /// Count of 100 ms ticks since the mixing window was last reset; for example 3000 ticks
        /// equal 300 seconds.
        /// </summary>
        int tMixingTime = 0;
        /// <summary>
        /// True while the mixing window is open; the mixing polling chain renews itself only while
        /// this is set.
        /// </summary>
        Boolean isMixing = false;
        /// <summary>
        /// Set once a mixing polling chain is running, so a call with Restart true does not start a
        /// second chain alongside it; cleared when the chain ends.
        /// </summary>
        Boolean isMixingExecution = false;

        /// <summary>
        /// Tick counter, open flag and running-chain flag for cooling, used the same way as the
        /// three mixing fields above.
        /// </summary>
        int tcoldTime = 0;
        Boolean isCold = false;
        Boolean iscoldExecution = false;

        /// <summary>
        /// One discharge record reused for every discharge: RNDischargeDevice_DeviceActionComplete
        /// fills its identifying fields, and the rubber temperature reply adds DischargeTemp before
        /// saving it.
        /// </summary>
        AutoScale.Model.AWS.DataCollectionModel DataCollectionModelDischargeTemp = new AutoScale.Model.AWS.DataCollectionModel();

        /// <summary>
        /// Batch and work order stamped on mixing temperature records.
        /// </summary>
        ProcessNotify TProcess = new ProcessNotify();
        /// <summary>
        /// Temperature device from MixerCollection; both temperature reads use its address and
        /// length, and its DecimalDigit scales the discharge temperature.
        /// </summary>
        Device tDevice;
        /// <summary>
        /// Tick counter, open flag and running-chain flag for mixing temperature, matching the
        /// mixing and cooling fields.
        /// </summary>
        int tTemperatureTime = 0;
        Boolean isTemperature = false;
        Boolean isTemperatureExecution = false;
        #endregion

        #region 构造
        /// <summary>
        /// Only builds the UI; no readers or listeners are created, so the collection methods need
        /// the other constructor.
        /// </summary>
        public MasterDataCollection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Looks up device groups by name in deviceService and builds one reader per group plus the
        /// two temperature protocols. Lookups use FirstOrDefault, so a missing group or device
        /// makes a later dereference throw; the catch logs it, and any field not yet assigned stays
        /// null.
        /// </summary>
        public MasterDataCollection(AutoWeighingSystem.Business.Common.SystemClass.DeviceService deviceService)
        {
            InitializeComponent();

            try
            {
                this.deviceService = deviceService;

                Group g = deviceService.listGroups.Where(item => item.Name == "MixerCollection").FirstOrDefault();
                DischargeDevice = g.listDevices.Where(item => item.Title == "DischargeOk").FirstOrDefault();
                // Binds the discharge device to the station's IP, port and station number; nothing
                // is read until DischargeOkRun calls DeviceAction.
                RNDischargeDevice = new ReceiveNotify(DischargeDevice,
                    deviceService.IP,
                    deviceService.Port,
                    deviceService.StationNo,
                    "1");
                RNDischargeDevice.DeviceActionComplete += new ReceiveNotify.DeviceActionEventArgs(RNDischargeDevice_DeviceActionComplete);

                // Copies each device's type, address, length, step, decimal digits and title into
                // a MoreDeviceValue with IsComplete false; the mixing and cooling groups repeat
                // the same copy below.
                List<MoreDeviceValue> mixerMoreDeviceValue = new List<MoreDeviceValue>();
                foreach (var item in g.listDevices)
                {
                    MoreDeviceValue m = new MoreDeviceValue();
                    m.DataType = item.DataType;
                    m.DecimalDigit = item.DecimalDigit;
                    m.IO_Address = item.IO_Address;
                    m.IsComplete = false;
                    m.Length = item.Length;
                    m.Step = item.Step;
                    m.Title = item.Title;
                    mixerMoreDeviceValue.Add(m);
                }
                // Port is kept as a string and parsed here, so a non-numeric port throws and is
                // logged by the catch below.
                mixerReadValue = new MoreDeviceRead(mixerMoreDeviceValue, deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo);
                mixerReadValue.DeviceActionComplete += new MoreDeviceRead.DeviceActionEventArgs(mixerReadValue_DeviceActionComplete);

                //混炼设备采集
                g = deviceService.listGroups.Where(item => item.Name == "MixingCollection").FirstOrDefault();
                // Records read from this group are tagged MachineType 2.
                List<MoreDeviceValue> mixingMoreDeviceValue = new List<MoreDeviceValue>();
                foreach (var item in g.listDevices)
                {
                    MoreDeviceValue m = new MoreDeviceValue();
                    m.DataType = item.DataType;
                    m.DecimalDigit = item.DecimalDigit;
                    m.IO_Address = item.IO_Address;
                    m.IsComplete = false;
                    m.Length = item.Length;
                    m.Step = item.Step;
                    m.Title = item.Title;
                    mixingMoreDeviceValue.Add(m);
                }
                mixingReadValue = new MoreDeviceRead(mixingMoreDeviceValue, deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo);
                mixingReadValue.DeviceActionComplete += new MoreDeviceRead.DeviceActionEventArgs(mixingReadValue_DeviceActionComplete);


                //冷片机
                g = deviceService.listGroups.Where(item => item.Name == "CoolingCollection").FirstOrDefault();
                // Records read from this group are tagged MachineType 3.
                List<MoreDeviceValue> coldMoreDeviceValue = new List<MoreDeviceValue>();
                foreach (var item in g.listDevices)
                {
                    MoreDeviceValue m = new MoreDeviceValue();
                    m.DataType = item.DataType;
                    m.DecimalDigit = item.DecimalDigit;
                    m.IO_Address = item.IO_Address;
                    m.IsComplete = false;
                    m.Length = item.Length;
                    m.Step = item.Step;
                    m.Title = item.Title;
                    coldMoreDeviceValue.Add(m);
                }
                coldReadValue = new MoreDeviceRead(coldMoreDeviceValue, deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo);
                coldReadValue.DeviceActionComplete += new MoreDeviceRead.DeviceActionEventArgs(coldReadValue_DeviceActionComplete);

                //炼胶温度
                g = deviceService.listGroups.Where(item => item.Name == "MixerCollection").FirstOrDefault();
                // Looks up MixerCollection again for the Temperature device used by both
                // temperature reads.
                tDevice = g.listDevices.Where(d => d.Title == "Temperature").FirstOrDefault();

                // Two separate protocol instances keep the repeated temperature replies and the
                // per-discharge reply on different handlers.
                fpTemperature = new FatekProtocol();
                fpTemperature.ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpTemperature_ReadSeriesDataComplete);

                fpRubberTemperature = new FatekProtocol();
                fpRubberTemperature.ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpRubberTemperature_ReadSeriesDataComplete);
            }
            catch (Exception ex)
            {
                // Exceptions go to the cache log only; construction still completes with whatever
                // was built before the failure.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }
        #endregion

        #region 卸料到位
        /// <summary>
        /// 排料到位启动
        /// </summary>
        public void DischargeOkRun()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("开始获取排料到位信号");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Info, "Mixer");

                // The worker first calls DischargeOkStop and pauses 1.5 seconds; DeviceAction runs
                // only afterwards, in RunWorkerCompleted, so the restart never overlaps the
                // InitLoad call.
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += (send, args) =>
                    {
                        DischargeOkStop();
                        Thread.Sleep(1500);
                    };
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        // RNDischargeDevice is null when the constructor failed before assigning
                        // it; in that case nothing is started.
                        if (RNDischargeDevice != null)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("开始执行获取排料到位信号");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Info, "Mixer");

                            RNDischargeDevice.DeviceAction(); 
                        }
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }

        /// <summary>
        /// 排料到位
        /// </summary>
        private void RNDischargeDevice_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("排料到位信号ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Info, "Mixer");

                // Identifying fields are set before GetRubberTemperature because the reply handler
                // later saves this same instance after adding DischargeTemp.
                DataCollectionModelDischargeTemp.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
                DataCollectionModelDischargeTemp.Batch = RealTimeValue.processNotify.CurrentBatch;
                DataCollectionModelDischargeTemp.LineID = SystemSetting.MachineID;
                // Discharge and temperature records share MachineType 4; mixer, mixing and cooling
                // records use 1, 2 and 3.
                DataCollectionModelDischargeTemp.MachineType = 4;
                DataCollectionModelDischargeTemp.AttributeID = "DischargeOk";
                DataCollectionModelDischargeTemp.AttributeName = "M1507";
                DataCollectionModelDischargeTemp.AttributeValue = "1";

                // Only sends the read request; saving happens later in
                // fpRubberTemperature_ReadSeriesDataComplete, so the code below does not wait for
                // the temperature.
                GetRubberTemperature();

                //更新工时
                var result = b_WeighingRecord.UpdateManHours(new ManHours()
                {
                    Batch = RealTimeValue.processNotify.CurrentBatch,
                    Corp = RealTimeValue.processNotify.BU_Code,
                    MachineID = SystemSetting.MachineID,
                    WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo
                });
                // The man-hour update result is only logged; the discharge end flag below is set
                // whether it succeeded or not.
                arrLog = new ArrayList();
                arrLog.Add(string.Format("更新工时,Corp:{0}", RealTimeValue.processNotify.BU_Code));
                arrLog.Add(string.Format("更新工时,Batch:{0}", RealTimeValue.processNotify.CurrentBatch));
                arrLog.Add(string.Format("更新工时,MachineID:{0}", SystemSetting.MachineID));
                arrLog.Add(string.Format("更新工时,WorkOrderNo:{0}", RealTimeValue.processNotify.WorkOrderNo));
                arrLog.Add(string.Format("更新工时,是否成功:{0}", result.ToString()));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Info, "Mixer");


                // Set last, after the record and the man hours; an exception above skips it and
                // leaves the flag unset.
                RealTimeValue.processNotify.isDischargeProcessEnd = true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }

        /// <summary>
        /// 排料到位停止采集
        /// </summary>
        public void DischargeOkStop()
        {
            if (RNDischargeDevice != null)
            {
                // DischargeOkRun also calls this method as the first step of every restart.
                RNDischargeDevice.InitLoad();
            }
        }
        #endregion

        #region 密炼机采集
        /// <summary>
        /// 密炼机采集启动
        /// </summary>
        public void mixerReadValueRun()
        {
            try
            {
                // Both the start and every renewal depend on isSectionProcesRun, so clearing that
                // flag ends the mixer chain after the round in progress.
                if (RealTimeValue.processNotify.isSectionProcesRun)
                {
                    // The reader's flag and every value's IsComplete are reset before each read,
                    // so flags from the previous round are not carried over.
                    mixerReadValue.isComplete = false;
                    mixerReadValue.moreDeviceValue.ForEach(ic => ic.IsComplete = false);
                    mixerReadValue.GetMoreDeviceValue();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }

        /// <summary>
        /// 密炼机数据采集
        /// </summary>
        /// <param name="moreDeviceValue"></param>
        private void mixerReadValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                // Records are built and published on a worker so the reader's callback returns at
                // once; the sleep then sets the gap between rounds.
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += (send, args) =>
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("密炼机");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug);

                        // Builds one record per value read, stamped with the live processNotify
                        // batch and work order at the moment the reply is handled; a null list
                        // publishes an empty one.
                        List<DataCollectionModel> datacollectionmodel = new List<DataCollectionModel>();
                        if (moreDeviceValue != null)
                        {
                            foreach (var item in moreDeviceValue)
                            {
                                datacollectionmodel.Add(new DataCollectionModel()
                                {
                                    WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo,
                                    Batch = RealTimeValue.processNotify.CurrentBatch,
                                    LineID = SystemSetting.MachineID,
                                    MachineType = 1,
                                    AttributeID = item.Title,
                                    AttributeName = item.IO_Address,
                                    AttributeValue = string.Join("", item.Value)
                                });
                            }
                        }
                        if (DataCollectionComplete != null)
                        {
                            DataCollectionComplete(datacollectionmodel);
                        }
                        // DataCollectionIntervalTime is in seconds: a value of 5 gives a 5000 ms
                        // gap before the next read.
                        Thread.Sleep(SystemSetting.DataCollectionIntervalTime * 1000);
                    };
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        // Checked again after the sleep, so a section stopped during the gap
                        // issues no further read.
                        if (RealTimeValue.processNotify.isSectionProcesRun)
                        {
                            mixerReadValueRun();
                        }
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }
        #endregion

        #region 混练机采集
        /// <summary>
        /// 混练定时器
        /// </summary>
        void mixingTimer(ProcessNotify process, Boolean isRunAsync)
        {
            try
            {
                // Restarts the window at zero; when called with isRunAsync false, this reset alone
                // extends the window of the loop that is already running.
                tMixingTime = 0;

                // WaitColdProcess takes the batch at each reset, so the cooling run started at the
                // slice point carries the latest batch.
                WaitColdProcess.CurrentBatch = process.CurrentBatch;
                WaitColdProcess.WorkOrderNo = process.WorkOrderNo;
                if (isRunAsync)
                {
                    isMixing = true;
                    using (BackgroundWorker b = new BackgroundWorker())
                    {
                        b.DoWork += (send, args) =>
                        {
                            // The window lasts MixingCollectionTime seconds in 100 ms ticks: 600
                            // seconds ends the loop after 6000 ticks.
                            while (tMixingTime * 100 < SystemSetting.MixingCollectionTime * 1000)
                            {
                                Thread.Sleep(100);
                                tMixingTime++;

                                // The exact match fires once per window at MixingSliceTime
                                // seconds, e.g. 300 seconds at tick 3000; a slice time not below
                                // the collection time never fires. A reset puts the count back to
                                // 0, so the slice point can be reached again.
                                if (tMixingTime * 100 == SystemSetting.MixingSliceTime * 1000)
                                {
                                    coldReadValueRun(WaitColdProcess, true);
                                }
                            }
                        };
                        b.RunWorkerCompleted += (send, args) =>
                        {
                            // Closing the window clears isMixing; the polling chain sees this at
                            // its next renewal and ends.
                            isMixing = false;
                            tMixingTime = 0;
                            b.Dispose();
                        };
                        b.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }

        /// <summary>
        /// 混炼机采集启动
        /// </summary>
        /// <param name="process"></param>
        /// <param name="Restart">串行true，并行false</param>
        public void mixingReadValueRun(ProcessNotify process, Boolean Restart)
        {
            try
            {
                // Restart true marks a new batch; the chain's own renewals call with Restart false
                // and a null process, which skips this block.
                if (Restart)
                {
                    if (isMixing)
                    {
                        // A new batch arrived before the previous one reached its slice point:
                        // cooling is started now for the previous batch still held in
                        // this.process, before those fields are overwritten.
                        if (tMixingTime * 100 < SystemSetting.MixingSliceTime * 1000)
                        {
                            if (this.process != null)
                            {
                                coldReadValueRun(this.process, true);
                            }
                        }
                        // this.process then takes the new batch, and the running timer is only
                        // reset, not started a second time.
                        this.process.WorkOrderNo = process.WorkOrderNo;
                        this.process.CurrentBatch = process.CurrentBatch;
                        isMixing = true;
                        mixingTimer(this.process, false);
                    }
                    else
                    {
                        // No window is open: record the batch and start the timer worker.
                        this.process.WorkOrderNo = process.WorkOrderNo;
                        this.process.CurrentBatch = process.CurrentBatch;
                        isMixing = true;
                        mixingTimer(this.process, true);
                    }

                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("当前执行的批次是：{0}", this.process.CurrentBatch));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug, "Mixing");
                }

                if (isMixing)
                {
                    if (Restart)
                    {
                        // With Restart true a read starts only if no chain is running; otherwise
                        // the running chain continues and picks up the new batch from
                        // this.process.
                        if (!isMixingExecution)
                        {
                            isMixingExecution = true;
                            mixingReadValue.isComplete = false;
                            mixingReadValue.moreDeviceValue.ForEach(ic => ic.IsComplete = false);
                            mixingReadValue.GetMoreDeviceValue();
                        }
                    }
                    else
                    {
                        // Renewal path from the completion handler: there is no guard, because
                        // this call is the running chain itself.
                        isMixingExecution = true;
                        mixingReadValue.isComplete = false;
                        mixingReadValue.moreDeviceValue.ForEach(ic => ic.IsComplete = false);
                        mixingReadValue.GetMoreDeviceValue();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }

        /// <summary>
        /// 混练机数据采集
        /// </summary>
        /// <param name="moreDeviceValue"></param>
        private void mixingReadValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += (send, args) =>
                    {
                        try
                        {
                            // process here is the field, read at publish time; a null field gives
                            // an empty work order and batch 0.
                            List<DataCollectionModel> datacollectionmodel = new List<DataCollectionModel>();

                            if (moreDeviceValue != null)
                            {
                                foreach (var item in moreDeviceValue)
                                {
                                    datacollectionmodel.Add(new DataCollectionModel()
                                    {
                                        WorkOrderNo = process == null ? "" : process.WorkOrderNo,
                                        Batch = process == null ? 0 : process.CurrentBatch,
                                        LineID = SystemSetting.MachineID,
                                        MachineType = 2,
                                        AttributeID = item.Title,
                                        AttributeName = item.IO_Address,
                                        AttributeValue = string.Join("", item.Value)
                                    });
                                }
                            }
                            if (DataCollectionComplete != null)
                            {
                                DataCollectionComplete(datacollectionmodel);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
                        }
                        // The sleep sits outside the try, so a failed publish still waits a full
                        // interval before the next read.
                        Thread.Sleep(SystemSetting.DataCollectionIntervalTime * 1000);
                    };
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        // While the window is open the chain renews itself; once the timer has
                        // cleared isMixing, the execution flag is released so the next Restart can
                        // start a new chain.
                        if (isMixing)
                        {
                            mixingReadValueRun(null, false);
                        }
                        else
                        {
                            isMixingExecution = false;
                        }
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }
        #endregion

        #region 冷片机采集
        /// <summary>
        /// 冷片定时器
        /// </summary>
        void coldTimer()
        {
            try
            {
                // Resets the count and raises isCold itself, so it also works when called
                // directly.
                tcoldTime = 0;
                isCold = true;
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += (send, args) =>
                    {
                        // The window lasts ColdCollectionTime seconds: 120 seconds equals 1200
                        // ticks of 100 ms.
                        while (tcoldTime * 100 < SystemSetting.ColdCollectionTime * 1000)
                        {
                            Thread.Sleep(100);
                            tcoldTime++;
                        };
                    };
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        // Clearing isCold ends the cooling chain at its next renewal.
                        isCold = false;
                        tcoldTime = 0;
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }

        /// <summary>
        /// 冷片采集启动
        /// </summary>        
        /// <param name="process"></param>
        /// <param name="Restart">串行true，并行false</param>
        public void coldReadValueRun(ProcessNotify process, Boolean Restart)
        {
            try
            {
                if (Restart)
                {
                    // Resetting the count extends an open cooling window instead of starting a
                    // second timer: with a 120 second window restarted at tick 800, the loop runs
                    // 1200 more ticks.
                    tcoldTime = 0;
                    // The timer worker is started only when no window is open.
                    if (!isCold)
                    {
                        isCold = true;
                        coldTimer();
                    }

                    // process must be non-null when Restart is true; the mixing code passes
                    // this.process or WaitColdProcess.
                    ColdProcess.Batch = process.Batch;
                    ColdProcess.CurrentBatch = process.CurrentBatch;
                    ColdProcess.WorkOrderNo = process.WorkOrderNo;

                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("当前执行的批次是：{0}", ColdProcess.CurrentBatch));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug, "Cold");
                }

                if (isCold)
                {
                    if (Restart)
                    {
                        // Same guard as for mixing: a restart joins a running chain rather than
                        // starting another one.
                        if (!iscoldExecution)
                        {
                            iscoldExecution = true;
                            coldReadValue.isComplete = false;
                            coldReadValue.moreDeviceValue.ForEach(ic => ic.IsComplete = false);
                            coldReadValue.GetMoreDeviceValue();
                        }
                    }
                    else
                    {
                        // Renewal from coldReadValue_DeviceActionComplete, called with a null
                        // process.
                        iscoldExecution = true;
                        coldReadValue.isComplete = false;
                        coldReadValue.moreDeviceValue.ForEach(ic => ic.IsComplete = false);
                        coldReadValue.GetMoreDeviceValue();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }

        /// <summary>
        /// 冷片机数据采集
        /// </summary>
        /// <param name="moreDeviceValue"></param>
        private void coldReadValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += (send, args) =>
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("冷片机");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug);

                        // Records take ColdProcess's batch at publish time, so after a restart
                        // they carry the newer batch.
                        List<DataCollectionModel> datacollectionmodel = new List<DataCollectionModel>();
                        if (moreDeviceValue != null)
                        {
                            foreach (var item in moreDeviceValue)
                            {
                                datacollectionmodel.Add(new DataCollectionModel()
                                {
                                    WorkOrderNo = ColdProcess == null ? "" : ColdProcess.WorkOrderNo,
                                    Batch = ColdProcess == null ? 0 : ColdProcess.CurrentBatch,
                                    LineID = SystemSetting.MachineID,
                                    MachineType = 3,
                                    AttributeID = item.Title,
                                    AttributeName = item.IO_Address,
                                    AttributeValue = string.Join("", item.Value)
                                });
                            }
                        }
                        if (DataCollectionComplete != null)
                        {
                            DataCollectionComplete(datacollectionmodel);
                        }
                        // Same seconds-based gap as the mixer chain.
                        Thread.Sleep(SystemSetting.DataCollectionIntervalTime * 1000);
                    };
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        // Renew while isCold holds; otherwise release iscoldExecution for the next
                        // start.
                        if (isCold)
                        {
                            coldReadValueRun(null, false);
                        }
                        else
                        {
                            iscoldExecution = false;
                        }
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }
        #endregion

        #region 卸料温度采集
        /// <summary>
        /// Sends one register read for the Temperature device at each discharge; the reply is
        /// handled in fpRubberTemperature_ReadSeriesDataComplete, which completes and saves
        /// DataCollectionModelDischargeTemp.
        /// </summary>
        private void GetRubberTemperature()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("开始获取卸料温度");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Info, "Mixer");
                // Uses the same address and length as the mixing temperature reads, but through
                // fpRubberTemperature, so the reply reaches the discharge handler.
                fpRubberTemperature.ReadSeriesData(deviceService.IP,
                    int.Parse(deviceService.Port),
                    deviceService.StationNo,
                    DeviceService.CommandCode.ReadRegisters,
                    tDevice.IO_Address,
                    tDevice.Length);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }

        private void fpRubberTemperature_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("卸料温度返回");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Info, "Mixer");

                // An empty reply saves nothing, so that discharge has no stored temperature.
                if (pointValue.Count > 0)
                {
                    using (BackgroundWorker b = new BackgroundWorker())
                    {
                        b.DoWork += (send, args) =>
                        {
                            try
                            {
                                List<DataCollectionModel> datacollectionmodel = new List<DataCollectionModel>();

                                if (pointValue != null)
                                {
                                    foreach (string item in pointValue.Keys)
                                    {
                                        // The matching address only decides whether to compute;
                                        // the value itself is taken from the dictionary's first
                                        // key.
                                        if (item == tDevice.IO_Address)
                                        {
                                            // The divisor is 1 followed by DecimalDigit zeros:
                                            // DecimalDigit 1 gives "10", so a converted reading of
                                            // 500 becomes 50.0; DecimalDigit 0 gives "1" and
                                            // leaves the value unchanged.
                                            DataCollectionModelDischargeTemp.DischargeTemp = decimal.Parse(Function.GetIns().Convert16To10(pointValue[pointValue.Keys.FirstOrDefault()]).ToString()) / decimal.Parse("1".PadRight(tDevice.DecimalDigit + 1, '0'));

                                            arrLog = new ArrayList();
                                            arrLog.Add(string.Format("卸料温度{0},批次:{1}", DataCollectionModelDischargeTemp.DischargeTemp, DataCollectionModelDischargeTemp.Batch));
                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Info, "Mixer");
                                        }
                                    }
                                }
                                // Added even when no key matched, in which case DischargeTemp
                                // keeps whatever value it held before.
                                datacollectionmodel.Add(DataCollectionModelDischargeTemp);

                                // Saved directly instead of through DataCollectionComplete;
                                // failures are logged at Warn level.
                                b_WeighingRecord.AddRubberTemperature(datacollectionmodel);
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.Warn);
                            }
                        };
                        b.RunWorkerCompleted += (send, args) =>
                        {
                            b.Dispose();
                        };
                        b.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }
        #endregion

        #region 炼胶温度采集
        /// <summary>
        /// 炼胶温度定时器
        /// </summary>
        void TemperatureTimer()
        {
            try
            {
                // Unlike coldTimer, this does not zero the tick count; ReadTemperature resets it
                // before calling here.
                isTemperature = true;
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += (send, args) =>
                    {
                        // The window lasts TemperatureTime seconds in 100 ms ticks.
                        while (tTemperatureTime * 100 < SystemSetting.TemperatureTime * 1000)
                        {
                            Thread.Sleep(100);
                            tTemperatureTime++;
                        };
                    };
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        isTemperature = false;
                        tTemperatureTime = 0;
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }

        /// <summary>
        /// 炼胶温度采集启动
        /// </summary>        
        /// <param name="TProcess"></param>
        /// <param name="Restart">串行true，并行false</param>
        private void ReadTemperature(ProcessNotify TProcess, Boolean Restart)
        {
            try
            {
                if (Restart)
                {
                    // Resets the count first, so an open window is extended instead of restarted.
                    tTemperatureTime = 0;
                    if (!isTemperature)
                    {
                        isTemperature = true;
                        TemperatureTimer();
                    }
                    // The right-hand TProcess is the parameter; it is copied into the field of the
                    // same name, which the reply handler uses to stamp records.
                    this.TProcess.CurrentBatch = TProcess.CurrentBatch;
                    this.TProcess.WorkOrderNo = TProcess.WorkOrderNo;
                }

                if (isTemperature)
                {
                    if (Restart)
                    {
                        // The guard stops a second read chain from starting while
                        // isTemperatureExecution is set.
                        if (!isTemperatureExecution)
                        {
                            isTemperatureExecution = true;
                            fpTemperature.ReadSeriesData(deviceService.IP,
                                int.Parse(deviceService.Port),
                                deviceService.StationNo,
                                DeviceService.CommandCode.ReadRegisters,
                                tDevice.IO_Address,
                                tDevice.Length);
                        }
                    }
                    else
                    {
                        // Renewal from fpTemperature_ReadSeriesDataComplete, called with a null
                        // TProcess.
                        isTemperatureExecution = true;
                        fpTemperature.ReadSeriesData(deviceService.IP,
                            int.Parse(deviceService.Port),
                            deviceService.StationNo,
                            DeviceService.CommandCode.ReadRegisters,
                            tDevice.IO_Address,
                            tDevice.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }

        private void fpTemperature_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += (send, args) =>
                    {
                        arrLog = new ArrayList();
                        List<DataCollectionModel> datacollectionmodel = new List<DataCollectionModel>();
                        if (pointValue != null)
                        {
                            foreach (var item in pointValue.Keys)
                            {
                                // Only the entry at the Temperature device address becomes a
                                // record; its value goes through Convert16To10 without the
                                // DecimalDigit scaling used for the discharge temperature.
                                if (item == tDevice.IO_Address)
                                {
                                    // TProcess here refers to the field; a null field gives an
                                    // empty work order and batch 0.
                                    datacollectionmodel.Add(new DataCollectionModel()
                                    {
                                        WorkOrderNo = TProcess == null ? "" : TProcess.WorkOrderNo,
                                        Batch = TProcess == null ? 0 : TProcess.CurrentBatch,
                                        LineID = SystemSetting.MachineID,
                                        MachineType = 4,
                                        AttributeID = tDevice.Title,
                                        AttributeName = tDevice.IO_Address,
                                        AttributeValue = Function.GetIns().Convert16To10(pointValue[item].ToString()).ToString()
                                    });
                                }
                            }
                        }
                        if (DataCollectionComplete != null)
                        {
                            DataCollectionComplete(datacollectionmodel);
                        }
                        // The gap here is TemperatureIntervalTime × 100 ms, so 5 gives 500 ms, not
                        // seconds as in the other chains.
                        Thread.Sleep(SystemSetting.TemperatureIntervalTime * 100);
                    };
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        // Renew or release the execution flag, as in the other chains.
                        if (isTemperature)
                        {
                            ReadTemperature(null, false);
                        }
                        else
                        {
                            isTemperatureExecution = false;
                        }
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Cache);
            }
        }
        #endregion

    }
}
