/*
 * Drives a four-point handshake with a Fatek PLC for one device group, then reports through
 * DeviceActionComplete that the load may be released. DeviceAction starts a chain of steps on
 * background threads: write "1" to Start, write "1" to Request, poll Receive until it reads "1",
 * write "0" to Request, poll Complete until it reads "0", write "0" to Start, then raise the event
 * with "0". Each step has its own FatekProtocol object and bool flag; the step is armed by
 * clearing its flag, and its completion handler acts only while the flag is false, sets it and
 * arms the next step. Write steps resend every 3 seconds until confirmed, and read steps poll once
 * a second with no limit. Dispose sets every flag, which halts whichever step is running.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using DeviceService.Device;
using Common;
using DeviceService;

namespace AutoWeighingSystem.Business.Common.GroupDevice
{
    using Device = global::DeviceService.Device.Device;

    /// <summary>
    /// Every step flag starts true, so no completion handler acts on a reply until DeviceAction or
    /// the previous step arms that step.
    /// </summary>
    public class PCRequestHandshake
    {
        /// <summary>
        /// 设备动作
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        public delegate void DeviceActionEventArgs(string ActionEventArgs);

        /// <summary> 动作事件 </summary>
        public event DeviceActionEventArgs DeviceActionComplete;

        /// <summary> 通知群組 </summary>
        private Group NotifyGroup = null;

        /// <summary> IP </summary>
        private string IP = "";

        /// <summary> Port </summary>
        private string Port = "";

        /// <summary> 站号 </summary>
        private string StationNo = "";

        /// <summary> Log </summary>
        private ArrayList arrLog = new ArrayList();

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="NotifyGroup"></param>
        /// <param name="ScaleType"></param>
        /// <param name="IP"></param>
        /// <param name="Port"></param>
        /// <param name="StationNo"></param>
        public PCRequestHandshake(Group NotifyGroup, string ScaleType, string IP, int Port, string StationNo)
        {
            // The group's listDevices must hold devices titled Start, Request, Receive and
            // Complete; each step looks its device up by title.
            this.NotifyGroup = NotifyGroup;
            this.IP = IP;
            // Port is kept as text and parsed back with int.Parse on every PLC call; because it
            // comes from an int, it always parses.
            this.Port = Port.ToString();
            this.StationNo = StationNo;

            // Each step has its own protocol object, so a completion event reaches only that
            // step's handler and sender never needs inspecting.
            FpStartON = new FatekProtocol();
            FpStartON.WriteSeriesDataComplete += FpStartON_WriteSeriesDataComplete;

            FpStartOFF = new FatekProtocol();
            FpStartOFF.WriteSeriesDataComplete += FpStartOFF_WriteSeriesDataComplete;

            FpRequestON = new FatekProtocol();
            FpRequestON.WriteSeriesDataComplete += FpRequestON_WriteSeriesDataComplete;

            FpRequestOFF = new FatekProtocol();
            FpRequestOFF.WriteSeriesDataComplete += FpRequestOFF_WriteSeriesDataComplete;

            // The two read steps subscribe to ReadSeriesDataComplete, and their handlers check the
            // value that was read, not just that a reply arrived.
            FpReceive = new FatekProtocol();
            FpReceive.ReadSeriesDataComplete += FpReceive_ReadSeriesDataComplete;

            FpComplete = new FatekProtocol();
            FpComplete.ReadSeriesDataComplete += FpComplete_ReadSeriesDataComplete;
        }

        /// <summary>
        /// 动作
        /// </summary>
        public void DeviceAction()
        {
            try
            {
                // A null group, or one with fewer than four devices, cannot hold all four points,
                // so the handshake is skipped and the load is released at once with "1" instead of
                // "0".
                if (NotifyGroup != null && NotifyGroup.listDevices != null && NotifyGroup.listDevices.Count >= 4)
                {
                    // A fresh list is built for each log call, so the call writes only this step's
                    // lines.
                    arrLog = new ArrayList();
                    arrLog.Add(NotifyGroup.Name + "=>Start ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Fatal);

                    using (var bw = new BackgroundWorker())
                    {
                        // The flag is cleared inside the worker, just before StartONAction,
                        // because StartONAction returns at once while it is true. DeviceAction
                        // itself returns without waiting for the handshake.
                        bw.DoWork += (send, args) => { isStartON = false; StartONAction(); };
                        bw.RunWorkerCompleted += (send, args) => { bw.Dispose(); };
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    //放行
                    DeviceActionComplete.Invoke("1");
                }
            }
            catch (Exception Ex)
            {
                // Exceptions here, including any thrown by a handler of DeviceActionComplete
                // during the "1" release, are logged and not rethrown.
                Log.GetIns().WriteErrorLog(Ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 開始
        /// </summary>
        private void StartONAction()
        {
            try
            {
                // The caller clears the flag before the first write is sent. The write-complete handler only acts
                // while the flag is false, so a confirmation that arrives early is still caught. A retry
                // leaves the flag as it is and stops once the step is confirmed.
                if (isStartON)
                    return;

                // FirstOrDefault yields null when no device has this title; the next line then
                // throws, the catch logs it and no retry is scheduled, so the handshake stops at
                // this step.
                Device device = NotifyGroup.listDevices.Where(t => t.Title == "Start").FirstOrDefault();
                FpStartON.WriteSeriesData(IP, int.Parse(Port), StationNo, CommandCode.W, device.IO_Address, new string[] { "1" });

                using (var task = new System.Threading.Tasks.Task(() =>
                {
                    // The loop runs for i = 0 to 29, checking the flag and sleeping 100 ms each
                    // time, so it waits at most about 3 seconds and ends early once the
                    // write-complete handler sets the flag.
                    for (int i = 0; i * 100 < 3000; i++)
                    {
                        if (isStartON)
                            return;
                        System.Threading.Thread.Sleep(100);
                    }
                }))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                // If the write is still unconfirmed after 3 seconds, a new worker sends it again
                // and this call returns so the current worker can finish. Retries have no upper
                // count and end only when the handler or Dispose sets the flag.
                if (isStartON == false)
                {
                    using (var bw = new BackgroundWorker())
                    {
                        bw.DoWork += (send, args) => { StartONAction(); };
                        bw.RunWorkerCompleted += (send, args) => { bw.Dispose(); };
                        bw.RunWorkerAsync();
                    }
                }
            }
            catch (Exception Ex)
            {
                Log.GetIns().WriteErrorLog(Ex, Log.LogType.Error);
            }
        }

        /// <summary> 開始ON </summary>
        private FatekProtocol FpStartON;
        /// <summary>
        /// Cleared only by DeviceAction's worker; set by FpStartON_WriteSeriesDataComplete or by
        /// Dispose.
        /// </summary>
        private bool isStartON = true;

        /// <summary> 開始ON寫入完成 </summary>
        private void FpStartON_WriteSeriesDataComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            // Only the first confirmation after arming counts. Replies to retried writes that
            // arrive after the flag is set fall through, so Request ON is started once per
            // handshake.
            if (!isStartON)
            {
                isStartON = true;
                arrLog = new ArrayList();
                arrLog.Add(NotifyGroup.Name + "=>Start ON Complete");
                arrLog.Add("Request ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Fatal);

                // The flag must be cleared before the call, because RequestONAction returns
                // immediately while it is true.
                isRequestON = false;
                RequestONAction();
            }
        }

        /// <summary>
        /// 開始OFF
        /// </summary>
        private void StartOFFAction()
        {
            try
            {
                // Start OFF is the last step of the handshake, and its confirmation releases the
                // load with "0". The caller clears the flag before the first write; a retry stops
                // once the step is confirmed.
                if (isStartOFF)
                    return;

                // Writes "0" to the same Start point that Start ON set to "1", through its own
                // protocol object.
                Device device = NotifyGroup.listDevices.Where(t => t.Title == "Start").FirstOrDefault();
                FpStartOFF.WriteSeriesData(IP, int.Parse(Port), StationNo, CommandCode.W, device.IO_Address, new string[] { "0" });

                using (var task = new System.Threading.Tasks.Task(() =>
                {
                    for (int i = 0; i * 100 < 3000; i++)
                    {
                        if (isStartOFF)
                            return;
                        System.Threading.Thread.Sleep(100);
                    }
                }))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                // As with Start ON, a new worker resends the write every 3 seconds until the flag
                // is set.
                if (isStartOFF == false)
                {
                    using (var bw = new BackgroundWorker())
                    {
                        bw.DoWork += (send, args) => { StartOFFAction(); };
                        bw.RunWorkerCompleted += (send, args) => { bw.Dispose(); };
                        bw.RunWorkerAsync();
                    }
                }
            }
            catch (Exception Ex)
            {
                Log.GetIns().WriteErrorLog(Ex, Log.LogType.Error);
            }
        }

        /// <summary> 開始OFF </summary>
        private FatekProtocol FpStartOFF;
        /// <summary>
        /// Cleared only by FpComplete_ReadSeriesDataComplete, once Complete has read "0".
        /// </summary>
        private bool isStartOFF = true;

        /// <summary> 開始OFF寫入完成 </summary>
        private void FpStartOFF_WriteSeriesDataComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            try
            {
                // The "0" release is raised at most once per arming; late replies to retried
                // writes find the flag already set and are ignored.
                if (!isStartOFF)
                {
                    isStartOFF = true;

                    arrLog = new ArrayList();
                    arrLog.Add(NotifyGroup.Name + "=>Start OFF Compete");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Fatal);

                    //放行
                    DeviceActionComplete.Invoke("0");
                }
            }
            catch (Exception Ex)
            {
                Log.GetIns().WriteErrorLog(Ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 請求ON
        /// </summary>
        private void RequestONAction()
        {
            try
            {
                // Request ON comes only after Start ON is confirmed, and its confirmation starts
                // polling for Receive. The caller clears the flag before the first write; a retry
                // stops once the step is confirmed.
                if (isRequestON)
                    return;

                // The lookup and the write are repeated on each retry, so every attempt resends
                // the same "1".
                Device device = NotifyGroup.listDevices.Where(t => t.Title == "Request").FirstOrDefault();
                FpRequestON.WriteSeriesData(IP, int.Parse(Port), StationNo, CommandCode.W, device.IO_Address, new string[] { "1" });

                using (var task = new System.Threading.Tasks.Task(() =>
                {
                    for (int i = 0; i * 100 < 3000; i++)
                    {
                        if (isRequestON)
                            return;
                        System.Threading.Thread.Sleep(100);
                    }
                }))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                if (isRequestON == false)
                {
                    using (var bw = new BackgroundWorker())
                    {
                        bw.DoWork += (send, args) => { RequestONAction(); };
                        bw.RunWorkerCompleted += (send, args) => { bw.Dispose(); };
                        bw.RunWorkerAsync();
                    }
                }
            }
            catch (Exception Ex)
            {
                Log.GetIns().WriteErrorLog(Ex, Log.LogType.Error);
            }
        }

        /// <summary> 請求ON </summary>
        private FatekProtocol FpRequestON;
        /// <summary>
        /// Cleared by the Start ON handler just before RequestONAction; set by the Request ON
        /// handler or by Dispose.
        /// </summary>
        private bool isRequestON = true;

        /// <summary> 請求ON寫入完成 </summary>
        private void FpRequestON_WriteSeriesDataComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            try
            {
                if (!isRequestON)
                {
                    isRequestON = true;
                    arrLog = new ArrayList();
                    arrLog.Add(NotifyGroup.Name + "=>Request ON Complete");
                    arrLog.Add(NotifyGroup.Name + "=>GetReceiveON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Fatal);

                    // GetReceiveON waits on its polling task, so this handler does not return
                    // until Receive reads "1" or Dispose stops the poll.
                    GetReceiveON();
                }
            }
            catch (Exception Ex)
            {
                Log.GetIns().WriteErrorLog(Ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 請求OFF
        /// </summary>
        private void RequestOFFAction()
        {
            try
            {
                // Request OFF is written only after Receive has read "1", and its confirmation
                // starts polling for Complete. The caller clears the flag before the first write;
                // a retry stops once the step is confirmed.
                if (isRequestOFF)
                    return;

                // Writes "0" to the same Request point that Request ON set to "1".
                Device device = NotifyGroup.listDevices.Where(t => t.Title == "Request").FirstOrDefault();
                FpRequestOFF.WriteSeriesData(IP, int.Parse(Port), StationNo, CommandCode.W, device.IO_Address, new string[] { "0" });

                using (var task = new System.Threading.Tasks.Task(() =>
                {
                    for (int i = 0; i * 100 < 3000; i++)
                    {
                        if (isRequestOFF)
                            return;
                        System.Threading.Thread.Sleep(100);
                    }
                }))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                if (isRequestOFF == false)
                {
                    using (var bw = new BackgroundWorker())
                    {
                        bw.DoWork += (send, args) => { RequestOFFAction(); };
                        bw.RunWorkerCompleted += (send, args) => { bw.Dispose(); };
                        bw.RunWorkerAsync();
                    }
                }
            }
            catch (Exception Ex)
            {
                Log.GetIns().WriteErrorLog(Ex, Log.LogType.Error);
            }
        }

        /// <summary> 請求OFF </summary>
        private FatekProtocol FpRequestOFF;
        /// <summary>
        /// Cleared only by the Receive read handler, just before RequestOFFAction.
        /// </summary>
        private bool isRequestOFF = true;

        /// <summary> 請求OFF寫入完成 </summary>
        private void FpRequestOFF_WriteSeriesDataComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            try
            {
                if (!isRequestOFF)
                {
                    isRequestOFF = true;
                    arrLog = new ArrayList();
                    arrLog.Add(NotifyGroup.Name + "=>Request OFF Complete");
                    arrLog.Add(NotifyGroup.Name + "=>GetCompleteOFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Fatal);

                    // GetCompleteOFF also waits on its polling task, so this handler stays blocked
                    // until Complete reads "0" or Dispose stops the poll.
                    GetCompleteOFF();
                }
            }
            catch (Exception Ex)
            {
                Log.GetIns().WriteErrorLog(Ex, Log.LogType.Error);
            }
        }

        /// <summary> 收到完成ON指令 </summary>
        private void GetReceiveON()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(NotifyGroup.Name + "=>GetReceiveON Start");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Fatal);

                using (var task = new System.Threading.Tasks.Task(() =>
                {
                    // The flag is cleared on the polling thread, so the read handler starts
                    // accepting "1" only once this poll is running.
                    isReceive = false;

                    // If no device has this title, the first read throws inside the task; Wait
                    // rethrows it wrapped in an AggregateException, the catch logs it and the
                    // chain stops.
                    Device device = NotifyGroup.listDevices.Where(t => t.Title == "Receive").FirstOrDefault();

                    // There is no timeout: one point is read every second until the read handler
                    // or Dispose sets isReceive.
                    while (true)
                    {
                        if (isReceive)
                            return;
                        // A read is issued each second whether or not earlier replies have
                        // arrived; the handler decides completion from the returned value.
                        FpReceive.ReadSeriesData(IP, int.Parse(Port), StationNo, CommandCode.R, device.IO_Address, 1);
                        System.Threading.Thread.Sleep(1000);
                    }
                }))
                {
                    task.Start();
                    task.Wait();
                }
            }
            catch (Exception Ex)
            {
                Log.GetIns().WriteErrorLog(Ex, Log.LogType.Error);
            }
        }

        /// <summary> 收到完成ON指令 </summary>
        private FatekProtocol FpReceive;
        /// <summary>
        /// Cleared only at the start of GetReceiveON's poll; set by the read handler when "1" is
        /// read, or by Dispose.
        /// </summary>
        private bool isReceive = true;

        /// <summary> 收到完成ON指令讀取完成 </summary>
        private void FpReceive_ReadSeriesDataComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            // Only the value under the first key is checked, since each read asks for a single
            // point. An empty reply is ignored, and the next poll a second later tries again.
            if (pointValue.Count > 0)
            {
                // Any other value, for example "0", leaves the flag clear, so polling continues.
                if (pointValue[pointValue.Keys.First()] == "1")
                {
                    if (!isReceive)
                    {
                        isReceive = true;

                        arrLog = new ArrayList();
                        arrLog.Add(NotifyGroup.Name + "=>GetReceiveON Complete");
                        arrLog.Add(NotifyGroup.Name + "=>Request OFF");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Fatal);

                        // The flag must be cleared before the call or RequestOFFAction returns at
                        // once; setting isReceive just above also ends the Receive poll at its
                        // next check.
                        isRequestOFF = false;
                        RequestOFFAction();
                    }
                }
            }
        }

        /// <summary> 收到完成OFF指令 </summary>
        private void GetCompleteOFF()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(NotifyGroup.Name + "=>GetCompleteOFF Start");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Fatal);

                using (var task = new System.Threading.Tasks.Task(() =>
                {
                    // Cleared on the polling thread, as in GetReceiveON, so the Complete handler
                    // accepts "0" only once this poll is running.
                    isComplete = false;

                    Device device = NotifyGroup.listDevices.Where(t => t.Title == "Complete").FirstOrDefault();

                    while (true)
                    {
                        if (isComplete)
                            return;
                        // Reads one point from Complete each second with no timeout; a missing
                        // Complete device throws here and ends the chain through the catch below.
                        FpComplete.ReadSeriesData(IP, int.Parse(Port), StationNo, CommandCode.R, device.IO_Address, 1);
                        System.Threading.Thread.Sleep(1000);
                    }
                }))
                {
                    task.Start();
                    task.Wait();
                }
            }
            catch (Exception Ex)
            {
                Log.GetIns().WriteErrorLog(Ex, Log.LogType.Error);
            }
        }

        /// <summary> 收到完成OFF指令 </summary>
        private FatekProtocol FpComplete;
        /// <summary>
        /// Cleared only at the start of GetCompleteOFF's poll; set by the read handler or by
        /// Dispose.
        /// </summary>
        private bool isComplete = true;

        /// <summary> 收到完成OFF指令讀取完成 </summary>
        private void FpComplete_ReadSeriesDataComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            if (pointValue.Count > 0)
            {
                // The awaited value here is "0", the opposite of Receive; any other reply, such as
                // "1", keeps the poll running.
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    if (!isComplete)
                    {
                        isComplete = true;

                        arrLog = new ArrayList();
                        arrLog.Add(NotifyGroup.Name + "=>GetCompleteOFF Complete");
                        arrLog.Add(NotifyGroup.Name + "=>Start OFF");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Fatal);

                        // Clearing isStartOFF before the call lets StartOFFAction send the final
                        // write; setting isComplete first stops the Complete poll at its next
                        // check.
                        isStartOFF = false;
                        StartOFFAction();
                    }
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Dispose()
        {
            // Setting every flag true ends each wait and poll loop at its next check, stops retry
            // workers from resending and makes every handler ignore late replies. No PLC write is
            // sent, so the points keep whatever values were last written.
            isComplete = true;
            isReceive = true;
            isRequestOFF = true;
            isRequestON = true;
            isStartOFF = true;
            isStartON = true;
        }
    }
}
