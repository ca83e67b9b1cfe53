/*
 * Drives the general settings tab of a remote desktop connection editor. It binds the port
 * selector and password view to the shared ConnectionModel, and exposes key-value-observable flags
 * that the view binds to in order to enable or show controls. AwakeFromNib wires the bindings,
 * splits the stored Url into host and port, and seeds the flags. It then starts observers so that
 * later changes to connection type, credential source, host and batch type editing keep those
 * flags current. On OK, OnBeforeOKClick rebuilds Url from host and port and clears fields that
 * don't apply to the selected connection type, then defers to the base check.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System.Windows.Forms;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopConnectionGeneralTabViewController")]
    public class RemoteDesktopConnectionGeneralTabViewController : BaseSettingsViewController
    {
		[Outlet]
		private Client.Controls.PortSelectorView psPort { get; set; }

		[Outlet]
		private Client.Controls.RDMPasswordView pvDatabasePassword { get; set; }

		bool _editLogon;
		[Export("editLogonInBatch")]
		public bool EditLogonInBatch
		{
			get => _editLogon;
			set
			{
                // WillChangeValue and DidChangeValue bracket every setter in this class so that
                // bindings and observers on the exported key are notified; the key string must
                // match the Export name exactly.
                this.WillChangeValue("editLogonInBatch");
                _editLogon = value;
				// Batch logon editing follows the same rule as the credential source observer.
				LoginEnabled = ConnectionModel.CredentialSourceModeValue is object && ConnectionModel.CredentialSourceModeValue.Value == (int)UserPasswordSourceType.Custom && (!BatchEdit || value);
                this.DidChangeValue("editLogonInBatch");
			}
		}

		bool _editType;
		[Export("editTypeInBatch")]
		public bool EditTypeInBatch
		{
			get => _editType;
			set
			{
                this.WillChangeValue("editTypeInBatch");
                _editType = value;
                this.DidChangeValue("editTypeInBatch");
			}
		}
		
		[Export("infoImage")]
        public NSImage InfoImage => ImageResources.RibbonInformationSmall;
		
		[Export("infoText")]
		public string InfoText => string.Format(UIResources.lblDomainFormatX, UIResources.lblDomainLowercase + " ({0})");

		/// <summary>
		/// Starts true and is then set in AwakeFromNib; only in batch editing can it become false,
		/// following EditTypeInBatch.
		/// </summary>
		bool _typeEditEnabled = true;
		[Export("typeEditEnabled")]
		public bool TypeEditEnabled
		{
			get { return _typeEditEnabled; }
			set
			{
				this.WillChangeValue("typeEditEnabled");
				_typeEditEnabled = value;
				this.DidChangeValue("typeEditEnabled");
			}
		}

		bool _hyperVVisible;
		[Export("hyperVVisible")]
		public bool HyperVVisible
		{
			get { return _hyperVVisible; }
			set
			{
				this.WillChangeValue("hyperVVisible");
				_hyperVVisible = value;
				this.DidChangeValue("hyperVVisible");
			}
		}

        /// <summary>
        /// Starts true until AwakeFromNib computes it; OnBeforeOKClick reads it to decide whether
        /// PromptCredentials is cleared.
        /// </summary>
        bool _loginEnabled = true;
        [Export("loginEnabled")] 
		public bool LoginEnabled {
			get
			{
				return _loginEnabled;
			}
			set
			{
                this.WillChangeValue("loginEnabled");
				_loginEnabled = value;
                this.DidChangeValue("loginEnabled");
			}
		}

        bool _roleNameVisible;
        [Export("roleNameVisible")]
        public bool RoleNameVisible
        {
            get
            {
                return _roleNameVisible;
            }
            set
            {
                this.WillChangeValue("roleNameVisible");
                _roleNameVisible = value;
                this.DidChangeValue("roleNameVisible");
            }
        }

        #region Constructors
        public RemoteDesktopConnectionGeneralTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionGeneralTabViewController(NSCoder coder) : base(coder)
        {
        }

        public RemoteDesktopConnectionGeneralTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, Resources.RemoteDesktopGeneralTabView_ID, NSBundle.MainBundle)
        {

        }
        #endregion

        public new RemoteDesktopConnectionGeneralTabView View => (RemoteDesktopConnectionGeneralTabView)base.View;

        [Foundation.Action("butBrowseClick:")]
        private void butBrowseClick(Foundation.NSObject sender)
        {
            var host = Kernel.UIService.SelectHost();

            // A null result from the host picker leaves RDPHost unchanged.
            if (host is object)
                ConnectionModel.RDPHost = host;
        }

        [Foundation.Action("butBrowseHyperVClick:")]
        private void butBrowseHyperVClick(Foundation.NSObject sender)
        {
            var connection = ConnectionModel.Connection;

            // Hyper-V machines can only be listed through remote commands; otherwise a message is
            // shown, and its advice switches to the data-source wording when the current data
            // source supports remote commands through itself.
            if (!RemoteCommandManager.SupportsRemoteCommands(connection))
            {
                var msg = MsgResources.CantBrowseHyperVVirtualMachines;
                var owctrl = MsgResources.SetAccessModeToCustomDaldevelProxyOrExistingDaldevelProxy;
                if (Kernel.ConnectionService.DataSource is object)
                {
                    if (Kernel.ConnectionService.DataSource.SupportRemoteCommandsThroughDataSource)
                    {
                        owctrl = MsgResources.SetAccessModeToDataSourceCustomDaldevelProxyOrExistingDaldevelProxy;
                    }
                }

                Kernel.UIService.ShowMessage(msg, owctrl);
                return;
            }

            var hVInstance = new SelectFromHyperVInstanceViewController(connection, ConnectionModel.RDPHost);

            // Preselects the stored instance; the ID is written back only when the sheet returns
            // OK with a non-null selection, and the machine's Name is stored as the ID.
            hVInstance.SetCurrentVirtualMachine(ConnectionModel.RDPConnection.HyperVInstanceID);
            var result = DialogHelper.RunSheetForController(hVInstance);
            if (result == DialogResult.OK)
            {
                if (hVInstance.CurrentVirtualMachine is object)
                {
                    ConnectionModel.RDPConnection.HyperVInstanceID = hVInstance.CurrentVirtualMachine.Name;
                }
            }
        }
		
        /// <summary>
        /// Disposes each outlet and clears its property, so a second call finds null and does
        /// nothing.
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

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            psPort.Bind("value", ConnectionModel, "PortModel", null);
			// The selector reads and writes PortModel through the binding; 3389 is only the label
			// value shown for the default port.
			psPort.DefaultPortLabel = 3389;

			pvDatabasePassword.ShowOptionButton = true;
			pvDatabasePassword.ShowToggleButton = true;
			// Continuous updates push every keystroke into RDPConnection.Password rather than
			// waiting for editing to end; the enabled state follows loginEnabled, so the field
			// locks whenever LoginEnabled turns false.
			pvDatabasePassword.TextField.Bind(new NSString(nameof(pvDatabasePassword.Value)), ConnectionModel.RDPConnection, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			pvDatabasePassword.Bind("enabled", this, "loginEnabled", null);
			pvDatabasePassword.Bind("PasswordModel", ConnectionModel, "PasswordModel", null);

			// Splits Url into RDPHost and RDPPort before the flags and observers are set up;
			// HandleUrl reverses this on OK.
			HandlePort();

			HyperVVisible = ConnectionModel.RDPConnection.RDPTypeValue is object && ConnectionModel.RDPConnection.RDPTypeValue.Value == (int)TSConnectionType.HyperV;
            RoleNameVisible = ConnectionModel.RDPConnection.RDPTypeValue is object ? ConnectionModel.RDPConnection.RDPTypeValue.Value == (int)TSConnectionType.AzureRemoteDesktop : false;
            // In batch editing the logon starts disabled even for a Custom source, until
            // EditLogonInBatch is set to true.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue is object && ConnectionModel.CredentialSourceModeValue.Value == (int)UserPasswordSourceType.Custom && !BatchEdit;
            ObservingHandler.StartObserving(ConnectionModel.RDPConnection, "RDPType", NSKeyValueObservingOptions.New, (arg1, arg2, arg3) =>
			{
				var enm = arg3[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
				HyperVVisible = enm is object ? enm.Value == (int)TSConnectionType.HyperV : false;
				RoleNameVisible = enm is object ? enm.Value == (int)TSConnectionType.AzureRemoteDesktop : false;
			});
			ObservingHandler.StartObserving(ConnectionModel, "CredentialSourceMode", NSKeyValueObservingOptions.New, (arg1, arg2, arg3) =>
			{
                var enm = arg3[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                // Custom and not batch gives true; Custom in batch gives EditLogonInBatch; a null
                // value or any other source gives false.
                LoginEnabled = enm is object ? enm.Value == (int)UserPasswordSourceType.Custom ? BatchEdit ? EditLogonInBatch : true : false : false; 
			});
			ObservingHandler.StartObserving(ConnectionModel, "Host", NSKeyValueObservingOptions.New, (arg1, arg2, arg3) =>
			{
				// Copies the new Host into RDPHost only while RDPHost is blank, so a host already
				// entered on this tab is not overwritten.
				if(string.IsNullOrWhiteSpace(ConnectionModel.RDPHost))
					ConnectionModel.RDPHost = (arg3[AppkitConstants.NSKeyValueChangeNewKey]).ToString();
			});
			ObservingHandler.StartObserving(this, "editTypeInBatch", NSKeyValueObservingOptions.New, (arg1, arg2, arg3) =>
			{
				TypeEditEnabled = BatchEdit ? EditTypeInBatch : true;
			});
			
			// The observer only fires on later changes, so the initial value is set here: enabled
			// outside batch editing, or when the batch type box is on.
			TypeEditEnabled = !BatchEdit || EditTypeInBatch;
        }

		public override bool OnBeforeOKClick()
		{
			// Runs first so that Url reflects any host or port edits before the base handling sees
			// the model.
			HandleUrl();

			// Fields are cleared only when a type is set and differs; with a null type, both the
			// Azure role name and the Hyper-V ID are kept.
			if (ConnectionModel.RDPConnection.RDPTypeValue is object && ConnectionModel.RDPConnection.RDPTypeValue.Value != (int)TSConnectionType.AzureRemoteDesktop)
			{
				ConnectionModel.RDPConnection.AzureRoleName = string.Empty;
			}

			if (ConnectionModel.RDPConnection.RDPTypeValue is object && ConnectionModel.RDPConnection.RDPTypeValue.Value != (int)TSConnectionType.HyperV)
			{
				ConnectionModel.RDPConnection.HyperVInstanceID = string.Empty;
			}

			// Without login editing, credential prompting is switched off too.
			if (!LoginEnabled)
				ConnectionModel.PromptCredentials = false;

			return base.OnBeforeOKClick();
		}

        private void HandlePort()
        {
            // In batch editing the host is left as it is, since a single Url does not describe
            // every edited entry; the port is still taken from Url.
            if (!BatchEdit)
                ConnectionModel.RDPHost = BusinessHelper.TrimPort(ConnectionModel.Url);

            ConnectionModel.RDPPort = BusinessHelper.ExtractPort(ConnectionModel.Url);
        }

		private void HandleUrl()
		{
			// Ports below 1 or equal to DefaultPort are left out of Url. Example: host srv with
			// port 0 gives srv, and with a non-default port p gives srv:p.
			if (ConnectionModel.RDPPort < 1 || ConnectionModel.RDPPort == RDPConnectionTypeDescriptor.DefaultPort)
			{
				ConnectionModel.Url = ConnectionModel.RDPHost;
			}
			else
			{
				ConnectionModel.Url = ConnectionModel.RDPHost + ":" + ConnectionModel.RDPPort.ToString();
			}
		}
    }
}
