namespace Daldevel.Protocols.Core;

/// <summary>
/// SHA-1 with a 20-byte digest.
/// </summary>
internal class Sha1 : Hash
{
    private System.Security.Cryptography.SHA1? hash;

    public override int Size => 20;

    /// <inheritdoc />
    public override void Init()
    {
        // A fresh hasher is created on every Init, so nothing carries over from a previous run.
        hash?.Dispose();
        hash = System.Security.Cryptography.SHA1.Create();
        hash.Initialize();
    }

    /// <inheritdoc />
    public override void Update(ReadOnlySpan<byte> data)
    {
        // Throws if Init was never called.
        ArgumentNullException.ThrowIfNull(this.hash);

        hash.TransformBlock(data.ToArray(), 0, data.Length, null, 0);
    }

    /// <inheritdoc />
    public override byte[] Finish()
    {
        ArgumentNullException.ThrowIfNull(this.hash);

        // The instance is not cleared after Finish. Call Init again before reusing it.
        hash.TransformFinalBlock([], 0, 0);

        return hash.Hash ?? throw new Exception();
    }

    /// <summary>
    /// Uses the System's cryptographic libraries to generate a hash from data
    /// </summary>
    /// <param name="data">The data to get a SHA1 hash for</param>
    /// <returns>The SHA1 hash</returns>
    public override byte[] Compute(ReadOnlySpan<byte> data)
    {
        // A one-shot static hash that does not touch the incremental state.
        return System.Security.Cryptography.SHA1.HashData(data);
    }
}
