/*
 * Supplies the context-menu page of the preferences window: the parameterless constructor names
 * the nib to load, the page shows the computer icon, and Initialize sets the localized title.
 */
using AppKit;
using Foundation;
using ObjCRuntime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ContextMenuUserInterfacePreferencesViewController")]
	public class ContextMenuUserInterfacePreferencesViewController : BasePreferencesViewController
	{
        [Export("initWithCoder:")]
        public ContextMenuUserInterfacePreferencesViewController(NSCoder coder) : base(coder) { }

        public ContextMenuUserInterfacePreferencesViewController() : base("ContextMenuUserInterfacePreferencesViewController") { }

        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);

        /// <summary>
        /// The cast throws InvalidCastException if the loaded root view is not a
        /// ContextMenuUserInterfacePreferencesView.
        /// </summary>
        public new ContextMenuUserInterfacePreferencesView View => (ContextMenuUserInterfacePreferencesView)base.View;

        protected override void Initialize()
        {
            // The title is assigned before calling the base, so base initialization runs with it
            // already in place.
            Title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbContextMenu;
            base.Initialize();
        }
	}
}
