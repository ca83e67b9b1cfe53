namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The ciphers the SSH key generator offers for a PKCS#1 private key; None writes it
    /// unencrypted.
    /// </summary>
    public enum SSHPkcs1EncryptionType
    {
        None,
        Aes128Cbc,
    }
}
