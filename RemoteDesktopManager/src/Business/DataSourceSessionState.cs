/*
 * Holds login credentials for one data source, keyed by an upper-cased id.
 */
using System.Security;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class DataSourceSessionState
	{
		public DataSourceSessionState(string dataSourceId)
		{
			// Ids differing only in case end up equal, e.g. "ab1" becomes "AB1"; a null id throws.
			DataSourceId = dataSourceId.ToUpperInvariant();
		}

		public DataSourceSessionState(string dataSourceId, string userName, string domain, SecureString password) :this (dataSourceId)
		{
			Domain = domain;
			Password = password;
			UserName = userName;
		}

		public string DataSourceId { get; private set; }
		
		public string Domain { get; set; }

		public SecureString Password { get; set; }

		public string UserName { get; set; }
	}
}
