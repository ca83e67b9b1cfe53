/*
 * Shows a waiting dialog with a pulsing progress bar while a login is under way, and switches it
 * to an error display when ProcessError is called. The public constructor starts a one-second
 * timer whose Elapsed event pulses the bar. The timer is a System.Timers timer, which raises
 * Elapsed on a thread-pool thread, so each pulse is posted to the GTK main loop. ErrorReceived
 * decides what the cancel button does: after an error it only hides the dialog, and otherwise it
 * stops the timer, shows a cancelling message and responds Cancel.
 */
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using System;
using Timer = System.Timers.Timer;

namespace Client.Views.Login
{
    public class BRAROVANAuthenticationWaitingView : BaseModalDialog
    {
        public bool ErrorReceived { get; set; }

#pragma warning disable 0649, 0169
        [Builder.Object] private readonly Button butCancel;
        [Builder.Object] private readonly Image imgLogo;
        [Builder.Object] private readonly Label lblMessage;
        [Builder.Object] private readonly ProgressBar progressBar;
#pragma warning restore 0649, 0169

        readonly Timer timer;

        public BRAROVANAuthenticationWaitingView() : this(BuilderHelper.CreateBuilder())
        {
            // The timer field is created in the private constructor, which runs first, so it
            // exists by the time it is started here.
            this.progressBar.Pulse();
            this.timer.Start();
        }

        private BRAROVANAuthenticationWaitingView(Builder builder) : base(builder.GetRawOwnedObject(nameof(BRAROVANAuthenticationWaitingView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.timer = new Timer(1000);
            this.timer.Elapsed += this.Timer_Login_Tick;
        }

        public void ProcessError(string description)
        {
            // After an error the cancel button is relabeled as Close and the timer is closed, so
            // the progress bar stops pulsing and is hidden.
            this.ErrorReceived = true;
            this.lblMessage.Text = description;
            this.butCancel.Label = UIResources.lblClose;

            this.timer.Close();

            this.progressBar.Visible = false;
        }

        public void Cancel()
        {
            // Clicking the button programmatically sends the request through the same handler a
            // user click would reach.
            this.butCancel.Click();
        }

        private void Timer_Login_Tick(object sender, EventArgs e)
        {
            Gtk.Application.Invoke((s, a) => this.progressBar.Pulse());
        }

        private void OnCancel(object sender, EventArgs e)
        {
            // After an error, the click only resets the flag and hides the dialog, with no Cancel
            // response.
            if (this.ErrorReceived)
            {
                this.ErrorReceived = false;
                this.Hide();
                return;
            }
            this.timer.Close();
            this.lblMessage.Text = MsgResources.Cancelling + "...";
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnClose(object sender, EventArgs e)
        {
            this.timer.Close();
            this.lblMessage.Text = MsgResources.Cancelling + "...";
        }
    }
}
