/*
 * Defines the preferences page for the account: a view class that backs the nib and a controller
 * that supplies the page's icon and localized title.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
	using AppKit;
	using Client;
	using Client.Controls;
	using Client.Scaffolds;
	using Foundation;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Managers;
    using ObjCRuntime;

	/// <summary>
	/// View backing the preferences page for the Daldevel account.
	/// </summary>
	[Register("DaldevelAccountPreferencesView")]
    public class DaldevelAccountPreferencesView : BaseView
    {
        public DaldevelAccountPreferencesView (IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DaldevelAccountPreferencesView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("DaldevelAccountPreferencesViewController")]
    public class DaldevelAccountPreferencesViewController : BasePreferencesViewController
    {
        #region Constructors

        [Export("initWithCoder:")]
        public DaldevelAccountPreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes only the nib name to the base constructor, with no bundle argument.
        /// </summary>
        public DaldevelAccountPreferencesViewController() : base("DaldevelAccountPreferencesViewController")
        {
        }

        public override NSImage Icon
        {
	        get
	        {
		        // On Big Sur or later the system "globe" symbol is used as the icon; older macOS
		        // versions get the bundled image.
		        return SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur
			        ? BigSurHelper.GetSystemSymbol("globe")!
			        : ImageResources.PreferencesDaldevelAccountLarge;
	        }
        }

        #endregion

        #region Properties

        public new DaldevelAccountPreferencesView View => (DaldevelAccountPreferencesView)base.View;

        #endregion

        #region Methods

        protected override void Initialize()
        {
            // The title is assigned before base.Initialize, so it is already set when base
            // initialization runs.
            this.Title = Properties.UIResources.lblDaldevelAccount;

            base.Initialize();
        }

        #endregion
    }
}
