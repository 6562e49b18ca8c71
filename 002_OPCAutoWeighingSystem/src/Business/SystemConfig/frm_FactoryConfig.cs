/*
 * Shows and edits the factory settings of one machine. The constructor finds the OPC server and
 * the device channel whose line number matches the machine ID, then InitLoad binds the
 * default-parameter table and creates one or two OPC item groups. ShowConfig fills a list of
 * SystemConfig rows per group and starts an asynchronous read on a BackgroundWorker. The
 * read-complete handlers copy boolean values into those lists and rebind the grids on the UI
 * thread. The shared Save menu writes back whichever tab is selected, and each OPC write
 * completion starts a fresh read. FormClosed removes the groups, and the two clear buttons pass
 * the tags of the checked boxes to B_Config.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DeviceService.Device;
using Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using DeviceService.NetWork;
using AutoScale.BLL;
using AWS = AutoScale.BLL.AWS;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    public partial class frm_FactoryConfig : Form
    {
        #region 声明
        /// <summary>
        /// Supplies MachineID for channel lookup and UseAutomaticControl, which decides whether the
        /// second group and its tab exist.
        /// </summary>
        private SystemSetting systemSetting;
        /// <summary>
        /// Taken from OPCSystemSetting; used to check, remove and create the groups and again on
        /// close.
        /// </summary>
        DeviceService.IOPCServer IOPCServer = null;
        /// <summary>
        /// The first channel whose LineNo equals MachineID as a string, or null if none matches; in
        /// that case InitLoad fails on the first use of Name and only logs.
        /// </summary>
        DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>> IDeviceChannel = null;
        DeviceService.IOPCGroup IOPCGroupIOConfigFactory = null;
        /// <summary>
        /// Stays null when UseAutomaticControl is false, because InitLoad never creates it.
        /// </summary>
        DeviceService.IOPCGroup IOPCGroupIOConfigBanburyFactory = null;

        /// <summary>
        /// Rows behind dgvConfig; ClientHandle is the key that read results and saved rows are
        /// matched on.
        /// </summary>
        System.Collections.Generic.List<OPC.AutoWeighingSystem.Business.SystemConfig.SystemConfig> listIOConfigFactory = new System.Collections.Generic.List<OPC.AutoWeighingSystem.Business.SystemConfig.SystemConfig>();
        /// <summary>
        /// Same role as listIOConfigFactory, for the dgvAC grid and the IOConfig_BanburyFactory
        /// group.
        /// </summary>
        System.Collections.Generic.List<OPC.AutoWeighingSystem.Business.SystemConfig.SystemConfig> listIOConfigBanburyFactory = new System.Collections.Generic.List<OPC.AutoWeighingSystem.Business.SystemConfig.SystemConfig>();
       
        /// <summary>
        /// Shared by BindDefaultParameter, which replaces it with a fresh table, and the tabPage3
        /// save branch, which passes it to B_Config.
        /// </summary>
        System.Data.DataTable dtPara = new System.Data.DataTable();
        #endregion

        #region 构造函数
        /// <summary>
        /// Builds only the controls; no channel or server is set and InitLoad does not run, so
        /// FormClosed hits a null server and its exception is logged.
        /// </summary>
        public frm_FactoryConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fields must be assigned before InitLoad runs, because InitLoad reads IOPCServer,
        /// IDeviceChannel and systemSetting.
        /// </summary>
        public frm_FactoryConfig(SystemSetting systemSetting)
        {
            InitializeComponent();

            IOPCServer = OPCSystemSetting.IOPCServer;
            IDeviceChannel = OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.OPCSystemSetting.IDeviceService.ListItems.Where(line => line.LineNo == systemSetting.MachineID.ToString()).FirstOrDefault();
            this.systemSetting = systemSetting;

            // Exceptions in InitLoad are logged, not thrown, so the form still opens with whatever
            // was loaded before the failure.
            InitLoad();
        }

     

        #endregion 

        #region 初始化
        private void InitLoad()
        {
            try {
                #region 加载工艺参数设定
                // BindDefaultParameter catches its own errors, so a database failure shows a
                // message but the OPC setup below still runs.
                BindDefaultParameter();//加载默认机台参数
                #endregion 修改机台参数
                #region 设备参数配置

                // The check and removal use the channel name joined by an underscore to the group
                // name, while CreateGroup gets the channel and the bare name; any group left from
                // an earlier open is removed before a new one is made.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Factory"))
                {
                    // If RemoveGroup returns false, no group is created, the field stays null and
                    // this grid stays empty.
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Factory"))
                    {
                        IOPCGroupIOConfigFactory = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Factory", null);
                        // Handlers are attached before ShowConfig starts the first read, so its
                        // completion is not missed.
                        IOPCGroupIOConfigFactory.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigFactory_AsyncReadComplete);
                        IOPCGroupIOConfigFactory.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigFactory_AsyncWriteComplete);
                        ShowConfig(IDeviceChannel, "IOConfig_Factory");
                    }
                }
                else
                {
                    IOPCGroupIOConfigFactory = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Factory", null);
                    IOPCGroupIOConfigFactory.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigFactory_AsyncReadComplete);
                    IOPCGroupIOConfigFactory.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigFactory_AsyncWriteComplete);
                    ShowConfig(IDeviceChannel, "IOConfig_Factory");
                }

                // Only machines with automatic control get the second group and the tabPage5 grid.
                if (systemSetting.UseAutomaticControl)
                {
                    if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_BanburyFactory"))
                    {
                        if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_BanburyFactory"))
                        {
                            IOPCGroupIOConfigBanburyFactory = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_BanburyFactory", null);
                            IOPCGroupIOConfigBanburyFactory.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigBanburyFactory_AsyncReadComplete);
                            IOPCGroupIOConfigBanburyFactory.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigBanburyFactory_AsyncWriteComplete);
                            ShowConfig(IDeviceChannel, "IOConfig_BanburyFactory");
                        }
                    }
                    else
                    {
                        IOPCGroupIOConfigBanburyFactory = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_BanburyFactory", null);
                        IOPCGroupIOConfigBanburyFactory.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigBanburyFactory_AsyncReadComplete);
                        IOPCGroupIOConfigBanburyFactory.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigBanburyFactory_AsyncWriteComplete);
                        ShowConfig(IDeviceChannel, "IOConfig_BanburyFactory");
                    }
                } else {
                   // Setting Parent to null takes the tab off tabControl1, so the tabPage5 branch
                   // of the Save menu cannot be reached.
                   tabPage5.Parent = null;
                }

                #endregion 设备出厂配置
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorTxt);
            }
        }

        /// <summary>
        /// Reloads the default-parameter table from B_Config. With AutoGenerateColumns off, only
        /// the designer columns bound by DataPropertyName appear. It runs at start and again after
        /// each save.
        /// </summary>
        private void BindDefaultParameter()
        {
            try
            {
                AWS.B_Config configbll = new AWS.B_Config();

                dtPara = configbll.GetDefaultParameter();
                dgvPara.AutoGenerateColumns = false;
                dgvPara.DataSource = dtPara;
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            
        }

        /// <summary>
        /// Reads the group back after a write, so the grid shows what the device now holds, not
        /// what was typed.
        /// </summary>
        void IOPCGroupIOConfigBanburyFactory_AsyncWriteComplete(DeviceService.Device.Item[] ItemValues, object requestHandle)
        {
            GetSystemParameter("IOConfig_BanburyFactory");
        }

        /// <summary>
        /// Accepts a result only when every item has ResultID true and a quality other than "bad"
        /// (any case). If one item fails, the whole batch is dropped and the grid keeps its earlier
        /// values, which are all false after ShowConfig. An empty array passes the check and just
        /// rebinds.
        /// </summary>
        private void IOPCGroupIOConfigBanburyFactory_AsyncReadComplete(DeviceService.Device.Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    foreach (OPC.AutoWeighingSystem.Business.SystemConfig.SystemConfig config in listIOConfigBanburyFactory)
                    {
                        foreach (DeviceService.Device.Item item in ItemValues)
                        {
                            // Match by ClientHandle: a config with handle 2 takes BooleanValue
                            // from the item with handle 2. Configs with no matching item keep
                            // their old value.
                            if (config.ClientHandle == item.ClientHandle)
                            {
                                config.Value = item.BooleanValue;
                                break;
                            }
                        }
                    }

                    // Runs on the OPC callback thread, so SetDgvDataSource has to marshal to the
                    // UI thread.
                    SetDgvDataSource(listIOConfigBanburyFactory, "IOConfig_BanburyFactory");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorTxt);
            }
        }

        void IOPCGroupIOConfigFactory_AsyncWriteComplete(DeviceService.Device.Item[] ItemValues, object requestHandle)
        {
            GetSystemParameter("IOConfig_Factory");
        }

        /// <summary>
        /// Same as the Banbury read handler: an all-good result is copied by ClientHandle into
        /// listIOConfigFactory and rebound to dgvConfig, and a result with any failed item is
        /// dropped.
        /// </summary>
        private void IOPCGroupIOConfigFactory_AsyncReadComplete(DeviceService.Device.Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    foreach (OPC.AutoWeighingSystem.Business.SystemConfig.SystemConfig config in listIOConfigFactory)
                    {
                        foreach (DeviceService.Device.Item item in ItemValues)
                        {
                            if (config.ClientHandle == item.ClientHandle)
                            {
                                config.Value = item.BooleanValue;
                                break;
                            }
                        }
                    }

                    SetDgvDataSource(listIOConfigFactory, "IOConfig_Factory");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorTxt);
            }
        }

        /// <summary>
        /// Signature used by Control.Invoke to run SetDgvDataSource again on the UI thread.
        /// </summary>
        private delegate void dgvDelegate(System.Collections.Generic.List<OPC.AutoWeighingSystem.Business.SystemConfig.SystemConfig> listConfig, string groupName);
        /// <summary>
        /// Called from both the UI thread and the OPC callbacks. When InvokeRequired is true, it
        /// calls itself again through Invoke; in that call InvokeRequired is false, so the binding
        /// happens. A group name it does not know is ignored.
        /// </summary>
        private void SetDgvDataSource(System.Collections.Generic.List<OPC.AutoWeighingSystem.Business.SystemConfig.SystemConfig> listConfig, string groupName)
        {
            try
            {
                switch (groupName)
                {
                    case "IOConfig_Factory":
                        if(dgvConfig.InvokeRequired)
                        {
                            dgvConfig.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                        }
                        else
                        {
                            dgvConfig.AutoGenerateColumns = false;
                            // ToArray gives a new array on each call, so assigning it replaces the
                            // grid's data source and the rows redraw.
                            dgvConfig.DataSource = listConfig.ToArray();
                        }
                        
                        break;
                    case "IOConfig_BanburyFactory":
                        if (dgvAC.InvokeRequired)
                        {
                            dgvAC.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                        }
                        else
                        {
                            dgvAC.AutoGenerateColumns = false;
                            dgvAC.DataSource = listConfig.ToArray();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorTxt);
            }
        }

        /// <summary>
        /// Starts an AsyncRead of the named group on a BackgroundWorker thread. The result does not
        /// come back here but through the group's AsyncReadComplete handler. Unknown names start a
        /// worker that does nothing.
        /// </summary>
        private void GetSystemParameter(string groupName)
        {
            try
            {
                using (System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker())
                {
                    bw.DoWork += new System.ComponentModel.DoWorkEventHandler(delegate(object send, System.ComponentModel.DoWorkEventArgs args)
                    {
                        try
                        {
                            switch (groupName)
                            {
                                case "IOConfig_Factory":
                                    // Reuses the group's current TransactionID as the request
                                    // handle; the completion handlers do not inspect it.
                                    IOPCGroupIOConfigFactory.AsyncRead(null, IOPCGroupIOConfigFactory.DeviceGroup.TransactionID);
                                    break;
                                case "IOConfig_BanburyFactory":
                                    IOPCGroupIOConfigBanburyFactory.AsyncRead(null, IOPCGroupIOConfigBanburyFactory.DeviceGroup.TransactionID);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorTxt);
                        }
                    });

                    bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(delegate(object send, System.ComponentModel.RunWorkerCompletedEventArgs args)
                    {
                        bw.Dispose();
                    });

                    // Returns at once; the read runs on the worker thread, and its errors are
                    // logged inside DoWork.
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorTxt);
            }
        }

        /// <summary>
        /// Finds the named group in the channel. If it is missing, the method returns before any
        /// list is built or any read starts. Otherwise it rebuilds the matching list with every
        /// Value false, binds it, and then reads. The list must be filled first, because the read
        /// handler can only update rows that already exist.
        /// </summary>
        private void ShowConfig(DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>> channel,string groupName)
        {
            try
            {
                DeviceService.Device.Group<DeviceService.Device.Item> groups = channel.ListItems.Where(n=>n.Name==groupName).FirstOrDefault();

                if (groups == null) return;

                switch (groupName)
                {
                    case "IOConfig_Factory":
                        listIOConfigFactory.Clear();

                        foreach (DeviceService.Device.Item item in groups.ListItems)
                        {
                            OPC.AutoWeighingSystem.Business.SystemConfig.SystemConfig config = new OPC.AutoWeighingSystem.Business.SystemConfig.SystemConfig();
                            config.ItemName = item.Name;
                            config.ClientHandle = item.ClientHandle;
                            config.ServerHandle = item.ServerHandle;
                            // The display message is set to the item name, same as ItemName.
                            config.ShowMassage = item.Name;
                            config.DecimalDigit = item.DecimalDigit;
                            // Placeholder until the first good read arrives; a failed read leaves
                            // it false in the grid.
                            config.Value = false;
                            listIOConfigFactory.Add(config);
                        }

                        SetDgvDataSource(listIOConfigFactory, groupName);

                        break;
                    case "IOConfig_BanburyFactory":
                        listIOConfigBanburyFactory.Clear();

                        foreach (DeviceService.Device.Item item in groups.ListItems)
                        {
                            OPC.AutoWeighingSystem.Business.SystemConfig.SystemConfig config = new OPC.AutoWeighingSystem.Business.SystemConfig.SystemConfig();
                            config.ItemName = item.Name;
                            config.ClientHandle = item.ClientHandle;
                            config.ServerHandle = item.ServerHandle;
                            config.ShowMassage = item.Name;
                            config.DecimalDigit = item.DecimalDigit;
                            config.Value = false;
                            listIOConfigBanburyFactory.Add(config);
                        }

                        SetDgvDataSource(listIOConfigBanburyFactory, groupName);
                        break;
                    default:
                        break;
                }

                // Runs after the switch for any group found in the channel.
                GetSystemParameter(groupName);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorTxt);
            }
        }
        #endregion

        #region 事件

        /// <summary>
        /// One context menu serves all three grids, so the selected tab's Name picks what is saved;
        /// tabPage2 has no case and does nothing.
        /// </summary>
        private void tsmiSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Validate and EndEdit commit the cell being edited, so a checkbox clicked just
                // before saving is part of the values read below.
                this.Validate();

                switch (tabControl1.SelectedTab.Name)
                {
                    case "tabPage1":
                        dgvConfig.EndEdit();
                        SaveSystemParameter("IOConfig_Factory");
                        break;
                    case "tabPage5":
                        dgvAC.EndEdit();
                        SaveSystemParameter("IOConfig_BanburyFactory");
                        break;
                    case "tabPage3":
                        AWS.B_Config configbll = new AWS.B_Config();

                        // Writes the table to the database, then to the XML file, then reloads.
                        // The success message shows only if all three steps succeed, and any
                        // exception is logged without a message.
                        configbll.SaveDefaultParameter(dtPara, dgvPara);

                        //修改XML配置文件
                        configbll.SaveDataTableToXml(dtPara, @"XML\MachineParameter.xml");
                        BindDefaultParameter();
                        MessageBox.Show("执行成功");
                        break;
                }
            }
            catch(Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorTxt);
            }
        }

        /// <summary>
        /// Resets the group's values, gives each item the value of the grid row with the same
        /// ClientHandle, and writes the whole group asynchronously; AsyncWriteComplete then reads
        /// it back.
        /// </summary>
        private void SaveSystemParameter(string groupName)
        {
            try
            {
                Dictionary<int, object> dic = new Dictionary<int, object>();

                switch (groupName)
                {
                    case "IOConfig_Factory":
                        dic.Clear();
                        // Clears values left from an earlier save; items with no matching row keep
                        // what the reset leaves.
                        IOPCGroupIOConfigFactory.ResetDeviceGroupValue();

                        foreach (DataGridViewRow row in dgvConfig.Rows)
                        {
                            foreach (DeviceService.Device.Item item in IOPCGroupIOConfigFactory.DeviceGroup.ListItems)
                            {
                                // The hidden ClientHandle cell is cast straight to int; a cell
                                // that does not hold a boxed int throws, and the whole save is
                                // only logged.
                                if ((int)row.Cells["ClientHandle"].Value == item.ClientHandle)
                                {
                                    // A null cell becomes "0"; otherwise the text of the cell is
                                    // parsed as a bool, so true gives "1" and false gives "0".
                                    item.Value = row.Cells["IOValue"].Value == null ? "0" : (bool.Parse(row.Cells["IOValue"].Value.ToString()) ? "1" : "0");
                                    break;
                                }
                            }
                        }


                        // All items in the group are sent, not only the changed ones.
                        IOPCGroupIOConfigFactory.AsyncWrite(IOPCGroupIOConfigFactory.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigFactory.DeviceGroup.TransactionID);
                        break;
                    case "IOConfig_BanburyFactory":
                        dic.Clear();
                        IOPCGroupIOConfigBanburyFactory.ResetDeviceGroupValue();

                        foreach (DataGridViewRow row in dgvAC.Rows)
                        {
                            foreach (DeviceService.Device.Item item in IOPCGroupIOConfigBanburyFactory.DeviceGroup.ListItems)
                            {
                                // Column names here carry the B suffix, because dgvAC's columns
                                // are named IONameB, ClientHandleB and IOValueB.
                                if ((int)row.Cells["ClientHandleB"].Value == item.ClientHandle)
                                {
                                    item.Value = row.Cells["IOValueB"].Value == null ? "0" : (bool.Parse(row.Cells["IOValueB"].Value.ToString()) ? "1" : "0");
                                    break;
                                }
                            }
                        }


                        IOPCGroupIOConfigBanburyFactory.AsyncWrite(IOPCGroupIOConfigBanburyFactory.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigBanburyFactory.DeviceGroup.TransactionID);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorTxt);
            }
        }

        /// <summary>
        /// Removes the groups InitLoad created, checked by the same channel-prefixed names; a group
        /// that was never created is skipped by ExistGroup.
        /// </summary>
        private void frm_FactoryConfig_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Factory"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Factory");
                }

                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_BanburyFactory"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_BanburyFactory");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorTxt);
            }
        }

        /// <summary>
        /// After a Yes/No warning, collects the Tag of each checked CheckBox in groupBox1 and
        /// passes the list to ClearDatabase. Errors go to a message box, not the log.
        /// </summary>
        private void btnClearDatabase_Click(object sender, EventArgs e)
        {
            try
            {
                if (System.Windows.Forms.MessageBox.Show("该操作将清除所有生产、配方及其他配置数据,请慎重考虑.\r\n确定执行此操作?", "清除数据库", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No) return;

                List<string> selectItem = new List<string>();
                foreach (Control c in groupBox1.Controls)
                {
                    // Only the exact CheckBox type counts, so btnClearDatabase and any other
                    // control in the group box are skipped.
                    if (c.GetType() == typeof(CheckBox))
                    {
                        CheckBox cb = (CheckBox)c;
                        if (cb.Checked)
                            selectItem.Add(cb.Tag.ToString());
                    }
                }

                AWS.B_Config configbll = new AWS.B_Config();

                // Called even when no box is checked; the list is then empty.
                configbll.ClearDatabase(selectItem);

                System.Windows.Forms.MessageBox.Show("执行成功!");
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as btnClearDatabase_Click, but over groupBox2 and ClearRemoteDatabase.
        /// cbOther2 has the same "Other" tag as cbOther, yet it goes to the shared database call.
        /// </summary>
        private void btnClearRemoteDatabase_Click(object sender, EventArgs e)
        {
            try
            {
                // The longer warning is shown only when cbOther2 is checked; otherwise a plain
                // confirmation is shown.
                string msg = cbOther2.Checked ? "该操作将清除整厂所有上辅机与原料区配置关系及所有机台的料号,请务必慎重考虑.\r\n确定执行此操作?" : "确定执行此操作?";

                if (System.Windows.Forms.MessageBox.Show(msg, "清除数据库", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No) return;

                List<string> selectItem = new List<string>();
                foreach (Control c in groupBox2.Controls)
                {
                    if (c.GetType() == typeof(CheckBox))
                    {
                        CheckBox cb = (CheckBox)c;
                        if (cb.Checked)
                            selectItem.Add(cb.Tag.ToString());
                    }
                }

                AWS.B_Config configbll = new AWS.B_Config();

                configbll.ClearRemoteDatabase(selectItem);

                System.Windows.Forms.MessageBox.Show("执行成功!");
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        #endregion

    }
}
