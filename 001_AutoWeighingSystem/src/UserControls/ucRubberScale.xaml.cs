/*
 * The code-behind only loads the XAML; the values shown come from bindings to the DataContext the
 * parent sets.
 */
using System.Windows.Controls;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 胶料秤：显示 DataContext（当前胶料）的秤值、批次与胶料条码
    /// </summary>
    public partial class ucRubberScale : UserControl
    {
        public ucRubberScale()
        {
            InitializeComponent();
        }
    }
}
