/*
 * Lists certificate key sizes whose Descriptions give the bit count and algorithm label. The
 * values are positions, not bit counts: K384 is 0 and K16384 is 6.
 */
using System.ComponentModel;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Enumeration that contain the various certificate key size possible
    /// </summary>
    public enum CertificateKeySize
    {
        [Description("384 (ECDsa_P256)")]
        K384,

        [Description("512 (ECDsa_P256)")]
        K512,

        [Description("1024 (Rsa)")]
        K1024,

        [Description("2048 (Rsa)")]
        K2048,

        [Description("4096 (Rsa)")]
        K4096,

        [Description("8192 (Rsa)")]
        K8192,

        [Description("16384 (Rsa)")]
        K16384
    }
}
