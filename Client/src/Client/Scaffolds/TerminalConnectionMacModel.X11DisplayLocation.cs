/*
 * Exposes the X11 display location of cd6640f1485045441103803d73dbb1d19 to Cocoa bindings under
 * the key "x11DisplayLocation", with KVO and property-changed notifications on each change.
 */
using System.Security.Cryptography;
using Daldevel.MMTabBar.Controls;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public partial class TerminalConnectionMacModel : NSObject
    {
        [Export("x11DisplayLocation")]
        public string X11DisplayLocation
        {
            get
            {
                // Null here means there is no object to read, unlike an unset location, which
                // reads as an empty string.
                if (cd6640f1485045441103803d73dbb1d19 == null)
                    return null;
                return cd6640f1485045441103803d73dbb1d19.X11DisplayLocation == null ? string.Empty : cd6640f1485045441103803d73dbb1d19.X11DisplayLocation;
            }

            set
            {
                // Assigning an equal value raises no notifications.
                if (cd6640f1485045441103803d73dbb1d19.X11DisplayLocation != value)
                {
                    // The change notifications surround the assignment, so observers see both the
                    // old and the new value.
                    WillChangeValue("x11DisplayLocation");
                    cd6640f1485045441103803d73dbb1d19.X11DisplayLocation = value;
                    DidChangeValue("x11DisplayLocation");
                    OnPropertyChanged(nameof(X11DisplayLocation));
                }
            }
        }
    }
}
