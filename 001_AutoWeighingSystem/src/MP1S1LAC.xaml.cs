/*
 * Connects shared real-time state objects from SystemClass.RealTimeValue to the mixing-line
 * display controls, and builds the process control and optional packing scale when the window
 * loads. The constructor only sets data contexts and bindings. Window_Loaded then starts
 * background loops for the clock and the database check, subscribes to work-order refresh events
 * and creates the CustomTemplate held in ms. WorkOrderSechdule_Refresh reads the work-order list
 * through B_MainForm and repaints up to six WoSchedule slots on the UI thread. Menu, button and
 * key handlers forward operator actions to ms, which stays null until Window_Loaded assigns it, so
 * most handlers check it first.
 */
using System;
using System.Data;
using Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using AutoScale.Model;
using AutoScale.BLL.AWS;
using AutoWeighingSystem.Business.CustomMachine;
using AutoWeighingSystem.Business;
using AutoWeighingSystem.Business.Common;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;

namespace AutoWeighingSystem
{
    /// <summary>
    /// Interaction logic for MP1S1LAC.xaml
    /// </summary>
    public partial class MP1S1LAC : Window
    {
        /// <summary>
        /// Process control shared by every handler below; assigned once in Window_Loaded as a
        /// TRSProcessControl or a ProcessControl, and null if loading fails before that step.
        /// </summary>
        CustomTemplate ms;
        /// <summary>
        /// Packing scale control, created only when Mtd.PackingScaleExist is true; otherwise it
        /// stays null.
        /// </summary>
        UserControls.ucPackingScale ps;

