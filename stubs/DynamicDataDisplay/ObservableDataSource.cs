// Stand-in for the Dynamic Data Display (D3) WPF chart library: the observable point source the mixer
// chart pages fill. Items are kept in Collection and turned into points by the mappings set.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public interface IPointDataSource
    {
        IEnumerable<Point> GetPoints();
        event EventHandler DataChanged;
    }

    public class ObservableDataSource<T> : IPointDataSource
    {
        private Func<T, double> xMapping, yMapping;
        private Func<T, Point> xyMapping;
        private bool appending;

        public ObservableDataSource()
        {
            Collection.CollectionChanged += (s, e) => { if (!appending) RaiseDataChanged(); };
        }

        public ObservableCollection<T> Collection { get; } = new ObservableCollection<T>();

        public event EventHandler DataChanged;

        public void SetXMapping(Func<T, double> mapping) { xMapping = mapping; }

        public void SetYMapping(Func<T, double> mapping) { yMapping = mapping; }

        public void SetXYMapping(Func<T, Point> mapping) { xyMapping = mapping; }

        /// <summary>Adds the item on the dispatcher's thread (at once when called there).</summary>
        public void AppendAsync(Dispatcher dispatcher, T item)
        {
            dispatcher.Invoke(new Action(() => Collection.Add(item)));
        }

        /// <summary>Adds the items with one change notification.</summary>
        public void AppendMany(IEnumerable<T> items)
        {
            appending = true;
            try
            {
                foreach (T item in items) Collection.Add(item);
            }
            finally
            {
                appending = false;
            }
            RaiseDataChanged();
        }

        /// <summary>An unmapped coordinate is 0.</summary>
        public IEnumerable<Point> GetPoints()
        {
            return Collection.Select(item => xyMapping != null ? xyMapping(item)
                : new Point(xMapping != null ? xMapping(item) : 0, yMapping != null ? yMapping(item) : 0)).ToList();
        }

        private void RaiseDataChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
