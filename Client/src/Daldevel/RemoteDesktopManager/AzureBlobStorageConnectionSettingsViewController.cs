/*
 * Settings editor for an Azure blob storage connection, tied by its attribute to
 * AzureBlobStorageConnectionTypeDescriptor. AwakeFromNib sets up the shared-key password field and
 * binds it to ConnectionModel.AzureStorage, so typing in it updates the model directly. The test
 * button then reads the account name, key, SSL and development-storage flags from that same model.
 * SelectedLocalPath writes a chosen path to both the model and the visible text field.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Data.Resources;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Business.Attachments;
using Daldevel.RemoteDesktopManager.Business.Credentials;
using Daldevel.RemoteDesktopManager.Business.Macros;
using Daldevel.RemoteDesktopManager.Presentation.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Presentation.Icons;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(AzureBlobStorageConnectionTypeDescriptor))]
    public partial class AzureBlobStorageConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Constructors

        #region Default constructors

        // Called when created from unmanaged code
        public AzureBlobStorageConnectionSettingsViewController(IntPtr handle) : base(handle) { }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public AzureBlobStorageConnectionSettingsViewController(NSCoder coder) : base(coder) { }

        #endregion

        /// <summary>
        /// Passes the descriptor to the base class and loads the interface from the nib of this
        /// name in the main bundle.
        /// </summary>
        public AzureBlobStorageConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "AzureBlobStorageConnectionSettingsViewController", NSBundle.MainBundle) { }

        #endregion

        // Shortcut to the strongly typed NSView.
        public new AzureBlobStorageConnectionSettingsView View
        {
            get { return (AzureBlobStorageConnectionSettingsView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvKey.ShowToggleButton = true;
            pvKey.ShowOptionButton = false;

            // Cocoa binding on the "value" key keeps the field and AccountSharedKey in sync both
            // ways, which is why the test handler can read the key from the model without copying
            // it from the field.
            pvKey.TextField.Bind("value".ToNSString(), ConnectionModel.AzureStorage, "AccountSharedKey", ObjectHelper.NSDictionaryEmpty);
        }

        /// <summary>
        /// Only the first path is used; an empty array throws when paths[0] is read.
        /// </summary>
        private void SelectedLocalPath(object[] paths)
        {
            ConnectionModel.AzureStorage.LocalPath = paths[0].ToString();
            txtLocalPath.StringValue = paths[0].ToString();
        }

        partial void butTestConnection_Click (Foundation.NSObject sender)
        {
            // Uses whatever the model holds at click time, including unsaved edits, so the test
            // reflects the current form state.
            if (AzureStorageManager.TestConnection(new AzureStorageManager.AccountInfo(ConnectionModel.AzureStorage.AccountName, ConnectionModel.AzureStorage.AccountSharedKey, ConnectionModel.AzureStorage.UseSSL, ConnectionModel.AzureStorage.UseDevelopmentStorage)))
            {
                UIManager.ShowMessage(MsgResources.ConnectionSuccessful);
            }
            else
            {
                UIManager.ShowErrorMessage(MsgResources.ConnectionFailed);
            }
        }
    }
}
