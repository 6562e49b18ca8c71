/*
 * Plots a mixer's live current, power, pressure, speed and temperature as scrolling time curves.
 * Window_Loaded binds each series to a chart source and starts a one-second timer. Each
 * AnimatedPlotTest tick copies one sample from RealTimeValue into a bounded buffer and rebuilds
 * every curve from that buffer. The chart restarts from zero when the batch number changes, and is
 * cleared once when no work order or batch is active. Closing the window only hides it, so the
 * timer and buffered samples survive until ChartRun restarts the timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.PropertyUI;
using Common;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace AutoWeighingSystem.Business.WindowsForm
{
    public partial class MixerChart : Window
    {
        public MixerChart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 上下文
        /// </summary>
        private readonly List<MixerRealTimeParameterNotify> mixerParam = new List<MixerRealTimeParameterNotify>();

        /// <summary>
        /// Sliding buffer of the samples plotted for the current batch; all five curve sources are
        /// rebuilt from it on every tick.
        /// </summary>
        private readonly List<MixerRealTimeParameterNotify> listmixerParams = new List<MixerRealTimeParameterNotify>();
        /// <summary>
        /// CPU性能监控
        /// </summary>
        private readonly PerformanceCounter cpuPerformance = new PerformanceCounter();
        /// <summary>
        /// 计时器
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer(); //实例时钟

        /// <summary>
        /// 电流
        /// </summary>
        private ObservableDataSource<MixerRealTimeParameterNotify> pCurrent = new ObservableDataSource<MixerRealTimeParameterNotify>();

        /// <summary>
        /// 功率
        /// </summary>
        private ObservableDataSource<MixerRealTimeParameterNotify> pPower = new ObservableDataSource<MixerRealTimeParameterNotify>();

        /// <summary>
        /// 压力
        /// </summary>
        private ObservableDataSource<MixerRealTimeParameterNotify> pPressure = new ObservableDataSource<MixerRealTimeParameterNotify>();

        /// <summary>
        /// 转速
        /// </summary>
        private ObservableDataSource<MixerRealTimeParameterNotify> pSpeed = new ObservableDataSource<MixerRealTimeParameterNotify>();

        /// <summary>
        /// 温度
        /// </summary>
        private ObservableDataSource<MixerRealTimeParameterNotify> pTemperature = new ObservableDataSource<MixerRealTimeParameterNotify>();

        /// <summary>
        /// Y轴X轴最大值
        /// </summary>
        private ObservableDataSource<MixerRealTimeParameterNotify> pYMax = new ObservableDataSource<MixerRealTimeParameterNotify>();

        /// <summary>
        /// Holds one invisible point at the configured X window end on the TimeSpanAxis1 scale,
        /// used to seed that axis's conversion; pX2Max does the same for TimeSpanAxis.
        /// </summary>
        private ObservableDataSource<MixerRealTimeParameterNotify> pXMax = new ObservableDataSource<MixerRealTimeParameterNotify>();

        private ObservableDataSource<MixerRealTimeParameterNotify> pY2Max = new ObservableDataSource<MixerRealTimeParameterNotify>();

        private ObservableDataSource<MixerRealTimeParameterNotify> pX2Max = new ObservableDataSource<MixerRealTimeParameterNotify>();
        /// <summary>
        /// Running sample counter for the current batch; it sets each sample's rank and its seconds
        /// offset, and is reset to 0 whenever the curves restart.
        /// </summary>
        private int sort = 0;
        /// <summary>
        /// Batch number whose samples are in the buffer; 0 means nothing is being plotted.
        /// </summary>
        private int CurrentBatch = 0;
        /// <summary>
        /// 窗口拖动功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is held, so the call is guarded on the
            // button state.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// 重载页面转变
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The close is cancelled and the window hidden instead, so the same instance, its
            // timer and its buffered samples can be shown again.
            Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// 加载初始化方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // ChartXYMaximum is read by index with a fallback when the list is too short: [0]
                // X window in seconds (300), [1] and [2] the two Y ceilings (200, 600), [3] X step
                // (1), [4] and [5] Y steps (20).
                TimeSpanAxis.FixedStep = SystemSetting.ChartXYMaximum.Count() > 3 ? SystemSetting.ChartXYMaximum[3] : 1;
                TimeSpanAxis1.FixedStep = SystemSetting.ChartXYMaximum.Count() > 3 ? SystemSetting.ChartXYMaximum[3] : 1;
                VerticalTimeSpanAxis1.FixedStep = SystemSetting.ChartXYMaximum.Count() > 4 ? SystemSetting.ChartXYMaximum[4] : 20;
                VerticalTimeSpanAxis.FixedStep = SystemSetting.ChartXYMaximum.Count() > 5 ? SystemSetting.ChartXYMaximum[5] : 20;
                // The two Y-ceiling series carry points at 0 and at the configured maximum with
                // zero stroke width, so they are invisible but still count in the data bounds when
                // the viewport fits to view.
                pYMax.SetYMapping(x => x.OrderRank);
                pYMax.AppendAsync(Dispatcher, new MixerRealTimeParameterNotify { OrderRank = 0, OrderRankTimeSpan = new TimeSpan(0) });
                pYMax.AppendAsync(Dispatcher, new MixerRealTimeParameterNotify { OrderRank = (SystemSetting.ChartXYMaximum.Count() > 1 ? SystemSetting.ChartXYMaximum[1] : 200), OrderRankTimeSpan = new TimeSpan(0) });
                lineGraphMaxY.StrokeThickness = 0;
                lineGraphMaxY.DataSource = pYMax;

                pY2Max.SetYMapping(x => x.OrderRank);
                pY2Max.AppendAsync(Dispatcher, new MixerRealTimeParameterNotify { OrderRank = 0, OrderRankTimeSpan = new TimeSpan(0) });
                pY2Max.AppendAsync(Dispatcher, new MixerRealTimeParameterNotify { OrderRank = SystemSetting.ChartXYMaximum.Count() > 2 ? SystemSetting.ChartXYMaximum[2] : 600, OrderRankTimeSpan = new TimeSpan(0) });
                lineGraphMaxY2.StrokeThickness = 0;
                lineGraphMaxY2.DataSource = pY2Max;

                // The X-ceiling series puts a point at the X window end, by default 300 seconds,
                // so a fresh batch opens with the full window shown rather than a few seconds.
                pXMax.SetXMapping(X => TimeSpanAxis1.ConvertToDouble(X.OrderRankTimeSpan));
                pXMax.AppendAsync(Dispatcher, new MixerRealTimeParameterNotify { OrderRank = 0, OrderRankTimeSpan = new TimeSpan(0, 0, SystemSetting.ChartXYMaximum.Count() > 0 ? SystemSetting.ChartXYMaximum[0] : 300) });
                lineGraphMaxX.StrokeThickness = 0;
                lineGraphMaxX.DataSource = pXMax;

                pX2Max.SetXMapping(X => TimeSpanAxis.ConvertToDouble(X.OrderRankTimeSpan));
                pX2Max.AppendAsync(Dispatcher, new MixerRealTimeParameterNotify { OrderRank = 0, OrderRankTimeSpan = new TimeSpan(0, 0, SystemSetting.ChartXYMaximum.Count() > 0 ? SystemSetting.ChartXYMaximum[0] : 300) });
                lineGraphMaxX2.StrokeThickness = 0;
                lineGraphMaxX2.DataSource = pX2Max;

                // Current and power are mapped through TimeSpanAxis, while pressure, speed and
                // temperature below use TimeSpanAxis1, so each axis must be converted the same way
                // as the series on it.
                pCurrent.SetXYMapping(p => new Point(TimeSpanAxis.ConvertToDouble(p.OrderRankTimeSpan), (double)p.Current));
                lineGraphCurrent.LinePen = new Pen(new SolidColorBrush(Color.FromRgb(255, 60, 157)), 1.5);
                lineGraphCurrent.DataSource = pCurrent;

                pPower.SetXYMapping(p => new Point(TimeSpanAxis.ConvertToDouble(p.OrderRankTimeSpan), (double)p.Power));
                lineGraphPower.LinePen = new Pen(new SolidColorBrush(Color.FromRgb(102, 255, 255)), 1.5);
                lineGraphPower.DataSource = pPower;

                pPressure.SetXYMapping(p => new Point(TimeSpanAxis1.ConvertToDouble(p.OrderRankTimeSpan), (double)p.Pressure));
                lineGraphPressure.LinePen = new Pen(new SolidColorBrush(Color.FromRgb(0, 51, 255)), 1.5);
                lineGraphPressure.DataSource = pPressure;

                pSpeed.SetXYMapping(p => new Point(TimeSpanAxis1.ConvertToDouble(p.OrderRankTimeSpan), (double)p.Speed));
                lineGraphSpeed.LinePen = new Pen(new SolidColorBrush(Color.FromRgb(51, 255, 51)), 1.5);
                lineGraphSpeed.DataSource = pSpeed;

                pTemperature.SetXYMapping(p => new Point(TimeSpanAxis1.ConvertToDouble(p.OrderRankTimeSpan), (double)p.Temperature));
                lineGraphTemperature.LinePen = new Pen(new SolidColorBrush(Colors.Red), 1.5);
                lineGraphTemperature.DataSource = pTemperature;

                // Ticks run on the UI thread through DispatcherTimer, so the handler may touch the
                // chart controls directly.
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += AnimatedPlotTest;
                timer.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 读取CPU使用率
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnimatedPlot(object sender, EventArgs e)
        {
            try
            {
                timer.Stop();
                cpuPerformance.CategoryName = "Processor";
                cpuPerformance.CounterName = "% Processor Time";
                cpuPerformance.InstanceName = "_Total";
                double cpuValue = cpuPerformance.NextValue();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
            finally
            {
                timer.Start();
            }
        }

        private void AnimatedPlotTest(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped for the whole tick and restarted in finally, so a slow tick
                // cannot overlap the next one and the one-second gap counts from the end of the
                // work.
                timer.Stop();
                cpuPerformance.CategoryName = "Processor";
                cpuPerformance.CounterName = "% Processor Time";
                cpuPerformance.InstanceName = "_Total";
                double cpuValue = cpuPerformance.NextValue();
                // Samples are plotted only while a work order number is present and the batch
                // number is positive; otherwise the else branch clears the chart.
                if (RealTimeValue.processNotify.WorkOrderNo != "" && RealTimeValue.processNotify.CurrentBatch > 0)
                {
                    //判断批次号是否更改 若有更改则重新绘制曲线
                    if (RealTimeValue.processNotify.CurrentBatch != CurrentBatch)
                    {
                        // On a batch change the counter, buffer and X-ceiling markers are reset
                        // and both axes are mapped again from 0 to the X window end, so the new
                        // batch starts at the left edge.
                        sort = 0;
                        pXMax.Collection.Clear();
                        pX2Max.Collection.Clear();
                        pXMax.AppendAsync(Dispatcher, new MixerRealTimeParameterNotify { OrderRank = 0, OrderRankTimeSpan = new TimeSpan(0, 0, SystemSetting.ChartXYMaximum.Count() > 0 ? SystemSetting.ChartXYMaximum[0] : 300) });
                        pX2Max.AppendAsync(Dispatcher, new MixerRealTimeParameterNotify { OrderRank = 0, OrderRankTimeSpan = new TimeSpan(0, 0, SystemSetting.ChartXYMaximum.Count() > 0 ? SystemSetting.ChartXYMaximum[0] : 300) });
                        listmixerParams.Clear();
                        TimeSpanAxis.SetConversion(0, new TimeSpan(0), 1, pX2Max.Collection.LastOrDefault().OrderRankTimeSpan);
                        TimeSpanAxis1.SetConversion(0, new TimeSpan(0), 1, pXMax.Collection.LastOrDefault().OrderRankTimeSpan);
                        // Recording the batch here makes the reset run once per change rather than
                        // on every tick.
                        CurrentBatch = RealTimeValue.processNotify.CurrentBatch;
                    }

                    // Trimming runs before the add, so the buffer grows to one more than the
                    // window: with the default 300 it reaches 301 samples, and from then on each
                    // tick drops the oldest and adds one, staying at 301.
                    if (listmixerParams.Count > (SystemSetting.ChartXYMaximum.Count() > 0 ? SystemSetting.ChartXYMaximum[0] : 300))
                    {
                        listmixerParams.RemoveAt(0);
                    }
                    // A fresh object is built instead of storing the shared RealTimeValue
                    // instance, so later changes to the live values do not alter points already
                    // plotted.
                    var mixerRealTimeParameterNotify = new MixerRealTimeParameterNotify();
                    mixerRealTimeParameterNotify.Current = RealTimeValue.mixerRealTimeParameterNotify.Current;
                    mixerRealTimeParameterNotify.Power = RealTimeValue.mixerRealTimeParameterNotify.Power;
                    mixerRealTimeParameterNotify.Pressure = RealTimeValue.mixerRealTimeParameterNotify.Pressure;
                    mixerRealTimeParameterNotify.Speed = RealTimeValue.mixerRealTimeParameterNotify.Speed;
                    mixerRealTimeParameterNotify.Temperature = RealTimeValue.mixerRealTimeParameterNotify.Temperature;
                    // Post-increment gives the rank the old counter value and the offset the new
                    // one: the first sample after a reset has rank 0 at 1 second, the tenth has
                    // rank 9 at 10 seconds.
                    mixerRealTimeParameterNotify.OrderRank = sort++;
                    mixerRealTimeParameterNotify.OrderRankTimeSpan = new TimeSpan(0, 0, sort);
                    var serialPort = mixerRealTimeParameterNotify;

                    listmixerParams.Add(serialPort);
                    // Each source is cleared and refilled from the whole buffer, so trimmed
                    // samples also vanish from the curves.
                    pCurrent.Collection.Clear();
                    pPower.Collection.Clear();
                    pPressure.Collection.Clear();
                    pSpeed.Collection.Clear();
                    pTemperature.Collection.Clear();
                    pCurrent.AppendMany(listmixerParams);
                    pPower.AppendMany(listmixerParams);
                    pPressure.AppendMany(listmixerParams);
                    pSpeed.AppendMany(listmixerParams);
                    pTemperature.AppendMany(listmixerParams);
                    if (listmixerParams.Count > 0)
                    {
                        // Once the buffer exceeds the window the chart scrolls: the X-ceiling
                        // markers are removed and both axes map the first and last buffered
                        // offsets to 0 and 1, e.g. at 302 seconds with the default window the view
                        // spans 2 to 302 seconds.
                        if (listmixerParams.Count > (SystemSetting.ChartXYMaximum.Count() > 0 ? SystemSetting.ChartXYMaximum[0] : 300))
                        {
                            pXMax.Collection.Clear();
                            pX2Max.Collection.Clear();
                            TimeSpanAxis.SetConversion(0, listmixerParams.FirstOrDefault().OrderRankTimeSpan, 1, listmixerParams.LastOrDefault().OrderRankTimeSpan);
                            TimeSpanAxis1.SetConversion(0, listmixerParams.FirstOrDefault().OrderRankTimeSpan, 1, listmixerParams.LastOrDefault().OrderRankTimeSpan);
                        }
                    }
                    // Both plotters are refitted after every update so the visible range follows
                    // the new data and the invisible ceiling points.
                    plotter.Viewport.FitToView();
                    plotter2.Viewport.FitToView();
                }
                else
                {
                    // The Count guard makes this reset run once after production stops, not on
                    // every idle tick.
                    if (listmixerParams.Count > 0)
                    {
                        // Clearing the batch number to 0 means the next active batch, even one
                        // with the same number as before, runs the batch-change reset.
                        CurrentBatch = 0;
                        sort = 0;
                        listmixerParams.Clear();
                        pCurrent.Collection.Clear();
                        pPower.Collection.Clear();
                        pPressure.Collection.Clear();
                        pSpeed.Collection.Clear();
                        pTemperature.Collection.Clear();
                        // The buffer is empty at this point, so these calls leave every curve
                        // empty.
                        pCurrent.AppendMany(listmixerParams);
                        pPower.AppendMany(listmixerParams);
                        pPressure.AppendMany(listmixerParams);
                        pSpeed.AppendMany(listmixerParams);
                        pTemperature.AppendMany(listmixerParams);
                        pXMax.Collection.Clear();
                        pX2Max.Collection.Clear();
                        // The X-ceiling markers and axis mappings are put back to the 0-to-window
                        // state set when a batch starts.
                        pXMax.AppendAsync(Dispatcher, new MixerRealTimeParameterNotify { OrderRank = 0, OrderRankTimeSpan = new TimeSpan(0, 0, SystemSetting.ChartXYMaximum.Count() > 0 ? SystemSetting.ChartXYMaximum[0] : 300) });
                        pX2Max.AppendAsync(Dispatcher, new MixerRealTimeParameterNotify { OrderRank = 0, OrderRankTimeSpan = new TimeSpan(0, 0, SystemSetting.ChartXYMaximum.Count() > 0 ? SystemSetting.ChartXYMaximum[0] : 300) });
                        TimeSpanAxis.SetConversion(0, new TimeSpan(0), 1, pX2Max.Collection.LastOrDefault().OrderRankTimeSpan);
                        TimeSpanAxis1.SetConversion(0, new TimeSpan(0), 1, pXMax.Collection.LastOrDefault().OrderRankTimeSpan);
                        plotter.Viewport.FitToView();
                        plotter2.Viewport.FitToView();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the finally block still restarts the timer so plotting
                // carries on.
                Log.GetIns().WriteErrorLog(ex);
            }
            finally
            {
                timer.Start();
            }
        }

        /// <summary>
        /// 重启计时器
        /// </summary>
        public void ChartRun()
        {
            // Stop then Start restarts the timer and begins a full interval, which resumes ticking
            // after the close button has stopped it.
            if (timer != null)
            {
                timer.Stop();
                timer.Start();
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void winClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The timer is stopped before Close, which OnClosing turns into Hide, so a hidden
            // window stops sampling until ChartRun is called.
            timer.Stop();
            Close();
        }
    }
}
