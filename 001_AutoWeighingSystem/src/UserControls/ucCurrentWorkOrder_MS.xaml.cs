/*
 * A WPF user control that holds seven string values about the current work order (order and
 * formula numbers, formula weight, batch and current batch, bucket number and deviation) as
 * dependency properties, so its XAML and host can bind to them. Each value is stored in the
 * dependency property system, and the CLR properties only read and write it.
 */
using System.Windows.Controls;
using System.Windows;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 当前生产计划控件
    /// </summary>
    public partial class ucCurrentWorkOrder_MS : UserControl
    {
        //Dependency Property
        public static readonly DependencyProperty xWorkOrderNo = DependencyProperty.Register("WorkOrderNo", typeof(string), typeof(ucCurrentWorkOrder_MS));
        /// <summary>
        /// Each registration passes no metadata, so every value defaults to null and no change
        /// callback runs; bindings and styles use the registered name, such as "FormulaNo", not the
        /// field name.
        /// </summary>
        public static readonly DependencyProperty xFormulaNo = DependencyProperty.Register("FormulaNo", typeof(string), typeof(ucCurrentWorkOrder_MS));
        public static readonly DependencyProperty xFormulaWeight = DependencyProperty.Register("FormulaWeight", typeof(string), typeof(ucCurrentWorkOrder_MS));
        public static readonly DependencyProperty xBatch = DependencyProperty.Register("Batch", typeof(string), typeof(ucCurrentWorkOrder_MS));
        public static readonly DependencyProperty xCurrentBatch = DependencyProperty.Register("CurrentBatch", typeof(string), typeof(ucCurrentWorkOrder_MS));
        public static readonly DependencyProperty xBucketNo = DependencyProperty.Register("BucketNo", typeof(string), typeof(ucCurrentWorkOrder_MS));
        public static readonly DependencyProperty xDeviationValue = DependencyProperty.Register("DeviationValue", typeof(string), typeof(ucCurrentWorkOrder_MS));

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue; bindings and styles set values
        /// through the property system without calling the setter, so logic added to a setter would
        /// not run for them.
        /// </summary>
        public string WorkOrderNo
        {
            get { return (string)GetValue(xWorkOrderNo); }
            set { SetValue(xWorkOrderNo, value); }
        }
        public string FormulaNo
        {
            get { return (string)GetValue(xFormulaNo); }
            set { SetValue(xFormulaNo, value); }
        }
        public string FormulaWeight
        {
            get { return (string)GetValue(xFormulaWeight); }
            set { SetValue(xFormulaWeight, value); }
        }
        public string Batch
        {
            get { return (string)GetValue(xBatch); }
            set { SetValue(xBatch, value); }
        }
        public string CurrentBatch
        {
            get { return (string)GetValue(xCurrentBatch); }
            set { SetValue(xCurrentBatch, value); }
        }
        public string BucketNo
        {
            get { return (string)GetValue(xBucketNo); }
            set { SetValue(xBucketNo, value); }
        }
        public string DeviationValue
        {
            get { return (string)GetValue(xDeviationValue); }
            set { SetValue(xDeviationValue, value); }
        }

        /// <summary>
        /// InitializeComponent loads the control's XAML layout.
        /// </summary>
        public ucCurrentWorkOrder_MS()
        {
            InitializeComponent();
        }
    }
}
