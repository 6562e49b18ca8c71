/*
 * Main window of a weighing line. The constructor binds its panels to shared real-time model
 * objects in SystemClass.RealTimeValue. Window_Loaded then adjusts the layout, starts background
 * loops for the clock and the database check, and adds either an MSRMachine or an MSMachine
 * control, plus an optional packing scale. WorkOrderSechdule_Refresh runs at startup, on
 * B_MainForm.RefreshWorkOrder, on the machine control's RefreshSchedule event and after a reset.
 * Menu, button and key handlers forward to that machine control and to B_MainForm database calls.
 * Because ms and ps are only created in Window_Loaded, most handlers check ms for null first.
 */
using System;
using AutoWeighingSystem.UserControls;
using AutoWeighingSystem.UserControls.uc;
using AutoWeighingSystem.Business.CustomMachine;
using System.Windows;
using System.Threading.Tasks;
using System.Threading;
using System.Configuration;
using AutoWeighingSystem.Business.Common;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using System.Data;
using AutoScale.BLL.AWS;
using Common;

namespace AutoWeighingSystem
{
    public partial class MP1S1L : Window
    {
        /// <summary>
        /// Machine control shown in MasterScaleGrid. It stays null until Window_Loaded picks its
        /// concrete type from SystemClass.SystemSetting.RubberScaleExist.
        /// </summary>
        CustomTemplate ms;
        /// <summary>
        /// Packing scale control. It is created only when Mtd.PackingScaleExist is set and
        /// otherwise stays null.
        /// </summary>
        ucPackingScale ps;
        public MP1S1L()
        {
            InitializeComponent();
            //绑定Model
            MasterScale.DataContext = SystemClass.RealTimeValue.HostRealTimeValue;
            WorkingMaterial1.DataContext = SystemClass.RealTimeValue.HostRealTimeValue;
            ucCurrentWorkOrderBatch.DataContext = SystemClass.RealTimeValue.currentProductionNotify;
            AlarmMsg.DataContext = SystemClass.RealTimeValue.MachineAlarm;
            FunBtn.DataContext = SystemClass.RealTimeValue.autoNotify;
            RubberScale.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
            GumToMixer.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
            // Each of the three mixer process panels gets its own workOrderProcessNotify object,
            // numbered 1 to 3.
            MixerProcess1.DataContext = SystemClass.RealTimeValue.processNotify.workOrderProcessNotify1;
            MixerProcess2.DataContext = SystemClass.RealTimeValue.processNotify.workOrderProcessNotify2;
            MixerProcess3.DataContext = SystemClass.RealTimeValue.processNotify.workOrderProcessNotify3;
            LackMaterialList1.DataContext = SystemClass.RealTimeValue.materialStockNotify;
            dgRubberlist.DataContext = SystemClass.RealTimeValue.listRubberMaterialNotifys;
            RubberScale.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
            GumToMixer.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
            rubberGridCurrent.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                #region 初始化

                WO6.TbStyle = UserControlStyles.DownSide;
                LM13.TbStyle = UserControlStyles.DownSide;
                MixerProcess3.TbStyle = UserControlStyles.DownSide;
                MixerProcess1.TbColor = WoScheduleColor.Running;

                // Shows the machine ID with a leading "#", so a MachineID of 3 is displayed as
                // "#3".
                LineNo.Text = "#" + Common.Mtd.MachineID;
                this.RefreshLanguage();
                MasterScale.ShowRelayTankValue();
                //记料称
                //根据机台需求，可改为添加用户控件的方式初始化
                if (!Common.Mtd.RubberScaleExist)
                {//没有记料称
                    // With column 0 at zero star width and column 2 at one star, column 2 takes
                    // the free space. The layout reads Common.Mtd.RubberScaleExist, while the
                    // machine control below is chosen from
                    // SystemClass.SystemSetting.RubberScaleExist.
                    ScaleArea.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);//修改第一列的宽度，为0
                    ScaleArea.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);//修改第三列的宽度
                    RubberScaleGrid.Visibility = Visibility.Hidden;
                    RubberScale.Visibility = Visibility.Hidden;
                }
                xMenu.MenuLoad();
                FunBtn.SetButtonStatus();
                #endregion

