/*
 * Controller for a share-properties dialog that exposes share name, folder path, description and
 * two limit settings as key-value-observable properties. AwakeFromNib sets the header image and
 * title, then, when a dialog host exists, binds its OK button's enabled state to the share name
 * and folder path. OnBeforeOKClick repeats the same two checks when OK is pressed, warning and
 * cancelling if either value is missing.
 */
using System;
using AppKit;
using Client;
using Client.Classes;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Kernel = Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SharePropertiesViewController")]
	public class SharePropertiesViewController : BaseViewController
	{
		string folderPath;

		string shareDescription;

		string shareName;

		bool maximumAllowed = true;

		int maximumUserAllowed = 20;

		public SharePropertiesViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SharePropertiesViewController (NSCoder coder) : base (coder)
		{
		}

		public SharePropertiesViewController () : base ("NIB_NAME", NSBundle.MainBundle)
		{
		}

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		/// <summary>
		/// Disposing and then nulling the header outlet makes a second call a no-op.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}
		}

        [Export("folderPath")]
		public string FolderPath
		{
			get { return this.folderPath; }
			// The WillChangeValue/DidChangeValue pair around the write notifies observers, so the
			// OK-button bindings re-evaluate when this value changes; the same pattern repeats for
			// each property below.
			private set
			{
				this.WillChangeValue("folderPath");
				this.folderPath = value;
				this.DidChangeValue("folderPath");
			}
		}

        [Export("maximumAllowed")]
        public bool MaximumAllowed
        {
            get { return this.maximumAllowed; }
            private set
            {
                this.WillChangeValue("maximumAllowed");
                this.maximumAllowed = value;
                this.DidChangeValue("maximumAllowed");
            }
        }

        [Export("maximumUserAllowed")]
        public int MaximumUserAllowed
        {
            get { return this.maximumUserAllowed; }
            private set
            {
                this.WillChangeValue("maximumUserAllowed");
                this.maximumUserAllowed = value;
                this.DidChangeValue("maximumUserAllowed");
            }
        }

        [Export("shareDescription")]
        public string ShareDescription
        {
            get { return this.shareDescription; }
            private set
            {
                this.WillChangeValue("shareDescription");
                this.shareDescription = value;
                this.DidChangeValue("shareDescription");
            }
        }

        [Export("shareName")]
        public string ShareName
        {
            get { return this.shareName; }
            private set
            {
                this.WillChangeValue("shareName");
                this.shareName = value;
                this.DidChangeValue("shareName");
            }
        }
        
        public SharePropertiesView View
		{
			// The explicit cast throws InvalidCastException if the loaded view is not a
			// SharePropertiesView.
			get { return (SharePropertiesView)base.View; }
		}

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeaderView.Image = Managers.ImageResources.RibbonRemoteShareLarge;
            this.hvHeaderView.Title = UIResources.FrmShareProperties_WizardTitle;

            // Without a dialog host no bindings are made, leaving OnBeforeOKClick as the only
            // check on the two required values.
            if (this.DialogHost != null)
            {
                var transformer = new IsNotNullNorEmptyTransformer();

                // AppKit combines enabled and enabled2 with a logical AND, so OK is enabled only
                // when both the shareName and folderPath values pass the shared transformer.
                this.DialogHost.OKButton.Bind("enabled", this, "shareName", NSDictionary.FromObjectAndKey(transformer, AppkitConstants.NSValueTransformerBindingOption));
                this.DialogHost.OKButton.Bind("enabled2", this, "folderPath", NSDictionary.FromObjectAndKey(transformer, AppkitConstants.NSValueTransformerBindingOption));
            }
        }

        /// <summary>
        /// Returning false keeps the dialog open; the name is checked first, so with both values
        /// empty only the share-name warning appears.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (string.IsNullOrEmpty(this.ShareName))
            {
                Kernel.UIService.ShowWarningMessage(MsgResources.TheShareNameIsRequired, false);
                return false;
            }

            if (string.IsNullOrEmpty(this.FolderPath))
            {
                Kernel.UIService.ShowWarningMessage(MsgResources.TheFolderPathIsRequired, false);
                return false;
            }
            
            return true;
        }
	}
}
