using System;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Holds no code of its own; its content and behaviour come from the XIB that loads it.
    /// </summary>
    [Register("TimedMessageView")]
    public class TimedMessageView : Client.BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public TimedMessageView(IntPtr handle) : base(handle)
        {

        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public TimedMessageView(NSCoder coder) : base(coder)
        {

        }

        #endregion

        /// <summary>
        /// Left empty because this view declares no outlets.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }
    }
}
