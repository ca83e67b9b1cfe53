/*
 * Native-backed view registered for the backup history screen, with the two runtime constructors
 * and no outlets to release.
 */
using System;

using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    #region Entities
    [Register("RDMOBackupHistoryView")]
    public class RDMOBackupHistoryView : Client.BaseView
    {
        public RDMOBackupHistoryView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMOBackupHistoryView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    
    #endregion
}
