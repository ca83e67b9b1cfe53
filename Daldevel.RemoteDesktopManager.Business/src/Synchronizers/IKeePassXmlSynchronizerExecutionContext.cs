using Daldevel.RemoteDesktopManager.Business.Importers;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Host services the KeePass XML synchronizer uses: those of every synchronizer and of the KeePass XML importer it runs.
    /// </summary>
    public interface IKeePassXmlSynchronizerExecutionContext : ISynchronizerExecutionContext, IKeePassXmlImporterExecutionContext
    {
    }
}
