
namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The base a front end's add-on service derives from to take BusinessManager.AddOnService (ServiceInitializer
    /// sets it): the core's service, whose Find is virtual.
    /// </summary>
    public abstract class BusinessAddOnServiceBase : BusinessAddOnService
    {
    }
}
