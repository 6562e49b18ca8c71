/*
 * Drives a rubber weighing scale alongside the main batch scale of a mixer machine, turning the
 * scale's completion events into the next metering, discharge, middle-bucket discharge or mixer
 * process step. OnChildConstructors builds the scale with its PLC signal names and subscribes
 * handlers, and each handler forwards to an overridable On… method. OnPLCRunning loads formulas
 * and starts metering. The chain then continues: metering complete leads to discharge into the
 * middle bucket, and a call request queues a "Rubber" entry that leads to middle discharge. Middle
 * discharge complete removes the finished section and releases any held discharge. The section
 * list of CurrentRubberWorkOrder, RubberFeedingQueue and the isMiddleDischarge flag are the shared
 * state every step reads, and OnSystemReset clears all three.
 */
using System;
using System.Linq;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;
using System.Collections;
using System.Collections.Generic;

using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.CustomScale;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.CustomModel;

using System.Data.SqlClient;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// Adds the rubber scale behaviour on top of SP_MSL_Machine by overriding its PLC signal
    /// properties, work order hooks and mixer process hooks.
    /// </summary>
    public class SP_ML_RMachine : SP_MSL_Machine
    {
        #region 添加对象变量
        /// <summary>
        /// PLC signal names for the rubber scale group, filled once in OnChildConstructors and
        /// handed to the RubberScales constructor.
        /// </summary>
        private ScaleGroupParamModel rubberScaleGroupParamModel;
        /// <summary>
        /// Null until OnChildConstructors has run; the signal setters and most handlers below
        /// dereference it directly, so they rely on that call having happened first.
        /// </summary>
        private RubberScales rubberScale;
        /// <summary>
        /// Holds a pending rubber call; the Contains checks keep at most one entry with LineNo
        /// "Rubber", so it works as a flag that middle discharge complete, manual complete and
        /// system reset clear.
        /// </summary>
        protected List<CallSelectModel> RubberFeedingQueue = new List<CallSelectModel>();
        #endregion

        #region Static Constructor
        /// <summary>
        /// Points the WPF default style key of this control at CustomTemplate, so the template
        /// looked up for CustomTemplate is also used for this machine.
        /// </summary>
        static SP_ML_RMachine()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SP_ML_RMachine), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }
        #endregion

        #region 函數
        #region 继承OverRead
        /// <summary>
        /// Runs after the base child setup, so the device service and CurrentRubberWorkOrder from
        /// the base are in place before the scale is built around them.
        /// </summary>
        protected override void OnChildConstructors(DeviceService.Device.DeviceService deviceService)
        {
            base.OnChildConstructors(deviceService);

            // Each property holds the name of a signal or formula entry that the scale resolves
            // later; RealTime is left empty and ScaleType is the literal "0".
            rubberScaleGroupParamModel = new ScaleGroupParamModel()
            {
                ConduitNo = "RubberConduitNo",
                DischargeStart = "RubberDischargeStart",
                DownLoadFormula = "RubberDownLoadFormula",
                Fromula = "Formula_Rubber",
                FunctionFlag = "RubberFunctionFlag",
                GetWeighings = "RubberGetWeighings",
                Measurement = "RubberMeasurement",
                MeasurementConduitNo = "RubberMeasurementConduitNo",
                MeteringStart = "RubberMeteringStart",
                MiddleCheck = "RubberMiddleCheck",
                MiddleDischargeStart = "RubberMiddleDischargeStart",
                RealTime = "",
                ScaleType = "0",
                UploadWeighings = "RubberUploadWeighings",
                ScanBarcodeStart="RubberScanBarcodeStart"
            };

            // The scale receives the CurrentRubberWorkOrder reference held at this moment,
            // together with the signal names and the device service.
            rubberScale = new RubberScales(rubberScaleGroupParamModel, deviceService, CurrentRubberWorkOrder);
            // Every scale event is routed to a private handler, and each handler forwards to a
            // protected virtual method so a derived machine can change the reaction without
            // rewiring the events.
            rubberScale.AutoComplete += new RubberScales.ScaleEventArgs(rubberScale_AutoComplete);
            rubberScale.CallComplete += new RubberScales.ScaleEventArgs(rubberScale_CallComplete);
            rubberScale.MeteringComplete += new RubberScales.ScaleEventArgs(rubberScale_MeteringComplete);
            rubberScale.DischargeComplete += new RubberScales.ScaleEventArgs(rubberScale_DischargeComplete);
            rubberScale.WeighingRecord += new RubberScales.WeighingRecordEventArgs(rubberScale_WeighingRecord);
            rubberScale.ScaleWeighingRecordBarcode += new RubberScales.WeighingRecordEventArgs(rubberScale_ScaleWeighingRecordBarcode);
            rubberScale.MiddleDischargeComplete += new RubberScales.ScaleEventArgs(rubberScale_MiddleDischargeComplete);
            rubberScale.ManualComplete += new RubberScales.ScaleEventArgs(rubberScale_ManualComplete);
        }

        /// <summary>
        /// Starts a new run when the PLC reports running: main batch metering and rubber metering
        /// are each started if they can be, and the machine is marked RUNNING only if at least one
        /// of them started.
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                base.OnPLCRunning();
                bool isOK = false;

                // Without any work order there is nothing to run, so only the ready signal is
                // dropped and the state is left as it was.
                if (listWorkOrders.Count > 0)
                {
                    isOK = false;
                    // Main metering starts only if the batch formula for the first work order's
                    // line could be loaded.
                    bool bResult = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                    if (bResult)
                    {
                        isOK = true;
                        BatchStartMetering();
                    }

                    if (SystemSetting.RubberScaleExist)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // The rubber order is disposed and reloaded from the first work order,
                            // so sections left from an earlier run do not stay in the list.
                            CurrentRubberWorkOrder.Dispose();
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }

                        // Rubber metering starts only if some section still waits in
                        // DownloadFormula and none waits in Discharge; for sections [Discharge,
                        // DownloadFormula] the scale still holds weighed material, so metering
                        // waits until that discharge completes.
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                isOK = true;
                                rubberScale.MeteringRun();
                            }
                        }
                    }

                    // isOK is true if either the main batch formula or the rubber metering start
                    // succeeded; with neither, the machine goes IDLE and drops ready.
                    if (isOK)
                    {
                        try
                        {
                            MState = RunningState.RUNNING;
                            // Writes order state 2 for the first work order; OnMixerProcessEnd
                            // later writes 3 or 1 for the finished order.
                            OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel
                            {
                                OrderState = 2,
                                WorkOrderNo = listWorkOrders[0].WorkOrderNo
                            }
                            );

                            // Failures while marking the order or starting the mixer process are
                            // logged with the WriteState log type, separate from the outer catch.
                            OnMixerProcessRun();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteState);
                        }
                    }
                    else
                    {
                        MState = RunningState.IDLE;
                        OnSystemReadyOFF();
                    }


                }
                else
                {
                    OnSystemReadyOFF();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        #region 系统PLC讯号
		/// <summary>
		/// Each rubber handshake setter writes the value into the scale's matching handshake object
		/// first and then stores it in the base, so the scale and the base hold the same bit.
		/// </summary>
		protected override bool RubberUploadStart
        {
            get
            {
                return base.RubberUploadStart;
            }
            set
            {
                rubberScale.H_RubberUpLoad.Start = value;
                base.RubberUploadStart = value;
            }
        }
		protected override bool RubberUploadRequest
        {
            get
            {
                return base.RubberUploadRequest;
            }
            set
            {
                rubberScale.H_RubberUpLoad.Request = value;
                base.RubberUploadRequest = value;
            }
        }
        protected override bool RubberCallStart
        {
            get
            {
                return base.RubberCallStart;
            }
            set
            {
                rubberScale.H_RubberCall.Start = value;
                
                base.RubberCallStart = value;
            }
        }
        protected override bool RubberCallRequest
        {
            get
            {
                return base.RubberCallRequest;
            }
            set
            {
                rubberScale.H_RubberCall.Request = value;
                base.RubberCallRequest = value;
            }
        }
        /// <summary>
        /// The auto and manual mode bits are passed to the scale's rubberAuto and rubberManual
        /// objects as DeviceValue before the base stores them.
        /// </summary>
        protected override bool Rubber_AUTO
        {
            get
            {
                return base.Rubber_AUTO;
            }
            set
            {
                rubberScale.rubberAuto.DeviceValue = value;
                
                base.Rubber_AUTO = value;
            }
        }
        protected override bool Rubber_MANUAL
        {
            get
            {
                return base.Rubber_MANUAL;
            }
            set
            {
                rubberScale.rubberManual.DeviceValue = value;
                base.Rubber_MANUAL = value;
            }
        }
        /// <summary>
        /// The laser setters publish the value on the shared real-time rubber notify object as well
        /// as storing it in the base.
        /// </summary>
        protected override bool RubberLaser
        {
            get
            {
                return base.RubberLaser;
            }
            set
            {
                SystemClass.RealTimeValue.currentRubberNotify.RubberLaser = value;
                base.RubberLaser = value;
            }
        }
        protected override bool RubberDeliverLaser
        {
            get
            {
                return base.RubberDeliverLaser;
            }
            set
            {
                SystemClass.RealTimeValue.currentRubberNotify.DeliverRubberLaser = value;
                base.RubberDeliverLaser = value;
            }
        }

        //胶料排料请求
        private void RubberDischargeRun()
        {
            OnRubberDischargeRun();
        }
        #endregion

        /// <summary>
        /// Exceptions from the call handling are logged here so they do not escape into the scale's
        /// event raising.
        /// </summary>
        private void rubberScale_CallComplete(string ScaleType)
        {
            try
            {
                OnRubberCallComplete();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// After an automatic cycle, metering restarts under the same DownloadFormula/Discharge
        /// rule as OnPLCRunning; with no section left to download, the formula is reloaded only
        /// while batches remain.
        /// </summary>
        private void rubberScale_AutoComplete(string ScaleType)
        {

            try
            {
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                    {
                        rubberScale.MeteringRun();
                    }
                }
                else
                {
                    // With CurrentRubberBatch 2 and FinishBatch 5 the formula for the next batch
                    // is reloaded from the first work order; at 5 of 5 nothing more is started.
                    if (CurrentRubberWorkOrder.CurrentRubberBatch < CurrentRubberWorkOrder.FinishBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }

                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                rubberScale.MeteringRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
        private void rubberScale_ManualComplete(string ScaleType)
        {
            OnRubberManualComplete();
        }
        private void rubberScale_MeteringComplete(string ScaleType)
        {
            OnRubberMeteringComplete();
        }

        private void rubberScale_DischargeComplete(string ScaleType)
        {
            OnRubberDischargeComplete();
        }
        private void rubberScale_MiddleDischargeComplete(string ScaleType)
        {
            OnRubberMiddleDischargeComplete(ScaleType);
        }

        /// <summary>
        /// Records reported by the scale are passed unchanged to AddWeighingRecord.
        /// </summary>
        private void rubberScale_WeighingRecord(string ScaleType, List<AutoScale.Model.AWS.WeighingRecordModel> listWeighingRecordModels)
        {
            AddWeighingRecord(listWeighingRecordModels);
        }

        /// <summary>
        /// Only the first record of the list is used for the real-time value and the rubber value;
        /// on an empty list FirstOrDefault passes null to both.
        /// </summary>
        private void rubberScale_ScaleWeighingRecordBarcode(string ScaleType, List<AutoScale.Model.AWS.WeighingRecordModel> listWeighingRecordModels)
        {
            AddRubberWeighingRealTimeValue(listWeighingRecordModels.FirstOrDefault());
            AddRubberValue(listWeighingRecordModels.FirstOrDefault());
        }
        

        #region Virtual Function
        /// <summary>
        /// After the base loads the work orders, mixer process steps are fetched for all of their
        /// order numbers, but they are attached to the first order only and then shown.
        /// </summary>
        protected override void OnGetWorkOrder(string[] strLineNo)
        {
            try
            {
                base.OnGetWorkOrder(strLineNo);

                if (listWorkOrders.Count > 0)
                {
                    //创建混炼工艺参数
                    DataSet dsMixerProcess = b_Process.GetWorkOrderMixerProcess(listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray());
                    // Only the first table of the returned set is converted; an empty set leaves
                    // the first order's process list as it was.
                    if (dsMixerProcess.Tables.Count > 0)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            listWorkOrders[0].listMixerProcessModels = chMixerProcessModel.ConvertToList(dsMixerProcess.Tables[0]);
                            UpdateWorkProcessDetail();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }


        /// <summary>
        /// Rebuilds the shown process step list from the first work order's mixer steps, replacing
        /// the previous list on every call; each step starts with ProcessState 0 and
        /// ProcessContinue.
        /// </summary>
        protected virtual void UpdateWorkProcessDetail()
        {
            try
            {
                #region 更新显示工艺参数

                if (listWorkOrders[0].listMixerProcessModels != null)
                {
                    // The word code group named "ProcessConfigTable" supplies the step texts; if
                    // it is missing the steps are still listed, but with no message.
                    var data = SystemClass.LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();
                    SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails = new List<WorkOrderProcessNotify>();
                    foreach (MixerProcessModel processModel in listWorkOrders[0].listMixerProcessModels)
                    {
                        WorkOrderProcessNotify workOrderNotify = new WorkOrderProcessNotify
                        {
                            #region 把mixerModel赋值到显示的notify绑定类里
                            Condition = processModel.Condition,
                            ConfigCode = processModel.ConfigCode,
                            DownTime = processModel.DownTime,
                            MixingTime = processModel.MixingTime,
                            Pressure = processModel.Pressure,
                            processExecute=ProcessExecute.ProcessContinue,
                            ProcessState = 0,
                            SN = processModel.SN,
                            Speed = processModel.Speed,
                            StepNo = processModel.StepNo,
                            Temperature = processModel.Temperature,
                            TippingBucketTime = processModel.TippingBucketTime,
                            Type = processModel.Type,
                            UpTime = processModel.UpTime,
                            WorkOrderNo = processModel.WorkOrderNo
                            #endregion
                        };
                        if (data != null)
                        {
                            // WordCode is split on commas, and the LanguageText of every code
                            // whose ControlName is in that split and whose LanguageCode equals the
                            // current UI culture name is joined with "/"; codes "A,B" with texts
                            // "x" and "y" give "x/y".
                            workOrderNotify.ProcessMassage = string.Join("/", data.ListWordCodeModels.Where(code =>processModel.WordCode.Split(',').Contains(code.ControlName) && code.LanguageCode == System.Threading.Thread.CurrentThread.CurrentUICulture.Name).Select(code => code.LanguageText));
                        }
                        SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Add(workOrderNotify);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        #region add 工单某一个批次完成方法

        /// <summary>
        /// Records the finished batch count for an order only if it is in listWorkOrders and is the
        /// current main or current rubber order; both the list entry and each matching current
        /// order are updated.
        /// </summary>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            try
            {
                WorkOrderModel tempWorkOrder = listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                if (tempWorkOrder != null)
                {
                    // An order that is listed but is neither current order is left untouched and
                    // the method returns false; any exception also returns false.
                    if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO || CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                    {
                        tempWorkOrder.FinishBatch = Batch;
                        tempWorkOrder.isComplete = isComplete;
                        if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            CurrentWorkOrder.isComplete = isComplete;
                            CurrentWorkOrder.FinishBatch = Batch;
                            // Only the main order pushes the batch number to the production
                            // notify.
                            SystemClass.RealTimeValue.currentProductionNotify.Batch = Batch;
                        }
                        if (CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            CurrentRubberWorkOrder.isComplete = isComplete;
                            CurrentRubberWorkOrder.FinishBatch = Batch;
                        }

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region 称量------------------------------------------------------------

        /// <summary>
        /// Handles a rubber call request by queueing it and starting middle discharge when the mode
        /// and process step allow it; a call that arrives while middle discharge is in progress is
        /// logged and dropped.
        /// </summary>
        protected virtual void OnRubberCallComplete()
        {
            try
            {
                if(SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge)
                {
                    global::Common.Log.GetIns().WriteReadmeLog(new ArrayList { "启动胶料叫料讯号时，胶料正在排料中" }, global::Common.Log.LogType.ReadyState);
                    return;
                }

                // In local mode a call is acted on only during a rubber process step (type 1) with
                // a section waiting in MiddleDischarge; the first such call queues "Rubber" and
                // discharges, and a repeat call while queued does nothing.
                if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                    {
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                        {
                            // Count above zero was checked just before, so FirstOrDefault finds
                            // the first MiddleDischarge section here.
                            SectionFormulaModel g = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => (meterState.meteringState == MeteringStateEnum.MiddleDischarge)).FirstOrDefault();
                            if (g != null)
                            {

                                if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                                {
                                    RubberFeedingQueue.Add(new CallSelectModel
                                    {
                                        LineNo = "Rubber"
                                    });
                                    RubberDischargeRun();
                                }
                            }
                        }
                    }

                }
                else if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    // In remote mode the call is always queued, even outside a rubber step, so
                    // OnMixerProcessRunComplete can act on it once the rubber step finishes.
                    if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                    {
                        RubberFeedingQueue.Add(new CallSelectModel
                        {
                            LineNo = "Rubber"
                        });
                    }


                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                    {
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                        {
                            SectionFormulaModel g = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => (meterState.meteringState == MeteringStateEnum.MiddleDischarge)).FirstOrDefault();
                            if (g != null)
                            {
                                global::Common.Log.GetIns().WriteReadmeLog(new ArrayList { "胶料当前批次:" + g.CurrentBatch + ",工艺当前批次：" + SystemClass.RealTimeValue.processNotify.CurrentBatch, "胶料当前段:" + g.Section + ",工艺当前段：" + SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo }, global::Common.Log.LogType.ReadyState, "process");
                                global::Common.Log.GetIns().WriteReadmeLog(new ArrayList { "主磅当前为远端叫料" }, global::Common.Log.LogType.ReadyState, "0");
                                // Discharge runs only when the middle-bucket section belongs to
                                // the step now running: process batch 3 step 2 with section batch
                                // 3 section 2 matches, while section 3 or batch 4 waits.
                                if (SystemClass.RealTimeValue.processNotify.CurrentBatch == g.CurrentBatch && SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == g.Section)
                                {
                                    RubberDischargeRun();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        #region 磅称量操作
        /// <summary>
        /// Overridable hooks that start metering or discharge on the scale directly.
        /// </summary>
        protected virtual void OnRubberMeteringRun()
        {
            rubberScale.MeteringRun();
        }

        /// <summary>
        /// Discharge into the middle bucket starts only while fewer than RubberSNum sections are
        /// held there and a section waits in Discharge; with RubberSNum 2 and one section held it
        /// starts, and with two it waits for OnRubberMiddleDischargeComplete.
        /// </summary>
        protected virtual void OnRubberMeteringComplete()
        {
            try
            {
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() < SystemSetting.RubberSNum)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                    {
                        rubberScale.DischargeRun();
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion

        protected virtual void OnRubberScaleDischargeRun()
        {
            rubberScale.DischargeRun();
        }

        /// <summary>
        /// After the scale discharges, a queued call is served first, and then metering restarts
        /// under the same DownloadFormula/Discharge and remaining-batch rules as the auto cycle
        /// handler.
        /// </summary>
        protected virtual void OnRubberDischargeComplete()
        {
            try
            {
                OnRubberDischargeRun();
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(wm => wm.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                    {
                        rubberScale.MeteringRun();
                    }
                }
                else
                {
                    if (CurrentRubberWorkOrder.CurrentRubberBatch < CurrentRubberWorkOrder.FinishBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }

                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                rubberScale.MeteringRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Starts middle-bucket discharge only when a call is queued, a section waits in
        /// MiddleDischarge and MainLocal is set.
        /// </summary>
        protected virtual void OnRubberDischargeRun()
        {
            try
            {
                if (RubberFeedingQueue.Count > 0)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                    {
                        SectionFormulaModel g = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => (meterState.meteringState == MeteringStateEnum.MiddleDischarge)).FirstOrDefault();
                        if (g != null)
                        {
                            if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                            {
                                global::Common.Log.GetIns().WriteReadmeLog(new ArrayList { "主磅当前为本地端叫料" }, global::Common.Log.LogType.ReadyState, "0");
                                OnRubberMiddleDischargeRun();
                                // Raising isMiddleDischarge after the start makes
                                // OnRubberCallComplete ignore further calls until
                                // OnRubberMiddleDischargeComplete clears it.
                                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                            }
                        }
                    }
                    else
                    {
                        // A queued call with nothing in the middle bucket is only logged, and the
                        // call stays queued.
                        global::Common.Log.GetIns().WriteReadmeLog(new ArrayList { "胶料中间桶没有可排的胶料" }, global::Common.Log.LogType.ReadyState, "0");
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Overridable hook that starts the middle-bucket discharge on the scale.
        /// </summary>
        protected virtual void OnRubberMiddleDischargeRun()
        {
            rubberScale.MiddleDischargeRun();
        }

        /// <summary>
        /// Closes a middle-bucket discharge: the pending call and the discharge flag are cleared
        /// before the section list is changed, so a new call can be accepted afterwards.
        /// </summary>
        protected virtual void OnRubberMiddleDischargeComplete(string ScaleType)
        {
            try
            {
                RubberFeedingQueue.Clear();
                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = false;

                SectionFormulaModel model1 = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => (meterState.meteringState == MeteringStateEnum.MiddleDischarge)).FirstOrDefault(); 
                if (model1 != null)
                {
                    // The first entry of the section list is removed whenever any MiddleDischarge
                    // section exists; this takes the list's front to be the section just emptied.
                    CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAt(0);
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        global::Common.Log.GetIns().WriteReadmeLog(new ArrayList { "中间桶排料完成，主磅当前为本地端叫料" }, global::Common.Log.LogType.ReadyState, "0");
                    }
                }
                // A section held back in Discharge by the RubberSNum limit is released now that
                // the middle bucket has room.
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                {
                    global::Common.Log.GetIns().WriteReadmeLog(new ArrayList { "中间桶排料完成，计量磅需要排料，执行排料动作" }, global::Common.Log.LogType.ReadyState, "0");
                    rubberScale.DischargeRun();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        #endregion

        #region 手动投料---------------------------

        /// <summary>
        /// After manual feeding the pending call is dropped; in local mode during a rubber step the
        /// process then moves to its next step.
        /// </summary>
        protected virtual void OnRubberManualComplete()
        {
            try
            {
                RubberFeedingQueue.Clear();
                if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                    {
                        OnUpdateProcessStateAndNextProcess();
                    }
                }
             
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        #endregion

        #region Mixer工艺--------------------
        /// <summary>
        /// Kept as a pass-through to the base process start.
        /// </summary>
        protected override void OnMixerProcessRun()
        {
            base.OnMixerProcessRun();
        }

        /// <summary>
        /// Chooses the follow-up for a finished mixer step by its Type; types outside 1 to 10 do
        /// nothing here.
        /// </summary>
        protected override void OnMixerProcessRunComplete()
        {
            try
            {
                switch (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type)
                {
                    case 1:
                        global::Common.Log.GetIns().WriteReadmeLog(new ArrayList { "胶料工艺执行中，开始执行胶料排料动作,MS" }, global::Common.Log.LogType.ReadyState, "process");
                        // For a rubber step in remote mode, a queued call is handled again through
                        // OnRubberCallComplete, which discharges only if the section's batch and
                        // section match this step.
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                        {
                            if (RubberFeedingQueue.Count > 0)
                            {
                                global::Common.Log.GetIns().WriteReadmeLog(new ArrayList { "胶料工艺执行中，开始执行胶料排料动作,执行中间桶排料" }, global::Common.Log.LogType.ReadyState, "process");
                                OnRubberCallComplete();
                            }
                            else
                            {
                                global::Common.Log.GetIns().WriteReadmeLog(new ArrayList { "胶料工艺执行中，开始执行胶料排料动作,没有排料讯号" }, global::Common.Log.LogType.ReadyState, "process");
                            }

                        }
                        break;
                    case 2:
                    case 3:
                        global::Common.Log.GetIns().WriteReadmeLog(new ArrayList { "主磅工艺执行中，开始执行主磅排料动作" }, global::Common.Log.LogType.ReadyState, "process");
                        // For types 2 and 3 in remote mode, the main scale's discharge decision is
                        // left to MeteringCompleteDischargeJudge.
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                        {
                            MeteringCompleteDischargeJudge();
                        }
                        break;
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        // Types 4 to 10 have no scale action and move straight to the next process
                        // step.
                        OnUpdateProcessStateAndNextProcess();
                        break;

                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }

        }

        /// <summary>
        /// After the whole mixer process ends, the work order is completed if both the rubber and
        /// main sides are done; otherwise the process list is cleared and run again for the next
        /// batch.
        /// </summary>
        protected override void OnMixerProcessEnd()
        {
            try
            {
                base.OnMixerProcessEnd();
                bool receComplete = false;
                bool workOrderComplete = false;
                //1胶料工单
                if (CurrentRubberWorkOrder.FinishBatch > CurrentRubberWorkOrder.CurrentRubberBatch)
                {
                }
                else
                {
                    // The rubber side counts as done only when its current batch has reached
                    // FinishBatch and no sections are left in its list.
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Count == 0)
                    {
                        receComplete = true;
                    }
                }

                //2主工单
                if (CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch)
                {
                }
                else
                {
                    // The main side is done when CurrentBatch has reached FinishBatch.
                    workOrderComplete = true;
                }


                #region 工单完成
                if (receComplete && workOrderComplete)
                {
                    try
                    {
                        // State 3 is written when FinishBatch is at least Batch or the order is
                        // marked complete, else 1; FinishBatch 5 with Batch 10 and isComplete
                        // false gives 1.
                        OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel
                        {
                            OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? 3 : CurrentWorkOrder.isComplete ? 3 : 1,
                            WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                        });
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteState);
                    }
                    global::Common.Log.GetIns().WriteReadmeLog(new ArrayList { "PC Ready 讯号 OFF 启动" }, global::Common.Log.LogType.ReadyState);
                    // The process notify is disposed before ready goes off, so the shown process
                    // does not carry into the next order.
                    SystemClass.RealTimeValue.processNotify.Dispose();
                    OnSystemReadyOFF();
                }
                #endregion
                else
                {
                    // Not finished: the process steps are cleared and the mixer process is started
                    // again.
                    SystemClass.RealTimeValue.processNotify.ClearProcess();
                    OnMixerProcessRun();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        protected override void OnUpdateProcessStateAndNextProcess()
        {
            base.OnUpdateProcessStateAndNextProcess();
        }
        #endregion

        #region 重载输入手工码Virtual

        /// <summary>
        /// Manual barcode input goes only to the rubber scale, and any error is shown to the
        /// operator in a message box rather than logged.
        /// </summary>
        public override void ManualBarcode_DataReceived(string data)
        {
            try
            {
                if (rubberScale != null) rubberScale.ManualBarcode_DataReceived(data);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The base reset runs first; then the call queue, the scale, the rubber notify and the
        /// rubber work order are cleared in that order, all inside one catch so a failure stops the
        /// remaining steps.
        /// </summary>
        protected override void OnSystemReset()
        {
            base.OnSystemReset();
            try
            {
                RubberFeedingQueue.Clear();
                rubberScale.Dispose();
                SystemClass.RealTimeValue.currentRubberNotify.Dispose();
                CurrentRubberWorkOrder.Dispose();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }

        }

        #endregion
        #endregion
        #endregion
        #endregion
    }
}
