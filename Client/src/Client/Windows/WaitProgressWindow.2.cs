/*
 * Shows a small waiting window with a message, the application's large icon and a progress bar
 * that keeps pulsing while other work runs. Show centers the window on the current modal window,
 * which the constructor made its parent, and starts a 100 ms timer whose ticks pulse the bar on
 * the UI thread. Destroying the window stops that timer and detaches its handler.
 */
using System;
using Client.Views.Controls;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;

namespace Client.Windows
{
    public class WaitProgressWindow : CustomWindow, IWaitProgressWindow
    {
        [Gtk.Builder.Object]
        private readonly Gtk.ProgressBar progressBar;
        [Gtk.Builder.Object]
        private readonly Gtk.Label lblMessage;
        [Gtk.Builder.Object]
        private readonly Gtk.Image image;

        private readonly System.Timers.Timer timer;

        public WaitProgressWindow(string message)
            : base()
        {
            lblMessage.Text = message;
            image.Pixbuf = ApplicationManager.Descriptor.ApplicationLarge.ToPixbuf();
            AttachedTo = TransientFor = UIManager.GetCurrentModalWindow();

            timer = new System.Timers.Timer(100);
            timer.Elapsed += Timer_Login_Tick;
        }

        public void SetMessage(string message)
        {
            lblMessage.Text = message;
        }

        public void SetProgress(int progress)
        {
        }

        /// <summary>
        /// Declared with new, so it hides the base Show: a call through a base-type reference skips
        /// the centering and never starts the timer.
        /// </summary>
        public new void Show()
        {
            base.Show();
            SetPosition(Gtk.WindowPosition.CenterOnParent);
            progressBar.Pulse();
            timer.Start();
        }

        /// <summary>
        /// Stopping and unsubscribing here keeps pool-thread ticks from pulsing a bar that no
        /// longer exists.
        /// </summary>
        protected override void OnDestroyed()
        {
            base.OnDestroyed();
            timer.Enabled = false;
            timer.Elapsed -= Timer_Login_Tick;
        }

        /// <summary>
        /// Setting RetVal to true tells GTK the delete request is handled, so a close request from
        /// the title bar does not destroy the window.
        /// </summary>
        private void OnDelete(object sender, Gtk.DeleteEventArgs args)
        {
            args.RetVal = true;
        }

        private void Timer_Login_Tick(object sender, EventArgs e)
        {
            // Ticks arrive on a thread-pool thread; the timer stays off until the pulse and
            // pending events are done, so ticks do not pile up while the UI thread is busy.
            timer.Enabled = false;
            ThreadManager.Invoke(progressBar.Pulse, false);
            ApplicationManager.DoEvents();

            timer.Enabled = true;
        }
    }
}
