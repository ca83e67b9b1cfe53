namespace Daldevel.RemoteDesktopManager
{
    public enum UserEntityPasswordFormat
    {
        Hashed,
        HashedWithUserNamePostfix,
        IdentityV1,
        IdentityV2,
        Unhashed,
    }
}
