namespace Daldevel.RemoteDesktopManager
{
    public enum SecretServerTwoFactorMode
    {
        None,
        RadiusPassword,
    }
}
