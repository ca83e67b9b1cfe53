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

        /// <summary>
        /// A copy of the tool whose settings (its command line, script, ...) carry the target's values for their
        /// variables.
        /// </summary>
        internal static Connection Prepare(Connection sessionTool, Connection connection)
            => VariableManager.ApplyVariables(false, false, sessionTool, otherVariablesSource: connection);

        /// <summary>
        /// Runs the tool through the runner of its type against the target (null when the type has no runner
        /// or its runner's custom parameters abort the run).
        /// </summary>
        internal static global::RemoteDesktopManager.AddOn.ToolExecuteResult Run(Connection sessionTool, Connection connection)
        {
            var runner = Kernel.SessionToolTypeService.Find(sessionTool.Tools.ConnectionType, sessionTool.Tools.ConnectionSubType)?.CreateRunner();
            if (runner == null || !runner.PrepareCustomParameters(sessionTool))
                return null;

            return runner.Execute(sessionTool, connection);
        }
    }
}
