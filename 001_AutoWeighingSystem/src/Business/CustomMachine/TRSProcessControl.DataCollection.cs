/*
 * Polls live mixer readings every 10 seconds and saves them for the current work order and batch,
 * and pushes two other database calls onto background threads. While the process is RUNNING and a
 * work order and current process are set, CollectData builds five records (pressure, speed,
 * temperature, power, current) from the shared SystemClass.RealTimeValue state and passes them to
 * b_Process.AddProcessDataCollection. CollectData loops forever, so calling it blocks the caller
 * and it needs its own thread. AddProcessTypeRecordAsync and DeletePossibleProcessRemainsAsync
 * each run one b_Process call on a new BackgroundWorker and return at once, logging failures
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.Threading;
using AutoWeighingSystem.Business.Common;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.PropertyUI;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomMachine
{
    public partial class TRSProcessControl : CustomTemplate
    {
        /// <summary>
        /// 采集数据
        /// </summary>
        private void CollectData()
        {
            // One list is reused for the whole life of the loop and cleared at the start of each
            // round that collects data.
            List<ProcessDataCollectionModel> listProcessDataCollectionModels = new List<ProcessDataCollectionModel>();
            try
            {
                while (true)
                {
                    // Each round has its own try, so an exception in one round is logged and the
                    // loop goes on to the next.
                    try
                    {
                        // When not RUNNING, the round does nothing and goes straight to the
                        // 10-second sleep.
                        if (this.runningStateProcess == RunningState.RUNNING)
                        {
                            // Rounds with a null or empty work order are skipped, so no records
                            // are saved without a work order.
                            if (SystemClass.RealTimeValue.processNotify.WorkOrderNo != "" && SystemClass.RealTimeValue.processNotify.WorkOrderNo != null)
                            {
                                // This guard is needed because CurrentProcess.Type is read for
                                // every record below; without it each round would throw and be
                                // logged.
                                if (SystemClass.RealTimeValue.processNotify.CurrentProcess != null)
                                {
                                    listProcessDataCollectionModels.Clear();


                                    // All five records share work order, batch, LineID 1,
                                    // MachineType 1 and process type; only the attribute ID, name
                                    // and value differ. Each value is read separately from the
                                    // shared state at the moment of its Add.
                                    listProcessDataCollectionModels.Add(new ProcessDataCollectionModel()
                                                    {
                                                        WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                                                        Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                                                        LineID = 1,
                                                        MachineType = 1,
                                                        ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                                                        AttributeID = "Pressure",
                                                        AttributeName = "压力",
                                                        AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Pressure.ToString()
                                                    });

                                    // Speed reading, stored as text like the other values.
                                    listProcessDataCollectionModels.Add(new ProcessDataCollectionModel()
                                                    {
                                                        WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                                                        Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                                                        LineID = 1,
                                                        MachineType = 1,
                                                        ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                                                        AttributeID = "Speed",
                                                        AttributeName = "转速",
                                                        AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Speed.ToString()
                                                    });

                                    // Temperature reading.
                                    listProcessDataCollectionModels.Add(new ProcessDataCollectionModel()
                                                    {
                                                        WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                                                        Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                                                        LineID = 1,
                                                        MachineType = 1,
                                                        ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                                                        AttributeID = "Temperature",
                                                        AttributeName = "温度",
                                                        AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Temperature.ToString()
                                                    });

                                    // Power reading.
                                    listProcessDataCollectionModels.Add(new ProcessDataCollectionModel()
                                                    {
                                                        WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                                                        Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                                                        LineID = 1,
                                                        MachineType = 1,
                                                        ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                                                        AttributeID = "Power",
                                                        AttributeName = "功率",
                                                        AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Power.ToString()
                                                    });

                                    // Current reading; this is the fifth and last record of the
                                    // round.
                                    listProcessDataCollectionModels.Add(new ProcessDataCollectionModel()
                                                    {
                                                        WorkOrderNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo,
                                                        Batch = SystemClass.RealTimeValue.processNotify.CurrentBatch,
                                                        LineID = 1,
                                                        MachineType = 1,
                                                        ProcessType = SystemClass.RealTimeValue.processNotify.CurrentProcess.Type,
                                                        AttributeID = "Current",
                                                        AttributeName = "电流",
                                                        AttributeValue = SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Current.ToString()
                                                    });
                                    //存储工艺参数采集数据
                                    b_Process.AddProcessDataCollection(listProcessDataCollectionModels);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the error and falls through to the sleep, so a failing round is
                        // retried about 10 seconds later.
                        global::Common.Log.GetIns().WriteErrorLog(ex);
                    }
                    // 10000 ms, so one round runs about every 10 seconds plus its own run time. It
                    // also runs after errors and idle rounds, so the loop never spins without
                    // pause.
                    Thread.Sleep(10000);
                }
            }
            catch (Exception ex)
            {
                // Reached only if something outside the inner try throws, chiefly the sleep;
                // collection then stops for good.
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 保存工艺执行条码记录异步方法
        /// </summary>
        /// <param name="ListProcessTypeRecordModels"></param>
        public void AddProcessTypeRecordAsync(List<ProcessTypeRecordModel> ListProcessTypeRecordModels)
        {
            // A new worker is made per call, with no cancellation or progress reporting.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    // Exceptions are caught inside DoWork, so the completed event's Error stays
                    // null and the caller never learns of a failure.
                    b_Process.AddProcessTypeRecord(ListProcessTypeRecordModels);
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex);
                }
            };

            // The worker disposes itself once the work has finished.
            b.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                b.Dispose();
            };

            // Returns at once; the save may finish after later code has run.
            b.RunWorkerAsync();
        }


        /// <summary>
        /// 清除可能存在的上一次生产剩余的工艺记录异步方法
        /// </summary>
        public void DeletePossibleProcessRemainsAsync(string WorkOrderNo, int Batch)
        {
            // Same pattern as AddProcessTypeRecordAsync: one worker per call, errors only logged.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    // Uses the WorkOrderNo and Batch captured at call time. This call and any save
                    // started around it run on separate workers, with no set order between them.
                    b_Process.DeletePossibleProcessRemains(WorkOrderNo, Batch);
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex);
                }
            };

            b.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                b.Dispose();
            };

            // Returns before the delete has run.
            b.RunWorkerAsync();
        }

    }
}
