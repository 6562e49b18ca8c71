/*
 * Provides the manual valve panel for one scale: it attaches to an OPC group of switch items,
 * shows each valve's state as an on/off image, and writes switch commands back to the PLC when an
 * image is clicked. InitLoad picks or builds the group, hooks its DataChange and AsyncReadComplete
 * events, copies its items into listManualP and starts an initial asynchronous read. Both events
 * update listManualP and then bindUI, which redraws the images and refreshes the cached valve
 * flags. The click handlers use those flags to decide what to write. At most one intake valve may
 * be open at a time. OffButtonStatus and Closed are for shutting the panel down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoScale.Model;
using AutoScale.BLL;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Data;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using Common;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// ucManualInterfaceL1.xaml 的交互逻辑
    /// </summary>
    public partial class ucManualInterfaceL1 : System.Windows.Controls.UserControl
    {
        #region 变量

        /// <summary>
        /// Server that owns the OPC groups; InitLoad looks up and creates groups through it.
        /// </summary>
        OPCDeviceService.Server OPCServer;//OPC服务器对象
        /// <summary>
        /// Configured device layout; its group list supplies the item definitions and the
        /// TransactionID used for every read and write.
        /// </summary>
        OPCDeviceService.Device.Server DeviceSeviceServer;//OPC服务器设置的参数
        OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemSetting systemSetting;

        //手动操作
        OPCDeviceService.Device.Group DeviceServiceManualP; //存放OPC服务提供的设备信息
        /// <summary>
        /// Live group used for all reads and writes; stays null when the parameterless constructor
        /// is used, which OffButtonStatus and Closed check for.
        /// </summary>
        OPCDeviceService.Group OPCGroupManualP; //实现与PLC交互的组
        /// <summary>
        /// One entry per group item, rebuilt by bindList, filled with values by the data-change
        /// handler and read by bindUI.
        /// </summary>
        List<SystemConfig> listManualP = new List<SystemConfig>();

        /// <summary>
        /// Expected to be "1", "2" or "3"; it selects the group name and is parsed as an integer
        /// for the bucket lookup.
        /// </summary>
        string ScaleNo = String.Empty;
        string DeviceGroupName = String.Empty;

        /// <summary>
        /// True when the last refresh showed any intake valve open; WriteIntakeValveStatus sets it
        /// early after an open command.
        /// </summary>
        bool HasWorkingIntakeValve = false;
        /// <summary>
        /// Slot k - 1 holds intake valve k; the first grid fills slots from 0, the second from 4.
        /// </summary>
        bool[] IntakeValveStatus = new bool[8];
        /// <summary>
        /// The three flags below are the last displayed states; a click on one of these valves
        /// writes the opposite value.
        /// </summary>
        bool BlowdownValveStatus;
        bool RelayTankBlowdownValveStatus;
        bool AirBlowingValveForLiquidStatus;

        /// <summary>
        /// Used only for the bucket lookup when an intake valve is opened or closed.
        /// </summary>
        AutoScale.BLL.AWS.B_MainForm bm = new AutoScale.BLL.AWS.B_MainForm();

        ScaleRealTimeNotify RealTimeValue;
        #endregion

        #region 构造函数

        /// <summary>
        /// Designer constructor: no OPC group is attached, so clicks fail and shutdown calls do
        /// nothing.
        /// </summary>
        public ucManualInterfaceL1() 
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the shared OPC objects and settings, then connects at once through InitLoad.
        /// </summary>
        public ucManualInterfaceL1(OPCDeviceService.Server OPCServer, OPCDeviceService.Device.Server DeviceSeviceServer, OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.SystemSetting systemSetting, ScaleRealTimeNotify RealTimeValue, string scaleNo)
        {
            InitializeComponent();
            this.OPCServer = OPCServer;
            this.DeviceSeviceServer = DeviceSeviceServer;
            this.systemSetting = systemSetting;
            ScaleNo = scaleNo;
            this.RealTimeValue = RealTimeValue;
            InitLoad();
        }

        #endregion

        #region 通用方法

        private void InitLoad()
        {
            try
            {
                // Both weight displays bind to the shared real-time notifier passed in by the
                // caller.
                ScaleValue.DataContext = RealTimeValue;
                middleScaleValue.DataContext = RealTimeValue;
                // Any other scale number leaves DeviceGroupName empty.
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
                // A group of this name already on the server is reused and only gets handlers
                // attached; otherwise a new group is built and loaded.
                if ((OPCServer.ListOPCGroups).Where(nn => nn.opcGroup.Name == DeviceGroupName).Count() > 0)
                {
                    // Closed only detaches handlers and leaves the group on the server, so a later
                    // panel for the same scale takes this branch and does not load the group
                    // again.
                    DeviceServiceManualP = (DeviceSeviceServer.listGroups).Where(n => n.Name == DeviceGroupName).FirstOrDefault();
                    OPCGroupManualP = (OPCServer.ListOPCGroups).Where(nn => nn.opcGroup.Name == DeviceGroupName).FirstOrDefault();

                    OPCGroupManualP.AsyncReadComplete += new OPCDeviceService.Group.AsyncReadCompleteEventHandler(OPCGroupManualP_AsyncReadComplete);
                    OPCGroupManualP.DataChange += new OPCDeviceService.Group.DataChangeEventHandler(OPCGroupManualP_DataChange);
                    bindList(OPCGroupManualP, "listManualP");
                }
                else
                {
                    DeviceServiceManualP = (DeviceSeviceServer.listGroups).Where(n => n.Name == DeviceGroupName).FirstOrDefault();
                    OPCGroupManualP = new  OPCDeviceService.Group(OPCServer, DeviceServiceManualP);
                    OPCGroupManualP.AsyncReadComplete += new OPCDeviceService.Group.AsyncReadCompleteEventHandler(OPCGroupManualP_AsyncReadComplete);
                    OPCGroupManualP.DataChange += new OPCDeviceService.Group.DataChangeEventHandler(OPCGroupManualP_DataChange);
                    // Only a newly built group is loaded; handlers are attached first so no early
                    // callback is missed.
                    OPCGroupManualP.InitLoad();
                    bindList(OPCGroupManualP, "listManualP");
                }
            }
            catch (Exception e)
            {
                // Any failure here leaves the panel without live data; it is only logged.
                Log.GetIns().WriteErrorLog(e, Log.LogType.WARING);
            }
        }

        /// <summary>
        /// Applies a batch of item values from the PLC to listManualP and redraws. It also receives
        /// the initial read results through AsyncReadComplete.
        /// </summary>
        void OPCGroupManualP_DataChange(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps)
        {
            try
            {
                //如果Quality不是good，会出现越务错误 2012-09-10
                if (Qualities.Length > 0)
                {
                    int[] clientid = new int[Qualities.Length];
                    Array.Copy(Qualities, clientid, Qualities.Length);
                    // The batch is applied only when every quality equals 192; one other value
                    // drops the whole batch.
                    if ((clientid).Where(b => b != 192).Count() == 0)
                    {

                        int[] id = new int[ClientHandles.Length];
                        Array.Copy(ClientHandles, id, ClientHandles.Length);


                        // Only items with Byte equal to 0 are treated as boolean switches. Any
                        // other item keeps its old value.
                        foreach (var s in listManualP)
                        {
                            for (int i = 0; i < id.Length; i++)
                            {
                                if (s.ClientHandle == id[i] && s.Byte == 0)
                                {
                                    // The value for id[i] is read at index i + 1, so ItemValues is
                                    // taken to start at index 1. A value that is not "True" or
                                    // "False" throws, and the redraw is skipped.
                                    s.Value = bool.Parse(ItemValues.GetValue(i + 1).ToString());
                                }
                            }
                        }
                        bindUI(listManualP);
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.WARING);
            }
        }
       
        /// <summary>
        /// Initial read results go through the same path as live changes.
        /// </summary>
        void OPCGroupManualP_AsyncReadComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps, ref Array Errors)
        {
            OPCGroupManualP_DataChange(TransactionID, NumItems, ref ClientHandles, ref ItemValues, ref Qualities, ref TimeStamps);
        }

        /// <summary>
        /// OPC callbacks do not arrive on the UI thread, so the redraw and flag updates run
        /// synchronously through the Dispatcher.
        /// </summary>
        private void bindUI(List<SystemConfig> lsc)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(delegate
                    {
                        int n = 0;
                        int m = 0;
                        int i = 0;
                        // Every child of the intake grids must be an Image. m is 1 for an open
                        // valve and 0 otherwise, so n counts the open intake valves.
                        for (; i < gdIntakeValve1.Children.Count; i++)
                        {
                            m = 0;
                            Image img = (Image)gdIntakeValve1.Children[i];
                            BindReadValue(lsc, img, ref m);
                            // The first grid's child at position i is valve i + 1.
                            IntakeValveStatus[i] = (m == 1);
                            n = n + m;
                        }

                        i = 0;
                        for (; i < gdIntakeValve2.Children.Count; i++)
                        {
                            m = 0;
                            Image img = (Image)gdIntakeValve2.Children[i];
                            BindReadValue(lsc, img, ref m);
                            // The second grid's child at position i is valve i + 5; for example,
                            // child 0 goes to slot 4, which is valve 5.
                            IntakeValveStatus[i + 4] = (m == 1);
                            n = n + m;
                        }
                        // Cleared again here when a refresh shows every intake valve closed.
                        HasWorkingIntakeValve = (n > 0);

                        n = 0;
                        BindReadValue(lsc, imgBlowdownWeighingTank, ref n);
                        BlowdownValveStatus = n > 0;

                        n = 0;
                        BindReadValue(lsc, imgBlowdownRelayTank, ref n);
                        RelayTankBlowdownValveStatus = n > 0;

                        n = 0;
                        BindReadValue(lsc, imgAirBlowingValveForLiquid, ref n);
                        AirBlowingValveForLiquidStatus = n > 0;
                    }));
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.WARING);
            }
        }

        /// <summary>
        /// Finds the first list entry whose ItemName equals the image Tag and shows the on image
        /// when its value is true. n is 1 for on and 0 for off. It stays 0 when no entry matches or
        /// the value is null, and the image is then left unchanged.
        /// </summary>
        private void BindReadValue(List<SystemConfig> lsc, Image img, ref int n)
        {
            try
            {
                n = 0;
                foreach (SystemConfig s in lsc)
                {
                    if (s.ItemName == img.Tag.ToString())
                    {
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
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.WARING);
            }
        }

        /// <summary>
        /// Rebuilds listManualP from the group's items and then requests their current values.
        /// Entries start with no value until the read completes. Other list names add nothing.
        /// </summary>
        private void bindList(OPCDeviceService.Group group, string ListName)
        {
            try
            {
                SystemConfig s;
                switch (ListName)
                {
                    case "listManualP":
                        listManualP.Clear();
                        break;
                }
                foreach (OPCDeviceService.Device.Item it in group.DeviceItem)
                {
                    s = new SystemConfig();
                    s.ItemName = it.Name;
                    s.ClientHandle = it.ClientHandle;
                    s.ServerHandle = it.ServerHandle;
                    s.ShowMassage = it.Name;
                    s.DecimalDigit = it.DecimalDigit;
                    s.Type = it.Type;
                    s.Byte = it.Byte;
                    switch (ListName)
                    {
                        case "listManualP":
                            listManualP.Add(s);
                            break;
                    }
                }
                GetSystemParameter(ListName);
            }
            catch (Exception e)
            {
                // Rethrown so that InitLoad's handler logs it.
                throw e;
            }
        }

        /// <summary>
        /// Reads every item of the group on a background thread. Results come back through
        /// AsyncReadComplete, which fills listManualP and redraws.
        /// </summary>
        private void GetSystemParameter(string ListName)
        {
            try
            {
                System.ComponentModel.BackgroundWorker bw;
                using (bw = new System.ComponentModel.BackgroundWorker())
                {
                    bw.DoWork += new System.ComponentModel.DoWorkEventHandler(
                          (send, args) =>
                          {
                              try
                              {
                                  int[] serverHandles;
                                  switch (ListName)
                                  {
                                      case "listManualP":
                                          serverHandles = new int[(OPCGroupManualP.DeviceItem).Count()];
                                          for (int i = 0; i < (OPCGroupManualP.DeviceItem).Count(); i++)
                                          {
                                              serverHandles[i] = OPCGroupManualP.DeviceItem[i].ServerHandle;
                                          }
                                          OPCGroupManualP.AsyncRead(serverHandles, DeviceServiceManualP.TransactionID);
                                          break;
                                  }
                              }
                              catch (Exception e)
                              {
                                  Log.GetIns().WriteErrorLog(e, Log.LogType.WARING); 
                              }

                          }
                          );
                    bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(
                        (send, args) =>
                        {
                            bw.Dispose();
                        }
                        );
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.WARING); 
            }
        }

        /// <summary>
        /// The last two characters of the image Tag give the valve number. For example, a Tag
        /// ending in "03" selects valve 3. The whole Tag is used as the OPC item name.
        /// </summary>
        private void imgIntakeValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                string ItemName = img.Tag.ToString();

                WriteIntakeValveStatus(int.Parse(ItemName.Substring(ItemName.Length - 2, 2)), ItemName);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WARING); 
            }
        }

        /// <summary>
        /// Opens valve i (1 to 8) together with its area and bucket numbers, or closes it if it is
        /// the open one.
        /// </summary>
        private void WriteIntakeValveStatus(int i, string s)
        {
            try
            {
                // Enforces one open intake valve: clicking a closed valve while another is open
                // only shows a warning.
                if (HasWorkingIntakeValve && IntakeValveStatus[i-1] == false)
                {
                    // The fallback text is used when the resource is not a non-empty string.
                    string warningInfo = string.IsNullOrEmpty(Application.Current.FindResource("M005") as string) ? "请先关闭其他打开的进料阀" : Application.Current.FindResource("M005").ToString();
                    MessageBox.Show(warningInfo);
                    return;
                }

                int areaNo = 0;
                int bucketNo = 0;
                // The lookup runs for closing as well, so a mismatch also blocks closing.
                DataTable dt = bm.GetBucketNoForManualMode(int.Parse(ScaleNo), i);
                if (dt.Rows.Count != 1)
                {
                    string warningInfo = string.IsNullOrEmpty(Application.Current.FindResource("M006") as string) ? "进料管道与料桶匹配出错" : Application.Current.FindResource("M006").ToString();
                    MessageBox.Show(warningInfo);
                    return;
                }

                areaNo = int.Parse(dt.Rows[0]["AreaNo"].ToString());
                bucketNo = int.Parse(dt.Rows[0]["PlcBucketNo"].ToString());
                // Area numbers start at 0 and bucket numbers at 1. Anything lower means the
                // mapping is unusable.
                if (areaNo < 0 || bucketNo < 1)
                {
                    string warningInfo = string.IsNullOrEmpty(Application.Current.FindResource("M006") as string) ? "进料管道与料桶匹配出错" : Application.Current.FindResource("M006").ToString();
                    MessageBox.Show(warningInfo);
                    return;
                }

                Dictionary<int, object> DicWrite = new Dictionary<int, object>();
                DicWrite.Clear();
                // flag is false only when this valve is the open one. For example, with valve 3
                // open, clicking valve 3 gives false and writes area 0 and bucket 0.
                bool flag = HasWorkingIntakeValve && IntakeValveStatus[i-1] ? false : true;
                if (!flag)
                {
                    areaNo = 0;
                    bucketNo = 0;
                }

                // The valve switch, AreaNo and BucketNo go in one asynchronous write.
                foreach (OPCDeviceService.Device.Item it in OPCGroupManualP.DeviceItem)
                {
                    if (it.Name == s) { DicWrite.Add(it.ServerHandle, flag); }
                    if (it.Name == "AreaNo") { DicWrite.Add(it.ServerHandle, areaNo); }
                    if (it.Name == "BucketNo") { DicWrite.Add(it.ServerHandle, bucketNo); }
                }

                OPCGroupManualP.AsyncWrite(DicWrite, DeviceServiceManualP.TransactionID);

                // After an open command the flags are set right away, so a second click is blocked
                // before the PLC reports back. After a close, they wait for the next data change
                // to clear them.
                if (flag)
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

        /// <summary>
        /// Only the three tags named below are handled; clicks on other tags are ignored.
        /// </summary>
        private void imgOtherValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                string ItemName = img.Tag.ToString();

                switch (ItemName)
                {
                    case "AirBlowingValveForLiquid":
                        WriteOtherValveStatus(ItemName, AirBlowingValveForLiquidStatus);
                        break;
                    case "BlowdownValve":
                        WriteOtherValveStatus(ItemName, BlowdownValveStatus);
                        break;
                    case "RelayTankBlowdownValve":
                        WriteOtherValveStatus(ItemName, RelayTankBlowdownValveStatus);
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WARING); 
            }
        }

        /// <summary>
        /// Writes !b to the first item named s. If no item has that name, an empty write is sent.
        /// Before any data has arrived b is false, so the first click writes true.
        /// </summary>
        private void WriteOtherValveStatus(string s, bool b)
        {
            try
            {
                Dictionary<int, object> DicWrite = new Dictionary<int, object>();
                DicWrite.Clear();
                foreach (OPCDeviceService.Device.Item it in OPCGroupManualP.DeviceItem)
                {
                    if (it.Name == s)
                    {
                        DicWrite.Add(it.ServerHandle, !b);
                        break;
                    }
                }
                OPCGroupManualP.AsyncWrite(DicWrite, DeviceServiceManualP.TransactionID);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Switches all valves off when leaving manual mode; does nothing when no group was
        /// set up.
        /// </summary>
        public void OffButtonStatus()
        {
            try
            {
                if (OPCGroupManualP == null)
                    return;
                Dictionary<int, object> DicWrite = new Dictionary<int, object>();
                DicWrite.Clear();
                foreach (OPCDeviceService.Device.Item it in OPCGroupManualP.DeviceItem)
                {
                    if (it.Byte == 0)
                    {
                        DicWrite.Add(it.ServerHandle, false);
                    }
                }
                OPCGroupManualP.AsyncWrite(DicWrite, DeviceServiceManualP.TransactionID);
            }
            catch(Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.WARING); 
            }
        }

        /// <summary>
        /// Detaches from the group whenever the panel leaves the visual tree.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Closed();
        }

        /// <summary>
        /// The handlers are removed using new delegate instances. This works because delegates
        /// compare equal by target and method. The group itself stays on the server.
        /// </summary>
        public void Closed()
        {
            try
            {
                if (OPCGroupManualP != null)
                {
                    OPCGroupManualP.AsyncReadComplete -= new OPCDeviceService.Group.AsyncReadCompleteEventHandler(OPCGroupManualP_AsyncReadComplete);
                    OPCGroupManualP.DataChange -= new OPCDeviceService.Group.DataChangeEventHandler(OPCGroupManualP_DataChange);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.WARING); 
            }
        }
    

        #endregion
    }
}
