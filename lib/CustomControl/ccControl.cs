/*
 * WPF elements that draw the state of hoppers and pumps from data binding. When loaded, each
 * control finds its position among siblings of the same concrete type in its parent Panel. It then
 * binds its dependency properties to the numbered members of the inherited DataContext for that
 * position. The subclasses render from those bound values and draw nothing beyond a transparent
 * area while Index is 0 or less. Releasing the left button raises ccClick with the bound
 * ClientHandle and Index, but only when Index is positive.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace CustomControl
{
    /// <summary>
    /// 点击事件：ClientHandle 为OPC标签句柄，Index 为料斗号/泵号
    /// </summary>
    public delegate void ccClickEventHandler(int ClientHandle, int Index);

    /// <summary>
    /// 料斗/泵控件基类：第N个同类控件（在所在面板中的顺序）显示 DataContext 中第N组的状态，点击时发出 ccClick
    /// </summary>
    public abstract class ccControl : FrameworkElement
    {
        /// <summary>
        /// Registered on the base type, so both subclasses share ClientHandle and Index.
        /// AffectsRender makes any change redraw the control.
        /// </summary>
        public static readonly DependencyProperty ClientHandleProperty = Register("ClientHandle", 0, typeof(ccControl));
        public static readonly DependencyProperty IndexProperty = Register("Index", 0, typeof(ccControl));

        public event ccClickEventHandler ccClick;

        protected ccControl()
        {
            // The hand cursor marks the control as clickable.
            Cursor = Cursors.Hand;
            Loaded += (s, e) =>
            {
                // The position is worked out on Loaded, once the control sits in its parent.
                // Outside a Panel, the control takes group 1.
                Panel panel = Parent as Panel;
                // With a Panel holding a hopper, a pump and a hopper, only the two ccHopper
                // elements are counted, so the second hopper gets number 2 and binds
                // BucketSettingNotify_02. The exact type is compared, so a subclass of ccHopper is
                // counted separately.
                int no = panel == null ? 1 : panel.Children.OfType<UIElement>().Where(c => c.GetType() == GetType()).ToList().IndexOf(this) + 1;
                BindState(no);
            };
        }

        public int ClientHandle
        {
            get { return (int)GetValue(ClientHandleProperty); }
            set { SetValue(ClientHandleProperty, value); }
        }

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        /// <summary>
        /// 绑定第 no 组状态
        /// </summary>
        protected abstract void BindState(int no);

        /// <summary>
        /// typeof(T) comes from the default value, so a property's type always matches its default:
        /// false makes a bool property, "" a string property, and 0 an int property.
        /// </summary>
        protected static DependencyProperty Register<T>(string name, T defaultValue, Type owner)
        {
            return DependencyProperty.Register(name, typeof(T), owner, new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        /// <summary>
        /// The path has no Source, so it resolves against the inherited DataContext. A member that
        /// does not exist leaves the property at its default, which hides the control when that
        /// property is Index.
        /// </summary>
        protected void Bind(DependencyProperty dp, string path)
        {
            SetBinding(dp, new Binding(path));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // An Index of 0 marks an unconfigured control, and clicking it raises nothing.
            if (Index > 0 && ccClick != null) ccClick(ClientHandle, Index);
        }

        protected void DrawText(DrawingContext dc, string text, Point center)
        {
            // Text is drawn at 12 in black in a fixed font; the width and height measured here are
            // used to center it.
            FormattedText ft = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Microsoft YaHei"), 12, Brushes.Black);
            dc.DrawText(ft, new Point(center.X - ft.Width / 2, center.Y - ft.Height / 2));
        }
    }

    /// <summary>
    /// 料斗：绑定 BucketSettingNotify_NN（料斗号、句柄、手自动、吸料中、高低料位、物料号）；未配置（料斗号0）不显示
    /// </summary>
    public class ccHopper : ccControl
    {
        public static readonly DependencyProperty BucketSettingProperty = Register("BucketSetting", false, typeof(ccHopper));
        public static readonly DependencyProperty BucketDrawProperty = Register("BucketDraw", false, typeof(ccHopper));
        public static readonly DependencyProperty HighLevelProperty = Register("HighLevel", false, typeof(ccHopper));
        public static readonly DependencyProperty LowLevelProperty = Register("LowLevel", false, typeof(ccHopper));
        public static readonly DependencyProperty MaterialNoProperty = Register("MaterialNo", "", typeof(ccHopper));

        protected override void BindState(int no)
        {
            // Number 3 gives "BucketSettingNotify_03.", so each path below reads one member of
            // that object.
            string path = "BucketSettingNotify_" + no.ToString("00") + ".";
            // Index is bound to the hopper number, so a hopper number of 0 hides the hopper.
            Bind(IndexProperty, path + "BucketNo");
            Bind(ClientHandleProperty, path + "ClientHandle");
            Bind(BucketSettingProperty, path + "BucketSetting");
            Bind(BucketDrawProperty, path + "BucketDraw");
            Bind(HighLevelProperty, path + "HighLevel");
            Bind(LowLevelProperty, path + "LowLevel");
            Bind(MaterialNoProperty, path + "MaterialNo");
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight;
            // The transparent fill makes the whole area hit-testable, empty corners included, even
            // when nothing else is drawn.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, w, h));
            if (Index <= 0) return;
            // 漏斗：自动为绿色，手动为灰色；吸料中加粗蓝边；高料位红顶，低料位黄底
            StreamGeometry funnel = new StreamGeometry();
            using (StreamGeometryContext g = funnel.Open())
            {
                // The points are fractions of the control's size, so the funnel scales with it.
                // The body is straight down to 55% of the height, then narrows to a spout between
                // 40% and 60% of the width at 90%.
                g.BeginFigure(new Point(w * 0.1, h * 0.1), true, true);
                g.PolyLineTo(new[] { new Point(w * 0.9, h * 0.1), new Point(w * 0.9, h * 0.55), new Point(w * 0.6, h * 0.9), new Point(w * 0.4, h * 0.9), new Point(w * 0.1, h * 0.55) }, true, false);
            }
            // The casts assume the bindings deliver bool values, matching the false defaults.
            bool auto = (bool)GetValue(BucketSettingProperty);
            Pen border = (bool)GetValue(BucketDrawProperty) ? new Pen(Brushes.Blue, 3) : new Pen(Brushes.DimGray, 1);
            dc.DrawGeometry(auto ? Brushes.LightGreen : Brushes.LightGray, border, funnel);
            // A high level draws a red band over the top 6%, and a low level draws a gold band at
            // the bottom of the spout.
            if ((bool)GetValue(HighLevelProperty)) dc.DrawRectangle(Brushes.Red, null, new Rect(w * 0.1, h * 0.1, w * 0.8, h * 0.06));
            if ((bool)GetValue(LowLevelProperty)) dc.DrawRectangle(Brushes.Gold, null, new Rect(w * 0.4, h * 0.84, w * 0.2, h * 0.06));
            DrawText(dc, Index.ToString(), new Point(w / 2, h * 0.3));
            // The ?? gives DrawText non-null text when the bound MaterialNo is null.
            DrawText(dc, (string)GetValue(MaterialNoProperty) ?? "", new Point(w / 2, h * 0.5));
        }
    }

    /// <summary>
    /// 泵：绑定 ClientHandle_N、FillNo_N、BucketSetting_N（开关设置）、SuctionState_N、Pause_N
    /// </summary>
    public class ccPump : ccControl
    {
        public static readonly DependencyProperty BucketSettingProperty = Register("BucketSetting", false, typeof(ccPump));
        public static readonly DependencyProperty SuctionStateProperty = Register("SuctionState", 0, typeof(ccPump));
        public static readonly DependencyProperty PauseProperty = Register("Pause", false, typeof(ccPump));

        protected override void BindState(int no)
        {
            // Pump paths are flat members numbered without padding: number 3 gives FillNo_3, where
            // a hopper would use "03".
            Bind(IndexProperty, "FillNo_" + no);
            Bind(ClientHandleProperty, "ClientHandle_" + no);
            Bind(BucketSettingProperty, "BucketSetting_" + no);
            Bind(SuctionStateProperty, "SuctionState_" + no);
            Bind(PauseProperty, "Pause_" + no);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The radius is 35% of the shorter side, so the circle fits inside the element
            // whatever its proportions.
            double w = ActualWidth, h = ActualHeight, r = Math.Min(w, h) * 0.35;
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, w, h));
            if (Index <= 0) return;
            // 泵：暂停为橙色，开启为绿色，否则灰色；中间显示吸送状态
            Brush fill = (bool)GetValue(PauseProperty) ? Brushes.Orange : (bool)GetValue(BucketSettingProperty) ? Brushes.LightGreen : Brushes.LightGray;
            dc.DrawEllipse(fill, new Pen(Brushes.DimGray, 1), new Point(w / 2, h / 2), r, r);
            // SuctionState is registered as an int, so its number is shown as text at the center.
            DrawText(dc, GetValue(SuctionStateProperty).ToString(), new Point(w / 2, h / 2));
        }
    }
}
