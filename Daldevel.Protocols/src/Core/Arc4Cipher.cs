/*
 * Wraps BouncyCastle's RC4 stream engine. SetKey initialises it once, and Compute then transforms
 * any number of bytes, with the keystream carrying on from one call to the next.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using System;

namespace Daldevel.Protocols.Core
{
    internal class Arc4Cipher : Cipher
    {
        private readonly RC4Engine cipher;

        public Arc4Cipher() : base() {
            this.cipher = new RC4Engine();
        }

        public override void Compute(Span<byte> result, Span<byte> source)
        {            
            cipher.ProcessBytes(source, result);
        }

        public override void SetKey(Span<byte> key, Span<byte> iv, bool isEncryption)
        {
            // An empty iv keys the engine with the key alone; otherwise the key and iv are passed
            // together.
            if (iv.Length == 0)
            {
                cipher.Init(isEncryption, new KeyParameter(key));
            }
            else
            {
                cipher.Init(isEncryption, new ParametersWithIV(new KeyParameter(key), iv));
            }
            
        }

    }
}
