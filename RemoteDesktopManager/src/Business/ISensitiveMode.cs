namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Marks the settings objects that hold sensitive values (CustomSecurity, with the user's account
    /// settings). No member of it is called in this version.
    /// </summary>
    public interface ISensitiveMode
    {
    }
}
