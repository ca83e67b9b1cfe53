/*
 * New-directory request. TrimEnd removes every trailing slash, so "/" becomes an empty path.
 */
namespace Daldevel.Protocols.Core
{
    internal class TransferNewDir : Transfer
    {
        public readonly string destPath;

        public TransferNewDir(string newDir)
        {
            destPath = newDir.TrimEnd('/');
        }
    }
}
