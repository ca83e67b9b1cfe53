/*
 * Edits the private key of a cryptocurrency cold-storage entry. The constructor wraps the
 * wallet-code widget and loads the stored PrivateKey into it. SaveInConnection writes the key back
 * only if it passes the WIF check; otherwise it shows an error and returns false, leaving
 * connectionToSave unchanged.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Controls;

namespace Client.Views.Connections.DataEntrySettings
{
    [EditorForTypeDescriptor(typeof(DataEntryCryptoColdStorageConnectionTypeDescriptor))]
    public class CryptoDataEntrySettingsView : BaseConnectionSettingsView
    {
        private readonly PasswordEntry txtWalletCode;

        public CryptoDataEntrySettingsView(Connection connection, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode) 
            : base(connection, connectionEditMode)
        {
            var butPasswordVisibility = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butVisibility"));
            txtWalletCode = new PasswordEntry(Builder.GetRawOwnedObject("txtWalletCode"), Builder.GetObject("butVisibility") as Gtk.Button)
            {
                TouchConnection = Connection
            };

            // Loaded from the constructor's connection argument, which is the same object passed
            // to the base view.
            txtWalletCode.Password = connection.DataEntry.CryptocurrencyStorage.PrivateKey;
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // An invalid key stops the save before anything is written, and the method returns
            // false.
            if (!CryptocurrencyManager.IsWIFKey(txtWalletCode.Password))
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.PrivateKeyMustBeInWalletImportFormat);
                return false;
            }
            
            connectionToSave.DataEntry.CryptocurrencyStorage.PrivateKey = txtWalletCode.Password;
            return true;
        }
    }
}
