/*
 * Tracks recipes and process steps for one mixer station. InitFunction fills the default conduit
 * slots and splits the configured line numbers. GetWorkOrder loads work orders from the data
 * layer, each with its scale formulas, sections, material details and process steps. The
 * confirmation methods compare an incoming step number and config code against the shared
 * RealTimeValue.processNotify state. FirstProcessConfirmation opens a batch, and
 * LastProcessConfirmation closes it and starts ProcessCountdown, whose background loop waits out
 * the last step's mixing time or an end flag. Each confirmed step row moves from ProcessState 0 to
 * 1, and failures go to Log.GetIns() error logs.
 */
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.ClientService;
using AutoWeighingSystem.Business.ClientService.Scale;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.Mode;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.Protocol.Protocol;
using AutoWeighingSystem.Business.Protocol.StateProtocol;
using AutoWeighingSystem.Business.ScaleWindows;
using AutoWeighingSystem.Business.StationUI.ScaleStation;
using Common;
using DataBackupRestore;
using DataBackupRestore.Control;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using dcs = DataBackupRestore.Control;
namespace AutoWeighingSystem.Business.StationUI {
/// <summary>
/// Interaction logic for MasterTest.xaml
/// </summary>
public partial class MasterTest : UserControl {

/// <summary>
/// 初始化重置所有BOOL信号量
/// </summary>
private void ResetBool() {
    // Sets each listed signal flag field back to true; these are fields of the partial class, so
    // any other part of MasterTest that tests them sees this reset state after the call.
    isAutoManual = true;
    isCall_AOFF = true;
    isCall_AON = true;
    isCall_BOFF = true;
    isCall_BON = true;
    isDischargeReadyOFF = true;
    isDischargeReadyON = true;
    isPauseOFF = true;
    isPauseON = true;
    isReadyOFF = true;
    isReadyON = true;
    isACallON = true;
    isCall_AOFF = true;
    isBCallON = true;
    isBCallOFF = true;
    isAMeteringON = true;
    isAMeteringOFF = true;
    isBMeteringON = true;
    isBMeteringOFF = true;
    isADischargeON = true;
    isADischargeOFF = true;
    isBDischargeON = true;
    isBDischargeOFF = true;
}
#region 初始化
/// <summary>
/// 初始化程序配置
/// </summary>
/// <returns></returns>
private bool InitFunction() {
    try {
        #region 初始化胶料配方列表
        // The list is cleared before refilling, so repeated calls rebuild it rather than append;
        // it ends with exactly one empty FormulaDetail per element of strConduitNo.
        listEmptyFormulaDetails.Clear();
        for (int i = 0; i < strConduitNo.Length; i++) {
            // The "00" format pads to at least two digits: i = 0 gives "NO.01", i = 11 gives
            // "NO.12", i = 99 gives "NO.100". ConduitNoSort is 1-based while Sequence stays
            // 0-based, so slot "NO.01" has sort 1 and sequence 0.
            strConduitNo[i] = "NO." + (i + 1).ToString("00");
            var fd = new FormulaDetail();
            fd.ConduitNo = "NO." + (i + 1).ToString("00");
            fd.ConduitNoSort = i + 1;
            fd.Sequence = i;
            listEmptyFormulaDetails.Add(fd);
        }
        #endregion

        #region 线

        //获取线别
        strLineNo = SystemSetting.LineNo.Split(',');

        // MachineType "2" needs at least two comma-separated line numbers ("L1,L2" splits into 2).
        // String.Split always returns at least one element, so for other types the check passes
        // whenever LineNo is non-null; a null LineNo throws and ends in the catch below.
        if (SystemSetting.MachineType == "2") {
            if (strLineNo.Length < 2) {
                return false;
            }
            else {
                return true;
            }
        }
        else {
            if (strLineNo.Length < 1) {
                return false;
            }
            else {
                return true;
            }
        }

        #endregion

    }
    catch (Exception ex) {
        // Any exception, such as a null LineNo or strConduitNo, is logged under the Mixer type and
        // reported to the caller as a failed initialization.
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Mixer);
        return false;
    }
}
#endregion

#region A/B斗计量开始
/// <summary>
/// A斗计量开始
/// </summary>
/// <param name="strScale">计量秤名</param>
/// <param name="MeasurementIndex">计量顺序</param>
private void MeasurementON(string strScale, int MeasurementIndex) {

    try {
        #region 写日志

        // A fresh ArrayList is assigned to the shared arrLog field on each call, so entries from
        // earlier log writes are not carried over; the three entries are the label, the scale name
        // and the measurement index.
        arrLog = new ArrayList();
        arrLog.Add("计量开始");
        arrLog.Add("磅秤：" + strScale);
        arrLog.Add("计量顺序：" + MeasurementIndex);
        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.自动配料);

        #endregion

        #region BackgroundWorker方式计量，等待完成
        RunWorkerCompletedEventHandler opration_compleated = null;
        using (BackgroundWorker bw = new BackgroundWorker()) {

            bw.DoWork += (send, args) => {

            };
            bw.RunWorkerCompleted += opration_compleated = (send, args) => {

            };
            // RunWorkerAsync returns at once, so the caller continues without waiting for the
            // worker or its completion handler.
            bw.RunWorkerAsync();
        }


        #endregion

    }
    catch (Exception ex) {
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Mixer);
    }
}
#endregion

