/*
 * Edits the Wi-Fi fields of a connection's data entry: three passwords (base station, network and
 * attached storage), host, AirPort ID, network name, support phone and the wireless security type.
 * The constructor wraps each password widget with its visibility button and copies the stored
 * values into the controls. It then fills the security combo with localized WifiSecurity values
 * and selects the stored one. SaveInConnection writes the fields back and reads the security value
 * from the combo's model. OnShowPasswordGenerator uses the button that sent the event to choose
 * which password to fill.
 */
using System;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.DataEntrySettings
{
	[EditorForTypeDescriptor(typeof(DataEntryWifiConnectionTypeDescriptor))]
	public class WifiDataEntrySettingsView : BaseConnectionSettingsView
	{
		/// <summary>
		/// Model column from which SaveInConnection reads the security value before casting it to
		/// WifiSecurity.
		/// </summary>
		private const int SECURITY_VALUE_COLUMN = 1;

        [Builder.Object]
        private readonly Gtk.Button butPasswordBaseStation;
        [Builder.Object]
        private readonly Gtk.Button butPasswordNetwork;
        [Builder.Object]
        private readonly Gtk.Button butPasswordStorage;
        [Builder.Object]
        private readonly Gtk.ComboBox cbWirelessSecurity;
        [Builder.Object]
        private readonly Gtk.Entry txtBaseStationName;
        [Builder.Object]
        private readonly Gtk.Entry txtHost;
        [Builder.Object]
        private readonly Gtk.Entry txtAirportID;
        [Builder.Object]
        private readonly Gtk.Entry txtNetworkName;
        [Builder.Object]
        private readonly Gtk.Entry txtSupportPhoneNumber;
        private readonly PasswordEntry txtBaseStationPassword;
        private readonly PasswordEntry txtWirelessNetworkPassword;
        private readonly PasswordEntry txtAttachedStoragePassword;

		public WifiDataEntrySettingsView(Connection connection, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode, GetGladeFilePath())
		{
			// These create the visibility wrappers; the PasswordEntry calls below receive the same
			// builder widgets again, as plain Gtk.Button.
			var butVisibilityBaseStationPassword = new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butVisibilityBaseStationPassword"));
			var butVisibilityNetworkPassword = new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butVisibilityNetworkPassword"));
			var butVisibilityStoragePassword = new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butVisibilityStoragePassword"));

			this.txtBaseStationPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtBaseStationPassword"), this.Builder.GetObject("butVisibilityBaseStationPassword") as Gtk.Button) { TouchConnection = this.Connection };
			this.txtWirelessNetworkPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtWirelessNetworkPassword"), this.Builder.GetObject("butVisibilityNetworkPassword") as Gtk.Button) { TouchConnection = this.Connection };
			this.txtAttachedStoragePassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtAttachedStoragePassword"), this.Builder.GetObject("butVisibilityStoragePassword") as Gtk.Button) { TouchConnection = this.Connection };

			txtBaseStationName.Text = connection.DataEntry.WifiBaseStationName;
			txtBaseStationPassword.Password = connection.DataEntry.WifiBaseStationPassword;
			txtHost.Text = connection.DataEntry.WifiServerIpAddress;
			txtAirportID.Text = connection.DataEntry.WifiAirPortId;
			txtNetworkName.Text = connection.DataEntry.WifiNetworkName;
			txtWirelessNetworkPassword.Password = connection.DataEntry.WifiWirelessNetworkPassword;
			txtAttachedStoragePassword.Password = connection.DataEntry.WifiAttachedStoragePassword;
			txtSupportPhoneNumber.Text = connection.DataEntry.WifiSupportPhoneNumber;

			// The predicate picks the item whose value equals the stored security type.
			WidgetUtils.PopulateLocalized<WifiSecurity>(cbWirelessSecurity, value => value == connection.DataEntry.WifiWirelessSecurity);
		}

		public override bool SaveInConnection(Connection connectionToSave)
		{
			connectionToSave.DataEntry.WifiBaseStationName = txtBaseStationName.Text;
			connectionToSave.DataEntry.WifiBaseStationPassword = txtBaseStationPassword.Password;
			connectionToSave.DataEntry.WifiServerIpAddress = txtHost.Text;
			connectionToSave.DataEntry.WifiAirPortId = txtAirportID.Text;
			connectionToSave.DataEntry.WifiNetworkName = txtNetworkName.Text;
			connectionToSave.DataEntry.WifiWirelessNetworkPassword = txtWirelessNetworkPassword.Password;
			connectionToSave.DataEntry.WifiAttachedStoragePassword = txtAttachedStoragePassword.Password;
			connectionToSave.DataEntry.WifiSupportPhoneNumber = txtSupportPhoneNumber.Text;
			// The text and password fields are written before the combo is checked. If no security
			// item is active, the method returns false with those fields already set on
			// connectionToSave and the security type unchanged.
			if (!cbWirelessSecurity.GetActiveIter(out var iter))
				return false;
			connectionToSave.DataEntry.WifiWirelessSecurity = (WifiSecurity)cbWirelessSecurity.Model.GetValue(iter, SECURITY_VALUE_COLUMN);

			return true;
		}

        private void OnShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator(true);

            // A null or empty result changes nothing. Otherwise the sender is compared by
            // reference with each of the three generator buttons, and only the matching entry
            // receives the password.
            if (string.IsNullOrEmpty(password))
                return;

            if (sender == this.butPasswordBaseStation)
                txtBaseStationPassword.Password = password;

            if (sender == this.butPasswordNetwork)
                txtWirelessNetworkPassword.Password = password;

            if (sender == butPasswordStorage)
                txtAttachedStoragePassword.Password = password;
        }
    }
}
