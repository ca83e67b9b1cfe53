/*
 * Shares keying and a block loop among the block-mode ciphers; each subclass only picks its engine
 * and mode through GetCipher. Chaining or counter state persists between Compute calls, so
 * consecutive calls continue one stream.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using System;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Base for some bouncy cipher modes
    /// </summary>
    abstract class BouncyCipher : Cipher
    {
        protected IBlockCipher cipher;

        protected abstract IBlockCipher GetCipher();

        public BouncyCipher() : base()
        {
            // GetCipher runs inside the base constructor, before any derived constructor body, so
            // an override must not depend on derived fields.
            this.cipher = GetCipher();
        }

        public override void Compute(Span<byte> result, Span<byte> source)
        {
            // Processes whole blocks only, so source length must be a multiple of the block size
            // or the last Slice throws. Example: 32 bytes at block size 16 gives calls at offsets
            // 0 and 16.
            int blockSize = cipher.GetBlockSize();
            int offset = 0;
            while (offset < source.Length)
            {
                cipher.ProcessBlock(source.Slice(offset, blockSize), result.Slice(offset, blockSize));
                offset += blockSize;
            }
        }

        public override void SetKey(Span<byte> key, Span<byte> iv, bool isEncryption)
        {            
            cipher.Init(isEncryption, new ParametersWithIV(new KeyParameter(key), iv));
        }
    }
}
