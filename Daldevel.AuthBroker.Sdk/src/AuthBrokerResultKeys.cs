namespace Daldevel.AuthBroker.Sdk;

/// <summary>Reserved result keys that the broker injects explicitly.</summary>
public static class AuthBrokerResultKeys
{
    /// <summary>
    /// The double underscore prefix keeps this reserved key apart from names a hook chooses through
    /// HookExtraction.As.
    /// </summary>
    public const string Cookies = "__cookies";
}
