namespace Daldevel.RemoteDesktopManager
{
    public enum ScriptDashboardScriptsMode
    {
        AllEntries,
        AllScripts,
        File,
        NoScript,
        UseSelectedScript,
    }
}
