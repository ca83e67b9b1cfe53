namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Whether a private key file is protected by a passphrase; Unknown until the key is read.
    /// </summary>
    public enum SSHKeyCrypted
    {
        Unknown,
        Yes,
        No,
        Crypted = Yes,
        NotCrypted = No,
    }
}
