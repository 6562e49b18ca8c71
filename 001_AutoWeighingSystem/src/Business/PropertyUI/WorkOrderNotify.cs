/*
 * Holds one work order's identity, formula, batch counts and order state for a list or form to
 * bind to. Every setter stores its value and raises PropertyChanged unconditionally, even when the
 * value repeats. Dispose blanks the strings and counters through those setters, so bound views
 * refresh to empty values. OrderState is left unchanged.
 */
using System;
using System.ComponentModel;

namespace AutoWeighingSystem.Business.PropertyUI
{
    public class WorkOrderNotify : INotifyPropertyChanged, IDisposable
    {
        private PropertyChangedEventHandler _PropertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        /// <summary>
        /// Raises only with a handler attached; handlers run synchronously on the setter's thread,
        /// and each literal must match its property name.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this._PropertyChanged != null)
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Starts as "" like the other strings here; only WorkOrderNo is later set to null by
        /// Dispose.
        /// </summary>
        private string _NO = "";
        public string NO
        {
            get { return _NO; }
            set { _NO = value; OnPropertyChanged("NO"); }
        }

        private string _WorkOrderNo = "";
        public string WorkOrderNo
        {
            get { return _WorkOrderNo; }
            set { _WorkOrderNo = value; OnPropertyChanged("WorkOrderNo"); }
        }

        private string _FormulaNo = "";
        public string FormulaNo
        {
            get { return _FormulaNo; }
            set { _FormulaNo = value; OnPropertyChanged("FormulaNo"); }
        }

        private string _FormulaName = "";
        public string FormulaName
        {
            get { return _FormulaName; }
            set { _FormulaName = value; OnPropertyChanged("FormulaName"); }
        }

        private int _Batch = 0;
        public int Batch
        {
            get { return _Batch; }
            set { _Batch = value; OnPropertyChanged("Batch"); }

        }

        private int _FinishBatch = 0;
        public int FinishBatch
        {
            get { return _FinishBatch; }
            set { _FinishBatch = value; OnPropertyChanged("FinishBatch"); }

        }

        private string _CusWorkOrderNo = "";

        public string CusWorkOrderNo
        {
            get { return _CusWorkOrderNo; }
            set { _CusWorkOrderNo = value; OnPropertyChanged("CusWorkOrderNo"); }
        }

        /// <summary>
        /// 工单状态(1-齐料 2-正在生产 3-完成)
        /// </summary>
        private int _OrderState = 0;
        /// <summary>
        /// Starts at 0, outside the 1–3 range in the comment above. Dispose does not touch it, so a
        /// reset order keeps its last state.
        /// </summary>
        public int OrderState
        {
            get { return _OrderState; }
            set { _OrderState = value; OnPropertyChanged("OrderState"); }

        }

        /// <summary>
        /// Uses the setters, so each reset field raises PropertyChanged even when it already held
        /// the reset value.
        /// </summary>
        public void Dispose()
        {
            NO = "";
            // Null rather than "", so code reading WorkOrderNo after Dispose must handle null.
            WorkOrderNo = null;
            FormulaNo = "";
            FormulaName = "";
            Batch = 0;
            FinishBatch = 0;
            CusWorkOrderNo = "";
        }
    }
}
