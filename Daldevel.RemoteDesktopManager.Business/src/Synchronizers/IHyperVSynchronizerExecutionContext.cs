namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Host services the Hyper-V synchronizer adds: the machines of the host the entry names.
    /// </summary>
    public interface IHyperVSynchronizerExecutionContext : ISynchronizerExecutionContext
    {
        IHyperVVirtualMachine[] GetVirtualMachines(Connection syncConnection);

        /// <summary>A machine of the Hyper-V host: its ID (Name), display name and resolved address.</summary>
        public interface IHyperVVirtualMachine
        {
            string Name { get; }
            string ElementName { get; }
            string ResolvedIp { get; }
            bool IsVirtual { get; }
        }
    }
}
