/*
 * Edits the safe-deposit fields of a data entry. The constructor wraps two builder-owned entries
 * with visibility toggle buttons and copies the five stored values into the widgets.
 * SaveInConnection copies the widget values back into whichever connection it is handed.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Client.Views;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Views.Controls;

namespace Client.Views.Connections.DataEntrySettings
{
	[EditorForTypeDescriptor(typeof(DataEntrySafeDepositConnectionTypeDescriptor))]
	public class SafetyDepositDataEntrySettingsView : BaseConnectionSettingsView
	{

		/// <summary>
		/// Read in the constructor but never assigned in this class, so it must already be set when
		/// the constructor body runs.
		/// </summary>
		[Builder.Object] private readonly Entry txtInstitution;
		[Builder.Object] private readonly TextView txtVwAddress;
		[Builder.Object] private readonly Entry txtCustomerServiceNumber;
		/// <summary>
		/// Built in the constructor rather than bound, because each one pairs a raw builder entry
		/// with its own visibility toggle button.
		/// </summary>
		private readonly PasswordEntry txtBoxNumber;
		private readonly PasswordEntry txtPasscode;

		public SafetyDepositDataEntrySettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/DataEntrySettings/SafetyDepositDataEntrySettingsView.cs")
		{

			// TouchConnection is set to the base class's Connection. Both password entries must
			// exist before the Password assignments below.
			txtBoxNumber = new PasswordEntry(Builder.GetRawOwnedObject("txtBoxNumber"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butVisibilityBoxNumber")))
			               { TouchConnection = Connection };
			txtPasscode = new PasswordEntry(Builder.GetRawOwnedObject("txtPasscode"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butVisibilityPasscode")))
			               { TouchConnection = Connection };

			txtInstitution.Text = connection.DataEntry.SafeDepositInstitution;
			// The address is a multi-line TextView, so its text is read and written through the
			// buffer.
			txtVwAddress.Buffer.Text = connection.DataEntry.SafeDepositAddress;
			txtCustomerServiceNumber.Text = connection.DataEntry.SafeDepositCustomerServiceNumber;
			txtBoxNumber.Password = connection.DataEntry.SafeDepositBoxNumber;
			txtPasscode.Password = connection.DataEntry.SafeDepositPasscode;
		}

		/// <summary>
		/// Writes every field back without validation and always returns true. connectionToSave may
		/// be a different object from the connection loaded in the constructor.
		/// </summary>
		public override bool SaveInConnection(Daldevel.RemoteDesktopManager.Business.Connection connectionToSave)
		{
			connectionToSave.DataEntry.SafeDepositInstitution = txtInstitution.Text;
			connectionToSave.DataEntry.SafeDepositAddress = txtVwAddress.Buffer.Text;
			connectionToSave.DataEntry.SafeDepositCustomerServiceNumber = txtCustomerServiceNumber.Text;
			connectionToSave.DataEntry.SafeDepositBoxNumber = txtBoxNumber.Password;
			connectionToSave.DataEntry.SafeDepositPasscode = txtPasscode.Password;

			return true;
		}
	}
}
