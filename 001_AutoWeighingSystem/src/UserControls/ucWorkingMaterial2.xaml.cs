/*
 * Shows a material row with tank number, material code and stock, held in dependency properties so
 * XAML and bindings can set them. The constructor binds the current TankNo, MaterialNo and Stock
 * to the DataContext. The Old values and Barcode are left for callers or XAML to set. SetFormat
 * widens the three columns when the first column's text is longer than two characters. It runs on
 * load, after BindTitle and when tb01's source is updated. ucWorkingMaterial derives from this
 * class without changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// ucWorkingMaterial2.xaml 的交互逻辑
    /// </summary>
    public partial class ucWorkingMaterial2 : UserControl
    {
        #region 普通属性

        /// <summary>
        /// These wrappers only call GetValue and SetValue. Bindings and XAML set the dependency
        /// properties directly, so logic added to these accessors would be bypassed.
        /// </summary>
        public string OldTankNo
        {
            get { return (string) GetValue(xOldTankNo); }
            set { SetValue(xOldTankNo, value); }
        }

        public string OldMaterialNo
        {
            get { return (string) GetValue(xOldMaterialNo); }
            set { SetValue(xOldMaterialNo, value); }
        }

        public string OldStock
        {
            get { return (string) GetValue(xOldStock); }
            set { SetValue(xOldStock, value); }
        }


        public string TankNo
        {
            get { return (string) GetValue(xTankNo); }
            set { SetValue(xTankNo, value); }
        }

        public string MaterialNo
        {
            get { return (string) GetValue(xMaterialNo); }
            set { SetValue(xMaterialNo, value); }
        }

        public string Stock
        {
            get { return (string) GetValue(xStock); }
            set { SetValue(xStock, value); }
        }

        public string Barcode
        {
            get { return (string)GetValue(xBarcode); }
            set { SetValue(xBarcode, value); }
        }


        #endregion

        #region 依赖属性

        /// <summary>
        /// Registered without metadata, so each property defaults to null until set or bound, and
        /// no callback runs when a value changes.
        /// </summary>
        public static readonly DependencyProperty xOldTankNo =
            DependencyProperty.Register("OldTankNo", typeof (string), typeof (ucWorkingMaterial2));

        public static readonly DependencyProperty xOldMaterialNo =
            DependencyProperty.Register("OldMaterialNo", typeof (string), typeof (ucWorkingMaterial2));

        public static readonly DependencyProperty xOldStock =
            DependencyProperty.Register("OldStock", typeof (string), typeof (ucWorkingMaterial2));


        public static readonly DependencyProperty xTankNo =
            DependencyProperty.Register("TankNo", typeof (string), typeof (ucWorkingMaterial2));

        public static readonly DependencyProperty xMaterialNo =
            DependencyProperty.Register("MaterialNo", typeof (string), typeof (ucWorkingMaterial2));

        public static readonly DependencyProperty xStock =
            DependencyProperty.Register("Stock", typeof (string), typeof (ucWorkingMaterial2));

        public static readonly DependencyProperty xBarcode =
            DependencyProperty.Register("Barcode", typeof(string), typeof(ucWorkingMaterial2));

        #endregion

        public ucWorkingMaterial2()
        {
            InitializeComponent();
            // 第二行显示 DataContext（秤实时值）的当前料仓号、料号与库存
            SetBinding(xTankNo, new System.Windows.Data.Binding("BucketNo"));
            SetBinding(xMaterialNo, new System.Windows.Data.Binding("MaterialNo"));
            SetBinding(xStock, new System.Windows.Data.Binding("MaterialWeight"));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetFormat();
        }

        private void SetFormat()
        {
            // Example: a two-character title keeps widths 50/120/70, while three or more
            // characters switch to 55/138/80.
            if (tb00.Text.Length > 2)
            {
                tb00.Width = 55;
                tb01.Width = 138;
                tb02.Width = 80;
            }
            else
            {
                tb00.Width = 50;
                tb01.Width = 120;
                tb02.Width = 70;
            }
        }

        public void BindTitle()
        {
            // FindResource throws when a key is missing, so the TankNo, MaterialCode and Stock
            // entries must exist in the application's resources. SetFormat then resizes the
            // columns for the new title lengths.
            tb00.Text = Application.Current.FindResource("TankNo").ToString();
            tb01.Text = Application.Current.FindResource("MaterialCode").ToString();
            tb02.Text = Application.Current.FindResource("Stock").ToString();
            SetFormat();
        }

        /// <summary>
        /// Recomputes widths when tb01's binding writes back to its source. This event fires only
        /// for bindings that set NotifyOnSourceUpdated.
        /// </summary>
        private void tb01_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            SetFormat();
        }
    }

    /// <summary>
    /// 当前称量物料（与 ucWorkingMaterial2 相同）
    /// </summary>
    public class ucWorkingMaterial : ucWorkingMaterial2
    {
    }
}
