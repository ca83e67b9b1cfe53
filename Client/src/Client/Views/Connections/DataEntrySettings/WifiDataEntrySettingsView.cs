/*
 * Edits the Wi-Fi data entry fields of a connection. The constructor attaches visibility toggles
 * to three password entries, copies the stored DataEntry values into the widgets, and fills the
 * security combo with localized WifiSecurity values, preselecting the stored one. SaveInConnection
 * copies the widget values back and reads the security value from the active combo row.
 * OnShowPasswordGenerator puts a generated password into whichever of the three password fields
 * matches the button that raised it.
 */
using Business = Daldevel.RemoteDesktopManager.Business;
using System;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Utils;
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Server.ApiWrapper.DTO;
using PopupWindow = Client.PopupWindow;


namespace Client.Views.Connections.DataEntrySettings
{
    [EditorForTypeDescriptor(typeof(DataEntryWifiConnectionTypeDescriptor))]
    public class WifiDataEntrySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// SaveInConnection reads this column of the combo model to get the WifiSecurity value of
        /// the active row.
        /// </summary>
        private const int SECURITY_VALUE_COLUMN = 1;
        private readonly PasswordEntry txtBaseStationPassword;
        private readonly PasswordEntry txtWirelessNetworkPassword;
        private readonly PasswordEntry txtAttachedStoragePassword;

        [Builder.Object] private readonly Button butPasswordBaseStation = default;
        [Builder.Object] private readonly Button butPasswordNetwork = default;
        [Builder.Object] private readonly Button butPasswordStorage = default;
        [Builder.Object] private readonly ComboBox cbWirelessSecurity = default;
        [Builder.Object] private readonly Entry txtBaseStationName = default;
        [Builder.Object] private readonly Entry txtHost = default;
        [Builder.Object] private readonly Entry txtAirportID = default;
        [Builder.Object] private readonly Entry txtNetworkName = default;
        [Builder.Object] private readonly Entry txtSupportPhoneNumber = default;


        public WifiDataEntrySettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            // The visibility buttons are set up on the builder objects that the password entries
            // below fetch as Buttons.
            new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butVisibilityBaseStationPassword"));
            new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butVisibilityNetworkPassword"));
            new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butVisibilityStoragePassword"));

            this.txtBaseStationPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtBaseStationPassword"), this.Builder.GetObject("butVisibilityBaseStationPassword") as Button)
            {
                TouchConnection = this.Connection
            };
            this.txtWirelessNetworkPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtWirelessNetworkPassword"), this.Builder.GetObject("butVisibilityNetworkPassword") as Button)
            {
                TouchConnection = this.Connection
            };
            this.txtAttachedStoragePassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtAttachedStoragePassword"), this.Builder.GetObject("butVisibilityStoragePassword") as Button)
            {
                TouchConnection = this.Connection
            };
            // These values are read from the constructor's connection parameter.
            this.txtBaseStationName.Text = connection.DataEntry.WifiBaseStationName;
            this.txtBaseStationPassword.Password = connection.DataEntry.WifiBaseStationPassword;
            this.txtHost.Text = connection.DataEntry.WifiServerIpAddress;
            this.txtAirportID.Text = connection.DataEntry.WifiAirPortId;
            this.txtNetworkName.Text = connection.DataEntry.WifiNetworkName;
            this.txtWirelessNetworkPassword.Password = connection.DataEntry.WifiWirelessNetworkPassword;
            this.txtAttachedStoragePassword.Password = connection.DataEntry.WifiAttachedStoragePassword;
            this.txtSupportPhoneNumber.Text = connection.DataEntry.WifiSupportPhoneNumber;
            // The predicate selects the row whose value equals the stored security setting.
            WidgetUtils.PopulateLocalized<WifiSecurity>(this.cbWirelessSecurity, value => value == connection.DataEntry.WifiWirelessSecurity);
        }

        public override bool SaveInConnection(Business.Connection connectionToSave)
        {
            // The text and password fields are written before the combo check, so a false return
            // below still leaves these eight values written.
            connectionToSave.DataEntry.WifiBaseStationName = this.txtBaseStationName.Text;
            connectionToSave.DataEntry.WifiBaseStationPassword = this.txtBaseStationPassword.Password;
            connectionToSave.DataEntry.WifiServerIpAddress = this.txtHost.Text;
            connectionToSave.DataEntry.WifiAirPortId = this.txtAirportID.Text;
            connectionToSave.DataEntry.WifiNetworkName = this.txtNetworkName.Text;
            connectionToSave.DataEntry.WifiWirelessNetworkPassword = this.txtWirelessNetworkPassword.Password;
            connectionToSave.DataEntry.WifiAttachedStoragePassword = this.txtAttachedStoragePassword.Password;
            connectionToSave.DataEntry.WifiSupportPhoneNumber = this.txtSupportPhoneNumber.Text;

            // If no combo row is active, the method returns false without setting the security
            // value.
            if (!this.cbWirelessSecurity.GetActiveIter(out TreeIter iter))
                return false;

            // The value is unboxed from the model column and cast back to WifiSecurity.
            connectionToSave.DataEntry.WifiWirelessSecurity =
                (WifiSecurity) this.cbWirelessSecurity.Model.GetValue(iter, SECURITY_VALUE_COLUMN);

            return true;
        }

        private void OnShowPasswordGenerator(object sender, EventArgs args)
        {
            // The generator uses the password complexity set on this connection's security
            // settings.
            string newPassword = UIManager.ShowPasswordGenerator(
                Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));
            // A null or empty result leaves all the fields unchanged.
            if (string.IsNullOrEmpty(newPassword)) return;

            // The sender is matched by reference against the three generator buttons; any other
            // sender changes nothing.
            if ((Button) sender == this.butPasswordBaseStation) 
                this.txtBaseStationPassword.Password = newPassword;
            else if ((Button) sender == this.butPasswordNetwork)
                this.txtWirelessNetworkPassword.Password = newPassword;
            else if ((Button) sender == this.butPasswordStorage)
                this.txtAttachedStoragePassword.Password = newPassword;
        }
    }
}
