namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The logged user's ID as the role checks and access requests take it: a string.
    /// </summary>
    public static class SecurityManagerUserInfoValue
    {
        extension(SecurityManager)
        {
            public static string UserInfoIDValue => SecurityManager.UserInfoID?.ToString();
        }
    }
}
