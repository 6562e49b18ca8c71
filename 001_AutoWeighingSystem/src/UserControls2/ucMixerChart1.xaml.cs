/*
 * Plots live mixer pressure, speed and temperature against elapsed seconds of the current
 * production batch. After the control loads, a one-second timer copies the shared real-time mixer
 * reading into a rolling sample list on each tick. Each chart data source is then rebuilt from
 * that list. Invisible marker series and the time-span axis conversion hold the visible ranges
 * from zero up to configured maxima, and the time window shifts once the list grows past the
 * configured X maximum. A new batch number restarts the series, and losing the work order or batch
 * clears the chart once.
 */
namespace AutoWeighingSystem.UserControls2
{
    using AutoWeighingSystem.Business;
    using AutoWeighingSystem.Business.Common;
    using AutoWeighingSystem.Business.PropertyUI;
    using Common;
    using Microsoft.Research.DynamicDataDisplay;
    using Microsoft.Research.DynamicDataDisplay.DataSources;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

    /// <summary>
    /// ucMixerChart1.xaml 的交互逻辑
    /// </summary>
    public partial class ucMixerChart1 : UserControl
    {
        private List<MixerRealTimeParameterNotify> mixerParam = new List<MixerRealTimeParameterNotify>();

        /// <summary>
        /// Rolling window of samples for the running batch, and every tick rebuilds the chart
        /// sources from it. The trim runs before each append, so it holds at most the configured X
        /// maximum plus one entries (301 with the default 300).
        /// </summary>
        private List<MixerRealTimeParameterNotify> listmixerParams = new List<MixerRealTimeParameterNotify>();

        private System.Diagnostics.PerformanceCounter cpuPerformance = new System.Diagnostics.PerformanceCounter();
        /// <summary>
        /// Drives sampling once per second. Each tick handler stops it on entry and restarts it in
        /// finally, so the next tick comes one interval after the previous one finishes, even when
        /// that tick threw.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Series sources are emptied and refilled with the whole sample list on every tick. The
        /// pressure, speed and temperature sources get their X/Y mappings in UserControl_Loaded.
        /// </summary>
        private Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify> pCurrent = new Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify>();
        private Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify> pPower = new Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify>();
        private Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify> pPressure = new Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify>();
        private Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify> pSpeed = new Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify>();
        private Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify> pTemperature = new Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify>();
        /// <summary>
        /// Marker sources that only carry range endpoints. They are drawn with zero stroke, so they
        /// stay invisible but still stretch the viewport to the configured maxima when FitToView
        /// runs.
        /// </summary>
        private Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify> pYMax = new Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify>();
        private Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify> pXMax = new Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify>();
        private Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify> pY2Max = new Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify>();
        private Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify> pX2Max = new Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<MixerRealTimeParameterNotify>();
        /// <summary>
        /// Sample counter within the current batch. It supplies each sample's rank and, after
        /// incrementing, its elapsed-seconds position.
        /// </summary>
        private int sort = 0;
        /// <summary>
        /// Batch number seen on the last sampling tick. A different live batch number triggers a
        /// chart restart, and zero means no batch is being plotted.
        /// </summary>
        private int CurrentBatch = 0;

        public ucMixerChart1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binds the data sources to the graphs and only then starts the timer. If an exception is
        /// logged during setup, the timer stays stopped.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Y marker maps only OrderRank, so its two points span 0 to ChartXYMaximum[1],
                // or 0 to 200 when the setting has fewer than two entries.
                pYMax.SetYMapping(Y => Y.OrderRank);
                pYMax.AppendAsync(this.Dispatcher, new MixerRealTimeParameterNotify()
                {
                    OrderRank = 0,
                    OrderRankTimeSpan = new TimeSpan(0)
                });
                pYMax.AppendAsync(this.Dispatcher, new MixerRealTimeParameterNotify()
                {
                    OrderRank = SystemClass.SystemSetting.ChartXYMaximum.Count() > 1 ? SystemClass.SystemSetting.ChartXYMaximum[1] : 200,
                    OrderRankTimeSpan = new TimeSpan(0)
                });
                lineGraphMaxY.StrokeThickness = 0;
                lineGraphMaxY.DataSource = pYMax;

                pY2Max.SetYMapping(Y => Y.OrderRank);
                pY2Max.AppendAsync(this.Dispatcher, new MixerRealTimeParameterNotify()
                {
                    OrderRank = 0,
                    OrderRankTimeSpan = new TimeSpan(0)
                });
                pY2Max.AppendAsync(this.Dispatcher, new MixerRealTimeParameterNotify()
                {
                    OrderRank = SystemClass.SystemSetting.ChartXYMaximum.Count() > 2 ? SystemClass.SystemSetting.ChartXYMaximum[2] : 600,
                    OrderRankTimeSpan = new TimeSpan(0)
                });

