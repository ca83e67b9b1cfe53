/*
 * Rename of one remote item to a new name within its own folder.
 */
namespace Daldevel.Protocols.Core
{
    internal class TransferRename : TransferResumable
    {
        public TransferRename(string oldpath, string newName, TransferMode mode) : base(oldpath, newName)
        {
        }
    }
}
