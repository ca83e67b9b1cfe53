/*
 * Lets the user build up a list of folders for drive redirection, with each folder chosen from a
 * directory-only open panel shown as a sheet. The Folders property raises change notifications for
 * the "folders" key around every replacement of the array. A chosen path is added through the
 * acFolders array controller outlet. AwakeFromNib sets the header image and title once the nib's
 * outlets are connected.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using System.IO;

namespace Daldevel.RemoteDesktopManager
{       
    [Register("SelectRDPDrivesViewController")]
    public class SelectRDPDrivesViewController : BaseViewController
    {
        public SelectRDPDrivesViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectRDPDrivesViewController(NSCoder coder) : base(coder)
        {
        }

        #region Properties

        [Export("folders")]
        public NSMutableArray Folders
        {
            get
            {
                return this._folders;
            }
            set
            {
                this.WillChangeValue("folders");
                this._folders = value;
                this.DidChangeValue("folders");
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the loaded view is not a SelectRDPDrivesView.
        /// </summary>
        public new SelectRDPDrivesView View => (SelectRDPDrivesView)base.View;
        private NSArrayController _acFolders;
        private HeaderView _hvSelectDrives;
        private NSMutableArray _folders;
        #endregion

        /// <summary>
        /// The view is loaded from the nib named "SelectRDPDrivesView" in the main bundle.
        /// </summary>
        public SelectRDPDrivesViewController() : base("SelectRDPDrivesView", NSBundle.MainBundle)
        {
        }

        #region Outlets

        [Outlet]
        private NSArrayController acFolders
        {
            get { return _acFolders; }
            set { _acFolders = value; }
        }

        [Outlet]
        private HeaderView hvSelectDrives
        {
            get { return this._hvSelectDrives; }
            set { this._hvSelectDrives = value; }
        }

        #endregion

        #region Action

        [Action("butAddFolderClick:")]
        private void butAddFolderClick (NSObject sender)
        {

            var openPanel = new NSOpenPanel();
            openPanel.CanChooseFiles = false;
            openPanel.CanChooseDirectories = true;
            // Keeping the panel from being released on close lets the completion handler still
            // read openPanel.Url.
            openPanel.ReleasedWhenClosed = false;

            openPanel.BeginSheet(this.View.Window, o =>
            {
                // A result of 1 is NSModalResponseOK. Cancelling gives another value, and nothing
                // is added. Paths are not checked for duplicates, so picking the same folder twice
                // adds two entries.
                if (o == 1)
                {
                    this.acFolders.AddObject((openPanel.Url.Path).ToNSString());
                }
            });
        }
        #endregion


        public override void AwakeFromNib()
        {
            // The header is configured after the base call, when the nib outlets are expected to
            // be connected.
            base.AwakeFromNib();

            this.hvSelectDrives.Image = ImageResources.RibbonRDPLarge;
            this.hvSelectDrives.Title = UIResources.FrmSelectRDPDrives_WizardTitle;
        }
        private void ReleaseDesignerOutlets ()
        {
            if (this.acFolders != null) {
                this.acFolders.Dispose ();
                this.acFolders = null;
            }

            if (this.hvSelectDrives != null) {
                this.hvSelectDrives.Dispose ();
                this.hvSelectDrives = null;
            }
        }

    }
}
