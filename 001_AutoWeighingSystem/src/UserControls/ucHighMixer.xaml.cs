using System.Windows.Controls;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 高混机：显示 DataContext（当前生产）正在混合的配方与批次
    /// </summary>
    public partial class ucHighMixer : UserControl
    {
        /// <summary>
        /// Only loads the XAML; values come from DataContext bindings.
        /// </summary>
        public ucHighMixer()
        {
            InitializeComponent();
        }
    }
}
