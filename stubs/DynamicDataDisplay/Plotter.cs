// Stand-in for the Dynamic Data Display (D3) WPF chart library: only the chart types the mixer chart
// pages use. A plotter is a panel whose LineGraph children draw plain polylines scaled to its viewport.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay")]
[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay.Charts")]
[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay.Charts.Axes")]
[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay.DataSources")]

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>Chart with a time axis: its children (LineGraph) fill it and share its Viewport.</summary>
    public class TimeChartPlotter : Panel
    {
        public TimeChartPlotter()
        {
            Viewport = new Viewport2D(this);
            Background = Brushes.White;
            ClipToBounds = true;
        }

        public Viewport2D Viewport { get; private set; }
        /// <summary>
        /// Setting either main axis only stores the element. This plotter never adds it to its
        /// children or draws it, unlike Dynamic Data Display, whose plotter puts the axis set here
        /// on the chart in place of its default one.
        /// </summary>
        public FrameworkElement MainHorizontalAxis { get; set; }
        public FrameworkElement MainVerticalAxis { get; set; }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren) child.Measure(availableSize);
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren) child.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }

    /// <summary>The data rectangle shown by a plotter.</summary>
    public class Viewport2D
    {
        private readonly TimeChartPlotter plotter;

        public Viewport2D(TimeChartPlotter plotter)
        {
            this.plotter = plotter;
        }

        public Rect Visible { get; set; } = new Rect(0, 0, 1, 1);

        /// <summary>Shows the bounds of all points of all graphs (a flat range is widened to 1).</summary>
        public void FitToView()
        {
            List<Point> points = plotter.Children.OfType<LineGraph>().Where(g => g.DataSource != null).SelectMany(g => g.DataSource.GetPoints()).ToList();
            if (points.Count == 0) return;
            double minX = points.Min(p => p.X), minY = points.Min(p => p.Y);
            double width = points.Max(p => p.X) - minX, height = points.Max(p => p.Y) - minY;
            Visible = new Rect(minX, minY, width > 0 ? width : 1, height > 0 ? height : 1);
            foreach (UIElement child in plotter.Children) child.InvalidateVisual();
        }
    }

    /// <summary>A polyline of the points of its DataSource, drawn with LinePen.</summary>
    public class LineGraph : FrameworkElement
    {
        private IPointDataSource dataSource;

        public Pen LinePen { get; set; } = new Pen(Brushes.Blue, 1);

        public double StrokeThickness
        {
            get { return LinePen.Thickness; }
            set { LinePen = new Pen(LinePen.Brush, value); InvalidateVisual(); }
        }

        public IPointDataSource DataSource
        {
            get { return dataSource; }
            set
            {
                if (dataSource != null) dataSource.DataChanged -= OnDataChanged;
                dataSource = value;
                if (dataSource != null) dataSource.DataChanged += OnDataChanged;
                InvalidateVisual();
            }
        }

        private void OnDataChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(InvalidateVisual));
        }

        protected override void OnRender(DrawingContext dc)
        {
            TimeChartPlotter plotter = VisualParent as TimeChartPlotter;
            if (plotter == null || dataSource == null || LinePen.Thickness <= 0) return;
            Rect visible = plotter.Viewport.Visible;
            Point[] points = dataSource.GetPoints().Select(p => new Point(
                (p.X - visible.X) / visible.Width * ActualWidth,
                ActualHeight - (p.Y - visible.Y) / visible.Height * ActualHeight)).ToArray();
            for (int i = 1; i < points.Length; i++) dc.DrawLine(LinePen, points[i - 1], points[i]);
        }
    }
}
