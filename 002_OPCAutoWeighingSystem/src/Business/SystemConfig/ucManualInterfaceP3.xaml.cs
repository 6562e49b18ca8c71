/*
 * Drives the manual-mode panel for one scale. It binds to an OPC group, mirrors each boolean
 * item's value onto a button image, and writes valve commands back when an image is clicked.
 * Construction picks the group by scale number, reuses or creates it, fills listManualP from its
 * items and starts an asynchronous read. Read results and later data changes both pass through
 * OPCGroupManualP_DataChange, which updates listManualP and calls bindUI to repaint the images and
 * refresh the cached status flags. The click handlers consult those flags to decide whether to
 * open, close or refuse, and Closed detaches the event handlers when the control unloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Text.RegularExpressions;
using OPCDeviceService;
using OPCDeviceService.Device;
using AutoScale.Model.AWS;
using AutoScale.Model;
using AutoScale.BLL;
using Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using DeviceOpcNetEx;
using System.Data;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    public partial class ucManualInterfaceP3 : UserControl
    {
        #region Veriable 定义变量

        private OPCDeviceService.Server OPCServer;
        private OPCDeviceService.Device.Server DeviceSeviceServer;

        SystemSetting systemSetting;

        OPCDeviceService.Device.Group DeviceServiceManualP;
        OPCDeviceService.Group OPCGroupManualP;
        /// <summary>
        /// One entry per item of the manual group, rebuilt by bindList; DataChange writes values
        /// into it and bindUI reads them back by item name.
        /// </summary>
        List<SystemConfig> listManualP = new List<SystemConfig>();

        /// <summary>
        /// Scale number as text; "1" selects the MS_ManualMode group, any other value selects
        /// AS_ManualMode, and it is parsed as an int for the bucket lookup.
        /// </summary>
        string ScaleNo = string.Empty;
        string DeviceGroupName = string.Empty;
        /// <summary>
        /// True when bindUI saw at least one intake valve on; while it is set, only an already open
        /// valve may be clicked, which closes it.
        /// </summary>
        private bool HasWorkingIntakeValve = false;
        /// <summary>
        /// bindUI fills these by image position (first grid from slot 0, second grid from slot 6),
        /// while WriteIntakeValveStatus indexes them by the tag's two-digit number minus one.
        /// </summary>
        private bool[] IntakeValveStatus = new bool[12];
        /// <summary>
        /// Last states bindUI read for the air machine, blowdown valve and the valve-to-A and
        /// valve-to-B outputs; each click on one of them writes the opposite of its flag.
        /// </summary>
        private bool AirMachineStatus;
        private bool BlowdownValveStatus;
        private bool ValveToAStatus;
        private bool ValveToBStatus;

        private ScaleRealTimeNotify RealTimeValue;

        private AutoScale.BLL.AWS.B_MainForm bm = new AutoScale.BLL.AWS.B_MainForm();

        #endregion

        #region 自动事件

        #region 构造函数

        public ucManualInterfaceP3()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="OPCServer">opc服务对象</param>
        /// <param name="systemSetting">系统设置</param>
        /// <param name="RealTimeValue">实时数值通知</param>
        /// <param name="scaleNo">秤号</param>
        public ucManualInterfaceP3(OPCDeviceService.Server OPCServer, OPCDeviceService.Device.Server DeviceSeviceServer, SystemSetting systemSetting, ScaleRealTimeNotify RealTimeValue, string scaleNo)
        {
            InitializeComponent();

            this.OPCServer = OPCServer;
            this.DeviceSeviceServer = DeviceSeviceServer;
            this.systemSetting = systemSetting;
            this.ScaleNo = scaleNo;
            this.RealTimeValue = RealTimeValue;

            // InitLoad uses OPCServer, DeviceSeviceServer, ScaleNo and RealTimeValue, so it runs
            // only after all of them are stored.
            InitLoad();
        }

        #endregion

        #endregion

        #region 自定义方法

        #region 初始化加载

        private void InitLoad()
        {
            try
            {
                // The scale readout binds to the shared real-time notifier, so its value updates
                // through data binding rather than through this class.
                ScaleValue.DataContext = RealTimeValue;

                switch (ScaleNo)
                {
                    case "1": break;
                    case "2": break;
                    case "3": break;
                }

                if (ScaleNo == "1")
                {
                    DeviceGroupName = "MS_ManualMode";
                }
                else
                {
                    DeviceGroupName = "AS_ManualMode";
                }

                // If the OPC server already holds a group with this name, it is reused and only
                // the handlers are attached; otherwise a new group is built from the device
                // configuration and loaded first.
                if (OPCServer.ListOPCGroups.Where(nn => nn.opcGroup.Name == DeviceGroupName).Count() > 0)
                {
                    DeviceServiceManualP = DeviceSeviceServer.listGroups.Where(n => n.Name == DeviceGroupName).FirstOrDefault();
                    OPCGroupManualP = OPCServer.ListOPCGroups.Where(nn => nn.opcGroup.Name == DeviceGroupName).FirstOrDefault();
                    OPCGroupManualP.AsyncReadComplete += new OPCDeviceService.Group.AsyncReadCompleteEventHandler(OPCGroupManualP_AsyncReadComplete);
                    OPCGroupManualP.DataChange += new OPCDeviceService.Group.DataChangeEventHandler(OPCGroupManualP_DataChange);

                    // Fills listManualP and starts the first async read, whose result arrives
                    // through AsyncReadComplete.
                    bindList(OPCGroupManualP, "listManualP");
                }
                else
                {
                    DeviceServiceManualP = DeviceSeviceServer.listGroups.Where(n => n.Name == DeviceGroupName).FirstOrDefault();
                    OPCGroupManualP = new OPCDeviceService.Group(OPCServer, DeviceServiceManualP);
                    OPCGroupManualP.AsyncReadComplete += new OPCDeviceService.Group.AsyncReadCompleteEventHandler(OPCGroupManualP_AsyncReadComplete);
                    OPCGroupManualP.DataChange += new OPCDeviceService.Group.DataChangeEventHandler(OPCGroupManualP_DataChange);
                    OPCGroupManualP.InitLoad();

                    bindList(OPCGroupManualP, "listManualP");
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including one rethrown by bindList, is logged and leaves the
                // control without live data.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// opc手动组数据变化
        /// </summary>
        void OPCGroupManualP_DataChange(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps)
        {
            try
            {
                // A batch is used only when every quality equals 192; a single other quality
                // discards the whole batch, and the images keep their previous state.
                if (Qualities.Length > 0)
                {
                    int[] Qualitie = new int[Qualities.Length];
                    Array.Copy(Qualities, Qualitie, Qualities.Length);

                    if (Qualitie.Where(b => b != 192).Count() == 0)
                    {
                        int[] ClientHandle = new int[ClientHandles.Length];
                        Array.Copy(ClientHandles, ClientHandle, ClientHandles.Length);

                        foreach (SystemConfig s in listManualP)
                        {
                            // Matches each config to the changed items by client handle; only Byte
                            // 0 items are parsed as booleans, taking the value at position i + 1
                            // for the handle at position i.
                            for (int i = 0; i < ClientHandle.Length; i++)
                            {
                                if (s.ClientHandle == ClientHandle[i] && s.Byte == 0)
                                {
                                    s.Value = bool.Parse(ItemValues.GetValue(i + 1).ToString());
                                }
                            }
                        }

                        // Repaints everything from listManualP, including items that did not
                        // change in this batch.
                        bindUI(listManualP);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        ///  opc手动组异步读取
        /// </summary>
        void OPCGroupManualP_AsyncReadComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps, ref Array Errors)
        {
            // Read results go through the same path as data changes; the Errors array is not used.
            this.OPCGroupManualP_DataChange(TransactionID, NumItems, ref ClientHandles, ref ItemValues, ref Qualities, ref TimeStamps);
        }

        /// <summary>
        /// 绑定页面数据
        /// </summary>
        private void bindUI(List<SystemConfig> lsc)
        {
            try
            {
                // Invoke runs the update on the UI thread and waits for it to finish, since image
                // sources and the status flags are changed inside it.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    int intReadSum = 0;

                    int k = 0;
                    // Walks the first grid's images in order; each image's read value (0 or 1)
                    // sets its slot and adds to intReadSum.
                    while (k < gdIntakeValve1.Children.Count)
                    {
                        int v = 0;
                        Image img = (Image)gdIntakeValve1.Children[k];
                        BindReadValue(lsc, img, ref v);
                        IntakeValveStatus[k] = v == 1;
                        intReadSum += v;

                        k++;
                    }

                    k = 0;
                    while (k < gdIntakeValve2.Children.Count)
                    {
                        int v = 0;
                        Image img = (Image)gdIntakeValve2.Children[k];
                        BindReadValue(lsc, img, ref v);
                        // Second-grid images map from slot 6 on; for example, its third image (k =
                        // 2) sets IntakeValveStatus[8].
                        IntakeValveStatus[k + 6] = v == 1;
                        intReadSum += v;

                        k++;
                    }
                    // Any open intake valve makes the sum positive and sets HasWorkingIntakeValve.
                    HasWorkingIntakeValve = intReadSum > 0;

                    // The sum is reset before each single output, so each flag reflects only its
                    // own image.
                    intReadSum = 0;
                    BindReadValue(lsc, imgAirMachine, ref intReadSum);
                    this.AirMachineStatus = intReadSum > 0;

                    intReadSum = 0;
                    BindReadValue(lsc, imgBlowdownWeighingTank, ref intReadSum);
                    this.BlowdownValveStatus = intReadSum > 0;
                    
                    intReadSum = 0;
                    BindReadValue(lsc, imgValveToA, ref intReadSum);
                    this.ValveToAStatus = intReadSum > 0;

                    intReadSum = 0;
                    BindReadValue(lsc, imgValveToB, ref intReadSum);
                    this.ValveToBStatus = intReadSum > 0;
                }));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// Finds the first config whose ItemName equals the image's Tag and shows ManualButton4 for
        /// true (outValue 1) or ManualButton3 for false (outValue 0). With no match, the image is
        /// left as it is and outValue stays 0; an exception, for example from a Value that is not a
        /// bool, is logged and also leaves 0.
        /// </summary>
        private void BindReadValue(List<SystemConfig> lsc, Image img, ref int outValue)
        {
            try
            {
                outValue = 0;
                foreach (SystemConfig config in lsc)
                {
                    if (config.ItemName == img.Tag.ToString())
                    {
                        if ((bool)config.Value)
                        {
                            img.Source = new BitmapImage(new Uri("/OPC.AutoWeighingSystem;component/Images/ManualButton4.png", UriKind.RelativeOrAbsolute));
                            outValue = 1;
                        }
                        else
                        {
                            img.Source = new BitmapImage(new Uri("/OPC.AutoWeighingSystem;component/Images/ManualButton3.png", UriKind.RelativeOrAbsolute));
                            outValue = 0;
                        }

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// 绑定list
        /// </summary>
        /// <param name="group">组</param>
        /// <param name="ListName">要绑定的list名称</param>
        private void bindList(OPCDeviceService.Group group, string ListName)
        {
            try
            {
                switch (ListName)
                {
                    case "listManualP":
                        {
                            // Clearing first keeps a repeated bind from duplicating entries.
                            listManualP.Clear();
                            break;
                        }
                }

                foreach (OPCDeviceService.Device.Item item in group.DeviceItem)
                {
                    SystemConfig config = new SystemConfig();
                    config.ItemName = item.Name;
                    config.ClientHandle = item.ClientHandle;
                    config.ServerHandle = item.ServerHandle;
                    config.ShowMassage = item.Name;
                    config.DecimalDigit = item.DecimalDigit;
                    config.Type = item.Type;
                    config.Byte = item.Byte;

                    switch (ListName)
                    {
                        case "listManualP":
                            {
                                listManualP.Add(config);
                                break;
                            }
                    }
                }

                this.GetSystemParameter(ListName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取系统参数
        /// </summary>
        /// <param name="ListName">要获取数据的组名</param>
        private void GetSystemParameter(string ListName)
        {
            try
            {
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    // The read runs off the UI thread. Its result comes back through
                    // AsyncReadComplete.
                    b.DoWork += (send, args) =>
                    {
                        try
                        {
                            switch (ListName)
                            {
                                case "listManualP":
                                    {
                                        // Every item's server handle is requested in one
                                        // AsyncRead, tagged with the device group's TransactionID.
                                        int[] status = new int[OPCGroupManualP.DeviceItem.Count()];
                                        for (int i = 0; i < OPCGroupManualP.DeviceItem.Count(); i++)
                                        {
                                            status[i] = OPCGroupManualP.DeviceItem[i].ServerHandle;
                                        }

                                        OPCGroupManualP.AsyncRead(status, DeviceServiceManualP.TransactionID);
                                        break;
                                    }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                        }
                    };

                    b.RunWorkerCompleted += (send, args) =>
                    {
                        b.Dispose();
                    };

                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// 小料斗料桶阀门操作
        /// </summary>
        /// <param name="sender">动作发起者</param>
        /// <param name="e">传递参数</param>
        private void imgIntakeValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;

                // The last two characters of the tag give the valve number; for example, a tag
                // ending in "07" passes 7 along with the full tag as the item name.
                string s = img.Tag.ToString();
                WriteIntakeValveStatus(int.Parse(s.Substring(s.Length - 2, 2)), s);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// 写入阀门状态
        /// </summary>
        /// <param name="i">阀门序号</param>
        /// <param name="s">线圈名称</param>
        private void WriteIntakeValveStatus(int i, string s)
        {
            try
            {
                // Refuses to open a second valve: if any valve is on and this one is not, the user
                // is told to close the others first.
                if (HasWorkingIntakeValve && !IntakeValveStatus[i - 1])
                {
                    string str = Application.Current.FindResource("M005") == null ? "请先关闭其他打开的进料阀" : Application.Current.FindResource("M005").ToString();
                    MessageBox.Show(str);
                    
                    return;
                }

                int nArea = 0, nBucket = 0;

                // The bucket lookup runs for both opening and closing, so a missing or duplicate
                // mapping blocks either action.
                DataTable dt = bm.GetBucketNoForManualMode(int.Parse(ScaleNo), i);
                if (dt.Rows.Count != 1)
                {
                    string str = Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("M006").ToString();
                    MessageBox.Show(str);
                    return;
                }
                nArea = int.Parse(dt.Rows[0]["AreaNo"].ToString());
                nBucket = int.Parse(dt.Rows[0]["PlcBucketNo"].ToString());
                // AreaNo must be 0 or more and PlcBucketNo 1 or more; anything else shows the
                // mapping error and writes nothing.
                if (nArea < 0 || nBucket < 1)
                {
                    string str = Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("M006").ToString();
                    MessageBox.Show(str);
                    return;
                }

                Dictionary<int, object> dic = new Dictionary<int, object>();

                dic.Clear();
                // b is false only when this valve is currently open, which turns the click into a
                // close; for example, clicking open valve 7 gives b = false and writes AreaNo and
                // BucketNo as 0.
                bool b = HasWorkingIntakeValve && IntakeValveStatus[i - 1] ? false : true;
                if (!b)
                {
                    nArea = 0;
                    nBucket = 0;
                }
                // One write carries the valve's coil together with the AreaNo and BucketNo items,
                // each matched by name.
                foreach (OPCDeviceService.Device.Item d in OPCGroupManualP.DeviceItem)
                {
                    if (d.Name == s)
                    {
                        dic.Add(d.ServerHandle, b);
                    }

                    if (d.Name == "AreaNo")
                    {
                        dic.Add(d.ServerHandle, nArea);
                    }

                    if (d.Name == "BucketNo")
                    {
                        dic.Add(d.ServerHandle, nBucket);
                    }
                }

                OPCGroupManualP.AsyncWrite(dic, DeviceServiceManualP.TransactionID);

                // Opening updates the flags at once, so a second click on another valve is refused
                // before the next read; closing waits for bindUI to clear them.
                if (b)
                {
                    HasWorkingIntakeValve = true;
                    IntakeValveStatus[i - 1] = true;
                }
            }
            catch 
            {
                throw;
            }
        }

        private void imgOtherValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;

                string s = img.Tag.ToString();
                // A tag not in this list falls through and writes nothing.
                switch (s)
                {
                    case "AirMachine":
                        WriteOtherValveStatus(s, AirMachineStatus);
                        break;
                    case "BlowdownValve":
                        WriteOtherValveStatus(s, BlowdownValveStatus);
                        break;
                    case "ValveToA_P":
                        WriteOtherValveStatus(s, ValveToAStatus);
                        break;
                    case "ValveToB_P":
                        WriteOtherValveStatus(s, ValveToBStatus);
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        private void WriteOtherValveStatus(string s, bool b)
        {
            try
            {
                Dictionary<int, object> dic = new Dictionary<int, object>();

                dic.Clear();
                foreach (OPCDeviceService.Device.Item d in OPCGroupManualP.DeviceItem)
                {
                    if (d.Name == s)
                    {
                        // Writes the opposite of the cached state, toggling the output; if no item
                        // has this name, an empty write is sent.
                        dic.Add(d.ServerHandle, !b);
                        break;
                    }
                }

                OPCGroupManualP.AsyncWrite(dic, DeviceServiceManualP.TransactionID);
            }
            catch 
            {
                throw;
            }
        }

        /// <summary>
        /// 关闭除急停外的手动按钮
        /// 在手动模式时需要调用
        /// </summary>
        public void OffButtonStatus()
        {
            try
            {
                // There is nothing to switch off before InitLoad has set up the group.
                if (OPCGroupManualP == null) return;

                Dictionary<int, object> status = new Dictionary<int, object>();
                status.Clear();
                foreach (OPCDeviceService.Device.Item d in OPCGroupManualP.DeviceItem)
                {
                    // Byte 0 items are the ones DataChange treats as booleans; all of them are
                    // written false in a single write.
                    if(d.Byte==0)
                    {
                        status.Add(d.ServerHandle, false);
                    }
                }
                OPCGroupManualP.AsyncWrite(status, DeviceServiceManualP.TransactionID);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        #endregion

        #endregion

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading detaches the OPC handlers so the group no longer calls into this control.
            this.Closed();
        }

        public void Closed()
        {
            try
            {
                if (OPCGroupManualP != null)
                {
                    // Removing with a new delegate instance works because delegates compare equal
                    // by target and method.
                    OPCGroupManualP.AsyncReadComplete -= new OPCDeviceService.Group.AsyncReadCompleteEventHandler(OPCGroupManualP_AsyncReadComplete);
                    this.OPCGroupManualP.DataChange -= new OPCDeviceService.Group.DataChangeEventHandler(OPCGroupManualP_DataChange);
                }
            }
            catch
                (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }
    }
}
