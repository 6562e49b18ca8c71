/*
 * A test window that creates an MSRCMachine and runs its mixer reset, a work-order batch update
 * and its two test methods from four buttons.
 */
using AutoWeighingSystem.Business.CustomMachine;
using System.Windows;
using System.Windows.Controls;

namespace AutoWeighingSystem
{
    /// <summary>
    /// Test.xaml 的交互逻辑
    /// </summary>
    public partial class Test : Window
    {
        CustomTemplate ms;

        public Test()
        {
            InitializeComponent();
            ms = new MSRCMachine();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ms.OnMixerReset();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Calls the batch update with an empty work order number, batch 1 and the flag true.
            ms.UpdateWorkOrderBatch("", 1, true);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            ms.test1();
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            ms.test2();
        }
    }
}
