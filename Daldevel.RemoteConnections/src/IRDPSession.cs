/*
 * Declares the contract for a remote desktop session. Callers configure it through SetSettings and
 * AddRedirectedDrive, open it with Connect, and send it keyboard, mouse, clipboard, focus,
 * synchronize and monitor-layout input. They read the remote screen through GetBuffer. The session
 * reports authentication, certificate checks, cursor changes, region updates, errors and
 * disconnection through the callback properties; their types are nullable, so any of them may be
 * left unset.
 */
using AppKit;

using System;

using Daldevel.Rdp;
using Daldevel.Rdp.Native;
using IOSurface;

namespace Daldevel.RemoteConnections;

public partial interface IRDPSession : IDisposable {
    bool Connected { get; }
    int Height { get; set; }
    bool Launched { get; }

    OnAuthentication? OnAuthentication { get; set; }
    OnConnectionLost? OnConnectionLost { get; set; }
    OnDefaultCursor? OnDefaultCursor { get; set; }
    OnDesktopSizeChanged? OnDesktopSizeChanged { get; set; }
    OnDisconnectionCompleted? OnDisconnectionCompleted { get; set; }
    OnError? OnError { get; set; }
    OnFreeCursor? OnFreeCursor { get; set; }
    /// <summary>
    /// Uses the same delegate type as OnAuthentication, so a gateway credential prompt also
    /// receives username, password and domain by reference and may rewrite them.
    /// </summary>
    OnAuthentication? OnGatewayAuthentication { get; set; }
    OnGatewayMessage? OnGatewayMessage { get; set; }
    OnNewCursor? OnNewCursor { get; set; }
    OnPinRequest? OnPinRequest { get; set; }
    OnPreAuthentication? OnPreAuthentication { get; set; }
    OnRegionUpdated? OnRegionUpdated { get; set; }
    OnServerClipboard? OnServerClipboard { get; set; }
    OnSetCursor? OnSetCursor { get; set; }
    OnUserNotification? OnUserNotification { get; set; }
    OnVerifyCertificate? OnVerifyCertificate { get; set; }
    OnVerifyX509Certificate? OnVerifyX509Certificate { get; set; }
    int Width { get; set; }

    void AddRedirectedDrive(string name, string path);
    void Close();
    uint Connect();
    void Disconnect();
    IMemoryBuffer GetBuffer();
    RdpError GetConnectionError();
    string GetErrorInfoString(int code);
    void SendClipboard(string text);
    bool SendFocusInEvent(short toggleStates);
    void SendKeyboardInput(int keyFlags, uint scancode);
    bool SendMonitorLayout(uint width, uint height, uint desktopScaleFactor, uint deviceScaleFactor);
    void SendMouseInput(int flags, int x, int y);
    bool SendSynchronizeEvent(uint flags);
    void SendUnicodeKeyboardInput(int unicode);
    void SetSettings(RDPSettings settings);
    void StartUpdateProcess();
}
