/*
 * Waits until any one of a group's PLC points reads a given value. DeviceAction polls every device
 * address in the group once a second with ReadMixedData and blocks the calling thread until the
 * loop ends. The response callback ends the wait on a match and raises DeviceActionComplete("0")
 * once. InitLoad also ends the wait, but raises nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AutoWeighingSystem.Business.Common.SystemClass;
using System.Threading.Tasks;
using Common;
using System.Windows;
using System.Timers;
using DeviceService;

namespace AutoWeighingSystem.Business.Common.Device
{
    /// <summary>
    /// (通用)等待多个点位中任一点位达到指定值
    /// </summary>
    public class ReceiveMixedNotify
    {
        //定义动作委托
        public delegate void DeviceActionEventArgs(string ActionEventArgs);             // 控件动作委托
        /// <summary>
        /// Raised with "0" on a match, or with "1" at once when there is no group or device list.
        /// </summary>
        public event DeviceActionEventArgs DeviceActionComplete = null;          // 控件动作完成后出发此事件

        //定义日志
        private ArrayList arrLog = new ArrayList();

        //PLC通信
        FatekProtocol FpReceive;

        #region 属性变量定义
        private Group NotifyGroup = null;
        //通信信息   
        private string IP = "";
        private string Port = "";
        private string StationNo = "";

        //通信监听
        private string PointValue = "0";
        /// <summary>
        /// True means no wait is active; GetReceiveON sets it false, and either the callback or
        /// InitLoad sets it back, which stops the polling loop.
        /// </summary>
        private bool isReceive = true;
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="NotifyGroup"></param>
        /// <param name="IP"></param>
        /// <param name="Port"></param>
        /// <param name="StationNo"></param>
        /// <param name="PointValue"></param>
        public ReceiveMixedNotify(Group NotifyGroup, string IP, string Port, string StationNo, string PointValue)
        {
            this.NotifyGroup = NotifyGroup;
            this.IP = IP;
            this.Port = Port;
            this.StationNo = StationNo;
            this.PointValue = PointValue;
            FpReceive = new FatekProtocol();
            FpReceive.ReadMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpReceive_ReadMixedDataComplete);
        }

        /// <summary>
        /// 根据获取信息对设备执行相应动作
        /// </summary>
        public void DeviceAction()
        {
            try
            {
                if (NotifyGroup != null && NotifyGroup.listDevices != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(NotifyGroup.Name + "=>Start");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PORTS);
                    //开启读寄存器监听
                    GetReceiveON();
                }
                else
                {
                    DeviceActionComplete("1");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 处理初始化
        /// </summary>
        public void InitLoad()
        {
            this.isReceive = true;
        }

        /// <summary>
        /// 等待信号ON
        /// </summary>
        private void GetReceiveON()
        {
            try
            {
                this.isReceive = false;
                // The task is waited on right after starting, so DeviceAction does not return
                // until the loop ends. A read exception faults the task, Wait rethrows it as an
                // AggregateException, and the catch below logs it without raising
                // DeviceActionComplete.
                using (Task task = new Task(() =>
                {
                    while (!isReceive)
                    {
                        // The address list is rebuilt from NotifyGroup on every poll.
                        FpReceive.ReadMixedData(IP, int.Parse(Port), StationNo, CommandCode.PLC, NotifyGroup.listDevices.Select(addr => addr.IO_Address).ToArray());
                        System.Threading.Thread.Sleep(1000);
                    }
                }))
                {
                    task.Start();
                    task.Wait();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        void FpReceive_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            if (pointValue.Count > 0)
            {
                // Matches by exact string equality with PointValue. Example: PointValue "1" and
                // response {A:"0", B:"1"} selects B, so the wait completes; {A:"0", B:"0"} keeps
                // waiting.
                IEnumerable<KeyValuePair<string, string>> pair = from pairs in pointValue where pointValue[pairs.Key] == PointValue select pairs;
                if (pair.Count() > 0)
                {
                    // Checking the flag keeps a late response from raising a second completion for
                    // the same wait.
                    if (!this.isReceive)
                    {
                        this.isReceive = true;
                        arrLog = new ArrayList();
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PORTS);
                        DeviceActionComplete("0");
                    }
                }
            }
        }
    }
}
