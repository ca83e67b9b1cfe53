namespace Daldevel.RemoteDesktopManager
{
    public enum SSHKeyFileKind
    {
        None,
        Unknown,
        Primary,
        PrivateKey,
        Public,
        PublicKey,
    }
}
