/*
 * String type identifiers the broker attaches to events it sends to the host, covering logging,
 * navigation, readiness and results.
 */
namespace Daldevel.AuthBroker.Sdk;

/// <summary>Type identifiers for broker-to-host events.</summary>
public static class AuthBrokerEventNames
{
    public const string Log = "log";
    public const string Navigated = "navigated";
    public const string Navigating = "navigating";
    public const string Ready = "ready";
    public const string Result = "result";
}
