/*
 * Drives the machine's run and pause handshake with a PLC and starts its periodic reading of
 * device values. A PLC running signal either starts the run path or sets the state to idle and
 * resets the system. PauseON and PauseOFF write 1 or 0 to the PCPaused coil in the OtherParameter
 * group. Each then blocks for up to about five seconds, polling a flag that the matching
 * write-complete handler sets along with the new MState, and retries on a BackgroundWorker if the
 * flag stays false. GetRealTimeReadValue caches several device groups by name and then rereads
 * device values once per second on a background task.
 */
using Common;
using DeviceService;
using DeviceService.Device;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using AutoWeighingSystem.Business.Common.GroupDevice;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 定义 CustomTemplate 模板控件
    /// </summary>
    public partial class CustomTemplate : Control
    {
        #region 功能方法

        /// <summary>
        /// 具体类构造函数
        /// </summary>
        /// <param name="deviceService"></param>
        protected virtual void OnChildConstructors(DeviceService.Device.DeviceService deviceService) { }


        #region PLC Running

        /// <summary>
        /// PLC Running 开启
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void MDPLCRUNNING_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Only the exact text "1" counts as running; any other value, such as "0", goes to
                // the reset branch, and a null argument throws and is only logged below.
                if (ActionEventArgs.ToString() == "1")//PLC启动
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("PLC Running ON,PLC 启动");
                    Log.GetIns().WriteReadmeLog(arrLogLines);
                    OnPLCRunning();
                }
                else//PLC复归
                {
                    // The state is set to IDLE before SystemReset runs, so the reset happens with
                    // the machine already marked idle.
                    MState = AutoWeighingSystem.Business.PropertyUI.RunningState.IDLE;
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("PLC Running OFF,PLC 复归");
                    Log.GetIns().WriteReadmeLog(arrLogLines);
                    SystemReset();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion
        #region PC 暂停 讯号

        /// <summary>
        /// PC 暂停 讯号 ON
        /// </summary>
        private void PauseON()
        {
            try
            {
                // The flag is cleared before the write so that a true left over from an earlier
                // pause cannot end the wait below early.
                isPauseON = false;
                // If the OtherParameter group or the PCPaused device is missing, FirstOrDefault
                // yields null and the member access throws; the catch block only logs it and
                // nothing is written.
                DeviceService.Device.Device DPauseON = this.deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "PCPaused").FirstOrDefault();
                ((FatekProtocolYH)FpPauseON).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.ForceOnCoilDataZone, DPauseON.IO_Address, new string[] { "1" });
                Task t_Wait = new Task(() =>
                {
                    int timeIndex = 0;
                    // With 100 ms steps, the loop runs at most 50 times, about 5000 ms, and stops
                    // early once the completion handler sets isPauseON.
                    while (timeIndex * 100 < 5000)
                    {
                        if (true == isPauseON)
                        {
                            break;
                        }
                        Thread.Sleep(100);//单位:毫秒
                        timeIndex++;
                    }

                });
                t_Wait.Start();
                // Waiting here blocks the calling thread for the whole polling period.
                t_Wait.Wait();
                t_Wait.Dispose();
                // If no write completion arrives in time, PauseON runs again on a worker thread,
                // so the write and wait repeat until the flag is set.
                if (false == isPauseON)
                {
                    BackgroundWorker bkWriteS7 = new BackgroundWorker();
                    bkWriteS7.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        PauseON();
                    };
                    bkWriteS7.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                    };
                    bkWriteS7.RunWorkerAsync();
                }
                else
                    return;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Marks the pause write as done, which ends the polling in PauseON, and switches MState to
        /// Pause.
        /// </summary>
        void FpPauseON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                isPauseON = true;
                MState = AutoWeighingSystem.Business.PropertyUI.RunningState.Pause;
                arrLogLines = new ArrayList();
                arrLogLines.Add("PC 暂停 讯号 ON");
                Log.GetIns().WriteReadmeLog(arrLogLines);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// PC 暂停 讯号 OFF
        /// </summary>
        private void PauseOFF()
        {
            try
            {
                // This is cleared for the same reason as isPauseON in PauseON, so that only a
                // completion arriving after this write is counted.
                isPauseOFF = false;
                // This uses the same PCPaused coil as PauseON, but writes "0" to clear the pause.
                DeviceService.Device.Device DPauseON = this.deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "PCPaused").FirstOrDefault();
                ((FatekProtocolYH)FpPauseOFF).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.ForceOnCoilDataZone, DPauseON.IO_Address, new string[] { "0" });
                Task t_Wait = new Task(() =>
                {
                    int timeIndex = 0;
                    while (timeIndex * 100 < 5000)
                    {
                        if (true == isPauseOFF)
                        {
                            break;
                        }
                        Thread.Sleep(100);//单位:毫秒
                        timeIndex++;
                    }

                });
                t_Wait.Start();
                t_Wait.Wait();
                t_Wait.Dispose();
                // When the wait times out, PauseOFF is retried on a BackgroundWorker in the same
                // way as the ON path.
                if (false == isPauseOFF)
                {
                    BackgroundWorker bkWriteS7 = new BackgroundWorker();
                    bkWriteS7.DoWork += delegate (object send, DoWorkEventArgs args)
                    {
                        PauseOFF();
                    };
                    bkWriteS7.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                    {
                    };
                    bkWriteS7.RunWorkerAsync();
                }
                else
                    return;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Ends the wait in PauseOFF and returns MState to RUNNING, the opposite of the ON handler.
        /// </summary>
        void FpPauseOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                isPauseOFF = true;
                MState = AutoWeighingSystem.Business.PropertyUI.RunningState.RUNNING;
                arrLogLines = new ArrayList();
                arrLogLines.Add("PC 暂停 讯号 OFF");
                Log.GetIns().WriteReadmeLog(arrLogLines);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion

        private void GetRealTimeReadValue()
        {
            try
            {
                // Each group is looked up by name once, and a missing group leaves its field null
                // instead of throwing.
                gScaleValue = this.deviceService.listGroups.Where(g => g.Name == "ScaleValue").ToList().FirstOrDefault();
                gMeasurement = this.deviceService.listGroups.Where(g => g.Name == "Measurement").ToList().FirstOrDefault();
                gAlarm = this.deviceService.listGroups.Where(g => g.Name == "Alarm").ToList().FirstOrDefault();
                gHelixFanAlarm = this.deviceService.listGroups.Where(g => g.Name == "HelixFanAlarm").ToList().FirstOrDefault();
                gHandshake = this.deviceService.listGroups.Where(g => g.Name == "Handshake").ToList().FirstOrDefault();
                gHelixMaterialLevelAlarm = this.deviceService.listGroups.Where(g => g.Name == "HelixMaterialLevelAlarm").ToList().FirstOrDefault();
                gSystemDoubleParameter = this.deviceService.listGroups.Where(g => g.Name == "SystemDoubleParameter").ToList().FirstOrDefault();
                // The loop has no exit condition, so this task keeps reading for as long as the
                // process runs.
                Task task_ReadValue = new Task(() =>
                {
                    //初始化读取设备
                    while (true)
                    {
                        //释放读取的物理资源
                        this.RealTimeReadValue.Dispose();
                        //重新进行读取
                        this.RealTimeReadValue.GetMoreDeviceValue();
                        // This gives about one read cycle per second, plus however long
                        // GetMoreDeviceValue takes.
                        Thread.Sleep(1000);
                    }
                });
                task_ReadValue.Start();
            }
            catch (Exception ex)
            {
                // Only exceptions from the group lookups or from starting the task reach this
                // catch; exceptions inside the running task do not.
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion
    }
}
