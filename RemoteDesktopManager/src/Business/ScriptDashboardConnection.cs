using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a script dashboard entry: which shared and system scripts it lists.
    /// </summary>
    [Serializable]
    public class ScriptDashboardConnection : BaseConnection
    {
        public bool IncludeSharedVaultEntries { get; set; }

        public bool IncludeSystemVaultEntries { get; set; }

        /// <summary>
        /// The local folder whose scripts the dashboard lists.
        /// </summary>
        public string LocaFolder { get; set; }

        public bool IncludeUserVaultEntries { get; set; }

        public ScriptDashboardScriptsMode SharedScriptsMode { get; set; }

        public ScriptDashboardScriptsMode SystemScriptsMode { get; set; }

        public string[] SharedScriptsIDs { get; set; } = Array.Empty<string>();

        public string[] SystemScriptsIDs { get; set; } = Array.Empty<string>();

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public ScriptDashboardConnection Copy()
        {
            return ((ScriptDashboardConnection)this.MemberwiseClone());
        }
    }
}
