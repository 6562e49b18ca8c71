/*
 * Serves as the DataContext of FeederSetting rows. It holds three feed-inlet groups as properties
 * suffixed _1 to _3 and twelve hopper settings, BucketSettingNotify_01 to _12. Row N binds to the
 * inlet properties ending in N and to hoppers 4N-3 to 4N, so row 2 uses ClientHandle_2, FillNo_2
 * and hoppers 05 to 08. Those bindings are string paths, so renaming a property here breaks them
 * without a compile error. Hopper objects are created once and keep their identity, while every
 * setter raises PropertyChanged on each assignment.
 */
using System.ComponentModel;

namespace OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass
{
    /// <summary>
    /// 螺旋上料设定：三个加料口（手自动、暂停、吸料状态）与12个料斗（界面按属性逐个读取，属性都不为空）
    /// </summary>
    public class FeederSettingNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Setters pass their own property name, so bindings to that property refresh.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public FeederSettingNotify()
        {
            // Creating every hopper here keeps paths like BucketSettingNotify_07.MaterialNo from
            // hitting null. Only twelve exist, enough for three rows of four; a fourth row would
            // bind to BucketSettingNotify_13, which does not exist.
            BucketSettingNotify_01 = new BucketSettingNotify();
            BucketSettingNotify_02 = new BucketSettingNotify();
            BucketSettingNotify_03 = new BucketSettingNotify();
            BucketSettingNotify_04 = new BucketSettingNotify();
            BucketSettingNotify_05 = new BucketSettingNotify();
            BucketSettingNotify_06 = new BucketSettingNotify();
            BucketSettingNotify_07 = new BucketSettingNotify();
            BucketSettingNotify_08 = new BucketSettingNotify();
            BucketSettingNotify_09 = new BucketSettingNotify();
            BucketSettingNotify_10 = new BucketSettingNotify();
            BucketSettingNotify_11 = new BucketSettingNotify();
            BucketSettingNotify_12 = new BucketSettingNotify();
        }

