/*
 * Runs the manual-mode control panel for one weighing channel. It attaches to an OPC group chosen
 * by the channel number, shows that group's boolean items as valve images, and writes valve
 * commands back when an image is clicked. On construction, the group's device items are copied
 * into listManualP and an asynchronous read is started. The read-complete and data-change
 * callbacks both go to one handler, which updates listManualP and then redraws the images on the
 * UI thread. The redraw also refreshes the status fields and the intake-valve array, and the click
 * handlers use these to decide whether to open, close or refuse. Closed detaches the callbacks,
 * and OffButtonStatus writes false to every item whose Byte is zero.
 */
using Common;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPCDeviceService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// ucManualInterfaceL3.xaml 的交互逻辑
    /// </summary>
    public partial class ucManualInterfaceL3 : UserControl
    {
        /// <summary>
        /// nullable：Opc Net组件
        /// </summary>
        private OPCDeviceService.Server OPCServer;
        /// <summary>
        /// nullable：.NET设备服务组件
        /// </summary>
        private OPCDeviceService.Device.Server DeviceSeviceServer;
        /// <summary>
        /// nullable：系统配置类
        /// </summary>
        AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemSetting systemSetting;
        /// <summary>
        /// nullable：.NET设备服务组
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceManualP;
        /// <summary>
        /// nullable：Opc组
        /// </summary>
        OPCDeviceService.Group OPCGroupManualP;
        /// <summary>
        /// 泄放阀状态
        /// </summary>
        Boolean BlowdownValveStatus = false;
        /// <summary>
        /// 弛放料斗泄放阀状态
        /// </summary>
        Boolean RelayTankBlowdownValveStatus = false;
        /// <summary>
        /// 液添鼓气阀状态
        /// </summary>
        Boolean AirBlowingValveForLiquidStatus = false;
        /// <summary>
        /// Last read states of the ValveToA_L and ValveToB_L items, refreshed in bindUI. A click
        /// writes the negation of the stored value, so each click toggles the valve relative to the
        /// latest reading.
        /// </summary>
        Boolean ValveToAStatus = false;
        Boolean ValveToBStatus = false;
        /// <summary>
        /// nullable：系统配置实体类列表（手动）
        /// </summary>
        private List<SystemConfig> listManualP = new List<SystemConfig>();
        /// <summary>
        /// 称重通道编号
        /// </summary>
        private string ScaleNo = string.Empty;
        /// <summary>
        /// 设备组名称
        /// </summary>
        private string DeviceGroupName = string.Empty;
        /// <summary>
        /// True when bindUI found at least one intake valve reading true. WriteIntakeValveStatus
        /// uses it to allow only one intake valve open at a time.
        /// </summary>
        private Boolean HasWorkingIntakeValve =false;
        /// <summary>
        /// Eight slots: indexes 0 to 3 come from the images in gdIntakeValve1 and 4 to 7 from
        /// gdIntakeValve2. A clicked tag ending in number n uses slot n - 1, so a tag ending in
        /// "06" uses slot 5.
        /// </summary>
        private Boolean[] IntakeValveStatus = new Boolean[8];

        /// <summary>
        /// Data context for the two scale value displays, so they update from this object rather
        /// than from the OPC callbacks.
        /// </summary>
        private ScaleRealTimeNotify RealTimeValue;
        private AutoScale.BLL.AWS.B_MainForm bm = new AutoScale.BLL.AWS.B_MainForm();
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ucManualInterfaceL3()
        {
            // This constructor leaves the servers and group null and never calls InitLoad.
            // OffButtonStatus then returns early and Closed skips the unsubscribe.
            InitializeComponent();

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="OPCServer">Opc Net组件</param>
        /// <param name="DeviceSeviceServer">.NET设备服务组件</param>
        /// <param name="systemSetting">系统配置类</param>
        /// <param name="scaleNo">称重通道编号</param>
        public ucManualInterfaceL3(OPCDeviceService.Server OPCServer, OPCDeviceService.Device.Server DeviceSeviceServer, AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemSetting systemSetting, ScaleRealTimeNotify RealTimeValue, string scaleNo)
        {
            // All fields must be assigned before InitLoad, because it reads ScaleNo, both servers
            // and RealTimeValue.
            InitializeComponent();
            this.OPCServer = OPCServer;
            this.DeviceSeviceServer = DeviceSeviceServer;
            this.systemSetting = systemSetting;
            this.ScaleNo = scaleNo;
            this.RealTimeValue = RealTimeValue;
            this.InitLoad();

        }

        /// <summary>
        /// 界面加载
        /// </summary>
        private void InitLoad()
        {
            try
            {
                // 页面数据绑定
                ScaleValue.DataContext = RealTimeValue;
                middleScaleValue.DataContext = RealTimeValue;
                // Channel "1", "2" or "3" selects the group name. Any other value leaves
                // DeviceGroupName empty, and the group lookups below then only find a group whose
                // name is empty.
                switch (ScaleNo)
                {
                    case "1":
                         DeviceGroupName = "MS_ManualMode";
                        break;
                    case "2":
                         DeviceGroupName = "AS_ManualMode";
                        break;
                    case "3":
                         DeviceGroupName = "LS_ManualMode";
                        break;
                }
                //初始化界面
                if (OPCServer.ListOPCGroups.Where(nn => nn.opcGroup.Name == DeviceGroupName).Count()>0)
                {
                    // An OPC group with this name already exists on the server, so it is reused,
                    // and this control adds its own handlers to it. That shared use is why Closed
                    // must remove them.
                    this.DeviceServiceManualP = DeviceSeviceServer.listGroups.Where(n => n.Name == DeviceGroupName).FirstOrDefault();
                    this.OPCGroupManualP = OPCServer.ListOPCGroups.Where(nn => nn.opcGroup.Name == DeviceGroupName).FirstOrDefault();
                    OPCGroupManualP.AsyncReadComplete+=OPCGroupManualP_AsyncReadComplete;
                    OPCGroupManualP.DataChange += OPCGroupManualP_DataChange;
                    bindList(OPCGroupManualP, "listManualP");
                }
                else
                {
                    // Otherwise a new group is built from the device group of the same name.
                    this.DeviceServiceManualP = DeviceSeviceServer.listGroups.Where(n => n.Name == DeviceGroupName).FirstOrDefault();
                    // If no device group has this name, DeviceServiceManualP is null here. Any
                    // exception from construction, InitLoad or bindList ends up in the catch below
                    // and is only logged.
                    OPCGroupManualP = new Group(this.OPCServer, this.DeviceServiceManualP);
                    OPCGroupManualP.AsyncReadComplete+=OPCGroupManualP_AsyncReadComplete;
                    OPCGroupManualP.DataChange += OPCGroupManualP_DataChange;
                    OPCGroupManualP.InitLoad();
                    bindList(OPCGroupManualP, "listManualP");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.log);
            }
        }

        /// <summary>
        /// 读取值变化
        /// </summary>
        /// <param name="TransactionID">值</param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="ItemValues"></param>
        /// <param name="Qualities"></param>
        /// <param name="TimeStamps"></param>
        private void OPCGroupManualP_DataChange(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps)
        {
            try
            {
                //读取完成无错误则读取值
                if (Qualities.Length > 0)
                {
                    // Qualities is copied into a plain int array so it can be tested with LINQ.
                    // The batch is applied only when every quality equals 192; one other value
                    // discards the whole batch.
                    int[] Q = new int[Qualities.Length];
                    Array.Copy(Qualities, Q, Qualities.Length);
                    if (Q.Where(b => b != 192).Count() == 0)
                    {
                        int[] CH = new int[ClientHandles.Length];
                        Array.Copy(ClientHandles, CH, ClientHandles.Length);
                        // Only items whose Byte is zero are updated, and they are parsed as
                        // booleans. A value that does not parse throws, the catch logs it, and
                        // bindUI is skipped for that batch.
                        foreach (SystemConfig s in listManualP)
                        {
                            for (int j = 0; j < CH.Length; j++)
                            {
                                if (s.ClientHandle == CH[j] && s.Byte == 0)
                                {
                                    // ItemValues is read at j + 1 while CH is indexed from 0, so
                                    // the value array is taken to start at index 1. With two
                                    // handles, CH[0] pairs with ItemValues[1] and CH[1] with
                                    // ItemValues[2].
                                    s.Value = Boolean.Parse(ItemValues.GetValue(j + 1).ToString());
                                }
                            }
                        }
                        bindUI(listManualP);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.log);
            }
        }
        private void OPCGroupManualP_AsyncReadComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps, ref Array Errors)
        {
            // The Errors array is ignored. Completed reads go through the same quality check and
            // update path as pushed changes.
            OPCGroupManualP_DataChange(TransactionID, NumItems, ref ClientHandles, ref ItemValues, ref Qualities, ref TimeStamps);
        }

        /// <summary>
        /// 绑定读到的值
        /// </summary>
        /// <param name="lsc">SystemCondition类型</param>
        private void bindUI(List<SystemConfig> lsc)
        {

            try
            {
                // The callbacks can arrive off the UI thread, and the images can only be changed
                // on the dispatcher's thread. Invoke runs this block there and blocks until it
                // finishes.
                Action action = delegate
                {
                    int n = 0;
                    int TotalNumber = 0;
                    for (int i = 0; i < gdIntakeValve1.Children.Count; i++)
                    {
                        n = 0;
                        Image img = (Image)gdIntakeValve1.Children[i];
                        BindReadValue(lsc, img, ref n);
                        // n is 1 only when the image's item was found and read true. If the first
                        // grid had three images read as off, on, off, slots 0 to 2 become false,
                        // true, false and TotalNumber becomes 1.
                        IntakeValveStatus[i] = (n == 1 ? true : false);
                        TotalNumber = TotalNumber + n;
                    }
                    for (int i = 0; i < gdIntakeValve2.Children.Count; i++)
                    {
                        n = 0;
                        Image img = (Image)gdIntakeValve2.Children[i];
                        BindReadValue(lsc, img, ref n);
                        // The second grid starts at slot 4 whatever the first grid's size. With
                        // more than four images in either grid, the array is overrun or its slots
                        // overlap.
                        IntakeValveStatus[i + 4] = (n == 1 ? true : false);
                        TotalNumber = TotalNumber + n;
                    }
                    HasWorkingIntakeValve = (TotalNumber > 0 ? true : false);
                    // TotalNumber is reset before each single valve, so each status flag reflects
                    // only its own image's item.
                    TotalNumber = 0;
                    BindReadValue(lsc, imgBlowdownWeighingTank, ref TotalNumber);
                    BlowdownValveStatus = (TotalNumber > 0 ? true : false);

                    TotalNumber = 0;
                    BindReadValue(lsc, imgBlowdownRelayTank, ref TotalNumber);
                    RelayTankBlowdownValveStatus = (TotalNumber > 0 ? true : false);

                    TotalNumber = 0;
                    BindReadValue(lsc, imgAirBlowingValveForLiquid, ref TotalNumber);
                    AirBlowingValveForLiquidStatus = (TotalNumber > 0 ? true : false);

                    TotalNumber = 0;
                    BindReadValue(lsc, imgValveToA, ref TotalNumber);
                    ValveToAStatus = (TotalNumber > 0 ? true : false);

                    TotalNumber = 0;
                    BindReadValue(lsc, imgValveToB, ref TotalNumber);
                    ValveToBStatus = (TotalNumber > 0 ? true : false);
                };
                this.Dispatcher.Invoke(action);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.log);
            }
        }

        /// <summary>
        /// 绑定读到的值
        /// </summary>
        /// <param name="lsc">SystemCondition类型</param>
        private void BindReadValue(List<SystemConfig> lsc, Image img, ref int n)
        {
            try
            {
                // n starts at zero, so n stays 0 when no item name matches the image's Tag or the
                // cast below throws. In both cases the image's picture is left unchanged.
                n = 0;
                foreach (var item in lsc)
                {
                    // An image is tied to an OPC item only by its Tag text, which must equal the
                    // item name exactly. Only the first matching item is used, because of the
                    // break.
                    if (item.ItemName == img.Tag.ToString())
                    {
                        // A null or non-boolean Value makes the cast throw. The exception is
                        // logged and the image keeps its previous picture.
                        if ((bool)item.Value == true)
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.log);
            }
        }

        /// <summary>
        /// 绑定OPCitem到List
        /// </summary>
        /// <param name="group">.NET测试组</param>
        /// <param name="ListName">目标列名称</param>
        private void bindList(Group group, string ListName)
        {
            try
            {
                SystemConfig sc;
                switch (ListName)
                {
                    case "listManualP":
                        // The list is cleared first so that rebuilding it does not add the same
                        // items twice.
                        listManualP.Clear();
                        break;
                }
                foreach (OPCDeviceService.Device.Item item in group.DeviceItem)
                {
                    sc = new SystemConfig();
                    sc.ItemName = item.Name;
                    // The client handle is what the data-change handler uses to match incoming
                    // values to entries. The server handle is what reads and writes address.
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
                // The read must start only after the list is filled, because the results are
                // matched against listManualP. The rethrow below passes any failure up to the
                // caller's catch.
                GetSystemParameter(ListName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 根据ListName判断读取哪个列
        /// </summary>
        /// <param name="ListName">列名称</param>
        private void GetSystemParameter(string ListName)
        {
            //异步执行
            try
            {
                using (BackgroundWorker bwManual = new BackgroundWorker())
                {
                    RunWorkerCompletedEventHandler rwceh = null;
                    // The read is issued on a worker thread so the constructor does not wait on
                    // it. Its results arrive later through AsyncReadComplete, not through this
                    // worker.
                    bwManual.DoWork += (send, args) =>
                    {
                        try
                        {
                            switch (ListName)
                            {
                                case "listManualP":
                                    int[] iHManual = new int[OPCGroupManualP.DeviceItem.Count()];
                                    for (int i = 0; i < OPCGroupManualP.DeviceItem.Count(); i++)
                                    {
                                        // Every item in the group is requested, in DeviceItem
                                        // order, using the device group's TransactionID.
                                        iHManual[i] = OPCGroupManualP.DeviceItem[i].ServerHandle;
                                    }
                                    OPCGroupManualP.AsyncRead(iHManual, DeviceServiceManualP.TransactionID);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.log);
                        }
                    };
                    rwceh = (send, args) =>
                    {
                        bwManual.Dispose();
                    };
                    bwManual.RunWorkerCompleted += rwceh;
                    bwManual.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.log);
            }
        }

        /// <summary>
        /// 按钮左键单击
        /// </summary>
        private void imgIntakeValve_MouseLeftButtonDown
    (object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                string imgTag = img.Tag.ToString();
                // The last two characters of the Tag must be digits giving the valve number. A Tag
                // ending in "03" gives 3, and a shorter or non-numeric ending throws, which is
                // caught and shown in a message box.
                WriteIntakeValveStatus(int.Parse(imgTag.Substring(imgTag.Length - 2, 2)), imgTag);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.log);
            }
        }
        /// <summary>
        /// 向OPC Server写入进料阀门状态
        /// </summary>
        /// <param name="s">按钮TAG类型</param>
        private void WriteIntakeValveStatus(int i, string s)
        {
            string stmp = "";
            // Refuses a click on a closed valve while any other intake valve reads open. A click
            // on the open valve itself passes, because it closes that valve.
            if (HasWorkingIntakeValve && !IntakeValveStatus[i-1]) {
                stmp = System.Windows.Application.Current.FindResource("M005") == null ? "请先关闭其他打开的进料阀" : System.Windows.Application.Current.FindResource("M005").ToString();           
                MessageBox.Show(stmp);
                return;
            }
            int AreaNo=0, BucketNo=0;  
            // The bucket lookup runs before the open/close decision. So a click that would close a
            // valve is also stopped unless exactly one row matches the channel and valve number.
            DataTable dt = bm.GetBucketNoForManualMode(int.Parse(ScaleNo), i);
            if (!(dt.Rows.Count == 1))
            {
                stmp = System.Windows.Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : System.Windows.Application.Current.FindResource("M006").ToString();
                MessageBox.Show(stmp);
                return;
            }
            AreaNo = int.Parse(dt.Rows[0]["AreaNo"].ToString());
            BucketNo = int.Parse(dt.Rows[0]["PlcBucketNo"].ToString());
            // The area number must be positive and the bucket number at least 1, otherwise the
            // pairing is reported as invalid and nothing is written.
            if (AreaNo <= 0 || BucketNo < 1)
            { 
                stmp = System.Windows.Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : System.Windows.Application.Current.FindResource("M006").ToString();
                MessageBox.Show(stmp);
                return;
            }
            Dictionary<int, object> Dic = new Dictionary<int, object>();
            Dic.Clear();
            // Status is false only when the clicked valve is the one already open; otherwise the
            // click opens it. On close, AreaNo and BucketNo are written as 0 together with the
            // valve item's false.
            bool Status = (HasWorkingIntakeValve && IntakeValveStatus[i-1] ? false : true);
            if (!Status)
            { AreaNo = 0; BucketNo = 0; }
            // The valve item, AreaNo and BucketNo are put in one dictionary so they go out in a
            // single write. A name that appears twice in the group would throw on the duplicate
            // key.
            foreach (OPCDeviceService.Device.Item item in OPCGroupManualP.DeviceItem)
            {
                if (item.Name == s)
                {
                    Dic.Add(item.ServerHandle, Status);
                }
                if(item.Name == "AreaNo")
                {
                    Dic.Add(item.ServerHandle, AreaNo);
                }
                if(item.Name == "BucketNo")
                {
                    Dic.Add(item.ServerHandle, BucketNo);
                }
            }
            OPCGroupManualP.AsyncWrite(Dic, DeviceServiceManualP.TransactionID);
            // After an opening write, the local flags are set right away, without waiting for the
            // next reading, so a second click is treated as a close. A closing write leaves them
            // for the next data change to clear.
            if (Status)
            {
                HasWorkingIntakeValve = true;
                IntakeValveStatus[i-1] = true;
            }
        }

        /// <summary>
        /// 泄放阀、两个输送泵按钮的左键单击
        /// </summary>
        private void imgOtherValve_MouseLeftButtonDown
            (object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                string imgTag = img.Tag.ToString();
                // Tags not listed here are ignored, so each image's Tag must be one of these item
                // names.
                switch (imgTag)
                {
                    case "AirBlowingValveForLiquid":
                        WriteOtherValveStatus(imgTag, AirBlowingValveForLiquidStatus);
                        break;
                    case "BlowdownValve":
                        WriteOtherValveStatus(imgTag, BlowdownValveStatus);
                        break;
                    case "RelayTankBlowdownValve":
                        WriteOtherValveStatus(imgTag, RelayTankBlowdownValveStatus);
                        break;
                    case "ValveToA_L":
                        WriteOtherValveStatus(imgTag, ValveToAStatus);
                        break;
                    case "ValveToB_L":
                        WriteOtherValveStatus(imgTag, ValveToBStatus);
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.log);
            }
        }

        /// <summary>
        /// 向OPC Server写入泄放阀或两个输送泵状态
        /// </summary>
        /// <param name="s">按钮TAG类型</param>
        private void WriteOtherValveStatus(string s, Boolean b)
        {
            try
            {
                Dictionary<int, object> Dic = new Dictionary<int, object>();
                Dic.Clear();
                foreach (OPCDeviceService.Device.Item item in OPCGroupManualP.DeviceItem)
                {
                    if (item.Name == s)
                    {
                        // Writes the negation of the last read state. If no item has this name, an
                        // empty dictionary is still passed to AsyncWrite.
                        Dic.Add(item.ServerHandle, !b);
                        break;
                    }
                }
                OPCGroupManualP.AsyncWrite(Dic, DeviceServiceManualP.TransactionID);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 切换到其它界面时关闭所有状态
        /// </summary>
        public void OffButtonStatus()
        {
            try
            {
                // Without a group there is nothing to switch off, as when the default constructor
                // was used or InitLoad failed.
                if(this.OPCGroupManualP == null)
                    return;
                Dictionary<int, object> Dic = new Dictionary<int, object>();
                Dic.Clear();
                foreach (OPCDeviceService.Device.Item item in OPCGroupManualP.DeviceItem)
                {
                    // Only items whose Byte is zero are set to false, the same items the
                    // data-change handler treats as booleans. Items whose Byte is nonzero keep
                    // their values.
                    if (item.Byte == 0)
                    {
                        Dic.Add(item.ServerHandle, false);
                    }
                }
                OPCGroupManualP.AsyncWrite(Dic, DeviceServiceManualP.TransactionID);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.log);
            }
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading only detaches the callbacks; it writes nothing to the group.
            Closed();
        }

        public void Closed()
        {
            try
            {
                if (OPCGroupManualP != null)
                {
                    // The group can outlive this control, as when it was reused from the server's
                    // list. Removing the handlers stops later callbacks from reaching an unloaded
                    // control, and calling this twice is harmless because removing an absent
                    // handler has no effect.
                    OPCGroupManualP.AsyncReadComplete -= OPCGroupManualP_AsyncReadComplete;
                    OPCGroupManualP.DataChange -= OPCGroupManualP_DataChange;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.log);
            }
        }
    }
}
