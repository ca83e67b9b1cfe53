/*
 * Backs the SSH tunnel pages of a connection editor: a general-tab controller, an empty
 * private-key view class and a private-key tab controller. The general controller binds its port
 * and password controls to ConnectionModel.Putty in AwakeFromNib. It also observes the model's
 * credential source mode, so UseDefaultCredentials tracks it and drives the password field's
 * bindings. On OK it clears credentials according to that flag, runs base validation, then checks
 * host and user name. Release must undo the observer that AwakeFromNib adds. The private-key
 * controller hands its view the Putty key property names and runs that view's validation after the
 * base's.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SshTunnelGeneralTabViewController")]
    public class SshTunnelGeneralTabViewController : BaseSettingsViewController
    {
        public SshTunnelGeneralTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SshTunnelGeneralTabViewController(NSCoder coder) : base(coder)
        {
        }

        public SshTunnelGeneralTabViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, nameof(SshTunnelGeneralTabViewController), NSBundle.MainBundle)
        {
        }

        [Outlet]
        private PortSelectorView psPort { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        [Action("butBrowseClick:")]
        private void ButBrowseClick(NSObject sender)
        {
            // A null result means no host was chosen, so the current host is left untouched.
            var selectedHost = Kernel.UIService.SelectHost(null);

            if (selectedHost != null)
                ConnectionModel.Putty.Host = selectedHost;
        }

        /// <summary>
        /// Each outlet is disposed and then nulled, so the null checks make a second call do
        /// nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }
        }

        [Export("disabledSharedPassword")]
        public bool DisabledSharedPassword
        {
            // Reads the live data-source setting on every access, so bindings always see its
            // current value; it is read-only.
            get { return Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword; }
        }

        [Export("sshLocalPort")]
        public NSNumber SshLocalPort
        {
            // The explicit cast turns the model's integer port into an NSNumber that bindings can
            // handle.
            get { return (NSNumber)ConnectionModel.Putty.SshLocalPort; }
            set
            {
                // The Will/Did pair always fires, so observers are notified even when a null value
                // leaves the stored port unchanged.
                WillChangeValue(nameof(SshLocalPort));
                if (value != null)
                    ConnectionModel.Putty.SshLocalPort = value.Int32Value;
                DidChangeValue(nameof(SshLocalPort));
            }
        }

        [Export("sshRemotePort")]
        public NSNumber SshRemotePort
        {
            get { return (NSNumber)ConnectionModel.Putty.SshRemotePort; }
            set
            {
                WillChangeValue(nameof(SshRemotePort));
                if (value != null)
                    ConnectionModel.Putty.SshRemotePort = value.Int32Value;
                DidChangeValue(nameof(SshRemotePort));
            }
        }

        /// <summary>
        /// Starts true only until AwakeFromNib overwrites it from the model's credential source
        /// mode.
        /// </summary>
        private bool useDefaultCredentials = true;
        [Export("useDefaultCredentials")]
        public bool UseDefaultCredentials
        {
            get { return useDefaultCredentials; }
            set
            {
                WillChangeValue(nameof(UseDefaultCredentials));
                useDefaultCredentials = value;
                DidChangeValue(nameof(UseDefaultCredentials));
            }
        }

        /// <summary>
        /// Hides the base View with a typed cast, which throws if the loaded view is of another
        /// class.
        /// </summary>
        public new SshTunnelGeneralTabView View => (SshTunnelGeneralTabView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The options include only New and not Initial, so no callback comes for the current
            // value; the next line seeds the flag by hand. Context IntPtr.Zero must match the
            // RemoveObserver call in Release.
            ConnectionModel.AddObserver(this, (NSString)nameof(ConnectionModel.CredentialSourceModeValue), NSKeyValueObservingOptions.New, IntPtr.Zero);
            UseDefaultCredentials = ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.SpecifiedBelow;

            // The selector's "port" binding writes straight into Putty.Port; 22 is the port used
            // as its default.
            psPort.Bind("port", ConnectionModel.Putty, nameof(ConnectionModel.Putty.Port), ObjectHelper.NSDictionaryEmpty);
            psPort.DefaultPort = 22;

            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;
            pvPassword.TextField.Bind("Value", ConnectionModel.Putty, nameof(ConnectionModel.Putty.Password), ObjectHelper.NSDictionaryEmpty);
            // Enabled is bound directly and Hidden through a negating transformer, so the two
            // bindings are always opposite states of UseDefaultCredentials.
            pvPassword.TextField.Bind("TextFieldEnabled", this, nameof(UseDefaultCredentials), ObjectHelper.NSDictionaryEmpty);
            pvPassword.TextField.Bind("Hidden", this, nameof(UseDefaultCredentials), NSDictionary.FromObjectAndKey((NSObject)AppkitConstants.NSNegateBooleanTransformerName, (NSObject)AppkitConstants.NSValueTransformerNameBindingOption));
            pvPassword.TextField.Bind("Placeholder", ConnectionModel.Putty, nameof(ConnectionModel.Putty.SafePassword), NSDictionary.FromObjectAndKey((NSObject)AppkitConstants.NSNegateBooleanTransformerName, (NSObject)AppkitConstants.NSValueTransformerNameBindingOption));
            // The whole password control follows the model's "Hidden" key, separate from the text
            // field bindings above.
            pvPassword.Bind("Hidden", ConnectionModel, "Hidden", ObjectHelper.NSDictionaryEmpty);
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, nint context)
        {
            // Only the credential-source key on ConnectionModel is handled here and returned
            // early; every other notification goes to base so its own observations keep working.
            if (ofObject == ConnectionModel)
            {
                switch ((string) keyPath)
                {
                    case nameof(ConnectionModel.CredentialSourceModeValue):
                        {
                            // A new value of SpecifiedBelow sets the flag true and any other mode
                            // sets it false; a value that is not an EnumValueModel, such as a
                            // null, also gives false.
                            if (change[AppkitConstants.NSKeyValueChangeNewKey] is EnumValueModel credentialSourceMode)
                            {
                                UseDefaultCredentials = credentialSourceMode.Value == (int)CredentialSourceMode.SpecifiedBelow;
                            }
                            else
                            {
                                UseDefaultCredentials = false;
                            }
                        }
                        return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            ConnectionModel.Putty.SessionName = null;


            // With the flag off, login and password are wiped so no credentials are kept. With it
            // on, the password is still dropped when shared passwords are disabled or the password
            // is always prompted for.
            if (!UseDefaultCredentials)
            {
                ConnectionModel.Putty.LoginName = string.Empty;
                ConnectionModel.Putty.Password = string.Empty;
            }
            else
            {
                if (DisabledSharedPassword || ConnectionModel.Putty.AlwaysAskForPassword)
                {
                    ConnectionModel.Putty.Password = string.Empty;
                }
            }

            // Base validation runs after the clearing, so it sees the cleared values; a false
            // result stops before any check below.
            if (!base.OnBeforeOKClick())
                return false;

            // A host is required only for new connections; editing an existing one with an empty
            // host passes.
            if (ConnectionEditMode == ConnectionEditMode.New)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Putty.Host))
                {
                    var res = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired);
                    return false;
                }
            }

            // Example: password "x", empty login and the flag on give the error and false. With
            // the flag off the password was already emptied above, so this check never fires.
            if (!string.IsNullOrEmpty(ConnectionModel.Putty.Password))
            {
                if (string.IsNullOrEmpty(ConnectionModel.Putty.LoginName))
                {
                    if (UseDefaultCredentials)
                    {
                        Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                        return false;
                    }
                }
            }

            return true;
        }

        public override bool Release()
        {
            // If base refuses to release, the observer stays registered and false is returned.
            if (!base.Release())
                return false;

            ConnectionModel.RemoveObserver(this, (NSString)nameof(ConnectionModel.CredentialSourceModeValue), IntPtr.Zero);

            return true;
        }
    }

    /// <summary>
    /// Registered with the Objective-C runtime, with the handle and coder constructors needed to
    /// create it from a nib.
    /// </summary>
    [Register("SshTunnelPrivateKeyTabView")]
    public class SshTunnelPrivateKeyTabView : BaseView
    {
        public SshTunnelPrivateKeyTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SshTunnelPrivateKeyTabView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("SshTunnelPrivateKeyTabViewController")]
    public class SshTunnelPrivateKeyTabViewController : BaseSettingsViewController
    {
        public SshTunnelPrivateKeyTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SshTunnelPrivateKeyTabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named after this class from the main bundle.
        /// </summary>
        public SshTunnelPrivateKeyTabViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, nameof(SshTunnelPrivateKeyTabViewController), NSBundle.MainBundle)
        {
        }

        [Outlet]
        private PrivateKeyView pkPrivateKeyView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (pkPrivateKeyView != null)
            {
                pkPrivateKeyView.Dispose();
                pkPrivateKeyView = null;
            }
        }

        public new SshTunnelPrivateKeyTabView View => (SshTunnelPrivateKeyTabView)base.View;

        #region BaseViewController

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Passes this controller and the Putty key property names, not their values, so the
            // view works against ConnectionModel.Putty through those names.
            pkPrivateKeyView.Initialize(this, nameof(ConnectionModel.Putty), nameof(ConnectionModel.Putty.PrivateKeyType), nameof(ConnectionModel.Putty.PrivateKeyData));
        }

        public override bool OnBeforeOKClick()
        {
            // The key view's check runs only when base passes, and its result is the final answer.
            if (!base.OnBeforeOKClick())
                return false;

            return pkPrivateKeyView.OnBeforeOKClick();
        }
        #endregion
    }
}
