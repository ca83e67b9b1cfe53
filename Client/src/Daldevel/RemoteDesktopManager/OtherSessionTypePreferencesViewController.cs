/*
 * Preferences page for other session types: it loads the OtherSessionTypePreferencesView nib,
 * shows the system network image as its icon and takes its title from UIResources.butOthers.
 */
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("OtherSessionTypePreferencesViewController")]
	public class OtherSessionTypePreferencesViewController : BasePreferencesViewController
	{
		[Export("initWithCoder:")]
		public OtherSessionTypePreferencesViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Supplies the nib name to the base controller. The coder constructor above is the one
		/// used when the controller is unarchived.
		/// </summary>
		public OtherSessionTypePreferencesViewController() : base("OtherSessionTypePreferencesView")
		{
		}

		public override NSImage Icon
		{
			get
			{
				return NSImage.ImageNamed(AppkitConstants.NSImageNameNetwork);
			}
		}

		public OtherSessionTypePreferencesView View
		{
			get { return (OtherSessionTypePreferencesView)base.View; }
		}

		protected override void Initialize()
		{
			// Title is assigned before base.Initialize runs, so it is already set during base
			// initialization.
			Title = UIResources.butOthers;
			base.Initialize();
		}
	}
}
