/*
 * Supplies single DES in CBC mode to BouncyCipher, which handles the keying and the block loop.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;

namespace Daldevel.Protocols.Core
{
    class DesCbcCipher : BouncyCipher
    {
        protected override IBlockCipher GetCipher()
        {
            return new CbcBlockCipher(new DesEngine());
        }
    }
}