        #region 初始化
        public MP1S1LAC()
        {
            InitializeComponent();
            #region DataContext
            // Each control gets a reference to one shared notify object, so changes made to that
            // object elsewhere reach the screen through binding; if a RealTimeValue field were
            // later replaced with a new instance, these controls would keep showing the old one.
            this.MasterScale.DataContext = SystemClass.RealTimeValue.HostRealTimeValue;
            WorkingMaterial1.DataContext = SystemClass.RealTimeValue.HostRealTimeValue;
            this.ucCurrentWorkOrderBatch.DataContext = SystemClass.RealTimeValue.currentProductionNotify;
            this.AlarmMsg.DataContext = SystemClass.RealTimeValue.MachineAlarm;
            this.FunBtn.DataContext = SystemClass.RealTimeValue.autoNotify;
            this.RubberScale.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
            this.GumToMixer.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
            MixerProcess1.DataContext = SystemClass.RealTimeValue.processNotify.workOrderProcessNotify1;
            MixerProcess2.DataContext = SystemClass.RealTimeValue.processNotify.workOrderProcessNotify2;
            MixerProcess3.DataContext = SystemClass.RealTimeValue.processNotify.workOrderProcessNotify3;
            dgRubberlist.DataContext = SystemClass.RealTimeValue.listRubberMaterialNotifys;
            this.RubberScale.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
            this.GumToMixer.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
            this.rubberGridCurrent.DataContext = SystemClass.RealTimeValue.currentRubberNotify;
            // Set-point values come from processNotify.CurrentProcess, captured as the binding
            // Source at this moment; the path strings must match property names exactly, because
            // WPF reports a bad path only as a binding error, not an exception.
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xSetTemp, new Binding() { Source = SystemClass.RealTimeValue.processNotify.CurrentProcess, Path = new PropertyPath("Temperature") });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xSetPressure, new Binding() { Source = SystemClass.RealTimeValue.processNotify.CurrentProcess, Path = new PropertyPath("Pressure") });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xSetSpeed, new Binding() { Source = SystemClass.RealTimeValue.processNotify.CurrentProcess, Path = new PropertyPath("Speed") });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xSetTime, new Binding() { Source = SystemClass.RealTimeValue.processNotify.CurrentProcess, Path = new PropertyPath("MixingTime") });
            // Actual values are paired with the set points above, but they are read from
            // mixerRealTimeParameterNotify, whose time property is "Time" rather than
            // "MixingTime".
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xActTemp, new Binding() { Source = SystemClass.RealTimeValue.mixerRealTimeParameterNotify, Path = new PropertyPath("Temperature") });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xActPressure, new Binding() { Source = SystemClass.RealTimeValue.mixerRealTimeParameterNotify, Path = new PropertyPath("Pressure") });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xActSpeed, new Binding() { Source = SystemClass.RealTimeValue.mixerRealTimeParameterNotify, Path = new PropertyPath("Speed") });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xActTime, new Binding() { Source = SystemClass.RealTimeValue.mixerRealTimeParameterNotify, Path = new PropertyPath("Time") });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xActCurrent, new Binding() { Source = SystemClass.RealTimeValue.mixerRealTimeParameterNotify, Path = new PropertyPath("Current") });
            BindingOperations.SetBinding(BanburyMonitor, UserControls.ucBanburyMonitor.xActPower, new Binding() { Source = SystemClass.RealTimeValue.mixerRealTimeParameterNotify, Path = new PropertyPath("Power") });

            // Door and ram flags and the control mode all come from mixerStateNotify, so one
            // object drives both BanburyState and BanburyControlState.
            BindingOperations.SetBinding(BanburyState, UserControls.ucBanburyState.xPaiLiao, new Binding() { Source = SystemClass.RealTimeValue.mixerStateNotify, Path = new PropertyPath("OpenDischargeDoorEnough") });
            BindingOperations.SetBinding(BanburyState, UserControls.ucBanburyState.xRuJiaoMen, new Binding() { Source = SystemClass.RealTimeValue.mixerStateNotify, Path = new PropertyPath("FeedingDoorOpenEnough") });
            BindingOperations.SetBinding(BanburyState, UserControls.ucBanburyState.xShangDingShuan, new Binding() { Source = SystemClass.RealTimeValue.mixerStateNotify, Path = new PropertyPath("TopRamUpEnough") });
            BindingOperations.SetBinding(BanburyControlState, UserControls.ucBanburyControlState.xControlState, new Binding() { Source = SystemClass.RealTimeValue.mixerStateNotify, Path = new PropertyPath("MixerControlMode") });
            ucBanburyWorkOrderBatch.DataContext = SystemClass.RealTimeValue.processNotify;

            SystemScaleFeedState.DataContext = SystemClass.RealTimeValue.systemParametersNotify;
            #endregion
        }


        /// <summary>
        /// Order matters here: language text and menus are set up before the background tasks
        /// start, and ms must exist before any operator handler can do anything.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            try {
                WO6.TbStyle = UserControls.uc.UserControlStyles.DownSide;
                MixerProcess3.TbStyle = UserControls.uc.UserControlStyles.DownSide;
                MixerProcess1.TbColor = UserControls.uc.WoScheduleColor.Running;
                // Shows the machine number with a hash prefix, so a MachineID of 3 displays as
                // "#3".
                LineNo.Text = "#" + Common.Mtd.MachineID;

                #region 初始化表头字符
                RefreshLanguage();
                #endregion

                #region 初始化主秤显示颜色
                MasterScale.ShowRelayTankValue();
                #endregion
                #region 隐藏胶料称
                // With no rubber scale, column 0 shrinks to zero star width and column 2 gets one
                // star, so the freed space goes to column 2 while the hidden controls keep their
                // place in the tree.
                if (!Mtd.RubberScaleExist) {
                    ScaleArea.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
                    ScaleArea.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                    RubberScaleGrid.Visibility = System.Windows.Visibility.Hidden;
                    RubberScale.Visibility = System.Windows.Visibility.Hidden;
                }
                #endregion
                //加载菜单
                xMenu.MenuLoad();

                //按钮状态
                FunBtn.SetButtonStatus();

                #region 获取设备时间
                // Clock loop with no exit condition; it updates date and time about once a second,
                // and Dispatcher.Invoke is needed because the text blocks belong to the UI thread.
                Task t1 = new Task(() =>
                {
                    while (true) {
                        GridTime.Dispatcher.Invoke(new Action(() =>
                        {
                            DateTime now = DateTime.Now;
                            EquipDate.Text = now.ToString("yyyy/MM/dd");
                            EquipTime.Text = now.ToString("HH:mm:ss");
                        }));
                        Thread.Sleep(1000);
                    }
                });
                t1.Start();
                #endregion

                // B_MainForm.RefreshWorkOrder is reached through the type, so it is a static
                // event. The handler may run on whatever thread raises it, which works because
                // WorkOrderSechdule_Refresh marshals its UI changes itself.
                B_MainForm.ParamEventArgs refreshWorkOrder = delegate { WorkOrderSechdule_Refresh(); };
                B_MainForm.RefreshWorkOrder += refreshWorkOrder;

                // The first schedule load runs on a pool thread so the database query does not
                // hold up the window while it loads.
                Task t2 = new Task(new Action(() =>
                {
                    WorkOrderSechdule_Refresh();
                }));
                t2.Start();

                // Every ten seconds the connection test runs and its result is inverted into the
                // DataBaseError alarm flag, so a failed test sets the alarm to true.
                Task TaskFail = new Task(new Action(() =>
                {
                    while (true) {
                        Mtd.TestDBConn();
                        SystemClass.RealTimeValue.MachineAlarm.DataBaseError = !Mtd.DatabaseConnectionOK;
                        Thread.Sleep(10000);
                    }
                }));
                TaskFail.Start();

                #region 初始化用户控件

                // The choice of control comes from configuration; both types derive from
                // CustomTemplate, so the rest of the window uses them only through ms.
                if (Mtd.UseConstantTempMixing) {
                    ms = new TRSProcessControl();
                }
                else {
                    ms = new ProcessControl();
                }
                // Subscribing before the control joins the grid means a schedule refresh it raises
                // always reaches WorkOrderSechdule_Refresh.
                ms.RefreshSchedule += new CustomTemplate.RefreshScheduleEventArgs(ms_RefreshSchedule);
                MasterScaleGrid.Children.Add(ms);

                #region 初始化包装料斗
                // The packing scale shares MasterScaleGrid but starts collapsed; each
                // UpdateWorkBatch from ms is forwarded so its schedule follows the mixer's
                // batches.
                if (Mtd.PackingScaleExist) {
                    ps = new UserControls.ucPackingScale();
                    MasterScaleGrid.Children.Add(ps);
                    ps.Visibility = System.Windows.Visibility.Collapsed;
                    ms.UpdateWorkBatch += new CustomTemplate.WorkBatchEventArgs(() => ps.UpdateMixerWorkOrderSchedule());
                }
                #endregion

                #endregion
            }
            catch (Exception ex) {
                // Any exception stops the remaining steps, so if MenuLoad throws, for example, the
                // tasks never start and ms is never created.
                MessageBox.Show(ex.Message);
            }
        }



        /// <summary>
        /// Reloads every localized header from application resources; called on load and again
        /// whenever the menu changes language. FindResource throws if a key is missing.
        /// </summary>
        private void RefreshLanguage() {
            MixerPrecessHead.C0Text = Application.Current.FindResource("No").ToString();
            MixerPrecessHead.C1Text = Application.Current.FindResource("ProcessFlow").ToString();

            WorkingMaterial1.BindTitle();
            dgRubberlist.Columns[0].Header = Application.Current.FindResource("MaterialCode").ToString();
            dgRubberlist.Columns[1].Header = Application.Current.FindResource("SettingValue2").ToString();
            dgRubberlist.Columns[2].Header = Application.Current.FindResource("ActualValue").ToString();
            //资源的文字大小不一致,为了风格一直,可以调整下其Style  
            if (Application.Current.FindResource("ActualValue").ToString().Length > 4)
                dgRubberlist.SetResourceReference(DataGrid.ColumnHeaderStyleProperty, "s4");
            else
                dgRubberlist.SetResourceReference(DataGrid.ColumnHeaderStyleProperty, "s3");
        }

        /// <summary>
        /// Adapter so the CustomTemplate.RefreshSchedule event can trigger the same refresh as the
        /// static B_MainForm event.
        /// </summary>
        private void ms_RefreshSchedule() {
            WorkOrderSechdule_Refresh();
        }

        /// <summary>
        /// Can be called from any thread: the query runs on the caller's thread, and only the slot
        /// updates go through the dispatcher.
        /// </summary>
        private void WorkOrderSechdule_Refresh() {
            try {
                B_MainForm bmf = new B_MainForm();
                DataTable dt = bmf.GetWorkOrderList();
                // Caps the displayed rows at six, so nine work orders fill six slots and four work
                // orders fill four; WoSchedule must hold at least this many children.
                int k = dt.Rows.Count > 6 ? 6 : dt.Rows.Count;
                WoSchedule.Dispatcher.Invoke(new Action(() =>
                {
                    // Blanks every slot first so rows from an earlier, longer list do not linger.
                    // TbColor is not reset here.
                    for (int i = 0; i < WoSchedule.Children.Count; i++) {
                        UserControls.ucWoSchedule uws = (UserControls.ucWoSchedule)WoSchedule.Children[i];
                        uws.C0Text = string.Empty;
                        uws.C1Text = string.Empty;
                        uws.C2Text = string.Empty;
                        uws.BindData();
                    }
                    for (int i = 0; i < k; i++) {
                        UserControls.ucWoSchedule uws = (UserControls.ucWoSchedule)WoSchedule.Children[i];
                        uws.C0Text = (i + 1).ToString();
                        uws.C1Text = dt.Rows[i]["WorkOrderNo"].ToString();
                        uws.C2Text = dt.Rows[i]["BatchNum"].ToString();
                        // Only states "1", "2" and "3" set a colour; any other value leaves the
                        // slot with whatever colour it had before.
                        switch (dt.Rows[i]["OrderState"].ToString()) {
                            case "3":
                                uws.TbColor = UserControls.uc.WoScheduleColor.Finished;
                                break;
                            case "2":
                                uws.TbColor = UserControls.uc.WoScheduleColor.Running;
                                break;
                            case "1":
                                uws.TbColor = UserControls.uc.WoScheduleColor.Waiting;
                                break;
                        }
                        uws.BindData();
                    }
                }));

                // Runs on the calling thread after the dispatcher call returns, not inside it.
                if (Mtd.PackingScaleExist) ps.UpdateMixerWorkOrderSchedule();
            }
            catch (System.Exception e) {
                // Failures are logged rather than shown, because this method often runs on
                // background threads.
                Log.GetIns().WriteErrorLog(e, Log.LogType.订阅数据出错);
            }
        }

        #endregion

        /// <summary>
        /// The meaning of obj depends on MenuCode: a WorkOrderModel for batch and packing changes,
        /// and a value passed to UpdateFormulaDetail as text for parameter changes.
        /// </summary>
        private void xMenu_AfterMenuClick(string MenuCode, object obj) {
            switch (MenuCode) {
                case "WoBatchChanged":
                    WorkOrderModel Batcheschanged = (WorkOrderModel)obj;
                    // TargetBatchNum is nullable, and .Value throws InvalidOperationException when
                    // it has no value; this handler has no try block around it.
                    ms.UpdateWorkOrderBatch(Batcheschanged.WorkOrderNo, Batcheschanged.TargetBatchNum.Value, true);
                    break;
                case "StartPacking":
                    ps.UpdatePackingWorkOrder(((WorkOrderModel)obj).WorkOrderNo, false);
                    break;
                case "TankNoChanged":
                    string currentWoNo = string.Empty;
                    // Takes the work order from currentProductionNotify, while the button handlers
                    // below read processNotify.WorkOrderNo instead.
                    if (SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo != null) currentWoNo = SystemClass.RealTimeValue.currentProductionNotify.WorkOrderNo;
                    if (!string.IsNullOrEmpty(currentWoNo) && ms != null) {
                        ms.UpdateFormulaDetail(currentWoNo);
                    }
                    break;
                case "UserLogin":
                    // Repeats the two refreshes Window_Loaded makes, so button states and the tank
                    // display are rebuilt after a login.
                    FunBtn.SetButtonStatus();
                    MasterScale.ShowRelayTankValue();
                    break;
                case "WorkingParameterChanged":
                    if (ms != null) {
                        ms.UpdateFormulaDetail(obj.ToString());
                    }
                    break;
            }
        }

        private void xMenu_ChangeLang(string MenuCode, object obj) {
            // Menu language changes only need the code-set headers redone; everything else is left
            // to the resource system.
            RefreshLanguage();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e) {
            // Unloading this window shuts down the whole application.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Only a Yes answer with ms present resets the system and then reloads the schedule;
        /// errors are logged rather than shown.
        /// </summary>
        private void ucFuncButton_ClickReset() {
            try {
                if (MessageBox.Show(Application.Current.FindResource("W005").ToString() + "?", Application.Current.FindResource("W006").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                    if (ms != null) {
                        ms.SystemReset();
                        WorkOrderSechdule_Refresh();
                    }
                }
                else {
                    return;
                }
            }
            catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.人工操作);
            }
        }

        private void FunBtn_AutoManualMode() {
            if (ms != null) {
                // Does nothing before ms exists.
                ms.AutoManual();
            }
        }

        private void FunBtn_ClickChaDan() {
            try {
                // Returns at once when the MachineType setting is "1"; a missing key makes
                // ToString throw, which the catch shows as a message.
                if (System.Configuration.ConfigurationManager.AppSettings["MachineType"].ToString() == "1")
                    return;

                B_MainForm BMF = new B_MainForm();
                // The next-order query runs before the current-order check, so it happens even
                // when the check later stops the action.
                DataTable dt = BMF.GetNextWorkOrder();

                string CurrentWoNo = string.Empty;
                string NextWoNo = string.Empty;
                int NextSortID = 0;
                if (SystemClass.RealTimeValue.processNotify.WorkOrderNo != null) CurrentWoNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                if (string.IsNullOrEmpty(CurrentWoNo)) {
                    MessageBox.Show(System.Windows.Application.Current.FindResource("W002").ToString());//无当前工单，请确认后重试。
                    return;
                }
                if (!(dt.Rows.Count > 0)) {
                    MessageBox.Show(System.Windows.Application.Current.FindResource("W001").ToString());//无相应工单
                    return;
                }
                NextWoNo = dt.Rows[0]["WorkOrderNo"].ToString();
                // Only the first returned row is used; a SortID that is not an integer makes
                // int.Parse throw FormatException, which the catch reports.
                NextSortID = int.Parse(dt.Rows[0]["SortID"].ToString());
                if (MessageBox.Show(Application.Current.FindResource("W003").ToString() + "?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;
                if (ms != null) {
                    // The batch update runs before the sort change; if UpdateSortIDForChaDan
                    // throws, the batch update has already happened.
                    ms.UpdateWorkOrderBatch(CurrentWoNo, SystemClass.RealTimeValue.processNotify.CurrentBatch, false);
                    BMF.UpdateSortIDForChaDan(CurrentWoNo, NextWoNo, NextSortID);
                    MessageBox.Show(System.Windows.Application.Current.FindResource("W004").ToString());//操作成功
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        private void FunBtn_ClickKanDan() {
            try {
                if (System.Configuration.ConfigurationManager.AppSettings["MachineType"].ToString() == "1")
                    return;

                string CurrentWoNo = string.Empty;
                if (SystemClass.RealTimeValue.processNotify.WorkOrderNo != null) CurrentWoNo = SystemClass.RealTimeValue.processNotify.WorkOrderNo;
                if (string.IsNullOrEmpty(CurrentWoNo)) {
                    MessageBox.Show(System.Windows.Application.Current.FindResource("W002").ToString());//无当前工单，请确认后重试。
                    return;
                }
                // Unlike the handler above, this one asks for no confirmation before changing the
                // work order.
                int i = SystemClass.RealTimeValue.processNotify.CurrentBatch;
                B_MainForm BMF = new B_MainForm();
                if (ms != null) {
                    int OUT = 0;
                    // This overload hands back a batch count in OUT, which is then saved as the
                    // target batch number; an OUT of 12 is written as "12".
                    ms.UpdateWorkOrderBatch(CurrentWoNo, i, out OUT, true);
                    BMF.UpdateTargetBatchNum(CurrentWoNo, OUT.ToString());
                    MessageBox.Show(System.Windows.Application.Current.FindResource("W004").ToString());//操作成功
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Asks for the same confirmation as the system reset, then resets the mixer.
        /// </summary>
        private void imgBanburyReset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                if (MessageBox.Show(Application.Current.FindResource("W005").ToString() + "?", Application.Current.FindResource("W006").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                    if (ms != null) {
                        // Unlike the system reset, this path does not reload the work-order
                        // schedule afterwards.
                        ms.OnMixerReset();
                    }
                }
                else {
                    return;
                }
            }
            catch (Exception ex) {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.人工操作);
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e) {
            switch (e.Key) {
                // F8 opens a new modal barcode dialog on each press. Its completion event is
                // routed to ms, and ShowDialog blocks until the dialog closes.
                case Key.F8:
                    if (ms != null) {
                        ManualBarcode mb = new ManualBarcode();
                        mb.manualBarcodeComplete += new ManualBarcode.ManualBarcodeComplete(ms.ManualBarcode_DataReceived);
                        mb.ShowDialog();
                    }
                    break;
            }
        }
    }
}
