using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A source of connections to be used in RDM.
    /// </summary>
    public interface IConnectionDataSource
    {
		/// <summary>
		/// Identifies the data source; Name is its label.
		/// </summary>
		Guid ID { get; set; }
		string Name { get; set; }

		/// <summary>The data source's entry store.</summary>
		IConnectionEngine Engine { get; }

		/// <summary>This machine's part of the security provider's configuration (the key file provider's file path).</summary>
		string SecurityProviderClientConfiguration { get; set; }

		Connection[] GetConnections();

		/// <summary>
		/// Nullable result: true, false or null, so callers must handle all three.
		/// </summary>
		bool? SaveConnection(Connection connection);

        bool DeleteConnection(Connection connection);
    }
}
