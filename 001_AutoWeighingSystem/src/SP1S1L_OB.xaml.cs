/*
 * Runs the main window for one weighing line. It binds its panels to shared real-time objects,
 * hosts an SS_OB_Machine control in MasterScaleGrid and fills a work-order schedule panel of up to
 * five rows. The schedule is redrawn in several cases: once at load, every ten seconds, when
 * B_MainForm.RefreshWorkOrder or the machine control's RefreshSchedule is raised, and right after
 * a work order is closed. Background loops also update the clock every second and check the
 * database every ten seconds. The function buttons and menu events read the current work order
 * from currentProductionNotify and pass batch changes, resets and mode switches to the hosted
 * machine control.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Threading.Tasks;
using System.Data;
using AutoWeighingSystem.Business.CustomMachine;
using Common;
using AutoWeighingSystem.Forms.Classes;
using AutoScale.BLL.AWS;

namespace AutoWeighingSystem
{
    public partial class SP1S1L_OB : Window
    {
        /// <summary>
        /// Machine control created in Window_Loaded. It stays null until that point, and also if
        /// loading throws before the creation step, so most handlers test it before use.
        /// </summary>
        private CustomTemplate ms;
        public SP1S1L_OB()
        {
            InitializeComponent();
            // Each panel's DataContext points at a shared object on RealTimeValue, so the bindings
            // follow whatever other code writes into those objects.
            HighMixer.DataContext = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.currentProductionNotify;
            ucCurrentWorkOrderBatch.DataContext = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.currentProductionNotify;
            AlarmMsg.DataContext = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.MachineAlarm;
            FunBtn.DataContext = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.autoNotify;
            LackMaterialList1.DataContext = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.materialStockNotify;
            dgMaterialWeightList.DataContext = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.listMaterialWeightNotifys;
            ucScaleValue.DataContext = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.HostRealTimeValue;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.WO5.TbStyle = UserControls.uc.UserControlStyles.DownSide;
                this.LM13.TbStyle = UserControls.uc.UserControlStyles.DownSide;
                // Shows the machine ID with a leading '#'; an ID of "3" shows as "#3".
                LineNo.Text = "#" + Mtd.MachineID;
                RefreshLanguage();
                xMenu.MenuLoad();
                FunBtn.SetButtonStatus();//设置按钮权限启用状态
                // Clock loop for the window's lifetime. Each tick goes through Dispatcher.Invoke
                // because the text blocks may only be changed on their owning UI thread, and
                // Sleep(1000) makes it one update per second.
                Task task = new Task(() => { while (true) {
                    this.GridTime.Dispatcher.Invoke(
                        new System.Action(() => {
                            DateTime myDt = DateTime.Now;
                            EquipDate.Text = myDt.ToString("yyyy/MM/dd");
                            EquipTime.Text = myDt.ToString("HH:mm:ss");
                        }));
                    System.Threading.Thread.Sleep(1000);
                } });
                task.Start();

                // Any code that raises the static RefreshWorkOrder event redraws this schedule.
                // The handler runs on the raising thread, which works because
                // WorkOrderSechdule_Refresh marshals its UI work to the dispatcher itself.
                B_MainForm.RefreshWorkOrder += delegate()
                {
                    WorkOrderSechdule_Refresh();
                };

                // First schedule load runs off the UI thread, so the database query does not hold
                // up the window while it loads.
                Task t = new Task(() => { WorkOrderSechdule_Refresh(); });
                t.Start();

                
                // Database health loop: every ten seconds it calls TestDBConn and copies the
                // inverse of DatabaseConnectionOK into MachineAlarm.DataBaseError, which the
                // AlarmMsg panel is bound to.
                Task t1 = new Task(() => {
                    while (true) {
                        Mtd.TestDBConn();
                        AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.MachineAlarm.DataBaseError = !Mtd.DatabaseConnectionOK; 
                        System.Threading.Thread.Sleep(10000);
                    }
                });
                t1.Start();

                ms = new SS_OB_Machine();
                // The machine control raises RefreshSchedule to ask this window to redraw the
                // work-order list.
                ms.RefreshSchedule += new CustomTemplate.RefreshScheduleEventArgs(ms_RefreshSchedule);
                MasterScaleGrid.Children.Add(ms);

                // Sleeps before the first pass because the one-off task above already did the
                // initial load; after that it refreshes every ten seconds.
                Task t2 = new Task(() => 
                {
                    while (true)
                    {
                        System.Threading.Thread.Sleep(10000);
                        WorkOrderSechdule_Refresh();
                    }
                });
                t2.Start();
                // Columns 4 and 5 hold the setting and actual values (see RefreshLanguage). They
                // are shown or hidden together with the live scale readout, based on
                // ShowScaleRealtimeValue.
                if (Mtd.ShowScaleRealtimeValue)
                {
                    dgMaterialWeightList.Columns[4].Visibility = System.Windows.Visibility.Visible;
                    dgMaterialWeightList.Columns[5].Visibility = System.Windows.Visibility.Visible;
                    ucScaleValue.tbScaleValue.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    dgMaterialWeightList.Columns[4].Visibility = System.Windows.Visibility.Collapsed;
                    dgMaterialWeightList.Columns[5].Visibility = System.Windows.Visibility.Collapsed;
                    ucScaleValue.tbScaleValue.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // A failure stops the remaining setup steps and shows the message. Tasks already
                // started keep running.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reads localized text from application resources, so calling it again after a language
        /// switch relabels everything. The column indexes must match the grid's column order;
        /// Window_Loaded relies on the same indexes 4 and 5.
        /// </summary>
        private void RefreshLanguage()
        {
            LMHead1.C0Text = Application.Current.FindResource("TankNo").ToString();
            LMHead1.C1Text = Application.Current.FindResource("Stock").ToString();

            dgMaterialWeightList.Columns[0].Header = Application.Current.FindResource("MaterialCode").ToString();
            dgMaterialWeightList.Columns[1].Header = Application.Current.FindResource("MaterialName").ToString();
            dgMaterialWeightList.Columns[2].Header = Application.Current.FindResource("ChannelNo").ToString();
            dgMaterialWeightList.Columns[3].Header = Application.Current.FindResource("TankNo").ToString();
            dgMaterialWeightList.Columns[4].Header = Application.Current.FindResource("SettingValue2").ToString();
            dgMaterialWeightList.Columns[5].Header = Application.Current.FindResource("ActualValue").ToString();
            dgMaterialWeightList.Columns[6].Header = Application.Current.FindResource("DeviationValue").ToString();
        }

        void ms_RefreshSchedule()
        {
            WorkOrderSechdule_Refresh();
        }

        /// <summary>
        /// Queries the work-order list on the calling thread, then on the UI thread blanks every
        /// ucWoSchedule child and fills the first k. WoSchedule must hold at least five children,
        /// all of type ucWoSchedule, because rows index Children directly. Errors are logged rather
        /// than shown, because background loops call this method too.
        /// </summary>
        private void WorkOrderSechdule_Refresh()
        {
            try
            {
                B_MainForm bMainForm = new B_MainForm();
                DataTable dt = bMainForm.GetWorkOrderList();
                // k is capped at 5: eight orders give 5, three give 3, and none give 0, which
                // leaves every slot blank.
                int k = dt.Rows.Count > 5 ? 5 : dt.Rows.Count;
                WoSchedule.Dispatcher.Invoke((System.Action)(() =>
                {
                    // Blanking every slot first keeps stale text out when the list shrinks. For
                    // example, going from four orders to two clears slots 3 and 4.
                    for (int i = 0; i < WoSchedule.Children.Count; i++)
                    {
                        UserControls.ucWoSchedule a = (UserControls.ucWoSchedule)WoSchedule.Children[i];
                        a.C0Text = string.Empty;
                        a.C1Text = string.Empty;
                        a.C2Text = string.Empty;
                        a.C3Text = string.Empty;
                        a.BindData();
                    }

                    int max = 0;
                    for (int i = 0; i < k; i++)
                    {
                        UserControls.ucWoSchedule a = (UserControls.ucWoSchedule)WoSchedule.Children[i];
                        a.C0Text = (i + 1).ToString();
                        a.C1Text = dt.Rows[i]["WorkOrderNo"].ToString();
                        a.C2Text = dt.Rows[i]["BatchNum"].ToString();
                        a.C3Text = dt.Rows[i]["FormulaCode"].ToString();

                        // Pads the shorter of the work-order number and formula code to the longer
                        // one's length. "WO12345" (7) and "F1" (2) make "F1" followed by five
                        // spaces, so both texts are equally long.
                        max = a.C1Text.Length > a.C3Text.Length ? a.C1Text.Length : a.C3Text.Length;
                        a.C1Text = a.C1Text.PadRight(max, ' ');
                        a.C3Text = a.C3Text.PadRight(max, ' ');

                        // OrderState "1", "2" and "3" choose Waiting, Running and Finished. Any
                        // other value leaves TbColor as it was, because the blanking pass above
                        // does not reset colours.
                        switch (dt.Rows[i]["OrderState"].ToString())
                        {
                            case "1":
                                a.TbColor = UserControls.uc.WoScheduleColor.Waiting;
                                break;
                            case "2":
                                a.TbColor = UserControls.uc.WoScheduleColor.Running;
                                break;
                            case "3":
                                a.TbColor = UserControls.uc.WoScheduleColor.Finished;
                                break;
                            default:
                                break;
                        }
                        a.BindData();
                    }
                }));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Ex);
            }
        }

        /// <summary>一级菜单事件</summary>
        private void xMenu_AfterMenuClick(string MenuCode, object obj)
        {
            // For WoBatchChanged, obj must be a WorkOrderModel whose TargetBatchNum has a value,
            // because .Value is read directly.
            switch (MenuCode)
            {
                case "WoBatchChanged":
                    AutoScale.Model.WorkOrderModel wo = (AutoScale.Model.WorkOrderModel)obj;
                    ms.UpdateWorkOrderBatch(wo.WorkOrderNo, wo.TargetBatchNum.Value,true);
                    break;
                case "TankNoChanged":
                    string workOrder = string.Empty;
                    // A null WorkOrderNo becomes empty, so no formula update is requested when no
                    // order is running.
                    if (AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo != null)
                        workOrder = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo;
                    if (!string.IsNullOrEmpty(workOrder) && ms != null)
                    {
                        ms.UpdateFormulaDetail(workOrder);
                    }
                    break;
                case "UserLogin":
                    FunBtn.SetButtonStatus();//设置按钮权限启用状态
                    break;
                case "WorkingParameterChanged":
                    if (ms != null)
                    {
                        // obj is converted to the string argument that UpdateFormulaDetail
                        // receives, the same role the current work order plays in the
                        // TankNoChanged case.
                        ms.UpdateFormulaDetail(obj.ToString());
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>一级菜单在有页面主动切换语言后执行</summary>
        private void xMenu_ChangeLang(string MenuCode, object obj)
        {
            RefreshLanguage();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            //关闭应用
            Application.Current.Shutdown();
        }
        #region Function

        /// <summary>
        /// Asks for confirmation and then calls SystemReset on the machine control. Answering No
        /// returns with nothing changed, and errors are logged.
        /// </summary>
        private void ucFuncButton_ClickReset()
        {
            try
            {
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
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PL_Exception);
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
        /// Does nothing when the MachineType setting is "1". It needs a current work order and at
        /// least one row from GetNextWorkOrder, and it uses that first row's WorkOrderNo and
        /// SortID. After confirmation it updates the current order at its current batch with the
        /// flag false, then passes both order numbers and the SortID to UpdateSortIDForChaDan. If
        /// ms is null, nothing is written and no message appears.
        /// </summary>
        private void FunBtn_ClickChaDan()
        {
            try
            {
                if (ConfigurationManager.AppSettings["MachineType"].ToString() == "1") return;
                AutoScale.BLL.AWS.B_MainForm bm = new AutoScale.BLL.AWS.B_MainForm();
                DataTable dt = bm.GetNextWorkOrder();
                string curworkOrderNo = string.Empty;
                string workOrderNo = string.Empty;
                int sortId = 0;
                if (AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo != null)
                    curworkOrderNo = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo;
                if (string.IsNullOrEmpty(curworkOrderNo))
                {
                    MessageBox.Show(Application.Current.FindResource("W002").ToString());
                    return;
                }
                if (!(dt.Rows.Count > 0))
                {
                    MessageBox.Show(Application.Current.FindResource("W001").ToString());
                    return;
                }
                //目标调整批次
                workOrderNo = dt.Rows[0]["WorkOrderNo"].ToString();
                //要执行的目标工单ID
                sortId = int.Parse(dt.Rows[0]["SortID"].ToString());
                if (MessageBox.Show(Application.Current.FindResource("W003").ToString() + "?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;
                if (ms != null)
                {
                    ms.UpdateWorkOrderBatch(curworkOrderNo, AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.currentProductionNotify.CurrentBatch,false);
                    bm.UpdateSortIDForChaDan(curworkOrderNo, workOrderNo, sortId);
                    MessageBox.Show(Application.Current.FindResource("W004").ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Stops the current order at the batch now running: it updates the machine control with
        /// the flag true and stores currentBatch as the target batch in the database. For example,
        /// at batch 3 of 10, the target becomes 3. Skipped when MachineType is "1".
        /// </summary>
        private void FunBtn_ClickKanDan()
        {
            try
            {
                //---combine the 关单 and 看单
                if (ConfigurationManager.AppSettings["MachineType"].ToString() == "1") return;
                string currWO = string.Empty;
                if (AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo != null)
                    currWO = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo;
                if (string.IsNullOrEmpty(currWO))
                {
                    MessageBox.Show(Application.Current.FindResource("W002").ToString());
                    return;
                }

                int currentBatch = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.currentProductionNotify.CurrentBatch;
                B_MainForm bm = new B_MainForm();
                if (ms != null)
                {
                    ms.UpdateWorkOrderBatch(currWO, currentBatch,true);
                    bm.UpdateTargetBatchNum(currWO, currentBatch.ToString());
                    MessageBox.Show(Application.Current.FindResource("W004").ToString());
                }
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void FunBtn_ClickMSWOEnd()
        {
            try
            {
                // After confirmation, closes the current order through EndWorkOrderMS. It then
                // redraws the schedule at once instead of waiting up to ten seconds for the loop,
                // and resets the machine control.
                if (MessageBox.Show("确认结案?", Application.Current.FindResource("W006").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    string workOrder = string.Empty;
                    if (AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo != null)
                        workOrder = AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo;
                    if (string.IsNullOrEmpty(workOrder))
                    {
                        MessageBox.Show(Application.Current.FindResource("W002").ToString());
                        return;
                    }

                    B_WorkOrder bll = new B_WorkOrder();
                    bll.EndWorkOrderMS(workOrder);

                    WorkOrderSechdule_Refresh();
                    if (ms !=null)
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
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
        private void setHostMaterialNotifyData()
        {
        }
        //手动进入手动设定画面
        private void gWeighingArea_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The manual dialog opens only when CommType is "0" and the running state is MANUAL.
            // ShowDialog blocks this window until the dialog closes.
            if (Mtd.CommType == "0")
            {
                if (AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.runningState != Business.PropertyUI.RunningState.MANUAL) return;
                ManualWindow2 subWin = new ManualWindow2();
                subWin.ShowDialog();
            }
        }
    }
}
