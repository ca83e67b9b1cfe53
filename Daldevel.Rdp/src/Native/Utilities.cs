namespace Daldevel.Rdp.Native;

/// <summary>
/// Helpers for the 32-bit halves of the clipboard's 64-bit file sizes and times, and for file
/// names sent to the server.
/// </summary>
internal static class Utilities
{
    private static readonly char[] InvalidFileNameChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

    public static uint HighDWORD(ulong value) => (uint)(value >> 32);

    public static uint LowDWORD(ulong value) => (uint)(value & 0xFFFFFFFF);

    public static ulong MakeULONG(uint low, uint high) => ((ulong)high << 32) | low;

    /// <summary>
    /// A name the server can create: not empty, not "." or "..", and without the characters
    /// Windows refuses in a file name or any control character.
    /// </summary>
    public static bool IsValidFileNameComponent(string name)
    {
        if (string.IsNullOrEmpty(name) || name == "." || name == "..")
        {
            return false;
        }

        return name.IndexOfAny(InvalidFileNameChars) < 0 && !name.Any(char.IsControl);
    }
}
