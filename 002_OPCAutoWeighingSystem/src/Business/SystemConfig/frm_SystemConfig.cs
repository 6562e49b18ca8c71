/*
 * Shows and edits device parameter values for up to five OPC groups of one line's device channel,
 * each in its own tab and grid. The constructor picks the channel and the scale types. InitLoad
 * loads translations, recreates each needed group, wires its read and write completion handlers,
 * and calls ShowConfig, which builds the group's SystemConfig list and starts an asynchronous
 * read. Read completions scale raw values by 10^DecimalDigit into the list and rebind the grid on
 * the UI thread. Saving reverses the scaling for the selected tab and writes the whole group, and
 * the write completion triggers a fresh read. Closing the form removes the groups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using Common;
using System.Data;
using AutoScale.BLL;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Text;
using DeviceService.Device;
using System.Linq;
using DeviceService;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// Each grid row is a SystemConfig whose ClientHandle ties it to one OPC item of the matching
    /// group. The save and validation code read the hidden ClientHandle column and the editable
    /// value column by their designer names, so those names act as keys shared between the designer
    /// code and the logic.
    /// </summary>
    public class frm_SystemConfig : Form
    {
        /// <summary>
        /// 系统总设置
        /// </summary>
        private SystemSetting systemSetting;

        /// <summary>
        /// OPC服务器
        /// </summary>
        private IOPCServer IOPCServer;

        /// <summary>
        /// 设备通道
        /// </summary>
        private Channel<Group<Item>> IDeviceChannel;

        /// <summary>
        /// 主磅控制点信息组
        /// </summary>
        private IOPCGroup IOPCGroupIOConfigMain;

        /// <summary>
        /// 辅助磅控制点信息组
        /// </summary>
        private IOPCGroup IOPCGroupIOConfigAssistant;

        /// <summary>
        /// 液磅控制点信息组
        /// </summary>
        private IOPCGroup IOPCGroupIOConfigLiquid;

        /// <summary>
        /// 胶料秤控制点信息组
        /// </summary>
        private IOPCGroup IOPCGroupIOConfigRubber;

        /// <summary>
        /// 炼胶机控制点信息组
        /// </summary>
        private IOPCGroup IOPCGroupIOConfigBanbury;

        /// <summary>
        /// 主磅功能点
        /// </summary>
        private List<SystemConfig> listIOConfigMain = new List<SystemConfig>();

        /// <summary>
        /// 副磅功能点
        /// </summary>
        private List<SystemConfig> listIOConfigAssistant = new List<SystemConfig>();

        /// <summary>
        /// 液磅功能点
        /// </summary>
        private List<SystemConfig> listIOConfigLiquid = new List<SystemConfig>();

        /// <summary>
        /// 胶料秤功能点
        /// </summary>
        private List<SystemConfig> listIOConfigRubber = new List<SystemConfig>();

        /// <summary>
        /// 炼胶机功能点
        /// </summary>
        private List<SystemConfig> listIOConfigBanbury = new List<SystemConfig>();

        /// <summary>
        /// 词库
        /// </summary>
        private DataTable dtLang = new DataTable();

        /// <summary>
        /// 主副磅类型
        /// </summary>
        string MasterScaleType = string.Empty; string AssistantScaleType = string.Empty;

        /// <summary>
        /// Builds the controls only. InitLoad is not run, so no channel, server or group is set up
        /// and every grid stays empty.
        /// </summary>
        public frm_SystemConfig()
        {            
            InitializeComponent();
        }

        /// <summary>
        /// Working constructor: it resolves the server and channel, stores the settings and derives
        /// both scale types before InitLoad runs, because InitLoad and ShowConfig read all of them.
        /// </summary>
        public frm_SystemConfig(OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemSetting systemSetting)
        {
            // Controls must exist first, since InitLoad detaches tab pages and binds grids.
            InitializeComponent();

            // The server and the device channel both come from OPCSystemSetting rather than from
            // parameters. The channel is the first one whose LineNo equals MachineID as text, so
            // MachineID 3 matches LineNo "3". FirstOrDefault leaves IDeviceChannel null when no
            // channel matches.
            IOPCServer = OPCSystemSetting.IOPCServer;

            //获取设备信息
            IDeviceChannel = OPCSystemSetting.IDeviceService.ListItems.Where(line => line.LineNo == systemSetting.MachineID.ToString()).FirstOrDefault();

            // Kept for InitLoad and ShowConfig, which read ScaleType, MachineType, BlankingWay and
            // the rubber and automatic-control flags from it.
            this.systemSetting = systemSetting;

            //主磅的秤类型
            MasterScaleType = (systemSetting.ScaleType.Length > 0) ? systemSetting.ScaleType[0].ToString() : string.Empty;

            //副磅的秤类型
            AssistantScaleType = (systemSetting.ScaleType.Length > 1) ? systemSetting.ScaleType[1].ToString() : string.Empty;

            // Runs last because ShowConfig filters the main and assistant items by MasterScaleType
            // and AssistantScaleType. Element 0 of ScaleType is the main type and element 1 the
            // assistant's, so with a one-element ScaleType AssistantScaleType stays empty.
            InitLoad();
        }

        /// <summary>
        /// 加载时设置表格内容
        /// </summary>
        private void InitLoad()
        {
            // An exception from any step, such as a null channel or a failing server call, is
            // logged by the catch below. It ends the setup at that point, so groups and tab
            // changes after it do not happen.
            try
            {
                // Must run first. It fills dtLang, which ShowConfig uses for row labels, and it
                // translates the tab pages while all five are still attached to the tab control.
                SetLanguage();

                // The existence check and RemoveGroup use the channel-prefixed name, for example
                // channel name plus "_IOConfig_Main", while CreateGroup below is given only the
                // bare name "IOConfig_Main".
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Main"))
                {
                    // The group is re-created only when removal reports success. If it reports
                    // false, the field stays null, no handlers are wired and the main grid is not
                    // filled.
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Main"))
                    {
                        // The returned group's DeviceGroup later supplies the item list and the
                        // TransactionID used for every read and write of this tab.
                        IOPCGroupIOConfigMain = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Main");
                        // The read completion fills the grid. The write completion starts a new
                        // read, so after a save the grid shows what the device holds rather than
                        // what was typed.
                        IOPCGroupIOConfigMain.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigMain_AsyncReadComplete);
                        IOPCGroupIOConfigMain.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigMain_AsyncWriteComplete);

                        // Builds the row list for this group, binds it, and starts the first read.
                        ShowConfig(IDeviceChannel, "IOConfig_Main");
                    }
                }
                else
                {
                    // No earlier group exists, so the group is created directly with the same
                    // wiring as in the removal branch.
                    IOPCGroupIOConfigMain = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Main");
                    IOPCGroupIOConfigMain.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigMain_AsyncReadComplete);
                    IOPCGroupIOConfigMain.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigMain_AsyncWriteComplete);

                    ShowConfig(IDeviceChannel, "IOConfig_Main");
                }

                // The assistant group is set up only when ScaleType has at least two elements.
                if (systemSetting.ScaleType.Length > 1)
                {
                    // Same remove-then-create sequence as for the main group, under the name
                    // "_IOConfig_Assistant".
                    if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Assistant"))
                    {
                        if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Assistant"))
                        {
                            IOPCGroupIOConfigAssistant = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Assistant");
                            IOPCGroupIOConfigAssistant.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigAssistant_AsyncReadComplete);
                            IOPCGroupIOConfigAssistant.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigAssistant_AsyncWriteComplete);

                            ShowConfig(IDeviceChannel, "IOConfig_Assistant");
                        }
                    }
                    else
                    {
                        IOPCGroupIOConfigAssistant = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Assistant");
                        IOPCGroupIOConfigAssistant.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigAssistant_AsyncReadComplete);
                        IOPCGroupIOConfigAssistant.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigAssistant_AsyncWriteComplete);

                        ShowConfig(IDeviceChannel, "IOConfig_Assistant");
                    }
                }

                // A third ScaleType element, for example a length of 3, adds the liquid group.
                if (systemSetting.ScaleType.Length > 2)
                {
                    if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Liquid"))
                    {
                        if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Liquid"))
                        {
                            IOPCGroupIOConfigLiquid = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Liquid");
                            IOPCGroupIOConfigLiquid.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigLiquid_AsyncReadComplete);
                            IOPCGroupIOConfigLiquid.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigLiquid_AsyncWriteComplete);

                            ShowConfig(IDeviceChannel, "IOConfig_Liquid");
                        }
                    }
                    else
                    {
                        IOPCGroupIOConfigLiquid = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Liquid");
                        IOPCGroupIOConfigLiquid.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigLiquid_AsyncReadComplete);
                        IOPCGroupIOConfigLiquid.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigLiquid_AsyncWriteComplete);

                        ShowConfig(IDeviceChannel, "IOConfig_Liquid");
                    }
                }

                // The rubber tab and group depend only on RubberScaleExist, not on ScaleType.
                if (!systemSetting.RubberScaleExist)
                {
                    // Setting Parent to null detaches the page from tabControl1, which hides it.
                    // Its group is then never created and IOPCGroupIOConfigRubber stays null.
                    tabPage4.Parent = null;
                }
                else
                {
                    // With the flag set, the rubber group follows the same remove-then-create
                    // sequence.
                    if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Rubber"))
                    {
                        if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Rubber"))
                        {
                            IOPCGroupIOConfigRubber = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Rubber");
                            IOPCGroupIOConfigRubber.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigRubber_AsyncReadComplete);
                            IOPCGroupIOConfigRubber.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigRubber_AsyncWriteComplete);

                            ShowConfig(IDeviceChannel, "IOConfig_Rubber");
                        }
                    }
                    else
                    {
                        IOPCGroupIOConfigRubber = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Rubber");
                        IOPCGroupIOConfigRubber.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigRubber_AsyncReadComplete);
                        IOPCGroupIOConfigRubber.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigRubber_AsyncWriteComplete);

                        ShowConfig(IDeviceChannel, "IOConfig_Rubber");
                    }
                }

                // The Banbury tab and group are kept only when UseAutomaticControl is true.
                if (!systemSetting.UseAutomaticControl)
                {
                    // Detaching hides the page. IOPCGroupIOConfigBanbury stays null in this case.
                    tabPage5.Parent = null;
                }
                else
                {
                    if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Banbury"))
                    {
                        if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Banbury"))
                        {
                            IOPCGroupIOConfigBanbury = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Banbury");
                            IOPCGroupIOConfigBanbury.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigBanbury_AsyncReadComplete);
                            IOPCGroupIOConfigBanbury.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigBanbury_AsyncWriteComplete);

                            ShowConfig(IDeviceChannel, "IOConfig_Banbury");
                        }
                    }
                    else
                    {
                        IOPCGroupIOConfigBanbury = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Banbury");
                        IOPCGroupIOConfigBanbury.AsyncReadComplete += new DeviceService.NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigBanbury_AsyncReadComplete);
                        IOPCGroupIOConfigBanbury.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigBanbury_AsyncWriteComplete);

                        ShowConfig(IDeviceChannel, "IOConfig_Banbury");
                    }
                }

                // Hides the tabs that ScaleType does not cover. Length 1 drops the assistant and
                // liquid tabs, and length 2 drops only the liquid tab. Any other length, including
                // 0, leaves both attached, and with length 0 their groups were not created, so
                // those grids stay empty.
                switch (systemSetting.ScaleType.Length)
                {
                    // One scale type: only the main tab remains among the first three.
                    case 1:
                        tabPage2.Parent = null;
                        tabPage3.Parent = null;
                        break;
                    // Two scale types: the main and assistant tabs remain.
                    case 2:
                        tabPage3.Parent = null;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors end up only in the log; the form still opens with whatever was set up
                // before the failure.
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// After a Banbury write completes, the group is reread so the grid reflects the device
        /// rather than the values that were typed.
        /// </summary>
        void IOPCGroupIOConfigBanbury_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            GetSystemParameter("IOConfig_Banbury");
        }

        /// <summary>
        /// Runs on whatever thread the OPC layer raises the event on. It copies the read values
        /// into listIOConfigBanbury and then rebinds the grid.
        /// </summary>
        void IOPCGroupIOConfigBanbury_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The batch is used only when the array is not null and no item has a false
                // ResultID or a quality of "bad" in any letter case. One failed item discards the
                // whole batch and the grid keeps its previous values.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    foreach (SystemConfig item in listIOConfigBanbury)
                    {
                        foreach (Item IID in ItemValues)
                        {
                            if (item.ClientHandle == IID.ClientHandle)
                            {
                                // Raw device values are scaled down by the item's decimal digits.
                                // For example, DecimalValue 1234 with DecimalDigit 2 gives 1234 /
                                // 10^2 = 12.34. The inner loop stops at the first result with the
                                // same ClientHandle.
                                item.Value = IID.DecimalValue / Math.Pow(10, item.DecimalDigit);
                                break;
                            }
                        }
                    }

                    // Called from the event thread, so SetDgvDataSource marshals the rebind onto
                    // the UI thread.
                    SetDgvDataSource(listIOConfigBanbury, "IOConfig_Banbury");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Rereads the rubber group after each completed write, so values the device clamps or
        /// rejects show up in the grid.
        /// </summary>
        void IOPCGroupIOConfigRubber_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            GetSystemParameter("IOConfig_Rubber");
        }

        /// <summary>
        /// Rubber counterpart of the Banbury read handler, working on listIOConfigRubber and dgvR.
        /// </summary>
        void IOPCGroupIOConfigRubber_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // A null array or any item with a false ResultID or "bad" quality leaves
                // listIOConfigRubber and its grid unchanged.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    foreach (SystemConfig item in listIOConfigRubber)
                    {
                        foreach (Item IID in ItemValues)
                        {
                            if (item.ClientHandle == IID.ClientHandle)
                            {
                                // With DecimalDigit 0 the value is unchanged, so 50 stays 50. With
                                // DecimalDigit 1, 50 becomes 5.
                                item.Value = IID.DecimalValue / Math.Pow(10, item.DecimalDigit);
                                break;
                            }
                        }
                    }

                    // Rebinds dgvR with a fresh array of the updated list.
                    SetDgvDataSource(listIOConfigRubber, "IOConfig_Rubber");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Rereads the liquid group once its write has completed.
        /// </summary>
        void IOPCGroupIOConfigLiquid_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            GetSystemParameter("IOConfig_Liquid");
        }

        /// <summary>
        /// Liquid counterpart of the read handlers, updating listIOConfigLiquid and dgvL.
        /// </summary>
        void IOPCGroupIOConfigLiquid_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Same all-or-nothing acceptance test as the other groups.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    foreach (SystemConfig item in listIOConfigLiquid)
                    {
                        // Rows and read results are paired by ClientHandle. List entries with no
                        // matching result keep their current Value, and results without a list
                        // entry, such as items filtered out by ShowConfig, are ignored.
                        foreach (Item IID in ItemValues)
                        {
                            if (item.ClientHandle == IID.ClientHandle)
                            {
                                // The division is done in double, for example 7 with DecimalDigit
                                // 3 gives 0.007.
                                item.Value = IID.DecimalValue / Math.Pow(10, item.DecimalDigit);
                                break;
                            }
                        }
                    }

                    SetDgvDataSource(listIOConfigLiquid, "IOConfig_Liquid");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Rereads the assistant group after its write completes.
        /// </summary>
        void IOPCGroupIOConfigAssistant_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            GetSystemParameter("IOConfig_Assistant");
        }

        /// <summary>
        /// Assistant counterpart of the read handlers, updating listIOConfigAssistant and dgvA.
        /// </summary>
        void IOPCGroupIOConfigAssistant_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Any failed or bad-quality item discards the batch.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    foreach (SystemConfig item in listIOConfigAssistant)
                    {
                        foreach (Item IID in ItemValues)
                        {
                            if (item.ClientHandle == IID.ClientHandle)
                            {
                                // The assistant list holds only the items that passed ShowConfig's
                                // filter, so only those rows receive values.
                                item.Value = IID.DecimalValue / Math.Pow(10, item.DecimalDigit);
                                break;
                            }
                        }
                    }

                    // Rebinds dgvA through the UI thread when needed.
                    SetDgvDataSource(listIOConfigAssistant, "IOConfig_Assistant");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Rereads the main group after a completed write, closing the save cycle started by
        /// SaveSystemParameter.
        /// </summary>
        void IOPCGroupIOConfigMain_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            GetSystemParameter("IOConfig_Main");
        }

        /// <summary>
        /// Main counterpart of the read handlers, updating listIOConfigMain and dgvM.
        /// </summary>
        void IOPCGroupIOConfigMain_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The grid is refreshed only when every returned item read successfully.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    foreach (SystemConfig item in listIOConfigMain)
                    {
                        foreach (Item IID in ItemValues)
                        {
                            if (item.ClientHandle == IID.ClientHandle)
                            {
                                // Negative raw values scale the same way, for example -250 with
                                // DecimalDigit 2 gives -2.5.
                                item.Value = IID.DecimalValue / Math.Pow(10, item.DecimalDigit);
                                break;
                            }
                        }
                    }

                    // Rebinds dgvM with the updated values.
                    SetDgvDataSource(listIOConfigMain, "IOConfig_Main");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// 获取设备参数值
        /// </summary>
        private void GetSystemParameter(string groupName)
        {
            // Errors raised while setting up or starting the worker are logged here; errors inside
            // the read itself are caught in DoWork.
            try
            {
                // The read request is issued on a BackgroundWorker so the UI thread does not wait
                // on it. Values arrive later through the group's AsyncReadComplete handler, not
                // through this method.
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    // DoWork runs on a thread-pool thread and only issues the request.
                    worker.DoWork += (send, args) =>
                    {
                        // An exception thrown in DoWork does not reach the outer catch. Without
                        // this inner catch it would only be stored in the completed event's
                        // arguments, which are not inspected.
                        try
                        {
                            // An unknown group name issues no read. The field for the named group
                            // must already have been set by InitLoad, otherwise the call throws
                            // and is logged.
                            switch (groupName)
                            {
                                case "IOConfig_Main":
                                    {
                                        // null is passed as the item argument and the group's own
                                        // TransactionID as the request handle, the same handle
                                        // SaveSystemParameter uses for writes.
                                        IOPCGroupIOConfigMain.AsyncRead(null, IOPCGroupIOConfigMain.DeviceGroup.TransactionID);
                                    }
                                    break;

                                case "IOConfig_Assistant":
                                    {
                                        IOPCGroupIOConfigAssistant.AsyncRead(null, IOPCGroupIOConfigAssistant.DeviceGroup.TransactionID);
                                    }
                                    break;

                                case "IOConfig_Liquid":
                                    {
                                        IOPCGroupIOConfigLiquid.AsyncRead(null, IOPCGroupIOConfigLiquid.DeviceGroup.TransactionID);
                                    }
                                    break;

                                case "IOConfig_Rubber":
                                    {
                                        IOPCGroupIOConfigRubber.AsyncRead(null, IOPCGroupIOConfigRubber.DeviceGroup.TransactionID);
                                    }
                                    break;

                                case "IOConfig_Banbury":
                                    {
                                        IOPCGroupIOConfigBanbury.AsyncRead(null, IOPCGroupIOConfigBanbury.DeviceGroup.TransactionID);
                                    }
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex);
                        }
                    };

                    // Disposes the worker once its work has finished.
                    worker.RunWorkerCompleted += (send, args) =>
                    {
                        worker.Dispose();
                    };

                    // Returns at once; the request is sent from the worker thread.
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// 委托控件表格添加数据
        /// </summary>
        private delegate void dgvDelegate(List<SystemConfig> listConfig, string groupName);

        /// <summary>
        /// Binds a group's list to its grid. When called from a worker or callback thread it calls
        /// itself again through dgvDelegate on the UI thread, so every control access happens on
        /// the thread that owns the grid.
        /// </summary>
        private void SetDgvDataSource(List<SystemConfig> listConfig, string groupName)
        {
            try
            {
                // An empty list leaves the grid's current rows as they are, for example when
                // ShowConfig filtered out every item.
                if (listConfig.Count <= 0)
                {
                    return;
                }

                // The group name picks the grid: Main to dgvM, Assistant to dgvA, Liquid to dgvL,
                // Rubber to dgvR and Banbury to dgvB. Other names do nothing.
                switch (groupName)
                {
                    case "IOConfig_Main":
                        {
                            // True when the caller is not on the thread that created dgvM, such as
                            // the OPC read callback.
                            if (dgvM.InvokeRequired)
                            {
                                // Invoke blocks until the UI thread has run this same method with
                                // the same arguments. There InvokeRequired is false and the
                                // binding branch runs.
                                dgvM.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                            }
                            else
                            {
                                // Turned off so that only the designer columns appear, each bound
                                // through its DataPropertyName: ItemName, ClientHandle,
                                // ShowMassage, DecimalDigit and Value.
                                dgvM.AutoGenerateColumns = false;
                                // ToArray returns a new array on every call, so the assignment
                                // always replaces the data source and the grid rebuilds its rows.
                                // The array elements are the same SystemConfig objects the list
                                // holds.
                                dgvM.DataSource = listConfig.ToArray();
                            }
                        }
                        break;

                    case "IOConfig_Assistant":
                        {
                            if (dgvA.InvokeRequired)
                            {
                                dgvA.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                            }
                            else
                            {
                                dgvA.AutoGenerateColumns = false;
                                dgvA.DataSource = listConfig.ToArray();
                            }
                        }
                        break;

                    case "IOConfig_Liquid":
                        {
                            if (dgvL.InvokeRequired)
                            {
                                dgvL.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                            }
                            else
                            {
                                dgvL.AutoGenerateColumns = false;
                                dgvL.DataSource = listConfig.ToArray();
                            }
                        }
                        break;

                    case "IOConfig_Rubber":
                        {
                            if (dgvR.InvokeRequired)
                            {
                                dgvR.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                            }
                            else
                            {
                                dgvR.AutoGenerateColumns = false;
                                dgvR.DataSource = listConfig.ToArray();
                            }
                        }
                        break;

                    case "IOConfig_Banbury":
                        {
                            if (dgvB.InvokeRequired)
                            {
                                dgvB.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                            }
                            else
                            {
                                dgvB.AutoGenerateColumns = false;
                                dgvB.DataSource = listConfig.ToArray();
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// 根据通道和组名获取配置点信息
        /// </summary>
        /// <param name="channel">通道</param>
        /// <param name="groupName">组名</param>
        private void ShowConfig(Channel<Group<Item>> channel, string groupName)
        {
            // Errors while listing, such as an empty item Type in the main or assistant filter,
            // are logged by this method's catch, and then the grid is not bound and no read
            // starts.
            try
            {
                // The group is found by its bare name among the channel's groups, for example
                // "IOConfig_Main".
                Group<Item> group = channel.ListItems.Where(n => n.Name == groupName).FirstOrDefault();

                // If the channel has no group with that name, nothing is listed and no read is
                // started.
                if (group == null)
                {
                    return;
                }

                // Each case clears its list and rebuilds it from the group's items, so repeated
                // calls do not duplicate rows.
                switch (groupName)
                {
                    case "IOConfig_Main":
                        {
                            // Clearing first keeps a second call from doubling the rows.
                            listIOConfigMain.Clear();

                            foreach (Item item in group.ListItems)
                            {
                                // Main-scale filter. If the main scale type is not "L": with
                                // MachineType "2" or "3" only items of type "L" are dropped; with
                                // any other MachineType, types starting with "R" and type "L" are
                                // both dropped. If the main scale type is "L", only types ending
                                // in "L" are kept.
                                if (MasterScaleType != "L")
                                {
                                    // For example, MachineType "2" keeps "R2" and drops "L".
                                    if (systemSetting.MachineType == "2" ||
                                        systemSetting.MachineType == "3")
                                    {
                                        if (item.Type == "L")
                                        {
                                            //自动加料
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // For example, MachineType "1" drops "R2" and "L" but
                                        // keeps "X".
                                        if (item.Type.IndexOf("R") == 0 ||
                                            item.Type == "L")
                                        {
                                            //人工加料
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    // Substring takes the last character of Type, so "RL" is kept
                                    // and "R" is skipped. An empty Type makes Substring throw, and
                                    // the outer catch then logs it.
                                    if (item.Type.Substring(item.Type.Length - 1) != "L")
                                    {
                                        //液前液后配料
                                        continue;
                                    }
                                }

                                // Items of type "W" that passed the filter above are shown only
                                // when the first BlankingWay element is 'Y'. A null or empty
                                // BlankingWay hides them.
                                if (item.Type == "W")
                                {
                                    // The null and Count checks come first so that indexing
                                    // element 0 cannot fail.
                                    if (systemSetting.BlankingWay != null &&
                                        systemSetting.BlankingWay.Count() > 0 &&
                                        systemSetting.BlankingWay[0] == 'Y')
                                    {
                                        //扫描枪
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }

                                // One SystemConfig per shown item; it becomes one grid row.
                                SystemConfig IOConfigMain = new SystemConfig();

                                // Looks up the translated label for the item's Name in dtLang.
                                // When there is no matching row, the raw Name is shown.
                                DataRow[] rows = dtLang.Select("ControlName='" + item.Name + "'");

                                // For the main group ItemName holds the OPC ItemID, while the
                                // other groups store the label there. The column bound to ItemName
                                // is hidden in every grid.
                                IOConfigMain.ItemName = item.ItemID;
                                // ClientHandle is the key used by the read handler and by
                                // SaveSystemParameter. It ends up in the hidden ClientHandleM
                                // column.
                                IOConfigMain.ClientHandle = item.ClientHandle;
                                IOConfigMain.ServerHandle = item.ServerHandle;
                                // ShowMassage feeds the visible read-only label column IONameM.
                                IOConfigMain.ShowMassage = (rows.Length > 0) ? rows[0]["ControlText"].ToString() : item.Name;
                                IOConfigMain.DecimalDigit = item.DecimalDigit;
                                // Starts at 0 and is replaced when the first successful read
                                // completes.
                                IOConfigMain.Value = 0;

                                listIOConfigMain.Add(IOConfigMain);
                            }
                        }
                        break;

                    case "IOConfig_Assistant":
                        {
                            // Same rebuild as for the main group, into listIOConfigAssistant.
                            listIOConfigAssistant.Clear();

                            foreach (Item item in group.ListItems)
                            {
                                // Same filter as the main group, but driven by AssistantScaleType.
                                if (AssistantScaleType != "L")
                                {
                                    if (systemSetting.MachineType == "2" ||
                                        systemSetting.MachineType == "3")
                                    {
                                        if (item.Type == "L")
                                        {
                                            //自动加料
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if (item.Type.IndexOf("R") == 0 ||
                                            item.Type == "L")
                                        {
                                            //人工加料
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    if (item.Type.Substring(item.Type.Length - 1) != "L")
                                    {
                                        //液前液后配料
                                        continue;
                                    }
                                }

                                if (item.Type == "W")
                                {
                                    // The assistant uses the second BlankingWay element, so a
                                    // one-element BlankingWay hides its "W" items. For example,
                                    // "YN" shows them for the main scale only.
                                    if (systemSetting.BlankingWay != null &&
                                        systemSetting.BlankingWay.Count() > 1 &&
                                        systemSetting.BlankingWay[1] == 'Y')
                                    {
                                        //扫描枪
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }

                                // Built the same way as a main row, except for ItemName.
                                SystemConfig IOConfigAssistant = new SystemConfig();

                                // Same translation lookup by item Name.
                                DataRow[] rows = dtLang.Select("ControlName='" + item.Name + "'");

                                // Here ItemName receives the translated label rather than the
                                // ItemID.
                                IOConfigAssistant.ItemName = (rows.Length > 0) ? rows[0]["ControlText"].ToString() : item.Name;
                                IOConfigAssistant.ClientHandle = item.ClientHandle;
                                IOConfigAssistant.ServerHandle = item.ServerHandle;
                                IOConfigAssistant.ShowMassage = (rows.Length > 0) ? rows[0]["ControlText"].ToString() : item.Name;
                                IOConfigAssistant.DecimalDigit = item.DecimalDigit;
                                IOConfigAssistant.Value = 0;

                                listIOConfigAssistant.Add(IOConfigAssistant);
                            }
                        }
                        break;

                    case "IOConfig_Liquid":
                        {
                            // The liquid, rubber and Banbury groups list every item without
                            // filtering.
                            listIOConfigLiquid.Clear();

                            // Each liquid item becomes one row, in the group's order.
                            foreach (Item item in group.ListItems)
                            {
                                // Fields are filled exactly as for the assistant rows.
                                SystemConfig IOConfigLiquid = new SystemConfig();

                                DataRow[] rows = dtLang.Select("ControlName='" + item.Name + "'");

                                // ItemName and ShowMassage both get the translated label or,
                                // without a match, the raw Name.
                                IOConfigLiquid.ItemName = (rows.Length > 0) ? rows[0]["ControlText"].ToString() : item.Name;
                                IOConfigLiquid.ClientHandle = item.ClientHandle;
                                IOConfigLiquid.ServerHandle = item.ServerHandle;
                                IOConfigLiquid.ShowMassage = (rows.Length > 0) ? rows[0]["ControlText"].ToString() : item.Name;
                                IOConfigLiquid.DecimalDigit = item.DecimalDigit;
                                IOConfigLiquid.Value = 0;

                                listIOConfigLiquid.Add(IOConfigLiquid);
                            }
                        }
                        break;

                    case "IOConfig_Rubber":
                        {
                            // The rubber list is rebuilt without filtering.
                            listIOConfigRubber.Clear();

                            foreach (Item item in group.ListItems)
                            {
                                SystemConfig IOConfigRubber = new SystemConfig();

                                DataRow[] rows = dtLang.Select("ControlName='" + item.Name + "'");

                                IOConfigRubber.ItemName = (rows.Length > 0) ? rows[0]["ControlText"].ToString() : item.Name;
                                IOConfigRubber.ClientHandle = item.ClientHandle;
                                IOConfigRubber.ServerHandle = item.ServerHandle;
                                IOConfigRubber.ShowMassage = (rows.Length > 0) ? rows[0]["ControlText"].ToString() : item.Name;
                                IOConfigRubber.DecimalDigit = item.DecimalDigit;
                                IOConfigRubber.Value = 0;

                                listIOConfigRubber.Add(IOConfigRubber);
                            }
                        }
                        break;

                    case "IOConfig_Banbury":
                        {
                            // The Banbury list is rebuilt without filtering.
                            listIOConfigBanbury.Clear();

                            foreach (Item item in group.ListItems)
                            {
                                SystemConfig IOConfigBanbury = new SystemConfig();

                                DataRow[] rows = dtLang.Select("ControlName='" + item.Name + "'");

                                IOConfigBanbury.ItemName = (rows.Length > 0) ? rows[0]["ControlText"].ToString() : item.Name;
                                IOConfigBanbury.ClientHandle = item.ClientHandle;
                                IOConfigBanbury.ServerHandle = item.ServerHandle;
                                IOConfigBanbury.ShowMassage = (rows.Length > 0) ? rows[0]["ControlText"].ToString() : item.Name;
                                IOConfigBanbury.DecimalDigit = item.DecimalDigit;
                                IOConfigBanbury.Value = 0;

                                listIOConfigBanbury.Add(IOConfigBanbury);
                            }
                        }
                        break;
                }

                // Binding happens before the read, so the rows appear at once with value 0 and the
                // read completion then fills in the values.
                switch (groupName)
                {
                    case "IOConfig_Main":
                        {
                            SetDgvDataSource(listIOConfigMain, groupName);
                        }
                        break;

                    case "IOConfig_Assistant":
                        {
                            SetDgvDataSource(listIOConfigAssistant, groupName);
                        }
                        break;

                    case "IOConfig_Liquid":
                        {
                            SetDgvDataSource(listIOConfigLiquid, groupName);
                        }
                        break;

                    case "IOConfig_Rubber":
                        {
                            SetDgvDataSource(listIOConfigRubber, groupName);
                        }
                        break;

                    case "IOConfig_Banbury":
                        {
                            SetDgvDataSource(listIOConfigBanbury, groupName);
                        }
                        break;
                }

                //获取参数值
                GetSystemParameter(groupName);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// 保存系统设置
        /// </summary>
        private void tsmiSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Validate commits the focused control's pending input and raises its validation
                // events, so the CellValidated rounding has run before the values are read.
                this.Validate();
                // The selected tab decides which group is saved. The context menu cms1 is shared
                // by all five grids.
                TabPage t = tabControl1.SelectedTab;

                // Tab names map to groups: tabPage1 is main, tabPage2 assistant, tabPage3 liquid,
                // tabPage4 rubber and tabPage5 Banbury.
                switch (t.Name)
                {
                    case "tabPage1":
                        {
                            // EndEdit pushes a value still being typed into the cell before
                            // SaveSystemParameter reads it.
                            dgvM.EndEdit();

                            //保存
                            SaveSystemParameter("IOConfig_Main");
                        }
                        break;

                    case "tabPage2":
                        {
                            dgvA.EndEdit();

                            //保存
                            SaveSystemParameter("IOConfig_Assistant");
                        }
                        break;

                    case "tabPage3":
                        {
                            dgvL.EndEdit();

                            //保存
                            SaveSystemParameter("IOConfig_Liquid");
                        }
                        break;

                    case "tabPage4":
                        {
                            dgvR.EndEdit();

                            //保存
                            SaveSystemParameter("IOConfig_Rubber");
                        }
                        break;

                    case "tabPage5":
                        {
                            dgvB.EndEdit();

                            //保存
                            SaveSystemParameter("IOConfig_Banbury");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// 保存秤的功能设置
        /// </summary>
        private void SaveSystemParameter(string groupName)
        {
            try
            {
                Dictionary<int, object> dict = new Dictionary<int, object>();
                dict.Clear();

                switch (groupName)
                {
                    case "IOConfig_Main":
                        {
                            dict.Clear();

                            // Called before the grid values are copied in. Items without a
                            // matching row keep whatever value this leaves them with and are still
                            // written below.
                            IOPCGroupIOConfigMain.ResetDeviceGroupValue();

                            // For each OPC item, the row with the same hidden ClientHandle is
                            // found.
                            foreach (Item item in IOPCGroupIOConfigMain.DeviceGroup.ListItems)
                            {
                                foreach (DataGridViewRow row in dgvM.Rows)
                                {
                                    // The hidden cell's value is cast to int to compare handles,
                                    // so the cell must hold an int.
                                    if (item.ClientHandle == (int)row.Cells["ClientHandleM"].Value)
                                    {
                                        // Converts back to the raw integer: the text is parsed
                                        // with double.Parse in the current culture, a null cell
                                        // counts as 0, and Math.Floor is applied in decimal. 12.34
                                        // with DecimalDigit 2 gives 1234, 12.345 gives 1234.5
                                        // floored to 1234, and -1.234 gives -124. Using decimal
                                        // matters: 1.15 * 100 as double is 114.99999999999999,
                                        // which floors to 114, but as decimal it is exactly 115.
                                        item.Value = (double)Math.Floor((decimal)double.Parse(row.Cells["IOValueM"].Value == null ? "0" : row.Cells["IOValueM"].Value.ToString()) * (decimal)Math.Pow(10, item.DecimalDigit));
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    case "IOConfig_Assistant":
                        {
                            dict.Clear();

                            IOPCGroupIOConfigAssistant.ResetDeviceGroupValue();

                            foreach (Item item in IOPCGroupIOConfigAssistant.DeviceGroup.ListItems)
                            {
                                foreach (DataGridViewRow row in dgvA.Rows)
                                {
                                    if (item.ClientHandle == (int)row.Cells["ClientHandleA"].Value)
                                    {
                                        // Same conversion for the assistant group, using the
                                        // columns ClientHandleA and IOValueA.
                                        item.Value = (double)Math.Floor((decimal)double.Parse(row.Cells["IOValueA"].Value == null ? "0" : row.Cells["IOValueA"].Value.ToString()) * (decimal)Math.Pow(10, item.DecimalDigit));
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    case "IOConfig_Liquid":
                        {
                            dict.Clear();

                            IOPCGroupIOConfigLiquid.ResetDeviceGroupValue();

                            foreach (Item item in IOPCGroupIOConfigLiquid.DeviceGroup.ListItems)
                            {
                                foreach (DataGridViewRow row in dgvL.Rows)
                                {
                                    if (item.ClientHandle == (int)row.Cells["ClientHandleL"].Value)
                                    {
                                        item.Value = (double)Math.Floor((decimal)double.Parse(row.Cells["IOValueL"].Value == null ? "0" : row.Cells["IOValueL"].Value.ToString()) * (decimal)Math.Pow(10, item.DecimalDigit));
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    case "IOConfig_Rubber":
                        {
                            dict.Clear();

                            IOPCGroupIOConfigRubber.ResetDeviceGroupValue();

                            foreach (Item item in IOPCGroupIOConfigRubber.DeviceGroup.ListItems)
                            {
                                foreach (DataGridViewRow row in dgvR.Rows)
                                {
                                    if (item.ClientHandle == (int)row.Cells["ClientHandleR"].Value)
                                    {
                                        item.Value = (double)Math.Floor((decimal)double.Parse(row.Cells["IOValueR"].Value == null ? "0" : row.Cells["IOValueR"].Value.ToString()) * (decimal)Math.Pow(10, item.DecimalDigit));
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    case "IOConfig_Banbury":
                        {
                            dict.Clear();

                            IOPCGroupIOConfigBanbury.ResetDeviceGroupValue();

                            foreach (Item item in IOPCGroupIOConfigBanbury.DeviceGroup.ListItems)
                            {
                                foreach (DataGridViewRow row in dgvB.Rows)
                                {
                                    if (item.ClientHandle == (int)row.Cells["ClientHandleB"].Value)
                                    {
                                        item.Value = (double)Math.Floor((decimal)double.Parse(row.Cells["IOValueB"].Value == null ? "0" : row.Cells["IOValueB"].Value.ToString()) * (decimal)Math.Pow(10, item.DecimalDigit));
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                }

                // The whole item list of the group is written in one asynchronous request with the
                // group's TransactionID. The write completion handler then rereads the group.
                switch (groupName)
                {
                    case "IOConfig_Main":
                        {
                            // ToArray sends every item of the main group, including any that
                            // ShowConfig filtered out of the grid.
                            IOPCGroupIOConfigMain.AsyncWrite(IOPCGroupIOConfigMain.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigMain.DeviceGroup.TransactionID);
                        }
                        break;

                    case "IOConfig_Assistant":
                        {
                            IOPCGroupIOConfigAssistant.AsyncWrite(IOPCGroupIOConfigAssistant.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigAssistant.DeviceGroup.TransactionID);
                        }
                        break;

                    case "IOConfig_Liquid":
                        {
                            IOPCGroupIOConfigLiquid.AsyncWrite(IOPCGroupIOConfigLiquid.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigLiquid.DeviceGroup.TransactionID);
                        }
                        break;

                    case "IOConfig_Rubber":
                        {
                            IOPCGroupIOConfigRubber.AsyncWrite(IOPCGroupIOConfigRubber.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigRubber.DeviceGroup.TransactionID);
                        }
                        break;

                    case "IOConfig_Banbury":
                        {
                            IOPCGroupIOConfigBanbury.AsyncWrite(IOPCGroupIOConfigBanbury.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigBanbury.DeviceGroup.TransactionID);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Handling DataError replaces the grid's default error dialog with a box showing only the
        /// exception message. The other four grids do the same.
        /// </summary>
        private void dgvM_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        private void dgvA_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        private void dgvL_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        private void dgvR_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        private void dgvB_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        /// <summary>
        /// Runs after any cell of a row has been validated, including cells in read-only columns.
        /// It rounds that row's value cell to the row's decimal digits with Math.Round's default
        /// to-even rule, so 2.345 with 2 digits becomes 2.34 and 2.355 becomes 2.36.
        /// </summary>
        private void dgvM_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Rows without a decimal-digit value are left as they are.
                if (dgvM.Rows[e.RowIndex].Cells["DecimalDigitsM"].Value == null)
                {
                    return;
                }

                // The digit count comes from the row's read-only DecimalDigitsM cell. A count
                // outside 0 to 28 makes Math.Round throw, and the catch shows and logs the
                // message.
                int DecimalDigits = int.Parse(dgvM.Rows[e.RowIndex].Cells["DecimalDigitsM"].Value.ToString());
                // A null value cell becomes 0. Otherwise the value is stored back as a decimal,
                // and non-numeric text makes decimal.Parse throw, which is shown and logged.
                dgvM.Rows[e.RowIndex].Cells["IOValueM"].Value = dgvM.Rows[e.RowIndex].Cells["IOValueM"].Value == null ? 0 : Math.Round(decimal.Parse(dgvM.Rows[e.RowIndex].Cells["IOValueM"].Value.ToString()), DecimalDigits);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void dgvA_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (dgvA.Rows[e.RowIndex].Cells["DecimalDigitsA"].Value == null)
                {
                    return;
                }

                int DecimalDigits = int.Parse(dgvA.Rows[e.RowIndex].Cells["DecimalDigitsA"].Value.ToString());
                // Unlike the main grid, this tests the cell's text with IsNullOrWhiteSpace, so a
                // blank or whitespace entry becomes 0.
                dgvA.Rows[e.RowIndex].Cells["IOValueA"].Value = string.IsNullOrWhiteSpace(dgvA.Rows[e.RowIndex].Cells["IOValueA"].Value.ToString()) ? 0 : Math.Round(decimal.Parse(dgvA.Rows[e.RowIndex].Cells["IOValueA"].Value.ToString()), DecimalDigits);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void dgvL_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (dgvL.Rows[e.RowIndex].Cells["DecimalDigitsL"].Value == null)
                {
                    return;
                }

                int DecimalDigits = int.Parse(dgvL.Rows[e.RowIndex].Cells["DecimalDigitsL"].Value.ToString());
                // Same rounding for the liquid grid. For example, 0.1256 with 3 digits becomes
                // 0.126.
                dgvL.Rows[e.RowIndex].Cells["IOValueL"].Value = string.IsNullOrWhiteSpace(dgvL.Rows[e.RowIndex].Cells["IOValueL"].Value.ToString()) ? 0 : Math.Round(decimal.Parse(dgvL.Rows[e.RowIndex].Cells["IOValueL"].Value.ToString()), DecimalDigits);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void dgvR_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (dgvR.Rows[e.RowIndex].Cells["DecimalDigitsR"].Value == null)
                {
                    return;
                }

                int DecimalDigits = int.Parse(dgvR.Rows[e.RowIndex].Cells["DecimalDigitsR"].Value.ToString());
                // Same rounding for the rubber grid. With 0 digits, 4.5 becomes 4 under the
                // to-even rule.
                dgvR.Rows[e.RowIndex].Cells["IOValueR"].Value = string.IsNullOrWhiteSpace(dgvR.Rows[e.RowIndex].Cells["IOValueR"].Value.ToString()) ? 0 : Math.Round(decimal.Parse(dgvR.Rows[e.RowIndex].Cells["IOValueR"].Value.ToString()), DecimalDigits);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void dgvB_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (dgvB.Rows[e.RowIndex].Cells["DecimalDigitsB"].Value == null)
                {
                    return;
                }

                int DecimalDigits = int.Parse(dgvB.Rows[e.RowIndex].Cells["DecimalDigitsB"].Value.ToString());
                // Same rounding for the Banbury grid. For example, 1.005 with 2 digits becomes
                // 1.00.
                dgvB.Rows[e.RowIndex].Cells["IOValueB"].Value = string.IsNullOrWhiteSpace(dgvB.Rows[e.RowIndex].Cells["IOValueB"].Value.ToString()) ? 0 : Math.Round(decimal.Parse(dgvB.Rows[e.RowIndex].Cells["IOValueB"].Value.ToString()), DecimalDigits);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 语言加载
        /// </summary>
        private void SetLanguage()
        {
            try
            {
                // Translation runs once, from InitLoad, before any group rows are built.
                B_WordBank bll = new B_WordBank();
                // Words are keyed by this form's Name, "frm_SystemConfig". The table stays in
                // dtLang for ShowConfig's row labels even when the translation passes below are
                // skipped.
                dtLang = bll.GetMultiLanguageWords(this.Name);
                // An empty or missing table leaves the designer texts in place.
                if (dtLang != null && dtLang.Rows.Count > 0)
                {
                    // ChgLang covers the control tree. ChgLang2 covers context menus and status
                    // strips, whose items are not in Controls.
                    ChgLang(this, dtLang);
                    ChgLang2(dtLang);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 界面语言切换
        /// </summary>
        private void ChgLang(Control ctl, DataTable dt)
        {
            // The control's own text is looked up first, which translates the form title and the
            // tab page captions.
            string sName = string.Empty;
            sName = ctl.Name;
            // The DataTable filter selects rows by ControlName, and the first row's ControlText is
            // used.
            DataRow[] rows = dt.Select("ControlName='" + sName + "'");
            if (rows.Length > 0)
                ctl.Text = rows[0]["ControlText"].ToString();

            //递归
            foreach (Control c in ctl.Controls) //遍历窗体所有的Control   
            {
                // Types are compared exactly, so subclasses of Label or Button are not handled by
                // this branch. They still get the plain lookup when recursed into.
                if (c.GetType() == typeof(Label)) //对Control进行分类
                {
                    sName = ((Label)c).Name; //获值
                    rows = dt.Select("ControlName='" + sName + "'");
                    if (rows.Length > 0)
                    {
                        StringBuilder sb = new StringBuilder(rows[0]["ControlText"].ToString());
                        // Turns the literal four-character text \r\n stored in the word table into
                        // a real line break.
                        sb.Replace("\\r\\n", "\r\n");
                        ((Label)c).Text = sb.ToString(); //赋值
                    }
                }
                else if (c.GetType() == typeof(Button))
                {
                    sName = ((Button)c).Name; //获值
                    rows = dt.Select("ControlName='" + sName + "'");
                    if (rows.Length > 0)
                    {
                        StringBuilder sb = new StringBuilder(rows[0]["ControlText"].ToString());
                        sb.Replace("\\r\\n", "\r\n");
                        ((Button)c).Text = sb.ToString(); //赋值
                    }
                }
                else if (c.GetType() == typeof(DataGridView))
                {
                    // Grid columns are not controls, so their header texts are translated here by
                    // column name, for example the header of IOValueM.
                    foreach (DataGridViewColumn dc in ((DataGridView)c).Columns)
                    {
                        sName = dc.Name; //获值
                        rows = dt.Select("ControlName='" + sName + "'");
                        if (rows.Length > 0)
                        {
                            StringBuilder sb = new StringBuilder(rows[0]["ControlText"].ToString());
                            sb.Replace("\\r\\n", "\r\n");
                            dc.HeaderText = sb.ToString(); //赋值
                        }
                    }
                }
                // Recursion reaches nested containers such as the tab pages and the grids inside
                // them.
                ChgLang(c, dt);
            }
        }
        /// <summary>
        /// 其他语言切换
        /// </summary>
        private void ChgLang2(DataTable dt)
        {
            // Reflection over the non-public instance fields of the form's runtime type finds
            // designer fields such as cms1.
            FieldInfo[] fields = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < fields.Length; i++)
            {
                // The simple name of the field's type picks the handling, so only fields declared
                // exactly as ContextMenuStrip or StatusStrip are translated.
                switch (fields[i].FieldType.Name)
                {
                    case "ContextMenuStrip":
                        {
                            // For this form, this is cms1.
                            ContextMenuStrip cms = (ContextMenuStrip)fields[i].GetValue(this);
                            // Each item is cast to ToolStripMenuItem by the foreach. In cms1 the
                            // only item is tsmiSave, which is looked up by that name.
                            foreach (ToolStripMenuItem item in cms.Items)
                            {
                                DataRow[] rows = dt.Select("ControlName='" + item.Name + "'");
                                if (rows.Length > 0)
                                {
                                    StringBuilder sb = new StringBuilder(rows[0]["ControlText"].ToString());
                                    sb.Replace("\\r\\n", "\r\n");
                                    item.Text = sb.ToString();
                                }
                            }
                        }
                        break;
                    case "StatusStrip":
                        {
                            // This form declares no StatusStrip field, so this branch does not run
                            // here.
                            StatusStrip item = (StatusStrip)fields[i].GetValue(this);
                            foreach (Object o in item.Items)
                            {
                                // Only exact ToolStripStatusLabel items are translated; other
                                // status strip items are skipped.
                                if (o.GetType() == typeof(ToolStripStatusLabel)) //对Control进行分类
                                {
                                    ToolStripStatusLabel tssl = (ToolStripStatusLabel)o;
                                    DataRow[] rows = dt.Select("ControlName='" + tssl.Name + "'");
                                    if (rows.Length > 0)
                                        tssl.Text = rows[0]["ControlText"].ToString();
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Removes, under its channel-prefixed name, each of the five groups that still exists on
        /// the shared server, including groups of tabs that were never shown if they exist.
        /// </summary>
        private void frm_SystemConfig_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // Each group is checked before removal, so groups that were never created are
                // skipped.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Main"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Main");
                }

                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Assistant"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Assistant");
                }

                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Liquid"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Liquid");
                }

                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Rubber"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Rubber");
                }

                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Banbury"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Banbury");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 必需的设计器变量
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds cms1, which was created with this container, so disposing it
            // releases the context menu.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base class disposes the controls in the form's Controls tree.
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle headerStyleB = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle valueStyleM = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle valueStyleA = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle valueStyleL = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle valueStyleR = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle valueStyleB = new System.Windows.Forms.DataGridViewCellStyle();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.dgvM = new System.Windows.Forms.DataGridView();
            this.cms1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiSave = new System.Windows.Forms.ToolStripMenuItem();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.dgvA = new System.Windows.Forms.DataGridView();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.dgvL = new System.Windows.Forms.DataGridView();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.dgvR = new System.Windows.Forms.DataGridView();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.dgvB = new System.Windows.Forms.DataGridView();
            this.ItemNameM = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ClientHandleM = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IONameM = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DecimalDigitsM = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IOValueM = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ItemNameA = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ClientHandleA = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IONameA = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DecimalDigitsA = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IOValueA = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ItemNameL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ClientHandleL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IONameL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DecimalDigitsL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IOValueL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ItemNameR = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ClientHandleR = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IONameR = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DecimalDigitsR = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IOValueR = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ItemNameB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ClientHandleB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IONameB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DecimalDigitsB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IOValueB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvM)).BeginInit();
            this.cms1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvA)).BeginInit();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvL)).BeginInit();
            this.tabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvR)).BeginInit();
            this.tabPage5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvB)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(532, 632);
            this.tabControl1.TabIndex = 1;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.dgvM);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(524, 606);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "主磅";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // dgvM
            // 
            this.dgvM.AllowUserToAddRows = false;
            this.dgvM.AllowUserToDeleteRows = false;
            this.dgvM.AllowUserToResizeRows = false;
            this.dgvM.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvM.BackgroundColor = System.Drawing.Color.White;
            this.dgvM.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvM.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ItemNameM,
            this.ClientHandleM,
            this.IONameM,
            this.DecimalDigitsM,
            this.IOValueM});
            this.dgvM.ContextMenuStrip = this.cms1;
            this.dgvM.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvM.Location = new System.Drawing.Point(3, 3);
            this.dgvM.Name = "dgvM";
            this.dgvM.RowHeadersVisible = false;
            this.dgvM.RowTemplate.Height = 23;
            this.dgvM.Size = new System.Drawing.Size(518, 600);
            this.dgvM.TabIndex = 0;
            this.dgvM.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvM_CellValidated);
            this.dgvM.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvM_DataError);
            // 
            // cms1
            // 
            this.cms1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiSave});
            this.cms1.Name = "cms1";
            this.cms1.Size = new System.Drawing.Size(116, 26);
            // 
            // tsmiSave
            // 
            this.tsmiSave.Name = "tsmiSave";
            this.tsmiSave.Size = new System.Drawing.Size(115, 22);
            this.tsmiSave.Text = "存档(&S)";
            this.tsmiSave.Click += new System.EventHandler(this.tsmiSave_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.dgvA);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(524, 606);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "副磅";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // dgvA
            // 
            this.dgvA.AllowUserToAddRows = false;
            this.dgvA.AllowUserToDeleteRows = false;
            this.dgvA.AllowUserToResizeRows = false;
            this.dgvA.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvA.BackgroundColor = System.Drawing.Color.White;
            this.dgvA.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvA.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ItemNameA,
            this.ClientHandleA,
            this.IONameA,
            this.DecimalDigitsA,
            this.IOValueA});
            this.dgvA.ContextMenuStrip = this.cms1;
            this.dgvA.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvA.Location = new System.Drawing.Point(3, 3);
            this.dgvA.Name = "dgvA";
            this.dgvA.RowHeadersVisible = false;
            this.dgvA.RowTemplate.Height = 23;
            this.dgvA.Size = new System.Drawing.Size(518, 600);
            this.dgvA.TabIndex = 1;
            this.dgvA.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvA_CellValidated);
            this.dgvA.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvA_DataError);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.dgvL);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(524, 606);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "液磅";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // dgvL
            // 
            this.dgvL.AllowUserToAddRows = false;
            this.dgvL.AllowUserToDeleteRows = false;
            this.dgvL.AllowUserToResizeRows = false;
            this.dgvL.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvL.BackgroundColor = System.Drawing.Color.White;
            this.dgvL.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvL.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ItemNameL,
            this.ClientHandleL,
            this.IONameL,
            this.DecimalDigitsL,
            this.IOValueL});
            this.dgvL.ContextMenuStrip = this.cms1;
            this.dgvL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvL.Location = new System.Drawing.Point(3, 3);
            this.dgvL.Name = "dgvL";
            this.dgvL.RowHeadersVisible = false;
            this.dgvL.RowTemplate.Height = 23;
            this.dgvL.Size = new System.Drawing.Size(518, 600);
            this.dgvL.TabIndex = 1;
            this.dgvL.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvL_CellValidated);
            this.dgvL.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvL_DataError);
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.dgvR);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(524, 606);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "胶料秤";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // dgvR
            // 
            this.dgvR.AllowUserToAddRows = false;
            this.dgvR.AllowUserToDeleteRows = false;
            this.dgvR.AllowUserToResizeRows = false;
            this.dgvR.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvR.BackgroundColor = System.Drawing.Color.White;
            this.dgvR.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvR.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ItemNameR,
            this.ClientHandleR,
            this.IONameR,
            this.DecimalDigitsR,
            this.IOValueR});
            this.dgvR.ContextMenuStrip = this.cms1;
            this.dgvR.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvR.Location = new System.Drawing.Point(3, 3);
            this.dgvR.Name = "dgvR";
            this.dgvR.RowHeadersVisible = false;
            this.dgvR.RowTemplate.Height = 23;
            this.dgvR.Size = new System.Drawing.Size(518, 600);
            this.dgvR.TabIndex = 2;
            this.dgvR.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvR_CellValidated);
            this.dgvR.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvR_DataError);
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.dgvB);
            this.tabPage5.Location = new System.Drawing.Point(4, 22);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage5.Size = new System.Drawing.Size(524, 606);
            this.tabPage5.TabIndex = 4;
            this.tabPage5.Text = "密炼机";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // dgvB
            // 
            this.dgvB.AllowUserToAddRows = false;
            this.dgvB.AllowUserToDeleteRows = false;
            this.dgvB.AllowUserToResizeRows = false;
            this.dgvB.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvB.BackgroundColor = System.Drawing.Color.White;
            headerStyleB.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            headerStyleB.BackColor = System.Drawing.SystemColors.Control;
            headerStyleB.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            headerStyleB.ForeColor = System.Drawing.SystemColors.WindowText;
            headerStyleB.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            headerStyleB.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            headerStyleB.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvB.ColumnHeadersDefaultCellStyle = headerStyleB;
            this.dgvB.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvB.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ItemNameB,
            this.ClientHandleB,
            this.IONameB,
            this.DecimalDigitsB,
            this.IOValueB});
            this.dgvB.ContextMenuStrip = this.cms1;
            this.dgvB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvB.Location = new System.Drawing.Point(3, 3);
            this.dgvB.Name = "dgvB";
            this.dgvB.RowHeadersVisible = false;
            this.dgvB.RowTemplate.Height = 23;
            this.dgvB.Size = new System.Drawing.Size(518, 600);
            this.dgvB.TabIndex = 3;
            this.dgvB.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvB_CellValidated);
            this.dgvB.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvB_DataError);
            // 
            // ItemNameM
            // 
            this.ItemNameM.DataPropertyName = "ItemName";
            this.ItemNameM.HeaderText = "ItemName";
            this.ItemNameM.Name = "ItemNameM";
            this.ItemNameM.ReadOnly = true;
            this.ItemNameM.Visible = false;
            // 
            // ClientHandleM
            // 
            this.ClientHandleM.DataPropertyName = "ClientHandle";
            this.ClientHandleM.HeaderText = "ClientHandle";
            this.ClientHandleM.Name = "ClientHandleM";
            this.ClientHandleM.ReadOnly = true;
            this.ClientHandleM.Visible = false;
            // 
            // IONameM
            // 
            this.IONameM.DataPropertyName = "ShowMassage";
            this.IONameM.HeaderText = "设置项";
            this.IONameM.Name = "IONameM";
            this.IONameM.ReadOnly = true;
            // 
            // DecimalDigitsM
            // 
            this.DecimalDigitsM.DataPropertyName = "DecimalDigit";
            this.DecimalDigitsM.HeaderText = "小数位数";
            this.DecimalDigitsM.Name = "DecimalDigitsM";
            this.DecimalDigitsM.ReadOnly = true;
            // 
            // IOValueM
            // 
            this.IOValueM.DataPropertyName = "Value";
            valueStyleM.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.IOValueM.DefaultCellStyle = valueStyleM;
            this.IOValueM.HeaderText = "设置值";
            this.IOValueM.Name = "IOValueM";
            // 
            // ItemNameA
            // 
            this.ItemNameA.DataPropertyName = "ItemName";
            this.ItemNameA.HeaderText = "ItemName";
            this.ItemNameA.Name = "ItemNameA";
            this.ItemNameA.ReadOnly = true;
            this.ItemNameA.Visible = false;
            // 
            // ClientHandleA
            // 
            this.ClientHandleA.DataPropertyName = "ClientHandle";
            this.ClientHandleA.HeaderText = "ClientHandle";
            this.ClientHandleA.Name = "ClientHandleA";
            this.ClientHandleA.ReadOnly = true;
            this.ClientHandleA.Visible = false;
            // 
            // IONameA
            // 
            this.IONameA.DataPropertyName = "ShowMassage";
            this.IONameA.HeaderText = "设置项";
            this.IONameA.Name = "IONameA";
            this.IONameA.ReadOnly = true;
            // 
            // DecimalDigitsA
            // 
            this.DecimalDigitsA.DataPropertyName = "DecimalDigit";
            this.DecimalDigitsA.HeaderText = "小数位数";
            this.DecimalDigitsA.Name = "DecimalDigitsA";
            this.DecimalDigitsA.ReadOnly = true;
            // 
            // IOValueA
            // 
            this.IOValueA.DataPropertyName = "Value";
            valueStyleA.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.IOValueA.DefaultCellStyle = valueStyleA;
            this.IOValueA.HeaderText = "设置值";
            this.IOValueA.Name = "IOValueA";
            // 
            // ItemNameL
            // 
            this.ItemNameL.DataPropertyName = "ItemName";
            this.ItemNameL.HeaderText = "ItemName";
            this.ItemNameL.Name = "ItemNameL";
            this.ItemNameL.ReadOnly = true;
            this.ItemNameL.Visible = false;
            // 
            // ClientHandleL
            // 
            this.ClientHandleL.DataPropertyName = "ClientHandle";
            this.ClientHandleL.HeaderText = "ClientHandle";
            this.ClientHandleL.Name = "ClientHandleL";
            this.ClientHandleL.ReadOnly = true;
            this.ClientHandleL.Visible = false;
            // 
            // IONameL
            // 
            this.IONameL.DataPropertyName = "ShowMassage";
            this.IONameL.HeaderText = "设置项";
            this.IONameL.Name = "IONameL";
            this.IONameL.ReadOnly = true;
            // 
            // DecimalDigitsL
            // 
            this.DecimalDigitsL.DataPropertyName = "DecimalDigit";
            this.DecimalDigitsL.HeaderText = "小数位数";
            this.DecimalDigitsL.Name = "DecimalDigitsL";
            this.DecimalDigitsL.ReadOnly = true;
            // 
            // IOValueL
            // 
            this.IOValueL.DataPropertyName = "Value";
            valueStyleL.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.IOValueL.DefaultCellStyle = valueStyleL;
            this.IOValueL.HeaderText = "设置值";
            this.IOValueL.Name = "IOValueL";
            // 
            // ItemNameR
            // 
            this.ItemNameR.DataPropertyName = "ItemName";
            this.ItemNameR.HeaderText = "ItemName";
            this.ItemNameR.Name = "ItemNameR";
            this.ItemNameR.ReadOnly = true;
            this.ItemNameR.Visible = false;
            // 
            // ClientHandleR
            // 
            this.ClientHandleR.DataPropertyName = "ClientHandle";
            this.ClientHandleR.HeaderText = "ClientHandle";
            this.ClientHandleR.Name = "ClientHandleR";
            this.ClientHandleR.ReadOnly = true;
            this.ClientHandleR.Visible = false;
            // 
            // IONameR
            // 
            this.IONameR.DataPropertyName = "ShowMassage";
            this.IONameR.HeaderText = "设置项";
            this.IONameR.Name = "IONameR";
            this.IONameR.ReadOnly = true;
            // 
            // DecimalDigitsR
            // 
            this.DecimalDigitsR.DataPropertyName = "DecimalDigit";
            this.DecimalDigitsR.HeaderText = "小数位数";
            this.DecimalDigitsR.Name = "DecimalDigitsR";
            this.DecimalDigitsR.ReadOnly = true;
            // 
            // IOValueR
            // 
            this.IOValueR.DataPropertyName = "Value";
            valueStyleR.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.IOValueR.DefaultCellStyle = valueStyleR;
            this.IOValueR.HeaderText = "设置值";
            this.IOValueR.Name = "IOValueR";
            // 
            // ItemNameB
            // 
            this.ItemNameB.DataPropertyName = "ItemName";
            this.ItemNameB.HeaderText = "ItemName";
            this.ItemNameB.Name = "ItemNameB";
            this.ItemNameB.ReadOnly = true;
            this.ItemNameB.Visible = false;
            // 
            // ClientHandleB
            // 
            this.ClientHandleB.DataPropertyName = "ClientHandle";
            this.ClientHandleB.HeaderText = "ClientHandle";
            this.ClientHandleB.Name = "ClientHandleB";
            this.ClientHandleB.ReadOnly = true;
            this.ClientHandleB.Visible = false;
            // 
            // IONameB
            // 
            this.IONameB.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.IONameB.DataPropertyName = "ShowMassage";
            this.IONameB.HeaderText = "设置项";
            this.IONameB.Name = "IONameB";
            this.IONameB.ReadOnly = true;
            this.IONameB.Width = 280;
            // 
            // DecimalDigitsB
            // 
            this.DecimalDigitsB.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.DecimalDigitsB.DataPropertyName = "DecimalDigit";
            this.DecimalDigitsB.HeaderText = "小数位数";
            this.DecimalDigitsB.Name = "DecimalDigitsB";
            this.DecimalDigitsB.ReadOnly = true;
            this.DecimalDigitsB.Width = 120;
            // 
            // IOValueB
            // 
            this.IOValueB.DataPropertyName = "Value";
            valueStyleB.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.IOValueB.DefaultCellStyle = valueStyleB;
            this.IOValueB.HeaderText = "设置值";
            this.IOValueB.Name = "IOValueB";
            // 
            // frm_SystemConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(532, 632);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frm_SystemConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "设备参数设置";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frm_SystemConfig_FormClosed);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvM)).EndInit();
            this.cms1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvA)).EndInit();
            this.tabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvL)).EndInit();
            this.tabPage4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvR)).EndInit();
            this.tabPage5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvB)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The selected tab of tabControl1 decides which group tsmiSave_Click saves.
        /// </summary>
        private System.Windows.Forms.TabControl tabControl1;
        /// <summary>
        /// InitLoad may detach tabPage2 to tabPage5. A detached page is no longer in tabControl1
        /// and cannot be selected or saved.
        /// </summary>
        private System.Windows.Forms.TabPage tabPage1;
        /// <summary>
        /// Grid for the main group. Its cells are read by column Name (ClientHandleM, IOValueM,
        /// DecimalDigitsM) in the save and validation code, so renaming a column breaks those
        /// lookups.
        /// </summary>
        private System.Windows.Forms.DataGridView dgvM;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.DataGridView dgvA;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.DataGridView dgvL;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.DataGridView dgvR;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.DataGridView dgvB;
        /// <summary>
        /// Context menu shared by all five grids.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip cms1;
        /// <summary>
        /// Its Click handler saves only the selected tab's group.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem tsmiSave;
        private System.Windows.Forms.DataGridViewTextBoxColumn ItemNameM;
        /// <summary>
        /// Hidden column bound to ClientHandle. SaveSystemParameter casts its value to int to pair
        /// rows with OPC items.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ClientHandleM;
        private System.Windows.Forms.DataGridViewTextBoxColumn IONameM;
        /// <summary>
        /// Read-only column bound to DecimalDigit. CellValidated rounds the value to this many
        /// places.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn DecimalDigitsM;
        /// <summary>
        /// The only editable column. Bound to Value, it holds the scaled value that is shown and
        /// typed, and SaveSystemParameter converts it back to the raw integer.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn IOValueM;
        private System.Windows.Forms.DataGridViewTextBoxColumn ItemNameA;
        private System.Windows.Forms.DataGridViewTextBoxColumn ClientHandleA;
        private System.Windows.Forms.DataGridViewTextBoxColumn IONameA;
        private System.Windows.Forms.DataGridViewTextBoxColumn DecimalDigitsA;
        private System.Windows.Forms.DataGridViewTextBoxColumn IOValueA;
        private System.Windows.Forms.DataGridViewTextBoxColumn ItemNameL;
        private System.Windows.Forms.DataGridViewTextBoxColumn ClientHandleL;
        private System.Windows.Forms.DataGridViewTextBoxColumn IONameL;
        private System.Windows.Forms.DataGridViewTextBoxColumn DecimalDigitsL;
        private System.Windows.Forms.DataGridViewTextBoxColumn IOValueL;
        private System.Windows.Forms.DataGridViewTextBoxColumn ItemNameR;
        private System.Windows.Forms.DataGridViewTextBoxColumn ClientHandleR;
        private System.Windows.Forms.DataGridViewTextBoxColumn IONameR;
        private System.Windows.Forms.DataGridViewTextBoxColumn DecimalDigitsR;
        private System.Windows.Forms.DataGridViewTextBoxColumn IOValueR;
        private System.Windows.Forms.DataGridViewTextBoxColumn ItemNameB;
        private System.Windows.Forms.DataGridViewTextBoxColumn ClientHandleB;
        private System.Windows.Forms.DataGridViewTextBoxColumn IONameB;
        private System.Windows.Forms.DataGridViewTextBoxColumn DecimalDigitsB;
        private System.Windows.Forms.DataGridViewTextBoxColumn IOValueB;
    }
}
