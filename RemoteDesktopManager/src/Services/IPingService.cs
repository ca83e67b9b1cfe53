/*
 * Checks reachability. It tests whether connections, URLs and hosts are online, resolves host
 * names and IPs, and validates IP strings. It can wake a connection, and it checks alternate
 * hosts, returning a string rather than a bool.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IPingService : IService
	{
		bool HasActiveInternetConnection { get; }

		string LocalIP { get; }

		bool CanCheckIsOnline(Connection connection);

		string GetHostName(string host, bool showErrorMessage);

		bool IsOnline(IsOnlineParameter parameters);

		string IsOnlineAlternateHostList(Connection connection, IEnumerable<string> alternateHostList, PingConnectionMethod method);

		bool IsUrlOnline(string url);

		bool IsValidIP(string fromIp);

		string ResolveHostIP(string host);

		bool WakeUp(Connection connection);
	}
}
