using Daldevel.IronVnc;

namespace PririLix.IronVnc.Core;

/// <summary>
/// One <c>Step</c> call's outcome: <paramref name="BytesWritten"/> is the number of bytes the
/// handshake wants sent onward, and <paramref name="Output"/> is the materialized buffer holding
/// them, copied before the engine's own scratch buffer is released.
/// </summary>
internal readonly record struct IntelAmtHandshakeStep(int BytesWritten, byte[] Output);

/// <summary>
/// Production adapter over <c>AmtHandshake</c>, kept behind the internal
/// <see cref="IIntelAmtHandshake"/> seam so tests can drive the orchestration with
/// deterministic frames without any native calls.
/// </summary>
internal sealed class IronVncIntelAmtHandshake : IIntelAmtHandshake
{
    private readonly AmtHandshake handshake;

    internal IronVncIntelAmtHandshake(AmtHandshake handshake) => this.handshake = handshake;

    public bool IsDone => this.handshake.IsDone;

    public int? FindFrameLength(byte[] input)
    {
        var length = this.handshake.FindFrameLength(input);
        if (!length.IsSome())
            return null;

        var value = length.Unwrap().ToUInt64();
        // Too large a length is reported as invalid data rather than an OverflowException from the
        // cast.
        if (value > int.MaxValue)
            throw new InvalidDataException($"The Intel AMT handshake frame length {value} exceeds the supported size.");
        return checked((int)value);
    }

    public IntelAmtHandshakeStep Step(byte[] input)
    {
        // The target buffer is freed when this method returns, so its contents are cloned into the
        // result.
        using var target = WriteBuf.New();
        var bytesWritten = this.handshake.Step(input, target);
        // A count above int.MaxValue cannot describe a managed array, so it is rejected as invalid
        // data.
        if (bytesWritten > int.MaxValue)
            throw new InvalidDataException($"The Intel AMT handshake produced an invalid byte count of {bytesWritten}.");
        return new IntelAmtHandshakeStep(checked((int)bytesWritten), target.Filled().Clone());
    }
}
