/*
 * Edits the safety deposit fields of a connection's data entry: institution, address, customer
 * service number, box number and passcode. The constructor wraps the box number and passcode
 * widgets in PasswordEntry controls, each with its own visibility button, and copies the five
 * stored values into the widgets. SaveInConnection writes the widget contents back to the given
 * connection and always returns true.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections.DataEntrySettings
{
    [EditorForTypeDescriptor(typeof(DataEntrySafeDepositConnectionTypeDescriptor))]
    public class SafetyDepositDataEntrySettingsView : BaseConnectionSettingsView
    {
        #pragma warning disable 0649

        [Builder.Object] private readonly Entry txtInstitution;
        [Builder.Object] private readonly TextView txtVwAddress;
        [Builder.Object] private readonly Entry txtCustomerServiceNumber;
        /// <summary>
        /// Built from raw builder widgets in the constructor, so these two have no Builder.Object
        /// attribute.
        /// </summary>
        private readonly PasswordEntry txtBoxNumber;
        private readonly PasswordEntry txtPasscode;

        #pragma warning restore 0649

        public SafetyDepositDataEntrySettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            // Each masked entry gets its own visibility button and is linked through
            // TouchConnection to the edited connection.
            this.txtBoxNumber = new PasswordEntry(Builder.GetRawOwnedObject("txtBoxNumber"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butVisibilityBoxNumber")))
            {
                TouchConnection = this.Connection,
            };

            this.txtPasscode = new PasswordEntry(Builder.GetRawOwnedObject("txtPasscode"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butVisibilityPasscode")))
            {
                TouchConnection = this.Connection,
            };

            this.txtInstitution.Text = connection.DataEntry.SafeDepositInstitution;
            // The multi-line address is set through the TextView's buffer.
            this.txtVwAddress.Buffer.Text = connection.DataEntry.SafeDepositAddress;
            this.txtCustomerServiceNumber.Text = connection.DataEntry.SafeDepositCustomerServiceNumber;
            this.txtBoxNumber.Password = connection.DataEntry.SafeDepositBoxNumber;
            this.txtPasscode.Password = connection.DataEntry.SafeDepositPasscode;
        }

        /// <summary>
        /// Writes all five fields unconditionally, so cleared widgets overwrite the stored values
        /// with empty text.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.DataEntry.SafeDepositInstitution = this.txtInstitution.Text;
            connectionToSave.DataEntry.SafeDepositAddress = this.txtVwAddress.Buffer.Text;
            connectionToSave.DataEntry.SafeDepositCustomerServiceNumber = this.txtCustomerServiceNumber.Text;
            connectionToSave.DataEntry.SafeDepositBoxNumber = this.txtBoxNumber.Password;
            connectionToSave.DataEntry.SafeDepositPasscode = this.txtPasscode.Password;

            return true;
        }
    }
}
