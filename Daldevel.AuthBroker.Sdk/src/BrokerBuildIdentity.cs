namespace Daldevel.AuthBroker.Sdk;

// Replaced with the packaging team identifier at build time. The checked-in value is empty so the
// SDK compiles when that step is skipped.
internal static class BrokerBuildIdentity
{
    /// <summary>
    /// An empty value makes ResolveExpectedTeamIdentifier fall back to the host's own codesign
    /// team.
    /// </summary>
    public const string ExpectedTeamIdentifier = "";
}
