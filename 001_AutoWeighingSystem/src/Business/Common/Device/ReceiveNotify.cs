/*
 * Waits until one device's PLC point reads a given value, without blocking the caller.
 * DeviceAction starts a BackgroundWorker that reads the single point at NotifyDevice.IO_Address
 * once a second. The response callback compares the first returned value with PointValue; on a
 * match it ends the wait and raises DeviceActionComplete("0") once. InitLoad stops the loop
 * without raising anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AutoWeighingSystem.Business.Common.SystemClass;
using Common;
using System.ComponentModel;
using System.Windows;
using System.Timers;
using DeviceService;

namespace AutoWeighingSystem.Business.Common.Device
{
    public class ReceiveNotify
    {
        //定义动作委托
        public delegate void DeviceActionEventArgs(string ActionEventArgs);             // 控件动作委托
        /// <summary>
        /// Raised with "0" when the point matches, or with "1" immediately when no device was
        /// given.
        /// </summary>
        public event DeviceActionEventArgs DeviceActionComplete = null;          // 控件动作完成后出发此事件

        //定义日志
        private ArrayList arrLog = new ArrayList();

        //PLC通信
        FatekProtocol FpReceive;

        #region 属性变量定义
        private SystemClass.Device NotifyDevice = null;
        //通信信息   
        private string IP = "";
        private string Port = "";
        private string StationNo = "";

        //通信监听
        private string PointValue = "0";
        /// <summary>
        /// True means idle; GetReceiveON sets it false to start a wait, and the callback or
        /// InitLoad sets it true, which ends the worker's loop after its current sleep.
        /// </summary>
        private bool isReceive = true;
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="NotifyDevice"></param>
        /// <param name="IP"></param>
        /// <param name="Port"></param>
        /// <param name="StationNo"></param>
        /// <param name="PointValue"></param>
        public ReceiveNotify(SystemClass.Device NotifyDevice, string IP, string Port, string StationNo, string PointValue)
        {
            this.NotifyDevice = NotifyDevice;
            this.IP = IP;
            this.Port = Port;
            this.StationNo = StationNo;
            this.PointValue = PointValue;
            FpReceive = new FatekProtocol();
            FpReceive.ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(FpReceive_ReadSeriesDataComplete);
        }

        /// <summary>
        /// 根据获取信息对设备执行相应动作
        /// </summary>
        public void DeviceAction()
        {
            try
            {
                if (NotifyDevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(NotifyDevice.Title + "=>Start");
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
        /// Stops any running wait: the loop exits at its next check, and later matching responses
        /// are ignored because the callback only acts while isReceive is false.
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
                // RunWorkerAsync returns at once, so DeviceAction returns while polling continues
                // on another thread.
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        // An exception from ReadSeriesData or int.Parse ends this loop;
                        // BackgroundWorker hands it to RunWorkerCompleted, which only disposes the
                        // worker, so no completion is raised.
                        while (!isReceive)
                        {
                            FpReceive.ReadSeriesData(IP, int.Parse(Port), StationNo, CommandCode.DateReading, NotifyDevice.IO_Address, 1);
                            System.Threading.Thread.Sleep(1000);
                        }
                    };
                    bw.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        void FpReceive_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            if (pointValue.Count > 0)
            {
                // Only the first returned value is compared, by exact string match; with
                // PointValue "1", a response {X:"1"} completes the wait and {X:"0"} keeps polling.
                if (pointValue[pointValue.Keys.First()] == PointValue)
                {
                    // Prevents a second completion from a response that arrives after the wait has
                    // ended.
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
