/*
 * Drives an S3 login page built from a nib with a header, a logo image and an email field. On
 * waking it fills the header, copies the Email value into the field and recolors the logo with a
 * fixed blue tint. Email and Password are exported so their keys can be reached through key-value
 * coding.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using AppKit;
using Foundation;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("S3LoginViewController")]
	public class S3LoginViewController : BasePasswordViewController
    {
        public S3LoginViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public S3LoginViewController(NSCoder coder) : base(coder)
        {
        }

        public S3LoginViewController() : base("S3LoginViewController")
        {
        }

        [Outlet]
        Client.HeaderView headerView { get; set; }

        [Outlet]
        NSImageView imgLogin { get; set; }

        [Outlet]
        NSTextField txtEmail { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (imgLogin != null)
            {
                imgLogin.Dispose();
                imgLogin = null;
            }

            if (txtEmail != null)
            {
                txtEmail.Dispose();
                txtEmail = null;
            }
        }

        [Export("email")]
        public string Email { get; set; }

        [Export("password")]
        public string Password { get; set; }

        public new S3LoginView View
        {
            get
            {
                return (S3LoginView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmS3Login_WizardTitle;
            headerView.Image = ImageResources.RibbonS3Large;
            

            // The field gets Email only once, at nib load, so Email must be set before the view
            // loads for it to show.
            txtEmail.StringValue = Email;

            // Replaces the nib's logo with a flat-colored copy; the RGB components here are in the
            // 0–255 range.
            imgLogin.Image = TintImageWithColor(imgLogin.Image, NSColor.FromRgb(45,109,181));

        }

        /// <summary>
        /// Paints the tint with SourceIn compositing, so color lands only where the image already
        /// has pixels and its transparency is kept. An opaque 16×16 icon comes out as a solid
        /// tinted 16×16 shape.
        /// </summary>
        public NSImage TintImageWithColor(NSImage image, NSColor tint)
        {
            // Works on a copy so the caller's image is left unchanged; a null image throws here.
            NSImage img = (image.Copy() as NSImage);
            var imgRect = new CGRect(0, 0, image.Size.Width, image.Size.Height);
            img.LockFocus();
            tint.Set();
            NSGraphics.RectFill(imgRect, NSCompositingOperation.SourceIn);
            img.UnlockFocus();
            // Clearing Template stops AppKit from recoloring the result as a template image.
            img.Template = false;
            return img;
        }
    }
}
