/*
 * Edits a connection's LastPass credential settings. ButBrowseClick connects to the LastPass
 * service, lets the user pick an account, and stores the chosen name and id in the model's
 * LastPassSettings. AwakeFromNib turns on the password field's option and reveal buttons, then
 * binds them and the field to LastPassSettings, this controller and the model. Validate first runs
 * the base checks. For the LastPass credential type only, it then requires the entry fields
 * outside batch edit and writes fixed LastPass values into the credentials.
 */
namespace SessionLogs
{
	using System;

	using Foundation;
	using AppKit;

	[Register("LastPassCredentialSettingsViewController")]
	[DesignerType(typeof(LastPassCredentialSettingsDesigner))]
	public sealed class LastPassCredentialSettingsViewController : SettingsControllerBase
	{
		#region Constructors

		public LastPassCredentialSettingsViewController(nint handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public LastPassCredentialSettingsViewController (NSCoder coder) : base (coder)
		{
		}

		public LastPassCredentialSettingsViewController(ControllerContext main) : 
			base(main, LocalizedStrings.GetLocalizedString(1757), NSBundle.MainBundle)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Filled when the nib loads; AwakeFromNib casts it to SecureTextField, and
		/// ReleaseDesignerOutlets disposes it.
		/// </summary>
		[Outlet]
		private PasswordTextField pvPassword { get; set; }

		public LastPassCredentialSettingsView TypedView
		{
			get
			{
				return (LastPassCredentialSettingsView)(object)base.TypedView;
			}
		}

		#endregion

		#region Actions

		[Action("butBrowseClick:")]
		private void ButBrowseClick (NSObject sender)
		{
			// Connect receives the connection's credentials; if the service is still not connected
			// afterwards, the method stops here.
			ApplicationServices.LastPassService.Connect(base.Model.Connection.Credentials);

			if (!ApplicationServices.LastPassService.IsConnected)
			{
				return;
			}

			// The selector gets the service's account list and the credentials' current
			// LastPassAccountName.
			var lastpassform = ApplicationServices.MessageDialogs.SelectLastPassAccount(ApplicationServices.LastPassService.GetAccounts(), base.Model.Connection.Credentials.LastPassAccountName);

			// On cancel the model is not touched.
			if (lastpassform.Canceled) return;

			// Name and Uuid are both taken from the same selection, so they describe one entry.
			base.Model.LastPassSettings.SelectedName = lastpassform.Name;
			base.Model.LastPassSettings.SelectedUuid = lastpassform.UuId;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Disposes the password outlet and nulls it, so a second call does nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
		}

		#endregion

		#region Override Methods

		/// <summary>
		/// The casts assume the outlet is a SecureTextField; any other type throws
		/// InvalidCastException here, before any binding is made.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			((SecureTextField)pvPassword).HasOptionButton = true;
			((SecureTextField)pvPassword).HasRevealButton = true;

			((SecureTextField)pvPassword).OptionButton.Bind(new NSString(LocalizedStrings.GetLocalizedString(938)),
										   base.Model.LastPassSettings,
		                                    LocalizedStrings.GetLocalizedString(1594),
                                           NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), ChangeKeys.BooleanOption)
			);

			((SecureTextField)pvPassword).OptionButton.Bind(new NSString(LocalizedStrings.GetLocalizedString(1627)),
				                               this,
				                               LocalizedStrings.GetLocalizedString(1644),
				                               BindingOptions.ValueBinding);

			// ChangeKeys.EmptyPlaceholder is passed as the null placeholder, so a null model value
			// shows that placeholder instead of nothing.
			this.pvPassword.Bind(new NSString(LocalizedStrings.GetLocalizedString(966)),
										   base.Model.LastPassSettings,
		                                   LocalizedStrings.GetLocalizedString(1665),
		                                   NSDictionary.FromObjectAndKey(ChangeKeys.EmptyPlaceholder, ChangeKeys.NullPlaceholderOption));

            this.pvPassword.Bind(new NSString(LocalizedStrings.GetLocalizedString(981)),
                                           this,
                                           LocalizedStrings.GetLocalizedString(1728),
                                           BindingOptions.ValueBinding);

			// One localized string serves as both the binding name and the key path, and the
			// binding targets the model itself.
			this.pvPassword.Bind(new NSString(LocalizedStrings.GetLocalizedString(1099)),
										   base.Model,
		                                    LocalizedStrings.GetLocalizedString(1099),
		                                                          BindingOptions.ValueBinding);
		}

        /// <summary>
        /// Shows an error and returns false at the first failed rule. For credential types other
        /// than LastPass it returns true without changing the credentials.
        /// </summary>
        public override bool Validate()
		{
			if (!base.Validate())
			{
				return false;
			}

			if (base.Model.Connection.Credentials.CredentialType != Daldevel.RemoteDesktopManager.CredentialResolverConnectionType.LastPass)
			{
				return true;
			}

			// In batch edit both required-field checks are skipped.
			if (base.EditMode != Daldevel.RemoteDesktopManager.ConnectionEditMode.Batch)
			{
				if (string.IsNullOrEmpty(base.Model.LastPassSettings.AccountName))
				{
					ApplicationServices.MessageDialogs.ShowError(MessageResources.RequiredLastPassAccountName);
					return false;
				}
			}

            if (base.EditMode != Daldevel.RemoteDesktopManager.ConnectionEditMode.Batch)
            {
                // When AlwaysPromptWithList is on, an empty EntryName is accepted.
                if (!base.Model.LastPassSettings.AlwaysPromptWithList)
                {
                    if (string.IsNullOrEmpty(base.Model.LastPassSettings.EntryName))
                    {
                        ApplicationServices.MessageDialogs.ShowError(MessageResources.RequiredLastPassEntryName);
                        return false;
                    }
                }
            }

			// Reached only after every check has passed. From here Validate changes the
			// credentials, so calling it is not free of side effects.
			base.Model.Connection.Credentials.LastPassMode = Daldevel.RemoteDesktopManager.LastPassModeType.Custom;

			// These flags are read from Credentials, not from LastPassSettings, and each one
			// clears the stored values it controls.
			if (base.Model.Connection.Credentials.LastPassAlwaysPromptForPassword)
			{
				base.Model.Connection.Credentials.LastPassPassword = String.Empty;
			}

			if (base.Model.Connection.Credentials.LastPassAlwaysPromptWithList)
			{
				base.Model.Connection.Credentials.LastPassName = String.Empty;
				base.Model.Connection.Credentials.LastPassUuid = String.Empty;
			}

			// Port 9999 and the default browser overwrite any stored values on every successful
			// LastPass validation.
			base.Model.Connection.Credentials.WebFillerPort = 9999;
			base.Model.Connection.Credentials.WebBrowserApplication = Daldevel.RemoteDesktopManager.WebBrowserApplication.Default;

			return true;
		}

		#endregion
	}
}
