/*
 * Tracks a multi-item transfer: a list of Items, byte totals, and flags for conflict handling,
 * skipping, overwriting and pausing. The constructors fill the list for directory transfers, a
 * single download to a path, a single remote destination, or a rename. Evaluate walks local
 * sources and expands directories into the same list, while LocalFileExist resolves each
 * destination conflict, asking Upper when needed. Resume resets the list for another run, and
 * Terminate folds the item results into the overall result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

#nullable enable

namespace Daldevel.Protocols.Core
{
    internal class TransferResumable : Transfer
    {
        public bool isDetectingConflict = false;
        public bool isOverwrite = false;
        /// <summary>
        /// Volatile so that a change made on another thread is seen by the polling loop in
        /// WaitUnpauseAsync.
        /// </summary>
        public volatile bool isPaused = false;
        public bool isPreserveTime = false;
        public bool isResuming = false;
        public bool isSkip = false;
        public readonly List<Item> items = new List<Item>();
        public long progress;
        public long size;

        public TransferResumable(string[] source, bool isSourceRemote, string destinationDir, bool isDestinationRemote, TransferMode mode)
        {
            AddSourceItems(source, isSourceRemote, destinationDir, isDestinationRemote);

            // Any other mode leaves both conflict flags false.
            if (mode == TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
            {
                isDetectingConflict = true;
            }
            else if (mode == TransferMode.TRANSFER_MODE_OVERWRITE)
            {
                isOverwrite = true;
            }
        }

        /// <summary>
        /// Single download to an explicit local path. Only source[0] is used, and the source keeps
        /// any slash it had.
        /// </summary>
        public TransferResumable(string[] source, string destPath)
        {
            Item item = new Item
            {
                sourcePath = source[0],
                isSourceRemote = true,
                destPath = destPath.RemoveSlashTerminator(false, out _),
                isDestRemote = false
            };
            items.Add(item);
        }

        /// <summary>
        /// Only a remote destination is set, and sourcePath stays empty.
        /// </summary>
        public TransferResumable(string destPath)
        {
            Item item = new Item
            {
                destPath = destPath.RemoveSlashTerminator(true, out _),
                isDestRemote = true
            };
            items.Add(item);
        }

        public TransferResumable(string oldPath, string newName)
        {
            var item = new Item(oldPath, newName);
            items.Add(item);
        }

        public void AddSourceItems(string[] sourcePaths, bool isSourceRemote, string destDir, bool isDestRemote)
        {
            foreach (var sourcePath in sourcePaths)
            {
                var item = new Item(sourcePath, isSourceRemote, destDir, isDestRemote);
                items.Add(item);
            }
        }

        public void Evaluate()
        {
            // On resume the items are already expanded and sized. Running again would add
            // directory children twice and inflate size.
            if (isResuming)
            {
                return;
            }

            // items.Count is re-read on every pass, so children appended below are visited too.
            // For example, with directory A holding x and y, the list [A] becomes [A, A/x, A/y],
            // and the children go to A's destination path.
            for (int i = 0; i < items.Count; i++)
            {
                Item item = items[i];

                ItemType info = Helper.FileItemType(item.sourcePath);
                if (info.IsLink)
                {
                    // With the target action the path is swapped for the target, but the file and
                    // directory checks below still use info from the link lookup.
                    if (linkAction == SymbolicLinkAction.SYMLINK_ACTION_TARGET)
                    {
                        item.sourcePath = info.Target;
                    }
                    else
                    {
                        // The link is kept as itself: only the time and directory flag are
                        // recorded, and its size stays 0 and is not added to the total.
                        FileInfo fileInfo = new FileInfo(item.sourcePath);
                        item.modify = fileInfo.LastWriteTime;
                        item.isDirectory = info.IsDirectory;
                        continue;
                    }
                }

                if (info.IsFile)
                {
                    FileInfo fileInfo = new FileInfo(item.sourcePath);
                    item.modify = fileInfo.LastWriteTime;
                    item.size = fileInfo.Length;
                    size += item.size;
                }
                else if (info.IsDirectory)
                {
                    item.isDirectory = true;
                    var subPaths = Directory.GetFileSystemEntries(item.sourcePath);
                    foreach (var path in subPaths)
                    {
                        var name = Path.GetFileName(path);
                        // Each child takes the parent's destination path as its destination
                        // directory, so the tree shape is kept.
                        var separate = new Item(Path.Combine(item.sourcePath, name), item.isSourceRemote, item.destPath, item.isDestRemote);
                        items.Add(separate);
                    }
                }
                else
                {
                    // Entries that are neither file nor directory are dropped. i-- keeps the
                    // element that shifts into slot i from being skipped.
                    items.RemoveAt(i);
                    i--;
                }
            }
        }

        public bool IsTextStream(string path)
        {
            // TEXT always wins. AUTO compares the extension, which includes its dot, against the
            // list with case-sensitive equality, so an entry "txt" never matches. Any other type
            // returns false.
            if (transferType == TransferType.TEXT)
            {
                return true;
            }

            if (transferType == TransferType.AUTO && textExtensionList != null)
            {
                var ext = Path.GetExtension(path);
                foreach (var textExt in textExtensionList)
                {
                    if (textExt == ext)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public async Task<bool> LocalFileExist(Item item, Upper upper)
        {
            // Returns true when the item must not be written (skipped or aborted) and false to go
            // ahead. A missing destination or a directory gives false.
            if (Helper.FileItemType(item.destPath).IsFile)
            {
                if (isSkip)
                {
                    item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                    return true;
                }
                else
                {
                    switch (await upper.FileExistsAsync(item.destPath))
                    {
                    // SKIP_ALL sets isSkip, so later conflicts are skipped without asking. SKIP
                    // and SKIP_ALL both fall through to mark this item as existing.
                    case FileExistsResponse.FILE_EXISTS_SKIP_ALL:
                        isSkip = true;
                        break;
                    case FileExistsResponse.FILE_EXISTS_OVERWRITE_ALL:
                        isOverwrite = true;
                        return false;
                    case FileExistsResponse.FILE_EXISTS_ABORT:
                        item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                        result = CompletionCode.FAIL_ABORTED;
                        return true;
                    case FileExistsResponse.FILE_EXISTS_OVERWRITE:
                        return false;
                    case FileExistsResponse.FILE_EXISTS_SKIP:
                        break;
                    default:
                        // An unrecognised response fails the item as aborted and the whole
                        // transfer as FAIL.
                        item.result = CompletionCode.FAIL_ABORTED;
                        result = CompletionCode.FAIL;
                        return true;
                    }
                }

                item.result = CompletionCode.FAIL_FILE_DOES_EXIST;
                return true;
            }

            return false;
        }

        public async Task WaitUnpauseAsync(CancellationToken cancel)
        {
            // Polls every 500 ms and returns at once if not paused. Cancelling the token makes
            // Task.Delay throw, which ends the wait.
            while (isPaused)
            {
                await Task.Delay(500, cancel);
            }
        }

        public void Resume(bool isOverwrite, string[]? overwritePaths = null)
        {
            // Every item is made pending again, including ones that finished.
            foreach (var item in items)
            {
                item.isCompleted = false;
            }

            if (isOverwrite)
            {
                // Overwrite clears all item failures and leaves size as it was.
                foreach (var item in items)
                {
                    item.result = CompletionCode.SUCCESS;
                }
            }
            else
            {
                if (overwritePaths != null)
                {
                    foreach (var item in items)
                    {
                        if (overwritePaths.Contains(item.sourcePath))
                        {
                            item.result = CompletionCode.SUCCESS;
                        }
                    }
                }

                // Only items back at SUCCESS count. With sizes 10, 20 and 30 where the 20 item
                // failed and is not listed, size becomes 40.
                size = 0;
                foreach (var item in items)
                {
                    if (item.result == CompletionCode.SUCCESS)
                    {
                        size += item.size;
                    }
                }
            }

            // Whatever the argument, conflict detection ends off and isOverwrite ends true, and
            // isResuming makes Evaluate return without re-expanding.
            result = CompletionCode.SUCCESS;
            isDetectingConflict = false;
            isResuming = true;
            this.isOverwrite = true;
        }

        public void Terminate()
        {
            // An empty list leaves result untouched.
            if (items.Count == 0)
            {
                return;
            }

            if (items.Count == 1)
            {
                Item item = items[0];
                // With one item, its failure code is passed on only if the overall result is still
                // SUCCESS. An item still at SUCCESS but not completed turns both results into
                // FAIL_ABORTED.
                if (item.result != CompletionCode.SUCCESS)
                {
                    if (result == CompletionCode.SUCCESS)
                    {
                        result = item.result;
                    }
                }
                else if (!item.isCompleted)
                {
                    item.result = CompletionCode.FAIL_ABORTED;
                    result = CompletionCode.FAIL_ABORTED;
                }
            }
            else
            {
                // With several items, any failed or unfinished one sets
                // FTP_FAIL_SOME_FILE_NOT_TRANSFERED unless a failure is already recorded. For
                // example, items done, failed and unfinished give that code, and the unfinished
                // one becomes FAIL_ABORTED.
                foreach (var item in items)
                {
                    if (item.result != CompletionCode.SUCCESS)
                    {
                        if (result == CompletionCode.SUCCESS)
                        {
                            result = CompletionCode.FTP_FAIL_SOME_FILE_NOT_TRANSFERED;
                        }
                    }
                    else if (!item.isCompleted)
                    {
                        item.result = CompletionCode.FAIL_ABORTED;
                        if (result == CompletionCode.SUCCESS)
                        {
                            result = CompletionCode.FTP_FAIL_SOME_FILE_NOT_TRANSFERED;
                        }
                    }
                }
            }
        }
    }
}
