/*
 * A WPF user control for manual mode shows the valves, air machine and blowdown of one scale as
 * on/off images, and turns a click on an image into an OPC write that switches that output. On
 * construction it removes any old OPC group for the manual mode, copies the channel's item list
 * into listManualP and creates a fresh group whose data-change callback updates that list. Each
 * update repaints every image and refreshes the cached flags, which the click handlers then read.
 * A click on an intake valve allows one open valve at a time and also writes the area and bucket
 * numbers looked up in the database. Unloading the control removes the group again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DeviceService;
using DeviceService.Device;
using DeviceService.NetWork.ReceiveEvent;
using Common;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;
namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// ucManualInterfaceP2Ex.xaml 的交互逻辑
    /// </summary>
    public partial class ucManualInterfaceP2Ex : UserControl
    {
        Common.SystemManage.SystemClass.SystemSetting systemSetting;
        /// <summary>
        /// The server and channel are passed in by the second constructor; every OPC call below
        /// uses them, so the parameterless constructor leaves a control that cannot talk to the
        /// device.
        /// </summary>
        private IOPCServer IOPCServer = null;
        private Channel<Group<Item>> IDeviceChannel;
        private IOPCGroup IOPCGroupManualP = null;
        /// <summary>
        /// Holds one entry per item of the channel's "listManualP" list, matched to incoming values
        /// by ClientHandle; the ItemName of each entry is compared with image Tags when repainting.
        /// </summary>
        List<SystemConfig> listManualP = new List<SystemConfig>();

        string ScaleNo = string.Empty;
        string DeviceGroupName = string.Empty;

        /// <summary>
        /// These cached flags are rebuilt from device data on each data change and are read by the
        /// click handlers to decide what to write.
        /// </summary>
        bool AirMachineStatus = false;          // 风机状态
        bool BlowdownValveStatus = false;       // 放料阀状态
        bool HasWorkingIntakeValve = false;     // 是否有被打开的进料阀
        /// <summary>
        /// Entries 0 onward come from the first intake-valve grid and entries 6 onward from the
        /// second, in child order; a click on valve number i reads and sets entry i-1.
        /// </summary>
        bool[] IntakeValveStatus = new bool[12];// 进料阀的状态

        AutoScale.BLL.AWS.B_MainForm bm = new AutoScale.BLL.AWS.B_MainForm();
        //手动模式页面用的解耦事件
        ScaleRealTimeNotify RealTimeValue;

        #region Construct
        public ucManualInterfaceP2Ex()
        {
            this.InitializeComponent();
        }

        public ucManualInterfaceP2Ex(IOPCServer IOPCServer, Channel<Group<Item>> IDeviceChannel, Common.SystemManage.SystemClass.SystemSetting systemSetting, ScaleRealTimeNotify RealTimeValue,string scaleNo)
        {
            this.InitializeComponent();
            this.IOPCServer = IOPCServer;
            this.IDeviceChannel = IDeviceChannel;
            this.systemSetting = systemSetting;
            this.ScaleNo = scaleNo;
            this.RealTimeValue = RealTimeValue;
            InitLoad();
        }
        #endregion

        #region Init Load
        private void InitLoad()
        {
            try
            {
                // The scale value display binds directly to the shared real-time notifier object.
                this.ScaleValue.DataContext = RealTimeValue;

                // Scale "1" uses "MS_ManualMode" and any other scale number uses "AS_ManualMode".
                DeviceGroupName = ScaleNo == "1" ? "MS_ManualMode" : "AS_ManualMode";

                // The server keys groups as channel name plus "_" plus group name, so channel "C1"
                // on scale 1 gives "C1_MS_ManualMode"; an existing group is removed first so that
                // the new one carries this control's callback.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_" + DeviceGroupName))
                {
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_" + DeviceGroupName))
                    {
                        // If RemoveGroup returns false, neither the list nor the group is built,
                        // and IOPCGroupManualP stays null.
                        bindList(IDeviceChannel, "listManualP");
                        IOPCGroupManualP = IOPCServer.CreateGroup(IDeviceChannel, DeviceGroupName, new DataChangeEventHandler(DataChangeEventHandler));
                    }
                }
                else
                {
                    bindList(IDeviceChannel, "listManualP");
                    IOPCGroupManualP = IOPCServer.CreateGroup(IDeviceChannel, DeviceGroupName, new DataChangeEventHandler(DataChangeEventHandler));
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.GUI);
                return;
            }
        }

        /// <summary>
        /// Callback of the OPC group: copies each received value into the listManualP entry with
        /// the same ClientHandle, then repaints from the whole list, so items missing from this
        /// batch keep their previous value.
        /// </summary>
        void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            try
            {
                if (values != null)
                {
                    foreach (SystemConfig sc in listManualP)
                    {
                        foreach (Item v in values)
                        {
                            if (sc.ClientHandle == v.ClientHandle)
                            {
                                // Every value is stored as its boolean reading, since all images
                                // here show on/off states.
                                sc.Value = (object)v.BooleanValue;
                            }
                        }
                    }
                    bindUI(listManualP);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.GUI);
                return;
            }
        }

        /// <summary>
        /// Recomputes the cached flags from the list while it repaints the images, so the flags
        /// always match what the user sees after a data change.
        /// </summary>
        private void bindUI(List<SystemConfig> lsc)
        {
            try
            {
                // Invoke runs the block on the control's UI thread and waits for it, so the images
                // can be changed even when the OPC callback arrives on another thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Counts how many intake-valve images are currently shown as on.
                    int num = 0;    // 接收数量
                    for (int i = 0; i < gdIntakeValve1.Children.Count; i++)
                    {
                        int n = 0;  // 显示第几张图
                        Image img = (Image)gdIntakeValve1.Children[i];
                        BindReadValue(lsc, img, ref n);

                        // With 6 children in each grid, child 2 of the second grid sets entry 8.
                        IntakeValveStatus[i] = (n == 1) ? true : false;
                        num += n;
                    }
                    for (int i = 0; i < gdIntakeValve2.Children.Count; i++)
                    {
                        int n = 0;  // 显示第几张图
                        Image img = (Image)gdIntakeValve2.Children[i];
                        BindReadValue(lsc, img, ref n);

                        IntakeValveStatus[i + 6] = (n == 1) ? true : false;
                        num += n;
                    }

                    // True when at least one intake valve in either grid is on.
                    HasWorkingIntakeValve = (num > 0) ? true : false;

                    num = 0;

                    // num is reused as a 0/1 result for the single air-machine image and then for
                    // the blowdown image.
                    BindReadValue(lsc, imgAirMachine, ref num);
                    AirMachineStatus = num > 0 ? true : false;

                    num = 0;
                    BindReadValue(lsc, imgBlowdownWeighingTank, ref num);

                    BlowdownValveStatus = num > 0 ? true : false;
                }));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.GUI);
            }
        }

        /// <summary>
        /// Finds the first list entry whose ItemName equals the image's Tag, shows the on picture
        /// and sets n to 1 when its value is true, otherwise shows the off picture and sets n to 0;
        /// with no matching entry, the image is left unchanged and n stays 0.
        /// </summary>
        private void BindReadValue(List<SystemConfig> lsc, Image img, ref int n)
        {
            try
            {
                n = 0;
                foreach (SystemConfig sc in lsc)
                {
                    if (sc.ItemName == img.Tag.ToString())
                    {
                        if ((bool)sc.Value)
                        {
                            img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/OPC.AutoWeighingSystem;component/Images/ManualButton4.png", UriKind.RelativeOrAbsolute));
                            n = 1;
                        }
                        else
                        {
                            img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/OPC.AutoWeighingSystem;component/Images/ManualButton3.png", UriKind.RelativeOrAbsolute));
                            n = 0;
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.GUI);
            }
        }

        #region bind List
        /// <summary>
        /// Looks up the channel sub-list named ListName and, for the one name handled, clears
        /// listManualP and refills it with a copy of each item's handles and format fields; an
        /// unknown name or a missing sub-list leaves everything as it was.
        /// </summary>
        private void bindList(Channel<Group<Item>> channel, string ListName)
        {
            try
            {
                var group = channel.ListItems.Where(n => n.Name == ListName).FirstOrDefault();
                if (group == null)
                    return;

                switch (ListName)
                {
                    case "listManualP":
                        listManualP.Clear();
                        break;
                    default:
                        break;
                }
                foreach (Item v in group.ListItems)
                {
                    SystemConfig sc = new SystemConfig();

                    sc.ItemName = v.Name;
                    sc.ClientHandle = v.ClientHandle;
                    sc.ServerHandle = v.ServerHandle;
                    // The display text is just the item name.
                    sc.ShowMassage = v.Name;
                    sc.DecimalDigit = v.DecimalDigit;
                    sc.Type = v.Type;
                    sc.Byte = v.Byte;
                    switch (ListName)
                    {
                        case "listManualP":
                            listManualP.Add(sc);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.GUI);
                return;
            }
        }
        #endregion
        #endregion

        private void imgIntakeValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                string s = img.Tag.ToString();
                // The valve number is the last two characters of the image Tag, so a Tag ending in
                // "07" gives valve 7, and the full Tag is also the OPC item name that gets
                // written.
                WriteIntakeValveStatus(int.Parse(s.Substring(s.Length - 2, 2)), s);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.GUI);
            }
        }

        /// <summary>
        /// Opens valve i when no intake valve is open, closes it when it is the open one, and
        /// refuses any other click, so at most one valve is opened through this control at a time.
        /// </summary>
        private void WriteIntakeValveStatus(int i, string s)
        {
            try
            {
                // Another valve is open and this one is closed: opening a second valve is refused.
                if (HasWorkingIntakeValve && !IntakeValveStatus[i - 1])
                {
                    string msg = Application.Current.FindResource("M005") == null ? "请先关闭其他打开的进料阀" : Application.Current.FindResource("M005").ToString();
                    MessageBox.Show(msg);
                    return;
                }
                int AreaNo = 0;         // 料区编号
                int PLCBucketNo = 0;    // 料桶编号
                //根据管道编号获取匹配的桶号
                DataTable dt = bm.GetBucketNoForManualMode(int.Parse(ScaleNo), i);
                if (dt.Rows.Count != 1)
                {
                    string msg = Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("M006").ToString();
                    MessageBox.Show(msg);
                    return;
                }
                AreaNo = int.Parse(dt.Rows[0]["AreaNo"].ToString());
                PLCBucketNo = int.Parse(dt.Rows[0]["PlcBucketNo"].ToString());

                if (AreaNo < 0 || PLCBucketNo < 1)
                {
                    string msg = Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("M006").ToString();
                    MessageBox.Show(msg);
                    return;
                }

                List<Item> lst = new List<Item>();
                Item item;
                // s1 is false only when this valve is the open one, which means the click closes
                // it; in every other case it opens it.
                bool s1 = (HasWorkingIntakeValve && IntakeValveStatus[i - 1]) ? false : true;

                if (!s1)
                {
                    // On closing, area and bucket are written as 0 instead of the looked-up
                    // numbers.
                    AreaNo = 0;
                    PLCBucketNo = 0;
                }

                // Builds one write for the valve item and, if the group has them, one each for
                // "AreaNo" and "BucketNo", so that the valve state and its bucket go out in the
                // same AsyncWrite.
                foreach (Item Itemp in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    if (Itemp.Name == s)
                    {
                        item = new Item();
                        item.ClientHandle = Itemp.ClientHandle;
                        item.DecimalDigit = Itemp.DecimalDigit;
                        item.Byte = Itemp.Byte;
                        item.Value = s1;
                        lst.Add(item);
                    }
                    if (Itemp.Name == "AreaNo")
                    {
                        item = new Item();
                        item.ClientHandle = Itemp.ClientHandle;
                        item.DecimalDigit = Itemp.DecimalDigit;
                        item.Byte = Itemp.Byte;
                        item.Value = AreaNo;
                        lst.Add(item);
                    }
                    if (Itemp.Name == "BucketNo")
                    {
                        item = new Item();
                        item.ClientHandle = Itemp.ClientHandle;
                        item.DecimalDigit = Itemp.DecimalDigit;
                        item.Byte = Itemp.Byte;
                        item.Value = PLCBucketNo;
                        lst.Add(item);
                    }
                }

                IOPCGroupManualP.AsyncWrite(lst.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);

                // The flags are set at once, without waiting for the device echo, so a fast second
                // click already sees this valve as open; the next data change overwrites them with
                // the device state.
                if (s1)
                {
                    HasWorkingIntakeValve = true;
                    IntakeValveStatus[i - 1] = true;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.GUI);
            }
        }

        /// <summary>
        /// The Tag selects which cached flag gets inverted; any Tag other than "AirMachine" and
        /// "BlowdownValve" does nothing.
        /// </summary>
        private void imgOtherValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                string s = img.Tag.ToString();
                switch (s)
                {
                    case "AirMachine":
                        WriteOtherValveStatus(s, AirMachineStatus);
                        break;
                    case "BlowdownValve":
                        WriteOtherValveStatus(s, BlowdownValveStatus);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.GUI);
            }
        }

        /// <summary>
        /// Writes the inverse of the cached state b to the first group item named s, which toggles
        /// that output; when no item matches, the written array is empty.
        /// </summary>
        private void WriteOtherValveStatus(string s, bool b)
        {
            try
            {
                List<Item> lst = new List<Item>();
                Item item;
                foreach (Item Itemp in IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    if (Itemp.Name == s)
                    {
                        item = new Item();
                        item.ClientHandle = Itemp.ClientHandle;
                        item.DecimalDigit = Itemp.DecimalDigit;
                        item.Byte = Itemp.Byte;
                        item.Value = !b; //颠倒状态
                        lst.Add(item);

                        break;
                    }
                }

                IOPCGroupManualP.AsyncWrite(lst.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.GUI);
            }
        }

        /// <summary>
        /// Writes "0" to every group item whose Byte is 0; it does nothing when the group was never
        /// created.
        /// </summary>
        public void OffButtonStatus()
        {
            try
            {
                if (IOPCGroupManualP == null) return;
                List<Item> lst = new List<Item>();
                Item item;
                foreach (Item Itemp in IOPCGroupManualP.DeviceGroup.ListItems.Where(n => n.Byte == 0))
                {
                    item = new Item();
                    item.ClientHandle = Itemp.ClientHandle;
                    item.DecimalDigit = Itemp.DecimalDigit;
                    item.Byte = Itemp.Byte;
                    item.Value = "0";
                    lst.Add(item);
                }
                IOPCGroupManualP.AsyncWrite(lst.ToArray(), IOPCGroupManualP.DeviceGroup.TransactionID);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.GUI);
            }
        }

        /// <summary>
        /// Leaving the visual tree removes the OPC group, so no more data changes reach this
        /// control.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Closed();
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        public void Closed()
        {
            try
            {
                // Uses the same channel-plus-group key that InitLoad built.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_" + DeviceGroupName))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_" + DeviceGroupName);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.GUI);
            }
        }
    }
}
