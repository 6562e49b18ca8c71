/*
 * Runs one weighing station's auto-discharge cycle on top of CustomTemplate, for scale types "1",
 * "2" and "3", which map to HostScale, DeputyScale and LiquidScale. When the PLC reports running,
 * the first queued work order's batch formula is loaded and BatchStartMetering writes a metering
 * flag to each scale that has a formula to download. Each metering-complete event and each A call
 * re-runs MeteringCompleteDischargeJudge. Once every auto-discharge scale is in the Discharge
 * state and a call is queued in FeedingSelectQueue, it starts the delayed discharges.
 * Discharge-complete events sum the batch weight and record the completion, then
 * ALLScaleDischargeComplete either starts the next batch or closes the order. CurrentWorkOrder,
 * listWorkOrders, FeedingSelectQueue and the arrLog field are shared by these handlers, and arrLog
 * is also used from background workers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Common;
using DeviceService.Device;
using AutoScale.Model;
using AutoScale.Model.AWS;
using System.ComponentModel;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.Scales;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// 操纵台
    /// </summary>
    public class MasterSingle : CustomTemplate
    {
        /// <summary>
        /// 日志变量
        /// </summary>
        private ArrayList arrLog;

        /// <summary>
        /// 胶料磅参数
        /// </summary>
        private ScaleGroupParam RubberScaleParam;

        /// <summary>
        /// 胶料工位
        /// </summary>
        private RubberStation rubberScale;


        /// <summary>
        /// 胶料工段配方
        /// </summary>
        private List<SectionFormula> listRubberSectionFormulaModels;

        /// <summary>
        /// Runs once per type before any instance is created, so the override applies to every
        /// MasterSingle.
        /// </summary>
        static MasterSingle()
        {
            // The default style key points at CustomTemplate rather than MasterSingle, so WPF
            // looks up the control template defined for CustomTemplate and this class adds no
            // visual template of its own.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MasterSingle), new FrameworkPropertyMetadata(typeof (CustomTemplate)));
        }

        /// <summary>
        /// Forwards the device service and the rubber section formulas to the base unchanged; the
        /// private rubber fields of this class are not filled here.
        /// </summary>
        protected override void ON_ChildConstructors(DeviceService.Device.DeviceService deviceService, List<SectionFormula> listRubberSectionFormulaModels)
        {
            base.ON_ChildConstructors(deviceService,listRubberSectionFormulaModels);
        }

        /// <summary>重写PLC状态更改处理方法
        /// 
        /// </summary>
        protected override void ON_PLCRunning()
        {
            // The base handling runs first; the batch logic below then decides whether the station
            // actually starts metering.
            base.ON_PLCRunning();

            #region 如果有工单则启动计量批次
            // Only the first entry of listWorkOrders is used. With no orders, or with a formula
            // that cannot be loaded, the system-ready signal is dropped and nothing is metered.
            if (listWorkOrders.Count > 0)
            {
                // The same call is used again in ALLScaleDischargeComplete to load each following
                // batch; a false result means no metering starts for this order.
                bool result = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                if (result)
                {
                   //当更新工单批次成功
                    try
                    {
                        // Order state 2 is written inside its own try, so a failure to update the
                        // order is only logged, and metering still starts for the loaded batch.
                        ON_UpdateWorkOrderState(new WorkOrderModel() { OrderState = 2, WorkOrderNo = listWorkOrders[0].WorkOrderNo });
                    }
                    catch(Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, Log.LogType.工单操作);
                    }
                    // Metering flags are written before MState becomes RUNNING. If no scale has a
                    // formula to download, BatchStartMetering itself drops system-ready, yet
                    // MState is still set to RUNNING.
                    BatchStartMetering();
                    MState = RunningState.RUNNING;
                }
                else
                {
                    // Marks the station idle when the batch formula for the first order's line
                    // cannot be loaded.
                    MState = RunningState.IDLE;
                    ON_SystemReadyOFF();
                }
            }
            else
            {
                // Reached when listWorkOrders is empty.
                ON_SystemReadyOFF();
            }
            #endregion          
        }

        /// <summary>
        /// This handler and the A/B call, discharge, discharge-ready and metering handlers below
        /// only forward to the base. MeteringCompleteDischargeJudge and ON_ScaleDischargeComplete
        /// call the A discharge and discharge-ready ones directly to switch those lights.
        /// </summary>
        protected override void ON_ACallOFF()
        {
            base.ON_ACallOFF();
        }

        protected override void ON_ACallON()
        {
            base.ON_ACallON();
        }

        protected override void ON_ADischargeOFF()
        {
            base.ON_ADischargeOFF();
        }

        protected override void ON_ADischargeON()
        {
            base.ON_ADischargeON();
        }

        protected override void ON_ADischargeReadyOFF()
        {
            base.ON_ADischargeReadyOFF();
        }

        protected override void ON_ADischargeReadyON()
        {
            base.ON_ADischargeReadyON();
        }


        protected override void ON_AMeteringOFF()
        {
            base.ON_AMeteringOFF();
        }

        protected override void ON_AMeteringON()
        {
            base.ON_AMeteringON();
        }


        protected override void ON_BCallOFF()
        {
            base.ON_BCallOFF();
        }

        protected override void ON_BCallON()
        {
            base.ON_BCallON();
        }

        protected override void ON_BDischargeOFF()
        {
            base.ON_BDischargeOFF();
        }

        protected override void ON_BDischargeON()
        {
            base.ON_BDischargeON();
        }

        protected override void ON_BDischargeReadyOFF()
        {
            base.ON_BDischargeReadyOFF();
        }

        protected override void ON_BDischargeReadyON()
        {
            base.ON_BDischargeReadyON();
        }


        protected override void ON_BMeteringOFF()
        {
            base.ON_BMeteringOFF();
        }

        protected override void ON_BMeteringON()
        {
            base.ON_BMeteringON();
        }
        #region 呼叫与排料
        protected override void ON_CallA()
        {
              // Unlike the other handlers, this one does not call the base. An A call is
              // registered only when strLineNo has at least one entry, and only its first line
              // number is ever queued.
              if (strLineNo.Length > 0)
              {
                  //判断是否所有的投递共享口选择的情况
                  if (ISSectionFeedingSelect())
                  {
                 
                      // A line number already in FeedingSelectQueue is ignored, so repeated A
                      // calls for the same line add just one entry and do not re-run the
                      // judgement.
                      if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                      {
                          FeedingSelectQueue.Add(new CallSelect
                          {
                              LineNo = strLineNo[0]
                          });
                          // Re-running the judgement right after queuing lets a call that arrives
                          // after all scales already reached Discharge start the discharge at
                          // once, instead of waiting for another metering-complete event.
                          MeteringCompleteDischargeJudge();                      
                      }
                  }
              }
        }

        /// <summary>
        /// The B call is not queued here; it goes straight to the base handler.
        /// </summary>
        protected override void ON_CallB()
        {
            base.ON_CallB();
        }

        /// <summary>
        /// 判断是否所有的投递共享口选择的情况 true 是 false 否
        /// </summary>
        private bool ISSectionFeedingSelect()
        {
            // Builds the same per-scale readiness map as MeteringCompleteDischargeJudge but only
            // reports whether all scales are ready, without starting anything.
            try
            {
                  // Stays false unless the map below is non-empty and holds no -1 entry.
                  bool IsRuslt = false;

                  #region 判断当前的当混炼模式为自动排料的
                    // Keys are the scale types "1", "2" and "3". Each value is the first section's
                    // Interval when that section is in Discharge, and -1 when it is not or when
                    // the scale has no section.
                    Dictionary<string,int> dicDischarge = new Dictionary<string,int>();
                    //先获取 供料工位关联到投料口  
                    foreach (var sectionType in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        // Formula types other than "1", "2" and "3" are skipped and do not block
                        // readiness.
                        switch (sectionType.FormulaType)
                        {
                            case "1":
                                // Only the first section of each scale counts. If two
                                // auto-discharge scales share a FormulaType, the first one met
                                // fills the key and ContainsKey keeps the later one from changing
                                // it.
                                var AssociatedMaterialInlet1 = sectionType.listSectionFormulas.FirstOrDefault();
                                if (AssociatedMaterialInlet1 != null)
                                {
                                    if (AssociatedMaterialInlet1.meteringState == MeteringState.Discharge)
                                    {
                                        if (!dicDischarge.ContainsKey("1"))
                                        {
                                            dicDischarge.Add("1", AssociatedMaterialInlet1.Interval);
                                        }
                                    }
                                    else
                                    {
                                        if(!dicDischarge.ContainsKey("1"))
                                        {
                                          dicDischarge.Add("1", -1);
                                        }
                                    }
                                }
                                else
                                {
                                    if (!dicDischarge.ContainsKey("1"))
                                    {
                                        dicDischarge.Add("1", -1); 
                                    }
                                }
                                break;
                            case "2":
                                var AssociatedMaterialInlet2 = sectionType.listSectionFormulas.FirstOrDefault();
                                if (AssociatedMaterialInlet2 != null)
                                {
                                    if (AssociatedMaterialInlet2.meteringState == MeteringState.Discharge)
                                    {
                                        if (!dicDischarge.ContainsKey("2"))
                                        {
                                            dicDischarge.Add("2", AssociatedMaterialInlet2.Interval);
                                        }
                                    }
                                    else
                                    {
                                        if(!dicDischarge.ContainsKey("2"))
                                        {
                                            dicDischarge.Add("2", -1);
                                        }
                                    }
                                }
                                else
                                {
                                    if (!dicDischarge.ContainsKey("2"))
                                    {
                                        dicDischarge.Add("2", -1);
                                    }      
                                }
                                break;
                            case "3":
                                var AssociatedMaterialInlet3 = sectionType.listSectionFormulas.FirstOrDefault();
                                if (AssociatedMaterialInlet3 != null)
                                {
                                    if (AssociatedMaterialInlet3.meteringState == MeteringState.Discharge)
                                    {
                                        if (!dicDischarge.ContainsKey("3"))
                                        {
                                            dicDischarge.Add("3", AssociatedMaterialInlet3.Interval);
                                        }
                                    }
                                    else
                                    {
                                        if (!dicDischarge.ContainsKey("3"))
                                        {
                                            dicDischarge.Add("3", -1); 
                                        }
                                    }
                                }
                                else
                                {
                                    if (!dicDischarge.ContainsKey("3"))
                                    {
                                        dicDischarge.Add("3", -1);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    //查看是否字典中投递共享口都有开始排料的值 
                    if (dicDischarge.Count != 0)
                    {
                        // For example, scale "1" in Discharge with Interval 5 and scale "3" still
                        // metering give {"1": 5, "3": -1}, which makes the result false.
                        if (dicDischarge.Values.Where(b => b == -1).Count() == 0)
                        {
                           IsRuslt = true; 
                        }
                    }

                    return IsRuslt;
                    
                  #endregion
                    

            }
            catch (Exception ex)
            {
                // Any exception while reading the order is logged as a monitoring event and
                // treated as not ready, so the call is not queued.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.监控事件);
                return false;
            }
          
        }
        #endregion
        protected override void ON_Reset()
        {
            base.ON_Reset();
        }
        protected override void ON_ScaleMeteringComplete(string ScaleType)
        {
            // The base handling runs before the judgement, which reads each section's metering
            // state.
            base.ON_ScaleMeteringComplete(ScaleType);
            // Each scale that finishes metering re-runs the check, so only the event that leaves
            // every auto-discharge scale in Discharge can start the discharge.
            MeteringCompleteDischargeJudge();
           
        }

        /// <summary>
        /// //检查是否计量完成后并且排料口收到信号开始排料
        /// </summary>
        private void MeteringCompleteDischargeJudge()
        {
            // Starts discharge only when every auto-discharge scale is in Discharge and an A call
            // is queued. When all scales are ready but no call is queued, only the discharge-ready
            // light is switched on.
            try
            {
                #region 当混炼模式为自动排料的判断是否投递口全部开始排料
                // Filled exactly as in ISSectionFeedingSelect. Here the Interval values are also
                // used as per-scale discharge delays in seconds.
                Dictionary<string, int> dicDischarge = new Dictionary<string, int>();
                //先获取 供料工位关联到投料口  
                foreach (var sectionType in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    switch (sectionType.FormulaType)
                    {
                        case "1":
                            var AssociatedMaterialInlet1 = sectionType.listSectionFormulas.FirstOrDefault();
                            if (AssociatedMaterialInlet1 != null)
                            {
                                if (AssociatedMaterialInlet1.meteringState == MeteringState.Discharge)
                                {
                                    if (!dicDischarge.ContainsKey("1"))
                                    {
                                        dicDischarge.Add("1", AssociatedMaterialInlet1.Interval);
                                    }
                                }
                                else
                                {
                                    if (!dicDischarge.ContainsKey("1"))
                                    {
                                        dicDischarge.Add("1", -1);
                                    }
                                }
                            }
                            else
                            {
                                if (!dicDischarge.ContainsKey("1"))
                                {
                                    dicDischarge.Add("1", -1);
                                }
                            }
                            break;
                        case "2":
                            var AssociatedMaterialInlet2 = sectionType.listSectionFormulas.FirstOrDefault();
                            if (AssociatedMaterialInlet2 != null)
                            {
                                if (AssociatedMaterialInlet2.meteringState == MeteringState.Discharge)
                                {
                                    if (!dicDischarge.ContainsKey("2"))
                                    {
                                        dicDischarge.Add("2", AssociatedMaterialInlet2.Interval);
                                    }
                                }
                                else
                                {
                                    if (!dicDischarge.ContainsKey("2"))
                                    {
                                        dicDischarge.Add("2", -1);
                                    }
                                }
                            }
                            else
                            {
                                if (!dicDischarge.ContainsKey("2"))
                                {
                                    dicDischarge.Add("2", -1);
                                }
                            }
                            break;
                        case "3":
                            var AssociatedMaterialInlet3 = sectionType.listSectionFormulas.FirstOrDefault();
                            if (AssociatedMaterialInlet3 != null)
                            {
                                if (AssociatedMaterialInlet3.meteringState == MeteringState.Discharge)
                                {
                                    if (!dicDischarge.ContainsKey("3"))
                                    {
                                        dicDischarge.Add("3", AssociatedMaterialInlet3.Interval);
                                    }
                                }
                                else
                                {
                                    if (!dicDischarge.ContainsKey("3"))
                                    {
                                        dicDischarge.Add("3", -1);
                                    }
                                }
                            }
                            else
                            {
                                if (!dicDischarge.ContainsKey("3"))
                                {
                                    dicDischarge.Add("3", -1);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                //查看是否字典中投递共享口都有开始排料的值 
                if (dicDischarge.Count != 0)
                {
                    // Any -1 entry means at least one scale is not yet in Discharge, so nothing
                    // happens and a later event must re-run this method.
                    if (dicDischarge.Values.Where(b => b == -1).Count() == 0)
                    {
                        // A non-empty FeedingSelectQueue means an A call was accepted by ON_CallA.
                        // The queue is cleared only in ALLScaleDischargeComplete, so every
                        // judgement until the batch ends sees it as non-empty.
                        if (FeedingSelectQueue.Count > 0)
                        {
                            // One background worker is started per ready scale. The workers run in
                            // parallel, so each scale's delay counts from the same moment rather
                            // than adding up.
                            foreach (var itemSacleDischarge in dicDischarge.Keys)
                            {
                                switch (itemSacleDischarge)
                                {
                                    case "1":
                                        // Each worker waits the scale's Interval in seconds off
                                        // the calling thread, then logs the start and calls
                                        // DischargeFlag("0") on the scale that matches its key.
                                        using (BackgroundWorker b = new BackgroundWorker())
                                        {
                                            b.DoWork += delegate(object send, DoWorkEventArgs args)
                                            {
                                                // The delay is Interval × 1000 ms; for example,
                                                // Interval 3 waits 3000 ms and Interval 0 discharges
                                                // at once. A -1 value cannot reach this point
                                                // because the check above excludes it.
                                                System.Threading.Thread.Sleep(dicDischarge[itemSacleDischarge] * 1000);
                                                // arrLog is a shared field, so a new list is made
                                                // before each log write.
                                                arrLog = new ArrayList();
                                                arrLog.Add("主磅中间桶排料启动");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.生产过程);
                                                // Key "1" discharges through HostScale.
                                                HostScale.DischargeFlag("0");
                                                args.Result = 0;
                                            };
                                            b.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                                            {

                                                b.Dispose();
                                            };
                                            b.RunWorkerAsync();
                                        }
                                 
                                     
                                  
                                    
                                        break;
                                    case "2":
                                        using (BackgroundWorker b = new BackgroundWorker())
                                        {
                                            b.DoWork += delegate(object send, DoWorkEventArgs args)
                                            {
                                                System.Threading.Thread.Sleep(dicDischarge[itemSacleDischarge] * 1000);
                                                arrLog = new ArrayList();
                                                arrLog.Add("副磅中间桶排料启动");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.生产过程);
                                                // Key "2" discharges through DeputyScale.
                                                DeputyScale.DischargeFlag("0");  
                                                args.Result = 0;
                                            };
                                            b.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                                            {

                                                b.Dispose();
                                            };
                                            b.RunWorkerAsync();
                                        }
                                        break;
                                    case "3":
                                        using (BackgroundWorker b = new BackgroundWorker())
                                        {
                                            b.DoWork += delegate(object send, DoWorkEventArgs args)
                                            {
                                                System.Threading.Thread.Sleep(dicDischarge[itemSacleDischarge] * 1000);
                                                arrLog = new ArrayList();
                                                arrLog.Add("液磅中间桶排料启动");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.生产过程);
                                                // Key "3" discharges through LiquidScale.
                                                LiquidScale.DischargeFlag("0");
                                                args.Result = 0;
                                            };
                                            b.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                                            {

                                                b.Dispose();
                                            };
                                            b.RunWorkerAsync();
                                        }
                                        break;
                                    default:
                                        break;
                                }

                            }
                            // The real-time light state is checked first, so repeated judgements
                            // in the same batch do not call ON_ADischargeON again while the light
                            // is already on.
                            if (!Common.SystemClass.RealTimeValue.lightsNotify.ADischarge)
                            {
                                ON_ADischargeON();
                            }
                        }
                        else
                        {
                            // All scales are ready but no A call has been queued yet. The ready
                            // light is raised once, and ON_CallA will re-run this method when the
                            // call arrives.
                            if (!Common.SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                            {
                                ON_ADischargeReadyON();
                            }
                        }
                    }
                }
                #endregion
          
               

            }
            catch (Exception ex)
            {

                // A failure is logged as a monitoring event, and no discharge or light change from
                // this call takes effect after the point of failure.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.监控事件);
            }
        }


        /// <summary>重写回调方法投料完成方法(方法线程受ScaleHost回调类线程控制)
        /// 
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void ON_ScaleDischargeComplete(string ScaleType)
        {
            // The base handling runs first, so the section states read below already include this
            // scale's completion, provided the base updates them.
            base.ON_ScaleDischargeComplete(ScaleType);
            # region  判断所有投料口是否排料完成
            try
            {
                // Maps each scale type to whether its first section is in DischargeComplete. A
                // missing section counts as not complete.
                Dictionary<string, bool> dicDischargeComplete = new Dictionary<string, bool>();
                // The batch weight is the sum of ActualValue over all formula details of each
                // scale's first section. For example, details 12.5 + 7.5 on scale "1" and 30 on
                // scale "2" give 50.
                decimal BatchWegiht = 0;
                //先获取 供料工位关联到投料口  
                foreach (var sectionType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    switch (sectionType.FormulaType)
                    {
                        case "1":
                            var AssociatedMaterialInlet1 = sectionType.listSectionFormulas.FirstOrDefault();
                            if (AssociatedMaterialInlet1 != null)
                            {

                                // The weight is added before the ContainsKey check, so a second
                                // auto-discharge scale with the same FormulaType still adds its
                                // weight even though it does not change the map.
                                BatchWegiht += AssociatedMaterialInlet1.listFormulaDetails.Sum(av => av.ActualValue);

                                if (AssociatedMaterialInlet1.meteringState == MeteringState.DischargeComplete)
                                {
                                    if (!dicDischargeComplete.ContainsKey("1"))
                                    {
                                        dicDischargeComplete.Add("1", true);
                                    }
                                }
                                else
                                {
                                    if(!dicDischargeComplete.ContainsKey("1"))
                                    {
                                         dicDischargeComplete.Add("1", false);
                                    }
                                }
                            }
                            else
                            {
                                if(!dicDischargeComplete.ContainsKey("1"))
                                {
                                     dicDischargeComplete.Add("1", false);
                                }
                            }
                            break;
                        case "2":
                            var AssociatedMaterialInlet2 = sectionType.listSectionFormulas.FirstOrDefault();
                            if (AssociatedMaterialInlet2 != null)
                            {
                                BatchWegiht += AssociatedMaterialInlet2.listFormulaDetails.Sum(av => av.ActualValue);

                                if (AssociatedMaterialInlet2.meteringState == MeteringState.DischargeComplete)
                                {
                                    if(!dicDischargeComplete.ContainsKey("2"))
                                    {
                                         dicDischargeComplete.Add("2", true);
                                    }
                                }
                                else
                                {
                                     if(!dicDischargeComplete.ContainsKey("2"))
                                     {  
                                        dicDischargeComplete.Add("2", false);
                                     }
                                }
                            }
                            else
                            {
                                 if(!dicDischargeComplete.ContainsKey("2"))
                                 {
                                     dicDischargeComplete.Add("2", false);
                                 }
                            }
                            break;
                        case "3":
                            var AssociatedMaterialInlet3 = sectionType.listSectionFormulas.FirstOrDefault();
                            if (AssociatedMaterialInlet3 != null)
                            {
                               
                                BatchWegiht += AssociatedMaterialInlet3.listFormulaDetails.Sum(av => av.ActualValue);

                                if (AssociatedMaterialInlet3.meteringState == MeteringState.DischargeComplete)
                                {
                                    if (!dicDischargeComplete.ContainsKey("3"))
                                    {
                                        dicDischargeComplete.Add("3", true);
                                    }
                                }
                                else
                                {
                                    if(!dicDischargeComplete.ContainsKey("3"))
                                    {
                                        dicDischargeComplete.Add("3", false);
                                    }
                                }
                            }
                            else
                            {
                                if(!dicDischargeComplete.ContainsKey("3"))
                                {
                                    dicDischargeComplete.Add("3", false);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                //查看是否字典投料口中都有开始出料完毕的值 
                if (dicDischargeComplete.Count != 0)
                {
                    // Completion is recorded only once every mapped scale reports true. Earlier
                    // discharge-complete events fall through with nothing done, and their partial
                    // weight sum is dropped.
                    if (dicDischargeComplete.Values.Where(b => b == false).Count() == 0)
                    {
                        //出完排料显著灯

                        if (Common.SystemClass.RealTimeValue.lightsNotify.ADischarge)
                        {
                            ON_ADischargeOFF();
                        }

                        if (Common.SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                        {
                            ON_ADischargeReadyOFF();
                        }

                        //所有的排料口全部排完料
                        WorkOrderCompletionModel workOrderCompletionModel = new WorkOrderCompletionModel();
                        workOrderCompletionModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                        workOrderCompletionModel.Batch = CurrentWorkOrder.CurrentBatch;
                        workOrderCompletionModel.BatchWeight = BatchWegiht;
                        // The weight record is added before the batch is advanced, so it is stored
                        // against the batch that just finished.
                        AddWorkOrderCompletion(workOrderCompletionModel);
                        // The argument is always true here and is not read by
                        // ALLScaleDischargeComplete.
                        ALLScaleDischargeComplete(true);
                        // The base post-discharge step runs only after the batch has been advanced
                        // or the order closed.
                        ON_DischargeCompleteRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.监控事件);
            }
            #endregion
        }

        /// <summary>当所有的排料口全排完料后的操作
        /// 
        /// </summary>
        private void ALLScaleDischargeComplete(bool isBatchComplete)
        {
            // Ends a batch: clears queued calls, stores the finished batch number, then either
            // closes the order or loads and meters the next batch.
            try
            {
                //排料完成
                arrLog = new ArrayList();
                arrLog.Add("本地排料完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.生产过程);
                // Clearing the queue means the next batch waits for a new A call before
                // MeteringCompleteDischargeJudge will discharge.
                FeedingSelectQueue.Clear();
                if (listWorkOrders.Count > 0)
                {
                    try
                    {

                        // Stores CurrentBatch as the finished batch count. The result is not
                        // checked, and a failure is only logged so that the batch still advances.
                        bool result1 = b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel() { FinishBatchNum = CurrentWorkOrder.CurrentBatch, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.工单操作);
                    }

                    // Copies the current batch into the first queued order, so listWorkOrders
                    // reflects the same progress as CurrentWorkOrder.
                    listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;
                    arrLog = new ArrayList();
                    arrLog.Add("当前批次" + CurrentWorkOrder.CurrentBatch);
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.生产计量);
                }
                //如果已经排完料了跳出去
                if (!(CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch))
                {
                    //更新订单完成状态，保存日志，停止计量
                    try
                    {

                        // The state is 3 when FinishBatch reaches the planned Batch or isComplete
                        // is set, and 1 otherwise. For example, Batch 20, FinishBatch 10 and
                        // isComplete false give 1.
                        bool result = b_WorkOrder.UpdateWorkOrderState(new WorkOrderModel() { OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? 3 : CurrentWorkOrder.isComplete ? 3 : 1, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.工单操作);
                    }

                    //本机配方完成，则停止该机
                    SystemResetOFF();
                }
                else
                {
                    // Loads the next batch formula for the first order's line and restarts
                    // metering. If loading fails, or there is no order, nothing further happens
                    // here and the station waits.
                    if (listWorkOrders.Count > 0)
                    {
                        bool result = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                        if (result)
                        {
                           
                            //开始计量
                            BatchStartMetering();
                            
                           
                        }
                        else
                        {
                           
                        }
                    }
                    else
                    { 
           

                    }
                   
                } 
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the remaining steps of the batch change are skipped.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.监控事件);
            }
        }


        /// <summary>
        /// This and the following overrides up to UpdateWorkOrderBatch forward to the base with no
        /// added logic.
        /// </summary>
        protected override void ON_ScaleMiddleCheckComplete(string ScaleType)
        {
            base.ON_ScaleMiddleCheckComplete(ScaleType);
        }

        protected override void ON_ScaleMiddleDischargeComplete(string ScaleType)
        {
            base.ON_ScaleMiddleDischargeComplete(ScaleType);
        }

        /// <summary>
        /// Called from ON_ScaleDischargeComplete after a completed batch has been recorded.
        /// </summary>
        protected override void ON_DischargeCompleteRun()
        {
            base.ON_DischargeCompleteRun();
        }

        protected override void ON_RemoteDischargeCompleteRun()
        {
            base.ON_RemoteDischargeCompleteRun();
        }
        protected override void ON_SystemReadyOFF()
        {
            base.ON_SystemReadyOFF();
        }

        protected override void ON_UpdateWorkBatch()
        {
            base.ON_UpdateWorkBatch();
        }

        /// <summary>更新完成完成的状态
        /// 
        /// </summary>
        /// <param name="workOrderModel"></param>
        protected override void ON_UpdateWorkOrderState(WorkOrderModel workOrderModel)
        {
            // ON_PLCRunning uses this to set state 2 when a batch starts.
            base.ON_UpdateWorkOrderState(workOrderModel);
        }                           


        /// <summary>获取工单信息
        /// 
        /// </summary>
        /// <param name="strLineNo"></param>
        protected override void GetWorkOrder(string[] strLineNo)
        {
            //获取该机最先的工单
            base.GetWorkOrder(strLineNo);
        }


        /// <summary>更新当前工单批次检测配方是否存在
        /// 
        /// </summary>
        /// <param name="LineNo"></param>
        /// <returns></returns>
        protected override bool UpdateCurrentBatchFormula(string LineNo)
        {
            // Its result decides whether metering starts, both in ON_PLCRunning and in
            // ALLScaleDischargeComplete for each following batch.
            return base.UpdateCurrentBatchFormula(LineNo);
        }


        /// <summary>更新正在执行工单的当前批次胶料配方
        /// 
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <returns></returns>
        protected override bool UpdateCurrentBatchRubberFormula(string WorkOrderNo)
        {           
            return base.UpdateCurrentBatchRubberFormula(WorkOrderNo);
        }

        /// <summary>服务器更改网口工艺配方
        /// 
        /// </summary>
        /// <param name="WorkderOrderNo"></param>
        /// <returns></returns>
        protected override bool UpdateWorkerProcess(string WorkderOrderNo)
        {
            return base.UpdateWorkerProcess(WorkderOrderNo);
        }
        
        /// <summary>新增类型实绩
        /// 
        /// </summary>
        protected override void AddWorkOrderCompletion(AutoScale.Model.AWS.WorkOrderCompletionModel workOrderCompletionModel)
        {
            // ON_ScaleDischargeComplete calls this with the work order number, batch and summed
            // batch weight.
            base.AddWorkOrderCompletion(workOrderCompletionModel);
        }

        /// <summary>更新工单的完成记录
        /// 
        /// </summary>
        public override bool UpdateFormulaDetail(string strWorkOrderNO)
        {
            return base.UpdateFormulaDetail(strWorkOrderNO);            
        }

        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            return base.UpdateWorkOrderBatch(strWorkOrderNO, Batch, isComplete);            
        }

        #region Custom Method
        /// <summary>开始计量动作
        /// 
        /// </summary>
        private void BatchStartMetering()
        {
            // Becomes true as soon as any scale receives a metering flag; it is never reset within
            // the loop.
            bool result = false;
            #region 启动计量
            // Only auto-discharge scales of the current order are started. Other formula
            // selections are never flagged here.
            foreach (ScaleFormulaType scaleType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
            {
                // A scale is flagged only if at least one of its sections is in DownloadFormula. A
                // null section list is skipped instead of throwing.
                if (scaleType.listSectionFormulas != null && scaleType.listSectionFormulas.Where(ms=> ms.meteringState == MeteringState.DownloadFormula).Count() > 0)
                {
                  
                    switch (scaleType.FormulaType)
                    {
                        // For example, with scales "1" and "3" where only "3" has a section in
                        // DownloadFormula, only LiquidScale gets the flag and result becomes true.
                        case "1":
                            //当配方存在
                            result = true;
                            // Writes metering flag "1" to the scale for type "1", which the log
                            // line records as the signal that a new formula is to be downloaded.
                            HostScale.MeteringFlag("1");
                            arrLog = new ArrayList();
                            arrLog.Add("Write 主磅计量旗标 1(通知PLC下载新的配方)");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.生产过程);
                            break;
                        case "2":
                            result = true;
                            // Same flag write for scale type "2".
                            DeputyScale.MeteringFlag("1");
                            arrLog = new ArrayList();
                            arrLog.Add("Write 副磅计量旗标 1(通知PLC下载新的配方)");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.生产过程);
                            break;
                        case "3":
                            result = true;
                            // Same flag write for scale type "3".
                            LiquidScale.MeteringFlag("1");
                            arrLog = new ArrayList();
                            arrLog.Add("Write 液磅计量旗标 1(通知PLC下载新的配方)");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.生产过程);
                            break; 
                        // An auto-discharge scale with any other type is neither flagged nor
                        // counted toward result.
                        default:                        
                            break;
                    }
               
                }               
            }
            #endregion

            // No scale had a formula waiting to download, so system-ready is dropped instead of
            // leaving the station waiting for metering that will never start.
            if (!result)
            {
                ON_SystemReadyOFF();
            }
            else
            {
              
            }
        }


        #endregion
    }
}
