/*
 * Drives one indicator light through the DeviceService interfaces, with a countdown guarding each
 * write. The constructor starts setup at once on a BackgroundWorker. Setup finds the channel group
 * named "PCLightsSignal" and copies its settings and the items whose ClientHandle equals the
 * light's enum value, with each ItemID prefixed by the channel name. It then creates the server
 * group, hooks write completion and builds a Dountdown with 90. LightsSignalWrite waits on
 * initDone in a Task, sets every item to 1 or 0, starts the countdown and sends an asynchronous
 * write. Completion stops the countdown and rewrites on any failed item; countdown expiry also
 * rewrites.
 */
using System;
using System.Collections;
using System.Linq;
using DeviceService;
using DeviceService.Device;
using DeviceService.NetWork.ReceiveEvent;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;


namespace OPC.AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// Drives one light through a write group that holds only the items whose client handle equals
    /// the light's enum value. Setup runs on a background thread, and writes made before it finishes
    /// wait for it.
    /// </summary>
    public class LightsSignalEx
    {
        /// <summary>
        /// Server that creates the per-light group during setup.
        /// </summary>
        private readonly IOPCServer IOPCServer;
        /// <summary>
        /// Channel whose ListItems supply the template group and whose Name prefixes every copied
        /// ItemID.
        /// </summary>
        private readonly Channel<Group<Item>> IDeviceChannel;
        /// <summary>
        /// Value written to the light; it becomes 1 or 0 on each item and also picks the
        /// transaction ID.
        /// </summary>
        private bool value = false;
        /// <summary>
        /// Started right before each write and stopped when a completion arrives. If it expires
        /// first, a rewrite is issued.
        /// </summary>
        private Dountdown DountdownlightEnum = null;
        /// <summary>
        /// Server-side group returned by CreateGroup; writes go through its DeviceGroup items and
        /// completions arrive on its event.
        /// </summary>
        private IOPCGroup IOPCGroupLightsSignal = null;
        /// <summary>
        /// Local copy of the template group; besides being handed to CreateGroup, only its
        /// TransactionID is read later.
        /// </summary>
        private Group<Item> OPCGroupLightsSignal = null;
        private SystemEnum.LightsSignalEnum lightEnum;
        private ArrayList arrLog;
        /// <summary>
        /// Starts unsignalled and is set once when setup ends, even if setup threw. It is never
        /// reset, so later writes do not wait.
        /// </summary>
        private System.Threading.ManualResetEvent initDone = new System.Threading.ManualResetEvent(false);

        public LightsSignalEx(IOPCServer IOPCServer, Channel<Group<Item>> IDeviceChannel, SystemEnum.LightsSignalEnum lightEnum, bool value)
        {
            this.IOPCServer = IOPCServer;
            this.IDeviceChannel = IDeviceChannel;
            this.lightEnum = lightEnum;
            this.value = value;
            // Construction starts the asynchronous setup; LightsSignalWrite waits for it to
            // finish.
            this.InitLoadLightsSignal();
        }
        /// <summary>
        /// 初始化项
        /// </summary>
        public void InitLoadLightsSignal()
        {
            try
            {
                // Setup runs off the constructor's thread, so a freshly built instance may not be
                // ready yet. LightsSignalWrite blocks on initDone until it is.
                using (var InitBg = new System.ComponentModel.BackgroundWorker())
                {
                    InitBg.DoWork += new System.ComponentModel.DoWorkEventHandler
                                                                    ((send, args) =>
                                                                    {
                                                                        try
                                                                        {
                                                                            // The template is looked up by the fixed name
                                                                            // "PCLightsSignal", the same name the log calls
                                                                            // below pass.
                                                                            Group<Item> gtItem = IDeviceChannel.ListItems.Where(n => n.Name == "PCLightsSignal").FirstOrDefault();
                                                                            OPCGroupLightsSignal = new Group<Item>();
                                                                            // Name joins the template name, the enum name and
                                                                            // the bool text; e.g. light "L" and false give
                                                                            // "PCLightsSignalLFalse".
                                                                            OPCGroupLightsSignal.Name = gtItem.Name + lightEnum.ToString() + value;
                                                                            OPCGroupLightsSignal.ListItems = new System.Collections.Generic.List<Item>();
                                                                            OPCGroupLightsSignal.IsSubscribed = gtItem.IsSubscribed;
                                                                            OPCGroupLightsSignal.Write = gtItem.Write;
                                                                            // Offset per light; e.g. a template TransactionID of
                                                                            // 100 and an enum value of 3 give 5103.
                                                                            OPCGroupLightsSignal.TransactionID = gtItem.TransactionID + 5000 + (int)lightEnum;
                                                                            OPCGroupLightsSignal.DataChange = gtItem.DataChange;
                                                                            OPCGroupLightsSignal.Read = gtItem.Read;
                                                                            OPCGroupLightsSignal.Sort = gtItem.Sort;
                                                                            OPCGroupLightsSignal.UpdateRate = gtItem.UpdateRate;
                                                                            Item onItem;
                                                                            foreach (Item Item in gtItem.ListItems)
                                                                            {
                                                                                // Only items whose ClientHandle equals the enum
                                                                                // value are copied, so the group normally holds just
                                                                                // this light's items.
                                                                                if ((int)lightEnum == Item.ClientHandle)
                                                                                {
                                                                                    onItem = new Item();
                                                                                    onItem.Byte = Item.Byte;
                                                                                    onItem.ClientHandle = Item.ClientHandle;
                                                                                    onItem.DecimalDigit = Item.DecimalDigit;
                                                                                    // Qualifies the item with the channel; e.g. channel
                                                                                    // "C" and item "I" give "C.I".
                                                                                    onItem.ItemID = IDeviceChannel.Name + "." + Item.ItemID;
                                                                                    onItem.Name = Item.Name;
                                                                                    onItem.ServerHandle = 0;
                                                                                    onItem.Type = Item.Type;
                                                                                    OPCGroupLightsSignal.ListItems.Add(onItem);
                                                                                }
                                                                            }
                                                                            // The write-complete handler is attached right after
                                                                            // creation, before any write can run, because writes
                                                                            // wait for initDone.
                                                                            IOPCGroupLightsSignal = IOPCServer.CreateGroup(OPCGroupLightsSignal, null);
                                                                            IOPCGroupLightsSignal.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(IOPCGroupLightsSignal_AsyncWriteComplete);

                                                                            // The countdown is created last, so it exists only
                                                                            // when every earlier setup step succeeded.
                                                                            DountdownlightEnum = new Dountdown(90);
                                                                            DountdownlightEnum.TimeElapsedComplete += new DountdownEventArgs(DountdownlightEnum_TimeElapsedComplete);
                                                                        }
                                                                        catch (Exception ex)
                                                                        {
                                                                            global::Common.Log.GetIns().WriteErrorLog(ex);
                                                                        }
                                                                        finally
                                                                        {
                                                                            initDone.Set();
                                                                        }
                                                                    });
                    // Disposes the worker once its work has finished.
                    InitBg.RunWorkerCompleted += delegate(object send, System.ComponentModel.RunWorkerCompletedEventArgs args)
                                                {
                                                    InitBg.Dispose();
                                                };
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
                var writeTask = new System.Threading.Tasks.Task(delegate
                {
                    try
                    {
                        // Every write waits here until setup has ended.
                        initDone.WaitOne();
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("PC 开始写入灯号值{0},{1}", lightEnum, value));
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.电子皮带秤, "PCLightsSignal");
                        // Values are set on the created group's DeviceGroup items, which are the
                        // exact array sent next; true becomes 1 and false 0.
                        IOPCGroupLightsSignal.DeviceGroup.ListItems.ForEach(v => v.Value = value ? 1 : 0);
                        // The countdown starts before the write, so even a write that never
                        // completes leads to DountdownlightEnum_TimeElapsedComplete.
                        DountdownlightEnum.Start();
                        // On and off writes get different IDs: true uses the group's ID, false
                        // adds 2000; e.g. 5103 and 7103.
                        IOPCGroupLightsSignal.AsyncWrite(IOPCGroupLightsSignal.DeviceGroup.ListItems.ToArray(), value ? OPCGroupLightsSignal.TransactionID : OPCGroupLightsSignal.TransactionID + 2000);

                        arrLog = new ArrayList();
                        // This end entry follows the send, not the device's confirmation, which
                        // arrives in the completion handler.
                        arrLog.Add(string.Format("PC 写入灯号值{0},{1}结束", lightEnum, value));
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.电子皮带秤, "PCLightsSignal");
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
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        private void IOPCGroupLightsSignal_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Stopping first keeps the timeout from also firing a second rewrite for the same
                // write.
                DountdownlightEnum.Stop();
                // Null results count as failure. Success needs every item's ResultID to be true,
                // so an empty array also counts as success.
                if (ItemValues != null && ItemValues.Where(b => b.ResultID == false).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC 写入灯号值成功");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.电子皮带秤, "PCLightsSignal");
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC 写入灯号值失败,重新写入");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.电子皮带秤, "PCLightsSignal");
                    // The rewrite queues a new task that sends the same value and restarts the
                    // countdown.
                    LightsSignalWrite();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Runs when the countdown set up in InitLoadLightsSignal expires before any completion has
        /// stopped it. It logs a timeout and issues a fresh write, which restarts the countdown.
        /// </summary>
        private void DountdownlightEnum_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 写入灯号值失败,写入超时,重新写入");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.电子皮带秤, "PCLightsSignal");
                LightsSignalWrite();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

    }
}
