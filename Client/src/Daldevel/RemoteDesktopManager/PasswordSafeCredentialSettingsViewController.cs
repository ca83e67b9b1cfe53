/*
 * Edits a credential entry whose values come from a Password Safe database, working on
 * ConnectionModel.Credentials. The database browse button opens a file panel filtered to "pswx"
 * and starts from the current path. OnPasswordSafeFileOpened stores the first chosen file. Once
 * that path names an existing file, the group browse button runs an entry picker sheet on it and
 * copies the chosen entry's UUID, group and title back. The view class only forwards its
 * constructors.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Client;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Properties;
using System.IO;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PasswordSafeCredentialSettingsView")]
    public class PasswordSafeCredentialSettingsView : BaseView
    {
        public PasswordSafeCredentialSettingsView(IntPtr handle) : base(handle)
        {
        }
        [Export("initWithCoder:")]
        public PasswordSafeCredentialSettingsView(NSCoder coder) : base(coder)
        {
        }
    }

    /// <summary>
    /// EditorForTypeDescriptor links this controller to
    /// PasswordSafeCredentialResolverConnectionTypeDescriptor.
    /// </summary>
    [Register("PasswordSafeCredentialSettingsViewController")]
    [EditorForTypeDescriptor(typeof(PasswordSafeCredentialResolverConnectionTypeDescriptor))]
    public class PasswordSafeCredentialSettingsViewController : BaseSettingsViewController
    {
        public PasswordSafeCredentialSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PasswordSafeCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public PasswordSafeCredentialSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, Constants.PasswordSafeCredentialSettingsViewController, NSBundle.MainBundle)
        {
        }

        public PasswordSafeCredentialSettingsView View
        {
            get { return (PasswordSafeCredentialSettingsView)base.View; }
        }

        [Action("butBrowseDatabaseClick:")]
        void ButBrowseDatabaseClick(NSObject sender)
        {
            // The current database path is passed as the panel's starting value. The chosen files
            // are delivered to OnPasswordSafeFileOpened.
            DialogHelper.ShowOpenPanel(new[] { "pswx" }, false, false, false, true, this.ConnectionModel.Credentials.PasswordSafeDatabase, this.OnPasswordSafeFileOpened, false, true);
        }

        [Action("butBrowseGroupClick:")]
        void ButBrowseGroupClick(NSObject sender)
        {
            // When the path is empty or the file does not exist, the button does nothing and shows
            // no message.
            if (File.Exists(this.ConnectionModel.Credentials.PasswordSafeDatabase))
            {
                SelectPasswordSafeEntryViewController controller = new SelectPasswordSafeEntryViewController(this.ConnectionModel.Credentials.PasswordSafeDatabase);
                if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
                {
                    // The chained assignment stores the UUID on the credentials and keeps it in a
                    // local. Both lookups then resolve group and title through the picker's own
                    // reader for that UUID.
                    string uuid = this.ConnectionModel.Credentials.PasswordSafeUuid = controller.PasswordSafeUuid;
                    this.ConnectionModel.Credentials.PasswordSafeGroup = controller.PasswordSafeReader.GetGroup(uuid);
                    this.ConnectionModel.Credentials.PasswordSafeTitle = controller.PasswordSafeReader.GetTitle(uuid);
                }
            }
        }

        [Action("butHelpClick:")]
        void ButHelpClick (NSObject sender)
        {
            Kernel.TrackingService.OpenUrl(TrackingConstants.KnowledgeBaseUrl.SetupCredentialHelperPasswordSafe);
        }

        void ReleaseDesignerOutlets()
        {
        }

        /// <summary>
        /// Only the first file is used. An empty array leaves the previous path unchanged.
        /// </summary>
        void OnPasswordSafeFileOpened(string[] files)
        {
            if(files.Any())
            {
                this.ConnectionModel.Credentials.PasswordSafeDatabase = files[0];
            }
        }
    }
}
