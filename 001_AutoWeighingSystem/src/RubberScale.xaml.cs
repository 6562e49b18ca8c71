/*
 * Shows a read-only window whose scale value, metering grid, barcode and two signal lights all
 * bind to one shared current-rubber notify object, with the grid bound to the shared material
 * list. Opening the window sets that object's RubberWindowOpen flag and unloading clears it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using AutoWeighingSystem.Business;
using AutoWeighingSystem.Business.Common;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem
{
    /// <summary>
    /// RubberScale.xaml 的交互逻辑
    /// </summary>
    public partial class RubberScale : Window
    {
        public RubberScale()
        {
            InitializeComponent();
           
            // These controls share the same DataContext object, so a change on it appears in each
            // of them at once.
            RubberScaleValue.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
            CurrentMeteringGrid.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
            Barcode.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
            dgRubberlist.DataContext = SystemClass.RealTimeValue.listRubberMaterialNotifys;
            // Set true here and back to false in Window_Unloaded, bracketing the window's loaded
            // lifetime.
            SystemClass.RealTimeValue.currentRubberNotify.RubberWindowOpen = true;
            //2018-08-10 增加信号灯绑定远红秤等
            PSLightScale.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
            PSLightConveyor.DataContext = SystemClass.RealTimeValue.currentRubberNotify;

        }

        /// <summary>
        /// Closes on Escape, the only key whose name starts with "ESC" once upper-cased; any other
        /// key is ignored.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.ToString().ToUpper().StartsWith("ESC"))
                this.Close();
        }

        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Any mouse double-click on the window closes it, as Escape does.
            this.Close();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            SystemClass.RealTimeValue.currentRubberNotify.RubberWindowOpen = false;
        }
    }
}
