/*
 * Holds suction valve states for twelve hoppers as fixed named properties, so each can be bound by
 * path, for example BucketNO_03FlagStateNotify.Value. Every BucketNotify is created in the
 * constructor and, with private setters, stays the same object. Values change through the
 * BucketNotify setters, which raise PropertyChanged on every assignment.
 */
using System.ComponentModel;

namespace OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass
{
    /// <summary>
    /// 料斗吸风阀状态：12个料斗（只含料斗属性，界面按属性逐个读取）
    /// </summary>
    public class BucketFlagStateNotify
    {
        public BucketFlagStateNotify()
        {
            // All twelve are created up front, so binding paths never resolve against null; there
            // is no thirteenth slot.
            BucketNO_01FlagStateNotify = new BucketNotify();
            BucketNO_02FlagStateNotify = new BucketNotify();
            BucketNO_03FlagStateNotify = new BucketNotify();
            BucketNO_04FlagStateNotify = new BucketNotify();
            BucketNO_05FlagStateNotify = new BucketNotify();
            BucketNO_06FlagStateNotify = new BucketNotify();
            BucketNO_07FlagStateNotify = new BucketNotify();
            BucketNO_08FlagStateNotify = new BucketNotify();
            BucketNO_09FlagStateNotify = new BucketNotify();
            BucketNO_10FlagStateNotify = new BucketNotify();
            BucketNO_11FlagStateNotify = new BucketNotify();
            BucketNO_12FlagStateNotify = new BucketNotify();
        }

        /// <summary>
        /// Private setters keep each slot object fixed, so bindings made against it stay attached.
        /// </summary>
        public BucketNotify BucketNO_01FlagStateNotify { get; private set; }
        public BucketNotify BucketNO_02FlagStateNotify { get; private set; }
        public BucketNotify BucketNO_03FlagStateNotify { get; private set; }
        public BucketNotify BucketNO_04FlagStateNotify { get; private set; }
        public BucketNotify BucketNO_05FlagStateNotify { get; private set; }
        public BucketNotify BucketNO_06FlagStateNotify { get; private set; }
        public BucketNotify BucketNO_07FlagStateNotify { get; private set; }
        public BucketNotify BucketNO_08FlagStateNotify { get; private set; }
        public BucketNotify BucketNO_09FlagStateNotify { get; private set; }
        public BucketNotify BucketNO_10FlagStateNotify { get; private set; }
        public BucketNotify BucketNO_11FlagStateNotify { get; private set; }
        public BucketNotify BucketNO_12FlagStateNotify { get; private set; }
    }

    /// <summary>
    /// 一个料斗的吸风阀状态
    /// </summary>
    public class BucketNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters pass their own property name, so only bindings to that property refresh.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool _Value;
        /// <summary>
        /// False until set, and it notifies on every assignment even if the value is unchanged.
        /// </summary>
        public bool Value { get { return _Value; } set { _Value = value; OnPropertyChanged("Value"); } }
        private int _AreaNo;
        /// <summary>
        /// AreaNo and PLCBucketNo start at 0 until set; nothing here checks their range.
        /// </summary>
        public int AreaNo { get { return _AreaNo; } set { _AreaNo = value; OnPropertyChanged("AreaNo"); } }
        private int _PLCBucketNo;
        public int PLCBucketNo { get { return _PLCBucketNo; } set { _PLCBucketNo = value; OnPropertyChanged("PLCBucketNo"); } }
    }
}
