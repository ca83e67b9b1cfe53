namespace Daldevel.NativeSessions;

/// <summary>
/// The calls the program makes to the sandboxed helper (RDPClientProxyImplementation carries them over RPC).
/// </summary>
public interface IRDPClientProxy
{
    RDPConfiguration Configuration { get; set; }

    bool IsRunning { get; }

    int Height { get; set; }

    int Width { get; set; }

    RDPConnectionResult Connect();

    void Disconnect();

    void SendClipboard(string text);

    bool SendFocusInEvent(short toggleStates);

    void SendKeyboardInput(Gdk.Key key, Gdk.ModifierType state, uint keyValue, ushort hardwareKeycode, bool down);

    void SendKeyboardInput(uint scanCode, int flags);

    void SendKeyboardInput(uint hardwareKeycode, bool down);

    void SendKeyboardInput(char unicodeChar, bool down);

    void SendKeyboardInput(VirtualKeyCode vkCode, bool down);

    void SendMouseInput(int flags, int x, int y);

    bool SendMonitorLayout(uint width, uint height);

    bool SendMonitorLayout(uint targetWidth, uint targetHeight, uint desktopScaleFactor, uint deviceScaleFactor);

    void SendOnVirtualChannel(string channel, string data);

    void StartUpdateProcess();
}
