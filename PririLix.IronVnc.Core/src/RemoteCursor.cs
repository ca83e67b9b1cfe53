namespace PririLix.IronVnc.Core;

/// <summary>
/// The server-drawn cursor shape: straight (not premultiplied) RGBA rows from the top left, and the
/// hotspot within it.
/// </summary>
public sealed record RemoteCursor(int Width, int Height, int HotspotX, int HotspotY, byte[] Rgba);
