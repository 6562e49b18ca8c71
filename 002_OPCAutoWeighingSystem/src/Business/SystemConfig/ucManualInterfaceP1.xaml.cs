/*
 * Provides a manual-control panel for one scale's intake valves, air machine and blowdown valves,
 * driven through an OPC group chosen by the scale number. On construction the control finds or
 * creates that group, attaches its read and change callbacks, mirrors the group's items into
 * listManualP and requests an asynchronous read of every item. Each read result or data change
 * updates the boolean Values in listManualP, and bindUI then repaints the button images on the UI
 * thread and recomputes the cached valve flags. Clicks turn those cached flags into asynchronous
 * writes, with intake valves limited to one open at a time and paired with an area and bucket
 * number. Closed detaches the callbacks when the control unloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using AutoScale.BLL.AWS;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// ucManualInterfaceP1.xaml 的交互逻辑
    /// </summary>
    public partial class ucManualInterfaceP1 : UserControl
    {
        /// <summary>
        /// Server holding the live OPC groups; InitLoad searches its ListOPCGroups so an existing
        /// group for this scale is reused instead of being created again.
        /// </summary>
        OPCDeviceService.Server OPCServer;
        /// <summary>
        /// Device definitions whose listGroups supply the group description and the TransactionID
        /// passed with every read and write here.
        /// </summary>
        OPCDeviceService.Device.Server DeviceSeviceServer;
        SystemSetting systemSetting;
        /// <summary>
        /// Mirror of the group's items, rebuilt by bindList; DataChange stores item values into it
        /// and bindUI reads them back by ItemName.
        /// </summary>
        List<SystemConfig> listManualP = new List<SystemConfig>();

        /// <summary>
        /// Device-side description of the manual-mode group; besides building a new OPC group it
        /// provides the TransactionID for reads and writes.
        /// </summary>
        OPCDeviceService.Device.Group DeviceServiceManualP;
        /// <summary>
        /// Live OPC group that raises the read and change callbacks and receives the writes; null
        /// until InitLoad assigns it.
        /// </summary>
        OPCDeviceService.Group OPCGroupManualP;


        /// <summary>
        /// 标识秤头值
        /// </summary>
        string ScaleNo = string.Empty;

        /// <summary>
        /// 标识组名
        /// </summary>
        string DeviceGroupName = string.Empty;

        /// <summary>
        /// 标识进料阀是否已开启
        /// </summary>
        bool HasWorkingIntakeValve = false;

        /// <summary>
        /// 记录进料阀的开关值
        /// </summary>
        bool[] IntakeValveStatus = new bool[12];

        /// <summary>
        /// 记录出风机开关值
        /// </summary>
        bool AirMachineStatus = false;

        /// <summary>
        /// 记录吹扫阀开关值
        /// </summary>
        bool BlowdownValveStatus = false;

        /// <summary>
        /// 记录出气缓冲罐吹扫阀开关值
        /// </summary>
        bool RelayTankBlowdownValveStatus = false;

        /// <summary>
        /// Business object used here only to look up the area and PLC bucket number for an intake
        /// valve.
        /// </summary>
        B_MainForm bm = new B_MainForm();

        /// <summary>
        /// 记录秤位数值
        /// </summary>
        ScaleRealTimeNotify RealTimeValue;

        /// <summary>
        /// Builds only the visual tree: no group is attached, so OPCGroupManualP stays null and
        /// OffButtonStatus and Closed return without doing anything.
        /// </summary>
        public ucManualInterfaceP1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="OPCServer">系统状态监控参数</param> 
        /// <param name="systemSetting">系统监控参数</param>
        public ucManualInterfaceP1(OPCDeviceService.Server OPCServer, OPCDeviceService.Device.Server DeviceSeviceServer, SystemSetting systemSetting, ScaleRealTimeNotify RealTimeValue,string scaleNo)
        {
            // The fields must be assigned before InitLoad runs, because it picks the group name
            // from ScaleNo and binds the displays to RealTimeValue.
            InitializeComponent();

            this.OPCServer = OPCServer;
            this.DeviceSeviceServer = DeviceSeviceServer;
            this.systemSetting = systemSetting;
            this.ScaleNo = scaleNo;
            this.RealTimeValue = RealTimeValue;
            this.InitLoad();
        }

        /// <summary>
        /// 初始装载
        /// </summary>
        private void InitLoad()
        {
            // Any failure here, including one rethrown by bindList, is only logged, which can
            // leave the panel without a group to write to.
            try
            {
                // Both weight displays bind to the same real-time object, so their values come
                // from it and not from this control's OPC group.
                this.ScaleValue.DataContext = this.RealTimeValue;
                this.middleScaleValue.DataContext = this.RealTimeValue;

                // Scale "1" maps to group MS_ManualMode; every other scale number maps to
                // AS_ManualMode.
                this.DeviceGroupName = this.ScaleNo == "1" ? "MS_ManualMode" : "AS_ManualMode" ;

                //查找组是否在实例化监控类中存在
                if (this.OPCServer.ListOPCGroups.Where(nn => nn.opcGroup.Name == DeviceGroupName).Count() > 0)
                {
                    // The existing group is reused and gains this control's handlers, which is why
                    // Closed has to remove them again.
                    this.DeviceServiceManualP = this.DeviceSeviceServer.listGroups.Where(n => n.Name == DeviceGroupName).FirstOrDefault();
                    this.OPCGroupManualP = this.OPCServer.ListOPCGroups.Where(nn => nn.opcGroup.Name == DeviceGroupName).FirstOrDefault();
                    OPCGroupManualP.AsyncReadComplete += OPCGroupManualP_AsyncReadComplete;
                    OPCGroupManualP.DataChange += OPCGroupManualP_DataChange;
                    bindList(OPCGroupManualP, "listManualP");
                }
                else
                {
                    //否则从服务类查找对应的组并实例化监控组类
                    this.DeviceServiceManualP = this.DeviceSeviceServer.listGroups.Where(n => n.Name == DeviceGroupName).FirstOrDefault();
                    // A new group is built from the device definition; its handlers are attached
                    // before its own InitLoad, whereas a reused group is not initialised again.
                    this.OPCGroupManualP = new OPCDeviceService.Group(this.OPCServer, this.DeviceServiceManualP);
                    this.OPCGroupManualP.AsyncReadComplete += OPCGroupManualP_AsyncReadComplete;
                    this.OPCGroupManualP.DataChange += OPCGroupManualP_DataChange;
                    OPCGroupManualP.InitLoad();
                    bindList(OPCGroupManualP, "listManualP");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WEB);
            }
        }

        /// <summary>
        /// 组在线内容变更时监控读取到的数据
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="ItemValues"></param>
        /// <param name="Qualities"></param>
        /// <param name="TimeStamps"></param>
        void OPCGroupManualP_DataChange(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps)
        {
            try
            {
                // An empty callback changes nothing.
                if (Qualities.Length > 0)
                {
                    Int32[] array_1 = new Int32[Qualities.Length];
                    Array.Copy(Qualities, array_1, Qualities.Length);
                    // The batch is applied only when every quality code equals 192; if any item
                    // reports another code, the whole batch is dropped and the buttons keep their
                    // previous state.
                    if (array_1.Where(b => b != 192).Count() == 0)
                    {
                        // Array.Copy copies from the source's lower bound, so clientArry[i] pairs
                        // with ItemValues.GetValue(i + 1) when ItemValues starts at index 1.
                        Int32[] clientArry = new Int32[ClientHandles.Length];
                        Array.Copy(ClientHandles, clientArry, ClientHandles.Length);
 
                        foreach (SystemConfig sc in listManualP)
                        {
                            for (int i = 0; i < clientArry.Length; i++)
                            {
                                // Matching is by ClientHandle, so the order of listManualP and of
                                // the callback arrays need not agree; only items with Byte 0 are
                                // treated as switches and the rest keep their Value.
                                if (sc.ClientHandle==clientArry[i] && sc.Byte==0)
                                {
                                    // bool.Parse accepts only boolean text such as "True" or
                                    // "False", so any other value throws and the rest of the batch
                                    // is abandoned to the log.
                                    sc.Value = bool.Parse(ItemValues.GetValue(i + 1).ToString());
                                }

                            }
                        }

                        // The whole list is repainted, not just the changed items, so the cached
                        // flags are recomputed from every switch.
                        bindUI(listManualP);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog( ex, Log.LogType.WEB);
            }
        }

        /// <summary>
        /// 组异步读取完成事件
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="ItemValues"></param>
        /// <param name="Qualities"></param>
        /// <param name="TimeStamps"></param>
        /// <param name="Errors"></param>
        void OPCGroupManualP_AsyncReadComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps, ref Array Errors)
        {
            // A completed asynchronous read is handled exactly like a data change; Errors is
            // ignored and the quality check decides whether the values apply.
            OPCGroupManualP_DataChange(TransactionID, NumItems, ref ClientHandles, ref ItemValues, ref Qualities, ref TimeStamps);
        }

        /// <summary>
        /// 绑定页面状态显示
        /// </summary>
        private void bindUI(List<SystemConfig> lsc)
        {
            try
            {
                // Invoke runs the repaint synchronously on the control's dispatcher thread,
                // because OPC callbacks may arrive on another thread and WPF images may only be
                // changed on their owning thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    int focusLine = 0;
                    // Slots from 0 in IntakeValveStatus follow the order of the images in
                    // gdIntakeValve1; focusLine counts how many intake valves read as open.
                    for (int i = 0; i < this.gdIntakeValve1.Children.Count; i++)
                    {
                        int temp = 0;
                        Image img = (Image)this.gdIntakeValve1.Children[i];
                        this.BindReadValue(lsc, img, ref temp);
                        IntakeValveStatus[i] = temp == 1;
                        focusLine += temp;
                    }

                    for (int i = 0; i < this.gdIntakeValve2.Children.Count; i++)
                    {
                        int temp = 0;
                        Image img = (Image)this.gdIntakeValve2.Children[i];
                        this.BindReadValue(lsc, img, ref temp);
                        // Images of the second grid fill slots from 6, e.g. its third image sets
                        // IntakeValveStatus[8], the slot WriteIntakeValveStatus reads for valve
                        // number 9.
                        IntakeValveStatus[i+6] = temp == 1;
                        focusLine += temp;
                    }

                    // Any open intake valve sets this flag, which WriteIntakeValveStatus uses to
                    // refuse opening a second one.
                    HasWorkingIntakeValve = focusLine > 0;

                    focusLine = 0;
                    // focusLine is reset and reused as the 0/1 result for each single image.
                    this.BindReadValue(lsc, this.imgAirMachine, ref focusLine);
                    AirMachineStatus = focusLine > 0;

                    focusLine = 0;
                    this.BindReadValue(lsc, this.imgBlowdownWeighingTank, ref focusLine);
                    BlowdownValveStatus = focusLine > 0;

                    focusLine = 0;
                    this.BindReadValue(lsc, this.imgBlowdownRelayTank, ref focusLine);
                    RelayTankBlowdownValveStatus = focusLine > 0;
                }));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog( ex, Log.LogType.WEB);
            }
        }

        /// <summary>
        /// 绑定读取到的值并转变按钮图片状态
        /// </summary>
        /// <param name="lsc"></param>
        /// <param name="img"></param>
        /// <param name="n"></param>
        private void BindReadValue(List<SystemConfig> lsc, Image img,ref int n)
        {
            try
            {
                // n starts at 0, so an image whose Tag matches no item keeps its picture and
                // counts as closed.
                n = 0;
                foreach (SystemConfig s in lsc)
                {
                    // The image Tag must equal the OPC item name; the first match alone decides
                    // the picture and n, and the loop stops there.
                    if (s.ItemName == img.Tag.ToString())
                    {
                        // Value is cast to bool, so an item whose Value is not a boolean throws
                        // and is only logged, leaving n at 0.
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
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog( ex, Log.LogType.WEB);
            }
        }


        /// <summary>
        /// 绑定数据库写入项
        /// </summary>
        /// <param name="group"></param>
        /// <param name="ListName"></param>
        private void bindList(OPCDeviceService.Group group, string ListName)
        {
            try
            {
                // Only the name listManualP is recognised; any other name adds nothing to any list
                // and GetSystemParameter then issues no read.
                switch (ListName)
                {
                    case "listManualP": listManualP.Clear(); break;
                }

                foreach (OPCDeviceService.Device.Item dg in group.DeviceItem)
                {
                    // Each device item becomes one SystemConfig carrying its handles, name, type
                    // and Byte; Value is left for DataChange to fill.
                    SystemConfig sc = new SystemConfig();
                    sc.ItemName = dg.Name;
                    sc.ClientHandle = dg.ClientHandle;
                    sc.ServerHandle = dg.ServerHandle;
                    sc.ShowMassage = dg.Name;
                    sc.DecimalDigit = dg.DecimalDigit;
                    sc.Type = dg.Type;
                    sc.Byte = dg.Byte;

                    switch (ListName)
                    {
                        case "listManualP": listManualP.Add(sc); break;
                    }

                }

                // Values are not read synchronously here; the request completes through
                // AsyncReadComplete, which fills the list and repaints.
                GetSystemParameter(ListName);
            }
            catch (Exception ex)
            {
                // Rethrown to InitLoad, whose catch logs it.
                throw ex;
            }
        }

        /// <summary>
        /// 获取数据库系统参数
        /// </summary>
        private void GetSystemParameter(string ListName)
        {
            try
            {
                // The read request is issued from a BackgroundWorker so the UI thread does not
                // wait while the server handles of all items are sent.
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            switch (ListName)
                            {
                                case "listManualP":
                                    // Server handles are gathered in DeviceItem order, one per
                                    // item, e.g. three items give a three-element array.
                                    int[] array_1 = new int[this.OPCGroupManualP.DeviceItem.Count()];
                                    for (int n = 0; n < this.OPCGroupManualP.DeviceItem.Count(); n++)
                                    {
                                        array_1[n] = this.OPCGroupManualP.DeviceItem[n].ServerHandle;
                                    }
                                    // No values come back from this call; they arrive later
                                    // through OPCGroupManualP_AsyncReadComplete.
                                    this.OPCGroupManualP.AsyncRead(array_1, DeviceServiceManualP.TransactionID);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog( ex, Log.LogType.WEB);
                        }
                    };
                    bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog( ex, Log.LogType.WEB);
            }
        }

        /// <summary>
        /// 点击开关进料阀
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgIntakeValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                string imgTag = img.Tag.ToString();
 
                // The tag's last two characters are the one-based valve number, e.g. a tag ending
                // "07" selects valve 7 and IntakeValveStatus[6]; the whole tag is also the OPC
                // item name to write.
                WriteIntakeValveStatus(int.Parse(imgTag.Substring(imgTag.Length - 2, 2)), imgTag);
            }
            catch (Exception ex)
            {
                // Errors, such as a tag whose last two characters are not digits, are shown to the
                // operator as well as logged.
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog( ex, Log.LogType.WEB);
            }
        }

        /// <summary>
        /// 写入进料阀状态
        /// </summary>
        /// <param name="i"></param>
        /// <param name="s"></param>
        private void WriteIntakeValveStatus(int i,string s)
        {
            // Opening is refused while another intake valve is open: with valve 3 open, clicking
            // valve 5 shows M005 and writes nothing, while clicking valve 3 again goes on to close
            // it.
            try
            {
                // 是否可以写入
                if (this.HasWorkingIntakeValve && !this.IntakeValveStatus[i-1])
                {
                    // The message text comes from application resource M005, with the inline text
                    // used when the lookup gives null.
                    string mes = Application.Current.FindResource("M005") == null ? "请先关闭其他打开的进料阀" : Application.Current.FindResource("M005").ToString();
                    MessageBox.Show(mes);
                    return;
                }

                // 获得安全的PLC料桶号
                int areaNo = 0;
                int plcBucketNo = 0;
                // The lookup by scale number and valve number must return exactly one row; zero or
                // several rows stop with M006 before anything is written.
                System.Data.DataTable dt = bm.GetBucketNoForManualMode(int.Parse(ScaleNo), i);

                if (dt.Rows.Count != 1)
                {

                    string mes = Application.Current.FindResource("M006")== null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("M006").ToString();
                    MessageBox.Show(mes);
                    return;
                }

                areaNo = int.Parse(dt.Rows[0]["AreaNo"].ToString());
                plcBucketNo = int.Parse(dt.Rows[0]["PlcBucketNo"].ToString());

                // An area of 0 is accepted but the bucket number must be at least 1, since 0 is
                // the value written when closing.
                if (areaNo < 0 || plcBucketNo < 1)
                {
                    string mes = Application.Current.FindResource("M006") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("M006").ToString();
                    MessageBox.Show(mes);
                    return;
                }

                Dictionary<int, Object> di2 = new Dictionary<int, Object>();
                di2.Clear();
                // wrBool is false only when the clicked valve is already open, which turns the
                // click into a close; otherwise the valve is opened.
                bool wrBool = this.HasWorkingIntakeValve && this.IntakeValveStatus[i-1] ? false : true;
                if (!wrBool)
                {
                    // Closing also sets the area and bucket outputs to 0.
                    areaNo = 0;
                    plcBucketNo = 0;
                }

                // One write carries the valve switch together with AreaNo and BucketNo, each
                // matched by item name; a name not found in the group is simply left out of the
                // write.
                foreach (OPCDeviceService.Device.Item dg in this.OPCGroupManualP.DeviceItem)
                {
                    if (dg.Name == s)
                    {
                        di2.Add(dg.ServerHandle, wrBool);
                    }

                    if (dg.Name == "AreaNo")
                    {
                        di2.Add(dg.ServerHandle, areaNo);
                    }

                    if (dg.Name == "BucketNo")
                    {
                        di2.Add(dg.ServerHandle, plcBucketNo);
                    }
                }
                this.OPCGroupManualP.AsyncWrite(di2, DeviceServiceManualP.TransactionID);

                // Opening updates the cached flags at once, so a quick second click on another
                // valve is blocked before the next data change arrives; closing leaves them for
                // bindUI to clear.
                if (wrBool)
                {
                    HasWorkingIntakeValve = true;
                    IntakeValveStatus[i-1] = true;
                }


            }
            catch
            {
                // Rethrown to the click handler, which shows and logs it.
                throw;
            }
        }


        /// <summary>
        /// 其他阀门
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgOtherValve_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                string imgTag = img.Tag.ToString();

                // Each tag is toggled from its last read state; any other tag does nothing.
                switch (imgTag)
                {
                    case "AirMachine":
                        WriteOtherValveStatus(imgTag, AirMachineStatus);
                        break;
                    case "BlowdownValve":
                        WriteOtherValveStatus(imgTag, BlowdownValveStatus);
                        break;
                    case "RelayTankBlowdownValve":
                        WriteOtherValveStatus(imgTag, RelayTankBlowdownValveStatus);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog( ex, Log.LogType.WEB);
            }
        }

        /// <summary>
        /// 写入阀门开关状态
        /// </summary>
        /// <param name="s"></param>
        /// <param name="b"></param>
        private void WriteOtherValveStatus(string s, bool b)
        {
            try
            {
                Dictionary<int, Object> di2 = new Dictionary<int, Object>();
                di2.Clear();

                // The inverse of the cached state goes to the first item named s, e.g.
                // AirMachineStatus true writes false; if no item matches, AsyncWrite is still
                // called with an empty dictionary.
                foreach (OPCDeviceService.Device.Item dg in this.OPCGroupManualP.DeviceItem)
                {
                     if (dg.Name == s)
                    {
                        di2.Add(dg.ServerHandle, !b);
                        break;
                    }
                }
                this.OPCGroupManualP.AsyncWrite(di2, DeviceServiceManualP.TransactionID);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sends false to every Byte 0 item at once and returns early if no group was attached; the
        /// cached flags are not reset here and follow the next data change.
        /// </summary>
        public void OffButtonStatus()
        {
            try
            {
                if (OPCGroupManualP == null) return;

                Dictionary<int, Object> di2 = new Dictionary<int, Object>();
                di2.Clear();
                foreach (OPCDeviceService.Device.Item dg in this.OPCGroupManualP.DeviceItem)
                {
                    if (dg.Byte == 0)
                    {
                        di2.Add(dg.ServerHandle, false);
                        // Every item with Byte 0 is written false in the same write.
                    }

                }
                this.OPCGroupManualP.AsyncWrite(di2, DeviceServiceManualP.TransactionID);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog( ex, Log.LogType.WEB);
            }
        }

        /// <summary>
        /// Unloading the control detaches its handlers so the group stops calling into it.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Closed();
        }

        public void Closed()
        {

            try
            {
                // The group itself is left running, as it may be shared through
                // OPCServer.ListOPCGroups; only this control's handlers are removed.
                if (OPCGroupManualP!=null)
                {
                    OPCGroupManualP.AsyncReadComplete -= OPCGroupManualP_AsyncReadComplete;
                    OPCGroupManualP.DataChange -= OPCGroupManualP_DataChange;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog( ex, Log.LogType.WEB); ;
            }
        }
    }
}
