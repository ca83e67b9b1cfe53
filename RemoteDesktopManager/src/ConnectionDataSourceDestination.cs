/*
 * Destinations for migrated connection data, numbered implicitly from Default (0) to MetaData
 * (20); Default, as the zero value, is what an unset field holds.
 */
using Daldevel.RemoteDesktopManager.Business;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionDataSourceDestination
    {
        /// <summary>
        /// Descriptions are localization keys.
        /// </summary>
        [Description("!!!DIALOG_MIGRATIONWIZARD_CONNECTIONSELECTPAGE_COMBOBOX_DATASOURCE_ALL_DESTINATION_DEFAULT")]
        Default,
        [Description("!!!DIALOG_MIGRATIONWIZARD_CONNECTIONSELECTPAGE_COMBOBOX_DATASOURCE_ALL_DESTINATION_DATASOURCE")]
        DataSource,
        [Description("!!!DIALOG_MIGRATIONWIZARD_CONNECTIONSELECTPAGE_COMBOBOX_DATASOURCE_ALL_DESTINATION_PRIVATEVAULT")]
        PrivateVault,
        /// <summary>
        /// No member from None (3) onward has a Description, so only the first three map to a key.
        /// </summary>
        None,
        DefaultVault,
        GlobalVault,
        Database,
        Vault,
        UserVaultMode,
        Private,
        UseConnectionDataSource,
        Undefined,
        All,
        Shared,
        Active,
        Auto,
        Identical,
        Self,
        Any,
        Current,
        MetaData,
    }
}
