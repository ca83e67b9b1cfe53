namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Values of UserSecurity.UserType (an int column): 0 is a user, 1 a role.
    /// </summary>
    public static class SecurityUserType
    {
        public const int User = 0;

        public const int Role = 1;
    }
}
