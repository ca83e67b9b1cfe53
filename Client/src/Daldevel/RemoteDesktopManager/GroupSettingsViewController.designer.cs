using System;
using System.Diagnostics.CodeAnalysis;
using AppKit;
using Foundation;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("GroupSettingsView")]
    public partial class GroupSettingsView : Client.BaseView
    {
		public GroupSettingsView (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public GroupSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    public partial class GroupSettingsViewController
    {
        [Outlet]
        Client.Controls.PasswordQualityView pqvPasswordQuality { get; set; }
        [Outlet]
        Client.Controls.RDMPasswordView pvPassword { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }
            if (this.pqvPasswordQuality != null)
            {
                this.pqvPasswordQuality.Dispose();
                this.pqvPasswordQuality = null;
            }
        }
    }
}
