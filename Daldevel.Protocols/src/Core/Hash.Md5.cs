/*
 * Adapts the platform MD5 to the Hash contract: Init opens an incremental digest, Update feeds it,
 * and Finish returns the 16-byte result and discards the state, so Init must run again before
 * further Updates; Compute is a separate one-shot path.
 */
using System.Security.Cryptography;

namespace Daldevel.Protocols.Core;

internal class Md5(): Hash
{
    public override int Size => 16;

    private MD5? hash;

    public override void Init()
    {
        hash?.Dispose();
        hash = MD5.Create();
        hash.Initialize();
    }

    public override void Update(ReadOnlySpan<byte> data)
    {
        ArgumentNullException.ThrowIfNull(this.hash);
        // TransformBlock takes an array, so each span is copied before hashing.
        hash.TransformBlock(data.ToArray(), 0, data.Length, null, 0);
    }

    public override byte[] Finish()
    {
        // Throws if Init has not run since the last Finish.
        ArgumentNullException.ThrowIfNull(this.hash);
        hash.TransformFinalBlock([], 0, 0);
        var result = hash.Hash ?? throw new Exception();
        hash.Dispose();
        hash = null;
        return result;
    }

    public override byte[] Compute(ReadOnlySpan<byte> data)
    {
        return MD5.HashData(data);
    }
}
