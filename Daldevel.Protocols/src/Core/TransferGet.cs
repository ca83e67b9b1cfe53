/*
 * Download from remote to local, either many items into a directory or the first source to one
 * local path.
 */
namespace Daldevel.Protocols.Core
{
    internal class TransferGet : TransferResumable
    {
        public TransferGet(string[] source, string destinationDir, TransferMode mode) : base(source, true, destinationDir, false, mode)
        {
        }

        public TransferGet(string[] source, string destPath) : base(source, destPath)
        {
        }
    }
}
