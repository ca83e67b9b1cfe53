/*
 * Runs one FTP session over a control connection: it logs in (optionally switching to TLS first),
 * learns server features, and carries out listings, downloads, uploads, deletes, moves, renames
 * and directory creation. Each command goes out through SendRequestAsync and must be followed by
 * ReceiveReplyAsync before the next one. That call stores the reply's code, class and length in
 * fields that the callers and FailCodeFromReply read. File contents travel over a separate data
 * connection, opened passive (EPSV, then PASV) or active (EPRT, then PORT). Capability flags found
 * or downgraded here are written back onto the shared owner object. A paused transfer makes a copy
 * routine return true, and its caller then resumes with REST.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;

namespace Daldevel.Protocols.Core;

internal class FtpChannel
{
    /// <summary>
    /// Each member's value is the character code of a reply's first digit, so casting the first
    /// reply byte gives its class directly; for example '3' (0x33) becomes CONTINUE.
    /// </summary>
    public enum ReplyStatus
    {
        PARTIAL = '1',
        COMPLETED = '2',
        CONTINUE = '3',
        TEMP_ERROR = '4',
        ERROR = '5'
    }
    /// <summary>
    /// Used for connecting, for data-stream reads and writes, and for the TLS handshake on the
    /// control connection; reply reads on the control stream do not take it.
    /// </summary>
    public CancellationToken CancellationToken { get; set; }
    public bool Used { get; set; }

    /// <summary>
    /// Tags every logged command and reply, and GetConnection treats index 0 as the channel that
    /// creates the shared SSH proxy.
    /// </summary>
    private readonly int channelIndex;
    /// <summary>
    /// Remembers the TYPE last sent on this connection, so ConnectAsync can skip TYPE when nothing
    /// changed.
    /// </summary>
    private bool isAscii;
    private int lastActivity;
    /// <summary>
    /// Tick count of the last progress report, compared by SignalProgress to throttle reports.
    /// </summary>
    private int lastTransferProgress;

    private readonly Ftp owner;

    /// <summary>
    /// State of the most recently parsed reply: the three-digit code, its class, and the byte count
    /// it took in replyBuffer including the final CRLF. ReceiveReplyAsync resets all three before
    /// parsing.
    /// </summary>
    private int replyCode;
    private ReplyStatus replyDigit;
    private int replyLength;
    /// <summary>
    /// Raw control-connection bytes; it may hold the start of the next reply after the current one
    /// has been removed.
    /// </summary>
    private readonly WorkBuffer replyBuffer = new(100);
    /// <summary>
    /// Minimum milliseconds between non-final progress reports.
    /// </summary>
    private const int PROGRESS_INTERVAL = 250;
    /// <summary>
    /// How long active mode waits for the server to connect back to the listener.
    /// </summary>
    private const int FTP_TIMEOUT_INTERVAL = 5000;
    private readonly Upper upper;

    public FtpChannel(Ftp owner, int index, Upper upper)
    {
        channelIndex = index;
        this.owner = owner;
        this.upper = upper;
    }

    /// <summary>
    /// Lines up the transfer-wide byte count with the restart offset the server reported. Example:
    /// the item had counted 3000 bytes but the remote file holds 2000, so transfer.progress is
    /// lowered by 1000. Equal values leave both counters untouched.
    /// </summary>
    private void AdjustProgress(TransferResumable transfer, Transfer.Item item, long restartIndex)
    {
        if (restartIndex > item.progress)
        {
            var delta = restartIndex - item.progress;
            transfer.progress += delta;
            item.progress = delta;
        }
        else if (restartIndex < item.progress)
        {
            var delta = item.progress - restartIndex;
            transfer.progress -= delta;
            item.progress = delta;
        }
    }

    /// <summary>
    /// Drives the login as a small state machine: each reply decides the next command, and the loop
    /// ends on 230 or throws on any reply it has no branch for. A typical run is 220 → USER → 331 →
    /// PASS → 230, with AUTH TLS slotted in after the greeting in explicit-TLS mode.
    /// </summary>
    public async Task AuthenticateAsync(Connection connection)
    {
        string? text;
        for (;;)
        {
            text = await ReceiveReplyAsync(connection);
            if (replyCode == 230)
            {
                break;
            }

            // Preliminary 1xx replies carry no decision, so the loop just waits for the next
            // reply.
            if (replyDigit == ReplyStatus.PARTIAL)
            {
                continue;
            }

            if (replyCode == 220)
            {
                // AUTH TLS has to come before USER so the credentials travel encrypted.
                // GetConnection delays the handshake in explicit mode for this reason, which lets
                // the plain-text greeting be read first.
                if (owner.isExplicitSsl)
                {
                    await SendRequestAsync("AUTH", "TLS", connection);
                    text = await ReceiveReplyAsync(connection);
                    if (replyDigit == ReplyStatus.COMPLETED)
                    {
                        if (upper.VerboseLevel > 0)
                        {
                            upper.LogVerbose("Negotiating TLS");
                        }

                        await NegotiateSslAsync(connection);
                        if (upper.VerboseLevel > 0)
                        {
                            upper.LogVerbose("TLS negotiation complete");
                        }
                    }
                    else
                    {
                        upper.LogMessage("AUTH command failed");
                        throw new FailException(FailCodeFromReply());
                    }
                }

                // The prompt result can be null, and then an empty user name is sent rather than
                // skipping the command.
                var arg = await upper.InteractiveStringAsync(1, "User:",
                    Interactive.Type.ECHO_ON, "TODO: HOST");
                await SendRequestAsync("USER", arg ?? string.Empty, connection);
            }
            else if (replyCode == 331)
            {
                var arg = await upper.InteractiveStringAsync(3, "Password:",
                    Interactive.Type.ECHO_OFF, "TODO: HOST");
                await SendRequestAsync("PASS", arg ?? string.Empty, connection);
            }
            else if (replyCode == 332)
            {
                // A 332 reply asks for an account, which is taken from the upper layer without
                // prompting.
                var arg = upper.String(4, 0);
                await SendRequestAsync("ACCT", arg ?? string.Empty, connection);
            }
            else
            {
                // Any other reply ends the login; it is logged here unless the reply log has
                // shown it already.
                if (!owner.logCommandReply && replyLength > 4)
                {
                    upper.LogMessage(text ?? string.Empty);
                }

                throw new AuthenticationException("FTP login failed");
            }
        }
    }

    /// <summary>
    /// Reconnects and re-runs the full login and session setup only when the connection is down,
    /// then makes sure the transfer type is binary.
    /// </summary>
    public async Task ConnectAsync(Connection connection)
    {
        var needsModeTypeSetup = false;
        if (!connection.Connected)
        {
            await connection.ConnectAsync(owner.host, owner.port, NetworkFamilyHint.IPV_ANY, CancellationToken);
            await AuthenticateAsync(connection);
            if (owner.isUtf8Support)
            {
                await SendRequestAsync("OPTS", "UTF8 ON", connection);
                await ReceiveReplyAsync(connection);
            }

            // TLS setup runs after login because PBSZ and PROT are only accepted on an
            // authenticated session.
            await SetupTlsAsync(connection);
            await SendRequestAsync("STRU", "F", connection);
            await ReceiveReplyAsync(connection);
            await SendRequestAsync("MODE", "S", connection);
            await ReceiveReplyAsync(connection);
            needsModeTypeSetup = true;
        }

        var ascii = false;
        if (ascii != isAscii | needsModeTypeSetup)
        {
            isAscii = ascii;
            await SendRequestAsync("TYPE", ascii ? "A" : "I", connection);
            await ReceiveReplyAsync(connection);
        }
    }

    /// <summary>
    /// Returns a usable data connection after the server has answered the transfer command with
    /// 1xx. In passive mode the connection already exists. In active mode the server's incoming
    /// connection is accepted from the listener.
    /// </summary>
    private async Task<Connection> ConnectDataPort(Connection dataConnection, TcpListener? listener)
    {
        if (dataConnection != null)
        {
            // GetConnection left the data TLS handshake delayed, so it is done now, once the
            // server is ready on its side.
            if (owner.isSecureData)
            {
                var delayTls = (TlsConnection)dataConnection;
                await delayTls.DoHandshakeAsync(upper.Cancel.Token);
            }

            return dataConnection;
        }

        if (listener == null)
        {
            throw new Exception();
        }

        // Active mode races the accept against a 5000 ms timer. The linked source lets either the
        // timer owner or the user's cancel token stop the accept.
        using var delayCT = new CancellationTokenSource();
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(delayCT.Token,
            upper.Cancel.Token);
        var delayTask = Task.Delay(FTP_TIMEOUT_INTERVAL, delayCT.Token);
        var acceptTask = listener.AcceptAsync(cts.Token);
        var completed = await Task.WhenAny(delayTask, acceptTask);
        // Stops the timer once either task has finished, so a successful accept leaves no pending
        // delay behind.
        delayCT.Cancel();
        if (completed == delayTask)
        {
            upper.LogMessage("Data port connection timed out: active mode might be forbidden by your system");
            throw new Exception("Active mode not responding");
        }

        return acceptTask.Result;
    }

    /// <summary>
    /// Opens and prepares the first control connection: login, PWD for the home directory, binary
    /// type, then FEAT to learn which optional commands the server accepts.
    /// </summary>
    public async Task<Connection> ConnectMainAsync()
    {
        var connection = GetConnection(false);
        await connection.ConnectAsync(owner.host, owner.port, NetworkFamilyHint.IPV_ANY, CancellationToken);
        await AuthenticateAsync(connection);
        // PWD sends a null argument; SendRequestAsync still writes the separating space.
        await SendRequestAsync("PWD", null, connection);
        var reply = await ReceiveReplyAsync(connection);
        if (replyCode == 257)
        {
            ParsePath(reply);
        }

        await SendRequestAsync("TYPE", "I", connection);
        await ReceiveReplyAsync(connection);
        // FEAT must run before the OPTS check, because ParseFeatures is what sets isUtf8Support.
        await SendRequestAsync("FEAT", null, connection);
        reply = await ReceiveReplyAsync(connection);
        ParseFeatures(reply);
        if (owner.isUtf8Support)
        {
            await SendRequestAsync("OPTS", "UTF8 ON", connection);
            await ReceiveReplyAsync(connection);
        }

        await SetupTlsAsync(connection);
        return connection;
    }

    /// <summary>
    /// Expands directories into their contents first, then removes each entry with RMD or DELE.
    /// Each item's result is mapped from that item's reply.
    /// </summary>
    public async Task DeleteAsync(TransferDelete transfer, Connection connection)
    {
        await ConnectAsync(connection);
        await EvaluateRemoteTransferSizeAsync(transfer, connection);
        // EvaluateRemoteTransferSizeAsync appends children after their parent, so walking the list
        // backwards deletes files and subdirectories before the directory holding them; RMD on a
        // non-empty directory would fail.
        for (var itemIndex = transfer.items.Count - 1; itemIndex >= 0; itemIndex--)
        {
            var item = transfer.items[itemIndex];
            if (item.isDirectory)
            {
                await SendRequestAsync("RMD", item.sourcePath, connection);
                await ReceiveReplyAsync(connection);
            }
            else
            {
                await SendRequestAsync("DELE", item.sourcePath, connection);
                await ReceiveReplyAsync(connection);
            }

            item.result = FailCodeFromReply();
            item.isCompleted = true;
        }
    }

    /// <summary>
    /// Conflict check for downloads: it only marks the item done and flags an existing local file;
    /// directories are never conflicts.
    /// </summary>
    private void DetectGetConflict(Transfer.Item item)
    {
        item.isCompleted = true;
        if (item.isDirectory)
        {
            return;
        }

        if (File.Exists(item.destPath))
        {
            item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
        }
    }

    /// <summary>
    /// Conflict check for uploads against the server, using the RNFR probe; directories are never
    /// conflicts.
    /// </summary>
    private async Task DetectPutConflictAsync(Transfer.Item item, Connection connection)
    {
        if (item.isDirectory)
        {
            return;
        }

        if (await RemoteItemExistsAsync(item.destPath, connection))
        {
            item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
        }
    }

    /// <summary>
    /// Runs one RETR, either from the start or from item.progress, and copies the data into file.
    /// It returns true only when the copy stopped because the transfer was paused, and that tells
    /// the caller to issue a restart later. The local stream is not moved, so a restart relies on
    /// its position already matching item.progress.
    /// </summary>
    private async Task<bool> DownloadFileAsync(TransferResumable transfer, Transfer.Item item, Stream file,
        bool isRestart, Connection connection)
    {
        // A restart needs 350 (CONTINUE) to REST; any other class ends this item with the mapped
        // failure.
        if (isRestart)
        {
            await SendRequestAsync("REST", item.progress.ToString(), connection);
            await ReceiveReplyAsync(connection);
            if (replyDigit != ReplyStatus.CONTINUE)
            {
                item.result = FailCodeFromReply();
                return false;
            }

            item.result = CompletionCode.SUCCESS;
        }

        var buffer = new WorkBuffer(owner.transferBufferSize);
        // The data port is set up before RETR: EPSV or PASV must precede it, and so must PORT or
        // EPRT.
        var (dataConnection, listener) = await SetDataPortAsync(connection);
        var isPaused = false;
        await SendRequestAsync("RETR", item.sourcePath, connection);
        await ReceiveReplyAsync(connection);
        // Only a 1xx reply means the server is opening the data stream; any other reply, such as
        // 550, means no data will come.
        if (replyDigit == ReplyStatus.PARTIAL)
        {
            dataConnection = await ConnectDataPort(dataConnection, listener);
            listener?.Close();
            do
            {
                if (transfer.cancel.IsCancellationRequested)
                {
                    item.result = CompletionCode.FAIL_ABORTED;
                    break;
                }

                buffer.Clear();
                int count = await dataConnection.Stream.ReadAsync(buffer.AvailableMemory(), CancellationToken);
                // A zero-byte read means the server closed the data connection, which ends the
                // file in stream mode.
                if (count == 0)
                {
                    break;
                }

                buffer.AvailableCommit(count);
                await file.WriteAsync(buffer, CancellationToken);
                transfer.progress += buffer.Size;
                item.progress += buffer.Size;
                SignalProgress(transfer, false);
                // After a pause the loop exits with the data connection closed part-way, and the
                // caller resumes later with REST.
                isPaused = transfer.isPaused;
            } while (!isPaused);

            dataConnection.Close();
            // Consumes the closing reply (for example 226) so the control stream stays in step;
            // FailCodeFromReply later maps it.
            await ReceiveReplyAsync(connection);
        }
        else // no data available
        {
            dataConnection?.Close();
        }

        return isPaused;
    }

    /// <summary>
    /// Fills in item sizes and the transfer total, turning every directory item into entries for
    /// its contents. Items appended inside the while loop are visited later by the same loop, so a
    /// whole tree is expanded level by level. Resumed transfers skip all of this and keep their
    /// earlier list and totals.
    /// </summary>
    private async Task EvaluateRemoteTransferSizeAsync(TransferResumable transfer, Connection connection)
    {
        if (transfer.isResuming)
        {
            return;
        }

        var transferList = new TransferList(string.Empty, false)
        {
            isShowHidden = true
        };
        var itemIndex = 0;
        while (itemIndex < transfer.items.Count)
        {
            var item = transfer.items[itemIndex];
            // Only items with no known size are probed, so a file the listing reported as empty is
            // probed again when the loop reaches it.
            if (item.size <= 0)
            {
                // A successful CWD is how a directory is told apart from a file. It also leaves
                // the server's working directory at that path.
                await SendRequestAsync("CWD", item.sourcePath, connection);
                await ReceiveReplyAsync(connection);
                if (replyDigit == ReplyStatus.COMPLETED)
                {
                    item.isDirectory = true;
                    transferList.SetPath(item.sourcePath, item.isDirectory);
                    await ListAsync(transferList, connection);
                    for (var i = 0; i < transferList.listItems.Count; i++)
                    {
                        var listItem = transferList.listItems[i];
                        // Each child keeps the parent's destPath unchanged; only the source path
                        // gets the child's name appended. For example, "/a" holding "f1" adds
                        // "/a/f1".
                        var newItem =
                            new Transfer.Item(item.sourcePath + "/" + listItem.FileName, item.isSourceRemote,
                                item.destPath, item.isDestRemote)
                            {
                                isDirectory = listItem.IsDirectory
                            };
                        if (!listItem.IsDirectory)
                        {
                            newItem.size = listItem.Size;
                        }

                        transfer.items.Add(newItem);
                    }
                }
                else
                {
                    // CWD failed, so the path is treated as a file and sized by SIZE or by a
                    // listing.
                    item.isDirectory = false;
                    item.size = await GetRemoteFileSizeAsync(item.sourcePath, transfer, connection);
                }
            }

            itemIndex++;
        }

        // Totals file sizes only. Example: files of 10 and 20 bytes under one directory give
        // transfer.size += 30.
        for (var i = 0; i < transfer.items.Count; i++)
        {
            var item = transfer.items[i];
            if (!item.isDirectory)
            {
                transfer.size += item.size;
            }
        }
    }

    /// <summary>
    /// Maps the last reply to a completion code: known 4xx and 5xx codes get specific values, and
    /// anything else falls back on the reply class. For example 226 gives SUCCESS through the class
    /// check, and 350 gives FTP_FAIL.
    /// </summary>
    private CompletionCode FailCodeFromReply()
    {
        switch (replyCode)
        {
            // Code 0 means ReceiveReplyAsync has not parsed any reply since its reset.
            case 0:
                return CompletionCode.SUCCESS;
            case 421:
                return CompletionCode.FTP_FAIL_SHUTTING_DOWN;
            case 425:
                return CompletionCode.FTP_FAIL_DATA_CONNECTION;
            case 426:
                return CompletionCode.FTP_FAIL_ABORTED;
            case 450:
                return CompletionCode.FTP_FAIL_FILE_UNAVAILABLE;
            case 451:
                return CompletionCode.FTP_FAIL_SERVER_ERROR;
            case 452:
                return CompletionCode.FTP_FAIL_SERVER_FULL;
            case 500:
                return CompletionCode.FTP_FAIL_SYNTAX_ERROR;
            case 501:
                return CompletionCode.FTP_FAIL_INVALID_ARG;
            case 502:
                return CompletionCode.FTP_FAIL_NOT_IMPLEMENTED;
            case 503:
                return CompletionCode.FTP_FAIL_BAD_SEQUENCE;
            case 504:
                return CompletionCode.FTP_FAIL_INVALID_ARG;
            case 530:
                return CompletionCode.FTP_FAIL_NOT_LOGGED_IN;
            case 532:
                return CompletionCode.FTP_FAIL_NO_ACCOUNT;
            case 550:
                return CompletionCode.FTP_FAIL_FILE_UNAVAILABLE;
            case 551:
                return CompletionCode.FTP_FAIL_ABORTED;
            case 552:
                return CompletionCode.FTP_FAIL_ABORTED;
            case 554:
                return CompletionCode.FTP_FAIL_PERMISSION_DENIED;
        }

        // 1xx and 2xx count as success; 3xx and every unlisted 4xx or 5xx code count as a generic
        // failure.
        return replyDigit == ReplyStatus.COMPLETED || replyDigit == ReplyStatus.PARTIAL
                ? CompletionCode.SUCCESS
                : CompletionCode.FTP_FAIL;
    }

    /// <summary>
    /// Builds a connection stack: TCP, optionally wrapped in the configured proxy, then optionally
    /// in TLS. isData selects data-channel rules. Nothing is connected here.
    /// </summary>
    public Connection GetConnection(bool isData = false)
    {
        Connection connection;
        switch (owner.proxyType)
        {
            case ProxyType.PROXY_TYPE_NONE:
                connection = new TcpConnection();
                break;
            case ProxyType.PROXY_TYPE_SOCKS4:
                connection = new ProxySocks4(new TcpConnection(), upper, false);
                break;
            case ProxyType.PROXY_TYPE_SOCKS4A:
                connection = new ProxySocks4(new TcpConnection(), upper, true);
                break;
            case ProxyType.PROXY_TYPE_SOCKS5:
                connection = new ProxySocks5(new TcpConnection(), upper);
                break;
            case ProxyType.PROXY_TYPE_HTTP:
                connection = new ProxyHttp(new TcpConnection(), upper);
                break;
            case ProxyType.PROXY_TYPE_SSH:
                // The SSH proxy is shared. The main control channel (index 0) creates it and
                // stores it on the owner, and every other channel or data connection derives its
                // own from that one. That is why the main channel must be built first.
                if (channelIndex == 0 && !isData)
                {
                    owner.proxySsh = new ProxySsh(new TcpConnection(), upper, -1);
                    connection = owner.proxySsh;
                }
                else
                {
                    if (owner.proxySsh == null)
                    {
                        throw new Exception("FTP main channel must be created before all the others");
                    }

                    connection = new ProxySsh(owner.proxySsh);
                }

                break;
            default:
                throw new NotSupportedException("Unknown proxy type");
        }

        // Data connections get TLS only when data protection is on, and always with a delayed
        // handshake (see ConnectDataPort). Control connections always get TLS under useSsl, and
        // the handshake is delayed only in explicit mode so AUTH TLS can be sent first.
        if (owner.useSsl)
        {
            if (isData)
            {
                if (owner.isSecureData)
                {
                    connection = new TlsConnection(connection, upper);
                    ((TlsConnection)connection).DelayHandshake();
                }
            }
            else
            {
                connection = new TlsConnection(connection, upper);
                if (owner.isExplicitSsl)
                {
                    ((TlsConnection)connection).DelayHandshake();
                }
            }
        }

        return connection;
    }

    /// <summary>
    /// Downloads every item in list order, stopping between items on cancellation. In
    /// conflict-detection mode it only checks local files, and every visited item is marked
    /// completed.
    /// </summary>
    public async Task GetAsync(TransferGet transfer, Connection connection)
    {
        await ConnectAsync(connection);
        await EvaluateRemoteTransferSizeAsync(transfer, connection);
        lastTransferProgress = Environment.TickCount;
        var itemIndex = 0;
        while (itemIndex < transfer.items.Count)
        {
            if (transfer.cancel.IsCancellationRequested)
            {
                break;
            }

            var item = transfer.items[itemIndex];
            if (transfer.isDetectingConflict)
            {
                DetectGetConflict(item);
            }
            else
            {
                await GetFileAsync(transfer, item, connection);
            }

            item.isCompleted = true;
            itemIndex++;
        }

        // Forces a last progress report even when the throttle interval has not passed.
        SignalProgress(transfer, true);
    }

    /// <summary>
    /// Creates local directories, or downloads one file, handling an existing destination through
    /// the skip, overwrite or abort choices and the pause/restart loop.
    /// </summary>
    private async Task GetFileAsync(TransferGet transfer, Transfer.Item item, Connection connection)
    {
        if (item.isDirectory)
        {
            Directory.CreateDirectory(item.destPath);
        }
        else
        {
            // A null result sends the code to the existing-file handling below. After the user
            // allows overwrite, the file is opened again with overwrite forced on.
            var file = Helper.FileNew(item.destPath, transfer.isOverwrite);
            if (file == null)
            {
                if (transfer.isSkip)
                {
                    item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                    return;
                }

                switch (await upper.FileExistsAsync(item.destPath))
                {
                    case FileExistsResponse.FILE_EXISTS_OVERWRITE:
                        break;
                    // SKIP_ALL sets isSkip so later files are skipped without prompting, then
                    // falls through to the SKIP handling.
                    case FileExistsResponse.FILE_EXISTS_SKIP_ALL:
                        transfer.isSkip = true;
                        goto case FileExistsResponse.FILE_EXISTS_SKIP;
                    case FileExistsResponse.FILE_EXISTS_SKIP:
                        item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                        return;
                    case FileExistsResponse.FILE_EXISTS_ABORT:
                        item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                        transfer.result = CompletionCode.FAIL_ABORTED;
                        return;
                    case FileExistsResponse.FILE_EXISTS_OVERWRITE_ALL:
                        transfer.isOverwrite = true;
                        break;
                    default:
                        item.result = CompletionCode.FAIL_ABORTED;
                        transfer.result = CompletionCode.FAIL;
                        return;
                }

                file = Helper.FileNew(item.destPath, true);
                if (file == null)
                {
                    throw new Exception();
                }
            }

            // Each pass downloads until the end or a pause. After a pause the loop polls every 500
            // ms until resumed, then calls again with REST. It ends when DownloadFileAsync returns
            // false or the transfer is cancelled.
            var isRestart = false;
            while (!transfer.cancel.IsCancellationRequested)
            {
                if (!await DownloadFileAsync(transfer, item, file, isRestart, connection))
                {
                    break;
                }

                while (transfer.isPaused)
                {
                    await Task.Delay(500);
                }

                lastActivity = Environment.TickCount;
                isRestart = true;
            }

            // Results already set, such as a REST failure or FAIL_ABORTED, are kept; otherwise the
            // last reply decides.
            if (item.result == 0)
            {
                item.result = FailCodeFromReply();
            }

            file.Close();
        }
    }

    /// <summary>
    /// Returns the remote file size, or 0 when it cannot be found. SIZE is used when FEAT reported
    /// it; otherwise the path is listed and a single-entry listing supplies the size.
    /// </summary>
    private async Task<long> GetRemoteFileSizeAsync(string path, TransferResumable transfer, Connection connection)
    {
        var size = 0L;
        if (owner.isSizeSupport)
        {
            await SendRequestAsync("SIZE", path, connection);
            var resSize = await ReceiveReplyAsync(connection);
            Match match;
            // Example: "213 48213" gives 48213. Any 2xx reply with a number is accepted, and other
            // replies leave the size at 0.
            if ((match = Regex.Match(resSize, @"^2\d\d\s+(\d+)")).Success)
            {
                size = long.Parse(match.Groups[1].Value);
            }
        }
        else
        {
            // A listing with zero or several entries, such as a directory, leaves the size at 0.
            var transferList = new TransferList(path, false);
            await ListAsync(transferList, connection);
            if (transferList.listItems.Count == 1)
            {
                size = transferList.listItems[0].Size;
            }
        }

        return size;
    }

    /// <summary>
    /// Reconnects if needed and sends one probe command, so the result reflects whether the server
    /// still answers; an existing path gives a 2xx result after RNTO.
    /// </summary>
    public async Task IsConnectedAsync(TransferIsConnected transfer, Connection connection)
    {
        await ConnectAsync(connection);
        await RemoteItemExistsAsync(transfer.destPath, connection);
        transfer.result = FailCodeFromReply();
    }

    /// <summary>
    /// Runs LIST for transfer.destPath and parses the whole data-channel output into
    /// transfer.listItems, or sets transfer.result from the reply on failure.
    /// </summary>
    public async Task ListAsync(TransferList transfer, Connection connection)
    {
        var listData = new WorkBuffer(100);
        await ConnectAsync(connection);
        // The data port is arranged before LIST because the server opens or accepts the data
        // connection as soon as it starts answering.
        var (dataConnection, listener) = await SetDataPortAsync(connection);
        if (transfer.isShowHidden && owner.isHiddenSupported) // -a is not required by [FTP] standard
        {
            await SendRequestAsync("LIST", "-a " + transfer.destPath, connection);
        }
        else
        {
            await SendRequestAsync("LIST", transfer.destPath, connection);
        }

        await ReceiveReplyAsync(connection);
        if (replyDigit == ReplyStatus.PARTIAL)
        {
            dataConnection = await ConnectDataPort(dataConnection, listener);
            listener?.Close();
            for (;;)
            {
                int count = await dataConnection.Stream.ReadAsync(listData.AvailableMemory(), CancellationToken);
                if (count == 0)
                {
                    break;
                }

                listData.AvailableCommit(count);
            }

            dataConnection.Close();
            await ReceiveReplyAsync(connection);
        }
        else // no data available
        {
            dataConnection?.Close();
        }

        if (replyDigit == ReplyStatus.COMPLETED)
        {
            // Parsing happens only after the final 2xx reply, so the complete listing has been
            // received.
            ListParser.GetListItems(listData.Span, transfer.listItems);
        }
        else if (replyDigit == ReplyStatus.ERROR && transfer.isShowHidden && owner.isHiddenSupported)
        {
            // A 5xx on a listing sent with -a marks hidden listing as unsupported and retries
            // once. The retry sends a plain LIST because the flag is now false.
            owner.isHiddenSupported = false;
            await ListAsync(transfer, connection);
        }
        else
        {
            transfer.result = FailCodeFromReply();
        }
    }

    /// <summary>
    /// Downloads the single item into transfer.stream, using the same pause and REST restart loop
    /// as file downloads. transfer.result keeps any value already set and otherwise comes from the
    /// last reply.
    /// </summary>
    public async Task MemGetAsync(TransferMemGet transfer, Connection connection)
    {
        await ConnectAsync(connection);
        lastTransferProgress = Environment.TickCount;
        var isRestart = false;
        while (await DownloadFileAsync(transfer, transfer.items[0], transfer.stream, isRestart, connection))
        {
            while (transfer.isPaused)
            {
                await Task.Delay(500);
            }

            lastActivity = Environment.TickCount;
            isRestart = true;
        }

        transfer.items[0].isCompleted = true;
        if (transfer.result == 0)
        {
            transfer.result = FailCodeFromReply();
        }

        SignalProgress(transfer, true);
    }

    /// <summary>
    /// Uploads transfer.buffer as the single item through a MemoryStream. After a pause,
    /// UploadFileAsync seeks that stream to the size already stored on the server.
    /// </summary>
    public async Task MemPutAsync(TransferMemPut transfer, Connection connection)
    {
        await ConnectAsync(connection);
        lastTransferProgress = Environment.TickCount;
        var isRestart = false;
        var mem = new MemoryStream(transfer.buffer);
        while (await UploadFileAsync(transfer, transfer.items[0], mem, isRestart, connection))
        {
            while (transfer.isPaused)
            {
                await Task.Delay(500);
            }

            lastActivity = Environment.TickCount;
            isRestart = true;
        }

        transfer.items[0].isCompleted = true;
        if (transfer.result == 0)
        {
            transfer.result = FailCodeFromReply();
        }

        SignalProgress(transfer, true);
    }

    /// <summary>
    /// The MKD reply is read so the control stream stays in step, but the returned code is SUCCESS
    /// whatever the server answered.
    /// </summary>
    private async Task<CompletionCode> MkdAsync(string path, Connection connection)
    {
        await SendRequestAsync("MKD", path, connection);
        await ReceiveReplyAsync(connection);
        return CompletionCode.SUCCESS;
    }

    /// <summary>
    /// Moves items on the server: directories are recreated at their destination with MKD, and
    /// files are renamed with RNFR/RNTO. Afterwards the emptied source directories are removed.
    /// </summary>
    public async Task MoveAsync(TransferMove transfer, Connection connection)
    {
        await ConnectAsync(connection);
        await EvaluateRemoteTransferSizeAsync(transfer, connection);
        lastTransferProgress = Environment.TickCount;
        var itemIndex = 0;
        while (itemIndex < transfer.items.Count)
        {
            var item = transfer.items[itemIndex];
            if (transfer.isDetectingConflict)
            {
                await DetectPutConflictAsync(item, connection);
            }
            else
            {
                if (item.isDirectory)
                {
                    item.result = await MkdAsync(item.destPath, connection);
                }
                else
                {
                    // RNTO is sent only after a 350 to RNFR. Otherwise the RNFR reply, for example
                    // 550, becomes the item's result.
                    await SendRequestAsync("RNFR", item.sourcePath, connection);
                    await ReceiveReplyAsync(connection);
                    if (replyDigit == ReplyStatus.CONTINUE)
                    {
                        await SendRequestAsync("RNTO", item.destPath, connection);
                        await ReceiveReplyAsync(connection);
                    }

                    item.result = FailCodeFromReply();
                }
            }

            itemIndex++;
        }

        if (transfer.isDetectingConflict)
        {
            return;
        }

        // Reversing puts children before parents, so RMD removes the deepest source directories
        // first.
        transfer.items.Reverse();
        itemIndex = 0;
        while (itemIndex < transfer.items.Count)
        {
            var item = transfer.items[itemIndex];
            if (item.isDirectory)
            {
                await SendRequestAsync("RMD", item.sourcePath, connection);
                await ReceiveReplyAsync(connection);
                item.result = FailCodeFromReply();
            }

            item.isCompleted = true;
            itemIndex++;
        }

        SignalProgress(transfer, true);
        // Puts the items back into their original order for the caller.
        transfer.items.Reverse();
    }

    /// <summary>
    /// Runs the TLS handshake only when the control connection was built as a TlsConnection; any
    /// other connection is left as it is.
    /// </summary>
    private async Task NegotiateSslAsync(Connection connection)
    {
        if (connection is TlsConnection tlsConnection)
        {
            await tlsConnection.DoHandshakeAsync(CancellationToken);
        }
    }

    public async Task NewDirAsync(TransferNewDir transfer, Connection connection)
    {
        await ConnectAsync(connection);
        transfer.result = await MkdAsync(transfer.destPath, connection);
    }

    /// <summary>
    /// Reads a FEAT reply and turns on UTF8 and SIZE support when those keywords appear alone on a
    /// line. Flags are only ever set, never cleared.
    /// </summary>
    private void ParseFeatures(string reply)
    {
        // A reply shorter than 6 bytes, or one whose fourth character is a space or CR, is a
        // single-line reply such as "502 Not implemented", so there is no feature list to read.
        if (reply.Length < 6 || reply[3] == ' ' || reply[3] == '\r')
        {
            return;
        }

        foreach (var line in reply.Split("\r\n"))
        {
            if (Regex.Match(line, @"^\s*UTF8\s*$").Success)
            {
                owner.isUtf8Support = true;
            }
            else if (Regex.Match(line, @"^\s*SIZE\s*$").Success)
            {
                owner.isSizeSupport = true;
            }
        }
    }

    /// <summary>
    /// Extracts the quoted directory from a 257 reply and stores it as the home directory. Example:
    /// 257 "/home/user" is current → /home/user.
    /// </summary>
    private void ParsePath(string reply)
    {
        var m = Regex.Match(reply, @"^257\s+\""(.*)\""(?:\s.*)?$");
        if (!m.Success)
        {
            upper.LogMessage("Unable to get working directory (bad reply)");
            return;
        }

        var path = m.Groups[1].Value;
        // Backslash-escaped quotes inside the name are turned back into plain quotes.
        owner.homeDir = path.Replace("\\\"", "\"");
    }

    /// <summary>
    /// Uploads every item in list order, stopping between items on cancellation. In
    /// conflict-detection mode it only probes the server, and no final progress report is sent.
    /// </summary>
    public async Task PutAsync(TransferPut transfer, Connection connection)
    {
        // The connect runs while transfer.Evaluate works on the local items; any connect failure
        // surfaces at the await that follows.
        var t = ConnectAsync(connection);
        transfer.Evaluate();
        await t;
        lastTransferProgress = Environment.TickCount;
        var itemIndex = 0;
        while (itemIndex < transfer.items.Count)
        {
            if (transfer.cancel.IsCancellationRequested)
            {
                break;
            }

            var item = transfer.items[itemIndex];
            if (transfer.isDetectingConflict)
            {
                await DetectPutConflictAsync(item, connection);
            }
            else
            {
                await PutFileAsync(transfer, item, connection);
            }

            item.isCompleted = true;
            itemIndex++;
        }

        if (!transfer.isDetectingConflict)
        {
            SignalProgress(transfer, true);
        }
    }

    /// <summary>
    /// Creates remote directories, or uploads one file, with the same existing-file choices and
    /// pause/restart loop as downloads.
    /// </summary>
    private async Task PutFileAsync(TransferPut transfer, Transfer.Item item, Connection connection)
    {
        if (item.isDirectory)
        {
            item.result = await MkdAsync(item.destPath, connection);
        }
        else
        {
            // The existence probe is skipped when resuming or overwriting, since either way the
            // upload goes ahead.
            if (!transfer.isResuming && !transfer.isOverwrite)
            {
                if (await RemoteItemExistsAsync(item.destPath, connection))
                {
                    if (transfer.isSkip)
                    {
                        item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                        return;
                    }

                    switch (await upper.FileExistsAsync(item.destPath))
                    {
                        case FileExistsResponse.FILE_EXISTS_OVERWRITE:
                            break;
                        case FileExistsResponse.FILE_EXISTS_SKIP_ALL:
                            transfer.isSkip = true;
                            goto case FileExistsResponse.FILE_EXISTS_SKIP;
                        case FileExistsResponse.FILE_EXISTS_SKIP:
                            item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                            return;
                        case FileExistsResponse.FILE_EXISTS_ABORT:
                            item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                            transfer.result = CompletionCode.FAIL_ABORTED;
                            return;
                        case FileExistsResponse.FILE_EXISTS_OVERWRITE_ALL:
                            transfer.isOverwrite = true;
                            break;
                        default:
                            item.result = CompletionCode.FAIL_ABORTED;
                            transfer.result = CompletionCode.FAIL;
                            return;
                    }
                }
            }

            // The using block closes the source file on every path out of the upload loop,
            // exceptions included.
            var file = File.OpenRead(item.sourcePath);
            using (file)
            {
                var isRestart = false;
                while (!transfer.cancel.IsCancellationRequested)
                {
                    if (!await UploadFileAsync(transfer, item, file, isRestart, connection))
                    {
                        break;
                    }

                    while (transfer.isPaused)
                    {
                        await Task.Delay(500);
                    }

                    lastActivity = Environment.TickCount;
                    isRestart = true;
                }

                if (item.result == 0)
                {
                    item.result = FailCodeFromReply();
                }
            }
        }
    }

    private IPEndPoint ReadPasvReply(string reply)
    {
        var match = Regex.Match(reply, @"^2\d\d.*?\((\d+),(\d+),(\d+),(\d+),(\d+),(\d+)\)");
        if (!match.Success)
        {
            throw new InvalidDataException("Bad PASV reply");
        }

        var addr0 = int.Parse(match.Groups[1].Value);
        var addr1 = int.Parse(match.Groups[2].Value);
        var addr2 = int.Parse(match.Groups[3].Value);
        var addr3 = int.Parse(match.Groups[4].Value);
        var port0 = int.Parse(match.Groups[5].Value);
        var port1 = int.Parse(match.Groups[6].Value);
        // High byte then low byte: 19 << 8 = 4864, and 4864 + 136 = 5000.
        var port = (port0 << 8) + port1;
        // The first address number goes in the lowest byte, which is the byte order the
        // IPEndPoint(long, int) constructor reads as the first octet.
        return new IPEndPoint((uint)(addr0 | addr1 << 8 | addr2 << 16 | addr3 << 24), port);
    }

    /// <summary>
    /// Returns the next complete reply, all lines of a multi-line reply joined by CRLF and without
    /// the final CRLF, and sets replyCode, replyDigit and replyLength for the caller.
    /// </summary>
    public async Task<string> ReceiveReplyAsync(Connection connection)
    {
        replyLength = 0;
        replyCode = 0;
        replyDigit = 0;
        // A reply may already be buffered from an earlier read that brought several replies at
        // once, so the buffer is checked before reading.
        SearchReplyEnd();
        if (replyLength == 0)
        {
            for (;;)
            {
                int count = await connection.Stream.ReadAsync(replyBuffer.AvailableMemory());
                if (count > 0)
                {
                    replyBuffer.AvailableCommit(count);
                    SearchReplyEnd();
                    if (replyLength > 0)
                    {
                        break;
                    }
                }
            }
        }

        // Example: a buffered "226 Done\r\n" has replyLength 10, so the text is "226 Done".
        var text = Encoding.UTF8.GetString(replyBuffer.AsSpan(0, replyLength - 2));
        // Only this reply's bytes are removed; any following reply stays buffered for the next
        // call.
        replyBuffer.Delete(0, replyLength);
        if (owner.logCommandReply && replyLength > 0)
        {
            upper.LogReply($"{channelIndex}) {text}");
        }

        return text;
    }

    /// <summary>
    /// Tests whether a remote path exists with RNFR, which servers answer with 350 only for an
    /// existing path.
    /// </summary>
    private async Task<bool> RemoteItemExistsAsync(string path, Connection connection)
    {
        await SendRequestAsync("RNFR", path, connection);
        await ReceiveReplyAsync(connection);
        if (replyDigit == ReplyStatus.CONTINUE)
        {
            // Renaming the path to itself completes the pending RNFR, so the server is not left
            // waiting for RNTO before the next command.
            await SendRequestAsync("RNTO", path, connection);
            await ReceiveReplyAsync(connection);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Renames the single item. It first checks for an existing destination unless overwriting or
    /// resuming, and then performs RNFR/RNTO only if that check left transfer.result at 0.
    /// </summary>
    public async Task RenameAsync(TransferRename transfer, Connection connection)
    {
        if (!transfer.isOverwrite && !transfer.isResuming)
        {
            if (await RemoteItemExistsAsync(transfer.items[0].destPath, connection))
            {
                if (transfer.isDetectingConflict)
                {
                    transfer.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                    transfer.items[0].result = CompletionCode.FAIL_FILE_DOES_EXIST;
                }
                else
                {
                    // Unlike uploads and downloads, the ALL answers here set no lasting flag; this
                    // transfer has only one item.
                    switch (await upper.FileExistsAsync(transfer.items[0].destPath))
                    {
                        case FileExistsResponse.FILE_EXISTS_OVERWRITE:
                        case FileExistsResponse.FILE_EXISTS_OVERWRITE_ALL:
                            break;
                        case FileExistsResponse.FILE_EXISTS_SKIP_ALL:
                        case FileExistsResponse.FILE_EXISTS_SKIP:
                        case FileExistsResponse.FILE_EXISTS_ABORT:
                            transfer.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                            transfer.items[0].result = CompletionCode.FAIL_FILE_DOES_EXIST;
                            break;
                        default:
                            transfer.result = CompletionCode.FAIL;
                            break;
                    }
                }
            }
        }

        if (transfer.result == 0)
        {
            await SendRequestAsync("RNFR", transfer.items[0].sourcePath, connection);
            await ReceiveReplyAsync(connection);
            if (replyDigit == ReplyStatus.CONTINUE)
            {
                await SendRequestAsync("RNTO", transfer.items[0].destPath, connection);
                await ReceiveReplyAsync(connection);
            }

            transfer.result = FailCodeFromReply();
            transfer.items[0].isCompleted = true;
        }
    }

    /// <summary>
    /// Checks whether replyBuffer holds a complete reply and sets replyLength to its byte count
    /// when it does. The code and class come from the first three digits. A reply ends at the first
    /// line that starts with three digits and a space. Example: "150-first\r\n150 done\r\n" ends
    /// after the second line, giving replyLength 21.
    /// </summary>
    private void SearchReplyEnd()
    {
        var stringStart = 0;
        var replyData = replyBuffer.Span;
        if (replyData.Length < 3)
        {
            return;
        }

        if (char.IsDigit((char)replyData[0]) && char.IsDigit((char)replyData[1]) &&
            char.IsDigit((char)replyData[2]))
        {
            // The code and class are taken even before the reply is complete, so they are already
            // set when the caller reads them.
            replyCode = (int)replyData.GetNumeric();
            replyDigit = (ReplyStatus)replyData[0];
        }
        else
        {
            throw new InvalidDataException("Bad FTP reply");
        }

        // Scans for each CRLF; the index after the LF is where the next line starts.
        for (var i = 3; i < replyData.Length; i++)
        {
            if (replyData[i - 1] == 0x0D && replyData[i] == 0x0A) // "\r\n"
            {
                var line = replyData[stringStart..];
                // Lines of the "xxx-" form or text lines only move stringStart forward; the first
                // "xxx " line ends the reply.
                if (char.IsDigit((char)line[0]) &&
                    char.IsDigit((char)line[1]) &&
                    char.IsDigit((char)line[2]) &&
                    line[3] == 0x20) // "xxx "
                {
                    replyLength = i + 1;
                    break;
                }

                stringStart = i + 1;
            }
        }
    }

    /// <summary>
    /// Writes one command line, "OPCODE arg" followed by CRLF, in UTF-8, and logs it when command
    /// logging is on.
    /// </summary>
    public async Task SendRequestAsync(string opcode, string? arg, Connection connection)
    {
        // A CR or LF in the argument would end the line early and start a second command, so such
        // arguments are refused.
        if (arg != null && (arg.Contains('\r') || arg.Contains('\n')))
        {
            throw new ArgumentException("Line breaks are not allowed in an FTP request argument", nameof(arg));
        }

        var buffer = new WorkBuffer(100);
        buffer.AppendUtf8(opcode);
        buffer.AppendUtf8(" ");
        // A null argument still leaves the space after the opcode, for example "PWD " followed by
        // CRLF.
        buffer.AppendUtf8(arg ?? string.Empty);
        buffer.AppendUtf8("\r\n");
        if (owner.logCommandReply)
        {
            // The password is masked in the log; the bytes sent are unchanged.
            if (opcode == "PASS")
            {
                upper.LogCommand($"{channelIndex} PASS ****");
            }
            else
            {
                upper.LogCommand($"{channelIndex} {opcode} {arg}");
            }
        }

        await connection.Stream.WriteAsync(buffer.Memory);
    }

    /// <summary>
    /// Prepares the data channel before a transfer command. Passive mode returns an already
    /// connected data connection and no listener. Active mode returns a null connection and a
    /// listener that ConnectDataPort accepts from.
    /// </summary>
    public async Task<(Connection dataConnection, TcpListener? listener)> SetDataPortAsync(Connection connection)
    {
        if (owner.isPassive)
        {
            var dataConnection = await SetDataPortPassiveAsync(connection);
            return (dataConnection, null);
        }

        var localEndpoint = connection.GetSocket()?.LocalEndPoint;
        if (localEndpoint is not IPEndPoint local)
        {
            throw new Exception("Error getting self address");
        }

        // Listens on the local address of the control socket, which the server can reach; port 0
        // lets the system choose a free port.
        var dataListener = new TcpListener();
        var ipEndpoint = new IPEndPoint(local.Address, 0);
        dataListener.Listen(ipEndpoint);
        await SetDataPortActiveAsync(connection, dataListener);
        return (null!, dataListener);
    }

    /// <summary>
    /// Announces the listener to the server, with EPRT unless it has been disabled and PORT
    /// otherwise.
    /// </summary>
    public async Task SetDataPortActiveAsync(Connection connection, TcpListener dataListener)
    {
        var listenerEndpoint = dataListener.GetSocket()?.LocalEndPoint;
        if (listenerEndpoint == null)
        {
            throw new Exception("Error getting listener endpoint");
        }

        var endpoint = (IPEndPoint)listenerEndpoint;
        if (owner.isEprtDisabled)
        {
            // PORT can only carry an IPv4 address, so an IPv6 listener cannot be announced once
            // EPRT is off.
            if (endpoint.AddressFamily != AddressFamily.InterNetwork)
            {
                dataListener.Close();
                upper.LogMessage("Server requires IPv4, but connection is IPv6");
                throw new Exception();
            }

            var octets = endpoint.Address.GetAddressBytes();
            var arg =
                $"{octets[0]},{octets[1]},{octets[2]},{octets[3]},{(byte)(endpoint.Port >> 8)},{(byte)(endpoint.Port & 0xFF)}";
            // An IOException here means the control connection dropped during the command.
            try
            {
                await SendRequestAsync("PORT", arg, connection);
                await ReceiveReplyAsync(connection);
            }
            catch (IOException)
            {
                upper.LogMessage("Lost connection on PORT request: active mode might be forbidden by your system");
                throw new Exception("Active mode not responding");
            }

            if (replyDigit != ReplyStatus.COMPLETED)
            {
                dataListener.Close();
                throw new FailException(FailCodeFromReply());
            }
        }
        else
        {
            var version = endpoint.AddressFamily == AddressFamily.InterNetwork ? 1 : 2;
            var arg = $"|{version}|{endpoint.Address}|{endpoint.Port}|";
            try
            {
                await SendRequestAsync("EPRT", arg, connection);
                await ReceiveReplyAsync(connection);
            }
            catch (IOException)
            {
                upper.LogMessage("Lost connection on EPRT request: active mode might be forbidden by your system");
                throw new Exception("Active mode not responding");
            }

            // A refused EPRT disables it on the owner and retries once with PORT; the flag stops
            // further recursion.
            if (replyDigit != ReplyStatus.COMPLETED)
            {
                owner.isEprtDisabled = true;
                await SetDataPortActiveAsync(connection, dataListener);
            }
        }
    }

    /// <summary>
    /// Asks the server for a passive port and connects to it, with EPSV unless it has been disabled
    /// and PASV otherwise.
    /// </summary>
    public async Task<Connection> SetDataPortPassiveAsync(Connection connection)
    {
        var port = 0;
        EndPoint? endpoint;
        if (owner.isEpsvDisabled)
        {
            // PASV supplies both the address and the port, parsed by ReadPasvReply.
            await SendRequestAsync("PASV", null, connection);
            var reply = await ReceiveReplyAsync(connection);
            if (replyDigit != ReplyStatus.COMPLETED)
            {
                throw new Exception();
            }

            var pasvEndpoint = ReadPasvReply(reply);
            port = pasvEndpoint.Port;
            endpoint = pasvEndpoint;
        }
        else
        {
            await SendRequestAsync("EPSV", null, connection);
            var reply = await ReceiveReplyAsync(connection);
            if (replyDigit != ReplyStatus.COMPLETED)
            {
                // A refused EPSV disables it on the owner and retries with PASV; the flag stops
                // further recursion.
                owner.isEpsvDisabled = true;
                return await SetDataPortPassiveAsync(connection);
            }

            // EPSV replies give only a port between three repeated delimiters and a closing one.
            // Example: "229 Entering Extended Passive Mode (|||6446|)" gives 6446.
            var match = Regex.Match(reply, @"^2\d\d.*?\((.)\1\1(\d+)\1\)");
            if (!match.Success)
            {
                throw new InvalidDataException("Bad EPSV reply");
            }

            port = int.Parse(match.Groups[2].Value);
            // With EPSV the data connection goes to the same host as the control connection.
            endpoint = connection.GetPeerEndpoint();
        }

        var dataConnection = GetConnection(true);
        // Without a peer endpoint the connection is made by host name to the owner's host on the
        // given port.
        if (endpoint == null)
        {
            await dataConnection.ConnectAsync(owner.host, port, NetworkFamilyHint.IPV_ANY, CancellationToken);
        }
        else if (endpoint is IPEndPoint ip)
        {
            ip.Port = port;
            await dataConnection.ConnectAsync(ip, CancellationToken);
        }
        else
        {
            throw new NotSupportedException("Unsupported EndPoint type");
        }

        return dataConnection;
    }

    /// <summary>
    /// Sets up TLS details once the session is authenticated: data protection through PBSZ and
    /// PROT, then an optional drop of control encryption with CCC. Refusals flip the owner's flags
    /// so later data connections and later calls match what the server demands.
    /// </summary>
    private async Task SetupTlsAsync(Connection connection)
    {
        if (!owner.useSsl)
        {
            return;
        }

        await SendRequestAsync("PBSZ", "0", connection);
        await ReceiveReplyAsync(connection);
        // PROT P asks for encrypted data connections and PROT C for clear ones, chosen by
        // isSecureData.
        await SendRequestAsync("PROT", owner.isSecureData ? "P" : "C", connection);
        await ReceiveReplyAsync(connection);
        // A refused PROT inverts isSecureData, so the next data connection uses the opposite
        // setting.
        if (replyDigit != ReplyStatus.COMPLETED)
        {
            if (owner.isSecureData)
            {
                upper.LogMessage("The server does not support encrypted data transfers");
                owner.isSecureData = false;
            }
            else
            {
                upper.LogMessage("The server requires encrypted data transfers");
                owner.isSecureData = true;
            }
        }

        if (owner.isControlSecure)
        {
            return;
        }

        // CCC asks to go back to a clear control channel; a 2xx reply ends setup.
        await SendRequestAsync("CCC", null, connection);
        await ReceiveReplyAsync(connection);
        if (replyDigit == ReplyStatus.COMPLETED)
        {
            return;
        }

        // The refusal is remembered, so later setups skip CCC.
        owner.isControlSecure = true;
        upper.LogMessage("The server requires encrypted control channel");
    }

    /// <summary>
    /// Reports transfer progress at most once per 250 ms, but always when isLast is true.
    /// </summary>
    private void SignalProgress(TransferResumable transfer, bool isLast)
    {
        var tick = Environment.TickCount;
        if (tick - lastTransferProgress > PROGRESS_INTERVAL | isLast)
        {
            upper.SendProgress(transfer, transfer.progress, transfer.size, isLast);
            lastTransferProgress = tick;
        }
    }

    /// <summary>
    /// Runs one STOR, from the start or from the size already on the server, and copies file to the
    /// data connection. It returns true only when a pause stopped the copy, which tells the caller
    /// to restart later.
    /// </summary>
    private async Task<bool> UploadFileAsync(TransferResumable transfer, Transfer.Item item, Stream file,
        bool isRestart, Connection connection)
    {
        long restartIndex = 0;
        if (isRestart)
        {
            // The restart offset is what the server actually holds, which can differ from the
            // bytes counted as sent.
            restartIndex = await GetRemoteFileSizeAsync(item.destPath, transfer, connection);
            await SendRequestAsync("REST", restartIndex.ToString(), connection);
            await ReceiveReplyAsync(connection);
            if (replyDigit != ReplyStatus.CONTINUE)
            {
                item.result = FailCodeFromReply();
                return false;
            }

            // Corrects the progress counters to the restart offset before more bytes are added.
            AdjustProgress(transfer, item, restartIndex);
            item.result = CompletionCode.SUCCESS;
        }

        var (dataConnection, listener) = await SetDataPortAsync(connection);
        await SendRequestAsync("STOR", item.destPath, connection);
        await ReceiveReplyAsync(connection);
        var isPaused = false;
        if (replyDigit == ReplyStatus.PARTIAL)
        {
            dataConnection = await ConnectDataPort(dataConnection, listener);
            listener?.Close();
            var buffer = new WorkBuffer(owner.transferBufferSize);
            // The local stream is moved to the offset only after STOR is accepted, so the next
            // read starts at the first byte the server is missing.
            if (isRestart)
            {
                file.Seek(restartIndex, SeekOrigin.Begin);
            }

            do
            {
                if (transfer.cancel.IsCancellationRequested)
                {
                    item.result = CompletionCode.FAIL_ABORTED;
                    break;
                }

                var count = await file.ReadAsync(buffer.AvailableMemory(), CancellationToken);
                if (count == 0)
                {
                    break;
                }

                buffer.AvailableCommit(count);
                await dataConnection.Stream.WriteAsync(buffer, CancellationToken);
                item.progress += buffer.Size;
                transfer.progress += buffer.Size;
                buffer.Clear();
                SignalProgress(transfer, false);
                isPaused = transfer.isPaused;
            } while (!isPaused);

            // Signals end of data before closing, so the server sees the file as finished and
            // sends its final reply.
            await dataConnection.SendEofAsync(CancellationToken);
            dataConnection.Close();
            await ReceiveReplyAsync(connection);
        }
        else // no data available
        {
            dataConnection?.Close();
        }

        return isPaused;
    }
}
