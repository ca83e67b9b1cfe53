using System.Runtime.InteropServices;

/// <summary>
/// One module description from a libvlc filter list (read from a Cursor node).
/// </summary>
internal class NativeEntry
{
    public unsafe NativeEntry(Cursor* node)
    {
        Name = Marshal.PtrToStringUTF8((nint)node->Head);
        ShortName = Marshal.PtrToStringUTF8((nint)node->Tail);
        LongName = Marshal.PtrToStringUTF8((nint)node->Mark);
        Help = Marshal.PtrToStringUTF8((nint)node->Anchor);
    }

    public string? Name { get; }
    public string? ShortName { get; }
    public string? LongName { get; }
    public string? Help { get; }
}
