namespace PririLix.IronVnc.Core;

internal interface IIntelAmtHandshake
{
    /// <summary>
    /// True once the handshake has no further steps to run.
    /// </summary>
    bool IsDone { get; }

    /// Total frame length to expect for this step, if it cannot be derived by prefix.
    int? FindFrameLength(byte[] input);

    /// <summary>
    /// Advances the handshake by one step using a complete input frame.
    /// </summary>
    IntelAmtHandshakeStep Step(byte[] input);
}
