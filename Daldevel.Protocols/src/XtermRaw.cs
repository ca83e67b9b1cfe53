/*
 * Opens a raw network terminal session and forwards its native events as public events. Connect
 * creates a Raw object over the shared terminal and upper, and loads upper with every connection,
 * proxy, jump-host and authentication setting. It then starts the native connection. OnCallback
 * translates native callbacks into state changes and events, including interactive prompts and
 * selection data. connectionState goes Disconnected, Connecting, Connected and back as Connect and
 * the callbacks proceed.
 */
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols;

public class XtermRaw : Xterm
{
    Raw? raw = null;
    ConnectionState connectionState = ConnectionState.Disconnected;

    void RawInit()
    {
        RawCommonInit();
        // This default is later copied into upper.IsLogToTerminal by SetupRaw.
        LogToTerminal = true;
    }

    public XtermRaw(nint handle) : base(handle)
    {
        RawInit();
    }

    public XtermRaw(CoreGraphics.CGRect frameRect) : base(frameRect)
    {
        RawInit();
    }

    public XtermRaw()
    {
        RawInit();
    }

    ~XtermRaw()
    {
        Dispose(false);
    }

    public ConnectionState State => connectionState;

    public event EventHandler? Connected;
    public event EventHandler? Disconnected;
    public event InteractiveHandler? Interactive;

    public bool Connect()
    {
        // Only one Raw at a time: a repeat Connect returns false until the DISCONNECTED callback
        // clears raw.
        if (raw != null)
        {
            return false;
        }

        // The Raw object is built before SetupRaw writes this connection's values into upper.
        raw = new Raw(terminal, upper);
        SetupRaw(upper);
        SetupKeyMap();

        Reconfig(true);

        try
        {
            raw.Connect();
        }
        catch
        {
            // On a failed start, raw is cleared and the state stays unchanged, so Connect can be
            // retried.
            raw = null;
            return false;
        }

        connectionState = ConnectionState.Connecting;

        return true;
    }

    internal override Core.Upper CreateUpper()
    {
        return new Core.Upper(OnCallback);
    }

    public void Disconnect()
    {
        raw?.Disconnect();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            raw?.Disconnect();
        }

        base.Dispose(disposing);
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

            case Core.Callback.Method.TRANSFER_COMPLETED:
                OnTranferCompleted();
                break;

            case Core.Callback.Method.BELL:
                OnBell();
                break;

            case Core.Callback.Method.NEW_RECORD_DATA:
                OnNewRecordData();
                break;

            // Cursor changes from the session are applied only while the state is Connecting. Once
            // Connected, the cursor stays shown as OnConnected set it.
            case Core.Callback.Method.SHOW_CURSOR when connectionState == ConnectionState.Connecting:
                ShowCursor(((Core.CallbackShowCursor)args).IsEnabled);
                break;

            case Core.Callback.Method.SEQUENCE_COMPLETE:
                OnSequenceComplete(((Core.CallbackSequenceComplete)args).Result);
                break;

            case Core.Callback.Method.INTERACTIVE:
                OnInteractive(((Core.CallbackInteractive)args).Interactive);
                break;

            case Core.Callback.Method.ICON_NAME:
                string iconName = ((Core.CallbackIconName)args).Text;
                OnIconNameChange(iconName);
                break;

            case Core.Callback.Method.WINDOW_TITLE:
                string windowTitle = ((Core.CallbackWindowTitle)args).Text;
                OnWindowTitleChange(windowTitle);
                break;

            case Core.Callback.Method.SELECTION_DATA when args is Core.CallbackSelectionData selectionDataArgs:
                // Selection bytes arrive raw and are decoded as UTF-8 before they are handed on.
                string data = System.Text.Encoding.UTF8.GetString(selectionDataArgs.Data);
                OnSelectionData(data);
                break;

            case Core.Callback.Method.TERMINAL_REMOTE_RESIZE when args is Core.CallbackTerminalRemoteResize resizeCb:
                OnRemoteResize(new CellCount(resizeCb.Width, resizeCb.Height));
                break;

