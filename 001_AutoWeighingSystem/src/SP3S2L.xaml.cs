/*
 * A WPF window for a weighing line that binds its display controls to the shared RealTimeValue
 * objects and routes operator menu and button actions to a custom machine object and to B_MainForm
 * database calls. Window_Loaded starts two endless background loops (a clock and a database
 * check), subscribes to work-order refresh events and finally creates an SP_MLML_Machine as `ms`
 * inside MasterScaleGrid. The schedule panel is rebuilt by WorkOrderSechdule_Refresh, which may be
 * called from a task or an event and so does its UI work through the Dispatcher. Most handlers
 * test `ms` for null, since it is only assigned at the end of Window_Loaded.
 */
using AutoScale.BLL.AWS;
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Configuration;
using Common;
using AutoWeighingSystem.UserControls;
using System.ComponentModel;
using AutoWeighingSystem.Business.CustomMachine;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.UserControls.uc;
using uc = AutoWeighingSystem.UserControls.uc;
using AutoScale.Model;

namespace AutoWeighingSystem
{
    /// <summary>
    /// SP3S2L.xaml 的交互逻辑
    /// </summary>
    public partial class SP3S2L : Window
    {
        /// <summary>
        /// Machine object created at the end of Window_Loaded; if an earlier step there throws, the
        /// catch leaves it null and the handlers that test it do nothing.
        /// </summary>
        CustomTemplate ms;

