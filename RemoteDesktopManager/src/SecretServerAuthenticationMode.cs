namespace Daldevel.RemoteDesktopManager
{
    public enum SecretServerAuthenticationMode
    {
        OAuth,
    }
}
