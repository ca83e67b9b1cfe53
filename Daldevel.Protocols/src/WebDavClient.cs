/*
 * Wraps a Core.WebDav engine in a lock-guarded client that starts remote operations and tracks
 * them by id. Each operation method checks the connection state under the lock, asks the engine
 * for a Core.Transfer, registers it in two id-keyed dictionaries and returns its id, or nint.Zero
 * when refused. The Core.Upper made in the constructor sends engine callbacks to OnCallback, which
 * updates state, progress and the list of finished results, then raises the public events after
 * releasing the lock. Callers connect first, then start operations, and finally collect results
 * through CompletedTransfers or GetCompletedTransfer, which release an id's bookkeeping unless the
 * result is resumable.
 */
namespace Daldevel.Protocols;

/// <summary>
/// Represents a client for interacting with WebDAV servers.
/// Provides APIs for connecting, managing transfers, and handling events.
/// </summary>
public class WebDavClient : IDaldevelProtocolsRemoteCopyClient
{
    /// <summary>
    /// Null until Connect creates an engine, and set back to null by OnDisconnected or Dispose;
    /// every operation tests it under the lock before use.
    /// </summary>
    private Core.WebDav? webdav;
    /// <summary>
    /// Moves Disconnected to Connecting (Connect), to Connected (CONNECTED callback), to
    /// Disconnecting (Disconnect or AbortAll), then back to Disconnected (DISCONNECTED callback or
    /// Dispose).
    /// </summary>
    private ConnectionState state;
    /// <summary>
    /// Created once per client and reused for every connection; Setup clears and refills it before
    /// each engine Connect.
    /// </summary>
    private readonly Core.Upper upper;
    /// <summary>
    /// Results are appended by OnTransferCompleted in arrival order and removed when a caller reads
    /// them.
    /// </summary>
    private readonly List<WebDavResult> completedTransfers = [];
    /// <summary>
    /// One progress entry per id; it outlives completion until the result is collected and is not
    /// resumable.
    /// </summary>
    private readonly Dictionary<nint, TransferProgress> inProgressTransfers = [];
    /// <summary>
    /// Holds the engine transfer so Abort, pause and the Resume methods can find it by id;
    /// AddProgressTransfer always writes this and inProgressTransfers together, so both hold the
    /// same keys.
    /// </summary>
    private readonly Dictionary<nint, Core.Transfer> idTransferMap = [];
    /// <summary>
    /// Guards state, webdav and the three collections; the callback handlers raise their events
    /// only after leaving it.
    /// </summary>
    private readonly Lock @lock = new();

    public event EventHandler? Completed;
    public event EventHandler? Connected;
    public event EventHandler? Disconnected;
    public event FileExistsEventHandler? FileExist;
    public event InteractiveHandler? Interactive;
    public event LogEventHandler? Log;
    public event MultiProgressEventHandler? Progress;
    public event SshServerAuthenticationHandler? SshServerAuthentication;
    public event SslCertificateVerifyHandler? SslCertificateVerify;

    public WebDavClient()
    {
        Port = 0; // Implementation default.
        TransferBufferSize = 50000; // Default transfer buffer size.
        state = ConnectionState.Disconnected;
        // Binds engine callbacks to this instance; every notification from the engine arrives
        // through OnCallback.
        upper = new Core.Upper(OnCallback);
    }

    ~WebDavClient()
    {
        // Passing false makes Dispose(bool) do nothing, so the finalizer never touches the engine.
        Dispose(false);
    }

    public int CompletedTransferCount
    {
        get
        {
            using var scope = @lock.EnterScope();
            return completedTransfers.Count;
        }
    }

    /// <summary>
    /// Reading drains the list: each get returns every pending result and empties it, so two reads
    /// in a row give the results and then an empty array.
    /// </summary>
    public WebDavResult[] CompletedTransfers
    {
        get
        {
            using var scope = @lock.EnterScope();
            var count = completedTransfers.Count;
            var result = new WebDavResult[count];
            for (var i = 0; i < count; i++)
            {
                var item = completedTransfers[i];
                result[i] = item;
                // Resumable results keep their id entries so Resume, ResumeOverwriteAll,
                // ResumeSkipAll and Abort can still find the transfer afterwards.
                if (!item.IsResumable)
                {
                    inProgressTransfers.Remove(item.Id);
                    idTransferMap.Remove(item.Id);
                }
            }
            // Removes exactly the count items just copied, all under the same lock scope.
            completedTransfers.RemoveRange(0, count);
            return result;
        }
    }

