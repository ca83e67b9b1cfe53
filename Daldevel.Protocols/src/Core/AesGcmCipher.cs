/*
 * Runs AES-GCM one packet at a time. SetKey stores the key, the direction and a private copy of
 * the 12-byte nonce. Each Compute call re-initialises GCM with the current nonce and then advances
 * it. Nonce bytes 0 to 3 stay fixed, while bytes 4 to 11 act as a big-endian counter, so every
 * completed call moves on to the next nonce.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using System;

namespace Daldevel.Protocols.Core
{
    internal class AesGcmCipher : Cipher
    {
        /// <summary>
        /// Reused across packets; Init resets it before each use.
        /// </summary>
        private readonly GcmBlockCipher cipher;

        /// <summary>
        /// These three fields are set only by SetKey and stay null until then, which both Compute
        /// overloads check.
        /// </summary>
        private bool isEncryption = false;
        private byte[] iv = null;
        private KeyParameter keyParam = null;

        public AesGcmCipher() : base()
        {
            AesEngine engine = new AesEngine();
            this.cipher = new GcmBlockCipher(engine);
        }

        public override void Compute(Span<byte> result, Span<byte> source)
        {
            // The buffer is AuthSize bytes longer than source, and the extra bytes are left zero.
            byte[] inputCopy = new byte[source.Length + this.AuthSize];
            source.CopyTo(inputCopy);
            // Runs only after SetKey and only for decryption; otherwise it throws.
            if (iv == null || keyParam == null || isEncryption)
            {
                throw new Exception();
            }
            // The tag size is given in bits, so an AuthSize of 16 bytes becomes 128.
            AeadParameters parameters = new AeadParameters(keyParam, AuthSize * 8, iv, null);
            cipher.Init(isEncryption, parameters);
            cipher.ProcessBytes(inputCopy, result);

            // Increments nonce bytes 11 down to 4 with carry. Example: a nonce ending 00 FF
            // becomes 01 00. If all eight bytes are FF they wrap to zero, and the loop stops at
            // index 3, leaving bytes 0 to 3 untouched.
            int index = 11;
            do {
                this.iv[index]++;
                if (this.iv[index] != 0)
                {
                    break;
                }
                index--;
            } while (index >= 4);
        }

        public override void Compute(uint sequenceNumber, Span<byte> result, Span<byte> source, int aadSize, int cryptedSize)
        {
            if (iv == null || keyParam == null) {
                throw new Exception();
            }
            // When decrypting, the tag follows the ciphertext in source, so it is fed in as well
            // and checked by DoFinal. When encrypting, DoFinal writes the tag after the ciphertext
            // in result.
            if (!isEncryption)
            {
                cryptedSize += AuthSize;
            }
            AeadParameters parameters = new AeadParameters(keyParam, AuthSize * 8, iv, null);
            cipher.Init(isEncryption, parameters);
            // The first aadSize bytes are authenticated but not encrypted, and they are copied to
            // result unchanged.
            cipher.ProcessAadBytes(source.Slice(0, aadSize));

            source.Slice(0, aadSize).CopyTo(result);
            int length = cipher.ProcessBytes(source.Slice(aadSize, cryptedSize), result.Slice(aadSize));                        
            // On decryption, a tag mismatch makes DoFinal throw, so the nonce is not advanced for
            // that packet.
            cipher.DoFinal(result.Slice(aadSize+length));
            int index = 11;
            do
            {
                this.iv[index]++;
                if (this.iv[index] != 0)
                {
                    break;
                }
                index--;
            } while (index >= 4);            
        }

        /// <summary>
        /// The length field travels as plain associated data, so it can be read before any
        /// decryption.
        /// </summary>
        public override int GetPacketLength(uint sequenceNumber, Span<byte> data)
        {
            return data.Unpack32(0);
        }

        public override void SetKey(Span<byte> key, Span<byte> iv, bool isEncryption)
        {
            this.isEncryption = isEncryption;
            this.keyParam = new KeyParameter(key);
            // Copied because Compute increments the nonce in place.
            this.iv = iv.ToArray();
        }
    }
}
