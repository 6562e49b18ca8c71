/*
 * Watches a two-point handshake on a PLC for one group. The constructor starts two endless
 * background polls, one for the group's device titled "Signal" and one for "Handshake". Each poll
 * reads its single point once a second through its own FatekProtocol instance. Both instances
 * report into Fp_ReadSeriesDataComplete, which records each point as on or off in pointAddress
 * under pointLock and turns SignalChange on when at least two recorded points are on. SignalChange
 * raises DeviceActionComplete("0") only on its off-to-on edge, so after one notification either
 * InitLoad runs or a point must drop before another can fire.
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

namespace AutoWeighingSystem.Business.Common.Device
{
    public class MonitorNotify
    {
        #region 变量

        //定义信号通知信息
        private Group NotifyGroup = null;
        //定义PLC通信配置信息
        private string IP = "";//IP地址
        private string Port = "";//端口
        private string StationNo = "";//站号
        //设备点位
        private Dictionary<string, bool> pointAddress = new Dictionary<string, bool>();
        /// <summary>
        /// Guards pointAddress, which the two polling tasks, the read callback and InitLoad all
        /// use; SignalChange is only ever set while this lock is held.
        /// </summary>
        private readonly object pointLock = new object();
        //定义动作通知 
        public delegate void DeviceActionEventArgs(string ActionEventArgs);             // 信号动作委托
        /// <summary>
        /// Raised with "0" when both points come on together; handlers run inside the read callback
        /// while pointLock is held.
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
        /// Edge-triggered: setting the same value again does nothing, so polls that keep both
        /// points on log and notify only once. Example: Signal on, then Handshake on gives false
        /// then true and one event; a later Signal off sets false and logs OFF without an event.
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
                        arrLog = new ArrayList();
                        arrLog.Add(NotifyGroup.Name + "=>Signal Handshake ON Complete");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PORTS);
                        if (DeviceActionComplete != null)
                        {
                            DeviceActionComplete("0");
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(NotifyGroup.Name + "=>Signal Handshake  OFF Complete");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PORTS);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 【构造函数】
        /// 建立PLC控制信息
        /// </summary>
        /// <param name="NotifyGroup"></param>
        /// <param name="IP"></param>
        /// <param name="Port"></param>
        /// <param name="StationNo"></param>
        public MonitorNotify(Group NotifyGroup, string IP, string Port, string StationNo)
        {
            this.NotifyGroup = NotifyGroup;
            this.IP = IP;
            this.Port = Port;
            this.StationNo = StationNo;

            //启动读寄存器监听
            FpSignal = new FatekProtocol();
            // Both readers share one callback; the point address in each response tells the
            // callback which entry of pointAddress to update.
            FpSignal.ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(Fp_ReadSeriesDataComplete);
            FpHandshake = new FatekProtocol();
            FpHandshake.ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(Fp_ReadSeriesDataComplete);
            // Polling starts here, so reads begin as soon as the object exists; there is no
            // separate start or stop call.
            GetSignal();
            GetHandshake();
        }

        #region 信号点开始
        private void GetSignal()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(NotifyGroup.Name + "=>GetSignal ");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PORTS);
                Task task = new Task(() =>
                {
                    // If no device has the title Signal, ss is null and the task ends with an
                    // exception before polling; the outer catch only covers creating and starting
                    // the task, not the work inside it.
                    SystemClass.Device ss = NotifyGroup.listDevices.Where(t => t.Title == "Signal").FirstOrDefault();
                    lock (pointLock)
                    {
                        // The entry starts as off; if both devices share one address only one
                        // entry exists, and the two-point rule in the callback cannot be met.
                        if (!pointAddress.ContainsKey(ss.IO_Address))
                        {
                            pointAddress.Add(ss.IO_Address, false);
                        }
                    }
                    while (true)
                    {
                        try
                        {
                            // A failed read, including a Port that int.Parse rejects, is logged
                            // and retried after the one-second sleep; the loop never exits.
                            FpSignal.ReadSeriesData(IP, int.Parse(Port), StationNo, CommandCode.DateReading, ss.IO_Address, 1);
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
                arrLog.Add(NotifyGroup.Name + "=>GetHandshake");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PORTS);
                Task task = new Task(() =>
                {
                    // Same pattern as GetSignal for the device titled Handshake, polled through
                    // its own instance FpHandshake.
                    SystemClass.Device hs = NotifyGroup.listDevices.Where(t => t.Title == "Handshake").FirstOrDefault();
                    lock (pointLock)
                    {
                        if (!pointAddress.ContainsKey(hs.IO_Address))
                        {
                            pointAddress.Add(hs.IO_Address, false);
                        }
                    }
                    while (true)
                    {
                        try
                        {
                            FpHandshake.ReadSeriesData(IP, int.Parse(Port), StationNo, CommandCode.DateReading, hs.IO_Address, 1);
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
                lock (pointLock)
                {
                if (pointValue.Count > 0)
                {
                    if (pointAddress.Count > 0)
                    {
                        // Only the first key of the response is used, and addresses not registered
                        // by the pollers are ignored.
                        if (pointAddress.ContainsKey(pointValue.Keys.FirstOrDefault()))
                        {
                            // A point counts as on only when its value is exactly "1"; any other
                            // text counts as off.
                            this.pointAddress[pointValue.Keys.FirstOrDefault()] = (pointValue[pointValue.Keys.FirstOrDefault()].ToString() == "1" ? true : false);
                            IEnumerable<KeyValuePair<string, bool>> pairs = from pair in pointAddress where pointAddress[pair.Key] == true select pair;
                            // Counts every on entry, so with the two registered points both must
                            // be on. Example: {Signal:true, Handshake:false} gives 1 and
                            // SignalChange false; both true gives 2 and true.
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
            // Holding the lock keeps a read callback from setting the state again partway through
            // the reset.
            lock (pointLock)
            {
                // Clearing first logs the OFF transition if it was on and re-arms the edge, so the
                // next time both points are on raises DeviceActionComplete again.
                this.SignalChange = false;
                // Iterates a copy of the keys so the dictionary can be written inside the loop.
                foreach (string keys in pointAddress.Keys.ToList())
                {
                    pointAddress[keys] = false;
                }
            }
        }
        #endregion
    }

}
