/*
 * Preferences page controller that loads the CredentialsSessionTypePreferencesView nib, shows the
 * large preferences root icon, and titles itself from the credentials resource string during
 * initialization.
 */
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CredentialsSessionTypePreferencesViewController")]
    public class CredentialsSessionTypePreferencesViewController : BasePreferencesViewController
    {
        [Export("initWithCoder:")]
        public CredentialsSessionTypePreferencesViewController(NSCoder coder) : base(coder) { }

        public CredentialsSessionTypePreferencesViewController() : base("CredentialsSessionTypePreferencesView") { }

        public override NSImage Icon => Daldevel.RemoteDesktopManager.Managers.ImageResources.PreferencesRootLarge.ToNSImage();

		/// <summary>
		/// A direct cast, so it throws if the loaded view is of any other type.
		/// </summary>
		public CredentialsSessionTypePreferencesView View => (CredentialsSessionTypePreferencesView)base.View;

		protected override void Initialize()
        {
            this.Title = UIResources.gbCredentials;
            base.Initialize();
        }

    }
}
