/*
 * Builds an SSH target from a user, a host text and a port. The host text may itself carry a user
 * and port, as "user@host:port" or "user@host", which then override the arguments. Fields are set
 * only by the two factories, and HostAddress falls back to HostName unless a gateway address was
 * given.
 */
using System.Text.RegularExpressions;

namespace Daldevel.Protocols;

public class SshDestination
{
    private string? user;
    private string? hostName;
    private string? hostAddress;
    private int port;

    public string? User => user;

    public string? HostName => hostName;

    public string? HostAddress => hostAddress ?? hostName;

    public int Port => port;

    private SshDestination()
    {
    }


    /// <summary>
    /// HostName and the user come from parsing hostReal, while HostAddress reports hostAddress
    /// instead of the parsed name.
    /// </summary>
    public static SshDestination FromSshGatewayCreds(string? user, string hostAddress, int port, string? hostReal)
    {
        var sd = FromSshCreds(user, hostReal, port);
        sd.hostAddress = hostAddress;
        return sd;
    }

    public static SshDestination FromSshCreds(string? user, string? host, int port)
    {
        SshDestination sshDestination = new SshDestination
        {
            port = port,
            user = user
        };

        host = host?.Trim();

        // With a null or blank host, only the user and port arguments are kept and HostName stays
        // null.
        if (String.IsNullOrEmpty(host))
            return sshDestination;

        // "bob@srv:2222" gives user bob, host srv and port 2222. The host part cannot contain '@',
        // so "a@b@c:22" gives user "a@b".
        Match match = Regex.Match(host, @"^(.+?)@([^@]+?):(\d+)$");

        if (match.Success)
        {
            sshDestination.user = match.Groups[1].Value;
            sshDestination.hostName = match.Groups[2].Value;
            sshDestination.port = int.Parse(match.Groups[3].Value);
            return sshDestination;
        }
            
        // "bob@srv" sets the user and host and keeps the port argument.
        match = Regex.Match(host, @"^(.+?)@([^@]+)$");

        if (match.Success)
        {
            sshDestination.user = match.Groups[1].Value;
            sshDestination.hostName = match.Groups[2].Value;
            return sshDestination;
        }
            
        // Text with no '@' is taken whole, so "srv:2222" becomes the host name and the port
        // argument is kept.
        sshDestination.hostName = host;
        return sshDestination;
    }
}
