namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// One step of a database upgrade: the script that brings the schema to Version.
    /// </summary>
    public class DatabaseUpgradeAction
    {
        public DatabaseUpgradeAction(int version, string script)
        {
            this.Version = version;
            this.Script = script;
        }

        public int Version { get; }

        public string Script { get; }
    }
}
