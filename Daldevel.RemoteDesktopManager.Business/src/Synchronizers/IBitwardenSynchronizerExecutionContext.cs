namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Host services the Bitwarden synchronizer adds: the Bitwarden client's, and tagging the entries it creates.
    /// </summary>
    public interface IBitwardenSynchronizerExecutionContext : ISynchronizerExecutionContext, IBitwardenManagerExecutionContext
    {
        void AddTag(string tag, Connection connection);
    }
}
