/*
 * Holds a host name and an auto-refresh flag for a terminal console entry; Clone returns a shallow
 * copy.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.ComponentModel;

    [Serializable]
    public class TerminalConsoleConnection : BaseConnection
    {
        public TerminalConsoleConnection()
        {
            // Host starts empty to match its DefaultValue, so a new instance serializes without
            // it.
            this.Host = string.Empty;
        }

        [DefaultValue(false)]
        public bool AutoRefresh
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Host
        {
            get;
            set;
        }

        public TerminalConsoleConnection Clone()
        {
            var connection = this.MemberwiseClone() as TerminalConsoleConnection;
            return connection;
        }
    }
}
