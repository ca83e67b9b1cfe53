namespace Daldevel.AuthBroker.Sdk;

/// <summary>Built-in sandbox-side capture kinds recognized by the broker runtime.</summary>
public static class AuthBrokerExtractionKinds
{
    /// <summary>
    /// Each value is a kind the broker recognises; an unrecognised kind is the broker's to handle,
    /// not this SDK's.
    /// </summary>
    public const string CookiePresent = "cookie-present";
    public const string CookiesAll = "cookies-all";
    public const string JavaScript = "javascript";
    public const string Message = "message";
    public const string Url = "url";
}
