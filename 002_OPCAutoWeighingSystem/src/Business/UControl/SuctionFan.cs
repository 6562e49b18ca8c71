/*
 * A WPF custom control for a suction device, plus two value converters for it. The control holds a
 * handle, a device number, an integer state code and four status texts as dependency properties.
 * When its template is applied it hooks a left-button press on the template's grid part and raises
 * ccClick with ClientHandle and SuctionFanNo. IntConvertVisibility turns the state code plus a
 * parameter naming one status into a Visibility, and BoolConvertSuctionFan picks one of two images
 * from a bool. Both converters are one-way.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System;
using System.Windows.Media.Imaging;
using System.Timers;
using Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;

namespace OPC.AutoWeighingSystem.Business.UControl
{
    /// <summary>
    /// 吸料设备控件类
    /// </summary>
    [TemplatePart(Name = "PART_GridSetting", Type = typeof(Grid))]
    public class SuctionFan : Control
    {
        /// <summary>
        /// Handlers receive the clicked control's ClientHandle first and its SuctionFanNo second.
        /// </summary>
        public delegate void OnClickEventArgs(int ClientHanle, int SuctionFanNo); //按钮事件委托

        //吸料设备点击事件
        public event OnClickEventArgs ccClick;

        /// <summary>
        /// Using a DependencyProperty as the backing store for ClientHandle.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty ClientHandleProperty = DependencyProperty.Register("ClientHandle", typeof(int), typeof(SuctionFan), new UIPropertyMetadata((int)0));
        /// <summary>
        /// Passed unchanged as the first ccClick argument; defaults to 0.
        /// </summary>
        public int ClientHandle
        {
            get { return (int)GetValue(ClientHandleProperty); }
            set { SetValue(ClientHandleProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for SettingFlag.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty SettingFlagProperty =
            DependencyProperty.Register("SettingFlag", typeof(bool), typeof(SuctionFan), new UIPropertyMetadata(false));
        /// <summary>
        /// Defaults to false; no code here reads it.
        /// </summary>
        public bool SettingFlag
        {
            get { return (bool)GetValue(SettingFlagProperty); }
            set { SetValue(SettingFlagProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for SuctionFanNo.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty SuctionFanNoProperty =
            DependencyProperty.Register("SuctionFanNo", typeof(int), typeof(SuctionFan), new UIPropertyMetadata(0));
        /// <summary>
        /// Passed as the second ccClick argument so one handler can tell several devices apart;
        /// defaults to 0.
        /// </summary>
        public int SuctionFanNo
        {
            get { return (int)GetValue(SuctionFanNoProperty); }
            set { SetValue(SuctionFanNoProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for SuctionState.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty SuctionStateProperty = DependencyProperty.Register("SuctionState", typeof(int), typeof(SuctionFan), new UIPropertyMetadata(0));
        /// <summary>
        /// State code; IntConvertVisibility recognises 0, 10, 20 and 30, and the default 0 makes
        /// its "SuctionStop" result Visible.
        /// </summary>
        public int SuctionState
        {
            get { return (int)GetValue(SuctionStateProperty); }
            set { SetValue(SuctionStateProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for SuctionStop.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty SuctionStopProperty = DependencyProperty.Register("SuctionStop", typeof(string), typeof(SuctionFan), new UIPropertyMetadata("吸料停止"));

        /// <summary>
        /// This and the next three string properties hold status texts with their own defaults;
        /// their names are the same strings IntConvertVisibility accepts as its parameter.
        /// </summary>
        public string SuctionStop
        {
            get { return (string)GetValue(SuctionStopProperty); }
            set { SetValue(SuctionStopProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for SuctionRun.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty SuctionRunProperty = DependencyProperty.Register("SuctionRun", typeof(string), typeof(SuctionFan), new UIPropertyMetadata("吸料启动"));
        public string SuctionRun
        {
            get { return (string)GetValue(SuctionRunProperty); }
            set { SetValue(SuctionRunProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for Suctioning.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty SuctioningProperty = DependencyProperty.Register("Suctioning", typeof(string), typeof(SuctionFan), new UIPropertyMetadata("吸料中"));
        public string Suctioning
        {
            get { return (string)GetValue(SuctioningProperty); }
            set { SetValue(SuctioningProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for ClearMaterial.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty ClearMaterialProperty = DependencyProperty.Register("ClearMaterial", typeof(string), typeof(SuctionFan), new UIPropertyMetadata("管路清料中"));
        public string ClearMaterial
        {
            get { return (string)GetValue(ClearMaterialProperty); }
            set { SetValue(ClearMaterialProperty, value); }
        }

        /// <summary>
        /// Makes WPF look up the default style keyed by the SuctionFan type, so the control's
        /// template comes from the theme resources rather than from Control.
        /// </summary>
        static SuctionFan()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SuctionFan), new FrameworkPropertyMetadata(typeof(SuctionFan)));
        }

        /// <summary>
        /// Stays null until a template supplies the "PART_GridSetting" grid; without it no click is
        /// ever raised.
        /// </summary>
        Grid buttonGrid = null;

        /// <summary>
        /// Runs each time a template is applied; the click hook is attached only here, so the grid
        /// part must exist in the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A failure while looking up or hooking the part is written to the runtime log instead
            // of propagating out of template application.
            try
            {
                buttonGrid = this.GetTemplateChild("PART_GridSetting") as Grid;
                if (buttonGrid != null)
                {
                    // The press is caught on the whole grid, so a press anywhere inside it counts
                    // as a click.
                    buttonGrid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(buttonGrid_MouseLeftButtonDown);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.RunTimeLog);
            }
        }

        /// <summary>
        /// Only raises ccClick; the mouse event is not marked handled, so it keeps routing to other
        /// listeners.
        /// </summary>
        void buttonGrid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // With no subscriber the event is null, and the check avoids a NullReferenceException.
            if (ccClick != null)
            {
                ccClick(this.ClientHandle, this.SuctionFanNo);
            }
        }
    }

    /// <summary>
    /// Maps a bool to one of two images; the true and false images differ only in their relative
    /// file paths.
    /// </summary>
    public class BoolConvertSuctionFan : IValueConverter
    {
        /// <summary>
        /// Both images are static, created once and shared by every instance of the converter.
        /// </summary>
        private static BitmapImage TrueImageSource = new BitmapImage(new Uri("../../SuctionImages/blowerPipe2.png", UriKind.Relative));
        private static BitmapImage FalseImageSource = new BitmapImage(new Uri("../../SuctionImages/blowerPipe.png", UriKind.Relative));
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value is treated like false and gets the false image.
            if (value == null)
                return FalseImageSource;

            // The unboxing cast throws InvalidCastException if the bound value is not a bool.
            bool result = (bool)value;
            if (result)
            {
                return TrueImageSource;
            }
            else
            {
                return FalseImageSource;
            }
        }

        /// <summary>
        /// Returns null for any input; no image is ever turned back into a bool.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }


    /// <summary>
    /// Turns a state code and a status name into Visibility, so that for each known code exactly
    /// one of the four names is Visible.
    /// </summary>
    public class IntConvertVisibility : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Collapsed is the result for any state code or parameter not matched below.
            Visibility visibility = Visibility.Collapsed;

            if (value == null)
                return Visibility.Collapsed;

            //0:是设置   10：停止   20：运行   30：上料中
            int result = (int)value;
            // With no parameter the status name defaults to "SuctionStop"; for example, state 0
            // with no parameter gives Visible.
            string parm = "SuctionStop";
            if (parameter != null)
            {
                // ToString lets the parameter be any object, not only a string literal.
                parm = parameter.ToString();
            }

            // Worked example: state 20 with "Suctioning" gives Visible, while state 20 with
            // "SuctionRun" stays Collapsed.
            switch (result)
            {
                case 0:
                    switch (parm)
                    {
                        case "SuctionStop"://吸料停止
                            visibility = Visibility.Visible;
                            break;
                        case "SuctionRun"://吸料运行
                            visibility = Visibility.Collapsed;
                            break;
                        case "Suctioning"://xx正在吸料
                            visibility = Visibility.Collapsed;
                            break;
                        case "ClearMaterial"://xx正在清料
                            visibility = Visibility.Collapsed;
                            break;
                        default:
                            break;
                    }
                    break;
                case 10:
                    switch (parm)
                    {
                        case "SuctionStop"://吸料停止
                            visibility = Visibility.Collapsed;
                            break;
                        case "SuctionRun"://吸料运行
                            visibility = Visibility.Visible;
                            break;
                        case "Suctioning"://xx正在吸料
                            visibility = Visibility.Collapsed;
                            break;
                        case "ClearMaterial"://xx正在清料
                            visibility = Visibility.Collapsed;
                            break;
                        default:
                            break;
                    }
                    break;
                case 20:
                    switch (parm)
                    {
                        case "SuctionStop"://吸料停止
                            visibility = Visibility.Collapsed;
                            break;
                        case "SuctionRun"://吸料运行
                            visibility = Visibility.Collapsed;
                            break;
                        case "Suctioning"://xx正在吸料
                            visibility = Visibility.Visible;
                            break;
                        case "ClearMaterial"://xx正在清料
                            visibility = Visibility.Collapsed;
                            break;
                        default:
                            break;
                    }
                    break;
                // Code 30 is the only one that makes "ClearMaterial" Visible.
                case 30:
                    switch (parm)
                    {
                        case "SuctionStop"://吸料停止
                            visibility = Visibility.Collapsed;
                            break;
                        case "SuctionRun"://吸料运行
                            visibility = Visibility.Collapsed;
                            break;
                        case "Suctioning"://xx正在吸料
                            visibility = Visibility.Collapsed;
                            break;
                        case "ClearMaterial"://xx正在清料
                            visibility = Visibility.Visible;
                            break;
                        default:
                            break;
                    }
                    break;
                // Any other code, such as 5 or 40, leaves all four names Collapsed.
                default:
                    break;
            }
            return visibility;
        }

        /// <summary>
        /// Returns null for any input; a Visibility is never turned back into a state code.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
