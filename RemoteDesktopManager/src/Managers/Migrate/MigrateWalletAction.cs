/*
 * Migrates a wallet connection by replacing its generic Wallet entry type with one specific to the
 * entry's WalletType. It returns false and changes nothing unless the connection is a Wallet
 * connection whose data entry has Wallet type info.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    public class MigrateWalletAction: MigrateConnectionAction
    {
        public override bool Migrate(Connection connection)
        {
	        // Both the connection type and the data entry must be Wallet; either mismatch skips
	        // migration.
	        if (connection.ConnectionType != ConnectionType.Wallet || !connection.DataEntry.HasType(DataEntryConnectionType.Wallet))
	        {
		        return false;
	        }

	        var dataEntryConnectionTypeInfo = connection.DataEntry.Find(DataEntryConnectionType.Wallet);
	        if (dataEntryConnectionTypeInfo == null)
	        {
		        return false;
	        }

	        // The type info is changed in place. A WalletType other than Kir, OnePassword or
	        // Generic leaves it as Wallet, yet the method still returns true.
	        switch (connection.DataEntry.WalletType)
	        {
		        case DataEntryWalletType.Kir:
			        dataEntryConnectionTypeInfo.DataEntryConnectionType = DataEntryConnectionType.WalletKir;
			        break;
	            case DataEntryWalletType.OnePassword:
		            dataEntryConnectionTypeInfo.DataEntryConnectionType = DataEntryConnectionType.WalletOnePassword;
		            break;
	            case DataEntryWalletType.Generic:
		            dataEntryConnectionTypeInfo.DataEntryConnectionType = DataEntryConnectionType.WalletGeneric;
		            break;
	        }

	        return true;
        }
    }
}
