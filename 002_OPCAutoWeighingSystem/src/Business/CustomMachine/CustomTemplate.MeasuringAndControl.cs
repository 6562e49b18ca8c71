/*
 * Connects a custom weighing template to OPC groups that carry measuring signals and PC control
 * bits (reset, pause, auto/manual, ready), and runs the write-then-confirm cycle for each bit.
 * Each InitLoad method runs on a background worker. It looks up its group by name in
 * DeviceSeviceServer.listGroups, wraps it in an OPCDeviceService.Group, subscribes any completion
 * handler, and calls InitLoad. The measuring-signal data-change handler copies incoming values
 * onto the PLC running bit and the host and deputy flag objects, matched by client handle. Each
 * write method shares a per-bit gate flag with its AsyncWriteComplete handler: the flag is cleared
 * when a write is queued and set again when the write completes. The handler then logs the result
 * and either moves on (system reset, metering stop, running state) or rewrites the bit after an
 * error.
 */
namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    using global::Common;
    using OPCDeviceService.Handshake;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    public partial class CustomTemplate : Control
    {
        /// <summary>
        /// Loads the "MeasuringSignals" group on a background worker so the OPC lookup and InitLoad
        /// do not run on the caller's thread; the data-change handler below reads this group's
        /// values.
        /// </summary>
        private void InitLoadOPCMeasuringFlag()
        {
            try
            {
                // The worker's DoWork lambda has its own try/catch because an exception thrown
                // there would not reach the outer catch, which only guards creating and starting
                // the worker.
                using (BackgroundWorker workerLoadMeasuringFlagOPCDevices = new BackgroundWorker())
                {
                    workerLoadMeasuringFlagOPCDevices.DoWork += (object send, DoWorkEventArgs args) => {
                        try
                        {
                            // FirstOrDefault takes the first group with this exact name; if there
                            // is none, DeviceServiceMeasuringFlag becomes null and that null is
                            // passed to the Group constructor.
                            this.DeviceServiceMeasuringFlag = (from n in DeviceSeviceServer.listGroups
                                                               where n.Name == "MeasuringSignals"
                                                               select n).FirstOrDefault<OPCDeviceService.Device.Group>();
                            // The group is bound to the shared OPCServer instance, which the other
                            // InitLoad methods in this class use as well.
                            this.OPCGroupMeasuringFlag = new OPCDeviceService.Group(this.OPCServer, this.DeviceServiceMeasuringFlag);
                            this.OPCGroupMeasuringFlag.InitLoad();
                        }
                        catch (Exception exception)
                        {
                            // Any failure in the lookup or load is only logged, so the measuring
                            // group stays unloaded and no retry is made.
                            Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
                        }
                    };
                    workerLoadMeasuringFlagOPCDevices.RunWorkerAsync();
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Handles a data-change batch for the measuring group. ClientHandles, ItemValues and
        /// Qualities are parallel arrays, and element i of each describes the same item. Values are
        /// applied only when the whole batch has good quality, and each handle selects which flag
        /// property receives the boolean.
        /// </summary>
        private void OPCGroupMeasuringFlag_DataChange(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps)
        {
            try
            {
                // An empty quality array means there is nothing to check, so the batch is ignored.
                if (Qualities.Length > 0)
                {
                    // The COM-style Array is copied into a typed int[] so it can be filtered with
                    // LINQ.
                    int[] qualities = new int[Qualities.Length];
                    Array.Copy(Qualities, qualities, Qualities.Length);
                    // The batch is accepted only when every quality equals 0xc0; one other value
                    // drops the whole batch. For example, qualities {0xc0, 0x00} apply nothing,
                    // not even the first item.
                    if (((from b in qualities
                          where b != 0xc0
                          select b).Count<int>() == 0) && (ClientHandles.Length > 0))
                    {
                        int[] handles;
                        bool[] values;
                        // An empty value array skips the batch. The handle array is allocated here
                        // at the same length as ClientHandles.
                        if ((ItemValues.Length > 0) && ((handles = new int[ClientHandles.Length]) != null))
                        {
                            Array.Copy(ClientHandles, handles, ClientHandles.Length);
                            if ((values = new bool[ItemValues.Length]) != null)
                            {
                                // Array.Copy into bool[] needs every element to be a bool; any
                                // other element type throws, and the outer catch logs it and drops
                                // the rest of the batch.
                                Array.Copy(ItemValues, values, ItemValues.Length);
                                int num = 0;
                                // Walks the handles by index and pairs handles[num] with
                                // values[num]. Handles not listed in the switch are ignored.
                                while (num < handles.Length)
                                {
                                    // Handle 1 maps to PLCMDRunning. Handles 2 to 13 map to host
                                    // flags NO_01 to NO_12. Handles 0x16 to 0x21 (22 to 33) and
                                    // 0x2a to 0x35 (42 to 53) both map to deputy flags NO_01 to
                                    // NO_12. For example, handle 0x18 at index 4 writes values[4]
                                    // to the deputy NO_03.
                                    switch (handles[num])
                                    {
                                        case 1:
                                            // This guard repeats in every case. When there are
                                            // fewer values than handles, the handles past the end
                                            // of the value array are skipped and no exception is
                                            // thrown.
                                            if (values.Length > num)
                                            {
                                                // DeviceValue on PLCMDRunning receives the running
                                                // bit directly from the batch.
                                                this.PLCMDRunning.DeviceValue = values[num];
                                            }
                                            break;

                                        case 2:
                                            if (values.Length > num)
                                            {
                                                // Host flags are numbered from handle 2: handle n
                                                // sets MeasuringFlag_NO_(n-1), so handle 2 sets
                                                // NO_01 and handle 13 sets NO_12.
                                                this.HostMeasuringFlagStateNotify.MeasuringFlag_NO_01 = values[num];
                                            }
                                            break;

                                        case 3:
                                            if (values.Length > num)
                                            {
                                                this.HostMeasuringFlagStateNotify.MeasuringFlag_NO_02 = values[num];
                                            }
                                            break;

                                        case 4:
                                            if (values.Length > num)
                                            {
                                                this.HostMeasuringFlagStateNotify.MeasuringFlag_NO_03 = values[num];
                                            }
                                            break;

                                        case 5:
                                            if (values.Length > num)
                                            {
                                                this.HostMeasuringFlagStateNotify.MeasuringFlag_NO_04 = values[num];
                                            }
                                            break;

                                        case 6:
                                            if (values.Length > num)
                                            {
                                                this.HostMeasuringFlagStateNotify.MeasuringFlag_NO_05 = values[num];
                                            }
                                            break;

                                        case 7:
                                            if (values.Length > num)
                                            {
                                                this.HostMeasuringFlagStateNotify.MeasuringFlag_NO_06 = values[num];
                                            }
                                            break;

                                        case 8:
                                            if (values.Length > num)
                                            {
                                                this.HostMeasuringFlagStateNotify.MeasuringFlag_NO_07 = values[num];
                                            }
                                            break;

                                        case 9:
                                            if (values.Length > num)
                                            {
                                                this.HostMeasuringFlagStateNotify.MeasuringFlag_NO_08 = values[num];
                                            }
                                            break;

                                        case 10:
                                            if (values.Length > num)
                                            {
                                                this.HostMeasuringFlagStateNotify.MeasuringFlag_NO_09 = values[num];
                                            }
                                            break;

                                        case 11:
                                            if (values.Length > num)
                                            {
                                                this.HostMeasuringFlagStateNotify.MeasuringFlag_NO_10 = values[num];
                                            }
                                            break;

                                        case 12:
                                            if (values.Length > num)
                                            {
                                                this.HostMeasuringFlagStateNotify.MeasuringFlag_NO_11 = values[num];
                                            }
                                            break;

                                        case 13:
                                            if (values.Length > num)
                                            {
                                                this.HostMeasuringFlagStateNotify.MeasuringFlag_NO_12 = values[num];
                                            }
                                            break;

                                        case 0x16:
                                            if (values.Length > num)
                                            {
                                                // Deputy flags in this range are numbered from 0x16:
                                                // handle 0x16 sets NO_01 and handle 0x21 sets NO_12.
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_01 = values[num];
                                            }
                                            break;

                                        case 0x17:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_02 = values[num];
                                            }
                                            break;

                                        case 0x18:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_03 = values[num];
                                            }
                                            break;

                                        case 0x19:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_04 = values[num];
                                            }
                                            break;

                                        case 0x1a:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_05 = values[num];
                                            }
                                            break;

                                        case 0x1b:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_06 = values[num];
                                            }
                                            break;

                                        case 0x1c:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_07 = values[num];
                                            }
                                            break;

                                        case 0x1d:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_08 = values[num];
                                            }
                                            break;

                                        case 30:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_09 = values[num];
                                            }
                                            break;

                                        case 0x1f:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_10 = values[num];
                                            }
                                            break;

                                        case 0x20:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_11 = values[num];
                                            }
                                            break;

                                        case 0x21:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_12 = values[num];
                                            }
                                            break;

                                        case 0x2a:
                                            if (values.Length > num)
                                            {
                                                // This second range sets the same deputy properties
                                                // as 0x16 to 0x21. If both handles for one flag
                                                // arrive in a batch, the later index wins: handles
                                                // {0x16, 0x2a} with values {true, false} leave NO_01
                                                // false.
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_01 = values[num];
                                            }
                                            break;

                                        case 0x2b:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_02 = values[num];
                                            }
                                            break;

                                        case 0x2c:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_03 = values[num];
                                            }
                                            break;

                                        case 0x2d:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_04 = values[num];
                                            }
                                            break;

                                        case 0x2e:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_05 = values[num];
                                            }
                                            break;

                                        case 0x2f:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_06 = values[num];
                                            }
                                            break;

                                        case 0x30:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_07 = values[num];
                                            }
                                            break;

                                        case 0x31:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_08 = values[num];
                                            }
                                            break;

                                        case 50:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_09 = values[num];
                                            }
                                            break;

                                        case 0x33:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_10 = values[num];
                                            }
                                            break;

                                        case 0x34:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_11 = values[num];
                                            }
                                            break;

                                        case 0x35:
                                            if (values.Length > num)
                                            {
                                                this.DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_12 = values[num];
                                            }
                                            break;
                                    }
                                    // The index advances whether or not the handle matched a case,
                                    // which keeps handles and values aligned.
                                    num++;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any cast or property-setter failure is logged, and flags set earlier in the same
                // batch keep their new values.
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Prepares the whole reset chain on a background worker and then sends the first reset
        /// write. It loads the "PCControlReset" write group and builds handshakes for "SystemReset"
        /// and "MeteringStop". The write-complete handler of the reset group calls those
        /// handshakes.
        /// </summary>
        private void InitLoadPCControlReset()
        {
            try
            {
                using (BackgroundWorker workerLoadPCControlResetOPCDevices = new BackgroundWorker())
                {
                    workerLoadPCControlResetOPCDevices.DoWork += (object send, DoWorkEventArgs args) => {
                        try
                        {
                            this.DeviceServicePCControlReset = (from n in DeviceSeviceServer.listGroups
                                                                where n.Name == "PCControlReset"
                                                                select n).FirstOrDefault<OPCDeviceService.Device.Group>();
                            this.OPCGroupPCControlReset = new OPCDeviceService.Group(this.OPCServer, this.DeviceServicePCControlReset);
                            // The completion handler is subscribed before InitLoad and before the
                            // first write, so the confirmation of the write at the end of this
                            // block cannot arrive unobserved.
                            this.OPCGroupPCControlReset.AsyncWriteComplete += new OPCDeviceService.Group.AsyncWriteCompleteEventHandler(this.OPCGroupPCControlReset_AsyncWriteComplete);
                            this.OPCGroupPCControlReset.InitLoad();
                            // Both handshakes are created before PCControlReset(true) runs. The
                            // completion handler calls SystemReset or MeteringStop, and those skip
                            // their work while the handshake fields are still null.
                            this.DeviceServiceSystemReset = (from n in DeviceSeviceServer.listGroups
                                                             where n.Name == "SystemReset"
                                                             select n).FirstOrDefault<OPCDeviceService.Device.Group>();
                            this.PCRequestHandshakeSystemReset = new PCRequestHandshake(this.OPCServer, this.DeviceServiceSystemReset);
                            // When the PLC finishes the system-reset handshake,
                            // PCRequestHandshakeSystemReset_DeviceActionComplete runs. That
                            // handler refreshes work-order reset state and raises OnSystemReset.
                            this.PCRequestHandshakeSystemReset.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(this.PCRequestHandshakeSystemReset_DeviceActionComplete);
                            this.DeviceServiceMeteringStop = (from n in DeviceSeviceServer.listGroups
                                                              where n.Name == "MeteringStop"
                                                              select n).FirstOrDefault<OPCDeviceService.Device.Group>();
                            this.PCRequestHandshakeMeteringStop = new PCRequestHandshake(this.OPCServer, this.DeviceServiceMeteringStop);
                            // Completion of the metering-stop handshake only raises OnSystemReset.
                            this.PCRequestHandshakeMeteringStop.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(this.PCRequestHandshakeMeteringStop_DeviceActionComplete);
                            // Sends the first reset pulse with true. On success the chain
                            // continues to SystemReset.
                            this.PCControlReset(true);
                        }
                        catch (Exception exception)
                        {
                            Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
                        }
                    };
                    // The worker returns at once. Callers must not assume the groups or handshakes
                    // exist when this method returns.
                    workerLoadPCControlResetOPCDevices.RunWorkerAsync();
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Clears all local queues, work orders and the current process config, then writes value
        /// to the "PCControlReset" item if no earlier reset write is still waiting for
        /// confirmation. The write is asynchronous: its outcome arrives in
        /// OPCGroupPCControlReset_AsyncWriteComplete, which also reopens the gate.
        /// </summary>
        public void PCControlReset(bool value)
        {
            Task task;
            try
            {
                // The clearing runs on every call, including calls blocked by the gate and retries
                // from the completion handler, so each reset attempt empties the queues again.
                this.CallSelectQueue.Clear();
                this.FeedingSelectQueue.Clear();
                this.RubberFeedingQueue.Clear();
                this.listWorkOrders.Clear();
                // CurrentProcessConfig is disposed each time, so anything that reads it after a
                // reset needs a new config assigned first.
                this.MixerRealTimeValueNotify.CurrentProcessConfig.Dispose();
                // isPCControlReset is the gate: true means no reset write is outstanding. While a
                // write is pending, a call only logs a reset-in-progress message and writes
                // nothing.
                if (!this.isPCControlReset)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("复归过程中........");
                    Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                }
                else
                {
                    // The write runs on a thread-pool task, so this method returns before the OPC
                    // write is even queued.
                    task = new Task(delegate {
                        try
                        {
                            // The gate is closed at the start of the task, before the write.
                            // Another call that arrives during the write is then turned away.
                            this.isPCControlReset = false;
                            this.arrLog = new ArrayList();
                            // The log line states whether this is the true (rising) or false
                            // (falling) reset signal.
                            this.arrLog.Add(value ? "单称上升信号复归" : "单称下降信号复归");
                            Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                            // The last value written is kept in PCControlResetValue. A new value
                            // uses InitAsyncSet. Writing the same value again uses
                            // InitAsyncSetReverse instead. For example, with false stored,
                            // PCControlReset(true) calls InitAsyncSet, and a second
                            // PCControlReset(true) calls InitAsyncSetReverse.
                            if (this.PCControlResetValue != value)
                            {
                                this.OPCGroupPCControlReset.InitAsyncSet((OPCDeviceService.Data item) => item.Name == "PCControlReset", value);
                                this.PCControlResetValue = value;
                            }
                            else
                            {
                                this.OPCGroupPCControlReset.InitAsyncSetReverse((OPCDeviceService.Data item) => item.Name == "PCControlReset", value);
                                this.PCControlResetValue = value;
                            }
                        }
                        catch (Exception exception)
                        {
                            // If the write throws, the gate is reopened because no completion
                            // event will come to reopen it. Without this, every later reset call
                            // would only log in-progress.
                            this.isPCControlReset = true;
                            Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
                        }
                    });
                    task.Start();
                }
            }
            catch (Exception exception)
            {
                // The outer catch also reopens the gate, so a failure in the clearing steps does
                // not block later resets.
                this.isPCControlReset = true;
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Receives the confirmation of a reset write. If every item succeeded, it starts the next
        /// step of the chain. If any item failed, it writes the reset bit again. The TransactionID
        /// decides which of the two writes this completion belongs to.
        /// </summary>
        private void OPCGroupPCControlReset_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // The gate is reopened before the outcome is checked, so the retry calls further
                // down pass the gate in PCControlReset.
                this.isPCControlReset = true;
                // An empty error array reopens the gate and does nothing else: no log, no next
                // step and no retry.
                if (Errors.Length > 0)
                {
                    int[] errors = new int[Errors.Length];
                    Array.Copy(Errors, errors, Errors.Length);
                    // Success requires every per-item error code to be zero. A single non-zero
                    // code sends the whole write to the retry branch.
                    if ((from b in errors
                         where b != 0
                         select b).Count<int>() == 0)
                    {
                        // The next step runs only when the server reported at least one client
                        // handle.
                        if (ClientHandles.Length > 0)
                        {
                            int[] handles = new int[ClientHandles.Length];
                            Array.Copy(ClientHandles, handles, ClientHandles.Length);
                            this.arrLog = new ArrayList();
                            this.arrLog.Add("PC复归初始化所有点位 成功");
                            Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                            // A TransactionID equal to the group's own ID is treated as the true
                            // write (the retry branch rewrites true in this case) and leads to
                            // SystemReset. Any other ID is treated as the false write and leads to
                            // MeteringStop.
                            if (TransactionID == this.DeviceServicePCControlReset.TransactionID)
                            {
                                this.arrLog = new ArrayList();
                                this.arrLog.Add("启动系统复归");
                                Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                                this.SystemReset();
                            }
                            else
                            {
                                this.arrLog = new ArrayList();
                                this.arrLog.Add("启动计量停止");
                                Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                                this.MeteringStop();
                            }
                        }
                    }
                    else
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add("PC复归初始化所有点位 失败,重新启动复归信号");
                        Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                        // The failed write is sent again with the same mapping, true for a
                        // matching ID and false otherwise. PCControlReset clears the queues again
                        // before it writes.
                        if (TransactionID == this.DeviceServicePCControlReset.TransactionID)
                        {
                            this.PCControlReset(true);
                        }
                        else
                        {
                            this.PCControlReset(false);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions from the next step or the retry are logged here, and the gate stays
                // open because it was reset at the top.
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Starts the PLC system-reset handshake on a background task. When the handshake is null
        /// this does nothing, which happens if the reset group initialisation has not reached it
        /// yet. Completion is reported through PCRequestHandshakeSystemReset_DeviceActionComplete.
        /// </summary>
        private void SystemReset()
        {
            Task task;
            try
            {
                if (this.PCRequestHandshakeSystemReset != null)
                {
                    task = new Task(delegate {
                        try
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add("PC 启动复归");
                            Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                            // DeviceAction runs inside the task. A failure here is logged, and the
                            // completion event does not run from this call.
                            this.PCRequestHandshakeSystemReset.DeviceAction();
                        }
                        catch (Exception exception)
                        {
                            Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
                        }
                    });
                    task.Start();
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Runs when the system-reset handshake completes. It updates the work-order reset state
        /// first and then raises OnSystemReset, so subscribers see the updated work orders.
        /// </summary>
        protected void PCRequestHandshakeSystemReset_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("PC 复归完成 Complete");
                Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                this.UpdateWorkOrderResetState();
                this.OnSystemReset();
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Does the same steps as the system-reset completion handler: logs completion, updates
        /// work-order reset state, then raises OnSystemReset.
        /// </summary>
        private void PCRequestHandshakeSyncSystemReset_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("PC 复归完成 Complete");
                Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                this.UpdateWorkOrderResetState();
                this.OnSystemReset();
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Starts the metering-stop handshake on a background task, following the same pattern as
        /// SystemReset. It is reached when the reset write completes with a TransactionID that does
        /// not match the group's own ID.
        /// </summary>
        private void MeteringStop()
        {
            Task task;
            try
            {
                if (this.PCRequestHandshakeMeteringStop != null)
                {
                    task = new Task(delegate {
                        try
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add("PC 交握停止交握开始");
                            Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                            this.PCRequestHandshakeMeteringStop.DeviceAction();
                        }
                        catch (Exception exception)
                        {
                            Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
                        }
                    });
                    task.Start();
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Runs when the metering-stop handshake completes. It raises OnSystemReset without
        /// updating work-order reset state.
        /// </summary>
        protected void PCRequestHandshakeMeteringStop_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("PC 交握停止交握 Complete");
                Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                this.OnSystemReset();
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Loads the "PCControlPause" write group on a background worker and subscribes
        /// OPCGroupPause_AsyncWriteComplete before InitLoad, so Pause writes can be confirmed.
        /// </summary>
        private void InitLoadPause()
        {
            try
            {
                using (BackgroundWorker workerLoadPauseOPCDevices = new BackgroundWorker())
                {
                    workerLoadPauseOPCDevices.DoWork += (object send, DoWorkEventArgs args) => {
                        try
                        {
                            // If no group with this name exists, DeviceServicePause is null, and
                            // the TransactionID comparisons in the pause completion handler would
                            // then throw.
                            this.DeviceServicePause = (from n in DeviceSeviceServer.listGroups
                                                       where n.Name == "PCControlPause"
                                                       select n).FirstOrDefault<OPCDeviceService.Device.Group>();
                            this.OPCGroupPause = new OPCDeviceService.Group(this.OPCServer, this.DeviceServicePause);
                            this.OPCGroupPause.AsyncWriteComplete += new OPCDeviceService.Group.AsyncWriteCompleteEventHandler(this.OPCGroupPause_AsyncWriteComplete);
                            this.OPCGroupPause.InitLoad();
                        }
                        catch (Exception exception)
                        {
                            Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
                        }
                    };
                    workerLoadPauseOPCDevices.RunWorkerAsync();
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Writes value to the "PCControlPause" item when no pause write is outstanding. The
        /// running state changes only after the write is confirmed, in
        /// OPCGroupPause_AsyncWriteComplete.
        /// </summary>
        public void Pause(bool value)
        {
            Task task;
            try
            {
                // isPause is the gate for pause writes. While a write is pending, a call only logs
                // a message and the requested value is dropped rather than queued.
                if (!this.isPause)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("暂停值写入过程中........");
                    Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                }
                else
                {
                    task = new Task(delegate {
                        try
                        {
                            // The gate is closed inside the task, before the write is issued.
                            this.isPause = false;
                            // The last written value is held in PauseValue. A changed value goes
                            // through InitAsyncSet, and a repeated value goes through
                            // InitAsyncSetReverse.
                            if (this.PauseValue != value)
                            {
                                this.OPCGroupPause.InitAsyncSet((OPCDeviceService.Data item) => item.Name == "PCControlPause", value);
                                this.PauseValue = value;
                            }
                            else
                            {
                                this.OPCGroupPause.InitAsyncSetReverse((OPCDeviceService.Data item) => item.Name == "PCControlPause", value);
                                this.PauseValue = value;
                            }
                        }
                        catch (Exception exception)
                        {
                            // A failed write attempt reopens the gate, because no completion
                            // callback will arrive to do it. The outer catch below does not reopen
                            // the gate.
                            this.isPause = true;
                            Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
                        }
                    });
                    task.Start();
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Confirms a pause write. On success it sets MState: Pause when the TransactionID matches
        /// the group's own ID and RUNNING otherwise. On any item error it writes the same direction
        /// again.
        /// </summary>
        private void OPCGroupPause_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // Reopened first, so the Pause retries below are not blocked by the gate.
                this.isPause = true;
                // With an empty error array the gate is reopened and MState stays as it was.
                if (Errors.Length > 0)
                {
                    int[] errors = new int[Errors.Length];
                    Array.Copy(Errors, errors, Errors.Length);
                    if ((from b in errors
                         where b != 0
                         select b).Count<int>() == 0)
                    {
                        // A matching TransactionID is taken as the true write, giving the Pause
                        // state. Any other ID is taken as the false write, which returns the
                        // machine to RUNNING.
                        if (TransactionID == this.DeviceServicePause.TransactionID)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add("PC 暂停 True 成功");
                            Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                            this.MState = Business.Common.SystemManage.SystemEnum.RunningState.Pause;
                        }
                        else
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add("PC 暂停 False 成功");
                            Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                            this.MState = Business.Common.SystemManage.SystemEnum.RunningState.RUNNING;
                        }
                    }
                    else
                    {
                        // The retry keeps the same mapping. A failed true write calls Pause(true)
                        // again, and this repeats for as long as the write keeps failing.
                        if (TransactionID == this.DeviceServicePause.TransactionID)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add("PC 暂停 True 失败,重新写入");
                            Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                            this.Pause(true);
                        }
                        else
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add("PC 暂停 False 失败,重新写入");
                            Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                            this.Pause(false);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Loads the "PCControlAuto_Manual" write group on a background worker and subscribes its
        /// completion handler before InitLoad.
        /// </summary>
        private void InitLoadAuto_Maual()
        {
            try
            {
                using (BackgroundWorker workerLoadOPCDevices = new BackgroundWorker())
                {
                    workerLoadOPCDevices.DoWork += (object send, DoWorkEventArgs args) => {
                        try
                        {
                            this.DeviceServiceAuto_Manual = (from n in DeviceSeviceServer.listGroups
                                                             where n.Name == "PCControlAuto_Manual"
                                                             select n).FirstOrDefault<OPCDeviceService.Device.Group>();
                            this.OPCGroupAuto_Manual = new OPCDeviceService.Group(this.OPCServer, this.DeviceServiceAuto_Manual);
                            this.OPCGroupAuto_Manual.AsyncWriteComplete += new OPCDeviceService.Group.AsyncWriteCompleteEventHandler(this.OPCGroupAuto_Manual_AsyncWriteComplete);
                            this.OPCGroupAuto_Manual.InitLoad();
                        }
                        catch (Exception exception)
                        {
                            Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
                        }
                    };
                    workerLoadOPCDevices.RunWorkerAsync();
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Writes the auto/manual bit, using the same gate-and-task pattern as Pause with the
        /// isAuto_Manual gate and the Auto_ManualValue memory. The outcome is handled in
        /// OPCGroupAuto_Manual_AsyncWriteComplete.
        /// </summary>
        private void Auto_Maunal(bool value)
        {
            Task task;
            try
            {
                // While an auto/manual write is outstanding, the new value is dropped and only a
                // message is logged.
                if (!this.isAuto_Manual)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("自动信号写入过程中........");
                    Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                }
                else
                {
                    task = new Task(delegate {
                        try
                        {
                            this.isAuto_Manual = false;
                            // A value different from the one last written uses InitAsyncSet. The
                            // same value uses InitAsyncSetReverse. Both branches then store the
                            // value.
                            if (this.Auto_ManualValue != value)
                            {
                                this.OPCGroupAuto_Manual.InitAsyncSet((OPCDeviceService.Data item) => item.Name == "PCControlAuto_Manual", value);
                                this.Auto_ManualValue = value;
                            }
                            else
                            {
                                this.OPCGroupAuto_Manual.InitAsyncSetReverse((OPCDeviceService.Data item) => item.Name == "PCControlAuto_Manual", value);
                                this.Auto_ManualValue = value;
                            }
                        }
                        catch (Exception exception)
                        {
                            // Reopening the gate on a failed attempt lets later calls write again.
                            this.isAuto_Manual = true;
                            Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
                        }
                    });
                    task.Start();
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Confirms an auto/manual write. On success it only logs; no state field changes here. On
        /// any item error it writes again with the value derived from the TransactionID.
        /// </summary>
        private void OPCGroupAuto_Manual_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // The gate opens before the retry decision, so the Auto_Maunal call below can pass
                // it.
                this.isAuto_Manual = true;
                if (Errors.Length > 0)
                {
                    int[] errors = new int[Errors.Length];
                    Array.Copy(Errors, errors, Errors.Length);
                    if ((from b in errors
                         where b != 0
                         select b).Count<int>() == 0)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add("PC手自动切换 成功");
                        Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                    }
                    else
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add("PC手自动切换 失败,重写写入");
                        Log.GetIns().WriteReadmeLog(this.arrLog, Log.LogType.READMETXT, DeviceSeviceServer.Name);
                        // The retry value is the result of the comparison itself: true when the
                        // TransactionID matches the group's ID, false otherwise.
                        this.Auto_Maunal(TransactionID == this.DeviceServiceAuto_Manual.TransactionID);
                    }
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Loads the "PCReady" write group on a background worker and subscribes
        /// OPCGroupPCReady_AsyncWriteComplete before InitLoad, following the same lookup-by-name
        /// pattern as the other control groups.
        /// </summary>
        private void InitLoadPCReady()
        {
            try
            {
                using (BackgroundWorker workerLoadOPCDevices = new BackgroundWorker())
                {
                    workerLoadOPCDevices.DoWork += (object send, DoWorkEventArgs args) => {
                        try
                        {
                            // The first group named "PCReady" is used. If none exists, null is
                            // passed to the Group constructor and any exception is logged inside
                            // the worker.
                            this.DeviceServicePCReady = (from n in DeviceSeviceServer.listGroups
                                                         where n.Name == "PCReady"
                                                         select n).FirstOrDefault<OPCDeviceService.Device.Group>();
                            this.OPCGroupPCReady = new OPCDeviceService.Group(this.OPCServer, this.DeviceServicePCReady);
                            this.OPCGroupPCReady.AsyncWriteComplete += new OPCDeviceService.Group.AsyncWriteCompleteEventHandler(this.OPCGroupPCReady_AsyncWriteComplete);
                            this.OPCGroupPCReady.InitLoad();
                        }
                        catch (Exception exception)
                        {
                            Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
                        }
                    };
                    workerLoadOPCDevices.RunWorkerAsync();
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.ERROR);
            }
        }
    }
}
