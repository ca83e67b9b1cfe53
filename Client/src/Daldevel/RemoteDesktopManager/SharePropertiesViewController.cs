/*
 * Backs a share-properties dialog page loaded from the SharePropertiesView nib. Five
 * key-value-observable properties hold the share name, description, folder path and user-limit
 * settings. AwakeFromNib fills the header and, when a dialog host exists, binds the host's OK
 * button to the name and the path. OnBeforeOKClick checks those same two values again before it
 * accepts.
 */
using System;

using Foundation;
using AppKit;

using ObjCRuntime;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Tunning;
using Daldevel.Shell.Core;
using Daldevel.Kernel.Core;
using Client;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SharePropertiesViewController")]
    public class SharePropertiesViewController : BaseViewController
    {
		#region Private Fields
		/// <summary>
		/// Backing fields for the exported properties below. Assign through the properties so that
		/// observers are notified.
		/// </summary>
		string folderPath;
		/// <summary>
		/// The limit flag starts as true and the user limit starts at 20 until a setter changes
		/// them.
		/// </summary>
		bool maximumAllowed = true;
		int maximumUserAllowed = 20;
		string shareDescription;
		string shareName;

		#endregion Private Fields

		#region Constructors

		public SharePropertiesViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SharePropertiesViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the view from the nib named SharePropertiesView in the main bundle.
		/// </summary>
		public SharePropertiesViewController () : base ("SharePropertiesView", NSBundle.MainBundle)
		{
		}

		#endregion Constructors

		#region Private Properties

		/// <summary>
		/// The nib connects this header outlet, so it is null until then and is first used in
		/// AwakeFromNib.
		/// </summary>
		[Outlet]
        HeaderView hvHeaderView { get; set; }


		#endregion Private Properties

		#region Public Properties

		[Export("folderPath")]
		public string FolderPath
		{
			get { return folderPath; }
			// Each setter wraps the assignment in WillChangeValue and DidChangeValue with its
			// exported key, so bindings such as the OK button's see the new value. The key string
			// must match the Export name exactly, or observers miss the change.
			private set
			{
				WillChangeValue("folderPath");
				folderPath = value;
				DidChangeValue("folderPath");
			}
		}

		[Export("maximumAllowed")]
		public bool MaximumAllowed
		{
			get { return maximumAllowed; }
			private set
			{
				WillChangeValue("maximumAllowed");
				maximumAllowed = value;
				DidChangeValue("maximumAllowed");
			}
		}

		[Export("maximumUserAllowed")]
		public int MaximumUserAllowed
		{
			get { return maximumUserAllowed; }
			private set
			{
				WillChangeValue("maximumUserAllowed");
				maximumUserAllowed = value;
				DidChangeValue("maximumUserAllowed");
			}
		}

		[Export("shareDescription")]
		public string ShareDescription
		{
			get { return shareDescription; }
			private set
			{
				WillChangeValue("shareDescription");
				shareDescription = value;
				DidChangeValue("shareDescription");
			}
		}

		[Export("shareName")]
		public string ShareName
		{
			get { return shareName; }
			private set
			{
				WillChangeValue("shareName");
				shareName = value;
				DidChangeValue("shareName");
			}
		}

		/// <summary>
		/// Hides the base View with a typed version. The cast throws InvalidCastException if the
		/// loaded view is not a SharePropertiesView.
		/// </summary>
		public new SharePropertiesView View
		{
			get { return (SharePropertiesView)base.View; }
		}

		#endregion Public Properties

		#region Private Methods

		/// <summary>
		/// Disposes the header outlet and sets it to null, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}
		}

		#endregion Private Methods

		#region Inherited Methods

		public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The header image and title come from resource classes, not from the nib.
            hvHeaderView.Image = ImageResources.RibbonRemoteShareLarge;
            hvHeaderView.Title = UIResources.FrmShareProperties_WizardTitle;

            // The OK button is bound only when a dialog host exists. Without one, no enabling
            // bindings are made.
            if (this.DialogHost != null)
            {
                // Both bindings below share this one transformer instance.
                IsNotNullNorEmptyTransformer isNotNullNorEmptyTransformer = new IsNotNullNorEmptyTransformer();
                // The enabled and enabled2 bindings are combined by AppKit, so OK is
                // enabled only when both name and folder path are non-empty.
                this.DialogHost.OKButton.Bind("enabled", this, "shareName", NSDictionary.FromObjectAndKey(isNotNullNorEmptyTransformer, AppkitConstants.NSValueTransformerBindingOption));
                this.DialogHost.OKButton.Bind("enabled2", this, "folderPath", NSDictionary.FromObjectAndKey(isNotNullNorEmptyTransformer, AppkitConstants.NSValueTransformerBindingOption));
            }
        }

        /// <summary>
        /// Checks the name first and then the path, and returns at the first failure. For example,
        /// an empty name with the path "/x" warns only about the name. The name "a" with an empty
        /// path warns about the path. Two non-empty values return true.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (String.IsNullOrEmpty(ShareName))
            {
				Kernel.UIService.ShowWarningMessage(MsgResources.TheShareNameIsRequired, false);
				return false;
			}

			if (String.IsNullOrEmpty(FolderPath))
			{
				Kernel.UIService.ShowWarningMessage(MsgResources.TheFolderPathIsRequired, false);
				return false;
			}

			return true;
		}

		#endregion Inherited Methods
    }
}
