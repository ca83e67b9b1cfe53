/*
 * Builds the RDP file tab: a file-name field and a folder button in one row, and a password view
 * below, all bound by key path to the connection model. The button's Activated event is subscribed
 * in LoadView and unsubscribed in Release. Browsing opens a panel filtered to RDP files and stores
 * the first chosen path in the model's RDPFileName.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class RemoteDesktopConnectionFilenameTabViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Assigned only in LoadView; Release relies on it to detach the browse handler.
        /// </summary>
        private UIButtonCell fileNameButton;

        public RemoteDesktopConnectionFilenameTabViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        public RemoteDesktopConnectionFilenameTabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes an empty nib name and the main bundle to the base.
        /// </summary>
        public RemoteDesktopConnectionFilenameTabViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor, string.Empty, NSBundle.MainBundle)
        {
        }

        public override void LoadView()
        {
            base.LoadView();

            UIGrid.UIGrid grid = new UIGrid.UIGrid(this.Class.Name);

            UIBox box1 = grid.CreateBox(UIResources.gbRemoteDesktopFile);

            UITextFieldCell filenameCell = new UITextFieldCell() { RightPadding = 1 };
            // Continuous updates write each keystroke into the model's RDP file name.
            filenameCell.NativeTextField.Bind("value", this, "self.connectionModel.rDPFileName", new NSDictionary(NSBindingOption.ContinuouslyUpdatesValue, NSObject.FromObject(true)));
            this.fileNameButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), true);
            // Paired with the unsubscription in Release, so the handler does not outlive the
            // controller.
            this.fileNameButton.Activated += this.BrowseFiles;

            box1.CreateStandardRow(new UILabelCell(UIResources.lblFileNameRDP, 180, true), filenameCell , fileNameButton);

            UIPasswordViewCell passwordCell = new UIPasswordViewCell(Engine, 320);
            passwordCell.NativePasswordView.ShowOptionButton = true;
            passwordCell.NativePasswordView.ShowToggleButton = true;
            passwordCell.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.RDPConnection.password", new NSDictionary(NSBindingOption.ContinuouslyUpdatesValue, NSObject.FromObject(true)));
            // Binds the password view's security setting to the connection model's security key.
            passwordCell.NativePasswordView.Bind("security", this, "self.connectionModel.security", null);
            box1.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 180, true), passwordCell);

            grid.EmbedUnder(View, null, null);
        }

        public override bool Release()
        {
            // The handler is detached only once base release succeeds; when base returns false it
            // stays attached.
            if (!base.Release())
            {
                return false;
            }
            this.fileNameButton.Activated -= this.BrowseFiles;
            return true;
        }

        private void BrowseFiles(object sender, System.EventArgs e)
        {
            Kernel.UIService.ShowOpenPanel(FilterConsts.RDP_FILTER, false, fileNames =>
            {
                // A cancelled panel or an empty selection leaves the stored file name unchanged.
                if (ArrayUtils.IsNullOrEmpty(fileNames))
                {
                    return;
                }
                // Only the first selected path is used.
                this.ConnectionModel.RDPFileName = fileNames[0];
            }, false, true);
        }
    }
}
