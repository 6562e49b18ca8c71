/*
 * Watches a group's start handshake on a PLC. The constructor launches two endless polls, one for
 * the device titled "Start" and one for "Request", each reading its single point once a second
 * through its own FatekProtocol instance. Both report into Fp_ReadSeriesDataComplete, which
 * records each point as on or off in pointAddress and turns SignalChange on when at least two
 * recorded points are on. SignalChange raises DeviceActionComplete("0") only on its off-to-on
 * edge, and InitLoad resets every point and the edge. Access to pointAddress locks on the
 * dictionary itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceService;
using System.Timers;
using System.Collections;
using AutoWeighingSystem.Business.Common.SystemClass;
using System.Threading.Tasks;
using Common;
using System.Windows;

namespace AutoWeighingSystem.Business.Common.GroupDevice
{
    /// <summary>
    /// PLC启动信号监控
    /// </summary>
    public class PLCRequestHandshake
    {
        #region 变量

        //定义信号通知信息
        private Group NotifyGroup = null;
        //定义PLC通信配置信息
        private string IP = "";//IP地址
        /// <summary>
        /// Replaced by the constructor argument; being an int, it is passed to the reader without
        /// parsing.
        /// </summary>
        private int Port = 500;//端口
        private string StationNo = "";//站号
        //设备点位
        private Dictionary<string, bool> pointAddress = new Dictionary<string, bool>();
        //定义动作通知 
        public delegate void DeviceActionEventArgs(string ActionEventArgs);             // 信号动作委托
        /// <summary>
        /// Raised with "0" when Start and Request are both on; it runs inside the read callback
        /// while pointAddress is locked.
        /// </summary>
        public event DeviceActionEventArgs DeviceActionComplete = null;          // 信号灯动作完成后出发此事件

        //定义日志
        private ArrayList arrLog = new ArrayList();
        #endregion

        #region 寄存器接口定义
        FatekProtocol FpSignal;
        FatekProtocol FpHandshake;

        private bool _SignalChange = false;
        /// <summary>
        /// Only a real change is acted on, so a steady on state notifies once. Example: Start on,
        /// then Request on gives one event; Request off afterwards logs OFF and re-arms.
        /// </summary>
        private bool SignalChange
        {
            get { return _SignalChange; }
            set
            {
                if (_SignalChange != value)
                {
                    _SignalChange = value;
                    if (value)
                    {
                        #region 开始信号:接收请求拿料信号
                        arrLog = new ArrayList();
                        arrLog.Add(NotifyGroup.Name + "=>Start Request ON Complete");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PORTS);
                        if (DeviceActionComplete != null)
                        {
                            DeviceActionComplete("0");
                        }
                        #endregion
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(NotifyGroup.Name + "=>Start Request OFF Complete");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PORTS);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="NotifyGroup"></param>
        /// <param name="IP"></param>
        /// <param name="Port"></param>
        /// <param name="StationNo"></param>
        public PLCRequestHandshake(Group NotifyGroup, string IP, int Port, string StationNo)
        {
            this.NotifyGroup = NotifyGroup;
            this.IP = IP;
            this.Port = Port;
            this.StationNo = StationNo;

            //启动读寄存器监听
            FpSignal = new FatekProtocol();
            FpSignal.ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(Fp_ReadSeriesDataComplete);
            FpHandshake = new FatekProtocol();
            FpHandshake.ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(Fp_ReadSeriesDataComplete);
            // Polling starts at construction and has no stop call; both loops keep running for as
            // long as the process does.
            GetSignal();
            GetHandshake();
        }

        #region 开始位信号
        private void GetSignal()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(NotifyGroup.Name + "=>GetStart ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PORTS);
                Task task = new Task(() =>
                {
                    // A group with no Start device leaves ss null, and the task ends with an
                    // exception before any read; the outer try covers only starting the task, so
                    // it does not catch this.
                    SystemClass.Device ss = NotifyGroup.listDevices.Where(t => t.Title == "Start").FirstOrDefault();
                    // Without braces the lock covers just the following if statement, which is the
                    // only code here that touches the dictionary.
                    lock (pointAddress)
                    if (!pointAddress.ContainsKey(ss.IO_Address))
                    {
                        pointAddress.Add(ss.IO_Address, false);
                    }
                    while (true)
                    {
                        try
                        {
                            // Read failures are logged and retried after the sleep; the loop has
                            // no exit.
                            FpSignal.ReadSeriesData(IP, Port, StationNo, CommandCode.DateReading, ss.IO_Address, 1);
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        private void GetHandshake()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(NotifyGroup.Name + "=>GetRequest");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PORTS);
                Task task = new Task(() =>
                {
                    // Mirrors GetSignal for the device titled Request, using FpHandshake.
                    SystemClass.Device hs = NotifyGroup.listDevices.Where(t => t.Title == "Request").FirstOrDefault();
                    lock (pointAddress)
                    if (!pointAddress.ContainsKey(hs.IO_Address))
                    {
                        pointAddress.Add(hs.IO_Address, false);
                    }
                    while (true)
                    {
                        try
                        {
                            FpHandshake.ReadSeriesData(IP, Port, StationNo, CommandCode.DateReading, hs.IO_Address, 1);
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        void Fp_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue.Count > 0)
                {
                    // The lock spans the whole following if, so updating the entry, counting on
                    // points and setting SignalChange happen together.
                    lock (pointAddress)
                    if (pointAddress.Count > 0)
                    {
                        if (pointAddress.ContainsKey(pointValue.Keys.FirstOrDefault()))
                        {
                            // Only the first key of the response is used; a value of exactly "1"
                            // is on and anything else is off. Unregistered addresses are skipped.
                            this.pointAddress[pointValue.Keys.FirstOrDefault()] = (pointValue[pointValue.Keys.FirstOrDefault()].ToString() == "1" ? true : false);
                            IEnumerable<KeyValuePair<string, bool>> pairs = from pair in pointAddress where pointAddress[pair.Key] == true select pair;
                            // With both points registered, Start and Request must be on together:
                            // {Start:true, Request:false} gives 1 and off; both true gives 2 and
                            // on. If both devices share one address, only one entry exists and
                            // this is never reached.
                            if (pairs.Count() >= 2)
                            {
                                this.SignalChange = true;
                            }
                            else
                            {
                                this.SignalChange = false;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 附属处理
        /// </summary>
        public void InitLoad()
        {
            // Locks the same dictionary as the callback, so a response cannot set the state again
            // partway through the reset.
            lock (pointAddress)
            {
                // Clearing SignalChange first logs OFF if it was on, and lets the next pair of on
                // signals raise the event again.
                this.SignalChange = false;
                // Loops over a copied key list so entries can be assigned inside the loop.
                foreach (string keys in pointAddress.Keys.ToList())
                {
                    pointAddress[keys] = false;
                }
            }
        }
        #endregion
    }

}
