namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What a session tool's credentials are prepared for; it decides the PAM application context.
    /// None and Unspecified are other names of Unknown.
    /// </summary>
    public enum SessionToolsPrepareCredentialsContext
    {
        Unknown,
        Macro,
        Script,
        Cli,
        MacroContext,
        MacroScriptTool,
        SessionConnectionUIOnly,
        Link,
        None = Unknown,
        Unspecified = Unknown,
    }
}
