/*
 * Edits the private key of a cryptocurrency cold-storage entry through one masked field, filled
 * from the entry in the constructor. On save the text must pass CryptocurrencyManager.IsWIFKey.
 * Otherwise an error message is shown, SaveInConnection returns false, and the stored key stays as
 * it was.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.DataEntrySettings
{
    [EditorForTypeDescriptor(typeof(DataEntryCryptoColdStorageConnectionTypeDescriptor))]
    public class CryptoDataEntrySettingsView : BaseConnectionSettingsView
    {
        private readonly PasswordEntry txtWalletCode;

        public CryptoDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            // The wrapper instance is not kept; the same builder widget is fetched again as a
            // Button for the wallet entry.
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butVisibility"));
            this.txtWalletCode = new PasswordEntry(Builder.GetRawOwnedObject("txtWalletCode"), Builder.GetObject("butVisibility") as Button) { TouchConnection = Connection };

            // Reads from the constructor parameter, the same object the base class receives.
            this.txtWalletCode.Password = connection.DataEntry.CryptocurrencyStorage.PrivateKey;
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The check runs before any write, so a rejected key changes nothing on
            // connectionToSave.
            if (!CryptocurrencyManager.IsWIFKey(this.txtWalletCode.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.PrivateKeyMustBeInWalletImportFormat);
                return false;
            }

            connectionToSave.DataEntry.CryptocurrencyStorage.PrivateKey = this.txtWalletCode.Password;

            return true;
        }
    }
}
