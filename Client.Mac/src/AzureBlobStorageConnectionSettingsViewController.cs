/*
 * Edits the Azure Blob Storage part of a connection. The shared key field is bound to the
 * connection model, and a test button checks the account settings currently held in that model.
 * AwakeFromNib wires the key field once the nib has loaded. Test_Click reads the name, key and
 * flags back from that same model, so it tests whatever the bindings have written.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AzureBlobStorageConnectionSettingsViewController")]
    [Client.EditorForTypeDescriptor(typeof(AzureBlobStorageConnectionTypeDescriptor))]
    public partial class AzureBlobStorageConnectionSettingsViewController : BaseSettingsViewController
    {
        public AzureBlobStorageConnectionSettingsView View => (AzureBlobStorageConnectionSettingsView)base.View;

        public AzureBlobStorageConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }
        
        [Export ("initWithCoder:")]
        public AzureBlobStorageConnectionSettingsViewController (NSCoder coder) : base (coder)
        {
        }

        public AzureBlobStorageConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(AzureBlobStorageConnectionSettingsViewController), NSBundle.MainBundle)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvKey.ShowToggleButton = true;
            pvKey.ShowOptionButton = false;
            // The binding writes typed text straight into ConnectionModel.AzureStorage, so no
            // later step copies the key. The toggle button lets the user reveal the key, and the
            // option button stays hidden.
            pvKey.TextField.Bind(Extensions.ToNSString("StringValue"), ConnectionModel.AzureStorage, "AccountSharedKey", ObjectHelper.NSDictionaryEmpty);
        }

        private void FolderDialogCompletion(string[] objects)
        {
            // Only the first selected path is used, and an empty array throws here.
            this.ConnectionModel.AzureStorage.LocalPath = objects[0];
            this.txtLocalPath.StringValue = objects[0];
        }

        #region Events

        partial void Test_Click(Foundation.NSObject sender)
        {
            // The result of the check only decides which message is shown; the model is not
            // changed.
            if (AzureStorageManager.TestConnection(new AzureStorageManager.AccountInfo(this.ConnectionModel.AzureStorage.AccountName,
                this.ConnectionModel.AzureStorage.AccountSharedKey, this.ConnectionModel.AzureStorage.UseSSL,
                this.ConnectionModel.AzureStorage.UseDevelopmentStorage)))
            {
                Kernel.UIService.ShowMessage(MsgResources.ConnectionSuccessful);
            }
            else
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ConnectionFailed);
            }
        }
        #endregion
    }
}
