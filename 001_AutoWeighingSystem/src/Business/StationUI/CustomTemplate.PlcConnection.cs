/*
 * Tracks the PLC connection for a station control and starts polling device values in the
 * background. A loopback callback that carries any point values marks the PLC as connected and
 * passes that to the status handler. When the status handler is told the link is lost, it switches
 * the control to an error look on the Start button's dispatcher thread. The polling method caches
 * four named device groups and then starts an endless task that refreshes values about once a
 * second.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;


using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.Weighing;

using AutoScale.BLL;



using System.Windows.Automation;


using DeviceService.Plc;
using DeviceService.Device;
using AutoScale.BLL.DAL;

using Common;
using DeviceService.Data;
using System.Windows.Media.Animation;
using AutoWeighingSystem.Business.Common;
using AutoScale.COMTRADE;
using AutoScale.COMTRADE.Model;
using AutoWeighingSystem.Business.AlarmModule;
using AutoScale.BLL.DAL.Model;
using AutoScale.WeighingResult;
using AutoWeighingSystem.Business.Common.PLCModeUpdate;
using AutoWeighingSystem.Business.Common.FrmCertificateMessage;
using AutoScale.Model;


namespace AutoWeighingSystem.Business.StationUI
{
    public partial class CustomTemplate : Control
    {
        /// <summary>
        /// PLC通讯状态
        /// </summary>
        private void FpConnectionStatus_LoopBackComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // An empty dictionary is treated as no reply, so nothing changes; only a non-empty
                // loopback counts as a live connection.
                if (pointValue.Count > 0)
                {
                    isState = true;
                    isPLCStateChange(true);
                }
            }
            catch (Exception ex)
            {
               global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.TXT);
            }
        }

        /// <summary>
        /// PLC异常状态修改状态颜色
        /// </summary>
        private void isPLCStateChange(bool isConnection)
        {
            try
            {

                if (isConnection)
                {
                    if (runningState == RunningState.Error)
                    {
                        // Assigning MState to itself runs its setter again with the unchanged
                        // value; this is the only step taken here when the link returns while in
                        // Error.
                        MState = MState;
                    }
                }
                else
                {
                    // This guard stops repeated disconnect reports from marshalling the same error
                    // update again and again.
                    if (runningState != RunningState.Error)
                    {
                        // If btnStart is null, no error state is set at all and runningState keeps
                        // its old value.
                        if (btnStart != null)
                        {
                            btnStart.Dispatcher.Invoke(new Action(() =>
                            {
                                this.TitleName = "ERROR";
                                this.runningState = RunningState.Error;
                                this.btnEnable = false;
                                this.b_Color = new SolidColorBrush(Color.FromRgb((byte)255, (byte)0, (byte)0));
                                this.f_Color = new SolidColorBrush(Colors.White);
                            }));
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.TXT);
            }
        }

        /// <summary>
        /// 实时读取设备相关属性值
        /// </summary>
        private void GetRealTimeReadValue()
        {
            try
            {
                // FirstOrDefault leaves each group field null when no group has that name.
                this.gScaleValue = this.deviceService.listGroups.Where(g => g.Name == "ScaleValue").ToList().FirstOrDefault();
                this.gMeasurement = this.deviceService.listGroups.Where(g => g.Name == "Measurement").ToList().FirstOrDefault();
                this.gAlarm = this.deviceService.listGroups.Where(g => g.Name == "Alarm").ToList().FirstOrDefault();
                this.gHandshake = this.deviceService.listGroups.Where(g => g.Name == "Handshake").ToList().FirstOrDefault();

                // The surrounding catch only covers the group lookups and the task start, so an
                // exception thrown inside the loop ends the task instead.
                Task tsk = new Task(() =>
                {
                    while (true)
                    {
                        // Each cycle disposes and then reads again, and the one-second sleep makes
                        // each cycle last one second plus the read time.
                        RealTimeReadValue.Dispose();
                        RealTimeReadValue.GetMoreDeviceValue();
                        System.Threading.Thread.Sleep(1000);
                    }
                });
                tsk.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.TXT);
            }
        }
    }
}
