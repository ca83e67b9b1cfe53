namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a web entry's browser session is kept: Default follows the global option.
    /// </summary>
    public enum WebPrivateSessionMode
    {
        Default,
        Disabled,
        Enabled,
        NonPersistent,
        InsecureSingleInstance,
        SameAsUrl,
        NotSet,
    }
}
