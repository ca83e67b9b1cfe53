namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Host services the Active Directory synchronizer uses (those of every synchronizer).
    /// </summary>
    public interface IActiveDirectorySynchronizerExecutionContext : ISynchronizerExecutionContext, IActiveDirectoryManagerExecutionContext
    {
    }
}
