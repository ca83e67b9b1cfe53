/*
 * Runs an SFTP client session over SSH. It connects or reuses an SSH connection, starts the sftp
 * subsystem and negotiates protocol version 3, then serves work posted from outside through three
 * queues. The public methods such as Get, Put, Copy and QueryList only enqueue transfers.
 * DoQuickAsync, DoDetectAsync and DoOperationAsync each drain one queue and report every finished
 * transfer back to the Upper object. All three loops share one Channel, which numbers each
 * request, registers a waiter under that id before sending, and routes replies from a background
 * read loop, so reads and writes can be pipelined. Remote copies and server detection use a
 * separate shell channel, and teardown posts a plain Transfer on every queue to stop the loops.
 */
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Holds the per-session state shared by the three queue loops: the detected server type, the home
/// directory and the progress throttle tick.
/// </summary>
internal class Sftp
{
    /// <summary>
    /// Weight of the newest reply interval in the moving average that GetItemAsync keeps; invAlpha
    /// weights the old average, and the two must sum to 1.
    /// </summary>
    const float alpha = 0.25f;
    const float invAlpha = 0.75f;

    /// <summary>
    /// Path the server returns for "." right after connecting; it is left null when that request
    /// fails, and GetHomeDir then returns an empty string.
    /// </summary>
    string? homeDir;

    /// <summary>
    /// Minimum milliseconds between intermediate progress reports from SignalProgress; final
    /// reports ignore it.
    /// </summary>
    const int PROGRESS_INTERVAL = 250;
    /// <summary>
    /// Bytes asked for by each read request and sent by each write request; a 70000-byte file is
    /// read as 30000, 30000 and 10000.
    /// </summary>
    const int TRANSFER_SIZE = 30000;

    /// <summary>
    /// Tick of the last progress report; one field for all transfers, since every report goes
    /// through SignalProgress.
    /// </summary>
    long lastTransferProgress;

    /// <summary>
    /// Set once per session in DoSessionAsync from settings or detection, and used to pick shell
    /// syntax in AppendPathToRequest and CopyItemAsync.
    /// </summary>
    ServerType serverType;
    /// <summary>
    /// Shell setting read at session start; when present, the command channel is built with it.
    /// </summary>
    string? shell;
    /// <summary>
    /// Owner that supplies settings, cancellation tokens and logging, and receives progress,
    /// results and completed transfers.
    /// </summary>
    readonly Upper upper;
    /// <summary>
    /// Conflict-check transfers, drained by DoDetectAsync.
    /// </summary>
    readonly AsyncFifo<Transfer> detectQueue = new AsyncFifo<Transfer>();
    /// <summary>
    /// Long transfers (get, put, copy, move, delete, memory transfers and resumes), run one at a
    /// time by DoOperationAsync.
    /// </summary>
    readonly AsyncFifo<Transfer> operationQueue = new AsyncFifo<Transfer>();
    /// <summary>
    /// Short requests (list, rename, new directory, shell command) with their own loop, so they do
    /// not wait behind a long transfer on the operation queue.
    /// </summary>
    readonly AsyncFifo<Transfer> quickQueue = new AsyncFifo<Transfer>();

    /// <summary>
    /// Isolates the file-type bits of the permissions word so Attributes and GetRemoteFileTypeAsync
    /// can compare them with the type constants.
    /// </summary>
    const int SFTP_TYPE_MASK = 0xF000;
    const int SFTP_TYPE_PIPE = 10000; // S_IFIFO 0010000 named pipe (fifo)
    const int SFTP_TYPE_CHAR_SPECIAL = 20000; // S_IFCHR 0020000 character special
    const int SFTP_TYPE_DIR = 0x4000; // S_IFDIR 0040000 directory
    const int SFTP_TYPE_BLOCK_SPECIAL = 60000; // S_IFBLK 0060000 block special
    const int SFTP_TYPE_REGULAR = 0x8000; // S_IFREG 0100000 regular
    const int SFTP_TYPE_LINK = 0xA000; // S_IFLNK 0120000 symbolic link
    const int SFTP_TYPE_SOCKET = 140000; // S_IFSOCK 0140000 socket

    /// <summary>
    /// Request packet types, written as the first byte of each request body.
    /// </summary>
    const int SSH_FXP_INIT = 1;
    const int SSH_FXP_VERSION = 2;
    const int SSH_FXP_OPEN = 3;
    const int SSH_FXP_CLOSE = 4;
    const int SSH_FXP_READ = 5;
    const int SSH_FXP_WRITE = 6;
    const int SSH_FXP_LSTAT = 7;
    const int SSH_FXP_FSTAT = 8;
    const int SSH_FXP_SETSTAT = 9;
    const int SSH_FXP_FSETSTAT = 10;
    const int SSH_FXP_OPENDIR = 11;
    const int SSH_FXP_READDIR = 12;
    const int SSH_FXP_REMOVE = 13;
    const int SSH_FXP_MKDIR = 14;
    const int SSH_FXP_RMDIR = 15;
    const int SSH_FXP_REALPATH = 16;
    const int SSH_FXP_STAT = 17;
    const int SSH_FXP_RENAME = 18;
    const int SSH_FXP_READLINK = 19;
    const int SSH_FXP_SYMLINK = 20;

    /// <summary>
    /// Reply packet types; after the read loop runs, the type sits at reply[0] and the request id
    /// at bytes 1 to 4.
    /// </summary>
    const int SSH_FXP_STATUS = 101;
    const int SSH_FXP_HANDLE = 102;
    const int SSH_FXP_DATA = 103;
    const int SSH_FXP_NAME = 104;
    const int SSH_FXP_ATTRS = 105;

    const int SSH_FXP_EXTENDED = 200;
    const int SSH_FXP_EXTENDED_REPLY = 201;

    /// <summary>
    /// Status codes carried at offset 5 of a STATUS reply; FailCodeFromSftpError turns them into
    /// CompletionCode values.
    /// </summary>
    const int SSH_FX_OK = 0;
    const int SSH_FX_EOF = 1;
    const int SSH_FX_NO_SUCH_FILE = 2;
    const int SSH_FX_PERMISSION_DENIED = 3;
    const int SSH_FX_FAILURE = 4;
    const int SSH_FX_BAD_MESSAGE = 5;
    const int SSH_FX_NO_CONNECTION = 6;
    const int SSH_FX_CONNECTION_LOST = 7;
    const int SSH_FX_OP_UNSUPPORTED = 8;

    /// <summary>
    /// Attribute flag bits; ReadAttributes reads each present field in the order these bits are
    /// listed.
    /// </summary>
    const int SSH_FILEXFER_ATTR_SIZE = 0x00000001;
    const int SSH_FILEXFER_ATTR_UIDGID = 0x00000002;
    const int SSH_FILEXFER_ATTR_PERMISSIONS = 0x00000004;
    const int SSH_FILEXFER_ATTR_ACMODTIME = 0x00000008;
    const uint SSH_FILEXFER_ATTR_EXTENDED = 0x80000000;

    /// <summary>
    /// Open flags OR-ed together for RequestOpenAsync; downloads pass READ alone, uploads pass
    /// READ, WRITE, CREAT and TRUNC so an existing file is cut to zero before writing.
    /// </summary>
    const int SSH_FXF_READ = 0x00000001;
    const int SSH_FXF_WRITE = 0x00000002;
    const int SSH_FXF_APPEND = 0x00000004;
    const int SSH_FXF_CREAT = 0x00000008;
    const int SSH_FXF_TRUNC = 0x00000010;
    const int SSH_FXF_EXCL = 0x00000020;

    /// <summary>
    /// Only stores the owner; nothing is connected until Connect starts the session task.
    /// </summary>
    public Sftp(Upper upper)
    {
        this.upper = upper;
    }

    /// <summary>
    /// Subset of an SFTP attribute block; any field the flags leave out stays zero, so a reply
    /// without permissions makes both IsDirectory and IsLink false.
    /// </summary>
    class Attributes
    {
        public long size;
        public int uid;
        public int gid;
        public int permissions;
        public int atime;
        public int mtime;

        public bool IsDirectory => (permissions & SFTP_TYPE_MASK) == SFTP_TYPE_DIR;
        public bool IsLink => (permissions & SFTP_TYPE_MASK) == SFTP_TYPE_LINK;
    }

    /// <summary>
    /// Multiplexes requests over one SFTP session channel. Every Request method takes the mutex,
    /// increments currentId, registers a completion source under that id, writes the packet and
    /// releases the mutex before awaiting the reply. Packets therefore go out whole and in id
    /// order, while callers from several loops can have requests in flight at once.
    /// </summary>
    class Channel
    {
        readonly Ssh.SessionChannel channel;
        /// <summary>
        /// Last request id handed out; changed only while the mutex is held, so two requests never
        /// share an id.
        /// </summary>
        int currentId;

        readonly SemaphoreSlim mutex = new SemaphoreSlim(1);
        /// <summary>
        /// Waiters for replies, keyed by request id; the read loop removes each entry as it
        /// completes it.
        /// </summary>
        readonly ConcurrentDictionary<int, TaskCompletionSource<WorkBuffer>> pendingRequests = [];
        /// <summary>
        /// Pool for reply buffers; whoever consumes a reply returns its buffer here, in a finally
        /// block.
        /// </summary>
        readonly WorkBufferPool readBuffers = new WorkBufferPool();
        readonly Upper upper;
        /// <summary>
        /// Set when the read loop stops; volatile so AddPending on another thread sees it and fails
        /// a new request at once instead of letting it wait forever.
        /// </summary>
        volatile Exception? readFailure;

        public Channel(Ssh.SessionChannel channel, Upper upper)
        {
            this.channel = channel;
            this.upper = upper;
            // The read loop runs for the channel's lifetime and is not awaited; it leaves only
            // through an exception, including cancellation of upper.Cancel.
            _ = Task.Run(DoReadLoopAsync);
        }

        /// <summary>
        /// Consumes one reply to a pipelined READ and appends its data to the stream. An EOF status
        /// counts as an empty success, and any other non-OK status throws FailException. The buffer
        /// goes back to the pool on every path.
        /// </summary>
        public async Task CompleteReadAsync(WorkBuffer reply, Stream stream)
        {
            try
            {
                switch (reply[0])
                {
                    case SSH_FXP_STATUS:
                        // STATUS body layout: type byte, 4-byte id, then the status code at offset
                        // 5.
                        var code = BinaryPrimitives.ReadInt32BigEndian(reply.Span.Slice(5));
                        if (code == SSH_FX_EOF)
                        {
                            break;
                        }
                        if (code != SSH_FX_OK)
                        {
                            throw new FailException(FailCodeFromSftpError(code));
                        }
                        break;
                    case SSH_FXP_DATA:
                        // DATA body layout: type, id, 4-byte length at offset 5, then the data
                        // from offset 9; a 30000-byte chunk needs a reply of at least 30009 bytes.
                        var size = BinaryPrimitives.ReadInt32BigEndian(reply.Span.Slice(5));
                        if (9 + size > reply.Size)
                        {
                            throw new InvalidDataException("Incorrect SFTP reply size");
                        }
                        await stream.WriteAsync(reply.Memory.Slice(9, size)).ConfigureAwait(false);
                        break;
                    default:
                        throw new Exception($"Unexpected SFTP reply: {reply[0]}");
                }
            }
            finally
            {
                readBuffers.Return(reply);
            }
        }

