/*
 * Edits the general settings of a remote desktop connection and keeps the form in step with the
 * editor's data context. AwakeFromNib binds the port and password fields and splits the stored
 * Host into host and port. It then works out the Hyper-V visibility, the role-name visibility and
 * the login flag from the credential mode, and registers key-value observers that ObserveValue
 * uses to recompute those flags. Validate rebuilds Host through FillFields and blanks the options
 * the chosen mode does not use. Dispose removes the three observers that AwakeFromNib added.
 */
using System;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace SessionLogs
{
	[Register("RemoteDesktopConnectionGeneralTabViewController")]  
	public sealed class RemoteDesktopConnectionGeneralTabViewController : ConnectionEditorController
	{
		/// <summary>
		/// Values compared against the credential mode's Mode. Only mode 0 lets the logon fields be
		/// edited, mode 1 shows the role name, and mode 2 shows the Hyper-V selector.
		/// </summary>
		private const int DefaultCredentialMode = 0;
		private const int DaldevelProxyUsingRDGatewayMode = 1;
		private const int DaldevelProxyMode = 2;

		#region Constructors
        public RemoteDesktopConnectionGeneralTabViewController(IntPtr handle) : base(handle)
		{
		}

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionGeneralTabViewController(NSCoder coder) : base(coder)
		{
		}
        
        public RemoteDesktopConnectionGeneralTabViewController(EditorContext context) : base(context, "RemoteDesktopConnectionGeneralTabView", NSBundle.MainBundle)
        {
        }

        public RemoteDesktopConnectionGeneralTabView ConnectionView => (RemoteDesktopConnectionGeneralTabView) base.View;

		#endregion

	    [Export("editLogonInBatch")]
	    public bool EditLogonInBatch
	    {
	        get { return _editLogonInBatch; }
	        set
	        {
	            WillChangeValue("editLogonInBatch");
	            _editLogonInBatch = value;
	            // Recomputes the login flag on each set. In a batch edit the logon fields open
	            // only when this value is true and the mode is 0; outside a batch edit the value
	            // has no effect.
	            this.LoginEnabled = DataContext.CredentialConnectionModeCore != null && DataContext.CredentialConnectionModeCore.Mode == DefaultCredentialMode && (!IsBatchEdit || value);
	            DidChangeValue("editLogonInBatch");
	        }
	    }

        [Export("hyperVVisible")]
	    public bool HyperVVisible
	    {
	        get { return _hyperVVisible; }
	        set
	        {
	            WillChangeValue("hyperVVisible");
	            _hyperVVisible = value;
	            DidChangeValue("hyperVVisible");
	        }
	    }

        [Export("isRegistered")]
	    public bool IsRegistered
		{
			get { return AppSettings.Registration.IsRegistered; }
		}

        [Export("loginEnabled")]
		public bool LoginEnabled
		{
            get { return _loginEnabled; }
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
            get { return _roleNameVisible; }
            set
            {
                WillChangeValue("roleNameVisible");
                _roleNameVisible = value;
                DidChangeValue("roleNameVisible");
            }
        }
        
        public override void AwakeFromNib()
		{
            base.AwakeFromNib();

	        // Binds the port field to DataContext.Port, which SplitHostAndPort fills a few lines
	        // further down.
	        psPort.Bind("value", DataContext, "Port", BindingOptions.ValueBinding);
	        psPort.DefaultPort = 3389;
	        pvDatabasePassword.UseSystemAppearance = true;
	        pvDatabasePassword.StopTypingFieldPartialClear = true;
	        pvDatabasePassword.SecondaryIconControl.Bind("target", DataContext.Options, "PasswordOrPassphrase", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), ChangeKeys.OptionKey));
            // The password field's enabled state follows the loginEnabled key, so each
            // LoginEnabled change notification enables or greys out the field.
            pvDatabasePassword.Bind("enabled", this, "loginEnabled", BindingOptions.ValueBinding);
	        pvDatabasePassword.Bind("Password", DataContext, "Password", BindingOptions.ValueBinding);

            //Make sure string is setup
            SplitHostAndPort();

	        // Sets the initial visibility from the current mode, and a null mode hides both
	        // controls. After this, ObserveValue keeps them in step.
	        HyperVVisible = DataContext.Options.CredentialConnectionMode != null && DataContext.Options.CredentialConnectionMode.Mode == DaldevelProxyMode;
            RoleNameVisible = DataContext.Options.CredentialConnectionMode != null && DataContext.Options.CredentialConnectionMode.Mode == DaldevelProxyUsingRDGatewayMode;

            DataContext.Options.AddObserver(this, ArrayConverter.ToNSString("CredentialConnectionMode"), NSKeyValueObservingOptions.New, IntPtr.Zero);

	        // Applies the same rule as the EditLogonInBatch setter, with the batch value treated
	        // as false.
	        LoginEnabled = DataContext.CredentialConnectionModeCore != null && DataContext.CredentialConnectionModeCore.Mode == DefaultCredentialMode && !IsBatchEdit;

            // Each key path registered here has a matching RemoveObserver call in Dispose.
            DataContext.AddObserver(this, ArrayConverter.ToNSString("UseCurrentCredential"), NSKeyValueObservingOptions.New, IntPtr.Zero);	        
	        DataContext.AddObserver(this, ArrayConverter.ToNSString("Host"), NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		protected override void Dispose(bool disposing)
		{
		    // Removes exactly the three observations registered in AwakeFromNib, one call per
		    // AddObserver.
		    DataContext.Options.RemoveObserver(this, "CredentialConnectionMode", IntPtr.Zero);
		    DataContext.RemoveObserver(this, "UseCurrentCredential", IntPtr.Zero);
		    DataContext.RemoveObserver(this, "Host", IntPtr.Zero);            
            base.Dispose(disposing);
		}

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{
            if (observed == this.DataContext.Options)
		    {
                if ((string)keyPath == "CredentialConnectionMode")
                {
                    // The new mode comes from the change dictionary. If it is not a
                    // CandidateSession, the cast yields null and both the Hyper-V and role-name
                    // controls are hidden.
                    var newValue = change[ChangeKeys.NewKey] as CandidateSession;

                    HyperVVisible = newValue != null && newValue.Mode == DaldevelProxyMode;
                    RoleNameVisible = newValue != null && newValue.Mode == DaldevelProxyUsingRDGatewayMode;
                    return;
                }
		    }

            if (observed == this.DataContext)
            {
                if ((string)keyPath == "UseCurrentCredential")
                {
                    // Reads the current mode rather than the change value, since the key observed
                    // is UseCurrentCredential. Example: mode 0 in a batch edit with
                    // EditLogonInBatch false gives LoginEnabled false.
                    var newValue = DataContext.CredentialConnectionModeCore;

                    LoginEnabled = newValue != null && newValue.Mode == DefaultCredentialMode ? (IsBatchEdit ? EditLogonInBatch : true) : false;
                    return;
                }
            }

            if (observed == this.DataContext)
            {
                if ((string)keyPath == "Host")
                {
                    // Copies the new Host only into an empty or whitespace HostWithoutPort, so a
                    // host that is already filled in is not overwritten.
                    if (string.IsNullOrWhiteSpace(DataContext.HostWithoutPort))
                    {
                        DataContext.HostWithoutPort = change[ChangeKeys.NewKey].ToString();
                    }
                    return;
                }
            }

            // Any key or object not handled above goes to the base implementation.
            base.ObserveValue(keyPath, observed, change, context);
        }

        [Action("butBrowseClick:")]
        private void butBrowseClick(NSObject sender)
        {
            var str = AppSettings.MessageDialogs.ShowBrowseFileDialog(null);
            // A null result means no file was chosen, and the host stays unchanged.
            if (str != null)
            {
                DataContext.HostWithoutPort = str;
            }
        }

        [Action("butBrowseHyperVClick:")]
        private void butBrowseHyperVClick(NSObject sender)
        {
            var connection = DataContext.HyperVServerConnection;

            // When the server's virtual machines can't be browsed, an error is shown and no dialog
            // opens. The hint switches to the data-source wording when the current data source
            // supports remote commands.
            if (!AppSettings.HyperV.CanBrowseServerVirtualMachines(connection))
            {
                string message = MessageKey.CantBrowseHyperVVirtualMachines;
                string errorMessage = MessageKey.SetAccessModeToCustomDaldevelProxyOrExistingDaldevelProxy;
                if (AppSettings.DataSourceContainer.CurrentDataSource != null && AppSettings.DataSourceContainer.CurrentDataSource.SupportRemoteCommandsThroughDataSource)
                {
                    errorMessage = MessageKey.SetAccessModeToDataSourceCustomDaldevelProxyOrExistingDaldevelProxy;
                }

                AppSettings.MessageDialogs.ShowError(message, errorMessage);
                return;
            }
            
            HyperVInstanceViewController vmForm = new HyperVInstanceViewController(connection, DataContext.HostWithoutPort);
            // Pre-fills the search with the stored GUID. On OK, the selected machine's Name
            // becomes HyperVGuid, and a null selection leaves it unchanged.
            vmForm.SetSearchText(DataContext.Options.HyperVGuid);
            if (DialogPresenter.ShowDialog(vmForm) == DialogResult.OK)
            {
                if (vmForm.SelectedVirtualMachine != null)
                {
                    DataContext.Options.HyperVGuid = vmForm.SelectedVirtualMachine.Name;
                }
            }
        }
        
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

        public override bool Validate()
        {
            // Rebuilds Host from HostWithoutPort and Port before base validation, so the base
            // checks see the combined value.
            FillFields();

            // Blanks the role name unless the mode is 1 and the Hyper-V GUID unless the mode is 2,
            // so values for a mode that is not selected are not saved.
            if (DataContext.Options.CredentialConnectionMode.Mode != DaldevelProxyUsingRDGatewayMode)
            {
                DataContext.Options.RoleName = string.Empty;
            }
            if (DataContext.Options.CredentialConnectionMode.Mode != DaldevelProxyMode)
            {
                DataContext.Options.HyperVGuid = string.Empty;
            }
            // When the logon fields are disabled, UseCurrentCredential is forced to false.
            if (!LoginEnabled)
            {
                DataContext.UseCurrentCredential = false;
            }

            return base.Validate();
        }

        private void SplitHostAndPort()
        {
            // In a batch edit HostWithoutPort is left as it is, but Port is still parsed from
            // Host.
            if (!IsBatchEdit)
            {
                DataContext.HostWithoutPort = HostParser.GetHostWithoutPort(DataContext.Host);
            }
            
            // Passes 0 as the second argument, and FillFields treats a port below 1 as no port.
            DataContext.Port = HostParser.GetPort(DataContext.Host, 0);
        }

        private void FillFields()
        {
            // Example: HostWithoutPort "server" with Port 3390 gives "server:3390", provided 3390
            // is not LayoutConstants.DefaultPort. Port 0 or the default port gives just "server".
            if (DataContext.Port < 1 || DataContext.Port == LayoutConstants.DefaultPort)
            {
                DataContext.Host = DataContext.HostWithoutPort;
            }
            else
            {
                DataContext.Host = DataContext.HostWithoutPort + ":" + DataContext.Port;
            }
        }
        
        #region Outlets and fields

        [Outlet]
        private PortField psPort { get; set; }

        [Outlet]
        private PasswordField pvDatabasePassword { get; set; }

        private bool _editLogonInBatch;
        private bool _hyperVVisible;
        private bool _roleNameVisible;
        /// <summary>
        /// Starts true, so the logon fields stay enabled until AwakeFromNib computes the real
        /// value.
        /// </summary>
        private bool _loginEnabled = true;

        #endregion
    }
}
