/*
 * Holds a mixer's live readings (pressure, speed, temperature, current, power and time) as
 * decimals that a bound view can watch. Each of these six setters stores the value and then raises
 * PropertyChanged with the property's name. OrderRank and OrderRankTimeSpan are plain
 * auto-properties, so writing them raises no event and a view bound to them will not refresh on
 * its own.
 */
using System;
using System.ComponentModel;

namespace AutoWeighingSystem.Business.PropertyUI
{
    public class MixerRealTimeParameterNotify : INotifyPropertyChanged, IDisposable
    {
        private PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// The event's accessors add and remove handlers on the private delegate, so
        /// OnPropertyChanged can invoke the combined list directly. Handlers run synchronously on
        /// whichever thread calls a setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        /// <summary>
        /// Raises only when at least one handler is attached. The string must match the property
        /// name exactly, so renaming a property without changing its literal stops that binding
        /// from updating.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this._PropertyChanged != null)
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 投料时间 
        /// </summary>
        public TimeSpan OrderRankTimeSpan { get; set; }

        /// <summary>
        /// 配料进度
        /// </summary>
        public int OrderRank { get; set; }

        /// <summary>
        /// 压力
        /// </summary>
        private decimal _Pressure = 0.0M;
        public decimal Pressure
        {
            get { return _Pressure; }
            // Notifies on every assignment, even one that repeats the stored value. A poller that
            // writes 1.5 each cycle therefore raises an event each cycle.
            set { _Pressure = value; OnPropertyChanged("Pressure"); }
        }

        /// <summary>
        /// 速度
        /// </summary>
        private decimal _Speed = 0.0M;
        public decimal Speed
        {
            get { return _Speed; }
            set { _Speed = value; OnPropertyChanged("Speed"); }
        }
        /// <summary>
        /// 温度
        /// </summary>
        private decimal _Temperature = 0.0M;
        public decimal Temperature
        {
            get { return _Temperature; }
            set { _Temperature = value; OnPropertyChanged("Temperature"); }
        }
        /// <summary>
        /// 当前主机的电流
        /// </summary>
        private decimal _Current = 0.0M;
        public decimal Current
        {
            get { return _Current; }
            set { _Current = value; OnPropertyChanged("Current"); }
        }
        /// <summary>
        /// 当前主机的功率
        /// </summary>
        private decimal _Power = 0.0M;
        public decimal Power
        {
            get { return _Power; }
            set { _Power = value; OnPropertyChanged("Power"); }
        }
        /// <summary>
        ///  时间
        /// </summary>
        private decimal _Time = 0.0M;
        public decimal Time
        {
            get { return _Time; }
            set { _Time = value; OnPropertyChanged("Time"); }
        }

        /// <summary>
        /// Empty: no reading is reset and no handler is detached, so after Dispose the object keeps
        /// its values and keeps raising events.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
