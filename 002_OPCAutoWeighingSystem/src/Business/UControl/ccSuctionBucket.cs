/*
 * Toggle button for one suction bucket that works out its own bucket number and bindings once it
 * is loaded. On Loaded it takes its 1-based position among the ccSuctionBucket children of its
 * parent panel (1 when the parent is not a Panel), e.g. the third such button binds to
 * BucketValueNotify_03 in the DataContext for its handle, caption and checked state. Because
 * OnToggle is empty, a click never changes IsChecked itself; it only raises ccClick with the bound
 * handle, the bucket number and the ScaleNo inherited from an ancestor.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace OPC.AutoWeighingSystem.Business.UControl
{
    /// <summary>
    /// 风机吸料螺旋设定按钮：第N个同类控件（在所在面板中的顺序）显示 DataContext（SuctionSettingNotify）中第N个螺旋，
    /// 按下状态只随PLC反馈的 BucketSetting 变化，点击时发出 ccClick
    /// </summary>
    public class ccSuctionBucket : ToggleButton
    {
        /// <summary>
        /// 点击事件：标签句柄、螺旋号、秤号
        /// </summary>
        public delegate void OnClickEventArgs(int ClientHanle, int BucketNo, int ScaleNo);

        public event OnClickEventArgs ccClick;

        public static readonly DependencyProperty ClientHandleProperty = DependencyProperty.Register("ClientHandle", typeof(int), typeof(ccSuctionBucket), new UIPropertyMetadata(0));
        public int ClientHandle
        {
            get { return (int)GetValue(ClientHandleProperty); }
            set { SetValue(ClientHandleProperty, value); }
        }

        public static readonly DependencyProperty BucketNoProperty = DependencyProperty.Register("BucketNo", typeof(int), typeof(ccSuctionBucket), new UIPropertyMetadata(0));
        public int BucketNo
        {
            get { return (int)GetValue(BucketNoProperty); }
            set { SetValue(BucketNoProperty, value); }
        }

        /// <summary>
        /// 秤号（1 主秤 M，2 辅秤 A），设在面板上由其中的按钮继承
        /// </summary>
        public static readonly DependencyProperty ScaleNoProperty = DependencyProperty.RegisterAttached("ScaleNo", typeof(int), typeof(ccSuctionBucket),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.Inherits));
        public int ScaleNo
        {
            get { return (int)GetValue(ScaleNoProperty); }
            set { SetValue(ScaleNoProperty, value); }
        }
        public static int GetScaleNo(DependencyObject d) { return (int)d.GetValue(ScaleNoProperty); }
        public static void SetScaleNo(DependencyObject d, int value) { d.SetValue(ScaleNoProperty, value); }

        public ccSuctionBucket()
        {
            Loaded += (s, e) =>
            {
                Panel panel = Parent as Panel;
                // Only ccSuctionBucket siblings are counted, so other controls in the same panel
                // do not shift the numbering.
                BucketNo = panel == null ? 1 : panel.Children.OfType<ccSuctionBucket>().ToList().IndexOf(this) + 1;
                string path = "BucketValueNotify_" + BucketNo.ToString("00") + ".";
                SetBinding(ClientHandleProperty, new Binding(path + "ClientHandle"));
                SetBinding(ContentProperty, new Binding(path + "TitleNo"));
                // OneWay so the checked state follows the source and never writes back.
                SetBinding(IsCheckedProperty, new Binding(path + "BucketSetting") { Mode = BindingMode.OneWay });
            };
        }

        /// <summary>
        /// 不在本地切换，等PLC反馈
        /// </summary>
        protected override void OnToggle()
        {
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (ccClick != null) ccClick(ClientHandle, BucketNo, ScaleNo);
        }
    }
}
