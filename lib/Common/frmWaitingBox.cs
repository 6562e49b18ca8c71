/*
 * Shows a modal "please wait" dialog from its constructor, runs the given method on a thread-pool
 * thread once the dialog appears, and then closes the dialog. ShowDialog blocks the constructor
 * until that close, so the work is finished by the time new returns. An exception from the method
 * is kept and thrown again on the caller's thread.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// 等待框：构造时即模态显示"请稍候"，在后台线程执行传入的方法，执行完关闭；
    /// 调用方在 new 之后直接使用方法的结果，方法中的异常在构造返回时抛给调用方
    /// </summary>
    public class frmWaitingBox : Form
    {
        private Exception error;

        public frmWaitingBox(EventHandler<EventArgs> method)
        {
            Text = "请稍候";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(260, 80);
            Controls.Add(new Label { Text = "正在处理，请稍候...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            // The work starts on Shown rather than in the constructor, because ShowDialog blocks
            // the constructor until the form closes.
            Shown += async (s, e) =>
            {
                try
                {
                    // The method runs off the UI thread, so it must not touch controls directly.
                    // The await resumes on the UI thread, so Close runs there.
                    await Task.Run(() => method(this, EventArgs.Empty));
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                Close();
            };
            ShowDialog();
            // By now the dialog is closed. Throwing from the constructor means the caller never
            // receives an instance.
            if (error != null) throw error;
        }
    }
}
