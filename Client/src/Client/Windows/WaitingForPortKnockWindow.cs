/*
 * Waits for a port-knock sequence to finish before a connection continues. The private constructor
 * starts a one-second timer whose ticks pulse the bar and poll PortKnockManager.SequenceCompleted.
 * Once it is true, the timer stops and the dialog answers OK on the UI thread. Cancel stops the
 * timer and answers Cancel.
 */
using System;
using System.Timers;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows;

public class WaitingForPortKnockWindow : BaseModalDialog
{
    [Builder.Object] private readonly ProgressBar progressBar;

    private readonly System.Timers.Timer timer;

    public WaitingForPortKnockWindow() : this(BuilderHelper.CreateBuilder())
    {
        this.progressBar.Pulse();
    }

    private WaitingForPortKnockWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(WaitingForPortKnockWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
       
        this.timer = new System.Timers.Timer(1000);
        this.timer.Elapsed += TimerTick;
        this.timer.Start();
    } //ctor

    /// <summary>
    /// Until the sequence completes, each tick only pulses the bar and returns early.
    /// </summary>
    private void TimerTick(object sender, System.Timers.ElapsedEventArgs e)
    {
        ThreadManager.Invoke(() => this.progressBar.Pulse());
        if (!PortKnockManager.SequenceCompleted)
        {
            return;
        }
        
        this.timer.Stop();
        
        ThreadManager.Invoke(() =>
        {
            this.Respond(ResponseType.Ok);
            this.Hide();
        });    
    } //TimerTick

    private void OnCancel(object sender, EventArgs args)
    {
        this.timer.Stop();
        this.Respond(ResponseType.Cancel);
        this.Hide();
    }
}
