using System.Windows;
using System.Windows.Controls;

using Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.SystemConfig;

namespace OPC.AutoWeighingSystem
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Opens the suction-fan settings window with its parameterless constructor.
        /// </summary>
        private void S_click(object sender, RoutedEventArgs e)
        {
            WindowS sdg = new WindowS();
            sdg.Show();
        }

        /// <summary>
        /// Opens the screw-feeder window with its parameterless constructor.
        /// </summary>
        private void R_Click(object sender, RoutedEventArgs e)
        {
            WindowR sdg = new WindowR();
            sdg.Show();
           
        }
       
    }
}
