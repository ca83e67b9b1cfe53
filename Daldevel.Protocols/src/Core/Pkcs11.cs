using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// A PKCS#11 provider library: the certificates and keys of its tokens, and signing with a
    /// token's key. Pkcs11Windows and Pkcs11Unix differ in the width of the library's integers.
    /// </summary>
    internal abstract class Pkcs11
    {
        public abstract void GetCertificates(List<X509Certificate2> certificates);

        public abstract void GetKeys(List<PublicKey> keys);

        /// <summary>
        /// The library the provider was opened from.
        /// </summary>
        public string Path { get; protected set; }

        public abstract void Open(string providerPath);

        public abstract Task<byte[]> SignAsync(ulong slotId, byte[] keyId, SshKeyType keyType, byte[] data);
    }
}
