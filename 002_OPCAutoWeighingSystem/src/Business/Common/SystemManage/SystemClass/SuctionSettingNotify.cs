/*
 * Holds twelve hopper settings for one suction blower as named properties, BucketValueNotify_01 to
 * _12, so each can be bound by path, for example BucketValueNotify_12.TitleNo. The container
 * creates all twelve at construction and its private setters keep them fixed. Each
 * BucketValueNotify raises PropertyChanged whenever a property is assigned, even to the same
 * value.
 */
using System.ComponentModel;

namespace OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass
{
    /// <summary>
    /// 吸料风机设定：一台风机的12个料斗（只含料斗属性，界面按属性逐个读取）
    /// </summary>
    public class SuctionSettingNotify
    {
        public SuctionSettingNotify()
        {
            // Created eagerly so binding paths never resolve against null; there is no thirteenth
            // slot.
            BucketValueNotify_01 = new BucketValueNotify();
            BucketValueNotify_02 = new BucketValueNotify();
            BucketValueNotify_03 = new BucketValueNotify();
            BucketValueNotify_04 = new BucketValueNotify();
            BucketValueNotify_05 = new BucketValueNotify();
            BucketValueNotify_06 = new BucketValueNotify();
            BucketValueNotify_07 = new BucketValueNotify();
            BucketValueNotify_08 = new BucketValueNotify();
            BucketValueNotify_09 = new BucketValueNotify();
            BucketValueNotify_10 = new BucketValueNotify();
            BucketValueNotify_11 = new BucketValueNotify();
            BucketValueNotify_12 = new BucketValueNotify();
        }

        /// <summary>
        /// Private setters keep each slot object fixed, so bindings stay attached.
        /// </summary>
        public BucketValueNotify BucketValueNotify_01 { get; private set; }
        public BucketValueNotify BucketValueNotify_02 { get; private set; }
        public BucketValueNotify BucketValueNotify_03 { get; private set; }
        public BucketValueNotify BucketValueNotify_04 { get; private set; }
        public BucketValueNotify BucketValueNotify_05 { get; private set; }
        public BucketValueNotify BucketValueNotify_06 { get; private set; }
        public BucketValueNotify BucketValueNotify_07 { get; private set; }
        public BucketValueNotify BucketValueNotify_08 { get; private set; }
        public BucketValueNotify BucketValueNotify_09 { get; private set; }
        public BucketValueNotify BucketValueNotify_10 { get; private set; }
        public BucketValueNotify BucketValueNotify_11 { get; private set; }
        public BucketValueNotify BucketValueNotify_12 { get; private set; }
    }

    /// <summary>
    /// 吸料风机的一个料斗设定
    /// </summary>
    public class BucketValueNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Setters pass their own property name, so bindings to that property refresh.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _ClientHandle;
        /// <summary>
        /// ClientHandle is 0 until assigned.
        /// </summary>
        public int ClientHandle { get { return _ClientHandle; } set { _ClientHandle = value; OnPropertyChanged("ClientHandle"); } }
        private string _TitleNo;
        /// <summary>
        /// TitleNo has no initializer, so it is null until set, unlike the string properties of the
        /// other notify classes, which start empty.
        /// </summary>
        public string TitleNo { get { return _TitleNo; } set { _TitleNo = value; OnPropertyChanged("TitleNo"); } }
        private bool _BucketSetting;
        public bool BucketSetting { get { return _BucketSetting; } set { _BucketSetting = value; OnPropertyChanged("BucketSetting"); } }
    }
}
