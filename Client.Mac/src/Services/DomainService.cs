using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The domain service Kernel hands out: user-name and domain handling, done by DomainManager.
    /// </summary>
    public class DomainService : IDomainService
    {
        public string ServiceName => "DomainService";

        public bool ContainsDomain(string username) => DomainManager.ContainsDomain(username);

        public string EnsureDomain(string userName, string domain) => DomainManager.EnsureDomain(userName, domain);

        public string GetDomain(string userName) => DomainManager.GetDomain(userName);

        public string GetUserFullName(string domain, string username) => DomainManager.GetUserFullName(domain, username);

        public bool SplitDomainAndUserName(string userName, out string splitUserName, out string splitDomain) => DomainManager.SplitDomainAndUserName(userName, out splitUserName, out splitDomain);

        public string TrimDomain(string userName) => DomainManager.TrimDomain(userName);
    }
}
