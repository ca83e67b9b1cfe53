using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Gateway for session tool type descriptors.
    /// </summary>
    static class SessionToolTypeManager
    {
        internal static SessionToolConnectionTypeDescriptor[] Descriptors => Kernel.SessionToolTypeService.Descriptors;

        internal static bool IsQuickScriptSupported(Connection connection) => Kernel.SessionToolTypeService.IsQuickScriptSupported(connection);

        /// <summary>
        /// Builds the type id from the connection type and sub type.
        /// </summary>
        internal static string GetTypeID(SessionToolConnectionType connectionType, string subType) => Kernel.SessionToolTypeService.GetTypeID(connectionType, subType);
    }
}
