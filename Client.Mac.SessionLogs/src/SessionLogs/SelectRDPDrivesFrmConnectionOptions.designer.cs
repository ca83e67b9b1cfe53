using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using System.IO;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;

namespace SessionLogs
{
    [Register("SelectRDPDrivesView")]
    public sealed class RdpDrivesView : SettingsViewBase
    {
        public RdpDrivesView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RdpDrivesView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("SelectRDPDrivesViewController")]
    public sealed class RdpDrivesViewController : DialogBase
    {
        private NSArrayController _acFolders;
        private RibbonHeaderView _hvSelectDrives;
        private NSMutableArray _folders;

        public RdpDrivesViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RdpDrivesViewController(NSCoder coder) : base(coder)
        {
        }

        public RdpDrivesViewController() : base("SelectRDPDrivesViewController", NSBundle.MainBundle)
        {
        }

        [Outlet("acFolders")]
        private NSArrayController acFolders
        {
            get { return this._acFolders; }
            set { this._acFolders = value; }
        }

        [Outlet("hvSelectDrives")]
        private RibbonHeaderView hvSelectDrives
        {
            get { return this._hvSelectDrives; }
            set { this._hvSelectDrives = value; }
        }

        [Action("butAddFolderClick:")]
        private void AddBrowseClick(NSObject sender)
        {
            var openPanel = new NSOpenPanel
            {
                CanChooseFiles = false,
                CanChooseDirectories = true,
                ReleasedWhenClosed = true
            };

            openPanel.BeginSheet(TypedView.Window, result =>
            {
                if (result == 1)
                {
                    acFolders.AddObject((NSString)openPanel.Url.Path);
                }
            });
        }

        private void ReleaseDesignerOutlets()
        {
            if (this.acFolders != null)
            {
                this.acFolders.Dispose();
                this.acFolders = null;
            }
            if (this.hvSelectDrives != null)
            {
                this.hvSelectDrives.Dispose();
                this.hvSelectDrives = null;
            }
        }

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

        public RdpDrivesView TypedView
        {
            get
            {
                return (RdpDrivesView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvSelectDrives.Image = ImageProvider.ResolveSection(ColorDepth.RibbonRDPLarge);
            hvSelectDrives.Message = LocalizedStrings2.FrmSelectRDPDrives_WizardTitle;
        }
    }
}
