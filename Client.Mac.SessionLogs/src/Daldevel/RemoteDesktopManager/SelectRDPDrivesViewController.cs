/*
 * Runs a dialog for building a list of folder paths for RDP drive redirection. The caller sets
 * Folders before showing the dialog and reads it back afterwards. The add-folder button opens a
 * directory-only open panel as a sheet on this view's window, and each path the user chooses is
 * added to the acFolders array controller as an NSString.
 */
using System;

using CoreGraphics;
using Foundation;
using AppKit;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

using Daldevel.RemoteDesktopManager.Business;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectRDPDrivesViewController")]
    public class SelectRDPDrivesViewController : BaseViewController
    {
        #region Members

        /// <summary>
        /// Backing field for the exported "folders" key; assign it through Folders so that KVO
        /// observers are notified.
        /// </summary>
        private NSMutableArray mutFolders;

        #endregion

        #region Outlets

        [Outlet]
        private NSArrayController acFolders { get; set; }

        [Outlet]
        private HeaderView hvSelectDrives { get; set; }

        #endregion

        #region Constructors

        public SelectRDPDrivesViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectRDPDrivesViewController(NSCoder coder) : base(coder) { }

        public SelectRDPDrivesViewController() : base("SelectRDPDrivesViewController", NSBundle.MainBundle) { }

        #endregion

        #region Properties

        /// <summary>
        /// The Export name "folders" is the key used by WillChangeValue and DidChangeValue in the
        /// setter, so the two strings must stay identical.
        /// </summary>
        [Export("folders")]
        public NSMutableArray Folders
        {
            get { return mutFolders; }
            set
            {
                WillChangeValue("folders");
                mutFolders = value;
                DidChangeValue("folders");
            }
        }

        #endregion

        #region Shortcut properties

        public new SelectRDPDrivesView View
		{
			get
			{
				return (SelectRDPDrivesView)base.View;
			}
		}

		#endregion

		#region Overrides



		public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvSelectDrives.Image = ImageResources.RibbonRDPLarge;
            hvSelectDrives.Title = UIResources.FrmSelectRDPDrives_WizardTitle;


        }

		#endregion

		#region Events

		[Action("butAddFolderClick:")]
		private void butAddFolderClick(NSObject sender)
        {
            // The variable is typed as NSSavePanel but holds an NSOpenPanel that allows only
            // directories to be chosen.
            NSSavePanel openPanel = new NSOpenPanel()
            {
                CanChooseFiles = false,
                CanChooseDirectories = true  
            };
            // Keeps the panel object alive after it closes, so the completion handler can still
            // read openPanel.Url.
            openPanel.ReleasedWhenClosed = false;
            
            openPanel.BeginSheet(this.View.Window, (result) =>
            {
                // Compares the integer values of the sheet result and NSPanelButtonType.Ok; any
                // other result, such as cancel, adds nothing.
                if ((int)result== (int)NSPanelButtonType.Ok)
                {
                    // Adds the chosen directory's file-system path as an NSString to the array
                    // controller.
                    acFolders.AddObject(openPanel.Url.Path.ToNSString());
                }
            });

        } 
		#endregion

        #region Designer

        private void ReleaseDesignerOutlets()
        {
            if (acFolders != null)
            {
                acFolders.Dispose();
                acFolders = null;
            }

            if (hvSelectDrives != null)
            {
                hvSelectDrives.Dispose();
                hvSelectDrives = null;
            }
        }

        #endregion
	}
}
