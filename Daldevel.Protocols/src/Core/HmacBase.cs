/*
 * Implements HMAC over a Hash, hashing a 4-byte sequence number ahead of the message. SetKey must
 * run before Compute: it builds the inner and outer padded keys, and Compute runs the two hash
 * passes and truncates to MacSize. Subclasses choose the hash and its block length through
 * GetHash.
 */
namespace Daldevel.Protocols.Core;

internal abstract class HmacBase: Hmac
{
    private readonly Hash hash;
    private readonly byte[] innerPad;
    private readonly byte[] outerPad;

    /// <summary>
    /// Called from the base constructor, so overrides must not rely on subclass fields; the return
    /// value sizes both pads.
    /// </summary>
    protected abstract int GetHash(out Hash hash);
    private readonly byte[] sequenceBuffer = new byte[4];

    public HmacBase()
    {
        int padLength = GetHash(out hash);
        innerPad = new byte[padLength];
        outerPad = new byte[padLength];
    }

    public override void SetKey(Span<byte> key)
    {
        // Keys shorter than the digest are rejected, and keys longer than the block are hashed
        // down to digest size.
        if (key.Length < hash.Size)
            throw new ArgumentException("Key is too short");

        Array.Fill(innerPad, (byte)0);
        Array.Fill(outerPad, (byte)0);
        if (key.Length > innerPad.Length)
        {
            byte[] hashedKey = hash.Compute(key);
            Array.Copy(hashedKey, innerPad, hash.Size);
            Array.Copy(hashedKey, outerPad, hash.Size);
        }
        else
        {
            key.CopyTo(innerPad);
            key.CopyTo(outerPad);
        }

        // The pads stay block-sized, so zero bytes past the key are XORed too.
        for (int i = 0; i < innerPad.Length; i++)
        {
            innerPad[i] ^= 0x36;
            outerPad[i] ^= 0x5C;
        }
    }

    public override void Compute(Span<byte> output, uint sequenceNumber, Span<byte> data)
    {
        sequenceBuffer.AsSpan().Pack32(0, (int)sequenceNumber);

        hash.Init();
        hash.Update(innerPad);
        hash.Update(sequenceBuffer);
        hash.Update(data);
        byte[] innerHash = hash.Finish();

        hash.Init();
        hash.Update(outerPad);
        hash.Update(innerHash);
        // output must hold MacSize bytes; for example, hmac-md5-96 copies the first 12 of 16
        // bytes.
        hash.Finish().AsSpan(0, MacSize).CopyTo(output);
    }
}

internal class HmacSha1: HmacBase
{
    protected override int GetHash(out Hash hash)
    {
        hash = new Sha1();
        // 64 is the SHA-1 block length in bytes, not its 20-byte digest.
        return 64;
    }
}

internal class HmacSha256: HmacBase
{
    protected override int GetHash(out Hash hash)
    {
        hash = new Sha256();
        return 64;
    }
}

internal class HmacSha512: HmacBase
{
    protected override int GetHash(out Hash hash)
    {
        hash = new Sha512();
        // SHA-512 uses a 128-byte block, twice the others.
        return 128;
    }
}

internal class HmacMd5: HmacBase
{
    protected override int GetHash(out Hash hash)
    {
        hash = new Md5();
        return 64;
    }
}
