/*
 * Upload from local sources into a remote destination directory.
 */
namespace Daldevel.Protocols.Core
{
    internal class TransferPut : TransferResumable
    {
        public TransferPut(string[] source, string destinationDir, TransferMode mode) : base(source, false, destinationDir, true, mode)
        {
        }
    }
}
