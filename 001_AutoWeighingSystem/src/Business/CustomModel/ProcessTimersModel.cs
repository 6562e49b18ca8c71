/*
 * Keeps two shared counters, a batch input time and a mixing time, stored in
 * SystemClass.RealTimeValue.processNotify as BatchTime and MixedTime. Each counter has a
 * DispatcherTimer whose Tick adds 1 about once a second, so after n ticks the field reads n. The
 * Start methods zero their counter and restart the timer, while the Stop methods only halt it and
 * leave the value readable. All state is static, so every caller drives the same two timers.
 */
using System;
using System.Windows.Threading;
using AutoWeighingSystem.Business.Common;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using Common;

namespace AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// 时间统计实体类
    /// </summary>
    public class ProcessTimersModel
    {
        //定义定时器
        private static DispatcherTimer Batchtimer = new DispatcherTimer();
        /// <summary>
        /// Both timers are built when the class is first used and belong to that thread's
        /// dispatcher, so their Tick handlers run on that thread.
        /// </summary>
        private static DispatcherTimer Mixedtimer = new DispatcherTimer();

        /// <summary>
        /// Runs once before the class is first used, so each Tick handler is attached exactly once
        /// and every tick adds exactly 1.
        /// </summary>
        static ProcessTimersModel()
        {
            try
            {
                Batchtimer.Interval = TimeSpan.FromMilliseconds(1000);
                Batchtimer.Tick += Batchtimer_Tick;
                Mixedtimer.Interval = TimeSpan.FromMilliseconds(1000);
                Mixedtimer.Tick += Mixedtimer_Tick;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WinTopError);
            }
        }

        /// <summary>
        /// 投入总时间开始
        /// </summary>
        public static void BatchtimerStart()
        {
            try
            {
                // Stopping, zeroing and then starting makes each call begin a fresh count at 0,
                // even if the timer was already running. For example, BatchTime at 57 drops to 0
                // and reads 1 about a second later.
                Batchtimer.Stop();
                SystemClass.RealTimeValue.processNotify.BatchTime = 0;
                Batchtimer.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WinTopError);
            }
        }

        /// <summary>
        /// 投入总时间暂停
        /// </summary>
        public static void BatchtimerStop()
        {
            try
            {
                // The counter is not reset here, so BatchTime keeps its count until the next
                // BatchtimerStart clears it.
                Batchtimer.Stop();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WinTopError);
            }
        }

        private static void Batchtimer_Tick(object sender, EventArgs e)
        {
            try
            {

                    SystemClass.RealTimeValue.processNotify.BatchTime += 1;
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WinTopError);
            }
        }


        /// <summary>
        /// 密炼总时间开始
        /// </summary>
        public static void MixedtimerStart()
        {
            try
            {
                Mixedtimer.Stop();
                SystemClass.RealTimeValue.processNotify.MixedTime = 0;
                Mixedtimer.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WinTopError);
            }
        }

        /// <summary>
        /// 密炼总时间暂停
        /// </summary>
        public static void MixedtimerStop()
        {
            try
            {
                // Only halts counting and leaves MixedTime at its last value; calling
                // MixedtimerStart afterwards starts again from 0 rather than continuing.
                Mixedtimer.Stop();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WinTopError);
            }
        }

        /// <summary>
        /// 计时器出发事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Mixedtimer_Tick(object sender, EventArgs e)
        {

            try
            {

                SystemClass.RealTimeValue.processNotify.MixedTime += 1;
            }
            catch (Exception)
            {

                SystemClass.RealTimeValue.processNotify.MixedTime += 1;
            }


        }
    }
}
