/*
 * Holds one remote path with its slash terminator removed, and whether that path named a
 * directory.
 */
namespace Daldevel.Protocols.Core
{
    internal class TransferIsConnected : Transfer
    {
        public string destPath;
        public bool isDirectory = false;

        public TransferIsConnected(string item)
        {
            destPath = item.RemoveSlashTerminator(true, out isDirectory);
        }
    }
}
