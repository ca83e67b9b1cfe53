namespace PririLix.ILo.Protocol.Handshake;

/// <summary>
/// The status a console channel's login was answered with. v1 servers answer with 0 to 7, v2
/// servers with 80 to 89; 255 is an internal error of either.
/// </summary>
public readonly record struct HandshakeResult(int Result)
{
    public const int V1Success = 0;
    public const int V2Success = 80;

    /// <summary>Another viewer holds the video slot; the session may be shared view-only.</summary>
    public const int V1Busy = 6;
    public const int V2Busy = 88;

    public bool Success => Result is V1Success or V2Success;

    public bool Busy => Result is V1Busy or V2Busy;

    /// <summary>The generation that answered.</summary>
    public ILoGeneration Generation => Result is >= V2Success and < 255 ? ILoGeneration.V2 : ILoGeneration.V1;
}
