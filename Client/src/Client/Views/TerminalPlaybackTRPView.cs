/*
 * Plays back a recorded terminal session inside a Gtk box. The builder supplies the time labels, a
 * scale and a start/pause button, and CreateTerminal adds an XtermPlayer container as the first
 * child. LoadFile stops any current playback, waiting briefly for the Disconnected event, then
 * reads the session info to size the window and the scale, points the player at the file and
 * connects. The player's progress and stop events update the UI through ThreadManager.Invoke.
 * IsStarted is the shared flag that the start/stop button flips and that locks the scale while
 * playing, and every state change ends in SetControlStates.
 */
namespace Client.Views;

using System;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Protocols;
using Client.Utils;

public class TerminalPlaybackTRPView : Gtk.Box
{
    [UI] private readonly Gtk.Label lblCurrentTime = default!;
    [UI] private readonly Gtk.Label lblMaximumTime = default!;
    [UI] private readonly Gtk.Scale trackBarControl = default!;
    [UI] private readonly Gtk.Button butStartStop = default!;
    [UI] private readonly Gtk.Image imgStartStop = default!;

    /// <summary>
    /// Playback position in milliseconds; it is fed by the player's progress event and by scale
    /// moves while paused.
    /// </summary>
    private double currentPlayTime;
    /// <summary>
    /// Set by Terminal_Disconnected; LoadFile polls it to know the previous session has ended.
    /// </summary>
    private bool hasDisconnected;
    /// <summary>
    /// True only while LoadFile tears down the old session, so that the expected disconnect shows
    /// no error dialog.
    /// </summary>
    private bool isManualDisconnecting;
    private XtermPlayer terminal = null!;

    public TerminalPlaybackTRPView() : this(Client.Helpers.BuilderHelper.CreateBuilder())
    { }
    
    /// <summary>
    /// CreateTerminal must run before SetControlStates, because SetControlStates reads
    /// terminal.PlaybackPath.
    /// </summary>
    private TerminalPlaybackTRPView(Gtk.Builder builder) : base(Client.Helpers.BuilderHelper.GetRootWidget(builder))
    {
        builder.Autoconnect(this);
        Client.Helpers.BuilderHelper.Translate(this);

        CreateTerminal();
        this.SetControlStates();
    }

    /// <summary>
    /// Raised on every player disconnect, before any error dialog is shown.
    /// </summary>
    public Action OnDisconnected { get; set; }
    public Action OnSetControlStates { get; set; }
    public bool IsStarted { get; private set; }

    /// <summary>
    /// Returns false and shows an error if reading the session info or connecting throws; on
    /// success it returns true with the player connected but not started.
    /// </summary>
    public bool LoadFile(string filename)
    {
        this.trackBarControl.Value = 0;

        this.hasDisconnected = false;
        // Set before Disconnect so that the Disconnected handler, which may run during the wait
        // loop, suppresses the error message.
        this.isManualDisconnecting = true;
        if (this.terminal.State == ConnectionState.Connected)
        {
            this.terminal.Disconnect();
        }
        else
        {
            this.hasDisconnected = true;
        }

        // Waits for the Disconnected event: up to 1000 rounds of a 1 ms sleep plus pumping pending
        // events, so about a second or more. After that it goes on even if no disconnect arrived.
        int timeout = 0;
        while (!this.hasDisconnected && timeout < 1000)
        {
            timeout++;
            UIService.Sleep(1);
            ApplicationManager.DoEvents();
        }

        this.isManualDisconnecting = false;

        this.lblCurrentTime.Text = "00:00";
        this.lblMaximumTime.Text = "00:00";

        this.terminal.PlaybackPath = filename;

        try
        {
            var info = XtermPlayer.GetSessionInfo(filename);

            int height = info.InitialSize.H;
            int width = info.InitialSize.W;

            // The window is resized to the recording's initial size, with each dimension clamped
            // to its monitor's work area. This is skipped when the view is not yet realized.
            if (this.Window is not null)
            {
                int maxHeight = this.Screen.Display.GetMonitorAtWindow(this.Window).Workarea.Height;
                int maxWidth = this.Screen.Display.GetMonitorAtWindow(this.Window).Workarea.Width;

                if (height > maxHeight)
                {
                    height = maxHeight;
                }

                if (width > maxWidth)
                {
                    width = maxWidth;
                }

                this.Window.Resize(width, height);
            }

            // TotalTime is divided by 1000, so with millisecond totals this gives whole seconds.
            // For example, 250000 becomes 250.
            int time = Convert.ToInt32(info.TotalTime / 1000);
            if (time > 0)
            {
                // One step per second of playback. With Upper 1000 and 250 seconds, the step is 4.
                // Recordings under one second keep the existing step.
                this.trackBarControl.Adjustment.StepIncrement = Convert.ToInt32(this.trackBarControl.Adjustment.Upper / time);
            }

            this.terminal.Connect();
        }
        catch (Exception ex)
        {
            LogManager.LogSilentError(ex, true);
            string msg = Daldevel.RemoteDesktopManager.Properties.MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation;
            UIService.ShowErrorMessage(msg, false);
            return false;
        }

        this.SetControlStates();

        return true;
    }

