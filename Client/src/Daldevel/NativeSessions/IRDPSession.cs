namespace Daldevel.NativeSessions;

/// <summary>
/// An RDP session as RDPControl drives it, in this process or in the sandboxed helper (SandboxedRDPSession).
/// </summary>
public interface IRDPSession
{
    bool IsRunning { get; }

    RDPConfiguration Configuration { get; set; }

    IMemoryBuffer MemoryBuffer { get; }

    OnAuthentication OnAuthentication { get; set; }

    OnVerifyRDPX509Certificate OnVerifyRDPX509Certificate { get; set; }

    OnDefaultCursor OnDefaultCursor { get; set; }

    OnDisconnectionCompleted OnDisconnectionCompleted { get; set; }

    DesktopSizeChanged OnDesktopSizeChanged { get; set; }

    OnFreeCursor OnFreeCursor { get; set; }

    ErrorCodeReceived ErrorCodeReceived { get; set; }

    OnNewCursor OnNewCursor { get; set; }

    OnSetCursor OnSetCursor { get; set; }

    RegionUpdated OnRegionUpdated { get; set; }

    ServerClipboardChanged ServerClipboardChanged { get; set; }

    ChannelDataReceived OnChannelDataReceived { get; set; }

    int Width { get; set; }

    int Height { get; set; }

    RDPConnectionResult Connect();

    void Disconnect();

    void StartUpdateProcess();

    bool SendFocusInEvent(short toggleStates);

    void SendKeyboardInput(Gdk.Key key, Gdk.ModifierType state, uint keyValue, ushort hardwareKeycode, bool down);

    void SendKeyboardInput(uint scanCode, int flags);

    void SendKeyboardInput(uint hardwareKeycode, bool down);

    void SendKeyboardInput(VirtualKeyCode vkCode, bool down);

    void SendKeyboardInput(char unicodeChar, bool down);

    void SendKeyboardInput(char unicodeChar);

    void SendMouseInput(int flags, int x, int y);

    void SendClipboard(string text);

    void SendOnVirtualChannel(string channelName, string data);

    bool SendMonitorLayout(uint width, uint height);

    bool SendMonitorLayout(uint targetWidth, uint targetHeight, uint desktopScaleFactor, uint deviceScaleFactor);
}