#region A/B斗放料时间

private void oldMeasurementOFF(string strScale, int MeasurementIndex) {

    try {
        #region BackgroundWorker方式计量，等待完成
        RunWorkerCompletedEventHandler opration_compleated = null;
        using (BackgroundWorker bw = new BackgroundWorker()) {

            bw.DoWork += (send, args) => {

            };
            bw.RunWorkerCompleted += opration_compleated = (send, args) => {

            };
            bw.RunWorkerAsync();
        }


        #endregion                
    }
    catch (Exception ex) {
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Mixer);
    }
}

/// <summary>
/// A斗计量时间
/// </summary>
/// <param name="strScale">计量秤名</param>
/// <param name="MeasurementIndex">计量顺序</param>
private void MeasurementOFF(string strScale, int MeasurementIndex) {

    try {

        #region BackgroundWorker方式计量，等待完成
        RunWorkerCompletedEventHandler opration_compleated = null;
        using (BackgroundWorker bw = new BackgroundWorker()) {

            bw.DoWork += (send, args) => {

            };
            bw.RunWorkerCompleted += opration_compleated = (send, args) => {

            };
            bw.RunWorkerAsync();
        }
        #endregion
    }
    catch (Exception ex) {
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Mixer);
    }

}
#endregion

#region 工艺确认

