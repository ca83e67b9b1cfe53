namespace Daldevel.Protocols.Core;

/// <summary>
/// Incremental hash. The usual order is Init, then any number of Update calls, then Finish. Compute
/// does all three in one call.
/// </summary>
internal abstract class Hash
{
    public abstract int Size { get; }

    /// <summary>
    /// Initializes the internal state. Needs to be called on a new instance or after finishing under a generate/finish
    /// call.
    /// </summary>
    public abstract void Init();

    /// <summary>
    /// Adds new data to update the internal representation of the hash.
    /// </summary>
    /// <param name="data">The data to update. </param>
    public abstract void Update(ReadOnlySpan<byte> data);

    /// <summary>
    /// Finalizes the current hash and returns the value.
    /// </summary>
    /// <returns>The core hash</returns>
    public abstract byte[] Finish();

    /// <summary>
    /// Computes the whole hash from <paramref name="data"/>
    /// </summary>
    /// <param name="data">The data to calculate a hash for</param>
    /// <returns>The hash for <paramref name="data"/></returns>
    public virtual byte[] Compute(ReadOnlySpan<byte> data)
    {
        // Compute resets the state first, so any partial Update data from before is dropped.
        Init();
        Update(data);

        return Finish();
    }
}
