/*
 * One row of the shortage or process list. On Loaded it picks its bindings from the type of its
 * DataContext, then applies the border from TbStyle and the text colour from TbColor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AutoWeighingSystem.UserControls.uc;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 缺料/工序列表的一行
    /// </summary>
    public partial class ucLackMaterialList : UserControl
    {
        public ucLackMaterialList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 工序行（DataContext 为工单工序）显示序号与工序内容；料仓行（DataContext 为料仓库存）
        /// 按本行在表格中的行号显示对应料仓号与库存，第 1 行显示 BucketNo1/MaterialStock1，依此类推。
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Reflection decides the mode: a DataContext whose type has a ProcessMassage property
            // makes a process row, and null or any other type makes a bin row.
            if (DataContext != null && DataContext.GetType().GetProperty("ProcessMassage") != null)
            {
                tb01.SetBinding(TextBlock.TextProperty, "Sort");
                tb02.SetBinding(TextBlock.TextProperty, "ProcessMassage");
            }
            else
            {
                // Grid rows count from 0, so row 0 binds BucketNo1 and MaterialStock1, and row 2
                // binds BucketNo3.
                int row = Grid.GetRow(this) + 1;
                tb01.SetBinding(TextBlock.TextProperty, "BucketNo" + row);
                tb02.SetBinding(TextBlock.TextProperty, "MaterialStock" + row);
            }

            // DownSide 为最后一行，封闭底边
            bd001.BorderThickness = TbStyle == UserControlStyles.DownSide ? new Thickness(2, 0, 2, 2) : new Thickness(2, 0, 2, 1);
            // Only the DownSide row rounds its bottom corners, with radius 3, to match its thicker
            // bottom edge.
            bd001.CornerRadius = TbStyle == UserControlStyles.DownSide ? new CornerRadius(0, 0, 3, 3) : new CornerRadius(0);

            // 颜色与排程行一致：当前工序为生产中颜色
            switch (TbColor)
            {
                // None matches no case, so the row keeps its inherited foreground.
                case WoScheduleColor.Finished:
                    Foreground = new SolidColorBrush(Colors.White);
                    break;
                case WoScheduleColor.Running:
                    Foreground = new SolidColorBrush(Color.FromRgb(18, 250, 177));
                    break;
                case WoScheduleColor.Waiting:
                    Foreground = new SolidColorBrush(Color.FromRgb(230, 146, 4));
                    break;
            }
        }

        /// <summary>
        /// 与 ucWoSchedule 相同，两个样式值在 Loaded 时读取，需在控件加载前设置
        /// </summary>
        public UserControlStyles TbStyle { get; set; }
        public WoScheduleColor TbColor { get; set; }
    }
}
