namespace Daldevel.Protocols
{
    /// <summary>
    /// Numbered from 100, apart from the PKCS#1 values.
    /// </summary>
    public enum SshPkcs8Encryption
    {
        MD5_DES = 100,
        SHA1_DES = 101,
        SHA1_RC4_128 = 102,
        SHA1_3DES = 103,
        SHA1_2DES = 104
    }
}
