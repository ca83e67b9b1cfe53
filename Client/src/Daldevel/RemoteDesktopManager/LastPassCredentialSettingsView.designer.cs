using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("LastPassCredentialSettingsView")]
    partial class LastPassCredentialSettingsView
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
