/*
 * Handles weighing-scale events and the start/reset controls for a station template, and loads the
 * work orders it runs. Scale events pick one real-time slot in RealTimeValue by ScaleType ("1"
 * host, "2" deputy, "3" liquid), clear or fill it, and then call a virtual ON_ hook. The discharge
 * hooks move the matching SectionFormula of CurrentWorkOrder to its next metering state and store
 * weighing records. The start button's action depends on runningState, and in the IDLE state it
 * calls GetWorkOrder. GetWorkOrder turns database rows into a WorkOrder → ScaleFormulaType →
 * SectionFormula → FormulaDetail tree and appends it to listWorkOrders.
 */
using AutoScale.BLL.ASConfig;
using AutoScale.BLL.AWS;
using AutoScale.Model.ASConfig;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.PropertyUI;
using Common;
using DeviceService;
using DeviceService.Interface.Model;
using DeviceService.Model;
using DeviceService.PLC;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace AutoWeighingSystem.Business.StationUI
{
    public partial class CustomTemplate : Control
    {
        /// <summary>
        /// Each rubber flag property is virtual, so a derived template can replace it; the base
        /// getter and setter only read and store the backing field of the same name.
        /// </summary>
        protected virtual bool RubberUploadStart
        {
            get
            {
                return rubberUploadStart;
            }
            set
            {
                rubberUploadStart = value;
            }
        }
        protected virtual bool RubberUploadRequest
        {
            get
            {
                return rubberUploadRequest;
            }
            set
            {
                rubberUploadRequest = value;
            }
        }

        protected virtual bool RubberCallStart
        {
            get
            {
                return rubberCallStart;
            }
            set
            {
                rubberCallStart = value;
            }
        }
        protected virtual bool RubberCallRequest
        {
            get
            {
                return rubberCallRequest;
            }
            set
            {
                rubberCallRequest = value;
            }
        }
        protected virtual bool Rubber_AUTO
        {
            get
            {
                return rubber_AUTO;
            }
            set
            {
                rubber_AUTO = value;
            }
        }
        protected virtual bool Rubber_MANUAL
        {
            get
            {
                return rubber_MANUAL;
            }
            set
            {
                rubber_MANUAL = value;
            }
        }
        protected virtual bool RubberLaser
        {
            get
            {
                return rubberLaser;
            }
            set
            {
                rubberLaser = value;
            }
        }
        protected virtual bool RubberDeliverLaser
        {
            get
            {
                return rubberDeliverLaser;
            }
            set
            {
                rubberDeliverLaser = value;
            }
        }

        /// <summary>
        /// Empties the chosen scale's real-time slot: the discharge flag goes to false, current and
        /// old bucket, material, barcode and weight go to "", and the set value goes to 0. An
        /// unknown ScaleType skips the clearing but still reaches the hook and returns true.
        /// </summary>
        bool Scale_DischargeComplete(string ScaleType)
        {
            switch (ScaleType)
            {
                case "1":
                    RealTimeValue.HostRealTimeValue.isDischarge = false;
                    RealTimeValue.HostRealTimeValue.oldBucketNo = "";
                    RealTimeValue.HostRealTimeValue.oldMaterialNo = "";
                    RealTimeValue.HostRealTimeValue.oldMaterialWeight = "";
                    RealTimeValue.HostRealTimeValue.BucketNo = "";
                    RealTimeValue.HostRealTimeValue.MaterialNo = "";
                    RealTimeValue.HostRealTimeValue.MaterialBarcode = "";
                    RealTimeValue.HostRealTimeValue.MaterialWeight = "";
                    RealTimeValue.HostRealTimeValue.SetValue = 0;
                    break;
                case "2":
                    RealTimeValue.DeputyRealTimeValue.isDischarge = false;
                    RealTimeValue.DeputyRealTimeValue.oldBucketNo = "";
                    RealTimeValue.DeputyRealTimeValue.oldMaterialNo = "";
                    RealTimeValue.DeputyRealTimeValue.oldMaterialWeight = "";
                    RealTimeValue.DeputyRealTimeValue.BucketNo = "";
                    RealTimeValue.DeputyRealTimeValue.MaterialNo = "";
                    RealTimeValue.DeputyRealTimeValue.MaterialBarcode = "";
                    RealTimeValue.DeputyRealTimeValue.MaterialWeight = "";
                    RealTimeValue.DeputyRealTimeValue.SetValue = 0;
                    break;
                case "3":
                    RealTimeValue.LiquidRealTimeValue.isDischarge = false;
                    RealTimeValue.LiquidRealTimeValue.oldBucketNo = "";
                    RealTimeValue.LiquidRealTimeValue.oldMaterialNo = "";
                    RealTimeValue.LiquidRealTimeValue.oldMaterialWeight = "";
                    RealTimeValue.LiquidRealTimeValue.BucketNo = "";
                    RealTimeValue.LiquidRealTimeValue.MaterialNo = "";
                    RealTimeValue.LiquidRealTimeValue.MaterialBarcode = "";
                    RealTimeValue.LiquidRealTimeValue.MaterialWeight = "";
                    RealTimeValue.LiquidRealTimeValue.SetValue = 0;
                    break;
            }
            // The slot is cleared before the hook runs, so the hook cannot read these values; it
            // builds its records from the section formula's details instead.
            ON_ScaleDischargeComplete(ScaleType);
            // The result is true on every path, so a caller cannot use it to detect an unknown
            // ScaleType or a failure inside the hook.
            return true;
        }
        /// <summary>
        /// Only raises isMiddleDischarge on the chosen scale; no hook runs and no formula state
        /// changes until the matching complete event arrives.
        /// </summary>
        bool Scale_MiddleDischargeStart(string ScaleType)
        {
            switch (ScaleType)
            {
                case "1":
                    RealTimeValue.HostRealTimeValue.isMiddleDischarge = true;
                    break;
                case "2":
                    RealTimeValue.DeputyRealTimeValue.isMiddleDischarge = true;
                    break;
                case "3":
                    RealTimeValue.LiquidRealTimeValue.isMiddleDischarge = true;
                    break;
            }
            return true;
        }
        /// <summary>
        /// Ends a middle-bucket discharge: it lowers isMiddleDischarge and zeroes the total set by
        /// Scale_MiddleCheckComplete, then lets the hook mark the section complete.
        /// </summary>
        bool Scale_MiddleDischargeComplete(string ScaleType)
        {
            switch (ScaleType)
            {
                case "1":
                    RealTimeValue.HostRealTimeValue.isMiddleDischarge = false;
                    // TotalMeteringValue holds the recheck weight written by
                    // Scale_MiddleCheckComplete; zeroing it here keeps it from carrying into the
                    // next cycle.
                    RealTimeValue.HostRealTimeValue.TotalMeteringValue = 0;
                    break;
                case "2":
                    RealTimeValue.DeputyRealTimeValue.isMiddleDischarge = false;
                    RealTimeValue.DeputyRealTimeValue.TotalMeteringValue = 0;
                    break;
                case "3":
                    RealTimeValue.LiquidRealTimeValue.isMiddleDischarge = false;
                    RealTimeValue.LiquidRealTimeValue.TotalMeteringValue = 0;
                    break;
            }
            ON_ScaleMiddleDischargeComplete(ScaleType);
            return true;
        }

        /// <summary>
        /// 开启称量
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <param name="MeasurementIndex"></param>
        void Scale_MeasurementONComplete(string ScaleType, int MeasurementIndex)
        {
            MeasurementON(ScaleType, MeasurementIndex);
        }
        /// <summary>
        /// 关闭称量
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <param name="MeasurementIndex"></param>
        void Scale_MeasurementOFFComplete(string ScaleType, int MeasurementIndex)
        {
            MeasurementOFF(ScaleType, MeasurementIndex);
        }

        /// <summary>
        /// Only the first record of the list is passed on, and the others are ignored. An empty
        /// list passes null, because FirstOrDefault returns the default for an empty sequence.
        /// </summary>
        void Scale_BarcodeWeighingRecord(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            AddWeighingRealTimeValue(listWeighingRecordModels.FirstOrDefault());
        }
        /// <summary>
        /// The body is empty, so lists arriving here are not stored by this method;
        /// ON_ScaleDischargeComplete builds the discharge records from the section formula.
        /// </summary>
        void Scale_WeighingRecord(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
        }
        /// <summary>
        /// Stores the recheck weight as the scale's running total, saves it as a recheck record,
        /// and then calls the hook. Any exception is logged as a weighing exception and swallowed;
        /// if a step throws, the steps after it, including the hook, are skipped.
        /// </summary>
        void Scale_MiddleCheckComplete(string ScaleType, WeighingRecheckRecordModel weighingRecheckRecordModel)
        {
            try
            {
                switch (ScaleType)
                {
                    case "1":
                        // With a null model, this line throws NullReferenceException for scales
                        // "1"–"3", and the catch only logs it.
                        RealTimeValue.HostRealTimeValue.TotalMeteringValue = weighingRecheckRecordModel.WeighingValue;
                        break;
                    case "2":
                        RealTimeValue.DeputyRealTimeValue.TotalMeteringValue = weighingRecheckRecordModel.WeighingValue;
                        break;
                    case "3":
                        RealTimeValue.LiquidRealTimeValue.TotalMeteringValue = weighingRecheckRecordModel.WeighingValue;
                        break;
                }
                // AddWeighingRecheckRecord takes a list, so the single model is wrapped in a
                // one-item list.
                List<WeighingRecheckRecordModel> listWeighingRecheckRecordModel = new List<WeighingRecheckRecordModel>();
                listWeighingRecheckRecordModel.Add(weighingRecheckRecordModel);
                AddWeighingRecheckRecord(listWeighingRecheckRecordModel);
                ON_ScaleMiddleCheckComplete(ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WeighingException);
            }
        }

        /// <summary>
        /// 重置类变量
        /// </summary>
        void ResetBool()
        {
            // Sets every flag named here back to true. SystemReset runs this on a worker thread
            // just before SystemResetOFF, so these flags are already true when the reset signal is
            // written.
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

       /// <summary>
        /// 发送PLC跑批运行讯号
       /// </summary>
        protected virtual void ON_PLCRunning()
        {
        }

        /// <summary>
        /// 发送PLC呼叫A讯号
        /// </summary>
        protected virtual void ON_CallA()
        {
        }

        /// <summary>
        /// 发送PLC呼叫B讯号
        /// </summary>
        protected virtual void ON_CallB()
        {
        }

        /// <summary>
        /// 称量完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected virtual void ON_ScaleMeteringComplete(string ScaleType)
        {
        }

        /// <summary>
        /// 排料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected virtual void ON_ScaleDischargeComplete(string ScaleType)
        {
            // Runs when a scale reports that it has discharged. It moves that scale's discharging
            // section to its next state and saves one weighing record per detail that got weight.
            // Exceptions are logged and swallowed, so a failed save does not reach the caller.
            try
            {
                // arrLog is a shared field that ON_ScaleMiddleDischargeComplete also replaces. A
                // new list here means only this event's lines are written.
                arrLog = new ArrayList();
                // Takes the first scale formula of the current work order whose ScaleNo equals
                // ScaleType. If there is none, only the closing log line is written and no record
                // is saved.
                ScaleFormulaType scaleFormulaType = CurrentWorkOrder.listScaleFormulas.Where(mo => mo.ScaleNo == ScaleType).FirstOrDefault();
                if (scaleFormulaType != null)
                {
                    //==============更改当前段次配方状态===============                    
                    SectionFormula sectionFormulas = scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Discharge).FirstOrDefault();
                    // Only the first section in the Discharge state is handled; if no section is
                    // discharging, nothing changes.
                    if (sectionFormulas != null)
                    {
                        // For MachineType "2" or "3", the section goes to MiddleChecking and waits
                        // for the middle-bucket steps. Any other machine type marks the discharge
                        // complete at once.
                        if (SystemSetting.MachineType == "2" || SystemSetting.MachineType == "3")
                        {
                            arrLog.Add("多段中间桶校磅");
                            sectionFormulas.meteringState = MeteringState.MiddleChecking;
                        }
                        else
                        {
                            arrLog.Add("单段排料完成");
                            sectionFormulas.meteringState = MeteringState.DischargeComplete;
                        }
                        //==============新增称量记录===============
                        List<WeighingRecordModel> listWeighingRecordModels = new List<WeighingRecordModel>();
                        foreach (var item in sectionFormulas.listFormulaDetails)
                        {
                            // Details with an ActualValue of zero or less produce no record; if
                            // every detail is zero, AddWeighingRecord receives an empty list.
                            if (item.ActualValue > 0)
                            {
                                WeighingRecordModel weighingRecordModel = new WeighingRecordModel();
                                weighingRecordModel.WorkOrderNo = item.WorkOrderNo;
                                weighingRecordModel.WeighingValue = item.ActualValue;
                                // For example, a formula detail with AreaNo 0 is saved with AreaNo
                                // 1.
                                weighingRecordModel.AreaNo = item.AreaNo + 1; //此处配方AreaNo，前端从0开始算，称量记录AreaNo，从1开始算
                                // Batch comes from the work order's CurrentBatch, not from the
                                // detail's own Batch field.
                                weighingRecordModel.Batch = CurrentWorkOrder.CurrentBatch;
                                weighingRecordModel.BucketNo = item.BarrelNo;
                                weighingRecordModel.ChannelNo = item.ConduitNoSort;
                                weighingRecordModel.MaterialNo = item.MaterialNo;
                                weighingRecordModel.ScaleNo = ScaleType;
                                // StepNo is the section's DischargeIndex when MachineType is "3",
                                // and its Section number otherwise. For example, section 2 at
                                // discharge index 1 stores 1 on a type-"3" machine and 2 on any
                                // other.
                                weighingRecordModel.StepNo = SystemSetting.MachineType == "3" ? sectionFormulas.DischargeIndex : sectionFormulas.Section;
                                listWeighingRecordModels.Add(weighingRecordModel);
                            }
                        }
                        AddWeighingRecord(listWeighingRecordModels);
                    }
                }
                // This closing line is logged whether or not a matching section was found, so the
                // log shows every discharge event.
                arrLog.Add("排料讯号执行完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OperationProcess,ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WeighingException);
            }
        }

        /// <summary>
        /// 校磅完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected virtual void ON_ScaleMiddleCheckComplete(string ScaleType)
        {
            
        }

        /// <summary>
        /// 中间桶排料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected virtual void ON_ScaleMiddleDischargeComplete(string ScaleType)
        {
            try
            {
                // Uses the same scale lookup as the discharge hook, with ScaleType matched against
                // ScaleNo.
                ScaleFormulaType scaleFormulaType = CurrentWorkOrder.listScaleFormulas.Where(mo => mo.ScaleNo == ScaleType).FirstOrDefault();
                if (scaleFormulaType != null)
                {                    
                    // Accepts a section that is either in MiddleDischarge or still in
                    // MoreSectionDischargeWait, and moves only the first such section to
                    // MiddleDischargeComplete.
                    SectionFormula sectionFormulas = scaleFormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.MiddleDischarge || sms.meteringState==MeteringState.MoreSectionDischargeWait).FirstOrDefault();
                    if (sectionFormulas != null)
                    {
                        sectionFormulas.meteringState = MeteringState.MiddleDischargeComplete;
                        // The log list is replaced and written only when a section changed state,
                        // so an event with no matching section leaves no log line.
                        arrLog = new ArrayList();
                        arrLog.Add("中间桶排料完成");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OperationProcess, ScaleType);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WeighingException);
            }
        }

        /// <summary>
        /// On the first call after loading, it clears isInitLoad and runs TestPLCState instead of
        /// changing state. Later calls keep the Error display (the title reads ERROR, the button is
        /// disabled, white text on red). MANUAL stays MANUAL, and any other state falls back to
        /// IDLE through MState.
        /// </summary>
        protected virtual void ON_Reset()
        {
            try
            {
                if (isInitLoad)
                {
                    isInitLoad = false;
                    TestPLCState();
                }
                else
                {
                    if (runningState == RunningState.Error)
                    {
                        TitleName = "ERROR";
                        runningState = RunningState.Error;
                        btnEnable = false;
                        f_Color = new SolidColorBrush(Colors.White);
                        b_Color = new SolidColorBrush(Color.FromRgb(255,0,0));
                    }
                    else if (runningState == RunningState.MANUAL)
                    {
                        MState = RunningState.MANUAL;
                    }
                    else
                    {
                        MState = RunningState.IDLE;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WeighingException);                
            }

        }

        protected virtual void ON_SystemReadyOFF()
        {
            SystemReadyOFF();
        }

        /// <summary>
        /// updateWorkBatch is a delegate that may have no subscriber; in that case the call is
        /// skipped.
        /// </summary>
        protected virtual void ON_UpdateWorkBatch()
        {
            if (updateWorkBatch != null)
            {
                updateWorkBatch();//触发切换工单批次事件
            }
        }

        /// <summary>
        /// All scales share the one AMetering output. A true flag turns it on only if the light
        /// shows it off. A false flag turns it off only when the light shows it on and none of the
        /// host, deputy or liquid scales is suctioning.
        /// </summary>
        protected virtual void ON_ScaleMeteringFlag(bool BMetering)
        {
            if (BMetering)
            {
                if (!RealTimeValue.lightsNotify.AMetering)
                {
                    ON_AMeteringON();
                }
            } else
            {
                // Suction on any one scale keeps the shared output on, so the last scale to stop
                // suctioning is the one that turns it off.
                if (!RealTimeValue.HostRealTimeValue.isSuction && !RealTimeValue.DeputyRealTimeValue.isSuction && !RealTimeValue.LiquidRealTimeValue.isSuction)
                {
                    if (RealTimeValue.lightsNotify.AMetering)
                    {
                        ON_AMeteringOFF();
                    }
                }
            }
        }

        /// <summary>
        /// Each ON_ wrapper from here down forwards to the signal method of the same name and adds
        /// nothing; because it is virtual, a derived template can put its own steps around that
        /// write.
        /// </summary>
        protected virtual void ON_ACallON()
        {
            ACallON();
        }

        protected virtual void ON_ACallOFF()
        {
            ACallOFF();
        }

        protected virtual void ON_BCallON()
        {
            BCallON();
        }

        protected virtual void ON_BCallOFF()
        {
            BCallOFF();
        }

        protected virtual void ON_AMeteringON()
        {
            AMeteringON();
        }

        protected virtual void ON_AMeteringOFF()
        {
            AMeteringOFF();
        }

        protected virtual void ON_BMeteringON()
        {
            BMeteringON();
        }

        protected virtual void ON_BMeteringOFF()
        {
            BMeteringOFF();
        }

        protected virtual void ON_ADischargeON()
        {
            ADischargeON();
        }

        protected virtual void ON_ADischargeOFF()
        {
            ADischargeOFF();
        }
        
        protected virtual void ON_BDischargeON()
        {
            BDischargeON();
        }

        protected virtual void ON_BDischargeOFF()
        {
            BDischargeOFF();
        }

        protected virtual void ON_ADischargeReadyON()
        {
            ADischargeReadyON();
        }

        protected virtual void ON_ADischargeReadyOFF()
        {
            ADischargeReadyOFF();
        }

        protected virtual void ON_BDischargeReadyON()
        {
            BDischargeReadyON();
        }

        protected virtual void ON_BDischargeReadyOFF()
        {
            BDischargeReadyOFF();
        }
        public virtual void ON_MixerReset()
        {
            
        }
        /// <summary>
        /// Prepares data that does not depend on any work order. It builds one empty formula detail
        /// per conduit slot and splits the configured line numbers. It returns false when too few
        /// lines are configured or when an exception occurs, and the exception is logged.
        /// </summary>
        private bool InitFunction()
        {
            try
            {
                //初始化无条码工单
                listEmptyFormulaDetails.Clear();
                FormulaDetail formulaDetail;
                for (int i = 0; i < strConduitNo.Length; i++)
                {
                    // The label and the sort number are 1-based while Sequence is 0-based: for i =
                    // 0 the label is "NO.01", ConduitNoSort is 1 and Sequence is 0.
                    strConduitNo[i] = "NO." + (i + 1).ToString("00");
                    formulaDetail = new FormulaDetail();
                    formulaDetail.ConduitNo = "NO." + (i + 1).ToString("00");
                    formulaDetail.ConduitNoSort = i+1;
                    formulaDetail.Sequence = i;                    
                    listEmptyFormulaDetails.Add(formulaDetail);
                }
                // SystemSetting.LineNo is a comma-separated list, so "L1,L2" gives two entries.
                // GetWorkOrder later receives this array.
                strLineNo = SystemSetting.LineNo.Split(',');
                if (SystemSetting.MachineType == "2")//配合炼胶的运行模式，需要查找2个线体
                {
                    // MachineType "2" needs at least two line entries; with one, initialisation
                    // fails.
                    if (strLineNo.Length < 2)
                    {   
                        return false;
                    } else
                    {
                        return true;
                    }
                }
                else
                {
                    if (strLineNo.Length < 1)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }                
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WeighingException);
                return false;
            }
        }

        /// <summary>
        /// Scales the button font to the control's new height. A zero or negative width or height
        /// leaves the font unchanged.
        /// </summary>
        protected override void OnRenderSizeChanged(
                     SizeChangedInfo sizeInfo)
        {
            // The base handler runs first, so the framework finishes its own size handling before
            // the font changes.
            base.OnRenderSizeChanged(sizeInfo);

            try
            {
                double newWidth = sizeInfo.NewSize.Width;
                double newHeight = sizeInfo.NewSize.Height;


                if ((newWidth <= 0) || (newHeight <= 0))
                    return;
                else
                {
                    // For example, a height of 40 gives a font size of 16.
                    btnFontSize = newHeight / 2.5;
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WeighingException);
            }
        }

        /// <summary>
        /// 自动化启动
        /// </summary>
        public void SystemRun()
        {
            SystemReadyON();
        }

        /// <summary>
        /// 自动化重置
        /// </summary>
        public void SystemReset()
        {
            // A reset is ignored while the state is Error; ON_Reset keeps that display in place.
            if (runningState == RunningState.Error)
                return;
            try
            {
                // The work runs on a BackgroundWorker, so the flag reset and the PLC reset write
                // happen off the UI thread. RunWorkerAsync returns at once, so SystemReset returns
                // before the reset has finished.
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (object send, System.ComponentModel.DoWorkEventArgs args) =>
                    {
                        ResetBool();
                        SystemResetOFF();
                    };

                    bw.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs args)
                    {

                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WeighingException);
            }
        }

        /// <summary>
        /// 设置手动、自动运行状态
        /// </summary>
        public void AutoManual()
        {
            try
            {
                // Only IDLE and MANUAL write anything, and each sends the reverse pair of the
                // other; in any other state nothing is written.
                if (runningState == RunningState.IDLE)
                {
                    string[] lightStrings = { "0", "1" };
                    AutoManualWrite(lightStrings);
                }
                else if (runningState == RunningState.MANUAL)
                {
                    string[] lightStrings = { "1", "0" };
                    AutoManualWrite(lightStrings);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WeighingException);
            }

        }

        /// <summary>
        /// The same button does a different job in each state. IDLE reloads work orders and starts
        /// only if at least one is found. Ready goes back to IDLE and resets. RUNNING pauses, Pause
        /// resumes, and Error does nothing.
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {            
            switch (runningState)
            {
                case RunningState.IDLE:
                    // GetWorkOrder only appends, so the list is cleared first to avoid keeping
                    // orders from an earlier load.
                    listWorkOrders.Clear();
                    GetWorkOrder(strLineNo);
                    if (listWorkOrders.Count > 0)
                    {
                        SystemRun();
                    }
                    break;
                case RunningState.Ready:
                    // MState is set to IDLE before the reset starts, because SystemReset returns
                    // before its worker has finished.
                    MState = RunningState.IDLE;
                    SystemReset();
                    break;
                case RunningState.RUNNING:
                    PauseON();
                     break;
                case RunningState.Pause:
                    PauseOFF();
                     break;
                case RunningState.Error:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 查找工单
        /// </summary>
        /// <param name="strLineNo"></param>
        protected virtual void GetWorkOrder(string[] strLineNo)
        {
            // Reads the line's work orders and nests them three levels deep. Rows are grouped into
            // work orders by line, order, batch, current batch, start batch and formula; each
            // order is split by formula type, and each type by section and interval. An exception
            // is logged as an operation exception, and orders added before the failure stay in
            // listWorkOrders.
            try
            {
                //获取工单数据
                DataSet ds = b_WorkOrder.GetWorkOrder(strLineNo);

                // A null DataSet, or one with no tables, adds nothing; only the first table is
                // read.
                if (ds != null && ds.Tables.Count > 0)
                {
                    //转换配方
                    List<FormulaDetail> listFormulaDetails = chFormulaModel.ConvertToList(ds.Tables[0]);
                    //将复合工单按工单和批次分类
                    var workOrderGroups = from formula in listFormulaDetails
                              group formula by new { formula.LineNo, formula.WorkOrderNo, formula.Batch, formula.CurrentBatch, formula.StartBatch, formula.FormulaNo } into groupworkorder
                              select groupworkorder;
                    //复合工单循环
                    foreach (var workorder in workOrderGroups)
                    {
                        // Each group of rows that share all six key values becomes one WorkOrder.
                        // For example, one order number with two batches gives two WorkOrders.
                        WorkOrder workOrder = new WorkOrder();
                        workOrder.listScaleFormulas = new List<ScaleFormulaType>();
                        workOrder.LineNo = workorder.Key.LineNo;
                        workOrder.WorkOrderNo = workorder.Key.WorkOrderNo;
                        workOrder.FormulaNo = workorder.Key.FormulaNo;
                        workOrder.Batch = workorder.Key.Batch;
                        workOrder.FinishBatch = workorder.Key.Batch;    //一块工单指定完成批次                        
                        workOrder.isComplete = true;
                        workOrder.CurrentBatch = workorder.Key.CurrentBatch;
                        workOrder.RubberCurrentBatch = workorder.Key.CurrentBatch;
                        workOrder.StartBatch = workorder.Key.StartBatch;                        
                        workOrder.FormulaNo = workorder.Key.FormulaNo;
                        // This is set once per group, so after the loop it holds the CurrentBatch
                        // of the last group enumerated.
                        RealTimeValue.currentRubberNotify.CurrentRubberBatch = workorder.Key.CurrentBatch;
                        var formulaTypeGroups = from formulaType in workorder.ToList()
                                  group formulaType by new { formulaType.FormulaType } into s
                                  select s;
                        //中秤/大中小胶循环
                        foreach (var scaleFormula in formulaTypeGroups)
                        {
                            ScaleFormulaType scaleFormulaType = new ScaleFormulaType();                            
                            scaleFormulaType.FormulaType = scaleFormula.Key.FormulaType;
                            scaleFormulaType.listSectionFormulas = new List<SectionFormula>();
                            // Rows with the same Section but a different Interval form separate
                            // SectionFormulas. For example, section 1 with intervals 0 and 5 gives
                            // two entries.
                            var sectionGroups = from formulaSection in scaleFormula.ToList()
                                      group formulaSection by new { SectionA = formulaSection.Section, SectionB = formulaSection.Interval } into m
                                      select m;
                            //段次循环
                            foreach (var formulaSection in sectionGroups)
                            {
                                SectionFormula sectionFormula = new SectionFormula();
                                sectionFormula.Section = formulaSection.Key.SectionA;
                                sectionFormula.Interval = formulaSection.Key.SectionB;
                                sectionFormula.listFormulaDetails = new List<FormulaDetail>();
                                foreach (var formula in formulaSection.ToList())
                                {
                                    // Each detail is a new copy of the converted row, so later
                                    // changes to the tree do not touch listFormulaDetails.
                                    // ActualValue is not copied here.
                                    FormulaDetail fd = new FormulaDetail();
                                    fd.MaterialNo = formula.MaterialNo;
                                    fd.MaterialType = formula.MaterialType;
                                    fd.Weight = formula.Weight;
                                    fd.AreaNo = formula.AreaNo;
                                    fd.BarrelNo = formula.BarrelNo;
                                    fd.Batch = formula.Batch;
                                    fd.ConduitNo = formula.ConduitNo;
                                    fd.ConduitNoSort = formula.ConduitNoSort;
                                    fd.CurrentBatch = formula.CurrentBatch;
                                    fd.Drop = formula.Drop;
                                    fd.FormulaType = formula.FormulaType;
                                    fd.LineNo = formula.LineNo;
                                    fd.OverproofDown = formula.OverproofDown;
                                    fd.OverproofUp = formula.OverproofUp;
                                    fd.Section = formula.Section;
                                    fd.Speed = formula.Speed;
                                    fd.StopValue = formula.StopValue;
                                    fd.Inch = formula.Inch;
                                    fd.WorkOrderNo = formula.WorkOrderNo;
                                    fd.Sequence = formula.Sequence;
                                    fd.BucketNo = formula.BucketNo;
                                    fd.BucketGroupNo = formula.BucketGroupNo;
                                    sectionFormula.listFormulaDetails.Add(fd);
                                }
                                scaleFormulaType.listSectionFormulas.Add(sectionFormula);
                            }
                            workOrder.listScaleFormulas.Add(scaleFormulaType);
                        }
                        // Orders are appended in group order; the caller reads the count to decide
                        // whether to start.
                        listWorkOrders.Add(workOrder);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OperationException);
            }
        }

    }
}
