/*
 * Holds live on/off state for twelve hoppers and turns boolean flags into button images for WPF
 * bindings. BucketRealValueNotify creates twelve BucketRealTimeValueNotify objects numbered 1 to
 * 12 and combines their flags into two counts: how many are running, and how many have the suction
 * valve on while assigned to a given fan 1 to 3. Each per-bucket signal setter raises
 * PropertyChanged on every write, so bound views refresh even when the value written is unchanged.
 * FlagStateNotify applies the same pattern to a single flag, and BoolValveConvert lets a binding
 * show one of two images for such a flag. Dispose on the notify types only resets signals to
 * false.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace AutoWeighingSystem.UserControls3
{
    /// <summary>
    /// 料斗实时值通知
    /// </summary>
    public class BucketRealValueNotify
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The twelve buckets are separate named properties rather than a collection, so every
        /// counting method tests each one explicitly. Adding a bucket means adding a property, a
        /// constructor line and a line in each counting branch. The setters are public, and a slot
        /// set to null makes the counting methods throw NullReferenceException.
        /// </summary>
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_01 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_02 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_03 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_04 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_05 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_06 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_07 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_08 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_09 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_10 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_11 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_12 { get; set; }

        public BucketRealValueNotify()
        {
            // Each slot receives its 1-based position as BucketNo. AreaNo and PLCBucketNo are left
            // at 0 here, so anything that needs them must set them after construction.
            BucketRealTimeValueNotify_NO_01 = new BucketRealTimeValueNotify(1);
            BucketRealTimeValueNotify_NO_02 = new BucketRealTimeValueNotify(2);
            BucketRealTimeValueNotify_NO_03 = new BucketRealTimeValueNotify(3);
            BucketRealTimeValueNotify_NO_04 = new BucketRealTimeValueNotify(4);
            BucketRealTimeValueNotify_NO_05 = new BucketRealTimeValueNotify(5);
            BucketRealTimeValueNotify_NO_06 = new BucketRealTimeValueNotify(6);
            BucketRealTimeValueNotify_NO_07 = new BucketRealTimeValueNotify(7);
            BucketRealTimeValueNotify_NO_08 = new BucketRealTimeValueNotify(8);
            BucketRealTimeValueNotify_NO_09 = new BucketRealTimeValueNotify(9);
            BucketRealTimeValueNotify_NO_10 = new BucketRealTimeValueNotify(10);
            BucketRealTimeValueNotify_NO_11 = new BucketRealTimeValueNotify(11);
            BucketRealTimeValueNotify_NO_12 = new BucketRealTimeValueNotify(12);
        }

        /// <summary>
        /// Adds one for each bucket whose RunSignal is currently true, so the result is always
        /// between 0 and 12. For example, if only buckets 3 and 7 are running, it returns 2.
        /// </summary>
        public int GetRunStateTrueCount()
        {
            int count = 0;
            if (BucketRealTimeValueNotify_NO_01.RunSignal)
                count++;
            if (BucketRealTimeValueNotify_NO_02.RunSignal)
                count++;
            if (BucketRealTimeValueNotify_NO_03.RunSignal)
                count++;
            if (BucketRealTimeValueNotify_NO_04.RunSignal)
                count++;
            if (BucketRealTimeValueNotify_NO_05.RunSignal)
                count++;
            if (BucketRealTimeValueNotify_NO_06.RunSignal)
                count++;
            if (BucketRealTimeValueNotify_NO_07.RunSignal)
                count++;
            if (BucketRealTimeValueNotify_NO_08.RunSignal)
                count++;
            if (BucketRealTimeValueNotify_NO_09.RunSignal)
                count++;
            if (BucketRealTimeValueNotify_NO_10.RunSignal)
                count++;
            if (BucketRealTimeValueNotify_NO_11.RunSignal)
                count++;
            if (BucketRealTimeValueNotify_NO_12.RunSignal)
                count++;
            return count;
        }

        /// <summary>
        /// Counts buckets that are assigned to fan FanNo and also have their suction valve signal
        /// on. A bucket counts for a fan only when both conditions hold, so an assigned bucket with
        /// its valve off adds nothing.
        /// </summary>
        public int GetSuctionValveStateTrueCount(int FanNo)
        {
            int count = 0;
            // Only FanNo 1, 2 or 3 matches a case. Any other value, including 0 (which GetFanNo
            // returns for an unassigned bucket), skips every branch and returns 0.
            switch (FanNo)
            {
                case 1:
                    // Each branch pairs the fan-specific setting flag with the shared
                    // SuctionValveSignal. For example, with FanNo 1, bucket 1 has Setting_01 true
                    // and valve on, and bucket 5 has Setting_01 true and valve off. Only bucket 1
                    // is counted, so the result is 1.
                    if (BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValveSetting_01 && BucketRealTimeValueNotify_NO_01.SuctionValveSignal)
                        count++;

                    if (BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValveSetting_01 && BucketRealTimeValueNotify_NO_02.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValveSetting_01 && BucketRealTimeValueNotify_NO_03.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValveSetting_01 && BucketRealTimeValueNotify_NO_04.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValveSetting_01 && BucketRealTimeValueNotify_NO_05.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValveSetting_01 && BucketRealTimeValueNotify_NO_06.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValveSetting_01 && BucketRealTimeValueNotify_NO_07.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValveSetting_01 && BucketRealTimeValueNotify_NO_08.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValveSetting_01 && BucketRealTimeValueNotify_NO_09.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValveSetting_01 && BucketRealTimeValueNotify_NO_10.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValveSetting_01 && BucketRealTimeValueNotify_NO_11.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValveSetting_01 && BucketRealTimeValueNotify_NO_12.SuctionValveSignal)
                        count++;
                    break;

                case 2:
                    // Fan 2 checks AbsorbingMaterialValveSetting_02. The setting flags are not
                    // exclusive, so a bucket with both _01 and _02 true is counted for fan 1 and
                    // for fan 2. GetFanNo, by contrast, reports only fan 1 for that bucket.
                    if (BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValveSetting_02 && BucketRealTimeValueNotify_NO_01.SuctionValveSignal)
                        count++;

                    if (BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValveSetting_02 && BucketRealTimeValueNotify_NO_02.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValveSetting_02 && BucketRealTimeValueNotify_NO_03.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValveSetting_02 && BucketRealTimeValueNotify_NO_04.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValveSetting_02 && BucketRealTimeValueNotify_NO_05.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValveSetting_02 && BucketRealTimeValueNotify_NO_06.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValveSetting_02 && BucketRealTimeValueNotify_NO_07.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValveSetting_02 && BucketRealTimeValueNotify_NO_08.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValveSetting_02 && BucketRealTimeValueNotify_NO_09.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValveSetting_02 && BucketRealTimeValueNotify_NO_10.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValveSetting_02 && BucketRealTimeValueNotify_NO_11.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValveSetting_02 && BucketRealTimeValueNotify_NO_12.SuctionValveSignal)
                        count++;
                    break;

                case 3:
                    // Fan 3 repeats the same test against AbsorbingMaterialValveSetting_03.
                    if (BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValveSetting_03 && BucketRealTimeValueNotify_NO_01.SuctionValveSignal)
                        count++;

                    if (BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValveSetting_03 && BucketRealTimeValueNotify_NO_02.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValveSetting_03 && BucketRealTimeValueNotify_NO_03.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValveSetting_03 && BucketRealTimeValueNotify_NO_04.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValveSetting_03 && BucketRealTimeValueNotify_NO_05.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValveSetting_03 && BucketRealTimeValueNotify_NO_06.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValveSetting_03 && BucketRealTimeValueNotify_NO_07.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValveSetting_03 && BucketRealTimeValueNotify_NO_08.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValveSetting_03 && BucketRealTimeValueNotify_NO_09.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValveSetting_03 && BucketRealTimeValueNotify_NO_10.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValveSetting_03 && BucketRealTimeValueNotify_NO_11.SuctionValveSignal)
                        count++;
                    if (BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValveSetting_03 && BucketRealTimeValueNotify_NO_12.SuctionValveSignal)
                        count++;
                    break;
            }
            return count;
        }
    }

    /// <summary>
    /// Holds the state of one bucket: three live signals (run, suction valve, vibration) and three
    /// flags that assign the bucket to fan 1, 2 or 3.
    /// </summary>
    public class BucketRealTimeValueNotify : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores only the bucket number. Every signal and setting starts false.
        /// </summary>
        public BucketRealTimeValueNotify(int BucketNo)
        {
            this.BucketNo = BucketNo;
        }

        /// <summary>
        /// Set by BucketRealValueNotify to the 1 to 12 position of the slot that holds this object.
        /// </summary>
        public int BucketNo { get; set; }

        public int AreaNo { get; set; }

        public int PLCBucketNo { get; set; }

        /// <summary>
        /// Backing field for RunSignal. GetRunStateTrueCount in BucketRealValueNotify reads
        /// RunSignal.
        /// </summary>
        private bool _RunSignal = false;
        public bool RunSignal
        {
            get { return _RunSignal; }
            set
            {
                // The inequality test guards only the store. OnPropertyChanged runs after it on
                // every assignment, so writing the same value again still raises PropertyChanged
                // for "RunSignal".
                if (_RunSignal != value)
                {
                     _RunSignal= value;
                }
                OnPropertyChanged("RunSignal");
            }
        }

        private bool _SuctionValveSignal = false;
        /// <summary>
        /// Used together with a fan setting flag by GetSuctionValveStateTrueCount. Like RunSignal,
        /// it notifies on every write.
        /// </summary>
        public bool SuctionValveSignal
        {
            get { return _SuctionValveSignal; }
            set
            {
                if (_SuctionValveSignal != value)
                {
                    _SuctionValveSignal = value;
                }
                OnPropertyChanged("SuctionValveSignal");
            }
        }

        private bool _VibrationSignal = false;
        public bool VibrationSignal
        {
            get { return _VibrationSignal; }
            set
            {
                // Same pattern as RunSignal. The field changes only when the value differs, but
                // the notification is raised regardless.
                if (_VibrationSignal != value)
                {
                    _VibrationSignal = value;
                }
                OnPropertyChanged("VibrationSignal");
            }
        }

        /// <summary>
        /// OPC手动界面的叫法：高速（运行）、吸料阀、振动
        /// </summary>
        public bool HighSpeed { get { return RunSignal; } set { RunSignal = value; OnPropertyChanged("HighSpeed"); } }
        /// <summary>
        /// HighSpeed, AbsorbingMaterialValve and Vibration share storage with RunSignal,
        /// SuctionValveSignal and VibrationSignal. Setting an alias raises two notifications: first
        /// the underlying name, then the alias name. Setting the underlying property directly
        /// raises only the underlying name, so a binding to an alias is notified only when the
        /// write goes through the alias.
        /// </summary>
        public bool AbsorbingMaterialValve { get { return SuctionValveSignal; } set { SuctionValveSignal = value; OnPropertyChanged("AbsorbingMaterialValve"); } }
        public bool Vibration { get { return VibrationSignal; } set { VibrationSignal = value; OnPropertyChanged("Vibration"); } }

        /// <summary>
        /// Flag that assigns this bucket to fan 1. The three setting flags are independent
        /// booleans, and nothing in this class clears the others when one is set.
        /// </summary>
        private bool _AbsorbingMaterialValveSetting_01 = false;
        public bool AbsorbingMaterialValveSetting_01
        {
            get { return _AbsorbingMaterialValveSetting_01; }
            set
            {
                if (_AbsorbingMaterialValveSetting_01 != value)
                {
                    _AbsorbingMaterialValveSetting_01 = value;
                }
                // Raised on every write, even when the value is unchanged, like the signal
                // setters.
                OnPropertyChanged("AbsorbingMaterialValveSetting_01");
            }
        }

        private bool _AbsorbingMaterialValveSetting_02 = false;
        public bool AbsorbingMaterialValveSetting_02
        {
            get { return _AbsorbingMaterialValveSetting_02; }
            set
            {
                if (_AbsorbingMaterialValveSetting_02 != value)
                {
                    _AbsorbingMaterialValveSetting_02 = value;
                }
                // Flag that assigns the bucket to fan 2. It is checked second by GetFanNo and
                // counted by the FanNo 2 branch.
                OnPropertyChanged("AbsorbingMaterialValveSetting_02");
            }
        }

        private bool _AbsorbingMaterialValveSetting_03 = false;
        public bool AbsorbingMaterialValveSetting_03
        {
            get { return _AbsorbingMaterialValveSetting_03; }
            set
            {
                if (_AbsorbingMaterialValveSetting_03 != value)
                {
                    _AbsorbingMaterialValveSetting_03 = value;
                }
                // Flag that assigns the bucket to fan 3. It is checked last by GetFanNo and
                // counted by the FanNo 3 branch.
                OnPropertyChanged("AbsorbingMaterialValveSetting_03");
            }
        }

        /// <summary>
        /// Returns the first fan whose setting flag is true, checked in the order 1, 2, 3, or 0 if
        /// none is set. For example, with Setting_02 and Setting_03 both true, the result is 2.
        /// </summary>
        public int GetFanNo()
        {
            int FanNo = 0;
            if (AbsorbingMaterialValveSetting_01)
                FanNo = 1;
            else if (AbsorbingMaterialValveSetting_02)
                FanNo = 2;
            else if (AbsorbingMaterialValveSetting_03)
                FanNo = 3;
            return FanNo;
        }

        /// <summary>
        /// Dispose releases nothing. It writes false to the three live signals, and each write
        /// raises PropertyChanged, so bound views show the bucket as idle. The fan settings,
        /// BucketNo, AreaNo and PLCBucketNo keep their values, and event subscribers stay attached.
        /// </summary>
        public void Dispose()
        {
            RunSignal = false;
            SuctionValveSignal = false;
            VibrationSignal = false;
        }
    }

    /// <summary>
    /// A single observable boolean that uses the same notify-on-every-write setter as the bucket
    /// signals.
    /// </summary>
    public class FlagStateNotify : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool _Value = false;
        public bool Value
        {
            get { return _Value; }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                }
                // Raised even when the assigned value equals the current one, so writing the same
                // value again still refreshes bindings.
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Resets Value to false, which raises PropertyChanged. Subscribers stay attached.
        /// </summary>
        public void Dispose()
        {
            Value = false;
        }
    }

    /// <summary>
    /// Converts a boolean binding source into one of two button images. Both images are static, so
    /// every converter instance returns the same two BitmapImage objects.
    /// </summary>
    public class BoolValveConvert : IValueConverter
    {
        /// <summary>
        /// The relative URIs are resolved by WPF when the image loads. The fields are initialised
        /// once per application domain, when the class is first used.
        /// </summary>
        private static BitmapImage TrueImageSource = new BitmapImage(new Uri("../Images/ManualButton4.png", UriKind.Relative));

        private static BitmapImage FalseImageSource = new BitmapImage(new Uri("../Images/ManualButton3.png", UriKind.Relative));

        /// <summary>
        /// Convert is implemented explicitly, so WPF reaches it through the IValueConverter
        /// interface. It cannot be called on a BoolValveConvert reference without a cast.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null source, for example an unset binding path, shows the false image.
            if (value == null)
                return FalseImageSource;

            // An unboxing cast, so a non-null value that is not a boxed bool throws
            // InvalidCastException. Only bool sources are handled.
            Boolean state = (Boolean)value;

            if (state)
            {
                // true selects the image loaded from ManualButton4.png.
                return TrueImageSource;
            }
            else
            {
                // false selects the image loaded from ManualButton3.png, the same image used for
                // null.
                return FalseImageSource;
            }
        }

        /// <summary>
        /// Returns null for every input, so the converter works only in the source-to-target
        /// direction. A two-way binding would write null back to its source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
