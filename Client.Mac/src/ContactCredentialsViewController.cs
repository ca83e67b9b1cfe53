/*
 * Lets a dialog edit a credential's user name, domain and password on a copy, and writes the copy
 * back to the caller's object only when OK is accepted. The constructor copies the three fields
 * into a new CredentialInfoModel, so edits made through bindings never touch the original before
 * OnBeforeOKClick. AwakeFromNib binds the password field's text to the copy and its enabled state
 * to the inverse of view mode. Both properties are exported and raise change notifications, so
 * those bindings follow later changes.
 */
using System;
using System.Runtime.CompilerServices;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Managers;
using Foundation;
using Core.Graphics;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ContactCredentialsViewController")]
    public class ContactCredentialsViewController
        : BaseViewController
    {
        #region Fields

        /// <summary>
        /// The caller's object. It is written only in OnBeforeOKClick, so a rejected or cancelled
        /// dialog leaves it unchanged.
        /// </summary>
        private readonly CredentialInfo originalCredentialInfo;
        private CredentialInfoModel credentialInfo;
        private bool isViewMode;

        #endregion
        
        #region Constructors

        public ContactCredentialsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
		public ContactCredentialsViewController(NSCoder coder) : base(coder)
		{
		}
        
        public ContactCredentialsViewController(CredentialInfo credentialInfo, bool isViewMode) : base("ContactCredentialsViewController", NSBundle.MainBundle)
        {
            this.originalCredentialInfo = credentialInfo;
            // Only UserName, Domain and Password are carried into the copy, and only these three
            // are copied back on OK.
            this.CredentialInfo = new CredentialInfoModel(new CredentialInfo()
            {
                UserName = credentialInfo.UserName,
                Domain = credentialInfo.Domain,
                Password = credentialInfo.Password
            });
            this.IsViewMode = isViewMode;
        }

        #endregion

        #region Outlets

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Each outlet is disposed and then set to null, so a second call skips it instead of
        /// disposing it twice.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.hvHeaderView != null)
            {
                this.hvHeaderView.Dispose();
                this.hvHeaderView = null;
            }

            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }
        }

        #endregion

        #region Events
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            this.hvHeaderView.Image = ImageResources.RibbonViewPasswordLarge;
            this.hvHeaderView.Title = UIResources.FrmContactCredentials_WizardTitle;
            this.pvPassword.ShowToggleButton = true;
            // In view mode the option button is hidden and only the show/hide toggle remains.
            this.pvPassword.ShowOptionButton = !this.IsViewMode;
            // The key path passes through the exported credentialInfo property, so typing updates
            // the copy's password rather than the original's.
            this.pvPassword.TextField.Bind("value", this, "credentialInfo.password", ObjectHelper.NSDictionaryEmpty);
            // The negate transformer gives enabled = !isViewMode; for example, isViewMode true
            // disables the field, making it read-only.
            this.pvPassword.TextField.Bind("enabled", this, "isViewMode", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
        }

        #endregion

        #region Inherited Methods

        /// <summary>
        /// If the base check fails, it returns false before copying, so nothing reaches the
        /// original.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            
            this.originalCredentialInfo.UserName = this.CredentialInfo.UserName;
            this.originalCredentialInfo.Domain = this.CredentialInfo.Domain;
            this.originalCredentialInfo.Password = this.CredentialInfo.Password;
            return true;
        }

        #endregion

        #region Properties

        [Export("credentialInfo")]
        public CredentialInfoModel CredentialInfo
        {
            get
            {
                return this.credentialInfo;
            }
            set
            {
                // The notifications let the binding on credentialInfo.password re-attach to the
                // new model object when the copy is replaced.
                this.WillChangeValue("credentialInfo");
                this.credentialInfo = value;
                this.DidChangeValue("credentialInfo");
            }
        }

        [Export("isViewMode")]
        public bool IsViewMode
        {
            get
            {
                return this.isViewMode;
            }
            set
            {
                // Notifying here updates the field's enabled binding if view mode changes after
                // the view has loaded.
                this.WillChangeValue("isViewMode");
                this.isViewMode = value;
                this.DidChangeValue("isViewMode");
            }
        }

        #pragma warning disable 109
		/// <summary>
		/// The cast throws InvalidCastException if the loaded root view is not a
		/// ContactCredentialsView.
		/// </summary>
		public new ContactCredentialsView View
		{
			get
			{
				return (ContactCredentialsView)base.View;
			}
		}
        #pragma warning restore 109

        #endregion
    }
}
