/*
 * Runs the S3 login step with a password view controller loaded from the S3LoginView nib. Its
 * email and password are exposed to bindings under key-value coding names. AwakeFromNib sets the
 * header's localized title and image, shows the preset email, and recolors the login image with a
 * fixed blue by tinting a copy of it.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using AppKit;
    using Client;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Foundation;
    using CoreGraphics;


    [Register("S3LoginViewController")]
    public class S3LoginViewController : BasePasswordViewController
    {

        #region Private Properties

        private string _email;
        private string _password;

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public S3LoginViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public S3LoginViewController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public S3LoginViewController()
            : base("S3LoginView")
        {
        }

        //strongly typed view accessor
        public new S3LoginView View
        {
            get
            {
                return (S3LoginView)base.View;
            }
        }

		#endregion

        [Export("email")]
        public string Email { get => _email; set => _email = value; }

        [Export("password")]
        public string Password { get => _password; set => _password = value; }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private NSImageView imgLogin { get; set; }

        [Outlet]
        private NSTextField txtEmail { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.headerView.Title = UIResources.FrmS3Login_WizardTitle;
            this.headerView.Image = ImageResources.RibbonS3Large;

            // An unset Email shows as an empty field instead of null. The field is filled once
            // here, so this line does not pass on later Email changes.
            this.txtEmail.StringValue = Email ?? string.Empty;

            this.imgLogin.Image = TintImageWithColor(this.imgLogin.Image, NSColor.FromRgb(45,109,181));
        }

        /// <summary>
        /// Returns a recolored copy and leaves the input untouched. Filling the image rectangle
        /// with SourceIn compositing keeps the tint only where the copy already has pixels, so the
        /// shape stays and takes the tint's color. Template is cleared so AppKit does not recolor
        /// the result again. A null image throws on Copy.
        /// </summary>
        public NSImage TintImageWithColor(NSImage image, NSColor tint)
        {
            NSImage tinted = image.Copy() as NSImage;
            CGRect imageBounds = new CGRect(0, 0, (nfloat) image.Size.Width, (nfloat) image.Size.Height);
            tinted.LockFocus();
            tint.Set();
            NSGraphics.RectFill(imageBounds, NSCompositingOperation.SourceIn);
            tinted.UnlockFocus();
            tinted.Template = false;
            return tinted;
        }

		/// <summary>
		/// Disposes the three outlets and nulls them, skipping any that are already null.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
            if (this.headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }

            if (this.imgLogin != null)
            {
                this.imgLogin.Dispose();
                this.imgLogin = null;
            }

            if (this.txtEmail != null)
            {
                this.txtEmail.Dispose();
                this.txtEmail = null;
            }
		}

    }
}
