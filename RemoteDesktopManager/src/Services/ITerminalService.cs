/*
 * Builds an SshAlgorithms set from four list strings: ciphers, host keys, key exchanges and MACs.
 */
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITerminalService : IService
    {
        SshAlgorithms SshAlgorithmList(string cipherList, string hostKeyList, string kexList, string macList);
    }
}