                //显示时钟
                Task t = new Task(() =>
                {
                    // This loop has no exit condition. It runs on a task thread and uses
                    // Dispatcher.Invoke because the text blocks may only be set on the UI thread.
                    // It updates roughly once per second.
                    while (true)
                    {
                        GridTime.Dispatcher.Invoke(new Action(() =>
                        {
                            DateTime dt = DateTime.Now;

                            EquipDate.Text = dt.ToString("yyyy/MM/dd");
                            EquipTime.Text = dt.ToString("HH:mm:ss");
                        }));
                        Thread.Sleep(1000);
                    }
                });
                t.Start();

                //绑定生产排程事件
                B_MainForm.ParamEventArgs refresh = new B_MainForm.ParamEventArgs(() =>
                {
                    WorkOrderSechdule_Refresh();
                });
                // The handler is attached through the type name rather than an instance.
                // WorkOrderSechdule_Refresh marshals its control updates itself, so it can be
                // raised from any thread.
                B_MainForm.RefreshWorkOrder += refresh;

                //初始化生产排程
                Task t2 = new Task(() =>
                {
                    // The first schedule load runs on a task thread, so the database query does
                    // not block loading. Only the control updates go through the dispatcher.
                    WorkOrderSechdule_Refresh();
                });
                t2.Start();

                Task t3 = new Task(() =>
                {
                    while (true)
                    {
                        // Every 10 seconds the database connection is tested and DataBaseError is
                        // set to the inverse of DatabaseConnectionOK. Like the clock loop, this
                        // loop never ends.
                        Mtd.TestDBConn();
                        SystemClass.RealTimeValue.MachineAlarm.DataBaseError = !Mtd.DatabaseConnectionOK;
                        Thread.Sleep(10000);
                    }
                });
                t3.Start();

                //自动称主控件，有记料称的
                if (SystemClass.SystemSetting.RubberScaleExist)
                {
                    // Both MSRMachine and MSMachine are assigned to a CustomTemplate field, so the
                    // rest of the window uses only CustomTemplate members.
                    ms = new MSRMachine();
                }
                else
                {
                    ms = new MSMachine();
                }
                // The subscription is made before the control is added to the grid.
                ms.RefreshSchedule += new CustomTemplate.RefreshScheduleEventArgs(ms_RefreshSchedule);
                MasterScaleGrid.Children.Add(ms);

