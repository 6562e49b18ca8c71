/*
 * Runs a manual-control panel for one scale. It builds a list of tag entries from a named item
 * group on the device channel and subscribes an OPC group for those tags. Data-change callbacks
 * copy each tag's boolean value into that list, then repaint the valve images on the UI thread and
 * cache the valve states. Click handlers read the cached states to decide what to write back
 * through AsyncWrite: another intake valve cannot be opened while one is open, and opening a valve
 * also writes the area and bucket numbers looked up for that scale. Unloading the control removes
 * the OPC group from the server.
 */
using AutoScale.BLL.AWS;
using Common;
using OPC.AutoWeighingSystem.Business.Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DeviceService;
using DeviceService.Device;
using System.Data;
using DeviceService.NetWork.ReceiveEvent;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;


namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// ucManualInterfaceP1Ex.xaml 的交互逻辑
    /// </summary>
    public partial class ucManualInterfaceP1Ex : UserControl
    {
        #region P2_Common

        SystemSetting systemSetting;
        IOPCServer IOPCServer;
        Channel<Group<Item>> IDeviceChannel;

        /// <summary>
        /// Binding list rebuilt by bindList from the channel's "listManualP" item group; each
        /// entry's Value is filled only by DataChangeEventHandler, matched on ClientHandle.
        /// </summary>
        List<OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemConfig> listManualP = new List<OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemConfig>();

        /// <summary>
        /// Group created in InitLoad; it stays null if creation never happens, and OffButtonStatus
        /// checks for that.
        /// </summary>
        IOPCGroup IOPCGroupManualP;
        
        String ScaleNo = String.Empty;
        /// <summary>
        /// Set in InitLoad from ScaleNo; the server-side group key is the channel name, "_" and
        /// this value, and Closed uses the same key.
        /// </summary>
        String DeviceGroupName = String.Empty;

        B_MainForm bm = new B_MainForm();
        /// <summary>
        /// True when the last repaint counted at least one open intake valve;
        /// WriteIntakeValveStatus also sets it right after an open command.
        /// </summary>
        Boolean HasWorkingIntakeValve = false;
        /// <summary>
        /// Twelve slots indexed by valve number minus one; bindUI fills children of gdIntakeValve1
        /// from slot 0 and children of gdIntakeValve2 from slot 6.
        /// </summary>
        Boolean[] IntakeValveStatus = new Boolean[12];
        /// <summary>
        /// These three flags hold the last painted state of the single valves;
        /// imgOtherValve_MouseLeftButtonDown writes the opposite of the stored value.
        /// </summary>
        Boolean AirMachineStatus;
        Boolean BlowdownValveStatus;
        Boolean RelayTankBlowdownValveStatus;

        ScaleRealTimeNotify RealTimeValue;

        #endregion

        #region P2_Function

        /// <summary>
        /// Designer constructor: it leaves the server, channel, settings and group unset and does
        /// not run InitLoad.
        /// </summary>
        public ucManualInterfaceP1Ex()
        {
            InitializeComponent();
        }

        public ucManualInterfaceP1Ex(IOPCServer IOPCServer, Channel<Group<Item>> IDeviceChannel, SystemSetting systemSetting, ScaleRealTimeNotify RealTimeValue, String scaleNo)
        {
            InitializeComponent();

            this.IOPCServer = IOPCServer;
            this.IDeviceChannel = IDeviceChannel;
            this.systemSetting = systemSetting;
            this.ScaleNo = scaleNo;
            this.RealTimeValue = RealTimeValue;

            // Must run after the fields above are assigned, because InitLoad reads IOPCServer,
            // IDeviceChannel and ScaleNo.
            InitLoad();
        }

        void InitLoad()
        {
            try
            {
                ScaleValue.DataContext = RealTimeValue;
                middleScaleValue.DataContext = RealTimeValue;

                // Scale number "1" selects "MS_ManualMode"; any other value, including an empty
                // string, selects "AS_ManualMode".
                DeviceGroupName = ScaleNo == "1" ? "MS_ManualMode" : "AS_ManualMode";
                // A group left on the server under the same key is removed first, so the new
                // subscription does not collide with it.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_" + DeviceGroupName))
                {
                    // The list is rebuilt and the group created only when removal returns true;
                    // otherwise IOPCGroupManualP stays as it was.
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_" + DeviceGroupName))
                    {
                        // The list must be filled before the group is created, because data-change
                        // callbacks from the new group are matched against its entries.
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
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.Error);
            }
        }

        /// <summary>
        /// Subscription callback. For each list entry, it copies BooleanValue from every incoming
        /// item with the same ClientHandle, so a later duplicate wins. A null batch changes nothing
        /// and triggers no repaint.
        /// </summary>
        void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            try
            {
                if (values != null)
                {
                    foreach (OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemConfig s in listManualP)
                    {
                        foreach (Item i in values)
                        {
                            if (s.ClientHandle == i.ClientHandle)
                            {
                                s.Value = i.BooleanValue;
                            }
                        }
                    }

                    // The whole list is repainted, not only the changed entries, so the cached
                    // valve flags always reflect every tag known so far.
                    bindUI(listManualP);
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.Error);
            }
        }

        /// <summary>
        /// UIIU显示状态
        /// </summary>
        void bindUI(List<OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemConfig> lsc)
        {
            try
            {
                // Invoke runs the repaint synchronously on the control's dispatcher thread, so the
                // callback thread waits until images and flags are updated.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    int n = 0;
                    int total = 0;
                    int i;
                    Image img;
                    //  进料管道图片
                    for (i = 0; i < gdIntakeValve1.Children.Count; i++)
                    {
                        n = 0;
                        // Every child of the valve grids must be an Image whose Tag names a list
                        // entry, or the cast and the Tag lookup throw and the whole repaint goes
                        // to the catch.
                        img = (Image)gdIntakeValve1.Children[i];
                        BindReadValue(lsc, img, ref n);
                        IntakeValveStatus[i] = n == 1;
                        // Example: if child 2 of the first grid and child 0 of the second grid
                        // report true, slots 2 and 6 become true, total is 2, and
                        // HasWorkingIntakeValve becomes true.
                        total += n;
                    }
                    for (i = 0; i < gdIntakeValve2.Children.Count; i++)
                    {
                        n = 0;
                        img = (Image)gdIntakeValve2.Children[i];
                        BindReadValue(lsc, img, ref n);
                        IntakeValveStatus[i + 6] = n == 1;
                        total += n;
                    }
                    HasWorkingIntakeValve = total > 0;

                    //  空压机
                    n = 0;
                    BindReadValue(lsc, imgAirMachine, ref n);
                    // n is reset before each single-valve lookup, so a missing tag reads as closed
                    // instead of inheriting the previous result.
                    AirMachineStatus = n > 0;
                    //  放料阀
                    n = 0;
                    BindReadValue(lsc, imgBlowdownWeighingTank, ref n);
                    BlowdownValveStatus = n > 0;
                    //  中转桶放料阀
                    n = 0;
                    BindReadValue(lsc, imgBlowdownRelayTank, ref n);
                    RelayTankBlowdownValveStatus = n > 0;
                }));
            }
            catch (Exception error)
            {

                Log.GetIns().WriteErrorLog(error, Log.LogType.Error);
            }
        }
        
        /// <summary>
        /// Looks up the first list entry whose ItemName equals the image Tag. It shows
        /// ManualButton4 and sets n to 1 when that entry's Value is true, and shows ManualButton3
        /// and sets n to 0 otherwise. With no matching entry, the image is left unchanged and n
        /// stays 0.
        /// </summary>
        void BindReadValue(List<OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemConfig> lsc, Image img, ref Int32 n)
        {
            try
            {
                n = 0;
                foreach (OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemConfig s in lsc)
                {
                    if (s.ItemName == img.Tag.ToString())
                    {
                        // Value is cast directly to bool, so an entry not yet filled by a callback
                        // throws here; the catch logs it and n keeps 0.
                        if ((bool)s.Value)
                        {
                            img.Source = new BitmapImage(new Uri("/OPC.AutoWeighingSystem;component/Images/ManualButton4.png", UriKind.RelativeOrAbsolute));
                            n = 1;
                        }
                        else
                        {
                            img.Source = new BitmapImage(new Uri("/OPC.AutoWeighingSystem;component/Images/ManualButton3.png", UriKind.RelativeOrAbsolute));
                            n = 0;
                        }
                        break;
                    }
                }
            }
            catch (Exception error)
            {

                Log.GetIns().WriteErrorLog(error, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 绑定配置表
        /// </summary>
        /// <param name="channel">通道</param>
        /// <param name="ListName">配置表名称</param>
        void bindList(Channel<Group<Item>> channel, string ListName)
        {
            try
            {
                //  获取相应的组
                var grouplist = channel.ListItems.Where(n => n.Name == ListName).FirstOrDefault();
                if (grouplist == null)
                {
                    return;
                }

                switch (ListName)
                {
                    case "listManualP":
                        // The list is cleared only after the group has been found, so a failed
                        // lookup never empties an already bound list.
                        listManualP.Clear();
                        break;
                }

                OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemConfig sc;
                //  循环当前组中的通道，构建绑定表
                foreach (Item item in grouplist.ListItems)
                {
                    sc = new OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemConfig();
                    sc.ItemName = item.Name;
                    sc.ClientHandle = item.ClientHandle;
                    sc.ServerHandle = item.ServerHandle;
                    // The display text is the item name itself, and Value is left unset until the
                    // first data-change callback.
                    sc.ShowMassage = item.Name;
                    sc.DecimalDigit = item.DecimalDigit;
                    sc.Type = item.Type;
                    sc.Byte = item.Byte;

                    switch (ListName)
                    {
                        case "listManualP":
                            listManualP.Add(sc);
                            break;
                    }
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.Error);
            }
        }

        #endregion

        #region P2_ClickEvent

        private void imgIntakeValve_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                String ImageName = img.Tag.ToString();
                // The valve number is read from the last two characters of the Tag; for example, a
                // Tag ending in "07" gives valve 7, which maps to IntakeValveStatus[6]. A Tag that
                // is shorter or not numeric throws here and is shown in a message box.
                WriteIntakeValveStatus(Int32.Parse(ImageName.Substring(ImageName.Length - 2, 2)), ImageName);
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message);
                Log.GetIns().WriteErrorLog(error, Log.LogType.Error);
            }
        }

        void WriteIntakeValveStatus(Int32 i, String s)
        {
            try
            {
                String message;
                // Opening is refused while any other intake valve is open; clicking the open valve
                // itself passes through so that it can be closed.
                if (HasWorkingIntakeValve && !IntakeValveStatus[i - 1])
                {
                    // Each message falls back to built-in text when the resource lookup returns
                    // null.
                    message = Application.Current.FindResource("M005") == null ? "请先关闭其他打开的进料阀" : Application.Current.FindResource("M005").ToString();
                    MessageBox.Show(message);
                    return;
                }

                Int32 AreaNo = 0, BucketNo = 0;                

                // Exactly one row must map this scale number and valve number to an area and a
                // bucket. The lookup runs even when the valve is being closed, so a missing
                // mapping also blocks closing.
                DataTable dt = bm.GetBucketNoForManualMode(Int32.Parse(ScaleNo), i);
                if (dt.Rows.Count != 1)
                {
                    message = Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("M006").ToString();
                    MessageBox.Show(message);
                    return;
                }
                else
                { 
                    AreaNo = Int32.Parse(dt.Rows[0]["AreaNo"].ToString());
                    BucketNo = Int32.Parse(dt.Rows[0]["PlcBucketNo"].ToString());
                    // Area 0 is accepted while bucket numbers start at 1; negative areas and
                    // buckets below 1 abort without writing anything.
                    if (AreaNo < 0 || BucketNo < 1)
                    {
                        message = Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("M006").ToString();
                        MessageBox.Show(message);
                        return;
                    }
                }

                List<Item> items = new List<Item>();
                Item item;

                // The result is true when the valve is being opened and false when the clicked
                // valve is already open. Example: with valve 3 open, clicking valve 3 gives false,
                // and the writes are false, area 0 and bucket 0.
                Boolean SwitchValue = !(HasWorkingIntakeValve && IntakeValveStatus[i - 1]);
                if (!SwitchValue)
                {
                    AreaNo = 0;
                    BucketNo = 0;
                }

                // Every group item named after the valve Tag, "AreaNo" or "BucketNo" gets a write
                // entry, so all three values go to the server in one AsyncWrite batch.
                foreach (Item it in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    if (it.Name == s)
                    {
                        item = new Item();
                        item.ClientHandle = it.ClientHandle;
                        item.DecimalDigit = it.DecimalDigit;
                        item.Byte = it.Byte;
                        item.Value = SwitchValue;
                        items.Add(item);
                    }
                    if (it.Name == "AreaNo")
                    {
                        item = new Item();
                        item.ClientHandle = it.ClientHandle;
                        item.DecimalDigit = it.DecimalDigit;
                        item.Byte = it.Byte;
                        item.Value = AreaNo;
                        items.Add(item);
                    }
                    if (it.Name == "BucketNo")
                    {
                        item = new Item();
                        item.ClientHandle = it.ClientHandle;
                        item.DecimalDigit = it.DecimalDigit;
                        item.Byte = it.Byte;
                        item.Value = BucketNo;
                        items.Add(item);
                    }
                }

                IOPCGroupManualP.AsyncWrite(items.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);

                // Flags are set at once after an open command so that a click on another valve is
                // refused before the next callback confirms the change. Closing leaves the flags
                // for bindUI to clear when the data change arrives.
                if (SwitchValue)
                {
                    HasWorkingIntakeValve = true;
                    IntakeValveStatus[i - 1] = true;
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.Error);
            }
        }

        private void imgOtherValve_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;

                String ImageName = img.Tag.ToString();
                // Tags other than the three listed are ignored. Each case passes the last painted
                // state so the write toggles it.
                switch (ImageName)
                {
                    case "AirMachine":
                        WriteOtherValveStatus(ImageName, AirMachineStatus);
                        break;
                    case "BlowdownValve":
                        WriteOtherValveStatus(ImageName, BlowdownValveStatus);
                        break;
                    case "RelayTankBlowdownValve":
                        WriteOtherValveStatus(ImageName, RelayTankBlowdownValveStatus);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message);
                Log.GetIns().WriteErrorLog(error, Log.LogType.Error);
            }
        }

        void WriteOtherValveStatus(String s, Boolean b)
        {
            try
            {
                List<Item> items = new List<Item>();
                Item item;

                // Only the first item whose Name matches is written. If none matches, AsyncWrite
                // still runs with an empty array.
                foreach (Item it in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    if (it.Name == s)
                    {
                        item = new Item();
                        item.ClientHandle = it.ClientHandle;
                        item.DecimalDigit = it.DecimalDigit;
                        item.Byte = it.Byte;
                        item.Value = !b;
                        items.Add(item);
                        break;
                    }
                }

                IOPCGroupManualP.AsyncWrite(items.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.Error);
            }
        }

        /// <summary>
        /// Sends "0" to every item in the group whose Byte is 0, as one batch. It returns early
        /// when InitLoad never created the group.
        /// </summary>
        public void OffButtonStatus()
        {
            try
            {
                if (IOPCGroupManualP == null)
                    return;

                List<Item> items = new List<Item>();
                Item item;
                foreach (Item it in IOPCGroupManualP.DeviceGroup.ListItems.Where(n => n.Byte == 0))
                {
                    item = new Item();
                    item.ClientHandle = it.ClientHandle;
                    item.DecimalDigit = it.DecimalDigit;
                    item.Byte = it.Byte;
                    item.Value = "0";
                    items.Add(item);
                }
                IOPCGroupManualP.AsyncWrite(items.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);

            }
            catch (Exception error)
            {

                Log.GetIns().WriteErrorLog(error, Log.LogType.Error);

            }
        }

        /// <summary>
        /// Removing the group here ends the subscription tied to this control when it leaves the
        /// visual tree.
        /// </summary>
        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Closed();
        }

        /// <summary>
        /// Public so that owners can release the group without waiting for Unloaded. It uses the
        /// same key as InitLoad and only removes a group that exists.
        /// </summary>
        public void Closed()
        {
            try
            {
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_" + DeviceGroupName))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_" + DeviceGroupName);
                }
            }
            catch (Exception error)
            {

                Log.GetIns().WriteErrorLog(error, Log.LogType.Error);
            }
        }

        #endregion

    }
}
