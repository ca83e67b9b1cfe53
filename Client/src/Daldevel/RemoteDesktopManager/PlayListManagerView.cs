using System;
using Foundation;


namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Represents the Mac OS X view associated with the <see cref="PlayListManagerViewController"/> class.
    /// </summary>
    [Register("PlayListManagerView")]
    public class PlayListManagerView : Client.BaseView
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayListManagerView"/> class.
        /// </summary>
        public PlayListManagerView(IntPtr handle) : base(handle) { }

        /// <summary>
        /// Called when created from unmanaged code.
        /// </summary>
        [Export("initWithCoder:")]
        public PlayListManagerView(NSCoder coder) : base(coder) { }

        #endregion
    }
}
