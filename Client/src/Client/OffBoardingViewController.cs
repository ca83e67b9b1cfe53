/*
 * Drives the delete-user dialog: it shows the user's picture, display name and a confirmation
 * line, and can reveal a section for moving the user's vault into a new vault with a name and a
 * set of owners. Each value the interface shows goes through an exported property that raises
 * will/did-change notifications, so key-value bindings refresh. Flipping TransferUserVault also
 * reruns SetControlState, which hides or shows the transfer box and picks the preferred view size.
 * AddVaultOwner fills the parallel owner lists from a role browser sheet. OnBeforeOKClick then
 * refuses OK when a transfer is wanted but the vault name is blank or already taken.
 */
using System;
using System.CodeDom.Compiler;
using AppKit;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager;
using CoreAnimation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System.Windows.Forms;

namespace Client
{
    [Register("OffBoardingViewController")]
    public class OffBoardingViewController : BaseViewController
    {
        #region Private Readonly Fields
        private readonly UserEntity userEntity;
        /// <summary>
        /// Display names of the chosen owners, kept index-aligned with vaultOwnerUsersAndRolesIDs
        /// by AddVaultOwner.
        /// </summary>
        private readonly List<string> vaultOwnerUsersAndRoles = new List<string>();
        private readonly List<string> vaultOwnerUsersAndRolesIDs = new List<string>();
        #endregion

        #region Private Fields
        private bool isOffBoardingSupported = false;
        private bool transferUserVault = false;
        private string userName;
        private string vaultName;
        private string vaultOwnersText;
        #endregion

        #region Constructors

        public OffBoardingViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OffBoardingViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Constructor used by code that opens the dialog: loads the "OffBoardingView" interface
        /// from the main bundle for the given user.
        /// </summary>
        public OffBoardingViewController(ConnectionEngine engine, UserEntity user, bool isOffBoardingSupported)
            : base(engine, "OffBoardingView", NSBundle.MainBundle)
        {
            this.userEntity = user;
            // The transfer option starts checked only when off-boarding is supported. The fields
            // are set directly, so no change notification is raised and SetControlState does not
            // run before the outlets exist.
            this.transferUserVault = this.isOffBoardingSupported = isOffBoardingSupported;
        }
        #endregion

        #region Public Properties

        [Export("transferUserVault")]
        public bool TransferUserVault 
        { 
            get { return transferUserVault; }
            set
            {
                this.WillChangeValue("transferUserVault");
                this.transferUserVault = value;
                this.DidChangeValue("transferUserVault");
                SetControlState();
            }
        }

        [Export("vaultName")]
        public string VaultName
        {
            get { return this.vaultName; }
            set
            {
                this.WillChangeValue("vaultName");
                this.vaultName = value;
                this.DidChangeValue("vaultName");
            }
        }
        public List<string> VaultOwnerUsersAndRoles { get => this.vaultOwnerUsersAndRoles; }
        public List<string> VaultOwnerUsersAndRolesIDs { get => this.vaultOwnerUsersAndRolesIDs; }
        /// <summary>
        /// Casts the base view, so it throws InvalidCastException if the loaded view is not an
        /// OffBoardingView.
        /// </summary>
        public new OffBoardingView View
        {
            get { return (OffBoardingView)base.View; }
        }
        #endregion

        #region Private Fields 
        /// <summary>
        /// Although private in C#, the Export name still lets interface bindings read the value by
        /// key.
        /// </summary>
        [Export("isOffBoardingSupported")]
        private bool IsOffBoardingSupported
        {
            get { return this.isOffBoardingSupported; }
            set
            {
                this.WillChangeValue("isOffBoardingSupported");
                this.isOffBoardingSupported = value;
                this.DidChangeValue("isOffBoardingSupported");
            }
        }

        [Export("userName")]
        private string UserName
        {
            get { return this.userName; }
            set
            {
                this.WillChangeValue("userName");
                this.userName = value;
                this.DidChangeValue("userName");
            }
        }

        [Export("vaultOwnersText")]
        private string VaultOwnersText
        {
            get { return this.vaultOwnersText; }
            set
            {
                this.WillChangeValue("vaultOwnersText");
                this.vaultOwnersText = value;
                this.DidChangeValue("vaultOwnersText");
            }
        }
        #endregion

