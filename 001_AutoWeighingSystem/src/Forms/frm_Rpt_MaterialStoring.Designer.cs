namespace AutoWeighingSystem.Forms
{
    partial class frm_Rpt_MaterialStoring
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dgvMaterialStoring = new System.Windows.Forms.DataGridView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnExport = new System.Windows.Forms.Button();
            this.MaterialNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MaterialName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BucketNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Weight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Feedin = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMaterialStoring)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvMaterialStoring
            // 
            this.dgvMaterialStoring.AllowUserToAddRows = false;
            this.dgvMaterialStoring.AllowUserToDeleteRows = false;
            this.dgvMaterialStoring.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvMaterialStoring.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvMaterialStoring.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMaterialStoring.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.MaterialNo,
            this.MaterialName,
            this.BucketNo,
            this.Weight,
            this.Feedin});
            this.dgvMaterialStoring.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvMaterialStoring.Location = new System.Drawing.Point(0, 31);
            this.dgvMaterialStoring.Name = "dgvMaterialStoring";
            this.dgvMaterialStoring.ReadOnly = true;
            this.dgvMaterialStoring.RowTemplate.Height = 23;
            this.dgvMaterialStoring.Size = new System.Drawing.Size(1104, 745);
            this.dgvMaterialStoring.TabIndex = 4;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnExport);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1104, 31);
            this.panel1.TabIndex = 5;
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(3, 3);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(75, 23);
            this.btnExport.TabIndex = 5;
            this.btnExport.Text = "Export(&E)";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // MaterialNo
            // 
            this.MaterialNo.DataPropertyName = "MaterialNo";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.MaterialNo.DefaultCellStyle = dataGridViewCellStyle2;
            this.MaterialNo.HeaderText = "MaterialNo";
            this.MaterialNo.MinimumWidth = 200;
            this.MaterialNo.Name = "MaterialNo";
            this.MaterialNo.ReadOnly = true;
            this.MaterialNo.Width = 200;
            // 
            // MaterialName
            // 
            this.MaterialName.DataPropertyName = "MaterialName";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.MaterialName.DefaultCellStyle = dataGridViewCellStyle3;
            this.MaterialName.HeaderText = "MaterialName";
            this.MaterialName.MinimumWidth = 200;
            this.MaterialName.Name = "MaterialName";
            this.MaterialName.ReadOnly = true;
            this.MaterialName.Width = 200;
            // 
            // BucketNo
            // 
            this.BucketNo.DataPropertyName = "BucketNo";
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.BucketNo.DefaultCellStyle = dataGridViewCellStyle4;
            this.BucketNo.HeaderText = "BucketNo";
            this.BucketNo.MinimumWidth = 200;
            this.BucketNo.Name = "BucketNo";
            this.BucketNo.ReadOnly = true;
            this.BucketNo.Width = 200;
            // 
            // Weight
            // 
            this.Weight.DataPropertyName = "Weight";
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.Weight.DefaultCellStyle = dataGridViewCellStyle5;
            this.Weight.HeaderText = "Weight";
            this.Weight.MinimumWidth = 200;
            this.Weight.Name = "Weight";
            this.Weight.ReadOnly = true;
            this.Weight.Width = 200;
            // 
            // Feedin
            // 
            this.Feedin.DataPropertyName = "Feedin";
            this.Feedin.HeaderText = "Feed-in";
            this.Feedin.MinimumWidth = 150;
            this.Feedin.Name = "Feedin";
            this.Feedin.ReadOnly = true;
            this.Feedin.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Feedin.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Feedin.Width = 150;
            // 
            // frm_Rpt_MaterialStoring
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1104, 776);
            this.Controls.Add(this.dgvMaterialStoring);
            this.Controls.Add(this.panel1);
            this.Name = "frm_Rpt_MaterialStoring";
            this.Text = "Storing Material";
            this.Load += new System.EventHandler(this.frm_Rpt_MaterialStoring_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMaterialStoring)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dgvMaterialStoring;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.DataGridViewTextBoxColumn MaterialNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn MaterialName;
        private System.Windows.Forms.DataGridViewTextBoxColumn BucketNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn Weight;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Feedin;
    }
}
