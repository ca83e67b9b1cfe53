/*
 * Declares user name and domain helpers: detect, ensure, extract or trim a domain, split a user
 * name into both parts, and look up a full name.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IDomainService : IService
	{
		bool ContainsDomain(string username);
		string EnsureDomain(string userName, string domain);
		string GetDomain(string userName);
		string GetUserFullName(string domain, string username);
		bool SplitDomainAndUserName(string userName, out string splitUserName, out string splitDomain);
		string TrimDomain(string userName);
	}
}
