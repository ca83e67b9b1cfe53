/*
 * Terminal service that reports its service name and passes the four SSH algorithm list strings
 * unchanged to DaldevelTerminalManager, returning its result.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class TerminalService : ITerminalService, IService
    {
        public string ServiceName => "TerminalService";

        public SshAlgorithms SshAlgorithmList(
            string cipherList,
            string hostKeyList,
            string kexList,
            string macList)
        {
            return DaldevelTerminalManager.SshAlgorithmList(cipherList, hostKeyList, kexList, macList);
        }
    }
}
