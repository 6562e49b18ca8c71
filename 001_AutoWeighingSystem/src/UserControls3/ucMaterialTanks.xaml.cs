/*
 * Shows a list of suction models as tanks through an ItemsControl; InitializeControl hands the
 * list over.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using AutoScale.Model;

namespace AutoWeighingSystem.UserControls3
{
    /// <summary>
    /// ucMaterialTanks.xaml 的交互逻辑
    /// </summary>
    public partial class ucMaterialTanks : UserControl
    {
        public ucMaterialTanks()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 绑定料仓
        /// </summary>
        public void InitializeControl(List<SuctionModel> listSuctionModel)
        {
            // A plain List raises no change notifications, so items added to it after binding do
            // not appear.
            icTanks.ItemsSource = listSuctionModel;
        }
    }
}
