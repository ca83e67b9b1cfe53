/*
 * Runs file operations on a remote host over SSH by sending shell commands and speaking the scp
 * protocol over command channels. Public methods wrap each request in a Transfer, put it on one of
 * three queues and return it at once; DoSessionAsync connects, authenticates, detects the server
 * type, picks a request builder, reads the home directory and then runs one consumer loop per
 * queue. The quick loop reuses the session's setup channel, while the detect and operation loops
 * each build their own SshExecute. Every dequeued request is reported through
 * upper.TransferCompleted, and a plain Transfer on a queue ends that queue's loop. Progress
 * reports from all transfers share one throttle timestamp.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Daldevel.Protocols.Core
{
    internal partial class Scp
    {
        /// <summary>
        /// Milliseconds, compared against Environment.TickCount64 differences in SignalProgress.
        /// </summary>
        const int PROGRESS_INTERVAL = 250;
        /// <summary>
        /// Largest number of file bytes PutItemAsync reads and writes per channel write.
        /// </summary>
        const int PUT_PACKET_SIZE = 1500;

        /// <summary>
        /// Set by GetHomeDirAsync during session start; GetHomeDir gives an empty string until
        /// then.
        /// </summary>
        string? homeDir;
        /// <summary>
        /// Tick count of the last progress report, shared by every transfer, so reports from
        /// parallel loops are throttled together.
        /// </summary>
        long lastTransferProgress;
        /// <summary>
        /// DoSessionAsync runs detection only when this is AUTO and then picks requestBuilder from
        /// it; ListAsync and GetHomeDirAsync also branch on it.
        /// </summary>
        ServerType serverType;
        /// <summary>
        /// Read from IG.Batch at session start; when not null it is passed to every SshExecute the
        /// session creates.
        /// </summary>
        string? shell;

        readonly Upper upper;
        /// <summary>
        /// Conflict-detection requests, consumed by DoDetectAsync.
        /// </summary>
        readonly AsyncFifo<Transfer> detectQueue = new();
        readonly AsyncFifo<Transfer> operationQueue = new();
        /// <summary>
        /// Short requests (listing, rename, new directory, raw commands), consumed by DoQuickAsync
        /// on the session's setup channel.
        /// </summary>
        readonly AsyncFifo<Transfer> quickQueue = new();

        /// <summary>
        /// Every command line sent to the server comes from this builder; it stays the Unix builder
        /// until DoSessionAsync replaces it after server detection.
        /// </summary>
        ScpRequestBuilder requestBuilder = new ScpUnixRequestBuilder();

        public Scp(Upper upper)
        {
            this.upper = upper;
        }

        /// <summary>
        /// A null transfer cancels the session-wide token that all three queue loops wait on;
        /// otherwise only that transfer's token is cancelled, which the Get and Put loops poll
        /// between items and packets.
        /// </summary>
        public void Abort(Transfer? transfer)
        {
            if (transfer == null)
                upper.Cancel.Cancel();
            else
                transfer.cancel.Cancel();
        }

        /// <summary>
        /// Returns at once; when sshRequested is given it later receives either the connected Ssh
        /// object or the exception that ended the connection attempt.
        /// </summary>
        public void Connect(AsyncFifo<object>? sshRequested)
        {
            Task.Run(() => DoSessionAsync(sshRequested));
        }

        /// <summary>
        /// In detect-conflicts mode the transfer only has its destinations checked for existing
        /// files; any other mode performs the copy.
        /// </summary>
        public TransferCopy Copy(string[] sourcePaths, string destinationDir, TransferMode mode)
        {
            var transfer = new TransferCopy(sourcePaths, destinationDir, mode); 

            if (mode == TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
                detectQueue.Enqueue(transfer);
            else
                operationQueue.Enqueue(transfer);

            return transfer;
        }

        /// <summary>
        /// Expands source directories first, then walks the items in list order, creating each
        /// directory and issuing one copy or move command per file; because expansion appends
        /// children after their parent, a directory is created before its contents.
        /// </summary>
        async Task CopyMoveAsync(TransferResumable transfer, SshExecute channel)
        {
            await EvaluateRemoteTransferSizeAsync(transfer, channel);

            for (int i = 0; i < transfer.items.Count; i++)
            {
                var item = transfer.items[i];
                try
                {
                    if (item.isDirectory)
                    {
                        await NewDirAsync(new TransferNewDir(item.destPath), channel);
                    }
                    else
                    {
                        // With overwrite off, an existing destination file skips the item; an
                        // abort answer from the user stops the whole transfer.
                        if (await RemoteFileExistAsync(transfer, item, item.destPath, channel))
                        {
                            if (transfer.result == CompletionCode.FAIL_ABORTED)
                                break;
                            continue;
                        }

                        await CopyMoveItemAsync(transfer, item, item.destPath, channel);
                    }

                    item.isCompleted = true;
                }
                catch (Exception error)
                {
                    // The exception's HResult is stored as the item's completion code and the loop
                    // goes on with the next item.
                    item.result = (CompletionCode)error.HResult;
                    if (error is OutOfMemoryException)
                        throw;
                }
            }

            // Files were moved one by one, so the source directories remain; they are deleted in
            // reverse list order so nested directories, appended after their parents, go first,
            // and any failure here is ignored.
            if (transfer is TransferMove)
            {
                for (int i = transfer.items.Count - 1; i >= 0; i--)
                {
                    var item = transfer.items[i];
                    if (item.isDirectory)
                    {
                        try
                        {
                            var request = requestBuilder.MakeDeleteRequest(item.sourcePath, true);
                            await channel.ExecuteCommandAsync(request);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        async Task CopyMoveItemAsync(TransferResumable transfer, Transfer.Item item, string destPath, SshExecute channel)
        {
            // The transfer type alone selects the copy or the move command for this one file.
            WorkBuffer? request = transfer is TransferCopy
                ? requestBuilder.MakeCopyRequest(item.sourcePath, destPath) 
                : requestBuilder.MakeMoveRequest(item.sourcePath, destPath);

           await channel.ExecuteCommandAsync(request);

            // A false result char from the reply marks only this item as failed; the transfer
            // continues.
            if (!channel.GetResultCharFromReply())
                item.result = CompletionCode.FAIL;
        }

        public TransferDelete Delete(string[] paths)
        {
            var transfer = new TransferDelete(paths);
            operationQueue.Enqueue(transfer);
            return transfer;
        }

        /// <summary>
        /// Items are expanded first and then deleted from the end of the list, so entries added by
        /// expansion are removed before the directories that contain them.
        /// </summary>
        async Task DeleteAsync(TransferDelete transfer, SshExecute channel)
        {
            // depth first
            await EvaluateRemoteTransferSizeAsync(transfer, channel);

            for (int i = transfer.items.Count - 1; i >= 0; i--)
            {
                var item = transfer.items[i];
                try
                {
                    await DeleteItemAsync(item, channel);
                    item.isCompleted = true;
                }
                catch (Exception error)
                {
                    item.result = (CompletionCode)error.HResult;
                    if (error is OutOfMemoryException)
                        throw;
                }
            }
        }

        async Task DeleteItemAsync(Transfer.Item item, SshExecute channel)
        {
            var request = requestBuilder.MakeDeleteRequest(item.sourcePath, item.isDirectory);

            await channel.ExecuteCommandAsync(request);

            // Any failing delete is reported as the path not existing, whatever the server's
            // reason.
            if (!channel.GetResultCharFromReply())
                item.result = CompletionCode.FAIL_PATH_DOES_NOT_EXIST;
        }

        /// <summary>
        /// Classifies the server by how its shell echoes a quoted string; both Windows-style
        /// answers set WINDOWS, and anything else is treated as UNIX.
        /// </summary>
        async Task DetectServer(Ssh ssh, SshExecute channel)
        {
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Detecting server");

            WorkBuffer request = new(100);

            // A POSIX shell joins the adjacent quoted parts and prints autodetect with no quotes,
            // which matches neither check below.
            request.Append("echo \"auto\"\"detect\""u8);

            var reply = await channel.ExecuteCommandAsync(request);

            if (reply.Span.IndexOf("\"auto\"\"detect\""u8) >= 0) // cmd.exe echoing back the command
                serverType = ServerType.WINDOWS;
            else if (reply.Span.IndexOf("auto\"detect"u8) >= 0) // powershell echoing back the output, will echo the command at a later time
                serverType = ServerType.WINDOWS;
            else
                serverType = ServerType.UNIX;
        }

        /// <summary>
        /// A plain Transfer matches no handled type in the loops' switches, so each loop returns
        /// when it dequeues one; anything still queued behind it is drained and reported by
        /// DoSessionAsync.
        /// </summary>
        public void Disconnect()
        {
            quickQueue.Enqueue(new Transfer());
            operationQueue.Enqueue(new Transfer());
            detectQueue.Enqueue(new Transfer());
        }

        /// <summary>
        /// Detect loop with its own channel: downloads are checked against local files, uploads,
        /// copies and moves against remote destination files; no data is moved.
        /// </summary>
        async Task DoDetectAsync(Ssh ssh)
        {
            var channel = (shell == null) ? new SshExecute(ssh, upper) : new SshExecute(ssh, upper, shell);

            for (;;)
            {
                // A cancellation while waiting here is outside the try block, so it ends the loop
                // instead of marking a transfer.
                var transfer = await detectQueue.DequeueAsync(upper.Cancel.Token);
                try
                {
                    switch (transfer)
                    {
                        case TransferGet t:
                            await LocalDetectAsync(t, channel); break;

                        case TransferPut:
                        case TransferCopy:
                        case TransferMove:
                            await RemoteDetectAsync((TransferResumable)transfer, channel); break;

                        case null:
                            break;

                        default:
                            // Any type without a case, including the plain Transfer marker,
                            // returns here without calling TransferCompleted.
                            return;  // end-of-queue marker
                    }
                }
                catch (OperationCanceledException)
                {
                    transfer.result = CompletionCode.FAIL_ABORTED;
                }
                catch (Exception error)
                {
                    // Other failures store the exception's HResult as the transfer's completion
                    // code.
                    transfer.result = (CompletionCode)error.HResult;
                }

                upper.TransferCompleted(transfer);
            }
        }

        /// <summary>
        /// Operation loop with its own channel: runs data transfers one at a time in queue order,
        /// so a long download blocks later operations but not quick requests.
        /// </summary>
        async Task DoOperationAsync(Ssh ssh)
        {
            var channel = (shell == null) ? new SshExecute(ssh, upper) : new SshExecute(ssh, upper, shell);

            for (; ;)
            {
                var transfer = await operationQueue.DequeueAsync(upper.Cancel.Token);
                try
                {
                    switch (transfer)
                    {
                        case TransferDelete t:
                            await DeleteAsync(t, channel); break;

                        case TransferGet t:
                            await GetAsync(t, channel); break;

                        case TransferPut t:
                            await PutAsync(t, channel); break;

                        case TransferCopy t:
                            await CopyMoveAsync(t, channel); break;

                        case TransferMove t:
                            await CopyMoveAsync(t, channel); break;

                        case TransferMemGet t:
                            await MemGetAsync(t, channel); break;

                        case TransferMemPut t:
                            await MemPutAsync(t, channel); break;

                        case null:
                            break;

                        default:
                            return; // end-of-queue marker
                    }
                }
                catch (OperationCanceledException)
                {
                    transfer.result = CompletionCode.FAIL_ABORTED;
                }
                catch (Exception error)
                {
                    transfer.result = (CompletionCode)error.HResult;
                }

                upper.TransferCompleted(transfer);
            }
        }

        /// <summary>
        /// Uses the channel DoSessionAsync created, which is idle by then because detection and the
        /// home-directory query finish before this loop starts.
        /// </summary>
        async Task DoQuickAsync(SshExecute channel)
        {
            for (;;)
            {
                var transfer = await quickQueue.DequeueAsync(upper.Cancel.Token);
                try
                {
                    switch (transfer)
                    {
                        case TransferList t:
                            await ListAsync(t, channel); break;

                        case TransferRename t:
                            await RenameAsync(t, channel); break;

                        case TransferNewDir t:
                            await NewDirAsync(t, channel); break;

                        case TransferCommand t:
                            // The command's raw reply bytes are decoded as UTF-8 into t.reply.
                            t.reply = Encoding.UTF8.GetString((await channel.ExecuteCommandAsync(t.command, t.input)).Span); break;

                        case null:
                            break;

                        default:
                            return; // end-of-queue marker
                    }
                }
                catch (OperationCanceledException)
                {
                    transfer.result = CompletionCode.FAIL_ABORTED;
                }
                catch (Exception error)
                {
                    transfer.result = (CompletionCode)error.HResult;
                }

                upper.TransferCompleted(transfer);
            }
        }

        /// <summary>
        /// Order matters: network connect, SSH handshake and user authentication must finish before
        /// the SSH loops start, and the request builder must be chosen before the home-directory
        /// query, which uses it. Any exception up to the point the Ssh object is handed over goes
        /// both to sshRequested and to upper.SendResult.
        /// </summary>
        protected async Task DoSessionAsync(AsyncFifo<object>? sshRequested)
        {
            try
            {
                if (upper.VerboseLevel > 0)
                    upper.LogVerbose($"Starting SCP, verbose level: {upper.VerboseLevel}");

                shell = upper.String(IG.Batch, 0);
                
                var connection = Ssh.GetConnection(upper);

                string host = upper.String(IG.Hostname, 0) ?? throw new ArgumentException("No host provided");
                int port = (int)upper.Value(IG.Port, 0);
                var networkFamilyHint = (NetworkFamilyHint)(int)upper.Value(IG.IpType, 0);

                if (upper.VerboseLevel > 0)
                    upper.LogVerbose($"Connecting to: {host}:{port} ({networkFamilyHint})");

                // The socket connects to the resolved host, while the Ssh object gets the host
                // name as configured.
                await connection.ConnectAsync(upper.String(IG.HostResolved, 0) ?? throw new ArgumentException("No host provided"), port, networkFamilyHint, upper.Cancel.Token);
                
                Ssh ssh = new Ssh(host, port, connection.Stream, upper);
                await ssh.ConnectAsync();

                await ssh.AuthenticateUserAsync(SshTransport.Main);

                ssh.StartProcessLoop();
                ssh.StartPingLoop();

                if (sshRequested != null)
                {
                    sshRequested.Enqueue(ssh);
                    // Cleared so the catch block does not also hand an exception to a requester
                    // that already received the Ssh object.
                    sshRequested = null;
                }

                var channel = (shell == null) ? new SshExecute(ssh, upper) : new SshExecute(ssh, upper, shell);

                if (serverType == ServerType.AUTO)
                    await DetectServer(ssh, channel);

                // POWERSHELL shares the Windows builder; unknown values fall back to Unix.
                requestBuilder = serverType switch
                {
                    ServerType.UNIX => new ScpUnixRequestBuilder(),
                    ServerType.WINDOWS => new ScpWindowsRequestBuilder(),
                    ServerType.POWERSHELL => new ScpWindowsRequestBuilder(),
                    _ => new ScpUnixRequestBuilder()
                };

                await GetHomeDirAsync(channel);

                var quickTask = DoQuickAsync(channel);
                var detectTask = DoDetectAsync(ssh);
                var operationTask = DoOperationAsync(ssh);

                // Reported only after the three loops are running.
                upper.Connected();

                Task sftpTasks = Task.WhenAll(quickTask, detectTask, operationTask);
                Task sshTask = ssh.GetProcessLoopTask();

                // Awaiting the finished task rethrows its exception, if any, into the catch block
                // below.
                var completedTask = await Task.WhenAny(sftpTasks, sshTask);
                await completedTask;
                
                // The SSH process loop ended first, so a marker is queued on each queue to stop
                // the three loops before continuing.
                if (completedTask == sshTask)
                {
                    quickQueue.Enqueue(new Transfer());
                    detectQueue.Enqueue(new Transfer());
                    operationQueue.Enqueue(new Transfer());

                    await sftpTasks;
                }

                // Requests left behind the markers are still reported, each without having been
                // run.
                foreach (var item in quickQueue.DequeAll())
                    upper.TransferCompleted(item);

                foreach (var item in detectQueue.DequeAll())
                    upper.TransferCompleted(item);

                foreach (var item in operationQueue.DequeAll())
                    upper.TransferCompleted(item);
            }
            catch (Exception error)
            {
                sshRequested?.Enqueue(error);
                upper.LogMessage(error.Message);
                upper.SendResult(error);
            }

            // Reached on success and failure alike: graceful shutdown is signalled now and hard
            // cancellation follows 500 ms later.
            upper.Disconnected();
            upper.Graceful.Cancel();
            upper.Cancel.CancelAfter(500);
        }

        /// <summary>
        /// Turns the item list into the full tree and totals the size. The loop re-reads Count, so
        /// children appended inside it are visited too, expanding the tree breadth first. Example:
        /// [A] where A holds file f of 10 bytes and directory B becomes [A, A/f, A/B], then B's
        /// children are appended when A/B is reached; transfer.size grows by 10 plus B's file
        /// sizes.
        /// </summary>
        async Task EvaluateRemoteTransferSizeAsync(TransferResumable transfer, SshExecute channel)
        {
            // A resumed transfer keeps its already expanded list and sizes.
            if (transfer.isResuming == true)
                return;

            // One listing request object is reused for every directory; hidden entries are
            // included so nothing is left out of a copy, move or delete.
            var transferList = new TransferList(string.Empty, false) { isShowHidden = true };

            for (int itemIndex = 0; itemIndex < transfer.items.Count; itemIndex++)
            {
                var item = transfer.items[itemIndex];

                // Items with a positive size are taken as files already known and are not queried
                // again.
                if (item.size <= 0)
                {
                    var type = await GetRemoteFileTypeAsync(item.sourcePath, channel);

                    if (type.IsDirectory)
                    {
                        item.isDirectory = true;

                        transferList.SetPath(item.sourcePath, item.isDirectory);
                        await ListAsync(transferList, channel);

                        for (int i = 0; i < transferList.listItems.Count; i++)
                        {
                            var listItem = transferList.listItems[i];
                            // Child source paths join with '/' whatever the server type.
                            Transfer.Item childItem = new(item.sourcePath + "/" + listItem.FileName, item.isSourceRemote, item.destPath, item.isDestRemote)
                            {
                                isDirectory = listItem.IsDirectory
                            };

                            // Directory children get no size from the listing; only files count
                            // toward the total below.
                            if (listItem.IsDirectory == false)
                                childItem.size = listItem.Size;

                            transfer.items.Add(childItem);
                        }
                    }
                    else
                    {
                        item.isDirectory = false;
                        item.size = await GetRemoteFileSizeAsync(item.sourcePath, channel);
                    }
                }
            }

            for (int itemIndex = 0; itemIndex < transfer.items.Count; itemIndex++)
            {
                var item = transfer.items[itemIndex];
                if (item.isDirectory == false)
                {
                    transfer.size += item.size;
                }
            }
        }

        /// <summary>
        /// The reply is filled in as text by DoQuickAsync before the transfer is completed.
        /// </summary>
        public TransferCommand Execute(string command, string input, bool isSensitive)
        {
            var transfer = new TransferCommand(command, input, isSensitive);
            quickQueue.Enqueue(transfer);
            return transfer;
        }

        /// <summary>
        /// GET_TO_FILE uses the constructor without a mode; detect-conflicts mode flags the
        /// transfer and sends it to the detect queue instead of downloading.
        /// </summary>
        public TransferGet Get(string[] sourcePaths, string destinationDir, TransferMode mode)
        {
            TransferGet transfer;

            if (mode == TransferMode.TRANSFER_MODE_GET_TO_FILE)
            {
                transfer = new TransferGet(sourcePaths, destinationDir);
                operationQueue.Enqueue(transfer);
            }
            else
            {
                transfer = new TransferGet(sourcePaths, destinationDir, mode);
                if (mode == TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
                {
                    transfer.isDetectingConflict = true;
                    detectQueue.Enqueue(transfer);
                }
                else
                {
                    operationQueue.Enqueue(transfer);
                }
            }
                        
            return transfer;
        }

        /// <summary>
        /// Walks the expanded items in order, making local directories and downloading each file
        /// into a newly created local file; cancellation is checked between items.
        /// </summary>
        async Task GetAsync(TransferGet transfer, SshExecute channel)
        {
            await EvaluateRemoteTransferSizeAsync(transfer, channel);

            for (int i = 0; i < transfer.items.Count; i++)
            {
                if (transfer.cancel.IsCancellationRequested)
                    break;

                var item = transfer.items[i];

                if (item.isDirectory)
                {
                    Directory.CreateDirectory(item.destPath);
                }
                else
                {
                    // A null stream is handled as an existing local file: LocalFileExist decides
                    // whether to skip or abort, and otherwise creation is retried with overwrite
                    // forced, throwing if that also gives null.
                    FileStream? file = Helper.FileNew(item.destPath, transfer.isOverwrite);
                    if (file == null)
                    {
                        if (await transfer.LocalFileExist(item, upper) == true)
                        {
                            if (transfer.result == CompletionCode.FAIL_ABORTED)
                                break;
                            continue; // skip
                        }

                        file = Helper.FileNew(item.destPath, true);
                        if (file == null)
                            throw new Exception();
                    }

                    try
                    {
                        await GetItemAsync(transfer, item, file, channel);
                    }
                    finally
                    {
                        file.Close();
                    }
                }
                // Marked completed even when GetItemAsync stored a failure in item.result; skipped
                // items never reach this line.
                item.isCompleted = true;
            }
            // Forces a final report regardless of the throttle.
            SignalProgress(transfer, true);
        }

        /// <summary>
        /// Downloads one file with scp source mode: a zero byte asks for the file, the server
        /// answers with a header line, a zero byte accepts it, then size bytes of data follow with
        /// one trailing status byte, answered by a last zero byte.
        /// </summary>
        async Task GetItemAsync(TransferResumable transfer, Transfer.Item item, Stream stream, SshExecute channel)
        {
            WorkBuffer request = new(100);

            request.Append("scp -f "u8);
            requestBuilder.AppendPathToRequest(request, item.sourcePath);

            try
            {
                try
                {
                    await channel.RunCommandAsync(request, null, upper.Cancel);
                    await channel.WriteAsync((byte)0);

                    ReadOnlyMemory<byte> reply;
                    int pos;
                    // Reads until the reply holds a full line; an empty read means the channel
                    // ended and fails the item.
                    do
                    {
                        reply = await channel.ReadCommandOutputAsync();

                        if (reply.IsEmpty)
                        {
                            item.result = CompletionCode.FAIL;
                            return;
                        }

                        pos = reply.Span.IndexOf((byte)'\n');
                    } while (pos < 0);
                    
                    // A record not starting with 'C' is a scp warning or error record, which is
                    // logged before failing.
                    if (reply.Span[0] != (byte)'C')
                    {
                        ProcessErrorMessage(reply.Span);
                        item.result = CompletionCode.FAIL;
                        return;
                    }

                    var match = Regex.Match(Encoding.UTF8.GetString(reply.Span.Slice(0, pos)), "^C(\\d{4}) (\\d+) (.+)$");
                    if (!match.Success)
                    {
                        item.result = CompletionCode.FAIL;
                        return;
                    }

                    // Example: header C0644 1234 name gives incomingSize 1234; the mode and name
                    // are not used.
                    long incomingSize = long.Parse(match.Groups[2].Value);

                    // Acknowledges the header and its newline so the next read starts at file
                    // data.
                    channel.AckCommandOutput(pos + 1);
                    await channel.WriteAsync((byte)0);

                    ReadOnlyMemory<byte> mem;

                    while (true)
                    {
                        if (transfer.cancel.IsCancellationRequested)
                        {
                            item.result = CompletionCode.FAIL_ABORTED;
                            break;
                        }

                        mem = await channel.ReadCommandOutputAsync();
                        
                        if (mem.IsEmpty)
                        {
                            item.result = CompletionCode.FAIL;
                            return;
                        }

                        // Trims off bytes past the file end, which belong to the trailing status
                        // byte. Example: size 1000, progress 900, 150 bytes read gives delta 50
                        // and 100 bytes written; for an empty file the first read is trimmed to
                        // nothing and the loop ends.
                        if (item.progress + mem.Length > incomingSize)
                        {
                            int delta = (int)(item.progress + mem.Length - incomingSize);
                            mem = mem.Slice(0, mem.Length - delta);
                        }

                        await stream.WriteAsync(mem);
                        // Only the written part is acknowledged, leaving the status byte for the
                        // read below.
                        channel.AckCommandOutput(mem.Length);

                        transfer.progress += mem.Length;
                        item.progress += mem.Length;
                        SignalProgress(transfer, false);

                        if (item.progress >= incomingSize)
                            break;

                    }

                    reply = await channel.ReadCommandOutputAsync(1);
                    if (reply.IsEmpty)
                    {
                        item.result = CompletionCode.FAIL;
                        return;
                    }

                    await channel.WriteAsync((byte)0);
                }
                catch (OperationCanceledException)
                {
                    item.result = CompletionCode.FAIL_ABORTED;
                }
            }
            finally
            {
                // Runs on every path, including the early returns, so the next item starts on a
                // closed channel.
                await channel.CloseAsync();
            }
           
        }

        public string GetHomeDir()
        {
            return homeDir ?? string.Empty;
        }

        /// <summary>
        /// Takes the reply up to the first CR, LF or NUL. On non-Unix servers a drive path becomes
        /// a slash path: C:\Data\x turns into /C/Data/x, the drive letter followed by everything
        /// after the colon with backslashes flipped.
        /// </summary>
        public async Task GetHomeDirAsync(SshExecute channel)
        {
            var request = requestBuilder.MakeGetHomeDirectoryRequest();

            var reply = await channel.ExecuteCommandAsync(request);
            
            int end = 0;
            for (; end < reply.Length; end++)
            {
                byte b = reply.Span[end];
                if (b is 13 or 10 or 0)
                    break;
            }

            var path = Encoding.UTF8.GetString(reply.Span.Slice(0,end));
            homeDir = (serverType == ServerType.UNIX) 
                ? path 
                : "/" + path[0] + path.Substring(2).Replace('\\', '/');
        }

        async Task<long> GetRemoteFileSizeAsync(string path, SshExecute channel)
        {
            var request = requestBuilder.MakeGetRemoteFileSizeRequest(path);

            var reply = await channel.ExecuteCommandAsync(request);
            // The reply is parsed as a listing line; an unparseable reply gives size 0.
            var item = ListParser.ParseListItem(reply.Span);

            return (item == null) ? 0 : item.Size;
        }

        async Task<ItemType> GetRemoteFileTypeAsync(string path, SshExecute channel)
        {
            var request = requestBuilder.MakeGetRemoteFileTypeRequest(path);

            var reply = await channel.ExecuteCommandAsync(request);
            var span = reply.Span;
            
            // Only the reply's first byte is read: '1' and '2' give the file and directory forms,
            // anything else the default ItemType.
            return span[0] switch
            {
                (byte)'1' => new ItemType(false, null),
                (byte)'2' => new ItemType(true, null),
                _ => new ItemType()
            };
        }

        /// <summary>
        /// The caller's array is wrapped in a MemoryStream built from it, which cannot grow, so the
        /// downloaded file has to fit in the array.
        /// </summary>
        public TransferMemGet GetToMem(byte[] buffer, string path)
        {
            var transfer = new TransferMemGet(new MemoryStream(buffer), path);
            operationQueue.Enqueue(transfer);

            return transfer;
        }

        /// <summary>
        /// Lists one path. At the Windows root the reply is handled as a list of root items; on
        /// Unix, links get extra queries so their target's type and size are reported instead of
        /// the link's own.
        /// </summary>
        async Task ListAsync(TransferList transfer, SshExecute channel)
        {
            var request = requestBuilder.MakeListRequest(transfer);

            var reply = await channel.ExecuteCommandAsync(request);

            if (serverType == ServerType.WINDOWS && transfer.destPath == "/")
            {
                GetWindowsRootItems(reply.Span, transfer);
                return;
            }

            ListParser.GetListItems(reply.Span, transfer.listItems);

            if (serverType != ServerType.UNIX || transfer.listItems.Count <= 0)
                return;

            // A single non-directory result is treated as a file path: stat -L follows a link to
            // the real size, and an empty reply marks a broken link of size 0.
            if (!transfer.isDirectory && transfer.listItems.Count == 1)
            {
                var item = transfer.listItems[0];

                request.Clear();
                request.AppendUtf8("stat -Lc %s ");
                requestBuilder.AppendPathToRequest(request, transfer.destPath);
                    
                reply = await channel.ExecuteCommandAsync(request);

                if (reply.Length <= 0)
                {
                    item.IsBrokenLink = true;
                    item.Size = 0;
                    return;
                }

                item.Size = (long)reply.Span.GetNumeric();

                return;
            }

            foreach (var item in transfer.listItems)
            {
                if (item.IsLink)
                {
                    // Each link is checked by one command that prints d for a directory target,
                    // the target's size otherwise, and nothing when the target is missing.
                    string targetPath = transfer.destPath + "/" + item.FileName;

                    request.Clear();
                    request.AppendUtf8("[ -d ");
                    requestBuilder.AppendPathToRequest(request, targetPath);
                    request.AppendUtf8(" ] && echo \"d\" || stat -Lc %s ");
                    requestBuilder.AppendPathToRequest(request, targetPath);

                    reply = await channel.ExecuteCommandAsync(request);

                    if (reply.Length == 0)
                    {
                        item.IsBrokenLink = true;
                        item.Size = 0;
                    }
                    else
                    {
                        if (reply.Span[0] == (byte)'d')
                            item.IsDirectory = true;
                        else
                            item.Size = (long)reply.Span.GetNumeric();
                    }
                }
            }
        }
        
        /// <summary>
        /// Marks downloaded files whose local destination already exists; directories are never
        /// flagged and nothing is written.
        /// </summary>
        async Task LocalDetectAsync(TransferGet transfer, SshExecute channel)
        {
            await EvaluateRemoteTransferSizeAsync(transfer, channel);

            for (int i = 0; i < transfer.items.Count; i++)
            {
                var item = transfer.items[i];
                try
                {
                    if (!item.isDirectory && File.Exists(item.destPath)) 
                        item.result = CompletionCode.FAIL_FILE_DOES_EXIST;

                    item.isCompleted = true;
                }
                catch (Exception error)
                {
                    item.result = (CompletionCode)error.HResult;
                    if (error is OutOfMemoryException)
                        throw;
                }
            }
        }

        /// <summary>
        /// Downloads the single item into the transfer's stream and then forces a final progress
        /// report.
        /// </summary>
        async Task MemGetAsync(TransferMemGet transfer, SshExecute channel)
        {
            await GetItemAsync(transfer, transfer.items[0], transfer.stream, channel);
            SignalProgress(transfer, true);
            transfer.items[0].isCompleted = true;
        }

        /// <summary>
        /// Uploads the buffer through a MemoryStream; PutItemAsync reads item.size bytes from it.
        /// </summary>
        async Task MemPutAsync(TransferMemPut transfer, SshExecute channel)
        {
            MemoryStream stream = new(transfer.buffer);
            await PutItemAsync(transfer, transfer.items[0], transfer.items[0].destPath, stream, channel);
            SignalProgress(transfer, true);
            transfer.items[0].isCompleted = true;
        }

        public TransferMove Move(string[] sourcePaths, string destinationDir, TransferMode mode)
        {
            var transfer = new TransferMove(sourcePaths, destinationDir, mode);
            
            if (mode == TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
                detectQueue.Enqueue(transfer);
            else
                operationQueue.Enqueue(transfer);
            
            return transfer;
        }

        public TransferNewDir NewDir(string path)
        {
            var transfer = new TransferNewDir(path);
            quickQueue.Enqueue(transfer);
            return transfer;
        }

        /// <summary>
        /// The reply is not checked, so only an exception from the channel reports a failure.
        /// </summary>
        async Task NewDirAsync(TransferNewDir transfer, SshExecute channel)
        {
            var request = requestBuilder.MakeNewDirectoryRequest(transfer.destPath);
            await channel.ExecuteCommandAsync(request);
        }

        /// <summary>
        /// Skips trailing CR and LF bytes and returns true when the last remaining byte is 'T'.
        /// Example: T\r\n gives true, F\n gives false, an empty reply gives false.
        /// </summary>
        static bool ParseFileExistsReply(ReadOnlySpan<byte> p)
        {
            if (p.Length > 0)
            {
                var i = p.Length - 1;
                for (;i > 0; i--)
                {
                    if (p[i] != '\n' && p[i] != '\r')
                        break;
                }

                if (p[i] == 'T')
                    return true;
            }

            return false;
        }

        public void PauseTransfer(TransferResumable transfer)
        {
        }

        /// <summary>
        /// Reads one scp status record and returns how many bytes it took: 1 for the zero OK byte,
        /// through the newline for a warning (1) or error (2) whose text is logged, 0 when the
        /// reply is empty or the message line is not yet complete, and the whole length for any
        /// other first byte. Example: bytes 2,'n','o','\n' log SCP error: no and return 4.
        /// </summary>
        int ProcessErrorMessage(ReadOnlySpan<byte> data)
        {
            if (data.Length == 0)
                return 0;

            if (data[0] == 0)
            {
                return 1;
            }
            else if (data[0] == 1 || data[0] == 2)
            {
                for (int i = 1; i< data.Length; i++)
                {
                    if (data[i] == '\n')
                    {
                        upper.LogMessage($"SCP {(data[0] == 1 ?  "warning" : "error")}: {Encoding.UTF8.GetString(data.Slice(1, i - 1))}");
                        return i + 1;
                    }
                }
                return 0;
            }
            upper.LogMessage($"Unexpected response: {data[0]}");
            return data.Length;
        }

        public TransferPut Put(string[] sourcePaths, string destinationDir, TransferMode mode)
        {
            var transfer = new TransferPut(sourcePaths, destinationDir, mode);

            if (mode == TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
                detectQueue.Enqueue(transfer);
            else
                operationQueue.Enqueue(transfer);

            return transfer;
        }

        /// <summary>
        /// Walks the items as left by transfer.Evaluate(), creating remote directories and
        /// uploading files in order; cancellation is checked between items.
        /// </summary>
        async Task PutAsync(TransferPut transfer, SshExecute channel)
        {
            transfer.Evaluate();
            for (int i = 0; i < transfer.items.Count; i++)
            {
                if (transfer.cancel.IsCancellationRequested)
                    break;

                var item = transfer.items[i];

                if (item.isDirectory)
                {
                    await NewDirAsync(new TransferNewDir(item.destPath), channel);
                }
                else
                {
                    if (await RemoteFileExistAsync(transfer, item, item.destPath, channel))
                    {
                        if (transfer.result == CompletionCode.FAIL_ABORTED)
                            break;
                        continue;
                    }

                    using (var file = new FileStream(item.sourcePath, FileMode.Open, FileAccess.Read))
                    {
                        await PutItemAsync(transfer, item, item.destPath, file, channel);
                        file.Close();
                    }
                }

                item.isCompleted = true;
            }
            SignalProgress(transfer, true);
        }

        /// <summary>
        /// Uploads one file with scp sink mode on the destination directory: wait for a zero byte,
        /// send the C header with size and name, wait for another zero byte, stream the data, then
        /// send a zero byte and read the status.
        /// </summary>
        async Task PutItemAsync(TransferResumable transfer, Transfer.Item item, string targetPath, Stream stream, SshExecute channel)
        {
            // The remote scp gets only the directory; the file name travels in the header line.
            var (dir, name) = targetPath.SplitLastComponent(true);

            WorkBuffer request = new(100);
            request.Append("scp -t "u8);
            requestBuilder.AppendPathToRequest(request, dir);

            try
            {
                try
                {
                    await channel.RunCommandAsync(request, null, upper.Cancel);
                    ReadOnlyMemory<byte> reply;
 
                    reply = await channel.ReadCommandOutputAsync(1);
                    // Any first byte other than zero means the remote scp refused the request.
                    if (reply.Span[0] != 0)
                    {
                        item.result = CompletionCode.FAIL;
                        return;
                    }
                    
                    channel.AckCommandOutput(1);

                    if (upper.VerboseLevel > 1)
                        upper.LogVerbose(" file is " + name);

                    request.Clear();
                    // C0666 is the mode sent for every uploaded file; item.size must match the
                    // bytes the stream will supply.
                    request.AppendUtf8($"C0666 {item.size} {name}\n");
                    await channel.WriteAsync(request.Memory);

                    reply = await channel.ReadCommandOutputAsync(1);
                    if (reply.IsEmpty || reply.Span[0] != 0)
                    {
                        item.result = CompletionCode.FAIL;
                        return;
                    }
                    channel.AckCommandOutput(1);

                    while (true)
                    {
                        if (transfer.cancel.IsCancellationRequested)
                        {
                            item.result = CompletionCode.FAIL_ABORTED;
                            break;
                        }

                        request.Clear();
                        // Sends PUT_PACKET_SIZE bytes until the remainder is smaller. Example:
                        // 4000 bytes go as 1500, 1500 and 1000; an empty file sends one empty
                        // packet and then stops.
                        int packetSize = (int)((item.size - item.progress < PUT_PACKET_SIZE) ? (item.size - item.progress) : PUT_PACKET_SIZE);
                        var memory = request.AllocMemory(0, packetSize);
                        // ReadExactly throws if the stream ends before packetSize bytes, which
                        // ends the item through the caller's exception handling.
                        stream.ReadExactly(memory.Span);
                        await channel.WriteAsync(memory);

                        transfer.progress += memory.Length;
                        item.progress += memory.Length;
                        SignalProgress(transfer, false);

                        if (item.progress >= item.size)
                            break;
                    }

                    await channel.WriteAsync((byte)0);
                    reply = await channel.ReadCommandOutputAsync(1);
                    await channel.WriteAsync("E\n"u8.ToArray());
                }
                catch (OperationCanceledException)
                {
                    item.result = CompletionCode.FAIL_ABORTED;
                }
            }
            finally
            {
                // The channel is closed on every path, including the early returns.
                await channel.CloseAsync();
            }

            return;
        }

        public TransferMemPut PutFromMem(string path, byte[] buffer)
        {
            var transfer = new TransferMemPut(path, buffer);
            operationQueue.Enqueue(transfer);
            return transfer;
        }

        /// <summary>
        /// Reaches ListAsync through the quick queue; the result is filled into the transfer's
        /// listItems.
        /// </summary>
        public TransferList QueryList(string path, bool isShowHidenFiles)
        {
            var transfer = new TransferList(path, false)
            {
                isShowHidden = isShowHidenFiles
            };
            quickQueue.Enqueue(transfer);
            return transfer;
        }

        /// <summary>
        /// Flags files whose remote destination already exists as a file; directory items are
        /// skipped and left not completed.
        /// </summary>
        async Task RemoteDetectAsync(TransferResumable transfer, SshExecute channel)
        {
            transfer.Evaluate();
            for (int i = 0; i < transfer.items.Count; i++)
            {
                var item = transfer.items[i];
                try
                {
                    if (item.isDirectory)
                        continue;

                    var type = await GetRemoteFileTypeAsync(item.destPath, channel);
                    if (type.IsFile)
                        item.result = CompletionCode.FAIL_FILE_DOES_EXIST;

                    item.isCompleted = true;
                }
                catch (Exception error)
                {
                    item.result = (CompletionCode)error.HResult;
                    if (error is OutOfMemoryException)
                        throw;
                }
            }
        }

        /// <summary>
        /// Returns true when the item must be skipped. Overwrite and skip-all answers are stored on
        /// the transfer, so later items are decided without asking; only the abort answer sets
        /// FAIL_ABORTED on the transfer, which makes the callers stop.
        /// </summary>
        async Task<bool> RemoteFileExistAsync(TransferResumable transfer, Transfer.Item item, string destPath, SshExecute channel)
        {
            if (transfer.isOverwrite == true)
                return false;

            var type = await GetRemoteFileTypeAsync(destPath, channel);
            if (type.IsFile)
            {
                if (transfer.isSkip == true)
                {
                    item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                    return true;
                }

                switch (await upper.FileExistsAsync(destPath))
                {
                    case FileExistsResponse.FILE_EXISTS_SKIP_ALL:
                        transfer.isSkip = true;
                        break;

                    case FileExistsResponse.FILE_EXISTS_SKIP:
                        item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                        return true;

                    case FileExistsResponse.FILE_EXISTS_ABORT:
                        item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                        transfer.result = CompletionCode.FAIL_ABORTED;
                        return true;

                    case FileExistsResponse.FILE_EXISTS_OVERWRITE_ALL:
                        transfer.isOverwrite = true;
                        return false;  // overwrite

                    case FileExistsResponse.FILE_EXISTS_OVERWRITE:
                        return false;

                    // An unrecognised answer fails the transfer but skips just this item, so the
                    // callers' loops go on.
                    default:
                        item.result = CompletionCode.FAIL_ABORTED;
                        transfer.result = CompletionCode.FAIL;
                        return true;
                }


                // Reached only after a skip-all answer.
                item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                return true;
            }

            return false;
        }

        public TransferRename Rename(string oldPath, string newName, TransferMode mode)
        {
            var transfer = new TransferRename(oldPath, newName, mode);
            quickQueue.Enqueue(transfer);
            return transfer;
        }

        /// <summary>
        /// In detect mode only checks whether the target already exists; otherwise it applies the
        /// usual overwrite rules and renames with a single command.
        /// </summary>
        async Task RenameAsync(TransferRename transfer, SshExecute channel)
        {
            if (transfer.isDetectingConflict)
            {
                var request2 = requestBuilder.MakeFileExistsRequest(transfer.items[0].destPath);
                
                var reply = await channel.ExecuteCommandAsync(request2);
                if (ParseFileExistsReply(reply.Span))
                    transfer.result = CompletionCode.FAIL_FILE_DOES_EXIST;

                transfer.items[0].isCompleted = true;
                return;
            }

            if (await RemoteFileExistAsync(transfer, transfer.items[0], transfer.items[0].destPath, channel))
                return;

            var request1 = requestBuilder.MakeRenameRequest(transfer.items[0].sourcePath, transfer.items[0].destPath);
           
            await channel.ExecuteCommandAsync(request1);
            
            if (!channel.GetResultCharFromReply())
                transfer.result = CompletionCode.FAIL;

            transfer.items[0].isCompleted = true;
        }

        /// <summary>
        /// Renames go back to the quick queue because only DoQuickAsync handles them; every other
        /// resumed transfer goes to the operation queue.
        /// </summary>
        public TransferResumable Resume(TransferResumable transfer, bool isOverwrite, string[] overwritePaths)
        {
            transfer.Resume(isOverwrite, overwritePaths);

            if (transfer is TransferRename)
                quickQueue.Enqueue(transfer);
            else
                operationQueue.Enqueue(transfer);

            return transfer;
        }

        public void SetTransferBufferSize(int bufferSize)
        {
            // no visible effect in SCP
        }

        /// <summary>
        /// Sends at most one report per 250 ms across all transfers, and always for the final call.
        /// Example: reports at 1000 ms and 1251 ms are sent, one at 1100 ms is dropped.
        /// </summary>
        void SignalProgress(TransferResumable transfer, bool isLast)
        {
            long now = Environment.TickCount64;
            if ((now -lastTransferProgress) > PROGRESS_INTERVAL || isLast)
            {
                upper.SendProgress(transfer, transfer.progress, transfer.size, isLast);
                lastTransferProgress = now;
            }
        }

        public void UnpauseTransfer(TransferResumable transfer)
        {
        }
    }
}
