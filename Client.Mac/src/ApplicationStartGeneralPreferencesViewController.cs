/*
 * Preferences page controller for the application-start settings. It loads its nib by class name,
 * shows the system's general-preferences icon, returns the loaded view as its concrete type, and
 * sets its localized title before the base class finishes initialization.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager {
    [Register("ApplicationStartGeneralPreferencesViewController")]
    public partial class ApplicationStartGeneralPreferencesViewController : BasePreferencesViewController {
        [Export("initWithCoder:")]
        public ApplicationStartGeneralPreferencesViewController(Foundation.NSCoder coder) : base(coder) {
        }

        public ApplicationStartGeneralPreferencesViewController() : base(nameof(ApplicationStartGeneralPreferencesViewController)) {
        }

        public override NSImage Icon {
            get {
                return NSImage.ImageNamed ((string)AppkitConstants.NSImageNamePreferencesGeneral);
            }
        }

        public new ApplicationStartGeneralPreferencesView View {
            get {
                // The cast throws InvalidCastException if the nib's root view is not an
                // ApplicationStartGeneralPreferencesView.
                return (ApplicationStartGeneralPreferencesView)base.View;
            }
        }

        protected override void Initialize() {
            // Title is assigned before base.Initialize runs, so base logic that reads Title during
            // initialization sees the localized text.
            Title = UIResources.butApplicationStart;
            base.Initialize();
        }


    }
}