                // The X marker is one point at ChartXYMaximum[0] seconds (300 by default), which
                // holds the time axis at the full window before any samples arrive.
                pXMax.SetXMapping(X => TimeSpanAxis1.ConvertToDouble(X.OrderRankTimeSpan));
                pXMax.AppendAsync(this.Dispatcher, new MixerRealTimeParameterNotify()
                {
                    OrderRank = 0,
                    OrderRankTimeSpan = new TimeSpan(0, 0, SystemClass.SystemSetting.ChartXYMaximum.Count() > 0 ? SystemClass.SystemSetting.ChartXYMaximum[0] : 300)
                });
                lineGraphMaxX.StrokeThickness = 0;
                lineGraphMaxX.DataSource = pXMax;

                // Each series converts elapsed time through the axis to get X, and casts its
                // reading to double for Y.
                pPressure.SetXYMapping(p => new Point(TimeSpanAxis1.ConvertToDouble(p.OrderRankTimeSpan), (double)p.Pressure));
                lineGraphPressure.LinePen = new Pen(new SolidColorBrush(Colors.Brown), 1.5);
                lineGraphPressure.DataSource = pPressure;

                pSpeed.SetXYMapping(p => new Point(TimeSpanAxis1.ConvertToDouble(p.OrderRankTimeSpan), (double)p.Speed));
                lineGraphSpeed.LinePen = new Pen(new SolidColorBrush(Colors.Green), 1.5);
                lineGraphSpeed.DataSource = pSpeed;

                pTemperature.SetXYMapping(p => new Point(TimeSpanAxis1.ConvertToDouble(p.OrderRankTimeSpan), (double)p.Temperature));
                lineGraphTemperature.LinePen = new Pen(new SolidColorBrush(Colors.Red), 1.5);
                lineGraphTemperature.DataSource = pTemperature;

