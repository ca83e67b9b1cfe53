namespace Daldevel.AuthBroker.Sdk;

/// <summary>Shared hook pattern tokens.</summary>
public static class AuthBrokerHookPatterns
{
    /// <summary>
    /// A single asterisk is the wildcard token shared by hook patterns.
    /// </summary>
    public const string MatchAny = "*";
}
