/*
 * Contract exposing a connection data source together with the readable and writable Duo settings:
 * API hostname, integration key, secret key and username.
 */
using Daldevel.RemoteDesktopManager;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public interface IConnectionDataSourceModel
	{
		Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource DataSource { get; }

		string DuoApiHostname
		{
			get;
			set;
		}

		string DuoIntegrationKey
		{
			get;
			set;
		}

		string DuoSecretKey
		{
			get;
			set;
		}

		string DuoUsername
		{
			get;
			set;
		}

	}
}
