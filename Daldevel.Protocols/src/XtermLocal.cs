/*
 * Runs a local shell session inside the terminal view. Connect builds the shell configuration in
 * the shared upper object, sets up key maps and starts a LocalTerminal. From then on, state
 * changes arrive only as native callbacks sent through OnCallback. connectionState moves from
 * Disconnected to Connecting in Connect, then to Connected and back to Disconnected as the
 * CONNECTED and DISCONNECTED callbacks arrive. Disposal and the DISCONNECTED callback work
 * together to drop the native terminal, whichever of them happens last.
 */
namespace Daldevel.Protocols;

public class XtermLocal : Xterm
{
    ConnectionState connectionState = ConnectionState.Disconnected;
    /// <summary>
    /// Makes Disconnected fire at most once per Connect. The flag is set only when a handler is
    /// attached.
    /// </summary>
    bool isDisconnectedFired = false;
    LocalTerminal? nativeLocal;

    public XtermLocal(nint handle) : base(handle)
    {
        LocalTerminalInit();
    }

    public XtermLocal(CoreGraphics.CGRect frameRect) : base(frameRect)
    {
        LocalTerminalInit();
    }

    public XtermLocal()
    {
        LocalTerminalInit();
    }

    void LocalTerminalInit()
    {
        LocalTerminalCommonInit();
        // LogToTerminal is copied into upper on each Connect, so a value set after construction
        // but before Connect still takes effect.
        LogToTerminal = true;
    }

    ~XtermLocal()
    {
        Dispose(false);
    }

    public ConnectionState State => connectionState;

    public event EventHandler? Connected;
    public event EventHandler? Disconnected;

    public bool Connect()
    {
        // A second Connect while nativeLocal is still held returns false. A Connect before the
        // base terminal exists also returns false.
        if (nativeLocal != null || terminal == null)
        {
            return false;
        }

        isDisconnectedFired = false;
        SetupLocal(upper);
        SetupKeyMap();

        // The macOS-only Home and End mappings to ESC b and ESC f are added after SetupKeyMap has
        // built the common map.
        if (OperatingSystem.IsMacOS())
        {
            terminal.KeyMapAdd('\0', TerminalKeys.TERMINAL_KEY_HOME, TerminalModifier.NONE,
                TerminalModifier.CTRL | TerminalModifier.ALT | TerminalModifier.SHIFT,
                Core.KeyTranslation.ESC("b"));

            terminal.KeyMapAdd('\0', TerminalKeys.TERMINAL_KEY_END, TerminalModifier.NONE,
                TerminalModifier.CTRL | TerminalModifier.ALT | TerminalModifier.SHIFT,
                Core.KeyTranslation.ESC("f"));
        }
        Reconfig(true);

        try
        {
            nativeLocal = new LocalTerminal(terminal, upper);
            // State becomes Connecting before the native Connect call and stays there until the
            // CONNECTED callback. If Connect throws, the state and nativeLocal are both reset so a
            // later Connect can retry.
            connectionState = ConnectionState.Connecting;
            nativeLocal.Connect();
        }
        catch
        {
            nativeLocal = null;
            connectionState = ConnectionState.Disconnected;
            return false;
        }

        ShowCursor(true);

        return true;
    }

    internal override Core.Upper CreateUpper()
    {
        return new Core.Upper(OnCallback);
    }

    public void Disconnect()
    {
        nativeLocal?.Disconnect();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // When no session is live, the native terminal is dropped now. Otherwise the native
            // side is only asked to disconnect. The DISCONNECTED callback then sees disposed set
            // and calls ReleaseAll itself.
            if (connectionState == ConnectionState.Disconnected)
            {
                ReleaseAll();
            }
            else
            {
                Disconnect();
            }
        }

        // disposed is set before base disposal, so late callbacks see it: OnConnected ignores a
        // CONNECTED that arrives after disposal.
        disposed = true;

        base.Dispose(disposing);
    }

    /// <summary>
    /// Joins Env into one "key=value\r\n" block for SHELL_ENV. For example, {PATH:"/bin",
    /// LANG:null, "":"x"} gives "PATH=/bin\r\nLANG=\r\n". Entries with an empty key are dropped and
    /// null values become empty. The result is null only when Env is null or empty; if every key is
    /// empty, it is an empty string.
    /// </summary>
    string? MakeEnvString()
    {
        if (Env == null || Env.Count == 0)
        {
            return null;
        }

        var env = string.Empty;

        foreach (var pair in Env)
        {
            string? key = pair.Key, value = pair.Value;

            if (string.IsNullOrEmpty(key))
            {
                continue;
            }

            if (string.IsNullOrEmpty(value))
            {
                value = string.Empty;
            }

            env += key + "=" + value + "\r\n";
        }

        return env;
    }

    /// <summary>
    /// Sends each native callback to its handler by MethodId. Method ids that are not listed are
    /// ignored.
    /// </summary>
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

            case Core.Callback.Method.TRANSFER_COMPLETED:
                OnTranferCompleted();
                break;

            case Core.Callback.Method.BELL:
                OnBell();
                break;

            case Core.Callback.Method.NEW_RECORD_DATA:
                OnNewRecordData();
                break;

            case Core.Callback.Method.SEQUENCE_COMPLETE:
                OnSequenceComplete(((Core.CallbackSequenceComplete)args).Result);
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

            case Core.Callback.Method.GET_CLIPBOARD:
                if (args is Core.CallbackGetClipboard getClipboardArgs)
                {
                    // The clipboard text is written back into the callback object, which is how
                    // the native caller receives its answer.
                    getClipboardArgs.Response = PlatformGetClipboard(getClipboardArgs.Index);
                }
                break;
        }
    }

    void OnConnected()
    {
        if (disposed)
        {
            return;
        }

        connectionState = ConnectionState.Connected;
        Connected?.Invoke(this, EventArgs.Empty);
    }

    void OnDisconnected()
    {
        if (disposed)
        {
            ReleaseAll();
        }
        else
        {
            // Without disposal, only the reference is cleared, which lets Connect accept a new
            // session.
            nativeLocal = null;
        }

        connectionState = ConnectionState.Disconnected;
        if (Disconnected != null && !isDisconnectedFired)
        {
            isDisconnectedFired = true;
            Disconnected(this, EventArgs.Empty);
        }

        ShowCursor(false);
    }

    void LocalTerminalCommonInit()
    {

    }

    void ReleaseAll()
    {
        nativeLocal = null;
    }

    void SetupLocal(Core.Upper upper)
    {
        // Clear comes first so values from an earlier connection do not carry into this one.
        // SetupXterm adds the shared terminal settings last.
        upper.Clear();

        upper.SetString(Core.Upper.Config.SHELL_ENV, MakeEnvString());
        upper.SetString(Core.Upper.Config.SHELL_HOME, HomeDirectory);
        upper.SetString(Core.Upper.Config.SHELL_PATH, Shell);

        upper.IsAuthOnTerminal = InteractiveAuthOnTerminal;
        upper.IsLogToTerminal = LogToTerminal;
        upper.VerboseLevel = VerboseLevel;
        SetupXterm(upper);
    }
}
