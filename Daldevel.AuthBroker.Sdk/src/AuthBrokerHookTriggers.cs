namespace Daldevel.AuthBroker.Sdk;

/// <summary>Hook trigger identifiers understood by the broker runtime.</summary>
public static class AuthBrokerHookTriggers
{
    /// <summary>
    /// DeclarativeHook.On defaults to NavigationCompleted when no trigger is given.
    /// </summary>
    public const string NavigationCompleted = "navigation-completed";
    public const string NavigationStarted = "navigation-started";
    public const string WebMessage = "web-message";
}
