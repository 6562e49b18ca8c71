/*
 * Shows one row for a suction blower: the scale it belongs to, the blower number and its screws in
 * ascending screw number. SelectScaleType must be set before InitializeControl, because the label
 * is resolved from it during that call. BeBottom draws the bottom border, so that only the last
 * row closes the table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AutoScale.Model;

namespace AutoWeighingSystem.UserControls3
{
    /// <summary>
    /// ucScrewSuction.xaml 的交互逻辑
    /// </summary>
    public partial class ucScrewSuction : UserControl
    {
        /// <summary>
        /// 体积秤分类
        /// </summary>
        public enum ScaleType
        {
            /// <summary>
            /// The member names double as resource keys for the scale label.
            /// </summary>
            HostScale,
            DeputyScale
        }

        public ucScrewSuction()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 本行吸料机所属的秤
        /// </summary>
        public ScaleType SelectScaleType { get; set; }

        /// <summary>
        /// 最下面一行:封底线
        /// </summary>
        public bool BeBottom
        {
            // True when a bottom border is drawn. The setter always keeps 1-pixel left, top and
            // right borders.
            get { return bdRow.BorderThickness.Bottom > 0; }
            set { bdRow.BorderThickness = new Thickness(1, 1, 1, value ? 1 : 0); }
        }

        /// <summary>
        /// 绑定一台吸料机所供料的螺杆
        /// </summary>
        public void InitializeControl(List<SuctionModel> listSuctionModel)
        {
            // The enum name, for example HostScale, is used as the resource key, so the label
            // follows language changes.
            tbScaleType.SetResourceReference(TextBlock.TextProperty, SelectScaleType.ToString());
            // First() throws on an empty list; the blower number shown comes from the first entry
            // only.
            tbBlowerNo.Text = listSuctionModel.First().BlowerNo.ToString();
            // Binds a sorted copy, so screws 3, 1, 2 display as 1, 2, 3 and the caller's list
            // keeps its order.
            icScrews.ItemsSource = listSuctionModel.OrderBy(s => s.ScrewNo).ToList();
        }
    }
}
