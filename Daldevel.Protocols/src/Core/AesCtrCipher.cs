/*
 * Supplies AES in counter mode (BouncyCastle's SIC) to BouncyCipher, so encryption and decryption
 * run the same transform.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;

namespace Daldevel.Protocols.Core
{
    internal class AesCtrCipher : BouncyCipher
    {
        protected override IBlockCipher GetCipher() {
            return new SicBlockCipher(new AesEngine());
        }
    }
}
