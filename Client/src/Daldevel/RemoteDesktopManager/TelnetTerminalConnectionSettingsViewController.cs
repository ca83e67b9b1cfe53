/*
 * Settings editor for the native Telnet connection type, loaded from the
 * TelnetTerminalConnectionSettingsView nib. AwakeFromNib binds the port selectors and password
 * views to ConnectionModel.Terminal through Cocoa bindings, and it starts key-value observing of
 * credentialSourceMode and proxyType. ObserveValue turns those two values into the LoginEnabled
 * and UseProxy properties that the password views are bound to. OnBeforeOKClick validates the host
 * and clears the stored password when the user is asked for it each time, and Release removes the
 * observers added in AwakeFromNib.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered with the Objective-C runtime under this name and chosen as the editor for
    /// NativeTelnetConnectionTypeDescriptor.
    /// </summary>
    [Register("TelnetTerminalConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(NativeTelnetConnectionTypeDescriptor))]
    public class TelnetTerminalConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Backing fields for the key-value-compliant properties below; AwakeFromNib and
        /// ObserveValue set them from the model.
        /// </summary>
        bool useProxy;
        bool loginEnabled = true;

        // Called when created from unmanaged code
        public TelnetTerminalConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public TelnetTerminalConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the TelnetTerminalConnectionSettingsView nib from the main bundle for the given
        /// descriptor.
        /// </summary>
        public TelnetTerminalConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "TelnetTerminalConnectionSettingsView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Hides the base View with the concrete type; the cast throws if the nib's root view is of
        /// another type.
        /// </summary>
        public new TelnetTerminalConnectionSettingsView View
        {
            get { return (TelnetTerminalConnectionSettingsView)base.View; }
        }

        /// <summary>
        /// The setter wraps each change in WillChangeValue and DidChangeValue so the pvPassword
        /// visibleView binding sees it.
        /// </summary>
        [Export("loginEnabled")]
        bool LoginEnabled
        {
            get { return loginEnabled; }
            set
            {
                this.WillChangeValue("loginEnabled");
                loginEnabled = value;
                this.DidChangeValue("loginEnabled");
            }
        }

        /// <summary>
        /// Read-only, and no change is ever announced, so the clearView binding shows the data
        /// source setting as it was when read.
        /// </summary>
        [Export("sharedPasswordEnabled")]
        bool SharedPasswordEnabled
        {
            get
            {
                return !Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword;
            }
        }

        /// <summary>
        /// Uses the same notification pattern as LoginEnabled and feeds the lockView binding of the
        /// proxy password.
        /// </summary>
        [Export("useProxy")]
        bool UseProxy
        {
            get { return useProxy; }
            set
            {
                this.WillChangeValue("useProxy");
                useProxy = value;
                this.DidChangeValue("useProxy");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            psPort.Bind("portValue", ConnectionModel.Terminal, "port", null);
            // 23 is the standard Telnet port, shown as the default label.
            psPort.DefaultPortLabel = 23;

            psProxyPort.Bind("portValue", ConnectionModel.Terminal, "proxyPort", null);

            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;

            // Continuous updates push every keystroke into the model's password, not only at the
            // end of editing.
            pvPassword.TextField.Bind(new NSString("value"), ConnectionModel.Terminal, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true),
                                                                                                                                  AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvPassword.Bind("visibleView", this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind("clearView", this, "sharedPasswordEnabled", ObjectHelper.NSDictionaryEmpty);
            // lockView receives the negation of loginUseSharedCredentials, so it is true when the
            // connection does not use shared credentials.
            pvPassword.Bind("lockView", ConnectionModel.Terminal, "loginUseSharedCredentials", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName,
                AppkitConstants.NSValueTransformerNameBindingOption));
            pvPassword.Bind("placeholder", ConnectionModel, "placeholder", ObjectHelper.NSDictionaryEmpty);

            pvProxyPassword.ShowOptionButton = true;
            pvProxyPassword.ShowToggleButton = true;

            pvProxyPassword.TextField.Bind(new NSString("value"), ConnectionModel.Terminal, "proxyPassword", ObjectHelper.NSDictionaryEmpty);
            pvProxyPassword.Bind("lockView", this, "useProxy", ObjectHelper.NSDictionaryEmpty);
            pvProxyPassword.Bind("placeholder", ConnectionModel, "placeholder", ObjectHelper.NSDictionaryEmpty);

            // Only later changes are reported (New without Initial), so each property is seeded
            // from the current model value right after its observer is added. A
            // credentialSourceMode value of 0 gives LoginEnabled true, while null or any other
            // value gives false. A proxyType of null or 0 gives UseProxy false, and any nonzero
            // value gives true.
            ConnectionModel.AddObserver(this, "credentialSourceMode", NSKeyValueObservingOptions.New, IntPtr.Zero);
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0;

            ConnectionModel.Terminal.AddObserver(this, "proxyType", NSKeyValueObservingOptions.New, IntPtr.Zero);
            UseProxy = ConnectionModel.Terminal.ProxyType != null && ConnectionModel.Terminal.ProxyType.Value != 0;
        }

        /// <summary>
        /// Matches by object identity and key path. A new value that is not an EnumValueModel
        /// counts as null and sets the flag false. Notifications that don't match are passed to the
        /// base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (ReferenceEquals(observed, ConnectionModel))
            {
                if (keyPath == "credentialSourceMode")
                {
                    var v = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    this.LoginEnabled = v != null && v.Value == 0;
                    return;
                }
            }

            if (ReferenceEquals(observed, ConnectionModel.Terminal))
            {
                if (keyPath == "proxyType")
                {
                    var v = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    this.UseProxy = v != null && v.Value != 0;
                    return;
                }
            }

            base.ObserveValue(keyPath, observed, change, context);
        }

        /// <summary>
        /// An empty host is accepted only when the connection uses the host repository; otherwise
        /// an error is shown and saving is refused.
        /// </summary>
        public bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(ConnectionModel.Terminal.Host))
            {
                if (!ConnectionModel.UseHostRepository)
                {
                    Kernel.UIService.ShowErrorMessage(Properties.MsgResources.TheHostIsRequired);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The base checks run first and stop the save on failure; host validation follows.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (!CanSaveFromControls())
                return false;

            //This is required as the credential decision is contained within the telnet object
            if (ConnectionModel.Terminal.AlwaysAskForPassword)
            {
                // With the password cleared, none is saved with the connection when it must be
                // asked for every time.
                ConnectionModel.Terminal.Password = string.Empty;
            }
            
            return true;
        }

        /// <summary>
        /// If the base Release fails, the observers stay registered and false is returned.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            ConnectionModel.RemoveObserver(this, "credentialSourceMode", IntPtr.Zero);
            ConnectionModel.Terminal.RemoveObserver(this, "proxyType", IntPtr.Zero);

            return true;
        }

        [Outlet]
        PortSelectorView psPort { get; set; }

        [Outlet]
        PortSelectorView psProxyPort { get; set; }

        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        [Outlet]
        RDMPasswordView pvProxyPassword { get; set; }

        /// <summary>
        /// Disposes each outlet that is set and then clears it, so a second call does nothing.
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
    }
}
