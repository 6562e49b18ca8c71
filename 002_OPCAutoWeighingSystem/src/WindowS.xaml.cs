/*
 * Hosts a usSuctionSetting built from the given SystemSetting inside GridBody. The parameterless
 * constructor only loads the XAML, leaving both fields null and the body empty.
 */
using System.Windows;
using System.Windows.Controls;

using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.SystemConfig;

namespace OPC.AutoWeighingSystem
{
    /// <summary>
    /// Interaction logic for WindowS.xaml
    /// </summary>
    public partial class WindowS : Window
    {
        SystemSetting systemSetting = null;
        usSuctionSetting usSuctionSetting = null;
        public WindowS()
        {
            InitializeComponent();
        }

        public WindowS(SystemSetting systemSetting)
        {

            InitializeComponent();
            this.systemSetting = systemSetting;
            // Built after InitializeComponent, since GridBody exists only once the XAML has
            // loaded.
            usSuctionSetting  = new usSuctionSetting(this.systemSetting);
            this.GridBody.Children.Add(usSuctionSetting);


        }
    }
}
