/*
 * Builds the Gateway tab of the remote desktop settings editor as a grid of controls bound through
 * key-value coding to the connection model's RDP gateway properties. Most controls share the same
 * gating: they are enabled only when both the model's gatewayUseThese flag and this controller's
 * gatewayEnabled flag are true. In batch edit, an extra checkbox drives gatewayEnabled, so the
 * whole section stays locked until the user opts in. A credential-source observer keeps the
 * access-token field in step with the selected source, and the credentials button opens a sheet
 * once a gateway host name has been entered.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public class RemoteDesktopConnectionGatewayTabViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Kept so Release can detach the Activated handler that LoadView attached; it stays null
		/// if LoadView never ran.
		/// </summary>
		private UIButtonCell credentialsButton;
		private bool editGatewayInBatch;
		private bool gatewayAccessTokenSelected;
		private bool gatewayEnabled = true;

		public RemoteDesktopConnectionGatewayTabViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
		{
		}

		/// <summary>
		/// Exported so the batch checkbox can bind to it by the key path self.editGatewayInBatch.
		/// </summary>
		[Export("editGatewayInBatch")]
		public bool EditGatewayInBatch
		{
			get => editGatewayInBatch;
			// The manual Will/DidChangeValue calls let bound controls see the change, and setting
			// GatewayEnabled here re-evaluates the lock at once. For example, in batch edit with
			// the box cleared, GatewayEnabled becomes false; outside batch edit it is always true.
			set
			{
				WillChangeValue("editGatewayInBatch");
				editGatewayInBatch = value;

				GatewayEnabled = !BatchEdit || EditGatewayInBatch;
				DidChangeValue("editGatewayInBatch");
			}
		}

		[Export("gatewayEnabled")]
		public bool GatewayEnabled
		{
			get => gatewayEnabled;
			set
			{
				WillChangeValue("gatewayEnabled");
				gatewayEnabled=value;
				DidChangeValue("gatewayEnabled");
			}
		}

		/// <summary>
		/// Private, but the Export still makes it reachable by key path, which the access-token
		/// field's enabled3 binding needs.
		/// </summary>
		[Export("gatewayAccessTokenSelected")]
		private bool GatewayAccessTokenSelected {
			get => gatewayAccessTokenSelected;
			set
			{
				WillChangeValue("gatewayAccessTokenSelected");
				gatewayAccessTokenSelected = value;
				DidChangeValue("gatewayAccessTokenSelected");
			}
		}

		public override void LoadView()
		{
			base.LoadView();
			// Set before any bindings are made, so every control starts in the right enabled
			// state.
			GatewayEnabled = !BatchEdit || EditGatewayInBatch;

			UIGrid.UIGrid grid = new UIGrid.UIGrid(Class.Name);
			
			if (BatchEdit)
			{
				UIBox box = grid.CreateBox(false);
				UICheckBoxCell checkBox = new UICheckBoxCell(UIResources.lblBatchEditGateway);
				// This checkbox shows only in batch edit; toggling it goes through the
				// EditGatewayInBatch setter and unlocks or locks the gateway controls.
				checkBox.NativeButton.Bind("value", this, "self.editGatewayInBatch");
				box.CreateCheckboxRow(checkBox);
			}

			UIBox main = grid.CreateBox(UIResources.lblGateway);

			UIPopUpButtonCell cellLogonMethod = new UIPopUpButtonCell(BaseWidth);
			cellLogonMethod.NativeButton.Bind("content", this,
				"self.connectionModel.RDPConnection.availableGatewayUsageMethodSelection");
			cellLogonMethod.NativeButton.Bind("contentValues", this,
				"self.connectionModel.RDPConnection.availableGatewayUsageMethodSelection.text");
			cellLogonMethod.NativeButton.Bind("selectedObject", this,
				"self.connectionModel.RDPConnection.gatewayUsageMethodSelection");
			// The usage-method pop-up is gated only by gatewayEnabled, not by gatewayUseThese.
			cellLogonMethod.NativeButton.Bind("enabled", this, "self.gatewayEnabled");
			main.CreateStandardRow(cellLogonMethod);

			UITextFieldCell cellGatewayHostname = new UITextFieldCell(BaseWidth);
			// ContinuouslyUpdatesValue pushes every keystroke into the model, so
			// ConfigureCredentials sees the current host name without the field losing focus
			// first.
			cellGatewayHostname.NativeTextField.Bind("value", this, "self.connectionModel.RDPConnection.gatewayHostname",
				new BindingOptions { ContinuouslyUpdatesValue = true });
			cellGatewayHostname.NativeTextField.Bind("enabled", this,
				"self.connectionModel.RDPConnection.gatewayUseThese");
			// AppKit ANDs the enabled, enabled2 and enabled3 bindings, so the field is editable
			// only when every bound value is true.
			cellGatewayHostname.NativeTextField.Bind("enabled2", this, "self.gatewayEnabled");
			main.CreateStandardRow(new UILabelCell(UIResources.lblServerName, smallLabelWidth, true),
				cellGatewayHostname);

			UIPopUpButtonCell cellCredentialSource = new UIPopUpButtonCell(BaseWidth);
			cellCredentialSource.NativeButton.Bind("content", this,
				"self.connectionModel.RDPConnection.availableGatewayCredentialSource");
			cellCredentialSource.NativeButton.Bind("contentValues", this,
				"self.connectionModel.RDPConnection.availableGatewayCredentialSource.text");
			cellCredentialSource.NativeButton.Bind("selectedObject", this,
				"self.connectionModel.RDPConnection.gatewayCredentialSource");
			cellCredentialSource.NativeButton.Bind("enabled", this,
				"self.connectionModel.RDPConnection.gatewayUseThese");
			cellCredentialSource.NativeButton.Bind("enabled2", this, "self.gatewayEnabled");
			main.CreateStandardRow(new UILabelCell(UIResources.lblGatewayLogonName, smallLabelWidth, true),
				cellCredentialSource);

			var accessTokenCell = new UITextFieldCell(BaseWidth);
			accessTokenCell.NativeTextField.Bind("value", this,
				"self.connectionModel.RDPConnection.gatewayAccessToken");
			accessTokenCell.NativeTextField.Bind("enabled", this,
				"self.connectionModel.RDPConnection.gatewayUseThese");
			accessTokenCell.NativeTextField.Bind("enabled2", this, "self.gatewayEnabled");
			// Adds a third condition: the token field opens only when the credential source is
			// TsGateway, as computed by LogonMethodChanged.
			accessTokenCell.NativeTextField.Bind("enabled3", this, "self.gatewayAccessTokenSelected");
			
			main.CreateStandardRow(new UILabelCell(UIResources.lblGatewayAccessToken, smallLabelWidth, true), accessTokenCell);

			UIPopUpButtonCell cellTransport = new UIPopUpButtonCell(100);
			cellTransport.NativeButton.Bind("content", this,
				"self.connectionModel.RDPConnection.availableFreeRDPGatewayTransport");
			cellTransport.NativeButton.Bind("contentValues", this,
				"self.connectionModel.RDPConnection.availableFreeRDPGatewayTransport.text");
			cellTransport.NativeButton.Bind("selectedObject", this,
				"self.connectionModel.RDPConnection.freeRDPGatewayTransport");
			cellTransport.NativeButton.Bind("enabled", this,
				"self.connectionModel.RDPConnection.gatewayUseThese");
			cellTransport.NativeButton.Bind("enabled2", this, "self.gatewayEnabled");
			main.CreateStandardRow(new UILabelCell(UIResources.lblTransport, smallLabelWidth, true), cellTransport);

			UICheckBoxCell cellGatewayPing = new UICheckBoxCell(UIResources.lblPingForGateway);
			cellGatewayPing.NativeButton.Bind("value", this, "self.connectionModel.RDPConnection.pingForGateway");
			cellGatewayPing.NativeButton.Bind("enabled", this,
				"self.connectionModel.RDPConnection.gatewayUseThese");
			cellGatewayPing.NativeButton.Bind("enabled2", this, "self.gatewayEnabled");
			main.CreateCheckboxRow(new UISpaceCell(smallLabelWidth), cellGatewayPing);

			UICheckBoxCell cellGatewayBypassLocal = new UICheckBoxCell(UIResources.lblGatewayBybassLocal);
			cellGatewayBypassLocal.NativeButton.Bind("value", this,
				"self.connectionModel.RDPConnection.gatewayBypassLocal");
			cellGatewayBypassLocal.NativeButton.Bind("enabled", this,
				"self.connectionModel.RDPConnection.gatewayUseThese");
			cellGatewayBypassLocal.NativeButton.Bind("enabled2", this, "self.gatewayEnabled");
			main.CreateCheckboxRow(new UISpaceCell(smallLabelWidth), cellGatewayBypassLocal);

			UICheckBoxCell cellUseCredentialsRemote = new UICheckBoxCell(UIResources.lblGatewayUseCredentialsForRemote);
			cellUseCredentialsRemote.NativeButton.Bind("value", this,
				"self.connectionModel.RDPConnection.promptCredentialOnce");
			cellUseCredentialsRemote.NativeButton.Bind("enabled", this,
				"self.connectionModel.RDPConnection.gatewayUseThese");
			cellUseCredentialsRemote.NativeButton.Bind("enabled2", this, "self.gatewayEnabled");
			main.CreateCheckboxRow(new UISpaceCell(smallLabelWidth), cellUseCredentialsRemote);

			credentialsButton = new UIButtonCell(UIResources.lblCredentials + "...", false);
			credentialsButton.Activated += ConfigureCredentials;
			credentialsButton.NativeButton.Bind("enabled", this,
				"self.connectionModel.RDPConnection.gatewayUseThese");
			credentialsButton.NativeButton.Bind("enabled2", this, "self.gatewayEnabled");
			// The negate transformer inverts promptCredentialOnce, so the button is disabled while
			// that box is checked.
			credentialsButton.NativeButton.Bind("enabled3", this,
				"self.connectionModel.RDPConnection.promptCredentialOnce",
				new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			main.CreateStandardRow(new UISpaceCell(smallLabelWidth), credentialsButton);

			// The preferred size is taken from the grid's minimum size before the grid is embedded
			// in the view.
			this.View.PreferredSize = grid.GetMinimumSize(false, false);
			grid.EmbedUnder(this.View, null, null);

			ObservingHandler.StartObserving(this,
				Extensions.ToNSString("self.connectionModel.RDPConnection.gatewayCredentialSource"),
				NSKeyValueObservingOptions.New, LogonMethodChanged);

			// The observer registered with the New option fires only on later changes, so this
			// call sets the initial access-token state.
			LogonMethodChanged();
		}

		/// <summary>
		/// Returns false and does nothing more when the base release refuses; otherwise it detaches
		/// the click handler.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
				return false;

			if (credentialsButton != null)
			{
				credentialsButton.Activated -= ConfigureCredentials;
			}

			return true;
		}

		/// <summary>
		/// Needs a non-empty gateway host name. Without one it shows a validation message; with one
		/// it runs the credentials sheet for the same engine and connection model.
		/// </summary>
		void ConfigureCredentials(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(ConnectionModel.RDPConnection.GatewayHostname))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.GatewayServerRequired);
			}
			else
			{
				RemoteDesktopConnectionGatewayCredentialsViewController controller =
					new RemoteDesktopConnectionGatewayCredentialsViewController(Engine, ConnectionModel);
				DialogHelper.RunSheetForController(controller, true);
			}
		}

		private void LogonMethodChanged()
		{
			// True only for the TsGateway source; every other source disables the access-token
			// field.
			GatewayAccessTokenSelected = ConnectionModel.Connection.RDP.GatewayCredentialsSource == RDPGatewayCredentialsSource.TsGateway;
		}
	}
}
