/*
 * Hosts a HelixFillRun built from the given SystemSetting inside GridBody. The parameterless
 * constructor only loads the XAML and leaves both fields null, so no content is added.
 */
using System.Windows;
using System.Windows.Controls;

using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.SystemConfig;

namespace OPC.AutoWeighingSystem
{
    /// <summary>
    /// Interaction logic for WindowR.xaml
    /// </summary>
    public partial class WindowR : Window
    {
        SystemSetting systemSetting = null;
        HelixFillRun helixFillRun = null;

        public WindowR()
        {
            InitializeComponent();
        }

        public WindowR(SystemSetting systemSetting)
        {
       
            InitializeComponent();
            this.systemSetting = systemSetting;
            // The control is created after InitializeComponent because GridBody exists only after
            // the XAML loads.
            helixFillRun = new HelixFillRun(systemSetting);
            this.GridBody.Children.Add(helixFillRun);
          

        }
    }
}
