/*
 * Controls the port-forward connection settings sheet and binds its outlets through key-value
 * coding to ConnectionModel and its Terminal. AwakeFromNib wires the password and PIN fields, the
 * port selector and the SSH gateway list. It also sets up the table's add, edit and remove
 * actions, which run EditPortForwardViewController sheets. Observers keep LoginEnabled and
 * BrowseAlgorithmSupportEnable in step with the credential source mode and the algorithm support
 * mode. On OK, OnBeforeOKClick validates, clears an always-ask password, writes the gateway list
 * back to the connection, and lets the private key view give the final answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The Register name must match the class name used in the nib. The attribute pairs this editor
	/// with NativePortForwardConnectionTypeDescriptor.
	/// </summary>
	[Register("PortForwardConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(NativePortForwardConnectionTypeDescriptor))]
	public class PortForwardConnectionSettingsViewController : BaseSettingsViewController
	{
		public PortForwardConnectionSettingsViewController(IntPtr handle) : base(handle)
		{

		}

		[Export("initWithCoder:")]
		public PortForwardConnectionSettingsViewController(NSCoder coder) : base(coder)
		{

		}

		/// <summary>
		/// Loads the interface from the nib of the same name in the main bundle and hands the
		/// descriptor to BaseSettingsViewController.
		/// </summary>
		public PortForwardConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "PortForwardConnectionSettingsViewController", NSBundle.MainBundle)
		{

		}

		/// <summary>
		/// Outlets are filled by the nib loader, so they are still null until AwakeFromNib runs.
		/// </summary>
		[Outlet]
		ActionBar abActions { get; set; }

		[Outlet]
		NSArrayController acPortForwards { get; set; }

		[Outlet]
		SSHGatewayListView gatewayListView { get; set; }

		[Outlet]
		PrivateKeyView pkPrivateKeyView { get; set; }

		[Outlet]
		PortSelectorView psPort { get; set; }

		[Outlet]
		RDMPasswordView pvPassword { get; set; }

		[Outlet]
		RDMPasswordView pvSmartcardPin { get; set; }

		[Outlet]
		RDMTableView tvPortForwards { get; set; }

		/// <summary>
		/// Opens the algorithm-support sheet on the current connection. The sheet's result is not
		/// checked.
		/// </summary>
		[Action("BrowseAlgorithmSupport:")]
		private void BrowseAlgorithmSupport(NSObject sender)
		{
			DialogHelper.RunSheetForController(new SelectTerminalAlgorithmSupportSettingsViewController(ConnectionModel.Connection));
		}

		/// <summary>
		/// Each outlet is disposed and set to null, so the managed wrapper stops holding the native
		/// object.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (abActions != null)
			{
				abActions.Dispose();
				abActions = null;
			}

			if (acPortForwards != null)
			{
				acPortForwards.Dispose();
				acPortForwards = null;
			}

			if (pkPrivateKeyView != null)
			{
				pkPrivateKeyView.Dispose();
				pkPrivateKeyView = null;
			}

			if (psPort != null)
			{
				psPort.Dispose();
				psPort = null;
			}

			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (pvSmartcardPin != null)
			{
				pvSmartcardPin.Dispose();
				pvSmartcardPin = null;
			}

			if (tvPortForwards != null)
			{
				tvPortForwards.Dispose();
				tvPortForwards = null;
			}

			if (gatewayListView != null)
			{
				gatewayListView.Dispose();
				gatewayListView = null;
			}
		}

		/// <summary>
		/// Shadows the base View with the concrete type. The cast throws if the nib supplies a view
		/// of another class.
		/// </summary>
		public PortForwardConnectionSettingsView View
		{
			get { return (PortForwardConnectionSettingsView)base.View; }
		}

		/// <summary>
		/// The setter sends WillChangeValue and DidChangeValue around the assignment, so anything
		/// bound to browseAlgorithmSupportEnable is refreshed.
		/// </summary>
		private bool _browseAlgorithmSupportEnable;
		[Export("browseAlgorithmSupportEnable")]
		private bool BrowseAlgorithmSupportEnable
		{
			get { return _browseAlgorithmSupportEnable; }
			set
			{
				WillChangeValue("browseAlgorithmSupportEnable");
				_browseAlgorithmSupportEnable = value;
				DidChangeValue("browseAlgorithmSupportEnable");
			}
		}

		/// <summary>
		/// Starts as true until AwakeFromNib computes it from the credential source mode.
		/// </summary>
		private bool _loginEnabled = true;
		[Export("loginEnabled")]
		private bool LoginEnabled
		{
			get { return _loginEnabled; }
			set
			{
				WillChangeValue("loginEnabled");
				_loginEnabled = value;
				DidChangeValue("loginEnabled");
			}
		}

		/// <summary>
		/// pvPassword binds its hidden state to this value. It is computed on read and sends no
		/// change notifications.
		/// </summary>
		[Export("sharedPasswordEnabled")]
		private bool SharedPasswordEnabled
		{
			get { return !Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword; }
		}

		/// <summary>
		/// Starts as an empty array rather than null, so a binding to sortDescriptors gets no
		/// ordering instead of a null value.
		/// </summary>
		private NSSortDescriptor[] _sortDescriptors = new NSSortDescriptor[] { };
		[Export("sortDescriptors")]
		private NSSortDescriptor[] SortDescriptors
		{
			get { return _sortDescriptors; }
			set
			{
				WillChangeValue("sortDescriptors");
				_sortDescriptors = value;
				DidChangeValue("sortDescriptors");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// && binds tighter than ||, so the flag is true when the connection is private or its
			// direct parent is private. Example: a non-private connection under a private parent
			// gives true. A grandparent's flag is never checked.
			ConnectionModel.Terminal.IsPrivate = ConnectionModel?.Connection != null && (ConnectionModel.Connection.IsPrivate || ConnectionModel.Connection.Parent != null && ConnectionModel.Connection.Parent.IsPrivate);
			// Copies the flag so both terminal settings objects agree.
			ConnectionModel.TerminalMac.IsPrivate = ConnectionModel.Terminal.IsPrivate;

			// The key paths are relative to this controller and reach into the private key view.
			pkPrivateKeyView.Initialize(this, "pkPrivateKeyView.PrivateKeyValue", "pkPrivateKeyView.PrivateKeyFilepath", "pkPrivateKeyView.PrivateKeyConnectionID", "pkPrivateKeyView.PrivateValutString");
			psPort.Bind(new NSString("port"), ConnectionModel.Terminal, "port", new NSDictionary());
			// The selector writes to Terminal.port and shows 22 as the default.
			psPort.DefaultPortLabel = 22;

			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;
			// Continuous updates push each keystroke to Terminal.Password instead of waiting for
			// editing to end.
			pvPassword.TextField.Bind(new NSString("value"), ConnectionModel.Terminal, "Password", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, true));
			pvPassword.Bind(new NSString("enabled"), this, "loginEnabled", new NSDictionary());
			pvPassword.Bind(new NSString("hidden"), this, "sharedPasswordEnabled", new NSDictionary());
			// The negate transformer makes hidden2 true exactly when AlwaysAskForPassword is
			// false.
			pvPassword.Bind(new NSString("hidden2"), ConnectionModel.Terminal, "AlwaysAskForPassword", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName));
			pvPassword.Bind(new NSString("textId"), ConnectionModel, "textId", new NSDictionary());

			pvSmartcardPin.ShowOptionButton = true;
			pvSmartcardPin.ShowToggleButton = true;
			pvSmartcardPin.TextField.Bind(new NSString("value"), this, "pvSmartcardPin.Value", null);
			pvSmartcardPin.Bind(new NSString("enabled"), this, "smartcardPin", null);
			pvSmartcardPin.Bind(new NSString("textId"), ConnectionModel, "textId", null);

			// Only the New option is requested, so this block fires on later changes but not now.
			// For that reason the current value is applied on the next statement. Login is enabled
			// only for the mode whose Value is 0.
			ObservingHandler.StartObserving(ConnectionModel, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, (keyPath, ofObj, change) =>
			{
				var credentialSourceMode = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
				LoginEnabled = credentialSourceMode != null && credentialSourceMode.Value == 0;
			});
			// A null mode counts as not 0, so the login fields become disabled.
			LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0;

			// Starts with nothing selected.
			acPortForwards.SelectionIndexes = new NSIndexSet();
			// Runs the edit sheet with no existing port forward. Only an OK result adds the new
			// model to the array controller. The button is enabled only while isEditable is true.
			abActions.AddActionButton((sender, e) =>
			{
				var dialog = new EditPortForwardViewController((PortForward)null);
				if (DialogHelper.RunSheetForController(dialog) != DialogResult.OK)
				{
					return;
				}

				acPortForwards.AddObject(dialog.PortForwardModel);

			}, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd).Bind(new NSString("enabled"), this, "isEditable", new NSDictionary());

			// Opens the sheet on the first selected item and, on OK, copies all five fields back
			// into the existing model in place. Cancel leaves the model untouched.
			var btnEdit = abActions.AddActionButton((sender, e) =>
			{
				var portForward = GetSelectedPortForward();
				if (portForward == null)
				{
					return;
				}

				var dialog = new EditPortForwardViewController(portForward.PortForward);
				if (DialogHelper.RunSheetForController(dialog) != DialogResult.OK)
				{
					return;
				}

				portForward.Source = dialog.PortForwardModel.Source;
				portForward.SourcePort = dialog.PortForwardModel.SourcePort;
				portForward.Destination = dialog.PortForwardModel.Destination;
				portForward.DestinationPort = dialog.PortForwardModel.DestinationPort;
				portForward.Mode = dialog.PortForwardModel.Mode;
			}, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);
			btnEdit.Bind(new NSString("enabled"), this, "isEditable", new NSDictionary());
			// Visibility follows the count of selected objects, passed through
			// HasSelectionTransformer.
			btnEdit.Bind(new NSString("hidden"), acPortForwards, "selectedObjects.@count", new NSDictionary(AppkitConstants.NSValueTransformerBindingOption, new HasSelectionTransformer()));

			// The delete key reuses this same handler through SetDeleteAction.
			var btnRemove = abActions.AddActionButton(btnRemove_Click, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove);
			btnRemove.Bind(new NSString("enabled"), this, "isEditable", new NSDictionary());
			btnRemove.Bind(new NSString("hidden"), acPortForwards, "selectedObjects.@count", new NSDictionary(AppkitConstants.NSValueTransformerBindingOption, new HasSelectionTransformer()));

			// Repeats the Edit button logic, so a field added there must also be copied here.
			tvPortForwards.DoubleClick += (s, e) =>
			{
				var portForwardModel = GetSelectedPortForward();
				if (portForwardModel == null)
				{
					return;
				}

				var dialog = new EditPortForwardViewController(portForwardModel.PortForward);
				if (DialogHelper.RunSheetForController(dialog) != DialogResult.OK)
				{
					return;
				}

				portForwardModel.Source = dialog.PortForwardModel.Source;
				portForwardModel.SourcePort = dialog.PortForwardModel.SourcePort;
				portForwardModel.Destination = dialog.PortForwardModel.Destination;
				portForwardModel.DestinationPort = dialog.PortForwardModel.DestinationPort;
				portForwardModel.Mode = dialog.PortForwardModel.Mode;
			};

			// The second delegate decides whether delete is allowed: the view must be editable and
			// at least one row selected. A null SelectionIndexes makes the comparison false.
			tvPortForwards.SetDeleteAction(o => { btnRemove_Click(o, EventArgs.Empty); }, () =>
			{
				if (!this.IsEditable)
				{
					return false;
				}
				return acPortForwards.SelectionIndexes?.Count > 0;
			});

			// The Initial option runs the block once right away and again on each change. Browsing
			// is enabled only in Script mode.
			ObservingHandler.StartObserving(ConnectionModel.Terminal, "AlgorithmSupportMode", NSKeyValueObservingOptions.Initial, () =>
			{
				BrowseAlgorithmSupportEnable = ConnectionModel.Connection.Terminal.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Script;
			});

			gatewayListView.TranslatesAutoresizingMaskIntoConstraints = true;
			// The gateway list's enabled state follows IsEditable.
			gatewayListView.Bind(new NSString("enabled"), this, _P(x => x.IsEditable), null);

			// Gateways load only when gateway use is on. An existing gateway array is loaded and
			// the method returns, which skips the single-gateway fallback below.
			if (ConnectionModel.Terminal.UseSSHGateway)
			{
				if (!ArrayUtils.IsNullOrEmpty(ConnectionModel.Connection.Terminal.SSHGateways))
				{
					gatewayListView.LoadGateways(ConnectionModel.Terminal.TerminalConnection.SSHGateways, ConnectionModel.Connection);
					return;
				}


				// Otherwise one gateway is built from the flat SSHGateway fields with a fresh GUID
				// as its ID. This way settings held in those fields show up as a one-entry list.
				var sshGateway = new SSHGateway
				{
					ID = Guid.NewGuid().ToString(),
					Host = ConnectionModel.Connection.Terminal.SSHGatewayHost,
					Port = ConnectionModel.Connection.Terminal.SSHGatewayPort,
					PublicKeyValue = ConnectionModel.Connection.Terminal.SSHGatewayPublicKeyValue,
					PublicKeyComment = ConnectionModel.Connection.Terminal.SSHGatewayPublicKeyComment,
					Password = ConnectionModel.Connection.Terminal.SSHGatewayPassword,
					Username = ConnectionModel.Connection.Terminal.SSHGatewayUsername,
					CredentialSource = ConnectionModel.Connection.Terminal.SSHGatewayCredentialSource,
					PromptForCredentials = ConnectionModel.Connection.Terminal.SSHGatewayPromptForCredentials,
					CredentialDynamicValue = ConnectionModel.Connection.Terminal.SSHGatewayCredentialDynamicValue,
					CredentialConnectionID = ConnectionModel.Connection.Terminal.SSHGatewayCredentialConnectionID,
					CredentialDynamicDescription = ConnectionModel.Connection.Terminal.SSHGatewayCredentialDynamicDescription,
					CredentialConnectionGroup = ConnectionModel.Connection.Terminal.SSHGatewayCredentialConnectionGroup,
					PrivateVaultString = ConnectionModel.Connection.Terminal.SSHGatewayPrivateVaultString,
					PrivateKeyConnectionID = ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyConnectionID,
					PrivateKeyData = ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyData,
					PrivateKeyFileName = ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyFileName,
					PrivateKeyType = ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyType,
					PrivateKeyPassPhrase = ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyPassPhrase,
					PrivateKeyPromptForPassPhrase = ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyPromptForPassPhrase,
				};


				gatewayListView.LoadGateways(new[] { sshGateway }, ConnectionModel.Connection);
			}
		}

		/// <summary>
		/// Shows an error and returns false when there is no port forward (null or empty array). It
		/// does the same when the host is empty and the host repository is not used. Otherwise it
		/// returns true.
		/// </summary>
		public bool CanSaveFromControls()
		{
			if (ConnectionModel.Connection.Terminal.PortForwards == null || ConnectionModel.Connection.Terminal.PortForwards.Length < 1)
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.AtLeastOnePortForwardIsRequired);
				return false;
			}

			if (string.IsNullOrEmpty(ConnectionModel.Terminal.Host))
			{
				if (!ConnectionModel.UseHostRepository)
				{
					bool error = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Every check runs before any change, so a failed check leaves the password and the
		/// gateways untouched.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (!CanSaveFromControls())
			{
				return false;
			}

			// A password that is always asked for is blanked so it is not saved.
			if (ConnectionModel.Terminal.AlwaysAskForPassword)
			{
				ConnectionModel.Terminal.Password = string.Empty;
			}

			// With gateways turned off, an empty array is stored instead of null, and any entries
			// in the list are discarded.
			ConnectionModel.Connection.Terminal.SSHGateways = ConnectionModel.Terminal.UseSSHGateway ? gatewayListView.GetGateways() : new SSHGateway[] { };

			// The private key view has the last word. If it returns false, OK is refused even
			// though the password and gateway changes above have already been applied.
			return pkPrivateKeyView.OnBeforeOKClick();
		}

		/// <summary>
		/// Returns only the first selected item. It returns null when nothing is selected or when
		/// that item is not a PortForwardModel.
		/// </summary>
		private PortForwardModel GetSelectedPortForward()
		{
			if (acPortForwards.SelectedObjects != null && acPortForwards.SelectedObjects.Length != 0)
			{
				return acPortForwards.SelectedObjects[0] as PortForwardModel;
			}

			return null;
		}

		/// <summary>
		/// Does nothing without a selection or when the user answers No to the confirmation.
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			var indexes = acPortForwards.SelectedObjects;
			if (indexes == null || indexes.Length < 1)
			{
				return;
			}

			if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedSettings) == DialogResult.No)
			{
				return;
			}

			var count = acPortForwards.GetCount();

			// Drops selection indexes at or past the current count. Example: with a count of 3 and
			// a selection of {1, 4}, only index 1 is removed.
			var accounts = acPortForwards.SelectionIndexes.Where(i => i < count).ToArray();

			acPortForwards.Remove(NSIndexSet.FromArray(accounts));
		}
	}
}
