namespace PririLix.IronVnc.Core;

/// <summary>
/// VNC clipboard data format.
/// </summary>
public enum VncClipboardFormat
{
    /// <summary>
    /// Explicit values fix the numbers used when a format is stored or cast; do not renumber them.
    /// </summary>
    Text = 0,
    Rtf = 1,
    Html = 2,
    Bitmap = 3,
}
