/*
 * Defines the Cocoa view and view-controller pairs for several credential prompts, plus a window
 * that can always take key status. The prompts cover a user name and password login, a VNC or
 * Apple Remote Desktop login, a plain password entry, an XML data source master key, and a Yubikey
 * entry. Each view class is an empty registered shell that the runtime builds either from a native
 * handle or from an archived coder. Each controller exposes key-value-coded properties whose
 * setters wrap the assignment in WillChangeValue and DidChangeValue, so that Cocoa bindings notice
 * the change. In AwakeFromNib each controller sets its header and focus, and where a dialog host
 * exists it binds the host's OK button to those properties through
 * StringNotNullOrEmptyValueTransformer.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using AppKit;
    using Foundation;
    using ObjCRuntime;
    using Client;
    using Client.Controls;
    using Core;
    using Core.Graphics;
    using Managers;
    using Properties;

    #region UserLoginView

    /// <summary>
    /// The Register name is what a nib refers to when it creates this view. The IntPtr constructor
    /// wraps a native object that already exists, and the coder constructor runs when the nib is
    /// decoded. ReleaseDesignerOutlets is empty because this view has no outlets.
    /// </summary>
    [Register("UserLoginView")]
    public class UserLoginView : BaseView
    {
        public UserLoginView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public UserLoginView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    #endregion


    #region UserLoginViewController

    /// <summary>
    /// Collects a user name and password. UserName and Password raise change notifications, so they
    /// can drive bindings on the dialog's OK button. Domain is a plain property that raises no
    /// notifications.
    /// </summary>
    [Register("UserLoginViewController")]
    public class UserLoginViewController : BasePasswordViewController
    {
        private HeaderView headerViewField;
        private NSSecureTextField txtPasswordField;
        private NSTextField txtUserNameField;
        /// <summary>
        /// This field has no initializer, so Domain is null until it is assigned.
        /// </summary>
        private string domain;
        /// <summary>
        /// Password and UserName start as empty strings rather than null, so any binding that reads
        /// them first sees an empty string.
        /// </summary>
        private string password = string.Empty;
        private string userName = string.Empty;
        public UserLoginViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public UserLoginViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Code uses this constructor; the other two serve the Objective-C runtime and nib
        /// decoding. It passes the view name "UserLoginView" to the base controller.
        /// </summary>
        public UserLoginViewController() : base("UserLoginView")
        {
        }

        [Outlet]
        private HeaderView headerView
        {
            get { return this.headerViewField; }
            set { this.headerViewField = value; }
        }

        [Outlet]
        private NSSecureTextField txtPassword
        {
            get { return this.txtPasswordField; }
            set { this.txtPasswordField = value; }
        }

        [Outlet]
        private NSTextField txtUserName
        {
            get { return this.txtUserNameField; }
            set { this.txtUserNameField = value; }
        }

        /// <summary>
        /// Disposes each outlet wrapper and clears its reference. Because of the null checks, a
        /// second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (txtPassword != null)
            {
                txtPassword.Dispose();
                txtPassword = null;
            }

            if (txtUserName != null)
            {
                txtUserName.Dispose();
                txtUserName = null;
            }
        }

        /// <summary>
        /// Unlike Password and UserName, this setter raises no WillChangeValue or DidChangeValue,
        /// so observers of "domain" are not told when C# code assigns it.
        /// </summary>
        [Export("domain")]
        public string Domain
        {
            get { return this.domain; }
            set { this.domain = value; }
        }

        [Export("password")]
        public string Password
        {
            get { return this.password; }
            set
            {
                // The key string must match the Export name exactly. Otherwise observers bound to
                // "password", including the OK button binding, never re-evaluate.
                this.WillChangeValue("password");
                this.password = value;
                this.DidChangeValue("password");
            }
        }

        [Export("userName")]
        public string UserName
        {
            get { return this.userName; }
            set
            {
                this.WillChangeValue("userName");
                this.userName = value;
                this.DidChangeValue("userName");
            }
        }

        /// <summary>
        /// Hides the base View with a cast. The cast throws if the loaded view is not a
        /// UserLoginView.
        /// </summary>
        public new UserLoginView View
        {
            get { return (UserLoginView) base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmUserLogin_WizardTitle;
            headerView.Image = ImageResources.RibbonCredentialsLarge;

            // Without a dialog host there is no OK button to bind, so the enabled-state bindings
            // are skipped.
            if (DialogHost != null)
            {
                // Binds the OK button, under a key built from the property name and the
                // enabled-binding constant, to userName. The value is passed through a
                // StringNotNullOrEmptyValueTransformer before it reaches the button.
                DialogHost.OKButton.Bind(Extensions.ToNSString($"{nameof(DialogHost.OKButton)}.{AppkitConstants.EnabledBinding}"), this,
                    "userName",
                    NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(),
                        AppkitConstants.NSValueTransformerBindingOption));
                // Binds under the same key string as the binding above, this time to password with
                // its own transformer instance.
                DialogHost.OKButton.Bind(Extensions.ToNSString($"{nameof(DialogHost.OKButton)}.{AppkitConstants.EnabledBinding}"), this,
                    "password",
                    NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(),
                        AppkitConstants.NSValueTransformerBindingOption));
            }

            // A delay of zero schedules setFirstResponder for a later run-loop pass rather than
            // calling it immediately. Focus is therefore chosen only after AwakeFromNib has
            // returned.
            this.PerformSelector(new Selector("setFirstResponder"), null, 0);
        }

        /// <summary>
        /// Exported so that the selector string used in AwakeFromNib resolves to this method. If
        /// UserName is null, empty or only spaces, for example "  ", the user name field gets
        /// focus; any other value sends focus to the password field.
        /// </summary>
        [Export("setFirstResponder")]
        public void SetFirstResponder()
        {
            if (string.IsNullOrWhiteSpace(UserName))
            {
                this.txtUserName.BecomeFirstResponder();
            }
            else
            {
                this.txtPassword.BecomeFirstResponder();
            }
        }
    }

    #endregion


    #region VNCLoginView

    [Register("VNCLoginView")]
    public class VNCLoginView : BaseView
    {
        public VNCLoginView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VNCLoginView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    #endregion


    #region VNCLoginViewController

    /// <summary>
    /// Collects credentials for a VNC session, or for an Apple Remote Desktop session when isARD is
    /// set. The flags given to the bool constructor decide the header text, the header image and
    /// which field receives focus.
    /// </summary>
    [Register("VNCLoginViewController")]
    public class VNCLoginViewController : BasePasswordViewController
    {
        private HeaderView hvHeaderViewField;
        private NSSecureTextField txtPasswordField;
        private NSTextField txtUserField;
        /// <summary>
        /// Both flags are readonly and are set only by the bool constructor. The handle and coder
        /// constructors leave both false.
        /// </summary>
        private readonly bool allowSetUser;
        private readonly bool isARD;
        private string domain;
        private string host;
        /// <summary>
        /// Unlike the user login controller, password and user start out null.
        /// </summary>
        private string password;
        private string user;
        public VNCLoginViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VNCLoginViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes the view name "VNCLoginView" to the base controller and records whether the user
        /// field may be edited and whether this is the ARD variant.
        /// </summary>
        public VNCLoginViewController(bool allowSetUser, bool isARD) : base("VNCLoginView")
        {
            this.allowSetUser = allowSetUser;
            this.isARD = isARD;
        }

        [Outlet]
        private HeaderView hvHeaderView
        {
            get { return this.hvHeaderViewField; }
            set { this.hvHeaderViewField = value; }
        }

        [Outlet]
        private NSSecureTextField txtPassword
        {
            get { return this.txtPasswordField; }
            set { this.txtPasswordField = value; }
        }

        [Outlet]
        private NSTextField txtUser
        {
            get { return this.txtUserField; }
            set { this.txtUserField = value; }
        }

        /// <summary>
        /// Disposes and nulls each outlet. The null checks make a second call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (txtPassword != null)
            {
                txtPassword.Dispose();
                txtPassword = null;
            }

            if (txtUser != null)
            {
                txtUser.Dispose();
                txtUser = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        /// <summary>
        /// Exported read-only, so a binding can observe it. The value cannot change once the
        /// controller has been constructed.
        /// </summary>
        [Export("allowSetUser")]
        public bool AllowSetUser
        {
            get { return this.allowSetUser; }
        }

        [Export("domain")]
        public string Domain
        {
            get { return this.domain; }
            set
            {
                this.WillChangeValue("domain");
                this.domain = value;
                this.DidChangeValue("domain");
            }
        }

        [Export("host")]
        public string Host
        {
            get { return this.host; }
            set
            {
                this.WillChangeValue("host");
                this.host = value;
                this.DidChangeValue("host");
            }
        }

        [Export("password")]
        public string Password
        {
            get { return this.password; }
            set
            {
                this.WillChangeValue("password");
                this.password = value;
                this.DidChangeValue("password");
            }
        }

        [Export("user")]
        public string User
        {
            get { return this.user; }
            set
            {
                this.WillChangeValue("user");
                this.user = value;
                this.DidChangeValue("user");
            }
        }

        public new VNCLoginView View
        {
            get { return (VNCLoginView) base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // isARD picks both the title and the image. When it is false, the VNC title and the
            // VNC image are used.
            hvHeaderView.Title = !this.isARD ? UIResources.FrmVNCLogin_WizardTitle : UIResources.FrmARDLogin_WizardTitle;
            hvHeaderView.Image = this.isARD ? ImageResources.SessionAppleRemoteDesktopLarge : ImageResources.SessionVNCLarge;
            // Focus is set when the view reports DidMoveToWindow, not during AwakeFromNib. For
            // example, with AllowSetUser true and User null, the user field gets focus; with
            // AllowSetUser false, the password field gets focus whatever User holds.
            this.View.DidMoveToWindow += () =>
            {
                if (this.AllowSetUser)
                {
                    if (string.IsNullOrWhiteSpace(User))
                    {
                        this.txtUser.BecomeFirstResponder();
                        return;
                    }
                }

                this.txtPassword.BecomeFirstResponder();
            };
        }
    }

    #endregion


    #region VisionAppPasswordView

    [Register("VisionAppPasswordView")]
    public class VisionAppPasswordView : BaseView
    {
        public VisionAppPasswordView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VisionAppPasswordView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    #endregion


    #region VisionAppPasswordViewController

    /// <summary>
    /// Derives from BaseViewController rather than BasePasswordViewController and keeps no backing
    /// value or bindings of its own. Password reads the text field directly.
    /// </summary>
    [Register("VisionAppPasswordViewController")]
    public class VisionAppPasswordViewController : BaseViewController
    {
        private NSTextField txtPasswordField;
        public VisionAppPasswordViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VisionAppPasswordViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the view named "VisionAppPasswordView" from the main bundle.
        /// </summary>
        public VisionAppPasswordViewController() : base("VisionAppPasswordView", NSBundle.MainBundle)
        {
        }

        [Outlet]
        private NSTextField txtPassword
        {
            get { return this.txtPasswordField; }
            set { this.txtPasswordField = value; }
        }

        private void ReleaseDesignerOutlets()
        {
            if (txtPassword != null)
            {
                txtPassword.Dispose();
                txtPassword = null;
            }
        }

        public string Password
        {
            // Reads the outlet's current text each time it is called. It throws
            // NullReferenceException when txtPassword is null, for instance after
            // ReleaseDesignerOutlets has run.
            get { return this.txtPassword.StringValue; }
        }

        public new VisionAppPasswordView View
        {
            get { return (VisionAppPasswordView) base.View; }
        }
    }

    #endregion


    #region XmlDataSourceMasterKeyView

    [Register("XmlDataSourceMasterKeyView")]
    public class XmlDataSourceMasterKeyView : BaseView
    {
        public XmlDataSourceMasterKeyView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public XmlDataSourceMasterKeyView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    #endregion


    #region XmlDataSourceMasterKeyViewController

    /// <summary>
    /// Prompts for the master key of an XML data source. The text field inside the password view is
    /// bound to MasterKey, so what the user types is stored in that property.
    /// </summary>
    [Register("XmlDataSourceMasterKeyViewController")]
    public class XmlDataSourceMasterKeyViewController : BasePasswordViewController
    {
        private HeaderView headerViewField;
        private RDMPasswordView pvMasterkeyField;
        private string masterKey;
        public XmlDataSourceMasterKeyViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public XmlDataSourceMasterKeyViewController(NSCoder coder) : base(coder)
        {
        }

        public XmlDataSourceMasterKeyViewController() : base("XmlDataSourceMasterKeyView")
        {
        }

        [Outlet]
        private HeaderView headerView
        {
            get { return this.headerViewField; }
            set { this.headerViewField = value; }
        }

        [Outlet]
        private RDMPasswordView pvMasterkey
        {
            get { return this.pvMasterkeyField; }
            set { this.pvMasterkeyField = value; }
        }

        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (pvMasterkey != null)
            {
                pvMasterkey.Dispose();
                pvMasterkey = null;
            }
        }
        /// <summary>
        /// The setter raises no change notifications, so when C# code assigns a new MasterKey, the
        /// bound text field is not told.
        /// </summary>
        [Export("masterKey")]
        public string MasterKey
        {
            get { return this.masterKey; }
            set { this.masterKey = value; }

        }

        public new XmlDataSourceMasterKeyView View
        {
            get { return (XmlDataSourceMasterKeyView) base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmXmlDataSourceMasterKey_WizardTitle;
            headerView.Image = ImageResources.RibbonLockLarge;

            // Turns off the password view's option button, so only the text field is offered.
            pvMasterkey.ShowOptionButton = false;
            // A Cocoa value binding writes the user's edits back through setValue:forKey: on
            // "masterKey", which reaches the exported setter. The empty options dictionary means
            // no value transformer is applied.
            pvMasterkey.TextField.Bind(Extensions.ToNSString("value"), this, "masterKey", ObjectHelper.NSDictionaryEmpty);
        }

        /// <summary>
        /// Runs the base initialization first and then sets MasterKey to an empty string, so the
        /// property is never null after initialization.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.MasterKey = string.Empty;
        }
    }

    #endregion


    #region YubicoLoginView

    [Register("YubicoLoginView")]
    public class YubicoLoginView : BaseView
    {
        public YubicoLoginView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public YubicoLoginView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    #endregion


    #region YubicoLoginViewController

    /// <summary>
    /// Collects a Yubikey value and a trust-this-device choice. The OK button's enabled state is
    /// bound to Yubikey when the controller has a dialog host.
    /// </summary>
    [Register("YubicoLoginViewController")]
    public class YubicoLoginViewController : BaseViewController
    {
        private HeaderView headerViewField;
        private bool showTrustThisDevice;
        private bool trustThisDevice;
        /// <summary>
        /// Yubikey starts as an empty string rather than null, so the OK button transformer first
        /// receives an empty string.
        /// </summary>
        private string yubikey = string.Empty;
        public YubicoLoginViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public YubicoLoginViewController(NSCoder coder) : base(coder)
        {
        }

        public YubicoLoginViewController() : base("YubicoLoginView", NSBundle.MainBundle)
        {
        }

        [Outlet]
        private HeaderView headerView
        {
            get { return this.headerViewField; }
            set { this.headerViewField = value; }
        }

        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }
        /// <summary>
        /// The exported key is spelled "showTrustThisDefice". Any binding, and both
        /// change-notification calls, must use that exact spelling or observers will not fire.
        /// </summary>
        [Export("showTrustThisDefice")]
        public bool ShowTrustThisDevice
        {
            get { return this.showTrustThisDevice; }
            set
            {
                this.WillChangeValue("showTrustThisDefice");
                this.showTrustThisDevice = value;
                this.DidChangeValue("showTrustThisDefice");
            }
        }

        [Export("trustThisDevice")]
        public bool TrustThisDevice
        {
            get { return this.trustThisDevice; }
            set
            {
                this.WillChangeValue("trustThisDevice");
                this.trustThisDevice = value;
                this.DidChangeValue("trustThisDevice");
            }
        }

        public new YubicoLoginView View
        {
            get { return (YubicoLoginView) base.View; }
        }

        [Export("yubikey")]
        public string Yubikey
        {
            get { return this.yubikey; }
            set
            {
                this.WillChangeValue("yubikey");
                this.yubikey = value;
                this.DidChangeValue("yubikey");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmYubicoLogin_WizardTitle;
            headerView.Image = ImageResources.RibbonYubikeyLarge;

            // Only yubikey is bound here, so the enabled state depends on that single value.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Bind(Extensions.ToNSString($"{nameof(DialogHost.OKButton)}.{AppkitConstants.EnabledBinding}"), this,
                    "yubikey",
                    NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(),
                        AppkitConstants.NSValueTransformerBindingOption));
            }
        }
    }

    #endregion
    
     #region ErrorWindow

    /// <summary>
    /// A window that always answers true to CanBecomeKeyWindow, whatever the base class would
    /// return. This lets it take keyboard focus.
    /// </summary>
    [Register("ErrorWindow")]
    public class ErrorWindow : BaseWindow
    {
        public ErrorWindow(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ErrorWindow(NSCoder coder) : base(coder)
        {
            Initialize();
        }
        
        public override bool CanBecomeKeyWindow
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// Both constructors call this method, and its body is empty.
        /// </summary>
        void Initialize()
        {}
        
        private void ReleaseDesignerOutlets()
        {
        }
    }

    #endregion

}
