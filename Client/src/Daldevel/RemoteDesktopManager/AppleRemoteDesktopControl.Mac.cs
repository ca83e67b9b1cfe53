/*
 * Backs the general settings tab of an Apple Remote Desktop connection by binding its controls to
 * the connection model through key-value coding. AwakeFromNib binds the port selector to the VNC
 * port and the password field to the VNC password. It also registers a key-value observer on the
 * model so the password view's enabled state follows the credential source mode. ObserveValue
 * handles that notification, and Release removes the same observer, but only after the base
 * release succeeds. The browse action writes a chosen host straight into the VNC settings.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Core;
using Daldevel.RemoteDesktopManager.DotNet;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using DaldevelIcons = Daldevel.Resources.Icons.Daldevel;
namespace Daldevel.RemoteDesktopManager
{
    [Register("AppleRemoteDesktopGeneralTabViewController")]
	public class AppleRemoteDesktopGeneralTabViewController : BaseSettingsViewController
	{

		#region Constructors

		// Called when created from unmanaged code
		public AppleRemoteDesktopGeneralTabViewController(IntPtr handle)
			: base(handle)
		{
			Initialize();
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
        public AppleRemoteDesktopGeneralTabViewController(NSCoder coder)
			: base(coder)
		{
			Initialize();
		}

		// Call to load from the XIB/NIB file

		public AppleRemoteDesktopGeneralTabViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, "AppleRemoteDesktopGeneralTabView", NSBundle.MainBundle)
		{
			Initialize();
		}

        #endregion

        #region Outlets

        [Outlet]
        Client.Controls.PortSelectorView psPort { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvMsPassword { get; set; }

        #endregion

        #region Properties

		/// <summary>
		/// Backing field for the "loginEnabled" binding target; the setter wraps the assignment in
		/// Will/DidChangeValue so the bound password view's "enabled" state refreshes.
		/// </summary>
		bool _loginEnabled;
        [Export("loginEnabled")]
        public bool LoginEnabled
        {
            get
            {
	            return _loginEnabled;
            }
            set
            {
	            WillChangeValue("loginEnabled");
				_loginEnabled = value;
				DidChangeValue("loginEnabled");
            }
        }

	    public new AppleRemoteDesktopGeneralTabView View
	    {
		    get { return (AppleRemoteDesktopGeneralTabView) base.View; }
	    }

        /// <summary>
        /// Adapts the model's integer VNC port to the NSNumber the port selector binding needs; a
        /// null value from the control leaves the port unchanged but still sends change
        /// notifications.
        /// </summary>
        [Export("vncPort")]
        public NSNumber VNCPort
        {
	        get { return ConnectionModel.VNC.Port; }
            set
            {
	            WillChangeValue("vncPort");
				if (value != null)
						ConnectionModel.VNC.Port = value.Int32Value;					
	            DidChangeValue("vncPort");
            }
        }

        #endregion

        public override void AwakeFromNib()
		{
            base.AwakeFromNib();

            pvMsPassword.ShowOptionButton = true;
            pvMsPassword.ShowToggleButton = true;

            // Computed here because the observer below is registered without the Initial option,
            // so it fires only on later changes. For example, mode value 0 outside batch edit
            // gives true, while batch edit always gives false.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue?.Value == 0 && !BatchEdit;
            
            // The same key path string must be matched in ObserveValue and passed to
            // RemoveObserver in Release.
            ConnectionModel.AddObserver(this, "credentialSourceModeObserver", NSKeyValueObservingOptions.New, IntPtr.Zero);
            
            psPort.Bind("port", this, "vncPort", ObjectHelper.NSDictionaryEmpty);
            psPort.DefaultPortLabel = 5900;

            // Continuous updates push the password into the model on each keystroke rather than
            // only when editing ends.
            pvMsPassword.TextField.Bind("value", ConnectionModel.VNC, nameof(Daldevel.RemoteDesktopManager.Business.VNCConnectionType.Password), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvMsPassword.Bind("optionEnabled", ConnectionModel, "optionEnabled", ObjectHelper.NSDictionaryEmpty);
            pvMsPassword.Bind("enabled", this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
        }

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            // Notifications that do not match the model and key path fall through to the base
            // implementation.
            if (observed == ConnectionModel)
            {
                if (keyPath == "credentialSourceModeObserver")
                {
                    // A missing or non-EnumValueModel new value makes the comparison null == 0,
                    // which is false, so login is disabled.
                    LoginEnabled = (change[AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel)?.Value == 0 && !BatchEdit;
                    return;
                }
            }

            base.ObserveValue(keyPath, observed, change, context);
        }

        public override bool Release()
        {
            // When base release fails, the method returns false early and the observer stays
            // registered.
            if (!base.Release())
			{
				return false;
			}

            ConnectionModel?.RemoveObserver(this, "credentialSourceModeObserver", IntPtr.Zero);
            return true;
        }

        #region New code

        [Action("butBrowseClick:")]
		void ButBrowseClickAction(NSObject sender)
		{
			// A null result leaves the current host untouched.
			string host = Kernel.UIService.SelectHost(null);

			if (host != null)
	            ConnectionModel.VNC.Host = host;
		}

		#endregion

        /// <summary>
        /// Disposes each outlet only if it is set, then clears it so a repeated call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvMsPassword != null)
            {
                pvMsPassword.Dispose();
                pvMsPassword = null;
            }

            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }
        }

	}
}
