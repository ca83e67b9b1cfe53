/*
 * Runs an RDP session with the client in a separate sandboxed process driven through RDPProcess.
 * The constructor launches that process and throws if it does not register. Outgoing input,
 * commands, size and configuration then go through the RPC client proxy, while event callbacks are
 * stored on the server proxy the child calls. The frame buffer is shared memory named by the
 * process ID and sized width × height × 4 bytes. It is created after a successful Connect and
 * replaced on each desktop size change.
 */
using System;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.NativeSessions;

public class SandboxedRDPSession : IRDPSession
{
    /// <summary>
    /// Set by Disconnect and never cleared, so later process loss is not reported as an error.
    /// </summary>
    private bool disconnecting;

    private RDPProcess process;

    /// <summary>
    /// Holds the caller's handler, because the server proxy gets InternalDesktopSizeChanged instead
    /// so the buffer can be resized first.
    /// </summary>
    private DesktopSizeChanged localDesktopSizeChangedCallback { get; set; }

    public SandboxedRDPSession()
    {
        Initialize();
    }

    /// <summary>
    /// Connected is checked first, so the proxy is never queried once the process is gone.
    /// </summary>
    public bool IsRunning => process.Connected && process.ClientProxy.IsRunning;

    public RDPConfiguration Configuration { get => process.ClientProxy.Configuration; set => process.ClientProxy.Configuration = value; }

    public IMemoryBuffer MemoryBuffer { get; private set; }

    public OnAuthentication OnAuthentication { get => process.ServerProxy.OnAuthenticationCallback; set => process.ServerProxy.OnAuthenticationCallback = value; }

    public OnVerifyRDPX509Certificate OnVerifyRDPX509Certificate { get => process.ServerProxy.OnVerifyRdpx509CertificateCallback; set => process.ServerProxy.OnVerifyRdpx509CertificateCallback = value; }

    public OnDefaultCursor OnDefaultCursor { get => process.ServerProxy.DefaultCursorCallback; set => process.ServerProxy.DefaultCursorCallback = value; }

    public OnDisconnectionCompleted OnDisconnectionCompleted { get => process.ServerProxy.DisconnectionCompletedCallback; set => process.ServerProxy.DisconnectionCompletedCallback = value; }

    /// <summary>
    /// Setting even null installs the internal handler, so the buffer is still resized on size
    /// changes.
    /// </summary>
    public DesktopSizeChanged OnDesktopSizeChanged { get => localDesktopSizeChangedCallback; set { localDesktopSizeChangedCallback = value; process.ServerProxy.DesktopSizeChangedCallback = InternalDesktopSizeChanged; } }

    public OnFreeCursor OnFreeCursor { get => process.ServerProxy.FreeCursorCallback; set => process.ServerProxy.FreeCursorCallback = value; }

    public ErrorCodeReceived ErrorCodeReceived { get => process.ServerProxy.ErrorCodeReceivedCallback; set => process.ServerProxy.ErrorCodeReceivedCallback = value; }

    public OnNewCursor OnNewCursor { get => process.ServerProxy.NewCursorCallback; set => process.ServerProxy.NewCursorCallback = value; }

    public OnSetCursor OnSetCursor { get => process.ServerProxy.SetCursorCallback; set => process.ServerProxy.SetCursorCallback = value; }

    public RegionUpdated OnRegionUpdated { get => process.ServerProxy.RegionUpdatedCallback; set => process.ServerProxy.RegionUpdatedCallback = value; }

    public ServerClipboardChanged ServerClipboardChanged { get => process.ServerProxy.ClipboardUpdatedCallback; set => process.ServerProxy.ClipboardUpdatedCallback = value; }

    public ChannelDataReceived OnChannelDataReceived { get => process.ServerProxy.ChannelDataReceivedCallback; set => process.ServerProxy.ChannelDataReceivedCallback = value; }

    public int Width { get => process.ClientProxy.Width; set => process.ClientProxy.Width = value; }

    public int Height { get => process.ClientProxy.Height; set => process.ClientProxy.Height = value; }

