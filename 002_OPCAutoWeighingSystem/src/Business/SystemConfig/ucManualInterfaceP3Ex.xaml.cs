/*
 * Drives the manual-mode valves and machine of one weighing scale through an OPC group and mirrors
 * their live on/off state onto button images. On construction it binds the live scale value,
 * rebuilds an OPC group named after the scale number, and copies the channel's "listManualP" items
 * into SystemConfig records. Each data-change callback stores the new values on those records by
 * client handle, then bindUI repaints the buttons on the UI thread and caches per-valve flags.
 * Click handlers read those cached flags to choose what to write. Intake valves can only be opened
 * one at a time, and opening one also writes an area and a bucket number. The other valves are
 * toggled. Closed, also called on unload, removes the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.Common;
using AutoScale.Model;
using System.Data;
using AutoScale.BLL;
using AutoScale.Model.AWS;
using AutoScale.BLL.AWS;
using DeviceService;
using DeviceService.Device;
using DeviceService.NetWork.ReceiveEvent;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using Common;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// 配方组件:手动拉动
    /// </summary>
    public partial class ucManualInterfaceP3Ex : UserControl
    {
        SystemSetting systemSetting;

        /// <summary>
        /// One record per item of the channel group "listManualP". The data-change callback
        /// overwrites each record's Value, and bindUI reads that Value to paint buttons.
        /// </summary>
        List<SystemConfig> listManualP = new List<SystemConfig>();

        /// <summary>
        /// "1" selects the MS_ManualMode group and any other value selects AS_ManualMode. The value
        /// is also parsed with int.Parse for the bucket lookup, so it must be numeric.
        /// </summary>
        string ScaleNo = string.Empty;
        string DeviceGroupName = string.Empty;
        bool HasWorkingIntakeValve = false;//是否已有打开的进料阀
        /// <summary>
        /// Slots 0–5 come from gdIntakeValve1 and slots 6–11 from gdIntakeValve2. The write path
        /// indexes this array by valve number minus one, so valve numbers run from 1 to 12.
        /// </summary>
        bool[] IntakeValveStatus = new bool[12];//状态保存，以防从来对已经打开的阀有二次写操作

        IOPCServer IOPCServer;
        Channel<Group<Item>> IDeviceChannel;
        /// <summary>
        /// Stays null when the existing group cannot be removed or creation throws. OffButtonStatus
        /// returns early in that case.
        /// </summary>
        IOPCGroup IOPCGroupManualP;
        B_MainForm bm = new B_MainForm();

        /// <summary>
        /// Set by bindUI from the last data-change callback. imgOtherValve_MouseLeftButtonDown
        /// reads these flags to decide the toggled value.
        /// </summary>
        bool AirMachineStatus; //生产机状态
        bool BlowdownValveStatus;   //表斗放出阀
        bool ValveToAStatus;    //至1#称
        bool ValveToBStatus;    //至2#/3#称

        ScaleRealTimeNotify RealTimeValue;

        public ucManualInterfaceP3Ex()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitLoad runs at the end of construction, so the OPC subscription is live as soon as the
        /// control exists.
        /// </summary>
        public ucManualInterfaceP3Ex(IOPCServer IOPCServer, Channel<Group<DeviceService.Device.Item>> IDeviceChannel, SystemSetting systemSetting, ScaleRealTimeNotify RealTimeValue, string scaleNo)
        {
            InitializeComponent();
            this.IOPCServer = IOPCServer;
            this.IDeviceChannel = IDeviceChannel;
            this.systemSetting = systemSetting;
            this.ScaleNo = scaleNo;
            this.RealTimeValue = RealTimeValue;

            InitLoad();
        }

        private void InitLoad()
        {
            try
            {
                ScaleValue.DataContext = this.RealTimeValue;

                switch (ScaleNo)
                {
                    case "1":
                        break;
                    case "2":
                    case "3":
                        break;
                }

                // The server-side group key is the channel name plus "_" plus this name, for
                // example "<channel>_MS_ManualMode" for scale "1".
                DeviceGroupName = this.ScaleNo == "1" ? "MS_ManualMode" : "AS_ManualMode";
                // A stale group with the same key is removed first. If removal fails, nothing is
                // rebuilt: listManualP stays empty and IOPCGroupManualP stays null.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_" + DeviceGroupName))
                {
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_" + DeviceGroupName))
                    {
                        // The list is filled before the group is created, so callbacks that arrive
                        // right after subscription already find records to match.
                        bindList(IDeviceChannel, "listManualP");
                        IOPCGroupManualP = IOPCServer.CreateGroup(IDeviceChannel, DeviceGroupName, DataChangeEventHandler);
                    }
                }
                else
                {
                    bindList(IDeviceChannel, "listManualP");
                    IOPCGroupManualP = IOPCServer.CreateGroup(IDeviceChannel, DeviceGroupName, DataChangeEventHandler);
                }
            }
            catch (Exception ex) { Log.GetIns().WriteErrorLog(ex, Log.LogType.系统); }
        }

        /// <summary>
        ///     数据更新
        /// </summary>
        /// <param name="subscriptionHandle"></param>
        /// <param name="requestHandle"></param>
        /// <param name="values"></param>
        private void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            try
            {
                // A null batch changes nothing and does not trigger a repaint.
                if (values != null)
                {
                    // Each record takes the BooleanValue of every incoming item with the same
                    // client handle. If two items share a handle, the later one wins.
                    foreach (SystemConfig s in listManualP)
                    {
                        foreach (Item item in values)
                        {
                            if (s.ClientHandle == item.ClientHandle)
                            {
                                s.Value = item.BooleanValue;
                            }
                        }
                    }
                    // The whole list is repainted each time, including records this batch did not
                    // touch.
                    bindUI(listManualP);
                }

            }
            catch (Exception ex) { Log.GetIns().WriteErrorLog(ex, Log.LogType.系统); }
        }

        private void bindUI(List<SystemConfig> lsc)
        {
            try
            {
                // Invoke runs synchronously on the control's dispatcher, because the images are UI
                // elements and the callback thread is not guaranteed to be the UI thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    int i = 0, n = 0, count = 0;
                    Image img;
                    //进料管阀1  6
                    for (i = 0; i < gdIntakeValve1.Children.Count; i++)
                    {
                        n = 0;
                        // Every child of the grid must be an Image. Any other element throws, and
                        // the repaint stops there, with the exception caught below.
                        img = (Image)gdIntakeValve1.Children[i];
                        BindReadValue(lsc, img, ref n);
                        // Loop position doubles as the slot index, so the order of children in the
                        // grid must match the valve numbering.
                        IntakeValveStatus[i] = (n == 1);
                        // Count of open intake valves. For example, if valves 2 and 9 are open,
                        // count is 2 and HasWorkingIntakeValve becomes true.
                        count += n;
                    }
                    //进料管阀2  6
                    for (i = 0; i < gdIntakeValve2.Children.Count; i++)
                    {
                        n = 0;
                        img = (Image)gdIntakeValve2.Children[i];
                        BindReadValue(lsc, img, ref n);
                        IntakeValveStatus[i + 6] = (n == 1);
                        count += n;
                    }
                    HasWorkingIntakeValve = (count > 0);
                    //生产机状态
                    n = 0;
                    BindReadValue(lsc, imgAirMachine, ref n);
                    AirMachineStatus = (n > 0);
                    //表斗放出阀状态
                    n = 0;
                    BindReadValue(lsc, imgBlowdownWeighingTank, ref n);
                    BlowdownValveStatus = (n > 0);
                    //至1#称状态
                    n = 0;
                    BindReadValue(lsc, imgValveToA, ref n);
                    ValveToAStatus = (n > 0);
                    //至2/3#称状态
                    n = 0;
                    BindReadValue(lsc, imgValveToB, ref n);
                    ValveToBStatus = (n > 0);
                }));
            }
            catch (Exception ex) { Log.GetIns().WriteErrorLog(ex, Log.LogType.系统); }
        }

        /// <summary>
        /// 绑定读数值
        /// </summary>
        private void BindReadValue(List<SystemConfig> lsc, Image img, ref int n)
        {
            try
            {
                // If no record's ItemName equals the image Tag, the image is left as it was and n
                // stays 0, so the valve is treated as closed.
                n = 0;
                foreach (SystemConfig s in lsc)
                {
                    if (s.ItemName == img.Tag.ToString())
                    {
                        // The cast needs Value to hold a boxed bool, which the data-change
                        // callback supplies through BooleanValue.
                        if ((bool)s.Value)
                        {
                            // ManualButton4 marks the on state and ManualButton3 marks the off
                            // state.
                            img.Source = new BitmapImage(new Uri("/OPC.AutoWeighingSystem;component/Images/ManualButton4.png", UriKind.RelativeOrAbsolute));
                            n = 1;
                        }
                        else
                        {
                            img.Source = new BitmapImage(new Uri("/OPC.AutoWeighingSystem;component/Images/ManualButton3.png", UriKind.RelativeOrAbsolute));
                            n = 0;
                        }
                        // Only the first record with a matching name is used.
                        break;
                    }
                }
            }
            catch (Exception ex) { Log.GetIns().WriteErrorLog(ex, Log.LogType.系统); }
        }

        /// <summary>
        ///  绑定list
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="ListName"></param>
        private void bindList(Channel<Group<Item>> channel, string ListName)
        {
            Group<Item> g = new Group<Item>();
            try
            {
                g = channel.ListItems.Where(n => n.Name == ListName).FirstOrDefault();
                // With no group of that name, the method returns before clearing, so the previous
                // contents of the list are kept.
                if (g == null) return;

                SystemConfig s;
                switch (ListName)
                {
                    case "listManualP":
                        // Clearing first keeps a rebind from duplicating records.
                        listManualP.Clear();
                        break;
                }

                foreach (Item item in g.ListItems)
                {
                    s = new SystemConfig();
                    // Only identity and format are copied here. Value is filled in later by
                    // DataChangeEventHandler.
                    s.ItemName = item.Name;

                    s.ClientHandle = item.ClientHandle;
                    s.ServerHandle = item.ServerHandle;
                    s.ShowMassage = item.Name;
                    s.DecimalDigit = item.DecimalDigit;
                    s.Type = item.Type;
                    s.Byte = item.Byte;
                    switch (ListName)
                    {
                        case "listManualP":
                            listManualP.Add(s);
                            break;
                    }
                }

            }
            catch (Exception ex) { Log.GetIns().WriteErrorLog(ex, Log.LogType.系统); }
        }

        #region 写系列动作
        /// <summary>
        /// 进料阀操作
        /// </summary>
        /// <param name="sender">按钮</param>
        private void imgIntakeValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                string tag = img.Tag.ToString();
                // The valve number comes from the last two characters of the Tag. For example, a
                // Tag ending in "07" gives 7, which maps to IntakeValveStatus[6]. A Tag shorter
                // than two characters or ending in non-digits throws, and the exception is shown
                // in a message box.
                this.WriteIntakeValveStatus(int.Parse(tag.Substring(tag.Length - 2, 2)), tag);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); Log.GetIns().WriteErrorLog(ex, Log.LogType.系统); }
        }

        /// <summary>
        /// WriteIntakeValveStatus 写进料阀状态
        /// </summary>
        /// <param name="i">编号</param>
        /// <param name="s">状态</param>
        private void WriteIntakeValveStatus(int i, string s)
        {
            try
            {
                // Interlock check. If valve 3 is open, clicking valve 5 is refused, while clicking
                // valve 3 goes on to close it.
                if (HasWorkingIntakeValve && !IntakeValveStatus[i - 1])//是否已有打开的进料阀
                {
                    string w = Application.Current.FindResource("M005") == null ? "请先关闭其他打开的进料阀" : Application.Current.FindResource("M005").ToString();
                    MessageBox.Show(w);
                    return;
                }
                int areaNo = 0, BucketNo = 0;
                // The lookup must return exactly one row mapping this scale and pipe number to an
                // area and a PLC bucket. Zero rows or several rows abort the write.
                DataTable dt=bm.GetBucketNoForManualMode(int.Parse(ScaleNo), i);
                if (dt.Rows.Count != 1)
                {
                    string sMessage = Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("M006").ToString();
                    MessageBox.Show(sMessage);
                    return;
                }
                // Non-numeric column values throw here. The exception is logged and nothing is
                // written.
                areaNo = int.Parse(dt.Rows[0]["AreaNo"].ToString());
                BucketNo = int.Parse(dt.Rows[0]["PlcBucketNo"].ToString());
                // A usable mapping needs an area of 0 or more and a bucket of 1 or more.
                if (areaNo < 0 || BucketNo < 1)
                {
                    string sMessage = Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("M006").ToString();
                    MessageBox.Show(sMessage);
                    return;
                }

                List<Item> lstDW = new List<Item>();
                Item item;
                // True means "open" and false means "close". The result is false only when the
                // clicked valve is the one already open. That value is written to the valve item.
                bool BuyaoCunChu = !(HasWorkingIntakeValve && IntakeValveStatus[i - 1]);
                if (!BuyaoCunChu)//不需要保存则表示为已关阀
                {
                    // When a valve closes, area and bucket are written as 0.
                    areaNo = 0;
                    BucketNo = 0;
                }

                // Builds fresh Items for the clicked valve, AreaNo and BucketNo, carrying only the
                // handle, format and new value. The group's own items are not modified.
                foreach (Item f in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    if (f.Name == s)
                    {
                        item = new Item();
                        item.ClientHandle = f.ClientHandle;
                        item.DecimalDigit = f.DecimalDigit;
                        item.Byte = f.Byte;
                        item.Value = BuyaoCunChu;
                        lstDW.Add(item);
                    }
                    if (f.Name == "AreaNo")
                    {
                        item = new Item();
                        item.ClientHandle = f.ClientHandle;
                        item.DecimalDigit = f.DecimalDigit;
                        item.Byte = f.Byte;
                        item.Value = areaNo;
                        lstDW.Add(item);
                    }
                    if (f.Name == "BucketNo")
                    {
                        item = new Item();
                        item.ClientHandle = f.ClientHandle;
                        item.DecimalDigit = f.DecimalDigit;
                        item.Byte = f.Byte;
                        item.Value = BucketNo;
                        lstDW.Add(item);
                    }
                }
                IOPCGroupManualP.AsyncWrite(lstDW.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
                // Local flags are set right away only on open, so a second click before the next
                // callback reads as a close. A close is left to the next data-change repaint to
                // clear.
                if (BuyaoCunChu)
                {
                    HasWorkingIntakeValve = true;
                    IntakeValveStatus[i - 1] = true;
                }
            }
            catch (Exception ex) { Log.GetIns().WriteErrorLog(ex, Log.LogType.系统); }
        }

        /// <summary>
        /// 其他气動閥操作
        /// </summary>
        /// <param name="sender">按钮</param>
        private void imgOtherValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                string tag = img.Tag.ToString();
                // Each Tag toggles against its cached state. Tags not listed here are ignored.
                switch (tag)
                {
                    case "AirMachine":
                        WriteOtherValveStatus(tag, AirMachineStatus); //生产机状态
                        break;
                    case "BlowdownValve":
                        WriteOtherValveStatus(tag, BlowdownValveStatus); //表斗放出阀
                        break;
                    case "ValveToA_P":
                        WriteOtherValveStatus(tag, ValveToAStatus);    //至1#称
                        break;
                    case "ValveToB_P":
                        WriteOtherValveStatus(tag, ValveToBStatus);  //至2/3#称
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); Log.GetIns().WriteErrorLog(ex, Log.LogType.系统); }
        }

        /// <summary>
        /// WriteOtherValveStatus 写其他动作按钮状态
        /// </summary>
        /// <param name="s">设备名称</param>
        /// <param name="b">开关状态</param>
        private void WriteOtherValveStatus(string s, Boolean b)
        {
            try
            {
                List<Item> lstDW = new List<Item>();
                Item item;
                // The first item with the given name gets the inverted state. If no item matches,
                // an empty array is still passed to AsyncWrite.
                foreach (Item m in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    if (m.Name == s)
                    {
                        item = new Item();
                        item.ClientHandle = m.ClientHandle;
                        item.DecimalDigit = m.DecimalDigit;
                        item.Byte = m.Byte;
                        item.Value = !b;
                        lstDW.Add(item);
                        break;
                    }
                }
                IOPCGroupManualP.AsyncWrite(lstDW.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
            }
            catch (Exception ex) { Log.GetIns().WriteErrorLog(ex, Log.LogType.系统); }
        }

        /// <summary>
        /// 所有動作置為关
        /// </summary>
        /// <returns></returns>
        public void OffButtonStatus()
        {
            try
            {
                if (IOPCGroupManualP == null) return;
                List<Item> lstDW = new List<Item>();
                Item item;
                // Every item whose Byte is 0 is reset, and each is written the string "0" rather
                // than a bool.
                foreach (Item m in IOPCGroupManualP.DeviceGroup.ListItems.Where(n => n.Byte == 0))
                {
                    item = new Item();
                    item.ClientHandle = m.ClientHandle;
                    item.DecimalDigit = m.DecimalDigit;
                    item.Byte = m.Byte;
                    item.Value = "0";
                    lstDW.Add(item);
                }
                IOPCGroupManualP.AsyncWrite(lstDW.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
            }
            catch (Exception ex) { Log.GetIns().WriteErrorLog(ex, Log.LogType.系统); }
        }
        #endregion

        /// <summary>
        /// UserControl_Unloaded
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading the control always tears down its OPC group.
            Closed();
        }

        /// <summary>
        /// 关闭即时回传客户端
        /// </summary>
        public void Closed()
        {
            try
            {
                // The group's existence is checked first, so a repeated call after removal does
                // nothing.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_" + DeviceGroupName))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_" + DeviceGroupName);
                }
            }
            catch (Exception ex) { Log.GetIns().WriteErrorLog(ex, Log.LogType.系统); }
        }
    }

}
