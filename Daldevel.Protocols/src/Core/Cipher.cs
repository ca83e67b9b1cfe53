/*
 * Defines the common cipher interface and a table of named algorithms. InitWithName looks up a
 * name, creates a fresh instance through its factory and copies the table's block, key, IV, tag
 * and packet sizes onto it; callers then call SetKey before any Compute. The base class passes
 * data through unchanged and rejects the authenticated and length methods, which subclasses such
 * as AesGcmCipher override.
 */
using System;
using System.Buffers.Binary;

namespace Daldevel.Protocols.Core
{
    class Cipher
    {
        public const string DoubleDesCbc = "2DES-CBC";
        /// <summary>
        /// The columns after the factory are blockSize, keySize, ivSize, authSize and packetModulo,
        /// all in bytes. Example: the aes256-gcm row gives 16-byte blocks, a 32-byte key, a 12-byte
        /// nonce and a 16-byte tag. A nonzero authSize is what marks a cipher as authenticated.
        /// </summary>
        private readonly static Definition[] definitions = new Definition[]
        {
            new ("aes128-ctr", () => { return new AesCtrCipher(); }, 16, 16, 16, 0, 16),
            new ("aes192-ctr", () => { return new AesCtrCipher(); }, 16, 24, 16, 0, 16),
            new ("aes256-ctr", () => { return new AesCtrCipher(); }, 16, 32, 16, 0, 16),
            new ("aes128-cbc", () => { return new AesCbcCipher(); }, 16, 16, 16, 0, 16),
            new ("aes192-cbc", () => { return new AesCbcCipher(); }, 16, 24, 16, 0, 16),
            new ("aes256-cbc", () => { return new AesCbcCipher(); }, 16, 32, 16, 0, 16),
            new ("rijndael-cbc@lysator.liu.se", () => { return new AesCbcCipher(); }, 16, 32, 16, 0, 16),
            new ("3des-cbc", () => { return new DesEdeCbcCipher(); }, 8, 24, 8, 0, 8),
            new ("aes128-gcm@openssh.com", () => { return new AesGcmCipher(); }, 16, 16, 12, 16, 16),
            new ("aes256-gcm@openssh.com", () => { return new AesGcmCipher(); }, 16, 32, 12, 16, 16),
            new ("chacha20-poly1305@openssh.com", () => { return new ChachaCipher(); }, 8, 64, 0, 16, 8),
            new ("des-cbc", () => { return new DesCbcCipher(); }, 8, 8, 8, 0, 8),
            new (Cipher.DoubleDesCbc, () => { return new DesEdeCbcCipher(); }, 8, 16, 8, 0, 8),
            new ("arcfour", () => { return new Arc4Cipher(); }, 1, 16, 0, 0, 8),
        };

        public int AuthSize { get; protected set; }
        public int BlockSize { get; protected set; }
        public int IvSize { get; protected set; }
        public int KeySize { get; protected set; }
        public int PacketModulo { get; protected set; }

        /// <summary>
        /// These defaults apply only to instances not built through InitWithName, and AuthSize
        /// stays 0.
        /// </summary>
        public Cipher()
        {
            this.BlockSize = 0;
            this.KeySize = 0;
            this.IvSize = 0;
            this.PacketModulo = 8;
        }

        /// <summary>
        /// Pass-through: copies source into result, which must be at least as long.
        /// </summary>
        public virtual void Compute(Span<byte> result, Span<byte> source)
        {
            source.CopyTo(result);
        }

        public virtual void Compute(uint sequenceNumber, Span<byte> result, Span<byte> source, int aadSize, int cryptedSize)
        {
            throw new Exception("does not support MAC");
        }

        public virtual int GetPacketLength(uint sequenceNumber, Span<byte> data)
        {
            throw new Exception("does not support length");
        }

        /// <summary>
        /// Uses an ordinal, case-sensitive match; an unknown name returns false instead of
        /// throwing.
        /// </summary>
        public static bool IsAuthenticated(String name)
        {
            foreach (Definition definition in definitions)
            { 
                if (String.CompareOrdinal(definition.name, name) == 0)
                {
                    return definition.authSize > 0;
                }
            }
            return false;
        }
        /// <summary>
        /// The first exact ordinal match wins. Each call gets a new instance, so two directions
        /// never share cipher state. Unknown names throw NotSupportedException.
        /// </summary>
        public static Cipher InitWithName(String name)
        {            
            foreach (Definition definition in definitions)
            {
                if (String.CompareOrdinal(definition.name, name) == 0)
                {
                    Cipher cipher = definition.factory();
                    cipher.AuthSize = definition.authSize;
                    cipher.KeySize = definition.keySize;
                    cipher.IvSize = definition.ivSize;
                    cipher.PacketModulo = definition.packetModulo;
                    cipher.BlockSize = definition.blockSize;
                    return cipher;
                }
            }

            throw new NotSupportedException("No cipher matching " + name);
        }

        /// <summary>
        /// No-op in the base class, so pass-through ciphers accept any key.
        /// </summary>
        public virtual void SetKey(Span<byte> key, Span<byte> iv, bool isEncryption)
        {
            ;
        }

        /// <summary>
        /// One table row; it is readonly, so entries cannot change after the static table is built.
        /// </summary>
        readonly struct Definition
        {
            public readonly String name;
            public readonly Func<Cipher> factory;
            public readonly int blockSize;
            public readonly int keySize;
            public readonly int ivSize;
            public readonly int authSize;
            public readonly int packetModulo;

            public Definition(String name, Func<Cipher> factory, int blockSize, int keySize, int ivSize, int authSize, int packetModulo)
            {
                this.name = name;
                this.factory = factory;
                this.blockSize = blockSize;
                this.keySize = keySize;
                this.ivSize = ivSize;
                this.authSize = authSize;
                this.packetModulo = packetModulo;
            }


        }


    }
}
