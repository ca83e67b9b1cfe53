/*
 * Deletes remote source items, with an empty destination and normal mode.
 */
namespace Daldevel.Protocols.Core
{
    internal class TransferDelete : TransferResumable
    {
        public TransferDelete(string[] source) : base(source, true, string.Empty, false, TransferMode.TRANSFER_MODE_NORMAL)
        {
        }
    }
}
