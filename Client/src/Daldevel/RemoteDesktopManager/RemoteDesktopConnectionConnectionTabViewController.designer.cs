using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class RemoteDesktopConnectionConnectionTabViewController
    {
        [Action ("butGatewayCredentialsClick:")]
        partial void butGatewayCredentialsClick (Foundation.NSObject sender);

        void ReleaseDesignerOutlets ()
        {
        }
    }
}
