/*
 * Edits the settings of a native telnet terminal entry by binding port and password controls to
 * ConnectionModel.Terminal through Cocoa bindings. Two bindable flags, loginEnabled and useProxy,
 * enable the main and proxy password fields. AwakeFromNib seeds both flags from the model and
 * registers key-value observers, so ObserveValue keeps them current when the credential source
 * mode or proxy type changes. Release removes those same two observers, so the two calls must be
 * paired. On OK, the stored password is cleared when the entry is set to always ask for it.
 */
using System;
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using RemoteDesktopManager.Business;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Core;
using Core.Graphics;
using Core.Types;
using AppKitConstants = Client.AppkitConstants;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TelnetTerminalConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(NativeTelnetConnectionTypeDescriptor))]
    public class TelnetTerminalConnectionSettingsViewController : BaseSettingsViewController
	{
        public TelnetTerminalConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
            
        }

        [Export("initWithCoder:")]
		public TelnetTerminalConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}
		
        /// <summary>
        /// Loads the telnet terminal settings view registered beside this controller.
        /// </summary>
        public TelnetTerminalConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, @"TelnetTerminalConnectionSettingsView", NSBundle.MainBundle)
        {
        }

        #region Outlets

        [Outlet]
		private PortSelectorView psPort { get; set; }

		[Outlet]
		private PortSelectorView psProxyPort { get; set; }

		[Outlet]
		private RDMPasswordView pvPassword { get; set; }

		[Outlet]
		private RDMPasswordView pvProxyPassword { get; set; }

		/// <summary>
		/// Disposes each of the four connected outlets and clears its reference, skipping any that
		/// is null.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (psPort != null)
			{
				psPort.Dispose();
				psPort = null;
			}
			if (psProxyPort != null)
			{
				psProxyPort.Dispose();
				psProxyPort = null;
			}
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
			if (pvProxyPassword != null)
			{
				pvProxyPassword.Dispose();
				pvProxyPassword = null;
			}
		}
		#endregion

		public new TelnetTerminalConnectionSettingsView View => (TelnetTerminalConnectionSettingsView)base.View;

        #region Properties that are bindables

        /// <summary>
        /// Bound to the password view's "enabled"; the WillChangeValue/DidChangeValue pair in the
        /// setter pushes each change to that view.
        /// </summary>
        [Export("loginEnabled")]
        private bool LoginEnabled
        {
            get
            {
                return loginEnabled;
            }
            set
            {
                WillChangeValue("loginEnabled");
                loginEnabled = value;
                DidChangeValue("loginEnabled");
            }
        }
        /// <summary>
        /// Starts true and is replaced in AwakeFromNib by a value computed from the credential
        /// source mode.
        /// </summary>
        private bool loginEnabled = true;

        /// <summary>
        /// Unlike the other two flags, this is read-only and sends no change notifications; it is
        /// the inverse of the data source's DisableSharedPassword setting.
        /// </summary>
        [Export("sharedPasswordEnabled")]
        private bool SharedPasswordEnabled => !Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword;

        [Export("useProxy")]
        private bool UseProxy
        {
            get
            {
                return useProxy;
            }
            set
            {
                WillChangeValue("useProxy");
                useProxy = value;
                DidChangeValue("useProxy");
            }
        }
        private bool useProxy;

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            psPort.Bind("value", ConnectionModel.Terminal, "port");
            // The label shows 23, the standard telnet port, as the default.
            psPort.DefaultPortLabel = 23;
            psProxyPort.Bind("value", ConnectionModel.Terminal, "proxyPort");

            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;
            // Continuous updates write every keystroke into the model's password, rather than only
            // when editing ends as the proxy password binding does.
            pvPassword.TextField.Bind(new NSString("value"), ConnectionModel.Terminal, "password", new NSDictionary(AppKitConstants.NSContinuouslyUpdatesValueBindingOption, new NSNumber(true)));
            pvPassword.Bind(new NSString("enabled"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("sharedPasswordEnabled"), this, "sharedPasswordEnabled", ObjectHelper.NSDictionaryEmpty);
            // The password field is hidden while "always ask for password" is on.
            pvPassword.Bind(new NSString("hidden"), ConnectionModel.Terminal, "alwaysAskForPassword", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("credentialSourceMode"), ConnectionModel, "credentialSourceMode", ObjectHelper.NSDictionaryEmpty);

            pvProxyPassword.ShowOptionButton = true;
            pvProxyPassword.ShowToggleButton = true;
            pvProxyPassword.TextField.Bind(new NSString("value"), ConnectionModel.Terminal, "proxyPassword", ObjectHelper.NSDictionaryEmpty);
            pvProxyPassword.Bind(new NSString("enabled"), this, "useProxy", ObjectHelper.NSDictionaryEmpty);
            pvProxyPassword.Bind(new NSString("credentialSourceMode"), ConnectionModel, "credentialSourceMode", ObjectHelper.NSDictionaryEmpty);

            ConnectionModel.AddObserver(this, new NSString("credentialSourceMode"), NSKeyValueObservingOptions.New, IntPtr.Zero);
            // A credential source mode of 0 enables the login fields; a null mode or any other
            // value disables them.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0;

            ConnectionModel.Terminal.AddObserver(this, new NSString("proxyType"), NSKeyValueObservingOptions.New, IntPtr.Zero);
            // Any non-zero proxy type enables the proxy password; a null type or 0 leaves it
            // disabled.
            UseProxy = ConnectionModel.Terminal.ProxyType != null && ConnectionModel.Terminal.ProxyType.Value != 0;
        }

        /// <summary>
        /// Refuses to save and shows an error when the terminal host is null or empty.
        /// </summary>
        public bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(ConnectionModel.Terminal.Host))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles only the two registered key paths and forwards every other notification to the
        /// base class. The new value comes from the change dictionary; if it is not an
        /// EnumValueModel, for example null, the matching flag becomes false.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (observed == ConnectionModel)
            {
                if (keyPath == "credentialSourceMode")
                {
                    LoginEnabled = change[AppKitConstants.NSKeyValueChangeNewKey] is EnumValueModel credentialSourceModeValue && credentialSourceModeValue.Value == 0;
                    return;
                }
            }
			
            if (observed == ConnectionModel.Terminal)
            {
                if (keyPath == "proxyType")
                {
                    UseProxy = change[AppKitConstants.NSKeyValueChangeNewKey] is EnumValueModel proxyTypeValue && proxyTypeValue.Value != 0;
                    return;
                }
            }
			
			base.ObserveValue(keyPath, observed, change, context);
        }
        
        #region IModalOkButtonData

        /// <summary>
        /// Base validation runs first, so the password is left untouched when the base rejects the
        /// OK click.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if(ConnectionModel.Terminal.AlwaysAskForPassword)
            {
                // With always-ask on, the password is emptied so that none is kept with the entry.
                ConnectionModel.Terminal.Password = String.Empty;
            }

            return true;
        }
        #endregion

        #region IReleasable

        /// <summary>
        /// The observers are removed only after the base release succeeds; if it fails, they stay
        /// registered.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            ConnectionModel.RemoveObserver(this, new NSString("credentialSourceMode"), IntPtr.Zero);
            ConnectionModel.Terminal.RemoveObserver(this, new NSString("proxyType"), IntPtr.Zero);

            return true;
        }
        #endregion
    }
}
