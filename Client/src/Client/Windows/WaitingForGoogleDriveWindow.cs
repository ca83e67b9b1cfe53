/*
 * Waits while a Google Drive sign-in completes, pulsing a progress bar. Timer ticks poll
 * GoogleDriveManager for a login code and answer OK on the UI thread once one is set. Cancel stops
 * the timer and answers Cancel.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows;

public partial class WaitingForGoogleDriveWindow : BaseModalDialog
{

    [Builder.Object] private readonly ProgressBar progressBar;
    
    public (string code, bool success) GoogleDriveAuthenticationResult;
     
    private readonly System.Timers.Timer timer;

    public WaitingForGoogleDriveWindow(ConnectionEngine engine) : this (engine, BuilderHelper.CreateBuilder())
    {
        this.progressBar.Pulse();
    }

    /// <summary>
    /// Ticks arrive on a timer thread, so the pulse and the response are marshalled through
    /// ThreadManager.Invoke.
    /// </summary>
    private void TimerTick(object sender, System.Timers.ElapsedEventArgs e)
    {
         ThreadManager.Invoke(() => progressBar.Pulse());
        if (!string.IsNullOrEmpty(GoogleDriveManager.GoogleDriveLoginCode))
        {
            this.timer.Enabled = false;
            timer.Stop();
            
            ThreadManager.Invoke(() =>
            {
                Respond(ResponseType.Ok);
                Hide();
            });
        }
    }
    private void OnCancel(object sender, EventArgs args)
    {
        this.timer.Enabled = false;
        timer.Stop();
        Respond(ResponseType.Cancel);
        Hide();
    }
}
