/*
 * Defines the macOS settings editor for an Oracle PAM provider, with bound rows for server, port,
 * username and password and a Test Connection button. Key-path bindings keep ConnectionModel's
 * pamProvider in step with the controls, so both validation and testing work from that model.
 * OnBeforeOKClick checks the required fields in order and stops at the first blank one.
 * TestConnection calls the base TestProviderConnection with PamConnectionType.Oracle and a
 * callback that fills in the connection to be tested.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Exceptions;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utilities;
using Daldevel.RemoteDesktopManager.ViewControllers;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using RemoteDesktopManager.DotNet;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Pairs this editor with OraclePamProviderTypeDescriptor.
	/// </summary>
	[EditorForTypeDescriptor(typeof(OraclePamProviderTypeDescriptor))]
	public class OraclePamProviderConnectionSettingsViewController : BasePamProviderConnectionSettingsViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public OraclePamProviderConnectionSettingsViewController(NativeHandle handle) : base(handle) { }

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public OraclePamProviderConnectionSettingsViewController(NSCoder coder) : base(coder) { }

		public OraclePamProviderConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor) { }
		#endregion

		/// <summary>
		/// The base class validates first, and a false from it ends the check. When the model chain
		/// reaches no PAMProvider, the method returns true. After that come the server, then the
		/// username and password, which apply only under credential mode value 0. The password is
		/// checked only for new entries.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (ConnectionModel?.Connection?.PAMProvider == null)
			{
				return true;
			}

			if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.IpAddress))
			{
				UIManager.ShowErrorMessage(MsgResources.TheComputerIsRequired);
				return false;
			}

			// The comparison is lifted, so a null CredentialSourceModeValue yields false and skips
			// the credential block.
			if (ConnectionModel.CredentialSourceModeValue?.Value == 0)
			{
				if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.Username))
				{
					UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
					return false;
				}

				if (IsNew && string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.Password))
				{
					UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
					return false;
				}
			}

			return true;
		}

		protected override void AddProviderSpecificSections(UIBox box)
		{
			// With continuous updates on, each keystroke is stored in the model right away instead
			// of when editing ends.
			var bindingOptions = new BindingOptions { ContinuouslyUpdatesValue = true };

			var hostTextFieldCell = new UITextFieldCell(300);
			// The key path is resolved by key-value coding from this controller, so it must match
			// the model's exposed property names.
			hostTextFieldCell.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.ipAddress", bindingOptions);
			box.CreateStandardRow(new UILabelCell(UIResources.lblServerName, 160, true), hostTextFieldCell);

			var portSelectorCell = new UIPortSelectorViewCell(100);
			// 1521 is the usual Oracle listener port. This binding, unlike the text ones, passes
			// no options.
			portSelectorCell.NativePortSelectorView.DefaultPort = 1521;
			portSelectorCell.NativePortSelectorView.DefaultPortLabel = 1521;
			portSelectorCell.NativePortSelectorView.Bind("port", this, "self.connectionModel.pamProvider.port");
			box.CreateStandardRow(new UILabelCell(UIResources.lblPort, 160, true), portSelectorCell);

			var usernameTextFieldCell = new UITextFieldCell(300);
			usernameTextFieldCell.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.username", bindingOptions);
			box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 160, true), usernameTextFieldCell);

			var passwordViewCell = new UIPasswordViewCell(Engine, 350);
			passwordViewCell.NativePasswordView.ShowOptionButton = true;
			passwordViewCell.NativePasswordView.ShowToggleButton = true;
			passwordViewCell.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.pamProvider.password", bindingOptions);
			box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 160, true), passwordViewCell);

			var testConnectionButton = new UIButtonCell(UIResources.lblTestConnection, false);
			// Passing both the add and the remove delegate lets the subscription handler detach
			// TestConnection from the button later.
			EventSubscriptionHandler.RegisterEventHandler(TestConnection, handler => testConnectionButton.NativeButton.Activated += handler, handler => testConnectionButton.NativeButton.Activated -= handler);
			// A 160-point spacer fills the label column, so the button lines up with the fields.
			box.CreateStandardRow(new UISpaceCell(160), testConnectionButton);
		}

		private void TestConnection(object sender, EventArgs e)
		{
			// If the server is blank, the callback shows the error and returns false before it
			// assigns anything. A null model or provider also counts as blank.
			TestProviderConnection(PamConnectionType.Oracle, (connection) =>
			{
				if (string.IsNullOrWhiteSpace(ConnectionModel?.Connection?.PAMProvider?.IpAddress))
				{
					UIManager.ShowErrorMessage(MsgResources.TheComputerIsRequired);
					return false;
				}

				connection.PAMProvider.IpAddress = ConnectionModel.Connection.PAMProvider.IpAddress;
				connection.PAMProvider.Port = ConnectionModel.Connection.PAMProvider.Port;
				// Username, password and credential ID are turned from null into empty strings.
				// Port and ConnectionStringProperties are copied as they stand.
				connection.PAMProvider.Username = ConnectionModel.Connection.PAMProvider.Username ?? string.Empty;
				connection.PAMProvider.Password = ConnectionModel.Connection.PAMProvider.Password ?? string.Empty;
				connection.PAMProvider.ConnectionStringProperties = ConnectionModel.Connection.PAMProvider.ConnectionStringProperties;
				connection.PAMProvider.CredentialConnectionID = ConnectionModel.Connection.PAMProvider.CredentialConnectionID ?? string.Empty;
				return true;
			});
		}
	}
}
