/*
 * A native view class registered for nib loading. It adds only the runtime constructors and an
 * empty outlet-release method.
 */
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(UserSpecificSettingsView))]
    public class UserSpecificSettingsView : BaseView
    {
        public UserSpecificSettingsView (NativeHandle handle) : base (handle)
        {
        }
        
        [Export("initWithCoder:")]
        public UserSpecificSettingsView (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// It is empty because this class declares no outlets that would need disposing.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
