/*
 * Key type and key format both use -1 for UNKNOWN. As a result, default(SshKeyType) is DSA and
 * default(SshKeyFormat) is PUTTY, not UNKNOWN.
 */
namespace Daldevel.Protocols;

public enum SshKeyType
{
    UNKNOWN = -1,
    DSA = 0,
    RSA = 1,
    ECDSA = 2,
    ED25519 = 3
}

internal enum SshKeyFormat
{
    UNKNOWN = -1,
    PUTTY = 0,
    OPEN_SSH = 1,
    PKCS1_PEM = 2,
    PKCS8_PEM = 3,
    PUBLIC = 4,
    PUBLIC_OPEN_SSH = 5,
    PUBLIC_BLOB = 6,
    PUBLIC_PKCS1_PEM = 7,
    PUBLIC_PKCS8_PEM = 8,
    CERTIFICATE = 9,
}
