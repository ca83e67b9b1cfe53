/*
 * None is -1, so an unset field defaults to AES_128_CBC (0).
 */
namespace Daldevel.Protocols
{
    public enum SshPkcs1Encryption
    {
        AES_128_CBC = 0,
        DES_EDE3_CBC = 1,
        AES_192_CBC = 2,
        AES_256_CBC = 3,
        None = -1
    }
}
