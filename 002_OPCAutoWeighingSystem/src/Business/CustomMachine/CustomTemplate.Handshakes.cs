/*
 * Runs the PC side of the weighing machine's OPC exchanges with the PLC: the A-line status lamps,
 * the PLC heartbeat group, the A and B material-call handshakes and the A/B discharge-complete
 * handshakes. The init methods build each OPC group on a BackgroundWorker and return at once, so
 * the group fields stay null until that worker finishes. A call cycle runs like this: the PLC
 * handshake raises DeviceActionComplete, the PC writes True to item handle 2, and the
 * write-complete handler fires the local or remote call and asks the PLC to drop its request. When
 * the PLC does so, RequestActionComplete writes False, which closes the cycle. The
 * isACallPCHandShake and isBCallPCHandShake flags gate these writes, and the shared arrLog field
 * is reassigned before every log write.
 */
using OPCDeviceService;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using OPC.AutoWeighingSystem.Business.Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.Recipe;
using OPC.AutoWeighingSystem.Business.Summary;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using Common;
using AutoScale.Model;
using OPCDeviceService.Device;
using OPCDeviceService.Handshake;
using System.Threading.Tasks;
namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplate : Control
    {
        /// <summary>
        /// 塑料门已上锁到位
        /// </summary>
        protected virtual bool PlasticDoorLockedInPlace { set { plasticDoorLockedInPlace = value; } get { return plasticDoorLockedInPlace; } }
        /// <summary>
        /// 塑料门锁上到位
        /// </summary>
        protected virtual bool PlasticDoorLockInPlace { set { plasticDoorLockInPlace = value; } get { return plasticDoorLockInPlace; } }
        /// <summary>
        /// 塑料门解锁到位
        /// </summary>
        protected virtual bool PlasticDoorUnLockInPlace { set { plasticDoorUnLockInPlace = value; } get { return plasticDoorUnLockInPlace; } }

        /// <summary>
        /// 马达停止
        /// </summary>
        protected virtual bool TheMotorStop { set { theMotorStop = value; } get { return theMotorStop; } }
        /// <summary>
        /// 马达运转
        /// </summary>
        protected virtual bool TheMotorRunning { set { theMotorRunning = value; } get { return theMotorRunning; } }
        /// <summary>
        /// 搅拌器已暂停
        /// </summary>
        protected virtual bool MixerToSuspend { set { mixerToSuspend = value; } get { return mixerToSuspend; } }
        /// <summary>
        /// 进胶开门开到位
        /// </summary>
        protected virtual bool IntoTheRubberDoorOpen { set { intoTheRubberDoorOpen = value; } get { return intoTheRubberDoorOpen; } }
        /// <summary>
        /// 进胶开门关到位
        /// </summary>
        protected virtual bool IntoTheRubberDoorClose { set { intoTheRubberDoorClose = value; } get { return intoTheRubberDoorClose; } }
        /// <summary>
        /// 重锤上升
        /// </summary>
        protected virtual bool HeavyHammerRise { set { heavyHammerRise = value; } get { return heavyHammerRise; } }
        /// <summary>
        /// 重锤下降
        /// </summary>
        protected virtual bool HeavyHammerDown { set { heavyHammerDown = value; } get { return heavyHammerDown; } }
        /// <summary>
        /// 排料塑料门打开到位
        /// </summary>
        protected virtual bool ThePlasticDoorOpens { set { thePlasticDoorOpens = value; } get { return thePlasticDoorOpens; } }
        /// <summary>
        /// 排料塑料门关闭到位
        /// </summary>
        protected virtual bool ThePlasticDoorClose { set { thePlasticDoorClose = value; } get { return thePlasticDoorClose; } }

        /// <summary>
        /// 排料门播料挡板锁到位
        /// </summary>
        protected virtual bool RowOfPlasticDoorLock { set { rowOfPlasticDoorLock = value; } get { return rowOfPlasticDoorLock; } }
        /// <summary>
        /// 排料门播料挡板解锁到位
        /// </summary>
        protected virtual bool RowOfPlasticDoorUnLock { set { rowOfPlasticDoorUnLock = value; } get { return rowOfPlasticDoorUnLock; } }
        #region Method 称相关
        /// <summary>
        /// 称计量标志
        /// </summary>
        protected void ScaleMeteringFlag(bool Metering)
        {
            try
            {

                // The lamp only changes on an edge: a signal is sent and logged only when
                // LightsNotify.AMetering differs from the requested state, so repeated calls with
                // the same value do nothing.
                if (Metering)
                {
                    if (!LightsNotify.AMetering)
                    {
                        LightsSignal(SystemEnum.LightsSignalEnum.AMeasurement, true);
                        arrLog = new ArrayList();
                        arrLog.Add("A线计量中灯号ON");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name);
                    }
                }
                else
                {
                    // Switching the lamp off is held back while any of the host, deputy or liquid
                    // real-time values reports isSuction. For example, Metering=false with only
                    // LiquidRealTimeValue.isSuction true leaves the lamp on until a later call
                    // finds all three false.
                    if (!HostRealTimeValue.isSuction && !DeputyRealTimeValue.isSuction && !LiquidRealTimeValue.isSuction)
                    {
                        if (LightsNotify.AMetering)
                        {
                            LightsSignal(SystemEnum.LightsSignalEnum.AMeasurement, false);
                            arrLog = new ArrayList();
                            arrLog.Add("A线计量中灯号OFF");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and swallowed. The lamp is not retried here, so the next
                // call with the same value tries again only if LightsNotify still shows the old
                // state.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        /// <summary>
        /// 称排料标志
        /// </summary>
        protected void ScaleDischargeFlag(bool Discharge)
        {
            try
            {
                // Uses the same edge rule as ScaleMeteringFlag against LightsNotify.ADischarge,
                // but with no suction check, so passing false turns the discharge lamp off at
                // once.
                if (Discharge)
                {
                    if (!LightsNotify.ADischarge)
                    {
                        LightsSignal(SystemEnum.LightsSignalEnum.ADischarge, true);
                        arrLog = new ArrayList();
                        arrLog.Add("A线排料中灯号ON");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name);
                    }
                }
                else
                {
                    if (LightsNotify.ADischarge)
                    {
                        LightsSignal(SystemEnum.LightsSignalEnum.ADischarge, false);
                        arrLog = new ArrayList();
                        arrLog.Add("A线排料中灯号OFF");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        /// <summary>
        /// 称备料中标志
        /// </summary>
        protected void ScaleDischargeReadyFlag(bool DischargeReady)
        {
            try
            {
                // Uses the same edge rule against LightsNotify.ADischargeReady. A call that
                // matches the current lamp state sends nothing and writes no log.
                if (DischargeReady)
                {
                    if (!LightsNotify.ADischargeReady)
                    {
                        LightsSignal(SystemEnum.LightsSignalEnum.ADischargeReady, true);
                        arrLog = new ArrayList();
                        arrLog.Add("A线备妥中灯号ON");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name);
                    }
                }
                else
                {
                    if (LightsNotify.ADischargeReady)
                    {
                        LightsSignal(SystemEnum.LightsSignalEnum.ADischargeReady, false);
                        arrLog = new ArrayList();
                        arrLog.Add("A线备妥中灯号OFF");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        #endregion
        /// <summary>
        /// 加载PLCState Data
        /// </summary>
        private void InitLoadPLCConnectionState()
        {
            try
            {
                // RunWorkerAsync returns immediately, so this method ends before the heartbeat
                // group exists, and OPCGroupPLCConnectionState may still be null right afterwards.
                using (var Background = new BackgroundWorker())
                {
                    Background.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // FirstOrDefault yields null when no group is named "PLCState". Any
                            // exception while building or loading the group is caught in this
                            // delegate, because exceptions on the worker thread never reach the
                            // outer catch.
                            DeviceServicePLCConnectionState = this.DeviceSeviceServer.listGroups.Where(n => n.Name == "PLCState").FirstOrDefault();
                            OPCGroupPLCConnectionState = new OPCDeviceService.Group(OPCServer, DeviceServicePLCConnectionState);

                            // The DataChange handler is attached before InitLoad, so it is already
                            // in place when loading starts.
                            OPCGroupPLCConnectionState.DataChange += new OPCDeviceService.Group.DataChangeEventHandler(OPCGroupPLCConnectionState_DataChange);
                            OPCGroupPLCConnectionState.InitLoad();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
                        }
                    };
                    // The completion handler is empty, and nothing runs back on the caller's
                    // thread when the load ends.
                    Background.RunWorkerCompleted += delegate
                    {
                    };
                    Background.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // This outer catch covers only creating and starting the worker, not the group
                // setup inside DoWork.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        /// <summary>
        /// PLC连接心跳数据接收
        /// </summary>
        private void OPCGroupPLCConnectionState_DataChange(int TransactionID, int NumItems, ref System.Array ClientHandles, ref System.Array ItemValues, ref System.Array Qualities, ref System.Array TimeStamps)
        {
            // The whole batch is dropped unless every quality equals GOOD_NONSPECIFIC. For
            // example, qualities {GOOD_NONSPECIFIC, any other code} leave both items unprocessed,
            // even the good one.
            if (Qualities.Length > 0)
            {
                // The OPC callback hands over untyped System.Array values. Copying them into typed
                // arrays lets LINQ and plain indexing work on them. The bool[] copy expects every
                // item value to be a boxed bool.
                int[] copy = new int[Qualities.Length];
                Array.Copy(Qualities, copy, Qualities.Length);
                if (copy.Where(b => b != (int)Quality.GOOD_NONSPECIFIC).Count() == 0)
                {
                    if (ClientHandles.Length > 0 && ItemValues.Length > 0)
                    {
                        int[] copyClientHandles = new int[ClientHandles.Length];
                        Array.Copy(ClientHandles, copyClientHandles, ClientHandles.Length);
                        bool[] copyItemValues = new bool[ItemValues.Length];
                        Array.Copy(ItemValues, copyItemValues, ItemValues.Length);

                        // Items are matched by client handle. Handle 1 passes its value through as
                        // it is, and handle 2 is inverted. For example, handle 2 reporting false
                        // calls OnPLCStateChange(true). Other handles are ignored, and the length
                        // check skips a handle that has no value at the same index.
                        for (int i = 0; i < copyClientHandles.Length; i++)
                        {
                            switch (copyClientHandles[i])
                            {
                                case 1: //PLCState 心跳
                                    if (copyItemValues.Count() > i)
                                    {
                                        OnPLCStateChange(copyItemValues[i]);
                                    }
                                    break;
                                case 2: //PLCState 心跳
                                    if (copyItemValues.Count() > i)
                                    {
                                        OnPLCStateChange(!copyItemValues[i]);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 加载Handshake Data
        /// </summary>
        private void InitLoadPLCHandShake()
        {
            // Unlike the other init methods, the PLC-side handshake objects are built
            // synchronously on the calling thread. A failure leaves the later fields unassigned.
            try
            {
                #region PLC
                #region A线
                // The A and B handshakes use the same point names "PLCStart" and "PLCRequest" and
                // differ only by the "ACall"/"BCall" constructor argument. DeviceActionComplete
                // starts the PC True write, and RequestActionComplete leads to the False write.
                PLCRepuestHandshakeACall = new PLCRepuestHandshake("ACall");
                PLCRepuestHandshakeACall.DeviceActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(PLCRepuestHandshakeACall_DeviceActionComplete);
                PLCRepuestHandshakeACall.RequestActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(PLCRepuestHandshakeACall_RequestActionComplete);
                PLCRepuestHandshakeACall.StartName = "PLCStart";
                PLCRepuestHandshakeACall.RequestName = "PLCRequest";
                #endregion
                #region B线
                PLCRepuestHandshakeBCall = new PLCRepuestHandshake("BCall");
                PLCRepuestHandshakeBCall.DeviceActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(PLCRepuestHandshakeBCall_DeviceActionComplete);
                PLCRepuestHandshakeBCall.RequestActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(PLCRepuestHandshakeBCall_RequestActionComplete);
                PLCRepuestHandshakeBCall.StartName = "PLCStart";
                PLCRepuestHandshakeBCall.RequestName = "PLCRequest";
                #endregion
                    // The "PLCRUNNING" monitor is created here and gets its completion handler
                    // attached; nothing else in this method uses it.
                    PLCMDRunning = new MonitorDevice("PLCRUNNING");
                PLCMDRunning.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(PLCMDRunning_DeviceActionComplete);
                #endregion

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        #region PC A叫料交握包

        /// <summary>
        /// Loads the "ACallRecive" group on a worker thread. Only AsyncWriteComplete is attached,
        /// because the PC uses this group to write its acknowledgement, not to read.
        /// </summary>
        private void InitLoadPCHandShakeACall()
        {
            try
            {
                // As with the heartbeat group, OPCGroupPCHandShakeACall and
                // DeviceServicePCHandShakeACall stay null until this worker has run.
                using (var Background = new BackgroundWorker())
                {
                    Background.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            DeviceServicePCHandShakeACall = this.DeviceSeviceServer.listGroups.Where(n => n.Name == "ACallRecive").FirstOrDefault();
                            OPCGroupPCHandShakeACall = new OPCDeviceService.Group(OPCServer, DeviceServicePCHandShakeACall);
                            OPCGroupPCHandShakeACall.AsyncWriteComplete += new OPCDeviceService.Group.AsyncWriteCompleteEventHandler(OPCGroupPCHandShakeACall_AsyncWriteComplete);
                            OPCGroupPCHandShakeACall.InitLoad();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
                        }
                    };
                    Background.RunWorkerCompleted += delegate
                    {
                    };
                    Background.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }

        /// <summary>
        /// Writes the PC-side A-call acknowledgement (True or False) to the PLC. The outcome
        /// arrives later in OPCGroupPCHandShakeACall_AsyncWriteComplete.
        /// </summary>
        private void ACallPCHandShake(bool value)
        {
            try
            {
                // While the gate flag is false, the request is only logged as "write in progress"
                // and dropped. It is not queued, so a caller that needs the value must trigger it
                // again.
                if (!isACallPCHandShake)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(" A叫料信号写入过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name + "Call");
                    return;
                }
                using (var Background = new BackgroundWorker())
                {
                    Background.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // The item with HandleClinet 2 is looked up, and that same number is
                            // used as the write address, so the address is 2 whenever such an item
                            // exists. If it is missing, FirstOrDefault returns null, the property
                            // access throws, and the catch below logs it without sending a write.
                            int[] Value2DataAddress = new int[1] { DeviceServicePCHandShakeACall.listItems.Where(n => n.HandleClinet == 2).FirstOrDefault().HandleClinet };
                            bool[] valueData = new bool[1] { value };
                            // The write is asynchronous. Success or failure is known only when the
                            // group raises AsyncWriteComplete.
                            OPCGroupPCHandShakeACall.SetGroupDataAsync(ref Value2DataAddress, ref valueData); //数据上传ON
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
                        }
                    };
                    Background.RunWorkerCompleted += delegate
                    {
                    };
                    Background.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        /// <summary>
        /// Handles the result of every asynchronous write on the A-call group, for both True and
        /// False values.
        /// </summary>
        private void OPCGroupPCHandShakeACall_AsyncWriteComplete(int TransactionID, int NumItems, ref System.Array ClientHandles, ref System.Array Errors)
        {
            try
            {
                // The gate reopens first, whatever the outcome, so the retry calls below are not
                // blocked by it.
                isACallPCHandShake = true;
                // An empty Errors array skips everything below: nothing is logged, no call is
                // raised and nothing is retried.
                if (Errors.Length > 0)
                {
                    int[] copy = new int[Errors.Length];
                    Array.Copy(Errors, copy, Errors.Length);
                    // A write counts as successful only if every error code is 0. The True write
                    // is told apart from the False write only by comparing TransactionID with
                    // DeviceServicePCHandShakeACall.TransactionID: a match is treated as True and
                    // any other ID as False.
                    if (copy.Where(b => b != 0).Count() == 0)
                    {
                        if (TransactionID == DeviceServicePCHandShakeACall.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC A叫料信号开始写入 True 成功");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name + "Call");
                            // Local mode is checked before remote mode. If both flags are set,
                            // only OnLocalCallA runs; if neither is set, no call event fires, but
                            // the request-off step below still runs.
                            if (MachineParametersNotify.Loacl)
                            {
                                OnLocalCallA();
                            }
                            else if (MachineParametersNotify.Remote)
                            {
                                OnRemoteCallA();
                            }
                            // Once True is confirmed, the PLC is asked to drop its Request. When
                            // that completes, PLCRepuestHandshakeACall_RequestActionComplete
                            // writes False, which ends the cycle.
                            GetACallPLCRepuest();
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC A叫料信号开始写入 False 成功");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name + "Call");
                        }
                    }
                    else
                    {
                        // A failed write is retried with the same value it was meant to carry. The
                        // gate was reopened above, so the retry goes through, and repeated
                        // failures keep retrying with no count or delay.
                        if (TransactionID == DeviceServicePCHandShakeACall.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC A叫料信号开始写入 True 失败,重新写入");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name + "Call");
                            ACallPCHandShake(true);
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC A叫料信号开始写入 False 失败,重新写入");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name + "Call");
                            ACallPCHandShake(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        #endregion
        #region PLC A叫料交握包
        /// <summary>
        /// Runs when the PLC has raised both A-line call handshake points. It logs this and starts
        /// the PC True write, which begins the cycle described in AsyncWriteComplete.
        /// </summary>
        private void PLCRepuestHandshakeACall_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PLC A线叫料交握点位同时ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name + "Call");
                arrLog = new ArrayList();
                arrLog.Add("开始写入PC A线叫料 TRUE");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name + "Call");
                ACallPCHandShake(true);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }

        /// <summary>
        /// Does nothing when PLCRepuestHandshakeACall is null, for example when
        /// InitLoadPLCHandShake failed before assigning it. In that case the cycle stops after the
        /// True write and False is never written.
        /// </summary>
        private void GetACallPLCRepuest()
        {
            try
            {
                if (PLCRepuestHandshakeACall != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取PLC A叫料讯号 Requst OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name + "Call");
                    PLCRepuestHandshakeACall.GetRequestOFF();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        /// <summary>
        /// The PLC has dropped its A-line request, so the PC acknowledgement is set back to False.
        /// This write passes through the same gate and retry path as the True write.
        /// </summary>
        private void PLCRepuestHandshakeACall_RequestActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC A叫料讯号 Requst OFF Complete,开始写入PC 数据上传OFF");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name + "Call");
                ACallPCHandShake(false);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        #endregion
        #region PC B叫料交握包

        /// <summary>
        /// Mirrors InitLoadPCHandShakeACall for the "BCallRecive" group, with its own group fields
        /// and write-complete handler.
        /// </summary>
        private void InitLoadPCHandShakeBCall()
        {
            try
            {
                using (var Background = new BackgroundWorker())
                {
                    Background.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            DeviceServicePCHandShakeBCall = this.DeviceSeviceServer.listGroups.Where(n => n.Name == "BCallRecive").FirstOrDefault();
                            OPCGroupPCHandShakeBCall = new OPCDeviceService.Group(OPCServer, DeviceServicePCHandShakeBCall);
                            OPCGroupPCHandShakeBCall.AsyncWriteComplete += new OPCDeviceService.Group.AsyncWriteCompleteEventHandler(OPCGroupPCHandShakeBCall_AsyncWriteComplete);
                            OPCGroupPCHandShakeBCall.InitLoad();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
                        }
                    };
                    Background.RunWorkerCompleted += delegate
                    {
                    };
                    Background.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        /// <summary>
        /// Mirrors ACallPCHandShake, using isBCallPCHandShake as the gate and the B-call group as
        /// the target. A blocked call is logged and dropped.
        /// </summary>
        private void BCallPCHandShake(bool value)
        {
            try
            {
                if (!isBCallPCHandShake)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("B叫料信号写入过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name + "Call");
                    return;
                }
                using (var Background = new BackgroundWorker())
                {
                    Background.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // Uses item handle 2 of the B group, and a missing item ends in the
                            // catch below just as on the A line.
                            int[] Value2DataAddress = new int[1] { DeviceServicePCHandShakeBCall.listItems.Where(n => n.HandleClinet == 2).FirstOrDefault().HandleClinet };
                            bool[] valueData = new bool[1] { value };
                            OPCGroupPCHandShakeBCall.SetGroupDataAsync(ref Value2DataAddress, ref valueData); //数据上传ON
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
                        }
                    };
                    Background.RunWorkerCompleted += delegate
                    {
                    };
                    Background.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        /// <summary>
        /// Mirrors the A-line handler. The gate reopens first, all error codes must be 0, and the
        /// TransactionID match marks the True write. B-line messages go to the log named
        /// DeviceSeviceServer.Name, while the A line logs to Name + "Call".
        /// </summary>
        private void OPCGroupPCHandShakeBCall_AsyncWriteComplete(int TransactionID, int NumItems, ref System.Array ClientHandles, ref System.Array Errors)
        {
            try
            {
                isBCallPCHandShake = true;
                if (Errors.Length > 0)
                {
                    int[] copy = new int[Errors.Length];
                    Array.Copy(Errors, copy, Errors.Length);
                    if (copy.Where(b => b != 0).Count() == 0)
                    {
                        if (TransactionID == DeviceServicePCHandShakeBCall.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC B叫料信号开始写入 True 成功");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name);
                            // Local mode again wins over remote mode, and the PLC request-off step
                            // runs in either case.
                            if (MachineParametersNotify.Loacl)
                            {
                                OnLocalCallB();
                            }
                            else if (MachineParametersNotify.Remote)
                            {
                                OnRemoteCallB();
                            }
                            GetBCallPLCRepuest();
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC B叫料信号开始写入 False 成功");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name);
                        }
                    }
                    else
                    {
                        // A failed write is retried with the same value, with no limit, as on the
                        // A line.
                        if (TransactionID == DeviceServicePCHandShakeBCall.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC B叫料信号开始写入 True 失败，重新写入");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name);
                            BCallPCHandShake(true);
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC B叫料信号开始写入 False 失败，重新写入");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name);
                            BCallPCHandShake(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        #endregion
        #region PLC B叫料交握包
        /// <summary>
        /// The PLC has raised both B-line call points. Unlike the A line, this writes no log before
        /// starting the True write.
        /// </summary>
        private void PLCRepuestHandshakeBCall_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                BCallPCHandShake(true);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        /// <summary>
        /// Does nothing when PLCRepuestHandshakeBCall is null; otherwise it asks the PLC to drop
        /// its B-line request.
        /// </summary>
        private void GetBCallPLCRepuest()
        {
            try
            {
                if (PLCRepuestHandshakeBCall != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取PLC B叫料讯号 Requst OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name);
                    PLCRepuestHandshakeBCall.GetRequestOFF();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        /// <summary>
        /// The PLC has dropped its B-line request, so the PC acknowledgement goes back to False.
        /// </summary>
        private void PLCRepuestHandshakeBCall_RequestActionComplete(object ActionEventArgs)
        {
            try
            {
                BCallPCHandShake(false);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }
        #endregion

        /// <summary>
        /// Builds the A and B discharge-complete handshakes on a worker thread. Both run in one
        /// try, so an exception while building A means B is never built.
        /// </summary>
        private void InitLoadDischargeComplete()
        {
            try
            {
                using (var Background = new BackgroundWorker())
                {
                    Background.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            #region A线
                            // A missing "ADischargeComplete" group gives null here, and that null
                            // is passed straight to the PCRequestHandshake constructor.
                            DeviceServiceADischargeComplete = this.DeviceSeviceServer.listGroups.Where(n => n.Name == "ADischargeComplete").FirstOrDefault();
                            PCRequestHandshakeADischargeComplete = new PCRequestHandshake(OPCServer, DeviceServiceADischargeComplete);
                            PCRequestHandshakeADischargeComplete.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(PCRequestHandshakeADischargeComplete_DeviceActionComplete);
                            #endregion
                            #region B线
                            DeviceServiceBDischargeComplete = this.DeviceSeviceServer.listGroups.Where(n => n.Name == "BDischargeComplete").FirstOrDefault();
                            PCRequestHandshakeBDischargeComplete = new PCRequestHandshake(OPCServer, DeviceServiceBDischargeComplete);
                            PCRequestHandshakeBDischargeComplete.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(PCRequestHandshakeBDischargeComplete_DeviceActionComplete);
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
                        }
                    };
                    Background.RunWorkerCompleted += delegate
                    {
                    };
                    Background.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }

        /// <summary>
        /// 排料完成。请求让位
        /// </summary>
        protected void ADischargeCompleteRun()
        {
            try
            {
                if( PCRequestHandshakeADischargeComplete !=null  )
                {
                    // Returns at once when the A discharge handshake has not been built yet.
                    // Otherwise DeviceAction runs on a separate Task so the caller is not blocked,
                    // and any exception from it is logged inside the task.
                    Task testTask = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行A线排料完成交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.B, DeviceSeviceServer.Name);
                            PCRequestHandshakeADischargeComplete.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
                        }
                    });
                    // The task is started and not awaited. Completion is reported only through
                    // PCRequestHandshakeADischargeComplete_DeviceActionComplete, which was
                    // attached during InitLoadDischargeComplete.
                    testTask.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.D);
            }
        }

    }
}
