/*
 * Multi-section rubber scale machine that adds mixer control. A MixerStation is created after the
 * base setup. On a mixer reset, the current process notification is disposed before the mixer
 * reset handshake runs, and any error is logged.
 */
using System;
using AutoWeighingSystem.Business.Scales;
using Common;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 多段胶料秤机台，带密炼机控制（密炼机复归）
    /// </summary>
    public class MSRCMachine : MSRMachine
    {
        /// <summary>
        /// 密炼机服务类
        /// </summary>
        protected MixerStation mixerStation;

        protected override void OnChildConstructors(DeviceService.Device.DeviceService deviceService)
        {
            // Base setup runs first, so the inherited setup is done before the mixer station
            // exists.
            base.OnChildConstructors(deviceService);
            mixerStation = new MixerStation();
        }

        /// <summary>
        /// 密炼机复归：清除当前工艺，执行密炼机复归交握
        /// </summary>
        public override void OnMixerReset()
        {
            try
            {
                SystemClass.RealTimeValue.processNotify.Dispose();
                mixerStation.ProcessResetRun();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
    }
}
