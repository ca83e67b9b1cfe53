/*
 * Copy where both the source items and the destination directory are remote.
 */
namespace Daldevel.Protocols.Core
{
    internal class TransferCopy : TransferResumable
    {
        public TransferCopy(string[] source, string destinationDir, TransferMode mode) : base(source, true, destinationDir, true, mode)
        {
        }
    }
}
