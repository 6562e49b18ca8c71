/*
 * Writes one on/off value to one indicator light over OPC, through a private group built from a
 * shared lights group. InitLoadLightsSignal runs on a BackgroundWorker thread. It copies the
 * shared group's settings and only the items whose ClientHandle equals the light's enum value,
 * then creates and loads the OPC group and hooks its write-complete event. LightsSignalWrite runs
 * on a Task that first blocks on initDone, so a write requested before setup ends waits for it.
 * The completion handler logs success when every returned error code is zero; otherwise it logs
 * and calls LightsSignalWrite again with the same value.
 */
using System;
using System.Collections;
using System.Linq;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPCDeviceService;

namespace OPC.AutoWeighingSystem.Business.CustomScale
{
    public class LightsSignal
    {

        /// <summary>
        /// OPC server handed to the Group constructor during setup.
        /// </summary>
        private Server OPCServer;
        /// <summary>
        /// Shared group supplied by the caller; its settings and matching items are the template
        /// for DeviceServiceLightSignal.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServiceLightsSignal = null;
        /// <summary>
        /// Per-light group built in InitLoadLightsSignal that holds only the items for lightEnum.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServiceLightSignal = null;
        private Group OPCGroupLightsSignal = null;
        /// <summary>
        /// Value written to the light; it also decides which of two transaction IDs the write uses.
        /// </summary>
        private bool value = false;
        private SystemEnum.LightsSignalEnum lightEnum;
        /// <summary>
        /// Cleared just before a write is sent and set again whenever the completion handler sees a
        /// non-empty error array, on success or failure.
        /// </summary>
        private bool isLightsSignal = true;
        /// <summary>
        /// Replaced with a fresh one-line list before each log call rather than reused.
        /// </summary>
        private ArrayList arrLog;
        /// <summary>
        /// Starts unsignalled and is set once, when setup ends, whether it succeeded or threw. It
        /// is never reset, so every later write passes straight through the wait.
        /// </summary>
        private System.Threading.ManualResetEvent initDone = new System.Threading.ManualResetEvent(false);

