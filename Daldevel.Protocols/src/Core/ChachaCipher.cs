/*
 * Encrypts, decrypts and authenticates packets with two ChaCha keys and a Poly1305 tag, using the
 * packet sequence number as the 8-byte nonce. The upper half of the 64-byte key drives k1 over the
 * leading aadSize bytes, which GetPacketLength can decrypt on their own. The lower half drives k2,
 * whose first keystream block yields the one-time MAC key and whose later blocks cover the
 * payload. The nonce and scratch arrays are shared fields reused by each call, so calls on one
 * instance must not overlap.
 */
using System;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Security;

namespace Daldevel.Protocols.Core
{
    internal class ChachaCipher : Cipher
    {
        bool isEncryption;
        KeyParameter keyParam1;
        KeyParameter keyParam2;

        ChaChaEngine k1 = new ChaChaEngine();
        _ChaChaEngine k2 = new _ChaChaEngine();
        Poly1305 mac = new Poly1305();

        byte[] nonce = new byte[8];
        byte[] buffer = new byte[4];
        byte[] tempKey = new byte[64];
        byte[] verify = new byte[16];

        public override void SetKey(Span<byte> key, Span<byte> iv, bool isEncryption)
        {
            if (key.Length != 64)
                throw new Exception();

            keyParam1 = new KeyParameter(key.Slice(32));
            keyParam2 = new KeyParameter(key.Slice(0, 32));
            this.isEncryption = isEncryption;
        }
        public override void Compute(Span<byte> result, Span<byte> source)
        {
            // Only for decryption: it decrypts source with the payload key under the nonce for
            // sequence number 0, starting from block 1, and checks no tag.
            if (keyParam1 == null || keyParam2 == null || isEncryption)
                throw new Exception();

            nonce.AsSpan().Pack64(0, 0);
            var parameters = new ParametersWithIV(keyParam2, nonce);
            k2.Init(isEncryption, parameters);
            k2._AdvanceCounter();
            k2.ProcessBytes(source, result);
        }
        public override void Compute(uint sequenceNumber, Span<byte> result, Span<byte> source, int aadSize, int cryptedSize)
        {
            if (keyParam1 == null || keyParam2 == null)
                throw new Exception();

            nonce.AsSpan().Pack64(0, sequenceNumber);

            var parameters = new ParametersWithIV(keyParam1, nonce);
            k1.Init(isEncryption, parameters);
            k1.ProcessBytes(source.Slice(0, aadSize), result.Slice(0, aadSize));

            parameters = new ParametersWithIV(keyParam2, nonce);
            k2.Init(isEncryption, parameters);
            // Block 0 is drawn into tempKey and the counter is moved past it, so the payload
            // keystream starts at block 1 and never reuses the MAC key bytes.
            k2._GenerateKeyStream(tempKey);
            k2._AdvanceCounter();
            k2.ProcessBytes(source.Slice(aadSize, cryptedSize), result.Slice(aadSize));

            var tempKeyParam = new KeyParameter(tempKey.AsSpan(0, 32));
            mac.Init(tempKeyParam);
            if (isEncryption)
            {
                mac.BlockUpdate(result.Slice(0, aadSize + cryptedSize));
                mac.DoFinal(result.Slice(aadSize + cryptedSize));
            }
            else
            {
                mac.BlockUpdate(source.Slice(0, aadSize + cryptedSize));
                mac.DoFinal(verify);
                // The tag is computed over the received ciphertext. SequenceCompareTo also
                // compares lengths, so source must end exactly at the 16-byte tag. result already
                // holds the decrypted bytes when this throws, so callers must discard it on
                // failure.
                if (verify.AsSpan().SequenceCompareTo(source.Slice(aadSize + cryptedSize)) != 0)
                {
                    throw new Exception("MAC failed");
                }
            }
        }
        public override int GetPacketLength(uint sequenceNumber, Span<byte> data)
        {
            // Decrypts only the 4 length bytes with the header key for this sequence number, so
            // the size is known before the rest of the packet arrives.
            nonce.AsSpan().Pack64(0, sequenceNumber);

            var parameters = new ParametersWithIV(keyParam1, nonce);
            k1.Init(isEncryption, parameters);
            k1.ProcessBytes(data.Slice(0, 4), buffer);
            return buffer.AsSpan().Unpack32(0);
        }

        /// <summary>
        /// Exposes the engine's protected keystream block generation and counter advance.
        /// </summary>
        class _ChaChaEngine : ChaChaEngine
        {

            public void _AdvanceCounter()
            {
                AdvanceCounter();
            }
            public void _GenerateKeyStream(byte[] output)
            {
                GenerateKeyStream(output);
            }
        }
    }
}
