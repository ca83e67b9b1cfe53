/*
 * Modal dialog that counts down a given number of seconds while waiting for a VPN, pulsing the bar
 * and updating a seconds label once a second. When the count is at zero, the next tick clicks the
 * Close Now button, ending the wait as if the user had pressed it; Cancel closes the timer and
 * responds Cancel. PingHost offers another exit: when IsOnlineParameter is set and the host
 * answers a ping, it clicks the same button.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

using Timer = System.Timers.Timer;

namespace Client.Windows
{
    public class WaitingForVPNWindow : BaseModalDialog
    {
        public int Delay;
        public IsOnlineParameter IsOnlineParameter { get; set; }
        public string CustomMessage
        {
            get => lblWaitingForVPN.Text;
            set => lblWaitingForVPN.Text = value;
        }

        [Builder.Object]
        private readonly Button butCloseNow;
        [Builder.Object]
        private readonly Label lblTime, lblWaitingForVPN;
        [Builder.Object]
        private readonly ProgressBar progressBar;
        private readonly Timer timer;
        private int timeLeft;

        /// <summary>
        /// Derived from the runtime type, so each subclass gets its own placement key.
        /// </summary>
        protected string PlacementID => GetType().Name;

        public WaitingForVPNWindow(int waitTime)
            : this(waitTime, BuilderHelper.CreateBuilder())
        {
            progressBar.Pulse();
            timer.Start();
        }

        private WaitingForVPNWindow(int waitTime, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(WaitingForVPNWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Delay = waitTime;
            progressBar.PulseStep = 0.75;

            timeLeft = Delay;
            // The unit is singular only for exactly one second, so 1 shows the singular label
            // while 0 or 2 show the plural.
            lblTime.Text = timeLeft + " " + ((timeLeft != 1) ? UIResources.lblSecsLowercase : UIResources.lblSecLowercase);

            timer = new Timer(1000);
            timer.Elapsed += TimerTick;
        }

        #region private methods

        /// <summary>
        /// Example: waitTime 3 shows 3, the next ticks show 2, 1 and 0, and the fourth tick clicks
        /// Close Now. The body runs inside ThreadManager.Invoke because timer ticks come on a pool
        /// thread.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            ThreadManager.Invoke(() =>
            {
                if (timeLeft <= 0)
                {
                    butCloseNow.Click();
                }
                else
                {
                    timeLeft--;
                    progressBar.Pulse();
                    lblTime.Text = timeLeft + " " + ((timeLeft != 1) ? UIResources.lblSecsLowercase : UIResources.lblSecLowercase);
                }
            }, false);
        }

        private async void PingHost()
        {
            if (IsOnlineParameter == null)
            {
                return;
            }

            // A single packet is enough to tell whether the host answers; the ping runs through
            // Task.Run so the blocking call stays off the calling thread.
            IsOnlineParameter.PacketCount = 1;
            if (!await Task.Run(() => PingManager.IsOnline(IsOnlineParameter)))
            {
                return;
            }

            Thread.Sleep(1000);
            butCloseNow.Click();
        }

        private void OnCancel(object sender, EventArgs e)
        {
            timer.Close();
            Respond(ResponseType.Cancel);
            Hide();
        }

        #endregion
    }
}