#region 第一步工艺确认
/// <summary>
/// 第一步工艺确认
/// </summary>
/// <param name="Step">第几段</param>
/// <param name="ConfigCode">工艺步序</param>
/// <returns>True：第一步工艺 False：非第一步工艺</returns>
private bool FirstProcessConfirmation(int Step, string ConfigCode) {
    try {

        // A match needs both the config code and the step number to equal the batch's
        // FirstProcess. If a section run is already active, isProcessEnd is set, which makes a
        // running ProcessCountdown loop return on its next 100 ms check.
        if (RealTimeValue.processNotify.FirstProcess.ConfigCode == ConfigCode && RealTimeValue.processNotify.FirstProcess.StepNo == Step) {
            if (RealTimeValue.processNotify.isSectionProcesRun) {
                RealTimeValue.processNotify.isProcessEnd = true;
            }
            RealTimeValue.processNotify.isLastProcess = false;
            // Shared process state is cleared before the batch counters are copied in:
            // CurrentBatch comes from the work order's current batch and Batch from its
            // FinishBatch.
            RealTimeValue.processNotify.ClearProcess();
            RealTimeValue.processNotify.CurrentBatch = CurrentWorkOrder.CurrentBatch;
            RealTimeValue.processNotify.Batch = CurrentWorkOrder.FinishBatch;
            // With data collection on, a man-hours record is written on every first-step match,
            // but mixer reading starts only when no section run was active; setting
            // isSectionProcesRun first means a second match in the same section does not start it
            // again.
            if (SystemSetting.DataCollection) {
                //开始写入人工单
                b_WeighingRecord.AddManHours(new ManHours() {
                    Batch = CurrentWorkOrder.CurrentBatch,
                    Corp = CurrentWorkOrder.BU_Code,
                    MachineID = SystemSetting.MachineID,
                    WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                });
                if (RealTimeValue.processNotify.isSectionProcesRun) {

                }
                else {
                    RealTimeValue.processNotify.isSectionProcesRun = true;
                    if (masterDc != null) {
                        masterDc.mixerReadValueRun();
                    }
                }


            }
            // A match returns true whether or not data collection is enabled.
            return true;
        }
        else {
            return false;
        }

    }
    catch (Exception ex) {
        // An exception, for example a null FirstProcess, is logged and treated as no match.
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Mixer);
        return false;
    }
}
#endregion

#region 最后一步工艺确认
/// <summary>
/// 最后一步工艺确认
/// </summary>
/// <param name="Step">第几段</param>
/// <param name="ConfigCode">工艺步序</param>
/// <returns>True：最后一步工艺 False：非最后一步工艺</returns>
private bool LastProcessConfirmation(int Step, string ConfigCode) {
    try {
        // isLastProcess and the BU code are set before ClearProcess, and the batch fields kept
        // from the first step are copied into the snapshot below.
        if (RealTimeValue.processNotify.LastProcess.ConfigCode == ConfigCode && RealTimeValue.processNotify.LastProcess.StepNo == Step) {
            RealTimeValue.processNotify.isLastProcess = true;
            RealTimeValue.processNotify.BU_Code = CurrentWorkOrder.BU_Code;
            RealTimeValue.processNotify.ClearProcess();

            if (SystemSetting.DataCollection) {
                if (masterDc != null) {
                    // isDischargeProcessEnd is reset to false before DischargeOkRun is started;
                    // ProcessCountdown's loop returns as soon as this flag turns true.
                    RealTimeValue.processNotify.isDischargeProcessEnd = false;
                    arrLog = new ArrayList();
                    arrLog.Add("main开始获取排料到位");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Config, "Mixer");
                    masterDc.DischargeOkRun();
                }
            }
            // The snapshot carries work order number, batch, current batch and BU code into
            // ProcessCountdown; the countdown loop itself reads LastProcess.MixingTime and the end
            // flags from the shared RealTimeValue.processNotify, not from this object.
            ProcessNotify pn = new ProcessNotify();
            pn.WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;
            pn.Batch = RealTimeValue.processNotify.Batch;
            pn.CurrentBatch = RealTimeValue.processNotify.CurrentBatch;
            pn.BU_Code = RealTimeValue.processNotify.BU_Code;
            ProcessCountdown(pn);
            return true;
        }
        else {
            return false;
        }

    }
    catch (Exception ex) {
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Mixer);
        return false;
    }
}
#endregion

