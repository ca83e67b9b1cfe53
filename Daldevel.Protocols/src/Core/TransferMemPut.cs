/*
 * Upload of a byte array to one remote path. The array length sets both the total size and the
 * item size.
 */
namespace Daldevel.Protocols.Core
{
    internal class TransferMemPut : TransferResumable
    {
        public readonly byte[] buffer;

        public TransferMemPut(string destPath, byte[] buffer) : base(destPath)
        {
            this.buffer = buffer;
            size = buffer.Length;
            items[0].size = buffer.Length;
        }
    }
}
