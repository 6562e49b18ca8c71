/*
 * Runs a packing scale through a PLC using FatekProtocol objects. On load it reads the PLC's
 * unfinished-order flag once, then starts a loop that reads four pairs of handshake points and the
 * scale weight every second. fpMonitor_ReadMixedDataComplete turns each reading into steps of four
 * handshakes: weight upload, odd-weight upload, label reprint and order end. Each handshake is an
 * int state that its write-completion callbacks move 0 → 1 → 2 → 3 → 0. Confirmed weights are
 * saved through B_PackingScale on background workers, which print a label and write batch counters
 * back to the PLC. WorkOrderNo, the batch fields, tempPackingWeight, _pm, LED_Key and strLED are
 * shared by callbacks, workers and tasks.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Configuration;
using System.Threading;
using DeviceService;
using AutoScale.BLL.AWS;
using LEDDeviceService;
using Common;
using Model;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Forms.Classes;
using CommandCode = DeviceService.CommandCode;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// ucPackingScale.xaml 的交互逻辑
    /// </summary>
    public partial class ucPackingScale : UserControl
    {
        /// <summary>
        /// Builds the XAML parts and the ReportPrintHelper used by PrintPackingLabel. The protocol
        /// fields stay null until UserControl_Loaded creates them.
        /// </summary>
        public ucPackingScale()
        {
            InitializeComponent();
            rph = new ReportPrintHelper();
        }


        /// <summary>
        /// Printer helper; PrintPackingLabel hands it _pm.
        /// </summary>
        ReportPrintHelper rph = null;
        /// <summary>
        /// Sends the once-a-second read of the nine monitored points. Its completion handler is
        /// where every handshake begins.
        /// </summary>
        FatekProtocol fpMonitor;//PLC监控
        /// <summary>
        /// Used for two reads in sequence, each with its own completion handler: first the
        /// WorkOrderCompleteStatus point, then, only if that point is nonzero, the PackingWorkOrder
        /// registers.
        /// </summary>
        FatekProtocol fpReadWorkOrderCompleteStatus;//读取PLC中有无未完成工单标记
        /// <summary>
        /// Each handshake has two protocol objects: one for the write that sets Receive and
        /// Complete to 1, and one for the write that resets them to 0. Each object has its own
        /// completion handler, so the handler that fires identifies the step that finished.
        /// </summary>
        FatekProtocol fpWritePackingData;//写包装重量
        FatekProtocol fpWritePackingData2;//写包装重量状态
        FatekProtocol fpWritePackingOddData;//写余料包装重量
        FatekProtocol fpWritePackingOddData2;//写余料包装重量状态
        FatekProtocol fpWriteReprint;//写补打标签
        FatekProtocol fpWriteReprint2;//写补打标签状态
        FatekProtocol fpWritePackingComplete;//写工单结束
        FatekProtocol fpWritePackingComplete2;//写工单结束状态
        /// <summary>
        /// Shared by WriteWO and the discrete flag writes. No completion handler is attached, so
        /// these writes are never confirmed or retried.
        /// </summary>
        FatekProtocol fpWriteWO;//写工单
        /// <summary>
        /// lp writes content rows and lpIni writes title rows. Both step through rows 1–5 using the
        /// shared LED_Key and strLED.
        /// </summary>
        LEDProtocol lp;//写LED内容
        LEDProtocol lpIni;//写LED初始化内容

        /// <summary>
        /// Handshake state. 0 is idle; 1 means the acknowledgement write was sent; 2 means it was
        /// confirmed; 3 means the reset write was sent. The monitor starts a handshake only in
        /// state 0 and finishes it only in state 2, so a reading that repeats while a write is
        /// pending has no effect.
        /// </summary>
        private int PackingDataUpload = 0;//包装重量确认PLC与图控交握信号
        /// <summary>
        /// Last values read from the group's Start and Request points. A value counts as on
        /// whenever its text is not "0".
        /// </summary>
        private Boolean PackingDataUpload1 = false;//包装重量确认点位状态1
        private Boolean PackingDataUpload2 = false;//包装重量确认点位状态2
        /// <summary>
        /// Batch, order and weight text, filled from database rows by AddPackingList and
        /// UpdatePackingWorkOrder. Batch values are also written to the PLC.
        /// </summary>
        private string _Batch = string.Empty;//包装批次
        private string _SettingBatch = string.Empty;//包装总批次
        private string _FormulaNo = string.Empty;//配方编号
        private string _PlanWT = string.Empty;//理论重量
        private string _AchieveWT = string.Empty;//实际重量
        private string _Barcode = string.Empty;
        /// <summary>
        /// Label data. AddPackingList overwrites it after each saved record, and both the normal
        /// path and the reprint handshake print it. A reprint therefore repeats the last label
        /// built, or prints a default PrintModel if no record has been saved yet.
        /// </summary>
        PrintModel _pm = new PrintModel();//打印对象

        /// <summary>
        /// Odd-weight handshake state, with the same 0–3 meaning as PackingDataUpload.
        /// </summary>
        private int PackingOddDataUpload = 0;//包装余料重量确认PLC与图控交握信号
        private Boolean PackingOddDataUpload1 = false;//包装余料重量确认点位状态1
        private Boolean PackingOddDataUpload2 = false;//包装余料重量确认点位状态2

        /// <summary>
        /// Reprint handshake state, with the same 0–3 meaning as PackingDataUpload.
        /// </summary>
        private int PackingReprint = 0;//补打标签PLC与图控交握信号
        private Boolean PackingReprint1 = false;//补打标签点位状态1
        private Boolean PackingReprint2 = false;//补打标签点位状态2

        /// <summary>
        /// Order-end handshake state, with the same 0–3 meaning as PackingDataUpload.
        /// </summary>
        private int PackingComplete = 0;//工单结束交握信号
        private Boolean PackingComplete1 = false;//包装完成点位状态1
        private Boolean PackingComplete2 = false;//包装完成点位状态2

        /// <summary>
        /// Current packing order. It can be set at load from the PLC registers, or from the
        /// database by UpdatePackingWorkOrder. It is the key for saving records and for the
        /// completion check. Empty means no current order.
        /// </summary>
        private string WorkOrderNo = string.Empty;//工单号
        /// <summary>
        /// PackingWeight drops to 0 when a poll reply lacks the weight point. tempPackingWeight
        /// keeps the last value actually read, and that is the value logged and saved.
        /// </summary>
        private decimal PackingWeight = 0;//包装重量
        private decimal tempPackingWeight = 0;//包装重量,临时值

        /// <summary>
        /// Weight address from the last poll; used only in the upload log line.
        /// </summary>
        string IO_Address = string.Empty;

        /// <summary>
        /// The monitoring loop runs while this is true. ReadMonitorPoints sets it before starting
        /// the loop.
        /// </summary>
        private Boolean isReading = true;//PLC监控任务执行标志

        /// <summary>
        /// 包装给上辅机发指令interface类
        /// </summary>
        B_PackingScale bp = new B_PackingScale();

        /// <summary>
        /// First device service named DSPackingScale from LoadDeviceXml. It supplies IP, port,
        /// station number and the named groups of points for every read and write. If none matches
        /// it is null, and each lookup below throws into its catch block.
        /// </summary>
        AutoWeighingSystem.Business.Common.SystemClass.DeviceService ds = LoadDeviceXml.listDeviceServices.Where(g => g.Name == "DSPackingScale").FirstOrDefault();//包装秤配置

        /// <summary>
        /// Next LED row (1–5) to write. The lp and lpIni completion handlers advance it, and
        /// UpdateLEDboard and IniLEDboardTitle reset it to 1.
        /// </summary>
        int LED_Key = 1;//LED发送状态信号
        /// <summary>
        /// Read when the control is constructed. The LEDboardIP key must exist, because calling
        /// ToString on a missing setting throws.
        /// </summary>
        string LEDIP = System.Configuration.ConfigurationManager.AppSettings["LEDboardIP"].ToString();//LED版IP
        /// <summary>
        /// 工单号,配方号,批次,计量,实际重量
        /// </summary>
        string[] strLED = new string[5];//LED发送内容

        /// <summary>
        /// Creates the protocol objects and subscribes their handlers before ReadMonitorPoints
        /// issues the first reads, so the first replies already have handlers.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                lp = new LEDProtocol();
                lp.WriteDataComplete += new LEDDeviceService.NetWork.ReceiveEvent.PLCRespondHandler(lp_WriteDataComplete);
                // IP and 26 are passed in as the parameters IP and PortNo. The title writes inside
                // use the LEDIP field and 26 directly.
                IniLEDboardTitle(LEDIP, 26);

                fpReadWorkOrderCompleteStatus = new FatekProtocol();
                fpReadWorkOrderCompleteStatus.ReadMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpReadWorkOrderCompleteStatus_ReadMixedDataComplete);
                fpReadWorkOrderCompleteStatus.ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpReadWorkOrderCompleteStatus_ReadSeriesDataComplete);

                fpWritePackingData = new FatekProtocol();
                fpWritePackingData.WriteMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpWritePackingData_WriteMixedDataComplete);

                fpWritePackingData2 = new FatekProtocol();
                fpWritePackingData2.WriteMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpWritePackingData2_WriteMixedDataComplete);

                fpWritePackingOddData = new FatekProtocol();
                fpWritePackingOddData.WriteMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpWritePackingOddData_WriteMixedDataComplete);

                fpWritePackingOddData2 = new FatekProtocol();
                fpWritePackingOddData2.WriteMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpWritePackingOddData2_WriteMixedDataComplete);

                fpWriteReprint = new FatekProtocol();
                fpWriteReprint.WriteMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpWriteReprint_WriteMixedDataComplete);

                fpWriteReprint2 = new FatekProtocol();
                fpWriteReprint2.WriteMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpWriteReprint2_WriteMixedDataComplete);

                fpWritePackingComplete = new FatekProtocol();
                fpWritePackingComplete.WriteMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpWritePackingComplete_WriteMixedDataComplete);

                fpWritePackingComplete2 = new FatekProtocol();
                fpWritePackingComplete2.WriteMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpWritePackingComplete2_WriteMixedDataComplete);

                // No completion handler: WriteWO and the discrete flag writes are fire-and-forget.
                fpWriteWO = new FatekProtocol();

                fpMonitor = new FatekProtocol();
                fpMonitor.ReadMixedDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(fpMonitor_ReadMixedDataComplete);


                // Collects nine addresses: Start then Request for each of the four handshake
                // groups, then PackingWeight. The poll callback finds values by address, so the
                // order of this list does not affect it.
                List<string> lst_IOPoint = new List<string>();
                Group g = null;
                Device dev = null;


                //包装重量确认 交握信号
                g = ds.listGroups.Where(d => d.Name == "PackingDataUpload").FirstOrDefault();
                // If a group or device name is missing from the configuration, FirstOrDefault
                // returns null and this dereference throws. Loading then ends in the catch block
                // and the monitor never starts.
                dev = g.listDevices.Where(p => p.Title == "Start").FirstOrDefault();
                lst_IOPoint.Add(dev.IO_Address);
                dev = g.listDevices.Where(p => p.Title == "Request").FirstOrDefault();
                lst_IOPoint.Add(dev.IO_Address);


                //包装余料重量确认 交握信号
                g = ds.listGroups.Where(d => d.Name == "PackingOddDataUpload").FirstOrDefault();
                dev = g.listDevices.Where(p => p.Title == "Start").FirstOrDefault();
                lst_IOPoint.Add(dev.IO_Address);
                dev = g.listDevices.Where(p => p.Title == "Request").FirstOrDefault();
                lst_IOPoint.Add(dev.IO_Address);

                //补打标签 交握信号
                g = ds.listGroups.Where(d => d.Name == "PackingReprint").FirstOrDefault();
                dev = g.listDevices.Where(p => p.Title == "Start").FirstOrDefault();
                lst_IOPoint.Add(dev.IO_Address);
                dev = g.listDevices.Where(p => p.Title == "Request").FirstOrDefault();
                lst_IOPoint.Add(dev.IO_Address);

                //工单结束 交握信号
                g = ds.listGroups.Where(d => d.Name == "PackingComplete").FirstOrDefault();
                dev = g.listDevices.Where(p => p.Title == "Start").FirstOrDefault();
                lst_IOPoint.Add(dev.IO_Address);
                dev = g.listDevices.Where(p => p.Title == "Request").FirstOrDefault();
                lst_IOPoint.Add(dev.IO_Address);


                //包装秤重量
                g = ds.listGroups.Where(d => d.Name == "PackingScale").FirstOrDefault();
                dev = g.listDevices.Where(p => p.Title == "PackingWeight").FirstOrDefault();
                lst_IOPoint.Add(dev.IO_Address);

                //监控
                ReadMonitorPoints(lst_IOPoint.ToArray());
            }
            catch (Exception ex)
            {
                // Configuration errors land here and leave the control without monitoring.
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// 读监控点位
        /// </summary>
        private void ReadMonitorPoints(string[] strArr)
        {
            // Set before the task starts, because the loop condition is checked first.
            isReading = true;
            try
            {
                //读包装秤是否有未完成工单号
                Group g = ds.listGroups.Where(d => d.Name == "PackingComplete").FirstOrDefault();
                Device dd = g.listDevices.Where(p => p.Title == "WorkOrderCompleteStatus").FirstOrDefault();
                // One-off read of the unfinished-order flag; the answer arrives in
                // fpReadWorkOrderCompleteStatus_ReadMixedDataComplete. int.Parse throws if the
                // configured port is not an integer, which skips both this read and the loop.
                fpReadWorkOrderCompleteStatus.ReadMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_READ_REGISTER, new string[] { dd.IO_Address });
                ArrayList lst = new ArrayList();
                lst.Add("读包装秤是否有未完成工单号:" + dd.IO_Address);
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                //监控包装信号,任务执行
                System.Action obj = () =>
                {
                    while (isReading)
                    {
                        // Each pass sends one read of all nine points and then sleeps 1000 ms.
                        // Handshake timing is therefore measured in poll intervals of about a
                        // second plus the time of the read call.
                        fpMonitor.ReadMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_READ_REGISTER, strArr);
                        Thread.Sleep(TimeSpan.FromMilliseconds(1000));
                    }
                };
                //监控包装信号,开启多线程执行任务
                Task task = new Task(obj);
                // Runs the loop on a task, so the Loaded handler returns right away.
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// 读包装监控点位事件  不要忘记注册事件
        /// </summary>
        private void fpMonitor_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Runs on every poll reply. The weight is refreshed first. Each handshake group is
            // then examined only when both its Start and Request addresses are present in the
            // reply.
            try
            {
                //包装秤重量
                Group g = ds.listGroups.Where(d => d.Name == "PackingScale").FirstOrDefault();
                Device dd = g.listDevices.Where(p => p.Title == "PackingWeight").FirstOrDefault();
                // DecimalDigit 0, 1 or 2 selects the divisor 1, 10 or 100; any other value keeps
                // 1. For example, with DecimalDigit 1, a register that Convert16To10 turns into
                // 1234 gives a weight of 123.4.
                decimal t = 1;
                switch (dd.DecimalDigit)
                {
                    case 0:
                        t = 1;
                        break;
                    case 1:
                        t = 10;
                        break;
                    case 2:
                        t = 100;
                        break;
                }
                IO_Address = dd.IO_Address;
                if (pointValue.Keys.Contains(dd.IO_Address))
                {
                    // Only a present weight point updates tempPackingWeight, so it keeps the last
                    // good reading when PackingWeight is set to 0 below.
                    PackingWeight = new Function().Convert16To10(pointValue[dd.IO_Address]) / t;
                    tempPackingWeight = PackingWeight;
                }
                else
                {
                    PackingWeight = 0;
                }

                #region 包装重量确认交握事件
                //包装重量确认交握事件,更新相关参数
                g = ds.listGroups.Where(d => d.Name == "PackingDataUpload").FirstOrDefault();
                Device ddStart = g.listDevices.Where(p => p.Title == "Start").FirstOrDefault();
                Device ddRequest = g.listDevices.Where(p => p.Title == "Request").FirstOrDefault();

                // Start on, Request on and state 0 begins the handshake. Start on, Request off and
                // state 2 finishes it. Any other combination does nothing, including states 1 and
                // 3 while a write is pending, so a repeated reading cannot start a second write.
                if (pointValue.Keys.Contains(ddStart.IO_Address) && pointValue.Keys.Contains(ddRequest.IO_Address))
                {
                    PackingDataUpload1 = pointValue[ddStart.IO_Address] != "0";
                    PackingDataUpload2 = pointValue[ddRequest.IO_Address] != "0";
                    if (PackingDataUpload1 && PackingDataUpload2 && PackingDataUpload == 0)
                    {
                        //接受到所有触发条件，执行其相应的后续过程

                        //包装重量上报
                        GetPackingDataUpload();
                    }
                    // After a failed reset write the state returns to 2, so this test fires again
                    // on the next poll and the reset is retried.
                    if (PackingDataUpload1 && !PackingDataUpload2 && PackingDataUpload == 2)
                    {
                        //触发条件发生变化，执行相应动作
                        FinishGetPackingDataUpload();
                    }
                }
                #endregion

                #region 包装余料确认交握事件
                //包装余料重量确认交握事件,更新相关参数
                g = ds.listGroups.Where(d => d.Name == "PackingOddDataUpload").FirstOrDefault();
                ddStart = g.listDevices.Where(p => p.Title == "Start").FirstOrDefault();
                ddRequest = g.listDevices.Where(p => p.Title == "Request").FirstOrDefault();

                if (pointValue.Keys.Contains(ddStart.IO_Address) && pointValue.Keys.Contains(ddRequest.IO_Address))
                {
                    // Same transitions as the weight upload. This path saves the weight without
                    // rounding.
                    PackingOddDataUpload1 = pointValue[ddStart.IO_Address] != "0";
                    PackingOddDataUpload2 = pointValue[ddRequest.IO_Address] != "0";
                    if (PackingOddDataUpload1 && PackingOddDataUpload2 && PackingOddDataUpload == 0)
                    {
                        GetPackingOddDataUpload();
                    }
                    if (PackingOddDataUpload1 && !PackingOddDataUpload2 && PackingOddDataUpload == 2)
                    {
                        FinishGetPackingOddDataUpload();
                    }
                }
                #endregion

                #region 补打标签交握事件
                //补打标签交握事件,更新相关参数
                g = ds.listGroups.Where(d => d.Name == "PackingReprint").FirstOrDefault();
                ddStart = g.listDevices.Where(p => p.Title == "Start").FirstOrDefault();
                ddRequest = g.listDevices.Where(p => p.Title == "Request").FirstOrDefault();

                if (pointValue.Keys.Contains(ddStart.IO_Address) && pointValue.Keys.Contains(ddRequest.IO_Address))
                {
                    // Same transitions. The label is printed in the acknowledgement-write
                    // callback, not here.
                    PackingReprint1 = pointValue[ddStart.IO_Address] != "0";
                    PackingReprint2 = pointValue[ddRequest.IO_Address] != "0";
                    if (PackingReprint1 && PackingReprint2 && PackingReprint == 0)
                    {
                        ReprintPackingLabel();
                    }
                    if (PackingReprint1 && !PackingReprint2 && PackingReprint == 2)
                    {
                        FinishReprintPackingLabel();
                    }
                }
                #endregion

                #region 工单结束交握事件
                //工单结束交握事件,更新相关参数
                g = ds.listGroups.Where(d => d.Name == "PackingComplete").FirstOrDefault();
                ddStart = g.listDevices.Where(p => p.Title == "Start").FirstOrDefault();
                ddRequest = g.listDevices.Where(p => p.Title == "Request").FirstOrDefault();

                if (pointValue.Keys.Contains(ddStart.IO_Address) && pointValue.Keys.Contains(ddRequest.IO_Address))
                {
                    // Same transitions. Starting this handshake also clears the order registers in
                    // the PLC.
                    PackingComplete1 = pointValue[ddStart.IO_Address] != "0";
                    PackingComplete2 = pointValue[ddRequest.IO_Address] != "0";
                    if (PackingComplete1 && PackingComplete2 && PackingComplete == 0)
                    {
                        PackingCompleting();
                    }
                    if (PackingComplete1 && !PackingComplete2 && PackingComplete == 2)
                    {
                        FinishPackingCompleting();
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Errors in any group abort the remaining groups for this reply. They are logged
                // under PackingScaleMonitor; the next poll runs every group again.
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleMonitor);
            }
        }

        #region 由PLC读取判断包装秤是否存在未完成工单
        /// <summary>
        /// Handles the load-time read of WorkOrderCompleteStatus. A nonzero value starts a series
        /// read of dd.Length registers beginning at PackingWorkOrder, and that reply arrives in the
        /// series handler. A zero value or a missing key leaves WorkOrderNo unchanged.
        /// </summary>
        private void fpReadWorkOrderCompleteStatus_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                List<string> lst = new List<string>();
                lst.Add("读包装秤是否有未完成工单号成功");
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                //包装秤是否有未完成工单
                Group g = ds.listGroups.Where(d => d.Name == "PackingComplete").FirstOrDefault();
                Device dd = g.listDevices.Where(p => p.Title == "WorkOrderCompleteStatus").FirstOrDefault();
                if (pointValue.Keys.Contains(dd.IO_Address))
                {
                    if (pointValue[dd.IO_Address] != "0")
                    {
                        lst.Clear();
                        lst.Add("包装秤有未完成工单号");
                        Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                        //读取包装工单
                        g = ds.listGroups.Where(d => d.Name == "PackingScale").FirstOrDefault();
                        dd = g.listDevices.Where(p => p.Title == "PackingWorkOrder").FirstOrDefault();
                        // Same protocol object as the flag read, but the series read raises
                        // ReadSeriesDataComplete, so the reply goes to a different handler.
                        fpReadWorkOrderCompleteStatus.ReadSeriesData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_READ_DATA_REGISTER, dd.IO_Address, dd.Length);
                        lst.Clear();
                        lst.Add("开始以下点位中读取PLC中工单号:" + dd.IO_Address + "," + dd.Length);
                        Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                    }
                    else
                    {
                        lst.Clear();
                        lst.Add("包装秤没有未完成工单号");
                        Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// 读取PLC中保存未完成生产状态的工单号
        /// </summary>
        private void fpReadWorkOrderCompleteStatus_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Builds WorkOrderNo from up to ten registers with the fixed keys R01530 to R01539.
            // Each register is passed through ConvertASCIIToString and then UpSideDown, and stored
            // at the slot of its key, so the order of the dictionary keys does not change the
            // result. Any other key is ignored.
            try
            {
                List<string> lst = new List<string>();

                Group g = ds.listGroups.Where(d => d.Name == "PackingScale").FirstOrDefault();

                string[] strHex = new string[10];
                foreach (string key in pointValue.Keys)
                {
                    switch (key)
                    {
                        case "R01530":
                            strHex[0] = Function.GetIns().UpSideDown(Function.GetIns().ConvertASCIIToString(pointValue[key]));
                            break;
                        case "R01531":
                            strHex[1] = Function.GetIns().UpSideDown(Function.GetIns().ConvertASCIIToString(pointValue[key]));
                            break;
                        case "R01532":
                            strHex[2] = Function.GetIns().UpSideDown(Function.GetIns().ConvertASCIIToString(pointValue[key]));
                            break;
                        case "R01533":
                            strHex[3] = Function.GetIns().UpSideDown(Function.GetIns().ConvertASCIIToString(pointValue[key]));
                            break;
                        case "R01534":
                            strHex[4] = Function.GetIns().UpSideDown(Function.GetIns().ConvertASCIIToString(pointValue[key]));
                            break;
                        case "R01535":
                            strHex[5] = Function.GetIns().UpSideDown(Function.GetIns().ConvertASCIIToString(pointValue[key]));
                            break;
                        case "R01536":
                            strHex[6] = Function.GetIns().UpSideDown(Function.GetIns().ConvertASCIIToString(pointValue[key]));
                            break;
                        case "R01537":
                            strHex[7] = Function.GetIns().UpSideDown(Function.GetIns().ConvertASCIIToString(pointValue[key]));
                            break;
                        case "R01538":
                            strHex[8] = Function.GetIns().UpSideDown(Function.GetIns().ConvertASCIIToString(pointValue[key]));
                            break;
                        case "R01539":
                            strHex[9] = Function.GetIns().UpSideDown(Function.GetIns().ConvertASCIIToString(pointValue[key]));
                            break;
                        default:
                            break;
                    }
                }

                // string.Join treats the null slot of a missing key as empty. NUL characters are
                // then removed and trailing whitespace is trimmed. If none of the listed keys
                // arrived, WorkOrderNo becomes empty.
                WorkOrderNo = string.Join("", strHex).Replace("\0", "").TrimEnd();
                lst.Add("从PLC中读取到的工单号为:" + WorkOrderNo);
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }
        #endregion

        #region PLC包装重量确认交握
        /// <summary>
        /// PLC包装重量确认交握
        /// </summary>
        private void GetPackingDataUpload()
        {
            // Entered from the monitor in state 0. The state goes to 1 at once so later polls skip
            // the start test. Then Receive and Complete are both written as 1 in one request, and
            // the outcome arrives in fpWritePackingData_WriteMixedDataComplete.
            try
            {
                List<string> lst = new List<string>();

                PackingDataUpload = 1;
                lst.Add("收到包装重量确认指令,状态:" + PackingDataUpload);

                lst.Add("IO_Address:" + IO_Address);
                // The logged value is the current last reading. AddPackingList reads
                // tempPackingWeight again when its worker runs.
                lst.Add("PackingWeight:" + tempPackingWeight.ToString());

                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                Group gg = ds.listGroups.Where(d => d.Name == "PackingDataUpload").FirstOrDefault();
                Device dd = gg.listDevices.Where(p => p.Title == "Receive").FirstOrDefault();//包装重量信号写地址
                Device d2 = gg.listDevices.Where(p => p.Title == "Complete").FirstOrDefault();//包装重量完成确认

                // Both points are written together, so the PLC sees Receive and Complete change in
                // the same request.
                fpWritePackingData.WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_WRITE_REGISTER, new string[,] { { dd.IO_Address, "1" }, { d2.IO_Address, "1" } });
                lst.Clear();
                lst.Add("包装重量确认交握,发送:" + dd.IO_Address + "-1," + d2.IO_Address + "-1");
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// A first reply value of "0" counts as success. Success moves to state 2, which arms the
        /// finish test, and starts the record save. Failure returns to state 0, so the start write
        /// repeats on the next poll while Start and Request stay on. An empty reply makes First
        /// throw, and the state stays 1.
        /// </summary>
        private void fpWritePackingData_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                List<string> lst = new List<string>();
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    //成功
                    PackingDataUpload = 2;
                    lst.Add("包装重量确认交握,发送成功，开始向数据库添加称重记录。状态:" + PackingDataUpload);
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);



                    //向数据库添加称重记录
                    AddPackingList(false);

                    lst.Clear();
                    lst.Add("向数据库添加包装称量记录异步执行中...");
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                }
                else
                {
                    //失败
                    PackingDataUpload = 0;
                    lst.Add("包装重量确认交握,发送失败。状态:" + PackingDataUpload);
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// Called once the PLC has dropped Request while the state is 2. State 3 blocks a repeat,
        /// and both points are reset to 0 through the second protocol object.
        /// </summary>
        private void FinishGetPackingDataUpload()
        {
            try
            {
                List<string> lst = new List<string>();

                PackingDataUpload = 3;
                lst.Add("完成包装重量确认,状态:" + PackingDataUpload);
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                Group gg = ds.listGroups.Where(d => d.Name == "PackingDataUpload").FirstOrDefault();
                Device dd = gg.listDevices.Where(p => p.Title == "Receive").FirstOrDefault();//包装重量信号写地址
                Device d2 = gg.listDevices.Where(p => p.Title == "Complete").FirstOrDefault();//包装重量完成确认

                fpWritePackingData2.WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_WRITE_REGISTER, new string[,] { { dd.IO_Address, "0" }, { d2.IO_Address, "0" } });
                lst.Clear();
                lst.Add("完成包装重量确认交握,发送:" + dd.IO_Address + "-0," + d2.IO_Address + "-0");
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// Success ends the handshake in state 0 and starts UpdatePackingCompleteStatus, which
        /// checks whether the order has finished upstream. Failure returns to state 2, so the next
        /// poll with Start on and Request off resends the reset.
        /// </summary>
        private void fpWritePackingData2_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                List<string> lst = new List<string>();
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    //成功
                    PackingDataUpload = 0;

                    lst.Add("完成包装重量确认交握发送成功,状态:" + PackingDataUpload);
                    lst.Add("开始更新工单完工状态");
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                    //更新工单完成状态
                    UpdatePackingCompleteStatus();
                }
                else
                {
                    //失败
                    //1S后执行一次
                    PackingDataUpload = 2;
                    lst.Add("完成包装重量确认交握发送失败,状态:" + PackingDataUpload);
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// 后台任务:添加包装称量记录
        /// </summary>
        private void AddPackingList(bool IsOdd)
        {
            // Does the database save, label print and PLC batch writes on a BackgroundWorker, so
            // the callback that calls it returns at once. IsOdd only controls rounding.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    List<string> lst = new List<string>();
                    lst.Add("向数据库添加称量记录开始...");
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);


                    // Math.Round without a mode rounds halves to even. A normal pack read as 25.5
                    // is saved as 26, but one read as 24.5 is saved as 24; an odd pack keeps 24.5.
                    decimal tempPW = IsOdd ? tempPackingWeight : Math.Round(tempPackingWeight, 0);//正常包装取整;余料包装保留原值
                    // Saves the record for the current WorkOrderNo. The first row of the returned
                    // table supplies the batch counters and the label fields.
                    DataTable dt = bp.AddPackingList(WorkOrderNo, tempPW);

                    // The batch fields are cleared before the result is read. When no row comes
                    // back they stay empty, and no label or batch write follows.
                    _Batch = string.Empty;
                    _SettingBatch = string.Empty;
                    _FormulaNo = string.Empty;
                    _PlanWT = string.Empty;
                    _AchieveWT = string.Empty;
                    lst.Clear();
                    lst.Add("数据库返回数据集条数:" + dt.Rows.Count);
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                    if (dt.Rows.Count > 0)
                    {
                        _Batch = dt.Rows[0]["Batch"].ToString();
                        _SettingBatch = dt.Rows[0]["TargetBatchNum"].ToString();
                        _FormulaNo = dt.Rows[0]["FormulaCode"].ToString();
                        _PlanWT = dt.Rows[0]["PlanWT"].ToString();
                        _AchieveWT = dt.Rows[0]["AchieveWT"].ToString();
                        _Barcode = dt.Rows[0]["Barcode"].ToString();

                        //打印小标签
                        _pm.WorkOrderNo = WorkOrderNo;
                        _pm.Barcode = _Barcode;
                        _pm.BatchNo = dt.Rows[0]["PackingNo"].ToString();
                        _pm.Factory = "PY";
                        _pm.FormulaName = dt.Rows[0]["FormulaName"].ToString();
                        _pm.FormulaNo = _FormulaNo;
                        _pm.MasterbatchWeight = dt.Rows[0]["MaterialTotalWeight"].ToString();
                        _pm.PackingWeight = dt.Rows[0]["PackingWeight"].ToString();


                        lst.Clear();
                        lst.Add("称量记录上传后获取到的资料,工单:" + WorkOrderNo + "|包次:" + _pm.BatchNo);

                        lst.Add("开始打印小标签");
                        Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                        // Prints synchronously on this worker, before the batch writes below.
                        PrintPackingLabel();

                        Group g = ds.listGroups.Where(d => d.Name == "PackingScale").FirstOrDefault();

                        // Both PLC batch writes are skipped when the returned Batch is empty.
                        if (!string.IsNullOrEmpty(_Batch))
                        {
                            if (_Batch == "0")//存在批次为0的情况,加以修正
                                _Batch = "1";

                            //写批次及总批次
                            lst.Clear();
                            lst.Add("向PLC写新的批次及总批次:" + _Batch + "," + _SettingBatch);
                            Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                            // Both values go through WriteWO's numeric branch, which writes them
                            // as hex. Text that is not an integer makes int.Parse throw inside
                            // WriteWO; that write is logged and skipped, and the other write still
                            // runs.
                            WriteWO(new string[] { _Batch }, g.listDevices.Where(p => p.Title == "PackingBatch").FirstOrDefault(), false);
                            WriteWO(new string[] { _SettingBatch }, g.listDevices.Where(p => p.Title == "PackingSettingBatch").FirstOrDefault(), false);//批次去从上辅机获取

                            lst.Clear();
                            lst.Add("向PLC写新的批次及总批次结束");
                            Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                        }
                    }

                    // When MESExist is set, the MES upload runs after every save, whether or not a
                    // row came back.
                    if (Mtd.MESExist)
                        bp.UploadPackingList();
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
                }
            };
            // Frees the worker after DoWork has finished or its exception has been caught.
            bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                bw.Dispose();
            };
            //启动异步
            bw.RunWorkerAsync();
        }
        #endregion

        #region PLC包装余料重量确认交握
        /// <summary>
        /// PLC包余料装重量确认交握
        /// </summary>
        private void GetPackingOddDataUpload()
        {
            // Same steps as GetPackingDataUpload, against the PackingOddDataUpload group and its
            // own protocol object.
            try
            {
                List<string> lst = new List<string>();

                PackingOddDataUpload = 1;
                lst.Add("收到包装尾数重量确认指令,状态:" + PackingOddDataUpload);
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                Group gg = ds.listGroups.Where(d => d.Name == "PackingOddDataUpload").FirstOrDefault();
                Device dd = gg.listDevices.Where(p => p.Title == "Receive").FirstOrDefault();//包装重量信号写地址
                Device d2 = gg.listDevices.Where(p => p.Title == "Complete").FirstOrDefault();//包装重量完成确认

                // Like the normal upload, Receive and Complete are raised together.
                fpWritePackingOddData.WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_WRITE_REGISTER, new string[,] { { dd.IO_Address, "1" }, { d2.IO_Address, "1" } });
                lst.Clear();
                lst.Add("包装尾数重量确认交握,发送:" + dd.IO_Address + "-1," + d2.IO_Address + "-1");
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// Same success and failure rules as the normal weight upload. Success calls
        /// AddPackingList(true), so the odd weight is saved unrounded.
        /// </summary>
        private void fpWritePackingOddData_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                List<string> lst = new List<string>();
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    //成功
                    PackingOddDataUpload = 2;
                    lst.Add("包装尾数重量确认交握,发送成功，开始向数据库添加称重记录。状态:" + PackingOddDataUpload);
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                    //向数据库添加称重记录
                    AddPackingList(true);

                    lst.Clear();
                    lst.Add("向数据库添加包装尾数称量记录异步执行中...");
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                }
                else
                {
                    //失败
                    PackingOddDataUpload = 0;
                    lst.Add("包装重量确认交握,发送失败。状态:" + PackingOddDataUpload);
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// Resets the odd group's Receive and Complete to 0 once the PLC has dropped Request in
        /// state 2.
        /// </summary>
        private void FinishGetPackingOddDataUpload()
        {
            try
            {
                List<string> lst = new List<string>();

                PackingOddDataUpload = 3;
                lst.Add("完成包装尾数重量确认,状态:" + PackingOddDataUpload);
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                Group gg = ds.listGroups.Where(d => d.Name == "PackingOddDataUpload").FirstOrDefault();
                Device dd = gg.listDevices.Where(p => p.Title == "Receive").FirstOrDefault();//包装重量信号写地址
                Device d2 = gg.listDevices.Where(p => p.Title == "Complete").FirstOrDefault();//包装重量完成确认

                fpWritePackingOddData2.WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_WRITE_REGISTER, new string[,] { { dd.IO_Address, "0" }, { d2.IO_Address, "0" } });

                lst.Clear();
                lst.Add("完成包装尾数重量确认交握,发送:" + dd.IO_Address + "-0," + d2.IO_Address + "-0");
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// Success ends in state 0 and runs the completion check. Failure returns to state 2 so the
        /// next poll retries the reset.
        /// </summary>
        private void fpWritePackingOddData2_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                List<string> lst = new List<string>();
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    //成功
                    PackingOddDataUpload = 0;

                    lst.Add("完成包装尾数重量确认交握发送成功,状态:" + PackingOddDataUpload);
                    lst.Add("开始更新工单完工状态");
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                    //更新工单完成状态
                    UpdatePackingCompleteStatus();
                }
                else
                {
                    //失败
                    //1S后执行一次
                    PackingOddDataUpload = 2;
                    lst.Add("完成包装尾数重量确认交握发送失败,状态:" + PackingOddDataUpload);
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }
        #endregion

        #region PLC补打标签交握
        /// <summary>
        /// PLC
        /// </summary>
        private void ReprintPackingLabel()
        {
            // Nothing is printed here; printing waits until the acknowledgement write succeeds.
            try
            {
                ArrayList lst = new ArrayList();

                PackingReprint = 1;

                Group gg = ds.listGroups.Where(d => d.Name == "PackingReprint").FirstOrDefault();
                Device dd = gg.listDevices.Where(p => p.Title == "Receive").FirstOrDefault();//包装重量信号写地址
                Device d2 = gg.listDevices.Where(p => p.Title == "Complete").FirstOrDefault();//包装重量完成确认

                // Raises the reprint group's Receive and Complete together. The reply arrives in
                // fpWriteReprint_WriteMixedDataComplete.
                fpWriteReprint.WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_WRITE_REGISTER, new string[,] { { dd.IO_Address, "1" }, { d2.IO_Address, "1" } });
                lst.Add("ReprintPackingLabel, Send:" + dd.IO_Address + "-1,"+d2.IO_Address+"-1");
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// On success, the last _pm is printed before the state becomes 2, so the finish test
        /// cannot run until PrintPackingLabel returns. On failure the state returns to 0 and the
        /// next poll retries. An empty reply throws in First and leaves the state at 1.
        /// </summary>
        private void fpWriteReprint_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    //成功
                    ArrayList lst = new ArrayList();
                    lst.Add("ReprintPackingLabel, Send OK");
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                    PrintPackingLabel();

                    PackingReprint = 2;
                }
                else
                {
                    PackingReprint = 0;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// Reached when Request drops in state 2. State 3 blocks a repeat while the reset write is
        /// pending.
        /// </summary>
        private void FinishReprintPackingLabel()
        {
            try
            {
                ArrayList lst = new ArrayList();

                PackingReprint = 3;
                Group gg = ds.listGroups.Where(d => d.Name == "PackingReprint").FirstOrDefault();
                Device dd = gg.listDevices.Where(p => p.Title == "Receive").FirstOrDefault();//包装重量信号写地址
                Device d2 = gg.listDevices.Where(p => p.Title == "Complete").FirstOrDefault();//包装重量完成确认

                fpWriteReprint2.WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_WRITE_REGISTER, new string[,] { { dd.IO_Address, "0" }, { d2.IO_Address, "0" } });
                lst.Add("FinishReprintPackingLabel, Send:" + dd.IO_Address + "-0," + d2.IO_Address + "-0");
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// Success returns to state 0, ready for the next reprint request. Failure returns to state
        /// 2, so the reset is resent on the next suitable poll.
        /// </summary>
        private void fpWriteReprint2_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    //成功
                    ArrayList lst = new ArrayList();

                    PackingReprint = 0;
                    lst.Add("FinishReprintPackingLabel, Send OK.");
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                }
                else
                {
                    //失败
                    PackingReprint = 2;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }
        #endregion

        #region PLC工单结束交握
        /// <summary>
        /// PLC工单结束交握
        /// </summary>
        private void PackingCompleting()
        {
            // Besides the acknowledgement write, clears the PLC's current order: PackingWorkOrder
            // and PackingFormula become empty strings, and PackingBatch and PackingSettingBatch
            // become 0. WorkOrderNo itself is kept, so the UpdatePackingWorkOrder that follows a
            // successful reset can look up the next order.
            try
            {
                List<string> lst = new List<string>();

                PackingComplete = 1;
                lst.Add("收到工单结束请求:" + WorkOrderNo);
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                Group gg = ds.listGroups.Where(d => d.Name == "PackingComplete").FirstOrDefault();
                Device dd = gg.listDevices.Where(p => p.Title == "Receive").FirstOrDefault();//包装重量信号写地址
                Device d2 = gg.listDevices.Where(p => p.Title == "Complete").FirstOrDefault();//包装重量完成确认

                // The reply arrives in fpWritePackingComplete_WriteMixedDataComplete. The register
                // clears below are sent through fpWriteWO without waiting for that reply.
                fpWritePackingComplete.WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_WRITE_REGISTER, new string[,] { { dd.IO_Address, "1" }, { d2.IO_Address, "1" } });
                lst.Clear();
                lst.Add("开始工单结束交握, 发送:" + dd.IO_Address + "-1," + d2.IO_Address + "-1");
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                gg = ds.listGroups.Where(d => d.Name == "PackingScale").FirstOrDefault();
                WriteWO(new string[] { "" }, gg.listDevices.Where(p => p.Title == "PackingWorkOrder").FirstOrDefault(), true);
                WriteWO(new string[] { "" }, gg.listDevices.Where(p => p.Title == "PackingFormula").FirstOrDefault(), true);
                WriteWO(new string[] { "0" }, gg.listDevices.Where(p => p.Title == "PackingBatch").FirstOrDefault(), false);
                WriteWO(new string[] { "0" }, gg.listDevices.Where(p => p.Title == "PackingSettingBatch").FirstOrDefault(), false);

                lst.Clear();
                lst.Add("清空人机上正在执行的包装工单");
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// Success only moves to state 2; all data work happens after the reset write. Failure
        /// returns to state 0 so the next poll retries the start.
        /// </summary>
        private void fpWritePackingComplete_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                List<string> lst = new List<string>();
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    //成功
                    PackingComplete = 2;
                    lst.Add("开始工单结束交握发送成功.");
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                }
                else
                {
                    //失败
                    PackingComplete = 0;
                    lst.Add("开始工单结束交握发送失败.");
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// The reset covers four points: Receive and Complete from this handshake, CompleteFlag set
        /// by UpdatePackingCompleteStatus, and WorkOrderCompleteStatus set when an order is loaded.
        /// All four are written as 0 in one request.
        /// </summary>
        private void FinishPackingCompleting()
        {
            try
            {
                List<string> lst = new List<string>();

                PackingComplete = 3;
                lst.Add("完成工单结束交握");
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                Group gg = ds.listGroups.Where(d => d.Name == "PackingComplete").FirstOrDefault();
                fpWritePackingComplete2.WriteMixedData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_WRITE_REGISTER, new string[,] { { 
                    gg.listDevices.Where(p => p.Title == "Receive").FirstOrDefault().IO_Address, "0" }, {
                    gg.listDevices.Where(p => p.Title == "Complete").FirstOrDefault().IO_Address, "0" }, { 
                    gg.listDevices.Where(p => p.Title == "CompleteFlag").FirstOrDefault().IO_Address, "0" }, { 
                    gg.listDevices.Where(p => p.Title == "WorkOrderCompleteStatus").FirstOrDefault().IO_Address, "0" } });

                lst.Clear();
                lst.Add("发送完成工单结束交握点状态及OFF工单结束状态点位状态");
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// On success, the state returns to 0, the MES upload runs if enabled, and
        /// UpdatePackingWorkOrder(string.Empty, true) loads the next order. Because WorkOrderNo is
        /// still set, that call uses GetPackingWorkOrder2 and then runs the completion check.
        /// Failure returns to state 2 so the reset is retried.
        /// </summary>
        private void fpWritePackingComplete2_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                List<string> lst = new List<string>();
                if (pointValue[pointValue.Keys.First()] == "0")
                {
                    PackingComplete = 0;
                    lst.Add("发送完成工单结束交握点状态及OFF工单结束状态点位状态 成功");
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                    if (Mtd.MESExist)
                        bp.UploadPackingList();

                    UpdatePackingWorkOrder(string.Empty, true);
                }
                else
                {
                    PackingComplete = 2;
                    lst.Add("发送完成工单结束交握点状态及OFF工单结束状态点位状态 失败");
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// Converts values to register text and writes them as a series starting at dd.IO_Address.
        /// Strings go through ConvertStringToASCII with 4 and dd.Length. Numbers are parsed as int,
        /// with null or empty treated as 0, and converted by Convert10To16 with 4. Any exception,
        /// including a null dd, is logged and that write is skipped.
        /// </summary>
        void WriteWO(string[] sValue, Device dd, bool isString)
        {
            try
            {
                string[] strValue;
                if (isString)
                {
                    strValue = Function.GetIns().ConvertStringToASCII(sValue, 4, dd.Length);
                }
                else
                {
                    strValue = sValue.Select(v => Function.GetIns().Convert10To16(int.Parse(string.IsNullOrEmpty(v) ? "0" : v), 4)).ToArray();//因PLC中寄存器为16进制，故此转化为16进制,结果为非字符串，如批次数11批需写为0B
                }
                // Sent through the shared fpWriteWO, which has no completion handler, so a failed
                // write is not reported here.
                fpWriteWO.WriteSeriesData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_WRITE_DATA_REGISTER, dd.IO_Address, strValue);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// 更新或赋值PLC中的包装工单信息
        /// </summary>
        /// <param name="AssignedWorkOrderNo">指定工单号(工单打印后触发),如果为NULL则按照自动执行</param>
        public void UpdatePackingWorkOrder(string AssignedWorkOrderNo, bool isWorkOrderComplete)
        {
            // Chooses the order to load on a BackgroundWorker. An assigned order number is looked
            // up directly. Otherwise, if there is a current order, only an order-end call looks up
            // the following order through GetPackingWorkOrder2. If there is no current order,
            // GetPackingWorkOrder3 returns the one in production.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    List<string> lst = new List<string>();
                    lst.Add("触发更新PLC工单事件,参数 指定工单号:" + AssignedWorkOrderNo + ",当前工单号:" + WorkOrderNo + ",是否是工单完工触发:" + isWorkOrderComplete.ToString());
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                    // Starts as an empty table. A call with a current order and
                    // isWorkOrderComplete false therefore finds no row and writes nothing.
                    DataTable dt = new DataTable();
                    lst.Clear();
                    if (!string.IsNullOrEmpty(AssignedWorkOrderNo))
                    {
                        lst.Add("指定工单:从数据库获取工单号对应内容");
                        dt = bp.GetPackingWorkOrder1(AssignedWorkOrderNo);
                    }
                    else if (!string.IsNullOrEmpty(WorkOrderNo))
                    {
                        if (isWorkOrderComplete)
                        {
                            lst.Add("非指定工单,当前工单不为空,且为工单完工触发:从数据库获取比该工单号序号大1且工单状态>1的工单号 然后将WorkOrderNo清空 然后赋新值");
                            // The lookup receives the finished order number before WorkOrderNo is
                            // cleared. If no row comes back, the field stays empty.
                            dt = bp.GetPackingWorkOrder2(WorkOrderNo);
                            WorkOrderNo = string.Empty;
                        }
                    }
                    else
                    {
                        lst.Add("从数据库获取当前正在生产的工单");
                        // Reached only when WorkOrderNo is empty, such as at start-up when the PLC
                        // reported no unfinished order.
                        dt = bp.GetPackingWorkOrder3();
                    }

                    lst.Add("数据库查询结果条数:" + dt.Rows.Count);
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                    Group g = ds.listGroups.Where(d => d.Name == "PackingComplete").FirstOrDefault();
                    // A returned row replaces the current order and its fields. Then the order
                    // flag is set to 1, which is the same flag the load-time read checks, and the
                    // four order registers are written.
                    if (dt.Rows.Count > 0)
                    {
                        WorkOrderNo = dt.Rows[0]["WorkOrderNo"].ToString();
                        _FormulaNo = dt.Rows[0]["FormulaCode"].ToString();
                        _Batch = dt.Rows[0]["BatchNo"].ToString();//PLC中批次信息应当从密炼机中获取
                        _SettingBatch = dt.Rows[0]["TargetBatchNum"].ToString();
                        _PlanWT = dt.Rows[0]["PlanWT"].ToString();
                        _AchieveWT = dt.Rows[0]["AchieveWT"].ToString();

                        Device dev = g.listDevices.Where(p => p.Title == "WorkOrderCompleteStatus").FirstOrDefault();
                        // A discrete write of one point, unlike the register writes of WriteWO.
                        fpWriteWO.WriteSeriesData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_WRITE_DISCRETE, dev.IO_Address, new string[] { "1" });
                        lst.Clear();
                        lst.Add("获取到新工单,更新PLC中有工单的标志为ON");

                        g = ds.listGroups.Where(d => d.Name == "PackingScale").FirstOrDefault();
                        WriteWO(new string[] { WorkOrderNo }, g.listDevices.Where(p => p.Title == "PackingWorkOrder").FirstOrDefault(), true);
                        WriteWO(new string[] { _FormulaNo }, g.listDevices.Where(p => p.Title == "PackingFormula").FirstOrDefault(), true);
                        WriteWO(new string[] { _Batch }, g.listDevices.Where(p => p.Title == "PackingBatch").FirstOrDefault(), false);
                        WriteWO(new string[] { _SettingBatch }, g.listDevices.Where(p => p.Title == "PackingSettingBatch").FirstOrDefault(), false);

                        lst.Add("获取到新工单,更新PLC中当前包装工单内容");
                        Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                    }
                    else
                    {
                        // With no row, only an order-end call clears the fields and the PLC
                        // registers. The empty batch fields reach the PLC as 0 through WriteWO.
                        if (isWorkOrderComplete)
                        {
                            WorkOrderNo = string.Empty;
                            _FormulaNo = string.Empty;
                            _Batch = string.Empty;
                            _SettingBatch = string.Empty;
                            _PlanWT = string.Empty;
                            _AchieveWT = string.Empty;

                            g = ds.listGroups.Where(d => d.Name == "PackingScale").FirstOrDefault();
                            WriteWO(new string[] { WorkOrderNo }, g.listDevices.Where(p => p.Title == "PackingWorkOrder").FirstOrDefault(), true);
                            WriteWO(new string[] { _FormulaNo }, g.listDevices.Where(p => p.Title == "PackingFormula").FirstOrDefault(), true);
                            WriteWO(new string[] { _Batch }, g.listDevices.Where(p => p.Title == "PackingBatch").FirstOrDefault(), false);
                            WriteWO(new string[] { _SettingBatch }, g.listDevices.Where(p => p.Title == "PackingSettingBatch").FirstOrDefault(), false);
                            lst.Clear();
                            lst.Add("未获取到新工单,将PLC中当前包装工单内容清空");
                            Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
                }
            };
            bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                bw.Dispose();
                // After an order end, the completion check runs only once the next order is loaded.
                if (isWorkOrderComplete)
                    UpdatePackingCompleteStatus();
            };
            //启动异步
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// 更新或赋值PLC中密炼机工单排程信息:排3个工单
        /// </summary>
        public void UpdateMixerWorkOrderSchedule()
        {
            // Loads the mixer schedule and fills three PLC slots. Slot 1 takes the first finished
            // order (OrderState 3), slot 2 the first order in production (2), and slot 3 the first
            // order not yet started (1). A slot with no matching row gets empty strings and zero
            // counts. Only slot 2 drives the LED board. The method ends by rechecking and
            // reloading the packing order outside the order-end path.
            try
            {
                List<string> lst = new List<string>();
                lst.Add("更新密炼机排程");
                Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);


                Group gg = ds.listGroups.Where(d => d.Name == "PackingScale").FirstOrDefault();
                DataTable dt = bp.GetMixerWorkOrderSchedule();

                #region 密炼机工单排程
                // Each state gets a fresh DataView. dv[0] is the first matching row in table
                // order, because no Sort is set.
                DataView dv = new DataView(dt);
                dv.RowFilter = "OrderState=3";//已完成
                if (dv.Count > 0)
                {
                    WriteWO(new string[] { dv[0]["WorkOrderNo"].ToString() }, gg.listDevices.Where(p => p.Title == "MixerWorkOrder1").FirstOrDefault(), true);
                    WriteWO(new string[] { dv[0]["FormulaCode"].ToString() }, gg.listDevices.Where(p => p.Title == "MixerFormula1").FirstOrDefault(), true);
                    WriteWO(new string[] { dv[0]["FinishBatchNum"].ToString() }, gg.listDevices.Where(p => p.Title == "MixerBatch1").FirstOrDefault(), false);
                    WriteWO(new string[] { dv[0]["TargetBatchNum"].ToString() }, gg.listDevices.Where(p => p.Title == "MixerSettingBatch1").FirstOrDefault(), false);

                }
                else
                {
                    WriteWO(new string[] { "" }, gg.listDevices.Where(p => p.Title == "MixerWorkOrder1").FirstOrDefault(), true);
                    WriteWO(new string[] { "" }, gg.listDevices.Where(p => p.Title == "MixerFormula1").FirstOrDefault(), true);
                    WriteWO(new string[] { "0" }, gg.listDevices.Where(p => p.Title == "MixerBatch1").FirstOrDefault(), false);
                    WriteWO(new string[] { "0" }, gg.listDevices.Where(p => p.Title == "MixerSettingBatch1").FirstOrDefault(), false);
                }
                dv = new DataView(dt);
                dv.RowFilter = "OrderState=2";//正在生产
                // For example, TargetBatchNum 10, FinishBatchNum 4 and MaterialTotalWeight 250
                // give td 2500 and ad 1000, shown as plan and achieved. A value that decimal.Parse
                // rejects throws to the outer catch, which skips slot 3 and the two calls at the
                // end.
                decimal td = 0, ad = 0;
                if (dv.Count > 0)
                {
                    td = decimal.Parse(dv[0]["TargetBatchNum"].ToString()) * decimal.Parse(dv[0]["MaterialTotalWeight"].ToString());
                    ad = decimal.Parse(dv[0]["FinishBatchNum"].ToString()) * decimal.Parse(dv[0]["MaterialTotalWeight"].ToString());

                    WriteWO(new string[] { dv[0]["WorkOrderNo"].ToString() }, gg.listDevices.Where(p => p.Title == "MixerWorkOrder2").FirstOrDefault(), true);
                    WriteWO(new string[] { dv[0]["FormulaCode"].ToString() }, gg.listDevices.Where(p => p.Title == "MixerFormula2").FirstOrDefault(), true);
                    WriteWO(new string[] { dv[0]["FinishBatchNum"].ToString() }, gg.listDevices.Where(p => p.Title == "MixerBatch2").FirstOrDefault(), false);
                    WriteWO(new string[] { dv[0]["TargetBatchNum"].ToString() }, gg.listDevices.Where(p => p.Title == "MixerSettingBatch2").FirstOrDefault(), false);

                    // The batches text has the form "4 / 10", finished over target.
                    UpdateLEDboard(dv[0]["WorkOrderNo"].ToString(), dv[0]["FormulaCode"].ToString(), dv[0]["FinishBatchNum"].ToString() + " / " + dv[0]["TargetBatchNum"].ToString(), td.ToString(), ad.ToString());
                }
                else
                {
                    WriteWO(new string[] { "" }, gg.listDevices.Where(p => p.Title == "MixerWorkOrder2").FirstOrDefault(), true);
                    WriteWO(new string[] { "" }, gg.listDevices.Where(p => p.Title == "MixerFormula2").FirstOrDefault(), true);
                    WriteWO(new string[] { "0" }, gg.listDevices.Where(p => p.Title == "MixerBatch2").FirstOrDefault(), false);
                    WriteWO(new string[] { "0" }, gg.listDevices.Where(p => p.Title == "MixerSettingBatch2").FirstOrDefault(), false);

                    // With no order in production, all five LED rows are rewritten as blank
                    // padding.
                    UpdateLEDboard(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                }
                dv = new DataView(dt);
                dv.RowFilter = "OrderState=1";//未生产
                if (dv.Count > 0)
                {
                    WriteWO(new string[] { dv[0]["WorkOrderNo"].ToString() }, gg.listDevices.Where(p => p.Title == "MixerWorkOrder3").FirstOrDefault(), true);
                    WriteWO(new string[] { dv[0]["FormulaCode"].ToString() }, gg.listDevices.Where(p => p.Title == "MixerFormula3").FirstOrDefault(), true);
                    WriteWO(new string[] { dv[0]["FinishBatchNum"].ToString() }, gg.listDevices.Where(p => p.Title == "MixerBatch3").FirstOrDefault(), false);
                    WriteWO(new string[] { dv[0]["TargetBatchNum"].ToString() }, gg.listDevices.Where(p => p.Title == "MixerSettingBatch3").FirstOrDefault(), false);
                }
                else
                {
                    WriteWO(new string[] { "" }, gg.listDevices.Where(p => p.Title == "MixerWorkOrder3").FirstOrDefault(), true);
                    WriteWO(new string[] { "" }, gg.listDevices.Where(p => p.Title == "MixerFormula3").FirstOrDefault(), true);
                    WriteWO(new string[] { "0" }, gg.listDevices.Where(p => p.Title == "MixerBatch3").FirstOrDefault(), false);
                    WriteWO(new string[] { "0" }, gg.listDevices.Where(p => p.Title == "MixerSettingBatch3").FirstOrDefault(), false);
                }
                #endregion
                // Both calls start background workers and return at once, so their database and
                // PLC work may overlap.
                UpdatePackingCompleteStatus();
                UpdatePackingWorkOrder(string.Empty, false);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// Asks bp.IsWorkOrderCompleted about the current WorkOrderNo on a BackgroundWorker. When
        /// the answer is true, it sets the PackingComplete group's CompleteFlag to 1, which
        /// FinishPackingCompleting later resets. When false, it writes nothing.
        /// </summary>
        private void UpdatePackingCompleteStatus()
        {
            try
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += delegate(object send, DoWorkEventArgs args)
                {
                    try
                    {
                        List<string> lst = new List<string>();

                        lst.Add("开始判断工单在上辅机是否已生产完成");
                        Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                        // Reads WorkOrderNo when the worker runs, not when the method was called.
                        if (bp.IsWorkOrderCompleted(WorkOrderNo))
                        {
                            lst.Clear();
                            lst.Add("工单在上辅机生产已完成,开始向PLC发送工单可结束指令");
                            Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                            Group g = ds.listGroups.Where(d => d.Name == "PackingComplete").FirstOrDefault();
                            Device dd = g.listDevices.Where(p => p.Title == "CompleteFlag").FirstOrDefault();
                            // Discrete write through fpWriteWO, so success is not confirmed.
                            fpWriteWO.WriteSeriesData(ds.IP, int.Parse(ds.Port), ds.StationNo, CommandCode.FATEK_FP_WRITE_DISCRETE, dd.IO_Address, new string[] { "1" });

                            lst.Clear();
                            lst.Add("完成向PLC发送工单可结束指令");
                            Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                        }
                        else
                        {
                            lst.Clear();
                            lst.Add("工单在上辅机生产尚未完成");
                            Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
                    }
                };
                bw.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
                {
                    bw.Dispose();
                };
                //启动异步
                bw.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                // Catches only errors from setting up the worker; errors inside DoWork are logged
                // by the inner catch.
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.InitialConfiguration);
            }
        }
        #endregion

        #region 打印小标签
        /// <summary>
        /// Prints _pm only when the PrintPackingLabel setting is exactly "Y"; the comparison is
        /// case-sensitive. A missing key throws and is logged, and nothing is printed.
        /// </summary>
        private void PrintPackingLabel()
        {
            try
            {
                ArrayList lst = new ArrayList();
                if (ConfigurationManager.AppSettings["PrintPackingLabel"].ToString() == "Y")
                {
                    lst.Add("################################### 打印小标签:开始打印 ###################################");
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                    rph.PrintCard_New(_pm);
                }
                else
                {
                    lst = new ArrayList();
                    lst.Add("################################### 打印小标签：设置中未开启打印小标签选项 ###################################");
                    Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }
        #endregion

        #region LED版相关
        /// <summary>
        /// Formats five values into strLED and writes row 1 on a task. Rows 2–5 are then written
        /// one at a time by lp_WriteDataComplete as each "OK" reply arrives.
        /// </summary>
        private void UpdateLEDboard(string WorkOrderNo, string ProductNo, string Batches, string Plan, string Achieve)
        {
            try
            {
                System.Action obj = () =>
                {
                    try
                    {
                        ArrayList lst = new ArrayList();
                        lst.Add("更新MES图控资料:" + WorkOrderNo + "|" + ProductNo + "|" + Batches + "|" + Plan + "|" + Achieve);
                        // MES receives the unformatted values, and only when an order number is
                        // present and MESExist is set.
                        if (!string.IsNullOrEmpty(WorkOrderNo))
                            if (Mtd.MESExist) UpdateWorkingStateForMES(WorkOrderNo, ProductNo, Batches, Plan, Achieve);

                        lst.Add("Start write LED content");
                        Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);

                        //写值
                        if (WorkOrderNo.Length > 10)
                            WorkOrderNo = WorkOrderNo.Substring(WorkOrderNo.Length - 10);
                        // Unlike the order number just above, which keeps its last 10 characters,
                        // product and batches keep their first 10. A 12-character order
                        // "ABCDEFGHIJKL" shows as "CDEFGHIJKL".
                        if (ProductNo.Length > 10)
                            ProductNo = ProductNo.Substring(0, 10);
                        if (Batches.Length > 10)
                            Batches = Batches.Substring(0, 10);
                        if (!string.IsNullOrEmpty(Plan))
                        {
                            // For example, Plan "2500" becomes "2,500.0" under a culture with
                            // comma grouping, then "2,500.0 kg", exactly 10 characters. "12500"
                            // becomes "12,500.0 kg", 11 characters, and is cut below to "12,500.0
                            // k". Parsing and formatting both use the current culture.
                            Plan = string.Format("{0:N1}", decimal.Parse(Plan));
                            Plan = Plan.PadRight(Plan.Length + 1, ' ');
                            Plan += "kg";
                        }
                        // Empty plan or achieved text skips formatting and stays empty; padding
                        // fills the row later.
                        if (Plan.Length > 10)
                            Plan = Plan.Substring(0, 10);
                        if (!string.IsNullOrEmpty(Achieve))
                        {
                            Achieve = string.Format("{0:N1}", decimal.Parse(Achieve));
                            Achieve = Achieve.PadRight(Achieve.Length + 1, ' ');
                            Achieve += "kg";
                        }
                        if (Achieve.Length > 10)
                            Achieve = Achieve.Substring(0, 10);
                        strLED[0] = WorkOrderNo;
                        strLED[1] = ProductNo;
                        strLED[2] = Batches;
                        strLED[3] = Plan;
                        strLED[4] = Achieve;
                        // Reset so that the completion handler counts the following rows as 2
                        // through 5.
                        LED_Key = 1;
                        lst.Add("Write LED Row:" + LED_Key);

                        // Each content row is padded to 10 characters; rows are selected by the
                        // codes "01" to "05".
                        lp.WriteData(LEDIP, 26, strLED[0].PadRight(10, ' '), LEDDeviceService.CommandCode.LED_WRITE_CONTENT, "01");
                        lst.Add("Write LED Content:" + strLED[0]);

                        Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.InitialConfiguration);
                    }
                };
                //开启多线程执行任务
                Task task = new Task(obj);
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.InitialConfiguration);
            }
        }

        /// <summary>
        /// 通过MES传递图控画面生产资料
        /// </summary>
        /// <param name="WorkOrderNo">工单号</param>
        /// <param name="ProductNo">产品编号</param>
        /// <param name="Batches">完成批数/总批数</param>
        /// <param name="Plan">计划产量</param>
        /// <param name="Achieve">完工产量</param>
        private void UpdateWorkingStateForMES(string WorkOrderNo, string ProductNo, string Batches, string Plan, string Achieve)
        {
            try
            {
                bp.UpdateWorkingStateForMES(WorkOrderNo, ProductNo, Batches, Plan, Achieve);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.MESInterface);
            }
        }

        /// <summary>
        /// Only a first value of "OK" advances the sequence. Any other reply stops it, leaving
        /// LED_Key where it was. After row 5 is confirmed, LED_Key reaches 6 and is reset to 1.
        /// </summary>
        private void lp_WriteDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue.Count > 0)
                {
                    ArrayList lst = new ArrayList();

                    if (pointValue[pointValue.Keys.First()] == "OK")
                    {
                        LED_Key++;

                        lst.Add("Write LED Row:" + LED_Key);

                        // Rows 2–5 read strLED when their turn comes, so a later UpdateLEDboard
                        // that refills strLED changes what the remaining rows show.
                        if (LED_Key <= 5)
                        {
                            switch (LED_Key)
                            {
                                case 2:
                                    lp.WriteData(LEDIP, 26, strLED[1].PadRight(10, ' '), LEDDeviceService.CommandCode.LED_WRITE_CONTENT, "02");
                                    lst.Add("Write LED Content:" + strLED[1]);
                                    break;
                                case 3:
                                    lp.WriteData(LEDIP, 26, strLED[2].PadRight(10, ' '), LEDDeviceService.CommandCode.LED_WRITE_CONTENT, "03");
                                    lst.Add("Write LED Content:" + strLED[2]);
                                    break;
                                case 4:
                                    lp.WriteData(LEDIP, 26, strLED[3].PadRight(10, ' '), LEDDeviceService.CommandCode.LED_WRITE_CONTENT, "04");
                                    lst.Add("Write LED Content:" + strLED[3]);
                                    break;
                                case 5:
                                    lp.WriteData(LEDIP, 26, strLED[4].PadRight(10, ' '), LEDDeviceService.CommandCode.LED_WRITE_CONTENT, "05");
                                    lst.Add("Write LED Content:" + strLED[4]);
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            LED_Key = 1;
                        }

                        Log.GetIns().WriteReadmeLog(lst, (int)Log.LogType.PackingScaleRealTime);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }

        /// <summary>
        /// Fills strLED with five fixed titles and writes row 1 with LED_WRITE_TITLE, padded to 12
        /// characters. lpIni_WriteDataComplete writes rows 2–5. This sequence shares strLED and
        /// LED_Key with the content sequence of UpdateLEDboard.
        /// </summary>
        public void IniLEDboardTitle(string IP, int PortNo)
        {
            try
            {
                lpIni = new LEDProtocol();
                lpIni.WriteDataComplete += new LEDDeviceService.NetWork.ReceiveEvent.PLCRespondHandler(lpIni_WriteDataComplete);

                System.Action obj = () =>
                {
                    //写标题
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append("工单编号W/O");
                    strLED[0] = sb.ToString();
                    sb.Clear();
                    sb.Append("产品编号PRODUCT");
                    strLED[1] = sb.ToString();
                    sb.Clear();
                    sb.Append("工单批数BATCHES");
                    strLED[2] = sb.ToString();
                    sb.Clear();
                    sb.Append("计划产量PLAN");
                    strLED[3] = sb.ToString();
                    sb.Clear();
                    sb.Append("完工产量ACHIEVE");
                    strLED[4] = sb.ToString();

                    LED_Key = 1;
                    // Title rows are padded to 12 characters, content rows to 10.
                    lpIni.WriteData(LEDIP, 26, strLED[0].PadRight(12, ' '), LEDDeviceService.CommandCode.LED_WRITE_TITLE, "01");
                };
                //开启多线程执行任务
                Task task = new Task(obj);
                task.Start();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Advances through title rows 2–5 on each "OK" reply. Unlike the content handler, it does
        /// not reset LED_Key after row 5, so the value stays 6 until UpdateLEDboard or
        /// IniLEDboardTitle sets it to 1.
        /// </summary>
        private void lpIni_WriteDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                if (pointValue.Count > 0)
                {
                    if (pointValue[pointValue.Keys.First()] == "OK")
                    {
                        LED_Key++;

                        if (LED_Key <= 5)
                        {
                            switch (LED_Key)
                            {
                                case 2:
                                    lpIni.WriteData(LEDIP, 26, strLED[1].PadRight(12, ' '), LEDDeviceService.CommandCode.LED_WRITE_TITLE, "02");
                                    break;
                                case 3:
                                    lpIni.WriteData(LEDIP, 26, strLED[2].PadRight(12, ' '), LEDDeviceService.CommandCode.LED_WRITE_TITLE, "03");
                                    break;
                                case 4:
                                    lpIni.WriteData(LEDIP, 26, strLED[3].PadRight(12, ' '), LEDDeviceService.CommandCode.LED_WRITE_TITLE, "04");
                                    break;
                                case 5:
                                    lpIni.WriteData(LEDIP, 26, strLED[4].PadRight(12, ' '), LEDDeviceService.CommandCode.LED_WRITE_TITLE, "05");
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, (int)Log.LogType.PackingScaleRealTime);
            }
        }
        #endregion

    }
}
