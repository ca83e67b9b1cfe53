using Org.BouncyCastle.Crypto.Digests;

namespace Daldevel.Protocols.Core;

/// <summary>
/// SHA-256 with a 32-byte digest. The incremental steps use BouncyCastle.
/// </summary>
internal class Sha256 : Hash
{
    private Sha256Digest? hash;

    public override int Size => 32;

    /// <inheritdoc />
    public override void Init()
    {
        hash = new Sha256Digest();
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
    /// <param name="data">The data to get a SHA256 hash for</param>
    /// <returns>A SHA256 hash</returns>
    public override byte[] Compute(ReadOnlySpan<byte> data)
    {
        // A one-shot hash through the platform library, independent of the incremental state.
        return System.Security.Cryptography.SHA256.HashData(data);
    }
}
