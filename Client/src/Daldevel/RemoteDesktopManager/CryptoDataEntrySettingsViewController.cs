/*
 * Provides the macOS settings editor for cold-storage crypto data entries, registered as the
 * editor for DataEntryCryptoColdStorageConnectionTypeDescriptor and loaded from the
 * "CryptoDataEntrySettingsView" nib. After the nib loads, the password view's text field is bound
 * to the "cryptoDataEntryPrivateKey" key on this controller. When OK is clicked, the stored
 * private key is resolved through ActionManager if the current data source requires it, then
 * checked as a WIF key. Only a valid key lets the base OK handling run; otherwise a message is
 * shown and the dialog stays open.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System.Windows.Forms;
using System.Linq;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Views;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Objective-C-registered view class; its two constructors let the runtime wrap a native handle
	/// or unarchive the view from a nib.
	/// </summary>
	[Register("CryptoDataEntrySettingsView")]
	public class CryptoDataEntrySettingsView : BaseView
	{
		public CryptoDataEntrySettingsView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public CryptoDataEntrySettingsView(NSCoder coder) : base(coder) { }
	}

	[Register("CryptoDataEntrySettingsViewController")]
	[EditorForTypeDescriptorAttribute (typeof (DataEntryCryptoColdStorageConnectionTypeDescriptor))]
	public class CryptoDataEntrySettingsViewController : BaseSettingsViewController
	{
		public CryptoDataEntrySettingsViewController(IntPtr handle) : base(handle) { }


        // Called when created from unmanaged code
        [Export("initWithCoder:")]
        public CryptoDataEntrySettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public CryptoDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "CryptoDataEntrySettingsView", NSBundle.MainBundle) {}

        public new CryptoDataEntrySettingsView View => (CryptoDataEntrySettingsView)base.View;

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Shows the reveal toggle but hides the option button.
            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = false;
            // Setting NSContinuouslyUpdatesValue to true pushes each keystroke into the bound key
            // instead of waiting for editing to end.
            pvPassword.TextField.Bind(new NSString("value"), this, "cryptoDataEntryPrivateKey", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
		}

        public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
        {
            return base.SaveConnectionFromControls(connection, connectionType, connectionSubType);
        }

        public override bool OnBeforeOKClick()
        {
            string privateKey = ConnectionModel.DataEntry.BitcoinPrivateKey;
            // When the current data source reports MustResolveSensitiveProperties, the stored
            // value is passed through ResolveSensitiveOrPassword, so the format check sees the
            // resolved key rather than the stored form.
            if (DataSourceManager.GetCurrentDataSource().MustResolveSensitiveProperties)
            {
				privateKey = ActionManager.ResolveSensitiveOrPassword(privateKey);
            }

            // Only a key that passes IsWIFKey reaches the base validation; returning false keeps
            // the dialog from accepting.
            if (CryptocurrencyManager.IsWIFKey(privateKey))
            {
                return base.OnBeforeOKClick();
            }

            var result = DialogHelper.ShowMessage(MsgResources.PrivateKeyMustBeInWalletImportFormat);
            return false;
        }

        /// <summary>
        /// Disposes the native password view and clears the outlet; the null check makes a second
        /// call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }
    }
}
