using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DeleteRepositoryConfirmationView")]
    partial class DeleteRepositoryConfirmationView
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
