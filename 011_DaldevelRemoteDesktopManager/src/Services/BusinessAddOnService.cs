namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's add-on service, reached through BusinessManager.AddOnService.
    /// </summary>
    public class BusinessAddOnService
    {
    }
}
