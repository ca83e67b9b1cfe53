/*
 * Declares the contract for connection overrides, keyed by a Connection and an OverrideMode:
 * overrides are added, fetched, edited and applied per connection and tested against a
 * ContextSubDataSource. Local overrides are passed in as an array and read back through
 * ConnectionLocalOverrides, while user overrides travel as one read-write string.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IConnectionOverrideService : IService
    {
        BaseConnectionOverride[] ConnectionLocalOverrides { get; }
        string ConnectionUserOverridesSaverString { get; set; }

        void AddConnectionOverride(Connection connection, BaseConnectionOverride connectionOverride, OverrideMode overrideMode);
        /// <summary>
        /// applyCredentials defaults to true, so a caller must pass false to apply an override
        /// without its credentials.
        /// </summary>
        void ApplyOverride(Connection connection, OverrideMode mode, bool applyCredentials = true);
        void EditConnectionOverride(Connection currentConnection, OverrideMode overrideMode);
        BaseConnectionOverride GetConnectionOverride(Connection connection, OverrideMode mode);
        ConnectionSettingOverrideMode GetOverrideMode(Connection connection);
        bool HasCredentialsOverride(Connection connection, Business.DataSources.ContextSubDataSource context, OverrideMode mode = OverrideMode.Enabled);
        bool HasOverride(Connection connection, Business.DataSources.ContextSubDataSource context, OverrideMode mode = OverrideMode.Enabled);
        void SetLocalConnectionOverrides(BaseConnectionOverride[] localOverrides);
    }
}
