namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Host services the EC2 synchronizer uses (those of every synchronizer).
    /// </summary>
    public interface IEC2SynchronizerExecutionContext : ISynchronizerExecutionContext, IAwsSynchronizerManagerExecutionContext
    {
    }
}
