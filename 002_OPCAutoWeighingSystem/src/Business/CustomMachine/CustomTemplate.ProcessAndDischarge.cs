/*
 * Handles the ready handshake with the device over OPC and decides when linked discharge may go
 * ahead. PCReady starts an asynchronous write through DeviceServicePCReady.
 * OPCGroupPCReady_AsyncWriteComplete reads the per-item error codes, sets MState to Ready after a
 * successful True write, and retries any failed write; the shared isPCReady flag gates new writes.
 * GetOPCServerState copies the server state into AlarmNotify once a second. The remaining methods
 * build conduit labels, copy a line's work order into CurrentProcessWorkOrder with reset step
 * states, judge discharge readiness from the lowest unfinished section, and log or write
 * measurement signals per scale.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using OPC.AutoWeighingSystem.Business.Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPCDeviceService;
using OPCDeviceService.Device;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplate : Control
    {
        #region PCReady
        /// <summary>
        /// PC系统准备，判断PCReady状态，1500给PC返回PCReady的True失败，则PC发送PCReady的False，如果是接收PC的False时，置1500发送其PCReady的False
        /// </summary>
        public void PCReady(bool value)
        {
            // Any failure while starting the write is only logged; the caller gets no result and
            // no exception.
            try
            {
                // isPCReady is false until OPCGroupPCReady_AsyncWriteComplete has run, so a new
                // call is logged as a write in progress and dropped instead of starting a second
                // write.
                if (!isPCReady)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(" PCReady写入过程中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.DOWRITE, DeviceSeviceServer.Name);
                    return;
                }
                // Initialize runs on a pool thread so the caller never waits for OPC; its outcome
                // arrives later in OPCGroupPCReady_AsyncWriteComplete.
                Task tkPCReady = new Task(() =>
                   {
                       DeviceServicePCReady.Initialize();
                   });
                tkPCReady.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Completion callback for the PCReady group; Errors holds one OPC result code per written
        /// item, and 0 means success.
        /// </summary>
        private void OPCGroupPCReady_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // The flag is set before the error check so the retry calls below pass the guard
                // in PCReady instead of being dropped.
                isPCReady = true;
                if (Errors.Length > 0)
                {
                    // Errors is a non-generic Array, so it is copied into an int array to allow
                    // LINQ filtering of nonzero codes.
                    int[] errorids = new int[Errors.Length];
                    Array.Copy(Errors, errorids, Errors.Length);
                    // Success only when every item code is 0; for example codes {0, 0} count as
                    // success, while {0, 5} take the retry branch.
                    if (errorids.Where(b => b != 0).Count() == 0)
                    {
                        // A transaction matching DeviceServicePCReady.TransactionID is treated as
                        // the True write, which is the only path here that moves MState to Ready.
                        if (TransactionID == DeviceServicePCReady.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC PCReady True 成功");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.DOWRITE, DeviceSeviceServer.Name);
                            MState = SystemEnum.RunningState.Ready;
                        }
                        else
                        {
                            // Any other transaction is treated as the False write; it is logged
                            // and MState is left unchanged.
                            arrLog = new ArrayList();
                            arrLog.Add("PC PCReady False 成功");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.DOWRITE, DeviceSeviceServer.Name);
                        }

                    }
                    else
                    {
                        // On failure the same True or False write is reissued, so the handshake
                        // repeats as long as the device keeps returning error codes.
                        if (TransactionID == DeviceServicePCReady.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC PCReady True 失败，重新写入");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.DOWRITE, DeviceSeviceServer.Name);
                            PCReady(true);
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC PCReady False 失败，重新写入");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.DOWRITE, DeviceSeviceServer.Name);
                            PCReady(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here is only logged; no retry is issued and MState is not changed.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ERROR);
            }

        }
        #endregion

        /// <summary>
        /// 取得OPCServer状态
        /// </summary>
        private void GetOPCServerState()
        {
            // Only starting the task is guarded here; errors inside the loop are caught by the
            // inner handler.
            try
            {
                Task tkGetOpcServerState = new Task(() =>
                {
                    try
                    {
                        // Polls without end at one-second intervals, so
                        // AlarmNotify.OPCConnectionState lags the server by at most about a second
                        // plus the call time.
                        while (true)
                        {
                            AlarmNotify.OPCConnectionState = OPCServer.getServerState();
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from getServerState leaves the loop, so polling stops and
                        // the last state stays in AlarmNotify.
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ERROR);
                    }
                });
                tkGetOpcServerState.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 初始化功能函数
        /// </summary>
        private bool InitFunction()
        {
            // Returns true once the conduit labels, the empty detail rows and the line codes are
            // set up, or false if any step throws.
            try
            {
                // Cleared first so calling this again rebuilds the rows instead of appending a
                // second set.
                listEmptyFormulaDetails.Clear();
                // The length of strConduitNo fixes how many conduits exist; each index gets a
                // label and one empty detail row.
                for (int i = 0; i < strConduitNo.Length; i++)
                {
                    // Labels are one-based and padded to two digits: i = 0 gives "NO.01" and i =
                    // 11 gives "NO.12".
                    strConduitNo[i] = "NO." + (i + 1).ToString("00");
                    FormulaDetailModel formulaDetail = new FormulaDetailModel();
                    formulaDetail.ConduitNo = "NO." + (i + 1).ToString("00");
                    // ConduitNoSort is one-based to match the label, while Sequence keeps the
                    // zero-based index; for i = 0 they are 1 and 0.
                    formulaDetail.ConduitNoSort = i + 1;
                    formulaDetail.Sequence = i;
                    listEmptyFormulaDetails.Add(formulaDetail);
                }

                // Exactly two line codes are known, and the process methods below look up work
                // orders by these values.
                strLineNo = new string[] { "A", "B" };

                return true;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ERROR);
                return false;
            }

        }

        #region 工序处理逻辑相关
        /// <summary>
        /// 加载当前执行工序配置
        /// </summary>
        protected void OnUpdateCurrentProcessDetail(string LineNo)
        {
            // Picks the first work order on the given line, advances its batch counter and
            // rebuilds CurrentProcessWorkOrder from it; if the line has no work order, nothing
            // changes.
            try
            {
                WorkOrderModel CPW = listWorkOrders.Where(wo => wo.LineNo == LineNo).FirstOrDefault();

                if (CPW != null)
                {
                    // The counter advances on the stored work order before the copy, so
                    // CurrentBatch takes the new value; a batch at 2 becomes 3 in both places.
                    CPW.CurrentProcessBatch += 1;

                    // CurrentProcessWorkOrder is reused instead of replaced, and Dispose is called
                    // on it before the fields from the work order are written.
                    CurrentProcessWorkOrder.Dispose();
                    CurrentProcessWorkOrder.WorkOrderNo = CPW.WorkOrderNo;
                    CurrentProcessWorkOrder.FormulaNo = CPW.FormulaNo;
                    CurrentProcessWorkOrder.CurrentBatch = CPW.CurrentProcessBatch;
                    CurrentProcessWorkOrder.Batch = CPW.FinishBatch;
                    CurrentProcessWorkOrder.FinishBatch = CPW.FinishBatch;
                    CurrentProcessWorkOrder.LineNo = CPW.LineNo;


                    // Each step is copied into a new ProcessConfigModel, so later state changes on
                    // the current process do not reach the work order's own step list.
                    foreach (ProcessConfigModel process in CPW.listProcessConfigModels)
                    {
                        ProcessConfigModel pcm = new ProcessConfigModel();
                        pcm.ProcessType = process.ProcessType;
                        pcm.Condition = process.Condition;
                        pcm.ConfigCode = process.ConfigCode;
                        pcm.DownTime = process.DownTime;
                        pcm.MixingTime = process.MixingTime;
                        pcm.Pressure = process.Pressure;
                        // Every copied step starts as continue with a default state, whatever
                        // state the source step held.
                        pcm.ProcessExecute = SystemEnum.ProcessExecute.ProcessContinue;
                        pcm.ProcessMassage = process.ProcessMassage;
                        pcm.ProcessStepState = SystemEnum.ProcessStepStateEnum.Default;
                        pcm.SN = process.SN;
                        pcm.Speed = process.Speed;
                        pcm.StepNo = process.StepNo;
                        pcm.Temperature = process.Temperature;
                        pcm.TippingBucketTime = process.TippingBucketTime;
                        pcm.Type = process.Type;
                        pcm.UpTime = process.UpTime;
                        pcm.WordCode = process.WordCode;
                        pcm.WorkOrderNo = process.WorkOrderNo;
                        CurrentProcessWorkOrder.listProcessConfigModels.Add(pcm);
                    }

                }

            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ERROR);
            }
        }
        /// <summary>
        /// 同步当前工序批次，并重置各工序的执行状态
        /// </summary>
        protected void OnUpdateCurrentProcessState()
        {
            // Writes the current batch back to the work order of the same line, then resets every
            // step of the current process so the next batch starts fresh.
            try
            {
                WorkOrderModel CPW = listWorkOrders.Where(ln => ln.LineNo == CurrentProcessWorkOrder.LineNo).FirstOrDefault();

                if (CPW != null)
                {
                    // Copies the batch back so the work order's counter matches a batch that was
                    // changed on CurrentProcessWorkOrder.
                    CPW.CurrentProcessBatch = CurrentProcessWorkOrder.CurrentBatch;
                }

                // The steps are reset even when no work order matched the line.
                foreach (ProcessConfigModel process in CurrentProcessWorkOrder.listProcessConfigModels)
                {
                    process.ProcessExecute = SystemEnum.ProcessExecute.ProcessContinue;
                    process.ProcessStepState = SystemEnum.ProcessStepStateEnum.Default;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ERROR);
            }
        }

        #endregion

        #region 卸料联动相关

        /// <summary>
        /// 单回转联动卸料判定
        /// </summary>
        protected bool SingleDischargeJudge(out int Step)
        {
            // Step returns the lowest section that is not yet DischargeComplete on any
            // auto-discharge scale formula; the result is true only when every such formula
            // holding that section has it in the Discharge state.
            bool retValue = true;
            int mSection = 0;
            try
            {
                // flight stays true until the first formula with an unfinished section sets the
                // starting minimum; later formulas can only lower it.
                bool flight = true;
                foreach (ScaleFormulaModel scaleFormula in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == SystemEnum.FormulaType.AutoDischarge))
                {
                    // Formulas without a section list are skipped both in finding the minimum and
                    // in the readiness check.
                    if (scaleFormula.listSectionFormulas != null)
                    {
                        #region 找工序最小值
                        if (flight)
                        {
                            if (scaleFormula.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete).Count() > 0)
                            {
                                // Finished sections are left out, so the minimum moves forward as
                                // sections complete; unfinished sections 2 and 3 give 2.
                                mSection = scaleFormula.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete).Min(s => s.Section);
                                flight = false;
                            }

                        }
                        else
                        {
                            if (scaleFormula.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete).Count() > 0)
                            {

                                int StepTemp = scaleFormula.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete).Min(s => s.Section);
                                if (StepTemp < mSection)
                                {
                                    mSection = StepTemp;
                                }
                            }
                        }

                        #endregion
                    }
                }

                // flight still true means no unfinished section exists anywhere, so the check is
                // skipped and mSection stays 0.
                if (!flight)
                {
                    //判断Step工序中的状态是否允许卸料
                    foreach (ScaleFormulaModel scaleFormula in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == SystemEnum.FormulaType.AutoDischarge))
                    {
                        if (scaleFormula.listSectionFormulas != null)
                        {
                            // A formula without the chosen section does not block; with scale A's
                            // section 2 in Discharge and scale B's section 2 in any other state,
                            // the result is false with Step 2.
                            SectionFormulaModel CSFM = scaleFormula.listSectionFormulas.Where(sms => sms.Section == mSection).FirstOrDefault();
                            if (CSFM != null)
                            {
                                if (CSFM.sectionFormulaState != SystemEnum.SectionFormulaEnum.Discharge)
                                {
                                    retValue = false;
                                }
                            }
                        }
                    }
                }
                // A section number of 0 is never reported as ready, which covers the case where
                // nothing is left to discharge.
                if (mSection == 0)
                {
                    retValue = false;
                }
                Step = mSection;
                return retValue;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ERROR);
                // On an exception Step holds the minimum found so far and the result is false.
                Step = mSection;
                return false;
            }
        }


        /// <summary>
        /// 笼式机转联动卸料判定
        /// </summary>
        protected bool MiddleDischargeJudge(out int Step)
        {
            // Same lowest-section search as SingleDischargeJudge, but uses MiddleDischargeComplete
            // to mark finished sections and needs MiddleDischarge on the chosen section to return
            // true.
            bool retValue = true;
            int mSection = 0;
            try
            {
                bool flight = true;
                foreach (ScaleFormulaModel scaleFormula in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == SystemEnum.FormulaType.AutoDischarge))
                {
                    if (scaleFormula.listSectionFormulas != null)
                    {
                        #region 找工序最小值
                        if (flight)
                        {
                            // Only MiddleDischargeComplete counts as finished here, so a section
                            // in DischargeComplete still takes part in the minimum.
                            if (scaleFormula.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.MiddleDischargeComplete).Count() > 0)
                            {
                                mSection = scaleFormula.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.MiddleDischargeComplete).Min(s => s.Section);
                                flight = false;
                            }

                        }
                        else
                        {
                            if (scaleFormula.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.MiddleDischargeComplete).Count() > 0)
                            {

                                int StepTemp = scaleFormula.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.MiddleDischargeComplete).Min(s => s.Section);
                                if (StepTemp < mSection)
                                {
                                    mSection = StepTemp;
                                }
                            }
                        }

                        #endregion
                    }
                }

                // As in the single judge, this check runs only when an unfinished section was
                // found.
                if (!flight)
                {
                    //判断Step工序中的状态是否允许卸料
                    foreach (ScaleFormulaModel scaleFormula in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == SystemEnum.FormulaType.AutoDischarge))
                    {
                        if (scaleFormula.listSectionFormulas != null)
                        {
                            // Each formula holding the chosen section must have it in
                            // MiddleDischarge; formulas without it are not checked.
                            SectionFormulaModel CSFM = scaleFormula.listSectionFormulas.Where(sms => sms.Section == mSection).FirstOrDefault();
                            if (CSFM != null)
                            {
                                if (CSFM.sectionFormulaState != SystemEnum.SectionFormulaEnum.MiddleDischarge)
                                {
                                    retValue = false;
                                }
                            }
                        }
                    }
                }
                Step = mSection;
                // Step is set before this check, so a section 0 comes back as Step 0 with a false
                // result.
                if (mSection == 0)
                {
                    retValue = false;
                }
                return retValue;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ERROR);
                // On an exception Step holds the minimum found so far and the result is false.
                Step = mSection;
                return false;
            }

        }


        /// <summary>
        /// 计量信号启动
        /// </summary>
        private void MeasurementON(SystemEnum.ScaleType ScaleType, int MeasurementIndex)
        {

            try
            {
                // Writes a start entry naming the scale and the measurement order to a log named
                // after the scale plus "MeasuringSignals", the same log MeasurementOFF writes its
                // end entry to.
                arrLog = new ArrayList();
                arrLog.Add("计量开始");
                arrLog.Add("磅秤：" + ScaleType);
                arrLog.Add("计量顺序：" + MeasurementIndex);
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.INFO, ScaleType + "MeasuringSignals");

                // The worker's DoWork and RunWorkerCompleted handlers have no statements, so the
                // log entry is the only effect visible in this method.
                using (System.ComponentModel.BackgroundWorker b = new System.ComponentModel.BackgroundWorker())
                {
                    b.DoWork += new System.ComponentModel.DoWorkEventHandler(delegate
                    {

                    });
                    b.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(delegate
                    {

                    });
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ERROR);
            }

        }


        /// <summary>
        /// 计量信号归零--老方法
        /// </summary>
        private void oldMeasurementOFF(SystemEnum.ScaleType ScaleType, int MeasurementIndex)
        {

            try
            {
                // Writes a single false value to the measurement signal group of the given scale
                // on a worker thread, so the caller does not wait for OPC.
                using (System.ComponentModel.BackgroundWorker b = new System.ComponentModel.BackgroundWorker())
                {
                    b.DoWork += new System.ComponentModel.DoWorkEventHandler(delegate
                    {
                        bool[] measurementSignalOFF = { false };
                        // Exactly one group is chosen per scale type; a scale type not listed here
                        // writes nothing.
                        if (ScaleType == SystemEnum.ScaleType.Scale1)
                        {
                            OPCServer.WriteGroupData(OPCGroupMeasurementSignal1, measurementSignalOFF);
                        }
                        else if (ScaleType == SystemEnum.ScaleType.Scale2)
                        {
                            OPCServer.WriteGroupData(OPCGroupMeasurementSignal2, measurementSignalOFF);
                        }
                        else if (ScaleType == SystemEnum.ScaleType.Scale3)
                        {
                            OPCServer.WriteGroupData(OPCGroupMeasurementSignal3, measurementSignalOFF);
                        }
                        else if (ScaleType == SystemEnum.ScaleType.Scale4)
                        {
                            OPCServer.WriteGroupData(OPCGroupMeasurementSignal4, measurementSignalOFF);
                        }
                        else if (ScaleType == SystemEnum.ScaleType.XuCao)
                        {
                            OPCServer.WriteGroupData(OPCGroupMeasurementSignalXuCao, measurementSignalOFF);
                        }

                    });
                    b.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(delegate
                    {

                    });
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Only exceptions raised while starting the worker reach this handler.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ERROR);
            }

        }



        /// <summary>
        /// 计量信号归零
        /// </summary>
        private void MeasurementOFF(SystemEnum.ScaleType ScaleType, int MeasurementIndex)
        {
            try
            {
                // Logs an end entry with the same scale and order fields as MeasurementON, so
                // starts and ends for a scale pair up in one log.
                arrLog = new ArrayList();
                arrLog.Add("计量结束");
                arrLog.Add("磅秤：" + ScaleType);
                arrLog.Add("计量顺序：" + MeasurementIndex);
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.INFO, ScaleType + "MeasuringSignals");
                // As in MeasurementON, the worker's handlers have no statements.
                using (System.ComponentModel.BackgroundWorker b = new System.ComponentModel.BackgroundWorker())
                {
                    b.DoWork += new System.ComponentModel.DoWorkEventHandler(delegate
                    {

                    });
                    b.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(delegate
                    {

                    });
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ERROR);
            }

        }


        #endregion



    }
}