#region 工艺段确认
/// <summary>
/// 工艺段确认
/// </summary>
/// <param name="Step">第几段</param>
/// <param name="ConfigCode">工艺步序</param>
/// <returns>True：工艺段\运行中 False：非工艺段</returns>
private bool ProcessConfirmation(int Step, string ConfigCode) {
    try {
        // When a work order is loaded and a process is running for a different work order number,
        // the step is rejected; with a null or empty current work order number this check is
        // skipped.
        if (CurrentWorkOrder.WorkOrderNo != null && CurrentWorkOrder.WorkOrderNo != "") {
            if (RealTimeValue.processNotify.ProcessRun) {
                if (RealTimeValue.processNotify.WorkOrderNo != CurrentWorkOrder.WorkOrderNo) {
                    return false;
                }
            }
        }
        // Takes the first pending (ProcessState 0) IN0 or IN1 row in list order, and only that row
        // can confirm, so steps are accepted strictly in sequence. Example: pending rows [IN0 step
        // 3, IN1 step 4] accept only (3, "IN0").
        var wop = RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(configcode => (configcode.ConfigCode == "IN1" || configcode.ConfigCode == "IN0") && configcode.ProcessState == 0).FirstOrDefault();
        if (wop != null) {
            if (wop.ConfigCode == ConfigCode && wop.StepNo == Step) {
                return true;
            }
            else {
                return false;
            }

        }
        else {
            // With no pending IN0 or IN1 row left, every step is rejected.
            return false;
        }

    }
    catch (Exception ex) {
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Mixer);
        return false;
    }
}
#endregion

#region 工艺确认

/// <summary>
/// 工艺确认
/// </summary>
/// <param name="ConfigCode">工艺步序 第一步 A第一段工艺IN0，A第二段工艺IN1，A第三段工艺IN2，A第四段工艺IN3，A第五段工艺IN4，A第六段工艺IN5</param>
/// <returns>True：工艺确认OK</returns>
private bool ProcessConfirmation(string ConfigCode) {
    try {
        //查找第一次工艺协议刚发的工序
        WorkOrderProcessNotify wop = RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(configcode => configcode.ConfigCode == "IN0" && configcode.ProcessState == 0).FirstOrDefault();
        if (wop != null) {
            // Only the first pending IN0 row is considered, so any ConfigCode other than "IN0"
            // returns false.
            if (wop.ConfigCode == ConfigCode) {

                //处理加油-第一道
                FirstProcessConfirmation(wop.StepNo, "IN0");
                // The one-second sleep blocks the calling thread between the first-step and
                // last-step handling.
                Thread.Sleep(1000);
                //处理加油-第二道
                wop.ProcessState = 1;
                // The row was marked done just above, so the next call picks the following pending
                // IN0 row. Both confirmation results are ignored; the method reports true whenever
                // the row matched.
                LastProcessConfirmation(wop.StepNo, "IN0");
                //处理正在运行
                RealTimeValue.processNotify.UpdateShowProcess();
                return true;
            }
            else {
                return false;
            }

        }
        else {
            return false;
        }

    }
    catch (Exception ex) {
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Mixer);
        return false;
    }
}
#endregion

#region 密炼头快卸料 /混炼头返回

/// <summary>
/// 密炼头快卸料 /混炼头返回
/// </summary>
/// <returns>0:为完成工艺 -1为卸料 ：其余为未完成工艺步数</returns>
private int RubberProcessStep() {
    try {
        //查找第一次工艺协议刚发的工序
        WorkOrderProcessNotify wop = RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(configcode => configcode.ConfigCode == "IN0" && configcode.ProcessState == 0).FirstOrDefault();
        // Returns the step number of the first pending IN0 row. Otherwise it returns -1 if any IN1
        // row is still pending, else 0. Example: IN0 step 2 done and IN1 step 3 pending gives -1.
        if (wop != null) {

            //密炼完成后确认结束返回
            return wop.StepNo;
        }
        else {
            //快卸料
            if (RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(configcode =>
            configcode.ConfigCode == "IN1" && configcode.ProcessState == 0).Count() > 0) {
                return -1;
            }
        }
        return 0;
    }
    catch (Exception ex) {
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Mixer);
        // On an exception the result is 0, the same value returned when no rows are pending.
        return 0;
    }
}
#endregion

