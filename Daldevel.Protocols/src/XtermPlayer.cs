/*
 * Plays back a recorded terminal session in the view, controlled through a Player object.
 * GetSessionInfo reads a recording's length and size range without needing a view. Connect
 * configures upper with the playback path, creates the Player and starts it. Start, Stop and
 * MoveTo then steer playback. Native callbacks come back through OnCallback and raise the public
 * events: play time, size changes, end of playback, connect and disconnect. PlayerTotalTime, set
 * when the CONNECTED callback arrives, is the limit FireCurrentPlayTime compares against to detect
 * the end.
 */
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols;

[Foundation.Register("XtermPlayer")]
public class XtermPlayer : Xterm
{
    /// <summary>
    /// Recording summary built from the native session info. The sizes are column and row counts.
    /// </summary>
    public class Info
    {
        public long TotalTime { get; set; }
        public CellCount InitialSize { get; set; }
        public int MaxWidth { get; set; }
        public int MaxHeight { get; set; }
        public int MinWidth { get; set; }
        public int MinHeight { get; set; }
    }

    ConnectionState connectionState = ConnectionState.Disconnected;
    /// <summary>
    /// Keeps Disconnected to one raise per Connect. The flag is shared by OnDisconnected and the
    /// deferred raise in Disconnect.
    /// </summary>
    bool isDisconnectedFired = false;
    Player? player = null;

    public XtermPlayer(CoreGraphics.CGRect frameRect) : base(frameRect)
    {
        PlayerInit();
    }

    public XtermPlayer(nint handle) : base(handle)
    {
        PlayerInit();
    }

    public XtermPlayer()
    {
        PlayerInit();
    }

    void PlayerInit()
    {
        PlayerCommonInit();
    }

    ~XtermPlayer()
    {
        Dispose(false);
    }

    public ConnectionState State => connectionState;

    void SetupPlatformSpecific(Core.Upper upper)
    {

    }

    public event EventHandler? Connected;
    public event EventHandler? Disconnected;
    public event SessionTimeEventHandler? CurrentPlayTime;
    public event PlaySizeChangeHandler? PlaySizeChanged;
    public event EventHandler? PlayStopped;

    public static Info GetSessionInfo(string playPath)
    {
        if (String.IsNullOrEmpty(playPath))
        {
            // A null or empty path is rejected before any native call is made.
            throw new ArgumentException();
        }

        var sessionInfo = Player.GetSessionInfo(playPath);
        return new Info()
        {
            TotalTime = (long)sessionInfo.totalTime,
            InitialSize = new CellCount(sessionInfo.initialColumnCount, sessionInfo.initialRowCount),
            MaxWidth = sessionInfo.maxColumnCount,
            MaxHeight = sessionInfo.maxRowCount,
            MinWidth = sessionInfo.minColumnCount,
            MinHeight = sessionInfo.minRowCount,
        };
    }

    public bool Connect()
    {
        if (player != null)
        {
            return false;
        }

        isDisconnectedFired = false;

        SetupPlayer(upper);
        // SetupPlayer has already filled upper when the Player is built from it.
        player = new Player(terminal, upper);
        SetupKeyMap();

        Reconfig(true);
        try
        {
            player.Connect();
        }
        catch
        {
            player = null;
            return false;
        }

        // Unlike the local terminal, the state changes to Connecting only after the native Connect
        // succeeds. A failed start therefore leaves the state as it was.
        connectionState = ConnectionState.Connecting;
        return true;
    }

    internal override Core.Upper CreateUpper()
    {
        return new Core.Upper(OnCallback);
    }