    public int CurrentTransfers
    {
        get
        {
            using var scope = @lock.EnterScope();
            return inProgressTransfers.Count;
        }
    }

    /// <summary>
    /// Gets a value indicating whether pause is supported for transfers.
    /// </summary>
    public bool IsPauseTransferSupported { get; } = true;

    /// <summary>
    /// Read straight from the callback object without taking the lock.
    /// </summary>
    public Exception? DisconnectionCause => upper.LastException;
    public string HomeDir => "/";
    public string Host { get; set; } = null!;
    public bool IsCommandReplyLogEnabled { get; set; }

    /// <summary>
    /// Indicates if the underlying connection supports direct download pause()/resume().
    /// </summary>
    public bool IsPauseDownloadSupported { get; private set; }

    public SecretString? Password { get; set; }
    public int Port { get; set; }
    public string? ProxyHost { get; set; }
    public SecretString? ProxyPassword { get; set; }
    public int ProxyPort { get; set; }
    public ProxyResolveHint ProxyResolveHint { get; set; }
    public ProxyType ProxyType { get; set; }
    public string? ProxyUser { get; set; }
    public string ResourcePath { get; set; } = null!;
    public SshAlgorithms? SelectedAlgorithms { get; set; }
    public string? SshKeyData { get; set; }
    public string? SshCertificateData { get; set; }
    public SecretString? SshKeyPassword { get; set; }
    public string? SshKeyPath { get; set; }
    public ConnectionState State => state;
    public uint TransferBufferSize { get; set; }
    /// <summary>
    /// Reads always give 1; any assigned value is discarded.
    /// </summary>
    public int TransferChannelCount { get => 1; set { } /* noop */ }
    public bool UseAgent { get; set; }
    public string? User { get; set; }
    public bool UseSsl { get; set; }
    public short VerboseLevel { get; set; }
    /// <summary>
    /// Silently ignored when disconnected or when the id is unknown; unlike the operation methods
    /// it still acts while Disconnecting.
    /// </summary>
    public void Abort(nint transferId)
    {
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnected)
        {
            return;
        }
        if (idTransferMap.TryGetValue(transferId, out var transfer))
        {
            webdav?.Abort(transfer);
        }
    }
    /// <summary>
    /// Abort(null) aborts every transfer; setting Disconnecting first makes new operations return
    /// zero until the DISCONNECTED callback arrives.
    /// </summary>
    public void AbortAll()
    {
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnected)
        {
            return;
        }
        state = ConnectionState.Disconnecting;
        webdav?.Abort(null);
    }
    /// <summary>
    /// Returns FAIL_ALREADY_CONNECTED in every state other than Disconnected, including Connecting
    /// and Disconnecting. SUCCESS only means the attempt started; the Connected event marks
    /// completion, and each call builds a new engine.
    /// </summary>
    public CompletionCode Connect()
    {
        using (var scope = @lock.EnterScope())
        {
            if (state != ConnectionState.Disconnected)
            {
                return CompletionCode.FAIL_ALREADY_CONNECTED;
            }
            webdav = new Core.WebDav(upper);
            // Must run before webdav.Connect; the property setters push nothing to the engine, so
            // values changed after this take effect only on the next Connect.
            Setup(upper);
            // This assignment happens under the lock and before webdav.Connect, so a CONNECTED
            // callback setting Connected in OnConnected is never overwritten.
            state = ConnectionState.Connecting;
            webdav.Connect();
        }
        return CompletionCode.SUCCESS;
    }
    /// <summary>
    /// Wraps the single path in a one-element array and defers to the array overload.
    /// </summary>
    public nint Copy(string remotePath, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
    {
        return Copy([remotePath], remoteDestinationDirectoryPath, transferMode);
    }
    public nint Copy(string[] remotePaths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
    {
        ArgumentNullException.ThrowIfNull(remotePaths);
        using var scope = @lock.EnterScope();
        // nint.Zero is the refusal signal for every operation; starting work is allowed only in
        // Connecting or Connected with an engine present.
        if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        var transfer = webdav.Copy(remotePaths, remoteDestinationDirectoryPath, transferMode);
        // The lock is held from the engine call through registration, so a completion callback on
        // another thread waits until the id's entries exist.
        AddProgressTransfer(transfer);
        return transfer.id;
    }
    public nint Delete(string remotePath)
    {
        return Delete([remotePath]);
    }
    public nint Delete(string[] remotePaths)
    {
        ArgumentNullException.ThrowIfNull(remotePaths);
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        var transfer = webdav.Delete(remotePaths);
        AddProgressTransfer(transfer);
        return transfer.id;
    }
    /// <summary>
    /// Asynchronous: state stays Disconnecting until the DISCONNECTED callback sets Disconnected,
    /// clears the engine and raises Disconnected; repeated calls return early.
    /// </summary>
    public void Disconnect()
    {
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnected || state == ConnectionState.Disconnecting || webdav is null)
        {
            return;
        }
        state = ConnectionState.Disconnecting;
        webdav.Disconnect();
    }
    /// <summary>
    /// The caller's buffer is handed to the engine's GetToMem as the download target; a null buffer
    /// throws before the state check.
    /// </summary>
    public nint Download(string remotePath, byte[] data)
    {
        ArgumentNullException.ThrowIfNull(data);
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        var transfer = webdav.GetToMem(data, remotePath);
        AddProgressTransfer(transfer);
        return transfer.id;
    }
    public nint Download(string remotePath, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
    {
        return Download([remotePath], destinationDirectoryPath, transferMode);
    }
    public nint Download(string[] remotePaths, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
    {
        ArgumentNullException.ThrowIfNull(remotePaths);
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        var transfer = webdav.Get(remotePaths, destinationDirectoryPath, transferMode);
        AddProgressTransfer(transfer);
        return transfer.id;
    }
    /// <summary>
    /// Removes only the matching result, so it does not drain other pending results as
    /// CompletedTransfers does. The progress entry stays only for resumable results.
    /// </summary>
    public IDaldevelProtocolsResult? GetCompletedTransfer(nint transferId)
    {
        using (var scope = @lock.EnterScope())
        {
            var count = completedTransfers.Count;
            for (var i = 0; i < count; i++)
            {
                var item = completedTransfers[i];
                // Linear scan; the first result with a matching id is removed and the others stay
                // queued.
                if (item.Id == transferId)
                {
                    completedTransfers.RemoveAt(i);
                    // Bookkeeping is dropped only when the id is still mapped and the result is
                    // not resumable.
                    if (idTransferMap.TryGetValue(transferId, out var transfer))
                    {
                        if (!item.IsResumable)
                        {
                            idTransferMap.Remove(transferId);
                            inProgressTransfers.Remove(transferId);
                        }
                    }
                    return item;
                }
            }
        }
        // Null when no result with that id has arrived yet, or it was already collected.
        return null;
    }
    /// <summary>
    /// Goes through CompletedTransfers, so this also drains every pending result and releases
    /// non-resumable ids.
    /// </summary>
    public IDaldevelProtocolsResult[] GetCompletedTransfers() => CompletedTransfers?.OfType<IDaldevelProtocolsResult>().ToArray() ?? [];
    /// <summary>
    /// Starts an engine transfer like any other operation; the answer arrives later as a completed
    /// result for the returned id.
    /// </summary>
    public nint IsConnected(string path)
    {
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        var transfer = webdav.IsConnected(path);
        AddProgressTransfer(transfer);
        return transfer.id;
    }
    /// <summary>
    /// The directory entries arrive later in WebDavResult.List once the transfer completes.
    /// </summary>
    public nint List(string path)
    {
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        var transfer = webdav.QueryList(path);
        AddProgressTransfer(transfer);
        return transfer.id;
    }
    public nint Move(string remotePath, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
    {
        return Move([remotePath], remoteDestinationDirectoryPath, transferMode);
    }
    public nint Move(string[] remotePaths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
    {
        ArgumentNullException.ThrowIfNull(remotePaths);
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        var transfer = webdav.Move(remotePaths, remoteDestinationDirectoryPath, transferMode);
        AddProgressTransfer(transfer);
        return transfer.id;
    }
    public nint NewDir(string path)
    {
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        var transfer = webdav.NewDir(path);
        AddProgressTransfer(transfer);
        return transfer.id;
    }

    /// <summary>
    /// Pauses an in-progress transfer.
    /// Only applicable if IsPauseTransferSupported is true.
    /// </summary>
    public void PauseTransfer(nint transferId)
    {
        // Only sets a flag on resumable transfers; unknown ids and other transfer kinds are
        // ignored, and it is refused while Disconnecting, whereas UnpauseTransfer is not.
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || webdav is null)
        {
            return;
        }
        if (idTransferMap.TryGetValue(transferId, out var transfer))
        {
            if (transfer is Core.TransferResumable resumable)
            {
                resumable.isPaused = true;
            }
        }
    }
    /// <summary>
    /// Returns the stored TransferProgress object itself, so later progress and completion writes
    /// show through it.
    /// </summary>
    public ITransferProgress? PeekTransferProgress(nint transferId)
    {
        using var scope = @lock.EnterScope();
        if (inProgressTransfers.TryGetValue(transferId, out var value))
        {
            return value;
        }
        return null;
    }
    public nint Rename(string path, string newName, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
    {
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        var transfer = webdav.Rename(path, newName, transferMode);
        AddProgressTransfer(transfer);
        return transfer.id;
    }
    /// <summary>
    /// Passes false plus the caller's path list to webdav.Resume, whereas ResumeOverwriteAll passes
    /// true with no list and ResumeSkipAll false with no list. Allowed while Disconnecting; the
    /// transfer the engine returns is registered with a fresh zeroed progress entry, while the
    /// original id is returned.
    /// </summary>
    public nint Resume(nint transferId, string[] overwritePaths)
    {
        ArgumentNullException.ThrowIfNull(overwritePaths);
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        if (idTransferMap.TryGetValue(transferId, out var transfer))
        {
            if (transfer is Core.TransferResumable resumable)
            {
                transfer = webdav.Resume(resumable, false, overwritePaths);
                AddProgressTransfer(transfer);
                return transferId;
            }
        }
        return nint.Zero;
    }
    /// <summary>
    /// Same flow as Resume, asking the engine to overwrite every conflicting path.
    /// </summary>
    public nint ResumeOverwriteAll(nint transferId)
    {
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        if (idTransferMap.TryGetValue(transferId, out var transfer))
        {
            if (transfer is Core.TransferResumable resumable)
            {
                transfer = webdav.Resume(resumable, true, null);
                AddProgressTransfer(transfer);
                return transferId;
            }
        }
        return nint.Zero;
    }
    /// <summary>
    /// Same flow as Resume with neither overwrite-all nor a path list, so no conflicting path is
    /// named for overwrite.
    /// </summary>
    public nint ResumeSkipAll(nint transferId)
    {
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        if (idTransferMap.TryGetValue(transferId, out var transfer))
        {
            if (transfer is Core.TransferResumable resumable)
            {
                transfer = webdav.Resume(resumable, false, null);
                AddProgressTransfer(transfer);
                return transferId;
            }
        }
        return nint.Zero;
    }

    /// <summary>
    /// Resumes a paused transfer.
    /// </summary>
    public void UnpauseTransfer(nint transferId)
    {
        // Clears the pause flag on a resumable transfer; it still acts while Disconnecting.
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnected || webdav is null)
        {
            return;
        }
        if (idTransferMap.TryGetValue(transferId, out var transfer))
        {
            if (transfer is Core.TransferResumable resumable)
            {
                resumable.isPaused = false;
            }
        }
    }
    /// <summary>
    /// Note the argument order: PutFromMem takes the remote path first, whereas GetToMem takes the
    /// buffer first.
    /// </summary>
    public nint Upload(byte[] data, string remotePath)
    {
        ArgumentNullException.ThrowIfNull(data);
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        var transfer = webdav.PutFromMem(remotePath, data);
        AddProgressTransfer(transfer);
        return transfer.id;
    }
    public nint Upload(string path, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
    {
        return Upload([path], remoteDestinationDirectoryPath, transferMode);
    }
    public nint Upload(string[] paths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
    {
        ArgumentNullException.ThrowIfNull(paths);
        using var scope = @lock.EnterScope();
        if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || webdav is null)
        {
            return nint.Zero;
        }
        var transfer = webdav.Put(paths, remoteDestinationDirectoryPath, transferMode);
        AddProgressTransfer(transfer);
        return transfer.id;
    }

    /// <summary>
    /// Standard dispose pattern; the finalizer call is suppressed once explicit disposal has run.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Acts only on explicit disposal with a live engine: it aborts all transfers and sets
    /// Disconnected directly, without raising the Disconnected event.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (webdav is not null && disposing)
        {
            webdav.Abort(null); // Abort all active transfers.
            webdav = null;
            state = ConnectionState.Disconnected;
        }
    }

    /// <summary>
    /// Runs on whatever thread the engine calls from. For FILE_EXISTS, SSH_SERVER_AUTHENTICATION
    /// and SSL_CERTIFICATE_VERIFY, the handler's answer is written back to args.Response for the
    /// engine to read; with no subscriber the fixed defaults below apply, and unknown method ids
    /// are ignored.
    /// </summary>
    private void OnCallback(Core.Callback args)
    {
        switch (args.MethodId)
        {
            case Core.Callback.Method.DISCONNECTED:
                {
                    OnDisconnected();
                    break;
                }
            case Core.Callback.Method.LOG:
                {
                    if (args is Core.CallbackLog log)
                    {
                        // Each engine log text is passed on with a CRLF appended.
                        Log?.Invoke(this, log.Type, $"{log.Text}\r\n");
                    }
                    break;
                }
            case Core.Callback.Method.FILE_EXISTS:
                {
                    if (args is Core.CallbackFileExists fileExists)
                    {
                        // With several subscribers, delegate invocation yields only the last
                        // handler's return value.
                        fileExists.Response = FileExist?.Invoke(this, fileExists.Path) ?? FileExistsResponse.FILE_EXISTS_DEFAULT;
                    }
                    break;
                }
            case Core.Callback.Method.SSH_SERVER_AUTHENTICATION:
                {
                    if (args is Core.CallbackSshServerAuthentication sshServerAuthentication)
                    {
                        sshServerAuthentication.Response = SshServerAuthentication?.Invoke(this, sshServerAuthentication.Code, sshServerAuthentication.FingerPrint) ?? SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_NO;
                    }
                    break;
                }
            case Core.Callback.Method.INTERACTIVE:
                {
                    if (args is Core.CallbackInteractive interactive)
                    {
                        // No response is written back for interactive prompts; the handler
                        // receives the engine's Interactive object.
                        Interactive?.Invoke(this, interactive.Interactive);
                    }
                    break;
                }
            case Core.Callback.Method.SSL_CERTIFICATE_VERIFY:
                {
                    if (args is Core.CallbackSslCertificateVerify sslVerify)
                    {
                        sslVerify.Response = SslCertificateVerify?.Invoke(this, sslVerify.Reason, sslVerify.Certificate) ?? SslCertificateVerifyResponse.DENY_ONCE;
                    }
                    break;
                }
            case Core.Callback.Method.CONNECTED:
                {
                    OnConnected();
                    break;
                }
            case Core.Callback.Method.TRANSFER_COMPLETED:
                {
                    if (args is Core.CallbackCompleted transferCompleted)
                    {
                        OnTransferCompleted(transferCompleted.Transfer);
                    }
                    break;
                }
            case Core.Callback.Method.PROGRESS:
                {
                    if (args is Core.CallbackProgress progress)
                    {
                        OnProgress(progress.Transfer, progress.Progress, progress.Size);
                    }
                    break;
                }
        }
    }

    /// <remarks>
    /// WARNING: This method MUST always be called within a lock() block.
    /// </remarks>
    private void AddProgressTransfer(Core.Transfer transfer)
    {
        // A null transfer leaves both dictionaries unchanged.
        if (transfer is null)
        {
            return;
        }
        var id = transfer.id;
        var progress = new TransferProgress();
        // The indexer overwrites any existing entry, which is how a resumed transfer gets a fresh
        // progress object.
        inProgressTransfers[id] = progress;
        idTransferMap[id] = transfer;
    }

    private void OnConnected()
    {
        // Not locked here; the ordering in Connect keeps this write from being overwritten by the
        // Connecting assignment.
        state = ConnectionState.Connected;
        Connected?.Invoke(this, EventArgs.Empty);
    }

    private void OnDisconnected()
    {
        // State is cleared under the lock, and the event is raised after releasing it, so handlers
        // already see Disconnected and may call Connect again.
        using (var scope = @lock.EnterScope())
        {
            state = ConnectionState.Disconnected;
            webdav = null;
        }
        Disconnected?.Invoke(this, EventArgs.Empty);
    }

    private void OnProgress(Core.Transfer transfer, ulong progress, ulong size)
    {
        using (var scope = @lock.EnterScope())
        {
            // Progress for ids already collected is dropped, but the Progress event below still
            // fires. The unchecked ulong-to-long casts make values above long.MaxValue negative.
            if (inProgressTransfers.TryGetValue(transfer.id, out var value))
            {
                value.Progress = (long)progress;
                value.Size = (long)size;
            }
        }
        Progress?.Invoke(this, transfer.id, progress, size);
    }

    private void OnTransferCompleted(Core.Transfer transfer)
    {
        using (var scope = @lock.EnterScope())
        {
            // The result is built from the transfer as it stands at completion, so later changes
            // to the transfer do not reach it.
            var result = new WebDavResult(transfer);
            completedTransfers.Add(result);
            if (inProgressTransfers.TryGetValue(transfer.id, out var value))
            {
                value.Completed = true;
                // Resumable transfers copy their final size and progress into the entry; other
                // kinds keep the last OnProgress values.
                if (transfer is Core.TransferResumable resumable)
                {
                    value.Size = (long)resumable.size;
                    value.Progress = (long)resumable.progress;
                }
            }
        }
        // The event carries no id, so listeners must read CompletedTransfers or
        // GetCompletedTransfer to learn which transfer finished.
        Completed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Native WebDAV connection settings.
    /// </summary>
    private void Setup(Core.Upper upper)
    {
        // Clearing first keeps values from a previous connection out of the next one, since upper
        // is reused.
        upper.Clear();
        // A default SshAlgorithms is sent when none was selected.
        upper.SetSshAlgorithms(SelectedAlgorithms ?? new SshAlgorithms());
        upper.SetString(2, Host);
        upper.SetString(3, Password);
        upper.SetString(5, ProxyHost);
        upper.SetString(7, ProxyPassword);
        upper.SetString(59, SshCertificateData);
        upper.SetString(24, SshKeyPassword);
        upper.SetString(23, SshKeyPath);
        upper.SetString(22, SshKeyData);
        upper.SetString(6, ProxyUser);
        upper.SetString(1, User);
        upper.SetString(15, ResourcePath);
        // Sends the inverse of IsCommandReplyLogEnabled.
        upper.SetValue(12, !IsCommandReplyLogEnabled);
        // Port 0, the constructor default, is passed unchanged.
        upper.SetValue(1, (long)Port);
        upper.SetValue(2, (long)ProxyPort);
        upper.SetValue(4, (long)ProxyResolveHint);
        upper.SetValue(3, (long)ProxyType);
        upper.SetValue(5, UseSsl);
        upper.VerboseLevel = VerboseLevel;
    }

    /// <summary>
    /// Progress implementation API.
    /// </summary>
    public class TransferProgress : ITransferProgress
    {
        /// <summary>
        /// Completed is set only by OnTransferCompleted; Progress and Size come from OnProgress
        /// and, for resumable transfers, again at completion.
        /// </summary>
        public bool Completed { get; set; }
        public long Progress { get; set; }
        public long Size { get; set; }
    }
}
