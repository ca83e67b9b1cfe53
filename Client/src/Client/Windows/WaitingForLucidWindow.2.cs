/*
 * Modal dialog that waits for an authentication to finish by polling the LucidAuthentication flags
 * each second while pulsing a progress bar. It responds Ok on completion and Cancel on a device
 * timeout, and the Cancel button responds Cancel at once; each path closes the timer and hides the
 * dialog.
 */
using System;
using System.Timers;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows
{
    public class WaitingForLucidWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly ProgressBar progressBar;
        private readonly Timer timer;

        public WaitingForLucidWindow()
            : this(BuilderHelper.CreateBuilder())
        {
            progressBar.Pulse();
            timer.Start();
        }

        /// <summary>
        /// The public constructor delegates here so that Autoconnect has filled the progressBar
        /// field before the caller pulses it and starts the timer.
        /// </summary>
        private WaitingForLucidWindow(Builder builder)
            : base(builder.GetRawOwnedObject(nameof(WaitingForLucidWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            timer = new Timer(1000);
            timer.Elapsed += Timer_Login_Tick;
        }

        private void Timer_Login_Tick(object sender, EventArgs e)
        {
            ThreadManager.Invoke(() => progressBar.Pulse());

            // Completion is checked first, so if both flags are set on the same tick the dialog
            // answers Ok.
            if (LucidAuthentication.AuthenticationComplete)
            {
                // Closing disposes the timer so no later poll repeats the response, and the
                // response is marshalled to the UI thread because this handler runs on a pool
                // thread.
                timer.Enabled = false;
                timer.Close();

                ThreadManager.Invoke(() =>
                {
                    Respond(ResponseType.Ok);
                    Hide();
                }, false);
            }
            else if (LucidAuthentication.DeviceTimeoutHit)
            {
                timer.Enabled = false;
                timer.Close();

                ThreadManager.Invoke(() =>
                {
                    Respond(ResponseType.Cancel);
                    Hide();
                }, false);
            }
        }

        private void OnCancel(object sender, EventArgs e)
        {
            timer.Close();
            Respond(ResponseType.Cancel);
            Hide();
        }
    }
}
