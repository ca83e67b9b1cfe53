using System;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Host services the VMware synchronizer adds: entry lookup and the console kind of an entry.
    /// </summary>
    public interface IVMWareSynchronizerExecutionContext : ISynchronizerExecutionContext
    {
        Connection FindConnection(Guid id);

        VMWareConsoleType GetVMWareConsoleType(Connection connection);
    }
}
