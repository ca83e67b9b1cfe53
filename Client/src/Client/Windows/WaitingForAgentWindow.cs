/*
 * Counts down a fixed 15-second wait for an agent, and can appear only after a delay.
 * ShowDialogWithDelay arms a delay timer that shows the window on the UI thread unless the wait
 * was canceled or the window was already destroyed. Once shown, a one-second timer advances the
 * progress bar and its label, and when the bar fills, Canceled becomes true. Cancel and the
 * interface Hide both disarm the delay timer, and hiding stops the countdown.
 */
using System;
using System.Timers;
using Client.Utils;
using Gtk;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Task = System.Threading.Tasks.Task;

namespace Client.Windows;

public class WaitingForAgentWindow : Window, IWaitingForAgent
{
    private const double Timeout = 15000.0;
    private const double TimeoutSecond = 15.0;
    [UI] private readonly ProgressBar progressBar = null;

    private int secondElapsed = 0;

    public WaitingForAgentWindow() : this(Client.Helpers.BuilderHelper.CreateBuilder())
    {
    }

    private WaitingForAgentWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(WaitingForAgentWindow)))
    {
        builder.Autoconnect(this);

        Client.Helpers.BuilderHelper.Translate(this);

        this.Shown += (sender, args) =>
        {
            this.SetControlStates();
            this.progressTimer.Interval = 1000.0;
            this.progressTimer.Elapsed += (o, eventArgs) =>
            {
                ThreadManager.Invoke(this.SetControlStates);
                ApplicationManager.DoEvents();
                this.secondElapsed++;
            };
            this.progressTimer.Enabled = true;
            this.progressTimer.Start();
        };
        this.Hidden += (sender, args) => this.progressTimer.Stop();
    } //ctor

    public void ShowDialogWithDelay(int delayMilliseconds)
    {
        this.delayTimer.Interval = delayMilliseconds;
        this.delayTimer.Elapsed += this.OnDelayTimer_OnTick;
        this.delayTimer.Start();
    }

    public bool Canceled { get; private set; }

    public int Delay { get; set; }

    /// <summary>
    /// The fraction is elapsed seconds divided by 15. After 6 ticks it is 0.4 and the label reads 9
    /// seconds. At 15 ticks it reaches 1.0, which marks the wait as canceled.
    /// </summary>
    private void SetControlStates()
    {
        this.progressBar.Fraction = 1.0 / TimeoutSecond * this.secondElapsed;
        var second = (int)(TimeoutSecond - this.secondElapsed);
        this.progressBar.Text = $"{second} {UIResources.lblSec}";
        if (this.progressBar.Fraction >= 1.0)
        {
            this.Canceled = true;
        }
    }

    /// <summary>
    /// Disabling the timer first stops it from repeating, so each arming shows the window once.
    /// </summary>
    private void OnDelayTimer_OnTick(object timer, System.Timers.ElapsedEventArgs args)
    {
        delayTimer.Enabled = false;
        if (this.Canceled || this.Handle == IntPtr.Zero)
        {
            return;
        }

        ThreadManager.Invoke(Show);
    }

    private void OnCancel(object sender, EventArgs args)
    {
        this.Canceled = true;
        this.delayTimer.Enabled = false;
        this.Hide();
    }

    void IWaitingForAgent.Hide()
    {
        this.delayTimer.Enabled = false;
        this.Hide();
    }

    private readonly Timer delayTimer = new Timer();
    private readonly Timer progressTimer = new Timer();
}