    public void Disconnect()
    {
        // With a live player, the DISCONNECTED callback does the cleanup and raises the event.
        if (player != null)
        {
            player.Disconnect();
            return;
        }

        // With no player (never connected or already gone), Disconnected is still raised once,
        // later, on the platform's invoke path. A caller waiting for it is therefore always
        // notified.
        if (!isDisconnectedFired)
        {
            PlatformBeginInvoke(() =>
            {
                isDisconnectedFired = true;
                Disconnected?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public void MoveTo(long time)
    {
        // Start, Stop and MoveTo do nothing when there is no player.
        player?.MoveTo((ulong)time);
    }

    public void Start()
    {
        player?.Start();
    }

    public void Stop()
    {
        player?.Stop();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            player?.Disconnect();
        }

        base.Dispose(disposing);
    }

    protected void FireCurrentPlayTime(long time)
    {
        CurrentPlayTime?.Invoke(this, time);

        // PlayStopped is raised on every time report at or past the total. For example, with
        // PlayerTotalTime 5000, a report of 5000 raises both CurrentPlayTime and PlayStopped. If
        // the total stayed 0, every report would raise PlayStopped.
        if (time >= PlayerTotalTime && PlayStopped != null)
        {
            PlayStopped.Invoke(this, EventArgs.Empty);
        }
    }

    protected void FirePlaySizeChange(int width, int height)
    {
        // In fit mode, the view's cell count and scale follow the recording before subscribers
        // hear about the new size.
        if (PlayerFit)
        {
            viewCellCount.W = width;
            viewCellCount.H = height;
            AdjustPlayerScale(true);
        }

        PlaySizeChanged?.Invoke(this, width, height);
    }

    void OnCallback(Core.Callback args)
    {
        switch (args.MethodId)
        {
            case Core.Callback.Method.DISCONNECTED:
                OnDisconnected();
                break;

            case Core.Callback.Method.LOG when args is Core.CallbackLog logCb:
                OnLog(logCb.Type, logCb.Text);
                break;

            case Core.Callback.Method.NEW_DATA:
                OnNewData();
                break;

            case Core.Callback.Method.CONNECTED:
                OnConnected();
                break;

            case Core.Callback.Method.BELL:
                OnBell();
                break;

            case Core.Callback.Method.CURRENT_SESSION_TIME:
                FireCurrentPlayTime((long)((Core.CallbackCurrectSessionTime)args).Time);
                break;

            // Cursor changes from the recording are applied only while the state is Connecting.
            // Once Connected, they are ignored.
            case Core.Callback.Method.SHOW_CURSOR when connectionState == ConnectionState.Connecting:
                ShowCursor(((Core.CallbackShowCursor)args).IsEnabled);
                break;

            case Core.Callback.Method.PLAYER_SIZE_CHANGE when args is Core.CallbackPlayerSizeChange psc:
                FirePlaySizeChange(psc.Width, psc.Height);
                break;

            case Core.Callback.Method.ICON_NAME:
                string iconName = ((Core.CallbackIconName)args).Text;
                OnIconNameChange(iconName);
                break;

            case Core.Callback.Method.WINDOW_TITLE:
                string windowTitle = ((Core.CallbackWindowTitle)args).Text;
                OnWindowTitleChange(windowTitle);
                break;

            case Core.Callback.Method.TERMINAL_REMOTE_RESIZE when args is Core.CallbackTerminalRemoteResize resizeCb:
                OnRemoteResize(new CellCount(resizeCb.Width, resizeCb.Height));
                break;
        }
    }

    void OnConnected()
    {
        // Reads the total from the player when playback connects. It falls back to 0 if the player
        // is already gone.
        PlayerTotalTime = (long)(player?.GetTotalTime() ?? 0);
        connectionState = ConnectionState.Connected;
        Connected?.Invoke(this, EventArgs.Empty);
    }

    void OnDisconnected()
    {
        // Clearing player lets Connect start a new playback. It also sends later Disconnect calls
        // into the deferred-event path.
        player = null;
        connectionState = ConnectionState.Disconnected;
        if (Disconnected != null && !isDisconnectedFired)
        {
            isDisconnectedFired = true;
            Disconnected(this, EventArgs.Empty);
        }
        ShowCursor(false);
    }

    void PlayerCommonInit()
    {
        SetAsPlayer();

        // Starts with an 80x24 grid. The terminal is resized only if the buffer accepted that
        // size.
        if (buffer.SetSize(80, 24))
        {
            terminal.SetSize(80, 24);
        }


        InternetProtocol = NetworkFamilyHint.IPV_ANY;
    }

    void SetupPlayer(Core.Upper upper)
    {
        upper.Clear();

        upper.SetString(Core.Upper.Config.PLAY_PATH, PlaybackPath);
        upper.SetValue(Core.Upper.Config.PLAYER_MAX_IDLE, PlayerMaxIdle);

        upper.VerboseLevel = VerboseLevel;

        SetupXterm(upper);
        // Runs after SetupXterm. It is currently empty, so it adds no settings.
        SetupPlatformSpecific(upper);
    }
}
