/*
 * Holds two WPF user controls. ucMainScaleValue exposes ArrowToMixer and WeightValue as dependency
 * properties; its constructor binds ArrowToMixer to isDischarge on the data context. The change
 * callback for ArrowToMixer passes the new value to the CLR setter, which stores it in
 * GradeProperty3 and swaps the arrow image. ucMenu_MS shows version text when loaded and handles
 * exit in two ways. With CommType "0", it shuts the application down after confirmation, but only
 * in the BATCH_END or Error state. With CommType "1", it raises MenuExit so the host decides.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// ucMainScaleValue.xaml 的交互逻辑
    /// </summary>
    public partial class ucMainScaleValue : UserControl
    {
        public ucMainScaleValue()
        {
            InitializeComponent();
            // 秤排料时显示投料箭头
            SetBinding(xArrowToMixer, new System.Windows.Data.Binding("isDischarge"));
        }
        #region define Grade property
        //定义等级特效属性
        public static readonly DependencyProperty GradeProperty3 =
           DependencyProperty.RegisterAttached(
           "Grade33", typeof(bool), typeof(ucMainScaleValue),
           new UIPropertyMetadata(false));
        #endregion
        #region register clrproperty with dependencyproperty
        //注册ClrProperty
        public static readonly DependencyProperty xArrowToMixer =
            DependencyProperty.Register(
            "ArrowToMixer",
            typeof(bool),
            typeof(ucMainScaleValue),
            new PropertyMetadata(false, new PropertyChangedCallback((p, args) =>
                {
                    // Runs whenever the dependency property changes, including through the
                    // binding, and forwards the value to the CLR setter so the image changes. The
                    // setter writes GradeProperty3, not xArrowToMixer, so it does not fire this
                    // callback again.
                    ucMainScaleValue elements = (ucMainScaleValue)p;
                    elements.ArrowToMixer = (bool)args.NewValue;
                })));
        //暴露属性
        public bool ArrowToMixer
        {
            get
            {
               

                    return (bool)this.GetValue(GradeProperty3);

            }
            set

            {
                this.SetValue(GradeProperty3, value);
                // If loading the image throws, the exception is swallowed and the arrow keeps its
                // previous image.
                try
                {
                    // true shows ManualButton4.png and false shows ManualButton3.png. Both paths
                    // are resolved relative to this control.
                    if (value == true)
                    {
                        BitmapImage img = new BitmapImage(new Uri("../Images/ManualButton4.png", UriKind.Relative));
                        imgArrowToMixer.Source = img;
                    }
                    else
                    {
                        BitmapImage img = new BitmapImage(new Uri("../Images/ManualButton3.png", UriKind.Relative));
                        imgArrowToMixer.Source = img;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        //注册ClrProperty
        public static readonly DependencyProperty xWeightValue =
            DependencyProperty.Register(
            "WeightValue",
            typeof(string),
            typeof(ucMainScaleValue));
        //暴露属性
        public string WeightValue
        {
            get { return (string)this.GetValue(xWeightValue); }
            set
            {
                this.SetValue(xWeightValue, value);
               
            }
        }
        #endregion
    }
    public partial class ucMenu_MS : UserControl
    {

        public ucMenu_MS()
        {
            InitializeComponent();
        }
        #region MenuEvent
        /// <summary>菜单点击系统退出按钮</summary>
        public event MenuExitEventArgs MenuExit;
        public delegate void MenuExitEventArgs(object obj);

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            System.Reflection.Assembly _assembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyCompanyAttribute _copyright = (System.Reflection.AssemblyCompanyAttribute)System.Attribute.GetCustomAttribute(_assembly, typeof(System.Reflection.AssemblyCompanyAttribute));
            // Builds "Ver. {version}[{yyyyMMdd}] {company}". The date comes from the assembly
            // file's last write time, and the company part is left blank when the attribute says
            // "Microsoft".
            AppVer.Text = string.Format("Ver. {0}[{1}] {2}", _assembly.GetName().Version.ToString(), System.IO.File.GetLastWriteTime(this.GetType().Assembly.Location).ToString("yyyyMMdd"), _copyright.Company == "Microsoft" ? string.Empty : _copyright.Company); 
        }
        #endregion

        /// <summary>
        /// Right-clicking the version text sends a key-down then key-up of the left Windows key,
        /// which acts as a single tap.
        /// </summary>
        private void AppVer_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //ShowTaskBtn
            AutoWeighingSystem.Forms.Classes.Class1.KeyboardSend.KeyDown(System.Windows.Forms.Keys.LWin);
            AutoWeighingSystem.Forms.Classes.Class1.KeyboardSend.KeyUp(System.Windows.Forms.Keys.LWin);
        }

        private void mExit_Click(object sender, RoutedEventArgs e)
        {
            if (Common.Mtd.CommType == "0")
            {
                // Exit is allowed only in the BATCH_END or Error state; any other state shows a
                // warning and returns.
                if (AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.runningState != Business.PropertyUI.RunningState.BATCH_END && AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.runningState != Business.PropertyUI.RunningState.Error)
                {
                    MessageBox.Show(Application.Current.FindResource("W007").ToString());
                    return;
                }
                MessageBoxResult result = MessageBox.Show(Application.Current.FindResource("W008").ToString() + "?", Application.Current.FindResource("W006").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    Application.Current.Shutdown();
                }
            }
            else if (Common.Mtd.CommType == "1")
            {
                // With CommType "1" there is no state check or confirmation here; subscribers of
                // MenuExit handle exit, and with no subscriber nothing happens. Any other CommType
                // value does nothing.
                if (MenuExit != null)
                {
                    MenuExit(null);
                }
            }
        }

    }
  
}
