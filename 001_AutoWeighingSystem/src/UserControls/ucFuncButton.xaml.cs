/*
 * Function button bar that raises one parameterless event per button. The window subscribes to the
 * events it handles, then calls SetButtonStatus to apply login rights and the visibility of the
 * close button.
 */
using System.Windows;
using System.Windows.Controls;

namespace AutoWeighingSystem.UserControls
{
    /// <summary>
    /// 功能按钮：系统复位、自动/手动（按 DataContext 的自动模式显示）、插单、砍单、结案
    /// </summary>
    public partial class ucFuncButton : UserControl
    {
        #region ButtonEvent
        public delegate void ButtonClickEventArgs();
        /// <summary>系统复位</summary>
        public event ButtonClickEventArgs ClickReset;
        /// <summary>自动/手动切换</summary>
        public event ButtonClickEventArgs AutoManualMode;
        /// <summary>插单</summary>
        public event ButtonClickEventArgs ClickChaDan;
        /// <summary>砍单</summary>
        public event ButtonClickEventArgs ClickKanDan;
        /// <summary>结案</summary>
        public event ButtonClickEventArgs ClickMSWOEnd;
        #endregion

        public ucFuncButton()
        {
            InitializeComponent();
            // Each click is forwarded only when a handler is attached, so a button with no
            // subscriber does nothing.
            btnReset.Click += delegate { if (ClickReset != null) ClickReset(); };
            btnAutoManual.Click += delegate { if (AutoManualMode != null) AutoManualMode(); };
            btnChaDan.Click += delegate { if (ClickChaDan != null) ClickChaDan(); };
            btnKanDan.Click += delegate { if (ClickKanDan != null) ClickKanDan(); };
            btnMSWOEnd.Click += delegate { if (ClickMSWOEnd != null) ClickMSWOEnd(); };
        }

        /// <summary>
        /// 设置按钮权限启用状态：插单、砍单、结案改动生产排程，需用户登录；
        /// 结案按钮只在窗口处理结案时显示
        /// </summary>
        public void SetButtonStatus()
        {
            // IsLogin is read only when this method is called; the buttons do not follow later
            // login changes on their own.
            btnChaDan.IsEnabled = ucMenu.IsLogin;
            btnKanDan.IsEnabled = ucMenu.IsLogin;
            btnMSWOEnd.IsEnabled = ucMenu.IsLogin;
            // Visibility depends on the subscribers present at call time, so call this after
            // attaching ClickMSWOEnd.
            btnMSWOEnd.Visibility = ClickMSWOEnd == null ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
