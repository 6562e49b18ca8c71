/*
 * Manual-control page for one scale's PLC points. A subclass passes the group name and the
 * candidate titles. After ScaleNo is set, UcLoad finds the scale's point group, shows a switch
 * image for each title the group holds beneath the scale's live value, and starts a task that
 * polls those points about once a second into Points. A click runs Interlock, which may refuse
 * with a message or add companion values; Write then sends all values in one request and the local
 * states are set at once. Unloading calls Dispose, which ends the polling loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using AutoScale.BLL.AWS;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.UserControls3;
using Common;
using DeviceService;
using CommandCode = DeviceService.CommandCode;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 手动界面(本机PLC,站点 Scale01,组 MS_/AS_/LS_ + 组名,秤号 1/2/3):每个点位一个开关,点击取反写入PLC,每秒读回点位状态。
    /// 进料阀、吸风阀同时只开一个,开阀时一并写入该管道的PLC区号与料桶号,关阀时写0;螺旋同时只启动一个,关螺旋时一并关振动,未启动螺旋不能振动。
    /// </summary>
    public class ucManualInterface : UserControl
    {
        /// <summary>
        /// 秤号:1 主秤,2 副秤,3 液体秤
        /// </summary>
        public string ScaleNo { get; set; }

        /// <summary>
        /// Group name suffix; UcLoad prefixes it with MS_, AS_ or LS_ according to the scale
        /// number.
        /// </summary>
        private readonly string GroupName;
        /// <summary>
        /// Candidate titles in display order; only the titles present in the group get a switch.
        /// </summary>
        private readonly string[] Titles;
        /// <summary>
        /// Maps each shown switch's title to its on/off state. The read callback, clicks and
        /// OffButtonStatus update it, and Interlock checks it.
        /// </summary>
        private Dictionary<string, FlagStateNotify> Points = new Dictionary<string, FlagStateNotify>();
        /// <summary>
        /// The Scale01 device entry; its IP, port and station number are used for every read and
        /// write.
        /// </summary>
        private AutoWeighingSystem.Business.Common.SystemClass.DeviceService ds = LoadDeviceXml.listDeviceServices.Where(g => g.Name == "Scale01").FirstOrDefault();
        /// <summary>
        /// Set by UcLoad; the read callback, Write and OffButtonStatus all use it, so UcLoad must
        /// run first.
        /// </summary>
        private Group g;
        private FatekProtocol fpRead = new FatekProtocol();//读点位状态
        private FatekProtocol fpWrite = new FatekProtocol();//写点位
        /// <summary>
        /// Keeps the background read loop running; Dispose clears it.
        /// </summary>
        private Boolean isReading = false;
        private B_MainForm bm = new B_MainForm();

        protected ucManualInterface(string groupName, IEnumerable<string> titles)
        {
            GroupName = groupName;
            Titles = titles.ToArray();
            fpRead.ReadMixedDataComplete += fpRead_ReadMixedDataComplete;
            // Unloading the control stops the read loop.
            Unloaded += (s, e) => Dispose();
        }

        /// <summary>
        /// 编号点位:IntakeValve01 ~ IntakeValveNN
        /// </summary>
        protected static IEnumerable<string> Numbered(string kind, int count)
        {
            // Numbering uses two digits: Numbered("IntakeValve", 12) yields IntakeValve01 to
            // IntakeValve12.
            return Enumerable.Range(1, count).Select(i => kind + i.ToString("00"));
        }

        /// <summary>
        /// 按秤号取点位组,排列组中有的点位开关,开始每秒读回状态
        /// </summary>
        public void UcLoad()
        {
            int scale = int.Parse(ScaleNo);
            // ScaleNo 1, 2 or 3 picks the prefix; for example, "2" with ManualMode looks up
            // AS_ManualMode.
            g = ds.listGroups.Where(d => d.Name == new[] { "MS", "AS", "LS" }[scale - 1] + "_" + GroupName).FirstOrDefault();

            UniformGrid ugPoints = new UniformGrid { Columns = 6 };
            foreach (string title in Titles.Where(t => g.listDevices.Any(d => d.Title == t)))
            {
                FlagStateNotify point = new FlagStateNotify();
                // Titles must be distinct, since Dictionary.Add throws on a repeated key.
                Points.Add(title, point);
                Image img = new Image { Height = 48, Tag = title, Cursor = Cursors.Hand, DataContext = point };
                // The picture follows the point's Value through BoolValveConvert.
                img.SetBinding(Image.SourceProperty, new Binding("Value") { Converter = new BoolValveConvert() });
                img.MouseLeftButtonDown += Point_MouseLeftButtonDown;
                // Trailing digits split the title: IntakeValve03 shows the IntakeValve resource
                // followed by 03. Without that resource the kind name itself is shown, and
                // AirMachine gets no number.
                string kind = title.TrimEnd("0123456789".ToCharArray());
                StackPanel sp = new StackPanel { Margin = new Thickness(2) };
                sp.Children.Add(img);
                sp.Children.Add(new TextBlock { Text = (TryFindResource(kind) ?? kind) + title.Substring(kind.Length), HorizontalAlignment = HorizontalAlignment.Center });
                ugPoints.Children.Add(sp);
            }

            //秤值
            TextBlock tbScaleValue = new TextBlock { FontSize = 24, HorizontalAlignment = HorizontalAlignment.Center };
            // The same scale index picks the main, deputy or liquid live value.
            tbScaleValue.DataContext = new[] { RealTimeValue.HostRealTimeValue, RealTimeValue.DeputyRealTimeValue, RealTimeValue.LiquidRealTimeValue }[scale - 1];
            tbScaleValue.SetBinding(TextBlock.TextProperty, "ScaleValue");
            DockPanel dp = new DockPanel();
            DockPanel.SetDock(tbScaleValue, Dock.Top);
            dp.Children.Add(tbScaleValue);
            dp.Children.Add(ugPoints);
            Content = dp;

            // Only the addresses of the shown points are polled.
            string[] addresses = g.listDevices.Where(d => Points.ContainsKey(d.Title)).Select(d => d.IO_Address).ToArray();
            isReading = true;
            // The task requests every address, then sleeps a second; results are handled in
            // fpRead_ReadMixedDataComplete.
            Task.Factory.StartNew(() =>
            {
                while (isReading)
                {
                    fpRead.ReadMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_READ_REGISTER, addresses);
                    Thread.Sleep(1000);
                }
            });
        }

        private void fpRead_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Only points whose address came back are changed; any value other than "0" counts as
            // on.
            foreach (Device dev in g.listDevices.Where(d => Points.ContainsKey(d.Title) && pointValue.ContainsKey(d.IO_Address)))
                Points[dev.Title].Value = pointValue[dev.IO_Address] != "0";
        }

        private void Point_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string title = ((Image)sender).Tag.ToString();
                // A click toggles the last known state, whether that state was read from the PLC
                // or set locally.
                bool on = !Points[title].Value;
                Dictionary<string, string> values = new Dictionary<string, string> { { title, on ? "1" : "0" } };
                // Interlock may add companion entries to values, and they all go out in the same
                // write.
                string alert = Interlock(title, on, values);
                if (alert != null)
                {
                    // alert is a resource key; the message shows its resource text or, when there
                    // is none, the key itself.
                    MessageBox.Show((TryFindResource(alert) ?? alert).ToString());
                    return;
                }
                // Write sends only the entries whose key is a device title in the group, and that
                // includes AreaNo and BucketNo.
                Write(values);
                // 本地状态立即更新,下一次读回之前再点其他阀门也受互锁限制
                foreach (string key in values.Keys.Where(k => Points.ContainsKey(k)))
                    Points[key].Value = values[key] == "1";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 开关一个点位前的互锁检查与连带写入;不允许时返回提示的资源键
        /// </summary>
        private string Interlock(string title, bool on, Dictionary<string, string> values)
        {
            string kind = title.TrimEnd("0123456789".ToCharArray());
            string no = title.Substring(kind.Length);
            // Closing a point is never refused; only opening is checked.
            switch (kind)
            {
                case "IntakeValve":
                case "SuctionValve":
                    // Opening a valve is refused while any valve of the same kind is open.
                    if (on && Points.Any(p => p.Key.StartsWith(kind) && p.Value.Value))
                        return "M005";
                    int areaNo = 0;
                    int plcBucketNo = 0;
                    if (on)
                    {
                        //获得安全的PLC料桶号
                        DataTable dt = bm.GetBucketNoForManualMode(int.Parse(ScaleNo), int.Parse(no));
                        if (dt.Rows.Count != 1)
                            return "M006";
                        areaNo = int.Parse(dt.Rows[0]["AreaNo"].ToString());
                        plcBucketNo = int.Parse(dt.Rows[0]["PlcBucketNo"].ToString());
                        // Area 0 is accepted, but bucket 0 is not.
                        if (areaNo < 0 || plcBucketNo < 1)
                            return "M006";
                    }
                    // On closing, both values stay 0, so the area and bucket are reset together
                    // with the valve; both are converted by Convert10To16 with width 4.
                    values.Add("AreaNo", Function.GetIns().Convert10To16(areaNo, 4));
                    values.Add("BucketNo", Function.GetIns().Convert10To16(plcBucketNo, 4));
                    break;
                case "HighSpeed":
                    // Only one screw may run at a time; M012 refuses starting a second one.
                    if (on && Points.Any(p => p.Key.StartsWith(kind) && p.Value.Value))
                        return "M012";
                    //关闭高速时,及时的关闭相应振动
                    if (!on && Points.ContainsKey("Vibration" + no))
                        values.Add("Vibration" + no, "0");
                    break;
                case "Vibration":
                    //当未启动高速的时候,不允许启动振动
                    if (on && !Points["HighSpeed" + no].Value)
                        return "StartScrewFirst";
                    break;
            }
            return null;
        }

        private void Write(Dictionary<string, string> values)
        {
            // Pairs follow the group's device order, with the address first and the value second,
            // and go out in one request.
            List<Device> devs = g.listDevices.Where(d => values.ContainsKey(d.Title)).ToList();
            string[,] pairs = new string[devs.Count, 2];
            for (int i = 0; i < devs.Count; i++)
            {
                pairs[i, 0] = devs[i].IO_Address;
                pairs[i, 1] = values[devs[i].Title];
            }
            fpWrite.WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_WRITE_REGISTER, pairs);
        }

        /// <summary>
        /// 关闭本页面所有点位,区号与料桶号写0
        /// </summary>
        public void OffButtonStatus()
        {
            try
            {
                // Every shown point is set to 0, together with AreaNo and BucketNo, in one write;
                // local states are cleared only after that call returns. An error is logged, not
                // shown.
                Dictionary<string, string> values = Points.Keys.ToDictionary(k => k, k => "0");
                values.Add("AreaNo", Function.GetIns().Convert10To16(0, 4));
                values.Add("BucketNo", Function.GetIns().Convert10To16(0, 4));
                Write(values);
                foreach (FlagStateNotify point in Points.Values)
                    point.Value = false;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 停止读回点位状态
        /// </summary>
        public void Dispose()
        {
            // Only the loop flag changes; the task exits after its current read and sleep.
            isReading = false;
        }
    }

    /// <summary>
    /// 多層機手動頁面
    /// </summary>
    public class ucManualInterfaceP1 : ucManualInterface
    {
        /// <summary>
        /// Only titles found in the group get switches, so each list may name more points than a
        /// machine has.
        /// </summary>
        public ucManualInterfaceP1() : base("ManualMode", Numbered("IntakeValve", 12).Concat(new[] { "RelayTankBlowdownValve", "BlowdownValve", "AirMachine" })) { }
    }

    /// <summary>
    /// 塑膠桶(單層、單多層機)手動頁面
    /// </summary>
    public class ucManualInterfaceP2 : ucManualInterface
    {
        public ucManualInterfaceP2() : base("ManualMode", Numbered("IntakeValve", 12).Concat(new[] { "BlowdownValve", "AirMachine" })) { }
    }

    /// <summary>
    /// 塑膠袋(輸送機型)機型手動頁面
    /// </summary>
    public class ucManualInterfaceP3 : ucManualInterface
    {
        public ucManualInterfaceP3() : base("ManualMode", Numbered("IntakeValve", 12).Concat(new[] { "BlowdownValve", "AirMachine", "ValveToA_P", "ValveToB_P" })) { }
    }

    /// <summary>
    /// 液體秤手動頁面
    /// </summary>
    public class ucManualInterfaceL1 : ucManualInterface
    {
        /// <summary>
        /// Liquid pages number eight intake valves instead of twelve.
        /// </summary>
        public ucManualInterfaceL1() : base("ManualMode", Numbered("IntakeValve", 8).Concat(new[] { "RelayTankBlowdownValve", "BlowdownValve", "AirBlowingValveForLiquid" })) { }
    }

    /// <summary>
    /// 塑膠袋(輸送機型)機型液體秤手動頁面
    /// </summary>
    public class ucManualInterfaceL3 : ucManualInterface
    {
        public ucManualInterfaceL3() : base("ManualMode", Numbered("IntakeValve", 8).Concat(new[] { "RelayTankBlowdownValve", "BlowdownValve", "AirBlowingValveForLiquid", "ValveToA_L", "ValveToB_L" })) { }
    }
}
