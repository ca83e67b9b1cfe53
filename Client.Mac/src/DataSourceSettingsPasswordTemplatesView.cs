/*
 * Declares the Cocoa view and controller for the password-templates data source settings page,
 * registered under names that tie them to the nib; the controller's parameterless constructor
 * loads that nib from the main bundle.
 */
using System;
using Foundation;

using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DataSourceSettingsPasswordTemplatesView")]
	public class DataSourceSettingsPasswordTemplatesView : BaseView
	{
		public DataSourceSettingsPasswordTemplatesView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourceSettingsPasswordTemplatesView (NSCoder coder) : base (coder)
		{
		}
	}

	/// <summary>
	/// Settings page controller that only loads its nib and types View; everything else comes from
	/// BgalvoTecSourceSettingsViewController.
	/// </summary>
	[Register ("DataSourceSettingsPasswordTemplatesViewController")]
	public class DataSourceSettingsPasswordTemplatesViewController : BgalvoTecSourceSettingsViewController
	{
		public DataSourceSettingsPasswordTemplatesViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourceSettingsPasswordTemplatesViewController (NSCoder coder) : base (coder)
		{
		}

        /// <summary>
        /// Loads the nib of the same name from the main bundle; the handle and coder constructors
        /// are the ones the Objective-C runtime uses instead.
        /// </summary>
        public DataSourceSettingsPasswordTemplatesViewController()
            : base ("DataSourceSettingsPasswordTemplatesView", NSBundle.MainBundle)
		{
		}

        /// <summary>
        /// Hides the base View with a typed one; the cast throws if the nib's root view is some
        /// other class.
        /// </summary>
        public new DataSourceSettingsPasswordTemplatesView View
		{
            get { return (DataSourceSettingsPasswordTemplatesView)base.View; }
		}
	}
}
