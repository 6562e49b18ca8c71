// Stand-in for the Dynamic Data Display (D3) WPF chart library: the axes the mixer chart pages set.
// They hold the time conversion and tick step; the stand-in plotter draws no axis ticks.
using System;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>Time axis: maps a TimeSpan linearly onto the chart's X values.</summary>
    public class HorizontalTimeSpanAxis : FrameworkElement
    {
        private double min = 0, max = 1;
        private TimeSpan minValue = TimeSpan.Zero, maxValue = TimeSpan.FromSeconds(1);

        public int FixedStep { get; set; }

        /// <summary>minValue is shown at X = min, maxValue at X = max.</summary>
        public void SetConversion(double min, TimeSpan minValue, double max, TimeSpan maxValue)
        {
            this.min = min;
            this.minValue = minValue;
            this.max = max;
            this.maxValue = maxValue;
        }

        public double ConvertToDouble(TimeSpan value)
        {
            return min + (double)(value - minValue).Ticks / (maxValue - minValue).Ticks * (max - min);
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts.Axes
{
    /// <summary>Value axis with whole-number ticks.</summary>
    public class VerticalIntegerAxis : FrameworkElement
    {
        public int FixedStep { get; set; }
    }
}
