namespace AutoWeighingSystem.Forms
{
    partial class frm_Formula
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dgvFormula = new System.Windows.Forms.DataGridView();
            this.FGUID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FormulaCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FormulaName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ReviewState = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.FormulaVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MaterialTotalWeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MachineCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CreateTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UpdateTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ReviewTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cms_Formula = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiImport = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiVerify = new System.Windows.Forms.ToolStripMenuItem();
            this.txtFormulaQuery = new System.Windows.Forms.TextBox();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.dgvFormulaEntry = new System.Windows.Forms.DataGridView();
            this.cms_FormulaEntry = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiAdd2 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDeleteEntry = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSave = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiBlowdown = new System.Windows.Forms.ToolStripMenuItem();
            this.dgvProcessEntry = new System.Windows.Forms.DataGridView();
            this.id2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MFormulaGUID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SN = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StepNo2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ConfigCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ActionID = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.MixingTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MixingTemp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RotateSpeed = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Pressure = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PlatformID = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ClosingConditionID = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.TurningTimes = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RisingTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FallingTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cmsFormulaProcess = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiAddProcess = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDeleteProcess = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSaveProcess = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiUp = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDown = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSwitchFeedType = new System.Windows.Forms.ToolStripMenuItem();
            this.id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MaterialNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PartName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ScaleNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MaterialWeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StepNo = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Speed1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DropDiff = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Tolerance = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Inch = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WeighingSequenceNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UpdateTime2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CreateTime2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvFormula)).BeginInit();
            this.cms_Formula.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvFormulaEntry)).BeginInit();
            this.cms_FormulaEntry.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvProcessEntry)).BeginInit();
            this.cmsFormulaProcess.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.dgvFormula);
            this.splitContainer1.Panel1.Controls.Add(this.txtFormulaQuery);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(1227, 649);
            this.splitContainer1.SplitterDistance = 262;
            this.splitContainer1.TabIndex = 1;
            // 
            // dgvFormula
            // 
            this.dgvFormula.AllowUserToAddRows = false;
            this.dgvFormula.AllowUserToDeleteRows = false;
            this.dgvFormula.AllowUserToResizeRows = false;
            this.dgvFormula.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvFormula.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvFormula.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvFormula.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvFormula.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FGUID,
            this.FormulaCode,
            this.FormulaName,
            this.ReviewState,
            this.FormulaVersion,
            this.MaterialTotalWeight,
            this.MachineCode,
            this.CreateTime,
            this.UpdateTime,
            this.ReviewTime});
            this.dgvFormula.ContextMenuStrip = this.cms_Formula;
            this.dgvFormula.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvFormula.GridColor = System.Drawing.Color.White;
            this.dgvFormula.Location = new System.Drawing.Point(0, 21);
            this.dgvFormula.MultiSelect = false;
            this.dgvFormula.Name = "dgvFormula";
            this.dgvFormula.ReadOnly = true;
            this.dgvFormula.RowHeadersVisible = false;
            this.dgvFormula.RowTemplate.Height = 23;
            this.dgvFormula.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvFormula.Size = new System.Drawing.Size(262, 628);
            this.dgvFormula.TabIndex = 0;
            this.dgvFormula.TabStop = false;
            this.dgvFormula.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvFormula_CellMouseDown);
            this.dgvFormula.SelectionChanged += new System.EventHandler(this.dgvFormula_SelectionChanged);
            // 
            // FGUID
            // 
            this.FGUID.DataPropertyName = "GUID";
            this.FGUID.HeaderText = "GUID";
            this.FGUID.Name = "FGUID";
            this.FGUID.ReadOnly = true;
            this.FGUID.Visible = false;
            this.FGUID.Width = 35;
            // 
            // FormulaCode
            // 
            this.FormulaCode.DataPropertyName = "FormulaCode";
            this.FormulaCode.HeaderText = "配方编号";
            this.FormulaCode.Name = "FormulaCode";
            this.FormulaCode.ReadOnly = true;
            this.FormulaCode.Width = 78;
            // 
            // FormulaName
            // 
            this.FormulaName.DataPropertyName = "FormulaName";
            this.FormulaName.HeaderText = "配方名称";
            this.FormulaName.Name = "FormulaName";
            this.FormulaName.ReadOnly = true;
            this.FormulaName.Width = 78;
            // 
            // ReviewState
            // 
            this.ReviewState.DataPropertyName = "ReviewState";
            this.ReviewState.HeaderText = "审核状态";
            this.ReviewState.Name = "ReviewState";
            this.ReviewState.ReadOnly = true;
            this.ReviewState.Width = 59;
            // 
            // FormulaVersion
            // 
            this.FormulaVersion.DataPropertyName = "FormulaVersion";
            this.FormulaVersion.HeaderText = "配方版本";
            this.FormulaVersion.Name = "FormulaVersion";
            this.FormulaVersion.ReadOnly = true;
            this.FormulaVersion.Visible = false;
            this.FormulaVersion.Width = 78;
            // 
            // MaterialTotalWeight
            // 
            this.MaterialTotalWeight.DataPropertyName = "MaterialTotalWeight";
            this.MaterialTotalWeight.HeaderText = "原料总重";
            this.MaterialTotalWeight.Name = "MaterialTotalWeight";
            this.MaterialTotalWeight.ReadOnly = true;
            this.MaterialTotalWeight.Width = 78;
            // 
            // MachineCode
            // 
            this.MachineCode.DataPropertyName = "MachineCode";
            this.MachineCode.HeaderText = "机器编号";
            this.MachineCode.Name = "MachineCode";
            this.MachineCode.ReadOnly = true;
            this.MachineCode.Visible = false;
            this.MachineCode.Width = 78;
            // 
            // CreateTime
            // 
            this.CreateTime.DataPropertyName = "CreateTime";
            this.CreateTime.HeaderText = "创建时间";
            this.CreateTime.Name = "CreateTime";
            this.CreateTime.ReadOnly = true;
            this.CreateTime.Width = 78;
            // 
            // UpdateTime
            // 
            this.UpdateTime.DataPropertyName = "UpdateTime";
            this.UpdateTime.HeaderText = "修改时间";
            this.UpdateTime.Name = "UpdateTime";
            this.UpdateTime.ReadOnly = true;
            this.UpdateTime.Width = 78;
            // 
            // ReviewTime
            // 
            this.ReviewTime.DataPropertyName = "ReviewTime";
            this.ReviewTime.HeaderText = "审核时间";
            this.ReviewTime.Name = "ReviewTime";
            this.ReviewTime.ReadOnly = true;
            this.ReviewTime.Width = 78;
            // 
            // cms_Formula
            // 
            this.cms_Formula.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiAdd,
            this.tsmiDelete,
            this.tsmiCopy,
            this.tsmiImport,
            this.tsmiVerify});
            this.cms_Formula.Name = "cms_Formula";
            this.cms_Formula.Size = new System.Drawing.Size(118, 114);
            // 
            // tsmiAdd
            // 
            this.tsmiAdd.Name = "tsmiAdd";
            this.tsmiAdd.Size = new System.Drawing.Size(117, 22);
            this.tsmiAdd.Text = "新增(&A)";
            this.tsmiAdd.Click += new System.EventHandler(this.tsmiAdd_Click);
            // 
            // tsmiDelete
            // 
            this.tsmiDelete.Name = "tsmiDelete";
            this.tsmiDelete.Size = new System.Drawing.Size(117, 22);
            this.tsmiDelete.Text = "删除(&D)";
            this.tsmiDelete.Click += new System.EventHandler(this.tsmiDelete_Click);
            // 
            // tsmiCopy
            // 
            this.tsmiCopy.Name = "tsmiCopy";
            this.tsmiCopy.Size = new System.Drawing.Size(117, 22);
            this.tsmiCopy.Text = "复制(&C)";
            this.tsmiCopy.Click += new System.EventHandler(this.tsmiCopy_Click);
            // 
            // tsmiImport
            // 
            this.tsmiImport.Name = "tsmiImport";
            this.tsmiImport.Size = new System.Drawing.Size(117, 22);
            this.tsmiImport.Text = "导入(&I)";
            this.tsmiImport.Click += new System.EventHandler(this.tsmiImport_Click);
            // 
            // tsmiVerify
            // 
            this.tsmiVerify.Name = "tsmiVerify";
            this.tsmiVerify.Size = new System.Drawing.Size(117, 22);
            this.tsmiVerify.Text = "审核(&V)";
            this.tsmiVerify.Click += new System.EventHandler(this.tsmiVerify_Click);
            // 
            // txtFormulaQuery
            // 
            this.txtFormulaQuery.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtFormulaQuery.Location = new System.Drawing.Point(0, 0);
            this.txtFormulaQuery.Name = "txtFormulaQuery";
            this.txtFormulaQuery.Size = new System.Drawing.Size(262, 21);
            this.txtFormulaQuery.TabIndex = 0;
            this.txtFormulaQuery.TextChanged += new System.EventHandler(this.txtFormulaQuery_TextChanged);
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer2.Panel1.Controls.Add(this.dgvFormulaEntry);
            this.splitContainer2.Panel2.Controls.Add(this.dgvProcessEntry);
            this.splitContainer2.Size = new System.Drawing.Size(961, 649);
            this.splitContainer2.SplitterDistance = 324;
            this.splitContainer2.TabIndex = 2;
            // 
            // dgvFormulaEntry
            // 
            this.dgvFormulaEntry.AllowUserToAddRows = false;
            this.dgvFormulaEntry.AllowUserToDeleteRows = false;
            this.dgvFormulaEntry.AllowUserToResizeRows = false;
            this.dgvFormulaEntry.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvFormulaEntry.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dgvFormulaEntry.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvFormulaEntry.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.id,
            this.MaterialNo,
            this.PartName,
            this.ScaleNo,
            this.MaterialWeight,
            this.StepNo,
            this.Speed1,
            this.DropDiff,
            this.Tolerance,
            this.Inch,
            this.WeighingSequenceNo,
            this.UpdateTime2,
            this.CreateTime2});
            this.dgvFormulaEntry.ContextMenuStrip = this.cms_FormulaEntry;
            this.dgvFormulaEntry.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvFormulaEntry.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvFormulaEntry.Location = new System.Drawing.Point(0, 0);
            this.dgvFormulaEntry.MultiSelect = false;
            this.dgvFormulaEntry.Name = "dgvFormulaEntry";
            this.dgvFormulaEntry.RowHeadersVisible = false;
            this.dgvFormulaEntry.RowTemplate.Height = 23;
            this.dgvFormulaEntry.Size = new System.Drawing.Size(961, 324);
            this.dgvFormulaEntry.TabIndex = 1;
            this.dgvFormulaEntry.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvFormulaEntry_CellEndEdit);
            this.dgvFormulaEntry.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvFormulaEntry_CellMouseDown);
            this.dgvFormulaEntry.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvFormulaEntry_DataError);
            // 
            // cms_FormulaEntry
            // 
            this.cms_FormulaEntry.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiAdd2,
            this.tsmiDeleteEntry,
            this.tsmiSave,
            this.tsmiBlowdown});
            this.cms_FormulaEntry.Name = "cms_FormulaEntry";
            this.cms_FormulaEntry.Size = new System.Drawing.Size(153, 114);
            // 
            // tsmiAdd2
            // 
            this.tsmiAdd2.Name = "tsmiAdd2";
            this.tsmiAdd2.Size = new System.Drawing.Size(152, 22);
            this.tsmiAdd2.Text = "新增(&A)";
            this.tsmiAdd2.Click += new System.EventHandler(this.tsmiAdd2_Click);
            // 
            // tsmiDeleteEntry
            // 
            this.tsmiDeleteEntry.Name = "tsmiDeleteEntry";
            this.tsmiDeleteEntry.Size = new System.Drawing.Size(152, 22);
            this.tsmiDeleteEntry.Text = "删除(&D)";
            this.tsmiDeleteEntry.Click += new System.EventHandler(this.tsmiDeleteEntry_Click);
            // 
            // tsmiSave
            // 
            this.tsmiSave.Name = "tsmiSave";
            this.tsmiSave.Size = new System.Drawing.Size(152, 22);
            this.tsmiSave.Text = "存档(&S)";
            this.tsmiSave.Click += new System.EventHandler(this.tsmiSave_Click);
            // 
            // tsmiBlowdown
            // 
            this.tsmiBlowdown.Name = "tsmiBlowdown";
            this.tsmiBlowdown.Size = new System.Drawing.Size(152, 22);
            this.tsmiBlowdown.Text = "排料设置(&B)";
            this.tsmiBlowdown.Click += new System.EventHandler(this.tsmiBlowdown_Click);
            // 
            // dgvProcessEntry
            // 
            this.dgvProcessEntry.AllowDrop = true;
            this.dgvProcessEntry.AllowUserToAddRows = false;
            this.dgvProcessEntry.AllowUserToDeleteRows = false;
            this.dgvProcessEntry.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvProcessEntry.BackgroundColor = System.Drawing.Color.White;
            this.dgvProcessEntry.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvProcessEntry.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.id2,
            this.MFormulaGUID,
            this.SN,
            this.StepNo2,
            this.ConfigCode,
            this.ActionID,
            this.MixingTime,
            this.MixingTemp,
            this.RotateSpeed,
            this.Pressure,
            this.PlatformID,
            this.ClosingConditionID,
            this.TurningTimes,
            this.RisingTime,
            this.FallingTime});
            this.dgvProcessEntry.ContextMenuStrip = this.cmsFormulaProcess;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvProcessEntry.DefaultCellStyle = dataGridViewCellStyle3;
            this.dgvProcessEntry.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvProcessEntry.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvProcessEntry.Location = new System.Drawing.Point(0, 0);
            this.dgvProcessEntry.MultiSelect = false;
            this.dgvProcessEntry.Name = "dgvProcessEntry";
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvProcessEntry.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.dgvProcessEntry.RowTemplate.Height = 23;
            this.dgvProcessEntry.Size = new System.Drawing.Size(961, 321);
            this.dgvProcessEntry.TabIndex = 1;
            this.dgvProcessEntry.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvProcessEntry_CellMouseDown);
            this.dgvProcessEntry.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvProcessEntry_CellMouseMove);
            this.dgvProcessEntry.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgvProcessEntry_CellValidating);
            this.dgvProcessEntry.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvProcessEntry_DataError);
            this.dgvProcessEntry.DragDrop += new System.Windows.Forms.DragEventHandler(this.dgvProcessEntry_DragDrop);
            this.dgvProcessEntry.DragEnter += new System.Windows.Forms.DragEventHandler(this.dgvProcessEntry_DragEnter);
            // 
            // id2
            // 
            this.id2.DataPropertyName = "id";
            this.id2.Frozen = true;
            this.id2.HeaderText = "id";
            this.id2.Name = "id2";
            this.id2.ReadOnly = true;
            this.id2.Visible = false;
            this.id2.Width = 42;
            // 
            // MFormulaGUID
            // 
            this.MFormulaGUID.DataPropertyName = "MFormulaGUID";
            this.MFormulaGUID.Frozen = true;
            this.MFormulaGUID.HeaderText = "MFormulaGUID";
            this.MFormulaGUID.Name = "MFormulaGUID";
            this.MFormulaGUID.ReadOnly = true;
            this.MFormulaGUID.Visible = false;
            this.MFormulaGUID.Width = 102;
            // 
            // SN
            // 
            this.SN.DataPropertyName = "SN";
            this.SN.Frozen = true;
            this.SN.HeaderText = "步序";
            this.SN.Name = "SN";
            this.SN.ReadOnly = true;
            this.SN.Width = 54;
            // 
            // StepNo2
            // 
            this.StepNo2.DataPropertyName = "StepNo";
            this.StepNo2.Frozen = true;
            this.StepNo2.HeaderText = "StepNo";
            this.StepNo2.Name = "StepNo2";
            this.StepNo2.ReadOnly = true;
            this.StepNo2.Visible = false;
            this.StepNo2.Width = 66;
            // 
            // ConfigCode
            // 
            this.ConfigCode.DataPropertyName = "ConfigCode";
            this.ConfigCode.Frozen = true;
            this.ConfigCode.HeaderText = "ConfigCode";
            this.ConfigCode.Name = "ConfigCode";
            this.ConfigCode.ReadOnly = true;
            this.ConfigCode.Visible = false;
            this.ConfigCode.Width = 90;
            // 
            // ActionID
            // 
            this.ActionID.DataPropertyName = "ActionID";
            this.ActionID.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.ActionID.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ActionID.Frozen = true;
            this.ActionID.HeaderText = "动作";
            this.ActionID.Name = "ActionID";
            this.ActionID.ReadOnly = true;
            this.ActionID.Width = 35;
            // 
            // MixingTime
            // 
            this.MixingTime.DataPropertyName = "MixingTime";
            this.MixingTime.HeaderText = "混炼时间";
            this.MixingTime.Name = "MixingTime";
            this.MixingTime.Width = 78;
            // 
            // MixingTemp
            // 
            this.MixingTemp.DataPropertyName = "MixingTemp";
            this.MixingTemp.HeaderText = "混炼温度";
            this.MixingTemp.Name = "MixingTemp";
            this.MixingTemp.Width = 78;
            // 
            // RotateSpeed
            // 
            this.RotateSpeed.DataPropertyName = "RotateSpeed";
            this.RotateSpeed.HeaderText = "主机转速";
            this.RotateSpeed.Name = "RotateSpeed";
            this.RotateSpeed.Width = 78;
            // 
            // Pressure
            // 
            this.Pressure.DataPropertyName = "Pressure";
            this.Pressure.HeaderText = "上顶栓压力";
            this.Pressure.Name = "Pressure";
            this.Pressure.Width = 90;
            // 
            // PlatformID
            // 
            this.PlatformID.DataPropertyName = "PlatformID";
            this.PlatformID.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.PlatformID.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.PlatformID.HeaderText = "磅秤";
            this.PlatformID.Name = "PlatformID";
            this.PlatformID.ReadOnly = true;
            this.PlatformID.Width = 35;
            // 
            // ClosingConditionID
            // 
            this.ClosingConditionID.DataPropertyName = "ClosingConditionID";
            this.ClosingConditionID.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ClosingConditionID.HeaderText = "完成条件";
            this.ClosingConditionID.Name = "ClosingConditionID";
            this.ClosingConditionID.Width = 59;
            // 
            // TurningTimes
            // 
            this.TurningTimes.DataPropertyName = "TurningTimes";
            this.TurningTimes.HeaderText = "翻转次数";
            this.TurningTimes.Name = "TurningTimes";
            this.TurningTimes.Width = 78;
            // 
            // RisingTime
            // 
            this.RisingTime.DataPropertyName = "RisingTime";
            this.RisingTime.HeaderText = "上升时间";
            this.RisingTime.Name = "RisingTime";
            this.RisingTime.Width = 78;
            // 
            // FallingTime
            // 
            this.FallingTime.DataPropertyName = "FallingTime";
            this.FallingTime.HeaderText = "下降时间";
            this.FallingTime.Name = "FallingTime";
            this.FallingTime.Width = 78;
            // 
            // cmsFormulaProcess
            // 
            this.cmsFormulaProcess.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiAddProcess,
            this.tsmiDeleteProcess,
            this.tsmiSaveProcess,
            this.tsmiUp,
            this.tsmiDown,
            this.tsmiSwitchFeedType});
            this.cmsFormulaProcess.Name = "cmsFormulaProcess";
            this.cmsFormulaProcess.Size = new System.Drawing.Size(149, 136);
            // 
            // tsmiAddProcess
            // 
            this.tsmiAddProcess.Name = "tsmiAddProcess";
            this.tsmiAddProcess.Size = new System.Drawing.Size(148, 22);
            this.tsmiAddProcess.Text = "新增(&A)";
            this.tsmiAddProcess.Click += new System.EventHandler(this.tsmiAddProcess_Click);
            // 
            // tsmiDeleteProcess
            // 
            this.tsmiDeleteProcess.Name = "tsmiDeleteProcess";
            this.tsmiDeleteProcess.Size = new System.Drawing.Size(148, 22);
            this.tsmiDeleteProcess.Text = "删除(&D)";
            this.tsmiDeleteProcess.Click += new System.EventHandler(this.tsmiDeleteProcess_Click);
            // 
            // tsmiSaveProcess
            // 
            this.tsmiSaveProcess.Name = "tsmiSaveProcess";
            this.tsmiSaveProcess.Size = new System.Drawing.Size(148, 22);
            this.tsmiSaveProcess.Text = "存档(&S)";
            this.tsmiSaveProcess.Click += new System.EventHandler(this.tsmiSaveProcess_Click);
            // 
            // tsmiUp
            // 
            this.tsmiUp.Name = "tsmiUp";
            this.tsmiUp.Size = new System.Drawing.Size(148, 22);
            this.tsmiUp.Text = "上移";
            this.tsmiUp.Click += new System.EventHandler(this.tsmiUp_Click);
            // 
            // tsmiDown
            // 
            this.tsmiDown.Name = "tsmiDown";
            this.tsmiDown.Size = new System.Drawing.Size(148, 22);
            this.tsmiDown.Text = "下移";
            this.tsmiDown.Click += new System.EventHandler(this.tsmiDown_Click);
            // 
            // tsmiSwitchFeedType
            // 
            this.tsmiSwitchFeedType.Name = "tsmiSwitchFeedType";
            this.tsmiSwitchFeedType.Size = new System.Drawing.Size(148, 22);
            this.tsmiSwitchFeedType.Text = "入料浮动切换";
            this.tsmiSwitchFeedType.Click += new System.EventHandler(this.tsmiSwitchFeedType_Click);
            // 
            // id
            // 
            this.id.DataPropertyName = "id";
            this.id.HeaderText = "id";
            this.id.Name = "id";
            this.id.ReadOnly = true;
            this.id.Visible = false;
            // 
            // MaterialNo
            // 
            this.MaterialNo.DataPropertyName = "MaterialNo";
            this.MaterialNo.HeaderText = "物料编号";
            this.MaterialNo.Name = "MaterialNo";
            this.MaterialNo.ReadOnly = true;
            this.MaterialNo.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.MaterialNo.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.MaterialNo.Width = 74;
            // 
            // PartName
            // 
            this.PartName.DataPropertyName = "PartName";
            this.PartName.HeaderText = "物料名称";
            this.PartName.Name = "PartName";
            this.PartName.ReadOnly = true;
            // 
            // ScaleNo
            // 
            this.ScaleNo.DataPropertyName = "ScaleNo";
            this.ScaleNo.HeaderText = "磅秤序号";
            this.ScaleNo.Name = "ScaleNo";
            this.ScaleNo.ReadOnly = true;
            this.ScaleNo.Width = 85;
            // 
            // MaterialWeight
            // 
            this.MaterialWeight.DataPropertyName = "MaterialWeight";
            dataGridViewCellStyle5.Format = "0.00";
            this.MaterialWeight.DefaultCellStyle = dataGridViewCellStyle5;
            this.MaterialWeight.HeaderText = "重量";
            this.MaterialWeight.Name = "MaterialWeight";
            this.MaterialWeight.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.MaterialWeight.Width = 74;
            // 
            // StepNo
            // 
            this.StepNo.DataPropertyName = "StepNo";
            this.StepNo.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.StepNo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.StepNo.HeaderText = "排料段序";
            this.StepNo.Name = "StepNo";
            this.StepNo.ReadOnly = true;
            this.StepNo.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.StepNo.Width = 74;
            // 
            // Speed1
            // 
            this.Speed1.DataPropertyName = "Speed1";
            dataGridViewCellStyle6.Format = "0.00";
            this.Speed1.DefaultCellStyle = dataGridViewCellStyle6;
            this.Speed1.HeaderText = "一段速";
            this.Speed1.Name = "Speed1";
            this.Speed1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Speed1.Width = 75;
            // 
            // DropDiff
            // 
            this.DropDiff.DataPropertyName = "DropDiff";
            dataGridViewCellStyle7.Format = "0.00";
            this.DropDiff.DefaultCellStyle = dataGridViewCellStyle7;
            this.DropDiff.HeaderText = "落差";
            this.DropDiff.Name = "DropDiff";
            this.DropDiff.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.DropDiff.Width = 75;
            // 
            // Tolerance
            // 
            this.Tolerance.DataPropertyName = "Tolerance";
            dataGridViewCellStyle8.Format = "0.00";
            this.Tolerance.DefaultCellStyle = dataGridViewCellStyle8;
            this.Tolerance.HeaderText = "超差";
            this.Tolerance.Name = "Tolerance";
            this.Tolerance.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Tolerance.Width = 74;
            // 
            // Inch
            // 
            this.Inch.DataPropertyName = "Inch";
            this.Inch.HeaderText = "寸动";
            this.Inch.Name = "Inch";
            this.Inch.Width = 75;
            // 
            // WeighingSequenceNo
            // 
            this.WeighingSequenceNo.DataPropertyName = "WeighingSequenceNo";
            this.WeighingSequenceNo.HeaderText = "称量顺序";
            this.WeighingSequenceNo.Name = "WeighingSequenceNo";
            this.WeighingSequenceNo.Width = 80;
            // 
            // UpdateTime2
            // 
            this.UpdateTime2.DataPropertyName = "UpdateTime";
            this.UpdateTime2.HeaderText = "修改时间";
            this.UpdateTime2.Name = "UpdateTime2";
            this.UpdateTime2.ReadOnly = true;
            this.UpdateTime2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.UpdateTime2.Width = 75;
            // 
            // CreateTime2
            // 
            this.CreateTime2.DataPropertyName = "CreateTime";
            this.CreateTime2.HeaderText = "创建时间";
            this.CreateTime2.Name = "CreateTime2";
            this.CreateTime2.ReadOnly = true;
            this.CreateTime2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.CreateTime2.Width = 74;
            // 
            // frm_Formula
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1227, 649);
            this.Controls.Add(this.splitContainer1);
            this.Name = "frm_Formula";
            this.Text = "配方及参数";
            this.Load += new System.EventHandler(this.frm_Formula_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvFormula)).EndInit();
            this.cms_Formula.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvFormulaEntry)).EndInit();
            this.cms_FormulaEntry.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvProcessEntry)).EndInit();
            this.cmsFormulaProcess.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DataGridView dgvFormula;
        private System.Windows.Forms.DataGridView dgvFormulaEntry;
        private System.Windows.Forms.ContextMenuStrip cms_FormulaEntry;
        private System.Windows.Forms.ToolStripMenuItem tsmiAdd2;
        private System.Windows.Forms.ToolStripMenuItem tsmiDeleteEntry;
        private System.Windows.Forms.ToolStripMenuItem tsmiSave;
        private System.Windows.Forms.ContextMenuStrip cms_Formula;
        private System.Windows.Forms.ToolStripMenuItem tsmiAdd;
        private System.Windows.Forms.ToolStripMenuItem tsmiDelete;
        private System.Windows.Forms.ToolStripMenuItem tsmiCopy;
        private System.Windows.Forms.ToolStripMenuItem tsmiBlowdown;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.DataGridView dgvProcessEntry;
        private System.Windows.Forms.ContextMenuStrip cmsFormulaProcess;
        private System.Windows.Forms.ToolStripMenuItem tsmiAddProcess;
        private System.Windows.Forms.ToolStripMenuItem tsmiDeleteProcess;
        private System.Windows.Forms.ToolStripMenuItem tsmiSaveProcess;
        private System.Windows.Forms.ToolStripMenuItem tsmiUp;
        private System.Windows.Forms.ToolStripMenuItem tsmiDown;
        private System.Windows.Forms.ToolStripMenuItem tsmiImport;
        private System.Windows.Forms.ToolStripMenuItem tsmiVerify;
        private System.Windows.Forms.TextBox txtFormulaQuery;
        private System.Windows.Forms.ToolStripMenuItem tsmiSwitchFeedType;
        private System.Windows.Forms.DataGridViewTextBoxColumn FGUID;
        private System.Windows.Forms.DataGridViewTextBoxColumn FormulaCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn FormulaName;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ReviewState;
        private System.Windows.Forms.DataGridViewTextBoxColumn FormulaVersion;
        private System.Windows.Forms.DataGridViewTextBoxColumn MaterialTotalWeight;
        private System.Windows.Forms.DataGridViewTextBoxColumn MachineCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn CreateTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn UpdateTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn ReviewTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn id2;
        private System.Windows.Forms.DataGridViewTextBoxColumn MFormulaGUID;
        private System.Windows.Forms.DataGridViewTextBoxColumn SN;
        private System.Windows.Forms.DataGridViewTextBoxColumn StepNo2;
        private System.Windows.Forms.DataGridViewTextBoxColumn ConfigCode;
        private System.Windows.Forms.DataGridViewComboBoxColumn ActionID;
        private System.Windows.Forms.DataGridViewTextBoxColumn MixingTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn MixingTemp;
        private System.Windows.Forms.DataGridViewTextBoxColumn RotateSpeed;
        private System.Windows.Forms.DataGridViewTextBoxColumn Pressure;
        private System.Windows.Forms.DataGridViewComboBoxColumn PlatformID;
        private System.Windows.Forms.DataGridViewComboBoxColumn ClosingConditionID;
        private System.Windows.Forms.DataGridViewTextBoxColumn TurningTimes;
        private System.Windows.Forms.DataGridViewTextBoxColumn RisingTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn FallingTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn id;
        private System.Windows.Forms.DataGridViewTextBoxColumn MaterialNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn PartName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ScaleNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn MaterialWeight;
        private System.Windows.Forms.DataGridViewComboBoxColumn StepNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn Speed1;
        private System.Windows.Forms.DataGridViewTextBoxColumn DropDiff;
        private System.Windows.Forms.DataGridViewTextBoxColumn Tolerance;
        private System.Windows.Forms.DataGridViewTextBoxColumn Inch;
        private System.Windows.Forms.DataGridViewTextBoxColumn WeighingSequenceNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn UpdateTime2;
        private System.Windows.Forms.DataGridViewTextBoxColumn CreateTime2;
    }
}
