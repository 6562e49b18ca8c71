/*
 * Drives one mixer's PLC exchanges over OPC: it writes a process step's setpoints, runs the start,
 * initialize, continue, cancel and reset handshakes, reads back completion parameters and pushes
 * live chart values into a shared notify object. The constructor looks up each named group in the
 * device-service server and wires it up on background workers, so the objects behind the public
 * calls can still be null right after construction. Each public call queues a Task that logs and
 * then starts an asynchronous write, read or handshake. The matching completion callback clears a
 * busy flag, checks the per-item results, and either raises a class event or starts the same
 * operation again. Reset is a chain: it writes false to every control item, then on success runs
 * the reset handshake, then raises MixerResetComplete.
 */
using Common.Resources;
using OPC.AutoWeighingSystem.Business.Common.Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.Class;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPC.AutoWeighingSystem.Model;
using OPCDeviceService;
using OPCDeviceService.Handshake;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;


namespace OPC.AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// Holds one station's group and handshake objects plus three busy flags: isProcessWrite,
    /// isPCControlReset and isProcessCompleteParameter. A call that finds its flag false logs a
    /// line and returns instead of starting another write or read. Callers subscribe to the events
    /// to learn when each asynchronous step has finished.
    /// </summary>
    public class MixerStation : IDisposable
    {
        /// <summary>
        /// Scratch log buffer. Each logging step replaces it with a new ArrayList, adds one line
        /// and hands it to WriteReadmeLog under the "process" key. Every task and callback in the
        /// class reassigns this one field.
        /// </summary>
        private ArrayList arrLog;
        #region 变量

        /// <summary>
        /// Shared state supplied by the caller. CurrentProcessConfig is the source of the setpoints
        /// that ProcessWrite sends and of the step text in log lines. mixerRealTimeParameterNotify
        /// receives the live values decoded in OPCGroupChartRealValue_DataChange.
        /// </summary>
        private MixerRealTimeValueNotify MixerRealTimeValueNotify;
        /// <summary>
        /// The constructor replaces this initial instance with the caller's one. Its WorkOrderNo
        /// and CurrentBatch are logged by ProcessWrite and copied into each ProcessConfigModel
        /// built from completion parameters.
        /// </summary>
        private WorkOrderModel CurrentWorkOrder = new WorkOrderModel();
        /// <summary>
        /// OPC server handed to every Group and PCRequestHandshake built in the InitLoad methods.
        /// </summary>
        private Server OPCServer;

        #endregion

        #region 事件
        //密炼机工艺步序设置成功
        public delegate void ScaleEventArgs();
        /// <summary>
        /// Raised by OPCGroupProcessParameter_AsyncWriteComplete only when every item of the
        /// setpoint write reports error code 0.
        /// </summary>
        public event ScaleEventArgs MixerProcessWriteComplete;
        //密炼机工艺步序启动交握成功
        public event ScaleEventArgs MixerProcessStartComplete;
        //密炼机复归成功
        public delegate void ProcessEventArgs(Boolean b);
        /// <summary>
        /// The Boolean is boolMixerReset, the value last passed to MixerReset. It is true when the
        /// reset chain came from the PCControlReset write tagged with the group's own
        /// TransactionID, and false otherwise.
        /// </summary>
        public event ProcessEventArgs MixerResetComplete;
        //密炼机工艺初始化交握成功
        public event ProcessEventArgs MixerProcessInitializeComplete;
        //密炼机取消成功
        public event ScaleEventArgs MixerProcessCancelComplete;
        //密炼机继续成功
        public event ScaleEventArgs MixerProcessContinueComplete;
        //密炼机暂停成功
        public event ScaleEventArgs MixerProcessPauseComplete;
        //密炼机工艺完工参数成功
        public delegate void ProcessCompleteParameterEventArgs(ProcessConfigModel ProcessConfigModel);
        /// <summary>
        /// Raised from inside the Task started by UpdateProcessCompleteParameter. It carries the
        /// values read back from the "MixerProcessComplete" group plus the current work order,
        /// batch and step SN.
        /// </summary>
        public event ProcessCompleteParameterEventArgs ProcessCompleteParameter;

        #endregion


        /// <summary>
        /// Stores the dependencies, creates the pause monitor and queues seven initialisation
        /// steps. Each InitLoad method returns once its BackgroundWorker is started, so the
        /// constructor finishes before any group or handshake field is set, and the workers finish
        /// in no fixed order. Until a field is set, a public method that needs it either does
        /// nothing (where it checks for a null handshake) or fails inside its task and logs the
        /// exception.
        /// </summary>
        public MixerStation(Server OPCServer, OPCDeviceService.Device.Server DeviceSeviceServer
            , OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemSetting systemSetting
            , MixerRealTimeValueNotify MixerRealTimeValueNotify, WorkOrderModel CurrentWorkOrder)
        {
            this.OPCServer = OPCServer;
            this.DeviceSeviceServer = DeviceSeviceServer;
            this.CurrentWorkOrder = CurrentWorkOrder;
            this.MixerRealTimeValueNotify = MixerRealTimeValueNotify;
            // Built synchronously, unlike the other groups, so the pause subscription exists as
            // soon as the constructor returns.
            PLCMDPause = new MonitorDevice("Pause");
            PLCMDPause.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(PLCMDPause_DeviceActionComplete);
            InitLoadProcessParameter();
            InitLoadProcessRun();
            InitLoadInitialize();
            InitLoadResetRun();
            InitLoadContinue();
            InitLoadCancel();
            InitLoadGetProcessParameter();
        }


        #region 密炼机设置工艺工艺段参数
        /// <summary>
        /// Device-service server whose listGroups is searched by name in every InitLoad method.
        /// </summary>
        private OPCDeviceService.Device.Server DeviceSeviceServer;
        /// <summary>
        /// Configuration of the "ProcessFormula" group, or null if no group has that name. Its
        /// TransactionID tags each setpoint write.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServiceProcessParameter;
        /// <summary>
        /// OPC group built from that configuration. Its DeviceItem list decides which setpoints
        /// ProcessWrite sends, and its AsyncWriteComplete drives the retry-or-notify step.
        /// </summary>
        private Group OPCGroupProcessParameter;
        /// <summary>
        /// Looks up the setpoint group and builds its OPC group on a worker thread, attaching the
        /// write-complete handler before InitLoad is called. An exception is only logged, and the
        /// fields stay as far as the setup got.
        /// </summary>
        private void InitLoadProcessParameter()
        {
            try
            {
                // The using block disposes the worker after RunWorkerAsync returns, and
                // RunWorkerCompleted disposes it again. The setup itself is the DoWork body.
                using (BackgroundWorker WorkerLoad = new BackgroundWorker())
                {
                    WorkerLoad.DoWork += (send, args) =>
                    {
                        try
                        {
                            // The lookup matches the exact group name. With no match,
                            // FirstOrDefault yields null, and the next line receives that null.
                            DeviceServiceProcessParameter = DeviceSeviceServer.listGroups.Where(n => n.Name == "ProcessFormula").FirstOrDefault();
                            OPCGroupProcessParameter = new Group(OPCServer, DeviceServiceProcessParameter);
                            OPCGroupProcessParameter.AsyncWriteComplete += new Group.AsyncWriteCompleteEventHandler(OPCGroupProcessParameter_AsyncWriteComplete);
                            OPCGroupProcessParameter.InitLoad();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                        }
                    };
                    WorkerLoad.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args) { WorkerLoad.Dispose(); };
                    WorkerLoad.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Busy flag for the setpoint write; true means ready. It is cleared inside the task just
        /// before AsyncWrite and set back to true by the write-complete callback, by either catch,
        /// or by Dispose.
        /// </summary>
        private Boolean isProcessWrite = true;
        /// <summary>
        /// Sends the current step's setpoints from MixerRealTimeValueNotify.CurrentProcessConfig to
        /// the PLC and returns at once. The outcome arrives through
        /// OPCGroupProcessParameter_AsyncWriteComplete, which raises MixerProcessWriteComplete on
        /// success or calls this method again on a per-item error. If the group isn't loaded yet,
        /// the task throws, the catch logs it and restores the flag, and no event is raised.
        /// </summary>
        public void ProcessWrite()
        {
            try
            {
                // A write is still pending, so this request is only logged and dropped; it is not
                // queued for later.
                if (!isProcessWrite)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("工艺步完工参数写入过程中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                    return;
                }
                // Everything from building the values to issuing the write runs on this Task, so
                // the caller never waits for the OPC call.
                var task = new System.Threading.Tasks.Task(() =>
                {
                    try
                    {
                        // Maps each item's ServerHandle to the value to write. Add throws on a
                        // repeated handle, which lands in the catch below with nothing written.
                        Dictionary<int, dynamic> dItemValues = new Dictionary<int, dynamic>();
                        arrLog = new ArrayList();
                        // Only items present in the group are written. An item whose Name matches
                        // none of the nine cases is left out of the write.
                        OPCDeviceService.Device.Item[] dItem = OPCGroupProcessParameter.DeviceItem;
                        foreach (var item in dItem)
                        {
                            switch (item.Name)
                            {
                                case "Type":
                                    dItemValues.Add(item.ServerHandle, MixerRealTimeValueNotify.CurrentProcessConfig.Type);
                                    break;
                                case "MixingTime":
                                    // Decimal setpoints are sent as scaled integers: the value is
                                    // multiplied by 10^DecimalDigit and floored. Example:
                                    // MixingTime 12.34 with DecimalDigit 1 gives 123.4, floored to
                                    // 123; with DecimalDigit 0 it gives 12.
                                    dItemValues.Add(item.ServerHandle, Math.Floor(MixerRealTimeValueNotify.CurrentProcessConfig.MixingTime * (decimal)Math.Pow(10, item.DecimalDigit)));
                                    break;
                                case "Temperature":
                                    dItemValues.Add(item.ServerHandle, Math.Floor(MixerRealTimeValueNotify.CurrentProcessConfig.Temperature * (decimal)Math.Pow(10, item.DecimalDigit)));
                                    break;
                                case "Speed":
                                    dItemValues.Add(item.ServerHandle, Math.Floor(MixerRealTimeValueNotify.CurrentProcessConfig.Speed * (decimal)Math.Pow(10, item.DecimalDigit)));
                                    break;
                                case "Pressure":
                                    dItemValues.Add(item.ServerHandle, Math.Floor(MixerRealTimeValueNotify.CurrentProcessConfig.Pressure * (decimal)Math.Pow(10, item.DecimalDigit)));
                                    break;
                                case "Condition":
                                    // Type, Condition and TippingBucketTime are written as stored,
                                    // with no DecimalDigit scaling.
                                    dItemValues.Add(item.ServerHandle, MixerRealTimeValueNotify.CurrentProcessConfig.Condition);
                                    break;
                                case "TippingBucketTime":
                                    dItemValues.Add(item.ServerHandle, MixerRealTimeValueNotify.CurrentProcessConfig.TippingBucketTime);
                                    break;
                                case "DownTime":
                                    dItemValues.Add(item.ServerHandle, Math.Floor(MixerRealTimeValueNotify.CurrentProcessConfig.DownTime * (decimal)Math.Pow(10, item.DecimalDigit)));
                                    break;
                                case "UpTime":
                                    dItemValues.Add(item.ServerHandle, Math.Floor(MixerRealTimeValueNotify.CurrentProcessConfig.UpTime * (decimal)Math.Pow(10, item.DecimalDigit)));
                                    break;
                            }
                        }
                        // Logs the full setpoint set with the work order and batch before the
                        // write, so the log records what was sent even if the write later fails.
                        arrLog.Add($"工艺步序:{MixerRealTimeValueNotify.CurrentProcessConfig.Type},混炼时间:{MixerRealTimeValueNotify.CurrentProcessConfig.MixingTime}" +
                            $",温度:{MixerRealTimeValueNotify.CurrentProcessConfig.Temperature},转速:{MixerRealTimeValueNotify.CurrentProcessConfig.Speed}" +
                            $",压力:{MixerRealTimeValueNotify.CurrentProcessConfig.Pressure},完成条件:{MixerRealTimeValueNotify.CurrentProcessConfig.Condition}" +
                            $",翻斗次数:{MixerRealTimeValueNotify.CurrentProcessConfig.TippingBucketTime},下降时间:{MixerRealTimeValueNotify.CurrentProcessConfig.DownTime}" +
                            $",上升时间:{MixerRealTimeValueNotify.CurrentProcessConfig.UpTime},工单号:{CurrentWorkOrder.WorkOrderNo},批次号:{CurrentWorkOrder.CurrentBatch}");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                        arrLog = new ArrayList();
                        arrLog.Add("开始写入工艺配方数据");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                        // Cleared only after the values and log lines are ready. From here until
                        // the completion callback, ProcessWrite calls are dropped.
                        isProcessWrite = false;
                        // Tags the write with the group's TransactionID, which the completion
                        // handler receives but doesn't check. The log line that follows only means
                        // the request was issued, not that the PLC accepted it.
                        OPCGroupProcessParameter.AsyncWrite(dItemValues, DeviceServiceProcessParameter.TransactionID);
                        arrLog = new ArrayList();
                        arrLog.Add("写入工艺配方数据结束");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                    }
                    catch (Exception ex)
                    {
                        // A failure while building or issuing the write re-arms the flag, so later
                        // ProcessWrite calls are not blocked.
                        isProcessWrite = true;
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                // Catches failures in creating or starting the Task itself.
                isProcessWrite = true;
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Completion of a setpoint write. Errors holds one code per item, and the write counts as
        /// good only when all of them are 0. On success the handler logs and raises
        /// MixerProcessWriteComplete. Otherwise it logs and calls ProcessWrite again, which reads
        /// fresh values from CurrentProcessConfig, so each failed completion starts exactly one
        /// more write.
        /// </summary>
        private void OPCGroupProcessParameter_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // Re-armed before the result is examined so that the ProcessWrite retry below
                // passes the busy check.
                isProcessWrite = true;
                // An empty Errors array takes neither branch: nothing is logged, no event is
                // raised and no retry starts.
                if (Errors.Length > 0)
                {
                    int[] iErrors = new int[Errors.Length];
                    Array.Copy(Errors, iErrors, Errors.Length);
                    // Example: Errors {0, 0, 0} has no non-zero code, so the write succeeded.
                    // Errors {0, 5, 0} has one, so the whole set is written again.
                    if (iErrors.Where(b => b != 0).Count() == 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add($"{MixerRealTimeValueNotify.CurrentProcessConfig.Type},{MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage}:工艺写入成功");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                        if (MixerProcessWriteComplete != null)
                        {
                            MixerProcessWriteComplete();
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add($"{MixerRealTimeValueNotify.CurrentProcessConfig.Type},{MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage}:工艺写入失败,重新写入");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                        ProcessWrite();
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }
        #endregion

        #region 密炼机启动工艺
        /// <summary>
        /// Configuration of the "ProcessStart" group used by the start handshake.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServiceProcessRun;
        /// <summary>
        /// Start handshake. It is null until InitLoadProcessRun's worker gets past its
        /// construction, and it stays null if construction throws.
        /// </summary>
        private PCRequestHandshake PCRequestHandshakeProcessRun;
        /// <summary>
        /// Builds the start handshake on a worker thread and subscribes its completion to
        /// PCRequestHandshakeProcessRun_DeviceActionComplete.
        /// </summary>
        private void InitLoadProcessRun()
        {
            try
            {
                using (BackgroundWorker WorkerLoad = new BackgroundWorker())
                {
                    WorkerLoad.DoWork += (send, args) =>
                    {
                        try
                        {
                            DeviceServiceProcessRun = DeviceSeviceServer.listGroups.Where(n => n.Name == "ProcessStart").FirstOrDefault();
                            PCRequestHandshakeProcessRun = new PCRequestHandshake(OPCServer, DeviceServiceProcessRun);
                            PCRequestHandshakeProcessRun.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(PCRequestHandshakeProcessRun_DeviceActionComplete);
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                        }
                    };
                    WorkerLoad.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args) { WorkerLoad.Dispose(); };
                    WorkerLoad.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Starts the start handshake for the current step; the result comes back through
        /// PCRequestHandshakeProcessRun_DeviceActionComplete. If the handshake isn't built yet, the
        /// call does nothing and logs nothing. Unlike the write and read paths there is no busy
        /// flag, so each call starts its own DeviceAction.
        /// </summary>
        public void ProcessStart()
        {
            try
            {
                if (PCRequestHandshakeProcessRun != null)
                {
                    var task = new System.Threading.Tasks.Task(() =>
                   {
                       try
                       {
                           arrLog = new ArrayList();
                           arrLog.Add("PC 执行工艺启动交握 Start");
                           global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                           arrLog = new ArrayList();
                           arrLog.Add($"{MixerRealTimeValueNotify.CurrentProcessConfig.Type},{MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage}:工艺启动交握启动");
                           global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                           // Runs on the task, so ProcessStart's caller isn't held up by
                           // DeviceAction.
                           PCRequestHandshakeProcessRun.DeviceAction();
                       }
                       catch (Exception ex)
                       {
                           global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                       }
                   });
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Called by the handshake when it finishes. It logs completion with the step's Type and
        /// ProcessMassage and raises MixerProcessStartComplete; the ActionEventArgs value is not
        /// inspected.
        /// </summary>
        private void PCRequestHandshakeProcessRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行工艺启动交握 Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                arrLog = new ArrayList();
                arrLog.Add($"{MixerRealTimeValueNotify.CurrentProcessConfig.Type},{MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage}:工艺启动交握启动完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                if (MixerProcessStartComplete != null)
                {
                    MixerProcessStartComplete();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }
        #endregion

        #region 密炼机工艺初始化交握
        /// <summary>
        /// Configuration of the group named "MixerProcessEnd", which backs the initialize
        /// handshake.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServiceProcessInitialize;
        /// <summary>
        /// Initialize handshake. It stays null until its worker builds it, and while it is null
        /// ProcessInitialize only stores its flag.
        /// </summary>
        private PCRequestHandshake PCRequestHandshakeProcessInitialize;
        private void InitLoadInitialize()
        {
            try
            {
                using (BackgroundWorker WorkerLoad = new BackgroundWorker())
                {
                    WorkerLoad.DoWork += (send, args) =>
                    {
                        try
                        {
                            DeviceServiceProcessInitialize = DeviceSeviceServer.listGroups.Where(n => n.Name == "MixerProcessEnd").FirstOrDefault();
                            PCRequestHandshakeProcessInitialize = new PCRequestHandshake(OPCServer, DeviceServiceProcessInitialize);
                            PCRequestHandshakeProcessInitialize.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(PCRequestHandshakeProcessInitialize_DeviceActionComplete);
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                        }
                    };
                    WorkerLoad.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args) { WorkerLoad.Dispose(); };
                    WorkerLoad.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }
        /// <summary>
        /// Caller's flag from the latest ProcessInitialize, echoed back in
        /// MixerProcessInitializeComplete. It is a single field, so a second call before the first
        /// handshake completes overwrites the value the first completion reports.
        /// </summary>
        private Boolean isExecuteProcessEnd = false;
        /// <summary>
        /// Starts the initialize handshake and remembers isExecuteProcessEnd for the completion
        /// event. The flag is stored even when the handshake is still null and nothing starts.
        /// </summary>
        public void ProcessInitialize(Boolean isExecuteProcessEnd)
        {
            try
            {
                this.isExecuteProcessEnd = isExecuteProcessEnd;
                if (PCRequestHandshakeProcessInitialize != null)
                {
                    var task = new System.Threading.Tasks.Task(() =>
                   {
                       try
                       {
                           arrLog = new ArrayList();
                           arrLog.Add("PC 执行工艺初始化交握 Start");
                           global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                           PCRequestHandshakeProcessInitialize.DeviceAction();
                       }
                       catch (Exception ex)
                       {
                           global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                       }
                   });
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Relays the initialize handshake's completion as MixerProcessInitializeComplete with the
        /// stored flag; ActionEventArgs is ignored.
        /// </summary>
        private void PCRequestHandshakeProcessInitialize_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行工艺初始化交握 Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                if (MixerProcessInitializeComplete != null)
                {
                    MixerProcessInitializeComplete(isExecuteProcessEnd);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }
        #endregion

        #region 密炼机复归交握
        /// <summary>
        /// Configuration of "PCMixerControlReset". Every item in it is written false before a
        /// reset, and its TransactionID is also the marker that tells the two reset paths apart.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServicePCControlReset;
        /// <summary>
        /// OPC group for those items; its write completion runs
        /// OPCGroupPCControlReset_AsyncWriteComplete.
        /// </summary>
        private Group OPCGroupPCControlReset;
        /// <summary>
        /// Configuration of "MixerReset", which backs the reset handshake.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServiceResetRun;
        /// <summary>
        /// Reset handshake started by MixerReset; its completion raises MixerResetComplete.
        /// </summary>
        private PCRequestHandshake PCRequestHandshakeResetRun;
        private OPCDeviceService.Device.Group DeviceServiceProcessResetRun;
        private PCRequestHandshake PCRequestHandshakeProcessResetRun;
        /// <summary>
        /// Builds the reset write group and then the reset handshake in one worker. If the first
        /// part throws, the handshake is never built, and MixerReset then does nothing.
        /// </summary>
        private void InitLoadResetRun()
        {
            try
            {
                using (BackgroundWorker WorkerLoad = new BackgroundWorker())
                {
                    WorkerLoad.DoWork += (send, args) =>
                    {
                        try
                        {
                            // The control group is looked up, built and loaded first, before the
                            // handshake group.
                            DeviceServicePCControlReset = DeviceSeviceServer.listGroups.Where(n => n.Name == "PCMixerControlReset").FirstOrDefault();
                            OPCGroupPCControlReset = new Group(OPCServer, DeviceServicePCControlReset);
                            OPCGroupPCControlReset.AsyncWriteComplete += new Group.AsyncWriteCompleteEventHandler(OPCGroupPCControlReset_AsyncWriteComplete);
                            OPCGroupPCControlReset.InitLoad();
                            DeviceServiceResetRun = DeviceSeviceServer.listGroups.Where(n => n.Name == "MixerReset").FirstOrDefault();
                            PCRequestHandshakeResetRun = new PCRequestHandshake(OPCServer, DeviceServiceResetRun);
                            PCRequestHandshakeResetRun.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(PCRequestHandshakeResetRun_DeviceActionComplete);
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                        }
                    };
                    WorkerLoad.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args) { WorkerLoad.Dispose(); };
                    WorkerLoad.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Busy flag for the reset write; true means ready. Besides the completion callback and the
        /// catch, Dispose also sets it back to true.
        /// </summary>
        private Boolean isPCControlReset = true;
        /// <summary>
        /// Begins the reset chain by writing false to every item of the "PCMixerControlReset"
        /// group; the completion handler then starts the reset handshake. value selects the path
        /// that completion reports: true tags the write with the group's TransactionID, false with
        /// TransactionID + 1.
        /// </summary>
        public void PCControlReset(Boolean value)
        {
            try
            {
                // A reset write is pending, so this call is logged and dropped, including its
                // value.
                if (!isPCControlReset)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("复归初始化所有点位过程中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                    return;
                }
                var task = new System.Threading.Tasks.Task(() =>
                {
                    try
                    {
                        // If the group isn't subscribed, the task ends without writing, logging or
                        // touching the flag, so no completion and no reset follow. If
                        // DeviceServicePCControlReset is still null, this line throws and the
                        // catch logs it.
                        if (DeviceServicePCControlReset.IsSubscribed)
                        {
                            // One entry per item, keyed by ServerHandle, each with the value
                            // false. A repeated handle makes Add throw.
                            Dictionary<int, dynamic> dValues = new Dictionary<int, dynamic>();
                            for (int i = 0; i < OPCGroupPCControlReset.DeviceItem.Length; i++)
                            {
                                dValues.Add(OPCGroupPCControlReset.DeviceItem[i].ServerHandle, false);
                            }
                            arrLog = new ArrayList();
                            arrLog.Add("开始复归初始化所有点位");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                            // The busy flag is set just before the write starts. Until the
                            // completion callback clears it, further PCControlReset calls only log
                            // and return. If the write throws, the catch below sets it back to
                            // true.
                            isPCControlReset = false;
                            // Example with TransactionID 7: PCControlReset(true) writes with ID 7
                            // and its completion calls MixerReset(true). PCControlReset(false)
                            // writes with ID 8 and leads to MixerReset(false).
                            OPCGroupPCControlReset.AsyncWrite(dValues, value ? DeviceServicePCControlReset.TransactionID : DeviceServicePCControlReset.TransactionID + 1);
                            arrLog = new ArrayList();
                            arrLog.Add("复归初始化所有点位结束");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                        }
                    }
                    catch (Exception ex)
                    {
                        isPCControlReset = true;
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Completion of the reset write. When every error code is 0, it starts the reset handshake
        /// and chooses the path from the echoed TransactionID. Otherwise it repeats PCControlReset
        /// with the same path. Any ID other than the group's own TransactionID counts as the false
        /// path.
        /// </summary>
        private void OPCGroupPCControlReset_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // Re-armed first, so the PCControlReset retry below isn't dropped by the busy
                // check.
                isPCControlReset = true;
                // An empty Errors array means no reset, no retry and no log line.
                if (Errors.Length > 0)
                {
                    int[] iErrors = new int[Errors.Length];
                    Array.Copy(Errors, iErrors, Errors.Length);
                    if (iErrors.Where(b => b != 0).Count() == 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC复归初始化所有点位 成功");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                        if (TransactionID == DeviceServicePCControlReset.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("启动系统复归");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                            MixerReset(true);
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("启动工艺复归");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                            MixerReset(false);
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC复归初始化所有点位 失败");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                        // The retry keeps the path by mapping the echoed ID back to the value that
                        // produced it: the group's own ID gives true, and anything else gives
                        // false.
                        if (TransactionID == DeviceServicePCControlReset.TransactionID)
                        {
                            PCControlReset(true);
                        }
                        else
                        {
                            PCControlReset(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Stores the path flag and starts the reset handshake on a task. It does nothing if the
        /// handshake isn't built. It is reached only from the reset write's completion, never from
        /// outside the class.
        /// </summary>
        private void MixerReset(Boolean boolMixerReset)
        {
            try
            {
                // Stored before the task starts, so the completion handler reports the path of the
                // latest call; a second call before completion overwrites it.
                this.boolMixerReset = boolMixerReset;
                if (PCRequestHandshakeResetRun != null)
                {
                    var task = new System.Threading.Tasks.Task(() =>
                   {
                       try
                       {
                           arrLog = new ArrayList();
                           arrLog.Add("PC 执行密炼机复归交握 Start");
                           global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                           PCRequestHandshakeResetRun.DeviceAction();
                       }
                       catch (Exception ex)
                       {
                           global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                       }
                   });
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }
        /// <summary>
        /// Path flag reported by MixerResetComplete: true for the reset write tagged with the
        /// group's own TransactionID, false for the other.
        /// </summary>
        private Boolean boolMixerReset = false;
        /// <summary>
        /// Last step of the reset chain. It raises MixerResetComplete with boolMixerReset and does
        /// not inspect ActionEventArgs.
        /// </summary>
        private void PCRequestHandshakeResetRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行密炼机复归交握 Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                if (MixerResetComplete != null)
                {
                    MixerResetComplete(boolMixerReset);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }
        #endregion

        #region 密炼机工艺继续交握
        /// <summary>
        /// Configuration of the "MixerProcessContinue" group.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServiceProcessContinue;
        /// <summary>
        /// Continue handshake. It stays null until built, and while it is null ProcessContinue does
        /// nothing.
        /// </summary>
        private PCRequestHandshake PCRequestHandshakeProcessContinue;
        /// <summary>
        /// Builds the continue handshake on a worker thread and subscribes its completion handler.
        /// </summary>
        private void InitLoadContinue()
        {
            try
            {
                using (BackgroundWorker WorkerLoad = new BackgroundWorker())
                {
                    WorkerLoad.DoWork += (send, args) =>
                    {
                        try
                        {
                            DeviceServiceProcessContinue = DeviceSeviceServer.listGroups.Where(n => n.Name == "MixerProcessContinue").FirstOrDefault();
                            PCRequestHandshakeProcessContinue = new PCRequestHandshake(OPCServer, DeviceServiceProcessContinue);
                            PCRequestHandshakeProcessContinue.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(PCRequestHandshakeProcessContinue_DeviceActionComplete);
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                        }
                    };
                    WorkerLoad.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args) { WorkerLoad.Dispose(); };
                    WorkerLoad.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Starts the continue handshake, with no busy flag and no log when the handshake isn't
        /// built yet. Completion raises MixerProcessContinueComplete.
        /// </summary>
        public void ProcessContinue()
        {
            try
            {
                if (PCRequestHandshakeProcessContinue != null)
                {
                    var task = new System.Threading.Tasks.Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行工艺继续交握 Start");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                            PCRequestHandshakeProcessContinue.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                        }
                    });
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Relays the continue handshake's completion as MixerProcessContinueComplete;
        /// ActionEventArgs is ignored.
        /// </summary>
        private void PCRequestHandshakeProcessContinue_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行工艺继续交握 Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                if (MixerProcessContinueComplete != null)
                {
                    MixerProcessContinueComplete();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }
        #endregion

        #region 密炼机工艺取消交握
        /// <summary>
        /// Configuration of the "MixerProcessCancel" group.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServiceProcessCancel;
        /// <summary>
        /// Cancel handshake. It stays null until built, and while it is null ProcessCancel does
        /// nothing.
        /// </summary>
        private PCRequestHandshake PCRequestHandshakeProcessCancel;
        /// <summary>
        /// Builds the cancel handshake on a worker thread and subscribes its completion handler.
        /// </summary>
        private void InitLoadCancel()
        {
            try
            {
                using (BackgroundWorker WorkerLoad = new BackgroundWorker())
                {
                    WorkerLoad.DoWork += (send, args) =>
                    {
                        try
                        {
                            DeviceServiceProcessCancel = DeviceSeviceServer.listGroups.Where(n => n.Name == "MixerProcessCancel").FirstOrDefault();
                            PCRequestHandshakeProcessCancel = new PCRequestHandshake(OPCServer, DeviceServiceProcessCancel);
                            PCRequestHandshakeProcessCancel.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(PCRequestHandshakeProcessCancel_DeviceActionComplete);
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                        }
                    };
                    WorkerLoad.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args) { WorkerLoad.Dispose(); };
                    WorkerLoad.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Starts the cancel handshake on a task. There is no busy flag, so repeated calls each
        /// start a DeviceAction. Completion raises MixerProcessCancelComplete.
        /// </summary>
        public void ProcessCancel()
        {
            try
            {
                if (PCRequestHandshakeProcessCancel != null)
                {
                    var task = new System.Threading.Tasks.Task(() =>
                   {
                       try
                       {
                           arrLog = new ArrayList();
                           arrLog.Add("PC 执行工艺取消交握 Start");
                           global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                           PCRequestHandshakeProcessCancel.DeviceAction();
                       }
                       catch (Exception ex)
                       {
                           global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                       }
                   });
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Relays the cancel handshake's completion as MixerProcessCancelComplete; ActionEventArgs
        /// is ignored.
        /// </summary>
        private void PCRequestHandshakeProcessCancel_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行工艺取消交握 Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                if (MixerProcessCancelComplete != null)
                {
                    MixerProcessCancelComplete();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }
        #endregion

        #region 密炼机暂停命令
        //工艺暂停命令
        public MonitorDevice PLCMDPause;
        /// <summary>
        /// Forwards the pause monitor's report as MixerProcessPauseComplete only when its string
        /// form is "1"; any other value is dropped. Unlike the other handlers it has no try/catch,
        /// so an exception from ToString or from an event handler goes back to whatever raised the
        /// monitor event.
        /// </summary>
        private void PLCMDPause_DeviceActionComplete(object ActionEventArgs)
        {
            if (ActionEventArgs.ToString() == "1")
            {
                if (MixerProcessPauseComplete != null)
                {
                    MixerProcessPauseComplete();
                }
            }
        }
        #endregion

        #region 密炼机工艺运行过程
        /// <summary>
        /// Configuration of "MixerProcessComplete"; its TransactionID tags each completion read.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServiceProcessCompleteParameter;
        /// <summary>
        /// Group read on demand by GetProcessCompleteParameter; its AsyncReadComplete decodes the
        /// result.
        /// </summary>
        private Group OPCGroupProcessCompleteParameter;
        /// <summary>
        /// Configuration of "MixerChartRealValue".
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServiceChartRealValue;
        /// <summary>
        /// Group that reports changed values through DataChange without being asked.
        /// </summary>
        private Group OPCGroupChartRealValue;

        /// <summary>
        /// Sets up two groups on one worker: one read on request, and one that pushes changes on
        /// its own. A failure in the first leaves the chart group unbuilt as well.
        /// </summary>
        private void InitLoadGetProcessParameter()
        {
            try
            {
                using (BackgroundWorker WorkerLoad = new BackgroundWorker())
                {
                    WorkerLoad.DoWork += (send, args) =>
                    {
                        try
                        {
                            DeviceServiceProcessCompleteParameter = DeviceSeviceServer.listGroups.Where(n => n.Name == "MixerProcessComplete").FirstOrDefault();
                            OPCGroupProcessCompleteParameter = new Group(OPCServer, DeviceServiceProcessCompleteParameter);
                            OPCGroupProcessCompleteParameter.AsyncReadComplete += new Group.AsyncReadCompleteEventHandler(OPCGroupProcessCompleteParameter_AsyncReadComplete);
                            OPCGroupProcessCompleteParameter.InitLoad();

                            DeviceServiceChartRealValue = DeviceSeviceServer.listGroups.Where(n => n.Name == "MixerChartRealValue").FirstOrDefault();
                            OPCGroupChartRealValue = new Group(OPCServer, DeviceServiceChartRealValue);
                            OPCGroupChartRealValue.DataChange += new Group.DataChangeEventHandler(OPCGroupChartRealValue_DataChange);
                            OPCGroupChartRealValue.InitLoad();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                        }
                    };
                    WorkerLoad.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args) { WorkerLoad.Dispose(); };
                    WorkerLoad.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Busy flag for the completion read; true means ready. It is cleared just before AsyncRead
        /// and re-armed by the read callback, by either catch, or by Dispose.
        /// </summary>
        private Boolean isProcessCompleteParameter = true;
        /// <summary>
        /// Requests the step's completion values. The result comes back through
        /// OPCGroupProcessCompleteParameter_AsyncReadComplete, which decodes the values and hands
        /// them to UpdateProcessCompleteParameter, or asks again if any quality isn't 192. While a
        /// read is pending, calls are logged and dropped.
        /// </summary>
        public void GetProcessCompleteParameter()
        {
            try
            {
                if (!isProcessCompleteParameter)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("工艺步完工参数读取过程中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                    return;
                }
                var task = new System.Threading.Tasks.Task(() =>
                {
                    try
                    {
                        // Handle list sent to AsyncRead: one entry per device item, in DeviceItem
                        // order, each filled from that item's ServerHandle.
                        Int32[] dClientHandle = new Int32[OPCGroupProcessCompleteParameter.DeviceItem.Count()];
                        for (int i = 0; i < OPCGroupProcessCompleteParameter.DeviceItem.Count(); i++)
                        {
                            dClientHandle[i] = OPCGroupProcessCompleteParameter.DeviceItem[i].ServerHandle;
                        }
                        arrLog = new ArrayList();
                        arrLog.Add("开始读取工艺步完工参数");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                        // From here until the read callback, further requests are dropped; the
                        // catch below re-arms the flag if AsyncRead throws.
                        isProcessCompleteParameter = false;
                        OPCGroupProcessCompleteParameter.AsyncRead(dClientHandle, DeviceServiceProcessCompleteParameter.TransactionID);
                        arrLog = new ArrayList();
                        arrLog.Add("读取工艺步完工参数结束");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                    }
                    catch (Exception ex)
                    {
                        isProcessCompleteParameter = true;
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                isProcessCompleteParameter = true;
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Completion of the read. It checks Qualities, copies the values into Int16, matches each
        /// returned client handle to a device item and scales by that item's DecimalDigit. The
        /// resulting dictionary is keyed by client handle, which is what
        /// UpdateProcessCompleteParameter switches on.
        /// </summary>
        private void OPCGroupProcessCompleteParameter_AsyncReadComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps, ref Array Errors)
        {
            try
            {
                // Re-armed first so the GetProcessCompleteParameter retry below isn't dropped.
                isProcessCompleteParameter = true;
                // An empty Qualities array means nothing is decoded, retried or logged.
                if (Qualities.Length > 0)
                {
                    Int32[] intQualities = new Int32[Qualities.Length];
                    Array.Copy(Qualities, intQualities, Qualities.Length);
                    // The read is used only when every quality equals 192. A single different
                    // quality, as in {192, 0}, discards the whole read and requests all items
                    // again.
                    if (intQualities.Where(b => b != 192).Count() == 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("获取工艺完工参数成功");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                        // Array.Copy converts each value to Int16. A value of another type makes
                        // it throw, and the catch logs the exception without decoding anything or
                        // raising the event.
                        Int16[] iItemValues = new Int16[ItemValues.Length];
                        Array.Copy(ItemValues, iItemValues, ItemValues.Length);
                        Int32[] iClientHandles = new Int32[ClientHandles.Length];
                        Array.Copy(ClientHandles, iClientHandles, ClientHandles.Length);
                        Dictionary<int, double> dItemValues = new Dictionary<int, double>();
                        // For each device item, finds the first position whose returned client
                        // handle matches and uses the value at the same position; items with no
                        // match are left out.
                        foreach (var item in OPCGroupProcessCompleteParameter.DeviceItem)
                        {
                            for (int i = 0; i < iClientHandles.Length; i++)
                            {
                                if (item.ClientHandle == iClientHandles[i])
                                {
                                    // Guards against fewer values than handles; an item whose
                                    // position has no value is skipped.
                                    if (iItemValues.Length > i)
                                    {
                                        // Reverses the write's scaling: raw 853 with DecimalDigit
                                        // 1 becomes 85.3, and with DecimalDigit 2 becomes 8.53.
                                        // Add throws if two device items share a client handle.
                                        dItemValues.Add(iClientHandles[i], iItemValues[i] / Math.Pow(10, item.DecimalDigit));
                                    }
                                    break;
                                }
                            }
                        }
                        // Hands the decoded values on; the event itself is raised later from
                        // another task.
                        UpdateProcessCompleteParameter(dItemValues);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("获取工艺完工参数失败，重新获取");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ReadmeLog, "process");
                        // Each rejected read starts exactly one more read; the flag was already
                        // re-armed above.
                        GetProcessCompleteParameter();
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Builds a ProcessConfigModel from the decoded values on a new task and raises
        /// ProcessCompleteParameter. Work order, batch and SN are taken from the shared state when
        /// the task runs, not when the read completed.
        /// </summary>
        private void UpdateProcessCompleteParameter(Dictionary<int, double> dItemValues)
        {
            try
            {
                var task = new System.Threading.Tasks.Task(() =>
                {
                    try
                    {
                        ProcessConfigModel ProcessConfigModel = new ProcessConfigModel();
                        ProcessConfigModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                        ProcessConfigModel.Batch = CurrentWorkOrder.CurrentBatch;
                        ProcessConfigModel.SN = MixerRealTimeValueNotify.CurrentProcessConfig.SN;
                        // Keys are client handles, so the handle-to-field mapping is fixed here: 2
                        // MixingTime, 3 Temperature, 4 Speed, 5 Pressure, 6 Condition, 10 Current,
                        // 11 Power. Handles 1 and 7 to 9, and any other number, are read but not
                        // stored.
                        foreach (var item in dItemValues.Keys)
                        {
                            switch (item)
                            {
                                case 1:
                                    break;
                                case 2:
                                    ProcessConfigModel.MixingTime = (decimal)dItemValues[item];
                                    break;
                                case 3:
                                    ProcessConfigModel.Temperature = (decimal)dItemValues[item];
                                    break;
                                case 4:
                                    ProcessConfigModel.Speed = (decimal)dItemValues[item];
                                    break;
                                case 5:
                                    ProcessConfigModel.Pressure = (decimal)dItemValues[item];
                                    break;
                                case 6:
                                    // The cast truncates toward zero, so a scaled 2.7 is stored as
                                    // 2; with DecimalDigit 0 the value is already whole.
                                    ProcessConfigModel.Condition = (int)dItemValues[item];
                                    break;
                                case 7:
                                    break;
                                case 8:
                                    break;
                                case 9:
                                    break;
                                case 10:
                                    ProcessConfigModel.Current = (decimal)dItemValues[item];
                                    break;
                                case 11:
                                    ProcessConfigModel.Power = (decimal)dItemValues[item];
                                    break;
                            }
                        }
                        // Raised even when dItemValues is empty, in which case only WorkOrderNo,
                        // Batch and SN are set.
                        if (ProcessCompleteParameter != null)
                        {
                            ProcessCompleteParameter(ProcessConfigModel);
                        }
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }

        /// <summary>
        /// Live chart updates. Whenever the "MixerChartRealValue" group reports changes and the
        /// whole batch has quality 192, each value is scaled and written to
        /// MixerRealTimeValueNotify.mixerRealTimeParameterNotify. There is no request or busy flag
        /// here, and a batch with any other quality is dropped with no retry and no log line.
        /// </summary>
        private void OPCGroupChartRealValue_DataChange(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps)
        {
            try
            {
                if (Qualities.Length > 0)
                {
                    Int32[] intQualities = new Int32[Qualities.Length];
                    Array.Copy(Qualities, intQualities, Qualities.Length);
                    if (intQualities.Where(b => b != 192).Count() == 0)
                    {
                        // Both arrays must be non-empty; handles and values pair up by position.
                        if (ClientHandles.Length > 0 && ItemValues.Length > 0)
                        {
                            Int32[] iClientHandles = new Int32[ClientHandles.Length];
                            Array.Copy(ClientHandles, iClientHandles, ClientHandles.Length);
                            Int16[] iItemValues = new Int16[ItemValues.Length];
                            Array.Copy(ItemValues, iItemValues, ItemValues.Length);
                            // The outer loop runs over returned handles and the inner loop over
                            // device items, so each value finds its item and that item's
                            // DecimalDigit.
                            for (int i = 0; i < iClientHandles.Length; i++)
                            {
                                foreach (var item in OPCGroupChartRealValue.DeviceItem)
                                {
                                    if (item.ClientHandle == iClientHandles[i])
                                    {
                                        // Maps handle to field: 2 Time, 3 Temperature, 4 Speed, 5
                                        // Pressure, 10 Current, 11 Power. Handles 1 and 6 to 9 are
                                        // ignored here, although UpdateProcessCompleteParameter
                                        // stores handle 6 as Condition.
                                        switch (item.ClientHandle)
                                        {
                                            case 1:
                                                break;
                                            case 2:
                                                if (iItemValues.Length > i)
                                                {
                                                    // The double result passes through its string form
                                                    // into decimal: raw 1234 with DecimalDigit 1 gives
                                                    // 123.4, which parses to 123.4m. If an exception is
                                                    // thrown here, the catch ends the rest of the batch.
                                                    MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Time = decimal.Parse((iItemValues[i] / Math.Pow(10, item.DecimalDigit)).ToString());
                                                }
                                                break;
                                            case 3:
                                                if (iItemValues.Length > i)
                                                {
                                                    MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Temperature = decimal.Parse((iItemValues[i] / Math.Pow(10, item.DecimalDigit)).ToString());
                                                }
                                                break;
                                            case 4:
                                                if (iItemValues.Length > i)
                                                {
                                                    MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Speed = decimal.Parse((iItemValues[i] / Math.Pow(10, item.DecimalDigit)).ToString());
                                                }
                                                break;
                                            case 5:
                                                if (iItemValues.Length > i)
                                                {
                                                    MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Pressure = decimal.Parse((iItemValues[i] / Math.Pow(10, item.DecimalDigit)).ToString());
                                                }
                                                break;
                                            case 6:
                                                break;
                                            case 7:
                                                break;
                                            case 8:
                                                break;
                                            case 9:
                                                break;
                                            case 10:
                                                if (iItemValues.Length > i)
                                                {
                                                    MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Current = decimal.Parse((iItemValues[i] / Math.Pow(10, item.DecimalDigit)).ToString());
                                                }
                                                break;
                                            case 11:
                                                if (iItemValues.Length > i)
                                                {
                                                    MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Power = decimal.Parse((iItemValues[i] / Math.Pow(10, item.DecimalDigit)).ToString());
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.EventLog);
            }
        }
        #endregion

        /// <summary>
        /// Resets the three busy flags to true, so the next ProcessWrite, PCControlReset and
        /// GetProcessCompleteParameter calls are accepted. It leaves the groups, handshakes, pause
        /// monitor and event subscriptions as they are.
        /// </summary>
        public void Dispose()
        {
            isPCControlReset = true;
            isProcessCompleteParameter = true;
            isProcessWrite = true;
        }
    }
}
