/*
 * Handles scale callbacks and drives hopper discharge for the station's work screen. Scale keys
 * "1", "2" and "3" select the HostRealTimeValue, DeputyRealTimeValue and LiquidRealTimeValue
 * holders and the HostScale, DeputyScale and LiquidScale objects.
 * SystemClass.SystemSetting.MachineType chooses between single-section, multi-section single-line
 * and multi-section multi-scale handling, both when a discharge starts and when it completes. A
 * timed discharge runs on a BackgroundWorker: it raises the scale's discharge flag, waits the
 * formula's Interval in seconds, then sets the flag to "1" and marks the holder DischargeComplete.
 * Every handler that has a try block logs exceptions under LogType.PARASET and swallows them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AutoScale.Model.AWS;
using Common;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.StationUI.ScaleStation;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;

namespace AutoWeighingSystem.Business.StationUI
{
    ///// <summary>
    ///// 作業介面首頁 OLSTEST
    ///// </summary>
    public partial class MasterTest : UserControl
    {
        #region 清除磅秤值 2012/05/05 

        /// <summary>
        /// 清除磅秤畫面上的畫面值  2012/05/05
        /// </summary>
        private void ClearRealTimeMassage( string ScaleType)
        {
            // Any exception here is written to the error log and not rethrown, so callers cannot
            // tell whether the clear succeeded.
            try
            {
                // Only "1", "2" and "3" clear anything; any other string, null included, matches
                // no case and leaves every holder untouched.
                switch (ScaleType)
                { 
                    case "1":
                        // The old* fields are reset together with the current fields, so neither
                        // the previous record nor the current one carries over into the next
                        // weighing on this scale.
                        SystemClass.RealTimeValue.HostRealTimeValue.oldBucketNo = "";
                        SystemClass.RealTimeValue.HostRealTimeValue.oldMaterialNo = "";
                        SystemClass.RealTimeValue.HostRealTimeValue.oldMaterialWeight = "";

                        SystemClass.RealTimeValue.HostRealTimeValue.BucketNo = "";
                        SystemClass.RealTimeValue.HostRealTimeValue.MaterialNo = "";
                        SystemClass.RealTimeValue.HostRealTimeValue.MaterialBarcode = "";
                        SystemClass.RealTimeValue.HostRealTimeValue.MaterialWeight = "";
                        // SetValue is numeric, so it is reset to 0 rather than to an empty string
                        // like the text fields above.
                        SystemClass.RealTimeValue.HostRealTimeValue.SetValue = 0;
                         
                        break;
                    // Same reset as the "1" branch, applied to the DeputyRealTimeValue holder.
                    case "2":
                        SystemClass.RealTimeValue.DeputyRealTimeValue.oldBucketNo = "";
                        SystemClass.RealTimeValue.DeputyRealTimeValue.oldMaterialNo = "";
                        SystemClass.RealTimeValue.DeputyRealTimeValue.oldMaterialWeight = "";

                        SystemClass.RealTimeValue.DeputyRealTimeValue.BucketNo = "";
                        SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialNo = "";
                        SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialBarcode = "";
                        SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialWeight = "";
                        SystemClass.RealTimeValue.DeputyRealTimeValue.SetValue = 0;

                        break;
                    // Same reset as the "1" branch, applied to the LiquidRealTimeValue holder.
                    case "3":
                        SystemClass.RealTimeValue.LiquidRealTimeValue.oldBucketNo = "";
                        SystemClass.RealTimeValue.LiquidRealTimeValue.oldMaterialNo = "";
                        SystemClass.RealTimeValue.LiquidRealTimeValue.oldMaterialWeight = "";

                        SystemClass.RealTimeValue.LiquidRealTimeValue.BucketNo = "";
                        SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialNo = "";
                        SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialBarcode = "";
                        SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialWeight = "";
                        SystemClass.RealTimeValue.LiquidRealTimeValue.SetValue = 0;

                        break; 

                }
               
            }
            catch (Exception ex)
            {
                // Logged with the PARASET log type, like every other catch block in this class.
                global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.PARASET);
            }
           
        }
        #endregion



        #region 秤量回饋相關事件 2012/03/09 OLSTEST

        /// <summary>
        /// 秤量回饋原料條碼事件
        /// </summary>
        /// <param name="weighingRecordModel">秤量記錄表</param>
        void Scale_ScaleWeighingRecordBarcode(WeighingRecordModel weighingRecordModel)
        {
            // A null weighingRecordModel throws on the ScaleNo read and ends up in the catch
            // below, so nothing is shown for that record.
            try
            {
                // ScaleNo routes the record. "1", "2" and "3" all go to the same real-time display
                // method with the unchanged model, "0" goes to the rubber value path, and any
                // other value is ignored without logging.
                switch (weighingRecordModel.ScaleNo)
                {
                    case "1":
                        AddWeighingRealTimeValue(weighingRecordModel);
                        break;
                    case "2":
                        AddWeighingRealTimeValue(weighingRecordModel);
                        break;
                    case "3":
                        AddWeighingRealTimeValue(weighingRecordModel);
                        break;
                    // Scale number "0" is the only value that takes the AddRubberValue path
                    // instead of the real-time scale display.
                    case "0":
                        AddRubberValue(weighingRecordModel);
                        break; 
                }
            }
            catch (Exception ex) { global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.PARASET); }
        }

      
        /// <summary>
        /// 秤量回饋記錄事件
        /// </summary>
        /// <param name="listWeighingRecordModels">秤量記錄表</param>
        void Scale_ScaleWeighingRecord(List<WeighingRecordModel> listWeighingRecordModels)
        {
                // There is no try block here, so any exception from AddWeighingRecord propagates
                // to whatever raised this event.
                AddWeighingRecord(listWeighingRecordModels);
        }
        /// <summary>
        /// 中間狀態秤量複核值顯示
        /// </summary>
        /// <param name="ScaleType">磅秤類型</param>
        /// <param name="WeighingRecheckRecordModel">秤量複核model</param>
        void Scale_MiddleCheckComplete(string ScaleType, WeighingRecheckRecordModel WeighingRecheckRecordModel)
        {
            // Two effects follow in order: the matching holder's TotalMeteringValue is
            // overwritten, then the recheck record is appended to the recheck list.
            try
            {
                // An unknown ScaleType skips the holder update, but the record is still passed to
                // AddWeighingRecheckRecord further down.
                switch (ScaleType)
                {
                    case "1":
                        SystemClass.RealTimeValue.HostRealTimeValue.TotalMeteringValue = WeighingRecheckRecordModel.WeighingValue;
                        break;
                    case "2":
                        SystemClass.RealTimeValue.DeputyRealTimeValue.TotalMeteringValue = WeighingRecheckRecordModel.WeighingValue;
                        break;
                    case "3":
                        SystemClass.RealTimeValue.LiquidRealTimeValue.TotalMeteringValue = WeighingRecheckRecordModel.WeighingValue;
                        break; 
                }
                // The single record is wrapped in a new one-element list because
                // AddWeighingRecheckRecord accepts a list, the same shape used for batches of
                // records.
                List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels = new List<WeighingRecheckRecordModel>();
                listWeighingRecheckRecordModels.Add(WeighingRecheckRecordModel);
                AddWeighingRecheckRecord(listWeighingRecheckRecordModels);
            }
            catch (Exception ex) { global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.PARASET); }
        }
        #endregion

        #region 下料相關代碼無參數無介面化 OLSTEST2012/04/13

        /// <summary>
        /// 主機下料方式切換
        /// </summary>
        /// <param name="scaleType"></param>
        private void ScaleDischarge(string scaleType)
        {
            // This is the entry point for starting a discharge. Only the multi-section multi-scale
            // mode uses scaleType; the other two modes examine every scale in the current work
            // order.
            try
            {
                // MachineType is read as a string, so "0", "1" and "2" must match exactly; any
                // other value starts no discharge and logs nothing.
                switch (SystemClass.SystemSetting.MachineType) 
                {
                    case "0":  //單段單秤
                        SectionDischarge();

                            break;

                    case "1":  //多段單秤
                        SectionMoreLineDischarge();
                        break;

                    case "2":  //多段多秤
                        MoreSectionDischarge(scaleType);
                        break; 
                    
                } 

            }

            catch (Exception ex) { global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.PARASET); }
        }

        /// <summary>
        /// 單段單秤下料方式  2012/05/02
        /// </summary>
        private void SectionDischarge()
        {
            // Builds dicDischarge from scale key to discharge seconds, with -1 meaning that scale
            // is not ready. Hoppers open only when every listed scale is ready and the feeding
            // queue is not empty.
            try
            { 
                 SectionFormula sectionFormula;
                 ScaleFormulaType ftscale = null;
                 Dictionary<string, int> dicDischarge = new Dictionary<string, int>();
                 // Only formulas whose FormulaTypeSelection is AutoDischarge are considered, so a
                 // work order without such formulas leaves dicDischarge empty.
                 foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                     // If an item is not a ScaleFormulaType, the as-cast yields null, the switch
                     // then throws, and the whole method ends in the catch block with no discharge
                     // started.
                     ftscale = item as ScaleFormulaType;
                    switch (ftscale.FormulaType) 
                    {
                        case "1":
                             // Only the first section formula of each scale is inspected; later
                             // sections in listSectionFormulas do not affect the decision.
                             sectionFormula = ftscale.listSectionFormulas.FirstOrDefault() as SectionFormula;
                             if (sectionFormula != null)
                             {
                                 // A Discharge state stores the section's Interval as the wait in
                                 // seconds; any other state stores -1 so this scale blocks the
                                 // whole discharge.
                                 if (sectionFormula.meteringState == MeteringState.Discharge)
                                 {

                                     // The ContainsKey guard keeps the first entry for a scale key
                                     // and prevents Add from throwing on a duplicate. For example,
                                     // if two type "1" formulas yield 5 and then -1, key "1" stays
                                     // 5.
                                     if (!dicDischarge.ContainsKey("1"))
                                         dicDischarge.Add("1", sectionFormula.Interval);
                                 }
                                 else
                                 {
                                     if (!dicDischarge.ContainsKey("1"))
                                         dicDischarge.Add("1", -1);
                                 } 
                             }
                             else
                             {
                                 // A scale whose formula has no sections is also treated as not
                                 // ready (-1).
                                 if (!dicDischarge.ContainsKey("1"))
                                     dicDischarge.Add("1", -1);
                             } 
                        break;

                        // Same readiness rule as type "1", stored under key "2".
                        case "2":
                             sectionFormula = ftscale.listSectionFormulas.FirstOrDefault() as SectionFormula;
                             if (sectionFormula != null)
                             {
                                 if (sectionFormula.meteringState == MeteringState.Discharge)
                                 {

                                     if (!dicDischarge.ContainsKey("2"))
                                         dicDischarge.Add("2", sectionFormula.Interval);
                                 }
                                 else
                                 {
                                     if (!dicDischarge.ContainsKey("2"))
                                         dicDischarge.Add("2", -1);
                                 }
                             }
                             else
                             {
                                 if (!dicDischarge.ContainsKey("2"))
                                     dicDischarge.Add("2", -1);
                             } 
                        break;

                        // Same readiness rule as type "1", stored under key "3".
                        case "3":
                             sectionFormula = ftscale.listSectionFormulas.FirstOrDefault() as SectionFormula;
                             if (sectionFormula != null)
                             {
                                 if (sectionFormula.meteringState == MeteringState.Discharge)
                                 {

                                     if (!dicDischarge.ContainsKey("3"))
                                         dicDischarge.Add("3", sectionFormula.Interval);
                                 }
                                 else
                                 {
                                     if (!dicDischarge.ContainsKey("3"))
                                         dicDischarge.Add("3", -1);
                                 }
                             }
                             else
                             {
                                 if (!dicDischarge.ContainsKey("3"))
                                     dicDischarge.Add("3", -1);
                             }  
                        break;
                    }
                }

                // An empty dictionary means no AutoDischarge formula of type "1" to "3" exists, so
                // no hopper opens.
                if (dicDischarge.Count != 0) //計量達到之後如果至少有一台秤需要下料才開啟下料總合開關
                {
                    // The rule is all or nothing: a single -1 blocks every scale. For example,
                    // {"1":5, "2":-1} opens neither hopper, while {"1":5, "2":3} opens both.
                    if (dicDischarge.Values.Where(b => b == -1).Count() == 0)   
                    {
                        // A discharge also needs at least one entry in FeedingSelectQueue. Without
                        // one, nothing opens and ADischargeON is not called.
                        if (FeedingSelectQueue.Count > 0)
                        {
                            // Each ready scale gets its own BackgroundWorker, so the hoppers run
                            // at the same time. The loop returns without waiting for any of them.
                            foreach (var itemSacleDischarge in dicDischarge.Keys)
                            {
                                switch (itemSacleDischarge) 
                                {
                                    case "1":
                                        // The flag writes and the sleep run inside DoWork on a
                                        // worker thread, so the wait does not freeze the UI
                                        // thread.
                                        using (BackgroundWorker b = new BackgroundWorker())
                                        {
                                            b.DoWork += (o, r) =>//主磅配料斗下料開  
                                            {
                                                // The flag goes to "0" at the start and to "1" after
                                                // the wait. The holder's Discharge state moves from
                                                // Discharge to DischargeComplete at the same two
                                                // points.
                                                HostScale.DischargeFlag("0");
                                                SystemClass.RealTimeValue.HostRealTimeValue.Discharge = MeteringState.Discharge;
                                                // Interval is in seconds and is converted to
                                                // milliseconds. For example, an Interval of 5 gives
                                                // Sleep(5000), and an Interval of 0 toggles the flag
                                                // back to "1" with no pause.
                                                Thread.Sleep(dicDischarge["1"] * 1000);
                                                HostScale.DischargeFlag("1");//主磅配料斗下料開完成  
                                                SystemClass.RealTimeValue.HostRealTimeValue.Discharge = MeteringState.DischargeComplete;
                                            };
                                            // The completion handler writes a log entry only when
                                            // DoWork finished without an exception. A failure is
                                            // reported only through r.Error and is not written to
                                            // any log.
                                            b.RunWorkerCompleted += (o, r) =>
                                            {
                                                if (r.Error == null)
                                                {
                                                    // arrLog is a class field that is replaced by a new
                                                    // list before each write, so every log call sends
                                                    // only its own message.
                                                    arrLog = new ArrayList();
                                                    arrLog.Add("01主磅料斗下料時間" + dicDischarge["1"].ToString() + "秒");
                                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WEIGHING);
                                                }
                                            };
                                            // RunWorkerAsync returns at once, and the loop
                                            // continues to the next scale key while this hopper is
                                            // still open.
                                            b.RunWorkerAsync();
                                        }

                                        break;
                                    // Same timed sequence as the "1" branch, driving DeputyScale
                                    // and DeputyRealTimeValue with the seconds stored under key
                                    // "2".
                                    case "2":
                                        using (BackgroundWorker b = new BackgroundWorker())
                                        {
                                            b.DoWork += (o, r) =>//副磅配料斗下料開  
                                            {
                                                DeputyScale.DischargeFlag("0");
                                                SystemClass.RealTimeValue.DeputyRealTimeValue.Discharge = MeteringState.Discharge;
                                                Thread.Sleep(dicDischarge["2"] * 1000);
                                                DeputyScale.DischargeFlag("1");//副磅配料斗下料開完成  
                                                SystemClass.RealTimeValue.DeputyRealTimeValue.Discharge = MeteringState.DischargeComplete;
                                            };
                                            b.RunWorkerCompleted += (o, r) =>
                                            {
                                                if (r.Error == null)
                                                {
                                                    arrLog = new ArrayList();
                                                    arrLog.Add("副主磅料斗下料時間" + dicDischarge["2"].ToString() + "秒");
                                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WEIGHING);
                                                }
                                            };
                                            b.RunWorkerAsync();
                                        }
                                        break;
                                    // Same timed sequence as the "1" branch, driving LiquidScale
                                    // and LiquidRealTimeValue with the seconds stored under key
                                    // "3".
                                    case "3":
                                        using (BackgroundWorker b = new BackgroundWorker())
                                        {
                                            b.DoWork += (o, r) =>//液磅配料斗下料開  
                                            {
                                                LiquidScale.DischargeFlag("0");
                                                SystemClass.RealTimeValue.LiquidRealTimeValue.Discharge = MeteringState.Discharge;
                                                Thread.Sleep(dicDischarge["3"] * 1000);
                                                LiquidScale.DischargeFlag("1");//液磅配料斗下料開完成  
                                                SystemClass.RealTimeValue.LiquidRealTimeValue.Discharge = MeteringState.DischargeComplete;
                                            };
                                            b.RunWorkerCompleted += (o, r) =>
                                            {
                                                if (r.Error == null)
                                                {
                                                    arrLog = new ArrayList();
                                                    arrLog.Add("液主磅料斗下料時間" + dicDischarge["3"].ToString() + "秒");
                                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WEIGHING);
                                                }
                                            };
                                            b.RunWorkerAsync();
                                        }
                                        break; 
                                }
                       
                            }

                            //下料動作中開啟下料完旗標供PLC使用
                            ADischargeON();
                        }
                    }
                }
            }

            catch (Exception ex) { global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.PARASET); }
        }

        /// <summary>
        /// 多段單秤下料方式  2012/05/02
        /// </summary>
        private void SectionMoreLineDischarge()
        {
            // Uses the same readiness dictionary as single-section mode, but also picks production
            // line A or B. The first queued order's LineNo is compared with strLineNo[0] to decide
            // which line's metering and discharge flags are switched.
            try
            {
                SectionFormula sectionFormula;
                ScaleFormulaType ftscale =null;
                Dictionary<string, int> dicDischarge = new Dictionary<string, int>();
                // Only AutoDischarge formulas are examined here, as in single-section mode, and
                // the first section of each scale decides its entry.
                foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    // A non-ScaleFormulaType item makes ftscale null; the switch then throws and
                    // the catch block ends the method.
                    ftscale = item as ScaleFormulaType;
                    switch (ftscale.FormulaType)
                    {
                        case "1":
                            sectionFormula = ftscale.listSectionFormulas.FirstOrDefault() as SectionFormula;
                            if (sectionFormula != null)
                            {
                                // A Discharge state stores the Interval in seconds; anything else
                                // stores -1 and blocks every scale.
                                if (sectionFormula.meteringState == MeteringState.Discharge)
                                {

                                    // The ContainsKey guard keeps the first formula's value for a
                                    // scale key and prevents a duplicate Add from throwing.
                                    if (!dicDischarge.ContainsKey("1"))
                                        dicDischarge.Add("1", sectionFormula.Interval);
                                }
                                else
                                {
                                    if (!dicDischarge.ContainsKey("1"))
                                        dicDischarge.Add("1", -1);
                                }
                            }
                            else
                            {
                                if (!dicDischarge.ContainsKey("1"))
                                    dicDischarge.Add("1", -1);
                            }
                            break;

                        // Same rule as type "1", stored under key "2".
                        case "2":
                            sectionFormula = ftscale.listSectionFormulas.FirstOrDefault() as SectionFormula;
                            if (sectionFormula != null)
                            {
                                if (sectionFormula.meteringState == MeteringState.Discharge)
                                {

                                    if (!dicDischarge.ContainsKey("2"))
                                        dicDischarge.Add("2", sectionFormula.Interval);
                                }
                                else
                                {
                                    if (!dicDischarge.ContainsKey("2"))
                                        dicDischarge.Add("2", -1);
                                }
                            }
                            else
                            {
                                if (!dicDischarge.ContainsKey("2"))
                                    dicDischarge.Add("2", -1);
                            }
                            break;

                        // Same rule as type "1", stored under key "3".
                        case "3":
                            sectionFormula = ftscale.listSectionFormulas.FirstOrDefault() as SectionFormula;
                            if (sectionFormula != null)
                            {
                                if (sectionFormula.meteringState == MeteringState.Discharge)
                                {

                                    if (!dicDischarge.ContainsKey("3"))
                                        dicDischarge.Add("3", sectionFormula.Interval);
                                }
                                else
                                {
                                    if (!dicDischarge.ContainsKey("3"))
                                        dicDischarge.Add("3", -1);
                                }
                            }
                            else
                            {
                                if (!dicDischarge.ContainsKey("3"))
                                    dicDischarge.Add("3", -1);
                            }
                            break;
                    }
                }

                // With no AutoDischarge formula of type "1" to "3", nothing happens on either
                // line.
                if (dicDischarge.Count != 0) //計量達到之後如果至少有一台秤需要下料才開啟下料總合開關
                {
                    // As in single-section mode, one not-ready scale (-1) stops the discharge on
                    // both lines.
                    if (dicDischarge.Values.Where(b => b == -1).Count() == 0)
                    {
                        // Both a non-empty feeding queue and at least two configured line numbers
                        // are required. If either is missing, control moves to the ready-flag
                        // branch below, which again needs two line numbers.
                        if (FeedingSelectQueue.Count > 0 && strLineNo.Length > 1)
                        {
                            //當第一行一個工單為A行時進行A下料否則進行B下料
                            if (FeedingSelectQueue[0].LineNo == strLineNo[0])
                            {
                                //重送上行則關閉下行計量開關
                                AMeteringOFF();
                                // In the line A branch, AMeteringOFF has already been called
                                // before any hopper worker starts.
                                foreach (var itemSacleDischarge in dicDischarge.Keys)
                                {
                                    switch (itemSacleDischarge)
                                    {
                                        // The worker sequence matches single-section mode: flag
                                        // "0", wait Interval seconds, then flag "1" with
                                        // DischargeComplete.
                                        case "1":
                                            using (BackgroundWorker b = new BackgroundWorker())
                                            {
                                                b.DoWork += (o, r) =>//主磅配料斗下料開  
                                                {
                                                    HostScale.DischargeFlag("0");
                                                    SystemClass.RealTimeValue.HostRealTimeValue.Discharge = MeteringState.Discharge;
                                                    Thread.Sleep(dicDischarge["1"] * 1000);
                                                    HostScale.DischargeFlag("1");//主磅配料斗下料開完成  
                                                    SystemClass.RealTimeValue.HostRealTimeValue.Discharge = MeteringState.DischargeComplete;
                                                };
                                                b.RunWorkerCompleted += (o, r) =>
                                                {
                                                    if (r.Error == null)
                                                    {
                                                        arrLog = new ArrayList();
                                                        arrLog.Add("01主磅料斗下料時間" + dicDischarge["1"].ToString() + "秒");
                                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WEIGHING);
                                                    }
                                                };
                                                b.RunWorkerAsync();
                                            }

                                            break;
                                        // Same timed sequence for DeputyScale, using the seconds
                                        // under key "2".
                                        case "2":
                                            using (BackgroundWorker b = new BackgroundWorker())
                                            {
                                                b.DoWork += (o, r) =>//副磅配料斗下料開  
                                                {
                                                    DeputyScale.DischargeFlag("0");
                                                    SystemClass.RealTimeValue.DeputyRealTimeValue.Discharge = MeteringState.Discharge;
                                                    Thread.Sleep(dicDischarge["2"] * 1000);
                                                    DeputyScale.DischargeFlag("1");//副磅配料斗下料開完成  
                                                    SystemClass.RealTimeValue.DeputyRealTimeValue.Discharge = MeteringState.DischargeComplete;
                                                };
                                                b.RunWorkerCompleted += (o, r) =>
                                                {
                                                    if (r.Error == null)
                                                    {
                                                        arrLog = new ArrayList();
                                                        arrLog.Add("副主磅料斗下料時間" + dicDischarge["2"].ToString() + "秒");
                                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WEIGHING);
                                                    }
                                                };
                                                b.RunWorkerAsync();
                                            }
                                            break;
                                        // Same timed sequence for LiquidScale, using the seconds
                                        // under key "3".
                                        case "3":
                                            using (BackgroundWorker b = new BackgroundWorker())
                                            {
                                                b.DoWork += (o, r) =>//液磅配料斗下料開  
                                                {
                                                    LiquidScale.DischargeFlag("0");
                                                    SystemClass.RealTimeValue.LiquidRealTimeValue.Discharge = MeteringState.Discharge;
                                                    Thread.Sleep(dicDischarge["3"] * 1000);
                                                    LiquidScale.DischargeFlag("1");//液磅配料斗下料開完成  
                                                    SystemClass.RealTimeValue.LiquidRealTimeValue.Discharge = MeteringState.DischargeComplete;
                                                };
                                                b.RunWorkerCompleted += (o, r) =>
                                                {
                                                    if (r.Error == null)
                                                    {
                                                        arrLog = new ArrayList();
                                                        arrLog.Add("液主磅料斗下料時間" + dicDischarge["3"].ToString() + "秒");
                                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WEIGHING);
                                                    }
                                                };
                                                b.RunWorkerAsync();
                                            }
                                            break; 
                                    }
                                }

                                //下料動作中開啟下料完旗標供PLC使用
                                ADischargeON();

                            }
                            else
                            {
                                //重送下行則關閉下行計量開關
                                BMeteringOFF();
                                // Line B mirrors line A: BMeteringOFF runs first, the same
                                // per-scale workers start, and BDischargeON follows instead of
                                // ADischargeON.
                                foreach (var itemSacleDischarge in dicDischarge.Keys)
                                {
                                    switch (itemSacleDischarge)
                                    {
                                        // Identical worker sequence to the line A branch; only the
                                        // metering-off and discharge-on calls around this loop
                                        // differ.
                                        case "1":
                                            using (BackgroundWorker b = new BackgroundWorker())
                                            {
                                                b.DoWork += (o, r) =>//主磅配料斗下料開  
                                                {
                                                    HostScale.DischargeFlag("0");
                                                    SystemClass.RealTimeValue.HostRealTimeValue.Discharge = MeteringState.Discharge;
                                                    Thread.Sleep(dicDischarge["1"] * 1000);
                                                    HostScale.DischargeFlag("1");//主磅配料斗下料開完成  
                                                    SystemClass.RealTimeValue.HostRealTimeValue.Discharge = MeteringState.DischargeComplete;
                                                };
                                                b.RunWorkerCompleted += (o, r) =>
                                                {
                                                    if (r.Error == null)
                                                    {
                                                        arrLog = new ArrayList();
                                                        arrLog.Add("01主磅料斗下料時間" + dicDischarge["1"].ToString() + "秒");
                                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WEIGHING);
                                                    }
                                                };
                                                b.RunWorkerAsync();
                                            }

                                            break;
                                        // Same timed sequence for DeputyScale on line B.
                                        case "2":
                                            using (BackgroundWorker b = new BackgroundWorker())
                                            {
                                                b.DoWork += (o, r) =>//副磅配料斗下料開  
                                                {
                                                    DeputyScale.DischargeFlag("0");
                                                    SystemClass.RealTimeValue.DeputyRealTimeValue.Discharge = MeteringState.Discharge;
                                                    Thread.Sleep(dicDischarge["2"] * 1000);
                                                    DeputyScale.DischargeFlag("1");//副磅配料斗下料開完成  
                                                    SystemClass.RealTimeValue.DeputyRealTimeValue.Discharge = MeteringState.DischargeComplete;
                                                };
                                                b.RunWorkerCompleted += (o, r) =>
                                                {
                                                    if (r.Error == null)
                                                    {
                                                        arrLog = new ArrayList();
                                                        arrLog.Add("副主磅料斗下料時間" + dicDischarge["2"].ToString() + "秒");
                                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WEIGHING);
                                                    }
                                                };
                                                b.RunWorkerAsync();
                                            }
                                            break;
                                        // Same timed sequence for LiquidScale on line B.
                                        case "3":
                                            using (BackgroundWorker b = new BackgroundWorker())
                                            {
                                                b.DoWork += (o, r) =>//液磅配料斗下料開  
                                                {
                                                    LiquidScale.DischargeFlag("0");
                                                    SystemClass.RealTimeValue.LiquidRealTimeValue.Discharge = MeteringState.Discharge;
                                                    Thread.Sleep(dicDischarge["3"] * 1000);
                                                    LiquidScale.DischargeFlag("1");//液磅配料斗下料開完成  
                                                    SystemClass.RealTimeValue.LiquidRealTimeValue.Discharge = MeteringState.DischargeComplete;
                                                };
                                                b.RunWorkerCompleted += (o, r) =>
                                                {
                                                    if (r.Error == null)
                                                    {
                                                        arrLog = new ArrayList();
                                                        arrLog.Add("液主磅料斗下料時間" + dicDischarge["3"].ToString() + "秒");
                                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WEIGHING);
                                                    }
                                                };
                                                b.RunWorkerAsync();
                                            }
                                            break; 
                                    }
                                }

                                //下料動作中開啟下料完旗標供PLC使用
                                BDischargeON();
                            }
                           

                        }
                        else
                        {
                            // When the feeding queue is empty, no hopper opens. Only metering is
                            // switched off and a ready flag is raised for the line of
                            // CurrentWorkOrder. With fewer than two line numbers, nothing happens
                            // at all.
                            if (strLineNo.Length > 1)
                            {
                                //當第一行一個工單為A行時進行A下料否則進行B下料
                                if (CurrentWorkOrder.LineNo == strLineNo[0])
                                {
                                    // Line A: metering off first, then the line A discharge-ready
                                    // flag.
                                    AMeteringOFF(); 
                                    DischargeReadyON();
                                }
                                else
                                {
                                    // Line B: metering off first, then the line B discharge-ready
                                    // flag.
                                    BMeteringOFF();
                                    DischargeBReadyON(); 
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex) { global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.PARASET); }
        }

        /// <summary>
        /// 多段多秤下料方式
        /// </summary>
        private void MoreSectionDischarge(string scaleType)
        { 
            // Handles only the scale given by scaleType. It either parks a section that is still
            // emptying its middle bucket in a wait state, or raises that scale's discharge-start
            // flag. No timer runs here and the flag is not reset to "1".
            try
            {


                // Takes the first AutoDischarge formula whose FormulaType equals scaleType. If
                // none matches, the method does nothing and logs nothing.
                var ftscale = CurrentWorkOrder.listScaleFormulas.Where(x => x.FormulaTypeSelection == FormulaTypes.AutoDischarge && x.FormulaType == scaleType).FirstOrDefault();
                if (ftscale != null)
                {
                    //取得配方為中間桶排料的磅秤資料
                    var sectionFormula = ftscale.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.MiddleDischarge).FirstOrDefault();
                    // If any section of that formula is in MiddleDischarge, its state changes to
                    // MoreSectionDischargeWait on the formula object held by CurrentWorkOrder, so
                    // later reads of the work order see the wait state. In that case no PLC flag
                    // is sent.
                    if (sectionFormula != null)
                    {
                        //將狀態改為磅秤等待收料下料開始動作
                        sectionFormula.meteringState = MeteringState.MoreSectionDischargeWait;

                        // A log line records that the middle bucket still holds material and the
                        // scale is waiting.
                        arrLog = new ArrayList();
                        arrLog.Add(scaleType + "中间桶有料,磅秤等待下料");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WEIGHING);
                    }
                    else
                    {
                        // With no section in MiddleDischarge, only the matching scale's flag is
                        // set to "0". An unknown scaleType matches no case, so no flag is sent and
                        // no log is written.
                        switch (scaleType)
                        {
                            case "1":
                                arrLog = new ArrayList();
                                arrLog.Add("多段主磅开始通知PLC排料旗标");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WEIGHING);
                                // Only the start flag is raised here. Unlike the single-section
                                // paths, there is no sleep and no later DischargeFlag("1") in this
                                // method.
                                HostScale.DischargeFlag("0"); //--ADD 中間桶開始排料旗標開啟
                                break;
                            case "2":
                                arrLog = new ArrayList();
                                arrLog.Add("多段副磅开始通知PLC排料旗标");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WEIGHING);
                                // Deputy scale counterpart: a log line, then the start flag "0".
                                DeputyScale.DischargeFlag("0");//--ADD 中間桶開始排料旗標開啟
                                break;
                            case "3":
                                arrLog = new ArrayList();
                                arrLog.Add("多段液磅开始通知PLC排料旗标");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WEIGHING);
                                // Liquid scale counterpart: a log line, then the start flag "0".
                                LiquidScale.DischargeFlag("0");//--ADD 中間桶開始排料旗標開啟
                                break;
                        }
                    }
                }
            }
            catch (Exception ex) { global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.PARASET); }
        }

        #endregion

        #region 下料放料完成相關代碼 OLSTEST2012/04/13

        /// <summary>
        /// 主機放料完成方式切換  2012/05/02
        /// </summary>
        /// <param name="scaleType">磅秤類型</param>
        private void DischargeComplete(string scaleType)
        {
            // This is the counterpart to ScaleDischarge. It dispatches on the same MachineType
            // values, so each mode's discharge start is paired with its completion handler.
            try
            {
                // As in ScaleDischarge, only the multi-section multi-scale mode ("2") uses
                // scaleType, and an unrecognized MachineType does nothing.
                switch (SystemClass.SystemSetting.MachineType)
                {
                    case "0":  //單段單秤

                        SectionDischargeComplete();

                        break;

                    case "1":  //多段單秤
                        SectionMoreLineDischargeComplete();
                        break;

                    case "2":  //多段多秤
                        MoreSectionDischargeComplete(scaleType);
                        break;

                }

            }

            catch (Exception ex) { global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.PARASET); }
        }
        #endregion


    }
}
