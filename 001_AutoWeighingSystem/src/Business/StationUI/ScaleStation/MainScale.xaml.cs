/*
 * Drives one scale station through its PLC handshakes: formula download, weight upload, metering
 * start, discharge, and the middle-bucket check and discharge. Download and upload begin when PLC
 * signals change. The later steps begin through the public methods. Each FatekProtocol read or
 * write then blocks for up to about 10 seconds, polling a flag that its completion handler sets.
 * If the flag stays false, the step retries on a BackgroundWorker. Completion handlers chain to
 * the next step and move this scale's work-order section through MeteringState: DownloadFormula,
 * Metering, Discharge, then DischargeComplete or MiddleChecking, MiddleDischarge,
 * MiddleDischargeComplete.
 */
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common.Device;
using AutoWeighingSystem.Business.Common.SystemClass;
using Common;
using DeviceService;
using DeviceService.NetWork;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace AutoWeighingSystem.Business.StationUI.ScaleStation
{
    /// <summary>
    /// MainScale.xaml 的交互逻辑
    /// </summary>
    public partial class MainScale : UserControl, IDisposable
    {
        /// <summary>
        /// 秤心数据
        /// </summary>
        DeviceParam deviceParam = null;

        /// <summary>
        /// 生产工单
        /// </summary>
        WorkOrder CurrentWorkOrder = new WorkOrder();

        /// <summary>
        /// 空配方
        /// </summary>
        List<FormulaDetail> listEmptyFormulaDetails = new List<FormulaDetail>();

        /// <summary>
        /// 配管称重记录队列
        /// </summary>
        public Queue<WeighingRecordModel> listWeighingRecordModels = new Queue<WeighingRecordModel>();

        /// <summary>
        /// 称重记录
        /// </summary>
        B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();

        #region TCP
        /// <summary>
        /// TCP连接设备
        /// </summary>
        AutoWeighingSystem.Business.Common.SystemClass.DeviceService deviceService;

        #region 下载配方
        /// <summary>
        /// 等待下载PLC讯号变化
        /// </summary>
        AutoWeighingSystem.Business.Common.Device.ReadMoreMonitor RMMDownload;

        /// <summary>
        /// 配方下载PLC交握讯号(ON)
        /// </summary>
        FatekProtocol FpDownloadON;

        /// <summary>
        /// 配方下载ON是否完成
        /// </summary>
        bool isDownloadON = true;

        /// <summary>
        /// 配管号
        /// </summary>
        FatekProtocol FpDownloadConduitNo;

        /// <summary>
        /// 设定值
        /// </summary>
        FatekProtocol FpDownloadSetValue;

        /// <summary>
        /// 速度1
        /// </summary>
        FatekProtocol FpDownloadSpeed1;

        /// <summary>
        /// 落差
        /// </summary>
        FatekProtocol FpDownloadDrop;

        /// <summary>
        /// 设定过冲
        /// </summary>
        FatekProtocol FpDownloadStopValue;

        /// <summary>
        /// 超出允差上线
        /// </summary>
        FatekProtocol FpDownloadOverproofUp;

        /// <summary>
        /// 超出允差下线
        /// </summary>
        FatekProtocol FpDownloadOverproofDown;

        /// <summary>
        /// 区域信息
        /// </summary>
        FatekProtocol FpDownloadAreaNo;

        /// <summary>
        /// 桶号
        /// </summary>
        FatekProtocol FpDownloadBarrelNo;

        /// <summary>
        /// 是否下载成功
        /// </summary>
        bool isDownload = true;

        /// <summary>
        /// 配方下载PLC交握讯号(OFF)
        /// </summary>
        FatekProtocol FpDownloadOFF;

        /// <summary>
        /// 配方下载OFF是否完成
        /// </summary>
        bool isDownloadOFF = true;

        /// <summary>
        /// 配方项设定完成状态
        /// </summary>
        List<FormulaSetComplete> listFormula;

        /// <summary>
        /// PLC信息对照框 下载
        /// </summary>
        AutoWeighingSystem.Business.Common.SystemClass.Device DownloadDevice;

        /// <summary>
        /// PLC读写设备交握 下载
        /// </summary>
        RequestNotify RNDownloadDevice;
        #endregion

        #region 数据上传
        /// <summary>
        /// 等待数据上传PLC讯号变化
        /// </summary>
        AutoWeighingSystem.Business.Common.Device.ReadMoreMonitor RMMUpLoad;

        /// <summary>
        /// 数据上传PLC交握讯号(ON)
        /// </summary>
        FatekProtocol FpUpLoadON;

        /// <summary>
        /// 数据上传ON是否完成
        /// </summary>
        bool isUpLoadON = true;

        /// <summary>
        /// 数据上传
        /// </summary>
        FatekProtocol FpUpLoad;

        /// <summary>
        /// 称量是否完成
        /// </summary>
        bool isWeighingComplete = true;

        /// <summary>
        /// 数据上传PLC交握讯号(OFF)
        /// </summary>
        FatekProtocol FpUpLoadOFF;

        /// <summary>
        /// 数据上传OFF是否完成
        /// </summary>
        bool isUpLoadOFF = true;

        /// <summary>
        /// PLC信息对照框 下载
        /// </summary>
        AutoWeighingSystem.Business.Common.SystemClass.Device UpLoadDevice;

        /// <summary>
        /// PLC读写设备交握
        /// </summary>
        RequestNotify RNUpLoadDevice;
        #endregion

        #region 启动开始计量
        /// <summary>
        /// 开始计量启动
        /// </summary>
        AutoWeighingSystem.Business.Common.SystemClass.Group MeteringStartGroup;

        /// <summary>
        /// 开始计量启动
        /// </summary>
        MasterNotify MNMeteringStart;

        #endregion

        #region 排料
        /// <summary>
        /// 排料启动
        /// </summary>
        AutoWeighingSystem.Business.Common.SystemClass.Group DischargeStartGroup;

        /// <summary>
        /// 排料启动
        /// </summary>
        MasterNotify MNDischargeStart;

        #endregion
        #region 中间排料
        /// <summary>
        /// 开始中间排料启动
        /// </summary>
        AutoWeighingSystem.Business.Common.SystemClass.Group MiddleDischargeStartGroup;

        /// <summary>
        /// 开始中间排料启动
        /// </summary>
        MasterNotify MNMiddleDischargeStart;
        #endregion

        #region 检重
        /// <summary>
        /// 检重秤值
        /// </summary>
        FatekProtocol FpCheckWeighing;

        /// <summary>
        /// 是否检重
        /// </summary>
        bool isCheckWeighing = true;
        #endregion

        #region 流程间隔
        /// <summary>
        /// 计量旗标
        /// </summary>
        FatekProtocol FpMeteringFlag;

        /// <summary>
        /// 计量旗标
        /// </summary>
        bool isMeteringFlag = true;

        /// <summary>
        /// 排料旗标
        /// </summary>
        FatekProtocol FpDischargeFlag;

        /// <summary>
        /// 计量旗标
        /// </summary>
        bool isDischargeFlag = true;
        /// <summary>
        /// Serialises the check-and-set of isUpLoadOFF, isMeteringFlag and isDischargeFlag in their
        /// three completion handlers. When two confirmations of one write overlap, only the first
        /// runs the follow-up step and the other returns at the flag test. The ON handshakes, the
        /// formula download and the weight reads set their flags without taking this lock.
        /// </summary>
        private readonly object handshakeConfirmLock = new object();
        #endregion

        /// <summary>
        /// 管道称值
        /// </summary>
        FatekProtocol FpConduitWeighingValue;

        /// <summary>
        /// 管道秤值是否检重
        /// </summary>
        bool isConduitWeighing = true;

        #endregion

        #region 日志
        /// <summary>
        /// 日志
        /// </summary>
        ArrayList arrLog = null;
        #endregion

        #region 委托
        /// <summary>
        /// Every delegate here except the two record delegates receives deviceParam.ScaleType, so
        /// one subscriber attached to several MainScale instances can tell which scale raised the
        /// event. Invoking a delegate runs its handlers synchronously on the thread that raises it,
        /// so a slow subscriber delays the next step of the handshake chain.
        /// </summary>
        public delegate void DataUploadRunEventArgs(string ScaleType);
        public delegate void DischargeCheckEventArgs(string ScaleType);
        public delegate void DischargeCompleteEventArgs(string ScaleType);
        public delegate void DischargeFlagCompleteEventArgs(string ScaleType);
        public delegate void DischargeRunCompleteEventArgs(string ScaleType);
        /// <summary>
        /// This is the only delegate with a result. DischargeRun reads it and skips the PLC
        /// discharge start when it is false, so a subscriber can hold the scale back before the
        /// discharge action is sent.
        /// </summary>
        public delegate bool DischargeStartEventArgs(string ScaleType);
        public delegate void MeteringFlagCompleteEventArgs(string ScaleType);
        public delegate void MeteringRunCompleteEventArgs(string ScaleType);
        /// <summary>
        /// Besides the scale type, it carries the recheck record built when the middle-scale
        /// reading arrives. The record holds the summed set weights and summed actual weights of
        /// the checked section, next to the middle-scale value.
        /// </summary>
        public delegate void MiddleCheckEventArgs(string ScaleType, WeighingRecheckRecordModel weighingRecheckRecordModel);
        public delegate void MiddleDischargeCheckEventArgs(string ScaleType);
        public delegate void MiddleDischargeCompleteEventArgs(string ScaleType);
        public delegate void MiddleDischargeStartEventArgs(string ScaleType);
        /// <summary>
        /// Receives one conduit record at a time, after GetConduitWeighingValue has dequeued it and
        /// filled in its weight from the PLC reply.
        /// </summary>
        public delegate void WeighingRecordBarcodeEventArgs(WeighingRecordModel weighingRecordModel);
        /// <summary>
        /// Receives the records of one discharged section, one per detail with a positive actual
        /// value; the list can be empty when no detail received a weight.
        /// </summary>
        public delegate void WeighingRecordEventArgs(List<WeighingRecordModel> listWeighingRecordModels);

        /// <summary>
        /// Backing fields for the events below. Each raise site tests its field for null first,
        /// because the field stays null until something subscribes and becomes null again when the
        /// last handler is removed.
        /// </summary>
        DataUploadRunEventArgs dataUploadRunHandler;
        /// <summary>
        /// With several handlers attached, invoking this multicast delegate runs all of them and
        /// yields the bool returned by the last handler in the invocation list.
        /// </summary>
        DischargeStartEventArgs dischargeStartHandler;
        DischargeCompleteEventArgs dischargeCompleteHandler;
        DischargeCheckEventArgs dischargeCheckHandler;
        MiddleDischargeStartEventArgs middleDischargeStartHandler;
        MiddleDischargeCompleteEventArgs middleDischargeCompleteHandler;
        MiddleDischargeCheckEventArgs middleDischargeCheckHandler;
        MeteringFlagCompleteEventArgs meteringFlagCompleteHandler;
        MeteringRunCompleteEventArgs meteringRunCompleteHandler;
        DischargeRunCompleteEventArgs dischargeRunCompleteHandler;
        DischargeFlagCompleteEventArgs dischargeFlagCompleteHandler;
        MiddleCheckEventArgs middleCheckCompleteHandler;
        WeighingRecordEventArgs scaleWeighingRecordHandler;

        WeighingRecordBarcodeEventArgs scaleWeighingRecordBarcodeHandler;
        #endregion

        #region 事件
        /// <summary>
        /// 上传数据触发事件
        /// </summary>
        public event DataUploadRunEventArgs DataUploadRun
        {
            // Adds a handler without a lock. The loop reads the current delegate, builds a new
            // combined one, and stores it with CompareExchange only if the field still holds what
            // was read. If another thread changed the field in between, CompareExchange returns
            // that other value, the test fails, and the loop repeats with a fresh snapshot, so a
            // concurrent subscription is not overwritten. DataUploadRun itself is raised in
            // RMMUpLoad_DeviceChange when both upload signals read "1", just before UpLoadON
            // writes the ON handshake.
            add
            {
                // data is the candidate new delegate and observeddata is the snapshot it was built
                // from; the loop ends only when the field still equals that snapshot at the moment
                // of the swap.
                DataUploadRunEventArgs data, observeddata;
                do
                {
                    // The snapshot is retaken on every pass, so a retry combines value with the
                    // latest invocation list rather than the stale one.
                    observeddata = dataUploadRunHandler;
                    // Delegate.Combine returns a new delegate and leaves the snapshot untouched;
                    // when the snapshot is null the result is simply value.
                    data = (DataUploadRunEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<DataUploadRunEventArgs>(ref dataUploadRunHandler, data, observeddata) != observeddata);
            }
            // Removal uses the same compare-and-retry loop. Delegate.Remove drops the last
            // occurrence of value's invocation list from the snapshot. Removing a handler that was
            // never added returns the snapshot unchanged, and removing the only handler yields
            // null, which the raise sites treat as having no subscriber.
            remove
            {
                DataUploadRunEventArgs data, observeddata;
                do
                {
                    observeddata = dataUploadRunHandler;
                    // A handler added twice must be removed twice, because each Remove takes out
                    // only one occurrence.
                    data = (DataUploadRunEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<DataUploadRunEventArgs>(ref dataUploadRunHandler, data, observeddata) != observeddata);
            }
        }

        /// <summary>
        /// 排料启动信号触发事件
        /// </summary>
        public event DischargeStartEventArgs DischargeStart
        {
            // Uses the same lock-free add. DischargeStart is raised by DischargeRun before the PLC
            // discharge start, and its bool result decides whether MNDischargeStart.DeviceAction
            // is called at all. With no subscriber, discharge goes ahead.
            add
            {
                DischargeStartEventArgs data, observeddata;
                do
                {
                    observeddata = dischargeStartHandler;
                    data = (DischargeStartEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<DischargeStartEventArgs>(ref dischargeStartHandler, data, observeddata) != observeddata);
            }
            // Detaching the last handler restores the default: DischargeRun then starts discharge
            // without asking anyone.
            remove
            {
                DischargeStartEventArgs data, observeddata;
                do
                {
                    observeddata = dischargeStartHandler;
                    data = (DischargeStartEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<DischargeStartEventArgs>(ref dischargeStartHandler, data, observeddata) != observeddata);
            }
        }

        /// <summary>
        /// 排料结束触发事件
        /// </summary>
        public event DischargeCompleteEventArgs DischargeComplete
        {
            // DischargeComplete is raised from MNDischargeStart_DeviceActionComplete after
            // ScaleWeighingRecord. It is raised only when a section in Discharge state was found
            // and moved on, so a discharge with no such section does not raise it.
            add
            {
                DischargeCompleteEventArgs data, observeddata;
                do
                {
                    observeddata = dischargeCompleteHandler;
                    data = (DischargeCompleteEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<DischargeCompleteEventArgs>(ref dischargeCompleteHandler, data, observeddata) != observeddata);
            }
            remove
            {
                DischargeCompleteEventArgs data, observeddata;
                do
                {
                    observeddata = dischargeCompleteHandler;
                    data = (DischargeCompleteEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<DischargeCompleteEventArgs>(ref dischargeCompleteHandler, data, observeddata) != observeddata);
            }
        }

        /// <summary>
        /// 排料检重触发事件
        /// </summary>
        public event DischargeCheckEventArgs DischargeCheck
        {
            // DischargeCheck is raised at the end of FpUpLoadOFF_WriteMixedDataComplete, after the
            // metering section has moved to Discharge. Discharge here begins only through
            // DischargeFlag, so what follows the upload is left to this event's subscribers.
            add
            {
                DischargeCheckEventArgs data, observeddata;
                do
                {
                    observeddata = dischargeCheckHandler;
                    data = (DischargeCheckEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<DischargeCheckEventArgs>(ref dischargeCheckHandler, data, observeddata) != observeddata);
            }
            remove
            {
                DischargeCheckEventArgs data, observeddata;
                do
                {
                    observeddata = dischargeCheckHandler;
                    data = (DischargeCheckEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<DischargeCheckEventArgs>(ref dischargeCheckHandler, data, observeddata) != observeddata);
            }
        }

        /// <summary>
        /// 中间桶排料启动信号触发事件
        /// </summary>
        public event MiddleDischargeStartEventArgs MiddleDischargeStart
        {
            // MiddleDischargeStart is raised by the public MiddleDischargeRun just before the
            // middle-bucket discharge action is sent. It returns nothing and cannot stop that
            // action.
            add
            {
                MiddleDischargeStartEventArgs data, observeddata;
                do
                {
                    observeddata = middleDischargeStartHandler;
                    data = (MiddleDischargeStartEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<MiddleDischargeStartEventArgs>(ref middleDischargeStartHandler, data, observeddata) != observeddata);
            }
            remove
            {
                MiddleDischargeStartEventArgs data, observeddata;
                do
                {
                    observeddata = middleDischargeStartHandler;
                    data = (MiddleDischargeStartEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<MiddleDischargeStartEventArgs>(ref middleDischargeStartHandler, data, observeddata) != observeddata);
            }
        }

        /// <summary>
        /// 中间桶排料结束触发事件
        /// </summary>
        public event MiddleDischargeCompleteEventArgs MiddleDischargeComplete
        {
            // MiddleDischargeComplete is raised when the middle-discharge action completes and a
            // section in MiddleDischarge or MoreSectionDischargeWait state was moved to
            // MiddleDischargeComplete. With no such section, it is not raised.
            add
            {
                MiddleDischargeCompleteEventArgs data, observeddata;
                do
                {
                    observeddata = middleDischargeCompleteHandler;
                    data = (MiddleDischargeCompleteEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<MiddleDischargeCompleteEventArgs>(ref middleDischargeCompleteHandler, data, observeddata) != observeddata);
            }
            remove
            {
                MiddleDischargeCompleteEventArgs data, observeddata;
                do
                {
                    observeddata = middleDischargeCompleteHandler;
                    data = (MiddleDischargeCompleteEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<MiddleDischargeCompleteEventArgs>(ref middleDischargeCompleteHandler, data, observeddata) != observeddata);
            }
        }

        /// <summary>
        /// 中间桶排料检重触发事件
        /// </summary>
        public event MiddleDischargeCheckEventArgs MiddleDischargeCheck
        {
            // MiddleDischargeCheck is raised after a middle-scale reading has moved the
            // MiddleChecking section to MiddleDischarge. It comes only after any MeteringFlag call
            // made by that same handler has returned.
            add
            {
                MiddleDischargeCheckEventArgs data, observeddata;
                do
                {
                    observeddata = middleDischargeCheckHandler;
                    data = (MiddleDischargeCheckEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<MiddleDischargeCheckEventArgs>(ref middleDischargeCheckHandler, data, observeddata) != observeddata);
            }
            remove
            {
                MiddleDischargeCheckEventArgs data, observeddata;
                do
                {
                    observeddata = middleDischargeCheckHandler;
                    data = (MiddleDischargeCheckEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<MiddleDischargeCheckEventArgs>(ref middleDischargeCheckHandler, data, observeddata) != observeddata);
            }
        }

        /// <summary>
        /// 计量旗标写入完成
        /// </summary>
        public event MeteringFlagCompleteEventArgs MeteringFlagComplete
        {
            // MeteringFlagComplete is raised once per accepted metering-flag confirmation, before
            // MeteringRun sends the metering start action.
            add
            {
                MeteringFlagCompleteEventArgs data, observeddata;
                do
                {
                    observeddata = meteringFlagCompleteHandler;
                    data = (MeteringFlagCompleteEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<MeteringFlagCompleteEventArgs>(ref meteringFlagCompleteHandler, data, observeddata) != observeddata);
            }
            remove
            {
                MeteringFlagCompleteEventArgs data, observeddata;
                do
                {
                    observeddata = meteringFlagCompleteHandler;
                    data = (MeteringFlagCompleteEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<MeteringFlagCompleteEventArgs>(ref meteringFlagCompleteHandler, data, observeddata) != observeddata);
            }
        }

        /// <summary>
        /// 开始计量启动
        /// </summary>
        public event MeteringRunCompleteEventArgs MeteringRunComplete
        {
            // MeteringRunComplete is raised when the metering start action reports completion; no
            // section state is changed at that point.
            add
            {
                MeteringRunCompleteEventArgs data, observeddata;
                do
                {
                    observeddata = meteringRunCompleteHandler;
                    data = (MeteringRunCompleteEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<MeteringRunCompleteEventArgs>(ref meteringRunCompleteHandler, data, observeddata) != observeddata);
            }
            remove
            {
                MeteringRunCompleteEventArgs data, observeddata;
                do
                {
                    observeddata = meteringRunCompleteHandler;
                    data = (MeteringRunCompleteEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<MeteringRunCompleteEventArgs>(ref meteringRunCompleteHandler, data, observeddata) != observeddata);
            }
        }

        /// <summary>
        /// 排料启动
        /// </summary>
        public event DischargeRunCompleteEventArgs DischargeRunComplete
        {
            // DischargeRunComplete is raised at the end of every discharge-start completion, even
            // when no section in Discharge state was found, so it fires in cases where
            // DischargeComplete does not.
            add
            {
                DischargeRunCompleteEventArgs data, observeddata;
                do
                {
                    observeddata = dischargeRunCompleteHandler;
                    data = (DischargeRunCompleteEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<DischargeRunCompleteEventArgs>(ref dischargeRunCompleteHandler, data, observeddata) != observeddata);
            }
            remove
            {
                DischargeRunCompleteEventArgs data, observeddata;
                do
                {
                    observeddata = dischargeRunCompleteHandler;
                    data = (DischargeRunCompleteEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<DischargeRunCompleteEventArgs>(ref dischargeRunCompleteHandler, data, observeddata) != observeddata);
            }
        }

        /// <summary>
        /// 排料旗标写入完成
        /// </summary>
        public event DischargeFlagCompleteEventArgs DischargeFlagComplete
        {
            // DischargeFlagComplete is raised once per accepted discharge-flag confirmation,
            // before DischargeRun consults the DischargeStart subscribers.
            add
            {
                DischargeFlagCompleteEventArgs data, observeddata;
                do
                {
                    observeddata = dischargeFlagCompleteHandler;
                    data = (DischargeFlagCompleteEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<DischargeFlagCompleteEventArgs>(ref dischargeFlagCompleteHandler, data, observeddata) != observeddata);
            }
            remove
            {
                DischargeFlagCompleteEventArgs data, observeddata;
                do
                {
                    observeddata = dischargeFlagCompleteHandler;
                    data = (DischargeFlagCompleteEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<DischargeFlagCompleteEventArgs>(ref dischargeFlagCompleteHandler, data, observeddata) != observeddata);
            }
        }

        /// <summary>
        /// 检重处理完成
        /// </summary>
        public event MiddleCheckEventArgs MiddleCheckComplete
        {
            // MiddleCheckComplete is raised with the recheck record only when a MiddleChecking
            // section was found. An exception thrown while building the record or inside a
            // subscriber is logged there and does not stop the rest of that handler.
            add
            {
                MiddleCheckEventArgs data, observeddata;
                do
                {
                    observeddata = middleCheckCompleteHandler;
                    data = (MiddleCheckEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<MiddleCheckEventArgs>(ref middleCheckCompleteHandler, data, observeddata) != observeddata);
            }
            remove
            {
                MiddleCheckEventArgs data, observeddata;
                do
                {
                    observeddata = middleCheckCompleteHandler;
                    data = (MiddleCheckEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<MiddleCheckEventArgs>(ref middleCheckCompleteHandler, data, observeddata) != observeddata);
            }
        }

        /// <summary>
        /// 称重记录事件
        /// </summary>
        public event WeighingRecordEventArgs ScaleWeighingRecord
        {
            // ScaleWeighingRecord is raised once per discharge completion that found a Discharge
            // section, with the records of that section's weighed details.
            add
            {
                WeighingRecordEventArgs data, observeddata;
                do
                {
                    observeddata = scaleWeighingRecordHandler;
                    data = (WeighingRecordEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<WeighingRecordEventArgs>(ref scaleWeighingRecordHandler, data, observeddata) != observeddata);
            }
            remove
            {
                WeighingRecordEventArgs data, observeddata;
                do
                {
                    observeddata = scaleWeighingRecordHandler;
                    data = (WeighingRecordEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<WeighingRecordEventArgs>(ref scaleWeighingRecordHandler, data, observeddata) != observeddata);
            }
        }

        /// <summary>
        /// 称重记录事件
        /// </summary>
        public event WeighingRecordBarcodeEventArgs ScaleWeighingRecordBarcode
        {
            // ScaleWeighingRecordBarcode is raised once for each conduit record removed from
            // listWeighingRecordModels, after its weight has been set from the PLC reply.
            add
            {
                WeighingRecordBarcodeEventArgs data, observeddata;
                do
                {
                    observeddata = scaleWeighingRecordBarcodeHandler;
                    data = (WeighingRecordBarcodeEventArgs)Delegate.Combine(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<WeighingRecordBarcodeEventArgs>(ref scaleWeighingRecordBarcodeHandler, data, observeddata) != observeddata);
            }
            remove
            {
                WeighingRecordBarcodeEventArgs data, observeddata;
                do
                {
                    observeddata = scaleWeighingRecordBarcodeHandler;
                    data = (WeighingRecordBarcodeEventArgs)Delegate.Remove(observeddata, value);
                } while (System.Threading.Interlocked.CompareExchange<WeighingRecordBarcodeEventArgs>(ref scaleWeighingRecordBarcodeHandler, data, observeddata) != observeddata);
            }
        }
        #endregion

        #region 初始化
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public MainScale()
        {
            // Leaves deviceParam, deviceService and every protocol and notify object null. The
            // handshake methods and Dispose dereference these, so only the parameterised
            // constructor yields a control that can run the cycle.
            InitializeComponent();
        }

        /// <summary>
        /// 配方主秤控制
        /// </summary>
        /// <param name="deviceParam"></param>
        /// <param name="listEmptyFormulaDetails"></param>
        /// <param name="deviceService"></param>
        /// <param name="CurrentWorkOrder"></param>
        public MainScale(DeviceParam deviceParam, List<FormulaDetail> listEmptyFormulaDetails, AutoWeighingSystem.Business.Common.SystemClass.DeviceService deviceService, WorkOrder CurrentWorkOrder)
        {
            // InitializeComponent loads the XAML part first. Everything after it wires the PLC
            // objects to the handlers of this class.
            InitializeComponent();
            // These references are kept for the whole cycle. Handlers look up groups in
            // deviceService.listGroups, read addresses and names from deviceParam, and change
            // section states and actual values inside CurrentWorkOrder.
            this.deviceService = deviceService;
            this.deviceParam = deviceParam;
            // listEmptyFormulaDetails is what DownloadFormula sends when this scale type has no
            // formula or no section waiting in DownloadFormula state.
            this.listEmptyFormulaDetails = listEmptyFormulaDetails;
            this.CurrentWorkOrder = CurrentWorkOrder;

            #region 下载配方
            // Watches the download signal and the download handshake together;
            // RMMDownload_DeviceChange starts the download only when both read "1".
            RMMDownload = new AutoWeighingSystem.Business.Common.Device.ReadMoreMonitor(deviceParam.StationName, new string[] { deviceParam.DownloadSignal, deviceParam.DownloadHandshake });
            RMMDownload.DeviceChange += RMMDownload_DeviceChange;

            // ON and OFF writes use separate protocol objects with separate handlers, so each
            // confirmation sets only its own flag, isDownloadON or isDownloadOFF.
            FpDownloadON = new FatekProtocol();
            FpDownloadON.WriteMixedDataComplete += FpDownloadON_WriteMixedDataComplete;

            FpDownloadOFF = new FatekProtocol();
            FpDownloadOFF.WriteMixedDataComplete += FpDownloadOFF_WriteMixedDataComplete;

            // Nine formula fields use nine protocol objects and one shared completion handler.
            // FpDownload_WriteSeriesDataComplete tells the replies apart by their first key,
            // matched against the IO_Address entries DownloadFormula adds to listFormula.
            FpDownloadConduitNo = new FatekProtocol();
            FpDownloadConduitNo.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            FpDownloadSetValue = new FatekProtocol();
            FpDownloadSetValue.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            FpDownloadSpeed1 = new FatekProtocol();
            FpDownloadSpeed1.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            FpDownloadDrop = new FatekProtocol();
            FpDownloadDrop.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            FpDownloadStopValue = new FatekProtocol();
            FpDownloadStopValue.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            FpDownloadOverproofUp = new FatekProtocol();
            FpDownloadOverproofUp.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            FpDownloadOverproofDown = new FatekProtocol();
            FpDownloadOverproofDown.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            FpDownloadAreaNo = new FatekProtocol();
            FpDownloadAreaNo.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            FpDownloadBarrelNo = new FatekProtocol();
            FpDownloadBarrelNo.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;

            // Completion ledger for one download, with one entry per field written. It is rebuilt
            // by each DownloadFormula call, and both the writer and the completion handler lock on
            // it.
            listFormula = new List<FormulaSetComplete>();

            // Handshake notifier on the download handshake address, built with "0".
            // DownloadDeviceRun triggers it, and its completion handler continues with
            // DownloadOFF.
            RNDownloadDevice = new RequestNotify(deviceParam.StationName, deviceParam.DownloadHandshake, "0");
            RNDownloadDevice.DeviceActionComplete += RNDownloadDevice_DeviceActionComplete;
            #endregion

            #region 数据上传
            // Upload counterpart of RMMDownload: the upload signal and the upload handshake must
            // both read "1" before RMMUpLoad_DeviceChange acts.
            RMMUpLoad = new AutoWeighingSystem.Business.Common.Device.ReadMoreMonitor(deviceParam.StationName, new string[] { deviceParam.UploadSignal, deviceParam.UploadHandshake });
            RMMUpLoad.DeviceChange += RMMUpLoad_DeviceChange;

            FpUpLoadON = new FatekProtocol();
            FpUpLoadON.WriteMixedDataComplete += FpUpLoadON_WriteMixedDataComplete;

            // Reads the weighed values back; its completion handler writes them into the section
            // that is in Metering state.
            FpUpLoad = new FatekProtocol();
            FpUpLoad.ReadMixedDataComplete += FpUpLoad_ReadMixedDataComplete;

            FpUpLoadOFF = new FatekProtocol();
            FpUpLoadOFF.WriteMixedDataComplete += FpUpLoadOFF_WriteMixedDataComplete;

            // Upload handshake notifier; UpLoadDeviceRun triggers it, and its completion handler
            // continues with UpLoadOFF.
            RNUpLoadDevice = new RequestNotify(deviceParam.StationName, deviceParam.UploadHandshake, "0");
            RNUpLoadDevice.DeviceActionComplete += RNUpLoadDevice_DeviceActionComplete;
            #endregion

            #region 启动开始计量
            // The group is chosen by the name held in deviceParam.MeteringStart; with several
            // matches the first is used. MeteringRun triggers this notifier after the metering
            // flag is confirmed.
            MeteringStartGroup = deviceService.listGroups.Where(g => g.Name == deviceParam.MeteringStart).FirstOrDefault();
            MNMeteringStart = new MasterNotify(MeteringStartGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MNMeteringStart.DeviceActionComplete += MNMeteringStart_DeviceActionComplete;
            #endregion

            #region 排料启动
            // Discharge start notifier, triggered from DischargeRun only when DischargeStart
            // subscribers allow it or none are attached.
            DischargeStartGroup = deviceService.listGroups.Where(g => g.Name == deviceParam.DischargeStart).FirstOrDefault();
            MNDischargeStart = new MasterNotify(DischargeStartGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MNDischargeStart.DeviceActionComplete += MNDischargeStart_DeviceActionComplete;
            #endregion

            #region 中间桶排料启动
            // Middle-bucket discharge notifier, triggered from the public MiddleDischargeRun.
            MiddleDischargeStartGroup = deviceService.listGroups.Where(g => g.Name == deviceParam.MiddleDischargeStart).FirstOrDefault();
            MNMiddleDischargeStart = new MasterNotify(MiddleDischargeStartGroup, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MNMiddleDischargeStart.DeviceActionComplete += MNMiddleDischargeStart_DeviceActionComplete;
            #endregion

            #region 检重
            // Reads the middle-scale value and the tolerance together for CheckWeighing.
            FpCheckWeighing = new FatekProtocol();
            FpCheckWeighing.ReadMixedDataComplete += FpCheckWeighing_ReadMixedDataComplete;
            #endregion

            #region 流程间隔
            // Flag writers. A confirmed metering flag leads straight to MeteringRun, and a
            // confirmed discharge flag leads straight to DischargeRun.
            FpMeteringFlag = new FatekProtocol();
            FpMeteringFlag.WriteSeriesDataComplete += FpMeteringFlag_WriteSeriesDataComplete;

            FpDischargeFlag = new FatekProtocol();
            FpDischargeFlag.WriteSeriesDataComplete += FpDischargeFlag_WriteSeriesDataComplete;
            #endregion

            // Reads one conduit weight per call for GetConduitWeighingValue.
            FpConduitWeighingValue = new FatekProtocol();
            FpConduitWeighingValue.ReadSeriesDataComplete += FpConduitWeighingValue_ReadSeriesDataComplete;
        }
        #endregion

        #region 下载配方
        /// <summary>
        /// 配方下载PLC交握讯号监听
        /// </summary>
        /// <param name="DeviceValue"> </param>
        private void RMMDownload_DeviceChange(Dictionary<string, string> DeviceValue)
        {
            try
            {
                arrLog = new ArrayList();
                // Every key and value of the change is logged to both the INFO and the TCP logs
                // before deciding anything.
                foreach (string strKeyItem in DeviceValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + " 配方下载讯号  " + strKeyItem + " " + DeviceValue[strKeyItem]);
                }

                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);

                // Counts the entries whose value is exactly "1". For a signal of "1" and a
                // handshake of "0" that is 1 of 2, so nothing happens and the next change is
                // awaited. An empty dictionary also passes, since 0 equals 0.
                var ListOn = DeviceValue.Where(pair => DeviceValue[pair.Key] == "1");
                if (ListOn.Count() == DeviceValue.Count)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("开始写入下载配方讯号 ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
                    // DownloadON blocks this thread for up to about 10 seconds while it waits for
                    // the confirmation of its write.
                    DownloadON();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }

        }

        /// <summary>
        /// 下载配方讯号 ON
        /// </summary>
        private void DownloadON()
        {
            try
            {
                // Cleared before the write, so the wait below ends only on this write's
                // confirmation; FpDownloadON_WriteMixedDataComplete sets it back.
                isDownloadON = false;

                // Both addresses come from the group named Interaction, picked by the titles in
                // deviceParam.INDownLoad and DownLoadComplete. If the group or a title is missing,
                // the lookup throws, the catch logs the exception, and no retry is scheduled
                // because the retry code is skipped.
                AutoWeighingSystem.Business.Common.SystemClass.Device INDownLoadDevice
                    = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.INDownLoad).FirstOrDefault();
                AutoWeighingSystem.Business.Common.SystemClass.Device DownLoadCompleteDevice
                    = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.DownLoadComplete).FirstOrDefault();

                // One block write sets both download handshake addresses to "1" in a single
                // command.
                FpDownloadON.WriteMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.BLOCK_WRITE, new string[2, 2] { { INDownLoadDevice.IO_Address, "1" }, { DownLoadCompleteDevice.IO_Address, "1" } });

                //配方下载写入交握讯号(ON) 判断是否成功
                using (Task waitTask = new Task(() =>
                {
                    // Polls every 100 ms while iTimeOut * 100 is below 10000, so at most 100
                    // checks, about 10 seconds. A confirmation after 2.3 seconds ends the loop
                    // after 23 sleeps.
                    int iTimeOut = 0;
                    do
                    {
                        //成功退出循环
                        if (isDownloadON == true)
                        {
                            return;
                        }

                        System.Threading.Thread.Sleep(100);
                        iTimeOut++;
                    }
                    while (iTimeOut * 100 < 10000);
                }))
                {
                    // Start followed by Wait blocks the calling thread until the confirmation or
                    // the timeout. The flag can change meanwhile only if the completion handler
                    // runs on another thread.
                    waitTask.Start();
                    waitTask.Wait();
                }

                // On timeout, DownloadON runs again on a BackgroundWorker while this call returns.
                // The new attempt clears the flag and rewrites both addresses, so attempts repeat
                // about every 10 seconds until a confirmation arrives.
                if (isDownloadON == false)
                {
                    #region 异步操作
                    BackgroundWorker worker = new BackgroundWorker();
                    try
                    {
                        worker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            DownloadON();
                        };
                        worker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                        {
                            worker.Dispose();
                        };

                        worker.RunWorkerAsync();
                    }
                    finally
                    {
                        if (worker != null) worker.Dispose();
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        private void FpDownloadON_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Set first, so the wait in DownloadON ends at its next 100 ms check even if
                // logging or the next step throws.
                isDownloadON = true;
                arrLog = new ArrayList();
                foreach (string strKeyItem in pointValue.Keys)
                {
                    // Each returned value is logged after conversion with Convert16To10.
                    arrLog.Add(deviceParam.StationName
                    + "  " + strKeyItem + "  ON 返回值   " + Function.GetIns().Convert16To10(pointValue[strKeyItem]));
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO);

                // Outside MANUAL, the formula is written before the handshake. In MANUAL, the
                // formula write is skipped but DownloadDeviceRun still runs, so the PLC handshake
                // and the OFF signals complete either way.
                if (RealTimeValue.runningState != PropertyUI.RunningState.MANUAL)
                {
                    // Appended to the list that already holds the return values, so the TCP log
                    // entry repeats them together with the status lines.
                    arrLog.Add("开始下载配方信号 ON 成功");
                    arrLog.Add("开始下载配方");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
                    //下载配方
                    DownloadFormula();
                }
                else
                {
                    arrLog.Add("当前状态为手动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
                    DownloadDeviceRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 下载配方
        /// </summary>
        private void DownloadFormula()
        {
            try
            {
                // Cleared before any write. Only FpDownload_WriteSeriesDataComplete sets it, and
                // only once every entry in listFormula has been confirmed.
                isDownload = false;

                // Device group named by deviceParam.Formula_Type. The Title of each device selects
                // which formula field is written to its IO_Address.
                AutoWeighingSystem.Business.Common.SystemClass.Group GetGroup = deviceService.listGroups.Where(n => n.Name == deviceParam.Formula_Type).FirstOrDefault();

                // The writes and their ledger entries are made under this lock, and the completion
                // handler takes the same lock. A reply that arrives mid-loop therefore waits until
                // every entry exists and cannot count a half-built ledger as all set.
                lock (listFormula)
                {
                // Drops the entries of an earlier attempt, so confirmations that arrived before a
                // retry no longer count toward completion.
                listFormula.Clear();

                List<FormulaDetail> listScaleSets;

                // Takes the first formula of this scale type, then the first of its sections still
                // in DownloadFormula state.
                ScaleFormulaType FormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == deviceParam.ScaleType).FirstOrDefault();
                if (FormulaType != null)
                {
                    SectionFormula sectionFormulaWaitDownload = FormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.DownloadFormula).FirstOrDefault();
                    if (sectionFormulaWaitDownload != null)
                    {

                        // Details are ordered by Sequence, so position n in every field array is
                        // the same detail. updateScaleActualValue sorts the same way to put the
                        // weight read at position n back on detail n.
                        listScaleSets = sectionFormulaWaitDownload.listFormulaDetails
                            .OrderBy(Seq => Seq.Sequence)
                            .ToList();
                    }
                    else
                    {
                        // With no section waiting, the empty formula is sent instead, in the same
                        // order. The completion handler then finds no DownloadFormula section to
                        // move, so no section state changes.
                        listScaleSets = listEmptyFormulaDetails
                           .OrderBy(Seq => Seq.Sequence)
                           .ToList();
                    }
                }
                else
                {
                    listScaleSets = listEmptyFormulaDetails
                             .OrderBy(Seq => Seq.Sequence)
                             .ToList();
                }

                // Devices whose Title matches no case are skipped without a ledger entry, so they
                // never hold back completion.
                foreach (AutoWeighingSystem.Business.Common.SystemClass.Device Data in GetGroup.listDevices)
                {
                    switch (Data.Title)
                    {
                        case "ConduitNo":
                            // Conduit numbers are sent as plain integers from ConduitNoSort and
                            // converted with Convert10To16 with 4 as the second argument. AreaNo
                            // and BarrelNo are handled the same way.
                            string[] ConduitNoValue = listScaleSets.Select(scaleSet => scaleSet.ConduitNoSort.ToString()).ToArray();
                            FpDownloadConduitNo.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WORD_WRITE, Data.IO_Address, ConduitNoValue.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 4)).ToArray());
                            arrLog = new ArrayList();
                            // Logs the configured device Length next to the number of values
                            // actually sent, for example length 12 with 8 values, followed by the
                            // decimal values.
                            arrLog.Add(deviceParam.StationName + "  " + Data.IO_Address + " 长度" + Data.Length + "    " + ConduitNoValue.Length + "  值" + string.Join(",", ConduitNoValue) + "   Send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);
                            // The ledger entry is added after the write is issued but still inside
                            // the lock, so the reply for this address finds it once the lock is
                            // released.
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = Data.IO_Address,
                                isSetComplete = false
                            });
                            break;
                        case "SetValue":
                            // Weights are multiplied by 100 and floored to whole numbers before
                            // conversion with 8 as the second argument. For example, a weight of
                            // 12.345 becomes 1234.5 and then 1234. Speed, Drop, StopValue and both
                            // overproof limits use the same scaling.
                            string[] SetValue = listScaleSets.Select(scaleSet => Math.Floor(scaleSet.Weight * 100).ToString()).ToArray();
                            FpDownloadSetValue.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WORD_WRITE, Data.IO_Address, SetValue.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());
                            arrLog = new ArrayList();
                            arrLog.Add(deviceParam.StationName + "  " + Data.IO_Address + " 长度" + Data.Length + "    " + SetValue.Length + "  值" + string.Join(",", SetValue) + "   Send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = Data.IO_Address,
                                isSetComplete = false
                            });
                            break;
                        case "Speed1":
                            // Speed is scaled the same way: 3.456 becomes 345.6 and then 345.
                            string[] Speed1 = listScaleSets.Select(scaleSet => Math.Floor(scaleSet.Speed * 100).ToString()).ToArray();
                            FpDownloadSpeed1.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WORD_WRITE, Data.IO_Address, Speed1.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());
                            arrLog = new ArrayList();
                            arrLog.Add(deviceParam.StationName + "  " + Data.IO_Address + " 长度" + Data.Length + "    " + Speed1.Length + "  值" + string.Join(",", Speed1) + "   Send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = Data.IO_Address,
                                isSetComplete = false
                            });
                            break;
                        case "Drop":
                            string[] Drop = listScaleSets.Select(scaleSet => Math.Floor(scaleSet.Drop * 100).ToString()).ToArray();
                            FpDownloadDrop.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WORD_WRITE, Data.IO_Address, Drop.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());
                            arrLog = new ArrayList();
                            arrLog.Add(deviceParam.StationName + "  " + Data.IO_Address + " 长度" + Data.Length + "    " + Drop.Length + "  值" + string.Join(",", Drop) + "   Send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = Data.IO_Address,
                                isSetComplete = false
                            });
                            break;
                        case "StopValue":
                            string[] StopValue = listScaleSets.Select(scaleSet => Math.Floor(scaleSet.StopValue * 100).ToString()).ToArray();
                            FpDownloadStopValue.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WORD_WRITE, Data.IO_Address, StopValue.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());
                            arrLog = new ArrayList();
                            arrLog.Add(deviceParam.StationName + "  " + Data.IO_Address + " 长度" + Data.Length + "    " + StopValue.Length + "  值" + string.Join(",", StopValue) + "   Send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = Data.IO_Address,
                                isSetComplete = false
                            });
                            break;
                        case "OverproofUp":
                            string[] OverproofUp = listScaleSets.Select(scaleSet => Math.Floor(scaleSet.OverproofUp * 100).ToString()).ToArray();
                            FpDownloadOverproofUp.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WORD_WRITE, Data.IO_Address, OverproofUp.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());
                            arrLog = new ArrayList();
                            arrLog.Add(deviceParam.StationName + "  " + Data.IO_Address + " 长度" + Data.Length + "    " + OverproofUp.Length + "  值" + string.Join(",", OverproofUp) + "   Send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = Data.IO_Address,
                                isSetComplete = false
                            });
                            break;
                        case "OverproofDown":
                            string[] OverproofDown = listScaleSets.Select(scaleSet => Math.Floor(scaleSet.OverproofDown * 100).ToString()).ToArray();
                            FpDownloadOverproofDown.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WORD_WRITE, Data.IO_Address, OverproofDown.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());
                            arrLog = new ArrayList();
                            arrLog.Add(deviceParam.StationName + "  " + Data.IO_Address + " 长度" + Data.Length + "    " + OverproofDown.Length + "  值" + string.Join(",", OverproofDown) + "   Send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = Data.IO_Address,
                                isSetComplete = false
                            });
                            break;
                        case "AreaNo":
                            // AreaNo is sent unscaled. The weighing record built at discharge
                            // stores AreaNo + 1, so an area of 0 sent here is recorded as area 1.
                            string[] AreaNo = listScaleSets.Select(scaleSet => scaleSet.AreaNo.ToString()).ToArray();
                            FpDownloadAreaNo.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WORD_WRITE, Data.IO_Address, AreaNo.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 4)).ToArray());
                            arrLog = new ArrayList();
                            arrLog.Add(deviceParam.StationName + "  " + Data.IO_Address + " 长度" + Data.Length + "    " + AreaNo.Length + "  值" + string.Join(",", AreaNo) + "   Send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = Data.IO_Address,
                                isSetComplete = false
                            });
                            break;
                        case "BarrelNo":
                            // BarrelNo is sent unscaled and later copied into the weighing record
                            // as BucketNo.
                            string[] BarrelNo = listScaleSets.Select(scaleSet => scaleSet.BarrelNo.ToString()).ToArray();
                            FpDownloadBarrelNo.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WORD_WRITE, Data.IO_Address, BarrelNo.Select(v => Function.GetIns().Convert10To16(int.Parse(v), 4)).ToArray());
                            arrLog = new ArrayList();
                            arrLog.Add(deviceParam.StationName + "  " + Data.IO_Address + " 长度" + Data.Length + "    " + BarrelNo.Length + "  值" + string.Join(",", BarrelNo) + "   Send");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);
                            listFormula.Add(new FormulaSetComplete()
                            {
                                IO_Address = Data.IO_Address,
                                isSetComplete = false
                            });
                            break;
                    }
                }
                }

                //配方下载写入 判断是否成功
                using (Task waitTask = new Task(() =>
                {
                    // Same 10-second wait. Here the flag rises only once every ledger entry is
                    // confirmed, so one missing reply among nine fields times out the whole
                    // download.
                    int iTimeOut = 0;
                    do
                    {
                        //成功退出循环
                        if (isDownload == true)
                        {
                            return;
                        }

                        System.Threading.Thread.Sleep(100);
                        iTimeOut++;
                    }
                    while (iTimeOut * 100 < 10000);
                }))
                {
                    waitTask.Start();
                    waitTask.Wait();
                }

                // On timeout, the whole formula is sent again on a BackgroundWorker and the ledger
                // is rebuilt from scratch. If no device title matched, nothing was written and
                // nothing confirms, so every attempt ends in the timeout and starts another
                // attempt.
                if (isDownload == false)
                {
                    #region 异步操作
                    BackgroundWorker worker = new BackgroundWorker();
                    try
                    {
                        worker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            DownloadFormula();
                        };
                        worker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                        {
                            worker.Dispose();
                        };
                        worker.RunWorkerAsync();
                    }
                    finally
                    {
                        if (worker != null) worker.Dispose();
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 下载配方结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpDownload_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                arrLog = new ArrayList();

                foreach (string strKeyItem in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + " 下载配方  " + strKeyItem + " " + pointValue[strKeyItem]);
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO);

                // allSet is computed inside the lock but acted on after it, so the follow-up
                // handshake runs without holding listFormula.
                bool allSet;
                lock (listFormula)
                {
                // Matches the reply by its first key, which has to equal the starting IO_Address
                // used for the write. A reply with any other key matches nothing, but the all-set
                // test below still runs.
                FormulaSetComplete ItemComplete = listFormula.Where(ia => ia.IO_Address == pointValue.Keys.First()).FirstOrDefault();
                //数据设置成功
                if (ItemComplete != null)
                {
                    ItemComplete.isSetComplete = true;
                }

                //所有数据设置成功
                allSet = listFormula.Where(isc => isc.isSetComplete == false).Count() == 0;
                }
                // True when no entry is still false. With nine fields, eight confirmed replies
                // leave it false and the ninth makes it true. An empty ledger also counts as all
                // set.
                if (allSet)
                {
                    // Releases the wait in DownloadFormula.
                    isDownload = true;
                    try
                    {
                        // The downloaded section moves from DownloadFormula to Metering, the state
                        // that updateScaleActualValue and FpUpLoadOFF_WriteMixedDataComplete look
                        // for later. When the empty formula was sent, no section is in
                        // DownloadFormula and nothing moves.
                        ScaleFormulaType formulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == deviceParam.ScaleType).FirstOrDefault();
                        if (formulaType != null)
                        {
                            SectionFormula sectionFormulaWaitDownload = formulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.DownloadFormula).FirstOrDefault();
                            if (sectionFormulaWaitDownload != null)
                            {
                                //沒有的段，表示空段
                                sectionFormulaWaitDownload.meteringState = MeteringState.Metering;
                            }
                            else
                            {

                            }
                        }
                        else
                        {

                        }

                        arrLog = new ArrayList();
                        arrLog.Add("下载配方成功");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
                        arrLog = new ArrayList();
                        arrLog.Add("下载配方讯号 OFF");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);

                        // Download done: continues with the download handshake, whose completion
                        // resets the ON signals through DownloadOFF.
                        DownloadDeviceRun();
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// PLC交握讯号(ON)
        /// </summary>
        private void DownloadDeviceRun()
        {
            try
            {
                // Called from both the automatic path and the MANUAL path. RNDownloadDevice's
                // completion handler then writes the two download signals back to "0".
                if (RNDownloadDevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("配方下载PLC 交握OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
                    RNDownloadDevice.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// PLC交握讯号完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void RNDownloadDevice_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("配方下载 PLC 交握OFF Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
                // Last step of the download chain.
                DownloadOFF();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 配方下载 空
        /// <summary>
        /// 下载配方讯号 OFF
        /// </summary>
        private void DownloadOFF()
        {
            try
            {
                // Same pattern as DownloadON, but writing "0": the flag is cleared, both
                // Interaction addresses get one block write, then a 10-second wait and a
                // BackgroundWorker retry on timeout.
                isDownloadOFF = false;

                AutoWeighingSystem.Business.Common.SystemClass.Device INDownLoadDevice
                        = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.INDownLoad).FirstOrDefault();
                AutoWeighingSystem.Business.Common.SystemClass.Device DownLoadCompleteDevice
                    = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.DownLoadComplete).FirstOrDefault();

                // Both download handshake addresses are reset in one block write.
                FpDownloadOFF.
                    WriteMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.BLOCK_WRITE, new string[2, 2] { { INDownLoadDevice.IO_Address, "0" }, { DownLoadCompleteDevice.IO_Address, "0" } });

                //配方下载写入交握讯号(OFF) 判断是否成功
                using (Task waitTask = new Task(() =>
                {
                    int iTimeOut = 0;
                    do
                    {
                        //成功退出循环
                        if (isDownloadOFF == true)
                        {
                            return;
                        }

                        System.Threading.Thread.Sleep(100);
                        iTimeOut++;
                    }
                    while (iTimeOut * 100 < 10000);
                }))
                {
                    waitTask.Start();
                    waitTask.Wait();
                }

                // On timeout, DownloadOFF runs again on a worker, and each attempt rewrites both
                // zeros.
                if (isDownloadOFF == false)
                {
                    #region 异步操作
                    BackgroundWorker worker = new BackgroundWorker();
                    try
                    {
                        worker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            DownloadOFF();
                        };
                        worker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                        {
                            worker.Dispose();
                        };

                        worker.RunWorkerAsync();
                    }
                    finally
                    {
                        if (worker != null) worker.Dispose();
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 下载信号OFF 返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpDownloadOFF_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Ends the DownloadOFF wait. This handler only logs, so the download cycle stops
                // here until the PLC raises both download signals again.
                isDownloadOFF = true;
                arrLog = new ArrayList();
                foreach (string strKeyItem in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + " 下载配方  "
                    + strKeyItem + "  OFF 返回值   " + Function.GetIns().Convert16To10(pointValue[strKeyItem]));
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);

                // Appended to the list holding the OFF return values, so the TCP log entry
                // contains both.
                arrLog.Add("配方下载信号 OFF 成功 ");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 数据上传
        /// <summary>
        /// 数据上传PLC交握讯号监听
        /// </summary>
        /// <param name="DeviceValue"> </param>
        private void RMMUpLoad_DeviceChange(Dictionary<string, string> DeviceValue)
        {
            try
            {
                arrLog = new ArrayList();
                foreach (string strKeyItem in DeviceValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + "  " + strKeyItem + " " + DeviceValue[strKeyItem]);
                }

                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);

                var ListOn = DeviceValue.Where(pair => DeviceValue[pair.Key] == "1");
                // Same rule as the download monitor: every watched value must be "1", here the
                // upload signal and the upload handshake.
                if (ListOn.Count() == DeviceValue.Count)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PLC 计量完成，数据上传讯号 ON");
                    // DataUploadRun subscribers run synchronously here, before UpLoadON writes
                    // anything, so a slow subscriber delays the upload handshake.
                    if (dataUploadRunHandler != null)
                    {
                        dataUploadRunHandler(deviceParam.ScaleType);
                    }
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
                    // UpLoadON blocks this thread for up to about 10 seconds while it waits for
                    // its confirmation.
                    UpLoadON();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }

        }

        /// <summary>
        /// 数据上传PLC交握讯号(ON)
        /// </summary>
        private void UpLoadON()
        {
            try
            {
                // Cleared before the write; FpUpLoadON_WriteMixedDataComplete sets it.
                isUpLoadON = false;

                // Addresses come from the Interaction group via the titles in deviceParam.INUpLoad
                // and UpLoadComplete. A missing group or title throws, the catch logs it, and no
                // retry is scheduled.
                AutoWeighingSystem.Business.Common.SystemClass.Device INUpLoadDevice
                    = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.INUpLoad).FirstOrDefault();
                AutoWeighingSystem.Business.Common.SystemClass.Device UpLoadCompleteDevice
                    = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.UpLoadComplete).FirstOrDefault();

                // Both upload handshake addresses are set to "1" in one block write.
                FpUpLoadON.WriteMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.BLOCK_WRITE,
                                new string[2, 2] { { INUpLoadDevice.IO_Address, "1" }, { UpLoadCompleteDevice.IO_Address, "1" } });

                //数据上传写入交握讯号(ON) 判断是否成功
                using (Task waitTask = new Task(() =>
                {
                    // At most 100 checks 100 ms apart, about 10 seconds.
                    int iTimeOut = 0;
                    do
                    {
                        //成功退出循环
                        if (isUpLoadON == true)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                        iTimeOut++;
                    }
                    while (iTimeOut * 100 < 10000);
                }))
                {
                    waitTask.Start();
                    waitTask.Wait();
                }
                // On timeout, UpLoadON runs again on a BackgroundWorker and rewrites both
                // addresses.
                if (isUpLoadON == false)
                {
                    #region 异步操作
                    BackgroundWorker worker = new BackgroundWorker();
                    try
                    {
                        worker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            UpLoadON();
                        };
                        worker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                        {
                            worker.Dispose();
                        };
                        worker.RunWorkerAsync();
                    }
                    finally
                    {
                        if (worker != null) worker.Dispose();
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 数据上传讯号返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpUpLoadON_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Set first, so the UpLoadON wait ends even if the rest of this handler throws.
                isUpLoadON = true;
                arrLog = new ArrayList();

                foreach (string strKeyItem in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + "数据上传  "
                        + strKeyItem + "  ON 返回值   " + Function.GetIns().Convert16To10(pointValue[strKeyItem]));
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);

                // Outside MANUAL, the weights are read before the handshake. In MANUAL, reading is
                // skipped and UpLoadDeviceRun goes straight to the handshake. The section then
                // gets no new actual values, but it still moves to Discharge once the OFF write is
                // confirmed.
                if (RealTimeValue.runningState != PropertyUI.RunningState.MANUAL)
                {
                    arrLog.Add("数据上传信号 ON 成功");
                    arrLog.Add("数据开始上传");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);

                    GetWeighing();
                }
                else
                {
                    arrLog.Add("当前状态为手动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
                    UpLoadDeviceRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 获取称重值
        /// </summary>
        private void GetWeighing()
        {
            try
            {
                // Cleared before the read; FpUpLoad_ReadMixedDataComplete sets it.
                isWeighingComplete = false;

                // Group named by deviceParam.GetWeighing. The reply handler searches the same
                // group again to map addresses back to titles.
                AutoWeighingSystem.Business.Common.SystemClass.Group GetGroup = deviceService.listGroups.Where(n => n.Name == deviceParam.GetWeighing).FirstOrDefault();

                string strIO_Address = "";
                foreach (AutoWeighingSystem.Business.Common.SystemClass.Device Data in GetGroup.listDevices)
                {
                    switch (Data.Title)
                    {
                        // Only titles "01" to "12" are read. Each title's number later serves as
                        // the 1-based position of a formula detail, so at most twelve details per
                        // section receive actual values.
                        case "01":
                        case "02":
                        case "03":
                        case "04":
                        case "05":
                        case "06":
                        case "07":
                        case "08":
                        case "09":
                        case "10":
                        case "11":
                        case "12":
                            // Builds a comma-separated list without a leading comma. Addresses A,
                            // B and C give "A", then "A,B", then "A,B,C", which the read splits
                            // back into three addresses.
                            strIO_Address = (strIO_Address == "" ? "" : strIO_Address + ",") + Data.IO_Address;
                            break;
                    }
                }

                // One block read covers all the collected addresses.
                FpUpLoad.ReadMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.BLOCK_READ, strIO_Address.Split(','));

                //读取称重值 判断是否成功
                using (Task waitTask = new Task(() =>
                {
                    int iTimeOut = 0;
                    do
                    {
                        //成功退出循环
                        if (isWeighingComplete == true)
                        {
                            return;
                        }

                        System.Threading.Thread.Sleep(100);
                        iTimeOut++;
                    }
                    while (iTimeOut * 100 < 10000);
                }))
                {
                    waitTask.Start();
                    waitTask.Wait();
                }

                // On timeout, the read is repeated on a BackgroundWorker, clearing the flag again.
                if (isWeighingComplete == false)
                {
                    #region 异步操作
                    BackgroundWorker worker = new BackgroundWorker();
                    try
                    {
                        worker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            GetWeighing();
                        };
                        worker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                        {
                            worker.Dispose();
                        };
                        worker.RunWorkerAsync();
                    }
                    finally
                    {
                        if (worker != null) worker.Dispose();
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 数据上传结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpUpLoad_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Set first, so the GetWeighing wait ends at its next check.
                isWeighingComplete = true;

                AutoWeighingSystem.Business.Common.SystemClass.Group GetGroup = deviceService.listGroups.Where(n => n.Name == deviceParam.GetWeighing).FirstOrDefault();

                // Every reply key is compared with every device of the group by IO_Address. The
                // matching device's Title, for example "03", becomes position 3.
                foreach (string item in pointValue.Keys)
                {
                    foreach (AutoWeighingSystem.Business.Common.SystemClass.Device devices in GetGroup.listDevices)
                    {
                        if (item == devices.IO_Address)
                        {
                            // A parse failure for one address is swallowed here, so the remaining
                            // addresses are still processed and the handshake still follows.
                            try
                            {
                                // The raw reply is converted with Convert16To10, parsed and
                                // divided by 100, so 1234 becomes 12.34. Only results above zero
                                // are stored; a zero reading leaves the detail's ActualValue
                                // unchanged. Discharge records later include only details whose
                                // ActualValue is positive.
                                if (decimal.Parse(Function.GetIns().Convert16To10(pointValue[item]).ToString()) / 100 > 0)
                                {
                                    //配方电子称更新实际称量值
                                    updateScaleActualValue(deviceParam.ScaleType, int.Parse(devices.Title), decimal.Parse(Function.GetIns().Convert16To10(pointValue[item]).ToString()) / 100);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                arrLog = new ArrayList();
                arrLog.Add("数据上传成功");
                arrLog.Add("数据上传讯号 OFF");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);

                // Weights stored: continues with the upload handshake, whose completion resets the
                // upload signals through UpLoadOFF.
                UpLoadDeviceRun();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 配方电子称更新实际称量值
        /// </summary>
        private void updateScaleActualValue(string strScaleType, int setIndex, decimal MeteringWeight)
        {
            try
            {
                // Looks up this scale's formula and the first of its sections in Metering state,
                // which is where a confirmed download put it.
                ScaleFormulaType FormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == strScaleType).FirstOrDefault();
                if (FormulaType != null)
                {
                    SectionFormula sectionFormulaMetering = FormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Metering).FirstOrDefault();
                    if (sectionFormulaMetering != null)
                    {
                        // The position must fall within the section: with 5 details, setIndex 6 is
                        // ignored. From GetWeighing, setIndex comes from the titles "01" to "12"
                        // and is therefore at least 1.
                        if (sectionFormulaMetering.listFormulaDetails.Count >= setIndex)
                        {
                            // Sorting by Sequence again reproduces the download order. ToList
                            // copies only references, so setting ActualValue on element setIndex -
                            // 1 changes the detail inside the section itself. Position 3 is
                            // element 2.
                            sectionFormulaMetering.listFormulaDetails
                                .OrderBy(seq => seq.Sequence)
                                .ToList()[setIndex - 1].ActualValue = MeteringWeight;

                            // Logs the conduit number of that detail with the stored weight.
                            arrLog = new ArrayList();
                            arrLog.Add(strScaleType + "称量记录  " + sectionFormulaMetering.listFormulaDetails
                                .OrderBy(seq => seq.Sequence)
                                .ToList()[setIndex - 1].ConduitNo + " " + MeteringWeight);
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);
                        }
                    }
                    else
                    {

                    }
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 数据上传PLC交握讯号(OFF)
        /// </summary>
        private void UpLoadDeviceRun()
        {
            try
            {
                // Called from both the automatic and the MANUAL upload paths. The notifier's
                // completion handler then writes the upload signals back to "0".
                if (RNUpLoadDevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取PLC 交握OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
                    RNUpLoadDevice.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// PLC交握讯号完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void RNUpLoadDevice_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 交握OFF Complete");

                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
                // Last step of the upload chain before the section moves to Discharge.
                UpLoadOFF();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 数据上传讯号 OFF
        /// </summary>
        private void UpLoadOFF()
        {
            try
            {
                // Cleared before the write. The completion handler's locked test only accepts a
                // confirmation while this flag is false.
                isUpLoadOFF = false;

                AutoWeighingSystem.Business.Common.SystemClass.Device INUpLoadDevice
                     = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.INUpLoad).FirstOrDefault();
                AutoWeighingSystem.Business.Common.SystemClass.Device UpLoadCompleteDevice
                    = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.UpLoadComplete).FirstOrDefault();

                // Both upload handshake addresses are reset to "0" in one block write.
                FpUpLoadOFF.
                     WriteMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.BLOCK_WRITE,
                     new string[2, 2] { { INUpLoadDevice.IO_Address, "0" }, { UpLoadCompleteDevice.IO_Address, "0" } });

                //数据上传写入交握讯号(OFF) 判断是否成功
                using (Task waitTask = new Task(() =>
                {
                    int iTimeOut = 0;
                    do
                    {
                        //成功退出循环
                        if (isUpLoadOFF == true)
                        {
                            return;
                        }

                        System.Threading.Thread.Sleep(100);
                        iTimeOut++;
                    }
                    while (iTimeOut * 100 < 10000);
                }))
                {
                    waitTask.Start();
                    waitTask.Wait();
                }

                // On timeout, a BackgroundWorker retries the OFF write.
                if (isUpLoadOFF == false)
                {
                    #region 异步操作
                    BackgroundWorker worker = new BackgroundWorker();
                    try
                    {
                        worker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            // Checked again when the worker runs, so a confirmation that arrived
                            // after the timeout stops the rewrite.
                            if (isUpLoadOFF == false) UpLoadOFF();
                        };
                        worker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                        {
                            worker.Dispose();
                        };
                        worker.RunWorkerAsync();
                    }
                    finally
                    {
                        if (worker != null) worker.Dispose();
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 数据上传讯号结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpUpLoadOFF_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Test-and-set under handshakeConfirmLock. The first confirmation sets the flag
                // and continues; a second one for the same write returns here, so the section
                // moves and DischargeCheck is raised only once. Dispose also sets this flag, so a
                // confirmation arriving after Dispose is dropped too.
                lock (handshakeConfirmLock)
                {
                    if (isUpLoadOFF == true) return;
                    isUpLoadOFF = true;
                }

                // Moves the first Metering section of this scale to Discharge;
                // MNDischargeStart_DeviceActionComplete later picks the section up by that state.
                ScaleFormulaType FormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == deviceParam.ScaleType).FirstOrDefault();
                if (FormulaType != null)
                {
                    SectionFormula sectionFormulaMetering = FormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Metering).FirstOrDefault();
                    if (sectionFormulaMetering != null)
                    {
                        sectionFormulaMetering.meteringState = MeteringState.Discharge;
                    }
                    else
                    {

                    }
                }
                else
                {

                }

                // Logs every OFF return value after conversion with Convert16To10.
                arrLog = new ArrayList();
                foreach (string strKeyItem in pointValue.Keys)
                {
                    arrLog.Add(deviceParam.StationName + "数据上传  "
                    + strKeyItem + "  OFF 返回值   " + Function.GetIns().Convert16To10(pointValue[strKeyItem]));
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.INFO, deviceParam.ScaleType);

                arrLog.Add("数据上传信号 OFF 成功");
                arrLog.Add("计量完成，数据上传完成，执行磅秤排料判断");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);

                // Hand-off point: the class starts discharge only through DischargeFlag, so
                // DischargeCheck subscribers decide what follows a finished upload.
                if (dischargeCheckHandler != null)
                {
                    dischargeCheckHandler(deviceParam.ScaleType);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 启动计量
        /// <summary>
        /// 启动开始计量讯号
        /// </summary>
        private void MeteringRun()
        {
            try
            {
                // Reached only from the metering-flag confirmation. When MNMeteringStart is null,
                // nothing is logged or sent.
                if (MNMeteringStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("启动开始计量讯号已启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
                    MNMeteringStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 开始计量启动完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void MNMeteringStart_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("启动开始计量讯号成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
                // No section state changes on metering start; subscribers only learn that the
                // start action completed.
                if (meteringRunCompleteHandler != null)
                {
                    meteringRunCompleteHandler(deviceParam.ScaleType);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 排料
        /// <summary>
        /// 排料讯号
        /// </summary>
        private void DischargeRun()
        {
            try
            {
                // When MNDischargeStart is null, nothing is logged, asked or sent.
                if (MNDischargeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("排料讯号开始执行");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);

                    // Defaults to true, so discharge goes ahead when nobody subscribes to
                    // DischargeStart.
                    bool dischargeCheck = true;
                    if (dischargeStartHandler != null)
                    {
                        dischargeCheck = dischargeStartHandler(deviceParam.ScaleType);
                    }

                    // A false result stops here: no discharge action is sent and no completion
                    // follows, so the section stays in Discharge.
                    if (dischargeCheck)
                    {
                        MNDischargeStart.DeviceAction();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 排料启动完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void MNDischargeStart_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();

                // Handles the first section of this scale in Discharge state, the state set when
                // the upload OFF write was confirmed.
                ScaleFormulaType FormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == deviceParam.ScaleType).FirstOrDefault();
                if (FormulaType != null)
                {
                    SectionFormula sectionFormulaDischarge = FormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Discharge).FirstOrDefault();
                    if (sectionFormulaDischarge != null)
                    {
                        // Any MachineType other than "2" and "3" ends the section in
                        // DischargeComplete. Those two values move it to MiddleChecking, where the
                        // reply to CheckWeighing picks it up.
                        if (SystemSetting.MachineType != "2" && SystemSetting.MachineType != "3") //单段秤
                        {
                            arrLog.Add("单段排料完成");
                            sectionFormulaDischarge.meteringState = MeteringState.DischargeComplete;
                        }
                        else
                        {
                            arrLog.Add("多段中间桶校磅");
                            sectionFormulaDischarge.meteringState = MeteringState.MiddleChecking;
                        }

                        //秤体称重记录 未经过检重的配方
                        List<WeighingRecordModel> weighingRecordModels = new List<WeighingRecordModel>();
                        // One record per detail with a positive ActualValue, so details that never
                        // received a weight are left out of the records.
                        foreach (FormulaDetail item in sectionFormulaDischarge.listFormulaDetails)
                        {
                            if (item.ActualValue > 0)
                            {
                                WeighingRecordModel model = new WeighingRecordModel();
                                model.WorkOrderNo = item.WorkOrderNo;
                                model.WeighingValue = item.ActualValue;
                                // Stored one higher than the detail's AreaNo, so an area of 0 sent
                                // at download becomes 1 in the record.
                                model.AreaNo = item.AreaNo + 1;
                                // Batch comes from the work order's CurrentBatch and StepNo from
                                // the section number, so all records of one discharge share both.
                                model.Batch = CurrentWorkOrder.CurrentBatch;
                                model.BucketNo = item.BarrelNo;
                                model.ChannelNo = item.ConduitNoSort;
                                model.MaterialNo = item.MaterialNo;
                                model.ScaleNo = deviceParam.ScaleType;
                                model.StepNo = sectionFormulaDischarge.Section;
                                weighingRecordModels.Add(model);
                            }
                        }
                        // Raised whenever a Discharge section was found, even if the list is
                        // empty.
                        if (scaleWeighingRecordHandler != null)
                        {
                            scaleWeighingRecordHandler(weighingRecordModels);
                        }

                        // Raised after the records and only for a found section.
                        if (dischargeCompleteHandler != null)
                        {
                            dischargeCompleteHandler(deviceParam.ScaleType);
                        }
                    }
                    else
                    {

                    }
                }
                else
                {

                }

                arrLog.Add("排料讯号执行完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);

                // Raised on every discharge completion, whether or not a section was found.
                if (dischargeRunCompleteHandler != null)
                {
                    dischargeRunCompleteHandler(deviceParam.ScaleType);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 中间排料
        /// <summary>
        /// 中间桶排料讯号
        /// </summary>
        public void MiddleDischargeRun()
        {
            try
            {
                // Public entry point for the middle-bucket discharge. Nothing in this method
                // checks section states; that happens in the completion handler.
                if (MNMiddleDischargeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("中间桶排料启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);

                    // Subscribers run before the action is sent, and their handlers cannot stop
                    // it.
                    if (middleDischargeStartHandler != null)
                    {
                        middleDischargeStartHandler(deviceParam.ScaleType);
                    }

                    MNMiddleDischargeStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 中间桶排料启动完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void MNMiddleDischargeStart_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                ScaleFormulaType FormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == deviceParam.ScaleType).FirstOrDefault();
                if (FormulaType != null)
                {
                    // Accepts a section in either MiddleDischarge, which the check-weighing reply
                    // sets, or MoreSectionDischargeWait, which is not set anywhere in this class.
                    // Only the first match moves to MiddleDischargeComplete.
                    SectionFormula sectionFormulaMiddleDischarge
                        = FormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.MiddleDischarge || sms.meteringState == MeteringState.MoreSectionDischargeWait).FirstOrDefault();
                    if (sectionFormulaMiddleDischarge != null)
                    {
                        sectionFormulaMiddleDischarge.meteringState = MeteringState.MiddleDischargeComplete;

                        arrLog = new ArrayList();
                        arrLog.Add("中间桶排料完成");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);

                        // With no matching section, neither the log entry nor the event happens.
                        if (middleDischargeCompleteHandler != null)
                        {
                            middleDischargeCompleteHandler(deviceParam.ScaleType);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 检重处理
        /// <summary>
        /// 检重秤值
        /// </summary>
        public void CheckWeighing()
        {
            try
            {
                // Cleared before the read; FpCheckWeighing_ReadMixedDataComplete sets it.
                isCheckWeighing = false;

                // Both addresses come from the group named OtherParameter, by the titles in
                // deviceParam.MiddleScaleValue and MiddleTolerance. A missing group or title
                // throws and is logged without a retry.
                AutoWeighingSystem.Business.Common.SystemClass.Device middleScaleValueDevice = deviceService.listGroups.Where(g => g.Name == "OtherParameter")
                    .ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.MiddleScaleValue).FirstOrDefault();
                AutoWeighingSystem.Business.Common.SystemClass.Device middleToleranceDevice = deviceService.listGroups.Where(g => g.Name == "OtherParameter")
                    .ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.MiddleTolerance).FirstOrDefault();

                // One block read returns the scale value and the tolerance together.
                FpCheckWeighing.ReadMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.BLOCK_READ,
                    new string[] { middleScaleValueDevice.IO_Address, middleToleranceDevice.IO_Address });

                //读取检重秤值 判断是否成功
                using (Task waitTask = new Task(() =>
                {
                    int iTimeOut = 0;
                    do
                    {
                        //成功退出循环
                        if (isCheckWeighing == true)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                        iTimeOut++;
                    }
                    while (iTimeOut * 100 < 10000);
                }))
                {
                    waitTask.Start();
                    waitTask.Wait();
                }

                // On timeout, the read is repeated on a BackgroundWorker.
                if (isCheckWeighing == false)
                {
                    #region 异步操作
                    BackgroundWorker worker = new BackgroundWorker();
                    try
                    {
                        worker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            CheckWeighing();
                        };
                        worker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                        {
                            worker.Dispose();
                        };
                        worker.RunWorkerAsync();
                    }
                    finally
                    {
                        if (worker != null) worker.Dispose();
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 检重秤值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpCheckWeighing_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // The two addresses are looked up again so that the reply values can be told apart
                // by key.
                AutoWeighingSystem.Business.Common.SystemClass.Device middleScaleValueDevice = deviceService.listGroups.Where(g => g.Name == "OtherParameter")
                    .ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.MiddleScaleValue).FirstOrDefault();
                AutoWeighingSystem.Business.Common.SystemClass.Device middleToleranceDevice = deviceService.listGroups.Where(g => g.Name == "OtherParameter")
                    .ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.MiddleTolerance).FirstOrDefault();

                // Set only after the lookups. If they throw, the CheckWeighing wait runs out and
                // the read is tried again.
                isCheckWeighing = true;

                decimal scaleValue = 0;
                decimal tolerance = 0;
                arrLog = new ArrayList();
                foreach (string strKeyItem in pointValue.Keys)
                {
                    if (strKeyItem == middleScaleValueDevice.IO_Address)
                    {
                        // Values are in hundredths: a raw 1500 gives 15.00. Keys matching neither
                        // address are ignored, and a value missing from the reply stays 0.
                        scaleValue = decimal.Parse(Function.GetIns().Convert16To10(pointValue[strKeyItem]).ToString()) / 100;
                    }
                    else if (strKeyItem == middleToleranceDevice.IO_Address)
                    {
                        tolerance = decimal.Parse(Function.GetIns().Convert16To10(pointValue[strKeyItem]).ToString()) / 100;
                    }
                }

                arrLog.Add("秤值和允差值获取成功");
                arrLog.Add("中间桶值:" + scaleValue);
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SIEMENS, deviceParam.ScaleType);

                ScaleFormulaType FormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == deviceParam.ScaleType).FirstOrDefault();
                if (FormulaType != null)
                {
                    // Only a section in MiddleChecking is handled, the state set at discharge
                    // completion for MachineType "2" or "3". It moves to MiddleDischarge, the
                    // state the middle-discharge completion looks for.
                    SectionFormula sectionFormulaMiddleChecking = FormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.MiddleChecking).FirstOrDefault();
                    if (sectionFormulaMiddleChecking != null)
                    {
                        sectionFormulaMiddleChecking.meteringState = MeteringState.MiddleDischarge;

                        // If another section still waits in DownloadFormula, the metering flag "1"
                        // is written now, and its confirmation starts metering. Because
                        // MeteringFlag blocks for up to about 10 seconds, the two events below are
                        // raised only after it returns.
                        if (FormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.DownloadFormula).Count() > 0)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("存在下一段要计量的数据，写入计量旗标");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
                            MeteringFlag("1");
                        }

                        if (middleDischargeCheckHandler != null)
                        {
                            middleDischargeCheckHandler(deviceParam.ScaleType);
                        }

                        if (middleCheckCompleteHandler != null)
                        {
                            // Building the record can throw, for example when int.Parse meets a
                            // ScaleType that is not an integer. The exception is logged here and
                            // the handler carries on to its final log.
                            try
                            {
                                // SettingValue is the sum of the section's Weight, WeighingValue
                                // the sum of its ActualValue, and RecheckingValue the middle-scale
                                // reading. For example, weights 10 and 5 with actuals 10.02 and
                                // 4.98 give 15 and 15.00, set against a reading such as 14.95.
                                middleCheckCompleteHandler(deviceParam.ScaleType, new WeighingRecheckRecordModel()
                                {
                                    WorkOrderNo = CurrentWorkOrder.WorkOrderNo,
                                    Batch = CurrentWorkOrder.CurrentBatch,
                                    ScaleNo = int.Parse(deviceParam.ScaleType),
                                    StepNo = sectionFormulaMiddleChecking.Section,
                                    SettingValue = sectionFormulaMiddleChecking.listFormulaDetails.Sum(w => w.Weight),
                                    WeighingValue = sectionFormulaMiddleChecking.listFormulaDetails.Sum(w => w.ActualValue),
                                    RecheckingValue = scaleValue
                                });
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                            }

                        }
                    }
                    else
                    {

                    }
                }
                else
                {

                }

                // Logged whether or not a MiddleChecking section was found.
                arrLog = new ArrayList();
                arrLog.Add("检重OK");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 流程间隔
        /// <summary>
        /// 计量旗标
        /// </summary>
        public void MeteringFlag(string strValue)
        {
            try
            {
                // Public. Writes strValue to the SignalFlag device titled
                // deviceParam.MeteringFlag; the check-weighing reply calls it with "1" when
                // another section awaits download.
                isMeteringFlag = false;

                AutoWeighingSystem.Business.Common.SystemClass.Device meteringFlagDevice
                     = deviceService.listGroups.Where(g => g.Name == "SignalFlag").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.MeteringFlag).FirstOrDefault();

                // A single word is written with WORD_WRITE, and strValue is sent as given, without
                // the scaling or conversion the formula fields get.
                FpMeteringFlag.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WORD_WRITE, meteringFlagDevice.IO_Address, new string[] { strValue });

                //通知PLC下载新的配方 写入交握讯号(ON) 判断是否成功
                using (Task waitTask = new Task(() =>
                {
                    int iTimeOut = 0;
                    do
                    {
                        //成功退出循环
                        if (isMeteringFlag == true)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                        iTimeOut++;
                    }
                    while (iTimeOut * 100 < 10000);
                }))
                {
                    waitTask.Start();
                    waitTask.Wait();
                }
                if (isMeteringFlag == false)
                {
                    #region 异步操作
                    BackgroundWorker worker = new BackgroundWorker();
                    try
                    {
                        worker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            // Checked again when the worker runs, so a late confirmation stops the
                            // rewrite; the retry writes the same strValue.
                            if (isMeteringFlag == false) MeteringFlag(strValue);
                        };
                        worker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                        {
                            worker.Dispose();
                        };
                        worker.RunWorkerAsync();
                    }
                    finally
                    {
                        if (worker != null) worker.Dispose();
                    }
                    #endregion
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 计量旗标返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpMeteringFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // When the write completes, the event is raised and then the start-metering action
                // runs. Writing the flag therefore leads to one MeteringRun; a late second
                // confirmation of the same write is dropped.
                lock (handshakeConfirmLock)
                {
                    if (isMeteringFlag == true) return;
                    isMeteringFlag = true;
                }
                arrLog = new ArrayList();
                arrLog.Add("Write 计量旗标 1(通知PLC下载新的配方) 写入成功");
                arrLog.Add("启动开始计量讯号");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);

                // Subscribers run synchronously before MeteringRun, so they learn the flag is
                // confirmed before the start action goes out.
                if (meteringFlagCompleteHandler != null)
                {
                    meteringFlagCompleteHandler(deviceParam.ScaleType);
                }

                MeteringRun();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 排料旗标
        /// </summary>
        public void DischargeFlag(string strValue)
        {
            try
            {
                // Public counterpart for discharge. Writes strValue to the SignalFlag device
                // titled deviceParam.DischargeFlag, and a confirmed write leads to DischargeRun.
                isDischargeFlag = false;

                AutoWeighingSystem.Business.Common.SystemClass.Device dischargeFlagDevice
                    = deviceService.listGroups.Where(g => g.Name == "SignalFlag").ToList().FirstOrDefault().listDevices.Where(t => t.Title == deviceParam.DischargeFlag).FirstOrDefault();

                // A single word written as given, like the metering flag.
                FpDischargeFlag.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WORD_WRITE, dischargeFlagDevice.IO_Address, new string[] { strValue });

                //排料旗标 写入交握讯号(ON) 判断是否成功
                using (Task waitTask = new Task(() =>
                {
                    int iTimeOut = 0;
                    do
                    {
                        //成功退出循环
                        if (isDischargeFlag == true)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                        iTimeOut++;
                    }
                    while (iTimeOut * 100 < 10000);
                }))
                {
                    waitTask.Start();
                    waitTask.Wait();
                }

                if (isDischargeFlag == false)
                {
                    #region 异步操作
                    BackgroundWorker worker = new BackgroundWorker();
                    try
                    {
                        worker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            // Rechecked on the worker, so a confirmation that came in after the
                            // timeout prevents a second write of the same value.
                            if (isDischargeFlag == false) DischargeFlag(strValue);
                        };
                        worker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                        {
                            worker.Dispose();
                        };
                        worker.RunWorkerAsync();
                    }
                    finally
                    {
                        if (worker != null) worker.Dispose();
                    }
                    #endregion
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 排料旗标返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpDischargeFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Likewise, an acknowledged discharge flag goes once straight into DischargeRun,
                // which is still subject to the DischargeStart veto.
                lock (handshakeConfirmLock)
                {
                    if (isDischargeFlag == true) return;
                    isDischargeFlag = true;
                }
                arrLog = new ArrayList();
                arrLog.Add("排料旗标通知成功");
                arrLog.Add("排料交握讯号启动");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);

                // Raised before DischargeRun, so subscribers see the flag confirmed before
                // DischargeStart is asked.
                if (dischargeFlagCompleteHandler != null)
                {
                    dischargeFlagCompleteHandler(deviceParam.ScaleType);
                }

                // Starts the discharge action, subject to the DischargeStart result.
                DischargeRun();

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 配管秤值
        /// <summary>
        /// 管道结果值
        /// </summary>
        public void GetConduitWeighingValue()
        {
            try
            {
                // Reads the weight only for the record at the head of the queue. Draining n
                // records takes n calls, each removing at most one record.
                if (listWeighingRecordModels.Count > 0)
                {
                    isConduitWeighing = false;

                    AutoWeighingSystem.Business.Common.SystemClass.Group GetGroup
                       = deviceService.listGroups.Where(g => g.Name == deviceParam.GetWeighing).ToList().FirstOrDefault();
                    // MeasurementIndex is formatted as two digits to match a device Title in the
                    // GetWeighing group: 3 becomes "03", and 12 stays "12".
                    AutoWeighingSystem.Business.Common.SystemClass.Device stationConduitWeighingValueDevice
                        = GetGroup.listDevices.Where(t => t.Title == listWeighingRecordModels.Peek().MeasurementIndex.ToString("00")).FirstOrDefault();

                    if (stationConduitWeighingValueDevice != null)
                    {
                        // Reads one word from that device's address.
                        FpConduitWeighingValue.ReadSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo,
                            CommandCode.WORD_READ, stationConduitWeighingValueDevice.IO_Address, 1);
                    }
                    else
                    {
                        // No device matches the index, so the flag is set at once. The wait below
                        // ends at its first check, nothing is read, and the record stays at the
                        // head of the queue.
                        isConduitWeighing = true;
                    }
                }
                else
                {
                    // Empty queue: same immediate exit, with no read.
                    isConduitWeighing = true;
                }

                //读取管道秤值 判断是否成功
                using (Task waitTask = new Task(() =>
                {
                    int iTimeOut = 0;
                    do
                    {
                        //成功退出循环
                        if (isConduitWeighing == true)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                        iTimeOut++;
                    }
                    while (iTimeOut * 100 < 10000);
                }))
                {
                    waitTask.Start();
                    waitTask.Wait();
                }

                // On timeout, the whole method runs again on a worker and peeks the head of the
                // queue afresh.
                if (isConduitWeighing == false)
                {
                    #region 异步操作
                    BackgroundWorker worker = new BackgroundWorker();
                    try
                    {
                        worker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            GetConduitWeighingValue();
                        };
                        worker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args)
                        {
                            worker.Dispose();
                        };
                        worker.RunWorkerAsync();
                    }
                    finally
                    {
                        if (worker != null) worker.Dispose();
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        /// <summary>
        /// 管道结果值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpConduitWeighingValue_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Set even when the reply is not used, so the wait ends after any reply. A reply
                // for another address leaves the record queued for the next call.
                isConduitWeighing = true;

                if (pointValue.Keys.Count > 0)
                {
                    // The expected device is recomputed from the current head of the queue. With
                    // an empty queue it is null and the reply is ignored.
                    AutoWeighingSystem.Business.Common.SystemClass.Device expectedDevice = listWeighingRecordModels.Count > 0
                        ? deviceService.listGroups.Where(g => g.Name == deviceParam.GetWeighing).ToList().FirstOrDefault()
                            .listDevices.Where(t => t.Title == listWeighingRecordModels.Peek().MeasurementIndex.ToString("00")).FirstOrDefault()
                        : null;
                    if (expectedDevice != null && pointValue.Keys.First() == expectedDevice.IO_Address)
                    {
                        // The record is dequeued only after a reply for its own address, one
                        // record per read. The value is in hundredths, so a raw value of 250
                        // becomes 2.50.
                        WeighingRecordModel model = listWeighingRecordModels.Dequeue();
                        model.WeighingValue = decimal.Parse(Function.GetIns().Convert16To10(pointValue[pointValue.Keys.FirstOrDefault()]).ToString()) / 100;

                        //触发称重记录事件
                        if (scaleWeighingRecordBarcodeHandler != null)
                        {
                            // Subscribers receive the record already removed from the queue, with
                            // its weight filled in from this reply.
                            scaleWeighingRecordBarcodeHandler(model);
                        }
                        arrLog = new ArrayList();
                        arrLog.Add("管道获取值:" + (decimal.Parse(Function.GetIns().Convert16To10(pointValue[pointValue.Keys.FirstOrDefault()]).ToString()) / 100));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.TCP, deviceParam.ScaleType);

                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 释放
        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Every wait flag is set to true, so a wait loop still polling ends at its next check
            // without scheduling a retry. The three lock-guarded confirmation handlers also return
            // early if their reply comes later.
            isCheckWeighing = true;
            isConduitWeighing = true;
            isDownload = true;
            isDownloadOFF = true;
            isDischargeFlag = true;
            isDownloadON = true;
            isMeteringFlag = true;
            isUpLoadOFF = true;
            isUpLoadON = true;
            isWeighingComplete = true;

            // InitLoad is called on both RequestNotify handshakes and on the three MasterNotify
            // starters. The FatekProtocol objects and the two monitors are not touched here, and
            // their handlers stay subscribed.
            RNDownloadDevice.InitLoad();
            RNUpLoadDevice.InitLoad();

            MNMeteringStart.InitLoad();
            MNDischargeStart.InitLoad();
            MNMiddleDischargeStart.InitLoad();
        }
        #endregion
    }
}
