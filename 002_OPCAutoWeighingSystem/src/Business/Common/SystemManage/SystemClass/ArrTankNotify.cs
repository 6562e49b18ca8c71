/*
 * Holds display state for twelve tanks as separately named properties, so XAML can bind each slot
 * by path, for example TankNotify_05.ShowMsg. ArrTankNotify creates all twelve once and never
 * replaces them, which keeps those bindings attached. Updates are made by setting properties on
 * each TankNotify, and each setter raises PropertyChanged with its own name. A new tank is
 * collapsed and center-aligned, with empty texts.
 */
using System.ComponentModel;
using System.Windows;

namespace OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass
{
    /// <summary>
    /// 料仓显示：12个料仓（只含料仓属性，界面按属性逐个读取）
    /// </summary>
    public class ArrTankNotify
    {
        /// <summary>
        /// Each slot gets its 1-based index, matching the number in its property name.
        /// </summary>
        public ArrTankNotify()
        {
            TankNotify_01 = new TankNotify(1);
            TankNotify_02 = new TankNotify(2);
            TankNotify_03 = new TankNotify(3);
            TankNotify_04 = new TankNotify(4);
            TankNotify_05 = new TankNotify(5);
            TankNotify_06 = new TankNotify(6);
            TankNotify_07 = new TankNotify(7);
            TankNotify_08 = new TankNotify(8);
            TankNotify_09 = new TankNotify(9);
            TankNotify_10 = new TankNotify(10);
            TankNotify_11 = new TankNotify(11);
            TankNotify_12 = new TankNotify(12);
        }

        /// <summary>
        /// Private setters mean the slot objects cannot be swapped from outside; only their
        /// properties change.
        /// </summary>
        public TankNotify TankNotify_01 { get; private set; }
        public TankNotify TankNotify_02 { get; private set; }
        public TankNotify TankNotify_03 { get; private set; }
        public TankNotify TankNotify_04 { get; private set; }
        public TankNotify TankNotify_05 { get; private set; }
        public TankNotify TankNotify_06 { get; private set; }
        public TankNotify TankNotify_07 { get; private set; }
        public TankNotify TankNotify_08 { get; private set; }
        public TankNotify TankNotify_09 { get; private set; }
        public TankNotify TankNotify_10 { get; private set; }
        public TankNotify TankNotify_11 { get; private set; }
        public TankNotify TankNotify_12 { get; private set; }
    }

    /// <summary>
    /// 一个料仓的显示
    /// </summary>
    public class TankNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters pass their own property name, so bindings to that property refresh.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 序号对应料仓表中的行号，料仓未配置前不显示
        /// </summary>
        public TankNotify(int IndexNo)
        {
            // IndexNo is set only here and raises no notification, so bindings read it once.
            this.IndexNo = IndexNo;
        }

        /// <summary>
        /// Starts empty rather than null, so the bound text shows blank.
        /// </summary>
        private string _TankNo = "";
        /// <summary>
        /// The setter notifies even when the value is unchanged, so assigning the same value still
        /// refreshes bindings.
        /// </summary>
        public string TankNo { get { return _TankNo; } set { _TankNo = value; OnPropertyChanged("TankNo"); } }
        private string _ShowMsg = "";
        public string ShowMsg { get { return _ShowMsg; } set { _ShowMsg = value; OnPropertyChanged("ShowMsg"); } }
        private bool _MRuning;
        public bool MRuning { get { return _MRuning; } set { _MRuning = value; OnPropertyChanged("MRuning"); } }
        private bool _ARuning;
        public bool ARuning { get { return _ARuning; } set { _ARuning = value; OnPropertyChanged("ARuning"); } }
        public int IndexNo { get; private set; }
        private HorizontalAlignment _Horizontal = HorizontalAlignment.Center;
        public HorizontalAlignment Horizontal { get { return _Horizontal; } set { _Horizontal = value; OnPropertyChanged("Horizontal"); } }
        /// <summary>
        /// Collapsed by default, so a slot shows nothing until ShowTank is set to Visible.
        /// </summary>
        private Visibility _ShowTank = Visibility.Collapsed;
        public Visibility ShowTank { get { return _ShowTank; } set { _ShowTank = value; OnPropertyChanged("ShowTank"); } }
    }
}
