/*
 * The code-behind only loads the XAML; the light states come from bindings to whatever DataContext
 * the parent sets.
 */
using System.Windows.Controls;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 胶料秤光电信号灯：DataContext（当前胶料）的秤上光电与输送光电
    /// </summary>
    public partial class ucPS_Light : UserControl
    {
        public ucPS_Light()
        {
            InitializeComponent();
        }
    }
}
