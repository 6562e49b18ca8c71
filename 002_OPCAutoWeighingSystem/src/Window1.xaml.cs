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
        /// Opens the suction-fan settings window for this machine (MachineID as App read it).
        /// </summary>
        private void S_click(object sender, RoutedEventArgs e)
        {
            WindowS sdg = new WindowS(new SystemSetting { MachineID = int.Parse(Mtd.MachineID) });
            sdg.Show();
        }

        /// <summary>
        /// Opens the screw-feeder window for this machine (MachineID as App read it).
        /// </summary>
        private void R_Click(object sender, RoutedEventArgs e)
        {
            WindowR sdg = new WindowR(new SystemSetting { MachineID = int.Parse(Mtd.MachineID) });
            sdg.Show();
           
        }
       
    }
}
