using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Facade over AddOnService.
    /// </summary>
    internal static class AddOnManager
    {
        /// <summary>
        /// The add-on registered as an entry kind under that id, or null.
        /// </summary>
        public static global::RemoteDesktopManager.AddOn.IAddOnDescriptor GetAddOn(string addOnID)
        {
            return ConnectionTypeManager.Find(ConnectionType.AddOn, addOnID) as global::RemoteDesktopManager.AddOn.IAddOnDescriptor;
        }

        public static string AddOnName(string addOnID)
        {
            return AddOnService.AddOnName(addOnID);
        }

        /// <summary>
        /// What is known of the add-on with that id: its name, and whether it ships with the program. Only the
        /// optional add-ons (IAddOnOptionalInfo.IsIntegratedAddOn) can be marked so, and no add-on is loaded here, so none is.
        /// </summary>
        public static global::RemoteDesktopManager.AddOn.AddOnInfo GetAddOnInfo(System.Guid addOnID)
        {
            return new global::RemoteDesktopManager.AddOn.AddOnInfo(addOnID, AddOnName(addOnID.ToString()), false);
        }
    }
}