#region 更新工艺状态
/// <summary>
/// 更新工艺状态 显示界面
/// </summary>
/// <param name="Step"></param>
/// <param name="ConfigCode"></param>
/// <returns></returns>
private bool UpdateProcessState(int Step, string ConfigCode) {
    try {
        // The row is found by exact step and code regardless of its current state, so confirming
        // an already done step again still returns true and writes another log entry.
        WorkOrderProcessNotify wop = RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(configcode => configcode.StepNo == Step && configcode.ConfigCode == ConfigCode).FirstOrDefault();
        if (wop != null) {
            wop.ProcessState = 1;
            // The display is refreshed only after the row's state has changed, so it shows the
            // step as done.
            RealTimeValue.processNotify.UpdateShowProcess();
            #region 写日志
            arrLog = new ArrayList();
            // The log records the current batch from shared process state together with the config
            // code and step number just marked.
            arrLog.Add(string.Format("批次 {0}", RealTimeValue.processNotify.CurrentBatch));
            arrLog.Add(string.Format("工艺歩序 {0} 段数 {1}", ConfigCode, Step));
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Process);
            #endregion
            return true;
        }
        else {

            return false;
        }

    }
    catch (Exception ex) {
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Mixer);
        return false;
    }
}

#endregion

private void ProcessCountdown(ProcessNotify process) {

    try {
        // Without data collection the process is marked ended at once, so the countdown loop below
        // sees isProcessEnd on its first pass and returns before reaching the flag reset; with
        // data collection the flag is left for the collection feedback to set.
        if (SystemSetting.DataCollection) {
            //数采信号-待数采完成反馈
        }
        else {
            RealTimeValue.processNotify.isProcessEnd = true;
        }



        #region BackgroundWorker方式计量，等待完成
        RunWorkerCompletedEventHandler opration_compleated = null;
        using (BackgroundWorker bw = new BackgroundWorker()) {

            bw.DoWork += (send, args) => {
                int CountdownTime = 0;
                // Each pass sleeps 100 ms, so CountdownTime * 100 is elapsed milliseconds compared
                // with MixingTime in seconds × 1000. Example: MixingTime 30 means 300 passes,
                // about 30 s. MixingTime is re-read from shared state on every pass.
                while (CountdownTime * 100 < (RealTimeValue.processNotify.LastProcess.MixingTime) * 1000) {

                    //混炼时间倒数
                    if (RealTimeValue.processNotify.isProcessEnd || RealTimeValue.processNotify.isDischargeProcessEnd) {
                        // An early return skips the flag reset below, leaving isProcessEnd and
                        // isSectionProcesRun as they are.
                        return;
                    }

                    Thread.Sleep(100);
                    CountdownTime++;
                }
                // Once the full time has elapsed, both flags are cleared, so the next
                // FirstProcessConfirmation with data collection starts mixer reading again.
                if (CountdownTime * 100 >= RealTimeValue.processNotify.LastProcess.MixingTime * 1000
                    || RealTimeValue.processNotify.isDischargeProcessEnd) {
                    RealTimeValue.processNotify.isProcessEnd = false;
                    RealTimeValue.processNotify.isSectionProcesRun = false;
                }
            };
            bw.RunWorkerCompleted += opration_compleated = (send, args) => {

            };
            bw.RunWorkerAsync();
        }


        #endregion

    }
    catch (Exception ex) {
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Mixer);
    }
}
#endregion

