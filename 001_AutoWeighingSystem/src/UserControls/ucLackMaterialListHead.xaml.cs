/*
 * Header row whose two column titles are plain properties that read and write the two text blocks
 * directly.
 */
using System.Windows.Controls;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 缺料/工序列表表头，两列标题由窗口按当前语言设置
    /// </summary>
    public partial class ucLackMaterialListHead : UserControl
    {
        public ucLackMaterialListHead()
        {
            InitializeComponent();
        }

        public string C0Text { get { return tb01.Text; } set { tb01.Text = value; } }
        public string C1Text { get { return tb02.Text; } set { tb02.Text = value; } }
    }
}
