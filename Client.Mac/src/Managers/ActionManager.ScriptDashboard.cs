namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The script dashboard's New script (EmbeddedScriptDashboardViewController.Add, which first selects the vault of
    /// engine): a session tool, the kind of entry that runs a script, macro or tool, added in group through the entry
    /// editor, as Add does.
    /// </summary>
    public static partial class ActionManager
    {
        public static bool AddScript(ConnectionEngine engine, string group)
            => AddConnection(new Business.Connection { ConnectionType = ConnectionType.SessionTool, Group = group }, true);
    }
}
