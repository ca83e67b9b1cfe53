namespace Daldevel.Rdp.Native;

/// <summary>
/// Fetches the files of a server's file list into one local folder: folders are created, and
/// each file is asked for in ranges, one request at a time.
/// </summary>
internal sealed class PasteboardFileRequestContainer : IDisposable
{
    private readonly List<PasteboardFileRequest> requests = new();
    private readonly List<string> folders = new();

    internal PasteboardFileRequestContainer(Cliprdr cliprdr, string directory, IEnumerable<(string name, CLIPRDR_FILEDESCRIPTOR descriptor)> files)
    {
        Directory = directory;
        uint index = 0;

        foreach (var (name, descriptor) in files)
        {
            var path = Path.Combine(directory, name.Replace('\\', Path.DirectorySeparatorChar));

            if ((descriptor.fileAttributes & NativeRdp.Ffi.FILE_ATTRIBUTE_DIRECTORY) != 0)
            {
                folders.Add(path);
            }
            else
            {
                ulong? size = (descriptor.flags & NativeRdp.Ffi.FD_FILESIZE) != 0
                    ? Utilities.MakeULONG(descriptor.fileSizeLow, descriptor.fileSizeHigh)
                    : null;
                requests.Add(new PasteboardFileRequest(cliprdr, index, path, size));
            }

            index++;
        }
    }

    public string Directory { get; }

    public IEnumerable<PasteboardFileRequest> Requests => requests;

    /// <summary>
    /// Returns when every file is fetched, or at the first that fails.
    /// </summary>
    public bool Init()
    {
        System.IO.Directory.CreateDirectory(Directory);
        folders.ForEach(folder => System.IO.Directory.CreateDirectory(folder));

        return requests.All(request => request.Fetch());
    }

    public void Dispose()
    {
        requests.ForEach(request => request.Dispose());
    }
}
