/*
 * Edits the settings of one connection type. AwakeFromNib derives LoginEnabled from the model's
 * credential source mode, starts observing that mode, and binds the password control to
 * LoginEnabled and to the model's stored password. ObserveValue keeps LoginEnabled in step with
 * the mode, OnBeforeOKClick checks the host and clears credentials when login is off, and Release
 * removes the observer that AwakeFromNib added.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SplunkConnectionSettingsViewController")]
    [Client.EditorForTypeDescriptorAttribute(typeof(SplunkConnectionTypeDescriptor))]
    public class SplunkConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Fields

		/// <summary>
		/// Starts true and is overwritten in AwakeFromNib from the model.
		/// </summary>
		bool m_loginEnabled  = true;
		
		#endregion
		
		#region Constructors

        public SplunkConnectionSettingsViewController(System.IntPtr handle)
            : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public SplunkConnectionSettingsViewController(NSCoder coder)
            : base(coder)
        {

        }

        public SplunkConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "SplunkConnectionSettingsView", NSBundle.MainBundle)
        {

        }

		#endregion

		#region Outlets

		[Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
		}

		#endregion

		#region Properties
		
		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get
			{
				return m_loginEnabled;
			}
			set
			{
				// The will/did pair lets the enabled and editable bindings on the password control
				// refresh when this is set.
				this.WillChangeValue("loginEnabled");
				m_loginEnabled = value;
				this.DidChangeValue("loginEnabled");
			}
		}

		public new SplunkConnectionSettingsView View
		{
			get
			{
				return (SplunkConnectionSettingsView)base.View;
			}
		}
		
		#endregion

		#region Methods
		
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

			// Login is on only when a mode value exists and equals 0; a null mode, or a value such
			// as 1, turns it off.
			LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0;
			
			// Observation starts here and is undone in Release; ObserveValue receives each new
			// mode value.
			ConnectionModel.AddObserver(this, "credentialSourceModeValue".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);

			this.pvPassword.ShowOptionButton = this.IsEditable;
			this.pvPassword.ShowToggleButton = true;
			this.pvPassword.Bind("enabled".ToNSString(), this, "loginEnabled", new NSDictionary());
			// Continuous updates write every keystroke to the model's password, not only when
			// editing ends.
			this.pvPassword.TextField.Bind("value".ToNSString(), ConnectionModel.Splunk, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			this.pvPassword.TextField.Bind("editable".ToNSString(), this, "loginEnabled", new NSDictionary());
			this.pvPassword.Bind("enabled".ToNSString(), ConnectionModel, "enabled", new NSDictionary());
		}
		
		public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            if (control == ConnectionModel)
            {
				if ((string)keyPath == "credentialSourceModeValue")
				{
					// Reads the new value from the change dictionary; a missing value or one of
					// another type leaves login off.
					var model = change[Client.AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel;

					this.LoginEnabled = model != null && model.Value == 0;

					// Handled here, so the base class never sees this notification.
					return;
				}
			}
			
			base.ObserveValue(keyPath, control, change, context);
		}
		
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // A null or empty host stops before the prefix test, which also keeps ToLower from
            // running on null.
            if (string.IsNullOrEmpty(ConnectionModel.Splunk.Host))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
                return false;
            }

            if (!ConnectionModel.Splunk.Host.ToLower().StartsWith("http://"))
            {
                if (!ConnectionModel.Splunk.Host.ToLower().StartsWith("https://"))
                {
                    bool value = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostRequiresAValidHttpOrHttpsUrl, false);
                    return false;
                }
            }

            // With login off, user name and password are blanked so no stale credentials stay in
            // the model.
            if (!LoginEnabled)
            {
                ConnectionModel.Splunk.UserName = string.Empty;
                ConnectionModel.Splunk.Password = string.Empty;
            }

            return true;
        }
        
        public override bool Release()
        {
            // When the base refuses to release, this returns false and leaves the observer in
            // place.
            if (!base.Release())
            {
                return false;
            }

			ConnectionModel.RemoveObserver(this, "credentialSourceModeValue", IntPtr.Zero);

			return true;
		}
		
		[Action("butNavigateClick:")]
        void ButNavigateClick(NSObject sender)
        {
            // Opens the host exactly as typed, without the checks OnBeforeOKClick applies.
            var ret = Kernel.WebBrowserService.OpenBrowser(this.ConnectionModel.Splunk.Host);
        }

		#endregion
	}
}
