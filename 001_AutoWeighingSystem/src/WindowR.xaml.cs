/*
 * Code-behind for the WindowR window; it only builds the components declared in its XAML and adds
 * no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using AutoWeighingSystem.Business.StationUI;
using Common;
using AutoWeighingSystem.XML;
using AutoWeighingSystem.UserControls;
using AutoScale.BLL.AWS;

namespace AutoWeighingSystem
{
    /// <summary>
    /// WindowR.xaml 的交互逻辑
    /// </summary>
    public partial class WindowR : Window
    {
        public WindowR()
        {
            InitializeComponent();
        }
    }
}
