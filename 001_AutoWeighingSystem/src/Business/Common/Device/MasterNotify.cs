/*
 * Runs a handshake with a controller over the Fatek protocol for one group of devices. It writes
 * "1" to Start and then "1" to Request, polls Receive until it reads "1", and writes "0" to
 * Request. It then polls Complete until it reads "0", writes "0" to Start, and raises
 * DeviceActionComplete("0"). Each step owns a flag that is false while it waits and true once its
 * completion callback confirms it. Each callback clears the next step's flag and starts that step.
 * Write steps retry after about ten seconds, and read steps poll every half second with no limit.
 */
using AutoWeighingSystem.Business.Common.SystemClass;
using Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace AutoWeighingSystem.Business.Common.Device
{
    public class MasterNotify
    {
        /// <summary>
        /// Handlers receive "1" when the group has too few devices to run, and "0" when the whole
        /// sequence has finished.
        /// </summary>
        public delegate void DeviceActionEventArgs(string ActionEventArgs);
        public event DeviceActionEventArgs DeviceActionComplete;

        #region 属性

        /// <summary>
        /// Supplies the four devices, looked up by Title ("Start", "Request", "Receive",
        /// "Complete"), whose IO_Address each step writes or reads.
        /// </summary>
        private Group NotifyGroup = null;
        private string IP = "";
        /// <summary>
        /// Kept as text and parsed with int.Parse on every write and read, so a non-numeric port
        /// throws inside that step's try and the step ends after the error is logged.
        /// </summary>
        private string Port = "";
        private string StationNo = "";
        /// <summary>
        /// Replaced with a fresh list before each log write, so every log entry holds only the
        /// lines added just before it.
        /// </summary>
        ArrayList arrLog = new ArrayList();
        #endregion

        //事件触发状态
        private bool isStartON = true;
        /// <summary>
        /// Like isStartON, each flag is true when its step is idle or confirmed and false while the
        /// step is waiting. Starting at true means a completion event that arrives with no step
        /// pending is ignored. The flags are read by the wait loops and set by the callbacks, which
        /// run on different threads.
        /// </summary>
        private bool isStartOFF = true;
        private bool isRequestON = true;
        private bool isRequestOFF = true;
        private bool isReceive = true;
        private bool isComplete = true;

        #region 构造方法

        /// <summary>
        /// Stores the connection target and creates one protocol object per step. Each
        /// WriteSeriesDataComplete or ReadSeriesDataComplete event therefore reaches exactly the
        /// handler of the step that issued the request.
        /// </summary>
        public MasterNotify(Group NotifyGroup, string IP, string Port, string StationNo)
        {
            this.NotifyGroup = NotifyGroup;
            this.IP = IP;
            this.Port = Port;
            this.StationNo = StationNo;
            FpStartON = new DeviceService.FatekProtocol();
            FpStartON.WriteSeriesDataComplete += FpStartON_WriteSeriesDataComplete;
            FpStartOFF = new DeviceService.FatekProtocol();
            FpStartOFF.WriteSeriesDataComplete += FpStartOFF_WriteSeriesDataComplete;
            FpRequestON = new DeviceService.FatekProtocol();
            FpRequestON.WriteSeriesDataComplete += FpRequestON_WriteSeriesDataComplete;
            FpRequestOFF = new DeviceService.FatekProtocol();
            FpRequestOFF.WriteSeriesDataComplete += FpRequestOFF_WriteSeriesDataComplete;
            FpReceive = new DeviceService.FatekProtocol();
            FpReceive.ReadSeriesDataComplete += FpReceive_ReadSeriesDataComplete;
            FpComplete = new DeviceService.FatekProtocol();
            FpComplete.ReadSeriesDataComplete += FpComplete_ReadSeriesDataComplete;

        }
        #endregion

        #region 取料动作   调入
        /// <summary>
        /// Entry point that starts the sequence on a background worker and returns at once.
        /// Completion is reported later through DeviceActionComplete.
        /// </summary>
        public void DeviceAction()
        {
            try
            {
                // Only the device count is checked, not the titles. A group with four devices but
                // a missing title still starts, and that step then dereferences a null device
                // inside its try.
                if (NotifyGroup != null && NotifyGroup.listDevices != null && NotifyGroup.listDevices.Count >= 4)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(NotifyGroup.Name + "=>Start ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RunTime);
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += new System.ComponentModel.DoWorkEventHandler((send, args) =>
                        {
                            // The flag is cleared on the worker before the first write, so
                            // StartONAction's own guard does not return early.
                            isStartON = false;
                            StartONAction();
                        });
                        bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((send, args) =>
                        {
                            bw.Dispose();
                        });
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    DeviceActionComplete("1");
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }

        /// <summary>
        /// One instance per step, wired in the constructor to that step's completion handler.
        /// </summary>
        private DeviceService.FatekProtocol FpStartON;
        private DeviceService.FatekProtocol FpStartOFF;
        private DeviceService.FatekProtocol FpRequestON;
        private DeviceService.FatekProtocol FpRequestOFF;
        private DeviceService.FatekProtocol FpReceive;
        private DeviceService.FatekProtocol FpComplete;
        #region 初始化 state
        /// <summary>
        /// 初始化state
        /// </summary>
        public void InitLoad()
        {
            // Marks every step as confirmed. Any wait loop still running then exits, and any late
            // callback fails its "== false" guard and does not advance the chain.
            isComplete = true;
            isReceive = true;
            isRequestOFF = true;
            isRequestON = true;
            isStartOFF = true;
            isStartON = true;
        }
        #endregion
        #region 第一步 强制文件写of->onaC120

        private void StartONAction()
        {
            try
            {
                // The caller clears the flag before the first write, so a completion callback
                // arriving during the write is still seen as the answer. A retry stops once the
                // step is confirmed.
                if (isStartON == true)
                    return;
                // FirstOrDefault picks the first device titled "Start" if several share the title.
                AutoWeighingSystem.Business.Common.SystemClass.Device ObjDevice = NotifyGroup.listDevices.Where(t => t.Title == "Start").FirstOrDefault();
                FpStartON.WriteSeriesData(IP, int.Parse(Port),
                    StationNo, DeviceService.CommandCode.PcWirteDataByte, ObjDevice.IO_Address, new string[] { "1" });
                using (Task t = new Task(() =>
                {
                    // The condition holds for i = 0 to 99, so the loop checks the flag 100 times
                    // at 100 ms intervals, about 10 seconds in all, and returns early once the
                    // callback confirms.
                    for (int i = 0; i * 100 < 10 * 1000; i++)
                    {
                        if (isStartON == true)
                            return;
                        Thread.Sleep(100);
                    }
                }))
                {
                    t.Start();
                    t.Wait();
                }
                // Still unconfirmed after the wait, so the whole step runs again on a new worker
                // and rewrites "1". This thread returns, and the retries continue until the
                // callback sets the flag or InitLoad does.
                if (isStartON == false)
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += new System.ComponentModel.DoWorkEventHandler((send, args) =>
                        {
                            StartONAction();
                        });
                        bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((send, args) =>
                        {
                            bw.Dispose();
                        });
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }

        private void FpStartON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // The guard makes only the first confirmation advance the sequence, so a duplicate
            // event from a retried write does not start Request ON twice.
            if (isStartON == false)
            {
                isStartON = true;
                arrLog = new ArrayList();
                arrLog.Add(NotifyGroup.Name + "=>Start ON Complete");
                arrLog.Add("Request ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RunTime);
                // Request's flag must be cleared before RequestONAction runs, or its opening guard
                // would return without writing.
                isRequestON = false;
                RequestONAction();
            }
        }
        #endregion

        #region 第一步 强制文件写of

        /// <summary>
        /// Final write of the sequence, started by the Complete callback once Complete reads "0".
        /// It uses the same wait-then-retry scheme as StartONAction.
        /// </summary>
        private void StartOFFAction()
        {
            try
            {
                if (isStartOFF == true)
                    return;
                AutoWeighingSystem.Business.Common.SystemClass.Device ObjDevice = NotifyGroup.listDevices.Where(t => t.Title == "Start").FirstOrDefault();
                // Writes "0" to the same Start address that the first step set to "1".
                FpStartOFF.WriteSeriesData(IP, int.Parse(Port),
                   StationNo, DeviceService.CommandCode.PcWirteDataByte, ObjDevice.IO_Address, new string[] { "0" });
                using (Task t = new Task(() =>
                {
                    for (int i = 0; i * 100 < 10 * 1000; i++)
                    {
                        if (isStartOFF == true)
                            return;
                        Thread.Sleep(100);
                    }
                }))
                {
                    t.Start();
                    t.Wait();
                    t.Dispose();
                }
                if (isStartOFF == false)
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += new System.ComponentModel.DoWorkEventHandler((send, args) =>
                        {
                            StartOFFAction();
                        });
                        bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((send, args) =>
                        {
                            bw.Dispose();
                        });
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }

        private void FpStartOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (isStartOFF == false)
                {
                    isStartOFF = true;
                    arrLog = new ArrayList();
                    arrLog.Add(NotifyGroup.Name + "=>Start OFF Compete");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RunTime);
                    // The sequence's only success signal. Flags are not reset here, but every step
                    // flag is already true at this point.
                    DeviceActionComplete("0");
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }
        #endregion

        #region 第二步
        /// <summary>
        /// Second step: sets Request to "1" after Start ON is confirmed, with the same ten-second
        /// wait and retry as the Start steps.
        /// </summary>
        private void RequestONAction()
        {

            try
            {
                if (isRequestON == true)
                    return;
                AutoWeighingSystem.Business.Common.SystemClass.Device ObjDevice = NotifyGroup.listDevices.Where(t => t.Title == "Request").FirstOrDefault();
                FpRequestON.WriteSeriesData(IP, int.Parse(Port),
                    StationNo, DeviceService.CommandCode.PcWirteDataByte, ObjDevice.IO_Address, new string[] { "1" });
                using (Task t = new Task(() =>
                {
                    for (int i = 0; i * 100 < 10 * 1000; i++)
                    {
                        if (isRequestON == true)
                            return;
                        Thread.Sleep(100);
                    }
                }))
                {
                    t.Start();
                    t.Wait();
                    t.Dispose();
                }
                if (isRequestON == false)
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += new System.ComponentModel.DoWorkEventHandler((send, args) =>
                        {
                            RequestONAction();
                        });
                        bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((send, args) =>
                        {
                            bw.Dispose();
                        });
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }

        private void FpRequestON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (isRequestON == false)
                {
                    isRequestON = true;
                    arrLog = new ArrayList();
                    arrLog.Add(NotifyGroup.Name + "=>Request ON Complete");
                    arrLog.Add(NotifyGroup.Name + "=>GetReceiveON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RunTime);
                    // GetReceiveON blocks until Receive reads "1", so this handler does not return
                    // until the read step has been confirmed.
                    GetReceiveON();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }
        #endregion

        #region 第四步   受信on完成后 强制文件写of

        /// <summary>
        /// Fourth step: clears Request after Receive has read "1". The Receive callback clears
        /// isRequestOFF before calling, so the guard lets the first write through.
        /// </summary>
        private void RequestOFFAction()
        {
            try
            {
                if (isRequestOFF == true)
                    return;
                AutoWeighingSystem.Business.Common.SystemClass.Device ObjDevice = NotifyGroup.listDevices.Where(t => t.Title == "Request").FirstOrDefault();

                FpRequestOFF.WriteSeriesData(IP, int.Parse(Port),
                    StationNo, DeviceService.CommandCode.PcWirteDataByte, ObjDevice.IO_Address, new string[] { "0" });
                using (Task t = new Task(() =>
                {
                    for (int i = 0; i * 100 < 10 * 1000; i++)
                    {
                        if (isRequestOFF == true)
                            return;
                        Thread.Sleep(100);
                    }
                }))
                {
                    t.Start();
                    t.Wait();
                    t.Dispose();
                }
                if (isRequestOFF == false)
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += new System.ComponentModel.DoWorkEventHandler((send, args) =>
                        {
                            RequestOFFAction();
                        });
                        bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((send, args) =>
                        {
                            bw.Dispose();
                        });
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }

        private void FpRequestOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (isRequestOFF == false)
                {
                    isRequestOFF = true;
                    arrLog = new ArrayList();
                    arrLog.Add(NotifyGroup.Name + "=>Request OFF Complete");
                    arrLog.Add(NotifyGroup.Name + "=>GetCompleteOFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RunTime);
                    // GetCompleteOFF blocks until the Complete read returns "0".
                    GetCompleteOFF();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }
        #endregion

        #region 第三步 读取 c105信号是否受到

        /// <summary>
        /// Third step: polls the Receive address and blocks the calling thread until
        /// FpReceive_ReadSeriesDataComplete sets isReceive. The read has no timeout.
        /// </summary>
        private void GetReceiveON()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(NotifyGroup.Name + "=>GetReceiveON Start");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RunTime);
                using (Task t = new Task(() =>
                {
                    // Unlike the write steps, the read step clears its own flag, inside the task
                    // just before polling begins.
                    isReceive = false; AutoWeighingSystem.Business.Common.SystemClass.Device ObjDevice = NotifyGroup.listDevices.Where(t1 => t1.Title == "Receive").FirstOrDefault();
                    while (true)
                    {
                        if (isReceive == true) return;
                        // Reads one word from the Receive address every 500 ms. The answer arrives
                        // only through the completion event, which sets isReceive when the value
                        // is "1".
                        FpReceive.ReadSeriesData(IP, int.Parse(Port), StationNo, DeviceService.CommandCode.PcReadDataWord, ObjDevice.IO_Address, 1);
                        Thread.Sleep(500);
                    }
                }))
                {
                    t.Start();
                    t.Wait();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }

        /// <summary>
        /// Handles each Receive read. An empty result or any value other than "1" leaves isReceive
        /// false, so polling continues.
        /// </summary>
        private void FpReceive_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            if (pointValue.Count > 0)
            {
                // Only the first entry of the returned dictionary is examined, which matches the
                // single-word read requested.
                if (pointValue[pointValue.Keys.First()] == "1")//信号已经被取走
                {
                    if (isReceive == false)
                    {
                        isReceive = true;
                        arrLog = new ArrayList();
                        arrLog.Add(NotifyGroup.Name + "=>GetReceiveON Complete");
                        arrLog.Add(NotifyGroup.Name + "=>Request OFF");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RunTime);
                        // Request OFF's flag is cleared before calling, for the same reason as in
                        // the Start ON callback.
                        isRequestOFF = false;
                        RequestOFFAction();
                    }
                }
            }
            else
            {

            }
        }
        #endregion

        #region 第五步  接受on是否已经被取走 强制文件写of c120

        /// <summary>
        /// Fifth step: polls the Complete address every 500 ms, with no timeout, until it reads
        /// "0". It then hands over to Start OFF through FpComplete_ReadSeriesDataComplete.
        /// </summary>
        private void GetCompleteOFF()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(NotifyGroup.Name + "=>GetCompleteOFF Start");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RunTime);
                using (Task t = new Task(() =>
                {
                    isComplete = false;
                    AutoWeighingSystem.Business.Common.SystemClass.Device ObjDevice = NotifyGroup.listDevices.Where(t1 => t1.Title == "Complete").FirstOrDefault();
                    while (true)
                    {
                        if (isComplete == true) return;
                        FpComplete.ReadSeriesData(IP, int.Parse(Port),
                            StationNo, DeviceService.CommandCode.PcReadDataWord, ObjDevice.IO_Address, 1);
                        Thread.Sleep(500);
                    }
                }))
                {
                    t.Start();
                    t.Wait();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }

        private void FpComplete_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            if (pointValue.Count > 0)
            {
                // Here the awaited value is "0", the opposite of the Receive step, so a Complete
                // word still reading "1" keeps the polling going.
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    if (isComplete == false)
                    {
                        isComplete = true;
                        arrLog = new ArrayList();
                        arrLog.Add(NotifyGroup.Name + "=>GetCompleteOFF Complete");
                        arrLog.Add(NotifyGroup.Name + "=>Start OFF");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RunTime);
                        // Clearing isStartOFF first lets StartOFFAction pass its guard and write
                        // "0" to Start.
                        isStartOFF = false;
                        StartOFFAction();
                    }
                }
            }
            else
            {
                //主机未响应
            }
        }
        #endregion
        #endregion
    }
}
