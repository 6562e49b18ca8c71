/*
 * Pause window for the mixer with continue, skip and cancel buttons, each forwarded to its own
 * event. Subscribers receive the window and return true when it should be dismissed. A button does
 * nothing when its event has no subscriber, and it leaves the window open when the result is
 * false. OnClosing cancels every close and hides the window instead, so the owner can show the
 * same instance again with its handlers still attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutoWeighingSystem.Business.WindowsForm
{
    /// <summary>
    /// 混合机暂停页面
    /// </summary>
    public partial class MixerPause : Window
    {
        public delegate bool WindowEventArgs(object EventArgs);

        /// <summary>
        /// Backing delegate for ProcessContinue. It stays null until the add accessor stores a
        /// first handler.
        /// </summary>
        private WindowEventArgs processContinueHandlers;
        public event WindowEventArgs ProcessContinue
        {
            add
            {
                // Retries until the field is swapped from exactly the snapshot the new delegate
                // was built on, so concurrent adds from several threads are not lost.
                WindowEventArgs handles = processContinueHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles += value;
                    handles = System.Threading.Interlocked.CompareExchange(ref processContinueHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
            remove
            {
                // Subtracting builds a new delegate without the handler; the swap succeeds only if
                // the field has not moved since it was read.
                WindowEventArgs handles = processContinueHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles -= value;
                    handles = System.Threading.Interlocked.CompareExchange(ref processContinueHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
        }

        /// <summary>
        /// Backing delegate for ProcessSkip, read only by btnSkip_Click.
        /// </summary>
        private WindowEventArgs processSkipHandlers;
        public event WindowEventArgs ProcessSkip
        {
            add
            {
                WindowEventArgs handles = processSkipHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles += value;
                    handles = System.Threading.Interlocked.CompareExchange(ref processSkipHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
            remove
            {
                WindowEventArgs handles = processSkipHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles -= value;
                    handles = System.Threading.Interlocked.CompareExchange(ref processSkipHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
        }

        /// <summary>
        /// Backing delegate for ProcessCancel, read only by btnCancel_Click.
        /// </summary>
        private WindowEventArgs processCancelHandlers;
        public event WindowEventArgs ProcessCancel
        {
            add
            {
                WindowEventArgs handles = processCancelHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles += value;
                    handles = System.Threading.Interlocked.CompareExchange(ref processCancelHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
            remove
            {
                WindowEventArgs handles = processCancelHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles -= value;
                    handles = System.Threading.Interlocked.CompareExchange(ref processCancelHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
        }
        /// <summary>
        /// Only loads the XAML layout. Callers subscribe to the three events before the window can
        /// act on any button.
        /// </summary>
        public MixerPause()
        {
            InitializeComponent();
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            if (processContinueHandlers != null)
            {
                // The result of a multicast call is the last handler's return value, so an earlier
                // handler returning false cannot keep the window open on its own.
                if (processContinueHandlers(this))
                {
                    Close();
                }
            }
        }

        private void btnSkip_Click(object sender, RoutedEventArgs e)
        {
            if (processSkipHandlers != null)
            {
                // Same rule for skip: no subscriber means the click is ignored, and only true
                // hides the window.
                if (processSkipHandlers(this))
                {
                    Close();
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (processCancelHandlers != null)
            {
                // Cancel is also routed through a subscriber, so without a handler returning true
                // the window stays visible.
                if (processCancelHandlers(this))
                {
                    Close();
                }
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Guard needed because DragMove throws when the left button is not pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Hide before cancelling, so Close from the buttons hides the window while the
            // instance and its event subscriptions remain usable.
            Hide();
            e.Cancel = true;
        }
    }
}
