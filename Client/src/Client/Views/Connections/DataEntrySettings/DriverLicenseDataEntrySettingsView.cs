/*
 * Edits the driver's license fields of a data entry connection: the license number in a password
 * entry, the state of issue, the issue date and the expiration date. The constructor wraps builder
 * objects in the custom password and date controls, then fills them only when the connection is a
 * data entry. Saving writes every field back without validation.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using UI = Gtk.Builder.ObjectAttribute;
using Gtk;
using Client.Views.Controls;

namespace Client.Views.Connections.DataEntrySettings
{
    [System.ComponentModel.EditorForTypeDescriptor(typeof(DataEntryDriverLicenseConnectionTypeDescriptor))]
    public class DriverLicenseDataEntrySettingsView : BaseConnectionSettingsView
  {
    [UI] private readonly Entry txtStateOfIssue;
    private readonly DateTimeSelector dtpOfIssue;
    private readonly DateTimeSelector dtpExpirationDate;
    private readonly PasswordEntry txtDriverLicense;

    public DriverLicenseDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode): base(engine, connection, connectionEditMode)
    {
      // The password entry marks this connection through TouchConnection.
      this.txtDriverLicense = new PasswordEntry(this.Builder.GetRawOwnedObject("txtDriverLicense"), new PasswordbuttonBox(this.Builder.GetRawOwnedObject("boxPpasswordButtons"), true, false, false)){TouchConnection = this.Connection};
      this.dtpOfIssue = new DateTimeSelector(this.Builder.GetRawOwnedObject("tgDateofIssue"));
      this.dtpExpirationDate = new DateTimeSelector(this.Builder.GetRawOwnedObject("tgExpirationDate"));
      // For other connection types the controls keep their defaults, though SaveInConnection still
      // writes them.
      if (this.Connection.ConnectionType != ConnectionType.DataEntry) return;
      this.txtStateOfIssue.Text = connection.DataEntry.WalletDriverStateOfIssue;
      this.txtDriverLicense.Password = connection.DataEntry.WalletDriverLicense;
      // The issue date is set only when one is stored; otherwise the selector keeps its own
      // initial value.
      if (connection.DataEntry.WalletDriverDateOfIssue.HasValue)
        this.dtpOfIssue.Date = connection.DataEntry.WalletDriverDateOfIssue;
      // With no stored expiration the selector proposes one year after the current date, and
      // saving then stores that proposed date.
      this.dtpExpirationDate.Date = new System.DateTime?(connection.MetaInformation.Expiration ?? System.DateTime.Now.AddYears(1));
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
      connectionToSave.DataEntry.WalletDriverLicense = this.txtDriverLicense.Password;
      connectionToSave.DataEntry.WalletDriverStateOfIssue = this.txtStateOfIssue.Text;
      connectionToSave.DataEntry.WalletDriverDateOfIssue = this.dtpOfIssue.Date;
      connectionToSave.MetaInformation.Expiration = this.dtpExpirationDate.Date;
      return true;
    }
  }
}
