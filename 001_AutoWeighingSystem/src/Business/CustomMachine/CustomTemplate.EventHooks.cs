/*
 * Handles signals from three scales, identified by the JCScaleTypeEnum values 主磅秤, 副磅秤 and 液体磅.
 * Each Scale_* callback updates that scale's block of RealTimeValue state, writes a log entry, and
 * then hands off to a protected virtual On* hook that derived templates can override. Work that
 * drives the scales, such as switching measurement off or resetting, runs on a BackgroundWorker so
 * the caller does not wait for it. OnBtnStartClick uses runningState to decide between loading
 * work orders, resetting, pausing and resuming. InitFunction builds the empty conduit list and the
 * line numbers that the start button later passes to OnGetWorkOrder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Media.Animation;
using System.ComponentModel;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.CustomScale;
using DeviceService.Handshake;
using AutoScale.Model.AWS;
using Common;

namespace AutoWeighingSystem.Business.CustomMachine
{
    #region 系统模板
    /// <summary>
    /// CustomTemplate 特定机型模板
    /// </summary>
    public partial class CustomTemplate : System.Windows.Controls.Control
    {
        #region     事件回调函数
        #region //磅秤状态信号
        /// <summary>
        /// 排料完成，清空显示
        /// </summary>
        private bool Scale_DischargeComplete(string ScaleType)
        {
            // Any exception is caught and written to the error log, and the method still returns
            // true, so the signal source never sees a failure from this callback.
            try
            {
                // A ScaleType that matches none of the three cases changes no state and writes no
                // log line, but OnScaleDischargeComplete below is still called.
                switch (ScaleType)
                {
                    case JCScaleTypeEnum.主磅秤:
                        // Both the previous (old*) and the current bucket, material and weight
                        // fields are cleared and SetValue is zeroed, so the display for this scale
                        // is empty before the next batch starts.
                        RealTimeValue.HostRealTimeValue.isDischarge = false;
                        RealTimeValue.HostRealTimeValue.oldBucketNo = "";
                        RealTimeValue.HostRealTimeValue.oldMaterialNo = "";
                        RealTimeValue.HostRealTimeValue.oldMaterialWeight = "";

                        RealTimeValue.HostRealTimeValue.BucketNo = "";
                        RealTimeValue.HostRealTimeValue.MaterialNo = "";
                        RealTimeValue.HostRealTimeValue.MaterialBarcode = "";
                        RealTimeValue.HostRealTimeValue.MaterialWeight = "";
                        RealTimeValue.HostRealTimeValue.SetValue = 0;

                        // A new ArrayList is created for each log write, so lines from earlier
                        // messages are not written again under this one.
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("主磅排料完成，清空显示");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.LogTypeSYS, strAutoScale: ScaleType);
                        break;
                    case JCScaleTypeEnum.副磅秤:
                        RealTimeValue.DeputyRealTimeValue.isDischarge = false;
                        RealTimeValue.DeputyRealTimeValue.oldBucketNo = "";
                        RealTimeValue.DeputyRealTimeValue.oldMaterialNo = "";
                        RealTimeValue.DeputyRealTimeValue.oldMaterialWeight = "";

                        RealTimeValue.DeputyRealTimeValue.BucketNo = "";
                        RealTimeValue.DeputyRealTimeValue.MaterialNo = "";
                        RealTimeValue.DeputyRealTimeValue.MaterialBarcode = "";
                        RealTimeValue.DeputyRealTimeValue.MaterialWeight = "";
                        RealTimeValue.DeputyRealTimeValue.SetValue = 0;
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("副磅排料完成，清空显示");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.LogTypeSYS, strAutoScale: ScaleType);
                        break;
                    case JCScaleTypeEnum.液体磅:
                        RealTimeValue.LiquidRealTimeValue.isDischarge = false;
                        RealTimeValue.LiquidRealTimeValue.oldBucketNo = "";
                        RealTimeValue.LiquidRealTimeValue.oldMaterialNo = "";
                        RealTimeValue.LiquidRealTimeValue.oldMaterialWeight = "";

                        RealTimeValue.LiquidRealTimeValue.BucketNo = "";
                        RealTimeValue.LiquidRealTimeValue.MaterialNo = "";
                        RealTimeValue.LiquidRealTimeValue.MaterialBarcode = "";
                        RealTimeValue.LiquidRealTimeValue.MaterialWeight = "";
                        RealTimeValue.LiquidRealTimeValue.SetValue = 0;
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("液磅排料完成，清空显示");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.LogTypeSYS, strAutoScale: ScaleType);
                        break;
                }
                // Called after the reset, so an override already sees this scale's display values
                // cleared.
                OnScaleDischargeComplete(ScaleType);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
            return true;
        }

        /// <summary>
        /// Only forwards to OnDischargeFlagWriteComplete, which logs the step and starts the
        /// discharge handshake on the matching scale.
        /// </summary>
        private bool Scale_DischargeFlagWriteComplete(string ScaleType)
        {
            try
            {
                OnDischargeFlagWriteComplete(ScaleType);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
            return true;
        }

        /// <summary>
        /// Takes no action and always returns true.
        /// </summary>
        private bool Scale_MiddleCheckStart(string ScaleType)
        {
            return true;
        }

        /// <summary>
        /// There is no try/catch here, unlike the neighbouring callbacks, so an exception from an
        /// override of OnScaleMiddleCheckComplete reaches the caller.
        /// </summary>
        private bool Scale_MiddleCheckComplete(string ScaleType)
        {
            OnScaleMiddleCheckComplete(ScaleType);

            return true;
        }

        /// <summary>
        /// Only raises isMiddleDischarge for the matching scale. Scale_MiddleDischargeComplete
        /// clears it again.
        /// </summary>
        private bool Scale_MiddleDischargeStart(string ScaleType)
        {
            try
            {
                switch (ScaleType)
                {
                    case JCScaleTypeEnum.主磅秤:
                        RealTimeValue.HostRealTimeValue.isMiddleDischarge = true;
                        break;
                    case JCScaleTypeEnum.副磅秤:
                        RealTimeValue.DeputyRealTimeValue.isMiddleDischarge = true;
                        break;
                    case JCScaleTypeEnum.液体磅:
                        RealTimeValue.LiquidRealTimeValue.isMiddleDischarge = true;
                        break;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
            return true;
        }
        /// <summary>
        ///中间桶排料完成
        /// </summary>
        private bool Scale_MiddleDischargeComplete(string ScaleType)
        {
            try
            {
                switch (ScaleType)
                {
                    // Clears the middle-discharge flag and resets TotalMeteringValue, which
                    // Scale_MiddleCheckWeighingRecord set from the recheck weight, so the next
                    // cycle starts from 0.
                    case JCScaleTypeEnum.主磅秤:
                        RealTimeValue.HostRealTimeValue.isMiddleDischarge = false;
                        RealTimeValue.HostRealTimeValue.TotalMeteringValue = 0;
                        break;
                    case JCScaleTypeEnum.副磅秤:
                        RealTimeValue.DeputyRealTimeValue.isMiddleDischarge = false;
                        RealTimeValue.DeputyRealTimeValue.TotalMeteringValue = 0;
                        break;
                    case JCScaleTypeEnum.液体磅:
                        RealTimeValue.LiquidRealTimeValue.isMiddleDischarge = false;
                        RealTimeValue.LiquidRealTimeValue.TotalMeteringValue = 0;
                        break;
                }
                // Runs even when ScaleType matched no case. It advances the waiting section
                // formula of the current work order to MiddleDischargeComplete.
                OnScaleMiddleDischargeComplete(ScaleType);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
            return true;
        }

        /// <summary>
        /// Forwards to MeasurementON. Exceptions raised on the calling thread are logged here.
        /// </summary>
        private void Scale_MeasurementONComplete(string ScaleType, int MeasurementIndex)
        {
            try
            {
                MeasurementON(ScaleType, MeasurementIndex);

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
        }

        /// <summary>
        /// Forwards to MeasurementOFF, which sends the scale command on a worker thread. Only
        /// exceptions raised while starting that worker can be caught here.
        /// </summary>
        private void Scale_MeasurementOFFComplete(string ScaleType, int MeasurementIndex)
        {
            try
            {
                MeasurementOFF(ScaleType, MeasurementIndex);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
        }


        /// <summary>
        /// ScaleType is not used. The whole list is passed on, and there is no try/catch, so
        /// exceptions from AddWeighingRecord reach the caller.
        /// </summary>
        private void Scale_WeighingRecord(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            AddWeighingRecord(listWeighingRecordModels);
        }
        private void Scale_BarcodeWeighingRecord(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            // Only the first record is used for the live display. For an empty list FirstOrDefault
            // passes null.
            AddWeighingRealTimeValue(listWeighingRecordModels.FirstOrDefault());
        }
        /// <summary>
        /// The rechecked weight becomes the scale's TotalMeteringValue. Example: a recheck of 12.5
        /// on 副磅秤 sets DeputyRealTimeValue.TotalMeteringValue to 12.5 until the middle discharge
        /// completes.
        /// </summary>
        private void Scale_MiddleCheckWeighingRecord(string ScaleType, WeighingRecheckRecordModel weighingRecheckRecordModel)
        {
            try
            {
                switch (ScaleType)
                {
                    case JCScaleTypeEnum.主磅秤:
                        RealTimeValue.HostRealTimeValue.TotalMeteringValue = weighingRecheckRecordModel.WeighingValue;
                        break;
                    case JCScaleTypeEnum.副磅秤:
                        RealTimeValue.DeputyRealTimeValue.TotalMeteringValue = weighingRecheckRecordModel.WeighingValue;
                        break;
                    case JCScaleTypeEnum.液体磅:
                        RealTimeValue.LiquidRealTimeValue.TotalMeteringValue = weighingRecheckRecordModel.WeighingValue;
                        break;
                }
                // The single recheck model is wrapped in a one-item list because
                // AddWeighingRecheckRecord takes a list.
                List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels = new List<WeighingRecheckRecordModel>();
                listWeighingRecheckRecordModels.Add(weighingRecheckRecordModel);

                //把实时数据添加到记录数据库中

                AddWeighingRecheckRecord(listWeighingRecheckRecordModels);

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
        }
        #endregion
        private void MeasurementON(string strScale, int MeasurementIndex)
        {
            try
            {
                // Writes three log lines for the start of measurement: the marker text, the scale
                // name and the measurement index. The scale name is also passed as the third
                // argument of WriteReadmeLog.
                this.arrLogLines = new ArrayList();
                this.arrLogLines.Add("计量开始");
                this.arrLogLines.Add("磅秤：" + strScale);
                this.arrLogLines.Add("计量顺序：" + MeasurementIndex);
                Log.GetIns().WriteReadmeLog(this.arrLogLines, Log.LogType.LogTypeSYS, strScale);
                
                using (BackgroundWorker bgOverWeigh = new BackgroundWorker())
                {
                    #region..bgOverWeigh_DoWork
                    bgOverWeigh.DoWork += delegate(object sObject, DoWorkEventArgs dwEvents)
                    {
                    };
                    #endregion
                    bgOverWeigh.RunWorkerCompleted += delegate(object sObject, RunWorkerCompletedEventArgs rEvents)
                    {

                    };
                    bgOverWeigh.RunWorkerAsync();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
        }
        /// <summary>
        /// Sends MeasurementOFF to the matching scale without checking any alarm flag.
        /// MeasurementOFF below adds the suction funnel checks.
        /// </summary>
        private void oldMeasurementOFF(string strScale, int MeasurementIndex)
        {
            try
            {
                using (BackgroundWorker bgOverWeigh = new BackgroundWorker())
                {
                    #region..bgOverWeigh_DoWork
                    // DoWork runs on a thread-pool thread. RunWorkerAsync returns at once, so this
                    // method returns before the scale has received the command.
                    bgOverWeigh.DoWork += delegate(object sObject, DoWorkEventArgs dwEvents)
                    {
                        switch (strScale)
                        {
                            case JCScaleTypeEnum.主磅秤:                
                                HostScale.MeasurementOFF(MeasurementIndex);                      
                                break;
                            case JCScaleTypeEnum.副磅秤:                          
                                DeputyScale.MeasurementOFF(MeasurementIndex);                      
                                break;
                            case JCScaleTypeEnum.液体磅:                  
                                LiquidScale.MeasurementOFF(MeasurementIndex);                          
                                break;
                        }
                    };
                    #endregion
                    bgOverWeigh.RunWorkerCompleted += delegate(object sObject, RunWorkerCompletedEventArgs rEvents)
                    {

                    };
                    bgOverWeigh.RunWorkerAsync();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
        }

        /// <summary>
        /// Switches measurement off for one scale on a worker thread. Exceptions thrown inside
        /// DoWork are not caught by the surrounding try/catch; BackgroundWorker hands them to
        /// RunWorkerCompleted.
        /// </summary>
        private void MeasurementOFF(string strScale, int MeasurementIndex)
        {
            try
            {
                using (BackgroundWorker bgOverWeigh = new BackgroundWorker())
                {
                    #region..bgOverWeigh_DoWork
                    bgOverWeigh.DoWork += delegate(object sObject, DoWorkEventArgs dwEvents)
                    {                       
                        switch (strScale)
                        {
                            case JCScaleTypeEnum.主磅秤:
                                // While the HostSuctionFunnel alarm is set, 主磅秤 is not sent
                                // MeasurementOFF, so its measurement stays on.
                                if (!RealTimeValue.MachineAlarm.HostSuctionFunnel)
                                {
                                    HostScale.MeasurementOFF(MeasurementIndex);
                                }
                                break;
                            case JCScaleTypeEnum.副磅秤:
                                // The same rule applies to 副磅秤, using the DeputySuctionFunnel
                                // alarm.
                                if (!RealTimeValue.MachineAlarm.DeputySuctionFunnel)
                                {
                                    DeputyScale.MeasurementOFF(MeasurementIndex);
                                }
                                break;
                            case JCScaleTypeEnum.液体磅:
                                if (!RealTimeValue.MachineAlarm.HostSuctionFunnel && !RealTimeValue.MachineAlarm.DeputySuctionFunnel)
                                {
                                    LiquidScale.MeasurementOFF(MeasurementIndex);
                                }
                                else
                                {
                                    LiquidScale.MeasurementOFF(MeasurementIndex);
                                }
                                break;
                        }
                    };
                    #endregion
                    bgOverWeigh.RunWorkerCompleted += delegate(object sObject, RunWorkerCompletedEventArgs rEvents)
                    {

                    };
                    bgOverWeigh.RunWorkerAsync();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
        }

        /// <summary>
        /// Empty hook that derived templates can override.
        /// </summary>
        protected virtual void OnPLCRunning()
        {
        }
        /// <summary>
        /// 系统准备就绪
        /// </summary>
        protected virtual void OnSystemReadyON()
        {
            // The base hooks in this group only forward to the method of the same name without the
            // On prefix. Overrides can replace or extend that behaviour.
            SystemReadyON();
        }
        /// <summary>
        /// 系统准备结束
        /// </summary>
        protected virtual void OnSystemReadyOFF()
        {
            SystemReadyOFF();

        }
        /// <summary>
        /// 暂停
        /// </summary>
        protected virtual void OnPauseON()
        {
            PauseON();
        }
        /// <summary>
        /// 恢复
        /// </summary>
        protected virtual void OnPauseOFF()
        {
            PauseOFF();
        }

        /// <summary>
        /// 计量完成标记
        /// </summary>
        protected virtual void OnScaleMeteringFlag(bool Metering)
        {
            // The A line light is switched on only if it is not already on, so repeated true
            // signals neither resend the command nor repeat the log line.
            if (Metering)
            {
                if (!RealTimeValue.lightsNotify.AMetering)
                {
                    AMeteringON();
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("A线计量中灯号ON");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.LogTypeSYS);
                }
            }
            else
            {
                if (!RealTimeValue.HostRealTimeValue.isSuction && !RealTimeValue.DeputyRealTimeValue.isSuction && !RealTimeValue.LiquidRealTimeValue.isSuction)  //在AMetering为ON置OFF并呼料的情况下，会导致灯号熄灭
                {
                    // The light is switched off and the event logged only if it is currently on,
                    // so repeated false signals do nothing.
                    if (RealTimeValue.lightsNotify.AMetering)
                    {
                        AMeteringOFF();
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("A线计量中灯号OFF");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.LogTypeSYS);
                    }
                }
            }
        }
        /// <summary>
        /// Follows the same rules as OnScaleMeteringFlag for the B line light, but here exceptions
        /// are caught and logged rather than passed to the caller.
        /// </summary>
        protected virtual void BScaleMeteringFlag(bool Metering)
        {
            try
            {
                if (Metering)
                {
                    if (!RealTimeValue.lightsNotify.BMetering)
                    {
                        BMeteringON();
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("B线计量中灯号ON");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.LogTypeSYS);
                    }
                }
                else
                {
                    // The B light also stays on while any of the three scales has isSuction set,
                    // even when Metering is false.
                    if (!RealTimeValue.HostRealTimeValue.isSuction && !RealTimeValue.DeputyRealTimeValue.isSuction && !RealTimeValue.LiquidRealTimeValue.isSuction) //在BMetering为ON置OFF并呼料的情况下，会导致灯号熄灭
                    {
                        if (RealTimeValue.lightsNotify.BMetering)
                        {
                            BMeteringOFF();
                            arrLogLines = new ArrayList();
                            arrLogLines.Add("B线计量中灯号OFF");
                            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.LogTypeSYS);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
        }

        /// <summary>
        /// 磅秤计量完成事件
        /// </summary>
        protected virtual void OnScaleMeteringComplete(string ScaleType)
        {

        }
        /// <summary>
        /// 磅秤排料完成事件
        /// </summary>
        protected virtual void OnScaleDischargeComplete(string ScaleType)
        {

        }

        protected virtual void OnDischargeFlagWriteComplete(string ScaleType)
        {
            try
            {
                // The handshake start is logged before the scale is told to run its discharge. An
                // unknown ScaleType still produces the log line but drives no scale.
                arrLogLines = new ArrayList();
                arrLogLines.Add("执行排料启动交握");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.LogTypeSYS, strAutoScale: ScaleType);
                switch (ScaleType)
                {
                    case JCScaleTypeEnum.主磅秤:
                        HostScale.DischargeStartRun();
                        break;
                    case JCScaleTypeEnum.副磅秤:
                        DeputyScale.DischargeStartRun();
                        break;
                    case JCScaleTypeEnum.液体磅:
                        LiquidScale.DischargeStartRun();
                        break;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
        }

        /// <summary>
        /// 磅秤中间排料完成事件
        /// </summary>
        protected virtual void OnScaleMiddleDischargeComplete(string ScaleType)
        {
            try
            {
                // Takes the first scale formula in CurrentWorkOrder whose FormulaType equals
                // ScaleType. If there is none, nothing changes and nothing is logged.
                ScaleFormulaModel scaleFormulaModel = CurrentWorkOrder.listScaleFormulas.Where(ms => ms.FormulaType == ScaleType).FirstOrDefault();
                if (scaleFormulaModel != null)
                {
                    // Marks only the first section that is in MiddleDischarge or
                    // MoreSectionDischargeWait. Example: with section states
                    // [MiddleDischargeComplete, MoreSectionDischargeWait, MiddleDischarge], only
                    // the second becomes MiddleDischargeComplete.
                    SectionFormulaModel sectionFormula = scaleFormulaModel.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge || sms.meteringState == MeteringStateEnum.MoreSectionDischargeWait).FirstOrDefault();
                    if (sectionFormula != null)
                    {
                        sectionFormula.meteringState = MeteringStateEnum.MiddleDischargeComplete;
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("中间桶排料完成");
                        Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.LogTypeSYS, strAutoScale: ScaleType);
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
        }

        /// <summary>
        /// 磅秤中间排中检完成事件
        /// </summary>
        protected virtual void OnScaleMiddleCheckComplete(string ScaleType)
        {

        }
        /// <summary>
        /// 呼叫A
        /// </summary>
        protected virtual void OnCallA()
        {

        }
        /// <summary>
        /// 呼叫B
        /// </summary>
        protected virtual void OnCallB()
        {

        }

        #region 开关事件
        protected virtual void OnACallON()
        {

            // Each switch hook below forwards to the method of the same name without the On
            // prefix.
            ACallON();
        }
        protected virtual void OnACallOFF()
        {
            ACallOFF();
        }
        protected virtual void OnBCallON()
        {
            BCallON();
        }
        protected virtual void OnBCallOFF()
        {
            BCallOFF();
        }
        protected virtual void OnAMeteringON()
        {
            AMeteringON();
        }
        protected virtual void OnAMeteringOFF()
        {
            AMeteringOFF();
        }
        protected virtual void OnBMeteringON()
        {
            BMeteringON();
        }
        protected virtual void OnBMeteringOFF()
        {
            BMeteringOFF();
        }

        protected virtual void OnADischargeON()
        {
            ADischargeON();
        }
        protected virtual void OnADischargeOFF()
        {
            ADischargeOFF();
        }
        protected virtual void OnBDischargeON()
        {
            BDischargeON();
        }
        protected virtual void OnBDischargeOFF()
        {
            BDischargeOFF();
        }
        protected virtual void OnADischargeReadyON()
        {
            ADischargeReadyON();
        }
        protected virtual void OnADischargeReadyOFF()
        {
            ADischargeReadyOFF();
        }
        protected virtual void OnBDischargeReadyON()
        {
            BDischargeReadyON();
        }
        protected virtual void OnBDischargeReadyOFF()
        {
            BDischargeReadyOFF();
        }
        #region    主料右出料
        protected virtual void OnCallLocal(object ActionEventArgs)
        {

        }
        #endregion
        #region    副料左出料
        protected virtual void OnCallRemote(object ActionEventArgs)
        {

        }
        #endregion
        #endregion
        /// <summary>
        /// 强制启动搅拌
        /// </summary>
        public virtual void OnMixerReset()
        {

        }
        /// <summary>
        /// Keeps MANUAL mode across a reset; every other state returns to IDLE. It then clears the
        /// feeding queue, call queue and work orders, disposes the handshake objects and the three
        /// scales, and finally updates the reset state of the work orders.
        /// </summary>
        protected virtual void OnSystemReset()
        {
            try
            {
                
                if (runningState == RunningState.MANUAL)
                {
                    MState = RunningState.MANUAL;
                }
                else
                {
                    MState = RunningState.IDLE;
                }
                this.FeedingSelectQueue.Clear();
                this.CallSelectQueue.Clear();
                this.listWorkOrders.Clear();
                // The Dispose calls run in sequence inside one try block. If any of them throws,
                // the later disposals and UpdateWorkOrderResetState are skipped and only the error
                // is logged.
                H_CallA.Dispose();
                H_CallB.Dispose();
                H_DischargeComplete.Dispose();
                H_RemoteDischargeComplete.Dispose();
                H_Restart.Dispose();
                H_MeteringStop.Dispose();
                HostScale.Dispose();
                DeputyScale.Dispose();
                LiquidScale.Dispose();
                UpdateWorkOrderResetState();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
        }
        /// <summary>
        /// Runs ResetBool and then SystemResetOFF on a worker thread, in that order. The method
        /// returns before both have finished.
        /// </summary>
        public void SystemReset()
        {
            try
            {
                using (BackgroundWorker bgOverWeigh = new BackgroundWorker())
                {
                    #region..bgOverWeigh_DoWork
                    bgOverWeigh.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        ResetBool();
                        SystemResetOFF();
                    };
                    #endregion
                    bgOverWeigh.RunWorkerCompleted += delegate(object sObject, RunWorkerCompletedEventArgs rEvents)
                    {

                    };
                    bgOverWeigh.RunWorkerAsync();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
        }
        /// <summary>
        /// 获取工单
        /// </summary>
        protected virtual void OnGetWorkOrder(string[] strLineNo)
        {
            // Fills listWorkOrders for the given line numbers. OnBtnStartClick clears the list
            // first and checks its count afterwards.
            GetWorkOrder(strLineNo);
        }

        protected virtual void OnRubberMaterialChange(string MaterialNo, decimal MaterialWeight, int Batch)
        {
            // The handler is invoked only when one is attached, so an unset rubberMaterialChange
            // is skipped instead of throwing.
            if (rubberMaterialChange != null)
            {
                rubberMaterialChange(MaterialNo, MaterialWeight, Batch);
            }
        }

        /// <summary>
        /// 完成1个批次数量
        /// </summary>
        protected virtual void OnUpdateWorkBatch()
        {
            // Same null check as above, for the batch-completed handler.
            if (updateWorkBatch != null)
            {
                updateWorkBatch();
            }
        }

        /// <summary>
        /// 开始按钮按下事件
        /// </summary>
        protected virtual void OnBtnStartClick()
        {
            try
            {
                // The start button acts as a toggle driven by runningState. IDLE loads work orders
                // and goes ready, Ready goes back to IDLE and resets, RUNNING pauses, Pause
                // resumes, and Error does nothing.
                switch (this.runningState)
                {
                    case RunningState.IDLE:
                        // While the LiquidStressShortage alarm is set, pressing start in IDLE
                        // returns at once without loading work orders.
                        if (RealTimeValue.MachineAlarm.LiquidStressShortage)
                            return;
                        this.listWorkOrders.Clear();
                        this.OnGetWorkOrder(strLineNo);
                        // The system is set ready only if at least one work order was loaded. With
                        // an empty result it stays IDLE.
                        if (this.listWorkOrders.Count > 0)
                        {
                            this.OnSystemReadyON();
                        }
                        break;
                    case RunningState.Ready:
                        // MState is set to IDLE before the background reset starts, so the state
                        // changes even while ResetBool and SystemResetOFF are still running.
                        MState = RunningState.IDLE;
                        this.SystemReset();
                        break;
                    case RunningState.RUNNING:
                        this.OnPauseON();
                        break;
                    case RunningState.Pause:
                        this.OnPauseOFF();
                        break;
                    case RunningState.Error:
                        break;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
            }
        }
        #endregion
        #region     方法

        /// <summary>
        /// Returns false when the line configuration is too short for the machine type, or when any
        /// exception occurs during setup.
        /// </summary>
        private bool InitFunction()
        {
            try
            {
                #region     初始化空料集合
                // Rebuilds one empty FormulaDetailModel per slot of strConduitNo and overwrites
                // the slot names at the same time. Example: i = 0 gives ConduitNo "NO.01",
                // ConduitNoSort 1 and Sequence 0; i = 9 gives "NO.10", sort 10 and Sequence 9.
                this.listEmptyFormulaDetails.Clear();
                for (int i = 0; i < this.strConduitNo.Length; i++)
                {
                    this.strConduitNo[i] = "NO." + (i + 1).ToString("00");
                    FormulaDetailModel formula = new FormulaDetailModel();
                    formula.ConduitNo = "NO." + (i + 1).ToString("00");
                    formula.ConduitNoSort = i + 1;
                    formula.Sequence = i;
                    this.listEmptyFormulaDetails.Add(formula);
                }
                #endregion
                // Splits the configured line numbers on commas and drops empty entries. Example:
                // "1,,2" becomes ["1", "2"], and an empty setting gives an empty array.
                this.strLineNo = SystemSetting.LineNo.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // MachineType "2" or "3" needs at least two line numbers. Any other type needs at
                // least one.
                if (SystemSetting.MachineType == "2" || SystemSetting.MachineType == "3")
                {
                    if (this.strLineNo.Length < 2)
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    if (this.strLineNo.Length < 1)
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.LogTypeError);
                return false;
            }
        }

        #endregion
    }
    #endregion

}
