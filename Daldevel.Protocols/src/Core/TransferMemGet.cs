/*
 * Download of one remote path into a stream. The stream's Length at construction sets both the
 * item size and the total size.
 */
using System.IO;

namespace Daldevel.Protocols.Core
{
    internal class TransferMemGet : TransferResumable
    {
        public readonly Stream stream;

        public TransferMemGet(Stream buffer, string sourcePath) : base([sourcePath], true, string.Empty, false, TransferMode.TRANSFER_MODE_NORMAL)
        {
            stream = buffer;
            items[0].size = buffer.Length;
            size = buffer.Length;
        }
    }
}
