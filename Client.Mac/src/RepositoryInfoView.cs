using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered view for the repository info sheet; it adds nothing to BaseView.
    /// </summary>
    [Register("RepositoryInfoView")]
    public class RepositoryInfoView : BaseView
    {
        public RepositoryInfoView(IntPtr handle) : base(handle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        [Export("initWithCoder:")]
        public RepositoryInfoView(NSCoder coder) : base(coder)
        {
            // Note: this .ctor should not contain any initialization logic.
        }
    }
}
