/*
 * Converts a Core.Transfer into a result object. The constructor copies the completion code,
 * result type, id and resumable flag, then fills at most one of List, Details or Reply according
 * to the transfer's runtime type. A null transfer yields a FAIL result of type Empty with no
 * payload. GetList returns List through the interface type, or an empty array when no listing was
 * produced.
 */
using System;
using System.Linq;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols;

public class ScpResult : IDaldevelProtocolsResult
{
    public struct ListItem : IDaldevelProtocolsResultListItem
    {
        public string Name { get; private set; }
        public long Size { get; private set; }
        public DateTime LastModified { get; private set; }
        public bool IsDirectory { get; private set; }
        public bool IsLink { get; private set; }
        public bool IsBrokenLink { get; private set; }

        /// <summary>
        /// Copies the raw entry field by field; the raw Modify time becomes LastModified.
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
    
    public class TransferItem : BaseTransferItem
    { }

    public ResultType CommandType { get; }
    public BaseTransferItem[]? Details { get; }
    public ResultType DaldevelProtocolsCommandType => CommandType;
    public IntPtr Id { get; }
    internal IntPtr Buffer { get; }
    public bool IsResumable { get; }
    public ListItem[]? List { get; }
    public CompletionCode Result { get; }
    public string? Reply { get; }
    
    internal ScpResult(Core.Transfer? transfer)
    {
        if (transfer == null)
        {
            Result = CompletionCode.FAIL;
            CommandType = ResultType.Empty;
            IsResumable = false;
            Id = IntPtr.Zero;
            return;
        }

        Result = transfer.result;
        CommandType = Core.Transfer.GetResultType(transfer);
        var transferResumable = transfer as Core.TransferResumable;
        // False both for transfers that are not resumable and for resumable ones that are not
        // detecting conflicts.
        IsResumable = transferResumable is { isDetectingConflict: true };
        Id = transfer.id;
        
        switch (transfer)
        {
            case TransferList tl:
            {
                var size = tl.listItems.Count;
                List = new ListItem[size];
                for (var i = 0; i < size; i++)
                {
                    var raw = tl.listItems[i];
                    List[i] = new ListItem(raw);
                }
                break;
            }
            case TransferNewDir newDir:
            {
                // A new-directory result is a single item named by the destination path, always
                // flagged as a directory and carrying the transfer's overall result.
                Details = [new TransferItem
                {
                    Name = newDir.destPath,
                    Result = transfer.result,
                    IsDirectory = true,
                }];
                break;
            }
            case TransferRename:
            case TransferDelete:
            case TransferGet:
            case TransferMove:
            case TransferCopy:
            case TransferPut:
            {
                // The direct cast requires all six of these transfer types to derive from
                // Core.TransferResumable; any that did not would throw InvalidCastException here.
                transferResumable = (Core.TransferResumable)transfer;
                var size = transferResumable.items.Count;
                Details = new TransferItem[size];
                for (var i = 0; i < size; i++)
                {
                    var raw = transferResumable.items[i];
                    // Each item is named by its source path, so for a rename or move Name holds
                    // the old path.
                    Details[i] =  new TransferItem
                    {
                        Name = raw.sourcePath,
                        Result = raw.result,
                        IsDirectory = raw.isDirectory,
                    };
                }
                break;
            }
            case TransferCommand tr:
                Reply = tr.reply;
                break;
            default:
                // Unrecognised transfer types are reported as Empty, overriding GetResultType,
                // while Result and Id still come from the transfer.
                CommandType = ResultType.Empty;
                break;
        }
    }

    public IDaldevelProtocolsResultListItem[] GetList()
    {
        // OfType boxes each ListItem struct as the interface, so a listing of 3 entries gives an
        // array of 3.
        return List is null ? [] : List.OfType<IDaldevelProtocolsResultListItem>().ToArray();
    }
}
