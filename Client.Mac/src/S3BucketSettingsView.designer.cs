using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class S3BucketSettingsViewController
    {
    }

    partial class S3BucketSettingsView
    {
    }
}
