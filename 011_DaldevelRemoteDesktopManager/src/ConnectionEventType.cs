namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionEventType
    {
        None,
        Script,
        CommandLine,
        PromptMessage,
        MacroScript,
        PowerShell,
        CopyToClipboard,
    }
}
