using System.Collections;

namespace Daldevel.Rdp.Native;

/// <summary>
/// A FileGroupDescriptorW sent to the server, with the local files it describes in the same
/// order, so a file contents request's list index names its file.
/// </summary>
internal class ClipboardBufferFileList : ClipboardBuffer, IEnumerable<string>
{
    private readonly List<string> files = new();

    private ClipboardBufferFileList(nint handle, uint length) : base(handle, length)
    {
    }

    public string this[int index] => files[index];

    public static new ClipboardBufferFileList Empty() => new(IntPtr.Zero, 0);

    public static new ClipboardBufferFileList WithLength(uint length) => new(Allocate(length), length);

    public void Add(string file) => files.Add(file);

    public IEnumerator<string> GetEnumerator() => files.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