#region 加载配方信息
private void GetWorkOrder(string[] strLineNo) {
    try {

        // Loads detail rows for all given line numbers; a null DataSet or one without tables
        // leaves listWorkOrders untouched.
        DataSet ds = b_WorkOrder.GetWorkOrder(strLineNo);
        if (ds != null && ds.Tables.Count > 0) {
            var lstFormulaModel = chFormulaModel.ConvertToList(ds.Tables[0]);
            // Each distinct combination of line, BU, work order, batch, current batch, start batch
            // and formula becomes one WorkOrder, so rows of one order with two different current
            // batches yield two work orders.
            var GroupFormulaModels = from lw in lstFormulaModel
                                     group lw by new { lw.LineNo, lw.BU_Code, lw.WorkOrderNo, lw.Batch, lw.CurrentBatch, lw.StartBatch, lw.FormulaNo } into newlw
                                     select newlw;
            WorkOrder workOrder;
            ScaleFormulaType scaleFormulaType;
            SectionFormula sectionFormula;
            FormulaDetail fd;
            foreach (var item in GroupFormulaModels) {

                //工单
                workOrder = new WorkOrder();
                workOrder.listScaleFormulas = new List<ScaleFormulaType>();
                workOrder.BU_Code = item.Key.BU_Code;
                workOrder.LineNo = item.Key.LineNo;

                workOrder.WorkOrderNo = item.Key.WorkOrderNo;
                workOrder.FormulaNo = item.Key.FormulaNo;
                workOrder.Batch = item.Key.Batch;
                // FinishBatch starts equal to the planned Batch, and RubberCurrentBatch starts
                // equal to CurrentBatch.
                workOrder.FinishBatch = item.Key.Batch;
                workOrder.isComplete = true;
                workOrder.CurrentBatch = item.Key.CurrentBatch;
                workOrder.RubberCurrentBatch = item.Key.CurrentBatch;
                workOrder.StartBatch = item.Key.StartBatch;
                workOrder.FormulaNo = item.Key.FormulaNo;
                // The shared rubber notify values are overwritten for each group, so after the
                // loop they hold the last group's batch counters.
                RealTimeValue.currentRubberNotify.CurrentRubberBatch = item.Key.CurrentBatch;
                RealTimeValue.currentRubberNotify.FinishBatch = item.Key.Batch;
                #region 配方
                //当前称量配方
                var ScaleFormulas = from ft in item.ToList()
                                    group ft by new { ft.FormulaType } into newgp
                                    select newgp;
                // Rows are nested as formula type, then section and interval, then one new
                // FormulaDetail copied from each row.
                foreach (var item1 in ScaleFormulas) {

                    scaleFormulaType = new ScaleFormulaType();
                    scaleFormulaType.FormulaType = item1.Key.FormulaType;
                    scaleFormulaType.listSectionFormulas = new List<SectionFormula>();
                    var GroupSectionFormula = from se in item1.ToList() group se by new { se.Section, se.Interval } into newgp select newgp;
                    foreach (var item2 in GroupSectionFormula) {
                        sectionFormula = new SectionFormula();
                        sectionFormula.Section = item2.Key.Section;
                        sectionFormula.Interval = item2.Key.Interval;
                        sectionFormula.listFormulaDetails = new List<FormulaDetail>();
                        foreach (var item3 in item2.ToList()) {
                            fd = new FormulaDetail();
                            fd.MaterialNo = item3.MaterialNo;
                            fd.MaterialType = item3.MaterialType;
                            fd.Weight = item3.Weight;
                            fd.AreaNo = item3.AreaNo;
                            fd.BarrelNo = item3.BarrelNo;
                            fd.Batch = item3.Batch;
                            fd.ConduitNo = item3.ConduitNo;
                            fd.ConduitNoSort = item3.ConduitNoSort;
                            fd.CurrentBatch = item3.CurrentBatch;
                            fd.Drop = item3.Drop;
                            fd.FormulaType = item3.FormulaType;
                            fd.LineNo = item3.LineNo;
                            fd.OverproofDown = item3.OverproofDown;
                            fd.OverproofUp = item3.OverproofUp;
                            fd.Section = item3.Section;
                            fd.Speed = item3.Speed;
                            fd.StopValue = item3.StopValue;
                            fd.Inch = item3.Inch;
                            fd.WorkOrderNo = item3.WorkOrderNo;
                            fd.Sequence = item3.Sequence;
                            fd.BucketNo = item3.BucketNo;
                            fd.BucketGroupNo = item3.BucketGroupNo;

                            sectionFormula.listFormulaDetails.Add(fd);
                        }
                        scaleFormulaType.listSectionFormulas.Add(sectionFormula);
                    }
                    workOrder.listScaleFormulas.Add(scaleFormulaType);

                }
                #endregion
                // listWorkOrders is not cleared in this method, so each call appends to whatever
                // it already holds.
                listWorkOrders.Add(workOrder);


            }
            #region 工艺协议-第一次
            if (listWorkOrders.Count > 0) {
                //当前称量配方工艺
                var ProcessDs = b_Process.GetWorkOrderProcess(listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray(), "zh-CN");
                if (ProcessDs.Tables.Count > 0) {
                    var lstParameterModel = chWorkOrderProcess.ConvertToList(ProcessDs.Tables[0]);
                    var GroupProcessModels = from lw
                                                 in lstParameterModel
                                             group lw by new { lw.WorkOrderNo } into newlw
                                             select newlw;
                    foreach (var item in GroupProcessModels) {
                        // Process rows whose work order was not loaded are ignored; a matched
                        // order's process list is replaced with the rows from this query.
                        var WorkOrder = listWorkOrders.Where(wo => wo.WorkOrderNo == item.Key.WorkOrderNo).FirstOrDefault();
                        if (WorkOrder != null) {
                            WorkOrder.listWorkOrderProcess = new List<WorkOrderProcess>();
                            foreach (var item1 in item.ToList()) {
                                WorkOrderProcess wop = new WorkOrderProcess();
                                wop.WorkOrderNo = item1.WorkOrderNo;
                                wop.SN = item1.SN;
                                wop.StepNo = item1.StepNo;
                                wop.ConfigCode = item1.ConfigCode;//工艺步序
                                wop.MixingTime = item1.MixingTime;
                                wop.ProcessMassage = item1.ProcessMassage;
                                WorkOrder.listWorkOrderProcess.Add(wop);
                            }
                        }
                    }
                }
                else {
                    // When the process query returns no table, every loaded work order is dropped,
                    // including ones appended by earlier calls.
                    listWorkOrders.Clear();
                }
                #endregion



            }
        }
    }
    catch (Exception ex) {
        // Failures here are logged under the Error type, not Mixer as elsewhere in this class.
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
    }
}
#endregion

