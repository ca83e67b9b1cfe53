/*
 * Provides the session-types page of the preferences window. It loads the nib named after the
 * class, takes its title from resources and its icon from the system network image. It also
 * exposes the root view as SessionTypeSessionTypePreferencesView.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SessionTypeSessionTypePreferencesViewController")]
	public class SessionTypeSessionTypePreferencesViewController : BasePreferencesViewController
	{
		#region Constructors

		[Export("initWithCoder:")]
		public SessionTypeSessionTypePreferencesViewController(NSCoder coder) : base(coder) { }

		public SessionTypeSessionTypePreferencesViewController() : base("SessionTypeSessionTypePreferencesViewController") { }

        #endregion
        
        #region Inherited Methods

        protected override void Initialize()
        {
            // The title is assigned before base.Initialize runs, so it is already set during the
            // base setup.
            this.Title = UIResources.gbTypes;
            base.Initialize();
        }

        #endregion

        #region Properties

        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameNetwork);

		#pragma warning disable 109
		public new SessionTypeSessionTypePreferencesView View
		{
			get
			{
				// The cast throws InvalidCastException if the nib's root view is a different
				// class.
				return (SessionTypeSessionTypePreferencesView)base.View;
			}
		}
		#pragma warning restore 109

        #endregion
    }
}
