/*
 * Displays the live readings of three scales together: the constructor keeps three real-time
 * notifiers and, once the control has loaded, each becomes the data context of one display
 * element.
 */
using AutoScale.Model;
using AutoScale.Model.AWS;
using System.Windows;
using System.Windows.Controls;
using OPCDeviceService;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using Common;
using DeviceOpcNetEx;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;


namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    public partial class ucRelayTankValue : UserControl
    {
        #region Veriable 定义变量

        private ScaleRealTimeNotify HostRealTimeValue;
        private ScaleRealTimeNotify DeputyRealTimeValue;
        private ScaleRealTimeNotify LiquidRealTimeValue;

        #endregion

        public ucRelayTankValue(ScaleRealTimeNotify HostRealTimeValue, ScaleRealTimeNotify DeputyRealTimeValue,ScaleRealTimeNotify LiquidRealTimeValue)
        {
            InitializeComponent();

            this.HostRealTimeValue = HostRealTimeValue;
            this.DeputyRealTimeValue = DeputyRealTimeValue;
            this.LiquidRealTimeValue = LiquidRealTimeValue;
        }

        /// <summary>
        /// The host, deputy and liquid notifiers go to elements 1, 2 and 3 respectively; a null
        /// notifier leaves that element without data.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            RelayScaleValue1.DataContext = HostRealTimeValue;
            RelayScaleValue2.DataContext = DeputyRealTimeValue;
            RelayScaleValue3.DataContext = LiquidRealTimeValue;
        }
    }
}
