/*
 * Wraps an Scp engine behind a remote-copy client: callers set connection properties, call
 * Connect, then queue operations that each return the new transfer's id, or IntPtr.Zero when the
 * client is disconnecting, disconnected or has no engine. Connect builds a fresh Scp and pushes
 * every setting into the shared upper object, whose callbacks come back through OnCallback.
 * OnCallback moves the connection state, updates per-transfer progress, queues completed results
 * and raises the public events. The connection state, the progress records, the id-to-transfer map
 * and the completed-result queue are shared and guarded by mutex. Completed results stay queued
 * until CompletedTransfers or GetCompletedTransfer drains them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols
{
    public class ScpClient : IDaldevelProtocolsRemoteCopyClient
    {
        /// <summary>
        /// Moves Disconnected to Connecting in Connect, to Connected on the CONNECTED callback, to
        /// Disconnecting in Disconnect or AbortAll, and back to Disconnected on the DISCONNECTED
        /// callback or in Dispose(true).
        /// </summary>
        protected ConnectionState state;
        /// <summary>
        /// Built once in the constructor with OnCallback as its handler and reused for every
        /// connection; Setup clears it and refills it on each Connect.
        /// </summary>
        internal Core.Upper upper;
        /// <summary>
        /// Replaced by each Connect and set to null by the DISCONNECTED callback or Dispose(true),
        /// which is why every operation checks it for null under the lock.
        /// </summary>
        private Scp scp;
        /// <summary>
        /// Built in Connect from User, Host and Port, and read by Setup for the host name, host
        /// address, user and port sent to upper.
        /// </summary>
        private SshDestination destination;

        /// <summary>
        /// Results are appended by OnTransferCompleted in arrival order and stay here until
        /// CompletedTransfers or GetCompletedTransfer removes them.
        /// </summary>
        private readonly List<ScpResult> completedTransfers = new();
        /// <summary>
        /// AddProgressTransfer creates a zeroed record when a transfer is queued; OnProgress and
        /// OnTransferCompleted update it. A record is removed only when its result is drained and
        /// is not resumable, so finished transfers still count in CurrentTransfers until then.
        /// </summary>
        private readonly Dictionary<IntPtr, TransferProgress> inProgressTransfers = new();
        /// <summary>
        /// Maps ids back to engine transfers so that Abort, PauseTransfer, UnpauseTransfer and the
        /// Resume methods can find them; entries for resumable results survive draining so they can
        /// still be resumed.
        /// </summary>
        private readonly Dictionary<IntPtr, Transfer> idTransferMap = new();
        /// <summary>
        /// Guards state, scp and the three collections; the event handlers in OnDisconnected,
        /// OnProgress and OnTransferCompleted are invoked after the lock is released.
        /// </summary>
        private readonly object mutex = new();

        public bool IsPauseTransferSupported { get; } = true;
        /// <summary>
        /// Sent to upper as the TIMEOUT value only in Setup, so a change applies from the next
        /// Connect.
        /// </summary>
        public int Timeout { get; set; } = 300;

        public ScpClient()
        {
            InternetProtocol = NetworkFamilyHint.IPV_ANY;
            Port = 22;
            // Passed to each new Scp in Connect, cast to int.
            TransferBufferSize = (UInt32)50_000;

            state = ConnectionState.Disconnected;

            upper = new Core.Upper(OnCallback);
        }

        /// <summary>
        /// Dispose(false) skips all work, so finalization neither aborts the engine nor clears scp.
        /// </summary>
        ~ScpClient()
        {
            Dispose(false);
        }

        public event EventHandler? Completed;

        public event EventHandler? Connected;

        public event EventHandler? Disconnected;

        public event FileExistsEventHandler? FileExist;

        public event InteractiveHandler? Interactive;

        public event LogEventHandler? Log;

        public event MultiProgressEventHandler? Progress;

        public event SshServerAuthenticationHandler? SshServerAuthentication;

        public event SslCertificateVerifyHandler? SslCertificateVerify;

        /// <summary>
        /// Counts results that have not yet been drained, read under the lock.
        /// </summary>
        public int CompletedTransferCount
        {
            get
            {
                lock (mutex)
                {
                    return completedTransfers.Count;
                }
            }
        }

        /// <summary>
        /// Reading this property drains the queue: each read returns the queued results and empties
        /// the queue, so a second read returns an empty array. For example, with three queued
        /// results of which one is resumable, the read returns all three, and only the resumable
        /// one keeps its progress record and map entry for a later Resume.
        /// </summary>
        public ScpResult[] CompletedTransfers {
            get
            {
                lock (mutex)
                {
                    int count = completedTransfers.Count;
                    var transfers = new ScpResult[count];
                    for (int i = 0; i < count; i++)
                    {
                        var completedTransfer = completedTransfers[i];
                        transfers[i] = completedTransfer;
                        // Non-resumable results lose their tracking here, so afterwards
                        // PeekTransferProgress returns null for their ids and Abort or Pause on
                        // them does nothing.
                        if (!completedTransfer.IsResumable)
                        {
                            inProgressTransfers.Remove(completedTransfer.Id);
                            idTransferMap.Remove(completedTransfer.Id);
                        }
                    }
                    // Removal happens in one step after the loop, because removing items inside
                    // the loop would shift the indices it reads.
                    completedTransfers.RemoveRange(0, count);
                    return transfers;
                }
            }
        }

        public bool Compression { get; set; }

        /// <summary>
        /// Counts progress records, which include transfers that have finished but have not been
        /// drained, and resumable ones that were drained.
        /// </summary>
        public int CurrentTransfers
        {
            get
            {
                lock (mutex)
                {
                    return inProgressTransfers.Count;
                }
            }
        }

        public Exception? DisconnectionCause => upper.LastException;

        public bool GssapiAuthentication { get; set; }

        public bool GssapiDelegation { get; set; }

        public string GssapiServerName { get; set; }

        /// <summary>
        /// Null whenever scp is null, meaning before the first Connect, after the DISCONNECTED
        /// callback or after Dispose.
        /// </summary>
        public string? HomeDir => scp?.GetHomeDir();

        public string Host { get; set; }

        public bool IsShowingHiddenFiles { get; set; }

        public NetworkFamilyHint InternetProtocol { get; set; }

        public SshJump[]? Jumps { get; set; }

        public SecretString? Password { get; set; }

        public SecretString? Pin { get; set; }

        public int PingInterval { get; set; }

        public bool PingHiLevel { get; set; }

        public int Port { get; set; }

        public string? PreConnectionBlob { get; set; }

        public string? ProxyConnectCommand { get; set; }

        public string? ProxyHost { get; set; }

        public SecretString? ProxyPassword { get; set; }

        public int ProxyPort { get; set; }

        public ProxyResolveHint ProxyResolveHint { get; set; }

        public ProxyType ProxyType { get; set; }

        public string? ProxyUser { get; set; }

        public SshAlgorithms? SelectedAlgorithms { get; set; }

        public ServerType ServerType { get; set; }

        public string? Shell { get; set; }

        public SetSmartCardCertificateMethod SmartcardMethod { get; set; }

        public string? SshKeyData { get; set; }

        public string? SshCertificateData { get; set; }

        public SecretString? SshKeyPassword { get; set; }

        public string? SshKeyPath { get; set; }

        public ConnectionState State => state;

        public UInt32 TransferBufferSize { get; set; }

        /// <summary>
        /// Fixed at one channel and not configurable.
        /// </summary>
        public int TransferChannelCount => 1;

        public bool TrySmartCardCertificateAuthentication { get; set; }

        public bool UseAgent { get; set; }

        public bool UseEmptyPassword { get; set; }

        public string User { get; set; }
        
        public string? UserSpecifiedServerName { get; set; }

        public short VerboseLevel { get; set; }

        /// <summary>
        /// Does nothing when the client is disconnected or the id is unknown. The transfer's
        /// tracking is not removed here; that happens when its result is drained.
        /// </summary>
        public void Abort(IntPtr transferId)
        {
            lock (mutex)
            {
                if (state == ConnectionState.Disconnected)
                    return;
                
                if (idTransferMap.TryGetValue(transferId, out var transfer))
                    scp?.Abort(transfer);
            }
        }

        /// <summary>
        /// State becomes Disconnecting before the abort, so every operation guarded against
        /// Disconnecting refuses new work from this point. Passing null to Abort targets no single
        /// transfer. State leaves Disconnecting only through the DISCONNECTED callback or Dispose.
        /// </summary>
        public void AbortAll()
        {
            lock (mutex)
            {
                if (state == ConnectionState.Disconnected)
                    return;
                
                state = ConnectionState.Disconnecting;
                scp?.Abort(null);
            }
        }

        /// <summary>
        /// The state check runs outside the lock. SUCCESS only means the connect request was
        /// issued; the Connected event is raised later, when the CONNECTED callback arrives.
        /// </summary>
        public CompletionCode Connect() {
            if (state != ConnectionState.Disconnected)
                return CompletionCode.FAIL_ALREADY_CONNECTED;

            Connect(null);

            return CompletionCode.SUCCESS;
        }

        /// <summary>
        /// Does not check state itself. The gateway destination is chosen only when
        /// UserSpecifiedServerName and PreConnectionBlob are both non-empty; for example, a server
        /// name with an empty blob takes the plain FromSshCreds path.
        /// </summary>
        internal void Connect(AsyncFifo<object>? sshRequested) {
            lock (mutex)
            {
                scp = new Scp(upper);

                scp.SetTransferBufferSize((int)TransferBufferSize);

                if (!string.IsNullOrEmpty(UserSpecifiedServerName) && !string.IsNullOrEmpty(PreConnectionBlob))
                {
                    destination = SshDestination.FromSshGatewayCreds(User, Host, Port, UserSpecifiedServerName);
                }
                else
                {
                    destination = SshDestination.FromSshCreds(User, Host, Port);
                }

                // Must run after destination is assigned, because Setup reads the host, address,
                // user and port from it.
                Setup(upper);
                
                // The state becomes Connecting before the connect request is issued, so a
                // CONNECTED callback that arrives early is not overwritten by this assignment.
                state = ConnectionState.Connecting;
                scp.Connect(sshRequested);
            }
        }

        public nint Copy(string remotePath, string remoteDestinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            // Single-path overloads wrap the path in a one-element array, so they share the batch
            // code path and return one transfer id.
            return Copy([remotePath], remoteDestinationDirectoryPath, transferMode);
        }

        public nint Copy(string[] remotePaths, string remoteDestinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            ArgumentNullException.ThrowIfNull(remotePaths);

            lock (mutex)
            {
                // Shared guard: operations are refused while disconnecting or disconnected and
                // return IntPtr.Zero, so callers must treat zero as "not queued". Connecting is
                // allowed, so work can be queued before the CONNECTED callback arrives.
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;
                
                var transfer = scp.Copy(remotePaths, remoteDestinationDirectoryPath, transferMode);
                // Registration happens inside the same lock as creation, so a PROGRESS or
                // TRANSFER_COMPLETED callback for this id from another thread waits on mutex until
                // the record exists.
                AddProgressTransfer(transfer);
                return transfer.id;
            }
        }

        public nint Delete(string remotePath)
        {
            return Delete([remotePath]);
        }

        public nint Delete(string[] remotePaths)
        {
            ArgumentNullException.ThrowIfNull(remotePaths);

            lock (mutex)
            {
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;
                
                var transfer = scp.Delete(remotePaths);
                AddProgressTransfer(transfer);
                return transfer.id; 
            }
        }

        /// <summary>
        /// Only requests the disconnect; the state stays Disconnecting until the DISCONNECTED
        /// callback sets Disconnected and clears scp.
        /// </summary>
        public void Disconnect()
        {
            lock (mutex)
            {
                if (state == ConnectionState.Disconnected || state == ConnectionState.Disconnecting ||
                    scp == null)
                    return;

                state = ConnectionState.Disconnecting;
                scp.Disconnect();
            }
        }

        /// <summary>
        /// Reads into the caller's data array, which GetToMem receives as its first argument, with
        /// the remote path second.
        /// </summary>
        public IntPtr Download(string remotePath, byte[] data)
        {
            ArgumentNullException.ThrowIfNull(data);

            lock (mutex)
            {
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;

                var transfer = scp.GetToMem(data, remotePath);
                AddProgressTransfer(transfer);
                return transfer.id; 
            }
        }

        /// <summary>
        /// Unlike the other download overloads, this passes destinationPath as the target with
        /// TRANSFER_MODE_GET_TO_FILE and does not null-check its arguments.
        /// </summary>
        public IntPtr DownloadToFile(string remotePath, string destinationPath)
        {
            lock (mutex)
            {
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;

                var transfer = scp.Get([remotePath], destinationPath, TransferMode.TRANSFER_MODE_GET_TO_FILE);
                AddProgressTransfer(transfer);
                return transfer.id; 
            }
        }

        public nint Download(string remotePath, string destinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            return Download([remotePath], destinationDirectoryPath, transferMode);
        }

        public nint Download(string[] remotePaths, string destinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            ArgumentNullException.ThrowIfNull(remotePaths);

            lock (mutex)
            {
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;

                var transfer = scp.Get(remotePaths, destinationDirectoryPath, transferMode);
                AddProgressTransfer(transfer);
                return transfer.id;
            }
        }

        public nint Execute(string command)
        {
            ArgumentNullException.ThrowIfNull(command);

            lock (mutex)
            {
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;

                var transfer = scp.Execute(command, null, false);
                AddProgressTransfer(transfer);
                return transfer.id;
            }
        }

        /// <summary>
        /// Always passes true as the last argument, even when password is null; for example,
        /// Execute(cmd, null) calls scp.Execute(cmd, null, true), whereas the one-argument overload
        /// passes (cmd, null, false).
        /// </summary>
        public nint Execute(string command, SecretString? password)
        {
            ArgumentNullException.ThrowIfNull(command);

            lock (mutex)
            {
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;

                var transfer = scp.Execute(command, password?.ToString(), true);
                AddProgressTransfer(transfer);
                return transfer.id;
            }
        }

        /// <summary>
        /// Scans the queue for the first result with this id and removes only that one. It returns
        /// null when the transfer is still running, was already drained, or was never queued.
        /// </summary>
        public IDaldevelProtocolsResult? GetCompletedTransfer(IntPtr transferId)
        {
            lock (mutex)
            {
                int count = completedTransfers.Count;

                for (int i = 0; i < count; i++)
                {
                    var transfer = completedTransfers[i];
                    if (transfer.Id == transferId)
                    {
                        completedTransfers.RemoveAt(i);
                        // Like the CompletedTransfers property, this path removes the in-progress
                        // entry and the id mapping, and only when the result is not resumable.
                        if (idTransferMap.TryGetValue(transferId, out var scpTransfer) && !transfer.IsResumable)
                        {
                            inProgressTransfers.Remove(transferId);
                            idTransferMap.Remove(transferId);    
                        }

                        return transfer;
                    }
                }
            }

            return null;
        }

        public IDaldevelProtocolsResult[] GetCompletedTransfers()
        {
            // Goes through the draining CompletedTransfers getter, so every queued result is
            // removed, with the same tracking cleanup.
            return CompletedTransfers?.OfType<IDaldevelProtocolsResult>().ToArray() ?? [];
        }

        public IntPtr List(string path)
        {
            lock (mutex)
            {
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;

                // IsShowingHiddenFiles is read at call time, so each listing uses the current
                // value.
                var transfer = scp.QueryList(path, IsShowingHiddenFiles);
                AddProgressTransfer(transfer);
                return transfer.id; 
            }
        }

        public nint Move(string remotePath, string remoteDestinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            return Move([remotePath], remoteDestinationDirectoryPath, transferMode);
        }

        public nint Move(string[] remotePaths, string remoteDestinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            ArgumentNullException.ThrowIfNull(remotePaths);

            lock (mutex)
            {
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;
                
                var transfer = scp.Move(remotePaths, remoteDestinationDirectoryPath, transferMode);
                AddProgressTransfer(transfer);
                return transfer.id;
            }
        }

        public nint NewDir(string path)
        {
            lock (mutex)
            {
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;
                
                var transfer = scp.NewDir(path);
                AddProgressTransfer(transfer);
                return transfer.id;
            }
        }

        /// <summary>
        /// Only transfers that are TransferResumable can be paused; other ids are ignored. This
        /// method refuses to act while Disconnecting, whereas UnpauseTransfer and the Resume
        /// methods check only for Disconnected.
        /// </summary>
        public void PauseTransfer(IntPtr transferId)
        {
            lock (mutex)
            {
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return;

                if (idTransferMap.TryGetValue(transferId, out var generic))
                {
                    if (generic is TransferResumable transfer)
                    {
                        scp.PauseTransfer(transfer);
                    }
                }
            }
        }

        public ITransferProgress? PeekTransferProgress(IntPtr transferId)
        {
            lock (mutex)
            {
                if (inProgressTransfers.TryGetValue(transferId, out var progress))
                {
                    return progress;
                }
            }

            return null;
        }

        public nint Rename(string path, string newName, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            lock (mutex)
            {
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;
                
                var transfer = scp.Rename(path, newName, transferMode);
                AddProgressTransfer(transfer);
                return transfer.id;
            }
        }

        /// <summary>
        /// Passes overwrite flag false together with the caller's list of paths. The returned
        /// transfer is registered under its own id with a fresh zeroed progress record, while the
        /// caller gets back the id it passed in. Unknown ids and non-resumable transfers yield
        /// IntPtr.Zero.
        /// </summary>
        public nint Resume(IntPtr transferId, string[] overwritePaths)
        {
            ArgumentNullException.ThrowIfNull(overwritePaths);

            lock (mutex)
            {
                if (state == ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;

                if (idTransferMap.TryGetValue(transferId, out var transfer))
                {
                    if (transfer is TransferResumable resumable)
                    {
                        transfer = scp.Resume(resumable, false, overwritePaths);
                        AddProgressTransfer(transfer);
                        return transferId;
                    }
                }
            
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Same as Resume but passes overwrite flag true and no path list.
        /// </summary>
        public nint ResumeOverwriteAll(IntPtr transferId)
        {
            lock (mutex)
            {
                if (state == ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;

                if (idTransferMap.TryGetValue(transferId, out var transfer))
                {
                    if (transfer is TransferResumable resumable)
                    {
                        transfer = scp.Resume(resumable, true, null);
                        AddProgressTransfer(transfer);
                        return transferId;
                    }
                }

                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Same as Resume but passes overwrite flag false and no path list.
        /// </summary>
        public nint ResumeSkipAll(IntPtr transferId)
        {
            lock (mutex)
            {
                if (state == ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;

                if (idTransferMap.TryGetValue(transferId, out var transfer))
                {
                    if (transfer is TransferResumable resumable)
                    {
                        transfer = scp.Resume(resumable, false, null);
                        AddProgressTransfer(transfer);
                        return transferId;
                    }
                }

                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Allowed while Disconnecting, unlike PauseTransfer; ids that are not TransferResumable
        /// are ignored.
        /// </summary>
        public void UnpauseTransfer(IntPtr transferId)
        {
            lock (mutex)
            {
                if (state == ConnectionState.Disconnected || scp == null)
                    return;

                if (idTransferMap.TryGetValue(transferId, out var generic))
                {
                    if (generic is TransferResumable transfer)
                    {
                        scp.UnpauseTransfer(transfer);
                    }
                }
            }
        }

        /// <summary>
        /// PutFromMem receives the remote path first and the data second, the reverse of this
        /// method's parameter order.
        /// </summary>
        public IntPtr Upload(byte[] data, string remotePath)
        {
            ArgumentNullException.ThrowIfNull(data);

            lock (mutex)
            {
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;
                
                var transfer = scp.PutFromMem(remotePath, data); 
                AddProgressTransfer(transfer);
                return transfer.id;
            }
        }

        public nint Upload(string path, string remoteDestinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            return Upload([path], remoteDestinationDirectoryPath, transferMode);
        }

        public nint Upload(string[] paths, string remoteDestinationDirectoryPath,
            TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            ArgumentNullException.ThrowIfNull(paths);

            lock (mutex)
            {
                if (state is ConnectionState.Disconnecting or ConnectionState.Disconnected || scp == null)
                    return IntPtr.Zero;
                
                var transfer = scp.Put(paths, remoteDestinationDirectoryPath, transferMode);
                AddProgressTransfer(transfer);
                return transfer.id;
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Acts only when disposing and scp is set: it aborts all work, clears scp and sets
        /// Disconnected directly, without the lock and without raising Disconnected. A second call
        /// finds scp null and does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (scp != null && disposing)
            {
                scp.Abort(null);
                scp = null;
                state = ConnectionState.Disconnected;
            }
        }

        /// <summary>
        /// PeekTransferProgress returns the live instance, so values a caller holds keep changing
        /// as later callbacks update it.
        /// </summary>
        public class TransferProgress : ITransferProgress
        {
            public bool Completed { get; set; }

            public long Progress { get; set; }

            public long Size { get; set; }
        }

        /// <summary>
        /// Each typed case also requires args to be the matching subclass; a mismatch, like an
        /// unlisted method id, is ignored. For FILE_EXISTS, SSH_SERVER_AUTHENTICATION and
        /// SSL_CERTIFICATE_VERIFY, the handler's answer is written back into args.Response.
        /// </summary>
        private void OnCallback(Callback args)
        {
            switch (args.MethodId)
            {
                case Callback.Method.DISCONNECTED:
                    OnDisconnected();
                    break;
                case Callback.Method.LOG when args is CallbackLog log:
                    {
                        Log?.Invoke(this, log.Type, log.Text);
                        break;
                    }
                case Callback.Method.FILE_EXISTS when args is CallbackFileExists fileExists:
                    {
                        // With no subscriber the answer defaults to OVERWRITE, while both
                        // certificate and server-key checks default to DENY.
                        fileExists.Response = FileExist?.Invoke(this, fileExists.Path) ?? FileExistsResponse.OVERWRITE;
                        break;
                    }
                case Callback.Method.SSH_SERVER_AUTHENTICATION when args is CallbackSshServerAuthentication ssh:
                    {
                        ssh.Response = SshServerAuthentication?.Invoke(this, ssh.Code, ssh.FingerPrint) ??
                                       SshServerAuthenticationResponse.DENY;
                        break;
                    }
                case Callback.Method.INTERACTIVE when args is CallbackInteractive interactive:
                    {
                        Interactive?.Invoke(this, interactive.Interactive);
                        break;
                    }
                case Callback.Method.SSL_CERTIFICATE_VERIFY when args is CallbackSslCertificateVerify sslCertificate:
                    {
                        sslCertificate.Response = SslCertificateVerify?.Invoke(
                            this, sslCertificate.Reason, sslCertificate.Certificate) ?? SslCertificateVerifyResponse.DENY;
                        break;
                    }
                case Callback.Method.CONNECTED:
                    OnConnected();
                    break;
                case Callback.Method.TRANSFER_COMPLETED when args is CallbackCompleted completed:
                    {
                        OnTransferCompleted(completed.Transfer);
                        break;
                    }
                case Callback.Method.PROGRESS when args is CallbackProgress progress:
                    {
                        OnProgress(progress.Transfer, progress.Progress, progress.Size);
                        break;
                    }
            }
        }

        /// <summary>
        /// Callers hold mutex. A null transfer is ignored; an id that is already present gets its
        /// progress reset to a new zeroed record and its map entry replaced.
        /// </summary>
        private void AddProgressTransfer(Transfer transfer)
        {
            if (transfer == null)
                return;
        
            nint id = transfer.id;
            inProgressTransfers[id] = new TransferProgress();
            idTransferMap[id] = transfer;
        }

        /// <summary>
        /// Sets state without taking mutex and raises Connected on the thread that delivered the
        /// callback.
        /// </summary>
        private void OnConnected()
        {
            state = ConnectionState.Connected;
            Connected?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// State and scp are cleared under the lock, but the event is raised after it is released,
        /// so handlers do not run while holding mutex.
        /// </summary>
        private void OnDisconnected()
        {
            lock (mutex)
            {
                state = ConnectionState.Disconnected;
                scp = null;
            }
            
            Disconnected?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// An id with no progress record is not updated, but the Progress event is still raised for
        /// it. Both counters are cast from ulong to long for storage.
        /// </summary>
        private void OnProgress(Transfer transfer, ulong progress, ulong size)
        {
            lock (mutex)
            {
                if (inProgressTransfers.TryGetValue(transfer.id, out var progressing))
                {
                    progressing.Progress = (long)progress;
                    progressing.Size = (long)size;
                }
            }
            
            Progress?.Invoke(this, transfer.id, (ulong)progress, (ulong)size);
        }

        /// <summary>
        /// The result is queued even when its id has no progress record. For resumable transfers
        /// the record also takes the final size and progress from the transfer. The Completed event
        /// carries no id, so handlers fetch results through CompletedTransfers or
        /// GetCompletedTransfer.
        /// </summary>
        private void OnTransferCompleted(Transfer transfer)
        {
            lock (mutex)
            {
                var scpTransfer = new ScpResult(transfer);
                completedTransfers.Add(scpTransfer);
                if (inProgressTransfers.TryGetValue(transfer.id, out var progress))
                {
                    progress.Completed = true;
                    if (transfer is TransferResumable resumable)
                    {
                        progress.Size = (long)resumable.size;
                        progress.Progress = (long)resumable.progress;
                    }
                }
            }
            
            Completed?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Settings are read at Connect time, so property changes apply only to the next
        /// connection. Clearing first means values from an earlier connection, such as extra jump
        /// hosts, are not carried over.
        /// </summary>
        private void Setup(Core.Upper upper)
        {
            upper.Clear();

            // A null SelectedAlgorithms is replaced with a default SshAlgorithms instance.
            upper.SetSshAlgorithms(SelectedAlgorithms ?? new SshAlgorithms());
            upper.SetString(Sting.GSSAPI_SERVER_NAME, GssapiServerName);
            upper.SetString(Sting.HOST, destination?.HostName);
            upper.SetString(Sting.HOST_ADDRESS, destination?.HostAddress);

            // Each hop's values are keyed by its array position through Helper.IndexedId; for
            // example, two jumps fill index 0 and index 1 of every JUMP_ key.
            if (Jumps != null)
            {
                for (int i = 0; i < Jumps.Length; i++)
                {
                    upper.SetString(Helper.IndexedId(Sting.JUMP_HOST, i), Jumps[i].Host);
                    upper.SetString(Helper.IndexedId(Sting.JUMP_PASSWORD, i), Jumps[i].Password);
                    upper.SetString(Helper.IndexedId(Sting.JUMP_SSH_CERTIFICATE_DATA, i),
                        Jumps[i].CertificateData);
                    upper.SetString(Helper.IndexedId(Sting.JUMP_SSH_KEY_FILE_PASSWORD, i),
                        Jumps[i].KeyFilePassword);
                    upper.SetString(Helper.IndexedId(Sting.JUMP_SSH_KEY_FILE_PATH, i), Jumps[i].KeyFilePath);
                    upper.SetString(Helper.IndexedId(Sting.JUMP_SSH_KEY_DATA, i), Jumps[i].KeyData);
                    upper.SetString(Helper.IndexedId(Sting.JUMP_USER, i), Jumps[i].User);
                    upper.SetValue(Helper.IndexedId(Core.Property.JUMP_PORT, i), Jumps[i].Port);
                }
            }

            // UseEmptyPassword overrides Password, sending SecretString.Empty even when a password
            // is set.
            upper.SetString(Sting.PASSWORD, UseEmptyPassword ? SecretString.Empty : Password);
            upper.SetString(Sting.PIN, Pin);
            upper.SetString(Sting.PRE_CONNECTION_BLOB, PreConnectionBlob);
            upper.SetString(Sting.PROXY_HOST, ProxyHost);
            upper.SetString(Sting.PROXY_PASSWORD, ProxyPassword);
            upper.SetString(Sting.PROXY_USER, ProxyUser);
            upper.SetString(Sting.SHELL, Shell);
            upper.SetString(Sting.SMARTCARD_METHOD, DaldevelProtocols.StringFromSmartCardMethod(SmartcardMethod));
            upper.SetString(Sting.SSH_CERTIFICATE_DATA, SshCertificateData);
            upper.SetString(Sting.SSH_KEY_FILE_PASSWORD, SshKeyPassword);
            upper.SetString(Sting.SSH_KEY_FILE_PATH, SshKeyPath);
            upper.SetString(Sting.SSH_KEY_DATA, SshKeyData);
            upper.SetString(Sting.PROXY_SSH_COMMAND, ProxyConnectCommand);
            upper.SetString(Sting.USER, destination?.User);

            upper.SetValue(Property.COMPRESSION, Compression);
            upper.SetValue(Property.GSSAPI_DELEGATION, GssapiDelegation);
            upper.SetValue(Property.INTERNET_PROTOCOL, (int)InternetProtocol);
            // destination is always assigned in Connect before Setup runs, so the 0 fallback only
            // applies if Setup is reached some other way.
            upper.SetValue(Property.PORT, destination?.Port ?? 0);            
            upper.SetValue(Property.PROXY_PORT, ProxyPort);
            upper.SetValue(Property.PROXY_RESOLVE_HINT, (int)ProxyResolveHint);
            upper.SetValue(Property.PROXY_TYPE, (int)ProxyType);
            upper.SetValue(Property.TIMEOUT, Timeout);
            upper.SetValue(Property.USE_AGENT, UseAgent);
            upper.SetValue(Property.GSSAPI_AUTHENTICATION, GssapiAuthentication);
            upper.SetValue(Property.TRY_SMARTCARD_CERTIFICATE_AUTHENTICATION, TrySmartCardCertificateAuthentication);

            // Copied into upper after the other settings, on every Setup.
            upper.VerboseLevel = VerboseLevel;
        }
    }
}
