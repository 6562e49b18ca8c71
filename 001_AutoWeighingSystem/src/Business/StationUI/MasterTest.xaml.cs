/*
 * Drives measurement points on and off and keeps a start button in step with the machine's running
 * state. Each write-only measurement property compares the new flag with its backing field and
 * calls MeasurementON or MeasurementOFF only when the flag changes. The three groups pass "1", "2"
 * or "3" as the first argument, with the point number as the second. MState stores the state in a
 * dependency property, then restyles btnStart on its dispatcher and copies the state into
 * runningState and SystemClass.RealTimeValue.runningState. Four events keep their handler lists
 * through lock-free compare-and-swap loops, so handlers can be added or removed from any thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.PropertyUI;
using System.Threading;
using System.Windows.Markup;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// MasterTest.xaml 的交互逻辑
    /// </summary>
    public partial class MasterTest : UserControl
    {
        #region 设备属性
        /// <summary>
        /// There is no getter, so callers cannot read this flag back. The backing field only
        /// records the last value that was applied to the point.
        /// </summary>
        public bool HostMeasurement_NO_9
        {
            set
            {
                // Writing the value the field already holds calls nothing, so repeated writes of
                // the same flag do not resend a command. The field is assigned only after the call
                // returns, so if MeasurementON or MeasurementOFF throws, the old value stays and
                // the next write of the same flag tries again.
                if (!(_HostMeasurement_NO_9 == value))
                {
                    // The host group passes "1" and covers points 9 to 12. For example, writing
                    // true here while the field is false calls MeasurementON("1", 9) and then
                    // stores true.
                    if (value) { MeasurementON("1", 9); } else { MeasurementOFF("1", 9); }
                    _HostMeasurement_NO_9 = value;
                }
            }
        }
        public bool HostMeasurement_NO_10
        {
            set
            {
                if (!(_HostMeasurement_NO_10 == value))
                {
                    // Same pattern as point 9: writing false while the field is true calls
                    // MeasurementOFF("1", 10) and then clears the field.
                    if (value) { MeasurementON("1", 10); } else { MeasurementOFF("1", 10); }
                    _HostMeasurement_NO_10 = value;
                }
            }
        }
        public bool HostMeasurement_NO_11
        {
            set
            {
                if (!(_HostMeasurement_NO_11 == value))
                {
                    if (value) { MeasurementON("1", 11); } else { MeasurementOFF("1", 11); }
                    _HostMeasurement_NO_11 = value;
                }
            }
        }
        public bool HostMeasurement_NO_12
        {
            set
            {
                if (!(_HostMeasurement_NO_12 == value))
                {
                    if (value) { MeasurementON("1", 12); } else { MeasurementOFF("1", 12); }
                    _HostMeasurement_NO_12 = value;
                }
            }
        }

        /// <summary>
        /// The deputy group passes "2" with points 1 to 12. Every property in the group uses its
        /// own backing field, so toggling one point never changes the stored flag of another.
        /// </summary>
        public bool DeputyMeasurement_NO_1
        {
            set
            {
                if (!(_DeputyMeasurement_NO_1 == value))
                {
                    // Writing true then true again gives one MeasurementON("2", 1) call. The
                    // second write matches the field and is skipped.
                    if (value) { MeasurementON("2", 1); } else { MeasurementOFF("2", 1); }
                    _DeputyMeasurement_NO_1 = value;
                }
            }
        }
        public bool DeputyMeasurement_NO_2
        {
            set
            {
                if (!(_DeputyMeasurement_NO_2 == value))
                {
                    if (value) { MeasurementON("2", 2); } else { MeasurementOFF("2", 2); }
                    _DeputyMeasurement_NO_2 = value;
                }
            }
        }
        public bool DeputyMeasurement_NO_3
        {
            set
            {
                if (!(_DeputyMeasurement_NO_3 == value))
                {
                    if (value) { MeasurementON("2", 3); } else { MeasurementOFF("2", 3); }
                    _DeputyMeasurement_NO_3 = value;
                }
            }
        }
        public bool DeputyMeasurement_NO_4
        {
            set
            {
                if (!(_DeputyMeasurement_NO_4 == value))
                {
                    if (value) { MeasurementON("2", 4); } else { MeasurementOFF("2", 4); }
                    _DeputyMeasurement_NO_4 = value;
                }
            }
        }
        public bool DeputyMeasurement_NO_5
        {
            set
            {
                if (!(_DeputyMeasurement_NO_5 == value))
                {
                    if (value) { MeasurementON("2", 5); } else { MeasurementOFF("2", 5); }
                    _DeputyMeasurement_NO_5 = value;
                }
            }
        }
        public bool DeputyMeasurement_NO_6
        {
            set
            {
                if (!(_DeputyMeasurement_NO_6 == value))
                {
                    if (value) { MeasurementON("2", 6); } else { MeasurementOFF("2", 6); }
                    _DeputyMeasurement_NO_6 = value;
                }
            }
        }
        public bool DeputyMeasurement_NO_7
        {
            set
            {
                if (!(_DeputyMeasurement_NO_7 == value))
                {
                    if (value) { MeasurementON("2", 7); } else { MeasurementOFF("2", 7); }
                    _DeputyMeasurement_NO_7 = value;
                }
            }
        }
        public bool DeputyMeasurement_NO_8
        {
            set
            {
                if (!(_DeputyMeasurement_NO_8 == value))
                {
                    // The point number passed here has to match the property's suffix and its own
                    // backing field. Copying a block without changing all three would switch a
                    // different point from the one whose flag is stored.
                    if (value) { MeasurementON("2", 8); } else { MeasurementOFF("2", 8); }
                    _DeputyMeasurement_NO_8 = value;
                }
            }
        }
        public bool DeputyMeasurement_NO_9
        {
            set
            {
                if (!(_DeputyMeasurement_NO_9 == value))
                {
                    if (value) { MeasurementON("2", 9); } else { MeasurementOFF("2", 9); }
                    _DeputyMeasurement_NO_9 = value;
                }
            }
        }
        public bool DeputyMeasurement_NO_10
        {
            set
            {
                if (!(_DeputyMeasurement_NO_10 == value))
                {
                    if (value) { MeasurementON("2", 10); } else { MeasurementOFF("2", 10); }
                    _DeputyMeasurement_NO_10 = value;
                }
            }
        }
        public bool DeputyMeasurement_NO_11
        {
            set
            {
                if (!(_DeputyMeasurement_NO_11 == value))
                {
                    if (value) { MeasurementON("2", 11); } else { MeasurementOFF("2", 11); }
                    _DeputyMeasurement_NO_11 = value;
                }
            }
        }
        public bool DeputyMeasurement_NO_12
        {
            set
            {
                if (!(_DeputyMeasurement_NO_12 == value))
                {
                    if (value) { MeasurementON("2", 12); } else { MeasurementOFF("2", 12); }
                    _DeputyMeasurement_NO_12 = value;
                }
            }
        }

        /// <summary>
        /// The liquid group passes "3" with points 1 to 12, using the same change-only rule as the
        /// other two groups.
        /// </summary>
        public bool LiquidMeasurement_NO_1
        {
            set
            {
                if (!(_LiquidMeasurement_NO_1 == value))
                {
                    if (value) { MeasurementON("3", 1); } else { MeasurementOFF("3", 1); }
                    _LiquidMeasurement_NO_1 = value;
                }
            }
        }
        public bool LiquidMeasurement_NO_2
        {
            set
            {
                if (!(_LiquidMeasurement_NO_2 == value))
                {
                    if (value) { MeasurementON("3", 2); } else { MeasurementOFF("3", 2); }
                    _LiquidMeasurement_NO_2 = value;
                }
            }
        }
        public bool LiquidMeasurement_NO_3
        {
            set
            {
                if (!(_LiquidMeasurement_NO_3 == value))
                {
                    if (value) { MeasurementON("3", 3); } else { MeasurementOFF("3", 3); }
                    _LiquidMeasurement_NO_3 = value;
                }
            }
        }
        public bool LiquidMeasurement_NO_4
        {
            set
            {
                if (!(_LiquidMeasurement_NO_4 == value))
                {
                    // Writing false, then true, then false from a starting value of true gives
                    // MeasurementOFF("3", 4), then MeasurementON("3", 4), then MeasurementOFF("3",
                    // 4), one call per actual change.
                    if (value) { MeasurementON("3", 4); } else { MeasurementOFF("3", 4); }
                    _LiquidMeasurement_NO_4 = value;
                }
            }
        }
        public bool LiquidMeasurement_NO_5
        {
            set
            {
                if (!(_LiquidMeasurement_NO_5 == value))
                {
                    if (value) { MeasurementON("3", 5); } else { MeasurementOFF("3", 5); }
                    _LiquidMeasurement_NO_5 = value;
                }
            }
        }
        public bool LiquidMeasurement_NO_6
        {
            set
            {
                if (!(_LiquidMeasurement_NO_6 == value))
                {
                    if (value) { MeasurementON("3", 6); } else { MeasurementOFF("3", 6); }
                    _LiquidMeasurement_NO_6 = value;
                }
            }
        }
        public bool LiquidMeasurement_NO_7
        {
            set
            {
                if (!(_LiquidMeasurement_NO_7 == value))
                {
                    if (value) { MeasurementON("3", 7); } else { MeasurementOFF("3", 7); }
                    _LiquidMeasurement_NO_7 = value;
                }
            }
        }
        public bool LiquidMeasurement_NO_8
        {
            set
            {
                if (!(_LiquidMeasurement_NO_8 == value))
                {
                    if (value) { MeasurementON("3", 8); } else { MeasurementOFF("3", 8); }
                    _LiquidMeasurement_NO_8 = value;
                }
            }
        }
        public bool LiquidMeasurement_NO_9
        {
            set
            {
                if (!(_LiquidMeasurement_NO_9 == value))
                {
                    if (value) { MeasurementON("3", 9); } else { MeasurementOFF("3", 9); }
                    _LiquidMeasurement_NO_9 = value;
                }
            }
        }
        public bool LiquidMeasurement_NO_10
        {
            set
            {
                if (!(_LiquidMeasurement_NO_10 == value))
                {
                    if (value) { MeasurementON("3", 10); } else { MeasurementOFF("3", 10); }
                    _LiquidMeasurement_NO_10 = value;
                }
            }
        }
        public bool LiquidMeasurement_NO_11
        {
            set
            {
                if (!(_LiquidMeasurement_NO_11 == value))
                {
                    if (value) { MeasurementON("3", 11); } else { MeasurementOFF("3", 11); }
                    _LiquidMeasurement_NO_11 = value;
                }
            }
        }
        public bool LiquidMeasurement_NO_12
        {
            set
            {
                if (!(_LiquidMeasurement_NO_12 == value))
                {
                    // This is the last point of the liquid group. All 36 properties share the same
                    // compare, call, then store order.
                    if (value) { MeasurementON("3", 12); } else { MeasurementOFF("3", 12); }
                    _LiquidMeasurement_NO_12 = value;
                }
            }
        }

        /// <summary>
        /// The getter reads the dependency property, and the setter is the only place shown that
        /// restyles the start button and mirrors the state into runningState and
        /// SystemClass.RealTimeValue.runningState.
        /// </summary>
        public RunningState MState
        {
            get { return (RunningState)GetValue(xStateMachine); }
            set
            {
                // SetValue runs on the calling thread before any dispatching. WPF requires a
                // dependency property to be set from the thread that owns the control, so this
                // setter must be called on that UI thread.
                SetValue(xStateMachine, value);
                // Dispatcher.Invoke is synchronous, so the setter returns only after the button
                // and both mirrored state fields have been updated. Called on the owning thread,
                // it runs the delegate directly.
                btnStart.Dispatcher.Invoke(new Action(delegate
                {
                    // The switch reads MState back through the getter rather than the value
                    // parameter. It therefore acts on whatever the dependency property holds at
                    // that moment, including any value its metadata may have coerced.
                    switch (this.MState)
                    {
                        case RunningState.IDLE:
                            // The button text comes from an application resource looked up by key.
                            // FindResource throws if the key is missing, and the remaining cases
                            // would then not run.
                            btnStart.Content = Application.Current.FindResource("W0510").ToString();//待机中
                            // Each case writes the same state to the local runningState field and
                            // to the shared SystemClass.RealTimeValue object, so code that reads
                            // either copy sees the new state once this delegate finishes.
                            runningState = RunningState.IDLE;
                            SystemClass.RealTimeValue.runningState = RunningState.IDLE;
                            btnStart.IsEnabled = true;
                            btnStart.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                            // IDLE uses white text on an orange background of RGB 230, 146, 4, the
                            // same look that MANUAL uses.
                            btnStart.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(230, 146, 4));
                            break;
                        case RunningState.Ready:
                            btnStart.Content = Application.Current.FindResource("W0511").ToString();//准备就绪
                            runningState = RunningState.Ready;
                            SystemClass.RealTimeValue.runningState = RunningState.Ready;
                            btnStart.IsEnabled = true;
                            btnStart.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                            // Ready is the only state with a blue background, RGB 0, 51, 153.
                            btnStart.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(00, 51, 153));
                            break;
                        case RunningState.RUNNING:
                            btnStart.Content = Application.Current.FindResource("W0512").ToString();//运行中
                            runningState = RunningState.RUNNING;
                            SystemClass.RealTimeValue.runningState = RunningState.RUNNING;
                            btnStart.IsEnabled = true;
                            // RUNNING and Pause use the same black text on green RGB 102, 204, 0,
                            // so only the resource text tells them apart.
                            btnStart.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                            btnStart.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 204, 0));
                            break;
                        case RunningState.Pause:
                            btnStart.Content = Application.Current.FindResource("W0513").ToString();//暂停中
                            runningState = RunningState.Pause;
                            SystemClass.RealTimeValue.runningState = RunningState.Pause;
                            btnStart.IsEnabled = true;
                            btnStart.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                            btnStart.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 204, 0));
                            break;
                        // Every listed case leaves the button enabled. There is no default branch,
                        // so any other RunningState value is stored in the dependency property but
                        // leaves the button and both mirrored fields unchanged.
                        case RunningState.MANUAL:
                            btnStart.Content = Application.Current.FindResource("W0515").ToString();//手动中
                            runningState = RunningState.MANUAL;
                            SystemClass.RealTimeValue.runningState = RunningState.MANUAL;
                            btnStart.IsEnabled = true;
                            btnStart.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                            btnStart.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(230, 146, 4));
                            break;                       
                    }
                }));

            }
        }
        #endregion
        #region 自定义委托--刷新配方
        /// <summary>
        /// 刷新配方行
        /// </summary>
        public event RefreshScheduleEventArgs RefreshSchedule
        {
            // A lock-free add loop. It reads the current handler list, builds a combined list, and
            // publishes it only if the field still holds the list that was read.
            add
            {
                RefreshScheduleEventArgs handles = this.refreshSchedule;
                RefreshScheduleEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    // Delegate.Combine returns value itself when oldHandles is null and never
                    // changes the old list. Adding the same handler twice puts it in the list
                    // twice, so it will be called twice.
                    RefreshScheduleEventArgs newHandles = (RefreshScheduleEventArgs)System.Delegate.Combine(oldHandles, value);
                    // CompareExchange returns the field's value from just before the swap. If
                    // another thread changed the field in between, that newer list becomes the
                    // base for the next pass. For example, this thread reads {h1} and builds
                    // {h1,h2}, another thread stores {h1,h3}, the swap fails, and the retry builds
                    // {h1,h3,h2}.
                    handles = System.Threading.Interlocked.CompareExchange<RefreshScheduleEventArgs>(ref this.refreshSchedule, newHandles, oldHandles);
                }
                while ((object)handles != (object)oldHandles);
            }
            // The remove side uses the same retry loop, so a concurrent add and remove cannot drop
            // each other's change.
            remove
            {
                RefreshScheduleEventArgs handles = this.refreshSchedule;
                RefreshScheduleEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    // Delegate.Remove takes out the last occurrence of value. If the handler is
                    // not in the list it returns the same list, and when the last handler goes it
                    // returns null.
                    RefreshScheduleEventArgs newHandles = (RefreshScheduleEventArgs)System.Delegate.Remove(oldHandles, value);
                    // The loop test casts both sides to object so it compares references. Delegate
                    // equality compares invocation lists, and a different list with equal contents
                    // would wrongly end the loop.
                    handles = System.Threading.Interlocked.CompareExchange<RefreshScheduleEventArgs>(ref this.refreshSchedule, newHandles, oldHandles);
                }
                while ((object)handles != (object)oldHandles);
            }
        }
        #endregion
        #region 自定义委托--刷新工单
        /// <summary>
        /// 刷新工单
        /// </summary>
        public event WorkBatchEventArgs UpdateWorkBatch
        {
            // This event follows the same compare-and-swap add used for RefreshSchedule, applied
            // to the updateWorkBatch field.
            add
            {
                WorkBatchEventArgs handles = this.updateWorkBatch;
                WorkBatchEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WorkBatchEventArgs newHandles = (WorkBatchEventArgs)System.Delegate.Combine(oldHandles, value);
                    handles = System.Threading.Interlocked.CompareExchange<WorkBatchEventArgs>(ref this.updateWorkBatch, newHandles, oldHandles);
                }
                while ((object)handles != (object)oldHandles);
            }
            // Removing a handler that was never added leaves updateWorkBatch as it was, because
            // the swap stores the same list back.
            remove
            {
                WorkBatchEventArgs handles = this.updateWorkBatch;
                WorkBatchEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WorkBatchEventArgs newHandles = (WorkBatchEventArgs)System.Delegate.Remove(oldHandles, value);
                    handles = System.Threading.Interlocked.CompareExchange<WorkBatchEventArgs>(ref this.updateWorkBatch, newHandles, oldHandles);
                }
                while ((object)handles != (object)oldHandles);
            }
        }
        #endregion
        #region 自定义委托--换料单位

        /// <summary>
        /// 换料单位
        /// </summary>
        public event MaterialMeterChangeEventArgs RubberMaterialChange
        {
            // rubberMaterialChange and hostMaterialChange share the MaterialMeterChangeEventArgs
            // type but keep separate fields, so a handler added to one event is never called by
            // the other.
            add
            {
                MaterialMeterChangeEventArgs handles = this.rubberMaterialChange;
                MaterialMeterChangeEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    MaterialMeterChangeEventArgs newHandles = (MaterialMeterChangeEventArgs)System.Delegate.Combine(oldHandles, value);
                    handles = System.Threading.Interlocked.CompareExchange<MaterialMeterChangeEventArgs>(ref this.rubberMaterialChange, newHandles, oldHandles);
                }
                while ((object)handles != (object)oldHandles);
            }
            // Same retry loop as the other removes. A null result means no handlers remain on
            // rubberMaterialChange.
            remove
            {
                MaterialMeterChangeEventArgs handles = this.rubberMaterialChange;
                MaterialMeterChangeEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    MaterialMeterChangeEventArgs newHandles = (MaterialMeterChangeEventArgs)System.Delegate.Remove(oldHandles, value);
                    handles = System.Threading.Interlocked.CompareExchange<MaterialMeterChangeEventArgs>(ref this.rubberMaterialChange, newHandles, oldHandles);
                }
                while ((object)handles != (object)oldHandles);
            }
        }

        /// <summary>
        /// 重量单位发生变化
        /// </summary>
        public event MaterialMeterChangeEventArgs HostMaterialChange
        {
            // The add for hostMaterialChange repeats the pattern with its own field, so it retries
            // only when that field changes under it.
            add
            {
                MaterialMeterChangeEventArgs handles = this.hostMaterialChange;
                MaterialMeterChangeEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    MaterialMeterChangeEventArgs newHandles = (MaterialMeterChangeEventArgs)System.Delegate.Combine(oldHandles, value);
                    handles = System.Threading.Interlocked.CompareExchange<MaterialMeterChangeEventArgs>(ref this.hostMaterialChange, newHandles, oldHandles);
                }
                while ((object)handles != (object)oldHandles);
            }
            // This loop ends only when the swap stores the list it was built from, or when a retry
            // finds that the field matched the list it read.
            remove
            {
                MaterialMeterChangeEventArgs handles = this.hostMaterialChange;
                MaterialMeterChangeEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    MaterialMeterChangeEventArgs newHandles = (MaterialMeterChangeEventArgs)System.Delegate.Remove(oldHandles, value);
                    handles = System.Threading.Interlocked.CompareExchange<MaterialMeterChangeEventArgs>(ref this.hostMaterialChange, newHandles, oldHandles);
                }
                while ((object)handles != (object)oldHandles);
            }
        }


        #endregion
    }
}
