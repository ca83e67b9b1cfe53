using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The connection override service Kernel hands out: local and user overrides of entries, kept by ConnectionOverrideManager.
    /// </summary>
    public class ConnectionOverrideService : IConnectionOverrideService
    {
        public string ServiceName => "ConnectionOverrideService";

        public BaseConnectionOverride[] ConnectionLocalOverrides => ConnectionOverrideManager.ConnectionLocalOverrides;

        public string ConnectionUserOverridesSaverString
        {
            get => ConnectionOverrideManager.ConnectionUserOverridesSaverString;
            set => ConnectionOverrideManager.ConnectionUserOverridesSaverString = value;
        }

        public void AddConnectionOverride(Connection connection, BaseConnectionOverride connectionOverride, OverrideMode overrideMode) => ConnectionOverrideManager.AddConnectionOverride(connection, connectionOverride, overrideMode);

        public void ApplyOverride(Connection connection, OverrideMode mode, bool applyCredentials = true) => ConnectionOverrideManager.ApplyOverride(connection, mode, applyCredentials);

        public void EditConnectionOverride(Connection currentConnection, OverrideMode overrideMode) => ConnectionOverrideManager.EditConnectionOverride(currentConnection, overrideMode);

        public BaseConnectionOverride GetConnectionOverride(Connection connection, OverrideMode mode) => ConnectionOverrideManager.GetConnectionOverride(connection, mode);

        public ConnectionSettingOverrideMode GetOverrideMode(Connection connection) => ConnectionOverrideManager.GetOverrideMode(connection);

        public bool HasCredentialsOverride(Connection connection, ContextSubDataSource context, OverrideMode mode = OverrideMode.Enabled) => ConnectionOverrideManager.HasCredentialsOverride(connection, context, mode);

        public bool HasOverride(Connection connection, ContextSubDataSource context, OverrideMode mode = OverrideMode.Enabled) => ConnectionOverrideManager.HasOverride(connection, context, mode);

        public void SetLocalConnectionOverrides(BaseConnectionOverride[] localOverrides) => ConnectionOverrideManager.SetLocalConnectionOverrides(localOverrides);
    }
}
