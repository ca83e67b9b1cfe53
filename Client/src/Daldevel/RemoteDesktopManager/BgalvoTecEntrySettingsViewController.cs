using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this name so Objective-C and nib loading can find the class.
    /// </summary>
    [Register("BgalvoTecEntrySettingsViewController")]
    public abstract class BgalvoTecEntrySettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// What an entry's CredentialConnectionID holds when its credentials come from somewhere
        /// other than a credential entry (whose ID it holds otherwise): the built-in IDs the core
        /// resolves, and for the sources it has no ID for, the source's own name.
        /// </summary>
        protected const string CredentialInheritConnectionID = ConnectionGuid.CredLinkedInherit;
        protected const string CredentialPersonalConnectionID = ConnectionGuid.CredPersonalCredentials;
        protected const string CredentialDynamicConnectionID = nameof(CredentialDynamicConnectionID);
        protected const string CredentialPopupConnectionID = nameof(CredentialPopupConnectionID);
        protected const string CredentialPopupDataConnectionID = nameof(CredentialPopupDataConnectionID);
        protected const string CredentialPrivateVaultConnectionID = nameof(CredentialPrivateVaultConnectionID);
        protected const string CredentialPrivateVaultNotPrivateConnectionID = nameof(CredentialPrivateVaultNotPrivateConnectionID);

        #region Constructors

        public BgalvoTecEntrySettingsViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Needed when the controller is created from a nib or storyboard archive.
        /// </summary>
        [Export("initWithCoder:")]
        public BgalvoTecEntrySettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes the descriptor, nib name and bundle unchanged to the base controller.
        /// </summary>
        public BgalvoTecEntrySettingsViewController(IConnectionTypeDescriptor descriptor, string nibName, NSBundle bundle) : base(descriptor, nibName, bundle)
        {}

        #endregion
    }
}
