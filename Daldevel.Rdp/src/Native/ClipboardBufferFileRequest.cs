using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Daldevel.Rdp.Native;

/// <summary>
/// The files a server's FileGroupDescriptorW offers, as a property list of the local paths they
/// are fetched to (the pasteboard's file names type), with the container that fetches them.
/// </summary>
internal class ClipboardBufferFileRequest : ClipboardBuffer
{
    private ClipboardBufferFileRequest(nint handle, uint length, PasteboardFileRequestContainer container) : base(handle, length)
    {
        FileRequestContainer = container;
    }

    public PasteboardFileRequestContainer FileRequestContainer { get; }

    /// <summary>
    /// Fails when the data is shorter than its count of descriptors says, or a name has a part
    /// that is no valid file name (such as ".."), so nothing is written outside the folder the
    /// files are fetched to.
    /// </summary>
    public static bool TryFromFileGroupDescriptor(nint data, uint size, Cliprdr cliprdr, out ClipboardBufferFileRequest request)
    {
        request = null;
        var descriptorSize = Marshal.SizeOf<CLIPRDR_FILEDESCRIPTOR>();

        if (data == IntPtr.Zero || size < sizeof(uint))
        {
            return false;
        }

        var count = (uint)Marshal.ReadInt32(data);
        if (count == 0 || (ulong)sizeof(uint) + (ulong)count * (ulong)descriptorSize > size)
        {
            return false;
        }

        var directory = Path.Combine(Path.GetTempPath(), "Daldevel.Rdp", Guid.NewGuid().ToString("N"));
        var files = new List<(string name, CLIPRDR_FILEDESCRIPTOR descriptor)>();

        for (var i = 0; i < count; i++)
        {
            var descriptor = Marshal.PtrToStructure<CLIPRDR_FILEDESCRIPTOR>(data + sizeof(uint) + i * descriptorSize);
            var name = Encoding.Unicode.GetString(descriptor.fileName).TrimFromZero();

            if (!name.Split('\\').All(Utilities.IsValidFileNameComponent))
            {
                return false;
            }

            files.Add((name, descriptor));
        }

        var container = new PasteboardFileRequestContainer(cliprdr, directory, files);

        var plist = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><array>");
        foreach (var (name, _) in files.Where(f => !f.name.Contains('\\')))
        {
            plist.Append("<string>").Append(SecurityElement.Escape(Path.Combine(directory, name))).Append("</string>");
        }

        var bytes = Encoding.UTF8.GetBytes(plist.Append("</array></plist>").ToString());
        request = new ClipboardBufferFileRequest(Allocate((uint)bytes.Length), (uint)bytes.Length, container);
        Marshal.Copy(bytes, 0, request.Handle, bytes.Length);
        return true;
    }
}
