/*
 * Runs the general tab of the remote desktop connection settings, binding the port selector and
 * password field to the shared ConnectionModel and exposing KVO-compliant flags that the view
 * binds to. AwakeFromNib splits the model's Url into host and port, computes the initial
 * visibility and enabled flags, then registers observers so later changes to RDP type, credential
 * source mode, URL and batch type editing keep those flags and the host in step. On OK,
 * OnBeforeOKClick rebuilds Url from host and port and blanks fields that the chosen type or
 * disabled login leave unused, then defers to the base check.
 */
#region

using System;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

#endregion

namespace Daldevel.RemoteDesktopManager
{
	[Register("RemoteDesktopConnectionGeneralTabViewController")]
	public class RemoteDesktopConnectionGeneralTabViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Batch-edit opt-in flags: while BatchEdit is set, the logon and type controls stay
		/// disabled until the matching flag is true.
		/// </summary>
		private bool _editLogonInBatch;
		private bool _editTypeInBatch;
		private bool _hyperVVisible;
		private bool _roleNameVisible;
		/// <summary>
		/// Starts true, but AwakeFromNib overwrites it from the credential mode and BatchEdit.
		/// </summary>
		private bool _loginEnabled = true;
		private bool _typeEditEnabled = true;

		#region Outlets

		[Outlet]
		private PortSelectorView psPort { get; set; }

		[Outlet]
		private RDMPasswordView pvDatabasePassword { get; set; }

		#endregion

		#region Properties

		[Export("editLogonInBatch")]
		public bool EditLogonInBatch
		{
			get => _editLogonInBatch;
			set
			{
				// Each setter brackets its write with WillChangeValue and DidChangeValue using the
				// exported key, so bindings and observers on that key see the change; a mismatched
				// key would leave bound controls stale.
				WillChangeValue("editLogonInBatch");
				_editLogonInBatch = value;
				// Batch logon editing follows the same rule as the credential mode observer.
				LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0 && (!BatchEdit || value);
				DidChangeValue("editLogonInBatch");
			}
		}

		[Export("editTypeInBatch")]
		public bool EditTypeInBatch
		{
			get => _editTypeInBatch;
			set
			{
				// TypeEditEnabled is not set here; the observer that AwakeFromNib registers on
				// this key recomputes it.
				WillChangeValue("editTypeInBatch");
				_editTypeInBatch = value;
				DidChangeValue("editTypeInBatch");
			}
		}

		[Export("infoImage")]
		public NSImage InfoImage => ImageResources.RibbonInformationSmall;

		/// <summary>
		/// Fills the resource format with the lowercase domain label plus a literal " (.\)" suffix.
		/// </summary>
		[Export("infoText")]
		public string InfoText => string.Format(UIResources.lblDomainFormatX, UIResources.lblDomainLowercase + " (.\\)");

		[Export("typeEditEnabled")]
		public bool TypeEditEnabled
		{
			get => _typeEditEnabled;
			set
			{
				WillChangeValue("typeEditEnabled");
				_typeEditEnabled = value;
				DidChangeValue("typeEditEnabled");
			}
		}

