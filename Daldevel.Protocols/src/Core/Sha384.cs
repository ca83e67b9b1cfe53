using Org.BouncyCastle.Crypto.Digests;

namespace Daldevel.Protocols.Core;

/// <summary>
/// SHA-384 with a 48-byte digest. The incremental steps use BouncyCastle.
/// </summary>
internal class Sha384 : Hash
{
    private Sha384Digest? hash;

    public override int Size => 48;

    /// <inheritdoc />
    public override void Init()
    {
        hash = new Sha384Digest();
        hash.Reset();
    }

    /// <inheritdoc />
    public override void Update(ReadOnlySpan<byte> data)
    {
        ArgumentNullException.ThrowIfNull(this.hash);
        hash.BlockUpdate(data);
    }

    /// <inheritdoc />
    public override byte[] Finish()
    {
        ArgumentNullException.ThrowIfNull(this.hash);

        byte[] hashBytes = new byte[Size];

        hash.DoFinal(hashBytes);

        // The digest is dropped after finishing, so Update or Finish without a new Init will
        // throw.
        hash = null;

        return hashBytes;
    }

    /// <summary>
    /// Uses the System cryptographic libraries for a fast path to generate a hash.
    /// </summary>
    /// <param name="data">The data to get a SHA384 hash for</param>
    /// <returns>A SHA384 hash</returns>
    public override byte[] Compute(ReadOnlySpan<byte> data)
    {
        // A one-shot hash through the platform library, independent of the incremental state.
        return System.Security.Cryptography.SHA384.HashData(data);
    }
}
