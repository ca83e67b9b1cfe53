namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's variable service, reached through BusinessManager.VariableService.
    /// </summary>
    public class BusinessVariableService
    {
    }
}