#region 获取物料桶数量
/// <summary>
/// 新增设置料桶物料余量
/// </summary>
/// <param name="strScale">磅秤</param>
private void GetMaterialQty(string strScale, BucketsModel bucketsModel) {

    try {
        #region BackgroundWorker方式计量，等待完成
        RunWorkerCompletedEventHandler opration_compleated = null;
        using (BackgroundWorker bw = new BackgroundWorker()) {

            bw.DoWork += (send, args) => {

            };
            bw.RunWorkerCompleted += opration_compleated = (send, args) => {

            };
            bw.RunWorkerAsync();
        }
        #endregion
    }
    catch (Exception ex) {
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Mixer);
    }
}


private void GetOldMaterialQty(string strScale, BucketsModel bucketsModel) {
    try {
        #region BackgroundWorker方式计量，等待完成
        RunWorkerCompletedEventHandler opration_compleated = null;
        using (BackgroundWorker bw = new BackgroundWorker()) {

            // A new state object carries the owner, scale name and bucket model, and its
            // DoGetOldMaterialQty method is the DoWork handler, which BackgroundWorker runs on a
            // thread-pool thread.
            bw.DoWork += new OldMaterialQtyWorkerState { owner = this, strScale = strScale, bucketsModel = bucketsModel }.DoGetOldMaterialQty;
            bw.RunWorkerCompleted += opration_compleated = (send, args) => {

            };
            bw.RunWorkerAsync();
        }


        #endregion

    }
    catch (Exception ex) {
        Log.GetIns().WriteErrorLog(ex, Log.LogType.Mixer);
    }
}
#endregion
}
}
