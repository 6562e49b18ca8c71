/*
 * Links an OPC server to this mixer control. Two background workers build two OPC groups: one for
 * indicator lights and one for real-time PLC control points. Their callbacks become property
 * updates on this control and its scales. Light writes go through LightsSignal, which picks a
 * prebuilt ON or OFF object for one of eight lights; the write-complete callback then sends the
 * next entry from dicLightNum, or rebuilds a failed request from its transaction ID and sends it
 * again. Incoming data-change batches are applied only when every item has OPC good quality (192),
 * and each client handle updates one flag.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.ComponentModel;
using Common;
using OPCDeviceService;
using OPC.AutoWeighingSystem.Business.Common;
using OPC.AutoWeighingSystem.Business.DeviceManage;
using OPC.AutoWeighingSystem.Business.DataManage;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;



namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplate : Control
    {

          #region PLC 通知 （A线 B线 ）排料完毕
        /// <summary> PC 执行(A/B 线) 排料完成交握方法</summary>
        private void PCRequestHandshakeADischargeComplete_DeviceActionComplete(object ActionEventArgs)
        {
            // Any exception from logging or from the raised completion is logged here and not
            // rethrown, so whatever invoked this handler never sees it.
            try
            {
                // arrLog is a field shared by every method in this part of the class; each log
                // write replaces it with a new list holding one message instead of adding to the
                // previous list.
                arrLog = new ArrayList();
                arrLog.Add("PC 执行A线排料完成交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug, DeviceSeviceServer.Name);

                // Raised after the Complete log entry, so the log shows completion before anything
                // OnADischargeComplete sets off.
                OnADischargeComplete();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>B线 排料完成交握方法</summary>
        protected void BDischargeCompleteRun()
        {
            try
            {
                // When the handshake object is null the method does nothing at all, not even a log
                // entry.
                if (PCRequestHandshakeBDischargeComplete != null)
                {
                    // The caller gets no result and returns as soon as the task is started; the
                    // Start log entry and the DeviceAction call happen later on a thread-pool
                    // thread.
                    Task task = new Task(() =>
                    {
                        // This inner catch is the only one that sees errors from DeviceAction,
                        // because the outer try has already exited by the time the task body runs.
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行B线排料完成交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug, DeviceSeviceServer.Name);

                            // Completion is not reported here; this method only starts the action
                            // and ends when the task body returns.
                            PCRequestHandshakeBDischargeComplete.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                        }

                    });
                    // Start schedules the task on the default scheduler, and the surrounding try
                    // covers only creating and scheduling it.
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary> PC 执行B线 排料完成交握方法</summary>
        private void PCRequestHandshakeBDischargeComplete_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行B线排料完成交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug, DeviceSeviceServer.Name);

                // Raised after the B-line completion log entry, the same order as the A-line
                // handler above.
                OnBDischargeComplete();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion

        #region 灯号设置

        /// <summary>
        /// Builds the light-signal OPC group and sixteen LightsSignal objects away from the calling
        /// thread. The method returns as soon as the worker is started, so the fields it sets stay
        /// null until DoWork has run to the end.
        /// </summary>
        private void InitLoadLightsSignal()
        {
            try
            {
                // The using block disposes the worker right after RunWorkerAsync returns;
                // disposing a BackgroundWorker does not stop the DoWork delegate that is already
                // queued.
                using (BackgroundWorker work = new BackgroundWorker())
                {
                    work.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Takes the first group named PCLightsSignal. FirstOrDefault yields
                            // null when no group has that name, and that null is what the Group
                            // and every LightsSignal below receive.
                            DeviceServiceLightsSignal = DeviceSeviceServer.listGroups.Where(n => n.Name == "PCLightsSignal").FirstOrDefault();
                            OPCGroupLightsSignal = new Group(OPCServer, DeviceServiceLightsSignal);
                            // Both handlers are attached before InitLoad, so callbacks raised once
                            // the group is loaded already reach them.
                            OPCGroupLightsSignal.AsyncWriteComplete += OPCGroupLightsSignal_AsyncWriteComplete;
                            OPCGroupLightsSignal.DataChange += OPCGroupLightsSignal_DataChange;
                            OPCGroupLightsSignal.InitLoad();

                            // Each of the eight lights gets two objects built from the same server
                            // and group, one with true for ON and one with false for OFF.
                            // LightsSignal later picks one of the two instead of passing the value
                            // when it writes.
                            LSACalledMaterialON = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.ACalledMaterial, true);
                            LSAMeasurementlON = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.AMeasurement, true);
                            LSADischargeReadyON = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.ADischargeReady, true);
                            LSADischargeON = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.ADischarge, true);

                            LSACalledMaterialOFF = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.ACalledMaterial, false);
                            LSAMeasurementlOFF = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.AMeasurement, false);
                            LSADischargeReadyOFF = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.ADischargeReady, false);
                            LSADischargeOFF = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.ADischarge, false);

                            LSBCalledMaterialON = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.BCalledMaterial, true);
                            LSBMeasurementlON = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.BMeasurement, true);
                            LSBDischargeReadyON = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.BDischargeReady, true);
                            LSBDischargeON = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.BDischarge, true);

                            LSBCalledMaterialOFF = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.BCalledMaterial, false);
                            LSBMeasurementlOFF = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.BMeasurement, false);
                            LSBDischargeReadyOFF = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.BDischargeReady, false);
                            LSBDischargeOFF = new CustomScale.LightsSignal(OPCServer, DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum.BDischarge, false);
                            //初始化灯号
                            LSACalledMaterialON.InitLoadLightsSignal();
                            LSAMeasurementlON.InitLoadLightsSignal();
                            LSADischargeON.InitLoadLightsSignal();
                            LSADischargeReadyON.InitLoadLightsSignal();

                            LSACalledMaterialOFF.InitLoadLightsSignal();
                            LSAMeasurementlOFF.InitLoadLightsSignal();
                            LSADischargeOFF.InitLoadLightsSignal();
                            LSADischargeReadyOFF.InitLoadLightsSignal();

                            LSBCalledMaterialON.InitLoadLightsSignal();
                            LSBMeasurementlON.InitLoadLightsSignal();
                            LSBDischargeON.InitLoadLightsSignal();
                            LSBDischargeReadyON.InitLoadLightsSignal();

                            LSBCalledMaterialOFF.InitLoadLightsSignal();
                            LSBMeasurementlOFF.InitLoadLightsSignal();
                            LSBDischargeOFF.InitLoadLightsSignal();
                            LSBDischargeReadyOFF.InitLoadLightsSignal();
                        }
                        catch (Exception ex)
                        {
                            // A failure at any step ends DoWork there, so every object after the
                            // failing line stays unset; the error is only logged.
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                        }
                    };

                    // The completion handler is empty, so nothing tells the caller that the lights
                    // are ready.
                    work.RunWorkerCompleted += (send, args) =>
                    {

                    };
                    // RunWorkerAsync queues DoWork on a thread-pool thread and returns, so the
                    // caller carries on while the group and lights are still being built.
                    work.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>灯号信号指令</summary>
        /// <param name="lightEnum"></param>
        /// <param name="value"></param>
        public void LightsSignal(SystemEnum.LightsSignalEnum lightEnum, bool value)
        {
            try
            {
                // This logs every request, including one for a value that matches no case below.
                arrLog = new ArrayList();
                arrLog.Add(string.Format("PC 写入灯号值{0},{1}", lightEnum, value));
                // The log target joins the server and group names. If InitLoadLightsSignal has not
                // yet set DeviceServiceLightsSignal, this line throws, and the catch below logs it
                // before any light is written.
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug, DeviceSeviceServer.Name + DeviceServiceLightsSignal.Name);
                // Each enum value selects the ON or OFF object for its light; for example
                // (BDischargeReady, false) calls LSBDischargeReadyOFF.LightsSignalWrite(). A value
                // matching none of the eight cases writes nothing, and only the log entry above
                // records the call.
                switch (lightEnum)
                {
                    case SystemEnum.LightsSignalEnum.ACalledMaterial:
                        // A light object still null because initialisation has not finished throws
                        // here; the catch below logs it, and the light is not written.
                        if (value) { LSACalledMaterialON.LightsSignalWrite(); }
                        else { LSACalledMaterialOFF.LightsSignalWrite(); }
                        break;
                    case SystemEnum.LightsSignalEnum.BCalledMaterial:
                        if (value) { LSBCalledMaterialON.LightsSignalWrite(); }
                        else { LSBCalledMaterialOFF.LightsSignalWrite(); }
                        break;
                    case SystemEnum.LightsSignalEnum.AMeasurement:
                        if (value) { LSAMeasurementlON.LightsSignalWrite(); }
                        else { LSAMeasurementlOFF.LightsSignalWrite(); }
                        break;
                    case SystemEnum.LightsSignalEnum.BMeasurement:
                        if (value) { LSBMeasurementlON.LightsSignalWrite(); }
                        else { LSBMeasurementlOFF.LightsSignalWrite(); }
                        break;
                    case SystemEnum.LightsSignalEnum.ADischargeReady:
                        if (value) { LSADischargeReadyON.LightsSignalWrite(); }
                        else { LSADischargeReadyOFF.LightsSignalWrite(); }
                        break;
                    case SystemEnum.LightsSignalEnum.BDischargeReady:
                        if (value) { LSBDischargeReadyON.LightsSignalWrite(); }
                        else { LSBDischargeReadyOFF.LightsSignalWrite(); }
                        break;
                    case SystemEnum.LightsSignalEnum.ADischarge:
                        if (value) { LSADischargeON.LightsSignalWrite(); }
                        else { LSADischargeOFF.LightsSignalWrite(); }
                        break;
                    case SystemEnum.LightsSignalEnum.BDischarge:
                        if (value) { LSBDischargeON.LightsSignalWrite(); }
                        else { LSBDischargeOFF.LightsSignalWrite(); }
                        break;
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>异步写入灯号信号指令</summary>
        /// <param name="lightEnum"></param>
        /// <param name="value"></param>
        private void LightsSignalWrite(SystemEnum.LightsSignalEnum lightEnum, bool value)
        {
            // Runs LightsSignal on a thread-pool task and returns at once. Two quick calls start
            // two tasks that may run in either order. LightsSignal catches its own errors, so
            // those do not fault the task.
            try
            {
                Task task = new Task(() =>
                {
                    LightsSignal(lightEnum, value);
                });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>写入灯号异步回调</summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="Errors"></param>
        void OPCGroupLightsSignal_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // Set before any error check, so it becomes true on every write completion,
                // whether failed or successful, and even when Errors is empty.
                isLightsSignal = true;
                // An empty Errors array skips both the success branch and the retry branch.
                if (Errors.Length > 0)
                {
                    // Errors arrives as an untyped Array and is copied into int[] for LINQ;
                    // Array.Copy throws if an element cannot be stored as int, and the outer catch
                    // logs that.
                    int[] arrayErrors = new int[Errors.Length];
                    Array.Copy(Errors, arrayErrors, Errors.Length);
                    // Success means every per-item error code is zero; a single non-zero code
                    // sends the whole write to the retry branch.
                    if (arrayErrors.Where(b => b != 0).Count() == 0)
                    {

                        arrLog = new ArrayList();
                        arrLog.Add("PC 写入灯号值成功");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug, DeviceSeviceServer.Name + DeviceServiceLightsSignal.Name);

                        // dicLightNum holds light writes still to be sent, keyed by a number.
                        // After each successful write the next one is started from here, so this
                        // callback is what chains queued writes one after another.
                        if (dicLightNum.Count > 0)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("存在需要写入的灯号");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug, DeviceSeviceServer.Name + DeviceServiceLightsSignal.Name);
                            // FirstOrDefault takes the first entry in the dictionary's enumeration
                            // order; keys are not compared with each other. The Count check above
                            // rules out the default pair.
                            int minTransactionID = dicLightNum.FirstOrDefault().Key;
                            // Keys up to 10 are sent as ON and keys above 10 as OFF: a key of 4
                            // writes its light ON, and a key of 14 writes it OFF. The call runs
                            // synchronously on this callback's thread.
                            LightsSignal(dicLightNum[minTransactionID], minTransactionID > 10 ? false : true);
                        }
                    }
                    else
                    {
                        // Any non-zero error code leads here, and the failed light is written
                        // again straight away with no limit or delay applied in this method.
                        arrLog = new ArrayList();
                        arrLog.Add("PC 写入灯号值失败,重新写入");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Debug, DeviceSeviceServer.Name + DeviceServiceLightsSignal.Name);

                        try
                        {
                            // The failed request is rebuilt from the offset of TransactionID above
                            // the group's base TransactionID. Offsets above 10 mean OFF, with enum
                            // value offset minus 10; offsets up to 10 mean ON, with enum value
                            // equal to the offset. With a base of 100, ID 113 resends
                            // (LightsSignalEnum)3 as OFF, ID 105 resends (LightsSignalEnum)5 as
                            // ON, and ID 110 has offset 10, so (LightsSignalEnum)10 is sent ON.
                            if (TransactionID - 10 > DeviceServiceLightsSignal.TransactionID)
                            {
                                // The cast does not check the enum range; a value outside the
                                // eight cases is logged by LightsSignal and writes nothing.
                                LightsSignal((SystemEnum.LightsSignalEnum)(TransactionID - 10 - DeviceServiceLightsSignal.TransactionID), false);
                            }
                            else
                            {
                                LightsSignal((SystemEnum.LightsSignalEnum)(TransactionID - DeviceServiceLightsSignal.TransactionID), true);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>读取灯号信号变化</summary>
        void OPCGroupLightsSignal_DataChange(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps)
        {
            // Runs for each change batch the light group reports and only mirrors PLC light states
            // into LightsNotify; it never writes back to the PLC.
            try
            {
                // A batch with no quality entries is ignored completely.
                if (Qualities.Length > 0)
                {
                    int[] arrayQualities = new int[Qualities.Length];
                    Array.Copy(Qualities, arrayQualities, Qualities.Length);
                    // 192 is the OPC DA good-quality code. One item with any other quality drops
                    // the whole batch, including its good items.
                    if (arrayQualities.Where(b => b != 192).Count() == 0)
                    {
                        if (ClientHandles.Length > 0 && ItemValues.Length > 0)
                        {
                            // ClientHandles and ItemValues are parallel arrays: position i in one
                            // belongs to position i in the other.
                            int[] arrayClientHandles = new int[ClientHandles.Length];
                            Array.Copy(ClientHandles, arrayClientHandles, ClientHandles.Length);

                            // Copying into bool[] unboxes each value and throws if one is not a
                            // boolean; the outer catch logs that, and the batch is not applied.
                            bool[] arrayItemValues = new bool[ItemValues.Length];
                            Array.Copy(ItemValues, arrayItemValues, ItemValues.Length);

                            for (int i = 0; i < arrayClientHandles.Length; i++)
                            {
                                // Handles 1 to 8 each set one LightsNotify flag. For example,
                                // handles [3, 8] with values [true, false] set AMetering true and
                                // BDischarge false. Any other handle is skipped.
                                switch (arrayClientHandles[i])
                                {
                                    case 1: //A/B 灯号信号 - A灯号＂呼叫＂
                                        // The length guard skips a handle whose value is missing
                                        // when ItemValues is shorter than ClientHandles.
                                        if (arrayItemValues.Length > i)
                                        {
                                            LightsNotify.ACall = arrayItemValues[i];
                                        }
                                        break;
                                    case 2://A/B 灯号信号 - B灯号＂呼叫＂
                                        if (arrayItemValues.Length > i)
                                        {
                                            LightsNotify.BCall = arrayItemValues[i];
                                        }
                                        break;
                                    case 3://A/B 灯号信号 - A灯号＂配料＂
                                        if (arrayItemValues.Length > i)
                                        {
                                            LightsNotify.AMetering = arrayItemValues[i];
                                        }
                                        break;
                                    case 4://A/B 灯号信号 - B灯号＂配料＂
                                        if (arrayItemValues.Length > i)
                                        {
                                            LightsNotify.BMetering = arrayItemValues[i];
                                        }
                                        break;
                                    case 5://A/B 灯号信号 - A灯号＂排料准备＂
                                        if (arrayItemValues.Length > i)
                                        {
                                            LightsNotify.ADischargeReady = arrayItemValues[i];
                                        }
                                        break;
                                    case 6://A/B 灯号信号 - B灯号＂排料准备＂
                                        if (arrayItemValues.Length > i)
                                        {
                                            LightsNotify.BDischargeReady = arrayItemValues[i];
                                        }
                                        break;
                                    case 7://A/B 灯号信号 - A灯号＂排料＂
                                        if (arrayItemValues.Length > i)
                                        {
                                            LightsNotify.ADischarge = arrayItemValues[i];
                                        }
                                        break;
                                    case 8://A/B 灯号信号 - B灯号＂排料＂
                                        if (arrayItemValues.Length > i)
                                        {
                                            LightsNotify.BDischarge = arrayItemValues[i];
                                        }
                                        break;
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        #endregion

        #region PLC 控制点
        /// <summary>
        /// Creates the real-time PLC control-point group on a background worker. Like
        /// InitLoadLightsSignal, it returns before the group exists and signals nothing when
        /// loading ends.
        /// </summary>
        private void InitLoadPLCControlPoint()
        {
            try
            {
                using (BackgroundWorker work = new BackgroundWorker())
                {
                    work.DoWork += (send, args) =>
                    {
                        try
                        {
                            // FirstOrDefault gives null when no group is named PLCControlRealTime,
                            // and that null is passed to Group; any exception is logged inside
                            // DoWork.
                            DeviceServicePLCControlPoint = DeviceSeviceServer.listGroups.Where(n => n.Name == "PLCControlRealTime").FirstOrDefault();
                            OPCGroupPLCControlPoint = new Group(OPCServer, DeviceServicePLCControlPoint);
                            // Only DataChange is attached; no write-complete handler is registered
                            // for this group.
                            OPCGroupPLCControlPoint.DataChange += OPCGroupPLCControlPoint_DataChange;
                            this.OPCGroupPLCControlPoint.InitLoad();

                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                        }
                    };

                    work.RunWorkerCompleted += (send, args) =>
                    {

                    };
                    work.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// Turns each good-quality batch of PLC control points into flag updates. Each handle
        /// selects a handshake flag on a scale, a rubber, door, hammer or motor feedback property,
        /// or the auto/manual mode, and its value is read from the same position in ItemValues.
        /// </summary>
        private void OPCGroupPLCControlPoint_DataChange(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps)
        {
            try
            {
                if (Qualities.Length > 0)
                {
                    int[] arrayQualities = new int[Qualities.Length];
                    Array.Copy(Qualities, arrayQualities, Qualities.Length);
                    // As with the light group, one item whose quality is not 192 discards the
                    // whole batch.
                    if (arrayQualities.Where(b => b != 192).Count() == 0)
                    {
                        if (ClientHandles.Length > 0 && ItemValues.Length > 0)
                        {
                            int[] arrayClientHandles = new int[ClientHandles.Length];
                            Array.Copy(ClientHandles, arrayClientHandles, ClientHandles.Length);

                            // The same unboxing copy as in the light handler: a non-boolean value
                            // throws, and no item of the batch is applied.
                            bool[] arrayItemValues = new bool[ItemValues.Length];
                            Array.Copy(ItemValues, arrayItemValues, ItemValues.Length);

                            // Items are applied in array order. This matters for handles 83 and 84
                            // below, because both can change MState within one batch.
                            for (int i = 0; i < arrayClientHandles.Length; i++)
                            {
                                // Case labels match by value, so their place in the source, such
                                // as 137 and 94 coming after 126, has no effect.
                                switch (arrayClientHandles[i])
                                {
                                    // Handles 1 to 6 pair Start (odd) with Request (even) for the
                                    // formula handshake of HostScale, DeputyScale and LiquidScale
                                    // in turn. A null scale turns its two handles into no-ops.
                                    case 1:
                                        if (arrayItemValues.Length > i) 
                                        {
                                            if (HostScale != null)
                                            {
                                                HostScale.PLCRepuestHandshakeFormula.Start = arrayItemValues[i]; 
                                            }
                                        }
                                        break;
                                    case 2:
                                        if (arrayItemValues.Length > i) 
                                        {
                                            if (HostScale != null) 
                                            {
                                                HostScale.PLCRepuestHandshakeFormula.Request = arrayItemValues[i];
                                            }
                                        }
                                        break;
                                    case 3:
                                        if (arrayItemValues.Length > i) 
                                        {
                                            if (DeputyScale != null) 
                                            {
                                                DeputyScale.PLCRepuestHandshakeFormula.Start = arrayItemValues[i];
                                            }
                                        }
                                        break;
                                    case 4:
                                        if (arrayItemValues.Length > i)
                                        {
                                            if (DeputyScale != null) 
                                            {
                                                DeputyScale.PLCRepuestHandshakeFormula.Request = arrayItemValues[i];
                                            }
                                        }
                                        break;
                                    case 5:
                                        if (arrayItemValues.Length > i)
                                        {
                                            if (LiquidScale != null) 
                                            {
                                                LiquidScale.PLCRepuestHandshakeFormula.Start = arrayItemValues[i];
                                            }
                                        }
                                        break;
                                    case 6:
                                        if (arrayItemValues.Length > i)
                                        {
                                            if (LiquidScale != null) 
                                            {
                                                LiquidScale.PLCRepuestHandshakeFormula.Request = arrayItemValues[i];
                                            }
                                        }
                                        break;
                                    // Handles 7 and 8, 17 to 40 and 45 to 54 are recognised but
                                    // change nothing, the same as default.
                                    case 7:
                                        break;
                                    case 8:
                                        break;
                                    case 9:
                                        // Handles 9 to 14 repeat the pattern of 1 to 6 for the
                                        // data-upload handshake: odd sets Start, even sets
                                        // Request, for Host, Deputy, then Liquid scale.
                                        if (arrayItemValues.Length > i)
                                        {
                                            if (HostScale != null) 
                                            {
                                                HostScale.PLCRepuestHandshakeDataUpload.Start = arrayItemValues[i];
                                            }
                                        }
                                        break;
                                    case 10:
                                        if (arrayItemValues.Length > i)
                                        {
                                            if (HostScale != null) 
                                            {
                                                HostScale.PLCRepuestHandshakeDataUpload.Request = arrayItemValues[i];
                                            }
                                        }
                                        break;
                                    case 11:
                                        if (arrayItemValues.Length > i) 
                                        {
                                            if (DeputyScale != null) 
                                            {
                                                DeputyScale.PLCRepuestHandshakeDataUpload.Start = arrayItemValues[i];
                                            }
                                        }
                                        break;
                                    case 12:
                                        if (arrayItemValues.Length > i)
                                        {
                                            if (DeputyScale != null) 
                                            {
                                                DeputyScale.PLCRepuestHandshakeDataUpload.Request = arrayItemValues[i];
                                            }
                                        }
                                        break;
                                    case 13:
                                        if (arrayItemValues.Length > i)
                                        {
                                            if (LiquidScale != null) 
                                            {
                                                LiquidScale.PLCRepuestHandshakeDataUpload.Start = arrayItemValues[i];
                                            }
                                        }
                                        break;
                                    case 14:
                                        if (arrayItemValues.Length > i) 
                                        {
                                            if (LiquidScale != null) 
                                            {
                                                LiquidScale.PLCRepuestHandshakeDataUpload.Request = arrayItemValues[i];
                                            }
                                        }
                                        break;
                                    case 15:
                                        // Handles 15 and 16 set the rubber upload Start and
                                        // Request flags directly on this control, with no scale to
                                        // check.
                                        if (arrayItemValues.Length > i) { RubberUploadStart = arrayItemValues[i]; }
                                        break;
                                    case 16:
                                        if (arrayItemValues.Length > i) { RubberUploadRequest = arrayItemValues[i]; }
                                        break;
                                    case 17:
                                        break;
                                    case 18:
                                        break;
                                    case 19:
                                        break;
                                    case 20:
                                        break;
                                    case 21:
                                        break;
                                    case 22:
                                        break;
                                    case 23:
                                        break;
                                    case 24:
                                        break;
                                    case 25:
                                        break;
                                    case 26:
                                        break;
                                    case 27:
                                        break;
                                    case 28:
                                        break;
                                    case 29:
                                        break;
                                    case 30:
                                        break;
                                    case 31:
                                        break;
                                    case 32:
                                        break;
                                    case 33:
                                        break;
                                    case 34:
                                        break;
                                    case 35:
                                        break;
                                    case 36:
                                        break;
                                    case 37:
                                        break;
                                    case 38:
                                        break;
                                    case 39:
                                        break;
                                    case 40:
                                        break;
                                    case 41:
                                        // PLCRepuestHandshakeACall and BCall are used without a
                                        // null check. A null one throws here, the outer catch logs
                                        // it, and every later item in the batch is skipped.
                                        if (arrayItemValues.Length > i) { PLCRepuestHandshakeACall.Start = arrayItemValues[i]; }
                                        break;
                                    case 42:
                                        if (arrayItemValues.Length > i) { PLCRepuestHandshakeACall.Request = arrayItemValues[i]; }
                                        break;
                                    case 43:
                                        if (arrayItemValues.Length > i) { PLCRepuestHandshakeBCall.Start = arrayItemValues[i]; }
                                        break;
                                    case 44:
                                        if (arrayItemValues.Length > i) { PLCRepuestHandshakeBCall.Request = arrayItemValues[i]; }
                                        break;
                                    case 45:
                                        break;
                                    case 46:
                                        break;
                                    case 47:
                                        break;
                                    case 48:
                                        break;
                                    case 49:
                                        break;
                                    case 50:
                                        break;
                                    case 51:
                                        break;
                                    case 52:
                                        break;
                                    case 53:
                                        break;
                                    case 54:
                                        break;
                                    case 55:
                                        // Handles 55 and 56 set the rubber call Start and Request
                                        // flags on this control.
                                        if (arrayItemValues.Length > i) { RubberCallStart = arrayItemValues[i]; }
                                        break;
                                    case 56:
                                        if (arrayItemValues.Length > i) { RubberCallRequest = arrayItemValues[i]; }
                                        break;
                                    case 83:
                                        if (arrayItemValues.Length > i)
                                        {
                                            // Auto is stored first. A true Auto then moves MState
                                            // from MANUAL to IDLE; any other state, or a false
                                            // Auto, leaves MState as it is.
                                            this.MachineParametersNotify.Auto = arrayItemValues[i];
                                            #region 手动自动状态判断
                                            if (MachineParametersNotify.Auto)
                                            {
                                                if (MState == SystemEnum.RunningState.MANUAL)
                                                {
                                                    MState = SystemEnum.RunningState.IDLE;
                                                }
                                            }
                                            #endregion
                                        }
                                        break;
                                    case 84:
                                        if (arrayItemValues.Length > i)
                                        {
                                            // A true Manual moves MState from IDLE to MANUAL and
                                            // from no other state. Within one batch, handles [83,
                                            // 84] both true with MState MANUAL end in MANUAL (83
                                            // sets IDLE, then 84 sets MANUAL again), while [84,
                                            // 83] with MState IDLE end in IDLE.
                                            this.MachineParametersNotify.Manual = arrayItemValues[i];
                                            #region 手动自动状态判断
                                            if (MachineParametersNotify.Manual)
                                            {
                                                if (MState == SystemEnum.RunningState.IDLE)
                                                {
                                                    MState = SystemEnum.RunningState.MANUAL;
                                                }
                                            }
                                            #endregion
                                        }
                                        break;
                                    case 85:
                                        // Handles 85 and 86 only store the local and remote flags;
                                        // unlike 83 and 84 they leave MState alone.
                                        if (arrayItemValues.Length > i) { this.MachineParametersNotify.Loacl = arrayItemValues[i]; }
                                        break;
                                    case 86:
                                        if (arrayItemValues.Length > i) { this.MachineParametersNotify.Remote = arrayItemValues[i]; }
                                        break;
                                    case 99:
                                        // Handles 99 to 110 store door, heavy hammer, motor and
                                        // mixer feedback exactly as received, one property per
                                        // handle. Related pairs such as open and close are not
                                        // checked against each other.
                                        if (arrayItemValues.Length > i) { IntoTheRubbeDoorOpenInPlace = arrayItemValues[i]; }
                                        break;
                                    case 100:
                                        if (arrayItemValues.Length > i) { IntoTheRubbeDoorLockedInPlace = arrayItemValues[i]; }
                                        break;
                                    case 101:
                                        if (arrayItemValues.Length > i) { HeavyHammerInPlaceOn = arrayItemValues[i]; }
                                        break;
                                    case 102:
                                        if (arrayItemValues.Length > i) { HeavyHammerInPlaceOff = arrayItemValues[i]; }
                                        break;
                                    case 103:
                                        if (arrayItemValues.Length > i) { PlasticDoorOpenInPlace = arrayItemValues[i]; }
                                        break;
                                    case 104:
                                        if (arrayItemValues.Length > i) { PlasticDoorCloseInPlace = arrayItemValues[i]; }
                                        break;
                                    case 105:
                                        if (arrayItemValues.Length > i) { PlasticDoorLockedInPlace = arrayItemValues[i]; }
                                        break;
                                    case 106:
                                        if (arrayItemValues.Length > i) { PlasticDoorLockInPlace = arrayItemValues[i]; }
                                        break;
                                    case 107:
                                        if (arrayItemValues.Length > i) { PlasticDoorUnLockInPlace = arrayItemValues[i]; }
                                        break;
                                    case 108:
                                        if (arrayItemValues.Length > i) { TheMotorStop = arrayItemValues[i]; }
                                        break;
                                    case 109:
                                        if (arrayItemValues.Length > i) { TheMotorRunning = arrayItemValues[i]; }
                                        break;
                                    case 110:
                                        if (arrayItemValues.Length > i) { MixerToSuspend = arrayItemValues[i]; }
                                        break;
                                    case 119:
                                        // Handles 119 to 126 are a second set of door and hammer
                                        // flags, again stored one per handle.
                                        if (arrayItemValues.Length > i) { IntoTheRubberDoorOpen = arrayItemValues[i]; }
                                        break;
                                    case 120:
                                        if (arrayItemValues.Length > i) { IntoTheRubberDoorClose = arrayItemValues[i]; }
                                        break;
                                    case 121:
                                        if (arrayItemValues.Length > i) { HeavyHammerRise = arrayItemValues[i]; }
                                        break;
                                    case 122:
                                        if (arrayItemValues.Length > i) { HeavyHammerDown = arrayItemValues[i]; }
                                        break;
                                    case 123:
                                        if (arrayItemValues.Length > i) { ThePlasticDoorOpens = arrayItemValues[i]; }
                                        break;
                                    case 124:
                                        if (arrayItemValues.Length > i) { ThePlasticDoorClose = arrayItemValues[i]; }
                                        break;
                                    case 125:
                                        if (arrayItemValues.Length > i) { RowOfPlasticDoorLock = arrayItemValues[i]; }
                                        break;
                                    case 126:
                                        if (arrayItemValues.Length > i) { RowOfPlasticDoorUnLock = arrayItemValues[i]; }
                                        break;
                                    case 137:
                                        if (arrayItemValues.Length > i)
                                        {
                                            // Handle 137 writes to MixerStateNotify instead of to
                                            // a property of this class.
                                            this.MixerStateNotify.ReverseOrFallen = arrayItemValues[i];
                                        }
                                        break;
                                    case 94:
                                        // Handles 94, 95, 97, 98, 91 and 92 set the rubber laser,
                                        // conveyor and rubber auto/manual flags. Rubber_AUTO and
                                        // Rubber_MANUAL, unlike 83 and 84, do not change MState.
                                        if (arrayItemValues.Length > i) { RubberLaser = arrayItemValues[i]; }
                                        break;
                                    case 95:
                                        if (arrayItemValues.Length > i) { RubberDeliverLaser = arrayItemValues[i]; }
                                        break;
                                    case 97:
                                        if (arrayItemValues.Length > i) { MeasuringConveyor = arrayItemValues[i]; }
                                        break;
                                    case 98:
                                        if (arrayItemValues.Length > i) { FeedingConveyor = arrayItemValues[i]; }
                                        break;
                                    case 91:
                                        if (arrayItemValues.Length > i) { Rubber_AUTO = arrayItemValues[i]; }
                                        break;
                                    case 92:
                                        if (arrayItemValues.Length > i) { Rubber_MANUAL = arrayItemValues[i]; }
                                        break;
                                    // Any handle not listed, such as 57 to 82, 111 to 118 or
                                    // anything above 137, is ignored.
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception ends processing of the batch at the failing item; flags already set
                // for earlier items stay set.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        #endregion

    }
}
