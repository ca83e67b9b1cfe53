using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The tool kinds (macros, scripts, commands) Kernel hands out: every SessionToolConnectionTypeDescriptor of the
    /// core and of this program, as ConnectionTypeService lists the session kinds.
    /// </summary>
    public class SessionToolTypeService : ISessionToolTypeService
    {
        private SessionToolConnectionTypeDescriptor[] descriptors;

        public string ServiceName => "SessionToolTypeService";

        public SessionToolConnectionTypeDescriptor[] Descriptors => descriptors ??= DescriptorLoader.CreateAll<SessionToolConnectionTypeDescriptor>();

        IConnectionTypeDescriptor[] IBaseConnectionTypeService.Descriptors => Descriptors;

        /// <summary>
        /// The kind of that type and subtype (the tool descriptors match on neither by themselves).
        /// </summary>
        public SessionToolConnectionTypeDescriptor Find(SessionToolConnectionType connectionType, string connectionSubType)
            => Descriptors.FirstOrDefault(d => d.ConnectionType == connectionType && string.Equals(d.SubType, connectionSubType ?? string.Empty, System.StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// A tool runs when this build holds its kind and the kind is not removed.
        /// </summary>
        public bool CanExecute(SessionToolConnectionType sessionToolConnectionType)
            => Descriptors.Any(d => d.ConnectionType == sessionToolConnectionType && !d.IsRemoved);

        public MacroScriptToolVisibility GetDefaultVisibility(Connection sessionToolConnection)
            => sessionToolConnection == null ? MacroScriptToolVisibility.Default
                : Find(sessionToolConnection.Tools.ConnectionType, sessionToolConnection.Tools.ConnectionSubType)?.DefaultVisibility ?? MacroScriptToolVisibility.Default;

        /// <summary>
        /// No tool kind of this version says it runs as a quick script (no descriptor or setting names one), so no
        /// entry offers it and no message is built.
        /// </summary>
        public QuickScriptMessage GetQuickScriptMessage(Connection connection) => null;

        public bool IsQuickScriptSupported(Connection connection) => false;

        /// <summary>
        /// The kind's name followed by its subtype, as the other registries build theirs.
        /// </summary>
        public string GetTypeID(SessionToolConnectionType connectionType, string connectionSubType)
            => string.IsNullOrEmpty(connectionSubType) ? connectionType.ToString() : connectionType + connectionSubType;
    }
}
