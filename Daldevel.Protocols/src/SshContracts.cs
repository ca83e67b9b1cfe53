/*
 * Three option enums. In SshAgentType, AUTO equals PAGEANT (0), so the two cannot be told apart at
 * runtime.
 */
namespace Daldevel.Protocols
{
    public enum SshAgentType
    {
        PAGEANT = 0,
        OPENSSH = 1,
        DUAL = 2,
        // Pageant alone on Windows, OpenSSH elsewhere.
        AUTO = PAGEANT
    }

    public enum SshFingerprintType
    {
        MD5 = 0,
        SHA1 = 1,
        SHA256 = 2,
        /// <summary>
        /// These mixed-case names alias the uppercase ones, so Enum.Parse on either spelling yields
        /// the same value.
        /// </summary>
        Md5 = MD5,
        Sha1 = SHA1,
        Sha256 = SHA256
    }

    public enum SetSmartCardCertificateMethod
    {
        CAPI = 0,
        PKCS = 1,
        AUTO = 2
    }
}