		[Export("hyperVVisible")]
		public bool HyperVVisible
		{
			get => _hyperVVisible;
			set
			{
				WillChangeValue("hyperVVisible");
				_hyperVVisible = value;
				DidChangeValue("hyperVVisible");
			}
		}

		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get => _loginEnabled;
			set
			{
				WillChangeValue("loginEnabled");
				_loginEnabled = value;
				DidChangeValue("loginEnabled");
			}
		}

		[Export("roleNameVisible")]
		public bool RoleNameVisible
		{
			get => _roleNameVisible;
			set
			{
				WillChangeValue("roleNameVisible");
				_roleNameVisible = value;
				DidChangeValue("roleNameVisible");
			}

		}

		#endregion


		#region Accessors

		/// <summary>
		/// Casts base.View, so it throws if the loaded root view is of another type.
		/// </summary>
		public new RemoteDesktopConnectionGeneralTabView View => (RemoteDesktopConnectionGeneralTabView)base.View;

		#endregion


		#region Constructors

		public RemoteDesktopConnectionGeneralTabViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RemoteDesktopConnectionGeneralTabViewController(NSCoder coder)
			: base(coder)
		{
		}

		/// <summary>
		/// Names the nib that supplies the psPort and pvDatabasePassword outlets.
		/// </summary>
		public RemoteDesktopConnectionGeneralTabViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, "RemoteDesktopConnectionGeneralTabView", NSBundle.MainBundle)
		{
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Binds the selector's value to ConnectionModel.RDPPort, which InitializeHostValue
			// fills from the URL and UpdateUrl reads back.
			psPort.Bind("value", ConnectionModel, "RDPPort");
			psPort.DefaultPortLabel = 3389;

			pvDatabasePassword.ShowOptionButton = true;
			pvDatabasePassword.ShowToggleButton = true;

			// The continuous-update option pushes each keystroke into RDPConnection.Password
			// rather than waiting for editing to end.
			pvDatabasePassword.TextField.Bind(new NSString("value"), ConnectionModel.RDPConnection, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			// The password field's "enabled" state follows loginEnabled, so it changes with
			// credential mode and batch editing.
			pvDatabasePassword.TextField.Bind(new NSString("enabled"), this, "loginEnabled", null);
			// The show-password toggle follows the model's allowViewPasswordAction.
			pvDatabasePassword.Bind("toggleSecure", ConnectionModel, "allowViewPasswordAction", null);

			// Runs after the port binding, so the extracted port reaches psPort through that
			// binding.
			InitializeHostValue();


			// Type 2 shows the Hyper-V field and type 1 the role name; a null type hides both.
			// These starting values match the RDPType observer below, which only reports later
			// changes.
			HyperVVisible = ConnectionModel.RDPConnection.RDPTypeValue != null && ConnectionModel.RDPConnection.RDPTypeValue.Value == 2;
			RoleNameVisible = ConnectionModel.RDPConnection.RDPTypeValue != null && ConnectionModel.RDPConnection.RDPTypeValue.Value == 1;


			// The starting state ignores EditLogonInBatch, so in batch edit login begins disabled
			// until that flag is set.
			LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0 && !BatchEdit;

			ObservingHandler.StartObserving(ConnectionModel.RDPConnection, "RDPType", NSKeyValueObservingOptions.New, (path, sender, change) =>
			{
				// Anything that is not an EnumValueModel counts as null and hides both fields.
				var newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;

				HyperVVisible = newValue != null && newValue.Value == 2;
				RoleNameVisible = newValue != null && newValue.Value == 1;

			});

			ObservingHandler.StartObserving(ConnectionModel, "CredentialSourceMode", NSKeyValueObservingOptions.New, (path, sender, change) =>
			{
				var newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;

				// Example: mode 0 in batch edit with EditLogonInBatch false gives false, and any
				// mode other than 0 gives false whatever the batch flags are.
				LoginEnabled = newValue != null && newValue.Value == 0 && (!BatchEdit || EditLogonInBatch);
			});

			ObservingHandler.StartObserving(ConnectionModel, "URL", NSKeyValueObservingOptions.New, (path, sender, change) =>
			{
				// A new URL is copied into the host only while the host is blank, so a host that
				// is already set is kept.
				if (String.IsNullOrWhiteSpace((string)ConnectionModel.RDPHost))
				{
					ConnectionModel.RDPHost = change[AppkitConstants.NSKeyValueChangeNewKey].ToString();
				}
			});

			// Observing its own exported key makes changes through the setter or bindings
			// recompute TypeEditEnabled; the next assignment sets the starting value because the
			// observer reports only new values.
			ObservingHandler.StartObserving(this, "editTypeInBatch", NSKeyValueObservingOptions.New, ((path, sender, change) => TypeEditEnabled = !BatchEdit || EditTypeInBatch));
			TypeEditEnabled = !BatchEdit || EditTypeInBatch;
		}

		private void InitializeHostValue()
		{
			// In batch edit the host keeps its current value, and only the port is re-derived from
			// Url.
			if (!this.BatchEdit)
			{
				ConnectionModel.RDPHost = BusinessHelper.TrimPort(ConnectionModel.Url);
			}

			ConnectionModel.RDPPort = BusinessHelper.ExtractPort(ConnectionModel.Url, 0);
		}

		public override bool OnBeforeOKClick()
		{
			// Url is rebuilt first, so the base check and the saved model see host and port
			// merged.
			this.UpdateUrl();

			// Clears the role name unless the type is 1 and the Hyper-V ID unless the type is 2; a
			// null type clears neither.
			if (ConnectionModel.RDPConnection.RDPTypeValue != null && ConnectionModel.RDPConnection.RDPTypeValue.Value != 1)
			{
				ConnectionModel.RDPConnection.AzureRoleName = string.Empty;
			}

			if (ConnectionModel.RDPConnection.RDPTypeValue != null && ConnectionModel.RDPConnection.RDPTypeValue.Value != 2)
			{
				ConnectionModel.RDPConnection.HyperVInstanceID = string.Empty;
			}

			// When login is disabled, credential prompting is turned off as well.
			if (!LoginEnabled)
			{
				ConnectionModel.PromptCredentials = false;
			}

			return base.OnBeforeOKClick();
		}

		private void UpdateUrl()
		{

			// The port is appended only when it is at least 1 and differs from the default.
			// Example: host srv with port 3390 gives "srv:3390", while port 0 or the default port
			// gives just "srv".
			if (ConnectionModel.RDPPort >= 1 && ConnectionModel.RDPPort != RDPConnectionTypeDescriptor.DefaultPort)
			{
				ConnectionModel.Url = ConnectionModel.RDPHost + ":" + ConnectionModel.RDPPort;
			}
			else
			{
				ConnectionModel.Url = ConnectionModel.RDPHost;
			}
		}

		/// <summary>
		/// Each outlet is disposed and then nulled, so a second call skips it instead of disposing
		/// it twice.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (psPort != null)
			{
				psPort.Dispose();
				psPort = null;
			}

			if (pvDatabasePassword != null)
			{
				pvDatabasePassword.Dispose();
				pvDatabasePassword = null;
			}
		}

		[Action("butBrowseClick:")]
		void ButBrowseClick(NSObject sender)
		{
			// A null result leaves RDPHost unchanged.
			string host = Kernel.UIService.SelectHost(null);

			if (host != null)
			{
				ConnectionModel.RDPHost = host;
			}
		}

		[Action("butBrowseHyperVClick:")]
		void ButBrowseHyperVClick(NSObject sender)
		{
			var connection = ConnectionModel.Connection;

			// Without remote command support, the method shows a message and stops. The remedy
			// text switches to the data-source variant only when a data source exists and supports
			// remote commands through it.
			if (!RemoteCommandManager.SupportsRemoteCommands(connection))
			{
				var msg = MsgResources.CantBrowseHyperVVirtualMachines;
				var remedy = MsgResources.SetAccessModeToCustomDaldevelProxyOrExistingDaldevelProxy;

				if (Kernel.ConnectionService.DataSource != null)
				{
					if (Kernel.ConnectionService.DataSource.SupportRemoteCommandsThroughDataSource)
					{
						remedy = MsgResources.SetAccessModeToDataSourceCustomDaldevelProxyOrExistingDaldevelProxy;
					}
				}

				Kernel.UIService.ShowMessage(msg, remedy);
				return;
			}


			// The dialog gets the connection and current host, and is preselected with the stored
			// instance ID.
			var dialog = new SelectFromHyperVInstanceViewController(connection, ConnectionModel.RDPHost);
			dialog.SetCurrentVirtualMachine(ConnectionModel.RDPConnection.HyperVInstanceID);

			// Only an OK result with a selected machine overwrites HyperVInstanceID, and the value
			// stored is the machine's Name.
			if (DialogHelper.RunSheetForController(dialog) == System.Windows.Forms.DialogResult.OK)
			{
				if (dialog.CurrentVirtualMachine != null)
				{
					ConnectionModel.RDPConnection.HyperVInstanceID = dialog.CurrentVirtualMachine.Name;
				}
			}
		}
	}
}
