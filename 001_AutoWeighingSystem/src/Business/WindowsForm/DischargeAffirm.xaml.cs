/*
 * Confirmation window with three outcomes: continue, skip and cancel. Each outcome is forwarded to
 * its own event, whose handlers receive the window and return whether it may be dismissed. Each
 * button reads its backing delegate, invokes it when a handler is subscribed, and hides the window
 * only on a true result; with no subscriber the button does nothing. The constructor that takes a
 * model picks the message text from the scale type. OnClosing cancels every close and hides
 * instead, so one instance and its subscriptions can serve repeated prompts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AutoWeighingSystem.Business.CustomModel;
using Common;

namespace AutoWeighingSystem.Business.WindowsForm
{
    /// <summary>
    /// 放料继续
    /// </summary>
    public partial class DischargeAffirm : Window
    {
        public delegate bool WindowEventArgs(object EventArgs);

        /// <summary>
        /// Backing delegate for DischargeContinue, invoked only by btnContinue_Click. The skip and
        /// cancel pairs below follow the same add and remove pattern.
        /// </summary>
        private WindowEventArgs dischargeContinueHandlers;
        public event WindowEventArgs DischargeContinue
        {
            add
            {
                // Compare-exchange loop: the new multicast delegate is published only if no other
                // thread replaced the field since it was read. On a mismatch the returned current
                // value becomes the next snapshot.
                WindowEventArgs handles = dischargeContinueHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles += value;
                    handles = System.Threading.Interlocked.CompareExchange(ref dischargeContinueHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
            remove
            {
                // Removing a handler that was never added leaves the delegate as it was. Removing
                // the last one sets the field back to null, which the buttons treat as having no
                // subscriber.
                WindowEventArgs handles = dischargeContinueHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles -= value;
                    handles = System.Threading.Interlocked.CompareExchange(ref dischargeContinueHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
        }

        /// <summary>
        /// Backing delegate for DischargeSkip, invoked only by btnSkip_Click.
        /// </summary>
        private WindowEventArgs dischargeSkipHandlers;
        public event WindowEventArgs DischargeSkip
        {
            add
            {
                WindowEventArgs handles = dischargeSkipHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles += value;
                    handles = System.Threading.Interlocked.CompareExchange(ref dischargeSkipHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
            remove
            {
                WindowEventArgs handles = dischargeSkipHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles -= value;
                    handles = System.Threading.Interlocked.CompareExchange(ref dischargeSkipHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
        }

        /// <summary>
        /// Backing delegate for DischargeCancel, invoked only by btnCancel_Click. Unlike the cancel
        /// button of AutomaticScaleRemote, this one needs a true result from a subscriber before
        /// the window hides.
        /// </summary>
        private WindowEventArgs dischargeCancelHandlers;
        public event WindowEventArgs DischargeCancel
        {
            add
            {
                WindowEventArgs handles = dischargeCancelHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles += value;
                    handles = System.Threading.Interlocked.CompareExchange(ref dischargeCancelHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
            remove
            {
                WindowEventArgs handles = dischargeCancelHandlers;
                WindowEventArgs oldHandles;
                do
                {
                    oldHandles = handles;
                    WindowEventArgs newHandles = oldHandles;
                    newHandles -= value;
                    handles = System.Threading.Interlocked.CompareExchange(ref dischargeCancelHandlers, newHandles, oldHandles);
                }
                while (!ReferenceEquals(handles, oldHandles));

            }
        }
        /// <summary>
        /// Sets no message text in code.
        /// </summary>
        public DischargeAffirm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ScaleType values "1", "2" and "3" each select a different resource key for txtScaleMsg,
        /// and any other value leaves the text unchanged. A null model throws inside the try; the
        /// exception is logged and swallowed, so the window is still created.
        /// </summary>
        public DischargeAffirm(ScaleGroupParamModel scaleGroupParamModel )
        {
            InitializeComponent();

            try
            {
                switch (scaleGroupParamModel.ScaleType)
                {
                    case "1":
                        // SetResourceReference works like a dynamic resource, so the text follows
                        // later changes to the entry under that key instead of keeping its current
                        // value.
                        txtScaleMsg.SetResourceReference(TextBlock.TextProperty, "A197");
                        break;

                    case "2":
                        txtScaleMsg.SetResourceReference(TextBlock.TextProperty, "A199");
                        break;

                    case "3":
                        txtScaleMsg.SetResourceReference(TextBlock.TextProperty, "A201");
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex,Log.LogType.Error);
            }
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            if (dischargeContinueHandlers != null)
            {
                // Handlers receive the window itself. With several subscribers only the last
                // return value counts, and false keeps the prompt open for another choice.
                if (dischargeContinueHandlers(this))
                {
                    Close();
                }
            }
        }

        private void btnSkip_Click(object sender, RoutedEventArgs e)
        {
            if (dischargeSkipHandlers != null)
            {
                if (dischargeSkipHandlers(this))
                {
                    Close();
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (dischargeCancelHandlers != null)
            {
                if (dischargeCancelHandlers(this))
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// DragMove is valid only while the left button is held down, hence the check before
        /// calling it.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Every Close, whether from the three buttons or from elsewhere, ends here and only
            // hides the window.
            Hide();
            e.Cancel = true;
        }
    }
}
