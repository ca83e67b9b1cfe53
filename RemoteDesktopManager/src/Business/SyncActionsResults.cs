using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Represents a bundle of sync results retrieved from different sync sources.
	/// </summary>
	public class SyncActionsResults
	{
        /// <summary>
        /// Every array starts out empty rather than null, so readers can enumerate the results
        /// without a null check.
        /// </summary>
        public Connection[] AddedItemIDConnections = Array.Empty<Connection>();

		/// <summary>
		/// Gets or sets the entities to be deleted.
		/// </summary>
		public Connection[] DeletedConnections = Array.Empty<Connection>();

		/// <summary>
		/// Gets or sets the expired connections.
		/// </summary>
		public Connection[] ExpiredConnections = Array.Empty<Connection>();

		/// <summary>
		/// Gets or sets the entities to be moved to another node.
		/// </summary>
		public Connection[] MovedConnections = Array.Empty<Connection>();

		/// <summary>
		/// Gets or sets the new entities.
		/// </summary>
		public Connection[] NewConnections = Array.Empty<Connection>();

		/// <summary>
		/// Gets or sets the updated entities.
		/// </summary>
		public Connection[] UpdatedConnections = Array.Empty<Connection>();
	}
}
