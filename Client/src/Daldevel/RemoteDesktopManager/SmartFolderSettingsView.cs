/*
 * Provides the settings editor for smart folders, registered for
 * SmartFolderConnectionTypeDescriptor and loaded from the "SmartFolderSettingsView" nib. After the
 * nib loads, an action button wired to AddTag is added to the outlet action bar. Clicking it opens
 * a keyword sheet seeded with the folder's current TagsToSearch. When the sheet returns OK,
 * TagsToSearch is rebuilt from the selected keywords only.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SmartFolderSettingsView")]
    public class SmartFolderSettingsView : BaseView
    {
        public SmartFolderSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SmartFolderSettingsView(NSCoder coder) : base(coder)
        {
        }
    }

    [EditorForTypeDescriptorAttribute(typeof (SmartFolderConnectionTypeDescriptor))]
    [Register("SmartFolderSettingsViewController")]
    public class SmartFolderSettingsViewController : BaseSettingsViewController
    {
        public SmartFolderSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SmartFolderSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public SmartFolderSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor,
            "SmartFolderSettingsView", NSBundle.MainBundle)
        {
        }

        public new SmartFolderSettingsView View => (SmartFolderSettingsView)base.View;

        [Outlet]
        private ActionBar abActionBar { get; set; }

        public void AddTag(object sender, EventArgs args)
        {
            var viewController = new AddKeywordViewController(ConnectionModel.SmartFolder.TagsToSearch, false);

            var result = DialogHelper.RunSheetForController(viewController);
            // Any result other than OK leaves TagsToSearch untouched.
            if (result == DialogResult.OK)
            {
                // Reset first, so the loop rebuilds the list instead of appending to the old text.
                // Each selected keyword is appended with a trailing comma; for example, selecting
                // "web" and "db" gives "web,db,".
                ConnectionModel.SmartFolder.TagsToSearch = String.Empty;
                viewController.Keywords.Where(keyword => keyword.Selected).ToList()
                    .ForEach(keyword => {
                        ConnectionModel.SmartFolder.TagsToSearch = ConnectionModel.SmartFolder.TagsToSearch +
                                          keyword.Text + ",";
                    });
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Registers AddTag as the click handler, using the system action template image and
            // the tag wizard title text.
            abActionBar.AddActionButton(AddTag, NSImage.ImageNamed(NSImageName.ActionTemplate),UIResources.FrmEditTags_WizardTitle);
        }

        /// <summary>
        /// Disposes the action bar and clears the outlet; the null check makes a repeat call do
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (abActionBar != null)
            {
                abActionBar.Dispose();
                abActionBar = null;
            }
        }
    }
}
