/*
 * Second mixer chart control. Its constructor only builds the XAML content through
 * InitializeComponent, and no data source or timer is set up here.
 */
namespace AutoWeighingSystem.UserControls2
{
    using AutoWeighingSystem.Business.Common;
    using AutoWeighingSystem.Business.PropertyUI;
    using Common;
    using Microsoft.Research.DynamicDataDisplay;
    using Microsoft.Research.DynamicDataDisplay.DataSources;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    /// <summary>
    /// ucMixerChart2.xaml 的交互逻辑
    /// </summary>
    public partial class ucMixerChart2 : UserControl
    {
        public ucMixerChart2()
        {
            InitializeComponent();
        }
    }
}