        #region Outlets
        [Outlet]
        private NSTextField deleteConfirmationLabel { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private NSBox transferVaultSettingsBox { get; set; }

        [Outlet]
        private NSImageView userImage { get; set; }
        #endregion

        #region Public Overriden Methods
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Runs after outlets are connected, so every outlet used here is already set.
            this.headerView.Title = UIResources.butDeleteUser;
            this.headerView.Image = ImageResources.DashboardUsersLarge;

            this.userImage.Layer = new CALayer();
            this.userImage.Image = (NSImage)this.userEntity.LargeImage;
            this.userImage.Layer.Contents = this.userImage.Image?.CGImage;
            // The corner radius is the image height divided by π; a height of 64 gives about 20.4.
            this.userImage.Layer.CornerRadius = (userEntity.LargeImage.Height / (float)System.Math.PI);
            this.userImage.Layer.MasksToBounds = true;

            string fullName = this.userEntity.UserProfile.FullName;
            string logon = this.userEntity.UserSecurity.Name;

            if (!string.IsNullOrEmpty(fullName))
            {
                // With a full name the label reads "Full Name (logon)", and the vault is named
                // after the full name. Without one, only the logon is used for both.
                this.UserName = string.Format("{0} ({1})", fullName, logon);
                this.VaultName = string.Format(UIResources.lblXUserVault, fullName);
            }
            else
            {
                this.UserName = logon;
                this.VaultName = string.Format(UIResources.lblXUserVault, logon);
            }

            this.deleteConfirmationLabel.StringValue = string.Format(UIResources.lblAreYouSureToDeleteX, ":");
            this.DialogHost.OKButton.Title = UIResources.lblDelete;

            // Formats whatever owners the caller has already put in the public list, and the list
            // may be empty.
            this.VaultOwnersText = Engine.DataSource.Context.Role.FormatRoles(this.vaultOwnerUsersAndRoles.ToArray());
            SetControlState();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // A name made only of whitespace counts as missing, and the check applies only when a
            // transfer is requested.
            if (this.TransferUserVault && string.IsNullOrWhiteSpace(this.vaultName))
            {
                UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            BaseConnectionDataSource ds = Engine.DataSource;
            // The duplicate-name check also runs only for transfers. It receives a newly generated
            // GUID string as its second argument.
            if (this.TransferUserVault && ds.Context.RepositoryNameExists(this.vaultName, Guid.NewGuid().ToString()))
            {
                UIManager.ShowErrorMessage(MsgResources.TheRepositoryAlreadyExists);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Picks one of three layouts, all 389 wide: 150 tall with the box hidden when off-boarding
        /// is unsupported, 415 with the box shown when transferring, and 200 with the box hidden
        /// otherwise.
        /// </summary>
        private void SetControlState()
        {
            if (!this.IsOffBoardingSupported)
            {
                this.transferVaultSettingsBox.Hidden = true;
                this.View.PreferredSize = new CGSize(389, 150);
            }
            else if (this.TransferUserVault)
            {
                this.View.PreferredSize = new CGSize(389, 415);
                this.transferVaultSettingsBox.Hidden = false;
            }
            else
            {
                this.transferVaultSettingsBox.Hidden = true;
                this.View.PreferredSize = new CGSize(389, 200);
            }
        }
        #endregion

        [Action("AddVaultOwner:")]
        void AddVaultOwner(NSObject sender)
        {
            // The current owners are passed in so the browser opens with the existing owners already
            // selected.
            SecurityRoleBrowserViewController security = new SecurityRoleBrowserViewController(this.vaultOwnerUsersAndRoles.ToArray());

            try
            {
                // On any result other than OK, both lists are left as they were.
                if (DialogHelper.RunSheetForController(security, true) == DialogResult.OK)
                {
                    // Both lists are cleared before refilling so that index i in each still refers
                    // to the same owner.
                    this.vaultOwnerUsersAndRoles.Clear();
                    this.vaultOwnerUsersAndRolesIDs.Clear();

                    // Roles and Keys are parallel: each selected role or user's name and ID.
                    this.vaultOwnerUsersAndRoles.AddRange(security.Roles);
                    this.vaultOwnerUsersAndRolesIDs.AddRange(security.Keys);
                }
            }
            finally
            {
                // The browser controller is released even if running the sheet throws.
                security.Release();
            }

            BaseConnectionDataSource ds = Engine.DataSource;
            // Recomputed whether or not the sheet was accepted, so the bound text always matches
            // the list.
            this.VaultOwnersText = ds.Context.Role.FormatRoles(this.vaultOwnerUsersAndRoles.ToArray());
        }

        /// <summary>
        /// Disposes each connected outlet and sets it to null. The null checks make a second call
        /// do nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (this.deleteConfirmationLabel != null)
            {
                this.deleteConfirmationLabel.Dispose();
                this.deleteConfirmationLabel = null;
            }

            if (this.headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }

            if (this.userImage != null)
            {
                this.userImage.Dispose();
                this.userImage = null;
            }

            if (this.transferVaultSettingsBox != null)
            {
                this.transferVaultSettingsBox.Dispose();
                this.transferVaultSettingsBox = null;
            }
        }
    }
}
