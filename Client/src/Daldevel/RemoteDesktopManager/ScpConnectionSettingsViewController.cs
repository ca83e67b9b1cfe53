/*
 * Edits the SCP settings of a connection. When the view loads, AwakeFromNib binds the password,
 * port and private-key controls to ConnectionModel.SCP through key-value bindings. It also starts
 * observing the model's CredentialSourceMode so that LoginEnabled follows it. OnBeforeOKClick
 * validates the input and writes the private key back before the sheet closes. Release removes the
 * observer that AwakeFromNib added, so the two calls come as a pair. The browse actions fill
 * LocalPath, the log path, the host or the proxy URL from dialogs.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Core;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The Register name is the Objective-C class name the nib refers to, and
    /// EditorForTypeDescriptor ties this controller to NativeScpConnectionTypeDescriptor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(NativeScpConnectionTypeDescriptor))]
    [Register("ScpConnectionSettingsViewController")]
    public class ScpConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Fields

        /// <summary>
        /// Backs LoginEnabled and is written only through that property, so bindings hear every
        /// change.
        /// </summary>
        private bool _loginEnabled;

        #endregion

        #region Constructors

        /// <summary>
        /// The runtime uses the handle constructor to wrap an existing native object, and the coder
        /// constructor when the controller is loaded from a nib.
        /// </summary>
        public ScpConnectionSettingsViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public ScpConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Used when the controller is created in code for a descriptor; it passes
        /// Strings.SCPConnection and the main bundle to the base.
        /// </summary>
        public ScpConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, Strings.SCPConnection, NSBundle.MainBundle)
        { }


        #endregion

        #region Outlets

        [Outlet]
        private NSView cvMessage { get; set; }

        [Outlet]
        private PrivateKeyView privateKeyView { get; set; }

        [Outlet]
        private PortSelectorView psProxyPort { get; set; }

        [Outlet]
        private PortSelectorView psSCPPort { get; set; }

        [Outlet]
        private RDMPasswordView pvProxyPassword { get; set; }

        [Outlet]
        private RDMPasswordView pvSCPPassword { get; set; }

        [Outlet]
        private NSTextField txtPath { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Exported under the key loginEnabled so password controls can bind to it; it is true only
        /// while the credential source mode value is 0.
        /// </summary>
        [Export("loginEnabled")] //Use to define the binding path
        public bool LoginEnabled
        {
            get { return _loginEnabled; }
            set
            {
                // The explicit Will/DidChangeValue pair around the write is what notifies bound
                // views; without it they keep showing the old value.
                this.WillChangeValue("loginEnabled"); //Use to tell the binding path

                _loginEnabled = value;

                this.DidChangeValue("loginEnabled");
            }
        }

        /// <summary>
        /// Exposes ConnectionModel.SCP.LocalPath under the key localPath so the bound path field
        /// refreshes when btnBrowse_Click sets it; the value lives only on the model.
        /// </summary>
        [Export("localPath")]
        public string LocalPath
        {
            get { return ConnectionModel.SCP.LocalPath; }
            set
            {
                this.WillChangeValue("localPath");

                ConnectionModel.SCP.LocalPath = value;

                this.DidChangeValue("localPath");
            }
        }


        /// <summary>
        /// Hides the base View with a typed cast, which throws InvalidCastException if the loaded
        /// view is not a ScpConnectionSettingsView.
        /// </summary>
        public new ScpConnectionSettingsView View
        {
            get { return (ScpConnectionSettingsView)base.View; }
        }

        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The message view is shown only while the SSH agent is used; chkUseSSH_Click keeps it
            // in step after loading.
            cvMessage.Hidden = !this.ConnectionModel.SCP.UseSshAuthenticationAgent;
            pvSCPPassword.ShowToggleButton = true;
            pvSCPPassword.ShowOptionButton = true;
            // The continuous-update option pushes each keystroke into SCP.Password instead of
            // waiting for editing to end.
            pvSCPPassword.TextField.Bind(new NSString("stringValue"), ConnectionModel.SCP, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvSCPPassword.Bind(new NSString("value"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            // Because of the negate transformer, the password view is hidden while UsePrivateKey
            // is false and shown while it is true.
            pvSCPPassword.Bind(new NSString("hidden"), ConnectionModel.SCP, "UsePrivateKey", NSDictionary.FromObjectAndKey((Foundation.NSObject)AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            pvSCPPassword.Bind(new NSString("Password"), ConnectionModel, "Password", ObjectHelper.NSDictionaryEmpty);

            // 22 is the standard SSH port, which SCP runs over; the proxy selector below defaults
            // to 80.
            psSCPPort.DefaultPort = 22;
            psSCPPort.Bind(new NSString("Port"), ConnectionModel.SCP, "Port", ObjectHelper.NSDictionaryEmpty);



            pvProxyPassword.ShowToggleButton = true;
            pvProxyPassword.ShowOptionButton = true;
            // Unlike the SCP password, this field has no continuous-update option, so
            // ProxyPassword receives the text when editing ends.
            pvProxyPassword.TextField.Bind(new NSString("stringValue"), ConnectionModel.SCP, "ProxyPassword", ObjectHelper.NSDictionaryEmpty);
            pvProxyPassword.Bind(new NSString("value"), ConnectionModel.SCP, "ProxyType", ObjectHelper.NSDictionaryEmpty);

            psProxyPort.DefaultPort = 80;
            psProxyPort.Bind(new NSString("value"), ConnectionModel.SCP, "ProxyType", ObjectHelper.NSDictionaryEmpty);
            psProxyPort.Bind(new NSString("Port"), ConnectionModel.SCP, "ProxyPort", ObjectHelper.NSDictionaryEmpty);
            pvProxyPassword.Bind(new NSString("Password"), ConnectionModel, "Password", ObjectHelper.NSDictionaryEmpty);




            // Builds the key data from the stored SCP settings and copies the connection-level
            // PrivateKeyConnectionID onto it; OnBeforeOKClick writes both back from the view.
            DataPrivateKey key = ConnectionModel.Connection.Scp.ToPrivateKey();
            key.PrivateKeyConnectionID = ConnectionModel.Connection.PrivateKeyConnectionID;

            privateKeyView.Initialize(key, this, "usePrivateKey", false);

            // LoginEnabled is seeded here because the observer is registered with only the New
            // option and so gets no initial callback; a null mode counts as disabled.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0;
            ConnectionModel.AddObserver(this, nameof(ConnectionModel.CredentialSourceMode).ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }
        /// <summary>
        /// Handles only CredentialSourceMode changes from ConnectionModel and passes everything
        /// else to the base. The new value comes from the change dictionary, and anything that is
        /// not an EnumValueModel, such as NSNull after setting null, turns LoginEnabled off. For
        /// example, Value 0 enables login and Value 1 disables it.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
           
            if (observed == ConnectionModel)
            {
                if ((string)keyPath == nameof(ConnectionModel.CredentialSourceMode))
                {
                    EnumValueModel enumValueModel = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    LoginEnabled = enumValueModel != null && enumValueModel.Value == 0;

                    // Returning here keeps a handled notification from reaching the base
                    // implementation.
                    return;
                }
            }
            base.ObserveValue(keyPath, observed, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            if (base.OnBeforeOKClick() == false)
            {
                return false;
            }

            // A host is required only when the host repository is not used; a null or empty host
            // fails validation.
            if (string.IsNullOrEmpty(ConnectionModel.SCP.Host) && ConnectionModel.UseHostRepository == false)
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            // When AlwaysAskForPassword is set, any typed password is cleared so none is stored
            // with the connection.
            if (ConnectionModel.SCP.AlwaysAskForPassword)
            {
                ConnectionModel.SCP.Password = string.Empty;
            }

            // The private-key view runs its own validation, and a failure keeps the sheet open
            // before anything is copied back.
            if (this.privateKeyView.OnBeforeOKClick() == false)
            {
                return false;
            }

            // This is the reverse of the setup in AwakeFromNib: the key's connection ID goes to
            // the model and the key data goes into the SCP settings.
            ConnectionModel.PrivateKeyConnectionID = this.privateKeyView.PrivateKey.DataPrivateKey.PrivateKeyConnectionID;
            ConnectionModel.Connection.Scp.SetPrivateKey(this.privateKeyView.PrivateKey.DataPrivateKey);


            return true;
        }

        /// <summary>
        /// The observer is removed only after the base release succeeds; if the base returns false,
        /// the observer stays registered and false is passed on.
        /// </summary>
        public override bool Release()
        {
            if (base.Release() == false)
            {
                return false;
            }

            ConnectionModel.RemoveObserver(this, nameof(ConnectionModel.CredentialSourceMode), IntPtr.Zero);

            return true;
        }

        /// <summary>
        /// Disposes each outlet that is still set and clears it, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.cvMessage != null)
            {
                this.cvMessage.Dispose();
                this.cvMessage = null;
            }

            if (this.psProxyPort != null)
            {
                this.psProxyPort.Dispose();
                this.psProxyPort = null;
            }

            if (this.psSCPPort != null)
            {
                this.psSCPPort.Dispose();
                this.psSCPPort = null;
            }

            if (this.pvProxyPassword != null)
            {
                this.pvProxyPassword.Dispose();
                this.pvProxyPassword = null;
            }

            if (this.pvSCPPassword != null)
            {
                this.pvSCPPassword.Dispose();
                this.pvSCPPassword = null;
            }

            if (this.txtPath != null)
            {
                this.txtPath.Dispose();
                this.txtPath = null;
            }

            if (this.privateKeyView != null)
            {
                this.privateKeyView.Dispose();
                this.privateKeyView = null;
            }
        }
        #endregion

        #region Events

        [Action("btnBrowse_Click:")]
        private void btnBrowse_Click(NSObject sender)
        {
            // The panel allows directories only, so LocalPath receives a folder.
            NSOpenPanel openDialog = new NSOpenPanel();

            openDialog.CanChooseFiles = false;
            openDialog.CanChooseDirectories = true;

            openDialog.BeginSheet(this.View.Window, delegate (nint response)
            {
                // The path is set through the property so the bound field updates; a null Url
                // leaves LocalPath unchanged.
                if (openDialog.Url == null) { return; }
                LocalPath = openDialog.Url.RelativePath;
            });
        }

        [Action("butBrowseLogFileClick:")]
        private void butBrowseLogFileClick(NSObject sender)
        {
            // Shows a save panel with the log filter and stores the chosen path in SCP.LogPath
            // through the callback.
            DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, string.Empty, true, true, (path) => ConnectionModel.SCP.LogPath = path);
        }

        [Action("butProxyBrowseClick:")]
        private void butProxyBrowseClick(NSObject sender)
        {
            // A null result from SelectHost leaves ProxyUrl untouched.
            string res = Kernel.UIService.SelectHost(null);
            
            if (res != null)
            {
                this.ConnectionModel.SCP.ProxyUrl = res;
            }
        }

        [Action("butSCPBrowseClick:")]
        private void butSCPBrowseClick(NSObject sender)
        {
            // A null result leaves SCP.Host untouched; otherwise the picked host replaces it.
            string res = Kernel.UIService.SelectHost(null);

            if (res != null)
            {
                this.ConnectionModel.SCP.Host = res;
            }
        }

        [Action("chkUseSSH_Click:")]
        private void chkUseSSH_Click(NSObject sender)
        {
            NSButton btn = (NSButton)sender;
            
            // The agent flag and the message view's visibility both come from the same checkbox
            // state, so cvMessage is visible only while the agent is on.
            this.ConnectionModel.SCP.UseSshAuthenticationAgent = (btn.State == NSCellStateValue.On);
            cvMessage.Hidden = !(btn.State == NSCellStateValue.On);
        }
        #endregion
    }
}
