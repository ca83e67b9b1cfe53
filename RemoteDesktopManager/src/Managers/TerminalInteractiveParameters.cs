using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What a terminal's interactive prompt (passphrase, password, one-time code) is answered from:
    /// the private key the session opened with, the entry, and whether the authentication is typed
    /// in the terminal itself.
    /// </summary>
    public class TerminalInteractiveParameters
    {
        public string KeyData { get; set; }

        public Connection Connection { get; set; }

        public bool IsAuthOnTerminal { get; set; }
    }
}