        private int _ClientHandle_1;
        /// <summary>
        /// Bound by FeederSetting to the fan's ClientHandle; the suffix is the row number.
        /// </summary>
        public int ClientHandle_1 { get { return _ClientHandle_1; } set { _ClientHandle_1 = value; OnPropertyChanged("ClientHandle_1"); } }
        private int _ClientHandle_2;
        public int ClientHandle_2 { get { return _ClientHandle_2; } set { _ClientHandle_2 = value; OnPropertyChanged("ClientHandle_2"); } }
        private int _ClientHandle_3;
        public int ClientHandle_3 { get { return _ClientHandle_3; } set { _ClientHandle_3 = value; OnPropertyChanged("ClientHandle_3"); } }
        private int _FillNo_1;
        /// <summary>
        /// FillNo_N is bound to the fan's SuctionFanNo.
        /// </summary>
        public int FillNo_1 { get { return _FillNo_1; } set { _FillNo_1 = value; OnPropertyChanged("FillNo_1"); } }
        private int _FillNo_2;
        public int FillNo_2 { get { return _FillNo_2; } set { _FillNo_2 = value; OnPropertyChanged("FillNo_2"); } }
        private int _FillNo_3;
        public int FillNo_3 { get { return _FillNo_3; } set { _FillNo_3 = value; OnPropertyChanged("FillNo_3"); } }
        private bool _BucketSetting_1;
        /// <summary>
        /// BucketSetting_N is bound to the fan's SettingFlag.
        /// </summary>
        public bool BucketSetting_1 { get { return _BucketSetting_1; } set { _BucketSetting_1 = value; OnPropertyChanged("BucketSetting_1"); } }
        private bool _BucketSetting_2;
        public bool BucketSetting_2 { get { return _BucketSetting_2; } set { _BucketSetting_2 = value; OnPropertyChanged("BucketSetting_2"); } }
        private bool _BucketSetting_3;
        public bool BucketSetting_3 { get { return _BucketSetting_3; } set { _BucketSetting_3 = value; OnPropertyChanged("BucketSetting_3"); } }
        private bool _Pause_1;
        /// <summary>
        /// FeederSetting binds no Pause property to the fan.
        /// </summary>
        public bool Pause_1 { get { return _Pause_1; } set { _Pause_1 = value; OnPropertyChanged("Pause_1"); } }
        private bool _Pause_2;
        public bool Pause_2 { get { return _Pause_2; } set { _Pause_2 = value; OnPropertyChanged("Pause_2"); } }
        private bool _Pause_3;
        public bool Pause_3 { get { return _Pause_3; } set { _Pause_3 = value; OnPropertyChanged("Pause_3"); } }
        private int _SuctionState_1;
        /// <summary>
        /// SuctionState_N is an int and is bound to the fan's SuctionState.
        /// </summary>
        public int SuctionState_1 { get { return _SuctionState_1; } set { _SuctionState_1 = value; OnPropertyChanged("SuctionState_1"); } }
        private int _SuctionState_2;
        public int SuctionState_2 { get { return _SuctionState_2; } set { _SuctionState_2 = value; OnPropertyChanged("SuctionState_2"); } }
        private int _SuctionState_3;
        public int SuctionState_3 { get { return _SuctionState_3; } set { _SuctionState_3 = value; OnPropertyChanged("SuctionState_3"); } }
        /// <summary>
        /// Private setters keep each hopper object fixed, so bindings made in FeederSetting stay
        /// attached to the same instance.
        /// </summary>
        public BucketSettingNotify BucketSettingNotify_01 { get; private set; }
        public BucketSettingNotify BucketSettingNotify_02 { get; private set; }
        public BucketSettingNotify BucketSettingNotify_03 { get; private set; }
        public BucketSettingNotify BucketSettingNotify_04 { get; private set; }
        public BucketSettingNotify BucketSettingNotify_05 { get; private set; }
        public BucketSettingNotify BucketSettingNotify_06 { get; private set; }
        public BucketSettingNotify BucketSettingNotify_07 { get; private set; }
        public BucketSettingNotify BucketSettingNotify_08 { get; private set; }
        public BucketSettingNotify BucketSettingNotify_09 { get; private set; }
        public BucketSettingNotify BucketSettingNotify_10 { get; private set; }
        public BucketSettingNotify BucketSettingNotify_11 { get; private set; }
        public BucketSettingNotify BucketSettingNotify_12 { get; private set; }
    }

    /// <summary>
    /// 上料料斗设定
    /// </summary>
    public class BucketSettingNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Setters pass their own property name, so bindings to that property refresh.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _BucketNo;
        /// <summary>
        /// BucketNo feeds the hopper's Index binding in FeederSetting.
        /// </summary>
        public int BucketNo { get { return _BucketNo; } set { _BucketNo = value; OnPropertyChanged("BucketNo"); } }
        private int _ClientHandle;
        /// <summary>
        /// ClientHandle, BucketSetting, BucketDraw, HighLevel, LowLevel and MaterialNo are bound by
        /// the registered names of the matching ccHopper dependency properties, so these names must
        /// stay the same as those properties' names.
        /// </summary>
        public int ClientHandle { get { return _ClientHandle; } set { _ClientHandle = value; OnPropertyChanged("ClientHandle"); } }
        private int _AreaNo;
        /// <summary>
        /// AreaNo, PLCBucketNo, ShowBucket and TankNo are not among the hopper states FeederSetting
        /// binds.
        /// </summary>
        public int AreaNo { get { return _AreaNo; } set { _AreaNo = value; OnPropertyChanged("AreaNo"); } }
        private int _PLCBucketNo;
        public int PLCBucketNo { get { return _PLCBucketNo; } set { _PLCBucketNo = value; OnPropertyChanged("PLCBucketNo"); } }
        private bool _BucketSetting;
        public bool BucketSetting { get { return _BucketSetting; } set { _BucketSetting = value; OnPropertyChanged("BucketSetting"); } }
        private bool _BucketDraw;
        public bool BucketDraw { get { return _BucketDraw; } set { _BucketDraw = value; OnPropertyChanged("BucketDraw"); } }
        private bool _ShowBucket;
        public bool ShowBucket { get { return _ShowBucket; } set { _ShowBucket = value; OnPropertyChanged("ShowBucket"); } }
        private bool _HighLevel;
        public bool HighLevel { get { return _HighLevel; } set { _HighLevel = value; OnPropertyChanged("HighLevel"); } }
        private bool _LowLevel;
        public bool LowLevel { get { return _LowLevel; } set { _LowLevel = value; OnPropertyChanged("LowLevel"); } }
        private string _MaterialNo = "";
        /// <summary>
        /// String fields start empty rather than null.
        /// </summary>
        public string MaterialNo { get { return _MaterialNo; } set { _MaterialNo = value; OnPropertyChanged("MaterialNo"); } }
        private string _TankNo = "";
        public string TankNo { get { return _TankNo; } set { _TankNo = value; OnPropertyChanged("TankNo"); } }
    }
}
