/*
 * Provides the context-menu page of the preferences window. It loads the nib named after the
 * class, takes its title from resources and its icon from the system computer image. It also
 * exposes the root view as ContextMenuUserInterfacePreferencesView.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ContextMenuUserInterfacePreferencesViewController")]
	public class ContextMenuUserInterfacePreferencesViewController : BasePreferencesViewController
	{
		#region Constructors

		[Export("initWithCoder:")]
		public ContextMenuUserInterfacePreferencesViewController(NSCoder coder) : base(coder) { }

		public ContextMenuUserInterfacePreferencesViewController() : base("ContextMenuUserInterfacePreferencesViewController") { }

        #endregion
        
        #region Inherited Methods

        protected override void Initialize()
        {
            // The title is set before base.Initialize runs, so the title is already in place
            // during the base setup.
            this.Title = UIResources.gbContextMenu;
            base.Initialize();
        }

        #endregion

        #region Properties

        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);

		#pragma warning disable 109
		public new ContextMenuUserInterfacePreferencesView View
		{
			get
			{
				// The cast throws InvalidCastException if the nib's root view is a different
				// class.
				return (ContextMenuUserInterfacePreferencesView)base.View;
			}
		}
		#pragma warning restore 109

        #endregion
    }
}
