/*
 * Wraps a Core.Ftp session in an id-based API that is safe to call from several threads. Each
 * request method checks the connection state under one lock, passes the work to the core session
 * and registers the returned Core.Transfer under its id in two maps. The core reports back through
 * the single OnCallback delegate given to Core.Upper. That delegate updates the connection state,
 * the progress records and the queue of finished results, and the public events are raised outside
 * the lock. Callers poll GetCompletedTransfer or GetCompletedTransfers for results, and resumable
 * transfers stay registered so the Resume methods can find them by id. Connect must run first: it
 * copies the configuration properties into Core.Upper through Setup and moves the state from
 * Disconnected to Connecting, and a CONNECTED callback later moves it to Connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Daldevel.Protocols
{
    /// <summary>
    /// The state moves from Disconnected to Connecting through Connect, then to Connected on the
    /// CONNECTED callback, then to Disconnecting through Disconnect or AbortAll, and back to
    /// Disconnected on the DISCONNECTED callback or Dispose(true).
    /// </summary>
    public class FtpClient : IDaldevelProtocolsClient, IBaseDaldevelProtocolsClient, IDaldevelProtocolsTransferStatus, IDisposable
    {
        /// <summary>
        /// Setup turns this into two core flags: None sends SSL off, Explicit sends SSL on and not
        /// implicit, and Implicit sends SSL on and implicit.
        /// </summary>
        public enum SecurityType : int { None, Explicit, Implicit }

        /// <summary>
        /// A mutable progress record kept per transfer id. PeekTransferProgress hands out the live
        /// object, so a caller holding it sees later updates from OnProgress and
        /// OnTransferCompleted without asking again.
        /// </summary>
        public class TransferProgress : ITransferProgress
        {
            public bool Completed { get; set; }
            public long Progress { get; set; }
            public long Size { get; set; }
        }

        /// <summary>
        /// Defaults are passive mode, port 21 and a 50000-byte buffer. Security is not set here, so
        /// it starts at None and Setup sends SSL off until a caller changes it. The Core.Upper made
        /// here is reused by every Connect for the life of the client.
        /// </summary>
        public FtpClient()
        {
            IsPassive = true;
            Port = 21;
            TransferBufferSize = 50000;
            IsSslEnabled = false;
            IsTlsEnabled = true;
            IsDataChannelSecure = true;
            IsControlChannelClear = false;
            state = ConnectionState.Disconnected;
            upper = new Core.Upper(OnCallback);
        }

        /// <summary>
        /// Dispose(false) does nothing in this class, because the abort in Dispose(bool) runs only
        /// when disposing is true.
        /// </summary>
        ~FtpClient()
        {
            Dispose(false);
        }

        // Event

        public event EventHandler? Completed;
        /// <summary>
        /// Raised only when a CONNECTED callback arrives while the state is still Connecting.
        /// </summary>
        public event EventHandler? Connected;
        /// <summary>
        /// Raised for each DISCONNECTED callback; Dispose(true) sets Disconnected without raising
        /// it.
        /// </summary>
        public event EventHandler? Disconnected;
        /// <summary>
        /// Raised through OnCallback for a FILE_EXISTS callback; with no handler attached, the
        /// answer is FileExistsResponse.OVERWRITE.
        /// </summary>
        public event FileExistsEventHandler? FileExist;
        /// <summary>
        /// The handler gets the Interactive prompt object and answers by calling its SetResponse,
        /// SetIgnored or cancel methods on that object.
        /// </summary>
        public event InteractiveHandler? Interactive;
        public event LogEventHandler? Log;
        /// <summary>
        /// Receives the raw unsigned progress and size, while the stored TransferProgress holds
        /// them cast to long.
        /// </summary>
        public event MultiProgressEventHandler? Progress;
        /// <summary>
        /// With no handler attached, the server is answered with REJECT_HOST.
        /// </summary>
        public event SshServerAuthenticationHandler? SshServerAuthentication;
        /// <summary>
        /// With no handler attached, the certificate is answered with REJECT.
        /// </summary>
        public event SslCertificateVerifyHandler? SslCertificateVerify;

        // Property - RW

        public string Account { get; set; }

        public string DebugLogPath { get; set; }

        /// <summary>
        /// Like the other settings read by Setup, this is copied into Core.Upper only during
        /// Connect, so a change takes effect at the next Connect.
        /// </summary>
        public string Host { get; set; }

        public bool IsCommandReplyLogEnabled { get; set; }

        public bool IsControlChannelClear { get; set; }

        public bool IsDataChannelSecure { get; set; }

        /// <summary>
        /// Passed to the Core.Ftp constructor in Connect, so it applies from the next connection
        /// on.
        /// </summary>
        public bool IsPassive { get; set; }

        /// <summary>
        /// Read at each List call, not at Connect.
        /// </summary>
        public bool IsShowingHiddenFiles { get; set; }

        public bool IsSslEnabled { get; set; }

        public bool IsTlsEnabled { get; set; }

        /// <summary>
        /// Read at each path-based Download or Upload call; the in-memory overloads do not pass it.
        /// </summary>
        public bool IsTransferAscii { get; set; }

        public SecretString? Password { get; set; }

        public int Port { get; set; }

        public string? ProxyHost { get; set; }

        public SecretString? ProxyPassword { get; set; }

        public int ProxyPort { get; set; }

        public ProxyResolveHint ProxyResolveHint { get; set; }

        public ProxyType ProxyType { get; set; }

        public string? ProxyUser { get; set; }

        public SecurityType Security { get; set; }

        /// <summary>
        /// When this is null, Setup sends a new default SshAlgorithms instead.
        /// </summary>
        public SshAlgorithms SelectedAlgorithms { get; set; }

        public string SshKeyData { get; set; }

        public string SshCertificateData { get; set; }

        public SecretString SshKeyPassword { get; set; }

        public string SshKeyPath { get; set; }

        /// <summary>
        /// Passed to the core as int with an unchecked cast, so values above int.MaxValue arrive
        /// negative; for example, 3000000000 becomes -1294967296.
        /// </summary>
        public uint TransferBufferSize { get; set; }

        public bool UseAgent { get; set; }

        public string User { get; set; }

        /// <summary>
        /// Copied to upper.VerboseLevel in Setup.
        /// </summary>
        public short VerboseLevel { get; set; }

        // Property - RO

        public int CompletedTransferCount
        {
            // Counts the results waiting to be collected; collecting through CompletedTransfers or
            // GetCompletedTransfer lowers it.
            get
            {
                using var scope = mutex.EnterScope();
                return completedTransfers.Count;
            }
        }

        /// <summary>
        /// Reading this drains the queue: it returns all waiting results in completion order and
        /// empties the list, so a second read gives an empty array until more transfers finish.
        /// Non-resumable results are also dropped from both maps, while resumable ones stay so
        /// their ids still work with the Resume and pause methods. Example: with three results
        /// where only the second is resumable, the array has three entries, two ids are forgotten
        /// and one stays registered.
        /// </summary>
        public FtpResult[] CompletedTransfers
        {
            get
            {
                using var scope = mutex.EnterScope();
                int count = completedTransfers.Count;
                FtpResult[] transfers = new FtpResult[count];

                for (int index = 0; index < count; index++)
                {
                    FtpResult ftpResult = completedTransfers[index];
                    transfers[index] = ftpResult;

                    if (!ftpResult.IsResumable)
                    {
                        inProgressTransfers.Remove(ftpResult.Id);
                        idTransferMap.Remove(ftpResult.Id);
                    }
                }

                // The range is removed after the loop so the indices read inside it stay valid.
                completedTransfers.RemoveRange(0, count);
                return transfers;
            }
        }

        /// <summary>
        /// Counts every progress record, including completed ones not yet collected, because
        /// entries leave inProgressTransfers only when drained through CompletedTransfers.
        /// </summary>
        public int CurrentTransfers
        {
            get
            {
                using var scope = mutex.EnterScope();
                return inProgressTransfers.Count;
            }
        }

        /// <summary>
        /// The last exception recorded by Core.Upper, read without taking the lock.
        /// </summary>
        public Exception? DisconnectionCause => upper.LastException;

        /// <summary>
        /// Null when no session exists.
        /// </summary>
        public string HomeDir => ftp?.GetHomeDir();

        public bool IsPauseTransferSupported { get; private set; }

        public int TransferChannelCount => 1;

        /// <summary>
        /// Read without taking the lock.
        /// </summary>
        public ConnectionState State => state;

        // Method

        public void Abort(IntPtr transferId)
        {
            // Aborts one registered transfer and leaves the state unchanged, unlike AbortAll; an
            // unknown id or a missing session is ignored without error.
            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnected)
            {
                return;
            }

            if (idTransferMap.TryGetValue(transferId, out Core.Transfer? transfer))
            {
                ftp?.Abort(transfer);
            }
        }

        public void AbortAll()
        {
            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnected)
            {
                return;
            }

            // The state moves to Disconnecting before the abort of all transfers (null selects
            // all), so new requests are refused from here on. It returns to Disconnected only when
            // the core reports DISCONNECTED.
            state = ConnectionState.Disconnecting;
            ftp?.Abort(null);
        }

        public CompletionCode Connect()
        {
            using var scope = mutex.EnterScope();

            // Only a fully Disconnected client may connect. Connecting, Connected and
            // Disconnecting all give FAIL_ALREADY_CONNECTED, so a reconnect must wait for the
            // DISCONNECTED callback.
            if (state != ConnectionState.Disconnected)
            {
                return CompletionCode.FAIL_ALREADY_CONNECTED;
            }

            // A new Core.Ftp is made for each connection, but all of them share the one
            // Core.Upper, whose callbacks land in OnCallback.
            ftp = new Core.Ftp(upper, IsPassive);
            ftp.SetTransferBufferSize(unchecked((int)TransferBufferSize));
            // Setup clears upper and refills it from the current properties before ftp.Connect is
            // called.
            Setup(upper);
            // The state becomes Connecting before ftp.Connect, so OnConnected, which acts only in
            // Connecting, accepts the CONNECTED callback.
            state = ConnectionState.Connecting;
            ftp.Connect();

            // SUCCESS is returned as soon as ftp.Connect returns; Connected is raised later, from
            // the CONNECTED callback.
            return CompletionCode.SUCCESS;
        }

        public IntPtr Delete(string remotePath)
        {
            // Wraps the single path in a one-element array, as every single-path overload here
            // does.
            return Delete([remotePath]);
        }

        public IntPtr Delete(string[] remotePaths)
        {
            ArgumentNullException.ThrowIfNull(remotePaths);

            using var scope = mutex.EnterScope();

            // Requests are accepted while Connecting or Connected; otherwise IntPtr.Zero is
            // returned, meaning no transfer was started. The other request methods use the same
            // check.
            if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || ftp == null)
            {
                return IntPtr.Zero;
            }

            Core.Transfer transfer = ftp.Delete(remotePaths);
            // Registration happens while the lock is held. A progress or completion callback from
            // another thread also takes the lock, so it cannot look up this id before it is in
            // both maps.
            AddProgressTransfer(transfer);
            // This id is the key for Abort, PauseTransfer, PeekTransferProgress,
            // GetCompletedTransfer and the Resume methods.
            return transfer.id;
        }

        public void Disconnect()
        {
            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnected || state == ConnectionState.Disconnecting || ftp == null)
            {
                return;
            }

            // Unlike AbortAll, this calls ftp.Disconnect rather than aborting transfers. The state
            // stays Disconnecting until the DISCONNECTED callback sets Disconnected and drops ftp.
            state = ConnectionState.Disconnecting;
            ftp.Disconnect();
        }

        public IntPtr Download(string remotePath, byte[] data)
        {
            ArgumentNullException.ThrowIfNull(data);

            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || ftp == null)
            {
                return IntPtr.Zero;
            }

            // The caller's array is handed to the core as the destination of the download.
            Core.Transfer transfer = ftp.GetToMem(data, remotePath);
            AddProgressTransfer(transfer);
            return transfer.id;
        }

        public IntPtr Download(string remotePath, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            return Download([remotePath], destinationDirectoryPath, transferMode);
        }

        public IntPtr Download(string[] remotePaths, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            ArgumentNullException.ThrowIfNull(remotePaths);

            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || ftp == null)
            {
                return IntPtr.Zero;
            }

            // IsTransferAscii is read now, so each call uses the value it has at that moment.
            Core.Transfer transfer = ftp.Get(destinationDirectoryPath, remotePaths, transferMode, IsTransferAscii);
            AddProgressTransfer(transfer);
            return transfer.id;
        }

        public IDaldevelProtocolsResult? GetCompletedTransfer(IntPtr transferId)
        {
            using var scope = mutex.EnterScope();
            // Finds the first queued result with this id, removes only that one and keeps the rest
            // in order. It returns null if none is queued, including when the id was already
            // collected.
            int count = completedTransfers.Count;

            for (int index = 0; index < count; index++)
            {
                FtpResult transfer = completedTransfers[index];

                if (transfer.Id == transferId)
                {
                    completedTransfers.RemoveAt(index);

                    // The map entry is kept for resumable results so Resume can still find them.
                    // The progress record in inProgressTransfers is left in place in both cases.
                    if (idTransferMap.TryGetValue(transferId, out Core.Transfer? tmap) && !transfer.IsResumable)
                    {
                        idTransferMap.Remove(transferId);
                    }

                    return transfer;
                }
            }

            return null;
        }

        public IDaldevelProtocolsResult[] GetCompletedTransfers()
        {
            // Goes through CompletedTransfers, so this call also drains the queue and unregisters
            // non-resumable ids.
            FtpResult[] completedTransfers = CompletedTransfers;

            return completedTransfers != null
                ? [.. completedTransfers.OfType<IDaldevelProtocolsResult>()]
                : [];
        }

        public IntPtr IsConnected(string path)
        {
            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || ftp == null)
            {
                return IntPtr.Zero;
            }

            // The connection check runs as a transfer with its own id; its FtpResult carries
            // neither a listing nor details.
            Core.Transfer transfer = ftp.IsConnected(path);
            AddProgressTransfer(transfer);
            return transfer.id;
        }

        public IntPtr List(string path)
        {
            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || ftp == null)
            {
                return IntPtr.Zero;
            }

            // Listing runs as a transfer, and the entries come back in the result's List once it
            // completes.
            Core.Transfer transfer = ftp.QueryList(path, IsShowingHiddenFiles);
            AddProgressTransfer(transfer);
            return transfer.id;
        }

        public IntPtr Move(string remotePath, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            return Move([remotePath], remoteDestinationDirectoryPath, transferMode);
        }

        public IntPtr Move(string[] remotePaths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            ArgumentNullException.ThrowIfNull(remotePaths);

            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || ftp == null)
            {
                return IntPtr.Zero;
            }

            Core.Transfer transfer = ftp.Move(remoteDestinationDirectoryPath, remotePaths, transferMode);
            AddProgressTransfer(transfer);
            return transfer.id;
        }

        public IntPtr NewDir(string path)
        {
            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || ftp == null)
            {
                return IntPtr.Zero;
            }

            Core.Transfer transfer = ftp.NewDir(path);
            AddProgressTransfer(transfer);
            return transfer.id;
        }

        public void PauseTransfer(IntPtr transferId)
        {
            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected)
            {
                return;
            }

            // Only TransferResumable transfers can pause. The flag is set on the core object, and
            // other ids are ignored without error.
            if (idTransferMap.TryGetValue(transferId, out Core.Transfer? tmap) && tmap is Core.TransferResumable transfer)
            {
                transfer.isPaused = true;
            }
        }

        public ITransferProgress? PeekTransferProgress(IntPtr transferId)
        {
            using var scope = mutex.EnterScope();

            // Returns the live record, not a copy. It is null for ids never registered or already
            // drained by CompletedTransfers.
            if (inProgressTransfers.TryGetValue(transferId, out TransferProgress? transfer))
            {
                return transfer;
            }

            return null;
        }

        public IntPtr Rename(string path, string newName, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || ftp == null)
            {
                return IntPtr.Zero;
            }

            Core.Transfer transfer = ftp.Rename(path, newName, transferMode);
            AddProgressTransfer(transfer);
            return transfer.id;
        }

        public IntPtr Resume(IntPtr transferId, string[] overwritePaths)
        {
            ArgumentNullException.ThrowIfNull(overwritePaths);

            using var scope = mutex.EnterScope();

            // Unlike the new-request methods, resuming is also allowed while Disconnecting; only
            // Disconnected or a missing session refuses it.
            if (state == ConnectionState.Disconnected || ftp == null)
            {
                return IntPtr.Zero;
            }

            // After completion, only results with IsResumable set are still in idTransferMap once
            // collected, so those are the ones that qualify here.
            if (idTransferMap.TryGetValue(transferId, out Core.Transfer? tmap) && tmap is Core.TransferResumable transfer)
            {
                // The flag and list choose the conflict answer: this overload passes false with
                // the caller's paths, ResumeOverwriteAll passes true with null, and ResumeSkipAll
                // passes false with null.
                tmap = ftp.Resume(transfer, false, overwritePaths);
                // AddProgressTransfer replaces the progress record with a fresh one, so Completed
                // goes back to false and Progress and Size to zero.
                AddProgressTransfer(tmap);
                return transferId;
            }

            return IntPtr.Zero;
        }

        public IntPtr ResumeOverwriteAll(IntPtr transferId)
        {
            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnected || ftp == null)
            {
                return IntPtr.Zero;
            }

            if (idTransferMap.TryGetValue(transferId, out Core.Transfer? tmap) && tmap is Core.TransferResumable transfer)
            {
                tmap = ftp.Resume(transfer, true, null);
                AddProgressTransfer(tmap);
                return transferId;
            }

            return IntPtr.Zero;
        }

        public IntPtr ResumeSkipAll(IntPtr transferId)
        {
            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnected || ftp == null)
            {
                return IntPtr.Zero;
            }

            if (idTransferMap.TryGetValue(transferId, out Core.Transfer? tmap) && tmap is Core.TransferResumable transfer)
            {
                tmap = ftp.Resume(transfer, false, null);
                AddProgressTransfer(tmap);
                return transferId;
            }

            return IntPtr.Zero;
        }

        public void UnpauseTransfer(IntPtr transferId)
        {
            using var scope = mutex.EnterScope();

            // Allowed while Disconnecting, unlike PauseTransfer.
            if (state == ConnectionState.Disconnected)
            {
                return;
            }

            if (idTransferMap.TryGetValue(transferId, out Core.Transfer? tmap) && tmap is Core.TransferResumable transfer)
            {
                transfer.isPaused = false;
            }
        }

        public IntPtr Upload(byte[] data, string remotePath)
        {
            ArgumentNullException.ThrowIfNull(data);

            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || ftp == null)
            {
                return IntPtr.Zero;
            }

            // The caller's array is handed to the core as the source of the upload.
            Core.Transfer transfer = ftp.PutFromMem(data, remotePath);
            AddProgressTransfer(transfer);
            return transfer.id;
        }

        public IntPtr Upload(string path, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            return Upload([path], remoteDestinationDirectoryPath, transferMode);
        }

        public IntPtr Upload(string[] paths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            ArgumentNullException.ThrowIfNull(paths);

            using var scope = mutex.EnterScope();

            if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || ftp == null)
            {
                return IntPtr.Zero;
            }

            Core.Transfer transfer = ftp.Put(remoteDestinationDirectoryPath, paths, transferMode, IsTransferAscii);
            AddProgressTransfer(transfer);
            return transfer.id;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Aborts all transfers and drops the session without raising Disconnected. A second
            // call finds ftp null and does nothing.
            if (ftp != null && disposing)
            {
                ftp.Abort(null);
                ftp = null;
                state = ConnectionState.Disconnected;
            }
        }

        private void OnCallback(Core.Callback args)
        {
            // Dispatches each core callback by MethodId. A callback whose object is not the
            // expected subtype, or whose id has no case, is dropped. For the three question
            // callbacks, the handler's answer is written into the callback object's Response, and
            // a default is used when no handler is attached.
            switch (args.MethodId)
            {
                case Core.Callback.Method.DISCONNECTED:
                    OnDisconnected();
                    break;
                case Core.Callback.Method.LOG:
                    {
                        if (args is Core.CallbackLog logArgs)
                        {
                            // CRLF is appended to each log line.
                            Log?.Invoke(this, logArgs.Type, $"{logArgs.Text}\r\n");
                        }
                    }
                    break;
                case Core.Callback.Method.FILE_EXISTS:
                    {
                        if (args is Core.CallbackFileExists fileExistsArgs)
                        {
                            // The null-coalescing operator gives OVERWRITE when no handler is
                            // attached.
                            fileExistsArgs.Response = FileExist?.Invoke(this, fileExistsArgs.Path) ?? FileExistsResponse.OVERWRITE;
                        }
                    }
                    break;
                case Core.Callback.Method.SSH_SERVER_AUTHENTICATION:
                    {
                        if (args is Core.CallbackSshServerAuthentication sshServerArgs)
                        {
                            sshServerArgs.Response = SshServerAuthentication?.Invoke(this, sshServerArgs.Code, sshServerArgs.FingerPrint) ?? SshServerAuthenticationResponse.REJECT_HOST;
                        }
                    }
                    break;
                case Core.Callback.Method.INTERACTIVE:
                    {
                        if (args is Core.CallbackInteractive interactiveArgs)
                        {
                            this.Interactive?.Invoke(this, interactiveArgs.Interactive);
                        }
                    }
                    break;
                case Core.Callback.Method.SSL_CERTIFICATE_VERIFY:
                    {
                        if (args is Core.CallbackSslCertificateVerify sslCertArgs)
                        {
                            sslCertArgs.Response = SslCertificateVerify?.Invoke(this, sslCertArgs.Reason, sslCertArgs.Certificate) ?? SslCertificateVerifyResponse.REJECT;
                        }
                    }
                    break;
                case Core.Callback.Method.CONNECTED:
                    OnConnected();
                    break;
                case Core.Callback.Method.TRANSFER_COMPLETED:
                    {
                        if (args is Core.CallbackCompleted completeArgs)
                        {
                            OnTransferCompleted(completeArgs.Transfer);
                        }
                    }
                    break;
                case Core.Callback.Method.PROGRESS:
                    {
                        if (args is Core.CallbackProgress progressArgs)
                        {
                            OnProgress(progressArgs.Transfer, progressArgs.Progress, progressArgs.Size);
                        }
                    }
                    break;
            }
        }

        private void AddProgressTransfer(Core.Transfer transfer)
        {
            // Null transfers are skipped, so a core call that returns null leaves both maps
            // unchanged.
            if (transfer == null)
            {
                return;
            }

            nint transferId = transfer.id;
            // Indexer assignment overwrites any existing entry for the id, which resets progress
            // for a resumed transfer.
            inProgressTransfers[transferId] = new();
            idTransferMap[transferId] = transfer;
        }

        /// <summary>
        /// Changes state under the lock, like OnDisconnected, and only while still Connecting.
        /// </summary>
        private void OnConnected()
        {
            using (var scope = mutex.EnterScope())
            {
                if (state != ConnectionState.Connecting)
                {
                    return;
                }

                state = ConnectionState.Connected;
            }

            // Raised after the lock is released, so a handler that calls Disconnect or another
            // locking method is not inside this lock scope.
            Connected?.Invoke(this, EventArgs.Empty);
        }

        private void OnDisconnected()
        {
            using (var scope = mutex.EnterScope())
            {
                // Sets Disconnected whatever the previous state was, which lets Connect run again.
                // Registered transfers and queued results are kept.
                state = ConnectionState.Disconnected;
                ftp = null;
            }

            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        private void OnProgress(Core.Transfer transfer, ulong progress, ulong size)
        {
            using (var scope = mutex.EnterScope())
            {
                // Progress for an unregistered id still raises the event but updates no record.
                if (inProgressTransfers.TryGetValue(transfer.id, out TransferProgress? transferProgress))
                {
                    // With unchecked casts, a value above long.MaxValue shows as negative in the
                    // record, while the event still gets the ulong.
                    transferProgress.Progress = unchecked((long)progress);
                    transferProgress.Size = unchecked((long)size);
                }
            }

            Progress?.Invoke(this, transfer.id, progress, size);
        }

        private void OnTransferCompleted(Core.Transfer transfer)
        {
            using (var scope = mutex.EnterScope())
            {
                // The result is queued even if its id was never registered.
                FtpResult ftpResult = new(transfer);
                completedTransfers.Add(ftpResult);

                if (inProgressTransfers.TryGetValue(transfer.id, out TransferProgress? transferProgress))
                {
                    transferProgress.Completed = true;

                    // For resumable transfers, the final size and progress come from the transfer
                    // itself rather than from the last progress callback.
                    if (transfer is Core.TransferResumable resumableTransfer)
                    {
                        transferProgress.Size = unchecked((long)resumableTransfer.size);
                        transferProgress.Progress = unchecked((long)resumableTransfer.progress);
                    }
                }
            }

            // Carries no transfer id, so handlers find the finished work through
            // GetCompletedTransfers or CompletedTransferCount.
            Completed?.Invoke(this, EventArgs.Empty);
        }

        private void Setup(Core.Upper upper)
        {
            // Clears upper first, then writes every setting again from the current properties.
            upper.Clear();
            upper.SetSshAlgorithms(SelectedAlgorithms ?? new SshAlgorithms());
            upper.SetString(Core.Upper.StringType.HOST, Host);
            upper.SetString(Core.Upper.StringType.PASSWORD, Password);
            upper.SetString(Core.Upper.StringType.PROXY_HOST, ProxyHost);
            upper.SetString(Core.Upper.StringType.PROXY_PASSWORD, ProxyPassword);
            upper.SetString(Core.Upper.StringType.PROXY_USER, ProxyUser);
            upper.SetString(Core.Upper.StringType.SSH_CERTIFICATE_DATA, SshCertificateData);
            upper.SetString(Core.Upper.StringType.SSH_KEY_PASS, SshKeyPassword);
            upper.SetString(Core.Upper.StringType.SSH_KEY_PATH, SshKeyPath);
            upper.SetString(Core.Upper.StringType.SSH_KEY_DATA, SshKeyData);
            upper.SetString(Core.Upper.StringType.USER, User);
            upper.SetValue(Core.Upper.ValuesType.FTP_CONTROL_CHANNEL_CLEAR, !IsControlChannelClear);
            upper.SetValue(Core.Upper.ValuesType.FTP_DATA_CHANNEL_SECURE, IsDataChannelSecure);
            // Example: Explicit gives FTP_IS_IMPLICIT 0 and SSL_IS_ENABLE 1, Implicit gives 1 and
            // 1, and None gives 0 and 0.
            upper.SetValue(Core.Upper.ValuesType.FTP_IS_IMPLICIT, Security == SecurityType.Implicit ? 1L : 0L);
            upper.SetValue(Core.Upper.ValuesType.PORT, Port);
            upper.SetValue(Core.Upper.ValuesType.PROXY_PORT, ProxyPort);
            // Enums are sent as their numeric values cast to long.
            upper.SetValue(Core.Upper.ValuesType.PROXY_RESOLVE, (long)ProxyResolveHint);
            upper.SetValue(Core.Upper.ValuesType.PROXY_TYPE, (long)ProxyType);
            upper.SetValue(Core.Upper.ValuesType.SSH_USE_AGENT, UseAgent);
            upper.SetValue(Core.Upper.ValuesType.SSL_IS_ENABLE, Security == SecurityType.None ? 0L : 1L);
            upper.VerboseLevel = VerboseLevel;
        }

        // Field

        private readonly List<FtpResult> completedTransfers = [];
        /// <summary>
        /// Progress records by transfer id; entries leave only when drained by CompletedTransfers.
        /// </summary>
        private readonly Dictionary<nint, TransferProgress> inProgressTransfers = [];
        /// <summary>
        /// The core transfer for each id, used to abort, pause and resume; resumable ones remain
        /// here after collection.
        /// </summary>
        private readonly Dictionary<nint, Core.Transfer> idTransferMap = [];
        /// <summary>
        /// Guards state, ftp, both maps and the result queue; events are raised outside it.
        /// </summary>
        private readonly Lock mutex = new();
        /// <summary>
        /// Null before Connect and after the DISCONNECTED callback or Dispose(true).
        /// </summary>
        private Core.Ftp? ftp;
        private ConnectionState state;
        /// <summary>
        /// Created once in the constructor, with OnCallback as its callback.
        /// </summary>
        private readonly Core.Upper upper;
    }
}
