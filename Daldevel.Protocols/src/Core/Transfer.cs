/*
 * Holds the shared state of one protocol operation: a cancellation source, an optional completion
 * source, a captured exception, a per-instance id, a progress reporter, text and line-end
 * settings, symlink handling and an overall result code. The nested Item records one
 * source-to-destination pair with its own size, progress, timestamp and result. GetResultType
 * sorts a concrete subclass into a ResultType category. For example, TransferGet and
 * TransferMemGet both map to Download, and any type not listed maps to Empty.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

#nullable enable

namespace Daldevel.Protocols.Core
{
    internal class Transfer
    {
        public CancellationTokenSource cancel = new CancellationTokenSource();
        public TaskCompletionSource? completion = null;
        public Exception? exception = null;
        public readonly nint id;
        public IProgress<double>? caller = null;
        public string[]? textExtensionList = null;
        public TransferType transferType;
        public LineEndType lineEndType;
        /// <summary>
        /// Shared by all instances, so every new Transfer takes the next value.
        /// </summary>
        private static int runningId = 0;
        public SymbolicLinkAction linkAction = SymbolicLinkAction.SYMLINK_ACTION_TARGET;
        /// <summary>
        /// Starts as SUCCESS and is overwritten only when something fails.
        /// </summary>
        public CompletionCode result = CompletionCode.SUCCESS;

        public Transfer()
        {
            // Interlocked.Increment keeps ids distinct even when transfers are built on several
            // threads at once; the first id is 1.
            id = Interlocked.Increment(ref runningId);
        }

        public class Item
        {
            public bool isCompleted = false;
            public bool isDirectory = false;
            public bool isDestRemote;
            public bool isSourceRemote;
            public DateTimeOffset modify;
            public long progress;
            public CompletionCode result = CompletionCode.SUCCESS;
            public long size;
            public ulong temp;

            public string destPath = string.Empty;
            public string sourcePath = string.Empty;

            public Item()
            {
            }

            public Item(string sourcePath, bool isSourceRemote, string destDir, bool isDestRemote)
            {
                // Stores the source with its slash terminator removed and sets isDirectory through
                // the out parameter.
                this.sourcePath = sourcePath.RemoveSlashTerminator(isSourceRemote, out isDirectory);
                this.isSourceRemote = isSourceRemote;
                // The destination is the destination directory joined with the source's last path
                // component, so each item keeps its own name inside destDir.
                destPath = destDir.DuplicateDirectoryPath(isDestRemote) + this.sourcePath.LastPathComponent(isSourceRemote);
                this.isDestRemote = isDestRemote;
            }

            /// <summary>
            /// Rename form: both ends are remote, and the new name lands in the same parent folder
            /// as the source.
            /// </summary>
            public Item(string sourcePath, string newName)
            {
                this.sourcePath = sourcePath.RemoveSlashTerminator(true, out isDirectory);
                isSourceRemote = true;
                // Joined with a literal "/" because both paths are remote.
                destPath = this.sourcePath.RemoveLastPathComponent(true) + "/" + newName;
                isDestRemote = true;
            }
        }

        public static ResultType GetResultType(Transfer transfer) => transfer switch
        {
            TransferCommand => ResultType.Command,
            TransferCopy => ResultType.Copy,
            TransferDelete => ResultType.Delete,
            TransferEmptyTrash => ResultType.EmptyTrash,
            TransferGet => ResultType.Download,
            TransferIsConnected => ResultType.IsConnected,
            TransferList => ResultType.List,
            TransferMemGet => ResultType.Download,
            TransferMemPut => ResultType.Upload,
            TransferMove => ResultType.Move,
            TransferNewDir => ResultType.NewDir,
            TransferPut => ResultType.Upload,
            TransferRename => ResultType.Rename,
            _ => ResultType.Empty
        };
    }
}
