/*
 * Members are numbered from 100 and None is -1. An unset field therefore holds 0, which names no
 * member.
 */
namespace Daldevel.Protocols
{
    public enum SshPkcs8Encryption
    {
        MD5_DES = 100,
        SHA1_DES = 101,
        SHA1_RC4_128 = 102,
        SHA1_3DES = 103,
        SHA1_2DES = 104,
        None = -1,
        Aes128gcmOpenssh = 105,
        Aes256gcmOpenssh = 106,
        Camellia128cbcOpenssh = 107,
        Camellia256cbcOpenssh = 108
    }
}
