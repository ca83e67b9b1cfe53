/*
 * Defines the nib-backed view and controller for the Daldevel account pane in preferences, with
 * the title and icon the pane shows.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DaldevelAccountPreferencesView")]
	public class DaldevelAccountPreferencesView : BaseView
	{
		public DaldevelAccountPreferencesView(IntPtr handle) : base(handle) { }

		[Export ("initWithCoder:")]
		public DaldevelAccountPreferencesView(NSCoder coder) : base(coder) { }
	}
	
	/// <summary>
	/// Preferences pane for the Daldevel account, loaded from the "DaldevelAccountPreferencesView"
	/// nib.
	/// </summary>
	[Register("DaldevelAccountPreferencesViewController")]
	public class DaldevelAccountPreferencesViewController : BasePreferencesViewController
	{
		[Export ("initWithCoder:")]
		public DaldevelAccountPreferencesViewController(NSCoder coder) : base(coder) { }
		
		public DaldevelAccountPreferencesViewController() : base("DaldevelAccountPreferencesView") { }
		
		/// <summary>
		/// On Big Sur or later the icon is the system symbol "person.crop.square"; earlier systems
		/// use the bundled large image resource.
		/// </summary>
		public override NSImage Icon => SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur ? BigSurHelper.GetSystemSymbol(@"person.crop.square", null) : ImageResources.PreferencesDaldevelAccountLarge.ToNSImage();

		public new DaldevelAccountPreferencesView View => (DaldevelAccountPreferencesView)base.View;
		
		/// <summary>
		/// Title is assigned before base.Initialize runs, so it is already in place during the base
		/// initialization.
		/// </summary>
		protected override void Initialize()
		{
			Title = UIResources.lblDaldevelAccount;
			base.Initialize();
		}
	}
}
