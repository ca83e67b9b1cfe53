/*
 * Window that counts down a fixed 15-second wait with a progress bar. A one-second timer started
 * when the window is shown advances secondElapsed on the UI thread, and SetControlStates derives
 * the bar fill and the remaining-seconds text from that count. Canceled becomes true when the bar
 * fills or the user cancels, and the tick handler then stops the timer. ShowDialogWithDelay shows
 * the window only after the given delay, and only if it was not cancelled and still has a handle.
 */
using System;
using System.Timers;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using GLib;
using Gtk;
using Timer = System.Timers.Timer;

namespace Client.Windows;

public class WaitingForAgentWindow : Window, IWaitingForAgent
{
    private const double Timeout = 15000d;
    private const double TimeoutSecond = 15d;
    [UI] private readonly ProgressBar progressBar;
    private int secondElapsed;

    public WaitingForAgentWindow()
        : this(BuilderHelper.CreateBuilder())
    {
    }

    private readonly Timer delayTimer = new();
    private readonly Timer progressTimer = new();

    private WaitingForAgentWindow(Builder builder)
        : base(builder.GetRawOwnedObject(nameof(WaitingForAgentWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        Shown += (sender, args) =>
        {
            SetControlStates();

            progressTimer.Interval = 1000;
            progressTimer.Enabled = true;
            progressTimer.Start();
        };
        progressTimer.Elapsed += (o, eventArgs) =>
        {
            ThreadManager.Invoke(() =>
            {
                SetControlStates();
                if (Canceled)
                {
                    progressTimer.Stop();
                    return;
                }

                ApplicationManager.DoEvents();
                secondElapsed++;
            });
        };
    }

    public void ShowDialogWithDelay(int delayMilliseconds)
    {
        delayTimer.Interval = delayMilliseconds;
        delayTimer.Elapsed += OnDelayTimer_OnTick;
        delayTimer.Start();
    }

    public bool Canceled { get; private set; }

    public int Delay { get; set; }

    void IWaitingForAgent.Hide()
    {
        Hide();
    }

    private void SetControlStates()
    {
        // Fraction is secondElapsed divided by 15; once secondElapsed reaches 15 the fraction is 1
        // and Canceled is set. For example, at 6 seconds the bar is 0.4 full and the text reads 9
        // with the plural label.
        progressBar.Fraction = 1d / TimeoutSecond * secondElapsed;

        int remainingTimeInSeconds = (int)(TimeoutSecond - secondElapsed);
        progressBar.Text =
            $"{remainingTimeInSeconds} {(remainingTimeInSeconds != 1 ? UIResources.lblSecsLowercase : UIResources.lblSecLowercase)}";

        if (progressBar.Fraction >= 1)
        {
            Canceled = true;
        }
    }

    private void OnDelayTimer_OnTick(object timer, ElapsedEventArgs args)
    {
        // Disabling the timer on its first tick makes the delay one-shot.
        delayTimer.Enabled = false;

        if (Canceled || Handle == IntPtr.Zero)
        {
            return;
        }

        ThreadManager.Invoke(Show);
    }

    private void OnCancel(object sender, EventArgs args)
    {
        Canceled = true;
        delayTimer.Enabled = false;
        Hide();
    }
}
