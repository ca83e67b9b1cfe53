/*
 * Modal dialog that waits for Google Drive sign-in. Authentication runs on a background thread and
 * its tuple result is stored in GoogleDriveAuthenticationResult. Meanwhile a one-second timer
 * pulses the progress bar and responds OK once GoogleDriveManager exposes a login code.
 */
using System;
using System.Timers;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using GLib;
using Gtk;
using Timer = System.Timers.Timer;

namespace Client.Windows;

public partial class WaitingForGoogleDriveWindow : BaseModalDialog
{
    [Builder.Object] private readonly ProgressBar progressBar;
    private readonly Timer timer;

    public WaitingForGoogleDriveWindow(ConnectionEngine engine)
        : this(engine, BuilderHelper.CreateBuilder())
    {
        progressBar.Pulse();
    }

    /// <summary>
    /// The sign-in runs in the background (its result is kept for the caller) while the timer polls
    /// for the login code.
    /// </summary>
    private WaitingForGoogleDriveWindow(ConnectionEngine engine, Builder builder)
        : base(engine, builder.GetRawOwnedObject(nameof(WaitingForGoogleDriveWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        ThreadManager.ExecuteInBackground(_ => GoogleDriveAuthenticationResult = GoogleDriveManager.DoGoogleDriveAuthentication());
        timer = new Timer(1000);
        timer.Elapsed += TimerTick;
        timer.Start();
    }

    private void TimerTick(object sender, ElapsedEventArgs e)
    {
        ThreadManager.Invoke(() => progressBar.Pulse());

        // The tick returns early, leaving the timer running, until a non-empty login code appears.
        // The response and the hide go through ThreadManager.Invoke because Elapsed fires on a
        // thread-pool thread.
        if(string.IsNullOrEmpty(GoogleDriveManager.GoogleDriveLoginCode)) return;
        timer.Enabled = false;
        timer.Stop();

        ThreadManager.Invoke(() =>
        {
            Respond(ResponseType.Ok);
            Hide();
        });
    }

    public (string Code, bool RequestCancelled) GoogleDriveAuthenticationResult;

    private void OnCancel(object sender, EventArgs args)
    {
        timer.Enabled = false;
        timer.Stop();
        Respond(ResponseType.Cancel);
        Hide();
    }
}
