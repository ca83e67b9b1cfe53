/*
 * Turns a finished Core.Transfer into a read-only result that FtpClient queues for callers. The
 * constructor copies the status, id and resumability, then picks the payload by the concrete
 * transfer type. A listing gives directory entries, a new directory gives one detail, and rename,
 * delete, get, move and put give one detail per item. Callers read entries through List or GetList
 * and per-path outcomes through Details.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.Protocols
{
    public class FtpResult : IDaldevelProtocolsResult
    {
        public struct ListItem : IDaldevelProtocolsResultListItem
        {
            public bool IsBrokenLink { get; private set; }
            public bool IsDirectory { get; private set; }
            public bool IsLink { get; private set; }
            public DateTime LastModified { get; private set; }
            public string Name { get; private set; }
            public long Size { get; private set; }

            internal ListItem(Core.ListItem raw)
            {
                Name = raw.FileName;
                Size = raw.Size;
                LastModified = raw.Modify;
                IsDirectory = raw.IsDirectory;
            }
        }

        public class TransferItem : BaseTransferItem
        {
        }

        public ResultType CommandType { get; }
        public BaseTransferItem[]? Details { get; }
        public ResultType DaldevelProtocolsCommandType => CommandType;
        public IntPtr Id { get; }
        public bool IsResumable { get; }
        public ListItem[]? List { get; }
        public CompletionCode Result { get; }
        internal IntPtr Buffer { get; }

        /// <summary>
        /// Returns an empty array, never null, for results that carry no listing.
        /// </summary>
        public IDaldevelProtocolsResultListItem[] GetList()
        {
            ListItem[]? items = List;
            return items != null
                ? [.. items.OfType<IDaldevelProtocolsResultListItem>()]
                : [];
        }

        internal FtpResult(Core.Transfer? transfer)
        {
            // A null transfer yields a FAIL result with an Empty type and a zero id, so callers
            // still get an object.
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
            // Resumable only when the transfer is a TransferResumable that was detecting a
            // conflict; FtpClient keeps such results registered after collection.
            IsResumable = transfer is Core.TransferResumable rtransfer3 && rtransfer3.isDetectingConflict;
            Id = transfer.id;

            switch (transfer)
            {
                case Core.TransferList transferList:
                    {
                        int itemCount = transferList.listItems.Count;
                        List = new ListItem[itemCount];

                        for (int index = 0; index < itemCount; index++)
                        {
                            Core.ListItem item = transferList.listItems[index];
                            List[index] = new(item);
                        }
                    }
                    break;
                // Connection checks carry neither List nor Details.
                case Core.TransferIsConnected:
                    break;
                case Core.TransferNewDir newDir:
                    {
                        // A new directory is reported as one detail entry holding the target path
                        // and the transfer's overall result.
                        Details = [ new TransferItem() {
                            Name = newDir.destPath,
                            Result = transfer.result,
                            IsDirectory = true
                        }];
                    }
                    break;
                case Core.TransferRename:
                case Core.TransferDelete:
                case Core.TransferGet:
                case Core.TransferMove:
                case Core.TransferPut:
                    {
                        // These five types are cast to TransferResumable, and the cast throws
                        // InvalidCastException for any transfer that is not one.
                        Core.TransferResumable transfer2 = (Core.TransferResumable)transfer;
                        int itemCount = transfer2.items.Count;
                        Details = new TransferItem[itemCount];

                        for (int index = 0; index < itemCount; index++)
                        {
                            Core.Transfer.Item item = transfer2.items[index];

                            // Name is the item's source path, and Result is that item's own
                            // outcome, which can differ from the overall Result.
                            Details[index] = new TransferItem() {
                                Name = item.sourcePath,
                                Result = item.result,
                                IsDirectory = item.isDirectory
                            };
                        }
                    }
                    break;
                default:
                    // Unknown transfer types replace the type from GetResultType with Empty.
                    CommandType = ResultType.Empty;
                    break;
            }
        }
    }
}
