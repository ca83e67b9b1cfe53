using System;
using System.Diagnostics.CodeAnalysis;
using AppKit;
using Foundation;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ComputerGroupSettingsView")]
    public partial class ComputerGroupSettingsView : Client.BaseView
    {
		public ComputerGroupSettingsView (IntPtr handle) : base (handle)
		{
		}

	    [Export("initWithCoder:")]
	    public ComputerGroupSettingsView(NSCoder coder) : base(coder)
	    {
	    }

        void ReleaseDesignerOutlets()
        {
        }
    }

    public partial class ComputerGroupSettingsViewController
    {
        [Outlet]
        PasswordQualityView pqvPasswordQuality { get; set; }
        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (this.pqvPasswordQuality != null)
            {
                this.pqvPasswordQuality.Dispose();
                this.pqvPasswordQuality = null;
            }
            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }
        }
    }
}
