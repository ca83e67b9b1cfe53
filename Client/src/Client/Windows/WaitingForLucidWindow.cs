/*
 * Waits for a Lucid device authentication to finish. The public constructor starts a one-second
 * timer that pulses the bar and polls LucidAuthentication. Completion answers OK and a device
 * timeout answers Cancel, each after stopping and disposing the timer. The user can also cancel,
 * which disposes the timer and answers Cancel.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Helpers;

namespace Client.Windows
{
    public class WaitingForLucidWindow : BaseModalDialog
    {
        [Builder.Object] private readonly ProgressBar progressBar;
        
        private readonly System.Timers.Timer timer;

        public WaitingForLucidWindow() : this(BuilderHelper.CreateBuilder())
        {
            this.progressBar.Pulse();
            this.timer.Start();
        }
        
        private WaitingForLucidWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(WaitingForLucidWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
           
            this.timer = new System.Timers.Timer(1000);
            this.timer.Elapsed += Timer_Login_Tick;
        } //ctor
        
        /// <summary>
        /// Completion is checked before the timeout, so if both flags are set on the same tick the
        /// dialog answers OK. The response and hide run through ThreadManager.Invoke because ticks
        /// come on a timer thread.
        /// </summary>
        private void Timer_Login_Tick(object sender, EventArgs e)
        {
            ThreadManager.Invoke(() => this.progressBar.Pulse());
            if (LucidAuthentication.AuthenticationComplete)
            {
                this.timer.Enabled = false;
                this.timer.Close();
                
                ThreadManager.Invoke(() =>
                {
                    this.Respond(ResponseType.Ok);
                    this.Hide();
                });
            }
            else if (LucidAuthentication.DeviceTimeoutHit)
            {
                this.timer.Enabled = false;
                this.timer.Close();
                
                ThreadManager.Invoke(() =>
                {
                    this.Respond(ResponseType.Cancel);
                    this.Hide();
                });
            }
        } //Timer_Login_Tick
        
        private void OnCancel(object sender, EventArgs e)
        {
            this.timer.Close();
            this.Respond(ResponseType.Cancel);
            this.Hide();
        } //Cancel
    }
}
