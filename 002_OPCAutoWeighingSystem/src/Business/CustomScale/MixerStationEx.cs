/*
 * Runs one mixer station over OPC. It writes the current process step's parameters to the
 * controller, runs request handshakes (start, initialize, reset, continue, cancel), reads back
 * completion parameters and copies live chart values into a shared notify object. The constructor
 * hooks a pause monitor and then starts one BackgroundWorker per area; each worker creates that
 * area's OPC groups, countdown timers and handshakes and subscribes their callbacks, so the public
 * methods rely on those fields having been filled. Each public request hands its work to a Task,
 * and the result comes back later through an OPC callback that logs it and raises one of the
 * class's events. Writes and reads are guarded by an in-flight flag and a countdown; a failure or
 * timeout clears the flag and issues the same request again.
 */
using Common.SystemManage;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using DeviceService.NetWork.ReceiveEvent;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.CustomModel.BarCode;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPC.AutoWeighingSystem.Model;
using OPC.AutoWeighingSystem.Model.PropertyUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace OPC.AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// 混炼工艺工位
    /// </summary>
    public class MixerStationEx : IDisposable
    {
        /// <summary>
        /// Scratch list for the process log. Almost every method and Task replaces it with a new
        /// ArrayList, adds one line and passes it to WriteReadmeLog, so it holds only the most
        /// recent message.
        /// </summary>
        private ArrayList arrLog = null;
        /// <summary> 密炼机实时数据上送通知 </summary>
        private MixerRealTimeValueNotify MixerRealTimeValueNotify;

        /// <summary> 工艺交握完成委托 </summary>
        public delegate void ScaleEventArgs();
        /// <summary> 工艺及完工参数写入完成事件推送 </summary>
        public event ScaleEventArgs MixerProcessWriteComplete = null;
        /// <summary> 工艺启动交握完成事件推送 </summary>
        public event ScaleEventArgs MixerProcessStartComplete = null;
        /// <summary> 工艺复归及初始化交握完成委托 </summary>
        public delegate void ProcessEventArgs(bool b);
        /// <summary> 工艺复归交握完成事件推送 </summary>
        public event ProcessEventArgs MixerResetComplete = null;
        /// <summary> 混炼初始化交握完成事件推送 </summary>
        public event ProcessEventArgs MixerProcessInitializeComplete = null;
        /// <summary> 工艺取消交握完成事件推送 </summary>
        public event ScaleEventArgs MixerProcessCancelComplete = null;
        /// <summary> 工艺继续交握完成事件推送 </summary>
        public event ScaleEventArgs MixerProcessContinueComplete = null;
        /// <summary> 工艺暂停完成事件推送 </summary>
        public event ScaleEventArgs MixerProcessPauseComplete = null;
        /// <summary> 工艺完工参数完成委托 </summary>
        public delegate void ProcessCompleteParameterEventArgs(ProcessConfigModel ProcessConfigModel);
        /// <summary> 工艺完工参数完成事件推送 </summary>
        public event ProcessCompleteParameterEventArgs ProcessCompleteParameter = null;
        /// <summary>
        /// Replaced by the constructor argument. Its WorkOrderNo and CurrentBatch are read when the
        /// write log is built and when a completion parameter model is filled, so the caller's
        /// object is read at that moment, not at construction.
        /// </summary>
        private WorkOrderModel CurrentWorkOrder = new WorkOrderModel();

        #region OPC设备状态

        /// <summary> OPCServer</summary>
        private IOPCServer IOPCServer;
        /// <summary> 设备通道 </summary>
        private Channel<Group<Item>> IDeviceChannel;
        /// <summary> 工艺参数写入工位 </summary>
        private IOPCGroup IOPCGroupProcessParameter;
        /// <summary> 超时处理机制 </summary>
        private Dountdown DountdownProcessParameter;
        /// <summary> 上位机与控制机交握 </summary>
        private IPCRequestHandshake IPCRequestHandshakeProcessRun;
        /// <summary> 复位指令写入工位 </summary>
        private IOPCGroup IOPCGroupPCControlReset;
        /// <summary> 超时处理机制 </summary>
        private Dountdown DountdownPCControlReset;
        /// <summary> 复归交握 </summary>
        private IPCRequestHandshake IPCRequestHandshakeResetRun;
        /// <summary> 工艺初始化交握 </summary>
        private IPCRequestHandshake IPCRequestHandshakeProcessInitialize;
        /// <summary> 工艺继续交握 </summary>
        private IPCRequestHandshake IPCRequestHandshakeProcessContinue;
        /// <summary> 工艺取消交握 </summary>
        private IPCRequestHandshake IPCRequestHandshakeProcessCancel;
        /// <summary> 暂停监控 </summary>
        public IMonitorDevice IMonitorDevicePause;
        /// <summary> 工艺完工参数读取工位 </summary>
        private IOPCGroup IOPCGroupProcessCompleteParameter;
        /// <summary> 超时处理机制 </summary>
        private Dountdown DountdownProcessCompleteParameter;
        /// <summary> 实时图表数据读取工位 </summary>
        private IOPCGroup IOPCGroupChartRealValue;

        #endregion

        #region 私有字段
        /// <summary> 工艺配方写入状态 </summary>
        private bool isProcessWrite = true;
        /// <summary> 密炼机复位交握是否执行工艺结束交握参数 </summary>
        private bool isExecuteProcessEnd = false;
        /// <summary> PC发起复位状态 </summary>
        private bool isPCControlReset = true;
        /// <summary> 密炼启动是否为系统复位</summary>
        private bool boolMixerReset = false;
        /// <summary> 工艺完工参数读取状态 </summary>
        private bool isProcessCompleteParameter = true;
        #endregion

        /// <summary>  
        /// 构造方法  
        /// </summary> 
        public MixerStationEx(IOPCServer IOPCServer, Channel<Group<Item>> IDeviceChannel, SystemSetting systemSetting
            , MixerRealTimeValueNotify MixerRealTimeValueNotify, WorkOrderModel CurrentWorkOrder)
        {
            // All five arguments are stored first because the InitLoad methods below read
            // IOPCServer and IDeviceChannel from fields on their workers, and the write and
            // completion paths read MixerRealTimeValueNotify and CurrentWorkOrder later.
            this.IOPCServer = IOPCServer;
            this.IDeviceChannel = IDeviceChannel;
            this.CurrentWorkOrder = CurrentWorkOrder;
            this.MixerRealTimeValueNotify = MixerRealTimeValueNotify;
            // The pause monitor is the only device object created on the constructor's own thread,
            // so it exists as soon as the constructor returns. Its callback raises
            // MixerProcessPauseComplete when the reported value is "1".
            IMonitorDevicePause = IOPCServer.CreateMonitor("Pause");
            IMonitorDevicePause.DeviceActionComplete += new DeviceActionEventArgs(IMonitorDevicePause_DeviceActionComplete);
            // Each InitLoad call only starts a BackgroundWorker and returns at once. The
            // constructor can finish before any group, countdown or handshake field is assigned,
            // and those fields stay null until their worker has run.
            InitLoadProcessParameter();
            InitLoadProcessRun();
            InitLoadInitialize();
            InitLoadResetRun();
            InitLoadContinue();
            InitLoadCancel();
            InitLoadGetProcessParameter();
        }

        #region 工艺参数写入
        /// <summary>
        /// Creates the "ProcessFormula" write group and its 90-count countdown on a
        /// BackgroundWorker. It subscribes the write-complete and timeout handlers that drive the
        /// ProcessWrite retry loop.
        /// </summary>
        private void InitLoadProcessParameter()
        {
            try
            {
                // The worker is disposed again in RunWorkerCompleted. The using block's Dispose
                // runs right after RunWorkerAsync starts the work.
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            #region 初始化混炼机工艺参数写入工位
                            //混炼机工艺参数写入工位
                            IOPCGroupProcessParameter = IOPCServer.CreateGroup(IDeviceChannel, "ProcessFormula");
                            // Every write issued by ProcessWrite on this group ends in
                            // IOPCGroupProcessParameter_AsyncWriteComplete. That handler stops the
                            // countdown and either raises MixerProcessWriteComplete or writes
                            // again.
                            IOPCGroupProcessParameter.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(IOPCGroupProcessParameter_AsyncWriteComplete);
                            //写入超时监控
                            DountdownProcessParameter = new Dountdown(90);
                            // The timeout handler clears isProcessWrite and calls ProcessWrite
                            // again. This countdown is what ends a write whose completion callback
                            // never arrives.
                            DountdownProcessParameter.TimeElapsedComplete += new DountdownEventArgs(DountdownProcessParameter_TimeElapsedComplete);
                            #endregion

                        }
                        catch (Exception ex)
                        {
                            // A failure here is only logged. IOPCGroupProcessParameter or
                            // DountdownProcessParameter may then stay null, and the next
                            // ProcessWrite task throws inside its own try, where the catch resets
                            // isProcessWrite.
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                        }
                    };
                    // Runs after DoWork has returned and disposes the worker.
                    bw.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 写入工艺配方数据 </summary>
        public void ProcessWrite()
        {
            try
            {
                // isProcessWrite is true when no write is pending. While a write is in flight the
                // call only logs a line and returns, so a second request is dropped, not queued.
                if (!isProcessWrite)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("工艺步完工参数写入过程中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                    return;
                }
                // The item array is built from MixerRealTimeValueNotify.CurrentProcessConfig when
                // the task runs, not when ProcessWrite is called. Any change to the config before
                // then is what gets written.
                Action callbackHandler = () =>
                {
                    try
                    {
                        //存储日志内容
                        arrLog = new ArrayList();
                        // The array has room for nine values. The loop walks every item of the
                        // group, but only indexes below nine are filled. If the group has fewer
                        // than nine items, the trailing slots stay null and are passed to
                        // AsyncWrite as they are.
                        Item[] arrItem = new Item[9];
                        for (int i = 0; i < IOPCGroupProcessParameter.DeviceGroup.ListItems.Count; i++)
                        {
                            if (arrItem.Count() > i)
                            {
                                arrItem[i] = new Item();
                                // The ClientHandle is copied from the group's item so the written
                                // value is matched to the same OPC item. Only ClientHandle and
                                // Value are set on the new Item.
                                arrItem[i].ClientHandle = IOPCGroupProcessParameter.DeviceGroup.ListItems[i].ClientHandle;
                                // Values are picked by the item's Name, not by its position. The
                                // group's item order decides which array slot each value lands in,
                                // and a name not listed here leaves that slot's Value unset.
                                switch (IOPCGroupProcessParameter.DeviceGroup.ListItems[i].Name)
                                {
                                    case "Type":
                                        arrItem[i].Value = MixerRealTimeValueNotify.CurrentProcessConfig.Type;
                                        break;
                                    case "MixingTime":
                                        // Decimal values are scaled to an integer by the item's
                                        // DecimalDigit and floored. For example, MixingTime 12.57
                                        // with DecimalDigit 1 gives 12.57 × 10 = 125.7, and
                                        // Math.Floor turns that into 125, so digits beyond
                                        // DecimalDigit are dropped, not rounded.
                                        arrItem[i].Value = Math.Floor(MixerRealTimeValueNotify.CurrentProcessConfig.MixingTime * (decimal)Math.Pow(10, IOPCGroupProcessParameter.DeviceGroup.ListItems[i].DecimalDigit));
                                        break;
                                    case "Temperature":
                                        arrItem[i].Value = Math.Floor(MixerRealTimeValueNotify.CurrentProcessConfig.Temperature * (decimal)Math.Pow(10, IOPCGroupProcessParameter.DeviceGroup.ListItems[i].DecimalDigit));
                                        break;
                                    case "Speed":
                                        arrItem[i].Value = Math.Floor(MixerRealTimeValueNotify.CurrentProcessConfig.Speed * (decimal)Math.Pow(10, IOPCGroupProcessParameter.DeviceGroup.ListItems[i].DecimalDigit));
                                        break;
                                    case "Pressure":
                                        arrItem[i].Value = Math.Floor(MixerRealTimeValueNotify.CurrentProcessConfig.Pressure * (decimal)Math.Pow(10, IOPCGroupProcessParameter.DeviceGroup.ListItems[i].DecimalDigit));
                                        break;
                                    case "Condition":
                                        // Type, Condition and TippingBucketTime are written as
                                        // they are, with no DecimalDigit scaling, unlike the time,
                                        // temperature, speed and pressure values.
                                        arrItem[i].Value = MixerRealTimeValueNotify.CurrentProcessConfig.Condition;
                                        break;
                                    case "TippingBucketTime":
                                        arrItem[i].Value = MixerRealTimeValueNotify.CurrentProcessConfig.TippingBucketTime;
                                        break;
                                    case "DownTime":
                                        arrItem[i].Value = Math.Floor(MixerRealTimeValueNotify.CurrentProcessConfig.DownTime * (decimal)Math.Pow(10, IOPCGroupProcessParameter.DeviceGroup.ListItems[i].DecimalDigit));
                                        break;
                                    case "UpTime":
                                        arrItem[i].Value = Math.Floor(MixerRealTimeValueNotify.CurrentProcessConfig.UpTime * (decimal)Math.Pow(10, IOPCGroupProcessParameter.DeviceGroup.ListItems[i].DecimalDigit));
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        // Logs every value in its unscaled form together with the work order
                        // number and batch, so the log shows the config as the operator set it,
                        // not the integers sent to the controller.
                        arrLog.Add("工艺步序:" + MixerRealTimeValueNotify.CurrentProcessConfig.Type + ",混炼时间:" + MixerRealTimeValueNotify.CurrentProcessConfig.MixingTime + ",温度:" + MixerRealTimeValueNotify.CurrentProcessConfig.Temperature
                                    + ",转速:" + MixerRealTimeValueNotify.CurrentProcessConfig.Speed + ",压力:" + MixerRealTimeValueNotify.CurrentProcessConfig.Pressure + ",完成条件:" + MixerRealTimeValueNotify.CurrentProcessConfig.Condition
                                    + ",翻斗次数:" + MixerRealTimeValueNotify.CurrentProcessConfig.TippingBucketTime + ",下降时间:" + MixerRealTimeValueNotify.CurrentProcessConfig.DownTime + ",上升时间:" + MixerRealTimeValueNotify.CurrentProcessConfig.UpTime
                                    + ",工单号:" + CurrentWorkOrder.WorkOrderNo + ",批次号:" + CurrentWorkOrder.CurrentBatch);
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                        arrLog = new ArrayList();
                        arrLog.Add("开始写入工艺配方数据");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                        // The flag is cleared before the countdown starts and before the write is
                        // issued. Any ProcessWrite call that arrives while the write is pending is
                        // then rejected by the check at the top.
                        isProcessWrite = false;
                        // The countdown is started before AsyncWrite so that a write whose
                        // completion never arrives still leads to a retry through
                        // DountdownProcessParameter_TimeElapsedComplete.
                        DountdownProcessParameter.Start();
                        // The group's TransactionID is passed as the request handle. The
                        // completion handler for this group parses the handle but does not branch
                        // on it.
                        IOPCGroupProcessParameter.AsyncWrite(arrItem, IOPCGroupProcessParameter.DeviceGroup.TransactionID);

                        arrLog = new ArrayList();
                        arrLog.Add("写入工艺配方数据结束");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                    }
                    catch (Exception ex)
                    {
                        // If building or issuing the write throws, the flag is set back to true so
                        // a later ProcessWrite is accepted. The countdown may already be running
                        // at this point.
                        isProcessWrite = true;
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                    }
                };
                // Each call creates and starts its own Task, so ProcessWrite returns before any
                // value has been written.
                Task task = new Task(callbackHandler);
                task.Start();
            }
            catch (Exception ex)
            {
                // Only creating or starting the Task can land here. The flag is reset for the same
                // reason as inside the task.
                isProcessWrite = true;
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 工序工艺参数及完工参数写入 </summary>
        /// <param name="ItemValues">工位中的项</param> 
        private void IOPCGroupProcessParameter_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The countdown is stopped first so it cannot fire a second retry for a write that
                // has already answered.
                DountdownProcessParameter.Stop();
                int iRequestID;
                int.TryParse(requestHandle.ToString(), out iRequestID);
                // The flag is reset before the result is examined. The ProcessWrite retry in the
                // failure branch below would otherwise be rejected by its own in-flight check.
                isProcessWrite = true;
                // The write counts as successful when the array is non-null and no item has
                // ResultID false. An empty array also passes this test.
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(MixerRealTimeValueNotify.CurrentProcessConfig.Type + "," + MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage + ":工艺写入成功");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                    //工艺配方写入完成触发
                    if (MixerProcessWriteComplete != null)
                    {
                        // Raised on whichever thread delivered the OPC write callback. Subscribers
                        // are expected to go on from here, for example with ProcessStart.
                        MixerProcessWriteComplete();
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(MixerRealTimeValueNotify.CurrentProcessConfig.Type + "," + MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage + ":工艺写入失败,重新写入");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                    // Retries by calling ProcessWrite, which rebuilds every item from the current
                    // config. Each failed write therefore leads to another attempt with the latest
                    // values, and the loop continues until a write succeeds.
                    ProcessWrite();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 产线工艺参数写入超时处理 </summary>
        /// <param name="ActionEventArgs">超时参数</param> 
        private void DountdownProcessParameter_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // Runs when the 90-count countdown ends before the write callback. The flag is
                // cleared first so the ProcessWrite retry below is not rejected.
                isProcessWrite = true;
                arrLog = new ArrayList();
                arrLog.Add(MixerRealTimeValueNotify.CurrentProcessConfig.Type + "," + MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage + ":工艺写入失败,写入超时,重新写入");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                ProcessWrite();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        #endregion

        #region 工艺启动交握

        /// <summary> 初始化上位机与控制机交握 </summary>
        private void InitLoadProcessRun()
        {
            // Creates the "ProcessStart" request handshake on a BackgroundWorker and subscribes
            // its completion handler. Until this worker has run, ProcessStart does nothing.
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            //初始化上位机与控制机交握
                            IPCRequestHandshakeProcessRun = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, "ProcessStart");
                            IPCRequestHandshakeProcessRun.DeviceActionComplete += new DeviceActionEventArgs(IPCRequestHandshakeProcessRun_DeviceActionComplete);
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                        }
                    };
                    bw.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 工序工艺启动交握 </summary>
        public void ProcessStart()
        {
            try
            {
                // The handshake field is null until InitLoadProcessRun's worker has assigned it.
                // In that case the call returns silently, with no log line.
                if (IPCRequestHandshakeProcessRun != null)
                {
                    Action callbackHandler = () =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行工艺启动交握 Start");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                            arrLog = new ArrayList();
                            arrLog.Add(MixerRealTimeValueNotify.CurrentProcessConfig.Type + "," + MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage + ":工艺启动交握启动");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                            // Starts the handshake with the controller. The finish is reported
                            // separately through
                            // IPCRequestHandshakeProcessRun_DeviceActionComplete, not by this call
                            // returning.
                            IPCRequestHandshakeProcessRun.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                        }
                    };
                    Task task = new Task(callbackHandler);
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 上位机启动交握完成处理方法 </summary>
        /// <param name="ActionEventArgs">上位机标识位集合</param>
        private void IPCRequestHandshakeProcessRun_DeviceActionComplete(object ActionEventArgs)
        {
            // The handshake's payload is not examined. Every completion logs two lines and raises
            // MixerProcessStartComplete.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行工艺启动交握 Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                arrLog = new ArrayList();
                arrLog.Add(MixerRealTimeValueNotify.CurrentProcessConfig.Type + "," + MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage + ":工艺启动交握启动完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                //触发工艺启动交握完成
                if (MixerProcessStartComplete != null)
                {
                    // Raised with no arguments on the thread that delivered the handshake
                    // completion.
                    MixerProcessStartComplete();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        #endregion

        #region 工艺初始化交握

        /// <summary>
        /// Creates the handshake named "MixerProcessEnd" on a BackgroundWorker. ProcessInitialize
        /// drives it, and its completion raises MixerProcessInitializeComplete.
        /// </summary>
        private void InitLoadInitialize()
        {
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            //初始化上位机与控制机交握
                            IPCRequestHandshakeProcessInitialize = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, "MixerProcessEnd");
                            IPCRequestHandshakeProcessInitialize.DeviceActionComplete += new DeviceActionEventArgs(IPCRequestHandshakeProcessInitialize_DeviceActionComplete);
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                        }
                    };
                    bw.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 工艺初始化交握 </summary>
        public void ProcessInitialize(bool isExecuteProcessEnd)
        {
            try
            {
                // The argument is stored in a field before the handshake starts. The completion
                // handler passes it back through MixerProcessInitializeComplete. A second call
                // before the first completes overwrites it, and both completions then report the
                // later value.
                this.isExecuteProcessEnd = isExecuteProcessEnd;
                if (IPCRequestHandshakeProcessInitialize != null)
                {
                    Action callbackHandler = () =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行工艺初始化交握 Start");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                            // Starts the initialize handshake. Its end arrives in
                            // IPCRequestHandshakeProcessInitialize_DeviceActionComplete.
                            IPCRequestHandshakeProcessInitialize.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                        }
                    };
                    Task task = new Task(callbackHandler);
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 上位机工艺初始化复位交握完成处理方法 </summary>
        /// <param name="ActionEventArgs">上位机标识位集合</param>
        private void IPCRequestHandshakeProcessInitialize_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行工艺初始化交握 Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                //触发PlC工艺初始化交握
                if (MixerProcessInitializeComplete != null)
                {
                    // Passes back the isExecuteProcessEnd value stored by the most recent
                    // ProcessInitialize call.
                    MixerProcessInitializeComplete(isExecuteProcessEnd);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        #endregion

        #region 工位复归

        /// <summary>
        /// Builds the reset path on a BackgroundWorker in two parts: the "PCMixerControlReset"
        /// write group with its countdown, which PCControlReset uses, and the "MixerReset"
        /// handshake, which MixerReset uses once that write has succeeded.
        /// </summary>
        private void InitLoadResetRun()
        {
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            #region 产线PC写入复位指令初始化

                            // Write completions for this group go to
                            // IOPCGroupPCControlReset_AsyncWriteComplete, which decides from the
                            // request handle whether a system or a process reset follows.
                            IOPCGroupPCControlReset = IOPCServer.CreateGroup(IDeviceChannel, "PCMixerControlReset");
                            IOPCGroupPCControlReset.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(IOPCGroupPCControlReset_AsyncWriteComplete);
                            //写入超时监控
                            DountdownPCControlReset = new Dountdown(90);
                            DountdownPCControlReset.TimeElapsedComplete += new DountdownEventArgs(DountdownPCControlReset_TimeElapsedComplete);

                            #endregion

                            //初始化上位机与控制机交握
                            IPCRequestHandshakeResetRun = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, "MixerReset");
                            // If an exception is thrown before this line,
                            // IPCRequestHandshakeResetRun stays null, and MixerReset then returns
                            // without starting the handshake.
                            IPCRequestHandshakeResetRun.DeviceActionComplete += new DeviceActionEventArgs(IPCRequestHandshakeResetRun_DeviceActionComplete);
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                        }
                    };
                    bw.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 写入密炼机复位点位值 </summary>
        public void PCControlReset(bool value)
        {
            try
            {
                // isPCControlReset is true when no reset write is pending. A call made while one
                // is in flight is logged and dropped, whichever value it carries.
                if (!isPCControlReset)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("复归初始化所有点位过程中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                    return;
                }
                Action callbackHandler = () =>
                {
                    try
                    {
                        // Called before the item list is passed to AsyncWrite. The values written
                        // are whatever this call leaves in the group's items.
                        IOPCGroupPCControlReset.ResetDeviceGroupValue();
                        arrLog = new ArrayList();
                        arrLog.Add("开始复归初始化所有点位");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                        // Cleared before the countdown and the write, so overlapping reset
                        // requests are rejected until the completion or timeout handler sets it
                        // back.
                        isPCControlReset = false;
                        // The value is handed to the countdown. The timeout handler reads it back
                        // as the first element of its argument array and repeats the reset in the
                        // same mode.
                        DountdownPCControlReset.Start(value);
                        // The mode travels in the request handle. With true the handle is
                        // TransactionID; with false it is TransactionID + 1. For example, with
                        // TransactionID 7, a system reset is sent as 7 and a process reset as 8,
                        // and the completion handler compares the handle against 7.
                        IOPCGroupPCControlReset.AsyncWrite(IOPCGroupPCControlReset.DeviceGroup.ListItems.ToArray(), value ? IOPCGroupPCControlReset.DeviceGroup.TransactionID : IOPCGroupPCControlReset.DeviceGroup.TransactionID + 1);
                        arrLog = new ArrayList();
                        arrLog.Add("复归初始化所有点位结束");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                    }
                };
                Task task = new Task(callbackHandler);
                task.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        private void IOPCGroupPCControlReset_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The countdown is stopped first so a late timeout cannot issue a second reset
                // write.
                DountdownPCControlReset.Stop();
                int iRequestID;
                int.TryParse(requestHandle.ToString(), out iRequestID);
                // The flag is set back before branching so the PCControlReset retries in the
                // failure branch are accepted.
                isPCControlReset = true;
                // Success needs a non-null array with no item whose ResultID is false. An empty
                // array counts as success and goes on to MixerReset.
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC复归初始化所有点位 成功");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                    // A handle that parses to TransactionID means PCControlReset(true) was used.
                    // Any other value, including TransactionID + 1 or an unparsable handle that
                    // leaves iRequestID at 0, is treated as the process reset.
                    if (iRequestID == IOPCGroupPCControlReset.DeviceGroup.TransactionID)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("启动系统复归");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                        // Only a successful reset write starts the reset handshake. true becomes
                        // boolMixerReset and comes back through MixerResetComplete.
                        MixerReset(true);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("启动工艺复归");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                        MixerReset(false);
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC复归初始化所有点位 失败");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                    // A failed write is retried with the same mode, decoded from the handle
                    // exactly as in the success branch. Repeated failures keep retrying.
                    if (iRequestID == IOPCGroupPCControlReset.DeviceGroup.TransactionID)
                    {
                        PCControlReset(true);
                    }
                    else
                    {
                        PCControlReset(false);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        private void DountdownPCControlReset_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // The flag is reset even when no retry follows, so a later PCControlReset is
                // accepted.
                isPCControlReset = true;
                // A retry needs the mode that PCControlReset passed to Start. With a null or empty
                // argument array, the timeout is only absorbed, without a log line or a retry.
                if (ActionEventArgs != null && ActionEventArgs.Count() > 0)
                {
                    // The cast assumes the first element is the bool given to
                    // DountdownPCControlReset.Start; any other type throws and is logged by the
                    // catch below.
                    bool value = (bool)ActionEventArgs[0];
                    arrLog = new ArrayList();
                    arrLog.Add("PC复归初始化所有点位 失败,写入超时");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                    PCControlReset(value);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 工位复归 </summary>
        private void MixerReset(bool boolMixerReset)
        {
            try
            {
                // Stored before the handshake starts and reported later through
                // MixerResetComplete. true is passed after a system-reset write and false after a
                // process-reset write.
                this.boolMixerReset = boolMixerReset;
                if (IPCRequestHandshakeResetRun != null)
                {
                    Action callbackHandler = () =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行密炼机复归交握 Start");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                            // Starts the "MixerReset" handshake. Completion arrives in
                            // IPCRequestHandshakeResetRun_DeviceActionComplete.
                            IPCRequestHandshakeResetRun.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                        }
                    };
                    Task task = new Task(callbackHandler);
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 上位机复位交握完成处理方法 </summary>
        /// <param name="ActionEventArgs">上位机标识位集合</param>
        private void IPCRequestHandshakeResetRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // The handshake payload is ignored. The handler logs the completion and reports
                // the stored reset mode.
                arrLog = new ArrayList();
                arrLog.Add("PC 执行密炼机复归交握 Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");


                //触发复归完成
                if (MixerResetComplete != null)
                {
                    // Carries boolMixerReset as set by the latest MixerReset call, so subscribers
                    // can tell a system reset (true) from a process reset (false).
                    MixerResetComplete(boolMixerReset);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        #endregion

        #region 工艺继续交握

        /// <summary>
        /// Creates the "MixerProcessContinue" handshake on a BackgroundWorker. ProcessContinue
        /// starts it, and its completion raises MixerProcessContinueComplete.
        /// </summary>
        private void InitLoadContinue()
        {
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            //初始化上位机与控制机交握
                            IPCRequestHandshakeProcessContinue = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, "MixerProcessContinue");
                            IPCRequestHandshakeProcessContinue.DeviceActionComplete += new DeviceActionEventArgs(IPCRequestHandshakeProcessContinue_DeviceActionComplete);
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                        }
                    };
                    bw.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 工艺继续交握 </summary>
        public void ProcessContinue()
        {
            try
            {
                // Returns silently while the continue handshake has not been created yet.
                if (IPCRequestHandshakeProcessContinue != null)
                {
                    Action callbackHandler = () =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行工艺继续交握 Start");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                            // Starts the continue handshake. The handshake's completion event
                            // reports its end, separately from this call.
                            IPCRequestHandshakeProcessContinue.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                        }
                    };
                    Task task = new Task(callbackHandler);
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 上位机工艺继续交握完成处理方法 </summary>
        /// <param name="ActionEventArgs">上位机标识位集合</param>
        private void IPCRequestHandshakeProcessContinue_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Logs the completion and raises MixerProcessContinueComplete without examining
                // the payload.
                arrLog = new ArrayList();
                arrLog.Add("PC 执行工艺继续交握 Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");


                //触发继续完成
                if (MixerProcessContinueComplete != null)
                {
                    MixerProcessContinueComplete();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        #endregion

        #region 工艺取消交握

        /// <summary>
        /// Creates the "MixerProcessCancel" handshake on a BackgroundWorker. ProcessCancel starts
        /// it, and its completion raises MixerProcessCancelComplete.
        /// </summary>
        private void InitLoadCancel()
        {
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            //初始化上位机与控制机交握
                            IPCRequestHandshakeProcessCancel = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, "MixerProcessCancel");
                            IPCRequestHandshakeProcessCancel.DeviceActionComplete += new DeviceActionEventArgs(IPCRequestHandshakeProcessCancel_DeviceActionComplete);
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                        }
                    };
                    bw.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 工艺取消交握 </summary>
        public void ProcessCancel()
        {
            try
            {
                // Returns silently while the cancel handshake has not been created yet.
                if (IPCRequestHandshakeProcessCancel != null)
                {
                    Action callbackHandler = () =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行工艺取消交握 Start");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                            // Starts the cancel handshake. Its end is reported by
                            // IPCRequestHandshakeProcessCancel_DeviceActionComplete.
                            IPCRequestHandshakeProcessCancel.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                        }
                    };
                    Task task = new Task(callbackHandler);
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 上位机工艺取消交握完成处理方法 </summary>
        /// <param name="ActionEventArgs">上位机标识位集合</param>
        private void IPCRequestHandshakeProcessCancel_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Logs the completion and raises MixerProcessCancelComplete. The payload is not
                // examined.
                arrLog = new ArrayList();
                arrLog.Add("PC 执行工艺取消交握 Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                //触发取消完成
                if (MixerProcessCancelComplete != null)
                {
                    MixerProcessCancelComplete();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 暂停 </summary>
        /// <param name="ActionEventArgs">上位机标识位集合</param>
        private void IMonitorDevicePause_DeviceActionComplete(object ActionEventArgs)
        {
            // The monitored value is compared as text. Only a value whose ToString() is exactly
            // "1" raises MixerProcessPauseComplete, and any other value, such as "0", is ignored
            // with no log line.
            if (ActionEventArgs.ToString() == "1")
            {
                //触发暂停完成
                if (MixerProcessPauseComplete != null)
                {
                    MixerProcessPauseComplete();
                }
            }
        }

        #endregion

        #region 工艺完工参数获取
        /// <summary> 初始化密炼机工艺参数获取值 </summary>
        private void InitLoadGetProcessParameter()
        {
            // Creates two groups on one BackgroundWorker. "MixerProcessComplete" is read on
            // request by GetProcessCompleteParameter, under a 90-count countdown.
            // "MixerChartRealValue" pushes data changes to ChartRealValueDataChangeEventHandler.
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            #region 初始化混炼机工艺完工参数读取工位
                            //混炼机工艺完工参数读取工位
                            IOPCGroupProcessCompleteParameter = IOPCServer.CreateGroup(IDeviceChannel, "MixerProcessComplete");
                            // Read completions from this group go to
                            // IOPCGroupProcessCompleteParameter_AsyncReadComplete, which turns the
                            // items into a ProcessConfigModel or reads again.
                            IOPCGroupProcessCompleteParameter.AsyncReadComplete += new AsyncReadCompleteEventHandler(IOPCGroupProcessCompleteParameter_AsyncReadComplete);
                            //读取超时监控
                            DountdownProcessCompleteParameter = new Dountdown(90);
                            DountdownProcessCompleteParameter.TimeElapsedComplete += new DountdownEventArgs(DountdownProcessCompleteParameter_TimeElapsedComplete);
                            #endregion

                            #region 初始化混炼机实时图表数据读取工位
                            // Unlike the other groups, this one is given its data-change handler
                            // at creation. Its values arrive unrequested and are never read
                            // through AsyncRead.
                            IOPCGroupChartRealValue = IOPCServer.CreateGroup(IDeviceChannel, "MixerChartRealValue", new DataChangeEventHandler(ChartRealValueDataChangeEventHandler));
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                        }
                    };
                    bw.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 手动获取工艺完工参数 </summary>
        public void GetProcessCompleteParameter()
        {
            try
            {
                // isProcessCompleteParameter is true when no read is pending. A call made while
                // one is in flight is logged and dropped.
                if (!isProcessCompleteParameter)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("工艺步完工参数读取过程中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                    return;
                }
                Action callbackHandler = () =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("开始读取工艺步完工参数");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");

                        // The flag is cleared, then the countdown is started, then the read is
                        // issued, so a read that never completes still leads to a retry through
                        // the timeout handler.
                        isProcessCompleteParameter = false;
                        DountdownProcessCompleteParameter.Start();
                        // Passes null for the item list and the group's TransactionID as the
                        // request handle. The completion handler does not examine the handle.
                        IOPCGroupProcessCompleteParameter.AsyncRead(null, IOPCGroupProcessCompleteParameter.DeviceGroup.TransactionID);

                        arrLog = new ArrayList();
                        arrLog.Add("读取工艺步完工参数结束");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                    }
                    catch (Exception ex)
                    {
                        // If starting the read throws, the flag is set back so a later call is
                        // accepted.
                        isProcessCompleteParameter = true;
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                    }
                };
                Task task = new Task(callbackHandler);
                task.Start();
            }
            catch (Exception ex)
            {
                isProcessCompleteParameter = true;
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 工艺完工参数读取 </summary>
        /// <param name="ItemValues">工位中的项</param>
        private void IOPCGroupProcessCompleteParameter_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The countdown is stopped and the flag reset before anything else, so the retry
                // in the failure branch is not rejected and a late timeout cannot add another
                // read.
                DountdownProcessCompleteParameter.Stop();
                isProcessCompleteParameter = true;
                // Success needs a non-null array with no item whose ResultID is false. An empty
                // array succeeds and yields a model with only work order, batch and SN filled.
                if (ItemValues != null && ItemValues.Where(b => b.ResultID == false).Count() == 0)
                {
                    // Keyed by each item's ClientHandle. Two items with the same handle make Add
                    // throw, and the catch below logs it, so no event is raised for that read.
                    Dictionary<int, double> dicItemValue = new Dictionary<int, double>();/*临时存储项值*/
                    foreach (Item dev in ItemValues)
                    {
                        // Each raw value is scaled down by its DecimalDigit. For example,
                        // DecimalValue 1253 with DecimalDigit 1 gives 1253 / 10 = 125.3.
                        dicItemValue.Add(dev.ClientHandle, dev.DecimalValue / Math.Pow(10, dev.DecimalDigit));
                    }
                    // The model is built and the event raised on a separate Task, so this callback
                    // returns before ProcessCompleteParameter fires.
                    UpdateProcessCompleteParameter(dicItemValue);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取工艺完工参数失败，重新获取");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                    // Retries the whole read. Every failed read leads to another
                    // GetProcessCompleteParameter call.
                    GetProcessCompleteParameter();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 工艺完工参数读取超时处理 </summary>
        /// <param name="ActionEventArgs">超时参数</param>
        private void DountdownProcessCompleteParameter_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // Runs when the countdown ends before a read completion arrives. The flag is reset
                // first so the retry below is accepted.
                isProcessCompleteParameter = true;
                arrLog = new ArrayList();
                arrLog.Add("获取工艺完工参数失败,读取超时,重新获取");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Produce, "process");
                GetProcessCompleteParameter();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary> 更新工艺完工参数 </summary>
        /// <param name="dItemValues">项值</param>
        private void UpdateProcessCompleteParameter(Dictionary<int, double> dItemValues)
        {
            // Maps the scaled values onto a new ProcessConfigModel by ClientHandle and raises
            // ProcessCompleteParameter from a Task.
            try
            {
                Action callbackHandler = () =>
                {
                    try
                    {

                        // Work order number and batch come from CurrentWorkOrder and SN from the
                        // current process config, as they are when the task runs, not from the
                        // values read.
                        ProcessConfigModel processConfigModel = new ProcessConfigModel();
                        processConfigModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                        processConfigModel.Batch = CurrentWorkOrder.CurrentBatch;
                        processConfigModel.SN = MixerRealTimeValueNotify.CurrentProcessConfig.SN;
                        //循环读取到的项
                        foreach (int key in dItemValues.Keys)
                        {
                            switch (key)
                            {
                                // Handles 1, 7, 8 and 9 are read but not copied into the model.
                                // Handles outside 1–11 fall to default and are ignored too.
                                case 1:/*混炼步序*/
                                    break;
                                case 2:/*混炼时间*/
                                    // The scaled double is cast to decimal. For example, 125.3
                                    // becomes 125.3m, with no further rounding here.
                                    processConfigModel.MixingTime = (decimal)dItemValues[key];
                                    break;
                                case 3:/*混炼温度*/
                                    processConfigModel.Temperature = (decimal)dItemValues[key];
                                    break;
                                case 4:/*混炼转速*/
                                    processConfigModel.Speed = (decimal)dItemValues[key];
                                    break;
                                case 5:/*混炼压力*/
                                    processConfigModel.Pressure = (decimal)dItemValues[key];
                                    break;
                                case 6:/*工艺完成条件*/
                                    // The cast to int truncates toward zero. A scaled value of 2.0
                                    // gives 2, and 2.9 would also give 2.
                                    processConfigModel.Condition = (int)dItemValues[key];
                                    break;
                                case 7:/*翻斗次数*/
                                    break;
                                case 8:/*下降时间*/
                                    break;
                                case 9:/*上升时间*/
                                    break;
                                case 10:/*电流*/
                                    // Current and Power are filled here from handles 10 and 11,
                                    // the same handles the chart handler maps to current and
                                    // power.
                                    processConfigModel.Current = (decimal)dItemValues[key];
                                    break;
                                case 11:/*功率*/
                                    processConfigModel.Power = (decimal)dItemValues[key];
                                    break;
                                default:
                                    break;
                            }
                        }
                        //触发工艺完工参数完成
                        if (ProcessCompleteParameter != null) { ProcessCompleteParameter(processConfigModel); }
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
                    }
                };
                Task task = new Task(callbackHandler);
                task.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }

        /// <summary>
        /// Copies live readings into MixerRealTimeValueNotify.mixerRealTimeParameterNotify by
        /// ClientHandle. Only time, temperature, speed, pressure, current and power (handles 2–5,
        /// 10, 11) are used, and handles 1 and 6–9 are ignored.
        /// </summary>
        private void ChartRealValueDataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            try
            {
                // A null values array is skipped. An item whose ResultID is false or whose Quality
                // is not "good" in any letter case leaves its field unchanged, so the last good
                // reading stays in place.
                if (values != null)
                {
                    foreach (Item item in values)
                    {
                        switch (item.ClientHandle)
                        {
                            case 1:/*步序*/
                                break;
                            case 2:/*时间*/
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // The value is divided by 10^DecimalDigit as a double, turned
                                    // into a string and parsed as decimal. For example,
                                    // DecimalValue 452 with DecimalDigit 1 gives 45.2, which is
                                    // parsed to 45.2m.
                                    MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Time = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());
                                }
                                break;
                            case 3:/*温度*/
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Temperature = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());
                                }
                                break;
                            case 4:/*转速*/
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Speed = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());
                                }
                                break;
                            case 5:/*压力*/
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Pressure = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());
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
                            // Handle 10 fills Current with the same good-quality check and scaling
                            // as the cases above.
                            case 10:/*电流*/
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Current = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());
                                }
                                break;
                            case 11:/*功率*/
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Power = decimal.Parse((item.DecimalValue / Math.Pow(10, item.DecimalDigit)).ToString());
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Device);
            }
        }
        #endregion

        /// <summary>
        /// Sets the three in-flight flags back to true, so the next ProcessWrite, PCControlReset or
        /// GetProcessCompleteParameter call is accepted. It changes no other field.
        /// </summary>
        public void Dispose()
        {
            isPCControlReset = true;
            isProcessCompleteParameter = true;
            isProcessWrite = true;
        }
    }
}
