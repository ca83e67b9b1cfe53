/*
 * Declares the compare types, numbered implicitly from Default at 0 to RegexAndRequestUrl at 22.
 */
namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum BrowserExtensionLinkerCompareType
    {
        Default,
        RegexDomain,
        RegexURL,
        Domain,
        Exact,
        RegexHost,
        HostAndPort,
        StartsWith,
        Equal,
        None,
        Base,
        RegularExpression,
        RegularExpressionAscii,
        MatchRegEx,
        ContainRegEx,
        Regex,
        RegexStartsWith,
        MatchHostname,
        RegexUrlAndUsername,
        ContainedRegex,
        FullRegex,
        NoValidation,
        RegexAndRequestUrl,
        /// <summary>
        /// RegexUrl is an alias of RegexURL, and both hold 2, so parsing either name gives the same
        /// value.
        /// </summary>
        RegexUrl = RegexURL,
    }
}
