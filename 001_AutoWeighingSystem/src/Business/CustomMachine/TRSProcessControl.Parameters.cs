/*
 * Records a mixer step's parameters as database rows and drives the mixer state display. At step
 * start, the set values come from RealTimeValue.processNotify.CurrentProcess. At completion, the
 * actual values come from a ProcessParameters argument. Discharge start and end are recorded as
 * timestamps. Each row repeats the same WorkOrderNo, Batch, ProcessType and ProcessSN, and is told
 * apart by its AttributeGroup and AttributeID pair. Each method gathers its rows into one list and
 * passes the list to AddProcessTypeRecord, which writes through b_Process on a BackgroundWorker
 * thread. Most callers then call AddProcessDataCollection without waiting for that write.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using AutoScale.Model.XML;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.CustomData;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.CustomScale;
using DeviceService;
using System.IO.Ports;
using AutoScale.Model.AWS;
using System.ComponentModel;
using AutoScale.BLL.AWS;
using AutoScale.Model;
using Common;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 类 TRSProcessControl
    /// </summary>
    public partial class TRSProcessControl : CustomTemplate
    {
        /// <summary>
        /// 喂胶队列
        /// </summary>
        protected List<CallSelectModel> RubberFeedingQueue = new List<CallSelectModel>();

        #region 工艺

        /// <summary>
        /// Writes nine rows. The first is ProcessTime/Start with the current time. The other eight
        /// are the step's configured values under AttributeID "Setting": Time, Speed, Pressure,
        /// Temperature, Condition, TippingBucketTime, DownTime and UpTime. Every value is read from
        /// RealTimeValue.processNotify when the method is called, so it must run while
        /// CurrentProcess is still the step that is starting. If any read throws, for example
        /// because processNotify or CurrentProcess is null, the error is logged and none of the
        /// rows are queued.
        /// </summary>
        protected void OnMixerProcessStartParameter()
        {
            try
            {
                #region 开始工艺参数

                // Collecting the rows in one list lets a single background write store them all.
                List<ProcessTypeRecordModel> listProcessTypeRecordModels = new List<ProcessTypeRecordModel>();

                // This instance is replaced before it is used. Each block below assigns its own
                // new record.
                ProcessTypeRecordModel processTypeRecordModel = new ProcessTypeRecordModel();

                #region 工艺时间

                // A fresh object for each row matters. Reusing one instance would add the same
                // reference nine times, and every row would end up holding the last block's
                // values.
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "ProcessTime";
                processTypeRecordModel.AttributeID = "Start";
                processTypeRecordModel.AttributeName = "工艺开始时间";
                // DateTime.Now.ToString() gives local time in the current culture's format, so the
                // stored text depends on the machine's regional settings.
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);

                #endregion

                #region 时间

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Time";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "时间";
                // "Setting" marks the configured value. OnMixerProcessCompleteParameter writes the
                // measured value under the same AttributeGroup with AttributeID "Actual", so the
                // two can be paired by group.
                processTypeRecordModel.AttributeValue = RealTimeValue.processNotify.CurrentProcess.MixingTime.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);

                #endregion

                #region 转速

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Speed";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "转速";
                processTypeRecordModel.AttributeValue = RealTimeValue.processNotify.CurrentProcess.Speed.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);
                #endregion

                #region 压力

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Pressure";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "压力";
                processTypeRecordModel.AttributeValue = RealTimeValue.processNotify.CurrentProcess.Pressure.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);
                #endregion

                #region 温度

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Temperature";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "温度";
                processTypeRecordModel.AttributeValue = RealTimeValue.processNotify.CurrentProcess.Temperature.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);
                #endregion

                #region 完成条件

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "Condition";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "完成条件";
                processTypeRecordModel.AttributeValue = RealTimeValue.processNotify.CurrentProcess.Condition.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);
                #endregion

                #region 翻斗次数

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "TippingBucketTime";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "翻斗次数";
                processTypeRecordModel.AttributeValue = RealTimeValue.processNotify.CurrentProcess.TippingBucketTime.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);
                #endregion

                #region 下降时间

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "DownTime";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "下降时间";
                processTypeRecordModel.AttributeValue = RealTimeValue.processNotify.CurrentProcess.DownTime.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);
                #endregion

                #region 上升时间

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "UpTime";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "上升时间";
                processTypeRecordModel.AttributeValue = RealTimeValue.processNotify.CurrentProcess.UpTime.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);
                #endregion

                // AddProcessTypeRecord returns before the rows are stored, so
                // AddProcessDataCollection runs without waiting for that write to finish.
                AddProcessTypeRecord(listProcessTypeRecordModels);
                AddProcessDataCollection();
                #endregion 
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller carries on as if the
                // step had been recorded.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Writes eight rows for a finished step, all under AttributeID "Actual". They are a
        /// timestamp, then Time, Speed, Pressure, Temperature, Condition, Current and Power.
        /// Identity fields and values come from the processParameters argument, not from
        /// RealTimeValue, so the rows describe whatever snapshot the caller passes. Current and
        /// Power are recorded only here. TippingBucketTime, DownTime and UpTime are recorded only
        /// at start.
        /// </summary>
        protected void OnMixerProcessCompleteParameter(ProcessParameters processParameters)
        {
            try
            {
                #region 结束工艺参数

                List<ProcessTypeRecordModel> listProcessTypeRecordModels = new List<ProcessTypeRecordModel>();

                ProcessTypeRecordModel processTypeRecordModel = new ProcessTypeRecordModel();

                #region 工艺时间

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;

                // The step type picks the timestamp's AttributeID. Types 1, 2 and 3 give
                // ProcessTime/Complete. Any other type, for example 5, gives ProcessTime/End, the
                // same pair that OnMixerDischargingEndTime writes.
                switch (processParameters.Type)
                {
                    case 1:
                    case 2:
                    case 3: 
                        processTypeRecordModel.AttributeGroup = "ProcessTime";
                        processTypeRecordModel.AttributeID = "Complete";
                        processTypeRecordModel.AttributeName = "工艺完成时间";
                        break;
                    default: 
                        processTypeRecordModel.AttributeGroup = "ProcessTime";
                        processTypeRecordModel.AttributeID = "End";
                        processTypeRecordModel.AttributeName = "工艺结束时间";
                        break;
                }

                
                // The timestamp is the moment of this call, not a time taken from
                // processParameters.
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);

                #endregion

                #region 时间

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Time";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "时间";
                processTypeRecordModel.AttributeValue = processParameters.Time.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);

                #endregion

                #region 转速

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Speed";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "转速";
                processTypeRecordModel.AttributeValue = processParameters.Speed.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);
                #endregion

                #region 压力

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Pressure";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "压力";
                processTypeRecordModel.AttributeValue = processParameters.Pressure.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);
                #endregion

                #region 温度

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Temperature";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "温度";
                processTypeRecordModel.AttributeValue = processParameters.Temperature.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);
                #endregion

                #region 完成条件

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Condition";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "完成条件";
                processTypeRecordModel.AttributeValue = processParameters.Condition.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);
                #endregion

                #region 电流

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Current";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "电流";
                processTypeRecordModel.AttributeValue = processParameters.Current.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);
                #endregion

                #region 功率

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = processParameters.WorkOrderNo;
                processTypeRecordModel.Batch = processParameters.Batch;
                processTypeRecordModel.ProcessType = processParameters.Type;
                processTypeRecordModel.ProcessSN = processParameters.SN;
                processTypeRecordModel.AttributeGroup = "Power";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "功率";
                processTypeRecordModel.AttributeValue = processParameters.Power.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);

                #endregion

                // As at start, the background write may still be running when
                // AddProcessDataCollection is called.
                AddProcessTypeRecord(listProcessTypeRecordModels);
                AddProcessDataCollection();
                #endregion 
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 排料开始时间
        /// </summary>
        protected void OnMixerDischargingStartTime()
        {
            // Writes a single DischargingTime/Start row for the current process and, unlike the
            // other recording methods, does not call AddProcessDataCollection.
            try
            {
                List<ProcessTypeRecordModel> listProcessTypeRecordModels = new List<ProcessTypeRecordModel>();

                ProcessTypeRecordModel processTypeRecordModel = new ProcessTypeRecordModel();

                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "DischargingTime";
                processTypeRecordModel.AttributeID = "Start";
                processTypeRecordModel.AttributeName = "排料开始时间";
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);

                AddProcessTypeRecord(listProcessTypeRecordModels);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 排料结束时间
        /// </summary>
        protected void OnMixerDischargingEndTime()
        {
            // Writes two rows, DischargingTime/End and ProcessTime/End, both keyed to the process
            // in RealTimeValue at the time of the call.
            try
            {
                List<ProcessTypeRecordModel> listProcessTypeRecordModels = new List<ProcessTypeRecordModel>();

                ProcessTypeRecordModel processTypeRecordModel = new ProcessTypeRecordModel();

                // As in the other methods, this replaces the unused instance created just above.
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "DischargingTime";
                processTypeRecordModel.AttributeID = "End";
                processTypeRecordModel.AttributeName = "排料结束时间";
                // Each row calls DateTime.Now separately, so the two end times can differ by a few
                // ticks. They are not one shared value.
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);

                // Marks the end of the whole step. For step types outside 1 to 3,
                // OnMixerProcessCompleteParameter writes the same ProcessTime/End pair.
                processTypeRecordModel = new ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
                processTypeRecordModel.Batch = RealTimeValue.processNotify.CurrentBatch;
                processTypeRecordModel.ProcessType = RealTimeValue.processNotify.CurrentProcess.Type;
                processTypeRecordModel.ProcessSN = RealTimeValue.processNotify.CurrentProcess.SN;
                processTypeRecordModel.AttributeGroup = "ProcessTime";
                processTypeRecordModel.AttributeID = "End";
                processTypeRecordModel.AttributeName = "工艺结束时间";
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();

                listProcessTypeRecordModels.Add(processTypeRecordModel);

                AddProcessTypeRecord(listProcessTypeRecordModels);
                // The database call is still pending here, as in the other methods.
                AddProcessDataCollection();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 新增工艺记录数据，采用backgroundWorker 执行，不影响UI界面
        /// </summary>
        /// <param name="ListProcessTypeRecordModels"></param>
        protected void AddProcessTypeRecord(List<ProcessTypeRecordModel> ListProcessTypeRecordModels)
        {
            // Declared outside the using statement so the RunWorkerCompleted handler can capture
            // it and call Dispose when the work ends.
            BackgroundWorker backgroundWorker;

            try
            {
                // The using block exits right after RunWorkerAsync, while the work is usually
                // still running. The completed handler then calls Dispose a second time.
                using (backgroundWorker = new BackgroundWorker())
                {
                    // DoWork runs on a thread-pool thread, so b_Process.AddProcessTypeRecord must not
                    // touch WPF controls. The list is captured by reference, so callers must not
                    // change it after this call.
                    backgroundWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        b_Process.AddProcessTypeRecord(ListProcessTypeRecordModels);

                        // Nothing reads this result. An exception thrown by
                        // b_Process.AddProcessTypeRecord does not reach the catch below. It is stored in
                        // the completed event's Error, which is not checked, so a failed insert
                        // leaves no log entry.
                        args.Result = 0;
                    };

                    // RunWorkerCompleted is raised through the SynchronizationContext captured by
                    // RunWorkerAsync. When this method is called from the WPF UI thread, the
                    // handler runs back on that thread.
                    backgroundWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        backgroundWorker.Dispose();
                    };

                    // RunWorkerAsync returns at once, so the catch below covers only creating and
                    // starting the worker, not the database insert.
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Reached only if setting up the worker fails.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 删除异常系统关闭产生的工艺记录
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Batch"></param>
        protected void DeletePossibleProcessRemains(string WorkOrderNo, int Batch)
        {
            // Uses the same fire-and-forget pattern as AddProcessTypeRecord, with the work order
            // number and batch captured for the worker thread. Each call gets its own worker, so a
            // delete and a later AddProcessTypeRecord for the same work order and batch are not
            // ordered against each other.
            BackgroundWorker backgroundWorker;

            try
            {
                using (backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        // Runs on a thread-pool thread. An exception here goes into the completed
                        // event's Error, which is not read, so it is neither logged nor shown.
                        b_Process.DeletePossibleProcessRemains(WorkOrderNo, Batch);

                        // The result is set but never read.
                        args.Result = 0;
                    };

                    backgroundWorker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        // Same self-disposal as in AddProcessTypeRecord.
                        backgroundWorker.Dispose();
                    };

                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Covers only the worker setup, not the delete itself.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        #endregion 工艺参数

        #region 属性参数

        #region 工艺

        /// <summary>
        /// 混炼工艺执行流程
        /// </summary>
        public RunningState runningStateProcess = RunningState.Error;
        /// <summary>
        /// Backing field of MStateProcess. The displayed state lives in runningStateProcess, which
        /// starts as Error until SetMixerState first runs.
        /// </summary>
        private RunningState _MStateProcess = RunningState.IDLE;

        /// <summary>
        /// 转速1
        /// </summary>
        private decimal RotatingSpeed01 = 0;

        /// <summary>
        /// 升温时间1
        /// </summary>
        private decimal TemperatureRiseTime01 = 0;


        /// <summary>
        /// 转速2
        /// </summary>
        private decimal RotatingSpeed02 = 0;

        /// <summary>
        /// 升温时间2
        /// </summary>
        private decimal TemperatureRiseTime02 = 0;

        /// <summary>
        /// 间隔
        /// </summary>
        private decimal Intervals = 2;

        /// <summary>
        /// 转速变化量
        /// </summary>
        private decimal RotateSpeedChangeRange = 5;

        /// <summary>
        /// 比例增益
        /// </summary>
        private decimal OutputGain = 0;

        /// <summary>
        /// 转换系数
        /// </summary>
        private decimal ConversionFactor = 1;

        /// <summary>
        /// 温度容差
        /// </summary>
        private decimal TemperatureTolerance = 0.2m;

        /// <summary>
        /// 最大转速
        /// </summary>
        private decimal MaxRotatingSpeed = 35;

        /// <summary>
        /// 方程式因子1
        /// </summary>
        private decimal EquationFactor01 = 1;

        /// <summary>
        /// 方程式因子2
        /// </summary>
        private decimal EquationFactor02 = 0;

        /// <summary>
        /// 转速
        /// </summary>
        private decimal RotatingSpeed = 0;

        /// <summary>
        ///  初始速度
        /// </summary>
        private decimal InitialRotatingSpeed = 0;

        /// <summary>
        /// 升温时间
        /// </summary>
        private decimal TemperatureRiseTime = 0;

        /// <summary>
        /// 温度
        /// </summary>
        private decimal Temperature = 0;

        /// <summary>
        /// 初始温度
        /// </summary>
        private decimal InitialTemperature = 0;

        /// <summary>
        /// 目标速度
        /// </summary>
        private decimal TargetTemperatureSpeed = 1;

        /// <summary>
        /// 温控仪与处理器通讯的数据
        /// </summary>
        private List<TRS_DataCollection> listTRS_DataCollection = new List<TRS_DataCollection>();

        /// <summary>
        /// 温控仪工步数据
        /// </summary>
        private List<TRS_StepData> listTRS_StepData = new List<TRS_StepData>();

        /// <summary>
        /// 定时器
        /// </summary>
        System.Threading.Timer TRSTimer = null;

        /// <summary>
        /// 设置混炼机为待机状态
        /// </summary>
        private bool isMixerPasuse = false;

        /// <summary>
        /// Adds nothing to the base class behaviour. The override only forwards to it.
        /// </summary>
        protected override void OnUpdateWorkOrderState(AutoScale.Model.WorkOrderModel workOrderModel)
        {
            base.OnUpdateWorkOrderState(workOrderModel);
        }

        /// <summary>
        /// 手动条码数据
        /// </summary>
        /// <param name="data">条码</param>
        public override void ManualBarcode_DataReceived(string data)
        {
            // Scanned text is passed to rubberScale when one exists. When rubberScale is null, the
            // barcode is dropped without any message.
            try
            {
                if (rubberScale != null)
                {
                    rubberScale.ManualBarcode_DataReceived(data);
                }
            }
            catch (Exception ex)
            {
                // Errors here are shown to the operator in a message box instead of being written
                // to the log, unlike the recording methods above.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 设置状态
        /// </summary>
        /// <param name="value">状态对象</param>
        void SetMixerState(RunningState value)
        {
            // Maps a state to the process button's caption resource, a title string, background
            // and foreground brushes and the enabled flag, then stores the state in
            // runningStateProcess. It touches btnProcess, so it has to run on the UI thread. Only
            // IDLE, Ready, RUNNING, Pause and MANUAL are handled. Any other value, such as Error,
            // changes nothing, and runningStateProcess keeps its previous value.
            switch (value)
            {
                case RunningState.IDLE:     //待机
                    // SetResourceReference binds the caption to the resource key rather than
                    // copying the text, so the label follows later changes to that resource, such
                    // as a language switch.
                    btnProcess.SetResourceReference(Button.ContentProperty, "W0510");
                    TitleNameProcess = "IDLE";
                    // IDLE and Pause use the same amber background and differ only in foreground
                    // colour. IDLE uses white and Pause uses black.
                    b_ColorProcess = new SolidColorBrush(Color.FromRgb(230, 146, 4));
                    f_ColorProcess = new SolidColorBrush(Colors.White);
                    btnEnableProcess = true;
                    // The state field is updated last in each case, after the display properties
                    // have been set.
                    runningStateProcess = RunningState.IDLE;

                    break;

                case RunningState.Ready:    //准备
                    btnProcess.SetResourceReference(Button.ContentProperty, "W0511");
                    TitleNameProcess = "READY";
                    // Ready is the only state with the dark blue background.
                    b_ColorProcess = new SolidColorBrush(Color.FromRgb(0, 51, 153));
                    f_ColorProcess = new SolidColorBrush(Colors.White);
                    btnEnableProcess = true;
                    runningStateProcess = RunningState.Ready;

                    break;

                case RunningState.RUNNING:  //运行
                    btnProcess.SetResourceReference(Button.ContentProperty, "W0512");
                    TitleNameProcess = "RUNNING";
                    // RUNNING and MANUAL share the green background. RUNNING uses black text and
                    // MANUAL uses white.
                    b_ColorProcess = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                    f_ColorProcess = new SolidColorBrush(Colors.Black);
                    btnEnableProcess = true;
                    runningStateProcess = RunningState.RUNNING;

                    break;

                case RunningState.Pause:    //暂停
                    btnProcess.SetResourceReference(Button.ContentProperty, "W0513");
                    TitleNameProcess = "PAUSE";
                    b_ColorProcess = new SolidColorBrush(Color.FromRgb(230, 146, 4));
                    f_ColorProcess = new SolidColorBrush(Colors.Black);
                    btnEnableProcess = true;
                    // Pause keeps the button enabled, as every handled state does, so the operator
                    // can still press it.
                    runningStateProcess = RunningState.Pause;

                    break;

                case RunningState.MANUAL:   //手动模式
                    btnProcess.SetResourceReference(Button.ContentProperty, "W0515");
                    TitleNameProcess = "MANUAL";
                    b_ColorProcess = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                    f_ColorProcess = new SolidColorBrush(Colors.White);
                    btnEnableProcess = true;
                    runningStateProcess = RunningState.MANUAL;

                    break;
            }
        }

        #endregion

        #endregion
    }
}
