using System.Windows.Controls;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 胶料秤投料箭头：DataContext（当前胶料）排料时点亮
    /// </summary>
    public partial class ucGumScaleArrow : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the lighting follows DataContext bindings.
        /// </summary>
        public ucGumScaleArrow()
        {
            InitializeComponent();
        }
    }
}
