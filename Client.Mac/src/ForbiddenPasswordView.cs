/*
 * Backing view for the forbidden-password screen, registered so nib files can create it from a
 * native handle or a coder; it adds nothing to its base view.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ForbiddenPasswordView")]
    public class ForbiddenPasswordView : BaseView
    {
        #region Constructors

        public ForbiddenPasswordView (IntPtr handle) : base (handle)
        {
        }
		

        // used when loading the designer
        [Export ("initWithCoder:")]
        public ForbiddenPasswordView (NSCoder coder) : base (coder)
        {
        }
#endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
