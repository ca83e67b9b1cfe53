namespace Daldevel.Protocols;

/// <summary>
/// Represents a class implementing a result from WebDAV plugin library operations.
/// </summary>
public class WebDavResult : IDaldevelProtocolsResult
{
    internal WebDavResult(Core.Transfer? transfer)
    {
        // A null transfer gives a FAIL result with id zero and neither List nor Details set.
        if (transfer is null)
        {
            Result = CompletionCode.FAIL;
            CommandType = ResultType.Empty;
            IsResumable = false;
            Id = nint.Zero;
            return;
        }
        Result = transfer!.result;
        CommandType = Core.Transfer.GetResultType(transfer);
        // Only resumable transfers that are still detecting conflicts count as resumable. The
        // client keeps their ids mapped after the result is collected.
        IsResumable = transfer is Core.TransferResumable resumable ? resumable.isDetectingConflict : false;
        Id = transfer.id;
        switch (transfer)
        {
            case Core.TransferList list:
                {
                    var count = list.listItems.Count;
                    List = new ListItem[count];
                    for (var i = 0; i < count; i++)
                    {
                        List[i] = new ListItem(list.listItems[i]);
                    }
                    break;
                }
            case Core.TransferIsConnected:
                {
                    // No additional data.
                    break;
                }
            case Core.TransferNewDir newDir:
                {
                    Details = new TransferItem[1];
                    Details[0] = new TransferItem
                    {
                        Name = newDir.destPath,
                        Result = transfer.result,
                        IsDirectory = true
                    };
                    break;
                }
            // Every listed type can be cast to TransferResumable. A type added here that cannot be
            // cast would throw InvalidCastException.
            case Core.TransferRename:
            case Core.TransferDelete:
            case Core.TransferGet:
            case Core.TransferMove:
            case Core.TransferCopy:
            case Core.TransferPut:
                {
                    var transferResumable = (Core.TransferResumable)transfer;
                    {
                        var count = transferResumable.items.Count;
                        Details = new TransferItem[count];
                        for (var i = 0; i < count; i++)
                        {
                            // Each detail uses the item's source path, not its destination.
                            var item = transferResumable.items[i];
                            Details[i] = new TransferItem
                            {
                                Name = item.sourcePath,
                                Result = item.result,
                                IsDirectory = item.isDirectory
                            };
                        }
                    }
                    break;
                }
            default:
                {
                    // Unknown transfer types keep Result and Id but are reported as Empty and
                    // carry neither List nor Details.
                    CommandType = ResultType.Empty;
                    break;
                }
        }
    }

    /// <summary>
    /// Gets the result type. This is used to deserialize the additional data correctly.
    /// </summary>
    public ResultType CommandType { get; }
    /// <summary>
    /// Gets additional details about the transfer.
    /// This is populated for new directory, rename, delete, download, move, copy and upload transfers.
    /// For any transfer type other than those, this will be null.
    /// </summary>
    public BaseTransferItem[] Details { get; } = null!;

    public ResultType DaldevelProtocolsCommandType => CommandType;
    public nint Id { get; }
    /// <summary>
    /// Gets a value indicating whether the transfer is possibly resumable, in which case the transfer id should not be released until the caller is ready to resume or abandon conflict detection / merge handling.
    /// </summary>
    public bool IsResumable { get; }
    /// <summary>
    /// Gets the list item for this instance if the command type is LIST.
    /// <b>This property is null for all command types other than LIST.</b>
    /// </summary>
    public ListItem[] List { get; } = null!;
    /// <summary>
    /// Gets the result of the command.
    /// </summary>
    public CompletionCode Result { get; }
    internal nint Buffer { get; }

    /// <summary>
    /// Returns an empty array instead of null when this is not a LIST result.
    /// </summary>
    public IDaldevelProtocolsResultListItem[] GetList() => List?.OfType<IDaldevelProtocolsResultListItem>().ToArray() ?? [];

    public struct ListItem : IDaldevelProtocolsResultListItem
    {
        /// <summary>
        /// Link flags are never set from the raw item, so IsLink and IsBrokenLink are always false.
        /// </summary>
        internal ListItem(Core.ListItem raw)
        {
            FileName = raw.FileName;
            FileSize = raw.Size;
            LastModified = raw.Modify;
            IsDirectory = raw.IsDirectory;
        }

        public string FileName { get; private set; }
        public long FileSize { get; private set; }
        public bool IsBrokenLink { get; private set; }
        public bool IsDirectory { get; private set; }
        public bool IsLink { get; private set; }
        public DateTime LastModified { get; private set; }
        public readonly string Name => FileName;
        public readonly long Size => FileSize;
    }
    public class TransferItem : BaseTransferItem { }
}