                timer.Interval = TimeSpan.FromSeconds(1);
                // Each tick runs AnimatedPlotTest, which samples and redraws.
                timer.Tick += AnimatedPlotTest;
                timer.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Only reads the total processor time counter, with the same timer stop and restart around
        /// the work.
        /// </summary>
        private void AnimatedPlot(object sender, EventArgs e)
        {
            try
            {
                timer.Stop();
                cpuPerformance.CategoryName = "Processor";
                cpuPerformance.CounterName = "% Processor Time";
                cpuPerformance.InstanceName = "_Total";
                double value = cpuPerformance.NextValue();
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

        /// <summary>
        /// While a work order and a positive batch number are present, appends one sample of the
        /// live mixer reading and redraws. Otherwise it clears the chart once.
        /// </summary>
        private void AnimatedPlotTest(object sender, EventArgs e)
        {
            try
            {
                timer.Stop();
                cpuPerformance.CategoryName = "Processor";
                cpuPerformance.CounterName = "% Processor Time";
                cpuPerformance.InstanceName = "_Total";

                // On a freshly configured counter, the first NextValue returns 0.
                double ProcessorTime = cpuPerformance.NextValue();

                if (AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.processNotify.WorkOrderNo != "" && AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.processNotify.CurrentBatch > 0)
                {
                    // A batch change restarts the sample numbering and resets the X marker to the
                    // full configured window. It then maps the axis from zero seconds to that
                    // window's end.
                    if (AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.processNotify.CurrentBatch != CurrentBatch)
                    {
                        sort = 0;
                        pXMax.Collection.Clear();
                        pX2Max.Collection.Clear();
                        pXMax.AppendAsync(this.Dispatcher, new MixerRealTimeParameterNotify()
                        {
                            OrderRank = 0,
                            OrderRankTimeSpan = new TimeSpan(0, 0, SystemClass.SystemSetting.ChartXYMaximum.Count() > 0 ? SystemClass.SystemSetting.ChartXYMaximum[0] : 300)
                        });
                        pX2Max.AppendAsync(this.Dispatcher, new MixerRealTimeParameterNotify()
                        {
                            OrderRank = 0,
                            OrderRankTimeSpan = new TimeSpan(0, 0, SystemClass.SystemSetting.ChartXYMaximum.Count() > 0 ? SystemClass.SystemSetting.ChartXYMaximum[0] : 300)
                        });

                        listmixerParams.Clear();
                        TimeSpanAxis1.SetConversion(0d, new TimeSpan(0), 1d, pXMax.Collection.LastOrDefault().OrderRankTimeSpan);
                        // Recording the batch here makes the reset run only once per batch change.
                        CurrentBatch = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.processNotify.CurrentBatch;
                    }


                    // Trimming before the append lets the list reach one past the limit. With 300,
                    // the 301st sample is added without a trim, and after that each tick drops one
                    // and adds one, holding 301.
                    if (listmixerParams.Count > (SystemClass.SystemSetting.ChartXYMaximum.Count() > 0 ? SystemClass.SystemSetting.ChartXYMaximum[0] : 300))
                    {
                        listmixerParams.RemoveAt(0);
                    }

                    // Object initializers evaluate in order, so OrderRank takes sort before the
                    // increment and the time span takes it after. The first sample of a batch gets
                    // rank 0 at 1 s, the second rank 1 at 2 s.
                    MixerRealTimeParameterNotify mixerRealTimeParameterNotify1 = new MixerRealTimeParameterNotify
                    {
                        OrderRank = sort++,
                        OrderRankTimeSpan = new TimeSpan(0, 0, sort),
                        Current = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Current,
                        Power = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Power,
                        Pressure = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Pressure,
                        Speed = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Speed,
                        Temperature = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.mixerRealTimeParameterNotify.Temperature
                    };

                    listmixerParams.Add(mixerRealTimeParameterNotify1);
                    // Sources are cleared and refilled from the whole list instead of appended to,
                    // so samples trimmed from the list also disappear from the graphs.
                    pCurrent.Collection.Clear();
                    pPower.Collection.Clear();
                    pPressure.Collection.Clear();
                    pSpeed.Collection.Clear();
                    pTemperature.Collection.Clear();

                    pCurrent.AppendMany(this.listmixerParams);
                    pPower.AppendMany(this.listmixerParams);
                    pPressure.AppendMany(this.listmixerParams);
                    pSpeed.AppendMany(this.listmixerParams);
                    pTemperature.AppendMany(this.listmixerParams);

                    if (listmixerParams.Count > 0)
                    {
                        // Once the list exceeds the limit, the X marker is dropped and the axis
                        // follows the first and last sample times, so the view scrolls. With 301
                        // samples at 1 s to 301 s, the axis spans 1 s to 301 s, then 2 s to 302 s
                        // on the next tick.
                        if (listmixerParams.Count > (SystemClass.SystemSetting.ChartXYMaximum.Count() > 0 ? SystemClass.SystemSetting.ChartXYMaximum[0] : 300))
                        {
                            pXMax.Collection.Clear();
                            pX2Max.Collection.Clear();

                            TimeSpanAxis1.SetConversion(0d, listmixerParams.FirstOrDefault().OrderRankTimeSpan, 1d, listmixerParams.LastOrDefault().OrderRankTimeSpan);
                        }
                    }

                    // Rescales the viewport to the data, including the invisible marker points
                    // that stretch it to the configured maxima.
                    plotter.Viewport.FitToView();
                }
                else
                {
                    // The count check makes this reset run only on the first tick after the work
                    // order or batch goes away; later idle ticks do nothing.
                    if (listmixerParams.Count > 0)
                    {
                        CurrentBatch = 0;
                        sort = 0;
                        listmixerParams.Clear();
                        pCurrent.Collection.Clear();
                        pPower.Collection.Clear();
                        pPressure.Collection.Clear();
                        pSpeed.Collection.Clear();
                        pTemperature.Collection.Clear();

                        // Appending the now empty list leaves every series empty.
                        pCurrent.AppendMany(this.listmixerParams);
                        pPower.AppendMany(this.listmixerParams);
                        pPressure.AppendMany(this.listmixerParams);
                        pSpeed.AppendMany(this.listmixerParams);
                        pTemperature.AppendMany(this.listmixerParams);

                        pXMax.Collection.Clear();
                        pX2Max.Collection.Clear();
                        pXMax.AppendAsync(this.Dispatcher, new MixerRealTimeParameterNotify()
                        {
                            OrderRank = 0,
                            OrderRankTimeSpan = new TimeSpan(0, 0, SystemClass.SystemSetting.ChartXYMaximum.Count() > 0 ? SystemClass.SystemSetting.ChartXYMaximum[0] : 300)
                        });
                        pX2Max.AppendAsync(this.Dispatcher, new MixerRealTimeParameterNotify()
                        {
                            OrderRank = 0,
                            OrderRankTimeSpan = new TimeSpan(0, 0, SystemClass.SystemSetting.ChartXYMaximum.Count() > 0 ? SystemClass.SystemSetting.ChartXYMaximum[0] : 300)
                        });

                        // Maps the axis back to zero through the configured window end, as for a
                        // fresh batch.
                        TimeSpanAxis1.SetConversion(0d, new TimeSpan(0), 1d, pXMax.Collection.LastOrDefault().OrderRankTimeSpan);

                        plotter.Viewport.FitToView();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
            finally
            {
                // Restarting here keeps sampling alive after a logged exception.
                timer.Start();
            }
        }

        /// <summary>
        /// Restarts the timer's one-second countdown, or starts a stopped timer. Sampling only
        /// happens once UserControl_Loaded has attached the tick handler.
        /// </summary>
        public void ChartRun()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Start();
            }
        }
    }
}
