/*
 * Provides the macOS settings editor for smart folders, and the attribute ties it to the
 * smart-folder type descriptor. On nib load, it adds an action-bar button that opens a keyword
 * sheet seeded with the folder's current search tags. When the sheet returns OK, the tags are
 * rebuilt from the selected keywords as a semicolon-terminated list that replaces the previous
 * value.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Controls;
using Core.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The view is only a typed shell whose constructors support creation from a native handle or
    /// from a nib.
    /// </summary>
    [Register("SmartFolderSettingsView")]
    public class SmartFolderSettingsView : BaseView
    {
        public SmartFolderSettingsView(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SmartFolderSettingsView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("SmartFolderSettingsViewController")]
    [EditorForTypeDescriptor(typeof(SmartFolderConnectionTypeDescriptor))]
    public class SmartFolderSettingsViewController : BaseSettingsViewController
    {
        [Outlet]
        ActionBar abActionBar { get; set; }

        public SmartFolderSettingsViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SmartFolderSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public SmartFolderSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "SmartFolderSettingsViewController", NSBundle.MainBundle)
        {

        }

        /// <summary>
        /// Typed access to the root view, which throws if the nib's view is of another class.
        /// </summary>
        public SmartFolderSettingsView View => (SmartFolderSettingsView)base.View;
		
        public void AddTag(object sender, EventArgs args)
        {
            // The current tag string is passed to the sheet, so it can start from the folder's
            // existing tags.
            var wnd = new AddKeywordViewController(ConnectionModel.SmartFolder.TagsToSearch, false);
            // Only OK changes the tags, so any other result leaves them as they were.
            if (DialogHelper.RunSheetForController(wnd) == DialogResult.OK)
            {
                // Cleared first, so the selection replaces the old list instead of adding to it.
                ConnectionModel.SmartFolder.TagsToSearch = String.Empty;

                wnd.Keywords.Where(x => x.Selected).ToList().ForEach(delegate (AddKeywordViewController.Keyword k)
				{
					// Each selected keyword is appended with a trailing ";". Selecting "web" and
					// "prod" stores "web;prod;", and the last separator stays in the stored value.
					ConnectionModel.SmartFolder.TagsToSearch += k.Text + ";";
				});
                var result = ConnectionModel.SmartFolder.TagsToSearch.TrimEnd();
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The button's handler forwards to AddTag, and the button uses the system action
            // template image and the edit-tags wizard title resource.
            var btnAdd = abActionBar.AddActionButton((sender, e) => AddTag(sender, e), NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.FrmEditTags_WizardTitle);
        }

        /// <summary>
        /// Disposes the action bar outlet and clears it, so a repeated call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (abActionBar != null)
            {
                abActionBar.Dispose();
                abActionBar = null;
            }
        }

    }
}