        public LightsSignal(Server OPCServer, OPCDeviceService.Device.Group DeviceServiceLightsSignal, SystemEnum.LightsSignalEnum lightEnum, bool value)
        {
            this.OPCServer = OPCServer;
            this.DeviceServiceLightsSignal = DeviceServiceLightsSignal;
            this.lightEnum = lightEnum;
            this.value = value;
        }
        /// <summary>
        /// 初始化项
        /// </summary>
        public void InitLoadLightsSignal()
        {
            try
            {                
                // Setup runs off the calling thread; InitLoadLightsSignal returns before the group
                // exists, and writers rely on initDone to know when it is done.
                using (var InitBg = new System.ComponentModel.BackgroundWorker())
                {
                    InitBg.DoWork += new System.ComponentModel.DoWorkEventHandler
                                                                    ((send, args) =>
                                                                    {
                                                                        try
                                                                        {
                                                                            DeviceServiceLightSignal = new OPCDeviceService.Device.Group();
                                                                            // Name joins the shared group name, the enum name
                                                                            // and the bool text; e.g. group "G", light "L" and
                                                                            // true give "GLTrue".
                                                                            DeviceServiceLightSignal.Name = DeviceServiceLightsSignal.Name + lightEnum.ToString() + value;
                                                                            DeviceServiceLightSignal.listItems = new System.Collections.Generic.List<OPCDeviceService.Device.Item>();
                                                                            // Subscription and write flags are copied, so
                                                                            // LightsSignalWrite sends nothing unless the shared
                                                                            // group is subscribed.
                                                                            DeviceServiceLightSignal.IsSubscribed = DeviceServiceLightsSignal.IsSubscribed;
                                                                            DeviceServiceLightSignal.Write = DeviceServiceLightsSignal.Write;
                                                                            // Offset per light; e.g. a shared TransactionID of
                                                                            // 100 and an enum value of 3 give 5103.
                                                                            DeviceServiceLightSignal.TransactionID = DeviceServiceLightsSignal.TransactionID + 5000 + (int)lightEnum;
                                                                            OPCDeviceService.Device.Item onItem;
                                                                            foreach (OPCDeviceService.Device.Item onItems in DeviceServiceLightsSignal.listItems)
                                                                            {
                                                                                // Only items whose ClientHandle equals the enum
                                                                                // value are copied. ServerHandle is zeroed here, and
                                                                                // the handle later written to is read back from
                                                                                // OPCGroupLightsSignal.DeviceItem.
                                                                                if ((int)lightEnum == onItems.ClientHandle)
                                                                                {
                                                                                    onItem = new OPCDeviceService.Device.Item();
                                                                                    onItem.Byte = onItems.Byte;
                                                                                    onItem.ClientHandle = onItems.ClientHandle;
                                                                                    onItem.DecimalDigit = onItems.DecimalDigit;
                                                                                    onItem.ItemID = onItems.ItemID;
                                                                                    onItem.Name = onItems.Name;
                                                                                    onItem.ServerHandle = 0;
                                                                                    onItem.Type = onItems.Type;
                                                                                    DeviceServiceLightSignal.listItems.Add(onItem);
                                                                                }
                                                                            }
                                                                            OPCGroupLightsSignal = new Group(OPCServer, DeviceServiceLightSignal);
                                                                            // The completion handler is attached before
                                                                            // InitLoad, so it is in place before any write can
                                                                            // be issued.
                                                                            OPCGroupLightsSignal.AsyncWriteComplete += new Group.AsyncWriteCompleteEventHandler(OPCGroupLightsSignal_AsyncWriteComplete);
                                                                            OPCGroupLightsSignal.InitLoad();
                                                                        }
                                                                        catch (Exception ex)
                                                                        {
                                                                            global::Common.Log.GetIns().WriteErrorLog(ex);
                                                                        }
                                                                        finally
                                                                        {
                                                                            // Released in finally so a waiting write is not
                                                                            // blocked forever when setup throws.
                                                                            initDone.Set();
                                                                        }
                                                                    });
                    InitBg.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(
                                                    delegate(object send, System.ComponentModel.RunWorkerCompletedEventArgs args) { InitBg.Dispose();  });
                    InitBg.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// 写灯号
        /// </summary>
        public void LightsSignalWrite()
        {
            try
            {
                // The write runs on its own task, so callers, including the completion handler's
                // retry, return at once.
                var writeTask = new System.Threading.Tasks.Task(delegate
                {
                    try
                    {
                        initDone.WaitOne();
                        if (DeviceServiceLightSignal.IsSubscribed)
                        {
                            System.Collections.Generic.Dictionary<int, object> didic = new System.Collections.Generic.Dictionary<int, object>();
                            // Maps the ServerHandle of the first device item with the light's
                            // ClientHandle to value. If no item matches, the dictionary stays
                            // empty.
                            for (int i = 0; i < OPCGroupLightsSignal.DeviceItem.Length; i++)
                            {
                                if (OPCGroupLightsSignal.DeviceItem[i].ClientHandle == (int)lightEnum)
                                {
                                    didic.Add(OPCGroupLightsSignal.DeviceItem[i].ServerHandle, value);
                                    break;
                                }
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("PC 开始写入灯号值{0},{1}", lightEnum, value));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.电子皮带秤, DeviceServiceLightSignal.Name);
                            isLightsSignal = false;

                          // On and off writes get different IDs: true uses the group's ID, false
                          // adds 2000; e.g. 5103 for on and 7103 for off.
                          OPCGroupLightsSignal.AsyncWrite(didic, value ? DeviceServiceLightSignal.TransactionID : DeviceServiceLightSignal.TransactionID + 2000);


                          arrLog = new ArrayList();
                          arrLog.Add(string.Format("PC 写入灯号值{0},{1}结束", lightEnum, value));
                          global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.电子皮带秤, DeviceServiceLightSignal.Name);
                        }
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex);
                    }
                });
                writeTask.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// 异步写入灯号值 结果
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="Errors"></param>
        private void OPCGroupLightsSignal_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // An empty error array logs nothing, leaves the flag unchanged and starts no
                // retry.
                if (Errors.Length > 0)
                {
                    // Copied into an int array so LINQ can test the codes.
                    int[] errint = new int[Errors.Length];
                    Array.Copy(Errors, errint, Errors.Length);
                    // Zero means success for each item; one nonzero code is enough to rewrite the
                    // whole value.
                    if (errint.Where(b => b != 0).Count() == 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 写入灯号值成功");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.电子皮带秤, DeviceServiceLightSignal.Name);
                        isLightsSignal = true;
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 写入灯号值失败,重新写入");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.电子皮带秤, DeviceServiceLightSignal.Name);
                        isLightsSignal = true;
                        // The retry queues a new task that sends the same value and transaction ID
                        // again.
                        LightsSignalWrite();
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }

        }
    }
}
