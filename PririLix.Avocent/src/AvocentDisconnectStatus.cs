using System;

namespace PririLix.Avocent;

/// <summary>
/// why avocent asked us to shut down.
/// </summary>
public sealed class AvocentDisconnectStatus
{
    internal AvocentDisconnectStatus(byte rawReason)
    {
        RawReason = rawReason;
        // An unknown code leaves Reason null while RawReason still holds the byte, so codes
        // outside this enum can still be logged or compared.
        Reason = Enum.IsDefined(typeof(AvocentDisconnectReason), rawReason)
            ? (AvocentDisconnectReason)rawReason
            : null;
    }

    /// <summary>the decoded reason, or <see langword="null"/> for a code this library doesn't know.</summary>
    public AvocentDisconnectReason? Reason { get; }

    /// <summary>the raw avocent reason code, always present.</summary>
    public byte RawReason { get; }
}
