/*
 * Turns a finished Core transfer into the public result. The result code, type and id are copied,
 * and for Get and Move transfers each item's source path, result and directory flag becomes one
 * TransferItem, in the same order. Any other transfer kind gets CommandType Empty and no details.
 * A null transfer becomes a FAIL result with id 0. GetList returns an empty array whenever List is
 * null.
 */
using System;
using System.Linq;

using Daldevel.Protocols.Core;

namespace Daldevel.Protocols
{
    public class TftpResult : IDaldevelProtocolsResult
    {
		public struct ListItem : IDaldevelProtocolsResultListItem
        {
            /// <summary>
            /// Only the name, size, modification time and directory flag are copied; IsLink and
            /// IsBrokenLink keep their default of false.
            /// </summary>
            internal ListItem(Core.ListItem raw)
            {
                Name = raw.FileName;
                Size = raw.Size;
                LastModified = raw.Modify;
                IsDirectory = raw.IsDirectory;
            }

            public bool IsBrokenLink { get; private set; }

            public bool IsDirectory { get; private set; }

            public bool IsLink { get; private set; }

            public DateTime LastModified { get; private set; }

            public string Name { get; private set; }

            public long Size { get; private set; }
        }

        public class TransferItem : BaseTransferItem
        {
	
        }

        public ResultType CommandType { get; }

        public BaseTransferItem[]? Details { get; }

		/// <summary>
		/// Same value as CommandType, exposed under the interface's name.
		/// </summary>
		public ResultType DaldevelProtocolsCommandType => CommandType;

        public nint Id { get; }

        public ListItem[]? List { get; }

        public CompletionCode Result { get; }

		internal nint Buffer { get; }

		internal TftpResult(Core.Transfer transfer)
        {
            // Details stays null in this case, as it does for unmatched transfer kinds.
            if (transfer == null)
            {
                Result = CompletionCode.FAIL;
                CommandType = ResultType.Empty;
                Id = 0;
                return;
            }

            // GetResultType runs here, but its answer is replaced below for kinds other than Get
            // and Move.
            Result = transfer.result;
			CommandType = Core.Transfer.GetResultType(transfer);
            Id = transfer.id;

            // Details[i] matches items[i]. An empty item list gives an empty array, not null.
            if (transfer is Core.TransferGet get)
            {
                int count = get.items.Count;

                Details = new TransferItem[count];

                for(int i = 0; i < count; ++i)
                {
                    Core.Transfer.Item item = get.items[i];

                    TransferItem newItem = new TransferItem
                    {
                        Name = item.sourcePath,
                        Result = item.result,
                        IsDirectory = item.isDirectory,
                    };

                    Details[i] = newItem;
                }
            }
            else if (transfer is Core.TransferMove move)
            {
                int count = move.items.Count;

                Details = new TransferItem[count];

                for (int i = 0; i < count; ++i)
                {
                    Core.Transfer.Item item = move.items[i];

                    TransferItem newItem = new TransferItem
                    {
                        Name = item.sourcePath,
                        Result = item.result,
                        IsDirectory = item.isDirectory,
                    };

                    Details[i] = newItem;
                }

            }
            else
            {
                CommandType = ResultType.Empty;
            }
        }

		public IDaldevelProtocolsResultListItem[] GetList()
		{
			ListItem[]? listItems = this.List;

			if (listItems == null)
			{
				return Array.Empty<IDaldevelProtocolsResultListItem>();
			}

			// OfType boxes each ListItem struct into the interface type. Every element qualifies,
			// so the result has the same length as List.
			return listItems.OfType<IDaldevelProtocolsResultListItem>().ToArray();
		}
	}
}
