/*
 * Controller that shows one NSImage in a view loaded from the ViewImageViewController nib. The
 * image constructor stores the image before the nib loads, so AwakeFromNib can size the content to
 * it.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using System;

namespace Daldevel.RemoteDesktopManager {
	[Register("ViewImageViewController")]
	public partial class ViewImageViewController : Client.BaseViewController  {
		public ViewImageViewController(IntPtr handle)
			: base(handle) {
		}

		[Export("initWithCoder:")]
		public ViewImageViewController(NSCoder coder)
			: base(coder) {
		}

		public ViewImageViewController(NSImage image)
			: base("ViewImageViewController", NSBundle.MainBundle) {
			this.image = image;
		}

		public new ViewImageView View { get { return (ViewImageView)base.View; } }

		NSImage _image;
		[Export("image")]
		NSImage image {
			get { return _image;  }
			// Will and did change notifications let key-value observers of the image key see each
			// new value.
			set { WillChangeValue("image");
				  _image = value;
				  DidChangeValue("image"); }
		}
        
        public override void AwakeFromNib() {
            base.AwakeFromNib();

            // Controllers made from a handle or coder carry no image here, so the preferred size
            // is left unchanged.
            if (image != null) {
                this.PreferredContentSize = image.Size;
            }

            if (DialogHost != null) {
                this.DialogHost.CancelButton.Hidden = true;
            }
        }
	}
}
