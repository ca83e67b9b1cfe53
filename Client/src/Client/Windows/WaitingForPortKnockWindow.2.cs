/*
 * Modal dialog that polls PortKnockManager.SequenceCompleted once a second while pulsing its
 * progress bar. It answers Ok and hides itself once the sequence is done, or Cancel when the user
 * cancels.
 */
using System;
using System.Timers;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows
{
    public class WaitingForPortKnockWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly ProgressBar progressBar;
        private readonly Timer timer;

        public WaitingForPortKnockWindow()
            : this(BuilderHelper.CreateBuilder())
        {
            progressBar.Pulse();
        }

        private WaitingForPortKnockWindow(Builder builder)
            : base(builder.GetRawOwnedObject(nameof(WaitingForPortKnockWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The timer already starts here, before the public constructor's first pulse, so ticks
            // can begin one second after construction even if the dialog is not shown yet.
            timer = new Timer(1000);
            timer.Elapsed += TimerTick;
            timer.Start();
        }

        private void TimerTick(object sender, ElapsedEventArgs e)
        {
            ThreadManager.Invoke(() => progressBar.Pulse());
            if (!PortKnockManager.SequenceCompleted)
            {
                return;
            }
            // Stopping before the UI call keeps a later tick from responding a second time.
            timer.Stop();

            ThreadManager.Invoke(() =>
            {
                Respond(ResponseType.Ok);
                Hide();
            }, false);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            timer.Stop();
            Respond(ResponseType.Cancel);
            Hide();
        }
    }
}
