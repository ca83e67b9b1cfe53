namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalAlgorithmSupportMode
    {
        Default,
        Custom,
        Customized,
        Manual,
        Override,
        Script,
        Select,
        UseGlobalSetting,
    }
}
