namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The ciphers the SSH key generator offers for a PKCS#8 private key; None writes it
    /// unencrypted.
    /// </summary>
    public enum SSHPkcs8EncryptionType
    {
        None,
        Aes256Gcm,
        Camellia128cbc,
        Camellia256cbc,
        Aes128Gcm,
    }
}
