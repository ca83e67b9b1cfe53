/*
 * View for the repository deletion confirmation, adding to BaseView only the constructors used
 * when it is wrapped from a native handle or unarchived from a nib.
 */
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DeleteRepositoryConfirmationView : BaseView
    {
        #region constructor

        public DeleteRepositoryConfirmationView(System.IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DeleteRepositoryConfirmationView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }
}
