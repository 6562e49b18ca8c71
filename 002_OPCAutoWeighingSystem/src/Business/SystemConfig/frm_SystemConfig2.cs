/*
 * Shows one machine's discharge settings as check boxes and writes changes back to the device
 * through an OPC group. The constructor picks the channel whose LineNo equals the machine ID.
 * InitLoad then loads the language table, recreates the "IOConfig_Discharge" group, builds rows
 * into listIOConfigDischarge and binds them to the grid. GetSystemParameter starts an async read,
 * and the read-complete handler copies each item's boolean into the row with the same ClientHandle
 * and rebinds the grid. Saving copies the check-box states into the group items as "1"/"0" and
 * starts an async write whose completion triggers a fresh read; closing the form removes the
 * group.
 */
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    public partial class frm_SystemConfig2 : Form
    {
        SystemSetting systemSetting;

        /// <summary>
        /// OPC server shared through OPCSystemSetting; used to test for, create and remove this
        /// form's group.
        /// </summary>
        DeviceService.IOPCServer IOPCServer;
        /// <summary>
        /// First channel whose LineNo matches the machine ID; its name prefixes the server-side
        /// group name and its group list feeds ShowConfig.
        /// </summary>
        DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>> IDeviceChannel;

        /// <summary>
        /// Group created by InitLoad; its read and write completion events drive the grid refreshes
        /// after loading.
        /// </summary>
        DeviceService.IOPCGroup IOPCGroupIOConfigDischarge;


        /// <summary>
        /// Grid rows shared by ShowConfig, which rebuilds them, and the read-complete handler,
        /// which fills in their values.
        /// </summary>
        List<SystemConfig> listIOConfigDischarge = new List<SystemConfig>();
        /// <summary>
        /// Replaced by SetLanguage with rows whose ControlName column is looked up to find a
        /// ControlText.
        /// </summary>
        DataTable dtLang = new DataTable();//语言

        /// <summary>
        /// Builds the controls only; no channel, OPC group or rows are loaded.
        /// </summary>
        public frm_SystemConfig2()
        {
            InitializeComponent();
        }

        public frm_SystemConfig2(SystemSetting systemSetting)
        {
            this.systemSetting = systemSetting;
            // Controls must exist before InitLoad, since SetLanguage walks them and ShowConfig
            // binds dgvConfig.
            InitializeComponent();

            IOPCServer = OPCSystemSetting.IOPCServer;
            var query = OPCSystemSetting.IDeviceService.ListItems
                .Where(line => line.LineNo == this.systemSetting.MachineID.ToString());

            IDeviceChannel = query.FirstOrDefault();

            InitLoad();
        }

        private void InitLoad()
        {
            try
            {
                SetLanguage();

                // The check and the removal use the channel name plus "_IOConfig_Discharge", so a
                // group left from an earlier opening is removed before a new one is made; if
                // removal returns false, no group is created and the grid stays empty.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Discharge"))
                {
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Discharge"))
                    {

                        IOPCGroupIOConfigDischarge = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Discharge", null);
                        // Handlers are attached before ShowConfig, because ShowConfig ends by
                        // starting the first async read.
                        IOPCGroupIOConfigDischarge.AsyncReadComplete += IOPCGroupIOConfigDischarge_AsyncReadComplete;
                        IOPCGroupIOConfigDischarge.AsyncWriteComplete += IOPCGroupIOConfigDischarge_AsyncWriteComplete;

                        ShowConfig(IDeviceChannel, "IOConfig_Discharge");
                    }

                }
                else
                {
                    IOPCGroupIOConfigDischarge = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Discharge", null);
                    IOPCGroupIOConfigDischarge.AsyncReadComplete += IOPCGroupIOConfigDischarge_AsyncReadComplete;
                    IOPCGroupIOConfigDischarge.AsyncWriteComplete += IOPCGroupIOConfigDischarge_AsyncWriteComplete;

                    ShowConfig(IDeviceChannel, "IOConfig_Discharge");
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Re-reads the group after a write so the grid shows what the device now holds.
        /// </summary>
        private void IOPCGroupIOConfigDischarge_AsyncWriteComplete(DeviceService.Device.Item[] ItemValues, object requestHandle)
        {
            GetSystemParameter("IOConfig_Discharge");

        }

        private void IOPCGroupIOConfigDischarge_AsyncReadComplete(DeviceService.Device.Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The whole batch is ignored if any item has ResultID false or a quality of "bad"
                // in any letter case, so the grid keeps its previous values; a null array is
                // ignored the same way.
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    // Rows and items are matched by ClientHandle; a row with handle 7 keeps its
                    // old value when the batch only holds handles 3 and 5.
                    foreach (SystemConfig var in listIOConfigDischarge)
                    {
                        foreach (DeviceService.Device.Item item in ItemValues)
                        {
                            if (var.ClientHandle == item.ClientHandle)
                            {
                                var.Value = item.BooleanValue;
                                break;
                            }
                        }
                    }
                    // This handler may run off the UI thread; SetDgvDataSource marshals the
                    // rebinding when needed.
                    SetDgvDataSource(listIOConfigDischarge, "IOConfig_Discharge");
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }





        private void ShowConfig(DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>> channel, string groupName)
        {
            try
            {
                // Looks the group up by its short name inside the channel; if it is missing, the
                // method returns before any read is started.
                DeviceService.Device.Group<DeviceService.Device.Item> Group = channel.ListItems.Where(n => n.Name == groupName).FirstOrDefault();
                if (Group == null) return;

                switch (groupName)
                {
                    case "IOConfig_Discharge":
                        listIOConfigDischarge.Clear();

                        foreach (DeviceService.Device.Item item in Group.ListItems)
                        {
                            SystemConfig systemConfig = new SystemConfig();

                            // The item name is the language-table key; without a match the raw
                            // item name is shown, and ShowMassage gets the same text.
                            DataRow[] rows = dtLang.Select("ControlName='" + item.Name + "'");
                            systemConfig.ItemName = rows.Length > 0 ? rows[0]["ControlText"].ToString() : item.Name;

                            systemConfig.ClientHandle = item.ClientHandle;
                            systemConfig.ServerHandle = item.ServerHandle;

                            systemConfig.ShowMassage = rows.Length > 0 ? rows[0]["ControlText"].ToString() : item.Name;
                            systemConfig.DecimalDigit = item.DecimalDigit;

                            // Every row starts unchecked until the first read completes.
                            systemConfig.Value = false;
                            listIOConfigDischarge.Add(systemConfig);
                        }

                        SetDgvDataSource(listIOConfigDischarge, groupName);
                        break;

                }

                GetSystemParameter(groupName);


            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void SetDgvDataSource(List<SystemConfig> listConfig, string groupName)
        {
            try
            {
                switch (groupName)
                {
                    case "IOConfig_Discharge":
                        // Invoke re-enters this method on the grid's thread through dgvDelegate
                        // with the same arguments.
                        if (dgvConfig.InvokeRequired)
                        {
                            dgvDelegate mmm = new dgvDelegate(SetDgvDataSource);
                            dgvConfig.Invoke(mmm, new object[] { listConfig, groupName });
                        }
                        else
                        {
                            // Only the designer columns appear; they bind to ItemName,
                            // ClientHandle and Value through their DataPropertyName.
                            dgvConfig.AutoGenerateColumns = false;
                            // A new array on each call changes the DataSource reference, so the
                            // grid rebinds and shows the updated values although the list object
                            // is the same.
                            dgvConfig.DataSource = listConfig.ToArray();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void GetSystemParameter(string groupName)
        {
            try
            {
                // The read is issued on a worker thread so the form does not wait on the device;
                // the result arrives later through AsyncReadComplete.
                using (BackgroundWorker BgWork = new BackgroundWorker())
                {
                    BgWork.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            switch (groupName)
                            {
                                case "IOConfig_Discharge":
                                    IOPCGroupIOConfigDischarge.AsyncRead(null, IOPCGroupIOConfigDischarge.DeviceGroup.TransactionID);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex);
                        }
                    };
                    BgWork.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        BgWork.Dispose();
                    };
                    BgWork.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Loads word-bank text keyed by this form's Name and applies it to controls and menu
        /// items; failures here go to a message box instead of the log.
        /// </summary>
        private void SetLanguage()
        {
            try
            {
                AutoScale.BLL.B_WordBank bWordBank = new AutoScale.BLL.B_WordBank();
                dtLang = bWordBank.GetMultiLanguageWords(this.Name);
                if (dtLang != null && dtLang.Rows.Count > 0)
                {
                    ChgLang(this, dtLang);
                    ChgLang2(dtLang);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Walks the control tree depth-first: the control's own Text is replaced when its Name has
        /// a row, then Label and Button children and the column headers of DataGridView children
        /// are translated before recursing into each child.
        /// </summary>
        private void ChgLang(Control ctl, DataTable dt)
        {
            string name = string.Empty;
            name = ctl.Name;
            DataRow[] rows = dt.Select("ControlName='" + name + "'");
            if (rows.Length > 0)
                ctl.Text = rows[0]["ControlText"].ToString();

            foreach (Control c in ctl.Controls)
            {
                if (c.GetType() == typeof(Label))
                {
                    name = ((Label)c).Name;
                    rows = dt.Select("ControlName='" + name + "'");
                    if (rows.Length > 0)
                    {
                        StringBuilder sb = new StringBuilder(rows[0]["ControlText"].ToString());
                        // Stored text holds backslash-r backslash-n as literal characters; for
                        // example, a stored "A\r\nB" becomes two lines, A and B.
                        sb.Replace("\\r\\n", "\r\n");
                        ((Label)c).Text = sb.ToString();
                    }
                }
                else if (c.GetType() == typeof(Button))
                {
                    name = ((Button)c).Name;
                    rows = dt.Select("ControlName='" + name + "'");
                    if (rows.Length > 0)
                    {
                        StringBuilder sb = new StringBuilder(rows[0]["ControlText"].ToString());
                        sb.Replace("\\r\\n", "\r\n");
                        ((Button)c).Text = sb.ToString();
                    }
                }

                else if (c.GetType() == typeof(DataGridView))
                {
                    foreach (DataGridViewColumn column in ((DataGridView)c).Columns)
                    {
                        name = column.Name;
                        rows = dt.Select("ControlName='" + name + "'");
                        if (rows.Length > 0)
                        {
                            StringBuilder sb = new StringBuilder(rows[0]["ControlText"].ToString());
                            sb.Replace("\\r\\n", "\r\n");
                            column.HeaderText = sb.ToString();
                        }
                    }
                }

                ChgLang(c, dt);
            }
        }
        private void ChgLang2(DataTable dt)
        {
            // Reflection over private instance fields is needed because tool strip items are not
            // in the Controls tree that ChgLang walks; here that reaches cms1 and its save item.
            System.Reflection.FieldInfo[] fields = this.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            for (int i = 0, n = fields.Length; i < n; i++)
            {
                string type = fields[i].FieldType.Name;
                switch (type)
                {
                    case "ContextMenuStrip":
                        ContextMenuStrip contextMenuStrip = (ContextMenuStrip)fields[i].GetValue(this);
                        foreach (ToolStripMenuItem menuItem in contextMenuStrip.Items)
                        {
                            DataRow[] rows = dt.Select("ControlName='" + menuItem.Name + "'");
                            if (rows.Length > 0)
                            {
                                StringBuilder sb = new StringBuilder(rows[0]["ControlText"].ToString());
                                sb.Replace("\\r\\n", "\r\n");
                                menuItem.Text = sb.ToString();
                            }
                        }
                        break;
                    case "StatusStrip":
                        StatusStrip statusStrip = (StatusStrip)fields[i].GetValue(this);
                        foreach (object obj in statusStrip.Items)
                        {
                            if (obj.GetType() == typeof(ToolStripStatusLabel))
                            {
                                ToolStripStatusLabel label = (ToolStripStatusLabel)obj;
                                DataRow[] rows = dt.Select("ControlName='" + label.Name + "'");
                                if (rows.Length > 0)
                                    label.Text = rows[0]["ControlText"].ToString();
                            }
                        }
                        break;
                }
            }
        }

        private void tsmiSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Validate and EndEdit commit a check box that is still being edited, otherwise
                // the last click would not be in the cell value that is saved.
                this.Validate();


                switch (tabControl1.SelectedTab.Name)
                {
                    case "tabPage1":
                        dgvConfig.EndEdit();
                        SaveSystemParameter("IOConfig_Discharge");
                        break;

                }

            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }


        private void SaveSystemParameter(string groupName)
        {
            try
            {
                Dictionary<int, object> dic = new Dictionary<int, object>();

                switch (groupName)
                {
                    case "IOConfig_Discharge":
                        dic.Clear();
                        // The later AsyncWrite sends every item in the group, so items with no
                        // matching row go out with whatever value they hold after
                        // ResetDeviceGroupValue.
                        IOPCGroupIOConfigDischarge.ResetDeviceGroupValue();
                        // Each grid row is matched to a group item by the hidden ClientHandle
                        // column.
                        foreach (DataGridViewRow row in dgvConfig.Rows)
                        {
                            foreach (DeviceService.Device.Item item in IOPCGroupIOConfigDischarge.DeviceGroup.ListItems)
                            {
                                if ((int)row.Cells["ClientHandle"].Value == item.ClientHandle)
                                {
                                    // A null cell writes "0"; otherwise the cell's text is parsed
                                    // as a bool, so a checked box gives "True" and writes "1".
                                    item.Value = row.Cells["IOValue"].Value == null ? "0" : bool.Parse(row.Cells["IOValue"].Value.ToString()) ? "1" : "0";
                                    break;
                                }
                            }
                        }
                        //数据写入到PLC
                        IOPCGroupIOConfigDischarge.AsyncWrite(IOPCGroupIOConfigDischarge.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigDischarge.DeviceGroup.TransactionID);

                        break;
                }

            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Same signature as SetDgvDataSource, so Control.Invoke can call it back on the grid's
        /// thread.
        /// </summary>
        delegate void dgvDelegate(List<SystemConfig> listConfig, string groupName);

        private void frm_SystemConfig2_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // Removes the server-side group under the same prefixed name that InitLoad
                // checked, so the next opening starts without it.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Discharge"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Discharge");
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex);
            }

        }
    }
}
