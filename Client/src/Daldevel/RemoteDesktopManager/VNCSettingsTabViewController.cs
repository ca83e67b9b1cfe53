/*
 * Controls the VNC credentials tab, where two password views are bound both ways to the VNC
 * model's password and msPassword. Both views take their enabled state from PasswordEnabled.
 * PasswordEnabled is recomputed when the credential source mode changes, which it learns through a
 * key-value observer on ConnectionModel, and when EditLogonInBatch is set. AwakeFromNib adds that
 * observer and Release removes it, so Release must follow AwakeFromNib.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using AppKit;
	using Business;
	using Client;
	using Client.Controls;
	using Foundation;

    using Models;

    [Register("VNCSettingsTabViewController")]
    public class VNCSettingsTabViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Backing field for EditLogonInBatch. In batch edit, credentials are editable only while
        /// it is true.
        /// </summary>
        private bool editLogonInBatch;
        private bool passwordEnabled;
        private RDMPasswordView _pvMsPassword;
        private RDMPasswordView _pvVNCPassword;

        #region Constructors

        public VNCSettingsTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VNCSettingsTabViewController(NSCoder coder) : base(coder)
        {
        }

        public VNCSettingsTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(VNCSettingsTabViewController), NSBundle.MainBundle)
        {
        }

        #endregion

        #region Properties
        
        [Export("editLogonInBatch")]
        public bool EditLogonInBatch
        {
            get
            {
                return editLogonInBatch;
            }
            set
            {
                WillChangeValue("editLogonInBatch");
                editLogonInBatch = value;
                // Recomputed inside the change notifications, so PasswordEnabled already follows
                // this flag when observers hear of it.
                OnCredentialSourceChanged();
                DidChangeValue("editLogonInBatch");
            }
        }

		/// <summary>
		/// True only when the credential source mode value is present and equals 0. In batch edit
		/// the result is EditLogonInBatch instead, so mode 0 with EditLogonInBatch false gives
		/// false. A null mode also gives false.
		/// </summary>
		public bool CanEditCredential
		{
			get
			{
				if (ConnectionModel.CredentialSourceModeValue != null)
				{
					if (ConnectionModel.CredentialSourceModeValue.Value == 0)
					{
						if (this.BatchEdit)
						{
							return this.EditLogonInBatch;
						}

						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Feeds the enabled binding of both password views, and its change notifications let those
		/// views react.
		/// </summary>
		[Export("passwordEnabled")]
		public bool PasswordEnabled
		{
			get
			{
				return this.passwordEnabled;
			}
			set
			{
				WillChangeValue("passwordEnabled");
				passwordEnabled = value;
				DidChangeValue("passwordEnabled");
			}
		}

		public new VNCSettingsTabView View
		{
			get { return (VNCSettingsTabView)base.View; }
		}

		#endregion

        #region Outlets

        [Outlet]
        private RDMPasswordView pvMsPassword
        {
            get { return _pvMsPassword; }
            set { _pvMsPassword = value; }
        }

        [Outlet]
        private RDMPasswordView pvVNCPassword
        {
            get { return _pvVNCPassword; }
            set { _pvVNCPassword = value; }
        }

        #endregion
        
        #region Public

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvVNCPassword.ShowOptionButton = true;
            pvVNCPassword.ShowToggleButton = true;

            pvMsPassword.ShowOptionButton = true;
            pvMsPassword.ShowToggleButton = true;

			// Continuous updates push each keystroke into the model instead of waiting for editing
			// to end.
			this.pvVNCPassword.TextField.Bind("value".ToNSString(), ConnectionModel.VNC, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			this.pvVNCPassword.Bind("enabled".ToNSString(), this, "passwordEnabled", ObjectHelper.NSDictionaryEmpty);
            this.pvVNCPassword.Bind("Password".ToNSString(), ConnectionModel.VNC, "password", ObjectHelper.NSDictionaryEmpty);

            this.pvMsPassword.TextField.Bind("value".ToNSString(), ConnectionModel.VNC, "msPassword", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvMsPassword.Bind("enabled".ToNSString(), this, "passwordEnabled", ObjectHelper.NSDictionaryEmpty);
			this.pvMsPassword.Bind("Password".ToNSString(), ConnectionModel.VNC, "msPassword", ObjectHelper.NSDictionaryEmpty);

            // Sets the initial enabled state before observing, because the observer fires only on
            // later changes.
            this.OnCredentialSourceChanged();

            ConnectionModel.AddObserver(this, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
        {
            // Only credential-source changes on ConnectionModel are handled here, and every other
            // notification goes to the base class.
            if (observedObject == ConnectionModel)
            {
                if ((string)keyPath == "CredentialSourceModeValue")
                {
                    OnCredentialSourceChanged();
                    return;
                }
            }

            base.ObserveValue(keyPath, observedObject, change, context);
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // Removes the observer added in AwakeFromNib, and does so only after the base release
            // succeeds.
            ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);

            return true;
        }

        #endregion

        #region Private

        private void OnCredentialSourceChanged()
        {
            // A disabled shared password turns editing off in every case. Otherwise the result
            // follows CanEditCredential, so mode 0 outside batch edit gives true.
            PasswordEnabled = !Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword && CanEditCredential;
        }

        private void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and then cleared, and the null checks make a second call do
            // nothing.
            if (pvMsPassword != null)
            {
                pvMsPassword.Dispose();
                pvMsPassword = null;
            }

            if (pvVNCPassword != null)
            {
                pvVNCPassword.Dispose();
                pvVNCPassword = null;
            }
        }
        #endregion
    }
}
