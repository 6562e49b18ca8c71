/*
 * Drives the main menu of the weighing window. It shows or hides items based on the packing scale,
 * the login state and the available languages, and turns menu clicks into AfterMenuClick
 * notifications that carry a command name and an argument. The three work-order commands share one
 * popup: the clicked item's Tag is copied onto the popup, and the OK button later reads it back to
 * decide which command to raise and with what argument. Login state lives in the static IsLogin,
 * which other controls read. Changing language swaps the merged resource dictionary, reloads the
 * menu and raises ChangeLang.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using AutoScale.BLL.AWS;
using AutoScale.Model;
using Common;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 主菜单：修改工单批次、开始包装、更新工作参数、更新罐号、用户登录与切换语言。
    /// 命令执行后以 AfterMenuClick(命令名, 参数) 通知窗口。
    /// </summary>
    public partial class ucMenu : UserControl
    {
        #region MenuEvent
        /// <summary>
        /// Both events use this signature: MenuCode names the command and obj carries its argument.
        /// In this file the argument is a WorkOrderModel, a work order number string, a language
        /// code or null.
        /// </summary>
        public delegate void MenuEventArgs(string MenuCode, object obj);
        /// <summary>菜单命令：WoBatchChanged、StartPacking（参数为工单）、WorkingParameterChanged（参数为工单号）、TankNoChanged、UserLogin</summary>
        public event MenuEventArgs AfterMenuClick;
        /// <summary>切换语言后（参数为语言）</summary>
        public event MenuEventArgs ChangeLang;
        #endregion

        /// <summary>
        /// 带有语言文件 Resources/Resources.{语言}.xaml 的语言
        /// </summary>
        private static readonly string[] Languages = { "zh-CN" };

        /// <summary>
        /// 用户已登录；按钮权限与中转罐值的显示据此设置
        /// </summary>
        public static bool IsLogin { get; private set; }

        public ucMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 加载菜单：有包装秤时才显示开始包装，登录项显示登录或注销，列出可选语言
        /// </summary>
        public void MenuLoad()
        {
            // Collapsed rather than Hidden, so the start packing item takes no space when no
            // packing scale exists.
            mStartPacking.Visibility = Mtd.PackingScaleExist ? Visibility.Visible : Visibility.Collapsed;
            // SetResourceReference keeps the header tied to the resource key, so it follows a
            // later language switch without being set again.
            mUserLogin.SetResourceReference(MenuItem.HeaderProperty, IsLogin ? "UserLogout" : "UserLogin");
            // Clearing first lets MenuLoad run again, as it does after each language change,
            // without duplicating the language items.
            mLanguage.Items.Clear();
            foreach (string lang in Languages)
            {
                // The header shows the culture's native name and the Tag keeps the culture code
                // for the click handler. Only the item equal to Mtd.Language is checked.
                MenuItem item = new MenuItem() { Header = new CultureInfo(lang).NativeName, Tag = lang, IsChecked = lang == Mtd.Language };
                item.Click += mLanguageItem_Click;
                mLanguage.Items.Add(item);
            }
        }

        private void OnAfterMenuClick(string MenuCode, object obj)
        {
            // The command is raised only if something subscribed; with no handler it is dropped.
            if (AfterMenuClick != null)
            {
                AfterMenuClick(MenuCode, obj);
            }
        }

        /// <summary>
        /// 修改批次、开始包装、更新工作参数：先在弹出框中从生产排程选工单
        /// </summary>
        private void mSelectWorkOrder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked item's Tag holds the command name, and storing it on the popup is
                // how btnOK_Click later knows which of the three commands opened it.
                popWorkOrder.Tag = ((MenuItem)sender).Tag;
                // The batch entry is visible only for WoBatchChanged and is cleared on every
                // opening, so a value typed earlier is not reused.
                spBatch.Visibility = "WoBatchChanged".Equals(popWorkOrder.Tag) ? Visibility.Visible : Visibility.Collapsed;
                tbBatch.Text = string.Empty;
                // Reloads the work order list each time the popup opens and preselects the first
                // row.
                cbWorkOrder.ItemsSource = new B_MainForm().GetWorkOrderList().DefaultView;
                cbWorkOrder.SelectedIndex = 0;
                popWorkOrder.IsOpen = true;
            }
            catch (Exception ex)
            {
                // If loading fails, the message is shown and the popup is not opened, because
                // IsOpen is set only after the list has loaded.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 修改批次先把目标批次写入数据库，窗口再更新生产中的工单
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string workOrderNo = cbWorkOrder.SelectedValue as string;
                // With no work order selected, the click does nothing and the popup stays open.
                if (string.IsNullOrEmpty(workOrderNo)) return;
                string menuCode = popWorkOrder.Tag.ToString();
                switch (menuCode)
                {
                    case "WoBatchChanged":
                        // int.Parse throws on empty or non-numeric input such as "abc". The catch
                        // below then shows the message, nothing is saved and the popup stays open
                        // for correction.
                        int batch = int.Parse(tbBatch.Text);
                        // The target batch is stored before the window is notified, so the count
                        // the window receives has already been written.
                        new B_MainForm().UpdateTargetBatchNum(workOrderNo, batch.ToString());
                        OnAfterMenuClick(menuCode, new WorkOrderModel() { WorkOrderNo = workOrderNo, TargetBatchNum = batch });
                        break;
                    case "StartPacking":
                        // StartPacking passes a WorkOrderModel that holds only the work order
                        // number.
                        OnAfterMenuClick(menuCode, new WorkOrderModel() { WorkOrderNo = workOrderNo });
                        break;
                    default:
                        // Any other command, such as WorkingParameterChanged, receives the bare
                        // work order number string.
                        OnAfterMenuClick(menuCode, workOrderNo);
                        break;
                }
                // The popup closes only after a successful dispatch; an exception above leaves it
                // open.
                popWorkOrder.IsOpen = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 罐号变更后重新载入当前工单的配方明细
        /// </summary>
        private void mTankNoChanged_Click(object sender, RoutedEventArgs e)
        {
            // Sends no argument.
            OnAfterMenuClick("TankNoChanged", null);
        }

        /// <summary>
        /// 登录/注销切换
        /// </summary>
        private void mUserLogin_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips between logged in and logged out.
            IsLogin = !IsLogin;
            mUserLogin.SetResourceReference(MenuItem.HeaderProperty, IsLogin ? "UserLogout" : "UserLogin");
            // Raised after IsLogin changes, so code that reads it on this notification, such as
            // ucScale.ShowRelayTankValue, sees the new value.
            OnAfterMenuClick("UserLogin", null);
        }

        /// <summary>
        /// 与 App 启动时相同：设置界面语言并换上该语言的资源文件
        /// </summary>
        private void mLanguageItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string lang = ((MenuItem)sender).Tag.ToString();
                // For zh-CN this loads Resources/Resources.zh-CN.xaml. Setting Source loads the
                // file, so a missing file throws here before the culture or the resources are
                // changed.
                ResourceDictionary dict = new ResourceDictionary() { Source = new Uri(String.Format("Resources/Resources.{0}.xaml", lang), UriKind.RelativeOrAbsolute) };
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                // Finds the previous language dictionary by its Source prefix, so only that
                // dictionary is replaced and other merged dictionaries stay.
                ResourceDictionary old = Application.Current.Resources.MergedDictionaries.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.StartsWith("Resources/Resources."));
                if (old != null) Application.Current.Resources.MergedDictionaries.Remove(old);
                // Adding the new dictionary makes resource references, such as the login header,
                // resolve to the new language's texts.
                Application.Current.Resources.MergedDictionaries.Add(dict);
                Mtd.Language = lang;
                // Reloads the menu so the check mark moves to the chosen language.
                MenuLoad();
                if (ChangeLang != null)
                {
                    ChangeLang("ChangeLang", lang);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
