using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Tie.FreeRdp;

namespace Daldevel.NativeSessions;

/// <summary>
/// IRDPSession run in this process over the RDP engine (libDaldevelRDP, bound by Tie's NativeFreeRdp). The frame
/// buffer is shared memory the engine creates under the session's id; StartUpdateProcess pumps the engine's events
/// on a thread of its own until the engine asks to disconnect.
/// </summary>
public class RDPSession : IRDPSession
{
    private readonly string id = Guid.NewGuid().ToString("N");

    private IntPtr instance;

    private IntPtr buffer;

    private Thread updateThread;

    // The engine keeps raw function pointers: the delegates stay referenced for the session's life.
    private NativeFreeRdp.AuthenticateCallback authenticateCallback;
    private NativeFreeRdp.ClipboardUpdateCallback clipboardUpdateCallback;
    private NativeFreeRdp.DesktopSizeChangedCallback desktopSizeChangedCallback;
    private NativeFreeRdp.ErrorCallback errorCallback;
    private NativeFreeRdp.RegionUpdatedCallback regionUpdatedCallback;
    private NativeFreeRdp.VerifyX509CertificateCallback verifyX509CertificateCallback;
    private NativeFreeRdp.NewCursorCallback newCursorCallback;
    private NativeFreeRdp.FreeCursorCallback freeCursorCallback;
    private NativeFreeRdp.SetCursorCallback setCursorCallback;
    private NativeFreeRdp.DefaultCursorCallback defaultCursorCallback;

    public bool IsRunning => instance != IntPtr.Zero && (updateThread?.IsAlive ?? false);

    public RDPConfiguration Configuration { get; set; }

    public IMemoryBuffer MemoryBuffer { get; private set; }

    public OnAuthentication OnAuthentication { get; set; }

    public OnVerifyRDPX509Certificate OnVerifyRDPX509Certificate { get; set; }

    public OnDefaultCursor OnDefaultCursor { get; set; }

    public OnDisconnectionCompleted OnDisconnectionCompleted { get; set; }

    public DesktopSizeChanged OnDesktopSizeChanged { get; set; }

    public OnFreeCursor OnFreeCursor { get; set; }

    public ErrorCodeReceived ErrorCodeReceived { get; set; }

    public OnNewCursor OnNewCursor { get; set; }

    public OnSetCursor OnSetCursor { get; set; }

    public RegionUpdated OnRegionUpdated { get; set; }

    public ServerClipboardChanged ServerClipboardChanged { get; set; }

