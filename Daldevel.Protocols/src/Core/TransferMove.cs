/*
 * Move where both the source items and the destination directory are remote.
 */
namespace Daldevel.Protocols.Core
{
    internal class TransferMove : TransferResumable
    {
        public TransferMove(string[] source, string destinationDir, TransferMode mode) : base(source, true, destinationDir, true, mode)
        {
        }
    }
}
