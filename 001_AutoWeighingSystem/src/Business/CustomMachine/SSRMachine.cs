/*
 * Runs a machine's rubber (胶料) scale on top of SSMachine and ties it into the batch and mixer
 * process flow. OnChildConstructors builds a RubberScales device from a set of rubber signal keys
 * and subscribes to its events. The rubber PLC-signal properties copy each written value onto that
 * device or onto the shared real-time notify before storing it in the base. Each completion
 * handler looks at the section states in CurrentRubberWorkOrder.listRubberSectionFormulas to
 * decide whether to start metering, start a middle-bucket (中间桶) discharge or discharge the
 * metering scale. RubberFeedingQueue holds at most one "Rubber" call record, which gates
 * middle-bucket discharge, and it is cleared when a middle discharge or manual weighing completes
 * and on system reset.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AutoScale.BLL.AWS;

using AutoScale.Model.AWS;
using Common;
using AutoWeighingSystem.Business.CustomScale;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.Common;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using LogType = Common.Log.LogType;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// Rubber-scale machine: everything rubber-specific is layered over SSMachine through overrides
    /// and handlers for RubberScales events, and the scale object only exists after
    /// OnChildConstructors has run.
    /// </summary>
    public class SSRMachine : SSMachine
    {
        /// <summary>
        /// Runs once per type before first use and points WPF's default style lookup at
        /// CustomTemplate's style, so this control takes that template instead of one keyed on its
        /// own type.
        /// </summary>
        static SSRMachine()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SSRMachine), new FrameworkPropertyMetadata(typeof(CustomTemplate)));

        }

        #region Rubber 胶料

        /// <summary>
        /// 胶料磅最小参数model
        /// </summary>
        ScaleGroupParamModel rubberScaleGroupParamModel;

        /// <summary>
        /// Only defers to the base constructor; the rubber scale, its parameter model and its event
        /// wiring are created later in OnChildConstructors.
        /// </summary>
        public SSRMachine()
            : base()
        {

        }

        /// <summary>
        /// 胶料排料缓冲区
        /// </summary>
        protected List<CallSelectModel> RubberFeedingQueue = new List<CallSelectModel>();

 
        /// <summary>
        /// 胶料设备类
        /// </summary>
        RubberScales rubberScale;

        /// <summary>
        /// 调试日志
        /// </summary>
        private Log LogWriter = Log.GetIns();
        /// <summary>
        /// Shared buffer of debug log lines; most log sites assign a new ArrayList, add their
        /// messages and pass it to WriteReadmeLog.
        /// </summary>
        private ArrayList debugParam;

        /// <summary>
        /// 初始化胶料磅和当前胶料工单类
        /// </summary>
        protected override void OnChildConstructors(DeviceService.Device.DeviceService deviceService)
        {
            // Base setup runs first, so the rubber scale is built only after the base construction
            // step for this device service has finished.
            base.OnChildConstructors(deviceService);

            // Each string is a parameter or signal key that the rubber scale uses to find its PLC
            // points and formula data, all under the Rubber prefix; RealTime gets no key, and
            // ScaleType is set to "0".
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
                ScanBarcodeStart = "RubberScanBarcodeStart"
            };
            //创建胶料设备类
            rubberScale = new RubberScales(rubberScaleGroupParamModel, deviceService, CurrentRubberWorkOrder);
            //锁定模式下的计量完成事件
            rubberScale.AutoComplete += new RubberScales.ScaleEventArgs(rubberScale_AutoComplete);
            //遥呼状态下的遥呼完成事件
            rubberScale.CallComplete += new RubberScales.ScaleEventArgs(rubberScale_CallComplete);
            //计量完成事件
            rubberScale.MeteringComplete += new RubberScales.ScaleEventArgs(rubberScale_MeteringComplete);
            //排料完成事件
            rubberScale.DischargeComplete += new RubberScales.ScaleEventArgs(rubberScale_DischargeComplete);
            //称重记录事件
            rubberScale.WeighingRecord += new RubberScales.WeighingRecordEventArgs(rubberScale_WeighingRecord);
            //扫描枪条码数据事件
            rubberScale.ScaleWeighingRecordBarcode += new RubberScales.WeighingRecordEventArgs(rubberScale_ScaleWeighingRecordBarcode);
            //中间桶排料完成事件
            rubberScale.MiddleDischargeComplete += new RubberScales.ScaleEventArgs(rubberScale_MiddleDischargeComplete);
            //手动完成事件
            rubberScale.ManualComplete += new RubberScales.ScaleEventArgs(rubberScale_ManualComplete);
        }

        #region 中间桶排料加机动部分
        #region Rubber Upload / Call PLC讯号

        /// <summary>
        /// Write-through signal: the setter pushes the value onto the rubber scale's upload
        /// handshake (H_RubberUpLoad) before the base stores it, and the getter reads the base
        /// value only, so the device and the machine keep the same state.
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

        /// <summary>
        /// Same write-through pattern, for the upload handshake's Request flag.
        /// </summary>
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

        /// <summary>
        /// Write-through to the rubber call handshake (H_RubberCall).Start; the value read back
        /// always comes from the base.
        /// </summary>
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

        /// <summary>
        /// Write-through to the rubber call handshake's Request flag.
        /// </summary>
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
        /// Forwards the auto-mode bit to the rubber scale's rubberAuto device value so the scale
        /// sees the same mode as the machine.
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

        /// <summary>
        /// Forwards the manual-mode bit to the scale's rubberManual device value.
        /// </summary>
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
        #endregion

        #region 胶料料罐出口门 / 出料门 讯号

        /// <summary>
        /// Copies the tank-outlet laser state into the shared currentRubberNotify so other readers
        /// of the real-time values see it, then stores it in the base.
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

        /// <summary>
        /// Same pattern for the delivery laser, written to currentRubberNotify.DeliverRubberLaser.
        /// </summary>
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
        #endregion
        #endregion

        #region 主PLC的状态事件
        /// <summary>
        /// 开始工艺过程
        /// </summary>
        protected override void OnPLCRunning()
        {
            // Any exception in the start sequence is logged under the Error type and the method
            // returns without changing MState.
            try
            {
                // The first entry of listWorkOrders is the order being produced; with no orders,
                // the Ready signal is just turned off. UpdateCurrentBatchFormula returns whether
                // powder metering can start for that order's line.
                if (listWorkOrders.Count > 0)//工单集合大于0
                {
                    //胶料计量启动标识
                    bool isCheckRubberMeteringStart = false;

                    /* 更新当前胶料公式和当前胶料工单，然后分重量启动胶料罐计量，每次更新需清理一下已释放的本机数据
                     * 1.更新程序当前工单的胶料公式
                     * 2.更新胶料公式中各段的状态
                     * 3.并检查当前工单是否能进行胶料排料
                     */
                    isCheckRubberMeteringStart = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
   
                    //当前工单需要胶料计量
                    if (isCheckRubberMeteringStart)
                    {
                        //修改胶料计量启动标识
                        isCheckRubberMeteringStart = true;
                        //重置分重量批次记录
                        BatchStartMetering();

                    }

                    //系统设置有胶料磅
                    if (SystemClass.SystemSetting.RubberScaleExist)
                    {
                        // When a rubber scale is configured, the rubber order is cleared and
                        // reloaded from the first order's number. Metering then starts only if
                        // some section still waits in DownloadFormula and none is in Discharge, so
                        // a loaded scale is never asked to meter again. Starting it also sets the
                        // start flag, even if the powder check above returned false.
                        if (listWorkOrders.Count > 0)
                        {
                            //清除之前读到的强制排料设置
                            CurrentRubberWorkOrder.Dispose();
                            //重置 并更新胶料公式
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }

                        //公式中是否存在此工单的其他段还未排料
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            //检查是否有排料料段
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                //修改胶料计量启动标识
                                isCheckRubberMeteringStart = true;
                                //主磅执行计量操作
                                rubberScale.MeteringRun();
                            }
                        }
                    }

                    // If powder or rubber metering started, the machine goes RUNNING, the order is
                    // marked Producing and the mixer process starts. Otherwise the machine goes
                    // IDLE and the Ready signal is switched off.
                    if (isCheckRubberMeteringStart)
                    {
                        // If the state update throws, OnMixerProcessRun is skipped, and the error
                        // is logged under the Scale type instead of Error.
                        try
                        {
                            //修改磅的状态为运行中
                            MState = PropertyUI.RunningState.RUNNING;
                            //修改工单状态为生产中
                            OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { OrderState = (int)WorkOrderStateEnum.Producing, WorkOrderNo = listWorkOrders[0].WorkOrderNo });
                            
                            //工艺执行
                            OnMixerProcessRun();

                        }
                        catch (Exception ex)
                        {
                            // The machine state has already been set to RUNNING when this catch is
                            // reached.
                            LogWriter.WriteErrorLog(ex, LogType.Scale);
                        }
                    }
                    else
                    {
                        //修改磅的状态为闲置
                        MState = PropertyUI.RunningState.IDLE;
                        //当需要装置故障，并且有故障时，系统Ready讯号为OFF
                        OnSystemReadyOFF();
                    }
                }
                else
                {
                    //当需要装置故障，并且有故障时，系统Ready讯号为OFF
                    OnSystemReadyOFF();
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// 系统重置
        /// </summary>
        protected override void OnSystemReset()
        {
            // The base reset runs first; the rest only empties the rubber queue and disposes
            // rubber and shared real-time objects.
            base.OnSystemReset();
            // All disposals share one try, so an exception from any Dispose skips the ones after
            // it, and it is only logged.
            try
            {
                //清理胶料料罐缓冲区
                RubberFeedingQueue.Clear();

                // Disposes the scale, the shared notifies and both current work orders in place
                // rather than replacing them; OnPLCRunning later reuses CurrentRubberWorkOrder by
                // disposing it and reloading its formula.
                rubberScale.Dispose();
                SystemClass.RealTimeValue.currentRubberNotify.Dispose();
                SystemClass.RealTimeValue.HostRealTimeValue.Dispose();
                SystemClass.RealTimeValue.DeputyRealTimeValue.Dispose();
                SystemClass.RealTimeValue.LiquidRealTimeValue.Dispose();
                SystemClass.RealTimeValue.currentProductionNotify.Dispose();
                SystemClass.RealTimeValue.processNotify.Dispose();
                CurrentRubberWorkOrder.Dispose();
                CurrentWorkOrder.Dispose();
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex, LogType.Error);
            }
        }

        /// <summary>
        /// 更新工单完成批次数
        /// </summary>
        /// <param name="strWorkOrderNO">工单号</param>
        /// <param name="Batch">完成量</param>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            // Returns true only when the order is in listWorkOrders and is also the current powder
            // order or the current rubber order. The list entry and each matching current order
            // get the batch count and complete flag. An order that is both current orders updates
            // both; any exception yields false.
            try
            {
                // Matched by WorkOrderNo; if the number appears more than once, only the first
                // entry is updated.
                var wo = listWorkOrders.Where(order => order.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                // An unknown order number changes nothing.
                if (wo == null)//工单不存在
                {
                    return false;
                }
                else//更新完成批次
                {
                    // An order that is listed but is neither current powder nor current rubber
                    // order is left untouched and the method reports false.
                    if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO || CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                    {
                        wo.FinishBatch = Batch;
                        wo.isComplete = isComplete;
                        if (CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            CurrentWorkOrder.isComplete = isComplete;
                            CurrentWorkOrder.FinishBatch = Batch;
                            // Only the powder order pushes its batch count to
                            // currentProductionNotify; a rubber-only match does not touch that
                            // display value.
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
            }
            catch (Exception)
            {
                // Exceptions are swallowed without logging, and callers see only false.
                return false;
            }
        }
        #endregion


        #region 胶料段排料完成动作
        /// <summary>
        /// 胶料段排料完成动作 -- 要求每种机型的胶料排料完成动作各异
        /// </summary>
        private void RubberDischargeRun()
        {
            // Forwards to the virtual OnRubberDischargeRun, so a derived machine can swap in its
            // own discharge sequence while the event handlers here keep calling this method.
            OnRubberDischargeRun();
        }

        #endregion
        #region 事件
        /// <summary>
        /// The call-complete event from the scale goes straight to the overridable
        /// OnRubberCallComplete, with errors logged under the Error type.
        /// </summary>
        void rubberScale_CallComplete(string ScaleType)
        {
            try
            {
                OnRubberCallComplete();
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// After an auto-mode completion, metering restarts when a section still waits in
        /// DownloadFormula and none is in Discharge. When no section is waiting but
        /// CurrentRubberBatch is still below FinishBatch, the formula is reloaded and the same
        /// check is made again.
        /// </summary>
        void rubberScale_AutoComplete(string ScaleType)
        {
            try
            {
                // A section in Discharge means the scale still holds weighed material, so new
                // metering must wait for its discharge to finish.
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                {
                    //检查是否有排料料段
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                    {
                        //主磅执行计量操作
                        rubberScale.MeteringRun();
                    }
                }
                else
                {
                    // Example: FinishBatch 3 and CurrentRubberBatch 2 gives 2 < 3, so the formula
                    // is reloaded from the first work order; at 3 and 3 nothing more is metered.
                    if (CurrentRubberWorkOrder.CurrentRubberBatch < CurrentRubberWorkOrder.FinishBatch)//标记已下发未排料的多余工单
                    {
                        /* 更新当前胶料公式和当前胶料工单，然后分重量启动胶料罐计量，每次更新需清理一下已释放的本机数据
                        * 1.更新程序当前工单的胶料公式
                        * 2.更新胶料公式中各段的状态
                        * 3.并检查当前工单是否能进行胶料排料
                        */
                        if (listWorkOrders.Count > 0)
                        {
                            // UpdateRubberFormula refills listRubberSectionFormulas for the first
                            // listed order, and the DownloadFormula check after it acts on that
                            // refreshed list.
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }

                        //公式中是否存在此工单的其他段还未排料
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            //检查是否有排料料段
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                //主磅执行计量操作
                                rubberScale.MeteringRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// No try here; OnRubberManualComplete catches and logs its own exceptions.
        /// </summary>
        void rubberScale_ManualComplete(String ScaleType)
        {
            OnRubberManualComplete();
        }
        /// <summary>
        /// Discharges the metering scale only when fewer sections are in MiddleDischarge than
        /// RubberSNum and at least one is in Discharge. Example: RubberSNum 2 with one
        /// MiddleDischarge section and one Discharge section gives 1 &lt; 2, so it discharges. With
        /// two MiddleDischarge sections it waits, and OnRubberMiddleDischargeComplete later starts
        /// the discharge.
        /// </summary>
        void rubberScale_MeteringComplete(string ScaleType)
        {
            try
            {
                //指定段数量中有排料预备
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() < SystemClass.SystemSetting.RubberSNum)
                {
                    //检查是否有排料料段
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                    {
                        rubberScale.DischargeRun();
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// RubberDischargeRun goes first, so a queued call can start the middle bucket before the
        /// metering decision. After that the handler follows the same DownloadFormula, Discharge
        /// and batch-count rules as rubberScale_AutoComplete.
        /// </summary>
        void rubberScale_DischargeComplete(string ScaleType)
        {
            try
            {
                RubberDischargeRun();

                //公式中是否存在此工单的其他段还未排料
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(wm => wm.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                {
                    //检查是否有排料料段
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                    {
                        //编辑排料动作
                        rubberScale.MeteringRun();
                    }
                }
                else
                {
                    if (CurrentRubberWorkOrder.CurrentRubberBatch < CurrentRubberWorkOrder.FinishBatch)//标记已下发未排料的多余工单
                    {
                        /* 更新当前胶料公式和当前胶料工单，然后分重量启动胶料罐计量，每次更新需清理一下已释放的本机数据
                        * 1.更新程序当前工单的胶料公式
                        * 2.更新胶料公式中各段的状态
                        * 3.并检查当前工单是否能进行胶料排料
                        */
                        if (listWorkOrders.Count > 0)
                        {
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }

                        //公式中是否存在此工单的其他段还未排料
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            //检查是否有排料料段
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                //编辑排料动作
                                rubberScale.MeteringRun();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex, LogType.Error);
            }
        }

        /// <summary>
        /// Handled by the overridable OnRubberMiddleDischargeComplete, which receives the scale
        /// type unchanged.
        /// </summary>
        void rubberScale_MiddleDischargeComplete(string ScaleType)
        {
            OnRubberMiddleDischargeComplete(ScaleType);
        }

        /// <summary>
        /// Weighing records from the scale are passed as a whole list to the base's
        /// AddWeighingRecord.
        /// </summary>
        void rubberScale_WeighingRecord(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            AddWeighingRecord(listWeighingRecordModels);
        }
        /// <summary>
        /// Only the first scanned record is used, both for the real-time display and for the rubber
        /// value; an empty list passes null to both calls.
        /// </summary>
        void rubberScale_ScaleWeighingRecordBarcode(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            AddRubberWeighingRealTimeValue(listWeighingRecordModels.FirstOrDefault());

            AddRubberValue(listWeighingRecordModels.FirstOrDefault());
        }

        /// <summary>
        /// Queues a rubber call and may start a middle-bucket discharge. In local mode (MainLocal)
        /// this happens at once if the current process is type 1 and a section is in
        /// MiddleDischarge. In remote mode (MainRemote) the call is always queued, but discharge
        /// starts only when the process batch and step match that section. Calls made while a
        /// middle discharge is running are dropped.
        /// </summary>
        protected virtual void OnRubberCallComplete()
        {
            try
            {
                // isMiddleDischarge is set by OnRubberDischargeRun and cleared by
                // OnRubberMiddleDischargeComplete, so this makes repeated calls during one
                // discharge do nothing.
                if (SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge)
                {
                    debugParam = new ArrayList();
                    debugParam.Add("启动胶料叫料讯号时，胶料正在排料中");
                    LogWriter.WriteReadmeLog(debugParam, LogType.Debug);
                    return;
                }
                if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)//主磅本地端
                {//排料中
                    // Process type 1 is the rubber step, as the switch in
                    // OnMixerProcessRunComplete labels it; in local mode a call outside that step
                    // is neither queued nor acted on.
                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                    {
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                        {
                            SectionFormulaModel sectionFormula = CurrentRubberWorkOrder.listRubberSectionFormulas
                                                                                   .Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge)
                                                                                   .FirstOrDefault();
                            if (sectionFormula != null)
                            {
                                // The queue holds at most one "Rubber" entry; a second call before
                                // completion neither adds a record nor starts another discharge.
                                if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                                {
                                    //添加一条要烤排料讯号记录
                                    RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                                    RubberDischargeRun();
                                }
                            }
                        }
                    }
                }
                else if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)//主磅远端
                {

                    // In remote mode the call is queued before the process checks, so it stays
                    // pending. OnMixerProcessRunComplete calls back into this method when the
                    // rubber step is reached and the queue is not empty.
                    if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                    {
                        //添加一条要烤排料讯号记录
                        RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                    }
                    //中间桶排料

                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                    {
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                        {
                            SectionFormulaModel sectionFormula = CurrentRubberWorkOrder.listRubberSectionFormulas
                                                                                          .Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge)
                                                                                          .FirstOrDefault();
                            if (sectionFormula != null)
                            {
                                debugParam = new ArrayList();
                                debugParam.Add(string.Format("胶料当前批次:{0},工艺当前批次：{1}", sectionFormula.CurrentBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch));
                                debugParam.Add(string.Format("胶料当前段:{0},工艺当前段：{1}", sectionFormula.Section, SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo));
                                LogWriter.WriteReadmeLog(debugParam, LogType.Debug, "process");

                                debugParam = new ArrayList();
                                debugParam.Add("主磅当前为远端叫料");
                                LogWriter.WriteReadmeLog(debugParam, LogType.Debug, "0");


                                // Discharge starts only when the process's CurrentBatch equals the
                                // section's CurrentBatch and the process StepNo equals the
                                // section's Section number. This keeps a section from going into a
                                // step or batch it was not weighed for.
                                if (SystemClass.RealTimeValue.processNotify.CurrentBatch == sectionFormula.CurrentBatch
                                    && SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == sectionFormula.Section)
                                {
                                    //中间桶排料
                                    RubberDischargeRun();
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// Overridable hook that starts rubber-scale metering.
        /// </summary>
        protected virtual void OnRubberMeteringRun()
        {
            //胶料磅计量
            rubberScale.MeteringRun();
        }

        /// <summary>
        /// Overridable hook that discharges the rubber metering scale.
        /// </summary>
        protected virtual void OnRubberScaleDischargeRun()
        {
            //胶料磅排料
            rubberScale.DischargeRun();
        }
        /// <summary>
        /// Starts a middle-bucket discharge only when a call is queued, the current process is type
        /// 1 and some section is in MiddleDischarge. An empty queue does nothing, and the other
        /// cases log a debug line and return.
        /// </summary>
        protected virtual void OnRubberDischargeRun()
        {
            try
            {
             
                if (RubberFeedingQueue.Count > 0)
                {

                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type != 1)
                    {
                        debugParam = new ArrayList();
                        debugParam.Add("当前工艺非胶料排料");
                        LogWriter.WriteReadmeLog(debugParam, LogType.Debug, "0");
                        return;
                    }

                    //检查是否有中间桶料段
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                    {
                        SectionFormulaModel sectionFormula = CurrentRubberWorkOrder.listRubberSectionFormulas
                                                                                   .Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge)
                                                                                   .FirstOrDefault();
                        if (sectionFormula != null)
                        {
                            //排料动作
                            LogWriter.WriteReadmeLog(debugParam, LogType.Debug, "0");
                            OnRubberMiddleDischargeRun();
                            // Set only after the discharge command has been issued; while it is
                            // true, OnRubberCallComplete ignores new calls.
                            SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                        }
                    }
                    else
                    {
                        debugParam = new ArrayList();
                        debugParam.Add("胶料中间桶没有可排的胶料");
                        LogWriter.WriteReadmeLog(debugParam, LogType.Debug, "0");
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex, LogType.Error);
            }
        }

        /// <summary>
        /// Overridable hook around the scale's middle-bucket discharge command.
        /// </summary>
        protected virtual void OnRubberMiddleDischargeRun()
        {
            //胶料磅中间桶排料
            rubberScale.MiddleDischargeRun();
        }

        /// <summary>
        /// Ends a middle-bucket discharge: it empties the call queue, clears the busy flag, drops
        /// the finished section and advances the mixer process. It then discharges the metering
        /// scale if a section is waiting in Discharge, which resumes discharges that
        /// rubberScale_MeteringComplete held back because of the RubberSNum limit.
        /// </summary>
        protected virtual void OnRubberMiddleDischargeComplete(string ScaleType)
        {
            try
            {
                // The queue and the flag are reset before anything else, so a later call can be
                // accepted even if the steps after this throw.
                RubberFeedingQueue.Clear();
                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = false;

                //检查是否有中间桶料段
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault() != null)
                {
                    //当前工单删除已称重的中间桶段
                    CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAt(0);

                    if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                    {
                        debugParam = new ArrayList();
                        debugParam.Add("中间桶排料完成，主磅当前为本地端叫料");
                        LogWriter.WriteReadmeLog(debugParam, LogType.Debug, "0");
                    }
                    else
                    {
                        debugParam = new ArrayList();
                        debugParam.Add("中间桶排料完成，主磅当前为远端端叫料");
                        LogWriter.WriteReadmeLog(debugParam, LogType.Debug, "0");
                    }
                    // Called only when a middle-bucket section existed, so a completion event with
                    // nothing in the bucket does not move the process on.
                    OnUpdateProcessStateAndNextProcess();
                }

                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                {
                    debugParam = new ArrayList();
                    debugParam.Add("中间桶排料完成，计量磅需要排料，执行排料动作");
                    LogWriter.WriteReadmeLog(debugParam, LogType.Debug, "0");
                    //计量磅排料
                    rubberScale.DischargeRun();
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// A manual completion throws away any pending call. In local mode during the rubber step
        /// (type 1) it also advances the process; in remote mode only the queue is cleared.
        /// </summary>
        protected virtual void OnRubberManualComplete()
        {

            try
            {
                RubberFeedingQueue.Clear();
                if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)//主磅本地端
                { //排料中
                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                    {
                        OnUpdateProcessStateAndNextProcess();
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex, LogType.Error);
            }
            
        }

        /// <summary>
        /// Adds nothing to the base run; it only gives this level an override point.
        /// </summary>
        protected override void OnMixerProcessRun()
        {
            base.OnMixerProcessRun();
        }
        /// <summary>
        /// 工艺过程结束
        /// </summary>
        protected override void OnMixerProcessEnd()
        {
            // Ends production only when rubber and powder are both finished. Otherwise it clears
            // the finished process and runs the mixer again for the next batch.
            try
            {
                bool isCheck = false;
                //工艺完成标识
                bool isMeteringFinish = false;

                //检查胶料是否完成
                if (CurrentRubberWorkOrder.FinishBatch < CurrentRubberWorkOrder.CurrentRubberBatch)
                {
                    // A rubber FinishBatch below CurrentRubberBatch counts as done. With equal
                    // counts it is done only if no sections are left; for example, 3 and 3 with
                    // one section still listed is not done.
                    isCheck = true;
                }
                else if (CurrentRubberWorkOrder.FinishBatch == CurrentRubberWorkOrder.CurrentRubberBatch)
                {
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Count == 0)
                    {
                        isCheck = true;
                    }
                }


                //检查称粉是否完成
                if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                {
                    // Powder counts as done when FinishBatch is no higher than CurrentBatch, for
                    // example 3 finished of 3 current.
                    isMeteringFinish = true;
                }
                if (isCheck && isMeteringFinish)
                {
                    // The order is marked Successful when FinishBatch has reached the planned
                    // Batch or the order is flagged complete; otherwise state code 1 is written. A
                    // failure here is logged and does not stop the shutdown that follows.
                    try
                    {
                        //修改机台当前使用的工单状态
                        OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel() { OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? (int)WorkOrderStateEnum.Successful : CurrentWorkOrder.isComplete ? (int)WorkOrderStateEnum.Successful : 1, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                    }
                    catch (Exception ex)
                    {
                        LogWriter.WriteErrorLog(ex, LogType.Scale);
                    }
                    //PC自动停止系统动作
                    debugParam = new ArrayList();
                    debugParam.Add("PC Ready 讯号 OFF 启动");
                    LogWriter.WriteReadmeLog(debugParam, LogType.Debug);
                    //清理工艺对象记录
                    SystemClass.RealTimeValue.processNotify.Dispose();
                    // processNotify is fully disposed before Ready goes off, while the continue
                    // branch below only calls ClearProcess, which keeps the object for the next
                    // run.
                    OnSystemReadyOFF();
                }
                else
                {
                    //清理工艺对象记录
                    SystemClass.RealTimeValue.processNotify.ClearProcess();
                    // Starts the next mixer cycle once the finished process has been cleared.
                    OnMixerProcessRun();
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// 某一工艺完成
        /// </summary>
        protected override void OnMixerProcessRunComplete()
        {
            try
            {
                // Chooses the follow-up for the step that just finished by its process type; types
                // outside 1 to 10 do nothing.
                switch (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type)
                {
                    case 1://胶料

                        //完成后的动作
                        debugParam = new ArrayList();
                        debugParam.Add("胶料工艺执行中，开始执行胶料排料动作 SSR");
                        LogWriter.WriteReadmeLog(debugParam, LogType.Debug, "process");
                        // Only remote mode re-enters OnRubberCallComplete, which handles a call
                        // queued while the rubber step had not yet begun; local mode handles calls
                        // when they arrive.
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                        {
                            if (RubberFeedingQueue.Count > 0)
                            {
                                debugParam = new ArrayList();
                                debugParam.Add("胶料工艺执行中，开始执行胶料排料动作,执行中间桶排料");
                                LogWriter.WriteReadmeLog(debugParam, LogType.Debug, "process");
                                OnRubberCallComplete();
                            }
                            else
                            {
                                debugParam = new ArrayList();
                                debugParam.Add("胶料工艺执行中，开始执行胶料排料动作,没有排料讯号");
                                LogWriter.WriteReadmeLog(debugParam, LogType.Debug, "process");
                            }
                        }
                        break;

                    // Types 2 and 3 both go to MeteringCompleteDischargeJudge in remote or local
                    // mode; if neither flag is set, nothing happens.
                    case 2://色母
                    case 3://色母称量排料
                        //完成后的动作
                        debugParam = new ArrayList();
                        debugParam.Add("主磅工艺执行中，开始执行主磅排料动作");
                        LogWriter.WriteReadmeLog(debugParam, LogType.Debug, "process");
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                        {
                            MeteringCompleteDischargeJudge();
                        }
                        else if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                        {
                            MeteringCompleteDischargeJudge();
                        }


                        break;
                    // These types need no scale action and just mark the step done and move to the
                    // next process.
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        OnUpdateProcessStateAndNextProcess();
                        break;
                }


            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex, LogType.Error);
            }

        }
        /// <summary>
        /// 工艺完成记录，主要是记录上一个工艺的类型
        /// </summary>
        protected override void OnUpdateProcessStateAndNextProcess()
        {
            // Only calls the base; kept as an override point for this machine.
            base.OnUpdateProcessStateAndNextProcess();
        }
        #endregion
        /// <summary>
        /// 手动称量完成事件
        /// </summary>
        /// <param name="data"></param>
        public override void ManualBarcode_DataReceived(string data)
        {
             // Passes scanner data to the rubber scale once it exists; data that arrives before
             // OnChildConstructors has run is dropped.
             try
            {
                if (rubberScale != null) rubberScale.ManualBarcode_DataReceived(data);
            }
             catch (Exception ex)
             {
                 // Errors here are shown to the operator in a message box rather than written to
                 // the log like the other handlers.
                 System.Windows.MessageBox.Show(ex.Message);
             }
        }
        #endregion
    }
}
