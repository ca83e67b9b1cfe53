using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The synchronizer kinds Kernel hands out (every SyncTypeDescriptor class of the core and of this program with a
    /// constructor taking nothing), and the data source's synchronizer entries, kept until the data source's cache is
    /// reset (ConnectionManager.ResetCache).
    /// </summary>
    public class SyncTypeService : ISyncTypeService
    {
        private SyncTypeDescriptor[] descriptors;
        private Connection[] syncConnections;

        public string ServiceName => "SyncTypeService";

        public SyncTypeDescriptor[] Descriptors => descriptors ??= DescriptorLoader.CreateAll<SyncTypeDescriptor>();

        public Connection[] SyncConnections => syncConnections ??= EngineCurrencyManager.DataSourceEngine?.Sync ?? [];

        public SyncTypeDescriptor Find(SyncConnectionType connectionType, string connectionSubType)
            => Descriptors.FirstOrDefault(d => d.IsOfType(connectionType, connectionSubType));

        /// <summary>
        /// The kind's name followed by its subtype, as the other registries build theirs.
        /// </summary>
        public string GetTypeID(SyncConnectionType connectionType, string connectionSubType)
            => string.IsNullOrEmpty(connectionSubType) ? connectionType.ToString() : connectionType + connectionSubType;

        public void Reset() => syncConnections = null;
    }
}