        public SP3S2L()
        {
            InitializeComponent();

            // Main, assistant and liquid scale controls each pair a scale display with a
            // working-material list bound to the same source, so both show the same scale's live
            // values.
            MasterScale.DataContext = RealTimeValue.HostRealTimeValue;
            WorkingMaterial1.DataContext = RealTimeValue.HostRealTimeValue;
            HighMixer.DataContext = RealTimeValue.currentProductionNotify;
            AssistantScale.DataContext = RealTimeValue.DeputyRealTimeValue;
            WorkingMaterial2.DataContext = RealTimeValue.DeputyRealTimeValue;
            LiquidScale.DataContext = RealTimeValue.LiquidRealTimeValue;
            WorkingMaterial3.DataContext = RealTimeValue.LiquidRealTimeValue;
            ucCurrentWorkOrderBatch.DataContext = RealTimeValue.currentProductionNotify;
            AlarmMsg.DataContext = RealTimeValue.MachineAlarm;
            FunBtn.DataContext = RealTimeValue.autoNotify;
            LackMaterialList1.DataContext = RealTimeValue.materialStockNotify;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both controls get the DownSide style before any data is shown.
                WO5.TbStyle = uc.UserControlStyles.DownSide;
                LM13.TbStyle = uc.UserControlStyles.DownSide;

                LineNo.Text = "#" + Mtd.MachineID;

                RefreshLanguage();

                xMenu.MenuLoad();
                FunBtn.SetButtonStatus();//设置按钮状态（设置，连接PLC，断开PLC）

                #region 时间轴
                // Clock loop: never exits, updating date and time once a second until the
                // application shuts down.
                Task t = new Task(() =>
                {
                    while (true)
                    {
                        // Invoke is synchronous and runs on the UI thread, which owns the text
                        // controls; the loop waits for each update before sleeping.
                        GridTime.Dispatcher.Invoke(new Action(() =>
                        {
                            DateTime now = DateTime.Now;
                            EquipDate.Text = now.ToString("yyyy/MM/dd");
                            EquipTime.Text = now.ToString("HH:mm:ss");
                        }));
                        Thread.Sleep(1000);
                    }
                });
                t.Start();
                #endregion

                #region 工单排程
                // Every RefreshWorkOrder raised through B_MainForm rebuilds the schedule panel.
                AutoScale.BLL.AWS.B_MainForm.ParamEventArgs ev = new B_MainForm.ParamEventArgs(() =>
                {
                    WorkOrderSechdule_Refresh();//工单排程
                });
                B_MainForm.RefreshWorkOrder += ev;

                // The first fill runs on a task so the database query does not hold up loading;
                // the refresh method marshals its own UI updates.
                Task wos = new Task(() =>
                {
                    WorkOrderSechdule_Refresh();//工单排程
                });
                wos.Start();
                #endregion

                #region 数据库访问判断
                Task tDBConn = new Task(() =>
                {
                    while (true)
                    {
                        // Every 1.1 seconds the connection is tested and the DataBaseError alarm
                        // is set to the opposite of DatabaseConnectionOK.
                        Mtd.TestDBConn();
                        RealTimeValue.MachineAlarm.DataBaseError = !Mtd.DatabaseConnectionOK;
                        Thread.Sleep(1100);
                    }
                });
                tDBConn.Start();
                #endregion

                #region 初始化自定义机型(创建自定义机型对象)
                // Created last, so `ms` stays null if any earlier step fails; its RefreshSchedule
                // event also rebuilds the schedule panel.
                ms = new SP_MLML_Machine();
                ms.RefreshSchedule += new CustomTemplate.RefreshScheduleEventArgs(ms_RefreshSchedule);
                MasterScaleGrid.Children.Add(ms);
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining setup steps and is only shown to the operator.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reads the "TankNo" and "Stock" captions from application resources; called on load and
        /// on every language change.
        /// </summary>
        private void RefreshLanguage()
        {
            LMHead1.C0Text = Application.Current.FindResource("TankNo").ToString();
            LMHead1.C1Text = Application.Current.FindResource("Stock").ToString();
            WorkingMaterial1.BindTitle();
            WorkingMaterial2.BindTitle();
        }

        private void ms_RefreshSchedule()
        {
            WorkOrderSechdule_Refresh();//工单排程
        }

        /// <summary>
        /// Queries the work-order list and shows at most its first five rows in the WoSchedule
        /// panel, after blanking every slot.
        /// </summary>
        private void WorkOrderSechdule_Refresh()
        {
            try
            {
                B_MainForm bmf = new B_MainForm();

                // The query runs on the calling thread; only the panel update is dispatched to the
                // UI thread.
                DataTable dt = bmf.GetWorkOrderList();

                // Caps the rows shown at five: 8 rows give k = 5, 3 rows give k = 3 and the last
                // slots stay blank.
                int k = dt.Rows.Count > 5 ? 5 : dt.Rows.Count;

                WoSchedule.Dispatcher.Invoke(new Action(() =>
                    {
                        //清空工单排程
                        for (int i = 0; i < WoSchedule.Children.Count; i++)
                        {
                            // Every child of WoSchedule must be a ucWoSchedule, and the panel
                            // needs at least k children; otherwise the exception is caught and
                            // logged below.
                            ucWoSchedule wo = (ucWoSchedule)WoSchedule.Children[i];
                            wo.C0Text = string.Empty;
                            wo.C1Text = string.Empty;
                            wo.C2Text = string.Empty;
                            wo.BindData();
                        }
                        //重新赋值
                        for (int i = 0; i < k; i++)
                        {
                            ucWoSchedule wo = (ucWoSchedule)WoSchedule.Children[i];
                            // Position shown is 1-based.
                            wo.C0Text = (i + 1).ToString();
                            wo.C1Text = dt.Rows[i]["WorkOrderNo"].ToString();
                            wo.C2Text = dt.Rows[i]["BatchNum"].ToString();
                            string status = dt.Rows[i]["OrderState"].ToString();
                            // OrderState "3", "2" and "1" pick Finished, Running and Waiting; any
                            // other value leaves the slot's colour from an earlier refresh, since
                            // the clearing loop resets only text.
                            switch (status)
                            {
                                case "3":
                                    wo.TbColor = uc.WoScheduleColor.Finished;
                                    break;
                                case "2":
                                    wo.TbColor = uc.WoScheduleColor.Running;
                                    break;
                                case "1":
                                    wo.TbColor = uc.WoScheduleColor.Waiting;
                                    break;
                            }
                            wo.BindData();
                        }
                    }));
            }
            catch (Exception ex)
            {
                // Failures are logged, not shown, because this also runs in background tasks.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.LineSchedule);
            }
        }

        private void xMenu_AfterMenuClick(string MenuCode, object obj)
        {
            switch (MenuCode)
            {
                case "WoBatchChanged":
                    WorkOrderModel wo = (WorkOrderModel)obj;
                    // Passes the selected order's target batch with the flag true.
                    ms.UpdateWorkOrderBatch(wo.WorkOrderNo, wo.TargetBatchNum.Value, true);
                    break;
                case "TankNoChanged":
                    string wono = string.Empty;
                    // With no current work order, wono stays empty and the formula update is
                    // skipped.
                    if (RealTimeValue.currentProductionNotify.WorkOrderNo != null) wono = RealTimeValue.currentProductionNotify.WorkOrderNo;
                    if (!string.IsNullOrEmpty(wono) && ms != null)
                    {
                        ms.UpdateFormulaDetail(wono);
                    }
                    break;
                case "WorkingParameterChanged":
                    if (ms != null)
                    {
                        // The object's string form is used as the work order number.
                        ms.UpdateFormulaDetail(obj.ToString());
                    }
                    break;
                case "UserLogin":
                    FunBtn.SetButtonStatus();//设置按钮状态（设置，连接PLC，断开PLC）
                    break;
                default:
                    break;
            }
        }

        private void xMenu_ChangeLang(string MenuCode, object obj)
        {
            RefreshLanguage();
        }

        #region 窗体事件处理
        private void Window_Closing(object sender, CancelEventArgs e)
        {

        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Closing this window ends the whole application, which also stops the background
            // loops.
            App.Current.Shutdown();
        }

        #endregion

        #region 功能按键事件处理
        private void ucFuncButton_ClickReset()
        {
            try
            {
                // The reset runs only after the operator answers Yes to the W005/W006 prompt.
                if (MessageBox.Show(Application.Current.FindResource("W005").ToString() + "?", Application.Current.FindResource("W006").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    if (ms != null)
                    {
                        ms.SystemReset();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.UI);
            }
        }

        private void FunBtn_AutoManualMode()
        {
            if (ms != null)
            {
                ms.AutoManual();
            }
        }

        /// <summary>
        /// Moves production from the current order to the next one, after confirmation, unless the
        /// machine type setting is "1".
        /// </summary>
        private void FunBtn_ClickChaDan()
        {
            try
            {
                // If the MachineType setting is absent, ToString throws and the catch shows the
                // message.
                if (ConfigurationManager.AppSettings["MachineType"].ToString() == "1")
                    return;

                B_MainForm bmf1 = new B_MainForm();
                DataTable dtWorkOrder = bmf1.GetNextWorkOrder();

                string workOrder = string.Empty;
                string nextWO = string.Empty;
                int SortID = 0;
                if (RealTimeValue.currentProductionNotify.WorkOrderNo != null) workOrder = RealTimeValue.currentProductionNotify.WorkOrderNo;
                if (string.IsNullOrEmpty(workOrder))
                {
                    MessageBox.Show(Application.Current.FindResource("W002").ToString());
                    return;
                }
                // Needs both a current order (W002) and a next order (W001) before asking to
                // confirm.
                if (dtWorkOrder.Rows.Count <= 0)
                {
                    MessageBox.Show(Application.Current.FindResource("W001").ToString());
                    return;
                }
                nextWO = dtWorkOrder.Rows[0]["WorkOrderNo"].ToString();
                // int.Parse throws if SortID is not an integer; the catch below shows the error.
                SortID = int.Parse(dtWorkOrder.Rows[0]["SortID"].ToString());

                if (MessageBox.Show(Application.Current.FindResource("W003").ToString() + "?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                if (ms != null)
                {
                    // Current order is updated at its current batch count with the flag false,
                    // before the sort IDs change; both steps run only if `ms` exists.
                    ms.UpdateWorkOrderBatch(workOrder,
                        RealTimeValue.currentProductionNotify.CurrentBatch,
                        false);
                    bmf1.UpdateSortIDForChaDan(workOrder, nextWO, SortID);
                    MessageBox.Show(Application.Current.FindResource("W004").ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sets the current order's target batch to the batch now running, in the machine and in
        /// the database; for example, at batch 7 the target becomes 7.
        /// </summary>
        private void FunBtn_ClickKanDan()
        {
            try
            {
                if (ConfigurationManager.AppSettings["MachineType"].ToString() == "1")
                    return;

                string workOrderNO = string.Empty;

                if (RealTimeValue.currentProductionNotify.WorkOrderNo != null) workOrderNO = RealTimeValue.currentProductionNotify.WorkOrderNo;
                if (string.IsNullOrEmpty(workOrderNO))
                {
                    MessageBox.Show(Application.Current.FindResource("W002").ToString());
                    return;
                }

                int targetBatchNum = RealTimeValue.currentProductionNotify.CurrentBatch;

                B_MainForm bmf = new B_MainForm();
                if (ms != null)
                {
                    ms.UpdateWorkOrderBatch(workOrderNO, targetBatchNum, true);
                    // The database gets the same target as a string.
                    bmf.UpdateTargetBatchNum(workOrderNO, targetBatchNum.ToString());
                    MessageBox.Show(Application.Current.FindResource("W004").ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
