/*
 * Shows one scale's manual-mode valve panel and lets the operator toggle valves by clicking their
 * images. The constructor picks an OPC group name from the scale number, rebuilds listManualP from
 * the matching channel group and subscribes a fresh OPC group. Each data-change callback copies
 * the new boolean values into listManualP and redraws every image on the UI thread, which also
 * refreshes the status fields the click handlers read. A click writes the opposite of that last
 * reported state back through AsyncWrite, and intake valves also send the area and bucket found
 * for their pipe. Unloading removes the group again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using AutoScale.Model.AWS;
using System.Windows.Input;
using AutoScale.BLL.AWS;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using System.Data;
using System.Linq;
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.NetWork.ReceiveEvent;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using System.Windows.Threading;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// ucManualInterfaceL3Ex.xaml 的交互逻辑
    /// </summary>

    #region 手动模式 详细页面
    public partial class ucManualInterfaceL3Ex : UserControl
    {
        SystemSetting systemSetting;
        IOPCServer IOPCServer;
        Channel<Group<Item>> IDeviceChannel;
        IOPCGroup IOPCGroupManualP;
        /// <summary>
        /// Tag snapshots built by bindList from the channel group; the data-change handler
        /// overwrites their Value and bindUI looks them up by ItemName.
        /// </summary>
        List<SystemConfig> listManualP = new List<SystemConfig>();
        /// <summary>
        /// These flags hold the last state bindUI read for each non-intake valve; the click handler
        /// writes their inverse, so a click before the first data change sends true.
        /// </summary>
        bool BlowdownValveStatus;
        bool RelayTankBlowdownValveStatus;
        bool AirBlowingValveForLiquidStatus;
        bool ValveToAStatus;
        bool ValveToBStatus;
        string ScaleNo = string.Empty;
        string DeviceGroupName = string.Empty;
        /// <summary>
        /// Set in bindUI when any of the eight intake images shows open; WriteIntakeValveStatus
        /// uses it to allow only one open intake valve at a time.
        /// </summary>
        private bool HasWorkingIntakeValve = false;
        /// <summary>
        /// Indexes 0–3 belong to the images of gdIntakeValve1 and 4–7 to gdIntakeValve2, so each
        /// grid may hold at most four images; a clicked tag ending in NN maps to index NN - 1.
        /// </summary>
        private bool[] IntakeValveStatus = new bool[4 * 2];
        /// <summary>
        /// Used only for the bucket lookup when an intake valve is clicked.
        /// </summary>
        B_MainForm bm = new B_MainForm();
        private ScaleRealTimeNotify RealTimeValue;

        /// <summary>
        /// Builds only the UI; no OPC group is created, so IOPCGroupManualP stays null.
        /// </summary>
        public ucManualInterfaceL3Ex()
        {
            InitializeComponent();
        }

        public ucManualInterfaceL3Ex(IOPCServer IOPCServer, Channel<Group<Item>> IDeviceChannel, SystemSetting systemSetting,ScaleRealTimeNotify RealTimeValue, string scaleNo)
        {
            InitializeComponent();
            this.IOPCServer = IOPCServer;
            this.IDeviceChannel = IDeviceChannel;
            this.systemSetting = systemSetting;
            this.ScaleNo = scaleNo;
            this.RealTimeValue = RealTimeValue;
            // InitLoad reads ScaleNo, IOPCServer and IDeviceChannel, so all of them must be
            // assigned before it runs.
            InitLoad();
        }

        private void InitLoad()
        {
            try
            {
                this.ScaleValue.DataContext = this.RealTimeValue;
                this.middleScaleValue.DataContext = this.RealTimeValue;
                // Only scale numbers "1", "2" and "3" select a group name; any other value leaves
                // DeviceGroupName empty.
                switch (ScaleNo)
                {
                    case "1": DeviceGroupName = "MS_ManualMode"; break;
                    case "2": DeviceGroupName = "AS_ManualMode"; break;
                    case "3": DeviceGroupName = "LS_ManualMode"; break;
                }
                // An existing group of the same channel-prefixed name is removed first; when
                // RemoveGroup returns false nothing is rebuilt and IOPCGroupManualP stays null.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_" + DeviceGroupName))
                {
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_" + DeviceGroupName))
                    {
                        // bindList runs before CreateGroup so listManualP is already filled when
                        // data-change callbacks start.
                        bindList(this.IDeviceChannel, DeviceGroupName);
                        this.IOPCGroupManualP = this.IOPCServer.CreateGroup(IDeviceChannel, DeviceGroupName, new DeviceService.NetWork.ReceiveEvent.DataChangeEventHandler(DataChangeEventHandler));
                    }
                }
                else
                {
                    bindList(this.IDeviceChannel, DeviceGroupName);
                    this.IOPCGroupManualP = this.IOPCServer.CreateGroup(IDeviceChannel, DeviceGroupName, new DeviceService.NetWork.ReceiveEvent.DataChangeEventHandler(DataChangeEventHandler));
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ConfigLog);
            }
        }

        /// <summary>
        /// Matches incoming items to listManualP by ClientHandle and gives every matching entry
        /// item2.BooleanValue, whatever the tag's type; a null batch is ignored without redrawing.
        /// </summary>
        private void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            try
            {
                if (values != null)
                {
                    foreach (SystemConfig item in listManualP)
                    {
                        foreach (var item2 in values)
                        {
                            if (item.ClientHandle == item2.ClientHandle)
                            {
                                item.Value = item2.BooleanValue;
                            }
                        }
                    }
                    // The whole list is redrawn after every batch, not only the changed entries,
                    // so the status fields are rebuilt from all last known values.
                    bindUI(listManualP);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ConfigLog);
            }
        }

        private void bindUI(List<SystemConfig> lsc)
        {
            try
            {
                // Dispatcher.Invoke runs the image updates on the UI thread and blocks the caller
                // until they finish, so it works whichever thread raises the data-change event.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    int n = 0;
                    int openCount = 0;
                    // Each image's Tag names its tag; n comes back 1 when that tag is true, and
                    // openCount totals the open intake valves of both grids.
                    for (int i = 0; i < gdIntakeValve1.Children.Count; i++)
                    {
                        n = 0;
                        Image img = (Image)gdIntakeValve1.Children[i];
                        //绑定显示图片
                        BindReadValue(lsc, img, ref n);
                        IntakeValveStatus[i] = n == 1;
                        openCount += n;
                    }

                    for (int i = 0; i < gdIntakeValve2.Children.Count; i++)
                    {
                        n = 0;
                        Image img = (Image)gdIntakeValve2.Children[i];
                        //绑定显示图片
                        BindReadValue(lsc, img, ref n);
                        // Second-grid images are stored after the four first-grid slots, e.g. its
                        // third image (i = 2) goes to index 6.
                        IntakeValveStatus[i+4] = n == 1;
                        openCount += n;
                    }
                    // Recomputed from feedback on every batch, so a local true set by
                    // WriteIntakeValveStatus is replaced by what the device reports.
                    HasWorkingIntakeValve = openCount > 0;
                    n = 0;
                    BindReadValue(lsc, imgBlowdownWeighingTank, ref n);
                    BlowdownValveStatus = (n > 0);

                    n = 0;
                    BindReadValue(lsc, imgBlowdownRelayTank, ref n);
                    RelayTankBlowdownValveStatus = (n > 0);

                    n = 0;
                    BindReadValue(lsc, imgAirBlowingValveForLiquid, ref n);
                    AirBlowingValveForLiquidStatus = (n > 0);

                    n = 0;
                    BindReadValue(lsc, imgValveToA, ref n);
                    ValveToAStatus = (n > 0);

                    n = 0;
                    BindReadValue(lsc, imgValveToB, ref n);
                    ValveToBStatus = (n > 0);
                }));
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ConfigLog);
            }
        }

        /// <summary>
        /// Finds the first entry whose ItemName equals the image's Tag and swaps the image between
        /// two button pictures by its boolean Value, returning 1 in n for true; with no matching
        /// entry the image is left as it is.
        /// </summary>
        private void BindReadValue(List<SystemConfig> lsc,Image img, ref int n)
        {
            try
            {
                // Reset first so a tag with no entry counts as closed.
                n = 0;
                foreach (SystemConfig item in lsc)
                {
                    if (item.ItemName == img.Tag.ToString())
                    {
                        if ((bool)item.Value)
                        {
                            img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/OPC.AutoWeighingSystem;component/Images/ManualButton4.png", UriKind.RelativeOrAbsolute));
                            n = 1;
                        }
                        else
                        {
                            img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/OPC.AutoWeighingSystem;component/Images/ManualButton3.png", UriKind.RelativeOrAbsolute));
                            n = 0;
                        }
                        // Only the first matching entry is used.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ConfigLog);
            }
        }

        /// <summary>
        /// Replaces listManualP with one entry per item of the channel group named ListName,
        /// copying the handles and format fields later needed for matching and display; when no
        /// such group exists the old list is kept.
        /// </summary>
        private void bindList(Channel<Group<Item>> channel, string ListName)
        {
            try
            {
                Group<Item> item = channel.ListItems.Where(n => n.Name == ListName).FirstOrDefault();
                if (item == null)
                    return;
                listManualP.Clear();
                foreach (var item2 in item.ListItems)
                {
                    SystemConfig sc = new SystemConfig();
                    sc.ItemName = item2.Name;
                    sc.ClientHandle = item2.ClientHandle;
                    sc.ServerHandle = item2.ServerHandle;
                    sc.ShowMassage = item2.Name;
                    sc.DecimalDigit = item2.DecimalDigit;
                    sc.Type = item2.Type;
                    sc.Byte = item2.Byte;
                    listManualP.Add(sc);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ConfigLog);
            }
        }

        /// <summary>
        /// The last two characters of the tag are the valve number, e.g. a tag ending in "07" gives
        /// 7; a tag that does not end in two digits throws and the message is shown.
        /// </summary>
        private void imgIntakeValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                string s = img.Tag.ToString();
                int i = int.Parse(s.Substring(s.Length - 2, 2));

                WriteIntakeValveStatus(i, s);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ConfigLog);
            }
        }

        /// <summary>
        /// Toggles intake valve i (1-based) by writing the valve tag together with AreaNo and
        /// BucketNo in one AsyncWrite. Every click, opening or closing, needs exactly one bucket
        /// match with AreaNo ≥ 0 and BucketNo ≥ 1, and opening is refused while another intake
        /// valve is open.
        /// </summary>
        private void WriteIntakeValveStatus(int i, string s)
        {
            try
            {
                // Clicking a closed valve while another is open is refused; clicking the open
                // valve itself passes so it can be closed.
                if (HasWorkingIntakeValve && !IntakeValveStatus[i - 1])
                {
                    string msg = System.Windows.Application.Current.FindResource("M005") == null ? "请先关闭其他打开的进料阀" : System.Windows.Application.Current.FindResource("M005").ToString();
                    MessageBox.Show(msg);
                    return;
                }

                int areaNo = 0;
                int bucketNo = 0;
                // The row count must be exactly one: no match and several matches both stop the
                // write.
                DataTable dt = bm.GetBucketNoForManualMode(int.Parse(ScaleNo), i);//根据料桶类型反查当前料桶
                if (dt.Rows.Count != 1)
                {
                    string msg = System.Windows.Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : System.Windows.Application.Current.FindResource("M006").ToString();
                    MessageBox.Show(msg);
                    return;
                }
                areaNo = int.Parse(dt.Rows[0]["AreaNo"].ToString());
                bucketNo = int.Parse(dt.Rows[0]["PlcBucketNo"].ToString());
                if (areaNo < 0 || bucketNo < 1)
                {
                    string msg = System.Windows.Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : System.Windows.Application.Current.FindResource("M006").ToString();
                    MessageBox.Show(msg);
                    return;
                }

                List<Item> ListItemValveToA = new List<Item>();
                Item item;
                //0是关闭,1是打开
                bool status = (!HasWorkingIntakeValve||IntakeValveStatus[i - 1]) ? !IntakeValveStatus[i - 1] : true;
                //当前进料阀关闭时,            
                if (!status)
                { 
                    // After the guard above, status is simply the opposite of this valve's last
                    // state: true when no valve is open, false when this valve is open; closing
                    // then sends 0 for the area and bucket numbers.
                    areaNo = 0;
                    bucketNo = 0;
                }
                // Scans the whole group so the valve, AreaNo and BucketNo items are collected in
                // one pass; each found tag becomes a new Item carrying only the handle, format
                // fields and the value to write.
                foreach (var item3 in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    if (item3.Name == s)
                    {
                        item = new Item();
                        item.ClientHandle = item3.ClientHandle;
                        item.DecimalDigit = item3.DecimalDigit;
                        item.Byte = item3.Byte;
                        item.Value = status;
                        ListItemValveToA.Add(item);
                    }
                    if (item3.Name == "AreaNo")
                    {
                        item = new Item();
                        item.ClientHandle = item3.ClientHandle;
                        item.DecimalDigit = item3.DecimalDigit;
                        item.Byte = item3.Byte;
                        item.Value = areaNo;
                        ListItemValveToA.Add(item);
                    }
                    if (item3.Name == "BucketNo")
                    {
                        item = new Item();
                        item.ClientHandle = item3.ClientHandle;
                        item.DecimalDigit = item3.DecimalDigit;
                        item.Byte = item3.Byte;
                        item.Value = bucketNo;
                        ListItemValveToA.Add(item);
                    }
                }
                IOPCGroupManualP.AsyncWrite(ListItemValveToA.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
                // On opening, the local flags are set at once so a quick click on another valve is
                // refused before feedback arrives; on closing they are left for the next data
                // change to clear.
                if (status)
                {
                    HasWorkingIntakeValve = true;
                    IntakeValveStatus[i - 1] = true;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ConfigLog);
            }
        }

        /// <summary>
        /// The tag picks which last-reported state to invert; tags not listed here do nothing.
        /// </summary>
        private void imgOtherValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                string s = img.Tag.ToString();
                switch (s)
                {
                    case "AirBlowingValveForLiquid":WriteOtherValveStatus(s, AirBlowingValveForLiquidStatus);break;
                    case "BlowdownValve": WriteOtherValveStatus(s, BlowdownValveStatus); break;
                    case "RelayTankBlowdownValve": WriteOtherValveStatus(s, RelayTankBlowdownValveStatus); break;
                    case "ValveToA_L": WriteOtherValveStatus(s, ValveToAStatus); break;
                    case "ValveToB_L": WriteOtherValveStatus(s, ValveToBStatus); break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ConfigLog);
            }
        }

        /// <summary>
        /// Writes !b to the first item named s; b is the state last read by bindUI, so the click
        /// toggles the valve relative to the reported feedback.
        /// </summary>
        private void WriteOtherValveStatus(string s, bool b)
        {
            try
            {
                List<Item> ListItemValveToA = new List<Item>();
                Item item;
                foreach (var item3 in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    if (item3.Name == s)
                    {
                        item = new Item();
                        item.ClientHandle = item3.ClientHandle;
                        item.DecimalDigit = item3.DecimalDigit;
                        item.Byte = item3.Byte;
                        item.Value = !b;
                        ListItemValveToA.Add(item);
                        break;
                    }
                }
                IOPCGroupManualP.AsyncWrite(ListItemValveToA.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ConfigLog);
            }
        }

        /// <summary>
        /// 手动模式下,切关闭所有按钮
        /// </summary>
        public void OffButtonStatus()
        {
            try
            {
                // Nothing is written before InitLoad has created the group.
                if (IOPCGroupManualP == null)
                    return;

                // Every item whose Byte is 0 gets the string "0" in one write; items with any
                // other Byte value are left alone.
                List<Item> listItem = new List<Item>();
                Item item;
                foreach (var item3 in IOPCGroupManualP.DeviceGroup.ListItems.Where(n => n.Byte == 0))
                {
                    item = new Item();
                    item.ClientHandle = item3.ClientHandle;
                    item.DecimalDigit = item3.DecimalDigit;
                    item.Byte = item3.Byte;
                    item.Value = "0";
                    listItem.Add(item);
                }
                IOPCGroupManualP.AsyncWrite(listItem.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ConfigLog);
            }
        }

        /// <summary>
        /// 关闭窗体时候
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Closed();
        }

        /// <summary>
        /// 移除手动模式组
        /// </summary>
        public void Closed()
        {
            try
            {
                // Removes by the same channel-prefixed name InitLoad built; IOPCGroupManualP is
                // not cleared.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_" + DeviceGroupName))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_" + DeviceGroupName);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ConfigLog);
            }
        }
    }
    #endregion
}
