/*
 * Shows a message dialog with a large image, a message and details, all exposed as KVO properties.
 * The full constructor fills them, and AwakeFromNib hides the host's Cancel button so only OK
 * remains.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using AppKit;
    using Client;
    using Client.Scaffolds;
    using Foundation;

    [Register("PasswordComplexityValidationView")]
    public class PasswordComplexityValidationView : BaseView
    {
        public PasswordComplexityValidationView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PasswordComplexityValidationView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("PasswordComplexityValidationViewController")]
    public class PasswordComplexityValidationViewController : BaseViewController
    {
	    #region Private Properties

	    // { KVO will require this setter and getter }

	    private string? detailsValue;

	    // { KVO will require this setter and getter }

	    private NSImage? largeImageValue;

	    // { KVO will require this setter and getter }

	    private string? messageValue;

	    private HeaderView? headerViewValue;

	    #endregion

	    #region KVO Properties

	    /// <summary>
	    /// The getter uses the null-forgiving operator, so it returns null until a value is set
	    /// despite the non-nullable type; the same holds for LargeImage and Message.
	    /// </summary>
	    [Export("details")]
	    public string Details
	    {
		    get => this.detailsValue!;
		    set
		    {
			    WillChangeValue("details");
			    this.detailsValue = value;
			    DidChangeValue("details");
		    }
	    }

	    [Export("largeImage")]
	    public new NSImage LargeImage
	    {
		    get => this.largeImageValue!;
		    set
		    {
			    WillChangeValue("largeImage");
			    this.largeImageValue = value;
			    DidChangeValue("largeImage");
		    }
	    }

	    [Export("message")]
	    public string Message
	    {
		    get => this.messageValue!;
		    set
		    {
			    WillChangeValue("message");
			    this.messageValue = value;
			    DidChangeValue("message");
		    }
	    }

	    #endregion

	    #region Constructors

	    public PasswordComplexityValidationViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public PasswordComplexityValidationViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Leaves Details, LargeImage and Message unset, so their getters return null until they
        /// are assigned.
        /// </summary>
        public PasswordComplexityValidationViewController() : base("PasswordComplexityValidationViewController",
								NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// A null image falls back to the application's large image. All three values go through
        /// the KVO setters, which raise change notifications.
        /// </summary>
        public PasswordComplexityValidationViewController(NSImage? largeImage, string message, string details) :
	        base("PasswordComplexityValidationViewController", NSBundle.MainBundle)
        {
	        this.LargeImage = largeImage ?? Managers.ImageResources.ApplicationLarge!;
			this.Message = message;
            this.Details = details;
		}

		#endregion

		public new PasswordComplexityValidationView View => (PasswordComplexityValidationView)base.View;

		[Outlet]
		private HeaderView? headerView
		{
			get => this.headerViewValue;
			set => this.headerViewValue = value;
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The null check lets the view load without a dialog host; when hosted, only the OK
			// button stays visible.
			if (this.DialogHost != null)
			{
				this.DialogHost.CancelButton.Hidden = true;
			}
		}

		/// <summary>
		/// Disposes the header outlet and clears it.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.headerView != null)
			{
				this.headerView.Dispose();
				this.headerView = null;
			}
		}
	}
}
