/*
 * Base dialog for formula maintenance. Subclass constructors call AddField to build a two-column
 * grid of labels and inputs, and they override Save. OK calls Save and closes with an OK result
 * only when Save returns true, while Cancel closes through its own DialogResult. Texts are
 * replaced from the word bank on Load, after the subclasses have added their fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AutoWeighingSystem.Forms.frmTemplates;

namespace AutoWeighingSystem.Forms.Frm
{
    /// <summary>
    /// 配方维护对话框的共同布局：一列标签与输入控件，确定、取消按钮。确定时执行 Save，返回 true 才关闭
    /// </summary>
    public class frm_FormulaDialog : FrmTemp2
    {
        protected AutoScale.BLL.AWS.B_Formula bfa = new AutoScale.BLL.AWS.B_Formula();
        /// <summary>
        /// Two columns, so each AddField call fills exactly one row: the label goes in the first
        /// cell and the input in the second.
        /// </summary>
        private readonly TableLayoutPanel tlpFields = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
        protected readonly Button btnOK = new Button { Name = "btnOK", Text = "确定(&O)" };
        protected readonly Button btnCancel = new Button { Name = "btnCancel", Text = "取消(&C)", DialogResult = DialogResult.Cancel };

        public frm_FormulaDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 200);
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            panel.Controls.Add(btnCancel);
            panel.Controls.Add(btnOK);
            Controls.Add(tlpFields);
            Controls.Add(panel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            btnOK.Click += btnOK_Click;
            // This runs on Load rather than in the constructor, so the fields and names that
            // subclass constructors add are translated too.
            Load += (s, e) => SetLanguage();
        }

        /// <summary>
        /// 加入一行：标签与输入控件
        /// </summary>
        protected T AddField<T>(string name, string text, T control) where T : Control
        {
            control.Name = name;
            control.Dock = DockStyle.Fill;
            // The label is named lbl plus the field name, which lets the word bank translate it
            // under that key.
            tlpFields.Controls.Add(new Label { Name = "lbl" + name, Text = text, AutoSize = true, Anchor = AnchorStyles.Left });
            tlpFields.Controls.Add(control);
            return control;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // An exception from Save is shown in a message box, and the dialog stays open.
                if (Save())
                    DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected virtual bool Save()
        {
            return true;
        }

        /// <summary>
        /// 提示输入不正确，不关闭
        /// </summary>
        protected bool Refuse(string message)
        {
            MessageBox.Show(message);
            return false;
        }
    }
}
