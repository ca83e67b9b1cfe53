/*
 * Provides the macOS settings editor for a crypto cold-storage data entry, and the attribute ties
 * it to that entry's type descriptor. When the nib loads, the password view's text field is bound
 * to the entry's private key with continuous updates, so each edit goes straight into the model.
 * Before OK is accepted, the key is checked for wallet import format. If the check fails, a
 * warning is shown and the dialog stays open.
 */
using System;

using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The view is only a typed shell: both constructors forward to BaseView, so it can be built
    /// from a native handle or unarchived from a nib.
    /// </summary>
    [Register("CryptoDataEntrySettingsView")]
    public class CryptoDataEntrySettingsView : BaseView
    {
        public CryptoDataEntrySettingsView(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CryptoDataEntrySettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("CryptoDataEntrySettingsViewController")]
    [EditorForTypeDescriptor(typeof(DataEntryCryptoColdStorageConnectionTypeDescriptor))]
    public class CryptoDataEntrySettingsViewController : BaseSettingsViewController
    {
        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        public CryptoDataEntrySettingsViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CryptoDataEntrySettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the controller from the nib of this name in the main bundle.
        /// </summary>
        public CryptoDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "CryptoDataEntrySettingsViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Hides the base View with a typed cast, which throws InvalidCastException if the nib's
        /// root view is of another class.
        /// </summary>
        public new CryptoDataEntrySettingsView View => (CryptoDataEntrySettingsView)base.View;

        #region NSViewController Overrides
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = false;
            // Binding "value" with the continuously-updates option pushes each keystroke to
            // DataEntry.BitcoinPrivateKey, so OnBeforeOKClick validates the text as currently
            // typed.
            pvPassword.TextField.Bind(new NSString("value"), this, "DataEntry.BitcoinPrivateKey",
                NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
        }

        public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
        {
            return base.SaveConnectionFromControls(connection, connectionType, connectionSubType);
        }
        #endregion

        /// <summary>
        /// Returning false keeps the dialog open, and only a key that passes IsWIFKey reaches the
        /// base class's own checks.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (CryptocurrencyManager.IsWIFKey(ConnectionModel.DataEntry.BitcoinPrivateKey))
                return base.OnBeforeOKClick();

            var res = DialogHelper.ShowMessage(MsgResources.PrivateKeyMustBeInWalletImportFormat, NSAlertStyle.Warning);

            return false;
        }

        /// <summary>
        /// Disposes the outlet and clears it, so a second call finds null and does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }
    }
}
