namespace Daldevel.AuthBroker.Sdk;

/// <summary>
/// Process exit codes returned by the broker.
/// </summary>
public static class AuthBrokerExitCodes
{
    /// <summary>
    /// These exit codes are separate from the error.code strings in AuthBrokerErrorCodes and use
    /// their own numbering.
    /// </summary>
    public const int BadConfig = 4;
    public const int GenericFailure = 1;
    public const int KilledByParent = 3;
    /// <summary>
    /// Zero is the only success value; every other code is a failure of some kind.
    /// </summary>
    public const int Success = 0;
    public const int WindowClosed = 2;
}