    /// <summary>
    /// Hours appear only when the span reaches one hour and are not wrapped at 24. For example, 90
    /// s gives "01:30" and 3903 s gives "1:05:03".
    /// </summary>
    public static string GetTimeString(TimeSpan timespan)
    {
        var formattedTimeString = string.Empty;

        if (timespan.TotalHours >= 1)
        {
            formattedTimeString += ((int)timespan.TotalHours).ToString() + ":";
        }

        formattedTimeString += timespan.Minutes.ToString("D2") + ":";
        formattedTimeString += timespan.Seconds.ToString("D2");

        return formattedTimeString;
    }

    /// <summary>
    /// Shows the player's scrollbars when present, puts the container first in the box, above the
    /// builder-defined controls, and subscribes the handlers that drive the rest of the view.
    /// </summary>
    private void CreateTerminal()
    {
        var terminalContainer = new XtermPlayerContainer()
        {
            Visible = true,
            Expand = true
        };
        this.terminal = terminalContainer.Terminal;

        var hscrollbar = terminalContainer.GetFirstChildOfType<Gtk.HScrollbar>();
        if (hscrollbar is not null)
        {
            hscrollbar.Visible = true;
        }

        var vscrollbar = terminalContainer.GetFirstChildOfType<Gtk.VScrollbar>();
        if (vscrollbar is not null)
        {
            vscrollbar.Visible = true;
        }

        this.Add(terminalContainer);
        this.ReorderChild(terminalContainer, 0);
        
        this.terminal.CurrentPlayTime += this.Terminal_CurrentPlayTime;
        this.terminal.PlayStopped += this.Terminal_PlayStopped;
        this.terminal.Disconnected += this.Terminal_Disconnected;
        this.terminal.Log += Terminal_Log;
        this.terminal.VerboseLevel = 2;
    }

    /// <summary>
    /// The button is enabled once a file path is set. The icon shows start when idle and pause when
    /// playing, and the scale can only be dragged while stopped.
    /// </summary>
    private void SetControlStates()
    {
        this.butStartStop.Sensitive = !string.IsNullOrEmpty(this.terminal.PlaybackPath);
        this.imgStartStop.Pixbuf = !this.IsStarted ? ImageResources.RibbonStartLarge : ImageResources.RibbonPauseLarge;
        this.trackBarControl.Sensitive = !this.IsStarted;
        this.OnSetControlStates?.Invoke();
    }

    /// <summary>
    /// Appends each player log message to the configured playback log file, creating its directory
    /// if needed. It does nothing when no path is set, and any IO error goes to the debug log
    /// instead of reaching the player.
    /// </summary>
    private static void Terminal_Log(object sender, LogType type, string message)
    {
        try
        {
            var playbackLogFilePath = OptionManager.Options.Terminal.PlaybackLogFilePath;
            if (string.IsNullOrEmpty(playbackLogFilePath))
            {
                return;
            }
            
            var logDir = System.IO.Path.GetDirectoryName(playbackLogFilePath);
            if (!string.IsNullOrEmpty(logDir) && !System.IO.Directory.Exists(logDir))
            {
                System.IO.Directory.CreateDirectory(logDir);
            }

            System.IO.File.AppendAllText(OptionManager.Options.Terminal.PlaybackLogFilePath, message);
        }
        catch (Exception ex)
        {
            LogManager.LogDebug(ex, false, true);
        }
    }

