/*
 * Bindable live mixer state: the current process step, a nested object holding the mixer's
 * real-time parameters, and three transfer-tank quantities held as strings. Replacing
 * CurrentProcessConfig raises PropertyChanged, so bindings move to the new step.
 * mixerRealTimeParameterNotify is get-only and created once, so bindings to it stay on the same
 * object, and its values are changed on that object rather than by replacing it.
 */
using System.ComponentModel;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.PropertyUI;

namespace OPC.AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// 密炼机实时值：当前工艺步骤、密炼参数与中转罐物料
    /// </summary>
    public class MixerRealTimeValueNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Setters pass their own property name, so bindings to that property refresh.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 当前工艺步骤
        /// </summary>
        private MixerProcessModel _CurrentProcessConfig = new MixerProcessModel();
        /// <summary>
        /// Starts with a new MixerProcessModel rather than null, so bindings through it have an
        /// object from the start.
        /// </summary>
        public MixerProcessModel CurrentProcessConfig
        {
            get { return _CurrentProcessConfig; }
            set { _CurrentProcessConfig = value; OnPropertyChanged("CurrentProcessConfig"); }
        }

        /// <summary>
        /// 密炼机实时参数（温度、压力、转速、电流、功率、时间）
        /// </summary>
        public MixerRealTimeParameterNotify mixerRealTimeParameterNotify { get; } = new MixerRealTimeParameterNotify();

        /// <summary>
        /// 中转罐物料数量
        /// </summary>
        private string _Main_TankMaterialQty = "";
        /// <summary>
        /// Kept as strings that start empty, so the view shows blank rather than 0 before the first
        /// update.
        /// </summary>
        public string Main_TankMaterialQty
        {
            get { return _Main_TankMaterialQty; }
            set { _Main_TankMaterialQty = value; OnPropertyChanged("Main_TankMaterialQty"); }
        }

        /// <summary>
        /// 中转罐上次物料数量
        /// </summary>
        private string _Main_OldTankMaterialQty = "";
        /// <summary>
        /// Same pattern as Main_TankMaterialQty; it notifies on every assignment.
        /// </summary>
        public string Main_OldTankMaterialQty
        {
            get { return _Main_OldTankMaterialQty; }
            set { _Main_OldTankMaterialQty = value; OnPropertyChanged("Main_OldTankMaterialQty"); }
        }

        /// <summary>
        /// 中转罐物料重量
        /// </summary>
        private string _Main_TankMaterialWeight = "";
        /// <summary>
        /// Same pattern as Main_TankMaterialQty; it notifies on every assignment.
        /// </summary>
        public string Main_TankMaterialWeight
        {
            get { return _Main_TankMaterialWeight; }
            set { _Main_TankMaterialWeight = value; OnPropertyChanged("Main_TankMaterialWeight"); }
        }
    }
}
