using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// Describes the service used to manage the available Sync type in RDM.
	/// </summary>
    public interface ISyncTypeService : IService
    {
		/// <summary>
		///  Returns an array of all the sync connection type known by the RDM application. 
		///  This includes even Synchronization (sync) event that are not available in the current installation.
		/// </summary>
		SyncTypeDescriptor[] Descriptors { get; }

		/// <summary>
		/// Returns the sync connections.
		/// </summary>
		Connection[] SyncConnections { get; }
		
        /// <summary>
		/// Returns the descriptor for a given connection type and subtype. 
		/// The available sync type depends on your installation and you loaded plugins.
		/// </summary>
		/// <param name="connectionType">The connection type</param>
		/// <param name="connectionSubType">The connection subtype</param>
		/// <returns>If the operation succeeds, the method returns the descriptor for a given connection type and subtype. Otherwise, returns null.</returns>
		SyncTypeDescriptor Find(SyncConnectionType connectionType, string connectionSubType);

		/// <summary>
		/// Returns the type identifier for a given connection type and subtype. 
		/// </summary>
		/// <param name="connectionType">The connection type</param>
		/// <param name="connectionSubType">The connection subtype</param>
		/// <returns>The type identifier for the given connection type and subtype.</returns>
        string GetTypeID(SyncConnectionType connectionType, string connectionSubType);
        
		/// <summary>
		/// Reset the service to empty.
		/// </summary>
		void Reset();
    }
}
