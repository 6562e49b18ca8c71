/*
 * Holds the device connection, events and handshake points of a WPF UserControl that runs an
 * automatic scale; the instance fields declared here are the state the rest of the class shares.
 * Callers subscribe to the metering, discharge, middle check, middle discharge and measurement
 * events, which the class raises through private delegate fields. Twelve write-only switches turn
 * measurement on or off per channel, and each switch makes a call only when its value actually
 * changes. The handshake fields fall into two groups. Formula download and weighing upload use a
 * PLCRepuestHandshake with FatekProtocol points. Metering start, discharge and middle discharge
 * each use a PCRequestHandshake with a Group, plus a MoreDeviceRead for discharge requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DeviceService.Device;
using DeviceService.Handshake;
using DeviceService;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.GroupDevice;
using System.Windows.Media.Animation;
using AutoWeighingSystem.Business.WindowsForm;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.PropertyUI;
using System.Windows.Threading;

namespace AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// AutomaticScales.xaml 的交互逻辑
    /// </summary>
    public partial class AutomaticScales : UserControl, IDisposable
    {
        #region 定义全局变量
        /// <summary>
        /// 设备实例
        /// </summary>
        private DeviceService.Device.DeviceService deviceService;

        /// <summary>
        /// 实时数据通知类
        /// </summary>
        private ScaleRealTimeNotify RealTimeValue;

        /// <summary>
        /// 系统参数
        /// </summary>
        private SystemParameterModel systemParameterModel;
        /// <summary>
        /// 放灰的时候弹出一个窗口
        /// </summary>
        private DischargeAffirm dischargeAffirm;
        /// <summary>
        /// 日志记录
        /// </summary>
        private ArrayList arrLog;

        /// <summary>
        /// 启动配料
        /// </summary>
        private ScaleActionEventArgs meteringStart;
        /// <summary>
        /// The explicit add and remove accessors store subscribers in the private meteringStart
        /// field, so the class raises this event by invoking that field rather than the event name.
        /// Under delegate combination rules, removing the last handler leaves the field null, so
        /// each raise needs a null check. Removing a handler that was never added leaves the field
        /// unchanged.
        /// </summary>
        public event ScaleActionEventArgs MeteringStart { add { meteringStart += value; } remove { meteringStart -= value; } }

        /// <summary>
        /// 完成配料
        /// </summary>
        private ScaleActionEventArgs meteringComplete;
        /// <summary>
        /// Shares the ScaleActionEventArgs delegate type with the other scale events, so one method
        /// with that signature can be attached to start and complete events alike.
        /// </summary>
        public event ScaleActionEventArgs MeteringComplete { add { meteringComplete += value; } remove { meteringComplete -= value; } }

        /// <summary>
        /// 启动放灰
        /// </summary>
        private ScaleActionEventArgs dischargeStart;
        public event ScaleActionEventArgs DischargeStart { add { dischargeStart += value; } remove { dischargeStart -= value; } }

        /// <summary>
        /// 完成放灰
        /// </summary>
        private ScaleActionEventArgs dischargeComplete;
        /// <summary>
        /// Each event keeps its own backing delegate, so handlers added to DischargeStart are never
        /// invoked through dischargeComplete.
        /// </summary>
        public event ScaleActionEventArgs DischargeComplete { add { dischargeComplete += value; } remove { dischargeComplete -= value; } }

        /// <summary>
        /// 复位放灰信号
        /// </summary>
        private ScaleActionEventArgs dischargeFlagWriteComplete;
        /// <summary>
        /// The backing field is dischargeFlagWriteComplete, and raising this event has to go
        /// through that exact field, as with the other events.
        /// </summary>
        public event ScaleActionEventArgs DischargeFlagWriteComplete { add { dischargeFlagWriteComplete += value; } remove { dischargeFlagWriteComplete -= value; } }

        /// <summary>
        /// 启动中间抽查
        /// </summary>
        private ScaleActionEventArgs middleCheckStart;
        /// <summary>
        /// The middle check follows the same start and complete split as metering and discharge, so
        /// a subscriber that needs both ends of the cycle attaches to both events.
        /// </summary>
        public event ScaleActionEventArgs MiddleCheckStart { add { middleCheckStart += value; } remove { middleCheckStart -= value; } }

        /// <summary>
        /// 完成中间抽查
        /// </summary>
        private ScaleActionEventArgs middleCheckComplete;
        public event ScaleActionEventArgs MiddleCheckComplete { add { middleCheckComplete += value; } remove { middleCheckComplete -= value; } }

        /// <summary>
        /// 启动中间放灰
        /// </summary>
        private ScaleActionEventArgs middleDischargeStart;
        /// <summary>
        /// Middle discharge has its own pair of backing fields, separate from dischargeStart and
        /// dischargeComplete, so handlers for the ordinary discharge are not reached through these.
        /// </summary>
        public event ScaleActionEventArgs MiddleDischargeStart { add { middleDischargeStart += value; } remove { middleDischargeStart -= value; } }

        /// <summary>
        /// 完成中间放灰
        /// </summary>
        private ScaleActionEventArgs middleDischargeComplete;
        public event ScaleActionEventArgs MiddleDischargeComplete { add { middleDischargeComplete += value; } remove { middleDischargeComplete -= value; } }



        /// <summary>
        /// 测量值启动
        /// </summary>
        private MeasurementActionEventArgs measurementONComplete;
        /// <summary>
        /// Uses MeasurementActionEventArgs instead of ScaleActionEventArgs; a delegate instance of
        /// one type cannot be added to the other event, even when the method signatures match.
        /// </summary>
        public event MeasurementActionEventArgs MeasurementONComplete { add { measurementONComplete += value; } remove { measurementONComplete -= value; } }

        /// <summary>
        /// 测量值关闭
        /// </summary>
        private MeasurementActionEventArgs measurementOFFComplete;
        /// <summary>
        /// Subscribers added here are separate from those of MeasurementONComplete, so hearing both
        /// the on and off results takes two subscriptions.
        /// </summary>
        public event MeasurementActionEventArgs MeasurementOFFComplete { add { measurementOFFComplete += value; } remove { measurementOFFComplete -= value; } }


        /// <summary>
        /// 记录每一桶原材料称量值
        /// </summary>
        public event WeighingRecordEventArgs WeighingRecord;
        #endregion

        #region 定义测量值开关
        /// <summary>
        /// 测量值开关
        /// </summary>
        public bool Measurement_NO_1
        {
            // Write-only: there is no getter, so callers cannot read back a channel's state. The
            // stored _Measurement_NO_1 is readable only inside the class.
            set
            {
                // Assigning the value already stored makes no call, so repeated writes of the same
                // state send nothing. For example, with false stored, setting true calls
                // MeasurementON(1) and stores true. Setting true again does nothing, and setting
                // false then calls MeasurementOFF(1).
                if (_Measurement_NO_1 != value)
                {
                    if (value)
                    {
                        MeasurementON(1);
                    }
                    else
                    {
                        MeasurementOFF(1);
                    }
                    // The flag is updated only after MeasurementON or MeasurementOFF returns. If
                    // that call throws, the stored value stays as it was, and the next assignment
                    // of the same value tries the call again.
                    _Measurement_NO_1 = value;
                }
            }
        }
        /// <summary>
        /// Channels 2 to 12 repeat channel 1, each with its own backing field and its channel
        /// number written as a literal. When adding or changing a channel, keep the number passed
        /// to MeasurementON and MeasurementOFF in step with the field it guards, or one channel's
        /// stored state would gate another channel's calls.
        /// </summary>
        public bool Measurement_NO_2
        {
            set
            {
                if (_Measurement_NO_2 != value)
                {
                    if (value)
                    {
                        MeasurementON(2);
                    }
                    else
                    {
                        MeasurementOFF(2);
                    }
                    _Measurement_NO_2 = value;
                }
            }
        }
        public bool Measurement_NO_3
        {
            set
            {
                if (_Measurement_NO_3 != value)
                {
                    if (value)
                    {
                        MeasurementON(3);
                    }
                    else
                    {
                        MeasurementOFF(3);
                    }
                    _Measurement_NO_3 = value;
                }
            }
        }
        public bool Measurement_NO_4
        {
            set
            {
                if (_Measurement_NO_4 != value)
                {
                    if (value)
                    {
                        MeasurementON(4);
                    }
                    else
                    {
                        MeasurementOFF(4);
                    }
                    _Measurement_NO_4 = value;
                }
            }
        }
        public bool Measurement_NO_5
        {
            set
            {
                if (_Measurement_NO_5 != value)
                {
                    if (value)
                    {
                        MeasurementON(5);
                    }
                    else
                    {
                        MeasurementOFF(5);
                    }
                    _Measurement_NO_5 = value;
                }
            }
        }
        public bool Measurement_NO_6
        {
            set
            {
                if (_Measurement_NO_6 != value)
                {
                    if (value)
                    {
                        MeasurementON(6);
                    }
                    else
                    {
                        MeasurementOFF(6);
                    }
                    _Measurement_NO_6 = value;
                }
            }
        }
        public bool Measurement_NO_7
        {
            set
            {
                if (_Measurement_NO_7 != value)
                {
                    if (value)
                    {
                        MeasurementON(7);
                    }
                    else
                    {
                        MeasurementOFF(7);
                    }
                    _Measurement_NO_7 = value;
                }
            }
        }
        public bool Measurement_NO_8
        {
            set
            {
                if (_Measurement_NO_8 != value)
                {
                    if (value)
                    {
                        MeasurementON(8);
                    }
                    else
                    {
                        MeasurementOFF(8);
                    }
                    _Measurement_NO_8 = value;
                }
            }
        }
        public bool Measurement_NO_9
        {
            set
            {
                if (_Measurement_NO_9 != value)
                {
                    if (value)
                    {
                        MeasurementON(9);
                    }
                    else
                    {
                        MeasurementOFF(9);
                    }
                    _Measurement_NO_9 = value;
                }
            }
        }
        public bool Measurement_NO_10
        {
            set
            {
                if (_Measurement_NO_10 != value)
                {
                    if (value)
                    {
                        MeasurementON(10);
                    }
                    else
                    {
                        MeasurementOFF(10);
                    }
                    _Measurement_NO_10 = value;
                }
            }
        }
        public bool Measurement_NO_11
        {
            set
            {
                if (_Measurement_NO_11 != value)
                {
                    if (value)
                    {
                        MeasurementON(11);
                    }
                    else
                    {
                        MeasurementOFF(11);
                    }
                    _Measurement_NO_11 = value;
                }
            }
        }
        /// <summary>
        /// Channel 12 is the last switch, so no property here passes a number above 12 or below 1
        /// to MeasurementON or MeasurementOFF.
        /// </summary>
        public bool Measurement_NO_12
        {
            set
            {
                if (_Measurement_NO_12 != value)
                {
                    if (value)
                    {
                        MeasurementON(12);
                    }
                    else
                    {
                        MeasurementOFF(12);
                    }
                    _Measurement_NO_12 = value;
                }
            }
        }
        #endregion

        private ScaleGroupParamModel scaleGroupParamModel;

        #region 定义配方读取握手信号

        /// <summary>
        /// 配方读取握手
        /// </summary>
        public PLCRepuestHandshake H_DownLoadFormula;

        /// <summary>
        /// 配方读取开启
        /// </summary>
        private FatekProtocol FpDownloadON;

        /// <summary>
        /// 通道编号
        /// </summary>
        private FatekProtocol FpDownloadConduitNo;

        /// <summary>
        /// 给定值
        /// </summary>
        private FatekProtocol FpDownloadSetValue;

        /// <summary>
        /// 快加速度
        /// </summary>
        private FatekProtocol FpDownloadSpeed1;

        /// <summary>
        /// 落差值
        /// </summary>
        private FatekProtocol FpDownloadDrop;

        /// <summary>
        /// 关断值
        /// </summary>
        private FatekProtocol FpDownloadStopValue;

        /// <summary>
        /// 超差上限
        /// </summary>
        private FatekProtocol FpDownloadOverproofUp;

        /// <summary>
        /// 超差下限
        /// </summary>
        private FatekProtocol FpDownloadOverproofDown;

        /// <summary>
        /// 区号
        /// </summary>
        private FatekProtocol FpDownloadAreaNo;

        /// <summary>
        /// 桶号
        /// </summary>
        private FatekProtocol FpDownloadBarrelNo;

        /// <summary>
        /// 进位标志
        /// </summary>
        private FatekProtocol FpDownloadInch;
        /// <summary>
        /// 配方下载完成
        /// </summary>
        private FatekProtocol FpDownloadOFF;

        #endregion

        /// <summary>
        /// 配方集合类
        /// </summary>
        private List<FormulaSetCompleteModel> listFormula;
  
        #region 定义数据上传握手信息

        /// <summary>
        /// 称量数据上传握手
        /// </summary>
        public PLCRepuestHandshake H_UploadWeighing;

        /// <summary>
        /// 数据上传启动
        /// </summary>
        private FatekProtocol FpUpLoadON;

        /// <summary>
        /// One of the four FatekProtocol points kept for the weighing upload, sitting between the
        /// start point FpUpLoadON and the data point FpUpLoad.
        /// </summary>
        private FatekProtocol FpUpLoadSpeed;

        /// <summary>
        /// 数据上传
        /// </summary>
        private FatekProtocol FpUpLoad;

        /// <summary>
        /// 数据上传完成复位
        /// </summary>
        private FatekProtocol FpUpLoadOFF;

        #endregion

        #region 启动配料

        /// <summary>
        /// 启动称量标记
        /// </summary>
        private FatekProtocol FpMeteringFlag;

        /// <summary>
        /// 配比通道
        /// </summary>
        private Group MeteringStartGroup;

        /// <summary>
        /// 启动配料握手
        /// </summary>
        private PCRequestHandshake H_MeteringStart;

        #endregion

        #region 放灰

        /// <summary>
        /// 放灰启动标记
        /// </summary>
        private FatekProtocol FpDischargeFlag;

        /// <summary>
        /// 配比通道
        /// </summary>
        private Group DischargeStartGroup;

        /// <summary>
        /// 启动放灰握手
        /// </summary>
        private PCRequestHandshake H_DischargeStart;

        /// <summary>
        /// 放灰轮询读取检测 检测标记电控柜是否请求放灰
        /// </summary>
        private MoreDeviceRead MdrCheck;

        #endregion

        #region 中间放灰

        /// <summary>
        /// 中间放灰启动集合
        /// </summary>
        private Group MiddleDischargeStartGroup;

        /// <summary>
        /// 启动放灰握手
        /// </summary>
        private PCRequestHandshake H_MiddleDischargeStart;

        #endregion

        #region 称量准备

        /// <summary>
        /// 开启下次称量值读取
        /// </summary>
        private FatekProtocol FpMeasurement;

        /// <summary>
        /// 接收通道称量值
        /// </summary>
        private FatekProtocol FpConduitWeighingValue;

        #endregion
    }
}