    /// <summary>
    /// Converts the player time to a scale position: time * Upper / total. For example, 30000 ms of
    /// 120000 with Upper 100 gives 25. A total of 1 is used when the player reports none, to avoid
    /// dividing by zero.
    /// </summary>
    private void Terminal_CurrentPlayTime(object sender, long time)
    {
        this.currentPlayTime = time;

        var totalTime = this.terminal.PlayerTotalTime > 0 ? this.terminal.PlayerTotalTime : 1;

        // The player event is not assumed to arrive on the UI thread, so the scale update is
        // posted through ThreadManager.
        ThreadManager.Invoke(
            () =>
            {
                try
                {
                    this.trackBarControl.Value = Convert.ToInt32(time * this.trackBarControl.Adjustment.Upper / totalTime);
                }
                catch (Exception)
                {
                    // If the conversion throws, for instance on overflow, playback is stopped and
                    // the session disconnected rather than left running.
                    this.terminal.Stop();
                    this.terminal.Disconnect();
                }
            },
            propagateException: false
        );
    }

    private void Terminal_Disconnected(object sender, EventArgs e)
    {
        this.hasDisconnected = true;
        this.OnDisconnected?.Invoke();
        CompletionCode code = this.terminal.DisconnectionReason;
        // An error dialog appears only for a non-success reason that was not triggered by LoadFile
        // itself.
        if (code != CompletionCode.Success && !this.isManualDisconnecting)
        {
            string msg = Daldevel.RemoteDesktopManager.Properties.MsgResources.AnUnexpectedErrorOccuredErrorCodeX;
            msg = string.Format(msg, code);
            msg += "\n" + DaldevelProtocolsHelper.StringFromError(code);
            UIService.ShowErrorMessage(msg, false);
        }

        this.SetControlStates();
    }

    /// <summary>
    /// Playback ended, by reaching the end or by Stop. The scale is pinned to its maximum, and the
    /// next start rewinds to 0 in OnStartStop.
    /// </summary>
    private void Terminal_PlayStopped(object sender, EventArgs e)
    {
        ThreadManager.Invoke(
            () =>
            {
                this.IsStarted = false;

                this.trackBarControl.Value = this.trackBarControl.Adjustment.Upper;

                this.SetControlStates();
            },
            propagateException: false
        );
    }

    /// <summary>
    /// Toggles between paused and playing. It ignores clicks until a file is loaded.
    /// </summary>
    private void OnStartStop(object sender, EventArgs args)
    {
        if (string.IsNullOrEmpty(this.terminal.PlaybackPath))
        {
            return;
        }

        if (this.IsStarted)
        {
            this.IsStarted = false;
            this.terminal.Stop();
            this.SetControlStates();
        }
        else
        {
            // A scale at its upper bound means the last run finished, so playback restarts from
            // the beginning instead of the end.
            if (this.trackBarControl.Value >= this.trackBarControl.Adjustment.Upper)
            {
                this.terminal.MoveTo(0);
            }

            this.IsStarted = true;
            this.terminal.Start();
            this.SetControlStates();
        }
    }

    /// <summary>
    /// While paused, a scale move seeks the player proportionally. For example, Value 50 of Upper
    /// 100 with a 120000 ms total seeks to 60000 ms and shows "01:00". While playing, only the
    /// labels are refreshed from currentPlayTime.
    /// </summary>
    private void OnTrackBarChange(object sender, EventArgs args)
    {
        if (!this.IsStarted)
        {
            // With no file or an unknown length there is nothing to seek, so the scale is forced
            // back to 0.
            if (this.terminal.PlayerTotalTime <= 0 || string.IsNullOrEmpty(this.terminal.PlaybackPath))
            {
                this.trackBarControl.Value = 0;
                return;
            }

            this.currentPlayTime = this.trackBarControl.Value * this.terminal.PlayerTotalTime / this.trackBarControl.Adjustment.Upper;
            this.terminal.MoveTo((long)this.currentPlayTime);
        }
        this.lblCurrentTime.Text = GetTimeString(TimeSpan.FromMilliseconds(this.currentPlayTime));
        this.lblMaximumTime.Text = GetTimeString(TimeSpan.FromMilliseconds(this.terminal.PlayerTotalTime));
    }

    /// <summary>
    /// Stops playback when the view closes; failures are only logged, so closing cannot be blocked.
    /// </summary>
    private void OnClose(object sender, EventArgs args)
    {
        try
        {
            this.terminal.Stop();
        }
        catch (Exception ex)
        {
            LogManager.LogSilentError(ex, true);
        }
    }
}