                //打包秤
                if (Mtd.PackingScaleExist)
                {
                    ps = new ucPackingScale();
                    // The packing scale shares the grid with ms but starts collapsed. Its schedule
                    // is refreshed each time ms raises UpdateWorkBatch.
                    MasterScaleGrid.Children.Add(ps);
                    ps.Visibility = Visibility.Collapsed;
                    ms.UpdateWorkBatch += new CustomTemplate.WorkBatchEventArgs(() =>
                    {
                        ps.UpdateMixerWorkOrderSchedule();
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception here skips the remaining setup steps, so ms or ps can stay null.
                // The user sees only the message text.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 刷新语言，目前本机台拥有的特殊语言特殊处理
        /// </summary>
        private void RefreshLanguage()
        {
            // Localized texts come from application resources by key. FindResource throws if a key
            // is missing.
            LMHead1.C0Text = Application.Current.FindResource("TankNo").ToString();   //罐号
            LMHead1.C1Text = Application.Current.FindResource("Stock").ToString();     //储量
            MixerPrecessHead.C0Text = Application.Current.FindResource("No").ToString();  //序号
            MixerPrecessHead.C1Text = Application.Current.FindResource("ProcessFlow").ToString();//工序
            WorkingMaterial1.BindTitle();
            //记料称表格
            dgRubberlist.Columns[0].Header = Application.Current.FindResource("MaterialCode").ToString();//原材料代码
            dgRubberlist.Columns[1].Header = Application.Current.FindResource("SettingValue2").ToString();//设定值
            dgRubberlist.Columns[2].Header = Application.Current.FindResource("ActualValue").ToString();//实际值

            //改变列宽度
            if (Application.Current.FindResource("ActualValue").ToString().Length > 4)//Actual Value
            {
                // The header style depends on the length of the localized "ActualValue" text. A
                // 12-character header such as "Actual Value" selects s4, and a 3-character one
                // selects s3.
                dgRubberlist.SetResourceReference(System.Windows.Controls.DataGrid.ColumnHeaderStyleProperty, "s4");
            }
            else
                dgRubberlist.SetResourceReference(System.Windows.Controls.DataGrid.ColumnHeaderStyleProperty, "s3");
        }
        #region ===刷新生产排程信息===
        /// <summary>
        /// Handler for ms.RefreshSchedule, which simply reloads the schedule.
        /// </summary>
        void ms_RefreshSchedule()
        {
            WorkOrderSechdule_Refresh();
        }

        /// <summary>
        /// 刷新生产排程
        /// </summary>
        void WorkOrderSechdule_Refresh()
        {
            try
            {
                B_MainForm bll = new B_MainForm();
                // The query runs on the calling thread, which may be a task thread or the UI
                // thread, depending on the caller.
                DataTable dt = bll.GetWorkOrderList();

                // At most 6 rows are shown: 9 rows give k = 6, and 4 rows give k = 4. WoSchedule
                // must hold at least k ucWoSchedule children, because the second loop indexes them
                // directly.
                int k = dt.Rows.Count > 6 ? 6 : dt.Rows.Count;
                WoSchedule.Dispatcher.Invoke(new Action(() =>
                {
                    ucWoSchedule uc;
                    // First every row is blanked, so rows past k show empty text when the list
                    // shrinks. TbColor is not reset here.
                    for (int i = 0; i < this.WoSchedule.Children.Count; i++)
                    {
                        uc = (ucWoSchedule)WoSchedule.Children[i];
                        //初始化为空
                        uc.C0Text = String.Empty;
                        uc.C1Text = String.Empty;
                        uc.C2Text = String.Empty;
                        uc.BindData();
                    }

                    for (int i = 0; i < k; i++)
                    {
                        uc = (ucWoSchedule)WoSchedule.Children[i];
                        uc.C0Text = (i + 1).ToString();
                        uc.C1Text = dt.Rows[i]["WorkOrderNo"].ToString();
                        uc.C2Text = dt.Rows[i]["BatchNum"].ToString();
                        // OrderState 3, 2 and 1 select Finished, Running and Waiting. Any other
                        // value keeps the row's previous color.
                        switch (dt.Rows[i]["OrderState"].ToString())
                        {
                            case "3"://已生产
                                uc.TbColor = WoScheduleColor.Finished;
                                break;
                            case "2"://正生产
                                uc.TbColor = WoScheduleColor.Running;
                                break;
                            case "1"://生产计划单下达
                                uc.TbColor = WoScheduleColor.Waiting;
                                break;
                        }
                        uc.BindData();
                    }

                }));

                //刷新打包秤的排程
                if (Mtd.PackingScaleExist && ps != null)
                    ps.UpdateMixerWorkOrderSchedule();
            }
            catch (Exception ex)
            {
                // Failures are only logged to the database error log; the schedule keeps whatever
                // it last displayed.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.数据库);
            }
        }
        #endregion

        #region ===菜单功能===
        private void xMenu_AfterMenuClick(string MenuCode, object obj)
        {
            // The meaning of obj depends on MenuCode. It is a WorkOrderModel for WoBatchChanged
            // and StartPacking, and its ToString is used as the work order number for
            // WorkingParameterChanged.
            switch (MenuCode)
            {
                case "WoBatchChanged":
                    AutoScale.Model.WorkOrderModel wm = (AutoScale.Model.WorkOrderModel)obj;
                    // TargetBatchNum is read through .Value, so it must have a value. The true
                    // flag is passed as the third argument.
                    ms.UpdateWorkOrderBatch(wm.WorkOrderNo, wm.TargetBatchNum.Value, true);
                    break;
                case "StartPacking":
                    ps.UpdatePackingWorkOrder(((AutoScale.Model.WorkOrderModel)obj).WorkOrderNo, false);
                    break;
                case "TankNoChanged":
                    //更新配方信息
                    String woNumber = String.Empty;
                    // The formula is reloaded only when a current work order number exists.
                    if (SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo != null)
                        woNumber = SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo;
                    if (!String.IsNullOrEmpty(woNumber) && ms != null)
                    {
                        ms.UpdateFormulaDetail(woNumber);
                    }
                    break;
                case "UserLogin":
                    // After a login, the button states are recomputed and the relay tank value is
                    // shown again.
                    FunBtn.SetButtonStatus();
                    MasterScale.ShowRelayTankValue();
                    break;
                case "WorkingParameterChanged":
                    if (this.ms != null)
                    {
                        ms.UpdateFormulaDetail(obj.ToString());
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 改变语言，特殊语言处理
        /// </summary>
        /// <param name="MenuCode"></param>
        /// <param name="obj"></param>
        private void xMenu_ChangeLang(string MenuCode, object obj)
        {
            RefreshLanguage();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading this window ends the whole application.
            Application.Current.Shutdown();
        }

        private void ucFuncButton_ClickReset()
        {
            try
            {
                // The reset runs only when the user answers Yes and ms exists; the schedule is
                // then reloaded.
                if (MessageBox.Show(Application.Current.FindResource("W005").ToString() + "?",
                    Application.Current.FindResource("W006").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    if (ms != null)
                    {
                        ms.SystemReset();
                        WorkOrderSechdule_Refresh();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.系统提示);
            }
        }


        private void FunBtn_AutoManualMode()
        {
            if (ms != null)
            {
                ms.AutoManual();
            }
        }

        private void FunBtn_ClickChaDan()
        {
            try
            {
                // When the MachineType setting is "1", the order jump does nothing and shows no
                // message.
                if (ConfigurationManager.AppSettings["MachineType"].ToString() == "1") { return; }

                B_MainForm bll = new B_MainForm();
                // The next order is fetched before any checks. Without a current order, W002 is
                // shown; without a next order, W001 is shown. Otherwise the user must confirm
                // W003.
                DataTable NextWo = bll.GetNextWorkOrder();

                String currentWoNumber = String.Empty;
                if (SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo != null)
                    currentWoNumber = SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo;

                String newWoNumber = String.Empty;
                int newSortID = 0;
                //赋值下一条生产排程的ID
                if (String.IsNullOrEmpty(currentWoNumber))
                {
                    MessageBox.Show(Application.Current.FindResource("W002").ToString());
                    return;
                }
                else if (NextWo.Rows.Count > 0)
                {
                    newWoNumber = NextWo.Rows[0]["WorkOrderNo"].ToString();
                    // SortID must parse as an int, or the exception is shown as a message.
                    newSortID = int.Parse(NextWo.Rows[0]["SortID"].ToString());
                }
                else
                {
                    MessageBox.Show(Application.Current.FindResource("W001").ToString());
                    return;
                }

                //再确认
                if (MessageBox.Show(Application.Current.FindResource("W003").ToString() + "?",
                    "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) { return; }

                //换单时，覆盖上一条生产排程的批次
                if (ms != null)
                {
                    //覆盖当前生产排程中批次是当前实际批次
                    ms.UpdateWorkOrderBatch(currentWoNumber, SystemClass.RealTimeValue.currentProductionNotify.CurrentBatch, false);
                    //更改下一条工单投料顺序
                    bll.UpdateSortIDForChaDan(currentWoNumber, newWoNumber, newSortID);
                    // The current order's batch count is first overwritten with its actual
                    // CurrentBatch (flag false), then the next order's sort position is changed.
                    // If ms is null, nothing is written and no message appears.
                    MessageBox.Show(Application.Current.FindResource("W004").ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void FunBtn_ClickKanDan()
        {
            try
            {
                // When the MachineType setting is "1", cutting the order does nothing.
                if (ConfigurationManager.AppSettings["MachineType"].ToString() == "1") { return; }

                String currentWoNumber = String.Empty;
                if (SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo != null)
                    currentWoNumber = SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo;
                if (String.IsNullOrEmpty(currentWoNumber))
                {
                    MessageBox.Show(Application.Current.FindResource("W002").ToString());
                    return;
                }

                // The current batch becomes the new target. For example, at batch 5 the order's
                // target is set to 5, both through ms (flag true) and in the database.
                int curBatch = SystemClass.RealTimeValue.currentProductionNotify.CurrentBatch; ;

                B_MainForm bll = new B_MainForm();
                //根据生产排程表生产排程改变的批次
                //更改当前生产批次为index值
                if (ms != null)
                {
                    ms.UpdateWorkOrderBatch(currentWoNumber, curBatch, true);
                    bll.UpdateTargetBatchNum(currentWoNumber, curBatch.ToString());
                    MessageBox.Show(Application.Current.FindResource("W004").ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                // F8 opens a modal manual-barcode dialog whose completion event is routed to ms.
                // When ms is null, nothing opens.
                case System.Windows.Input.Key.F8:
                    if (this.ms != null)
                    {
                        ManualBarcode mbc = new ManualBarcode();
                        mbc.manualBarcodeComplete += new ManualBarcode.ManualBarcodeComplete(ms.ManualBarcode_DataReceived);
                        mbc.ShowDialog();
                    }
                    break;
                default:
                    break;
            }
        }

    }

}
