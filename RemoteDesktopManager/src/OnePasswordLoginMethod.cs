namespace Daldevel.RemoteDesktopManager
{
    public enum OnePasswordLoginMethod
    {
        Default,
        Credentials,
        Email,
        Password,
        ServiceAccount,
        ServiceAccountToken,
        UsernameAndPassword,
        UsernamePasswordSecretKey,
    }
}
