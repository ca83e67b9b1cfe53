using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's add-on service, reached through BusinessManager.AddOnService.
    /// </summary>
    public class BusinessAddOnService : IBusinessAddOnService
    {
        public virtual global::RemoteDesktopManager.AddOn.IAddOnDescriptor Find(string subConnectionType) => ConnectionTypeManager.Find(ConnectionType.AddOn, subConnectionType) as global::RemoteDesktopManager.AddOn.IAddOnDescriptor;
    }
}
