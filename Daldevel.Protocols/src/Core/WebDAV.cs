/*
 * Runs a WebDAV client session that turns caller requests into Transfer objects, queues them, and
 * reports each outcome back through the Upper object. Connect starts DoSessionAsync on the thread
 * pool. It resolves the host, fills a shared Context and starts three worker loops, each draining
 * its own AsyncFifo. The quick queue handles listing, rename, new-folder and connection checks on
 * one channel. The detect queue only looks for existing destination files. The operation queue
 * runs the real copies, moves, deletes, uploads and downloads. Each worker calls
 * upper.TransferCompleted once per transfer it handles, and Disconnect stops the workers by
 * queuing a plain Transfer that none of them recognises.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    class WebDav
    {
        /// <summary>
        /// Milliseconds between two progress reports, compared against Environment.TickCount64 in
        /// SignalProgress.
        /// </summary>
        private const int PROGRESS_INTERVAL = 250;
        /// <summary>
        /// Size in bytes of the WorkBuffer that PutItemAsync reads from the source and writes to
        /// the channel in each loop pass.
        /// </summary>
        private const int TRANSFER_SIZE = 8000;
        /// <summary>
        /// Holds conflict-check requests (Copy, Move, Put, Get in TRANSFER_MODE_DETECT_CONFLICTS)
        /// that DoDetectAsync serves.
        /// </summary>
        private readonly AsyncFifo<Transfer> detectQueue = new ();
        /// <summary>
        /// Holds the long-running transfers that DoOperationAsync serves one at a time on its own
        /// channel.
        /// </summary>
        private readonly AsyncFifo<Transfer> operationQueue = new ();
        /// <summary>
        /// Holds the short requests that DoQuickAsync serves, so a listing is not held up behind a
        /// large upload on the operation queue.
        /// </summary>
        private readonly AsyncFifo<Transfer> quickQueue = new ();
        /// <summary>
        /// Tick of the last progress report. One value is shared by every transfer and every
        /// worker, so the throttle is global rather than per transfer.
        /// </summary>
        private long lastTransferProgress;
        private Upper upper;

        public WebDav(Upper upper)
        {
            this.upper = upper;
        }

        /// <summary>
        /// A null transfer cancels the whole session token, which the queue waits and the uploads
        /// all observe. A non-null transfer cancels only that transfer's token, which this class
        /// observes only while PutItemAsync is sending a file body.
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

        public void Connect()
        {
            // The session task is discarded. Its failures never reach the caller and are reported
            // only through upper.LogMessage, SendResult and Disconnected.
            _ = Task.Run(() => DoSessionAsync());
        }

        public TransferCopy Copy(string[] sourcePaths, string destinationDir, TransferMode mode)
        {
            TransferCopy transfer = new(sourcePaths, destinationDir, mode);

            // In conflict-detect mode, nothing is copied. RemoteDetectAsync only marks
            // destinations that already exist, and the caller can then send the transfer again
            // through Resume.
            if (mode == TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
            {
                detectQueue.Enqueue(transfer);
            }
            else
            {
                operationQueue.Enqueue(transfer);
            }

            return transfer;
        }

        private async Task CopyMoveAsync(TransferResumable transfer, WebDavChannel channel)
        {
            // The evaluation expands directory items into their contents by appending to
            // transfer.items. A parent directory therefore always comes before its children, so
            // the MKCOL for a folder is sent before anything is copied into it.
            await EvaluateRemoteTransferSizeAsync(transfer, channel);

            for (int itemIndex = 0; itemIndex < transfer.items.Count; itemIndex++)
            {
                Transfer.Item item = transfer.items[itemIndex];
                try
                {
                    if (item.isDirectory)
                    {
                        // The reply to the directory creation is discarded, so an already existing
                        // target folder does not stop the copy of its contents.
                        _ = await channel.RequestMakeDirAsync(item.destPath);
                    }
                    else
                    {
                        string replyCode = await channel.RequestCopyMoveAsync(transfer is TransferCopy, item.sourcePath, item.destPath, transfer.isOverwrite);

                        // The first request honours isOverwrite. A 412 reply means the destination
                        // exists and overwriting was refused, so the user is asked through
                        // RemoteFileExist. A true answer skips the item and leaves it not
                        // completed. Otherwise the request is repeated with overwrite forced on.
                        if (replyCode == "412") // prec failed
                        {
                            if (await RemoteFileExist(transfer, item, item.destPath))
                            {
                                continue;
                            }

                            replyCode = await channel.RequestCopyMoveAsync(transfer is TransferCopy, item.sourcePath, item.destPath, true);
                        }

                        item.result = FailCodeFromReply(replyCode);
                    }

                    item.isCompleted = true;
                }
                catch (Exception exception)
                {
                    // Per-item failures are recorded and the loop goes on with the next item. Only
                    // OutOfMemoryException escapes to the worker, which then fails the whole
                    // transfer.
                    item.result = (CompletionCode) exception.HResult;
                    if (exception is OutOfMemoryException)
                    {
                        throw;
                    }
                }
            }

            // clean up folders
            if (transfer is TransferMove)
            {
                // Walks backwards so folders found deeper (appended later) are deleted before
                // their parents. A source folder is deleted only when no item below it is
                // unfinished or failed, so a move that skipped or lost a file keeps that file's
                // source folder. The appended "/" keeps a sibling such as "a/bc" from counting as
                // inside "a/b".
                for (int itemIndex = transfer.items.Count - 1; itemIndex >= 0; itemIndex--)
                {
                    Transfer.Item item = transfer.items[itemIndex];
                    if (item.isDirectory && !transfer.items.Any(other => other.sourcePath.StartsWith(item.sourcePath + "/", StringComparison.Ordinal) && (!other.isCompleted || other.result != CompletionCode.SUCCESS)))
                    {
                        try
                        {
                            // The result of this delete is ignored and any exception is swallowed,
                            // so a folder that cannot be removed leaves the move's result
                            // unchanged.
                            _ = await channel.RequestDeleteAsync(item.sourcePath, true);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        public TransferDelete Delete(string[] paths)
        {
            TransferDelete transfer = new(paths);
            operationQueue.Enqueue(transfer);
            return transfer;
        }

        private async Task DeleteAsync(TransferDelete transfer, WebDavChannel channel)
        {
            // folders from last to first
            await EvaluateRemoteTransferSizeAsync(transfer, channel);
            for (int itemIndex = transfer.items.Count - 1; itemIndex >= 0; itemIndex--)
            {
                Transfer.Item item = transfer.items[itemIndex];
                try
                {
                    string replyCode = await channel.RequestDeleteAsync(item.sourcePath, item.isDirectory);
                    item.result = FailCodeFromReply(replyCode);
                    item.isCompleted = true;
                }
                catch (Exception exception)
                {
                    // A failed item keeps its error code and the walk continues, so an undeletable
                    // file does not stop the delete of the others.
                    item.result = (CompletionCode) exception.HResult;
                    if (exception is OutOfMemoryException)
                    {
                        throw;
                    }
                }
            }
        }

        public void Disconnect()
        {
            // Each worker breaks out of its loop on a plain Transfer because it matches none of
            // the handled types. One such entry is queued per queue so all three loops end, and
            // the session then finishes.
            quickQueue.Enqueue(new Transfer());
            operationQueue.Enqueue(new Transfer());
            detectQueue.Enqueue(new Transfer());
        }

        private async Task DoDetectAsync(Context context)
        {
            // Each detect and operation worker builds its own channel from the shared Context, so
            // its requests do not interleave with those of the other workers.
            WebDavChannel channel = new(upper, context);

            for (;;)
            {
                // The dequeue sits outside the try. If it throws, for example when the session
                // token is cancelled, the loop ends and the exception reaches Task.WhenAll in
                // DoSessionAsync instead of being stored on a transfer.
                Transfer transfer = await detectQueue.DequeueAsync(upper.Cancel.Token);
                try
                {
                    if (transfer is TransferGet transferGet)
                    {
                        await LocalDetectAsync(transferGet, channel);
                    }
                    else if (transfer is TransferPut or TransferCopy or TransferMove)
                    {
                        await RemoteDetectAsync((TransferResumable) transfer, channel);
                    }
                    else if (transfer != null)
                    {
                        // Leaving the loop here skips TransferCompleted, so the sentinel queued by
                        // Disconnect is never reported.
                        break;
                    }
                }
                catch (OperationCanceledException)
                {
                    transfer.result = CompletionCode.FAIL_ABORTED;
                }
                catch (Exception exception)
                {
                    // The exception's HResult is cast straight to a CompletionCode, so callers
                    // receive the raw HResult value as the transfer result.
                    transfer.result = (CompletionCode) exception.HResult;
                }
                // Runs after success and after a caught failure, so each handled request is
                // reported exactly once.
                upper.TransferCompleted(transfer);
            }
        }

        private async Task DoOperationAsync(Context context)
        {
            WebDavChannel channel = new(upper, context);

            for (;;)
            {
                Transfer transfer = await operationQueue.DequeueAsync(upper.Cancel.Token);
                try
                {
                    if (transfer is TransferDelete transferDelete)
                    {
                        await DeleteAsync(transferDelete, channel);
                    }
                    else if (transfer is TransferGet transferGet)
                    {
                        await GetAsync(transferGet, channel);
                    }
                    else if (transfer is TransferPut transferPut)
                    {
                        await PutAsync(transferPut, channel);
                    }
                    else if (transfer is TransferCopy transferCopy)
                    {
                        // Copy and move share one routine. CopyMoveAsync tells them apart by
                        // testing for TransferCopy, and only moves get the source-folder cleanup.
                        await CopyMoveAsync(transferCopy, channel);
                    }
                    else if (transfer is TransferMove transferMove)
                    {
                        await CopyMoveAsync(transferMove, channel);
                    }
                    else if (transfer is TransferMemGet transferMemGet)
                    {
                        await MemGetAsync(transferMemGet, channel);
                    }
                    else if (transfer is TransferMemPut transferMemPut)
                    {
                        await MemPutAsync(transferMemPut, channel);
                    }
                    else if (transfer != null)
                    {
                        break;
                    }
                }
                catch (OperationCanceledException)
                {
                    transfer.result = CompletionCode.FAIL_ABORTED;
                }
                catch (Exception exception)
                {
                    transfer.result = (CompletionCode) exception.HResult;
                }
                upper.TransferCompleted(transfer);
            }
        }

        private async Task DoQuickAsync(WebDavChannel channel)
        {
            while (true)
            {
                // Unlike the other two workers, this loop uses the channel created in
                // DoSessionAsync instead of making its own.
                Transfer transfer = await quickQueue.DequeueAsync(upper.Cancel.Token);
                try
                {
                    if (transfer is TransferList transferList)
                    {
                        await ListAsync(transferList, channel);
                    }
                    else if (transfer is TransferRename transferRename)
                    {
                        await RenameAsync(transferRename, channel);
                    }
                    else if (transfer is TransferNewDir transferNewDir)
                    {
                        await NewDirAsync(transferNewDir, channel);
                    }
                    else if (transfer is TransferIsConnected transferIsConnected)
                    {
                        await IsConnectedAsync(transferIsConnected, channel);
                    }
                    else if (transfer != null)
                    {
                        break;
                    }
                }
                catch (OperationCanceledException)
                {
                    transfer.result = CompletionCode.FAIL_ABORTED;
                }
                catch (Exception exception)
                {
                    transfer.result = (CompletionCode) exception.HResult;
                }
                upper.TransferCompleted(transfer);
            }
        }

        private async Task DoSessionAsync()
        {
            try
            {
                Context context = new();
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"Starting WebDAV, verbose level: {upper.VerboseLevel}");
                }

                // A non-zero value of this option from upper sets the Context flag
                // isNoCommandReplyLog.
                context.isNoCommandReplyLog = upper.Value(12, 0) != 0;

                string? hostStr = upper.String(2, 0);
                if (hostStr == null)
                {
                    throw new ArgumentException("No host provided");
                }

                context.host = hostStr;

                // Resolution accepts any address family. A null result is turned into a
                // SocketException, so the session fails before any worker starts.
                context.hostAddress = await hostStr.GetIPAddressAsync(NetworkFamilyHint.IPV_ANY) ?? throw new SocketException(11001);
                context.port = (int) upper.Value(1, 0);
                context.hostHeader = (context.port == 80) ? "Host: " + hostStr + "\r\n" : $"Host: {hostStr}:{context.port}\r\n";
                context.rootUrl = (context.port == 80) ? "http://" + hostStr : $"http://{hostStr}:{context.port}";
                context.authorizationLevel = HttpAuthorization.BASIC;

                WebDavChannel channel = new(upper, context);

                // The worker methods are called without awaiting them. Each runs until its first
                // wait on its queue and then returns a task, so all three are waiting before
                // upper.Connected is signalled.
                Task quickTask = DoQuickAsync(channel);
                Task detectTask = DoDetectAsync(context);
                Task operationTask = DoOperationAsync(context);

                upper.Connected();

                try
                {
                    // Completes only after all three workers have left their loops, normally after
                    // Disconnect has queued a sentinel into each queue.
                    await Task.WhenAll([quickTask, detectTask, operationTask]);
                }
                finally
                {
                    // Whatever is still queued when the workers stop is reported unprocessed, with
                    // its result unchanged. This way a caller waiting on a transfer still gets a
                    // completion, even when the session ends early or by cancellation.
                    foreach (Transfer transfer in quickQueue.DequeAll())
                    {
                        upper.TransferCompleted(transfer);
                    }

                    foreach (Transfer transfer in detectQueue.DequeAll())
                    {
                        upper.TransferCompleted(transfer);
                    }

                    foreach (Transfer transfer in operationQueue.DequeAll())
                    {
                        upper.TransferCompleted(transfer);
                    }
                }
            }
            catch (Exception e)
            {
                // Catches setup errors (no host, failed resolution) and worker failures that
                // escaped Task.WhenAll. After reporting them, execution still reaches
                // upper.Disconnected, so every session ends with that call.
                upper.LogMessage(e.Message);
                upper.SendResult(e);
            }
            upper.Disconnected();
        }

        private async Task EvaluateRemoteTransferSizeAsync(TransferResumable transfer, WebDavChannel channel)
        {
            // A resumed transfer keeps the item list and size from its first run. Skipping the
            // evaluation stops folders from being expanded a second time and the total from being
            // added again.
            if (transfer.isResuming)
            {
                return;
            }

            // Only items with a size of zero or less are queried. A folder is listed and each
            // entry is appended with its path joined by "/". Appended subfolders are then reached
            // by this same loop, so the whole tree is walked breadth-first without recursion.
            for (int itemIndex = 0; itemIndex < transfer.items.Count; itemIndex++) // items can extend their number
            {
                Transfer.Item item = transfer.items[itemIndex];

                if (item.size <= 0)
                {
                    if (item.isDirectory)
                    {
                        (string replyCode, ListItem[] listItems) = await channel.RequestEvaluateDirAsync(item.sourcePath);
                        // An empty reply string throws IndexOutOfRangeException here, which the
                        // calling method records like any other exception.
                        if (replyCode[0] != '2')
                        {
                            // The first failed listing or stat stops the evaluation and records a
                            // transfer-level result. The size total below is then skipped, so
                            // transfer.size is not increased.
                            transfer.result = FailCodeFromReply(replyCode);
                            return;
                        }

                        for (int listItemIndex = 0; listItemIndex < listItems.Length; listItemIndex++)
                        {
                            ListItem listItem = listItems[listItemIndex];
                            Transfer.Item newItem = new(item.sourcePath + "/" + listItem.FileName, item.isSourceRemote, item.destPath, item.isDestRemote)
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
                        (string replyCode, ListItem listItem) = await channel.RequestEvaluateItemAsync(item.sourcePath);
                        if (replyCode[0] != '2')
                        {
                            transfer.result = FailCodeFromReply(replyCode);
                            return;
                        }

                        item.size = listItem.Size;
                    }
                }
            }

            // Adds the sizes of all file items to transfer.size. For example, files of 100 and 250
            // bytes plus one folder raise it by 350. The value is added to what transfer.size
            // already holds rather than replacing it.
            for(int itemIndex = 0; itemIndex < transfer.items.Count; itemIndex++)
            {
                Transfer.Item item = transfer.items[itemIndex];
                if (!item.isDirectory)
                {
                    transfer.size += item.size;
                }
            }
        }

        private static CompletionCode FailCodeFromReply(string replyCode)
        {
            // Only the first character is checked for 1xx and 2xx, so any informational or success
            // reply, such as "100", "201" or "204", counts as success. An empty string throws
            // IndexOutOfRangeException.
            if (replyCode[0] == '2' || replyCode[0] == '1')
            {
                return CompletionCode.SUCCESS;
            }

            CompletionCode code;
            switch (replyCode)
            {
                case "301":
                    code = CompletionCode.WEBDAV_FAIL_MOVED;
                    break;
                case "302":
                    code = CompletionCode.WEBDAV_FAIL_MOVED;
                    break;
                case "401":
                    code = CompletionCode.FAIL_PERMISSION_DENIED;
                    break;
                case "403":
                    code = CompletionCode.FAIL_PERMISSION_DENIED;
                    break;
                case "404":
                    code = CompletionCode.FAIL_PATH_DOES_NOT_EXIST;
                    break;
                case "405":
                    // 405 is reported as an existing file because creating a folder that already
                    // exists answers 405 on the servers this code talks to.
                    code = CompletionCode.FAIL_FILE_DOES_EXIST;
                    break;
                case "423":
                    code = CompletionCode.WEBDAV_FAIL_LOCKED;
                    break;
                case "507":
                    code = CompletionCode.FAIL_OUT_OF_STORAGE_SPACE;
                    break;
                // Any code not listed, including "412" and "500", becomes the generic FAIL.
                default:
                    code = CompletionCode.FAIL;
                    break;
            }

            return code;
        }

        public TransferGet Get(string[] sourcePaths, string destinationDir, TransferMode mode)
        {
            TransferGet transfer;
            // Get-to-file uses the constructor without a mode. Every other mode keeps its mode,
            // and only the detect mode sets isDetectingConflict and goes to the detect queue.
            if (mode == TransferMode.TRANSFER_MODE_GET_TO_FILE)
            {
                transfer = new(sourcePaths, destinationDir);
                operationQueue.Enqueue(transfer);
            }
            else
            {
                transfer = new(sourcePaths, destinationDir, mode);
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

        private async Task GetAsync(TransferGet transfer, WebDavChannel channel)
        {
            // Folder items are expanded into their remote contents here, so each folder comes
            // before its files and CreateDirectory runs before those files are written.
            await EvaluateRemoteTransferSizeAsync(transfer, channel);

            for (int itemIndex = 0; itemIndex < transfer.items.Count; itemIndex++)
            {
                Transfer.Item item = transfer.items[itemIndex];
                try
                {
                    if (item.isDirectory)
                    {
                        _ = Directory.CreateDirectory(item.destPath);
                    }
                    else
                    {
                        // A null stream is handled as the target already existing without
                        // permission to overwrite. The transfer's LocalFileExist decides whether
                        // to skip the item or open the file again with overwrite forced on.
                        FileStream? file = Helper.FileNew(item.destPath, transfer.isOverwrite);
                        if (file == null)
                        {
                            if (await transfer.LocalFileExist(item, upper))
                            {
                                // A skip answer can also carry an abort. In that case the
                                // remaining items are not processed, instead of only this one
                                // being skipped.
                                if (transfer.result == CompletionCode.FAIL_ABORTED)
                                {
                                    break;
                                }
                                continue;
                            }

                            file = Helper.FileNew(item.destPath, true);
                            if (file == null)
                            {
                                // The second open also failed. This plain Exception is caught
                                // below, and its HResult is stored as the item's result.
                                throw new Exception();
                            }
                        }

                        try
                        {
                            await GetItemAsync(transfer, item, file, channel);
                        }
                        finally
                        {
                            // Closed in finally so a failed or cancelled download does not leave
                            // the local file open.
                            file.Close();
                        }

                        if (transfer.isPreserveTime)
                        {
                            // Both access and write times take the remote modification time kept
                            // on the item.
                            File.SetLastAccessTime(item.destPath, item.modify.DateTime);
                            File.SetLastWriteTime(item.destPath, item.modify.DateTime);
                        }
                    }

                    item.isCompleted = true;
                }
                catch (OperationCanceledException)
                {
                    // On cancellation, this item is marked aborted and the exception is passed up.
                    // The operation worker then sets FAIL_ABORTED on the whole transfer, and the
                    // remaining items stay untouched.
                    item.result = CompletionCode.FAIL_ABORTED;
                    throw;
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    item.result = (CompletionCode) exception.HResult;
                }
            }

            // The final report is forced with isLast, so it is sent even inside the throttle
            // interval.
            SignalProgress(transfer, true);
        }

        private async Task GetItemAsync(TransferResumable transfer, Transfer.Item item, Stream stream, WebDavChannel channel)
        {
            // The whole reply body is written into the given stream. The item is marked completed
            // even on failure, and only its result tells the two apart.
            string replyCode = await channel.RequestGetAsync(stream, item.sourcePath, 0, 0);
            item.result = FailCodeFromReply(replyCode);
            item.isCompleted = true;
        }

        public TransferMemGet GetToMem(byte[] buffer, string path)
        {
            // MemoryStream over a caller array cannot grow, so a remote file larger than the
            // buffer makes the write throw instead of enlarging it.
            TransferMemGet transfer = new(new MemoryStream(buffer), path);
            operationQueue.Enqueue(transfer);
            return transfer;
        }

        public TransferIsConnected IsConnected(string path)
        {
            TransferIsConnected transfer = new(path);
            quickQueue.Enqueue(transfer);
            return transfer;
        }

        private async Task IsConnectedAsync(TransferIsConnected transfer, WebDavChannel channel)
        {
            // Only a non-2xx reply changes the result. Success leaves the transfer's result as it
            // was created.
            string replyCode = await channel.RequestStatAsync(transfer.destPath, transfer.isDirectory);
            if (replyCode[0] != '2')
            {
                transfer.result = FailCodeFromReply(replyCode);
            }
        }

        private async Task ListAsync(TransferList transfer, WebDavChannel channel)
        {
            (string replyCode, ListItem[] listItems) = await channel.RequestListDirAsync(transfer);

            if (replyCode[0] != '2')
            {
                transfer.result = FailCodeFromReply(replyCode);
            }
            else
            {
                // Entries are added only on success. On failure the list stays as it was and only
                // the result is set.
                transfer.listItems.AddRange(listItems);
            }
        }

        private async Task LocalDetectAsync(TransferGet transfer, WebDavChannel channel)
        {
            await EvaluateRemoteTransferSizeAsync(transfer, channel);

            for (int itemIndex = 0; itemIndex < transfer.items.Count; itemIndex++)
            {
                Transfer.Item item = transfer.items[itemIndex];
                try
                {
                    // Only local destination files are checked. Folders are never flagged, and
                    // nothing is downloaded or written.
                    if (!item.isDirectory)
                    {
                        if (File.Exists(item.destPath))
                        {
                            item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                        }
                    }
                    item.isCompleted = true;
                }
                catch (Exception exception)
                {
                    item.result = (CompletionCode) exception.HResult;
                    if (exception is OutOfMemoryException)
                    {
                        throw;
                    }
                }
            }
        }

        private async Task MemGetAsync(TransferMemGet transfer, WebDavChannel channel)
        {
            // A memory get always has exactly one item, and its body goes into the stream built
            // around the caller's buffer in GetToMem.
            await GetItemAsync(transfer, transfer.items[0], transfer.stream, channel);
            SignalProgress(transfer, true);

            transfer.items[0].isCompleted = true;
        }

        private async Task MemPutAsync(TransferMemPut transfer, WebDavChannel channel)
        {
            MemoryStream stream = new(transfer.buffer);

            // The PUT header is sent first with overwrite forced on and the buffer length as the
            // body size. The body is streamed only after a 1xx continue reply. Any other reply,
            // including 2xx, becomes the transfer result, and no data is sent.
            string replyCode = await channel.RequestPutAsync(transfer.items[0].destPath, transfer.buffer.Length, true);

            if (replyCode[0] == '1')
            {
                await PutItemAsync(transfer, transfer.items[0], transfer.items[0].destPath, stream, channel);
            }
            else
            {
                transfer.result = FailCodeFromReply(replyCode);
            }

            SignalProgress(transfer, true);
            transfer.items[0].isCompleted = true;
        }

        public TransferNewDir NewDir(string path)
        {
            TransferNewDir transfer = new(path);
            quickQueue.Enqueue(transfer);
            return transfer;
        }

        public TransferMove Move(string[] sourcePaths, string destinationDir, TransferMode mode)
        {
            TransferMove transfer = new(sourcePaths, destinationDir, mode);

            if (mode == TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
            {
                detectQueue.Enqueue(transfer);
            }
            else
            {
                operationQueue.Enqueue(transfer);
            }

            return transfer;
        }

        private async Task NewDirAsync(TransferNewDir transfer, WebDavChannel channel)
        {
            string replyCode = await channel.RequestMakeDirAsync(transfer.destPath);
            transfer.result = FailCodeFromReply(replyCode);
        }

        public TransferPut Put(string[] sourcePaths, string destinationDir, TransferMode mode)
        {
            TransferPut transfer = new(sourcePaths, destinationDir, mode);

            if (mode == TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
            {
                detectQueue.Enqueue(transfer);
            }
            else
            {
                operationQueue.Enqueue(transfer);
            }

            return transfer;
        }

        private async Task PutAsync(TransferPut transfer, WebDavChannel channel)
        {
            // Put reads local files, so the item list and sizes come from Evaluate on the transfer
            // instead of the remote evaluation.
            transfer.Evaluate();

            for (int itemIndex = 0; itemIndex < transfer.items.Count; itemIndex++)
            {
                Transfer.Item item = transfer.items[itemIndex];
                try
                {
                    if (item.isDirectory)
                    {
                        // The folder is created through a temporary TransferNewDir, whose result
                        // is not copied to the item. A failed remote MKCOL therefore leaves this
                        // item marked completed.
                        await NewDirAsync(new TransferNewDir(item.destPath), channel);
                    }
                    else
                    {
                        string replyCode = await channel.RequestPutAsync(item.destPath, item.size, transfer.isOverwrite);
                        // Same overwrite rule as CopyMoveAsync: a 412 reply asks the user, then
                        // either skips the item or resends the header with overwrite forced on.
                        if (replyCode == "412") // prec failed
                        {
                            if (await RemoteFileExist(transfer, item, item.destPath))
                            {
                                continue;
                            }

                            replyCode = await channel.RequestPutAsync(item.destPath, item.size, true);
                        }
                        if (replyCode[0] == '2') // item is already stored
                        {
                            item.isCompleted = true;
                            continue;
                        }
                        else if (replyCode[0] != '1')
                        {
                            // Without a 1xx or 2xx reply the body must not be sent. Throwing
                            // records the failure on this item, and the loop moves on to the next.
                            throw new Exception("HTTP continuation status expected");
                        }

                        using FileStream file = new (item.sourcePath, FileMode.Open, FileAccess.Read);
                        await PutItemAsync(transfer, item, item.destPath, file, channel);
                        file.Close();
                    }

                    item.isCompleted = true;
                }
                catch (OperationCanceledException)
                {
                    item.result = CompletionCode.FAIL_ABORTED;
                    throw;
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    item.result = (CompletionCode) exception.HResult;
                }
            }

            SignalProgress(transfer, true);
        }

        /// <summary>
        /// Sends a file body over the channel after the server has answered the PUT header with a
        /// continue reply.
        /// </summary>
        private async Task PutItemAsync(TransferResumable transfer, Transfer.Item item, string targetPath, Stream stream, WebDavChannel channel)
        {
            using CancellationTokenSource cancel = CancellationTokenSource.CreateLinkedTokenSource(upper.Cancel.Token, transfer.cancel.Token);

            // Waits for the server's final status while the body is still being written. A failure
            // it stores ends the send loop early, without waiting for the whole body to be sent.
            Task statusTask = Task.Run(async () =>
            {
                try
                {
                    string replyCode = await channel.WaitPutResponseAsync();
                    item.result = FailCodeFromReply(replyCode);
                }
                catch (Exception e)
                {
                    item.result = (CompletionCode) e.HResult;
                }
            });

            try
            {
                WorkBuffer buffer = new (TRANSFER_SIZE);
                // The loop ends when the declared size is sent or the status task has stored a
                // failure; a source shorter than item.size ends the item with an error.
                while (item.progress < item.size && item.result == CompletionCode.SUCCESS)
                {
                    Memory<byte> available = buffer.AvailableMemory();
                    // Reads and pausing both use the linked token so cancelling just this transfer
                    // ends the upload and also ends a pause.
                    int readCount = await stream.ReadAsync(available, cancel.Token);
                    if (readCount == 0)
                    {
                        throw new EndOfStreamException();
                    }

                    buffer.AvailableCommit(readCount);

                    // Each pass sends only the bytes just read. Clearing the buffer afterwards
                    // makes the next read start at its beginning again. For example, a 20000-byte
                    // file sent in full chunks goes out as 8000, 8000 and 4000 bytes.
                    await channel.WriteAsync(buffer);

                    buffer.Clear();

                    transfer.progress += readCount;
                    item.progress += readCount;

                    // Passing false lets SignalProgress drop this report if one was sent within
                    // the last PROGRESS_INTERVAL milliseconds.
                    SignalProgress(transfer, false);

                    if (transfer.isPaused)
                    {
                        await transfer.WaitUnpauseAsync(cancel.Token);
                    }
                }

                // Awaiting the status task makes item.result hold the server's final reply before
                // the caller marks the item completed.
                await statusTask;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is passed up so PutAsync can mark the item aborted. All other
                // errors stay on this item.
                throw;
            }
            catch (Exception exception)
            {
                item.result = (CompletionCode) exception.HResult;
            }
        }

        public TransferMemPut PutFromMem(string path, byte[] buffer)
        {
            TransferMemPut transfer = new(path, buffer);
            operationQueue.Enqueue(transfer);
            return transfer;
        }

        public TransferList QueryList(string path)
        {
            // The second constructor argument is always false for listings started here.
            TransferList transfer = new(path, false);
            quickQueue.Enqueue(transfer);
            return transfer;
        }

        private async Task RemoteDetectAsync(TransferResumable transfer, WebDavChannel channel)
        {
            transfer.Evaluate();
            
            for (int itemIndex = 0; itemIndex < transfer.items.Count; itemIndex++)
            {
                Transfer.Item item = transfer.items[itemIndex];
                try
                {
                    if (!item.isDirectory)
                    {
                        // Asks the server whether each destination file already exists. Folders
                        // are skipped, and nothing is uploaded or copied.
                        if (await channel.RequestExistAsync(item.destPath, false))
                        {
                            item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                        }
                    }

                    item.isCompleted = true;
                }
                catch (Exception exception)
                {
                    item.result = (CompletionCode) exception.HResult;
                    if (exception is OutOfMemoryException)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the item must be skipped and false when the caller should retry with
        /// overwrite on. The choice is given by the user through upper.FileExistsAsync.
        /// </summary>
        private async Task<bool> RemoteFileExist(TransferResumable transfer, Transfer.Item item, string destPath)
        {
            // Once the user has chosen skip-all, the answer is taken without asking again. The
            // item's result is not changed on this path.
            if (transfer.isSkip)
            {
                return true;
            }

            switch (await upper.FileExistsAsync(destPath))
            {
                case FileExistsResponse.FILE_EXISTS_OVERWRITE_ALL:
                    // Also sets isOverwrite, so later items in this transfer send their first
                    // request with overwrite on and never reach the prompt.
                    transfer.isOverwrite = true;
                    return false;
                case FileExistsResponse.FILE_EXISTS_OVERWRITE:
                    return false;
                case FileExistsResponse.FILE_EXISTS_SKIP_ALL:
                    transfer.isSkip = true;
                    item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                    return true;
                case FileExistsResponse.FILE_EXISTS_SKIP:
                    item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                    return true;
                case FileExistsResponse.FILE_EXISTS_ABORT:
                    item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                    // Abort is returned as a skip. The transfer is marked aborted, and the calling
                    // loops still move on to their next item.
                    transfer.result = CompletionCode.FAIL_ABORTED;
                    return true;
                // An unknown answer marks the item aborted and the transfer failed, and the item
                // is skipped.
                default:
                    item.result = CompletionCode.FAIL_ABORTED;
                    transfer.result = CompletionCode.FAIL;
                    return true;
            }
        }

        public TransferRename Rename(string oldPath, string newName, TransferMode mode)
        {
            TransferRename transfer = new(oldPath, newName, mode);
            quickQueue.Enqueue(transfer);
            return transfer;
        }

        private async Task RenameAsync(TransferRename transfer, WebDavChannel channel)
        {
            Transfer.Item item = transfer.items[0];

            // In detect mode only the existence of the target is checked. The rename itself is not
            // sent.
            if (transfer.isDetectingConflict)
            {
                if (await channel.RequestExistAsync(item.destPath, item.isDirectory))
                {
                    transfer.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                }

                item.isCompleted = true;
            }
            else
            {
                string replyCode = await channel.RequestRenameAsync(item.sourcePath, item.destPath, item.isDirectory, transfer.isOverwrite);

                if (replyCode == "412") // prec failed
                {
                    if (await RemoteFileExist(transfer, item, item.destPath))
                    {
                        // A skipped rename returns without marking the item completed, and its
                        // result comes from RemoteFileExist.
                        return;
                    }

                    replyCode = await channel.RequestRenameAsync(item.sourcePath, item.destPath, item.isDirectory, true);
                }

                transfer.result = FailCodeFromReply(replyCode);

                item.isCompleted = true;
            }
        }

        public TransferResumable Resume(TransferResumable transfer, bool isOverwrite, string[] overwritePaths)
        {
            // The transfer's own state is updated first. Its isResuming then makes
            // EvaluateRemoteTransferSizeAsync keep the existing items and size on this second run.
            transfer.Resume(isOverwrite, overwritePaths);

            // Renames go back to the quick queue where they ran first. Every other resumable
            // transfer goes to the operation queue, including those that went through the detect
            // queue.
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

        private void SignalProgress(TransferResumable transfer, bool isLast)
        {
            long now = Environment.TickCount64;
            // For example, with the last report at tick 1000, a call at 1200 is dropped (200 ≤
            // 250) and a call at 1300 is sent. isLast always sends and resets the tick.
            if ((now - lastTransferProgress > PROGRESS_INTERVAL) || isLast)
            {
                upper.SendProgress(transfer, transfer.progress, transfer.size, isLast);
                lastTransferProgress = now;
            }
        }

        /// <summary>
        /// Connection settings shared by every channel of one session. DoSessionAsync fills them
        /// before any channel is created, and basicAuthData is not set anywhere in this class.
        /// </summary>
        internal class Context
        {
            public HttpAuthorization authorizationLevel;
            public byte[]? basicAuthData;
            /// <summary>
            /// Starts as IPAddress.None and is replaced by the resolved address before the workers
            /// start.
            /// </summary>
            public IPAddress hostAddress = IPAddress.None;
            public string host = string.Empty;
            public string hostHeader = string.Empty;
            public bool isNoCommandReplyLog;
            public int port;
            public string rootUrl = string.Empty;
            public Context()
            {
            }
        }
    }
}
