/*
 * A WPF user control that shows one scale's manual-mode valves and lets the operator switch them
 * through an OPC group. The constructor picks a group name from the scale number, then either
 * reuses an existing OPC group or builds one from the device definition. It subscribes to read and
 * data-change events, copies the group's items into listManualP and starts a background read.
 * Good-quality values update listManualP, and bindUI then repaints the button images and sets the
 * shared status flags. The click handlers read those flags to decide what to AsyncWrite, and
 * Closed detaches the event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using AutoScale.BLL.AWS;
using AutoScale.Model;
using Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPCDeviceService;
using OPCDeviceService.Device;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    ///     手动U型界面
    /// </summary>
    public partial class ucManualInterfaceP2
    {
        /// <summary>
        /// Supplies ListOPCGroups, which InitLoad searches for an already-created group of the same
        /// name before it builds a new one.
        /// </summary>
        private readonly OPCDeviceService.Server OPCServer;
        /// <summary>
        /// Holds the device group definitions (listGroups); the matching definition provides the
        /// TransactionID used for every read and write here.
        /// </summary>
        private readonly OPCDeviceService.Device.Server DeviceSeviceServer;
        private readonly SystemSetting systemSetting;
        /// <summary>
        /// Holds one SystemConfig per device item of the group. bindList rebuilds it, DataChange
        /// updates its values and bindUI reads it to draw the buttons.
        /// </summary>
        private readonly List<SystemConfig> listManualP = new List<SystemConfig>();
        /// <summary>
        /// 称台号 目前分为煤秤和渣秤
        /// </summary>
        string ScaleNo = string.Empty;
        /// <summary>
        /// 设备的组名称
        /// </summary>
        string DeviceGroupName = string.Empty;
        /// <summary>
        /// These two fields are set by InitLoad and describe the same group name. The device
        /// definition supplies the TransactionID and the OPC group does the I/O.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServiceManualP;
        private OPCDeviceService.Group OPCGroupManualP;

        //A.判断是否有已经打开的阀门,如果打开，则不允许操作其他阀门
        /// <summary>
        /// 是否有已经打开的进料阀
        /// </summary>
        bool HasWorkingIntakeValve = false;
        /// <summary>
        /// 进料阀是否打开，下标0开始
        /// </summary>
        bool[] IntakeValveStatus = new bool[12];
        /// <summary>
        /// Set by bindUI from the item tagged AirMachine. The click handler passes it to
        /// WriteOtherValveStatus, which writes its negation.
        /// </summary>
        private bool AirMachineStatus;
        private bool BlowdownValveStatus;

        /// <summary>
        /// Bound as DataContext of ScaleValue in InitLoad so the live weight is shown alongside the
        /// valves.
        /// </summary>
        private readonly ScaleRealTimeNotify RealTimeValue;

        /// <summary>
        /// 设置界面
        /// </summary>
        public ucManualInterfaceP2()
        {
            // This constructor sets up no OPC group, so OPCGroupManualP stays null and
            // OffButtonStatus and Closed return without doing anything.
            InitializeComponent();
        }

        /// <summary>
        /// 设置界面
        /// </summary>
        /// <param name="OPCServer">OPC DA2.0 通讯服务</param>
        /// <param name="DeviceSeviceServer">西门子PLC设备</param>
        /// <param name="systemSetting"></param>
        /// <param name="RealTimeValue"></param>
        public ucManualInterfaceP2(OPCDeviceService.Server OPCServer, OPCDeviceService.Device.Server DeviceSeviceServer, SystemSetting systemSetting, ScaleRealTimeNotify RealTimeValue, string scaleNo)
        {
            InitializeComponent();
            this.OPCServer = OPCServer;
            this.DeviceSeviceServer = DeviceSeviceServer;
            this.systemSetting = systemSetting;
            ScaleNo = scaleNo;
            this.RealTimeValue = RealTimeValue;
            // InitLoad reads the fields assigned above, so it must run after them.
            InitLoad();
        }

        /// <summary>
        /// 初始化加载
        /// </summary>
        private void InitLoad()
        {
            try
            {
                ScaleValue.DataContext = RealTimeValue;
                switch (ScaleNo)
                {
                    case "1":
                        //煤秤IO
                        break;
                    case "2":
                        //渣秤IO
                        break;
                    case "3":
                        //飞灰秤IO
                        break;
                }
                // A scale number of "1" selects MS_ManualMode; any other value, including "2" and
                // "3", selects AS_ManualMode.
                DeviceGroupName = ScaleNo == "1" ? "MS_ManualMode" : "AS_ManualMode";
                // Reusing an existing group of this name avoids creating a second OPC group each
                // time the control is built. Both branches subscribe the same handlers and call
                // bindList.
                if (OPCServer.ListOPCGroups.Where(nn => nn.opcGroup.Name == DeviceGroupName).Count() > 0)
                {
                    DeviceServiceManualP = DeviceSeviceServer.listGroups.Where(n => n.Name == DeviceGroupName).FirstOrDefault();
                    OPCGroupManualP = OPCServer.ListOPCGroups.Where(nn => nn.opcGroup.Name == DeviceGroupName).FirstOrDefault();
                    OPCGroupManualP.AsyncReadComplete += OPCGroupManualP_AsyncReadComplete;
                    OPCGroupManualP.DataChange += OPCGroupManualP_DataChange;
                    // Handlers are attached before bindList because bindList starts the first
                    // AsyncRead, whose result arrives through AsyncReadComplete.
                    bindList(OPCGroupManualP, "listManualP");
                }
                else
                {
                    DeviceServiceManualP = DeviceSeviceServer.listGroups.Where(n => n.Name == DeviceGroupName).FirstOrDefault();
                    OPCGroupManualP = new OPCDeviceService.Group(OPCServer, DeviceServiceManualP);
                    OPCGroupManualP.AsyncReadComplete += OPCGroupManualP_AsyncReadComplete;
                    OPCGroupManualP.DataChange += OPCGroupManualP_DataChange;
                    // Only a newly built group is initialised here; a reused group was initialised
                    // when it was first created.
                    OPCGroupManualP.InitLoad();
                    bindList(OPCGroupManualP, "listManualP");
                }
            }
            catch (Exception ex)
            {
                // Any setup failure is only logged, so the control can remain with a partly
                // configured or null group.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemManage);
            }
        }

        #region OPC事件

        /// <summary>
        /// Applies a batch of OPC values to listManualP and refreshes the UI. Qualities and handles
        /// are first copied into plain int arrays, while values are read at i + 1. The first copied
        /// handle therefore pairs with ItemValues index 1, as OPC automation arrays start at 1.
        /// </summary>
        private void OPCGroupManualP_DataChange(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps)
        {
            try
            {
                if (Qualities.Length > 0)
                {
                    var qlities = new int[Qualities.Length];
                    Array.Copy(Qualities, qlities, Qualities.Length);
                    // The whole batch is used only if every quality is 192 (OPC good). For
                    // example, qualities {192, 0} update nothing and skip the redraw.
                    if (qlities.Where(b => b != 192).Count() == 0)
                    {
                        var clientHanles = new int[ClientHandles.Length];
                        Array.Copy(ClientHandles, clientHanles, ClientHandles.Length);
                        foreach (var sc in listManualP)
                        {
                            for (var i = 0; i < clientHanles.Length; i++)
                            {
                                // Only Byte 0 items are parsed as booleans; other items keep their
                                // previous Value. If a value's text is not True or False,
                                // bool.Parse throws, the exception is logged and bindUI is skipped
                                // for the whole batch.
                                if (sc.ClientHandle == clientHanles[i] && sc.Byte==0)
                                { 
                                    sc.Value = bool.Parse(ItemValues.GetValue(i + 1).ToString());
                                }
                            }
                        }
                        bindUI(listManualP);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemManage);
            }
        }

        private void OPCGroupManualP_AsyncReadComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps, ref Array Errors)
        {
            // Results of the initial AsyncRead take the same path as live changes, and the Errors
            // array is ignored.
            OPCGroupManualP_DataChange(TransactionID, NumItems, ref ClientHandles, ref ItemValues, ref Qualities, ref TimeStamps);
        }
        #endregion

        private void bindUI(List<SystemConfig> lsc)
        {
            try
            {
                // Invoke runs the redraw on the UI thread and waits for it to finish, because the
                // OPC callbacks are delivered outside WPF's UI flow.
                Dispatcher.Invoke(new Action(() =>
                {
                    var cntt = 0;
                    // Children are cast to Image and indexed by position. The first grid fills
                    // IntakeValveStatus slots from 0 and the second fills slots from 6, so the
                    // 12-slot array expects six images per grid.
                    for (var c = 0; c < gdIntakeValve1.Children.Count; c++)
                    {
                        var b = 0;
                        var img = (Image)gdIntakeValve1.Children[c];
                        BindReadValue(lsc, img, ref b);
                        IntakeValveStatus[c] = b == 1;
                        cntt += b;
                    }
                    for (var c = 0; c < gdIntakeValve2.Children.Count; c++)
                    {
                        var b = 0;
                        var img = (Image)gdIntakeValve2.Children[c];
                        BindReadValue(lsc, img, ref b);
                        IntakeValveStatus[c + 6] = b == 1;
                        cntt += b;
                    }
                    // cntt counts the open intake valves across both grids, so one open valve in
                    // slot 3 gives 1 and sets the interlock flag.
                    this.HasWorkingIntakeValve = cntt > 0;
                    cntt = 0;
                    BindReadValue(lsc, imgAirMachine, ref cntt);
                    AirMachineStatus = cntt > 0;
                    cntt = 0;
                    BindReadValue(lsc, imgBlowdownWeighingTank, ref cntt);
                    BlowdownValveStatus = cntt > 0;
                }));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemManage);
            }
        }

        /// <summary>
        /// Finds the first item whose ItemName equals the image's Tag, shows the on or off picture
        /// and sets n to 1 or 0. With no match the image is left unchanged and n stays 0. If Value
        /// is not a bool the cast throws, the exception is logged and n stays 0.
        /// </summary>
        private void BindReadValue(List<SystemConfig> lsc, Image img, ref int n)
        {
            try
            {
                n = 0;
                foreach (var sc in lsc)
                {
                    if (sc.ItemName == img.Tag.ToString())
                    {
                        if ((bool)sc.Value)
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
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemManage);
            }
        }

        /// <summary>
        ///     绑定List集合
        /// </summary>
        /// <param name="group"></param>
        /// <param name="ListName"></param>
        private void bindList(OPCDeviceService.Group group, string ListName)
        {
            try
            {
                
                switch (ListName)
                {
                    case "listManualP":
                        listManualP.Clear();
                        break;
                }
                foreach (var item in group.DeviceItem)
                {
                    var sc = new SystemConfig();
                    sc.ItemName = item.Name;
                    sc.ClientHandle = item.ClientHandle;
                    sc.ServerHandle = item.ServerHandle;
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
                GetSystemParameter(ListName);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        //读取系统参数
        private void GetSystemParameter(string ListName)
        {
            try
            {
                using (var bg = new System.ComponentModel.BackgroundWorker())
                {
                    bg.DoWork += (send, args) =>
                    {
                        try
                        {
                            switch (ListName)
                            {
                                case "listManualP":
                                    var pi = new int[OPCGroupManualP.DeviceItem.Count()];
                                    for (var i = 0; i < OPCGroupManualP.DeviceItem.Count(); i++)
                                    {
                                        pi[i] = OPCGroupManualP.DeviceItem[i].ServerHandle;
                                    }
                                    OPCGroupManualP.AsyncRead(pi, DeviceServiceManualP.TransactionID);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemManage);
                        }
                    };
                    bg.RunWorkerCompleted += (send, args) =>
                    {
                        bg.Dispose();
                    };
                    bg.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemManage);
            }
        }

        /// <summary>
        /// Used only by WriteIntakeValveStatus to look up the area and bucket that belong to an
        /// intake valve.
        /// </summary>
        B_MainForm bm = new B_MainForm();   
        private void imgIntakeValve_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                Image bt = (Image)sender;
                string s = bt.Tag.ToString();
                // The last two characters of the Tag give the 1-based valve number, for example a
                // tag ending in "05" gives valve 5, which is IntakeValveStatus slot 4. Parse
                // failures are shown in a message box and logged.
                WriteIntakeValveStatus(int.Parse(s.Substring(s.Length - 2, 2)), s);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemManage);
            }
        }

        /// <summary>
        /// Switches one intake valve and, in the same write, sends its AreaNo and BucketNo. The
        /// area and bucket come from a database lookup for this scale and valve, and the lookup
        /// must succeed even when the valve is being closed.
        /// </summary>
        private void WriteIntakeValveStatus(int i, string s)
        {
            try
            {
                string msg;
                // Interlock: while any intake valve is open, a different one cannot be opened.
                // Clicking the valve that is already open passes this check so it can be closed.
                if (HasWorkingIntakeValve && !IntakeValveStatus[i - 1])
                {
                    msg = System.Windows.Application.Current.FindResource("M005") == null ? "请先关闭其他打开的进料阀" : System.Windows.Application.Current.FindResource("M005").ToString();
                    System.Windows.MessageBox.Show(msg);
                    return;
                }
                int areaNo = 0;
                int bucketNo = 0;
                System.Data.DataTable dtval= bm.GetBucketNoForManualMode(int.Parse(ScaleNo), i);
                // The lookup must return exactly one row, with AreaNo of 0 or more and PlcBucketNo
                // of at least 1. Otherwise the M006 message is shown and nothing is written.
                if (dtval.Rows.Count != 1)
                {
                    msg = System.Windows.Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : System.Windows.Application.Current.FindResource("M006").ToString();
                    System.Windows.MessageBox.Show(msg);
                    return;
                }
                areaNo = int.Parse(dtval.Rows[0]["AreaNo"].ToString());
                bucketNo = int.Parse(dtval.Rows[0]["PlcBucketNo"].ToString());
                if (areaNo < 0 || bucketNo < 1)
                {
                    msg = System.Windows.Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : System.Windows.Application.Current.FindResource("M006").ToString();
                    System.Windows.MessageBox.Show(msg);
                    return;
                }
                var ht = new Dictionary<int, object>();
                ht.Clear();
                // b is the target state. It is false only when the clicked valve is the open one.
                // For example, with valve 5 open, clicking valve 5 gives false and zeroes area and
                // bucket, while clicking any valve with none open gives true.
                var b = HasWorkingIntakeValve && IntakeValveStatus[i - 1] ? false : true;
                if (!b)
                {
                    areaNo = 0;
                    bucketNo = 0;
                }
                // Maps server handle to value for the valve item, AreaNo and BucketNo. An item
                // that is not found is simply left out of the write.
                foreach (var item in OPCGroupManualP.DeviceItem)
                {
                    if (item.Name == s)
                    {
                        ht.Add(item.ServerHandle, b);
                    }
                    if (item.Name == "AreaNo")
                    {
                        ht.Add(item.ServerHandle, areaNo);
                    }
                    if (item.Name == "BucketNo")
                    {
                        ht.Add(item.ServerHandle, bucketNo);
                    }
                }
                OPCGroupManualP.AsyncWrite(ht, DeviceServiceManualP.TransactionID);
                // Opening is recorded locally at once so a fast second click is already blocked.
                // Closing clears the flags only when the next data change reaches bindUI.
                if (b)
                {
                    HasWorkingIntakeValve = true;
                    IntakeValveStatus[i-1] = true;
                }
            }
            catch 
            {
                throw;
            }
        }

        private void imgOtherValve_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                Image bt = (Image)sender;
                string s = bt.Tag.ToString();
                // Only the AirMachine and BlowdownValve tags act, each passing its last state as
                // read by bindUI. Any other tag does nothing.
                switch (s)
                {
                    case "AirMachine":
                        WriteOtherValveStatus(s, AirMachineStatus);
                        break;
                    case "BlowdownValve":
                        WriteOtherValveStatus(s, BlowdownValveStatus);
                        break;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemManage);
            }
        }

        /// <summary>
        /// Toggles a single item by writing the negation of its last known state to the first item
        /// named s. If no item matches, an empty map is written.
        /// </summary>
        private void WriteOtherValveStatus(string s, bool b)
        {
            try
            {
                var ht = new Dictionary<int, object>();
                ht.Clear();
                foreach (var item in OPCGroupManualP.DeviceItem)
                {
                    if (item.Name == s)
                    {
                        ht.Add(item.ServerHandle, !b);
                        break;
                    }
                }
                OPCGroupManualP.AsyncWrite(ht, DeviceServiceManualP.TransactionID);
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 关闭所有按钮按钮写事件
        /// </summary>
        public void OffButtonStatus()
        {
            try
            {
                if (OPCGroupManualP == null)
                    return;
                var ht = new Dictionary<int, object>();
                ht.Clear();
                foreach (var item in OPCGroupManualP.DeviceItem)
                {
                    if (item.Byte == 0)
                    {
                        ht.Add(item.ServerHandle, false);
                    }
                }
                OPCGroupManualP.AsyncWrite(ht, DeviceServiceManualP.TransactionID);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemManage);
            }
        }

        /// <summary>
        /// 当用户控件被关闭时触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unloading the control detaches the OPC handlers so the group stops calling into it.
            this.Closed();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Closed()
        {
            try
            {
                if (OPCGroupManualP != null)
                {
                    OPCGroupManualP.AsyncReadComplete -= OPCGroupManualP_AsyncReadComplete;
                    OPCGroupManualP.DataChange -= OPCGroupManualP_DataChange;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemManage);
            }
        }
    }
}
