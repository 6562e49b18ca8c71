/*
 * Shows one work-order row as three text blocks framed by outer and inner borders. On load it
 * picks one of two border layouts from TbStyle and then calls BindData. BindData colors the text
 * from TbColor and copies C0Text to C3Text into the blocks. The text properties are plain
 * properties with no change notification, so values set after loading appear only when BindData is
 * called again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AutoWeighingSystem.UserControls.uc;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// ucWoSchedule.xaml 的交互逻辑
    /// </summary>
    public partial class ucWoSchedule : UserControl
    {
        public ucWoSchedule()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read only in UserControl_Loaded, so it must be set before the control loads.
        /// </summary>
        public UserControlStyles TbStyle { get; set; }
        public WoScheduleColor TbColor { get; set; }

        public string C0Text { get; set; }
        public string C1Text { get; set; }
        public string C2Text { get; set; }
        /// <summary>
        /// 配方编码，显示在工单号下一行
        /// </summary>
        public string C3Text { get; set; }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // DownSide gives the outer borders a 2-unit bottom edge and 3-unit rounded bottom
            // corners, so the row closes the table. Any other style makes the outer borders draw
            // only side lines, and the inner borders draw a 2-unit bottom line with square
            // corners.
            if (TbStyle == UserControlStyles.DownSide)
            {
                bd001.BorderThickness = new Thickness(2, 0, 0, 2);
                bd001.CornerRadius = new CornerRadius(0, 0, 0, 3);
                bd011.BorderThickness = new Thickness(0, 0, 0, 0);
                bd011.CornerRadius = new CornerRadius(0, 0, 0, 3);
                bd011.Margin = new Thickness(3, 0, 0, 3);

                bd002.BorderThickness = new Thickness(0, 0, 0, 2);
                bd002.CornerRadius = new CornerRadius(0, 0, 0, 0);
                bd012.BorderThickness = new Thickness(0, 0, 0, 0);
                bd012.CornerRadius = new CornerRadius(0, 0, 0, 0);
                bd012.Margin = new Thickness(1, 0, 0, 3);

                bd003.BorderThickness = new Thickness(0, 0, 2, 2);
                bd003.CornerRadius = new CornerRadius(0, 0, 3, 0);
                bd013.BorderThickness = new Thickness(0, 0, 0, 0);
                bd013.CornerRadius = new CornerRadius(0, 0, 3, 0);
                bd013.Margin = new Thickness(1, 0, 3, 3);
            }
            else
            {
                bd001.BorderThickness = new Thickness(2, 0, 0, 0);
                bd001.CornerRadius = new CornerRadius(0, 0, 0, 0);
                bd011.BorderThickness = new Thickness(0, 0, 0, 2);
                bd011.CornerRadius = new CornerRadius(0, 0, 0, 0);
                bd011.Margin = new Thickness(3, 0, 0, 0);

                bd002.BorderThickness = new Thickness(0, 0, 0, 0);
                bd002.CornerRadius = new CornerRadius(0, 0, 0, 0);
                bd012.BorderThickness = new Thickness(0, 0, 0, 2);
                bd012.CornerRadius = new CornerRadius(0, 0, 0, 0);
                bd012.Margin = new Thickness(1, 0, 0, 0);

                bd003.BorderThickness = new Thickness(0, 0, 2, 0);
                bd003.CornerRadius = new CornerRadius(0, 0, 0, 0);
                bd013.BorderThickness = new Thickness(0, 0, 0, 2);
                bd013.CornerRadius = new CornerRadius(0, 0, 0, 0);
                bd013.Margin = new Thickness(1, 0, 3, 0);
            }
            BindData();
        }

        /// <summary>
        /// Can be called again after changing TbColor or the text properties to refresh the row. A
        /// TbColor other than Finished, Running or Waiting leaves the current foregrounds as they
        /// are.
        /// </summary>
        public void BindData()
        {
            switch (TbColor)
            {
                case WoScheduleColor.Finished:
                    tb01.Foreground = new SolidColorBrush(Colors.White);
                    tb02.Foreground = new SolidColorBrush(Colors.White);
                    tb03.Foreground = new SolidColorBrush(Colors.White);
                    break;

                case WoScheduleColor.Running:
                    tb01.Foreground = new SolidColorBrush(Color.FromRgb(18 , 250 , 177 ));
                    tb02.Foreground = new SolidColorBrush(Color.FromRgb(18 , 250 , 177));
                    tb03.Foreground = new SolidColorBrush(Color.FromRgb(18 , 250 , 177));
                    break;

                case WoScheduleColor.Waiting:
                    tb01.Foreground = new SolidColorBrush(Color.FromRgb(230 , 146 , 4));
                    tb02.Foreground = new SolidColorBrush(Color.FromRgb(230 , 146 , 4));
                    tb03.Foreground = new SolidColorBrush(Color.FromRgb(230 , 146 , 4));
                    break;
            }

            tb01.Text = C0Text;
            // With C1Text W01 and C3Text F9 the middle block shows W01, a newline, then F9. A null
            // or empty C3Text shows C1Text alone.
            tb02.Text = string.IsNullOrEmpty(C3Text) ? C1Text : C1Text + "\n" + C3Text;
            tb03.Text = C2Text;
        }
    }
}
