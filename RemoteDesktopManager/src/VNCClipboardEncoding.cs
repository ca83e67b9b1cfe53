namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The text encoding of the clipboard that a VNC session exchanges with the server.
    /// </summary>
    public enum VNCClipboardEncoding
    {
        Raw,
        ASCII,
        UTF7,
        UTF8,
        UTF32,
        Unicode,
        BigEndianUnicode,
    }
}
