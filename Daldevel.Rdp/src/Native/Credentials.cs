namespace Daldevel.Rdp.Native;

/// <summary>
/// A user name and domain as they are handed to the engine.
/// </summary>
internal sealed class Credentials
{
    private Credentials(string username, string domain)
    {
        Username = username;
        Domain = domain;
    }

    public string Username { get; }

    public string Domain { get; }

    /// <summary>
    /// None passes both values through. Mstsc reads the user name the way mstsc does: a
    /// "DOMAIN\user" name is split at its first backslash and that domain replaces the one given;
    /// any other name, a "user@domain" one included, is kept whole with the given domain.
    /// </summary>
    public static Credentials Parse(string username, string domain, CredentialParsingBehaviour behaviour)
    {
        if (behaviour == CredentialParsingBehaviour.Mstsc && username != null)
        {
            var separator = username.IndexOf('\\');
            if (separator >= 0)
            {
                return new Credentials(username.Substring(separator + 1), username.Substring(0, separator));
            }
        }

        return new Credentials(username, domain);
    }
}
