namespace Daldevel.AuthBroker.Sdk;

/// <summary>Hook outcome directives understood by the broker runtime.</summary>
public static class AuthBrokerHookOutcomes
{
    /// <summary>
    /// Only these two directives are defined; DeclarativeHook.Outcome defaults to Success.
    /// </summary>
    public const string Accumulate = "accumulate";
    public const string Success = "success";
}
