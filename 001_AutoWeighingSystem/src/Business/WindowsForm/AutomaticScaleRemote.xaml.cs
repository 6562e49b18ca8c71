/*
 * Pop-up window whose single confirm action is handed to whoever subscribed to
 * ProcessContinueNext. The confirm button calls the subscribed handlers with the window itself and
 * dismisses the window only when they return true. The cancel button dismisses it without calling
 * anything. OnClosing turns every close into a hide, so the same instance and its subscriptions
 * can be shown again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutoWeighingSystem.Business.WindowsForm
{
    /// <summary>
    /// 自动打印页面,当自动计量开始时弹出（远程计量）
    /// </summary>
    public partial class AutomaticScaleRemote : Window
    {
        public delegate bool WindowEventArgs(object EventArgs);

        /// <summary>
        /// Backing delegate for ProcessContinueNext. It is null until a handler subscribes, and the
        /// accessors below replace it with a new delegate rather than changing it.
        /// </summary>
        private WindowEventArgs processContinueNextHandlers;
        public AutomaticScaleRemote()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            //由于这里要通过不计量按钮直接进入下一阶段，所以这里比较特殊，要检查是否存在计量时通知事件
            if (processContinueNextHandlers != null)
            {
                // With several subscribers, only the last handler's return value decides. A false
                // result leaves the window on screen.
                if (processContinueNextHandlers(this))
                {
                    Close();
                }
            }
        }
        public event WindowEventArgs ProcessContinueNext
        {
            add
            {
                // Lock-free add: a combined delegate is built from a snapshot and stored only if
                // the field still holds that snapshot. Otherwise CompareExchange returns the newer
                // value and the loop retries from it.
                WindowEventArgs handles = processContinueNextHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles += value;
                    handles = System.Threading.Interlocked.CompareExchange(ref processContinueNextHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
            remove
            {
                WindowEventArgs handles = processContinueNextHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles -= value;
                    handles = System.Threading.Interlocked.CompareExchange(ref processContinueNextHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Hiding and then cancelling the close keeps the window object alive, so each Close
            // call in this class only hides it.
            Hide();
            e.Cancel = true;
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            //直接返回不执行任何方法
            this.Close();
        }
    }
}
