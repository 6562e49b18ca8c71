/*
 * Drives a weighing template's run-state display and the signal calls around metering and
 * discharge. SetRunningState maps a RunningState to the start button's resource text, brushes and
 * enable flag, and copies the state into the shared SystemClass.RealTimeValue. AutoManual switches
 * between IDLE and MANUAL by writing a two-value pair. Most of the other methods wrap a single
 * signal call in a new BackgroundWorker, so the caller returns at once and the worker disposes
 * itself when done. AMetering_HostON and AOldMetering_HostON find the first formula detail of the
 * section being metered on a scale and copy its bucket and material data into that scale's
 * real-time values.
 */
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.PropertyUI;
using Common;
using DeviceService;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 自定义模版
    /// </summary>
    public partial class CustomTemplate : System.Windows.Controls.Control
    {
        /// <summary>
        /// 信号复位
        /// </summary>
        private void ResetBool()
        {
            // Sets each of these flag fields back to true in one place, so the signal methods that
            // test them start again from the same state.
            this.isAutoManual = true;
            this.isCall_AOFF = true;
            this.isCall_AON = true;
            this.isCall_BOFF = true;
            this.isCall_BON = true;
            this.isDischargeReadyOFF = true;
            this.isDischargeReadyON = true;
            this.isPauseOFF = true;
            this.isPauseON = true;
            this.isReadyOFF = true;
            this.isReadyON = true;
            this.isACallON = true;
            this.isCall_AOFF = true;
            this.isBCallON = true;
            this.isBCallOFF = true;
            this.isAMeteringON = true;
            this.isAMeteringOFF = true;
            this.isBMeteringON = true;
            this.isBMeteringOFF = true;
            this.isADischargeON = true;
            this.isADischargeOFF = true;
            this.isBDischargeON = true;
            this.isBDischargeOFF = true;
        }



        /// <summary>
        /// 程控手控切换
        /// </summary>
        public void AutoManual()
        {
            try
            {
                // IDLE writes the pair {"0","1"} and MANUAL writes {"1","0"}. Any other state,
                // such as RUNNING or Pause, writes nothing. The write runs on the caller's thread,
                // not through AutoManualWriteAsync.
                if (this.runningState == RunningState.IDLE)
                {
                    string[] strValue = { "0", "1" };
                    AutoManualWrite(strValue);
                }
                else if (this.runningState == RunningState.MANUAL)
                {
                    string[] strValue = { "1", "0" };
                    AutoManualWrite(strValue);
                }
            }
            catch (Exception ex)
            {
                // A failing write is only logged. runningState is not changed here, so it keeps
                // its old value.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ACCEPT_INFORMATION);
            }
        }

        /// <summary>
        /// 设置运转状态
        /// </summary>
        /// <param name="value"></param>
        private void SetRunningState(RunningState value)
        {
            // Each case sets the start button's content through a resource reference, so the label
            // follows later changes to that resource. Each case also sets the background and
            // foreground brushes, enables the button, and updates both the local runningState and
            // the shared SystemClass.RealTimeValue.runningState. Other code reads the state from
            // either place, so the two must stay equal. A value outside these five cases changes
            // nothing.
            switch (value)
            {
                case RunningState.IDLE:
                    this.btnStart.SetResourceReference(Button.ContentProperty, "W0510");
                    this.b_Color = new SolidColorBrush(Color.FromRgb(230, 146, 4));
                    this.f_Color = new SolidColorBrush(Colors.White);
                    this.btnEnable = true;
                    this.runningState = RunningState.IDLE;
                    // Copies the state into the process-wide real-time value object, so other
                    // components read the same state without a reference to this control.
                    SystemClass.RealTimeValue.runningState = RunningState.IDLE;                  
                    break;
                case RunningState.Ready:
                    this.btnStart.SetResourceReference(Button.ContentProperty, "W0511");
                    this.b_Color = new SolidColorBrush(Color.FromRgb(0, 51, 153));
                    this.f_Color = new SolidColorBrush(Colors.White);
                    this.btnEnable = true;
                    this.runningState = RunningState.Ready;
                    SystemClass.RealTimeValue.runningState = RunningState.Ready;
                    break;
                case RunningState.RUNNING:
                    this.btnStart.SetResourceReference(Button.ContentProperty, "W0512");
                    this.b_Color = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                    this.f_Color = new SolidColorBrush(Colors.Black);
                    this.btnEnable = true;
                    this.runningState = RunningState.RUNNING;
                    SystemClass.RealTimeValue.runningState = RunningState.RUNNING;
                    break;
                case RunningState.Pause:
                    this.btnStart.SetResourceReference(Button.ContentProperty, "W0513");
                    this.b_Color = new SolidColorBrush(Color.FromRgb(230, 146, 4));
                    this.f_Color = new SolidColorBrush(Colors.Black);
                    this.btnEnable = true;
                    this.runningState = RunningState.Pause;
                    SystemClass.RealTimeValue.runningState = RunningState.Pause;
                    break;
                case RunningState.MANUAL:
                    this.btnStart.SetResourceReference(Button.ContentProperty, "W0515");
                    this.b_Color = new SolidColorBrush(Color.FromRgb(102, 204, 0));
                    this.f_Color = new SolidColorBrush(Colors.White);
                    this.btnEnable = true;
                    this.runningState = RunningState.MANUAL;
                    SystemClass.RealTimeValue.runningState = RunningState.MANUAL;
                    break;
            }
        }

        private void AutoManualWriteAsync(string[] strValue)//程控手控切换
        {
            // Same pattern as the wrappers below: a new worker per call runs AutoManualWrite on a
            // thread-pool thread and is disposed in its completed handler. Two calls made back to
            // back can finish in either order.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                AutoManualWrite(strValue);
            };
            // Any exception from the work lambda ends up in args.Error of this event. This handler
            // only disposes the worker and does not read that value.
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void CarCall_AOFFWrite()//A小车呼叫吊罐关闭通知
        {
            // Runs Call_AOFF off the calling thread. The method returns before the signal has been
            // written.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                Call_AOFF();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void AMeteringWrite()//报送皮带秤A计量开始
        {
            // Runs AMeteringON in the background. It has no ordering with other wrappers started
            // around the same time.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                AMeteringON();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void ADischargeWrite()//报送皮带秤A卸料开始
        {
            // Runs ADischargeON off the calling thread through a single-use worker.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                ADischargeON();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void CarCall_AONWrite()//A小车呼叫吊罐启动通知
        {
            // Runs Call_AON in the background. The worker disposes itself when DoWork ends.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                Call_AON();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void CarCall_BONWrite()//B小车呼叫吊罐启动通知
        {
            // Runs Call_BON in the background through a new worker.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                Call_BON();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void CarCall_BOFFWrite()//B小车呼叫吊罐关闭通知
        {
            // Runs Call_BOFF in the background through a new worker.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                Call_BOFF();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void BMeteringWrite()//报送皮带秤B计量开始
        {
            // Runs BMeteringON off the calling thread.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                BMeteringON();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void BMeteringOFFWrite()//报送皮带秤B计量结束
        {
            // Runs BMeteringOFF off the calling thread.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                BMeteringOFF();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void BDischargeWrite()//报送皮带秤B卸料开始
        {
            // Runs BDischargeON off the calling thread.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                BDischargeON();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void ADischargeOFFWrite()//报送皮带秤A卸料结束
        {
            // Runs ADischargeOFF off the calling thread.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                ADischargeOFF();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void BDischargeOFFWrite()//报送皮带秤B卸料结束
        {
            // Runs BDischargeOFF off the calling thread.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                BDischargeOFF();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void ACallONWrite()//A呼叫启动
        {
            // Runs ACallON in the background through a single-use worker.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                ACallON();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void BCallONWrite()//B呼叫启动
        {
            // Runs BCallON in the background through a single-use worker.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                BCallON();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void BCallOFFWrite()//B呼叫结束
        {
            // Runs BCallOFF in the background through a single-use worker.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                BCallOFF();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void MachingGiveUpWrite()//下料点放弃
        {
            // Giving up the discharge point is sent as ADischargeReadyOFF, run in the background.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                ADischargeReadyOFF();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void DischargeReady_ONWrite()//下料点就绪
        {
            // Marks the discharge point ready by running ADischargeReadyON in the background.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                ADischargeReadyON();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void AMetering_HostON(string strScale)//A计量开始主机
        {
            BackgroundWorker b = new BackgroundWorker();
            // The value is 1, so the lookup below needs at least one formula detail and then takes
            // the element at index 0.
            var MeasurementIndex = 1;
            b.DoWork += (send, args) =>
            {
                try
                {
                    FormulaDetailModel seq = null;
                    // Picks the first scale formula whose FormulaType equals strScale. If none
                    // matches, seq stays null and the switch below writes the defaults.
                    var meteringScale = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == strScale).FirstOrDefault();
                    if (meteringScale != null)
                    {
                        // Only the first section in the Metering state is used. If no section is
                        // metering, the result is the same as having no matching scale.
                        var SectionFormula = meteringScale.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).FirstOrDefault();
                        if (SectionFormula != null)
                        {
                            // Guards the list index below. An empty detail list leaves seq null
                            // instead of throwing.
                            if (SectionFormula.listFormulaDetails.Count >= MeasurementIndex)
                            {
                                // Sorts by Sequence before picking, so the detail list's own order
                                // does not matter. For example, details with Sequence 3, 1 and 2
                                // give the one with Sequence 1. StartTime is stamped on that
                                // detail, which is the object held in the work order's list.
                                seq = SectionFormula.listFormulaDetails.OrderBy(fd => fd.Sequence).ToList()[MeasurementIndex - 1];
                                seq.StartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

                                // AreaNo is shifted up by one when copied into the bucket request.
                                // A detail with AreaNo 0 is sent as AreaNo 1.
                                BucketsModel buckets = new BucketsModel
                                {
                                    AreaNo = seq.AreaNo + 1,
                                    MaterialNo = seq.MaterialNo,
                                    PlcBucketNo = seq.BarrelNo,
                                    BucketGroup = seq.BucketGroupNo
                                };
                                // The quantity lookup runs before the log and before the real-time
                                // values are set, all on this worker thread.
                                GetMaterialQty(strScale, buckets);
                                // showInfo is a field of the control, not a local. Workers running
                                // at the same time each replace it before writing their own log
                                // lines.
                                showInfo = new ArrayList();
                                showInfo.Add(string.Format("原料计量启动，料号：{0}开始时间：{1}", seq.MaterialNo, seq.StartTime));
                                showInfo.Add(string.Format("AreaNo：{0}，MaterialNo：{1}，PlcBucketNo：{2}，BucketGroup：{3}，料号：{0}开始时间：{1}", buckets.AreaNo, buckets.MaterialNo, buckets.PlcBucketNo, buckets.BucketGroup));
                                Log.GetIns().WriteReadmeLog(showInfo, Log.LogType.FORMULA, strScale);
                            }
                        }
                    }
                    // "1" writes the host scale's values, "2" the deputy's and "3" the liquid's.
                    // Any other key updates no real-time value. With seq null the set value
                    // becomes 0 and the bucket and material numbers become empty strings, which
                    // clears the values left by an earlier material.
                    switch (strScale)
                    {
                        case "1":
                            // SetValue is cast to decimal for the real-time value and passed
                            // uncast to batching below.
                            SystemClass.RealTimeValue.HostRealTimeValue.SetValue = seq == null ? 0 : (decimal)seq.SetValue;//设定值取当前配方原料的设定值
                            SystemClass.RealTimeValue.HostRealTimeValue.BucketNo = seq != null ? seq.BucketNo : "";//料罐号
                            SystemClass.RealTimeValue.HostRealTimeValue.MaterialNo = seq != null ? seq.MaterialNo : "";//料号
                            showInfo = new ArrayList();
                            showInfo.Add(string.Format("原料计量启动，SetValue：{0}，BucketNo：{1}，BucketNo：{2}", SystemClass.RealTimeValue.HostRealTimeValue.SetValue, SystemClass.RealTimeValue.HostRealTimeValue.BucketNo, SystemClass.RealTimeValue.HostRealTimeValue.MaterialNo));
                            Log.GetIns().WriteReadmeLog(showInfo, Log.LogType.FORMULA, strScale);
                            break;
                        case "2":
                            SystemClass.RealTimeValue.DeputyRealTimeValue.SetValue = seq == null ? 0 : (decimal)seq.SetValue;
                            SystemClass.RealTimeValue.DeputyRealTimeValue.BucketNo = seq != null ? seq.BucketNo : ""; ;
                            SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialNo = seq != null ? seq.MaterialNo : "";//料号
                            showInfo = new ArrayList();
                            showInfo.Add(string.Format("原料计量启动，SetValue：{0}，BucketNo：{1}，BucketNo：{2}", SystemClass.RealTimeValue.DeputyRealTimeValue.SetValue, SystemClass.RealTimeValue.DeputyRealTimeValue.BucketNo, SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialNo));
                            Log.GetIns().WriteReadmeLog(showInfo, Log.LogType.FORMULA, strScale);
                            break;
                        case "3":
                            SystemClass.RealTimeValue.LiquidRealTimeValue.SetValue = seq == null ? 0 : (decimal)seq.SetValue;
                            SystemClass.RealTimeValue.LiquidRealTimeValue.BucketNo = seq != null ? seq.BucketNo : "";
                            SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialNo = seq != null ? seq.MaterialNo : "";//料号
                            showInfo = new ArrayList();
                            showInfo.Add(string.Format("原料计量启动，SetValue：{0}，BucketNo：{1}，BucketNo：{2}", SystemClass.RealTimeValue.LiquidRealTimeValue.SetValue, SystemClass.RealTimeValue.LiquidRealTimeValue.BucketNo, SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialNo));
                            Log.GetIns().WriteReadmeLog(showInfo, Log.LogType.FORMULA, strScale);
                            break;
                        default: break;
                    }
                    // Result is 0 on success. When an exception is caught below, Result is never
                    // set.
                    args.Result = 0;
                    // The batching callback runs only when a subscriber exists and a detail was
                    // found. It receives the material number, the set value and the current batch
                    // from the shared production notice, on the worker thread.
                    if (batching != null && seq != null)
                    {
                        batching(seq.MaterialNo, seq.SetValue, SystemClass.RealTimeValue.currentProductionNotify.CurrentBatch);
                    }
                }
                catch (Exception ex)
                {
                    // Catching here keeps a failed lookup from reaching args.Error. The real-time
                    // values may already be partly updated when this runs.
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.ACCEPT_INFORMATION);
                }
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void AOldMetering_HostON(string strScale)//A计量开始主机
        {
            BackgroundWorker b = new BackgroundWorker();
            // Same lookup as AMetering_HostON, with these differences: it does not stamp
            // StartTime, does not log, and does not call batching.
            var MeasurementIndex = 1;
            b.DoWork += (send, args) =>
            {
                try
                {
                    FormulaDetailModel seq = null;
                    var meteringScale = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == strScale).FirstOrDefault();
                    if (meteringScale != null)
                    {
                        var SectionFormula = meteringScale.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).FirstOrDefault();
                        if (SectionFormula != null)
                        {
                            if (SectionFormula.listFormulaDetails.Count >= MeasurementIndex)
                            {
                                seq = SectionFormula.listFormulaDetails.OrderBy(fd => fd.Sequence).ToList()[MeasurementIndex - 1];

                                BucketsModel buckets = new BucketsModel
                                {
                                    AreaNo = seq.AreaNo + 1,
                                    MaterialNo = seq.MaterialNo,
                                    PlcBucketNo = seq.BarrelNo,
                                    BucketGroup = seq.BucketGroupNo
                                };
                                // Uses oldGetMaterialStock in place of GetMaterialQty for the
                                // bucket built from the first detail.
                                oldGetMaterialStock(strScale, buckets);
                            }
                        }
                    }
                    // Writes only the old bucket and material fields of the chosen scale. SetValue
                    // and the current bucket and material fields are left as they are. A null seq
                    // stores empty strings.
                    switch (strScale)
                    {
                        case "1":
                            SystemClass.RealTimeValue.HostRealTimeValue.oldBucketNo = seq != null ? seq.BucketNo : "";//料罐号
                            SystemClass.RealTimeValue.HostRealTimeValue.oldMaterialNo = seq != null ? seq.MaterialNo : "";//料号                        
                            break;
                        case "2":
                            SystemClass.RealTimeValue.DeputyRealTimeValue.oldBucketNo = seq != null ? seq.BucketNo : "";
                            SystemClass.RealTimeValue.DeputyRealTimeValue.oldMaterialNo = seq != null ? seq.MaterialNo : "";//料号  
                            break;
                        case "3":
                            SystemClass.RealTimeValue.LiquidRealTimeValue.oldBucketNo = seq != null ? seq.BucketNo : "";
                            SystemClass.RealTimeValue.LiquidRealTimeValue.oldMaterialNo = seq != null ? seq.MaterialNo : "";//料号  
                            break;
                        default: break;
                    }

                    args.Result = 0;

                }
                catch (Exception ex)
                {
                    // Errors are logged the same way as in AMetering_HostON, and the old fields
                    // may be partly written.
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.ACCEPT_INFORMATION);
                }
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void AMetering_HostOFF(string strScale)//A计量结束主机
        {
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                try
                {
                    args.Result = 0;
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.ACCEPT_INFORMATION);
                }
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        /// <summary>
        /// 卸将计量开始
        /// </summary>
        /// <param name="strScale"></param>
        private void ADischarge_HostON(string strScale)//卸料开始
        {
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                try
                {
                    args.Result = 0;
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.ACCEPT_INFORMATION);
                }
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        /// <summary>
        /// 卸料结束
        /// </summary>
        /// <param name="strScale"></param>
        private void ADischarge_HostOFF(string strScale)//卸料结束
        {
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                try
                {
                    args.Result = 0;
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.ACCEPT_INFORMATION);
                }
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void AMetering_ONWrite()//报送皮带秤A计量开始
        {
            // Runs AMeteringON in the background, the same as AMeteringWrite.
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                AMeteringON();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        private void ADischargeON(string strScale)//报送皮带秤A卸料开始
        {
            BackgroundWorker b = new BackgroundWorker();
            b.DoWork += (send, args) =>
            {
                // Called with no arguments, so it binds to the parameterless ADischargeON
                // overload, not back to this method.
                ADischargeON();
            };
            b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
            b.RunWorkerAsync();
        }

        public virtual void test1()
        {
        }
        public virtual void test2()
        {
        }
        public virtual void test3()
        {
        }

        /// <summary>
        /// Empty and virtual, so barcode data passed here is dropped unless a subclass overrides
        /// it.
        /// </summary>
        public virtual void ManualBarcode_DataReceived(string data)
        {
        }

        private void btnStart_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Hands the click to OnBtnStartClick, which handles the start button's action.
            OnBtnStartClick();
        }
    }
}
