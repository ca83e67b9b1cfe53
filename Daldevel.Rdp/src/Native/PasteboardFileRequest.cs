using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native;

/// <summary>
/// One file of a server's file list, fetched under its own stream id: its size first when the
/// list gave none, then its contents in ranges, each written to the local file as it arrives.
/// </summary>
internal sealed class PasteboardFileRequest : IDisposable
{
    private const uint ChunkSize = 1024 * 1024;
    private static readonly TimeSpan ResponseTimeout = TimeSpan.FromSeconds(30);
    private static int lastStreamId;

    private readonly Cliprdr cliprdr;
    private readonly AutoResetEvent responded = new(false);
    private FileStream stream;
    private bool responseOk;
    private ulong received;

    internal PasteboardFileRequest(Cliprdr cliprdr, uint listIndex, string path, ulong? size)
    {
        this.cliprdr = cliprdr;
        ListIndex = listIndex;
        Path = path;
        Size = size;
        StreamId = (uint)Interlocked.Increment(ref lastStreamId);
    }

    public uint StreamId { get; }

    public uint ListIndex { get; }

    public string Path { get; }

    public ulong? Size { get; private set; }

    /// <summary>
    /// Asks for the file and waits for each answer; false when the server refuses or does not
    /// answer in time.
    /// </summary>
    public bool Fetch()
    {
        if (Size is null && !Request(Cliprdr.CLIPRDR_FILECONTENTS_FLAG.FILECONTENTS_SIZE, 0, sizeof(ulong)))
        {
            return false;
        }

        using (stream = new FileStream(Path, FileMode.Create, FileAccess.Write))
        {
            while (received < Size)
            {
                if (!Request(Cliprdr.CLIPRDR_FILECONTENTS_FLAG.FILECONTENTS_RANGE, received, (uint)Math.Min(ChunkSize, Size.Value - received)))
                {
                    return false;
                }
            }
        }

        return true;
    }

    public ChannelError OnFileContentsResponse(CLIPRDR_FILE_CONTENTS_RESPONSE response)
    {
        responseOk = response.common.msgFlags == NativeRdp.Ffi.CB_RESPONSE_OK;

        if (responseOk && Size is null)
        {
            Size = (ulong)Marshal.ReadInt64(response.requestedData);
        }
        else if (responseOk && response.cbRequested > 0)
        {
            var data = new byte[response.cbRequested];
            Marshal.Copy(response.requestedData, data, 0, data.Length);
            stream.Write(data);
            received += response.cbRequested;
        }
        else
        {
            responseOk = false;
        }

        responded.Set();
        return ChannelError.Ok;
    }

    public void Dispose()
    {
        stream?.Dispose();
        responded.Dispose();
    }

    private bool Request(Cliprdr.CLIPRDR_FILECONTENTS_FLAG flag, ulong position, uint length)
    {
        var request = new CLIPRDR_FILE_CONTENTS_REQUEST
        {
            common = new() { msgType = (short)Cliprdr.MessageType.CB_FILECONTENTS_REQUEST },
            streamId = StreamId,
            listIndex = ListIndex,
            dwFlags = (uint)flag,
            nPositionLow = Utilities.LowDWORD(position),
            nPositionHigh = Utilities.HighDWORD(position),
            cbRequested = length,
        };

        return cliprdr.SendFileContentsRequest(request) == 0u && responded.WaitOne(ResponseTimeout) && responseOk;
    }
}
