/*
 * Exposes TFTP transfers through the shared client interface by delegating to a Core Tftp instance
 * and an Upper callback source. Connect copies the client's properties into Upper and starts a
 * fresh Tftp. Outcomes then arrive as callbacks in OnCallback, which updates the connection state
 * and per-transfer records under one lock and raises the public events after releasing it. Each
 * started transfer is recorded by id, its finished result is queued in a list, and callers either
 * drain that list or take single results by id. Listing, deleting, moving, renaming, resuming and
 * the SSH/SSL hooks are not offered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using Daldevel.Protocols.Core;

namespace Daldevel.Protocols
{
    public class TftpClient : IDaldevelProtocolsClient, IDisposable
    {
        /// <summary>
        /// Progress record handed out by PeekTransferProgress. The callbacks update this same
        /// instance in place, so a caller holding it sees later values and sees Completed turn
        /// true.
        /// </summary>
        public class TransferProgress : ITransferProgress
        {
            public bool Completed { get; set; } = false;

            public long Progress { get; set; } = 0;

            public long Size { get; set; } = 0;

            internal Stream? stream { get; set; } = null;
        }

        public event EventHandler? Completed;

        public event EventHandler? Connected;

        public event EventHandler? Disconnected;

        public event FileExistsEventHandler? FileExist;

        /// <summary>
        /// The empty accessors drop any subscription, so handlers attached to this event and to the
        /// two below are never called.
        /// </summary>
        public event InteractiveHandler? Interactive
        {
            add { }
            remove { }
        }

        public event LogEventHandler? Log;

        public event MultiProgressEventHandler? Progress;

        public event SshServerAuthenticationHandler? SshServerAuthentication
        {
            add { }
            remove { }
        }

        public event SslCertificateVerifyHandler? SslCertificateVerify
        {
            add { }
            remove { }
        }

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
        /// Reading this drains the queue: the first read returns every result gathered so far and
        /// empties the list, so an immediate second read returns an empty array. The returned array
        /// is never null.
        /// </summary>
        public TftpResult[]? CompletedTransfers
        {
            get
            {
                lock (mutex)
                {
                    int count = completedTransfers.Count;

                    TftpResult[] results = new TftpResult[count];

                    for (int i = 0; i < count; ++i)
                    {
                        TftpResult result = completedTransfers[i];

                        results[i] = result;
                    }

                    completedTransfers.RemoveRange(0, count);

                    return results;
                }
            }
        }

        public int CurrentTransfers
        {
            get
            {
                lock (mutex)
                {
                    return this.inProgressTransfers.Count;
                }
            }
        }
        
        public Exception? DisconnectionCause
        {
            get => upper.LastException;
        }

        public string HomeDir
        {
            get => "/";
        }

        public string Host
        {
            get;
            set;
        }

        public bool IsCommandReplyLogEnabled
        {
            get;
            set;
        }

        public long Timeout
        {
            get;
            set;
        }

        public int Port
        {
            get;
            set;
        }

        public ConnectionState State
        {
            get => state;
        }

        public int TransferChannelCount
        {
            get
            {
                return 1;
            }
        }

        public bool UseAgent
        {
            get;
            set;
        }

        public string User
        {
            get;
            set;
        }

        public short VerboseLevel
        {
            get;
            set;
        }

        public long WindowSize
        {
            get;
            set;
        }

        public TftpClient()
        {
            Port = 69; // The well known port.
            state = ConnectionState.Disconnected;
            // One Upper lives for the client's whole lifetime, and Setup refills it on every
            // Connect.
            upper = new Upper(OnCallback);
        }

        ~TftpClient()
        {
            Dispose(false);
        }

        public void Abort(nint transferId)
        {
            lock (mutex)
            {
                // An unknown id, or one whose result has already been taken, is ignored without
                // error.
                if (state == ConnectionState.Disconnected)
                    return;

                if (idTransferMap.TryGetValue(transferId, out Core.Transfer? transfer))
                    tftp?.Abort(transfer);
            }
        }

        public void AbortAll()
        {
            lock (mutex)
            {
                if (state == ConnectionState.Disconnected)
                    return;

                // Moving to Disconnecting makes the Download and Upload overloads that start
                // transfers return 0. This lasts until OnDisconnected or Dispose sets Disconnected
                // and Connect is called again. Passing null asks tftp to abort, the same call
                // Dispose makes.
                state = ConnectionState.Disconnecting;

                tftp?.Abort(null);
            }
        }

        public CompletionCode Connect()
        {
            lock (mutex)
            {
                if (state != ConnectionState.Disconnected)
                {
                    return CompletionCode.FAIL_ALREADY_CONNECTED;
                }

                // Each connection gets a new Tftp. Setup writes the current Host, Port and other
                // settings into upper before tftp.Connect, so later changes to those properties
                // take effect only on the next Connect.
                tftp = new Tftp(upper);

                Setup(upper);

                tftp.Connect();

                // OnConnected promotes the state only from Connecting, so this value must be set
                // for the CONNECTED callback to count.
                state = ConnectionState.Connecting;
            }

            // SUCCESS only means the attempt was started; the outcome arrives later as the
            // Connected or Disconnected event.
            return CompletionCode.SUCCESS;
        }

        public void Disconnect()
        {
            lock (mutex)
            {
                // Calls made while already disconnecting do nothing, so tftp.Disconnect is
                // requested at most once until the state changes again.
                if (state == ConnectionState.Disconnected || state == ConnectionState.Disconnecting || tftp == null)
                    return;

                state = ConnectionState.Disconnecting;

                tftp.Disconnect();
            }
        }

        public nint Download(string remotePath, Stream stream)
        {
            ArgumentNullException.ThrowIfNull(stream);

            lock (mutex)
            {
                // Transfers are accepted while Connecting as well as Connected; 0 is returned as
                // the id when no transfer was started.
                if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || tftp == null)
                {
                    return 0;
                }

                Core.TransferMemGet transfer = tftp.GetToMem(stream, remotePath);

                // The transfer is recorded before the lock is released. A progress or completion
                // callback on another thread takes the same lock, so it finds the id already
                // registered.
                AddProgressTransfer(transfer);

                return transfer.id;
            }

        }

        public nint Download(string remotePath, byte[] data)
        {
            throw new NotSupportedException();
        }

        public nint Download(string remotePath, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            // The single path is wrapped in a one-element array and goes through the array
            // overload's checks.
            return Download([remotePath], destinationDirectoryPath, transferMode);
        }

        public nint Download(string[] remotePaths, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            ArgumentNullException.ThrowIfNull(remotePaths);

            lock (mutex)
            {
                if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || tftp == null)
                {
                    return 0;
                }

                Core.TransferGet transfer = tftp.Get(remotePaths, destinationDirectoryPath, transferMode);

                AddProgressTransfer(transfer);

                return transfer.id;
            }
        }

        public IDaldevelProtocolsResult? GetCompletedTransfer(nint transferId)
        {
            lock (mutex)
            {
                int count = completedTransfers.Count;

                for (int i = 0; i < count; ++i)
                {
                    TftpResult result = completedTransfers[i];

                    if (result.Id == transferId)
                    {
                        completedTransfers.RemoveAt(i);
                        // Taking a result by id also forgets the transfer, so a later Abort with
                        // this id is ignored. A result already drained through CompletedTransfers
                        // is not found here, and null is returned.
                        if (idTransferMap.TryGetValue(transferId, out Core.Transfer _))
                            idTransferMap.Remove(transferId);
                        return result;
                    }
                }
            }

            return null;
        }

        public IDaldevelProtocolsResult[] GetCompletedTransfers()
        {
            var results = this.CompletedTransfers;

            if (results == null)
            {
                return [];
            }

            // Each TftpResult is only upcast. Like the property, this call empties the completed
            // list.
            return results.OfType<IDaldevelProtocolsResult>().ToArray();
        }

        public ITransferProgress? PeekTransferProgress(nint transferId)
        {
            lock (mutex)
            {
                // The record is kept after completion with Completed set, so it can still be
                // peeked once the transfer is done.
                if (inProgressTransfers.TryGetValue(transferId, out TransferProgress? progress))
                {
                    return progress;
                }
            }

            return null;
        }

        public nint Upload(byte[] data, string remotePath)
        {
            ArgumentNullException.ThrowIfNull(data);

            lock (mutex)
            {
                if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || tftp == null)
                {
                    return 0;
                }

                Core.TransferMemPut transfer = tftp.PutFromMem(remotePath, data);

                AddProgressTransfer(transfer);

                return transfer.id;
            }
        }

        public nint Upload(string path, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            return Upload([path], remoteDestinationDirectoryPath, transferMode);
        }

        public nint Upload(string[] paths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            ArgumentNullException.ThrowIfNull(paths);

            lock (mutex)
            {
                if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || tftp == null)
                {
                    return 0;
                }

                Core.TransferPut transfer = tftp.Put(paths, remoteDestinationDirectoryPath, transferMode);

                AddProgressTransfer(transfer);

                return transfer.id;
            }
        }

        #region Unsupported Operations
        public nint Delete(string remotePath)
        {
            throw new NotSupportedException();
        }

        public nint Delete(string[] remotePaths)
        {
            throw new NotSupportedException();
        }

        public nint List(string path)
        {
            throw new NotSupportedException();
        }

        public nint Move(string remotePath, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            throw new NotSupportedException();
        }

        public nint Move(string[] remotePaths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            throw new NotSupportedException();
        }

        public nint NewDir(string path)
        {
            throw new NotSupportedException();
        }

        public nint Rename(string path, string newName, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
        {
            throw new NotSupportedException();
        }

        public nint Resume(nint transferId, string[] overwritePaths)
        {
            throw new NotSupportedException();
        }

        public nint ResumeOverwriteAll(nint transferId)
        {
            throw new NotSupportedException();
        }

        public nint ResumeSkipAll(nint transferId)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region IDisposable interface
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Only the disposing path acts; the finalizer path leaves tftp alone. The state goes
        /// straight to Disconnected without raising the Disconnected event.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.tftp != null && disposing)
            {
                tftp.Abort(null);
                tftp = null;
                state = ConnectionState.Disconnected;
            }
        }

        /// <summary>
        /// Each case checks the callback's concrete type before using it, so a mismatched object is
        /// skipped. NEW_DATA and unknown kinds are ignored.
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
                        if (args is Core.CallbackLog callbackLog)
                        {
                            Log?.Invoke(this, callbackLog.Type, callbackLog.Text);
                        }
                        break;
                    }

                case Core.Callback.Method.FILE_EXISTS:
                    {
                        if (args is Core.CallbackFileExists callback)
                        {
                            // With no subscriber the answer is OVERWRITE; with several subscribers
                            // the last handler's return value wins. The answer is stored back on
                            // the callback object.
                            callback.Response = FileExist?.Invoke(this, callback.Path) ?? FileExistsResponse.OVERWRITE;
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
                        if (args is Core.CallbackCompleted callback)
                        {
                            OnTransferCompleted(callback.Transfer);
                        }
                        break;
                    }

                case Core.Callback.Method.PROGRESS:
                    {
                        if (args is Core.CallbackProgress callback)
                        {
                            OnProgress(callback.Transfer, callback.Progress, callback.Size);
                        }
                        break;
                    }

                case Core.Callback.Method.NEW_DATA:
                default:
                    {
                        break;
                    }
            }
        }

        private void AddProgressTransfer(Core.Transfer transfer)
        {
            // A null transfer is not recorded. If an id appears again, its earlier entries in both
            // maps are replaced, because the indexer overwrites.
            if (transfer == null)
                return;
            nint transferId = transfer.id;
            this.inProgressTransfers[transferId] = new TransferProgress();
            this.idTransferMap[transferId] = transfer;
        }

        /// <summary>
        /// Changes the state under mutex, only while still Connecting; the event is raised outside it.
        /// </summary>
        private void OnConnected()
        {
            lock (mutex)
            {
                if (state != ConnectionState.Connecting)
                    return;
                state = ConnectionState.Connected;
            }
            Connected?.Invoke(this, EventArgs.Empty);
        }

        private void OnDisconnected()
        {
            lock (mutex)
            {
                // Clearing tftp makes Abort, Download and Upload return early, and the
                // Disconnected state lets Connect start a new session.
                state = ConnectionState.Disconnected;
                tftp = null;
            }

            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        private void OnProgress(Core.Transfer transfer, ulong progress, ulong size)
        {
            lock (mutex)
            {
                if (this.inProgressTransfers.TryGetValue(transfer.id, out TransferProgress? transferProgress))
                {
                    // The casts are unchecked by default, so a value above long.MaxValue wraps
                    // negative; for example, 2^63 becomes long.MinValue.
                    transferProgress.Progress = (long)progress;
                    transferProgress.Size = (long)size;
                }
            }

            // The event is raised even when the id is not tracked here.
            Progress?.Invoke(this, transfer.id, progress, size);
        }

        private void OnTransferCompleted(Core.Transfer transfer)
        {
            lock (mutex)
            {
                // Every completion is queued as a result, even for ids that were never tracked.
                // For resumable transfers, the final size and progress are taken from the transfer
                // itself rather than from the last progress callback.
                TftpResult result = new TftpResult(transfer);
                completedTransfers.Add(result);

                if (this.inProgressTransfers.TryGetValue(transfer.id, out TransferProgress? transferProgress))
                {
                    transferProgress.Completed = true;
                    if (transfer is Core.TransferResumable resumable)
                    {
                        transferProgress.Size = resumable.size;
                        transferProgress.Progress = resumable.progress;
                    }
                }
            }

            // The event carries no id; subscribers find the finished transfer through
            // GetCompletedTransfer or CompletedTransfers.
            Completed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only the first exception is kept, but each one is still logged as a message.
        /// </summary>
        private void RecordCallbackException(Exception e)
        {
            if (this.callbackException == null)
                this.callbackException = e;
            this.Log?.Invoke(this, LogType.LOG_TYPE_MESSAGE, e.Message);
        }

        /// <summary>
        /// Called under the lock in Connect before tftp.Connect, so the slots hold this client's
        /// values when the connection starts.
        /// </summary>
        private void Setup(Upper upper)
        {
            upper.Clear();
            upper.SetString(2, Host);
            upper.SetValue(12, IsCommandReplyLogEnabled);
            upper.SetValue(1, Port);
            upper.SetValue(14, Timeout);
            upper.SetValue(13, UseAgent);
            upper.VerboseLevel = VerboseLevel;
        }

        private Exception? callbackException;

        private Tftp? tftp;

        private readonly List<TftpResult> completedTransfers = new List<TftpResult>();

        /// <summary>
        /// Keyed by transfer id like idTransferMap; both maps gain their entries together in
        /// AddProgressTransfer.
        /// </summary>
        private readonly Dictionary<nint, TransferProgress> inProgressTransfers = new Dictionary<nint, TransferProgress>();

        /// <summary>
        /// Lets Abort find the Core transfer from an id. An entry is removed only when its result
        /// is taken through GetCompletedTransfer.
        /// </summary>
        private readonly Dictionary<nint, Core.Transfer> idTransferMap = new ();

        /// <summary>
        /// Guards state, tftp and the three collections. Public events are raised after the lock is
        /// released, so a slow handler does not hold up other threads.
        /// </summary>
        private readonly Lock mutex = new Lock();

        /// <summary>
        /// Moves from Disconnected to Connecting in Connect, to Connected in OnConnected, to
        /// Disconnecting in Disconnect or AbortAll, and back to Disconnected in OnDisconnected or
        /// Dispose.
        /// </summary>
        private ConnectionState state;

        private readonly Upper upper;
    }
}
