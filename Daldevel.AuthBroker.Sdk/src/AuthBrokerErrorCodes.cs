namespace Daldevel.AuthBroker.Sdk;

/// <summary>Values for the <c>error.code</c> field set on failed authentications.</summary>
public static class AuthBrokerErrorCodes
{
    /// <summary>
    /// Values are sent verbatim as error.code, so changing one breaks any host that matches on the
    /// old string.
    /// </summary>
    public const string BadConfig = "bad-config";
    public const string HookFailure = "hook-failure";
    public const string NavigationError = "navigation-error";
    /// <summary>
    /// The broker can set any of these codes, so hosts should tolerate codes they do not recognise.
    /// </summary>
    public const string SpawnFailed = "spawn-failed";
    public const string Timeout = "timeout";
    public const string UserCancelled = "user-cancelled";
}
