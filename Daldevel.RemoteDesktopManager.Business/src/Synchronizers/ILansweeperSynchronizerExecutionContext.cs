namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Host services the Lansweeper synchronizer adds: the identity code its API calls sign with.
    /// </summary>
    public interface ILansweeperSynchronizerExecutionContext : ISynchronizerExecutionContext
    {
        string GetUserIdentityCode();
    }
}