        /// <summary>
        /// Checks the STATUS reply to one pipelined WRITE; any code other than OK, EOF included,
        /// throws, and the buffer is returned either way.
        /// </summary>
        public void CompleteWrite(WorkBuffer reply)
        {
            try
            {
                switch (reply[0])
                {
                    case SSH_FXP_STATUS:
                        int code = BinaryPrimitives.ReadInt32BigEndian(reply.Span.Slice(5));
                        if (code != SSH_FX_OK)
                        {
                            throw new FailException(FailCodeFromSftpError(code));
                        }
                        break;
                    default:
                        throw new Exception($"Unexpected reply: {reply[0]}");
                }
            }
            finally
            {
                readBuffers.Return(reply);
            }
        }

        /// <summary>
        /// Reads the 4-byte length prefix, then reads the body into the same buffer from offset 0,
        /// overwriting the prefix, so reply[0] is the packet type and bytes 1 to 4 the id. A reply
        /// whose id has no waiter is dropped. The whole packet must arrive before the next one is
        /// read, so replies are dispatched in arrival order.
        /// </summary>
        async Task DoReadLoopAsync()
        {
            try
            {
                while (true)
                {
                    var buffer = readBuffers.Get();
                    var mem = buffer.AllocMemory(0, 4);
                    await channel.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);
                    int size = BinaryPrimitives.ReadInt32BigEndian(mem.Span);
                    mem = buffer.AllocMemory(0, size);
                    await channel.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);
                    int id = BinaryPrimitives.ReadInt32BigEndian(mem.Span.Slice(1));
                    if (pendingRequests.TryRemove(id, out var tcs))
                    {
                        tcs.SetResult(buffer);
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is recorded before the sweep, so a request registered during or
                // after the sweep is still failed by AddPending.
                readFailure = e;
                foreach (var pair in pendingRequests)
                {
                    // Every waiter gets the same exception, which the Request methods rethrow when
                    // they await their reply.
                    _ = pair.Value.TrySetException(e);
                }
            }
        }

        /// <summary>
        /// Registration happens before the packet is written, so even a very fast reply finds its
        /// waiter. Reading readFailure after the insert covers a read loop that already swept the
        /// table: the new entry is removed and failed at once.
        /// </summary>
        void AddPending(int id, TaskCompletionSource<WorkBuffer> tcs)
        {
            pendingRequests[id] = tcs;
            var failure = readFailure;
            if (failure != null)
            {
                _ = pendingRequests.TryRemove(id, out _);
                _ = tcs.TrySetException(failure);
            }
        }

        /// <summary>
        /// ATTRS reply: type, id, then one attribute block starting at offset 5.
        /// </summary>
        Attributes ParseAttrs(Span<byte> data)
        {
            int index = 1;
            var id = data.ReadSshInt32(ref index);
            var attrs = ReadAttributes(data, ref index);
            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose($"{id}<- attrs reply");
            }
            return attrs;
        }

