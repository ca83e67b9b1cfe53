using System;
using System.Diagnostics.CodeAnalysis;
using AppKit;
using Foundation;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business;


namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionSessionToolView")]
    public partial class ConnectionSessionToolView : BaseView
    {
		public ConnectionSessionToolView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
	    public ConnectionSessionToolView(NSCoder coder) : base(coder)
	    {
	    }

        void ReleaseDesignerOutlets()
        {
        }
    }

    public partial class ConnectionSessionToolViewController
    {
        [Outlet]
        RDMImagePicker ipImage { get; set; }

        [Outlet]
        NSTextField txtName { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (this.ipImage != null)
            {
                this.ipImage.Dispose();
                this.ipImage = null;
            }
            if (this.txtName != null)
            {
                this.txtName.Dispose();
                this.txtName = null;
            }
        }
    }
}
