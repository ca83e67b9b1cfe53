using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's variable service, reached through BusinessManager.VariableService.
    /// </summary>
    public class BusinessVariableService : IBusinessVariableService
    {
        public string ExpandVariables(string value) => VariableManager.ExpandVariables(value);
    }
}