        /// <summary>
        /// The handle is copied out of the reply because the reply buffer goes back to the pool
        /// right after parsing.
        /// </summary>
        byte[] ParseHandle(Span<byte> data)
        {
            int index = 1;
            var id = data.ReadSshInt32(ref index);
            var handle = data.ReadSshString(ref index);
            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose($"{id}<- handle reply: {Convert.ToBase64String(handle)}");
            }
            return handle.ToArray();
        }

        /// <summary>
        /// NAME reply: id, count, then for each entry a file name, a long name and an attribute
        /// block. The long name is read only to move the index past it. Directories get size 0
        /// whatever the server reports.
        /// </summary>
        private ListItem[] ParseName(Span<byte> data)
        {
            int index = 1;
            var id = data.ReadSshInt32(ref index);
            var count = data.ReadSshInt32(ref index);
            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose($"{id}<- name reply");
            }
            var list = new ListItem[count];
            for (int i = 0; i < count; i++)
            {
                var name = data.ReadSshUtf8String(ref index);
                var longName = data.ReadSshUtf8String(ref index);
                var attr = ReadAttributes(data, ref index);
                var item = new ListItem
                {
                    FileName = name,
                    Modify = Helper.DateTimeFromUtcEpoch(attr.mtime),
                    IsDirectory = attr.IsDirectory,
                    IsLink = attr.IsLink,
                    Size = attr.IsDirectory ? 0 : attr.size,
                };
                list[i] = item;
            }
            return list;
        }

        /// <summary>
        /// Only the code is returned; the message and tag are read solely for the verbose log.
        /// </summary>
        int ParseStatus(Span<byte> data)
        {
            int index = 1;
            var id = data.ReadSshInt32(ref index);
            var code = data.ReadSshInt32(ref index);
            if (upper.VerboseLevel > 0)
            {
                var message = data.ReadSshUtf8String(ref index);
                var tag = data.ReadSshUtf8String(ref index);
                upper.LogVerbose($"{id}<- status reply: {StringFromSftpCode(code)} message: {message} tag: {tag}");
            }
            return code;
        }

        /// <summary>
        /// Reads only the fields whose flag bit is set, in flag order, and leaves index just past
        /// the block so ParseName can read the next entry. Extended attributes are name/value
        /// string pairs that are skipped, so a count of 2 consumes four strings.
        /// </summary>
        static Attributes ReadAttributes(Span<byte> data, ref int index)
        {
            var attr = new Attributes();
            var flags = data.ReadSshInt32(ref index);

            if ((flags & SSH_FILEXFER_ATTR_SIZE) != 0)
            {
                attr.size = data.ReadSshInt64(ref index);
            }
            if ((flags & SSH_FILEXFER_ATTR_UIDGID) != 0)
            {
                attr.uid = data.ReadSshInt32(ref index);
                attr.gid = data.ReadSshInt32(ref index);
            }
            if ((flags & SSH_FILEXFER_ATTR_PERMISSIONS) != 0)
            {
                attr.permissions = data.ReadSshInt32(ref index);
            }
            if ((flags & SSH_FILEXFER_ATTR_ACMODTIME) != 0)
            {
                attr.atime = data.ReadSshInt32(ref index);
                attr.mtime = data.ReadSshInt32(ref index);
            }
            if ((flags & SSH_FILEXFER_ATTR_EXTENDED) != 0)
            {
                int extCount = data.ReadSshInt32(ref index);
                for (int i = 0; i < extCount; i++)
                {
                    data.ReadSshString(ref index);
                    data.ReadSshString(ref index);
                }
            }

            return attr;
        }

        /// <summary>
        /// A null handle returns 0, the OK code, without sending anything, so finally blocks can
        /// call this even when the open failed.
        /// </summary>
        public async Task<int> RequestCloseAsync(byte[]? handle)
        {
            if (handle == null)
            {
                return 0;
            }
            TaskCompletionSource<WorkBuffer> tcs;
            WorkBuffer reply;
            try
            {
                await mutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
                currentId += 1;
                tcs = new TaskCompletionSource<WorkBuffer>(TaskCreationOptions.RunContinuationsAsynchronously);
                AddPending(currentId, tcs);
                var request = new WorkBuffer(100);
                var index = request.StartString();
                request.WriteSshInt8(SSH_FXP_CLOSE);
                request.WriteSshInt32(currentId);
                request.WriteSshString(handle);
                request.CompleteString(index);
                await channel.WriteAsync(request.Memory, upper.Cancel.Token).ConfigureAwait(false);
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"{currentId}-> close request: {Convert.ToBase64String(handle)}");
                }
            }
            finally
            {
                _ = mutex.Release();
            }
            // The reply is awaited outside the mutex so other loops can send requests while this
            // one waits.
            reply = await tcs.Task.ConfigureAwait(false);
            try
            {
                if (reply[0] == SSH_FXP_STATUS)
                {
                    return ParseStatus(reply.Span);
                }
                throw new Exception($"Unexpected reply: {reply[0]}");
            }
            finally
            {
                readBuffers.Return(reply);
            }
        }

        /// <summary>
        /// Returns the raw status code. The attribute block sets only the permissions flag (4),
        /// with the directory type bits plus 0777.
        /// </summary>
        public async Task<int> RequestMakeDirAsync(string path)
        {
            TaskCompletionSource<WorkBuffer> tcs;
            WorkBuffer reply;
            try
            {
                await mutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
                currentId += 1;
                tcs = new TaskCompletionSource<WorkBuffer>(TaskCreationOptions.RunContinuationsAsynchronously);
                AddPending(currentId, tcs);
                var request = new WorkBuffer(100);
                var index = request.StartString();
                request.WriteSshInt8(SSH_FXP_MKDIR);
                request.WriteSshInt32(currentId);
                request.WriteSshString(path);
                request.WriteSshInt32(4); // attributes : permissions
                request.WriteSshInt32(SFTP_TYPE_DIR | 0x1FF); // directory with default permissions (0777)
                request.CompleteString(index);
                await channel.WriteAsync(request.Memory, upper.Cancel.Token).ConfigureAwait(false);
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"{currentId}-> make dir request: {path}");
                }
            }
            finally
            {
                _ = mutex.Release();
            }
            reply = await tcs.Task.ConfigureAwait(false);
            try
            {
                if (reply[0] == SSH_FXP_STATUS)
                {
                    return ParseStatus(reply.Span);
                }
                throw new Exception($"Unexpected reply: {reply[0]}");
            }
            finally
            {
                readBuffers.Return(reply);
            }
        }

        /// <summary>
        /// Returns (status code, null) when the server refuses, or (0, handle) when it opens;
        /// callers test the handle, not the code.
        /// </summary>
        public async Task<(int, byte[]?)> RequestOpenAsync(string path, int flags)
        {
            TaskCompletionSource<WorkBuffer> tcs;
            WorkBuffer reply;
            try
            {
                await mutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
                currentId += 1;
                tcs = new TaskCompletionSource<WorkBuffer>(TaskCreationOptions.RunContinuationsAsynchronously);
                AddPending(currentId, tcs);
                var request = new WorkBuffer(100);
                var index = request.StartString();
                request.WriteSshInt8(SSH_FXP_OPEN);
                request.WriteSshInt32(currentId);
                request.WriteSshString(path);
                request.WriteSshInt32(flags);
                request.WriteSshInt32(4); // attributes : permissions
                request.WriteSshInt32(0x1B6); // default file permissions (0666)
                request.CompleteString(index);
                await channel.WriteAsync(request.Memory, upper.Cancel.Token).ConfigureAwait(false);
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"{currentId}-> open request: {path}");
                }
            }
            finally
            {
                _ = mutex.Release();
            }
            reply = await tcs.Task.ConfigureAwait(false);
            try
            {
                if (reply[0] == SSH_FXP_STATUS)
                {
                    return (ParseStatus(reply.Span), null);
                }
                else if (reply[0] == SSH_FXP_HANDLE)
                {
                    return (0, ParseHandle(reply.Span));
                }
                throw new Exception($"Unexpected reply: {reply[0]}");
            }
            finally
            {
                readBuffers.Return(reply);
            }
        }

        /// <summary>
        /// Same result shape as RequestOpenAsync; the handle is then used with RequestReadsDirAsync
        /// and must be released with RequestCloseAsync.
        /// </summary>
        public async Task<(int, byte[]?)> RequestOpenDirAsync(string path)
        {
            TaskCompletionSource<WorkBuffer> tcs;
            WorkBuffer reply;
            try
            {
                await mutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
                currentId += 1;
                tcs = new TaskCompletionSource<WorkBuffer>(TaskCreationOptions.RunContinuationsAsynchronously);
                AddPending(currentId, tcs);
                var request = new WorkBuffer(100);
                var index = request.StartString();
                request.WriteSshInt8(SSH_FXP_OPENDIR);
                request.WriteSshInt32(currentId);
                request.WriteSshString(path);
                request.CompleteString(index);
                await channel.WriteAsync(request.Memory, upper.Cancel.Token).ConfigureAwait(false);
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"{currentId}-> open dir request: {path}");
                }
            }
            finally
            {
                _ = mutex.Release();
            }
            reply = await tcs.Task.ConfigureAwait(false);
            try
            {
                if (reply[0] == SSH_FXP_STATUS)
                {
                    return (ParseStatus(reply.Span), null);
                }
                else if (reply[0] == SSH_FXP_HANDLE)
                {
                    return (0, ParseHandle(reply.Span));
                }
                throw new Exception($"Unexpected reply: {reply[0]}");
            }
            finally
            {
                readBuffers.Return(reply);
            }
        }

        /// <summary>
        /// Sends a READ and returns its completion source without waiting, so the caller can keep
        /// several reads in flight. The caller must await the source and pass the reply to
        /// CompleteReadAsync, which returns the buffer to the pool.
        /// </summary>
        public async Task<ReadCompletionSource> RequestReadAsync(byte[] handle, long offset, int size)
        {
            ReadCompletionSource tcs;
            try
            {
                await mutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
                currentId += 1;
                tcs = new ReadCompletionSource();
                AddPending(currentId, tcs);
                var request = new WorkBuffer(100);
                var index = request.StartString();
                request.WriteSshInt8(SSH_FXP_READ);
                request.WriteSshInt32(currentId);
                request.WriteSshString(handle);
                request.WriteSshInt64(offset);
                request.WriteSshInt32(size);
                request.CompleteString(index);
                await channel.WriteAsync(request.Memory, upper.Cancel.Token).ConfigureAwait(false);
            }
            finally
            {
                _ = mutex.Release();
            }
            return tcs;
        }

        /// <summary>
        /// One READDIR returns one batch of entries; the caller repeats until the server answers
        /// with a STATUS, normally EOF.
        /// </summary>
        public async Task<(int, ListItem[]?)> RequestReadsDirAsync(byte[] handle)
        {
            TaskCompletionSource<WorkBuffer> tcs;
            WorkBuffer reply;
            try
            {
                await mutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
                currentId += 1;
                tcs = new TaskCompletionSource<WorkBuffer>(TaskCreationOptions.RunContinuationsAsynchronously);
                AddPending(currentId, tcs);
                var request = new WorkBuffer(100);
                var index = request.StartString();
                request.WriteSshInt8(SSH_FXP_READDIR);
                request.WriteSshInt32(currentId);
                request.WriteSshString(handle);
                request.CompleteString(index);
                await channel.WriteAsync(request.Memory, upper.Cancel.Token).ConfigureAwait(false);
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"{currentId}-> read dir request");
                }
            }
            finally
            {
                _ = mutex.Release();
            }
            reply = await tcs.Task.ConfigureAwait(false);
            try
            {
                switch (reply[0])
                {
                    case SSH_FXP_STATUS:
                        return (ParseStatus(reply.Span), null);
                    case SSH_FXP_NAME:
                        return (0, ParseName(reply.Span));
                    default:
                        throw new Exception($"Unexpected reply: {reply[0]}");
                }
            }
            finally
            {
                readBuffers.Return(reply);
            }
        }

        /// <summary>
        /// Returns the first name of the NAME reply; a reply with no entries yields an empty string
        /// with code 0.
        /// </summary>
        public async Task<(int, string?)> RequestRealPathAsync(string path)
        {
            TaskCompletionSource<WorkBuffer> tcs;
            WorkBuffer reply;
            try
            {
                await mutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
                currentId += 1;
                tcs = new TaskCompletionSource<WorkBuffer>(TaskCreationOptions.RunContinuationsAsynchronously);
                AddPending(currentId, tcs);
                var request = new WorkBuffer(100);
                var index = request.StartString();
                request.WriteSshInt8(SSH_FXP_REALPATH);
                request.WriteSshInt32(currentId);
                request.WriteSshString(path);
                request.CompleteString(index);
                await channel.WriteAsync(request.Memory, upper.Cancel.Token).ConfigureAwait(false);
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"{currentId}-> real path request: {path}");
                }
            }
            finally
            {
                _ = mutex.Release();
            }
            reply = await tcs.Task.ConfigureAwait(false);
            try
            {
                switch (reply[0])
                {
                    case SSH_FXP_STATUS:
                        return (ParseStatus(reply.Span), null);
                    case SSH_FXP_NAME:
                        var names = ParseName(reply.Span);
                        if (names.Length == 0)
                        {
                            return (0, string.Empty);
                        }
                        return (0, names[0].FileName);
                    default:
                        throw new Exception($"Unexpected reply: {reply[0]}");
                }
            }
            finally
            {
                readBuffers.Return(reply);
            }
        }

        /// <summary>
        /// isDir selects RMDIR instead of REMOVE; the status code is returned, not thrown.
        /// </summary>
        public async Task<int> RequestRemoveAsync(string path, bool isDir)
        {
            TaskCompletionSource<WorkBuffer> tcs;
            WorkBuffer reply;
            try
            {
                await mutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
                currentId += 1;
                tcs = new TaskCompletionSource<WorkBuffer>(TaskCreationOptions.RunContinuationsAsynchronously);
                AddPending(currentId, tcs);
                var request = new WorkBuffer(100);
                var index = request.StartString();
                request.WriteSshInt8(isDir ? (byte)SSH_FXP_RMDIR : (byte)SSH_FXP_REMOVE);
                request.WriteSshInt32(currentId);
                request.WriteSshString(path);
                request.CompleteString(index);
                await channel.WriteAsync(request.Memory, upper.Cancel.Token).ConfigureAwait(false);
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"{currentId}-> remove request: {path}");
                }
            }
            finally
            {
                _ = mutex.Release();
            }
            reply = await tcs.Task.ConfigureAwait(false);
            try
            {
                switch (reply[0])
                {
                    case SSH_FXP_STATUS:
                        return ParseStatus(reply.Span);
                    default:
                        throw new Exception($"Unexpected reply: {reply[0]}");
                }
            }
            finally
            {
                readBuffers.Return(reply);
            }
        }

        /// <summary>
        /// Sends a single RENAME and returns its status code; RenameAsync and MoveItemAsync handle
        /// any existing destination before calling it.
        /// </summary>
        public async Task<int> RequestRenameAsync(string oldPath, string newPath)
        {
            TaskCompletionSource<WorkBuffer> tcs;
            WorkBuffer reply;
            try
            {
                await mutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
                currentId += 1;
                tcs = new TaskCompletionSource<WorkBuffer>(TaskCreationOptions.RunContinuationsAsynchronously);
                AddPending(currentId, tcs);
                var request = new WorkBuffer(100);
                var index = request.StartString();
                request.WriteSshInt8(SSH_FXP_RENAME);
                request.WriteSshInt32(currentId);
                request.WriteSshString(oldPath);
                request.WriteSshString(newPath);
                request.CompleteString(index);
                await channel.WriteAsync(request.Memory, upper.Cancel.Token).ConfigureAwait(false);
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"{currentId}-> rename request: {oldPath} -> {newPath}");
                }
            }
            finally
            {
                _ = mutex.Release();
            }
            reply = await tcs.Task.ConfigureAwait(false);
            try
            {
                switch (reply[0])
                {
                    case SSH_FXP_STATUS:
                        return ParseStatus(reply.Span);
                    default:
                        throw new Exception($"Unexpected reply: {reply[0]}");
                }
            }
            finally
            {
                readBuffers.Return(reply);
            }
        }

        /// <summary>
        /// Sets both access and modification time to item.modify, in whole seconds since 1970 UTC;
        /// a modify time of 1970-01-01 00:01:40 UTC sends 100, and the int cast drops fractions.
        /// </summary>
        public async Task<int> RequestSetStatAsync(string path, Transfer.Item item)
        {
            var epochTime = (int)(item.modify.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            TaskCompletionSource<WorkBuffer> tcs;
            WorkBuffer reply;
            try
            {
                await mutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
                currentId += 1;
                tcs = new TaskCompletionSource<WorkBuffer>(TaskCreationOptions.RunContinuationsAsynchronously);
                AddPending(currentId, tcs);
                var request = new WorkBuffer(100);
                var index = request.StartString();
                request.WriteSshInt8(SSH_FXP_SETSTAT);
                request.WriteSshInt32(currentId);
                request.WriteSshString(path);
                request.WriteSshInt32(SSH_FILEXFER_ATTR_ACMODTIME);
                request.WriteSshInt32(epochTime);
                request.WriteSshInt32(epochTime);
                request.CompleteString(index);
                await channel.WriteAsync(request.Memory, upper.Cancel.Token).ConfigureAwait(false);
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"{currentId}-> set stat request");
                }
            }
            finally
            {
                _ = mutex.Release();
            }
            reply = await tcs.Task.ConfigureAwait(false);
            try
            {
                switch (reply[0])
                {
                    case SSH_FXP_STATUS:
                        return ParseStatus(reply.Span);
                    default:
                        throw new Exception($"Unexpected reply: {reply[0]}");
                }
            }
            finally
            {
                readBuffers.Return(reply);
            }
        }

        /// <summary>
        /// followLink selects STAT, which reports the link target, over LSTAT, which reports the
        /// link itself.
        /// </summary>
        public async Task<(int, Attributes?)> RequestStatAsync(string path, bool followLink = true)
        {
            TaskCompletionSource<WorkBuffer> tcs;
            WorkBuffer reply;
            try
            {
                await mutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
                currentId += 1;
                tcs = new TaskCompletionSource<WorkBuffer>(TaskCreationOptions.RunContinuationsAsynchronously);
                AddPending(currentId, tcs);
                var request = new WorkBuffer(100);
                var index = request.StartString();
                request.WriteSshInt8(followLink ? (byte)SSH_FXP_STAT : (byte)SSH_FXP_LSTAT);
                request.WriteSshInt32(currentId);
                request.WriteSshString(path);
                request.CompleteString(index);
                await channel.WriteAsync(request.Memory, upper.Cancel.Token).ConfigureAwait(false);
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"{currentId}-> stat request: {path}");
                }
            }
            finally
            {
                _ = mutex.Release();
            }
            reply = await tcs.Task.ConfigureAwait(false);
            try
            {
                switch (reply[0])
                {
                    case SSH_FXP_STATUS:
                        return (ParseStatus(reply.Span), null);
                    case SSH_FXP_ATTRS:
                        return (0, ParseAttrs(reply.Span));
                    default:
                        throw new Exception($"Unexpected reply: {reply[0]}");
                }
            }
            finally
            {
                readBuffers.Return(reply);
            }
        }

        /// <summary>
        /// Pipelined write: returns the waiter right after sending, and the caller later passes its
        /// reply to CompleteWrite in request order.
        /// </summary>
        public async Task<TaskCompletionSource<WorkBuffer>> RequestWriteAsync(byte[] handle, long offset, ReadOnlyMemory<byte> data)
        {
            try
            {
                await mutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
                currentId += 1;
                var tcs = new TaskCompletionSource<WorkBuffer>(TaskCreationOptions.RunContinuationsAsynchronously);
                AddPending(currentId, tcs);
                var request = new WorkBuffer(100);
                var index = request.StartString();
                request.WriteSshInt8(SSH_FXP_WRITE);
                request.WriteSshInt32(currentId);
                request.WriteSshString(handle);
                request.WriteSshInt64(offset);
                request.WriteSshString(data.Span);
                request.CompleteString(index);
                await channel.WriteAsync(request.Memory, upper.Cancel.Token).ConfigureAwait(false);
                return tcs;
            }
            finally
            {
                _ = mutex.Release();
            }
        }

        /// <summary>
        /// Readable status name for the verbose log; unrecognized codes show their number.
        /// </summary>
        static string StringFromSftpCode(int code)
        {
            switch (code)
            {
                case SSH_FX_OK:
                    return "ok";
                case SSH_FX_EOF:
                    return "eof";
                case SSH_FX_NO_SUCH_FILE:
                    return "no such file";
                case SSH_FX_PERMISSION_DENIED:
                    return "permission denied";
                case SSH_FX_FAILURE:
                    return "failure";
                case SSH_FX_BAD_MESSAGE:
                    return "bad message";
                case SSH_FX_NO_CONNECTION:
                    return "no connection";
                case SSH_FX_CONNECTION_LOST:
                    return "connection lost";
                case SSH_FX_OP_UNSUPPORTED:
                    return "op unsupported";
                default:
                    return $"unknown {code}";
            }
        }
    }

    /// <summary>
    /// Completion source that also records the tick at which its read request was created.
    /// </summary>
    class ReadCompletionSource : TaskCompletionSource<WorkBuffer>
    {
        public readonly long sentTick = Environment.TickCount64;
    }

    /// <summary>
    /// A null transfer cancels the whole session token; otherwise only that transfer's token, which
    /// the transfer loops check between chunks and items.
    /// </summary>
    public void Abort(Transfer? transfer)
    {
        if (transfer == null)
        {
            upper.Cancel.Cancel();
        }
        else
        {
            transfer.cancel.Cancel();
        }
    }

    /// <summary>
    /// Quotes a path for the shell command built in CopyItemAsync, using Unix or Windows syntax
    /// according to serverType.
    /// </summary>
    void AppendPathToRequest(WorkBuffer request, string path)
    {
        if (serverType == ServerType.UNIX)
        {
            // Single quotes keep the shell from expanding anything inside the path
            request.AppendByte((byte)'\'');
            // Each embedded quote closes the string, adds an escaped quote and reopens it, so it's
            // becomes 'it'\''s'.
            request.AppendUtf8(path.Replace("'", "'\\''"));
            request.AppendByte((byte)'\'');
        }
        else
        {
            request.AppendByte((byte)'"');
            // Expects a path of the form /C/dir/file, where the second character is the drive
            // letter, and turns it into "C:\dir\file".
            request.AppendUtf8($"{path[1]}:{path.Substring(2).Replace('/', '\\')}");
            request.AppendByte((byte)'"');
        }
    }

    /// <summary>
    /// The session runs in the background; the owner learns the outcome through Connected,
    /// Disconnected and SendResult.
    /// </summary>
    public void Connect(Ssh? externalSsh)
    {
        _ = Task.Run(() => DoSessionAsync(externalSsh));
    }

    /// <summary>
    /// A copy that only checks for conflicts goes to the detect queue; a real copy goes to the
    /// operation queue.
    /// </summary>
    public void Copy(TransferCopy transfer)
    {
        if (transfer.isDetectingConflict)
        {
            detectQueue.Enqueue(transfer);
        }
        else
        {
            operationQueue.Enqueue(transfer);
        }
    }

    /// <summary>
    /// Expands the items first. Directories are created with SFTP mkdir, whose result is ignored so
    /// an existing directory is not an error. Files pass the conflict check and are then copied one
    /// by one with a shell command. A failure is stored on its item and the loop goes on; only
    /// OutOfMemoryException escapes, and an abort answer stops the loop.
    /// </summary>
    async Task CopyAsync(TransferResumable transfer, Channel channel, SshExecute commandChannel)
    {
        await EvaluateRemoteTransferSizeAsync(transfer, channel).ConfigureAwait(false);
        for (int i = 0; i < transfer.items.Count; i++)
        {
            var item = transfer.items[i];
            try
            {
                if (item.isDirectory)
                {
                    _ = await channel.RequestMakeDirAsync(item.destPath).ConfigureAwait(false);
                }
                else
                {
                    var (conflict, overwrite) = await ManageRemoteConflict(transfer, item, channel).ConfigureAwait(false);
                    if (conflict && !overwrite)
                    {
                        if (transfer.result == CompletionCode.FAIL_ABORTED)
                        {
                            break;
                        }
                        continue;
                    }
                    await CopyItemAsync(transfer, item, commandChannel).ConfigureAwait(false);
                }
                item.isCompleted = true;
            }
            catch (Exception e)
            {
                // The exception's HResult is stored as the item's completion code.
                item.result = (CompletionCode)e.HResult;
                if (e is OutOfMemoryException)
                {
                    throw;
                }
            }
        }

        // Items list parents before children, so walking backwards removes the deepest source
        // directories first. Failures are ignored, for example a directory that still holds a
        // skipped file.
        if (transfer is TransferMove)
        {
            // Clean source directory structure on success
            for (int i = transfer.items.Count - 1; i >= 0; i--)
            {
                var item = transfer.items[i];
                if (item.isDirectory)
                {
                    try
                    {
                        _ = await channel.RequestRemoveAsync(item.sourcePath, true).ConfigureAwait(false);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds one shell line that copies or moves a file and prints T or F, then runs it on the
    /// command channel; a false result from GetResultCharFromReply marks the item FAIL.
    /// </summary>
    async Task CopyItemAsync(TransferResumable transfer, Transfer.Item item, SshExecute channel)
    {
        var request = new WorkBuffer(100);

        if (serverType == ServerType.UNIX)
        {
            // Gives lines like: cp '/a/x' '/b/x' && echo "T" || echo "F".
            request.Append(transfer is TransferCopy ? "cp "u8 : "mv "u8);
            AppendPathToRequest(request, item.sourcePath);
            request.Append(" "u8);
            AppendPathToRequest(request, item.destPath);
            request.Append(" && echo \"T\" || echo \"F\""u8);
        }
        else
        {
            // Gives lines like: copy "C:\a\x" "C:\b\x" && (echo T) || (echo F).
            request.Append(transfer is TransferCopy ? "copy "u8 : "move "u8);
            AppendPathToRequest(request, item.sourcePath);
            request.Append(" "u8);
            AppendPathToRequest(request, item.destPath);
            request.Append(" && (echo T) || (echo F)"u8);
        }

        _ = await channel.ExecuteCommandAsync(request, null).ConfigureAwait(false);
        if (!channel.GetResultCharFromReply())
        {
            item.result = CompletionCode.FAIL;
        }
    }

    /// <summary>
    /// Deletes always run on the operation queue; there is no conflict check for them.
    /// </summary>
    public void Delete(TransferDelete transfer)
    {
        operationQueue.Enqueue(transfer);
    }

    /// <summary>
    /// Walks the expanded items backwards so children are removed before their parents. The status
    /// code is stored on each item, and the item is marked completed even when the server refused.
    /// </summary>
    async Task DeleteAsync(TransferDelete transfer, Channel channel)
    {
        await EvaluateRemoteTransferSizeAsync(transfer, channel).ConfigureAwait(false);
        for (int i = transfer.items.Count - 1; i >= 0; i--)
        {
            var item = transfer.items[i];
            try
            {
                int code = await channel.RequestRemoveAsync(item.sourcePath, item.isDirectory).ConfigureAwait(false);
                item.result = FailCodeFromSftpError(code);
                item.isCompleted = true;
            }
            catch (Exception e)
            {
                item.result = (CompletionCode)e.HResult;
                if (e is OutOfMemoryException)
                {
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// Runs echo with two adjacent quoted words and inspects the output. If quote characters
    /// survive in the reply, the server is taken as WINDOWS; otherwise it is UNIX. If the command
    /// cannot run at all, the type becomes NONE.
    /// </summary>
    async Task DetectServer(SshExecute channel)
    {
        if (upper.VerboseLevel > 1)
        {
            upper.LogVerbose("Detecting server");
        }
        var request = new WorkBuffer(100);
        request.Append("echo \"auto\"\"detect\""u8);
        try
        {
            var reply = await channel.ExecuteCommandAsync(request, null).ConfigureAwait(false);
            // The reply is accepted as Windows when the quotes are all kept, or when only the
            // inner doubled quote survives, as the next check tests.
            if (reply.Span.IndexOf("\"auto\"\"detect\""u8) >= 0)
            {
                serverType = ServerType.WINDOWS;
                return;
            }
            if (reply.Span.IndexOf("auto\"detect"u8) >= 0)
            {
                serverType = ServerType.WINDOWS;
                return;
            }
            serverType = ServerType.UNIX;
        }
        catch
        {
            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose("Server does not support command execution");
            }
            serverType = ServerType.NONE;
        }
    }

    /// <summary>
    /// A plain Transfer on each queue makes that loop break. The loop leaves before
    /// TransferCompleted, so these markers are never reported to the owner.
    /// </summary>
    public void Disconnect()
    {
        quickQueue.Enqueue(new Transfer());
        operationQueue.Enqueue(new Transfer());
        detectQueue.Enqueue(new Transfer());
    }

    /// <summary>
    /// Runs conflict checks one at a time: downloads are checked against local files, uploads,
    /// copies and moves against remote ones. Errors become the transfer's result, and each transfer
    /// is reported after it runs. The dequeue sits outside the try, so cancelling upper.Cancel ends
    /// this loop by throwing.
    /// </summary>
    async Task DoDetectAsync(Channel channel)
    {
        while (true)
        {
            var transfer = await detectQueue.DequeueAsync(upper.Cancel.Token).ConfigureAwait(false);
            try
            {
                if (transfer is TransferGet get)
                {
                    await LocalDetectAsync(get, channel).ConfigureAwait(false);
                }
                else if (transfer is TransferPut or TransferCopy or TransferMove)
                {
                    await RemoteDetectAsync((TransferResumable)transfer, channel).ConfigureAwait(false);
                }
                else if (transfer != null)
                {
                    // A plain transfer ends the loop
                    break;
                }
            }
            catch (OperationCanceledException)
            {
                transfer.result = CompletionCode.FAIL_ABORTED;
            }
            catch (Exception e)
            {
                transfer.result = (CompletionCode)e.HResult;
            }
            upper.TransferCompleted(transfer);
        }
    }

    /// <summary>
    /// Runs long transfers one at a time, dispatching on the transfer's type and reporting each to
    /// the owner. Cancellation becomes FAIL_ABORTED, and any other exception's HResult becomes the
    /// result.
    /// </summary>
    async Task DoOperationAsync(Channel channel, SshExecute commandChannel)
    {
        while (true)
        {
            var transfer = await operationQueue.DequeueAsync(upper.Cancel.Token).ConfigureAwait(false);
            try
            {
                if (transfer is TransferDelete delete)
                {
                    await DeleteAsync(delete, channel).ConfigureAwait(false);
                }
                else if (transfer is TransferGet get)
                {
                    await GetAsync(get, channel).ConfigureAwait(false);
                }
                else if (transfer is TransferPut put)
                {
                    await PutAsync(put, channel).ConfigureAwait(false);
                }
                else if (transfer is TransferCopy copy)
                {
                    await CopyAsync(copy, channel, commandChannel).ConfigureAwait(false);
                }
                else if (transfer is TransferMove move)
                {
                    await MoveAsync(move, channel).ConfigureAwait(false);
                }
                else if (transfer is TransferMemGet memGet)
                {
                    await MemGetAsync(memGet, channel).ConfigureAwait(false);
                }
                else if (transfer is TransferMemPut memPut)
                {
                    await MemPutAsync(memPut, channel).ConfigureAwait(false);
                }
                else if (transfer != null)
                {
                    // A plain transfer ends the loop
                    break;
                }
            }
            catch (OperationCanceledException)
            {
                transfer.result = CompletionCode.FAIL_ABORTED;
            }
            catch (Exception e)
            {
                transfer.result = (CompletionCode)e.HResult;
            }
            upper.TransferCompleted(transfer);
        }
    }

    /// <summary>
    /// Same loop shape as DoOperationAsync for short requests. A shell command's reply bytes are
    /// decoded as UTF-8 into command.reply.
    /// </summary>
    async Task DoQuickAsync(Channel channel, SshExecute commandChannel)
    {
        while (true)
        {
            var transfer = await quickQueue.DequeueAsync(upper.Cancel.Token).ConfigureAwait(false);
            try
            {
                if (transfer is TransferList list)
                {
                    await ListAsync(list, channel).ConfigureAwait(false);
                }
                else if (transfer is TransferRename rename)
                {
                    await RenameAsync(rename, channel).ConfigureAwait(false);
                }
                else if (transfer is TransferNewDir newDir)
                {
                    await NewDirAsync(newDir, channel).ConfigureAwait(false);
                }
                else if (transfer is TransferCommand command)
                {
                    var reply = await commandChannel.ExecuteCommandAsync(command.command, command.input).ConfigureAwait(false);
                    command.reply = Encoding.UTF8.GetString(reply.Span);
                }
                else if (transfer != null)
                {
                    // A plain transfer ends the loop
                    break;
                }
            }
            catch (OperationCanceledException)
            {
                transfer.result = CompletionCode.FAIL_ABORTED;
            }
            catch (Exception e)
            {
                transfer.result = (CompletionCode)e.HResult;
            }
            upper.TransferCompleted(transfer);
        }
    }

    /// <summary>
    /// Runs one session from connect to teardown. The order is: build or reuse SSH, open the
    /// channel and start sftp, exchange INIT/VERSION, create the shell and SFTP channels, settle
    /// the server type and home directory, start the loops, then report Connected. It waits for
    /// either the loops or the SSH process loop to end, completes any leftover transfers, and
    /// finally signals disconnection.
    /// </summary>
    async Task DoSessionAsync(Ssh? externalSsh)
    {
        Connection? connection = null;
        try
        {
            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose($"Starting SFTP, verbose level: {upper.VerboseLevel}");
            }
            // Read before the command channel is built further down.
            shell = upper.String(53, 0);
            Ssh ssh;
            if (externalSsh == null)
            {
                // A connection is created only when no SSH session is passed in, and only that
                // connection is closed in the finally block.
                connection = Ssh.GetConnection(upper);
                string? host = upper.String(2, 0);
                if (host == null)
                {
                    throw new ArgumentException("No host provided");
                }
                int port = (int)upper.Value(1, 0);
                var familyHint = (NetworkFamilyHint)(int)upper.Value(23, 0);
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"Connecting to: {host}:{port} ({familyHint})");
                }
                // The socket connects to this address, while the host string is what the Ssh
                // object receives.
                string? address = upper.String(68, 0);
                if (address == null)
                {
                    throw new ArgumentException("No host provided");
                }
                await connection.ConnectAsync(address, port, familyHint, upper.Cancel.Token).ConfigureAwait(false);
                ssh = new Ssh(host, port, connection.Stream, upper, false);
                await ssh.ConnectAsync().ConfigureAwait(false);
                await ssh.AuthenticateUserAsync(SshTransport.Main, 0).ConfigureAwait(false);
                // The process and ping loops are started here only for a session this method
                // created.
                ssh.StartProcessLoop();
                ssh.StartPingLoop(null);
            }
            else
            {
                ssh = externalSsh;
            }

            var sftpChannel = ssh.NewSessionChannel();
            await sftpChannel.RequestOpenAsync().ConfigureAwait(false);
            // A result of 0 from GetResult means the server refused the request.
            if (await sftpChannel.GetResult(upper.Cancel.Token).ConfigureAwait(false) == 0)
            {
                throw new Exception("Error opening channel");
            }
            // A configured command replaces the "sftp" subsystem request.
            string? command = upper.String(48, 0);
            if (command == null)
            {
                await sftpChannel.RequestSubsystemAsync("sftp").ConfigureAwait(false);
            }
            else
            {
                if (upper.VerboseLevel > 1)
                {
                    upper.LogVerbose("Using command: " + command);
                }
                await sftpChannel.RequestCommandAsync(command).ConfigureAwait(false);
            }
            if (await sftpChannel.GetResult(upper.Cancel.Token).ConfigureAwait(false) == 0)
            {
                throw new Exception("Unable to start subsystem");
            }

            // INIT body: type 1 followed by the requested protocol version 3.
            var buffer = new WorkBuffer(100);
            var index = buffer.StartString();
            buffer.WriteSshInt8(SSH_FXP_INIT);
            buffer.WriteSshInt32(3); // protocol version
            buffer.CompleteString(index);
            await sftpChannel.WriteAsync(buffer.Memory, upper.Cancel.Token).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose("Sent SFTP init");
            }

            // The version reply is read here, before Channel exists, because Channel's constructor
            // starts a read loop that would otherwise take this packet. The length prefix stays at
            // bytes 0 to 3 and the body starts at byte 4.
            buffer.Clear();
            var mem = buffer.AllocMemory(0, 4);
            await sftpChannel.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);
            int replySize = BinaryPrimitives.ReadInt32BigEndian(mem.Span);
            mem = buffer.AllocMemory(4, replySize);
            await sftpChannel.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);
            var reply = buffer.AsSpan(4, replySize);
            // The reply needs at least the type byte and the 4-byte version; any extension data
            // after them is ignored.
            if (reply.Length < 5)
            {
                throw new Exception("Version reply is too short");
            }
            if (reply[0] != SSH_FXP_VERSION)
            {
                throw new Exception($"Expected version reply, got: {reply[0]}");
            }
            int version = BinaryPrimitives.ReadInt32BigEndian(reply.Slice(1));
            if (version < 3)
            {
                throw new Exception($"Server version incompatible: {version}");
            }
            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose($"Received SFTP version: {version}");
            }

            var commandChannel = shell == null ? new SshExecute(ssh, upper) : new SshExecute(ssh, upper, shell, null);
            // Created only after the handshake, since its constructor starts the read loop.
            var channel = new Channel(sftpChannel, upper);
            // Server type comes from settings; AUTO triggers detection over the command channel.
            serverType = (ServerType)(int)upper.Value(54, 0);
            if (serverType == ServerType.AUTO)
            {
                await DetectServer(commandChannel).ConfigureAwait(false);
            }
            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose($"Server is {serverType}");
            }
            // Fetched before the loops start and before Connected, so GetHomeDir already has its
            // value when the owner is told.
            await GetHomeDirAsync(channel).ConfigureAwait(false);

            // The three loops start without being awaited and all share the same Channel.
            var quickTask = DoQuickAsync(channel, commandChannel);
            var detectTask = DoDetectAsync(channel);
            var operationTask = DoOperationAsync(channel, commandChannel);
            upper.Connected();

            var sftpTasks = Task.WhenAll(quickTask, detectTask, operationTask);
            var sshTask = ssh.GetProcessLoopTask();
            // Awaiting the task that finished first rethrows its fault into the catch below. If
            // the SSH loop ended first, markers are posted so the SFTP loops stop and can be
            // awaited.
            var completedTask = await Task.WhenAny(sftpTasks, sshTask).ConfigureAwait(false);
            await completedTask.ConfigureAwait(false);
            if (completedTask == sshTask)
            {
                quickQueue.Enqueue(new Transfer());
                detectQueue.Enqueue(new Transfer());
                operationQueue.Enqueue(new Transfer());
                await sftpTasks.ConfigureAwait(false);
            }

            // Transfers still queued after the loops stop are reported with their current result,
            // so no caller is left waiting.
            foreach (var transfer in quickQueue.DequeAll())
            {
                upper.TransferCompleted(transfer);
            }
            foreach (var transfer in detectQueue.DequeAll())
            {
                upper.TransferCompleted(transfer);
            }
            foreach (var transfer in operationQueue.DequeAll())
            {
                upper.TransferCompleted(transfer);
            }
        }
        catch (Exception e)
        {
            // Any failure during setup or while the loops ran is logged and sent as the session
            // result.
            upper.LogMessage(e.Message);
            upper.SendResult(e);
        }
        finally
        {
            connection?.Close();
        }
        // Graceful is cancelled at once; the hard token follows 500 ms later and also ends the
        // Channel read loop and any stream waits.
        upper.Disconnected();
        upper.Graceful.Cancel();
        upper.Cancel.CancelAfter(500);
    }

    /// <summary>
    /// Fills in sizes, types and times by stat, expands directories into their contents, and sums
    /// transfer.size; it is skipped when resuming so earlier sizes and progress are kept.
    /// </summary>
    async Task EvaluateRemoteTransferSizeAsync(TransferResumable transfer, Channel channel)
    {
        if (transfer.isResuming)
        {
            return;
        }
        // One TransferList is reused for every directory listed; it shows hidden entries and uses
        // the transfer's link rule.
        var transferList = new TransferList(string.Empty, false)
        {
            isShowHidden = true,
            linkAction = transfer.linkAction,
        };
        // items.Count is read again on each pass, so children appended below are visited later,
        // which expands the whole tree. For example, [/a] with a file x and a directory sub
        // becomes [/a, /a/x, /a/sub], and /a/sub is listed when its turn comes.
        for (int itemIndex = 0; itemIndex < transfer.items.Count; itemIndex++)
        {
            var item = transfer.items[itemIndex];
            // Only items without a known size are stat'd; a file whose size came from a listing is
            // not queried again, while zero-byte files are.
            if (item.size <= 0)
            {
                // Links are followed only under FOLLOW, so under PRESERVE the link itself is
                // reported.
                var (code, attr) = await channel.RequestStatAsync(item.sourcePath, transfer.linkAction == SymbolicLinkAction.FOLLOW).ConfigureAwait(false);
                if (attr == null)
                {
                    throw new FailException(FailCodeFromSftpError(code));
                }
                if (attr.IsLink && transfer.linkAction == SymbolicLinkAction.PRESERVE)
                {
                    item.modify = Helper.DateTimeFromUtcEpoch(attr.mtime);
                }
                else if (attr.IsDirectory)
                {
                    item.isDirectory = true;
                    transferList.SetPath(item.sourcePath, item.isDirectory);
                    await ListAsync(transferList, channel).ConfigureAwait(false);
                    for (int i = 0; i < transferList.listItems.Count; i++)
                    {
                        var listItem = transferList.listItems[i];
                        // Empty names, "." and "..", and names holding a path separator are
                        // skipped, so a listed name cannot point outside its directory.
                        if (!IsSingleEntryName(listItem.FileName))
                        {
                            continue;
                        }
                        var child = new Transfer.Item(item.sourcePath + "/" + listItem.FileName, item.isSourceRemote, item.destPath, item.isDestRemote)
                        {
                            isDirectory = listItem.IsDirectory,
                        };
                        // Directories and links keep size 0, so they are stat'd when the loop
                        // reaches them.
                        if (!listItem.IsDirectory && !listItem.IsLink)
                        {
                            child.size = listItem.Size;
                        }
                        transfer.items.Add(child);
                    }
                }
                else
                {
                    item.isDirectory = false;
                    item.size = attr.size;
                    item.modify = Helper.DateTimeFromUtcEpoch(attr.mtime);
                }
            }
        }
        // The total counts file sizes only; directories add nothing.
        for (int i = 0; i < transfer.items.Count; i++)
        {
            var item = transfer.items[i];
            if (!item.isDirectory)
            {
                transfer.size += item.size;
            }
        }
    }

    /// <summary>
    /// Shell commands use the quick queue and run on the command channel.
    /// </summary>
    public void Execute(TransferCommand transfer)
    {
        quickQueue.Enqueue(transfer);
    }

    /// <summary>
    /// True only for a plain entry name: not empty, not "." or "..", and free of '/' and the
    /// platform separators.
    /// </summary>
    static bool IsSingleEntryName(string? name)
    {
        return !string.IsNullOrEmpty(name)
            && name != "."
            && name != ".."
            && name.IndexOf('/') < 0
            && name.IndexOf(Path.DirectorySeparatorChar) < 0
            && name.IndexOf(Path.AltDirectorySeparatorChar) < 0;
    }

    /// <summary>
    /// Unknown codes map to FAIL, the same as SSH_FX_FAILURE.
    /// </summary>
    static CompletionCode FailCodeFromSftpError(int sftpError)
    {
        switch (sftpError)
        {
            case SSH_FX_OK:
                return CompletionCode.SUCCESS;
            case SSH_FX_EOF:
                return CompletionCode.END_OF_FILE;
            case SSH_FX_NO_SUCH_FILE:
                return CompletionCode.FAIL_PATH_DOES_NOT_EXIST;
            case SSH_FX_PERMISSION_DENIED:
                return CompletionCode.FAIL_PERMISSION_DENIED;
            case SSH_FX_BAD_MESSAGE:
                return CompletionCode.FAIL_PROTOCOL_ERROR;
            case SSH_FX_NO_CONNECTION:
                return CompletionCode.FAIL_NOT_CONNECTED;
            case SSH_FX_CONNECTION_LOST:
                return CompletionCode.SSH_FAIL_LOST_CONNECTION;
            case SSH_FX_OP_UNSUPPORTED:
                return CompletionCode.SSH_FAIL_OPERATION_NOT_SUPPORTED_BY_SERVER;
            case SSH_FX_FAILURE:
                return CompletionCode.FAIL;
            default:
                return CompletionCode.FAIL;
        }
    }

    /// <summary>
    /// With hidden files shown, everything but "." and ".." is visible; otherwise any name starting
    /// with a dot is hidden, so ".profile" shows only in the first mode.
    /// </summary>
    static bool FileIsVisible(string fileName, bool showHiddenFiles)
    {
        if (fileName.Length == 0)
        {
            return false;
        }
        if (showHiddenFiles)
        {
            return fileName != "." && fileName != "..";
        }
        return fileName[0] != '.';
    }

    /// <summary>
    /// Conflict-check downloads go to the detect queue; real downloads go to the operation queue.
    /// </summary>
    public void Get(TransferGet transfer)
    {
        if (transfer.isDetectingConflict)
        {
            transfer.isDetectingConflict = true;
            detectQueue.Enqueue(transfer);
        }
        else
        {
            operationQueue.Enqueue(transfer);
        }
    }

    /// <summary>
    /// Expands the remote items, creates local directories, and downloads each file, checking the
    /// transfer's token between items. A final progress report is sent even after an abort.
    /// </summary>
    async Task GetAsync(TransferGet transfer, Channel channel)
    {
        await EvaluateRemoteTransferSizeAsync(transfer, channel).ConfigureAwait(false);
        for (int i = 0; i < transfer.items.Count; i++)
        {
            if (transfer.cancel.IsCancellationRequested)
            {
                return;
            }

            var item = transfer.items[i];
            if (item.isDirectory)
            {
                _ = Directory.CreateDirectory(item.destPath);
            }
            else
            {
                // A null result is treated as a conflict: the transfer decides through
                // LocalFileExist whether to skip the item, or stop the loop on abort.
                var file = Helper.FileNew(item.destPath, transfer.isOverwrite);
                if (file == null)
                {
                    if (await transfer.LocalFileExist(item, upper).ConfigureAwait(false))
                    {
                        if (transfer.result == CompletionCode.FAIL_ABORTED)
                        {
                            break;
                        }
                        continue;
                    }
                    // When the item is not skipped, creation is retried with overwrite forced, and
                    // a second null throws.
                    file = Helper.FileNew(item.destPath, true);
                    if (file == null)
                    {
                        throw new Exception();
                    }
                }
                try
                {
                    await GetItemAsync(transfer, item, file, channel).ConfigureAwait(false);
                }
                finally
                {
                    file.Close();
                }
                // Local access and write times are set only after the stream is closed, so the
                // write does not change them again.
                if (transfer.isPreserveTime)
                {
                    File.SetLastAccessTime(item.destPath, item.modify.DateTime);
                    File.SetLastWriteTime(item.destPath, item.modify.DateTime);
                }
            }
            item.isCompleted = true;
        }
        SignalProgress(transfer, true);
    }

    /// <summary>
    /// Downloads one file with pipelined reads. The sender issues 30000-byte READs at increasing
    /// offsets and queues their completion sources. A receiver task awaits them in the same order
    /// and writes each chunk, which keeps the file contiguous. A null entry in the queue tells the
    /// receiver to stop.
    /// </summary>
    async Task GetItemAsync(TransferResumable transfer, Transfer.Item item, Stream stream, Channel channel)
    {
        if (transfer.IsTextStream(item.sourcePath))
        {
            stream = new TextStream(stream, transfer.lineEndType);
        }
        // Moving average, in milliseconds, of the gap between replies; it starts at 1 and grows
        // once replies come in.
        float intervalAvg = 1;
        int inFlightCount = 0;
        AsyncFifo<ReadCompletionSource?> receiveQueue = new AsyncFifo<ReadCompletionSource?>();
        Stopwatch watch = new Stopwatch();
        watch.Start();
        var receiveTask = Task.Run(async () =>
        {
            long lastTick = 0;
            // The receiver stops once the item has failed.
            while (item.result == CompletionCode.SUCCESS)
            {
                var source = await receiveQueue.DequeueAsync(upper.Combined.Token).ConfigureAwait(false);
                if (source == null)
                {
                    break;
                }
                var reply = await source.Task.ConfigureAwait(false);
                var tick = watch.ElapsedMilliseconds;
                // Both tasks touch the in-flight count, so it is changed with Interlocked.
                _ = Interlocked.Decrement(ref inFlightCount);
                if (lastTick != 0)
                {
                    var interval = tick - lastTick;
                    // With an average of 1 and a new gap of 9 ms, the average becomes 9*0.25 +
                    // 1*0.75 = 3.
                    intervalAvg = interval * alpha + intervalAvg * invAlpha;
                }
                lastTick = tick;
                await channel.CompleteReadAsync(reply, stream).ConfigureAwait(false);
            }
        });

        byte[]? handle = null;
        try
        {
            (int code, handle) = await channel.RequestOpenAsync(item.sourcePath, SSH_FXF_READ).ConfigureAwait(false);
            if (handle == null)
            {
                item.result = FailCodeFromSftpError(code);
                return;
            }
            // Start of the schedule that predicts when each reply should arrive.
            double expected = watch.ElapsedMilliseconds;
            while (true)
            {
                if (transfer.cancel.IsCancellationRequested)
                {
                    item.result = CompletionCode.FAIL_ABORTED;
                    break;
                }
                // Asks for the rest of the file on the last chunk: size 70000 at progress 60000
                // gives 10000; a zero-byte file sends one zero-length read and then stops.
                int readSize = item.progress + TRANSFER_SIZE > item.size ? (int)(item.size - item.progress) : TRANSFER_SIZE;
                var source = await channel.RequestReadAsync(handle, item.progress, readSize).ConfigureAwait(false);
                receiveQueue.Enqueue(source);
                _ = Interlocked.Increment(ref inFlightCount);

                // Predict when the request will complete and delay if necessary
                expected += intervalAvg;
                var wait = expected - watch.ElapsedMilliseconds;
                // Throttling applies only with more than 5 reads outstanding and the sender ahead
                // of schedule; with an average of 3 ms, ten requests put expected at 30, and at
                // elapsed 6 the sender waits 24 ms.
                if (wait > 0 && inFlightCount > 5)
                {
                    await Task.Delay((int)wait).ConfigureAwait(false);
                }

                // Progress counts bytes requested, not bytes written, so it runs ahead of the
                // stream by the reads still in flight.
                transfer.progress += readSize;
                item.progress += readSize;
                SignalProgress(transfer, false);
                if (item.progress >= item.size)
                {
                    break;
                }
                if (transfer.isPaused)
                {
                    await transfer.WaitUnpauseAsync(upper.Combined.Token).ConfigureAwait(false);
                }
            }
            // Signal end
            receiveQueue.Enqueue(default(ReadCompletionSource));
            // All queued chunks must be written before the finally block closes the handle.
            await receiveTask.ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            item.result = CompletionCode.FAIL_ABORTED;
            return;
        }
        catch (Exception e)
        {
            item.result = (CompletionCode)e.HResult;
            return;
        }
        finally
        {
            // Closing is a no-op when the open failed, because RequestCloseAsync returns at once
            // for a null handle.
            _ = await channel.RequestCloseAsync(handle).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Never returns null: an empty string stands in when the home directory was not obtained.
    /// </summary>
    public string GetHomeDir()
    {
        return homeDir ?? string.Empty;
    }

    /// <summary>
    /// Asks the server for the real path of "."; on failure homeDir takes the returned null and
    /// only a log message is written.
    /// </summary>
    async Task GetHomeDirAsync(Channel channel)
    {
        (int code, homeDir) = await channel.RequestRealPathAsync(".").ConfigureAwait(false);
        if (code != SSH_FX_OK)
        {
            upper.LogMessage($"Error getting home directory: {FailCodeFromSftpError(code)}");
        }
    }

    /// <summary>
    /// Follows links. A stat failure or an unrecognized type gives a default ItemType; directories
    /// and regular files get ItemType(true) and ItemType(false).
    /// </summary>
    async Task<ItemType> GetRemoteFileTypeAsync(string path, Channel channel)
    {
        var (_, attr) = await channel.RequestStatAsync(path).ConfigureAwait(false);
        if (attr == null)
        {
            return new ItemType();
        }
        switch (attr.permissions & SFTP_TYPE_MASK)
        {
            case SFTP_TYPE_DIR:
                return new ItemType(true);
            case SFTP_TYPE_REGULAR:
                return new ItemType(false);
            default:
                return new ItemType();
        }
    }

    /// <summary>
    /// In-memory downloads run on the operation queue like file downloads.
    /// </summary>
    public void GetToMem(TransferMemGet transfer)
    {
        operationQueue.Enqueue(transfer);
    }

    /// <summary>
    /// For a directory, opens it, reads batches until a status reply, and closes the handle even on
    /// failure; EOF is the normal end and leaves the result untouched. For any other path, one stat
    /// yields a single item named by the last path component.
    /// </summary>
    async Task ListAsync(TransferList transfer, Channel channel)
    {
        if (transfer.isDirectory)
        {
            (int code, byte[]? handle) = await channel.RequestOpenDirAsync(transfer.destPath).ConfigureAwait(false);
            if (handle == null)
            {
                transfer.result = FailCodeFromSftpError(code);
                return;
            }
            try
            {
                while (true)
                {
                    (code, var list) = await channel.RequestReadsDirAsync(handle).ConfigureAwait(false);
                    if (list == null)
                    {
                        if (code != SSH_FX_EOF)
                        {
                            transfer.result = FailCodeFromSftpError(code);
                        }
                        break;
                    }
                    foreach (var item in list)
                    {
                        if (FileIsVisible(item.FileName, transfer.isShowHidden))
                        {
                            // Under FOLLOW, each link is stat'd through its target to learn
                            // whether it is a directory and its size; if that fails the entry is
                            // marked as a broken link with size 0.
                            if (item.IsLink && transfer.linkAction == SymbolicLinkAction.FOLLOW)
                            {
                                (code, var itemAttr) = await channel.RequestStatAsync(transfer.destPath + "/" + item.FileName).ConfigureAwait(false);
                                if (itemAttr != null)
                                {
                                    item.IsDirectory = itemAttr.IsDirectory;
                                    item.Size = item.IsDirectory ? 0 : itemAttr.size;
                                }
                                else
                                {
                                    item.IsBrokenLink = true;
                                    item.Size = 0;
                                }
                            }
                            transfer.listItems.Add(item);
                        }
                    }
                }
            }
            finally
            {
                _ = await channel.RequestCloseAsync(handle).ConfigureAwait(false);
            }
        }
        else
        {
            (int code, var attr) = await channel.RequestStatAsync(transfer.destPath).ConfigureAwait(false);
            if (attr == null)
            {
                transfer.result = FailCodeFromSftpError(code);
                return;
            }
            var item = new ListItem
            {
                FileName = transfer.destPath.LastPathComponent(true),
                Size = attr.size,
                Modify = Helper.DateTimeFromUtcEpoch(attr.mtime),
            };
            transfer.listItems.Add(item);
        }
    }

    /// <summary>
    /// Expands the remote items and marks each file whose local destination already exists with
    /// FAIL_FILE_DOES_EXIST; nothing is downloaded.
    /// </summary>
    async Task LocalDetectAsync(TransferGet transfer, Channel channel)
    {
        await EvaluateRemoteTransferSizeAsync(transfer, channel).ConfigureAwait(false);
        for (int i = 0; i < transfer.items.Count; i++)
        {
            var item = transfer.items[i];
            try
            {
                if (!item.isDirectory && File.Exists(item.destPath))
                {
                    item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                }
                item.isCompleted = true;
            }
            catch (Exception e)
            {
                item.result = (CompletionCode)e.HResult;
                if (e is OutOfMemoryException)
                {
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// Downloads the single item into the transfer's own stream.
    /// </summary>
    async Task MemGetAsync(TransferMemGet transfer, Channel channel)
    {
        var item = transfer.items[0];
        await GetItemAsync(transfer, item, transfer.stream, channel).ConfigureAwait(false);
        SignalProgress(transfer, true);
        item.isCompleted = true;
    }

    /// <summary>
    /// Uploads the single item from the transfer's byte array through a MemoryStream.
    /// </summary>
    async Task MemPutAsync(TransferMemPut transfer, Channel channel)
    {
        var item = transfer.items[0];
        var stream = new MemoryStream(transfer.buffer);
        await PutItemAsync(transfer, item, stream, channel).ConfigureAwait(false);
        SignalProgress(transfer, true);
        item.isCompleted = true;
    }

    /// <summary>
    /// Conflict-check moves go to the detect queue; real moves go to the operation queue.
    /// </summary>
    public void Move(TransferMove transfer)
    {
        if (transfer.isDetectingConflict)
        {
            detectQueue.Enqueue(transfer);
        }
        else
        {
            operationQueue.Enqueue(transfer);
        }
    }

    /// <summary>
    /// Creates destination directories, renames each file on the server after the conflict check,
    /// then removes the emptied source directories from the deepest up. Unlike CopyAsync, no shell
    /// command is involved.
    /// </summary>
    async Task MoveAsync(TransferMove transfer, Channel channel)
    {
        await EvaluateRemoteTransferSizeAsync(transfer, channel).ConfigureAwait(false);
        for (int i = 0; i < transfer.items.Count; i++)
        {
            var item = transfer.items[i];
            try
            {
                if (item.isDirectory)
                {
                    _ = await channel.RequestMakeDirAsync(item.destPath).ConfigureAwait(false);
                }
                else
                {
                    var (conflict, overwrite) = await ManageRemoteConflict(transfer, item, channel).ConfigureAwait(false);
                    if (conflict && !overwrite)
                    {
                        if (transfer.result == CompletionCode.FAIL_ABORTED)
                        {
                            break;
                        }
                        continue;
                    }
                    if (overwrite)
                    {
                        // An existing destination the user agreed to overwrite is removed first,
                        // and the remove's result is ignored.
                        _ = await channel.RequestRemoveAsync(item.destPath, false).ConfigureAwait(false);
                    }
                    await MoveItemAsync(transfer, item, channel).ConfigureAwait(false);
                }
                item.isCompleted = true;
            }
            catch (Exception e)
            {
                item.result = (CompletionCode)e.HResult;
                if (e is OutOfMemoryException)
                {
                    throw;
                }
            }
        }

        // Clean source directory structure on success
        for (int i = transfer.items.Count - 1; i >= 0; i--)
        {
            var item = transfer.items[i];
            if (item.isDirectory)
            {
                try
                {
                    _ = await channel.RequestRemoveAsync(item.sourcePath, true).ConfigureAwait(false);
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// A server-side rename; the status code becomes the item's result.
    /// </summary>
    async Task MoveItemAsync(TransferResumable transfer, Transfer.Item item, Channel channel)
    {
        int code = await channel.RequestRenameAsync(item.sourcePath, item.destPath).ConfigureAwait(false);
        item.result = FailCodeFromSftpError(code);
    }

    /// <summary>
    /// Directory creation uses the quick queue.
    /// </summary>
    public void NewDir(TransferNewDir transfer)
    {
        quickQueue.Enqueue(transfer);
    }

    /// <summary>
    /// Stores the mkdir status code as the transfer's result, so an existing directory shows as a
    /// failure here.
    /// </summary>
    async Task NewDirAsync(TransferNewDir transfer, Channel channel)
    {
        var code = await channel.RequestMakeDirAsync(transfer.destPath).ConfigureAwait(false);
        transfer.result = FailCodeFromSftpError(code);
    }

    /// <summary>
    /// Conflict-check uploads go to the detect queue; real uploads go to the operation queue.
    /// </summary>
    public void Put(TransferPut transfer)
    {
        if (transfer.isDetectingConflict)
        {
            detectQueue.Enqueue(transfer);
        }
        else
        {
            operationQueue.Enqueue(transfer);
        }
    }

    /// <summary>
    /// Sizes the items with the transfer's own Evaluate rather than remote stat, since the sources
    /// are local. Each file is uploaded after the conflict check, checking the token between items.
    /// </summary>
    async Task PutAsync(TransferPut transfer, Channel channel)
    {
        transfer.Evaluate();

        for (int i = 0; i < transfer.items.Count; i++)
        {
            if (transfer.cancel.IsCancellationRequested)
            {
                return;
            }

            var item = transfer.items[i];
            if (item.isDirectory)
            {
                // The result lands on a throwaway TransferNewDir, so an existing remote directory
                // does not fail the item.
                await NewDirAsync(new TransferNewDir(item.destPath), channel).ConfigureAwait(false);
            }
            else
            {
                var (conflict, overwrite) = await ManageRemoteConflict(transfer, item, channel).ConfigureAwait(false);
                if (conflict && !overwrite)
                {
                    if (transfer.result == CompletionCode.FAIL_ABORTED)
                    {
                        break;
                    }
                    continue;
                }
                // The local file is opened only after the conflict is settled, so skipped items
                // are never opened.
                using var file = new FileStream(item.sourcePath, FileMode.Open, FileAccess.Read);
                await PutItemAsync(transfer, item, file, channel).ConfigureAwait(false);
                file.Close();
                // Time setting failures are stored on the item, which is still marked completed.
                if (transfer.isPreserveTime)
                {
                    try
                    {
                        await channel.RequestSetStatAsync(item.destPath, item).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        item.result = CompletionCode.FAIL_ABORTED;
                    }
                    catch (Exception e)
                    {
                        item.result = (CompletionCode)e.HResult;
                    }
                }
            }
            item.isCompleted = true;
        }
        SignalProgress(transfer, true);
    }

    /// <summary>
    /// Uploads one stream with pipelined writes. Each chunk is sent at once and its waiter queued,
    /// while a status task checks replies in order and throws on the first non-OK. The byte buffer
    /// is refilled for every chunk.
    /// </summary>
    async Task PutItemAsync(TransferResumable transfer, Transfer.Item item, Stream stream, Channel channel)
    {
        if (transfer.IsTextStream(item.sourcePath))
        {
            stream = new TextStream(stream, transfer.lineEndType);
        }
        AsyncFifo<TaskCompletionSource<WorkBuffer>?> statusQueue = new AsyncFifo<TaskCompletionSource<WorkBuffer>?>();
        var statusTask = Task.Run(async () =>
        {
            while (true)
            {
                var pair = await statusQueue.DequeueAsync(upper.Combined.Token).ConfigureAwait(false);
                if (pair == null)
                {
                    break;
                }
                var reply = await pair.Task.ConfigureAwait(false);
                channel.CompleteWrite(reply);
            }
        });

        byte[]? handle = null;
        try
        {
            (int code, handle) = await channel.RequestOpenAsync(item.destPath, SSH_FXF_READ | SSH_FXF_WRITE | SSH_FXF_CREAT | SSH_FXF_TRUNC).ConfigureAwait(false);
            if (handle == null)
            {
                item.result = FailCodeFromSftpError(code);
                return;
            }
            byte[] buffer = new byte[TRANSFER_SIZE];
            long offset = 0;
            while (true)
            {
                if (transfer.cancel.IsCancellationRequested)
                {
                    item.result = CompletionCode.FAIL_ABORTED;
                    break;
                }
                int readCount = await stream.ReadAsync(buffer, upper.Combined.Token).ConfigureAwait(false);
                // Finish if end is reached
                if (readCount == 0)
                {
                    // At end of stream, progress is topped up to item.size so the totals finish at
                    // 100 percent even if fewer bytes were read.
                    if (item.progress >= item.size)
                    {
                        break;
                    }
                    transfer.progress += item.size - item.progress;
                    item.progress = item.size;
                    break;
                }
                var status = await channel.RequestWriteAsync(handle, offset, buffer.AsMemory(0, readCount)).ConfigureAwait(false);
                statusQueue.Enqueue(status);
                // offset counts bytes actually sent, while progress is clamped to item.size; if
                // text conversion turns 100 bytes into 104, offset ends at 104 and progress at
                // 100.
                offset += readCount;
                if (item.progress + readCount > item.size)
                {
                    readCount = (int)(item.size - item.progress);
                }
                transfer.progress += readCount;
                item.progress += readCount;
                SignalProgress(transfer, false);
                if (transfer.isPaused)
                {
                    await transfer.WaitUnpauseAsync(upper.Combined.Token).ConfigureAwait(false);
                }
            }
            // The null entry stops the status task, and awaiting it confirms every write before
            // the handle is closed.
            statusQueue.Enqueue(default);
            await statusTask.ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            item.result = CompletionCode.FAIL_ABORTED;
            return;
        }
        catch (Exception e)
        {
            item.result = (CompletionCode)e.HResult;
            return;
        }
        finally
        {
            _ = await channel.RequestCloseAsync(handle).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// In-memory uploads run on the operation queue.
    /// </summary>
    public void PutFromMem(TransferMemPut transfer)
    {
        operationQueue.Enqueue(transfer);
    }

    /// <summary>
    /// Listings use the quick queue.
    /// </summary>
    public void QueryList(TransferList transfer)
    {
        quickQueue.Enqueue(transfer);
    }

    /// <summary>
    /// Runs the transfer's own Evaluate, then marks each file whose remote destination is a regular
    /// file with FAIL_FILE_DOES_EXIST; directories are skipped.
    /// </summary>
    async Task RemoteDetectAsync(TransferResumable transfer, Channel channel)
    {
        transfer.Evaluate();
        for (int i = 0; i < transfer.items.Count; i++)
        {
            var item = transfer.items[i];
            try
            {
                if (item.isDirectory)
                {
                    continue;
                }
                var remoteType = await GetRemoteFileTypeAsync(item.destPath, channel).ConfigureAwait(false);
                if (remoteType.IsFile)
                {
                    item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                }
                item.isCompleted = true;
            }
            catch (Exception e)
            {
                item.result = (CompletionCode)e.HResult;
                if (e is OutOfMemoryException)
                {
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// Returns whether the destination is an existing regular file and whether to overwrite it. A
    /// skip-all state skips without asking, an overwrite state overwrites without asking, and
    /// otherwise the owner is asked. Callers skip the item when it exists and is not overwritten,
    /// and stop when the transfer result is FAIL_ABORTED.
    /// </summary>
    async Task<(bool exists, bool overwrite)> ManageRemoteConflict(TransferResumable transfer, Transfer.Item item, Channel channel)
    {
        bool exists = false;
        bool overwrite = false;
        var remoteType = await GetRemoteFileTypeAsync(item.destPath, channel).ConfigureAwait(false);
        // Only a regular file counts as a conflict; a directory or any other type at the
        // destination does not.
        if (remoteType.IsFile)
        {
            exists = true;
            if (transfer.isSkip)
            {
                item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
            }
            else if (!transfer.isOverwrite)
            {
                var response = await upper.FileExistsAsync(item.destPath).ConfigureAwait(false);
                switch (response)
                {
                    case FileExistsResponse.FILE_EXISTS_SKIP_ALL:
                        // Sets the skip state, so later items in this transfer are skipped without
                        // asking.
                        transfer.isSkip = true;
                        item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                        break;
                    case FileExistsResponse.FILE_EXISTS_SKIP:
                        item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                        break;
                    case FileExistsResponse.FILE_EXISTS_ABORT:
                        item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                        transfer.result = CompletionCode.FAIL_ABORTED;
                        break;
                    case FileExistsResponse.FILE_EXISTS_OVERWRITE_ALL:
                        // Sets the overwrite state, so later items are overwritten without asking.
                        transfer.isOverwrite = true;
                        overwrite = true;
                        break;
                    case FileExistsResponse.FILE_EXISTS_OVERWRITE:
                        overwrite = true;
                        break;
                    default:
                        // An unrecognized answer aborts the item and marks the transfer FAIL.
                        item.result = CompletionCode.FAIL_ABORTED;
                        transfer.result = CompletionCode.FAIL;
                        break;
                }
            }
            else
            {
                overwrite = true;
            }
        }
        return (exists, overwrite);
    }

    public void Rename(TransferRename transfer)
    {
        quickQueue.Enqueue(transfer);
    }

    /// <summary>
    /// In conflict-check mode, any existing entry at the destination, file or directory, gives
    /// FAIL_FILE_DOES_EXIST and nothing is renamed. Otherwise the regular conflict rules apply, an
    /// accepted overwrite removes the destination first, and the rename's status becomes the
    /// result.
    /// </summary>
    async Task RenameAsync(TransferRename transfer, Channel channel)
    {
        var item = transfer.items[0];
        if (transfer.isDetectingConflict)
        {
            var (code, attr) = await channel.RequestStatAsync(item.destPath).ConfigureAwait(false);
            if (attr != null)
            {
                transfer.result = CompletionCode.FAIL_FILE_DOES_EXIST;
            }
            item.isCompleted = true;
            return;
        }
        var (conflict, overwrite) = await ManageRemoteConflict(transfer, item, channel).ConfigureAwait(false);
        if (conflict && !overwrite)
        {
            return;
        }
        if (overwrite)
        {
            _ = await channel.RequestRemoveAsync(item.destPath, false).ConfigureAwait(false);
        }
        int replyCode = await channel.RequestRenameAsync(item.sourcePath, item.destPath).ConfigureAwait(false);
        transfer.result = FailCodeFromSftpError(replyCode);
        item.isCompleted = true;
    }

    /// <summary>
    /// Updates the transfer's overwrite choices, then requeues it: renames go back to the quick
    /// queue and everything else to the operation queue.
    /// </summary>
    public TransferResumable Resume(TransferResumable transfer, bool isOverwrite, string[]? overwritePaths)
    {
        transfer.Resume(isOverwrite, overwritePaths);
        if (transfer is TransferRename)
        {
            quickQueue.Enqueue(transfer);
        }
        else
        {
            operationQueue.Enqueue(transfer);
        }
        return transfer;
    }

    public void SetTransferBufferSize(int bufferSize)
    {
    }

    /// <summary>
    /// Reports at most once per 250 ms unless isLast; a call 100 ms after the previous report is
    /// dropped, while a final call always goes out and resets the tick.
    /// </summary>
    void SignalProgress(TransferResumable transfer, bool isLast)
    {
        var tick = Environment.TickCount64;
        if ((tick - lastTransferProgress > PROGRESS_INTERVAL) | isLast)
        {
            upper.SendProgress(transfer, transfer.progress, transfer.size, isLast);
            lastTransferProgress = tick;
        }
    }
}
