using System;

namespace Daldevel.NativeSessions;

// The callbacks an RDP session hands on to its control (RDPControl, EmbeddedRDPView); the sandboxed session gets
// them from the helper through RDPServerProxy, whose members carry the same arguments.

/// <summary>
/// Returns true once the ref arguments hold the credentials to use.
/// </summary>
public delegate bool OnAuthentication(ref string username, ref string password, ref string domain);

public delegate bool OnVerifyRDPX509Certificate(string data, string hostname, short port, uint flags);

public delegate void ServerClipboardChanged(string text);

public delegate void DesktopSizeChanged(int width, int height);

public delegate void OnDisconnectionCompleted();

public delegate void ErrorCodeReceived(int code);

public delegate void RegionUpdated(int x, int y, int width, int height);

/// <summary>
/// The cursor image is 4 bytes per pixel at data, registered under id until OnFreeCursor.
/// </summary>
public delegate void OnNewCursor(long id, IntPtr data, uint x, uint y, uint w, uint h, uint hotX, uint hotY);

/// <summary>
/// Returns the data pointer that OnNewCursor registered under the same id.
/// </summary>
public delegate IntPtr OnFreeCursor(long id);

public delegate void OnSetCursor(long id);

public delegate void OnDefaultCursor();

public delegate void ChannelDataReceived(string channel, string message);
