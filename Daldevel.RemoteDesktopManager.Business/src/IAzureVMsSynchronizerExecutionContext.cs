using Daldevel.RemoteDesktopManager.Business.Synchronizers;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Host services the Azure VMs synchronizer uses: those of every synchronizer and the Azure sign-in's.
/// </summary>
public interface IAzureVMsSynchronizerExecutionContext : ISynchronizerExecutionContext, IAzureAuthenticatorExecutionContext
{
}