            case Core.Callback.Method.GET_CLIPBOARD:
                if (args is Core.CallbackGetClipboard getClipboardArgs)
                {
                    getClipboardArgs.Response = PlatformGetClipboard(getClipboardArgs.Index);
                }
                break;
        }
    }

    void OnConnected()
    {
        ShowCursor(true);

        connectionState = ConnectionState.Connected;
        Connected?.Invoke(this, EventArgs.Empty);
    }

    void OnDisconnected()
    {
        raw = null;
        connectionState = ConnectionState.Disconnected;
        ShowCursor(false);

        // Unlike the local and player views, this raises Disconnected on every DISCONNECTED
        // callback, with no once-only flag.
        Disconnected?.Invoke(this, EventArgs.Empty);
    }

    void OnInteractive(Interactive interactive)
    {
        Interactive?.Invoke(this, interactive);
    }

    void RawCommonInit()
    {
        // Defaults for a raw session: any IP family, the Telnet newline enabled, and local echo
        // forced on. Each of these is copied into upper by SetupRaw.
        InternetProtocol = NetworkFamilyHint.IPV_ANY;
        SendTelnetNewLine = true;
        LocalEcho = TriState.ForceOn;
    }

    void SetupRaw(Core.Upper upper)
    {
        // Clear first, so settings from an earlier connection, including jump hosts, do not carry
        // over.
        upper.Clear();

        // When no algorithms are selected, a new default SshAlgorithms is sent instead of null.
        upper.SetSshAlgorithms(SelectedAlgorithms ?? new SshAlgorithms());
        upper.SetString(Core.Upper.Config.AGENT_SOCKET, AgentSocket);
        upper.SetString(Core.Upper.Config.EXPECTED_PASSWORD_PROMPT_VALUE, ExpectedPasswordPrompt);
        upper.SetString(Core.Upper.Config.EXPECTED_USER_PROMPT_VALUE, ExpectedUserPrompt);
        upper.SetString(Core.Upper.Config.GSSAPI_SERVER_NAME, GssapiServerName);
        upper.SetString(Core.Upper.Config.HOST, Host);

        if (Jumps != null) {
            for (int i=0; i < Jumps.Length; i++) {
                // Each jump hop gets its own keys, made from the base id and the hop index by
                // Helper.IndexedId. For example, Jumps[1].Host goes under IndexedId(JUMP_HOST, 1).
                // Array order is therefore the order the hops are numbered.
                upper.SetString(Helper.IndexedId(Upper.Config.JUMP_HOST, i), Jumps[i].Host);
                upper.SetString(Helper.IndexedId(Upper.Config.JUMP_PASSWORD, i), Jumps[i].Password);
                upper.SetString(Helper.IndexedId(Upper.Config.JUMP_CERTIFICATE_DATA, i), Jumps[i].CertificateData);
                upper.SetString(Helper.IndexedId(Upper.Config.JUMP_KEY_FILE_PASSWORD, i), Jumps[i].KeyFilePassword);
                upper.SetString(Helper.IndexedId(Upper.Config.JUMP_KEY_FILE_PATH, i), Jumps[i].KeyFilePath);
                upper.SetString(Helper.IndexedId(Upper.Config.JUMP_KEY_DATA, i), Jumps[i].KeyData);
                upper.SetString(Helper.IndexedId(Upper.Config.JUMP_USER, i), Jumps[i].User);
                upper.SetValue(Helper.IndexedId(Upper.Config.JUMP_PORT, i), Jumps[i].Port);
            }
        }
        upper.SetString(Core.Upper.Config.PASSWORD, Password);
        upper.SetString(Core.Upper.Config.PIN, Pin);
        upper.SetString(Core.Upper.Config.PROXY_EXCLUSION, ProxyExclusion);
        upper.SetString(Core.Upper.Config.PROXY_HOST, ProxyHost);
        upper.SetString(Core.Upper.Config.PROXY_PASSWORD, ProxyPassword);
        upper.SetString(Core.Upper.Config.PROXY_USERNAME, ProxyUser);
        upper.SetString(Core.Upper.Config.CERTIFICATE_DATA, CertificateData);
        upper.SetString(Core.Upper.Config.KEY_FILE_PASSWORD, KeyFilePassword);
        upper.SetString(Core.Upper.Config.KEY_FILE_PATH, KeyFilePath);
        upper.SetString(Core.Upper.Config.KEY_DATA, KeyData);
        upper.SetString(Core.Upper.Config.PROXY_CONNECT_COMMAND, ProxyConnectCommand);
        upper.SetString(Core.Upper.Config.USER, User);

        upper.SetValue(Core.Upper.Config.COMPRESSION, Compression);
        upper.SetValue(Core.Upper.Config.TELNET_SEND_NEW_LINE, SendTelnetNewLine);
        upper.SetValue(Core.Upper.Config.TRUSTED_DELEGATE, GssapiDelegation);
        // Enum settings are passed as their long values.
        upper.SetValue(Core.Upper.Config.NETWORK_FAMILY_HINT, (long)InternetProtocol);

        // Authentication on the terminal is always on here, whatever InteractiveAuthOnTerminal
        // holds.
        upper.IsAuthOnTerminal = true;
        upper.IsLogToTerminal = LogToTerminal;
        upper.SetValue(Core.Upper.Config.TCP_DISABLE_NAGLE, TcpDisableNagle);
        upper.SetValue(Core.Upper.Config.PORT, Port);
        upper.SetValue(Core.Upper.Config.PROXY_ENABLED, !ProxyIncludeLocal);
        upper.SetValue(Core.Upper.Config.PROXY_TYPE_PORT, ProxyPort);
        upper.SetValue(Core.Upper.Config.PROXY_TYPE, (long)ProxyResolveHint);
        upper.SetValue(Core.Upper.Config.PROXY_TYPE_VALUE, (long)ProxyType);
        upper.SetValue(Core.Upper.Config.MINIMUM_DH_SIZE, MinimumDiffieHellmanSize);
        upper.SetValue(Core.Upper.Config.TCP_KEEP_ALIVE, TcpKeepAlive);
        upper.SetValue(Core.Upper.Config.TIMEOUT, Timeout);
        upper.SetValue(Core.Upper.Config.USE_AGENT, UseAgent);
        upper.SetValue(Core.Upper.Config.TRUSTED_GSSAPI_AUTHENTICATION, GssapiAuthentication);
        upper.SetValue(Core.Upper.Config.TRY_SMART_CARD_CERTIFICATE_AUTHENTICATION, TrySmartCardCertificateAuthentication);

        // SetupXterm runs last and adds the shared terminal settings on top of the connection
        // values.
        upper.VerboseLevel = VerboseLevel;
        SetupXterm(upper);
    }
}