    public ChannelDataReceived OnChannelDataReceived { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    public RDPConnectionResult Connect()
    {
        var configuration = Configuration;
        instance = NativeFreeRdp.CreateInstance();

        if (instance == IntPtr.Zero)
        {
            return new RDPConnectionResult { Succesful = false, ErrorCode = int.MaxValue };
        }

        CreateBuffer(Width, Height);
        NativeFreeRdp.SetPaths(instance, Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        NativeFreeRdp.SetConsoleMode(instance, configuration.UseConsoleMode, configuration.UseRestrictAdminMode);

        if (!string.IsNullOrEmpty(configuration.LoadBalancingInfo))
        {
            NativeFreeRdp.SetLoadBalanceInfo(instance, configuration.LoadBalancingInfo);
        }

        NativeFreeRdp.SetRedirectClipboard(instance, configuration.RedirectClipboard);
        // The security layers allowed, as flags: standard RDP 1, TLS 2, NLA 4.
        int security = (configuration.UseRDP ? 1 : 0) | (configuration.UseTLS ? 2 : 0) | (configuration.UseNLA ? 4 : 0);
        NativeFreeRdp.SetConnectionInfo(instance, configuration.Host ?? string.Empty, configuration.Username ?? string.Empty, configuration.Password ?? string.Empty,
            configuration.Domain ?? string.Empty, (uint)Width, (uint)Height, (uint)(configuration.ScreenColor > 0 ? configuration.ScreenColor : 32),
            (uint)configuration.Port, configuration.CodecLevel, security);

        if (!string.IsNullOrEmpty(configuration.PreConnectionBlob))
        {
            NativeFreeRdp.SetHyperVInfo(instance, configuration.PreConnectionBlob);
        }

        NativeFreeRdp.SetPerformanceFlags(instance, configuration.DisableWallpaper, configuration.AllowFontSmoothing, configuration.AllowDesktopComposition,
            configuration.EnableBitmapCache, configuration.DisableFullWindowDrag, configuration.DisableMenuAnims, configuration.DisableThemes);
        NativeFreeRdp.SetKeyboardLayout(instance, configuration.KeyboardLayoutID);
        NativeFreeRdp.SetRedirectAllDrives(instance, configuration.RedirectAllDrives);
        NativeFreeRdp.SetRedirectHomeDrive(instance, configuration.RedirectHomeFolder);

        if (configuration.RedirectSpecificFolders && configuration.RedirectedDrives != null)
        {
            foreach (var path in configuration.RedirectedDrives)
            {
                NativeFreeRdp.RedirectDrive(instance, Path.GetFileName(path.TrimEnd('/')), path);
            }
        }

        NativeFreeRdp.SetRedirectAudio(instance, configuration.RedirectAudio, configuration.RedirectAudioCapture);

        authenticateCallback = (IntPtr context, ref string username, ref string password, ref string domain) =>
            OnAuthentication?.Invoke(ref username, ref password, ref domain) ?? false;
        clipboardUpdateCallback = (context, data, length) => ServerClipboardChanged?.Invoke(Marshal.PtrToStringUni(data, length));
        desktopSizeChangedCallback = DesktopSizeChangedCallback;
        errorCallback = (context, code) => ErrorCodeReceived?.Invoke(code);
        regionUpdatedCallback = (context, x, y, width, height) => OnRegionUpdated?.Invoke(x, y, width, height);
        verifyX509CertificateCallback = (context, data, length, hostname, port, flags) =>
            OnVerifyRDPX509Certificate?.Invoke(Marshal.PtrToStringAnsi(data, length), hostname, (short)port, flags) == true ? 1 : 0;
        newCursorCallback = (context, cursorId, data, x, y, w, h, hotX, hotY) => OnNewCursor?.Invoke(cursorId, data, (uint)x, (uint)y, (uint)w, (uint)h, (uint)hotX, (uint)hotY);
        freeCursorCallback = (context, cursorId) => OnFreeCursor?.Invoke(cursorId) ?? IntPtr.Zero;
        setCursorCallback = (context, cursorId) => OnSetCursor?.Invoke(cursorId);
        defaultCursorCallback = context => OnDefaultCursor?.Invoke();

        NativeFreeRdp.SetOnAuthenticate(instance, authenticateCallback);
        NativeFreeRdp.SetOnGatewayAuthenticate(instance, authenticateCallback);
        NativeFreeRdp.SetOnClipboardUpdate(instance, clipboardUpdateCallback);
        NativeFreeRdp.SetOnDesktopSizeChanged(instance, desktopSizeChangedCallback);
        NativeFreeRdp.SetOnError(instance, errorCallback);
        NativeFreeRdp.SetOnRegionUpdated(instance, regionUpdatedCallback);
        NativeFreeRdp.SetOnVerifyX509Certificate(instance, verifyX509CertificateCallback);
        NativeFreeRdp.SetOnCursorNotifications(instance, newCursorCallback, freeCursorCallback, setCursorCallback, defaultCursorCallback);

        if (!string.IsNullOrEmpty(configuration.GatewayHostname))
        {
            NativeFreeRdp.SetGatewaySettings(instance, configuration.GatewayHostname, configuration.GatewayPort, configuration.GatewayUsername ?? string.Empty,
                configuration.GatewayPassword ?? string.Empty, configuration.GatewayDomain ?? string.Empty, configuration.GatewayBypassLocal);
        }

        if (NativeFreeRdp.Connect(instance) <= 0)
        {
            // The error is read before the instance is freed, since it is read from that instance.
            int code = NativeFreeRdp.GetLastError(instance);
            NativeFreeRdp.FreeInstance(instance);
            instance = IntPtr.Zero;
            return new RDPConnectionResult { Succesful = false, ErrorCode = code != 0 ? code : int.MaxValue };
        }

        return new RDPConnectionResult { Succesful = true };
    }

    public void Disconnect()
    {
        if (instance != IntPtr.Zero)
        {
            NativeFreeRdp.Disconnect(instance);
        }
    }

    public void StartUpdateProcess()
    {
        updateThread = new Thread(() =>
        {
            while (!NativeFreeRdp.ShallDisconnect(instance))
            {
                NativeFreeRdp.WaitForSingleObject(instance);

                if (NativeFreeRdp.CheckEventHandles(instance, buffer) <= 0)
                {
                    break;
                }
            }

            NativeFreeRdp.FreeInstance(instance);
            instance = IntPtr.Zero;
            NativeFreeRdp.DestroySharedBuffer(id);
            OnDisconnectionCompleted?.Invoke();
        }) { IsBackground = true, Name = "RDP session" };
        updateThread.Start();
    }

    /// <summary>
    /// On focus the engine sends the local lock keys' state.
    /// </summary>
    public bool SendFocusInEvent(short toggleStates)
    {
        NativeFreeRdp.SyncToggleKeys(instance);
        return true;
    }

    public void SendKeyboardInput(Gdk.Key key, Gdk.ModifierType state, uint keyValue, ushort hardwareKeycode, bool down)
    {
        NativeFreeRdp.SendKeyEvent(instance, hardwareKeycode, down);
    }

    public void SendKeyboardInput(uint scanCode, int flags)
    {
        NativeFreeRdp.SendScanCode(instance, flags, scanCode);
    }

    public void SendKeyboardInput(uint hardwareKeycode, bool down)
    {
        NativeFreeRdp.SendKeyEvent(instance, (int)hardwareKeycode, down);
    }

    public void SendKeyboardInput(VirtualKeyCode vkCode, bool down)
    {
        NativeFreeRdp.SendVirtualKeyCode(instance, (int)vkCode, down);
    }

    /// <summary>
    /// A character is sent once, as it is pressed.
    /// </summary>
    public void SendKeyboardInput(char unicodeChar, bool down)
    {
        if (down)
        {
            NativeFreeRdp.SendUnicode(instance, unicodeChar);
        }
    }

    public void SendKeyboardInput(char unicodeChar)
    {
        NativeFreeRdp.SendUnicode(instance, unicodeChar);
    }

    public void SendMouseInput(int flags, int x, int y)
    {
        NativeFreeRdp.SendCursorEvent(instance, x, y, flags);
    }

    public void SendClipboard(string text)
    {
        NativeFreeRdp.SendClipboard(instance, text, text.Length);
    }

    /// <summary>
    /// The engine binding has no virtual channel entry: the data is not sent.
    /// </summary>
    public void SendOnVirtualChannel(string channelName, string data)
    {
    }

    /// <summary>
    /// The engine binding has no display control entry: no layout is sent, and false says so.
    /// </summary>
    public bool SendMonitorLayout(uint width, uint height)
    {
        return false;
    }

    public bool SendMonitorLayout(uint targetWidth, uint targetHeight, uint desktopScaleFactor, uint deviceScaleFactor)
    {
        return NativeFreeRdp.SetScaleFactor(instance, desktopScaleFactor, deviceScaleFactor) && SendMonitorLayout(targetWidth, targetHeight);
    }

    private void CreateBuffer(int width, int height)
    {
        // 4 bytes per pixel: the engine creates the shared object, this side maps it by the same name.
        buffer = NativeFreeRdp.CreateSharedBuffer(id, width * height * 4);
        MemoryBuffer = SharedMemoryBuffer.NewInstanceRead(id, width * height * 4);
    }

    private IntPtr DesktopSizeChangedCallback(IntPtr context, int width, int height)
    {
        var oldBuffer = MemoryBuffer;
        Width = width;
        Height = height;
        NativeFreeRdp.DestroySharedBuffer(id);
        CreateBuffer(width, height);
        OnDesktopSizeChanged?.Invoke(width, height);
        oldBuffer?.Dispose();
        return buffer;
    }
}
