/*
 * Hosts the rubber scale view in a window and picks its content by communication type. The
 * constructors only store a CommType and, in the longest one, the mixer notifiers, work order and
 * three process configurations. Window_Loaded later adds either the FBS or the OPC user control to
 * GridBody, handing the stored objects to the OPC one. Any failure while building the control is
 * written to the startup log instead of being raised.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.CustomModel;
using RubberMachineParameterNotify = AutoWeighingSystem.Business.PropertyUI.CurrentRubberNotify;
using RubberMaterialNotify = AutoWeighingSystem.Business.PropertyUI.MaterialNotify;
using ProcessConfigModel = AutoWeighingSystem.Business.CustomModel.MixerProcessModel;
using Common;
using AutoWeighingSystem.XML;
using AutoWeighingSystem.UserControls;
using AutoScale.BLL.AWS;

namespace AutoWeighingSystem
{
    /// <summary>
    /// WinRubberScale.xaml 的交互逻辑
    /// </summary>
    public partial class WinRubberScale : Window
    {
        /// <summary>
        /// Defaults to 0, so a window built with the parameterless constructor shows the FBS
        /// control.
        /// </summary>
        private int CommType = 0;
        private MixerRealTimeValueNotify MixerRealTimeValueNotify { get; set; }
        private WorkOrderModel CurrentProcessWorkOrder { get; set; }
        private WorkOrderModel CurrentWorkOrder { get; set; }
        private RubberMachineParameterNotify RubberMachineParameterNotify { get; set; }
        private MixerStateNotify MixerStateNotify { get; set; }
        private ObservableCollection<RubberMaterialNotify> ListRubberMaterialNotifys { get; set; }
        private ProcessConfigModel TopProcessConfig { get; set; }
        private ProcessConfigModel CenterProcessConfig { get; set; }
        private ProcessConfigModel BottomProcessConfig { get; set; }
        public WinRubberScale()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets only CommType, so with 1 the OPC control would be built from notifier and config
        /// properties that are still null.
        /// </summary>
        public WinRubberScale(int CommType)
        {
            InitializeComponent();
            this.CommType = CommType;
        }
        /// <summary>
        /// 传入参数
        /// </summary>
        /// <param name="CommType">0为FBS 1为OPC，</param>
        /// <param name="MixerRealTimeValueNotify"></param>
        /// <param name="CurrentProcessWorkOrder"></param>
        /// <param name="RubberMachineParameterNotify"></param>
        /// <param name="MixerStateNotify"></param>
        /// <param name="ListRubberMaterialNotifys"></param>
        /// <param name="TopProcessConfig"></param>
        /// <param name="CenterProcessConfig"></param>
        /// <param name="BottomProcessConfig"></param>
        public WinRubberScale(int CommType, MixerRealTimeValueNotify MixerRealTimeValueNotify, WorkOrderModel CurrentProcessWorkOrder, RubberMachineParameterNotify RubberMachineParameterNotify, MixerStateNotify MixerStateNotify, ObservableCollection<RubberMaterialNotify> ListRubberMaterialNotifys, ProcessConfigModel TopProcessConfig, ProcessConfigModel CenterProcessConfig, ProcessConfigModel BottomProcessConfig)
        {
            InitializeComponent();
            this.CommType = CommType;
            this.MixerRealTimeValueNotify = MixerRealTimeValueNotify;
            this.CurrentProcessWorkOrder = CurrentProcessWorkOrder;
            this.RubberMachineParameterNotify = RubberMachineParameterNotify;
            this.MixerStateNotify = MixerStateNotify;
            this.ListRubberMaterialNotifys = ListRubberMaterialNotifys;
            this.TopProcessConfig = TopProcessConfig;
            this.CenterProcessConfig = CenterProcessConfig;
            this.BottomProcessConfig = BottomProcessConfig;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only 0 and 1 are handled; any other CommType leaves GridBody empty and writes no
                // log entry.
                switch (CommType)
                {
                    case 0:
                        GridBody.Children.Add(new ucFBSRubber()); break;
                    case 1:
                        // The same ListRubberMaterialNotifys collection instance is shared with
                        // the control, so items it adds or removes also appear in the caller's
                        // collection.
                        GridBody.Children.Add(new ucOPCRubber(MixerRealTimeValueNotify, CurrentProcessWorkOrder, RubberMachineParameterNotify, MixerStateNotify, ListRubberMaterialNotifys, TopProcessConfig, CenterProcessConfig, BottomProcessConfig)); break;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the window still opens, showing no
                // content if the control's constructor failed.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.开机初始化信息日志);
            }
        }

    }
}
