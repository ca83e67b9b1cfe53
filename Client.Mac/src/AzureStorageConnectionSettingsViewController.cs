/*
 * Edits the settings of the Azure storage explorer add-on for one connection. The configuration
 * model is built lazily from the add-on's XML properties and is shared by the password binding,
 * the browse action and the connection test. Clicking OK serializes it back into those properties.
 * Browse writes the chosen folder into both the model and the path field. Test Connection builds
 * account details from the model's current values and reports the outcome in a message box.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The attribute ties this controller to the add-on type as its editor, and the registered name
    /// lets nib files refer to the class.
    /// </summary>
    [EditorForAddOn(typeof(AzureStorageExplorerAddOn))]
    [Register("AzureStorageConnectionSettingsViewController")]
    public class AzureStorageConnectionSettingsViewController : BaseSettingsViewController
    {
        public AzureStorageConnectionSettingsViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public AzureStorageConnectionSettingsViewController(NSCoder coder) : base(coder)
        {

        }

        public AzureStorageConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "AzureStorageConnectionSettingsViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// The cast assumes the loaded view is the matching registered view class.
        /// </summary>
        public new AzureStorageConnectionSettingsView View => (AzureStorageConnectionSettingsView)base.View;

        private AzureStorageExplorerConfigurationModel _configurationModel;

        [Export("configurationModel")]
        public AzureStorageExplorerConfigurationModel ConfigurationModel
        {
            get
            {
                // The model is built on first read and then cached, so every later binding and
                // action sees the same instance; that first read depends on ConnectionModel
                // already being set.
                if (_configurationModel == null)
                {
                    _configurationModel = new AzureStorageExplorerConfigurationModel(new AzureStorageExplorerConfiguration());

                    // A null or empty properties string keeps the default configuration; otherwise
                    // the default is discarded and replaced by one parsed from the stored XML.
                    if (!String.IsNullOrEmpty(ConnectionModel.Connection.AddOn.Properties))
                    {
                        _configurationModel = new AzureStorageExplorerConfigurationModel(AzureStorageExplorerConfiguration.FromXml(ConnectionModel.Connection.AddOn.Properties));
                    }
                }

                return _configurationModel;
            }
        }

        [Outlet]
        private RDMPasswordView pvKey { get; set; }

        [Outlet]
        private NSTextField txtLocalPath { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvKey.ShowToggleButton = true;
            pvKey.ShowOptionButton = false;
            // Reading ConfigurationModel here triggers its lazy creation, and the binding then
            // keeps the text field and the model's shared key in sync in both directions.
            pvKey.TextField.Bind("value", ConfigurationModel, "AccountSharedKey",  ObjectHelper.NSDictionaryEmpty);
        }

        public override bool OnBeforeOKClick()
        {
            // The XML is written before the base handler runs, and the base result is returned
            // unchanged, so the properties are updated even when the base handler returns false.
            ConnectionModel.Connection.AddOn.Properties = ConfigurationModel.ToXml();
            return base.OnBeforeOKClick();
        }

        [Action("butBrowse_Click:")]
        private void OnBrowseMenuClick(NSObject sender)
        {
            // Only the first selected path is used; the panel starts from the documents folder.
            DialogHelper.ShowOpenDirectoryPanel(false, false, path =>
            {
                ConfigurationModel.LocalPath = path[0];
                // The path field is set by hand next to the model update.
                txtLocalPath.StringValue = path[0];
            }, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), false);    
        }

        [Action("butTestConnection_Click:")]
        private void OnTestConnectionClick(NSObject sender)
        {
            // The account is built from the live model, so the test uses unsaved edits without
            // changing the stored properties.
            var account = new AzureStorageManager.AccountInfo(
                ConfigurationModel.AccountName,
                ConfigurationModel.AccountSharedKey,
                ConfigurationModel.UseSSL,
                ConfigurationModel.UseDevelopmentStorage);

            if (AzureStorageManager.TestConnection(account))
            {
                MessageBox.Show(MsgResources.ConnectionSuccessful);
            }
            else
            {
                var result = MessageBox.Show(MsgResources.ConnectionFailed, null, null);
            }
        }
    }
}