    public void Close()
    {
        if (process.Connected)
        {
            // Disconnect is sent before the kill so the child can end the RDP session; when not
            // connected, Close does nothing.
            process.ClientProxy.Disconnect();
            process.Stop();
        }
    }

    public bool SendMonitorLayout(uint targetWidth, uint targetHeight, uint desktopScaleFactor, uint deviceScaleFactor)
    {
        return process.ClientProxy.SendMonitorLayout(targetWidth, targetHeight, desktopScaleFactor, deviceScaleFactor);
    }

    public RDPConnectionResult Connect()
    {
        var res = process.ClientProxy.Connect();

        if (res.Succesful)
        {
            // Width and Height are fetched through the proxy; 1920×1080 gives 8,294,400 bytes.
            MemoryBuffer = SharedMemoryBuffer.NewInstanceRead(process.ID, Width * Height * 4);
        }

        return res;
    }

    public void Disconnect()
    {
        disconnecting = true;
        Close();
    }

    public void StartUpdateProcess()
    {
        process.ClientProxy.StartUpdateProcess();
    }

    public bool SendFocusInEvent(short toggleStates)
    {
        return process.ClientProxy.SendFocusInEvent(toggleStates);
    }

    public void SendKeyboardInput(Gdk.Key key, Gdk.ModifierType state, uint keyValue, ushort hardwareKeycode, bool down)
    {
        process.ClientProxy.SendKeyboardInput(key, state, keyValue, hardwareKeycode, down);
    }

    public void SendKeyboardInput(uint scanCode, int flags)
    {
        process.ClientProxy.SendKeyboardInput(scanCode, flags);
    }

    public void SendKeyboardInput(uint hardwareKeycode, bool down)
    {
        process.ClientProxy.SendKeyboardInput(hardwareKeycode, down);
    }

    public void SendKeyboardInput(VirtualKeyCode vkCode, bool down)
    {
        process.ClientProxy.SendKeyboardInput(vkCode, down);
    }

    public void SendKeyboardInput(char unicodeChar, bool down)
    {
        process.ClientProxy.SendKeyboardInput(unicodeChar, down);
    }

    /// <summary>
    /// Sends a press followed by a release of the same character.
    /// </summary>
    public void SendKeyboardInput(char unicodeChar)
    {
        process.ClientProxy.SendKeyboardInput(unicodeChar, down: true);
        process.ClientProxy.SendKeyboardInput(unicodeChar, down: false);
    }

    public void SendMouseInput(int flags, int x, int y)
    {
        process.ClientProxy.SendMouseInput(flags, x, y);
    }

    public void SendClipboard(string text)
    {
        process.ClientProxy.SendClipboard(text);
    }

    public void SendOnVirtualChannel(string channelName, string data)
    {
        process.ClientProxy.SendOnVirtualChannel(channelName, data);
    }

    public bool SendMonitorLayout(uint width, uint height)
    {
        return process.ClientProxy.SendMonitorLayout(width, height);
    }

    private void ConnectionStatusChanged(object sender, EventArgs e)
    {
        if (!process.Connected && !disconnecting)
        {
            // Raised only for loss the caller did not ask for, through whatever ErrorCodeReceived
            // callback is set on the server proxy.
            ErrorCodeReceived?.Invoke(0x1BADB002);
        }
    }

    private void Initialize()
    {
        // The status callback is set before Launch, so an exit during launch is already reported.
        process = new RDPProcess
                  {
                      OnConnectionStatusChangeCallback =
                          new ExternalProcess.ConnectionStatusChangeCallback(ConnectionStatusChanged)
                  };

        if (!process.Launch())
        {
            throw new Exception("Failed to initialise RDP client");
        }
    }

    private void InternalDesktopSizeChanged(int width, int height)
    {
        var oldBuffer = MemoryBuffer;
        // The new buffer is in place before the callback runs; the old one is disposed only after
        // the callback returns.
        MemoryBuffer = SharedMemoryBuffer.NewInstanceRead(process.ID, width * height * 4);
        localDesktopSizeChangedCallback?.Invoke(width, height);

        if (oldBuffer != null)
        {
            oldBuffer.Dispose();
        }
    }
}
