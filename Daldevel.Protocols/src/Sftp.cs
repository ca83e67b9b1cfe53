/*
 * Packages results of the core SFTP layer for callers. SftpLink passes one Ssh session between
 * holders under a lock: Get hands the session out and clears it, and it also arms a signal that
 * SetDisconnected later completes and WaitDisconnection awaits. SftpResult copies a core Transfer
 * into a public snapshot when it is built. Its shape depends on the transfer subtype: listings
 * fill List, file and directory operations fill Details, and commands fill Reply.
 */
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols;

public class SftpLink
{
    /// <summary>
    /// Guards the session field and the re-arming of the disconnection signal in Get and Set.
    /// </summary>
    private readonly Lock mutex = new Lock();

    private Ssh? ssh;
    private TaskCompletionSource? disconnection;

    /// <summary>
    /// Hands over ownership: the stored session is returned and cleared, so a second Get returns
    /// null until Set runs again. Each call also replaces any earlier disconnection signal with a
    /// fresh one. RunContinuationsAsynchronously makes awaiters of WaitDisconnection resume on the
    /// thread pool rather than inside the caller of SetDisconnected.
    /// </summary>
    internal Ssh? Get()
    {
        using var _ = mutex.EnterScope();

        var retValue = ssh;
        ssh = null;

        disconnection = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        return retValue;
    }

    internal void Set(Ssh ssh)
    {
        using var _ = mutex.EnterScope();
        this.ssh = ssh;
    }

    internal void SetDisconnected()
    {
        // TrySetResult lets repeated calls pass without throwing, and the null check makes this a
        // no-op if Get never ran.
        disconnection?.TrySetResult();
    }

    /// <summary>
    /// Returns at once if Get never ran. Otherwise it completes when SetDisconnected fires the
    /// signal armed by the latest Get.
    /// </summary>
    internal async Task WaitDisconnection()
    {
        ssh = null;

        if (disconnection == null)
            return;
        await disconnection.Task;
    }
}

public class SftpResult : IDaldevelProtocolsResult
{
    public ResultType CommandType { get; }

    public BaseTransferItem[]? Details { get; }

    public ResultType DaldevelProtocolsCommandType => CommandType;

    /// <summary>
    /// Exposes List through the interface type and gives an empty array when the transfer was not a
    /// listing. Each ListItem struct is boxed by OfType.
    /// </summary>
    public IDaldevelProtocolsResultListItem[] GetList()
    {
        if (List is { } items)
            return items.OfType<IDaldevelProtocolsResultListItem>().ToArray();
        return [];
    }

    public nint Id { get; }

    public bool IsResumable { get; }

    public ListItem[]? List { get; }

    /// <summary>
    /// Result is the only member settable after construction.
    /// </summary>
    public CompletionCode Result { get; internal set; }

    public string? Reply { get; }

    internal nint Buffer { get; }

    internal SftpResult(Transfer transfer)
    {
        // A null transfer becomes a FAIL result with Empty type, zero Id and neither List nor
        // Details.
        if (transfer == null)
        {
            Result = CompletionCode.FAIL;
            CommandType = ResultType.Empty;
            IsResumable = false;
            Id = IntPtr.Zero;
            return;
        }

        Result = transfer.result;
        CommandType = Transfer.GetResultType(transfer);
        // Only resumable transfers can report IsResumable, and then only while conflict detection
        // is on.
        if (transfer is TransferResumable resumable)
            IsResumable = resumable.isDetectingConflict;
        else
            IsResumable = false;

        Id = transfer.id;

        switch ( transfer )
        {
            case TransferList list:
            {
                var len = list.listItems.Count;
                List = new ListItem[len];

                for (var idx = 0; idx < len; idx++)
                {
                    var item = list.listItems[idx];
                    List[idx] = new ListItem(item);
                }

                break;
            }
            // A new directory yields exactly one detail: the destination path, marked as a
            // directory, carrying the whole transfer's result.
            case TransferNewDir newdir:
            {
                Details = new TransferItem[1];
                var detail = new TransferItem
                {
                    Name = newdir.destPath,
                    Result = transfer.result,
                    IsDirectory = true,
                };
                Details[0] = detail;
                break;
            }
            case TransferRename or TransferDelete or TransferGet or TransferMove or TransferCopy or TransferPut:
            {
                var multiple = (TransferResumable)transfer;
                var len = multiple.items.Count;
                Details = new TransferItem[len];

                // One detail per source item, in the same order, named by its source path and
                // carrying that item's own result rather than the transfer's.
                for (var index = 0; index < len; index++)
                {
                    var item = multiple.items[index];
                    var detail = new TransferItem
                    {
                        Name = item.sourcePath,
                        Result = item.result,
                        IsDirectory = item.isDirectory,
                    };
                    Details[index] = detail;
                }

                break;
            }
            case TransferCommand command:
                Reply = command.reply;
                break;
            // Unrecognised transfer kinds report Empty, though Result, Id and IsResumable keep the
            // values already copied.
            default:
                CommandType = ResultType.Empty;
                break;
        }
    }

    public class TransferItem: BaseTransferItem
    {
    }

    public struct ListItem: IDaldevelProtocolsResultListItem
    {
        public bool IsBrokenLink { get; private set; }
        public bool IsDirectory { get; private set; }
        public bool IsLink { get; private set; }
        public DateTime LastModified { get; private set; }
        public string Name { get; private set; }
        public long Size { get; private set; }

        /// <summary>
        /// Copies the raw listing fields one to one; FileName becomes Name and Modify becomes
        /// LastModified.
        /// </summary>
        internal ListItem(Core.ListItem raw)
        {
            Name = raw.FileName;
            Size = raw.Size;
            LastModified = raw.Modify;
            IsDirectory = raw.IsDirectory;
            IsLink = raw.IsLink;
            IsBrokenLink = raw.IsBrokenLink;
        }
    }
}
