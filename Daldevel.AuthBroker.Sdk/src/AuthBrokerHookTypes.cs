namespace Daldevel.AuthBroker.Sdk;

/// <summary>Hook matcher type identifiers understood by the broker runtime.</summary>
public static class AuthBrokerHookTypes
{
    public const string UrlMatch = "url-match";
}
