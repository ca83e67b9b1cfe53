namespace Daldevel.NativeSessions;

/// <summary>
/// The outcome of IRDPSession.Connect: ErrorCode is the engine's code when Succesful is false.
/// </summary>
public class RDPConnectionResult
{
    public bool Succesful { get; set; }

    public int ErrorCode { get; set; }
}
