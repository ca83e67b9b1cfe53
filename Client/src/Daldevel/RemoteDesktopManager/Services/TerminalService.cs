/*
 * Exposes terminal operations as a named service by forwarding each call to
 * DaldevelTerminalManager, and keeps no state of its own.
 */
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class TerminalService : ITerminalService, IService
    {
        /// <summary>
        /// Fixed name under which the service identifies itself.
        /// </summary>
        public string ServiceName => "TerminalService";

        /// <summary>
        /// Builds the SSH algorithm set from the four list strings. Parsing is left to
        /// DaldevelTerminalManager.
        /// </summary>
        public SshAlgorithms SshAlgorithmList(string cipherList, string hostKeyList, string kexList, string macList)
        {
            return DaldevelTerminalManager.SshAlgorithmList(cipherList, hostKeyList, kexList, macList);
        }

        /// <summary>
        /// Passes null as DaldevelTerminalManager's second argument and hands over the engine,
        /// prompt and parameters unchanged.
        /// </summary>
        public void OnInteractive(ConnectionEngine engine, Interactive interactive, TerminalInteractiveParameters parameters)
        {
            DaldevelTerminalManager.OnInteractive(engine, null, interactive, parameters);
        }
    }
}
