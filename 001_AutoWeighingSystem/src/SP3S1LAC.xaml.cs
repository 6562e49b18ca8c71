/*
 * Drives the main monitoring window of a weighing and mixing line. The constructor points each
 * display control at a shared RealTimeValue notify object, so later updates reach the screen
 * through data binding. Window_Loaded then sets up the layout and starts two endless background
 * loops: a clock and a database connection check. It also loads the work order schedule and
 * creates the process-control control `ms`, plus the packing scale control `ps` when one exists.
 * Menu, button and key handlers forward operator commands to `ms`. `ms` is created only during
 * loading, so most handlers test it for null first.
 */
using AutoScale.BLL.AWS;
using AutoScale.Model;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.SystemClass;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using AutoWeighingSystem.UserControls;
using Common;


namespace AutoWeighingSystem
{
    /// <summary>
    /// SP3S1LAC.xaml 的交互逻辑
    /// </summary>
    public partial class SP3S1LAC : Window
    {
        /// <summary>
        /// Created in Window_Loaded only when Mtd.PackingScaleExist is true; otherwise it stays
        /// null.
        /// </summary>
        UserControls.ucPackingScale ps;
        /// <summary>
        /// Concrete type is picked in Window_Loaded from SystemSetting.liquidSection; null before
        /// that or if loading fails first.
        /// </summary>
        Business.CustomMachine.CustomTemplate ms;
        /// <summary>
        /// All bindings here refer to the static RealTimeValue objects, so every control shows the
        /// same shared state that other code writes to.
        /// </summary>
        public SP3S1LAC()
        {
            InitializeComponent();

            // The host scale panel and its working material view share one source; the deputy and
            // liquid pairs below follow the same pattern.
            MasterScale.DataContext = RealTimeValue.HostRealTimeValue;
            WorkingMaterial1.DataContext = RealTimeValue.HostRealTimeValue;

            AssistantScale.DataContext = RealTimeValue.DeputyRealTimeValue;
            WorkingMaterial2.DataContext = RealTimeValue.DeputyRealTimeValue;

            LiquidScale.DataContext = RealTimeValue.LiquidRealTimeValue;
            WorkingMaterial3.DataContext = RealTimeValue.LiquidRealTimeValue;

            ucCurrentWorkOrderBatch.DataContext = RealTimeValue.currentProductionNotify;

            AlarmMsg.DataContext = RealTimeValue.MachineAlarm;
            
            FunBtn.DataContext = RealTimeValue.autoNotify;
            RubberScale.DataContext = RealTimeValue.currentRubberNotify;
            GumToMixer.DataContext = RealTimeValue.currentRubberNotify;
            MixerProcess1.DataContext = RealTimeValue.processNotify.workOrderProcessNotify1;
            MixerProcess2.DataContext = RealTimeValue.processNotify.workOrderProcessNotify2;
            MixerProcess3.DataContext = RealTimeValue.processNotify.workOrderProcessNotify3;
            dgRubberlist.DataContext = RealTimeValue.listRubberMaterialNotifys;

            RubberScale.DataContext = RealTimeValue.currentRubberNotify;
            GumToMixer.DataContext = RealTimeValue.currentRubberNotify;
            rubberGridCurrent.DataContext = RealTimeValue.currentRubberNotify;

            // Bindings are set in code because this monitor mixes two sources: set points from
            // processNotify.CurrentProcess and actual values from mixerRealTimeParameterNotify.
            // Source holds the object referenced at this moment, so replacing CurrentProcess with
            // a new instance later would leave these bindings on the old one.
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xSetTemp,
                new System.Windows.Data.Binding("Temperature") { Source = RealTimeValue.processNotify.CurrentProcess });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xSetPressure,
               new System.Windows.Data.Binding("Pressure") { Source = RealTimeValue.processNotify.CurrentProcess });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xSetSpeed,
              new System.Windows.Data.Binding("Speed") { Source = RealTimeValue.processNotify.CurrentProcess });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xSetTime,
              new System.Windows.Data.Binding("MixingTime") { Source = RealTimeValue.processNotify.CurrentProcess });
            // The actual-value bindings start here and are read from the live mixer parameter
            // object rather than the recipe step.
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xActTemp,
              new System.Windows.Data.Binding("Temperature") { Source = RealTimeValue.mixerRealTimeParameterNotify });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xActPressure,
              new System.Windows.Data.Binding("Pressure") { Source = RealTimeValue.mixerRealTimeParameterNotify });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xActSpeed,
              new System.Windows.Data.Binding("Speed") { Source = RealTimeValue.mixerRealTimeParameterNotify });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xActTime,
              new System.Windows.Data.Binding("Time") { Source = RealTimeValue.mixerRealTimeParameterNotify });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xActCurrent,
              new System.Windows.Data.Binding("Current") { Source = RealTimeValue.mixerRealTimeParameterNotify });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xActPower,
              new System.Windows.Data.Binding("Power") { Source = RealTimeValue.mixerRealTimeParameterNotify });

            // Door and ram position flags, and below them the control mode, all come from
            // mixerStateNotify.
            BindingOperations.SetBinding(BanburyState, UserControls.ucBanburyState.xPaiLiao,
                  new System.Windows.Data.Binding("OpenDischargeDoorEnough") { Source = RealTimeValue.mixerStateNotify });
            BindingOperations.SetBinding(BanburyState, UserControls.ucBanburyState.xRuJiaoMen,
                  new System.Windows.Data.Binding("FeedingDoorOpenEnough") { Source = RealTimeValue.mixerStateNotify });
            BindingOperations.SetBinding(BanburyState, UserControls.ucBanburyState.xShangDingShuan,
                  new System.Windows.Data.Binding("TopRamUpEnough") { Source = RealTimeValue.mixerStateNotify });
            BindingOperations.SetBinding(BanburyControlState, UserControls.ucBanburyControlState.xControlState,
                  new System.Windows.Data.Binding("MixerControlMode") { Source = RealTimeValue.mixerStateNotify });

            ucBanburyWorkOrderBatch.DataContext = RealTimeValue.processNotify;
            SystemScaleFeedState.DataContext = RealTimeValue.systemParametersNotify;
        }

        /// <summary>
        /// Runs once the window is shown. It handles layout first, then background work, then
        /// creation of `ms` and `ps`. An exception at any step skips every step after it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try {
                // Fixed visual styling: the sixth schedule slot and the third process row use the
                // DownSide style, and the first process row is coloured as running.
                WO6.TbStyle = UserControls.uc.UserControlStyles.DownSide;

                MixerProcess1.TbColor = UserControls.uc.WoScheduleColor.Running;
                MixerProcess3.TbStyle = UserControls.uc.UserControlStyles.DownSide;

                // Shows the machine number with a hash prefix, for example MachineID 3 gives "#3".
                LineNo.Text = "#" + Mtd.MachineID;

                // Sets localized captions before the menu and buttons load.
                RefreshLanguage();
               
                // Without a rubber scale, the first column of ScaleArea gets a star width of 0, so
                // the remaining columns share all the space and the rubber panels are collapsed.
                if (!Mtd.RubberScaleExist)
                {
                    ScaleArea.ColumnDefinitions[0].Width = new System.Windows.GridLength(0.0, System.Windows.GridUnitType.Star);
                    this.RubberScaleGrid.Visibility = System.Windows.Visibility.Collapsed;
                    this.RubberScale.Visibility = System.Windows.Visibility.Collapsed;
                }

                xMenu.MenuLoad();
                FunBtn.SetButtonStatus();

                // Endless clock loop on a pool thread. Dispatcher.Invoke is needed because the
                // text blocks belong to the UI thread. The one-second sleep means the display
                // refreshes about once per second, in year/month/day and 24-hour formats.
                Task update_time_task = new Task(()=>
                {
                    while (true)
                    {
                        GridTime.Dispatcher.Invoke(new Action(() =>
                        {
                            DateTime dt = System.DateTime.Now;
                            EquipDate.Text = dt.ToString("yyyy/MM/dd");
                            EquipTime.Text = dt.ToString("HH:mm:ss");
                        }));
                        System.Threading.Thread.Sleep(1000);
                    }
                });
                update_time_task.Start();

                // Subscribing to the static RefreshWorkOrder event lets other code repaint this
                // window's schedule.
                B_MainForm.ParamEventArgs event1 = () => { WorkOrderSechdule_Refresh();
                };
                B_MainForm.RefreshWorkOrder += event1;
                // The first schedule load runs off the UI thread; WorkOrderSechdule_Refresh
                // marshals its own painting through the dispatcher.
                Task workorder_refresh_task = new Task(()=>
                {
                    WorkOrderSechdule_Refresh();
                });
                workorder_refresh_task.Start();

                // Every 10 seconds this tests the database and sets the alarm's DataBaseError flag
                // to the inverse of Mtd.DatabaseConnectionOK, so the alarm clears by itself once
                // the connection returns.
                Task ms_connect_task = new Task(() =>
                {
                    while (true)
                    {
                        Mtd.TestDBConn();
                        RealTimeValue.MachineAlarm.DataBaseError = !Mtd.DatabaseConnectionOK;

                        System.Threading.Thread.Sleep(10000);
                    }
                });
                ms_connect_task.Start();

                // The liquid section selects SP_ML_RMachineProcessControl; otherwise
                // SSRMachineProcessControl is used. Both are used only through the CustomTemplate
                // members.
                if (SystemClass.SystemSetting.liquidSection)
                {
                    ms = new Business.CustomMachine.SP_ML_RMachineProcessControl();
                }
                else
                {
                    ms = new Business.CustomMachine.SSRMachineProcessControl();
                }
                // When the process control reports a schedule change, the work order list is
                // reloaded and repainted.
                ms.RefreshSchedule += new Business.CustomMachine.CustomTemplate.RefreshScheduleEventArgs(ms_RefreshSchedule);
                MasterScaleGrid.Children.Add(ms);

                // The packing scale control is added hidden. Each batch update from `ms` is
                // forwarded so its own work order schedule stays in step.
                if (Mtd.PackingScaleExist)
                {
                    ps = new UserControls.ucPackingScale();
                    MasterScaleGrid.Children.Add(ps);
                    ps.Visibility = System.Windows.Visibility.Hidden; 
                    ms.UpdateWorkBatch += () => { ps.UpdateMixerWorkOrderSchedule(); };
                }
            }
            catch (Exception ex) 
            { 
                // Load errors are shown to the operator rather than rethrown; if this happens
                // before `ms` is created, it stays null and the guarded handlers do nothing.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reads every caption from application resources, so it is called both on load and
        /// whenever the menu changes language. FindResource throws when a key is missing.
        /// </summary>
        private void RefreshLanguage()
        {
            this.MixerPrecessHead.C0Text = Application.Current.FindResource("No").ToString();
            this.MixerPrecessHead.C1Text = Application.Current.FindResource("ProcessFlow").ToString();
            this.WorkingMaterial1.BindTitle();
            this.WorkingMaterial2.BindTitle();
            this.WorkingMaterial3.BindTitle();
            this.dgRubberlist.Columns[0].Header = Application.Current.FindResource("MaterialCode").ToString();
            this.dgRubberlist.Columns[1].Header = Application.Current.FindResource("SettingValue2").ToString();
            this.dgRubberlist.Columns[2].Header = Application.Current.FindResource("ActualValue").ToString();
            // Chooses the header style by the length of the localized "ActualValue" text: more
            // than 4 characters uses style s5, otherwise s4.
            if (Application.Current.FindResource("ActualValue").ToString().Length > 4)
            {
                this.dgRubberlist.SetResourceReference(DataGrid.ColumnHeaderStyleProperty, "s5");
            }
            else
            {
                this.dgRubberlist.SetResourceReference(DataGrid.ColumnHeaderStyleProperty, "s4");
            }
        }

        void ms_RefreshSchedule()
        {
            WorkOrderSechdule_Refresh();
        }

        /// <summary>
        /// Called from background tasks, event handlers and UI handlers. The database query runs on
        /// the caller's thread, and only the control updates are dispatched to the UI thread.
        /// </summary>
        void WorkOrderSechdule_Refresh()
        {
            try
            {
                B_MainForm bll = new B_MainForm();
                System.Data.DataTable dt = bll.GetWorkOrderList();
                // Shows at most six work orders; for example, 9 rows give k = 6 and 2 rows give k
                // = 2. Every child of WoSchedule must be a ucWoSchedule, and there must be at
                // least k of them.
                int k = dt.Rows.Count > 6 ? 6 : dt.Rows.Count;
                WoSchedule.Dispatcher.Invoke(new Action(() =>
                {
                    // All slots are blanked first so that rows from an earlier, longer list do not
                    // stay visible.
                    int i = 0;
                    for (; i < WoSchedule.Children.Count; i++)
                    {
                        UserControls.ucWoSchedule currentSchedule = (UserControls.ucWoSchedule)WoSchedule.Children[i];
                        currentSchedule.C0Text = string.Empty;
                        currentSchedule.C1Text = string.Empty;
                        currentSchedule.C2Text = string.Empty;
                        currentSchedule.BindData();
                    }
                    i = 0;
                    for (; i < k; i++)
                    {
                        UserControls.ucWoSchedule currentSchedule = (UserControls.ucWoSchedule)WoSchedule.Children[i];
                        currentSchedule.C0Text = (i + 1).ToString();
                        currentSchedule.C1Text = dt.Rows[i]["WorkOrderNo"].ToString();
                        currentSchedule.C2Text = dt.Rows[i]["BatchNum"].ToString();
                        // OrderState "1", "2" and "3" map to waiting, running and finished. Any
                        // other value keeps the slot's previous colour, because the blanking loop
                        // does not reset TbColor.
                        switch (dt.Rows[i]["OrderState"].ToString())
                        {
                            case "1":
                                currentSchedule.TbColor = UserControls.uc.WoScheduleColor.Waiting; break;
                            case "2":
                                currentSchedule.TbColor = UserControls.uc.WoScheduleColor.Running; break;
                            case "3":
                                currentSchedule.TbColor = UserControls.uc.WoScheduleColor.Finished; break;
                            default: break;
                        }
                        currentSchedule.BindData();
                    }
                }));
                // Invoke is synchronous, so the main schedule is painted before the packing scale
                // schedule updates.
                if (Mtd.PackingScaleExist)
                    ps.UpdateMixerWorkOrderSchedule();
             }
            catch (Exception ex)
            {
                // Failures are logged with type Warning_Restart and not rethrown, which leaves the
                // previous schedule on screen.
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Warning_Restart);
            }
            finally { }
        }
        
        /// <summary>
        /// MenuCode decides how `obj` is interpreted: a WorkOrderModel, a work order number, or
        /// unused.
        /// </summary>
        private void xMenu_AfterMenuClick(string MenuCode, object obj)
        {
            switch (MenuCode)
            {
                case "WoBatchChanged":
                    AutoScale.Model.WorkOrderModel workOrder = (AutoScale.Model.WorkOrderModel)obj;
                    // TargetBatchNum must hold a value; reading Value on an empty nullable throws,
                    // and nothing here catches it.
                    ms.UpdateWorkOrderBatch(workOrder.WorkOrderNo, workOrder.TargetBatchNum.Value, true);
                    break;
                case "StartPacking":
                    ps.UpdatePackingWorkOrder(((AutoScale.Model.WorkOrderModel)obj).WorkOrderNo,false);
                    break;
                // Reloads formula details for the work order currently in production, and only
                // when both that number and `ms` exist.
                case "TankNoChanged":
                    string WorkOrderno = string.Empty;
                    if (RealTimeValue.currentProductionNotify.WorkOrderNo != null)
                        WorkOrderno = RealTimeValue.currentProductionNotify.WorkOrderNo;
                    if (WorkOrderno != "" && ms != null)
                    {
                        ms.UpdateFormulaDetail(WorkOrderno);
                    }
                    break;
                case "UserLogin":
                    FunBtn.SetButtonStatus();
                    break;
                // For this code, `obj` is turned into text and passed as the argument to
                // UpdateFormulaDetail.
                case "WorkingParameterChanged":
                 if (ms != null)
                    {
                        ms.UpdateFormulaDetail(obj.ToString());
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Language changes only need the captions rebuilt; bound values update themselves.
        /// </summary>
        void xMenu_ChangeLang(string MenuCode, object obj)
        {
            RefreshLanguage();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Closing this window ends the whole application, which also ends the endless clock and
        /// database loops.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        #region 按钮权限控制
        /// <summary>
        /// After a Yes on the W005/W006 confirmation, resets the process control and then reloads
        /// the schedule so it shows the state after the reset.
        /// </summary>
        private void ucFuncButton_ClickReset()
        {
            try
            {
                if (MessageBox.Show(Application.Current.FindResource("W005").ToString() + "?", 
                    Application.Current.FindResource("W006").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) 
                    == MessageBoxResult.Yes)
                {
                    if(ms!=null)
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
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Warning_ReReadCause);
            }
            finally { }
        }

        /// <summary>
        /// Switching between auto and manual mode is left entirely to the process control.
        /// </summary>
        private void FunBtn_AutoManualMode()
        {
            if (ms != null)
            {
                ms.AutoManual();
            }
        }

        /// <summary>
        /// When MachineType is "1", this does nothing. Otherwise it needs a work order on the mixer
        /// (processNotify) and at least one next work order. After confirmation it calls
        /// UpdateWorkOrderBatch with the current batch and false, then calls UpdateSortIDForChaDan.
        /// A missing MachineType setting or a non-numeric SortID throws, and the operator sees the
        /// message.
        /// </summary>
        private void FunBtn_ClickChaDan()
        {
            try
            {
                if (ConfigurationManager.AppSettings["MachineType"].ToString() == "1") return;

                B_MainForm bll = new B_MainForm();
                System.Data.DataTable dt = bll.GetNextWorkOrder();
                string WorkOrderNo = string.Empty;
                string NextWorkOrderNo = string.Empty ;
                int SortID = 0;
                if (RealTimeValue.processNotify.WorkOrderNo != null)
                    WorkOrderNo = RealTimeValue.processNotify.WorkOrderNo;

                if (string.IsNullOrEmpty(WorkOrderNo))
                {
                    MessageBox.Show(Application.Current.FindResource("W002").ToString());
                    return;
                }
                if (!(dt.Rows.Count > 0))
                {
                    MessageBox.Show(Application.Current.FindResource("W001").ToString());
                    return;
                }
                NextWorkOrderNo = dt.Rows[0]["WorkOrderNo"].ToString();
                // SortID is read from the first row returned by GetNextWorkOrder and passed
                // unchanged to UpdateSortIDForChaDan.
                SortID = int.Parse(dt.Rows[0]["SortID"].ToString());

                if (MessageBox.Show(Application.Current.FindResource("W003").ToString() + "?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;
                if (ms != null)
                {
                    // The process control is updated before the database sort order. If `ms` is
                    // null, neither update happens and no message is shown.
                    ms.UpdateWorkOrderBatch(WorkOrderNo, RealTimeValue.processNotify.CurrentBatch, false);
                    bll.UpdateSortIDForChaDan(WorkOrderNo, NextWorkOrderNo, SortID);
                    MessageBox.Show(Application.Current.FindResource("W004").ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Unlike the handler above, this one uses the work order in production
        /// (currentProductionNotify). It sets the target batch to the current batch, so a work
        /// order at batch 4 gets target "4" in both the process control and the database.
        /// </summary>
        private void FunBtn_ClickKanDan()
        {
            try
            {
                if (ConfigurationManager.AppSettings["MachineType"].ToString() == "1") return;
                string WorkOrderNo = string.Empty;
                if (RealTimeValue.currentProductionNotify.WorkOrderNo != null)
                    WorkOrderNo = RealTimeValue.currentProductionNotify.WorkOrderNo;

                if (string.IsNullOrEmpty(WorkOrderNo))
                {
                    MessageBox.Show(Application.Current.FindResource("W002").ToString());
                    return;
                }
                int CurrentBatch = RealTimeValue.currentProductionNotify.CurrentBatch;
                B_MainForm bll = new B_MainForm();
                if (ms != null)
                {
                    ms.UpdateWorkOrderBatch(WorkOrderNo, CurrentBatch, true);
                    bll.UpdateTargetBatchNum(WorkOrderNo,CurrentBatch.ToString());
                    MessageBox.Show(Application.Current.FindResource("W004").ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally { }
        }

        /// <summary>
        /// Uses the same confirmation text as the system reset but calls only OnMixerReset, and it
        /// does not reload the schedule afterwards.
        /// </summary>
        private void imgBanburyReset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (MessageBox.Show(Application.Current.FindResource("W005").ToString() + "?",
                    Application.Current.FindResource("W006").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question)
                    == MessageBoxResult.Yes)
                {
                    if (ms != null)
                    {
                        ms.OnMixerReset();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Warning_ReReadCause);
            }
            finally { }
        }

        #endregion

        /// <summary>
        /// F8 opens a modal manual barcode dialog whose completion event goes straight to the
        /// process control's barcode handler. Each press creates and subscribes a new dialog, and
        /// nothing happens before `ms` exists.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F8:
                    if (ms != null)
                    {
                        ManualBarcode manualBarcode = new ManualBarcode();
                        manualBarcode.manualBarcodeComplete += ms.ManualBarcode_DataReceived;
                        manualBarcode.ShowDialog();
                    }
                    break;
            }
        }
    }
}
