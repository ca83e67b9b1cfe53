/*
 * Counts down a wait for a VPN to come up. The private constructor sets the remaining seconds from
 * the wait time and shows them, and the public constructor then starts a one-second timer. Each
 * tick runs on the UI thread through ThreadManager.Invoke and either counts down or, once no time
 * is left, clicks the close-now button. Cancel disposes the timer and answers Cancel.
 */
using System;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Task = System.Threading.Tasks.Task;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Thread = System.Threading.Thread;

namespace Client.Windows;

public class WaitingForVPNWindow : BaseModalDialog
{
    public int Delay;
    [Builder.Object] private readonly Button butCloseNow;
    [Builder.Object] private readonly Label lblTime;
    [Builder.Object] private readonly Label lblWaitingForVPN;
    [Builder.Object] private readonly ProgressBar progressBar;

    public IsOnlineParameter IsOnlineParameter { get; set; }

    private readonly System.Timers.Timer timer;
    private int timeLeft;

    public String CustomMessage
    {
        get => this.lblWaitingForVPN.Text;
        set => lblWaitingForVPN.Text = value;
    }
    
    protected string PlacementID => this.GetType().Name;

    public WaitingForVPNWindow(int waitTime) : this(waitTime, BuilderHelper.CreateBuilder())
    {
        this.progressBar.Pulse();
        this.timer.Start();
    }

    private WaitingForVPNWindow(int waitTime, Builder builder) : base(builder.GetRawOwnedObject(nameof(WaitingForVPNWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        this.Delay = waitTime;

        // Each pulse moves the bar's block by three quarters of the bar's width, once per tick.
        this.progressBar.PulseStep = 0.75;
        this.timeLeft = this.Delay;
        this.lblTime.Text = this.timeLeft + " " + UIResources.lblSec;
        this.timer = new System.Timers.Timer(1000);
        timer.Elapsed += this.TimerTick;
    }

    /// <summary>
    /// With a wait time of 3, the ticks show 2, 1 and 0 seconds, and the fourth tick sees 0 and
    /// triggers the close-now button's click handler. A zero or negative wait time clicks it on the
    /// first tick.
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
                this.timeLeft--;
                this.progressBar.Pulse();
                this.lblTime.Text = this.timeLeft + " " + UIResources.lblSec;
            }
        });
    }

    private async void PingHost()
    {
        if (this.IsOnlineParameter == null)
        {
            return;
        }

        this.IsOnlineParameter.PacketCount = 1;
        var isOnline = await Task.Run(() => PingManager.IsOnline(this.IsOnlineParameter));
        if (isOnline)
        {
            Thread.Sleep(1000);
            this.butCloseNow.Click();
        }
    }

    private void OnCancel(object sender, EventArgs e)
    {
        this.timer.Close();
        this.Respond(ResponseType.Cancel);
        this.Hide();
    }
}
