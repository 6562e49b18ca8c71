/*
 * Builds the OPC rubber scale panel from objects supplied by its creator. Each section binds
 * through DataContext to its own notify object, so later changes on those objects update the panel
 * without further calls. The motor-run and pause checkboxes share the same mixer state object.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.PropertyUI;
using OPC.AutoWeighingSystem.Business.PropertyUI;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 胶料秤面板（OPC）：显示传入的工单、胶料称量、密炼机状态与上中下三步工艺
    /// </summary>
    public partial class ucOPCRubber : UserControl
    {
        public ucOPCRubber(MixerRealTimeValueNotify mixerRealTimeValueNotify, WorkOrderModel currentProcessWorkOrder, CurrentRubberNotify rubberMachineParameterNotify, MixerStateNotify mixerStateNotify, ObservableCollection<MaterialNotify> listRubberMaterialNotifys, MixerProcessModel topProcessConfig, MixerProcessModel centerProcessConfig, MixerProcessModel bottomProcessConfig)
        {
            InitializeComponent();
            WorkOrderPanel.DataContext = currentProcessWorkOrder;
            RubberPanel.DataContext = rubberMachineParameterNotify;
            MixerPanel.DataContext = mixerRealTimeValueNotify;
            cbHostMotorRun.DataContext = mixerStateNotify;
            cbMixerPause.DataContext = mixerStateNotify;
            dgRubberlist.DataContext = listRubberMaterialNotifys;
            // The process list always has three entries, in the fixed order top, center, bottom; a
            // null config still takes its slot.
            ProcessList.ItemsSource = new[] { topProcessConfig, centerProcessConfig, bottomProcessConfig };
        }
    }
}
