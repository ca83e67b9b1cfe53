/*
 * Picks an HMAC by its negotiated algorithm name: InitWithName scans a fixed table, builds the
 * matching subclass and stamps it with MAC length, key length and the encrypt-then-MAC flag. The
 * base SetKey and Compute do nothing, so subclasses supply the work.
 */
using System;

namespace Daldevel.Protocols.Core;

internal class Hmac
{
    public int MacSize { get; private set; }
    public int KeySize { get; private set; }
    public bool IsEtm { get; private set; }

    public static Hmac InitWithName(string name)
    {
        foreach (var def in definitions)
        {
            // Exact, case-sensitive match; an unknown name falls through to the exception.
            if (string.CompareOrdinal(def.name, name) == 0)
            {
                var hmac = def.factory();
                hmac.MacSize = def.macSize;
                hmac.KeySize = def.keySize;
                hmac.IsEtm = def.isEtm;
                return hmac;
            }
        }

        throw new Exception("No hmac matching " + name);
    }

    public virtual void SetKey(Span<byte> key) { }
    public virtual void Compute(Span<byte> output, uint sequenceNumber, Span<byte> data) { }

    /// <summary>
    /// Each entry gives name, factory, MAC length, key length and encrypt-then-MAC flag; "-96"
    /// names keep the full key but truncate output, for example hmac-sha1-96 uses a 20-byte key and
    /// a 12-byte MAC.
    /// </summary>
    private static readonly Definition[] definitions = [
        new("hmac-sha2-256-etm@openssh.com", () => new HmacSha256(), 32, 32, true),
        new("hmac-sha2-512-etm@openssh.com", () => new HmacSha512(), 64, 64, true),
        new("hmac-sha1-etm@openssh.com", () => new HmacSha1(), 20, 20, true),
        new("hmac-sha2-256", () => new HmacSha256(), 32, 32, false),
        new("hmac-sha2-512", () => new HmacSha512(), 64, 64, false),
        new("hmac-sha1", () => new HmacSha1(), 20, 20, false),
        new("hmac-sha1-96-etm@openssh.com", () => new HmacSha1(), 12, 20, true),
        new("hmac-md5-etm@openssh.com", () => new HmacMd5(), 16, 16, true),
        new("hmac-md5-96-etm@openssh.com", () => new HmacMd5(), 12, 16, true),
        new("hmac-sha1-96", () => new HmacSha1(), 12, 20, false),
        new("hmac-md5", () => new HmacMd5(), 16, 16, false),
        new("hmac-md5-96", () => new HmacMd5(), 12, 16, false)
    ];

    private struct Definition
    {
        public readonly string name;
        public readonly Func<Hmac> factory;
        public readonly int macSize;
        public readonly int keySize;
        public readonly bool isEtm;

        public Definition(string name, Func<Hmac> factory, int macSize, int keySize, bool isEtm)
        {
            this.name = name;
            this.factory = factory;
            this.macSize = macSize;
            this.keySize = keySize;
            this.isEtm = isEtm;
        }
    }
}
